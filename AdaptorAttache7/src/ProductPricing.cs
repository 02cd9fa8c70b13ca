/*
 * Holds one product's pricing inputs for special-price rules: six level prices picked by the
 * characters '1' to '6', three discount percentages for disc codes 1 to 3, unit and last cost, and
 * a discount flag.
 */
using EcommerceStandardsDocuments;

namespace AdaptorAttache7
{
    public class ProductPricing
    {

        public string keyProductID { get; set; }
        public double price1 { get; set; }
        public double price2 { get; set; }
        public double price3 { get; set; }
        public double price4 { get; set; }
        public double price5 { get; set; }
        public double price6 { get; set; }
        public double discount1 { get; set; }
        public double discount2 { get; set; }
        public double discount3 { get; set; }
        public double unitCost { get; set; }
        public double lastCost { get; set; }
        /// <summary>
        /// Rule discounts apply to this product only when this is exactly "1".
        /// </summary>
        public string allowDiscounting { get; set; }
    }
}
