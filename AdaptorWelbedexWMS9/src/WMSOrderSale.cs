using System.Xml.Serialization;

namespace AdaptorWelbedexWMS9
{
    /// <summary>
    /// WMS Online Sales Order Class using tREMOTETransHeader
    /// </summary>
    public class WMSOrderSale
    {
        // Shipping Method
        public string ShippingMethod = "";
        /// <summary>
        /// Each field is a string serialized as an element named after the field, so renaming a
        /// field renames the XML element the warehouse system reads.
        /// </summary>
        public string MYOBCardName = "";

        // Company ID - WELBEDEX
        public string Company_id = "WELBEDEX";
        // Store Code
        public string StoreCode = "GENERAL";
        // Posting Date
        public string PostingDate = "";        
        // Transaction ID
        public string TransID = "";
        // Transaction date
        public string TransDate = "";
        /// <summary>
        /// Defaults here and below are sent as they are unless the caller overwrites them. An empty
        /// string still emits an empty element; only null omits it.
        /// </summary>
        public string ClosedYN = "N";
        public string ClosedBy = "";
        // S
        public string Saletype = "S";
        // F
        public string Status = "F";
        // Sales Person
        public string SalesPerson = "";
        // Customer ID
        public string CustomerID = "";
        public string CardIdentification = "";
        public string Till = "";
        public string OriginalSaleType = "";
        // Transaction time
        public string TransactionTime = "";
        // O
        public string VoidYN = "O";
        public string VoidedTransID = "";
        // N
        public string DeletedTransaction = "N";
        // Period
        public string Period = "";
        // Week No
        public string WeekNo = "";
        // Week Starting Date
        public string WeekStartDate = "";
        public string OriginalTransID = "";
        public string Notes = "";
        public string SaleNote = "";
        public string ShipNote = "";
        // Shipping Cost
        public string ShippingCost = "";
        /// <summary>
        /// Amounts are text, so the caller decides their format. This default uses four decimal
        /// places.
        /// </summary>
        public string Change = "0.0000";
        /// <summary>
        /// This default text is sent unchanged unless the caller replaces it.
        /// </summary>
        public string Special1 = "D1=D2=D3=D4=D5=D6=D7=";
        public string Special2 = "";
        public string Special3 = "";
        // N
        public string SalePriceByHost = "N";
        // FALSE
        public string SuppressKits = "FALSE";
    }
}
