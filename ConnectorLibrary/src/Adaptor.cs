using System;
using System.Collections.Generic;
using System.IO;
using EcommerceStandardsDocuments;

namespace ConnectorLibrary
{
    /// <summary>
    /// The base class of every accounting adaptor. The connector host creates each adaptor by
    /// reflection from connector_type.DLLName and ClassName, calling the adaptor's constructor with
    /// (int connectorAdaptorID, string connectorKey), then sets the fields below from the
    /// connector_adaptor row. An adaptor overrides the data exports and imports that its accounting
    /// system supports; the others answer that the adaptor does not support them.
    /// </summary>
    public class Adaptor
    {
        /// <summary>
        /// The ID of the connector_adaptor row this adaptor was loaded from.
        /// </summary>
        public int connectorAdaptorID = 0;

        /// <summary>
        /// The unique key that identifies the adaptor to the host and in requests.
        /// </summary>
        public string connectorKey = null;

        /// <summary>
        /// The name the user gave the adaptor.
        /// </summary>
        public string adaptorName = "";

        /// <summary>
        /// The key an ecommerce system sends (as "Basic " plus the key) to call the adaptor's web
        /// service. Set through setAuthenticationKey.
        /// </summary>
        public string authenticationKey = "";

        /// <summary>
        /// The routes of the adaptor's data mappings, keyed by data mapping name.
        /// </summary>
        public Dictionary<string, AdaptorDataMappingRoute> dataMappingRoutes = new Dictionary<string, AdaptorDataMappingRoute>();

        /// <summary>
        /// The ecommerce systems the adaptor sends data to, keyed by the
        /// EcommerceSystem.ECOMMERCE_SYSTEM_ID_ constants.
        /// </summary>
        public Dictionary<int, EcommerceSystem> ecommerceSystems = new Dictionary<int, EcommerceSystem>();

        /// <summary>
        /// The e-mail settings used for the adaptor's notifications. The port and timeout hold
        /// numbers as text, and emailSMTPEnableSSL holds Y or N.
        /// </summary>
        public string emailSMTP = "";
        public string emailSMTPUser = "";
        public string emailSMTPPass = "";
        public string emailSMTPEnableSSL = "";
        public string emailSMTPPort = "";
        public string emailSMTPTimeoutSeconds = "";
        public string emailFromAddress = "";
        public string emailToAddress = "";
        public string emailSubjectPrefix = "";

        /// <summary>
        /// Y or N settings for the records ecommerce systems send to the adaptor: whether an e-mail
        /// is sent when one is received, whether it is imported into the accounting system as soon
        /// as it arrives, and whether an imported record is locked against another import.
        /// </summary>
        public string sendSalesOrderImportEmail = "N";
        public string lockImportedOrders = "N";
        public string sendCustomerAccountPaymentEmail = "N";
        public string customerAccountPaymentsImportAutomatically = "N";
        public string lockImportedCustomerAccountPayments = "N";
        public string sendPurchaseOrderImportEmail = "N";
        public string purchaseOrdersImportAutomatically = "N";
        public string lockImportedPurchaseOrders = "N";
        public string sendSupplierInvoiceImportEmail = "N";
        public string supplierInvoicesImportAutomatically = "N";
        public string lockImportedSupplierInvoices = "N";

        /// <summary>
        /// Codes of data export messages passed to setDataExportMessage by name. The value of each
        /// is its message code.
        /// </summary>
        public enum DataExportMessageDescriptions
        {
            PERFORM_SQL = 1,
            CONFIGURATION_ERROR_GENERIC = 2,
            CONNECTOR_ERROR = 3,
            SQL_ERROR = 4,
            UNKNOWN = 5,
            NO_RECORDS = 9
        }

        /// <summary>
        /// The description of each data export message code. WebResultConstants.MESSAGE_SUCCESS (1),
        /// MESSAGE_ERROR_ADAPTOR_SETUP (3), MESSAGE_ERROR_DATA_SOURCE_PROCESSING (4),
        /// MESSAGE_ERROR_UNKNOWN (5) and MESSAGE_ERROR_ADAPTOR_SETUP_MAPPING (6) use the same codes.
        /// </summary>
        public static readonly Dictionary<int, string> DATA_EXPORT_MESSAGE_DESCRIPTIONS = new Dictionary<int, string>
        {
            {1, "The data export has finished."},
            {2, "The data source of the data export is not configured correctly."},
            {3, "The adaptor could not connect to its data source. Check the adaptor's connection settings."},
            {4, "An error occurred while querying or processing the data."},
            {5, "An unknown error occurred while exporting the data."},
            {6, "No data mapping is set for the data export, or its data source type is not supported."},
            {7, "A file named by a record could not be found, so the record was left out."},
            {8, "The data export is being routed through another adaptor."},
            {9, "The requested record could not be found or the request's values are not valid."},
            {10, "Data export progress."},
            {11, "The adaptor does not support exporting the data."}
        };

