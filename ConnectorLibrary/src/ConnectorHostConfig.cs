/*
 * Keeps the connector host's shared configuration in static fields and builds it from the local
 * database at localDataSourceLocation. It loads the host properties, then reads adaptor rows and
 * creates each adaptor class from its DLL by reflection. Loaded adaptors are indexed three ways:
 * by connector key, by "Basic " plus authentication key, and by adaptor ID. Recurring data export
 * jobs are then scheduled with Quartz. The expected order is to set localDataSourceLocation, call
 * loadConfig, call reloadAdaptors (which creates the dictionaries that every lookup relies on),
 * then call reloadScheduleDataExports. The other reload methods later change adaptors that are
 * already loaded, in place.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Quartz;

namespace ConnectorLibrary
{
    /// <summary>
    /// The class with handles the connector's host configuration and loads in the available accounting adaptors.
    /// </summary>
    public static class ConnectorHostConfig
    {
        /**
         * Contains the data file location from this connector host.
         */ 
        public static string localDataSourceLocation = "";

        /**
         * Holds an array of all connector UI callback objects.
         */ 
        public static List<object> ConnectorUICallback = new List<object>();

        /**
         * Holds a list of data mapping that are available for the connector to export bulk data.
         */ 
        public static Dictionary<string, AdaptorDataMapping> connectorExportList = new Dictionary<string, AdaptorDataMapping>();

        /// <summary>
        /// The list of accounting adaptors that are available for the connector host to use. Each adaptor must have a unique key otherwise an accounting adaptor will not be created. The key for the accounting adaptor can be used within a config file to specifically load a certain accounting adaptor
        /// </summary>
        private static Dictionary<string, Adaptor> accountingAdaptors;
        /// <summary>
        /// Index of loaded adaptors by ConnectorAdaptor_id. Like accountingAdaptors, it stays null
        /// until reloadAdaptors first runs, so ID lookups before then throw a
        /// NullReferenceException.
        /// </summary>
        private static Dictionary<int, Adaptor> adaptors;
        /// <summary>
        /// Filled by loadConnectorProperties, with one entry per selected connector_properties
        /// column, keyed by the column name.
        /// </summary>
        public static Dictionary<string, string> connectorProperties = new Dictionary<string, string>();
        /// <summary>
        /// Created lazily by the first reloadScheduleDataExports call and reused afterwards, so the
        /// same scheduler instance holds every export job.
        /// </summary>
        public static IScheduler connectorScheduler = null;

        /// <summary>
        /// Index of loaded adaptors keyed by "Basic " followed by the adaptor's authentication key,
        /// so a lookup string must carry the same prefix. Adaptors with a blank authentication key
        /// get no entry.
        /// </summary>
        private static Dictionary<string, Adaptor> authenticationAdaptors;

        public static readonly int CONNECTOR_TYPE_SAPB185 = 1;
        public static readonly int CONNECTOR_TYPE_ATTACHE7 = 2;
        public static readonly int CONNECTOR_TYPE_MYOBRM12 = 3;
        public static readonly int CONNECTOR_TYPE_MYOBPREM185 = 4;
        public static readonly int CONNECTOR_TYPE_ELLANOR29 = 5;
        public static readonly int CONNECTOR_TYPE_MYOBEXO86 = 6;
        public static readonly int CONNECTOR_TYPE_WELBEDEXWMS9 = 7;
        public static readonly int CONNECTOR_TYPE_GENERIC1 = 8;
        public static readonly int CONNECTOR_TYPE_MYOBACCOUNTRIGHT2016 = 9;
        public static readonly string HOST_VERSION = "1.29.3.3";
        /// <summary>
        /// Built once when the type is initialised by joining the prefix, HOST_VERSION and the
        /// platform suffix, so the user agent always follows the host version.
        /// </summary>
        public static readonly string CONNECTOR_HTTP_USER_AGENT = "Squizz-Connector/" + HOST_VERSION + " Windows";
        public const int EMAIL_TIMEOUT_SECONDS = 20;

        /// <summary>
        /// Opens the HTML document and body with inline styles. A message body is expected to sit
        /// between this header and EMAIL_FOOTER_HTML, optionally wrapped by the table header and
        /// table footer constants.
        /// </summary>
        public const string EMAIL_HEADER_HTML = @"<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd""><html><head><meta http-equiv=""Content-Type"" content=""text/html; charset=utf-8"" /><style>body{font-family: arial; font-size: 12px;}</style></head><body style=""margin: 0;padding: 0; background-color: #ececec; font-family: arial; font-size: 12px; text-align: justify;"">";
        public const string EMAIL_HEADER_HTML_TABLE = @"<table align=""center"" style=""background-color: #ffffff;"">";
        public const string EMAIL_HEADER_HTML_TABLE_FOOTER = "</table>";
        public const string EMAIL_FOOTER_HTML = "</body></html>";
        /// <summary>
        /// Gets the accounting adaptor that has been loaded in and identified with the specified accounting adaptor key.
        /// </summary>
        /// <param name="key">The key of the accounting adaptor that is loaded within the host.</param>
        /// <returns>The accounting adaptor, or null if no adaptor is loaded with the key.</returns>
        public static Adaptor getAccountingAdaptor(String key)
        {
            Adaptor result = null;
            // TryGetValue leaves result null when the key is absent. A null key throws
            // ArgumentNullException, and calling this before reloadAdaptors has created the
            // dictionary throws NullReferenceException.
            accountingAdaptors.TryGetValue(key, out result);
            return result;
        }


        /// <summary>
        /// Returns true only when the string is a key in accountingAdaptors, the same lookup
        /// getAccountingAdaptor uses, but without returning the adaptor.
        /// </summary>
        public static bool checkPassword(String key)
        {
            bool success = false;
            if (accountingAdaptors.ContainsKey(key))
            {
                success = true;
            }

            return success;
        }

        /// <summary>
        /// Looks up by the full stored key, so the argument must already include the "Basic "
        /// prefix that setAdaptor adds. For example, "Basic abc" finds the adaptor whose
        /// authentication key is "abc", while "abc" alone finds nothing.
        /// </summary>
        public static Adaptor tryGetAdaptor(String adaptorAuthorizationCredentials)
        {
            Adaptor result = null;
            authenticationAdaptors.TryGetValue(adaptorAuthorizationCredentials, out result);
            return result;
        }

        /// <summary>
        /// Looks up by adaptor ID in the adaptors dictionary and returns null when that ID is not
        /// loaded.
        /// </summary>
        public static Adaptor tryGetAdaptor(int adaptorID)
        {
            Adaptor result = null;
            adaptors.TryGetValue(adaptorID, out result);
            return result;
        }

        /// <summary>
        /// Loads the connector host configuration.
        /// </summary>
        /// <returns>boolean True or false indicating whether the connector properties have been loaded in within the connector host.</returns>
        public static bool loadConfig()
        {
            return loadConnectorProperties();
        }

        /// <summary>
        /// Reads the single connector_properties row with ID 1 and copies every column into
        /// connectorProperties as a string. It returns true only when exactly one row came back.
        /// </summary>
        public static bool loadConnectorProperties()
        {
            dbResult results = LocalDatabaseConnector.executeQuery("SELECT NetworkPort, EmailSMTP, EmailSMTPUser, EmailSMTPPass, EmailSMTPEnableSSL, EmailSMTPPort, EmailSMTPTimeoutSeconds, EmailFromAddress, EmailToAddress, EmailSubjectPrefix, SavedLogMessageTypes, BoardcastLogMessageTypes, NetworkHost, NetworkSecurityMode, NetworkSecurityThumbprint FROM connector_properties WHERE ConnectorProperties_id=1", ConnectorHostConfig.localDataSourceLocation);
            if (results.result)
            {
                if(results.resultSet.Rows.Count == 1)
                {
                    // Cleared only after a single row is confirmed, so a failed load keeps the
                    // previous properties. Clearing also matters because Add would throw on the
                    // column names already stored by an earlier load.
                    ConnectorHostConfig.connectorProperties.Clear();

                    for (int x = 0; x < results.resultSet.Columns.Count; x++)
                    {
                        // Each value is stored through ToString, so a database NULL (DBNull) is
                        // stored as an empty string, not as null.
                        ConnectorHostConfig.connectorProperties.Add(results.resultSet.Columns[x].ColumnName,results.resultSet.Rows[0][results.resultSet.Columns[x].ColumnName].ToString());
                    }
                    return true;
                }
                else
                {
                    // Reached whenever the row count is not exactly one, including when the query
                    // returns no rows.
                    MessageLogEvent.addMessage("Accounting Connector", "Unable to load connector properties", "More than one set of properties was returned from the database.", MessageLogEvent.ERROR_SEVERE);
                }
            }
            else
            {
                MessageLogEvent.addMessage("Accounting Connector", "Unable to load connector properties", results.message, MessageLogEvent.ERROR);
            }
            return false;
        }

        /// <summary>
        /// Gets the adaptors that will be loaded in from the connector's host database. An adaptor is returned if it can be found and if it can find the .NET assembly that houses the adaptor's functions
        /// </summary>
        /// <param name="connectorAdaptorID">The ID of the adaptor to get. 0 gets all adaptors.</param>
        /// <param name="adaptors">The adaptors that were created.</param>
        /// <returns>True if the adaptor data could be obtained from the database.</returns>
        public static bool getAdaptors(int connectorAdaptorID, out List<Adaptor> adaptors)
        {
            //First of all check the database state.
            bool success = true;

            // The out list is created before the query runs, so callers always get a list, even an
            // empty one, when the method returns false.
            adaptors = new List<Adaptor>();
            
            // The column order in this SELECT is what the numeric Rows[x][n] indexes below depend
            // on, so adding or reordering columns means renumbering them. An ID of 0 omits the
            // WHERE clause; for example, 7 appends " WHERE ConnectorAdaptor_id =7". The inner join
            // drops adaptors whose connector type row is missing.
            dbResult adaptorResult = LocalDatabaseConnector.executeQuery("SELECT ConnectorAdaptor_id, ConnectorKey, ClassName, DLLName, OosURI, OosNetworkPort, OosAdminUserLoginID, OosAdminUserPassword, OOSProjectKey, SendOrderEmail, LockImportedOrders, AdaptorName, EmailSMTP, EmailSMTPUser, EmailSMTPPass, EmailSMTPEnableSSL, EmailSMTPPort, EmailSMTPTimeoutSeconds, EmailFromAddress, EmailToAddress, EmailSubjectPrefix, LockImportedCustomerAccountPayments, SendCustomerAccountPaymentEmail, CustomerAccountPaymentsImportAutomatically, EcommerceSquizzAPIURL, EcommerceSquizzAPIPort, EcommerceSquizzOrgID, EcommerceSquizzAPIKey, EcommerceSquizzAPIPassword, EcommerceSquizzRepriceExportedSalesOrders, SendPurchaseOrderImportEmail, PurchaseOrdersImportAutomatically, AdaptorAuthenticationKey, SendSupplierInvoiceImportEmail, SupplierInvoicesImportAutomatically, LockImportedSupplierInvoices, LockImportedPurchaseOrders FROM connector_adaptor INNER JOIN connector_type ON (connector_type.connectorType_id = connector_adaptor.connectorType_id)" + (connectorAdaptorID != 0 ? " WHERE ConnectorAdaptor_id =" + connectorAdaptorID : ""), ConnectorHostConfig.localDataSourceLocation);
            if (adaptorResult.result)
            {
                for (int x = 0; x < adaptorResult.resultSet.Rows.Count; x++)
                {
                    // Column 2 is ClassName and column 3 is DLLName in the SELECT above.
                    String adaptorClassname = adaptorResult.resultSet.Rows[x][2].ToString();
                    String dllName = adaptorResult.resultSet.Rows[x][3].ToString();

                    if (adaptorClassname != null && dllName != null)
                    {
                        Type type = null;
                        //Try load the assembly and class from the dll file specified.
                        try
                        {
                            // The DLL is resolved relative to the application's base directory. A
                            // missing or unloadable file throws here, is logged at DEBUG level,
                            // and leaves type null.
                            System.Reflection.Assembly adaptorDll = System.Reflection.Assembly.LoadFile(AppDomain.CurrentDomain.BaseDirectory + dllName);
                            // Assembly.GetType returns null rather than throwing when the class
                            // name is not found, which leads to the ERROR_SEVERE log in the else
                            // branch below.
                            type = adaptorDll.GetType(adaptorClassname);
                        }
                        catch (Exception e)
                        {
                            MessageLogEvent.addMessage("Config Host Config", "Unable to load the assembly dll for the configured accounting connector.", e.Message, MessageLogEvent.DEBUG);
                        }

                        if (type != null)
                        {
                            String key = "";
                            try
                            {
                                // Overwrites the parameter with this row's ID, so later code in
                                // the loop uses each row's own ID even when the method was called
                                // with 0 for all adaptors.
                                connectorAdaptorID = Convert.ToInt32(adaptorResult.resultSet.Rows[x][0]);
                                key = adaptorResult.resultSet.Rows[x][1].ToString();
                                String oosURI = adaptorResult.resultSet.Rows[x][4].ToString();
                                String oosPort = adaptorResult.resultSet.Rows[x][5].ToString();
                                String oosAdminUser = adaptorResult.resultSet.Rows[x][6].ToString();
                                String oosAdminPass = adaptorResult.resultSet.Rows[x][7].ToString();
                                String oosProjectKey = adaptorResult.resultSet.Rows[x][8].ToString();
                                String sendEmailAlert = adaptorResult.resultSet.Rows[x][9].ToString();
                                String lockImportedOrders = adaptorResult.resultSet.Rows[x][10].ToString();
                                String adaptorName = adaptorResult.resultSet.Rows[x][11].ToString();
                                String emailSMTP = adaptorResult.resultSet.Rows[x][12].ToString();
                                String emailUser = adaptorResult.resultSet.Rows[x][13].ToString();
                                String emailPass = adaptorResult.resultSet.Rows[x][14].ToString();
                                String emailSMTPEnableSSL = adaptorResult.resultSet.Rows[x][15].ToString();
                                String emailSMTPPort = adaptorResult.resultSet.Rows[x][16].ToString();
                                String emailSMTPTimeoutSeconds = adaptorResult.resultSet.Rows[x][17].ToString();
                                String emailFromAddress = adaptorResult.resultSet.Rows[x][18].ToString();
                                String emailToAddress = adaptorResult.resultSet.Rows[x][19].ToString();
                                String emailSubjectPrefix = adaptorResult.resultSet.Rows[x][20].ToString();
                                String lockImportedCustomerAccountPayments = adaptorResult.resultSet.Rows[x][21].ToString();
                                String sendCustomerAccountPaymentEmail = adaptorResult.resultSet.Rows[x][22].ToString();
                                String customerAccountPaymentsImportAutomatically = adaptorResult.resultSet.Rows[x][23].ToString();
                                String ecommerceSquizzAPIUri = adaptorResult.resultSet.Rows[x][24].ToString();
                                String ecommerceSquizzAPIPort = adaptorResult.resultSet.Rows[x][25].ToString();
                                String ecommerceSquizzOrgID = adaptorResult.resultSet.Rows[x][26].ToString();
                                String ecommerceSquizzAPIKey = adaptorResult.resultSet.Rows[x][27].ToString();
                                String ecommerceSquizzAPIPassword = adaptorResult.resultSet.Rows[x][28].ToString();
                                String ecommerceSquizzRepriceExportedSalesOrders = adaptorResult.resultSet.Rows[x][29].ToString();
                                String sendPurchaseOrderImportEmail = adaptorResult.resultSet.Rows[x][30].ToString();
                                String purchaseOrdersImportAutomatically = adaptorResult.resultSet.Rows[x][31].ToString();
                                String adaptorAuthenticationKey = adaptorResult.resultSet.Rows[x][32].ToString();
                                String sendSupplierInvoiceImportEmail = adaptorResult.resultSet.Rows[x][33].ToString();
                                String supplierInvoicesImportAutomatically = adaptorResult.resultSet.Rows[x][34].ToString();
                                String lockImportedSupplierInvoices = adaptorResult.resultSet.Rows[x][35].ToString();
                                String lockImportedPurchaseOrders = adaptorResult.resultSet.Rows[x][36].ToString();

                                // Activator looks for a constructor taking (int, string). A
                                // missing constructor, or a type that is not an Adaptor (which
                                // makes the cast below fail), throws and is caught and logged
                                // below; the row is then skipped.
                                object type_instance = Activator.CreateInstance(type, new object[] { connectorAdaptorID, key });
                                Adaptor adaptor = ((Adaptor)type_instance);
                                // The ID and key are set again on the instance after construction,
                                // whatever the constructor did with them.
                                adaptor.connectorAdaptorID = connectorAdaptorID;
                                adaptor.connectorKey = key;
                                adaptor.adaptorName = adaptorName;
                                adaptor.sendSalesOrderImportEmail = sendEmailAlert;
                                // Only lockImportedOrders is normalised to "Y" or "N"; any value
                                // other than "Y", including empty, becomes "N". The other flags
                                // are copied as stored text.
                                adaptor.lockImportedOrders = lockImportedOrders == "Y" ? "Y" : "N";
                                adaptor.emailSMTP = emailSMTP;
                                adaptor.emailSMTPUser = emailUser;
                                adaptor.emailSMTPPass = emailPass;
                                adaptor.emailSMTPEnableSSL = emailSMTPEnableSSL;
                                adaptor.emailSMTPPort = emailSMTPPort;
                                adaptor.emailSMTPTimeoutSeconds = emailSMTPTimeoutSeconds;
                                adaptor.emailFromAddress = emailFromAddress;
                                adaptor.emailToAddress = emailToAddress;
                                adaptor.emailSubjectPrefix = emailSubjectPrefix;
                                adaptor.lockImportedCustomerAccountPayments = lockImportedCustomerAccountPayments;
                                adaptor.sendCustomerAccountPaymentEmail = sendCustomerAccountPaymentEmail;
                                adaptor.customerAccountPaymentsImportAutomatically = customerAccountPaymentsImportAutomatically;
                                adaptor.sendPurchaseOrderImportEmail = sendPurchaseOrderImportEmail;
                                adaptor.purchaseOrdersImportAutomatically = purchaseOrdersImportAutomatically;
                                adaptor.sendSupplierInvoiceImportEmail = sendSupplierInvoiceImportEmail;
                                adaptor.supplierInvoicesImportAutomatically = supplierInvoicesImportAutomatically;
                                adaptor.lockImportedSupplierInvoices = lockImportedSupplierInvoices;
                                adaptor.lockImportedPurchaseOrders = lockImportedPurchaseOrders;

                                adaptor.ecommerceSystems = new Dictionary<int, EcommerceSystem>();
                                // reloadAdaptorSettings compares and re-keys on the
                                // authenticationKey that results from this call.
                                adaptor.setAuthenticationKey(adaptorAuthenticationKey);
        
                                //We need to set the ecommerce system settings for the adaptor.
                                adaptor.dataMappingRoutes = new Dictionary<String, AdaptorDataMappingRoute>();
        
                                // Each adaptor gets its own four e-commerce system objects, keyed
                                // by the system ID constants. Only the first two receive settings
                                // from the row.
                                EcommerceSystemSYSAVIK sysavikSystem = new EcommerceSystemSYSAVIK();
                                sysavikSystem.updateSettings(oosURI, oosPort, oosAdminUser, oosAdminPass, oosProjectKey);
                                adaptor.ecommerceSystems.Add(EcommerceSystem.ECOMMERCE_SYSTEM_ID_SYSAVIK, sysavikSystem);
        
                                EcommerceSystemSquizz squizzSystem = new EcommerceSystemSquizz();
                                squizzSystem.updateSettings(ecommerceSquizzAPIUri, ecommerceSquizzAPIPort, ecommerceSquizzAPIKey, ecommerceSquizzAPIPassword, ecommerceSquizzOrgID, ecommerceSquizzRepriceExportedSalesOrders);
                                adaptor.ecommerceSystems.Add(EcommerceSystem.ECOMMERCE_SYSTEM_ID_SQUIZZ, squizzSystem);        

                                EcommerceSystemESDDataSet esdDataSetSystem = new EcommerceSystemESDDataSet();
                                adaptor.ecommerceSystems.Add(EcommerceSystem.ECOMMERCE_SYSTEM_ID_ESD_DATA_SET, esdDataSetSystem);

                                EcommerceSystemESDJSONFile esdJSONSystem = new EcommerceSystemESDJSONFile();
                                adaptor.ecommerceSystems.Add(EcommerceSystem.ECOMMERCE_SYSTEM_ID_ESD_JSON_FILE, esdJSONSystem);
         
                                // Only adaptors that were built completely reach the list. Rows
                                // that fail are logged and skipped, and success stays true.
                                adaptors.Add(adaptor);
                            }
                            catch (Exception e)
                            {
                                MessageLogEvent.addMessage("Config Host Config", "Could not create the adaptor instance, either assembly dll file is missing or does not have the class with the adaptor key:" + key, e.Message, MessageLogEvent.ERROR_SEVERE);
                            }
                        }
                        else
                        {
                            // Reached when the DLL could not be loaded or the class name was not
                            // found in it.
                            MessageLogEvent.addMessage("Config Host Config", "Unable to retreive the adaptor class name when loading the adaptor. This is either because the adaptor is not active or because we couldn't connect to the connector's database file", "", MessageLogEvent.ERROR_SEVERE);
                        }
                    }
                    else
                    {
                        MessageLogEvent.addMessage("Config Host Config", "No adaptors are active within the connector. Please set an adaptor for the connector.", "", MessageLogEvent.ERROR);
                    }
                }
            }
            else
            {
                // Only a failed query makes this method return false; failures of individual rows
                // do not.
                MessageLogEvent.addMessage("Config Host Config", "Unable to obtain adaptor data to load.", "Error: " + adaptorResult.message, MessageLogEvent.ERROR);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Re-reads one adaptor row and copies its settings onto the adaptor already loaded with
        /// that ID. This keeps every reference to the existing object valid instead of swapping in
        /// the new one. It returns false when the query fails, when exactly one adaptor is not
        /// built, or when the ID is not loaded. Data mapping routes and adaptor properties are not
        /// reloaded here.
        /// </summary>
        public static bool reloadAdaptorSettings(int connectorAdaptorID)
        {
            bool reloaded = false;
            List<Adaptor> newAdaptor;
            if (getAdaptors(connectorAdaptorID, out newAdaptor))
            {            
                // An ID of 0 would load every adaptor, so requiring exactly one result also
                // rejects that case, as well as an ID whose row or DLL failed to load.
                if ( newAdaptor.Count == 1 )
                {

                    foreach (Adaptor newAdaptorObject in newAdaptor)
                    {
                        Adaptor existingAdaptor;

                        if(adaptors.TryGetValue(connectorAdaptorID, out existingAdaptor ) )
                        {
                            if (existingAdaptor.connectorKey != newAdaptorObject.connectorKey)
                            {
                                // A changed connector key moves the existing object to the new
                                // key, so getAccountingAdaptor stops finding it under the old key.
                                if (accountingAdaptors.ContainsKey(existingAdaptor.connectorKey))
                                {
                                    accountingAdaptors.Remove(existingAdaptor.connectorKey);
                                }
                                // The indexer is used, so any adaptor already stored under the new
                                // key is replaced by this one in accountingAdaptors.
                                accountingAdaptors[newAdaptorObject.connectorKey] = existingAdaptor;
                            }
                            
                            if(existingAdaptor.authenticationKey != newAdaptorObject.authenticationKey)
                            {
                                // The authentication index is re-keyed the same way. The old
                                // "Basic " entry is removed first, and a new entry is added only
                                // for a non-blank key.
                                if (authenticationAdaptors.ContainsKey("Basic " + existingAdaptor.authenticationKey))
                                {
                                    authenticationAdaptors.Remove("Basic " + existingAdaptor.authenticationKey);
                                }

                                if (!String.IsNullOrWhiteSpace(newAdaptorObject.authenticationKey))
                                {
                                    // Add throws ArgumentException when another adaptor already
                                    // holds this authentication key, and nothing in this method
                                    // catches it.
                                    authenticationAdaptors.Add("Basic " + newAdaptorObject.authenticationKey, existingAdaptor);
                                }
                            }
                        
                            existingAdaptor.connectorAdaptorID = newAdaptorObject.connectorAdaptorID;
                            existingAdaptor.connectorKey = newAdaptorObject.connectorKey;
                            existingAdaptor.adaptorName = newAdaptorObject.adaptorName;
                            existingAdaptor.sendSalesOrderImportEmail = newAdaptorObject.sendSalesOrderImportEmail;
                            existingAdaptor.lockImportedOrders = newAdaptorObject.lockImportedOrders == "Y" ? "Y" : "N";
                            existingAdaptor.emailSMTP = newAdaptorObject.emailSMTP;
                            existingAdaptor.emailSMTPUser = newAdaptorObject.emailSMTPUser;
                            existingAdaptor.emailSMTPPass = newAdaptorObject.emailSMTPPass;
                            existingAdaptor.emailSMTPEnableSSL = newAdaptorObject.emailSMTPEnableSSL;
                            existingAdaptor.emailSMTPPort = newAdaptorObject.emailSMTPPort;
                            existingAdaptor.emailSMTPTimeoutSeconds = newAdaptorObject.emailSMTPTimeoutSeconds;
                            existingAdaptor.emailFromAddress = newAdaptorObject.emailFromAddress;
                            existingAdaptor.emailToAddress = newAdaptorObject.emailToAddress;
                            existingAdaptor.emailSubjectPrefix = newAdaptorObject.emailSubjectPrefix;
                            existingAdaptor.lockImportedCustomerAccountPayments = newAdaptorObject.lockImportedCustomerAccountPayments;
                            existingAdaptor.sendCustomerAccountPaymentEmail = newAdaptorObject.sendCustomerAccountPaymentEmail;
                            existingAdaptor.customerAccountPaymentsImportAutomatically = newAdaptorObject.customerAccountPaymentsImportAutomatically;
                            existingAdaptor.sendPurchaseOrderImportEmail = newAdaptorObject.sendPurchaseOrderImportEmail;
                            existingAdaptor.purchaseOrdersImportAutomatically = newAdaptorObject.purchaseOrdersImportAutomatically;
                            existingAdaptor.sendSupplierInvoiceImportEmail = newAdaptorObject.sendSupplierInvoiceImportEmail;
                            existingAdaptor.supplierInvoicesImportAutomatically = newAdaptorObject.supplierInvoicesImportAutomatically;
                            existingAdaptor.lockImportedSupplierInvoices = newAdaptorObject.lockImportedSupplierInvoices;
                            existingAdaptor.lockImportedPurchaseOrders = newAdaptorObject.lockImportedPurchaseOrders;
                            existingAdaptor.authenticationKey = newAdaptorObject.authenticationKey;
                            // Clears the old e-commerce dictionary before replacing it, so any
                            // code still holding that dictionary object sees it empty instead of
                            // stale settings.
                            existingAdaptor.ecommerceSystems.Clear();
                            existingAdaptor.ecommerceSystems  = newAdaptorObject.ecommerceSystems;
                            reloaded = true;
                        }
                    }
                }
            }
            return reloaded;
        }

        /// <summary>
        /// Reloads the adaptors into the host from any changes that it's previously aware of.
        /// </summary>
        public static bool reloadAdaptors()
        {
            // The new adaptors are fetched before anything is cleared, so a database failure
            // leaves the previously loaded adaptors in place.
            List<Adaptor> accountingAdaptorsToLoad;
            //First of all check the database state.
            if (getAdaptors(0, out accountingAdaptorsToLoad))
            {
                // Existing dictionaries are cleared rather than replaced, so the same dictionary
                // objects are kept across reloads.
                if (accountingAdaptors != null)
                {
                    accountingAdaptors.Clear();
                }
                else
                {
                    accountingAdaptors = new Dictionary<String, Adaptor>();
                }

                if (authenticationAdaptors != null)
                {
                    authenticationAdaptors.Clear();
                }
                else
                {
                    authenticationAdaptors = new Dictionary<String, Adaptor>();
                }

                if( adaptors != null )
                {
                    adaptors.Clear();
                }
                else
                {
                    adaptors = new Dictionary<int, Adaptor>();
                }

                // Data mappings for every adaptor are fetched in one call (IDs 0 and 0) and then
                // picked per adaptor by ID. An adaptor with no entry gets null, which loadAdaptor
                // passes to loadAdaptorProperties.
                Dictionary<int, Dictionary<String, AdaptorDataMapping>> adaptorDataMappings = AdaptorDataMapping.getAdaptorsDataMappings(localDataSourceLocation, 0, 0, false);

                foreach (Adaptor adaptor in accountingAdaptorsToLoad)
                {
                    Dictionary<String, AdaptorDataMapping> adaptorDataMapping = null;
                    adaptorDataMappings.TryGetValue(adaptor.connectorAdaptorID, out adaptorDataMapping);
                    // A failure for one adaptor is logged and the loop continues, so this method
                    // still returns true as long as the adaptor query succeeded.
                    if (loadAdaptor(adaptor.connectorAdaptorID, adaptor, adaptorDataMapping))
                    {
                    }
                    else
                    {
                        MessageLogEvent.addMessage("Config Host Config", "Unable to (re)load adaptors with key " + adaptor.connectorKey + " into the connector.", "", MessageLogEvent.ERROR);
                    }
                }
            }
            else
            {
                // Returning false here skips clearing the dictionaries, so the last successful set
                // stays loaded.
                MessageLogEvent.addMessage("Config Host Config", "Unable to (re)load adaptors into the connector.", "Try restarting the Connector service and make the Connector's database isn't being locked by another process.", MessageLogEvent.ERROR_SEVERE);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Loads an adaptor into the host with its data mapping routes and data mappings.
        /// </summary>
        /// <param name="connectorAdaptorID">The ID of the adaptor that the host should load.</param>
        /// <param name="adaptor">The accounting adaptor that the host should load.</param>
        /// <param name="adaptorDataMappings">The data mappings of the adaptor.</param>
        /// <returns>True if the adaptor has been loaded.</returns>
        public static bool loadAdaptor(int connectorAdaptorID, Adaptor adaptor, Dictionary<String, AdaptorDataMapping> adaptorDataMappings )
        {
            MessageLogEvent.addMessage("Config Host Config", "Attempting to load the adaptor with the key:" + adaptor.connectorKey + ".", "", MessageLogEvent.DEBUG);
            // Routes are loaded before registration, so the adaptor already has its routes when it
            // becomes visible through the lookup dictionaries.
            adaptor.dataMappingRoutes = AdaptorDataMappingRoute.getAdaptorDataMappingRoutes(connectorAdaptorID, localDataSourceLocation);
            // With update false, setAdaptor uses Add. A second adaptor with the same key or
            // authentication key is refused, and a second adaptor with the same ID throws
            // ArgumentException, which is not caught here.
            if (setAdaptor(adaptor, adaptor.connectorKey, false, adaptor.authenticationKey, connectorAdaptorID))
            {
                // The adaptor stays registered in the dictionaries even when its properties fail
                // to load, but the method then returns false.
                if(adaptor.loadAdaptorProperties(adaptorDataMappings))
                {                
                    MessageLogEvent.addMessage("Config Host Config", "The adaptor has been loaded with the key:" + adaptor.connectorKey, "", MessageLogEvent.DEBUG);
                    return true;
                }
                else
                {
                    MessageLogEvent.addMessage("Config Host Config", "Could not load in the properties of the adaptor.", "The properties failed to load after setting up the adaptor with the key:" + adaptor.connectorKey, MessageLogEvent.ERROR_SEVERE);
                }
            }
            else
            {
                MessageLogEvent.addMessage("Config Host Config", "Could not set the adaptor.", "The adaptor failed to be set as the active adaptor with the key:" + adaptor.connectorKey, MessageLogEvent.ERROR_SEVERE );
            }
            return false;
        }

        /// <summary>
        /// Sets the adaptor within the connector host dictionary
        /// </summary>
        /// <param name="adaptor">The adaptor to set</param>
        /// <param name="adaptorKey">The adaptor key used for identification purposes</param>
        /// <param name="update">Whether an accounting adapter is being updated</param>
        /// <param name="authenticationKey">The authentication key to store the string</param>
        /// <returns></returns>
        private static bool setAdaptor(Adaptor adaptor, String adaptorKey, bool update, String authenticationKey, int adaptorID)
        {
            // Refuses to register while accountingAdaptors is still null (before reloadAdaptors),
            // or when the adaptor or key is null. authenticationAdaptors and adaptors are created
            // alongside it in reloadAdaptors and are not checked separately.
            if (accountingAdaptors != null && adaptor != null && adaptorKey != null)
            {
                // For a new registration (update false), a connector key that is already taken, or
                // a non-blank authentication key that is already taken, rejects the adaptor before
                // any dictionary is changed.
                if (!update && (accountingAdaptors.ContainsKey(adaptorKey) || (!String.IsNullOrWhiteSpace(authenticationKey) && authenticationAdaptors.ContainsKey("Basic " + authenticationKey))))
                {
                    return false;
                }

                // When update is true and the key exists, the entry is overwritten. Otherwise Add
                // is used, which the check above has made safe for the connector key.
                if(update && accountingAdaptors.ContainsKey( adaptorKey ) )
                {
                    accountingAdaptors[adaptorKey] = adaptor;
                }
                else
                {
                    accountingAdaptors.Add(adaptorKey, adaptor);
                }
                
                // The ID index is not part of the duplicate check above, so Add throws on a
                // repeated ID when update is false.
                if (update && adaptors.ContainsKey(adaptorID))
                {
                    adaptors[adaptorID] = adaptor;
                }
                else
                {
                    adaptors.Add(adaptorID, adaptor);
                }

                // Adaptors with a blank authentication key are reachable only by connector key or
                // ID, never through tryGetAdaptor(string).
                if (!String.IsNullOrWhiteSpace( authenticationKey ) )
                {
                    if (update && authenticationAdaptors.ContainsKey("Basic " + authenticationKey))
                    {
                        authenticationAdaptors["Basic " + authenticationKey] = adaptor;
                    }
                    else
                    {
                        authenticationAdaptors.Add("Basic " + authenticationKey, adaptor);
                    }
                }

                return true;
            }
            return false;
        }


        /// <summary>
        /// Rebuilds every enabled export schedule as a Quartz job with a repeating simple trigger,
        /// then starts the scheduler. Jobs are cleared first so that schedule IDs can be registered
        /// again. A database failure or any exception during the pass makes it return false.
        /// </summary>
        public static bool reloadScheduleDataExports()
        {
            MessageLogEvent.addMessage("Config Host Config", "Attempting to reload connector scheduler.", "", MessageLogEvent.DEBUG);
            bool success = false;
            //We need to look up the table to find out what is scheduled


            //Get dynamic properties from the database and set them.
            dbResult adaptorScheduleExports = LocalDatabaseConnector.executeQuery("SELECT AdaptorScheduleExport_id, connector_adaptor.ConnectorKey, data_mapping.DataMappingName, adaptor_schedule_export.ConnectorAdaptor_id AS adaptorID, NextStartDate, NextStartTime, ResetWhenDateMisses, SchedulePeriod, SchedulePeriodInterval, AdaptorRoutine_id, SendEmailNotification, DataTransferMode, EcommerceSystem_id, ConnectorESDDataSetID FROM adaptor_schedule_export INNER JOIN data_mapping ON (data_mapping.DataMapping_id = adaptor_schedule_export.ExportType_id) INNER JOIN connector_adaptor ON (adaptor_schedule_export.ConnectorAdaptor_id = connector_adaptor.ConnectorAdaptor_id) WHERE Enabled='Y'", localDataSourceLocation);
            if (adaptorScheduleExports.result)
            {
                try
                {
                    if (connectorScheduler != null)
                    {
                        //Clear the scheduler to avoid scheduling a new job twice using the same schedule ID.
                        connectorScheduler.Clear().Wait();
                    }
                    else
                    {
                        ISchedulerFactory schedulerFactory = new Quartz.Impl.StdSchedulerFactory();
                        // GetScheduler is asynchronous and .Result blocks until it completes. The
                        // listener is attached only when the scheduler is first created, so
                        // repeated reloads do not add duplicate listeners.
                        connectorScheduler = schedulerFactory.GetScheduler().Result;
                        AdaptorDataSchedulerListener adaptorDataSchedulerListener = new AdaptorDataSchedulerListener();

                        connectorScheduler.ListenerManager.AddSchedulerListener(adaptorDataSchedulerListener);
                    }
                    
                    foreach (DataRow databaseRow in adaptorScheduleExports.resultSet.Rows)
                    {
                        //The start date of the job.
                        string nextStartDate = databaseRow[4].ToString();

                        //The start time of the job.
                        string nextStartTime = databaseRow[5].ToString();

                        //How to calculate the next schedule date based off the current one if the date is missed.
                        String schedulePeriod = databaseRow[7].ToString();

                        string connectorKey = databaseRow[1].ToString();
                        // The Convert.ToInt32 calls on the next lines throw on NULL or non-numeric
                        // values. That exception is caught at the end of the method and aborts
                        // scheduling for this row and all rows after it.
                        int scheduleID = Convert.ToInt32(databaseRow[0]);
                        
                        int scheduleInterval = Convert.ToInt32(databaseRow[8]);

                        bool scheduleExport = true;
                        // Default start time, only kept when date parsing fails, in which case
                        // scheduleExport is already false.
                        DateTimeOffset startAt = DateTimeOffset.Now;
                        DateTime scheduleDate;

                        int adaptorRoutineID = -1;
        
                       String sendEmailNotification = databaseRow["SendEmailNotification"].ToString();
                       String dataTransferMode = databaseRow["DataTransferMode"].ToString();
                       int ecommerceSystemID = Convert.ToInt32(databaseRow["EcommerceSystem_id"].ToString());
                       int connectorESDDataSetID = Convert.ToInt32(databaseRow["ConnectorESDDataSetID"].ToString());

                        // A NULL routine ID leaves adaptorRoutineID at -1, and -1 is what is
                        // passed to the job.
                        if (!(databaseRow["AdaptorRoutine_id"] is System.DBNull))
                        {
                            adaptorRoutineID = Convert.ToInt32(databaseRow["AdaptorRoutine_id"]);
                        }

                        //We need to calculate the date the export is to start at. if the date is missed it needs to be aligned eventually calculate a new date to start at.
                        if (DateTime.TryParseExact(nextStartDate + " " + nextStartTime, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out scheduleDate))
                        {
                            //The schedule date has been missed. This needs to be automatically readjusted for the next schedule time.
                            if (scheduleDate < DateTime.Now)
                            {
                                // Missed schedules are moved forward only when ResetWhenDateMisses
                                // is "Y". Any other value disables the export.
                                if (databaseRow[6].ToString() == "Y")
                                {
                                    //If it's an hour the job is to be rescheduled. A reschedule date must be calculated 1 hour after. 
                                    if (schedulePeriod == "HOUR")
                                    {      
                                        //This is the scheduled task has missed and the expected completion date has been exceeded. It has to be adjusted so that the schedule is now booking the scheduled task to the be done at the following hour.
                                        scheduleDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, scheduleDate.Minute, scheduleDate.Second);
                                        // Example: stored time 09:15:30 with the clock at 14:40
                                        // becomes 14:15:30 and then 15:15:30. The result is always
                                        // later than now, and the interval is not used for this
                                        // step.
                                        scheduleDate = scheduleDate.AddHours(1);
                                    }
                                    else if (schedulePeriod == "MINUTE")
                                    {
                                        //This is the scheduled task has missed and the expected completion date has been exceeded. It has to be adjusted so that the schedule is now booking the scheduled task to the be done at the following minute with the interval that allows it to do it within the time expectation.
                                        scheduleDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, scheduleDate.Second);
                                        // Example: stored second 10, interval 5, clock at 14:40:50
                                        // gives 14:40:10 and then 14:45:10. With an interval of 0
                                        // the result can stay in the past.
                                        scheduleDate = scheduleDate.AddMinutes(scheduleInterval);
                                    }
                                    else
                                    {
                                        //Figure out what the next schedule runs this should have happened.
                                        while (scheduleInterval > 0 && scheduleDate < DateTime.Now)
                                        {
                                            // Runs for DAY and for any other period value.
                                            // Example: a stored 08:00 start three days ago with
                                            // interval 2 becomes one day ago, then 08:00 tomorrow.
                                            // The interval > 0 guard stops an endless loop for 0
                                            // or negative intervals.
                                            scheduleDate = new DateTime(scheduleDate.Year, scheduleDate.Month, scheduleDate.Day, scheduleDate.Hour, scheduleDate.Minute, scheduleDate.Second);
                                            scheduleDate = scheduleDate.AddDays(scheduleInterval);
                                        }
                                    }
                                }
                                else
                                {
                                    //Because the schedule date is in the past the job cannot be run again.
                                    scheduleExport = false;
                                }
                            }

                            //The schedule date is the local time of the site the schedule is to be run at.
                            scheduleDate = DateTime.SpecifyKind(scheduleDate, DateTimeKind.Local);

                            // Because the kind is Local, the cast applies the machine's current
                            // UTC offset to the wall-clock time.
                            startAt = (DateTimeOffset)scheduleDate;
                        }
                        else
                        {
                            // Both parts must match "yyyy-MM-dd HH:mm:ss" exactly, joined by one
                            // space, or the export is not scheduled.
                            scheduleExport = false;
                        }

                        //We can't schedule a job that doesn't have one of the periods supported below.
                        if (schedulePeriod != "MINUTE" && schedulePeriod != "HOUR" && schedulePeriod != "DAY")
                        {
                            // Unsupported periods are rejected here, after the date adjustment
                            // above, so they never reach the trigger builder.
                            scheduleExport = false;
                        }

                        if (scheduleExport)
                        {
                            // Job and trigger names include the schedule ID, so each schedule row
                            // gets its own job and trigger. The group name includes the adaptor
                            // ID, which groups the jobs by adaptor.
                            string jobKey = "dataExportJob" + scheduleID;
                            string jobGroup = "adaptorGroup" + databaseRow[3];
                            string triggerKey = "dataExportTrigger" + scheduleID;

                            IJobDetail job = JobBuilder.Create<AdaptorDataExporter>()
                                .WithIdentity(jobKey, jobGroup)
                                .Build();

                            // The AdaptorDataExporter job reads its settings from these JobDataMap
                            // entries by name. IDs are stored as strings, while the e-commerce
                            // system and data set IDs are stored as ints.
                            job.JobDataMap.Put("adaptorKey", connectorKey);
                            job.JobDataMap.Put("exportType", databaseRow[2].ToString());
                            job.JobDataMap.Put("adaptorScheduleExportID", scheduleID.ToString());
                            job.JobDataMap.Put("adaptorRoutineID", adaptorRoutineID.ToString());
                            job.JobDataMap.Put("sendEmailNotification", sendEmailNotification);
                            job.JobDataMap.Put("dataTransferMode", dataTransferMode);
                            job.JobDataMap.Put("ecommerceSystemID", ecommerceSystemID);
                            job.JobDataMap.Put("connectorESDDataSetID", connectorESDDataSetID);

                            TriggerBuilder triggerBuilder = TriggerBuilder.Create();
                            triggerBuilder.WithIdentity(triggerKey, jobGroup);
                            triggerBuilder.StartAt(startAt);

                            if (schedulePeriod == "MINUTE")
                            {
                                triggerBuilder.WithSimpleSchedule(x => x.WithIntervalInMinutes(scheduleInterval).RepeatForever());
                            }
                            else if (schedulePeriod == "HOUR")
                            {
                                triggerBuilder.WithSimpleSchedule(x => x.WithIntervalInHours(scheduleInterval).RepeatForever());
                            }
                            else if (schedulePeriod == "DAY")
                            {
                                // Days are converted to hours. For example, an interval of 2
                                // becomes a fixed 48-hour repeat after the first run at startAt.
                                triggerBuilder.WithSimpleSchedule(x => x.WithIntervalInHours(scheduleInterval*24).RepeatForever());
                            }

                            ISimpleTrigger trigger = (ISimpleTrigger)triggerBuilder.Build();

                            // ScheduleJob returns the first fire time. Its DateTime part drops the
                            // offset and is used only for the log line below.
                            scheduleDate = connectorScheduler.ScheduleJob(job, trigger).Result.DateTime;

                            string date = scheduleDate.ToString("yyyy-MM-dd HH:mm:ss");
                            MessageLogEvent.addMessage("Config Host Config", "Accounting adaptor data export: " + scheduleID + " has been scheduled", "Adaptor: " + connectorKey + "Export Schedule ID:" + scheduleID + " Scheduled time: " + date + " Routine ID: " + adaptorRoutineID, MessageLogEvent.DEBUG);
                        }
                        else
                        {
                            MessageLogEvent.addMessage("Config Host Config", "Accounting adaptor data export: " + scheduleID + " could not be scheduled", "Adaptor: " + connectorKey + "Export Schedule ID:" + scheduleID + " Routine ID: " + adaptorRoutineID, MessageLogEvent.ERROR);
                        }
                    }

                    // and start it off
                    connectorScheduler.Start().Wait();
                    success = true;
                    MessageLogEvent.addMessage("Config Host Config", "Connector scheduler has been started.", "", MessageLogEvent.DEBUG);
                }
                catch (Exception exception)
                {
                    success = false;
                    MessageLogEvent.addMessage("Config Host Config", "Unable to schedule account adaptor data exports due to an error.", exception.Message, MessageLogEvent.ERROR_SEVERE);
                }
            }
            else
            {
                MessageLogEvent.addMessage("Config Host Config", "Unable to schedule account adaptor data exports due to a database error.", adaptorScheduleExports.message, MessageLogEvent.ERROR_SEVERE);
            }
            return success;
        }

        /// <summary>
        /// Reloads the data mapping routes of an adaptor that is currently loaded into the connector from the database.
        /// </summary>
        /// <param name="adaptorID">The ID of the adaptor whose data mapping routes are to be reloaded.</param>
        /// <returns>True if the adaptor was found and its routes reloaded</returns>
        public static bool reloadAdaptorDataRouting(int adaptorID)
        {
            bool success = false;

            Adaptor adaptor = null;
            if (adaptors.TryGetValue(adaptorID, out adaptor))
            {
                adaptor.dataMappingRoutes = AdaptorDataMappingRoute.getAdaptorDataMappingRoutes(adaptorID, localDataSourceLocation);
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Reloads the adaptor data mapping to an adaptor loaded in the service
        /// </summary>
        /// <param name="adaptorID">Adaptor that we are reloading the data mappings for</param>
        /// <param name="adaptorDataMappingID">The ID of the data mapping</param>
        /// <returns></returns>
        public static bool reloadAdaptorDataMapping(int adaptorID, int adaptorDataMappingID)
        {
            bool success = false;
            String failureReason = "";

            Adaptor adaptor = null;
            if (adaptors.TryGetValue(adaptorID, out adaptor))
            {
                Dictionary<int, Dictionary<String, AdaptorDataMapping>> adaptorDataMappings = AdaptorDataMapping.getAdaptorsDataMappings(localDataSourceLocation, adaptorID, adaptorDataMappingID, false);
                if (adaptorDataMappings.Count > 0)
                {
                    KeyValuePair<int, Dictionary<String, AdaptorDataMapping>> setAdaptor = adaptorDataMappings.First();
                    if (setAdaptor.Value.Count > 0)
                    {                       
                        KeyValuePair<String, AdaptorDataMapping> adaptorDataMapping = setAdaptor.Value.First();
                        if (adaptor.reloadAdaptorDataMapping(adaptorDataMapping.Key, adaptorDataMapping.Value))
                        {    
                            MessageLogEvent.addMessage("Config Host Config", "The adaptor's data mapping has been reloaded with the key:" + adaptor.connectorKey, "", MessageLogEvent.DEBUG);
                            success = true;
                        }
                        else
                        {
                            failureReason = "data adaptor failed to reload the data mapping into memory";
                        }
                    }
                    else
                    {
                        failureReason = "data adaptor failed to find the data mapping to reload";
                    }
                }
                else
                {
                    failureReason = "data adaptor failed to load any data mappings";
                }
            }
            else
            {
                failureReason = "data adaptor failed to be found";
            }

            if (!success)
            {
                MessageLogEvent.addMessage("Config Host Config", "Could not reload the data mapping of the adaptor.", "The data mapping failed to reload for the adaptor with the key:" + (adaptor != null ? adaptor.connectorKey : adaptorID.ToString()) + " Error: " + failureReason, MessageLogEvent.ERROR_SEVERE);
            }
            return success;
        }

        /// <summary>
        /// Gets the connector database the current version.
        /// </summary>
        /// <param name="localDatabaseFile">Name of the local database file</param>
        /// <returns></returns>
        public static String getConnectorDBVersion(String localDatabaseFile)
        {
            String versionNumber = "";
            dbResult versionResults = LocalDatabaseConnector.executeQuery("SELECT ConnectorVersion FROM connector_properties", localDatabaseFile);
            if (versionResults.result)
            {
                // Returns the ConnectorVersion from the first row and first column of the query. A
                // failed query leaves the empty string. Because it takes the file path as an
                // argument, it does not depend on localDataSourceLocation being set.
                versionNumber = versionResults.resultSet.Rows[0][0].ToString();
            }
            return versionNumber;
        }
    }
}
