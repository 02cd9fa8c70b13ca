/*
 * Static methods that read contracts, price levels and price-level prices from ODBC queries and
 * return them as ecommerce standards documents. Each export starts from an error-unknown document.
 * It opens a connection from the mapping's data source details, runs the mapping's prebuilt query,
 * and copies each row's columns into records. A column is read by its mapped alias only when the
 * field map has that key and the value is not DBNull. Only a completed read loop sets a success
 * flag, which attaches the records, a "dataFields" config entry and success status. The contract
 * export runs its two link queries first and keys their results by contract ID, so the final
 * contract query can attach product and account IDs.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;

using ConnectorLibrary;
using EcommerceStandardsDocuments;



namespace AdaptorGeneric1
{
    /// <summary>
    /// The ODBC data source is used for reading and writing data using an ODBC connection. 
    /// 
    /// </summary>
    public partial class AdaptorDataSourceTypeODBC
    {






        /// <summary>
        /// Ignores the account, product and quantity it is given and always returns a success
        /// document with an empty record array and an empty config dictionary, so callers see
        /// success but receive no prices.
        /// </summary>
        public static ESDocumentCustomerAccountEnquiryProductPrice getProductCustomerAccountPrice(AdaptorGeneric1 adaptor, String keyCustomerAccountID, String keyProductID, decimal quantity)
        {
            return new ESDocumentCustomerAccountEnquiryProductPrice(WebResultConstants.RESULT_SUCCESS, "No data is set to return from the accounting connector.", new ESDRecordCustomerAccountEnquiryProductPrice[0], new Dictionary<string, String>());
        }



        /// <summary>
        /// Builds contract records from the contractExport query and attaches product IDs and
        /// account IDs gathered from the two link exports. The link exports run only when their
        /// data source is ODBC and their field map holds both key fields. contractExport is cast to
        /// the ODBC source directly, so a missing or non-ODBC source throws and is reported through
        /// the outer catch as an incorrect configuration.
        /// </summary>
        public static ESDocumentCustomerAccountContract getContracts(AdaptorGeneric1 adaptor, AdaptorDataMapping contractExport, AdaptorDataMapping contractCustomerAccountExport, AdaptorDataMapping contractProductExport)
        {

            // The default status and message stay in place unless a later step replaces them.
            // Records and configs remain null unless the contract query completes.
            ESDocumentCustomerAccountContract returnDoc = new ESDocumentCustomerAccountContract(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);

            List<ESDRecordCustomerAccountContract> contracts = new List<ESDRecordCustomerAccountContract>();
            // Reassigned to a fresh record for each accepted row, so no values carry over between
            // contracts.
            ESDRecordCustomerAccountContract contract = null;


            // LOAD THE DATA FIRST INTO DICTIONARIES INDEXED BY KEY CONTRACT IDS

            Dictionary<String, List<String>> contractProductMapping = new Dictionary<string, List<string>>();
            // Maps a trimmed contract ID to the account IDs read for it. List.Add does no
            // duplicate check, so a repeated row adds the same account twice.
            Dictionary<String, List<String>> contractCustomerAccountMapping = new Dictionary<string, List<string>>();


            // Becomes true only after the contract read loop and the config step both finish. It
            // is the sole gate for copying records and success status into the returned document.
            Boolean success = false;

            Dictionary<String, String> configs = new Dictionary<string, string>();

            // Set when either link query fails while executing or reading. Every later query is
            // then skipped, and the document keeps the data source processing error written by
            // that failure.
            Boolean hasError = false;




            /*
             * 
             * Export contract data to customer account only if data mapping has been given
             * 
             * In some cases, there may not be a ability to provide a mapping of customer accounts to themselves (2 way iteration)
             * 
             */


            try
            {
                // The product link query is skipped silently when the source is absent, is not
                // ODBC, or either key field is unmapped. Contracts then get no keyProductIDs. A
                // null contractProductExport throws here and lands in the outer catch.
                if (contractProductExport.adaptorDataSource != null && contractProductExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC && contractProductExport.exportFieldMap.ContainsKey("keyContractID") && contractProductExport.exportFieldMap.ContainsKey("keyProductID"))
                {
                    AdaptorDataSourceODBC dataSource = (AdaptorDataSourceODBC)contractProductExport.adaptorDataSource;

                    // The connection string is built from the data source name, user name and
                    // password held on the mapping's ODBC source.
                    OdbcConnection oConnection = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName, dataSource.dataSourceUserName, dataSource.dataSourceUserPassword));

                    OdbcCommand dataCommand = new OdbcCommand(contractProductExport.builtDataQuery, oConnection);


                    // Open sits outside the inner try. A failure to connect therefore goes to the
                    // outer catch and is reported as incorrect configuration, not as a processing
                    // error.
                    oConnection.Open();

                    try
                    {
                        OdbcDataReader readerResult = dataCommand.ExecuteReader();

                        while (readerResult.Read())
                        {
                            // A row is ignored when either mapped column is DBNull. Columns are
                            // looked up through the alias that the mapping gives for each field.
                            if (readerResult[contractProductExport.getDataMappingFieldAlias("keyContractID")] != DBNull.Value && readerResult[contractProductExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                            {
                                String keyContractID = readerResult[contractProductExport.getDataMappingFieldAlias("keyContractID")].ToString().Trim();
                                String keyProductID = readerResult[contractProductExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();



                                // Blank IDs after trimming are also dropped. Example: rows (" C1
                                // ", "P9") and ("C1", "P10") both key on "C1" and give the list
                                // ["P9", "P10"].
                                if (!String.IsNullOrWhiteSpace(keyContractID) && !String.IsNullOrWhiteSpace(keyProductID))
                                {
                                    if (contractProductMapping.ContainsKey(keyContractID))
                                    {
                                        contractProductMapping[keyContractID].Add(keyProductID);
                                    }
                                    else
                                    {
                                        contractProductMapping.Add(keyContractID, new List<String>() { keyProductID });
                                    }
                                }
                            }
                        }

                        // The reader is closed here only when the loop ends normally.
                        readerResult.Close();
                    }
                    catch (Exception ex)
                    {
                        // The exception text goes into the message and the status becomes a data
                        // source processing error. hasError keeps the account link query and the
                        // contract query from running. Because the catch swallows the exception,
                        // the connection below is still closed.
                        returnDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                        returnDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        hasError = true;
                    }

                    // Reached after a completed read or after a caught read failure.
                    oConnection.Close();
                }


                // if supply data mapping for contract to customer account, 

                if (!hasError)
                {
                    // Same conditions as the product link step, but it needs keyAccountID instead
                    // of keyProductID. If any condition fails, contracts get no keyAccountIDs.
                    if (contractCustomerAccountExport.adaptorDataSource != null && contractCustomerAccountExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC && contractCustomerAccountExport.exportFieldMap.ContainsKey("keyContractID") && contractCustomerAccountExport.exportFieldMap.ContainsKey("keyAccountID"))
                    {
                        AdaptorDataSourceODBC dataSource = (AdaptorDataSourceODBC)contractCustomerAccountExport.adaptorDataSource;

                        OdbcConnection oConnection = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName, dataSource.dataSourceUserName, dataSource.dataSourceUserPassword));

                        OdbcCommand dataCommand = new OdbcCommand(contractCustomerAccountExport.builtDataQuery, oConnection);

                        oConnection.Open();

                        try
                        {
                            OdbcDataReader readerResult = dataCommand.ExecuteReader();

                            while (readerResult.Read())
                            {
                                if (readerResult[contractCustomerAccountExport.getDataMappingFieldAlias("keyContractID")] != DBNull.Value && readerResult[contractCustomerAccountExport.getDataMappingFieldAlias("keyAccountID")] != DBNull.Value)
                                {
                                    String keyContractID = readerResult[contractCustomerAccountExport.getDataMappingFieldAlias("keyContractID")].ToString().Trim();
                                    String keyAccountID = readerResult[contractCustomerAccountExport.getDataMappingFieldAlias("keyAccountID")].ToString().Trim();


                                    // Blank trimmed IDs are skipped. Each valid pair is appended
                                    // under its contract key, creating the list on first sight.
                                    if (!String.IsNullOrWhiteSpace(keyContractID) && !String.IsNullOrWhiteSpace(keyAccountID))
                                    {
                                        if (contractCustomerAccountMapping.ContainsKey(keyContractID))
                                        {
                                            contractCustomerAccountMapping[keyContractID].Add(keyAccountID);
                                        }
                                        else
                                        {
                                            contractCustomerAccountMapping.Add(keyContractID, new List<String>() { keyAccountID });
                                        }
                                    }
                                }
                            }

                            readerResult.Close();
                        }
                        catch (Exception ex)
                        {
                            // Sets the same processing error as the product link step, and
                            // hasError then skips the contract query.
                            returnDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                            returnDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            hasError = true;
                        }

                        oConnection.Close();
                    }
                }




                /*
                 * 
                 * ACTUAL CONTRACT EXPORT
                 * 
                 */


                if (!hasError)
                {
                    // No null or type check is made here. A missing or non-ODBC contract source
                    // throws InvalidCastException or NullReferenceException, and the outer catch
                    // reports it as incorrect configuration.
                    AdaptorDataSourceODBC dataSource = (AdaptorDataSourceODBC)contractExport.adaptorDataSource;

                    OdbcConnection oConnection = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName, dataSource.dataSourceUserName, dataSource.dataSourceUserPassword));

                    OdbcCommand dataCommand = new OdbcCommand(contractExport.builtDataQuery, oConnection);

                    oConnection.Open();

                    try
                    {
                        dataCommand = new OdbcCommand(contractExport.builtDataQuery, oConnection);

                        OdbcDataReader readerResult = dataCommand.ExecuteReader();


                        // Each row yields at most one contract record.
                        while (readerResult.Read())
                        {
                            // Rows with a null contract ID are dropped. If keyContractID is not
                            // mapped at all, every row is dropped, and the export still succeeds
                            // with an empty record array.
                            if (contractExport.exportFieldMap.ContainsKey("keyContractID") && readerResult[contractExport.getDataMappingFieldAlias("keyContractID")] != DBNull.Value)
                            {
                                contract = new ESDRecordCustomerAccountContract();

                                // Trimmed in the same way as the link keys so the dictionary
                                // lookups below match. A blank ID is not rejected here, unlike in
                                // the link steps.
                                contract.keyContractID = readerResult[contractExport.getDataMappingFieldAlias("keyContractID")].ToString().Trim();



                                // Optional text fields are copied trimmed only when mapped and
                                // non-null. Otherwise the record keeps its default value.
                                if (contractExport.exportFieldMap.ContainsKey("contractCode") && readerResult[contractExport.getDataMappingFieldAlias("contractCode")] != DBNull.Value)
                                {
                                    contract.contractCode = readerResult[contractExport.getDataMappingFieldAlias("contractCode")].ToString().Trim();
                                }



                                if (contractExport.exportFieldMap.ContainsKey("description") && readerResult[contractExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                                {
                                    contract.description = readerResult[contractExport.getDataMappingFieldAlias("description")].ToString().Trim();
                                }



                                if (contractExport.exportFieldMap.ContainsKey("type") && readerResult[contractExport.getDataMappingFieldAlias("type")] != DBNull.Value)
                                {
                                    contract.type = readerResult[contractExport.getDataMappingFieldAlias("type")].ToString().Trim();
                                }



                                // EXPIRE DATE
                                if (contractExport.exportFieldMap.ContainsKey("expireDate") && readerResult[contractExport.getDataMappingFieldAlias("expireDate")] != DBNull.Value)
                                {
                                    // The expiry value is read as text so both numeric and date
                                    // formats can be handled.
                                    String expireDateStr = readerResult[contractExport.getDataMappingFieldAlias("expireDate")].ToString().Trim();


                                    long expireDateLong = 0;

                                    // A value that parses as a 64-bit integer is used directly as
                                    // milliseconds. Any other text is treated as a date string.
                                    if (!Int64.TryParse(expireDateStr, out expireDateLong))
                                    {

                                        // Date
                                        try
                                        {
                                            // DateTime.Parse uses the current culture, and the
                                            // result is measured from 1970-01-01 without any
                                            // time-zone conversion. Example: "1970-01-02" gives
                                            // one day, which is 86,400,000 milliseconds.
                                            contract.expireDate = (long)(DateTime.Parse(expireDateStr) - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds;
                                        }
                                        catch
                                        {

                                            // the date could not be read, so indicate that the contract never expires
                                            contract.expireDate = (long)(new DateTime(9999, 12, 12, 0, 0, 0, 0) - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds;
                                        }

                                    }
                                    else
                                    {
                                        // Numeric values are stored unchanged. "1700000000000" is
                                        // taken as milliseconds, and a value given in seconds is
                                        // not scaled.
                                        contract.expireDate = expireDateLong;
                                    }
                                }




                                // Unmapped or null columns leave the field at its record default.
                                if (contractExport.exportFieldMap.ContainsKey("forceContractPrice") && readerResult[contractExport.getDataMappingFieldAlias("forceContractPrice")] != DBNull.Value)
                                {
                                    String forceContractPrice = readerResult[contractExport.getDataMappingFieldAlias("forceContractPrice")].ToString().Trim();

                                    // Defaults to "N" so that any value other than exactly "Y"
                                    // after trimming, such as "y", "1" or "Yes", is stored as "N".
                                    contract.forceContractPrice = "N";

                                    if (forceContractPrice == "Y")
                                    {
                                        contract.forceContractPrice = "Y";
                                    }
                                } 








                                // MAP PRODUCTS

                                List<string> stmpContractProductMapping = null;

                                // The product list is copied into an array. A contract with no
                                // link rows leaves keyProductIDs unset.
                                if (contractProductMapping.TryGetValue(contract.keyContractID, out stmpContractProductMapping))
                                {
                                    contract.keyProductIDs = stmpContractProductMapping.ToArray();
                                }





                                // MAP CUSTOMER ACCOUNT

                                List<string> stmpContractCustomerAccountMapping = null;

                                // Account IDs are attached the same way as product IDs. A contract
                                // with no account link rows leaves keyAccountIDs unset.
                                if (contractCustomerAccountMapping.TryGetValue(contract.keyContractID, out stmpContractCustomerAccountMapping))
                                {
                                    // map the account(s)

                                    contract.keyAccountIDs = stmpContractCustomerAccountMapping.ToArray();
                                }






                                // No de-duplication is done. Two rows with the same contract ID
                                // give two records, and both carry the same linked IDs.
                                contracts.Add(contract);
                            }
                        }


                        // add configs to return data

                        configs.Add("dataFields", generateColumnList(contractExport.exportFieldMap));

                        // The success message carries the query text that was run.
                        success = true;
                        returnDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 1, contractExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception ex)
                    {
                        // A failure during the contract read leaves success false, so no records
                        // or configs are attached. Status becomes a data source processing error,
                        // and the exception text goes into the message.
                        returnDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                        returnDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    oConnection.Close();
                }
            }
            catch (Exception ex)
            {
                // Catches exceptions thrown outside the inner try blocks, such as casts,
                // connection creation and Open, and reports them as incorrect connector
                // configuration.
                returnDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 3, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                returnDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }



            // Only on success are the collected records, the "dataFields" config and success
            // status copied into the document. In every other case, dataRecords and configs stay
            // null.
            if (success)
            {
                returnDoc.dataRecords = contracts.ToArray();
                returnDoc.configs = configs;
                returnDoc.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }



            return returnDoc;
        }





        /// <summary>
        /// Runs one query and turns each row with a non-null keyPriceLevelID into a price level
        /// record with an optional label. It uses the same default document, success gate and
        /// two-level error handling as the contract export.
        /// </summary>
        public static ESDocumentPriceLevel getPriceLevels(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            ESDocumentPriceLevel returnDoc = new ESDocumentPriceLevel(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Price Level", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);

            List<ESDRecordPriceLevel> priceLevels = new List<ESDRecordPriceLevel>();
            ESDRecordPriceLevel priceLevel = null;


            Boolean success = false;

            Dictionary<String, String> configs = new Dictionary<string, string>();



            try
            {

                // The mapping's source must be an ODBC source. Otherwise the cast throws, and the
                // outer catch reports incorrect configuration.
                AdaptorDataSourceODBC dataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;

                OdbcConnection oConnection = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName, dataSource.dataSourceUserName, dataSource.dataSourceUserPassword));

                OdbcCommand dataCommand = new OdbcCommand(dataExport.builtDataQuery, oConnection);

                oConnection.Open();

                try
                {
                    OdbcDataReader readerResult = dataCommand.ExecuteReader();

                    while (readerResult.Read())
                    {
                        // Rows with a null keyPriceLevelID, or every row when that key is
                        // unmapped, are skipped without error.
                        if (dataExport.exportFieldMap.ContainsKey("keyPriceLevelID") && readerResult[dataExport.getDataMappingFieldAlias("keyPriceLevelID")] != DBNull.Value)
                        {
                            priceLevel = new ESDRecordPriceLevel();

                            priceLevel.keyPriceLevelID = readerResult[dataExport.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();



                            if (dataExport.exportFieldMap.ContainsKey("label") && readerResult[dataExport.getDataMappingFieldAlias("label")] != DBNull.Value)
                            {
                                priceLevel.label = readerResult[dataExport.getDataMappingFieldAlias("label")].ToString().Trim();
                            }


                            // Duplicate price level IDs across rows are kept as separate records.
                            priceLevels.Add(priceLevel);
                        }
                    }


                    // add configs to return data

                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                    // Set only after every row is read and the config entry is added.
                    success = true;
                    returnDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Price Level", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception ex)
                {
                    // A failure while executing or reading keeps success false and records a data
                    // source processing error with the exception text.
                    returnDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Price Level", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                    returnDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                oConnection.Close();
            }
            catch (Exception ex)
            {
                // Setup failures such as a bad cast or failed Open give incorrect configuration
                // status.
                returnDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Price Level", 3, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                returnDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }



            // Records and configs are attached only when the read completed. Otherwise they stay
            // null.
            if (success)
            {
                returnDoc.dataRecords = priceLevels.ToArray();
                returnDoc.configs = configs;
                returnDoc.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }



            return returnDoc;



        }






        /// <summary>
        /// Reads one price row per query row, copying mapped key fields, reference fields, price
        /// and tax rate. Unlike the price level export, no row is filtered out, so a row with every
        /// key null or unmapped still becomes a record with default values.
        /// </summary>
        public static ESDocumentPrice getProductPriceLevelPricing(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            ESDocumentPrice returnDoc = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);

            List<ESDRecordPrice> prices = new List<ESDRecordPrice>();
            ESDRecordPrice price = null;


            Boolean success = false;

            Dictionary<String, String> configs = new Dictionary<string, string>();




            try
            {
                // The cast requires an ODBC source. A mismatch is reported by the outer catch as
                // incorrect configuration.
                AdaptorDataSourceODBC dataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;

                OdbcConnection oConnection = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName, dataSource.dataSourceUserName, dataSource.dataSourceUserPassword));

                OdbcCommand dataCommand = new OdbcCommand(dataExport.builtDataQuery, oConnection);

                oConnection.Open();

                try
                {
                    OdbcDataReader readerResult = dataCommand.ExecuteReader();

                    while (readerResult.Read())
                    {


                        // A new record is created for every row before any field is checked, which
                        // is why every row reaches the list.
                        price = new ESDRecordPrice();


                        if (dataExport.exportFieldMap.ContainsKey("keyPriceLevelID") && readerResult[dataExport.getDataMappingFieldAlias("keyPriceLevelID")] != DBNull.Value)
                        {
                            // Text key fields are trimmed when mapped and non-null. Otherwise they
                            // are left at their defaults.
                            price.keyPriceLevelID = readerResult[dataExport.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();
                        }


                        if (dataExport.exportFieldMap.ContainsKey("keyProductID") && readerResult[dataExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                        {
                            price.keyProductID = readerResult[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                        }

                        if (dataExport.exportFieldMap.ContainsKey("keySellUnitID") && readerResult[dataExport.getDataMappingFieldAlias("keySellUnitID")] != DBNull.Value)
                        {
                            price.keySellUnitID = readerResult[dataExport.getDataMappingFieldAlias("keySellUnitID")].ToString().Trim();
                        }


                        if (dataExport.exportFieldMap.ContainsKey("referenceID") && readerResult[dataExport.getDataMappingFieldAlias("referenceID")] != DBNull.Value)
                        {
                            price.referenceID = readerResult[dataExport.getDataMappingFieldAlias("referenceID")].ToString().Trim();
                        }


                        if (dataExport.exportFieldMap.ContainsKey("referenceType") && readerResult[dataExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value)
                        {
                            price.referenceType = readerResult[dataExport.getDataMappingFieldAlias("referenceType")].ToString().Trim();
                        }


                        // Convert.ToDecimal is applied to the raw column value, and strings are
                        // parsed with the current culture. A value that cannot convert, such as
                        // "abc", becomes 0 instead of failing the export, while DBNull leaves the
                        // default.
                        if (dataExport.exportFieldMap.ContainsKey("price") && readerResult[dataExport.getDataMappingFieldAlias("price")] != DBNull.Value)
                        {
                            try
                            {
                                price.price = Convert.ToDecimal(readerResult[dataExport.getDataMappingFieldAlias("price")]);
                            }
                            catch (Exception)
                            {
                                price.price = 0;
                            }
                        }


                        // The tax rate follows the same rule as price: unconvertible values become
                        // 0, and null or unmapped values keep the default.
                        if (dataExport.exportFieldMap.ContainsKey("taxRate") && readerResult[dataExport.getDataMappingFieldAlias("taxRate")] != DBNull.Value)
                        {
                            try
                            {
                                price.taxRate = Convert.ToDecimal(readerResult[dataExport.getDataMappingFieldAlias("taxRate")]);
                            }
                            catch (Exception)
                            {
                                price.taxRate = 0;
                            }
                        }




                        // Added unconditionally, so the record count always equals the number of
                        // rows read.
                        prices.Add(price);

                    }


                    // add configs to return data

                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                    // The success flag and a success message with the query text are set only
                    // after the loop and the config step complete.
                    success = true;
                    returnDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception ex)
                {
                    // A read failure discards the collected rows by leaving success false, and
                    // marks a data source processing error.
                    returnDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                    returnDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                oConnection.Close();
            }
            catch (Exception ex)
            {
                // Failures before the read, such as the cast, connection creation or Open, are
                // reported as incorrect configuration.
                returnDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 3, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                returnDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }



            // Only a completed read attaches prices, configs and success status. A failed run
            // returns null records.
            if (success)
            {
                returnDoc.dataRecords = prices.ToArray();
                returnDoc.configs = configs;
                returnDoc.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }



            return returnDoc;



        }





        /// <summary>
        /// Same flow as the price-level pricing export, with a quantity column added. Rows for the
        /// same product and price level can therefore carry different quantity values. Every row
        /// becomes a record, and unconvertible numbers fall back to 0.
        /// </summary>
        public static ESDocumentPrice getProductPriceLevelQuantityPricing(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            ESDocumentPrice returnDoc = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);

            List<ESDRecordPrice> prices = new List<ESDRecordPrice>();
            ESDRecordPrice price = null;


            Boolean success = false;

            Dictionary<String, String> configs = new Dictionary<string, string>();



            try
            {
                // Requires an ODBC source on the mapping. Otherwise the outer catch reports
                // incorrect configuration.
                AdaptorDataSourceODBC dataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;

                OdbcConnection oConnection = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName, dataSource.dataSourceUserName, dataSource.dataSourceUserPassword));

                OdbcCommand dataCommand = new OdbcCommand(dataExport.builtDataQuery, oConnection);

                oConnection.Open();

                try
                {
                    OdbcDataReader readerResult = dataCommand.ExecuteReader();

                    while (readerResult.Read())
                    {


                        // A record is made for every row, whether or not its key columns are
                        // present.
                        price = new ESDRecordPrice();


                        if (dataExport.exportFieldMap.ContainsKey("keyPriceLevelID") && readerResult[dataExport.getDataMappingFieldAlias("keyPriceLevelID")] != DBNull.Value)
                        {
                            price.keyPriceLevelID = readerResult[dataExport.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();
                        }


                        if (dataExport.exportFieldMap.ContainsKey("keyProductID") && readerResult[dataExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                        {
                            price.keyProductID = readerResult[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                        }

                        if (dataExport.exportFieldMap.ContainsKey("keySellUnitID") && readerResult[dataExport.getDataMappingFieldAlias("keySellUnitID")] != DBNull.Value)
                        {
                            price.keySellUnitID = readerResult[dataExport.getDataMappingFieldAlias("keySellUnitID")].ToString().Trim();
                        }


                        if (dataExport.exportFieldMap.ContainsKey("referenceID") && readerResult[dataExport.getDataMappingFieldAlias("referenceID")] != DBNull.Value)
                        {
                            price.referenceID = readerResult[dataExport.getDataMappingFieldAlias("referenceID")].ToString().Trim();
                        }


                        if (dataExport.exportFieldMap.ContainsKey("referenceType") && readerResult[dataExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value)
                        {
                            price.referenceType = readerResult[dataExport.getDataMappingFieldAlias("referenceType")].ToString().Trim();
                        }


                        // Price uses the same culture-based conversion with a fallback to 0 on
                        // failure.
                        if (dataExport.exportFieldMap.ContainsKey("price") && readerResult[dataExport.getDataMappingFieldAlias("price")] != DBNull.Value)
                        {
                            try
                            {
                                price.price = Convert.ToDecimal(readerResult[dataExport.getDataMappingFieldAlias("price")]);
                            }
                            catch (Exception)
                            {
                                price.price = 0;
                            }
                        }


                        // Quantity is converted the same way as price: failures give 0, and a null
                        // or unmapped column leaves the default.
                        if (dataExport.exportFieldMap.ContainsKey("quantity") && readerResult[dataExport.getDataMappingFieldAlias("quantity")] != DBNull.Value)
                        {
                            try
                            {
                                price.quantity = Convert.ToDecimal(readerResult[dataExport.getDataMappingFieldAlias("quantity")]);
                            }
                            catch (Exception)
                            {
                                price.quantity = 0;
                            }
                        }


                        // Tax rate conversion failures also give 0.
                        if (dataExport.exportFieldMap.ContainsKey("taxRate") && readerResult[dataExport.getDataMappingFieldAlias("taxRate")] != DBNull.Value)
                        {
                            try
                            {
                                price.taxRate = Convert.ToDecimal(readerResult[dataExport.getDataMappingFieldAlias("taxRate")]);
                            }
                            catch (Exception)
                            {
                                price.taxRate = 0;
                            }
                        }




                        // No row is filtered or merged, so duplicate product and level rows stay
                        // as separate records.
                        prices.Add(price);

                    }


                    // add configs to return data

                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                    // Success is set only after every row and the config entry are processed.
                    success = true;
                    returnDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception ex)
                {
                    // A read failure leaves success false and reports a data source processing
                    // error with the exception text.
                    returnDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                    returnDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                oConnection.Close();
            }
            catch (Exception ex)
            {
                // Setup failures outside the inner try are reported as incorrect connector
                // configuration.
                returnDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 3, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                returnDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }



            // On success the prices, the "dataFields" config and success status replace the
            // defaults. Otherwise records and configs stay null.
            if (success)
            {
                returnDoc.dataRecords = prices.ToArray();
                returnDoc.configs = configs;
                returnDoc.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }



            return returnDoc;



        }

    }
}
