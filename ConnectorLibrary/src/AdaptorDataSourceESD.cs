namespace ConnectorLibrary
{
    /// <summary>
    /// The settings of a web service data source that serves ecommerce standards documents
    /// (table adaptor_data_source_http_esd).
    /// </summary>
    public class AdaptorDataSourceESD : AdaptorDataSourceHTTP
    {
        public AdaptorDataSourceESD()
        {
            dataSourceTypeID = (int)DataSourceTypes.HTTP_ESD;
        }
    }
}
