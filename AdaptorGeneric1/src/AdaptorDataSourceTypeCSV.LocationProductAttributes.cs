/*
 * Reads CSV exports into ecommerce-standards attribute records: one method returns attribute
 * values grouped by location key, and the other builds a product attribute document from profile,
 * profile-attribute and product-value files. Each load checks the configured folder and matches
 * files with the mapping's file pattern. It parses each file with the data source's delimiters,
 * builds a column index from the header, and then reads mapped fields from each row through that
 * index. Rows without the required key fields are skipped, while a parse failure or an exception
 * stops work on the remaining files. In the product method, profiles must load before attributes,
 * because attributes attach to profiles through a lookup filled in the first phase, and product
 * values are read only when neither earlier phase reported an error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

using EcommerceStandardsDocuments;

using ConnectorLibrary;


namespace AdaptorGeneric1 
{
    public partial class AdaptorDataSourceTypeCSV
    {
        #region RECORD ATTRIBUTES

        /// <summary>
        /// Returns attribute values keyed by upper-cased location ID, and each key holds its values
        /// in the order rows were read across all matched files. dataReturned ends true only if at
        /// least one file parsed and the last file handled finished its rows without error. If a
        /// later file fails, it turns false, but values from earlier files stay in the returned
        /// dictionary. With no matching files the dictionary is empty and dataReturned stays false.
        /// Example: rows for location "shop1" and "SHOP1" both end up in the list under "SHOP1".
        /// </summary>
        public static Dictionary<String, List<ESDRecordAttributeValue>> getLocationAttributeRecords(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, out Boolean dataReturned)
        {
            // Posts the starting status for this stage before any file work, so a status is
            // recorded even when the folder turns out to be missing.
            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Attributes", 5, "", DATA_SOURCE_INTERNAL_NAME);

            Dictionary<String, List<ESDRecordAttributeValue>> locationAttributeValues = new Dictionary<string, List<ESDRecordAttributeValue>>();

           
            // Holds the record for the current row; a new instance is created for every row that
            // passes the key check, so list entries are never shared between rows.
            ESDRecordAttributeValue attributeValue = null;

            // Starts false so that every early exit reports no data, including a folder that
            // exists but has no matching files.
            dataReturned = false;

            // Replaced with a fresh index for each parsed file, because column positions can
            // differ between files even for the same mapping.
            Dictionary<String, int> dataFieldIndexes = new Dictionary<string, int>();

            try
            {
                AdaptorDataSourceCSV csvSource = (AdaptorDataSourceCSV) dataExport.adaptorDataSource;

                // The folder comes from the data source, while the mapping's sourceFileLocation is
                // passed to GetFiles as the search pattern, such as "*.csv", so one mapping can
                // cover several files.
                if (System.IO.Directory.Exists(csvSource.folderLocation))
                {
                    String[] files = System.IO.Directory.GetFiles(csvSource.folderLocation, dataExport.sourceFileLocation);

                    foreach (String file in files)
                    {
                        String[] columns;
                        DataTable dataTable;
                        String messages;

                        // Delimiters from the data source pass through replaceControlChars before
                        // parsing, and all four parse calls in this file use the same argument
                        // pattern, so a change to parsing options belongs in each of them. A false
                        // result goes to the else branch, which abandons this and every remaining
                        // file.
                        if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(csvSource.dataRowDelimiter), replaceControlChars(csvSource.dataFieldDelimiter), replaceControlChars(csvSource.dataFieldEnclosingCharacter), replaceControlChars(csvSource.dataFieldEscapingCharacter), true, new String[0], out columns, out dataTable, out messages))
                        {
                            // Create the Indexes of each field for the data source, the row can then directly reference the field data instead
                            // of iterating through the columns collection multiple times for each record.
                            dataFieldIndexes = getDataColumns(columns);

                            // Any exception while reading rows is caught below, marks the load as
                            // failed and stops further files. This includes a mapped column that
                            // is absent from this file's header, which makes the index lookup
                            // throw.
                            try
                            {
                                foreach (DataRow record in dataTable.Rows)
                                {
                                    // All three keys must be present before a row is considered;
                                    // rows missing any of them are dropped without a message.
                                    if (doesDataRowContainsFieldData("keyAttributeProfileID", dataExport, dataFieldIndexes, record)
                                        && doesDataRowContainsFieldData("keyAttributeID", dataExport, dataFieldIndexes, record)
                                        && doesDataRowContainsFieldData("keyLocationID", dataExport, dataFieldIndexes, record))
                                    {
                                        // Becomes true when either numberValue or stringValue has
                                        // a non-blank source field; a row that carries only keys
                                        // is never kept.
                                        Boolean validData = false;
                                        attributeValue = new ESDRecordAttributeValue();

                                        // Automatically determine which value we can get from the attribute fo rthe location.. string or number
                                        if (dataExport.exportFieldMap.ContainsKey("numberValue") && !String.IsNullOrWhiteSpace(record[dataFieldIndexes[dataExport.getDataMappingSourceField("numberValue").Trim().ToUpper()]].ToString()))
                                        {
                                            // The field is read only when numberValue is mapped
                                            // and its raw text is non-blank. Text that fails
                                            // decimal conversion is stored as zero instead of
                                            // dropping the row, and it still counts as valid data;
                                            // for example "abc" gives a numberValue of 0.
                                            try
                                            {
                                                attributeValue.numberValue = getDataSourceFieldDecimal("numberValue", dataExport, dataFieldIndexes, record, 0, Decimal.Zero);
                                            }
                                            catch (Exception)
                                            {
                                                attributeValue.numberValue = Decimal.Zero;
                                            }

                                            validData = true;
                                        }

                                        // A row may carry both a number and a string value, and
                                        // each is filled independently. A mapped but blank
                                        // stringValue leaves the property unset; if the number was
                                        // also blank, the row is discarded.
                                        if (dataExport.exportFieldMap.ContainsKey("stringValue") && !String.IsNullOrWhiteSpace(record[dataFieldIndexes[dataExport.getDataMappingSourceField("stringValue").Trim().ToUpper()]].ToString()))
                                        {
                                            attributeValue.stringValue = getDataSourceFieldString("stringValue", dataExport, dataFieldIndexes, record, "");
                                            validData = true;
                                        }

                                        // Only add if a real value has been provided.
                                        if (validData)
                                        {
                                            // Key fields are read only after a value is known to
                                            // exist, so rows with keys but no value never reach
                                            // the dictionary.
                                            attributeValue.keyAttributeProfileID = getDataSourceFieldString("keyAttributeProfileID", dataExport, dataFieldIndexes, record, "");
                                            attributeValue.keyAttributeID = getDataSourceFieldString("keyAttributeID", dataExport, dataFieldIndexes, record, "");

                                            // Upper-casing the location key makes the grouping
                                            // case-insensitive, so callers must look up entries
                                            // with upper-cased IDs.
                                            String keyLocationID = getDataSourceFieldString("keyLocationID", dataExport, dataFieldIndexes, record, "").ToUpper();
                                            // A blank location key discards the row even though a
                                            // value was found; no message is posted for it.
                                            if (!String.IsNullOrWhiteSpace(keyLocationID))
                                            {
                                                List<ESDRecordAttributeValue> attributeValues;

                                                // On the first row for a location, the list is
                                                // created and stored in the dictionary before the
                                                // value is added, so later rows for that location
                                                // append to the same list.
                                                if (!locationAttributeValues.TryGetValue(keyLocationID, out attributeValues))
                                                {
                                                    attributeValues = new List<ESDRecordAttributeValue>();
                                                    locationAttributeValues[keyLocationID] = attributeValues;
                                                }

                                                attributeValues.Add(attributeValue);
                                            }
                                        }
                                    }
                                }

                                // Set after each file's rows finish, so on normal completion the
                                // flag reflects the last file processed.
                                dataReturned = true;

                                // Update the status with a short message to let them know things are working
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Attributes", 1, file, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception e)
                            {
                                // Breaking here stops reading further files, but values already
                                // collected from this and earlier files remain in the dictionary
                                // that is returned.
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Attributes", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                                dataReturned = false;
                                break;
                            }
                        }
                        else
                        {
                            // A file the parser rejects ends the whole load; files after it in the
                            // GetFiles result are not read.
                            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Attributes", 4, "Could not parse the CSV file that was located at: " + file + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                            dataReturned = false;
                            break;
                        }
                    }
                }
                else
                {
                    // With the folder missing nothing is read, and an empty dictionary is returned
                    // alongside dataReturned false.
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Attributes", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                    dataReturned = false;
                }
            }
            catch (Exception e)
            {
                // Catches failures outside the row loop, such as the cast of the mapping's data
                // source to a CSV source or an error while listing the folder.
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Attributes", 2, e.Message, DATA_SOURCE_INTERNAL_NAME);
                dataReturned = false;
            }

            // The result is never null, so callers should use dataReturned, not a null check, to
            // tell success from failure.
            return locationAttributeValues;
        }
        

        #endregion


        /// <summary>
        /// Builds one attribute document in three phases: profiles, then their attributes, then
        /// per-product values. The document starts as an unknown-error result and becomes a success
        /// only when the value phase finishes its last file without error. A successful document
        /// carries the value records, the profiles with their attached attributes, and a configs
        /// entry built from the value mapping's fields. The profile and attribute phases run only
        /// when their mapping is non-null and its data source is CSV, so either can be skipped,
        /// leaving no profiles or profiles with empty attribute arrays.
        /// </summary>
        public static ESDocumentAttribute getProductAttributes(AdaptorGeneric1 adaptor, AdaptorDataMapping attributeProfileProductValueExport, AdaptorDataMapping attributeProfileExport, AdaptorDataMapping attributeProfileAttributetExport)
        {
            // The text returned by setDataExportMessage becomes the initial message, so a document
            // that never reaches success still carries the starting status if no later step
            // replaces it.
            ESDocumentAttribute del = new ESDocumentAttribute(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null, null);

            List<ESDRecordAttributeValue> dataRecords = new List<ESDRecordAttributeValue>();
            List<ESDRecordAttributeProfile> attributeProfiles = new List<ESDRecordAttributeProfile>();
            // Maps a profile ID, exactly as read with no trimming or case change, to its profile
            // object so phase two can attach attributes. A repeated ID adds both profiles to the
            // list, but the lookup points at the later one, so attributes attach only to that one.
            Dictionary<String, ESDRecordAttributeProfile> attributeProfilesLookup = new Dictionary<string, ESDRecordAttributeProfile>();

            ESDRecordAttributeValue dataRecord = null;

            // Becomes true only after a value-phase file finishes its rows; at the end it decides
            // whether records and profiles are copied into the document.
            Boolean validData = false;

            Dictionary<String, String> configs = new Dictionary<string, string>();
            Dictionary<String, int> dataFieldIndexes = new Dictionary<string, int>();

            AdaptorDataSourceCSV csvSource;

            // Cleared by any failure in the first two phases, which then skips the value phase
            // entirely.
            Boolean continueProcessing = true;

            try
            {
                // Phase one, attribute profiles. It is skipped without error when the mapping is
                // null or not CSV.
                if (attributeProfileExport != null && attributeProfileExport.adaptorDataSource != null && attributeProfileExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                {
                    csvSource = (AdaptorDataSourceCSV) attributeProfileExport.adaptorDataSource;

                    if (System.IO.Directory.Exists(csvSource.folderLocation))
                    {
                        String[] files = System.IO.Directory.GetFiles(csvSource.folderLocation, attributeProfileExport.sourceFileLocation);

                        foreach (String file in files)
                        {
                            String[] columns;
                            DataTable dataTable;
                            String messages;

                            if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(csvSource.dataRowDelimiter), replaceControlChars(csvSource.dataFieldDelimiter), replaceControlChars(csvSource.dataFieldEnclosingCharacter), replaceControlChars(csvSource.dataFieldEscapingCharacter), true, new String[0], out columns, out dataTable, out messages))
                            {
                                // Create the Indexes of each field for the data source, the row can then directly reference the field data instead
                                // of iterating through the columns collection multiple times for each record.
                                dataFieldIndexes = getDataColumns(columns);

                                try
                                {
                                    foreach (DataRow record in dataTable.Rows)
                                    {
                                        if (doesDataRowContainsFieldData("keyAttributeProfileID", attributeProfileExport, dataFieldIndexes, record))
                                        {
                                            // Grab the ID which is required for processing.
                                            String keyAttributeProfileID = record[dataFieldIndexes[attributeProfileExport.getDataMappingSourceField("keyAttributeProfileID").Trim().ToUpper()]].ToString();

                                            // Only non-blank IDs create a profile; description and
                                            // name are optional and stay unset when their fields
                                            // are empty or unmapped.
                                            if (!String.IsNullOrWhiteSpace(keyAttributeProfileID) && !String.IsNullOrWhiteSpace(keyAttributeProfileID))
                                            {
                                                ESDRecordAttributeProfile attributeProfile = new ESDRecordAttributeProfile();

                                                attributeProfile.keyAttributeProfileID = keyAttributeProfileID;

                                                if (doesDataRowContainsFieldData("description", attributeProfileExport, dataFieldIndexes, record))
                                                {
                                                    attributeProfile.description = record[dataFieldIndexes[attributeProfileExport.getDataMappingSourceField("description").Trim().ToUpper()]].ToString();
                                                }

                                                if (doesDataRowContainsFieldData("name", attributeProfileExport, dataFieldIndexes, record))
                                                {
                                                    attributeProfile.name = record[dataFieldIndexes[attributeProfileExport.getDataMappingSourceField("name").Trim().ToUpper()]].ToString();
                                                }

                                                // Each profile starts with an empty attribute array
                                                // so that phase two can grow it with Array.Resize
                                                // without checking for null.
                                                attributeProfile.attributes = new ESDRecordAttribute[0];

                                                attributeProfiles.Add(attributeProfile);
                                                attributeProfilesLookup[keyAttributeProfileID] = attributeProfile;
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    del.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                                    del.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    continueProcessing = false;
                                    break;
                                }
                            }
                            else
                            {
                                del.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 4, "Could not parse the CSV file that was located at: " + file + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                                del.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                continueProcessing = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        del.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 2, "The CSV folder directory could not be found, directory: " + attributeProfileExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        del.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        continueProcessing = false;
                    }
                }

                // Phase two attaches attributes to profiles from phase one. It depends on
                // attributeProfilesLookup already being filled, so the two phases cannot be
                // reordered.
                if (attributeProfileAttributetExport != null && attributeProfileAttributetExport.adaptorDataSource != null && attributeProfileAttributetExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                {
                    csvSource = (AdaptorDataSourceCSV) attributeProfileAttributetExport.adaptorDataSource;

                    if (System.IO.Directory.Exists(csvSource.folderLocation))
                    {
                        String[] files = System.IO.Directory.GetFiles(csvSource.folderLocation, attributeProfileAttributetExport.sourceFileLocation);

                        foreach (String file in files)
                        {
                            String[] columns;
                            DataTable dataTable;
                            String messages;

                            if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(csvSource.dataRowDelimiter), replaceControlChars(csvSource.dataFieldDelimiter), replaceControlChars(csvSource.dataFieldEnclosingCharacter), replaceControlChars(csvSource.dataFieldEscapingCharacter), true, new String[0], out columns, out dataTable, out messages))
                            {
                                // Create the Indexes of each field for the data source, the row can then directly reference the field data instead
                                // of iterating through the columns collection multiple times for each record.
                                dataFieldIndexes = getDataColumns(columns);

                                try
                                {
                                    foreach (DataRow record in dataTable.Rows)
                                    {
                                        if (doesDataRowContainsFieldData("keyAttributeProfileID", attributeProfileAttributetExport, dataFieldIndexes, record)
                                            && doesDataRowContainsFieldData("keyAttributeID", attributeProfileAttributetExport, dataFieldIndexes, record))
                                        {
                                            String keyAttributeProfileID = record[dataFieldIndexes[attributeProfileAttributetExport.getDataMappingSourceField("keyAttributeProfileID").Trim().ToUpper()]].ToString();
                                            String keyAttributeID = record[dataFieldIndexes[attributeProfileAttributetExport.getDataMappingSourceField("keyAttributeID").Trim().ToUpper()]].ToString();

                                            ESDRecordAttributeProfile attributeProfile = null;

                                            // Attributes with blank IDs, or whose profile ID was
                                            // not loaded in phase one, are dropped without a
                                            // message. Matching is exact and case-sensitive; for
                                            // example, an attribute row for profile "p1" does not
                                            // attach to profile "P1".
                                            if (!String.IsNullOrWhiteSpace(keyAttributeProfileID) && !String.IsNullOrWhiteSpace(keyAttributeID) && attributeProfilesLookup.TryGetValue(keyAttributeProfileID, out attributeProfile))
                                            {
                                                ESDRecordAttribute attribute = new ESDRecordAttribute();

                                                attribute.keyAttributeID = keyAttributeID;

                                                if (doesDataRowContainsFieldData("name", attributeProfileAttributetExport, dataFieldIndexes, record))
                                                {
                                                    attribute.name = record[dataFieldIndexes[attributeProfileAttributetExport.getDataMappingSourceField("name").Trim().ToUpper()]].ToString();
                                                }

                                                // When dataType is unmapped or empty, the
                                                // attribute's dataType stays unset instead of
                                                // defaulting to STRING.
                                                if (doesDataRowContainsFieldData("dataType", attributeProfileAttributetExport, dataFieldIndexes, record))
                                                {
                                                    // The raw text is stored first and then normalised
                                                    // below with a trimmed, case-insensitive comparison:
                                                    // " number " becomes NUMBER, and any other text,
                                                    // such as "decimal", becomes STRING.
                                                    attribute.dataType = record[dataFieldIndexes[attributeProfileAttributetExport.getDataMappingSourceField("dataType").Trim().ToUpper()]].ToString();

                                                    // Enforce only number and string types, any other data type becomes the string type.
                                                    if (attribute.dataType.ToUpper().Trim() == "NUMBER")
                                                    {
                                                        attribute.dataType = "NUMBER";
                                                    }
                                                    else
                                                    {
                                                        attribute.dataType = "STRING";
                                                    }
                                                }

                                                // Array.Resize copies the elements into a new array
                                                // one element longer, so that array must be assigned
                                                // back to the profile or the added attribute would
                                                // be lost. Attributes keep their row order.
                                                ESDRecordAttribute[] attributes = attributeProfile.attributes;
                                                Array.Resize(ref attributes, attributes.Length + 1);
                                                attributes[attributes.Length - 1] = attribute;
                                                attributeProfile.attributes = attributes;
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    // A failure in this phase clears continueProcessing in the
                                    // same way as phase one, so the value phase is skipped.
                                    del.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                                    del.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    continueProcessing = false;
                                    break;
                                }
                            }
                            else
                            {
                                del.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 4, "Could not parse the CSV file that was located at: " + file + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                                del.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                continueProcessing = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        del.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 2, "The CSV folder directory could not be found, directory: " + attributeProfileAttributetExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        del.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        continueProcessing = false;
                    }
                }

                // Phase three runs only when the earlier phases raised no error; a phase skipped
                // because its mapping was null or not CSV does not block it.
                if (continueProcessing)
                {
                    // Process the attribute profile values

                    csvSource = (AdaptorDataSourceCSV) attributeProfileProductValueExport.adaptorDataSource;

                    // Unlike the first two phases, the value mapping's data source is cast without
                    // a null or type check, so anything thrown there lands in the outer catch and
                    // reports a configuration error.
                    if (System.IO.Directory.Exists(csvSource.folderLocation))
                    {
                        String[] files = System.IO.Directory.GetFiles(csvSource.folderLocation, attributeProfileProductValueExport.sourceFileLocation);

                        foreach (String file in files)
                        {
                            String[] columns;
                            DataTable dataTable;
                            String messages;

                            if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(csvSource.dataRowDelimiter), replaceControlChars(csvSource.dataFieldDelimiter), replaceControlChars(csvSource.dataFieldEnclosingCharacter), replaceControlChars(csvSource.dataFieldEscapingCharacter), true, new String[0], out columns, out dataTable, out messages))
                            {
                                // Create the Indexes of each field for the data source, the row can then directly reference the field data instead
                                // of iterating through the columns collection multiple times for each record.
                                dataFieldIndexes = getDataColumns(columns);

                                try
                                {
                                    foreach (DataRow record in dataTable.Rows)
                                    {
                                        // Rows need all three keys. Number and string values are
                                        // optional here, so, unlike in the location method, a row
                                        // with keys only still becomes a record.
                                        if (doesDataRowContainsFieldData("keyAttributeProfileID", attributeProfileProductValueExport, dataFieldIndexes, record)
                                            && doesDataRowContainsFieldData("keyAttributeID", attributeProfileProductValueExport, dataFieldIndexes, record)
                                            && doesDataRowContainsFieldData("keyProductID", attributeProfileProductValueExport, dataFieldIndexes, record))
                                        {
                                            dataRecord = new ESDRecordAttributeValue();

                                            // Required
                                            dataRecord.keyProductID = record[dataFieldIndexes[attributeProfileProductValueExport.getDataMappingSourceField("keyProductID").Trim().ToUpper()]].ToString();
                                            dataRecord.keyAttributeProfileID = record[dataFieldIndexes[attributeProfileProductValueExport.getDataMappingSourceField("keyAttributeProfileID").Trim().ToUpper()]].ToString();
                                            dataRecord.keyAttributeID = record[dataFieldIndexes[attributeProfileProductValueExport.getDataMappingSourceField("keyAttributeID").Trim().ToUpper()]].ToString();

                                            // Optional
                                            if (doesDataRowContainsFieldData("numberValue", attributeProfileProductValueExport, dataFieldIndexes, record))
                                            {
                                                try
                                                {
                                                    // Convert.ToDecimal parses with the current culture,
                                                    // so separators are read according to the machine's
                                                    // locale. Any conversion failure, such as "n/a",
                                                    // stores zero and keeps the record.
                                                    dataRecord.numberValue = Convert.ToDecimal(record[dataFieldIndexes[attributeProfileProductValueExport.getDataMappingSourceField("numberValue").Trim().ToUpper()]].ToString());
                                                }
                                                catch (Exception)
                                                {
                                                    dataRecord.numberValue = Decimal.Zero;
                                                }
                                            }

                                            if (doesDataRowContainsFieldData("stringValue", attributeProfileProductValueExport, dataFieldIndexes, record))
                                            {
                                                dataRecord.stringValue = record[dataFieldIndexes[attributeProfileProductValueExport.getDataMappingSourceField("stringValue").Trim().ToUpper()]].ToString();
                                            }

                                            // Records keep their keys exactly as read, with no
                                            // trimming or upper-casing and no check against loaded
                                            // profiles or attributes.
                                            dataRecords.Add(dataRecord);
                                        }
                                    }

                                    // Rewritten after each successful file from the same mapping,
                                    // so the entry does not depend on which file was read last.
                                    configs["dataFields"] = generateColumnList(attributeProfileProductValueExport.exportFieldMap);
                                    validData = true;

                                    // Update the status with a short message to let them know things are working
                                    del.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 1, file, DATA_SOURCE_INTERNAL_NAME);
                                }
                                catch (Exception e)
                                {
                                    del.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                                    del.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    // Clearing validData means the document reports failure and
                                    // carries none of the records collected from earlier files in
                                    // this phase.
                                    validData = false;
                                    break;
                                }
                            }
                            else
                            {
                                del.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 4, "Could not parse the CSV file that was located at: " + file + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                                del.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                validData = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        del.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 2, "The CSV folder directory could not be found, directory: " + attributeProfileProductValueExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        del.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        // A missing value folder leaves validData false, so profiles loaded in the
                        // earlier phases are not returned either.
                        validData = false;
                    }
                }
            }
            catch (Exception e)
            {
                // An unexpected exception from any phase, including the casts, reports a
                // configuration-error status with the exception's message.
                del.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 2, e.Message, DATA_SOURCE_INTERNAL_NAME);
                del.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                validData = false;
            }


            // When false, the document keeps the status and message that were last set. If the
            // value phase matched no files, that is still the initial unknown-error status and
            // starting message.
            if (validData)
            {
                del.dataRecords = dataRecords.ToArray();
                del.configs = configs;
                // Profiles are copied only on success, so a failed value phase also discards
                // profiles and attributes that loaded without error.
                del.attributeProfiles = attributeProfiles.ToArray();
                del.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return del;
        }

        
    }

}
