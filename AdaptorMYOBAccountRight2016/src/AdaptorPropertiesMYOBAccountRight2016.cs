/*
 * Loads one connector adaptor's settings row from the local database into a string-keyed map and
 * serves lookups from it. The map starts empty and is replaced as a whole only after every column
 * has been read, so loadAdaptorProperties must succeed before getAdaptorProperty returns anything
 * but an empty string. Text columns are kept as strings, some with doubled backslashes collapsed,
 * and numeric columns are normalized to integer strings. Failures are logged and reported as
 * false, except for exception types other than invalid casts, which leave the method.
 */
using System;
using System.Collections.Generic;
using ConnectorLibrary;

namespace AdaptorMYOBAccountRight2016
{
    /// <summary>
    /// Stores the connector settings to connect to the accounting system.
    /// </summary>
    public class AdaptorPropertiesMYOBAccountRight2016
    {
        /// <summary>
        /// Starts empty and is swapped for a fully populated map on a successful load; lookups
        /// before that, or after a failed first load, fall through to the empty-string default.
        /// </summary>
        Dictionary<string, string> properties = new Dictionary<string, string>();

        /// <summary>
        /// Returns a property for use by the connector.
        /// </summary>
        /// <param name="propertyName">Name of property</param>
        /// <returns>Returns a string value.</returns>
        public string getAdaptorProperty(string propertyName)
        {
            // A missing key yields "" rather than an exception, so callers cannot tell an unknown
            // name from a stored empty value. A null name makes ContainsKey throw
            // ArgumentNullException.
            if (properties.ContainsKey(propertyName))
            {
                return properties[propertyName];
            }
            else
                return "";
        }

