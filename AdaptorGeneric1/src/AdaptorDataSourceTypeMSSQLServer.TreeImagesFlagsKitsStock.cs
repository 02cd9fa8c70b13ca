/*
 * Exports four kinds of catalogue data from Microsoft SQL Server into ecommerce standards
 * documents: category tree images, flagged products with their flag definitions, kit components,
 * and product stock quantities. Each public method builds its own SqlConnection from the mapping's
 * data source settings, runs the mapping's built query and reads the rows forward once. A row
 * becomes a record only when its required key columns are mapped and non-null; text is trimmed and
 * numbers are converted. Columns are read through getDataMappingFieldAlias, and every optional
 * column is guarded by an exportFieldMap check, so unmapped fields are simply left unset. Errors
 * are caught rather than thrown: a query error gives RESULT_ERROR_DATA_SOURCE_PROCESSING, a setup
 * or connection error gives RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION, and only a fully read
 * result set attaches the records, the dataFields config and RESULT_SUCCESS.
 */
using System;
using System.Collections.Generic;
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Data.OleDb;
using System.IO;

/**
 * This file holds the functions associated with Microsoft SQL Server data sources.
 */
namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeMSSQLServer
    {
        /**
         * Function to obtain category tree images, specifically for MSSQLServer.
         */
        public static ESDocumentImage getCategoryTreeImages(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string categoryTreeImageDirectory)
        {
            // The document starts in an error state with a starting message. Each path below
            // overwrites the status and message, and records are attached only after the whole
            // result set has been read, so a partial read is never returned with success.
            ESDocumentImage dataDocument = new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 5, "", DATA_SOURCE_INTERNAL_NAME));
            // Rows that pass both the key checks and the file check are gathered here and copied
            // to an array at the end.
            List<ESDRecordImage> dataRecords = new List<ESDRecordImage>();
            ESDRecordImage dataRecord = null;
            // Set to true only after the loop and the dataFields config finish without an
            // exception; it gates the success block at the end of the method.
            bool dataRecordsAvailable = false;
            Dictionary<string, string> dataConfigs = new Dictionary<string, string>();

            try
            {
                //  Connect to the remote MSSQL server.
                AdaptorDataSourceMSSQLServer adaptorDataSourceMSSQLServer = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;
                // The cast on the line above throws InvalidCastException when the mapping's data
                // source is not an AdaptorDataSourceMSSQLServer, and the outer catch reports that
                // as a configuration error. The connection string uses the stored location,
                // database name, user name and password.
                SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder();
                sqlConnectionStringBuilder.DataSource = adaptorDataSourceMSSQLServer.dataSourceLocation;
                sqlConnectionStringBuilder.InitialCatalog = adaptorDataSourceMSSQLServer.dataSourceName;
                sqlConnectionStringBuilder.UserID = adaptorDataSourceMSSQLServer.dataSourceUserName;
                sqlConnectionStringBuilder.Password = adaptorDataSourceMSSQLServer.dataSourceUserPassword;

                SqlConnection sqlConnection = new SqlConnection(sqlConnectionStringBuilder.ConnectionString);
                // If Open fails because of a bad server, catalogue or credentials, the outer catch
                // handles it and the query is never attempted.
                sqlConnection.Open();

                try
                {
                    //  Run the SQL Query, obtaining the data
                    SqlCommand sqlCommand = new SqlCommand(dataExport.builtDataQuery, sqlConnection);
                    // The query text is used exactly as it was built on the mapping; no
                    // placeholders are substituted for this export.
                    SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();

                    // A row is kept only if all three required fields are mapped and non-null; any
                    // other row is skipped without a message.
                    while (sqlDataReader.Read())
                    {
                        // exportFieldMap.ContainsKey is checked before the reader is indexed, so
                        // an unmapped field only skips the row. A field that is mapped but whose
                        // alias is absent from the result set makes the indexer throw, and that
                        // ends the whole export through the inner catch.
                        if (dataExport.exportFieldMap.ContainsKey("keyCategoryTreeID") && sqlDataReader[dataExport.getDataMappingFieldAlias("keyCategoryTreeID")] != System.DBNull.Value &&
                            dataExport.exportFieldMap.ContainsKey("keyImageID") && sqlDataReader[dataExport.getDataMappingFieldAlias("keyImageID")] != System.DBNull.Value &&
                            dataExport.exportFieldMap.ContainsKey("filePath") && sqlDataReader[dataExport.getDataMappingFieldAlias("filePath")] != System.DBNull.Value)
                        {
                            dataRecord = new ESDRecordImage();

                            // Values are converted with ToString and trimmed, so numeric keys
                            // become text; for example an int 42 becomes "42" and " A1 " becomes
                            // "A1".
                            dataRecord.keyCategoryTreeID = sqlDataReader[dataExport.getDataMappingFieldAlias("keyCategoryTreeID")].ToString().Trim();
                            dataRecord.keyImageID = sqlDataReader[dataExport.getDataMappingFieldAlias("keyImageID")].ToString().Trim();
                            dataRecord.imageFullFilePath = sqlDataReader[dataExport.getDataMappingFieldAlias("filePath")].ToString().Trim();

                            // Optional text fields follow the same pattern: each is set only when
                            // mapped and non-null, and otherwise stays as the new record had it.
                            if (dataExport.exportFieldMap.ContainsKey("description") && sqlDataReader[dataExport.getDataMappingFieldAlias("description")] != System.DBNull.Value)
                            {
                                dataRecord.description = sqlDataReader[dataExport.getDataMappingFieldAlias("description")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("title") && sqlDataReader[dataExport.getDataMappingFieldAlias("title")] != System.DBNull.Value)
                            {
                                dataRecord.title = sqlDataReader[dataExport.getDataMappingFieldAlias("title")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("imageFileName") && sqlDataReader[dataExport.getDataMappingFieldAlias("imageFileName")] != System.DBNull.Value)
                            {
                                dataRecord.imageFileName = sqlDataReader[dataExport.getDataMappingFieldAlias("imageFileName")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("imageFileExtension") && sqlDataReader[dataExport.getDataMappingFieldAlias("imageFileExtension")] != System.DBNull.Value)
                            {
                                dataRecord.imageFileExtension = sqlDataReader[dataExport.getDataMappingFieldAlias("imageFileExtension")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("ordering") && sqlDataReader[dataExport.getDataMappingFieldAlias("ordering")] != System.DBNull.Value)
                            {
                                try
                                {
                                    // Convert.ToInt32 rounds numeric values (2.6 becomes 3) and
                                    // throws for text such as "abc"; in that case the catch leaves
                                    // ordering as the new record had it.
                                    dataRecord.ordering = Convert.ToInt32(sqlDataReader[dataExport.getDataMappingFieldAlias("ordering")]);
                                }
                                catch (Exception ex)
                                {
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("isPrimary") && sqlDataReader[dataExport.getDataMappingFieldAlias("isPrimary")] != System.DBNull.Value)
                            {
                                // Only an exact, case-sensitive "Y" after trimming counts as
                                // primary, so "y", "Yes" or "1" all give "N". If the column is
                                // unmapped or null, isPrimary is not set here at all.
                                string isPrimaryValue = sqlDataReader[dataExport.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                                dataRecord.isPrimary = "N";

                                if (isPrimaryValue == "Y")
                                {
                                    dataRecord.isPrimary = "Y";
                                }
                            }

                            //  If there is a category tree image directory folder and the current image record does not start with it, append it to the front
                            if (categoryTreeImageDirectory != null &&
                                dataRecord.imageFullFilePath.StartsWith("/") == false && dataRecord.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) == false && dataRecord.imageFullFilePath.ToLower().StartsWith("https://".ToLower()) == false &&
                                (dataRecord.imageFullFilePath.Length <= 2 || (dataRecord.imageFullFilePath.Substring(1, 1) != ":")))
                            {
                                dataRecord.imageFullFilePath = categoryTreeImageDirectory + dataRecord.imageFullFilePath;
                            }

                            //  If the image file extension is not populated, obtain it from the image file path
                            if (String.IsNullOrWhiteSpace(dataRecord.imageFileExtension) == true)
                            {
                                // Runs after the prefix step, so it sees the final path.
                                // Path.GetExtension returns ".jpg" for "C:\images\cat1.jpg", and
                                // removing the dots leaves "jpg". A path with no extension yields
                                // an empty string.
                                dataRecord.imageFileExtension = Path.GetExtension(dataRecord.imageFullFilePath).Replace(".", "");
                            }

                            //  If the image file name is not populated, obtain it from the image file path.
                            if (String.IsNullOrWhiteSpace(dataRecord.imageFileName) == true)
                            {
                                dataRecord.imageFileName = Path.GetFileNameWithoutExtension(dataRecord.imageFullFilePath);
                            }

                            //  Only allow the image information through if it can be verified.
                            if (dataRecord.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) == true || dataRecord.imageFullFilePath.ToLower().StartsWith("https://".ToLower()) == true || File.Exists(dataRecord.imageFullFilePath) == true)
                            {
                                // URLs are accepted without being fetched. Any other path must
                                // exist as a file on the machine running the connector, and a
                                // relative path is resolved against the process's current
                                // directory.
                                dataRecords.Add(dataRecord);
                            }
                            else
                            {
                                // A row that fails the check is dropped from the document instead
                                // of failing the export; setDataExportMessage is called with its
                                // key image ID and the path that was checked.
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 7,
                            "Key Image ID: " + dataRecord.keyImageID + " File Path: " + dataRecord.imageFullFilePath, DATA_SOURCE_INTERNAL_NAME);
                            }
                        }
                    }

                    // Runs only after every row has been read. String.Replace renames each
                    // occurrence of "filePath" in the generated column list, so the listed field
                    // matches imageFullFilePath on the records. The match is case-sensitive.
                    dataConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap).Replace("filePath", "imageFullFilePath"));

                    //  Obtained records from the DB Server.
                    dataRecordsAvailable = true;
                    // On success the message carries the query that was run, replacing the
                    // starting message.
                    dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception sqlex)
                {
                    // Any error while executing the query or reading rows, including a mapped
                    // alias missing from the result set, lands here. This catch does not rethrow,
                    // so the connection is still closed below.
                    dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 4, sqlex.Message, DATA_SOURCE_INTERNAL_NAME);
                    dataDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Reached after both the success path and the inner catch. If the cast, the
                // connection string or Open threw, this line is skipped.
                sqlConnection.Close();
            }
            catch (Exception ex)
            {
                // Covers failures that happen before the query runs: the data source cast,
                // building the connection string, or opening the connection.
                dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 3, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                dataDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //  Ensure the dataset and document status are properly set if the category trees were obtained correctly.
            if (dataRecordsAvailable)
            {
                // Records, config and RESULT_SUCCESS are set together, so a failed export never
                // carries partial records. An empty result set still succeeds, with an empty
                // array.
                dataDocument.dataRecords = dataRecords.ToArray();
                dataDocument.configs = dataConfigs;
                dataDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return dataDocument;
        }

        /**
         * Function to obtain a list of products that are flagged.
         */
        public static ESDocumentFlag getFlaggedProducts(AdaptorGeneric1 adaptor, AdaptorDataMapping flagProductExport, AdaptorDataMapping flagExport)
        {
            // Two mappings feed this document: the optional flagExport query defines the flags
            // themselves, and the flagProductExport query links flags to products. They run in
            // that order, each on its own connection.
            ESDocumentFlag dataDocument = new ESDocumentFlag(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 5, "", DATA_SOURCE_INTERNAL_NAME));
            // Flag-to-product links; these become the document's dataRecords.
            List<ESDRecordFlagMapping> dataRecords = new List<ESDRecordFlagMapping>();
            // Flag definitions read from flagExport; they are attached alongside the links only on
            // success.
            List<ESDRecordFlag> flagRecords = new List<ESDRecordFlag>();

            ESDRecordFlagMapping dataRecord = null;
            ESDRecordFlag flagRecord = null;

            bool dataRecordsAvailable = false;
            Dictionary<string, string> dataConfigs = new Dictionary<string, string>();

            Dictionary<string, List<string>> dataRestrictions = new Dictionary<string, List<string>>();
            Dictionary<string, string[]> dataMappings = new Dictionary<string, string[]>();

            //  Let's indicate that we can continue to the flagProductExport.
            bool canContinue = true;

            try
            {
                //  Flag Export is optional
                if (flagExport != null && flagExport.adaptorDataSource != null && flagExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && flagExport.exportFieldMap.ContainsKey("keyFlagID"))
                {
                    //  Connect to the remote MSSQL server.
                    AdaptorDataSourceMSSQLServer adaptorDataSourceMSSQLServer = (AdaptorDataSourceMSSQLServer)flagExport.adaptorDataSource;
                    // The flag query runs only when flagExport is set, has a data source whose
                    // type ID is MSSQLSERVER, and maps keyFlagID. Otherwise it is skipped with no
                    // message and flagRecords stays empty.
                    SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder();
                    sqlConnectionStringBuilder.DataSource = adaptorDataSourceMSSQLServer.dataSourceLocation;
                    sqlConnectionStringBuilder.InitialCatalog = adaptorDataSourceMSSQLServer.dataSourceName;
                    sqlConnectionStringBuilder.UserID = adaptorDataSourceMSSQLServer.dataSourceUserName;
                    sqlConnectionStringBuilder.Password = adaptorDataSourceMSSQLServer.dataSourceUserPassword;

                    SqlConnection sqlConnection = new SqlConnection(sqlConnectionStringBuilder.ConnectionString);
                    // If Open fails here, control jumps to the outer catch, so the product query
                    // does not run either.
                    sqlConnection.Open();

                    try
                    {
                        //  Run the SQL Query, obtaining the data
                        SqlCommand sqlCommand = new SqlCommand(flagExport.builtDataQuery, sqlConnection);
                        SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();

                        // keyFlagID was confirmed in the map before this loop, so each row only
                        // needs a DBNull check on it; rows with a null key are skipped.
                        while (sqlDataReader.Read())
                        {
                            if (sqlDataReader[flagExport.getDataMappingFieldAlias("keyFlagID")] != System.DBNull.Value)
                            {
                                flagRecord = new ESDRecordFlag();

                                flagRecord.keyFlagID = sqlDataReader[flagExport.getDataMappingFieldAlias("keyFlagID")].ToString().Trim();

                                // flagCode, flagName and description are each optional and are set
                                // only when mapped and non-null.
                                if (flagExport.exportFieldMap.ContainsKey("flagCode") && sqlDataReader[flagExport.getDataMappingFieldAlias("flagCode")] != System.DBNull.Value)
                                {
                                    flagRecord.flagCode = sqlDataReader[flagExport.getDataMappingFieldAlias("flagCode")].ToString().Trim();
                                }

                                if (flagExport.exportFieldMap.ContainsKey("flagName") && sqlDataReader[flagExport.getDataMappingFieldAlias("flagName")] != System.DBNull.Value)
                                {
                                    flagRecord.flagName = sqlDataReader[flagExport.getDataMappingFieldAlias("flagName")].ToString().Trim();
                                }

                                if (flagExport.exportFieldMap.ContainsKey("description") && sqlDataReader[flagExport.getDataMappingFieldAlias("description")] != System.DBNull.Value)
                                {
                                    flagRecord.description = sqlDataReader[flagExport.getDataMappingFieldAlias("description")].ToString().Trim();
                                }

                                flagRecords.Add(flagRecord);
                            }
                        }

                        //  Close the data reader
                        sqlDataReader.Close();
                    }
                    catch (Exception sqlex)
                    {
                        // A failed flag query records the processing error and stops the product
                        // query, so no link records are returned either.
                        dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 4, sqlex.Message, DATA_SOURCE_INTERNAL_NAME);
                        dataDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                        //  Can't continue if the flag processing fails.
                        canContinue = false;
                    }

                    // The flag connection is closed before the product connection is opened, so
                    // the two are never open at the same time.
                    sqlConnection.Close();
                }

                if (canContinue)
                {
                    //  Connect to the remote MSSQL server.
                    AdaptorDataSourceMSSQLServer adaptorDataSourceMSSQLServer = (AdaptorDataSourceMSSQLServer)flagProductExport.adaptorDataSource;
                    // flagProductExport is cast without a type ID check. A source of another type
                    // throws InvalidCastException, and a null mapping throws
                    // NullReferenceException; both are reported by the outer catch as
                    // configuration errors.
                    SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder();
                    sqlConnectionStringBuilder.DataSource = adaptorDataSourceMSSQLServer.dataSourceLocation;
                    sqlConnectionStringBuilder.InitialCatalog = adaptorDataSourceMSSQLServer.dataSourceName;
                    sqlConnectionStringBuilder.UserID = adaptorDataSourceMSSQLServer.dataSourceUserName;
                    sqlConnectionStringBuilder.Password = adaptorDataSourceMSSQLServer.dataSourceUserPassword;

                    SqlConnection sqlConnection = new SqlConnection(sqlConnectionStringBuilder.ConnectionString);
                    sqlConnection.Open();

                    try
                    {
                        //  Run the SQL Query, obtaining the data
                        SqlCommand sqlCommand = new SqlCommand(flagProductExport.builtDataQuery, sqlConnection);
                        SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();

                        while (sqlDataReader.Read())
                        {
                            // A link row needs both keyFlagID and keyProductID mapped and
                            // non-null. The same product may appear under several flags, and no
                            // duplicate check is made.
                            if (flagProductExport.exportFieldMap.ContainsKey("keyFlagID") && sqlDataReader[flagProductExport.getDataMappingFieldAlias("keyFlagID")] != System.DBNull.Value &&
                                flagProductExport.exportFieldMap.ContainsKey("keyProductID") && sqlDataReader[flagProductExport.getDataMappingFieldAlias("keyProductID")] != System.DBNull.Value)
                            {
                                dataRecord = new ESDRecordFlagMapping();

                                dataRecord.keyFlagID = sqlDataReader[flagProductExport.getDataMappingFieldAlias("keyFlagID")].ToString().Trim();
                                dataRecord.keyProductID = sqlDataReader[flagProductExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();

                                dataRecords.Add(dataRecord);
                            }
                        }

                        // The dataFields config lists only the flagProductExport columns; the flag
                        // definition columns are not included.
                        dataConfigs.Add("dataFields", generateColumnList(flagProductExport.exportFieldMap));

                        //  Obtained records from the DB Server.
                        dataRecordsAvailable = true;
                        // The success message carries the product query, not the flag query.
                        dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 1, flagProductExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception sqlex)
                    {
                        // Product query errors are reported the same way as flag query errors, and
                        // flagRecords is then not attached.
                        dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 4, sqlex.Message, DATA_SOURCE_INTERNAL_NAME);
                        dataDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    sqlConnection.Close();
                }
            }
            catch (Exception ex)
            {
                // Covers casting and opening either connection, because both blocks sit inside
                // this one try.
                dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 3, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                dataDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //  Ensure the dataset and document status are properly set if the flags were obtained correctly.
            if (dataRecordsAvailable)
            {
                // On success both the links and the flag definitions are attached; flagRecords is
                // an empty array when the flag export was skipped.
                dataDocument.dataRecords = dataRecords.ToArray();
                dataDocument.configs = dataConfigs;
                dataDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;

                //  Attach the flag records to the document as well.
                dataDocument.flagRecords = flagRecords.ToArray();
            }

            return dataDocument;
        }

        /**
		 * Function to obtain kit products, specifically for MSSQLServer.
		 */
        public static ESDocumentKit getKits(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Uses the same error-first scheme: the status is replaced by a catch or, after a full
            // read, by RESULT_SUCCESS.
            ESDocumentKit dataDocument = new ESDocumentKit(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Kit", 5, "", DATA_SOURCE_INTERNAL_NAME));
            List<ESDRecordKitComponent> dataRecords = new List<ESDRecordKitComponent>();
            ESDRecordKitComponent dataRecord = null;
            bool dataRecordsAvailable = false;
            Dictionary<string, string> dataConfigs = new Dictionary<string, string>();

            try
            {
                //  Connect to the remote MSSQL server.
                AdaptorDataSourceMSSQLServer adaptorDataSourceMSSQLServer = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;
                SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder();
                sqlConnectionStringBuilder.DataSource = adaptorDataSourceMSSQLServer.dataSourceLocation;
                sqlConnectionStringBuilder.InitialCatalog = adaptorDataSourceMSSQLServer.dataSourceName;
                sqlConnectionStringBuilder.UserID = adaptorDataSourceMSSQLServer.dataSourceUserName;
                sqlConnectionStringBuilder.Password = adaptorDataSourceMSSQLServer.dataSourceUserPassword;

                SqlConnection sqlConnection = new SqlConnection(sqlConnectionStringBuilder.ConnectionString);
                sqlConnection.Open();

                try
                {
                    //  Run the SQL Query, obtaining the data
                    SqlCommand sqlCommand = new SqlCommand(dataExport.builtDataQuery, sqlConnection);
                    SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();

                    while (sqlDataReader.Read())
                    {
                        // Each row links one kit product to one component product; a row lacking
                        // either key, mapped and non-null, is skipped.
                        if (dataExport.exportFieldMap.ContainsKey("keyKitProductID") && sqlDataReader[dataExport.getDataMappingFieldAlias("keyKitProductID")] != System.DBNull.Value &&
                            dataExport.exportFieldMap.ContainsKey("keyComponentProductID") && sqlDataReader[dataExport.getDataMappingFieldAlias("keyComponentProductID")] != System.DBNull.Value)
                        {
                            dataRecord = new ESDRecordKitComponent();

                            // Both keys are stored as trimmed text, whatever the column type.
                            dataRecord.keyKitProductID = sqlDataReader[dataExport.getDataMappingFieldAlias("keyKitProductID")].ToString().Trim();
                            dataRecord.keyComponentProductID = sqlDataReader[dataExport.getDataMappingFieldAlias("keyComponentProductID")].ToString().Trim();

                            if (dataExport.exportFieldMap.ContainsKey("ordering") && sqlDataReader[dataExport.getDataMappingFieldAlias("ordering")] != System.DBNull.Value)
                            {
                                try
                                {
                                    // Unlike category images, a failed conversion sets ordering to
                                    // 0 rather than leaving it untouched. Convert.ToInt32 rounds
                                    // half to even, so 4.5 gives 4 and 5.5 gives 6, while "x" ends
                                    // as 0.
                                    dataRecord.ordering = Convert.ToInt32(sqlDataReader[dataExport.getDataMappingFieldAlias("ordering")]);
                                }
                                catch (Exception ex)
                                {
                                    dataRecord.ordering = 0;
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("quantity") && sqlDataReader[dataExport.getDataMappingFieldAlias("quantity")] != System.DBNull.Value)
                            {
                                try
                                {
                                    // Quantity is converted straight to decimal, so fractional
                                    // amounts are kept. A value that cannot be converted gives 0.
                                    dataRecord.quantity = Convert.ToDecimal(sqlDataReader[dataExport.getDataMappingFieldAlias("quantity")]);
                                }
                                catch (Exception ex)
                                {
                                    dataRecord.quantity = 0;
                                }
                            }

                            // A record is added even when ordering and quantity are unmapped or
                            // null; those fields are then left unset.
                            dataRecords.Add(dataRecord);
                        }
                    }

                    // Built only after the loop completes; an exception from it would still be
                    // caught below.
                    dataConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                    //  Obtained records from the DB Server.
                    dataRecordsAvailable = true;
                    dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Kit", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception sqlex)
                {
                    // Reader or conversion failures outside the inner try blocks land here and
                    // discard every record read so far.
                    dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Kit", 4, sqlex.Message, DATA_SOURCE_INTERNAL_NAME);
                    dataDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                sqlConnection.Close();
            }
            catch (Exception ex)
            {
                dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Kit", 3, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                dataDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //  Ensure the dataset and document status are properly set if the kits were obtained correctly.
            if (dataRecordsAvailable)
            {
                // An empty result set still yields RESULT_SUCCESS with an empty array.
                dataDocument.dataRecords = dataRecords.ToArray();
                dataDocument.configs = dataConfigs;
                dataDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return dataDocument;
        }

        /**
		 * Function to obtain product stock quantity information in the MSSQLServer data source.
		 */
        public static ESDocumentStockQuantity getProductStockQuantities(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string keyProductID, string obtainAll)
        {
            // Uses the same error-first scheme as the other exports, but the query is first filled
            // in from keyProductID and obtainAll.
            ESDocumentStockQuantity dataDocument = new ESDocumentStockQuantity(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 5, "", DATA_SOURCE_INTERNAL_NAME));
            List<ESDRecordStockQuantity> dataRecords = new List<ESDRecordStockQuantity>();
            ESDRecordStockQuantity dataRecord = null;
            bool dataRecordsAvailable = false;
            Dictionary<string, string> dataConfigs = new Dictionary<string, string>();

            try
            {
                //  Connect to the remote MSSQL server.
                AdaptorDataSourceMSSQLServer adaptorDataSourceMSSQLServer = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;
                SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder();
                sqlConnectionStringBuilder.DataSource = adaptorDataSourceMSSQLServer.dataSourceLocation;
                sqlConnectionStringBuilder.InitialCatalog = adaptorDataSourceMSSQLServer.dataSourceName;
                sqlConnectionStringBuilder.UserID = adaptorDataSourceMSSQLServer.dataSourceUserName;
                sqlConnectionStringBuilder.Password = adaptorDataSourceMSSQLServer.dataSourceUserPassword;

                SqlConnection sqlConnection = new SqlConnection(sqlConnectionStringBuilder.ConnectionString);
                sqlConnection.Open();

                try
                {
                    // " 1=1 " is always true, so placing it in {whereClause} leaves the query
                    // unfiltered when all products are wanted or when keyProductID is not mapped.
                    string whereClause = " 1=1 ";

                    if (obtainAll != "Y" && dataExport.exportFieldMap.ContainsKey("keyProductID") == true)
                    {
                        // Filters on the source field from getDataMappingSourceField rather than
                        // on the alias. Single quotes in the key are doubled: field "p.code" and
                        // key "O'Neil" give " p.code='O''Neil' ".
                        whereClause = " " + dataExport.getDataMappingSourceField("keyProductID") + "='" + keyProductID.Replace("'", "''") + "' ";
                    }

                    // Three placeholders are replaced in the built query text, and a query that
                    // lacks one is left unchanged for it. obtainAll is normalised to "Y" or "N",
                    // so "yes" or null becomes "N". keyProductID is always dereferenced here, so a
                    // null key throws inside this try and is reported as a processing error.
                    string queryString = dataExport.builtDataQuery.Replace("{keyProductID}", keyProductID.Replace("'","''")).
                                                                    Replace("{obtainAll}", (obtainAll == "Y" ? "Y" : "N")).
                                                                    Replace("{whereClause}", whereClause);

                    //  Run the SQL Query, obtaining the data
                    SqlCommand sqlCommand = new SqlCommand(queryString, sqlConnection);
                    // The filled-in query runs instead of builtDataQuery, unlike the other exports
                    // here.
                    SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();

                    while (sqlDataReader.Read())
                    {
                        // Rows need a mapped, non-null keyProductID. If keyProductID is not mapped
                        // at all, no rows are kept, yet the export still succeeds with an empty
                        // array.
                        if (dataExport.exportFieldMap.ContainsKey("keyProductID") && sqlDataReader[dataExport.getDataMappingFieldAlias("keyProductID")] != System.DBNull.Value)
                        {
                            dataRecord = new ESDRecordStockQuantity();

                            dataRecord.keyProductID = sqlDataReader[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();

                            // All seven quantity fields follow one pattern: Convert.ToDecimal when
                            // mapped and non-null, 0 when the conversion throws (for example on
                            // "abc"), and left unset when unmapped or null.
                            if (dataExport.exportFieldMap.ContainsKey("qtyAvailable") && sqlDataReader[dataExport.getDataMappingFieldAlias("qtyAvailable")] != System.DBNull.Value)
                            {
                                try
                                {
                                    dataRecord.qtyAvailable = Convert.ToDecimal(sqlDataReader[dataExport.getDataMappingFieldAlias("qtyAvailable")]);
                                }
                                catch (Exception ex)
                                {
                                    dataRecord.qtyAvailable = 0;
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("qtyOnHand") && sqlDataReader[dataExport.getDataMappingFieldAlias("qtyOnHand")] != System.DBNull.Value)
                            {
                                try
                                {
                                    dataRecord.qtyOnHand = Convert.ToDecimal(sqlDataReader[dataExport.getDataMappingFieldAlias("qtyOnHand")]);
                                }
                                catch (Exception ex)
                                {
                                    dataRecord.qtyOnHand = 0;
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("qtyOrdered") && sqlDataReader[dataExport.getDataMappingFieldAlias("qtyOrdered")] != System.DBNull.Value)
                            {
                                try
                                {
                                    dataRecord.qtyOrdered = Convert.ToDecimal(sqlDataReader[dataExport.getDataMappingFieldAlias("qtyOrdered")]);
                                }
                                catch (Exception ex)
                                {
                                    dataRecord.qtyOrdered = 0;
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("qtyOrderable") && sqlDataReader[dataExport.getDataMappingFieldAlias("qtyOrderable")] != System.DBNull.Value)
                            {
                                try
                                {
                                    dataRecord.qtyOrderable = Convert.ToDecimal(sqlDataReader[dataExport.getDataMappingFieldAlias("qtyOrderable")]);
                                }
                                catch (Exception ex)
                                {
                                    dataRecord.qtyOrderable = 0;
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("qtyBackordered") && sqlDataReader[dataExport.getDataMappingFieldAlias("qtyBackordered")] != System.DBNull.Value)
                            {
                                try
                                {
                                    dataRecord.qtyBackordered = Convert.ToDecimal(sqlDataReader[dataExport.getDataMappingFieldAlias("qtyBackordered")]);
                                }
                                catch (Exception ex)
                                {
                                    dataRecord.qtyBackordered = 0;
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("qtyReserved") && sqlDataReader[dataExport.getDataMappingFieldAlias("qtyReserved")] != System.DBNull.Value)
                            {
                                try
                                {
                                    dataRecord.qtyReserved = Convert.ToDecimal(sqlDataReader[dataExport.getDataMappingFieldAlias("qtyReserved")]);
                                }
                                catch (Exception ex)
                                {
                                    dataRecord.qtyReserved = 0;
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("qtyConsigned") && sqlDataReader[dataExport.getDataMappingFieldAlias("qtyConsigned")] != System.DBNull.Value)
                            {
                                try
                                {
                                    dataRecord.qtyConsigned = Convert.ToDecimal(sqlDataReader[dataExport.getDataMappingFieldAlias("qtyConsigned")]);
                                }
                                catch (Exception ex)
                                {
                                    dataRecord.qtyConsigned = 0;
                                }
                            }

                            // One record is added per qualifying row; repeated product IDs, such
                            // as one per warehouse row, are not merged.
                            dataRecords.Add(dataRecord);
                        }
                    }

                    // Runs only after every row has been read successfully.
                    dataConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                    //  Obtained records from the DB Server.
                    dataRecordsAvailable = true;
                    // The success message carries the filled-in query string, so it shows the
                    // filter that was actually used.
                    dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 1, queryString, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception sqlex)
                {
                    // Covers placeholder substitution, execution and reading, since all three sit
                    // inside this try.
                    dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 4, sqlex.Message, DATA_SOURCE_INTERNAL_NAME);
                    dataDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Reached after both the success path and the inner catch.
                sqlConnection.Close();
            }
            catch (Exception ex)
            {
                // Covers the cast, building the connection string and Open; the query is not
                // attempted.
                dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 3, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                dataDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //  Ensure the dataset and document status are properly set if the quantities were obtained correctly.
            if (dataRecordsAvailable)
            {
                // Records, config and success status are attached together only after a complete
                // read.
                dataDocument.dataRecords = dataRecords.ToArray();
                dataDocument.configs = dataConfigs;
                dataDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return dataDocument;
        }
    }
}
