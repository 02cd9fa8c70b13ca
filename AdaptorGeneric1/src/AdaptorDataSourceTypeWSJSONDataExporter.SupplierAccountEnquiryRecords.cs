using System;
using System.Web;
using System.Data.SQLite;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {
        /**
        This function uses the details in the JSON export file to determine how to request Supplier Account Enquiry records from the data source and build a Supplier Account Enquiry document to be sent to Squizz
        
        @param AdaptorGeneric1 adaptor, an AdaptorGeneric1 object that contains the configuration settings for the adaptor
        @param AdaptorDataMapping dataExport, an AdaptorDataMapping object that contains the loaded JSON export file that has the details about what data to request and how to request it
        @param string keySupplierAccountID, ID used by the data source to identify records for the Supplier Account Enquiry record set
        @param string recordType, type of records to provide for the Supplier Account Enquiry record set
        @param long beginDate, timestamp of the oldest date of records to provide
        @param long endDate, timestamp of the most recent date of records to provide
        @param int pageNumber, page number to provide for the Supplier Account Enquiry record set        
        @param int numberOfRecords, number of records to provide per page for the Supplier Account Enquiry record set      
        @param string outstandingRecords, flag indicating whether to provide records with an outstanding balance for the Supplier Account Enquiry record set  
        @param String searchString, string to search for matches in specific fields which depends on the search type for the Supplier Account Enquiry record set
        @param String keyRecordIDs, list of IDs to provide records for for the Supplier Account Enquiry record set   
        @param String searchType, type of search to perform in order to filter the records to provide for the Supplier Account Enquiry record set   
        @param String orderByField, the field to sort the Supplier Account Enquiry records by
        @param String orderByDirection, the direction to sort the Supplier Account Enquiry records by
        @param string dataSourceSessionID, ID used to identify the data source session
        
        @return ESDocumentSupplierAccountEnquiry containing the requested Supplier Account Enquiry records that fit the search criteria
        **/
        public static ESDocumentSupplierAccountEnquiry getSupplierAccountEnquiryRecords(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string keySupplierAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType, string orderByField, string orderByDirection, string dataSourceSessionID)
        {
            /** Setup default response document that uses error result status and optional message **/
            ESDocumentSupplierAccountEnquiry eDocSupplierAccountEnquiry = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 5, ""), null);

            AdaptorDataMapping curDataExport = dataExport;
            AdaptorDataSourceWSJSON curDataSource;
            List<ESDRecordSupplierAccountEnquiryOrderPurchase> supplierAccountEnquiryRecordsOrderPurchase = null;
            
            DateTime epochDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            //Setup and add the column list for mapped export fields
            Dictionary<string, string> configs = new Dictionary<string, string>();
            bool isSuccessRecordsAvailable = false; //flag to indicate that records were found and are ready to be returned
            List<WebResultHTTPResponse> webResultHTTPResponses = new List<WebResultHTTPResponse>();
            // A null mapping or an empty built query is reported as an incorrect configuration,
            // and nothing is requested. builtDataQuery must not be null here, because this check
            // sits outside the try.
            if(curDataExport != null && curDataExport.builtDataQuery.Length > 0)
            {
                //get the config for what data source to get the data from and how to process it
                try
                {
                    // The cast throws when the mapping's data source is not a JSON web service
                    // source. The catch below turns that into a data source processing error.
                    curDataSource = (AdaptorDataSourceWSJSON)dataExport.adaptorDataSource;

                    //generate the json token for post data fields
                    JObject dataSourceRequestData = new JObject();
                    // Every request argument except pageNumber goes into the request data. Paging
                    // reaches the request only through the {limitClause} and {limitOffsetClause}
                    // substitutions.
                    dataSourceRequestData.Add("keySupplierAccountID", keySupplierAccountID);
                    dataSourceRequestData.Add("recordType", recordType);
                    dataSourceRequestData.Add("beginDate", beginDate);
                    dataSourceRequestData.Add("endDate", endDate);
                    dataSourceRequestData.Add("numberOfRecords", numberOfRecords);
                    dataSourceRequestData.Add("outstandingRecords", outstandingRecords);
                    dataSourceRequestData.Add("searchString", searchString);
                    dataSourceRequestData.Add("keyRecordIDs", keyRecordIDs);
                    dataSourceRequestData.Add("searchType", searchType);
                    dataSourceRequestData.Add("orderByField", orderByField);
                    dataSourceRequestData.Add("orderByDirection", orderByDirection);
                    dataSourceRequestData.Add("dataSourceSessionID", dataSourceSessionID);
                    // All filter flags start false. Each one is switched on only when its
                    // condition is added below and dataSourceFilterRecordsAfterRetrieval is
                    // exactly "Y".
                    dataSourceRequestData["filterRecordsByInvoiceID"] = false;
                    dataSourceRequestData["filterRecordsByDate"] = false;
                    dataSourceRequestData["filterRecordsByKeyRecordID"] = false;
                    dataSourceRequestData["filterRecordsByReferenceNumber"] = false;
                    dataSourceRequestData["filterRecordsByOrderNumber"] = false;
                    dataSourceRequestData["filterRecordsByBalance"] = false;
                    dataSourceRequestData["allowedKeyRecordIDs"] = new JArray();
                    
                    // Only ORDER_PURCHASE is handled. Any other record type sends no request and
                    // leaves isSuccessRecordsAvailable false, so the caller gets the initial
                    // unknown error status.
                    if (recordType == "ORDER_PURCHASE")
                    {
                        supplierAccountEnquiryRecordsOrderPurchase = new List<ESDRecordSupplierAccountEnquiryOrderPurchase>();

                        //Order Purchase record set request                        
                        string whereClause = "";
                        List<string> allowedKeyRecordIDs = new List<string>();
                        if(!String.IsNullOrWhiteSpace(keyRecordIDs) && dataExport.exportFieldMap.ContainsKey("keyOrderPurchaseID"))
                        {
                            dataSourceRequestData["filterRecordsByKeyRecordID"] = (curDataSource.dataSourceFilterRecordsAfterRetrieval == "Y");

                            List<string> keyRecordIDsInList = new List<string>();
                            // IDs are split on commas with empty entries dropped, then each one is
                            // URL-decoded. A comma inside an ID must therefore arrive encoded, so
                            // "A%2C1,B" gives the IDs "A,1" and "B".
                            string[] keyRecordIDsList = keyRecordIDs.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);
                            foreach(string thisKeyRecordID in keyRecordIDsList)
                            {
                                // The plain decoded ID goes to allowedKeyRecordIDs. The where
                                // clause gets a copy wrapped in the value encloser, with any
                                // encloser inside it replaced by the escaper.
                                allowedKeyRecordIDs.Add(HttpUtility.UrlDecode(thisKeyRecordID));

                                string quotedAllowedKeyRecordID = curDataSource.dataSourceURLValueEncloser + HttpUtility.UrlDecode(thisKeyRecordID).Replace(curDataSource.dataSourceURLValueEncloser, curDataSource.dataSourceURLValueEscaper) + curDataSource.dataSourceURLValueEncloser;
                                keyRecordIDsInList.Add(quotedAllowedKeyRecordID);
                            }

                            // A key list made only of commas yields no IDs and adds no list
                            // condition, but allowedKeyRecordIDs is still sent as an empty array.
                            if (keyRecordIDsInList.Count > 0)
                            {
                                // Every condition is prefixed with the AND operator, so the built
                                // clause, when not empty, always begins with it.
                                whereClause += curDataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField("keyOrderPurchaseID") + curDataSource.dataSourceURLInListOperator + String.Join(curDataSource.dataSourceURLSeparatorListOperator, keyRecordIDsInList) + curDataSource.dataSourceURLClosingListOperator;
                            }
                            dataSourceRequestData["allowedKeyRecordIDs"] = JArray.FromObject(allowedKeyRecordIDs);
                        }
                        // A non-blank searchType takes precedence. The order number search on
                        // searchString then never runs, and a searchType other than the two below
                        // adds no search condition.
                        if (!String.IsNullOrWhiteSpace(searchType))
                        {
                            // The search type is compared lower-cased, so "ReferenceRecordID" also
                            // matches. This type searches the invoiceID field.
                            if (searchType.ToLower() == "referencerecordid" && dataExport.exportFieldMap.ContainsKey("invoiceID")) //filter by invoice ID
                            {
                                dataSourceRequestData["filterRecordsByInvoiceID"] = (curDataSource.dataSourceFilterRecordsAfterRetrieval == "Y");

                                // A blank searchString still adds the condition, with only the two
                                // wildcards inside the encloser.
                                whereClause += curDataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField("invoiceID") + curDataSource.dataSourceURLLikeOperator + curDataSource.dataSourceURLValueEncloser + curDataSource.dataSourceURLWildcardOperator + (!String.IsNullOrWhiteSpace(searchString) ? searchString.Replace(curDataSource.dataSourceURLValueEncloser, curDataSource.dataSourceURLValueEscaper) : "") + curDataSource.dataSourceURLWildcardOperator + curDataSource.dataSourceURLValueEncloser;
                            }
                            else if(searchType.ToLower() == "invoiceid" && dataExport.exportFieldMap.ContainsKey("referenceNumber") && dataExport.exportFieldMap.ContainsKey("referenceType")) //filter by reference number of invoice type
                            {
                                dataSourceRequestData["filterRecordsByReferenceNumber"] = (curDataSource.dataSourceFilterRecordsAfterRetrieval == "Y");

                                // Besides the match on referenceNumber, this also requires
                                // referenceType to equal the invoice record line type.
                                whereClause += curDataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField("referenceNumber") + curDataSource.dataSourceURLLikeOperator + curDataSource.dataSourceURLValueEncloser + curDataSource.dataSourceURLWildcardOperator + (!String.IsNullOrWhiteSpace(searchString) ? searchString.Replace(curDataSource.dataSourceURLValueEncloser, curDataSource.dataSourceURLValueEscaper) : "") + curDataSource.dataSourceURLWildcardOperator + curDataSource.dataSourceURLValueEncloser + curDataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField("referenceType") + curDataSource.dataSourceURLEqualOperator + curDataSource.dataSourceURLValueEncloser + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE + curDataSource.dataSourceURLValueEncloser;
                            }
                        }
                        else if (!String.IsNullOrWhiteSpace(searchString) && dataExport.exportFieldMap.ContainsKey("orderNumber"))
                        {
                            dataSourceRequestData["filterRecordsByOrderNumber"] = (curDataSource.dataSourceFilterRecordsAfterRetrieval == "Y");

                            whereClause += curDataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField("orderNumber") + curDataSource.dataSourceURLLikeOperator + curDataSource.dataSourceURLValueEncloser + curDataSource.dataSourceURLWildcardOperator + searchString.Replace(curDataSource.dataSourceURLValueEncloser, curDataSource.dataSourceURLValueEscaper) + curDataSource.dataSourceURLWildcardOperator + curDataSource.dataSourceURLValueEncloser;
                        }
                        if (!String.IsNullOrWhiteSpace(outstandingRecords))
                        {
                            // Only "true", in any letter case, adds the balance condition. Any
                            // other value adds nothing.
                            if (outstandingRecords.ToUpper() == "TRUE" && !String.IsNullOrWhiteSpace(outstandingRecords) && dataExport.exportFieldMap.ContainsKey("balance"))
                            {
                                dataSourceRequestData["filterRecordsByBalance"] = (curDataSource.dataSourceFilterRecordsAfterRetrieval == "Y");

                                // The zero is appended without the value encloser.
                                whereClause += curDataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField("balance") + curDataSource.dataSourceURLGreaterThanOperator + "0 ";
                            }
                        }
                        string whereClauseBeginEnd = "";
                        string whereClauseDateStringMatching = "";
                        if (dataExport.exportFieldMap.ContainsKey("orderDate"))
                        {
                            // Both date clause forms use the same orderDate field and dates. The
                            // template picks one by using {whereClause} or
                            // {whereClauseDateStringMatching}. Without an orderDate mapping,
                            // neither form carries a date condition.
                            whereClauseBeginEnd = setRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("orderDate"), curDataSource.dataSourceURLAndOperator, curDataSource.dataSourceURLLessThanEqualOperator, curDataSource.dataSourceURLGreaterThanEqualOperator) + " ";
                            whereClauseDateStringMatching = setRecordDateStringClause(beginDate, endDate, dataExport.getDataMappingSourceField("orderDate"), curDataSource.dataSourceURLDateFormat, curDataSource.dataSourceURLAndOperator, curDataSource.dataSourceURLLessThanEqualOperator, curDataSource.dataSourceURLGreaterThanEqualOperator) + " ";
                            dataSourceRequestData["filterRecordsByDate"] = (curDataSource.dataSourceFilterRecordsAfterRetrieval == "Y");
                        }
                        
                        string limitClauseList = "";
                        int limitClauseStep = 0;
                        // Page 3 with numberOfRecords 50 gives limit "50" and offset 100. Page 0
                        // or 1 gives offset 0. A numberOfRecords of 0 or below leaves the limit
                        // empty and the offset at 0.
                        if (numberOfRecords > 0)
                        {
                            if (pageNumber > 1)
                            {
                                limitClauseStep = (pageNumber - 1) * numberOfRecords;
                            }
                            limitClauseList = numberOfRecords.ToString();
                        }
                        
                        //avaiable definitions: {orderByClause},{limitClause},{whereClause}
                        string orderByClause = "";
                        if (!String.IsNullOrEmpty(orderByField) && dataExport.exportFieldMap.ContainsKey(orderByField))
                        {
                            // Only "DESC", in any case, sorts descending. Any other or blank
                            // direction sorts ascending.
                            orderByClause = dataExport.getDataMappingSourceField(orderByField) + (!String.IsNullOrWhiteSpace(orderByDirection) && orderByDirection.ToUpper() == "DESC" ? curDataSource.dataSourceURLOrderDescendingValue : curDataSource.dataSourceURLOrderAscendingValue);
                        }
                        else
                        {
                            // When no valid sort field is requested, the default is newest order
                            // date first. When orderDate is not mapped, there is no ordering at
                            // all.
                            if (dataExport.exportFieldMap.ContainsKey("orderDate"))
                            {
                                orderByClause = dataExport.getDataMappingSourceField("orderDate") + curDataSource.dataSourceURLOrderDescendingValue;
                            }
                        }

                        //only substitute an order by field that is mapped, and an order by direction that is ascending or descending
                        string substituteOrderByField = (!String.IsNullOrEmpty(orderByField) && dataExport.exportFieldMap.ContainsKey(orderByField) ? orderByField : "");
                        // Unlike orderByClause, this keeps the caller's case, so "desc" is
                        // substituted as "desc". Any value other than ASC or DESC becomes empty.
                        string substituteOrderByDirection = (!String.IsNullOrWhiteSpace(orderByDirection) && (orderByDirection.ToUpper() == "ASC" || orderByDirection.ToUpper() == "DESC") ? orderByDirection : "");

                        //perform substitution on all request variables that may appear
                        string thisSourceResult = curDataExport.sourceResult;
                        string thisSourceURILocation = dataExport.sourceURILocation;
                        string thisSourceTable = dataExport.sourceTable;
                        string thisSourceContent = dataExport.sourceContent;
                        string thisSourceHeaders = dataExport.sourceHeaders;
                        // The array holds the five template strings, and the switch below writes
                        // each result back by index. The array order and the case numbers must
                        // stay in step. A null template throws on Replace and ends as a processing
                        // error.
                        string[] substituteLoopItems = { thisSourceURILocation, thisSourceTable, thisSourceContent, thisSourceHeaders, thisSourceResult }; //items to run substitution loop on
                        for (int substituteLoop = 0; substituteLoop < substituteLoopItems.Length; substituteLoop++)
                        {
                            string substituteLoopItem = substituteLoopItems[substituteLoop];
                            // Single quotes are doubled in the supplier account ID but
                            // backslash-escaped elsewhere. O'Brien becomes O''Brien in
                            // {keySupplierAccountID} and O\'Brien in {searchString}. Quotes in the
                            // built where clause, an encloser included, also become \'.
                            // keySupplierAccountID and outstandingRecords must not be null,
                            // because both are used without a null check.
                            substituteLoopItem = substituteLoopItem.Replace("{keySupplierAccountID}", keySupplierAccountID.Replace("'", "''")).Replace("{recordType}", recordType).Replace("{orderByClause}", orderByClause).Replace("{limitClause}", limitClauseList).Replace("{limitOffsetClause}", limitClauseStep.ToString()).Replace("{whereClause}", whereClauseBeginEnd + whereClause.Replace("'", "\\'")).Replace("{whereClauseDateStringMatching}", whereClauseDateStringMatching + whereClause.Replace("'", "\\'")).Replace("{beginDate}", beginDate.ToString()).Replace("{endDate}", endDate.ToString()).Replace("{outstandingRecords}", outstandingRecords.ToString()).Replace("{searchString}", (searchString != null ? searchString.ToString().Replace("'", "\\'") : "")).Replace("{keyRecordIDs}", (keyRecordIDs != null ? keyRecordIDs.ToString().Replace("'", "\\'") : "")).Replace("{searchType}", (searchType != null ? searchType.ToString().Replace("'", "\\'") : "")).Replace("{orderByField}", substituteOrderByField).Replace("{orderByDirection}", substituteOrderByDirection);

                            switch (substituteLoop)
                            {
                                case 0:
                                    thisSourceURILocation = substituteLoopItem;
                                    break;
                                case 1:
                                    thisSourceTable = substituteLoopItem;
                                    break;
                                case 2:
                                    thisSourceContent = substituteLoopItem;
                                    break;
                                case 3:
                                    thisSourceHeaders = substituteLoopItem;
                                    break;
                                case 4:
                                    thisSourceResult = substituteLoopItem;
                                    break;
                            }
                        }

                        //make REST request for Supplier Account Enquiry records
                        ESDocument dataExportResult = requestRecordData<ESDRecordSupplierAccountEnquiryOrderPurchase>(
                            new AddRecordToDataExportList<ESDRecordSupplierAccountEnquiryOrderPurchase>(addSupplierAccountEnquiryOrderPurchaseRecordToList),
                            supplierAccountEnquiryRecordsOrderPurchase,
                            null,
                            adaptor,
                            curDataExport,
                            "Supplier Account Enquiry",
                            dataSourceRequestData,
                            dataSourceSessionID,
                            thisSourceURILocation,
                            thisSourceTable,
                            thisSourceContent,
                            thisSourceHeaders,
                            thisSourceResult
                        );

                        // Only status 1 counts as success. Any other status and its message are
                        // copied onto the returned document.
                        if (dataExportResult.resultStatus == 1)
                        {
                            //add headers of actually exported fields to column config
                            configs.Add("dataFields", generateColumnList(curDataExport.exportFieldMap));
						
                            isSuccessRecordsAvailable = true;
                        }
                        else
                        {
                            eDocSupplierAccountEnquiry.resultStatus = dataExportResult.resultStatus;
                            eDocSupplierAccountEnquiry.message = dataExportResult.message;
                        }
                    }
                }
                catch (Exception exc)
                {
                    eDocSupplierAccountEnquiry.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 4, exc.Message);
                    eDocSupplierAccountEnquiry.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                eDocSupplierAccountEnquiry.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 6, "");
                eDocSupplierAccountEnquiry.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (isSuccessRecordsAvailable)
            {
                removeDataExportsResponseDataDirectoryIncompleteFiles(isSuccessRecordsAvailable, new List<AdaptorDataMapping>() { dataExport }); //remove the "_incomplete" part of the Supplier Account Enquiry files that were successfully created so these files can be picked up again

                if (recordType == "ORDER_PURCHASE" && supplierAccountEnquiryRecordsOrderPurchase != null)
                {
                    eDocSupplierAccountEnquiry.orderPurchaseRecords = supplierAccountEnquiryRecordsOrderPurchase.ToArray();
                    // totalDataRecords is the number of records this request returned.
                    eDocSupplierAccountEnquiry.totalDataRecords = eDocSupplierAccountEnquiry.orderPurchaseRecords.Length;
                }

                eDocSupplierAccountEnquiry.configs = configs;
                eDocSupplierAccountEnquiry.resultStatus = WebResultConstants.RESULT_SUCCESS;
                eDocSupplierAccountEnquiry.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1, "");
            }

            return eDocSupplierAccountEnquiry;
        }
    }
}
