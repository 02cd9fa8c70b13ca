namespace ConnectorLibrary
{
    /// <summary>
    /// Constants shared by the handling of ecommerce standards documents.
    /// </summary>
    public static class ESDConstants
    {
        /// <summary>
        /// Data transfer mode where the document holds every record, so records missing from it
        /// are made inactive.
        /// </summary>
        public const string DATA_TRANSFER_MODE_COMPLETE = "COMPLETE";
    }
}
