/*
 * Carries one order's customer contact details and ship-to address as plain string fields.
 */
using System.Xml.Serialization;

namespace AdaptorWelbedexWMS9
{
    /// <summary>
    /// WMSOrderSaleCustomer Class
    /// </summary>
    public class WMSOrderSaleCustomer
    {
        /// <summary>
        /// Every field starts as an empty string, so an unset value is never null.
        /// </summary>
        public string FaxNo = "";
        public string PhoneNo1 = "";
        public string PhoneNo2 = "";
        public string EmailAddress = "";
        public string ShipToName = "";
        public string ShipToAddress1 = "";
        public string ShipToAddress2 = "";
        public string ShipToSuburb = "";
        public string ShipToPostCode = "";
    }
}
