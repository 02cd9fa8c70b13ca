/*
 * Plain data carrier pairing a promotion ID with its unit price excluding tax.
 */
using ConnectorLibrary;

namespace AdaptorMYOBRM12
{
    public class PricingProductPromotion
    {
        public int promotionID;
        public decimal unitPriceExTax;
    }
}
