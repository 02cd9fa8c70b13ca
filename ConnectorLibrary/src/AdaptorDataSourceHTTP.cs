namespace ConnectorLibrary
{
    /// <summary>
    /// The settings common to the data sources that are web services: ecommerce standards documents and JSON, XML or CSV data.
    /// </summary>
    public abstract class AdaptorDataSourceHTTP : AdaptorDataSource
    {
        /// <summary>
        /// The protocol part of the web service address, such as "https://" (or "file:///" for JSON, XML or CSV data).
        /// </summary>
        public string dataSourceHTTPProtocol = "";

        /// <summary>
        /// The host (and path) of the web service, placed after the protocol.
        /// </summary>
        public string dataSourceAddress = "";

        /// <summary>
        /// The HTTP headers sent with each request.
        /// </summary>
        public string dataSourceRequestHeaders = "";

        /// <summary>
        /// The URL requested to test the connection.
        /// </summary>
        public string connectionTestingURL = "";

        /// <summary>
        /// The number of seconds to wait for a response before a request times out.
        /// </summary>
        public int connectionTimeoutSeconds = 30;
    }
}