        /// <summary>
        /// Loads in the properties for the connector.
        /// </summary>
        /// <returns>Returns false if a error has occured.</returns>
        public bool loadAdaptorProperties(int connectorAdaptorID)
        {
            // The column list fixes the set of values read below, and each one is read back by the
            // same name. The join and WHERE clause limit the result to rows for the given adaptor
            // id.
            String SQLQuery = "SELECT `AccountRightAPIURI`,`OrdersImportAutomatically`,`AccountRightCompanyFileGUID`,`AccountRightUserName`,`AccountRightUserPassword`,`MYOBDeveloperKey`,`OrderCategory`,`OrderDeliveryStatus`,`OrdersDisplayTaxInclusive`,`SetPaymentTerms`,`PaymentTermsRule`,`PaymentTermsDiscountDays`,`PaymentTermsDueDays`,`PaymentTermsEarlyDiscount`,`PaymentTermsLateCharge`,`SalesOrderSalesRepPrefix`,`SalesOrderSalesRepCommentShow`,`SalesOrderEcommerceUserPrefix`,`SalesOrderEcommerceUserCommentShow`,`SalesOrderFreightSurchargeCode`,`SalesOrderImportSaleStatus`,`DepositGLAccount`, `UseOrderProductDesc`, `OrderDescriptionPrefix`, `PODescriptionPrefix`, `POPurchaserPrefix`, `POPurchaserCommentShow`, `POEcommerceUserPrefix`, `POEcommerceUserCommentShow`, `POImportPurchaseStatus`, `POFreightSurchargeCode`, `POSetPaymentTerms`, `POPaymentTermsRule`, `POPaymentTermsDiscountDays`, `POPaymentTermsDueDays`, `POPaymentTermsEarlyDiscount`, `POCategory`, `POUseOrderProductDesc`, `PODisplayTaxInclusive`, `PODeliveryStatus`, `OrderLineTextProductUID`, `TaxcodeTaxFreeUID`, `AccountRightEnvironment`, `CloudOAuthRefreshToken`, `CloudAppRedirectURL`, `MYOBDeveloperPass`, `CloudAuthenticationURI`, `PaymentGLAccountDespositType` FROM adaptor_properties_MYOBAccountRight2016 INNER JOIN connector_adaptor ON (connector_adaptor.connectorAdaptor_id = adaptor_properties_MYOBAccountRight2016.connectorAdaptor_id) WHERE connector_adaptor.ConnectorAdaptor_id = " + connectorAdaptorID;

            // The query text is logged at debug level before it runs, which shows exactly what was
            // asked for when the row is not found.
            MessageLogEvent.addMessage("MYOBAccountRight2016 Connector Properties", "Attempting to get connector properties for local database.", SQLQuery, MessageLogEvent.DEBUG);

            // Runs against the local data source configured for the host; dr.result reports
            // whether the query itself ran, separately from how many rows came back.
            ConnectorLibrary.dbResult dr = ConnectorLibrary.LocalDatabaseConnector.executeQuery(SQLQuery, ConnectorLibrary.ConnectorHostConfig.localDataSourceLocation);

            // Built in a separate map so a failure partway through the reads leaves the previously
            // loaded properties untouched.
            Dictionary<string, string> dbProperties = new Dictionary<string, string>();

            if (dr.result)
            {
                // Exactly one row is required; zero rows or more than one both fall to the else
                // branch and return false.
                if (dr.resultSet.Rows.Count == 1)
                {
                    // Only InvalidCastException is handled. A DBNull in a text column fails the
                    // (String) cast, and a DBNull in a numeric column fails Convert.ToInt32 the
                    // same way, so any null column aborts the load. Other exception types leave
                    // the method.
                    try
                    {
                        // Doubled backslashes are collapsed to single ones for the API URI,
                        // company file GUID, user name, password and developer key; for example a
                        // stored C:\\Data becomes C:\Data. The other text columns are copied as
                        // they stand.
                        dbProperties.Add("AccountRightAPIURI", ((String)dr.resultSet.Rows[0]["AccountRightAPIURI"]).Replace(@"\\", @"\"));
                        // Each key is the column name itself, so callers of getAdaptorProperty
                        // look values up by the names in the query above; Add throws on a
                        // duplicate key, so each name can appear only once in this list.
                        dbProperties.Add("OrdersImportAutomatically", ((String)dr.resultSet.Rows[0]["OrdersImportAutomatically"]));
                        dbProperties.Add("AccountRightCompanyFileGUID", ((String)dr.resultSet.Rows[0]["AccountRightCompanyFileGUID"]).Replace(@"\\", @"\"));
                        dbProperties.Add("AccountRightUserName", ((String)dr.resultSet.Rows[0]["AccountRightUserName"]).Replace(@"\\", @"\"));
                        dbProperties.Add("AccountRightUserPassword", ((String)dr.resultSet.Rows[0]["AccountRightUserPassword"]).Replace(@"\\", @"\"));
                        dbProperties.Add("MYOBDeveloperKey", ((String)dr.resultSet.Rows[0]["MYOBDeveloperKey"]).Replace(@"\\", @"\"));
                        dbProperties.Add("OrderCategory", ((String)dr.resultSet.Rows[0]["OrderCategory"]));
                        dbProperties.Add("OrderDeliveryStatus", ((String)dr.resultSet.Rows[0]["OrderDeliveryStatus"]));
                        dbProperties.Add("OrdersDisplayTaxInclusive", ((String)dr.resultSet.Rows[0]["OrdersDisplayTaxInclusive"]));
                        dbProperties.Add("SetPaymentTerms", ((String)dr.resultSet.Rows[0]["SetPaymentTerms"]));
                        // Numeric terms columns go through Convert.ToInt32 and back to a string,
                        // so a stored 30 is held as "30" and callers must parse it again if they
                        // need a number.
                        dbProperties.Add("PaymentTermsRule", Convert.ToInt32(dr.resultSet.Rows[0]["PaymentTermsRule"]).ToString());
                        dbProperties.Add("PaymentTermsDiscountDays", Convert.ToInt32(dr.resultSet.Rows[0]["PaymentTermsDiscountDays"]).ToString());
                        dbProperties.Add("PaymentTermsDueDays", Convert.ToInt32(dr.resultSet.Rows[0]["PaymentTermsDueDays"]).ToString());
                        dbProperties.Add("PaymentTermsEarlyDiscount", Convert.ToInt32(dr.resultSet.Rows[0]["PaymentTermsEarlyDiscount"]).ToString());
                        dbProperties.Add("PaymentTermsLateCharge", Convert.ToInt32(dr.resultSet.Rows[0]["PaymentTermsLateCharge"]).ToString());
                        dbProperties.Add("SalesOrderSalesRepPrefix", ((String)dr.resultSet.Rows[0]["SalesOrderSalesRepPrefix"]));
                        dbProperties.Add("SalesOrderSalesRepCommentShow", ((String)dr.resultSet.Rows[0]["SalesOrderSalesRepCommentShow"]));
                        dbProperties.Add("SalesOrderEcommerceUserPrefix", ((String)dr.resultSet.Rows[0]["SalesOrderEcommerceUserPrefix"]));
                        dbProperties.Add("SalesOrderEcommerceUserCommentShow", ((String)dr.resultSet.Rows[0]["SalesOrderEcommerceUserCommentShow"]));
                        dbProperties.Add("SalesOrderFreightSurchargeCode", ((String)dr.resultSet.Rows[0]["SalesOrderFreightSurchargeCode"]));
                        dbProperties.Add("SalesOrderImportSaleStatus", ((String)dr.resultSet.Rows[0]["SalesOrderImportSaleStatus"]));
                        dbProperties.Add("DepositGLAccount", ((String)dr.resultSet.Rows[0]["DepositGLAccount"]));
                        dbProperties.Add("UseOrderProductDesc", ((String)dr.resultSet.Rows[0]["UseOrderProductDesc"]));
                        dbProperties.Add("OrderDescriptionPrefix", ((String)dr.resultSet.Rows[0]["OrderDescriptionPrefix"]));
                        dbProperties.Add("PODescriptionPrefix", ((String)dr.resultSet.Rows[0]["PODescriptionPrefix"]));
                        dbProperties.Add("POPurchaserPrefix", ((String)dr.resultSet.Rows[0]["POPurchaserPrefix"]));
                        dbProperties.Add("POPurchaserCommentShow", ((String)dr.resultSet.Rows[0]["POPurchaserCommentShow"]));
                        dbProperties.Add("POEcommerceUserPrefix", ((String)dr.resultSet.Rows[0]["POEcommerceUserPrefix"]));
                        dbProperties.Add("POEcommerceUserCommentShow", ((String)dr.resultSet.Rows[0]["POEcommerceUserCommentShow"]));
                        dbProperties.Add("POImportPurchaseStatus", ((String)dr.resultSet.Rows[0]["POImportPurchaseStatus"]));
                        dbProperties.Add("POFreightSurchargeCode", ((String)dr.resultSet.Rows[0]["POFreightSurchargeCode"]));
                        dbProperties.Add("POSetPaymentTerms", ((String)dr.resultSet.Rows[0]["POSetPaymentTerms"]));
                        // The purchase order terms columns get the same integer-to-string
                        // treatment as the sales order ones above.
                        dbProperties.Add("POPaymentTermsRule", Convert.ToInt32(dr.resultSet.Rows[0]["POPaymentTermsRule"]).ToString());
                        dbProperties.Add("POPaymentTermsDiscountDays", Convert.ToInt32(dr.resultSet.Rows[0]["POPaymentTermsDiscountDays"]).ToString());
                        dbProperties.Add("POPaymentTermsDueDays", Convert.ToInt32(dr.resultSet.Rows[0]["POPaymentTermsDueDays"]).ToString());
                        dbProperties.Add("POPaymentTermsEarlyDiscount", Convert.ToInt32(dr.resultSet.Rows[0]["POPaymentTermsEarlyDiscount"]).ToString());
                        dbProperties.Add("POCategory", ((String)dr.resultSet.Rows[0]["POCategory"]));
                        dbProperties.Add("POUseOrderProductDesc", ((String)dr.resultSet.Rows[0]["POUseOrderProductDesc"]));
                        dbProperties.Add("PODisplayTaxInclusive", ((String)dr.resultSet.Rows[0]["PODisplayTaxInclusive"]));
                        dbProperties.Add("PODeliveryStatus", ((String)dr.resultSet.Rows[0]["PODeliveryStatus"]));
                        dbProperties.Add("OrderLineTextProductUID", ((String)dr.resultSet.Rows[0]["OrderLineTextProductUID"]));
                        dbProperties.Add("TaxcodeTaxFreeUID", ((String)dr.resultSet.Rows[0]["TaxcodeTaxFreeUID"]));
                        dbProperties.Add("AccountRightEnvironment", ((String)dr.resultSet.Rows[0]["AccountRightEnvironment"]));
                        dbProperties.Add("CloudOAuthRefreshToken", ((String)dr.resultSet.Rows[0]["CloudOAuthRefreshToken"]));
                        dbProperties.Add("CloudAppRedirectURL", ((String)dr.resultSet.Rows[0]["CloudAppRedirectURL"]));
                        dbProperties.Add("MYOBDeveloperPass", ((String)dr.resultSet.Rows[0]["MYOBDeveloperPass"]));
                        dbProperties.Add("CloudAuthenticationURI", ((String)dr.resultSet.Rows[0]["CloudAuthenticationURI"]));
                        dbProperties.Add("PaymentGLAccountDespositType", ((String)dr.resultSet.Rows[0]["PaymentGLAccountDespositType"]));

                        /* Add to properties. */
                        properties = dbProperties;

                        MessageLogEvent.addMessage("MYOBAccountRight2016 Connector Properties", "Connector properties loaded.", "", MessageLogEvent.DEBUG);

                        // True is returned only here, after every key has been added and the new
                        // map has replaced the old one.
                        return true;
                    }
                    catch (InvalidCastException icex)
                    {
                        // The cast error text goes into the log details and control falls through
                        // to the final return false.
                        MessageLogEvent.addMessage("MYOBAccountRight2016 Connector Properties", "An error has occurred whilst trying to load in the connector credentials.", icex.Message, MessageLogEvent.ERROR_SEVERE);
                    }
                }
                else
                {
                    // Reached when the query ran but did not return exactly one row for this
                    // adaptor id.
                    MessageLogEvent.addMessage("MYOBAccountRight2016 Connector Properties", "An error has occurred whilst trying to load in the connector credentials.", "The connector credentials could not be found most likely due to a installation or upgrade issue.", MessageLogEvent.ERROR_SEVERE);
                } 
            }
            else
            {
                // The database layer's own message is logged as the details, keeping the cause of
                // the query failure.
                MessageLogEvent.addMessage("MYOBAccountRight2016 Connector Properties", "An error has occurred whilst trying to load in the connector credentials.", dr.message, MessageLogEvent.ERROR_SEVERE);
            }
            // Every failure path ends here, with the properties map left as it was before the
            // call.
            return false;
        }
    }
}
