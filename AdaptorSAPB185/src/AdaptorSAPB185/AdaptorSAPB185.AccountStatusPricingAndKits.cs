/*
 * Reads customer account status, price levels, product prices and product kit components from an
 * SAP Business One SQL Server database and returns them as Ecommerce Standards documents. The
 * other overrides return empty documents marked as successful. Each reading method builds a
 * connection string from the adaptor properties, runs one query, maps reader rows into records and
 * reports the outcome through the document's resultStatus and message. A document starts as an
 * unknown error. An inner catch marks a processing failure, an outer catch marks a connection
 * failure, and records and configs are attached only after a local exportSuccessful flag has been
 * set. Apart from the account status query, the SQL and the column names come from
 * adaptorDataMappingList entries keyed "pricelevel", "productpricing" and "productkit".
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SqlClient;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorSAPB185
{
    public partial class AdaptorSAPB185 : Adaptor
    {
        //customer account status retrieval to check the balance against credit limit
        public override ESDocumentCustomerAccount getCustomerAccountStatus(string keyCustomerAccountID, string checkOnHold, string checkBalance, string checkTerms)
        {
            // Looks up one customer by CardCode and reports its balance, hold state and payment
            // terms. At most one row is read, so a second row with the same CardCode would not add
            // a record.
            MessageLogEvent.addMessage("SAPB185 Connector", "Request called to get user account status for account ID:" + keyCustomerAccountID + " in SAPB185.", "", MessageLogEvent.DEBUG);
            // create the returned document with an unknown error set by default and no data records

            ESDocumentCustomerAccount responseObject = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to get the user account status from the accounting system. Please inform us of this issue.", null, null);
            // create a list to contain the account status data records
            List<ESDRecordCustomerAccount> accountRecords = new List<ESDRecordCustomerAccount>();
            // Holds the record built from the first returned row and stays null when no customer
            // matches.
            ESDRecordCustomerAccount accountRecord = null;
            // Becomes true only when the query and the row mapping finish without an exception. At
            // the end it decides whether the records replace the default error.
            bool exportSuccessful = false;

            // also create a list to contain the default document configs
            Dictionary<string, string> documentConfigs = new Dictionary<string, string>();

            // attempt to determine export data records
            SqlConnectionStringBuilder myConnection = new SqlConnectionStringBuilder();
            // The four adaptor properties supply the server, database, user and password, and no
            // other connection options are set here.
            myConnection.DataSource = properties.getAdaptorProperty("DataSourceURI");
            myConnection.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
            myConnection.UserID = properties.getAdaptorProperty("DataSourceUserID");
            myConnection.Password = properties.getAdaptorProperty("DataSourcePassword");

            // OCRD rows are joined to OCTG by GroupNum with a LEFT JOIN. A customer with no
            // matching terms group therefore still returns a row, but its PayDuMonth, ExtraMonth
            // and ExtraDays are null.
            string sqlQuery = "SELECT CardCode, CardName, Balance, validFor, PayDuMonth, ExtraMonth, ExtraDays FROM OCRD LEFT JOIN OCTG ON (OCTG.GroupNum = OCRD.GroupNum) WHERE CardCode = @CardCode";
            // Exceptions from opening or closing the connection land in the outer catch and are
            // reported as a missing connection. The nested try separates failures in the query and
            // mapping from connection failures.
            try
            {
                SqlConnection myConn = new SqlConnection(myConnection.ConnectionString);
                myConn.Open();
                try
                {
                    SqlCommand myCommand = new SqlCommand(sqlQuery, myConn);
                    // AddWithValue given a C# null would leave the parameter without a value, so a
                    // null ID is sent as DBNull instead.
                    myCommand.Parameters.AddWithValue("@CardCode", (object)keyCustomerAccountID ?? DBNull.Value);
                    SqlDataReader myConnectorReader = myCommand.ExecuteReader();
                    // Always call Read before accessing data.
                    if (myConnectorReader.Read())
                    {
                        // Only the first matching row is mapped. When no row matches, nothing is
                        // added and the method still reports success with an empty record array.
                        accountRecord = new ESDRecordCustomerAccount();
                        accountRecord.keyCustomerAccountID = myConnectorReader["CardCode"].ToString();

                        accountRecord.orgName = myConnectorReader["CardName"].ToString();
                        // accountName copies orgName, so both fields carry CardName.
                        accountRecord.accountName = accountRecord.orgName;

                        // Convert.ToDecimal throws on a DBNull balance, and the inner catch then
                        // turns the whole request into a processing error.
                        accountRecord.balance = Convert.ToDecimal(myConnectorReader["Balance"]);

                        // check to see if the account is on hold
                        accountRecord.isOnHold = "N";
                        // ToString on a null validFor gives an empty string, which is not "Y", so
                        // that customer is flagged on hold when checkOnHold is "Y". With
                        // checkOnHold "N" the flag stays "N" whatever validFor holds.
                        if (myConnectorReader["validFor"].ToString() != "Y" && checkOnHold == "Y")
                        {
                            // account is on hold.
                            accountRecord.isOnHold = "Y";
                        }

                        // check the payment terms and determine the equivalent Ecommerce Connect terms.
                        if ((myConnectorReader["PayDuMonth"] != System.DBNull.Value))
                        {
                            // PayDuMonth is compared as text against "E", "H" and "Y", and any
                            // other non-null value falls through to the given-days branch.
                            string sapB1PaymentTerms = myConnectorReader["PayDuMonth"].ToString();
                            int paymentExtraDays = 0;
                            int paymentExtraMonth = 0;
                            if ((myConnectorReader["ExtraMonth"] != System.DBNull.Value))
                            {
                                // Convert.ToInt32 works on the raw column value. A value it cannot
                                // convert throws, and the whole request then fails through the
                                // inner catch.
                                paymentExtraMonth = Convert.ToInt32(myConnectorReader["ExtraMonth"]);
                            }
                            if ((myConnectorReader["ExtraDays"] != System.DBNull.Value))
                            {
                                paymentExtraDays = Convert.ToInt32(myConnectorReader["ExtraDays"]);
                            }
                            // Each extra month counts as 29 days, so ExtraMonth 1 and ExtraDays 3
                            // give termsValue1 "32". A null ExtraMonth or ExtraDays counts as 0.
                            // Every terms branch below stores this total; the middle of the month
                            // branch adds 15 days to it.
                            Int32 totalDays = (paymentExtraMonth * 29) + paymentExtraDays;
                            if (sapB1PaymentTerms == "E")
                            {
                                // this is end of the month payment terms (e.g. pay 3 days after the end of the month)
                                accountRecord.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH;
                                // termsValue1 carries the combined days, while the description
                                // quotes ExtraDays alone. So ExtraMonth 1 and ExtraDays 3 give
                                // "32" here and a description stating 3.
                                accountRecord.termsValue1 = totalDays.ToString();
                                accountRecord.termsDescription = "Pay " + paymentExtraDays.ToString() + "days after the end of the month";
                            }
                            else if (sapB1PaymentTerms == "H")
                            {
                                // this is middle of the month payment terms (e.g. pay 3 days after the middle of the month)
                                accountRecord.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH;
                                accountRecord.termsValue1 = (15 + totalDays).ToString();
                                // Both the text and termsValue1 add 15 days. ExtraDays 3 with no
                                // extra month gives termsValue1 "18" and a description quoting 18.
                                accountRecord.termsDescription = "Pay " + (15 + paymentExtraDays).ToString() + "days after the middle of the month";
                            }
                            else if (sapB1PaymentTerms == "Y")
                            {
                                // this is start of the month payment terms (e.g. pay 3 days after the start of the month)
                                accountRecord.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH;
                                // Start of month terms use the same day-of-month type as the
                                // middle of month branch and differ only in the value. ExtraDays 3
                                // gives "3" here against "18" there.
                                accountRecord.termsValue1 = totalDays.ToString();
                                accountRecord.termsDescription = "Pay " + paymentExtraDays.ToString() + "days after the start of the month";
                            }
                            else
                            {
                                // this is due when given terms (e.g. pay after 30 days and so on)
                                accountRecord.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS;
                                // ExtraMonth 0 and ExtraDays 30 give termsValue1 "30". The
                                // description is built from ExtraDays followed by "day account".
                                accountRecord.termsValue1 = totalDays.ToString();
                                accountRecord.termsDescription = paymentExtraDays.ToString() + "day account";
                            }
                        }
                        else
                        {
                            // unknown payment terms
                            accountRecord.termsType = "NA";
                            // termsValue1 is not set in this branch, so it keeps whatever default
                            // the record type gives it.
                            accountRecord.termsDescription = "Unspecified terms.";
                        }

                        // add the account record to the list
                        accountRecords.Add(accountRecord);
                    }
                    // This line is also reached when no row matched, so an unknown account ID
                    // gives a successful document with no records rather than an error.
                    exportSuccessful = true;
                    // The logged detail is the SQL text holding the @CardCode placeholder, not the
                    // ID value itself.
                    MessageLogEvent.addMessage("SAPB185 Connector", "User account status data obtained from SAPB185 data source.", sqlQuery, MessageLogEvent.DEBUG);
                }
                catch (Exception l_exception)
                {
                    // an exception occurred. store a failed result in the results list
                    MessageLogEvent.addMessage("SAPB185 Connector", "Error whilst trying to obtain user account status data from SAPB185 data source.", l_exception.Message, MessageLogEvent.ERROR);
                    // This message and status remain the final result, because exportSuccessful
                    // stays false after the catch.
                    responseObject.message = "An error occurred whilst trying to obtain user account status data from SAP Business One. Either SAP's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                    responseObject.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                // Close runs after both the success path and the inner-catch path. If it throws
                // after a successful read, the outer catch logs it, but the flag is already true,
                // so the result below still becomes a success.
                myConn.Close();
            }
            catch (Exception l_exception)
            {
                // Reached when building the connection, Open or Close throws, for example a
                // SqlException caused by bad credentials or an unreachable server.
                MessageLogEvent.addMessage("SAPB185 Connector", "Unable to connect to SAPB1 datasource or close its connection.", l_exception.Message, MessageLogEvent.ERROR);
                responseObject.message = "The user account status could not be retrived from SAP Business One due to Accounting connector application being unable to connect to SAP Business One. Please review the credentials of SAP Business One within the Accounting Connector application.";
                responseObject.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
            }

            // Success replaces whatever message and status were set earlier, including the default
            // unknown error.
            if (exportSuccessful)
            {
                responseObject.dataRecords = accountRecords.ToArray();
                // For this document configs is an empty dictionary, because no dataFields entry is
                // added for account status.
                responseObject.configs = documentConfigs;
                responseObject.resultStatus = WebResultConstants.RESULT_SUCCESS;
                responseObject.message = "Data successfully obtained.";
            }

            return responseObject;
        }



        /// <summary>
        /// Returns a successful document with an empty record array and empty configs, so callers
        /// see no account-specific price instead of an error.
        /// </summary>
        public override ESDocumentCustomerAccountEnquiryProductPrice getProductCustomerAccountPrice(string keyCustomerAccountID, string keyProductID, decimal quantity)
        {
            // Not available.
            ESDocumentCustomerAccountEnquiryProductPrice responseObject = new ESDocumentCustomerAccountEnquiryProductPrice(WebResultConstants.RESULT_SUCCESS, "No data is set to return from the accounting connector.", new ESDRecordCustomerAccountEnquiryProductPrice[0], new Dictionary<string,string>());
            return responseObject;
        }



        /// <summary>
        /// Returns a successful document with no contract records and empty configs.
        /// </summary>
        public override ESDocumentCustomerAccountContract getUserAccountProductContracts()
        {
            // Not available.
            ESDocumentCustomerAccountContract responseObject = new ESDocumentCustomerAccountContract(WebResultConstants.RESULT_SUCCESS, "No data is set to return from the connector.", new ESDRecordCustomerAccountContract[0], new Dictionary<string, string>());
            return responseObject;
        }


        /// <summary>
        /// Exports every row returned by the configured "pricelevel" query. keyPriceLevelID and
        /// label are filled only when those fields are mapped, and the SQL runs as built, with no
        /// parameters.
        /// </summary>
        public override ESDocumentPriceLevel getPriceLevels()
        {
            MessageLogEvent.addMessage("SAPB185 Connector", "Request called to get price levels in SAPB185.", "", MessageLogEvent.DEBUG);
            // create the returned document with an unknown error set by default and no data records

            ESDocumentPriceLevel responseObject = new ESDocumentPriceLevel(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain price levels from the accounting system. Please inform us of this issue.", null, null);
            // create a list to contain the price levels data records
            List<ESDRecordPriceLevel> priceLevelRecords = new List<ESDRecordPriceLevel>();
            ESDRecordPriceLevel priceLevelRecord = null;
            bool exportSuccessful = false;

            // also create a list to contain the default document configs
            Dictionary<string, string> documentConfigs = new Dictionary<string, string>();
            SqlConnectionStringBuilder myConnection = new SqlConnectionStringBuilder();
            myConnection.DataSource = properties.getAdaptorProperty("DataSourceURI");
            myConnection.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
            myConnection.UserID = properties.getAdaptorProperty("DataSourceUserID");
            myConnection.Password = properties.getAdaptorProperty("DataSourcePassword");

            // determine the data fields to query
            AdaptorDataMapping priceLevelExportFieldMappingList = null;
            // The ContainsKey check avoids a KeyNotFoundException when no price level mapping is
            // configured.
            if (adaptorDataMappingList.ContainsKey("pricelevel"))
            {
                priceLevelExportFieldMappingList = adaptorDataMappingList["pricelevel"];
            }

            // A missing mapping or an empty built query goes to the configuration error branch
            // without opening a connection.
            if (priceLevelExportFieldMappingList != null && priceLevelExportFieldMappingList.builtDataQuery.Length > 0)
            {
                // attempt to determine export data records

                try
                {
                    // Opening happens inside the outer try, so wrong credentials or an unreachable
                    // server give the connection error status rather than a processing error.
                    SqlConnection myConn = new SqlConnection(myConnection.ConnectionString);
                    myConn.Open();
                    try
                    {
                        SqlCommand myCommand = new SqlCommand(priceLevelExportFieldMappingList.builtDataQuery, myConn);
                        SqlDataReader myConnectorReader = myCommand.ExecuteReader();
                        // Always call Read before accessing data.
                        while (myConnectorReader.Read())
                        {
                            // A new record is created for every row, and fields without a mapping
                            // keep their defaults.
                            priceLevelRecord = new ESDRecordPriceLevel();

                            if (priceLevelExportFieldMappingList.exportFieldMap.ContainsKey("keyPriceLevelID"))
                            {
                                // getDataMappingFieldAlias supplies the column name used to index
                                // the reader. If the alias names no column in the built query, the
                                // indexer throws and the inner catch fails the whole export.
                                priceLevelRecord.keyPriceLevelID = myConnectorReader[priceLevelExportFieldMappingList.getDataMappingFieldAlias("keyPriceLevelID")].ToString();
                            }

                            if (priceLevelExportFieldMappingList.exportFieldMap.ContainsKey("label"))
                            {
                                priceLevelRecord.label = myConnectorReader[priceLevelExportFieldMappingList.getDataMappingFieldAlias("label")].ToString();
                            }

                            // add the price level record to the list
                            priceLevelRecords.Add(priceLevelRecord);
                        }

                        // add the export data column fields to the returned config document - this allows Ecommerce Connect to know what data is available in the returned data records
                        documentConfigs.Add("dataFields", generateColumnList(priceLevelExportFieldMappingList.exportFieldMap));

                        // Set after every row has been read and the dataFields config has been
                        // added, so an empty result set still succeeds with no records.
                        exportSuccessful = true;
                        MessageLogEvent.addMessage("SAPB185 Connector", "Price level data obtained from SAPB185 data source.", priceLevelExportFieldMappingList.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception l_exception)
                    {
                        // an exception occurred. store a failed result in the results list
                        MessageLogEvent.addMessage("SAPB185 Connector", "Error whilst trying to obtain price level data from SAPB185 data source.", l_exception.Message, MessageLogEvent.ERROR);
                        // Because exportSuccessful is still false after this catch, this
                        // processing error is what the caller receives.
                        responseObject.message = "An error occurred whilst trying to obtain price level data from SAP Business One. Either SAP's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        responseObject.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Close follows the inner try and catch, so it runs whether the rows were read
                    // or the inner catch fired.
                    myConn.Close();
                }
                catch (Exception l_exception)
                {
                    // Connection failures, and failures while closing, are reported here with the
                    // connection-missing status.
                    MessageLogEvent.addMessage("SAPB185 Connector", "Unable to connect to SAPB1 datasource or close its connection.", l_exception.Message, MessageLogEvent.ERROR);
                    responseObject.message = "The price levels could not be retrived from SAP Business One due to Accounting connector application being unable to connect to SAP Business One. Please review the credentials of SAP Business One within the Accounting Connector application.";
                    responseObject.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Covers both a missing "pricelevel" mapping and a mapping whose built query is
                // empty.
                MessageLogEvent.addMessage("SAPB185 Connector", "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                responseObject.message = "The price levels could not be retrives from SAP Business One due to the Price Level Export not being configured correctly. Please review the Accounting Connector application's Price Level export.";
                responseObject.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (exportSuccessful)
            {
                // The records reach the document only on this success path; on any failure
                // dataRecords stays null as set by the constructor.
                responseObject.dataRecords = priceLevelRecords.ToArray();
                responseObject.configs = documentConfigs;
                responseObject.resultStatus = WebResultConstants.RESULT_SUCCESS;
                responseObject.message = "Data successfully obtained.";
            }

            return responseObject;
        }



        /// <summary>
        /// Exports one price per row from the "productpricing" query. Each price is given quantity
        /// 1, a null account key and sell unit "1", and the query runs without parameters.
        /// </summary>
        public override ESDocumentPrice getProductPricing()
        {
            MessageLogEvent.addMessage("SAPB185 Connector", "Request called to get price levels in SAPB185.", "", MessageLogEvent.DEBUG);
            // create the returned document with an unknown error set by default and no data records

            ESDocumentPrice responseObject = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product pricing from the accounting system. Please inform us of this issue.", null, null);
            // create a list to contain the price data records
            List<ESDRecordPrice> priceListRecords = new List<ESDRecordPrice>();
            ESDRecordPrice priceRecord = null;
            bool exportSuccessful = false;

            // also create a list to contain the default document configs
            Dictionary<string, string> documentConfigs = new Dictionary<string, string>();
            SqlConnectionStringBuilder myConnection = new SqlConnectionStringBuilder();
            myConnection.DataSource = properties.getAdaptorProperty("DataSourceURI");
            myConnection.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
            myConnection.UserID = properties.getAdaptorProperty("DataSourceUserID");
            myConnection.Password = properties.getAdaptorProperty("DataSourcePassword");

            // determine the data fields to query
            AdaptorDataMapping productPricingExportFieldMappingList = null;
            // The ContainsKey check lets a missing "productpricing" mapping fall through to the
            // configuration error below instead of throwing.
            if (adaptorDataMappingList.ContainsKey("productpricing"))
            {
                productPricingExportFieldMappingList = adaptorDataMappingList["productpricing"];
            }

            // A missing mapping or an empty built query is reported as a configuration error and
            // no connection is opened.
            if (productPricingExportFieldMappingList != null && productPricingExportFieldMappingList.builtDataQuery.Length > 0)
            {
                // attempt to determine export data records

                try
                {
                    SqlConnection myConn = new SqlConnection(myConnection.ConnectionString);
                    myConn.Open();
                    try
                    {
                        SqlCommand myCommand = new SqlCommand(productPricingExportFieldMappingList.builtDataQuery, myConn);
                        // The reader is opened on the same connection that the later Close shuts,
                        // and rows are consumed in the order the query returns them.
                        SqlDataReader myConnectorReader = myCommand.ExecuteReader();
                        // Always call Read before accessing data.
                        while (myConnectorReader.Read())
                        {
                            priceRecord = new ESDRecordPrice();

                            // Rows are added only inside this check, so a mapping without
                            // keyProductID yields a successful export with no price records.
                            if (productPricingExportFieldMappingList.exportFieldMap.ContainsKey("keyProductID"))
                            {
                                priceRecord.keyProductID = myConnectorReader[productPricingExportFieldMappingList.getDataMappingFieldAlias("keyProductID")].ToString();

                                if (productPricingExportFieldMappingList.exportFieldMap.ContainsKey("keyPriceLevelID"))
                                {
                                    // keyPriceLevelID stays unset when the mapping lacks it, and
                                    // the record is still added.
                                    priceRecord.keyPriceLevelID = myConnectorReader[productPricingExportFieldMappingList.getDataMappingFieldAlias("keyPriceLevelID")].ToString();
                                }

                                if (productPricingExportFieldMappingList.exportFieldMap.ContainsKey("price"))
                                {
                                    // A null price column makes Convert.ToDecimal throw, and the
                                    // inner catch then fails the whole pricing export.
                                    priceRecord.price = Convert.ToDecimal(myConnectorReader[productPricingExportFieldMappingList.getDataMappingFieldAlias("price")]);
                                }

                                // Fixed at 1 for every record, and this method reads no quantity
                                // break prices.
                                priceRecord.quantity = 1;

                                // Set to null on every record, because this method reads no
                                // account-specific prices.
                                priceRecord.keyAccountID = null;

                                // sell unit of a product is not supported by SAP1 so set default value as 1.
                                priceRecord.keySellUnitID = "1";
                                // add the price list record to the list
                                priceListRecords.Add(priceRecord);
                            }
                        }

                        // add the export data column fields to the returned config document - this allows Ecommerce Connect to know what data is available in the returned data records
                        documentConfigs.Add("dataFields", generateColumnList(productPricingExportFieldMappingList.exportFieldMap) + ",keySellUnitID");

                        // The dataFields config just above lists the mapped columns with
                        // ",keySellUnitID" appended, because that field is filled on every record
                        // without a mapping.
                        exportSuccessful = true;
                        MessageLogEvent.addMessage("SAPB185 Connector", "Product pricing data obtained from SAPB185 data source.", productPricingExportFieldMappingList.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception l_exception)
                    {
                        // an exception occurred. store a failed result in the results list
                        MessageLogEvent.addMessage("SAPB185 Connector", "Error whilst trying to obtain product price data from SAPB185 data source.", l_exception.Message, MessageLogEvent.ERROR);
                        // This message and status stay final, because the success flag was not
                        // reached.
                        responseObject.message = "An error occurred whilst trying to obtain product price data from SAP Business One. Either SAP's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        responseObject.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Runs after both the success path and the inner-catch path. A throw here goes
                    // to the outer catch, but after a successful read the flag still yields
                    // success.
                    myConn.Close();
                }
                catch (Exception l_exception)
                {
                    MessageLogEvent.addMessage("SAPB185 Connector", "Unable to connect to SAPB1 datasource or close its connection.", l_exception.Message, MessageLogEvent.ERROR);
                    responseObject.message = "The product prices could not be retrived from SAP Business One due to Accounting connector application being unable to connect to SAP Business One. Please review the credentials of SAP Business One within the Accounting Connector application.";
                    responseObject.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Reached when the "productpricing" mapping is absent or its built query is empty.
                MessageLogEvent.addMessage("SAPB185 Connector", "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                responseObject.message = "The product prices could not be retrives from SAP Business One due to the Price Level Export not being configured correctly. Please review the Accounting Connector application's Product Price export.";
                responseObject.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (exportSuccessful)
            {
                // On success the collected records replace the null dataRecords from the
                // constructor, and an empty list becomes an empty array.
                responseObject.dataRecords = priceListRecords.ToArray();
                responseObject.configs = documentConfigs;
                responseObject.resultStatus = WebResultConstants.RESULT_SUCCESS;
                responseObject.message = "Data successfully obtained.";
            }

            return responseObject;
        }



        /// <summary>
        /// Returns a successful empty price document, and no quantity break prices are read.
        /// </summary>
        public override ESDocumentPrice getProductQuantityPricing()
        {
            // This is currently not available on this adaptor - the adaptor properties was not built to support unit quantity prices.
            ESDocumentPrice responseObject = new ESDocumentPrice(WebResultConstants.RESULT_SUCCESS, "No data is set to return from the accounting connector.", new ESDRecordPrice[0], new Dictionary<string, string>());
            return responseObject;
        }



        /// <summary>
        /// Returns a successful empty price document, and no account-level prices are read.
        /// </summary>
        public override ESDocumentPrice getProductAccountPricing()
        {
            // This is currently not available on this adaptor - the adaptor properties was not built to support account level prices.
            ESDocumentPrice responseObject = new ESDocumentPrice(WebResultConstants.RESULT_SUCCESS, "No data is set to return from the accounting connector.", new ESDRecordPrice[0], new Dictionary<string, string>());
            return responseObject;
        }



        /// <summary>
        /// Returns a successful document with no categories and empty configs.
        /// </summary>
        public override ESDocumentCategory getCategories()
        {
            // Not available.
            ESDocumentCategory responseObject = new ESDocumentCategory(WebResultConstants.RESULT_SUCCESS, "No data is set to return from the accounting connector.", new ESDRecordCategory[0], new Dictionary<string, string>());
            return responseObject;
        }



        /// <summary>
        /// configs is passed as null here, unlike the stubs that pass an empty dictionary, so code
        /// reading configs from this result must handle null.
        /// </summary>
        public override ESDocumentImage getCategoryImages()
        {
            // Not available.
            ESDocumentImage responseObject = new ESDocumentImage(WebResultConstants.RESULT_SUCCESS, "No category image data is set to return from the adaptor.", new ESDRecordImage[0], null);
            return responseObject;
        }



        /// <summary>
        /// Like the category image stub, this returns no records and null configs.
        /// </summary>
        public override ESDocumentImage getCategoryTreeImages()
        {
            // Not available.
            ESDocumentImage responseObject = new ESDocumentImage(WebResultConstants.RESULT_SUCCESS, "No category tree image data is set to return from the adaptor.", new ESDRecordImage[0], null);
            return responseObject;
        }

        /// <summary>
        /// Returns a successful document with no flag mappings and empty configs.
        /// </summary>
        public override ESDocumentFlag getProductFlagMappings()
        {
            // No product flags available.
            ESDocumentFlag responseObject = new ESDocumentFlag(WebResultConstants.RESULT_SUCCESS, "No data is set to return from the accounting connector.", new ESDRecordFlagMapping[0], new Dictionary<string, string>());
            return responseObject;
        }


        /// <summary>
        /// Exports kit component rows from the "productkit" query. The mapping must define
        /// keyKitProductID, keyComponentProductID and quantity. Rows with a null in any of those
        /// columns are skipped, and ordering is read only when it is mapped.
        /// </summary>
        public override ESDocumentKit getProductKits()
        {
            // Log and message texts in this method use CONNECTOR_INTERNAL_NAME and
            // CONNECTOR_EXTERNAL_NAME instead of fixed connector names.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get Product Kit Components in " + CONNECTOR_EXTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);
            // create the returned document with an unknown error set by default and no data records

            ESDocumentKit responseObject = new ESDocumentKit(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain Product Kit Components from the accounting system. Please inform us of this issue.", new ESDRecordKitComponent[0], null);
            // create a list to contain the kit component data records
            List<ESDRecordKitComponent> kitComponentRecords = new List<ESDRecordKitComponent>();
            // The default response already holds an empty array rather than null, so a failed kit
            // export still returns a non-null dataRecords.
            ESDRecordKitComponent kitComponentRecord = null;
            bool exportSuccessful = false;

            // also create a list to contain the default document configs
            Dictionary<string, string> documentConfigs = new Dictionary<string, string>();

            // determine the data fields to query
            AdaptorDataMapping kitComponentExportFieldMappingList = null;
            // The ContainsKey check keeps an unconfigured "productkit" mapping from throwing and
            // sends it to the configuration error branch.
            if (adaptorDataMappingList.ContainsKey("productkit"))
            {
                kitComponentExportFieldMappingList = adaptorDataMappingList["productkit"];
            }

            // The outer check needs a built query and the inner check needs the three mandatory
            // field mappings. Each check fails with its own configuration message.
            if (kitComponentExportFieldMappingList != null && kitComponentExportFieldMappingList.builtDataQuery.Length > 0)
            {
                // fields kitAccountingProductID, componentAccountingProductID and quantity are must fields
                if (kitComponentExportFieldMappingList.exportFieldMap.ContainsKey("keyKitProductID") && kitComponentExportFieldMappingList.exportFieldMap.ContainsKey("keyComponentProductID") && kitComponentExportFieldMappingList.exportFieldMap.ContainsKey("quantity"))
                {
                    // attempt to determine export data records
                    try
                    {
                        // Here the connection string is built inside the try, so any exception
                        // while it is assembled is also reported as a connection error.
                        SqlConnectionStringBuilder myConnection = new SqlConnectionStringBuilder();
                        myConnection.DataSource = properties.getAdaptorProperty("DataSourceURI");
                        myConnection.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                        myConnection.UserID = properties.getAdaptorProperty("DataSourceUserID");
                        myConnection.Password = properties.getAdaptorProperty("DataSourcePassword");
                        SqlConnection myConn = new SqlConnection(myConnection.ConnectionString);
                        myConn.Open();
                        try
                        {
                            SqlCommand myCommand = new SqlCommand(kitComponentExportFieldMappingList.builtDataQuery, myConn);
                            // The query text is run exactly as the mapping built it, with no
                            // parameters.
                            SqlDataReader myConnectorReader = myCommand.ExecuteReader();
                            // Always call Read before accessing data.
                            while (myConnectorReader.Read())
                            {
                                // we need atleast these 3 fields
                                if (myConnectorReader[kitComponentExportFieldMappingList.getDataMappingFieldAlias("keyKitProductID")] != System.DBNull.Value && myConnectorReader[kitComponentExportFieldMappingList.getDataMappingFieldAlias("keyComponentProductID")] != System.DBNull.Value && myConnectorReader[kitComponentExportFieldMappingList.getDataMappingFieldAlias("quantity")] != System.DBNull.Value)
                                {
                                    // Reached only when all three mandatory columns are non-null.
                                    // Other rows are dropped without failing the export.
                                    kitComponentRecord = new ESDRecordKitComponent();

                                    // Both IDs are trimmed of leading and trailing white space, so
                                    // "A100  " becomes "A100". The pricing export does not trim
                                    // keyProductID.
                                    kitComponentRecord.keyKitProductID = myConnectorReader[kitComponentExportFieldMappingList.getDataMappingFieldAlias("keyKitProductID")].ToString().Trim();
                                    kitComponentRecord.keyComponentProductID = myConnectorReader[kitComponentExportFieldMappingList.getDataMappingFieldAlias("keyComponentProductID")].ToString().Trim();
                                    // For a fractional decimal or floating quantity,
                                    // Convert.ToInt32 rounds to the nearest whole number with
                                    // halves going to the even one, so 2.5 becomes 2 and 3.5
                                    // becomes 4.
                                    kitComponentRecord.quantity = Convert.ToInt32(myConnectorReader[kitComponentExportFieldMappingList.getDataMappingFieldAlias("quantity")]);

                                    // optional field
                                    if (kitComponentExportFieldMappingList.exportFieldMap.ContainsKey("ordering"))
                                    {
                                        // ordering has no null check, so a null ordering value
                                        // makes Convert.ToInt32 throw and fails the whole kit
                                        // export through the inner catch.
                                        kitComponentRecord.ordering = Convert.ToInt32(myConnectorReader[kitComponentExportFieldMappingList.getDataMappingFieldAlias("ordering")]);
                                    }

                                    // Only rows that passed the null check reach the list, in the
                                    // order the query returned them.
                                    kitComponentRecords.Add(kitComponentRecord);
                                }
                            }

                            // add the export data column fields to the returned config document - this allows Ecommerce Connect to know what data is available in the returned data records
                            documentConfigs.Add("dataFields", generateColumnList(kitComponentExportFieldMappingList.exportFieldMap));

                            // Set after all rows are read, so a query returning only rows with
                            // null mandatory columns still succeeds with an empty array.
                            exportSuccessful = true;
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Salesrep data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", kitComponentExportFieldMappingList.builtDataQuery, MessageLogEvent.DEBUG);
                        }
                        catch (Exception l_exception)
                        {
                            // an exception occurred. store a failed result in the results list
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Product Kit data from " + CONNECTOR_INTERNAL_NAME + " data source.", l_exception.Message, MessageLogEvent.ERROR);
                            // This message and status stay final, because exportSuccessful is
                            // still false.
                            responseObject.message = "An error occurred whilst trying to obtain Product Kit data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                            responseObject.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }
                        // Close runs after the inner try and catch complete. An exception here
                        // moves to the outer catch without clearing a success flag that is already
                        // set.
                        myConn.Close();
                    }
                    catch (Exception l_exception)
                    {
                        // Covers failures while building the connection, opening it or closing it.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to accounting system datasource or close its connection.", l_exception.Message, MessageLogEvent.ERROR);
                        responseObject.message = "The Product Kits could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of the accounting system within the Accounting Connector application.";
                        responseObject.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                    }
                }
                else
                {
                    // Reached when a query exists but one of the three required mappings is
                    // missing, and no connection is opened.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The Product Kits export does not have the mandatory fields configured.", "Fields Required: kitAccountingProductID, componentAccountingProductID and quantity", MessageLogEvent.ERROR);
                    responseObject.message = "The Product Kits export does not have the mandatory fields configured. These are kitAccountingProductID, componentAccountingProductID and quantity";
                    responseObject.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }
            }
            else
            {
                // Reached when the "productkit" mapping is absent or its built query is empty.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                responseObject.message = "The Product Kits could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Product Kits Export not being configured correctly. Please review the Accounting Connector application's Product Kits export.";
                responseObject.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Success replaces the default message and status and swaps the empty default array
            // for the collected components.
            if (exportSuccessful)
            {
                responseObject.dataRecords = kitComponentRecords.ToArray();
                responseObject.configs = documentConfigs;
                responseObject.resultStatus = WebResultConstants.RESULT_SUCCESS;
                responseObject.message = "Data successfully obtained.";
            }

            return responseObject;
        }
    }
}
