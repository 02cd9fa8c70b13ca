/*
 * Reads stock quantities, sales reps and product attribute values from a SQL Server data source
 * for this adaptor, and supplies fixed results for the other export and routine overrides. The
 * stock, sales rep and attribute methods share one pattern. Each starts from an error document,
 * looks up its named AdaptorDataMapping in adaptorDataMappingList, and opens a SqlConnection built
 * from adaptor properties. It then turns rows into ESD records and replaces the document's
 * records, configs, status and message only after every row has been read. A failure at any stage
 * leaves that stage's own message and status in the document instead. The attribute export first
 * reads attribute metadata from the local database and splices the mapped attribute columns into
 * the mapped query before running it.
 */
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AdaptorSAPB185
{
    /**
     * @namespace AdaptorSAPB185
     */
    /**
     * The SAP B1 (version 9.3 PL 10) Adaptor handles the business-logic / data processing for getting datasource record(s) from SAP B1 (version 9.3 PL 10).<br>
     * It extends from the base Adaptor class which specifies general methods the Connector and other Adaptors may use to get data:<br>
     * <ul>
     *      <li>getProductStockQuantities</li>
     *      <li>getSalesReps</li>
     *      <li>getProductAlternateCodes</li>
     *      <li>getProductImages</li>
     *      <li>getProductAttachments</li>
     *      <li>getLocations</li>
     *      <li>getProductAttributes</li>
     *      <li>getProductCombinations</li>
     * </ul>
     * Each adaptor deals with generating it's datasource/domain-model query calls in language and ORM/non-ORM way that suits it's local/internal application model.
     * @class AdaptorSAPB185
     * @extends Adaptor
     */
    public partial class AdaptorSAPB185 : Adaptor
    {
        /**
       * Returns an ESDocument representing the product stock quantities from the datasource of SAP B1 (version 9.3 PL 10).
       * @function getProductStockQuantities
       * @param {String} keyProductID - The unique identifier of the product to get stock levels for, or null.
       * @param {String} obtainAll - Flag with Y/N values to determine if to use keycode or get full sweep of all the stock codes.
       * @return - The EcommerceStandardsDocuments.ESDocument representing the Stock levels.
       */
        public override ESDocumentStockQuantity getProductStockQuantities(string keyProductID, string obtainAll)
        {
            // Logs the request at debug level before any mapping or connection work, so the call
            // is recorded even when the export is not configured.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get Stock Levels in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);
            // The document starts as an unknown-error result with an empty record array. It is
            // returned unchanged unless a later branch sets a specific error or the success block
            // replaces it.
            ESDocumentStockQuantity document = new ESDocumentStockQuantity(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain Stock Levels from the accounting system. Please inform us of this issue.", new ESDRecordStockQuantity[0], null);
            List<ESDRecordStockQuantity> stockQuantityRecords = new List<ESDRecordStockQuantity>();
            ESDRecordStockQuantity stockQuantityRecord = null;
            bool exportSuccess = false;
            Dictionary<string, string> configMap = new Dictionary<string, string>();
            string dataQuery = "";
            AdaptorDataMapping stockMapping = null;
            // Stays true for a full sweep and becomes false once the single-product condition is
            // appended. Later it decides whether @keyProductID is bound, whether the other
            // quantities are zeroed, and which dataFields list is reported.
            bool isFirstWhereClause = true;

            // if key is null, defaults to "".
            if(keyProductID == null)
            {
                // Normalising null to an empty string means the value bound to @keyProductID is
                // never null.
                keyProductID = "";
            }

            // Generate stock export query
            if (adaptorDataMappingList.ContainsKey("productstock"))
            {
                // When there is no "productstock" mapping, dataQuery stays empty and the
                // configuration-error branch further down is taken.
                stockMapping = adaptorDataMappingList["productstock"];
                dataQuery = stockMapping.builtDataQuery;
                isFirstWhereClause = true;
                // The first source field mapped to keyProductID becomes the column compared in the
                // single-product filter.
                string keyProductIdField = stockMapping.exportFieldMap["keyProductID"][0];

                // Any value other than exactly "Y", including null or lowercase "y", restricts the
                // query to the one product.
                if (obtainAll != "Y")
                {
                    // The filter is appended straight after builtDataQuery with no leading space,
                    // so it relies on the built query ending in whitespace. For example, a built
                    // query ending "FROM T " with no where clause becomes "FROM T WHERE
                    // col=@keyProductID".
                    if (string.IsNullOrWhiteSpace(stockMapping.builtDataQueryWhereClause))
                    {
                        dataQuery = dataQuery + "WHERE " + keyProductIdField + "=@keyProductID";
                    }
                    else
                    {
                        // When the mapping already built a where clause, the product condition is
                        // ANDed on in parentheses so it stays grouped apart from the existing
                        // conditions.
                        dataQuery = dataQuery + " AND (" + keyProductIdField + "=@keyProductID)";
                    }
                    isFirstWhereClause = false;
                }
            }

            // Exectute Stock Export Query
            if (dataQuery.Length > 0)
            {
                try
                {
                    // The connection string comes from four adaptor properties; a missing or wrong
                    // value shows up as a failure in Open and is handled by the outer catch.
                    SqlConnectionStringBuilder connectionBuilder = new SqlConnectionStringBuilder();
                    connectionBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
                    connectionBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                    connectionBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
                    connectionBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");
                    SqlConnection connection = new SqlConnection(connectionBuilder.ConnectionString);
                    // Any exception from Open skips the inner try entirely and is reported as
                    // RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING.
                    connection.Open();

                    // The inner try keeps query and read errors apart from connection errors, so
                    // each produces its own message and result status.
                    try
                    {
                        SqlCommand sqlQuery = new SqlCommand(dataQuery, connection);
                        if (!isFirstWhereClause)
                        {
                            // The parameter is bound only when the filter was appended; the
                            // full-sweep query contains no @keyProductID placeholder.
                            sqlQuery.Parameters.AddWithValue("@keyProductID", keyProductID);
                        }
                        SqlDataReader reader = sqlQuery.ExecuteReader();

                        while (reader.Read())
                        {
                            // A fresh record is made for every row, but it is added only when
                            // keyProductID is mapped and non-null. Rows without a product key are
                            // dropped rather than sent with an empty key.
                            stockQuantityRecord = new ESDRecordStockQuantity();

                            /* Get Primary ID field Stock Code from the data reader */
                            if (stockMapping.exportFieldMap.ContainsKey("keyProductID") && !reader[stockMapping.getDataMappingFieldAlias("keyProductID")].Equals(DBNull.Value))
                            {
                                stockQuantityRecord.keyProductID = reader[stockMapping.getDataMappingFieldAlias("keyProductID")].ToString().Trim();

                                // IF Quantity Available is not empty then grab it else
                                if (stockMapping.exportFieldMap.ContainsKey("qtyAvailable") && !reader[stockMapping.getDataMappingFieldAlias("qtyAvailable")].Equals(DBNull.Value))
                                {
                                    // When qtyAvailable is unmapped or null, the record keeps its
                                    // default. A value Convert.ToDecimal cannot parse throws into
                                    // the inner catch, failing the whole export rather than just
                                    // that row.
                                    stockQuantityRecord.qtyAvailable = Convert.ToDecimal(reader[stockMapping.getDataMappingFieldAlias("qtyAvailable")]);                                    
                                }

                                if(!isFirstWhereClause)
                                {
                                    // In single-product mode the other quantities are set
                                    // explicitly to zero, which matches the fixed dataFields list
                                    // reported for that mode.
                                    stockQuantityRecord.qtyOnHand = Decimal.Zero;
                                    stockQuantityRecord.qtyReserved = Decimal.Zero;
                                    stockQuantityRecord.qtyOrdered = Decimal.Zero;
                                    stockQuantityRecord.qtyBackordered = Decimal.Zero;
                                    stockQuantityRecord.qtyReserved = Decimal.Zero;
                                    stockQuantityRecord.qtyConsigned = Decimal.Zero;
                                }

                                // Only keyed records reach the output list, so the record count
                                // can be lower than the row count.
                                stockQuantityRecords.Add(stockQuantityRecord);
                            } /* End of if for check of required primary ID for a stock record to be valid. */
                        } /* End of while for reader.Read(). */

                        if (isFirstWhereClause)
                        {
                            // A full sweep reports the mapped columns through generateColumnList,
                            // so the receiver only reads the fields this mapping supplies.
                            configMap.Add("dataFields", generateColumnList(stockMapping.exportFieldMap));
                        } else
                        {
                            // Single-product mode always reports this fixed list, whatever the
                            // mapping maps, because the quantities other than qtyAvailable were
                            // zeroed above.
                            configMap.Add("dataFields", "keyProductID,qtyAvailable,qtyOnHand,qtyOrdered,qtyBackordered,qtyReserved,qtyConsigned");
                        }

                        // Set only after the reader is exhausted; an exception on any row leaves
                        // it false, and records read before the failure are discarded.
                        exportSuccess = true;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Stock Level data obtained from " + CONNECTOR_EXTERNAL_NAME + " data source.", dataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception querye)
                    {
                        // The failing query text is logged with the exception message so the
                        // generated SQL can be checked against the error.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Stock Level data from " + CONNECTOR_EXTERNAL_NAME + " data source.", querye.Message + " query: " + dataQuery, MessageLogEvent.ERROR);
                        document.message = "An error occurred whilst trying to obtain Stock Level data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Reached after the inner try or its catch; an exception thrown by Close
                    // itself is caught by the outer catch and reported as a connection error.
                    connection.Close();
                }
                catch (Exception connEx)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", connEx.Message, MessageLogEvent.ERROR);
                    document.message = "The Stock Levels could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            } else
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                document.message = "The Stock Levels could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Stock Levels Export not being configured correctly. Please review the Accounting Connector application's Stock Levels export.";
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Success replaces the records, configs, status and message together; on any failure
            // the document keeps the last error set above.
            if (exportSuccess)
            {
                document.dataRecords = stockQuantityRecords.ToArray();
                document.configs = configMap;    // let ESD know of the fields used.
                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
                document.message = "Data successfully obtained.";
            }

            return document;
        }

        /**
       * Returns the sales rep records available in the datasource of SAP B1 (version 9.3 PL 10).
       * @function getSalesReps
       */
        public override ESDocumentSalesRep getSalesReps()
        {
            // Logs the request at debug level before the mapping is checked.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get sales reps in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);
            // Starts as an unknown-error result with no records, and is overwritten only by a
            // specific error or by success.
            ESDocumentSalesRep document = new ESDocumentSalesRep(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain sales representatives from the accounting system. Please inform us of this issue.", new ESDRecordSalesRep[0], null);
            List<ESDRecordSalesRep> salesRepRecords = new List<ESDRecordSalesRep>();
            ESDRecordSalesRep salesRepRecord = null;
            bool exportSuccess = false;
            Dictionary<string, string> configMap = new Dictionary<string, string>();

            // Unlike the stock export, the connection settings are read before the mapping is
            // checked, so they are fetched even when the export is not configured.
            SqlConnectionStringBuilder connectionBuilder = new SqlConnectionStringBuilder();
            connectionBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
            connectionBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
            connectionBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
            connectionBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");

            // Get Sales Rep Mappings
            AdaptorDataMapping salesRepMapping = null;
            // Without a "salesrep" mapping, salesRepMapping stays null and the configuration-error
            // branch is taken.
            if (adaptorDataMappingList.ContainsKey("salesrep"))
            {
                salesRepMapping = adaptorDataMappingList["salesrep"];
            }

            // Generate SalesRep SQL Export Query.
            if (salesRepMapping != null && salesRepMapping.builtDataQuery.Length > 0)
            {
                try
                {
                    SqlConnection connection = new SqlConnection(connectionBuilder.ConnectionString);
                    connection.Open();

                    try
                    {
                        // The mapped query runs exactly as built, with no parameters and no extra
                        // filter, so every rep it selects is returned.
                        SqlCommand sqlQuery = new SqlCommand(salesRepMapping.builtDataQuery, connection);
                        SqlDataReader reader = sqlQuery.ExecuteReader();

                        while (reader.Read())
                        {
                            // Unlike stock records, every row produces a sales rep record, even
                            // when keySalesRepID is unmapped or null; such a record is sent
                            // without a key.
                            salesRepRecord = new ESDRecordSalesRep();

                            // Grab keySalesRepID - The key/id field for the sales rep data in datasource from local adaptor map - checks for NULL!!!!!!!
                            if (salesRepMapping.exportFieldMap.ContainsKey("keySalesRepID") && !reader[salesRepMapping.getDataMappingFieldAlias("keySalesRepID")].Equals(DBNull.Value))
                            {
                               // Key values are trimmed, so values differing only in surrounding
                               // spaces come out identical.
                               salesRepRecord.keySalesRepID = reader[salesRepMapping.getDataMappingFieldAlias("keySalesRepID")].ToString().Trim();
                            }
                            
                            // Grab salesRepCode - The alternate key/id for the sales rep data in the datasource from the local adaptor map.
                            if (salesRepMapping.exportFieldMap.ContainsKey("salesRepCode") && !reader[salesRepMapping.getDataMappingFieldAlias("salesRepCode")].Equals(DBNull.Value))
                            {
                               salesRepRecord.salesRepCode = reader[salesRepMapping.getDataMappingFieldAlias("salesRepCode")].ToString().Trim();
                            }

                            // Grab contact - The contact person's name from the local adaptor map.
                            if (salesRepMapping.exportFieldMap.ContainsKey("contact") && !reader[salesRepMapping.getDataMappingFieldAlias("contact")].Equals(DBNull.Value))
                            {
                               salesRepRecord.contact = reader[salesRepMapping.getDataMappingFieldAlias("contact")].ToString().Trim();
                            }

                            // Grab name - The name of the sales rep from the local adaptor map.
                            if (salesRepMapping.exportFieldMap.ContainsKey("name") && !reader[salesRepMapping.getDataMappingFieldAlias("name")].Equals(DBNull.Value))
                            {
                               salesRepRecord.name = reader[salesRepMapping.getDataMappingFieldAlias("name")].ToString().Trim();
                            }

                            // Grab isIndividual - A flag if the sales rep is an individual and not a company or otherwise from a local adaptor map.
                            if (salesRepMapping.exportFieldMap.ContainsKey("isIndividual") && !reader[salesRepMapping.getDataMappingFieldAlias("isIndividual")].Equals(DBNull.Value))
                            {
                                // Only the exact trimmed value "Y" gives true. Any other non-null
                                // value, such as "N", "y" or "1", gives false, while null or
                                // unmapped leaves the record's default.
                                string indv = reader[salesRepMapping.getDataMappingFieldAlias("isIndividual")].ToString().Trim();

                                if(indv == "Y")
                                {
                                    salesRepRecord.isIndividual = true;
                                } else
                                {
                                    salesRepRecord.isIndividual = false;
                                }
                            }

                            // Added whatever fields were found, so the record count always equals
                            // the number of rows read.
                            salesRepRecords.Add(salesRepRecord);
                        }
                        // dataFields lists only the mapped columns, telling the receiver which
                        // fields in each record are meaningful.
                        configMap.Add("dataFields", generateColumnList(salesRepMapping.exportFieldMap));

                        // Reached only after all rows are read; an exception on any row discards
                        // the partial list.
                        exportSuccess = true;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Salesrep data obtained from " + CONNECTOR_EXTERNAL_NAME + " data source.", salesRepMapping.builtDataQuery, MessageLogEvent.DEBUG);

                    }
                    catch (Exception querye)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Sales Representative data from " + CONNECTOR_INTERNAL_NAME + " data source.", querye.Message, MessageLogEvent.ERROR);
                        document.message = "An error occurred whilst trying to obtain Sales Representative data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // An exception from Close is handled by the outer catch as a connection error.
                    connection.Close();
                }
                catch (Exception connEx)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", connEx.Message, MessageLogEvent.ERROR);
                    document.message = "The Sales Representatives could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Covers both a missing "salesrep" mapping and a mapping whose built query is
                // empty.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                document.message = "The Sales Representatives could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Sales Representatives Export not being configured correctly. Please review the Accounting Connector application's Sales Representatives export.";
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (exportSuccess)
            {
                document.dataRecords = salesRepRecords.ToArray();
                document.configs = configMap;    // let ESD know of the fields used.
                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
                document.message = "Data successfully obtained.";
            }

            return document;
        }

        /**
       * Returns an ESDocument representing the product alternate codes from the datasource of SAP B1 (version 9.3 PL 10).
       * @function getProductAlternateCodes
       * @return - The EcommerceStandardsDocuments.ESDocument representing the product alternate codes.
       */
        public override ESDocumentAlternateCode getProductAlternateCodes()
        {
            // Reports success with no records and an empty configs dictionary, so callers get no
            // alternate codes and no error.
            ESDocumentAlternateCode document = new ESDocumentAlternateCode(WebResultConstants.RESULT_SUCCESS, "No data is set to return from the accounting connector.", new ESDRecordAlternateCode[0], new Dictionary<string, string>());
            return document;
        }
        /**
       * Returns an ESDocument representing the product images from the datasource of SAP B1 (version 9.3 PL 10).
       * @function getProductImages
       * @return - The EcommerceStandardsDocuments.ESDocument representing the product images.
       */
        public override ESDocumentImage getProductImages()
        {
            // Reports success with no image records and null configs, without touching the data
            // source.
            ESDocumentImage document = new ESDocumentImage(WebResultConstants.RESULT_SUCCESS, "No product image data is set to return from the accounting connector.", new ESDRecordImage[0], null);
            return document;
        }
        /**
       * Returns an ESDocument representing the product attachments from the datasource of SAP B1 (version 9.3 PL 10).
       * @function getProductAttachments
       * @return - The EcommerceStandardsDocuments.ESDocument representing the product attachments.
       */
        public override ESDocumentAttachment getProductAttachments()
        {
            // Reports success with no attachment records and null configs, without touching the
            // data source.
            ESDocumentAttachment document = new ESDocumentAttachment(WebResultConstants.RESULT_SUCCESS, "No product attachment data is set to return from the accounting connector.", new ESDRecordAttachment[0], null);
            return document;
        }
        /**
       * Returns the location/warehouse records in the datasource of SAP B1 (version 9.3 PL 10).
       * @function getLocations
       * @return - The EcommerceStandardsDocuments.ESDocument representing the product warehouses.
       */
        public override ESDocumentLocation getLocations()
        {
            // Reports success with no location records and null configs, without touching the data
            // source.
            ESDocumentLocation document = new ESDocumentLocation(WebResultConstants.RESULT_SUCCESS, "No product warehouse data is set to return from the accounting connector.", new ESDRecordLocation[0], null);
            return document;
        }

        /**
       * Returns the product attribute profiles/matrices in the datasource of SAP B1 (version 9.3 PL 10).
       * @function getProductAttributes
       * @return - EcommerceStandardsDocuments.ESDocument representing the product attribute profiles/matrices.
       */
        public override ESDocumentAttribute getProductAttributes()
        {
            // Logs the request at debug level before the mapping is checked.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get product attributes in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);
            // Starts as an unknown-error result with empty profile and value arrays.
            ESDocumentAttribute document = new ESDocumentAttribute(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product attributes from the accounting system. Please inform us of this issue.", new ESDRecordAttributeProfile[0], new ESDRecordAttributeValue[0], null);
            List<ESDRecordAttributeValue> attributesValues = new List<ESDRecordAttributeValue>();
            // Profiles are keyed by profile ID, so each profile appears once no matter how many
            // attributes it holds.
            Dictionary<string, ESDRecordAttributeProfile> attributesProfiles = new Dictionary<string, ESDRecordAttributeProfile>();
            ESDRecordAttributeValue attributeValue = null;
            Dictionary<string, string> configMap = new Dictionary<string, string>();
            // dataFields is preset to an empty string, so a successful result reports no field
            // list.
            configMap.Add("dataFields", "");
            // Each entry is {profileID, attributeID, dataType, dataField}. Entry i describes the
            // column read at reader ordinal i+1 in the final query, so its order must match the
            // order the fields are spliced in.
            List<string[]> metaDataList = new List<string[]>();
            // Guards the second stage: the data source is queried only after the metadata has been
            // read and the query rewritten.
            bool setupSuccess = false;
            bool exportSuccess = false;
            string dataQuery = "";

            SqlConnectionStringBuilder connectionBuilder = new SqlConnectionStringBuilder();
            connectionBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
            connectionBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
            connectionBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
            connectionBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");

            // Get Attribute Map
            AdaptorDataMapping attributeMap = null;
            if (adaptorDataMappingList.ContainsKey("productattribute"))
            {
                // Without a "productattribute" mapping, attributeMap stays null and the
                // configuration-error branch is taken.
                attributeMap = adaptorDataMappingList["productattribute"];
            }

            // Select prepared Query for Attributes.
            if (attributeMap != null && attributeMap.builtDataQuery.Length > 0 && attributeMap.builtDataQuery.IndexOf(" WHERE") > -1)   // inculed WHERE statement in SQL string so no corruption occurs with a query without a WHERE clause.
            {
                // Obtain mapping mata data for attribute data profiles and values.
                string attributeMetaDataQuery = "SELECT AttributeProfileID, AttributeID, AttributeName, AttributeDataField, AttributeDataType FROM adaptor_data_mapping_product_attribute INNER JOIN adaptor_data_mapping ON (adaptor_data_mapping_product_attribute.AdaptorDataMapping_id = adaptor_data_mapping.AdaptorDataMapping_id) WHERE DataMappingName='productattribute' AND ConnectorAdaptor_id = " + connectorAdaptorID;
                // Reached only when the mapped query is non-empty and contains " WHERE". The
                // metadata query takes the attribute rows for this adaptor's "productattribute"
                // mapping, with connectorAdaptorID concatenated into the SQL text.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to generate product attribute profiles from local data source.", attributeMetaDataQuery, MessageLogEvent.DEBUG);
                // The metadata comes from the local data source, not the accounting data source; a
                // false result is reported as a configuration error.
                dbResult attributeMetaDataResults = LocalDatabaseConnector.executeQuery(attributeMetaDataQuery, ConnectorHostConfig.localDataSourceLocation);
                

                if(attributeMetaDataResults.result)
                {
                    // Build Attribute Profiles.
                    try
                    {
                        // Groups attribute records by profile ID so each profile can later receive
                        // its full attribute array.
                        Dictionary<string, List<ESDRecordAttribute>> mappedAttributes = new Dictionary<string, List<ESDRecordAttribute>>();
                        // One metadata row describes one attribute; its profile, name, data type
                        // and source column all come from that row.
                        foreach (System.Data.DataRow r in attributeMetaDataResults.resultSet.Rows)
                        {
                            ESDRecordAttributeProfile attributeProfile = null;
                            ESDRecordAttribute attributeRecord = new ESDRecordAttribute();

                            // Assign data to builders / records for then quering and profile sorting.
                            attributeRecord.keyAttributeID = r["AttributeID"].ToString().Trim();
                            attributeRecord.name = r["AttributeName"].ToString().Trim();
                            attributeRecord.dataType = r["AttributeDataType"].ToString().Trim();
                            string profileID = r["AttributeProfileID"].ToString().Trim();
                            string attributeDataField = r["AttributeDataField"].ToString().Trim();

                            List<ESDRecordAttribute> profileAttributes;
                            // Both branches add the record, and the list is stored back under its
                            // key. For example, rows (P1,A1), (P1,A2), (P2,A3) give P1:[A1,A2] and
                            // P2:[A3].
                            if (!mappedAttributes.TryGetValue(profileID, out profileAttributes))
                            {
                                profileAttributes = new List<ESDRecordAttribute>();
                                profileAttributes.Add(attributeRecord);
                            } else
                            {
                                profileAttributes.Add(attributeRecord);
                            }
                            mappedAttributes[profileID] = profileAttributes;
                            
                            // Make a skeleton profile for attribute values to use later.
                            if (!attributesProfiles.TryGetValue(profileID, out attributeProfile))
                            {
                                // A skeleton profile whose name equals its ID, since the metadata
                                // query selects no separate profile name.
                                attributeProfile = new ESDRecordAttributeProfile();
                                attributeProfile.keyAttributeProfileID = profileID;
                                attributeProfile.name = profileID;
                                // Every profile added here comes from a row that was also added to
                                // mappedAttributes under the same ID, so the lookup in the next
                                // loop finds a list for each profile.
                                attributesProfiles.Add(profileID, attributeProfile);
                            }

                            // Create meta data list
                            metaDataList.Add(new string[] { profileID, attributeRecord.keyAttributeID, attributeRecord.dataType, attributeDataField });
                        }

                        // Assign attributes to profiles.
                        foreach (ESDRecordAttributeProfile attributeProfile in attributesProfiles.Values)
                        {
                            List<ESDRecordAttribute> profileAttributes;
                            // Copies each grouped list into its profile as an array, in metadata
                            // row order.
                            if(mappedAttributes.TryGetValue(attributeProfile.keyAttributeProfileID, out profileAttributes))
                            {
                                attributeProfile.attributes = profileAttributes.ToArray();
                            }
                        }


                        // Get Value and Meta Data for Query Insertion
                        String indvAttributesValueData = "";
                        // Builds a column list with a leading comma per field. For example, fields
                        // F1 and F2 give ",F1 ,F2 ", which is inserted just before the first "
                        // FROM" of the mapped query.
                        for (int i = 0; i < metaDataList.Count; i++)
                        {
                            // After insertion the reader sees the mapped select list first and the
                            // attribute fields after it. Attribute i is read at ordinal i+1, so
                            // the mapped select list must end at ordinal 0 for values to line up.
                            indvAttributesValueData = indvAttributesValueData + "," + metaDataList[i][3] + " ";
                        }


                        // Obtain Profile and it's values from dataset.
                        dataQuery = attributeMap.builtDataQuery.Insert(attributeMap.builtDataQuery.IndexOf(" FROM"), indvAttributesValueData);
                        // Set only after the rewrite; if builtDataQuery has no " FROM", IndexOf
                        // returns -1 and Insert throws, and only InvalidCastException is caught
                        // here.
                        setupSuccess = true;
                    }
                    catch (InvalidCastException)
                    {
                        // A cast failure while reading metadata is reported as a configuration
                        // error; setupSuccess stays false, so the data source is not queried.
                        document.message = "Product attributes could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Product Attribute Export not being configured correctly. Please review the adaptor's product attribute export.";
                        document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    }

                } else
                {
                    // The local metadata query returned no result, so no attribute columns can be
                    // built.
                    document.message = "Product attributes could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Product Attribute Export not being configured correctly. Please review the adaptor's product attribute export.";
                    document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }


                // Setup query now, process data from here.
                if(setupSuccess)
                {
                    // Runs only after setup succeeded; otherwise the document keeps the
                    // configuration error already set.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to obtain product attribute values from " + CONNECTOR_INTERNAL_NAME + " data source.", dataQuery, MessageLogEvent.DEBUG);
                    try
                    {
                        SqlConnection connection = new SqlConnection(connectionBuilder.ConnectionString);
                        // Any failure in Open is handled by the outer catch as a connection error.
                        connection.Open();

                        try
                        {
                            SqlCommand sqlQuery = new SqlCommand(dataQuery, connection);
                            SqlDataReader reader = sqlQuery.ExecuteReader();

                            while (reader.Read())
                            {
                                // This per-row record is never added; each stored value is a new
                                // record created inside the column loop.
                                attributeValue = new ESDRecordAttributeValue();

                                // Create and add value for every attribute mapped to matrix. start at '1' due to key field being '0'
                                for (int i = 0; i < metaDataList.Count; i++)
                                {
                                    // Check if the value is NULL or EMPTY, if so, continue the for to the next match.
                                    if (!reader[(i + 1)].Equals(DBNull.Value) && !String.IsNullOrWhiteSpace(reader[(i + 1)].ToString()) && attributeMap.exportFieldMap.ContainsKey("keyProductID"))
                                    {
                                        // One value is stored per attribute column that is
                                        // non-null and not blank, and only when keyProductID is
                                        // mapped. Without that mapping no values are produced, yet
                                        // the export still reports success.
                                        attributeValue = new ESDRecordAttributeValue();
                                        attributeValue.keyAttributeProfileID = metaDataList[i][0];
                                        attributeValue.keyAttributeID = metaDataList[i][1];
                                        // The product key is read through the mapped alias and,
                                        // unlike the other string values, is not trimmed.
                                        attributeValue.keyProductID = reader[attributeMap.getDataMappingFieldAlias("keyProductID")].ToString();
                                        
                                        // Number-typed attributes go through Convert.ToDecimal; a
                                        // value it cannot parse throws into the query catch and
                                        // fails the whole export.
                                        if(ESDRecordAttribute.DATA_TYPE_NUMBER == metaDataList[i][2])
                                        {
                                            attributeValue.numberValue = Convert.ToDecimal(reader[(i + 1)]);
                                        } else
                                        {
                                            // Any other data type is stored as trimmed text. For
                                            // example, key "X" with column 1 "Red" and column 2
                                            // null yields one value for the first attribute only.
                                            attributeValue.stringValue = reader[(i + 1)].ToString().Trim();
                                        }
                                        attributesValues.Add(attributeValue);

                                    }



                                }


                            }

                            // Set only after every row and column is processed; a mid-read
                            // exception discards all collected values.
                            exportSuccess = true;
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product attribute data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", dataQuery, MessageLogEvent.DEBUG);

                        }
                        catch (Exception querye)
                        {
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain product attribute data from " + CONNECTOR_INTERNAL_NAME + " data source.", querye.Message, MessageLogEvent.ERROR);
                            document.message = "An error occurred whilst trying to obtain product attribute data from " + CONNECTOR_EXTERNAL_NAME + ". Either the data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                            document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        // An exception from Close is handled by the outer catch as a connection
                        // error.
                        connection.Close();
                    }
                    catch (Exception connEx)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", connEx.Message, MessageLogEvent.ERROR);
                        document.message = "Product attributes could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                        document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                    }
                }
            }
            else
            {
                // Covers a missing mapping, an empty built query, and a built query without "
                // WHERE".
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                document.message = "Product attributes could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Product Attribute Export not being configured correctly. Please review the adaptor's product attribute export.";
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (exportSuccess)
            {
                // All profiles from the metadata are returned, including ones for which no product
                // had a value.
                document.attributeProfiles = attributesProfiles.Values.ToArray();
                document.dataRecords = attributesValues.ToArray();
                document.configs = configMap;
                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
                document.message = "Data successfully obtained.";
            }

            return document;
        }

        /**
       * Returns an ESDocument representing the product combinations from the datasource of SAP B1 (version 9.3 PL 10).
       * @function getProductCombinations
       * @return - The EcommerceStandardsDocuments.ESDocument representing the product combinations.
       */
        public override ESDocumentProductCombination getProductCombinations()
        {
            // Reports success with empty parent and profile arrays, so no combinations are
            // exported and no error is raised.
            ESDocumentProductCombination document = new ESDocumentProductCombination(WebResultConstants.RESULT_SUCCESS, "No product attribute data is set to return from the adaptor in the connector.", new ESDRecordProductCombinationParent[0], new ESDRecordCombinationProfile[0], null);
            return document;
        }
        public override MemoryStream convertDocument(Stream rawDocumentBody, Dictionary<string, string> requestParams)
        {
            // Ignores the incoming stream and parameters and always returns an empty stream.
            return new MemoryStream(new byte[0]);
        }
        public override WebResult exportDocument()
        {
            // Always returns a connector-processing error, whatever the state of the adaptor.
            WebResult webResult = new WebResult(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to export any documents");
            return webResult;
        }

        /**
       * Returns a failed result, since this adaptor does not run any routines.
       * @function runRoutine
       * @param adaptorRoutineID - The routine ID in the local database.
       */
        public override WebResult runRoutine(int adaptorRoutineID)
        {
            // The result is marked failed for every routine ID, and the ID is never looked up.
            WebResult webResult = new WebResult();
            webResult.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
            webResult.message = "The adaptor routine was not found or could not be run.";
            // The request is logged at debug level only after the failed result has been prepared.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to run a routine for " + CONNECTOR_INTERNAL_NAME + " adaptor.", "", MessageLogEvent.DEBUG);


            return webResult;
        }
    }
}
