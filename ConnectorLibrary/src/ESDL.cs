/*
 * Holds one string constant per standard document type, each equal to its own name, so code can
 * name a type through a checked identifier instead of a literal. Because they are const, their
 * values are copied into every assembly that uses them when it is compiled, so changing a value
 * only takes effect in code that is compiled again.
 */
namespace ConnectorLibrary
{
    /// <summary>
    /// ESD document labels: the names of the standard document types that data exports send (the
    /// esDocumentType values that ecommerce systems are given with each document).
    /// </summary>
    public static class ESDL
    {
        /// <summary>
        /// The constants are sorted alphabetically by name, which keeps any duplicate next to its
        /// twin.
        /// </summary>
        public const string accountaddress = "accountaddress";
        public const string category = "category";
        /// <summary>
        /// Some values begin with export and others do not. The prefix is part of the value, so the
        /// bare name of a type with the prefix matches none of these constants.
        /// </summary>
        public const string exportcategoryimage = "exportcategoryimage";
        public const string exportcategorytreeimage = "exportcategorytreeimage";
        public const string exportcurrencyexchangerate = "exportcurrencyexchangerate";
        public const string exportcustomeraccountcontact = "exportcustomeraccountcontact";
        public const string exportgeneralledgeraccount = "exportgeneralledgeraccount";
        public const string exportitemgroup = "exportitemgroup";
        public const string exportitemrelation = "exportitemrelation";
        public const string exportlocationcontact = "exportlocationcontact";
        public const string exportmaker = "exportmaker";
        public const string exportmakermodel = "exportmakermodel";
        public const string exportmakermodelmapping = "exportmakermodelmapping";
        public const string exportordersales = "exportordersales";
        public const string exportpaymenttype = "exportpaymenttype";
        public const string exportpurchaser = "exportpurchaser";
        public const string exportsellunit = "exportsellunit";
        public const string exportsupplieraccount = "exportsupplieraccount";
        public const string exportsupplieraccountcontact = "exportsupplieraccountcontact";
        public const string exportsurcharge = "exportsurcharge";
        public const string inventory = "inventory";
        public const string pricelevel = "pricelevel";
        /// <summary>
        /// The product group runs to productstock, and each value spells out its full name with no
        /// separators.
        /// </summary>
        public const string productaccountpricing = "productaccountpricing";
        public const string productalternatecode = "productalternatecode";
        public const string productattachment = "productattachment";
        public const string productattribute = "productattribute";
        public const string productcombination = "productcombination";
        public const string productflag = "productflag";
        public const string productimage = "productimage";
        public const string productkit = "productkit";
        public const string productpricing = "productpricing";
        public const string productquantitypricing = "productquantitypricing";
        public const string productstock = "productstock";
        public const string salesrep = "salesrep";
        public const string taxcode = "taxcode";
        public const string useraccount = "useraccount";
        public const string useraccountproductcontract = "useraccountproductcontract";
        public const string warehouse = "warehouse";
    }
}
