/*
 * Reads sell units, makers, maker models and maker model attribute values from an ODBC data source
 * and turns each row into a record. Each method opens its own connection with the string from
 * getODBCConnectionString and runs dataExport.builtDataQuery. A column is read through
 * getDataMappingFieldAlias only when its field name is in dataExport.exportFieldMap and its value
 * isn't DBNull. The three document methods start with an unknown-error status and attach records,
 * a "dataFields" config and a success status only after the whole result set has been read;
 * otherwise the status tells whether setup or reading failed. getMakerModelAttributeRecords
 * returns no document: it groups attribute values by upper-cased maker model ID and reports
 * completion through its out flag.
 */
namespace AdaptorGeneric1
{
    /// <summary>
    /// DataSourceType:ODBC
    /// </summary>
    public partial class AdaptorDataSourceTypeODBC
    {
        /// <summary>
        /// Builds a sell unit document from the configured query. The returned document is never
        /// null. On success it holds one record for each row with a non-null keySellUnitID, in
        /// query order, with duplicates kept. On failure dataRecords stays null and resultStatus
        /// shows which stage failed.
        /// </summary>
        public static EcommerceStandardsDocuments.ESDocumentSellUnit getSellUnits(AdaptorGeneric1 adaptor, ConnectorLibrary.AdaptorDataMapping dataExport)
        {
            // The document starts as an unknown-error result with the starting message. Later
            // steps overwrite the message and status, so the caller sees this state only if none
            // of them runs.
            EcommerceStandardsDocuments.ESDocumentSellUnit eSDocumentSellUnit = new EcommerceStandardsDocuments.ESDocumentSellUnit(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sell Units", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            // Records collect here and are copied into the document only once flag turns true, so
            // rows read before a failure are never returned.
            System.Collections.Generic.List<EcommerceStandardsDocuments.ESDRecordSellUnit> list = new System.Collections.Generic.List<EcommerceStandardsDocuments.ESDRecordSellUnit>();
            EcommerceStandardsDocuments.ESDRecordSellUnit eSDRecordSellUnit = null;
            // Set only after the read loop and the config step both finish without throwing; it
            // alone decides whether records, configs and the success status are attached at the
            // end.
            bool flag = false;
            System.Collections.Generic.Dictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
            System.Collections.Generic.Dictionary<string, int> dictionary2 = new System.Collections.Generic.Dictionary<string, int>();
            try
            {
                // The cast requires the mapping's data source to be the ODBC kind. Any other kind
                // throws here and lands in the outer catch with the incorrect-configuration
                // status.
                ConnectorLibrary.AdaptorDataSourceODBC adaptorDataSourceODBC = (ConnectorLibrary.AdaptorDataSourceODBC)dataExport.adaptorDataSource;
                // Bad credentials or a bad data source name surface when Open runs below, still
                // inside the outer try, so they also report incorrect configuration rather than a
                // processing error.
                System.Data.Odbc.OdbcConnection odbcConnection = new System.Data.Odbc.OdbcConnection(getODBCConnectionString(adaptorDataSourceODBC.dataSourceName, adaptorDataSourceODBC.dataSourceUserName, adaptorDataSourceODBC.dataSourceUserPassword));
                System.Data.Odbc.OdbcCommand odbcCommand = new System.Data.Odbc.OdbcCommand(dataExport.builtDataQuery, odbcConnection);
                odbcConnection.Open();
                // Anything thrown from here on, including query and read errors, gives the data
                // source processing status. The connection is still closed afterwards because
                // Close sits after this try/catch.
                try
                {
                    System.Data.Odbc.OdbcDataReader odbcDataReader = odbcCommand.ExecuteReader();
                    while (odbcDataReader.Read())
                    {
                        // A row is kept only when keySellUnitID is mapped and non-null. The map
                        // check runs first, so the column is read only for mapped fields. If
                        // keySellUnitID isn't mapped, every row is skipped and the export still
                        // succeeds with zero records.
                        if (dataExport.exportFieldMap.ContainsKey("keySellUnitID") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("keySellUnitID")] is System.DBNull))
                        {
                            eSDRecordSellUnit = new EcommerceStandardsDocuments.ESDRecordSellUnit();
                            // The key goes through ToString and Trim, so a numeric 42 becomes "42"
                            // and " SU1 " becomes "SU1".
                            eSDRecordSellUnit.keySellUnitID = odbcDataReader[dataExport.getDataMappingFieldAlias("keySellUnitID")].ToString().Trim();
                            // Optional fields follow one pattern: an unmapped or null column
                            // leaves that property at its default and never drops the row.
                            if (dataExport.exportFieldMap.ContainsKey("sellUnitCode") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("sellUnitCode")] is System.DBNull))
                            {
                                eSDRecordSellUnit.sellUnitCode = odbcDataReader[dataExport.getDataMappingFieldAlias("sellUnitCode")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("sellUnitLabel") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("sellUnitLabel")] is System.DBNull))
                            {
                                eSDRecordSellUnit.sellUnitLabel = odbcDataReader[dataExport.getDataMappingFieldAlias("sellUnitLabel")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("isBaseUnit") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("isBaseUnit")] is System.DBNull))
                            {
                                string left = odbcDataReader[dataExport.getDataMappingFieldAlias("isBaseUnit")].ToString().Trim();
                                // Every non-null value other than exactly "Y" after trimming maps
                                // to "N". The comparison is case-sensitive, so " Y " gives "Y" but
                                // "y", "1" or "true" give "N".
                                eSDRecordSellUnit.isBaseUnit = "N";
                                if (left == "Y")
                                {
                                    eSDRecordSellUnit.isBaseUnit = "Y";
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keySellUnitParentID") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("keySellUnitParentID")] is System.DBNull))
                            {
                                eSDRecordSellUnit.keySellUnitParentID = odbcDataReader[dataExport.getDataMappingFieldAlias("keySellUnitParentID")].ToString().Trim();
                            }
                            // Rows are added as read, so two rows with the same keySellUnitID give
                            // two records.
                            list.Add(eSDRecordSellUnit);
                        }
                    }
                    // The dictionary is created fresh for each call, so this Add can't meet an
                    // existing "dataFields" key.
                    dictionary.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    flag = true;
                    // On success the message is rebuilt with the executed query text as its
                    // detail, replacing the empty detail used at the start.
                    eSDocumentSellUnit.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sell Units", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (System.Exception ex)
                {
                    // The exception text becomes the message detail. Records already read are
                    // discarded because flag stays false.
                    eSDocumentSellUnit.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sell Units", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                    eSDocumentSellUnit.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                // Runs after both the success path and the inner catch, so the connection is
                // closed either way.
                odbcConnection.Close();
            }
            catch (System.Exception ex2)
            {
                // Reached when the cast, the connection construction or Open throws. No query has
                // run at that point.
                eSDocumentSellUnit.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sell Units", 3, ex2.Message, DATA_SOURCE_INTERNAL_NAME);
                eSDocumentSellUnit.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            // An empty result set still reaches this branch and yields an empty array with success
            // status. Without this branch, dataRecords and configs keep the nulls passed to the
            // constructor.
            if (flag)
            {
                eSDocumentSellUnit.dataRecords = list.ToArray();
                eSDocumentSellUnit.configs = dictionary;
                eSDocumentSellUnit.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
            }
            return eSDocumentSellUnit;
        }
        /// <summary>
        /// Builds a maker document with the same flow, statuses and failure handling as
        /// getSellUnits, keyed on keyMakerID. Besides trimmed text fields, it converts an ordering
        /// number, a date, and three comma-separated lists.
        /// </summary>
        public static EcommerceStandardsDocuments.ESDocumentMaker getMakers(AdaptorGeneric1 adaptor, ConnectorLibrary.AdaptorDataMapping dataExport)
        {
            EcommerceStandardsDocuments.ESDocumentMaker eSDocumentMaker = new EcommerceStandardsDocuments.ESDocumentMaker(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Makers", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            System.Collections.Generic.List<EcommerceStandardsDocuments.ESDRecordMaker> list = new System.Collections.Generic.List<EcommerceStandardsDocuments.ESDRecordMaker>();
            EcommerceStandardsDocuments.ESDRecordMaker eSDRecordMaker = null;
            bool flag = false;
            System.Collections.Generic.Dictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
            System.Collections.Generic.Dictionary<string, int> dictionary2 = new System.Collections.Generic.Dictionary<string, int>();
            try
            {
                ConnectorLibrary.AdaptorDataSourceODBC adaptorDataSourceODBC = (ConnectorLibrary.AdaptorDataSourceODBC)dataExport.adaptorDataSource;
                System.Data.Odbc.OdbcConnection odbcConnection = new System.Data.Odbc.OdbcConnection(getODBCConnectionString(adaptorDataSourceODBC.dataSourceName, adaptorDataSourceODBC.dataSourceUserName, adaptorDataSourceODBC.dataSourceUserPassword));
                System.Data.Odbc.OdbcCommand odbcCommand = new System.Data.Odbc.OdbcCommand(dataExport.builtDataQuery, odbcConnection);
                odbcConnection.Open();
                try
                {
                    System.Data.Odbc.OdbcDataReader odbcDataReader = odbcCommand.ExecuteReader();
                    while (odbcDataReader.Read())
                    {
                        // Same row rule as for sell units: without a mapped, non-null keyMakerID
                        // the row is skipped entirely.
                        if (dataExport.exportFieldMap.ContainsKey("keyMakerID") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("keyMakerID")] is System.DBNull))
                        {
                            eSDRecordMaker = new EcommerceStandardsDocuments.ESDRecordMaker();
                            eSDRecordMaker.keyMakerID = odbcDataReader[dataExport.getDataMappingFieldAlias("keyMakerID")].ToString().Trim();
                            if (dataExport.exportFieldMap.ContainsKey("makerCode") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("makerCode")] is System.DBNull))
                            {
                                eSDRecordMaker.makerCode = odbcDataReader[dataExport.getDataMappingFieldAlias("makerCode")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("name") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("name")] is System.DBNull))
                            {
                                eSDRecordMaker.name = odbcDataReader[dataExport.getDataMappingFieldAlias("name")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("makerSearchCode") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("makerSearchCode")] is System.DBNull))
                            {
                                eSDRecordMaker.makerSearchCode = odbcDataReader[dataExport.getDataMappingFieldAlias("makerSearchCode")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("groupClass") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("groupClass")] is System.DBNull))
                            {
                                eSDRecordMaker.groupClass = odbcDataReader[dataExport.getDataMappingFieldAlias("groupClass")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("ordering") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("ordering")] is System.DBNull))
                            {
                                try
                                {
                                    // The value is converted with Convert.ToInt32 and stored as a
                                    // decimal. A numeric 2.5 rounds to even and gives 2, while 3.5
                                    // gives 4. Text such as "2.5" or "abc" throws into the empty
                                    // catch, which leaves ordering at its default and keeps the
                                    // row.
                                    eSDRecordMaker.ordering = (decimal)System.Convert.ToInt32(odbcDataReader[dataExport.getDataMappingFieldAlias("ordering")]);
                                }
                                catch
                                {
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("establishedDate") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("establishedDate")] is System.DBNull))
                            {
                                // A DateTime column is stored as whole milliseconds after the
                                // class's epochDateTime, with the fraction dropped by the cast. A
                                // value one day later than epochDateTime gives 86400000, and an
                                // earlier value gives a negative number.
                                if (odbcDataReader[dataExport.getDataMappingFieldAlias("establishedDate")] is System.DateTime)
                                {
                                    System.TimeSpan timeSpan = System.Convert.ToDateTime(odbcDataReader[dataExport.getDataMappingFieldAlias("establishedDate")]) - AdaptorDataSourceTypeODBC.epochDateTime;
                                    eSDRecordMaker.establishedDate = (long)timeSpan.TotalMilliseconds;
                                }
                                else
                                {
                                    // Any other non-null type is passed to Convert.ToInt64 as it
                                    // is. Unlike ordering, there is no local catch, so a value
                                    // that can't convert aborts the whole read with the processing
                                    // error status.
                                    eSDRecordMaker.establishedDate = System.Convert.ToInt64(odbcDataReader[dataExport.getDataMappingFieldAlias("establishedDate")]);
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("orgName") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("orgName")] is System.DBNull))
                            {
                                eSDRecordMaker.orgName = odbcDataReader[dataExport.getDataMappingFieldAlias("orgName")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("authorityNumbers") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("authorityNumbers")] is System.DBNull))
                            {
                                // Only the whole string is trimmed before splitting. So "A1, B2"
                                // yields "A1" and " B2" with the space kept, and an empty string
                                // yields one empty element.
                                eSDRecordMaker.authorityNumbers = odbcDataReader[dataExport.getDataMappingFieldAlias("authorityNumbers")].ToString().Trim().Split(new char[]
                                {
                                    ','
                                });
                            }
                            if (dataExport.exportFieldMap.ContainsKey("authorityNumberLabels") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("authorityNumberLabels")] is System.DBNull))
                            {
                                // Labels are split the same way into their own array; nothing here
                                // matches their count against authorityNumbers.
                                eSDRecordMaker.authorityNumberLabels = odbcDataReader[dataExport.getDataMappingFieldAlias("authorityNumberLabels")].ToString().Trim().Split(new char[]
                                {
                                    ','
                                });
                            }
                            if (dataExport.exportFieldMap.ContainsKey("authorityNumberTypes") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("authorityNumberTypes")] is System.DBNull))
                            {
                                // Types are split like the other lists, and each piece is then
                                // converted to int on its own.
                                string[] array = odbcDataReader[dataExport.getDataMappingFieldAlias("authorityNumberTypes")].ToString().Trim().Split(new char[]
                                {
                                    ','
                                });
                                System.Collections.Generic.List<int> list2 = new System.Collections.Generic.List<int>();
                                string[] array2 = array;
                                for (int i = 0; i < array2.Length; i++)
                                {
                                    string s = array2[i];
                                    // A piece that fails to convert is dropped without notice, so
                                    // "1,x,3" gives [1, 3]. Convert.ToInt32 accepts surrounding
                                    // white space, so "1, 3" still gives [1, 3].
                                    try
                                    {
                                        list2.Add(System.Convert.ToInt32(s));
                                    }
                                    catch
                                    {
                                    }
                                }
                                // An empty column value splits into one empty piece that fails to
                                // convert. This gives an empty array rather than null.
                                eSDRecordMaker.authorityNumberTypes = list2.ToArray();
                            }
                            list.Add(eSDRecordMaker);
                        }
                    }
                    // Same config step and success marking as in getSellUnits.
                    dictionary.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    flag = true;
                    eSDocumentMaker.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Makers", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (System.Exception ex)
                {
                    // Makers read before the exception are discarded, and dataRecords stays null.
                    eSDocumentMaker.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Makers", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                    eSDocumentMaker.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                odbcConnection.Close();
            }
            catch (System.Exception ex2)
            {
                // Setup failure: no rows were read, and the status reports incorrect
                // configuration.
                eSDocumentMaker.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Makers", 3, ex2.Message, DATA_SOURCE_INTERNAL_NAME);
                eSDocumentMaker.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            // Records and the success status are attached only when the read finished.
            if (flag)
            {
                eSDocumentMaker.dataRecords = list.ToArray();
                eSDocumentMaker.configs = dictionary;
                eSDocumentMaker.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
            }
            return eSDocumentMaker;
        }
        /// <summary>
        /// Builds a maker model document with the same flow and failure handling as getSellUnits,
        /// keyed on keyMakerModelID. Its keyMakerID is copied as plain text, and its two date
        /// fields are converted like the maker's establishedDate.
        /// </summary>
        public static EcommerceStandardsDocuments.ESDocumentMakerModel getMakerModels(AdaptorGeneric1 adaptor, ConnectorLibrary.AdaptorDataMapping dataExport)
        {
            EcommerceStandardsDocuments.ESDocumentMakerModel eSDocumentMakerModel = new EcommerceStandardsDocuments.ESDocumentMakerModel(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Models", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            System.Collections.Generic.List<EcommerceStandardsDocuments.ESDRecordMakerModel> list = new System.Collections.Generic.List<EcommerceStandardsDocuments.ESDRecordMakerModel>();
            EcommerceStandardsDocuments.ESDRecordMakerModel eSDRecordMakerModel = null;
            bool flag = false;
            System.Collections.Generic.Dictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
            try
            {
                ConnectorLibrary.AdaptorDataSourceODBC adaptorDataSourceODBC = (ConnectorLibrary.AdaptorDataSourceODBC)dataExport.adaptorDataSource;
                System.Data.Odbc.OdbcConnection odbcConnection = new System.Data.Odbc.OdbcConnection(getODBCConnectionString(adaptorDataSourceODBC.dataSourceName, adaptorDataSourceODBC.dataSourceUserName, adaptorDataSourceODBC.dataSourceUserPassword));
                System.Data.Odbc.OdbcCommand odbcCommand = new System.Data.Odbc.OdbcCommand(dataExport.builtDataQuery, odbcConnection);
                odbcConnection.Open();
                try
                {
                    System.Data.Odbc.OdbcDataReader odbcDataReader = odbcCommand.ExecuteReader();
                    while (odbcDataReader.Read())
                    {
                        // Rows without a mapped, non-null keyMakerModelID are skipped, whatever
                        // else they hold.
                        if (dataExport.exportFieldMap.ContainsKey("keyMakerModelID") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("keyMakerModelID")] is System.DBNull))
                        {
                            eSDRecordMakerModel = new EcommerceStandardsDocuments.ESDRecordMakerModel();
                            eSDRecordMakerModel.keyMakerModelID = odbcDataReader[dataExport.getDataMappingFieldAlias("keyMakerModelID")].ToString().Trim();
                            if (dataExport.exportFieldMap.ContainsKey("keyMakerID") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("keyMakerID")] is System.DBNull))
                            {
                                eSDRecordMakerModel.keyMakerID = odbcDataReader[dataExport.getDataMappingFieldAlias("keyMakerID")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("modelCode") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("modelCode")] is System.DBNull))
                            {
                                eSDRecordMakerModel.modelCode = odbcDataReader[dataExport.getDataMappingFieldAlias("modelCode")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("modelSubCode") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("modelSubCode")] is System.DBNull))
                            {
                                eSDRecordMakerModel.modelSubCode = odbcDataReader[dataExport.getDataMappingFieldAlias("modelSubCode")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("name") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("name")] is System.DBNull))
                            {
                                eSDRecordMakerModel.name = odbcDataReader[dataExport.getDataMappingFieldAlias("name")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("modelSearchCode") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("modelSearchCode")] is System.DBNull))
                            {
                                eSDRecordMakerModel.modelSearchCode = odbcDataReader[dataExport.getDataMappingFieldAlias("modelSearchCode")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("groupClass") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("groupClass")] is System.DBNull))
                            {
                                eSDRecordMakerModel.groupClass = odbcDataReader[dataExport.getDataMappingFieldAlias("groupClass")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("releasedDate") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("releasedDate")] is System.DBNull))
                            {
                                if (odbcDataReader[dataExport.getDataMappingFieldAlias("releasedDate")] is System.DateTime)
                                {
                                    // A DateTime is stored as whole milliseconds after
                                    // epochDateTime, so a release two days after it becomes
                                    // 172800000.
                                    System.TimeSpan timeSpan = System.Convert.ToDateTime(odbcDataReader[dataExport.getDataMappingFieldAlias("releasedDate")]) - AdaptorDataSourceTypeODBC.epochDateTime;
                                    eSDRecordMakerModel.releasedDate = (long)timeSpan.TotalMilliseconds;
                                }
                                else
                                {
                                    // Non-DateTime values go through Convert.ToInt64 with no catch
                                    // of their own. A value that can't convert, such as a date
                                    // held as text, ends the read and the export reports the
                                    // processing error.
                                    eSDRecordMakerModel.releasedDate = System.Convert.ToInt64(odbcDataReader[dataExport.getDataMappingFieldAlias("releasedDate")]);
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("createdDate") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("createdDate")] is System.DBNull))
                            {
                                if (odbcDataReader[dataExport.getDataMappingFieldAlias("createdDate")] is System.DateTime)
                                {
                                    // Same conversion as releasedDate, applied independently, so
                                    // either date can be present without the other.
                                    System.TimeSpan timeSpan = System.Convert.ToDateTime(odbcDataReader[dataExport.getDataMappingFieldAlias("createdDate")]) - AdaptorDataSourceTypeODBC.epochDateTime;
                                    eSDRecordMakerModel.createdDate = (long)timeSpan.TotalMilliseconds;
                                }
                                else
                                {
                                    eSDRecordMakerModel.createdDate = System.Convert.ToInt64(odbcDataReader[dataExport.getDataMappingFieldAlias("createdDate")]);
                                }
                            }
                            // Each qualifying row adds one record; duplicate IDs are not merged.
                            list.Add(eSDRecordMakerModel);
                        }
                    }
                    // The field map's column list is stored as the "dataFields" config once every
                    // row has been read.
                    dictionary.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    flag = true;
                    eSDocumentMakerModel.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Models", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (System.Exception ex)
                {
                    // Maker models read before the exception are discarded.
                    eSDocumentMakerModel.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Models", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                    eSDocumentMakerModel.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                odbcConnection.Close();
            }
            catch (System.Exception ex2)
            {
                // Reached when the cast, connection setup or Open fails, before any query runs.
                eSDocumentMakerModel.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Models", 3, ex2.Message, DATA_SOURCE_INTERNAL_NAME);
                eSDocumentMakerModel.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            // Only a completed read attaches records, configs and the success status.
            if (flag)
            {
                eSDocumentMakerModel.dataRecords = list.ToArray();
                eSDocumentMakerModel.configs = dictionary;
                eSDocumentMakerModel.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
            }
            return eSDocumentMakerModel;
        }
        /// <summary>
        /// Reads attribute values for maker models and groups them by upper-cased keyMakerModelID.
        /// There is no status object: dataReturned tells the caller whether the read finished. The
        /// dictionary is returned on every path, so after a read failure it can still hold entries
        /// from rows read before the exception.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<EcommerceStandardsDocuments.ESDRecordAttributeValue>> getMakerModelAttributeRecords(AdaptorGeneric1 adaptor, ConnectorLibrary.AdaptorDataMapping dataExport, out bool dataReturned)
        {
            ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Attributes", 5, "", DATA_SOURCE_INTERNAL_NAME);
            // Keys are normalized model IDs. Each list keeps that model's attribute values in row
            // order, duplicates included.
            System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<EcommerceStandardsDocuments.ESDRecordAttributeValue>> dictionary = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<EcommerceStandardsDocuments.ESDRecordAttributeValue>>();
            System.Collections.Generic.List<EcommerceStandardsDocuments.ESDRecordMakerModel> list = new System.Collections.Generic.List<EcommerceStandardsDocuments.ESDRecordMakerModel>();
            EcommerceStandardsDocuments.ESDRecordAttributeValue eSDRecordAttributeValue = null;
            // An out parameter must be assigned on every path, so it starts false and turns true
            // only after the whole result set is read.
            dataReturned = false;
            try
            {
                ConnectorLibrary.AdaptorDataSourceODBC adaptorDataSourceODBC = (ConnectorLibrary.AdaptorDataSourceODBC)dataExport.adaptorDataSource;
                System.Data.Odbc.OdbcConnection odbcConnection = new System.Data.Odbc.OdbcConnection(getODBCConnectionString(adaptorDataSourceODBC.dataSourceName, adaptorDataSourceODBC.dataSourceUserName, adaptorDataSourceODBC.dataSourceUserPassword));
                System.Data.Odbc.OdbcCommand odbcCommand = new System.Data.Odbc.OdbcCommand(dataExport.builtDataQuery, odbcConnection);
                odbcConnection.Open();
                try
                {
                    System.Data.Odbc.OdbcDataReader odbcDataReader = odbcCommand.ExecuteReader();
                    while (odbcDataReader.Read())
                    {
                        // A row qualifies only when all three key fields are mapped and non-null.
                        // Because && short-circuits, later columns are read only if the earlier
                        // checks pass.
                        if (dataExport.exportFieldMap.ContainsKey("keyAttributeProfileID") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("keyAttributeProfileID")] is System.DBNull) && dataExport.exportFieldMap.ContainsKey("keyAttributeID") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("keyAttributeID")] is System.DBNull) && dataExport.exportFieldMap.ContainsKey("keyMakerModelID") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("keyMakerModelID")] is System.DBNull))
                        {
                            // Row-local marker for whether at least one value was found. A row
                            // with neither numberValue nor stringValue is dropped even when its
                            // keys are present.
                            bool flag = false;
                            eSDRecordAttributeValue = new EcommerceStandardsDocuments.ESDRecordAttributeValue();
                            if (dataExport.exportFieldMap.ContainsKey("numberValue") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("numberValue")] is System.DBNull))
                            {
                                try
                                {
                                    // A value that Convert.ToDecimal can't handle is stored as
                                    // zero and still counts as a value, so "abc" becomes 0 rather
                                    // than being skipped.
                                    eSDRecordAttributeValue.numberValue = System.Convert.ToDecimal(odbcDataReader[dataExport.getDataMappingFieldAlias("numberValue")]);
                                }
                                catch (System.Exception)
                                {
                                    eSDRecordAttributeValue.numberValue = decimal.Zero;
                                }
                                flag = true;
                            }
                            if (dataExport.exportFieldMap.ContainsKey("stringValue") && !(odbcDataReader[dataExport.getDataMappingFieldAlias("stringValue")] is System.DBNull))
                            {
                                // A stringValue can sit beside numberValue on the same record;
                                // either one alone keeps the row.
                                eSDRecordAttributeValue.stringValue = odbcDataReader[dataExport.getDataMappingFieldAlias("stringValue")].ToString().Trim();
                                flag = true;
                            }
                            if (flag)
                            {
                                // The key fields are read only once the row is known to carry a
                                // value. The earlier checks already proved them mapped and
                                // non-null.
                                eSDRecordAttributeValue.keyAttributeProfileID = odbcDataReader[dataExport.getDataMappingFieldAlias("keyAttributeProfileID")].ToString().Trim();
                                eSDRecordAttributeValue.keyAttributeID = odbcDataReader[dataExport.getDataMappingFieldAlias("keyAttributeID")].ToString().Trim();
                                // Trimming and upper-casing make the grouping ignore case and
                                // padding: " mm-01 " and "MM-01" both file under "MM-01". The
                                // parameterless ToUpper follows the current culture.
                                string text = odbcDataReader[dataExport.getDataMappingFieldAlias("keyMakerModelID")].ToString().Trim().ToUpper();
                                // A whitespace-only ID passes the DBNull test but trims to empty,
                                // so its value is dropped here.
                                if (!string.IsNullOrWhiteSpace(text))
                                {
                                    System.Collections.Generic.List<EcommerceStandardsDocuments.ESDRecordAttributeValue> list2;
                                    // The first value for an ID creates its list, and later values
                                    // append. So two rows for "MM-01" give one key with a two-item
                                    // list.
                                    if (!dictionary.TryGetValue(text, out list2))
                                    {
                                        list2 = new System.Collections.Generic.List<EcommerceStandardsDocuments.ESDRecordAttributeValue>();
                                        dictionary[text] = list2;
                                    }
                                    list2.Add(eSDRecordAttributeValue);
                                }
                            }
                        }
                    }
                    // Reached only after the reader is exhausted. An empty result set still sets
                    // it true and returns an empty dictionary.
                    dataReturned = true;
                    ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Attributes", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (System.Exception ex)
                {
                    // On a read failure dataReturned stays false, but entries added before the
                    // exception remain in the dictionary.
                    ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Attributes", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                }
                odbcConnection.Close();
            }
            catch (System.Exception ex2)
            {
                // On a setup failure nothing was read: the dictionary is empty and dataReturned is
                // false.
                ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Attributes", 3, ex2.Message, DATA_SOURCE_INTERNAL_NAME);
            }
            // The same dictionary instance is returned in every case, never null.
            return dictionary;
        }
    }
}
