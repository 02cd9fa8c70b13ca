/*
 * Reads product flag mappings, kit components, stock levels and sales reps from an ODBC data
 * source and wraps each result in an ecommerce standards document. Each method looks up its data
 * mapping by key in adaptorDataMappingList and runs the mapping's built query, or for
 * single-product stock a query derived from it. Rows are mapped to records through the field
 * aliases the mapping provides. Every document starts with an unknown-error status. A
 * configuration problem, a connection failure (outer catch) or a row-processing failure (inner
 * catch) each replace it with a matching status, and only a read that runs to completion sets
 * success. The "dataFields" config tells the receiver which record fields were filled.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data.Odbc;

namespace AdaptorEllanor29
{
    public partial class AdaptorEllanor29 : Adaptor
    {
        /// <summary>
        /// Turns each source row's comma-separated flag list into one product-to-flag mapping per
        /// flag. It also collects the distinct flag IDs into separate flag records, so the document
        /// carries both the links and the flags themselves.
        /// </summary>
        public override ESDocumentFlag getProductFlagMappings()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get Product Flags in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            // The preset error status and empty record array are what the caller gets back on any
            // path that neither overwrites them in a catch or else branch nor reaches the success
            // block.
            ESDocumentFlag esdFlag = new ESDocumentFlag(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                "An unknown error occurred whilst try to obtain Product Flags from the accounting system. Please inform us of this issue.",
                new ESDRecordFlagMapping[] { },
                null
            );

            // dataRecords holds one entry per product and flag pair, while flagList holds one
            // entry per distinct flag ID.
            List<ESDRecordFlagMapping> dataRecords = new List<ESDRecordFlagMapping>();
            List<ESDRecordFlag> flagList = new List<ESDRecordFlag>();
            ESDRecordFlagMapping dataRecord = null;
            bool isAlright = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            // Flag IDs act as keys here so that each ID seen in any row is kept once. The key and
            // value are always the same string.
            Dictionary<string, string> flags = new Dictionary<string, string>();

            //get data
            AdaptorDataMapping adaptorDataMapping = null;
            // An absent key leaves adaptorDataMapping null, which the check below treats the same
            // as an unconfigured export.
            if (this.adaptorDataMappingList.ContainsKey("productflag"))
            {
                adaptorDataMapping = this.adaptorDataMappingList["productflag"];
            }

            // Both keyProductID and keyFlagIDs must be mapped, because every row is read through
            // both aliases. If either is missing, the database is never touched and the
            // configuration-error branch runs.
            if (adaptorDataMapping != null && adaptorDataMapping.builtDataQuery.Length > 0 && adaptorDataMapping.exportFieldMap.ContainsKey("keyProductID") && adaptorDataMapping.exportFieldMap.ContainsKey("keyFlagIDs"))
            {
                try
                {
                    // Builds a DSN-style connection string directly from the DataSourceName,
                    // DataSourceUser and DataSourcePass adaptor properties, rather than through
                    // getDatabaseConnectionString as the other methods do.
                    string databaseConnectionString = "DSN=" + this.properties.getAdaptorProperty("DataSourceName") + ";UID=" + this.properties.getAdaptorProperty("DataSourceUser") + ";PWD=" + this.properties.getAdaptorProperty("DataSourcePass") + ";";
                    OdbcConnection databaseConnection = new OdbcConnection(databaseConnectionString);
                    OdbcCommand databaseCommand = new OdbcCommand(adaptorDataMapping.builtDataQuery, databaseConnection);
                    // Opening inside the outer try means a connection failure is reported with the
                    // connection-missing status rather than the data-processing one.
                    databaseConnection.Open();
                    try
                    {
                        // The reader is consumed fully before any flag records are built, because
                        // the distinct flag set is only complete after the last row.
                        OdbcDataReader reader = databaseCommand.ExecuteReader();
                        while (reader.Read())
                        {
                            //get flags
                            string flag = reader[adaptorDataMapping.getDataMappingFieldAlias("keyFlagIDs")].ToString().Trim();
                            // RemoveEmptyEntries drops blanks, so "RED,,NEW," yields two flags and
                            // a value that is empty after trimming yields none, leaving that
                            // product with no mappings. The parts themselves are not trimmed, so
                            // "RED, NEW" yields "RED" and " NEW".
                            string[] flagArray = flag.Split(new char[] { ','}, StringSplitOptions.RemoveEmptyEntries);
                            for (int i = 0; i < flagArray.Length; i++)
                            {
                                // A fresh record is built per flag. For example, a row with
                                // product "P1" and flags "RED,NEW" adds (P1,RED) and (P1,NEW).
                                dataRecord = new ESDRecordFlagMapping();
                                // The product ID is read again for every flag in the row, so all
                                // mappings from one row share the same trimmed product ID.
                                dataRecord.keyProductID = reader[adaptorDataMapping.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                dataRecord.keyFlagID = flagArray[i];
                                // Dictionary.Add throws on a key that already exists. Without this
                                // check, a flag repeated in a second row would drop into the inner
                                // catch and fail the whole export.
                                if (!flags.ContainsKey(flagArray[i]))
                                {
                                    flags.Add(flagArray[i], flagArray[i]);
                                }
                                dataRecords.Add(dataRecord);
                            }
                        }
                        //Generate Flags
                        foreach (KeyValuePair<string, string> entry in flags)
                        {
                            // The query supplies only IDs, so the ID doubles as the flag code and
                            // the flag name.
                            ESDRecordFlag flag = new ESDRecordFlag();
                            flag.keyFlagID = entry.Key;
                            flag.flagCode = entry.Value;
                            flag.flagName = entry.Value;
                            flagList.Add(flag);
                        }


                        //Generate Configs
                        configs.Add("dataFields", "keyProductID,keyFlagID");

                        // Success is flagged only after every row and flag has been processed. Any
                        // exception before this point leaves isAlright false and keeps the status
                        // set by the catch. The dataFields config above is fixed to the two
                        // mapping fields whatever else the mapping holds.
                        isAlright = true;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product Flag data obtained from " + CONNECTOR_EXTERNAL_NAME + " data source.", adaptorDataMapping.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception e)
                    {
                        // The query text is appended to the error detail so the failing SQL can be
                        // inspected from the log.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Product Flags data from " + CONNECTOR_INTERNAL_NAME + " data source.", e.Message + " Query: " + adaptorDataMapping.builtDataQuery, MessageLogEvent.ERROR);
                        esdFlag.message = "An error occurred whilst trying to obtain Product Flags data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        esdFlag.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Close runs after the inner try and catch, so a row-processing error still
                    // closes the connection. If Close itself throws, the outer catch replaces the
                    // status with connection-missing.
                    databaseConnection.Close();
                }
                catch (Exception e)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", e.Message, MessageLogEvent.ERROR);
                    esdFlag.message = "The Product Flags could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    esdFlag.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to obtain Product Flags since the export has not been configured.", "", MessageLogEvent.ERROR);
                esdFlag.message = "The Product Flags could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " since the export has not been configured. Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                esdFlag.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records, flags and configs are attached only here, so a failed call returns the
            // empty record array it was created with.
            if (isAlright)
            {
                esdFlag.dataRecords = dataRecords.ToArray();
                esdFlag.flagRecords = flagList.ToArray();
                esdFlag.configs = configs;
                esdFlag.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esdFlag.message = "Data successfully obtained.";
            }
            return esdFlag;
        }

        
        /// <summary>
        /// Reads kit-to-component links with their quantities. The three mandatory fields are
        /// checked separately from the query, so a missing query and missing fields give different
        /// configuration messages.
        /// </summary>
        public override ESDocumentKit getProductKits()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get Product Kit Components in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            // Preset to an unknown error with no records. A branch below overwrites the status and
            // message, or the success block replaces both.
            ESDocumentKit esdProductKit = new ESDocumentKit(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                "An unknown error occurred whilst try to obtain Product Kit Components from the accounting system. Please inform us of this issue.",
                new ESDRecordKitComponent[] { },
                null
            );

            List<ESDRecordKitComponent> dataRecords = new List<ESDRecordKitComponent>();
            ESDRecordKitComponent dataRecord = null;
            bool isAlright = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();

            //get data
            AdaptorDataMapping adaptorDataMapping = null;

            if (this.adaptorDataMappingList.ContainsKey("productkit"))
            {
                adaptorDataMapping = this.adaptorDataMappingList["productkit"];
            }

            if (adaptorDataMapping != null && adaptorDataMapping.builtDataQuery.Length > 0)
            {
                // Kit product, component product and quantity must all be mapped, since every kept
                // row needs all three. Ordering is optional and is checked per row below.
                if (adaptorDataMapping.exportFieldMap.ContainsKey("keyKitProductID") && adaptorDataMapping.exportFieldMap.ContainsKey("keyComponentProductID") && adaptorDataMapping.exportFieldMap.ContainsKey("quantity"))
                {
                    try
                    {
                        // Unlike the flag export, the connection string comes from the shared
                        // getDatabaseConnectionString helper.
                        string connectionString = getDatabaseConnectionString(this.properties);
                        OdbcConnection linkDB = new OdbcConnection(connectionString);
                        OdbcCommand linkQuery = new OdbcCommand(adaptorDataMapping.builtDataQuery, linkDB);

                        // Opened inside the outer try so that a failure to connect is reported as
                        // connection-missing.
                        linkDB.Open();
                        try
                        {
                            OdbcDataReader reader = linkQuery.ExecuteReader();
                            while (reader.Read())
                            {
                                // Rows where any of the three mandatory columns is DBNull are
                                // skipped silently rather than failing the export. For example, a
                                // kit row with a null quantity simply produces no component.
                                if (reader[adaptorDataMapping.getDataMappingFieldAlias("keyKitProductID")] != DBNull.Value && reader[adaptorDataMapping.getDataMappingFieldAlias("keyComponentProductID")] != DBNull.Value && reader[adaptorDataMapping.getDataMappingFieldAlias("quantity")] != DBNull.Value)
                                {
                                    dataRecord = new ESDRecordKitComponent();
                                    dataRecord.keyKitProductID = reader[adaptorDataMapping.getDataMappingFieldAlias("keyKitProductID")].ToString().Trim();
                                    dataRecord.keyComponentProductID = reader[adaptorDataMapping.getDataMappingFieldAlias("keyComponentProductID")].ToString().Trim();
                                    // Convert.ToDecimal throws on a value it cannot convert. That
                                    // sends control to the inner catch, and the whole kit export
                                    // fails rather than only this row.
                                    dataRecord.quantity = Convert.ToDecimal(reader[adaptorDataMapping.getDataMappingFieldAlias("quantity")]);

                                    // When ordering is not mapped, the record keeps whatever
                                    // default ordering value ESDRecordKitComponent gives it.
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("ordering"))
                                    {
                                        dataRecord.ordering = Convert.ToInt32(reader[adaptorDataMapping.getDataMappingFieldAlias("ordering")]);
                                    }
                                    dataRecords.Add(dataRecord);
                                }
                            }
                            //Generate Configs
                            configs.Add("dataFields", this.generateColumnList(adaptorDataMapping.exportFieldMap));
                            // The dataFields list above comes from generateColumnList over the
                            // mapping, so it changes with which optional fields, such as ordering,
                            // are configured. Success is flagged only after every row has been
                            // read.
                            isAlright = true;
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Salesrep data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", adaptorDataMapping.builtDataQuery, MessageLogEvent.DEBUG);
                        }
                        catch (Exception e)
                        {

                            // Any exception while reading or converting rows ends up here, and
                            // isAlright stays false.
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Product Kit data from " + CONNECTOR_INTERNAL_NAME + " data source.", e.Message, MessageLogEvent.ERROR);
                            esdProductKit.message = "An error occurred whilst trying to obtain Product Kit data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                            esdProductKit.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }
                        // Runs after both a successful read and an inner-catch failure. An
                        // exception from Close is caught by the outer handler.
                        linkDB.Close();
                    }
                    catch (Exception e)
                    {
                        // Reached when the connection cannot be opened, the command cannot be
                        // built, or Close throws.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to accounting system datasource or close its connection.", e.Message, MessageLogEvent.ERROR);
                        esdProductKit.message = "The Product Kits could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of the accounting system within the Accounting Connector application.";
                        esdProductKit.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                    }
                }
                else
                {
                    // Mandatory-field failure. No connection is attempted.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The Product Kits export does not have the mandatory fields configured.", "Fields Required: kitAccountingProductID, componentAccountingProductID and quantity", MessageLogEvent.ERROR);
                    esdProductKit.message = "The Product Kits export does not have the mandatory fields configured. These are kitAccountingProductID, componentAccountingProductID and quantity";
                    esdProductKit.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }
            }
            else
            {
                // Reached when there is no "productkit" mapping or its built query is empty.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                esdProductKit.message = "The Product Kits could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Product Kits Export not being configured correctly. Please review the Accounting Connector application's Product Kits export.";
                esdProductKit.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (isAlright)
            {
                // The record array and configs are set only when every row was read without an
                // exception.
                esdProductKit.dataRecords = dataRecords.ToArray();
                esdProductKit.configs = configs;
                esdProductKit.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esdProductKit.message = "Data successfully obtained.";
            }
            return esdProductKit;
        }

        /// <summary>
        /// Works in two modes, chosen by obtainAll. "Y" runs the mapping's query for all products
        /// and fills only the mapped fields. Any other value runs a derived query for one product
        /// ID and also reads on-hand, backordered and reserved quantities from fixed columns.
        /// </summary>
        public override ESDocumentStockQuantity getProductStockQuantities(string keyProductID, string obtainAll)
        {
            MessageLogEvent.addMessage(this.CONNECTOR_INTERNAL_NAME, "Request called to get Stock Levels in " + this.CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            ESDocumentStockQuantity esdStockQuantity = new ESDocumentStockQuantity(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                "An unknown error occurred whilst try to obtain Stock Levels from the accounting system. Please inform us of this issue.",
                new ESDRecordStockQuantity[] { },
                null
            );

            // Query stays empty unless a mode below builds it, and an empty query leads to the
            // configuration-error branch.
            List<ESDRecordStockQuantity> dataRecords = new List<ESDRecordStockQuantity>();
            ESDRecordStockQuantity dataRecord = null;
            bool isAlright = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            string query = "";

            //get data
            AdaptorDataMapping adaptorDataMapping = null;
            // True only in obtain-all mode. It decides whether the product parameter is bound,
            // which row mapping is used and how dataFields is built.
            bool includeKeyProductID = false;

            // A null product ID becomes an empty string so a value can still be bound as the
            // parameter. In obtain-all mode the ID is not used.
            if (keyProductID == null)
            {
                keyProductID = "";
            }

            // Without a "productstock" mapping, query stays empty and the configuration-error
            // branch reports it.
            if (this.adaptorDataMappingList.ContainsKey("productstock"))
            {
                adaptorDataMapping = this.adaptorDataMappingList["productstock"];

                // The comparison is exact and case-sensitive, so "y", "N" or null all take the
                // single-product path.
                if (obtainAll == "Y")
                {
                    query = adaptorDataMapping.builtDataQuery;
                    includeKeyProductID = true;
                }
                else
                {
                    adaptorDataMapping = this.adaptorDataMappingList["productstock"];
                    // The single-product path is built only when qtyAvailable is mapped. Otherwise
                    // query stays empty and the call ends as a configuration error.
                    if (adaptorDataMapping.exportFieldMap.ContainsKey("qtyAvailable"))
                    {
                        // The built query is split at its first "FROM", the three stock columns
                        // are added to the select list, and a filter is appended. For example,
                        // "SELECT A AS keyProductID, B AS qtyAvailable FROM T WHERE C=1" becomes
                        // "SELECT A AS keyProductID, B AS qtyAvailable , ITM_ONHAND, ITM_ONBO,
                        // ITM_ONHOLD FROM T WHERE C=1 AND ITM_NO=?". This requires the built query
                        // to contain "FROM" and to already end in a WHERE clause.
                        String beginning = adaptorDataMapping.builtDataQuery.Substring(0, adaptorDataMapping.builtDataQuery.IndexOf("FROM"));
                        beginning += ", ITM_ONHAND, ITM_ONBO, ITM_ONHOLD ";
                        query = beginning + adaptorDataMapping.builtDataQuery.Substring(adaptorDataMapping.builtDataQuery.IndexOf("FROM")) + " AND ITM_NO=?";
                    }
                }
            }

            if (query.Length > 0)
            {
                try
                {
                    string connectionString = getDatabaseConnectionString(this.properties);
                    OdbcConnection linkDB = new OdbcConnection(connectionString);
                    OdbcCommand linkQuery = new OdbcCommand(query, linkDB);
                    // ODBC binds parameters to "?" markers by position, so the name given here is
                    // only a label. The single added parameter fills the one marker appended
                    // above.
                    if (!includeKeyProductID)
                    {
                        linkQuery.Parameters.AddWithValue("ITM_NO", keyProductID);
                    }

                    // Opened inside the outer try so a connection failure gets the
                    // connection-missing status.
                    linkDB.Open();
                    try
                    {
                        OdbcDataReader reader = linkQuery.ExecuteReader();
                        while (reader.Read())
                        {
                            dataRecord = new ESDRecordStockQuantity();

                            // In obtain-all mode only mapped fields are read, because the three
                            // stock columns are not part of the plain built query.
                            if (includeKeyProductID)
                            {
                                if (adaptorDataMapping.exportFieldMap.ContainsKey("keyProductID"))
                                {
                                    dataRecord.keyProductID = reader[adaptorDataMapping.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                }
                                if (adaptorDataMapping.exportFieldMap.ContainsKey("qtyAvailable"))
                                {
                                    dataRecord.qtyAvailable = Convert.ToDecimal(reader[adaptorDataMapping.getDataMappingFieldAlias("qtyAvailable")]);
                                }
                            }
                            else
                            {
                                //default key fields
                                if (adaptorDataMapping.exportFieldMap.ContainsKey("keyProductID"))
                                {
                                    // Product ID and qtyAvailable are read through aliases, while
                                    // the three columns below are read by the literal names that
                                    // were added to the select list.
                                    dataRecord.keyProductID = reader[adaptorDataMapping.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                }
                                if (adaptorDataMapping.exportFieldMap.ContainsKey("qtyAvailable"))
                                {
                                    dataRecord.qtyAvailable = Convert.ToDecimal(reader[adaptorDataMapping.getDataMappingFieldAlias("qtyAvailable")]);
                                }

                                // Convert.ToDecimal throws on DBNull, so a null in any of these
                                // columns sends control to the inner catch and fails the request.
                                dataRecord.qtyOnHand = Convert.ToDecimal(reader["ITM_ONHAND"]);
                                dataRecord.qtyBackordered = Convert.ToDecimal(reader["ITM_ONBO"]);
                                dataRecord.qtyReserved = Convert.ToDecimal(reader["ITM_ONHOLD"]);
                            }
                            // A record is added for every row returned, even when no mapped field
                            // was read into it.
                            dataRecords.Add(dataRecord);
                        }
                        //Generate Configs
                        if (includeKeyProductID)
                        {
                            // Obtain-all mode reports the mapping's own column list, matching the
                            // fields read above.
                            configs.Add("dataFields", this.generateColumnList(adaptorDataMapping.exportFieldMap));
                        }
                        else
                        {
                            // This path is reached only when qtyAvailable is mapped, so the string
                            // comes out as
                            // "keyProductID,qtyAvailable,qtyOnHand,qtyBackordered,qtyReserved".
                            configs.Add("dataFields", "keyProductID," + (adaptorDataMapping.exportFieldMap.ContainsKey("qtyAvailable") ? "qtyAvailable" : "") + ",qtyOnHand,qtyBackordered,qtyReserved");
                        }

                        // Success is flagged only after the reader has been fully consumed without
                        // an exception.
                        isAlright = true;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Stock Level data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", query, MessageLogEvent.DEBUG);
                    }
                    catch (Exception e)
                    {
                        // The derived query is logged so the generated SQL, including the added
                        // columns and filter, can be checked.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Stock Level data from " + CONNECTOR_INTERNAL_NAME + " data source.", e.Message + " query: " + query, MessageLogEvent.ERROR);
                        esdStockQuantity.message = "An error occurred whilst trying to obtain Stock Level data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        esdStockQuantity.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Runs whether the inner block succeeded or was caught. An exception from
                    // Close falls into the outer catch.
                    linkDB.Close();
                }
                catch (Exception e)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", e.Message, MessageLogEvent.ERROR);
                    esdStockQuantity.message = "The Stock Levels could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    esdStockQuantity.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Reached when there is no "productstock" mapping, or when the single-product path
                // is requested without qtyAvailable mapped.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                esdStockQuantity.message = "The Stock Levels could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Stock Levels Export not being configured correctly. Please review the Accounting Connector application's Stock Levels export.";
                esdStockQuantity.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Attaches records and configs and replaces the preset error only after a complete
            // read.
            if (isAlright)
            {
                esdStockQuantity.dataRecords = dataRecords.ToArray();
                esdStockQuantity.configs = configs;
                esdStockQuantity.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esdStockQuantity.message = "Data successfully obtained.";
            }
            return esdStockQuantity;
        }

        /// <summary>
        /// Reads sales representatives, treating every field as optional. Unmapped fields keep the
        /// record's defaults, and isIndividual is true only for a trimmed value of exactly "Y".
        /// </summary>
        public override ESDocumentSalesRep getSalesReps()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get sales reps in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            // Preset to an unknown error with no records. A branch below or the success block
            // replaces it.
            ESDocumentSalesRep esdSalesRep = new ESDocumentSalesRep(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                "An unknown error occurred whilst try to obtain sales representatives from the accounting system. Please inform us of this issue.",
                new ESDRecordSalesRep[] { },
                null
            );

            List<ESDRecordSalesRep> dataRecords = new List<ESDRecordSalesRep>();
            ESDRecordSalesRep dataRecord = null;
            bool isAlright = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();

            //get data
            AdaptorDataMapping adaptorDataMapping = null;

            if (this.adaptorDataMappingList.ContainsKey("salesrep"))
            {
                adaptorDataMapping = this.adaptorDataMappingList["salesrep"];
            }

            // No field is mandatory here, so a present mapping with a non-empty query is enough to
            // run the export.
            if (adaptorDataMapping != null && adaptorDataMapping.builtDataQuery.Length > 0)
            {
                try
                {
                    // Uses the shared connection helper, and opening inside the outer try routes
                    // connection failures to the connection-missing status.
                    string connectionString = getDatabaseConnectionString(this.properties);
                    OdbcConnection linkDB = new OdbcConnection(connectionString);
                    OdbcCommand linkQuery = new OdbcCommand(adaptorDataMapping.builtDataQuery, linkDB);

                    linkDB.Open();
                    try
                    {
                        OdbcDataReader reader = linkQuery.ExecuteReader();
                        while (reader.Read())
                        {
                            dataRecord = new ESDRecordSalesRep();

                            // Each field is read only when mapped, because
                            // getDataMappingFieldAlias is only consulted for fields in
                            // exportFieldMap. A rep with no mapped fields still produces a record.
                            if (adaptorDataMapping.exportFieldMap.ContainsKey("keySalesRepID"))
                            {
                                dataRecord.keySalesRepID = reader[adaptorDataMapping.getDataMappingFieldAlias("keySalesRepID")].ToString().Trim();
                            }
                            if (adaptorDataMapping.exportFieldMap.ContainsKey("salesRepCode"))
                            {
                                dataRecord.salesRepCode = reader[adaptorDataMapping.getDataMappingFieldAlias("salesRepCode")].ToString().Trim();
                            }
                            if (adaptorDataMapping.exportFieldMap.ContainsKey("contact"))
                            {
                                dataRecord.contact = reader[adaptorDataMapping.getDataMappingFieldAlias("contact")].ToString().Trim();
                            }
                            if (adaptorDataMapping.exportFieldMap.ContainsKey("name"))
                            {
                                dataRecord.name = reader[adaptorDataMapping.getDataMappingFieldAlias("name")].ToString().Trim();
                            }

                            // Defaults to false so that an unmapped isIndividual, or any value
                            // other than "Y" such as "y" or "1", gives a non-individual. The &&
                            // stops an unmapped alias from being read.
                            dataRecord.isIndividual = false;
                            if (adaptorDataMapping.exportFieldMap.ContainsKey("isIndividual") && reader[adaptorDataMapping.getDataMappingFieldAlias("isIndividual")].ToString().Trim() == "Y")
                            {
                                dataRecord.isIndividual = true;
                            }

                            // One record is added per row, with no de-duplication by rep ID.
                            dataRecords.Add(dataRecord);
                        }
                        //Generate Configs
                        configs.Add("dataFields", generateColumnList(adaptorDataMapping.exportFieldMap));

                        // The dataFields list above is generated from the mapping, so it names
                        // exactly the fields the mapping configures. Success is flagged only after
                        // all rows have been read.
                        isAlright = true;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Salesrep data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", adaptorDataMapping.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception e)
                    {
                        // Any read or conversion error lands here and leaves isAlright false.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Sales Representative data from " + CONNECTOR_INTERNAL_NAME + " data source.", e.Message, MessageLogEvent.ERROR);
                        esdSalesRep.message = "An error occurred whilst trying to obtain Sales Representative data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        esdSalesRep.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Closes after either outcome of the inner block. An exception from Close is
                    // caught by the outer handler.
                    linkDB.Close();
                }
                catch (Exception e)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", e.Message, MessageLogEvent.ERROR);
                    esdSalesRep.message = "The Sales Representatives could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of the accounting system within the Accounting Connector application.";
                    esdSalesRep.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Reached when the "salesrep" mapping is absent or its built query is empty.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                esdSalesRep.message = "The Sales Representatives could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Sales Representatives Export not being configured correctly. Please review the Accounting Connector application's Sales Representatives export.";
                esdSalesRep.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records and configs are attached, and success is set, only after a complete read.
            if (isAlright)
            {
                esdSalesRep.dataRecords = dataRecords.ToArray();
                esdSalesRep.configs = configs;
                esdSalesRep.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esdSalesRep.message = "Data successfully obtained.";
            }
            return esdSalesRep;
        }
    }
}
