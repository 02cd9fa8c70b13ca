/*
 * Reads category images, category tree images, product flags and kit components from ODBC data
 * sources and packs each set into an ESDocument result. Each method opens its own connection from
 * the mapping's data source settings and runs the mapping's pre-built query. A row becomes a
 * record only when the mapping names its key columns and their values are not null; optional
 * columns are copied only when mapped and non-null. A result starts with an unknown-error status
 * and turns successful only after every row was read, when records and a dataFields column list
 * are attached. getFlaggedProducts chains two queries, and the two image methods share identical
 * path handling.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeODBC
    {
        /// <summary>
        /// Builds category image records from dataExport's query. A relative file path is prefixed
        /// with categoryImageDirectory. Rows whose file is neither a web URL nor an existing file
        /// are dropped. The returned document always carries a message and a status; dataRecords
        /// and configs are filled only when the whole read succeeded.
        /// </summary>
        public static ESDocumentImage getCategoryImages(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string categoryImageDirectory)
        {
            // The document starts as an unknown error with no records or configs, so any exit
            // before success is set leaves dataRecords null rather than an empty array.
            ESDocumentImage returnData = new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);

            List<ESDRecordImage> dataImage = new List<ESDRecordImage>();
            ESDRecordImage temp = null;

            // Set only after the reader loop finishes without throwing; it alone decides whether
            // records, configs and the success status are attached at the end.
            bool success = false;
            Dictionary<string, string> dConfigs = new Dictionary<string, string>();

            try
            {
                // If the mapping's data source is not the ODBC type, this cast throws and the
                // outer catch reports an incorrect-configuration status.
                AdaptorDataSourceODBC myConfig = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;
                OdbcConnection sqlConnection = new OdbcConnection(getODBCConnectionString(myConfig.dataSourceName, myConfig.dataSourceUserName, myConfig.dataSourceUserPassword));
                OdbcCommand sqlCommand = new OdbcCommand(dataExport.builtDataQuery, sqlConnection);
                // Connection failures here, such as a bad data source name or credentials, are
                // also caught by the outer handler, not the inner one.
                sqlConnection.Open();
                try
                {
                    // From here on, any query or read error, including a mapped alias that the
                    // result set lacks, lands in the inner catch and fails the whole export.
                    OdbcDataReader sqlReader = sqlCommand.ExecuteReader();
                    while (sqlReader.Read())
                    {
                        // All three of keyCategoryID, keyImageID and filePath must be mapped and
                        // non-null. ContainsKey is checked first, so an unmapped field never
                        // indexes the reader. A row missing any of them is skipped silently.
                        if (dataExport.exportFieldMap.ContainsKey("keyCategoryID") && sqlReader[dataExport.getDataMappingFieldAlias("keyCategoryID")] != DBNull.Value && dataExport.exportFieldMap.ContainsKey("keyImageID") && sqlReader[dataExport.getDataMappingFieldAlias("keyImageID")] != DBNull.Value && dataExport.exportFieldMap.ContainsKey("filePath") && sqlReader[dataExport.getDataMappingFieldAlias("filePath")] != DBNull.Value)
                        {
                            temp = new ESDRecordImage();
                            // Key and path values are converted with ToString and trimmed, so a
                            // numeric ID column becomes its text form, for example 42 becomes
                            // "42".
                            temp.keyCategoryID = sqlReader[dataExport.getDataMappingFieldAlias("keyCategoryID")].ToString().Trim();
                            temp.keyImageID = sqlReader[dataExport.getDataMappingFieldAlias("keyImageID")].ToString().Trim();
                            temp.imageFullFilePath = sqlReader[dataExport.getDataMappingFieldAlias("filePath")].ToString().Trim();

                            if (dataExport.exportFieldMap.ContainsKey("description") && sqlReader[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                            {
                                temp.description = sqlReader[dataExport.getDataMappingFieldAlias("description")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("title") && sqlReader[dataExport.getDataMappingFieldAlias("title")] != DBNull.Value)
                            {
                                temp.title = sqlReader[dataExport.getDataMappingFieldAlias("title")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("imageFileName") && sqlReader[dataExport.getDataMappingFieldAlias("imageFileName")] != DBNull.Value)
                            {
                                temp.imageFileName = sqlReader[dataExport.getDataMappingFieldAlias("imageFileName")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("imageFileExtension") && sqlReader[dataExport.getDataMappingFieldAlias("imageFileExtension")] != DBNull.Value)
                            {
                                temp.imageFileExtension = sqlReader[dataExport.getDataMappingFieldAlias("imageFileExtension")].ToString().Trim();
                            }
                            // Ordering is optional. If the value cannot be converted, the empty
                            // catch leaves ordering at whatever the new record held.
                            // Convert.ToInt32 rounds a double to even, so 2.5 gives 2 and 3.5
                            // gives 4, while a string such as "3.5" throws and is ignored.
                            if (dataExport.exportFieldMap.ContainsKey("ordering") && sqlReader[dataExport.getDataMappingFieldAlias("ordering")] != DBNull.Value)
                            {
                                try
                                {
                                    temp.ordering = Convert.ToInt32(sqlReader[dataExport.getDataMappingFieldAlias("ordering")]);
                                }
                                catch
                                {

                                }
                            }
                            // isPrimary becomes "Y" only for an exact, case-sensitive "Y" after
                            // trimming. Values such as "y", "1" or "Yes" become "N". When the
                            // column is unmapped or null, the field is left unset.
                            if (dataExport.exportFieldMap.ContainsKey("isPrimary") && sqlReader[dataExport.getDataMappingFieldAlias("isPrimary")] != DBNull.Value)
                            {
                                string tempString = sqlReader[dataExport.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                                temp.isPrimary = "N";
                                if (tempString == "Y")
                                {
                                    temp.isPrimary = "Y";
                                }
                            }

                            if (categoryImageDirectory != null && !temp.imageFullFilePath.StartsWith("/") &&
                                !temp.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) &&
                                !temp.imageFullFilePath.ToLower().StartsWith("https://".ToLower()) &&
                                (temp.imageFullFilePath.Length <= 2 || temp.imageFullFilePath.Substring(1, 1) != ":")
                                )
                            {
                                // Plain concatenation with no separator added, so the directory
                                // must end with one. For example, "D:\img\" plus "cat\a.jpg" gives
                                // "D:\img\cat\a.jpg", while "D:\img" would give "D:\imgcat\a.jpg".
                                temp.imageFullFilePath = categoryImageDirectory + temp.imageFullFilePath;
                            }

                            // When no extension was mapped, it is derived after prefixing from the
                            // full path. For "D:\img\a.b.jpg", Path.GetExtension gives ".jpg" and
                            // removing the dot leaves "jpg". A path with no extension yields an
                            // empty string.
                            if (string.IsNullOrWhiteSpace(temp.imageFileExtension))
                            {
                                temp.imageFileExtension = Path.GetExtension(temp.imageFullFilePath).Replace(".", "");
                            }
                            // When no file name was mapped, it is taken without the extension, so
                            // "D:\img\a.b.jpg" gives "a.b". The directory prefix never affects it.
                            if (string.IsNullOrWhiteSpace(temp.imageFileName))
                            {
                                temp.imageFileName = Path.GetFileNameWithoutExtension(temp.imageFullFilePath);
                            }
                            // URLs are accepted without any check. Other paths must exist on the
                            // machine running this code, so a relative path that was not prefixed
                            // is resolved against the process's current directory.
                            if (temp.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) || 
                                temp.imageFullFilePath.ToLower().StartsWith("https://".ToLower()) ||
                                File.Exists(temp.imageFullFilePath))
                            {
                                dataImage.Add(temp);
                            }
                            else
                            {
                                // The dropped row is passed to setDataExportMessage with its image
                                // key and resolved path. It never reaches the result, and the loop
                                // continues with the next row.
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 7, "Key Image ID: " + temp.keyImageID + " File Path: " + temp.imageFullFilePath, DATA_SOURCE_INTERNAL_NAME);
                            }
                        }
                    }

                    // The column list is rewritten by substring replacement so that filePath reads
                    // imageFullFilePath, the record property the path was stored in. Any column
                    // name that merely contains "filePath" is altered too.
                    dConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap).Replace("filePath", "imageFullFilePath"));
                    // Reached only after every row was read, so a partial read never produces a
                    // successful document.
                    success = true;

                    // On success the message is built from the executed query text rather than a
                    // count of rows.
                    returnData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e)
                {
                    // Read or processing errors keep the exception text in the message and mark
                    // the data source as the point of failure.
                    returnData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                    returnData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Closed after both the success and inner-failure paths. An exception from Open or
                // from the cast skips this line, because control jumps to the outer catch.
                sqlConnection.Close();
            }
            catch (Exception e)
            {
                // Errors raised before the reader runs, such as a failed cast, connection string
                // or Open, are reported as a configuration problem.
                returnData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                returnData.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records are attached only here, so on any failure the caller gets the error status
            // and message with dataRecords and configs still null.
            if (success)
            {
                returnData.dataRecords = dataImage.ToArray();
                returnData.configs = dConfigs;
                returnData.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return returnData;
        }

        /// <summary>
        /// Same flow and path rules as getCategoryImages, but each record is keyed by
        /// keyCategoryTreeID instead of keyCategoryID, and its messages are labelled "Category Tree
        /// Image".
        /// </summary>
        public static ESDocumentImage getCategoryTreeImages(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string categoryImageDirectory)
        {
            ESDocumentImage returnData = new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);

            List<ESDRecordImage> dataImage = new List<ESDRecordImage>();
            ESDRecordImage temp = null;

            bool success = false;
            Dictionary<string, string> dConfigs = new Dictionary<string, string>();

            try
            {
                AdaptorDataSourceODBC myConfig = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;
                OdbcConnection sqlConnection = new OdbcConnection(getODBCConnectionString(myConfig.dataSourceName, myConfig.dataSourceUserName, myConfig.dataSourceUserPassword));
                OdbcCommand sqlCommand = new OdbcCommand(dataExport.builtDataQuery, sqlConnection);
                sqlConnection.Open();
                try
                {
                    OdbcDataReader sqlReader = sqlCommand.ExecuteReader();
                    while (sqlReader.Read())
                    {
                        // The required trio here is keyCategoryTreeID, keyImageID and filePath. A
                        // row with any of them unmapped or null is skipped without a message.
                        if (dataExport.exportFieldMap.ContainsKey("keyCategoryTreeID") && sqlReader[dataExport.getDataMappingFieldAlias("keyCategoryTreeID")] != DBNull.Value && dataExport.exportFieldMap.ContainsKey("keyImageID") && sqlReader[dataExport.getDataMappingFieldAlias("keyImageID")] != DBNull.Value && dataExport.exportFieldMap.ContainsKey("filePath") && sqlReader[dataExport.getDataMappingFieldAlias("filePath")] != DBNull.Value)
                        {
                            temp = new ESDRecordImage();
                            temp.keyCategoryTreeID = sqlReader[dataExport.getDataMappingFieldAlias("keyCategoryTreeID")].ToString().Trim();
                            temp.keyImageID = sqlReader[dataExport.getDataMappingFieldAlias("keyImageID")].ToString().Trim();
                            temp.imageFullFilePath = sqlReader[dataExport.getDataMappingFieldAlias("filePath")].ToString().Trim();

                            if (dataExport.exportFieldMap.ContainsKey("description") && sqlReader[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                            {
                                temp.description = sqlReader[dataExport.getDataMappingFieldAlias("description")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("title") && sqlReader[dataExport.getDataMappingFieldAlias("title")] != DBNull.Value)
                            {
                                temp.title = sqlReader[dataExport.getDataMappingFieldAlias("title")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("imageFileName") && sqlReader[dataExport.getDataMappingFieldAlias("imageFileName")] != DBNull.Value)
                            {
                                temp.imageFileName = sqlReader[dataExport.getDataMappingFieldAlias("imageFileName")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("imageFileExtension") && sqlReader[dataExport.getDataMappingFieldAlias("imageFileExtension")] != DBNull.Value)
                            {
                                temp.imageFileExtension = sqlReader[dataExport.getDataMappingFieldAlias("imageFileExtension")].ToString().Trim();
                            }
                            // A value that cannot be converted leaves ordering at the record's
                            // initial value, exactly as in the category version.
                            if (dataExport.exportFieldMap.ContainsKey("ordering") && sqlReader[dataExport.getDataMappingFieldAlias("ordering")] != DBNull.Value)
                            {
                                try
                                {
                                    temp.ordering = Convert.ToInt32(sqlReader[dataExport.getDataMappingFieldAlias("ordering")]);
                                }
                                catch
                                {

                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("isPrimary") && sqlReader[dataExport.getDataMappingFieldAlias("isPrimary")] != DBNull.Value)
                            {
                                string tempString = sqlReader[dataExport.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                                temp.isPrimary = "N";
                                if (tempString == "Y")
                                {
                                    temp.isPrimary = "Y";
                                }
                            }

                            // Prefixing follows the same test as for categories. Paths starting
                            // with "/", web URLs and drive-letter paths longer than two characters
                            // are kept as given.
                            if (categoryImageDirectory != null && !temp.imageFullFilePath.StartsWith("/") &&
                                !temp.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) &&
                                !temp.imageFullFilePath.ToLower().StartsWith("https://".ToLower()) &&
                                (temp.imageFullFilePath.Length <= 2 || temp.imageFullFilePath.Substring(1, 1) != ":")
                                )
                            {
                                temp.imageFullFilePath = categoryImageDirectory + temp.imageFullFilePath;
                            }

                            if (string.IsNullOrWhiteSpace(temp.imageFileExtension))
                            {
                                // Derived only when no extension was mapped or it is blank, always
                                // from the possibly prefixed full path.
                                temp.imageFileExtension = Path.GetExtension(temp.imageFullFilePath).Replace(".", "");
                            }
                            if (string.IsNullOrWhiteSpace(temp.imageFileName))
                            {
                                temp.imageFileName = Path.GetFileNameWithoutExtension(temp.imageFullFilePath);
                            }
                            // Non-URL paths must exist on disk at export time; otherwise the
                            // record is left out and only the message call below records it.
                            if (temp.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) || 
                                temp.imageFullFilePath.ToLower().StartsWith("https://".ToLower()) ||
                                File.Exists(temp.imageFullFilePath))
                            {
                                dataImage.Add(temp);
                            }
                            else
                            {
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 7, "Key Image ID: " + temp.keyImageID + " File Path: " + temp.imageFullFilePath, DATA_SOURCE_INTERNAL_NAME);
                            }
                        }
                    }

                    // Same rename as for categories, making the reported column list name
                    // imageFullFilePath instead of filePath.
                    dConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap).Replace("filePath", "imageFullFilePath"));
                    // Success depends on reading every row, not on how many rows passed the file
                    // checks; an empty result still succeeds.
                    success = true;

                    returnData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e)
                {
                    returnData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                    returnData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                sqlConnection.Close();
            }
            catch (Exception e)
            {
                returnData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                returnData.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (success)
            {
                returnData.dataRecords = dataImage.ToArray();
                returnData.configs = dConfigs;
                returnData.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return returnData;
        }

        /// <summary>
        /// Runs an optional flag-detail query, then a flag-to-product mapping query. The mapping
        /// rows become dataRecords and the flag details become flagRecords. Success depends only on
        /// the mapping query, but that query runs only if the flag query did not fail.
        /// </summary>
        public static ESDocumentFlag getFlaggedProducts(AdaptorGeneric1 adaptor, AdaptorDataMapping flagProductExport, AdaptorDataMapping flagExport)
        {
            ESDocumentFlag returnData = new ESDocumentFlag(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);

            // Mapping records for dataRecords; filled from flagProductExport's query.
            List<ESDRecordFlagMapping> productFlags = new List<ESDRecordFlagMapping>();
            // Flag detail records for flagRecords; filled from flagExport's query. If that query
            // is skipped, the list stays empty.
            List<ESDRecordFlag> flags = new List<ESDRecordFlag>();

            ESDRecordFlagMapping productFlagTemp;
            ESDRecordFlag flagTemp;

            bool success = false;
            Dictionary<string, string> dConfigs = new Dictionary<string, string>();

            // Starts true so the mapping query still runs when the flag-detail query is skipped.
            // Only a failed flag read sets it false.
            bool success1 = true;

            try
            {
                //Get Flag Details
                if (flagExport.adaptorDataSource != null && flagExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC && flagExport.exportFieldMap.ContainsKey("keyFlagID"))
                {
                    AdaptorDataSourceODBC myConfigF = (AdaptorDataSourceODBC)flagExport.adaptorDataSource;
                    OdbcConnection sqlConnectionF = new OdbcConnection(getODBCConnectionString(myConfigF.dataSourceName, myConfigF.dataSourceUserName, myConfigF.dataSourceUserPassword));
                    OdbcCommand sqlCommandF = new OdbcCommand(flagExport.builtDataQuery, sqlConnectionF);
                    sqlConnectionF.Open();

                    try
                    {
                        OdbcDataReader sqlReader = sqlCommandF.ExecuteReader();
                        while (sqlReader.Read())
                        {
                            // keyFlagID is the only required value. Its mapping was checked before
                            // the query ran, so only a null value skips the row here.
                            if (sqlReader[flagExport.getDataMappingFieldAlias("keyFlagID")] != DBNull.Value)
                            {
                                flagTemp = new ESDRecordFlag();
                                flagTemp.keyFlagID = sqlReader[flagExport.getDataMappingFieldAlias("keyFlagID")].ToString().Trim();
                                // flagCode, flagName and description are copied only when mapped
                                // and non-null, and each value is trimmed.
                                if (flagExport.exportFieldMap.ContainsKey("flagCode") && sqlReader[flagExport.getDataMappingFieldAlias("flagCode")] != DBNull.Value)
                                {
                                    flagTemp.flagCode = sqlReader[flagExport.getDataMappingFieldAlias("flagCode")].ToString().Trim();
                                }
                                if (flagExport.exportFieldMap.ContainsKey("flagName") && sqlReader[flagExport.getDataMappingFieldAlias("flagName")] != DBNull.Value)
                                {
                                    flagTemp.flagName = sqlReader[flagExport.getDataMappingFieldAlias("flagName")].ToString().Trim();
                                }
                                if (flagExport.exportFieldMap.ContainsKey("description") && sqlReader[flagExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                                {
                                    flagTemp.description = sqlReader[flagExport.getDataMappingFieldAlias("description")].ToString().Trim();
                                }

                                flags.Add(flagTemp);
                            }
                        }
                        sqlReader.Close();
                    }
                    catch (Exception e1)
                    {
                        // A failed flag read sets the processing error here, and because success1
                        // becomes false the mapping query never runs, so this status is what the
                        // caller receives.
                        returnData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 4, e1.Message, DATA_SOURCE_INTERNAL_NAME);
                        returnData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        success1 = false;
                    }
                    // The flag connection is closed before the mapping query opens its own, so the
                    // two queries never hold connections at the same time.
                    sqlConnectionF.Close();
                }

                //Get Flags Mappings
                if (success1 == true)
                {
                    // Unlike the flag query, this data source's type is not checked. A non-ODBC
                    // source makes the cast throw, and the outer catch reports a configuration
                    // error.
                    AdaptorDataSourceODBC myConfigFM = (AdaptorDataSourceODBC)flagProductExport.adaptorDataSource;
                    OdbcConnection sqlConnectionFM = new OdbcConnection(getODBCConnectionString(myConfigFM.dataSourceName, myConfigFM.dataSourceUserName, myConfigFM.dataSourceUserPassword));
                    OdbcCommand sqlCommandFM = new OdbcCommand(flagProductExport.builtDataQuery, sqlConnectionFM);
                    sqlConnectionFM.Open();
                    try
                    {
                        OdbcDataReader sqlReader = sqlCommandFM.ExecuteReader();
                        while (sqlReader.Read())
                        {
                            // Both keyFlagID and keyProductID must be mapped and non-null.
                            // ContainsKey is tested inside the loop, so with either one unmapped
                            // every row is skipped and the result is an empty but successful list.
                            if (flagProductExport.exportFieldMap.ContainsKey("keyFlagID") && sqlReader[flagProductExport.getDataMappingFieldAlias("keyFlagID")] != DBNull.Value && flagProductExport.exportFieldMap.ContainsKey("keyProductID") && sqlReader[flagProductExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                            {
                                productFlagTemp = new ESDRecordFlagMapping();

                                productFlagTemp.keyFlagID = sqlReader[flagProductExport.getDataMappingFieldAlias("keyFlagID")].ToString().Trim();
                                productFlagTemp.keyProductID = sqlReader[flagProductExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();

                                productFlags.Add(productFlagTemp);
                            }
                        }

                        // dataFields describes only the mapping query's columns; the flag-detail
                        // columns are not listed.
                        dConfigs.Add("dataFields", generateColumnList(flagProductExport.exportFieldMap));
                        success = true;

                        // The success message carries the mapping query's text, overwriting
                        // nothing, because the flag step only writes a message when it fails.
                        returnData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 1, flagProductExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception e1)
                    {
                        // A mapping read failure leaves success false, so neither dataRecords nor
                        // flagRecords are attached, even if the flag details were read.
                        returnData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 4, e1.Message, DATA_SOURCE_INTERNAL_NAME);
                        returnData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    sqlConnectionFM.Close();
                }
            }
            catch (Exception e)
            {
                // Connection and cast failures from either query land here. A failure in the flag
                // connection skips the mapping query entirely.
                returnData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                returnData.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (success)
            {
                returnData.dataRecords = productFlags.ToArray();
                returnData.configs = dConfigs;
                returnData.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // Flag details are attached only together with the mappings. With the flag query
                // skipped, this is an empty array rather than null.
                returnData.flagRecords = flags.ToArray();
            }

            return returnData;
        }

        /// <summary>
        /// Builds kit component records linking a kit product to a component product, with optional
        /// ordering and quantity. It follows the same single-query flow and status handling as the
        /// image methods, without any file or path handling.
        /// </summary>
        public static ESDocumentKit getKits(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            ESDocumentKit returnData = new ESDocumentKit(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Kit", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);

            List<ESDRecordKitComponent> dataKit = new List<ESDRecordKitComponent>();
            ESDRecordKitComponent temp = null;

            bool success = false;
            Dictionary<string, string> dConfigs = new Dictionary<string, string>();

            try
            {
                AdaptorDataSourceODBC myConfig = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;
                OdbcConnection sqlConnection = new OdbcConnection(getODBCConnectionString(myConfig.dataSourceName, myConfig.dataSourceUserName, myConfig.dataSourceUserPassword));
                OdbcCommand sqlCommand = new OdbcCommand(dataExport.builtDataQuery, sqlConnection);
                sqlConnection.Open();
                try
                {
                    OdbcDataReader sqlReader = sqlCommand.ExecuteReader();
                    while (sqlReader.Read())
                    {
                        // A row needs both keyKitProductID and keyComponentProductID mapped and
                        // non-null; any other row is skipped silently.
                        if (dataExport.exportFieldMap.ContainsKey("keyKitProductID") && sqlReader[dataExport.getDataMappingFieldAlias("keyKitProductID")] != DBNull.Value && dataExport.exportFieldMap.ContainsKey("keyComponentProductID") && sqlReader[dataExport.getDataMappingFieldAlias("keyComponentProductID")] != DBNull.Value)
                        {
                            temp = new ESDRecordKitComponent();
                            temp.keyKitProductID = sqlReader[dataExport.getDataMappingFieldAlias("keyKitProductID")].ToString().Trim();
                            temp.keyComponentProductID = sqlReader[dataExport.getDataMappingFieldAlias("keyComponentProductID")].ToString().Trim();

                            // Unlike the image methods, an ordering that cannot be converted is
                            // set explicitly to 0. For example, the string "first" throws and
                            // gives 0, while a double 4.5 rounds to even and gives 4.
                            if (dataExport.exportFieldMap.ContainsKey("ordering") && sqlReader[dataExport.getDataMappingFieldAlias("ordering")] != DBNull.Value)
                            {
                                try
                                {
                                    temp.ordering = Convert.ToInt32(sqlReader[dataExport.getDataMappingFieldAlias("ordering")]);
                                }
                                catch (Exception)
                                {
                                    temp.ordering = 0;
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("quantity") && sqlReader[dataExport.getDataMappingFieldAlias("quantity")] != DBNull.Value)
                            {
                                try
                                {
                                    // Quantity is converted straight to decimal, so fractional
                                    // amounts are kept. A value that cannot be converted gives 0.
                                    temp.quantity = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("quantity")]);
                                }
                                catch (Exception)
                                {
                                    temp.quantity = 0;
                                }
                            }

                            // Every row that passed the key check is added. There is no
                            // de-duplication, so the same kit and component pair can appear more
                            // than once.
                            dataKit.Add(temp);
                        }
                    }

                    // The column list is reported as generated, without any renaming.
                    dConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    success = true;

                    returnData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Kit", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e)
                {
                    returnData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Kit", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                    returnData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                sqlConnection.Close();
            }
            catch (Exception e)
            {
                returnData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Kit", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                returnData.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // As with the other exports, records and configs are attached only when the full read
            // succeeded; otherwise the caller sees the error status from whichever catch ran.
            if (success)
            {
                returnData.dataRecords = dataKit.ToArray();
                returnData.configs = dConfigs;
                returnData.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return returnData;
        }
    }
}
