/*
 * Exports product account pricing, categories, category and category tree images, product flags,
 * kits, stock quantities and sales representatives, all by one shared pattern. Each method looks
 * up its named entries in adaptorDataMappingList and switches on the data source type of its main
 * mapping. It then hands the mappings to a static exporter for CSV, MS SQL Server, ODBC, SQLite or
 * the JSON web service, or fetches a finished document over HTTP. Every method starts from a
 * document marked RESULT_ERROR_UNKNOWN with an empty record array, so an early return still hands
 * back a complete document. When no case of the switch runs, the document is marked as a connector
 * configuration error. JSON web service exports run inside a data source session that is created
 * before the export and destroyed after it.
 */
using System.Data.Odbc;

using EcommerceStandardsDocuments;
using ConnectorLibrary;
using Microsoft.SqlServer.Server;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;


namespace AdaptorGeneric1
{
    public partial class AdaptorGeneric1 : Adaptor
    {
        /// <summary>
        /// Returns pricing per customer account. Only the "productaccountpricing" mapping decides
        /// which data source type is used. The "productaccountpricinggroup" mapping is only passed
        /// along to the non-HTTP exporters, so it may be null when that key is absent.
        /// </summary>
        public override ESDocumentPrice getProductAccountPricing()
        {            
             //Declare Document.
            ESDocumentPrice document = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 5, ""), new ESDRecordPrice[0], null);
            // Set only inside a case of the switch below. It stays false when the main mapping is
            // missing, has no data source, or names a type no case handles, and that leads to the
            // configuration error at the end.
            bool datasourceFound = false;
            AdaptorDataMapping adaptorDataMappingMain = null;
            AdaptorDataMapping adaptorDataMappingGroup = null;
            // Filled only by createDataSourceSession in the JSON web service case; no other case
            // reads it.
            string dataSourceSessionID = "";


            //Obtain correct Data mapping.
            if (adaptorDataMappingList.ContainsKey("productaccountpricing"))
            {
                // Testing ContainsKey first leaves the mapping null when the key is absent, rather
                // than indexing a missing key. The null check before the switch then catches it.
                adaptorDataMappingMain = adaptorDataMappingList["productaccountpricing"];
            }

            //Obtain correct Data mapping.
            if (adaptorDataMappingList.ContainsKey("productaccountpricinggroup"))
            {
                // The group mapping is optional: when its key is missing, null is handed on to the
                // exporters and no error is raised here.
                adaptorDataMappingGroup = adaptorDataMappingList["productaccountpricinggroup"];
            }

