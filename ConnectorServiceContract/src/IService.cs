/*
 * Declares the HTTP operations the connector service answers: each method binds its arguments from
 * the query string through its UriTemplate, with GET used for reads and POST for imports, document
 * conversion and routines. Most operations return a raw WCF Message, so the implementing class
 * builds the response body and chooses its format itself. getConnectorStatus and runRoutine
 * instead return typed objects that WCF serializes to JSON. convertDocument works on streams both
 * ways, so neither its request nor its response goes through a serializer. POST operations other
 * than convertDocument bind no parameter to the request body, so the body is not passed in as an
 * argument.
 */
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using ConnectorLibrary;

namespace ConnectorServiceContract
{
    /// <summary>
    /// The REST contract that Service1 serves to the ecommerce systems: GET for the exports and enquiries, POST for
    /// the imports, convertDocument and runRoutine. The adaptor is chosen by the request's Authorization header.
    /// </summary>
    [ServiceContract]
    public interface IService
    {
        /// <summary>
        /// Only key comes from the URL; the posted body is bound to no parameter of this method,
        /// and the Message return leaves the response format to the implementation.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "importSalesOrders?key={key}")]
        Message importSalesOrders(string key);

        /// <summary>
        /// This import names the adaptor by adaptorKey and adaptorPassword in the query string
        /// rather than by key, so both values travel as part of the URL.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "importPurchaseOrders?adaptorKey={adaptorKey}&adaptorPassword={adaptorPassword}")]
        Message importPurchaseOrders(string adaptorKey, string adaptorPassword);

