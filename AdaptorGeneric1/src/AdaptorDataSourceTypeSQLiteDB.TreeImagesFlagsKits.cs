/*
 * Reads category tree images, product flags with their optional flag definitions, and kit
 * components from SQLite data sources into standards documents. Each method opens a connection on
 * the mapped data source's file path and runs the mapping's prebuilt query. It reads columns
 * through getDataMappingFieldAlias, but only for fields present in exportFieldMap, and skips rows
 * whose required keys are null. A result starts as RESULT_ERROR_UNKNOWN. A failure while querying
 * or reading becomes a data source processing error. A failure in the cast, the connection or the
 * open becomes an incorrect configuration error. Records, a "dataFields" config and RESULT_SUCCESS
 * are attached only when reading finished without an exception.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;

namespace AdaptorGeneric1
{
    partial class AdaptorDataSourceTypeSQLiteDB
    {
        /// <summary>
        ///  This method will extract the needed information from the DataSource to fill the image class.
        ///  
        /// </summary>
        /// <param name="adaptor"></param>
        /// <param name="dataExport"></param>
        /// <returns></returns>
        public static ESDocumentImage getCategoryTreeImages(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string categoryImageDirectory)
        {
            // Fallback status and message; every path through the try blocks below replaces the
            // message, and the status is replaced either by an error or by success.
            ESDocumentImage results = new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 5, "", DATA_SOURCE_INTERNAL_NAME));

            List<ESDRecordImage> resultRecords = new List<ESDRecordImage>();
            ESDRecordImage resultRecord = null;
            bool hasData = false;
            // Filled only inside the inner try and attached to the result only when hasData is
            // true.
            Dictionary<string, string> documentConfigs = new Dictionary<string, string>();

            try
            {
                // If the mapping's source is not an AdaptorDataSourceSQLiteDB, the cast throws; if
                // it is null, reading dataSourceFilePath throws. Either way the outer catch
                // reports an incorrect configuration.
                AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
                SQLiteConnection resultsConnection = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
                SQLiteCommand sqlCommand = new SQLiteCommand(dataExport.builtDataQuery, resultsConnection);
                resultsConnection.Open();

                try
                {
                    // An exception from the query or from any row, such as an alias that names no
                    // column in the result set, leaves hasData false, so records already read in
                    // this loop are discarded.
                    SQLiteDataReader resultsDataReader = sqlCommand.ExecuteReader();
                    while (resultsDataReader.Read())
                    {
                        //require a keyCategoryTreeID, keyImageID and filePath
                        if (dataExport.exportFieldMap.ContainsKey("keyCategoryTreeID")
                          && resultsDataReader[dataExport.getDataMappingFieldAlias("keyCategoryTreeID")] != DBNull.Value
                          && dataExport.exportFieldMap.ContainsKey("keyImageID")
                          && resultsDataReader[dataExport.getDataMappingFieldAlias("keyImageID")] != DBNull.Value
                          && dataExport.exportFieldMap.ContainsKey("filePath")
                          && resultsDataReader[dataExport.getDataMappingFieldAlias("filePath")] != DBNull.Value)
                        {
                            // Only rows with all three required keys mapped and non-null reach
                            // here; other rows are skipped without a message. Values are converted
                            // with ToString and trimmed.
                            resultRecord = new ESDRecordImage();
                            resultRecord.keyCategoryTreeID = resultsDataReader[dataExport.getDataMappingFieldAlias("keyCategoryTreeID")].ToString().Trim();
                            resultRecord.keyImageID = resultsDataReader[dataExport.getDataMappingFieldAlias("keyImageID")].ToString().Trim();
                            resultRecord.imageFullFilePath = resultsDataReader[dataExport.getDataMappingFieldAlias("filePath")].ToString().Trim();

                            // Each optional field is copied only when it is mapped and its value
                            // is not null; otherwise it keeps the new record's default.
                            if (dataExport.exportFieldMap.ContainsKey("description") && resultsDataReader[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                            {
                                resultRecord.description = resultsDataReader[dataExport.getDataMappingFieldAlias("description")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("title") && resultsDataReader[dataExport.getDataMappingFieldAlias("title")] != DBNull.Value)
                            {
                                resultRecord.title = resultsDataReader[dataExport.getDataMappingFieldAlias("title")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("imageFileName") && resultsDataReader[dataExport.getDataMappingFieldAlias("imageFileName")] != DBNull.Value)
                            {
                                resultRecord.imageFileName = resultsDataReader[dataExport.getDataMappingFieldAlias("imageFileName")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("imageFileExtension") && resultsDataReader[dataExport.getDataMappingFieldAlias("imageFileExtension")] != DBNull.Value)
                            {
                                resultRecord.imageFileExtension = resultsDataReader[dataExport.getDataMappingFieldAlias("imageFileExtension")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("ordering") && resultsDataReader[dataExport.getDataMappingFieldAlias("ordering")] != DBNull.Value)
                            {
                                try
                                {
                                    // Convert.ToInt32 rounds a REAL value to the nearest even
                                    // integer, so 2.5 becomes 2 and 3.5 becomes 4. Text that
                                    // cannot be parsed is ignored here, and ordering keeps its
                                    // default.
                                    resultRecord.ordering = Convert.ToInt32(resultsDataReader[dataExport.getDataMappingFieldAlias("ordering")]);
                                }
                                catch
                                {
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("isPrimary") && resultsDataReader[dataExport.getDataMappingFieldAlias("isPrimary")] != DBNull.Value)
                            {
                                // The comparison is exact and case-sensitive after trimming, so
                                // "Y" gives "Y" while "y", "Yes" or "1" give "N". An unmapped or
                                // null column leaves isPrimary unset.
                                string isPrimaryValue = resultsDataReader[dataExport.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                                resultRecord.isPrimary = "N";
                                if (isPrimaryValue == "Y")
                                {
                                    resultRecord.isPrimary = "Y";
                                }
                            }

                            //the records' imageFullFilePath can be a relative path if c:/ is not found, or https:// or http://
                            //if the filepath is a relative path, look to the config value for a preposed directory
                            //if it is a full path and does not exist, skip the image
                            //if image file is found, add ESDRecordImage to result.
                            if (categoryImageDirectory != null
                              && !resultRecord.imageFullFilePath.StartsWith("/")
                              && !resultRecord.imageFullFilePath.ToLower().StartsWith("http://".ToLower())
                              && !resultRecord.imageFullFilePath.ToLower().StartsWith("https://".ToLower())
                              && (resultRecord.imageFullFilePath.Length <= 2 || resultRecord.imageFullFilePath.Substring(1, 1) != ":"))
                            {
                                resultRecord.imageFullFilePath = categoryImageDirectory + resultRecord.imageFullFilePath;

                            }

                            if (string.IsNullOrWhiteSpace(resultRecord.imageFileExtension))
                            {
                                // Derived from the path after any prefixing, for example
                                // "dir/shoe.png" gives "png"; a path with no extension gives an
                                // empty string.
                                resultRecord.imageFileExtension = Path.GetExtension(resultRecord.imageFullFilePath).Replace(".", "");
                            }

                            if (string.IsNullOrWhiteSpace(resultRecord.imageFileName))
                            {
                                // Drops only the last extension, so "dir/photo.large.png" gives
                                // "photo.large".
                                resultRecord.imageFileName = Path.GetFileNameWithoutExtension(resultRecord.imageFullFilePath);
                            }

                            // URLs are accepted without any check, while local paths must exist at
                            // export time. The order matters: the prefix is applied first, so
                            // File.Exists checks the combined path.
                            if ((resultRecord.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) || resultRecord.imageFullFilePath.ToLower().StartsWith("https://".ToLower())) || File.Exists(resultRecord.imageFullFilePath))
                            {
                                resultRecords.Add(resultRecord);
                            }
                            else
                            {
                                // The row is dropped. The built message is not assigned to
                                // results.message, so the final message does not mention the
                                // missing file.
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 7, "Key Image ID: " + resultRecord.keyImageID + " File Path: " + resultRecord.imageFullFilePath, DATA_SOURCE_INTERNAL_NAME);
                            }
                        }//keyCategoryTreeID, keyImageID and filePath are not null
                    }//while

                    //send back the full column list that are represented
                    documentConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap).Replace("filePath", "imageFullFilePath"));

                    // Reached only after every row has been read and the dataFields entry above
                    // has been added. That entry replaces every occurrence of the substring
                    // "filePath" in the column list, not only whole field names.
                    hasData = true; //the RESULT_SUCCESSFUL_WITH_DATA_WARNING may be set later
                    // On success, the message detail is the query text.
                    results.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception error)
                {
                    results.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 4, error.Message, DATA_SOURCE_INTERNAL_NAME);
                    // If a row threw an exception, the records read before it are not returned,
                    // because hasData stays false.
                    results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Runs after either outcome of the inner try. It is not reached if constructing
                // the connection or opening it threw.
                resultsConnection.Close();
            }
            catch (Exception error)
            {
                results.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 3, error.Message, DATA_SOURCE_INTERNAL_NAME);
                // Reached for failures before the inner try, such as the cast, the connection
                // string or Open.
                results.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (hasData)
            {
                // A query that returns no qualifying rows still produces RESULT_SUCCESS, with an
                // empty record array.
                results.dataRecords = resultRecords.ToArray();
                results.configs = documentConfigs;
                results.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return results;
        }

        /// <summary>
        /// This method will extract the needed information from the DataSource to fill the flag class.
        /// </summary>
        /// <param name="adaptor"></param>
        /// <param name="flagProductExport"></param>
        /// <param name="flagExport"></param>
        /// <returns></returns>
        public static ESDocumentFlag getFlaggedProducts(AdaptorGeneric1 adaptor, AdaptorDataMapping flagProductExport, AdaptorDataMapping flagExport)
        {
            // Works in two passes on separate connections. The first pass reads optional flag
            // definitions from flagExport. The second pass reads product-to-flag mappings from
            // flagProductExport. The second pass runs only if the first did not fail.
            ESDocumentFlag results = new ESDocumentFlag(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 5, "", DATA_SOURCE_INTERNAL_NAME));

            List<ESDRecordFlagMapping> resultMatchRecords = new List<ESDRecordFlagMapping>();
            List<ESDRecordFlag> flagRecords = new List<ESDRecordFlag>();

            ESDRecordFlagMapping resultMatchRecord;
            ESDRecordFlag flagRecord;

            bool hasData = false;
            Dictionary<string, string> documentConfigs = new Dictionary<string, string>();

            Dictionary<string, List<string>> customTableInfo = new Dictionary<string, List<string>>();
            Dictionary<string, string[]> culturesKeys = new Dictionary<string, string[]>();
            // Becomes false only when the flag definition query fails. The mapping pass is then
            // skipped, and the data source processing status from that failure is returned.
            bool processMatchRecords = true;

            try
            {
                SQLiteCommand mySqlCommand;
                SQLiteDataReader resultsDataReader;
                AdaptorDataSourceSQLiteDB dataSource;
                SQLiteConnection resultsConnection;

                //Flag dataExport is optional
                if (flagExport.adaptorDataSource != null && flagExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && flagExport.exportFieldMap.ContainsKey("keyFlagID"))
                {
                    // The definition pass runs only when flagExport has a SQLITE3 data source and
                    // maps keyFlagID; otherwise flagRecords stays empty and the mapping pass still
                    // runs. A null flagExport throws here, and the outer catch handles it.
                    dataSource = (AdaptorDataSourceSQLiteDB)flagExport.adaptorDataSource;
                    resultsConnection = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
                    mySqlCommand = new SQLiteCommand(flagExport.builtDataQuery, resultsConnection);
                    resultsConnection.Open();

                    try
                    {
                        resultsDataReader = mySqlCommand.ExecuteReader();
                        while (resultsDataReader.Read())
                        {
                            // keyFlagID was confirmed as mapped by the check above, so only its
                            // value is tested. A row with a null key is skipped.
                            if (resultsDataReader[flagExport.getDataMappingFieldAlias("keyFlagID")] != DBNull.Value)
                            {
                                flagRecord = new ESDRecordFlag();
                                flagRecord.keyFlagID = resultsDataReader[flagExport.getDataMappingFieldAlias("keyFlagID")].ToString().Trim();

                                if (flagExport.exportFieldMap.ContainsKey("flagCode") && resultsDataReader[flagExport.getDataMappingFieldAlias("flagCode")] != DBNull.Value)
                                {
                                    flagRecord.flagCode = resultsDataReader[flagExport.getDataMappingFieldAlias("flagCode")].ToString().Trim();
                                }

                                if (flagExport.exportFieldMap.ContainsKey("flagName") && resultsDataReader[flagExport.getDataMappingFieldAlias("flagName")] != DBNull.Value)
                                {
                                    flagRecord.flagName = resultsDataReader[flagExport.getDataMappingFieldAlias("flagName")].ToString().Trim();
                                }

                                if (flagExport.exportFieldMap.ContainsKey("description") && resultsDataReader[flagExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                                {
                                    flagRecord.description = resultsDataReader[flagExport.getDataMappingFieldAlias("description")].ToString().Trim();
                                }

                                // The other fields are optional, so a definition may carry only
                                // its keyFlagID.
                                flagRecords.Add(flagRecord);
                            }

                        }

                        // Reached only when every row was read. If a row throws, control jumps to
                        // the catch below and this call is skipped.
                        resultsDataReader.Close();
                    }
                    catch (Exception error)
                    {
                        results.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 4, error.Message, DATA_SOURCE_INTERNAL_NAME);
                        results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        // Stops the mapping pass, so definitions already collected are never
                        // returned.
                        processMatchRecords = false;
                    }

                    resultsConnection.Close();
                }

                if (processMatchRecords)
                {
                    //Mapping Exports
                    {
                        // Unlike the definition pass, this cast has no type check. A non-SQLite or
                        // missing source throws, and the outer catch reports an incorrect
                        // configuration. Definitions read earlier are then discarded, because
                        // hasData is still false.
                        dataSource = (AdaptorDataSourceSQLiteDB)flagProductExport.adaptorDataSource;
                        resultsConnection = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
                        mySqlCommand = new SQLiteCommand(flagProductExport.builtDataQuery, resultsConnection);
                        resultsConnection.Open();

                        try
                        {
                            resultsDataReader = mySqlCommand.ExecuteReader();
                            while (resultsDataReader.Read())
                            {
                                //product flags only need a product identifier and a flag identifier
                                if (flagProductExport.exportFieldMap.ContainsKey("keyFlagID") && resultsDataReader[flagProductExport.getDataMappingFieldAlias("keyFlagID")] != DBNull.Value
                                  && flagProductExport.exportFieldMap.ContainsKey("keyProductID") && resultsDataReader[flagProductExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                                {
                                    // A mapping needs only a flag key and a product key; rows
                                    // missing either are skipped silently. No check is made that
                                    // keyFlagID matches a definition read above.
                                    resultMatchRecord = new ESDRecordFlagMapping();

                                    resultMatchRecord.keyFlagID = resultsDataReader[flagProductExport.getDataMappingFieldAlias("keyFlagID")].ToString().Trim();
                                    resultMatchRecord.keyProductID = resultsDataReader[flagProductExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();

                                    resultMatchRecords.Add(resultMatchRecord);
                                }
                            }

                            // The column list describes flagProductExport only; fields from
                            // flagExport are not listed.
                            documentConfigs.Add("dataFields", generateColumnList(flagProductExport.exportFieldMap));
                            hasData = true; //the RESULT_SUCCESSFUL_WITH_DATA_WARNING may be set later
                            // On success, the message carries the mapping query, not the
                            // definition query.
                            results.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 1, flagProductExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                        }
                        catch (Exception error)
                        {
                            results.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 4, error.Message, DATA_SOURCE_INTERNAL_NAME);
                            // A failure here also discards the flag definitions from the first
                            // pass, because hasData stays false.
                            results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        // Closes the mapping connection after either outcome of the inner try. It
                        // is not reached if constructing the connection or opening it threw.
                        resultsConnection.Close();
                    }
                }
            }
            catch (Exception error)
            {
                results.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 3, error.Message, DATA_SOURCE_INTERNAL_NAME);
                // Catches failures from either pass that happen outside the inner try blocks, such
                // as a cast, a null mapping or an Open call.
                results.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (hasData)
            {
                results.dataRecords = resultMatchRecords.ToArray();
                results.configs = documentConfigs;
                results.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // Definitions are attached together with the mappings. The definitions array is
                // empty when the definition pass was skipped.
                results.flagRecords = flagRecords.ToArray();
            }

            return results;
        }

        /// <summary>
        ///  This method will extract the needed information from the DataSource to fill the kit class.
        ///  
        /// </summary>
        /// <param name="adaptor"></param>
        /// <param name="dataExport"></param>
        /// <returns></returns>
        public static ESDocumentKit getKits(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Fallback status and message. Every path through the try blocks replaces the message,
            // and the status is replaced either by an error or by success.
            ESDocumentKit results = new ESDocumentKit(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Kit", 5, "", DATA_SOURCE_INTERNAL_NAME));

            List<ESDRecordKitComponent> resultRecords = new List<ESDRecordKitComponent>();
            ESDRecordKitComponent resultRecord = null;
            bool hasData = false;
            Dictionary<string, string> documentConfigs = new Dictionary<string, string>();

            try
            {
                // A non-SQLite source makes this cast throw, and the outer catch reports an
                // incorrect configuration.
                AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
                SQLiteConnection resultsConnection = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
                SQLiteCommand sqlCommand = new SQLiteCommand(dataExport.builtDataQuery, resultsConnection);
                resultsConnection.Open();

                try
                {
                    // An exception from the query or from any row leaves hasData false, so no
                    // components are returned, even those read before the failure.
                    SQLiteDataReader resultsDataReader = sqlCommand.ExecuteReader();
                    while (resultsDataReader.Read())
                    {
                        //require a keyKitProductID and keyComponentProductID
                        if (dataExport.exportFieldMap.ContainsKey("keyKitProductID")
                          && resultsDataReader[dataExport.getDataMappingFieldAlias("keyKitProductID")] != DBNull.Value
                          && dataExport.exportFieldMap.ContainsKey("keyComponentProductID")
                          && resultsDataReader[dataExport.getDataMappingFieldAlias("keyComponentProductID")] != DBNull.Value)
                        {
                            // Only rows with both product keys mapped and non-null reach here. The
                            // same kit and component pair can appear more than once, because
                            // nothing removes duplicates.
                            resultRecord = new ESDRecordKitComponent();
                            resultRecord.keyKitProductID = resultsDataReader[dataExport.getDataMappingFieldAlias("keyKitProductID")].ToString().Trim();
                            resultRecord.keyComponentProductID = resultsDataReader[dataExport.getDataMappingFieldAlias("keyComponentProductID")].ToString().Trim();

                            if (dataExport.exportFieldMap.ContainsKey("ordering") && resultsDataReader[dataExport.getDataMappingFieldAlias("ordering")] != DBNull.Value)
                            {
                                try
                                {
                                    // A REAL value is rounded to the nearest even integer, so 2.5
                                    // becomes 2.
                                    resultRecord.ordering = Convert.ToInt32(resultsDataReader[dataExport.getDataMappingFieldAlias("ordering")]);
                                }
                                catch (Exception error)
                                {
                                    // Unlike the image method, a failed conversion sets ordering
                                    // to 0 explicitly.
                                    resultRecord.ordering = 0;
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("quantity") && resultsDataReader[dataExport.getDataMappingFieldAlias("quantity")] != DBNull.Value)
                            {
                                try
                                {
                                    // A quantity that cannot be converted becomes 0 instead of
                                    // skipping the row. Component rows are therefore kept even
                                    // with a zero quantity. Fractional amounts are kept.
                                    resultRecord.quantity = Convert.ToDecimal(resultsDataReader[dataExport.getDataMappingFieldAlias("quantity")]);
                                }
                                catch (Exception error)
                                {
                                    // For example, a text value such as "two" ends here with
                                    // quantity 0.
                                    resultRecord.quantity = 0;
                                }
                            }
                            // Added whether or not the optional ordering and quantity columns were
                            // present.
                            resultRecords.Add(resultRecord);
                        }
                    } //while

                    //send back the full column list that are represented
                    documentConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                    // Reached only after all rows and the dataFields entry succeeded.
                    hasData = true; //the RESULT_SUCCESSFUL_WITH_DATA_WARNING may be set later
                    results.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Kit", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception error)
                {
                    results.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Kit", 4, error.Message, DATA_SOURCE_INTERNAL_NAME);
                    // Any partial component list is discarded, because hasData was never set.
                    results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Runs after either outcome of the inner try. It is not reached if constructing
                // the connection or opening it threw.
                resultsConnection.Close();
            }
            catch (Exception error)
            {
                results.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Kit", 3, error.Message, DATA_SOURCE_INTERNAL_NAME);
                // Covers failures before the inner try, such as the cast, the connection string or
                // Open.
                results.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (hasData)
            {
                // No qualifying rows still yields RESULT_SUCCESS, with an empty array.
                results.dataRecords = resultRecords.ToArray();
                results.configs = documentConfigs;
                results.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return results;
        }
    }//AdaptorDataSourceTypeSQLiteDB
}
