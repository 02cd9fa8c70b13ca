namespace ConnectorLibrary
{
    /// <summary>
    /// Names of the connector as a whole.
    /// </summary>
    public static class Connector
    {
        /// <summary>
        /// The source name of the connector's own log messages.
        /// </summary>
        public const string ACCOUNTING_CONNECTOR_NAME = "Accounting Connector";
    }
}
