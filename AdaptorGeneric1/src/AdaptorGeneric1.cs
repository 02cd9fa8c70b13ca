/*
 * Imports order sales, purchase orders, customer account payments and supplier invoices, and
 * exports products, tax codes and customer accounts, through data mappings configured for the
 * adaptor. Each public method looks up its mappings by fixed lowercase keys in
 * adaptorDataMappingList, which must be filled before any call. It then switches on the data
 * source type of its main mapping and passes the record and the mappings to the handler for CSV,
 * HTTP_ESD, MSSQLSERVER, ODBC, HTTP_WS_JSON or SQLITE3. Every method starts from a pre-built error
 * document and replaces it with the handler's result; when no branch runs, it returns an
 * incorrect-configuration error instead. Only the HTTP_WS_JSON branch opens a data source session
 * first, passes the session ID to its handler, and destroys the session afterwards.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Web;
using System.Xml.Serialization;

namespace AdaptorGeneric1
{
    public partial class AdaptorGeneric1 : Adaptor
    {
        /// <summary>
        /// A compile-time constant, so any assembly that reads it has the value 8 copied in when it
        /// is built; changing it means rebuilding those callers too.
        /// </summary>
        public const int ADAPTOR_TYPE_ID = 8;

        /// <summary>
        /// Passed as the first name argument to every setDataImportMessage and setDataExportMessage
        /// call below, so it appears in each status message this class builds. Unlike
        /// ADAPTOR_TYPE_ID, these two names are readonly instance fields, not compile-time
        /// constants.
        /// </summary>
        public readonly string CONNECTOR_INTERNAL_NAME = "Generic1 Adaptor";
        /// <summary>
        /// The second name argument to the same message builders; changing either string changes
        /// the text of every import and export message from this adaptor.
        /// </summary>
        public readonly string CONNECTOR_EXTERNAL_NAME = "Generic Adaptor";

        public AdaptorPropertiesGeneric1 properties = null;

        /// <summary>
        /// Maps fixed lowercase keys such as "importordersale", "products" or "taxcode" to mapping
        /// settings. It is still null after construction, and every method below calls ContainsKey
        /// on it without a null check, so it must be assigned before any import or export runs. A
        /// key that is absent only leaves the matching local mapping null.
        /// </summary>
        public Dictionary<string, AdaptorDataMapping> adaptorDataMappingList = null;

        /// <summary>
        /// Purpose: Constructor
        /// </summary>
        /// <param name="adaptorID"></param>
        /// <param name="connectorKey"></param>
        public AdaptorGeneric1(int adaptorID, string connectorKey)
        {
            // Only the ID and key are stored here; no mappings are loaded, so the object cannot
            // import or export until adaptorDataMappingList is set.
            connectorAdaptorID = adaptorID;
            // The this qualifier is needed because the parameter has the same name as the member
            // it fills; without it, the parameter would be assigned to itself and the member would
            // keep its old value.
            this.connectorKey = connectorKey;
        }

        /// <summary>
        /// Purpose: Import an ESDRecordOrderSale (order sale) into the target system
        /// </summary>
        /// <param name="esRecordSalesOrder"></param>
        /// <returns></returns>
        public override ESDocument importOrderSale(ESDRecordOrderSale esRecordSalesOrder)
        {
            // Pre-built failure result with message code 105 and status RESULT_ERROR_UNKNOWN. It
            // is returned unchanged if the HTTP_WS_JSON session cannot be created. If no data
            // source case matches, the check at the end rewrites it into the configuration error;
            // in every other path the handler's document replaces it.
            ESDocument esDocument = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataImportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Order Sale", 105, ""));

            // Each handled data source case sets this to true before it does any work, so the
            // check at the end fires only when no case ran at all.
            bool isImportIntoConnectorKeySupported = false;
            // Filled only by createDataSourceSession in the HTTP_WS_JSON branch; the other
            // branches never read it.
            string sessionID = "";

            // Holds the mapping stored under "importordersale". Its data source alone selects the
            // branch below; the nine child mappings declared after it are only passed on to the
            // handler.
            AdaptorDataMapping importOrderSiteAdaptorDataMapping = null;
            AdaptorDataMapping importOrderSaleLineAdaptorDataMapping = null;
            AdaptorDataMapping importOrderSaleTextLineAdaptorDataMapping = null;
            AdaptorDataMapping importOrderSaleLineTaxAdaptorDataMapping = null;
            AdaptorDataMapping importOrderSaleLineAttributeAdaptorDataMapping = null;
            AdaptorDataMapping importOrderSaleLineAttributeProfileAdaptorDataMapping = null;
            AdaptorDataMapping importOrderSalePaymentAdaptorDataMapping = null;
            AdaptorDataMapping importOrderSaleProductDeliveryAdaptorDataMapping = null;
            AdaptorDataMapping importOrderSaleSurchargeAdaptorDataMapping = null;
            AdaptorDataMapping importOrderSaleSurchargeTaxAdaptorDataMapping = null;
            // Each mapping is looked up under its own key and stays null when that key is missing.
            // A configuration that defines only the header therefore still reaches a handler,
            // which receives null for every child mapping. How a null child is treated is decided
            // inside that handler.
            if (adaptorDataMappingList.ContainsKey("importordersale"))
            {
                importOrderSiteAdaptorDataMapping = adaptorDataMappingList["importordersale"];
            }
            if (adaptorDataMappingList.ContainsKey("importordersaleline"))
            {
                importOrderSaleLineAdaptorDataMapping = adaptorDataMappingList["importordersaleline"];
            }
            if (adaptorDataMappingList.ContainsKey("importordersaletextline"))
            {
                importOrderSaleTextLineAdaptorDataMapping = adaptorDataMappingList["importordersaletextline"];
            }
            if (adaptorDataMappingList.ContainsKey("importordersalelinetax"))
            {
                importOrderSaleLineTaxAdaptorDataMapping = adaptorDataMappingList["importordersalelinetax"];
            }
            if (adaptorDataMappingList.ContainsKey("importordersalelineattribute"))
            {
                importOrderSaleLineAttributeAdaptorDataMapping = adaptorDataMappingList["importordersalelineattribute"];
            }
            if (adaptorDataMappingList.ContainsKey("importordersalelineattributeprofile"))
            {
                importOrderSaleLineAttributeProfileAdaptorDataMapping = adaptorDataMappingList["importordersalelineattributeprofile"];
            }
            if (adaptorDataMappingList.ContainsKey("importordersalepayment"))
            {
                importOrderSalePaymentAdaptorDataMapping = adaptorDataMappingList["importordersalepayment"];
            }
            if (adaptorDataMappingList.ContainsKey("importordersaleproductdelivery"))
            {
                importOrderSaleProductDeliveryAdaptorDataMapping = adaptorDataMappingList["importordersaleproductdelivery"];
            }
            if (adaptorDataMappingList.ContainsKey("importordersalesurcharge"))
            {
                importOrderSaleSurchargeAdaptorDataMapping = adaptorDataMappingList["importordersalesurcharge"];
            }
            if (adaptorDataMappingList.ContainsKey("importordersalesurchargetax"))
            {
                importOrderSaleSurchargeTaxAdaptorDataMapping = adaptorDataMappingList["importordersalesurchargetax"];
            }

            // Both the header mapping and its data source must be present. Otherwise the switch is
            // skipped, the flag stays false, and the configuration error is returned.
            if (importOrderSiteAdaptorDataMapping != null && importOrderSiteAdaptorDataMapping.adaptorDataSource != null)
            {
                // The switch has no default case. A type ID not listed here leaves the flag false
                // and produces the same configuration error as a missing mapping.
                switch (importOrderSiteAdaptorDataMapping.adaptorDataSource.dataSourceTypeID)
                {
                    // The CSV, MSSQLSERVER, ODBC and SQLITE3 branches all call a static
                    // importOrderSale with the same twelve arguments in the same order: this
                    // adaptor, the record, the header mapping, then the nine child mappings from
                    // line to surcharge tax. Reordering the locals in one call but not the others
                    // would hand a handler the wrong mapping for a position.
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        isImportIntoConnectorKeySupported= true;
                        // The handler's document replaces the pre-built one entirely, so its
                        // status and message are what the caller receives.
                        esDocument = AdaptorDataSourceTypeCSV.importOrderSale(this, esRecordSalesOrder, importOrderSiteAdaptorDataMapping,
                            importOrderSaleLineAdaptorDataMapping, importOrderSaleTextLineAdaptorDataMapping, importOrderSaleLineTaxAdaptorDataMapping,
                            importOrderSaleLineAttributeAdaptorDataMapping, importOrderSaleLineAttributeProfileAdaptorDataMapping,
                            importOrderSalePaymentAdaptorDataMapping, importOrderSaleProductDeliveryAdaptorDataMapping, importOrderSaleSurchargeAdaptorDataMapping,
                            importOrderSaleSurchargeTaxAdaptorDataMapping);
                        break;
                    // Unlike the file and database branches, this one passes no child mappings. It
                    // sends the whole record as a document and addresses it with the header
                    // mapping alone.
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        isImportIntoConnectorKeySupported = true;
                        // Wraps the single record in a one-element order sale document marked
                        // RESULT_SUCCESS, with an empty message and an empty configuration
                        // dictionary. The generic HTTP poster works on a whole document type
                        // rather than a bare record.
                        ESDocumentOrderSale esDocumentOrderSale = new ESDocumentOrderSale(WebResultConstants.RESULT_SUCCESS, "", new ESDRecordOrderSale[] { esRecordSalesOrder }, new Dictionary<string, string>());
                        AdaptorDataSourceTypeESDocument<ESDocumentOrderSale> adaptorDataSourceTypeESDocumentOrderSale = new AdaptorDataSourceTypeESDocument<ESDocumentOrderSale>(esDocumentOrderSale);
                        // The document returned by postOrderSale, not the wrapper built above,
                        // becomes the method's result.
                        esDocument = adaptorDataSourceTypeESDocumentOrderSale.postOrderSale(this, esDocumentOrderSale, importOrderSiteAdaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                        isImportIntoConnectorKeySupported = true;
                        esDocument = AdaptorDataSourceTypeMSSQLServer.importOrderSale(this, esRecordSalesOrder, importOrderSiteAdaptorDataMapping,
                            importOrderSaleLineAdaptorDataMapping, importOrderSaleTextLineAdaptorDataMapping, importOrderSaleLineTaxAdaptorDataMapping,
                            importOrderSaleLineAttributeAdaptorDataMapping, importOrderSaleLineAttributeProfileAdaptorDataMapping,
                            importOrderSalePaymentAdaptorDataMapping, importOrderSaleProductDeliveryAdaptorDataMapping, importOrderSaleSurchargeAdaptorDataMapping,
                            importOrderSaleSurchargeTaxAdaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        isImportIntoConnectorKeySupported = true;
                        esDocument = AdaptorDataSourceTypeODBC.importOrderSale(this, esRecordSalesOrder, importOrderSiteAdaptorDataMapping,
                            importOrderSaleLineAdaptorDataMapping, importOrderSaleTextLineAdaptorDataMapping, importOrderSaleLineTaxAdaptorDataMapping,
                            importOrderSaleLineAttributeAdaptorDataMapping, importOrderSaleLineAttributeProfileAdaptorDataMapping,
                            importOrderSalePaymentAdaptorDataMapping, importOrderSaleProductDeliveryAdaptorDataMapping, importOrderSaleSurchargeAdaptorDataMapping,
                            importOrderSaleSurchargeTaxAdaptorDataMapping);
                        break;
                    // This branch needs a session. It is created first, its ID is passed as the
                    // last handler argument, and it is destroyed once the handler has returned.
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                        isImportIntoConnectorKeySupported = true;
                        // Only the resultStatus of the session result is checked; its own message
                        // is not copied anywhere.
                        ESDocument esDocumentResultCreateSession = createDataSourceSession(out sessionID);
                        if (esDocumentResultCreateSession.resultStatus != WebResultConstants.RESULT_SUCCESS)
                        {
                            // On a failed session the method returns at once, skipping the
                            // configuration check at the end. The caller therefore gets the
                            // pre-built RESULT_ERROR_UNKNOWN document with message 105, not the
                            // session result's status.
                            return esDocument;
                        }
                        esDocument = AdaptorDataSourceTypeWSJSONDataImporter.importOrderSale(this, esRecordSalesOrder, importOrderSiteAdaptorDataMapping,
                            importOrderSaleLineAdaptorDataMapping, importOrderSaleTextLineAdaptorDataMapping, importOrderSaleLineTaxAdaptorDataMapping,
                            importOrderSaleLineAttributeAdaptorDataMapping, importOrderSaleLineAttributeProfileAdaptorDataMapping,
                            importOrderSalePaymentAdaptorDataMapping, importOrderSaleProductDeliveryAdaptorDataMapping, importOrderSaleSurchargeAdaptorDataMapping,
                            importOrderSaleSurchargeTaxAdaptorDataMapping, sessionID);
                        // Runs after the handler has returned, so the session ID stays valid for
                        // the whole import.
                        destroyDataSourceSession(sessionID);
                        break;
                    // Same twelve-argument call shape as the CSV branch, sent to the SQLite
                    // handler.
                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                        isImportIntoConnectorKeySupported = true;
                        esDocument = AdaptorDataSourceTypeSQLiteDB.importOrderSale(this, esRecordSalesOrder, importOrderSiteAdaptorDataMapping,
                            importOrderSaleLineAdaptorDataMapping, importOrderSaleTextLineAdaptorDataMapping, importOrderSaleLineTaxAdaptorDataMapping,
                            importOrderSaleLineAttributeAdaptorDataMapping, importOrderSaleLineAttributeProfileAdaptorDataMapping,
                            importOrderSalePaymentAdaptorDataMapping, importOrderSaleProductDeliveryAdaptorDataMapping, importOrderSaleSurchargeAdaptorDataMapping,
                            importOrderSaleSurchargeTaxAdaptorDataMapping);
                        break;
                }
            }

            // Test if the connector key has been found and that the reads from the database has been done
            if (!isImportIntoConnectorKeySupported)
            {
                // Message code 106 replaces the 105 set at the start, and the status below moves
                // from RESULT_ERROR_UNKNOWN to the incorrect-configuration error.
                esDocument.message = setDataImportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Order Sale", 106, "");
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Returns the document produced by the branch that ran; handler results are passed
            // back without further checks.
            return esDocument;
        }

        /// <summary>
        /// Purpose: Import an ESDRecordOrderPurchase (purchase order) into the target system
        /// </summary>
        /// <param name="esRecordPurchaseOrder"></param>
        /// <returns></returns>
        public override ESDocument importOrderPurchase(ESDRecordOrderPurchase esRecordPurchaseOrder)
        {
            // Same flow as importOrderSale, under the label "Order Purchase". The pre-built code
            // 105 document is returned unchanged only when the HTTP_WS_JSON session fails;
            // otherwise it is replaced by a handler result or rewritten into the configuration
            // error.
            ESDocument esDocument = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataImportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Order Purchase", 105, ""));

            // Set to true in each handled case, so a false value at the end means no branch ran.
            bool isImportIntoConnectorKeySupported = false;
            string sessionID = "";

            // The mapping under "importorderpurchase" is the header; its data source alone chooses
            // the branch, and the nine child mappings are only forwarded.
            AdaptorDataMapping importOrderPurchaseAdaptorDataMapping = null;
            AdaptorDataMapping importOrderPurchaseLineAdaptorDataMapping = null;
            AdaptorDataMapping importOrderPurchaseTextLineAdaptorDataMapping = null;
            AdaptorDataMapping importOrderPurchaseLineTaxAdaptorDataMapping = null;
            AdaptorDataMapping importOrderPurchaseLineAttributeAdaptorDataMapping = null;
            AdaptorDataMapping importOrderPurchaseLineAttributeProfileAdaptorDataMapping = null;
            AdaptorDataMapping importOrderPurchasePaymentAdaptorDataMapping = null;
            AdaptorDataMapping importOrderPurchaseProductDeliveryAdaptorDataMapping = null;
            AdaptorDataMapping importOrderPurchaseSurchargeAdaptorDataMapping = null;
            AdaptorDataMapping importOrderPurchaseSurchargeTaxAdaptorDataMapping = null;
            // Missing keys leave their mappings null. Handlers get null for any child mapping that
            // is not configured, while a missing header leads straight to the configuration error.
            if (adaptorDataMappingList.ContainsKey("importorderpurchase"))
            {
                importOrderPurchaseAdaptorDataMapping = adaptorDataMappingList["importorderpurchase"];
            }
            if (adaptorDataMappingList.ContainsKey("importorderpurchaseline"))
            {
                importOrderPurchaseLineAdaptorDataMapping = adaptorDataMappingList["importorderpurchaseline"];
            }
            if (adaptorDataMappingList.ContainsKey("importorderpurchasetextline"))
            {
                importOrderPurchaseTextLineAdaptorDataMapping = adaptorDataMappingList["importorderpurchasetextline"];
            }
            if (adaptorDataMappingList.ContainsKey("importorderpurchaselinetax"))
            {
                importOrderPurchaseLineTaxAdaptorDataMapping = adaptorDataMappingList["importorderpurchaselinetax"];
            }
            if (adaptorDataMappingList.ContainsKey("importorderpurchaselineattribute"))
            {
                importOrderPurchaseLineAttributeAdaptorDataMapping = adaptorDataMappingList["importorderpurchaselineattribute"];
            }
            if (adaptorDataMappingList.ContainsKey("importorderpurchaselineattributeprofile"))
            {
                importOrderPurchaseLineAttributeProfileAdaptorDataMapping = adaptorDataMappingList["importorderpurchaselineattributeprofile"];
            }
            if (adaptorDataMappingList.ContainsKey("importorderpurchasepayment"))
            {
                importOrderPurchasePaymentAdaptorDataMapping = adaptorDataMappingList["importorderpurchasepayment"];
            }
            if (adaptorDataMappingList.ContainsKey("importorderpurchaseproductdelivery"))
            {
                importOrderPurchaseProductDeliveryAdaptorDataMapping = adaptorDataMappingList["importorderpurchaseproductdelivery"];
            }
            if (adaptorDataMappingList.ContainsKey("importorderpurchasesurcharge"))
            {
                importOrderPurchaseSurchargeAdaptorDataMapping = adaptorDataMappingList["importorderpurchasesurcharge"];
            }
            if (adaptorDataMappingList.ContainsKey("importorderpurchasesurchargetax"))
            {
                importOrderPurchaseSurchargeTaxAdaptorDataMapping = adaptorDataMappingList["importorderpurchasesurchargetax"];
            }

            // Without a header mapping that has a data source, the switch is skipped and the
            // method ends with the configuration error.
            if (importOrderPurchaseAdaptorDataMapping != null && importOrderPurchaseAdaptorDataMapping.adaptorDataSource != null)
            {
                // No default case here either, so an unlisted type ID gives the same configuration
                // error as an absent mapping.
                switch (importOrderPurchaseAdaptorDataMapping.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        isImportIntoConnectorKeySupported = true;
                        // Twelve arguments in a fixed order: adaptor, record, header mapping, then
                        // the nine purchase child mappings. The MSSQLSERVER, ODBC, HTTP_WS_JSON
                        // and SQLITE3 calls below keep this order, and the JSON call adds the
                        // session ID at the end.
                        esDocument = AdaptorDataSourceTypeCSV.importOrderPurchase(this, esRecordPurchaseOrder, importOrderPurchaseAdaptorDataMapping,
                            importOrderPurchaseLineAdaptorDataMapping, importOrderPurchaseTextLineAdaptorDataMapping, importOrderPurchaseLineTaxAdaptorDataMapping,
                            importOrderPurchaseLineAttributeAdaptorDataMapping, importOrderPurchaseLineAttributeProfileAdaptorDataMapping,
                            importOrderPurchasePaymentAdaptorDataMapping, importOrderPurchaseProductDeliveryAdaptorDataMapping, importOrderPurchaseSurchargeAdaptorDataMapping,
                            importOrderPurchaseSurchargeTaxAdaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        isImportIntoConnectorKeySupported = true;
                        // The single purchase order is wrapped in a one-element document marked
                        // RESULT_SUCCESS, with an empty message and configuration dictionary, for
                        // the generic HTTP poster.
                        ESDocumentOrderPurchase esDocumentOrderPurchase = new ESDocumentOrderPurchase(WebResultConstants.RESULT_SUCCESS, "", new ESDRecordOrderPurchase[] { esRecordPurchaseOrder }, new Dictionary<string, string>());
                        AdaptorDataSourceTypeESDocument<ESDocumentOrderPurchase> adaptorDataSourceTypeESDocumentOrderPurchase = new AdaptorDataSourceTypeESDocument<ESDocumentOrderPurchase>(esDocumentOrderPurchase);
                        // The posted result replaces the pre-built document and is returned as is.
                        esDocument = adaptorDataSourceTypeESDocumentOrderPurchase.postOrderPurchase(this, esDocumentOrderPurchase, importOrderPurchaseAdaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                        isImportIntoConnectorKeySupported = true;
                        esDocument = AdaptorDataSourceTypeMSSQLServer.importOrderPurchase(this, esRecordPurchaseOrder, importOrderPurchaseAdaptorDataMapping,
                           importOrderPurchaseLineAdaptorDataMapping, importOrderPurchaseTextLineAdaptorDataMapping, importOrderPurchaseLineTaxAdaptorDataMapping,
                           importOrderPurchaseLineAttributeAdaptorDataMapping, importOrderPurchaseLineAttributeProfileAdaptorDataMapping,
                           importOrderPurchasePaymentAdaptorDataMapping, importOrderPurchaseProductDeliveryAdaptorDataMapping, importOrderPurchaseSurchargeAdaptorDataMapping,
                           importOrderPurchaseSurchargeTaxAdaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        isImportIntoConnectorKeySupported = true;
                        esDocument = AdaptorDataSourceTypeODBC.importOrderPurchase(this, esRecordPurchaseOrder, importOrderPurchaseAdaptorDataMapping,
                          importOrderPurchaseLineAdaptorDataMapping, importOrderPurchaseTextLineAdaptorDataMapping, importOrderPurchaseLineTaxAdaptorDataMapping,
                          importOrderPurchaseLineAttributeAdaptorDataMapping, importOrderPurchaseLineAttributeProfileAdaptorDataMapping,
                          importOrderPurchasePaymentAdaptorDataMapping, importOrderPurchaseProductDeliveryAdaptorDataMapping, importOrderPurchaseSurchargeAdaptorDataMapping,
                          importOrderPurchaseSurchargeTaxAdaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                        isImportIntoConnectorKeySupported = true;
                        // A session is opened before the import and destroyed after it; only the
                        // status of the session result is examined.
                        ESDocument esDocumentResultCreateSession = createDataSourceSession(out sessionID);
                        if (esDocumentResultCreateSession.resultStatus != WebResultConstants.RESULT_SUCCESS)
                        {
                            // A failed session returns the pre-built unknown-error document with
                            // code 105 and bypasses the configuration check.
                            return esDocument;
                        }
                        esDocument = AdaptorDataSourceTypeWSJSONDataImporter.importOrderPurchase(this, esRecordPurchaseOrder, importOrderPurchaseAdaptorDataMapping,
                          importOrderPurchaseLineAdaptorDataMapping, importOrderPurchaseTextLineAdaptorDataMapping, importOrderPurchaseLineTaxAdaptorDataMapping,
                          importOrderPurchaseLineAttributeAdaptorDataMapping, importOrderPurchaseLineAttributeProfileAdaptorDataMapping,
                          importOrderPurchasePaymentAdaptorDataMapping, importOrderPurchaseProductDeliveryAdaptorDataMapping, importOrderPurchaseSurchargeAdaptorDataMapping,
                          importOrderPurchaseSurchargeTaxAdaptorDataMapping, sessionID);
                        // Destroyed only after the handler returns, so the session ID is valid
                        // throughout the import.
                        destroyDataSourceSession(sessionID);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                        isImportIntoConnectorKeySupported = true;
                        esDocument = AdaptorDataSourceTypeSQLiteDB.importOrderPurchase(this, esRecordPurchaseOrder, importOrderPurchaseAdaptorDataMapping,
                          importOrderPurchaseLineAdaptorDataMapping, importOrderPurchaseTextLineAdaptorDataMapping, importOrderPurchaseLineTaxAdaptorDataMapping,
                          importOrderPurchaseLineAttributeAdaptorDataMapping, importOrderPurchaseLineAttributeProfileAdaptorDataMapping,
                          importOrderPurchasePaymentAdaptorDataMapping, importOrderPurchaseProductDeliveryAdaptorDataMapping, importOrderPurchaseSurchargeAdaptorDataMapping,
                          importOrderPurchaseSurchargeTaxAdaptorDataMapping);
                        break;
                }
            }

            // Test if the connector key has been found and that the reads from the database has been done
            if (!isImportIntoConnectorKeySupported)
            {
                // Code 106 and the configuration status replace the defaults on the pre-built
                // document when no branch handled the import.
                esDocument.message = setDataImportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Order Purchase", 106, "");
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Hands back whatever the chosen branch produced, or the rewritten default.
            return esDocument;
        }

        /// <summary>
        /// Imports one customer account payment using four mappings instead of ten: the header
        /// under "importcustomeraccountpayment", plus children for the payment record, surcharge
        /// and surcharge tax. The flow matches the order imports, with the label "Customer Account
        /// Payment" in its messages.
        /// </summary>
        public override ESDocument importCustomerAccountPayment(ESDRecordCustomerAccountPayment customerAccountPayment)
        {
            // Pre-built failure with code 105. It survives unchanged only if the JSON session
            // fails; otherwise it is replaced by a handler result or rewritten at the end.
            ESDocument esDocument = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataImportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 105, ""));

            bool isImportIntoConnectorKeySupported = false;
            string sessionID = "";

            // Only the header mapping's data source selects the branch; the three child mappings
            // are forwarded as they are, null if not configured.
            AdaptorDataMapping importCustomerAccountPaymentAdaptorDataMapping = null;
            AdaptorDataMapping importCustomerAccountPaymentRecordAdaptorDataMapping = null;
            AdaptorDataMapping importCustomerAccountPaymentSurchargeAdaptorDataMapping = null;
            AdaptorDataMapping importCustomerAccountPaymentSurchargeTaxAdaptorDataMapping = null;

            // Each key is looked up on its own, so any child can be missing without stopping the
            // import from reaching a handler.
            if (adaptorDataMappingList.ContainsKey("importcustomeraccountpayment"))
            {
                importCustomerAccountPaymentAdaptorDataMapping = adaptorDataMappingList["importcustomeraccountpayment"];
            }
            if (adaptorDataMappingList.ContainsKey("importcustomeraccountpaymentrecord"))
            {
                importCustomerAccountPaymentRecordAdaptorDataMapping = adaptorDataMappingList["importcustomeraccountpaymentrecord"];
            }
            if (adaptorDataMappingList.ContainsKey("importcustomeraccountpaymentsurcharge"))
            {
                importCustomerAccountPaymentSurchargeAdaptorDataMapping = adaptorDataMappingList["importcustomeraccountpaymentsurcharge"];
            }
            if (adaptorDataMappingList.ContainsKey("importcustomeraccountpaymentsurchargetax"))
            {
                importCustomerAccountPaymentSurchargeTaxAdaptorDataMapping = adaptorDataMappingList["importcustomeraccountpaymentsurchargetax"];
            }

            // A null header mapping, or one without a data source, skips the switch and leads to
            // the configuration error.
            if (importCustomerAccountPaymentAdaptorDataMapping != null && importCustomerAccountPaymentAdaptorDataMapping.adaptorDataSource != null)
            {
                // The cases are listed in a different order than in the other methods, with
                // HTTP_WS_JSON before ODBC. Switch cases are matched by value, not position, so
                // this does not change which branch runs.
                switch (importCustomerAccountPaymentAdaptorDataMapping.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        isImportIntoConnectorKeySupported = true;
                        // Six arguments in a fixed order: adaptor, payment, header mapping, then
                        // record, surcharge and surcharge tax mappings. The MSSQLSERVER, ODBC and
                        // SQLITE3 calls use the same order, and the JSON call adds the session ID
                        // last.
                        esDocument = AdaptorDataSourceTypeCSV.importCustomerAccountPayment(this, customerAccountPayment, importCustomerAccountPaymentAdaptorDataMapping,
                            importCustomerAccountPaymentRecordAdaptorDataMapping, importCustomerAccountPaymentSurchargeAdaptorDataMapping, 
                            importCustomerAccountPaymentSurchargeTaxAdaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        isImportIntoConnectorKeySupported = true;
                        // Wraps the payment in a one-element document marked RESULT_SUCCESS, with
                        // an empty message and configuration dictionary, for the generic HTTP
                        // poster.
                        ESDocumentCustomerAccountPayment esDocumentCustomerAccountPayment = new ESDocumentCustomerAccountPayment(WebResultConstants.RESULT_SUCCESS, "", new ESDRecordCustomerAccountPayment[] { customerAccountPayment }, new Dictionary<string, string>());
                        AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccountPayment> adaptorDataSourceTypeESDocumentCustomerAccountPayment = new AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccountPayment>(esDocumentCustomerAccountPayment);
                        // The posted result becomes the method's return value; none of the child
                        // mappings are used on this path.
                        esDocument = adaptorDataSourceTypeESDocumentCustomerAccountPayment.postCustomerAccountPayment(this, esDocumentCustomerAccountPayment, importCustomerAccountPaymentAdaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                        isImportIntoConnectorKeySupported = true;
                        esDocument = AdaptorDataSourceTypeMSSQLServer.importCustomerAccountPayment(this, customerAccountPayment, importCustomerAccountPaymentAdaptorDataMapping,
                            importCustomerAccountPaymentRecordAdaptorDataMapping, importCustomerAccountPaymentSurchargeAdaptorDataMapping,
                            importCustomerAccountPaymentSurchargeTaxAdaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                        isImportIntoConnectorKeySupported = true;
                        // A session is opened before the import; only its resultStatus is checked.
                        ESDocument esDocumentResultCreateSession = createDataSourceSession(out sessionID);
                        if (esDocumentResultCreateSession.resultStatus != WebResultConstants.RESULT_SUCCESS)
                        {
                            // Returns the pre-built unknown-error document with code 105 without
                            // reaching the configuration check.
                            return esDocument;
                        }
                        esDocument = AdaptorDataSourceTypeWSJSONDataImporter.importCustomerAccountPayment(this, customerAccountPayment, importCustomerAccountPaymentAdaptorDataMapping,
                            importCustomerAccountPaymentRecordAdaptorDataMapping, importCustomerAccountPaymentSurchargeAdaptorDataMapping,
                            importCustomerAccountPaymentSurchargeTaxAdaptorDataMapping, sessionID);
                        // The session is destroyed only after the payment has been handed to the
                        // JSON importer.
                        destroyDataSourceSession(sessionID);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        isImportIntoConnectorKeySupported = true;
                        // Same argument order as the CSV branch, sent to the ODBC handler.
                        esDocument = AdaptorDataSourceTypeODBC.importCustomerAccountPayment(this, customerAccountPayment, importCustomerAccountPaymentAdaptorDataMapping,
                            importCustomerAccountPaymentRecordAdaptorDataMapping, importCustomerAccountPaymentSurchargeAdaptorDataMapping,
                            importCustomerAccountPaymentSurchargeTaxAdaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                        isImportIntoConnectorKeySupported = true;
                        esDocument = AdaptorDataSourceTypeSQLiteDB.importCustomerAccountPayment(this, customerAccountPayment, importCustomerAccountPaymentAdaptorDataMapping,
                            importCustomerAccountPaymentRecordAdaptorDataMapping, importCustomerAccountPaymentSurchargeAdaptorDataMapping,
                            importCustomerAccountPaymentSurchargeTaxAdaptorDataMapping);
                        break;
                }
            }

            // Test if the connector key has been found and that the reads from the database has been done
            if (!isImportIntoConnectorKeySupported)
            {
                // Code 106 and the incorrect-configuration status replace the defaults when no
                // case ran.
                esDocument.message = setDataImportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 106, "");
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Returns the branch result, or the rewritten default when nothing matched.
            return esDocument;
        }

        /// <summary>
        /// Purpose: Import an ESDRecordSupplierInvoice (supplier invoice) into the target system
        /// </summary>
        /// <param name="esRecordSupplierInvoice"></param>
        /// <returns></returns>
        public override ESDocument importSupplierInvoice(ESDRecordSupplierInvoice esRecordSupplierInvoice)
        {
            // Same flow as the order imports, under the label "Supplier Invoice", with nine
            // mappings: the header plus eight children. Unlike the order imports, there is no
            // product delivery mapping, so every handler call here takes one mapping fewer.
            ESDocument esDocument = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataImportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 105, ""));

            // Set to true in each handled case; it stays false only when the switch is skipped or
            // no case matches.
            bool isImportIntoConnectorKeySupported = false;
            string sessionID = "";

            // The mapping under "importsupplierinvoice" is the header whose data source chooses
            // the branch; the eight child mappings are only forwarded.
            AdaptorDataMapping importSupplierInvoiceAdaptorDataMapping = null;
            AdaptorDataMapping importSupplierInvoiceLineAdaptorDataMapping = null;
            AdaptorDataMapping importSupplierInvoiceTextLineAdaptorDataMapping = null;
            AdaptorDataMapping importSupplierInvoiceLineTaxAdaptorDataMapping = null;
            AdaptorDataMapping importSupplierInvoiceLineAttributeAdaptorDataMapping = null;
            AdaptorDataMapping importSupplierInvoiceLineAttributeProfileAdaptorDataMapping = null;
            AdaptorDataMapping importSupplierInvoicePaymentAdaptorDataMapping = null;
            AdaptorDataMapping importSupplierInvoiceSurchargeAdaptorDataMapping = null;
            AdaptorDataMapping importSupplierInvoiceSurchargeTaxAdaptorDataMapping = null;

            // Missing keys leave their mappings null, and handlers receive those nulls in place of
            // unconfigured child mappings.
            if (adaptorDataMappingList.ContainsKey("importsupplierinvoice"))
            {
                importSupplierInvoiceAdaptorDataMapping = adaptorDataMappingList["importsupplierinvoice"];
            }
            if (adaptorDataMappingList.ContainsKey("importsupplierinvoiceline"))
            {
                importSupplierInvoiceLineAdaptorDataMapping = adaptorDataMappingList["importsupplierinvoiceline"];
            }
            if (adaptorDataMappingList.ContainsKey("importsupplierinvoicetextline"))
            {
                importSupplierInvoiceTextLineAdaptorDataMapping = adaptorDataMappingList["importsupplierinvoicetextline"];
            }
            if (adaptorDataMappingList.ContainsKey("importsupplierinvoicelinetax"))
            {
                importSupplierInvoiceLineTaxAdaptorDataMapping = adaptorDataMappingList["importsupplierinvoicelinetax"];
            }
            if (adaptorDataMappingList.ContainsKey("importsupplierinvoicelineattribute"))
            {
                importSupplierInvoiceLineAttributeAdaptorDataMapping = adaptorDataMappingList["importsupplierinvoicelineattribute"];
            }
            if (adaptorDataMappingList.ContainsKey("importsupplierinvoicelineattributeprofile"))
            {
                importSupplierInvoiceLineAttributeProfileAdaptorDataMapping = adaptorDataMappingList["importsupplierinvoicelineattributeprofile"];
            }
            if (adaptorDataMappingList.ContainsKey("importsupplierinvoicepayment"))
            {
                importSupplierInvoicePaymentAdaptorDataMapping = adaptorDataMappingList["importsupplierinvoicepayment"];
            }
            if (adaptorDataMappingList.ContainsKey("importsupplierinvoicesurcharge"))
            {
                importSupplierInvoiceSurchargeAdaptorDataMapping = adaptorDataMappingList["importsupplierinvoicesurcharge"];
            }
            if (adaptorDataMappingList.ContainsKey("importsupplierinvoicesurchargetax"))
            {
                importSupplierInvoiceSurchargeTaxAdaptorDataMapping = adaptorDataMappingList["importsupplierinvoicesurchargetax"];
            }

            // Without a header mapping carrying a data source, the method goes straight to the
            // configuration error.
            if (importSupplierInvoiceAdaptorDataMapping != null && importSupplierInvoiceAdaptorDataMapping.adaptorDataSource != null)
            {
                // No default case, so an unlisted type ID is reported the same way as a missing
                // mapping.
                switch (importSupplierInvoiceAdaptorDataMapping.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        isImportIntoConnectorKeySupported = true;
                        // Eleven arguments in a fixed order: adaptor, invoice, header mapping,
                        // then line, text line, line tax, line attribute, line attribute profile,
                        // payment, surcharge and surcharge tax mappings. The other table and file
                        // branches repeat this order exactly.
                        esDocument = AdaptorDataSourceTypeCSV.importSupplierInvoice(this, esRecordSupplierInvoice, importSupplierInvoiceAdaptorDataMapping,
                            importSupplierInvoiceLineAdaptorDataMapping, importSupplierInvoiceTextLineAdaptorDataMapping, importSupplierInvoiceLineTaxAdaptorDataMapping,
                            importSupplierInvoiceLineAttributeAdaptorDataMapping, importSupplierInvoiceLineAttributeProfileAdaptorDataMapping, 
                            importSupplierInvoicePaymentAdaptorDataMapping, importSupplierInvoiceSurchargeAdaptorDataMapping, 
                            importSupplierInvoiceSurchargeTaxAdaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        isImportIntoConnectorKeySupported = true;
                        // The single invoice is wrapped in a one-element document marked
                        // RESULT_SUCCESS, with an empty message and configuration dictionary, for
                        // the generic HTTP poster.
                        ESDocumentSupplierInvoice esDocumentSupplierInvoice = new ESDocumentSupplierInvoice(WebResultConstants.RESULT_SUCCESS, "", new ESDRecordSupplierInvoice[] { esRecordSupplierInvoice }, new Dictionary<string, string>());
                        AdaptorDataSourceTypeESDocument<ESDocumentSupplierInvoice> adaptorDataSourceTypeESDocumentSupplierInvoice = new AdaptorDataSourceTypeESDocument<ESDocumentSupplierInvoice>(esDocumentSupplierInvoice);
                        // The poster's result replaces the pre-built document; child mappings are
                        // not used on this path.
                        esDocument = adaptorDataSourceTypeESDocumentSupplierInvoice.postSupplierInvoice(this, esDocumentSupplierInvoice, importSupplierInvoiceAdaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                        isImportIntoConnectorKeySupported = true;
                        esDocument = AdaptorDataSourceTypeMSSQLServer.importSupplierInvoice(this, esRecordSupplierInvoice, importSupplierInvoiceAdaptorDataMapping,
                            importSupplierInvoiceLineAdaptorDataMapping, importSupplierInvoiceTextLineAdaptorDataMapping, importSupplierInvoiceLineTaxAdaptorDataMapping,
                            importSupplierInvoiceLineAttributeAdaptorDataMapping, importSupplierInvoiceLineAttributeProfileAdaptorDataMapping,
                            importSupplierInvoicePaymentAdaptorDataMapping, importSupplierInvoiceSurchargeAdaptorDataMapping,
                            importSupplierInvoiceSurchargeTaxAdaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        isImportIntoConnectorKeySupported = true;
                        esDocument = AdaptorDataSourceTypeODBC.importSupplierInvoice(this, esRecordSupplierInvoice, importSupplierInvoiceAdaptorDataMapping,
                            importSupplierInvoiceLineAdaptorDataMapping, importSupplierInvoiceTextLineAdaptorDataMapping, importSupplierInvoiceLineTaxAdaptorDataMapping,
                            importSupplierInvoiceLineAttributeAdaptorDataMapping, importSupplierInvoiceLineAttributeProfileAdaptorDataMapping,
                            importSupplierInvoicePaymentAdaptorDataMapping, importSupplierInvoiceSurchargeAdaptorDataMapping,
                            importSupplierInvoiceSurchargeTaxAdaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                        isImportIntoConnectorKeySupported = true;
                        // The session must be created successfully before the JSON importer is
                        // called; its ID is passed as the last argument.
                        ESDocument esDocumentResultCreateSession = createDataSourceSession(out sessionID);
                        if (esDocumentResultCreateSession.resultStatus != WebResultConstants.RESULT_SUCCESS)
                        {
                            // Returns the pre-built unknown-error document with code 105,
                            // bypassing the configuration check at the end.
                            return esDocument;
                        }
                        esDocument = AdaptorDataSourceTypeWSJSONDataImporter.importSupplierInvoice(this, esRecordSupplierInvoice, importSupplierInvoiceAdaptorDataMapping,
                            importSupplierInvoiceLineAdaptorDataMapping, importSupplierInvoiceTextLineAdaptorDataMapping, importSupplierInvoiceLineTaxAdaptorDataMapping,
                            importSupplierInvoiceLineAttributeAdaptorDataMapping, importSupplierInvoiceLineAttributeProfileAdaptorDataMapping,
                            importSupplierInvoicePaymentAdaptorDataMapping, importSupplierInvoiceSurchargeAdaptorDataMapping,
                            importSupplierInvoiceSurchargeTaxAdaptorDataMapping, sessionID);
                        // The session is torn down only after the importer has returned.
                        destroyDataSourceSession(sessionID);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                        isImportIntoConnectorKeySupported = true;
                        // Same eleven-argument order as the CSV branch, sent to the SQLite
                        // handler.
                        esDocument = AdaptorDataSourceTypeSQLiteDB.importSupplierInvoice(this, esRecordSupplierInvoice, importSupplierInvoiceAdaptorDataMapping,
                            importSupplierInvoiceLineAdaptorDataMapping, importSupplierInvoiceTextLineAdaptorDataMapping, importSupplierInvoiceLineTaxAdaptorDataMapping,
                            importSupplierInvoiceLineAttributeAdaptorDataMapping, importSupplierInvoiceLineAttributeProfileAdaptorDataMapping,
                            importSupplierInvoicePaymentAdaptorDataMapping, importSupplierInvoiceSurchargeAdaptorDataMapping,
                            importSupplierInvoiceSurchargeTaxAdaptorDataMapping);
                        break;
                }
            }

            // Test if the connector key has been found and that the reads from the database has been done
            if (!isImportIntoConnectorKeySupported)
            {
                // Code 106 and the configuration status replace the defaults when no branch
                // handled the invoice.
                esDocument.message = setDataImportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 106, "");
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Returns the handler's document, or the rewritten default.
            return esDocument;
        }

        /// <summary>
        /// Purpose: Returns a list of ESDRecordProduct (products)
        /// </summary>
        /// <returns></returns>
        public override ESDocumentProduct getProducts()
        {
            // Export default: an empty record array and a null configuration, with message code 5
            // labelled "Product". The export methods use codes 5 and 6 where the imports use 105
            // and 106. The empty array means a caller on the configuration-error path gets zero
            // records rather than a null array.
            ESDocumentProduct esDocument = new ESDocumentProduct(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product", 5, ""), new ESDRecordProduct[] { }, null);

            // Set to true in each handled case; a false value at the end means the products
            // mapping was missing, had no data source, or named an unlisted type.
            bool isExportFromConnectorKeySupported = false;
            // Filled only by createDataSourceSession in the HTTP_WS_JSON branch.
            string sessionID = "";

            // The main mapping is stored under "products", with no export prefix, while the sell
            // unit child uses "exportproductsellunit". Renaming either configuration key must keep
            // these exact strings.
            AdaptorDataMapping productsAdaptorDataMapping = null;
            AdaptorDataMapping productsSellUnitAdaptorDataMapping = null;

            if (adaptorDataMappingList.ContainsKey("products"))
            {
                productsAdaptorDataMapping = adaptorDataMappingList["products"];
            }
            if (adaptorDataMappingList.ContainsKey("exportproductsellunit"))
            {
                productsSellUnitAdaptorDataMapping = adaptorDataMappingList["exportproductsellunit"];
            }

            // Only the products mapping's data source selects the branch; the sell unit mapping is
            // forwarded, and is null when not configured.
            if (productsAdaptorDataMapping != null && productsAdaptorDataMapping.adaptorDataSource != null)
            {
                switch (productsAdaptorDataMapping.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        isExportFromConnectorKeySupported = true;
                        // The CSV, MSSQLSERVER, ODBC and SQLITE3 branches call a static
                        // getProducts with the adaptor, the products mapping and the sell unit
                        // mapping in that order, and their document replaces the default.
                        esDocument = AdaptorDataSourceTypeCSV.getProducts(this, productsAdaptorDataMapping, productsSellUnitAdaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        // This branch fetches a ready-made product document over HTTP instead of
                        // building records from the mapping, and the sell unit mapping is not
                        // used.
                        isExportFromConnectorKeySupported = true;

                        string message = "";
                        // Both locals are out arguments of requestESDocumentOverHTTP, so the
                        // values the request sets, not these initial ones, decide the message and
                        // whether a success entry is logged.
                        int logRequestResult = 3;
                        // The wrapper is built around the current default document; the document
                        // it returns from the request replaces that default.
                        AdaptorDataSourceTypeESDocument<ESDocumentProduct> adaptorDataSourceTypeESDocumentProduct = new AdaptorDataSourceTypeESDocument<ESDocumentProduct>(esDocument);
                        esDocument = adaptorDataSourceTypeESDocumentProduct.requestESDocumentOverHTTP(this, productsAdaptorDataMapping, "Product", out message, out logRequestResult);
                        // The out message is written over whatever message the returned document
                        // carried.
                        esDocument.message = message;
                        // The version is set to 1.5 on the returned document, whatever version it
                        // came back with.
                        esDocument.version = (decimal)1.5;
                        // The count is derived from the array just received, and a null array
                        // counts as 0. For example, a response with 40 product records gets
                        // totalDataRecords 40, and one with no record array gets 0.
                        esDocument.totalDataRecords = esDocument.dataRecords == null ? 0 : esDocument.dataRecords.Length;
                        // Only a log result of exactly 1 writes the success entry; any other value
                        // returned by the request skips logging here.
                        if (logRequestResult == 1)
                        {
                            // Logs at DEBUG level with the label "Product", an empty text and the
                            // record count just computed, such as 40 in the example above.
                            adaptorDataSourceTypeESDocumentProduct.logConnectorMessage("Product", AdaptorDataSourceTypeESDocument<ESDocumentPriceLevel>.MESSAGE_TYPE_REQUEST_SUCCESS, "", logRequestResult, esDocument.totalDataRecords, MessageLogEvent.DEBUG);
                        }
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                        isExportFromConnectorKeySupported = true;
                        esDocument = AdaptorDataSourceTypeMSSQLServer.getProducts(this, productsAdaptorDataMapping, productsSellUnitAdaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        isExportFromConnectorKeySupported = true;
                        esDocument = AdaptorDataSourceTypeODBC.getProducts(this, productsAdaptorDataMapping, productsSellUnitAdaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                        isExportFromConnectorKeySupported = true;
                        // This branch opens a session before exporting, passes its ID as the last
                        // argument to the JSON exporter, and destroys it afterwards.
                        ESDocument esDocumentResultCreateSession = createDataSourceSession(out sessionID);
                        if (esDocumentResultCreateSession.resultStatus != WebResultConstants.RESULT_SUCCESS)
                        {
                            // On a failed session, the default document with message code 5 and
                            // RESULT_ERROR_UNKNOWN is returned as is, skipping the configuration
                            // check.
                            return esDocument;
                        }
                        esDocument = AdaptorDataSourceTypeWSJSONDataExporter.getProducts(this, productsAdaptorDataMapping, productsSellUnitAdaptorDataMapping, sessionID);
                        // Destroyed only after the exporter has returned, so the session ID is
                        // valid throughout the export.
                        destroyDataSourceSession(sessionID);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                        isExportFromConnectorKeySupported = true;
                        esDocument = AdaptorDataSourceTypeSQLiteDB.getProducts(this, productsAdaptorDataMapping, productsSellUnitAdaptorDataMapping);
                        break;
                }
            }

            if (!isExportFromConnectorKeySupported)
            {
                // Code 6 and the incorrect-configuration status replace the defaults; the empty
                // record array from the default stays in place.
                esDocument.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product", 6, "");
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Returns the branch's document, or the rewritten default with no records.
            return esDocument;
        }

        /// <summary>
        /// Purpose: Returns a list of ESDRecordTaxcode (taxcodes)
        /// </summary>
        /// <returns></returns>
        public override ESDocumentTaxcode getTaxcodes()
        {
            // Unlike the product and customer account exports, the default here is built with the
            // three-argument constructor and a null configuration argument, and no empty record
            // array is supplied. A caller on the configuration-error path should not assume
            // dataRecords is an empty array.
            ESDocumentTaxcode esDocument = new ESDocumentTaxcode(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Taxcode", 5, ""), null);

            // Set to true in each handled case, so a false value at the end means no branch ran.
            bool isExportFromConnectorKeySupported = false;
            string sessionID = "";

            // A single mapping under "taxcode" drives the whole export; there are no child
            // mappings.
            AdaptorDataMapping taxcodeAdaptorDataMapping = null;            

            if (adaptorDataMappingList.ContainsKey("taxcode"))
            {
                taxcodeAdaptorDataMapping = adaptorDataMappingList["taxcode"];
            }
            
            // Without a tax code mapping that has a data source, the method ends with the
            // configuration error.
            if (taxcodeAdaptorDataMapping != null && taxcodeAdaptorDataMapping.adaptorDataSource != null)
            {
                switch (taxcodeAdaptorDataMapping.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        isExportFromConnectorKeySupported = true;
                        // The CSV, MSSQLSERVER, ODBC and SQLITE3 branches pass only the adaptor
                        // and the tax code mapping to a static getTaxcodes.
                        esDocument = AdaptorDataSourceTypeCSV.getTaxcodes(this, taxcodeAdaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        // The HTTP branch follows the same steps as the product export: request,
                        // overwrite the message, set version 1.5, recount the records, and log on
                        // success.
                        isExportFromConnectorKeySupported = true;

                        string message = "";
                        int logRequestResult = 3;
                        AdaptorDataSourceTypeESDocument<ESDocumentTaxcode> adaptorDataSourceTypeESDocumentTaxcode = new AdaptorDataSourceTypeESDocument<ESDocumentTaxcode>(esDocument);
                        // The returned document replaces the default, and the out values set by
                        // the request drive the lines that follow.
                        esDocument = adaptorDataSourceTypeESDocumentTaxcode.requestESDocumentOverHTTP(this, taxcodeAdaptorDataMapping, "Taxcode", out message, out logRequestResult);
                        // The out message is written over the message carried by the returned
                        // document.
                        esDocument.message = message;
                        esDocument.version = (decimal)1.5;
                        // A null record array gives 0; for example, 12 tax codes in the response
                        // give totalDataRecords 12.
                        esDocument.totalDataRecords = esDocument.dataRecords == null ? 0 : esDocument.dataRecords.Length;
                        // Logging happens only when the request reports exactly 1; other results
                        // leave no success entry.
                        if (logRequestResult == 1)
                        {
                            // Logs a DEBUG entry labelled "Taxcode" with the record count computed
                            // above.
                            adaptorDataSourceTypeESDocumentTaxcode.logConnectorMessage("Taxcode", AdaptorDataSourceTypeESDocument<ESDocumentPriceLevel>.MESSAGE_TYPE_REQUEST_SUCCESS, "", logRequestResult, esDocument.totalDataRecords, MessageLogEvent.DEBUG);
                        }
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                        isExportFromConnectorKeySupported = true;
                        esDocument = AdaptorDataSourceTypeMSSQLServer.getTaxcodes(this, taxcodeAdaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        isExportFromConnectorKeySupported = true;
                        esDocument = AdaptorDataSourceTypeODBC.getTaxcodes(this, taxcodeAdaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                        isExportFromConnectorKeySupported = true;
                        // The session must succeed before the JSON exporter runs; its ID is passed
                        // as the last argument.
                        ESDocument esDocumentResultCreateSession = createDataSourceSession(out sessionID);
                        if (esDocumentResultCreateSession.resultStatus != WebResultConstants.RESULT_SUCCESS)
                        {
                            // Returns the default with message code 5 and RESULT_ERROR_UNKNOWN,
                            // skipping the configuration check.
                            return esDocument;
                        }
                        esDocument = AdaptorDataSourceTypeWSJSONDataExporter.getTaxcodes(this, taxcodeAdaptorDataMapping, sessionID);
                        // The session is destroyed after the exporter returns.
                        destroyDataSourceSession(sessionID);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                        isExportFromConnectorKeySupported = true;
                        esDocument = AdaptorDataSourceTypeSQLiteDB.getTaxcodes(this, taxcodeAdaptorDataMapping);
                        break;
                }
            }

            if (!isExportFromConnectorKeySupported)
            {
                // Code 6 and the incorrect-configuration status replace the defaults when no
                // branch handled the export.
                esDocument.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Taxcode", 6, "");
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Returns the branch result, or the rewritten default.
            return esDocument;
        }

        /// <summary>
        /// Purpose: Returns a list of ESDRecordCustomerAccount (customer accounts)
        /// </summary>
        /// <returns></returns>
        public override ESDocumentCustomerAccount getCustomerAccounts()
        {
            // Export default with an empty record array and a null configuration, message code 5
            // labelled "Customer Account". As with products, the configuration-error path returns
            // zero records rather than a null array.
            ESDocumentCustomerAccount esDocument = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account", 5, ""), new ESDRecordCustomerAccount[] { }, null);

            // Set to true in each handled case; it stays false when the customer account mapping
            // is missing, has no data source, or names an unlisted type.
            bool isExportFromConnectorKeySupported = false;
            string sessionID = "";

            // The main mapping is stored under "customeraccount"; the location mapping under
            // "locationcustomeraccount" and the payment type mapping under
            // "exportcustomeraccountpaymenttype" are children, forwarded as null when not
            // configured.
            AdaptorDataMapping customerAccountAdaptorDataMapping = null;
            AdaptorDataMapping locationCustomerAccountAdaptorDataMapping = null;
            AdaptorDataMapping customerAccountPaymentTypeAdaptorDataMapping = null;

            if (adaptorDataMappingList.ContainsKey("customeraccount"))
            {
                customerAccountAdaptorDataMapping = adaptorDataMappingList["customeraccount"];
            }
            if (adaptorDataMappingList.ContainsKey("locationcustomeraccount"))
            {
                locationCustomerAccountAdaptorDataMapping = adaptorDataMappingList["locationcustomeraccount"];
            }
            if (adaptorDataMappingList.ContainsKey("exportcustomeraccountpaymenttype"))
            {
                customerAccountPaymentTypeAdaptorDataMapping = adaptorDataMappingList["exportcustomeraccountpaymenttype"];
            }

            // Only the customer account mapping's data source decides the branch; the two child
            // mappings never affect which case runs.
            if (customerAccountAdaptorDataMapping != null && customerAccountAdaptorDataMapping.adaptorDataSource != null)
            {
                switch (customerAccountAdaptorDataMapping.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        isExportFromConnectorKeySupported = true;
                        // The CSV, MSSQLSERVER, ODBC and SQLITE3 branches pass the adaptor, the
                        // customer account mapping, the location mapping and the payment type
                        // mapping in that order.
                        esDocument = AdaptorDataSourceTypeCSV.getCustomerAccounts(this, customerAccountAdaptorDataMapping, locationCustomerAccountAdaptorDataMapping, customerAccountPaymentTypeAdaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        // The HTTP branch fetches a complete customer account document and does
                        // not use either child mapping.
                        isExportFromConnectorKeySupported = true;

                        string message = "";
                        int logRequestResult = 3;
                        AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccount> adaptorDataSourceTypeESDocumentCustomerAccount = new AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccount>(esDocument);
                        // The request returns a new document that replaces the default; its out
                        // values decide the message and whether the success entry is written.
                        esDocument = adaptorDataSourceTypeESDocumentCustomerAccount.requestESDocumentOverHTTP(this, customerAccountAdaptorDataMapping, "Customer Account", out message, out logRequestResult);
                        // The out message overwrites the returned document's own message.
                        esDocument.message = message;
                        esDocument.version = (decimal)1.5;
                        // A null record array counts as 0; for example, 250 accounts in the
                        // response give totalDataRecords 250.
                        esDocument.totalDataRecords = esDocument.dataRecords == null ? 0 : esDocument.dataRecords.Length;
                        // Only a log result of exactly 1 writes the DEBUG success entry.
                        if (logRequestResult == 1)
                        {
                            // Logs the label "Customer Account" with the count computed above,
                            // using the success constant from the customer account instantiation
                            // of the generic type.
                            adaptorDataSourceTypeESDocumentCustomerAccount.logConnectorMessage("Customer Account", AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccount>.MESSAGE_TYPE_REQUEST_SUCCESS, "", logRequestResult, esDocument.totalDataRecords, MessageLogEvent.DEBUG);
                        }
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                        isExportFromConnectorKeySupported = true;
                        esDocument = AdaptorDataSourceTypeMSSQLServer.getCustomerAccounts(this, customerAccountAdaptorDataMapping, locationCustomerAccountAdaptorDataMapping, customerAccountPaymentTypeAdaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        isExportFromConnectorKeySupported = true;
                        esDocument = AdaptorDataSourceTypeODBC.getCustomerAccounts(this, customerAccountAdaptorDataMapping, locationCustomerAccountAdaptorDataMapping, customerAccountPaymentTypeAdaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                        isExportFromConnectorKeySupported = true;
                        // A session is opened first; its ID becomes the last argument to the JSON
                        // exporter.
                        ESDocument esDocumentResultCreateSession = createDataSourceSession(out sessionID);
                        if (esDocumentResultCreateSession.resultStatus != WebResultConstants.RESULT_SUCCESS)
                        {
                            // A failed session returns the default with message code 5 and
                            // RESULT_ERROR_UNKNOWN, bypassing the configuration check.
                            return esDocument;
                        }
                        esDocument = AdaptorDataSourceTypeWSJSONDataExporter.getCustomerAccounts(this, customerAccountAdaptorDataMapping, locationCustomerAccountAdaptorDataMapping, customerAccountPaymentTypeAdaptorDataMapping, sessionID);                        
                        // The session is destroyed only after the export has finished.
                        destroyDataSourceSession(sessionID);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                        isExportFromConnectorKeySupported = true;
                        esDocument = AdaptorDataSourceTypeSQLiteDB.getCustomerAccounts(this, customerAccountAdaptorDataMapping, locationCustomerAccountAdaptorDataMapping, customerAccountPaymentTypeAdaptorDataMapping);
                        break;
                }
            }

            if (!isExportFromConnectorKeySupported)
            {
                // Code 6 and the incorrect-configuration status replace the defaults; the empty
                // record array from the default is kept.
                esDocument.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account", 6, "");
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Returns the chosen branch's document, or the rewritten default with no records.
            return esDocument;
        }
    }
}
