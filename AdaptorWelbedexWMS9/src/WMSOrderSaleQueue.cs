/*
 * Serialises as a root NewDataSet element with no namespace, grouping an order's header, lines,
 * tender and customer under the element names that the XmlElement attributes give.
 */
using System.Xml;
using System.Xml.Serialization;

namespace AdaptorWelbedexWMS9
{
    /// <summary>
    /// WMSOrderSaleQueue Class
    /// </summary>
    [XmlRoot(ElementName = "NewDataSet", Namespace = "")]
    public class WMSOrderSaleQueue
    {
        [System.Xml.Serialization.XmlElement("tREMOTETransHeader")]
        public WMSOrderSale orderSale;
        /// <summary>
        /// Each array item serialises as its own tREMOTETransSaleLines element, with no wrapping
        /// element around them.
        /// </summary>
        [System.Xml.Serialization.XmlElement("tREMOTETransSaleLines")]
        public WMSOrderSalesLine[] salesOrderLines;
        [System.Xml.Serialization.XmlElement("tREMOTETransSaleTenders")]
        public WMSOrderSalePayment orderSalesPayment;
        [System.Xml.Serialization.XmlElement("tREMOTETransCustomer")]
        public WMSOrderSaleCustomer orderSalesCustomer;
    }
}
