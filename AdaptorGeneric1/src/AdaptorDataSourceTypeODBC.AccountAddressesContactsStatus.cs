/*
 * Reads customer account addresses, customer account contacts and the status of a single customer
 * account from an ODBC data source, and packages each result as an ecommerce standards document.
 * Each public method follows the same path. It seeds the document with an unknown-error status,
 * opens a connection from the mapping's data source name and credentials, and runs the query. It
 * then copies each mapped column into a record, using the column alias for every field key in the
 * export field map. Failures while building the query or opening the connection set an
 * incorrect-configuration status, failures while reading set a data-source-processing status, and
 * only a fully read result sets success and attaches the records and the column list. Contact rows
 * go through a shared helper whose type argument picks the owner key a contact must carry, while
 * the status method substitutes the account ID, check flags and a generated where clause into the
 * query text and keeps only the first row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EcommerceStandardsDocuments;
using System.Data.Odbc;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeODBC
    {
        //Types of contact records that can be read from the data source
        private const int CONTACT_TYPE_CUSTOMER_ACCOUNT = 47;
        /// <summary>
        /// Together with the customer account value above, these selectors tell getESDContactRecord
        /// which owner key a contact row must carry. They are only compared in its switch, and in
        /// this file only the customer account selector is ever passed.
        /// </summary>
        private const int CONTACT_TYPE_SUPPLIER_ACCOUNT = 48;
        private const int CONTACT_TYPE_LOCATION = 49;

        //Action instructions allowed for customer account checks
        private const string ACTION_INSTRUCTION_OFF = "OFF";
        /// <summary>
        /// The four action instructions accepted for onHoldAction, outTermsAction and
        /// outCreditAction. Values are trimmed before the comparison, which is exact and
        /// case-sensitive, so a value such as "Block" or "warn" is replaced with null during
        /// validation.
        /// </summary>
        private const string ACTION_INSTRUCTION_BLOCK = "BLOCK";
        private const string ACTION_INSTRUCTION_WARN = "WARN";
        /// <summary>
        /// Matched as a whole string, so a value such as "WARN CC" is not accepted and is cleared
        /// to null.
        /// </summary>
        private const string ACTION_INSTRUCTION_WARN_AND_CARBON_COPY = "WARNCC";

        //######################################################################
        // Adaptor functions
        //######################################################################

        /// <summary>
        /// Exports customer account addresses from the ERP
        /// </summary>
        /// <param name="adaptor"></param>
        /// <param name="dataExport"></param>
        /// <returns></returns>
        public static ESDocumentCustomerAccountAddress getCustomerAccountAddresses(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            //Document object
            ESDocumentCustomerAccountAddress document = new ESDocumentCustomerAccountAddress();
            // Starts as an unknown error so the document reports failure unless a later step
            // overwrites it. Only the two catches or the success branch after a complete read
            // change it.
            document.resultStatus = WebResultConstants.RESULT_ERROR_UNKNOWN;
            // Placeholder message. Each path that completes replaces it, either with the success
            // message or with a catch message carrying the exception text.
            document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 5, "", DATA_SOURCE_INTERNAL_NAME);
            // Rows build up here during the read and become the document's array only if the whole
            // read finishes. An error partway through discards every row already read.
            List<ESDRecordCustomerAccountAddress> records = new List<ESDRecordCustomerAccountAddress>();
            // A fresh instance is created for each accepted row, so the list never holds the same
            // object twice.
            ESDRecordCustomerAccountAddress record = null;
            // Set true only after the loop and the dataFields entry both succeed; it gates the
            // success branch at the end.
            bool okayToExportData = false;
            // Holds the dataFields entry, which is attached to the document only on success.
            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, int> columnPos = new Dictionary<string, int>();

            //Carry out the query from the provided query object
            try
            {
                //Connect to the adaptor data source
                AdaptorDataSourceODBC dataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;
                // The cast throws InvalidCastException if the mapping's data source is not the
                // ODBC kind, and the outer catch then reports an incorrect configuration.
                OdbcConnection conn = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName, dataSource.dataSourceUserName, dataSource.dataSourceUserPassword));
                // The mapping's built query is run exactly as given; unlike the status export,
                // nothing is substituted into it here.
                OdbcCommand cmd = new OdbcCommand(dataExport.builtDataQuery, conn);
                // A failure to open, for example from a bad data source name or bad credentials,
                // also lands in the outer catch.
                conn.Open();

                // The inner try separates failures while executing or reading, reported as data
                // source processing errors, from setup failures. Because it catches every
                // exception, conn.Close below still runs after a read error.
                try
                {
                    //Execute the query command
                    OdbcDataReader queryReader = cmd.ExecuteReader();

                    //Iterate through each record fetched from the database
                    while (queryReader.Read())
                    {
                        //Is the address ID provided, the minimum required, else ignore record?
                        if (dataExport.exportFieldMap.ContainsKey("keyAddressID") && (queryReader[dataExport.getDataMappingFieldAlias("keyAddressID")] != DBNull.Value))
                        {
                            //Store the address
                            record = new ESDRecordCustomerAccountAddress();
                            // Only DBNull is rejected, so a key of only spaces is kept as an empty
                            // string after trimming. Every lookup uses the mapping's alias; if a
                            // mapped alias is not a column in the result, the reader's indexer
                            // throws IndexOutOfRangeException and the inner catch fails the whole
                            // export.
                            record.keyAddressID = queryReader[dataExport.getDataMappingFieldAlias("keyAddressID")].ToString().Trim();

                            //Customer Account ID
                            if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && (queryReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value))
                                record.keyCustomerAccountID = queryReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim();

                            //Description
                            if (dataExport.exportFieldMap.ContainsKey("description") && (queryReader[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value))
                                record.description = queryReader[dataExport.getDataMappingFieldAlias("description")].ToString().Trim();

                            //Contact
                            if (dataExport.exportFieldMap.ContainsKey("contact") && (queryReader[dataExport.getDataMappingFieldAlias("contact")] != DBNull.Value))
                                record.contact = queryReader[dataExport.getDataMappingFieldAlias("contact")].ToString().Trim();

                            //Organisation name
                            if (dataExport.exportFieldMap.ContainsKey("orgName") && (queryReader[dataExport.getDataMappingFieldAlias("orgName")] != DBNull.Value))
                                record.orgName = queryReader[dataExport.getDataMappingFieldAlias("orgName")].ToString().Trim();

                            //Phone number
                            if (dataExport.exportFieldMap.ContainsKey("phone") && (queryReader[dataExport.getDataMappingFieldAlias("phone")] != DBNull.Value))
                                record.phone = queryReader[dataExport.getDataMappingFieldAlias("phone")].ToString().Trim();

                            //Fax number
                            if (dataExport.exportFieldMap.ContainsKey("fax") && (queryReader[dataExport.getDataMappingFieldAlias("fax")] != DBNull.Value))
                                record.fax = queryReader[dataExport.getDataMappingFieldAlias("fax")].ToString().Trim();

                            //Line 1
                            if (dataExport.exportFieldMap.ContainsKey("address1") && (queryReader[dataExport.getDataMappingFieldAlias("address1")] != DBNull.Value))
                                record.address1 = queryReader[dataExport.getDataMappingFieldAlias("address1")].ToString().Trim();

                            //Line 2
                            if (dataExport.exportFieldMap.ContainsKey("address2") && (queryReader[dataExport.getDataMappingFieldAlias("address2")] != DBNull.Value))
                                record.address2 = queryReader[dataExport.getDataMappingFieldAlias("address2")].ToString().Trim();

                            //Line 3
                            if (dataExport.exportFieldMap.ContainsKey("address3") && (queryReader[dataExport.getDataMappingFieldAlias("address3")] != DBNull.Value))
                                record.address3 = queryReader[dataExport.getDataMappingFieldAlias("address3")].ToString().Trim();

                            //Suburb/State
                            if (dataExport.exportFieldMap.ContainsKey("region") && (queryReader[dataExport.getDataMappingFieldAlias("region")] != DBNull.Value))
                                record.region = queryReader[dataExport.getDataMappingFieldAlias("region")].ToString().Trim();

                            //Country
                            if (dataExport.exportFieldMap.ContainsKey("country") && (queryReader[dataExport.getDataMappingFieldAlias("country")] != DBNull.Value))
                                record.country = queryReader[dataExport.getDataMappingFieldAlias("country")].ToString().Trim();

                            //Postcode
                            if (dataExport.exportFieldMap.ContainsKey("postcode") && (queryReader[dataExport.getDataMappingFieldAlias("postcode")] != DBNull.Value))
                                record.postcode = queryReader[dataExport.getDataMappingFieldAlias("postcode")].ToString().Trim();

                            //Freight code
                            if (dataExport.exportFieldMap.ContainsKey("freightCode") && (queryReader[dataExport.getDataMappingFieldAlias("freightCode")] != DBNull.Value))
                                record.freightCode = queryReader[dataExport.getDataMappingFieldAlias("freightCode")].ToString().Trim();

                            //Is delivery
                            if (dataExport.exportFieldMap.ContainsKey("isDelivery") && (queryReader[dataExport.getDataMappingFieldAlias("isDelivery")] != DBNull.Value))
                            {
                                // Normalised to Y or N: after trimming, only an exact uppercase Y
                                // stays, so "y", "1" or "Yes" all become N. A DBNull or unmapped
                                // column leaves the field unset rather than N.
                                record.isDelivery = queryReader[dataExport.getDataMappingFieldAlias("isDelivery")].ToString().Trim();
                                if (record.isDelivery != "Y")
                                    record.isDelivery = "N";
                            }

                            //Is primary
                            if (dataExport.exportFieldMap.ContainsKey("isPrimary") && (queryReader[dataExport.getDataMappingFieldAlias("isPrimary")] != DBNull.Value))
                            {
                                // Same normalisation as isDelivery. For example, " Y " trims to Y
                                // and stays, while "true" becomes N.
                                record.isPrimary = queryReader[dataExport.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                                if (record.isPrimary != "Y")
                                    record.isPrimary = "N";
                            }

                            //Add the record to the list
                            records.Add(record);
                        }
                    }

                    //Deal with the columns received for debugging
                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                    //Okay
                    okayToExportData = true;
                    // The success message carries the executed query text instead of an error. It
                    // is set only after every row has been read and the column list built.
                    document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e)
                {
                    // Any exception during execution, row reading or building the column list
                    // lands here. okayToExportData stays false, so no records are returned even if
                    // some rows were already read.
                    document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                    document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                //Close connection with the database
                conn.Close();
            }
            catch (Exception e)
            {
                // Reached when the cast, building the connection, opening it or conn.Close fails.
                // Only the exception message is reported, not the query.
                document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //Deal with the record set if okay
            if (okayToExportData)
            {
                //Convert to array
                document.dataRecords = records.ToArray();
                // On success the document gets the dataFields entry built from the export field
                // map. A query returning no accepted rows still counts as success, with a
                // zero-length array.
                document.configs = configs;

                //Set as row found/none found
                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            //Finished
            return document;
        }

        /// <summary>
        /// Exports customer account contacts from the ERP
        /// </summary>
        /// <param name="adaptor"></param>
        /// <param name="dataExport"></param>
        /// <returns></returns>
        public static ESDocumentCustomerAccountContact getCustomerAccountContacts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            //Document object
            ESDocumentCustomerAccountContact document = new ESDocumentCustomerAccountContact();
            // Follows the address export step for step: same status seeding, connection handling,
            // catch statuses and success gating. Only the document type, the message label and the
            // per-row handling differ.
            document.resultStatus = WebResultConstants.RESULT_ERROR_UNKNOWN;
            document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 5, "", DATA_SOURCE_INTERNAL_NAME);
            // Rows are filtered and added inside getESDContactRecord, which receives this list by
            // reference and may add nothing for a given row.
            List<ESDRecordContact> records = new List<ESDRecordContact>();
            bool okayToExportData = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, int> columnPos = new Dictionary<string, int>();

            //Carry out the query from the provided query object
            try
            {
                //Connect to the adaptor data source
                AdaptorDataSourceODBC dataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;
                // Same ODBC connection setup as the address export; a failed cast or open goes to
                // the outer catch.
                OdbcConnection conn = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName, dataSource.dataSourceUserName, dataSource.dataSourceUserPassword));
                OdbcCommand cmd = new OdbcCommand(dataExport.builtDataQuery, conn);
                conn.Open();

                // Each row is passed to the helper with the customer account selector, so a row is
                // kept only when both keyContactID and keyCustomerAccountID are mapped and
                // non-blank.
                try
                {
                    //Execute the query command
                    OdbcDataReader queryReader = cmd.ExecuteReader();

                    //Iterate through each record fetched from the database
                    while (queryReader.Read())
                    { 
                        //Fetch everything common to a contact
                        getESDContactRecord(dataExport, queryReader, CONTACT_TYPE_CUSTOMER_ACCOUNT, ref records);
                    }

                    //Deal with the columns received for debugging
                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                    //Okay
                    okayToExportData = true;
                    // Set after the full read; rows the helper skipped do not affect success.
                    document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e)
                {
                    // A read error discards every contact already collected, because records are
                    // attached only when okayToExportData is true.
                    document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                    document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                //Close connection with the database
                conn.Close();
            }
            catch (Exception e)
            {
                // Setup failures report only the exception message, with an
                // incorrect-configuration status.
                document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //Deal with the record set if okay
            if (okayToExportData)
            {
                //Convert to array
                document.dataRecords = records.ToArray();
                // An empty contact list still gives success with an empty array.
                document.configs = configs;

                //Set as row found/none found
                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            //Finished
            return document;
        }

        /// <summary>
        /// Reads the fields common to a contact from the current row and adds the contact to the list if its keys are set
        /// </summary>
        /// <param name="dataExport"></param>
        /// <param name="queryReader"></param>
        /// <param name="esdDocumentType"></param>
        /// <param name="contacts"></param>
        private static void getESDContactRecord(AdaptorDataMapping dataExport, OdbcDataReader queryReader, int esdDocumentType, ref List<ESDRecordContact> contacts)
        {
            // Builds one contact from the reader's current row without advancing it; the caller
            // owns the Read loop. The contact is added only when its contact ID and the owner key
            // chosen by esdDocumentType are both non-empty.
            ESDRecordContact contact = new ESDRecordContact();
            // Stays false unless the switch finds a non-blank owner key. So a missing
            // keyContactID, or an esdDocumentType other than the three contact type constants,
            // drops the row.
            bool hasOwnerKey = false;

            //Contact ID and the key of the record the contact belongs to
            if (dataExport.exportFieldMap.ContainsKey("keyContactID") && (queryReader[dataExport.getDataMappingFieldAlias("keyContactID")] != DBNull.Value))
            {
                // Trimmed, so a value of only spaces becomes empty and the later IsNullOrEmpty
                // check rejects it.
                contact.keyContactID = queryReader[dataExport.getDataMappingFieldAlias("keyContactID")].ToString().Trim();

                // Only the owner key that matches the type is read. For a customer account
                // contact, a mapped keySupplierAccountID or keyLocationID column is ignored.
                switch (esdDocumentType)
                {
                    case CONTACT_TYPE_CUSTOMER_ACCOUNT:
                        if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && (queryReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value))
                            contact.keyCustomerAccountID = queryReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim();
                        // IsNullOrWhiteSpace covers both cases: an unmapped or DBNull column that
                        // leaves the key null, and a value that is empty after trimming.
                        hasOwnerKey = !string.IsNullOrWhiteSpace(contact.keyCustomerAccountID);
                        break;
                    case CONTACT_TYPE_SUPPLIER_ACCOUNT:
                        if (dataExport.exportFieldMap.ContainsKey("keySupplierAccountID") && (queryReader[dataExport.getDataMappingFieldAlias("keySupplierAccountID")] != DBNull.Value))
                            contact.keySupplierAccountID = queryReader[dataExport.getDataMappingFieldAlias("keySupplierAccountID")].ToString().Trim();
                        // Same rule for supplier contacts: the supplier account key must be
                        // present and non-blank.
                        hasOwnerKey = !string.IsNullOrWhiteSpace(contact.keySupplierAccountID);
                        break;
                    case CONTACT_TYPE_LOCATION:
                        if (dataExport.exportFieldMap.ContainsKey("keyLocationID") && (queryReader[dataExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value))
                            contact.keyLocationID = queryReader[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString().Trim();
                        // Same rule for location contacts, keyed on keyLocationID.
                        hasOwnerKey = !string.IsNullOrWhiteSpace(contact.keyLocationID);
                        break;
                }
            }

            //Only keep the contact if the minimum required keys are provided
            if (hasOwnerKey && !string.IsNullOrEmpty(contact.keyContactID))
            {
                //Contact code
                if (dataExport.exportFieldMap.ContainsKey("contactCode") && (queryReader[dataExport.getDataMappingFieldAlias("contactCode")] != DBNull.Value))
                    contact.contactCode = queryReader[dataExport.getDataMappingFieldAlias("contactCode")].ToString().Trim();

                //Title
                if (dataExport.exportFieldMap.ContainsKey("title") && (queryReader[dataExport.getDataMappingFieldAlias("title")] != DBNull.Value))
                    contact.title = queryReader[dataExport.getDataMappingFieldAlias("title")].ToString().Trim();

                //Names
                if (dataExport.exportFieldMap.ContainsKey("name1") && (queryReader[dataExport.getDataMappingFieldAlias("name1")] != DBNull.Value))
                    contact.name1 = queryReader[dataExport.getDataMappingFieldAlias("name1")].ToString().Trim();
                // Each name column is optional and independent of the others; an unmapped one
                // leaves that name unset.
                if (dataExport.exportFieldMap.ContainsKey("name2") && (queryReader[dataExport.getDataMappingFieldAlias("name2")] != DBNull.Value))
                    contact.name2 = queryReader[dataExport.getDataMappingFieldAlias("name2")].ToString().Trim();
                if (dataExport.exportFieldMap.ContainsKey("name3") && (queryReader[dataExport.getDataMappingFieldAlias("name3")] != DBNull.Value))
                    contact.name3 = queryReader[dataExport.getDataMappingFieldAlias("name3")].ToString().Trim();

                //Email
                if (dataExport.exportFieldMap.ContainsKey("email") && (queryReader[dataExport.getDataMappingFieldAlias("email")] != DBNull.Value))
                    contact.email = queryReader[dataExport.getDataMappingFieldAlias("email")].ToString().Trim();

                //Phone numbers
                if (dataExport.exportFieldMap.ContainsKey("phone1") && (queryReader[dataExport.getDataMappingFieldAlias("phone1")] != DBNull.Value))
                    contact.phone1 = queryReader[dataExport.getDataMappingFieldAlias("phone1")].ToString().Trim();
                if (dataExport.exportFieldMap.ContainsKey("phone2") && (queryReader[dataExport.getDataMappingFieldAlias("phone2")] != DBNull.Value))
                    contact.phone2 = queryReader[dataExport.getDataMappingFieldAlias("phone2")].ToString().Trim();
                if (dataExport.exportFieldMap.ContainsKey("phone3") && (queryReader[dataExport.getDataMappingFieldAlias("phone3")] != DBNull.Value))
                    contact.phone3 = queryReader[dataExport.getDataMappingFieldAlias("phone3")].ToString().Trim();

                //Fax number
                if (dataExport.exportFieldMap.ContainsKey("fax") && (queryReader[dataExport.getDataMappingFieldAlias("fax")] != DBNull.Value))
                    contact.fax = queryReader[dataExport.getDataMappingFieldAlias("fax")].ToString().Trim();

                //Website
                if (dataExport.exportFieldMap.ContainsKey("website") && (queryReader[dataExport.getDataMappingFieldAlias("website")] != DBNull.Value))
                    contact.website = queryReader[dataExport.getDataMappingFieldAlias("website")].ToString().Trim();

                //Organisation name
                if (dataExport.exportFieldMap.ContainsKey("orgName") && (queryReader[dataExport.getDataMappingFieldAlias("orgName")] != DBNull.Value))
                    contact.orgName = queryReader[dataExport.getDataMappingFieldAlias("orgName")].ToString().Trim();

                //Organisation position
                if (dataExport.exportFieldMap.ContainsKey("orgPosition") && (queryReader[dataExport.getDataMappingFieldAlias("orgPosition")] != DBNull.Value))
                    contact.orgPosition = queryReader[dataExport.getDataMappingFieldAlias("orgPosition")].ToString().Trim();

                //Authority code
                if (dataExport.exportFieldMap.ContainsKey("authCode") && (queryReader[dataExport.getDataMappingFieldAlias("authCode")] != DBNull.Value))
                    contact.authCode = queryReader[dataExport.getDataMappingFieldAlias("authCode")].ToString().Trim();

                //Is primary
                if (dataExport.exportFieldMap.ContainsKey("isPrimary") && (queryReader[dataExport.getDataMappingFieldAlias("isPrimary")] != DBNull.Value))
                {
                    // Normalised as in the address export. A trimmed, exact Y stays, any other
                    // non-null value becomes N, and a DBNull or unmapped column leaves the field
                    // unset.
                    contact.isPrimary = queryReader[dataExport.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                    if (contact.isPrimary != "Y")
                        contact.isPrimary = "N";
                }

                //Add the contact to the list
                contacts.Add(contact);
            }
        }

        /// <summary>
        /// Gets the details for a customer account status check
        /// </summary>
        /// <param name="adaptor"></param>
        /// <param name="dataExport"></param>
        /// <param name="keyCustomerAccountID"></param>
        /// <param name="checkOnHold"></param>
        /// <param name="checkBalance"></param>
        /// <param name="checkTerms"></param>
        /// <returns></returns>
        public static ESDocumentCustomerAccount getCustomerAccountStatus(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string keyCustomerAccountID, string checkOnHold, string checkBalance, string checkTerms)
        {
            //Document object
            ESDocumentCustomerAccount document = new ESDocumentCustomerAccount();
            // Unlike the other exports, this one rewrites the mapping's query for a single account
            // before running it and keeps at most one row.
            document.resultStatus = WebResultConstants.RESULT_ERROR_UNKNOWN;
            document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Status", 5, "", DATA_SOURCE_INTERNAL_NAME);
            // Holds at most one record, because the read loop breaks after its first row.
            List<ESDRecordCustomerAccount> records = new List<ESDRecordCustomerAccount>();
            ESDRecordCustomerAccount record = null;
            bool okayToExportData = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, List<string>> debugItem = new Dictionary<string, List<string>>();

            //Carry out the query from the provided query object
            try
            {
                // Default clause that matches no rows. It stays in place when keyCustomerAccountID
                // is not in the export field map, so the {whereClause} placeholder then selects
                // nothing.
                string whereClause = " 1=0 ";
                // Single quotes are doubled and the ID is wrapped in quotes, so O'Brien becomes
                // 'O''Brien'. A null keyCustomerAccountID throws here, and the outer catch reports
                // it as an incorrect configuration.
                string quotedId = "'" + keyCustomerAccountID.Replace("'", "''") + "'";
                if ( dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") )
                {
                    // The numeric check on the mapped field decides whether the ID may be written
                    // without quotes.
                    bool isNumeric = isDataMappingFieldANumber(dataExport.exportFieldMap, "keyCustomerAccountID", true);
                    long buyerAsNumber = 0;
                    // Quotes are dropped only when the field is numeric and the ID parses as a
                    // long. With a numeric field, 00123 is written unquoted as 00123, while AB12
                    // fails to parse and stays as 'AB12'. The raw ID string is used, not the
                    // parsed number.
                    if (isNumeric && long.TryParse(keyCustomerAccountID, out buyerAsNumber))
                        quotedId = keyCustomerAccountID;
                    // Built from the mapping's source field, not its alias. For example, a source
                    // field ACCT_ID and the ID 42 on a numeric field give " ACCT_ID=42 ".
                    whereClause = " " + dataExport.getDataMappingSourceField("keyCustomerAccountID") + "=" + quotedId + " ";
                }
                // Placeholders in the built query are replaced in this order. Each check flag
                // becomes Y only when its argument is exactly Y, so null, "y" or "Yes" give N. The
                // same quoted or unquoted ID fills both {keyCustomerAccountID} and the where
                // clause.
                string queryOut = dataExport.builtDataQuery.Replace("{keyCustomerAccountID}", quotedId).
                                                            Replace("{checkOnHold}", checkOnHold == "Y" ? "Y" : "N").
                                                            Replace("{checkBalance}", checkBalance == "Y" ? "Y" : "N").
                                                            Replace("{checkTerms}", checkTerms == "Y" ? "Y" : "N").
                                                            Replace("{whereClause}", whereClause);

                //Connect to the adaptor data source
                AdaptorDataSourceODBC dataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;
                // Connection setup matches the other exports, but this one runs the substituted
                // query rather than the mapping's built query.
                OdbcConnection conn = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName, dataSource.dataSourceUserName, dataSource.dataSourceUserPassword));
                OdbcCommand cmd = new OdbcCommand(queryOut, conn);
                conn.Open();

                // Only the first row is read, because the loop always ends with break after adding
                // it. Further matching rows are ignored, and no rows leaves the list empty while
                // still reporting success.
                try
                {
                    //Execute the query command
                    OdbcDataReader queryReader = cmd.ExecuteReader();

                    //Iterate through each record fetched from the database
                    while (queryReader.Read())
                    {
                        //Store the record
                        record = new ESDRecordCustomerAccount();

                        //keyCustomerAccountID
                        if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && (queryReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value))
                            record.keyCustomerAccountID = queryReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim();

                        //customerAccountCode
                        if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && (queryReader[dataExport.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value))
                            record.customerAccountCode = queryReader[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString().Trim();

                        //accountName
                        if (dataExport.exportFieldMap.ContainsKey("accountName") && (queryReader[dataExport.getDataMappingFieldAlias("accountName")] != DBNull.Value))
                            record.accountName = queryReader[dataExport.getDataMappingFieldAlias("accountName")].ToString().Trim();

                        //contactName
                        if (dataExport.exportFieldMap.ContainsKey("contactName") && (queryReader[dataExport.getDataMappingFieldAlias("contactName")] != DBNull.Value))
                            record.contactName = queryReader[dataExport.getDataMappingFieldAlias("contactName")].ToString().Trim();

                        //orgName
                        if (dataExport.exportFieldMap.ContainsKey("orgName") && (queryReader[dataExport.getDataMappingFieldAlias("orgName")] != DBNull.Value))
                            record.orgName = queryReader[dataExport.getDataMappingFieldAlias("orgName")].ToString().Trim();

                        //On Hold
                        if (dataExport.exportFieldMap.ContainsKey("isOnHold") && (queryReader[dataExport.getDataMappingFieldAlias("isOnHold")] != DBNull.Value) && (checkOnHold == "Y"))
                            record.isOnHold = queryReader[dataExport.getDataMappingFieldAlias("isOnHold")].ToString().Trim();

                        //Outside Balance
                        if (dataExport.exportFieldMap.ContainsKey("isOutsideBalance") && (queryReader[dataExport.getDataMappingFieldAlias("isOutsideBalance")] != DBNull.Value) && (checkBalance == "Y"))
                            record.isOutsideBalance = queryReader[dataExport.getDataMappingFieldAlias("isOutsideBalance")].ToString().Trim();

                        //Outside Terms
                        if (dataExport.exportFieldMap.ContainsKey("isOutsideTerms") && (queryReader[dataExport.getDataMappingFieldAlias("isOutsideTerms")] != DBNull.Value) && (checkTerms == "Y"))
                            record.isOutsideTerms = queryReader[dataExport.getDataMappingFieldAlias("isOutsideTerms")].ToString().Trim();

                        //Balance
                        if (dataExport.exportFieldMap.ContainsKey("balance") && (queryReader[dataExport.getDataMappingFieldAlias("balance")] != DBNull.Value))
                        {
                            // A conversion failure, such as text that is not a number, sets
                            // balance to 0 instead of failing the export. A DBNull or unmapped
                            // column leaves balance unset.
                            try
                            {
                                record.balance = Convert.ToDecimal(queryReader[dataExport.getDataMappingFieldAlias("balance")]);
                            }
                            catch (Exception)
                            {
                                record.balance = 0;
                            }
                        }

                        //Limit
                        if (dataExport.exportFieldMap.ContainsKey("limit") && (queryReader[dataExport.getDataMappingFieldAlias("limit")] != DBNull.Value))
                        {
                            // Same conversion rule as balance: a value that cannot be converted
                            // becomes 0, and a DBNull or unmapped column leaves limit unset.
                            try
                            {
                                record.limit = Convert.ToDecimal(queryReader[dataExport.getDataMappingFieldAlias("limit")]);
                            }
                            catch (Exception)
                            {
                                record.limit = 0;
                            }
                        }

                        //termsType
                        if (dataExport.exportFieldMap.ContainsKey("termsType") && (queryReader[dataExport.getDataMappingFieldAlias("termsType")] != DBNull.Value))
                        {
                            // After trimming, termsType must equal one of the five terms constants
                            // exactly. Anything else, including a different case, is replaced with
                            // the NA constant. A DBNull or unmapped column leaves termsType unset
                            // rather than NA.
                            record.termsType = queryReader[dataExport.getDataMappingFieldAlias("termsType")].ToString().Trim();
                            if (
                                    (record.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY) ||
                                    (record.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH) ||
                                    (record.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH) ||
                                    (record.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS) ||
                                    (record.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH)
                                )
                            {
                                //Do nothing legal value
                            }
                            else
                            {
                                record.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;
                            }
                        }

                        //onHoldAction
                        if (dataExport.exportFieldMap.ContainsKey("onHoldAction") && (queryReader[dataExport.getDataMappingFieldAlias("onHoldAction")] != DBNull.Value))
                            record.onHoldAction = queryReader[dataExport.getDataMappingFieldAlias("onHoldAction")].ToString().Trim();

                        //outTermsAction
                        if (dataExport.exportFieldMap.ContainsKey("outTermsAction") && (queryReader[dataExport.getDataMappingFieldAlias("outTermsAction")] != DBNull.Value))
                            record.outTermsAction = queryReader[dataExport.getDataMappingFieldAlias("outTermsAction")].ToString().Trim();

                        //outCreditAction
                        if (dataExport.exportFieldMap.ContainsKey("outCreditAction") && (queryReader[dataExport.getDataMappingFieldAlias("outCreditAction")] != DBNull.Value))
                            record.outCreditAction = queryReader[dataExport.getDataMappingFieldAlias("outCreditAction")].ToString().Trim();

                        //Validation
                        if ((record.isOnHold != "Y") && (record.isOnHold != "N"))
                            record.isOnHold = null;
                        // Each action field must be exactly one of the four action instructions
                        // after trimming, or it becomes null. This also covers unmapped columns,
                        // which were already null. isOnHold is checked just before this and again
                        // below, once every status flag has been read.
                        if ((record.onHoldAction != ACTION_INSTRUCTION_OFF) && (record.onHoldAction != ACTION_INSTRUCTION_BLOCK) && 
                            (record.onHoldAction != ACTION_INSTRUCTION_WARN) && (record.onHoldAction != ACTION_INSTRUCTION_WARN_AND_CARBON_COPY))
                            record.onHoldAction = null;
                        if ((record.outTermsAction != ACTION_INSTRUCTION_OFF) && (record.outTermsAction != ACTION_INSTRUCTION_BLOCK) && 
                            (record.outTermsAction != ACTION_INSTRUCTION_WARN) && (record.outTermsAction != ACTION_INSTRUCTION_WARN_AND_CARBON_COPY))
                            record.outTermsAction = null;
                        if ((record.outCreditAction != ACTION_INSTRUCTION_OFF) && (record.outCreditAction != ACTION_INSTRUCTION_BLOCK) && 
                            (record.outCreditAction != ACTION_INSTRUCTION_WARN) && (record.outCreditAction != ACTION_INSTRUCTION_WARN_AND_CARBON_COPY))
                            record.outCreditAction = null;

                        //termsDescription
                        if (dataExport.exportFieldMap.ContainsKey("termsDescription") && (queryReader[dataExport.getDataMappingFieldAlias("termsDescription")] != DBNull.Value))
                            record.termsDescription = queryReader[dataExport.getDataMappingFieldAlias("termsDescription")].ToString().Trim();

                        //termsValue1
                        if (dataExport.exportFieldMap.ContainsKey("termsValue1") && (queryReader[dataExport.getDataMappingFieldAlias("termsValue1")] != DBNull.Value))
                            record.termsValue1 = queryReader[dataExport.getDataMappingFieldAlias("termsValue1")].ToString().Trim();

                        //termsValue2
                        if (dataExport.exportFieldMap.ContainsKey("termsValue2") && (queryReader[dataExport.getDataMappingFieldAlias("termsValue2")] != DBNull.Value))
                            record.termsValue2 = queryReader[dataExport.getDataMappingFieldAlias("termsValue2")].ToString().Trim();

                        //Validation
                        if ((record.isOnHold != "Y") && (record.isOnHold != "N"))
                            record.isOnHold = null;
                        // The three status flags are copied only when the matching check argument
                        // is exactly Y, so a disabled check leaves its flag null. A copied value
                        // other than exactly Y or N, such as "y" or "1", is also cleared to null
                        // here.
                        if ((record.isOutsideBalance != "Y") && (record.isOutsideBalance != "N"))
                            record.isOutsideBalance = null;
                        if ((record.isOutsideTerms != "Y") && (record.isOutsideTerms != "N"))
                            record.isOutsideTerms = null;

                        //Add the record to the list
                        records.Add(record);
                        // Stopping after the first row means each call yields at most one account.
                        // Which row comes first depends on the substituted ID, the where clause
                        // and the query's own ordering.
                        break;
                    }

                    //Deal with the columns received for debugging
                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                    //Okay
                    okayToExportData = true;
                    // The success message carries the substituted query, so the exact text sent to
                    // the data source can be traced.
                    document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Status", 1, queryOut, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e)
                {
                    // Unlike the other two exports, read errors append the substituted query to
                    // the exception message.
                    document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Status", 4, e.Message + " Query: " + queryOut, DATA_SOURCE_INTERNAL_NAME);
                    document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                //Close connection with the database
                conn.Close();
            }
            catch (Exception e)
            {
                // Covers a null account ID, a failed cast and connection failures. Only the
                // exception message is reported, since the query may not have been built yet.
                document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Status", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //Deal with the record set if okay
            if (okayToExportData)
            {
                //Convert to array
                document.dataRecords = records.ToArray();
                // When no account matches, the document still reports success, with an empty array
                // rather than an error status.
                document.configs = configs;

                //Set as row found/none found
                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            //Finished
            return document;
        }
    }
}
