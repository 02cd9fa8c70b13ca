/*
 * Turns records from a JSON web service into image and attachment documents for products,
 * categories and category trees. Each get method passes a per-row callback to requestRecordData,
 * which calls it to fill a shared record list. The callbacks keep a row only when its keys and
 * path are non-blank and its key pair differs from the previous row's pair, which is carried
 * between calls through the ref lastKeyRecordID values. After a successful fetch, the get method
 * makes relative paths absolute, fills in missing file names and extensions, and drops local files
 * that don't exist. It then returns the remaining records with a dataFields column list; on
 * failure the record array stays unset and the status and message show which stage failed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using System.Data.SQLite;

using System.Xml.Linq;

using EcommerceStandardsDocuments;
using ConnectorLibrary;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using Newtonsoft.Json.Linq;

using System.Web;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {
        /// <summary>
        /// Row callback for requestRecordData when building image records. It returns the new
        /// record when the row is accepted and null when it is skipped. The caller must pass the
        /// same lastKeyRecordID and lastKeyRecordID2 references for every row of a run, because the
        /// duplicate check compares against them.
        /// </summary>
        public static ESDRecordImage addImageRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordImage> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            ESDRecordImage newRecord = new ESDRecordImage();

            // These two fields are read for every row, before the accept check, so they are also
            // available to the else branch that updates the last keys.
            newRecord.keyImageID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyImageID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            newRecord.imageFullFilePath = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("filePath"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            string keyRecordIDUnique = "";
            // The owning record's key depends on the export type. For any export type not listed
            // here, keyRecordIDUnique stays "" and the row is always rejected below.
            switch (export.exportType)
            {
                case "productimage":
                    newRecord.keyProductID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyProductID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    keyRecordIDUnique = newRecord.keyProductID;
                    break;
                case "exportcategoryimage":
                    newRecord.keyCategoryID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyCategoryID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    keyRecordIDUnique = newRecord.keyCategoryID;
                    break;
                case "exportcategorytreeimage":
                    newRecord.keyCategoryTreeID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyCategoryTreeID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    keyRecordIDUnique = newRecord.keyCategoryTreeID;
                    break;
            }

            // A row is kept only when the owner key, image ID and path are all non-blank and the
            // (owner key, image ID) pair differs from the previous row's pair. Only consecutive
            // repeats are dropped. Example: rows (P1,I1), (P1,I1), (P1,I2) add the first and third
            // rows. Rows (P1,I1), (P2,I3), (P1,I1) add all three.
            if (!string.IsNullOrWhiteSpace(keyRecordIDUnique) && !string.IsNullOrWhiteSpace(newRecord.keyImageID) && !string.IsNullOrWhiteSpace(newRecord.imageFullFilePath) && (keyRecordIDUnique!=lastKeyRecordID || newRecord.keyImageID!= lastKeyRecordID2))
            {
                if (export.exportFieldMap.ContainsKey("imageDescription"))
                {
                    newRecord.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("imageDescription"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                // This check runs after the imageDescription one, so when both fields are mapped,
                // the value from description wins.
                if (export.exportFieldMap.ContainsKey("description"))
                {
                    newRecord.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("imageTitle"))
                {
                    newRecord.title = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("imageTitle"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                // As with the description fields, title is read after imageTitle and overwrites it
                // when both are mapped.
                if (export.exportFieldMap.ContainsKey("title"))
                {
                    newRecord.title = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("title"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("imageFileName"))
                {
                    newRecord.imageFileName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("imageFileName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("imageFileExtension"))
                {
                    newRecord.imageFileExtension = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("imageFileExtension"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("ordering"))
                {
                    newRecord.ordering = UtilsDataParserWebServiceJSON.getRecordFieldValueInt(export.getDataMappingSourceField("ordering"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                // Only isPrimary gets a normalised value, and only when the field is mapped.
                if (export.exportFieldMap.ContainsKey("isPrimary"))
                {
                    newRecord.isPrimary = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("isPrimary"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    // The match is exact and case-sensitive, so "y", "yes", "true", blank or null
                    // all become "N".
                    if (newRecord.isPrimary == "Y")
                    {
                        newRecord.isPrimary = "Y";
                    }
                    else
                    {
                        newRecord.isPrimary = "N";
                    }
                }

                // The last keys are updated only after the record is added, so the next row is
                // compared against this accepted row.
                recordList.Add(newRecord);
                lastKeyRecordID = keyRecordIDUnique;
                lastKeyRecordID2 = newRecord.keyImageID;
            }
            else
            {
                // A rejected row still becomes the "previous" row. A following row with the same
                // key pair is therefore also skipped, even if that row has a path.
                lastKeyRecordID = keyRecordIDUnique;
                lastKeyRecordID2 = newRecord.keyImageID;
                newRecord = null;
            }
            return newRecord;
        }

        /// <summary>
        /// Builds the product attachment document. It fetches the rows through
        /// addProductAttachmentsRecordToList, resolves each file path against
        /// productAttachmentDirectory, and keeps only URLs or local files that exist. The result
        /// status is RESULT_SUCCESS only when the fetch reports status 1 and no exception is
        /// thrown.
        /// </summary>
        public static ESDocumentAttachment getProductAttachments(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string productAttachmentDirectory, string dataSourceSessionID)
        {
            // The result starts as an unknown error with message code 5 and no records. Every
            // later branch either overwrites this or leaves it as the final answer.
            ESDocumentAttachment result = new ESDocumentAttachment(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attachment", 5, "", AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME), null, null);

            AdaptorDataMapping dataSourceQueryObject = dataExport;

            List<ESDRecordAttachment> dataRecordList = new List<ESDRecordAttachment>();
            Dictionary<string, string> dataRecordConfigs = new Dictionary<string, string>();
            bool successfulResult = false;

            // A null mapping or an empty built query means there is nothing to request. This is
            // reported below as incorrect connector configuration.
            if (dataSourceQueryObject != null && dataSourceQueryObject.builtDataQuery.Length > 0)
            {
                try
                {
                    JObject dataRecordMatchDataParams = new JObject();

                    // requestRecordData calls the row callback for each record it receives, and
                    // the callback adds accepted rows to dataRecordList. The list is therefore
                    // filled as a side effect, and the returned document is used only for its
                    // status and message.
                    ESDocument resultRecords = requestRecordData<ESDRecordAttachment>(AdaptorDataSourceTypeWSJSONDataExporter.addProductAttachmentsRecordToList, dataRecordList, null, adaptor, dataSourceQueryObject, "Product Attachment", dataRecordMatchDataParams, dataSourceSessionID);
                    // A status of 1 is treated as a successful fetch. Any other status is copied
                    // into the result unchanged.
                    if (resultRecords.resultStatus == 1)
                    {
                        // The loop runs over a copy made by ToList, so removing missing files from
                        // dataRecordList does not break the enumeration.
                        foreach (ESDRecordAttachment dataRecord in dataRecordList.ToList())
                        {
                            if (productAttachmentDirectory != null && !dataRecord.fullFilePath.StartsWith("/") && !dataRecord.fullFilePath.ToLower().StartsWith("http://".ToLower()) && !dataRecord.fullFilePath.ToLower().StartsWith("https://".ToLower()) && !(dataRecord.fullFilePath.Length > 2 && (dataRecord.fullFilePath.Substring(1, 1) == ":")))
                            {
                                // The directory is joined by plain concatenation, with no
                                // separator added. For example, "D:\files\" + "docs/a.pdf" gives
                                // "D:\files\docs/a.pdf", while "D:\files" would give
                                // "D:\filesdocs/a.pdf".
                                dataRecord.fullFilePath = productAttachmentDirectory + dataRecord.fullFilePath;
                            }

                            if (string.IsNullOrWhiteSpace(dataRecord.fileExtension))
                            {
                                // The extension is taken from the resolved path only when none was
                                // mapped. For example, "a/manual.pdf" gives ".pdf", and Replace
                                // removes the dot to leave "pdf". A path with no extension gives
                                // "".
                                dataRecord.fileExtension = Path.GetExtension(dataRecord.fullFilePath).Replace(".", "");
                            }

                            if (string.IsNullOrWhiteSpace(dataRecord.fileName))
                            {
                                // For "a/manual.pdf" this gives "manual".
                                dataRecord.fileName = Path.GetFileNameWithoutExtension(dataRecord.fullFilePath);
                            }

                            //clear the item from the record list so it's not downloaded later as the file wasn't able to be processed within the connector (simiar to other import file checks)
                            //but only if the path isn't a URL - a remote url might not be available when this check is made (preventing genuinely available files from being in the document)
                            if ((dataRecord.fullFilePath.ToLower().StartsWith("http://".ToLower()) == false && dataRecord.fullFilePath.ToLower().StartsWith("https://".ToLower()) == false) && !File.Exists(dataRecord.fullFilePath))
                            {
                                dataRecordList.Remove(dataRecord);
                                // The message code 7 names the key attachment ID and the resolved
                                // path. Its returned text is not stored in the result, which still
                                // succeeds without this record.
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attachment", 7, "Key Attachment ID: " + dataRecord.keyAttachmentID + " File Path: " + dataRecord.fullFilePath, AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME);
                            }
                        }

                        // The dataFields config lists the mapped export columns as produced by
                        // generateColumnList from the field map.
                        dataRecordConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        successfulResult = true;
                    }
                    else
                    {
                        // The records stay null on this path because successfulResult is never
                        // set.
                        result.resultStatus = resultRecords.resultStatus;
                        result.message = resultRecords.message;
                    }
                }
                catch (Exception exceptionDataParse)
                {
                    // Any exception during the fetch or the path checks ends up here, including
                    // ones thrown inside the row callback. The message code is 4, with the
                    // exception's text.
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attachment", 4, exceptionDataParse.Message);
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                // Message code 6 with RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION marks a
                // missing mapping or query.
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attachment", 6, "");
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (successfulResult)
            {
                // Called only after a successful fetch, with just this mapping, and before the
                // records and configs are put into the result.
                removeDataExportsResponseDataDirectoryIncompleteFiles(true, new List<AdaptorDataMapping> { dataSourceQueryObject });
                result.dataRecords = dataRecordList.ToArray();
                result.configs = dataRecordConfigs;

                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attachment", 1, "");
            }

            return result;
        }

        /// <summary>
        /// Row callback for product attachments. It follows the same rules as addImageRecordToList:
        /// it returns the record or null and carries the last (product ID, attachment ID) pair
        /// through the ref parameters. It has no export-type switch, so the owner key is always
        /// keyProductID.
        /// </summary>
        public static ESDRecordAttachment addProductAttachmentsRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordAttachment> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            ESDRecordAttachment newRecord = new ESDRecordAttachment();

            newRecord.keyProductID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyProductID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            newRecord.keyAttachmentID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyAttachmentID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            newRecord.fullFilePath = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("filePath"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            // The row is kept only when the product ID, attachment ID and path are all non-blank
            // and the pair differs from the previous row's pair. Repeats that are not consecutive
            // are still added.
            if (!string.IsNullOrWhiteSpace(newRecord.keyProductID) && !string.IsNullOrWhiteSpace(newRecord.keyAttachmentID) && !string.IsNullOrWhiteSpace(newRecord.fullFilePath) && (newRecord.keyProductID != lastKeyRecordID || newRecord.keyAttachmentID != lastKeyRecordID2))
            {
                // attachmentTitle, fileName and fileExtension are optional. Fields that are not
                // mapped stay unset, and getProductAttachments later fills in the file name and
                // extension from the path.
                if (export.exportFieldMap.ContainsKey("attachmentTitle"))
                {
                    newRecord.title = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("attachmentTitle"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("fileName"))
                {
                    newRecord.fileName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("fileName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("fileExtension"))
                {
                    newRecord.fileExtension = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("fileExtension"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                recordList.Add(newRecord);
                lastKeyRecordID = newRecord.keyProductID;
                lastKeyRecordID2 = newRecord.keyAttachmentID;
            }
            else
            {
                // A rejected row also becomes the comparison pair, so a following row with the
                // same IDs is skipped too.
                lastKeyRecordID = newRecord.keyProductID;
                lastKeyRecordID2 = newRecord.keyAttachmentID;
                newRecord = null;
            }
            return newRecord;
        }

        /// <summary>
        /// Builds the category image document. It follows the same steps and result rules as
        /// getProductAttachments, but uses image records and resolves paths against
        /// categoryImageDirectory.
        /// </summary>
        public static ESDocumentImage getCategoryImages(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string categoryImageDirectory, string dataSourceSessionID)
        {
            ESDocumentImage result = new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 5, "", AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME), null, null);

            List<ESDRecordImage> dataRecordList = new List<ESDRecordImage>();
            Dictionary<string, string> dataRecordConfigs = new Dictionary<string, string>();
            bool successfulResult = false;

            if (dataExport != null && dataExport.builtDataQuery.Length > 0)
            {
                try
                {
                    JObject dataRecordMatchDataParams = new JObject();

                    // addImageRecordToList chooses the owner key from dataExport.exportType. With
                    // "exportcategoryimage" it reads keyCategoryID; any type its switch does not
                    // list rejects every row, which yields an empty but successful document.
                    ESDocument resultRecords = requestRecordData<ESDRecordImage>(AdaptorDataSourceTypeWSJSONDataExporter.addImageRecordToList, dataRecordList, null, adaptor, dataExport, "Category Image", dataRecordMatchDataParams, dataSourceSessionID);
                    if (resultRecords.resultStatus == 1)
                    {
                        foreach (ESDRecordImage dataRecord in dataRecordList.ToList())
                        {
                            // The relative-path test matches the attachment one. Paths that are
                            // already absolute, start with "/", or are http/https URLs are left
                            // unchanged.
                            if (categoryImageDirectory != null && !dataRecord.imageFullFilePath.StartsWith("/") && !dataRecord.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) && !dataRecord.imageFullFilePath.ToLower().StartsWith("https://".ToLower()) && !(dataRecord.imageFullFilePath.Length > 2 && (dataRecord.imageFullFilePath.Substring(1, 1) == ":")))
                            {
                                dataRecord.imageFullFilePath = categoryImageDirectory + dataRecord.imageFullFilePath;
                            }

                            if (string.IsNullOrWhiteSpace(dataRecord.imageFileExtension))
                            {
                                dataRecord.imageFileExtension = Path.GetExtension(dataRecord.imageFullFilePath).Replace(".", "");
                            }

                            if (string.IsNullOrWhiteSpace(dataRecord.imageFileName))
                            {
                                dataRecord.imageFileName = Path.GetFileNameWithoutExtension(dataRecord.imageFullFilePath);
                            }

                            //clear the item from the record list so it's not downloaded later as the file wasn't able to be processed within the connector (simiar to other import file checks)
                            //but only if the path isn't a URL - a remote url might not be available when this check is made (preventing genuinely available files from being in the document)
                            if ((dataRecord.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) == false && dataRecord.imageFullFilePath.ToLower().StartsWith("https://".ToLower()) == false) && !File.Exists(dataRecord.imageFullFilePath))
                            {
                                dataRecordList.Remove(dataRecord);
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 7, "Key Image ID: " + dataRecord.keyImageID + " File Path: " + dataRecord.imageFullFilePath, AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME);
                            }
                        }

                        // The generated column list refers to the source field as filePath, but
                        // the image record field is imageFullFilePath, so the name is swapped.
                        // Replace acts on the whole string, so it also changes any other column
                        // name that contains "filePath".
                        dataRecordConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap).Replace("filePath", "imageFullFilePath"));
                        successfulResult = true;
                    }
                    else
                    {
                        result.resultStatus = resultRecords.resultStatus;
                        result.message = resultRecords.message;
                    }
                }
                catch (Exception exceptionDataParse)
                {
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 4, exceptionDataParse.Message);
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 6, "");
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (successfulResult)
            {
                removeDataExportsResponseDataDirectoryIncompleteFiles(true, new List<AdaptorDataMapping> { dataExport });
                result.dataRecords = dataRecordList.ToArray();
                result.configs = dataRecordConfigs;

                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 1, "");
            }

            return result;
        }

        /// <summary>
        /// Builds the category tree image document with the same steps as getCategoryImages.
        /// Records are read through addImageRecordToList, whose "exportcategorytreeimage" case
        /// fills keyCategoryTreeID. Paths are resolved against categoryTreeImageDirectory.
        /// </summary>
        public static ESDocumentImage getCategoryTreeImages(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string categoryTreeImageDirectory, string dataSourceSessionID)
        {
            ESDocumentImage result = new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 5, "", AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME), null, null);

            List<ESDRecordImage> dataRecordList = new List<ESDRecordImage>();
            Dictionary<string, string> dataRecordConfigs = new Dictionary<string, string>();
            bool successfulResult = false;

            if (dataExport != null && dataExport.builtDataQuery.Length > 0)
            {
                try
                {
                    JObject dataRecordMatchDataParams = new JObject();

                    ESDocument resultRecords = requestRecordData<ESDRecordImage>(AdaptorDataSourceTypeWSJSONDataExporter.addImageRecordToList, dataRecordList, null, adaptor, dataExport, "Category Tree Image", dataRecordMatchDataParams, dataSourceSessionID);
                    if (resultRecords.resultStatus == 1)
                    {
                        foreach (ESDRecordImage dataRecord in dataRecordList.ToList())
                        {
                            // Paths are resolved here before the extension and file name are
                            // derived. Those derived values therefore come from the joined path,
                            // although for a relative path the prefix does not change them.
                            if (categoryTreeImageDirectory != null && !dataRecord.imageFullFilePath.StartsWith("/") && !dataRecord.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) && !dataRecord.imageFullFilePath.ToLower().StartsWith("https://".ToLower()) && !(dataRecord.imageFullFilePath.Length > 2 && (dataRecord.imageFullFilePath.Substring(1, 1) == ":")))
                            {
                                dataRecord.imageFullFilePath = categoryTreeImageDirectory + dataRecord.imageFullFilePath;
                            }

                            if (string.IsNullOrWhiteSpace(dataRecord.imageFileExtension))
                            {
                                dataRecord.imageFileExtension = Path.GetExtension(dataRecord.imageFullFilePath).Replace(".", "");
                            }

                            if (string.IsNullOrWhiteSpace(dataRecord.imageFileName))
                            {
                                dataRecord.imageFileName = Path.GetFileNameWithoutExtension(dataRecord.imageFullFilePath);
                            }

                            //clear the item from the record list so it's not downloaded later as the file wasn't able to be processed within the connector (simiar to other import file checks)
                            //but only if the path isn't a URL - a remote url might not be available when this check is made (preventing genuinely available files from being in the document)
                            if ((dataRecord.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) == false && dataRecord.imageFullFilePath.ToLower().StartsWith("https://".ToLower()) == false) && !File.Exists(dataRecord.imageFullFilePath))
                            {
                                // Records removed here are not in dataRecords. They are reported
                                // only through the message code 7 call below, which names the key
                                // image ID and the resolved path.
                                dataRecordList.Remove(dataRecord);
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 7, "Key Image ID: " + dataRecord.keyImageID + " File Path: " + dataRecord.imageFullFilePath, AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME);
                            }
                        }

                        // The column rename matches getCategoryImages, so both image documents
                        // describe the path column as imageFullFilePath.
                        dataRecordConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap).Replace("filePath", "imageFullFilePath"));
                        successfulResult = true;
                    }
                    else
                    {
                        result.resultStatus = resultRecords.resultStatus;
                        result.message = resultRecords.message;
                    }
                }
                catch (Exception exceptionDataParse)
                {
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 4, exceptionDataParse.Message);
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 6, "");
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // As in the other get methods, only a successful fetch cleans up incomplete response
            // files and fills in records and configs. Every other outcome returns the error status
            // set earlier.
            if (successfulResult)
            {
                removeDataExportsResponseDataDirectoryIncompleteFiles(true, new List<AdaptorDataMapping> { dataExport });
                result.dataRecords = dataRecordList.ToArray();
                result.configs = dataRecordConfigs;

                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 1, "");
            }

            return result;
        }
    }
}
