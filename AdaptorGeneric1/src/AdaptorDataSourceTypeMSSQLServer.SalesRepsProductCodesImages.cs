/*
 * Each method here runs a prebuilt SQL Server query and turns the rows into one export document:
 * sales reps, product alternate codes, product images or product attachments. Every method follows
 * the same path. It creates a document that reports an unknown error, opens a connection from the
 * data source settings, and reads each row through the field map and its column aliases. It keeps
 * only the rows that carry their required keys. The document gets its records, configs and success
 * status only when the whole read finishes. Image and attachment rows also have their file paths
 * resolved against a directory, and rows whose local file is missing are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using System.IO;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeMSSQLServer
    {
        #region Get Sales Rep Methods

        /// <summary>
        /// The getSalesReps method retrieves the selected sales reps.
        /// </summary>
        /// <param name="adaptor">The parent connector adaptor object.</param>
        /// <param name="dataExport">The adaptor data export object from the runner program.</param>
        /// <returns>Returns a sales rep document object.</returns>
        public static ESDocumentSalesRep getSalesReps(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // The document starts with an unknown-error status and an initial message built with
            // code 5. It keeps these only if an exception is raised from a point that leaves them
            // unchanged, because every completed path below overwrites the message and status.
            ESDocumentSalesRep SalesRepDocument = new ESDocumentSalesRep(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                adaptor.CONNECTOR_EXTERNAL_NAME, "Sales Representative", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);


            // SalesRep is replaced with a new record for each accepted row, so records already
            // added to the list are never changed later.
            List<ESDRecordSalesRep> SalesRepList = new List<ESDRecordSalesRep>();
            ESDRecordSalesRep SalesRep = null;

            // flagValidData becomes true only after every row is read and the configs are built.
            // Until then, dataRecords and configs stay as the constructor left them, so a failure
            // partway through the read never returns a partial list.
            bool flagValidData = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();

            // The outer try covers the settings cast, the connection build and Open. An exception
            // here is reported as a configuration problem, unlike the inner try, which reports
            // query and read failures.
            try
            {
                // The cast throws InvalidCastException if the data source is not an
                // AdaptorDataSourceMSSQLServer, and that is caught by the outer catch.
                AdaptorDataSourceMSSQLServer adsMSSQLServer = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;
                // The connection string uses a user ID and password taken from the data source
                // settings, so it uses SQL Server authentication with those credentials.
                System.Data.SqlClient.SqlConnectionStringBuilder sqlConnBuilder = new System.Data.SqlClient.SqlConnectionStringBuilder();
                sqlConnBuilder.DataSource = adsMSSQLServer.dataSourceLocation;
                sqlConnBuilder.InitialCatalog = adsMSSQLServer.dataSourceName;
                sqlConnBuilder.UserID = adsMSSQLServer.dataSourceUserName;
                sqlConnBuilder.Password = adsMSSQLServer.dataSourceUserPassword;

                System.Data.SqlClient.SqlConnection sqlConnection = new System.Data.SqlClient.SqlConnection(sqlConnBuilder.ConnectionString);
                // Open must succeed before the command runs. If the server or the credentials are
                // wrong, the exception is handled by the outer catch.
                sqlConnection.Open();

                try
                {
                    // builtDataQuery runs exactly as given, with no parameters. Column aliases in
                    // that query must match what getDataMappingFieldAlias returns, or reading a
                    // column by name throws.
                    System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand(dataExport.builtDataQuery, sqlConnection);
                    System.Data.SqlClient.SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();

                    // Each Read moves to the next row. An empty result set skips the loop, but it
                    // still ends with success and an empty record array.
                    while (sqlDataReader.Read())
                    {
                        // ContainsKey is checked first, so an unmapped field's column is never
                        // looked up. For a mapped field, if the alias names a column absent from
                        // the result, the SqlDataReader indexer throws IndexOutOfRangeException
                        // and the whole export fails in the inner catch. A row whose sales rep ID
                        // is DBNull is skipped with no message.
                        if (dataExport.exportFieldMap.ContainsKey("keySalesRepID") &&
                                sqlDataReader[dataExport.getDataMappingFieldAlias("keySalesRepID")] != System.DBNull.Value)
                        {
                            SalesRep = new ESDRecordSalesRep();
                            // ToString turns any column type into text, so a numeric ID of 42
                            // becomes "42". Trim removes padding, such as the padding on
                            // fixed-width char columns.
                            SalesRep.keySalesRepID = sqlDataReader[dataExport.getDataMappingFieldAlias("keySalesRepID")].ToString().Trim();

                            // Optional fields are set only when mapped and not DBNull. Otherwise
                            // the record keeps whatever default ESDRecordSalesRep gives that
                            // field.
                            if (dataExport.exportFieldMap.ContainsKey("contact") &&
                                    sqlDataReader[dataExport.getDataMappingFieldAlias("contact")] != System.DBNull.Value)
                            {
                                SalesRep.contact = sqlDataReader[dataExport.getDataMappingFieldAlias("contact")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("name") &&
                                    sqlDataReader[dataExport.getDataMappingFieldAlias("name")] != System.DBNull.Value)
                            {
                                SalesRep.name = sqlDataReader[dataExport.getDataMappingFieldAlias("name")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("salesRepCode") &&
                                    sqlDataReader[dataExport.getDataMappingFieldAlias("salesRepCode")] != System.DBNull.Value)
                            {
                                SalesRep.salesRepCode = sqlDataReader[dataExport.getDataMappingFieldAlias("salesRepCode")].ToString().Trim();
                            }

                            // Only the exact trimmed value "Y" gives true. "y", "N", "1" or an
                            // empty string all give false, and an unmapped or DBNull column leaves
                            // the record's default in place.
                            if (dataExport.exportFieldMap.ContainsKey("isIndividual") &&
                                    sqlDataReader[dataExport.getDataMappingFieldAlias("isIndividual")] != System.DBNull.Value)
                            {
                                string isIndividual = sqlDataReader[dataExport.getDataMappingFieldAlias("isIndividual")].ToString().Trim();

                                SalesRep.isIndividual = false;
                                if (isIndividual == "Y")
                                {
                                    SalesRep.isIndividual = true;
                                }
                            }

                            // A record is added only after all of its optional fields are filled
                            // in, so the list holds complete records.
                            SalesRepList.Add(SalesRep);
                        }
                    }

                    // The "dataFields" config holds the column list built from the field map.
                    // Dictionary.Add would throw on a duplicate key, but configs is new for each
                    // call and gets this key once.
                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                    // The flag is set only here, after the loop and the config step, so an
                    // exception in either one leaves the document unfilled.
                    flagValidData = true;
                    // The success message is built with code 1 and carries the query text.
                    SalesRepDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                                "Sales Representative", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception exceptionData)
                {
                    // A failure running the query or reading a row replaces the message using code
                    // 4 and the exception text. Execution then continues to Close, because this
                    // catch does not rethrow.
                    SalesRepDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                                "Sales Representative", 4, exceptionData.Message, DATA_SOURCE_INTERNAL_NAME);

                    // This status separates query and read errors from connection and
                    // configuration errors, which the outer catch reports.
                    SalesRepDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Close runs after both the success path and the inner catch. It is skipped only
                // when an exception escapes to the outer catch.
                sqlConnection.Close();
            }
            catch (Exception exceptionSalesRep)
            {
                // Failures in the cast, the connection build or Open arrive here and are reported
                // with code 3 and the exception text.
                SalesRepDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                            "Sales Representative", 3, exceptionSalesRep.Message, DATA_SOURCE_INTERNAL_NAME);

                SalesRepDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records, configs and the success status are set together, so a caller never sees
            // success without records.
            if (flagValidData)
            {
                SalesRepDocument.dataRecords = SalesRepList.ToArray();
                SalesRepDocument.configs = configs;
                SalesRepDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // The same document object is returned on every path. Its status tells the caller
            // which outcome happened.
            return SalesRepDocument;
        }

        #endregion

        #region Get Product Alternate Code Methods

        /// <summary>
        /// The getProductAlternateCodes method retrieves the selected product alternate codes.
        /// </summary>
        /// <param name="adaptor">The parent connector adaptor object.</param>
        /// <param name="dataExport">The adaptor data export object from the runner program.</param>
        /// <returns>Returns a product alternate code document object.</returns>
        public static ESDocumentAlternateCode getProductAlternateCodes(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Same starting state as the sales rep export, with the "Product Alternate Code" label
            // used in every message.
            ESDocumentAlternateCode AlternateCodeDocument = new ESDocumentAlternateCode(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                            adaptor.CONNECTOR_EXTERNAL_NAME, "Product Alternate Code", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);


            // AlternateCode is replaced with a new record for each accepted row.
            List<ESDRecordAlternateCode> AlternateCodeList = new List<ESDRecordAlternateCode>();
            ESDRecordAlternateCode AlternateCode = null;

            // As in getSalesReps, this flag gates the records, configs and success status.
            bool flagValidData = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();

            try
            {
                // A data source that is not SQL Server fails the cast, and that is reported as a
                // configuration error.
                AdaptorDataSourceMSSQLServer adsMSSQLServer = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;
                System.Data.SqlClient.SqlConnectionStringBuilder sqlConnBuilder = new System.Data.SqlClient.SqlConnectionStringBuilder();
                sqlConnBuilder.DataSource = adsMSSQLServer.dataSourceLocation;
                sqlConnBuilder.InitialCatalog = adsMSSQLServer.dataSourceName;
                sqlConnBuilder.UserID = adsMSSQLServer.dataSourceUserName;
                sqlConnBuilder.Password = adsMSSQLServer.dataSourceUserPassword;

                System.Data.SqlClient.SqlConnection sqlConnection = new System.Data.SqlClient.SqlConnection(sqlConnBuilder.ConnectionString);
                // An exception from opening the connection skips the inner try and goes straight
                // to the outer catch.
                sqlConnection.Open();

                try
                {
                    System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand(dataExport.builtDataQuery, sqlConnection);
                    // The reader returns rows from builtDataQuery in whatever order that query
                    // sets.
                    System.Data.SqlClient.SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();

                    while (sqlDataReader.Read())
                    {
                        // Both the product ID and the alternate code must be mapped and non-null.
                        // A row missing either one is skipped without any message.
                        if (dataExport.exportFieldMap.ContainsKey("keyProductID") &&
                                (sqlDataReader[dataExport.getDataMappingFieldAlias("keyProductID")] != System.DBNull.Value) &&
                                dataExport.exportFieldMap.ContainsKey("alternateCode") &&
                                    sqlDataReader[dataExport.getDataMappingFieldAlias("alternateCode")] != System.DBNull.Value)
                        {
                            AlternateCode = new ESDRecordAlternateCode();
                            AlternateCode.keyProductID = sqlDataReader[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                            // Both required values are taken as trimmed text, so an alternate code
                            // of "  ABC " is stored as "ABC".
                            AlternateCode.alternateCode = sqlDataReader[dataExport.getDataMappingFieldAlias("alternateCode")].ToString().Trim();

                            // isUseCode is normalised to "Y" or "N". For example, "Y" stays "Y",
                            // while "y", "1" or "Yes" become "N". It stays unset when the column
                            // is unmapped or DBNull.
                            if (dataExport.exportFieldMap.ContainsKey("isUseCode") &&
                                    sqlDataReader[dataExport.getDataMappingFieldAlias("isUseCode")] != System.DBNull.Value)
                            {
                                AlternateCode.isUseCode = sqlDataReader[dataExport.getDataMappingFieldAlias("isUseCode")].ToString().Trim();
                                if (AlternateCode.isUseCode != "Y")
                                {
                                    AlternateCode.isUseCode = "N";
                                }
                            }

                            // isSupplierCode follows the same rule, so any value other than an
                            // exact trimmed "Y" becomes "N".
                            if (dataExport.exportFieldMap.ContainsKey("isSupplierCode") &&
                                    sqlDataReader[dataExport.getDataMappingFieldAlias("isSupplierCode")] != System.DBNull.Value)
                            {
                                AlternateCode.isSupplierCode = sqlDataReader[dataExport.getDataMappingFieldAlias("isSupplierCode")].ToString().Trim();
                                if (AlternateCode.isSupplierCode != "Y")
                                {
                                    AlternateCode.isSupplierCode = "N";
                                }
                            }

                            // The supplier and customer account IDs are copied as trimmed text. No
                            // check ties them to the isSupplierCode flag.
                            if (dataExport.exportFieldMap.ContainsKey("keySupplierAccountID") &&
                                    sqlDataReader[dataExport.getDataMappingFieldAlias("keySupplierAccountID")] != System.DBNull.Value)
                            {
                                AlternateCode.keySupplierAccountID = sqlDataReader[dataExport.getDataMappingFieldAlias("keySupplierAccountID")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") &&
                                    sqlDataReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != System.DBNull.Value)
                            {
                                AlternateCode.keyCustomerAccountID = sqlDataReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim();
                            }

                            // Only rows that passed the required-field check reach the list.
                            AlternateCodeList.Add(AlternateCode);
                        }
                    }

                    // The column list is stored as built, because the field map keys used here
                    // already match the record's field names.
                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                    flagValidData = true;
                    // The success message uses code 1 and carries the query text, as in the other
                    // exports.
                    AlternateCodeDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                                    "Product Alternate Code", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception exceptionData)
                {
                    // Query and read errors are reported with code 4. The connection is still
                    // closed below.
                    AlternateCodeDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                                    "Product Alternate Code", 4, exceptionData.Message, DATA_SOURCE_INTERNAL_NAME);

                    AlternateCodeDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // This Close is reached after either the success path or the inner catch.
                sqlConnection.Close();
            }
            catch (Exception exceptionAlternateCode)
            {
                // Cast, connection-build and Open errors are reported with code 3 and a
                // configuration status.
                AlternateCodeDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                                "Product Alternate Code", 3, exceptionAlternateCode.Message, DATA_SOURCE_INTERNAL_NAME);

                AlternateCodeDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Without the flag, the returned document holds the error status and message set by
            // whichever catch ran.
            if (flagValidData)
            {
                AlternateCodeDocument.dataRecords = AlternateCodeList.ToArray();
                AlternateCodeDocument.configs = configs;
                AlternateCodeDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return AlternateCodeDocument;
        }

        #endregion

        #region Get Product Image Methods

        /// <summary>
        /// The getProductImages method retrieves the selected product images.
        /// </summary>
        /// <param name="adaptor">The parent connector adaptor object.</param>
        /// <param name="dataExport">The adaptor data export object from the runner program.</param>
        /// <param name="productImageDirectory">The directory that relative product image file paths are based on.</param>
        /// <returns>Returns a product image document object.</returns>
        public static ESDocumentImage getProductImages(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string productImageDirectory)
        {
            // Same starting state as the other exports, with the "Product Image" label.
            ESDocumentImage ImageDocument = new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                            adaptor.CONNECTOR_EXTERNAL_NAME, "Product Image", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);


            // ImageList holds only images whose path is a web URL or whose local file exists.
            List<ESDRecordImage> ImageList = new List<ESDRecordImage>();
            ESDRecordImage Image = null;

            // The flag gates records, configs and success exactly as in the other methods.
            bool flagValidData = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();

            try
            {
                // The settings cast and connection build match the other exports.
                AdaptorDataSourceMSSQLServer adsMSSQLServer = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;
                System.Data.SqlClient.SqlConnectionStringBuilder sqlConnBuilder = new System.Data.SqlClient.SqlConnectionStringBuilder();
                sqlConnBuilder.DataSource = adsMSSQLServer.dataSourceLocation;
                sqlConnBuilder.InitialCatalog = adsMSSQLServer.dataSourceName;
                sqlConnBuilder.UserID = adsMSSQLServer.dataSourceUserName;
                sqlConnBuilder.Password = adsMSSQLServer.dataSourceUserPassword;

                System.Data.SqlClient.SqlConnection sqlConnection = new System.Data.SqlClient.SqlConnection(sqlConnBuilder.ConnectionString);
                // A failed Open goes to the outer catch, and no rows are read.
                sqlConnection.Open();

                try
                {
                    System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand(dataExport.builtDataQuery, sqlConnection);
                    // Every row is passed through the required-field check, path resolution and
                    // file existence test.
                    System.Data.SqlClient.SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();

                    while (sqlDataReader.Read())
                    {
                        // The product ID, image ID and file path must all be mapped and non-null.
                        // Rows missing any of the three are skipped silently.
                        if (dataExport.exportFieldMap.ContainsKey("keyProductID") &&
                                (sqlDataReader[dataExport.getDataMappingFieldAlias("keyProductID")] != System.DBNull.Value) &&
                                dataExport.exportFieldMap.ContainsKey("keyImageID") &&
                                    sqlDataReader[dataExport.getDataMappingFieldAlias("keyImageID")] != System.DBNull.Value &&
                                dataExport.exportFieldMap.ContainsKey("filePath") &&
                                    sqlDataReader[dataExport.getDataMappingFieldAlias("filePath")] != System.DBNull.Value)
                        {
                            Image = new ESDRecordImage();
                            Image.keyProductID = sqlDataReader[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                            Image.keyImageID = sqlDataReader[dataExport.getDataMappingFieldAlias("keyImageID")].ToString().Trim();
                            // The stored path is the raw trimmed value at this point. It may be
                            // rewritten below, before the name, extension and existence steps use
                            // it.
                            Image.imageFullFilePath = sqlDataReader[dataExport.getDataMappingFieldAlias("filePath")].ToString().Trim();

                            if (dataExport.exportFieldMap.ContainsKey("imageDescription") &&
                                    sqlDataReader[dataExport.getDataMappingFieldAlias("imageDescription")] != System.DBNull.Value)
                            {
                                Image.description = sqlDataReader[dataExport.getDataMappingFieldAlias("imageDescription")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("imageTitle") &&
                                    sqlDataReader[dataExport.getDataMappingFieldAlias("imageTitle")] != System.DBNull.Value)
                            {
                                Image.title = sqlDataReader[dataExport.getDataMappingFieldAlias("imageTitle")].ToString().Trim();
                            }

                            // A mapped, non-null file name is kept as read. Only a missing or
                            // blank one is derived from the path further down.
                            if (dataExport.exportFieldMap.ContainsKey("imageFileName") &&
                                    sqlDataReader[dataExport.getDataMappingFieldAlias("imageFileName")] != System.DBNull.Value)
                            {
                                Image.imageFileName = sqlDataReader[dataExport.getDataMappingFieldAlias("imageFileName")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("imageFileExtension") &&
                                    sqlDataReader[dataExport.getDataMappingFieldAlias("imageFileExtension")] != System.DBNull.Value)
                            {
                                Image.imageFileExtension = sqlDataReader[dataExport.getDataMappingFieldAlias("imageFileExtension")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("ordering") &&
                                    sqlDataReader[dataExport.getDataMappingFieldAlias("ordering")] != System.DBNull.Value)
                            {
                                // Convert.ToInt32 accepts numeric columns and numeric strings, so
                                // "3" gives 3. A value that cannot convert, such as "first",
                                // throws, and the empty catch leaves ordering at its default
                                // without rejecting the row.
                                try
                                {
                                    Image.ordering = System.Convert.ToInt32(sqlDataReader[dataExport.getDataMappingFieldAlias("ordering")]);
                                }
                                catch
                                { }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("isPrimary") &&
                                  sqlDataReader[dataExport.getDataMappingFieldAlias("isPrimary")] != System.DBNull.Value)
                            {
                                // isPrimary becomes "Y" only for an exact trimmed "Y". Any other
                                // value, "y" included, gives "N".
                                string isPrimary = sqlDataReader[dataExport.getDataMappingFieldAlias("isPrimary")].ToString().Trim();

                                Image.isPrimary = "N";
                                if (isPrimary == "Y")
                                {
                                    Image.isPrimary = "Y";
                                }
                            }

                            // With directory "D:\img\" and path "a\b.jpg", the result is
                            // "D:\img\a\b.jpg". "D:\other\b.jpg" and "/web/b.jpg" stay as read. No
                            // separator is inserted, so the directory value decides whether one
                            // appears between the two parts.
                            if (productImageDirectory != null && !Image.imageFullFilePath.StartsWith("/") && !Image.imageFullFilePath.ToLower().StartsWith("http://".ToLower())
                                && !Image.imageFullFilePath.ToLower().StartsWith("https://".ToLower()) && (Image.imageFullFilePath.Length <= 2 || Image.imageFullFilePath.Substring(1, 1) != ":"))
                            {
                                Image.imageFullFilePath = productImageDirectory + Image.imageFullFilePath;
                            }

                            // The extension is derived only after path resolution. For example,
                            // "D:\img\a\b.JPG" gives ".JPG", and removing the dot stores "JPG". A
                            // path with no extension gives an empty string.
                            if (String.IsNullOrWhiteSpace(Image.imageFileExtension))
                            {
                                Image.imageFileExtension = Path.GetExtension(Image.imageFullFilePath).Replace(".", "");
                            }

                            // For "D:\img\a\b.jpg" this gives "b". Because it runs after the
                            // extension step, a mapped extension does not affect the derived name.
                            if (String.IsNullOrWhiteSpace(Image.imageFileName))
                            {
                                Image.imageFileName = Path.GetFileNameWithoutExtension(Image.imageFullFilePath);
                            }

                            // Web URLs are accepted without any check. A local path is accepted
                            // only if File.Exists finds it, and File.Exists returns false rather
                            // than throwing for bad or inaccessible paths. A relative path left
                            // unprefixed is resolved against the process working directory.
                            if (Image.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) || Image.imageFullFilePath.ToLower().StartsWith("https://".ToLower()) ||
                                File.Exists(Image.imageFullFilePath))
                            {
                                ImageList.Add(Image);
                            }
                            else
                            {
                                // A row whose file is not found is left out. A message with code 7
                                // is built from the image key and the resolved path.
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Image", 7,
                                                                "Key Image ID: " + Image.keyImageID + " File Path: " + Image.imageFullFilePath, DATA_SOURCE_INTERNAL_NAME);
                            }
                        }
                    }

                    // The map key names are renamed to the record field names in the column list,
                    // for example "imageTitle" to "title". Replace matches substrings and is
                    // case-sensitive, and "imageFileName" and "imageFileExtension" need no rename.
                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap).Replace("imageDescription", "description")
                                                                                           .Replace("imageTitle", "title")
                                                                                           .Replace("filePath", "imageFullFilePath"));

                    // Success is set even if every row was dropped for a missing file, in which
                    // case the record array is empty.
                    flagValidData = true;
                    ImageDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                                "Product Image", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception exceptionData)
                {
                    // Read errors, including a failure in the path or file checks that is not
                    // handled locally, end the whole image export here with code 4.
                    ImageDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                                "Product Image", 4, exceptionData.Message, DATA_SOURCE_INTERNAL_NAME);

                    ImageDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // The connection is closed once the read either finishes or fails inside the inner
                // try.
                sqlConnection.Close();
            }
            catch (Exception exceptionImage)
            {
                // Errors before the read is attempted are reported with code 3.
                ImageDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                            "Product Image", 3, exceptionImage.Message, DATA_SOURCE_INTERNAL_NAME);

                ImageDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // When set, the records hold only the rows that passed both the required-field check
            // and the file existence check.
            if (flagValidData)
            {
                ImageDocument.dataRecords = ImageList.ToArray();
                ImageDocument.configs = configs;
                ImageDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return ImageDocument;
        }

        #endregion

        #region Get Product Attachment Methods

        /// <summary>
        /// The getProductAttachments method retrieves the selected product attachments.
        /// </summary>
        /// <param name="adaptor">The parent connector adaptor object.</param>
        /// <param name="dataExport">The adaptor data export object from the runner program.</param>
        /// <param name="productAttachmentDirectory">The directory that relative product attachment file paths are based on.</param>
        /// <returns>Returns a product attachment document object.</returns>
        public static ESDocumentAttachment getProductAttachments(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string productAttachmentDirectory)
        {
            // Same starting state as the image export, with the "Product Attachment" label.
            ESDocumentAttachment AttachmentDocument = new ESDocumentAttachment(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                        adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attachment", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);


            // AttachmentList holds only attachments whose path is a web URL or whose local file
            // exists.
            List<ESDRecordAttachment> AttachmentList = new List<ESDRecordAttachment>();
            ESDRecordAttachment Attachment = null;

            // The flag gates the records, configs and success status as in the other exports.
            bool flagValidData = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();

            try
            {
                // The settings cast and connection build match the other exports.
                AdaptorDataSourceMSSQLServer adsMSSQLServer = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;
                System.Data.SqlClient.SqlConnectionStringBuilder sqlConnBuilder = new System.Data.SqlClient.SqlConnectionStringBuilder();
                sqlConnBuilder.DataSource = adsMSSQLServer.dataSourceLocation;
                sqlConnBuilder.InitialCatalog = adsMSSQLServer.dataSourceName;
                sqlConnBuilder.UserID = adsMSSQLServer.dataSourceUserName;
                sqlConnBuilder.Password = adsMSSQLServer.dataSourceUserPassword;

                System.Data.SqlClient.SqlConnection sqlConnection = new System.Data.SqlClient.SqlConnection(sqlConnBuilder.ConnectionString);
                // A failed Open sends control to the outer catch.
                sqlConnection.Open();

                try
                {
                    System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand(dataExport.builtDataQuery, sqlConnection);
                    // Each row goes through the same steps as in getProductImages, using the
                    // attachment field names.
                    System.Data.SqlClient.SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();

                    while (sqlDataReader.Read())
                    {
                        // The product ID, attachment ID and file path are all required. Any row
                        // missing one of them is skipped silently.
                        if (dataExport.exportFieldMap.ContainsKey("keyProductID") &&
                                (sqlDataReader[dataExport.getDataMappingFieldAlias("keyProductID")] != System.DBNull.Value) &&
                                dataExport.exportFieldMap.ContainsKey("keyAttachmentID") &&
                                    sqlDataReader[dataExport.getDataMappingFieldAlias("keyAttachmentID")] != System.DBNull.Value &&
                                dataExport.exportFieldMap.ContainsKey("filePath") &&
                                    sqlDataReader[dataExport.getDataMappingFieldAlias("filePath")] != System.DBNull.Value)
                        {
                            Attachment = new ESDRecordAttachment();
                            Attachment.keyProductID = sqlDataReader[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                            Attachment.keyAttachmentID = sqlDataReader[dataExport.getDataMappingFieldAlias("keyAttachmentID")].ToString().Trim();
                            // fullFilePath starts as the trimmed column value. The directory step
                            // below may prefix it.
                            Attachment.fullFilePath = sqlDataReader[dataExport.getDataMappingFieldAlias("filePath")].ToString().Trim();

                            // The map key "attachmentTitle" fills the record's title field. The
                            // config list below is renamed to match.
                            if (dataExport.exportFieldMap.ContainsKey("attachmentTitle") &&
                                    sqlDataReader[dataExport.getDataMappingFieldAlias("attachmentTitle")] != System.DBNull.Value)
                            {
                                Attachment.title = sqlDataReader[dataExport.getDataMappingFieldAlias("attachmentTitle")].ToString().Trim();
                            }

                            // "fileName" and "fileExtension" match the record field names, so they
                            // need no rename in the config list.
                            if (dataExport.exportFieldMap.ContainsKey("fileName") &&
                                    sqlDataReader[dataExport.getDataMappingFieldAlias("fileName")] != System.DBNull.Value)
                            {
                                Attachment.fileName = sqlDataReader[dataExport.getDataMappingFieldAlias("fileName")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("fileExtension") &&
                                    sqlDataReader[dataExport.getDataMappingFieldAlias("fileExtension")] != System.DBNull.Value)
                            {
                                Attachment.fileExtension = sqlDataReader[dataExport.getDataMappingFieldAlias("fileExtension")].ToString().Trim();
                            }

                            // A relative path is prefixed with the attachment directory by plain
                            // concatenation. A path stays as read when it starts with "/", "http://"
                            // or "https://", or has ":" as its second character. A path of two characters or fewer is
                            // always prefixed. A null directory leaves every path as read.
                            if (productAttachmentDirectory != null && !Attachment.fullFilePath.StartsWith("/") && !Attachment.fullFilePath.ToLower().StartsWith("http://".ToLower())
                                && !Attachment.fullFilePath.ToLower().StartsWith("https://".ToLower()) && (Attachment.fullFilePath.Length <= 2 || Attachment.fullFilePath.Substring(1, 1) != ":"))
                            {
                                Attachment.fullFilePath = productAttachmentDirectory + Attachment.fullFilePath;
                            }

                            // With path "D:\docs\spec.pdf" the extension is ".pdf", stored as
                            // "pdf". It is derived only when none was read from the row.
                            if (String.IsNullOrWhiteSpace(Attachment.fileExtension))
                            {
                                Attachment.fileExtension = Path.GetExtension(Attachment.fullFilePath).Replace(".", "");
                            }

                            // For "D:\docs\spec.pdf" this gives "spec". It is derived from the
                            // path after any prefixing.
                            if (String.IsNullOrWhiteSpace(Attachment.fileName))
                            {
                                Attachment.fileName = Path.GetFileNameWithoutExtension(Attachment.fullFilePath);
                            }

                            // As with images, URLs skip the existence check, and local files must
                            // be found by File.Exists.
                            if (Attachment.fullFilePath.ToLower().StartsWith("http://".ToLower()) || Attachment.fullFilePath.ToLower().StartsWith("https://".ToLower()) ||
                                File.Exists(Attachment.fullFilePath))
                            {
                                AttachmentList.Add(Attachment);
                            }
                            else
                            {
                                // A missing local file drops the row. A message with code 7 is
                                // built from the attachment key and path.
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attachment", 7,
                                                                "Key Attachment ID: " + Attachment.keyAttachmentID + " File Path: " + Attachment.fullFilePath, DATA_SOURCE_INTERNAL_NAME);
                            }
                        }
                    }

                    // Renaming "attachmentTitle" to "title" and "filePath" to "fullFilePath" lines
                    // the column list up with the attachment record's field names.
                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap).Replace("attachmentTitle", "title")
                                                                                           .Replace("filePath", "fullFilePath"));

                    // Success is set even if every row was filtered out, so an empty array is a
                    // valid result.
                    flagValidData = true;
                    AttachmentDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                                    "Product Attachment", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception exceptionData)
                {
                    // Query or read failures are reported with code 4 and the exception text.
                    AttachmentDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                                    "Product Attachment", 4, exceptionData.Message, DATA_SOURCE_INTERNAL_NAME);

                    AttachmentDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Close runs after the success path or the inner catch.
                sqlConnection.Close();
            }
            catch (Exception exceptionAttachment)
            {
                // Cast, connection-build and Open failures are reported with code 3 and a
                // configuration status.
                AttachmentDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                                "Product Attachment", 3, exceptionAttachment.Message, DATA_SOURCE_INTERNAL_NAME);

                AttachmentDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (flagValidData)
            {
                // When set, the records include only attachments that passed both the
                // required-field check and the existence check.
                AttachmentDocument.dataRecords = AttachmentList.ToArray();
                AttachmentDocument.configs = configs;
                AttachmentDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return AttachmentDocument;
        }

        #endregion
    }
}
