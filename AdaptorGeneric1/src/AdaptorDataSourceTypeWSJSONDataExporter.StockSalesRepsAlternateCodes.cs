/*
 * Pulls four kinds of records from a JSON web-service data source and wraps each set in its
 * standard document: product stock quantities, sales representatives, product alternate codes and
 * product images. Each public getter checks that the export mapping exists and has a built query,
 * then calls requestRecordData with a matching add…RecordToList callback and a shared records list
 * that the callback fills one record at a time. A returned status of 1 marks success; only then
 * are the response directory's incomplete files cleared, the records copied into the document and
 * a "dataFields" column list put into its configs. Every other path leaves an error status and
 * message in the returned document instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

using AdaptorGeneric1;

using EcommerceStandardsDocuments;
using ConnectorLibrary;
using System.Xml.XPath;

using Newtonsoft.Json.Linq;
using System.Security.Authentication;
using Newtonsoft.Json;
using System.IO;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {
        #region Adaptor Data Exporter Methods
        /// <summary>
        /// Builds the stock quantity document for one product or for all products. keyProductID and
        /// obtainAll are both written into the request parameters and substituted into the
        /// mapping's URI, content, root and header templates before the request is made. The
        /// returned document always carries a status: success with records, the status and message
        /// passed up from requestRecordData, a processing error for any exception, or a
        /// configuration error when the mapping or its query is missing.
        /// </summary>
        public static ESDocumentStockQuantity getProductStockQuantities(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string keyProductID, string obtainAll, string dataSourceSessionID)
        {
            // Starts as an unknown error with an empty record array, so a caller that gets a
            // failure still sees a non-null dataRecords here. The alternate code and image getters
            // start with null instead.
            ESDocumentStockQuantity returnDocument = new ESDocumentStockQuantity(WebResultConstants.RESULT_ERROR_UNKNOWN,
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                             adaptor.CONNECTOR_EXTERNAL_NAME,
                                                             "Product Stock Quantity",
                                                             5,
                                                             ""),
                                new ESDRecordStockQuantity[0],
                                null);
            // Alias only; dataMapping and dataExport refer to the same object throughout this
            // method.
            AdaptorDataMapping dataMapping = dataExport;
            List<ESDRecordStockQuantity> recordsList = new List<ESDRecordStockQuantity>();
            Dictionary<string, string> returnConfigs = new Dictionary<string, string>();
            bool processDocument = false;
            // Created outside the try block, unlike in the other getters, but it is only filled
            // inside it.
            JObject requestParams = new JObject();

            // This check sits outside the try block, so builtDataQuery must be non-null whenever
            // dataExport is non-null, or the NullReferenceException reaches the caller. An empty
            // query string counts as a configuration error, not a data-source error.
            if (dataMapping != null && dataMapping.builtDataQuery.Length > 0)
            {
                try
                {
                    // These parameters go to requestRecordData as-is, so obtainAll keeps its raw
                    // value here even though the templates below get it normalised to Y or N.
                    requestParams.Add("keyProductID", keyProductID);
                    requestParams.Add("obtainAll", obtainAll);
                    requestParams.Add("dataSourceSessionID", dataSourceSessionID);

                    // This is a direct cast, so a mapping whose adaptorDataSource is not the JSON
                    // web-service type throws InvalidCastException. The catch below turns that
                    // into a data-source processing error.
                    AdaptorDataSourceWSJSON dataSource = (AdaptorDataSourceWSJSON)dataExport.adaptorDataSource;

                    // obtainAll becomes "Y" only for the exact string "Y"; "y", "Yes" or null all
                    // become "N". {keyProductID} gets the URL-encoded key, for example "AB 1/2"
                    // becomes "AB+1%2f2", and {keyProductIDRaw} gets it unchanged. The two
                    // placeholders cannot match each other because of the closing brace, so the
                    // order of the Replace calls does not matter. The URI template is the only one
                    // without a {recordsPerPage} substitution.
                    string URILocation = dataMapping.sourceURILocation.Replace("{obtainAll}", obtainAll == "Y" ? "Y" : "N")
                                                                 .Replace("{keyProductID}", HttpUtility.UrlEncode(keyProductID))
                                                                 .Replace("{keyProductIDRaw}", keyProductID);
                    // The content, root and header templates get the same substitutions as the
                    // URI, plus {recordsPerPage} taken from the data source's page size as a
                    // decimal string.
                    string contentContainer = dataMapping.sourceContent.Replace("{obtainAll}", obtainAll == "Y" ? "Y" : "N")
                                                                 .Replace("{keyProductID}", HttpUtility.UrlEncode(keyProductID))
                                                                 .Replace("{keyProductIDRaw}", keyProductID)
                                                                 .Replace("{recordsPerPage}", dataSource.recordsPerPageCount.ToString());
                    string rootContainer = dataMapping.sourceTable.Replace("{obtainAll}", obtainAll == "Y" ? "Y" : "N")
                                                                 .Replace("{keyProductID}", HttpUtility.UrlEncode(keyProductID))
                                                                 .Replace("{keyProductIDRaw}", keyProductID)
                                                                 .Replace("{recordsPerPage}", dataSource.recordsPerPageCount.ToString());
                    string headerContainer = dataMapping.sourceHeaders.Replace("{obtainAll}", obtainAll == "Y" ? "Y" : "N")
                                                                 .Replace("{keyProductID}", HttpUtility.UrlEncode(keyProductID))
                                                                 .Replace("{keyProductIDRaw}", keyProductID)
                                                                 .Replace("{recordsPerPage}", dataSource.recordsPerPageCount.ToString());

                    // Uses the overload that takes the prepared URI, root, content and header
                    // strings and the mapping's sourceResult. The sales rep, alternate code and
                    // image getters call the shorter overload with none of these. recordsList is
                    // passed by reference and filled by addStockQuantityRecordToList, so its
                    // contents are only used further down if the status is 1.
                    ESDocument processStatus = requestRecordData<ESDRecordStockQuantity>(new AddRecordToDataExportList<ESDRecordStockQuantity>(addStockQuantityRecordToList),
                                                                                         recordsList,
                                                                                         null,
                                                                                         adaptor,
                                                                                         dataExport,
                                                                                         "Product Stock Quantity",
                                                                                         requestParams,
                                                                                         dataSourceSessionID,
                                                                                         URILocation,
                                                                                         rootContainer,
                                                                                         contentContainer,
                                                                                         headerContainer,
                                                                                         dataMapping.sourceResult);

                    // The literal 1 is the success test for every getter in this partial class.
                    // The document's own success status is set later from RESULT_SUCCESS.
                    if (processStatus.resultStatus == 1)
                    {
                        // The column list is built from the export field map, not from the fields
                        // the records actually received, so mapped fields appear even if no row
                        // supplied them.
                        returnConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                        processDocument = true;
                    }
                    else
                    {
                        // On failure the callback may already have added records, but
                        // processDocument stays false, so the document keeps its empty array and
                        // those records are dropped.
                        returnDocument.resultStatus = processStatus.resultStatus;
                        returnDocument.message = processStatus.message;
                    }

                }
                catch (Exception exception)
                {
                    // The exception text is passed into the message. processDocument can only be
                    // true after the last statement in the try block runs, so any exception here
                    // also discards collected records.
                    returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                            adaptor.CONNECTOR_EXTERNAL_NAME,
                                            "Product Stock Quantity",
                                            4,
                                            exception.Message);
                    returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

            }
            else
            {
                // Reached when the mapping is null or its built query is empty; no request is
                // made.
                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                        adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Product Stock Quantity",
                                        6,
                                        "");
                returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // processDocument is set only on the success branch inside the try, so this block runs
            // at most once and only after a status of 1.
            if (processDocument)
            {
                // processDocument is always true at this point. The mapping is wrapped in a
                // one-element list because the cleanup takes a list of mappings.
                removeDataExportsResponseDataDirectoryIncompleteFiles(processDocument, new List<AdaptorDataMapping>() { dataMapping });

                // The list is copied into an array, so later changes to recordsList do not reach
                // the document.
                returnDocument.dataRecords = recordsList.ToArray<ESDRecordStockQuantity>();
                returnDocument.configs = returnConfigs;
                returnDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                      adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                      "Product Stock Quantity",
                                                                      1,
                                                                      "");
            }

            // Callers should inspect resultStatus; failures are reported here and never thrown,
            // except for the null builtDataQuery case noted above.
            return returnDocument;
        }
        /// <summary>
        /// Callback for requestRecordData that turns one JSON row into a stock quantity record. It
        /// returns null and adds nothing when the product key is blank or equals the previous row's
        /// key. Only consecutive repeats are dropped: keys A, A, B, A give records A, B, A. Because
        /// lastKeyRecordID is updated even for rejected rows, a blank row breaks a run: A, "", A
        /// gives A and A.
        /// </summary>
        public static ESDRecordStockQuantity addStockQuantityRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber,
                                                                         ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3,
                                                                         List<ESDRecordStockQuantity> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            // A new record is created for every row, even ones that are rejected below; a rejected
            // one is discarded by returning null.
            ESDRecordStockQuantity newRecord = new ESDRecordStockQuantity();

            // The key is read first because it decides whether any of the quantity fields are read
            // at all.
            newRecord.keyProductID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyProductID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            // Each quantity below is read only if its name is in exportFieldMap. An unmapped
            // quantity keeps whatever value ESDRecordStockQuantity gives it when constructed.
            if (!string.IsNullOrWhiteSpace(newRecord.keyProductID) && lastKeyRecordID != newRecord.keyProductID)
            {
                //Available Quantity
                if (export.exportFieldMap.ContainsKey("qtyAvailable"))
                { newRecord.qtyAvailable = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("qtyAvailable"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber); }

                //On Hand Quantity
                if (export.exportFieldMap.ContainsKey("qtyOnHand"))
                { newRecord.qtyOnHand = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("qtyOnHand"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber); }

                //Ordered Quantity
                if (export.exportFieldMap.ContainsKey("qtyOrdered"))
                { newRecord.qtyOrdered = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("qtyOrdered"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber); }

                //Orderable Quantity
                if (export.exportFieldMap.ContainsKey("qtyOrderable"))
                { newRecord.qtyOrderable = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("qtyOrderable"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber); }

                //Backordered Quantity
                if (export.exportFieldMap.ContainsKey("qtyBackordered"))
                { newRecord.qtyBackordered = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("qtyBackordered"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber); }

                //Reserved Quantity
                if (export.exportFieldMap.ContainsKey("qtyReserved"))
                { newRecord.qtyReserved = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("qtyReserved"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber); }

                //Consigned Quantity
                if (export.exportFieldMap.ContainsKey("qtyConsigned"))
                { newRecord.qtyConsigned = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("qtyConsigned"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber); }

                // The record is added here, and it is also returned, so requestRecordData gets
                // both the updated list and the new record.
                recordList.Add(newRecord);
                // Stores the key for the duplicate test on the next row; the ref parameter carries
                // it back to requestRecordData between calls.
                lastKeyRecordID = newRecord.keyProductID;
            }
            else
            {
                // Updated even when the row is rejected, so the next row is compared with this
                // row's key, which may be blank, and not with the last accepted key.
                lastKeyRecordID = newRecord.keyProductID;
                newRecord = null;
            }

            // null means the row was skipped; otherwise the same object that was added to
            // recordList.
            return newRecord;
        }

        /// <summary>
        /// Exports all sales representatives. It follows the same validate, request, check status
        /// and package steps as getProductStockQuantities, but it has no product filter or template
        /// substitution: the request parameters are empty and requestRecordData is called with only
        /// the mapping and session ID.
        /// </summary>
        public static ESDocumentSalesRep getSalesReps(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataSourceSessionID)
        {
            // As with stock quantities, the document starts with an empty record array, so
            // failures return zero records rather than null.
            ESDocumentSalesRep returnDocument = new ESDocumentSalesRep(WebResultConstants.RESULT_ERROR_UNKNOWN,
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                             adaptor.CONNECTOR_EXTERNAL_NAME,
                                                             "Sales Representative",
                                                             5,
                                                             ""),
                                new ESDRecordSalesRep[0],
                                null);
            List<ESDRecordSalesRep> recordsList = new List<ESDRecordSalesRep>();
            Dictionary<string, string> returnConfigs = new Dictionary<string, string>();
            bool processDocument = false;

            // Same precondition as the stock export: a non-null mapping whose built query is
            // non-empty. The Length check also runs outside the try block here.
            if (dataExport != null && dataExport.builtDataQuery.Length > 0)
            {
                try
                {
                    // Left empty because this export takes no caller-supplied filters.
                    JObject requestParams = new JObject();

                    // addSalesRepRecordToList is the callback that fills recordsList.
                    ESDocument processStatus = requestRecordData<ESDRecordSalesRep>(new AddRecordToDataExportList<ESDRecordSalesRep>(addSalesRepRecordToList),
                                                                                    recordsList,
                                                                                    null,
                                                                                    adaptor,
                                                                                    dataExport,
                                                                                    "Sales Representative",
                                                                                    requestParams,
                                                                                    dataSourceSessionID);

                    // Only a status of exactly 1 lets the records through; any other status is
                    // copied onto the document below.
                    if (processStatus.resultStatus == 1)
                    {
                        returnConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                        processDocument = true;
                    }
                    else
                    {
                        // The failure message comes straight from requestRecordData, so it is not
                        // rebuilt with the sales rep label.
                        returnDocument.resultStatus = processStatus.resultStatus;
                        returnDocument.message = processStatus.message;
                    }

                }
                catch (Exception exception)
                {
                    // A failure in the request or in a callback, such as a field read that throws,
                    // lands here, and the partly filled list is discarded.
                    returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                            adaptor.CONNECTOR_EXTERNAL_NAME,
                                            "Sales Representative",
                                            4,
                                            exception.Message);
                    returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

            }
            else
            {
                // No request is attempted without a built query.
                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                        adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Sales Representative",
                                        6,
                                        "");
                returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Runs only after a status of 1 and after the column list has been built without
            // throwing.
            if (processDocument)
            {
                removeDataExportsResponseDataDirectoryIncompleteFiles(processDocument, new List<AdaptorDataMapping>() { dataExport });

                // Records appear in the order the callback accepted them, which follows the order
                // of rows in the response.
                returnDocument.dataRecords = recordsList.ToArray<ESDRecordSalesRep>();
                returnDocument.configs = returnConfigs;
                returnDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                      adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                      "Sales Representative",
                                                                      1,
                                                                      "");
            }

            // Always returns a document; check resultStatus before using dataRecords.
            return returnDocument;
        }
        /// <summary>
        /// Callback that maps one JSON row to a sales rep record. Its skip rule is the same as the
        /// stock callback's, applied to keySalesRepID: blank keys and consecutive repeats return
        /// null, and the previous-key slot is overwritten on every row.
        /// </summary>
        public static ESDRecordSalesRep addSalesRepRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber,
                                                                ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3,
                                                                List<ESDRecordSalesRep> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            ESDRecordSalesRep newRecord = new ESDRecordSalesRep();

            // The rep key is read before anything else because it decides whether the row is kept.
            newRecord.keySalesRepID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keySalesRepID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            // Optional fields below are read only when they appear in exportFieldMap; unmapped
            // ones stay as the record was constructed.
            if (!string.IsNullOrWhiteSpace(newRecord.keySalesRepID) && lastKeyRecordID != newRecord.keySalesRepID)
            {
                //Sales Rep Code
                if (export.exportFieldMap.ContainsKey("salesRepCode"))
                { newRecord.salesRepCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("salesRepCode"), dataRecord, recordIndex, recordSetIndex, pageNumber); }

                //Contact
                if (export.exportFieldMap.ContainsKey("contact"))
                { newRecord.contact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("contact"), dataRecord, recordIndex, recordSetIndex, pageNumber); }

                //Name
                if (export.exportFieldMap.ContainsKey("name"))
                { newRecord.name = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("name"), dataRecord, recordIndex, recordSetIndex, pageNumber); }

                //Individual
                if (export.exportFieldMap.ContainsKey("isIndividual"))
                {
                    // The flag is read as a string because the source may send any text; the next
                    // line turns it into a bool.
                    string sourceIsIndividual = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("isIndividual"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                    // Only the exact string "Y" gives true. "y", "Yes", "1", blank or null all
                    // give false.
                    newRecord.isIndividual = sourceIsIndividual == "Y";
                }

                // Added to the shared list and also returned to requestRecordData.
                recordList.Add(newRecord);
                lastKeyRecordID = newRecord.keySalesRepID;
            }
            else
            {
                // Set on rejection too, so a blank row between two rows for the same rep lets both
                // of those rows through.
                lastKeyRecordID = newRecord.keySalesRepID;
                newRecord = null;
            }

            // Returns null for a skipped row and the added record otherwise.
            return newRecord;
        }

        /// <summary>
        /// Exports product alternate codes with the same validate, request and package steps as
        /// getSalesReps. Unlike the stock and sales rep exports, its record array stays null on
        /// every failure path, because the document is created with null and is only filled on
        /// success.
        /// </summary>
        public static ESDocumentAlternateCode getProductAlternateCodes(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataSourceSessionID)
        {
            // The extra data-source name argument appears only in this initial message; the later
            // success and error messages in this method are built without it.
            ESDocumentAlternateCode returnDocument = new ESDocumentAlternateCode(WebResultConstants.RESULT_ERROR_UNKNOWN,
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                             adaptor.CONNECTOR_EXTERNAL_NAME,
                                                             "Product Alternate Code",
                                                             5,
                                                             "",
                                                             AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME),
                                null,
                                null);
            List<ESDRecordAlternateCode> recordsList = new List<ESDRecordAlternateCode>();
            Dictionary<string, string> returnConfigs = new Dictionary<string, string>();
            bool processDocument = false;

            // Same configuration precondition as the other exporters; failing it gives a
            // configuration error with null dataRecords.
            if (dataExport != null && dataExport.builtDataQuery.Length > 0)
            {
                try
                {
                    JObject requestParams = new JObject();

                    // addAlternateCodeRecordToList fills recordsList. The third argument is null
                    // here, as in the other getters.
                    ESDocument processStatus = requestRecordData<ESDRecordAlternateCode>(new AddRecordToDataExportList<ESDRecordAlternateCode>(addAlternateCodeRecordToList),
                                                                                        recordsList,
                                                                                        null,
                                                                                        adaptor,
                                                                                        dataExport,
                                                                                        "Product Alternate Code",
                                                                                        requestParams,
                                                                                        dataSourceSessionID);

                    // Success test; anything else is passed up with its original message.
                    if (processStatus.resultStatus == 1)
                    {
                        returnConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                        processDocument = true;
                    }
                    else
                    {
                        returnDocument.resultStatus = processStatus.resultStatus;
                        returnDocument.message = processStatus.message;
                    }

                }
                catch (Exception exception)
                {
                    // The exception message is carried in the document, and the records collected
                    // so far are discarded.
                    returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                            adaptor.CONNECTOR_EXTERNAL_NAME,
                                            "Product Alternate Code",
                                            4,
                                            exception.Message);
                    returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

            }
            else
            {
                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                        adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Product Alternate Code",
                                        6,
                                        "");
                returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // The success block replaces the null dataRecords with the collected records, which
            // may be an empty array when no row qualified.
            if (processDocument)
            {
                removeDataExportsResponseDataDirectoryIncompleteFiles(processDocument, new List<AdaptorDataMapping>() { dataExport });

                // Converted to an array so the document does not share the working list.
                returnDocument.dataRecords = recordsList.ToArray<ESDRecordAlternateCode>();
                returnDocument.configs = returnConfigs;
                returnDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                      adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                      "Product Alternate Code",
                                                                      1,
                                                                      "");
            }

            return returnDocument;
        }

        /// <summary>
        /// Callback that maps one JSON row to an alternate code record. A row is kept only when
        /// both the product key and the alternate code are non-blank. Unlike the other callbacks,
        /// there is no comparison with the previous row, so two identical consecutive rows, such as
        /// P1/X and P1/X, are both added.
        /// </summary>
        public static ESDRecordAlternateCode addAlternateCodeRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber,
                                                                        ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3,
                                                                        List<ESDRecordAlternateCode> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            ESDRecordAlternateCode newRecord = new ESDRecordAlternateCode();

            // Both key fields are read without checking exportFieldMap first, because the
            // keep-or-skip decision depends on them.
            newRecord.keyProductID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyProductID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            newRecord.alternateCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("alternateCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            // A row with a code but no product key, or a key but no code, is skipped.
            if (!string.IsNullOrWhiteSpace(newRecord.keyProductID) && !string.IsNullOrWhiteSpace(newRecord.alternateCode))
            {
                //Is Use Code
                if (export.exportFieldMap.ContainsKey("isUseCode"))
                {
                    // Read as text and then normalised below.
                    newRecord.isUseCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("isUseCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                    // Any value other than "Y" becomes "N", including null, blank
                    // or a different case. When the field is not mapped the flag is left unset.
                    if (newRecord.isUseCode != "Y")
                    {
                        newRecord.isUseCode = "N";
                    }
                }

                //Is Supplier Code
                if (export.exportFieldMap.ContainsKey("isSupplierCode"))
                {
                    // Read the same way as isUseCode and normalised by the same rule.
                    newRecord.isSupplierCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("isSupplierCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                    // The same Y/N rule as isUseCode: only the exact "Y" survives, and an unmapped
                    // field stays unset.
                    if (newRecord.isSupplierCode != "Y")
                    {
                        newRecord.isSupplierCode = "N";
                    }
                }

                //Key Supplier Account ID
                if (export.exportFieldMap.ContainsKey("keySupplierAccountID"))
                { newRecord.keySupplierAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keySupplierAccountID"), dataRecord, recordIndex, recordSetIndex, pageNumber); }

                //Key Customer Account ID
                if (export.exportFieldMap.ContainsKey("keyCustomerAccountID"))
                { newRecord.keyCustomerAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyCustomerAccountID"), dataRecord, recordIndex, recordSetIndex, pageNumber); }

                // Added to the shared list and returned as well.
                recordList.Add(newRecord);
                lastKeyRecordID = newRecord.keyProductID;
                lastKeyRecordID2 = newRecord.alternateCode;
            }
            else
            {
                // Both key slots are written even on rejection. This method never reads them back,
                // but they are ref parameters, so requestRecordData sees the values.
                lastKeyRecordID = newRecord.keyProductID;
                lastKeyRecordID2 = newRecord.alternateCode;
                newRecord = null;
            }

            // null tells requestRecordData the row was skipped.
            return newRecord;
        }

        /// <summary>
        /// Exports product image records. After a successful request it post-processes every
        /// record: a relative file path gets productImageDirectory put in front of it, a missing
        /// extension or file name is derived from the path, and a local file that does not exist is
        /// dropped. The surviving records go into the document, with "filePath" renamed to
        /// "imageFullFilePath" in the reported column list.
        /// </summary>
        public static ESDocumentImage getProductImages(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string productImageDirectory, string dataSourceSessionID)
        {
            // Like alternate codes, this document starts with null records and a message that
            // includes the data-source name.
            ESDocumentImage returnDocument = new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN,
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                             adaptor.CONNECTOR_EXTERNAL_NAME,
                                                             "Product Image",
                                                             5,
                                                             "",
                                                             AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME),
                                null,
                                null);
            List<ESDRecordImage> recordsList = new List<ESDRecordImage>();
            Dictionary<string, string> returnConfigs = new Dictionary<string, string>();
            bool processDocument = false;

            // Same configuration check as the other exporters.
            if (dataExport != null && dataExport.builtDataQuery.Length > 0)
            {
                try
                {
                    JObject requestParams = new JObject();

                    // addImageRecordToList is the callback that fills recordsList.
                    ESDocument processStatus = requestRecordData<ESDRecordImage>(new AddRecordToDataExportList<ESDRecordImage>(addImageRecordToList),
                                                                                 recordsList,
                                                                                 null,
                                                                                 adaptor,
                                                                                 dataExport,
                                                                                 "Product Image",
                                                                                 requestParams,
                                                                                 dataSourceSessionID);

                    // Path fixing and file checks run only on a successful request. A failure
                    // status skips them and returns the status from requestRecordData.
                    if (processStatus.resultStatus == 1)
                    {
                        // The loop walks a ToList snapshot because the body can call
                        // recordsList.Remove; removing from a List while enumerating that same
                        // list would throw InvalidOperationException. A record with a null
                        // imageFullFilePath throws here, and the catch turns the whole export into
                        // a processing error.
                        foreach (ESDRecordImage imageRecord in recordsList.ToList())
                        {
                            //If the File Path does not start with a / or http they will be considered a root file and will have the image directory prefixed.
                            if (productImageDirectory != null && (!imageRecord.imageFullFilePath.StartsWith("/")
                                                                    && !imageRecord.imageFullFilePath.ToLower().StartsWith("http://".ToLower())
                                                                    && !imageRecord.imageFullFilePath.ToLower().StartsWith("https://".ToLower())
                                                                    && (imageRecord.imageFullFilePath.Length <= 2
                                                                        || imageRecord.imageFullFilePath.Substring(1, 1) != ":")))
                            {
                                // Plain concatenation with no separator added, so the directory
                                // must end with one. For example, "C:\img\" + "p1.jpg" gives
                                // "C:\img\p1.jpg", but "C:\img" + "p1.jpg" gives "C:\imgp1.jpg". A
                                // drive path like "D:\x.jpg" is left alone, while a UNC path
                                // starting with "\\" and any path of two characters or fewer are
                                // prefixed.
                                imageRecord.imageFullFilePath = productImageDirectory + imageRecord.imageFullFilePath;
                            }

                            // Derived after any prefixing, so the extension comes from the final
                            // path.
                            if (string.IsNullOrWhiteSpace(imageRecord.imageFileExtension))
                            {
                                // Path.GetExtension returns the last extension with its dot, and
                                // the dot is stripped: "C:\img\p1.jpg" gives "jpg". A path with no
                                // extension gives an empty string.
                                imageRecord.imageFileExtension = Path.GetExtension(imageRecord.imageFullFilePath).Replace(".", "");
                            }

                            if (string.IsNullOrWhiteSpace(imageRecord.imageFileName))
                            {
                                // Gives "p1" for "C:\img\p1.jpg". A value the source supplied is
                                // kept as is.
                                imageRecord.imageFileName = Path.GetFileNameWithoutExtension(imageRecord.imageFullFilePath);
                            }
                            
                            //Don't Apply the Check for the existance of a file, there will no always be the ability to see the file on the internal network.
                            if (!imageRecord.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) && !imageRecord.imageFullFilePath.ToLower().StartsWith("https://".ToLower()))
                            {
                                // File.Exists returns false for a missing file, and also for an
                                // invalid path or one the process cannot read, so all of those
                                // records are dropped. Any extension or name derived above is
                                // discarded along with the record.
                                if (!File.Exists(imageRecord.imageFullFilePath))
                                {
                                    // Removal uses the reference taken from the snapshot, so it
                                    // removes that same record object from recordsList.
                                    recordsList.Remove(imageRecord);
                                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                "Product Image",
                                                                7,
                                                                "Key Image ID: " + imageRecord.keyImageID + " File Path: " + imageRecord.imageFullFilePath,
                                                                AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME);
                                }
                            }
                        }
                        // String.Replace changes every occurrence of the substring, so any column
                        // whose name contains "filePath" is renamed as well.
                        returnConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap).Replace("filePath", "imageFullFilePath"));

                        processDocument = true;
                    }
                    else
                    {
                        returnDocument.resultStatus = processStatus.resultStatus;
                        returnDocument.message = processStatus.message;
                    }

                }
                catch (Exception exception)
                {
                    returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                            adaptor.CONNECTOR_EXTERNAL_NAME,
                                            "Product Image",
                                            4,
                                            exception.Message);
                    returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

            }
            else
            {
                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                        adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Product Image",
                                        6,
                                        "");
                returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Runs only when the image loop finished without an exception.
            if (processDocument)
            {
                removeDataExportsResponseDataDirectoryIncompleteFiles(processDocument, new List<AdaptorDataMapping>() { dataExport });

                // Holds only the records that passed the existence check; remote http and https
                // entries are always kept.
                returnDocument.dataRecords = recordsList.ToArray<ESDRecordImage>();
                returnDocument.configs = returnConfigs;
                returnDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                      adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                      "Product Image",
                                                                      1,
                                                                      "");
            }

            // dataRecords is null here on any failure, so callers must check resultStatus before
            // reading it.
            return returnDocument;
        }
        
        #endregion
    }
}
