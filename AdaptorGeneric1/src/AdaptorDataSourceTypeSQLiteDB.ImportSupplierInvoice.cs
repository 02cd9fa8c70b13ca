/*
 * Writes one supplier invoice record into a SQLite database: first a parent row, then child rows
 * for lines, text lines, line taxes, line attribute profiles, line attribute values, surcharges,
 * surcharge taxes and payments, each described by its own data mapping. One connection is opened
 * from the parent mapping's data source, plus one transaction when that source asks for it, and
 * every stage reuses them. A child stage runs only when its mapping points at that same SQLite
 * data source and every earlier insert affected exactly one row. Each insert pairs record values
 * with column positions taken from the mapping and hands them to
 * setOrderedInsertPrepareStatementField. An optional select query then reads back the new row's ID
 * and stores it on the record, which is why the stages must run in the order shown. The returned
 * ESDocument reports success only when no exception occurred, every executed insert affected one
 * row and any commit went through.
 */
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using ConnectorLibrary;
using System.Data.Common;

namespace AdaptorGeneric1
{
    internal partial class AdaptorDataSourceTypeSQLiteDB
    {
        /// <summary>
        /// Takes the record to write plus nine mappings, one per table level. Only
        /// supplierInvoiceImport is used unconditionally: its data source supplies the file path,
        /// the transaction and prepared-statement flags, and the data source ID that every other
        /// mapping is compared against. Any other mapping may be null, and its stage is then
        /// skipped without failing the import. The record is changed in place: keySupplierInvoiceID
        /// and the internalID of lines, taxes, attribute profiles, attribute values, surcharges,
        /// surcharge taxes and payments are overwritten wherever a select-ID query is configured
        /// for that level and returns a row. The caller therefore sees the stored IDs after the
        /// call.
        /// </summary>
        public static ESDocument importSupplierInvoice(AdaptorGeneric1 adaptor, ESDRecordSupplierInvoice esRecordSupplierInvoice, AdaptorDataMapping supplierInvoiceImport, AdaptorDataMapping supplierInvoiceImportLine, AdaptorDataMapping supplierInvoiceImportLineText, AdaptorDataMapping supplierInvoiceImportLineTax, AdaptorDataMapping supplierInvoiceImportLineAttribute, AdaptorDataMapping supplierInvoiceImportLineAttributeProfile, AdaptorDataMapping supplierInvoiceImportPayment, AdaptorDataMapping supplierInvoiceImportSurcharge, AdaptorDataMapping supplierInvoiceImportSurchargeTax)
        {
            //Define New ESD Object To Store Results.
            ESDocument result = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 105, "", DATA_SOURCE_INTERNAL_NAME));
            // Becomes true only at the very end of the stage try, after no exception and no failed
            // insert. It then drives two decisions: commit versus rollback when transactions are
            // on, and whether the final status becomes RESULT_SUCCESS. The result above starts as
            // RESULT_ERROR_UNKNOWN. If this flag stays false and neither catch fires, the caller
            // gets that unknown-error status together with the opening message built with code 105
            // and an empty detail string.
            bool importTransactionStatus = false;
            // Cleared by any insert, at any level, that does not report exactly one affected row.
            // Once it is false, every later stage's guard fails and no further tables are written.
            // The loop that saw the failure does not stop, because nothing breaks out of it, so
            // its remaining rows are still inserted. Example: if the second of three invoice lines
            // affects zero rows, the third line is still inserted. After that, text lines, taxes,
            // attribute profiles, attributes, surcharges, surcharge taxes and payments are all
            // skipped, and the result is not marked successful.
            bool continueToNextStage = true;

