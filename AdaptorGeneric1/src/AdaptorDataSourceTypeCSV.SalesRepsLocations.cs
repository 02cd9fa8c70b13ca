/*
 * Reads sales reps, locations and location contacts from delimited text files and wraps each set
 * in an ecommerce standards document that carries a result status, a message, the records and the
 * configured field list. Each method starts from an unknown-error document and lists the files in
 * the data source folder that match the mapping's file pattern. It parses each file with the data
 * source's delimiters, resolves column positions from that file's header and turns qualifying rows
 * into records. Any failure sets an error status and message and stops at that file. Records,
 * configs and the success status reach the document only when the run ends successfully.
 * getLocations runs three passes in a fixed order (stock per location, attributes per location,
 * then the location rows), so both lookups are complete before any location record is built.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeCSV
    {
        /// <summary>
        /// Builds the sales rep document from every file matching dataExport.sourceFileLocation in
        /// the CSV folder. One record is added per row that has keySalesRepID data, and records
        /// from all matched files go into one list.
        /// </summary>
        public static ESDocumentSalesRep getSalesReps(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Starts as an unknown-error document with message code 5 and no records. It is
            // returned unchanged when no file matches the pattern, because the loop never runs and
            // success stays false.
            ESDocumentSalesRep salesRepDocument = new ESDocumentSalesRep(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                ESDocumentTypeName.SALES_REP, 5, "", DATA_SOURCE_INTERNAL_NAME), null);

            // Accumulates records across all matched files. They are copied into the document only
            // if success is still true after the loop.
            List<ESDRecordSalesRep> salesRepRecords = new List<ESDRecordSalesRep>();
            // Reused for each qualifying row; a new instance is created before the row's fields
            // are filled, so records already added are not touched.
            ESDRecordSalesRep salesRep = null;
            // Set true after each file is read completely and false on any failure. Since every
            // failure also breaks the loop, the final value tells whether every processed file
            // succeeded.
            bool success = false;
            Dictionary<string, string> dictionaryConfigs = new Dictionary<string, string>();
            // Maps an upper-cased, trimmed column header to its column index in the current file.
            // It is rebuilt for each file, so matched files may order their columns differently.
            Dictionary<string, int> dataColumnProperties = new Dictionary<string, int>();

            try
            {
                // The cast throws InvalidCastException when the mapping's data source is another
                // type, and a null source fails on the folder check. Both land in the outer catch
                // as a configuration error.
                ConnectorLibrary.AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                if (System.IO.Directory.Exists(dataSource.folderLocation))
                {
                    // sourceFileLocation is used as a search pattern, so a wildcard such as *.csv
                    // can pick up several files. Each file is processed in the order GetFiles
                    // returns them.
                    string[] fileLocations = System.IO.Directory.GetFiles(dataSource.folderLocation, dataExport.sourceFileLocation);
                    foreach (string fileLocation in fileLocations)
                    {
                        string[] dataColumns;
                        DataTable dataRecords;
                        string errorMessage;

                        // Each delimiter, enclosing and escaping setting passes through
                        // replaceControlChars before parsing. If parsing fails, the whole run
                        // stops at this file and nothing is published.
                        if (UtilsDataParserTextFile.tryParseTextFile(fileLocation, replaceControlChars(dataSource.dataRowDelimiter), replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter), replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[] { }, out dataColumns, out dataRecords, out errorMessage))
                        {
                            // Column positions come from this file's header row, so the field
                            // lookups below index rows by position rather than by name.
                            dataColumnProperties = getDataColumns(dataColumns);
                            try
                            {
                                foreach (DataRow dbRow in dataRecords.Rows)
                                {
                                    // Rows without keySalesRepID data are skipped without any
                                    // message. The key is the only field a row must have to
                                    // produce a record.
                                    if (doesDataRowContainsFieldData("keySalesRepID", dataExport, dataColumnProperties, dbRow))
                                    {
                                        salesRep = new ESDRecordSalesRep();
                                        // Each field read maps the record field name to its source
                                        // column through the mapping, trims and upper-cases it to
                                        // match the column dictionary keys, then reads that column
                                        // as text. Example: keySalesRepID mapped to ' Rep ID '
                                        // looks up 'REP ID'; if that header is at index 0, column
                                        // 0 is read.
                                        salesRep.keySalesRepID = dbRow[dataColumnProperties[dataExport.getDataMappingSourceField("keySalesRepID").Trim().ToUpper()]].ToString();

                                        // Optional fields are set only when
                                        // doesDataRowContainsFieldData passes, so missing or
                                        // unmapped fields keep the record's default value.
                                        if (doesDataRowContainsFieldData("contact", dataExport, dataColumnProperties, dbRow))
                                        {
                                            salesRep.contact = dbRow[dataColumnProperties[dataExport.getDataMappingSourceField("contact").Trim().ToUpper()]].ToString();
                                        }
                                        if (doesDataRowContainsFieldData("name", dataExport, dataColumnProperties, dbRow))
                                        {
                                            salesRep.name = dbRow[dataColumnProperties[dataExport.getDataMappingSourceField("name").Trim().ToUpper()]].ToString();
                                        }
                                        if (doesDataRowContainsFieldData("salesRepCode", dataExport, dataColumnProperties, dbRow))
                                        {
                                            salesRep.salesRepCode = dbRow[dataColumnProperties[dataExport.getDataMappingSourceField("salesRepCode").Trim().ToUpper()]].ToString();
                                        }
                                        if (doesDataRowContainsFieldData("isIndividual", dataExport, dataColumnProperties, dbRow))
                                        {
                                            // Only the exact text 'Y' gives true. Values such as
                                            // 'y', 'Yes' or '1' all give false, and a row without
                                            // this field leaves isIndividual at its default.
                                            string sIsIndividual = dbRow[dataColumnProperties[dataExport.getDataMappingSourceField("isIndividual").Trim().ToUpper()]].ToString();
                                            salesRep.isIndividual = false;
                                            if (sIsIndividual == "Y")
                                            {
                                                salesRep.isIndividual = true;
                                            }
                                        }

                                        // Duplicate keys are not merged; two rows with the same
                                        // keySalesRepID become two records.
                                        salesRepRecords.Add(salesRep);
                                    }
                                }

                                // Generated from the export field map rather than the file header,
                                // so the value is the same whichever file was read last.
                                dictionaryConfigs["dataFields"] = generateColumnList(dataExport.exportFieldMap);
                                success = true;
                                // Overwritten after each file, so a successful run's message names
                                // the last file processed.
                                salesRepDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                ESDocumentTypeName.SALES_REP, 1, fileLocation, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception eLocProcessing)
                            {
                                // Any exception while turning this file's rows into records is
                                // treated as a processing error and stops further files.
                                salesRepDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                ESDocumentTypeName.SALES_REP, 4, eLocProcessing.Message, DATA_SOURCE_INTERNAL_NAME);
                                salesRepDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                success = false;
                                // Breaking here leaves success false, so records already gathered
                                // from earlier files are not published.
                                break;
                            }
                        }
                        else
                        {
                            // Parse failures share the processing-error status used for row
                            // failures. The message names the file path.
                            salesRepDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                ESDocumentTypeName.SALES_REP, 4, "Could not parse the CSV file that was located at: " + fileLocation + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                            salesRepDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            success = false;
                            break;
                        }
                    }
                }
                else
                {
                    salesRepDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                ESDocumentTypeName.SALES_REP, 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                    // Pairs message code 2 with the configuration-error status, as the outer catch
                    // does, whereas file and row failures use code 4.
                    salesRepDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                    success = false;
                }
            }
            catch (Exception eLocProcessing)
            {
                // Catches errors outside the per-file work, such as the cast, a null data source
                // or the folder listing, and reports them as configuration errors.
                salesRepDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                ESDocumentTypeName.SALES_REP, 2, eLocProcessing.Message, DATA_SOURCE_INTERNAL_NAME);
                salesRepDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                success = false;
            }

            // Only a successful run publishes records, configs and the success status. Otherwise
            // the document keeps the error status and message set above, with no records.
            if (success)
            {
                salesRepDocument.dataRecords = salesRepRecords.ToArray();
                salesRepDocument.configs = dictionaryConfigs;
                salesRepDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            
            return salesRepDocument;
        }

        /// <summary>
        /// Builds the location document from three mappings: per-location product stock,
        /// per-location attributes, and the location rows. Stock and attributes are joined onto
        /// each location by keyLocationID, and any failure in an earlier pass prevents the later
        /// ones from running.
        /// </summary>
        public static ESDocumentLocation getLocations(AdaptorGeneric1 adaptor, AdaptorDataMapping locationExport, AdaptorDataMapping locationProductExport, AdaptorDataMapping locationAttributeExport)
        {
            // Starts as an unknown-error document with message code 5. Every failure path below
            // overwrites its status and message.
            ESDocumentLocation locDocument = new ESDocumentLocation(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                ESDocumentTypeName.LOCATION, 5, "", DATA_SOURCE_INTERNAL_NAME), null);

            List<ESDRecordLocation> locRecords = new List<ESDRecordLocation>();
            ESDRecordLocation loc = null;
            bool success = false;
            Dictionary<string, string> dictionaryConfigs = new Dictionary<string, string>();
            Dictionary<string, int> dataColumnProperties = new Dictionary<string, int>();

            // Stock records are grouped under keyLocationID exactly as read from the file, so the
            // later join is case-sensitive.
            Dictionary<string, List<ESDRecordStockQuantity>> locationProduct = new Dictionary<string, List<ESDRecordStockQuantity>>();
            Dictionary<string, List<string>> geoLocationCodes = new Dictionary<string, List<string>>();

            // Filled by getLocationAttributeRecords. The join looks up keyLocationID upper-cased,
            // so entries match only if they are keyed in upper case.
            Dictionary<string, List<ESDRecordAttributeValue>> locationAttribute = new Dictionary<string, List<ESDRecordAttributeValue>>();

            // Gates each later pass. Any stock or attribute failure clears it, so the location
            // files are then never read.
            bool bLocationProduct = true;
            try
            {
                // The stock pass runs only for a CSV stock mapping. With no stock mapping, no data
                // source or another source type, the pass is skipped, bLocationProduct stays true
                // and locations get no productStock.
                if (locationProductExport != null && locationProductExport.adaptorDataSource != null && locationProductExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                {
                    ConnectorLibrary.AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)locationProductExport.adaptorDataSource;

                    if (System.IO.Directory.Exists(dataSource.folderLocation))
                    {
                        string[] fileLocations = System.IO.Directory.GetFiles(dataSource.folderLocation, locationProductExport.sourceFileLocation);
                        // Stock rows from every matched file feed the same dictionary, so one
                        // location's stock can span several files.
                        foreach (string fileLocation in fileLocations)
                        {
                            string[] dataColumns;
                            DataTable dataRecords;
                            string errorMessage;

                            if (UtilsDataParserTextFile.tryParseTextFile(fileLocation, replaceControlChars(dataSource.dataRowDelimiter), replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter), replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[] { }, out dataColumns, out dataRecords, out errorMessage))
                            {
                                // Rebuilt from this stock file's header. The location pass later
                                // rebuilds it from each location file's header.
                                dataColumnProperties = getDataColumns(dataColumns);
                                try
                                {
                                    foreach (DataRow dbRow in dataRecords.Rows)
                                    {
                                        // A stock row needs data in both keyLocationID and
                                        // keyProductID; rows lacking either are skipped.
                                        if (doesDataRowContainsFieldData("keyLocationID", locationProductExport, dataColumnProperties, dbRow) && doesDataRowContainsFieldData("keyProductID", locationProductExport, dataColumnProperties, dbRow))
                                        {
                                            ESDRecordStockQuantity locationStock = new ESDRecordStockQuantity();

                                            string sKeyLocationID = dbRow[dataColumnProperties[locationProductExport.getDataMappingSourceField("keyLocationID").Trim().ToUpper()]].ToString();
                                            string sKeyProductID = dbRow[dataColumnProperties[locationProductExport.getDataMappingSourceField("keyProductID").Trim().ToUpper()]].ToString();

                                            // Keys that are empty or only whitespace are skipped
                                            // here as well, so no stock is filed under a blank
                                            // location.
                                            if (!String.IsNullOrWhiteSpace(sKeyLocationID) && !String.IsNullOrWhiteSpace(sKeyProductID))
                                            {
                                                locationStock.keyProductID = sKeyProductID;

                                                // Without a qtyAvailable value, the stock record
                                                // keeps its default quantity.
                                                if (doesDataRowContainsFieldData("qtyAvailable", locationProductExport, dataColumnProperties, dbRow))
                                                {
                                                    try
                                                    {
                                                        // Convert.ToDecimal parses with the current culture.
                                                        // Example: '12.50' gives 12.50, while text such as
                                                        // 'n/a' throws and is replaced by 0 below instead of
                                                        // failing the file.
                                                        locationStock.qtyAvailable = Convert.ToDecimal(dbRow[dataColumnProperties[locationProductExport.getDataMappingSourceField("qtyAvailable").Trim().ToUpper()]].ToString());
                                                    }
                                                    catch (Exception)
                                                    {
                                                        locationStock.qtyAvailable = (decimal)0.0;
                                                    }
                                                }

                                                List<ESDRecordStockQuantity> recordStock;
                                                // The first stock row for a location creates its
                                                // list. Later rows for that location, including
                                                // repeated product IDs, are appended in file order.
                                                if (locationProduct.TryGetValue(sKeyLocationID, out recordStock))
                                                {
                                                    recordStock.Add(locationStock);
                                                }
                                                else
                                                {
                                                    locationProduct.Add(sKeyLocationID, new List<ESDRecordStockQuantity> { locationStock });
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception eLocProcessing)
                                {
                                    // A failure here ends the stock pass. Through
                                    // bLocationProduct, it also skips the attribute and location
                                    // passes, leaving success false.
                                    locDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                    ESDocumentTypeName.LOCATION, 4, eLocProcessing.Message, DATA_SOURCE_INTERNAL_NAME);
                                    locDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    bLocationProduct = false;
                                    break;
                                }
                            }
                            else
                            {
                                locDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                    ESDocumentTypeName.LOCATION, 4, "Could not parse the CSV file that was located at: " + fileLocation + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                                locDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                bLocationProduct = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A missing stock folder is a configuration error and blocks the location
                        // pass just as a parse failure does.
                        locDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                    ESDocumentTypeName.LOCATION, 2, "The CSV folder directory could not be found, directory: " + locationProductExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        locDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                        bLocationProduct = false;
                    }
                }

                if (bLocationProduct)
                {
                    // Runs only after the stock pass had no failure. Its out value becomes
                    // success, which is false when attribute reading fails.
                    locationAttribute = getLocationAttributeRecords(adaptor, locationAttributeExport, out success);

                    if (!success)
                    {
                        // Reported against the attribute mapping's file pattern rather than a
                        // specific file path.
                        locDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                    ESDocumentTypeName.LOCATION, 4, "Could not parse the CSV file that was located at: " + locationAttributeExport.sourceFileLocation + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                        locDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        bLocationProduct = false;
                    }
                }

                // Location rows are read last, so both lookup dictionaries are complete before any
                // location record is built.
                if (bLocationProduct)
                {
                    // This source is cast without the type check used for the stock mapping, so a
                    // non-CSV or null source ends in the outer catch.
                    ConnectorLibrary.AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)locationExport.adaptorDataSource;

                    if (System.IO.Directory.Exists(dataSource.folderLocation))
                    {
                        // Every matched location file adds to locRecords, and each file's rows are
                        // joined against the same stock and attribute dictionaries.
                        string[] fileLocations = System.IO.Directory.GetFiles(dataSource.folderLocation, locationExport.sourceFileLocation);
                        foreach (string fileLocation in fileLocations)
                        {
                            string[] dataColumns;
                            DataTable dataRecords;
                            string errorMessage;

                            if (UtilsDataParserTextFile.tryParseTextFile(fileLocation, replaceControlChars(dataSource.dataRowDelimiter), replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter), replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[] { }, out dataColumns, out dataRecords, out errorMessage))
                            {
                                dataColumnProperties = getDataColumns(dataColumns);
                                try
                                {
                                    foreach (DataRow dbRow in dataRecords.Rows)
                                    {
                                        // A record is created for every row but added only when
                                        // the row has keyLocationID data, as sales reps are.
                                        loc = new ESDRecordLocation();
                                        if (doesDataRowContainsFieldData("keyLocationID", locationExport, dataColumnProperties, dbRow))
                                        {
                                            // keyLocationID is the join key for both the stock and
                                            // the attribute lookups below.
                                            loc.keyLocationID = dbRow[dataColumnProperties[locationExport.getDataMappingSourceField("keyLocationID").Trim().ToUpper()]].ToString();
                                            if (doesDataRowContainsFieldData("address1", locationExport, dataColumnProperties, dbRow))
                                            {
                                                loc.address1 = dbRow[dataColumnProperties[locationExport.getDataMappingSourceField("address1").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("address2", locationExport, dataColumnProperties, dbRow))
                                            {
                                                loc.address2 = dbRow[dataColumnProperties[locationExport.getDataMappingSourceField("address2").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("address3", locationExport, dataColumnProperties, dbRow))
                                            {
                                                loc.address3 = dbRow[dataColumnProperties[locationExport.getDataMappingSourceField("address3").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("region", locationExport, dataColumnProperties, dbRow))
                                            {
                                                loc.region = dbRow[dataColumnProperties[locationExport.getDataMappingSourceField("region").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("contact", locationExport, dataColumnProperties, dbRow))
                                            {
                                                loc.contact = dbRow[dataColumnProperties[locationExport.getDataMappingSourceField("contact").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("country", locationExport, dataColumnProperties, dbRow))
                                            {
                                                loc.country = dbRow[dataColumnProperties[locationExport.getDataMappingSourceField("country").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("locationName", locationExport, dataColumnProperties, dbRow))
                                            {
                                                loc.locationName = dbRow[dataColumnProperties[locationExport.getDataMappingSourceField("locationName").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("phone", locationExport, dataColumnProperties, dbRow))
                                            {
                                                loc.phone = dbRow[dataColumnProperties[locationExport.getDataMappingSourceField("phone").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("postcode", locationExport, dataColumnProperties, dbRow))
                                            {
                                                loc.postcode = dbRow[dataColumnProperties[locationExport.getDataMappingSourceField("postcode").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("locationCode", locationExport, dataColumnProperties, dbRow))
                                            {
                                                loc.locationCode = dbRow[dataColumnProperties[locationExport.getDataMappingSourceField("locationCode").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("fax", locationExport, dataColumnProperties, dbRow))
                                            {
                                                loc.fax = dbRow[dataColumnProperties[locationExport.getDataMappingSourceField("fax").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("email", locationExport, dataColumnProperties, dbRow))
                                            {
                                                loc.email = dbRow[dataColumnProperties[locationExport.getDataMappingSourceField("email").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("website", locationExport, dataColumnProperties, dbRow))
                                            {
                                                loc.website = dbRow[dataColumnProperties[locationExport.getDataMappingSourceField("website").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("locationType", locationExport, dataColumnProperties, dbRow))
                                            {
                                                loc.locationType = dbRow[dataColumnProperties[locationExport.getDataMappingSourceField("locationType").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("latitude", locationExport, dataColumnProperties, dbRow))
                                            {
                                                // Latitude and longitude have no fallback. Text that
                                                // is not a number throws and fails the file as a
                                                // processing error, unlike qtyAvailable, which falls
                                                // back to 0.
                                                loc.latitude = Convert.ToDecimal(dbRow[dataColumnProperties[locationExport.getDataMappingSourceField("latitude").Trim().ToUpper()]].ToString());
                                            }
                                            if (doesDataRowContainsFieldData("longitude", locationExport, dataColumnProperties, dbRow))
                                            {
                                                loc.longitude = Convert.ToDecimal(dbRow[dataColumnProperties[locationExport.getDataMappingSourceField("longitude").Trim().ToUpper()]].ToString());
                                            }

                                            if (doesDataRowContainsFieldData("isGeographic", locationExport, dataColumnProperties, dbRow))
                                            {
                                                string sIsGeographic = dbRow[dataColumnProperties[locationExport.getDataMappingSourceField("isGeographic").Trim().ToUpper()]].ToString();
                                                // Stored as the string 'Y' or 'N'. Any value other
                                                // than exactly 'Y', such as 'yes' or 'y', becomes
                                                // 'N'.
                                                loc.isGeographic = "N";
                                                if (sIsGeographic == "Y")
                                                {
                                                    loc.isGeographic = "Y";
                                                }
                                            }
                                            if (doesDataRowContainsFieldData("isActive", locationExport, dataColumnProperties, dbRow))
                                            {
                                                string sIsActive = dbRow[dataColumnProperties[locationExport.getDataMappingSourceField("isActive").Trim().ToUpper()]].ToString();
                                                // Same exact-'Y' rule as isGeographic. A row without
                                                // this field leaves isActive at the record's
                                                // default.
                                                loc.isActive = "N";
                                                if (sIsActive == "Y")
                                                {
                                                    loc.isActive = "Y";
                                                }
                                            }

                                            List<ESDRecordStockQuantity> recordStock = null;
                                            // Exact-case match on keyLocationID. ToArray gives
                                            // each location its own array built from the grouped
                                            // stock list.
                                            if (locationProduct.TryGetValue(loc.keyLocationID, out recordStock))
                                            {
                                                loc.productStock = recordStock.ToArray();
                                            }

                                            List<ESDRecordAttributeValue> attributes = null;
                                            // Upper-cased before lookup, unlike the stock join.
                                            // The list is assigned rather than copied, so
                                            // duplicate location rows share one attribute list.
                                            if (locationAttribute.TryGetValue(loc.keyLocationID.ToUpper(), out attributes))
                                            {
                                                loc.attributes = attributes;
                                            }

                                            // Duplicate keyLocationID rows are kept as separate
                                            // records, each with its own stock array.
                                            locRecords.Add(loc);
                                        }
                                    }

                                    // dataFields and dataFieldsLocation receive the same column
                                    // list.
                                    dictionaryConfigs["dataFields"] = generateColumnList(locationExport.exportFieldMap);
                                    dictionaryConfigs["dataFieldsLocation"] = generateColumnList(locationExport.exportFieldMap);
                                    // The stock field list is added whenever a stock mapping
                                    // exists, even if its source was not CSV and no stock was
                                    // read.
                                    if (locationProductExport != null)
                                    {
                                        dictionaryConfigs["dataFieldsLocationStock"] = generateColumnList(locationProductExport.exportFieldMap);
                                    }
                                    success = true;
                                    // Overwritten for each location file, so a successful run's
                                    // message names the last location file processed.
                                    locDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                    ESDocumentTypeName.LOCATION, 1, fileLocation, DATA_SOURCE_INTERNAL_NAME);
                                }
                                catch (Exception eLocProcessing)
                                {
                                    locDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                    ESDocumentTypeName.LOCATION, 4, eLocProcessing.Message, DATA_SOURCE_INTERNAL_NAME);
                                    locDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    success = false;
                                    // Breaking here leaves success false, so locations from
                                    // earlier files are not published.
                                    break;
                                }
                            }
                            else
                            {
                                locDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                    ESDocumentTypeName.LOCATION, 4, "Could not parse the CSV file that was located at: " + fileLocation + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                                locDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                success = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        locDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                    ESDocumentTypeName.LOCATION, 2, "The CSV folder directory could not be found, directory: " + locationExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        locDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                        success = false;
                    }
                }
            }
            catch (Exception eLocProcessing)
            {
                // Any exception that escapes the three passes, including a failed cast or folder
                // listing, is reported as a configuration error.
                locDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                    ESDocumentTypeName.LOCATION, 2, eLocProcessing.Message, DATA_SOURCE_INTERNAL_NAME);
                locDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                success = false;
            }

            // Only a run in which every pass succeeded publishes the location records, configs and
            // the success status.
            if (success)
            {
                locDocument.dataRecords = locRecords.ToArray();
                locDocument.configs = dictionaryConfigs;
                locDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return locDocument;
        }

        /// <summary>
        /// Builds the location contact document by handing each parsed row to getESDContactRecord,
        /// which receives the shared list by reference and decides whether the row adds a contact.
        /// </summary>
        public static ESDocumentLocationContact getLocationContacts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            ESDocumentLocationContact locContactDocument = new ESDocumentLocationContact(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                ESDocumentTypeName.LOCATION_CONTACT, 5, "", DATA_SOURCE_INTERNAL_NAME), null);

            // Shared by every row of every matched file through the ref argument below. It is
            // published only on success.
            List<ESDRecordContact> locContactRecords = new List<ESDRecordContact>();
            bool success = false;
            Dictionary<string, string> dictionaryConfigs = new Dictionary<string, string>();
            Dictionary<string, int> dataColumnProperties = new Dictionary<string, int>();

            try
            {
                // Same cast as the other readers: a non-CSV or null data source fails here or at
                // the folder check and is caught as a configuration error.
                ConnectorLibrary.AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                if (System.IO.Directory.Exists(dataSource.folderLocation))
                {
                    string[] fileLocations = System.IO.Directory.GetFiles(dataSource.folderLocation, dataExport.sourceFileLocation);
                    foreach (string fileLocation in fileLocations)
                    {
                        string[] dataColumns;
                        DataTable dataRecords;
                        string errorMessage;

                        if (UtilsDataParserTextFile.tryParseTextFile(fileLocation, replaceControlChars(dataSource.dataRowDelimiter), replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter), replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[] { }, out dataColumns, out dataRecords, out errorMessage))
                        {
                            // Rebuilt from each file's header before its rows are handed on, so
                            // getESDContactRecord always receives this file's column positions.
                            dataColumnProperties = getDataColumns(dataColumns);
                            try
                            {
                                foreach (DataRow dbRow in dataRecords.Rows)
                                {
                                    // Passes the list by ref so contacts accumulate across all
                                    // rows and files. The numeric argument is passed as given on
                                    // every row.
                                    getESDContactRecord(dataExport, dbRow, 49, dataColumnProperties, ref locContactRecords);
                                }

                                dictionaryConfigs["dataFields"] = generateColumnList(dataExport.exportFieldMap);
                                success = true;
                                // Unlike the other readers, the success message carries
                                // dataExport.builtDataQuery instead of the file path.
                                locContactDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                ESDocumentTypeName.LOCATION_CONTACT, 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception eLocProcessing)
                            {
                                locContactDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                ESDocumentTypeName.LOCATION_CONTACT, 4, eLocProcessing.Message, DATA_SOURCE_INTERNAL_NAME);
                                locContactDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                success = false;
                                // Breaking here leaves success false, so contacts gathered from
                                // earlier files are not published.
                                break;
                            }
                        }
                        else
                        {
                            // A parse failure stops at this file with the same processing-error
                            // status as a row failure.
                            locContactDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                ESDocumentTypeName.LOCATION_CONTACT, 4, "Could not parse the CSV file that was located at: " + fileLocation + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                            locContactDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            success = false;
                            break;
                        }
                    }
                }
                else
                {
                    locContactDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                ESDocumentTypeName.LOCATION_CONTACT, 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                    locContactDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                    success = false;
                }
            }
            catch (Exception eProcessing)
            {
                // Errors outside the per-file work, such as the cast or folder listing, are
                // reported as configuration errors.
                locContactDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                ESDocumentTypeName.LOCATION_CONTACT, 2, eProcessing.Message, DATA_SOURCE_INTERNAL_NAME);
                locContactDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                success = false;
            }

            // Only a successful run publishes the contacts, configs and the success status.
            // Otherwise the error document set above is returned with no records.
            if (success)
            {
                locContactDocument.dataRecords = locContactRecords.ToArray();
                locContactDocument.configs = dictionaryConfigs;
                locContactDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return locContactDocument;
        }
    }
}
