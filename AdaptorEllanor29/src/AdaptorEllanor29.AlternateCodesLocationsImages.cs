/*
 * Reads three kinds of catalogue data from the accounting system over ODBC and returns each as an
 * ecommerce standards document: alternate product codes, locations with the stock held at each,
 * and product images. Every method follows the same path. It starts with a document preset to an
 * unknown-error result and looks up its named data mappings in adaptorDataMappingList. It runs
 * each mapping's built query and copies columns through the mapping's field aliases. Only a read
 * that finishes fully replaces the records, configs, status and message with a success result.
 * Failures map to three statuses: incorrect configuration when a required query is missing, a
 * processing error while reading, and a missing connection when opening or closing fails.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorEllanor29
{
    public partial class AdaptorEllanor29 : Adaptor
    {
        /// <summary>
        /// Retrieves the products alternative codes from the accounting system.
        /// </summary>
        /// <returns>A ESDocumentAlternateCode document containing all the alternate codes present in the accounting system.</returns>
        public override ESDocumentAlternateCode getProductAlternateCodes()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get Product Alternate Codes in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);
            // The document starts as an unknown error with no records and null configs. Each
            // failure branch below overwrites only the message and status, and only the isSuccess
            // block at the end puts data in, so failed calls return an empty record array.
            ESDocumentAlternateCode esdocument = new ESDocumentAlternateCode(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain Product Alternate Codes from the accounting system. Please inform us of this issue.", new ESDRecordAlternateCode[] { }, null);

            // Keyed by the pair (keyProductID, alternateCode) so that the same code returned by
            // more than one of the three queries ends up as one record with merged flags. Tuple
            // keys compare by value, so two separately built tuples with equal strings hit the
            // same entry.
            Dictionary<Tuple<string, string>, ESDRecordAlternateCode> dataRecordsUnique = new Dictionary<Tuple<string, string>, ESDRecordAlternateCode>();
            // Reused for each row; every accepted row gets a fresh instance, so records already
            // stored in the dictionary are not overwritten.
            ESDRecordAlternateCode dataRecord = null;
            bool isSuccess = false;
            // Attached to the document only on success; it tells the receiver which fields the
            // records carry.
            Dictionary<string, string> configs = new Dictionary<string, string>();
            // Each of the three mappings may be absent from the list, and they stay null in that
            // case; the check below then treats the export as not configured.
            AdaptorDataMapping productAlternateCode = null;
            AdaptorDataMapping productAlternateSupplierCode = null;
            AdaptorDataMapping productAlternateUseCode = null;
            if (adaptorDataMappingList.ContainsKey("productalternatecode"))
            {
                productAlternateCode = adaptorDataMappingList["productalternatecode"];
            }
            if (adaptorDataMappingList.ContainsKey("productalternatesuppliercode"))
            {
                productAlternateSupplierCode = adaptorDataMappingList["productalternatesuppliercode"];
            }
            if (adaptorDataMappingList.ContainsKey("productalternateusecode"))
            {
                productAlternateUseCode = adaptorDataMappingList["productalternateusecode"];
            }
            // All three mappings must exist and have a non-empty built query. If any one is
            // missing, no query runs at all, and the configuration-error status is returned
            // instead of a partial result.
            if (productAlternateCode != null && productAlternateCode.builtDataQuery.Length > 0 && productAlternateSupplierCode != null && productAlternateSupplierCode.builtDataQuery.Length > 0 && productAlternateUseCode != null && productAlternateUseCode.builtDataQuery.Length > 0)
            {
                // The outer try catches failures in building the connection string, opening the
                // connection and closing it. The inner try catches failures while running the
                // queries and reading rows.
                try
                {
                    {
                        // The connection string comes from the shared helper and the adaptor
                        // properties, so all three queries run on this one open connection.
                        string databaseConnectionString = getDatabaseConnectionString(this.properties);
                        OdbcConnection connection = new OdbcConnection(databaseConnectionString);
                        connection.Open();
                        // If any query or row conversion throws, the catch below logs it and sets
                        // the processing status. isSuccess stays false, so rows gathered from
                        // earlier queries are discarded rather than returned in part.
                        try {

                            // Loop through Product Codes, Product Use Codes, Product Supplier Codes
                            for (int i = 0; i < 3; i++) {                                 
                                // The loop index picks the mapping: 0 is the product code query, 1
                                // the supplier code query and 2 the use code query. The flags are
                                // merged with OR below, so this order does not change the final
                                // flags on any record.
                                AdaptorDataMapping tempAdaptorDataMapping;
                                if (i==1) {
                                    tempAdaptorDataMapping = productAlternateSupplierCode;
                                } else if (i==2) {
                                    tempAdaptorDataMapping = productAlternateUseCode;
                                } else {
                                    tempAdaptorDataMapping = productAlternateCode;
                                }
                                
                                // Each query uses the same connection in turn, and its reader is
                                // read to the end before the next iteration starts.
                                OdbcCommand command = new OdbcCommand(tempAdaptorDataMapping.builtDataQuery, connection);
                                OdbcDataReader reader = command.ExecuteReader();
                                while (reader.Read())
                                {
                                    // Rows whose product ID or alternate code is database null are
                                    // skipped entirely; both values are trimmed before they are
                                    // used as the key.
                                    if (reader[tempAdaptorDataMapping.getDataMappingFieldAlias("keyProductID")] != DBNull.Value && reader[tempAdaptorDataMapping.getDataMappingFieldAlias("alternateCode")] != DBNull.Value)
                                    {
                                        dataRecord = new ESDRecordAlternateCode();
                                        dataRecord.keyProductID = reader[tempAdaptorDataMapping.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                        dataRecord.alternateCode = reader[tempAdaptorDataMapping.getDataMappingFieldAlias("alternateCode")].ToString().Trim();

                                        // A flag is read only when this mapping exports it and the
                                        // column is not null. A mapping that does not export a
                                        // flag leaves it unset, and the step below turns it into
                                        // "N".
                                        if (tempAdaptorDataMapping.exportFieldMap.ContainsKey("isUseCode") && reader[tempAdaptorDataMapping.getDataMappingFieldAlias("isUseCode")] != DBNull.Value)
                                        {
                                            dataRecord.isUseCode = reader[tempAdaptorDataMapping.getDataMappingFieldAlias("isUseCode")].ToString().Trim();
                                        }
                                        if (tempAdaptorDataMapping.exportFieldMap.ContainsKey("isSupplierCode") && reader[tempAdaptorDataMapping.getDataMappingFieldAlias("isSupplierCode")] != DBNull.Value)
                                        {
                                            dataRecord.isSupplierCode = reader[tempAdaptorDataMapping.getDataMappingFieldAlias("isSupplierCode")].ToString().Trim();
                                        }

                                        // Normalises both flags to exactly "Y" or "N". The
                                        // comparison is ordinal and case-sensitive on the trimmed
                                        // value, so null, "y", "1" or "Yes" all become "N".
                                        if (dataRecord.isUseCode != "Y") {
                                            dataRecord.isUseCode = "N";
                                        }
                                        if (dataRecord.isSupplierCode != "Y") {
                                            dataRecord.isSupplierCode = "N";
                                        }

                                        // For example, product "P1" with code "ABC" comes back
                                        // from the code query with N/N and from the supplier query
                                        // with isSupplierCode "Y". Both rows give the same key, so
                                        // the result is one record with isUseCode "N" and
                                        // isSupplierCode "Y".
                                        Tuple<string, string> tupleKey = new Tuple<string, string>(dataRecord.keyProductID, dataRecord.alternateCode);

                                        // For a duplicate pair, the stored record is kept and its
                                        // flags can only be raised to "Y", never lowered back to
                                        // "N". The new record is dropped.
                                        if (dataRecordsUnique.ContainsKey(tupleKey)) { 
                                            ESDRecordAlternateCode dataRecordExisting = dataRecordsUnique[tupleKey];
                                            if (dataRecord.isUseCode == "Y") {
                                                dataRecordExisting.isUseCode = "Y";
                                            }
                                            if (dataRecord.isSupplierCode == "Y") {
                                                dataRecordExisting.isSupplierCode = "Y";
                                            }
                                        } else {
                                            dataRecordsUnique.Add(tupleKey, dataRecord);
                                        }
                                    }                                        
                                }
                                // Logged once per query, with that query's text as the detail.
                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product Alternate Code data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", tempAdaptorDataMapping.builtDataQuery, MessageLogEvent.DEBUG);
                            }
                            // This field list is fixed here rather than built from a mapping,
                            // because records merged from three mappings always carry these four
                            // fields after normalisation.
                            configs.Add("dataFields", "keyProductID,alternateCode,isUseCode,isSupplierCode");
                            // Set only after all three queries have been read without an
                            // exception.
                            isSuccess = true;
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product Alternate Codes data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", "", MessageLogEvent.DEBUG);
                        }
                        catch (Exception ex)
                        {
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Product Alternate Code data from " + CONNECTOR_INTERNAL_NAME + " data source.", ex.Message, MessageLogEvent.ERROR);
                            esdocument.message = "An error occurred whilst trying to obtain Product Alternate Code data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                            esdocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }
                        // Close is reached only after the inner try/catch finishes. If Close
                        // throws after a successful read, isSuccess is already true, so the
                        // success block below still replaces the connection-error status set by
                        // the outer catch.
                        connection.Close();
                    }
                }
                catch (Exception ex)
                {
                    // Covers connection string, Open and Close failures; isSuccess is false in
                    // every case except the Close case described above.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", ex.Message, MessageLogEvent.ERROR);
                    esdocument.message = "The Product Alternate Codes could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of the accounting system within the Accounting Connector application.";
                    esdocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Reached when any of the three mappings is missing or has an empty built query.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                esdocument.message = "The Product Alternate Codes could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Product Alternate Codes Exports not being configured correctly. Please review the Accounting Connector application's Product Alternate Codes exports.";
                esdocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }


            // Only a completed read swaps in the records, configs, success status and message;
            // every other path returns the default or error document with an empty record array.
            if (isSuccess)
            {
                // One record for each unique product and alternate code pair, with the flags
                // merged from all three queries.
                esdocument.dataRecords = dataRecordsUnique.Values.ToArray();
                esdocument.configs = configs;
                esdocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esdocument.message = "Data successfully obtained.";
            }

            return esdocument;
        }


        /// <summary>
        /// Retrieves the locations (warehouses) from the accounting system
        /// </summary>
        /// <returns>A ESDocumentLocation document containing all locations information</returns>
        public override ESDocumentLocation getLocations()
        {
            //Try to get locations from the datasource.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get warehouses in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);
            // Same pattern as the alternate code export: an unknown-error default with an empty
            // record array, which failure branches relabel and only success fills.
            ESDocumentLocation esdocument = new ESDocumentLocation(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain warehouses from the accounting system. Please inform us of this issue.", new ESDRecordLocation[] { }, null);
            
            // Locations are appended in the order the location query returns them; unlike the
            // alternate codes, no de-duplication is done.
            List<ESDRecordLocation> dataRecords = new List<ESDRecordLocation>();
            ESDRecordLocation dataRecord = null;
            bool isSuccess = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();

            // Maps a trimmed location ID to the stock rows for that location. It is filled from
            // the stock query first so that each location read afterwards can take its list in one
            // lookup.
            Dictionary<string, List<ESDRecordStockQuantity>> locationStockList = new Dictionary<string, List<ESDRecordStockQuantity>>();

            // The warehouse mapping supplies the locations and the warehouseproduct mapping
            // supplies the stock attached to them.
            AdaptorDataMapping locationExport = null;
            AdaptorDataMapping locationStockExport = null;
            if (this.adaptorDataMappingList.ContainsKey("warehouse"))
            {
                locationExport = this.adaptorDataMappingList["warehouse"];
            }
            if (this.adaptorDataMappingList.ContainsKey("warehouseproduct"))
            {
                locationStockExport = this.adaptorDataMappingList["warehouseproduct"];
            }
            // The location mapping needs a non-empty query, but the stock mapping only has to
            // exist. If the stock query is empty, locations are still exported, just without any
            // stock.
            if (locationExport != null && locationExport.builtDataQuery.Length > 0 && locationStockExport != null)
            {
                try
                {
                    // One connection serves both queries, stock first and then locations.
                    string databaseConnectionString = getDatabaseConnectionString(this.properties);
                    OdbcConnection connection = new OdbcConnection(databaseConnectionString);

                    connection.Open();
                    try
                    {
                        // Stock is read only when its query is non-empty and it maps both
                        // keyLocationID and keyProductID; otherwise locationStockList stays empty
                        // and no location gets productStock.
                        if (locationStockExport.builtDataQuery.Length > 0 && locationStockExport.exportFieldMap.ContainsKey("keyLocationID") && locationStockExport.exportFieldMap.ContainsKey("keyProductID"))
                        {
                            OdbcCommand commandStock = new OdbcCommand(locationStockExport.builtDataQuery, connection);
                            OdbcDataReader readerStock = commandStock.ExecuteReader();
                            while (readerStock.Read())
                            {
                                // Created before the null check, so rows with a null location or
                                // product ID leave this unused instance behind and add nothing.
                                ESDRecordStockQuantity warehouseProduct = new ESDRecordStockQuantity();
                                if (readerStock[locationStockExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value && readerStock[locationStockExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                                {
                                    string keyLocationID = readerStock[locationStockExport.getDataMappingFieldAlias("keyLocationID")].ToString().Trim();
                                    warehouseProduct.keyProductID = readerStock[locationStockExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();

                                    if (locationStockExport.exportFieldMap.ContainsKey("qtyAvailable") && readerStock[locationStockExport.getDataMappingFieldAlias("qtyAvailable")] != DBNull.Value)
                                    {
                                        // Convert.ToDecimal is applied to the raw column value. A
                                        // value that cannot be converted throws, and the catch
                                        // below fails the whole export with the processing status.
                                        // When the column is unmapped or null, qtyAvailable keeps
                                        // the record's default.
                                        warehouseProduct.qtyAvailable = Convert.ToDecimal(readerStock[locationStockExport.getDataMappingFieldAlias("qtyAvailable")]);
                                    }

                                    // Groups stock by location. For example, rows (W1,P1), (W2,P1)
                                    // and (W1,P2) give W1 with two entries and W2 with one. The
                                    // match is an ordinal comparison of the trimmed strings.
                                    if (locationStockList.ContainsKey(keyLocationID))
                                    {
                                        locationStockList[keyLocationID].Add(warehouseProduct);
                                    } else {
                                        locationStockList.Add(keyLocationID, new List<ESDRecordStockQuantity> { warehouseProduct });
                                    }
                                }                                        
                            }
                        }


                        // Run after the stock query so that the grouping is complete before any
                        // location looks up its stock.
                        OdbcCommand command = new OdbcCommand(locationExport.builtDataQuery, connection);
                        OdbcDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            // A location row is accepted only if keyLocationID is mapped and not
                            // null; otherwise the row is skipped without a warning.
                            if (locationExport.exportFieldMap.ContainsKey("keyLocationID") && reader[locationExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                            {
                                dataRecord = new ESDRecordLocation();
                                dataRecord.keyLocationID = reader[locationExport.getDataMappingFieldAlias("keyLocationID")].ToString().Trim();

                                // Each optional field below follows one rule: it is copied,
                                // trimmed, only when the mapping exports it and the column is not
                                // null. Otherwise it keeps the record's default value.
                                if (locationExport.exportFieldMap.ContainsKey("locationCode") && reader[locationExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value)
                                {
                                    dataRecord.locationCode = reader[locationExport.getDataMappingFieldAlias("locationCode")].ToString().Trim();
                                }
                                if (locationExport.exportFieldMap.ContainsKey("locationName") && reader[locationExport.getDataMappingFieldAlias("locationName")] != DBNull.Value)
                                {
                                    dataRecord.locationName = reader[locationExport.getDataMappingFieldAlias("locationName")].ToString().Trim();
                                }

                                if (locationExport.exportFieldMap.ContainsKey("address1") && reader[locationExport.getDataMappingFieldAlias("address1")] != DBNull.Value)
                                {
                                    dataRecord.address1 = reader[locationExport.getDataMappingFieldAlias("address1")].ToString().Trim();
                                }
                                if (locationExport.exportFieldMap.ContainsKey("address2") && reader[locationExport.getDataMappingFieldAlias("address2")] != DBNull.Value)
                                {
                                    dataRecord.address2 = reader[locationExport.getDataMappingFieldAlias("address2")].ToString().Trim();
                                }
                                if (locationExport.exportFieldMap.ContainsKey("address3") && reader[locationExport.getDataMappingFieldAlias("address3")] != DBNull.Value)
                                {
                                    dataRecord.address3 = reader[locationExport.getDataMappingFieldAlias("address3")].ToString().Trim();
                                }

                                if (locationExport.exportFieldMap.ContainsKey("region") && reader[locationExport.getDataMappingFieldAlias("region")] != DBNull.Value)
                                {
                                    dataRecord.region = reader[locationExport.getDataMappingFieldAlias("region")].ToString().Trim();
                                }
                                if (locationExport.exportFieldMap.ContainsKey("country") && reader[locationExport.getDataMappingFieldAlias("country")] != DBNull.Value)
                                {
                                    dataRecord.country = reader[locationExport.getDataMappingFieldAlias("country")].ToString().Trim();
                                }
                                if (locationExport.exportFieldMap.ContainsKey("postcode") && reader[locationExport.getDataMappingFieldAlias("postcode")] != DBNull.Value)
                                {
                                    dataRecord.postcode = reader[locationExport.getDataMappingFieldAlias("postcode")].ToString().Trim();
                                }

                                if (locationExport.exportFieldMap.ContainsKey("contact") && reader[locationExport.getDataMappingFieldAlias("contact")] != DBNull.Value)
                                {
                                    dataRecord.contact = reader[locationExport.getDataMappingFieldAlias("contact")].ToString().Trim();
                                }
                                if (locationExport.exportFieldMap.ContainsKey("phone") && reader[locationExport.getDataMappingFieldAlias("phone")] != DBNull.Value)
                                {
                                    dataRecord.phone = reader[locationExport.getDataMappingFieldAlias("phone")].ToString().Trim();
                                }
                                if (locationExport.exportFieldMap.ContainsKey("fax") && reader[locationExport.getDataMappingFieldAlias("fax")] != DBNull.Value)
                                {
                                    dataRecord.fax = reader[locationExport.getDataMappingFieldAlias("fax")].ToString().Trim();
                                }
                                if (locationExport.exportFieldMap.ContainsKey("email") && reader[locationExport.getDataMappingFieldAlias("email")] != DBNull.Value)
                                {
                                    dataRecord.email = reader[locationExport.getDataMappingFieldAlias("email")].ToString().Trim();
                                }
                                if (locationExport.exportFieldMap.ContainsKey("website") && reader[locationExport.getDataMappingFieldAlias("website")] != DBNull.Value)
                                {
                                    dataRecord.website = reader[locationExport.getDataMappingFieldAlias("website")].ToString().Trim();
                                }

                                if (locationExport.exportFieldMap.ContainsKey("locationType") && reader[locationExport.getDataMappingFieldAlias("locationType")] != DBNull.Value)
                                {
                                    dataRecord.locationType = reader[locationExport.getDataMappingFieldAlias("locationType")].ToString().Trim();
                                }
                                // isGeographic becomes "Y" only for an exact trimmed "Y" and "N"
                                // for any other non-null value. When it is unmapped or null, it is
                                // left unset rather than defaulted.
                                if (locationExport.exportFieldMap.ContainsKey("isGeographic") && reader[locationExport.getDataMappingFieldAlias("isGeographic")] != DBNull.Value)
                                {
                                    string isGeographic = reader[locationExport.getDataMappingFieldAlias("isGeographic")].ToString().Trim();
                                    dataRecord.isGeographic = "N";
                                    if (isGeographic == "Y")
                                    {
                                        dataRecord.isGeographic = "Y";
                                    }
                                }
                                if (locationExport.exportFieldMap.ContainsKey("isActive") && reader[locationExport.getDataMappingFieldAlias("isActive")] != DBNull.Value)
                                {
                                    dataRecord.isActive = reader[locationExport.getDataMappingFieldAlias("isActive")].ToString().Trim();
                                }
                                // isActive defaults the other way from the other flags. Unmapped,
                                // null or any value other than an exact "N" becomes "Y", so "n" or
                                // "0" still mark the location active.
                                if (dataRecord.isActive != "N") {
                                    dataRecord.isActive = "Y";
                                }



                                // The stock list is attached by exact location ID. Locations with
                                // no stock rows keep productStock unset, and stock rows whose
                                // location ID matches no location are never returned.
                                if (locationStockList.ContainsKey(dataRecord.keyLocationID))
                                {
                                    dataRecord.productStock = locationStockList[dataRecord.keyLocationID].ToArray();
                                }

                                // Every accepted row is added, so duplicate location IDs from the
                                // query give duplicate records that share the same stock list.
                                dataRecords.Add(dataRecord);
                            }
                        }

                        // Column lists come from generateColumnList over each mapping's export
                        // field map, so the receiver sees the fields that were actually mapped.
                        configs.Add("dataFieldsLocation", generateColumnList(locationExport.exportFieldMap));
                        // Added even when the stock query was empty and no stock was read.
                        configs.Add("dataFieldsLocationStock", generateColumnList(locationStockExport.exportFieldMap));
                        isSuccess = true;
                        // The detail joins both queries with "; " so one log line shows everything
                        // that ran.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Warehouse data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", locationExport.builtDataQuery + "; " + locationStockExport.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception ex)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Warehouse data from " + CONNECTOR_INTERNAL_NAME + " data source.", ex.Message, MessageLogEvent.ERROR);
                        esdocument.message = "An error occurred whilst trying to obtain Warehouse data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        esdocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Same placement as the alternate codes export: Close runs only after the
                    // inner try/catch has finished, and a Close failure goes to the outer catch.
                    connection.Close();
                }
                catch (Exception ex)
                {
                    // Reached when the connection string, Open or Close fails.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", ex.Message, MessageLogEvent.ERROR);
                    esdocument.message = "The Warehouses could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of the accounting system within the Accounting Connector application.";
                    esdocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Reached when the warehouse mapping is missing or has an empty query, or when the
                // warehouseproduct mapping is missing altogether.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                esdocument.message = "The Warehouses could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Warehouses Export not being configured correctly. Please review the Accounting Connector application's Warehouse export.";
                esdocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }


            // On success the document carries the locations, each with the stock grouped for its
            // ID, and both column lists.
            if (isSuccess)
            {
                esdocument.dataRecords = dataRecords.ToArray();
                esdocument.configs = configs;
                esdocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esdocument.message = "Data successfully obtained.";
            }

            return esdocument;
        }

        
        /// <summary>
        /// Retrieves the product images from the accounting system
        /// </summary>
        /// <returns>A ESDocumentImage document containing all product image information</returns>
        public override ESDocumentImage getProductImages()
        {
            // The connector key goes in the log detail so that entries from different adaptor
            // instances can be told apart.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get product images in " + CONNECTOR_INTERNAL_NAME + ".", "Adaptor: " + this.connectorKey, MessageLogEvent.DEBUG);
            // Same unknown-error default as the other exports; only the isSuccess block fills the
            // records.
            ESDocumentImage esdocument = new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product images from the accounting system. Please inform us of this issue.", new ESDRecordImage[] { }, null);
            
            List<ESDRecordImage> dataRecords = new List<ESDRecordImage>();
            ESDRecordImage dataRecord = null;
            bool isSuccess = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();

            AdaptorDataMapping productImageExport = null;
            if (this.adaptorDataMappingList.ContainsKey("productimage"))
            {
                productImageExport = this.adaptorDataMappingList["productimage"];
            }
            // Only the productimage mapping is needed, and its built query must be non-empty.
            if (productImageExport != null && productImageExport.builtDataQuery.Length > 0)
            {
                try
                {
                    // Unlike the other two exports, the ODBC string is built here directly as a
                    // DSN from the DataSourceName, DataSourceUser and DataSourcePass adaptor
                    // properties.
                    string connectionString = "dsn=" + this.properties.getAdaptorProperty("DataSourceName") + ";UID=" + this.properties.getAdaptorProperty("DataSourceUser") + ";PWD=" + this.properties.getAdaptorProperty("DataSourcePass");
                    OdbcConnection connection = new OdbcConnection(connectionString);
                    // The command is bound to the connection before Open and runs only after the
                    // connection is open.
                    OdbcCommand command = new OdbcCommand(productImageExport.builtDataQuery, connection);

                    connection.Open();
                    try
                    {
                        // The query runs before the required fields are checked. If keyProductID,
                        // keyImageID or filePath is not mapped, no rows are read, yet isSuccess is
                        // still set, giving a success result with zero records.
                        OdbcDataReader reader = command.ExecuteReader();
                        if (productImageExport.exportFieldMap.ContainsKey("keyProductID") && productImageExport.exportFieldMap.ContainsKey("keyImageID") && productImageExport.exportFieldMap.ContainsKey("filePath"))
                        {
                            while (reader.Read())
                            {
                                // The required key and path columns are read without a null check;
                                // ToString on a database null gives an empty string, and these
                                // values are not trimmed.
                                dataRecord = new ESDRecordImage();
                                // required
                                dataRecord.keyProductID = reader[productImageExport.getDataMappingFieldAlias("keyProductID")].ToString();
                                dataRecord.keyImageID = reader[productImageExport.getDataMappingFieldAlias("keyImageID")].ToString();
                                dataRecord.imageFullFilePath = reader[productImageExport.getDataMappingFieldAlias("filePath")].ToString();
                                // GetExtension keeps the dot and Replace removes every dot. For
                                // example "C:\img\pic.JPG" gives "JPG" as the extension and "pic"
                                // as the name. An empty path gives empty strings for both.
                                dataRecord.imageFileExtension = Path.GetExtension(dataRecord.imageFullFilePath).Replace(".", "");
                                dataRecord.imageFileName = Path.GetFileNameWithoutExtension(dataRecord.imageFullFilePath);
                                // A row is exported only when both the extension and the file name
                                // contain a non-blank character. For example, "C:\img\README" has
                                // no extension, so it is skipped with a warning and the export
                                // carries on.
                                if (dataRecord.imageFileExtension != null && dataRecord.imageFileName != null && !string.IsNullOrWhiteSpace(dataRecord.imageFileExtension) && !string.IsNullOrWhiteSpace(dataRecord.imageFileName))
                                {
                                    // optional
                                    if (productImageExport.exportFieldMap.ContainsKey("imageTitle"))
                                    {
                                        // Title and description have no null check, so a null
                                        // column becomes an empty string instead of leaving the
                                        // field unset.
                                        dataRecord.title = reader[productImageExport.getDataMappingFieldAlias("imageTitle")].ToString().Trim();
                                    }
                                    if (productImageExport.exportFieldMap.ContainsKey("imageDescription"))
                                    {
                                        dataRecord.description = reader[productImageExport.getDataMappingFieldAlias("imageDescription")].ToString().Trim();
                                    }
                                    if (productImageExport.exportFieldMap.ContainsKey("ordering") && reader[productImageExport.getDataMappingFieldAlias("ordering")] != DBNull.Value)
                                    {
                                        // A value that cannot be converted to an integer is
                                        // ignored, and ordering keeps its default; this row and
                                        // the rest of the export go on as normal.
                                        try
                                        {
                                            dataRecord.ordering = Convert.ToInt32(reader[productImageExport.getDataMappingFieldAlias("ordering")]);
                                        }
                                        catch { }
                                    }
                                    // isPrimary is normalised only when mapped and not null: an
                                    // exact trimmed "Y" stays, and anything else becomes "N". When
                                    // it is unmapped or null, it is left unset.
                                    if (productImageExport.exportFieldMap.ContainsKey("isPrimary") && reader[productImageExport.getDataMappingFieldAlias("isPrimary")] != DBNull.Value)
                                    {
                                        dataRecord.isPrimary = reader[productImageExport.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                                        if (dataRecord.isPrimary != "Y")
                                        {
                                            dataRecord.isPrimary = "N";
                                        }
                                    }
                                    // Only rows that pass the file path check reach the output;
                                    // the others are counted nowhere except in the warning log.
                                    dataRecords.Add(dataRecord);
                                }
                                else
                                {
                                    // Logged as a warning, not an error, because one bad path
                                    // drops only that image and does not fail the export.
                                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The Product Image Export could not export image for product ID: " + dataRecord.keyImageID + " due to it having an invalid file path in the accounting system.", "Adaptor ID: " + this.connectorKey + " Key Image ID:" + dataRecord.keyImageID + " Filepath: " + dataRecord.imageFullFilePath, MessageLogEvent.WARNING);
                                }
                            }
                        }
                        // Set once the reader is done, whether or not the required fields were
                        // mapped.
                        isSuccess = true;
                        // The mapping's field names are renamed to the record's property names:
                        // imageDescription to description, imageTitle to title and filePath to
                        // imageFullFilePath. Replace works on substrings, so any other column name
                        // containing these words is rewritten as well.
                        configs.Add("dataFields", generateColumnList(productImageExport.exportFieldMap).Replace("imageDescription","description").Replace("imageTitle","title").Replace("filePath","imageFullFilePath"));
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product image data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", productImageExport.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception ex1)
                    {
                        // A failed read, including one thrown part-way through the rows, leaves
                        // isSuccess false, so records collected so far are not returned.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain product image data from " + CONNECTOR_INTERNAL_NAME + " data source.", ex1.Message, MessageLogEvent.ERROR);
                        esdocument.message = "An error occurred whilst trying to obtain product image data from " + CONNECTOR_EXTERNAL_NAME + ". Either the data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        esdocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Close comes after the inner try/catch, so a Close failure after a good read
                    // leaves isSuccess true, and the success block still overrides the
                    // connection-error status.
                    connection.Close();
                }
                catch (Exception ex2)
                {
                    // Covers building the connection, Open and Close; the log names the internal
                    // connector rather than the external system.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " or close its connection.", ex2.Message, MessageLogEvent.ERROR);
                    esdocument.message = "The product images could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    esdocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Reached when the productimage mapping is missing or its built query is empty.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                esdocument.message = "The product images could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Product Image Export not being configured correctly. Please review the Accounting Connector application's Product Images export.";
                esdocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }


            // On success the document carries only the rows that passed the path check, together
            // with the renamed column list.
            if (isSuccess)
            {
                esdocument.dataRecords = dataRecords.ToArray();
                esdocument.configs = configs;
                esdocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esdocument.message = "Data successfully obtained.";
            }

            return esdocument;
        }
    }
}