            //Write Data To The Appropriate SQLite Database.
            try
            {
                //Define Generic Variables.
                System.Data.SQLite.SQLiteCommand adaptorDataSourcePreparedStatement;
                System.Data.SQLite.SQLiteDataReader adaptorDataSourceDBDataReader;
                AdaptorDataSourceSQLiteDB adaptorDataSource;
                System.Data.SQLite.SQLiteConnection adaptorDataSourceDBConnection;
                // Starts as null because a transaction is begun only when the data source's
                // writeDataWithTransactions flag is set. The compiler also needs a definite value
                // here, since the variable is read later in the method. Every place that reads it,
                // the command assignments in each stage and the commit or rollback, checks that
                // same flag first. When transactions are off, the null is therefore never used.
                System.Data.SQLite.SQLiteTransaction adaptorDataSourceDBTransaction = null;

                //Define Statement Variables.
                String preparedStatement = "";

                //Get Import Mapping Table And Database.
                int currentAdaptorDataSourceID = supplierInvoiceImport.adaptorDataSource.adaptorDataSourceID;
                // The cast assumes the parent mapping's data source is the SQLite kind. Any other
                // type throws InvalidCastException, which goes to the outer catch and returns
                // message 102 with RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION before any
                // connection is opened. A null supplierInvoiceImport or data source fails one line
                // earlier and ends the same way. currentAdaptorDataSourceID, taken just above, is
                // the value every child stage must match to be allowed to use this connection.
                adaptorDataSource = (AdaptorDataSourceSQLiteDB)supplierInvoiceImport.adaptorDataSource;
                // Read once from the parent's data source and passed unchanged to every
                // setOrderedInsertPrepareStatementField call in every stage. All tables of one
                // invoice are therefore built under the same prepared-statement setting, whatever
                // the child mappings' own data source objects hold. Child mappings can only differ
                // here in object identity, since the stage guards require the same data source ID.
                bool adaptorDataSourceWriteWithPreparedStatements = adaptorDataSource.writeDataWithPreparedStatements;
                // getDatabaseConnectionString turns the data source's file path into a connection
                // string. This single connection carries the parent insert, every child stage and
                // every select-ID read-back. Child stages are allowed to run only when their data
                // source ID equals the parent's because their commands are attached to this
                // connection instead of opening their own; a child mapping for another file could
                // not be written through it.
                adaptorDataSourceDBConnection = new System.Data.SQLite.SQLiteConnection(getDatabaseConnectionString(adaptorDataSource.dataSourceFilePath));
                // Opening sits outside the inner try. If it fails, the exception goes straight to
                // the outer catch, which reports message 102 with only the exception text. Commit
                // and rollback are skipped because no transaction exists yet, and no rows have
                // been written at that point.
                adaptorDataSourceDBConnection.Open();
                // Only the parent data source's setting counts. Child mappings share this
                // connection, so they follow the same choice whatever their own data source object
                // says.
                if (adaptorDataSource.writeDataWithTransactions)
                {
                    // The transaction is begun once and shared by all stages, so the parent row
                    // and all child rows persist or vanish together according to the commit or
                    // rollback after the inner try. Without the flag, SQLite commits each
                    // statement by itself as it runs. Rows written before a failed insert or an
                    // exception then stay in the database, because there is nothing to roll back.
                    adaptorDataSourceDBTransaction = adaptorDataSourceDBConnection.BeginTransaction();
                }

                //Supplier Invoice (Parent Level).
                try
                {
                    //Construct Database Query Statement.
                    adaptorDataSourcePreparedStatement = new System.Data.SQLite.SQLiteCommand();
                    // Each stage creates its own command bound to the shared connection. Within a
                    // stage, one command object serves the insert and the select-ID query of every
                    // row in turn. Its CommandText is therefore reassigned before each execution,
                    // and the child stages clear its parameters after each execution so values
                    // meant for one statement do not pile up into the next.
                    adaptorDataSourcePreparedStatement.Connection = adaptorDataSourceDBConnection;
                    if (adaptorDataSource.writeDataWithTransactions)
                    {
                        // Every stage attaches the transaction to its new command in this same way
                        // before running anything. Commands of one invoice thus all belong to the
                        // unit of work that is committed or rolled back at the end.
                        adaptorDataSourcePreparedStatement.Transaction = adaptorDataSourceDBTransaction;
                    }
                    // builtDataQuery is the mapping's insert template for the parent table. It is
                    // copied into the local preparedStatement because the build call below takes
                    // that variable by ref and may rewrite it, and the template itself must stay
                    // intact. The local copy also lets the inner catch add the statement text to
                    // its error message.
                    preparedStatement = supplierInvoiceImport.builtDataQuery;

                    // Each entry pairs a position looked up by getFieldMappingPos in the parent
                    // mapping's exportFieldMap with a named value from the record. Every known
                    // header field is added unconditionally, whether or not the mapping uses it.
                    // The list then goes, together with the same exportFieldMap, to
                    // setOrderedInsertPrepareStatementField, which produces the statement text.
                    // The variable name is kept as it stands; it holds supplier invoice values.
                    List<KeyValuePair<int, DataMappingImportField>> customerInvoiceImportRows = new List<KeyValuePair<int, DataMappingImportField>>();
                    // The record's incoming internalID is offered as a column value. The read-back
                    // after the insert does not touch this field; it replaces keySupplierInvoiceID
                    // instead, so internalID on the record keeps whatever the caller supplied.
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esRecordSupplierInvoice.internalID)));
                    // Every entry repeats the field name twice, once for the position lookup and
                    // once as the DataMappingImportField name, and in all entries below the two
                    // strings are identical. Changing only one of them would pair a position found
                    // for one name with a value labelled by another. An added field needs both
                    // strings kept in step.
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "purchaseOrderCode"), new DataMappingImportField("purchaseOrderCode", esRecordSupplierInvoice.purchaseOrderCode)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "purchaseOrderNumber"), new DataMappingImportField("purchaseOrderNumber", esRecordSupplierInvoice.purchaseOrderNumber)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "keySupplierAccountID"), new DataMappingImportField("keySupplierAccountID", esRecordSupplierInvoice.keySupplierAccountID)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "supplierAccountCode"), new DataMappingImportField("supplierAccountCode", esRecordSupplierInvoice.supplierAccountCode)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "supplierAccountName"), new DataMappingImportField("supplierAccountName", esRecordSupplierInvoice.supplierAccountName)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "sentDate"), new DataMappingImportField("sentDate", esRecordSupplierInvoice.sentDate)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "processedDate"), new DataMappingImportField("processedDate", esRecordSupplierInvoice.processedDate)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "dispatchedDate"), new DataMappingImportField("dispatchedDate", esRecordSupplierInvoice.dispatchedDate)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "receivedDate"), new DataMappingImportField("receivedDate", esRecordSupplierInvoice.receivedDate)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "modifiedDate"), new DataMappingImportField("modifiedDate", esRecordSupplierInvoice.modifiedDate)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "createdDate"), new DataMappingImportField("createdDate", esRecordSupplierInvoice.createdDate)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "fullyPaidDate"), new DataMappingImportField("fullyPaidDate", esRecordSupplierInvoice.fullyPaidDate)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "eCommerceUserID"), new DataMappingImportField("eCommerceUserID", esRecordSupplierInvoice.eCommerceUserID)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "eCommerceUserName"), new DataMappingImportField("eCommerceUserName", esRecordSupplierInvoice.eCommerceUserName)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "eCommerceSystemID"), new DataMappingImportField("eCommerceSystemID", esRecordSupplierInvoice.eCommerceSystemID)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "keyPurchaserID"), new DataMappingImportField("keyPurchaserID", esRecordSupplierInvoice.keyPurchaserID)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "purchaserCode"), new DataMappingImportField("purchaserCode", esRecordSupplierInvoice.purchaserCode)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "purchaserName"), new DataMappingImportField("purchaserName", esRecordSupplierInvoice.purchaserName)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "purchaserIndividual"), new DataMappingImportField("purchaserIndividual", esRecordSupplierInvoice.purchaserIndividual)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "supplierEntity"), new DataMappingImportField("supplierEntity", esRecordSupplierInvoice.supplierEntity)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "supplierPersonName"), new DataMappingImportField("supplierPersonName", esRecordSupplierInvoice.supplierPersonName)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "supplierOrgName"), new DataMappingImportField("supplierOrgName", esRecordSupplierInvoice.supplierOrgName)));
                    // Only the first authority number is written, and further entries are dropped.
                    // An empty array gives an empty string. Example: numbers {"A1","B2"} write
                    // "A1". A null array throws on Length, and the inner catch turns that into
                    // message 3 and a rollback when transactions are on. The label and type
                    // entries on the next two lines use the same first-element rule, so the three
                    // columns describe the same entry when the arrays line up.
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "supplierAuthorityNumbers"), new DataMappingImportField("supplierAuthorityNumbers", esRecordSupplierInvoice.supplierAuthorityNumbers.Length > 0 ? esRecordSupplierInvoice.supplierAuthorityNumbers[0] : "")));
                    // Each array is checked on its own Length. If labels is empty but numbers is
                    // not, the number column gets its first value and the label column gets an
                    // empty string.
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "supplierAuthorityNumberLabels"), new DataMappingImportField("supplierAuthorityNumberLabels", esRecordSupplierInvoice.supplierAuthorityNumberLabels.Length > 0 ? esRecordSupplierInvoice.supplierAuthorityNumberLabels[0] : "")));
                    // The first type is turned into text with ToString, while the first number and
                    // label are passed as they are. The fallback is the same empty string as the
                    // two entries above, so all three columns receive text even when no types
                    // exist.
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "supplierAuthorityNumberTypes"), new DataMappingImportField("supplierAuthorityNumberTypes", esRecordSupplierInvoice.supplierAuthorityNumberTypes.Length > 0 ? esRecordSupplierInvoice.supplierAuthorityNumberTypes[0].ToString() : "")));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "currencyISOCode"), new DataMappingImportField("currencyISOCode", esRecordSupplierInvoice.currencyISOCode)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "paymentStatus"), new DataMappingImportField("paymentStatus", esRecordSupplierInvoice.paymentStatus)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "paymentMethod"), new DataMappingImportField("paymentMethod", esRecordSupplierInvoice.paymentMethod)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "paymentProprietaryCode"), new DataMappingImportField("paymentProprietaryCode", esRecordSupplierInvoice.paymentProprietaryCode)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "paymentReceipt"), new DataMappingImportField("paymentReceipt", esRecordSupplierInvoice.paymentReceipt)));
                    // paymentAmount and the payment fields around it are the header-level summary
                    // carried on the invoice record. The itemised entries in the payments
                    // collection are written separately by the payment stage near the end, and
                    // nothing in this method compares the two.
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "paymentAmount"), new DataMappingImportField("paymentAmount", esRecordSupplierInvoice.paymentAmount)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "salesOrderNumber"), new DataMappingImportField("salesOrderNumber", esRecordSupplierInvoice.salesOrderNumber)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "purchaserSystemID"), new DataMappingImportField("purchaserSystemID", esRecordSupplierInvoice.purchaserSystemID)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "purchaserSystemName"), new DataMappingImportField("purchaserSystemName", esRecordSupplierInvoice.purchaserSystemName)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "purchaserSystemCode"), new DataMappingImportField("purchaserSystemCode", esRecordSupplierInvoice.purchaserSystemCode)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "sellerSystemID"), new DataMappingImportField("sellerSystemID", esRecordSupplierInvoice.sellerSystemID)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "sellerSystemName"), new DataMappingImportField("sellerSystemName", esRecordSupplierInvoice.sellerSystemName)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "sellerSystemCode"), new DataMappingImportField("sellerSystemCode", esRecordSupplierInvoice.sellerSystemCode)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryDescription"), new DataMappingImportField("deliveryDescription", esRecordSupplierInvoice.deliveryDescription)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryContact"), new DataMappingImportField("deliveryContact", esRecordSupplierInvoice.deliveryContact)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryOrgName"), new DataMappingImportField("deliveryOrgName", esRecordSupplierInvoice.deliveryOrgName)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryEmail"), new DataMappingImportField("deliveryEmail", esRecordSupplierInvoice.deliveryEmail)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryPhone"), new DataMappingImportField("deliveryPhone", esRecordSupplierInvoice.deliveryPhone)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryFax"), new DataMappingImportField("deliveryFax", esRecordSupplierInvoice.deliveryFax)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryAddress1"), new DataMappingImportField("deliveryAddress1", esRecordSupplierInvoice.deliveryAddress1)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryAddress2"), new DataMappingImportField("deliveryAddress2", esRecordSupplierInvoice.deliveryAddress2)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryAddress3"), new DataMappingImportField("deliveryAddress3", esRecordSupplierInvoice.deliveryAddress3)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryPostcode"), new DataMappingImportField("deliveryPostcode", esRecordSupplierInvoice.deliveryPostcode)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryRegionName"), new DataMappingImportField("deliveryRegionName", esRecordSupplierInvoice.deliveryRegionName)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryCountryName"), new DataMappingImportField("deliveryCountryName", esRecordSupplierInvoice.deliveryCountryName)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryCountryCodeISO2"), new DataMappingImportField("deliveryCountryCodeISO2", esRecordSupplierInvoice.deliveryCountryCodeISO2)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryCountryCodeISO3"), new DataMappingImportField("deliveryCountryCodeISO3", esRecordSupplierInvoice.deliveryCountryCodeISO3)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryPurchaseOrderCode"), new DataMappingImportField("deliveryPurchaseOrderCode", esRecordSupplierInvoice.deliveryPurchaseOrderCode)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingDescription"), new DataMappingImportField("billingDescription", esRecordSupplierInvoice.billingDescription)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingContact"), new DataMappingImportField("billingContact", esRecordSupplierInvoice.billingContact)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingOrgName"), new DataMappingImportField("billingOrgName", esRecordSupplierInvoice.billingOrgName)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingEmail"), new DataMappingImportField("billingEmail", esRecordSupplierInvoice.billingEmail)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingPhone"), new DataMappingImportField("billingPhone", esRecordSupplierInvoice.billingPhone)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingFax"), new DataMappingImportField("billingFax", esRecordSupplierInvoice.billingFax)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingAddress1"), new DataMappingImportField("billingAddress1", esRecordSupplierInvoice.billingAddress1)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingAddress2"), new DataMappingImportField("billingAddress2", esRecordSupplierInvoice.billingAddress2)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingAddress3"), new DataMappingImportField("billingAddress3", esRecordSupplierInvoice.billingAddress3)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingPostcode"), new DataMappingImportField("billingPostcode", esRecordSupplierInvoice.billingPostcode)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingRegionName"), new DataMappingImportField("billingRegionName", esRecordSupplierInvoice.billingRegionName)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingCountryName"), new DataMappingImportField("billingCountryName", esRecordSupplierInvoice.billingCountryName)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingCountryCodeISO2"), new DataMappingImportField("billingCountryCodeISO2", esRecordSupplierInvoice.billingCountryCodeISO2)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingCountryCodeISO3"), new DataMappingImportField("billingCountryCodeISO3", esRecordSupplierInvoice.billingCountryCodeISO3)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "email"), new DataMappingImportField("email", esRecordSupplierInvoice.email)));
                    // The totals are copied as the record states them rather than summed from the
                    // lines, surcharges or payments written later. The stored figures are exactly
                    // what the incoming document declared, even if the child rows written below
                    // add up differently.
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalLines"), new DataMappingImportField("totalLines", esRecordSupplierInvoice.totalLines)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalProducts"), new DataMappingImportField("totalProducts", esRecordSupplierInvoice.totalProducts)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalLabour"), new DataMappingImportField("totalLabour", esRecordSupplierInvoice.totalLabour)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalDownloads"), new DataMappingImportField("totalDownloads", esRecordSupplierInvoice.totalDownloads)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalPriceExTax"), new DataMappingImportField("totalPriceExTax", esRecordSupplierInvoice.totalPriceExTax)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalPriceIncTax"), new DataMappingImportField("totalPriceIncTax", esRecordSupplierInvoice.totalPriceIncTax)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalTax"), new DataMappingImportField("totalTax", esRecordSupplierInvoice.totalTax)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalWeight"), new DataMappingImportField("totalWeight", esRecordSupplierInvoice.totalWeight)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalVolume"), new DataMappingImportField("totalVolume", esRecordSupplierInvoice.totalVolume)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalSurchargeItems"), new DataMappingImportField("totalSurchargeItems", esRecordSupplierInvoice.totalSurchargeItems)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalSurchargeExTax"), new DataMappingImportField("totalSurchargeExTax", esRecordSupplierInvoice.totalSurchargeExTax)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalSurchargeIncTax"), new DataMappingImportField("totalSurchargeIncTax", esRecordSupplierInvoice.totalSurchargeIncTax)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalSurchargeTax"), new DataMappingImportField("totalSurchargeTax", esRecordSupplierInvoice.totalSurchargeTax)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalPriceUndiscountedExTax"), new DataMappingImportField("totalPriceUndiscountedExTax", esRecordSupplierInvoice.totalPriceUndiscountedExTax)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalPriceUndiscountedIncTax"), new DataMappingImportField("totalPriceUndiscountedIncTax", esRecordSupplierInvoice.totalPriceUndiscountedIncTax)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalPriceUndiscountedTax"), new DataMappingImportField("totalPriceUndiscountedTax", esRecordSupplierInvoice.totalPriceUndiscountedTax)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "instructions"), new DataMappingImportField("instructions", esRecordSupplierInvoice.instructions)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "freightCarrierCode"), new DataMappingImportField("freightCarrierCode", esRecordSupplierInvoice.freightCarrierCode)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "freightCarrierName"), new DataMappingImportField("freightCarrierName", esRecordSupplierInvoice.freightCarrierName)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "freightSystemRefCode"), new DataMappingImportField("freightSystemRefCode", esRecordSupplierInvoice.freightSystemRefCode)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "freightCarrierConsignCode"), new DataMappingImportField("freightCarrierConsignCode", esRecordSupplierInvoice.freightCarrierConsignCode)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "freightCarrierTrackingCode"), new DataMappingImportField("freightCarrierTrackingCode", esRecordSupplierInvoice.freightCarrierTrackingCode)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "freightCarrierServiceCode"), new DataMappingImportField("freightCarrierServiceCode", esRecordSupplierInvoice.freightCarrierServiceCode)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "freightCarrierAccountCode"), new DataMappingImportField("freightCarrierAccountCode", esRecordSupplierInvoice.freightCarrierAccountCode)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "isDropship"), new DataMappingImportField("isDropship", esRecordSupplierInvoice.isDropship)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "keyLocationID"), new DataMappingImportField("keyLocationID", esRecordSupplierInvoice.keyLocationID)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "locationCode"), new DataMappingImportField("locationCode", esRecordSupplierInvoice.locationCode)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "locationName"), new DataMappingImportField("locationName", esRecordSupplierInvoice.locationName)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "isMultiLocation"), new DataMappingImportField("isMultiLocation", esRecordSupplierInvoice.isMultiLocation)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "externalKeyLocationID"), new DataMappingImportField("externalKeyLocationID", esRecordSupplierInvoice.externalKeyLocationID)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "externalLocationCode"), new DataMappingImportField("externalLocationCode", esRecordSupplierInvoice.externalLocationCode)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "externalLocationName"), new DataMappingImportField("externalLocationName", esRecordSupplierInvoice.externalLocationName)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "shippingMethod"), new DataMappingImportField("shippingMethod", esRecordSupplierInvoice.shippingMethod)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "accountDiscountRate"), new DataMappingImportField("accountDiscountRate", esRecordSupplierInvoice.accountDiscountRate)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "isProductsDelivered"), new DataMappingImportField("isProductsDelivered", esRecordSupplierInvoice.isProductsDelivered)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalVolumeMeasureCode"), new DataMappingImportField("totalVolumeMeasureCode", esRecordSupplierInvoice.totalVolumeMeasureCode)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalWeightMeasureCode"), new DataMappingImportField("totalWeightMeasureCode", esRecordSupplierInvoice.totalWeightMeasureCode)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "keyPaymentTypeID"), new DataMappingImportField("keyPaymentTypeID", esRecordSupplierInvoice.keyPaymentTypeID)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "salesOrderCode"), new DataMappingImportField("salesOrderCode", esRecordSupplierInvoice.salesOrderCode)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "keyPurchaseOrderID"), new DataMappingImportField("keyPurchaseOrderID", esRecordSupplierInvoice.keyPurchaseOrderID)));
                    // keySupplierInvoiceID goes into the parent row as it arrives. If a select-ID
                    // query is configured and returns a row, the value read back after the insert
                    // replaces it on the record. Only that replaced value reaches the child rows,
                    // all of which read the field from the record when they are built.
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "keySupplierInvoiceID"), new DataMappingImportField("keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "paymentDueDate"), new DataMappingImportField("paymentDueDate", esRecordSupplierInvoice.paymentDueDate)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "supplierCustomerInvoiceCode"), new DataMappingImportField("supplierCustomerInvoiceCode", esRecordSupplierInvoice.supplierCustomerInvoiceCode)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "supplierCustomerInvoiceNumber"), new DataMappingImportField("supplierCustomerInvoiceNumber", esRecordSupplierInvoice.supplierCustomerInvoiceNumber)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "supplierInvoiceCode"), new DataMappingImportField("supplierInvoiceCode", esRecordSupplierInvoice.supplierInvoiceCode)));
                    customerInvoiceImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "supplierInvoiceNumber"), new DataMappingImportField("supplierInvoiceNumber", esRecordSupplierInvoice.supplierInvoiceNumber)));

                    // preparedStatement is passed by ref, so the text executed below is whatever
                    // this call leaves in it. The command and the data source's prepared-statement
                    // flag are passed along with the parent field map and the value list. The call
                    // is made once per row, here and in every child stage, always with the
                    // template freshly copied into preparedStatement just before.
                    setOrderedInsertPrepareStatementField(adaptorDataSourcePreparedStatement, supplierInvoiceImport.exportFieldMap, customerInvoiceImportRows, adaptorDataSourceWriteWithPreparedStatements, ref preparedStatement);

                    // The finished statement text is handed to Adaptor.setDataImportMessage with
                    // code 108 right before it runs, so the text given there is the text about to
                    // execute. The same call is made before each select-ID query and before every
                    // child insert.
                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, preparedStatement, DATA_SOURCE_INTERNAL_NAME);

                    // CommandText is set only after the build call has finished with
                    // preparedStatement, so the executed SQL includes any change that call made.
                    adaptorDataSourcePreparedStatement.CommandText = preparedStatement;
                    adaptorDataSourcePreparedStatement.Prepare();
                    // ExecuteNonQuery returns the number of affected rows, which is kept in
                    // writeResult and reused by every later stage. A single-row insert template is
                    // expected to report 1.
                    int writeResult = adaptorDataSourcePreparedStatement.ExecuteNonQuery();
                    // Any count other than exactly 1 counts as failure. Zero means nothing was
                    // inserted; two or more means the template touched more rows than one invoice.
                    // Both stop every child stage and block the success status. A failure here
                    // throws nothing, so the transaction is rolled back by the flag check after
                    // the try, not by the catch.
                    if (writeResult == 1)
                    {
                        //Update Internal ID After Creation.
                        if (!String.IsNullOrWhiteSpace(supplierInvoiceImport.buildDataQuerySelectRecordIDQuery))
                        {
                            // A blank or missing select-ID query skips the read-back, and
                            // keySupplierInvoiceID keeps its incoming value. When one is
                            // configured, its text is passed with code 108 just like an insert.
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, supplierInvoiceImport.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                            // The same command object runs the read-back, still on the shared
                            // connection and inside the same transaction. The query therefore sees
                            // the row just inserted even though nothing has been committed yet.
                            adaptorDataSourcePreparedStatement.CommandText = supplierInvoiceImport.buildDataQuerySelectRecordIDQuery;
                            adaptorDataSourcePreparedStatement.Prepare();
                            // Only the first column of the first returned row is used. If the
                            // query returns no rows, keySupplierInvoiceID is left as the caller
                            // supplied it, and the child stages use that value.
                            adaptorDataSourceDBDataReader = adaptorDataSourcePreparedStatement.ExecuteReader();
                            if (adaptorDataSourceDBDataReader.Read())
                            {
                                // Overwriting the record field is how the new parent ID reaches
                                // every child row, because each later stage reads
                                // esRecordSupplierInvoice.keySupplierInvoiceID when it builds its
                                // rows. Example: the record arrives with keySupplierInvoiceID
                                // "INV-1" and the read-back returns 42. The parent row keeps
                                // "INV-1", while lines, text lines, taxes, attributes, surcharges
                                // and payments all receive "42". The value is stored as text
                                // through ToString.
                                esRecordSupplierInvoice.keySupplierInvoiceID = adaptorDataSourceDBDataReader[0].ToString();
                            }
                            // The reader is closed right after its single row is read, before the
                            // command or connection runs anything else for the next stage.
                            adaptorDataSourceDBDataReader.Close();
                        }
                    }
                    else
                    {
                        // Only this flag records the failure. No exception is raised, so the catch
                        // below is not reached, and the result keeps RESULT_ERROR_UNKNOWN and the
                        // opening message unless something later throws.
                        continueToNextStage = false;
                    }

                    //Supplier Invoice Line (Level 1).
                    if (continueToNextStage && supplierInvoiceImportLine != null && supplierInvoiceImportLine.adaptorDataSource != null && supplierInvoiceImportLine.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && supplierInvoiceImportLine.adaptorDataSource.adaptorDataSourceID == currentAdaptorDataSourceID)
                    {
                        //Construct Database Query Statement.
                        adaptorDataSourcePreparedStatement = new System.Data.SQLite.SQLiteCommand();
                        // The stage runs only when its mapping exists and its data source is
                        // SQLite3 with the same ID as the parent's, because its commands are
                        // attached to the parent's connection. A null mapping, or one pointing at
                        // another data source, makes the stage silently skip without clearing
                        // continueToNextStage. The invoice can then still be reported as a success
                        // with no line rows written.
                        adaptorDataSourcePreparedStatement.Connection = adaptorDataSourceDBConnection;
                        if (adaptorDataSource.writeDataWithTransactions)
                        {
                            adaptorDataSourcePreparedStatement.Transaction = adaptorDataSourceDBTransaction;
                        }

                        // lineCounter counts every entry in lines, text lines included, so
                        // lineNumber is the entry's 1-based position in the whole collection.
                        // Example: lines [A, TEXT, B] write lineNumber 1 and 3 here, and the text
                        // stage writes 2 for the middle entry. The two tables together then number
                        // the lines without gaps or overlaps.
                        int lineCounter = 0;
                        // A null lines collection throws here. Control then goes to the inner
                        // catch, message 3 is recorded, and with transactions on the parent row is
                        // rolled back as well. An empty collection simply writes no lines and
                        // leaves continueToNextStage unchanged.
                        foreach (ESDRecordSupplierInvoiceLine currentESDRecordLine in esRecordSupplierInvoice.lines)
                        {
                            // The counter is incremented before the line-type check, so a text
                            // line skipped by this stage still uses up its number.
                            lineCounter++;
                            //Skip Text Lines, These Are Imported Separately.
                            if (currentESDRecordLine.lineType.ToUpper() != "TEXT")
                            {
                                // ToUpper makes the check case-insensitive, so "text" and "Text"
                                // are both left to the text stage. A null lineType throws into the
                                // inner catch. The template is recopied from the mapping for each
                                // line because the previous line's by-ref build call may have
                                // rewritten preparedStatement; reusing it would start this line
                                // from an already filled-in statement.
                                preparedStatement = supplierInvoiceImportLine.builtDataQuery;

                                // A fresh list is built for each line, so no value from one line
                                // can leak into the next. Positions come from the line mapping's
                                // exportFieldMap, not the parent's, so the same field name can sit
                                // at a different position here.
                                List<KeyValuePair<int, DataMappingImportField>> customerInvoiceLineImportRows = new List<KeyValuePair<int, DataMappingImportField>>();
                                // lineNumber is the counter, not a value taken from the record, so
                                // the stored numbering always follows the order of the lines
                                // collection.
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", lineCounter)));
                                // The invoice key comes from the record field that the parent
                                // read-back may just have replaced. This is the link from each
                                // line row to its parent row.
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "keySupplierInvoiceID"), new DataMappingImportField("keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "lineType"), new DataMappingImportField("lineType", currentESDRecordLine.lineType)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "locationCode"), new DataMappingImportField("locationCode", currentESDRecordLine.locationCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "locationName"), new DataMappingImportField("locationName", currentESDRecordLine.locationName)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "keyLocationID"), new DataMappingImportField("keyLocationID", currentESDRecordLine.keyLocationID)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "UNSPSC"), new DataMappingImportField("UNSPSC", currentESDRecordLine.UNSPSC)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "language"), new DataMappingImportField("language", currentESDRecordLine.language)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "quantityInvoiced"), new DataMappingImportField("quantityInvoiced", currentESDRecordLine.quantityInvoiced)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "quantityBackordered"), new DataMappingImportField("quantityBackordered", currentESDRecordLine.quantityBackordered)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "quantityDelivered"), new DataMappingImportField("quantityDelivered", currentESDRecordLine.quantityDelivered)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "quantityOrdered"), new DataMappingImportField("quantityOrdered", currentESDRecordLine.quantityOrdered)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceExTax"), new DataMappingImportField("priceExTax", currentESDRecordLine.priceExTax)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceIncTax"), new DataMappingImportField("priceIncTax", currentESDRecordLine.priceIncTax)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", currentESDRecordLine.priceTax)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceUndiscountedExTax"), new DataMappingImportField("priceUndiscountedExTax", currentESDRecordLine.priceUndiscountedExTax)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceUndiscountedIncTax"), new DataMappingImportField("priceUndiscountedIncTax", currentESDRecordLine.priceUndiscountedIncTax)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceUndiscountedTax"), new DataMappingImportField("priceUndiscountedTax", currentESDRecordLine.priceUndiscountedTax)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceTotalExTax"), new DataMappingImportField("priceTotalExTax", currentESDRecordLine.priceTotalExTax)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceTotalIncTax"), new DataMappingImportField("priceTotalIncTax", currentESDRecordLine.priceTotalIncTax)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceTotalTax"), new DataMappingImportField("priceTotalTax", currentESDRecordLine.priceTotalTax)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceTotalUndiscountedExTax"), new DataMappingImportField("priceTotalUndiscountedExTax", currentESDRecordLine.priceTotalUndiscountedExTax)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceTotalUndiscountedIncTax"), new DataMappingImportField("priceTotalUndiscountedIncTax", currentESDRecordLine.priceTotalUndiscountedIncTax)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceTotalUndiscountedTax"), new DataMappingImportField("priceTotalUndiscountedTax", currentESDRecordLine.priceTotalUndiscountedTax)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "isPriceFree"), new DataMappingImportField("isPriceFree", currentESDRecordLine.isPriceFree)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "entitySetPrice"), new DataMappingImportField("entitySetPrice", currentESDRecordLine.entitySetPrice)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "keySellUnitID"), new DataMappingImportField("keySellUnitID", currentESDRecordLine.keySellUnitID)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "sellUnitBaseQuantity"), new DataMappingImportField("sellUnitBaseQuantity", currentESDRecordLine.sellUnitBaseQuantity)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "unitName"), new DataMappingImportField("unitName", currentESDRecordLine.unitName)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceReferenceCode"), new DataMappingImportField("priceReferenceCode", currentESDRecordLine.priceReferenceCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceReferenceType"), new DataMappingImportField("priceReferenceType", currentESDRecordLine.priceReferenceType)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "isKitted"), new DataMappingImportField("isKitted", currentESDRecordLine.isKitted)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "kittedProductSetPrice"), new DataMappingImportField("kittedProductSetPrice", currentESDRecordLine.kittedProductSetPrice)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "isReserved"), new DataMappingImportField("isReserved", currentESDRecordLine.isReserved)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "keyProductID"), new DataMappingImportField("keyProductID", currentESDRecordLine.keyProductID)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "productCode"), new DataMappingImportField("productCode", currentESDRecordLine.productCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "productName"), new DataMappingImportField("productName", currentESDRecordLine.productName)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "productDescription"), new DataMappingImportField("productDescription", currentESDRecordLine.productDescription)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "salesOrderProductCode"), new DataMappingImportField("salesOrderProductCode", currentESDRecordLine.salesOrderProductCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "width"), new DataMappingImportField("width", currentESDRecordLine.width)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "height"), new DataMappingImportField("height", currentESDRecordLine.height)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "depth"), new DataMappingImportField("depth", currentESDRecordLine.depth)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "volume"), new DataMappingImportField("volume", currentESDRecordLine.volume)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "weight"), new DataMappingImportField("weight", currentESDRecordLine.weight)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "widthUnitMeasureCode"), new DataMappingImportField("widthUnitMeasureCode", currentESDRecordLine.widthUnitMeasureCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "heightUnitMeasureCode"), new DataMappingImportField("heightUnitMeasureCode", currentESDRecordLine.heightUnitMeasureCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "depthUnitMeasureCode"), new DataMappingImportField("depthUnitMeasureCode", currentESDRecordLine.depthUnitMeasureCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "volumeUnitMeasureCode"), new DataMappingImportField("volumeUnitMeasureCode", currentESDRecordLine.volumeUnitMeasureCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "weightUnitMeasureCode"), new DataMappingImportField("weightUnitMeasureCode", currentESDRecordLine.weightUnitMeasureCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "keyDownloadID"), new DataMappingImportField("keyDownloadID", currentESDRecordLine.keyDownloadID)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "downloadCode"), new DataMappingImportField("downloadCode", currentESDRecordLine.downloadCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "downloadName"), new DataMappingImportField("downloadName", currentESDRecordLine.downloadName)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "downloadDescription"), new DataMappingImportField("downloadDescription", currentESDRecordLine.downloadDescription)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "salesOrderDownloadCode"), new DataMappingImportField("salesOrderDownloadCode", currentESDRecordLine.salesOrderDownloadCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "keyLabourID"), new DataMappingImportField("keyLabourID", currentESDRecordLine.keyLabourID)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "labourCode"), new DataMappingImportField("labourCode", currentESDRecordLine.labourCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "labourName"), new DataMappingImportField("labourName", currentESDRecordLine.labourName)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "labourDescription"), new DataMappingImportField("labourDescription", currentESDRecordLine.labourDescription)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "salesOrderLabourCode"), new DataMappingImportField("salesOrderLabourCode", currentESDRecordLine.salesOrderLabourCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "supplierItemCode"), new DataMappingImportField("supplierItemCode", currentESDRecordLine.supplierItemCode)));
                                // The line's internalID is written as it arrives. After the insert
                                // it may be replaced by the read-back below, and that new value is
                                // what the tax, attribute profile and attribute stages later write
                                // as keySupplierInvoiceLineID.
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "internalID"), new DataMappingImportField("internalID", currentESDRecordLine.internalID)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "customerInvoiceDownloadCode"), new DataMappingImportField("customerInvoiceDownloadCode", currentESDRecordLine.customerInvoiceDownloadCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "customerInvoiceLabourCode"), new DataMappingImportField("customerInvoiceLabourCode", currentESDRecordLine.customerInvoiceLabourCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "customerInvoiceLineCode"), new DataMappingImportField("customerInvoiceLineCode", currentESDRecordLine.customerInvoiceLineCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "customerInvoiceLineNumber"), new DataMappingImportField("customerInvoiceLineNumber", currentESDRecordLine.customerInvoiceLineNumber)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "customerInvoiceProductCode"), new DataMappingImportField("customerInvoiceProductCode", currentESDRecordLine.customerInvoiceProductCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "externalKeyLocationID"), new DataMappingImportField("externalKeyLocationID", currentESDRecordLine.externalKeyLocationID)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "externalLocationCode"), new DataMappingImportField("externalLocationCode", currentESDRecordLine.externalLocationCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "externalLocationName"), new DataMappingImportField("externalLocationName", currentESDRecordLine.externalLocationName)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "keyGLAccountID"), new DataMappingImportField("keyGLAccountID", currentESDRecordLine.keyGLAccountID)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "glAccountCode"), new DataMappingImportField("glAccountCode", currentESDRecordLine.glAccountCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "glAccountName"), new DataMappingImportField("glAccountName", currentESDRecordLine.glAccountName)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "isInventoried"), new DataMappingImportField("isInventoried", currentESDRecordLine.isInventoried)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "purchaseOrderDownloadCode"), new DataMappingImportField("purchaseOrderDownloadCode", currentESDRecordLine.purchaseOrderDownloadCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "purchaseOrderLabourCode"), new DataMappingImportField("purchaseOrderLabourCode", currentESDRecordLine.purchaseOrderLabourCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "purchaseOrderLineCode"), new DataMappingImportField("purchaseOrderLineCode", currentESDRecordLine.purchaseOrderLineCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "purchaseOrderLineNumber"), new DataMappingImportField("purchaseOrderLineNumber", currentESDRecordLine.purchaseOrderLineNumber)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "purchaseOrderProductCode"), new DataMappingImportField("purchaseOrderProductCode", currentESDRecordLine.purchaseOrderProductCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "salesOrderLineCode"), new DataMappingImportField("salesOrderLineCode", currentESDRecordLine.salesOrderLineCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "salesOrderLineNumber"), new DataMappingImportField("salesOrderLineNumber", currentESDRecordLine.salesOrderLineNumber)));

                                // This is the same build step as for the parent, now with the line
                                // mapping's field map and this line's value list. Because the
                                // command object is shared by every line in this stage, its
                                // parameter collection is cleared after each execution below.
                                setOrderedInsertPrepareStatementField(adaptorDataSourcePreparedStatement, supplierInvoiceImportLine.exportFieldMap, customerInvoiceLineImportRows, adaptorDataSourceWriteWithPreparedStatements, ref preparedStatement);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, preparedStatement, DATA_SOURCE_INTERNAL_NAME);

                                adaptorDataSourcePreparedStatement.CommandText = preparedStatement;
                                adaptorDataSourcePreparedStatement.Prepare();
                                // The affected-row count is checked exactly as for the parent:
                                // only 1 counts as success.
                                writeResult = adaptorDataSourcePreparedStatement.ExecuteNonQuery();
                                // Parameters are cleared right after the insert, because the same
                                // command then runs the select-ID query and afterwards the next
                                // line's insert. Without this, values attached for this line would
                                // still be on the command for those later statements.
                                adaptorDataSourcePreparedStatement.Parameters.Clear();
                                // A line that writes one row may have its internal ID read back.
                                // Any other count marks the whole import as failed, although later
                                // lines in this loop are still attempted.
                                if (writeResult == 1)
                                {
                                    //Update Internal ID After Creation.
                                    if (!String.IsNullOrWhiteSpace(supplierInvoiceImportLine.buildDataQuerySelectRecordIDQuery))
                                    {
                                        // The line mapping's own select-ID query is used, not the
                                        // parent's. Each level can therefore read its new IDs from
                                        // its own table, or skip the read-back when the query is
                                        // blank.
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, supplierInvoiceImportLine.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                        adaptorDataSourcePreparedStatement.CommandText = supplierInvoiceImportLine.buildDataQuerySelectRecordIDQuery;
                                        adaptorDataSourcePreparedStatement.Prepare();
                                        // The reader opens on the command that just inserted,
                                        // inside the same transaction, so a query for the latest
                                        // row can see this line before anything is committed.
                                        adaptorDataSourceDBDataReader = adaptorDataSourcePreparedStatement.ExecuteReader();
                                        adaptorDataSourcePreparedStatement.Parameters.Clear();
                                        if (adaptorDataSourceDBDataReader.Read())
                                        {
                                            // Storing the ID on the line object links the children
                                            // to it: the tax, attribute profile and attribute
                                            // stages read currentESDRecordLine.internalID for
                                            // keySupplierInvoiceLineID. If no row is returned, the
                                            // line keeps its incoming internalID and the children
                                            // use that.
                                            currentESDRecordLine.internalID = adaptorDataSourceDBDataReader[0].ToString();
                                        }
                                        // The reader is closed before the next line's insert runs
                                        // on the same command.
                                        adaptorDataSourceDBDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // The flag is cleared, but the foreach carries on with the
                                    // remaining lines, each of which is still inserted. The text
                                    // stage and every later stage are then skipped, and the result
                                    // is not marked successful. With transactions on, all rows
                                    // written so far are rolled back at the end; without them,
                                    // they remain.
                                    continueToNextStage = false;
                                }
                            }
                        }
                    }


                    //Supplier Invoice Line Text (Level 1).
                    if (continueToNextStage && supplierInvoiceImportLineText != null && supplierInvoiceImportLineText.adaptorDataSource != null && supplierInvoiceImportLineText.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && supplierInvoiceImportLineText.adaptorDataSource.adaptorDataSourceID == currentAdaptorDataSourceID)
                    {
                        //Construct Database Query Statement.
                        adaptorDataSourcePreparedStatement = new System.Data.SQLite.SQLiteCommand();
                        // Text lines use their own mapping, which can name a different table or
                        // column layout from the product lines. The same rule applies as in the
                        // line stage: the mapping must exist and point at the parent's SQLite data
                        // source, or the stage is silently skipped.
                        adaptorDataSourcePreparedStatement.Connection = adaptorDataSourceDBConnection;
                        if (adaptorDataSource.writeDataWithTransactions)
                        {
                            adaptorDataSourcePreparedStatement.Transaction = adaptorDataSourceDBTransaction;
                        }

                        // The counter restarts at 0 and again counts every entry. Each text line
                        // therefore gets exactly the position number the line stage skipped over
                        // for it, so the numbering across both tables stays unique and in document
                        // order.
                        int lineCounter = 0;
                        foreach (ESDRecordSupplierInvoiceLine currentESDRecordLine in esRecordSupplierInvoice.lines)
                        {
                            lineCounter++;
                            // Together with the line stage, this covers each entry exactly once
                            // when both stages run: non-text entries there, text entries here. The
                            // same case-insensitive comparison is used, and a null lineType would
                            // throw here as well.
                            if (currentESDRecordLine.lineType.ToUpper() == "TEXT")
                            {
                                // The template comes from the text mapping, recopied for each text
                                // line because the build call may rewrite preparedStatement
                                // through its ref parameter.
                                preparedStatement = supplierInvoiceImportLineText.builtDataQuery;

                                List<KeyValuePair<int, DataMappingImportField>> customerInvoiceLineImportRows = new List<KeyValuePair<int, DataMappingImportField>>();
                                // Text rows carry the same lineNumber and invoice key fields as
                                // product lines. Rows from both tables can therefore be merged
                                // back into one ordered list per invoice.
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", lineCounter)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "keySupplierInvoiceID"), new DataMappingImportField("keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "lineType"), new DataMappingImportField("lineType", currentESDRecordLine.lineType)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "locationCode"), new DataMappingImportField("locationCode", currentESDRecordLine.locationCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "locationName"), new DataMappingImportField("locationName", currentESDRecordLine.locationName)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "keyLocationID"), new DataMappingImportField("keyLocationID", currentESDRecordLine.keyLocationID)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "UNSPSC"), new DataMappingImportField("UNSPSC", currentESDRecordLine.UNSPSC)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "language"), new DataMappingImportField("language", currentESDRecordLine.language)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "quantityInvoiced"), new DataMappingImportField("quantityInvoiced", currentESDRecordLine.quantityInvoiced)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "quantityBackordered"), new DataMappingImportField("quantityBackordered", currentESDRecordLine.quantityBackordered)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "quantityDelivered"), new DataMappingImportField("quantityDelivered", currentESDRecordLine.quantityDelivered)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "quantityOrdered"), new DataMappingImportField("quantityOrdered", currentESDRecordLine.quantityOrdered)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceExTax"), new DataMappingImportField("priceExTax", currentESDRecordLine.priceExTax)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceIncTax"), new DataMappingImportField("priceIncTax", currentESDRecordLine.priceIncTax)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", currentESDRecordLine.priceTax)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceUndiscountedExTax"), new DataMappingImportField("priceUndiscountedExTax", currentESDRecordLine.priceUndiscountedExTax)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceUndiscountedIncTax"), new DataMappingImportField("priceUndiscountedIncTax", currentESDRecordLine.priceUndiscountedIncTax)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceUndiscountedTax"), new DataMappingImportField("priceUndiscountedTax", currentESDRecordLine.priceUndiscountedTax)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceTotalExTax"), new DataMappingImportField("priceTotalExTax", currentESDRecordLine.priceTotalExTax)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceTotalIncTax"), new DataMappingImportField("priceTotalIncTax", currentESDRecordLine.priceTotalIncTax)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceTotalTax"), new DataMappingImportField("priceTotalTax", currentESDRecordLine.priceTotalTax)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceTotalUndiscountedExTax"), new DataMappingImportField("priceTotalUndiscountedExTax", currentESDRecordLine.priceTotalUndiscountedExTax)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceTotalUndiscountedIncTax"), new DataMappingImportField("priceTotalUndiscountedIncTax", currentESDRecordLine.priceTotalUndiscountedIncTax)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceTotalUndiscountedTax"), new DataMappingImportField("priceTotalUndiscountedTax", currentESDRecordLine.priceTotalUndiscountedTax)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "isPriceFree"), new DataMappingImportField("isPriceFree", currentESDRecordLine.isPriceFree)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "entitySetPrice"), new DataMappingImportField("entitySetPrice", currentESDRecordLine.entitySetPrice)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "keySellUnitID"), new DataMappingImportField("keySellUnitID", currentESDRecordLine.keySellUnitID)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "sellUnitBaseQuantity"), new DataMappingImportField("sellUnitBaseQuantity", currentESDRecordLine.sellUnitBaseQuantity)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "unitName"), new DataMappingImportField("unitName", currentESDRecordLine.unitName)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceReferenceCode"), new DataMappingImportField("priceReferenceCode", currentESDRecordLine.priceReferenceCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceReferenceType"), new DataMappingImportField("priceReferenceType", currentESDRecordLine.priceReferenceType)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "isKitted"), new DataMappingImportField("isKitted", currentESDRecordLine.isKitted)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "kittedProductSetPrice"), new DataMappingImportField("kittedProductSetPrice", currentESDRecordLine.kittedProductSetPrice)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "isReserved"), new DataMappingImportField("isReserved", currentESDRecordLine.isReserved)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "keyProductID"), new DataMappingImportField("keyProductID", currentESDRecordLine.keyProductID)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "productCode"), new DataMappingImportField("productCode", currentESDRecordLine.productCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "productName"), new DataMappingImportField("productName", currentESDRecordLine.productName)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "productDescription"), new DataMappingImportField("productDescription", currentESDRecordLine.productDescription)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "salesOrderProductCode"), new DataMappingImportField("salesOrderProductCode", currentESDRecordLine.salesOrderProductCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "width"), new DataMappingImportField("width", currentESDRecordLine.width)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "height"), new DataMappingImportField("height", currentESDRecordLine.height)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "depth"), new DataMappingImportField("depth", currentESDRecordLine.depth)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "volume"), new DataMappingImportField("volume", currentESDRecordLine.volume)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "weight"), new DataMappingImportField("weight", currentESDRecordLine.weight)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "widthUnitMeasureCode"), new DataMappingImportField("widthUnitMeasureCode", currentESDRecordLine.widthUnitMeasureCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "heightUnitMeasureCode"), new DataMappingImportField("heightUnitMeasureCode", currentESDRecordLine.heightUnitMeasureCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "depthUnitMeasureCode"), new DataMappingImportField("depthUnitMeasureCode", currentESDRecordLine.depthUnitMeasureCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "volumeUnitMeasureCode"), new DataMappingImportField("volumeUnitMeasureCode", currentESDRecordLine.volumeUnitMeasureCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "weightUnitMeasureCode"), new DataMappingImportField("weightUnitMeasureCode", currentESDRecordLine.weightUnitMeasureCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "keyDownloadID"), new DataMappingImportField("keyDownloadID", currentESDRecordLine.keyDownloadID)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "downloadCode"), new DataMappingImportField("downloadCode", currentESDRecordLine.downloadCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "downloadName"), new DataMappingImportField("downloadName", currentESDRecordLine.downloadName)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "downloadDescription"), new DataMappingImportField("downloadDescription", currentESDRecordLine.downloadDescription)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "salesOrderDownloadCode"), new DataMappingImportField("salesOrderDownloadCode", currentESDRecordLine.salesOrderDownloadCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "keyLabourID"), new DataMappingImportField("keyLabourID", currentESDRecordLine.keyLabourID)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "labourCode"), new DataMappingImportField("labourCode", currentESDRecordLine.labourCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "labourName"), new DataMappingImportField("labourName", currentESDRecordLine.labourName)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "labourDescription"), new DataMappingImportField("labourDescription", currentESDRecordLine.labourDescription)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "salesOrderLabourCode"), new DataMappingImportField("salesOrderLabourCode", currentESDRecordLine.salesOrderLabourCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "supplierItemCode"), new DataMappingImportField("supplierItemCode", currentESDRecordLine.supplierItemCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "internalID"), new DataMappingImportField("internalID", currentESDRecordLine.internalID)));
                                // textDescription is the only field this stage offers that the
                                // line stage does not. The rest of the list matches the line stage
                                // field for field, so a text mapping can use any of the ordinary
                                // line columns as well.
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "textDescription"), new DataMappingImportField("textDescription", currentESDRecordLine.textDescription)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "customerInvoiceDownloadCode"), new DataMappingImportField("customerInvoiceDownloadCode", currentESDRecordLine.customerInvoiceDownloadCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "customerInvoiceLabourCode"), new DataMappingImportField("customerInvoiceLabourCode", currentESDRecordLine.customerInvoiceLabourCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "customerInvoiceLineCode"), new DataMappingImportField("customerInvoiceLineCode", currentESDRecordLine.customerInvoiceLineCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "customerInvoiceLineNumber"), new DataMappingImportField("customerInvoiceLineNumber", currentESDRecordLine.customerInvoiceLineNumber)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "customerInvoiceProductCode"), new DataMappingImportField("customerInvoiceProductCode", currentESDRecordLine.customerInvoiceProductCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "externalKeyLocationID"), new DataMappingImportField("externalKeyLocationID", currentESDRecordLine.externalKeyLocationID)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "externalLocationCode"), new DataMappingImportField("externalLocationCode", currentESDRecordLine.externalLocationCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "externalLocationName"), new DataMappingImportField("externalLocationName", currentESDRecordLine.externalLocationName)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "keyGLAccountID"), new DataMappingImportField("keyGLAccountID", currentESDRecordLine.keyGLAccountID)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "glAccountCode"), new DataMappingImportField("glAccountCode", currentESDRecordLine.glAccountCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "glAccountName"), new DataMappingImportField("glAccountName", currentESDRecordLine.glAccountName)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "isInventoried"), new DataMappingImportField("isInventoried", currentESDRecordLine.isInventoried)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "purchaseOrderDownloadCode"), new DataMappingImportField("purchaseOrderDownloadCode", currentESDRecordLine.purchaseOrderDownloadCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "purchaseOrderLabourCode"), new DataMappingImportField("purchaseOrderLabourCode", currentESDRecordLine.purchaseOrderLabourCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "purchaseOrderLineCode"), new DataMappingImportField("purchaseOrderLineCode", currentESDRecordLine.purchaseOrderLineCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "purchaseOrderLineNumber"), new DataMappingImportField("purchaseOrderLineNumber", currentESDRecordLine.purchaseOrderLineNumber)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "purchaseOrderProductCode"), new DataMappingImportField("purchaseOrderProductCode", currentESDRecordLine.purchaseOrderProductCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "salesOrderLineCode"), new DataMappingImportField("salesOrderLineCode", currentESDRecordLine.salesOrderLineCode)));
                                customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "salesOrderLineNumber"), new DataMappingImportField("salesOrderLineNumber", currentESDRecordLine.salesOrderLineNumber)));

                                // The build uses the text mapping's field map, so positions here
                                // can differ from the line stage even for identically named
                                // fields.
                                setOrderedInsertPrepareStatementField(adaptorDataSourcePreparedStatement, supplierInvoiceImportLineText.exportFieldMap, customerInvoiceLineImportRows, adaptorDataSourceWriteWithPreparedStatements, ref preparedStatement);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, preparedStatement, DATA_SOURCE_INTERNAL_NAME);

                                adaptorDataSourcePreparedStatement.CommandText = preparedStatement;
                                adaptorDataSourcePreparedStatement.Prepare();
                                writeResult = adaptorDataSourcePreparedStatement.ExecuteNonQuery();
                                // The text command's parameters are cleared after each insert, for
                                // the same reason as in the line stage: the command is reused for
                                // the read-back and for the next text line.
                                adaptorDataSourcePreparedStatement.Parameters.Clear();
                                // The one-row rule is the same as for product lines; any other
                                // count stops all later stages.
                                if (writeResult == 1)
                                {
                                    //Update Internal ID After Creation.
                                    if (!String.IsNullOrWhiteSpace(supplierInvoiceImportLineText.buildDataQuerySelectRecordIDQuery))
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, supplierInvoiceImportLineText.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                        adaptorDataSourcePreparedStatement.CommandText = supplierInvoiceImportLineText.buildDataQuerySelectRecordIDQuery;
                                        adaptorDataSourcePreparedStatement.Prepare();
                                        adaptorDataSourceDBDataReader = adaptorDataSourcePreparedStatement.ExecuteReader();
                                        adaptorDataSourcePreparedStatement.Parameters.Clear();
                                        if (adaptorDataSourceDBDataReader.Read())
                                        {
                                            // The tax, attribute profile and attribute stages walk
                                            // every line without filtering by type. The ID stored
                                            // on a text line here therefore becomes
                                            // keySupplierInvoiceLineID for any taxes or attributes
                                            // that text line carries.
                                            currentESDRecordLine.internalID = adaptorDataSourceDBDataReader[0].ToString();
                                        }
                                        adaptorDataSourceDBDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // A failure here keeps the remaining text lines going but
                                    // skips taxes, attributes, surcharges and payments.
                                    continueToNextStage = false;
                                }
                            }
                        }
                    }

                    //Supplier Invoice Line Tax (Level 2).
                    if (continueToNextStage && supplierInvoiceImportLineTax != null && supplierInvoiceImportLineTax.adaptorDataSource != null && supplierInvoiceImportLineTax.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && supplierInvoiceImportLineTax.adaptorDataSource.adaptorDataSourceID == currentAdaptorDataSourceID)
                    {
                        //Construct Database Query Statement.
                        adaptorDataSourcePreparedStatement = new System.Data.SQLite.SQLiteCommand();
                        // Line taxes depend on line IDs written back by the line and text stages,
                        // so this stage must come after both. The guard is the same as for every
                        // child: non-null mapping, SQLite3, same data source ID.
                        adaptorDataSourcePreparedStatement.Connection = adaptorDataSourceDBConnection;
                        if (adaptorDataSource.writeDataWithTransactions)
                        {
                            adaptorDataSourcePreparedStatement.Transaction = adaptorDataSourceDBTransaction;
                        }

                        int lineCounter = 0;
                        foreach (ESDRecordSupplierInvoiceLine currentESDRecordLine in esRecordSupplierInvoice.lines)
                        {
                            lineCounter++;
                            // No line-type filter is applied here, so taxes on text lines are
                            // written as well. A line with an empty taxes collection adds nothing,
                            // and a null one throws into the inner catch.
                            foreach (ESDRecordInvoiceLineTax currentESDRecordLineTax in currentESDRecordLine.taxes)
                            {
                                // The tax template is recopied for each tax, whichever line it
                                // belongs to, because each build call may rewrite
                                // preparedStatement.
                                preparedStatement = supplierInvoiceImportLineTax.builtDataQuery;

                                List<KeyValuePair<int, DataMappingImportField>> customerInvoiceLineTaxImportRows = new List<KeyValuePair<int, DataMappingImportField>>();
                                // Each tax row carries both the invoice key and the line key, so
                                // it can be joined to either table.
                                customerInvoiceLineTaxImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineTax.exportFieldMap, "keySupplierInvoiceID"), new DataMappingImportField("keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID)));
                                // keySupplierInvoiceLineID is the line's internalID as left by the
                                // line or text stage. If neither stage ran for that line, or no
                                // row was read back, it is the value the record carried in.
                                customerInvoiceLineTaxImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineTax.exportFieldMap, "keySupplierInvoiceLineID"), new DataMappingImportField("keySupplierInvoiceLineID", currentESDRecordLine.internalID)));
                                customerInvoiceLineTaxImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineTax.exportFieldMap, "keyTaxcodeID"), new DataMappingImportField("keyTaxcodeID", currentESDRecordLineTax.keyTaxcodeID)));
                                customerInvoiceLineTaxImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineTax.exportFieldMap, "taxcode"), new DataMappingImportField("taxcode", currentESDRecordLineTax.taxcode)));
                                customerInvoiceLineTaxImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineTax.exportFieldMap, "taxcodeLabel"), new DataMappingImportField("taxcodeLabel", currentESDRecordLineTax.taxcodeLabel)));
                                customerInvoiceLineTaxImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineTax.exportFieldMap, "taxRate"), new DataMappingImportField("taxRate", currentESDRecordLineTax.taxRate)));
                                customerInvoiceLineTaxImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineTax.exportFieldMap, "language"), new DataMappingImportField("language", currentESDRecordLineTax.language)));
                                customerInvoiceLineTaxImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineTax.exportFieldMap, "quantity"), new DataMappingImportField("quantity", currentESDRecordLineTax.quantity)));
                                customerInvoiceLineTaxImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineTax.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", currentESDRecordLineTax.priceTax)));
                                customerInvoiceLineTaxImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineTax.exportFieldMap, "priceTotalTax"), new DataMappingImportField("priceTotalTax", currentESDRecordLineTax.priceTotalTax)));
                                customerInvoiceLineTaxImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineTax.exportFieldMap, "internalID"), new DataMappingImportField("internalID", currentESDRecordLineTax.internalID)));
                                // lineNumber is added last here, while the line stage adds it
                                // first. The list passes each value with its own position from the
                                // mapping, so the order of entries here is not tied to column
                                // order.
                                customerInvoiceLineTaxImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineTax.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", lineCounter)));

                                setOrderedInsertPrepareStatementField(adaptorDataSourcePreparedStatement, supplierInvoiceImportLineTax.exportFieldMap, customerInvoiceLineTaxImportRows, adaptorDataSourceWriteWithPreparedStatements, ref preparedStatement);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, preparedStatement, DATA_SOURCE_INTERNAL_NAME);

                                adaptorDataSourcePreparedStatement.CommandText = preparedStatement;
                                adaptorDataSourcePreparedStatement.Prepare();
                                writeResult = adaptorDataSourcePreparedStatement.ExecuteNonQuery();
                                // Clearing after each insert keeps one tax's values off the
                                // command before the next tax, possibly on another line, is built
                                // on it.
                                adaptorDataSourcePreparedStatement.Parameters.Clear();
                                if (writeResult == 1)
                                {
                                    //Update Internal ID After Creation.
                                    if (!String.IsNullOrWhiteSpace(supplierInvoiceImportLineTax.buildDataQuerySelectRecordIDQuery))
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, supplierInvoiceImportLineTax.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                        adaptorDataSourcePreparedStatement.CommandText = supplierInvoiceImportLineTax.buildDataQuerySelectRecordIDQuery;
                                        adaptorDataSourcePreparedStatement.Prepare();
                                        adaptorDataSourceDBDataReader = adaptorDataSourcePreparedStatement.ExecuteReader();
                                        if (adaptorDataSourceDBDataReader.Read())
                                        {
                                            // The tax object's internalID is overwritten for the
                                            // caller. No later stage in this method reads line-tax
                                            // IDs.
                                            currentESDRecordLineTax.internalID = adaptorDataSourceDBDataReader[0].ToString();
                                        }
                                        adaptorDataSourceDBDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // A failed tax row skips the attribute, surcharge and payment
                                    // stages but does not stop the remaining taxes.
                                    continueToNextStage = false;
                                }
                            }
                        }
                    }

                    //Supplier Invoice Line Attribute Profile (Level 2).
                    if (continueToNextStage && supplierInvoiceImportLineAttributeProfile != null && supplierInvoiceImportLineAttributeProfile.adaptorDataSource != null && supplierInvoiceImportLineAttributeProfile.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && supplierInvoiceImportLineAttributeProfile.adaptorDataSource.adaptorDataSourceID == currentAdaptorDataSourceID)
                    {
                        //Construct Database Query Statement.
                        adaptorDataSourcePreparedStatement = new System.Data.SQLite.SQLiteCommand();
                        // This stage runs before the attribute-value stage, even though the
                        // parameter list names the attribute mapping first. Attribute rows need
                        // the profile IDs written back here, so swapping the two blocks would give
                        // attribute rows their profiles' incoming IDs.
                        adaptorDataSourcePreparedStatement.Connection = adaptorDataSourceDBConnection;
                        if (adaptorDataSource.writeDataWithTransactions)
                        {
                            adaptorDataSourcePreparedStatement.Transaction = adaptorDataSourceDBTransaction;
                        }

                        int lineCounter = 0;
                        int lineAttributeProfileCounter = 0;
                        foreach (ESDRecordSupplierInvoiceLine currentESDRecordLine in esRecordSupplierInvoice.lines)
                        {
                            lineCounter++;
                            // The reset happens before the profiles of the current line are
                            // walked, so numbering never carries over from the previous line.
                            lineAttributeProfileCounter = 0;
                            // A null attributes collection throws into the inner catch. An empty
                            // one writes nothing for that line but still advances lineCounter.
                            foreach (ESDRecordInvoiceLineAttributeProfile currentESDRecordLineAttributeProfile in currentESDRecordLine.attributes)
                            {
                                lineAttributeProfileCounter++;
                                preparedStatement = supplierInvoiceImportLineAttributeProfile.builtDataQuery;

                                List<KeyValuePair<int, DataMappingImportField>> customerInvoiceLineAttributeProfileImportRows = new List<KeyValuePair<int, DataMappingImportField>>();
                                customerInvoiceLineAttributeProfileImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttributeProfile.exportFieldMap, "keySupplierInvoiceID"), new DataMappingImportField("keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID)));
                                // The line key is again the line's internalID, as the line or text
                                // stage left it.
                                customerInvoiceLineAttributeProfileImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttributeProfile.exportFieldMap, "keySupplierInvoiceLineID"), new DataMappingImportField("keySupplierInvoiceLineID", currentESDRecordLine.internalID)));
                                customerInvoiceLineAttributeProfileImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttributeProfile.exportFieldMap, "keyAttributeProfileID"), new DataMappingImportField("keyAttributeProfileID", currentESDRecordLineAttributeProfile.keyAttributeProfileID)));
                                customerInvoiceLineAttributeProfileImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttributeProfile.exportFieldMap, "profileCode"), new DataMappingImportField("profileCode", currentESDRecordLineAttributeProfile.profileCode)));
                                customerInvoiceLineAttributeProfileImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttributeProfile.exportFieldMap, "profileName"), new DataMappingImportField("profileName", currentESDRecordLineAttributeProfile.profileName)));
                                // attributeProfileLineNumber comes from the counter, not from the
                                // record, so it reflects the order of the attributes collection.
                                customerInvoiceLineAttributeProfileImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttributeProfile.exportFieldMap, "attributeProfileLineNumber"), new DataMappingImportField("attributeProfileLineNumber", lineAttributeProfileCounter)));
                                customerInvoiceLineAttributeProfileImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttributeProfile.exportFieldMap, "internalID"), new DataMappingImportField("internalID", currentESDRecordLineAttributeProfile.internalID)));
                                customerInvoiceLineAttributeProfileImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttributeProfile.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", lineCounter)));

                                setOrderedInsertPrepareStatementField(adaptorDataSourcePreparedStatement, supplierInvoiceImportLineAttributeProfile.exportFieldMap, customerInvoiceLineAttributeProfileImportRows, adaptorDataSourceWriteWithPreparedStatements, ref preparedStatement);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, preparedStatement, DATA_SOURCE_INTERNAL_NAME);

                                adaptorDataSourcePreparedStatement.CommandText = preparedStatement;
                                adaptorDataSourcePreparedStatement.Prepare();
                                writeResult = adaptorDataSourcePreparedStatement.ExecuteNonQuery();
                                // Parameters are cleared after each profile insert so the next
                                // profile, or the read-back, runs without them.
                                adaptorDataSourcePreparedStatement.Parameters.Clear();
                                if (writeResult == 1)
                                {
                                    //Update Internal ID After Creation.
                                    if (!String.IsNullOrWhiteSpace(supplierInvoiceImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery))
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, supplierInvoiceImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                        adaptorDataSourcePreparedStatement.CommandText = supplierInvoiceImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery;
                                        adaptorDataSourcePreparedStatement.Prepare();
                                        adaptorDataSourceDBDataReader = adaptorDataSourcePreparedStatement.ExecuteReader();
                                        if (adaptorDataSourceDBDataReader.Read())
                                        {
                                            // The profile's new internalID is what the next stage
                                            // writes as keySupplierInvoiceLineAttributeProfileID
                                            // on every value belonging to this profile.
                                            currentESDRecordLineAttributeProfile.internalID = adaptorDataSourceDBDataReader[0].ToString();
                                        }
                                        adaptorDataSourceDBDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // A failed profile row skips the attribute-value stage and
                                    // everything after it.
                                    continueToNextStage = false;
                                }
                            }
                        }
                    }

                    //Supplier Invoice Line Attribute (Level 3).
                    if (continueToNextStage && supplierInvoiceImportLineAttribute != null && supplierInvoiceImportLineAttribute.adaptorDataSource != null && supplierInvoiceImportLineAttribute.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && supplierInvoiceImportLineAttribute.adaptorDataSource.adaptorDataSourceID == currentAdaptorDataSourceID)
                    {
                        //Construct Database Query Statement.
                        adaptorDataSourcePreparedStatement = new System.Data.SQLite.SQLiteCommand();
                        // Attribute values sit one level below profiles and need both the line ID
                        // and the profile ID written back earlier. That is why this block comes
                        // after the profile stage.
                        adaptorDataSourcePreparedStatement.Connection = adaptorDataSourceDBConnection;
                        if (adaptorDataSource.writeDataWithTransactions)
                        {
                            adaptorDataSourcePreparedStatement.Transaction = adaptorDataSourceDBTransaction;
                        }

                        // Both counters are rebuilt with exactly the same rules as in the profile
                        // stage. Each attribute row therefore carries the same lineNumber and
                        // attributeProfileLineNumber as the profile row it belongs to.
                        int lineCounter = 0;
                        int lineAttributeProfileCounter = 0;
                        foreach (ESDRecordSupplierInvoiceLine currentESDRecordLine in esRecordSupplierInvoice.lines)
                        {
                            lineCounter++;
                            // Reset per line, mirroring the profile stage, so profile numbers here
                            // match the ones already stored.
                            lineAttributeProfileCounter = 0;
                            foreach (ESDRecordInvoiceLineAttributeProfile currentESDRecordLineAttributeProfile in currentESDRecordLine.attributes)
                            {
                                // The counter moves once per profile, before its values are
                                // walked, so all values of one profile share one number. A profile
                                // with no values still uses up its number, which keeps later
                                // profiles aligned with the profile stage. Example: profiles P
                                // with values {x,y} and Q with {z} write x and y under 1 and z
                                // under 2.
                                lineAttributeProfileCounter++;
                                // A null values collection throws into the inner catch. An empty
                                // one writes nothing for that profile.
                                foreach (ESDRecordInvoiceLineAttribute currentESDRecordLineAttribute in currentESDRecordLineAttributeProfile.values)
                                {

                                    preparedStatement = supplierInvoiceImportLineAttribute.builtDataQuery;

                                    List<KeyValuePair<int, DataMappingImportField>> customerInvoiceLineAttributeImportRows = new List<KeyValuePair<int, DataMappingImportField>>();
                                    customerInvoiceLineAttributeImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttribute.exportFieldMap, "keySupplierInvoiceID"), new DataMappingImportField("keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID)));
                                    customerInvoiceLineAttributeImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttribute.exportFieldMap, "keySupplierInvoiceLineID"), new DataMappingImportField("keySupplierInvoiceLineID", currentESDRecordLine.internalID)));
                                    // keyAttributeProfileID is the profile's own key taken from
                                    // the record, while the next entry carries the row ID read
                                    // back for the profile in this import.
                                    customerInvoiceLineAttributeImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttribute.exportFieldMap, "keyAttributeProfileID"), new DataMappingImportField("keyAttributeProfileID", currentESDRecordLineAttributeProfile.keyAttributeProfileID)));
                                    // This key comes from the profile stage's read-back. If that
                                    // stage was skipped, or read nothing back, the profile's
                                    // incoming internalID is written instead.
                                    customerInvoiceLineAttributeImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttribute.exportFieldMap, "keySupplierInvoiceLineAttributeProfileID"), new DataMappingImportField("keySupplierInvoiceLineAttributeProfileID", currentESDRecordLineAttributeProfile.internalID)));
                                    customerInvoiceLineAttributeImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttribute.exportFieldMap, "keyAttributeID"), new DataMappingImportField("keyAttributeID", currentESDRecordLineAttribute.keyAttributeID)));
                                    customerInvoiceLineAttributeImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttribute.exportFieldMap, "attributeCode"), new DataMappingImportField("attributeCode", currentESDRecordLineAttribute.attributeCode)));
                                    customerInvoiceLineAttributeImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttribute.exportFieldMap, "attributeName"), new DataMappingImportField("attributeName", currentESDRecordLineAttribute.attributeName)));
                                    customerInvoiceLineAttributeImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttribute.exportFieldMap, "attributeValue"), new DataMappingImportField("attributeValue", currentESDRecordLineAttribute.attributeValue)));
                                    customerInvoiceLineAttributeImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttribute.exportFieldMap, "attributeProfileLineNumber"), new DataMappingImportField("attributeProfileLineNumber", lineAttributeProfileCounter)));
                                    customerInvoiceLineAttributeImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttribute.exportFieldMap, "internalID"), new DataMappingImportField("internalID", currentESDRecordLineAttribute.internalID)));
                                    customerInvoiceLineAttributeImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttribute.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", lineCounter)));

                                    setOrderedInsertPrepareStatementField(adaptorDataSourcePreparedStatement, supplierInvoiceImportLineAttribute.exportFieldMap, customerInvoiceLineAttributeImportRows, adaptorDataSourceWriteWithPreparedStatements, ref preparedStatement);

                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, preparedStatement, DATA_SOURCE_INTERNAL_NAME);

                                    adaptorDataSourcePreparedStatement.CommandText = preparedStatement;
                                    adaptorDataSourcePreparedStatement.Prepare();
                                    writeResult = adaptorDataSourcePreparedStatement.ExecuteNonQuery();
                                    // Parameters are cleared after each value so the next value
                                    // starts from an empty parameter list on the shared command.
                                    adaptorDataSourcePreparedStatement.Parameters.Clear();
                                    if (writeResult == 1)
                                    {
                                        //Update Internal ID After Creation.
                                        if (!String.IsNullOrWhiteSpace(supplierInvoiceImportLineAttribute.buildDataQuerySelectRecordIDQuery))
                                        {
                                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, supplierInvoiceImportLineAttribute.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                            adaptorDataSourcePreparedStatement.CommandText = supplierInvoiceImportLineAttribute.buildDataQuerySelectRecordIDQuery;
                                            adaptorDataSourcePreparedStatement.Prepare();
                                            adaptorDataSourceDBDataReader = adaptorDataSourcePreparedStatement.ExecuteReader();
                                            if (adaptorDataSourceDBDataReader.Read())
                                            {
                                                // The value's internalID is overwritten for the
                                                // caller. Nothing later in this method reads it.
                                                currentESDRecordLineAttribute.internalID = adaptorDataSourceDBDataReader[0].ToString();
                                            }
                                            adaptorDataSourceDBDataReader.Close();
                                        }
                                    }
                                    else
                                    {
                                        // A failed attribute value skips surcharges, surcharge
                                        // taxes and payments. The remaining values, profiles and
                                        // lines of this stage are still attempted.
                                        continueToNextStage = false;
                                    }
                                }

                            }
                        }
                    }

                    //Supplier Invoice Surcharge (Level 1).
                    if (continueToNextStage && supplierInvoiceImportSurcharge != null && supplierInvoiceImportSurcharge.adaptorDataSource != null && supplierInvoiceImportSurcharge.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && supplierInvoiceImportSurcharge.adaptorDataSource.adaptorDataSourceID == currentAdaptorDataSourceID)
                    {
                        //Construct Database Query Statement.
                        adaptorDataSourcePreparedStatement = new System.Data.SQLite.SQLiteCommand();
                        // Surcharges hang directly off the invoice, not off lines, so this stage
                        // depends only on the parent ID. It still waits for continueToNextStage,
                        // so any failed line-level row also prevents surcharges from being
                        // written.
                        adaptorDataSourcePreparedStatement.Connection = adaptorDataSourceDBConnection;
                        if (adaptorDataSource.writeDataWithTransactions)
                        {
                            adaptorDataSourcePreparedStatement.Transaction = adaptorDataSourceDBTransaction;
                        }

                        // Numbers surcharges by their 1-based position in surcharges and writes
                        // the result as surchargeLineNumber. It is separate from the line
                        // counters, so surcharges start again at 1.
                        int lineCounter = 0;
                        // A null surcharges collection throws into the inner catch; an empty one
                        // writes nothing and leaves the flag as it is.
                        foreach (ESDRecordInvoiceSurcharge currentESDRecordLine in esRecordSupplierInvoice.surcharges)
                        {
                            lineCounter++;
                            preparedStatement = supplierInvoiceImportSurcharge.builtDataQuery;

                            List<KeyValuePair<int, DataMappingImportField>> customerInvoiceLineImportRows = new List<KeyValuePair<int, DataMappingImportField>>();
                            customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "keySupplierInvoiceID"), new DataMappingImportField("keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID)));
                            customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "keySurchargeID"), new DataMappingImportField("keySurchargeID", currentESDRecordLine.keySurchargeID)));
                            customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "surchargeCode"), new DataMappingImportField("surchargeCode", currentESDRecordLine.surchargeCode)));
                            customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "surchargeLabel"), new DataMappingImportField("surchargeLabel", currentESDRecordLine.surchargeLabel)));
                            customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "surchargeDescription"), new DataMappingImportField("surchargeDescription", currentESDRecordLine.surchargeDescription)));
                            customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "language"), new DataMappingImportField("language", currentESDRecordLine.language)));
                            customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "priceExTax"), new DataMappingImportField("priceExTax", currentESDRecordLine.priceExTax)));
                            customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "priceIncTax"), new DataMappingImportField("priceIncTax", currentESDRecordLine.priceIncTax)));
                            customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", currentESDRecordLine.priceTax)));
                            customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "priceUndiscountedExTax"), new DataMappingImportField("priceUndiscountedExTax", currentESDRecordLine.priceUndiscountedExTax)));
                            customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "priceUndiscountedIncTax"), new DataMappingImportField("priceUndiscountedIncTax", currentESDRecordLine.priceUndiscountedIncTax)));
                            customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "priceUndiscountedTax"), new DataMappingImportField("priceUndiscountedTax", currentESDRecordLine.priceUndiscountedTax)));
                            customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "surchargeLineNumber"), new DataMappingImportField("surchargeLineNumber", lineCounter)));
                            // The surcharge's incoming internalID is written; the read-back below
                            // may replace it on the object afterwards.
                            customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "internalID"), new DataMappingImportField("internalID", currentESDRecordLine.internalID)));

                            setOrderedInsertPrepareStatementField(adaptorDataSourcePreparedStatement, supplierInvoiceImportSurcharge.exportFieldMap, customerInvoiceLineImportRows, adaptorDataSourceWriteWithPreparedStatements, ref preparedStatement);

                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, preparedStatement, DATA_SOURCE_INTERNAL_NAME);

                            adaptorDataSourcePreparedStatement.CommandText = preparedStatement;
                            adaptorDataSourcePreparedStatement.Prepare();
                            writeResult = adaptorDataSourcePreparedStatement.ExecuteNonQuery();
                            // Cleared so the select-ID query and the next surcharge start without
                            // this surcharge's values on the command.
                            adaptorDataSourcePreparedStatement.Parameters.Clear();
                            if (writeResult == 1)
                            {
                                //Update Internal ID After Creation.
                                if (!String.IsNullOrWhiteSpace(supplierInvoiceImportSurcharge.buildDataQuerySelectRecordIDQuery))
                                {
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, supplierInvoiceImportSurcharge.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                    adaptorDataSourcePreparedStatement.CommandText = supplierInvoiceImportSurcharge.buildDataQuerySelectRecordIDQuery;
                                    adaptorDataSourcePreparedStatement.Prepare();
                                    adaptorDataSourceDBDataReader = adaptorDataSourcePreparedStatement.ExecuteReader();
                                    adaptorDataSourcePreparedStatement.Parameters.Clear();
                                    if (adaptorDataSourceDBDataReader.Read())
                                    {
                                        // The surcharge's new ID is what the surcharge-tax stage
                                        // writes as keySupplierInvoiceSurchargeID. If no row is
                                        // read back, that stage uses the incoming internalID
                                        // instead.
                                        currentESDRecordLine.internalID = adaptorDataSourceDBDataReader[0].ToString();
                                    }
                                    adaptorDataSourceDBDataReader.Close();
                                }
                            }
                            else
                            {
                                // A failed surcharge skips surcharge taxes and payments but lets
                                // the remaining surcharges run.
                                continueToNextStage = false;
                            }
                        }
                    }

                    //Supplier Invoice Surcharge Tax (Level 2).
                    if (continueToNextStage && supplierInvoiceImportSurchargeTax != null && supplierInvoiceImportSurchargeTax.adaptorDataSource != null && supplierInvoiceImportSurchargeTax.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && supplierInvoiceImportSurchargeTax.adaptorDataSource.adaptorDataSourceID == currentAdaptorDataSourceID)
                    {
                        //Construct Database Query Statement.
                        adaptorDataSourcePreparedStatement = new System.Data.SQLite.SQLiteCommand();
                        // Surcharge taxes need the surcharge IDs written back by the previous
                        // stage, so this stage must stay after it.
                        adaptorDataSourcePreparedStatement.Connection = adaptorDataSourceDBConnection;
                        if (adaptorDataSource.writeDataWithTransactions)
                        {
                            adaptorDataSourcePreparedStatement.Transaction = adaptorDataSourceDBTransaction;
                        }

                        // The counter counts surcharges, not taxes. Every tax of one surcharge
                        // therefore carries that surcharge's surchargeLineNumber, matching the
                        // number written in the surcharge stage. Example: surcharge 2 with two
                        // taxes writes two rows with surchargeLineNumber 2.
                        int lineCounter = 0;
                        foreach (ESDRecordInvoiceSurcharge currentESDRecordLine in esRecordSupplierInvoice.surcharges)
                        {
                            lineCounter++;
                            // The surcharge's taxes have the same type as line taxes, so this list
                            // offers the same tax fields as the line-tax stage, keyed to a
                            // surcharge instead of a line. A null taxes collection throws into the
                            // inner catch.
                            foreach (ESDRecordInvoiceLineTax currentESDRecordLineTax in currentESDRecordLine.taxes)
                            {
                                preparedStatement = supplierInvoiceImportSurchargeTax.builtDataQuery;

                                List<KeyValuePair<int, DataMappingImportField>> customerInvoiceLineTaxImportRows = new List<KeyValuePair<int, DataMappingImportField>>();
                                customerInvoiceLineTaxImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurchargeTax.exportFieldMap, "keySupplierInvoiceID"), new DataMappingImportField("keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID)));
                                // keySupplierInvoiceSurchargeID is the surcharge's internalID
                                // after the previous stage's read-back, which ties each tax row to
                                // its surcharge row.
                                customerInvoiceLineTaxImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurchargeTax.exportFieldMap, "keySupplierInvoiceSurchargeID"), new DataMappingImportField("keySupplierInvoiceSurchargeID", currentESDRecordLine.internalID)));
                                customerInvoiceLineTaxImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurchargeTax.exportFieldMap, "keyTaxcodeID"), new DataMappingImportField("keyTaxcodeID", currentESDRecordLineTax.keyTaxcodeID)));
                                customerInvoiceLineTaxImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurchargeTax.exportFieldMap, "taxcode"), new DataMappingImportField("taxcode", currentESDRecordLineTax.taxcode)));
                                customerInvoiceLineTaxImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurchargeTax.exportFieldMap, "taxcodeLabel"), new DataMappingImportField("taxcodeLabel", currentESDRecordLineTax.taxcodeLabel)));
                                customerInvoiceLineTaxImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurchargeTax.exportFieldMap, "taxRate"), new DataMappingImportField("taxRate", currentESDRecordLineTax.taxRate)));
                                customerInvoiceLineTaxImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurchargeTax.exportFieldMap, "language"), new DataMappingImportField("language", currentESDRecordLineTax.language)));
                                customerInvoiceLineTaxImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurchargeTax.exportFieldMap, "quantity"), new DataMappingImportField("quantity", currentESDRecordLineTax.quantity)));
                                customerInvoiceLineTaxImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurchargeTax.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", currentESDRecordLineTax.priceTax)));
                                customerInvoiceLineTaxImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurchargeTax.exportFieldMap, "priceTotalTax"), new DataMappingImportField("priceTotalTax", currentESDRecordLineTax.priceTotalTax)));
                                customerInvoiceLineTaxImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurchargeTax.exportFieldMap, "internalID"), new DataMappingImportField("internalID", currentESDRecordLineTax.internalID)));
                                // surchargeLineNumber plays the role lineNumber plays for line
                                // taxes, giving the position of the parent surcharge.
                                customerInvoiceLineTaxImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurchargeTax.exportFieldMap, "surchargeLineNumber"), new DataMappingImportField("surchargeLineNumber", lineCounter)));

                                setOrderedInsertPrepareStatementField(adaptorDataSourcePreparedStatement, supplierInvoiceImportSurchargeTax.exportFieldMap, customerInvoiceLineTaxImportRows, adaptorDataSourceWriteWithPreparedStatements, ref preparedStatement);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, preparedStatement, DATA_SOURCE_INTERNAL_NAME);

                                adaptorDataSourcePreparedStatement.CommandText = preparedStatement;
                                adaptorDataSourcePreparedStatement.Prepare();
                                writeResult = adaptorDataSourcePreparedStatement.ExecuteNonQuery();
                                adaptorDataSourcePreparedStatement.Parameters.Clear();
                                if (writeResult == 1)
                                {
                                    //Update Internal ID After Creation.
                                    if (!String.IsNullOrWhiteSpace(supplierInvoiceImportSurchargeTax.buildDataQuerySelectRecordIDQuery))
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, supplierInvoiceImportSurchargeTax.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                        adaptorDataSourcePreparedStatement.CommandText = supplierInvoiceImportSurchargeTax.buildDataQuerySelectRecordIDQuery;
                                        adaptorDataSourcePreparedStatement.Prepare();
                                        adaptorDataSourceDBDataReader = adaptorDataSourcePreparedStatement.ExecuteReader();
                                        if (adaptorDataSourceDBDataReader.Read())
                                        {
                                            // The tax object's internalID is updated for the
                                            // caller; no later stage reads it.
                                            currentESDRecordLineTax.internalID = adaptorDataSourceDBDataReader[0].ToString();
                                        }
                                        adaptorDataSourceDBDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // A failed surcharge tax skips the payment stage.
                                    continueToNextStage = false;
                                }
                            }
                        }
                    }



                    //Supplier Invoice Payment (Level 1).
                    if (continueToNextStage && supplierInvoiceImportPayment != null && supplierInvoiceImportPayment.adaptorDataSource != null && supplierInvoiceImportPayment.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && supplierInvoiceImportPayment.adaptorDataSource.adaptorDataSourceID == currentAdaptorDataSourceID)
                    {
                        //Construct Database Query Statement.
                        adaptorDataSourcePreparedStatement = new System.Data.SQLite.SQLiteCommand();
                        // Payments are the last stage and depend only on the parent ID, but they
                        // still run only if every earlier stage that ran affected one row per
                        // insert.
                        adaptorDataSourcePreparedStatement.Connection = adaptorDataSourceDBConnection;
                        if (adaptorDataSource.writeDataWithTransactions)
                        {
                            adaptorDataSourcePreparedStatement.Transaction = adaptorDataSourceDBTransaction;
                        }

                        int lineCounter = 0;
                        // Payments are written in collection order. Unlike the other stages, no
                        // position number is put into the row. A null payments collection throws
                        // into the inner catch.
                        foreach (ESDRecordInvoicePayment currentESDRecordLine in esRecordSupplierInvoice.payments)
                        {
                            lineCounter++;
                            preparedStatement = supplierInvoiceImportPayment.builtDataQuery;

                            List<KeyValuePair<int, DataMappingImportField>> customerInvoiceLineImportRows = new List<KeyValuePair<int, DataMappingImportField>>();
                            // Each payment row links to the parent through the invoice key, the
                            // same way every other child table does.
                            customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportPayment.exportFieldMap, "keySupplierInvoiceID"), new DataMappingImportField("keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID)));
                            customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportPayment.exportFieldMap, "paymentMethod"), new DataMappingImportField("paymentMethod", currentESDRecordLine.paymentMethod)));
                            customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportPayment.exportFieldMap, "paymentAmount"), new DataMappingImportField("paymentAmount", currentESDRecordLine.paymentAmount)));
                            customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportPayment.exportFieldMap, "paymentReceipt"), new DataMappingImportField("paymentReceipt", currentESDRecordLine.paymentReceipt)));
                            customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportPayment.exportFieldMap, "paymentProprietaryCode"), new DataMappingImportField("paymentProprietaryCode", currentESDRecordLine.paymentProprietaryCode)));
                            // The payment's incoming internalID is written; the read-back below
                            // may replace it.
                            customerInvoiceLineImportRows.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportPayment.exportFieldMap, "internalID"), new DataMappingImportField("internalID", currentESDRecordLine.internalID)));

                            setOrderedInsertPrepareStatementField(adaptorDataSourcePreparedStatement, supplierInvoiceImportPayment.exportFieldMap, customerInvoiceLineImportRows, adaptorDataSourceWriteWithPreparedStatements, ref preparedStatement);

                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, preparedStatement, DATA_SOURCE_INTERNAL_NAME);

                            adaptorDataSourcePreparedStatement.CommandText = preparedStatement;
                            adaptorDataSourcePreparedStatement.Prepare();
                            writeResult = adaptorDataSourcePreparedStatement.ExecuteNonQuery();
                            // Cleared so the select-ID query and the next payment insert start
                            // with no leftover parameters.
                            adaptorDataSourcePreparedStatement.Parameters.Clear();
                            if (writeResult == 1)
                            {
                                //Update Internal ID After Creation.
                                if (!String.IsNullOrWhiteSpace(supplierInvoiceImportPayment.buildDataQuerySelectRecordIDQuery))
                                {
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, supplierInvoiceImportPayment.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                    adaptorDataSourcePreparedStatement.CommandText = supplierInvoiceImportPayment.buildDataQuerySelectRecordIDQuery;
                                    adaptorDataSourcePreparedStatement.Prepare();
                                    adaptorDataSourceDBDataReader = adaptorDataSourcePreparedStatement.ExecuteReader();
                                    adaptorDataSourcePreparedStatement.Parameters.Clear();
                                    if (adaptorDataSourceDBDataReader.Read())
                                    {
                                        // The payment's new ID is stored for the caller; nothing
                                        // after this stage reads it.
                                        currentESDRecordLine.internalID = adaptorDataSourceDBDataReader[0].ToString();
                                    }
                                    adaptorDataSourceDBDataReader.Close();
                                }
                            }
                            else
                            {
                                // A failed payment still lets the other payments run but keeps the
                                // import from being marked successful.
                                continueToNextStage = false;
                            }
                        }
                    }

                    // Reached only when no exception occurred. The flag still holds the outcome of
                    // every insert that ran, so a single insert anywhere that affected other than
                    // one row keeps importTransactionStatus false.
                    if (continueToNextStage)
                    {
                        // Setting this flag is what allows the commit below and the RESULT_SUCCESS
                        // status at the end.
                        importTransactionStatus = true;
                    }
                }
                catch (Exception ex)
                {
                    // preparedStatement holds the most recently built insert text. A failure
                    // during a select-ID read-back is therefore reported with the insert that came
                    // before it, not the select. The message replaces the one created at the
                    // start, and code 3 is used here while the outer catch uses 102.
                    result.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 3, ex.Message + " Query: " + preparedStatement, DATA_SOURCE_INTERNAL_NAME);
                    // Any exception inside the stages is reported as a connector configuration
                    // error. importTransactionStatus stays false, so the rollback below runs when
                    // transactions are on.
                    result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }

                //Commit Or Rollback Changes As Required.
                if (adaptorDataSource.writeDataWithTransactions)
                {
                    // This block runs after both outcomes of the inner try because the inner catch
                    // does not rethrow. Commit or rollback is decided only by
                    // importTransactionStatus.
                    if (importTransactionStatus)
                    {
                        // If Commit throws, control jumps to the outer catch, which clears
                        // importTransactionStatus so the invoice is not reported as written.
                        adaptorDataSourceDBTransaction.Commit();
                    }
                    else
                    {
                        // Rollback discards the parent row and every child row written so far,
                        // including rows inserted after continueToNextStage was cleared inside the
                        // same loop.
                        adaptorDataSourceDBTransaction.Rollback();
                    }
                }

                //Close Connection.
                adaptorDataSourceDBConnection.Close();
            }
            catch (Exception ex)
            {
                // Reached for failures outside the stage try: the cast, building or opening the
                // connection, starting the transaction, or a failing Commit or Rollback. Message
                // 102 carries only the exception text, with no statement attached.
                result.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 102, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                // Needed because a Commit failure happens after importTransactionStatus was
                // already set to true. Without this reset, the check below would report success
                // for an invoice whose transaction did not commit.
                importTransactionStatus = false;
            }

            // This is the only place RESULT_SUCCESS is set. A run that stops because an insert
            // affected other than one row, with no exception, keeps RESULT_ERROR_UNKNOWN and the
            // opening message.
            if (importTransactionStatus)
            {
                // On success only the status changes. The message is still the one built at the
                // start with code 105.
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // The caller reads the outcome from this document, and the IDs written back onto the
            // record it passed in.
            return result;
        }
    }
}
