/*
 * Reads rows from SQLite files into standard document records for a generic adaptor: location
 * contacts come from one mapped query, and product attributes come from up to three mapped
 * queries. Each export method opens a connection built from the mapping's data source file path,
 * runs the mapping's prebuilt query, and reads the rows through the mapping's field aliases. Each
 * returns a document whose status and message describe the outcome. Failures while reading are
 * reported as data source processing errors, and failures while setting up are reported as
 * incorrect configuration. The document conversion, document export and routine methods do no work
 * and return fixed results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ConnectorLibrary;
using System.IO;
using System.Data.SQLite;
using System.Data;
using Newtonsoft.Json;

using EcommerceStandardsDocuments;
using System.Data.Common;

namespace AdaptorGeneric1
{
    partial class AdaptorDataSourceTypeSQLiteDB
    {
        /// <summary>
        /// Builds a location contact document from the single query in dataExport. The records and
        /// configs are attached only when every row has been read without an exception.
        /// </summary>
        public static ESDocumentLocationContact getLocationContacts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // The unknown-error status and message code 5 are overwritten on every path below:
            // success, a query failure or a setup failure.
            ESDocumentLocationContact esDocLocationContact = new ESDocumentLocationContact(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Contacts", 5, "", DATA_SOURCE_INTERNAL_NAME));

            List<ESDRecordContact> esdRecordLocationContacts = new List<ESDRecordContact>();
            bool mapData = false;

            Dictionary<string, string> configValues = new Dictionary<string, string>();
            Dictionary<string, int> tablesQueried = new Dictionary<string, int>();

            try
            {
                // If the mapping's data source is not an AdaptorDataSourceSQLiteDB, this cast
                // throws into the outer catch and is reported as an incorrect configuration.
                AdaptorDataSourceSQLiteDB adsSql = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
                SQLiteConnection sqlLiteConnect = new SQLiteConnection(getDatabaseConnectionString(adsSql.dataSourceFilePath));

                SQLiteCommand sqlCommand = new SQLiteCommand(dataExport.builtDataQuery, sqlLiteConnect);
                // Opening happens inside the outer try, so a missing or unreadable database file
                // also ends as a configuration error rather than a processing error.
                sqlLiteConnect.Open();
                try
                {
                    SQLiteDataReader sqlDataReader = sqlCommand.ExecuteReader();

                    while (sqlDataReader.Read())
                    {
                        // getESDContactRecord turns the current row into a contact record and
                        // appends it to the list passed by ref.
                        getESDContactRecord(dataExport, sqlDataReader, 49, ref esdRecordLocationContacts);
                    }
                    //store the column order as configs
                    configValues.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                    // mapData is set only after the whole reader loop finishes, so a failure
                    // partway through the rows leaves no partial records in the returned document.
                    mapData = true;
                    esDocLocationContact.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Contacts", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e)
                {
                    // A failure while executing or reading is recorded with message code 4 and a
                    // processing status, and execution still reaches the Close call below.
                    esDocLocationContact.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Contacts", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                    esDocLocationContact.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                // Close runs after both the success path and the inner catch. It does not run when
                // the outer catch is taken.
                sqlLiteConnect.Close();
            }
            catch (Exception e)
            {
                // Setup failures such as a bad cast or a failed Open get message code 3 and a
                // configuration status.
                esDocLocationContact.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Contacts", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                esDocLocationContact.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                // Returning here skips the mapping block, so no records or configs are attached
                // after a setup failure.
                return esDocLocationContact;
            }

            if (mapData)
            {
                // An empty result set still succeeds, with an empty record array.
                esDocLocationContact.dataRecords = esdRecordLocationContacts.ToArray();
                esDocLocationContact.configs = configValues;
                esDocLocationContact.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return esDocLocationContact;
        }

        /// <summary>
        /// Ignores the adaptor, the request body and the parameters, and always returns an empty
        /// stream.
        /// </summary>
        public static MemoryStream convertDocument(AdaptorGeneric1 adaptor, Stream rawDocumentBody, Dictionary<String, String> requestParams)
        {
            return new MemoryStream(Encoding.ASCII.GetBytes(""));
        }

        /// <summary>
        /// Always reports a connector processing error, whatever the adaptor's state.
        /// </summary>
        public static WebResult exportDocument(AdaptorGeneric1 adaptor)
        {
            return new WebResult(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to export any documents");
        }

        /// <summary>
        /// Logs a debug message and always returns a failure result. adaptorRoutineID is never
        /// examined.
        /// </summary>
        public static WebResult runRoutine(AdaptorGeneric1 adaptor, int adaptorRoutineID)
        {
            WebResult wr = new WebResult();

            wr.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
            wr.message = "The adaptor routine was not found or could not be run.";

            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Request called to run a routine for " + adaptor.CONNECTOR_INTERNAL_NAME + " adaptor.", "", MessageLogEvent.DEBUG);

            return wr;
        }

        /// <summary>
        /// Loads attributes in three phases that share state: profiles are put into a list and a
        /// lookup keyed by profile ID, then attributes are attached to the profiles found in that
        /// lookup, and then product attribute values are read. A failure in phase one or two stops
        /// the later phases. Values and profiles are attached to the document only when phase three
        /// completes.
        /// </summary>
        public static ESDocumentAttribute getProductAttributes(AdaptorGeneric1 adaptor, AdaptorDataMapping attributeProfileProductValueExport, AdaptorDataMapping attributeProfileExport, AdaptorDataMapping attributeProfileAttributetExport)
        {
            // Every path below replaces this status and message: phase three's success or catch,
            // an earlier phase's catch, or the outer catch.
            ESDocumentAttribute esdAttributeCollection = new ESDocumentAttribute(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 5, "", DATA_SOURCE_INTERNAL_NAME));

            List<ESDRecordAttributeValue> esdRecordProductAttributeValues = new List<ESDRecordAttributeValue>();
            List<ESDRecordAttributeProfile> esdRecordAttributeProfiles = new List<ESDRecordAttributeProfile>();
            // Maps a trimmed profile ID to the profile object that phase two appends attributes
            // to.
            Dictionary<string, ESDRecordAttributeProfile> attributeProfileLookup = new Dictionary<string, ESDRecordAttributeProfile>();
            ESDRecordAttributeValue esdRecordProductAttributeValue = null;
            bool mapData = false;

            Dictionary<string, string> configValues = new Dictionary<string, string>();
            // Cleared only when a phase's query throws. A phase that is skipped because its
            // mapping is unusable leaves this true.
            bool continueLoad = true;

            try
            {
                AdaptorDataSourceSQLiteDB adsSql;
                SQLiteConnection sqlLiteConnect;
                SQLiteCommand sqlCommand;
                SQLiteDataReader sqlDataReader;

                // Phase one runs only when its data source is present, is SQLite and maps
                // keyAttributeProfileID. Otherwise it is skipped silently and the lookup stays
                // empty.
                if (attributeProfileExport.adaptorDataSource != null && attributeProfileExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && attributeProfileExport.exportFieldMap.ContainsKey("keyAttributeProfileID"))
                {
                    adsSql = (AdaptorDataSourceSQLiteDB)attributeProfileExport.adaptorDataSource;
                    sqlLiteConnect = new SQLiteConnection(getDatabaseConnectionString(adsSql.dataSourceFilePath));

                    sqlCommand = new SQLiteCommand(attributeProfileExport.builtDataQuery, sqlLiteConnect);
                    sqlLiteConnect.Open();
                    try
                    {
                        sqlDataReader = sqlCommand.ExecuteReader();
                        while (sqlDataReader.Read())
                        {
                            // Rows with a null profile ID are skipped, and so are rows whose ID is
                            // empty or whitespace once trimmed.
                            if (sqlDataReader[attributeProfileExport.getDataMappingFieldAlias("keyAttributeProfileID")] != DBNull.Value)
                            {
                                string profileID = sqlDataReader[attributeProfileExport.getDataMappingFieldAlias("keyAttributeProfileID")].ToString().Trim();

                                if (!String.IsNullOrWhiteSpace(profileID))
                                {
                                    ESDRecordAttributeProfile tmpESDRecordAttributeProfile = new ESDRecordAttributeProfile();
                                    tmpESDRecordAttributeProfile.keyAttributeProfileID = profileID;

                                    // Optional columns are read only when they are mapped and not
                                    // null. Otherwise the profile field keeps its default.
                                    if (attributeProfileExport.exportFieldMap.ContainsKey("description") && sqlDataReader[attributeProfileExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                                    {
                                        tmpESDRecordAttributeProfile.description = sqlDataReader[attributeProfileExport.getDataMappingFieldAlias("description")].ToString().Trim();
                                    }
                                    if (attributeProfileExport.exportFieldMap.ContainsKey("name") && sqlDataReader[attributeProfileExport.getDataMappingFieldAlias("name")] != DBNull.Value)
                                    {
                                        tmpESDRecordAttributeProfile.name = sqlDataReader[attributeProfileExport.getDataMappingFieldAlias("name")].ToString().Trim();
                                    }
                                    // Starting with an empty array lets phase two grow the array
                                    // one attribute at a time without a null check.
                                    tmpESDRecordAttributeProfile.attributes = new ESDRecordAttribute[0];

                                    //build a hard list of attribute profiles
                                    esdRecordAttributeProfiles.Add(tmpESDRecordAttributeProfile);

                                    //build a lookup for attaching attributes to profiles
                                    attributeProfileLookup[profileID] = tmpESDRecordAttributeProfile;
                                }
                            }
                        }
                        // The reader is closed before the connection. A throwing query skips this
                        // and goes straight to the catch.
                        sqlDataReader.Close();
                    }
                    catch (Exception e)
                    {
                        esdAttributeCollection.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                        esdAttributeCollection.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                        // Stops both later phases, so this error message and status are what the
                        // caller receives.
                        continueLoad = false;
                    }
                    // Reached on both the success path and the catch path of phase one.
                    sqlLiteConnect.Close();
                } //read attribute profiles

                // Phase two needs both key columns mapped, and like phase one it is skipped
                // without error when its mapping is unusable.
                if (continueLoad)
                {
                    if (attributeProfileAttributetExport.adaptorDataSource != null && attributeProfileAttributetExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && attributeProfileAttributetExport.exportFieldMap.ContainsKey("keyAttributeProfileID") && attributeProfileAttributetExport.exportFieldMap.ContainsKey("keyAttributeID"))
                    {
                        adsSql = (AdaptorDataSourceSQLiteDB)attributeProfileAttributetExport.adaptorDataSource;
                        sqlLiteConnect = new SQLiteConnection(getDatabaseConnectionString(adsSql.dataSourceFilePath));

                        sqlCommand = new SQLiteCommand(attributeProfileAttributetExport.builtDataQuery, sqlLiteConnect);
                        sqlLiteConnect.Open();
                        try
                        {
                            sqlCommand = new SQLiteCommand(attributeProfileAttributetExport.builtDataQuery, sqlLiteConnect);
                            sqlDataReader = sqlCommand.ExecuteReader();
                            while (sqlDataReader.Read())
                            {
                                // Both key columns must be non-null before the row is considered.
                                if (sqlDataReader[attributeProfileAttributetExport.getDataMappingFieldAlias("keyAttributeProfileID")] != DBNull.Value && sqlDataReader[attributeProfileAttributetExport.getDataMappingFieldAlias("keyAttributeID")] != DBNull.Value)
                                {
                                    string profileID = sqlDataReader[attributeProfileAttributetExport.getDataMappingFieldAlias("keyAttributeProfileID")].ToString().Trim();
                                    string attributeID = sqlDataReader[attributeProfileAttributetExport.getDataMappingFieldAlias("keyAttributeID")].ToString().Trim();
                                    ESDRecordAttributeProfile attributeProfileRecord = null;

                                    // Attributes whose profile ID was not loaded in phase one are
                                    // dropped. If phase one was skipped, the lookup is empty and
                                    // every attribute is dropped.
                                    if (!String.IsNullOrWhiteSpace(profileID) && !String.IsNullOrWhiteSpace(attributeID) && attributeProfileLookup.TryGetValue(profileID, out attributeProfileRecord))
                                    {
                                        ESDRecordAttribute tmpESDRecordAttribute = new ESDRecordAttribute();
                                        tmpESDRecordAttribute.keyAttributeID = attributeID;

                                        if (attributeProfileAttributetExport.exportFieldMap.ContainsKey("name") && sqlDataReader[attributeProfileAttributetExport.getDataMappingFieldAlias("name")] != DBNull.Value)
                                        {
                                            tmpESDRecordAttribute.name = sqlDataReader[attributeProfileAttributetExport.getDataMappingFieldAlias("name")].ToString().Trim();
                                        }
                                        // dataType is normalised to exactly NUMBER or STRING. For
                                        // example, " number " becomes NUMBER and "date" becomes
                                        // STRING. An unmapped or null column leaves dataType
                                        // unset.
                                        if (attributeProfileAttributetExport.exportFieldMap.ContainsKey("dataType") && sqlDataReader[attributeProfileAttributetExport.getDataMappingFieldAlias("dataType")] != DBNull.Value)
                                        {
                                            tmpESDRecordAttribute.dataType = sqlDataReader[attributeProfileAttributetExport.getDataMappingFieldAlias("dataType")].ToString().Trim();

                                            if (tmpESDRecordAttribute.dataType.ToUpper().Trim() == "NUMBER")
                                            {
                                                tmpESDRecordAttribute.dataType = "NUMBER";
                                            }
                                            else
                                            {
                                                tmpESDRecordAttribute.dataType = "STRING";
                                            }
                                        }

                                        //attach this attribute to the attribute profile object
                                        ESDRecordAttribute[] attributes = attributeProfileRecord.attributes;
                                        // Array.Resize allocates a new array and copies the
                                        // contents, so the result must be written back to the
                                        // profile on the later line. A profile holding 2
                                        // attributes ends with 3.
                                        Array.Resize(ref attributes, attributes.Length + 1);
                                        attributes[attributes.Length - 1] = tmpESDRecordAttribute;
                                        attributeProfileRecord.attributes = attributes;
                                    }
                                }
                            }
                            sqlDataReader.Close();
                        }
                        catch (Exception e)
                        {
                            // A phase two failure keeps the profiles from phase one in memory, but
                            // they are never attached because phase three does not run and mapData
                            // stays false.
                            esdAttributeCollection.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                            esdAttributeCollection.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                            continueLoad = false;
                        }

                        // Reached on both the success path and the catch path of phase two.
                        sqlLiteConnect.Close();
                    }
                } //read attribute profile attributes

                if (continueLoad)
                {
                    //now load the actual values
                    adsSql = (AdaptorDataSourceSQLiteDB)attributeProfileProductValueExport.adaptorDataSource;
                    // Unlike the earlier phases, this phase has no check on the data source. A
                    // null source fails when its file path is read, and a non-SQLite source fails
                    // at the cast. Either way the outer catch reports a configuration error.
                    sqlLiteConnect = new SQLiteConnection(getDatabaseConnectionString(adsSql.dataSourceFilePath));

                    sqlCommand = new SQLiteCommand(attributeProfileProductValueExport.builtDataQuery, sqlLiteConnect);
                    sqlLiteConnect.Open();
                    try
                    {
                        sqlCommand = new SQLiteCommand(attributeProfileProductValueExport.builtDataQuery, sqlLiteConnect);
                        sqlDataReader = sqlCommand.ExecuteReader();
                        while (sqlDataReader.Read())
                        {
                            // A row is used only when product, profile and attribute keys are all
                            // mapped and non-null. Empty strings are still accepted here, unlike
                            // in the earlier phases.
                            if (attributeProfileProductValueExport.exportFieldMap.ContainsKey("keyAttributeProfileID") && sqlDataReader[attributeProfileProductValueExport.getDataMappingFieldAlias("keyAttributeProfileID")] != DBNull.Value && attributeProfileProductValueExport.exportFieldMap.ContainsKey("keyAttributeID") && sqlDataReader[attributeProfileProductValueExport.getDataMappingFieldAlias("keyAttributeID")] != DBNull.Value && attributeProfileProductValueExport.exportFieldMap.ContainsKey("keyProductID") && sqlDataReader[attributeProfileProductValueExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                            {
                                esdRecordProductAttributeValue = new ESDRecordAttributeValue();
                                esdRecordProductAttributeValue.keyProductID = sqlDataReader[attributeProfileProductValueExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                esdRecordProductAttributeValue.keyAttributeProfileID = sqlDataReader[attributeProfileProductValueExport.getDataMappingFieldAlias("keyAttributeProfileID")].ToString().Trim();
                                esdRecordProductAttributeValue.keyAttributeID = sqlDataReader[attributeProfileProductValueExport.getDataMappingFieldAlias("keyAttributeID")].ToString().Trim();

                                if (attributeProfileProductValueExport.exportFieldMap.ContainsKey("numberValue") && sqlDataReader[attributeProfileProductValueExport.getDataMappingFieldAlias("numberValue")] != DBNull.Value)
                                {
                                    try
                                    {
                                        // A value that cannot be converted, such as the text
                                        // "abc", is stored as zero instead of failing the whole
                                        // load.
                                        esdRecordProductAttributeValue.numberValue = Convert.ToDecimal(sqlDataReader[attributeProfileProductValueExport.getDataMappingFieldAlias("numberValue")]);
                                    }
                                    catch (Exception)
                                    {
                                        esdRecordProductAttributeValue.numberValue = decimal.Zero;
                                    }
                                }
                                if (attributeProfileProductValueExport.exportFieldMap.ContainsKey("stringValue") && sqlDataReader[attributeProfileProductValueExport.getDataMappingFieldAlias("stringValue")] != DBNull.Value)
                                {
                                    esdRecordProductAttributeValue.stringValue = sqlDataReader[attributeProfileProductValueExport.getDataMappingFieldAlias("stringValue")].ToString().Trim();
                                }

                                esdRecordProductAttributeValues.Add(esdRecordProductAttributeValue);
                            }
                        }
                        // The dataFields config lists only the value mapping's columns, not the
                        // profile or attribute mappings.
                        configValues.Add("dataFields", generateColumnList(attributeProfileProductValueExport.exportFieldMap));


                        // Set only after every value row has been read, which makes phase three's
                        // completion the single condition for success.
                        mapData = true;
                        esdAttributeCollection.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 1, attributeProfileProductValueExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception e)
                    {
                        // A failure while reading values discards all rows already read, because
                        // mapData stays false.
                        esdAttributeCollection.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                        esdAttributeCollection.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Reached on both the success path and the catch path of phase three.
                    sqlLiteConnect.Close();
                } //read attribute profile product values

            }
            catch (Exception e)
            {
                // Catches any setup failure in the three phases, such as a failed cast, a failed
                // Open or a null data source. The status then reports an incorrect configuration.
                esdAttributeCollection.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                esdAttributeCollection.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (mapData)
            {
                //attach the product attributes
                esdAttributeCollection.dataRecords = esdRecordProductAttributeValues.ToArray();
                esdAttributeCollection.configs = configValues;
                // The profile array follows this status. If phase one was skipped, the array is
                // empty, and if phase two was skipped, each profile keeps an empty attribute
                // array.
                esdAttributeCollection.resultStatus = WebResultConstants.RESULT_SUCCESS;

                //attach the profiles and attributes
                esdAttributeCollection.attributeProfiles = esdRecordAttributeProfiles.ToArray();
            }

            return esdAttributeCollection;
        }

        

    }
}
