// Stand-in for the ecommerce document library: written from the callers in this repository only.

namespace EcommerceStandardsDocuments
{
    /// <summary>The names of the document types, as shown in data export messages.</summary>
    public static class ESDocumentTypeName
    {
        public const string LOCATION = "Location";
        public const string LOCATION_CONTACT = "Location Contacts";
        public const string SALES_REP = "Sales Representative";
    }
}
