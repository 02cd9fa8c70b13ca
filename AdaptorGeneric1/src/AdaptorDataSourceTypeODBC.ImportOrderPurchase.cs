/*
 * Writes one purchase order and its child records into an ODBC database through configurable
 * insert statements. importOrderPurchase opens one connection and, if configured, one transaction,
 * inserts the header row, and reads back the header key that child rows reference. Child kinds are
 * then inserted block by block in a fixed order: lines, text lines, line taxes, product
 * deliveries, attribute profiles, attributes, surcharges, surcharge taxes and payments. Each block
 * writes the keys it reads back onto the in-memory records, and later blocks use them. The shared
 * flag dataImportOK skips later blocks after a bad row count, and success decides commit or
 * rollback and the returned status.
 */
using System;
using System.Collections.Generic;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System.Web;
using System.Security.Cryptography;
using System.Net.Mail;
using System.Net.Mime;
using System.Data.Odbc;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeODBC
    {
        /// <summary>
        /// Takes the incoming order record and one data mapping per target table. The header
        /// mapping, orderPurchaseImport, fixes the connection; if it is null, the outer catch
        /// reports code 102. Any other mapping may be null, bound to a non-ODBC source, or bound to
        /// a different data source ID, and its block is then skipped without error. Each mapping
        /// supplies builtDataQuery (insert text), exportFieldMap (field positions) and an optional
        /// buildDataQuerySelectRecordIDQuery. The passed record is also changed: keyPurchaseOrderID
        /// and the internalID of lines, taxes, deliveries, attribute profiles, attributes,
        /// surcharges and payments can be overwritten with keys read back from the database.
        /// </summary>
        public static ESDocument importOrderPurchase(AdaptorGeneric1 adaptor, ESDRecordOrderPurchase esRecordPurchasesOrder, AdaptorDataMapping orderPurchaseImport, AdaptorDataMapping orderPurchaseImportLine, AdaptorDataMapping orderPurchaseImportLineText, AdaptorDataMapping orderPurchaseImportLineTax, AdaptorDataMapping orderPurchaseImportLineAttribute, AdaptorDataMapping orderPurchaseImportLineAttributeProfile, AdaptorDataMapping orderPurchaseImportPayment, AdaptorDataMapping orderPurchaseImportProductDelivery, AdaptorDataMapping orderPurchaseImportSurcharge, AdaptorDataMapping orderPurchaseImportSurchargeTax)
        {
            // Starts pessimistic, with RESULT_ERROR_UNKNOWN and the code 105 message. Only the two
            // catch blocks replace the message, and only the success check at the end sets a
            // success status. A run where some insert affects a row count other than one, without
            // throwing, therefore returns exactly this status and message.
            ESDocument esDocument = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 105, "", DATA_SOURCE_INTERNAL_NAME));
            // Becomes true only at the end of the inner try, when every enabled block finished
            // with dataImportOK still true. It alone decides commit versus rollback and whether
            // RESULT_SUCCESS is returned.
            bool success = false;
            // Cleared when any insert affects a row count other than one. Every later block tests
            // it before running, so once it is false no further child kind is written. The loop
            // that cleared it is not interrupted, though, and still inserts its remaining rows
            // before the later blocks are skipped.
            bool dataImportOK = true;

            // The outer try covers reading the header mapping, building and opening the
            // connection, beginning, committing or rolling back the transaction, and closing.
            // Anything thrown there is reported with code 102. Failures during the inserts and key
            // reads are caught by the inner try and reported with code 3 instead.
            try
            {
                // ESD insert
                OdbcCommand cmd;
                // One reader variable serves every select-ID query. Each reader is closed right
                // after its first row is read, before the shared connection runs the next command.
                OdbcDataReader dr;
                // Holds the header mapping's data source, cast to the ODBC type. Its
                // writeDataWithTransactions flag is tested again before every block, so
                // transactional behaviour is the same for every row of the order.
                AdaptorDataSourceODBC dataSourceODBC;
                OdbcConnection con;
                // Stays null when writeDataWithTransactions is false. Every use of dbTran,
                // including assigning it to a command and committing or rolling back, sits behind
                // that same flag test, so the null value is never dereferenced.
                OdbcTransaction dbTran = null;

                // Declared outside the inner try so the inner catch can append the statement text
                // to its error message. It only ever holds insert text, because select-ID queries
                // are placed on the command directly. If a select-ID query throws, the message
                // therefore quotes the insert that ran just before it.
                string sqlCommandText = "";

                // The header's data source ID is what every child mapping is compared against. A
                // child mapping bound to another ID is not written by this method, because all
                // rows here share this one connection and transaction.
                int dataSourceID = orderPurchaseImport.adaptorDataSource.adaptorDataSourceID;
                // This is an explicit cast. A header mapping whose data source is not an
                // AdaptorDataSourceODBC throws InvalidCastException before any connection exists,
                // and the outer catch reports it with code 102.
                dataSourceODBC = (AdaptorDataSourceODBC)orderPurchaseImport.adaptorDataSource;
                // Read once and passed to every setOrderedInsertPrepareStatementField call. The
                // header and all child rows therefore use the same method of placing values into
                // their statements.
                bool dataSourceUsePreparedStatements = dataSourceODBC.writeDataWithPreparedStatements;

                //Open database connection
                con = new OdbcConnection(getODBCConnectionString(dataSourceODBC.dataSourceName, dataSourceODBC.dataSourceUserName, dataSourceODBC.dataSourceUserPassword));
                // A failure to connect, for example a wrong data source name, user name or
                // password, throws here and ends in the outer catch with code 102. No insert has
                // run at that point.
                con.Open();
                // With transactions on, every command below joins dbTran, and the header and all
                // child rows commit or roll back together. With transactions off, there is no
                // rollback at the end, so rows written before a failure stay in the database.
                if (dataSourceODBC.writeDataWithTransactions)
                {
                    // The transaction begins on the open connection before any command is created.
                    // Each block later assigns it to its own new command, so every insert and
                    // select-ID read runs inside it.
                    dbTran = con.BeginTransaction();
                }

                // The inner try covers every insert and select-ID read. Its catch records code 3
                // with the exception text and the last insert text. It leaves success false, so
                // the transaction, when used, is rolled back afterwards.
                try
                {
                    // ESD Order Purchase

                    cmd = new OdbcCommand();
                    // This is the header command. Each block below creates its own new
                    // OdbcCommand, so parameters added for the header never reach a child
                    // statement.
                    cmd.Connection = con;
                    if (dataSourceODBC.writeDataWithTransactions)
                    {
                        // In ADO.NET, a command run on a connection with a pending local
                        // transaction must carry that transaction, or execution throws. The same
                        // assignment is repeated for each block's new command.
                        cmd.Transaction = dbTran;
                    }

                    // Starts from the configured insert text. The helper receives sqlCommandText
                    // by ref, and the text it leaves there is what gets logged, executed and
                    // quoted in error messages.
                    sqlCommandText = orderPurchaseImport.builtDataQuery;

                    // Each entry pairs the position that getFieldMappingPos finds for a field name
                    // in the mapping's exportFieldMap with that field's name and value. Fields are
                    // identified by name, so adding a record field means adding an entry with the
                    // name the mapping uses.
                    List<KeyValuePair<int, DataMappingImportField>> recordFieldMappings = new List<KeyValuePair<int, DataMappingImportField>>();
                    // Map Import Fields
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esRecordPurchasesOrder.internalID)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "purchaseOrderCode"), new DataMappingImportField("purchaseOrderCode", esRecordPurchasesOrder.purchaseOrderCode)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "purchaseOrderNumber"), new DataMappingImportField("purchaseOrderNumber", esRecordPurchasesOrder.purchaseOrderNumber)));
                    // Key and code fields are handed over as the record holds them. No lookup or
                    // validation against the target database happens in this method.
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "keySupplierAccountID"), new DataMappingImportField("keySupplierAccountID", esRecordPurchasesOrder.keySupplierAccountID)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "supplierAccountCode"), new DataMappingImportField("supplierAccountCode", esRecordPurchasesOrder.supplierAccountCode)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "supplierAccountName"), new DataMappingImportField("supplierAccountName", esRecordPurchasesOrder.supplierAccountName)));
                    // Date values are passed as the record holds them, with no formatting or
                    // conversion in this method.
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "sentDate"), new DataMappingImportField("sentDate", esRecordPurchasesOrder.sentDate)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "processedDate"), new DataMappingImportField("processedDate", esRecordPurchasesOrder.processedDate)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "dispatchedDate"), new DataMappingImportField("dispatchedDate", esRecordPurchasesOrder.dispatchedDate)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "receivedDate"), new DataMappingImportField("receivedDate", esRecordPurchasesOrder.receivedDate)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "modifiedDate"), new DataMappingImportField("modifiedDate", esRecordPurchasesOrder.modifiedDate)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "createdDate"), new DataMappingImportField("createdDate", esRecordPurchasesOrder.createdDate)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "eCommerceUserID"), new DataMappingImportField("eCommerceUserID", esRecordPurchasesOrder.eCommerceUserID)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "eCommerceUserName"), new DataMappingImportField("eCommerceUserName", esRecordPurchasesOrder.eCommerceUserName)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "eCommerceSystemID"), new DataMappingImportField("eCommerceSystemID", esRecordPurchasesOrder.eCommerceSystemID)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "keyPurchaserID"), new DataMappingImportField("keyPurchaserID", esRecordPurchasesOrder.keyPurchaserID)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "purchaserCode"), new DataMappingImportField("purchaserCode", esRecordPurchasesOrder.purchaserCode)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "purchaserName"), new DataMappingImportField("purchaserName", esRecordPurchasesOrder.purchaserName)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "purchaserIndividual"), new DataMappingImportField("purchaserIndividual", esRecordPurchasesOrder.purchaserIndividual)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "supplierEntity"), new DataMappingImportField("supplierEntity", esRecordPurchasesOrder.supplierEntity)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "supplierPersonName"), new DataMappingImportField("supplierPersonName", esRecordPurchasesOrder.supplierPersonName)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "supplierOrgName"), new DataMappingImportField("supplierOrgName", esRecordPurchasesOrder.supplierOrgName)));
                    // Array-valued fields keep only their first element, and an empty array gives
                    // an empty string. For example, authority numbers [A, B] write only A. A null
                    // array throws on .Length, and the inner catch then reports the failure and
                    // rolls back.
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "supplierAuthorityNumbers"), new DataMappingImportField("supplierAuthorityNumbers", esRecordPurchasesOrder.supplierAuthorityNumbers.Length > 0 ? esRecordPurchasesOrder.supplierAuthorityNumbers[0] : "")));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "supplierAuthorityNumberLabels"), new DataMappingImportField("supplierAuthorityNumberLabels", esRecordPurchasesOrder.supplierAuthorityNumberLabels.Length > 0 ? esRecordPurchasesOrder.supplierAuthorityNumberLabels[0] : "")));
                    // Unlike the numbers and labels arrays, whose first element is passed as is,
                    // the first element of the types array is converted with ToString before
                    // mapping.
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "supplierAuthorityNumberTypes"), new DataMappingImportField("supplierAuthorityNumberTypes", esRecordPurchasesOrder.supplierAuthorityNumberTypes.Length > 0 ? esRecordPurchasesOrder.supplierAuthorityNumberTypes[0].ToString() : "")));
                    // The currency code is copied as given. Prices in this record and its lines
                    // are not converted or checked against it here.
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "currencyISOCode"), new DataMappingImportField("currencyISOCode", esRecordPurchasesOrder.currencyISOCode)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "paymentStatus"), new DataMappingImportField("paymentStatus", esRecordPurchasesOrder.paymentStatus)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "paymentMethod"), new DataMappingImportField("paymentMethod", esRecordPurchasesOrder.paymentMethod)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "paymentProprietaryCode"), new DataMappingImportField("paymentProprietaryCode", esRecordPurchasesOrder.paymentProprietaryCode)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "paymentReceipt"), new DataMappingImportField("paymentReceipt", esRecordPurchasesOrder.paymentReceipt)));
                    // paymentAmount and paymentMethod on the header row come from the header
                    // record. The payments block further down writes each payment separately from
                    // the payments collection.
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "paymentAmount"), new DataMappingImportField("paymentAmount", esRecordPurchasesOrder.paymentAmount)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "salesOrderNumber"), new DataMappingImportField("salesOrderNumber", esRecordPurchasesOrder.salesOrderNumber)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "purchaserSystemID"), new DataMappingImportField("purchaserSystemID", esRecordPurchasesOrder.purchaserSystemID)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "purchaserSystemName"), new DataMappingImportField("purchaserSystemName", esRecordPurchasesOrder.purchaserSystemName)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "purchaserSystemCode"), new DataMappingImportField("purchaserSystemCode", esRecordPurchasesOrder.purchaserSystemCode)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "sellerSystemID"), new DataMappingImportField("sellerSystemID", esRecordPurchasesOrder.sellerSystemID)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "sellerSystemName"), new DataMappingImportField("sellerSystemName", esRecordPurchasesOrder.sellerSystemName)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "sellerSystemCode"), new DataMappingImportField("sellerSystemCode", esRecordPurchasesOrder.sellerSystemCode)));
                    // Only the first invoice number reaches the header row. Further numbers in the
                    // array are not written by this method.
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "invoiceNumbers"), new DataMappingImportField("invoiceNumbers", esRecordPurchasesOrder.invoiceNumbers.Length > 0 ? esRecordPurchasesOrder.invoiceNumbers[0] : "")));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryDescription"), new DataMappingImportField("deliveryDescription", esRecordPurchasesOrder.deliveryDescription)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryContact"), new DataMappingImportField("deliveryContact", esRecordPurchasesOrder.deliveryContact)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryOrgName"), new DataMappingImportField("deliveryOrgName", esRecordPurchasesOrder.deliveryOrgName)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryEmail"), new DataMappingImportField("deliveryEmail", esRecordPurchasesOrder.deliveryEmail)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryPhone"), new DataMappingImportField("deliveryPhone", esRecordPurchasesOrder.deliveryPhone)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryFax"), new DataMappingImportField("deliveryFax", esRecordPurchasesOrder.deliveryFax)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryAddress1"), new DataMappingImportField("deliveryAddress1", esRecordPurchasesOrder.deliveryAddress1)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryAddress2"), new DataMappingImportField("deliveryAddress2", esRecordPurchasesOrder.deliveryAddress2)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryAddress3"), new DataMappingImportField("deliveryAddress3", esRecordPurchasesOrder.deliveryAddress3)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryPostcode"), new DataMappingImportField("deliveryPostcode", esRecordPurchasesOrder.deliveryPostcode)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryRegionName"), new DataMappingImportField("deliveryRegionName", esRecordPurchasesOrder.deliveryRegionName)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryCountryName"), new DataMappingImportField("deliveryCountryName", esRecordPurchasesOrder.deliveryCountryName)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryCountryCodeISO2"), new DataMappingImportField("deliveryCountryCodeISO2", esRecordPurchasesOrder.deliveryCountryCodeISO2)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryCountryCodeISO3"), new DataMappingImportField("deliveryCountryCodeISO3", esRecordPurchasesOrder.deliveryCountryCodeISO3)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryPurchaseOrderCode"), new DataMappingImportField("deliveryPurchaseOrderCode", esRecordPurchasesOrder.deliveryPurchaseOrderCode)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingDescription"), new DataMappingImportField("billingDescription", esRecordPurchasesOrder.billingDescription)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingContact"), new DataMappingImportField("billingContact", esRecordPurchasesOrder.billingContact)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingOrgName"), new DataMappingImportField("billingOrgName", esRecordPurchasesOrder.billingOrgName)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingEmail"), new DataMappingImportField("billingEmail", esRecordPurchasesOrder.billingEmail)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingPhone"), new DataMappingImportField("billingPhone", esRecordPurchasesOrder.billingPhone)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingFax"), new DataMappingImportField("billingFax", esRecordPurchasesOrder.billingFax)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingAddress1"), new DataMappingImportField("billingAddress1", esRecordPurchasesOrder.billingAddress1)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingAddress2"), new DataMappingImportField("billingAddress2", esRecordPurchasesOrder.billingAddress2)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingAddress3"), new DataMappingImportField("billingAddress3", esRecordPurchasesOrder.billingAddress3)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingPostcode"), new DataMappingImportField("billingPostcode", esRecordPurchasesOrder.billingPostcode)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingRegionName"), new DataMappingImportField("billingRegionName", esRecordPurchasesOrder.billingRegionName)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingCountryName"), new DataMappingImportField("billingCountryName", esRecordPurchasesOrder.billingCountryName)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingCountryCodeISO2"), new DataMappingImportField("billingCountryCodeISO2", esRecordPurchasesOrder.billingCountryCodeISO2)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingCountryCodeISO3"), new DataMappingImportField("billingCountryCodeISO3", esRecordPurchasesOrder.billingCountryCodeISO3)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "email"), new DataMappingImportField("email", esRecordPurchasesOrder.email)));
                    // Totals are copied from the record as given and are not recomputed from the
                    // lines or surcharges. If the incoming record is inconsistent, header totals
                    // and the sum of the inserted lines can differ.
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalLines"), new DataMappingImportField("totalLines", esRecordPurchasesOrder.totalLines)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalProducts"), new DataMappingImportField("totalProducts", esRecordPurchasesOrder.totalProducts)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalLabour"), new DataMappingImportField("totalLabour", esRecordPurchasesOrder.totalLabour)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalDownloads"), new DataMappingImportField("totalDownloads", esRecordPurchasesOrder.totalDownloads)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalPriceExTax"), new DataMappingImportField("totalPriceExTax", esRecordPurchasesOrder.totalPriceExTax)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalPriceIncTax"), new DataMappingImportField("totalPriceIncTax", esRecordPurchasesOrder.totalPriceIncTax)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalTax"), new DataMappingImportField("totalTax", esRecordPurchasesOrder.totalTax)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalWeight"), new DataMappingImportField("totalWeight", esRecordPurchasesOrder.totalWeight)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalVolume"), new DataMappingImportField("totalVolume", esRecordPurchasesOrder.totalVolume)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalSurchargeItems"), new DataMappingImportField("totalSurchargeItems", esRecordPurchasesOrder.totalSurchargeItems)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalSurchargeExTax"), new DataMappingImportField("totalSurchargeExTax", esRecordPurchasesOrder.totalSurchargeExTax)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalSurchargeIncTax"), new DataMappingImportField("totalSurchargeIncTax", esRecordPurchasesOrder.totalSurchargeIncTax)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalSurchargeTax"), new DataMappingImportField("totalSurchargeTax", esRecordPurchasesOrder.totalSurchargeTax)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalPriceUndiscountedExTax"), new DataMappingImportField("totalPriceUndiscountedExTax", esRecordPurchasesOrder.totalPriceUndiscountedExTax)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalPriceUndiscountedIncTax"), new DataMappingImportField("totalPriceUndiscountedIncTax", esRecordPurchasesOrder.totalPriceUndiscountedIncTax)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalPriceUndiscountedTax"), new DataMappingImportField("totalPriceUndiscountedTax", esRecordPurchasesOrder.totalPriceUndiscountedTax)));
                    // Free text such as instructions is passed unmodified. Any length limit of the
                    // target column surfaces as a database exception in the inner catch.
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "instructions"), new DataMappingImportField("instructions", esRecordPurchasesOrder.instructions)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "freightCarrierCode"), new DataMappingImportField("freightCarrierCode", esRecordPurchasesOrder.freightCarrierCode)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "freightCarrierName"), new DataMappingImportField("freightCarrierName", esRecordPurchasesOrder.freightCarrierName)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "freightSystemRefCode"), new DataMappingImportField("freightSystemRefCode", esRecordPurchasesOrder.freightSystemRefCode)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "freightCarrierConsignCode"), new DataMappingImportField("freightCarrierConsignCode", esRecordPurchasesOrder.freightCarrierConsignCode)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "freightCarrierTrackingCode"), new DataMappingImportField("freightCarrierTrackingCode", esRecordPurchasesOrder.freightCarrierTrackingCode)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "freightCarrierServiceCode"), new DataMappingImportField("freightCarrierServiceCode", esRecordPurchasesOrder.freightCarrierServiceCode)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "freightCarrierAccountCode"), new DataMappingImportField("freightCarrierAccountCode", esRecordPurchasesOrder.freightCarrierAccountCode)));
                    // Flag fields such as isDropship are passed as their record values, with no
                    // conversion in this method.
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "isDropship"), new DataMappingImportField("isDropship", esRecordPurchasesOrder.isDropship)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "keyLocationID"), new DataMappingImportField("keyLocationID", esRecordPurchasesOrder.keyLocationID)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "locationCode"), new DataMappingImportField("locationCode", esRecordPurchasesOrder.locationCode)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "locationName"), new DataMappingImportField("locationName", esRecordPurchasesOrder.locationName)));
                    // Location identifiers appear twice, as the record's own and as external
                    // values. Both sets are mapped, and the field map decides which ones land in
                    // columns.
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "isMultiLocation"), new DataMappingImportField("isMultiLocation", esRecordPurchasesOrder.isMultiLocation)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "externalKeyLocationID"), new DataMappingImportField("externalKeyLocationID", esRecordPurchasesOrder.externalKeyLocationID)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "externalLocationCode"), new DataMappingImportField("externalLocationCode", esRecordPurchasesOrder.externalLocationCode)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "externalLocationName"), new DataMappingImportField("externalLocationName", esRecordPurchasesOrder.externalLocationName)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "shippingMethod"), new DataMappingImportField("shippingMethod", esRecordPurchasesOrder.shippingMethod)));
                    // The account discount rate is copied from the record and is not applied to
                    // any price here.
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "accountDiscountRate"), new DataMappingImportField("accountDiscountRate", esRecordPurchasesOrder.accountDiscountRate)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "accountTerritory"), new DataMappingImportField("accountTerritory", esRecordPurchasesOrder.accountTerritory)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "isProductsDelivered"), new DataMappingImportField("isProductsDelivered", esRecordPurchasesOrder.isProductsDelivered)));
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalVolumeMeasureCode"), new DataMappingImportField("totalVolumeMeasureCode", esRecordPurchasesOrder.totalVolumeMeasureCode)));
                    // This is the last header field. Every field is added whether or not the
                    // header mapping places it in a column, and the position lookup decides use.
                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalWeightMeasureCode"), new DataMappingImportField("totalWeightMeasureCode", esRecordPurchasesOrder.totalWeightMeasureCode)));

                    // Hands the command, the header field map and the value list to the shared
                    // helper together with the prepared-statement flag. Depending on that flag,
                    // the helper can add parameters to cmd and can rewrite sqlCommandText through
                    // the ref argument.
                    setOrderedInsertPrepareStatementField(cmd, orderPurchaseImport.exportFieldMap, recordFieldMappings, dataSourceUsePreparedStatements, ref sqlCommandText);

                    // Passes the final insert text with code 108 before execution.
                    // esDocument.message is not changed by this call, so the document keeps its
                    // starting message.
                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, sqlCommandText, DATA_SOURCE_INTERNAL_NAME);
                    
                    // Assigns the text the helper produced, not the raw builtDataQuery, because
                    // the helper may have rewritten it.
                    cmd.CommandText = sqlCommandText;
                    // Prepare is called after the text and any parameters are in place, so the
                    // driver sees the final statement.
                    cmd.Prepare();
                    // ExecuteNonQuery returns the affected row count. Exactly one row is the only
                    // count treated as success for the header.
                    int insertRecordResult = cmd.ExecuteNonQuery();

                    // A count of 0 or 2, for example, goes to the else branch. No key is read back
                    // in that case, no child block runs, and the transaction, if used, is rolled
                    // back at the end.
                    if (insertRecordResult == 1)
                    {
                        // Get the recordID inserted
                        if (!string.IsNullOrWhiteSpace(orderPurchaseImport.buildDataQuerySelectRecordIDQuery))
                        {
                            // The select-ID query is optional. When it is blank or whitespace,
                            // keyPurchaseOrderID keeps whatever value the incoming record already
                            // carried, and every child row is written with that value.
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, orderPurchaseImport.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                            // The same command is reused. Its parameters from the header insert
                            // are still attached, because this block does not clear them before
                            // the select-ID query.
                            cmd.CommandText = orderPurchaseImport.buildDataQuerySelectRecordIDQuery;
                            cmd.Prepare();
                            // Runs on the same connection and, in transactional mode, in the same
                            // transaction as the insert, so it can see the row just inserted
                            // before commit.
                            dr = cmd.ExecuteReader();
                            // If the query returns no rows, nothing is assigned and no error is
                            // raised. The children then link to the incoming keyPurchaseOrderID.
                            if (dr.Read())
                            {
                                // Only column 0 of the first row is used, converted to string. The
                                // lines, text lines, taxes, deliveries, attributes, surcharges and
                                // payments all read this value as keyPurchaseOrderID.
                                esRecordPurchasesOrder.keyPurchaseOrderID = dr[0].ToString();
                            }
                            // The reader must be closed before the shared connection runs the
                            // first child command. An open reader would make that command fail.
                            dr.Close();
                        }
                    }
                    else
                    {
                        // Header not written as exactly one row: every child block is skipped,
                        // success stays false, and the transaction, if used, is rolled back. The
                        // document keeps RESULT_ERROR_UNKNOWN.
                        dataImportOK = false;
                    }

                    // Every child block repeats this gate. The import must still be OK, the
                    // mapping and its data source must exist, the data source must be of ODBC
                    // type, and its ID must equal the header's. If any test fails, the block is
                    // skipped without clearing dataImportOK, so an unconfigured child kind still
                    // ends in success.
                    if ((dataImportOK == true) && (orderPurchaseImportLine != null) && (orderPurchaseImportLine.adaptorDataSource != null) && (orderPurchaseImportLine.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC)
                    && (orderPurchaseImportLine.adaptorDataSource.adaptorDataSourceID == dataSourceID))
                    {
                        // ESD Order Purchase Line
                        
                        cmd = new OdbcCommand();
                        // A fresh command is made for each block. Within the block the same
                        // command serves every row, which is why its parameters are cleared after
                        // each execution.
                        cmd.Connection = con;
                        if (dataSourceODBC.writeDataWithTransactions)
                        {
                            cmd.Transaction = dbTran;
                        }
                        // Counts every line, including TEXT lines this block skips, so lineNumber
                        // is the line's 1-based position in the whole list. With lines [PRODUCT,
                        // TEXT, PRODUCT], the two product rows get lineNumber 1 and 3.
                        int lineCount = 0;

                        // An empty lines collection writes no line rows and leaves dataImportOK
                        // true. A null collection throws into the inner catch.
                        foreach (ESDRecordOrderPurchaseLine orderLine in esRecordPurchasesOrder.lines)
                        {
                            // Line
                            lineCount++;

                            // The test is case-insensitive: 'text', 'Text' and 'TEXT' all go to
                            // the text-line block, and every other value is written here. A null
                            // lineType throws on ToUpper, and the inner catch rolls the import
                            // back.
                            if (orderLine.lineType.ToUpper() != "TEXT")
                            {
                                // ESD
                                sqlCommandText = orderPurchaseImportLine.builtDataQuery;

                                // A new list is made for each row, so no value from the previous
                                // line can be sent again with this one.
                                recordFieldMappings = new List<KeyValuePair<int, DataMappingImportField>>();
                                // Map Import Fields
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", lineCount)));
                                // Links the line to its header through the key read back after the
                                // header insert, or through the incoming value when no select-ID
                                // query is configured. The lineNumber entry just above it carries
                                // the position counter.
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "keyPurchaseOrderID"), new DataMappingImportField("keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "lineType"), new DataMappingImportField("lineType", orderLine.lineType)));
                                // Sales-order references are copied as given, and no lookup
                                // against a sales order table happens here.
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "salesOrderLineCode"), new DataMappingImportField("salesOrderLineCode", orderLine.salesOrderLineCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "salesOrderLineNumber"), new DataMappingImportField("salesOrderLineNumber", orderLine.salesOrderLineNumber)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "locationCode"), new DataMappingImportField("locationCode", orderLine.locationCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "locationName"), new DataMappingImportField("locationName", orderLine.locationName)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "keyLocationID"), new DataMappingImportField("keyLocationID", orderLine.keyLocationID)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "UNSPSC"), new DataMappingImportField("UNSPSC", orderLine.UNSPSC)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "language"), new DataMappingImportField("language", orderLine.language)));
                                // Quantity and the price fields are copied as given. Line totals
                                // are not checked against quantity times price.
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "quantity"), new DataMappingImportField("quantity", orderLine.quantity)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceExTax"), new DataMappingImportField("priceExTax", orderLine.priceExTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceIncTax"), new DataMappingImportField("priceIncTax", orderLine.priceIncTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", orderLine.priceTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceUndiscountedExTax"), new DataMappingImportField("priceUndiscountedExTax", orderLine.priceUndiscountedExTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceUndiscountedIncTax"), new DataMappingImportField("priceUndiscountedIncTax", orderLine.priceUndiscountedIncTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceUndiscountedTax"), new DataMappingImportField("priceUndiscountedTax", orderLine.priceUndiscountedTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceTotalExTax"), new DataMappingImportField("priceTotalExTax", orderLine.priceTotalExTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceTotalIncTax"), new DataMappingImportField("priceTotalIncTax", orderLine.priceTotalIncTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceTotalTax"), new DataMappingImportField("priceTotalTax", orderLine.priceTotalTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceTotalUndiscountedExTax"), new DataMappingImportField("priceTotalUndiscountedExTax", orderLine.priceTotalUndiscountedExTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceTotalUndiscountedIncTax"), new DataMappingImportField("priceTotalUndiscountedIncTax", orderLine.priceTotalUndiscountedIncTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceTotalUndiscountedTax"), new DataMappingImportField("priceTotalUndiscountedTax", orderLine.priceTotalUndiscountedTax)));
                                // Pricing flags and the entity-set price pass through unchanged
                                // alongside the amounts.
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "isPriceFree"), new DataMappingImportField("isPriceFree", orderLine.isPriceFree)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "entitySetPrice"), new DataMappingImportField("entitySetPrice", orderLine.entitySetPrice)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "keySellUnitID"), new DataMappingImportField("keySellUnitID", orderLine.keySellUnitID)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "sellUnitBaseQuantity"), new DataMappingImportField("sellUnitBaseQuantity", orderLine.sellUnitBaseQuantity)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "unitName"), new DataMappingImportField("unitName", orderLine.unitName)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceReferenceCode"), new DataMappingImportField("priceReferenceCode", orderLine.priceReferenceCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceReferenceType"), new DataMappingImportField("priceReferenceType", orderLine.priceReferenceType)));
                                // Kit-related fields are written per line. Kit components are not
                                // expanded into separate rows here.
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "isKitted"), new DataMappingImportField("isKitted", orderLine.isKitted)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "kittedProductSetPrice"), new DataMappingImportField("kittedProductSetPrice", orderLine.kittedProductSetPrice)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "isReserved"), new DataMappingImportField("isReserved", orderLine.isReserved)));
                                // Product, download and labour fields are all mapped for every
                                // non-text line. Which of them fill columns depends only on the
                                // line mapping's field map.
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "keyProductID"), new DataMappingImportField("keyProductID", orderLine.keyProductID)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "productCode"), new DataMappingImportField("productCode", orderLine.productCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "productName"), new DataMappingImportField("productName", orderLine.productName)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "productDescription"), new DataMappingImportField("productDescription", orderLine.productDescription)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "salesOrderProductCode"), new DataMappingImportField("salesOrderProductCode", orderLine.salesOrderProductCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "width"), new DataMappingImportField("width", orderLine.width)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "height"), new DataMappingImportField("height", orderLine.height)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "depth"), new DataMappingImportField("depth", orderLine.depth)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "volume"), new DataMappingImportField("volume", orderLine.volume)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "weight"), new DataMappingImportField("weight", orderLine.weight)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "widthUnitMeasureCode"), new DataMappingImportField("widthUnitMeasureCode", orderLine.widthUnitMeasureCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "heightUnitMeasureCode"), new DataMappingImportField("heightUnitMeasureCode", orderLine.heightUnitMeasureCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "depthUnitMeasureCode"), new DataMappingImportField("depthUnitMeasureCode", orderLine.depthUnitMeasureCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "volumeUnitMeasureCode"), new DataMappingImportField("volumeUnitMeasureCode", orderLine.volumeUnitMeasureCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "weightUnitMeasureCode"), new DataMappingImportField("weightUnitMeasureCode", orderLine.weightUnitMeasureCode)));
                                // The download identifiers sit beside the product and labour
                                // identifiers, so a single line table can hold any of the three
                                // kinds.
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "keyDownloadID"), new DataMappingImportField("keyDownloadID", orderLine.keyDownloadID)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "downloadCode"), new DataMappingImportField("downloadCode", orderLine.downloadCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "downloadName"), new DataMappingImportField("downloadName", orderLine.downloadName)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "downloadDescription"), new DataMappingImportField("downloadDescription", orderLine.downloadDescription)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "salesOrderDownloadCode"), new DataMappingImportField("salesOrderDownloadCode", orderLine.salesOrderDownloadCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "keyLabourID"), new DataMappingImportField("keyLabourID", orderLine.keyLabourID)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "labourCode"), new DataMappingImportField("labourCode", orderLine.labourCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "labourName"), new DataMappingImportField("labourName", orderLine.labourName)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "labourDescription"), new DataMappingImportField("labourDescription", orderLine.labourDescription)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "salesOrderLabourCode"), new DataMappingImportField("salesOrderLabourCode", orderLine.salesOrderLabourCode)));
                                // The supplier's item code is copied as given. No lookup maps it
                                // to the product key or code mapped above.
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "supplierItemCode"), new DataMappingImportField("supplierItemCode", orderLine.supplierItemCode)));
                                // Sent as the incoming line's internalID. After a successful
                                // insert and select-ID read, the same property is overwritten with
                                // the database key, which tax, delivery and attribute rows then
                                // use.
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "internalID"), new DataMappingImportField("internalID", orderLine.internalID)));
                                
                                // Uses the line mapping's own field map, so the line table can
                                // order its columns differently from the header table.
                                setOrderedInsertPrepareStatementField(cmd, orderPurchaseImportLine.exportFieldMap, recordFieldMappings, dataSourceUsePreparedStatements, ref sqlCommandText);

                                // Passes the final line insert text with code 108, the same as for
                                // the header.
                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, sqlCommandText, DATA_SOURCE_INTERNAL_NAME);

                                // Assigns the helper's output, because it may differ from
                                // builtDataQuery.
                                cmd.CommandText = sqlCommandText;
                                cmd.Prepare();
                                // In transactional mode this insert joins the header's transaction
                                // through cmd.Transaction.
                                insertRecordResult = cmd.ExecuteNonQuery();
                                // Clears the parameters the helper added to this reused command.
                                // Without this step, the next line's parameters would be added to
                                // this line's, and the select-ID query below would carry them too.
                                cmd.Parameters.Clear();

                                // The same one-row rule as the header. A different count clears
                                // dataImportOK, but the remaining lines in this loop are still
                                // inserted before the later blocks are skipped.
                                if (insertRecordResult == 1)
                                {
                                    // Get the recordID inserted
                                    if (!string.IsNullOrWhiteSpace(orderPurchaseImportLine.buildDataQuerySelectRecordIDQuery))
                                    {
                                        // The select-ID query is logged with code 108, just as the
                                        // inserts are.
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, orderPurchaseImportLine.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                        cmd.CommandText = orderPurchaseImportLine.buildDataQuerySelectRecordIDQuery;
                                        cmd.Prepare();
                                        // Reads back the new line key on the same command and
                                        // transaction, so the read sees the row not yet committed.
                                        dr = cmd.ExecuteReader();
                                        // Leaves the command's parameter list empty for the next
                                        // line's helper call.
                                        cmd.Parameters.Clear();
                                        if (dr.Read())
                                        {
                                            // Stores the database key on the in-memory line. Later
                                            // blocks read orderLine.internalID as
                                            // keyPurchaseOrderLineID, so this block has to run
                                            // before the tax, delivery and attribute blocks.
                                            orderLine.internalID = dr[0].ToString();
                                        }
                                        // Closed before the next iteration reuses the same command
                                        // and connection.
                                        dr.Close();
                                    }
                                }
                                else
                                {
                                    // A line affecting other than one row stops every later child
                                    // block, including text lines, and leaves success false.
                                    dataImportOK = false;
                                }
                            }
                        }
                    }

                    // Text lines use their own mapping and insert text but share the connection
                    // and transaction. This block runs only if every earlier insert affected
                    // exactly one row.
                    if ((dataImportOK == true) && (orderPurchaseImportLineText != null) && (orderPurchaseImportLineText.adaptorDataSource != null) && (orderPurchaseImportLineText.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC)
    && (orderPurchaseImportLineText.adaptorDataSource.adaptorDataSourceID == dataSourceID))
                    {
                        // ESD Order Purchase Line Text

                        cmd = new OdbcCommand();
                        // A new command for this block, so no parameter or command text from the
                        // non-text pass is carried over.
                        cmd.Connection = con;
                        if (dataSourceODBC.writeDataWithTransactions)
                        {
                            cmd.Transaction = dbTran;
                        }
                        // Restarts at zero and walks the same list, so each text line gets the
                        // position it had in the full list. In the [PRODUCT, TEXT, PRODUCT]
                        // example, the text row gets lineNumber 2.
                        int lineCount = 0;

                        foreach (ESDRecordOrderPurchaseLine orderLine in esRecordPurchasesOrder.lines)
                        {
                            // Line
                            lineCount++;

                            // This is the exact complement of the first pass's test. When both
                            // mappings are configured, each line is written by exactly one of the
                            // two blocks.
                            if (orderLine.lineType.ToUpper() == "TEXT")
                            {
                                // Reset per row for the same reason as in the first pass: the
                                // helper may rewrite the text through the ref argument.
                                sqlCommandText = orderPurchaseImportLineText.builtDataQuery;

                                recordFieldMappings = new List<KeyValuePair<int, DataMappingImportField>>();
                                // Map Import Fields
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", lineCount)));
                                // The text line is tied to the header by the same header key as
                                // the other lines.
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "keyPurchaseOrderID"), new DataMappingImportField("keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "lineType"), new DataMappingImportField("lineType", orderLine.lineType)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "salesOrderLineCode"), new DataMappingImportField("salesOrderLineCode", orderLine.salesOrderLineCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "salesOrderLineNumber"), new DataMappingImportField("salesOrderLineNumber", orderLine.salesOrderLineNumber)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "locationCode"), new DataMappingImportField("locationCode", orderLine.locationCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "locationName"), new DataMappingImportField("locationName", orderLine.locationName)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "keyLocationID"), new DataMappingImportField("keyLocationID", orderLine.keyLocationID)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "UNSPSC"), new DataMappingImportField("UNSPSC", orderLine.UNSPSC)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "language"), new DataMappingImportField("language", orderLine.language)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "quantity"), new DataMappingImportField("quantity", orderLine.quantity)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceExTax"), new DataMappingImportField("priceExTax", orderLine.priceExTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceIncTax"), new DataMappingImportField("priceIncTax", orderLine.priceIncTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", orderLine.priceTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceUndiscountedExTax"), new DataMappingImportField("priceUndiscountedExTax", orderLine.priceUndiscountedExTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceUndiscountedIncTax"), new DataMappingImportField("priceUndiscountedIncTax", orderLine.priceUndiscountedIncTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceUndiscountedTax"), new DataMappingImportField("priceUndiscountedTax", orderLine.priceUndiscountedTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceTotalExTax"), new DataMappingImportField("priceTotalExTax", orderLine.priceTotalExTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceTotalIncTax"), new DataMappingImportField("priceTotalIncTax", orderLine.priceTotalIncTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceTotalTax"), new DataMappingImportField("priceTotalTax", orderLine.priceTotalTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceTotalUndiscountedExTax"), new DataMappingImportField("priceTotalUndiscountedExTax", orderLine.priceTotalUndiscountedExTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceTotalUndiscountedIncTax"), new DataMappingImportField("priceTotalUndiscountedIncTax", orderLine.priceTotalUndiscountedIncTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceTotalUndiscountedTax"), new DataMappingImportField("priceTotalUndiscountedTax", orderLine.priceTotalUndiscountedTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "isPriceFree"), new DataMappingImportField("isPriceFree", orderLine.isPriceFree)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "entitySetPrice"), new DataMappingImportField("entitySetPrice", orderLine.entitySetPrice)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "keySellUnitID"), new DataMappingImportField("keySellUnitID", orderLine.keySellUnitID)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "sellUnitBaseQuantity"), new DataMappingImportField("sellUnitBaseQuantity", orderLine.sellUnitBaseQuantity)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "unitName"), new DataMappingImportField("unitName", orderLine.unitName)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceReferenceCode"), new DataMappingImportField("priceReferenceCode", orderLine.priceReferenceCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceReferenceType"), new DataMappingImportField("priceReferenceType", orderLine.priceReferenceType)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "isKitted"), new DataMappingImportField("isKitted", orderLine.isKitted)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "kittedProductSetPrice"), new DataMappingImportField("kittedProductSetPrice", orderLine.kittedProductSetPrice)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "isReserved"), new DataMappingImportField("isReserved", orderLine.isReserved)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "keyProductID"), new DataMappingImportField("keyProductID", orderLine.keyProductID)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "productCode"), new DataMappingImportField("productCode", orderLine.productCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "productName"), new DataMappingImportField("productName", orderLine.productName)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "productDescription"), new DataMappingImportField("productDescription", orderLine.productDescription)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "salesOrderProductCode"), new DataMappingImportField("salesOrderProductCode", orderLine.salesOrderProductCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "width"), new DataMappingImportField("width", orderLine.width)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "height"), new DataMappingImportField("height", orderLine.height)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "depth"), new DataMappingImportField("depth", orderLine.depth)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "volume"), new DataMappingImportField("volume", orderLine.volume)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "weight"), new DataMappingImportField("weight", orderLine.weight)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "widthUnitMeasureCode"), new DataMappingImportField("widthUnitMeasureCode", orderLine.widthUnitMeasureCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "heightUnitMeasureCode"), new DataMappingImportField("heightUnitMeasureCode", orderLine.heightUnitMeasureCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "depthUnitMeasureCode"), new DataMappingImportField("depthUnitMeasureCode", orderLine.depthUnitMeasureCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "volumeUnitMeasureCode"), new DataMappingImportField("volumeUnitMeasureCode", orderLine.volumeUnitMeasureCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "weightUnitMeasureCode"), new DataMappingImportField("weightUnitMeasureCode", orderLine.weightUnitMeasureCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "keyDownloadID"), new DataMappingImportField("keyDownloadID", orderLine.keyDownloadID)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "downloadCode"), new DataMappingImportField("downloadCode", orderLine.downloadCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "downloadName"), new DataMappingImportField("downloadName", orderLine.downloadName)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "downloadDescription"), new DataMappingImportField("downloadDescription", orderLine.downloadDescription)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "salesOrderDownloadCode"), new DataMappingImportField("salesOrderDownloadCode", orderLine.salesOrderDownloadCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "keyLabourID"), new DataMappingImportField("keyLabourID", orderLine.keyLabourID)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "labourCode"), new DataMappingImportField("labourCode", orderLine.labourCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "labourName"), new DataMappingImportField("labourName", orderLine.labourName)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "labourDescription"), new DataMappingImportField("labourDescription", orderLine.labourDescription)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "salesOrderLabourCode"), new DataMappingImportField("salesOrderLabourCode", orderLine.salesOrderLabourCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "supplierItemCode"), new DataMappingImportField("supplierItemCode", orderLine.supplierItemCode)));
                                // Product, download, labour and pricing fields are mapped for text
                                // lines as well, so a text-line table can store the same columns
                                // as the line table.
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "internalID"), new DataMappingImportField("internalID", orderLine.internalID)));

                                // This is the only field added for text lines. The non-text line
                                // mapping never receives textDescription.
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "textDescription"), new DataMappingImportField("textDescription", orderLine.textDescription)));

                                // Uses the text-line mapping's own field map for positions.
                                setOrderedInsertPrepareStatementField(cmd, orderPurchaseImportLineText.exportFieldMap, recordFieldMappings, dataSourceUsePreparedStatements, ref sqlCommandText);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, sqlCommandText, DATA_SOURCE_INTERNAL_NAME);

                                cmd.CommandText = sqlCommandText;
                                cmd.Prepare();
                                // The text line follows the same execute, clear and one-row check
                                // as the first pass.
                                insertRecordResult = cmd.ExecuteNonQuery();
                                cmd.Parameters.Clear();

                                if (insertRecordResult == 1)
                                {
                                    // Get the recordID inserted
                                    if (!string.IsNullOrWhiteSpace(orderPurchaseImportLineText.buildDataQuerySelectRecordIDQuery))
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, orderPurchaseImportLineText.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                        cmd.CommandText = orderPurchaseImportLineText.buildDataQuerySelectRecordIDQuery;
                                        cmd.Prepare();
                                        // Reads back the text line's key on the shared command
                                        // inside the transaction, if one is used.
                                        dr = cmd.ExecuteReader();
                                        cmd.Parameters.Clear();
                                        if (dr.Read())
                                        {
                                            // Text lines get their database key the same way. Tax,
                                            // delivery and attribute rows attached to a text line
                                            // therefore reference that key too.
                                            orderLine.internalID = dr[0].ToString();
                                        }
                                        dr.Close();
                                    }
                                }
                                else
                                {
                                    // A failed text line skips taxes, deliveries, attributes,
                                    // surcharges and payments, and leaves success false.
                                    dataImportOK = false;
                                }
                            }
                        }
                    }

                    // Taxes are nested under lines, so this block depends on the line blocks
                    // having stored the database line keys. If no line or text-line mapping is
                    // configured, keyPurchaseOrderLineID uses each line's incoming internalID.
                    if ((dataImportOK == true) && (orderPurchaseImportLineTax != null) && (orderPurchaseImportLineTax.adaptorDataSource != null) && (orderPurchaseImportLineTax.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC)
                    && (orderPurchaseImportLineTax.adaptorDataSource.adaptorDataSourceID == dataSourceID))
                    {
                        // ESD Order Purchase Line Tax

                        cmd = new OdbcCommand();
                        cmd.Connection = con;
                        if (dataSourceODBC.writeDataWithTransactions)
                        {
                            cmd.Transaction = dbTran;
                        }
                        // Counts lines, not taxes, so every tax on the same line carries the same
                        // lineNumber.
                        int lineCount = 0;

                        foreach (ESDRecordOrderPurchaseLine orderLine in esRecordPurchasesOrder.lines)
                        {
                            // Line
                            lineCount++;
                            // Goes through every line's taxes regardless of lineType, so taxes on
                            // TEXT lines are written too. An empty taxes collection adds no rows
                            // but still advances lineCount. A null collection throws into the
                            // inner catch.
                            foreach (ESDRecordOrderLineTax orderLineTax in orderLine.taxes)
                            {
                                // Starts each tax row from the configured insert text, because the
                                // previous call may have changed it.
                                sqlCommandText = orderPurchaseImportLineTax.builtDataQuery;

                                recordFieldMappings = new List<KeyValuePair<int, DataMappingImportField>>();
                                // Map Import Fields
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineTax.exportFieldMap, "keyPurchaseOrderID"), new DataMappingImportField("keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID)));
                                // The line's stored key links the tax row to its line row. This
                                // key was set by the line or text-line block above when that block
                                // read a key back.
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineTax.exportFieldMap, "keyPurchaseOrderLineID"), new DataMappingImportField("keyPurchaseOrderLineID", orderLine.internalID)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineTax.exportFieldMap, "keyTaxcodeID"), new DataMappingImportField("keyTaxcodeID", orderLineTax.keyTaxcodeID)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineTax.exportFieldMap, "taxcode"), new DataMappingImportField("taxcode", orderLineTax.taxcode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineTax.exportFieldMap, "taxcodeLabel"), new DataMappingImportField("taxcodeLabel", orderLineTax.taxcodeLabel)));
                                // The tax rate is copied as given. priceTax and priceTotalTax are
                                // not recomputed from it.
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineTax.exportFieldMap, "taxRate"), new DataMappingImportField("taxRate", orderLineTax.taxRate)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineTax.exportFieldMap, "language"), new DataMappingImportField("language", orderLineTax.language)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineTax.exportFieldMap, "quantity"), new DataMappingImportField("quantity", orderLineTax.quantity)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineTax.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", orderLineTax.priceTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineTax.exportFieldMap, "priceTotalTax"), new DataMappingImportField("priceTotalTax", orderLineTax.priceTotalTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineTax.exportFieldMap, "internalID"), new DataMappingImportField("internalID", orderLineTax.internalID)));
                                // The parent line's position, so both taxes of the third line in
                                // the list carry lineNumber 3.
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineTax.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", lineCount)));


                                // Uses the line-tax mapping's field map for positions.
                                setOrderedInsertPrepareStatementField(cmd, orderPurchaseImportLineTax.exportFieldMap, recordFieldMappings, dataSourceUsePreparedStatements, ref sqlCommandText);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, sqlCommandText, DATA_SOURCE_INTERNAL_NAME);

                                cmd.CommandText = sqlCommandText;
                                cmd.Prepare();
                                insertRecordResult = cmd.ExecuteNonQuery();
                                // Cleared before the select-ID query, so the insert's parameters
                                // are neither sent with it nor carried into the next tax row.
                                cmd.Parameters.Clear();

                                if (insertRecordResult == 1)
                                {
                                    // Get the recordID inserted
                                    if (!string.IsNullOrWhiteSpace(orderPurchaseImportLineTax.buildDataQuerySelectRecordIDQuery))
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, orderPurchaseImportLineTax.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                        cmd.CommandText = orderPurchaseImportLineTax.buildDataQuerySelectRecordIDQuery;
                                        cmd.Prepare();
                                        // Reads the new tax key through the shared command inside
                                        // the transaction, if one is used.
                                        dr = cmd.ExecuteReader();
                                        if (dr.Read())
                                        {
                                            // The key is stored on the tax record the caller
                                            // passed in, so the caller can see it after the call.
                                            orderLineTax.internalID = dr[0].ToString();
                                        }
                                        dr.Close();
                                    }
                                }
                                else
                                {
                                    // A failed tax row skips deliveries, attributes, surcharges
                                    // and payments.
                                    dataImportOK = false;
                                }
                            }
                        }
                    }

                    // Product deliveries follow the same pattern as taxes: one row per delivery
                    // per line, linked to the header key and to the line's stored key.
                    if ((dataImportOK == true) && (orderPurchaseImportProductDelivery != null) && (orderPurchaseImportProductDelivery.adaptorDataSource != null) && (orderPurchaseImportProductDelivery.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC)
                    && (orderPurchaseImportProductDelivery.adaptorDataSource.adaptorDataSourceID == dataSourceID))
                    {
                        // ESD Order Purchase Product Delivery

                        cmd = new OdbcCommand();
                        cmd.Connection = con;
                        if (dataSourceODBC.writeDataWithTransactions)
                        {
                            cmd.Transaction = dbTran;
                        }
                        int lineCount = 0;

                        foreach (ESDRecordOrderPurchaseLine orderLine in esRecordPurchasesOrder.lines)
                        {
                            // Line
                            lineCount++;
                            // A line with no deliveries adds no rows but still advances lineCount,
                            // so numbering stays tied to line position.
                            foreach (ESDRecordOrderProductDelivery orderLineProductDelivery in orderLine.productDeliveries)
                            {
                                sqlCommandText = orderPurchaseImportProductDelivery.builtDataQuery;

                                recordFieldMappings = new List<KeyValuePair<int, DataMappingImportField>>();
                                // Map Import Fields
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportProductDelivery.exportFieldMap, "keyPurchaseOrderID"), new DataMappingImportField("keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID)));
                                // The delivery links to its line through the line's stored key,
                                // the same key the tax rows use.
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportProductDelivery.exportFieldMap, "keyPurchaseOrderLineID"), new DataMappingImportField("keyPurchaseOrderLineID", orderLine.internalID)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportProductDelivery.exportFieldMap, "quantity"), new DataMappingImportField("quantity", orderLineProductDelivery.quantity)));
                                // The delivery date is passed as the record holds it, with no
                                // conversion in this method.
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportProductDelivery.exportFieldMap, "deliveryDate"), new DataMappingImportField("deliveryDate", orderLineProductDelivery.deliveryDate)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportProductDelivery.exportFieldMap, "invoiceCode"), new DataMappingImportField("invoiceCode", orderLineProductDelivery.invoiceCode)));
                                // Invoice and delivery codes are copied per delivery. The header
                                // row holds only the first invoice number.
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportProductDelivery.exportFieldMap, "invoiceLineCode"), new DataMappingImportField("invoiceLineCode", orderLineProductDelivery.invoiceLineCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportProductDelivery.exportFieldMap, "deliveryCode"), new DataMappingImportField("deliveryCode", orderLineProductDelivery.deliveryCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportProductDelivery.exportFieldMap, "deliveryLineCode"), new DataMappingImportField("deliveryLineCode", orderLineProductDelivery.deliveryLineCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportProductDelivery.exportFieldMap, "internalID"), new DataMappingImportField("internalID", orderLineProductDelivery.internalID)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportProductDelivery.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", lineCount)));

                                setOrderedInsertPrepareStatementField(cmd, orderPurchaseImportProductDelivery.exportFieldMap, recordFieldMappings, dataSourceUsePreparedStatements, ref sqlCommandText);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, sqlCommandText, DATA_SOURCE_INTERNAL_NAME);

                                cmd.CommandText = sqlCommandText;
                                cmd.Prepare();
                                // The same one-row rule applies: any other count clears
                                // dataImportOK after this loop finishes.
                                insertRecordResult = cmd.ExecuteNonQuery();
                                cmd.Parameters.Clear();

                                if (insertRecordResult == 1)
                                {
                                    // Get the recordID inserted
                                    if (!string.IsNullOrWhiteSpace(orderPurchaseImportProductDelivery.buildDataQuerySelectRecordIDQuery))
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, orderPurchaseImportProductDelivery.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                        cmd.CommandText = orderPurchaseImportProductDelivery.buildDataQuerySelectRecordIDQuery;
                                        cmd.Prepare();
                                        dr = cmd.ExecuteReader();
                                        if (dr.Read())
                                        {
                                            // Stores the delivery's database key on the caller's
                                            // record.
                                            orderLineProductDelivery.internalID = dr[0].ToString();
                                        }
                                        dr.Close();
                                    }
                                }
                                else
                                {
                                    dataImportOK = false;
                                }
                            }
                        }
                    }

                    // Attribute profiles must be written before attribute values, because the
                    // values block reads each profile's internalID as
                    // keyPurchaseOrderLineAttributeProfileID. For that reason this block runs
                    // before the attributes block, even though the profile mapping comes later in
                    // the parameter list.
                    if ((dataImportOK == true) && (orderPurchaseImportLineAttributeProfile != null) && (orderPurchaseImportLineAttributeProfile.adaptorDataSource != null) && (orderPurchaseImportLineAttributeProfile.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC)
                    && (orderPurchaseImportLineAttributeProfile.adaptorDataSource.adaptorDataSourceID == dataSourceID))
                    {
                        // ESD Order Line Attribute Profile

                        cmd = new OdbcCommand();
                        cmd.Connection = con;
                        if (dataSourceODBC.writeDataWithTransactions)
                        {
                            cmd.Transaction = dbTran;
                        }
                        int lineCount = 0;
                        int attributeLineCount;

                        foreach (ESDRecordOrderPurchaseLine orderLine in esRecordPurchasesOrder.lines)
                        {
                            // Line
                            lineCount++;
                            // Reset for each line, so profile numbering restarts at 1 per line. A
                            // first line with profiles A and B gives 1 and 2, and a second line
                            // with profile C gives 1.
                            attributeLineCount = 0;

                            // Profiles are read from orderLine.attributes, which holds profiles
                            // rather than single values. A null collection throws into the inner
                            // catch.
                            foreach (ESDRecordOrderLineAttributeProfile orderLineAttributeProfile in orderLine.attributes)
                            {
                                // Attribute Line
                                attributeLineCount++;

                                sqlCommandText = orderPurchaseImportLineAttributeProfile.builtDataQuery;
                                recordFieldMappings = new List<KeyValuePair<int, DataMappingImportField>>();
                                // Map Import Fields
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttributeProfile.exportFieldMap, "keyPurchaseOrderID"), new DataMappingImportField("keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID)));
                                // The profile links to its line through the line's stored key.
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttributeProfile.exportFieldMap, "keyPurchaseOrderLineID"), new DataMappingImportField("keyPurchaseOrderLineID", orderLine.internalID)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttributeProfile.exportFieldMap, "keyAttributeProfileID"), new DataMappingImportField("keyAttributeProfileID", orderLineAttributeProfile.keyAttributeProfileID)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttributeProfile.exportFieldMap, "profileCode"), new DataMappingImportField("profileCode", orderLineAttributeProfile.profileCode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttributeProfile.exportFieldMap, "profileName"), new DataMappingImportField("profileName", orderLineAttributeProfile.profileName)));
                                // The per-line profile number from attributeLineCount, not a count
                                // across the whole order.
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttributeProfile.exportFieldMap, "attributeProfileLineNumber"), new DataMappingImportField("attributeProfileLineNumber", attributeLineCount)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttributeProfile.exportFieldMap, "internalID"), new DataMappingImportField("internalID", orderLineAttributeProfile.internalID)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttributeProfile.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", lineCount)));

                                // Uses the attribute-profile mapping's field map for positions.
                                setOrderedInsertPrepareStatementField(cmd, orderPurchaseImportLineAttributeProfile.exportFieldMap, recordFieldMappings, dataSourceUsePreparedStatements, ref sqlCommandText);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, sqlCommandText, DATA_SOURCE_INTERNAL_NAME);

                                cmd.CommandText = sqlCommandText;
                                cmd.Prepare();
                                // The same one-row rule applies as for the other child rows.
                                insertRecordResult = cmd.ExecuteNonQuery();
                                cmd.Parameters.Clear();

                                if (insertRecordResult == 1)
                                {
                                    // Get the recordID inserted
                                    if (!string.IsNullOrWhiteSpace(orderPurchaseImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery))
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, orderPurchaseImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                        cmd.CommandText = orderPurchaseImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery;
                                        cmd.Prepare();
                                        dr = cmd.ExecuteReader();
                                        if (dr.Read())
                                        {
                                            // Stores the profile's database key. The attributes
                                            // block reads it back as the parent key of each
                                            // attribute value.
                                            orderLineAttributeProfile.internalID = dr[0].ToString();
                                        }
                                        dr.Close();
                                    }
                                }
                                else
                                {
                                    // A failed profile row skips attribute values, surcharges,
                                    // surcharge taxes and payments.
                                    dataImportOK = false;
                                }
                            }
                        }

                    }

                    // Attribute values sit under profiles, which sit under lines. This block
                    // reuses the keys stored on lines and profiles by the blocks above.
                    if ((dataImportOK == true) && (orderPurchaseImportLineAttribute != null) && (orderPurchaseImportLineAttribute.adaptorDataSource != null) && (orderPurchaseImportLineAttribute.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC)
                    && (orderPurchaseImportLineAttribute.adaptorDataSource.adaptorDataSourceID == dataSourceID))
                    {
                        // ESD Order Line Attribute

                        cmd = new OdbcCommand();
                        cmd.Connection = con;
                        if (dataSourceODBC.writeDataWithTransactions)
                        {
                            cmd.Transaction = dbTran;
                        }
                        int lineCount = 0;
                        int attributeLineCount;

                        foreach (ESDRecordOrderPurchaseLine orderLine in esRecordPurchasesOrder.lines)
                        {
                            // Line
                            lineCount++;
                            // Recomputed with the same reset per line as in the profile block, so
                            // each value carries the number its profile received there.
                            attributeLineCount = 0;

                            foreach (ESDRecordOrderLineAttributeProfile orderLineAttributeProfile in orderLine.attributes)
                            {
                                // Attribute Line
                                attributeLineCount++;

                                foreach (ESDRecordOrderLineAttribute orderLineAttribute in orderLineAttributeProfile.values)
                                {
                                    sqlCommandText = orderPurchaseImportLineAttribute.builtDataQuery;
                                    recordFieldMappings = new List<KeyValuePair<int, DataMappingImportField>>();
                                    // Map Import Fields
                                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttribute.exportFieldMap, "keyPurchaseOrderID"), new DataMappingImportField("keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID)));
                                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttribute.exportFieldMap, "keyPurchaseOrderLineID"), new DataMappingImportField("keyPurchaseOrderLineID", orderLine.internalID)));
                                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttribute.exportFieldMap, "keyAttributeProfileID"), new DataMappingImportField("keyAttributeProfileID", orderLineAttributeProfile.keyAttributeProfileID)));
                                    // The parent profile key is the database key if the profile
                                    // block ran and read one back. Otherwise it is the profile's
                                    // incoming internalID.
                                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttribute.exportFieldMap, "keyPurchaseOrderLineAttributeProfileID"), new DataMappingImportField("keyPurchaseOrderLineAttributeProfileID", orderLineAttributeProfile.internalID)));
                                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttribute.exportFieldMap, "keyAttributeID"), new DataMappingImportField("keyAttributeID", orderLineAttribute.keyAttributeID)));
                                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttribute.exportFieldMap, "attributeCode"), new DataMappingImportField("attributeCode", orderLineAttribute.attributeCode)));
                                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttribute.exportFieldMap, "attributeName"), new DataMappingImportField("attributeName", orderLineAttribute.attributeName)));
                                    // The attribute value is copied as given, with no typing or
                                    // validation in this method.
                                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttribute.exportFieldMap, "attributeValue"), new DataMappingImportField("attributeValue", orderLineAttribute.attributeValue)));
                                    // The same per-line profile number the profile row received,
                                    // so a value can also be matched to its profile by line and
                                    // position.
                                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttribute.exportFieldMap, "attributeProfileLineNumber"), new DataMappingImportField("attributeProfileLineNumber", attributeLineCount)));
                                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttribute.exportFieldMap, "internalID"), new DataMappingImportField("internalID", orderLineAttribute.internalID)));
                                    recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttribute.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", lineCount)));

                                    // Uses the attribute mapping's field map for positions.
                                    setOrderedInsertPrepareStatementField(cmd, orderPurchaseImportLineAttribute.exportFieldMap, recordFieldMappings, dataSourceUsePreparedStatements, ref sqlCommandText);

                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, sqlCommandText, DATA_SOURCE_INTERNAL_NAME);

                                    cmd.CommandText = sqlCommandText;
                                    cmd.Prepare();
                                    insertRecordResult = cmd.ExecuteNonQuery();
                                    cmd.Parameters.Clear();

                                    if (insertRecordResult == 1)
                                    {
                                        // Get the recordID inserted
                                        if (!string.IsNullOrWhiteSpace(orderPurchaseImportLineAttribute.buildDataQuerySelectRecordIDQuery))
                                        {
                                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, orderPurchaseImportLineAttribute.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                            cmd.CommandText = orderPurchaseImportLineAttribute.buildDataQuerySelectRecordIDQuery;
                                            cmd.Prepare();
                                            dr = cmd.ExecuteReader();
                                            if (dr.Read())
                                            {
                                                // Stores the attribute value's database key on the
                                                // caller's record.
                                                orderLineAttribute.internalID = dr[0].ToString();
                                            }
                                            dr.Close();
                                        }
                                    }
                                    else
                                    {
                                        // A failed attribute row skips surcharges, surcharge taxes
                                        // and payments.
                                        dataImportOK = false;
                                    }
                                }
                            }
                        }
                    }

                    // Surcharges belong to the order, not to lines. Here lineCount counts
                    // surcharges and is written as surchargeLineNumber.
                    if ((dataImportOK == true) && (orderPurchaseImportSurcharge != null) && (orderPurchaseImportSurcharge.adaptorDataSource != null) && (orderPurchaseImportSurcharge.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC)
                    && (orderPurchaseImportSurcharge.adaptorDataSource.adaptorDataSourceID == dataSourceID))
                    {
                        // ESD Order Surcharge

                        cmd = new OdbcCommand();
                        cmd.Connection = con;
                        if (dataSourceODBC.writeDataWithTransactions)
                        {
                            cmd.Transaction = dbTran;
                        }
                        int lineCount = 0;

                        // Surcharges S1, S2 and S3 get surchargeLineNumber 1, 2 and 3 in list
                        // order. An empty collection writes nothing.
                        foreach (ESDRecordOrderSurcharge orderSurcharge in esRecordPurchasesOrder.surcharges)
                        {
                            // Line
                            lineCount++;
                            sqlCommandText = orderPurchaseImportSurcharge.builtDataQuery;

                            recordFieldMappings = new List<KeyValuePair<int, DataMappingImportField>>();
                            // Map Import Fields
                            recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "keyPurchaseOrderID"), new DataMappingImportField("keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID)));
                            recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "keySurchargeID"), new DataMappingImportField("keySurchargeID", orderSurcharge.keySurchargeID)));
                            recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "surchargeCode"), new DataMappingImportField("surchargeCode", orderSurcharge.surchargeCode)));
                            recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "surchargeLabel"), new DataMappingImportField("surchargeLabel", orderSurcharge.surchargeLabel)));
                            recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "surchargeDescription"), new DataMappingImportField("surchargeDescription", orderSurcharge.surchargeDescription)));
                            recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "language"), new DataMappingImportField("language", orderSurcharge.language)));
                            // Surcharge prices are copied as given and are not checked against the
                            // header's surcharge totals.
                            recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "priceExTax"), new DataMappingImportField("priceExTax", orderSurcharge.priceExTax)));
                            recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "priceIncTax"), new DataMappingImportField("priceIncTax", orderSurcharge.priceIncTax)));
                            recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", orderSurcharge.priceTax)));
                            recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "priceUndiscountedExTax"), new DataMappingImportField("priceUndiscountedExTax", orderSurcharge.priceUndiscountedExTax)));
                            recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "priceUndiscountedIncTax"), new DataMappingImportField("priceUndiscountedIncTax", orderSurcharge.priceUndiscountedIncTax)));
                            recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "priceUndiscountedTax"), new DataMappingImportField("priceUndiscountedTax", orderSurcharge.priceUndiscountedTax)));
                            // The surcharge's position in the surcharges list, the same number its
                            // tax rows receive in the surcharge-tax block.
                            recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "surchargeLineNumber"), new DataMappingImportField("surchargeLineNumber", lineCount)));
                            recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "internalID"), new DataMappingImportField("internalID", orderSurcharge.internalID)));

                            setOrderedInsertPrepareStatementField(cmd, orderPurchaseImportSurcharge.exportFieldMap, recordFieldMappings, dataSourceUsePreparedStatements, ref sqlCommandText);

                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, sqlCommandText, DATA_SOURCE_INTERNAL_NAME);

                            cmd.CommandText = sqlCommandText;
                            cmd.Prepare();
                            // Any count other than one clears dataImportOK, which skips surcharge
                            // taxes and payments.
                            insertRecordResult = cmd.ExecuteNonQuery();
                            cmd.Parameters.Clear();

                            if (insertRecordResult == 1)
                            {
                                // Get the recordID inserted
                                if (!string.IsNullOrWhiteSpace(orderPurchaseImportSurcharge.buildDataQuerySelectRecordIDQuery))
                                {
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, orderPurchaseImportSurcharge.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                    cmd.CommandText = orderPurchaseImportSurcharge.buildDataQuerySelectRecordIDQuery;
                                    cmd.Prepare();
                                    dr = cmd.ExecuteReader();
                                    // Leaves the command's parameter list empty for the next
                                    // surcharge's helper call.
                                    cmd.Parameters.Clear();
                                    if (dr.Read())
                                    {
                                        // The stored key becomes keyPurchaseOrderSurchargeID in
                                        // the surcharge-tax block, so surcharges must be written
                                        // first.
                                        orderSurcharge.internalID = dr[0].ToString();
                                    }
                                    dr.Close();
                                }
                            }
                            else
                            {
                                dataImportOK = false;
                            }
                        }
                    }

                    // Surcharge taxes link to the surcharge keys stored by the block above. If no
                    // surcharge mapping is configured, they use each surcharge's incoming
                    // internalID.
                    if ((dataImportOK == true) && (orderPurchaseImportSurchargeTax != null) && (orderPurchaseImportSurchargeTax.adaptorDataSource != null) && (orderPurchaseImportSurchargeTax.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC)
                    && (orderPurchaseImportSurchargeTax.adaptorDataSource.adaptorDataSourceID == dataSourceID))
                    {
                        // ESD Order Surcharge Tax

                        cmd = new OdbcCommand();
                        cmd.Connection = con;
                        if (dataSourceODBC.writeDataWithTransactions)
                        {
                            cmd.Transaction = dbTran;
                        }
                        int lineCount = 0;

                        foreach (ESDRecordOrderSurcharge orderSurcharge in esRecordPurchasesOrder.surcharges)
                        {
                            // Line
                            lineCount++;
                            // Surcharge taxes use the same ESDRecordOrderLineTax type as line
                            // taxes but go to their own mapping. If S1 carries taxes X and Y and
                            // S2 carries Z, three rows are written with surchargeLineNumber 1, 1
                            // and 2.
                            foreach (ESDRecordOrderLineTax orderSurchargeTax in orderSurcharge.taxes)
                            {
                                sqlCommandText = orderPurchaseImportSurchargeTax.builtDataQuery;

                                recordFieldMappings = new List<KeyValuePair<int, DataMappingImportField>>();
                                // Map Import Fields
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurchargeTax.exportFieldMap, "keyPurchaseOrderID"), new DataMappingImportField("keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID)));
                                // The parent surcharge's stored key links each tax row to its
                                // surcharge row.
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurchargeTax.exportFieldMap, "keyPurchaseOrderSurchargeID"), new DataMappingImportField("keyPurchaseOrderSurchargeID", orderSurcharge.internalID)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurchargeTax.exportFieldMap, "keyTaxcodeID"), new DataMappingImportField("keyTaxcodeID", orderSurchargeTax.keyTaxcodeID)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurchargeTax.exportFieldMap, "taxcode"), new DataMappingImportField("taxcode", orderSurchargeTax.taxcode)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurchargeTax.exportFieldMap, "taxcodeLabel"), new DataMappingImportField("taxcodeLabel", orderSurchargeTax.taxcodeLabel)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurchargeTax.exportFieldMap, "taxRate"), new DataMappingImportField("taxRate", orderSurchargeTax.taxRate)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurchargeTax.exportFieldMap, "language"), new DataMappingImportField("language", orderSurchargeTax.language)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurchargeTax.exportFieldMap, "quantity"), new DataMappingImportField("quantity", orderSurchargeTax.quantity)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurchargeTax.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", orderSurchargeTax.priceTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurchargeTax.exportFieldMap, "priceTotalTax"), new DataMappingImportField("priceTotalTax", orderSurchargeTax.priceTotalTax)));
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurchargeTax.exportFieldMap, "internalID"), new DataMappingImportField("internalID", orderSurchargeTax.internalID)));
                                // The parent surcharge's position, not a tax sequence.
                                recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurchargeTax.exportFieldMap, "surchargeLineNumber"), new DataMappingImportField("surchargeLineNumber", lineCount)));

                                // Uses the surcharge-tax mapping's field map for positions.
                                setOrderedInsertPrepareStatementField(cmd, orderPurchaseImportSurchargeTax.exportFieldMap, recordFieldMappings, dataSourceUsePreparedStatements, ref sqlCommandText);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, sqlCommandText, DATA_SOURCE_INTERNAL_NAME);

                                cmd.CommandText = sqlCommandText;
                                cmd.Prepare();
                                insertRecordResult = cmd.ExecuteNonQuery();
                                // Cleared before the select-ID query and the next tax row.
                                cmd.Parameters.Clear();

                                if (insertRecordResult == 1)
                                {
                                    // Get the recordID inserted
                                    if (!string.IsNullOrWhiteSpace(orderPurchaseImportSurchargeTax.buildDataQuerySelectRecordIDQuery))
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, orderPurchaseImportSurchargeTax.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                        cmd.CommandText = orderPurchaseImportSurchargeTax.buildDataQuerySelectRecordIDQuery;
                                        cmd.Prepare();
                                        dr = cmd.ExecuteReader();
                                        if (dr.Read())
                                        {
                                            // Stores the surcharge tax's database key on the
                                            // caller's record.
                                            orderSurchargeTax.internalID = dr[0].ToString();
                                        }
                                        dr.Close();
                                    }
                                }
                                else
                                {
                                    // A failed surcharge-tax row skips payments and leaves success
                                    // false.
                                    dataImportOK = false;
                                }
                            }
                        }
                    }

                    // Payments are written last and depend only on the header key.
                    if ((dataImportOK == true) && (orderPurchaseImportPayment != null) && (orderPurchaseImportPayment.adaptorDataSource != null) && (orderPurchaseImportPayment.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC)
                    && (orderPurchaseImportPayment.adaptorDataSource.adaptorDataSourceID == dataSourceID))
                    {
                        // ESD Order Payment

                        cmd = new OdbcCommand();
                        cmd.Connection = con;
                        if (dataSourceODBC.writeDataWithTransactions)
                        {
                            cmd.Transaction = dbTran;
                        }
                        int lineCount = 0;

                        // Writes one row per payment in list order. An empty payments collection
                        // writes nothing and does not affect success.
                        foreach (ESDRecordOrderPayment orderPayment in esRecordPurchasesOrder.payments)
                        {
                            // Line
                            lineCount++;
                            sqlCommandText = orderPurchaseImportPayment.builtDataQuery;

                            recordFieldMappings = new List<KeyValuePair<int, DataMappingImportField>>();
                            // Map Import Fields
                            recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportPayment.exportFieldMap, "keyPurchaseOrderID"), new DataMappingImportField("keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID)));
                            // Each payment's method and amount come from the payment record. This
                            // is separate from the header-level paymentMethod and paymentAmount
                            // already written to the header row.
                            recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportPayment.exportFieldMap, "paymentMethod"), new DataMappingImportField("paymentMethod", orderPayment.paymentMethod)));
                            recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportPayment.exportFieldMap, "paymentAmount"), new DataMappingImportField("paymentAmount", orderPayment.paymentAmount)));
                            recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportPayment.exportFieldMap, "paymentReceipt"), new DataMappingImportField("paymentReceipt", orderPayment.paymentReceipt)));
                            recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportPayment.exportFieldMap, "paymentProprietaryCode"), new DataMappingImportField("paymentProprietaryCode", orderPayment.paymentProprietaryCode)));
                            // Sent as the incoming payment's internalID, and replaced on the
                            // record by the key read back below.
                            recordFieldMappings.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportPayment.exportFieldMap, "internalID"), new DataMappingImportField("internalID", orderPayment.internalID)));

                            setOrderedInsertPrepareStatementField(cmd, orderPurchaseImportPayment.exportFieldMap, recordFieldMappings, dataSourceUsePreparedStatements, ref sqlCommandText);

                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, sqlCommandText, DATA_SOURCE_INTERNAL_NAME);

                            cmd.CommandText = sqlCommandText;
                            cmd.Prepare();
                            // The same one-row rule applies as for every other row kind.
                            insertRecordResult = cmd.ExecuteNonQuery();
                            cmd.Parameters.Clear();

                            if (insertRecordResult == 1)
                            {
                                // Get the recordID inserted
                                if (!string.IsNullOrWhiteSpace(orderPurchaseImportPayment.buildDataQuerySelectRecordIDQuery))
                                {
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, orderPurchaseImportPayment.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                    cmd.CommandText = orderPurchaseImportPayment.buildDataQuerySelectRecordIDQuery;
                                    cmd.Prepare();
                                    dr = cmd.ExecuteReader();
                                    cmd.Parameters.Clear();
                                    if (dr.Read())
                                    {
                                        // Stores the payment's database key on the caller's
                                        // record.
                                        orderPayment.internalID = dr[0].ToString();
                                    }
                                    dr.Close();
                                }
                            }
                            else
                            {
                                // A failed payment row leaves success false, so everything written
                                // so far is rolled back in transactional mode.
                                dataImportOK = false;
                            }
                        }
                    }

                    // Reached only if no block threw. If any row count was other than one,
                    // dataImportOK is false here and success stays false.
                    if (dataImportOK == true)
                    {
                        success = true;
                    }
                }
                catch (Exception ex)
                {
                    // Error
                    esDocument.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 3, ex.Message + " Query: " + sqlCommandText, DATA_SOURCE_INTERNAL_NAME);
                    // Any exception during the inserts, such as a database error or a null
                    // collection in the record, is reported as an incorrect connector
                    // configuration with code 3 and the last insert text. success stays false.
                    esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }
                // Commit or rollback runs after both normal completion and the inner catch, so the
                // decision rests on success alone. Without transactions nothing is undone, and
                // rows written before a failure stay in the database.
                if (dataSourceODBC.writeDataWithTransactions)
                {
                    if (success == true)
                    {
                        // Committing makes the header and all child rows visible together. A
                        // commit failure goes to the outer catch and is reported with code 102.
                        dbTran.Commit();
                    }
                    else
                    {
                        // Rolls back every row written by this call, whether the cause was an
                        // exception or a row count other than one.
                        dbTran.Rollback();
                    }
                }

                // Closed here when the commit or rollback completed without throwing.
                con.Close();
            }
            catch (Exception ex)
            {
                // Error
                esDocument.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 102, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                // Code 102 covers failures outside the inserts: a null or non-ODBC header mapping,
                // building or opening the connection, beginning, committing or rolling back the
                // transaction, and closing. It replaces any code 3 message the inner catch set
                // only if a later step throws too.
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                success = false;
            }

            // success is set only at the end of the inner try. A commit or close failure reported
            // by the outer catch clears it again.
            if (success == true)
            {
                // Only the status changes on success. The message is still the one built at the
                // start with code 105.
                esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // The document carries only status and message. The keys read back from the database
            // were written onto esRecordPurchasesOrder and its child records, which the caller
            // still holds.
            return esDocument;
        }
    }
}
