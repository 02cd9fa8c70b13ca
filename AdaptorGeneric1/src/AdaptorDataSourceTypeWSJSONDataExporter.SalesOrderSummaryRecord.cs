namespace AdaptorGeneric1
{
    using ConnectorLibrary;

    using EcommerceStandardsDocuments;

    using Newtonsoft.Json.Linq;

    using System.Collections.Generic;

    using System.Windows.Forms;


    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {
        /// <summary>
        /// Builds a sales order summary record and adds it to the list only when its order ID is
        /// nonblank and differs from the ID left by the previous call. Consecutive rows for one
        /// order therefore collapse into one entry, but repeats that are not adjacent are added
        /// again. The record is returned whether or not it was added.
        /// </summary>
        public static ESDRecordOrderSale addSalesOrderSummaryRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, 
                                     int recordSetIndex, int recordIndex, int pageNumber,
                                     ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3,
                                     List<ESDRecordOrderSale> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {

                    ESDRecordOrderSale recordN = new ESDRecordOrderSale();
                    recordN.keySalesOrderID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keySalesOrderID"), 
                                                                                                      dataRecord, recordIndex,
                                                                                                      recordSetIndex, pageNumber);
                    // These start empty so unmapped or skipped fields hold "" rather than their
                    // defaults. createdDate is not preset and keeps its default when unmapped.
                    recordN.keyCustomerAccountID = "";
                    recordN.customerAccountCode = "";
                    recordN.salesOrderCode = "";

                    // The optional fields are read only for a record that will be added, so
                    // skipped rows cost one field lookup.
                    if (string.IsNullOrWhiteSpace(recordN.keySalesOrderID) == false && lastKeyRecordID != recordN.keySalesOrderID)
                    {
                        if (export.exportFieldMap.ContainsKey("keyCustomerAccountID"))
                        {
                            recordN.keyCustomerAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyCustomerAccountID"), 
                                                                                                                   dataRecord, recordIndex,
                                                                                                                   recordSetIndex, pageNumber);
                        }

                        if (export.exportFieldMap.ContainsKey("customerAccountCode"))
                        {
                            recordN.customerAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("customerAccountCode"), 
                                                                                                                  dataRecord, recordIndex,
                                                                                                                  recordSetIndex, pageNumber);
                        }

                        if (export.exportFieldMap.ContainsKey("salesOrderCode"))
                        {
                            recordN.salesOrderCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("salesOrderCode"), 
                                                                                                             dataRecord, recordIndex,
                                                                                                             recordSetIndex, pageNumber);
                        }

                        if (export.exportFieldMap.ContainsKey("createdDate"))
                        {
                            recordN.createdDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("createdDate"), 
                                                                                                         dataRecord, recordIndex,
                                                                                                         recordSetIndex, pageNumber);
                        }

                        recordList.Add(recordN);
                    }

                    // This is set even when the ID is blank or the record was skipped. A blank row
                    // between two rows for the same order lets the second of them be added again.
                    lastKeyRecordID = recordN.keySalesOrderID;

            return recordN;
        }
    }
}
