/*
 * Builds a product document from delimited text files in configured folders, and can attach sell
 * units read from a second set of files. The one method runs in two phases. When the sell unit
 * mapping points at a CSV source, its files are read first into a dictionary of sell unit lists
 * keyed by the upper-cased product key. Then the product mapping's files are read row by row into
 * product records, and each record picks up its sell units from that dictionary. A shared result
 * object starts as an unknown error and is overwritten at each failure or success step, while two
 * flags decide whether the product phase runs and whether records are returned. A missing folder,
 * a file the parser rejects or an exception while reading rows stops all further file processing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;

using EcommerceStandardsDocuments;

namespace AdaptorGeneric1 
{
    public partial class AdaptorDataSourceTypeCSV
    {
        /// <summary>
        /// Returns the document whether or not reading succeeded, so callers tell outcomes apart by
        /// resultStatus and message. dataRecords and configs are only filled when the whole run
        /// succeeds. sellUnitsDataExport may be null, in which case the sell unit phase is skipped.
        /// A null dataExport raises an exception inside the outer try and is reported through its
        /// catch.
        /// </summary>
        public static ESDocumentProduct getProducts(
            AdaptorGeneric1 adaptor,
            ConnectorLibrary.AdaptorDataMapping dataExport,
            ConnectorLibrary.AdaptorDataMapping sellUnitsDataExport)
        {
            // The initial status is an unknown error, and it is only replaced by success at the
            // end when bSuccess is true. So any path that neither fails explicitly nor completes a
            // product file, such as a wildcard matching no product files, returns this status and
            // message unchanged.
            ESDocumentProduct result = new ESDocumentProduct(
                ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
                ConnectorLibrary.Adaptor.setDataExportMessage(
                    adaptor.CONNECTOR_INTERNAL_NAME,
                    adaptor.CONNECTOR_EXTERNAL_NAME,
                    "Product",
                    5,
                    "",
                    DATA_SOURCE_INTERNAL_NAME),
                null,
                null);

            // Collects products from every product file in turn. It is only copied into the result
            // when the whole run succeeds, so products from files read before a later failure are
            // not returned.
            List<ESDRecordProduct> listProducts = new List<ESDRecordProduct>();
            // Reassigned to a fresh record for every qualifying row, so each list entry is a
            // separate object.
            ESDRecordProduct product = null;

            // Set true after each product file's rows are all processed, and set back to false by
            // any later failure. Its value after the last file therefore decides whether records
            // are returned. It stays false when no product file is found.
            Boolean bSuccess = false;
            // Cleared by any failure in the sell unit phase. The product phase is then skipped
            // entirely, and the sell unit error message stays in the result.
            Boolean bContinue = true;

            // Extra settings returned with the document. Only the dataFields entry is written,
            // after each successful product file.
            Dictionary<String, String> configs = new Dictionary<string, string>();
            // Maps the current file's column names to their positions. It is replaced for each
            // parsed file, so it only describes the file whose rows are being read. Lookups use
            // the trimmed, upper-cased mapped source field name, so they succeed only when the
            // keys produced by getDataColumns are in that form.
            Dictionary<String, int> fileColumnsWithIndex = new Dictionary<string, int>();
            
            //if we have a sell unit datamapping then grab from that first
            Dictionary<String, List<ESDRecordSellUnit>> productSellUnits = new Dictionary<string, List<ESDRecordSellUnit>>();

            // Catches anything not handled by the per-file catches, for example a failed cast of a
            // data source, a null mapping or an error while listing files. Such errors are
            // reported as an incorrect configuration.
            try
            {
                // The sell unit phase runs only when a sell unit mapping is given and its source
                // is of the CSV type. Otherwise it is skipped without error, the dictionary stays
                // empty and no product gets sell units.
                if (sellUnitsDataExport != null &&
                    sellUnitsDataExport.adaptorDataSource != null &&
                    sellUnitsDataExport.adaptorDataSource.dataSourceTypeID == (int)ConnectorLibrary.AdaptorDataSource.DataSourceTypes.CSV)
                {
                    // The type ID check above is what allows this cast to the CSV source type.
                    ConnectorLibrary.AdaptorDataSourceCSV ads = (ConnectorLibrary.AdaptorDataSourceCSV)sellUnitsDataExport.adaptorDataSource;

                    //get the list of files from this location that match the wildcard
                    if (Directory.Exists(ads.folderLocation))
                    {
                        // sourceFileLocation is used as a search pattern within folderLocation, so
                        // a wildcard such as *.csv can match several files. Files are read in the
                        // order returned, which decides the order in which sell units are appended
                        // to a product's list.
                        String[] sFiles = Directory.GetFiles(ads.folderLocation, sellUnitsDataExport.sourceFileLocation);

                        foreach (String file in sFiles)
                        {
                            // Parse the text file into the dataset.
                            String[] fileColumns;
                            DataTable dtFileData;
                            String parseMessage;

                            // Delimiter, enclosing and escaping settings from this data source are
                            // passed through replaceControlChars before parsing. If parsing fails,
                            // the else branch aborts the whole run rather than skipping just this
                            // file.
                            if (ConnectorLibrary.UtilsDataParserTextFile.tryParseTextFile(
                                file,
                                replaceControlChars(ads.dataRowDelimiter),
                                replaceControlChars(ads.dataFieldDelimiter),
                                replaceControlChars(ads.dataFieldEnclosingCharacter),
                                replaceControlChars(ads.dataFieldEscapingCharacter),
                                true,
                                new String[0],
                                out fileColumns,
                                out dtFileData,
                                out parseMessage))
                            {
                                //store a copy for ourselves of the columns with there index
                                fileColumnsWithIndex = getDataColumns(fileColumns);

                                // Any exception while reading this file's rows, other than the
                                // numeric conversions caught per field, marks the source as
                                // failing and ends the sell unit phase.
                                try
                                {
                                    // Every row is examined. Rows lacking either key are skipped
                                    // silently rather than failing the file.
                                    foreach (DataRow drFileData in dtFileData.Rows)
                                    {
                                        //we need these two fields at a min for a sell unit
                                        if (doesDataRowContainsFieldData("keySellUnitID", sellUnitsDataExport, fileColumnsWithIndex, drFileData) &&
                                            doesDataRowContainsFieldData("keyProductID", sellUnitsDataExport, fileColumnsWithIndex, drFileData))
                                        {
                                            // Both keys are read as raw strings, without trimming.
                                            // Only the product key is later upper-cased, and only
                                            // for grouping.
                                            String keySellUnitID = drFileData[fileColumnsWithIndex[sellUnitsDataExport.getDataMappingSourceField("keySellUnitID").Trim().ToUpper()]].ToString();
                                            String keyProductID = drFileData[fileColumnsWithIndex[sellUnitsDataExport.getDataMappingSourceField("keyProductID").Trim().ToUpper()]].ToString();

                                            // This check rejects empty and whitespace-only keys
                                            // whatever the earlier field checks accepted. For
                                            // example, a key cell holding only spaces creates no
                                            // entry.
                                            if (!String.IsNullOrWhiteSpace(keySellUnitID) && !String.IsNullOrWhiteSpace(keyProductID))
                                            {
                                                List<ESDRecordSellUnit> lstSellUnit;
                                                // A new record is made per row and stored under its
                                                // product key even when only keySellUnitID is set,
                                                // since every other field is optional. The product
                                                // key itself is not stored on the record.
                                                ESDRecordSellUnit eSDRecordSellUnit = new ESDRecordSellUnit();

                                                /*  Mandatory Fields  */
                                                /************************************************************/
                                                /*  1. keySellUnitID            (mandatory)
                                                /************************************************************/

                                                eSDRecordSellUnit.keySellUnitID = keySellUnitID;

                                                /*  Optional Fields  */
                                                /************************************************************/
                                                /*  1. baseQuantity             (mandatory)
                                                /*  2. parentQuantity           (mandatory)
                                                /*  3. minOrderQuantity             (optional)
                                                /*  4. incrementOrderQuantity       (optional)
                                                /*  5. width
                                                /*  6. packageWidth
                                                /*  7. widthUnitMeasureCode
                                                /*  8. height
                                                /*  9. packageHeight
                                                /*  10. heightUnitMeasureCode
                                                /*  11. depth
                                                /*  12. packageDepth
                                                /*  13. depthUnitMeasureCode
                                                /*  14. weight
                                                /*  15. packageWeight
                                                /*  16. weightUnitMeasureCode
                                                /*  17. sellUnitLabel
                                                /*  18. keySellUnitParentID
                                                /*  19. isPricedOffBaseUnit
                                                /************************************************************/

                                                if (doesDataRowContainsFieldData("baseQuantity", sellUnitsDataExport, fileColumnsWithIndex, drFileData))
                                                {
                                                    // Conversion failures are swallowed and leave
                                                    // baseQuantity at the record's default instead of
                                                    // failing the row. The product fields below behave
                                                    // differently and reset to 0.
                                                    try
                                                    {
                                                        // Convert.ToDecimal parses with the current culture,
                                                        // so the decimal separator expected in the file
                                                        // follows the machine settings. For example, "1.5"
                                                        // parses as 1.5 only under a culture that uses a
                                                        // point.
                                                        eSDRecordSellUnit.baseQuantity = Convert.ToDecimal(drFileData[fileColumnsWithIndex[sellUnitsDataExport.getDataMappingSourceField("baseQuantity").Trim().ToUpper()]].ToString());
                                                    }
                                                    catch
                                                    { }
                                                }

                                                // Same pattern as baseQuantity: guarded by the row
                                                // data check and tolerant of text that does not
                                                // convert.
                                                if (doesDataRowContainsFieldData("parentQuantity", sellUnitsDataExport, fileColumnsWithIndex, drFileData))
                                                {
                                                    try
                                                    {
                                                        eSDRecordSellUnit.parentQuantity = Convert.ToDecimal(drFileData[fileColumnsWithIndex[sellUnitsDataExport.getDataMappingSourceField("parentQuantity").Trim().ToUpper()]].ToString());
                                                    }
                                                    catch
                                                    { }
                                                }

                                                // From here the numeric fields are guarded only by
                                                // the mapping containing the field, not by the row
                                                // holding data. An empty cell, or a mapped column
                                                // absent from the file, makes the conversion or the
                                                // index lookup throw. The empty catch absorbs that,
                                                // so the field stays unset.
                                                if (sellUnitsDataExport.exportFieldMap.ContainsKey("minOrderQuantity"))
                                                {
                                                    try
                                                    {
                                                        // An empty string makes Convert.ToDecimal throw a
                                                        // FormatException, so an empty minOrderQuantity cell
                                                        // ends up unset rather than zero.
                                                        eSDRecordSellUnit.minOrderQuantity = Convert.ToDecimal(drFileData[fileColumnsWithIndex[sellUnitsDataExport.getDataMappingSourceField("minOrderQuantity").Trim().ToUpper()]].ToString());
                                                    }
                                                    catch
                                                    { }
                                                }

                                                // Same mapping-only guard as minOrderQuantity.
                                                if (sellUnitsDataExport.exportFieldMap.ContainsKey("incrementOrderQuantity"))
                                                {
                                                    try
                                                    {
                                                        eSDRecordSellUnit.incrementOrderQuantity = Convert.ToDecimal(drFileData[fileColumnsWithIndex[sellUnitsDataExport.getDataMappingSourceField("incrementOrderQuantity").Trim().ToUpper()]].ToString());
                                                    }
                                                    catch
                                                    { }
                                                }

                                                // width and packageWidth use the mapping-only guard.
                                                // The width unit code that follows is text and uses
                                                // the row data check instead.
                                                if (sellUnitsDataExport.exportFieldMap.ContainsKey("width"))
                                                {
                                                    try
                                                    {
                                                        eSDRecordSellUnit.width = Convert.ToDecimal(drFileData[fileColumnsWithIndex[sellUnitsDataExport.getDataMappingSourceField("width").Trim().ToUpper()]].ToString());
                                                    }
                                                    catch
                                                    { }
                                                }

                                                if (sellUnitsDataExport.exportFieldMap.ContainsKey("packageWidth"))
                                                {
                                                    try
                                                    {
                                                        eSDRecordSellUnit.packageWidth = Convert.ToDecimal(drFileData[fileColumnsWithIndex[sellUnitsDataExport.getDataMappingSourceField("packageWidth").Trim().ToUpper()]].ToString());
                                                    }
                                                    catch
                                                    { }
                                                }

                                                // Unit measure codes are copied as text with no
                                                // conversion, so their content is never rejected.
                                                if (doesDataRowContainsFieldData("widthUnitMeasureCode", sellUnitsDataExport, fileColumnsWithIndex, drFileData))
                                                {
                                                    eSDRecordSellUnit.widthUnitMeasureCode = drFileData[fileColumnsWithIndex[sellUnitsDataExport.getDataMappingSourceField("widthUnitMeasureCode").Trim().ToUpper()]].ToString();
                                                }

                                                // height, packageHeight, depth, packageDepth, weight
                                                // and packageWeight all repeat the pattern used for
                                                // width.
                                                if (sellUnitsDataExport.exportFieldMap.ContainsKey("height"))
                                                {
                                                    try
                                                    {
                                                        eSDRecordSellUnit.height = Convert.ToDecimal(drFileData[fileColumnsWithIndex[sellUnitsDataExport.getDataMappingSourceField("height").Trim().ToUpper()]].ToString());
                                                    }
                                                    catch
                                                    { }
                                                }


                                                if (sellUnitsDataExport.exportFieldMap.ContainsKey("packageHeight"))
                                                {
                                                    try
                                                    {
                                                        eSDRecordSellUnit.packageHeight = Convert.ToDecimal(drFileData[fileColumnsWithIndex[sellUnitsDataExport.getDataMappingSourceField("packageHeight").Trim().ToUpper()]].ToString());
                                                    }
                                                    catch
                                                    { }
                                                }

                                                // Copied as read, including its original letter
                                                // case.
                                                if (doesDataRowContainsFieldData("heightUnitMeasureCode", sellUnitsDataExport, fileColumnsWithIndex, drFileData))
                                                {
                                                    eSDRecordSellUnit.heightUnitMeasureCode = drFileData[fileColumnsWithIndex[sellUnitsDataExport.getDataMappingSourceField("heightUnitMeasureCode").Trim().ToUpper()]].ToString();
                                                }

                                                if (sellUnitsDataExport.exportFieldMap.ContainsKey("depth"))
                                                {
                                                    try
                                                    {
                                                        eSDRecordSellUnit.depth = Convert.ToDecimal(drFileData[fileColumnsWithIndex[sellUnitsDataExport.getDataMappingSourceField("depth").Trim().ToUpper()]].ToString());
                                                    }
                                                    catch
                                                    { }
                                                }


                                                if (sellUnitsDataExport.exportFieldMap.ContainsKey("packageDepth"))
                                                {
                                                    try
                                                    {
                                                        eSDRecordSellUnit.packageDepth = Convert.ToDecimal(drFileData[fileColumnsWithIndex[sellUnitsDataExport.getDataMappingSourceField("packageDepth").Trim().ToUpper()]].ToString());
                                                    }
                                                    catch
                                                    { }
                                                }

                                                // Depth unit code is text and therefore guarded by
                                                // the row data check, unlike the numeric depth
                                                // fields above it.
                                                if (doesDataRowContainsFieldData("depthUnitMeasureCode", sellUnitsDataExport, fileColumnsWithIndex, drFileData))
                                                {
                                                    eSDRecordSellUnit.depthUnitMeasureCode = drFileData[fileColumnsWithIndex[sellUnitsDataExport.getDataMappingSourceField("depthUnitMeasureCode").Trim().ToUpper()]].ToString();
                                                }

                                                if (sellUnitsDataExport.exportFieldMap.ContainsKey("weight"))
                                                {
                                                    try
                                                    {
                                                        eSDRecordSellUnit.weight = Convert.ToDecimal(drFileData[fileColumnsWithIndex[sellUnitsDataExport.getDataMappingSourceField("weight").Trim().ToUpper()]].ToString());
                                                    }
                                                    catch
                                                    { }
                                                }
                                                
                                                // Last numeric sell unit field. Like the others, it
                                                // is left unset when its text does not convert.
                                                if (sellUnitsDataExport.exportFieldMap.ContainsKey("packageWeight"))
                                                {
                                                    try
                                                    {
                                                        eSDRecordSellUnit.packageWeight = Convert.ToDecimal(drFileData[fileColumnsWithIndex[sellUnitsDataExport.getDataMappingSourceField("packageWeight").Trim().ToUpper()]].ToString());
                                                    }
                                                    catch
                                                    { }
                                                }

                                                if (doesDataRowContainsFieldData("weightUnitMeasureCode", sellUnitsDataExport, fileColumnsWithIndex, drFileData))
                                                {
                                                    eSDRecordSellUnit.weightUnitMeasureCode = drFileData[fileColumnsWithIndex[sellUnitsDataExport.getDataMappingSourceField("weightUnitMeasureCode").Trim().ToUpper()]].ToString();
                                                }

                                                // Label text is stored exactly as read.
                                                if (doesDataRowContainsFieldData("sellUnitLabel", sellUnitsDataExport, fileColumnsWithIndex, drFileData))
                                                {
                                                    eSDRecordSellUnit.sellUnitLabel = drFileData[fileColumnsWithIndex[sellUnitsDataExport.getDataMappingSourceField("sellUnitLabel").Trim().ToUpper()]].ToString();
                                                }

                                                // The parent sell unit key is copied as text. It is
                                                // not checked against other sell unit keys read so
                                                // far.
                                                if (doesDataRowContainsFieldData("keySellUnitParentID", sellUnitsDataExport, fileColumnsWithIndex, drFileData))
                                                {
                                                    eSDRecordSellUnit.keySellUnitParentID = drFileData[fileColumnsWithIndex[sellUnitsDataExport.getDataMappingSourceField("keySellUnitParentID").Trim().ToUpper()]].ToString();
                                                }

                                                if (doesDataRowContainsFieldData("isPricedOffBaseUnit", sellUnitsDataExport, fileColumnsWithIndex, drFileData))
                                                {
                                                    String isPricedOffBaseUnit = drFileData[fileColumnsWithIndex[sellUnitsDataExport.getDataMappingSourceField("isPricedOffBaseUnit").Trim().ToUpper()]].ToString();
                                                    // Defaults to "N" before the comparison, so only an
                                                    // exact upper-case "Y" gives "Y". Values such as "y"
                                                    // or "yes" become "N". When the row holds no data
                                                    // for this field, the property is left unset rather
                                                    // than "N".
                                                    eSDRecordSellUnit.isPricedOffBaseUnit = "N";

                                                    if (isPricedOffBaseUnit == "Y")
                                                    {
                                                        eSDRecordSellUnit.isPricedOffBaseUnit = "Y";
                                                    }
                                                }

                                                // Sell units are grouped by the upper-cased product
                                                // key, so rows for "abc" and "ABC" land in the same
                                                // list. A repeated sell unit key is appended again,
                                                // not merged.
                                                if (productSellUnits.TryGetValue(keyProductID.ToUpper(), out lstSellUnit))
                                                {
                                                    lstSellUnit.Add(eSDRecordSellUnit);
                                                }
                                                else
                                                {
                                                    // The first sell unit seen for this product starts
                                                    // its list.
                                                    productSellUnits.Add(keyProductID.ToUpper(), new List<ESDRecordSellUnit>() { eSDRecordSellUnit });
                                                }
                                            }
                                        }
                                    }

                                }
                                catch (Exception e)
                                {
                                    // The exception text becomes the message detail. Sell units
                                    // already collected stay in the dictionary but are never used,
                                    // because the product phase is skipped.
                                    result.message = ConnectorLibrary.Adaptor.setDataExportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME,
                                        adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Product",
                                        4,
                                        e.Message,
                                        DATA_SOURCE_INTERNAL_NAME);
                                    result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                    // break leaves the file loop, so files after this one are not
                                    // read.
                                    bContinue = false;
                                    break;
                                }
                            }
                            else
                            {
                                // A file the parser rejects stops the sell unit phase at that file
                                // and, through bContinue, stops the product phase as well.
                                result.message = ConnectorLibrary.Adaptor.setDataExportMessage(
                                    adaptor.CONNECTOR_INTERNAL_NAME,
                                    adaptor.CONNECTOR_EXTERNAL_NAME,
                                    "Product",
                                    4,
                                    "Could not parse the CSV file that was located at: " + file + " aborted processing any more files.",
                                    DATA_SOURCE_INTERNAL_NAME);
                                result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                bContinue = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A missing sell unit folder is reported as a configuration error and
                        // blocks the product phase, even when product files exist.
                        result.message = ConnectorLibrary.Adaptor.setDataExportMessage(
                            adaptor.CONNECTOR_INTERNAL_NAME,
                            adaptor.CONNECTOR_EXTERNAL_NAME,
                            "Product",
                            2,
                            "The CSV folder directory could not be found, directory: " + ads.folderLocation,
                            DATA_SOURCE_INTERNAL_NAME);
                        result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                        bContinue = false;
                    }

                }

                // Reached after a completed sell unit phase, or when that phase was skipped.
                if (bContinue)
                {
                    // Unlike the sell unit source, this one is cast without a type check. A source
                    // of another type throws InvalidCastException, which the outer catch reports
                    // as an incorrect configuration.
                    ConnectorLibrary.AdaptorDataSourceCSV ads = (ConnectorLibrary.AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                    //get the list of files from this location that match the wildcard
                    if (Directory.Exists(ads.folderLocation))
                    {
                        // Same wildcard lookup as the sell unit phase. When no file matches, the
                        // loop never runs and bSuccess stays false, so the result keeps its
                        // unknown error status.
                        String[] sFiles = Directory.GetFiles(ads.folderLocation, dataExport.sourceFileLocation);

                        foreach (String file in sFiles)
                        {
                            // Parse the text file into the dataset.
                            String[] fileColumns;
                            DataTable dtFileData;
                            String parseMessage;

                            // Parsed with the product source's own delimiter settings, which may
                            // differ from the sell unit source's. The column index map is rebuilt
                            // from this file's columns before any row is read.
                            if (ConnectorLibrary.UtilsDataParserTextFile.tryParseTextFile(
                                file,
                                replaceControlChars(ads.dataRowDelimiter),
                                replaceControlChars(ads.dataFieldDelimiter),
                                replaceControlChars(ads.dataFieldEnclosingCharacter),
                                replaceControlChars(ads.dataFieldEscapingCharacter),
                                true,
                                new String[0],
                                out fileColumns,
                                out dtFileData,
                                out parseMessage))
                            {

                                //store a copy for ourselves of the columns with there index
                                fileColumnsWithIndex = getDataColumns(fileColumns);

                                // Wraps both the row loop and the success bookkeeping for this
                                // file, so a failure on any row ends the run with no records
                                // returned.
                                try
                                {
                                    // Rows are skipped when the row data check fails for the
                                    // product key. Every other row produces exactly one product,
                                    // so a key repeated across rows or files yields repeated
                                    // products.
                                    foreach (DataRow drFileData in dtFileData.Rows)
                                    {
                                        if (doesDataRowContainsFieldData("keyProductID", dataExport, fileColumnsWithIndex, drFileData))
                                        {
                                            // keyProductID is stored without trimming or case
                                            // change. Only the sell unit lookup below upper-cases
                                            // it.
                                            product = new ESDRecordProduct();

                                            /*  Mandatory Fields  */
                                            product.keyProductID = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("keyProductID").Trim().ToUpper()]].ToString();

                                            /*  Optional Fields  */
                                            if (doesDataRowContainsFieldData("productCode", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                // Text fields from here on are copied verbatim when
                                                // the row holds data for them, and stay unset
                                                // otherwise.
                                                product.productCode = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("productCode").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("productSearchCode", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.productSearchCode = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("productSearchCode").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("name", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.name = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("name").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("barcode", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.barcode = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("barcode").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("barcodeInner", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.barcodeInner = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("barcodeInner").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("description1", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.description1 = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("description1").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("description2", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.description2 = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("description2").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("description3", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.description3 = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("description3").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("description4", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.description4 = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("description4").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("metaTitle", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.metaTitle = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("metaTitle").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("metaDescription", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.metaDescription = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("metaDescription").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("metaKeywords", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.metaKeywords = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("metaKeywords").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("productClass", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.productClass = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("productClass").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("unit", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.unit = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("unit").Trim().ToUpper()]].ToString();
                                            }
                                            // Numeric product fields reset to 0 when the text does
                                            // not convert, unlike sell unit fields, which stay
                                            // unset. For example, "n/a" gives a packQuantity of 0.
                                            if (doesDataRowContainsFieldData("packQuantity", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                try
                                                {
                                                    product.packQuantity = Convert.ToDecimal(drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("packQuantity").Trim().ToUpper()]].ToString());
                                                }
                                                catch (Exception)
                                                {
                                                    product.packQuantity = 0;
                                                }
                                            }
                                            if (doesDataRowContainsFieldData("packUnit", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.packUnit = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("packUnit").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("weightUnitMeasureCode", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.weightUnitMeasureCode = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("weightUnitMeasureCode").Trim().ToUpper()]].ToString();
                                            }
                                            // The same convert-or-zero rule applies to weight and,
                                            // below, to width, height, depth, averageCost and the
                                            // stock quantities.
                                            if (doesDataRowContainsFieldData("weight", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                try
                                                {
                                                    product.weight = Convert.ToDecimal(drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("weight").Trim().ToUpper()]].ToString());
                                                }
                                                catch (Exception)
                                                {
                                                    product.weight = 0;
                                                }
                                            }
                                            if (doesDataRowContainsFieldData("widthUnitMeasureCode", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.widthUnitMeasureCode = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("widthUnitMeasureCode").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("width", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                try
                                                {
                                                    product.width = Convert.ToDecimal(drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("width").Trim().ToUpper()]].ToString());
                                                }
                                                catch (Exception)
                                                {
                                                    product.width = 0;
                                                }
                                            }
                                            if (doesDataRowContainsFieldData("heightUnitMeasureCode", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.heightUnitMeasureCode = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("heightUnitMeasureCode").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("height", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                try
                                                {
                                                    product.height = Convert.ToDecimal(drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("height").Trim().ToUpper()]].ToString());
                                                }
                                                catch (Exception)
                                                {
                                                    product.height = 0;
                                                }
                                            }
                                            if (doesDataRowContainsFieldData("depthUnitMeasureCode", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.depthUnitMeasureCode = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("depthUnitMeasureCode").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("depth", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                try
                                                {
                                                    product.depth = Convert.ToDecimal(drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("depth").Trim().ToUpper()]].ToString());
                                                }
                                                catch (Exception)
                                                {
                                                    product.depth = 0;
                                                }
                                            }
                                            // averageCost uses the current culture, like the other
                                            // decimal conversions.
                                            if (doesDataRowContainsFieldData("averageCost", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                try
                                                {
                                                    product.averageCost = Convert.ToDecimal(drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("averageCost").Trim().ToUpper()]].ToString());
                                                }
                                                catch (Exception)
                                                {
                                                    product.averageCost = 0;
                                                }
                                            }
                                            if (doesDataRowContainsFieldData("warehouse", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.warehouse = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("warehouse").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("supplier", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.supplier = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("supplier").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("brand", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.brand = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("brand").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("deliveryTimeNoStock", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.deliveryTimeNoStock = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("deliveryTimeNoStock").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("deliveryTimeInStock", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.deliveryTimeInStock = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("deliveryTimeInStock").Trim().ToUpper()]].ToString();
                                            }
                                            // A stock quantity that does not convert becomes 0,
                                            // which a consumer cannot tell apart from a real zero.
                                            if (doesDataRowContainsFieldData("stockQuantity", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                try
                                                {
                                                    product.stockQuantity = Convert.ToDecimal(drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("stockQuantity").Trim().ToUpper()]].ToString());
                                                }
                                                catch (Exception)
                                                {
                                                    product.stockQuantity = 0;
                                                }
                                            }
                                            if (doesDataRowContainsFieldData("stockNoneQuantity", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                try
                                                {
                                                    product.stockNoneQuantity = Convert.ToDecimal(drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("stockNoneQuantity").Trim().ToUpper()]].ToString());
                                                }
                                                catch (Exception)
                                                {
                                                    product.stockNoneQuantity = 0;
                                                }
                                            }
                                            if (doesDataRowContainsFieldData("stockLowQuantity", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                try
                                                {
                                                    product.stockLowQuantity = Convert.ToDecimal(drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("stockLowQuantity").Trim().ToUpper()]].ToString());
                                                }
                                                catch (Exception)
                                                {
                                                    product.stockLowQuantity = 0;
                                                }
                                            }

                                            // Accepts either a whole number, stored unchanged as
                                            // milliseconds since 1970-01-01, or any text
                                            // DateTime.Parse understands.
                                            if (doesDataRowContainsFieldData("stockAvailableSinceDate", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                String value = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("stockAvailableSinceDate").Trim().ToUpper()]].ToString();
                                                Int64 iValue = 0;
                                                // Int64.TryParse runs first, so a date written only
                                                // as digits, such as 20200101, is taken as a raw
                                                // millisecond count rather than a calendar date.
                                                // Negative numbers are accepted as well.
                                                if (Int64.TryParse(value, out iValue))
                                                {
                                                    product.stockAvailableSinceDate = iValue;
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        // DateTime.Parse uses the current culture, so the
                                                        // day and month order in the file follows the
                                                        // machine settings.
                                                        DateTime dtValue = DateTime.Parse(value);
                                                        // Converts to milliseconds since 1970-01-01,
                                                        // truncating any fraction. For example, "1970-01-02"
                                                        // gives 86,400,000. The subtraction ignores the
                                                        // parsed value's kind, so no time zone adjustment is
                                                        // made.
                                                        product.stockAvailableSinceDate = (Int64)(dtValue - new DateTime(1970, 1, 1)).TotalMilliseconds;
                                                    }
                                                    catch
                                                    {
                                                        // Unparseable text falls back to the milliseconds
                                                        // between 1970-01-01 and 9999-12-12 instead of
                                                        // leaving the field unset.
                                                        product.stockAvailableSinceDate = (Int64)(new DateTime(9999, 12, 12) - new DateTime(1970, 1, 1)).TotalMilliseconds;
                                                    }
                                                }
                                            }

                                            if (doesDataRowContainsFieldData("isPriceTaxInclusive", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                String value = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("isPriceTaxInclusive").Trim().ToUpper()]].ToString();

                                                // Same rule as isPricedOffBaseUnit: only an exact
                                                // "Y" stays "Y", and everything else becomes "N".
                                                product.isPriceTaxInclusive = "N";
                                                if (value == "Y")
                                                {
                                                    product.isPriceTaxInclusive = "Y";
                                                }
                                            }
                                            if (doesDataRowContainsFieldData("keyTaxcodeID", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.keyTaxcodeID = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("keyTaxcodeID").Trim().ToUpper()]].ToString();
                                            }
                                            // The product's own sell unit key is copied as text.
                                            // It is not matched against the sell units attached
                                            // below.
                                            if (doesDataRowContainsFieldData("keySellUnitID", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                product.keySellUnitID = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("keySellUnitID").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("isKitted", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                String value = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("isKitted").Trim().ToUpper()]].ToString();

                                                // isKitted and kitProductsSetPrice both use the
                                                // exact "Y" rule, each defaulting to "N".
                                                product.isKitted = "N";
                                                if (value == "Y")
                                                {
                                                    product.isKitted = "Y";
                                                }
                                            }
                                            if (doesDataRowContainsFieldData("kitProductsSetPrice", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                String value = drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("kitProductsSetPrice").Trim().ToUpper()]].ToString();

                                                product.kitProductsSetPrice = "N";
                                                if (value == "Y")
                                                {
                                                    product.kitProductsSetPrice = "Y";
                                                }
                                            }
                                            if (doesDataRowContainsFieldData("ordering", dataExport, fileColumnsWithIndex, drFileData))
                                            {
                                                try
                                                {
                                                    // Convert.ToInt32 rejects decimal text such as "2.5"
                                                    // as well as empty cells, and ordering then becomes
                                                    // 0.
                                                    product.ordering = Convert.ToInt32(drFileData[fileColumnsWithIndex[dataExport.getDataMappingSourceField("ordering").Trim().ToUpper()]].ToString());
                                                }
                                                catch (Exception)
                                                {
                                                    product.ordering = 0;
                                                }
                                            }

                                            // All sell units were loaded before this phase, so
                                            // this lookup sees the full set regardless of product
                                            // file order.
                                            List<ESDRecordSellUnit> lstSellUnit = null;

                                            // Matching ignores case because both sides are
                                            // upper-cased, so a product key "abc" picks up sell
                                            // units stored under "ABC". Products with no match
                                            // leave sellUnits unset.
                                            if (productSellUnits.TryGetValue(product.keyProductID.ToUpper(), out lstSellUnit))
                                            {
                                                // ToArray copies the list, so two product rows with
                                                // the same key each get their own array.
                                                product.sellUnits = lstSellUnit.ToArray();
                                            }

                                            // Added whether or not any sell unit matched.
                                            listProducts.Add(product);
                                        }
                                    }

                                    // Written after every product file, each time with the same
                                    // value built from the product mapping.
                                    configs["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                    // Marks this file as done. A failure in a later file sets it
                                    // back to false.
                                    bSuccess = true;

                                    // On success the message detail is the mapping's
                                    // builtDataQuery. The message from the last file processed is
                                    // the one returned.
                                    result.message = ConnectorLibrary.Adaptor.setDataExportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME,
                                        adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Product",
                                        1,
                                        dataExport.builtDataQuery,
                                        DATA_SOURCE_INTERNAL_NAME);

                                }
                                catch (Exception edata)
                                {
                                    // Errors while reading a product file's rows replace the
                                    // message with the exception text and mark the source as
                                    // failing.
                                    result.message = ConnectorLibrary.Adaptor.setDataExportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME,
                                        adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Product",
                                        4,
                                        edata.Message,
                                        DATA_SOURCE_INTERNAL_NAME);
                                    result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                    // Products from earlier files stay in listProducts but are not
                                    // returned, since bSuccess now stays false.
                                    bSuccess = false;
                                    break;
                                }
                            }
                            else
                            {
                                // A product file the parser rejects ends the run, even when
                                // earlier files succeeded.
                                result.message = ConnectorLibrary.Adaptor.setDataExportMessage(
                                    adaptor.CONNECTOR_INTERNAL_NAME,
                                    adaptor.CONNECTOR_EXTERNAL_NAME,
                                    "Product",
                                    4,
                                    "Could not parse the CSV file that was located at: " + file + " aborted processing any more files.",
                                    DATA_SOURCE_INTERNAL_NAME);
                                result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                bSuccess = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A missing product folder is reported as a configuration error, and
                        // listProducts stays empty.
                        result.message = ConnectorLibrary.Adaptor.setDataExportMessage(
                            adaptor.CONNECTOR_INTERNAL_NAME,
                            adaptor.CONNECTOR_EXTERNAL_NAME,
                            "Product",
                            2,
                            "The CSV folder directory could not be found, directory: " + ads.folderLocation,
                            DATA_SOURCE_INTERNAL_NAME);
                        result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                        bSuccess = false;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions outside the per-file catches are reported as configuration problems,
                // with the raw exception text as detail.
                result.message = ConnectorLibrary.Adaptor.setDataExportMessage(
                    adaptor.CONNECTOR_INTERNAL_NAME,
                    adaptor.CONNECTOR_EXTERNAL_NAME,
                    "Product",
                    2,
                    e.Message,
                    DATA_SOURCE_INTERNAL_NAME);
                result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                bSuccess = false;
            }

            // Only a fully successful run attaches records and configs. On every failure path,
            // dataRecords and configs are not assigned here.
            if (bSuccess)
            {
                // An empty array is returned when files were read but no row produced a product.
                result.dataRecords = listProducts.ToArray();

                result.configs = configs;

                //assume the result is success if it hasn't been changed but the bSuccess flag has been set
                result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
            }

            // The same object is returned on every path, and its status tells success apart from
            // the various failures.
            return result;
        }
    }
}