        /// <summary>
        /// No URL parameters at all: the template matches the bare path, and any selection of the
        /// adaptor must come from elsewhere in the request.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "importCustomerAccountPayment")]
        Message importCustomerAccountPayment();

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "importSupplierAccountInvoices")]
        Message importSupplierAccountInvoices();

        /// <summary>
        /// Query variables in a UriTemplate are optional, so a request without ?key= still reaches
        /// getProducts, with key left null.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "getProducts?key={key}")]
        Message getProducts(string key);

        [OperationContract]
        [WebGet(UriTemplate = "getTaxcodes?key={key}")]
        Message getTaxcodes(string key);

        [OperationContract]
        [WebGet(UriTemplate = "getPriceLevels?key={key}")]
        Message getPriceLevels(string key);

        [OperationContract]
        [WebGet(UriTemplate = "getCustomerAccounts?key={key}")]
        Message getCustomerAccounts(string key);

        /// <summary>
        /// The three check flags are declared as strings, so WCF converts nothing and accepts any
        /// text; turning them into true or false is up to the implementation.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "getCustomerAccountStatus?key={key}&keyCustomerAccountID={keyCustomerAccountID}&checkOnHold={checkOnHold}&checkBalance={checkBalance}&checkTerms={checkTerms}")]
        Message getCustomerAccountStatus(string key, string keyCustomerAccountID, string checkOnHold, string checkBalance, string checkTerms);

        [OperationContract]
        [WebGet(UriTemplate = "getCustomerAccountAddresses?key={key}")]
        Message getCustomerAccountAddresses(string key);

        [OperationContract]
        [WebGet(UriTemplate = "getCustomerAccountContacts?key={key}")]
        Message getCustomerAccountContacts(string key);

        [OperationContract]
        [WebGet(UriTemplate = "getUserAccountProductContracts?key={key}")]
        Message getUserAccountProductContracts(string key);

        [OperationContract]
        [WebGet(UriTemplate = "getProductPricing?key={key}")]
        Message getProductPricing(string key);

        [OperationContract]
        [WebGet(UriTemplate = "getProductQuantityPricing?key={key}")]
        Message getProductQuantityPricing(string key);

        [OperationContract]
        [WebGet(UriTemplate = "getProductAccountPricing?key={key}")]
        Message getProductAccountPricing(string key);

        /// <summary>
        /// quantity is a decimal, so WCF's query string converter parses it before the call; text
        /// that is not a decimal makes WCF reject the request without
        /// getProductCustomerAccountPrice running.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "getProductCustomerAccountPrice?key={key}&keyCustomerAccountID={keyCustomerAccountID}&keyProductID={keyProductID}&quantity={quantity}")]
        Message getProductCustomerAccountPrice(string key, string keyCustomerAccountID, string keyProductID, decimal quantity);

        [OperationContract]
        [WebGet(UriTemplate = "getProductCategories?key={key}")]
        Message getProductCategories(string key);

        [OperationContract]
        [WebGet(UriTemplate = "getProductFlags?key={key}")]
        Message getProductFlags(string key);

        [OperationContract]
        [WebGet(UriTemplate = "getProductKits?key={key}")]
        Message getProductKits(string key);

        /// <summary>
        /// obtainAll is a string, like the check flags of getCustomerAccountStatus, so its meaning
        /// as a switch is decided by the implementation.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "getProductStockQuantities?key={key}&keyProductID={keyProductID}&obtainAll={obtainAll}")]
        Message getProductStockQuantities(string key, string keyProductID, string obtainAll);

        [OperationContract]
        [WebGet(UriTemplate = "getSalesReps?key={key}")]
        Message getSalesReps(string key);

        [OperationContract]
        [WebGet(UriTemplate = "getProductAlternateCodes?key={key}")]
        Message getProductAlternateCodes(string key);

        [OperationContract]
        [WebGet(UriTemplate = "getProductWarehouses?key={key}")]
        Message getProductWarehouses(string key);

        [OperationContract]
        [WebGet(UriTemplate = "getLocationContacts?key={key}")]
        Message getLocationContacts(string key);

        [OperationContract]
        [WebGet(UriTemplate = "getProductAttributes?key={key}")]
        Message getProductAttributes(string key);

        [OperationContract]
        [WebGet(UriTemplate = "getProductCombinations?key={key}")]
        Message getProductCombinations(string key);

        /// <summary>
        /// A single record is picked by the account, recordType and keyRecordID together; the
        /// adaptor is named by adaptorKey and adaptorPassword in the query string, as for
        /// importPurchaseOrders.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "getCustomerAccountRecord?adaptorKey={adaptorKey}&adaptorPassword={adaptorPassword}&keyCustomerAccountID={keyCustomerAccountID}&recordType={recordType}&keyRecordID={keyRecordID}")]
        Message getCustomerAccountRecord(string adaptorKey, string adaptorPassword, string keyCustomerAccountID, string recordType, string keyRecordID);

        /// <summary>
        /// beginDate and endDate are longs and pageNumber and numberOfRecords ints, all converted
        /// by WCF, so a non-numeric value fails before the call; keyRecordIDs arrives as one
        /// string, and splitting it into IDs is left to the implementation.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "getCustomerAccountEnquiry?adaptorKey={adaptorKey}&adaptorPassword={adaptorPassword}&keyCustomerAccountID={keyCustomerAccountID}&recordType={recordType}&beginDate={beginDate}&endDate={endDate}&pageNumber={pageNumber}&numberOfRecords={numberOfRecords}&outstandingRecords={outstandingRecords}&searchString={searchString}&keyRecordIDs={keyRecordIDs}&searchType={searchType}")]
        Message getCustomerAccountEnquiry(string adaptorKey, string adaptorPassword, string keyCustomerAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType);

        /// <summary>
        /// Unlike getCustomerAccountEnquiry, this template carries no key or adaptor credentials,
        /// only the account, report and paging values.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "getCustomerAccountEnquiryLineReport?keyCustomerAccountID={keyCustomerAccountID}&recordType={recordType}&reportID={reportID}&orderByField={orderByField}&orderByDirection={orderByDirection}&pageNumber={pageNumber}&numberOfRecords={numberOfRecords}")]
        Message getCustomerAccountEnquiryLineReport(string keyCustomerAccountID, string recordType, string reportID, string orderByField, string orderByDirection, int pageNumber, int numberOfRecords);

        /// <summary>
        /// This and the following parameterless GETs take nothing from the URL; any query string
        /// sent along is not bound to an argument.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "getItemRelations")]
        Message getItemRelations();

        [OperationContract]
        [WebGet(UriTemplate = "getItemGroups")]
        Message getItemGroups();

        [OperationContract]
        [WebGet(UriTemplate = "getSurcharges")]
        Message getSurcharges();

        [OperationContract]
        [WebGet(UriTemplate = "getPaymentTypes")]
        Message getPaymentTypes();

        [OperationContract]
        [WebGet(UriTemplate = "getPurchasers")]
        Message getPurchasers();

        [OperationContract]
        [WebGet(UriTemplate = "getSupplierAccounts")]
        Message getSupplierAccounts();

        [OperationContract]
        [WebGet(UriTemplate = "getSupplierAccountAddresses")]
        Message getSupplierAccountAddresses();

        /// <summary>
        /// The only supplier operation that takes key in its query string; the other supplier
        /// exports and enquiries have none.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "getSupplierAccountContacts?key={key}")]
        Message getSupplierAccountContacts(string key);

        [OperationContract]
        [WebGet(UriTemplate = "getSupplierAccountRecord?keySupplierAccountID={keySupplierAccountID}&recordType={recordType}&keyRecordID={keyRecordID}")]
        Message getSupplierAccountRecord(string keySupplierAccountID, string recordType, string keyRecordID);

        /// <summary>
        /// Besides the filters of getCustomerAccountEnquiry, the supplier enquiry takes
        /// orderByField and orderByDirection as free text, leaving their checking to the
        /// implementation.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "getSupplierAccountEnquiry?keySupplierAccountID={keySupplierAccountID}&recordType={recordType}&beginDate={beginDate}&endDate={endDate}&pageNumber={pageNumber}&numberOfRecords={numberOfRecords}&outstandingRecords={outstandingRecords}&searchString={searchString}&keyRecordIDs={keyRecordIDs}&searchType={searchType}&orderByField={orderByField}&orderByDirection={orderByDirection}")]
        Message getSupplierAccountEnquiry(string keySupplierAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType, string orderByField, string orderByDirection);

        [OperationContract]
        [WebGet(UriTemplate = "getSellUnits")]
        Message getSellUnits();

        [OperationContract]
        [WebGet(UriTemplate = "getMakers")]
        Message getMakers();

        [OperationContract]
        [WebGet(UriTemplate = "getMakerModels")]
        Message getMakerModels();

        [OperationContract]
        [WebGet(UriTemplate = "getMakerModelMappings")]
        Message getMakerModelMappings();

        [OperationContract]
        [WebGet(UriTemplate = "getGeneralLedgerAccounts")]
        Message getGeneralLedgerAccounts();

        [OperationContract]
        [WebGet(UriTemplate = "getCurrencyExchangeRates")]
        Message getCurrencyExchangeRates();

        /// <summary>
        /// Returns a typed object that WCF serializes to JSON because of ResponseFormat, unlike the
        /// Message operations, whose bodies the implementation writes directly.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "getConnectorStatus?key={key}", ResponseFormat = WebMessageFormat.Json)]
        WebResultConnectorStatus getConnectorStatus(string key);

        /// <summary>
        /// With a single Stream parameter and a Stream result, WCF hands over the whole request
        /// body unparsed and sends back whatever bytes the returned stream holds.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "convertDocument")]
        Stream convertDocument(Stream rawDocumentBody);

        /// <summary>
        /// adaptorRoutineID is an int converted from the query string, so a non-numeric value is
        /// rejected before runRoutine runs; the WebResult is serialized to JSON.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "runRoutine?key={key}&adaptorRoutineID={adaptorRoutineID}", ResponseFormat = WebMessageFormat.Json)]
        WebResult runRoutine(string key, int adaptorRoutineID);
    }
}