        /// <summary>
        /// The description of each data import message code. Code 3 is given when a statement
        /// that writes the data fails.
        /// </summary>
        public static readonly Dictionary<int, string> DATA_IMPORT_MESSAGE_DESCRIPTIONS = new Dictionary<int, string>
        {
            {3, "An error occurred while writing the data to the data source."},
            {101, "The data has been imported."},
            {102, "The data source of the data import is not configured correctly or could not be connected to."},
            {104, "The data could not be written to the data source, or the data source did not accept it."},
            {105, "An unknown error occurred while importing the data."},
            {106, "No data mapping is set for the data import, or its data source type is not supported."},
            {108, "Data import progress."}
        };

        /// <summary>
        /// The description of each routine message code.
        /// </summary>
        public static readonly Dictionary<int, string> ROUTINE_MESSAGE_DESCRIPTIONS = new Dictionary<int, string>
        {
            {1001, "The routine has run successfully."},
            {1002, "The routine could not run because of an error in its configuration or its connection."},
            {1004, "The routine failed."},
            {1005, "An unknown error occurred while running the routine."},
            {1012, "Routine progress."}
        };

        /// <summary>
        /// Sets the key ecommerce systems use to authenticate with the adaptor.
        /// </summary>
        public void setAuthenticationKey(string authenticationKey)
        {
            this.authenticationKey = authenticationKey;
        }

        /// <summary>
        /// Builds the message of a data export and logs it.
        /// </summary>
        /// <param name="connectorInternalName">The internal name of the adaptor (or its ID)</param>
        /// <param name="connectorExternalName">The name of the accounting system (or the adaptor's name)</param>
        /// <param name="dataName">The data being exported, such as "Products"</param>
        /// <param name="messageCode">A code of DATA_EXPORT_MESSAGE_DESCRIPTIONS</param>
        /// <param name="details">The details, such as the query run or an error's text</param>
        /// <param name="dataSourceName">The name of the data source type the data comes from</param>
        /// <returns>The message</returns>
        public static string setDataExportMessage(string connectorInternalName, string connectorExternalName, string dataName, int messageCode = 5, string details = "", string dataSourceName = "")
        {
            return buildMessage(DATA_EXPORT_MESSAGE_DESCRIPTIONS, connectorInternalName, dataName + " data export from " + connectorExternalName, messageCode, details, dataSourceName);
        }

        /// <summary>
        /// Builds the message of a data import and logs it.
        /// </summary>
        /// <param name="messageCode">A code of DATA_IMPORT_MESSAGE_DESCRIPTIONS</param>
        public static string setDataImportMessage(string connectorInternalName, string connectorExternalName, string dataName, int messageCode = 105, string details = "", string dataSourceName = "")
        {
            return buildMessage(DATA_IMPORT_MESSAGE_DESCRIPTIONS, connectorInternalName, dataName + " data import into " + connectorExternalName, messageCode, details, dataSourceName);
        }

        /// <summary>
        /// Builds the message of an adaptor routine and logs it.
        /// </summary>
        /// <param name="routineLabel">The label of the routine</param>
        /// <param name="messageCode">A code of ROUTINE_MESSAGE_DESCRIPTIONS</param>
        public static string setRoutineMessage(string connectorInternalName, string connectorExternalName, string routineLabel, int messageCode = 1005, string details = "", string dataSourceName = "")
        {
            return buildMessage(ROUTINE_MESSAGE_DESCRIPTIONS, connectorInternalName, (String.IsNullOrEmpty(routineLabel) ? "" : routineLabel + " ") + "routine of " + connectorExternalName, messageCode, details, dataSourceName);
        }

