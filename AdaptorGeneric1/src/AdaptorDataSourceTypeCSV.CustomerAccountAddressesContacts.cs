/*
 * Reads customer account addresses and customer account contacts from delimited text files and
 * turns each row into an ESD record. Both public methods follow the same path: cast the mapping's
 * data source to the CSV definition, list the matching files in the configured folder, parse each
 * file into a DataTable, resolve header names to column positions, and then read the mapped fields
 * row by row. getCustomerAccountContacts passes each row to getESDContactRecord with document type
 * 47, and that method decides whether the row becomes a contact. The records and the config are
 * only attached to the output document when every file parsed and processed without error;
 * otherwise the output carries an error status and message.
 */
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeCSV
    {
        /// <summary>
        /// Builds the address document by walking every matching file in turn, so records from all
        /// files end up in one list. Rows are kept only when both keyCustomerAccountID and
        /// keyAddressID pass doesDataRowContainsFieldData; all other mapped fields are optional.
        /// Any parse failure or exception stops the loop and the method returns an error document
        /// with no data records, even if earlier files were read.
        /// </summary>
        public static ESDocumentCustomerAccountAddress getCustomerAccountAddresses(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // The output starts with RESULT_ERROR_UNKNOWN and message code 5, and it keeps them if
            // the folder exists but no file matches, because exportStatus then stays false and no
            // branch below changes the output.
            ESDocumentCustomerAccountAddress output = new ESDocumentCustomerAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 5, String.Empty, DATA_SOURCE_INTERNAL_NAME), null, null);
            // Collects rows across every processed file; it is only copied into the output when
            // exportStatus is true at the end.
            List<ESDRecordCustomerAccountAddress> records = new List<ESDRecordCustomerAccountAddress>();
            // Reused for each row; a new instance is created per qualifying row, so the list never
            // holds the same object twice.
            ESDRecordCustomerAccountAddress record = null;
            // Set true after each file finishes and back to false by any failure, so its final
            // value reflects whether the last step of the loop succeeded.
            bool exportStatus = false;
            Dictionary<string, string> config = new Dictionary<string, string>();
            // Replaced by getDataColumns for each parsed file, so column positions always come
            // from the headers of the file currently being read.
            Dictionary<string, int> fileColumns = new Dictionary<string, int>();

            try
            {
                // The cast throws InvalidCastException when the mapping's data source is not a CSV
                // definition; the outer catch reports that as an incorrect configuration.
                AdaptorDataSourceCSV csvDataDefinition = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;
                //Verifies the location is of a valid directory.
                if (Directory.Exists(csvDataDefinition.folderLocation))
                {
                    //Gets a list of text files from the location, that match the file location string.
                    //Squizz will only allow the File location to contain *.
                    string[] files = Directory.GetFiles(csvDataDefinition.folderLocation, dataExport.sourceFileLocation);

                    // Directory.GetFiles does not guarantee any order, so when several files
                    // match, the order of records in the output follows whatever order the file
                    // system returns.
                    foreach (string file in files)
                    {
                        string[] fileHeaders;
                        DataTable textFileData;
                        string fileParseError;

                        // A false result skips to the else branch, which ends processing of all
                        // remaining files.
                        if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(csvDataDefinition.dataRowDelimiter),
                            replaceControlChars(csvDataDefinition.dataFieldDelimiter), replaceControlChars(csvDataDefinition.dataFieldEnclosingCharacter),
                            replaceControlChars(csvDataDefinition.dataFieldEscapingCharacter), true, new string[] { }, out fileHeaders, out textFileData, out fileParseError))
                        {
                            //Converts all the file headers into a number location, we use this instead of the name to do comparisons against as for 
                            //non header files, we would have to hard code the header names.
                            fileColumns = getDataColumns(fileHeaders);

                            // Exceptions raised while reading rows are caught here, so they are
                            // reported as data source processing errors rather than configuration
                            // errors.
                            try
                            {
                                foreach (DataRow textFileRow in textFileData.Rows)
                                {
                                    // Rows without a usable customer account key are skipped
                                    // before any record is created.
                                    if (doesDataRowContainsFieldData("keyCustomerAccountID", dataExport, fileColumns, textFileRow))
                                    {
                                        // If the key check below fails, this record is simply
                                        // dropped and never added to the list.
                                        record = new ESDRecordCustomerAccountAddress();

                                        // Both keys are required; a row with a customer account
                                        // key but no address key produces no record and raises no
                                        // error.
                                        if (doesDataRowContainsFieldData("keyAddressID", dataExport, fileColumns, textFileRow) &&
                                            doesDataRowContainsFieldData("keyCustomerAccountID", dataExport, fileColumns, textFileRow))
                                        {   
                                            // The mapped source field name is trimmed and
                                            // upper-cased before the lookup, so the key must match
                                            // that form in fileColumns. For example, a mapping of
                                            // " addrCode " becomes "ADDRCODE"; if fileColumns maps
                                            // "ADDRCODE" to 2, the value is read from column 2 of
                                            // the row.
                                            record.keyAddressID = textFileRow[fileColumns[dataExport.getDataMappingSourceField("keyAddressID").Trim().ToUpper()]].ToString();
                                            record.keyCustomerAccountID = textFileRow[fileColumns[dataExport.getDataMappingSourceField("keyCustomerAccountID").Trim().ToUpper()]].ToString();

                                            // Optional fields are only assigned when their mapped
                                            // column has data, so absent fields keep the record's
                                            // default value.
                                            if (doesDataRowContainsFieldData("description", dataExport, fileColumns, textFileRow))
                                            {
                                                record.description = textFileRow[fileColumns[dataExport.getDataMappingSourceField("description").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("contact", dataExport, fileColumns, textFileRow))
                                            {
                                                record.contact = textFileRow[fileColumns[dataExport.getDataMappingSourceField("contact").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("orgName", dataExport, fileColumns, textFileRow))
                                            {
                                                record.orgName = textFileRow[fileColumns[dataExport.getDataMappingSourceField("orgName").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("phone", dataExport, fileColumns, textFileRow))
                                            {
                                                record.phone = textFileRow[fileColumns[dataExport.getDataMappingSourceField("phone").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("fax", dataExport, fileColumns, textFileRow))
                                            {
                                                record.fax = textFileRow[fileColumns[dataExport.getDataMappingSourceField("fax").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("address1", dataExport, fileColumns, textFileRow))
                                            {
                                                record.address1 = textFileRow[fileColumns[dataExport.getDataMappingSourceField("address1").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("address2", dataExport, fileColumns, textFileRow))
                                            {
                                                record.address2 = textFileRow[fileColumns[dataExport.getDataMappingSourceField("address2").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("address3", dataExport, fileColumns, textFileRow))
                                            {
                                                record.address3 = textFileRow[fileColumns[dataExport.getDataMappingSourceField("address3").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("region", dataExport, fileColumns, textFileRow))
                                            {
                                                record.region = textFileRow[fileColumns[dataExport.getDataMappingSourceField("region").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("country", dataExport, fileColumns, textFileRow))
                                            {
                                                record.country = textFileRow[fileColumns[dataExport.getDataMappingSourceField("country").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("postcode", dataExport, fileColumns, textFileRow))
                                            {
                                                record.postcode = textFileRow[fileColumns[dataExport.getDataMappingSourceField("postcode").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("freightCode", dataExport, fileColumns, textFileRow))
                                            {
                                                record.freightCode = textFileRow[fileColumns[dataExport.getDataMappingSourceField("freightCode").Trim().ToUpper()]].ToString();
                                            }

                                            // isDelivery is left at its default when the field has
                                            // no data; otherwise it is normalised to exactly "Y"
                                            // or "N".
                                            if (doesDataRowContainsFieldData("isDelivery", dataExport, fileColumns, textFileRow))
                                            {
                                                string tempValue = textFileRow[fileColumns[dataExport.getDataMappingSourceField("isDelivery").Trim().ToUpper()]].ToString();

                                                record.isDelivery = "N";

                                                // The comparison is exact and case-sensitive: "Y"
                                                // stays "Y", while "y", "Yes" or " Y" all become
                                                // "N".
                                                if (tempValue == "Y")
                                                {
                                                    record.isDelivery = "Y";
                                                }
                                            }

                                            // Follows the same rule as isDelivery: only the exact
                                            // value "Y" gives "Y", any other present value gives
                                            // "N", and an absent field leaves the default.
                                            if (doesDataRowContainsFieldData("isPrimary", dataExport, fileColumns, textFileRow))
                                            {
                                                string tempValue = textFileRow[fileColumns[dataExport.getDataMappingSourceField("isPrimary").Trim().ToUpper()]].ToString();

                                                record.isPrimary = "N";

                                                if (tempValue == "Y")
                                                {
                                                    record.isPrimary = "Y";
                                                }
                                            }

                                            //Add the new record to the list.
                                            records.Add(record);
                                        }
                                    }
                                }

                                // Reassigned after every successful file; the value depends only
                                // on the export field map, so it is the same each time.
                                config["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                // Marks this file as done; a failure in a later file resets this
                                // to false and discards all the collected records.
                                exportStatus = true;
                                // Replaced after each successful file, so with several files the
                                // message describes the last one processed.
                                output.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception eRow)
                            {
                                // The exception text becomes the detail of the message, with code
                                // 4 and a data source processing status.
                                output.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 4, eRow.Message, DATA_SOURCE_INTERNAL_NAME);
                                output.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                exportStatus = false;
                                // Leaves the file loop, so no further files are read after a row
                                // failure.
                                break;
                            }
                        }
                        else
                        {
                            // Processing stops at the first file that cannot be parsed, and the
                            // file path is included in the message so the failing file can be
                            // found.
                            output.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 4, "Could not parse the CSV file that was located at: " + file + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                            output.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            exportStatus = false;
                            break;
                        }
                    }
                }
                else
                {
                    // A missing folder is treated as a configuration problem rather than a data
                    // problem; the message text includes dataExport.sourceFileLocation.
                    output.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                    output.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    exportStatus = false;
                }
            }
            catch (Exception e)
            {
                // Catches failures outside the row loop, such as the data source cast or errors
                // from Directory.GetFiles, and reports them as incorrect configuration with code
                // 2.
                output.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 2, e.Message, DATA_SOURCE_INTERNAL_NAME);
                output.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                exportStatus = false;
            }

            //Assign the records to the output of it was successfull.
            if (exportStatus)
            {
                // Records and config are attached only here, so every error path returns the
                // document with null dataRecords and configs.
                output.dataRecords = records.ToArray();
                output.configs = config;
                output.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // The caller always receives a document; success or failure is signalled through
            // resultStatus and message rather than by an exception.
            return output;
        }
        
        /// <summary>
        /// Retrieves a list of customer account contact information from the data file.
        /// </summary>
        /// <param name="adaptor">The adaptor that the data is exported for.</param>
        /// <param name="dataExport">The preparation for the data export.</param>
        public static ESDocumentCustomerAccountContact getCustomerAccountContacts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Uses the same file walk and error handling as the address export, but row handling
            // is delegated to getESDContactRecord, and the status messages use the "Customer
            // Account Contact" label.
            ESDocumentCustomerAccountContact output = new ESDocumentCustomerAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 5, string.Empty, DATA_SOURCE_INTERNAL_NAME), null, null);
            // Passed by reference to getESDContactRecord for each row, which appends qualifying
            // contacts to it across all files.
            List<ESDRecordContact> records = new List<ESDRecordContact>();

            bool exportStatus = false;
            Dictionary<string, string> config = new Dictionary<string, string>();
            // Replaced per parsed file, exactly as in the address export, so each file's own
            // headers drive the lookups.
            Dictionary<string, int> fileColumns = new Dictionary<string, int>();

            try
            {
                // A data source that is not a CSV definition makes this cast throw, which lands in
                // the outer catch below.
                AdaptorDataSourceCSV csvDataDefinition = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;
                //Verifies the location is of a valid directory.
                if (Directory.Exists(csvDataDefinition.folderLocation))
                {
                    //Gets a list of text files from the location, that match the file location string.
                    //Squizz will only allow the File location to contain *.
                    string[] files = Directory.GetFiles(csvDataDefinition.folderLocation, dataExport.sourceFileLocation);

                    // When no file matches, the loop body never runs and the output keeps its
                    // initial unknown-error status and message.
                    foreach (string file in files)
                    {
                        string[] fileHeaders;
                        DataTable textFileData;
                        string fileParseError;

                        // Parses with the same delimiter, enclosing and escaping settings as the
                        // address export; a false result aborts all remaining files.
                        if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(csvDataDefinition.dataRowDelimiter),
                            replaceControlChars(csvDataDefinition.dataFieldDelimiter), replaceControlChars(csvDataDefinition.dataFieldEnclosingCharacter),
                            replaceControlChars(csvDataDefinition.dataFieldEscapingCharacter), true, new string[] { }, out fileHeaders, out textFileData, out fileParseError))
                        {
                            //Converts all the file headers into a number location, we use this instead of the name to do comparisons against as for 
                            //non header files, we would have to hard code the header names.
                            fileColumns = getDataColumns(fileHeaders);

                            try
                            {
                                foreach (DataRow textFileRow in textFileData.Rows)
                                {
                                    // Passing 47 selects the branch in getESDContactRecord that
                                    // requires keyCustomerAccountID; rows that do not qualify are
                                    // silently skipped.
                                    getESDContactRecord(dataExport, textFileRow, 47, fileColumns, ref records);
                                }

                                // Recomputed for each successful file from the export field map,
                                // giving the same value every time.
                                config["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                // Set for each file that finishes; a failure in any later file
                                // resets it and no records are returned.
                                exportStatus = true;
                                output.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception eRow)
                            {
                                // Any exception thrown inside getESDContactRecord ends up here and
                                // stops the loop over files.
                                output.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 4, eRow.Message, DATA_SOURCE_INTERNAL_NAME);
                                output.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                exportStatus = false;
                                break;
                            }
                        }
                        else
                        {
                            // The first unparseable file aborts the whole export, and the path of
                            // that file is placed in the message.
                            output.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 4, "Could not parse the CSV file that was located at: " + file + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                            output.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            exportStatus = false;
                            break;
                        }
                    }
                }
                else
                {
                    // Reported as incorrect configuration; processing never reaches the file loop.
                    output.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                    output.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    exportStatus = false;
                }
            }
            catch (Exception e)
            {
                // Catches errors outside the row loop, including the data source cast and file
                // listing, with code 2.
                output.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 2, e.Message, DATA_SOURCE_INTERNAL_NAME);
                output.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                exportStatus = false;
            }

            //Assign the records to the output of it was successfull.
            if (exportStatus)
            {
                // Only a fully successful run copies the collected contacts and the config into
                // the output.
                output.dataRecords = records.ToArray();
                output.configs = config;
                output.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // Errors are never rethrown; the caller reads resultStatus to tell success from
            // failure.
            return output;
        }

        /// <summary>
        /// Gets a contact record for a deliveryUnit (customer account address,supplier account address, and locations (ie. warehouses) ).
        /// </summary>
        /// <param name="dataExport">The dataExport object that holds the export, including the mappings and the data source.</param>
        /// <param name="textFileRow">The database record that is being processed.</param>
        /// <param name="esdDocumentType">The ESD Document type, ie. customer account delivery, supplier account delivery, location delivery (ie. warehouse)</param>
        /// <param name="fileColumns">The list of file column headers.</param>
        /// <param name="contacts">The pc contact list to save to.</param>
        private static void getESDContactRecord(AdaptorDataMapping dataExport, DataRow textFileRow, int esdDocumentType, Dictionary<string, int> fileColumns, ref List<ESDRecordContact> contacts)
        {
            // Built for every row but only added to the list when both the contact key and the key
            // chosen by esdDocumentType are present.
            ESDRecordContact contact = new ESDRecordContact();

            // Stays false unless the switch finds a non-blank key for the requested document type,
            // which gates everything after the key checks.
            bool addContact = false;//If we have the required fields then we can add the contact.

            // Without data for keyContactID, the switch is skipped, addContact stays false and the
            // row yields no contact.
            if (doesDataRowContainsFieldData("keyContactID", dataExport, fileColumns, textFileRow))
            {
                // The source field name is trimmed and upper-cased to match the keys in
                // fileColumns before the column position is looked up.
                contact.keyContactID = textFileRow[fileColumns[dataExport.getDataMappingSourceField("keyContactID").Trim().ToUpper()]].ToString();

                // Any value other than 47, 48 or 49 matches no case, so addContact stays false and
                // no contact is ever added for that type.
                switch (esdDocumentType)
                {
                    // Used by getCustomerAccountContacts; the contact is kept only when
                    // keyCustomerAccountID holds a non-blank value.
                    case 47:
                        if (doesDataRowContainsFieldData("keyCustomerAccountID", dataExport, fileColumns, textFileRow))
                        {
                            contact.keyCustomerAccountID = textFileRow[fileColumns[dataExport.getDataMappingSourceField("keyCustomerAccountID").Trim().ToUpper()]].ToString();
                        }
                        // IsNullOrWhiteSpace also rejects keys made only of spaces or tabs, so a
                        // value such as "  " does not produce a contact.
                        addContact = !String.IsNullOrWhiteSpace(contact.keyCustomerAccountID);
                        break;
                    // Requires a non-blank keySupplierAccountID instead of the customer account
                    // key.
                    case 48:
                        if (doesDataRowContainsFieldData("keySupplierAccountID", dataExport, fileColumns, textFileRow))
                        {
                            contact.keySupplierAccountID = textFileRow[fileColumns[dataExport.getDataMappingSourceField("keySupplierAccountID").Trim().ToUpper()]].ToString();
                        }
                        addContact = !String.IsNullOrWhiteSpace(contact.keySupplierAccountID);
                        break;
                    // Requires a non-blank keyLocationID instead of an account key.
                    case 49:
                        if (doesDataRowContainsFieldData("keyLocationID", dataExport, fileColumns, textFileRow))
                        {
                            contact.keyLocationID = textFileRow[fileColumns[dataExport.getDataMappingSourceField("keyLocationID").Trim().ToUpper()]].ToString();
                        }
                        addContact = !String.IsNullOrWhiteSpace(contact.keyLocationID);
                        break;
                }
            }

            // The contact key must also be non-empty; this check uses IsNullOrEmpty, so unlike the
            // account key check a key made only of spaces still passes.
            if (addContact && !String.IsNullOrEmpty(contact.keyContactID))
            {
                // Each optional field is copied only when its mapped column has data; fields
                // without data keep the contact's default value.
                if (doesDataRowContainsFieldData("contactCode", dataExport, fileColumns, textFileRow))
                {
                    contact.contactCode = textFileRow[fileColumns[dataExport.getDataMappingSourceField("contactCode").Trim().ToUpper()]].ToString();
                }

                if (doesDataRowContainsFieldData("title", dataExport, fileColumns, textFileRow))
                {
                    contact.title = textFileRow[fileColumns[dataExport.getDataMappingSourceField("title").Trim().ToUpper()]].ToString();
                }

                if (doesDataRowContainsFieldData("name1", dataExport, fileColumns, textFileRow))
                {
                    contact.name1 = textFileRow[fileColumns[dataExport.getDataMappingSourceField("name1").Trim().ToUpper()]].ToString();
                }

                if (doesDataRowContainsFieldData("name2", dataExport, fileColumns, textFileRow))
                {
                    contact.name2 = textFileRow[fileColumns[dataExport.getDataMappingSourceField("name2").Trim().ToUpper()]].ToString();
                }

                if (doesDataRowContainsFieldData("name3", dataExport, fileColumns, textFileRow))
                {
                    contact.name3 = textFileRow[fileColumns[dataExport.getDataMappingSourceField("name3").Trim().ToUpper()]].ToString();
                }

                if (doesDataRowContainsFieldData("email", dataExport, fileColumns, textFileRow))
                {
                    contact.email = textFileRow[fileColumns[dataExport.getDataMappingSourceField("email").Trim().ToUpper()]].ToString();
                }

                if (doesDataRowContainsFieldData("phone1", dataExport, fileColumns, textFileRow))
                {
                    contact.phone1 = textFileRow[fileColumns[dataExport.getDataMappingSourceField("phone1").Trim().ToUpper()]].ToString();
                }

                if (doesDataRowContainsFieldData("phone2", dataExport, fileColumns, textFileRow))
                {
                    contact.phone2 = textFileRow[fileColumns[dataExport.getDataMappingSourceField("phone2").Trim().ToUpper()]].ToString();
                }

                if (doesDataRowContainsFieldData("phone3", dataExport, fileColumns, textFileRow))
                {
                    contact.phone3 = textFileRow[fileColumns[dataExport.getDataMappingSourceField("phone3").Trim().ToUpper()]].ToString();
                }

                // Fax is read from the mapping's own "fax" field, so the contact and address
                // exports can point it at different columns.
                if (doesDataRowContainsFieldData("fax", dataExport, fileColumns, textFileRow))
                {
                    contact.fax = textFileRow[fileColumns[dataExport.getDataMappingSourceField("fax").Trim().ToUpper()]].ToString();
                }

                if (doesDataRowContainsFieldData("website", dataExport, fileColumns, textFileRow))
                {
                    contact.website = textFileRow[fileColumns[dataExport.getDataMappingSourceField("website").Trim().ToUpper()]].ToString();
                }

                if (doesDataRowContainsFieldData("orgName", dataExport, fileColumns, textFileRow))
                {
                    contact.orgName = textFileRow[fileColumns[dataExport.getDataMappingSourceField("orgName").Trim().ToUpper()]].ToString();
                }

                if (doesDataRowContainsFieldData("orgPosition", dataExport, fileColumns, textFileRow))
                {
                    contact.orgPosition = textFileRow[fileColumns[dataExport.getDataMappingSourceField("orgPosition").Trim().ToUpper()]].ToString();
                }

                if (doesDataRowContainsFieldData("authCode", dataExport, fileColumns, textFileRow))
                {
                    contact.authCode = textFileRow[fileColumns[dataExport.getDataMappingSourceField("authCode").Trim().ToUpper()]].ToString();
                }

                // isPrimary is only set when the field has data, so a missing column leaves it at
                // the contact's default.
                if (doesDataRowContainsFieldData("isPrimary", dataExport, fileColumns, textFileRow))
                {
                    contact.isPrimary = textFileRow[fileColumns[dataExport.getDataMappingSourceField("isPrimary").Trim().ToUpper()]].ToString();

                    // The value is normalised after it is copied: only the exact, case-sensitive
                    // "Y" is kept, and any other value such as "y", "Yes" or "1" becomes "N".
                    if (contact.isPrimary != "Y")
                    {
                        contact.isPrimary = "N";
                    }
                }

                //Add the new record to the list.
                contacts.Add(contact);
            }
        }
    }
}
