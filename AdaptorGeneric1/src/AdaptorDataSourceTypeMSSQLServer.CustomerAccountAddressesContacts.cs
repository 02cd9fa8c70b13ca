/*
 * Reads customer account addresses and customer account contacts from a SQL Server database into
 * ecommerce standards documents. Each public getter casts the mapping's data source to
 * AdaptorDataSourceMSSQLServer and builds a connection string from its location, name, user and
 * password. It then runs the mapping's prebuilt query and turns each row into a record, reading a
 * field only when exportFieldMap has its key and the aliased column is not DBNull. Contact rows
 * are built one at a time by getESDContactRecord, which is passed 47 here and picks the account
 * key field from that number. A document starts in an unknown-error state and gets its records,
 * configs and success status only after the whole read finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EcommerceStandardsDocuments;
using ConnectorLibrary;
using System.Data.SqlClient;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeMSSQLServer
    {
        #region getCustomerAccountAddresses

        /// <summary>
        /// Returns a document whose status shows how far the export got. A failure in the cast,
        /// connection string or Open gives RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION. A
        /// failure while querying or reading gives RESULT_ERROR_DATA_SOURCE_PROCESSING. Only a
        /// complete read sets RESULT_SUCCESS with records and configs attached. On either failure,
        /// dataRecords and configs stay null, so rows read before the error are not returned.
        /// </summary>
        public static ESDocumentCustomerAccountAddress getCustomerAccountAddresses(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // The document starts as unknown error with a code-5 message and no detail. Every
            // later path replaces both, either with a success message or with the matching error.
            ESDocumentCustomerAccountAddress customerAccountAddresses = new ESDocumentCustomerAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 5, "", AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordCustomerAccountAddress> customerAccountAddressRecords = new List<ESDRecordCustomerAccountAddress>();
            // Declared once outside the loop, but a new instance is assigned for each accepted row
            // before its fields are filled, so records already added to the list are not changed.
            ESDRecordCustomerAccountAddress customerAccountAddressRecord = null;

            // Becomes true only after every row is read and configs are built, and it alone
            // decides whether records are attached at the end.
            bool recordSuccess = false;

            Dictionary<string, string> documentConfigs = new Dictionary<string, string>();
            Dictionary<string, int> exportFieldMapIndex = new Dictionary<string, int>();

            try
            {
                // The cast throws InvalidCastException if the mapping holds another data source
                // type, and the outer catch reports that as a configuration error.
                AdaptorDataSourceMSSQLServer dataSourceMSSQLServer = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;

                // Uses SQL authentication with the stored user name and password, and no other
                // connection options are set here.
                SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder();
                connectionStringBuilder.DataSource = dataSourceMSSQLServer.dataSourceLocation;
                connectionStringBuilder.InitialCatalog = dataSourceMSSQLServer.dataSourceName;
                connectionStringBuilder.UserID = dataSourceMSSQLServer.dataSourceUserName;
                connectionStringBuilder.Password = dataSourceMSSQLServer.dataSourceUserPassword;

                SqlConnection databaseConnection = new SqlConnection(connectionStringBuilder.ConnectionString);
                // If Open fails (unknown server, database or login), the exception goes to the
                // outer catch, not the processing catch below.
                databaseConnection.Open();

                try
                {
                    // builtDataQuery runs as-is with no parameters, and the result's column names
                    // must match the aliases returned by getDataMappingFieldAlias.
                    SqlCommand queryCommand = new SqlCommand(dataExport.builtDataQuery, databaseConnection);
                    SqlDataReader queryReader = queryCommand.ExecuteReader();

                    // Rows without a mapped, non-null keyAddressID are skipped entirely. Every
                    // other field is optional and stays unset when it is unmapped or DBNull.
                    while (queryReader.Read())
                    {
                        // ContainsKey is checked first and && short-circuits, so the reader is
                        // indexed only by the aliases of mapped fields. An unmapped field never
                        // causes a column lookup.
                        if (dataExport.exportFieldMap.ContainsKey("keyAddressID") && !(queryReader[dataExport.getDataMappingFieldAlias("keyAddressID")] == DBNull.Value))
                        {
                            customerAccountAddressRecord = new ESDRecordCustomerAccountAddress();

                            // Values go through ToString and Trim, so numeric or date columns
                            // arrive as their string form. For example, a fixed-width value 'A100
                            // ' becomes 'A100'.
                            customerAccountAddressRecord.keyAddressID = queryReader[dataExport.getDataMappingFieldAlias("keyAddressID")].ToString().Trim();
                            if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && !(queryReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] == DBNull.Value))
                                customerAccountAddressRecord.keyCustomerAccountID = queryReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim();
                            if (dataExport.exportFieldMap.ContainsKey("description") && !(queryReader[dataExport.getDataMappingFieldAlias("description")] == DBNull.Value))
                                customerAccountAddressRecord.description = queryReader[dataExport.getDataMappingFieldAlias("description")].ToString().Trim();
                            if (dataExport.exportFieldMap.ContainsKey("contact") && !(queryReader[dataExport.getDataMappingFieldAlias("contact")] == DBNull.Value))
                                customerAccountAddressRecord.contact = queryReader[dataExport.getDataMappingFieldAlias("contact")].ToString().Trim();
                            if (dataExport.exportFieldMap.ContainsKey("orgName") && !(queryReader[dataExport.getDataMappingFieldAlias("orgName")] == DBNull.Value))
                                customerAccountAddressRecord.orgName = queryReader[dataExport.getDataMappingFieldAlias("orgName")].ToString().Trim();
                            if (dataExport.exportFieldMap.ContainsKey("phone") && !(queryReader[dataExport.getDataMappingFieldAlias("phone")] == DBNull.Value))
                                customerAccountAddressRecord.phone = queryReader[dataExport.getDataMappingFieldAlias("phone")].ToString().Trim();
                            if (dataExport.exportFieldMap.ContainsKey("fax") && !(queryReader[dataExport.getDataMappingFieldAlias("fax")] == DBNull.Value))
                                customerAccountAddressRecord.fax = queryReader[dataExport.getDataMappingFieldAlias("fax")].ToString().Trim();
                            if (dataExport.exportFieldMap.ContainsKey("address1") && !(queryReader[dataExport.getDataMappingFieldAlias("address1")] == DBNull.Value))
                                customerAccountAddressRecord.address1 = queryReader[dataExport.getDataMappingFieldAlias("address1")].ToString().Trim();
                            if (dataExport.exportFieldMap.ContainsKey("address2") && !(queryReader[dataExport.getDataMappingFieldAlias("address2")] == DBNull.Value))
                                customerAccountAddressRecord.address2 = queryReader[dataExport.getDataMappingFieldAlias("address2")].ToString().Trim();
                            if (dataExport.exportFieldMap.ContainsKey("address3") && !(queryReader[dataExport.getDataMappingFieldAlias("address3")] == DBNull.Value))
                                customerAccountAddressRecord.address3 = queryReader[dataExport.getDataMappingFieldAlias("address3")].ToString().Trim();
                            if (dataExport.exportFieldMap.ContainsKey("region") && !(queryReader[dataExport.getDataMappingFieldAlias("region")] == DBNull.Value))
                                customerAccountAddressRecord.region = queryReader[dataExport.getDataMappingFieldAlias("region")].ToString().Trim();
                            if (dataExport.exportFieldMap.ContainsKey("country") && !(queryReader[dataExport.getDataMappingFieldAlias("country")] == DBNull.Value))
                                customerAccountAddressRecord.country = queryReader[dataExport.getDataMappingFieldAlias("country")].ToString().Trim();
                            if (dataExport.exportFieldMap.ContainsKey("postcode") && !(queryReader[dataExport.getDataMappingFieldAlias("postcode")] == DBNull.Value))
                                customerAccountAddressRecord.postcode = queryReader[dataExport.getDataMappingFieldAlias("postcode")].ToString().Trim();
                            if (dataExport.exportFieldMap.ContainsKey("freightCode") && !(queryReader[dataExport.getDataMappingFieldAlias("freightCode")] == DBNull.Value))
                                customerAccountAddressRecord.freightCode = queryReader[dataExport.getDataMappingFieldAlias("freightCode")].ToString().Trim();
                            // The flag is normalised to Y or N after trimming. Only an exact 'Y'
                            // is kept, and any other value such as 'y', '1' or 'Yes' becomes 'N'.
                            // An unmapped or DBNull flag is left unset rather than set to 'N'.
                            if (dataExport.exportFieldMap.ContainsKey("isDelivery") && !(queryReader[dataExport.getDataMappingFieldAlias("isDelivery")] == DBNull.Value))
                            {
                                customerAccountAddressRecord.isDelivery = queryReader[dataExport.getDataMappingFieldAlias("isDelivery")].ToString().Trim();
                                if (customerAccountAddressRecord.isDelivery != "Y")
                                    customerAccountAddressRecord.isDelivery = "N";
                            }
                            // Same Y/N normalisation as isDelivery, including leaving the value
                            // unset when unmapped or DBNull.
                            if (dataExport.exportFieldMap.ContainsKey("isPrimary") && !(queryReader[dataExport.getDataMappingFieldAlias("isPrimary")] == DBNull.Value))
                            {
                                customerAccountAddressRecord.isPrimary = queryReader[dataExport.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                                if (customerAccountAddressRecord.isPrimary != "Y")
                                    customerAccountAddressRecord.isPrimary = "N";
                            }

                            // Only rows that passed the keyAddressID check are added. Keys are not
                            // compared, so repeated rows in the result produce repeated records.
                            customerAccountAddressRecords.Add(customerAccountAddressRecord);
                        }
                    }

                    // Under the key dataFields, configs gets whatever generateColumnList builds
                    // from exportFieldMap. The list is built after the loop, so a reading error
                    // means configs are never created.
                    documentConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                    recordSuccess = true;

                    // The success message uses code 1 and carries the executed query text as its
                    // detail.
                    customerAccountAddresses.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception ex)
                {
                    // Query, read and column errors are reported with code 4 and the exception
                    // text. One example is an alias missing from the result set, which makes the
                    // reader's name indexer throw IndexOutOfRangeException. recordSuccess stays
                    // false, so no records are attached.
                    customerAccountAddresses.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 4, ex.Message, AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME);
                    customerAccountAddresses.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Reached after both success and a processing failure, because the inner catch
                // handles the exception rather than rethrowing it.
                databaseConnection.Close();
            }
            catch (Exception ex)
            {
                // Errors from the cast, the connection string or Open are reported with code 3 and
                // the exception text.
                customerAccountAddresses.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 3, ex.Message, AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME);
                customerAccountAddresses.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records and configs are attached only here. A failed read returns a document with
            // null dataRecords and configs, and an empty result set returns an empty array with
            // success.
            if (recordSuccess)
            {
                customerAccountAddresses.dataRecords = customerAccountAddressRecords.ToArray();
                customerAccountAddresses.configs = documentConfigs;

                customerAccountAddresses.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return customerAccountAddresses;
        }

        #endregion

        #region getCustomerAccountContacts

        /// <summary>
        /// Same connect, query, message and status flow as getCustomerAccountAddresses. Each row is
        /// handed to getESDContactRecord, which decides whether a contact record is added to the
        /// shared list.
        /// </summary>
        public static ESDocumentCustomerAccountContact getCustomerAccountContacts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            ESDocumentCustomerAccountContact customerAccountContacts = new ESDocumentCustomerAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 5, "", AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordContact> customerAccountContactRecords = new List<ESDRecordContact>();

            bool recordSuccess = false;

            Dictionary<string, string> documentConfigs = new Dictionary<string, string>();
            Dictionary<string, int> exportFieldMapIndex = new Dictionary<string, int>();

            try
            {
                AdaptorDataSourceMSSQLServer dataSourceMSSQLServer = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;

                SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder();
                connectionStringBuilder.DataSource = dataSourceMSSQLServer.dataSourceLocation;
                connectionStringBuilder.InitialCatalog = dataSourceMSSQLServer.dataSourceName;
                connectionStringBuilder.UserID = dataSourceMSSQLServer.dataSourceUserName;
                connectionStringBuilder.Password = dataSourceMSSQLServer.dataSourceUserPassword;

                SqlConnection databaseConnection = new SqlConnection(connectionStringBuilder.ConnectionString);
                databaseConnection.Open();

                try
                {
                    SqlCommand queryCommand = new SqlCommand(dataExport.builtDataQuery, databaseConnection);
                    SqlDataReader queryReader = queryCommand.ExecuteReader();

                    // Passing 47 selects the keyCustomerAccountID branch, so only rows with both a
                    // contact key and a non-blank customer account key become records.
                    while (queryReader.Read())
                        getESDContactRecord(dataExport, queryReader, 47, ref customerAccountContactRecords);

                    documentConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                    recordSuccess = true;

                    customerAccountContacts.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception ex)
                {
                    customerAccountContacts.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 4, ex.Message, AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME);
                    customerAccountContacts.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                databaseConnection.Close();
            }
            catch (Exception ex)
            {
                customerAccountContacts.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 3, ex.Message, AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME);
                customerAccountContacts.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (recordSuccess)
            {
                customerAccountContacts.dataRecords = customerAccountContactRecords.ToArray();
                customerAccountContacts.configs = documentConfigs;

                customerAccountContacts.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return customerAccountContacts;
        }

        #endregion

        #region getESDContactRecord

        /// <summary>
        /// Builds at most one contact from the reader's current row and appends it to contacts, so
        /// the caller must have called Read first. The record is kept only when keyContactID is
        /// mapped and non-null and the account key chosen by esdDocumentType is non-blank after
        /// trimming.
        /// </summary>
        private static void getESDContactRecord(AdaptorDataMapping dataExport, SqlDataReader queryReader, int esdDocumentType, ref List<ESDRecordContact> contacts)
        {
            ESDRecordContact contact = new ESDRecordContact();

            // Stays false for any esdDocumentType other than 47, 48 or 49, because the switch has
            // no default. Such a call never adds a record.
            bool recordEnabled = false;

            if (dataExport.exportFieldMap.ContainsKey("keyContactID") && !(queryReader[dataExport.getDataMappingFieldAlias("keyContactID")] == DBNull.Value))
            {
                contact.keyContactID = queryReader[dataExport.getDataMappingFieldAlias("keyContactID")].ToString().Trim();

                // Only one account key is read per call. For example, with 47, a row with
                // keyContactID 'C1' and keyCustomerAccountID '  ' trims to an empty string.
                // IsNullOrWhiteSpace is then true, recordEnabled stays false and the row is
                // dropped.
                switch (esdDocumentType)
                {
                    case 47:
                        if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && !(queryReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] == DBNull.Value))
                            contact.keyCustomerAccountID = queryReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim();
                        recordEnabled = !string.IsNullOrWhiteSpace(contact.keyCustomerAccountID);
                        break;
                    // 48 reads keySupplierAccountID and 49 reads keyLocationID, with the same
                    // non-blank rule. getCustomerAccountContacts passes only 47, so these branches
                    // are not reached from it.
                    case 48:
                        if (dataExport.exportFieldMap.ContainsKey("keySupplierAccountID") && !(queryReader[dataExport.getDataMappingFieldAlias("keySupplierAccountID")] == DBNull.Value))
                            contact.keySupplierAccountID = queryReader[dataExport.getDataMappingFieldAlias("keySupplierAccountID")].ToString().Trim();
                        recordEnabled = !string.IsNullOrWhiteSpace(contact.keySupplierAccountID);
                        break;
                    case 49:
                        if (dataExport.exportFieldMap.ContainsKey("keyLocationID") && !(queryReader[dataExport.getDataMappingFieldAlias("keyLocationID")] == DBNull.Value))
                            contact.keyLocationID = queryReader[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString().Trim();
                        recordEnabled = !string.IsNullOrWhiteSpace(contact.keyLocationID);
                        break;
                }
            }

            // keyContactID can be mapped yet hold only spaces, which Trim turns into an empty
            // string. This check drops such rows even when the account key is set.
            if (recordEnabled && !String.IsNullOrEmpty(contact.keyContactID))
            {
                // Optional fields are read only for accepted rows, using the same
                // mapped-and-not-DBNull rule and trimming. A rejected row therefore costs no
                // further column lookups.
                if (dataExport.exportFieldMap.ContainsKey("contactCode") && !(queryReader[dataExport.getDataMappingFieldAlias("contactCode")] == DBNull.Value))
                    contact.contactCode = queryReader[dataExport.getDataMappingFieldAlias("contactCode")].ToString().Trim();
                if (dataExport.exportFieldMap.ContainsKey("title") && !(queryReader[dataExport.getDataMappingFieldAlias("title")] == DBNull.Value))
                    contact.title = queryReader[dataExport.getDataMappingFieldAlias("title")].ToString().Trim();
                if (dataExport.exportFieldMap.ContainsKey("name1") && !(queryReader[dataExport.getDataMappingFieldAlias("name1")] == DBNull.Value))
                    contact.name1 = queryReader[dataExport.getDataMappingFieldAlias("name1")].ToString().Trim();
                if (dataExport.exportFieldMap.ContainsKey("name2") && !(queryReader[dataExport.getDataMappingFieldAlias("name2")] == DBNull.Value))
                    contact.name2 = queryReader[dataExport.getDataMappingFieldAlias("name2")].ToString().Trim();
                if (dataExport.exportFieldMap.ContainsKey("name3") && !(queryReader[dataExport.getDataMappingFieldAlias("name3")] == DBNull.Value))
                    contact.name3 = queryReader[dataExport.getDataMappingFieldAlias("name3")].ToString().Trim();
                if (dataExport.exportFieldMap.ContainsKey("email") && !(queryReader[dataExport.getDataMappingFieldAlias("email")] == DBNull.Value))
                    contact.email = queryReader[dataExport.getDataMappingFieldAlias("email")].ToString().Trim();
                if (dataExport.exportFieldMap.ContainsKey("phone1") && !(queryReader[dataExport.getDataMappingFieldAlias("phone1")] == DBNull.Value))
                    contact.phone1 = queryReader[dataExport.getDataMappingFieldAlias("phone1")].ToString().Trim();
                if (dataExport.exportFieldMap.ContainsKey("phone2") && !(queryReader[dataExport.getDataMappingFieldAlias("phone2")] == DBNull.Value))
                    contact.phone2 = queryReader[dataExport.getDataMappingFieldAlias("phone2")].ToString().Trim();
                if (dataExport.exportFieldMap.ContainsKey("phone3") && !(queryReader[dataExport.getDataMappingFieldAlias("phone3")] == DBNull.Value))
                    contact.phone3 = queryReader[dataExport.getDataMappingFieldAlias("phone3")].ToString().Trim();
                if (dataExport.exportFieldMap.ContainsKey("fax") && !(queryReader[dataExport.getDataMappingFieldAlias("fax")] == DBNull.Value))
                    contact.fax = queryReader[dataExport.getDataMappingFieldAlias("fax")].ToString().Trim();
                if (dataExport.exportFieldMap.ContainsKey("website") && !(queryReader[dataExport.getDataMappingFieldAlias("website")] == DBNull.Value))
                    contact.website = queryReader[dataExport.getDataMappingFieldAlias("website")].ToString().Trim();
                if (dataExport.exportFieldMap.ContainsKey("orgName") && !(queryReader[dataExport.getDataMappingFieldAlias("orgName")] == DBNull.Value))
                    contact.orgName = queryReader[dataExport.getDataMappingFieldAlias("orgName")].ToString().Trim();
                if (dataExport.exportFieldMap.ContainsKey("orgPosition") && !(queryReader[dataExport.getDataMappingFieldAlias("orgPosition")] == DBNull.Value))
                    contact.orgPosition = queryReader[dataExport.getDataMappingFieldAlias("orgPosition")].ToString().Trim();
                if (dataExport.exportFieldMap.ContainsKey("authCode") && !(queryReader[dataExport.getDataMappingFieldAlias("authCode")] == DBNull.Value))
                    contact.authCode = queryReader[dataExport.getDataMappingFieldAlias("authCode")].ToString().Trim();
                // isPrimary keeps only an exact 'Y', and any other non-null value becomes 'N'.
                // When the field is unmapped or DBNull, it is left unset.
                if (dataExport.exportFieldMap.ContainsKey("isPrimary") && !(queryReader[dataExport.getDataMappingFieldAlias("isPrimary")] == DBNull.Value))
                {
                    contact.isPrimary = queryReader[dataExport.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                    if (contact.isPrimary != "Y")
                        contact.isPrimary = "N";
                }

                // Appends to the caller's list, which getCustomerAccountContacts turns into the
                // document's array only after every row succeeds.
                contacts.Add(contact);
            }
        }

        #endregion
    }
}
