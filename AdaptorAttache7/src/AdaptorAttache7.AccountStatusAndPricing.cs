/*
 * Serves customer account status, customer product contracts, price levels and product prices from
 * an ODBC data source, each packaged as an ecommerce standards document. Each method starts from
 * an unknown-error document, builds its connection string from the DataSourceName,
 * DataSourceUserID and DataSourceUserPassword adaptor properties, and passes every SQL text
 * through setDatabaseSQLQueryHooks before running it. Failures while reading set a data-processing
 * error, and failures while connecting or closing set a connection-missing error. A haveRecords
 * flag decides at the end whether success replaces that status. Price levels are six fixed entries
 * whose IDs match the six price columns the pricing method reads, and quantity pricing returns an
 * empty success.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Windows.Forms;

namespace AdaptorAttache7
{
    public partial class AdaptorAttache7 : Adaptor
    {
        /// <summary>
        /// Looks up one account by code and returns a document holding at most one record.
        /// checkOnHold and checkBalance take effect only when exactly "Y", so "y", "N" or null
        /// turns that check off.
        /// </summary>
        public override ESDocumentCustomerAccount getCustomerAccountStatus(string keyCustomerAccountID, string checkOnHold, string checkBalance, string checkTerms)
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get customer account status for account ID:" + keyCustomerAccountID + " in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG );

            // The document starts as an unknown error with no records. Each failure path below
            // overwrites its message and status, and only the success block at the end replaces
            // them with success.
            ESDocumentCustomerAccount customerAccountDocument = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to get the customer account status from the adaptor data source. Please inform us of this issue.", null, null);

            // No config entries are added in this method. The empty dictionary is attached to the
            // document only on success.
            Dictionary<string, string> configItems = new Dictionary<string, string>();

            List<ESDRecordCustomerAccount> customerAccountRecords = new List<ESDRecordCustomerAccount>();
            ESDRecordCustomerAccount customerAccount = null;

            bool haveRecords = false;
            
            // Joins the two customer tables on Code and adds the current balance, the three period
            // balances and the unallocated balance into one Balance column. The ? is an ODBC
            // positional placeholder filled by the parameter below, so the account ID is never
            // spliced into the SQL text.
            string sqlQuery = setDatabaseSQLQueryHooks("SELECT CUSTOMER_MASTER.Code AS Code, Name, CurrentBal + Period1Bal + Period2Bal + Period3Bal + UnallocBal AS Balance, InDispute, PaymentTerms, TermsDays, CreditLimit FROM {dataTableNamePrefix}CUSTOMER_MASTER INNER JOIN {dataTableNamePrefix}CUSTOMER_MASTEXT ON (CUSTOMER_MASTER.Code = CUSTOMER_MASTEXT.Code) WHERE CUSTOMER_MASTER.Code = ?" );

            try
            {

                // A failure building or opening this connection is caught by the outer handler and
                // reported as a missing connection, not as a processing error.
                OdbcConnection odbcDataSourceConnection = new OdbcConnection(getODBCConnectionString(properties.getAdaptorProperty("DataSourceName"), properties.getAdaptorProperty("DataSourceUserID"), properties.getAdaptorProperty("DataSourceUserPassword")));

                OdbcCommand odbcCMD = new OdbcCommand(sqlQuery, odbcDataSourceConnection);
                // ODBC binds parameters by position, not by name, so "Code" is only a label and
                // this value fills the single ?.
                odbcCMD.Parameters.AddWithValue("Code", keyCustomerAccountID);

                odbcDataSourceConnection.Open();
                
                try
                {
                    OdbcDataReader odbcDataReader = odbcCMD.ExecuteReader();

                    // Only the first row is read, so any further matching rows are ignored and the
                    // record array holds zero or one entry.
                    if (odbcDataReader.Read())
                    {
                        customerAccount = new ESDRecordCustomerAccount();
                        customerAccount.keyCustomerAccountID = odbcDataReader["Code"].ToString().Trim();
                        customerAccount.orgName = odbcDataReader["Name"].ToString().Trim();
                        customerAccount.accountName = customerAccount.orgName;
                        // The sign is flipped. For example, a summed Balance of 500 becomes a
                        // balance of -500, and the outside-balance check below relies on this
                        // sign.
                        customerAccount.balance = -Convert.ToDecimal(odbcDataReader["Balance"]);
                        customerAccount.limit = Convert.ToDecimal(odbcDataReader["CreditLimit"]);
                        // The account defaults to not on hold and is switched only when the
                        // dispute test below passes.
                        customerAccount.isOnHold = "N";

                        // The reader returns DBNull, not null, for SQL NULL. DBNull.ToString()
                        // gives an empty string, so a NULL InDispute fails the "True" comparison
                        // and the account stays off hold.
                        if (odbcDataReader["InDispute"] != null && odbcDataReader["InDispute"].ToString().Trim() == "True" && checkOnHold == "Y") 
                        {
                            customerAccount.isOnHold = "Y";
                        }

                        // Flags the account when the negated balance goes past the limit. A summed
                        // balance of 1200 with a limit of 1000 gives -1200 + 1000 = -200, which is
                        // below zero, so "Y". A summed balance of 800 gives 200 and is not
                        // flagged. A zero limit skips the check, and isOutsideBalance is not
                        // assigned when the account is not flagged.
                        if (checkBalance == "Y" && customerAccount.limit != 0 && (customerAccount.balance + customerAccount.limit) < 0)
                        {
                            customerAccount.isOutsideBalance = "Y";
                        }

                        // A NULL PaymentTerms is DBNull rather than null, so this branch is still
                        // taken. Its empty ToString then falls through to the final else as
                        // unspecified terms.
                        if (odbcDataReader["PaymentTerms"] != null)
                        {
                            // PaymentTerms codes "1" to "6" select the term type, and TermsDays
                            // supplies the day count or the day of the month. For example, code
                            // "3" with TermsDays 20 gives a day-of-month term with termsValue1
                            // "20", termsValue2 "1" and the text "Pay on day 20 of the next
                            // month".
                            string terms = odbcDataReader["PaymentTerms"].ToString().Trim();
                            int termsDays = Convert.ToInt32(odbcDataReader["TermsDays"]);

                            if (terms == "6")
                            {
                                // For code "6", the day count is both termsValue1 and part of the
                                // description.
                                customerAccount.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH;
                                customerAccount.termsValue1 = termsDays.ToString();
                                customerAccount.termsDescription = "Pay " + termsDays.ToString() + " days after the end of the month";
                            }
                            else if (terms == "5")
                            {
                                customerAccount.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS;
                                customerAccount.termsValue1 = termsDays.ToString();;
                                customerAccount.termsDescription = termsDays.ToString() + " day account";
                            }
                            else if (terms == "4")
                            {
                                customerAccount.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH;
                                customerAccount.termsValue1 = termsDays.ToString();
                                // For day-of-month terms, termsValue2 carries the month offset
                                // stated in each description: "2" here, "1" for code "3" and "0"
                                // for code "2".
                                customerAccount.termsValue2 = "2";
                                customerAccount.termsDescription = "Pay on day " + termsDays + " of the month after the next month";
                            }
                            else if (terms == "3")
                            {
                                customerAccount.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH;
                                customerAccount.termsValue1 = termsDays.ToString();
                                customerAccount.termsValue2 = "1";
                                customerAccount.termsDescription = "Pay on day " + termsDays + " of the next month";
                            }
                            else if (terms == "2")
                            {
                                customerAccount.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH;
                                customerAccount.termsValue1 = termsDays.ToString();
                                customerAccount.termsValue2 = "0";
                                customerAccount.termsDescription = "Pay due on day " + termsDays.ToString() + " of the month";
                            }
                            else if (terms == "1")
                            {
                                // Cash on delivery ignores TermsDays and always sends "0" as
                                // termsValue1.
                                customerAccount.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY;
                                customerAccount.termsValue1 = "0";
                                customerAccount.termsDescription = "Pay Cash On Delivery.";
                            }
                            else
                            {
                                // Any other code, including an empty one, is reported as "NA" and
                                // no term values are set.
                                customerAccount.termsType = "NA";
                                customerAccount.termsDescription = "Unspecified terms.";
                            }
                        }
                        else
                        {
                            customerAccount.termsType = "NA";
                            customerAccount.termsDescription = "Unspecified terms.";
                        }

                        customerAccountRecords.Add(customerAccount);
                    }

                    // This is set even when no row matched. An unknown account ID therefore still
                    // ends as a success, with an empty record array.
                    haveRecords = true;

                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "User account status data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", sqlQuery, MessageLogEvent.DEBUG);
                }
                catch (Exception e)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain user account status data from " + CONNECTOR_INTERNAL_NAME + " data source.", e.Message, MessageLogEvent.ERROR);

                    // A read or conversion failure leaves haveRecords false, so this
                    // processing-error status survives to the return.
                    customerAccountDocument.message = "An error occurred whilst trying to obtain user account status data from Attache. Either Attache's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                    customerAccountDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Close is reached only when nothing escaped the inner try. If Close throws after
                // a successful read, haveRecords is already true, so the final block still reports
                // success over the connection error.
                odbcDataSourceConnection.Close();
            }
            catch (Exception e)
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " datasource or close its connection.", e.Message, MessageLogEvent.ERROR);

                customerAccountDocument.message = "The user account status could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                customerAccountDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
            }

            // Success replaces whatever message and status were set above and attaches the records
            // and the empty configs.
            if (haveRecords)
            {
                customerAccountDocument.dataRecords = customerAccountRecords.ToArray();
                customerAccountDocument.configs = configItems;
                customerAccountDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                customerAccountDocument.message = "Data successfully obtained.";
            }

            return customerAccountDocument;
        }

        /// <summary>
        /// Builds one contract record per type-43 header row. Each record is tied to that header's
        /// customer code and to the product codes from detail rows that share its InternalDocNum.
        /// The detail rows are read first so the header loop can look them up.
        /// </summary>
        public override ESDocumentCustomerAccountContract getUserAccountProductContracts()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get User Account Product Contracts in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            // Unlike the account status method, the default document here holds an empty record
            // array, so a failed call still returns a non-null dataRecords.
            ESDocumentCustomerAccountContract mydocument = new ESDocumentCustomerAccountContract(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain User Account Product Contracts from the accounting system. Please inform us of this issue.", new ESDRecordCustomerAccountContract[0], null);

            List<ESDRecordCustomerAccountContract> mydataRecords = new List<ESDRecordCustomerAccountContract>();
            ESDRecordCustomerAccountContract record = null;

            bool haveRecords = false;

            Dictionary<string, string> configItems = new Dictionary<string, string>();

            string SQLQuery = setDatabaseSQLQueryHooks( "SELECT Code, ExpiryDate, InternalDocNum FROM {dataTableNamePrefix}CRTHDR WHERE DocType=43" );
            // The trailing space is added before the check, so only a null, empty or blank
            // property is cleared. "Preferred" becomes "Preferred ", while null becomes " " and is
            // then reset to "".
            string prefferedLabel = properties.getAdaptorProperty("PreferredProductsContractLabel") + " ";
            
            if (string.IsNullOrWhiteSpace(prefferedLabel))
            {
                prefferedLabel = "";
            }

            try
            {
                OdbcConnection odbcDataSourceConnection = new OdbcConnection( getODBCConnectionString(properties.getAdaptorProperty("DataSourceName"), properties.getAdaptorProperty("DataSourceUserID"), properties.getAdaptorProperty("DataSourceUserPassword")));
                OdbcCommand odbcCMD = new OdbcCommand(SQLQuery, odbcDataSourceConnection);

                // The detail command shares the header command's connection. Both commands are
                // built before the connection opens.
                OdbcCommand odbcCMDProdcuts = new OdbcCommand( setDatabaseSQLQueryHooks("SELECT InternalDocNum, Code FROM {dataTableNamePrefix}CRTDTL WHERE DocType=43"), odbcDataSourceConnection);

                // Maps each InternalDocNum to every product code on that document, in read order,
                // with duplicates kept.
                Dictionary<string, List<string>> productNumberListing = new Dictionary<string, List<string>>();
                bool hasProductListing = false;

                odbcDataSourceConnection.Open();

                try
                {
                    OdbcDataReader odbcDataReader = odbcCMDProdcuts.ExecuteReader();

                    string documentNo = "";
                    while (odbcDataReader.Read())
                    {
                        // Groups detail rows by document number. Rows (D1,P1), (D1,P2) and (D2,P3)
                        // give D1 → [P1,P2] and D2 → [P3].
                        documentNo = odbcDataReader["InternalDocNum"].ToString().Trim();
                        if (productNumberListing.ContainsKey(documentNo))
                        {
                            productNumberListing[documentNo].Add( odbcDataReader["Code"].ToString().Trim() );
                        }
                        else
                        {
                            productNumberListing.Add(documentNo, new List<string> { odbcDataReader["Code"].ToString().Trim() } );
                        }
                    }

                    // This flag is reached only if every detail row was read. It gates the header
                    // query below.
                    hasProductListing = true;
                }
                catch (Exception e1)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain User Account Product Contracts mapping data from " + CONNECTOR_INTERNAL_NAME + " data source.", e1.Message, MessageLogEvent.ERROR);

                    mydocument.message = "An error occurred whilst trying to obtain User Account Product Contracts data from Attache. Either Attache's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                    mydocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }


                // If the detail read failed, no headers are read and the processing error set
                // above is returned.
                if (hasProductListing)
                {
                    try
                    {
                        OdbcDataReader odbcDataReader = odbcCMD.ExecuteReader();

                        string docuno = "";
                        string date = "";

                        while (odbcDataReader.Read())
                        {
                            record = new ESDRecordCustomerAccountContract();

                            docuno = odbcDataReader["InternalDocNum"].ToString().Trim();

                            // The contract code and key ID are both "preferedlist" plus the
                            // document number. Document 1042 yields "preferedlist1042", with the
                            // description "Preferred 1042" when the label property is "Preferred".
                            record.contractCode = "preferedlist" + docuno;
                            record.keyContractID = record.contractCode;
                            record.description = prefferedLabel + docuno;
                            // Each contract carries exactly one account, the customer code from
                            // its header row.
                            record.keyAccountIDs = new string[] { odbcDataReader["Code"].ToString().Trim() };

                            date = odbcDataReader["ExpiryDate"].ToString().Trim();
                            // The default expiry is a far-future date expressed as milliseconds
                            // since 1970-01-01. It is kept when ExpiryDate is empty or cannot be
                            // parsed.
                            TimeSpan tsj = (new DateTime(9999, 12, 12) - new DateTime(1970, 1, 1));

                            record.expireDate = ((long)tsj.TotalMilliseconds);
                            try
                            {
                                if (!String.IsNullOrEmpty(date))
                                {
                                    // DateTime.Parse uses the current culture, and the subtraction
                                    // applies no time-zone conversion. The stored value is
                                    // therefore the parsed wall-clock time counted in milliseconds
                                    // from the epoch, and any parse failure is swallowed, leaving
                                    // the default.
                                    tsj = DateTime.Parse(date) - new DateTime(1970, 1, 1);
                                    record.expireDate = ((long)tsj.TotalMilliseconds);
                                }
                            }
                            catch
                            {

                            }

                            // A header with no matching detail rows leaves keyProductIDs
                            // unassigned.
                            if (productNumberListing.ContainsKey(docuno))
                            {
                                record.keyProductIDs = productNumberListing[docuno].ToArray();
                            }

                            mydataRecords.Add(record);
                        }

                        // The dataFields config lists keyContractID, contractCode, description and
                        // expireDate.
                        configItems.Add("dataFields", "keyContractID,contractCode,description,expireDate");
                        // Reached only after every header row was read. An exception mid-loop
                        // skips this, so haveRecords stays false and the partly built records are
                        // not attached.
                        haveRecords = true;
                        MessageLogEvent.addMessage( CONNECTOR_INTERNAL_NAME, "Category data obtained from Attache7 data source.", SQLQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception e)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain User Account Product Contract data from " + CONNECTOR_INTERNAL_NAME + " data source.", e.Message + " query: " + SQLQuery , MessageLogEvent.ERROR);

                        mydocument.message = "An error occurred whilst trying to obtain User Account Product Contract data from Attache. Either Attache's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        mydocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                }
                // Any failure while closing is caught below as a connection error. Success still
                // overrides it if haveRecords is already true.
                odbcDataSourceConnection.Close();
            }
            catch (Exception e)
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to Attache datasource or close its connection.", e.Message, MessageLogEvent.ERROR);
                mydocument.message = "The User Account Product Contract could not be retrived from Attache due to Accounting connector application being unable to connect to Attache. Please review the credentials of Attache within the Accounting Connector application.";
                mydocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
            }

            if (haveRecords)
            {
                mydocument.dataRecords = mydataRecords.ToArray();
                mydocument.configs = configItems;
                mydocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                mydocument.message = "Data successfully obtained.";
            }

            return mydocument;
        }

        /// <summary>
        /// Returns six fixed price levels without touching the data source, with IDs "1" to "6"
        /// labelled "Price Level 1" to "Price Level 6". These IDs match the keyPriceLevelID values
        /// that getProductPricing produces from the mapped fields price1 to price6. The result is
        /// always a success.
        /// </summary>
        public override ESDocumentPriceLevel getPriceLevels()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get price levels in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            ESDocumentPriceLevel mydocument = new ESDocumentPriceLevel(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain price levels from the accounting system. Please inform us of this issue.", null, null);

            List<ESDRecordPriceLevel> mydataRecords = new List<ESDRecordPriceLevel>();
            ESDRecordPriceLevel record = null;

            for (int i = 0; i < 6; i++)
            {
                record = new ESDRecordPriceLevel();
                record.keyPriceLevelID = (i + 1).ToString();
                record.label = "Price Level " + (i + 1);
                mydataRecords.Add(record);
            }

            Dictionary<string, string> configItems = new Dictionary<string, string>();
            configItems.Add("dataFields", "keyPriceLevelID,label");

            mydocument.dataRecords = mydataRecords.ToArray();
            mydocument.configs = configItems;
            mydocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            mydocument.message = "Data successfully obtained.";

            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Price level data obtained from Attache7 data source.", "", MessageLogEvent.DEBUG);

            return mydocument;
        }

        /// <summary>
        /// Reads prices through the user-configured "productpricing" mapping rather than a fixed
        /// query. It emits one record per product and nonzero price level. It can restrict the
        /// output to products flagged by a custom boolean field.
        /// </summary>
        public override ESDocumentPrice getProductPricing()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get product price level pricing in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            ESDocumentPrice mydocument = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product pricing from the accounting system. Please inform us of this issue.", null, null);

            List<ESDRecordPrice> mydataRecords = new List<ESDRecordPrice>();
            ESDRecordPrice record = null;

            bool haveRecords = false;

            Dictionary<string, string> configItems = new Dictionary<string, string>();
            Dictionary<string, string> productListing = new Dictionary<string, string>();

            // Compared later with exactly "Y" and "N". Any other value, including null, passes
            // neither test in the row loop, so the query runs but produces no price records while
            // the result still reports success.
            string useProductCustomField = properties.getAdaptorProperty("UseProductCustomField");

            AdaptorDataMapping dataMap = null;
            if (adaptorDataMappingList.ContainsKey("productpricing"))
            {
                dataMap = adaptorDataMappingList["productpricing"];
            }

            // A missing mapping and an empty built query are both treated as incorrect
            // configuration, and in that case no connection is opened.
            if ( dataMap != null && dataMap.builtDataQuery.Length > 0)
            {
                try
                {
                    OdbcConnection odbcDataSourceConnection = new OdbcConnection(getODBCConnectionString(properties.getAdaptorProperty("DataSourceName"), properties.getAdaptorProperty("DataSourceUserID"), properties.getAdaptorProperty("DataSourceUserPassword")));
                    odbcDataSourceConnection.Open();

                    try
                    {
                        OdbcCommand odbcCMD;
                        OdbcDataReader odbcDataReader;

                        if (useProductCustomField == "Y")
                        {
                            int productCustomFieldID;
                            // A blank or non-numeric ProductCustomFieldID fails TryParse and
                            // leaves 0, so the query then asks for FldNo=0. The value is inserted
                            // as an integer, so only a number reaches the SQL.
                            int.TryParse(properties.getAdaptorProperty("ProductCustomFieldID"), out productCustomFieldID);
                            string productExportCustomFieldQuery = setDatabaseSQLQueryHooks("SELECT Code FROM {dataTableNamePrefix}PRODUDEFDATA WHERE FldNo=" + productCustomFieldID.ToString() + " AND BooleanFld='Y'");
                            try
                            {
                                odbcCMD = new OdbcCommand(productExportCustomFieldQuery, odbcDataSourceConnection);
                                odbcDataReader = odbcCMD.ExecuteReader();

                                while (odbcDataReader.Read())
                                {
                                    // The dictionary acts as a set keyed and valued by the same
                                    // trimmed code. Add throws on a duplicate code, which is
                                    // wrapped below and ends as a processing error.
                                    productListing.Add(odbcDataReader[0].ToString().Trim(), odbcDataReader[0].ToString().Trim());
                                }
                            }
                            catch (Exception e)
                            {
                                // Rethrowing adds the SQL to the message. The enclosing catch then
                                // logs it and sets the processing error, and the connection is
                                // still closed afterwards.
                                throw new Exception("An error occurred whilst trying obtain list of products to obtain pricing for, error message: " + e.Message + " SQL Query: " + productExportCustomFieldQuery, e);
                            }
                        }

                        // The mapped query also passes through setDatabaseSQLQueryHooks. Its
                        // columns are read by the alias that getDataMappingFieldAlias returns for
                        // each logical field name.
                        odbcCMD = new OdbcCommand(setDatabaseSQLQueryHooks(dataMap.builtDataQuery), odbcDataSourceConnection);
                        odbcDataReader = odbcCMD.ExecuteReader();

                        while (odbcDataReader.Read())
                        {
                            if (dataMap.exportFieldMap.ContainsKey("keyProductID")) // Likely not have been added if a none Attache field was chosen or left blank in UI, catching as a precaution. 
                            {
                                string productCode = odbcDataReader[dataMap.getDataMappingFieldAlias("keyProductID")].ToString().Trim();

                                // With UseProductCustomField "Y", a product "P1" absent from
                                // productListing is skipped. With "N", every row is used.
                                if (useProductCustomField == "N" || (useProductCustomField == "Y" && productListing.ContainsKey(productCode))) // Product is mapped to attribute.
                                { 
                                    // The loop counter 1 to 6 becomes keyPriceLevelID, matching
                                    // the fixed levels from getPriceLevels.
                                    for ( int i  = 1; i < 7;i++)
                                    {
                                        // A fresh record is made for each level. A level with no
                                        // mapped price field keeps whatever price the new record
                                        // starts with.
                                        record = new ESDRecordPrice();

                                        if (dataMap.exportFieldMap.ContainsKey("price" + i))
                                            record.price = Convert.ToDecimal(odbcDataReader[dataMap.getDataMappingFieldAlias("price" + i)]);

                                        // Zero prices produce no record, so a row with price1 10,
                                        // price2 0 and price3 8 yields records for levels 1 and 3
                                        // only. Negative prices are kept.
                                        if (record.price != 0)
                                        {
                                            record.keyProductID = productCode;
                                            record.keyPriceLevelID = i.ToString();
                                            // Every price record uses sell unit "1".
                                            record.keySellUnitID = "1";
                                            mydataRecords.Add(record);
                                        }
                                    }
                                }
                            }
                        }

                        // The dataFields config lists keyProductID, keyPriceLevelID, price and
                        // keySellUnitID.
                        configItems.Add("dataFields", "keyProductID,keyPriceLevelID,price,keySellUnitID");
                        // Reached only after all rows were read. A conversion failure on any row,
                        // for example a non-numeric price column, skips this and discards the
                        // partial records.
                        haveRecords = true;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product pricing data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", setDatabaseSQLQueryHooks(dataMap.builtDataQuery), MessageLogEvent.DEBUG);
                    }
                    catch (Exception e)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain product price data from " + CONNECTOR_INTERNAL_NAME + " data source.", e.Message, MessageLogEvent.ERROR);

                        mydocument.message = "An error occurred whilst trying to obtain product price data from " + CONNECTOR_EXTERNAL_NAME + ". Either the data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        mydocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    odbcDataSourceConnection.Close();
                }
                catch (Exception e)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " or close its connection.", e.Message, MessageLogEvent.ERROR);

                    mydocument.message = "The product prices could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    mydocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // This branch runs no query and opens no connection. haveRecords stays false, so
                // the configuration error is returned.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);

                mydocument.message = "The product prices could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Price Level Export not being configured correctly. Please review the Accounting Connector application's Product Price export.";
                mydocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }


            if (haveRecords)
            {
                mydocument.dataRecords = mydataRecords.ToArray();
                mydocument.configs = configItems;
                mydocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                mydocument.message = "Data successfully obtained.";
            }


            return mydocument;
        }

        /// <summary>
        /// Always returns success with an empty record array and empty configs, without opening a
        /// connection or running a query.
        /// </summary>
        public override ESDocumentPrice getProductQuantityPricing()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get Product Quantity Pricing in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            ESDocumentPrice mydocument = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain Product Quantity Pricing from the accounting system. Please inform us of this issue.", null, null);

            List<ESDRecordPrice> mydataRecords = new List<ESDRecordPrice>();
            ESDRecordPrice record = null;

            bool haveRecords = false;

            Dictionary<string, string> configItems = new Dictionary<string, string>();

            // Setting haveRecords here makes the success block below run on every call.
            haveRecords = true; // Attache does not have quantity pricing, returning empty record set

            if (haveRecords)
            {
                mydocument.dataRecords = mydataRecords.ToArray();
                mydocument.configs = configItems;
                mydocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                mydocument.message = "Data successfully obtained.";
            }

            return mydocument;
        }
    }
}
