/*
 * Pulls open purchase orders for one supplier out of the ODBC data source named by the adaptor's
 * "DataSourceName" property and packs them into a supplier account enquiry document. It answers
 * the other export requests with either fixed sell unit data or a not-supported result. The
 * enquiry first confirms the supplier's CardRecordID exists, then builds a filtered SELECT whose
 * positional parameters come from the search text or the record ID list, and whose date filter
 * comes from setAccountingRecordDateClause. loadAdaptorProperties must run first, since the
 * enquiry and the status check read the shared properties object directly.
 * getAccountRecordTermsDueDate turns a terms code and its day or date value into a due date.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data.SQLite;

using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System.Web;
using System.Windows.Forms;

namespace AdaptorMYOBPrem195
{
    public partial class AdaptorMYOBPrem195 : Adaptor
    {
        /// <summary>
        /// Gets the supplier account enquiry records.
        /// </summary>
        /// <param name="keySupplierAccountID">The key supplier account identifier.</param>
        /// <param name="recordType">Type of the record.</param>
        /// <param name="beginDate">The begin date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="numberOfRecords">The number of records.</param>
        /// <param name="outstandingRecords">The outstanding records.</param>
        /// <param name="searchString">The search string.</param>
        /// <param name="keyRecordIDs">The key record i ds.</param>
        /// <param name="searchType">Type of the search.</param>
        /// <param name="orderByField">The order by field.</param>
        /// <param name="orderByDirection">The order by direction.</param>
        /// <returns></returns>
        public override ESDocumentSupplierAccountEnquiry getSupplierAccountRecords(string keySupplierAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType, string orderByField, string orderByDirection)
        {
            // The document starts out as an unknown error. Each failure branch below overwrites
            // its message and status, and only the success block at the end replaces it with a
            // success result, so any path that never sets success returns an error document.
            ESDocumentSupplierAccountEnquiry esDocSAE = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain supplier account enquiry records from the accounting/ERP system. Please inform us of this issue.", null);
            bool success = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            string query = "";
            int keySupplierAccountID_Int = 0;
            List<ESDRecordSupplierAccountEnquiryOrderPurchase> orderPurchaseRecords = null;
            ESDRecordSupplierAccountEnquiryOrderPurchase esdRecordOrderPurchase = null;
            // This is the Unix epoch in UTC, and dates read from the data source are turned into
            // milliseconds since this point. DateTime subtraction ignores Kind, so each stored
            // value is counted as if it were already UTC.
            DateTime minDate = new DateTime(1970, 01, 01, 0, 0, 0, DateTimeKind.Utc);
            // These are the values for the positional ? placeholders of the purchase query. They
            // are added in the order their placeholders appear in the WHERE clause, because ODBC
            // binds parameters by position, not by name.
            List<string> queryParameters = new List<string>();

            // Check if we are offering this type of record
            if (recordType == "ORDER_PURCHASE")
            {
                // This outer try covers opening the connection and the supplier lookup. Failures
                // in the purchase query itself are caught by the inner try further down, so this
                // handler reports a connection problem.
                try
                {
                    // The connection goes through a named ODBC data source taken from the loaded
                    // adaptor properties.
                    string conStr = "dsn=" + properties.getAdaptorProperty("DataSourceName") + ";SUPPRESS_WARNINGS=true;";
                    OdbcConnection myConnection = new OdbcConnection(conStr);
                    
                    // This confirms the supplier exists before anything else. If no row comes
                    // back, the method returns an invalid data result rather than an empty list.
                    OdbcCommand myCommand = new OdbcCommand("SELECT CardRecordID FROM Suppliers WHERE CardRecordID = ? ", myConnection);
                    myCommand.Parameters.AddWithValue("?", keySupplierAccountID);
                    myConnection.Open();
                    OdbcDataReader myReader = myCommand.ExecuteReader();
                    // If we have found the account in the accounting system, else error
                    if (myReader.Read())
                    {
                        // The ID read back from the database, not the caller's string, is what
                        // gets embedded in the purchase query and copied onto each record.
                        keySupplierAccountID_Int = Convert.ToInt32(myReader["CardRecordID"]);

                        // If the request is for orders, else no other export type currently 
                        if (recordType == "ORDER_PURCHASE")
                        {
                            string outstandingWhereClause = "";
                            // Only the exact string "true" turns on the outstanding filter. Any
                            // other value, including "True" or null, returns all matching orders.
                            if(outstandingRecords == "true")
                            {
                                // Outstanding orders are those whose InvoiceDeliveryID is anything
                                // other than 'A'.
                                outstandingWhereClause = " AND (InvoiceDeliveryID != 'A') ";
                            }                            

                            string whereClause = "";
                            if (!string.IsNullOrWhiteSpace(searchString))
                            {
                                // Free text search matches anywhere in the purchase number, and
                                // the text itself is passed as a bound parameter with % wildcards
                                // added on both sides. When search text is given, the date range
                                // is not applied.
                                whereClause = " AND PurchaseNumber LIKE ? ";
                                queryParameters.Add("%" + searchString + "%");
                            }
                            else
                            {
                                // Without search text the date range applies instead. With both
                                // dates zero this returns an empty string, so no date filter is
                                // added.
                                whereClause = setAccountingRecordDateClause(beginDate, endDate, "Purchases.PurchaseDate");
                            }

                            if(!string.IsNullOrWhiteSpace(keyRecordIDs))
                            {
                                // A record ID list replaces whatever filter was chosen above,
                                // search or date range alike. The parameter list is therefore
                                // cleared to drop any search value whose placeholder no longer
                                // exists.
                                string[] RecordIDs = keyRecordIDs.Split(',');
                                string RecordIDWhereClause = "";
                                queryParameters.Clear();
                                for (int i = 0; i < RecordIDs.Length; i++)
                                {
                                    RecordIDWhereClause = RecordIDWhereClause + ",?";
                                    // Each ID is URL-decoded before binding, so percent-encoded
                                    // characters inside an ID arrive as the literal characters.
                                    queryParameters.Add(HttpUtility.UrlDecode(RecordIDs[i]));
                                }
                                // Substring(1) drops the leading comma built by the loop. For
                                // "12,15" the loop builds ",?,?", and the clause becomes " AND
                                // PurchaseID IN (?,?) " with parameters "12" and "15".
                                whereClause = " AND PurchaseID IN (" + RecordIDWhereClause.Substring(1) + ") ";
                            }

                            // The list is created only on the ORDER_PURCHASE path, and the null
                            // checks further down rely on that.
                            orderPurchaseRecords = new List<ESDRecordSupplierAccountEnquiryOrderPurchase>();

                            // Create Query
                            query = "SELECT PurchaseNumber, PurchaseID, SupplierInvoiceNumber, PurchaseDate, ShipToAddress, ShippingMethod, ShippingMethods.ShippingMethodID AS FreightCarrierCode, PromisedDate, "
                                + "Comment, Suppliers.CardIdentification AS SupplierAccountCode "
                                + "FROM Purchases "
                                + "INNER JOIN Suppliers ON (Purchases.CardRecordID = Suppliers.CardRecordID) "
                                + "LEFT JOIN ShippingMethods ON(Purchases.ShippingMethodID = ShippingMethods.ShippingMethodID) "
                                + "WHERE PurchaseStatusID = 'OR' "
                                + "AND Purchases.CardRecordID = " + keySupplierAccountID_Int + " " + whereClause + " " + outstandingWhereClause + "ORDER BY PurchaseDate DESC";                            
                        }

                        // This reuses the still open connection from the supplier lookup. The
                        // query selects only purchases with status 'OR' for this supplier, newest
                        // first.
                        myCommand = new OdbcCommand(query, myConnection);
                        foreach (string queryParameter in queryParameters)
                        {
                            myCommand.Parameters.AddWithValue("?", queryParameter);
                        }

                        // Errors from running the query or reading rows are reported as a
                        // processing error. success stays false, so the error document is
                        // returned.
                        try
                        {
                            myReader = myCommand.ExecuteReader();

                            while (myReader.Read())
                            {
                                if (recordType == "ORDER_PURCHASE" && orderPurchaseRecords != null)
                                {
                                    esdRecordOrderPurchase = new ESDRecordSupplierAccountEnquiryOrderPurchase();
                                    // PurchaseID serves as both the key and the order ID, and the
                                    // purchase date as both the creation date and the order date.
                                    esdRecordOrderPurchase.keyOrderPurchaseID = myReader["PurchaseID"].ToString().Trim();
                                    esdRecordOrderPurchase.orderID = esdRecordOrderPurchase.keyOrderPurchaseID;
                                    esdRecordOrderPurchase.orderNumber = myReader["PurchaseNumber"].ToString().Trim();
                                    // This gives milliseconds since the epoch; for example, a
                                    // purchase date exactly one day after the epoch gives
                                    // 86,400,000.
                                    esdRecordOrderPurchase.creationDate = (long)(Convert.ToDateTime(myReader["PurchaseDate"]) - minDate).TotalMilliseconds;
                                    esdRecordOrderPurchase.orderDate = esdRecordOrderPurchase.creationDate;
                                    esdRecordOrderPurchase.locationLabel = myReader["ShipToAddress"].ToString().Trim();
                                    esdRecordOrderPurchase.language = WebResultConstants.LANG_EN_AU;
                                    esdRecordOrderPurchase.keySupplierAccountID = keySupplierAccountID_Int.ToString();
                                    // The supplier code comes from the Suppliers join, so every
                                    // row carries the account code of the one supplier being
                                    // queried.
                                    esdRecordOrderPurchase.supplierAccountCode = myReader["SupplierAccountCode"].ToString();

                                    // Comment, freight name and freight code are set only when the
                                    // column holds a non-empty value. Otherwise the record fields
                                    // keep whatever default the record type gives them.
                                    if (myReader["Comment"] != DBNull.Value && !string.IsNullOrEmpty(myReader["Comment"].ToString()))
                                    {
                                        esdRecordOrderPurchase.comment = myReader["Comment"].ToString().Trim();
                                    }
                                    // The supplier invoice number is checked only for DBNull, so
                                    // an empty string is still copied as the reference number.
                                    if (myReader["SupplierInvoiceNumber"] != DBNull.Value)
                                    {
                                        esdRecordOrderPurchase.referenceNumber = myReader["SupplierInvoiceNumber"].ToString().Trim();
                                    }
                                    if (myReader["ShippingMethod"] != DBNull.Value && !string.IsNullOrEmpty(myReader["ShippingMethod"].ToString()))
                                    {
                                        esdRecordOrderPurchase.freightCarrierName = myReader["ShippingMethod"].ToString().Trim();
                                    }
                                    if (myReader["FreightCarrierCode"] != DBNull.Value && !string.IsNullOrEmpty(myReader["FreightCarrierCode"].ToString()))
                                    {
                                        esdRecordOrderPurchase.freightCarrierCode = myReader["FreightCarrierCode"].ToString().Trim();
                                    }
                                    if (myReader["PromisedDate"] != DBNull.Value)
                                    {
                                        // The promised date is converted only when the driver
                                        // returns it as a DateTime. Any other non-null type leaves
                                        // the expected delivery date unset.
                                        if (myReader["PromisedDate"] is DateTime)
                                            esdRecordOrderPurchase.expectedDeliveryDate = (long)(Convert.ToDateTime(myReader["PromisedDate"]) - minDate).TotalMilliseconds;
                                    }
                                    orderPurchaseRecords.Add(esdRecordOrderPurchase);
                                }
                            }
                            // success is set only after every row has been read, so a failure part
                            // way through discards the partly filled list.
                            myReader.Close();
                            success = true;

                            MessageLogEvent.addMessage(this.CONNECTOR_INTERNAL_NAME, "Supplier Account Enquiry records data obtained from " + this.CONNECTOR_INTERNAL_NAME + " data source.", query, MessageLogEvent.DEBUG);
                        }
                        catch (Exception exception)
                        {
                            MessageLogEvent.addMessage(this.CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Supplier Account Enquiry records from " + this.CONNECTOR_INTERNAL_NAME + " data source.", "" + exception.Message + " Query: " + query, MessageLogEvent.ERROR);
                            esDocSAE.message = "An error occurred whilst trying to obtain Supplier Account Enquiry records from the accounting/ERP system. Either gathering the data has become unresponsive or a data error has occurred. Try requesting the data again or informing us of the issue if it still occurs.";
                            esDocSAE.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }
                        // This is reached after either the success path or the inner catch, and
                        // the connection is closed in both cases.
                        myConnection.Close();
                    }
                    else
                    {
                        // The supplier lookup returned no row, so the caller's key is logged to
                        // show which account was missing.
                        MessageLogEvent.addMessage(this.CONNECTOR_INTERNAL_NAME, "Unable to find and obtain Supplier Account Enquiry records from " + this.CONNECTOR_INTERNAL_NAME + " data source.", "Couldn't find record with the Key: " + keySupplierAccountID, MessageLogEvent.ERROR);
                        esDocSAE.message = "Unable to obtain Supplier Account Enquiry records from the accounting/ERP system since the account could not be found. Either the account has been changed or does not exist. Please inform us of this issue.";
                        esDocSAE.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_INVALID_DATA;
                    }
                }
                catch (Exception exception)
                {
                    // The query text is logged too. It is empty unless the failure happened after
                    // the purchase query was built.
                    MessageLogEvent.addMessage(this.CONNECTOR_INTERNAL_NAME, "Unable to connect to " + this.CONNECTOR_INTERNAL_NAME + " datasource or close its connection.", exception.Message + "\nQuery: " + query, MessageLogEvent.ERROR);
                    esDocSAE.message = "The Supplier Account Enquiry records could not be retrived from the accounting/ERP system due to a connection issue. Please inform us of this issue.";
                    esDocSAE.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Any record type other than ORDER_PURCHASE is refused as a configuration error
                // without touching the data source.
                MessageLogEvent.addMessage(this.CONNECTOR_INTERNAL_NAME, "Supplier Account Enquiry records cannot be obtained.", "An invalid record type was requested.", MessageLogEvent.ERROR);
                esDocSAE.message = "The Supplier Account Enquiry records could not be retrived from the accounting/ERP system since an invalid record type was requested. Please inform us of this issue";
                esDocSAE.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // If we were successful in gathering the records
            if (success)
            {                
                if (recordType == "ORDER_PURCHASE" && orderPurchaseRecords != null)
                {
                    esDocSAE.orderPurchaseRecords = orderPurchaseRecords.ToArray();
                    // totalDataRecords is the count of all rows returned, since every matching
                    // order is loaded in one pass.
                    esDocSAE.totalDataRecords = esDocSAE.orderPurchaseRecords.Length;
                }

                // configs is attached as an empty dictionary on this path.
                esDocSAE.configs = configs;
                esDocSAE.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esDocSAE.message = "Supplier Account Enquiry Record data successfully obtained.";
            }

            return esDocSAE;
        }

        /// <summary>
        /// Gets the sell units.
        /// </summary>
        /// <returns></returns>
        public override ESDocumentSellUnit getSellUnits()
        {
            // Create default result to reflect an error if not successful later on.            
            ESDocumentSellUnit esDocumentSellUnits = new ESDocumentSellUnit(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Sell Units", 5, ""), new ESDRecordSellUnit[0], null);
            // Sell units are built in code rather than read from the data source, so every call
            // returns the same two records.
            List<ESDRecordSellUnit> resultRecordList = new List<ESDRecordSellUnit>();

            Dictionary<string, string> configs = new Dictionary<string, string>();
            
            ESDRecordSellUnit esdRecordSellUnit = new ESDRecordSellUnit();
            esdRecordSellUnit.keySellUnitID = "1";
            esdRecordSellUnit.sellUnitCode = "EA";
            esdRecordSellUnit.sellUnitLabel = "EACH";
            // EA is flagged as the base unit with a base quantity of one, and other units refer to
            // it by its key "1".
            esdRecordSellUnit.isBaseUnit = "Y";
            esdRecordSellUnit.baseQuantity = 1;
            resultRecordList.Add(esdRecordSellUnit);

            esdRecordSellUnit = new ESDRecordSellUnit();
            esdRecordSellUnit.keySellUnitID = "2";
            esdRecordSellUnit.sellUnitCode = "PK";
            esdRecordSellUnit.sellUnitLabel = "PACK";
            esdRecordSellUnit.isBaseUnit = "N";
            // PK names EA as its parent through key "1" and has no base quantity set here.
            esdRecordSellUnit.keySellUnitParentID = "1";
            resultRecordList.Add(esdRecordSellUnit);

            // dataFields lists the record fields the document carries, and baseQuantity is not
            // among the names listed.
            configs.Add("dataFields", "keySellUnitID,sellUnitCode,sellUnitLabel,isBaseUnit,keySellUnitParentID");

            // The default error document built above is replaced here, so this method always
            // returns the success result.
            esDocumentSellUnits = new ESDocumentSellUnit(WebResultConstants.RESULT_SUCCESS, Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Sell Units", 1, ""), resultRecordList.ToArray(), configs);

            return esDocumentSellUnits;
        }

        /// <summary>
        /// Gets the makers.
        /// </summary>
        /// <returns></returns>
        public override ESDocumentMaker getMakers()
        {            
            // Create default result to reflect an error if not successful later on.            
            ESDocumentMaker esDocumentMakers = new ESDocumentMaker(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Makers", 5, ""), new ESDRecordMaker[0], null);

            // The default document is overwritten straight away with a not-supported result. The
            // status stays RESULT_ERROR_UNKNOWN and the record array is empty.
            esDocumentMakers = new ESDocumentMaker(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Makers", 1, "Adaptor does not support exporting data."), new ESDRecordMaker[0], null);
            return esDocumentMakers;
        }

        /// <summary>
        /// Gets the maker models.
        /// </summary>
        /// <returns></returns>
        public override ESDocumentMakerModel getMakerModels()
        {            
            // Create default result to reflect an error if not successful later on.            
            ESDocumentMakerModel esDocumentMakerModels = new ESDocumentMakerModel(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Maker Models", 5, ""), new ESDRecordMakerModel[0], null);

            // As with makers, maker models are not exported. The returned document keeps an
            // unknown error status, an empty record array and no configs.
            esDocumentMakerModels = new ESDocumentMakerModel(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Maker Models", 1, "Adaptor does not support exporting data."), new ESDRecordMakerModel[0], null);
            return esDocumentMakerModels;
        }

        /// <summary>
        /// Gets the maker model mappings.
        /// </summary>
        /// <returns></returns>
        public override ESDocumentMakerModelMapping getMakerModelMappings()
        {            
            // Create default result to reflect an error if not successful later on.            
            ESDocumentMakerModelMapping esDocumentMakerModelMappings = new ESDocumentMakerModelMapping(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 5, ""), new ESDRecordMakerModelMapping[0], null);

            // Maker model mappings are likewise not exported, and only the message differs from
            // the default document.
            esDocumentMakerModelMappings = new ESDocumentMakerModelMapping(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 1, "Adaptor does not support exporting data."), new ESDRecordMakerModelMapping[0], null);
            return esDocumentMakerModelMappings;
        }

        /// <summary>
        /// Gets the general ledger accounts.
        /// </summary>
        /// <returns></returns>
        public override ESDocumentGeneralLedgerAccount getGeneralLedgerAccounts()
        {
            // Create default result to reflect an error if not successful later on.            
            ESDocumentGeneralLedgerAccount esDocumentGeneralLedgerAccounts = new ESDocumentGeneralLedgerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 5, ""), new ESDRecordGeneralLedgerAccount[0], null);

            // General ledger accounts are not exported, so callers get an error status with an
            // empty array.
            esDocumentGeneralLedgerAccounts = new ESDocumentGeneralLedgerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 1, "Adaptor does not support exporting data."), new ESDRecordGeneralLedgerAccount[0], null);
            return esDocumentGeneralLedgerAccounts;
        }

        /// <summary>
        /// Gets the currency exchange rates.
        /// </summary>
        /// <returns></returns>
        public override ESDocumentCurrencyExchangeRate getCurrencyExchangeRates()
        {
            // Create default result to reflect an error if not successful later on.            
            ESDocumentCurrencyExchangeRate esDocumentCurrencyExchangeRates = new ESDocumentCurrencyExchangeRate(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 5, ""), new ESDRecordCurrencyExchangeRate[0], null);

            // Currency exchange rates are not exported, and the result follows the same
            // not-supported pattern as the other export methods here.
            esDocumentCurrencyExchangeRates = new ESDocumentCurrencyExchangeRate(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 1, "Adaptor does not support exporting data."), new ESDRecordCurrencyExchangeRate[0], null);
            return esDocumentCurrencyExchangeRates;
        }       

        /// <summary>
        /// Gets the order sales.
        /// </summary>
        /// <param name="ecommerceSystemID">The ecommerce system identifier.</param>
        /// <returns></returns>
        public override ESDocumentOrderSale getOrderSales(int ecommerceSystemID)
        {            
            // Create default result to reflect an error if not successful later on.            
            ESDocumentOrderSale esDocumentOrderSales = new ESDocumentOrderSale(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Sales Orders", 5, ""), new ESDRecordOrderSale[0], null);

            // Sales orders are not exported. The result carries an unknown error status, an empty
            // record array and the not-supported message.
            esDocumentOrderSales = new ESDocumentOrderSale(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Sales Orders", 1, "Adaptor does not support exporting data."), new ESDRecordOrderSale[0], null);
            return esDocumentOrderSales;
        }

        #region Common Functions

        /// <summary>
        /// Sets the accounting record date clause.
        /// </summary>
        /// <param name="beginDate">The begin date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="columnName">Name of the column.</param>
        /// <returns></returns>
        public string setAccountingRecordDateClause(long beginDate, long endDate, string columnName)
        {
            // The method returns an empty string when both bounds are zero, so callers can append
            // the result unconditionally.
            string whereClause = "";
            DateTime minDate = new DateTime(1970, 01, 01, 0, 0, 0, DateTimeKind.Utc);
            // Zero means an open bound. Only zero is checked, so a negative value, which falls
            // before the epoch, still counts as a set bound.
            if (beginDate != 0 && endDate != 0)
            {
                // Both bounds are inclusive and compared as yyyy-MM-dd strings at day granularity.
                // Each value is converted to the machine's local time before formatting, so a
                // timestamp at UTC midnight can become the previous day's date on a machine west
                // of UTC.
                whereClause = " AND " + columnName + " >= '" + minDate.AddMilliseconds(beginDate).ToLocalTime().ToString("yyyy-MM-dd") + "' AND " + columnName + " <='" + minDate.AddMilliseconds(endDate).ToLocalTime().ToString("yyyy-MM-dd") + "'";
            }
            else if (beginDate != 0)
            {
                // With only a lower bound, rows on or after the begin day are kept.
                whereClause = " AND " + columnName + " >= '" + minDate.AddMilliseconds(beginDate).ToLocalTime().ToString("yyyy-MM-dd") + "'";
            }
            else if (endDate != 0)
            {
                // With only an upper bound, rows on or before the end day are kept.
                whereClause = " AND " + columnName + " <= '" + minDate.AddMilliseconds(endDate).ToLocalTime().ToString("yyyy-MM-dd") + "'";
            }
            return whereClause;
        }

        /// <summary>
        /// Loads the adaptor properties.
        /// </summary>
        /// <param name="adaptorDataMappings">The adaptor data mappings.</param>
        /// <returns></returns>
        public override bool loadAdaptorProperties(Dictionary<string, AdaptorDataMapping> adaptorDataMappings)
        {
            // A fresh properties object replaces any earlier one on every call, and it is loaded
            // by this adaptor's connectorAdaptorID.
            this.properties = new AdaptorPropertiesMYOBPrem195();
            bool success = properties.loadAdaptorProperties(this.connectorAdaptorID);
            bool dm_success = false;

            try
            {
                // A null mapping dictionary makes the whole load report failure even when the
                // properties loaded.
                if (adaptorDataMappings != null)
                {
                    // The caller's dictionary is stored by reference, so later changes made by
                    // reloadAdaptorDataMapping are visible to anyone holding the same dictionary.
                    this.adaptorDataMappingList = adaptorDataMappings;
                    dm_success = true;
                }
            }
            catch (Exception exception)
            {
                MessageLogEvent.addMessage(this.CONNECTOR_INTERNAL_NAME, "An error whilst loading adaptor exports and imports.", exception.Message, MessageLogEvent.ERROR);
            }

            // This is true only when both the properties and the data mappings loaded.
            if (success && dm_success)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Reloads the adaptor data mapping.
        /// </summary>
        /// <param name="dataMappingName">Name of the data mapping.</param>
        /// <param name="dataMapping">The data mapping.</param>
        /// <returns></returns>
        public override bool reloadAdaptorDataMapping(string dataMappingName, AdaptorDataMapping dataMapping)
        {
            // Before loadAdaptorProperties has stored a mapping list there is nothing to update,
            // so the call reports false.
            if (this.adaptorDataMappingList != null)
            {
                // The indexer adds the mapping if the name is new and replaces it if the name
                // exists.
                this.adaptorDataMappingList[dataMappingName] = dataMapping;
                return true;
            }
            else
                return false;
        }

       
        /// <summary>
        /// Returns the named property from the loaded properties, or an empty string when
        /// loadAdaptorProperties has not run yet.
        /// </summary>
        public override string getAdaptorProperty(string propertyName)
        {
            if(properties != null)
            {
                return properties.getAdaptorProperty(propertyName);
            }
            else
                return "";
        }

        /// <summary>
        /// Gets the adaptor status.
        /// </summary>
        /// <returns></returns>
        public override WebResult getAdaptorStatus()
        {
            // The status check opens a connection through the same DataSourceName property the
            // enquiry uses, so properties must already be loaded.
            MessageLogEvent.addMessage(this.CONNECTOR_INTERNAL_NAME, "Request called to adaptor status.","",MessageLogEvent.DEBUG);
            WebResult result = testAccountingSystemConnection(properties.getAdaptorProperty("DataSourceName"));
            
            if (result.resultStatus != WebResultConstants.RESULT_SUCCESS)
            {
                MessageLogEvent.addMessage(this.CONNECTOR_INTERNAL_NAME, "Error occurred whilst accounting status was being checked.", result.message, MessageLogEvent.DEBUG);
                // The technical error text is kept only in the debug log. The caller receives a
                // general message, while the failure status from the test is kept.
                result.message = "Unable to connect to the accounting system, please check your accounting system and ensure it has been set up in the connector correctly.";
            }

            return result;
        }

        /// <summary>
        /// Builds a SQL select list of columns for the columns given
        /// A value in the column parameter i.e. "ItemID": This represents the table name to take the columns from
        /// Each Array represents the Fields within the tables parsed in.
        /// </summary>
        /// <param name="columnDictionary"></param>
        /// <returns></returns>
        public string generateColumnList(Dictionary<string, string[]> columnDictionary)
        {
            // The keys are joined with commas in enumeration order, and the string arrays in the
            // values are not read. For keys "ItemID" and "Name" the result is "ItemID,Name", and
            // an empty dictionary gives an empty string.
            String columnList = "";

            // The delimiter is empty for the first key and a comma after it, so no leading or
            // trailing comma appears.
            String delimiter = "";
            foreach (KeyValuePair<string, string[]> tableColumns in columnDictionary)
            {
                columnList += delimiter + tableColumns.Key;
                delimiter = ",";
            }

            return columnList;
        }

        /// <summary>
        /// Tests the accounting system connection.
        /// </summary>
        /// <param name="datasourceName">Name of the datasource.</param>
        /// <returns></returns>
        public static WebResult testAccountingSystemConnection(string datasourceName)
        {
            // Create default result to reflect an error if not successful later on.
            WebResult result = new WebResult(WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING, "Unable to connect to MYOB Premier.");
            // This uses the same DSN form as the enquiry, so a success here means that data source
            // name resolves and opens.
            string conStr = "DSN=" + datasourceName + ";SUPPRESS_WARNINGS=true;";
            OdbcConnection myConnection;
            OdbcCommand myCommand;

            try
            {
                try
                {
                    myConnection = new OdbcConnection(conStr);
                    // A query against the taxcodes table serves as the probe. No rows are read, so
                    // the result only shows that the table can be queried.
                    myCommand = new OdbcCommand("SELECT " + "taxcode" + " FROM " + "taxcodes", myConnection);
                    myConnection.Open();
                    // Success depends only on this executing without an exception.
                    myCommand.ExecuteReader();
                    myConnection.Close();

                    result.message = "successfully connected to MYOB Premier";
                    result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                }
                catch (Exception exception)
                {
                    // Any exception, whether from building, opening or executing, leaves the
                    // processing error status and adds the driver's message for the user.
                    result.message = "Unable to connecto to MYOB Premier, please check the creditials have been set up correctly and that MYOB Premier is running.\n\nTechnical Details: " + exception.Message;
                }

            }
            finally
            {

            }


            return result;
        }

        /// <summary>
        /// Gets the account record terms due date.
        /// </summary>
        /// <param name="termsID">The terms identifier.</param>
        /// <param name="termsDay">The terms day.</param>
        /// <param name="termsDate">The terms date.</param>
        /// <param name="termsStartDate">The terms start date.</param>
        /// <returns></returns>
        public static DateTime getAccountRecordTermsDueDate(string termsID, string termsDay, string termsDate, DateTime termsStartDate)
        {
            // DateTime.MinValue is returned for any terms code not handled below. GND adds
            // termsDay days to the start date itself, so a start on the 5th with termsDay 30 lands
            // thirty calendar days later, whatever the month lengths.
            DateTime useDueDate = DateTime.MinValue;

            // For NDAE the count starts from the first day of the month after the start date. A
            // start on the 15th with termsDay 10 gives the 11th of the next month, since ten days
            // are added to the 1st. A non-numeric termsDay makes Convert.ToInt32 throw.
            if (termsID == "NDAE") //  Net due day(s) after end of month(s);
            {
                useDueDate = new DateTime(termsStartDate.Year, termsStartDate.Month, 1);
                useDueDate = useDueDate.AddMonths(1);
                // D day(s) after end of M month(s)
                useDueDate = useDueDate.AddDays(Convert.ToInt32(termsDay));
            }
            else if (termsID == "GND") // Net days
            {
                // D day(s) after invoice
                useDueDate = termsStartDate.AddDays(Convert.ToInt32(termsDay));
            }
            else if (termsID == "DMAE") // Day(s) to discount due after M month(s)
            {
                // DMAE works from the first day of the month after the start date.
                useDueDate = new DateTime(termsStartDate.Year, termsStartDate.Month, 1);
                useDueDate = useDueDate.AddMonths(1);

                // EOM gives the last day of that following month: one more month is added to its
                // first day and one day is taken off.
                if (termsDate == "EOM")
                {
                    useDueDate = useDueDate.AddMonths(1);
                    useDueDate = useDueDate.AddDays((-1));
                }
                else
                {
                    // Otherwise termsDate names a day of the following month, so adding termsDate
                    // - 1 days to its 1st gives the 20th for a termsDate of 20. A termsDate past
                    // that month's length rolls into the month after it.
                    useDueDate = useDueDate.AddDays(Convert.ToInt32(termsDate) - 1);
                }
            }
            else if (termsID == "DOM") // Day(s) to discount due of following month
            {
                if (termsDate == "EOM")
                {
                    // For DOM with EOM, the first of the start month plus one month minus one day
                    // is the last day of the start month itself. For example, a start on the 10th
                    // of a 30-day month gives the 30th of that same month.
                    useDueDate = new DateTime(termsStartDate.Year, termsStartDate.Month, 1);
                    useDueDate = useDueDate.AddMonths(1);
                    useDueDate = useDueDate.AddDays(-1);
                }
                else
                {
                    // If the start day is already past termsDate, the due date is termsDate in the
                    // next month; otherwise it is termsDate in the start month. Starting on the
                    // 20th with termsDate 15 gives the 15th of the next month; starting on the
                    // 10th gives the 15th of the same month. A termsDate larger than the month's
                    // length gives its last day, so 31 in a 30-day month gives the 30th.
                    if (termsStartDate.Day > Convert.ToInt32(termsDate))
                    {
                        // Here termsDate is smaller than the start day, so it is a valid day of
                        // the start month and the DateTime can be built before moving one month
                        // on. AddMonths clamps to the end of a shorter month, so a termsDate of 30
                        // after a start on January 31st yields the last day of February.
                        useDueDate = new DateTime(termsStartDate.Year, termsStartDate.Month, Convert.ToInt32(termsDate));
                        useDueDate = useDueDate.AddMonths(1);
                    }
                    else
                    {
                        useDueDate = new DateTime(termsStartDate.Year, termsStartDate.Month, Math.Min(Convert.ToInt32(termsDate), DateTime.DaysInMonth(termsStartDate.Year, termsStartDate.Month)));
                    }
                }
            }

            // Only the GND branch keeps the time of day from termsStartDate. The NDAE, DMAE and
            // DOM branches build dates at midnight from year, month and day.
            return useDueDate;
        }
        #endregion
    }
}
