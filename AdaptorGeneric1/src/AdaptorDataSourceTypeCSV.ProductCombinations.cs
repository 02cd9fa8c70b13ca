/*
 * Builds a product combination document from five CSV-backed data mappings. It reads them in a
 * fixed order because each stage links its rows to records made by an earlier one: profiles, then
 * profile fields attached by profile ID, then field values attached by field ID, then product
 * parents, then combinations attached to parents by parent product ID. Dictionaries keyed by those
 * IDs carry records between stages, and rows whose key finds no earlier record are dropped without
 * error. Each stage parses the files in its folder that match the mapping's file pattern and reads
 * columns through a header lookup built per file. Failures set the document's message and status
 * and clear one of two flags; records, configs and a success status are attached only when the
 * parent stage read at least one file and neither flag was cleared.
 */
using ConnectorLibrary;
using System;
using System.Collections.Generic;
using System.IO;
using EcommerceStandardsDocuments;
using System.Data;

namespace AdaptorGeneric1
{
    /// <summary>
    /// The Csv data source reads the data mapped to an adaptor out of CSV files
    /// </summary>
    public partial class AdaptorDataSourceTypeCSV
    {

        /// <summary>
        /// Load combination profiles and product combinations that link to the includes values fields and profiles
        /// </summary>
        /// <param name="combinationProfileProductParentsExport">The data mapping for combination product parents</param>
        /// <param name="combinationProfileExport">The data mapping for combination profiles</param>
        /// <param name="combinationProfileFieldExport">The data mapping for combination profile fields</param>
        /// <param name="combinationProfileFieldValueExport">The data mapping for combination field values</param>
        /// <param name="combinationProfileProductsExport">The data mapping for combination profile products</param>
        public static ESDocumentProductCombination getProductCombinations(AdaptorGeneric1 adaptor, AdaptorDataMapping combinationProfileProductParentsExport, AdaptorDataMapping combinationProfileExport,
            AdaptorDataMapping combinationProfileFieldExport, AdaptorDataMapping combinationProfileFieldValueExport, AdaptorDataMapping combinationProfileProductsExport)
        {
            // Starts as an unknown-error document with no records attached. Any run that never
            // passes the final check, and that no failure path overwrote, returns this status. For
            // example, when the parent folder has no matching files, no flag is cleared but
            // foundMappings stays false, so the caller gets this initial status.
            ESDocumentProductCombination combinationDocument = new ESDocumentProductCombination(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null, null);

            // Parents are kept in the order their rows were read, across all matching files, and
            // this list becomes the document's data records on success.
            List<ESDRecordProductCombinationParent> productParents = new List<ESDRecordProductCombinationParent>();
            List<ESDRecordCombinationProfile> profiles = new List<ESDRecordCombinationProfile>();
            // A profile is kept both in the list, which is returned, and here by profile ID, which
            // the field stage uses to find the profile a field row belongs to.
            Dictionary<string, ESDRecordCombinationProfile> profilesLookup = new Dictionary<string, ESDRecordCombinationProfile>();
            // Keyed by field ID alone, not by profile and field together, so if two profiles share
            // a field ID the later field row wins and the value stage attaches values only to that
            // field.
            Dictionary<string, ESDRecordCombinationProfileField> profileFieldLookup = new Dictionary<string, ESDRecordCombinationProfileField>();
            // Keyed by parent product ID; a repeated product row adds a second parent to the list,
            // but the lookup points at the later one, so combinations attach only to that one.
            Dictionary<string, ESDRecordProductCombinationParent> productLookup = new Dictionary<string, ESDRecordProductCombinationParent>();
            // Shared by all rows of the last stage; each row sets it, either to an existing
            // combination or to a new one, before using it.
            ESDRecordProductCombination combination = null;
            ESDRecordProductCombinationParent productParent = null;
            // Only this flag, together with didExecute, leads to records and a success status being put on the document.
            bool foundMappings = false;
            // Only the dataFields key is filled, in the parent stage, and this map reaches the
            // document only on success.
            Dictionary<string, string> dataRecordConfigs = new Dictionary<string, string>();
            // Maps a header name to its column index, and every lookup into it uses the mapping's
            // source field name trimmed and upper-cased. It is replaced for each parsed file, so
            // columns are found by each file's own header rather than by a fixed position.
            Dictionary<string, int> fieldColumnsLookup = new Dictionary<string, int>();
            // Reassigned at the start of each stage to that stage's data source, which supplies
            // the folder and the delimiter, enclosing and escaping characters used for parsing.
            AdaptorDataSourceCSV CsvDataSource;

            // Cleared by any failure in the first three stages or the combinations stage, and
            // checked before the product parent stage and before success is set.
            bool didExecute = true;
            // Covers the first four stages, and an exception not handled inside them lands in the
            // catch below. The last stage sits after this block, so an exception escaping it, for
            // instance from its directory search, is not caught in this method.
            try
            {
                // Do the combination profiles
                if (combinationProfileExport != null && combinationProfileExport.adaptorDataSource != null && combinationProfileExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                {
                    // Entered only when the profile mapping and its data source are present and
                    // the source is CSV. Otherwise the stage is skipped without clearing
                    // didExecute, profilesLookup stays empty, and the field stage then drops every
                    // row.
                    CsvDataSource = ((AdaptorDataSourceCSV)combinationProfileExport.adaptorDataSource);
                    // A missing folder is a configuration failure, handled in the else branch. An
                    // existing folder with no matching files is not a failure and simply yields no
                    // profiles.
                    if (System.IO.Directory.Exists(CsvDataSource.folderLocation))
                    {
                        // Search the directory for any files that will match the export file name
                        string[] files = System.IO.Directory.GetFiles(CsvDataSource.folderLocation, combinationProfileExport.sourceFileLocation);

                        // Iterate through each file
                        foreach (string fileLocation in files)
                        {
                            // Load the data from the CSV file
                            string[] containedFields;
                            System.Data.DataTable profilesCsvData;
                            string error;
                            // On a parse failure the else branch ends this stage at that file;
                            // profiles from files read before it stay in the lists.
                            if (UtilsDataParserTextFile.tryParseTextFile(fileLocation,
                                replaceControlChars(CsvDataSource.dataRowDelimiter),
                                replaceControlChars(CsvDataSource.dataFieldDelimiter),
                                replaceControlChars(CsvDataSource.dataFieldEnclosingCharacter),
                                replaceControlChars(CsvDataSource.dataFieldEscapingCharacter), true, new string[0],
                                out containedFields, out profilesCsvData, out error))
                            {
                                fieldColumnsLookup = getDataColumns(containedFields);

                                // Go through the rows and extract from them
                                try
                                {
                                    // An exception from any row ends this loop and, through the
                                    // catch, every remaining file of this stage; rows already read
                                    // are kept.
                                    foreach (DataRow dataRow in profilesCsvData.Rows)
                                    {

                                        // Get the values
                                        if (doesDataRowContainsFieldData("keyComboProfileID", combinationProfileExport, fieldColumnsLookup, dataRow))
                                        {
                                            // The cell is found through the mapped source column
                                            // name; for example, a mapping to " profile_id " is
                                            // looked up as "PROFILE_ID" in the header lookup, and
                                            // the cell is read as text.
                                            string keyComboProfileID = dataRow[fieldColumnsLookup[combinationProfileExport.getDataMappingSourceField("keyComboProfileID").Trim().ToUpper()]].ToString();
                                            // Rows with a blank or whitespace-only ID are skipped,
                                            // so no profile is ever registered under a blank key.
                                            if (!string.IsNullOrWhiteSpace(keyComboProfileID) && !string.IsNullOrWhiteSpace(keyComboProfileID))
                                            {
                                                ESDRecordCombinationProfile profile = new ESDRecordCombinationProfile();
                                                profile.keyComboProfileID = keyComboProfileID;

                                                // Get other fields
                                                if (doesDataRowContainsFieldData("name", combinationProfileExport, fieldColumnsLookup, dataRow))
                                                {
                                                    // The name is optional; when the check fails,
                                                    // profileName is left unset and the profile is still
                                                    // added.
                                                    profile.profileName = dataRow[fieldColumnsLookup[combinationProfileExport.getDataMappingSourceField("name").Trim().ToUpper()]].ToString();
                                                }
                                                
                                                // Starting from an empty array lets the field stage
                                                // append with Array.Resize without a null check; a
                                                // profile with no field rows is returned with this
                                                // empty array.
                                                profile.combinationFields = new ESDRecordCombinationProfileField[0]; // Initialise attributes that rely on the other extraction
                                                profiles.Add(profile);
                                                // A repeated profile ID adds a second profile to the
                                                // list, but the lookup keeps the later one, so
                                                // fields from the next stage attach only to it and
                                                // the earlier copy keeps no fields.
                                                profilesLookup[keyComboProfileID] = profile;

                                            }
                                        }

                                    }
                                }
                                catch (Exception e)
                                {
                                    // Reports the row exception's text and clears didExecute,
                                    // which later skips the parent stage and blocks success.
                                    combinationDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination",
                                           4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                                    combinationDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    didExecute = false;
                                    // Leaves the file loop, so later matching files of this stage
                                    // are not read, but the field stage below still runs.
                                    break;
                                }

                            }
                            else
                            {
                                // The message names only the file path; the parser's error text is
                                // not added to it.
                                combinationDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination",
                                   4, "Could not parse the CSV file that was located at: " + fileLocation + " aborted processing any more files.",
                                   DATA_SOURCE_INTERNAL_NAME);
                                combinationDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                didExecute = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Reported as a configuration error rather than a processing error, and
                        // didExecute is cleared so the parent stage is skipped.
                        combinationDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination",
                            2, "The CSV folder directory could not be found, directory: " + combinationProfileExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        combinationDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        didExecute = false;
                    }
                }

                // Load the fields that relate back to the profiles
                if (combinationProfileFieldExport != null && combinationProfileFieldExport.adaptorDataSource != null && combinationProfileFieldExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                {
                    // Runs whether or not the profile stage succeeded, and is skipped without any
                    // effect on didExecute when its mapping or CSV source is absent.
                    CsvDataSource = ((AdaptorDataSourceCSV)combinationProfileFieldExport.adaptorDataSource);
                    if (System.IO.Directory.Exists(CsvDataSource.folderLocation))
                    {
                        // Search the directory for any files that will match the export file name
                        string[] files = System.IO.Directory.GetFiles(CsvDataSource.folderLocation, combinationProfileFieldExport.sourceFileLocation);

                        // Iterate through each file
                        foreach (string fileLocation in files)
                        {
                            // Load the data from the CSV file
                            string[] containedFields;
                            System.Data.DataTable profileFieldsCsvData;
                            string error;
                            if (UtilsDataParserTextFile.tryParseTextFile(fileLocation,
                                replaceControlChars(CsvDataSource.dataRowDelimiter),
                                replaceControlChars(CsvDataSource.dataFieldDelimiter),
                                replaceControlChars(CsvDataSource.dataFieldEnclosingCharacter),
                                replaceControlChars(CsvDataSource.dataFieldEscapingCharacter), true, new string[0],
                                out containedFields, out profileFieldsCsvData, out error))
                            {
                                // Rebuilt from this file's header, so the lookup made for a
                                // profile file is never reused for a field file.
                                fieldColumnsLookup = getDataColumns(containedFields);

                                // Go through the rows and extract from them
                                try
                                {
                                    foreach (DataRow dataRow in profileFieldsCsvData.Rows)
                                    {

                                        // Get the values
                                        if (doesDataRowContainsFieldData("keyComboProfileID", combinationProfileFieldExport, fieldColumnsLookup, dataRow)
                                            && doesDataRowContainsFieldData("keyComboProfileFieldID", combinationProfileFieldExport, fieldColumnsLookup, dataRow))
                                        {
                                            string keyComboProfileID = dataRow[fieldColumnsLookup[combinationProfileFieldExport.getDataMappingSourceField("keyComboProfileID").Trim().ToUpper()]].ToString();
                                            string keyComboProfileFieldID = dataRow[fieldColumnsLookup[combinationProfileFieldExport.getDataMappingSourceField("keyComboProfileFieldID").Trim().ToUpper()]].ToString();
                                            // Both the profile ID and the field ID must be
                                            // non-blank; a row failing either test is skipped
                                            // silently.
                                            if (!string.IsNullOrWhiteSpace(keyComboProfileID) && !string.IsNullOrWhiteSpace(keyComboProfileFieldID))
                                            {

                                                ESDRecordCombinationProfile profile;
                                                // Fields attach only to a profile loaded in the
                                                // first stage. A row naming an unknown profile ID is
                                                // dropped, and value rows for that field then find
                                                // nothing in profileFieldLookup.
                                                if (profilesLookup.TryGetValue(keyComboProfileID, out profile))
                                                {
                                                    ESDRecordCombinationProfileField profileField = new ESDRecordCombinationProfileField();
                                                    profileField.keyComboProfileFieldID = keyComboProfileFieldID;
                                                    // Empty arrays let the value stage append without a
                                                    // null check; a field with no value rows keeps both
                                                    // arrays empty.
                                                    profileField.fieldValueIDs = new string[0];
                                                    profileField.fieldValues = new string[0];

                                                    if (doesDataRowContainsFieldData("fieldName", combinationProfileFieldExport, fieldColumnsLookup, dataRow))
                                                    {
                                                        profileField.fieldName = dataRow[fieldColumnsLookup[combinationProfileFieldExport.getDataMappingSourceField("fieldName").Trim().ToUpper()]].ToString();
                                                    }
                                                    if (doesDataRowContainsFieldData("ordering", combinationProfileFieldExport, fieldColumnsLookup, dataRow))
                                                    {
                                                        try
                                                        {
                                                            // A value that is not a valid integer, such as
                                                            // "abc", or one too large for an int, makes
                                                            // Convert.ToInt32 throw, and ordering falls back to
                                                            // 0; "3" gives 3. The field is added either way.
                                                            profileField.ordering = Convert.ToInt32(dataRow[fieldColumnsLookup[combinationProfileFieldExport.getDataMappingSourceField("ordering").Trim().ToUpper()]].ToString());
                                                        }
                                                        catch (Exception) { profileField.ordering = 0; }
                                                    }

                                                    // Add the combination field to the profile and the profile field lookup
                                                    ESDRecordCombinationProfileField[] combinationFields = profile.combinationFields;
                                                    // Array.Resize copies into a new array one element
                                                    // longer, and the result is written back to the
                                                    // profile. Fields end up in file row order, not
                                                    // sorted by ordering; for example, a profile holding
                                                    // two fields gets a third at index 2.
                                                    Array.Resize(ref combinationFields, combinationFields.Length + 1);
                                                    combinationFields[combinationFields.Length - 1] = profileField;
                                                    profile.combinationFields = combinationFields;
                                                    // Registers the field for the value stage; a
                                                    // repeated field ID appends another field to the
                                                    // profile, and the lookup then points at the newest
                                                    // one.
                                                    profileFieldLookup[keyComboProfileFieldID] = profileField;

                                                }


                                            }
                                        }

                                    }
                                }
                                catch (Exception e)
                                {
                                    // Same handling as in the profile stage: message and status
                                    // set, didExecute cleared, remaining field files skipped.
                                    combinationDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination",
                                           4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                                    combinationDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    didExecute = false;
                                    break;
                                }

                            }
                            else
                            {
                                combinationDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination",
                                   4, "Could not parse the CSV file that was located at: " + fileLocation + " aborted processing any more files.",
                                   DATA_SOURCE_INTERNAL_NAME);
                                combinationDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                didExecute = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        combinationDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination",
                            2, "The CSV folder directory could not be found, directory: " + combinationProfileFieldExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        combinationDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        didExecute = false;
                    }
                }

                // Load the combination field values
                if (combinationProfileFieldValueExport != null && combinationProfileFieldValueExport.adaptorDataSource != null && combinationProfileFieldValueExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                {
                    // Values attach to fields by field ID only; as with the other stages, an
                    // absent mapping or a non-CSV source skips the stage without error.
                    CsvDataSource = ((AdaptorDataSourceCSV)combinationProfileFieldValueExport.adaptorDataSource);
                    if (System.IO.Directory.Exists(CsvDataSource.folderLocation))
                    {
                        // Search the directory for any files that will match the export file name
                        string[] files = System.IO.Directory.GetFiles(CsvDataSource.folderLocation, combinationProfileFieldValueExport.sourceFileLocation);

                        // Iterate through each file
                        foreach (string fileLocation in files)
                        {
                            // Load the data from the CSV file
                            string[] containedFields;
                            System.Data.DataTable profileFieldValuesCsvData;
                            string error;
                            if (UtilsDataParserTextFile.tryParseTextFile(fileLocation,
                                replaceControlChars(CsvDataSource.dataRowDelimiter),
                                replaceControlChars(CsvDataSource.dataFieldDelimiter),
                                replaceControlChars(CsvDataSource.dataFieldEnclosingCharacter),
                                replaceControlChars(CsvDataSource.dataFieldEscapingCharacter), true, new string[0],
                                out containedFields, out profileFieldValuesCsvData, out error))
                            {
                                fieldColumnsLookup = getDataColumns(containedFields);

                                // Go through the rows and extract from them
                                try
                                {
                                    foreach (DataRow dataRow in profileFieldValuesCsvData.Rows)
                                    {

                                        // Get the values
                                        if (doesDataRowContainsFieldData("keyFieldValueID", combinationProfileFieldValueExport, fieldColumnsLookup, dataRow)
                                            && doesDataRowContainsFieldData("keyComboProfileFieldID", combinationProfileFieldValueExport, fieldColumnsLookup, dataRow))
                                        {
                                            string keyFieldValueID = dataRow[fieldColumnsLookup[combinationProfileFieldValueExport.getDataMappingSourceField("keyFieldValueID").Trim().ToUpper()]].ToString();
                                            string keyComboProfileFieldID = dataRow[fieldColumnsLookup[combinationProfileFieldValueExport.getDataMappingSourceField("keyComboProfileFieldID").Trim().ToUpper()]].ToString();
                                            // Both IDs must be non-blank, while the value text
                                            // itself may be missing.
                                            if (!string.IsNullOrWhiteSpace(keyComboProfileFieldID) && !string.IsNullOrWhiteSpace(keyFieldValueID))
                                            {
                                                ESDRecordCombinationProfileField profileField;
                                                // A value whose field ID was not registered by the
                                                // field stage is dropped.
                                                if (profileFieldLookup.TryGetValue(keyComboProfileFieldID, out profileField))
                                                {
                                                    // Defaults to an empty string when the value column
                                                    // fails the check, so the ID array and the value
                                                    // array still grow together.
                                                    string fieldValue = "";

                                                    if (doesDataRowContainsFieldData("fieldValue", combinationProfileFieldValueExport, fieldColumnsLookup, dataRow))
                                                    {
                                                        fieldValue = dataRow[fieldColumnsLookup[combinationProfileFieldValueExport.getDataMappingSourceField("fieldValue").Trim().ToUpper()]].ToString();
                                                    }


                                                    // Add the combination field value to the array for the field
                                                    string[] fieldValueIDs = profileField.fieldValueIDs;
                                                    // fieldValueIDs and fieldValues are parallel arrays,
                                                    // each grown by one per row, so index k in one
                                                    // matches index k in the other. For example, rows
                                                    // (S-id, "Small") then (M-id, "Medium") give IDs
                                                    // [S-id, M-id] and values ["Small", "Medium"].
                                                    Array.Resize(ref fieldValueIDs, fieldValueIDs.Length + 1);
                                                    fieldValueIDs[fieldValueIDs.Length - 1] = keyFieldValueID;
                                                    profileField.fieldValueIDs = fieldValueIDs;
                                                    string[] fieldValues = profileField.fieldValues;
                                                    Array.Resize(ref fieldValues, fieldValues.Length + 1);
                                                    fieldValues[fieldValues.Length - 1] = fieldValue;
                                                    profileField.fieldValues = fieldValues;


                                                }


                                            }
                                        }

                                    }
                                }
                                catch (Exception e)
                                {
                                    combinationDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination",
                                           4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                                    combinationDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    didExecute = false;
                                    break;
                                }

                            }
                            else
                            {
                                combinationDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination",
                                   4, "Could not parse the CSV file that was located at: " + fileLocation + " aborted processing any more files.",
                                   DATA_SOURCE_INTERNAL_NAME);
                                combinationDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                didExecute = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        combinationDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination",
                            2, "The CSV folder directory could not be found, directory: " + combinationProfileFieldValueExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        combinationDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        didExecute = false;
                    }
                }

                // The parent stage runs only if none of the first three stages cleared didExecute.
                // When it is skipped, foundMappings stays false so the document cannot succeed,
                // and productLookup stays empty so the last stage drops every row.
                if (didExecute)
                {
                    // Finally do the product combinations
                    CsvDataSource = ((AdaptorDataSourceCSV)combinationProfileProductParentsExport.adaptorDataSource);
                    // This mapping is required: it and its data source are used without the null
                    // and CSV-type checks of the other stages, and an exception from the cast or
                    // from the directory search is reported by the outer catch as a configuration
                    // error.
                    if (System.IO.Directory.Exists(CsvDataSource.folderLocation))
                    {
                        // Search the directory for any files that will match the export file name
                        string[] files = System.IO.Directory.GetFiles(CsvDataSource.folderLocation, combinationProfileProductParentsExport.sourceFileLocation);

                        // Iterate through each file
                        foreach (string fileLocation in files)
                        {
                            // Load the data from the CSV file
                            string[] containedFields;
                            System.Data.DataTable productsCsvData;
                            string error;
                            if (UtilsDataParserTextFile.tryParseTextFile(fileLocation,
                                replaceControlChars(CsvDataSource.dataRowDelimiter),
                                replaceControlChars(CsvDataSource.dataFieldDelimiter),
                                replaceControlChars(CsvDataSource.dataFieldEnclosingCharacter),
                                replaceControlChars(CsvDataSource.dataFieldEscapingCharacter), true, new string[0],
                                out containedFields, out productsCsvData, out error))
                            {
                                fieldColumnsLookup = getDataColumns(containedFields);

                                // Go through the rows and extract from them
                                try
                                {
                                    foreach (DataRow dataRow in productsCsvData.Rows)
                                    {

                                        // Get the values
                                        if (doesDataRowContainsFieldData("keyComboProfileID", combinationProfileProductParentsExport, fieldColumnsLookup, dataRow)
                                            && doesDataRowContainsFieldData("keyProductID", combinationProfileProductParentsExport, fieldColumnsLookup, dataRow))
                                        {

                                            // A parent is created for every row whose two columns
                                            // pass the check. There is no blank test here, and the
                                            // profile ID is not matched against the loaded
                                            // profiles.
                                            productParent = new ESDRecordProductCombinationParent();
                                            productParent.keyComboProfileID = dataRow[fieldColumnsLookup[combinationProfileProductParentsExport.getDataMappingSourceField("keyComboProfileID").Trim().ToUpper()]].ToString();
                                            productParent.keyProductID = dataRow[fieldColumnsLookup[combinationProfileProductParentsExport.getDataMappingSourceField("keyProductID").Trim().ToUpper()]].ToString();
                                            // Empty array so the combination stage can search and
                                            // grow it; defaultCombination is not set here.
                                            productParent.productCombinations = new ESDRecordProductCombination[0];
                                            productParents.Add(productParent);
                                            // The combination stage matches each row's parent
                                            // product ID against this key.
                                            productLookup[productParent.keyProductID] = productParent;
                                        }

                                    }

                                    // Update the info on the document for what fields were mapped, this is the main data
                                    dataRecordConfigs["dataFields"] = generateColumnList(combinationProfileProductParentsExport.exportFieldMap);
                                    // Set after each file's rows are read without exception, so
                                    // success needs at least one matching parent file. With no
                                    // matching files the flag stays false.
                                    foundMappings = true;

                                    // Records the path of the file just read. With several files
                                    // the last path remains, and a later failure in any stage
                                    // replaces this message.
                                    combinationDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination",
                                           1, fileLocation, DATA_SOURCE_INTERNAL_NAME);

                                }
                                catch (Exception e)
                                {
                                    combinationDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination",
                                           4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                                    combinationDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    // Clearing foundMappings undoes a success recorded by an
                                    // earlier file, so one bad file blocks the whole document even
                                    // though parents from good files stay in the list.
                                    foundMappings = false;
                                    break;
                                }

                            }
                            else
                            {
                                // Clears foundMappings rather than didExecute, so the combination
                                // stage still runs, but the final check fails.
                                combinationDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination",
                                   4, "Could not parse the CSV file that was located at: " + fileLocation + " aborted processing any more files.",
                                   DATA_SOURCE_INTERNAL_NAME);
                                combinationDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                foundMappings = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A missing parent folder leaves no parent records and a configuration
                        // error status.
                        combinationDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination",
                            2, "The CSV folder directory could not be found, directory: " + combinationProfileProductParentsExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        combinationDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        foundMappings = false;
                    }
                }

            }
            catch (Exception e)
            {
                // Reached by exceptions outside the row loops of the first four stages, such as
                // from a directory search or the parent-stage cast; any stages after the failing
                // point inside the try are skipped. It clears foundMappings, which alone prevents
                // success, but leaves didExecute, so the combination stage below still runs.
                combinationDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination",
                    2, e.Message, DATA_SOURCE_INTERNAL_NAME);
                combinationDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                foundMappings = false;
            }

            // Load the combination profile values
            if (combinationProfileProductsExport != null && combinationProfileProductsExport.adaptorDataSource != null && combinationProfileProductsExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
            {
                // Runs after the try block, whatever happened before it. When the parent stage did
                // not run or read nothing, productLookup is empty and every row here is dropped.
                // Failures here clear didExecute, so they can turn a successful parent read into a
                // failed document.
                CsvDataSource = ((AdaptorDataSourceCSV)combinationProfileProductsExport.adaptorDataSource);
                if (System.IO.Directory.Exists(CsvDataSource.folderLocation))
                {
                    // Search the directory for any files that will match the export file name
                    string[] files = System.IO.Directory.GetFiles(CsvDataSource.folderLocation, combinationProfileProductsExport.sourceFileLocation);

                    // Iterate through each file
                    foreach (string fileLocation in files)
                    {
                        // Load the data from the CSV file
                        string[] containedFields;
                        System.Data.DataTable profileProductsCsvData;
                        string error;
                        if (UtilsDataParserTextFile.tryParseTextFile(fileLocation,
                            replaceControlChars(CsvDataSource.dataRowDelimiter),
                            replaceControlChars(CsvDataSource.dataFieldDelimiter),
                            replaceControlChars(CsvDataSource.dataFieldEnclosingCharacter),
                            replaceControlChars(CsvDataSource.dataFieldEscapingCharacter), true, new string[0],
                            out containedFields, out profileProductsCsvData, out error))
                        {
                            fieldColumnsLookup = getDataColumns(containedFields);

                            // Go through the rows and extract from them
                            try
                            {
                                foreach (DataRow dataRow in profileProductsCsvData.Rows)
                                {

                                    // Get the values
                                    if (doesDataRowContainsFieldData("keyComboProfileFieldID", combinationProfileProductsExport, fieldColumnsLookup, dataRow)
                                        && doesDataRowContainsFieldData("keyFieldValueID", combinationProfileProductsExport, fieldColumnsLookup, dataRow)
                                        && doesDataRowContainsFieldData("keyParentProductID", combinationProfileProductsExport, fieldColumnsLookup, dataRow)
                                        && doesDataRowContainsFieldData("keyProductID", combinationProfileProductsExport, fieldColumnsLookup, dataRow))
                                    {

                                        // Each row adds one field/value choice for one child
                                        // product under one parent; a child product described by
                                        // two fields therefore takes two rows with the same parent
                                        // and product IDs.
                                        string keyComboProfileFieldID = dataRow[fieldColumnsLookup[combinationProfileProductsExport.getDataMappingSourceField("keyComboProfileFieldID").Trim().ToUpper()]].ToString();
                                        string keyFieldValueID = dataRow[fieldColumnsLookup[combinationProfileProductsExport.getDataMappingSourceField("keyFieldValueID").Trim().ToUpper()]].ToString();
                                        string keyParentProductID = dataRow[fieldColumnsLookup[combinationProfileProductsExport.getDataMappingSourceField("keyParentProductID").Trim().ToUpper()]].ToString();
                                        string keyProductID = dataRow[fieldColumnsLookup[combinationProfileProductsExport.getDataMappingSourceField("keyProductID").Trim().ToUpper()]].ToString();

                                        // Only the field and value IDs are tested for blanks. The
                                        // parent ID is checked by the lookup below, and a blank
                                        // child product ID is accepted.
                                        if (!string.IsNullOrWhiteSpace(keyComboProfileFieldID) && !string.IsNullOrWhiteSpace(keyFieldValueID))
                                        {
                                            ESDRecordProductCombinationParent productCombinationParent;
                                            // Rows attach only to parents loaded by the parent
                                            // stage; an unknown parent product ID drops the row
                                            // silently.
                                            if (productLookup.TryGetValue(keyParentProductID, out productCombinationParent))
                                            {
                                                // Find the combination product document
                                                bool foundCombination = false;
                                                // i ends as the index of the combination this row
                                                // belongs to. It is the matching position when one
                                                // is found, or the old array length when none is,
                                                // which is the index the new combination receives on
                                                // append. For example, with combinations for A and
                                                // B, a row for B leaves i at 1, while a row for C
                                                // leaves i at 2 and C is appended at index 2.
                                                int i = 0;
                                                foreach (ESDRecordProductCombination doc in productCombinationParent.productCombinations)
                                                {
                                                    // Combinations under one parent are matched by child
                                                    // product ID, so rows for the same parent and
                                                    // product merge into one combination.
                                                    if (doc.keyProductID == keyProductID)
                                                    {
                                                        combination = doc;
                                                        foundCombination = true;
                                                        break;
                                                    }
                                                    i++;
                                                }
                                                if (!foundCombination)
                                                {
                                                    // A new combination starts with no pairs and is
                                                    // appended to the parent's array through
                                                    // Array.Resize, with the grown copy written back to
                                                    // the parent.
                                                    combination = new ESDRecordProductCombination();
                                                    combination.fieldValueCombinations = new string[0][];
                                                    ESDRecordProductCombination[] productCombinations = productCombinationParent.productCombinations;
                                                    Array.Resize(ref productCombinations, productCombinations.Length + 1);
                                                    productCombinations[productCombinations.Length - 1] = combination;
                                                    productCombinationParent.productCombinations = productCombinations;
                                                }

                                                // Add the values
                                                combination.keyProductID = keyProductID;
                                                // Appends a pair of field ID then value ID. For
                                                // example, rows (size, S-id) and (colour, Red-id)
                                                // for the same product give [[size, S-id], [colour,
                                                // Red-id]] in row order. Neither ID is checked
                                                // against the loaded fields or values.
                                                string[][] fieldValueCombinations = combination.fieldValueCombinations;
                                                Array.Resize(ref fieldValueCombinations, fieldValueCombinations.Length + 1);
                                                fieldValueCombinations[fieldValueCombinations.Length - 1] = new string[] { keyComboProfileFieldID, keyFieldValueID };
                                                combination.fieldValueCombinations = fieldValueCombinations;

                                                // Check if it is the default or not
                                                if (doesDataRowContainsFieldData("isDefault", combinationProfileProductsExport, fieldColumnsLookup, dataRow))
                                                {
                                                    string isDefault = dataRow[fieldColumnsLookup[combinationProfileProductsExport.getDataMappingSourceField("isDefault").Trim().ToUpper()]].ToString();
                                                    // Only an exact uppercase "Y" marks the default;
                                                    // "y", "Yes" or a blank leave it unchanged. Each
                                                    // marked row overwrites the parent's default, so the
                                                    // last marked row in file order wins, and marking
                                                    // any one row of a combination marks that
                                                    // combination.
                                                    if (isDefault == "Y")
                                                    {
                                                        productCombinationParent.defaultCombination = i;
                                                    }
                                                }
                                            }
                                        }

                                    }

                                }
                            }
                            catch (Exception e)
                            {
                                // Clears didExecute even when foundMappings is already true, so
                                // the final check fails and no parent records are attached.
                                combinationDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination",
                                       4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                                combinationDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                didExecute = false;
                                break;
                            }

                        }
                        else
                        {
                            // Parse failure stops this stage at that file and, through didExecute,
                            // fails the document.
                            combinationDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination",
                               4, "Could not parse the CSV file that was located at: " + fileLocation + " aborted processing any more files.",
                               DATA_SOURCE_INTERNAL_NAME);
                            combinationDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            didExecute = false;
                            break;
                        }
                    }
                }
                else
                {
                    // A missing folder for this mapping clears didExecute, so the document fails
                    // even when parents were read.
                    combinationDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination",
                        2, "The CSV folder directory could not be found, directory: " + combinationProfileProductsExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                    combinationDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    didExecute = false;
                }
            }

            // Both flags are needed: foundMappings shows the parent stage read its files, and
            // didExecute shows no profile, field, value or combination stage failed. Otherwise the
            // lists built so far are discarded, and the document keeps the last message and status
            // that was set.
            if (foundMappings && didExecute)
            {
                // Profiles and parents are copied into arrays in the order their rows were read,
                // including any repeated IDs.
                combinationDocument.dataRecords = productParents.ToArray();
                combinationDocument.configs = dataRecordConfigs;
                combinationDocument.combinationProfiles = profiles.ToArray();
                combinationDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }



            // Returns the document created at the start; on failure its records stay unset, so
            // callers tell success from failure by its resultStatus.
            return combinationDocument;
        }


    }
}
