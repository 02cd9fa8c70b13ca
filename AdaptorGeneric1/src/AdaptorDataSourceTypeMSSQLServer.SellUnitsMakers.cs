/*
 * Extracts sell units, makers, maker models and maker model attribute values from a SQL Server
 * database into standard export documents. Each method opens its own connection from the
 * credentials held on the mapping's data source, runs the mapping's prebuilt query, and copies
 * only the mapped columns of each row into a record, skipping rows whose key column is missing or
 * null. The first three methods return a document whose status starts as unknown error and becomes
 * success only after every row has been read. A failure while connecting or querying leaves the
 * records unset and sets a coded message and status instead. The attribute method instead groups
 * values into lists keyed by upper-cased model key and reports completion through an out flag.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeMSSQLServer
    {
        #region Data extract functions
        //
        // Get sell units
        public static ESDocumentSellUnit getSellUnits(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // init result
            ESDocumentSellUnit result = new ESDocumentSellUnit(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sell Units", 5, "", AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME),
                null, null);

            // create document record list
            List<ESDRecordSellUnit> exportRecords = new List<ESDRecordSellUnit>();

            // export record
            ESDRecordSellUnit exportRecord = null;

            // flags
            bool validExport = false;

            // config
            Dictionary<string, string> config = new Dictionary<string, string>();

            // colum names
            Dictionary<string, int> columnNames = new Dictionary<string, int>();

            // Any failure before the inner block lands in the outer catch and is reported as a
            // configuration problem rather than a processing one. This includes the cast of the
            // data source to the SQL Server type failing or the connection not opening.
            try
            {
                // get the data source
                AdaptorDataSourceMSSQLServer adaptorDataSource = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;

                // set query companyMasterConnection string
                SqlConnectionStringBuilder companyMasterConnection = new SqlConnectionStringBuilder();
                // The connection uses SQL Server login credentials taken directly from the data
                // source. The builder quotes each value, so characters such as semicolons in the
                // password do not break the connection string.
                companyMasterConnection.DataSource = adaptorDataSource.dataSourceLocation;
                companyMasterConnection.InitialCatalog = adaptorDataSource.dataSourceName;
                companyMasterConnection.UserID = adaptorDataSource.dataSourceUserName;
                companyMasterConnection.Password = adaptorDataSource.dataSourceUserPassword;

                // set up data source
                SqlConnection connection = new SqlConnection(companyMasterConnection.ConnectionString);
                // Opening happens before the inner try, so an unreachable server or a bad login is
                // reported with message code 3, not 4.
                connection.Open();

                // Running the query, reading every row and building the config all happen here.
                // Any query or conversion error is therefore caught while the connection is open,
                // and the Close below still runs.
                try
                {
                    // submit the data extract query
                    SqlCommand dataCommands = new SqlCommand(dataExport.builtDataQuery, connection);
                    // Each field is read by the alias that getDataMappingFieldAlias returns for
                    // it. If the query returns no column with that alias, the reader's indexer
                    // throws and the whole export falls to the processing-error catch, so rows
                    // already read are not attached.
                    SqlDataReader sqlReader = dataCommands.ExecuteReader();

                    // get export records
                    while (sqlReader.Read())
                    {
                        // do we have a key value - if not then ignore
                        if ((dataExport.exportFieldMap.ContainsKey("keySellUnitID")) && !(sqlReader[dataExport.getDataMappingFieldAlias("keySellUnitID")] == System.DBNull.Value))
                        {
                            // create record
                            exportRecord = new ESDRecordSellUnit();

                            // key
                            exportRecord.keySellUnitID = sqlReader[dataExport.getDataMappingFieldAlias("keySellUnitID")].ToString().Trim();

                            // sell unit code
                            if ((dataExport.exportFieldMap.ContainsKey("sellUnitCode")) && !(sqlReader[dataExport.getDataMappingFieldAlias("sellUnitCode")] == System.DBNull.Value))
                            {
                                // Values are converted with ToString and trimmed. A numeric code
                                // column holding 42 becomes the string "42", and padding from
                                // fixed-width char columns is removed.
                                exportRecord.sellUnitCode = sqlReader[dataExport.getDataMappingFieldAlias("sellUnitCode")].ToString().Trim();
                            }

                            // sell unit label
                            if ((dataExport.exportFieldMap.ContainsKey("sellUnitLabel")) && !(sqlReader[dataExport.getDataMappingFieldAlias("sellUnitLabel")] == System.DBNull.Value))
                            {
                                exportRecord.sellUnitLabel = sqlReader[dataExport.getDataMappingFieldAlias("sellUnitLabel")].ToString().Trim();
                            }

                            // is base unit
                            if ((dataExport.exportFieldMap.ContainsKey("isBaseUnit")) && !(sqlReader[dataExport.getDataMappingFieldAlias("isBaseUnit")] == System.DBNull.Value))
                            {
                                // Only the exact trimmed text Y marks a base unit, and any other
                                // non-null value is stored as N. This includes lower-case y, 1 and
                                // true. When the column is unmapped or null, the field keeps
                                // whatever default the record has.
                                string isBaseUnit = sqlReader[dataExport.getDataMappingFieldAlias("isBaseUnit")].ToString().Trim();
                                exportRecord.isBaseUnit = "N";
                                if (isBaseUnit == "Y")
                                {
                                    exportRecord.isBaseUnit = "Y";
                                }
                            }

                            // get key parent sell unit id
                            if ((dataExport.exportFieldMap.ContainsKey("keySellUnitParentID")) && !(sqlReader[dataExport.getDataMappingFieldAlias("keySellUnitParentID")] == System.DBNull.Value))
                            {
                                // The parent key is copied as text without checking that a sell
                                // unit with that key exists in this extract.
                                exportRecord.keySellUnitParentID = sqlReader[dataExport.getDataMappingFieldAlias("keySellUnitParentID")].ToString().Trim();
                            }

                            // add record
                            exportRecords.Add(exportRecord);
                        }
                    }

                    // set fields included in data extract
                    config.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                    // flag success
                    validExport = true;

                    // set message
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sell Units", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception ex2)
                {
                    // Message code 4 carries the exception text rather than the query. This
                    // separates a failed query or row conversion from the connection failures
                    // reported below.
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sell Units", 4, ex2.Message, DATA_SOURCE_INTERNAL_NAME);

                    // validExport is still false here, so the records read before the failure are
                    // never attached to the result.
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // This line is reached both after success and after a handled processing error,
                // because the inner catch absorbs every exception.
                connection.Close();
            }
            catch (Exception ex)
            {
                // Message code 3 is used for failures outside the query block, such as the data
                // source not being a SQL Server source or the connection failing to open.
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sell Units", 3, ex.Message, DATA_SOURCE_INTERNAL_NAME);

                // This one status covers network, login and cast errors alike, because all outer
                // failures share this handler.
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // did we get the export records
            if (validExport)
            {
                // Records are attached only once the whole result set has been read. With zero
                // matching rows this is an empty array, not null, and the status is still success.
                result.dataRecords = exportRecords.ToArray();
                // The config holds a single dataFields entry, built by generateColumnList from the
                // export field map.
                result.configs = config;
                // Success overwrites the unknown-error status set when the result was created, and
                // only this branch does so.
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // return
            return result;
        }

        //
        // Get makers
        public static ESDocumentMaker getMakers(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // init result
            ESDocumentMaker result = new ESDocumentMaker(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Makers", 5, "", AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME),
                null, null);

            // create document record list
            List<ESDRecordMaker> exportRecords = new List<ESDRecordMaker>();

            // export record
            ESDRecordMaker exportRecord = null;

            // flags
            bool validExport = false;

            // config
            Dictionary<string, string> config = new Dictionary<string, string>();

            // colum names
            Dictionary<string, int> columnNames = new Dictionary<string, int>();

            // This uses the same connection and error handling as the sell unit extract. Outer
            // failures give code 3 and a configuration status, and query failures give code 4 and
            // a processing status.
            try
            {
                // get the data source
                AdaptorDataSourceMSSQLServer adaptorDataSource = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;

                // set query companyMasterConnection string
                SqlConnectionStringBuilder companyMasterConnection = new SqlConnectionStringBuilder();
                companyMasterConnection.DataSource = adaptorDataSource.dataSourceLocation;
                companyMasterConnection.InitialCatalog = adaptorDataSource.dataSourceName;
                companyMasterConnection.UserID = adaptorDataSource.dataSourceUserName;
                companyMasterConnection.Password = adaptorDataSource.dataSourceUserPassword;

                // set up data source
                SqlConnection connection = new SqlConnection(companyMasterConnection.ConnectionString);

                // submit the data extract query
                SqlCommand dataCommands = new SqlCommand(dataExport.builtDataQuery, connection);
                // Here the command is created before opening, but it does not run until
                // ExecuteReader inside the inner block.
                connection.Open();

                try
                {
                    // ExecuteReader runs the query text exactly as stored in builtDataQuery, with
                    // no parameters added here.
                    SqlDataReader sqlReader = dataCommands.ExecuteReader();

                    // get export records
                    while (sqlReader.Read())
                    {
                        // do we have a key value - if not then ignore
                        if ((dataExport.exportFieldMap.ContainsKey("keyMakerID")) && !(sqlReader[dataExport.getDataMappingFieldAlias("keyMakerID")] == System.DBNull.Value))
                        {
                            // create record
                            exportRecord = new ESDRecordMaker();

                            // key
                            exportRecord.keyMakerID = sqlReader[dataExport.getDataMappingFieldAlias("keyMakerID")].ToString().Trim();

                            // maker code
                            if ((dataExport.exportFieldMap.ContainsKey("makerCode")) && !(sqlReader[dataExport.getDataMappingFieldAlias("makerCode")] == System.DBNull.Value))
                            {
                                exportRecord.makerCode = sqlReader[dataExport.getDataMappingFieldAlias("makerCode")].ToString().Trim();
                            }

                            // name
                            if ((dataExport.exportFieldMap.ContainsKey("name")) && !(sqlReader[dataExport.getDataMappingFieldAlias("name")] == System.DBNull.Value))
                            {
                                // name, makerSearchCode, groupClass and orgName follow the same
                                // pattern as the code. Present, non-null values become trimmed
                                // text, and the others stay unset.
                                exportRecord.name = sqlReader[dataExport.getDataMappingFieldAlias("name")].ToString().Trim();
                            }

                            // maker search code
                            if ((dataExport.exportFieldMap.ContainsKey("makerSearchCode")) && !(sqlReader[dataExport.getDataMappingFieldAlias("makerSearchCode")] == System.DBNull.Value))
                            {
                                exportRecord.makerSearchCode = sqlReader[dataExport.getDataMappingFieldAlias("makerSearchCode")].ToString().Trim();
                            }

                            // group class
                            if ((dataExport.exportFieldMap.ContainsKey("groupClass")) && !(sqlReader[dataExport.getDataMappingFieldAlias("groupClass")] == System.DBNull.Value))
                            {
                                exportRecord.groupClass = sqlReader[dataExport.getDataMappingFieldAlias("groupClass")].ToString().Trim();
                            }

                            // ordering
                            if ((dataExport.exportFieldMap.ContainsKey("ordering")) && !(sqlReader[dataExport.getDataMappingFieldAlias("ordering")] == System.DBNull.Value))
                            {
                                // A value that cannot become an int is swallowed here, and
                                // ordering keeps its default while the row is still exported.
                                // Examples are the text abc or a number beyond Int32 range.
                                // Convert rounds fractional numbers to the nearest integer with
                                // ties to even, so 2.5 becomes 2 and 3.5 becomes 4.
                                try
                                {
                                    exportRecord.ordering = Convert.ToInt32(sqlReader[dataExport.getDataMappingFieldAlias("ordering")]);
                                }
                                catch { }
                            }

                            // established date
                            if ((dataExport.exportFieldMap.ContainsKey("establishedDate")) && !(sqlReader[dataExport.getDataMappingFieldAlias("establishedDate")] == System.DBNull.Value))
                            {
                                // A date column becomes a millisecond offset from epochDateTime,
                                // and any other type is taken to already hold that number.
                                if (sqlReader[dataExport.getDataMappingFieldAlias("establishedDate")] is DateTime)
                                {
                                    TimeSpan ts = Convert.ToDateTime(sqlReader[dataExport.getDataMappingFieldAlias("establishedDate")]) - epochDateTime;
                                    // The cast truncates sub-millisecond parts. A date 1.5 seconds
                                    // plus 0.4 milliseconds after epochDateTime gives
                                    // TotalMilliseconds 1500.4 and stores 1500. A date before
                                    // epochDateTime gives a negative value.
                                    exportRecord.establishedDate = (long)ts.TotalMilliseconds;
                                }
                                else
                                {
                                    // No try surrounds this conversion, unlike ordering, whose
                                    // errors are ignored. Non-numeric text here throws and fails
                                    // the whole extract with the processing status.
                                    exportRecord.establishedDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("establishedDate")]);
                                }
                            }

                            // org name
                            if ((dataExport.exportFieldMap.ContainsKey("orgName")) && !(sqlReader[dataExport.getDataMappingFieldAlias("orgName")] == System.DBNull.Value))
                            {
                                exportRecord.orgName = sqlReader[dataExport.getDataMappingFieldAlias("orgName")].ToString().Trim();
                            }

                            // authority numbers
                            if ((dataExport.exportFieldMap.ContainsKey("authorityNumbers")) && !(sqlReader[dataExport.getDataMappingFieldAlias("authorityNumbers")] == System.DBNull.Value))
                            {
                                // The whole value is trimmed before splitting, but each part is
                                // not. So "A1, B2" yields A1 and " B2", and an empty string yields
                                // a one-element array holding an empty string.
                                exportRecord.authorityNumbers = sqlReader[dataExport.getDataMappingFieldAlias("authorityNumbers")].ToString().Trim().Split(',');
                            }

                            // authority number labels
                            if ((dataExport.exportFieldMap.ContainsKey("authorityNumberLabels")) && !(sqlReader[dataExport.getDataMappingFieldAlias("authorityNumberLabels")] == System.DBNull.Value))
                            {
                                // Labels are split the same way, and nothing checks that their
                                // count matches authorityNumbers.
                                exportRecord.authorityNumberLabels = sqlReader[dataExport.getDataMappingFieldAlias("authorityNumberLabels")].ToString().Trim().Split(',');
                            }

                            // authority number types
                            if ((dataExport.exportFieldMap.ContainsKey("authorityNumberTypes")) && !(sqlReader[dataExport.getDataMappingFieldAlias("authorityNumberTypes")] == System.DBNull.Value))
                            {
                                // convert type
                                string[] authorityNumbers = sqlReader[dataExport.getDataMappingFieldAlias("authorityNumberTypes")].ToString().Trim().Split(',');
                                // Each comma-separated part is parsed on its own, so 1,x,3 gives
                                // [1, 3]. A dropped part shortens this array, and its positions
                                // then no longer line up with those of the numbers and labels.
                                List<int> authorityNumberTypes = new List<int>();
                                foreach (string sType in authorityNumbers)
                                {
                                    try
                                    {
                                        // Convert.ToInt32 on a string accepts surrounding spaces,
                                        // so a part like " 2" still parses. Empty parts throw and
                                        // are skipped.
                                        authorityNumberTypes.Add(Convert.ToInt32(sType));
                                    }
                                    catch { }
                                }

                                // set
                                exportRecord.authorityNumberTypes = authorityNumberTypes.ToArray();
                            }

                            // add record
                            exportRecords.Add(exportRecord);
                        }
                    }

                    // set fields included in data extract
                    config.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                    // flag success
                    validExport = true;

                    // set message
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Makers", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception ex2)
                {
                    // Any exception from reading or converting a row ends up here, so one bad date
                    // value loses the whole maker extract.
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Makers", 4, ex2.Message, DATA_SOURCE_INTERNAL_NAME);

                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Closing here releases the connection whether the rows were read or the inner
                // catch handled a failure.
                connection.Close();
            }
            catch (Exception ex)
            {
                // Reaching here means the cast, the connection string or Open failed, so no query
                // ran.
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Makers", 3, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // did we get the export records
            if (validExport)
            {
                // On success, maker records are attached in the order the query returned them.
                // Duplicate keys are not merged, so a key appearing twice yields two records.
                result.dataRecords = exportRecords.ToArray();
                result.configs = config;
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // return
            return result;
        }

        //
        // Get maker models
        public static ESDocumentMakerModel getMakerModels(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // init result
            ESDocumentMakerModel result = new ESDocumentMakerModel(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Models", 5, "", AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME),
                null, null);

            // create document record list
            List<ESDRecordMakerModel> exportRecords = new List<ESDRecordMakerModel>();

            // export record
            ESDRecordMakerModel exportRecord = null;

            // flags
            bool validExport = false;

            // config
            Dictionary<string, string> config = new Dictionary<string, string>();

            // The maker model extract reuses the same open, query and two-level error handling,
            // and only the mapped fields differ.
            try
            {
                // get the data source
                AdaptorDataSourceMSSQLServer adaptorDataSource = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;

                // set query companyMasterConnection string
                SqlConnectionStringBuilder companyMasterConnection = new SqlConnectionStringBuilder();
                companyMasterConnection.DataSource = adaptorDataSource.dataSourceLocation;
                companyMasterConnection.InitialCatalog = adaptorDataSource.dataSourceName;
                companyMasterConnection.UserID = adaptorDataSource.dataSourceUserName;
                companyMasterConnection.Password = adaptorDataSource.dataSourceUserPassword;

                // set up data source
                SqlConnection connection = new SqlConnection(companyMasterConnection.ConnectionString);

                // submit the data extract query
                SqlCommand dataCommands = new SqlCommand(dataExport.builtDataQuery, connection);
                connection.Open();

                try
                {
                    // The reader moves forward row by row and is never rewound, so each row is
                    // mapped once, in query order.
                    SqlDataReader sqlReader = dataCommands.ExecuteReader();

                    // get export records
                    while (sqlReader.Read())
                    {
                        // do we have a key value - if not then ignore
                        if ((dataExport.exportFieldMap.ContainsKey("keyMakerModelID")) && !(sqlReader[dataExport.getDataMappingFieldAlias("keyMakerModelID")] == System.DBNull.Value))
                        {
                            // create record
                            exportRecord = new ESDRecordMakerModel();

                            // model key
                            exportRecord.keyMakerModelID = sqlReader[dataExport.getDataMappingFieldAlias("keyMakerModelID")].ToString().Trim();

                            // maker key
                            if((dataExport.exportFieldMap.ContainsKey("keyMakerID")) && !(sqlReader[dataExport.getDataMappingFieldAlias("keyMakerID")] == System.DBNull.Value))
                            {
                                // The maker key is optional and copied as text, so models without
                                // a maker are still exported with this field unset.
                                exportRecord.keyMakerID = sqlReader[dataExport.getDataMappingFieldAlias("keyMakerID")].ToString().Trim();
                            }

                            // model code
                            if ((dataExport.exportFieldMap.ContainsKey("modelCode")) && !(sqlReader[dataExport.getDataMappingFieldAlias("modelCode")] == System.DBNull.Value))
                            {
                                exportRecord.modelCode = sqlReader[dataExport.getDataMappingFieldAlias("modelCode")].ToString().Trim();
                            }

                            // model sub code
                            if ((dataExport.exportFieldMap.ContainsKey("modelSubCode")) && !(sqlReader[dataExport.getDataMappingFieldAlias("modelSubCode")] == System.DBNull.Value))
                            {
                                // modelCode and modelSubCode are kept as separate trimmed strings
                                // and are never combined.
                                exportRecord.modelSubCode = sqlReader[dataExport.getDataMappingFieldAlias("modelSubCode")].ToString().Trim();
                            }

                            // name
                            if ((dataExport.exportFieldMap.ContainsKey("name")) && !(sqlReader[dataExport.getDataMappingFieldAlias("name")] == System.DBNull.Value))
                            {
                                exportRecord.name = sqlReader[dataExport.getDataMappingFieldAlias("name")].ToString().Trim();
                            }

                            // model search code
                            if ((dataExport.exportFieldMap.ContainsKey("modelSearchCode")) && !(sqlReader[dataExport.getDataMappingFieldAlias("modelSearchCode")] == System.DBNull.Value))
                            {
                                exportRecord.modelSearchCode = sqlReader[dataExport.getDataMappingFieldAlias("modelSearchCode")].ToString().Trim();
                            }

                            // group class
                            if ((dataExport.exportFieldMap.ContainsKey("groupClass")) && !(sqlReader[dataExport.getDataMappingFieldAlias("groupClass")] == System.DBNull.Value))
                            {
                                exportRecord.groupClass = sqlReader[dataExport.getDataMappingFieldAlias("groupClass")].ToString().Trim();
                            }

                            // release date
                            if ((dataExport.exportFieldMap.ContainsKey("releasedDate")) && !(sqlReader[dataExport.getDataMappingFieldAlias("releasedDate")] == System.DBNull.Value))
                            {
                                // Both date fields here use the same rule as the maker established
                                // date. A DateTime becomes milliseconds since epochDateTime, and
                                // anything else goes through Convert.ToInt64 without a guard.
                                if (sqlReader[dataExport.getDataMappingFieldAlias("releasedDate")] is DateTime)
                                {
                                    TimeSpan ts = Convert.ToDateTime(sqlReader[dataExport.getDataMappingFieldAlias("releasedDate")]) - epochDateTime;
                                    exportRecord.releasedDate = (long)ts.TotalMilliseconds;
                                }
                                else
                                {
                                    exportRecord.releasedDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("releasedDate")]);
                                }
                            }

                            // created date
                            if ((dataExport.exportFieldMap.ContainsKey("createdDate")) && !(sqlReader[dataExport.getDataMappingFieldAlias("createdDate")] == System.DBNull.Value))
                            {
                                if (sqlReader[dataExport.getDataMappingFieldAlias("createdDate")] is DateTime)
                                {
                                    TimeSpan ts = Convert.ToDateTime(sqlReader[dataExport.getDataMappingFieldAlias("createdDate")]) - epochDateTime;
                                    // For example, a createdDate exactly one day after
                                    // epochDateTime stores 86400000.
                                    exportRecord.createdDate = (long)ts.TotalMilliseconds;
                                }
                                else
                                {
                                    // The string 1500 converts to 1500. A decimal such as 1500.5
                                    // is rounded by Convert to the nearest integer with ties to
                                    // even, giving 1500.
                                    exportRecord.createdDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("createdDate")]);
                                }
                            }

                            // add record
                            exportRecords.Add(exportRecord);
                        }
                    }

                    // set fields included in data extract
                    config.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                    // flag success
                    validExport = true;

                    // set message
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Models", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception ex2)
                {
                    // Code 4 here, like in the other extracts, means the connection opened but the
                    // query or a row conversion failed.
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Models", 4, ex2.Message, DATA_SOURCE_INTERNAL_NAME);

                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // The connection is closed on both the success path and the handled query-failure
                // path.
                connection.Close();
            }
            catch (Exception ex)
            {
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Models", 3, ex.Message, DATA_SOURCE_INTERNAL_NAME);

                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // did we get the export records
            if (validExport)
            {
                // As in the other extracts, the record array, config and success status are set
                // together. dataRecords is therefore non-null only when the status is success.
                result.dataRecords = exportRecords.ToArray();
                result.configs = config;
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // return
            return result;
        }

        //
        // Get maker model attributes
        public static Dictionary<string, List<ESDRecordAttributeValue>> getMakerModelAttributeRecords(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, out bool dataReturned)
        {
            string result = Adaptor.setDataExportMessage(
                adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Attributes", 5, "", AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME);

            // export records
            Dictionary<string, List<ESDRecordAttributeValue>> exportRecords = new Dictionary<string, List<ESDRecordAttributeValue>>();

            // create document record list
            List<ESDRecordMakerModel> makerModelRecords = new List<ESDRecordMakerModel>();

            // export record
            ESDRecordAttributeValue exportRecord = null;

            // data found
            dataReturned = false;

            // This method returns no status. Callers learn of success only through dataReturned,
            // which stays false if the connection or query fails.
            try
            {
                // get the data source
                AdaptorDataSourceMSSQLServer adaptorDataSource = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;

                // set query companyMasterConnection string
                SqlConnectionStringBuilder companyMasterConnection = new SqlConnectionStringBuilder();
                companyMasterConnection.DataSource = adaptorDataSource.dataSourceLocation;
                companyMasterConnection.InitialCatalog = adaptorDataSource.dataSourceName;
                companyMasterConnection.UserID = adaptorDataSource.dataSourceUserName;
                companyMasterConnection.Password = adaptorDataSource.dataSourceUserPassword;

                // set up data source
                SqlConnection connection = new SqlConnection(companyMasterConnection.ConnectionString);

                // submit the data extract query
                SqlCommand dataCommands = new SqlCommand(dataExport.builtDataQuery, connection);
                connection.Open();

                // If the query fails partway, dataReturned stays false, but the dictionary already
                // holds the groups built from earlier rows and is still returned.
                try
                {
                    // A row is used only when the profile, attribute and model keys are all mapped
                    // and non-null. The && chain stops at the first failing test, so unmapped
                    // aliases are never read.
                    SqlDataReader sqlReader = dataCommands.ExecuteReader();

                    // get export records
                    while (sqlReader.Read())
                    {
                        // do we have a key value - if not then ignore
                        if ((dataExport.exportFieldMap.ContainsKey("keyAttributeProfileID")) && (sqlReader[dataExport.getDataMappingFieldAlias("keyAttributeProfileID")] != System.DBNull.Value)
                            && (dataExport.exportFieldMap.ContainsKey("keyAttributeID")) && (sqlReader[dataExport.getDataMappingFieldAlias("keyAttributeID")] != System.DBNull.Value)
                            && (dataExport.exportFieldMap.ContainsKey("keyMakerModelID")) && !(sqlReader[dataExport.getDataMappingFieldAlias("keyMakerModelID")] == System.DBNull.Value))
                        {
                            // valid attribute
                            bool validAttributeValue = false;
                            // A fresh record is made for each row, and it is dropped unless a
                            // number or string value is found below.
                            exportRecord = new ESDRecordAttributeValue();

                            // get the number value if its specified
                            if ((dataExport.exportFieldMap.ContainsKey("numberValue")) && !(sqlReader[dataExport.getDataMappingFieldAlias("numberValue")] == System.DBNull.Value))
                            {
                                // A number that cannot be converted, such as the text n/a, is
                                // stored as 0 and still counts as a value, so the row is kept. Any
                                // numeric SQL type converts to decimal, so an int 7 becomes 7.
                                try
                                {
                                    exportRecord.numberValue = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("numberValue")]);
                                }
                                catch (Exception)
                                {
                                    exportRecord.numberValue = 0;
                                }
                                validAttributeValue = true;
                            }
                            // When both columns hold values, both are set on the same record. A
                            // string of only spaces still counts as a value and becomes empty
                            // after Trim.
                            if ((dataExport.exportFieldMap.ContainsKey("stringValue")) && !(sqlReader[dataExport.getDataMappingFieldAlias("stringValue")] == System.DBNull.Value))
                            {
                                exportRecord.stringValue = sqlReader[dataExport.getDataMappingFieldAlias("stringValue")].ToString().Trim();
                                validAttributeValue = true;
                            }

                            // if we have an attribute value, then add
                            if (validAttributeValue)
                            {
                                // add attribute id
                                exportRecord.keyAttributeProfileID = sqlReader[dataExport.getDataMappingFieldAlias("keyAttributeProfileID")].ToString().Trim();
                                // Keys are read only after a value is confirmed, so rows with no
                                // value never produce an attribute record.
                                exportRecord.keyAttributeID = sqlReader[dataExport.getDataMappingFieldAlias("keyAttributeID")].ToString().Trim();

                                // get the model
                                string modelKey = sqlReader[dataExport.getDataMappingFieldAlias("keyMakerModelID")].ToString().Trim().ToUpper();
                                // The key is upper-cased after trimming, so " ab1 " and "AB1" fall
                                // into the same group. A key that is empty or only spaces is not
                                // null, so it passes the row check but is dropped here.
                                if (!string.IsNullOrWhiteSpace(modelKey))
                                {
                                    List<ESDRecordAttributeValue> attributes;
                                    // TryGetValue fetches the list for a model already seen.
                                    // Otherwise a new list is created and stored before adding, so
                                    // each model key maps to exactly one list holding its values
                                    // in query order.
                                    if (!exportRecords.TryGetValue(modelKey, out attributes))
                                    {
                                        attributes = new List<ESDRecordAttributeValue>();
                                        exportRecords[modelKey] = attributes;
                                    }
                                    // Adding to the list already stored in the dictionary updates
                                    // that model's group in place.
                                    attributes.Add(exportRecord);
                                }
                            }
                        }
                    }

                    // indicate we got data
                    dataReturned = true;

                    // generate message
                    result = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Attributes", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception ex2)
                {
                    // generate message
                    result = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Attributes", 4, ex2.Message, AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME);
                }

                // The connection is closed after both success and a handled query failure. When
                // Open itself fails, control skips to the outer catch and this line is not
                // reached.
                connection.Close();
            }
            catch (Exception ex)
            {
                // generate message
                result = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Attributes", 3, ex.Message, AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME);
            }

            // return
            return exportRecords;
        }
        #endregion
    }
}
