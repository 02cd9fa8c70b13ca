using System.Xml.Serialization;

namespace AdaptorWelbedexWMS9
{
    /// <summary>
    /// WMS Online Sales Order Lines Class using tREMOTETransSaleLines
    /// </summary>
    public class WMSOrderSalesLine
    {
        // Company ID - WELBEDEX
        public string Company_ID = "";
        // Store Code
        public string StoreCode = "";
        // Posting Date
        public string PostingDate = "";
        // Transaction ID
        public string TransID = "";
        // SaleLine No
        public string SaleLineNo = "";
        // SKU
        public string SKU = "";
        // Sale Quantity
        public string SaleQty = "";
        // UnitQty
        public string SaleUnitQty = "1";
        // Unit Retail Amount
        public string SaleUnitAmountIncTax = "";
        // Unit : Sales - GST
        public string SaleUnitAmountExcTax = "";
        // Unit : GST
        public string SaleTaxUnitAmount = "";
        // Sales Tax Rate
        public string SaleTaxRate = "";
        // Unit : Discount amount if sale
        public string SaleUnitDiscount = "";
        // Sales Person assiociated with the Sale Line - Only M1 Enabled	
        public string SalesPerson = "";        
        // Manufacturers Recommeded Retail Price
        public string SaleRRP = "";
        // SKU Description
        public string SKUDescription = "";
        // Currency Code
        public string CurrencyCode = "";
        /// <summary>
        /// Field names become element names under each tREMOTETransSaleLines record, so keep their
        /// spelling.
        /// </summary>
        public string HOSKU = "";
        // Unit : Cost = Default to zero if unknown
        public string Cost = "";
        /// <summary>
        /// Unlike the header, Company_ID and StoreCode default to empty here. The caller must copy
        /// them from the header, or the lines go out blank.
        /// </summary>
        public string ItemID = "";
        public string TaxCode = "";
        /// <summary>
        /// Quantities and amounts are strings, so numeric format and rounding are set wherever they
        /// are filled in.
        /// </summary>
        public string LineNote = "";
        // N
        public string SalePriceByHost = "N";
    }
}
