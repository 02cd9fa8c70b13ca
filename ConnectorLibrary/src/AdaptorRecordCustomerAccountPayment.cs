/*
 * Moves customer account payments between the ESD payment object model and a local SQLite
 * connector database, as a parent payment row plus child record, surcharge and surcharge tax rows.
 * Loading runs four SELECTs and assembles the result, grouping taxes by their surcharge ID before
 * attaching them to surcharges. Saving opens one connection and one transaction and inserts the
 * parent row, reading back its new rowid. It then hands the same command to three private helpers
 * in a fixed order (records, surcharges, surcharge taxes), so each child row can reference IDs
 * just generated. A failure at any step rolls the whole transaction back, while updates, deletes
 * and adaptor reassignment each touch a single table and report through a dbResult.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Windows.Forms;

namespace ConnectorLibrary 
{
    /// <summary>
    /// This class represents an adaptor customer account payment Record.
    /// </summary>
    public class AdaptorRecordCustomerAccountPayment
    {
        #region Properties

        /// <summary>
        /// The ID of the connector adaptor assigned to this adaptor customer account payment.
        /// </summary>
        public int connectorAdaptorID { set; get; }

        /// <summary>
        /// The eCommerce standard customer account record.
        /// </summary>
        public EcommerceStandardsDocuments.ESDRecordCustomerAccountPayment esdPaymentRecord { set; get; }

        /// <summary>
        /// The unique ID for this esd customer account payment record in this local connector.
        /// </summary>
        public int esdRecordCustomerAccountPaymentID { set; get; }

        /// <summary>
        /// The ID of the eCommerce system the eCommerce standard record uniquely belongs to.
        /// </summary>
        public int eCommerceSystemID { set; get; }

        /// <summary>
        /// States whether this esd customer account payment has already been formatted, been imported to a remote system ('Y' or 'N').
        /// </summary>
        public string imported { set; get; }

        /// <summary>
        /// States whether this esd customer account payment is currently being modified and should not be modified by another operation already ('Y' or 'N').
        /// </summary>
        public string isLocked { set; get; }

        #endregion

        #region Constructor

        /// <summary>
        /// The default constructor for a adaptor customer account payment Record.
        /// </summary>
        public AdaptorRecordCustomerAccountPayment()
        {
            // New payments start as not imported and not locked. Save writes these strings
            // straight into the Imported and IsLocked columns, and a delete with removeImported
            // set removes only rows holding 'Y' and 'N' respectively.
            imported = "N";
            // The loader maps anything other than an exact 'Y' back to 'N', so 'Y' and 'N' are the
            // only values a load and save round trip keeps.
            isLocked = "N";
        }

        #endregion

        #region Methods

        /// <summary>
        /// Retrieves the data from the local connector database to populate a adaptor customer account payment record from a ESD standard customer account record held in the local connector database.
        /// </summary>
        /// <param name="esdrCustomerAccountPaymentID">The unique database ID referencing a ESD standard customer account record.</param>
        /// <param name="dataSourceFilePath">The file path to the local connector database.</param>
        /// <returns> Retrieves a populated Adaptor Customer Account Payment record from the database or null if it failed to obtain a record from the database.</returns>
        public static AdaptorRecordCustomerAccountPayment getESDRCustomerAccountPaymentFromDatabase(int esdrCustomerAccountPaymentID, string dataSourceFilePath)
        {
            // Stays null unless the parent row is found and every field converts, so a null return
            // covers a failed query, a missing ID and a bad column value alike.
            AdaptorRecordCustomerAccountPayment adaptorCustomerAccountPayment = null;

            // The mapping below reads columns by position, so this order must hold: index 14 is
            // Imported, 15 IsLocked, 8 PaymentDate and 9 ArrivalDate. Both dates are cast to text
            // and later parsed with Convert.ToInt64, so they must hold whole numbers such as
            // 12345.
            string selectSQLQuery = "SELECT AdaptorCustomerAccountPayment_id, ConnectorAdaptor_id, EcommerceSystem_id, Payment_id, PaymentCode, PaymentMethod, " +
            "PaymentAmount, PaymentReceipt,CAST(PaymentDate AS TEXT) AS PaymentDate, CAST(ArrivalDate AS TEXT) AS ArrivalDate, CurrencyCode, " +
            "KeyCustomerAccount_id, customerAccountCode, EcommerceUser_id, Imported, IsLocked, ReferenceNumber, " +
            "EcommerceUserName, ExternalEcommerceSystem_id, KeyPaymentTypeID FROM adaptor_customer_account_payment WHERE AdaptorCustomerAccountPayment_id=" + esdrCustomerAccountPaymentID.ToString();

            // The inner join to the parent table means record rows whose parent row is missing are
            // not returned. Indexes 2 to 5 feed keyRecordID, amount, recordType and recordID;
            // indexes 0 and 1 are selected but not read.
            string selectRecordsSQLQuery = "SELECT AdaptorCustomerAccountPaymentRecord_id, adaptor_customer_account_payment_record.AdaptorCustomerAccountPayment_id, " +
            "KeyRecord_id, Amount, RecordType, " +
            "Record_id FROM adaptor_customer_account_payment_record " +
            "INNER JOIN adaptor_customer_account_payment ON (adaptor_customer_account_payment.AdaptorCustomerAccountPayment_id = adaptor_customer_account_payment_record.AdaptorCustomerAccountPayment_id) " +
            "WHERE adaptor_customer_account_payment_record.AdaptorCustomerAccountPayment_id=" + esdrCustomerAccountPaymentID.ToString();

            // Column 0 is the surcharge's own row ID, which becomes internalID and is the key used
            // to match taxes later; columns 1 to 10 map to the surcharge fields in the listed
            // order.
            string selectSurchargeSQLQuery = "SELECT AdaptorCustomerAccountPaymentSurcharge_id, " +
                "SurchargeCode, SurchargeLabel, PriceExTax, PriceIncTax, PriceTax, KeySurchargeID, SurchargeDescription, PriceUndiscountedExTax, " +
                "PriceUndiscountedIncTax, PriceUndiscountedTax " +
                "FROM adaptor_customer_account_payment_surcharge WHERE AdaptorCustomerAccountPayment_id=" + esdrCustomerAccountPaymentID.ToString();

            // Column 1 is the owning surcharge ID, used as the grouping key for taxes. The join to
            // the surcharge table is what lets taxes be filtered by payment ID, since the tax rows
            // written by this class carry only the surcharge ID.
            string selectSurchargeTaxSQLQuery = "SELECT AdaptorCustomerAccountPaymentSurchargeTax_id, adaptor_customer_account_payment_surcharge_tax.AdaptorCustomerAccountPaymentSurcharge_id, " +
            "KeyTaxcodeID, Taxcode, TaxcodeLabel, TaxRate, adaptor_customer_account_payment_surcharge_tax.Language, adaptor_customer_account_payment_surcharge_tax.PriceTax " +
            "FROM adaptor_customer_account_payment_surcharge_tax INNER JOIN adaptor_customer_account_payment_surcharge " +
            "ON (adaptor_customer_account_payment_surcharge.AdaptorCustomerAccountPaymentSurcharge_id = adaptor_customer_account_payment_surcharge_tax.AdaptorCustomerAccountPaymentSurcharge_id) " +
            "WHERE AdaptorCustomerAccountPayment_id=" + esdrCustomerAccountPaymentID.ToString();

            // All four queries run against the same file before any result is checked; their
            // success flags are combined below.
            dbResult esdrCustomerAccountPaymentResult = LocalDatabaseConnector.executeQuery(selectSQLQuery, dataSourceFilePath);
            dbResult esdrCustomerAccountPaymentRecordsResult = LocalDatabaseConnector.executeQuery(selectRecordsSQLQuery, dataSourceFilePath);
            dbResult esdrCustomerAccountPaymentSurchargesResult = LocalDatabaseConnector.executeQuery(selectSurchargeSQLQuery, dataSourceFilePath);
            dbResult esdrCustomerAccountPaymentSurchargeTaxesResult = LocalDatabaseConnector.executeQuery(selectSurchargeTaxSQLQuery, dataSourceFilePath);

            try
            {
                // If any one of the four queries fails, the result stays null, even when the
                // parent row itself was read.
                if (esdrCustomerAccountPaymentResult.result && esdrCustomerAccountPaymentRecordsResult.result &&
                    esdrCustomerAccountPaymentSurchargesResult.result && esdrCustomerAccountPaymentSurchargeTaxesResult.result)
                {
                    // Exactly one row is required. Zero rows means the ID does not exist, and the
                    // method then returns null without reading the child results.
                    if (esdrCustomerAccountPaymentResult.resultSet.Rows.Count == 1)
                    {
                        DataRow esdrCustomerAccountPaymentData = esdrCustomerAccountPaymentResult.resultSet.Rows[0];
                        adaptorCustomerAccountPayment = new AdaptorRecordCustomerAccountPayment();
                        // Index 1 is ConnectorAdaptor_id and index 0 the payment's own ID.
                        // Convert.ToInt32 throws on a DBNull value, which the catch turns into a
                        // null result.
                        adaptorCustomerAccountPayment.connectorAdaptorID = System.Convert.ToInt32(esdrCustomerAccountPaymentData[1]);
                        adaptorCustomerAccountPayment.esdRecordCustomerAccountPaymentID = System.Convert.ToInt32(esdrCustomerAccountPaymentData[0]);
                        adaptorCustomerAccountPayment.eCommerceSystemID = System.Convert.ToInt32(esdrCustomerAccountPaymentData[2]);
                        // Only an exact 'Y' stays 'Y', so 'y', an empty value or a NULL column all
                        // become 'N'.
                        adaptorCustomerAccountPayment.imported = esdrCustomerAccountPaymentData[14].ToString() == "Y" ? "Y" : "N";
                        adaptorCustomerAccountPayment.isLocked = esdrCustomerAccountPaymentData[15].ToString() == "Y" ? "Y" : "N";

                        EcommerceStandardsDocuments.ESDRecordCustomerAccountPayment customerAccountPayment = new EcommerceStandardsDocuments.ESDRecordCustomerAccountPayment();
                        customerAccountPayment.paymentID = esdrCustomerAccountPaymentData[3].ToString();
                        customerAccountPayment.paymentCode = esdrCustomerAccountPaymentData[4].ToString();
                        // internalID is the local row ID as text (for example 42 becomes "42"),
                        // which links the ESD object back to its database row for later updates.
                        customerAccountPayment.internalID = adaptorCustomerAccountPayment.esdRecordCustomerAccountPaymentID.ToString();
                        customerAccountPayment.paymentMethod = esdrCustomerAccountPaymentData[5].ToString();
                        customerAccountPayment.paymentAmount = Convert.ToDecimal(esdrCustomerAccountPaymentData[6]);
                        customerAccountPayment.paymentReceipt = esdrCustomerAccountPaymentData[7].ToString();
                        // PaymentDate arrives as text because of the CAST in the query and is
                        // parsed as a 64-bit integer. Text that is not a whole number throws, and
                        // the whole load returns null.
                        customerAccountPayment.paymentDate = Convert.ToInt64(esdrCustomerAccountPaymentData[8]);
                        // ArrivalDate fills creationDate, and save and update write creationDate
                        // back into ArrivalDate, so the pair round-trips under different names.
                        customerAccountPayment.creationDate = Convert.ToInt64(esdrCustomerAccountPaymentData[9]);
                        customerAccountPayment.currencyCode = esdrCustomerAccountPaymentData[10].ToString();
                        customerAccountPayment.keyCustomerAccountID = esdrCustomerAccountPaymentData[11].ToString();
                        customerAccountPayment.customerAccountCode = esdrCustomerAccountPaymentData[12].ToString();
                        customerAccountPayment.eCommerceUserID = esdrCustomerAccountPaymentData[13].ToString();
                        customerAccountPayment.referenceNumber = esdrCustomerAccountPaymentData[16].ToString();
                        customerAccountPayment.eCommerceUserName = esdrCustomerAccountPaymentData[17].ToString();
                        // Index 18 is ExternalEcommerceSystem_id, a text field on the ESD object.
                        // It is separate from the integer EcommerceSystem_id stored on the adaptor
                        // wrapper above.
                        customerAccountPayment.eCommerceSystemID = esdrCustomerAccountPaymentData[18].ToString();
                        customerAccountPayment.keyPaymentTypeID = esdrCustomerAccountPaymentData[19].ToString();

                        // Each joined record row becomes one ESD payment record, appended in query
                        // order; an empty result adds nothing.
                        foreach (DataRow paymentRecordRow in esdrCustomerAccountPaymentRecordsResult.resultSet.Rows)
                        {
                            EcommerceStandardsDocuments.ESDRecordCustomerAccountPaymentRecord paymentRecord = new EcommerceStandardsDocuments.ESDRecordCustomerAccountPaymentRecord();
                            paymentRecord.keyRecordID = paymentRecordRow[2].ToString();
                            // Convert.ToDecimal on the raw value accepts numeric storage, but a
                            // NULL amount throws and voids the whole load.
                            paymentRecord.amount = Convert.ToDecimal(paymentRecordRow[3]);
                            paymentRecord.recordType = paymentRecordRow[4].ToString();
                            paymentRecord.recordID = paymentRecordRow[5].ToString();

                            customerAccountPayment.records.Add(paymentRecord);
                        }

                        // Taxes are grouped first so each surcharge can pick up its list with one
                        // lookup. The key is the surcharge ID as text: tax rows for surcharges 5,
                        // 5 and 8 give key "5" with two taxes and key "8" with one.
                        Dictionary<string, List<EcommerceStandardsDocuments.ESDRecordAccountPaymentSurchargeTax>> esdAdapterCustAccountPayTaxes = new Dictionary<string, List<EcommerceStandardsDocuments.ESDRecordAccountPaymentSurchargeTax>>();
                        foreach(DataRow surchargeTaxRow in esdrCustomerAccountPaymentSurchargeTaxesResult.resultSet.Rows)
                        {
                            string esdAdapterCustAccountPaySurchargeID = surchargeTaxRow[1].ToString();
                            EcommerceStandardsDocuments.ESDRecordAccountPaymentSurchargeTax tax = new EcommerceStandardsDocuments.ESDRecordAccountPaymentSurchargeTax();
                            tax.internalID = surchargeTaxRow[0].ToString();
                            tax.keyTaxcodeID = surchargeTaxRow[2].ToString();
                            tax.taxcode = surchargeTaxRow[3].ToString();
                            tax.taxcodeLabel = surchargeTaxRow[4].ToString();
                            tax.taxRate = Convert.ToDecimal(surchargeTaxRow[5]);
                            tax.language = surchargeTaxRow[6].ToString();
                            // Stored tax rows hold a single price, so quantity is fixed at 1 and
                            // the total tax equals that price; a PriceTax of 2.50 gives a
                            // priceTotalTax of 2.50.
                            tax.quantity = 1;
                            tax.priceTax = Convert.ToDecimal(surchargeTaxRow[7]);
                            tax.priceTotalTax = tax.priceTax;

                            List<EcommerceStandardsDocuments.ESDRecordAccountPaymentSurchargeTax> surchargeTaxes;
                            // Reuses the list already created for this surcharge, so repeated
                            // surcharge IDs accumulate rather than hitting the duplicate-key
                            // exception that Dictionary.Add throws.
                            if (esdAdapterCustAccountPayTaxes.ContainsKey(esdAdapterCustAccountPaySurchargeID))
                            {
                                surchargeTaxes = esdAdapterCustAccountPayTaxes[esdAdapterCustAccountPaySurchargeID];
                            }
                            else
                            {
                                surchargeTaxes = new List<EcommerceStandardsDocuments.ESDRecordAccountPaymentSurchargeTax>();
                                esdAdapterCustAccountPayTaxes.Add(esdAdapterCustAccountPaySurchargeID, surchargeTaxes);
                            }
                            surchargeTaxes.Add(tax);
                        }
                        // Surcharges are built after the taxes, so the grouping dictionary is
                        // complete by the time each surcharge looks up its list.
                        foreach (DataRow surchargeRow in esdrCustomerAccountPaymentSurchargesResult.resultSet.Rows)
                        {
                            EcommerceStandardsDocuments.ESDRecordAccountPaymentSurcharge surcharge = new EcommerceStandardsDocuments.ESDRecordAccountPaymentSurcharge();
                            surcharge.internalID = surchargeRow[0].ToString();
                            surcharge.surchargeCode = surchargeRow[1].ToString();
                            surcharge.surchargeLabel = surchargeRow[2].ToString();
                            // These prices go through ToString before conversion, so a NULL column
                            // becomes an empty string and Convert.ToDecimal throws, ending in a
                            // null result. The string conversion also follows the current
                            // culture's number format.
                            surcharge.priceExTax = Convert.ToDecimal(surchargeRow[3].ToString());
                            surcharge.priceIncTax = Convert.ToDecimal(surchargeRow[4].ToString());
                            surcharge.priceTax = Convert.ToDecimal(surchargeRow[5].ToString());
                            surcharge.keySurchargeID = surchargeRow[6].ToString();
                            surcharge.surchargeDescription = surchargeRow[7].ToString();
                            surcharge.priceUndiscountedExTax = Convert.ToDecimal(surchargeRow[8].ToString());
                            surcharge.priceUndiscountedIncTax = Convert.ToDecimal(surchargeRow[9].ToString());
                            surcharge.priceUndiscountedTax = Convert.ToDecimal(surchargeRow[10].ToString());

                            customerAccountPayment.surcharges.Add(surcharge);
                            // Matches internalID, the text form of column 0, against the tax
                            // grouping key. A surcharge without taxes gets an empty list rather
                            // than null, which the tax insert helper later iterates without a null
                            // check.
                            if (esdAdapterCustAccountPayTaxes.ContainsKey(surcharge.internalID))
                            {
                                surcharge.taxes = esdAdapterCustAccountPayTaxes[surcharge.internalID];
                            }
                            else {
                                surcharge.taxes = new List<EcommerceStandardsDocuments.ESDRecordAccountPaymentSurchargeTax>();
                            }
                        }

                        // The ESD record is attached only after every child row has converted; an
                        // exception before this point makes the catch discard the adaptor object.
                        adaptorCustomerAccountPayment.esdPaymentRecord = customerAccountPayment;
                    }
                }
            }
            catch (Exception)
            {
                // Any conversion or indexing failure discards the partly built object, so callers
                // never receive a half-populated payment.
                adaptorCustomerAccountPayment = null;
            }
            return adaptorCustomerAccountPayment;
        }

        /// <summary>
        /// Save a new adaptor customer account payment to the local connector database.
        /// </summary>
        /// <param name="dataSourceFilePath">The file path to the local connector database.</param>
        /// <returns>Returns true if an adaptor customer account payment was successfully saved to the local connector database otherwise false.</returns>
        public static dbResult saveESDRCustomerAccountPaymentToDatabase(AdaptorRecordCustomerAccountPayment adaptorCustomerAccountPayment, string dataSourceFilePath)
        {
            // saveResult becomes true only after a commit. rowsChanged reports the parent insert
            // only, not the child inserts done by the helpers.
            bool saveResult = false;
            string message = "";
            int rowsChanged = 0;
            // Uses positional ? placeholders, so the parameters below bind in the order they are
            // added, not by their @param names. The nineteen AddWithValue calls must stay in the
            // same order as this column list.
            string sqlInsertCustomerAccountPayment = "INSERT INTO adaptor_customer_account_payment (ConnectorAdaptor_id, EcommerceSystem_id, " +
            "Payment_id, PaymentCode , PaymentMethod, PaymentAmount, PaymentReceipt, PaymentDate, ArrivalDate, CurrencyCode, KeyCustomerAccount_id, " +
                "customerAccountCode, EcommerceUser_id, Imported, IsLocked, ReferenceNumber, EcommerceUserName, ExternalEcommerceSystem_id, KeyPaymentTypeID) " +
                "VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

            try
            {
                // Each call gets a fresh connection. The transaction opened on it is shared with
                // all three helpers through the one command object, so the parent insert and every
                // child insert commit or roll back together.
                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + dataSourceFilePath);
                databaseConnection.Open();

                SQLiteTransaction databaseTransaction = databaseConnection.BeginTransaction();
                try
                {
                    SQLiteCommand sqlCommand = new SQLiteCommand(databaseConnection);
                    sqlCommand.Transaction = databaseTransaction;
                    sqlCommand.CommandText = sqlInsertCustomerAccountPayment;
                    // The helpers reuse this command, replacing its text and clearing its
                    // parameters for each of their inserts.
                    sqlCommand.Prepare();

                    // If the wrapper or its esdPaymentRecord is null, the reads below throw inside
                    // this try, and the inner catch turns that into a rollback and a false result.
                    EcommerceStandardsDocuments.ESDRecordCustomerAccountPayment esdCustomerAccountPaymentRecord = adaptorCustomerAccountPayment.esdPaymentRecord;
                    //Insert the data for this customer account payment into the database.
                    sqlCommand.Parameters.AddWithValue("@param1", adaptorCustomerAccountPayment.connectorAdaptorID);
                    // Adaptor-level IDs come from the wrapper, while the payment fields come from
                    // the ESD record. This integer eCommerceSystemID is distinct from the ESD
                    // record's text eCommerceSystemID, bound as the eighteenth value.
                    sqlCommand.Parameters.AddWithValue("@param2", adaptorCustomerAccountPayment.eCommerceSystemID);
                    sqlCommand.Parameters.AddWithValue("@param3", esdCustomerAccountPaymentRecord.paymentID);
                    sqlCommand.Parameters.AddWithValue("@param4", esdCustomerAccountPaymentRecord.paymentCode);
                    sqlCommand.Parameters.AddWithValue("@param5", esdCustomerAccountPaymentRecord.paymentMethod);
                    sqlCommand.Parameters.AddWithValue("@param6", esdCustomerAccountPaymentRecord.paymentAmount);
                    sqlCommand.Parameters.AddWithValue("@param7", esdCustomerAccountPaymentRecord.paymentReceipt);
                    // paymentDate and creationDate go into PaymentDate and ArrivalDate, and the
                    // loader reads both back with Convert.ToInt64.
                    sqlCommand.Parameters.AddWithValue("@param8", esdCustomerAccountPaymentRecord.paymentDate);
                    sqlCommand.Parameters.AddWithValue("@param9", esdCustomerAccountPaymentRecord.creationDate);
                    sqlCommand.Parameters.AddWithValue("@param10", esdCustomerAccountPaymentRecord.currencyCode);
                    sqlCommand.Parameters.AddWithValue("@param11", esdCustomerAccountPaymentRecord.keyCustomerAccountID);
                    sqlCommand.Parameters.AddWithValue("@param12", esdCustomerAccountPaymentRecord.customerAccountCode);
                    sqlCommand.Parameters.AddWithValue("@param13", esdCustomerAccountPaymentRecord.eCommerceUserID);
                    sqlCommand.Parameters.AddWithValue("@param14", adaptorCustomerAccountPayment.imported);
                    sqlCommand.Parameters.AddWithValue("@param15", adaptorCustomerAccountPayment.isLocked);
                    sqlCommand.Parameters.AddWithValue("@param16", esdCustomerAccountPaymentRecord.referenceNumber);
                    sqlCommand.Parameters.AddWithValue("@param17", esdCustomerAccountPaymentRecord.eCommerceUserName);
                    sqlCommand.Parameters.AddWithValue("@param18", esdCustomerAccountPaymentRecord.eCommerceSystemID);
                    sqlCommand.Parameters.AddWithValue("@param19", esdCustomerAccountPaymentRecord.keyPaymentTypeID);

                    // A successful plain INSERT affects one row; any other count is treated as
                    // failure and rolled back.
                    rowsChanged = sqlCommand.ExecuteNonQuery();
                    if (rowsChanged == 1)
                    {
                        //The inserted row will have the most recent id, so retrieve this id from the database to identify the customer account record id.
                        sqlCommand.CommandText = "select last_insert_rowid()";
                        // last_insert_rowid is scoped to the connection, so here it returns the
                        // row just inserted. The ID goes to both the wrapper and the ESD
                        // internalID because the helpers read the wrapper's copy as their foreign
                        // key. A later rollback does not undo these in-memory assignments.
                        adaptorCustomerAccountPayment.esdRecordCustomerAccountPaymentID = Convert.ToInt32(sqlCommand.ExecuteScalar());
                        esdCustomerAccountPaymentRecord.internalID = adaptorCustomerAccountPayment.esdRecordCustomerAccountPaymentID.ToString();

                        bool success = true;
                        //All records need to be saved in the database if there is any records associated with the customer account payment.
                        dbResult insertPaymentRecordsResult = insertPaymentRecordsToDatabase(adaptorCustomerAccountPayment, sqlCommand);
                        // Records are inserted unconditionally. If the records collection is null,
                        // the helper's Count() throws, the helper reports a false result, and the
                        // save rolls back.
                        success = insertPaymentRecordsResult.result;
                        // Each step overwrites message, so on failure it holds the text from the
                        // step that failed; the later steps are skipped because success is already
                        // false.
                        message = insertPaymentRecordsResult.message;

                        //All surcharges need to be saved in the database if there if any surcharges associated with the customer account payment.
                        if (success && esdCustomerAccountPaymentRecord.surcharges != null)
                        {
                            // Surcharges must be inserted before their taxes. This helper replaces
                            // each surcharge's internalID with its new rowid, and the tax helper
                            // uses that value as the owning surcharge ID.
                            dbResult insertCustomerAccountPaymentSurchargesResult = insertCustomerAccountPaymentSurchargesToDatabase(
                                adaptorCustomerAccountPayment, sqlCommand);
                            success = insertCustomerAccountPaymentSurchargesResult.result;
                            message = insertCustomerAccountPaymentSurchargesResult.message;
                        }

                        //All surcharge taxes need to be saved in the database if there if any surcharges associated with the customer account payment.
                        if (success && esdCustomerAccountPaymentRecord.surcharges != null)
                        {
                            // A surcharge whose taxes list is null makes this helper throw and
                            // return false, so callers passing surcharges must give each one at
                            // least an empty taxes list, as the loader does.
                            dbResult insertCustomerAccountPaymentSurchargeTaxesResult = insertCustomerAccountPaymentSurchargeTaxesToDatabase(
                                adaptorCustomerAccountPayment, sqlCommand);
                            success = insertCustomerAccountPaymentSurchargeTaxesResult.result;
                            message = insertCustomerAccountPaymentSurchargeTaxesResult.message;
                        }

                        // The commit happens only once every step has reported success; a single
                        // failed child insert also rolls back the parent row.
                        if (success)
                        {
                            databaseTransaction.Commit();
                            // The success message embeds the full INSERT statement text, not the
                            // new ID.
                            message = "New customer account payment has been successfully inserted " + sqlInsertCustomerAccountPayment;
                            saveResult = true;
                        }
                        else
                        {
                            // No message is set here, so the caller sees the failing helper's
                            // message.
                            databaseTransaction.Rollback();
                        }
                    }
                    else
                    {
                        // Reached when the parent insert reports a row count other than one.
                        message = "The SQL query could not be successfully executed due to the customer account payment unable to be correctly inserted.";
                        databaseTransaction.Rollback();
                    }
                }
                catch (Exception ex)
                {
                    // Covers exceptions thrown by the parent insert or by reading
                    // last_insert_rowid. Exceptions inside the helpers are caught there and arrive
                    // as false results instead.
                    message = "The SQL query to insert a customer account payment could not be successfully executed when an payment was being created. " + ex.Message;
                    databaseTransaction.Rollback();
                }
                finally
                {
                    // Closes the connection on every path that opened it, after the commit or
                    // rollback has run.
                    databaseConnection.Close();
                }
            }
            catch (Exception ex)
            {
                // Reached when the connection cannot be opened, the transaction cannot be started,
                // or a Rollback call itself throws; saveResult stays false.
                message = "Connection could not be opened to the local connector database when a customer account payment was being inserted. " + ex.Message;
            }

            // After a successful save rowsChanged is 1, however many child rows were written.
            return new dbResult(saveResult, null, rowsChanged, message);
        }

        /// <summary>
        /// Inserts a standard eCommerce document customer account payment records to the local connector database.
        /// </summary>
        /// <param name="SQLiteCommand">A prepared sql query defined on the local database connector.</param>
        /// <returns>Returns true if all records for the current customer account payment were successfully saved to the data source.</returns>
        private static dbResult insertPaymentRecordsToDatabase(AdaptorRecordCustomerAccountPayment adaptorCustomerAccountPayment,
                                                                                                SQLiteCommand sqlCommand)
        {
            // Each record row stores the parent payment ID read from the wrapper, so this helper
            // must run after the parent insert has written the new ID there.
            string sqlInsertPaymentRecords = "INSERT INTO adaptor_customer_account_payment_record (AdaptorCustomerAccountPayment_id, KeyRecord_id, Amount, " +
                                                                            "RecordType, Record_id) VALUES(?, ?, ?, ?, ?)";

            // insertSuccessful is set only if the loop finishes with no failed row and no
            // exception; errorOccured marks a row count other than one.
            bool insertSuccessful = false;
            bool errorOccured = false;
            string message = "";
            int rowsChanged = 0;
            try
            {
                EcommerceStandardsDocuments.ESDRecordCustomerAccountPayment esdCustomerAccountPaymentRecord = adaptorCustomerAccountPayment.esdPaymentRecord;

                // Count() is the LINQ extension, which throws on a null collection, and the catch
                // below then reports failure. An empty collection skips the loop and returns true
                // with rowsChanged 0.
                for (int i = 0; i < esdCustomerAccountPaymentRecord.records.Count(); i++)
                {
                    // The text is reset on each pass because the previous pass left it as the
                    // last_insert_rowid query.
                    sqlCommand.CommandText = sqlInsertPaymentRecords;
                    // Clearing drops the parameters left on the shared command (on the first pass,
                    // the parent insert's nineteen) so that only these five are bound to the five
                    // placeholders.
                    sqlCommand.Parameters.Clear();
                    sqlCommand.Parameters.AddWithValue("@param1", adaptorCustomerAccountPayment.esdRecordCustomerAccountPaymentID);
                    sqlCommand.Parameters.AddWithValue("@param2", esdCustomerAccountPaymentRecord.records[i].keyRecordID);
                    sqlCommand.Parameters.AddWithValue("@param3", esdCustomerAccountPaymentRecord.records[i].amount);
                    sqlCommand.Parameters.AddWithValue("@param4", esdCustomerAccountPaymentRecord.records[i].recordType);
                    sqlCommand.Parameters.AddWithValue("@param5", esdCustomerAccountPaymentRecord.records[i].recordID);

                    rowsChanged = sqlCommand.ExecuteNonQuery();
                    if (rowsChanged == 1)
                    {
                        //The inserted row will have the most recent id, so retrieve this id from the database to identify the payment record id in the connector database.
                        sqlCommand.CommandText = "select last_insert_rowid()";
                        // The new rowid is written back as the record's internalID, so after a
                        // successful save the caller's ESD object shows the stored row IDs.
                        esdCustomerAccountPaymentRecord.records[i].internalID = sqlCommand.ExecuteScalar().ToString();
                        continue;
                    }
                    else
                    {
                        //If a single insert statement for a payment record fails, stop the process.
                        errorOccured = true;
                        message = "The SQL query could not be successfully executed due to a payment record unable to be correctly inserted for a new payment.";
                        // Stops at the first failed row. Rows already inserted stay pending in the
                        // transaction until the caller rolls back.
                        break;
                    }
                }

                //Only true if all payment records were successfully inserted into the database.
                if (!errorOccured)
                {
                    insertSuccessful = true;
                }
            }
            catch (Exception ex)
            {
                message = "The SQL query could not be successfully executed when trying to insert records for a new payment. " + ex.Message;
            }

            // rowsChanged reflects only the last insert attempted.
            return new dbResult(insertSuccessful, null, rowsChanged, message);
        }

        /// <summary>
        /// Inserts a standard eCommerce document payment surcharges to the local connector database.
        /// </summary>
        /// <param name="SQLiteCommand">A prepared sql query defined on the local database connector.</param>
        /// <returns>Returns true if all surcharges for the current payment was successfully saved to the data source.</returns>
        private static dbResult insertCustomerAccountPaymentSurchargesToDatabase(AdaptorRecordCustomerAccountPayment adaptorCustomerAccountPayment,
                                                                                                SQLiteCommand sqlCommand)
        {
            // Column order differs from the ESD field order: AdaptorCustomerAccountPayment_id is
            // the eighth column, so the parent ID is the eighth parameter added below.
            string sqlInsertPaymentSurcharges = "INSERT INTO adaptor_customer_account_payment_surcharge (SurchargeCode, SurchargeLabel, PriceExTax, " +
                "PriceIncTax, PriceTax, SurchargeDescription, " +
            "KeySurchargeID, AdaptorCustomerAccountPayment_id, PriceUndiscountedExTax, PriceUndiscountedIncTax, PriceUndiscountedTax) " +
            "VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

            bool insertSuccessful = false;
            bool errorOccured = false;
            string message = "";
            int rowsChanged = 0;
            try
            {
                // The caller checks that surcharges is non-null before calling. Each new rowid
                // overwrites the surcharge's internalID, replacing any ID the object held before,
                // such as one from an earlier load.
                foreach (EcommerceStandardsDocuments.ESDRecordAccountPaymentSurcharge esdPaymentSurcharge in adaptorCustomerAccountPayment.esdPaymentRecord.surcharges)
                {
                    sqlCommand.CommandText = sqlInsertPaymentSurcharges;
                    sqlCommand.Parameters.Clear();
                    sqlCommand.Parameters.AddWithValue("@param1", esdPaymentSurcharge.surchargeCode);
                    sqlCommand.Parameters.AddWithValue("@param2", esdPaymentSurcharge.surchargeLabel);
                    sqlCommand.Parameters.AddWithValue("@param3", esdPaymentSurcharge.priceExTax);
                    sqlCommand.Parameters.AddWithValue("@param4", esdPaymentSurcharge.priceIncTax);
                    sqlCommand.Parameters.AddWithValue("@param5", esdPaymentSurcharge.priceTax);
                    sqlCommand.Parameters.AddWithValue("@param6", esdPaymentSurcharge.surchargeDescription);
                    sqlCommand.Parameters.AddWithValue("@param7", esdPaymentSurcharge.keySurchargeID);
                    // The parent payment's ID, taken from the wrapper after the parent insert has
                    // set it.
                    sqlCommand.Parameters.AddWithValue("@param8", adaptorCustomerAccountPayment.esdRecordCustomerAccountPaymentID);
                    sqlCommand.Parameters.AddWithValue("@param9", esdPaymentSurcharge.priceUndiscountedExTax);
                    sqlCommand.Parameters.AddWithValue("@param10", esdPaymentSurcharge.priceUndiscountedIncTax);
                    sqlCommand.Parameters.AddWithValue("@param11", esdPaymentSurcharge.priceUndiscountedTax);

                    rowsChanged = sqlCommand.ExecuteNonQuery();
                    if (rowsChanged == 1)
                    {
                        //The inserted row will have the most recent id, so retrieve this id from the database to identify the payment surcharge id in the connector database.
                        sqlCommand.CommandText = "select last_insert_rowid()";
                        // This new internalID is what the tax helper later stores as each tax's
                        // owning surcharge ID: a surcharge inserted as row 17 gets "17", and its
                        // taxes are written with that value.
                        esdPaymentSurcharge.internalID = sqlCommand.ExecuteScalar().ToString();
                        continue;
                    }
                    else
                    {
                        //If a single insert statement for a payment surcharge fails, stop the process.
                        errorOccured = true;
                        message = "The SQL query could not be successfully executed due to an payment surcharge unable to be correctly inserted for a new customer account payment.";
                        // Stops at the first failed surcharge; earlier ones remain pending in the
                        // transaction for the caller to roll back.
                        break;
                    }
                }

                //Only true if all payment surcharges were successfully inserted into the database.
                if (!errorOccured)
                {
                    insertSuccessful = true;
                }
            }
            catch (Exception ex)
            {
                message = "The SQL query could not be successfully executed when trying to insert surcharges for a new customer account payment. " + ex.Message;
            }

            return new dbResult(insertSuccessful, null, rowsChanged, message);
        }

        /// <summary>
        /// Inserts customer account payment surcharge taxes to the local connector database.
        /// </summary>
        /// <param name="SQLiteCommand">A prepared sql query defined on the data source connector.</param>
        /// <returns>Returns true if all surcharge taxes for the current customer accountment was successfully saved to the data source.</returns>
        private static dbResult insertCustomerAccountPaymentSurchargeTaxesToDatabase(AdaptorRecordCustomerAccountPayment adaptorCustomerAccountPayment,
                                                                                                    SQLiteCommand sqlCommand)
        {
            string sqlInsertPaymentSurchargeTaxes = "INSERT INTO adaptor_customer_account_payment_surcharge_tax (AdaptorCustomerAccountPaymentSurcharge_id, " +
                "KeyTaxcodeID, Taxcode, TaxcodeLabel, TaxRate, Language, PriceTax) VALUES(?, ?, ?, ?, ?, ?, ?)";

            bool insertSuccessful = false;
            bool errorOccured = false;
            string message = "";
            int rowsChanged = 0;
            try
            {
                // With no payment record or no surcharges, nothing is inserted and the method
                // returns true with rowsChanged 0.
                if (adaptorCustomerAccountPayment.esdPaymentRecord != null &&
                    adaptorCustomerAccountPayment.esdPaymentRecord.surcharges != null)
                {
                    foreach (EcommerceStandardsDocuments.ESDRecordAccountPaymentSurcharge esdPaymentSurcharge in adaptorCustomerAccountPayment.esdPaymentRecord.surcharges)
                    {
                        // Iterates each surcharge's taxes without a null check; a null list
                        // throws, and the catch reports failure.
                        foreach (EcommerceStandardsDocuments.ESDRecordAccountPaymentSurchargeTax esdPaymentSurchargeTax in esdPaymentSurcharge.taxes)
                        {
                            sqlCommand.CommandText = sqlInsertPaymentSurchargeTaxes;
                            sqlCommand.Parameters.Clear();
                            // The owning surcharge ID is the internalID just assigned by the
                            // surcharge helper, so this method depends on running after that
                            // helper within the same save.
                            sqlCommand.Parameters.AddWithValue("@param1", esdPaymentSurcharge.internalID);
                            sqlCommand.Parameters.AddWithValue("@param2", esdPaymentSurchargeTax.keyTaxcodeID);
                            sqlCommand.Parameters.AddWithValue("@param3", esdPaymentSurchargeTax.taxcode);
                            sqlCommand.Parameters.AddWithValue("@param4", esdPaymentSurchargeTax.taxcodeLabel);
                            sqlCommand.Parameters.AddWithValue("@param5", esdPaymentSurchargeTax.taxRate);
                            sqlCommand.Parameters.AddWithValue("@param6", esdPaymentSurchargeTax.language);
                            sqlCommand.Parameters.AddWithValue("@param7", esdPaymentSurchargeTax.priceTax);

                            rowsChanged = sqlCommand.ExecuteNonQuery();
                            if (rowsChanged == 1)
                            {
                                //The inserted row will have the most recent id, so retrieve this id from the database to identify the payment surcharge tax id in the connector database.
                                sqlCommand.CommandText = "select last_insert_rowid()";
                                esdPaymentSurchargeTax.internalID = sqlCommand.ExecuteScalar().ToString();
                                continue;
                            }
                            else
                            {
                                //If a single insert statement for a payment surcharge tax fails, stop the process.
                                errorOccured = true;
                                message = "The SQL query could not be successfully executed due to a customer account payment surcharge tax unable to be correctly inserted for a new payment.";
                                // break leaves only the inner loop, so taxes of the remaining
                                // surcharges are still inserted. errorOccured stays true, though,
                                // so the method still returns false and the caller rolls back.
                                break;
                            }
                        }
                    }
                }

                //Only true if all payment surcharge taxes were successfully inserted into the database.
                if (!errorOccured)
                {
                    insertSuccessful = true;
                }
            }
            catch (Exception ex)
            {
                message = "The SQL query could not be successfully executed when trying to insert surcharge taxes for a new customer account payment. " + ex.Message;
            }

            // rowsChanged comes from the last tax insert attempted, or is 0 if none ran.
            return new dbResult(insertSuccessful, null, rowsChanged, message);
        }

        /// <summary>
        /// Update an adaptor Customer Account Payment to the local connector database.
        /// </summary>
        /// <param name="dataSourceFilePath">The file path to the local connector database.</param>
        /// <returns>Returns true if an adaptor customer account payment was successfully updated to the local connector database otherwise false.</returns>
        public static dbResult updateESDRCustomerAccountPaymentToDatabase(AdaptorRecordCustomerAccountPayment adaptorCustomerAccountPayment, string dataSourceFilePath)
        {
            bool updateResult = false;
            string message = "";
            int rowsChanged = 0;
            // Read before the try blocks, so a null wrapper throws straight to the caller instead
            // of producing a dbResult.
            EcommerceStandardsDocuments.ESDRecordCustomerAccountPayment esdCustomerAccountPaymentRecord = adaptorCustomerAccountPayment.esdPaymentRecord;

            // Rewrites every column of the parent row from the in-memory objects and leaves child
            // records, surcharges and taxes untouched. The last of the twenty positional
            // placeholders is the row ID in the WHERE clause, so the parameter order must match
            // exactly.
            string sqlQuery = "UPDATE adaptor_customer_account_payment SET ConnectorAdaptor_id = ?, EcommerceSystem_id = ?, Payment_id = ?, PaymentCode = ?, " +
            "PaymentMethod = ?, PaymentAmount = ?, PaymentReceipt = ?, PaymentDate = ?, ArrivalDate = ?, CurrencyCode = ?, " +
            "KeyCustomerAccount_id = ?, customerAccountCode = ?, EcommerceUser_id = ?, Imported = ?, IsLocked = ?, ReferenceNumber = ?, " +
            "EcommerceUserName = ?, ExternalEcommerceSystem_id = ?, KeyPaymentTypeID = ? WHERE AdaptorCustomerAccountPayment_id = ?";

            try
            {
                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + dataSourceFilePath);
                databaseConnection.Open();

                // Wrapping one statement in a transaction lets a row count other than one be
                // rolled back rather than kept.
                SQLiteTransaction databaseTransaction = databaseConnection.BeginTransaction();
                try
                {
                    SQLiteCommand sqlCommand = new SQLiteCommand(databaseConnection);
                    sqlCommand.Transaction = databaseTransaction;
                    sqlCommand.CommandText = sqlQuery;
                    sqlCommand.Parameters.AddWithValue("@param1", adaptorCustomerAccountPayment.connectorAdaptorID);
                    sqlCommand.Parameters.AddWithValue("@param2", adaptorCustomerAccountPayment.eCommerceSystemID);
                    sqlCommand.Parameters.AddWithValue("@param3", esdCustomerAccountPaymentRecord.paymentID);
                    sqlCommand.Parameters.AddWithValue("@param4", esdCustomerAccountPaymentRecord.paymentCode);
                    sqlCommand.Parameters.AddWithValue("@param5", esdCustomerAccountPaymentRecord.paymentMethod);
                    sqlCommand.Parameters.AddWithValue("@param6", esdCustomerAccountPaymentRecord.paymentAmount);
                    sqlCommand.Parameters.AddWithValue("@param7", esdCustomerAccountPaymentRecord.paymentReceipt);
                    sqlCommand.Parameters.AddWithValue("@param8", esdCustomerAccountPaymentRecord.paymentDate);
                    sqlCommand.Parameters.AddWithValue("@param9", esdCustomerAccountPaymentRecord.creationDate);
                    sqlCommand.Parameters.AddWithValue("@param10", esdCustomerAccountPaymentRecord.currencyCode);
                    sqlCommand.Parameters.AddWithValue("@param11", esdCustomerAccountPaymentRecord.keyCustomerAccountID);
                    sqlCommand.Parameters.AddWithValue("@param12", esdCustomerAccountPaymentRecord.customerAccountCode);
                    sqlCommand.Parameters.AddWithValue("@param13", esdCustomerAccountPaymentRecord.eCommerceUserID);
                    sqlCommand.Parameters.AddWithValue("@param14", adaptorCustomerAccountPayment.imported);
                    sqlCommand.Parameters.AddWithValue("@param15", adaptorCustomerAccountPayment.isLocked);
                    sqlCommand.Parameters.AddWithValue("@param16", esdCustomerAccountPaymentRecord.referenceNumber);
                    sqlCommand.Parameters.AddWithValue("@param17", esdCustomerAccountPaymentRecord.eCommerceUserName);
                    sqlCommand.Parameters.AddWithValue("@param18", esdCustomerAccountPaymentRecord.eCommerceSystemID);
                    sqlCommand.Parameters.AddWithValue("@param19", esdCustomerAccountPaymentRecord.keyPaymentTypeID);
                    // The local row ID selects the row. If no load or save ever set it, it is
                    // still the int default 0, and the update matches a row only if one has ID 0.
                    sqlCommand.Parameters.AddWithValue("@param20", adaptorCustomerAccountPayment.esdRecordCustomerAccountPaymentID);

                    rowsChanged = sqlCommand.ExecuteNonQuery();
                    // Zero rows means no payment has that ID; the method then rolls back and
                    // returns false with rowsChanged 0.
                    if (rowsChanged == 1)
                    {
                        databaseTransaction.Commit();
                        message = "Customer Account Payment ID: " + esdCustomerAccountPaymentRecord.paymentID + " has been successfully updated.";
                        updateResult = true;
                    }
                    else
                    {
                        message = "The SQL query to update Customer Account Payment ID: " + esdCustomerAccountPaymentRecord.paymentID + " could not be executed due to the customer account payment unable to be correctly updated.";
                        databaseTransaction.Rollback();
                    }
                }
                catch (Exception ex)
                {
                    message = "The SQL query to update customer account payment ID: " + esdCustomerAccountPaymentRecord.paymentID + " could not be executed. " + ex.Message;
                    databaseTransaction.Rollback();
                }
                finally
                {
                    databaseConnection.Close();
                }
            }
            catch (Exception ex)
            {
                message = "Connection could not be opened to the local connector database when updating customer account payment ID: "
                    + esdCustomerAccountPaymentRecord.paymentID + ". " + ex.Message;
            }

            return new dbResult(updateResult, null, rowsChanged, message);
        }

        /// <summary>
        /// Update a customer Account Payment surcharge within the local connector database.
        /// </summary>
        /// <param name="adaptorCustomerAccountPaymentSurcharge">The key data for the eCommerce standard customer account payment surcharge or adaptor customer account payment surcharge.</param>
        /// <param name="paymentID">The unique transaction identifier.</param>
        /// <param name="dataSourceFilePath">The file path to the local connector database.</param>
        /// <returns>Returns true if the adaptor customer account payment surcharge was successfully updated in the local connector database.</returns>
        public static dbResult updateESDRCustomerAccountPaymentSurchargeToDatabase(EcommerceStandardsDocuments.ESDRecordAccountPaymentSurcharge adaptorCustomerAccountPaymentSurcharge
            , string paymentID, string dataSourceFilePath)
        {
            // Updates one surcharge row by its local ID; the link to the parent payment and the
            // surcharge's taxes are not changed.
            string sqlQuery = "UPDATE adaptor_customer_account_payment_surcharge " +
                "SET KeySurchargeID=?, SurchargeCode=?, SurchargeLabel=?, SurchargeDescription=?, " +
                "PriceExTax=?, PriceIncTax=?, PriceTax=?, PriceUndiscountedExTax=?, PriceUndiscountedIncTax=?, PriceUndiscountedTax=? " +
                "WHERE AdaptorCustomerAccountPaymentSurcharge_id = ?";

            bool updateResult = false;
            string message = "";
            int rowsChanged = 0;
            try
            {
                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + dataSourceFilePath);
                databaseConnection.Open();

                SQLiteTransaction databaseTransaction = databaseConnection.BeginTransaction();
                try
                {
                    SQLiteCommand sqlCommand = new SQLiteCommand(databaseConnection);
                    sqlCommand.Transaction = databaseTransaction;
                    sqlCommand.CommandText = sqlQuery;

                    // Eleven positional values in SET order, the last being internalID for the
                    // WHERE clause. internalID is the text ID set by the loader or by the
                    // surcharge insert helper.
                    sqlCommand.Parameters.AddWithValue("@param1", adaptorCustomerAccountPaymentSurcharge.keySurchargeID);
                    sqlCommand.Parameters.AddWithValue("@param2", adaptorCustomerAccountPaymentSurcharge.surchargeCode);
                    sqlCommand.Parameters.AddWithValue("@param3", adaptorCustomerAccountPaymentSurcharge.surchargeLabel);
                    sqlCommand.Parameters.AddWithValue("@param4", adaptorCustomerAccountPaymentSurcharge.surchargeDescription);
                    sqlCommand.Parameters.AddWithValue("@param5", adaptorCustomerAccountPaymentSurcharge.priceExTax);
                    sqlCommand.Parameters.AddWithValue("@param6", adaptorCustomerAccountPaymentSurcharge.priceIncTax);
                    sqlCommand.Parameters.AddWithValue("@param7", adaptorCustomerAccountPaymentSurcharge.priceTax);
                    sqlCommand.Parameters.AddWithValue("@param8", adaptorCustomerAccountPaymentSurcharge.priceUndiscountedExTax);
                    sqlCommand.Parameters.AddWithValue("@param9", adaptorCustomerAccountPaymentSurcharge.priceUndiscountedIncTax);
                    sqlCommand.Parameters.AddWithValue("@param10", adaptorCustomerAccountPaymentSurcharge.priceUndiscountedTax);
                    sqlCommand.Parameters.AddWithValue("@param11", adaptorCustomerAccountPaymentSurcharge.internalID);

                    rowsChanged = sqlCommand.ExecuteNonQuery();
                    // Exactly one matched row commits. Zero means no surcharge has that
                    // internalID, and the change is rolled back.
                    if (rowsChanged == 1)
                    {
                        databaseTransaction.Commit();
                        updateResult = true;
                        // paymentID appears only in these messages, not in the query.
                        message = "The surcharge with the unique ID: " + adaptorCustomerAccountPaymentSurcharge.internalID +
                            " for payment ID: " + paymentID + " has been successfully updated.";
                    }
                    else
                    {
                        message = "The SQL query could not be executed to update the surcharge with the unique ID: " + adaptorCustomerAccountPaymentSurcharge.internalID +
                            " for payment ID: " + paymentID + ".";
                        databaseTransaction.Rollback();
                    }
                }
                catch (Exception ex)
                {
                    message = "The SQL query to update the surcharge with the unique ID: " + adaptorCustomerAccountPaymentSurcharge.internalID +
                        " for payment ID: " + paymentID + " could not be executed. " + ex.Message;
                    databaseTransaction.Rollback();
                }
                finally
                {
                    databaseConnection.Close();
                }
            }
            catch (Exception ex)
            {
                message = "The SQL query could not be successfully executed when trying to update surcharge with the unique ID:"
                    + adaptorCustomerAccountPaymentSurcharge.internalID + "for payment ID: " + paymentID + ". " + ex.Message;
            }

            return new dbResult(updateResult, null, rowsChanged, message);
        }

        /// <summary>
        /// Deletes a adaptor customer account payment is the unique ID for the payment has been supplied.
        /// </summary>
        /// <param name="esdRecordCustomerAccountPaymentID"> The the unique database ID referencing a ESD standard customer account record.</param>
        /// <param name="removeImported">By default the query should not remove locked order therefore if this is set to true then ignore locked orders.</param>
        /// <param name="dataSourceFilePath">The file path to the local connector database.</param> 
        /// <returns>Returns true if an adaptor customer account payment has been successfully deleted from the data source.</returns>
        public static dbResult deleteCustomerAccountPaymentFromDatabase(int esdRecordCustomerAccountPaymentID, bool removeImported, string dataSourceFilePath)
        {
            // Starts as a failure result, and only a positive delete count turns it to true, so
            // every failing path keeps false along with a specific message.
            dbResult sqlResult = new dbResult(false, null, 0, "An unknown error occurred whilst trying to delete the customer account record(s)");
            string sqlQuery = "";

            // With removeImported set, the ID argument is ignored and the query removes every
            // payment that is imported and not locked: rows flagged (Y,N) go, while (Y,Y) and
            // (N,N) stay.
            if (removeImported)
            {
                sqlQuery = "DELETE FROM adaptor_customer_account_payment WHERE imported='Y' AND IsLocked='N'";
            }
            else
            {
                // Otherwise only the single payment with this local ID is targeted.
                sqlQuery = "DELETE FROM adaptor_customer_account_payment WHERE AdaptorCustomerAccountPayment_id = " + esdRecordCustomerAccountPaymentID.ToString();
            }

            try
            {
                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + dataSourceFilePath);
                databaseConnection.Open();

                try
                {
                    // Runs as a single DELETE statement without an explicit transaction.
                    SQLiteCommand sqlCommand = new SQLiteCommand(databaseConnection);
                    sqlCommand.CommandText = sqlQuery;

                    int rowsDeleted = sqlCommand.ExecuteNonQuery();
                    // Deleting nothing counts as failure; with removeImported this just means no
                    // imported, unlocked payments existed.
                    if (rowsDeleted > 0)
                    {
                        sqlResult.result = true;
                        sqlResult.message = "The customer account payment(s) have been successfully deleted.";
                    }
                    else
                    {
                        sqlResult.message = "No customer account payment(s) could be deleted from the database.";
                    }
                }
                catch (Exception ex)
                {
                    sqlResult.message = "The SQL query to delete the customer account payment(s) could not be successfully executed. Error message:" + ex.Message;
                }
                finally
                {
                    databaseConnection.Close();
                }
            }
            catch (Exception ex)
            {
                sqlResult.message = "Connection could not be opened to the local connector database to delete the customer account payment(s). Error message:" + ex.Message;
            }

            return sqlResult;
        }

        /// <summary>
        /// Assign a connector adaptor to a collection of adaptor customer account payments in the local connector database.
        /// </summary>
        /// <param name="connnectorAdaptorID">The ID of the connector adapator to assign the adaptor customer account payments to.</param>
        /// <param name="adaptorCustomerAccountPaymentIDs">The collection of adaptor customer account payment IDs to update the assigned connector adaptor for.</param>
        /// <param name="dataSourceFilePath">The file path to the local connector database.</param>
        /// <returns>Returns the result of updating the assigned connector adaptor of the adaptor customer account payments in the local connector database.</returns>
        public static dbResult updateAdaptorAssignedToCustomerAccountPaymentsToDatabase(int connnectorAdaptorID, List<int> adaptorCustomerAccountPaymentIDs, string dataSourceFilePath)
        {
            // Builds a comma-separated ID list: [4, 7, 9] gives "4,7,9", and the query ends IN
            // (4,7,9). An empty list yields IN ().
            string adaptorPaymentCustomerAccountIdsList = "";
            for (int i = 0; i < adaptorCustomerAccountPaymentIDs.Count; i++)
            {
                adaptorPaymentCustomerAccountIdsList += (i > 0 ? "," : "") + adaptorCustomerAccountPaymentIDs[i].ToString();
            }
            // Both values are ints turned into text, so these positions in the SQL hold only
            // digits and commas. Every listed payment is reassigned in one statement.
            string sqlQuery = "UPDATE adaptor_customer_account_payment SET ConnectorAdaptor_id = " + connnectorAdaptorID.ToString() +
                " WHERE AdaptorCustomerAccountPayment_id IN (" + adaptorPaymentCustomerAccountIdsList + ")";

            // Execution and result reporting are left to LocalDatabaseConnector; this method adds
            // no transaction or row-count check of its own.
            return LocalDatabaseConnector.executeNonQuery(sqlQuery, dataSourceFilePath);
        }

        #endregion
    }
}
