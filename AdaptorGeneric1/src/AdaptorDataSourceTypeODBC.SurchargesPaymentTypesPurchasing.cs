/*
 * Exports surcharges, payment types, purchasers and supplier accounts from an ODBC data source
 * into standards documents, with one static method for each kind. Each method builds a document
 * whose status starts as RESULT_ERROR_UNKNOWN. It casts the mapping's data source to its ODBC
 * settings, opens a connection, runs the mapping's prebuilt query and turns each row whose key
 * column is mapped and non-null into a record. Optional columns are copied only when they are also
 * mapped and non-null. Two nested catch blocks separate failures before the query runs from
 * failures while it runs or is read, and each sets its own status and message. Records and the
 * column list reach the document only after the whole read finishes, so a failure part way through
 * returns no records.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using OdbcType = System.Data.Odbc.OdbcType;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeODBC
    {
        /// <summary>
        /// Reads surcharge rows through dataExport.builtDataQuery. dataExport.adaptorDataSource
        /// must hold an AdaptorDataSourceODBC. Exceptions raised inside the try blocks are turned
        /// into a status and message on the returned document rather than passed to the caller.
        /// </summary>
        public static ESDocumentSurcharge getSurcharges(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // The document starts out as an unknown error with a first message. Later steps
            // overwrite the status and message, so whichever path finishes last decides what the
            // caller sees.
            ESDocumentSurcharge result = new ESDocumentSurcharge(WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Surcharges",
                        5,
                        "",
                        DATA_SOURCE_INTERNAL_NAME),
                null, null);

            // Rows are gathered here first and copied into the document only once databaseOK is
            // true.
            List<ESDRecordSurcharge> records = new List<ESDRecordSurcharge>();
            // Reassigned to a new instance for each accepted row, so two entries in records never
            // share one object.
            ESDRecordSurcharge record = null;

            // Becomes true only after the read loop and the dataFields entry have both completed.
            // It is the only gate for attaching records and setting RESULT_SUCCESS.
            Boolean databaseOK = false;

            // Ends up holding a single entry, keyed "dataFields", built from the export field map.
            Dictionary<String, String> configs = new Dictionary<string, string>();
            Dictionary<String, int> timezoneOffsets = new Dictionary<string, int>();

            try
            {
                // If this cast fails, or building or opening the connection fails, control goes to
                // the outer catch and the result is RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION
                // rather than a processing error.
                AdaptorDataSourceODBC dataSourceODBC = (AdaptorDataSourceODBC) dataExport.adaptorDataSource;

                // The connection string comes from the DSN name, user name and password stored on
                // the ODBC data source settings.
                OdbcConnection sourceConnection = new OdbcConnection(getODBCConnectionString(
                    dataSourceODBC.dataSourceName,
                    dataSourceODBC.dataSourceUserName,
                    dataSourceODBC.dataSourceUserPassword));

                // The query text is sent as it is with no parameters added, so builtDataQuery must
                // already be a complete statement that the driver accepts.
                OdbcCommand sourceCommand = new OdbcCommand(dataExport.builtDataQuery, sourceConnection);

                // The connection is opened before the inner try, so a connection failure counts as
                // a configuration problem and not as a data processing problem.
                sourceConnection.Open();

                bool isFieldType;

                // Anything thrown from here to the end of the loop gives
                // RESULT_ERROR_DATA_SOURCE_PROCESSING and leaves databaseOK false, which throws
                // away any records already read. That includes bad SQL in ExecuteReader and a
                // mapped alias with no matching column in the result set, which makes the reader
                // indexer throw.
                try
                {
                    OdbcDataReader sourceReader = sourceCommand.ExecuteReader();
                    // Makes one forward pass over the result set. Each row yields at most one
                    // record.
                    while (sourceReader.Read())
                    {

                        //Key Surcharge
                        isFieldType = dataExport.exportFieldMap.ContainsKey("keySurchargeID") && sourceReader[dataExport.getDataMappingFieldAlias("keySurchargeID")] != DBNull.Value;
                        // A row becomes a record only when keySurchargeID is mapped and its column
                        // is non-null. The && short-circuit stops the reader from being indexed
                        // with the alias of an unmapped field. If the key is not mapped at all,
                        // every row is skipped and the export still succeeds with zero records.
                        if (isFieldType)
                        {
                            record = new ESDRecordSurcharge();
                            // Every text field is read through ToString and then Trim, so a padded
                            // value such as "  S1   " is stored as "S1".
                            record.keySurchargeID = sourceReader[dataExport.getDataMappingFieldAlias("keySurchargeID")].ToString().Trim();

                            //Surcharge Code
                            isFieldType = dataExport.exportFieldMap.ContainsKey("surchargeCode") && sourceReader[dataExport.getDataMappingFieldAlias("surchargeCode")] != DBNull.Value;
                            // Each optional field follows the same pattern. An unmapped or NULL
                            // column leaves the property unassigned rather than setting an empty
                            // string.
                            if (isFieldType)
                            {
                                record.surchargeCode = sourceReader[dataExport.getDataMappingFieldAlias("surchargeCode")].ToString().Trim();
                            }

                            //Label
                            isFieldType = dataExport.exportFieldMap.ContainsKey("surchargeLabel") && sourceReader[dataExport.getDataMappingFieldAlias("surchargeLabel")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.surchargeLabel = sourceReader[dataExport.getDataMappingFieldAlias("surchargeLabel")].ToString().Trim();
                            }

                            //Description
                            isFieldType = dataExport.exportFieldMap.ContainsKey("description") && sourceReader[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.description = sourceReader[dataExport.getDataMappingFieldAlias("description")].ToString().Trim();
                            }

                            //Surcharge Type
                            isFieldType = dataExport.exportFieldMap.ContainsKey("surchargeType") && sourceReader[dataExport.getDataMappingFieldAlias("surchargeType")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.surchargeType = sourceReader[dataExport.getDataMappingFieldAlias("surchargeType")].ToString().Trim();
                            }

                            //Taxcode ID
                            isFieldType = dataExport.exportFieldMap.ContainsKey("keyTaxcodeID") && sourceReader[dataExport.getDataMappingFieldAlias("keyTaxcodeID")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.keyTaxcodeID = sourceReader[dataExport.getDataMappingFieldAlias("keyTaxcodeID")].ToString().Trim();
                            }

                            //Always Show in Orders
                            isFieldType = dataExport.exportFieldMap.ContainsKey("alwaysShowInOrders") && sourceReader[dataExport.getDataMappingFieldAlias("alwaysShowInOrders")] != DBNull.Value;
                            // This flag is stored as exactly "Y" or "N". Only a trimmed value
                            // equal to "Y" gives "Y", so " Y " becomes "Y" while "y", "1" or "Yes"
                            // become "N". A NULL or unmapped column leaves the flag unassigned
                            // rather than "N".
                            if (isFieldType)
                            {
                                String s = sourceReader[dataExport.getDataMappingFieldAlias("alwaysShowInOrders")].ToString().Trim();
                                record.alwaysShowInOrders = "N";
                                if (s == "Y")
                                {
                                    record.alwaysShowInOrders = "Y";
                                }
                            }

                            // This sits inside the key check, so a row with a NULL key is dropped
                            // without failing the export.
                            records.Add(record);
                        }
                    }

                    // Runs only after every row has been read. The dictionary is created fresh on
                    // each call, so this Add cannot meet a duplicate key.
                    configs.Add(
                        "dataFields", 
                        generateColumnList(dataExport.exportFieldMap));
                    // Set before the message call. If that call threw, the inner catch would
                    // overwrite the status but databaseOK would stay true, and the success block
                    // below would run anyway.
                    databaseOK = true;
                    // Replaces the first message with one built from the query text that was
                    // executed.
                    result.message = Adaptor.setDataExportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Surcharges",
                        1,
                        dataExport.builtDataQuery,
                        DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e1)
                {
                    // The reading exception's message is placed into the result message, and the
                    // status is set here because databaseOK remains false.
                    result.message = Adaptor.setDataExportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Surcharges",
                        4,
                        e1.Message,
                        DATA_SOURCE_INTERNAL_NAME);

                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Reached after either the completed loop or the inner catch, so both paths close
                // the connection.
                sourceConnection.Close();
            }
            catch (Exception e)
            {
                // Catches the cast, connection construction, Open and Close. It passes the same
                // connector names and entity label as the other messages, together with the
                // exception text.
                result.message = Adaptor.setDataExportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Surcharges",
                        3,
                        e.Message,
                        DATA_SOURCE_INTERNAL_NAME);

                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records and configs are attached only here. On any failure the document keeps the
            // values it was constructed with, and its status stays the one set by the catch.
            if (databaseOK)
            {

                // ToArray gives the document its own array, with records in the order the rows
                // were read.
                result.dataRecords = records.ToArray();
                result.configs = configs;

                // Success depends only on the read completing, not on how many rows were accepted,
                // so an empty result set still reports RESULT_SUCCESS.
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // The status always reflects the last path taken: unknown, configuration error,
            // processing error or success.
            return result;
        }

        /// <summary>
        /// Follows the same flow as getSurcharges, but for payment type rows keyed on
        /// keyPaymentTypeID. Every optional field here is trimmed text copied straight across, with
        /// no flag or number conversion.
        /// </summary>
        public static ESDocumentPaymentType getPaymentTypes(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Starts as an unknown error, and every message produced by this method carries the
            // label "Payment Types".
            ESDocumentPaymentType result = new ESDocumentPaymentType(WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Payment Types",
                        5,
                        "",
                        DATA_SOURCE_INTERNAL_NAME),
                null, null);

            // Filled during the read and attached to the document only on success.
            List<ESDRecordPaymentType> records = new List<ESDRecordPaymentType>();
            ESDRecordPaymentType record = null;

            // Gates attaching records and RESULT_SUCCESS, just as in getSurcharges.
            Boolean databaseOK = false;

            // Will contain only the "dataFields" column list.
            Dictionary<String, String> configs = new Dictionary<string, string>();
            Dictionary<String, int> timezoneOffsets = new Dictionary<string, int>();

            try
            {
                // A mapping whose data source is not the ODBC type fails this cast and is reported
                // as a configuration error.
                AdaptorDataSourceODBC dataSourceODBC = (AdaptorDataSourceODBC) dataExport.adaptorDataSource;

                OdbcConnection sourceConnection = new OdbcConnection(getODBCConnectionString(
                    dataSourceODBC.dataSourceName,
                    dataSourceODBC.dataSourceUserName,
                    dataSourceODBC.dataSourceUserPassword));

                // Runs builtDataQuery unchanged against the connection created above.
                OdbcCommand sourceCommand = new OdbcCommand(dataExport.builtDataQuery, sourceConnection);

                // A failure to open the connection lands in the outer catch as a configuration
                // error.
                sourceConnection.Open();

                bool isFieldType;

                // Failures in executing or reading the query give
                // RESULT_ERROR_DATA_SOURCE_PROCESSING, and the partial list is discarded.
                try
                {
                    OdbcDataReader sourceReader = sourceCommand.ExecuteReader();
                    while (sourceReader.Read())
                    {

                        //Key Payment Type ID
                        isFieldType = dataExport.exportFieldMap.ContainsKey("keyPaymentTypeID") && sourceReader[dataExport.getDataMappingFieldAlias("keyPaymentTypeID")] != DBNull.Value;
                        // Rows without a mapped, non-null keyPaymentTypeID are skipped entirely.
                        // If that key is unmapped, the export succeeds with no records.
                        if (isFieldType)
                        {
                            record = new ESDRecordPaymentType();
                            // The key is stored as trimmed text whatever the source column's type,
                            // so a numeric key 42 becomes "42".
                            record.keyPaymentTypeID = sourceReader[dataExport.getDataMappingFieldAlias("keyPaymentTypeID")].ToString().Trim();

                            //Payment Type Code
                            isFieldType = dataExport.exportFieldMap.ContainsKey("paymentTypeCode") && sourceReader[dataExport.getDataMappingFieldAlias("paymentTypeCode")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.paymentTypeCode = sourceReader[dataExport.getDataMappingFieldAlias("paymentTypeCode")].ToString().Trim();
                            }

                            //Label
                            isFieldType = dataExport.exportFieldMap.ContainsKey("paymentTypeLabel") && sourceReader[dataExport.getDataMappingFieldAlias("paymentTypeLabel")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.paymentTypeLabel = sourceReader[dataExport.getDataMappingFieldAlias("paymentTypeLabel")].ToString().Trim();
                            }

                            //Description
                            isFieldType = dataExport.exportFieldMap.ContainsKey("description") && sourceReader[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.description = sourceReader[dataExport.getDataMappingFieldAlias("description")].ToString().Trim();
                            }

                            //Payment Method
                            isFieldType = dataExport.exportFieldMap.ContainsKey("paymentMethod") && sourceReader[dataExport.getDataMappingFieldAlias("paymentMethod")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.paymentMethod = sourceReader[dataExport.getDataMappingFieldAlias("paymentMethod")].ToString().Trim();
                            }

                            // Reached only for rows that passed the key check.
                            records.Add(record);
                        }
                    }

                    // The column list is stored once, after the loop, under "dataFields".
                    configs.Add(
                        "dataFields",
                        generateColumnList(dataExport.exportFieldMap));
                    // Marks the read as complete so the success block below attaches the records.
                    databaseOK = true;
                    // The success message carries the executed query text in place of the first
                    // message.
                    result.message = Adaptor.setDataExportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Payment Types",
                        1,
                        dataExport.builtDataQuery,
                        DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e1)
                {
                    // Records the reader's exception text. The status below keeps the document
                    // from reporting success.
                    result.message = Adaptor.setDataExportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Payment Types",
                        4,
                        e1.Message,
                        DATA_SOURCE_INTERNAL_NAME);

                    // Because databaseOK stays false, no records are returned even if some rows
                    // had already been read.
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Both the success path and the inner catch pass through here, so the connection
                // is closed on either path.
                sourceConnection.Close();
            }
            catch (Exception e)
            {
                // Covers the cast, opening and closing the connection. Configuration problems are
                // reported with the exception text.
                result.message = Adaptor.setDataExportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Payment Types",
                        3,
                        e.Message,
                        DATA_SOURCE_INTERNAL_NAME);

                // This status tells a configuration problem apart from a problem processing the
                // query's data.
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Only a completed read attaches data. Otherwise the document keeps its constructor
            // values.
            if (databaseOK)
            {

                // Keeps records in the order the rows were read.
                result.dataRecords = records.ToArray();
                result.configs = configs;

                // Set even when no rows qualified, so an empty result still counts as a success.
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return result;
        }

        /// <summary>
        /// Follows the same structure for purchaser rows keyed on keyPurchaserID. The one
        /// conversion is isIndividual, which becomes a bool rather than a Y/N string.
        /// </summary>
        public static ESDocumentPurchaser getPurchasers(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Starts as an unknown error, and every message from this method is labelled
            // "Purchasers".
            ESDocumentPurchaser result = new ESDocumentPurchaser(WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Purchasers",
                        5,
                        "",
                        DATA_SOURCE_INTERNAL_NAME),
                null, null);

            List<ESDRecordPurchaser> records = new List<ESDRecordPurchaser>();
            ESDRecordPurchaser record = null;

            // True only once the loop and the dataFields entry have both finished.
            Boolean databaseOK = false;

            Dictionary<String, String> configs = new Dictionary<string, string>();
            Dictionary<String, int> timezoneOffsets = new Dictionary<string, int>();
                  
            try
            {
                // A mapping with a non-ODBC data source fails here and is reported as a
                // configuration error.
                AdaptorDataSourceODBC dataSourceODBC = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;

                OdbcConnection sourceConnection = new OdbcConnection(getODBCConnectionString(
                    dataSourceODBC.dataSourceName,
                    dataSourceODBC.dataSourceUserName,
                    dataSourceODBC.dataSourceUserPassword));

                OdbcCommand sourceCommand = new OdbcCommand(dataExport.builtDataQuery, sourceConnection);

                // A failure to open the connection is classed as a configuration error because it
                // happens outside the inner try.
                sourceConnection.Open();

                bool isFieldType;

                // Failures in executing or reading the query discard all purchasers read so far
                // and set RESULT_ERROR_DATA_SOURCE_PROCESSING.
                try
                {
                    OdbcDataReader sourceReader = sourceCommand.ExecuteReader();
                    while (sourceReader.Read())
                    {

                        //Key Purchaser ID
                        isFieldType = dataExport.exportFieldMap.ContainsKey("keyPurchaserID") && sourceReader[dataExport.getDataMappingFieldAlias("keyPurchaserID")] != DBNull.Value;
                        // Without a mapped, non-null keyPurchaserID the row is skipped. The key
                        // check comes first so that no record is created for rows that lack one.
                        if (isFieldType)
                        {
                            record = new ESDRecordPurchaser();
                            // The key is stored as trimmed text, in the same form as the other
                            // methods' keys.
                            record.keyPurchaserID = sourceReader[dataExport.getDataMappingFieldAlias("keyPurchaserID")].ToString().Trim();

                            //Purchaser Code
                            isFieldType = dataExport.exportFieldMap.ContainsKey("purchaserCode") && sourceReader[dataExport.getDataMappingFieldAlias("purchaserCode")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.purchaserCode = sourceReader[dataExport.getDataMappingFieldAlias("purchaserCode")].ToString().Trim();
                            }

                            //Name
                            isFieldType = dataExport.exportFieldMap.ContainsKey("name") && sourceReader[dataExport.getDataMappingFieldAlias("name")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.name = sourceReader[dataExport.getDataMappingFieldAlias("name")].ToString().Trim();
                            }

                            //Contact
                            isFieldType = dataExport.exportFieldMap.ContainsKey("contact") && sourceReader[dataExport.getDataMappingFieldAlias("contact")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.contact = sourceReader[dataExport.getDataMappingFieldAlias("contact")].ToString().Trim();
                            }

                            //Is Individual
                            isFieldType = dataExport.exportFieldMap.ContainsKey("isIndividual") && sourceReader[dataExport.getDataMappingFieldAlias("isIndividual")] != DBNull.Value;
                            // isIndividual is true only when the trimmed value is exactly "Y".
                            // Values such as "N", "y", "true" or "1" all give false. A NULL or
                            // unmapped column leaves it unassigned.
                            if (isFieldType)
                            {
                                String s = sourceReader[dataExport.getDataMappingFieldAlias("isIndividual")].ToString().Trim();
                                record.isIndividual = false;
                                if (s == "Y")
                                {
                                    record.isIndividual = true;
                                }
                            }

                            // Only rows that passed the key check reach this line.
                            records.Add(record);
                        }
                    }

                    // The column list is recorded after the loop and is attached only on success.
                    configs.Add(
                        "dataFields",
                        generateColumnList(dataExport.exportFieldMap));
                    // Opens the success block below.
                    databaseOK = true;
                    result.message = Adaptor.setDataExportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Purchasers",
                        1,
                        dataExport.builtDataQuery,
                        DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e1)
                {
                    // The exception text goes into the message, and the status below marks a
                    // processing failure.
                    result.message = Adaptor.setDataExportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Purchasers",
                        4,
                        e1.Message,
                        DATA_SOURCE_INTERNAL_NAME);

                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Closes the connection after both the successful read and the inner catch.
                sourceConnection.Close();
            }
            catch (Exception e)
            {
                // Covers failures in the cast, the connection and Close, all reported as
                // configuration errors.
                result.message = Adaptor.setDataExportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Purchasers",
                        3,
                        e.Message,
                        DATA_SOURCE_INTERNAL_NAME);

                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records and configs are attached only when the full read succeeded.
            if (databaseOK)
            {

                result.dataRecords = records.ToArray();
                result.configs = configs;

                // Set whether or not any purchaser rows qualified.
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return result;
        }

        /// <summary>
        /// Reads supplier account rows keyed on keySupplierAccountID, with the same connection,
        /// read and status handling as the other methods. It has the most conversions: single
        /// values wrapped in one-element arrays, three Y/N flags, two decimal amounts that fall
        /// back to zero, and a terms type checked against a fixed set.
        /// </summary>
        public static ESDocumentSupplierAccount getSupplierAccounts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Starts as an unknown error, and every message from this method is labelled "Supplier
            // Accounts".
            ESDocumentSupplierAccount result = new ESDocumentSupplierAccount(WebResultConstants.RESULT_ERROR_UNKNOWN,
                  Adaptor.setDataExportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Supplier Accounts",
                        5,
                        "",
                        DATA_SOURCE_INTERNAL_NAME),
                null, null);

            List<ESDRecordSupplierAccount> records = new List<ESDRecordSupplierAccount>();
            ESDRecordSupplierAccount record = null;

            // Gates RESULT_SUCCESS and the attaching of records, as in the other methods.
            Boolean databaseOK = false;

            Dictionary<String, String> configs = new Dictionary<string, string>();
            Dictionary<String, int> timezoneOffsets = new Dictionary<string, int>();

            try
            {
                // A mapping whose data source is not ODBC fails this cast and is reported as a
                // configuration error.
                AdaptorDataSourceODBC dataSourceODBC = (AdaptorDataSourceODBC) dataExport.adaptorDataSource;

                OdbcConnection sourceConnection = new OdbcConnection(getODBCConnectionString(
                    dataSourceODBC.dataSourceName,
                    dataSourceODBC.dataSourceUserName,
                    dataSourceODBC.dataSourceUserPassword));

                OdbcCommand sourceCommand = new OdbcCommand(dataExport.builtDataQuery, sourceConnection);

                // Opened outside the inner try, so a failure here is classed as a configuration
                // error.
                sourceConnection.Open();

                bool isFieldType;

                // Any uncaught exception during the read, including a mapped alias with no
                // matching column, discards every supplier account read so far.
                try
                {
                    OdbcDataReader sourceReader = sourceCommand.ExecuteReader();
                    while (sourceReader.Read())
                    {

                        //Key Supplier Account ID
                        isFieldType = dataExport.exportFieldMap.ContainsKey("keySupplierAccountID") && sourceReader[dataExport.getDataMappingFieldAlias("keySupplierAccountID")] != DBNull.Value;
                        // Rows with an unmapped or NULL keySupplierAccountID produce no record.
                        // Every other field is read only after this check passes.
                        if (isFieldType)
                        {
                            record = new ESDRecordSupplierAccount();
                            // The key is stored as trimmed text whatever the source column's type.
                            record.keySupplierAccountID = sourceReader[dataExport.getDataMappingFieldAlias("keySupplierAccountID")].ToString().Trim();

                            //Key Price Level ID
                            isFieldType = dataExport.exportFieldMap.ContainsKey("keyPriceLevelID") && sourceReader[dataExport.getDataMappingFieldAlias("keyPriceLevelID")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.keyPriceLevelID = sourceReader[dataExport.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();
                            }

                            //Account Code
                            isFieldType = dataExport.exportFieldMap.ContainsKey("supplierAccountCode") && sourceReader[dataExport.getDataMappingFieldAlias("supplierAccountCode")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.supplierAccountCode = sourceReader[dataExport.getDataMappingFieldAlias("supplierAccountCode")].ToString().Trim();
                            }

                            //Account Name
                            isFieldType = dataExport.exportFieldMap.ContainsKey("accountName") && sourceReader[dataExport.getDataMappingFieldAlias("accountName")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.accountName = sourceReader[dataExport.getDataMappingFieldAlias("accountName")].ToString().Trim();
                            }

                            //Contact Name
                            isFieldType = dataExport.exportFieldMap.ContainsKey("contactName") && sourceReader[dataExport.getDataMappingFieldAlias("contactName")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.contactName = sourceReader[dataExport.getDataMappingFieldAlias("contactName")].ToString().Trim();
                            }

                            //Org Name
                            isFieldType = dataExport.exportFieldMap.ContainsKey("orgName") && sourceReader[dataExport.getDataMappingFieldAlias("orgName")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.orgName = sourceReader[dataExport.getDataMappingFieldAlias("orgName")].ToString().Trim();
                            }

                            //Authority Numbers
                            isFieldType = dataExport.exportFieldMap.ContainsKey("authorityNumbers") && sourceReader[dataExport.getDataMappingFieldAlias("authorityNumbers")] != DBNull.Value;
                            if (isFieldType)
                            {
                                // Each row supplies only one authority number, wrapped in a
                                // one-element array. No splitting takes place, so a source value
                                // "A1,A2" stays a single element.
                                record.authorityNumbers = new string[] { sourceReader[dataExport.getDataMappingFieldAlias("authorityNumbers")].ToString().Trim() };
                            }

                            //Authority Number Labels
                            isFieldType = dataExport.exportFieldMap.ContainsKey("authorityNumberLabels") && sourceReader[dataExport.getDataMappingFieldAlias("authorityNumberLabels")] != DBNull.Value;
                            if (isFieldType)
                            {
                                // Labels are wrapped into a one-element array in the same way,
                                // matching the single authority number above.
                                record.authorityNumberLabels = new string[] { sourceReader[dataExport.getDataMappingFieldAlias("authorityNumberLabels")].ToString().Trim() };
                            }

                            //Authority Number Types
                            isFieldType = dataExport.exportFieldMap.ContainsKey("authorityNumberTypes") && sourceReader[dataExport.getDataMappingFieldAlias("authorityNumberTypes")] != DBNull.Value;
                            if (isFieldType)
                            {
                                // Convert.ToInt32 on the untrimmed string still accepts leading
                                // and trailing spaces, so " 2 " gives [2]. Text such as "2.0" or
                                // "abc", or a number outside the Int32 range, throws and is
                                // swallowed. That leaves authorityNumberTypes unassigned while the
                                // row is still exported.
                                try
                                {
                                    record.authorityNumberTypes = new int[] { Convert.ToInt32(sourceReader[dataExport.getDataMappingFieldAlias("authorityNumberTypes")].ToString()) };
                                }
                                catch
                                {
                                    //The source field must contain non-numeric data.
                                }
                            }

                            //Email Address
                            isFieldType = dataExport.exportFieldMap.ContainsKey("email") && sourceReader[dataExport.getDataMappingFieldAlias("email")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.email = sourceReader[dataExport.getDataMappingFieldAlias("email")].ToString().Trim();
                            }

                            //Phone
                            isFieldType = dataExport.exportFieldMap.ContainsKey("phone") && sourceReader[dataExport.getDataMappingFieldAlias("phone")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.phone = sourceReader[dataExport.getDataMappingFieldAlias("phone")].ToString().Trim();
                            }

                            //Account Class
                            isFieldType = dataExport.exportFieldMap.ContainsKey("accountClass") && sourceReader[dataExport.getDataMappingFieldAlias("accountClass")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.accountClass = sourceReader[dataExport.getDataMappingFieldAlias("accountClass")].ToString().Trim();
                            }

                            //Payment Types
                            isFieldType = dataExport.exportFieldMap.ContainsKey("paymentTypes") && sourceReader[dataExport.getDataMappingFieldAlias("paymentTypes")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.paymentTypes = sourceReader[dataExport.getDataMappingFieldAlias("paymentTypes")].ToString().Trim();
                            }

                            //Purchaser ID
                            isFieldType = dataExport.exportFieldMap.ContainsKey("keyPurchaserID") && sourceReader[dataExport.getDataMappingFieldAlias("keyPurchaserID")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.keyPurchaserID = sourceReader[dataExport.getDataMappingFieldAlias("keyPurchaserID")].ToString().Trim();
                            }

                            //Territory
                            isFieldType = dataExport.exportFieldMap.ContainsKey("territory") && sourceReader[dataExport.getDataMappingFieldAlias("territory")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.territory = sourceReader[dataExport.getDataMappingFieldAlias("territory")].ToString().Trim();
                            }

                            //Shipping Method
                            isFieldType = dataExport.exportFieldMap.ContainsKey("shippingMethod") && sourceReader[dataExport.getDataMappingFieldAlias("shippingMethod")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.shippingMethod = sourceReader[dataExport.getDataMappingFieldAlias("shippingMethod")].ToString().Trim();
                            }

                            //Is On Hold flag
                            isFieldType = dataExport.exportFieldMap.ContainsKey("isOnHold") && sourceReader[dataExport.getDataMappingFieldAlias("isOnHold")] != DBNull.Value;
                            if (isFieldType)
                            {
                                // Stored as exactly "Y" or "N". Only a trimmed "Y" gives "Y", so
                                // "y" or "1" give "N". NULL or unmapped leaves the flag
                                // unassigned.
                                String s = sourceReader[dataExport.getDataMappingFieldAlias("isOnHold")].ToString().Trim();
                                record.isOnHold = "N";
                                if (s == "Y")
                                {
                                    record.isOnHold = "Y";
                                }
                            }

                            //Is Outside Balance flag
                            isFieldType = dataExport.exportFieldMap.ContainsKey("isOutsideBalance") && sourceReader[dataExport.getDataMappingFieldAlias("isOutsideBalance")] != DBNull.Value;
                            if (isFieldType)
                            {
                                // Uses the same Y/N rule as isOnHold: only a trimmed,
                                // case-matching "Y" gives "Y".
                                String s = sourceReader[dataExport.getDataMappingFieldAlias("isOutsideBalance")].ToString().Trim();
                                record.isOutsideBalance = "N";
                                if (s == "Y")
                                {
                                    record.isOutsideBalance = "Y";
                                }
                            }

                            //Is Outside Terms flag
                            isFieldType = dataExport.exportFieldMap.ContainsKey("isOutsideTerms") && sourceReader[dataExport.getDataMappingFieldAlias("isOutsideTerms")] != DBNull.Value;
                            if (isFieldType)
                            {
                                // Uses the same Y/N rule again. For example, "Yes" is stored as
                                // "N".
                                String s = sourceReader[dataExport.getDataMappingFieldAlias("isOutsideTerms")].ToString().Trim();
                                record.isOutsideTerms = "N";
                                if (s == "Y")
                                {
                                    record.isOutsideTerms = "Y";
                                }
                            }

                            //Balance
                            isFieldType = dataExport.exportFieldMap.ContainsKey("balance") && sourceReader[dataExport.getDataMappingFieldAlias("balance")] != DBNull.Value;
                            if (isFieldType)
                            {
                                // Convert.ToDecimal receives the raw column value, so a numeric
                                // column converts directly and a text column is parsed with the
                                // current culture. Any failure stores 0 rather than skipping the
                                // field, unlike authorityNumberTypes. For example, text "12.50"
                                // gives 12.50 and "n/a" gives 0.
                                try
                                {
                                    record.balance = Convert.ToDecimal(sourceReader[dataExport.getDataMappingFieldAlias("balance")]);
                                }
                                catch (Exception)
                                {
                                    record.balance = 0M;
                                }
                            }

                            //Limit
                            isFieldType = dataExport.exportFieldMap.ContainsKey("limit") && sourceReader[dataExport.getDataMappingFieldAlias("limit")] != DBNull.Value;
                            if (isFieldType)
                            {
                                // Converted the same way as balance, so downstream code sees 0
                                // both for a real zero limit and for a value that could not be
                                // converted.
                                try
                                {
                                    record.limit = Convert.ToDecimal(sourceReader[dataExport.getDataMappingFieldAlias("limit")]);
                                }
                                catch (Exception)
                                {
                                    record.limit = 0M;
                                }
                            }
                  
                            //Terms Type
                            isFieldType = dataExport.exportFieldMap.ContainsKey("termsType") && sourceReader[dataExport.getDataMappingFieldAlias("termsType")] != DBNull.Value;
                            if (isFieldType)
                            {
                                // The trimmed terms text is kept only if it matches one of the
                                // five accepted constants with an exact, case-sensitive
                                // comparison.
                                record.termsType = sourceReader[dataExport.getDataMappingFieldAlias("termsType")].ToString().Trim();
                                //Control the terms value
                                if (record.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY &&
                                    record.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH &&
                                    record.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH &&
                                    record.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS &&
                                    record.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH)
                                {
                                    // Any other value, including an empty string, is replaced with
                                    // ACCOUNT_PAYMENT_TERMS_NA. The constants come from
                                    // ESDRecordCustomerAccount, so supplier accounts use the same
                                    // terms values as customer accounts.
                                    record.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;
                                }
                            }

                            //Terms Description
                            isFieldType = dataExport.exportFieldMap.ContainsKey("termsDescription") && sourceReader[dataExport.getDataMappingFieldAlias("termsDescription")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.termsDescription = sourceReader[dataExport.getDataMappingFieldAlias("termsDescription")].ToString().Trim();
                            }

                            //Terms Value 1
                            isFieldType = dataExport.exportFieldMap.ContainsKey("termsValue1") && sourceReader[dataExport.getDataMappingFieldAlias("termsValue1")] != DBNull.Value;
                            if (isFieldType)
                            {
                                // Terms values are kept as trimmed text with no numeric check,
                                // whatever termsType holds.
                                record.termsValue1 = sourceReader[dataExport.getDataMappingFieldAlias("termsValue1")].ToString().Trim();
                            }

                            //Terms Value 2
                            isFieldType = dataExport.exportFieldMap.ContainsKey("termsValue2") && sourceReader[dataExport.getDataMappingFieldAlias("termsValue2")] != DBNull.Value;
                            if (isFieldType)
                            {
                                record.termsValue2 = sourceReader[dataExport.getDataMappingFieldAlias("termsValue2")].ToString().Trim();
                            }

                            // Reached for every row that had a key, even when conversions above
                            // were skipped or fell back to zero.
                            records.Add(record);
                        }
                    }

                    // Stored only after every row has been read, and attached only on success.
                    configs.Add(
                        "dataFields",
                        generateColumnList(dataExport.exportFieldMap));
                    // Marks the read as complete for the success block below.
                    databaseOK = true;
                    // Replaces the first message with one built from the executed query.
                    result.message = Adaptor.setDataExportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Supplier Accounts",
                        1,
                        dataExport.builtDataQuery,
                        DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e1)
                {
                    // Records the exception text from executing or reading the query.
                    result.message = Adaptor.setDataExportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME, 
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Supplier Accounts", 
                        4,
                        e1.Message,
                        DATA_SOURCE_INTERNAL_NAME);

                    // Because databaseOK stays false, the accounts read before the failure are not
                    // returned.
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Runs after both the successful loop and the inner catch.
                sourceConnection.Close();
            }
            catch (Exception e)
            {
                // Covers the cast, the connection, Open and Close, and reports them as
                // configuration errors together with the exception text.
                result.message = Adaptor.setDataExportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Supplier Accounts",
                        3,
                        e.Message,
                        DATA_SOURCE_INTERNAL_NAME);

                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Data reaches the document only here, after a completed read.
            if (databaseOK)
            {

                // Records keep the order in which their rows were read.
                result.dataRecords = records.ToArray();
                result.configs = configs;

                // Set even when no rows qualified, so an empty table still counts as a success.
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // The caller reads the status to tell success from the two error kinds, or from the
            // unknown state if neither try block finished.
            return result;
        }
    }
}
