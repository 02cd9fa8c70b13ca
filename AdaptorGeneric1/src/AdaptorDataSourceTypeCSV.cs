/*
 * Declares string constants that tag each row kind, in two parallel sets: one for orders and one
 * for invoices. Most kinds come as a pair of a header code and a data code, where the header code
 * is the data code with H in front, such as HS and S, or HPD and PD.
 */
using System.CodeDom;
namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeCSV
    {
        /// <summary>
        /// The top-level pair breaks that pattern, with H as a suffix, so OH pairs with O.
        /// </summary>
        public const string ORDER_ROW_HEADER = "OH";
        public const string ORDER_ROW = "O";
        public const string ORDER_ROW_LINE_HEADER_TEXT = "HLT";
        public const string ORDER_ROW_LINE_TYPE_TEXT = "T";
        public const string ORDER_ROW_LINE = "L";
        /// <summary>
        /// Tax codes append T to the base code, as LT from L, ST from S and HST from HS.
        /// </summary>
        public const string ORDER_ROW_LINE_TAX = "LT";
        public const string ORDER_ROW_LINE_HEADER = "HL";
        public const string ORDER_ROW_LINE_HEADER_TAX = "HLT";
        /// <summary>
        /// The attribute profile and attribute codes follow the same prefix pattern: HLAP with LAP,
        /// and HLA with LA.
        /// </summary>
        public const string ORDER_ROW_LINE_HEADER_ATTRIBUTE_PROFILE = "HLAP";
        public const string ORDER_ROW_LINE_ATTRIBUTE_PROFILE = "LAP";
        public const string ORDER_ROW_LINE_HEADER_ATTRIBUTE = "HLA";
        public const string ORDER_ROW_LINE_ATTRIBUTE = "LA";
        public const string ORDER_ROW_PAYMENT_HEADER = "HP";
        public const string ORDER_ROW_PAYMENT = "P";
        public const string ORDER_ROW_SURCHARGE_HEADER = "HS";
        public const string ORDER_ROW_SURCHARGE = "S";
        public const string ORDER_ROW_SURCHARGE_HEADER_TAX = "HST";
        public const string ORDER_ROW_SURCHARGE_TAX = "ST";
        public const string ORDER_ROW_PRODUCT_DELIVERY_HEADER = "HPD";
        public const string ORDER_ROW_PRODUCT_DELIVERY = "PD";


        /// <summary>
        /// Apart from IH and I, every invoice code has the same value as its order counterpart, so
        /// only the top-level codes differ between the two sets.
        /// </summary>
        public const string INVOICE_ROW_HEADER = "IH";
        public const string INVOICE_ROW = "I";
        public const string INVOICE_ROW_LINE_HEADER_TEXT = "HLT";
        public const string INVOICE_ROW_LINE_TYPE_TEXT = "T";
        public const string INVOICE_ROW_LINE = "L";
        public const string INVOICE_ROW_LINE_TAX = "LT";
        public const string INVOICE_ROW_LINE_HEADER = "HL";
        public const string INVOICE_ROW_LINE_HEADER_TAX = "HLT";
        public const string INVOICE_ROW_LINE_HEADER_ATTRIBUTE_PROFILE = "HLAP";
        public const string INVOICE_ROW_LINE_ATTRIBUTE_PROFILE = "LAP";
        public const string INVOICE_ROW_LINE_HEADER_ATTRIBUTE = "HLA";
        public const string INVOICE_ROW_LINE_ATTRIBUTE = "LA";
        public const string INVOICE_ROW_PAYMENT_HEADER = "HP";
        public const string INVOICE_ROW_PAYMENT = "P";
        public const string INVOICE_ROW_SURCHARGE_HEADER = "HS";
        public const string INVOICE_ROW_SURCHARGE = "S";
        public const string INVOICE_ROW_SURCHARGE_HEADER_TAX = "HST";
        public const string INVOICE_ROW_SURCHARGE_TAX = "ST";
        public const string INVOICE_ROW_PRODUCT_DELIVERY_HEADER = "HPD";
        public const string INVOICE_ROW_PRODUCT_DELIVERY = "PD";
    }
}
