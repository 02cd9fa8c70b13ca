/*
 * Builds a product attribute export document from SQL Server in three passes. The first pass reads
 * attribute profiles into an ordered list and a lookup keyed by profile ID. The second pass reads
 * attribute definitions and appends each one to a profile already loaded. The third pass reads
 * per-product attribute values into a flat list. Each pass opens its own connection from its
 * mapping's data source, runs the mapping's prebuilt query, and reads a column through its field
 * alias only when that field is in the export map. A failure in an earlier pass stops the later
 * passes through continueProcess, and only a clean third pass attaches records, configs and
 * profiles with a success status.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeMSSQLServer
    {
        /// <summary>
        /// Allows the adaptor to export product attribute data from a Microsoft SQL Server data source.
        /// </summary>
        /// <param name="adaptor">The adaptor handler.</param>
        /// <param name="attributeProfileProductValueExport">The product attribute profile value to load data from the data source.</param>
        /// <param name="attributeProfileExport">The attribute profile to load data from the data source.</param>
        /// <param name="attributeProfileAttributetExport">The attribute profile attribute data to load data from the data source.</param>
        public static ESDocumentAttribute getProductAttributes(AdaptorGeneric1 adaptor, AdaptorDataMapping attributeProfileProductValueExport, AdaptorDataMapping attributeProfileExport, AdaptorDataMapping attributeProfileAttributetExport)
        {
            // The document starts with an unknown-error status and message code 5; each outcome
            // below replaces the status and message as it happens.
            ESDocumentAttribute esDocument = new ESDocumentAttribute(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null, null);
            // Holds one value record per qualifying row of the third query, in reader order.
            List<ESDRecordAttributeValue> entityList = new List<ESDRecordAttributeValue>();
            // Keeps profiles in query order for the result, while productProfileMap gives lookup
            // by ID for the second pass. With rows "P1","P1", the list gets two entries but the
            // map keeps only the second, so attributes attach to that second object and the first
            // keeps an empty attributes array.
            List<ESDRecordAttributeProfile> attributeProfiles = new List<ESDRecordAttributeProfile>();
            Dictionary<string, ESDRecordAttributeProfile> productProfileMap = new Dictionary<string, ESDRecordAttributeProfile>();

            // Reassigned to a new instance for every accepted row, so each list entry is a
            // distinct object.
            ESDRecordAttributeValue esdRecord = null;
            // Becomes true only after the third query has been read to the end without an
            // exception; it is the only route to a success result.
            bool hasResults = false;

            // Receives a single "dataFields" entry built from the value mapping's field map after
            // a successful third pass.
            Dictionary<string, string> configAdditional = new Dictionary<string, string>();
            // Cleared by the catch of the first or second pass so that later passes do not run
            // after a query failure.
            bool continueProcess = true;

            try
            {
                #region Load Attribute Profiles
                // If this mapping is missing or uses another source type, the pass is skipped
                // without error. The profile list and map then stay empty, so the second pass
                // attaches nothing.
                if (attributeProfileExport != null && attributeProfileExport.adaptorDataSource != null && attributeProfileExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER)
                {
                    const string KEY_ATTRIBUTE_PROFILE_ID = "keyAttributeProfileID";

                    // The profile ID field must be mapped; without it no query runs and no
                    // profiles are loaded.
                    if (attributeProfileExport.exportFieldMap.ContainsKey(KEY_ATTRIBUTE_PROFILE_ID))
                    {
                        // The cast depends on the source type check above having passed.
                        AdaptorDataSourceMSSQLServer MSSQLServer = (AdaptorDataSourceMSSQLServer)attributeProfileExport.adaptorDataSource;

                        SqlConnectionStringBuilder webSQLBuilder = new SqlConnectionStringBuilder();
                        webSQLBuilder.DataSource = MSSQLServer.dataSourceLocation;
                        webSQLBuilder.InitialCatalog = MSSQLServer.dataSourceName;
                        webSQLBuilder.UserID = MSSQLServer.dataSourceUserName;
                        webSQLBuilder.Password = MSSQLServer.dataSourceUserPassword;

                        SqlConnection webSQLConnector = new SqlConnection(webSQLBuilder.ConnectionString);
                        // Open sits outside the inner try, so a connection failure reaches the
                        // outer catch and is reported as a configuration error rather than a
                        // processing error.
                        webSQLConnector.Open();

                        #region Export Attribute Profiles
                        // Any failure while running or reading the query is reported as a data
                        // source processing error (code 4), and continueProcess is cleared so the
                        // attribute and value passes do not run.
                        try
                        {
                            //Export the attribute profile
                            SqlCommand database_dataCommand = new SqlCommand(attributeProfileExport.builtDataQuery, webSQLConnector);
                            SqlDataReader database_dataReader = database_dataCommand.ExecuteReader();

                            while (database_dataReader.Read())
                            {
                                // Rows with a null profile ID are skipped before the value is
                                // converted to a string.
                                if (database_dataReader[attributeProfileExport.getDataMappingFieldAlias(KEY_ATTRIBUTE_PROFILE_ID)] != DBNull.Value)
                                {
                                    string keyAttributeProfileID = database_dataReader[attributeProfileExport.getDataMappingFieldAlias(KEY_ATTRIBUTE_PROFILE_ID)].ToString().Trim();

                                    // IDs that are empty or only whitespace after trimming are
                                    // also skipped.
                                    if (!String.IsNullOrWhiteSpace(keyAttributeProfileID))
                                    {
                                        ESDRecordAttributeProfile attributeProfile = new ESDRecordAttributeProfile();
                                        attributeProfile.keyAttributeProfileID = keyAttributeProfileID;

                                        // Optional columns are read only when mapped; an unmapped
                                        // or null column leaves the property unset.
                                        if (attributeProfileExport.exportFieldMap.ContainsKey("description"))
                                        {
                                            if (database_dataReader[attributeProfileExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                                            {
                                                attributeProfile.description = database_dataReader[attributeProfileExport.getDataMappingFieldAlias("description")].ToString().Trim();
                                            }
                                        }

                                        if (attributeProfileExport.exportFieldMap.ContainsKey("name"))
                                        {
                                            if (database_dataReader[attributeProfileExport.getDataMappingFieldAlias("name")] != DBNull.Value)
                                            {
                                                attributeProfile.name = database_dataReader[attributeProfileExport.getDataMappingFieldAlias("name")].ToString().Trim();
                                            }
                                        }

                                        // Starting from an empty array rather than null lets the
                                        // second pass grow it with Array.Resize without a null
                                        // check.
                                        attributeProfile.attributes = new ESDRecordAttribute[0];
                                        attributeProfiles.Add(attributeProfile);
                                        // The indexer assignment overwrites a duplicate ID instead
                                        // of throwing, as Dictionary.Add would.
                                        productProfileMap[keyAttributeProfileID] = attributeProfile;
                                    }
                                }
                            }

                            database_dataReader.Close();
                        }
                        catch (Exception ex)
                        {
                            //An error with the connector configuration
                            esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            continueProcess = false;
                        }
                        #endregion

                        // The catch does not rethrow, so the connection is closed here whether or
                        // not the query succeeded.
                        webSQLConnector.Close();
                    }
                }
                #endregion

                #region Load Attribute Profile Attributes
                // Skipped when the profile pass failed, but still runs when that pass was skipped.
                // In that case the map is empty and every attribute row is dropped.
                if (continueProcess)
                {
                    if (attributeProfileAttributetExport != null && attributeProfileAttributetExport.adaptorDataSource != null && attributeProfileAttributetExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER)
                    {
                        // These constants are scoped to this block, so they repeat the names
                        // declared in the profile pass.
                        const string KEY_ATTRIBUTE_PROFILE_ID = "keyAttributeProfileID";
                        const string KEY_ATTRIBUTE_ID = "keyAttributeID";

                        // Both the profile ID and attribute ID fields must be mapped, or the pass
                        // does nothing.
                        if (attributeProfileAttributetExport.exportFieldMap.ContainsKey(KEY_ATTRIBUTE_PROFILE_ID))
                        {
                            if (attributeProfileAttributetExport.exportFieldMap.ContainsKey(KEY_ATTRIBUTE_ID))
                            {
                                AdaptorDataSourceMSSQLServer MSSQLServer = (AdaptorDataSourceMSSQLServer)attributeProfileAttributetExport.adaptorDataSource;

                                SqlConnectionStringBuilder webSQLBuilder = new SqlConnectionStringBuilder();
                                webSQLBuilder.DataSource = MSSQLServer.dataSourceLocation;
                                webSQLBuilder.InitialCatalog = MSSQLServer.dataSourceName;
                                webSQLBuilder.UserID = MSSQLServer.dataSourceUserName;
                                webSQLBuilder.Password = MSSQLServer.dataSourceUserPassword;

                                SqlConnection webSQLConnector = new SqlConnection(webSQLBuilder.ConnectionString);
                                webSQLConnector.Open();

                                #region Export Attribute Profile Attributes
                                try
                                {
                                    //Export the attribute profile attribute
                                    SqlCommand database_dataCommand = new SqlCommand(attributeProfileAttributetExport.builtDataQuery, webSQLConnector);
                                    SqlDataReader database_dataReader = database_dataCommand.ExecuteReader();

                                    while (database_dataReader.Read())
                                    {
                                        if (database_dataReader[attributeProfileAttributetExport.getDataMappingFieldAlias(KEY_ATTRIBUTE_PROFILE_ID)] != DBNull.Value)
                                        {
                                            if (database_dataReader[attributeProfileAttributetExport.getDataMappingFieldAlias(KEY_ATTRIBUTE_ID)] != DBNull.Value)
                                            {
                                                // Both keys were checked for DBNull above; they are
                                                // trimmed here and then tested for whitespace
                                                // together.
                                                string keyAttributeProfileID = database_dataReader[attributeProfileAttributetExport.getDataMappingFieldAlias(KEY_ATTRIBUTE_PROFILE_ID)].ToString().Trim();
                                                string keyAttributeID = database_dataReader[attributeProfileAttributetExport.getDataMappingFieldAlias(KEY_ATTRIBUTE_ID)].ToString().Trim();
                                                ESDRecordAttributeProfile profile = null;

                                                // An attribute is kept only when its profile was
                                                // loaded in the first pass. For example, a row
                                                // naming profile "P9" that the profile query did not
                                                // return is dropped silently.
                                                if (!String.IsNullOrWhiteSpace(keyAttributeProfileID) && !String.IsNullOrWhiteSpace(keyAttributeID) && productProfileMap.TryGetValue(keyAttributeProfileID, out profile))
                                                {
                                                    // Each accepted row becomes a new attribute, even if
                                                    // the same attribute ID repeats under the same
                                                    // profile.
                                                    ESDRecordAttribute attribute = new ESDRecordAttribute();
                                                    attribute.keyAttributeID = keyAttributeID;

                                                    if (attributeProfileAttributetExport.exportFieldMap.ContainsKey("name"))
                                                    {
                                                        if (database_dataReader[attributeProfileAttributetExport.getDataMappingFieldAlias("name")] != DBNull.Value)
                                                        {
                                                            attribute.name = database_dataReader[attributeProfileAttributetExport.getDataMappingFieldAlias("name")].ToString().Trim();
                                                        }
                                                    }

                                                    if (attributeProfileAttributetExport.exportFieldMap.ContainsKey("dataType"))
                                                    {
                                                        if (database_dataReader[attributeProfileAttributetExport.getDataMappingFieldAlias("dataType")] != DBNull.Value)
                                                        {
                                                            // A mapped data type column that is null leaves
                                                            // dataType unset; otherwise the raw value is
                                                            // normalised just below.
                                                            attribute.dataType = database_dataReader[attributeProfileAttributetExport.getDataMappingFieldAlias("dataType")].ToString().Trim();

                                                            // The comparison ignores case and surrounding
                                                            // spaces, so "number" or " Number " becomes
                                                            // "NUMBER". Any other value, including "text" or an
                                                            // empty string, becomes "STRING".
                                                            if (attribute.dataType.ToUpper().Trim() == "NUMBER")
                                                            {
                                                                attribute.dataType = "NUMBER";
                                                            }
                                                            else
                                                            {
                                                                attribute.dataType = "STRING";
                                                            }
                                                        }
                                                    }

                                                    //Add the attribute to its profile
                                                    ESDRecordAttribute[] attributes = profile.attributes;
                                                    // Grows the profile's array by one slot per
                                                    // attribute, so the attribute order follows the
                                                    // query's row order.
                                                    Array.Resize(ref attributes, attributes.Length + 1);
                                                    attributes[attributes.Length - 1] = attribute;
                                                    // Array.Resize gives the local variable a new array,
                                                    // so it must be written back. Without this line the
                                                    // profile would keep its old, shorter array.
                                                    profile.attributes = attributes;
                                                }
                                            }
                                        }
                                    }

                                    database_dataReader.Close();
                                }
                                catch (Exception ex)
                                {
                                    //An error with the connector configuration
                                    esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                                    esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    continueProcess = false;
                                }
                                #endregion

                                // Runs after the try/catch, so the connection is closed even when
                                // reading the attributes failed.
                                webSQLConnector.Close();
                            }
                        }

                    }
                }
                #endregion

                // The value pass runs whenever neither earlier pass failed, including when both
                // were skipped.
                if (continueProcess)
                {
                    // This pass expects the value mapping to be present with an SQL Server source.
                    // If it is not, the cast or the member access throws, and the outer catch
                    // reports a configuration error.
                    AdaptorDataSourceMSSQLServer MSSQLServer = (AdaptorDataSourceMSSQLServer)attributeProfileProductValueExport.adaptorDataSource;

                    SqlConnectionStringBuilder webSQLBuilder = new SqlConnectionStringBuilder();
                    webSQLBuilder.DataSource = MSSQLServer.dataSourceLocation;
                    webSQLBuilder.InitialCatalog = MSSQLServer.dataSourceName;
                    webSQLBuilder.UserID = MSSQLServer.dataSourceUserName;
                    webSQLBuilder.Password = MSSQLServer.dataSourceUserPassword;

                    SqlConnection webSQLConnector = new SqlConnection(webSQLBuilder.ConnectionString);
                    // As in the other passes, an open failure falls to the outer catch rather than
                    // the processing-error catch below.
                    webSQLConnector.Open();

                    #region Export Attributes
                    try
                    {
                        //Export the attribute items
                        SqlCommand database_dataCommand = new SqlCommand(attributeProfileProductValueExport.builtDataQuery, webSQLConnector);
                        SqlDataReader database_dataReader = database_dataCommand.ExecuteReader();

                        while (database_dataReader.Read())
                        {
                            // A row is accepted only if the profile ID, attribute ID and product
                            // ID are all mapped and non-null. Unlike the first two passes, trimmed
                            // values that are empty are not filtered out here.
                            if (attributeProfileProductValueExport.exportFieldMap.ContainsKey("keyAttributeProfileID"))
                            {
                                if (database_dataReader[attributeProfileProductValueExport.getDataMappingFieldAlias("keyAttributeProfileID")] != DBNull.Value)
                                {
                                    if (attributeProfileProductValueExport.exportFieldMap.ContainsKey("keyAttributeID"))
                                    {
                                        if (database_dataReader[attributeProfileProductValueExport.getDataMappingFieldAlias("keyAttributeID")] != DBNull.Value)
                                        {
                                            if (attributeProfileProductValueExport.exportFieldMap.ContainsKey("keyProductID"))
                                            {
                                                if (database_dataReader[attributeProfileProductValueExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                                                {
                                                    // A fresh record per row, so the records added to
                                                    // entityList do not share state.
                                                    esdRecord = new ESDRecordAttributeValue();
                                                    esdRecord.keyProductID = database_dataReader[attributeProfileProductValueExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                                    // Value records are not checked against the loaded
                                                    // profiles or attributes. A value can name a profile
                                                    // or attribute that is absent from the result.
                                                    esdRecord.keyAttributeProfileID = database_dataReader[attributeProfileProductValueExport.getDataMappingFieldAlias("keyAttributeProfileID")].ToString().Trim();
                                                    esdRecord.keyAttributeID = database_dataReader[attributeProfileProductValueExport.getDataMappingFieldAlias("keyAttributeID")].ToString().Trim();

                                                    if (attributeProfileProductValueExport.exportFieldMap.ContainsKey("numberValue"))
                                                    {
                                                        if (database_dataReader[attributeProfileProductValueExport.getDataMappingFieldAlias("numberValue")] != DBNull.Value)
                                                        {
                                                            try
                                                            {
                                                                // Convert.ToDecimal accepts numeric column types and
                                                                // parsable strings.
                                                                esdRecord.numberValue = Convert.ToDecimal(database_dataReader[attributeProfileProductValueExport.getDataMappingFieldAlias("numberValue")]);
                                                            }
                                                            catch (Exception)
                                                            {
                                                                // A value that cannot be converted, such as the text
                                                                // "abc", is stored as 0 instead of rejecting the
                                                                // row. The record is still added.
                                                                esdRecord.numberValue = 0;
                                                            }
                                                        }
                                                    }

                                                    if (attributeProfileProductValueExport.exportFieldMap.ContainsKey("stringValue"))
                                                    {
                                                        if (database_dataReader[attributeProfileProductValueExport.getDataMappingFieldAlias("stringValue")] != DBNull.Value)
                                                        {
                                                            // The string value is trimmed; an unmapped or null
                                                            // column leaves stringValue unset.
                                                            esdRecord.stringValue = database_dataReader[attributeProfileProductValueExport.getDataMappingFieldAlias("stringValue")].ToString().Trim();
                                                        }
                                                    }

                                                    // Each record is added whether or not its number or
                                                    // string value was filled.
                                                    entityList.Add(esdRecord);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The "dataFields" config is derived from the value mapping's field map,
                        // not from the profile or attribute mappings.
                        configAdditional.Add("dataFields", generateColumnList(attributeProfileProductValueExport.exportFieldMap));

                        // This line is reached only after the whole result set has been read; an
                        // exception in the loop skips it.
                        hasResults = true;

                        // The success message (code 1) carries the text of the value query that
                        // was run.
                        esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 1, attributeProfileProductValueExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception ex)
                    {
                        //An error with the connector configuration
                        esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                        // No continueProcess change is needed here because this is the last pass;
                        // hasResults stays false, so no records are attached.
                        esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    #endregion

                    // Runs after the try/catch, so the connection is closed on both the success
                    // and the processing-error paths.
                    webSQLConnector.Close();
                }
            }
            catch (Exception ex)
            {
                //An error with the connector configuration
                esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 3, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                // Catches failures outside the inner handlers, such as connection opens, casts and
                // null mappings. These are reported with code 3 and an incorrect-configuration
                // status.
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // On any failure the record, config and profile fields keep the nulls given to the
            // constructor, and only the error status and message describe the outcome.
            if (hasResults)
            {
                // Records appear in the order the value query returned them.
                esDocument.dataRecords = entityList.ToArray();
                // This sets the document's configs to the dictionary holding the "dataFields"
                // entry added after the value query.
                esDocument.configs = configAdditional;

                // Success is set here, after all three passes, and overrides the message-only
                // status set by the value pass.
                esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;

                // Profiles are included even when no attributes attached to them, and the array is
                // empty when the profile pass was skipped.
                esDocument.attributeProfiles = attributeProfiles.ToArray();
            }

            // The caller always receives a document, never an exception; its status distinguishes
            // success, processing errors and configuration errors.
            return esDocument;
        }
    }
}
