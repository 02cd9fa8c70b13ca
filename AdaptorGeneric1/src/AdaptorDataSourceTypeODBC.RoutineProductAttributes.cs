/*
 * Builds a product attribute export from an ODBC source, and also holds a routine entry point that
 * only logs a debug message and returns a failure result. getProductAttributes runs up to three
 * queries in a fixed order on separate connections. The first builds attribute profiles and
 * indexes them by key. The second attaches attribute definitions to profiles found in that index.
 * The third reads per-product attribute values. The local lists, the profile index and the success
 * flag carry data and failure state from one pass to the next, and the document gets records and
 * profiles only if the third pass reads all its rows.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Windows.Forms;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeODBC
    {
        /// <summary>
        /// Runs no routine for this data source whatever the routine ID: it logs the request at
        /// debug level and returns the preset failure result.
        /// </summary>
        public static ConnectorLibrary.WebResult runRoutine(AdaptorGeneric1 adaptor, int adaptorRoutineID)
        {
            ConnectorLibrary.WebResult wr = new ConnectorLibrary.WebResult();
            // The result starts as a failure with a generic message, and nothing in this method
            // changes it before returning.
            wr.resultStatus = ConnectorLibrary.WebResult.WEB_RESULT_STATUS_FAIL;
            wr.message = "The adaptor routine was not found or could not be run.";
            ConnectorLibrary.MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Request called to run a routine for " + adaptor.CONNECTOR_INTERNAL_NAME + " adaptor.", "", ConnectorLibrary.MessageLogEvent.DEBUG);
            return wr;
        }
        public static EcommerceStandardsDocuments.ESDocumentAttribute getProductAttributes(AdaptorGeneric1 adaptor, ConnectorLibrary.AdaptorDataMapping attributeProfileProductValueExport, ConnectorLibrary.AdaptorDataMapping attributeProfileExport, ConnectorLibrary.AdaptorDataMapping attributeProfileAttributetExport)
        {
            // The document starts with an unknown-error status and a generic export message. Later
            // steps overwrite both, and the records and profile arrays stay null unless the value
            // pass completes.
            EcommerceStandardsDocuments.ESDocumentAttribute wr = new EcommerceStandardsDocuments.ESDocumentAttribute(
                ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN
                , ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 5, "", DATA_SOURCE_INTERNAL_NAME)
                , null
                , null
                , null
                );
            // These collections carry data across the three passes. Profiles gathered in the first
            // pass are looked up through the index in the second, and values from the third pass
            // go into their own list.
            List<EcommerceStandardsDocuments.ESDRecordAttributeValue> wrAttributeValues = new List<EcommerceStandardsDocuments.ESDRecordAttributeValue>();
            List<EcommerceStandardsDocuments.ESDRecordAttributeProfile> attributeProfiles = new List<EcommerceStandardsDocuments.ESDRecordAttributeProfile>();
            // Maps each trimmed profile key to its profile object so the attribute pass can find
            // the profile in one lookup. If a key repeats, the later row's profile replaces the
            // earlier one here.
            Dictionary<string, EcommerceStandardsDocuments.ESDRecordAttributeProfile> attributeProfileIndex = new Dictionary<string, EcommerceStandardsDocuments.ESDRecordAttributeProfile>();
            EcommerceStandardsDocuments.ESDRecordAttributeValue wrAux = null;
            // Set only after the value pass has read every row. It alone decides whether records,
            // profiles, configs and the success status are copied into the result.
            bool resultSetPopulated = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();



            // Cleared by a failure in the profile or attribute pass so that later passes are
            // skipped. The value pass reports its own failure without touching this flag.
            bool success = true;
            
            try
            {
                // The profile pass runs only for an ODBC mapping that maps keyAttributeProfileID.
                // If it is skipped, the index stays empty, the attribute pass attaches nothing,
                // and the value pass still runs.
                if (attributeProfileExport != null
                    && attributeProfileExport.adaptorDataSource != null
                    && attributeProfileExport.adaptorDataSource.dataSourceTypeID == (int)ConnectorLibrary.AdaptorDataSource.DataSourceTypes.ODBC
                    && attributeProfileExport.exportFieldMap.ContainsKey("keyAttributeProfileID")
                )
                {
                    // The cast relies on the ODBC type ID checked above.
                    ConnectorLibrary.AdaptorDataSourceODBC adaptorDataSource = (ConnectorLibrary.AdaptorDataSourceODBC)attributeProfileExport.adaptorDataSource;
                    System.Data.Odbc.OdbcConnection conn = new System.Data.Odbc.OdbcConnection(getODBCConnectionString(adaptorDataSource.dataSourceName
                                                                                , adaptorDataSource.dataSourceUserName
                                                                                , adaptorDataSource.dataSourceUserPassword
                                                                                )
                                                                                );
                    System.Data.Odbc.OdbcCommand cSelect = new System.Data.Odbc.OdbcCommand(attributeProfileExport.builtDataQuery, conn);
                    // If opening fails, the exception skips the inner catch and is reported by the
                    // outer catch as a configuration error.
                    conn.Open();
                    try
                    {
                        System.Data.Odbc.OdbcDataReader reader = cSelect.ExecuteReader();
                        while (reader.Read())
                        {
                            // Rows with a null profile key are dropped. Rows whose key is blank
                            // after trimming are also dropped in the next check, so every indexed
                            // key is non-empty.
                            if (reader[attributeProfileExport.getDataMappingFieldAlias("keyAttributeProfileID")] != System.DBNull.Value)
                            {
                                string key = reader[attributeProfileExport.getDataMappingFieldAlias("keyAttributeProfileID")].ToString().Trim();
                                if (!string.IsNullOrWhiteSpace(key))
                                {
                                    EcommerceStandardsDocuments.ESDRecordAttributeProfile attributeProfile = new EcommerceStandardsDocuments.ESDRecordAttributeProfile();
                                    attributeProfile.keyAttributeProfileID = key;
                                    // Optional columns are read only when the mapping defines them
                                    // and the row value is not null, and they are trimmed.
                                    // Otherwise the property keeps its default.
                                    if (attributeProfileExport.exportFieldMap.ContainsKey("description")
                                        && reader[attributeProfileExport.getDataMappingFieldAlias("description")] != System.DBNull.Value
                                        )
                                    {
                                        attributeProfile.description = reader[attributeProfileExport.getDataMappingFieldAlias("description")].ToString().Trim();
                                    }
                                    if (attributeProfileExport.exportFieldMap.ContainsKey("name")
                                        && reader[attributeProfileExport.getDataMappingFieldAlias("name")] != System.DBNull.Value
                                        )
                                    {
                                        attributeProfile.name = reader[attributeProfileExport.getDataMappingFieldAlias("name")].ToString().Trim();
                                    }
                                    // Each profile starts with an empty attribute array so the
                                    // attribute pass can grow it without a null check.
                                    attributeProfile.attributes = new EcommerceStandardsDocuments.ESDRecordAttribute[0];
                                    attributeProfiles.Add(attributeProfile);
                                    // With duplicate keys, for example two rows keyed "A", both
                                    // profiles are added to the list but only the second is
                                    // indexed. Attributes for "A" then attach to the second one,
                                    // and the first keeps an empty array.
                                    attributeProfileIndex[key] = attributeProfile;
                                }
                            }
                        }
                        reader.Close();
                    }
                    catch (Exception e)
                    {
                        // A read failure replaces the message with one carrying the exception text
                        // and marks the data source error. Clearing success stops the later
                        // passes, so no records are returned.
                        wr.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                        wr.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        success = false;
                    }
                    // The connection is closed whether or not the read failed, because the inner
                    // catch absorbs read errors.
                    conn.Close();
                }
                if (success)
                {
                    // The attribute pass needs both profile and attribute key mappings. It runs
                    // only if the profile pass did not fail, even when that pass was skipped.
                    if (attributeProfileAttributetExport != null
                        && attributeProfileAttributetExport.adaptorDataSource != null
                        && attributeProfileAttributetExport.adaptorDataSource.dataSourceTypeID == (int)ConnectorLibrary.AdaptorDataSource.DataSourceTypes.ODBC
                        && attributeProfileAttributetExport.exportFieldMap.ContainsKey("keyAttributeProfileID")
                        && attributeProfileAttributetExport.exportFieldMap.ContainsKey("keyAttributeID")
                    )
                    {
                        ConnectorLibrary.AdaptorDataSourceODBC adaptorDataSource = (ConnectorLibrary.AdaptorDataSourceODBC)attributeProfileAttributetExport.adaptorDataSource;
                        System.Data.Odbc.OdbcConnection conn = new System.Data.Odbc.OdbcConnection(getODBCConnectionString(adaptorDataSource.dataSourceName
                                                                                    , adaptorDataSource.dataSourceUserName
                                                                                    , adaptorDataSource.dataSourceUserPassword
                                                                                    )
                                                                                    );
                        System.Data.Odbc.OdbcCommand cSelect = new System.Data.Odbc.OdbcCommand(attributeProfileAttributetExport.builtDataQuery, conn);
                        conn.Open();
                        try
                        {
                            cSelect = new System.Data.Odbc.OdbcCommand(attributeProfileAttributetExport.builtDataQuery, conn);
                            System.Data.Odbc.OdbcDataReader reader = cSelect.ExecuteReader();
                            while (reader.Read())
                            {
                                // Both keys must be non-null in the row. Below, they must also be
                                // non-blank after trimming, and the profile key must already be
                                // indexed. Attributes for unknown profiles are silently dropped.
                                if (reader[attributeProfileAttributetExport.getDataMappingFieldAlias("keyAttributeProfileID")] != System.DBNull.Value
                                    && reader[attributeProfileAttributetExport.getDataMappingFieldAlias("keyAttributeID")] != System.DBNull.Value
                                    )
                                {
                                    string keyAttributeProfileID = reader[attributeProfileAttributetExport.getDataMappingFieldAlias("keyAttributeProfileID")].ToString().Trim();
                                    string keyAttributeID = reader[attributeProfileAttributetExport.getDataMappingFieldAlias("keyAttributeID")].ToString().Trim();
                                    EcommerceStandardsDocuments.ESDRecordAttributeProfile attributeProfile = null;
                                    if (!string.IsNullOrWhiteSpace(keyAttributeProfileID)
                                        && !string.IsNullOrWhiteSpace(keyAttributeID)
                                        && attributeProfileIndex.TryGetValue(keyAttributeProfileID, out attributeProfile)
                                    )
                                    {
                                        EcommerceStandardsDocuments.ESDRecordAttribute attribute = new EcommerceStandardsDocuments.ESDRecordAttribute();
                                        attribute.keyAttributeID = keyAttributeID;
                                        if (attributeProfileAttributetExport.exportFieldMap.ContainsKey("name")
                                            && reader[attributeProfileAttributetExport.getDataMappingFieldAlias("name")] != System.DBNull.Value
                                            )
                                        {
                                            attribute.name = reader[attributeProfileAttributetExport.getDataMappingFieldAlias("name")].ToString().Trim();
                                        }
                                        // The data type is reduced to two values, compared
                                        // case-insensitively after trimming. For example, " number
                                        // " becomes NUMBER and "Text" or "date" becomes STRING.
                                        // With no mapped or non-null column, dataType stays unset.
                                        if (attributeProfileAttributetExport.exportFieldMap.ContainsKey("dataType")
                                            && reader[attributeProfileAttributetExport.getDataMappingFieldAlias("dataType")] != System.DBNull.Value
                                            )
                                        {
                                            attribute.dataType = reader[attributeProfileAttributetExport.getDataMappingFieldAlias("dataType")].ToString().Trim();
                                            if (attribute.dataType.ToUpper().Trim() == "NUMBER")
                                            {
                                                attribute.dataType = "NUMBER";
                                            }
                                            else
                                            {
                                                attribute.dataType = "STRING";
                                            }
                                        }

                                        // Grows the profile's array by one slot and stores the new
                                        // attribute last, keeping source row order. For example, a
                                        // profile holding two attributes ends up with three.
                                        EcommerceStandardsDocuments.ESDRecordAttribute[] attrTmp = attributeProfile.attributes;
                                        Array.Resize(ref attrTmp, attrTmp.Length + 1);
                                        attrTmp[attrTmp.Length - 1] = attribute;

                                        // Assigning the resized array back is needed because
                                        // Array.Resize creates a new array rather than growing the
                                        // one the profile holds.
                                        attributeProfile.attributes = attrTmp;
                                    }
                                }
                            }
                            reader.Close();
                        }
                        catch (Exception e)
                        {
                            wr.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                            wr.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            success = false;
                        }
                        conn.Close();
                    }
                }
                // The value pass has no null or type checks on its mapping. A null mapping throws
                // here and is reported by the outer catch as a configuration error.
                if (success)
                {
                    ConnectorLibrary.AdaptorDataSourceODBC adaptorDataSource = (ConnectorLibrary.AdaptorDataSourceODBC)attributeProfileProductValueExport.adaptorDataSource;
                    System.Data.Odbc.OdbcConnection conn = new System.Data.Odbc.OdbcConnection(getODBCConnectionString(adaptorDataSource.dataSourceName
                                                                                , adaptorDataSource.dataSourceUserName
                                                                                , adaptorDataSource.dataSourceUserPassword
                                                                                )
                                                                                );
                    System.Data.Odbc.OdbcCommand cSelect = new System.Data.Odbc.OdbcCommand(attributeProfileProductValueExport.builtDataQuery, conn);
                    conn.Open();
                    try
                    {
                        cSelect = new System.Data.Odbc.OdbcCommand(attributeProfileProductValueExport.builtDataQuery, conn);
                        System.Data.Odbc.OdbcDataReader reader = cSelect.ExecuteReader();
                        while (reader.Read())
                        {
                            // A row becomes a value record only when all three key columns are
                            // mapped and non-null. Unlike the earlier passes, blank keys are kept,
                            // and keys are not checked against the profile index.
                            if (attributeProfileProductValueExport.exportFieldMap.ContainsKey("keyAttributeProfileID")
                                && reader[attributeProfileProductValueExport.getDataMappingFieldAlias("keyAttributeProfileID")] != System.DBNull.Value
                                && attributeProfileProductValueExport.exportFieldMap.ContainsKey("keyAttributeID")
                                && reader[attributeProfileProductValueExport.getDataMappingFieldAlias("keyAttributeID")] != System.DBNull.Value
                                && attributeProfileProductValueExport.exportFieldMap.ContainsKey("keyProductID")
                                && reader[attributeProfileProductValueExport.getDataMappingFieldAlias("keyProductID")] != System.DBNull.Value
                                )
                            {
                                wrAux = new EcommerceStandardsDocuments.ESDRecordAttributeValue();
                                wrAux.keyProductID = reader[attributeProfileProductValueExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                wrAux.keyAttributeProfileID = reader[attributeProfileProductValueExport.getDataMappingFieldAlias("keyAttributeProfileID")].ToString().Trim();
                                wrAux.keyAttributeID = reader[attributeProfileProductValueExport.getDataMappingFieldAlias("keyAttributeID")].ToString().Trim();
                                if (attributeProfileProductValueExport.exportFieldMap.ContainsKey("numberValue")
                                    && reader[attributeProfileProductValueExport.getDataMappingFieldAlias("numberValue")] != System.DBNull.Value
                                    )
                                {
                                    // A value that cannot be converted to decimal, such as "abc",
                                    // is stored as 0 rather than failing the export. A null or
                                    // unmapped column leaves numberValue at its default.
                                    try
                                    {
                                        wrAux.numberValue = Convert.ToDecimal(reader[attributeProfileProductValueExport.getDataMappingFieldAlias("numberValue")]);
                                    }
                                    catch (Exception)
                                    {
                                        wrAux.numberValue = 0;
                                    }
                                }
                                if (attributeProfileProductValueExport.exportFieldMap.ContainsKey("stringValue")
                                    && reader[attributeProfileProductValueExport.getDataMappingFieldAlias("stringValue")] != System.DBNull.Value
                                    )
                                {
                                    wrAux.stringValue = reader[attributeProfileProductValueExport.getDataMappingFieldAlias("stringValue")].ToString().Trim();
                                }
                                // One record per qualifying row is added, so duplicate rows give
                                // duplicate records.
                                wrAttributeValues.Add(wrAux);
                            }
                        }

                        // Records the mapped column list under "dataFields" for the result's
                        // configs. This is only reached after every row has been read.
                        configs.Add("dataFields", generateColumnList(attributeProfileProductValueExport.exportFieldMap));
                        resultSetPopulated = true;

                        // The success message carries the built query text. It replaces the
                        // generic message, but the status is set to success only further down.
                        wr.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 1, attributeProfileProductValueExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception e)
                    {
                        // A failure here leaves resultSetPopulated false, so any values already
                        // collected are discarded and the result carries this error status.
                        wr.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                        wr.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    conn.Close();
                }
            }
            catch (Exception e)
            {
                // Catches failures outside the inner read blocks, such as connection open errors,
                // invalid casts or a null value mapping, and reports them as an incorrect
                // connector configuration.
                wr.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                wr.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // All result data is attached together, so a caller sees either the full profile and
            // value arrays with success status, or null arrays with the last error status set.
            if (resultSetPopulated)
            {
                wr.dataRecords = wrAttributeValues.ToArray();

                wr.configs = configs;

                wr.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;

                wr.attributeProfiles = attributeProfiles.ToArray();
            }
            return wr;
        }

    }
}
