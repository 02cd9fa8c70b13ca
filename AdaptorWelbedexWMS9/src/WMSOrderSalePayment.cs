/*
 * Records a single tender of an order, with every value stored as a string that defaults to empty.
 */
using System.Xml.Serialization;

namespace AdaptorWelbedexWMS9
{
    /// <summary>
    /// WMSOrderSalePayment Class
    /// </summary>
    public class WMSOrderSalePayment
    {
        public string TenderType = "";
        public string TenderAmount = "";
        public string TenderLine = "";
    }
}