        /// <summary>
        /// Joins the subject, the code's description, the data source and the details into one
        /// message, for example "Attache7 Connector: Products data export from Attache: The data
        /// export has finished. Details: SELECT ...". The message is logged as a debug message, or
        /// as a warning for a record left out for its missing file (export code 7).
        /// </summary>
        private static string buildMessage(Dictionary<int, string> descriptions, string connectorInternalName, string subject, int messageCode, string details, string dataSourceName)
        {
            string description;
            if (!descriptions.TryGetValue(messageCode, out description))
            {
                description = "Message code " + messageCode + ".";
            }

            string message = connectorInternalName + ": " + subject + (String.IsNullOrEmpty(dataSourceName) ? "" : " (" + dataSourceName + ")") + ": " + description;
            MessageLogEvent.addMessage(connectorInternalName, message, details, descriptions == DATA_EXPORT_MESSAGE_DESCRIPTIONS && messageCode == 7 ? MessageLogEvent.WARNING : MessageLogEvent.DEBUG);

            if (!String.IsNullOrEmpty(details))
            {
                message += " Details: " + details;
            }
            return message;
        }

        /// <summary>
        /// Builds the answer to a data export that the adaptor does not support.
        /// </summary>
        private string notSupportedExportMessage(string dataName)
        {
            return setDataExportMessage(connectorAdaptorID.ToString(), adaptorName, dataName, 1, "Adaptor does not support exporting data.");
        }

        /// <summary>
        /// Builds the answer to a data import that the adaptor does not support.
        /// </summary>
        private string notSupportedImportMessage(string dataName)
        {
            return setDataImportMessage(connectorAdaptorID.ToString(), adaptorName, dataName, 105, "Adaptor does not support importing data.");
        }

        #region Adaptor set up

        /// <summary>
        /// Loads the adaptor's properties and its data mappings. Called by the host after the
        /// adaptor is registered; the host keeps an adaptor whose properties failed to load.
        /// </summary>
        /// <returns>True once the properties are loaded</returns>
        public virtual bool loadAdaptorProperties(Dictionary<string, AdaptorDataMapping> adaptorDataMappings)
        {
            return true;
        }

        /// <summary>
        /// Replaces one of the adaptor's data mappings with one reloaded from the database.
        /// </summary>
        /// <returns>True if the adaptor took the data mapping</returns>
        public virtual bool reloadAdaptorDataMapping(string dataMappingName, AdaptorDataMapping dataMapping)
        {
            return false;
        }

        /// <summary>
        /// Gets the value of one of the adaptor's properties, or an empty string.
        /// </summary>
        public virtual string getAdaptorProperty(string propertyName)
        {
            return "";
        }

        /// <summary>
        /// Checks that the adaptor can reach its accounting system.
        /// </summary>
        public virtual WebResult getAdaptorStatus()
        {
            return new WebResult(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Adaptor Status"));
        }

        /// <summary>
        /// Runs one of the adaptor's routines.
        /// </summary>
        public virtual WebResult runRoutine(int adaptorRoutineID)
        {
            return new WebResult(WebResult.WEB_RESULT_STATUS_FAIL, setRoutineMessage(connectorAdaptorID.ToString(), adaptorName, "", 1005, "Adaptor does not support running routines."));
        }

        /// <summary>
        /// Exports a document from the adaptor's data source.
        /// </summary>
        public virtual WebResult exportDocument()
        {
            return new WebResult(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Document"));
        }

        /// <summary>
        /// Converts a document sent in a request into another format. Returns an empty stream when
        /// the adaptor does not convert documents.
        /// </summary>
        public virtual MemoryStream convertDocument(Stream rawDocumentBody, Dictionary<string, string> requestParams)
        {
            return new MemoryStream();
        }

        #endregion

        #region Data imports

        public virtual ESDocument importOrderSale(ESDRecordOrderSale esRecordSalesOrder)
        {
            return new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedImportMessage("Order Sale"));
        }

        public virtual ESDocument importOrderPurchase(ESDRecordOrderPurchase esRecordPurchaseOrder)
        {
            return new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedImportMessage("Order Purchase"));
        }

        public virtual ESDocument importCustomerAccountPayment(ESDRecordCustomerAccountPayment customerAccountPayment)
        {
            return new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedImportMessage("Customer Account Payment"));
        }

