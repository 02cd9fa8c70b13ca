/*
 * Fetches one purchase order for a supplier account: its header comes from
 * getSupplierAccountRecords and its lines come from a separate web service call. The header lookup
 * runs first, and its result is returned unchanged if it failed or found nothing. Otherwise the
 * line endpoint's URI is built from the "exportsupplieraccountrecordorderpurchaseline" data
 * mapping, and each JSON token the mapping's sourceTable selects becomes one line record, filled
 * field by field from the mapping. The lines are attached to the single header record, which is
 * wrapped in an ESDocumentSupplierAccountEnquiry. Any failure on the way leaves an error status
 * and message in the returned document instead of records.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Windows.Forms;

namespace AdaptorMYOBAccountRight2016
{
    public partial class AdaptorMYOBAccountRight2016 : Adaptor
    {
        /// <summary>
        /// Returns a document holding at most one ORDER_PURCHASE record with its lines; any other
        /// recordType, or a missing mapping, yields the initial RESULT_ERROR_UNKNOWN document with
        /// no records.
        /// </summary>
        public override ESDocumentSupplierAccountEnquiry getSupplierAccountRecord(string keySupplierAccountID, string recordType, string keyRecordID)
        {

            //============================================================================
            // Initialise parameters 
            //============================================================================  
            ESDocumentSupplierAccountEnquiry documentResultsList = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 5, ""));
            // Stays null unless the record type matches and the mapping key exists, and the null
            // value routes execution to the failure branch inside the try.
            AdaptorDataMapping adaptorDataMapping = null;
            // Starts true and is cleared by every failure path, so the final block only publishes
            // records when nothing went wrong.
            bool resultsStatusSuccess = true;
            // Receives the "dataFields" column list on success and becomes the returned document's
            // configs.
            Dictionary<string, string> documentAttributes = new Dictionary<string, string>();

            Dictionary<string, int> fieldCountList = new Dictionary<string, int>();

            // Holds the single header record; it stays null on every failure path, and the final
            // block checks for that null before converting it to an array.
            List<ESDRecordSupplierAccountEnquiryOrderPurchase> ESDRecordSupplierAccountEnquiryOrderPurchaseList = null;
            ESDRecordSupplierAccountEnquiryOrderPurchase ESDRecordSupplierAccountEnquiryOrderPurchase = null;

            // Accumulates the line records from every page fetched, and is attached to the header
            // record only after the loop ends.
            List<ESDRecordSupplierAccountEnquiryOrderPurchaseLine> ESDocumentSupplierAccountEnquiryOrderPurchaseLineList = null;
            ESDRecordSupplierAccountEnquiryOrderPurchaseLine ESDocumentSupplierAccountEnquiryOrderPurchaseLine = null;




            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Passed by ref to getExportDataFromWebService, which may update it between page
            // requests.
            string webStorageRelativePath = "";

            //============================================================================
            // Get the specific source Web API Service API
            //============================================================================
            if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_PURCHASE)
            {
                // The ContainsKey check avoids a KeyNotFoundException, so a connector without this
                // mapping configured ends in the else branch below rather than in the catch block.
                if (adaptorDataMappingList.ContainsKey("exportsupplieraccountrecordorderpurchaseline"))
                {
                    adaptorDataMapping = adaptorDataMappingList["exportsupplieraccountrecordorderpurchaseline"];
                }
            }

            // Exceptions from the header lookup, URI building or JSON parsing are all caught below
            // and reported as an incorrect-configuration error.
            try
            {
                //============================================================================
                // Export: Supplier Account Record
                //============================================================================
                if (recordType == "ORDER_PURCHASE" && adaptorDataMapping != null)
                {
                    //============================================================================
                    // API Paging
                    //============================================================================                        
                    int currentPage = 1;


                    //============================================================================
                    // Get Supplier Account Record - to get the header object
                    //============================================================================    

                    ESDocumentSupplierAccountEnquiry ESDocumentSupplierAccountEnquiryOrderPurchase = getSupplierAccountRecords(keySupplierAccountID, recordType, 0, 0, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "", "", "");
                    // Returns the header query's own document, with its status and message, when
                    // it failed or matched no order, so the line endpoint is never called for an
                    // order that was not found.
                    if (ESDocumentSupplierAccountEnquiryOrderPurchase.resultStatus != WebResultConstants.RESULT_SUCCESS || ESDocumentSupplierAccountEnquiryOrderPurchase.orderPurchaseRecords.Length < 1)
                    {
                        return ESDocumentSupplierAccountEnquiryOrderPurchase;
                    }
                    // Both lists are created only after the header lookup succeeds, which is what
                    // lets the final block use a non-null header list as its sign of success.
                    ESDRecordSupplierAccountEnquiryOrderPurchaseList = new List<ESDRecordSupplierAccountEnquiryOrderPurchase>();
                    ESDocumentSupplierAccountEnquiryOrderPurchaseLineList = new List<ESDRecordSupplierAccountEnquiryOrderPurchaseLine>();
                    // Only the first matching header is used; the lines below are attached to this
                    // object.
                    ESDRecordSupplierAccountEnquiryOrderPurchase = ESDocumentSupplierAccountEnquiryOrderPurchase.orderPurchaseRecords[0];
                    ESDRecordSupplierAccountEnquiryOrderPurchaseList.Add(ESDRecordSupplierAccountEnquiryOrderPurchase);


                    // The flag is cleared at the start of each pass, so only a full page can set
                    // it again.
                    bool requestAdditionalPage = true;
                    while (requestAdditionalPage == true)
                    {
                        requestAdditionalPage = false;


                        //============================================================================
                        // Get Supplier Account Record Line 
                        //============================================================================  
                        JToken WebExportDataJSON = null;


                        // pageOffset derives from currentPage; for example, with 100 records per
                        // page, page 1 gives offset 0 and page 3 gives offset 200.
                        int recordsPerPage = API_RECORDS_PER_PAGE;
                        int pageOffset = (currentPage - 1) * API_RECORDS_PER_PAGE;
                        // Fills the mapping's URI template by plain text replacement, and any
                        // placeholder absent from the template is left untouched. keyRecordID is
                        // substituted as given here, while the header lookup above received it
                        // URL-encoded.
                        string URI = getWebServiceURI() + adaptorDataMapping.sourceURILocation.Replace("{keySupplierAccountID}", keySupplierAccountID)
                            .Replace("{recordType}", recordType)
                            .Replace("{keyRecordID}", keyRecordID)
                            .Replace("{recordsPerPage}", recordsPerPage.ToString())
                            .Replace("{pageOffset}", pageOffset.ToString())
                            .Replace("{pageNumber}", currentPage.ToString());

                        // Passes the built URI to setDataExportMessage; the returned string is not
                        // kept.
                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 10, "API URI: " + URI);
                        // Sends the request in the AccountRightEnvironment adaptor property and
                        // hands the parsed response back through WebExportDataJSON, which stays
                        // null when there is nothing to parse.
                        WebResultHTTPResponse webResults = getExportDataFromWebService(adaptorDataMapping, URI, "Supplier Account Enquiry", properties.getAdaptorProperty("AccountRightEnvironment"), ref webStorageRelativePath, out WebExportDataJSON);
                        // Only a result status of 1 together with non-null JSON is treated as a
                        // usable page; anything else takes the error branch.
                        if (webResults.resultStatus == 1 && WebExportDataJSON != null)
                        {
                            // sourceTable is applied as a JSONPath query through Newtonsoft's
                            // SelectTokens, and each matching token becomes one purchase order
                            // line.
                            IEnumerable<JToken> WebExportDataJSONLines = WebExportDataJSON.SelectTokens(adaptorDataMapping.sourceTable);
                            // Counts the lines read on this page; it is passed to each field read
                            // as the item's position and is compared with the page size
                            // afterwards.
                            int webExportDataJSONLinesPosition = 0;
                            foreach (var WebExportDataItem in WebExportDataJSONLines)
                            {
                                // A fresh record per token; fields whose names are not in
                                // exportFieldMap keep the record's default values.
                                ESDocumentSupplierAccountEnquiryOrderPurchaseLine = new ESDRecordSupplierAccountEnquiryOrderPurchaseLine();


                                // Each field is read only when the mapping exports it, with the
                                // source field name taken from getDataMappingSourceField, so the
                                // mapping alone decides which columns are filled.
                                if (adaptorDataMapping.exportFieldMap.ContainsKey("keyOrderPurchaseLineID"))
                                {
                                    ESDocumentSupplierAccountEnquiryOrderPurchaseLine.keyOrderPurchaseLineID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyOrderPurchaseLineID"), WebExportDataItem, webExportDataJSONLinesPosition);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("description"))
                                {
                                    ESDocumentSupplierAccountEnquiryOrderPurchaseLine.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("description"), WebExportDataItem, webExportDataJSONLinesPosition);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("currencyCode"))
                                {
                                    ESDocumentSupplierAccountEnquiryOrderPurchaseLine.currencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("currencyCode"), WebExportDataItem, webExportDataJSONLinesPosition);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("lineItemCode"))
                                {
                                    ESDocumentSupplierAccountEnquiryOrderPurchaseLine.lineItemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("lineItemCode"), WebExportDataItem, webExportDataJSONLinesPosition);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("lineItemID"))
                                {
                                    ESDocumentSupplierAccountEnquiryOrderPurchaseLine.lineItemID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("lineItemID"), WebExportDataItem, webExportDataJSONLinesPosition);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("lineType"))
                                {
                                    ESDocumentSupplierAccountEnquiryOrderPurchaseLine.lineType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("lineType"), WebExportDataItem, webExportDataJSONLinesPosition);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("locationCode"))
                                {
                                    ESDocumentSupplierAccountEnquiryOrderPurchaseLine.locationCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("locationCode"), WebExportDataItem, webExportDataJSONLinesPosition);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("keyLocationID"))
                                {
                                    ESDocumentSupplierAccountEnquiryOrderPurchaseLine.keyLocationID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyLocationID"), WebExportDataItem, webExportDataJSONLinesPosition);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("quantityBackordered"))
                                {
                                    // Decimal fields pass System.Decimal.Zero as the fallback
                                    // value given to the parser for this field.
                                    ESDocumentSupplierAccountEnquiryOrderPurchaseLine.quantityBackordered = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("quantityBackordered"), WebExportDataItem, webExportDataJSONLinesPosition, System.Decimal.Zero);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("quantityDelivered"))
                                {
                                    ESDocumentSupplierAccountEnquiryOrderPurchaseLine.quantityDelivered = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("quantityDelivered"), WebExportDataItem, webExportDataJSONLinesPosition, System.Decimal.Zero);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("quantityOrdered"))
                                {
                                    ESDocumentSupplierAccountEnquiryOrderPurchaseLine.quantityOrdered = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("quantityOrdered"), WebExportDataItem, webExportDataJSONLinesPosition, System.Decimal.Zero);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("taxCode"))
                                {
                                    ESDocumentSupplierAccountEnquiryOrderPurchaseLine.taxCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("taxCode"), WebExportDataItem, webExportDataJSONLinesPosition);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("totalPriceExTax"))
                                {
                                    ESDocumentSupplierAccountEnquiryOrderPurchaseLine.totalPriceExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalPriceExTax"), WebExportDataItem, webExportDataJSONLinesPosition, System.Decimal.Zero);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("totalPriceIncTax"))
                                {
                                    ESDocumentSupplierAccountEnquiryOrderPurchaseLine.totalPriceIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalPriceIncTax"), WebExportDataItem, webExportDataJSONLinesPosition, System.Decimal.Zero);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("totalPriceTax"))
                                {
                                    ESDocumentSupplierAccountEnquiryOrderPurchaseLine.totalPriceTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalPriceTax"), WebExportDataItem, webExportDataJSONLinesPosition, System.Decimal.Zero);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("unit"))
                                {
                                    ESDocumentSupplierAccountEnquiryOrderPurchaseLine.unit = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("unit"), WebExportDataItem, webExportDataJSONLinesPosition);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("priceExTax"))
                                {
                                    ESDocumentSupplierAccountEnquiryOrderPurchaseLine.priceExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("priceExTax"), WebExportDataItem, webExportDataJSONLinesPosition, System.Decimal.Zero);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("priceIncTax"))
                                {
                                    ESDocumentSupplierAccountEnquiryOrderPurchaseLine.priceIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("priceIncTax"), WebExportDataItem, webExportDataJSONLinesPosition, System.Decimal.Zero);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("priceTax"))
                                {
                                    ESDocumentSupplierAccountEnquiryOrderPurchaseLine.priceTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("priceTax"), WebExportDataItem, webExportDataJSONLinesPosition, System.Decimal.Zero);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("language"))
                                {
                                    ESDocumentSupplierAccountEnquiryOrderPurchaseLine.language = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("language"), WebExportDataItem, webExportDataJSONLinesPosition);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("referenceLineCode"))
                                {
                                    ESDocumentSupplierAccountEnquiryOrderPurchaseLine.referenceLineCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("referenceLineCode"), WebExportDataItem, webExportDataJSONLinesPosition);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("referenceLineItemCode"))
                                {
                                    ESDocumentSupplierAccountEnquiryOrderPurchaseLine.referenceLineItemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("referenceLineItemCode"), WebExportDataItem, webExportDataJSONLinesPosition);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("supplierItemCode"))
                                {
                                    ESDocumentSupplierAccountEnquiryOrderPurchaseLine.supplierItemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("supplierItemCode"), WebExportDataItem, webExportDataJSONLinesPosition);
                                }

                                // Lines from all pages go into one list in the order their tokens
                                // were returned.
                                ESDocumentSupplierAccountEnquiryOrderPurchaseLineList.Add(ESDocumentSupplierAccountEnquiryOrderPurchaseLine);
                                // Incremented after each line, so when the loop ends it equals the
                                // number of lines read on this page.
                                webExportDataJSONLinesPosition++;
                            }

                            //============================================================================
                            // API Paging - Request Next Page
                            //============================================================================ 
                            if (webExportDataJSONLinesPosition >= API_RECORDS_PER_PAGE)
                            {
                                // A page that holds at least API_RECORDS_PER_PAGE lines sets the
                                // flag that the while condition reads.
                                requestAdditionalPage = true;
                            }


                        }
                        else
                        {
                            // Copies the web service's own status and message, so the caller sees
                            // why the line request failed instead of the generic unknown error.
                            documentResultsList.resultStatus = webResults.resultStatus;
                            documentResultsList.message = webResults.message;


                            // Clearing this skips attaching lines and publishing records, so the
                            // document is returned with the copied error and no
                            // orderPurchaseRecords.
                            resultsStatusSuccess = false;
                        }
                        if (currentPage == 0)
                        {
                            currentPage = (currentPage + 1);
                        }
                        else
                        {
                            requestAdditionalPage = false;
                        }
                    }

                    //============================================================================
                    // Identify the Document Configurations - such as header and line columns
                    //============================================================================ 
                    if (resultsStatusSuccess == true)
                    {
                        // ORDER_PURCHASE	
                        // Lines	
                        documentAttributes.Add("dataFields", generateColumnList(adaptorDataMapping.exportFieldMap));

                        // The header object is the same reference already added to the header
                        // list, so attaching the lines here also shows up in the array built from
                        // that list later.
                        ESDRecordSupplierAccountEnquiryOrderPurchase.lines = ESDocumentSupplierAccountEnquiryOrderPurchaseLineList.ToArray();

                    }


                }
                else
                {
                    // Reached for any record type other than "ORDER_PURCHASE" or when no line
                    // mapping was found, and leaves the initial unknown-error status and message
                    // in place.
                    resultsStatusSuccess = false;
                }
            }
            catch (Exception e)
            {
                // The exception text goes into the message, so configuration problems such as a
                // bad sourceTable path are visible to the caller.
                documentResultsList.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 2, e.Message);
                // Any exception in the try block is reported under this single status, whatever
                // its cause.
                documentResultsList.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                resultsStatusSuccess = false;
            }

            //============================================================================
            // Return the results. 
            //============================================================================         
            if (resultsStatusSuccess == true)
            {
                // A null header list means the header lookup never completed, so no records are
                // attached even though the status check passed.
                if (recordType == "ORDER_PURCHASE" && ESDRecordSupplierAccountEnquiryOrderPurchaseList != null)
                {
                    documentResultsList.orderPurchaseRecords = ESDRecordSupplierAccountEnquiryOrderPurchaseList.ToArray();
                    // Always 1 on this path, since only the first header record is kept.
                    documentResultsList.totalDataRecords = documentResultsList.orderPurchaseRecords.Length;
                }

                


                // On success configs carries the "dataFields" column list generated from the
                // mapping's export fields.
                documentResultsList.configs = documentAttributes;
                // Success replaces the RESULT_ERROR_UNKNOWN status set when the document was
                // created.
                documentResultsList.resultStatus = WebResultConstants.RESULT_SUCCESS;
                documentResultsList.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1, "");
            }

            // The same document object is returned on every path except the early return of the
            // header lookup's own result.
            return documentResultsList;

        }
        
        
    }
}