            //Make sure the mapping is valid and has a data source.
            if (adaptorDataMappingMain != null && adaptorDataMappingMain.adaptorDataSource != null)
            {
                // The stored integer ID is compared against the DataSourceTypes enum values cast
                // to int. A mapping whose ID matches none of the six cases falls through with
                // datasourceFound still false and ends as
                // RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION.
                switch (adaptorDataMappingMain.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        {
                            datasourceFound = true;
                            // The exporter's document replaces the default one as returned. Unlike
                            // the HTTP case, no message, version or record count is set on it
                            // here.
                            document = AdaptorDataSourceTypeCSV.getProductCustomerAccountPricing(this, adaptorDataMappingMain, adaptorDataMappingGroup);
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        {
                            datasourceFound = true;

                            string message = "";
                            // Both variables are passed as out arguments below, so the callee must
                            // assign them and these starting values are always replaced.
                            int returnCode = 3;

                            // The wrapper is built around the current default document before the
                            // request is made.
                            AdaptorDataSourceTypeESDocument<ESDocumentPrice> datasource = new AdaptorDataSourceTypeESDocument<ESDocumentPrice>(document);
                            // Only the main mapping goes into the HTTP request; the group mapping
                            // plays no part in this case.
                            document = datasource.requestESDocumentOverHTTP(this, adaptorDataMappingMain, "Product Customer Account Pricing", out message, out returnCode);
                            // The message returned by the request replaces any message the
                            // received document carried.
                            document.message = message;
                            // Every document fetched over HTTP is stamped with version 1.5,
                            // whatever version it arrived with.
                            document.version = 1.5M;
                            // Recounted from the records actually received: 25 records give 25,
                            // and a null record array gives 0 instead of failing on Length.
                            document.totalDataRecords = document.dataRecords != null ? document.dataRecords.Length : 0;

                            // Only a return code of 1 is logged here, at debug level and with the
                            // count just computed. Any other code leaves no log entry from this
                            // method.
                            if (returnCode == 1)
                            {
                                datasource.logConnectorMessage("Product Customer Account Pricing", AdaptorDataSourceTypeESDocument<ESDocumentPrice>.MESSAGE_TYPE_REQUEST_SUCCESS, "", returnCode, document.totalDataRecords, MessageLogEvent.DEBUG);
                            }
                        }
                        break;


                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                        {
                            datasourceFound = true;
                            document = AdaptorDataSourceTypeMSSQLServer.getProductCustomerAccountPricing(this, adaptorDataMappingMain, adaptorDataMappingGroup);
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        {
                            datasourceFound = true;
                            document = AdaptorDataSourceTypeODBC.getProductCustomerAccountPricing(this, adaptorDataMappingMain, adaptorDataMappingGroup);
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                        {
                            datasourceFound = true;
                            // Opens a session first; its ID comes back through the out parameter
                            // and is needed by the exporter below.
                            ESDocument webResult = this.createDataSourceSession(out dataSourceSessionID);

                            // The export runs only when the session was created successfully.
                            if (webResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                            {
                                document = AdaptorDataSourceTypeWSJSONDataExporter.getProductCustomerAccountPricing(this, adaptorDataMappingMain, adaptorDataMappingGroup, dataSourceSessionID);
                                // Destroyed only after the exporter returns, because the exporter
                                // uses this session ID while it reads.
                                this.destroyDataSourceSession(dataSourceSessionID);
                            }
                            else
                            {
                                // Returns at once and skips the configuration check at the end.
                                // The caller gets the default document still marked
                                // RESULT_ERROR_UNKNOWN with its first message, and the session
                                // result's own status is not copied onto it.
                                return document;
                            }
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                        {
                            datasourceFound = true;

                            document = AdaptorDataSourceTypeSQLiteDB.getProductCustomerAccountPricing(this, adaptorDataMappingMain, adaptorDataMappingGroup);
                        }
                        break;
                }
            }

            //Return appropriate responses to controller.
            if (datasourceFound == false)
            {
                // Replaces the message built at the start with one built from the same connector
                // names and label, but with 6 in place of 5.
                document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 6, "");
                // The record array is still the empty one from the start, so the caller gets no
                // records with this status.
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Carries whichever document the matching case produced, or the default one marked as
            // a configuration error.
            return document;
        }

        /// <summary>
        /// Returns categories. Only the "category" mapping chooses the data source type. The
        /// "categoryproduct" and "exportcategorytree" mappings are passed to every non-HTTP
        /// exporter and may each be null.
        /// </summary>
        public override ESDocumentCategory getCategories()
        {
            //Declare Document.
            ESDocumentCategory document = new ESDocumentCategory(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Category", 5, ""), new ESDRecordCategory[0], null);
            // Stays false unless a case below runs, as in the other export methods of this class.
            bool datasourceFound = false;
            AdaptorDataMapping adaptorDataMappingCategory = null;
            AdaptorDataMapping adaptorDataMappingCategoryProduct = null;
            AdaptorDataMapping adaptorDataMappingCategoryTree = null;
            string dataSourceSessionID = "";


            //Obtain correct Data mapping.
            if (adaptorDataMappingList.ContainsKey("category"))
            {
                adaptorDataMappingCategory = adaptorDataMappingList["category"];
            }

            //Obtain correct Data mapping.
            if (adaptorDataMappingList.ContainsKey("categoryproduct"))
            {
                // Optional; left null when the key is absent and passed on unchanged.
                adaptorDataMappingCategoryProduct = adaptorDataMappingList["categoryproduct"];
            }

            //Obtain correct Data mapping.
            if (adaptorDataMappingList.ContainsKey("exportcategorytree"))
            {
                // Optional in the same way; the exporters receive null when the tree mapping is
                // not configured.
                adaptorDataMappingCategoryTree = adaptorDataMappingList["exportcategorytree"];
            }

            //Make sure the mapping is valid and has a data source.
            if (adaptorDataMappingCategory != null && adaptorDataMappingCategory.adaptorDataSource != null)
            {
                // Only the category mapping's data source is consulted. The product and tree
                // mappings could name other source types, but that has no effect on which case
                // runs.
                switch (adaptorDataMappingCategory.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        {
                            datasourceFound = true;
                            // The CSV exporter receives all three mappings together, in category,
                            // product, tree order; the other exporters use the same order.
                            document = AdaptorDataSourceTypeCSV.getCategories(this, adaptorDataMappingCategory, adaptorDataMappingCategoryProduct, adaptorDataMappingCategoryTree);
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        {
                            datasourceFound = true;

                            string message = "";
                            int returnCode = 3;

                            AdaptorDataSourceTypeESDocument<ESDocumentCategory> datasource = new AdaptorDataSourceTypeESDocument<ESDocumentCategory>(document);
                            // The HTTP request uses the category mapping alone; the product and
                            // tree mappings are not sent.
                            document = datasource.requestESDocumentOverHTTP(this, adaptorDataMappingCategory, "Category", out message, out returnCode);
                            document.message = message;
                            document.version = 1.5M;
                            // Counted from the received array; null gives 0.
                            document.totalDataRecords = document.dataRecords != null ? document.dataRecords.Length : 0;

                            // A success entry is written to the log only for return code 1.
                            if (returnCode == 1)
                            {
                                datasource.logConnectorMessage("Category", AdaptorDataSourceTypeESDocument<ESDocumentCategory>.MESSAGE_TYPE_REQUEST_SUCCESS, "", returnCode, document.totalDataRecords, MessageLogEvent.DEBUG);
                            }
                        }
                        break;


                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                        {
                            datasourceFound = true;
                            document = AdaptorDataSourceTypeMSSQLServer.getCategories(this, adaptorDataMappingCategory, adaptorDataMappingCategoryProduct, adaptorDataMappingCategoryTree);
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        {
                            datasourceFound = true;
                            document = AdaptorDataSourceTypeODBC.getCategories(this, adaptorDataMappingCategory, adaptorDataMappingCategoryProduct, adaptorDataMappingCategoryTree);
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                        {
                            datasourceFound = true;
                            // The session must exist before the JSON exporter runs, because its ID
                            // is the exporter's last argument.
                            ESDocument webResult = this.createDataSourceSession(out dataSourceSessionID);

                            if (webResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                            {
                                document = AdaptorDataSourceTypeWSJSONDataExporter.getCategories(this, adaptorDataMappingCategory, adaptorDataMappingCategoryProduct, adaptorDataMappingCategoryTree, dataSourceSessionID);
                                // Closed once the exporter has returned with the document.
                                this.destroyDataSourceSession(dataSourceSessionID);
                            }
                            else
                            {
                                // A failed session leaves the default unknown-error document,
                                // which is returned without the configuration-error message.
                                return document;
                            }
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                        {
                            datasourceFound = true;

                            document = AdaptorDataSourceTypeSQLiteDB.getCategories(this, adaptorDataMappingCategory, adaptorDataMappingCategoryProduct, adaptorDataMappingCategoryTree);
                        }
                        break;
                }
            }

            //Return appropriate responses to controller.
            if (datasourceFound == false)
            {
                // Reached only when the switch matched no case or the category mapping or its
                // source was missing.
                document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Category", 6, "");
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return document;
        }

        /// <summary>
        /// Returns category images from the single "exportcategoryimage" mapping. Every non-HTTP
        /// exporter also receives the adaptor property "CategoryImageDirectory".
        /// </summary>
        public override ESDocumentImage getCategoryImages()
        {
            //Declare Document.
            ESDocumentImage document = new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Category Image", 5, ""), new ESDRecordImage[0], null);
            // Stays false unless one of the cases below runs.
            bool datasourceFound = false;
            AdaptorDataMapping adaptorDataMappingCategoryImages = null;
            string dataSourceSessionID = "";


            //Obtain correct Data mapping.
            if (adaptorDataMappingList.ContainsKey("exportcategoryimage"))
            {
                // With no such key the mapping stays null and the method ends in the configuration
                // error.
                adaptorDataMappingCategoryImages = adaptorDataMappingList["exportcategoryimage"];
            }

           

            //Make sure the mapping is valid and has a data source.
            if (adaptorDataMappingCategoryImages != null && adaptorDataMappingCategoryImages.adaptorDataSource != null)
            {
                switch (adaptorDataMappingCategoryImages.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        {
                            datasourceFound = true;
                            // The directory property is looked up at the moment of the call and
                            // handed to the exporter together with the mapping.
                            document = AdaptorDataSourceTypeCSV.getCategoryImages(this, adaptorDataMappingCategoryImages, properties.getAdaptorProperty("CategoryImageDirectory"));
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        {
                            datasourceFound = true;

                            string message = "";
                            int returnCode = 3;

                            AdaptorDataSourceTypeESDocument<ESDocumentImage> datasource = new AdaptorDataSourceTypeESDocument<ESDocumentImage>(document);
                            // The HTTP request receives no image directory; only the non-HTTP
                            // exporters get one.
                            document = datasource.requestESDocumentOverHTTP(this, adaptorDataMappingCategoryImages, "Category Image", out message, out returnCode);
                            document.message = message;
                            document.version = 1.5M;
                            // Counted from the records received, 0 when the array is null.
                            document.totalDataRecords = document.dataRecords != null ? document.dataRecords.Length : 0;

                            // Success is logged only for return code 1.
                            if (returnCode == 1)
                            {
                                datasource.logConnectorMessage("Category Image", AdaptorDataSourceTypeESDocument<ESDocumentImage>.MESSAGE_TYPE_REQUEST_SUCCESS, "", returnCode, document.totalDataRecords, MessageLogEvent.DEBUG);
                            }
                        }
                        break;


                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                        {
                            datasourceFound = true;
                            // The same "CategoryImageDirectory" property is passed as in the CSV
                            // case.
                            document = AdaptorDataSourceTypeMSSQLServer.getCategoryImages(this, adaptorDataMappingCategoryImages, properties.getAdaptorProperty("CategoryImageDirectory"));
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        {
                            datasourceFound = true;
                            document = AdaptorDataSourceTypeODBC.getCategoryImages(this, adaptorDataMappingCategoryImages, properties.getAdaptorProperty("CategoryImageDirectory"));
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                        {
                            datasourceFound = true;
                            // Opens the session whose ID the exporter below needs.
                            ESDocument webResult = this.createDataSourceSession(out dataSourceSessionID);

                            if (webResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                            {
                                // The session ID follows the directory argument.
                                document = AdaptorDataSourceTypeWSJSONDataExporter.getCategoryImages(this, adaptorDataMappingCategoryImages, properties.getAdaptorProperty("CategoryImageDirectory"), dataSourceSessionID);
                                // Destroyed after the export, since the exporter reads through it.
                                this.destroyDataSourceSession(dataSourceSessionID);
                            }
                            else
                            {
                                // Returns the default unknown-error document and skips the
                                // configuration check.
                                return document;
                            }
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                        {
                            datasourceFound = true;
                            document = AdaptorDataSourceTypeSQLiteDB.getCategoryImages(this, adaptorDataMappingCategoryImages, properties.getAdaptorProperty("CategoryImageDirectory"));
                        }
                        break;
                }
            }

            //Return appropriate responses to controller.
            if (datasourceFound == false)
            {
                // Marks a missing or unusable "exportcategoryimage" mapping.
                document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Category Image", 6, "");
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return document;
        }

        /// <summary>
        /// Returns category tree images. It mirrors the category image export but uses the
        /// "exportcategorytreeimage" mapping and the "CategoryTreeImageDirectory" property.
        /// </summary>
        public override ESDocumentImage getCategoryTreeImages()
        {          
            //Declare Document.
            ESDocumentImage document = new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 5, ""), new ESDRecordImage[0], null);
            // Stays false unless one of the cases below runs.
            bool datasourceFound = false;
            AdaptorDataMapping adaptorDataMappingCategoryTreeImages = null;
            string dataSourceSessionID = "";


            //Obtain correct Data mapping.
            if (adaptorDataMappingList.ContainsKey("exportcategorytreeimage"))
            {
                // Without this key the method returns the configuration error.
                adaptorDataMappingCategoryTreeImages = adaptorDataMappingList["exportcategorytreeimage"];
            }



            //Make sure the mapping is valid and has a data source.
            if (adaptorDataMappingCategoryTreeImages != null && adaptorDataMappingCategoryTreeImages.adaptorDataSource != null)
            {
                // Selects the exporter from the tree image mapping's source type.
                switch (adaptorDataMappingCategoryTreeImages.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        {
                            datasourceFound = true;
                            // Uses the tree image directory, a separate property from the one the
                            // category image export reads.
                            document = AdaptorDataSourceTypeCSV.getCategoryTreeImages(this, adaptorDataMappingCategoryTreeImages, properties.getAdaptorProperty("CategoryTreeImageDirectory"));
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        {
                            datasourceFound = true;

                            string message = "";
                            int returnCode = 3;

                            AdaptorDataSourceTypeESDocument<ESDocumentImage> datasource = new AdaptorDataSourceTypeESDocument<ESDocumentImage>(document);
                            // The HTTP case sends only the mapping and its label, with no
                            // directory.
                            document = datasource.requestESDocumentOverHTTP(this, adaptorDataMappingCategoryTreeImages, "Category Tree Image", out message, out returnCode);
                            document.message = message;
                            document.version = 1.5M;
                            // Counted from the records received, 0 when the array is null.
                            document.totalDataRecords = document.dataRecords != null ? document.dataRecords.Length : 0;

                            if (returnCode == 1)
                            {
                                datasource.logConnectorMessage("Category Tree Image", AdaptorDataSourceTypeESDocument<ESDocumentImage>.MESSAGE_TYPE_REQUEST_SUCCESS, "", returnCode, document.totalDataRecords, MessageLogEvent.DEBUG);
                            }
                        }
                        break;


                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                        {
                            datasourceFound = true;
                            // Gets the same "CategoryTreeImageDirectory" property as the CSV case.
                            document = AdaptorDataSourceTypeMSSQLServer.getCategoryTreeImages(this, adaptorDataMappingCategoryTreeImages, properties.getAdaptorProperty("CategoryTreeImageDirectory"));
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        {
                            datasourceFound = true;
                            document = AdaptorDataSourceTypeODBC.getCategoryTreeImages(this, adaptorDataMappingCategoryTreeImages, properties.getAdaptorProperty("CategoryTreeImageDirectory"));
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                        {
                            datasourceFound = true;
                            // A session is created first; its ID is set through the out parameter.
                            ESDocument webResult = this.createDataSourceSession(out dataSourceSessionID);

                            if (webResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                            {
                                // The session ID is the last argument, after the directory.
                                document = AdaptorDataSourceTypeWSJSONDataExporter.getCategoryTreeImages(this, adaptorDataMappingCategoryTreeImages, properties.getAdaptorProperty("CategoryTreeImageDirectory"), dataSourceSessionID);
                                this.destroyDataSourceSession(dataSourceSessionID);
                            }
                            else
                            {
                                // Returns the default unknown-error document without the
                                // configuration-error message.
                                return document;
                            }
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                        {
                            datasourceFound = true;
                            document = AdaptorDataSourceTypeSQLiteDB.getCategoryTreeImages(this, adaptorDataMappingCategoryTreeImages, properties.getAdaptorProperty("CategoryTreeImageDirectory"));
                        }
                        break;
                }
            }

            //Return appropriate responses to controller.
            if (datasourceFound == false)
            {
                // Marks a missing or unusable "exportcategorytreeimage" mapping.
                document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 6, "");
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return document;
        }

        /// <summary>
        /// Returns product flag mappings. The "flagproduct" mapping chooses the data source type,
        /// and the "flag" mapping is only passed along to the exporters, so it may be null.
        /// </summary>
        public override ESDocumentFlag getProductFlagMappings()
        {            
             //Declare Document.
            ESDocumentFlag document = new ESDocumentFlag(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Flag", 5, ""), new ESDRecordFlagMapping[0], null);
            // Stays false unless one of the cases below runs.
            bool datasourceFound = false;
            AdaptorDataMapping adaptorDataMappingFlaggedProduct = null;
            AdaptorDataMapping adaptorDataMappingFlag = null;
            string dataSourceSessionID = "";


            //Obtain correct Data mapping.
            if (adaptorDataMappingList.ContainsKey("flagproduct"))
            {
                // The flagged product mapping is required; without it the method ends in the
                // configuration error.
                adaptorDataMappingFlaggedProduct = adaptorDataMappingList["flagproduct"];
            }
           
            //Obtain correct Data mapping.
            if (adaptorDataMappingList.ContainsKey("flag"))
            {
                // Optional; null is passed on when the key is absent.
                adaptorDataMappingFlag = adaptorDataMappingList["flag"];
            }
            

            //Make sure the mapping is valid and has a data source.
            if (adaptorDataMappingFlaggedProduct != null && adaptorDataMappingFlaggedProduct.adaptorDataSource != null)
            {
                // Only the flagged product mapping's source type is tested; the flag mapping's
                // data source is never checked.
                switch (adaptorDataMappingFlaggedProduct.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        {
                            datasourceFound = true;
                            // Every non-HTTP exporter takes the flagged product mapping first and
                            // the flag mapping second.
                            document = AdaptorDataSourceTypeCSV.getFlaggedProducts(this, adaptorDataMappingFlaggedProduct, adaptorDataMappingFlag);
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        {
                            datasourceFound = true;

                            string message = "";
                            int returnCode = 3;

                            // The wrapper starts from the default flag document before the
                            // request.
                            AdaptorDataSourceTypeESDocument<ESDocumentFlag> datasource = new AdaptorDataSourceTypeESDocument<ESDocumentFlag>(document);
                            // Here the HTTP request is made with the flagged product mapping,
                            // whose data source type the switch above chose this case by.
                            document = datasource.requestESDocumentOverHTTP(this, adaptorDataMappingFlaggedProduct, "Flag", out message, out returnCode);
                            // The message from the request replaces any message the received
                            // document carried.
                            document.message = message;
                            document.version = 1.5M;
                            // Counted from the records received, 0 when the array is null.
                            document.totalDataRecords = document.dataRecords != null ? document.dataRecords.Length : 0;

                            if (returnCode == 1)
                            {
                                // Success is logged only for return code 1.
                                datasource.logConnectorMessage("Flag", AdaptorDataSourceTypeESDocument<ESDocumentFlag>.MESSAGE_TYPE_REQUEST_SUCCESS, "", returnCode, document.totalDataRecords, MessageLogEvent.DEBUG);
                            }
                        }
                        break;


                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                        {
                            datasourceFound = true;
                            document = AdaptorDataSourceTypeMSSQLServer.getFlaggedProducts(this, adaptorDataMappingFlaggedProduct, adaptorDataMappingFlag);
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        {
                            datasourceFound = true;
                            document = AdaptorDataSourceTypeODBC.getFlaggedProducts(this, adaptorDataMappingFlaggedProduct, adaptorDataMappingFlag);
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                        {
                        datasourceFound = true;
                            // Opens the session the JSON exporter reads through.
                            ESDocument webResult = this.createDataSourceSession(out dataSourceSessionID);

                        if (webResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                        {
                            // Both flag mappings and the session ID go to the exporter.
                            document = AdaptorDataSourceTypeWSJSONDataExporter.getFlaggedProducts(this, adaptorDataMappingFlaggedProduct, adaptorDataMappingFlag, dataSourceSessionID);
                            // Destroyed after the export finishes.
                            this.destroyDataSourceSession(dataSourceSessionID);
                        }
                        else
                        {
                            // Returns the default unknown-error document and skips the
                            // configuration check.
                            return document;
                        }
                    }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                        {
                            datasourceFound = true;

                            document = AdaptorDataSourceTypeSQLiteDB.getFlaggedProducts(this, adaptorDataMappingFlaggedProduct, adaptorDataMappingFlag);
                        }
                        break;
                }
            }

            //Return appropriate responses to controller.
            if (datasourceFound == false)
            {
                // Marks a missing "flagproduct" mapping or one with no usable data source.
                document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Flag", 6, "");
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return document;
        }
        /// <summary>
        /// Returns product kits, the components of kit products, from the single "productkit"
        /// mapping.
        /// </summary>
        public override ESDocumentKit getProductKits()
        {           
             //Declare Document.
            ESDocumentKit document = new ESDocumentKit(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Kit", 5, ""), new ESDRecordKitComponent[0], null);
            // Stays false unless one of the cases below runs.
            bool datasourceFound = false;
            AdaptorDataMapping adaptorDataMappingKit = null;
            string dataSourceSessionID = "";


            //Obtain correct Data mapping.
            if (adaptorDataMappingList.ContainsKey("productkit"))
            {
                // Without this key the method returns the configuration error.
                adaptorDataMappingKit = adaptorDataMappingList["productkit"];
            }
            

            //Make sure the mapping is valid and has a data source.
            if (adaptorDataMappingKit != null && adaptorDataMappingKit.adaptorDataSource != null)
            {
                // Selects the exporter from the kit mapping's source type.
                switch (adaptorDataMappingKit.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        {
                            datasourceFound = true;
                            // Every non-HTTP exporter receives only this one mapping.
                            document = AdaptorDataSourceTypeCSV.getKits(this, adaptorDataMappingKit);
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        {
                            datasourceFound = true;

                            string message = "";
                            int returnCode = 3;

                            AdaptorDataSourceTypeESDocument<ESDocumentKit> datasource = new AdaptorDataSourceTypeESDocument<ESDocumentKit>(document);
                            // The HTTP request uses the same kit mapping.
                            document = datasource.requestESDocumentOverHTTP(this, adaptorDataMappingKit, "Kit", out message, out returnCode);
                            document.message = message;
                            document.version = 1.5M;
                            // Counted from the records received, 0 when the array is null.
                            document.totalDataRecords = document.dataRecords != null ? document.dataRecords.Length : 0;

                            if (returnCode == 1)
                            {
                                // Success is logged only for return code 1.
                                datasource.logConnectorMessage("Kit", AdaptorDataSourceTypeESDocument<ESDocumentKit>.MESSAGE_TYPE_REQUEST_SUCCESS, "", returnCode, document.totalDataRecords, MessageLogEvent.DEBUG);
                            }
                        }
                        break;


                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                        {
                            datasourceFound = true;
                            document = AdaptorDataSourceTypeMSSQLServer.getKits(this, adaptorDataMappingKit);
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        {
                            datasourceFound = true;
                            document = AdaptorDataSourceTypeODBC.getKits(this, adaptorDataMappingKit);
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                        {
                            datasourceFound = true;
                            // Opens the session needed for the JSON export.
                            ESDocument webResult = this.createDataSourceSession(out dataSourceSessionID);

                            if (webResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                            {
                                // The session ID follows the kit mapping.
                                document = AdaptorDataSourceTypeWSJSONDataExporter.getKits(this, adaptorDataMappingKit, dataSourceSessionID);
                                // Closed once the exporter has returned.
                                this.destroyDataSourceSession(dataSourceSessionID);
                            }
                            else
                            {
                                // Returns the default unknown-error document without the
                                // configuration-error message.
                                return document;
                            }
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                        {
                            datasourceFound = true;

                            document = AdaptorDataSourceTypeSQLiteDB.getKits(this, adaptorDataMappingKit);
                        }
                        break;
                }
            }

            //Return appropriate responses to controller.
            if (datasourceFound == false)
            {
                // Marks a missing or unusable "productkit" mapping.
                document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Kit", 6, "");
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return document;
        }

        /// <summary>
        /// Returns stock quantities from the "productstock" mapping. keyProductID and obtainAll are
        /// passed to every exporter as separate arguments; the HTTP case gets them packed into a
        /// JSON object instead.
        /// </summary>
        public override ESDocumentStockQuantity getProductStockQuantities(string keyProductID, string obtainAll)
        {
            //Declare Document.
            ESDocumentStockQuantity document = new ESDocumentStockQuantity(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 5, ""), new ESDRecordStockQuantity[0], null);
            // Stays false unless one of the cases below runs.
            bool datasourceFound = false;
            AdaptorDataMapping adaptorDataMappingProductStockQuantity = null;
            string dataSourceSessionID = "";


            //Obtain correct Data mapping.
            if (adaptorDataMappingList.ContainsKey("productstock"))
            {
                // Without this key the method returns the configuration error.
                adaptorDataMappingProductStockQuantity = adaptorDataMappingList["productstock"];
            }

            // A null product key becomes an empty string, so the JSON object and the exporters
            // always receive a string. obtainAll is passed on as given, without this step.
            if (keyProductID == null)
            {
                keyProductID = "";
            }

            // Built once before the switch and used only by the HTTP case. It holds
            // dataSourceSessionID as it is at this point; the JSON web service case creates its
            // session later and does not update this object.
            JObject esDMapping = new JObject();
            // JObject.Add throws on a duplicate property name, so each of the four keys is added
            // exactly once.
            esDMapping.Add("keyProductID", keyProductID);
            esDMapping.Add("obtainAll", obtainAll);
            esDMapping.Add("dataSourceSessionID", dataSourceSessionID);
            esDMapping.Add("lastKeyRecordID", "");

            

            //Make sure the mapping is valid and has a data source.
            if (adaptorDataMappingProductStockQuantity != null && adaptorDataMappingProductStockQuantity.adaptorDataSource != null)
            {
                // Selects the exporter from the stock mapping's source type.
                switch (adaptorDataMappingProductStockQuantity.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        {
                            datasourceFound = true;
                            // The product key has already been normalised by the time it reaches
                            // the exporter.
                            document = AdaptorDataSourceTypeCSV.getProductStockQuantities(this, adaptorDataMappingProductStockQuantity, keyProductID, obtainAll);
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        {
                            datasourceFound = true;

                            string message = "";
                            int returnCode = 3;

                            AdaptorDataSourceTypeESDocument<ESDocumentStockQuantity> datasource = new AdaptorDataSourceTypeESDocument<ESDocumentStockQuantity>(document);
                            // This overload also takes the JSON object of request values, which
                            // the other HTTP exports do not pass.
                            document = datasource.requestESDocumentOverHTTP(this, adaptorDataMappingProductStockQuantity, "Product Stock Quantity", esDMapping, out message, out returnCode);
                            document.message = message;
                            document.version = 1.5M;
                            // Counted from the records received, 0 when the array is null.
                            document.totalDataRecords = document.dataRecords != null ? document.dataRecords.Length : 0;

                            if (returnCode == 1)
                            {
                                // Success is logged only for return code 1.
                                datasource.logConnectorMessage("Product Stock Quantity", AdaptorDataSourceTypeESDocument<ESDocumentStockQuantity>.MESSAGE_TYPE_REQUEST_SUCCESS, "", returnCode, document.totalDataRecords, MessageLogEvent.DEBUG);
                            }
                        }
                        break;


                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                        {
                            datasourceFound = true;
                            // Receives the same key and flag arguments as the CSV exporter.
                            document = AdaptorDataSourceTypeMSSQLServer.getProductStockQuantities(this, adaptorDataMappingProductStockQuantity, keyProductID, obtainAll);
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        {
                            datasourceFound = true;
                            document = AdaptorDataSourceTypeODBC.getProductStockQuantities(this, adaptorDataMappingProductStockQuantity, keyProductID, obtainAll);
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                        {
                            datasourceFound = true;
                            // Opens the session here, after the JSON object above was built.
                            ESDocument webResult = this.createDataSourceSession(out dataSourceSessionID);

                            if (webResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                            {
                                // The session ID is passed as a separate argument, after
                                // keyProductID and obtainAll.
                                document = AdaptorDataSourceTypeWSJSONDataExporter.getProductStockQuantities(this, adaptorDataMappingProductStockQuantity, keyProductID, obtainAll, dataSourceSessionID);
                                // Destroyed after the stock export returns.
                                this.destroyDataSourceSession(dataSourceSessionID);
                            }
                            else
                            {
                                // Returns the default unknown-error document and skips the
                                // configuration check.
                                return document;
                            }
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                        {
                            datasourceFound = true;

                            document = AdaptorDataSourceTypeSQLiteDB.getProductStockQuantities(this, adaptorDataMappingProductStockQuantity, keyProductID, obtainAll);
                        }
                        break;
                }
            }

            //Return appropriate responses to controller.
            if (datasourceFound == false)
            {
                // Marks a missing or unusable "productstock" mapping.
                document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 6, "");
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return document;
        }

        /// <summary>
        /// Returns sales representatives from the single "salesrep" mapping.
        /// </summary>
        public override ESDocumentSalesRep getSalesReps()
        {
            //Declare Document.
            ESDocumentSalesRep document = new ESDocumentSalesRep(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sales Representative", 5, ""), new ESDRecordSalesRep[0], null);
            // Stays false unless one of the cases below runs.
            bool datasourceFound = false;
            AdaptorDataMapping adaptorDataMappingSalesRep = null;
            string dataSourceSessionID = "";


            //Obtain correct Data mapping.
            if (adaptorDataMappingList.ContainsKey("salesrep"))
            {
                // Without this key the method ends in the configuration error.
                adaptorDataMappingSalesRep = adaptorDataMappingList["salesrep"];
            }



            //Make sure the mapping is valid and has a data source.
            if (adaptorDataMappingSalesRep != null && adaptorDataMappingSalesRep.adaptorDataSource != null)
            {
                // Selects the exporter from the sales rep mapping's source type.
                switch (adaptorDataMappingSalesRep.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        {
                            datasourceFound = true;
                            // Every non-HTTP exporter receives only this mapping.
                            document = AdaptorDataSourceTypeCSV.getSalesReps(this, adaptorDataMappingSalesRep);
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        {
                            datasourceFound = true;

                            string message = "";
                            int returnCode = 3;

                            AdaptorDataSourceTypeESDocument<ESDocumentSalesRep> datasource = new AdaptorDataSourceTypeESDocument<ESDocumentSalesRep>(document);
                            // The HTTP request uses the same mapping.
                            document = datasource.requestESDocumentOverHTTP(this, adaptorDataMappingSalesRep, "Sales Representative", out message, out returnCode);
                            document.message = message;
                            document.version = 1.5M;
                            // Counted from the records received, 0 when the array is null.
                            document.totalDataRecords = document.dataRecords != null ? document.dataRecords.Length : 0;

                            if (returnCode == 1)
                            {
                                // Success is logged only for return code 1.
                                datasource.logConnectorMessage("Sales Representative", AdaptorDataSourceTypeESDocument<ESDocumentSalesRep>.MESSAGE_TYPE_REQUEST_SUCCESS, "", returnCode, document.totalDataRecords, MessageLogEvent.DEBUG);
                            }
                        }
                        break;


                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                        {
                            datasourceFound = true;
                            document = AdaptorDataSourceTypeMSSQLServer.getSalesReps(this, adaptorDataMappingSalesRep);
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        {
                            datasourceFound = true;
                            document = AdaptorDataSourceTypeODBC.getSalesReps(this, adaptorDataMappingSalesRep);
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                        {
                            datasourceFound = true;
                            // Opens the session needed for the JSON export.
                            ESDocument webResult = this.createDataSourceSession(out dataSourceSessionID);

                            if (webResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                            {
                                // The session ID follows the mapping.
                                document = AdaptorDataSourceTypeWSJSONDataExporter.getSalesReps(this, adaptorDataMappingSalesRep, dataSourceSessionID);
                                // Closed after the exporter returns.
                                this.destroyDataSourceSession(dataSourceSessionID);
                            }
                            else
                            {
                                // Returns the default unknown-error document without the
                                // configuration-error message.
                                return document;
                            }
                        }
                        break;

                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                        {
                            datasourceFound = true;

                            document = AdaptorDataSourceTypeSQLiteDB.getSalesReps(this, adaptorDataMappingSalesRep);
                        }
                        break;
                }
            }

            //Return appropriate responses to controller.
            if (datasourceFound == false)
            {
                // Marks a missing or unusable "salesrep" mapping.
                document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sales Representative", 6, "");
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Carries the matching case's document, or the default one marked as a configuration
            // error.
            return document;
        }
    }
}
