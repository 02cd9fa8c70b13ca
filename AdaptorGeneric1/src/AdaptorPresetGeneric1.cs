/*
 * Moves the settings of a Generic1 adaptor between a JSON preset file and the Connector's SQLite
 * database, replacing data hook markers in the text values it copies. loadPresetDataFromAdaptor
 * fills an instance from an existing adaptor's database rows.
 * addPresetHooksFromGenericAdaptorDataSources then passes that instance's data source text fields,
 * with one shared regular expression, to AdaptorPresetDataHook.addDataHooksFromText, which updates
 * dataHooks by reference. loadPresetIntoAdaptor works the other way: it deserializes a preset
 * file, can swap in hooks supplied by the caller, and inside one SQLite transaction updates the
 * adaptor properties, inserts the data sources, and then updates the data mappings and their
 * fields. Each stage runs only if every earlier stage succeeded, and the transaction is committed
 * only when all of them did.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Text.RegularExpressions;
using ConnectorLibrary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AdaptorGeneric1
{
    /// <summary>
    /// A Generic1 preset. It relies on the inherited members dataSources, dataMappings, dataHooks
    /// and adaptorProperties, which the instance methods fill and loadPresetIntoAdaptor reads after
    /// deserialization. The adaptor properties this class writes are the three columns of
    /// adaptor_properties_Generic1.
    /// </summary>
    public class AdaptorPresetGeneric1 : AdaptorPreset
    {
        /// <summary>
        /// An empty parameterless constructor. JsonSerializer can use it to create the instance
        /// when loadPresetIntoAdaptor deserializes a preset file into this type.
        /// </summary>
        public AdaptorPresetGeneric1()
        {

        }

        /// <summary>
        /// Fills this instance from the rows stored for one connector adaptor: its data sources,
        /// its data mappings and its Generic1 properties. The returned status reflects two things:
        /// the data source lookup, and whether the property load succeeded. A failed data mapping
        /// load is not reflected. The method is meant to run before
        /// addPresetHooksFromGenericAdaptorDataSources, which reads the dataSources and
        /// dataMappings it fills.
        /// </summary>
        public WebResult loadPresetDataFromAdaptor(string databaseFile, int connectorAdaptorID)
        {
            // This starting value is replaced on the next call, so the status that is returned
            // comes from getAdaptorDataSources unless the property load below forces an error.
            WebResult webResult = new WebResult(WebResultConstants.RESULT_SUCCESS, "");

            // Filled through the out parameter. It is copied into the instance only when the
            // lookup reports success.
            List<AdaptorDataSource> adaptorDataSources = null;
            // A failed lookup does not stop the method. The mappings and properties are still
            // loaded, and this failure status is what gets returned.
            webResult = AdaptorDataMapping.getAdaptorDataSources(databaseFile, connectorAdaptorID, out adaptorDataSources);
            if (webResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
            {
                // On failure dataSources keeps whatever value it had before, so a caller must
                // check the returned status before it relies on this list.
                this.dataSources = adaptorDataSources;
            }

            // Runs whether or not the data source lookup succeeded. Its outcome is not checked
            // here, so a mapping load failure does not change the returned status.
            setAdaptorDataMappings(databaseFile, connectorAdaptorID);

            // Loads the Generic1 properties straight into the inherited adaptorProperties through
            // the out parameter. Its result is a boolean flag, not a web status, so a failure is
            // turned into RESULT_ERROR on the web result that is already held.
            if (!AdaptorPropertiesGeneric1.getAdaptorProperties(databaseFile, connectorAdaptorID, out this.adaptorProperties).result)
            {
                // Only the status is changed. The message set by the data source lookup stays, so
                // an error caused by the properties carries no message of its own.
                webResult.resultStatus = WebResultConstants.RESULT_ERROR;
            }

            // Success means the data sources loaded and the properties loaded. The outcome of the
            // mapping load is not part of it.
            return webResult;
        }

        /// <summary>
        /// Collects hook markers from every text setting of every data source into dataHooks. It
        /// needs dataSources to be filled already, for example by loadPresetDataFromAdaptor. Only
        /// string fields are scanned. Numeric and boolean settings such as timeouts or the
        /// write-with-transactions flags are never passed in, because the scanning takes text.
        /// </summary>
        public void addPresetHooksFromGenericAdaptorDataSources()
        {
            // The hook pattern is built once and reused for each call below, so every field is
            // matched against the same expression.
            Regex regExpDataHook = AdaptorPresetDataHook.createDataHookRegularExpression();
            // The guard tests dataMappings, but the loop goes over dataSources. When dataMappings
            // is null no hooks are collected, even if data sources are present.
            if (this.dataMappings != null)
            {
                // Each source's label is scanned first. The switch then adds the fields of its
                // concrete type, so a type ID that no case handles still has its label scanned.
                foreach (AdaptorDataSource adaptorDataSource in this.dataSources)
                {
                    // dataHooks goes in by ref, so each call can add to the shared dictionary or
                    // replace it. Later calls see what earlier calls collected.
                    AdaptorPresetDataHook.addDataHooksFromText(adaptorDataSource.dataSourceLabel, ref this.dataHooks, regExpDataHook);

                    // Data source hooks
                    switch (adaptorDataSource.dataSourceTypeID)
                    {
                        // Each case casts to the concrete class that matches the numeric type ID.
                        // If the runtime object does not match its ID, the cast throws
                        // InvalidCastException, which this method does not catch.
                        case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                            // The SQL Server fields scanned are the location, database name, user
                            // name, password and test query. They match the text columns that
                            // loadPresetIntoAdaptor writes to adaptor_data_source_mssql_server.
                            AdaptorDataSourceMSSQLServer mssqlAdaptorDataSource = (AdaptorDataSourceMSSQLServer)(adaptorDataSource);
                            AdaptorPresetDataHook.addDataHooksFromText(mssqlAdaptorDataSource.dataSourceLocation, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(mssqlAdaptorDataSource.dataSourceName, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(mssqlAdaptorDataSource.dataSourceUserName, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(mssqlAdaptorDataSource.dataSourceUserPassword, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(mssqlAdaptorDataSource.connectionTestingSQLQuery, ref this.dataHooks, regExpDataHook);
                            break;

                        // ODBC has no separate location field, so the scan starts with the data
                        // source name. Otherwise it matches the SQL Server case.
                        case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                            AdaptorDataSourceODBC odbcAdaptorDataSource = (AdaptorDataSourceODBC)(adaptorDataSource);
                            AdaptorPresetDataHook.addDataHooksFromText(odbcAdaptorDataSource.dataSourceName, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(odbcAdaptorDataSource.dataSourceUserName, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(odbcAdaptorDataSource.dataSourceUserPassword, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(odbcAdaptorDataSource.connectionTestingSQLQuery, ref this.dataHooks, regExpDataHook);
                            break;

                        // The ESD source is HTTP based, so its hooks come from the protocol,
                        // address, request headers and test URL. connectionTimeoutSeconds is not
                        // text and is left out.
                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                            AdaptorDataSourceESD esdAdaptorDataSource = (AdaptorDataSourceESD)(adaptorDataSource);
                            AdaptorPresetDataHook.addDataHooksFromText(esdAdaptorDataSource.dataSourceHTTPProtocol, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(esdAdaptorDataSource.dataSourceAddress, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(esdAdaptorDataSource.dataSourceRequestHeaders, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(esdAdaptorDataSource.connectionTestingURL, ref this.dataHooks, regExpDataHook);
                            break;

                        // The CSV scan takes the folder path and the four single-purpose separator
                        // settings. A hook can therefore stand in for a delimiter as well as for a
                        // path.
                        case (int)AdaptorDataSource.DataSourceTypes.CSV:
                            AdaptorDataSourceCSV csvAdaptorDataSource = (AdaptorDataSourceCSV)(adaptorDataSource);
                            AdaptorPresetDataHook.addDataHooksFromText(csvAdaptorDataSource.folderLocation, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(csvAdaptorDataSource.dataFieldDelimiter, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(csvAdaptorDataSource.dataRowDelimiter, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(csvAdaptorDataSource.dataFieldEnclosingCharacter, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(csvAdaptorDataSource.dataFieldEscapingCharacter, ref this.dataHooks, regExpDataHook);
                            break;

                        // The JSON web service source has the most text settings: connection
                        // details, the URL query operator strings, the date format, the record
                        // filter flag and the row and field delimiters. Every one of them is
                        // scanned. connectionTimeoutSeconds, recordsPerPageCount and
                        // dataSourceDataType are not passed in.
                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                            AdaptorDataSourceWSJSON jsonAdaptorDataSource = (AdaptorDataSourceWSJSON)(adaptorDataSource);
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataSourceHTTPProtocol, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataSourceAddress, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataSourceRequestHeaders, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.connectionTestingURL, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataSourceURLLikeOperator, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataSourceURLWildcardOperator, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataSourceURLInListOperator, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataSourceURLClosingListOperator, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataSourceURLSeparatorListOperator, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataSourceURLOrderAscendingValue, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataSourceURLOrderDescendingValue, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataSourceURLDateFormat, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataSourceURLGreaterThanOperator, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataSourceURLGreaterThanEqualOperator, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataSourceURLLessThanOperator, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataSourceURLLessThanEqualOperator, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataSourceURLEqualOperator, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataSourceURLAndOperator, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataSourceURLValueEncloser, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataSourceURLValueEscaper, ref this.dataHooks, regExpDataHook);
                            // dataSourceFilterRecordsAfterRetrieval is passed as text here, and
                            // loadPresetIntoAdaptor substitutes it as text too, so a hook may
                            // supply this value.
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataSourceFilterRecordsAfterRetrieval, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataFieldDelimiter, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataRowDelimiter, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataFieldEnclosingCharacter, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataFieldEscapingCharacter, ref this.dataHooks, regExpDataHook);
                            // dataRowFirstIsHeader is likewise handled as text in both methods, so
                            // it can also carry a hook marker.
                            AdaptorPresetDataHook.addDataHooksFromText(jsonAdaptorDataSource.dataRowFirstIsHeader, ref this.dataHooks, regExpDataHook);
                            break;

                        // For the SQLite source only the file path and the test query are text.
                        // The two write flags are not scanned.
                        case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                            AdaptorDataSourceSQLiteDB sqliteDbAdaptorDataSource = (AdaptorDataSourceSQLiteDB)(adaptorDataSource);
                            AdaptorPresetDataHook.addDataHooksFromText(sqliteDbAdaptorDataSource.dataSourceFilePath, ref this.dataHooks, regExpDataHook);
                            AdaptorPresetDataHook.addDataHooksFromText(sqliteDbAdaptorDataSource.connectionTestingSQLQuery, ref this.dataHooks, regExpDataHook);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Applies a preset file to an existing connector adaptor. It reads the preset record,
        /// deserializes the file, reads the file again as raw JSON, and writes everything in one
        /// SQLite transaction. Passing null for dataHooks keeps the hooks stored in the file. Each
        /// stage records any failure in the returned dbResult instead of throwing, and stages after
        /// a failure are skipped. The adaptor must already have its adaptor_properties_Generic1,
        /// adaptor_data_mapping and adaptor_data_mapping_field rows, because those tables are
        /// updated and not inserted into. Only the data source tables receive new rows.
        /// </summary>
        public static dbResult loadPresetIntoAdaptor(string databaseFile, int adaptorPresetID, int adaptorTypeID, int connectorAdaptorID, Dictionary<string, AdaptorPresetDataHook> dataHooks, string appDeploymentDataDirectory)
        {
            // Maps each data source ID written in the preset to the row ID that SQLite assigns
            // when that source is inserted. The mapping and field stages use this both as a filter
            // and as a translation table.
            Dictionary<int, int> addedDataSources = new Dictionary<int, int>();
            // The single result object that every stage updates. Later stages run only while its
            // result flag is still true.
            dbResult dbResult = new dbResult();

            AdaptorPreset adaptorPreset = null;
            // One compiled hook pattern is shared by every substitution in this method.
            Regex regExpDataHook = AdaptorPresetDataHook.createDataHookRegularExpression();
            // Looks up the preset record for this preset and adaptor type ID to get the file path.
            // If the lookup fails, the flag is false and nothing else is attempted, so the method
            // returns that failure unchanged.
            dbResult = AdaptorPreset.getAdaptorPreset(databaseFile, adaptorPresetID, adaptorTypeID, appDeploymentDataDirectory, out adaptorPreset);

            // Stays null when the lookup fails. Every later use is guarded by the result flag, so
            // it is only read after deserialization has succeeded.
            AdaptorPresetGeneric1 adaptorPresetFull = null;

            // load JSON data

            if (dbResult.result)
            {
                // Opening the file is outside the try block. If the file is missing or cannot be
                // read, the exception propagates to the caller instead of being reported in
                // dbResult.
                using (StreamReader sr = File.OpenText(adaptorPreset.filePath))
                {
                    try
                    {
                        // Deserializes the whole file into this class, which gives typed access to
                        // properties, data sources, mappings and hooks.
                        JsonSerializer jsonSerializer = new JsonSerializer();
                        adaptorPresetFull = (AdaptorPresetGeneric1)jsonSerializer.Deserialize(sr, typeof(AdaptorPresetGeneric1));
                    }
                    catch (Exception exc)
                    {
                        // Parse errors and cast errors are reported through the result, and the
                        // later guarded stages are skipped.
                        dbResult.result = false;
                        dbResult.message = "Unable to read data from the adaptor preset file.\n\nError: " + exc.Message;
                    }
                }
            }

            // if the presetDataHooks have been set, use them instead of loaded data hooks

            if (dbResult.result && dataHooks != null)
            {
                // Replaces the hooks loaded from the file completely; the two sets are not merged.
                // A key present only in the file is lost when the caller's dictionary lacks it.
                adaptorPresetFull.dataHooks = dataHooks;
            }

            // load the upper-level JToken objects so that they can be accessed individually

            JToken jTokenMain = null;
            if (dbResult.result)
            {
                // The file is read a second time as a JToken tree. Each data source's fields are
                // then read from the raw JSON at its array index and converted to the concrete
                // class for its type, instead of being taken from the element in the typed list.
                WebResultHTTPResponse webResult = AdaptorPreset.getAdaptorPresetJSONFromFile(adaptorPreset.filePath, out jTokenMain);
                if (webResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                {
                    // The status is turned into dbResult, and the HTTP-style message is copied as
                    // it is.
                    dbResult.result = false;
                    dbResult.message = webResult.message;
                }
            }
            
            // At this point we should have objects read from the file

            if (dbResult.result)
            {
                // This outer try only reports connection failures, such as failing to open the
                // database or to begin the transaction. Failures after that are handled by the
                // inner catch.
                try
                {
                    // The connection string is just the database file path. All four write stages
                    // below share this one connection and its transaction.
                    SQLiteConnection sqliteCon = new SQLiteConnection("Data Source=" + databaseFile);
                    sqliteCon.Open();
                    // Everything written below is kept only if every stage succeeds. If any stage
                    // fails, all of it is rolled back together.
                    SQLiteTransaction sqliteTransaction = sqliteCon.BeginTransaction();

                    try
                    {
                        // One command object is reused for every statement. Because of that, each
                        // stage replaces CommandText and clears Parameters before it binds new
                        // values.
                        SQLiteCommand sqliteCmd = new SQLiteCommand(sqliteCon);

                        // Write the adaptor properties to the database

                        try
                        {
                            // Copy adaptor properties

                            string productImageDirectory = "";
                            // If the key is missing, TryGetValue sets the out variable to null and
                            // replaces the empty string it started with. A null then goes through
                            // hook substitution and into the column.
                            adaptorPresetFull.adaptorProperties.TryGetValue("ProductImageDirectory", out productImageDirectory);

                            string productAttachmentDirectory = "";
                            adaptorPresetFull.adaptorProperties.TryGetValue("ProductAttachmentDirectory", out productAttachmentDirectory);

                            string supplierAccountEnquiryPOSetTextLinesInInstructions = "";
                            adaptorPresetFull.adaptorProperties.TryGetValue("SupplierAccountEnquiryPOSetTextLinesInInstructions", out supplierAccountEnquiryPOSetTextLinesInInstructions);
                            
                            // The ? placeholders are positional. The parameter names given below
                            // ("@param1" and so on) are ignored in binding, so the order of the
                            // AddWithValue calls must match the order of the columns.
                            sqliteCmd.CommandText = "UPDATE adaptor_properties_Generic1 SET ProductImageDirectory=?, ProductAttachmentDirectory=?, SupplierAccountEnquiryPOSetTextLinesInInstructions=? WHERE ConnectorAdaptor_id = ?";
                            // The statement is prepared before its parameters are added.
                            // Parameters are bound when the command runs, so adding them after
                            // Prepare still works.
                            sqliteCmd.Prepare();

                            // Each property value has its hook markers replaced by the
                            // dictionary's values before it is stored, so the database receives
                            // the resolved text.
                            sqliteCmd.Parameters.AddWithValue("@param1", AdaptorPresetDataHook.susbstituteDataHookInText(productImageDirectory, adaptorPresetFull.dataHooks, regExpDataHook));
                            sqliteCmd.Parameters.AddWithValue("@param2", AdaptorPresetDataHook.susbstituteDataHookInText(productAttachmentDirectory, adaptorPresetFull.dataHooks, regExpDataHook));
                            sqliteCmd.Parameters.AddWithValue("@param3", AdaptorPresetDataHook.susbstituteDataHookInText(supplierAccountEnquiryPOSetTextLinesInInstructions, adaptorPresetFull.dataHooks, regExpDataHook));
                            sqliteCmd.Parameters.AddWithValue("@param4", connectorAdaptorID);

                            // The update must touch exactly one row. A count of zero means the
                            // adaptor has no Generic1 properties row, and that counts as a
                            // failure.
                            int numRows = sqliteCmd.ExecuteNonQuery();
                            if (numRows != 1)
                            {
                                // The flag is set to false, so the later guarded stages are
                                // skipped and the transaction is rolled back further down.
                                dbResult.message = "Unable to update the adaptor's properties from the preset to the Connector's database. Error: Failed to update properties for the adaptor.";
                                dbResult.result = false;
                            }
                        }

                        catch (Exception exc)
                        {
                            // Exceptions from this stage are caught and turned into a failed
                            // result. Control then goes on to the guard of the next stage and does
                            // not leave the method.
                            dbResult.message = "Unable to update the adaptor's properties from the preset to the Connector's database. Error: " + exc.Message;
                            dbResult.result = false;
                        }

                        // Copy the data sources

                        try
                        {
                            // Skipped if the properties update failed, and the same holds for the
                            // mapping and field stages below.
                            if (dbResult.result)
                            {
                                // Starts at -1 and is incremented for every data source, so it
                                // always matches the element's position in the JSON array.
                                int tokenIndex = -1;
                                // The loop is over the typed list, but fields are read from the
                                // JSON array through tokenIndex. This relies on the list and the
                                // JSON array having the same order and the same length.
                                foreach (AdaptorDataSource dataSource in adaptorPresetFull.dataSources)
                                {
                                    // The index is incremented before the type check, so a skipped
                                    // type still takes up its array position, and later sources
                                    // still find their own tokens.
                                    tokenIndex++;

                                    // This first switch only acts as a filter on the type. The
                                    // second switch below does the inserting for each type.
                                    switch (dataSource.dataSourceTypeID)
                                    {
                                        case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                                        case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                                        case (int)AdaptorDataSource.DataSourceTypes.CSV:
                                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                                        case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                                            break;

                                        default:
                                            // Unrecognised data source types are skipped entirely.
                                            // They get no row and no entry in
                                            // addedDataSources, and mappings that point at them
                                            // are skipped later.
                                            continue;
                                    }

                                    // Inserts the shared parent row first. Its new ID is the
                                    // foreign key for the row specific to the type.
                                    sqliteCmd.CommandText = "INSERT INTO adaptor_data_source (DataSourceName, DataSourceType_id, ConnectorAdaptor_id) VALUES (?, ?, ?)";
                                    sqliteCmd.Prepare();
                                    // Clear runs after Prepare and before binding. It removes
                                    // values left over from the properties update or from the
                                    // previous loop pass, which would otherwise shift the
                                    // positional bindings.
                                    sqliteCmd.Parameters.Clear();

                                    // The label becomes DataSourceName, with any hook markers
                                    // resolved first.
                                    sqliteCmd.Parameters.AddWithValue("@param1", AdaptorPresetDataHook.susbstituteDataHookInText(dataSource.dataSourceLabel, adaptorPresetFull.dataHooks, regExpDataHook));
                                    sqliteCmd.Parameters.AddWithValue("@param2", dataSource.dataSourceTypeID);
                                    sqliteCmd.Parameters.AddWithValue("@param3", connectorAdaptorID);

                                    // Exactly one inserted row is expected. Any other count goes
                                    // to the else branch and fails the stage.
                                    int numRows = sqliteCmd.ExecuteNonQuery();
                                    if (numRows == 1)
                                    {
                                        // last_insert_rowid() reads the ID from this same
                                        // connection, so it has to run immediately after the
                                        // parent insert, before any other insert.
                                        sqliteCmd.CommandText = "SELECT last_insert_rowid()";
                                        // For example: a preset source with ID 3 may become row 17
                                        // here, and mappings in the preset that point at 3 are
                                        // later written with 17.
                                        int dataSourceID = Convert.ToInt32(sqliteCmd.ExecuteScalar());
                                        sqliteCmd.Parameters.Clear();

                                        // Insert the data source depending on its type

                                        numRows = 0;

                                        // Uses indexer assignment. If two preset sources share an
                                        // ID, the later one replaces the earlier entry, and
                                        // mappings for that ID point at the last inserted row.
                                        addedDataSources[dataSource.adaptorDataSourceID] = dataSourceID;

                                        // For tokenIndex 2 this builds "dataSources[2]", the third
                                        // element of the root dataSources array.
                                        string dataSourceTokenPath = "dataSources[" + tokenIndex + "]";

                                        switch (dataSource.dataSourceTypeID)
                                        {
                                            case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                                                // Json.NET's SelectToken returns null when the path
                                                // does not match. The ToObject call on that null
                                                // throws, and the catch of this stage turns that
                                                // into a failed result.
                                                AdaptorDataSourceMSSQLServer mssqlDataSource = jTokenMain.SelectToken(dataSourceTokenPath).ToObject<AdaptorDataSourceMSSQLServer>();
                                                // Eight positional placeholders. The first is the
                                                // new parent ID and the other seven follow the field
                                                // order of the object.
                                                sqliteCmd.CommandText = "INSERT INTO adaptor_data_source_mssql_server (AdaptorDataSource_id, DataSourceLocation, DataSourceName, DataSourceUserName, DataSourceUserPassword, ConnectionTestingSQLQuery, WriteDataWithTransactions, WriteDataWithPreparedStatements) VALUES(?,?,?,?,?,?,?,?)";
                                                sqliteCmd.Prepare();
                                                sqliteCmd.Parameters.AddWithValue("@param1", dataSourceID);
                                                sqliteCmd.Parameters.AddWithValue("@param2", AdaptorPresetDataHook.susbstituteDataHookInText(mssqlDataSource.dataSourceLocation, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param3", AdaptorPresetDataHook.susbstituteDataHookInText(mssqlDataSource.dataSourceName, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param4", AdaptorPresetDataHook.susbstituteDataHookInText(mssqlDataSource.dataSourceUserName, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param5", AdaptorPresetDataHook.susbstituteDataHookInText(mssqlDataSource.dataSourceUserPassword, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param6", AdaptorPresetDataHook.susbstituteDataHookInText(mssqlDataSource.connectionTestingSQLQuery, adaptorPresetFull.dataHooks, regExpDataHook));
                                                // The two write flags are passed as they are,
                                                // without hook substitution, since they are not
                                                // text.
                                                sqliteCmd.Parameters.AddWithValue("@param7", mssqlDataSource.writeDataWithTransactions);
                                                sqliteCmd.Parameters.AddWithValue("@param8", mssqlDataSource.writeDataWithPreparedStatements);
                                                numRows = sqliteCmd.ExecuteNonQuery();
                                                break;

                                            case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                                                // The ODBC insert has seven columns: the ones for
                                                // SQL Server minus the location.
                                                AdaptorDataSourceODBC odbcDataSource = jTokenMain.SelectToken(dataSourceTokenPath).ToObject<AdaptorDataSourceODBC>();
                                                sqliteCmd.CommandText = "INSERT INTO adaptor_data_source_odbc (AdaptorDataSource_id, DataSourceName, DataSourceUserName, DataSourceUserPassword, ConnectionTestingSQLQuery, WriteDataWithTransactions, WriteDataWithPreparedStatements) VALUES(?,?,?,?,?,?,?)";
                                                sqliteCmd.Prepare();
                                                sqliteCmd.Parameters.AddWithValue("@param1", dataSourceID);
                                                sqliteCmd.Parameters.AddWithValue("@param2", AdaptorPresetDataHook.susbstituteDataHookInText(odbcDataSource.dataSourceName, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param3", AdaptorPresetDataHook.susbstituteDataHookInText(odbcDataSource.dataSourceUserName, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param4", AdaptorPresetDataHook.susbstituteDataHookInText(odbcDataSource.dataSourceUserPassword, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param5", AdaptorPresetDataHook.susbstituteDataHookInText(odbcDataSource.connectionTestingSQLQuery, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param6", odbcDataSource.writeDataWithTransactions);
                                                sqliteCmd.Parameters.AddWithValue("@param7", odbcDataSource.writeDataWithPreparedStatements);
                                                numRows = sqliteCmd.ExecuteNonQuery();
                                                break;

                                            case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                                                // The ESD insert stores five text columns with
                                                // substitution, plus the numeric connection timeout
                                                // as it is.
                                                AdaptorDataSourceESD esdDataSource = jTokenMain.SelectToken(dataSourceTokenPath).ToObject<AdaptorDataSourceESD>();
                                                sqliteCmd.CommandText = "INSERT INTO adaptor_data_source_http_esd (AdaptorDataSource_id, DataSourceHTTPProtocol, DataSourceAddress, DataSourceRequestHeaders, ConnectionTestingURL, ConnectionTimeoutSeconds) VALUES(?,?,?,?,?,?)";
                                                sqliteCmd.Prepare();
                                                sqliteCmd.Parameters.AddWithValue("@param1", dataSourceID);
                                                sqliteCmd.Parameters.AddWithValue("@param2", AdaptorPresetDataHook.susbstituteDataHookInText(esdDataSource.dataSourceHTTPProtocol, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param3", AdaptorPresetDataHook.susbstituteDataHookInText(esdDataSource.dataSourceAddress, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param4", AdaptorPresetDataHook.susbstituteDataHookInText(esdDataSource.dataSourceRequestHeaders, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param5", AdaptorPresetDataHook.susbstituteDataHookInText(esdDataSource.connectionTestingURL, adaptorPresetFull.dataHooks, regExpDataHook));
                                                // The timeout is numeric and is bound directly, so a
                                                // hook cannot supply it.
                                                sqliteCmd.Parameters.AddWithValue("@param6", esdDataSource.connectionTimeoutSeconds);
                                                numRows = sqliteCmd.ExecuteNonQuery();
                                                break;

                                            case (int)AdaptorDataSource.DataSourceTypes.CSV:
                                                // The CSV insert stores the folder and the four
                                                // separator settings, all with hook substitution.
                                                AdaptorDataSourceCSV csvDataSource = jTokenMain.SelectToken(dataSourceTokenPath).ToObject<AdaptorDataSourceCSV>();
                                                sqliteCmd.CommandText = "INSERT INTO adaptor_data_source_csv (AdaptorDataSource_id, FolderLocation, DataFieldDelimiter, DataRowDelimiter, DataFieldEnclosingCharacter, DataFieldEscapingCharacter) VALUES(?,?,?,?,?,?)";
                                                sqliteCmd.Prepare();
                                                sqliteCmd.Parameters.AddWithValue("@param1", dataSourceID);
                                                sqliteCmd.Parameters.AddWithValue("@param2", AdaptorPresetDataHook.susbstituteDataHookInText(csvDataSource.folderLocation, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param3", AdaptorPresetDataHook.susbstituteDataHookInText(csvDataSource.dataFieldDelimiter, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param4", AdaptorPresetDataHook.susbstituteDataHookInText(csvDataSource.dataRowDelimiter, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param5", AdaptorPresetDataHook.susbstituteDataHookInText(csvDataSource.dataFieldEnclosingCharacter, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param6", AdaptorPresetDataHook.susbstituteDataHookInText(csvDataSource.dataFieldEscapingCharacter, adaptorPresetFull.dataHooks, regExpDataHook));
                                                numRows = sqliteCmd.ExecuteNonQuery();
                                                break;

                                            case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                                                // The JSON web service insert has 30 columns, so the
                                                // 30 placeholders and the 30 AddWithValue calls must
                                                // stay in step. Columns 6 to 8 are numeric or type
                                                // values bound as they are; the others are text with
                                                // substitution.
                                                AdaptorDataSourceWSJSON jsonDataSource = jTokenMain.SelectToken(dataSourceTokenPath).ToObject<AdaptorDataSourceWSJSON>();
                                                sqliteCmd.CommandText = "INSERT INTO adaptor_data_source_http_json (AdaptorDataSource_id, DataSourceHTTPProtocol, DataSourceAddress, DataSourceRequestHeaders, ConnectionTestingURL, ConnectionTimeoutSeconds, RecordsPerPageCount, DataSourceDataType, DataSourceURLLikeOperator, DataSourceURLWildcardOperator, DataSourceURLInListOperator, DataSourceURLClosingListOperator, DataSourceURLSeparatorListOperator, DataSourceURLOrderAscendingValue, DataSourceURLOrderDescendingValue, DataSourceURLDateFormat, DataSourceURLGreaterThanOperator, DataSourceURLGreaterThanEqualOperator, DataSourceURLLessThanOperator, DataSourceURLLessThanEqualOperator, DataSourceURLEqualOperator, DataSourceURLAndOperator, DataSourceURLValueEncloser, DataSourceURLValueEscaper, DataSourceFilterRecordsAfterRetrieval, DataFieldDelimiter, DataRowDelimiter, DataFieldEnclosingCharacter, DataFieldEscapingCharacter, DataRowFirstIsHeader) VALUES(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";
                                                sqliteCmd.Prepare();
                                                sqliteCmd.Parameters.AddWithValue("@param1", dataSourceID);
                                                sqliteCmd.Parameters.AddWithValue("@param2", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataSourceHTTPProtocol, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param3", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataSourceAddress, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param4", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataSourceRequestHeaders, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param5", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.connectionTestingURL, adaptorPresetFull.dataHooks, regExpDataHook));
                                                // The timeout, recordsPerPageCount and
                                                // dataSourceDataType are bound without substitution,
                                                // which matches their absence from the hook scan in
                                                // addPresetHooksFromGenericAdaptorDataSources.
                                                sqliteCmd.Parameters.AddWithValue("@param6", jsonDataSource.connectionTimeoutSeconds);
                                                sqliteCmd.Parameters.AddWithValue("@param7", jsonDataSource.recordsPerPageCount);
                                                sqliteCmd.Parameters.AddWithValue("@param8", jsonDataSource.dataSourceDataType);
                                                sqliteCmd.Parameters.AddWithValue("@param9", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataSourceURLLikeOperator, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param10", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataSourceURLWildcardOperator, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param11", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataSourceURLInListOperator, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param12", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataSourceURLClosingListOperator, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param13", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataSourceURLSeparatorListOperator, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param14", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataSourceURLOrderAscendingValue, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param15", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataSourceURLOrderDescendingValue, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param16", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataSourceURLDateFormat, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param17", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataSourceURLGreaterThanOperator, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param18", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataSourceURLGreaterThanEqualOperator, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param19", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataSourceURLLessThanOperator, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param20", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataSourceURLLessThanEqualOperator, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param21", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataSourceURLEqualOperator, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param22", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataSourceURLAndOperator, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param23", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataSourceURLValueEncloser, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param24", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataSourceURLValueEscaper, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param25", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataSourceFilterRecordsAfterRetrieval, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param26", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataFieldDelimiter, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param27", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataRowDelimiter, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param28", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataFieldEnclosingCharacter, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param29", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataFieldEscapingCharacter, adaptorPresetFull.dataHooks, regExpDataHook));
                                                // The last column: this value is substituted as
                                                // text, like the other settings that are strings.
                                                sqliteCmd.Parameters.AddWithValue("@param30", AdaptorPresetDataHook.susbstituteDataHookInText(jsonDataSource.dataRowFirstIsHeader, adaptorPresetFull.dataHooks, regExpDataHook));
                                                numRows = sqliteCmd.ExecuteNonQuery();
                                                break;

                                            case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                                                // The SQLite source insert stores the file path and
                                                // the test query with substitution, and the two
                                                // write flags as they are.
                                                AdaptorDataSourceSQLiteDB sqliteDbDataSource = jTokenMain.SelectToken(dataSourceTokenPath).ToObject<AdaptorDataSourceSQLiteDB>();
                                                sqliteCmd.CommandText = "INSERT INTO adaptor_data_source_sqlite_db (AdaptorDataSource_id, DataSourceFilePath, ConnectionTestingSQLQuery, WriteDataWithTransactions, WriteDataWithPreparedStatements) VALUES(?,?,?,?,?)";
                                                sqliteCmd.Prepare();
                                                sqliteCmd.Parameters.AddWithValue("@param1", dataSourceID);
                                                sqliteCmd.Parameters.AddWithValue("@param2", AdaptorPresetDataHook.susbstituteDataHookInText(sqliteDbDataSource.dataSourceFilePath, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param3", AdaptorPresetDataHook.susbstituteDataHookInText(sqliteDbDataSource.connectionTestingSQLQuery, adaptorPresetFull.dataHooks, regExpDataHook));
                                                sqliteCmd.Parameters.AddWithValue("@param4", sqliteDbDataSource.writeDataWithTransactions);
                                                sqliteCmd.Parameters.AddWithValue("@param5", sqliteDbDataSource.writeDataWithPreparedStatements);
                                                numRows = sqliteCmd.ExecuteNonQuery();
                                                break;
                                        }

                                        // numRows was reset to 0 before the switch. A type that
                                        // matched no case here would leave it at 0 and fail, but
                                        // the filter switch above lets through only the six types
                                        // handled.
                                        if (numRows == 1)
                                        {
                                            sqliteCmd.CommandText = "SELECT last_insert_rowid()";
                                            // Reads the row ID of the row specific to the type;
                                            // nothing later in this method uses it.
                                            int newDataSourceTypeID = Convert.ToInt32(sqliteCmd.ExecuteScalar());
                                        }
                                        else
                                        {
                                            // The flag becomes false, but the foreach goes on with
                                            // the remaining sources. Their inserts still run
                                            // inside the transaction, which is then rolled back.
                                            dbResult.message = "Unable to add a data source from the adaptor's preset to the Connector's database. Error: Data source failed to be added to the connector database.";
                                            dbResult.result = false;
                                        }
                                    }
                                    else
                                    {
                                        // This is reached when the parent insert does not report
                                        // exactly one row. As above, the loop still goes on to the
                                        // next source.
                                        dbResult.message = "Unable to add a data source from the adaptor's preset to the Connector's database. Error: Data source failed to be added to the connector database.";
                                        dbResult.result = false;
                                    }
                                }
                            }
                        }

                        catch (Exception exc)
                        {
                            // Covers exceptions from any insert, from last_insert_rowid, from
                            // SelectToken or from ToObject. The remaining sources are abandoned at
                            // the first exception.
                            dbResult.message = "Unable to add a data source from the adaptor's preset to the Connector's database. Error: " + exc.Message;
                            dbResult.result = false;
                        }

                        // Copy the data mapping

                        try
                        {
                            if (dbResult.result)
                            {
                                // One statement, prepared once before the loop, serves every
                                // mapping. The rows are found by adaptor and mapping template, so
                                // the template rows must already exist for this adaptor.
                                sqliteCmd.CommandText = "UPDATE adaptor_data_mapping SET SourceTable=?, SourceTableJoins=?, SourceCondition=?, SourceFileLocation=?, SourceURILocation=?, SourceContent=?, sourceHeaders=?, SourceMethod=?, SourceResult=?, SourceResponseStorageLocation=?, IntervalTable=?, IntervalField=?, AdaptorDataSource_id=? WHERE ConnectorAdaptor_id = ? AND AdaptorDataMappingTemplate_id = ?";
                                sqliteCmd.Prepare();
                                
                                // Mappings are processed in list order. Each one only updates an
                                // existing row; none is inserted.
                                foreach (AdaptorDataMapping dataMapping in adaptorPresetFull.dataMappings)
                                {
                                    // Only mappings whose data source was inserted in the previous
                                    // stage are applied. A mapping whose source was skipped, or
                                    // that names an ID absent from the preset, is left unchanged
                                    // without any error.
                                    if (addedDataSources.ContainsKey(dataMapping.adaptorDataSourceID))
                                    {
                                        // Clears the previous mapping's fifteen values, so each
                                        // execution binds a fresh positional set.
                                        sqliteCmd.Parameters.Clear();
                                        sqliteCmd.Parameters.AddWithValue("@param1", AdaptorPresetDataHook.susbstituteDataHookInText(dataMapping.sourceTable, adaptorPresetFull.dataHooks, regExpDataHook));
                                        sqliteCmd.Parameters.AddWithValue("@param2", AdaptorPresetDataHook.susbstituteDataHookInText(dataMapping.sourceTableJoins, adaptorPresetFull.dataHooks, regExpDataHook));
                                        sqliteCmd.Parameters.AddWithValue("@param3", AdaptorPresetDataHook.susbstituteDataHookInText(dataMapping.sourceCondition, adaptorPresetFull.dataHooks, regExpDataHook));
                                        sqliteCmd.Parameters.AddWithValue("@param4", AdaptorPresetDataHook.susbstituteDataHookInText(dataMapping.sourceFileLocation, adaptorPresetFull.dataHooks, regExpDataHook));
                                        sqliteCmd.Parameters.AddWithValue("@param5", AdaptorPresetDataHook.susbstituteDataHookInText(dataMapping.sourceURILocation, adaptorPresetFull.dataHooks, regExpDataHook));
                                        sqliteCmd.Parameters.AddWithValue("@param6", AdaptorPresetDataHook.susbstituteDataHookInText(dataMapping.sourceContent, adaptorPresetFull.dataHooks, regExpDataHook));
                                        sqliteCmd.Parameters.AddWithValue("@param7", AdaptorPresetDataHook.susbstituteDataHookInText(dataMapping.sourceHeaders, adaptorPresetFull.dataHooks, regExpDataHook));
                                        sqliteCmd.Parameters.AddWithValue("@param8", AdaptorPresetDataHook.susbstituteDataHookInText(dataMapping.sourceMethod, adaptorPresetFull.dataHooks, regExpDataHook));
                                        sqliteCmd.Parameters.AddWithValue("@param9", AdaptorPresetDataHook.susbstituteDataHookInText(dataMapping.sourceResult, adaptorPresetFull.dataHooks, regExpDataHook));
                                        sqliteCmd.Parameters.AddWithValue("@param10", AdaptorPresetDataHook.susbstituteDataHookInText(dataMapping.sourceResponseStorageLocation, adaptorPresetFull.dataHooks, regExpDataHook));
                                        sqliteCmd.Parameters.AddWithValue("@param11", AdaptorPresetDataHook.susbstituteDataHookInText(dataMapping.intervalTable, adaptorPresetFull.dataHooks, regExpDataHook));
                                        sqliteCmd.Parameters.AddWithValue("@param12", AdaptorPresetDataHook.susbstituteDataHookInText(dataMapping.intervalField, adaptorPresetFull.dataHooks, regExpDataHook));
                                        // Translates the preset source ID into the row ID created
                                        // for it. For example, 3 becomes 17, so the mapping points
                                        // at the data source that was just inserted.
                                        sqliteCmd.Parameters.AddWithValue("@param13", addedDataSources[dataMapping.adaptorDataSourceID]);
                                        sqliteCmd.Parameters.AddWithValue("@param14", connectorAdaptorID);
                                        sqliteCmd.Parameters.AddWithValue("@param15", dataMapping.adaptorDataMappingTemplateID);

                                        // The count of affected rows is ignored here. A template
                                        // with no row for this adaptor updates nothing and does
                                        // not fail the stage.
                                        sqliteCmd.ExecuteNonQuery();
                                    }
                                }
                            }
                        }

                        catch (Exception exc)
                        {
                            dbResult.message = "Unable to update data exports and data imports from the adaptor's preset to the Connector's database. Error: " + exc.Message;
                            dbResult.result = false;
                        }

                        // Copy the data mapping fields

                        try
                        {
                            if (dbResult.result)
                            {
                                // A field row is matched by its ID when the ID passed in is not
                                // null, or by destination field name when the name is not empty.
                                // In SQL a comparison with NULL is never true, so a field with a
                                // null ID can only match by name. Either way the match is limited
                                // to mapping rows of the given template and adaptor.
                                sqliteCmd.CommandText = "UPDATE adaptor_data_mapping_field SET SetCustomSourceField=?, CustomSourceField=?, IsActive=?, DestinationFieldDataType=?, DestinationFieldSize=? WHERE ((DataMappingField_id = ? AND ? IS NOT NULL) OR (DestinationField = ? AND ? != '')) AND adaptor_data_mapping_field.AdaptorDataMapping_id IN (SELECT AdaptorDataMapping_id FROM adaptor_data_mapping WHERE AdaptorDataMappingTemplate_id = ? AND ConnectorAdaptor_id = ?)";
                                sqliteCmd.Prepare();

                                // The same filter as the mapping stage: fields are written only
                                // for mappings whose data source was inserted.
                                foreach (AdaptorDataMapping dataMapping in adaptorPresetFull.dataMappings)
                                {
                                    if (addedDataSources.ContainsKey(dataMapping.adaptorDataSourceID))
                                    {
                                        // Each field gets its own execution of the prepared
                                        // update, with the template and adaptor IDs repeated as
                                        // the last two parameters.
                                        foreach (AdaptorDataMappingField dataMappingField in dataMapping.dataMappingFields)
                                        {
                                            sqliteCmd.Parameters.Clear();
                                            // Only the custom source field text goes through hook
                                            // substitution. The flags and the data type and size
                                            // of the destination field are stored as they are.
                                            sqliteCmd.Parameters.AddWithValue("@param1", dataMappingField.setCustomSourceField);
                                            sqliteCmd.Parameters.AddWithValue("@param2", AdaptorPresetDataHook.susbstituteDataHookInText(dataMappingField.customSourceField, adaptorPresetFull.dataHooks, regExpDataHook));
                                            sqliteCmd.Parameters.AddWithValue("@param3", dataMappingField.isActive);
                                            sqliteCmd.Parameters.AddWithValue("@param4", dataMappingField.destinationFieldDataType);
                                            sqliteCmd.Parameters.AddWithValue("@param5", dataMappingField.destinationFieldSize);
                                            // The ID is bound twice, and so is the destination
                                            // field below, because each ? is a separate positional
                                            // slot: one is used for the comparison and one for the
                                            // null or empty test.
                                            sqliteCmd.Parameters.AddWithValue("@param6", dataMappingField.dataMappingFieldID);
                                            sqliteCmd.Parameters.AddWithValue("@param7", dataMappingField.dataMappingFieldID);
                                            sqliteCmd.Parameters.AddWithValue("@param8", dataMappingField.destinationField);
                                            sqliteCmd.Parameters.AddWithValue("@param9", dataMappingField.destinationField);
                                            sqliteCmd.Parameters.AddWithValue("@param10", dataMapping.adaptorDataMappingTemplateID);
                                            sqliteCmd.Parameters.AddWithValue("@param11", connectorAdaptorID);
                                            // An update that matches no field row leaves the count
                                            // at zero, and the stage still succeeds.
                                            int numRows = sqliteCmd.ExecuteNonQuery();
                                        }
                                    }
                                }
                            }
                        }

                        catch (Exception exc)
                        {
                            // If an exception is thrown partway through the loop, fields already
                            // updated in this stage are undone by the rollback that follows.
                            dbResult.message = "Unable to update data export and data import fields from the adaptor's preset to the Connector's database. Error: " + exc.Message;
                            dbResult.result = false;
                        }

                        // END transaction details

                        if (dbResult.result)
                        {
                            // Commits only when all four stages kept the flag true, so the
                            // properties, data sources, mappings and fields are stored together.
                            sqliteTransaction.Commit();
                        }
                        else
                        {
                            // A stage that failed without throwing lands here, and its message is
                            // kept, while everything written earlier in the transaction is undone.
                            sqliteTransaction.Rollback();
                        }
                    }

                    catch (Exception exc)
                    {
                        // The message is replaced and the result flag is cleared here.
                        sqliteTransaction.Rollback();
                        // Any exception that gets past the catches of the individual stages, such
                        // as one from creating the command or from Commit, replaces the stage
                        // message with this general one.
                        dbResult.message = "Unable to add the preset to the Connector's database. Error: " + exc.Message;
                        dbResult.result = false;
                    }

                    finally
                    {
                        // The connection is closed on every path after it was opened: commit,
                        // rollback or exception.
                        sqliteCon.Close();
                    }
                }

                catch (Exception exc)
                {
                    // Reached when opening the connection or beginning the transaction fails, and
                    // also when Rollback or Close throws.
                    dbResult.message = "Unable to add the preset to the Connector's database due to a connection issue. Error: " + exc.Message;
                    dbResult.result = false;
                }
            }

            // result is true only if every stage succeeded and was committed. Otherwise message
            // holds the error reported last.
            return dbResult;
        }
    }
}
