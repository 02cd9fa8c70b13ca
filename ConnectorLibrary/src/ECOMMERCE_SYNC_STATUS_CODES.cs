namespace ConnectorLibrary
{
    /// <summary>
    /// The processed status codes that Adaptor.setDataExportMessage turns into a data export
    /// message.
    /// </summary>
    public enum ECOMMERCE_SYNC_STATUS_CODES
    {
        /// <summary>
        /// The export has not been completed (the default message of a routed export).
        /// </summary>
        ECOMMERCE_SYNC_STATUS_NOT_COMPLETED = 5,

        /// <summary>
        /// An adaptor along the data mapping route is processing the export.
        /// </summary>
        ECOMMERCE_SYNC_STATUS_EXPORT_PROCESS_TASK = 8
    }
}
