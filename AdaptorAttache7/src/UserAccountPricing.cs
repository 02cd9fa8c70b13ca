namespace AdaptorAttache7
{
    /// <summary>
    /// Links an account ID to the price-level character used for its basic price.
    /// </summary>
    public class UserAccountPricing
    {
        public string accountingAccountID { get; set; }
        public char discCat { get; set; }
        public char priceCat { get; set; }
    }
}