        public virtual ESDocument importSupplierInvoice(ESDRecordSupplierInvoice esRecordSupplierInvoice)
        {
            return new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedImportMessage("Supplier Invoice"));
        }

        /// <summary>
        /// Imports an account into the accounting system; returns the result text.
        /// </summary>
        public virtual string importAccount()
        {
            return "";
        }

        #endregion

        #region Data exports

        public virtual ESDocumentProduct getProducts()
        {
            return new ESDocumentProduct(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Products"), new ESDRecordProduct[] { }, null);
        }

        public virtual ESDocumentAlternateCode getProductAlternateCodes()
        {
            return new ESDocumentAlternateCode(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Product Alternate Codes"), new ESDRecordAlternateCode[] { }, null);
        }

        public virtual ESDocumentAttachment getProductAttachments()
        {
            return new ESDocumentAttachment(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Product Attachments"), new ESDRecordAttachment[] { }, null);
        }

        public virtual ESDocumentAttribute getProductAttributes()
        {
            return new ESDocumentAttribute(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Product Attributes"), new ESDRecordAttributeProfile[] { }, new ESDRecordAttributeValue[] { }, null);
        }

        public virtual ESDocumentProductCombination getProductCombinations()
        {
            return new ESDocumentProductCombination(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Product Combinations"), new ESDRecordProductCombinationParent[] { }, new ESDRecordCombinationProfile[] { }, null);
        }

        public virtual ESDocumentImage getProductImages()
        {
            return new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Product Images"), new ESDRecordImage[] { }, null);
        }

        public virtual ESDocumentKit getProductKits()
        {
            return new ESDocumentKit(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Product Kits"), new ESDRecordKitComponent[] { }, null);
        }

        public virtual ESDocumentFlag getProductFlagMappings()
        {
            return new ESDocumentFlag(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Product Flags"), new ESDRecordFlagMapping[] { }, null);
        }

        public virtual ESDocumentPrice getProductPricing()
        {
            return new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Product Price Level Pricing"), new ESDRecordPrice[] { }, null);
        }

        public virtual ESDocumentPrice getProductQuantityPricing()
        {
            return new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Product Price Level Quantity Pricing"), new ESDRecordPrice[] { }, null);
        }

        public virtual ESDocumentPrice getProductAccountPricing()
        {
            return new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Product Customer Account Pricing"), new ESDRecordPrice[] { }, null);
        }

        public virtual ESDocumentCustomerAccountEnquiryProductPrice getProductCustomerAccountPrice(string keyCustomerAccountID, string keyProductID, decimal quantity)
        {
            return new ESDocumentCustomerAccountEnquiryProductPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Product Customer Account Price"), new ESDRecordCustomerAccountEnquiryProductPrice[] { }, null);
        }

        public virtual ESDocumentStockQuantity getProductStockQuantities(string keyProductID, string obtainAll)
        {
            return new ESDocumentStockQuantity(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Product Stock Quantities"), new ESDRecordStockQuantity[] { }, null);
        }

        public virtual ESDocumentPriceLevel getPriceLevels()
        {
            return new ESDocumentPriceLevel(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Price Levels"), new ESDRecordPriceLevel[] { }, null);
        }

        public virtual ESDocumentSellUnit getSellUnits()
        {
            return new ESDocumentSellUnit(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Sell Units"), new ESDRecordSellUnit[] { }, null);
        }

        public virtual ESDocumentCategory getCategories()
        {
            return new ESDocumentCategory(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Categories"), new ESDRecordCategory[] { }, null);
        }

        public virtual ESDocumentImage getCategoryImages()
        {
            return new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Category Images"), new ESDRecordImage[] { }, null);
        }

        public virtual ESDocumentImage getCategoryTreeImages()
        {
            return new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Category Tree Images"), new ESDRecordImage[] { }, null);
        }

        public virtual ESDocumentItemGroup getItemGroups()
        {
            return new ESDocumentItemGroup(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Item Groups"), new ESDRecordItemGroup[] { }, null);
        }

        public virtual ESDocumentItemRelation getItemRelations()
        {
            return new ESDocumentItemRelation(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Item Relations"), new ESDRecordItemRelation[] { }, null);
        }

        public virtual ESDocumentMaker getMakers()
        {
            return new ESDocumentMaker(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Makers"), new ESDRecordMaker[] { }, null);
        }

        public virtual ESDocumentMakerModel getMakerModels()
        {
            return new ESDocumentMakerModel(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Maker Models"), new ESDRecordMakerModel[] { }, null);
        }

        public virtual ESDocumentMakerModelMapping getMakerModelMappings()
        {
            return new ESDocumentMakerModelMapping(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Maker Model Mappings"), new ESDRecordMakerModelMapping[] { }, null);
        }

        public virtual ESDocumentLocation getLocations()
        {
            return new ESDocumentLocation(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Locations"), new ESDRecordLocation[] { }, null);
        }

        public virtual ESDocumentLocationContact getLocationContacts()
        {
            return new ESDocumentLocationContact(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Location Contacts"), new ESDRecordContact[] { }, null);
        }

        public virtual ESDocumentTaxcode getTaxcodes()
        {
            return new ESDocumentTaxcode(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Taxcodes"), new ESDRecordTaxcode[] { }, null);
        }

        public virtual ESDocumentSurcharge getSurcharges()
        {
            return new ESDocumentSurcharge(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Surcharges"), new ESDRecordSurcharge[] { }, null);
        }

        public virtual ESDocumentPaymentType getPaymentTypes()
        {
            return new ESDocumentPaymentType(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Payment Types"), new ESDRecordPaymentType[] { }, null);
        }

        public virtual ESDocumentSalesRep getSalesReps()
        {
            return new ESDocumentSalesRep(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Sales Representatives"), new ESDRecordSalesRep[] { }, null);
        }

        public virtual ESDocumentPurchaser getPurchasers()
        {
            return new ESDocumentPurchaser(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Purchasers"), new ESDRecordPurchaser[] { }, null);
        }

        public virtual ESDocumentCurrencyExchangeRate getCurrencyExchangeRates()
        {
            return new ESDocumentCurrencyExchangeRate(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Currency Exchange Rates"), new ESDRecordCurrencyExchangeRate[] { }, null);
        }

        public virtual ESDocumentGeneralLedgerAccount getGeneralLedgerAccounts()
        {
            return new ESDocumentGeneralLedgerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("General Ledger Accounts"), new ESDRecordGeneralLedgerAccount[] { }, null);
        }

        public virtual ESDocumentOrderSale getOrderSales(int ecommerceSystemID)
        {
            return new ESDocumentOrderSale(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Sales Orders"), new ESDRecordOrderSale[] { }, null);
        }

        public virtual ESDocumentCustomerAccount getCustomerAccounts()
        {
            return new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Customer Accounts"), new ESDRecordCustomerAccount[] { }, null);
        }

        public virtual ESDocumentCustomerAccountAddress getCustomerAccountAddresses()
        {
            return new ESDocumentCustomerAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Customer Account Addresses"), new ESDRecordCustomerAccountAddress[] { }, null);
        }

        public virtual ESDocumentCustomerAccountContact getCustomerAccountContacts()
        {
            return new ESDocumentCustomerAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Customer Account Contacts"), new ESDRecordContact[] { }, null);
        }

        public virtual ESDocumentCustomerAccountContract getUserAccountProductContracts()
        {
            return new ESDocumentCustomerAccountContract(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Customer Account Contracts"), new ESDRecordCustomerAccountContract[] { }, null);
        }

        public virtual ESDocumentCustomerAccount getCustomerAccountStatus(string keyCustomerAccountID, string checkOnHold, string checkBalance, string checkTerms)
        {
            return new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Customer Account Status"), new ESDRecordCustomerAccount[] { }, null);
        }

        public virtual ESDocumentCustomerAccountEnquiry getCustomerAccountRecords(string keyCustomerAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType)
        {
            return new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Customer Account Enquiry"));
        }

        public virtual ESDocumentCustomerAccountEnquiry getCustomerAccountRecord(string keyCustomerAccountID, string recordType, string keyRecordID)
        {
            return new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Customer Account Enquiry"));
        }

        public virtual ESDocumentCustomerAccountEnquiryLine getCustomerAccountEnquiryLineReport(string keyCustomerAccountID, string recordType, string reportID, string orderByField, string orderByDirection, int pageNumber, int numberOfRecords)
        {
            return new ESDocumentCustomerAccountEnquiryLine(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Customer Account Enquiry Line Report"));
        }

        public virtual ESDocumentSupplierAccount getSupplierAccounts()
        {
            return new ESDocumentSupplierAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Supplier Accounts"), new ESDRecordSupplierAccount[] { }, null);
        }

        public virtual ESDocumentSupplierAccountAddress getSupplierAccountAddresses()
        {
            return new ESDocumentSupplierAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Supplier Account Addresses"), new ESDRecordSupplierAccountAddress[] { }, null);
        }

        public virtual ESDocumentSupplierAccountContact getSupplierAccountContacts()
        {
            return new ESDocumentSupplierAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Supplier Account Contacts"), new ESDRecordContact[] { }, null);
        }

        public virtual ESDocumentSupplierAccountEnquiry getSupplierAccountRecords(string keySupplierAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType, string orderByField, string orderByDirection)
        {
            return new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Supplier Account Enquiry"));
        }

        public virtual ESDocumentSupplierAccountEnquiry getSupplierAccountRecord(string keySupplierAccountID, string recordType, string keyRecordID)
        {
            return new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, notSupportedExportMessage("Supplier Account Enquiry"));
        }

        #endregion
    }
}
