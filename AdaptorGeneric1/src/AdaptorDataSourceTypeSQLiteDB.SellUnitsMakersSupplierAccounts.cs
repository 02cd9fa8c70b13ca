/*
 * Exports sell units, makers, maker models, maker model attributes, supplier accounts, their
 * addresses and contacts, and supplier purchase order enquiry results from a SQLite file into
 * ecommerce standards documents. Most methods follow one pattern: open a connection from the
 * mapping's data source file path, run a query, and copy each row's mapped columns into a record,
 * reading them by alias. Records, a dataFields config and a success status are attached only if
 * the whole read finished. An inner catch reports query and row failures as processing errors, and
 * an outer catch reports cast, connection and open failures as configuration errors. The attribute
 * method returns a dictionary keyed by upper-cased model ID instead of a document. The enquiry
 * method fills placeholders in its query and binds caller values as parameters before running it.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Web;

using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1
{
    /// <summary>
    /// DataSourceType:SQLiteDB - exports of sell units, makers, maker models and their
    /// attributes, supplier accounts, their addresses and contacts, and supplier account enquiry
    /// records.
    /// </summary>
    partial class AdaptorDataSourceTypeSQLiteDB
    {
        /// <summary>
        /// Builds a sell unit document from one SQLite query. Each row with a non-null keySellUnitID
        /// becomes one record, every other mapped field is optional, and text values are trimmed.
        /// </summary>
        public static ESDocumentSellUnit getSellUnits(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // The document starts as an unknown-error result carrying a starting message. It
            // becomes a success only in the final block, so any path that never sets flag returns
            // either this status or one of the error statuses set in the catches below.
            ESDocumentSellUnit eSDocumentSellUnit = new ESDocumentSellUnit(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sell Units", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordSellUnit> list = new List<ESDRecordSellUnit>();
            ESDRecordSellUnit eSDRecordSellUnit = null;
            // flag turns true only after every row has been read and the column list built. It
            // gates copying list and dictionary into the document, so rows collected before a
            // failure are dropped rather than returned as a partial result.
            bool flag = false;
            // Receives a single "dataFields" entry built from the field map, and becomes the
            // document's configs only on success.
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            try
            {
                // This outer try covers the cast to the SQLite data source, building the connection
                // and opening it. Failures there are reported as incorrect configuration, not as
                // processing errors.
                AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
                // getDatabaseConnectionString turns the data source's file path into the
                // connection string. The command runs builtDataQuery exactly as mapped, with no
                // parameters bound, so any filtering must already be written into that query text.
                SQLiteConnection dbConnection = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
                SQLiteCommand dbCommand = new SQLiteCommand(dataExport.builtDataQuery, dbConnection);
                dbConnection.Open();
                try
                {
                    // The reader is created inside the inner try, so SQL errors in builtDataQuery
                    // are reported as processing errors, not configuration errors.
                    SQLiteDataReader dbReader = dbCommand.ExecuteReader();
                    while (dbReader.Read())
                    {
                        // A row becomes a record only when keySellUnitID is mapped and non-null in
                        // that row. The ContainsKey test runs first, so an unmapped field is never
                        // looked up. A mapped field whose alias is not a column of the result
                        // makes the reader's name indexer throw, and that fails the whole export.
                        // For example, 10 rows with 2 null keys give 8 records.
                        if (dataExport.exportFieldMap.ContainsKey("keySellUnitID") && dbReader[dataExport.getDataMappingFieldAlias("keySellUnitID")] != DBNull.Value)
                        {
                            eSDRecordSellUnit = new ESDRecordSellUnit();
                            // ToString then Trim turns any column type into clean text: an integer
                            // 42 becomes "42" and " BOX " becomes "BOX".
                            eSDRecordSellUnit.keySellUnitID = dbReader[dataExport.getDataMappingFieldAlias("keySellUnitID")].ToString().Trim();
                            if (dataExport.exportFieldMap.ContainsKey("sellUnitCode") && dbReader[dataExport.getDataMappingFieldAlias("sellUnitCode")] != DBNull.Value)
                            {
                                eSDRecordSellUnit.sellUnitCode = dbReader[dataExport.getDataMappingFieldAlias("sellUnitCode")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("sellUnitLabel") && dbReader[dataExport.getDataMappingFieldAlias("sellUnitLabel")] != DBNull.Value)
                            {
                                eSDRecordSellUnit.sellUnitLabel = dbReader[dataExport.getDataMappingFieldAlias("sellUnitLabel")].ToString().Trim();
                            }
                            // The flag is reduced to exactly Y or N. When the column is null or
                            // unmapped the field keeps its default instead of being set to N.
                            if (dataExport.exportFieldMap.ContainsKey("isBaseUnit") && dbReader[dataExport.getDataMappingFieldAlias("isBaseUnit")] != DBNull.Value)
                            {
                                // Only the trimmed value Y in upper case gives Y. Values such as
                                // y, Yes, 1 or true all fall through to N.
                                string left = dbReader[dataExport.getDataMappingFieldAlias("isBaseUnit")].ToString().Trim();
                                eSDRecordSellUnit.isBaseUnit = "N";
                                if (left == "Y")
                                {
                                    eSDRecordSellUnit.isBaseUnit = "Y";
                                }
                            }
                            // The parent link is optional. A unit without one is still exported,
                            // with keySellUnitParentID left at its default.
                            if (dataExport.exportFieldMap.ContainsKey("keySellUnitParentID") && dbReader[dataExport.getDataMappingFieldAlias("keySellUnitParentID")] != DBNull.Value)
                            {
                                eSDRecordSellUnit.keySellUnitParentID = dbReader[dataExport.getDataMappingFieldAlias("keySellUnitParentID")].ToString().Trim();
                            }
                            // The record is added only after all optional fields are filled, so
                            // each row yields at most one record.
                            list.Add(eSDRecordSellUnit);
                        }
                    }
                    // The column list is built inside the inner try, so a failure here is also a
                    // processing error and the rows read so far are dropped.
                    dictionary.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    flag = true;
                    // On success the message is rebuilt with the query text in place of an error
                    // message.
                    eSDocumentSellUnit.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sell Units", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception ex)
                {
                    // Any exception from the reader or a field conversion lands here. The status
                    // becomes a processing error and flag stays false, so no records are returned.
                    eSDocumentSellUnit.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sell Units", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                    eSDocumentSellUnit.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                // Reached both after a full read and after the inner catch, because that catch
                // does not rethrow.
                dbConnection.Close();
            }
            catch (Exception ex2)
            {
                // Failures before the inner try (the data source cast, the connection string,
                // creating the command or opening the file) end up here with a configuration
                // status.
                eSDocumentSellUnit.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sell Units", 3, ex2.Message, DATA_SOURCE_INTERNAL_NAME);
                eSDocumentSellUnit.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            // An empty result still counts as a success here and gives an empty record array, not
            // null.
            if (flag)
            {
                eSDocumentSellUnit.dataRecords = list.ToArray();
                eSDocumentSellUnit.configs = dictionary;
                eSDocumentSellUnit.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            return eSDocumentSellUnit;
        }

        /// <summary>
        /// Builds a maker document from one SQLite query. Each row with a non-null keyMakerID becomes
        /// one record. Numeric, date and comma-list fields are converted as described on each step
        /// below.
        /// </summary>
        public static ESDocumentMaker getMakers(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Same result flow as getSellUnits: an unknown-error start, processing and
            // configuration error paths, and records attached only after a full read.
            ESDocumentMaker eSDocumentMaker = new ESDocumentMaker(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Makers", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordMaker> list = new List<ESDRecordMaker>();
            ESDRecordMaker eSDRecordMaker = null;
            // Set only once the reader loop and the column list have both completed.
            bool flag = false;
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            try
            {
                AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
                SQLiteConnection dbConnection = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
                SQLiteCommand dbCommand = new SQLiteCommand(dataExport.builtDataQuery, dbConnection);
                dbConnection.Open();
                try
                {
                    SQLiteDataReader dbReader = dbCommand.ExecuteReader();
                    while (dbReader.Read())
                    {
                        // keyMakerID is the one field a row must have. Rows where it is null are
                        // skipped without any message.
                        if (dataExport.exportFieldMap.ContainsKey("keyMakerID") && dbReader[dataExport.getDataMappingFieldAlias("keyMakerID")] != DBNull.Value)
                        {
                            eSDRecordMaker = new ESDRecordMaker();
                            eSDRecordMaker.keyMakerID = dbReader[dataExport.getDataMappingFieldAlias("keyMakerID")].ToString().Trim();
                            if (dataExport.exportFieldMap.ContainsKey("makerCode") && dbReader[dataExport.getDataMappingFieldAlias("makerCode")] != DBNull.Value)
                            {
                                eSDRecordMaker.makerCode = dbReader[dataExport.getDataMappingFieldAlias("makerCode")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("name") && dbReader[dataExport.getDataMappingFieldAlias("name")] != DBNull.Value)
                            {
                                eSDRecordMaker.name = dbReader[dataExport.getDataMappingFieldAlias("name")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("makerSearchCode") && dbReader[dataExport.getDataMappingFieldAlias("makerSearchCode")] != DBNull.Value)
                            {
                                eSDRecordMaker.makerSearchCode = dbReader[dataExport.getDataMappingFieldAlias("makerSearchCode")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("groupClass") && dbReader[dataExport.getDataMappingFieldAlias("groupClass")] != DBNull.Value)
                            {
                                eSDRecordMaker.groupClass = dbReader[dataExport.getDataMappingFieldAlias("groupClass")].ToString().Trim();
                            }
                            // A bad ordering value does not fail the row. The local catch swallows
                            // the conversion error and leaves ordering at its default.
                            if (dataExport.exportFieldMap.ContainsKey("ordering") && dbReader[dataExport.getDataMappingFieldAlias("ordering")] != DBNull.Value)
                            {
                                try
                                {
                                    // Convert.ToInt32 rounds fractional numbers to the nearest
                                    // even integer, so 2.5 gives 2 and 3.5 gives 4. Text such as
                                    // "2.5" or "abc" throws, and the catch leaves ordering unset.
                                    // The integer is then widened to decimal.
                                    eSDRecordMaker.ordering = (decimal)Convert.ToInt32(dbReader[dataExport.getDataMappingFieldAlias("ordering")]);
                                }
                                catch
                                {
                                }
                            }
                            // A date column that is mapped and non-null is copied as milliseconds.
                            // A null or unmapped one leaves establishedDate at its default.
                            if (dataExport.exportFieldMap.ContainsKey("establishedDate") && dbReader[dataExport.getDataMappingFieldAlias("establishedDate")] != DBNull.Value)
                            {
                                // A value the provider returns as DateTime is converted. Any other
                                // type, such as an integer already holding milliseconds, is taken
                                // as it is.
                                if (dbReader[dataExport.getDataMappingFieldAlias("establishedDate")] is DateTime)
                                {
                                    // The DateTime minus epochDateTime gives a TimeSpan, whose
                                    // TotalMilliseconds is truncated to a long. A DateTime one day
                                    // after epochDateTime gives 86,400,000, and one before it
                                    // gives a negative number.
                                    TimeSpan timeSpan = Convert.ToDateTime(dbReader[dataExport.getDataMappingFieldAlias("establishedDate")]) - epochDateTime;
                                    eSDRecordMaker.establishedDate = (long)timeSpan.TotalMilliseconds;
                                }
                                else
                                {
                                    // Convert.ToInt64 has no local catch here. Text that is not a
                                    // whole number throws, and that fails the whole maker export
                                    // as a processing error.
                                    eSDRecordMaker.establishedDate = Convert.ToInt64(dbReader[dataExport.getDataMappingFieldAlias("establishedDate")]);
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("orgName") && dbReader[dataExport.getDataMappingFieldAlias("orgName")] != DBNull.Value)
                            {
                                eSDRecordMaker.orgName = dbReader[dataExport.getDataMappingFieldAlias("orgName")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("authorityNumbers") && dbReader[dataExport.getDataMappingFieldAlias("authorityNumbers")] != DBNull.Value)
                            {
                                // The whole value is trimmed once and then split on commas, so
                                // each part keeps its inner spaces: "A1, B2" gives "A1" and " B2".
                                // An empty string gives an array with one empty element.
                                eSDRecordMaker.authorityNumbers = dbReader[dataExport.getDataMappingFieldAlias("authorityNumbers")].ToString().Trim().Split(new char[]
                                {
                                    ','
                                });
                            }
                            // Split the same way as authorityNumbers. Nothing here checks that the
                            // two arrays have the same length.
                            if (dataExport.exportFieldMap.ContainsKey("authorityNumberLabels") && dbReader[dataExport.getDataMappingFieldAlias("authorityNumberLabels")] != DBNull.Value)
                            {
                                eSDRecordMaker.authorityNumberLabels = dbReader[dataExport.getDataMappingFieldAlias("authorityNumberLabels")].ToString().Trim().Split(new char[]
                                {
                                    ','
                                });
                            }
                            if (dataExport.exportFieldMap.ContainsKey("authorityNumberTypes") && dbReader[dataExport.getDataMappingFieldAlias("authorityNumberTypes")] != DBNull.Value)
                            {
                                // The text is split on commas before each part is converted to an
                                // integer.
                                string[] array = dbReader[dataExport.getDataMappingFieldAlias("authorityNumberTypes")].ToString().Trim().Split(new char[]
                                {
                                    ','
                                });
                                // Collects only the parts that parse, so the result can be shorter
                                // than the split array.
                                List<int> list2 = new List<int>();
                                string[] array2 = array;
                                for (int i = 0; i < array2.Length; i++)
                                {
                                    string s = array2[i];
                                    try
                                    {
                                        // Convert.ToInt32 accepts surrounding spaces, so " 2"
                                        // parses. Empty or non-numeric parts throw and are skipped
                                        // by the catch. For example, "1, 2,x,,4" gives [1, 2, 4],
                                        // so positions can shift against authorityNumbers.
                                        list2.Add(Convert.ToInt32(s));
                                    }
                                    catch
                                    {
                                    }
                                }
                                // When every part fails this is an empty array, not null.
                                eSDRecordMaker.authorityNumberTypes = list2.ToArray();
                            }
                            list.Add(eSDRecordMaker);
                        }
                    }
                    // Reached only when every row converted without an uncaught exception.
                    dictionary.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    flag = true;
                    // The success message carries the query text, as in the other exports.
                    eSDocumentMaker.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Makers", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception ex)
                {
                    // An exception from any uncaught conversion, such as a non-numeric date, ends
                    // up here and discards all makers read so far.
                    eSDocumentMaker.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Makers", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                    eSDocumentMaker.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                dbConnection.Close();
            }
            catch (Exception ex2)
            {
                // Configuration failures (the cast, the connection or opening the file) are
                // reported with a configuration status.
                eSDocumentMaker.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Makers", 3, ex2.Message, DATA_SOURCE_INTERNAL_NAME);
                eSDocumentMaker.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            // Records and the dataFields config are attached only on a full read. Otherwise the
            // error status set above is returned.
            if (flag)
            {
                eSDocumentMaker.dataRecords = list.ToArray();
                eSDocumentMaker.configs = dictionary;
                eSDocumentMaker.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            return eSDocumentMaker;
        }

        /// <summary>
        /// Builds a maker model document from one SQLite query. Each row with a non-null
        /// keyMakerModelID becomes one record, and both date fields are converted to milliseconds
        /// after epochDateTime.
        /// </summary>
        public static ESDocumentMakerModel getMakerModels(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Same result flow as the other exports, with "Maker Models" as the label in every
            // message.
            ESDocumentMakerModel eSDocumentMakerModel = new ESDocumentMakerModel(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Models", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordMakerModel> list = new List<ESDRecordMakerModel>();
            ESDRecordMakerModel eSDRecordMakerModel = null;
            bool flag = false;
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            try
            {
                AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
                SQLiteConnection dbConnection = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
                SQLiteCommand dbCommand = new SQLiteCommand(dataExport.builtDataQuery, dbConnection);
                dbConnection.Open();
                try
                {
                    SQLiteDataReader dbReader = dbCommand.ExecuteReader();
                    while (dbReader.Read())
                    {
                        // keyMakerModelID is the one field a row must have. Other fields are
                        // copied only when they are mapped and non-null.
                        if (dataExport.exportFieldMap.ContainsKey("keyMakerModelID") && dbReader[dataExport.getDataMappingFieldAlias("keyMakerModelID")] != DBNull.Value)
                        {
                            eSDRecordMakerModel = new ESDRecordMakerModel();
                            eSDRecordMakerModel.keyMakerModelID = dbReader[dataExport.getDataMappingFieldAlias("keyMakerModelID")].ToString().Trim();
                            // The maker link is optional, so a model can be exported without a
                            // keyMakerID.
                            if (dataExport.exportFieldMap.ContainsKey("keyMakerID") && dbReader[dataExport.getDataMappingFieldAlias("keyMakerID")] != DBNull.Value)
                            {
                                eSDRecordMakerModel.keyMakerID = dbReader[dataExport.getDataMappingFieldAlias("keyMakerID")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("modelCode") && dbReader[dataExport.getDataMappingFieldAlias("modelCode")] != DBNull.Value)
                            {
                                eSDRecordMakerModel.modelCode = dbReader[dataExport.getDataMappingFieldAlias("modelCode")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("modelSubCode") && dbReader[dataExport.getDataMappingFieldAlias("modelSubCode")] != DBNull.Value)
                            {
                                eSDRecordMakerModel.modelSubCode = dbReader[dataExport.getDataMappingFieldAlias("modelSubCode")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("name") && dbReader[dataExport.getDataMappingFieldAlias("name")] != DBNull.Value)
                            {
                                eSDRecordMakerModel.name = dbReader[dataExport.getDataMappingFieldAlias("name")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("modelSearchCode") && dbReader[dataExport.getDataMappingFieldAlias("modelSearchCode")] != DBNull.Value)
                            {
                                eSDRecordMakerModel.modelSearchCode = dbReader[dataExport.getDataMappingFieldAlias("modelSearchCode")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("groupClass") && dbReader[dataExport.getDataMappingFieldAlias("groupClass")] != DBNull.Value)
                            {
                                eSDRecordMakerModel.groupClass = dbReader[dataExport.getDataMappingFieldAlias("groupClass")].ToString().Trim();
                            }
                            // releasedDate uses the same rule as the maker's established date: a
                            // DateTime becomes milliseconds after epochDateTime, and any other
                            // value must convert with Convert.ToInt64 or the whole export fails.
                            if (dataExport.exportFieldMap.ContainsKey("releasedDate") && dbReader[dataExport.getDataMappingFieldAlias("releasedDate")] != DBNull.Value)
                            {
                                if (dbReader[dataExport.getDataMappingFieldAlias("releasedDate")] is DateTime)
                                {
                                    TimeSpan timeSpan = Convert.ToDateTime(dbReader[dataExport.getDataMappingFieldAlias("releasedDate")]) - epochDateTime;
                                    eSDRecordMakerModel.releasedDate = (long)timeSpan.TotalMilliseconds;
                                }
                                else
                                {
                                    eSDRecordMakerModel.releasedDate = Convert.ToInt64(dbReader[dataExport.getDataMappingFieldAlias("releasedDate")]);
                                }
                            }
                            // createdDate follows the same two-branch date rule as releasedDate.
                            if (dataExport.exportFieldMap.ContainsKey("createdDate") && dbReader[dataExport.getDataMappingFieldAlias("createdDate")] != DBNull.Value)
                            {
                                if (dbReader[dataExport.getDataMappingFieldAlias("createdDate")] is DateTime)
                                {
                                    TimeSpan timeSpan = Convert.ToDateTime(dbReader[dataExport.getDataMappingFieldAlias("createdDate")]) - epochDateTime;
                                    eSDRecordMakerModel.createdDate = (long)timeSpan.TotalMilliseconds;
                                }
                                else
                                {
                                    eSDRecordMakerModel.createdDate = Convert.ToInt64(dbReader[dataExport.getDataMappingFieldAlias("createdDate")]);
                                }
                            }
                            // Each qualifying row adds one record, in query order.
                            list.Add(eSDRecordMakerModel);
                        }
                    }
                    // Built only after the loop ends, so the config describes the mapping rather
                    // than the rows read.
                    dictionary.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    flag = true;
                    eSDocumentMakerModel.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Models", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception ex)
                {
                    eSDocumentMakerModel.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Models", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                    eSDocumentMakerModel.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                dbConnection.Close();
            }
            catch (Exception ex2)
            {
                eSDocumentMakerModel.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Models", 3, ex2.Message, DATA_SOURCE_INTERNAL_NAME);
                eSDocumentMakerModel.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            // On a full read the records, config and success status are set together.
            if (flag)
            {
                eSDocumentMakerModel.dataRecords = list.ToArray();
                eSDocumentMakerModel.configs = dictionary;
                eSDocumentMakerModel.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            return eSDocumentMakerModel;
        }

        /// <summary>
        /// Groups attribute values by maker model. A row must have keyAttributeProfileID,
        /// keyAttributeID and keyMakerModelID non-null and at least one of numberValue or
        /// stringValue, and then its value is appended under its model's key. Unlike the other
        /// exports it returns a dictionary rather than a document and reports success only through
        /// dataReturned. A failed read still returns a dictionary, empty or partly filled, so
        /// callers must check the flag.
        /// </summary>
        public static Dictionary<string, List<ESDRecordAttributeValue>> getMakerModelAttributeRecords(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, out bool dataReturned)
        {
            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Attributes", 5, "", DATA_SOURCE_INTERNAL_NAME);
            // Keys are trimmed, upper-cased maker model IDs, and each list holds that model's
            // values in query row order.
            Dictionary<string, List<ESDRecordAttributeValue>> dictionary = new Dictionary<string, List<ESDRecordAttributeValue>>();
            List<ESDRecordMakerModel> list = new List<ESDRecordMakerModel>();
            ESDRecordAttributeValue eSDRecordAttributeValue = null;
            // Set false first so every early exit through a catch leaves it false.
            dataReturned = false;
            try
            {
                AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
                SQLiteConnection dbConnection = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
                SQLiteCommand dbCommand = new SQLiteCommand(dataExport.builtDataQuery, dbConnection);
                dbConnection.Open();
                try
                {
                    SQLiteDataReader dbReader = dbCommand.ExecuteReader();
                    while (dbReader.Read())
                    {
                        // All three keys must be mapped and non-null. A row missing any of them is
                        // skipped before a value record is even filled.
                        if (dataExport.exportFieldMap.ContainsKey("keyAttributeProfileID") && dbReader[dataExport.getDataMappingFieldAlias("keyAttributeProfileID")] != DBNull.Value && dataExport.exportFieldMap.ContainsKey("keyAttributeID") && dbReader[dataExport.getDataMappingFieldAlias("keyAttributeID")] != DBNull.Value && dataExport.exportFieldMap.ContainsKey("keyMakerModelID") && dbReader[dataExport.getDataMappingFieldAlias("keyMakerModelID")] != DBNull.Value)
                        {
                            // flag records whether the row has a number or a string value. Only
                            // rows that have one are kept.
                            bool flag = false;
                            eSDRecordAttributeValue = new ESDRecordAttributeValue();
                            // A mapped, non-null numberValue counts as a value even when its
                            // conversion fails.
                            if (dataExport.exportFieldMap.ContainsKey("numberValue") && dbReader[dataExport.getDataMappingFieldAlias("numberValue")] != DBNull.Value)
                            {
                                try
                                {
                                    // Convert.ToDecimal accepts numbers and numeric text. Anything
                                    // else throws into the catch just below.
                                    eSDRecordAttributeValue.numberValue = Convert.ToDecimal(dbReader[dataExport.getDataMappingFieldAlias("numberValue")]);
                                }
                                catch (Exception)
                                {
                                    // An unconvertible number is stored as zero rather than
                                    // dropped. A stringValue of "abc" in the number column
                                    // therefore exports as 0.
                                    eSDRecordAttributeValue.numberValue = decimal.Zero;
                                }
                                flag = true;
                            }
                            // A stringValue that trims to an empty string still counts as a value.
                            if (dataExport.exportFieldMap.ContainsKey("stringValue") && dbReader[dataExport.getDataMappingFieldAlias("stringValue")] != DBNull.Value)
                            {
                                eSDRecordAttributeValue.stringValue = dbReader[dataExport.getDataMappingFieldAlias("stringValue")].ToString().Trim();
                                // Either branch alone is enough for the row to be kept.
                                flag = true;
                            }
                            // Rows whose value columns are both null or unmapped are dropped here,
                            // even though their keys are present.
                            if (flag)
                            {
                                eSDRecordAttributeValue.keyAttributeProfileID = dbReader[dataExport.getDataMappingFieldAlias("keyAttributeProfileID")].ToString().Trim();
                                eSDRecordAttributeValue.keyAttributeID = dbReader[dataExport.getDataMappingFieldAlias("keyAttributeID")].ToString().Trim();
                                // Trimming and upper-casing make "mm-1 " and "MM-1" share one
                                // list. Callers must look up with the upper-case form of the ID.
                                string text = dbReader[dataExport.getDataMappingFieldAlias("keyMakerModelID")].ToString().Trim().ToUpper();
                                // A model ID that is only whitespace passes the null check but is
                                // dropped here.
                                if (!string.IsNullOrWhiteSpace(text))
                                {
                                    List<ESDRecordAttributeValue> list2;
                                    // The first value for a model creates its list. Later values
                                    // for the same model are appended to that list.
                                    if (!dictionary.TryGetValue(text, out list2))
                                    {
                                        list2 = new List<ESDRecordAttributeValue>();
                                        dictionary[text] = list2;
                                    }
                                    list2.Add(eSDRecordAttributeValue);
                                }
                            }
                        }
                    }
                    // Set only after the whole loop. An exception mid-read leaves it false, while
                    // the dictionary keeps the rows added before the failure.
                    dataReturned = true;
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Attributes", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception ex)
                {
                    // Processing failures leave dataReturned false. Unlike the other exports, no
                    // status is stored anywhere.
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Attributes", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                }
                dbConnection.Close();
            }
            catch (Exception ex2)
            {
                // Cast, connection or open failures also leave dataReturned false and the
                // dictionary empty.
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Attributes", 3, ex2.Message, DATA_SOURCE_INTERNAL_NAME);
            }
            // The dictionary is returned on every path, never null.
            return dictionary;
        }

        /// <summary>
        /// Runs the mapping's built query against its SQLite data source and turns each row that has
        /// a key supplier account ID into a supplier account record. Text fields are trimmed.
        /// Flags, amounts, terms and authority fields follow the conversion rules noted at each
        /// step.
        /// </summary>
        public static ESDocumentSupplierAccount getSupplierAccounts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Starts as an unknown-error document. Only a completed read turns it into a success.
            ESDocumentSupplierAccount result = new ESDocumentSupplierAccount(WebResultConstants.RESULT_ERROR_UNKNOWN,
                  Adaptor.setDataExportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Supplier Accounts",
                        5,
                        "",
                        DATA_SOURCE_INTERNAL_NAME),
                null, null);

            // Filled row by row. The list becomes the document's records only when databaseOK is
            // set.
            List<ESDRecordSupplierAccount> records = new List<ESDRecordSupplierAccount>();
            ESDRecordSupplierAccount record = null;

            // Plays the same gating role as flag in the other exports.
            Boolean databaseOK = false;

            Dictionary<String, String> configs = new Dictionary<string, string>();

            try
            {
                AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB) dataExport.adaptorDataSource;

                SQLiteConnection sourceConnection = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));

                SQLiteCommand sourceCommand = new SQLiteCommand(dataExport.builtDataQuery, sourceConnection);

                sourceConnection.Open();

                // Reused for each field test. Each test reassigns it before use, so no earlier
                // result carries over.
                bool isFieldType;

                try
                {
                    SQLiteDataReader sourceReader = sourceCommand.ExecuteReader();
                    while (sourceReader.Read())
                    {

                        //Key Supplier Account ID
                        isFieldType = dataExport.exportFieldMap.ContainsKey("keySupplierAccountID") && sourceReader[dataExport.getDataMappingFieldAlias("keySupplierAccountID")] != DBNull.Value;
                        // Rows without a non-null keySupplierAccountID produce no record, and none
                        // of their other fields are read.
                        if (isFieldType)
                        {
                            record = new ESDRecordSupplierAccount();
                            // Trimmed text of the key, whatever its column type.
                            record.keySupplierAccountID = sourceReader[dataExport.getDataMappingFieldAlias("keySupplierAccountID")].ToString().Trim();

                            //Key Price Level ID
                            isFieldType = dataExport.exportFieldMap.ContainsKey("keyPriceLevelID") && sourceReader[dataExport.getDataMappingFieldAlias("keyPriceLevelID")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.keyPriceLevelID = sourceReader[dataExport.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();
                            }

                            //Account Code
                            isFieldType = dataExport.exportFieldMap.ContainsKey("supplierAccountCode") && sourceReader[dataExport.getDataMappingFieldAlias("supplierAccountCode")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.supplierAccountCode = sourceReader[dataExport.getDataMappingFieldAlias("supplierAccountCode")].ToString().Trim();
                            }

                            //Account Name
                            isFieldType = dataExport.exportFieldMap.ContainsKey("accountName") && sourceReader[dataExport.getDataMappingFieldAlias("accountName")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.accountName = sourceReader[dataExport.getDataMappingFieldAlias("accountName")].ToString().Trim();
                            }

                            //Contact Name
                            isFieldType = dataExport.exportFieldMap.ContainsKey("contactName") && sourceReader[dataExport.getDataMappingFieldAlias("contactName")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.contactName = sourceReader[dataExport.getDataMappingFieldAlias("contactName")].ToString().Trim();
                            }

                            //Org Name
                            isFieldType = dataExport.exportFieldMap.ContainsKey("orgName") && sourceReader[dataExport.getDataMappingFieldAlias("orgName")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.orgName = sourceReader[dataExport.getDataMappingFieldAlias("orgName")].ToString().Trim();
                            }

                            //Authority Numbers
                            isFieldType = dataExport.exportFieldMap.ContainsKey("authorityNumbers") && sourceReader[dataExport.getDataMappingFieldAlias("authorityNumbers")] != DBNull.Value;
                            if (isFieldType)
                            {
                                // Unlike getMakers, the value is not split. "A1,B2" stays one
                                // element, "A1,B2".
                                record.authorityNumbers = new string[] { sourceReader[dataExport.getDataMappingFieldAlias("authorityNumbers")].ToString().Trim() };
                            }

                            //Authority Number Labels
                            isFieldType = dataExport.exportFieldMap.ContainsKey("authorityNumberLabels") && sourceReader[dataExport.getDataMappingFieldAlias("authorityNumberLabels")] != DBNull.Value;
                            if (isFieldType)
                            {
                                // Also kept as a single element, matching authorityNumbers.
                                record.authorityNumberLabels = new string[] { sourceReader[dataExport.getDataMappingFieldAlias("authorityNumberLabels")].ToString().Trim() };
                            }

                            //Authority Number Types
                            isFieldType = dataExport.exportFieldMap.ContainsKey("authorityNumberTypes") && sourceReader[dataExport.getDataMappingFieldAlias("authorityNumberTypes")] != DBNull.Value;
                            if (isFieldType)
                            {
                                // The whole value must parse as one integer. On failure
                                // authorityNumberTypes stays at its default.
                                try
                                {
                                    // Convert.ToInt32 tolerates surrounding spaces, so " 3 " gives
                                    // [3]. "1,2" throws because this method does not split.
                                    record.authorityNumberTypes = new int[] { Convert.ToInt32(sourceReader[dataExport.getDataMappingFieldAlias("authorityNumberTypes")].ToString()) };
                                }
                                catch
                                {
                                    //The source field must contain non-numeric data.
                                }
                            }

                            //Email Address
                            isFieldType = dataExport.exportFieldMap.ContainsKey("email") && sourceReader[dataExport.getDataMappingFieldAlias("email")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.email = sourceReader[dataExport.getDataMappingFieldAlias("email")].ToString().Trim();
                            }

                            //Phone
                            isFieldType = dataExport.exportFieldMap.ContainsKey("phone") && sourceReader[dataExport.getDataMappingFieldAlias("phone")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.phone = sourceReader[dataExport.getDataMappingFieldAlias("phone")].ToString().Trim();
                            }

                            //Account Class
                            isFieldType = dataExport.exportFieldMap.ContainsKey("accountClass") && sourceReader[dataExport.getDataMappingFieldAlias("accountClass")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.accountClass = sourceReader[dataExport.getDataMappingFieldAlias("accountClass")].ToString().Trim();
                            }

                            //Payment Types
                            isFieldType = dataExport.exportFieldMap.ContainsKey("paymentTypes") && sourceReader[dataExport.getDataMappingFieldAlias("paymentTypes")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.paymentTypes = sourceReader[dataExport.getDataMappingFieldAlias("paymentTypes")].ToString().Trim();
                            }

                            //Purchaser ID
                            isFieldType = dataExport.exportFieldMap.ContainsKey("keyPurchaserID") && sourceReader[dataExport.getDataMappingFieldAlias("keyPurchaserID")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.keyPurchaserID = sourceReader[dataExport.getDataMappingFieldAlias("keyPurchaserID")].ToString().Trim();
                            }

                            //Territory
                            isFieldType = dataExport.exportFieldMap.ContainsKey("territory") && sourceReader[dataExport.getDataMappingFieldAlias("territory")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.territory = sourceReader[dataExport.getDataMappingFieldAlias("territory")].ToString().Trim();
                            }

                            //Shipping Method
                            isFieldType = dataExport.exportFieldMap.ContainsKey("shippingMethod") && sourceReader[dataExport.getDataMappingFieldAlias("shippingMethod")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.shippingMethod = sourceReader[dataExport.getDataMappingFieldAlias("shippingMethod")].ToString().Trim();
                            }

                            //Is On Hold flag
                            isFieldType = dataExport.exportFieldMap.ContainsKey("isOnHold") && sourceReader[dataExport.getDataMappingFieldAlias("isOnHold")] != DBNull.Value;
                            if (isFieldType)
                            {
                                // Flags are normalised to Y or N. After trimming only an
                                // upper-case Y gives Y, and a null or unmapped column leaves the
                                // default.
                                String s = sourceReader[dataExport.getDataMappingFieldAlias("isOnHold")].ToString().Trim();
                                record.isOnHold = "N";
                                if (s == "Y")
                                {
                                    record.isOnHold = "Y";
                                }
                            }

                            //Is Outside Balance flag
                            isFieldType = dataExport.exportFieldMap.ContainsKey("isOutsideBalance") && sourceReader[dataExport.getDataMappingFieldAlias("isOutsideBalance")] != DBNull.Value;
                            if (isFieldType)
                            {
                                // Same Y/N rule as isOnHold.
                                String s = sourceReader[dataExport.getDataMappingFieldAlias("isOutsideBalance")].ToString().Trim();
                                record.isOutsideBalance = "N";
                                if (s == "Y")
                                {
                                    record.isOutsideBalance = "Y";
                                }
                            }

                            //Is Outside Terms flag
                            isFieldType = dataExport.exportFieldMap.ContainsKey("isOutsideTerms") && sourceReader[dataExport.getDataMappingFieldAlias("isOutsideTerms")] != DBNull.Value;
                            if (isFieldType)
                            {
                                // Same Y/N rule as isOnHold.
                                String s = sourceReader[dataExport.getDataMappingFieldAlias("isOutsideTerms")].ToString().Trim();
                                record.isOutsideTerms = "N";
                                if (s == "Y")
                                {
                                    record.isOutsideTerms = "Y";
                                }
                            }

                            //Balance
                            isFieldType = dataExport.exportFieldMap.ContainsKey("balance") && sourceReader[dataExport.getDataMappingFieldAlias("balance")] != DBNull.Value;
                            // A mapped, non-null balance that cannot be converted becomes 0 rather
                            // than failing the row.
                            if (isFieldType)
                            {
                                try
                                {
                                    record.balance = Convert.ToDecimal(sourceReader[dataExport.getDataMappingFieldAlias("balance")]);
                                }
                                catch (Exception)
                                {
                                    // For example, a balance column holding "n/a" exports as 0.
                                    record.balance = 0M;
                                }
                            }

                            //Limit
                            isFieldType = dataExport.exportFieldMap.ContainsKey("limit") && sourceReader[dataExport.getDataMappingFieldAlias("limit")] != DBNull.Value;
                            // limit follows the same rule as balance: decimal when convertible,
                            // otherwise 0.
                            if (isFieldType)
                            {
                                try
                                {
                                    record.limit = Convert.ToDecimal(sourceReader[dataExport.getDataMappingFieldAlias("limit")]);
                                }
                                catch (Exception)
                                {
                                    record.limit = 0M;
                                }
                            }
                  
                            //Terms Type
                            isFieldType = dataExport.exportFieldMap.ContainsKey("termsType") && sourceReader[dataExport.getDataMappingFieldAlias("termsType")] != DBNull.Value;
                            if (isFieldType)
                            {
                                // After trimming, termsType must exactly match one of five
                                // constants taken from ESDRecordCustomerAccount. The comparison is
                                // case-sensitive.
                                record.termsType = sourceReader[dataExport.getDataMappingFieldAlias("termsType")].ToString().Trim();
                                //Control the terms value
                                if (record.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY &&
                                    record.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH &&
                                    record.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH &&
                                    record.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS &&
                                    record.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH)
                                {
                                    // Any other value, including an empty string, is replaced with
                                    // the not-applicable constant. A null or unmapped column
                                    // leaves termsType at its default.
                                    record.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;
                                }
                            }

                            //Terms Description
                            isFieldType = dataExport.exportFieldMap.ContainsKey("termsDescription") && sourceReader[dataExport.getDataMappingFieldAlias("termsDescription")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.termsDescription = sourceReader[dataExport.getDataMappingFieldAlias("termsDescription")].ToString().Trim();
                            }

                            //Terms Value 1
                            isFieldType = dataExport.exportFieldMap.ContainsKey("termsValue1") && sourceReader[dataExport.getDataMappingFieldAlias("termsValue1")] != DBNull.Value;
                            if (isFieldType)
                            {
                                // The terms values are copied as text and are not checked against
                                // termsType.
                                record.termsValue1 = sourceReader[dataExport.getDataMappingFieldAlias("termsValue1")].ToString().Trim();
                            }

                            //Terms Value 2
                            isFieldType = dataExport.exportFieldMap.ContainsKey("termsValue2") && sourceReader[dataExport.getDataMappingFieldAlias("termsValue2")] != DBNull.Value;
                            if (isFieldType)
                            {
                                // termsValue2 is handled the same way as termsValue1.
                                record.termsValue2 = sourceReader[dataExport.getDataMappingFieldAlias("termsValue2")].ToString().Trim();
                            }

                            // One record per qualifying row, in query order.
                            records.Add(record);
                        }
                    }

                    // Built inside the inner try, so a failure here counts as a processing error.
                    configs.Add(
                        "dataFields",
                        generateColumnList(dataExport.exportFieldMap));
                    // Set only after the loop and the config both complete.
                    databaseOK = true;
                    result.message = Adaptor.setDataExportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Supplier Accounts",
                        1,
                        dataExport.builtDataQuery,
                        DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e1)
                {
                    // The exception message replaces the query text in the reported message.
                    result.message = Adaptor.setDataExportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME, 
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Supplier Accounts", 
                        4,
                        e1.Message,
                        DATA_SOURCE_INTERNAL_NAME);

                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Reached after both the success path and the inner catch.
                sourceConnection.Close();
            }
            catch (Exception e)
            {
                // Cast, connection and open failures end up here.
                result.message = Adaptor.setDataExportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Supplier Accounts",
                        3,
                        e.Message,
                        DATA_SOURCE_INTERNAL_NAME);

                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records and configs are attached only on a full read. An empty result gives an empty
            // array.
            if (databaseOK)
            {

                result.dataRecords = records.ToArray();
                result.configs = configs;

                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return result;
        }

        /// <summary>
        /// Reads supplier account addresses with the mapping's built query. Rows need both
        /// keyAddressID and keySupplierAccountID, and the other fields are optional.
        /// </summary>
        public static ESDocumentSupplierAccountAddress getSupplierAccountAddresses(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Same result flow as the other exports, labelled "Supplier Account Addresses".
            ESDocumentSupplierAccountAddress resultDoc = new ESDocumentSupplierAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordSupplierAccountAddress> recordList = new List<ESDRecordSupplierAccountAddress>();
            ESDRecordSupplierAccountAddress addressRecord = null;
            bool success = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();

            try
            {
                AdaptorDataSourceSQLiteDB adaptorDataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
                SQLiteConnection conn = new SQLiteConnection(getDatabaseConnectionString(adaptorDataSource.dataSourceFilePath));
                SQLiteCommand cmd = new SQLiteCommand(dataExport.builtDataQuery, conn);
                conn.Open();
                try
                {
                    SQLiteDataReader rs = cmd.ExecuteReader();
                    while (rs.Read())
                    {
                        // Both the address key and the supplier account key must be mapped and
                        // non-null. An address that cannot be tied to an account is dropped.
                        if (dataExport.exportFieldMap.ContainsKey("keyAddressID") && rs[dataExport.getDataMappingFieldAlias("keyAddressID")] != DBNull.Value
                            && dataExport.exportFieldMap.ContainsKey("keySupplierAccountID") && rs[dataExport.getDataMappingFieldAlias("keySupplierAccountID")] != DBNull.Value)
                        {
                            // A new record is made per row, so no field values leak between rows.
                            addressRecord = new ESDRecordSupplierAccountAddress();
                            addressRecord.keyAddressID = rs[dataExport.getDataMappingFieldAlias("keyAddressID")].ToString().Trim();
                            addressRecord.keySupplierAccountID = rs[dataExport.getDataMappingFieldAlias("keySupplierAccountID")].ToString().Trim();

                            //Optional address record fields
                            if (dataExport.exportFieldMap.ContainsKey("description") && rs[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                            {
                                addressRecord.description = rs[dataExport.getDataMappingFieldAlias("description")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("orgName") && rs[dataExport.getDataMappingFieldAlias("orgName")] != DBNull.Value)
                            {
                                addressRecord.orgName = rs[dataExport.getDataMappingFieldAlias("orgName")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("contact") && rs[dataExport.getDataMappingFieldAlias("contact")] != DBNull.Value)
                            {
                                addressRecord.contact = rs[dataExport.getDataMappingFieldAlias("contact")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("phone") && rs[dataExport.getDataMappingFieldAlias("phone")] != DBNull.Value)
                            {
                                addressRecord.phone = rs[dataExport.getDataMappingFieldAlias("phone")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("fax") && rs[dataExport.getDataMappingFieldAlias("fax")] != DBNull.Value)
                            {
                                addressRecord.fax = rs[dataExport.getDataMappingFieldAlias("fax")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("address1") && rs[dataExport.getDataMappingFieldAlias("address1")] != DBNull.Value)
                            {
                                addressRecord.address1 = rs[dataExport.getDataMappingFieldAlias("address1")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("address2") && rs[dataExport.getDataMappingFieldAlias("address2")] != DBNull.Value)
                            {
                                addressRecord.address2 = rs[dataExport.getDataMappingFieldAlias("address2")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("address3") && rs[dataExport.getDataMappingFieldAlias("address3")] != DBNull.Value)
                            {
                                addressRecord.address3 = rs[dataExport.getDataMappingFieldAlias("address3")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("region") && rs[dataExport.getDataMappingFieldAlias("region")] != DBNull.Value)
                            {
                                addressRecord.region = rs[dataExport.getDataMappingFieldAlias("region")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("country") && rs[dataExport.getDataMappingFieldAlias("country")] != DBNull.Value)
                            {
                                addressRecord.country = rs[dataExport.getDataMappingFieldAlias("country")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("postcode") && rs[dataExport.getDataMappingFieldAlias("postcode")] != DBNull.Value)
                            {
                                addressRecord.postcode = rs[dataExport.getDataMappingFieldAlias("postcode")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("freightCode") && rs[dataExport.getDataMappingFieldAlias("freightCode")] != DBNull.Value)
                            {
                                addressRecord.freightCode = rs[dataExport.getDataMappingFieldAlias("freightCode")].ToString().Trim();
                            }
                            // isPrimary is normalised to Y or N. Only an upper-case Y after
                            // trimming gives Y, and a null or unmapped column leaves the default.
                            if (dataExport.exportFieldMap.ContainsKey("isPrimary") && rs[dataExport.getDataMappingFieldAlias("isPrimary")] != DBNull.Value)
                            {
                                string isPrimary = rs[dataExport.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                                addressRecord.isPrimary = "N";
                                if (isPrimary == "Y")
                                {
                                    addressRecord.isPrimary = "Y";
                                }
                            }
                            // isDelivery follows the same Y/N rule as isPrimary.
                            if (dataExport.exportFieldMap.ContainsKey("isDelivery") && rs[dataExport.getDataMappingFieldAlias("isDelivery")] != DBNull.Value)
                            {
                                string isDelivery = rs[dataExport.getDataMappingFieldAlias("isDelivery")].ToString().Trim();
                                addressRecord.isDelivery = "N";
                                if (isDelivery == "Y")
                                {
                                    addressRecord.isDelivery = "Y";
                                }
                            }
                            // Each qualifying row adds exactly one address.
                            recordList.Add(addressRecord);
                        }
                    }
                    // Built only after a full read, as in the other exports.
                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    success = true;
                    resultDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception queryEx)
                {
                    resultDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 4, queryEx.Message, DATA_SOURCE_INTERNAL_NAME);
                    resultDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                conn.Close();
            }
            catch (Exception mainEx)
            {
                resultDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 3, mainEx.Message, DATA_SOURCE_INTERNAL_NAME);
                resultDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            // Only a completed read attaches records and sets success.
            if (success)
            {
                resultDoc.dataRecords = recordList.ToArray();
                resultDoc.configs = configs;
                resultDoc.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            return resultDoc;
        }

        /// <summary>
        /// Reads supplier account contacts with the mapping's built query. Each row is handed to
        /// getESDContactRecord, which keeps it only when keyContactID and keySupplierAccountID are
        /// present.
        /// </summary>
        public static ESDocumentSupplierAccountContact getSupplierAccountContacts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Same result flow as the other exports, labelled "Supplier Account Contacts".
            ESDocumentSupplierAccountContact resultDoc = new ESDocumentSupplierAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            // Passed by reference into getESDContactRecord for each row, and becomes the
            // document's records on success.
            List<ESDRecordContact> recordList = new List<ESDRecordContact>();
            bool success = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();

            try
            {
                AdaptorDataSourceSQLiteDB adaptorDataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
                SQLiteConnection conn = new SQLiteConnection(getDatabaseConnectionString(adaptorDataSource.dataSourceFilePath));
                SQLiteCommand cmd = new SQLiteCommand(dataExport.builtDataQuery, conn);
                conn.Open();
                try
                {
                    SQLiteDataReader rs = cmd.ExecuteReader();
                    // Per-row filtering and field copying happen in getESDContactRecord. Any
                    // exception it throws reaches the inner catch and fails the whole export.
                    while (rs.Read())
                    {
                        // 48 makes getESDContactRecord require the supplier account key.
                        getESDContactRecord(dataExport, rs, 48, ref recordList);
                    }
                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    success = true;
                    resultDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception queryEx)
                {
                    resultDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 4, queryEx.Message, DATA_SOURCE_INTERNAL_NAME);
                    resultDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                conn.Close();
            }
            catch (Exception mainEx)
            {
                resultDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 3, mainEx.Message, DATA_SOURCE_INTERNAL_NAME);
                resultDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            // Records, config and success status are set only when the loop and config both
            // finished.
            if (success)
            {
                resultDoc.dataRecords = recordList.ToArray();
                resultDoc.configs = configs;
                resultDoc.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            return resultDoc;
        }

        /// <summary>
        /// Answers a supplier account enquiry for purchase orders. For recordType ORDER_PURCHASE it
        /// fills placeholders in builtDataQuery with a parameter name, extra WHERE fragments, ORDER
        /// BY and LIMIT clauses, binds caller values as SQLite parameters, and maps each row to an
        /// order purchase record. Any other recordType runs no query, so the document comes back
        /// with RESULT_ERROR_UNKNOWN and its starting message.
        /// </summary>
        public static ESDocumentSupplierAccountEnquiry getSupplierAccountEnquiryRecords(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, String keySupplierAccountID, String recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, String outstandingRecords, string searchString, string keyRecordIDs, String searchType, String orderByField, String orderByDirection)
        {
            // This constructor takes one null argument where the other documents take two. The
            // records are set separately on success.
            ESDocumentSupplierAccountEnquiry adapterObject = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 5, "", DATA_SOURCE_INTERNAL_NAME), null);

            // Set only after rows are read and the config built. It gates the whole success block
            // at the end.
            bool exportSuccess = false;
            Dictionary<string, string> recordConfigs = new Dictionary<string, string>();

            // Stays null unless recordType is ORDER_PURCHASE. The end block checks this before
            // copying.
            List<ESDRecordSupplierAccountEnquiryOrderPurchase> orderPurchaseRecords = null;
            ESDRecordSupplierAccountEnquiryOrderPurchase orderPurchaseRecord = null;
            // This method measures dates from the Unix epoch in UTC rather than from the class
            // field epochDateTime used elsewhere. A DateTime of 1970-01-02 00:00 gives 86,400,000.
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            try
            {
                // Values from the caller reach the query only as parameters. The key goes in as a
                // number when keySupplierAccountID is mapped to a number field and the value parses
                // as a long, otherwise as text.
                List<SQLiteParameter> queryParameters = new List<SQLiteParameter>();
                // This parameter name replaces {keySupplierAccountID} in the query, so the
                // caller's value reaches SQL only through the bound parameter.
                string keySupplierAccountIDFinal = "@keySupplierAccountID";
                long longAccountID = 0;
                // For example, "1001" with a numeric mapping is bound as the long 1001. "ABC", or
                // any value under a non-numeric mapping, is bound as the original string.
                if (!isDataMappingFieldANumber(dataExport.exportFieldMap, "keySupplierAccountID", true) || !long.TryParse(keySupplierAccountID, out longAccountID))
                {
                    queryParameters.Add(new SQLiteParameter(keySupplierAccountIDFinal, keySupplierAccountID));
                }
                else
                {
                    queryParameters.Add(new SQLiteParameter(keySupplierAccountIDFinal, longAccountID));
                }
                // A null or blank searchString is bound as an empty string. That way @searchString
                // always exists for whichever LIKE fragment is added.
                queryParameters.Add(new SQLiteParameter("@searchString", !string.IsNullOrWhiteSpace(searchString) ? searchString : ""));
                // Always bound with the invoice line type constant. It is used only by the
                // invoiceid search fragment.
                queryParameters.Add(new SQLiteParameter("@referenceType", ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE));

                // Only this record type is handled. Every other value skips the query and leaves
                // exportSuccess false.
                if (recordType == "ORDER_PURCHASE")
                {
                    orderPurchaseRecords = new List<ESDRecordSupplierAccountEnquiryOrderPurchase>();

                    // Build Extra Where Clauses 
                    String extraWhere = "";
                    // The key filter is built only when keys are supplied and keyOrderPurchaseID
                    // is mapped. Otherwise keyRecordIDs is ignored.
                    if (!string.IsNullOrWhiteSpace(keyRecordIDs) && dataExport.exportFieldMap.ContainsKey("keyOrderPurchaseID"))
                    {
                        // Decided once for all keys, from the field mapping rather than from the
                        // key text.
                        bool convertToLong = isDataMappingFieldANumber(dataExport.exportFieldMap, "keyOrderPurchaseID", true);

                        // Setup array of keys passed into the search
                        List<String> recordIDArray = new List<String>();
                        // RemoveEmptyEntries drops empty parts, so "5,,7," gives ["5", "7"]. Parts
                        // that are only spaces are kept.
                        String[] keys = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (String keyValue in keys)
                        {
                            // Names use the count of keys added so far, giving @keyRecordID0,
                            // @keyRecordID1 and so on. Each is unique and matches its position.
                            String keyParameterName = "@keyRecordID" + recordIDArray.Count;
                            long tempKeyVal = 0;

                            // A key is bound as a number only when isDataMappingFieldANumber
                            // returned true and the key parses as a long. Other keys are
                            // URL-decoded and bound as text.
                            if (convertToLong && long.TryParse(keyValue, out tempKeyVal))
                            {
                                queryParameters.Add(new SQLiteParameter(keyParameterName, tempKeyVal));
                            }
                            else
                            {
                                // Text keys are URL-decoded before binding, so "PO%2F12" becomes
                                // "PO/12" and a plus sign becomes a space. Keys bound as numbers
                                // are not decoded.
                                queryParameters.Add(new SQLiteParameter(keyParameterName, HttpUtility.UrlDecode(keyValue)));
                            }
                            recordIDArray.Add(keyParameterName);
                        }

                        // If there are any records in the key array then add the where IN statement
                        if (recordIDArray.Count > 0)
                        {
                            // For keys "5,7" this appends " AND <orderPurchase source field>
                            // IN(@keyRecordID0,@keyRecordID1) ". The mapped source field name is
                            // inserted as SQL text, and the values go in only as parameters.
                            extraWhere += " AND " + dataExport.getDataMappingSourceField("keyOrderPurchaseID") + " IN(" + String.Join(",", recordIDArray) + ") ";
                        }
                    }

                    // A non-blank searchType takes priority. If it matches neither case below, no
                    // search filter is added at all, and the orderNumber search is skipped too.
                    if (!string.IsNullOrWhiteSpace(searchType))
                    {
                        // Matching is case-insensitive through ToLower. referencerecordid searches
                        // the column mapped as invoiceID.
                        if (searchType.ToLower() == "referencerecordid" && dataExport.exportFieldMap.ContainsKey("invoiceID"))
                        {
                            // An empty search string matches every non-null value of the column.
                            extraWhere += " AND " + dataExport.getDataMappingSourceField("invoiceID") + " LIKE '%' || @searchString || '%' ";
                        }
                        else if (searchType.ToLower() == "invoiceid" && dataExport.exportFieldMap.ContainsKey("referenceNumber") && dataExport.exportFieldMap.ContainsKey("referenceType"))
                        {
                            // invoiceid searches the referenceNumber column and also limits
                            // referenceType to the bound invoice line type. Both fields must be
                            // mapped.
                            extraWhere += " AND " + dataExport.getDataMappingSourceField("referenceNumber") + " LIKE '%' || @searchString || '%' AND " + dataExport.getDataMappingSourceField("referenceType") + " = @referenceType";
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(searchString) && dataExport.exportFieldMap.ContainsKey("orderNumber"))
                    {
                        // With no searchType, a non-blank searchString filters the orderNumber
                        // column by substring. For example, "123" matches "PO-1234".
                        extraWhere += " AND " + dataExport.getDataMappingSourceField("orderNumber") + " LIKE '%' || @searchString || '%' ";
                    }

                    // Only the text TRUE, in any case, turns this on. It keeps rows whose mapped
                    // balance is above zero.
                    if (!string.IsNullOrWhiteSpace(outstandingRecords) && outstandingRecords.ToUpper() == "TRUE" && !string.IsNullOrWhiteSpace(outstandingRecords) && dataExport.exportFieldMap.ContainsKey("balance"))
                    {
                        extraWhere += " AND " + dataExport.getDataMappingSourceField("balance") + " > 0 ";
                    }

                    String recordWhereClause = "";
                    String recordStringDateClause = "";
                    // Both date clauses come from the same begin and end dates and the orderDate
                    // source field. Which one applies depends on the placeholder the query uses.
                    // Without an orderDate mapping both stay empty.
                    if (dataExport.exportFieldMap.ContainsKey("orderDate"))
                    {
                        recordWhereClause = setAccountingRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("orderDate")) + " ";
                        recordStringDateClause = setRecordDateStringClause(beginDate, endDate, dataExport.getDataMappingSourceField("orderDate")) + " ";
                    }

                    String limitClause = "";
                    // Zero or a negative numberOfRecords means no LIMIT clause, and every matching
                    // row is returned.
                    if (numberOfRecords > 0)
                    {
                        int startingRecord = 0;
                        // Page numbers start at 1. A pageNumber of 0, 1 or a negative number all
                        // start at the first row.
                        if (pageNumber > 1)
                        {
                            startingRecord = (pageNumber - 1) * numberOfRecords;
                        }
                        // SQLite's "LIMIT offset, count" form. For example, pageNumber 3 with 20
                        // records gives startingRecord 40 and " LIMIT 40, 20".
                        limitClause = " LIMIT " + (startingRecord).ToString() + ", " + (numberOfRecords).ToString();
                    }

                    String orderByClause = "";
                    // orderByField must be a key of the field map, so only a mapped source field
                    // name reaches the SQL, never the caller's raw text.
                    if (!String.IsNullOrEmpty(orderByField) && dataExport.exportFieldMap.ContainsKey(orderByField))
                    {
                        // DESC in any case sorts descending. Any other or blank direction gives
                        // ASC.
                        orderByClause = " ORDER BY " + dataExport.getDataMappingSourceField(orderByField) + (!String.IsNullOrWhiteSpace(orderByDirection) && orderByDirection.ToUpper() == "DESC" ? " DESC " : " ASC ");
                    }
                    else
                    { // Default Order By in case map down defaults not added
                        // Without a usable orderByField, results default to newest orderDate
                        // first. With no orderDate mapping there is no ORDER BY.
                        if (dataExport.exportFieldMap.ContainsKey("orderDate"))
                        {
                            orderByClause = " ORDER BY " + dataExport.getDataMappingSourceField("orderDate") + " DESC ";
                        }
                    }

                    // Replace leaves any placeholder the query lacks untouched. extraWhere is
                    // appended to both where variants. Its fragments each begin with AND, so they
                    // must follow an existing condition. pageNumber and numberOfRecords are
                    // substituted as plain numbers, and recordType is always ORDER_PURCHASE here.
                    String strSQLQuery = dataExport.builtDataQuery.Replace("{keySupplierAccountID}", keySupplierAccountIDFinal).Replace("{recordType}", recordType).Replace("{pageNumber}", pageNumber.ToString()).Replace("{numberOfRecords}", numberOfRecords.ToString()).Replace("{orderByClause}", orderByClause).Replace("{limitClause}", limitClause).Replace("{whereClause}", recordWhereClause + extraWhere).Replace("{whereClauseDateStringMatching}", recordStringDateClause + extraWhere);

                    // The data source must be an AdaptorDataSourceSQLiteDB. Any other type throws here
                    // and is reported as a configuration error.
                    AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;

                    // The connection comes from the data source's file path, as in the other
                    // exports.
                    SQLiteConnection DbConnection = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
                    SQLiteCommand DbCommand = new SQLiteCommand(strSQLQuery, DbConnection);
                    // The parameter list built above is attached in one step. Each @ name placed
                    // in the query text must be among these parameters.
                    DbCommand.Parameters.AddRange(queryParameters.ToArray());
                    DbConnection.Open();

                    try
                    {
                        // Executed inside the inner try, so a malformed query after substitution
                        // is reported as a processing error.
                        SQLiteDataReader reader = DbCommand.ExecuteReader();

                        while (reader.Read())
                        {
                            // Unlike the other exports, every row becomes a record. No key field
                            // is required.
                            orderPurchaseRecord = new ESDRecordSupplierAccountEnquiryOrderPurchase();
                            // Text values here use ToString without Trim, so surrounding spaces
                            // from the source are kept.
                            if (dataExport.exportFieldMap.ContainsKey("keySupplierAccountID") && reader[dataExport.getDataMappingFieldAlias("keySupplierAccountID")] != DBNull.Value)
                            { orderPurchaseRecord.keySupplierAccountID = reader[dataExport.getDataMappingFieldAlias("keySupplierAccountID")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("referenceNumber") && reader[dataExport.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value)
                            { orderPurchaseRecord.referenceNumber = reader[dataExport.getDataMappingFieldAlias("referenceNumber")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("orderID") && reader[dataExport.getDataMappingFieldAlias("orderID")] != DBNull.Value)
                            { orderPurchaseRecord.orderID = reader[dataExport.getDataMappingFieldAlias("orderID")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("referenceType") && reader[dataExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value)
                            { orderPurchaseRecord.referenceType = reader[dataExport.getDataMappingFieldAlias("referenceType")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("keyOrderPurchaseID") && reader[dataExport.getDataMappingFieldAlias("keyOrderPurchaseID")] != DBNull.Value)
                            { orderPurchaseRecord.keyOrderPurchaseID = reader[dataExport.getDataMappingFieldAlias("keyOrderPurchaseID")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && reader[dataExport.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value)
                            { orderPurchaseRecord.referenceKeyID = reader[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("supplierAccountCode") && reader[dataExport.getDataMappingFieldAlias("supplierAccountCode")] != DBNull.Value)
                            { orderPurchaseRecord.supplierAccountCode = reader[dataExport.getDataMappingFieldAlias("supplierAccountCode")].ToString(); }

                            // orderDate: a DateTime becomes milliseconds since the Unix epoch. Any
                            // other value must convert with Convert.ToInt64, or the whole enquiry
                            // fails as a processing error.
                            if (dataExport.exportFieldMap.ContainsKey("orderDate") && reader[dataExport.getDataMappingFieldAlias("orderDate")] != DBNull.Value)
                            {
                                // Only values the provider returns as DateTime take this branch.
                                // Text dates go to Convert.ToInt64 and throw unless they are whole
                                // numbers.
                                if (reader[dataExport.getDataMappingFieldAlias("orderDate")] is DateTime)
                                {
                                    TimeSpan timeSpan = Convert.ToDateTime(reader[dataExport.getDataMappingFieldAlias("orderDate")]) - epoch;
                                    orderPurchaseRecord.orderDate = (long)timeSpan.TotalMilliseconds;
                                }
                                else
                                {
                                    orderPurchaseRecord.orderDate = Convert.ToInt64(reader[dataExport.getDataMappingFieldAlias("orderDate")]);
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("orderNumber") && reader[dataExport.getDataMappingFieldAlias("orderNumber")] != DBNull.Value)
                            { orderPurchaseRecord.orderNumber = reader[dataExport.getDataMappingFieldAlias("orderNumber")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("billingAddress1") && reader[dataExport.getDataMappingFieldAlias("billingAddress1")] != DBNull.Value)
                            { orderPurchaseRecord.billingAddress1 = reader[dataExport.getDataMappingFieldAlias("billingAddress1")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("billingAddress2") && reader[dataExport.getDataMappingFieldAlias("billingAddress2")] != DBNull.Value)
                            { orderPurchaseRecord.billingAddress2 = reader[dataExport.getDataMappingFieldAlias("billingAddress2")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("billingAddress3") && reader[dataExport.getDataMappingFieldAlias("billingAddress3")] != DBNull.Value)
                            { orderPurchaseRecord.billingAddress3 = reader[dataExport.getDataMappingFieldAlias("billingAddress3")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("billingCountry") && reader[dataExport.getDataMappingFieldAlias("billingCountry")] != DBNull.Value)
                            { orderPurchaseRecord.billingCountry = reader[dataExport.getDataMappingFieldAlias("billingCountry")].ToString(); }

							if (dataExport.exportFieldMap.ContainsKey("billingStateProvince") && reader[dataExport.getDataMappingFieldAlias("billingStateProvince")] != DBNull.Value)
                            { orderPurchaseRecord.billingStateProvince = reader[dataExport.getDataMappingFieldAlias("billingStateProvince")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("comment") && reader[dataExport.getDataMappingFieldAlias("comment")] != DBNull.Value)
                            { orderPurchaseRecord.comment = reader[dataExport.getDataMappingFieldAlias("comment")].ToString(); }

                            // creationDate follows the same DateTime-or-long rule as orderDate.
                            if (dataExport.exportFieldMap.ContainsKey("creationDate") && reader[dataExport.getDataMappingFieldAlias("creationDate")] != DBNull.Value)
                            {
                                if (reader[dataExport.getDataMappingFieldAlias("creationDate")] is DateTime)
                                {
                                    TimeSpan timeSpan = Convert.ToDateTime(reader[dataExport.getDataMappingFieldAlias("creationDate")]) - epoch;
                                    orderPurchaseRecord.creationDate = (long)timeSpan.TotalMilliseconds;
                                }
                                else
                                {
                                    orderPurchaseRecord.creationDate = Convert.ToInt64(reader[dataExport.getDataMappingFieldAlias("creationDate")]);
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("currencyCode") && reader[dataExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                            { orderPurchaseRecord.currencyCode = reader[dataExport.getDataMappingFieldAlias("currencyCode")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress1") && reader[dataExport.getDataMappingFieldAlias("deliveryAddress1")] != DBNull.Value)
                            { orderPurchaseRecord.deliveryAddress1 = reader[dataExport.getDataMappingFieldAlias("deliveryAddress1")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress2") && reader[dataExport.getDataMappingFieldAlias("deliveryAddress2")] != DBNull.Value)
                            { orderPurchaseRecord.deliveryAddress2 = reader[dataExport.getDataMappingFieldAlias("deliveryAddress2")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress3") && reader[dataExport.getDataMappingFieldAlias("deliveryAddress3")] != DBNull.Value)
                            { orderPurchaseRecord.deliveryAddress3 = reader[dataExport.getDataMappingFieldAlias("deliveryAddress3")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountry") && reader[dataExport.getDataMappingFieldAlias("deliveryCountry")] != DBNull.Value)
                            { orderPurchaseRecord.deliveryCountry = reader[dataExport.getDataMappingFieldAlias("deliveryCountry")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryStateProvince") && reader[dataExport.getDataMappingFieldAlias("deliveryStateProvince")] != DBNull.Value)
                            { orderPurchaseRecord.deliveryStateProvince = reader[dataExport.getDataMappingFieldAlias("deliveryStateProvince")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryContact") && reader[dataExport.getDataMappingFieldAlias("deliveryContact")] != DBNull.Value)
                            { orderPurchaseRecord.deliveryContact = reader[dataExport.getDataMappingFieldAlias("deliveryContact")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryOrgName") && reader[dataExport.getDataMappingFieldAlias("deliveryOrgName")] != DBNull.Value)
                            { orderPurchaseRecord.deliveryOrgName = reader[dataExport.getDataMappingFieldAlias("deliveryOrgName")].ToString(); }

							if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && reader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != DBNull.Value)
                            { orderPurchaseRecord.deliveryCountryCodeISO2 = reader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && reader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != DBNull.Value)
                            { orderPurchaseRecord.deliveryCountryCodeISO3 = reader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryPostcode") && reader[dataExport.getDataMappingFieldAlias("deliveryPostcode")] != DBNull.Value)
                            { orderPurchaseRecord.deliveryPostcode = reader[dataExport.getDataMappingFieldAlias("deliveryPostcode")].ToString(); }


                            if (dataExport.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && reader[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")] != DBNull.Value)
                            { orderPurchaseRecord.deliveryPurchaseOrderCode = reader[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")].ToString(); }

							if (dataExport.exportFieldMap.ContainsKey("billingContact") && reader[dataExport.getDataMappingFieldAlias("billingContact")] != DBNull.Value)
								{ orderPurchaseRecord.billingContact = reader[dataExport.getDataMappingFieldAlias("billingContact")].ToString(); }

							if (dataExport.exportFieldMap.ContainsKey("billingOrgName") && reader[dataExport.getDataMappingFieldAlias("billingOrgName")] != DBNull.Value)
								{ orderPurchaseRecord.billingOrgName = reader[dataExport.getDataMappingFieldAlias("billingOrgName")].ToString(); }

							if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO2") && reader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")] != DBNull.Value)
								{ orderPurchaseRecord.billingCountryCodeISO2 = reader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString(); }

							if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO3") && reader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")] != DBNull.Value)
								{ orderPurchaseRecord.billingCountryCodeISO3 = reader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString(); }

							if (dataExport.exportFieldMap.ContainsKey("billingPostcode") && reader[dataExport.getDataMappingFieldAlias("billingPostcode")] != DBNull.Value)
								{ orderPurchaseRecord.billingPostcode = reader[dataExport.getDataMappingFieldAlias("billingPostcode")].ToString(); }

							// expectedDeliveryDate follows the same DateTime-or-long rule as
							// orderDate.
							if (dataExport.exportFieldMap.ContainsKey("expectedDeliveryDate") && reader[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")] != DBNull.Value)
                            {
                                if (reader[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")] is DateTime)
                                {
                                    TimeSpan timeSpan = Convert.ToDateTime(reader[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")]) - epoch;
                                    orderPurchaseRecord.expectedDeliveryDate = (long)timeSpan.TotalMilliseconds;
                                }
                                else
                                {
                                    orderPurchaseRecord.expectedDeliveryDate = Convert.ToInt64(reader[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")]);
                                }
                            }

                            // deliveredDate follows the same DateTime-or-long rule.
                            if (dataExport.exportFieldMap.ContainsKey("deliveredDate") && reader[dataExport.getDataMappingFieldAlias("deliveredDate")] != DBNull.Value)
                            {
                                if (reader[dataExport.getDataMappingFieldAlias("deliveredDate")] is DateTime)
                                {
                                    TimeSpan timeSpan = Convert.ToDateTime(reader[dataExport.getDataMappingFieldAlias("deliveredDate")]) - epoch;
                                    orderPurchaseRecord.deliveredDate = (long)timeSpan.TotalMilliseconds;
                                }
                                else
                                {
                                    orderPurchaseRecord.deliveredDate = Convert.ToInt64(reader[dataExport.getDataMappingFieldAlias("deliveredDate")]);
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierCode") && reader[dataExport.getDataMappingFieldAlias("freightCarrierCode")] != DBNull.Value)
                            { orderPurchaseRecord.freightCarrierCode = reader[dataExport.getDataMappingFieldAlias("freightCarrierCode")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierName") && reader[dataExport.getDataMappingFieldAlias("freightCarrierName")] != DBNull.Value)
                            { orderPurchaseRecord.freightCarrierName = reader[dataExport.getDataMappingFieldAlias("freightCarrierName")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("freightSystemRefCode") && reader[dataExport.getDataMappingFieldAlias("freightSystemRefCode")] != DBNull.Value)
                            { orderPurchaseRecord.freightSystemRefCode = reader[dataExport.getDataMappingFieldAlias("freightSystemRefCode")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierConsignCode") && reader[dataExport.getDataMappingFieldAlias("freightCarrierConsignCode")] != DBNull.Value)
                            { orderPurchaseRecord.freightCarrierConsignCode = reader[dataExport.getDataMappingFieldAlias("freightCarrierConsignCode")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierTrackingCode") && reader[dataExport.getDataMappingFieldAlias("freightCarrierTrackingCode")] != DBNull.Value)
                            { orderPurchaseRecord.freightCarrierTrackingCode = reader[dataExport.getDataMappingFieldAlias("freightCarrierTrackingCode")].ToString(); }

							if (dataExport.exportFieldMap.ContainsKey("freightCarrierServiceCode") && reader[dataExport.getDataMappingFieldAlias("freightCarrierServiceCode")] != DBNull.Value)
								{ orderPurchaseRecord.freightCarrierServiceCode = reader[dataExport.getDataMappingFieldAlias("freightCarrierServiceCode")].ToString(); }

							if (dataExport.exportFieldMap.ContainsKey("freightCarrierAccountCode") && reader[dataExport.getDataMappingFieldAlias("freightCarrierAccountCode")] != DBNull.Value)
								{ orderPurchaseRecord.freightCarrierAccountCode = reader[dataExport.getDataMappingFieldAlias("freightCarrierAccountCode")].ToString(); }

							if (dataExport.exportFieldMap.ContainsKey("description") && reader[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                            { orderPurchaseRecord.description = reader[dataExport.getDataMappingFieldAlias("description")].ToString(); }

                            // dueDate follows the same DateTime-or-long rule.
                            if (dataExport.exportFieldMap.ContainsKey("dueDate") && reader[dataExport.getDataMappingFieldAlias("dueDate")] != DBNull.Value)
                            {
                                if (reader[dataExport.getDataMappingFieldAlias("dueDate")] is DateTime)
                                {
                                    TimeSpan timeSpan = Convert.ToDateTime(reader[dataExport.getDataMappingFieldAlias("dueDate")]) - epoch;
                                    orderPurchaseRecord.dueDate = (long)timeSpan.TotalMilliseconds;
                                }
                                else
                                {
                                    orderPurchaseRecord.dueDate = Convert.ToInt64(reader[dataExport.getDataMappingFieldAlias("dueDate")]);
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("language") && reader[dataExport.getDataMappingFieldAlias("language")] != DBNull.Value)
                            { orderPurchaseRecord.language = reader[dataExport.getDataMappingFieldAlias("language")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("locationCode") && reader[dataExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value)
                            { orderPurchaseRecord.locationCode = reader[dataExport.getDataMappingFieldAlias("locationCode")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("keyLocationID") && reader[dataExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                            { orderPurchaseRecord.keyLocationID = reader[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("locationLabel") && reader[dataExport.getDataMappingFieldAlias("locationLabel")] != DBNull.Value)
                            { orderPurchaseRecord.locationLabel = reader[dataExport.getDataMappingFieldAlias("locationLabel")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("locationType") && reader[dataExport.getDataMappingFieldAlias("locationType")] != DBNull.Value)
                            { orderPurchaseRecord.locationType = reader[dataExport.getDataMappingFieldAlias("locationType")].ToString(); }

							if (dataExport.exportFieldMap.ContainsKey("purchaserCode") && reader[dataExport.getDataMappingFieldAlias("purchaserCode")] != DBNull.Value)
                            { orderPurchaseRecord.purchaserCode = reader[dataExport.getDataMappingFieldAlias("purchaserCode")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("purchaserName") && reader[dataExport.getDataMappingFieldAlias("purchaserName")] != DBNull.Value)
                            { orderPurchaseRecord.purchaserName = reader[dataExport.getDataMappingFieldAlias("purchaserName")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("taxNumber") && reader[dataExport.getDataMappingFieldAlias("taxNumber")] != DBNull.Value)
                            { orderPurchaseRecord.taxNumber = reader[dataExport.getDataMappingFieldAlias("taxNumber")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("taxLabel") && reader[dataExport.getDataMappingFieldAlias("taxLabel")] != DBNull.Value)
                            { orderPurchaseRecord.taxLabel = reader[dataExport.getDataMappingFieldAlias("taxLabel")].ToString(); }

                            // Amounts here have no local catch, unlike getSupplierAccounts, which
                            // falls back to 0. A non-numeric tax rate or total fails the whole
                            // enquiry.
                            if (dataExport.exportFieldMap.ContainsKey("taxRate") && reader[dataExport.getDataMappingFieldAlias("taxRate")] != DBNull.Value)
                            { orderPurchaseRecord.taxRate = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("taxRate")]); }

                            if (dataExport.exportFieldMap.ContainsKey("totalDiscountsExTax") && reader[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")] != DBNull.Value)
                            { orderPurchaseRecord.totalDiscountsExTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")]); }

                            if (dataExport.exportFieldMap.ContainsKey("totalDiscountsIncTax") && reader[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")] != DBNull.Value)
                            { orderPurchaseRecord.totalDiscountsIncTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")]); }

                            // Each total is converted independently. Nothing checks that the
                            // ex-tax, tax and inc-tax figures agree.
                            if (dataExport.exportFieldMap.ContainsKey("totalExTax") && reader[dataExport.getDataMappingFieldAlias("totalExTax")] != DBNull.Value)
                            { orderPurchaseRecord.totalExTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalExTax")]); }

                            if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesExTax") && reader[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")] != DBNull.Value)
                            { orderPurchaseRecord.totalExtraChargesExTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")]); }

							if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && reader[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")] != DBNull.Value)
                            { orderPurchaseRecord.totalExtraChargesIncTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")]); }

							if (dataExport.exportFieldMap.ContainsKey("totalFreightExTax") && reader[dataExport.getDataMappingFieldAlias("totalFreightExTax")] != DBNull.Value)
                            { orderPurchaseRecord.totalFreightExTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalFreightExTax")]); }

                            if (dataExport.exportFieldMap.ContainsKey("totalFreightIncTax") && reader[dataExport.getDataMappingFieldAlias("totalFreightIncTax")] != DBNull.Value)
                            { orderPurchaseRecord.totalFreightIncTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalFreightIncTax")]); }

                            if (dataExport.exportFieldMap.ContainsKey("totalIncTax") && reader[dataExport.getDataMappingFieldAlias("totalIncTax")] != DBNull.Value)
                            { orderPurchaseRecord.totalIncTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalIncTax")]); }

                            if (dataExport.exportFieldMap.ContainsKey("totalLeviesExTax") && reader[dataExport.getDataMappingFieldAlias("totalLeviesExTax")] != DBNull.Value)
                            { orderPurchaseRecord.totalLeviesExTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalLeviesExTax")]); }

                            if (dataExport.exportFieldMap.ContainsKey("totalLeviesIncTax") && reader[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")] != DBNull.Value)
                            { orderPurchaseRecord.totalLeviesIncTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")]); }

							if (dataExport.exportFieldMap.ContainsKey("totalPaid") && reader[dataExport.getDataMappingFieldAlias("totalPaid")] != DBNull.Value)
                            { orderPurchaseRecord.totalPaid = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalPaid")]); }

							if (dataExport.exportFieldMap.ContainsKey("totalQuantity") && reader[dataExport.getDataMappingFieldAlias("totalQuantity")] != DBNull.Value)
                            { orderPurchaseRecord.totalQuantity = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalQuantity")]); }

                            if (dataExport.exportFieldMap.ContainsKey("totalTax") && reader[dataExport.getDataMappingFieldAlias("totalTax")] != DBNull.Value)
                            { orderPurchaseRecord.totalTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalTax")]); }

							// The same balance column also drives the outstanding-records filter
							// built earlier.
							if (dataExport.exportFieldMap.ContainsKey("balance") && reader[dataExport.getDataMappingFieldAlias("balance")] != DBNull.Value)
                            { orderPurchaseRecord.balance = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("balance")]); }

                            // Records are added in the order the query returns them, which follows
                            // the ORDER BY clause built above.
                            orderPurchaseRecords.Add(orderPurchaseRecord);
                        }

                        // The config is built only after the read loop, inside the inner try.
                        recordConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                        exportSuccess = true;
                        // This message carries the final SQL after placeholder substitution, not
                        // builtDataQuery.
                        adapterObject.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1, strSQLQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception exc)
                    {
                        // 26/08/2019 - Improve Adaptor Error Message to provide more information on the function that was executed.
                        adapterObject.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 4, exc.Message + " query: " + strSQLQuery, DATA_SOURCE_INTERNAL_NAME);
                        // The processing message also carries the substituted query text, so it
                        // shows the exact SQL that failed.
                        adapterObject.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Closed after both the success path and the inner catch.
                    DbConnection.Close();
                }
            }
            catch (Exception exc)
            {
                // Failures before the inner try are reported with a configuration status. These
                // include the cast, the connection string, creating the command and opening the
                // file.
                adapterObject.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 2, exc.Message, DATA_SOURCE_INTERNAL_NAME);
                adapterObject.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (exportSuccess)
            {
                // Both conditions hold whenever exportSuccess is true. exportSuccess can only be
                // set in the ORDER_PURCHASE branch, which also creates the list.
                if (recordType == "ORDER_PURCHASE" && orderPurchaseRecords != null)
                {
                    adapterObject.orderPurchaseRecords = orderPurchaseRecords.ToArray();
                    // This counts the records on the returned page, not all matching rows. With
                    // numberOfRecords 20, a full page gives 20 even when 500 rows match.
                    adapterObject.totalDataRecords = adapterObject.orderPurchaseRecords.Length;
                }

                // Attached only on success.
                adapterObject.configs = recordConfigs;

                adapterObject.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // The final success message is rebuilt with an empty query argument, replacing the
                // one that carried the SQL text.
                adapterObject.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1, "", DATA_SOURCE_INTERNAL_NAME);
            }

            // Returns the document on every path: a success, a processing or configuration error,
            // or an unknown-error result for an unhandled recordType.
            return adapterObject;
        }
    }
}
