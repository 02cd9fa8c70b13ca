namespace ConnectorLibrary
{
    /// <summary>
    /// The settings of a web service data source that serves ecommerce standards documents
    /// (table adaptor_data_source_http_esd).
    /// </summary>
    public class AdaptorDataSourceESD : AdaptorDataSource
    {
        /// <summary>
        /// The protocol part of the web service address, such as "https://".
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

        public AdaptorDataSourceESD()
        {
            dataSourceTypeID = (int)DataSourceTypes.HTTP_ESD;
        }
    }
}
