/*
 * Loads one adaptor's settings from the local connector database and serves them as string lookups
 * by name. loadAdaptorProperties selects a fixed list of columns for the given adaptor ID and
 * converts each value to a string. Only when every value converts does it swap the new set into
 * the shared dictionary. getAdaptorProperty reads that dictionary, so it returns an empty string
 * for every name until a load has succeeded. Each load attempt and each failure is reported
 * through MessageLogEvent.
 */
using ConnectorLibrary;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace AdaptorEllanor29
{
    public class AdaptorPropertiesEllanor29
    {
        /// <summary>
        /// Holds the last fully loaded set of settings, keyed by the column names used in
        /// loadAdaptorProperties; it starts empty and is only replaced as a whole.
        /// </summary>
        private Dictionary<String, String> properties = new Dictionary<String, String>();

        /// <summary>
        /// Looks up a setting by its exact, case-sensitive column name, such as "orderMode".
        /// </summary>
        public string getAdaptorProperty(String propertyName)
        {
            if (this.properties.ContainsKey(propertyName))
            {
                return this.properties[propertyName];
            }

            // An unknown name and a stored empty value both come back as "", so callers cannot
            // tell them apart.
            return "";
        }

        /// <summary>
        /// Returns true only when exactly one row was found and every column converted; on false
        /// the previous settings stay in place.
        /// </summary>
        public bool loadAdaptorProperties(int connectorAdaptorID)
        {
            // The ID is an int, so it is concatenated straight into the WHERE clause; the join to
            // connector_adaptor means an adaptor with no matching properties row yields zero rows.
            String SQLCommand = "SELECT `OrdersImportAutomatically`,`DataSourceName`,`DataSourceUser`,`DataSourcePass`,`DocumentFolderLocationXCBL3PO`,`DocumentFolderLocationXCBL3Invoice`,`DocumentXCBL3InvoicePostURL`,`DocumentXCBL3InvoicePostUser`,`DocumentXCBL3InvoicePostPass`, `orderAllowBackorder`, `orderDataConnectFileType`, `orderMode`, `multiWarehousing`, `dataConnectReceipt`, `orderAddLinePrices`, `orderPricesTaxFormat`, `dataConnectFileFullPath`, `CompanyBusinessNumber`, `CompanyCurrencyISOCode`, `CompanyAccountingCode`, `CompanyName`, `DocumentXCBL3InvoiceTaxCategoryCode`, `DocumentXCBL3InvoiceTaxCode`, `DocumentXCBL3InvoiceTaxRate`, `ProductPricingStoredFor`, `ExportContractProductPricing`, `ExportCategoryDiscountMatrixProductPricing`, `GetProductPOStockArrivalDates`, `ProductPOStockArrivalFromDateTime`, `ProductPOStockArrivalWebField`, `ProductPOStockArrivalDateFormat`, `OrderSalePaymentCommentLineShow`, `OrderSaleSurchargeLinesShow`, `OrderSaleRoundingRecalculate`, `OrderSaleRoundingDecimalPlaces`, `AccountEnquiryInvoiceLineReferenceLineCodeField`, `AccountEnquiryRecordLineIsUnitPriceIncTax`, `GroupContractCategoryDiscountPricing` FROM adaptor_properties_Ellanor29 INNER JOIN connector_adaptor ON (connector_adaptor.connectorAdaptor_id = adaptor_properties_Ellanor29.connectorAdaptor_id) WHERE connector_adaptor.ConnectorAdaptor_id = " + connectorAdaptorID;

            // The full query text is written to the debug log before it runs.
            MessageLogEvent.addMessage("Ellanor29 Connector Properties", "Attempting to get adaptor properties from the Connector database.", SQLCommand, MessageLogEvent.DEBUG);

            // result.result reports whether the query ran; result.message carries the reason when
            // it did not.
            dbResult result = LocalDatabaseConnector.executeQuery(SQLCommand, ConnectorHostConfig.localDataSourceLocation);

            // The local dictionary shadows the field so a load that fails partway never leaves the
            // field half filled.
            Dictionary<String, String> properties = new Dictionary<String, String>();

            if (result.result)
            {
                // Zero rows (missing setup) and several rows (ambiguous setup) are both treated as
                // failure.
                if (result.resultSet.Rows.Count == 1)
                {
                    try {
                        // Replace turns each doubled backslash into a single one, so a stored
                        // value such as C:\\Data becomes C:\Data; only this first group of columns
                        // gets that treatment.
                        properties.Add("OrdersImportAutomatically", ((String)result.resultSet.Rows[0]["OrdersImportAutomatically"]).Replace("\\\\", "\\"));
                        properties.Add("DataSourceName", ((String)result.resultSet.Rows[0]["DataSourceName"]).Replace("\\\\", "\\"));
                        properties.Add("DataSourceUser", ((String)result.resultSet.Rows[0]["DataSourceUser"]).Replace("\\\\", "\\"));
                        properties.Add("DataSourcePass", ((String)result.resultSet.Rows[0]["DataSourcePass"]).Replace("\\\\", "\\"));
                        properties.Add("DocumentFolderLocationXCBL3PO", ((String)result.resultSet.Rows[0]["DocumentFolderLocationXCBL3PO"]).Replace("\\\\", "\\"));
                        properties.Add("DocumentFolderLocationXCBL3Invoice", ((String)result.resultSet.Rows[0]["DocumentFolderLocationXCBL3Invoice"]).Replace("\\\\", "\\"));
                        properties.Add("DocumentXCBL3InvoicePostURL", ((String)result.resultSet.Rows[0]["DocumentXCBL3InvoicePostURL"]).Replace("\\\\", "\\"));
                        properties.Add("DocumentXCBL3InvoicePostUser", ((String)result.resultSet.Rows[0]["DocumentXCBL3InvoicePostUser"]).Replace("\\\\", "\\"));
                        properties.Add("DocumentXCBL3InvoicePostPass", ((String)result.resultSet.Rows[0]["DocumentXCBL3InvoicePostPass"]).Replace("\\\\", "\\"));
                        properties.Add("orderAllowBackorder", ((String)result.resultSet.Rows[0]["orderAllowBackorder"]).Replace("\\\\", "\\"));
                        properties.Add("orderDataConnectFileType", ((String)result.resultSet.Rows[0]["orderDataConnectFileType"]).Replace("\\\\", "\\"));
                        properties.Add("orderMode", ((String)result.resultSet.Rows[0]["orderMode"]).Replace("\\\\", "\\"));
                        properties.Add("multiWarehousing", ((String)result.resultSet.Rows[0]["multiWarehousing"]).Replace("\\\\", "\\"));
                        properties.Add("dataConnectReceipt", ((String)result.resultSet.Rows[0]["dataConnectReceipt"]).Replace("\\\\", "\\"));
                        properties.Add("orderAddLinePrices", ((String)result.resultSet.Rows[0]["orderAddLinePrices"]).Replace("\\\\", "\\"));
                        properties.Add("orderPricesTaxFormat", ((String)result.resultSet.Rows[0]["orderPricesTaxFormat"]).Replace("\\\\", "\\"));
                        properties.Add("dataConnectFileFullPath", ((String)result.resultSet.Rows[0]["dataConnectFileFullPath"]).Replace("\\\\", "\\"));
                        // From here the values are stored as read; a direct (String) cast throws
                        // InvalidCastException on a database NULL or a non-text value, which
                        // aborts the whole load.
                        properties.Add("CompanyBusinessNumber", (String)result.resultSet.Rows[0]["CompanyBusinessNumber"]);
                        properties.Add("CompanyCurrencyISOCode", (String)result.resultSet.Rows[0]["CompanyCurrencyISOCode"]);
                        properties.Add("CompanyAccountingCode", (String)result.resultSet.Rows[0]["CompanyAccountingCode"]);
                        properties.Add("CompanyName", (String)result.resultSet.Rows[0]["CompanyName"]);
                        properties.Add("DocumentXCBL3InvoiceTaxCategoryCode", (String)result.resultSet.Rows[0]["DocumentXCBL3InvoiceTaxCategoryCode"]);
                        properties.Add("DocumentXCBL3InvoiceTaxCode", (String)result.resultSet.Rows[0]["DocumentXCBL3InvoiceTaxCode"]);
                        // The tax rate is stored as a number and turned back into text with the
                        // current culture, so 10.5 may read "10,5" on a machine using a comma
                        // decimal separator.
                        properties.Add("DocumentXCBL3InvoiceTaxRate", Convert.ToDouble(result.resultSet.Rows[0]["DocumentXCBL3InvoiceTaxRate"]).ToString());
                        properties.Add("ProductPricingStoredFor", (String)result.resultSet.Rows[0]["ProductPricingStoredFor"]);
                        properties.Add("ExportContractProductPricing", (String)result.resultSet.Rows[0]["ExportContractProductPricing"]);
                        properties.Add("ExportCategoryDiscountMatrixProductPricing", (String)result.resultSet.Rows[0]["ExportCategoryDiscountMatrixProductPricing"]);
                        properties.Add("GetProductPOStockArrivalDates", (String)result.resultSet.Rows[0]["GetProductPOStockArrivalDates"]);
                        // Converted through Int32, so a stored value like "12" becomes "12"; a
                        // NULL here also throws InvalidCastException.
                        properties.Add("ProductPOStockArrivalFromDateTime", Convert.ToInt32(result.resultSet.Rows[0]["ProductPOStockArrivalFromDateTime"]).ToString());
                        properties.Add("ProductPOStockArrivalWebField", (String)result.resultSet.Rows[0]["ProductPOStockArrivalWebField"]);
                        properties.Add("ProductPOStockArrivalDateFormat", (String)result.resultSet.Rows[0]["ProductPOStockArrivalDateFormat"]);
                        properties.Add("OrderSalePaymentCommentLineShow", (String)result.resultSet.Rows[0]["OrderSalePaymentCommentLineShow"]);
                        properties.Add("OrderSaleSurchargeLinesShow", (String)result.resultSet.Rows[0]["OrderSaleSurchargeLinesShow"]);
                        properties.Add("OrderSaleRoundingRecalculate", (String)result.resultSet.Rows[0]["OrderSaleRoundingRecalculate"]);
                        // Convert.ToString tolerates NULL, turning DBNull into "", so these two
                        // columns never fail the load.
                        properties.Add("OrderSaleRoundingDecimalPlaces", Convert.ToString(result.resultSet.Rows[0]["OrderSaleRoundingDecimalPlaces"]));
                        properties.Add("AccountEnquiryInvoiceLineReferenceLineCodeField", Convert.ToString(result.resultSet.Rows[0]["AccountEnquiryInvoiceLineReferenceLineCodeField"]));
                        properties.Add("AccountEnquiryRecordLineIsUnitPriceIncTax", (String)result.resultSet.Rows[0]["AccountEnquiryRecordLineIsUnitPriceIncTax"]);
                        properties.Add("GroupContractCategoryDiscountPricing", (String)result.resultSet.Rows[0]["GroupContractCategoryDiscountPricing"]); 

                        // All the keys were added without error, so the complete set replaces the
                        // field in one step.
                        this.properties = properties;

                        MessageLogEvent.addMessage("Ellanor29 Connector Properties", "Connector properties loaded.", "", MessageLogEvent.DEBUG);

                        return true;
                    }
                    catch (InvalidCastException ex)
                    {
                        // Only InvalidCastException is caught here; other exceptions, such as a
                        // column missing from the result, propagate to the caller.
                        MessageLogEvent.addMessage("Ellanor29 Connector Properties", "An error has occurred whilst trying to load in the adaptor credentials.", ex.Message, MessageLogEvent.ERROR_SEVERE);
                    }
                }
                else
                {
                    // Reached when the query succeeded but returned zero rows or more than one.
                    MessageLogEvent.addMessage("Ellanor29 Connector Properties", "An error has occurred whilst trying to load in the adaptor credentials.", "The adaptor credentials could not be found most likely due to a installation or upgrade issue.", MessageLogEvent.ERROR_SEVERE);
                }
            }
            else
            {
                // Reached when the query itself failed; the database's own message is logged as
                // the detail.
                MessageLogEvent.addMessage("Ellanor29 Connector Properties", "An error has occurred whilst trying to load in the adaptor credentials.", result.message, MessageLogEvent.ERROR_SEVERE);
            }

            // Every failure path falls through to here, leaving this.properties unchanged.
            return false;
        }
    }
}
