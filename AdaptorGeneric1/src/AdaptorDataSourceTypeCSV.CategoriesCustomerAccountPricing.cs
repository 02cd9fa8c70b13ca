/*
 * Reads CSV exports from configured folders and turns them into a category document and a
 * customer-account pricing document. getCategories runs three stages that must happen in order.
 * First it collects category-tree rows, then it gathers category-to-product links into a lookup
 * keyed by upper-cased category ID, and last it reads category rows and gives each one its linked
 * product IDs. getProductCustomerAccountPricing first maps each price group to its account IDs,
 * then reads price rows. In both methods a failure records a message and status on the result and
 * skips the later stages, and records are attached only when the final stage finishes.
 */
using System;
using System.Data;
using System.Collections.Generic;
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using System.IO;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeCSV
    {
        /// <summary>
        /// Builds the category document from up to three CSV mappings. The tree mapping and the
        /// category-product mapping are optional, and each is used only when its data source has
        /// the CSV type id. categoryExport is always read, and its data source is cast straight to
        /// AdaptorDataSourceCSV. The returned document carries records only on success; otherwise
        /// it holds the message and status set by the step that failed.
        /// </summary>
        public static ESDocumentCategory getCategories(AdaptorGeneric1 adaptor, AdaptorDataMapping categoryExport, AdaptorDataMapping categoryProductExport, AdaptorDataMapping categoryTreeExport)
        {
            // The result starts as an unknown error with a code-5 message. Any path that never
            // reaches a success or an explicit failure returns this state, for example when the
            // final stage's file pattern matches no files at all.
            ESDocumentCategory documentResult = new ESDocumentCategory(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 5, String.Empty, DATA_SOURCE_INTERNAL_NAME));

            // Category records from the final stage. They are copied onto the result only if that
            // stage ends with continueProcessing true.
            List<ESDRecordCategory> records = new List<ESDRecordCategory>();

            // Tree records from the first stage. A row contributes one only when its
            // keyCategoryTreeID has data.
            List<ESDRecordCategoryTree> recordsCategoryTree = new List<ESDRecordCategoryTree>();

            ESDRecordCategory record = null;

            ESDRecordCategoryTree recordTree = null;

            // Set true only inside the final stage, after all rows of a file have been read, and
            // set false again by any later failure. This flag alone decides whether records,
            // configs and the success status are attached.
            bool continueProcessing = false;

            // Generic format fields
            Dictionary<string, string> configs = new Dictionary<string, string>();

            // Maps column names to indexes for the file being parsed. All three stages reuse this
            // one variable and reassign it from each file's header before reading rows, so every
            // lookup refers to the current file's columns.
            Dictionary<string, int> dataFieldsCategoryTree = new Dictionary<string, int>();

            // Links each category ID to its product IDs. The second stage fills it and the third
            // reads it. Keys are upper-cased on both write and read, so 'cat1' and 'CAT1' share
            // one entry. Product IDs are kept as read, and duplicates are kept too.
            Dictionary<string, List<string>> productCategoryIDs = new Dictionary<string, List<string>>();

            // Reassigned at the start of each stage to the CSV settings, folder and delimiters, of
            // that stage's mapping.
            AdaptorDataSourceCSV adaptorDataSourceCSV;

            // Leave this variable as TRUE
            bool continueExecution = true;

            // Category Tree Export
            try
            {
                // The tree stage runs only for a non-null mapping whose data source has the CSV
                // type id. Otherwise the stage is skipped silently and continueExecution stays
                // true, so the later stages still run.
                if (categoryTreeExport != null && categoryTreeExport.adaptorDataSource != null && categoryTreeExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                {
                    // The type check above makes this cast match the data source's declared type.
                    adaptorDataSourceCSV = (AdaptorDataSourceCSV)categoryTreeExport.adaptorDataSource;

                    // A missing folder fails the whole method with an incorrect-configuration
                    // status. An existing folder with no matching files just adds nothing and lets
                    // processing continue.
                    if (Directory.Exists(adaptorDataSourceCSV.folderLocation))
                    {
                        // sourceFileLocation is passed as the GetFiles search pattern, so a value
                        // such as '*.csv' reads every matching file in the folder. Each file is
                        // parsed in turn into the same shared lists.
                        string[] files = Directory.GetFiles(adaptorDataSourceCSV.folderLocation, categoryTreeExport.sourceFileLocation);

                        foreach (string file in files)
                        {
                            // These out values are declared per file, so each parse starts with
                            // fresh header, row and error results.
                            string[] columns;
                            DataTable data;
                            string error;

                            // Each delimiter, enclosing and escaping setting goes through
                            // replaceControlChars before parsing. On success the header names come
                            // back in columns and the rows in data. On failure the else branch
                            // stops all remaining files and stages.
                            if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(adaptorDataSourceCSV.dataRowDelimiter), replaceControlChars(adaptorDataSourceCSV.dataFieldDelimiter), replaceControlChars(adaptorDataSourceCSV.dataFieldEnclosingCharacter), replaceControlChars(adaptorDataSourceCSV.dataFieldEscapingCharacter), true, new string[0], out columns, out data, out error))
                            {
                                // Parse 'dataFields'
                                dataFieldsCategoryTree = getDataColumns(columns);

                                // Any exception while reading this file's rows ends the method's
                                // processing with a code-4 message that carries the exception
                                // text. This includes an exception thrown by a column lookup or a
                                // record assignment.
                                try
                                {
                                    // Process Data Rows
                                    foreach (DataRow dataRow in data.Rows)
                                    {
                                        // Required fields
                                        if (doesDataRowContainsFieldData("keyCategoryTreeID", categoryTreeExport, dataFieldsCategoryTree, dataRow))
                                        {

                                            // A tree record is created only after the required key
                                            // is known to have data, so rows without it are
                                            // dropped rather than added half-filled.
                                            recordTree = new ESDRecordCategoryTree();

                                            // The mapped source column name is trimmed and
                                            // upper-cased before it indexes the column map, so
                                            // header matching depends on that map holding keys in
                                            // the same form. Every field below uses the same
                                            // lookup pattern.
                                            recordTree.keyCategoryTreeID = dataRow[dataFieldsCategoryTree[categoryTreeExport.getDataMappingSourceField("keyCategoryTreeID").Trim().ToUpper()]].ToString();

                                            // Optional fields

                                            // Category Code
                                            if (doesDataRowContainsFieldData("categoryTreeCode", categoryTreeExport, dataFieldsCategoryTree, dataRow))
                                            {
                                                // Optional fields are copied only when the row has
                                                // data for them; otherwise they keep the record's
                                                // default value.
                                                recordTree.categoryTreeCode = dataRow[dataFieldsCategoryTree[categoryTreeExport.getDataMappingSourceField("categoryTreeCode").Trim().ToUpper()]].ToString();
                                            }

                                            // Name
                                            if (doesDataRowContainsFieldData("name", categoryTreeExport, dataFieldsCategoryTree, dataRow))
                                            {
                                                recordTree.name = dataRow[dataFieldsCategoryTree[categoryTreeExport.getDataMappingSourceField("name").Trim().ToUpper()]].ToString();
                                            }

                                            // Description
                                            if (doesDataRowContainsFieldData("description", categoryTreeExport, dataFieldsCategoryTree, dataRow))
                                            {
                                                recordTree.description = dataRow[dataFieldsCategoryTree[categoryTreeExport.getDataMappingSourceField("description").Trim().ToUpper()]].ToString();
                                            }

                                            // Ordering
                                            if (doesDataRowContainsFieldData("ordering", categoryTreeExport, dataFieldsCategoryTree, dataRow))
                                            {
                                                try
                                                {
                                                    // Convert.ToInt32 parses the text, so '12' gives 12.
                                                    // Text such as '3.5' or 'abc', or a value beyond the
                                                    // Int32 range, throws and falls back to 0 instead of
                                                    // failing the row or the file.
                                                    recordTree.ordering = Convert.ToInt32(dataRow[dataFieldsCategoryTree[categoryTreeExport.getDataMappingSourceField("ordering").Trim().ToUpper()]].ToString());
                                                }
                                                catch (Exception e)
                                                {
                                                    recordTree.ordering = 0;
                                                }
                                            }

                                            // Rows from every matched file build up in the same
                                            // list, and nothing removes duplicate tree IDs.
                                            recordsCategoryTree.Add(recordTree);
                                        }

                                    }

                                    // The column list is built from the mapping's exportFieldMap,
                                    // not from the file's header. It is the same for every file,
                                    // so overwriting it on each pass leaves the same value.
                                    configs["dataFieldsCategoryTree"] = generateColumnList(categoryTreeExport.exportFieldMap);
                                }
                                catch (Exception e)
                                {
                                    documentResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);

                                    documentResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                    // Clearing continueExecution skips the product-link and
                                    // category stages, and break leaves the file loop so later
                                    // files are not read. Tree records already collected are
                                    // discarded, because continueProcessing never becomes true.
                                    continueExecution = false;

                                    break;
                                }
                            }
                            else
                            {
                                // A parse failure reports the file path and is treated like a row
                                // failure: later files and stages are skipped.
                                documentResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 4, String.Concat("Could not parse the CSV file that was located at: ", file, " aborted processing any more files."), DATA_SOURCE_INTERNAL_NAME);

                                documentResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                continueExecution = false;

                                break;
                            }
                        }
                    }
                    else
                    {
                        // A missing folder reports code 2 with an incorrect-configuration status.
                        // The message text contains the mapping's sourceFileLocation value.
                        documentResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 2, String.Concat("The CSV folder directory could not be found, directory: ", categoryTreeExport.sourceFileLocation), DATA_SOURCE_INTERNAL_NAME);

                        documentResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                        continueExecution = false;
                    }
                }

                // Continue Execution - Category Export
                if (continueExecution && categoryProductExport != null && categoryProductExport.adaptorDataSource != null && categoryProductExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                {
                    // The link stage runs under the same null and type conditions as the tree
                    // stage, and only if the tree stage did not fail.
                    adaptorDataSourceCSV = (AdaptorDataSourceCSV)categoryProductExport.adaptorDataSource;

                    if (Directory.Exists(adaptorDataSourceCSV.folderLocation))
                    {
                        // Every file matching the pattern feeds the same productCategoryIDs map,
                        // so links from several files merge under their category keys.
                        string[] files = Directory.GetFiles(adaptorDataSourceCSV.folderLocation, categoryProductExport.sourceFileLocation);

                        foreach (string file in files)
                        {
                            string[] columns;
                            DataTable data;
                            string error;

                            // Parsing uses the same settings pipeline as the tree stage, applied
                            // to this mapping's own CSV data source.
                            if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(adaptorDataSourceCSV.dataRowDelimiter), replaceControlChars(adaptorDataSourceCSV.dataFieldDelimiter), replaceControlChars(adaptorDataSourceCSV.dataFieldEnclosingCharacter), replaceControlChars(adaptorDataSourceCSV.dataFieldEscapingCharacter), true, new string[0], out columns, out data, out error))
                            {
                                // Parse 'dataFields'
                                dataFieldsCategoryTree = getDataColumns(columns);

                                try
                                {
                                    // Process Data Rows
                                    foreach (DataRow dataRow in data.Rows)
                                    {
                                        // Required fields
                                        if (doesDataRowContainsFieldData("keyCategoryID", categoryProductExport, dataFieldsCategoryTree, dataRow) && doesDataRowContainsFieldData("keyProductID", categoryProductExport, dataFieldsCategoryTree, dataRow))
                                        {
                                            // Both IDs must have data for the row to count. The
                                            // row then only feeds the link map and produces no
                                            // record of its own.
                                            string keyCategoryID = dataRow[dataFieldsCategoryTree[categoryProductExport.getDataMappingSourceField("keyCategoryID").Trim().ToUpper()]].ToString();

                                            string keyProductID = dataRow[dataFieldsCategoryTree[categoryProductExport.getDataMappingSourceField("keyProductID").Trim().ToUpper()]].ToString();

                                            // Whitespace-only IDs are also rejected here, so a row
                                            // such as ('  ', 'P1') adds no link.
                                            if (!string.IsNullOrWhiteSpace(keyCategoryID) && !string.IsNullOrWhiteSpace(keyProductID))
                                            {
                                                List<string> linkedProductIDs;

                                                // Example: rows ('cat1','P1') and ('CAT1','P2')
                                                // produce one entry, 'CAT1' -> ['P1','P2']. A later
                                                // category row with keyCategoryID 'Cat1' receives
                                                // both product IDs.
                                                if (productCategoryIDs.TryGetValue(keyCategoryID.ToUpper(), out linkedProductIDs))
                                                {
                                                    linkedProductIDs.Add(keyProductID);
                                                }
                                                else
                                                {
                                                    productCategoryIDs.Add(keyCategoryID.ToUpper(), new List<string>() { keyProductID });
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    // A failure while reading links blocks the category stage, so
                                    // no category record is returned without its links.
                                    documentResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);

                                    documentResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                    continueExecution = false;

                                    break;
                                }
                            }
                            else
                            {
                                // A file that cannot be parsed here also stops the category stage
                                // and any remaining link files.
                                documentResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 4, String.Concat("Could not parse the CSV file that was located at: ", file, " aborted processing any more files."), DATA_SOURCE_INTERNAL_NAME);

                                documentResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                continueExecution = false;

                                break;
                            }
                        }
                    }
                    else
                    {
                        documentResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 2, String.Concat("The CSV folder directory could not be found, directory: ", categoryProductExport.sourceFileLocation), DATA_SOURCE_INTERNAL_NAME);

                        documentResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                        continueExecution = false;
                    }
                }

                // Continue Execution - Category Export
                if (continueExecution)
                {
                    // The category stage runs whenever the earlier stages did not fail. Unlike
                    // them, it has no null or data-source-type check. If the cast to
                    // AdaptorDataSourceCSV throws, the outer handler catches it.
                    AdaptorDataMapping adaptorDataMapping = categoryExport;
                    adaptorDataSourceCSV = (AdaptorDataSourceCSV)adaptorDataMapping.adaptorDataSource;

                    if (Directory.Exists(adaptorDataSourceCSV.folderLocation))
                    {
                        // Every matched file is read into the same records list, in the order
                        // GetFiles returns them.
                        string[] files = Directory.GetFiles(adaptorDataSourceCSV.folderLocation, adaptorDataMapping.sourceFileLocation);

                        foreach (string file in files)
                        {
                            string[] columns;
                            DataTable data;
                            string error;

                            // Each file's header is parsed again, because category files may order
                            // their columns differently.
                            if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(adaptorDataSourceCSV.dataRowDelimiter), replaceControlChars(adaptorDataSourceCSV.dataFieldDelimiter), replaceControlChars(adaptorDataSourceCSV.dataFieldEnclosingCharacter), replaceControlChars(adaptorDataSourceCSV.dataFieldEscapingCharacter), true, new string[0], out columns, out data, out error))
                            {
                                // Parse 'dataFields'
                                dataFieldsCategoryTree = getDataColumns(columns);

                                try
                                {
                                    // Process Data Rows
                                    foreach (DataRow dataRow in data.Rows)
                                    {

                                        // A record is created and added for every row, even when
                                        // keyCategoryID has no data. In that case keyCategoryID
                                        // keeps the record's default value, and the product-link
                                        // lookup below runs only when that value is not null.
                                        record = new ESDRecordCategory();

                                        // Required fields
                                        if (doesDataRowContainsFieldData("keyCategoryID", adaptorDataMapping, dataFieldsCategoryTree, dataRow))
                                        {
                                            record.keyCategoryID = dataRow[dataFieldsCategoryTree[adaptorDataMapping.getDataMappingSourceField("keyCategoryID").Trim().ToUpper()]].ToString();
                                        }

                                        // Optional fields

                                        // keyCategoryTreeID
                                        if (doesDataRowContainsFieldData("keyCategoryTreeID", adaptorDataMapping, dataFieldsCategoryTree, dataRow))
                                        {
                                            // keyCategoryTreeID is copied as text. No check is
                                            // made that it matches a tree record read in the first
                                            // stage.
                                            record.keyCategoryTreeID = dataRow[dataFieldsCategoryTree[adaptorDataMapping.getDataMappingSourceField("keyCategoryTreeID").Trim().ToUpper()]].ToString();
                                        }

                                        // Category Code
                                        if (doesDataRowContainsFieldData("categoryCode", adaptorDataMapping, dataFieldsCategoryTree, dataRow))
                                        {
                                            record.categoryCode = dataRow[dataFieldsCategoryTree[adaptorDataMapping.getDataMappingSourceField("categoryCode").Trim().ToUpper()]].ToString();
                                        }

                                        // Name
                                        if (doesDataRowContainsFieldData("name", adaptorDataMapping, dataFieldsCategoryTree, dataRow))
                                        {
                                            record.name = dataRow[dataFieldsCategoryTree[adaptorDataMapping.getDataMappingSourceField("name").Trim().ToUpper()]].ToString();
                                        }

                                        // Description 1
                                        if (doesDataRowContainsFieldData("description1", adaptorDataMapping, dataFieldsCategoryTree, dataRow))
                                        {
                                            // The four description fields are filled
                                            // independently, so any of them may be missing while
                                            // the others are set.
                                            record.description1 = dataRow[dataFieldsCategoryTree[adaptorDataMapping.getDataMappingSourceField("description1").Trim().ToUpper()]].ToString();
                                        }

                                        // Description 2
                                        if (doesDataRowContainsFieldData("description2", adaptorDataMapping, dataFieldsCategoryTree, dataRow))
                                        {
                                            record.description2 = dataRow[dataFieldsCategoryTree[adaptorDataMapping.getDataMappingSourceField("description2").Trim().ToUpper()]].ToString();
                                        }

                                        // Description 3
                                        if (doesDataRowContainsFieldData("description3", adaptorDataMapping, dataFieldsCategoryTree, dataRow))
                                        {
                                            record.description3 = dataRow[dataFieldsCategoryTree[adaptorDataMapping.getDataMappingSourceField("description3").Trim().ToUpper()]].ToString();
                                        }

                                        // Description 4
                                        if (doesDataRowContainsFieldData("description4", adaptorDataMapping, dataFieldsCategoryTree, dataRow))
                                        {
                                            record.description4 = dataRow[dataFieldsCategoryTree[adaptorDataMapping.getDataMappingSourceField("description4").Trim().ToUpper()]].ToString();
                                        }

                                        // Meta Description
                                        if (doesDataRowContainsFieldData("metaDescription", adaptorDataMapping, dataFieldsCategoryTree, dataRow))
                                        {
                                            record.metaDescription = dataRow[dataFieldsCategoryTree[adaptorDataMapping.getDataMappingSourceField("metaDescription").Trim().ToUpper()]].ToString();
                                        }

                                        // Meta Keywords
                                        if (doesDataRowContainsFieldData("metaKeywords", adaptorDataMapping, dataFieldsCategoryTree, dataRow))
                                        {
                                            record.metaKeywords = dataRow[dataFieldsCategoryTree[adaptorDataMapping.getDataMappingSourceField("metaKeywords").Trim().ToUpper()]].ToString();
                                        }

                                        // Ordering
                                        if (doesDataRowContainsFieldData("ordering", adaptorDataMapping, dataFieldsCategoryTree, dataRow))
                                        {
                                            try
                                            {
                                                // Same fallback as tree ordering: text that cannot
                                                // be parsed, or that is out of range, becomes 0 and
                                                // the row is still added.
                                                record.ordering = Convert.ToInt32(dataRow[dataFieldsCategoryTree[adaptorDataMapping.getDataMappingSourceField("ordering").Trim().ToUpper()]].ToString());
                                            }
                                            catch (Exception e)
                                            {
                                                record.ordering = 0;
                                            }
                                        }

                                        // Category Parent ID
                                        if (doesDataRowContainsFieldData("keyCategoryParentID", adaptorDataMapping, dataFieldsCategoryTree, dataRow))
                                        {
                                            // keyCategoryParentID is copied as text and is not
                                            // matched against other category rows here.
                                            record.keyCategoryParentID = dataRow[dataFieldsCategoryTree[adaptorDataMapping.getDataMappingSourceField("keyCategoryParentID").Trim().ToUpper()]].ToString();
                                        } 

                                        // Meta Title
                                        if (doesDataRowContainsFieldData("metaTitle", adaptorDataMapping, dataFieldsCategoryTree, dataRow))
                                        {
                                            record.metaTitle = dataRow[dataFieldsCategoryTree[adaptorDataMapping.getDataMappingSourceField("metaTitle").Trim().ToUpper()]].ToString();
                                        }

                                        List<string> linkedProductIDs;

                                        // The null check guards the ToUpper call. The lookup is
                                        // upper-cased to match how the second stage stored its
                                        // keys. A category with no links keeps keyProductIDs at
                                        // its default rather than getting an empty array.
                                        if (record.keyCategoryID != null && productCategoryIDs.TryGetValue(record.keyCategoryID.ToUpper(), out linkedProductIDs))
                                        {
                                            // ToArray copies the list. If two category rows share
                                            // an ID, each gets its own array with the same product
                                            // IDs.
                                            record.keyProductIDs = linkedProductIDs.ToArray();
                                        }
                                        
                                        records.Add(record);
                                    }

                                    // configs["dataFields"] is built from the mapping, not the
                                    // file, so repeated files leave the same value.
                                    configs["dataFields"] = generateColumnList(adaptorDataMapping.exportFieldMap);

                                    // Success is marked per file. If a later file fails to parse
                                    // or throws, continueProcessing is set back to false, and all
                                    // records, including those from earlier files, are left off
                                    // the result.
                                    continueProcessing = true;

                                    // Update ESS Message Queue
                                    documentResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 1, adaptorDataMapping.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                                }
                                catch (Exception e)
                                {
                                    documentResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);

                                    documentResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                    // Only the final stage clears continueProcessing instead of
                                    // continueExecution, because no stage follows it.
                                    continueProcessing = false;

                                    break;
                                }
                            }
                            else
                            {
                                // A parse failure in the final stage overrides any success message
                                // set by an earlier file.
                                documentResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 4, String.Concat("Could not parse the CSV file that was located at: ", file, " aborted processing any more files."), DATA_SOURCE_INTERNAL_NAME);

                                documentResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                continueProcessing = false;

                                break;
                            }
                        }
                    }
                    else
                    {
                        documentResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 2, String.Concat("The CSV folder directory could not be found, directory: ", adaptorDataMapping.sourceFileLocation), DATA_SOURCE_INTERNAL_NAME);

                        documentResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                        // A missing folder here leaves the records empty and returns the
                        // configuration error status.
                        continueProcessing = false;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions outside the per-file row loops end here, for example a failed cast of
                // a data source to AdaptorDataSourceCSV or an I/O error from Directory.GetFiles.
                // All are reported with code 2 and an incorrect-configuration status.
                documentResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 2, e.Message, DATA_SOURCE_INTERNAL_NAME);

                documentResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                continueProcessing = false;
            }

            // Did we finish processing without an error?
            if (continueProcessing)
            {
                // Tree records are attached even when the first stage was skipped; in that case
                // the array is empty.
                documentResult.categoryTreeRecords = recordsCategoryTree.ToArray();

                documentResult.dataRecords = records.ToArray();

                // configs may hold 'dataFieldsCategoryTree' from the first stage and 'dataFields'
                // from the last, and only 'dataFields' is set when the tree stage was skipped.
                documentResult.configs = configs;

                documentResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // On failure the caller gets the document with no records, plus the status and message
            // from the failing step.
            return documentResult;
        }

        /// <summary>
        /// Builds the price document from a customer-account price mapping and an optional
        /// price-group mapping. The group mapping is read first, to map each price group ID to its
        /// account IDs. Price rows are then read from the main mapping. Neither mapping's data
        /// source is type-checked before it is cast to AdaptorDataSourceCSV.
        /// </summary>
        public static ESDocumentPrice getProductCustomerAccountPricing(AdaptorGeneric1 adaptor, AdaptorDataMapping productCustomerAccountDataExport, AdaptorDataMapping pricingGroupsDataExport)
        {
            // The result starts as an unknown error. It stays that way if no price file is found,
            // because success is set only inside the price file loop.
            ESDocumentPrice documentResult = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 5, String.Empty, DATA_SOURCE_INTERNAL_NAME));

            List<ESDRecordPrice> records = new List<ESDRecordPrice>();

            // Replaced by a fresh record on every price row, so no values carry over between rows.
            ESDRecordPrice record = null;

            // Becomes true only after a price file's rows have all been read, and gates records,
            // configs, priceGroups and the success status.
            bool continueProcessing = false;

            // Generic format fields
            Dictionary<string, string> configs = new Dictionary<string, string>();

            // Reused for both the group files' headers and the price files' headers, and
            // reassigned from each file before its rows are read.
            Dictionary<string, int> dataFields = new Dictionary<string, int>();

            // Maps price group ID to account IDs while rows are read. Keys are used exactly as
            // read, so 'pg1' and 'PG1' form separate groups, and repeated accounts are kept.
            Dictionary<string, List<string>> accountPricingGroupIDs = new Dictionary<string, List<string>>();

            // The array form of accountPricingGroupIDs, built after all group files are read. On
            // success it is attached to the result as priceGroups.
            Dictionary<string, string[]> priceGroups = new Dictionary<string, string[]>();

            AdaptorDataMapping adaptorDataMapping = productCustomerAccountDataExport;

            AdaptorDataSourceCSV adaptorDataSourceCSV;

            // Leave this variable as TRUE
            bool continueExecution = true;

            // Product Account Pricing
            try
            {
                // Price groups are optional. With no group mapping this stage is skipped, and
                // priceGroups stays empty but is still attached on success.
                if (pricingGroupsDataExport != null)
                {

                    adaptorDataSourceCSV = (AdaptorDataSourceCSV)pricingGroupsDataExport.adaptorDataSource;

                    if (Directory.Exists(adaptorDataSourceCSV.folderLocation))
                    {
                        // As in the category method, sourceFileLocation serves as the file search
                        // pattern, and all matched files merge into one group map.
                        string[] files = Directory.GetFiles(adaptorDataSourceCSV.folderLocation, pricingGroupsDataExport.sourceFileLocation);

                        foreach (string file in files)
                        {
                            string[] columns;
                            DataTable data;
                            string error;

                            if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(adaptorDataSourceCSV.dataRowDelimiter), replaceControlChars(adaptorDataSourceCSV.dataFieldDelimiter), replaceControlChars(adaptorDataSourceCSV.dataFieldEnclosingCharacter), replaceControlChars(adaptorDataSourceCSV.dataFieldEscapingCharacter), true, new string[0], out columns, out data, out error))
                            {
                                dataFields = getDataColumns(columns);

                                try
                                {
                                    foreach (DataRow dataRow in data.Rows)
                                    {

                                        // A row contributes only when both the group ID and the
                                        // account ID have data, and the check below also rejects
                                        // whitespace-only values.
                                        if (doesDataRowContainsFieldData("keyPriceGroupID", pricingGroupsDataExport, dataFields, dataRow) && doesDataRowContainsFieldData("keyAccountID", pricingGroupsDataExport, dataFields, dataRow))
                                        {
                                            string keyPriceGroupID = dataRow[dataFields[pricingGroupsDataExport.getDataMappingSourceField("keyPriceGroupID").Trim().ToUpper()]].ToString();

                                            string keyAccountID = dataRow[dataFields[pricingGroupsDataExport.getDataMappingSourceField("keyAccountID").Trim().ToUpper()]].ToString();

                                            if (!String.IsNullOrWhiteSpace(keyPriceGroupID) && !String.IsNullOrWhiteSpace(keyAccountID))
                                            {
                                                List<string> accountIDs;

                                                // Example: rows (PG1, A1), (PG1, A2) and (PG2, A1)
                                                // give PG1 -> [A1, A2] and PG2 -> [A1].
                                                if (accountPricingGroupIDs.TryGetValue(keyPriceGroupID, out accountIDs))
                                                {
                                                    accountIDs.Add(keyAccountID);
                                                }
                                                else
                                                {
                                                    accountPricingGroupIDs.Add(keyPriceGroupID, new List<string> { keyAccountID });
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    // A failure while reading groups stops the price stage, so
                                    // prices are never returned without their group map.
                                    documentResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);

                                    documentResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                    continueExecution = false;

                                    break;
                                }
                            }
                            else
                            {
                                // An unparsable group file stops both the remaining group files
                                // and the price stage.
                                documentResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 4, String.Concat("Could not parse the CSV file that was located at: ", file, " aborted processing any more files."), DATA_SOURCE_INTERNAL_NAME);

                                documentResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                continueExecution = false;

                                break;
                            }
                        }

                        // The array map is built only when every group file was read, so a failure
                        // leaves priceGroups empty. Its keys come from accountPricingGroupIDs and
                        // are therefore unique, so Add cannot meet a duplicate.
                        if (continueExecution)
                        {
                            foreach (KeyValuePair<string, List<string>> accountPricingTree in accountPricingGroupIDs)
                            {
                                priceGroups.Add(accountPricingTree.Key, accountPricingTree.Value.ToArray());
                            }
                        }
                    }
                    else
                    {
                        // A missing group folder is treated as a configuration error and blocks
                        // the price stage.
                        documentResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 2, String.Concat("The CSV folder directory could not be found, directory: ", pricingGroupsDataExport.sourceFileLocation), DATA_SOURCE_INTERNAL_NAME);

                        documentResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                        continueExecution = false;
                    }
                }

                // Continue Execution - Product Account Pricing
                if (continueExecution)
                {

                    // This stage runs when the group stage succeeded or was skipped.
                    adaptorDataSourceCSV = (AdaptorDataSourceCSV)adaptorDataMapping.adaptorDataSource;

                    if (Directory.Exists(adaptorDataSourceCSV.folderLocation))
                    {
                        // All matching price files are read into one records list, in the order
                        // GetFiles returns them.
                        string[] files = Directory.GetFiles(adaptorDataSourceCSV.folderLocation, adaptorDataMapping.sourceFileLocation);

                        foreach (string file in files)
                        {
                            string[] columns;
                            DataTable data;
                            string error;

                            // Each price file's header is parsed separately, so column order may
                            // differ between files.
                            if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(adaptorDataSourceCSV.dataRowDelimiter), replaceControlChars(adaptorDataSourceCSV.dataFieldDelimiter), replaceControlChars(adaptorDataSourceCSV.dataFieldEnclosingCharacter), replaceControlChars(adaptorDataSourceCSV.dataFieldEscapingCharacter), true, new string[0], out columns, out data, out error))
                            {
                                dataFields = getDataColumns(columns);

                                try
                                {
                                    foreach (DataRow dataRow in data.Rows)
                                    {

                                        // One price record is created per row, and every row is
                                        // added. No field gates the add, so a row missing
                                        // keyAccountID or keyProductID still yields a record with
                                        // those fields at their defaults.
                                        record = new ESDRecordPrice();

                                        // Required fields
                                        if (doesDataRowContainsFieldData("keyAccountID", adaptorDataMapping, dataFields, dataRow))
                                        {
                                            record.keyAccountID = dataRow[dataFields[adaptorDataMapping.getDataMappingSourceField("keyAccountID").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("keyPriceGroupID", adaptorDataMapping, dataFields, dataRow))
                                        {
                                            record.keyPriceGroupID = dataRow[dataFields[adaptorDataMapping.getDataMappingSourceField("keyPriceGroupID").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("price", adaptorDataMapping, dataFields, dataRow))
                                        {
                                            try
                                            {
                                                // Convert.ToDecimal parses with the current culture,
                                                // so '12.50' gives 12.50 where '.' is the decimal
                                                // separator. Text it cannot parse falls back to 0.00
                                                // instead of dropping the row.
                                                record.price = Convert.ToDecimal(dataRow[dataFields[adaptorDataMapping.getDataMappingSourceField("price").Trim().ToUpper()]].ToString());
                                            }
                                            catch (Exception e)
                                            {
                                                record.price = 0.00M;
                                            }
                                        }

                                        if (doesDataRowContainsFieldData("quantity", adaptorDataMapping, dataFields, dataRow))
                                        {
                                            try
                                            {
                                                // quantity follows the same rule as price: text that
                                                // cannot be parsed becomes 0.00.
                                                record.quantity = Convert.ToDecimal(dataRow[dataFields[adaptorDataMapping.getDataMappingSourceField("quantity").Trim().ToUpper()]].ToString());
                                            }
                                            catch (Exception e)
                                            {
                                                record.quantity = 0.00M;
                                            }
                                        }

                                        if (doesDataRowContainsFieldData("taxRate", adaptorDataMapping, dataFields, dataRow))
                                        {
                                            try
                                            {
                                                // taxRate uses the same decimal parsing and the same
                                                // 0.00 fallback.
                                                record.taxRate = Convert.ToDecimal(dataRow[dataFields[adaptorDataMapping.getDataMappingSourceField("taxRate").Trim().ToUpper()]].ToString());
                                            }
                                            catch (Exception e)
                                            {
                                                record.taxRate = 0.00M;
                                            }
                                        }

                                        if (doesDataRowContainsFieldData("keyProductID", adaptorDataMapping, dataFields, dataRow))
                                        {
                                            record.keyProductID = dataRow[dataFields[adaptorDataMapping.getDataMappingSourceField("keyProductID").Trim().ToUpper()]].ToString();
                                        }

                                        // keySellUnitID is copied as text only when its column has
                                        // data.
                                        if (doesDataRowContainsFieldData("keySellUnitID", adaptorDataMapping, dataFields, dataRow))
                                        {
                                            record.keySellUnitID = dataRow[dataFields[adaptorDataMapping.getDataMappingSourceField("keySellUnitID").Trim().ToUpper()]].ToString();
                                        }

                                        // referenceID and referenceType are copied as text without
                                        // validation.
                                        if (doesDataRowContainsFieldData("referenceID", adaptorDataMapping, dataFields, dataRow))
                                        {
                                            record.referenceID = dataRow[dataFields[adaptorDataMapping.getDataMappingSourceField("referenceID").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("referenceType", adaptorDataMapping, dataFields, dataRow))
                                        {
                                            record.referenceType = dataRow[dataFields[adaptorDataMapping.getDataMappingSourceField("referenceType").Trim().ToUpper()]].ToString();
                                        }

                                        records.Add(record);
                                    }

                                    // The column list comes from the mapping's exportFieldMap, so
                                    // it is the same for every price file.
                                    configs["dataFields"] = generateColumnList(adaptorDataMapping.exportFieldMap);

                                    // As in the category method, success is recorded per file and
                                    // undone by any later file failure.
                                    continueProcessing = true;

                                    // Update ESS Message Queue
                                    documentResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 1, adaptorDataMapping.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                                }
                                catch (Exception e)
                                {
                                    // A row-processing exception discards every price record
                                    // collected so far, because continueProcessing is cleared.
                                    documentResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);

                                    documentResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                    continueProcessing = false;

                                    break;
                                }
                            }
                            else
                            {
                                documentResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 4, String.Concat("Could not parse the CSV file that was located at: ", file, " aborted processing any more files."), DATA_SOURCE_INTERNAL_NAME);

                                documentResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                // A later unparsable file clears a success set by an earlier file,
                                // and the remaining files are skipped.
                                continueProcessing = false;

                                break;
                            }
                        }
                    }
                    else
                    {
                        documentResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 2, String.Concat("The CSV folder directory could not be found, directory: ", adaptorDataMapping.sourceFileLocation), DATA_SOURCE_INTERNAL_NAME);

                        documentResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                        // A missing price folder returns the configuration error with no records.
                        continueProcessing = false;
                    }
                }
            }
            catch (Exception e)
            {
                // Outer failures, such as a data source that is not an AdaptorDataSourceCSV, are
                // reported with code 2 and an incorrect-configuration status.
                documentResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 2, e.Message, DATA_SOURCE_INTERNAL_NAME);

                documentResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                continueProcessing = false;
            }


            // Did we finish processing without an error?
            if (continueProcessing)
            {
                // Records, configs and priceGroups are attached together, so a caller never
                // receives group data from a failed run.
                documentResult.dataRecords = records.ToArray();

                documentResult.configs = configs;

                documentResult.resultStatus = WebResultConstants.RESULT_SUCCESS;

                documentResult.priceGroups = priceGroups;
            }

            // On failure the document keeps the message and status set by the failing step and
            // carries no records.
            return documentResult;
        }
    }
}
