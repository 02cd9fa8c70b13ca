/*
 * Holds one discount rule: a code, a type, an amount, a category and the product IDs it covers.
 */
using System.Collections.Generic;

namespace AdaptorEllanor29
{
    public class ProductCategoryPricingDiscountMatrix
    {

        /// <summary>
        /// Each type constant stores a character's int code, so discountType can be set to one of
        /// these values.
        /// </summary>
        public static int DISCOUNT_TYPE_PERCENTAGE = 'P'; //80
        public static int DISCOUNT_TYPE_DOLLAR = 'D'; //68
        public static int DISCOUNT_TYPE_CENT = 'C'; //67
        public static int DISCOUNT_TYPE_PER_PACKET = 'A'; //65
        public static int DISCOUNT_TYPE_PERCENTAGE_OF_ORDER = 'X'; //88

        public string discountMatrixCode { get; set; }

        public int discountType { get; set; }

        public decimal discountAmount { get; set; }

        public string discountCategory { get; set; }

        public List<string> productIDs { get; set; }
    }
}
