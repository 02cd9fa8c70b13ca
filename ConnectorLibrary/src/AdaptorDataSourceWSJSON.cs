namespace ConnectorLibrary
{
    /// <summary>
    /// The settings of a web service data source whose data is JSON, XML or CSV, reached over HTTP,
    /// from a file or from given content (table adaptor_data_source_http_json). The URL operator
    /// settings are the text used to build record filters into request URLs.
    /// </summary>
    public class AdaptorDataSourceWSJSON : AdaptorDataSourceHTTP
    {
        /// <summary>
        /// The number of records requested per page.
        /// </summary>
        public int recordsPerPageCount = 100;

        /// <summary>
        /// The format of the data: "JSON", "XML" or "CSV".
        /// </summary>
        public string dataSourceDataType = "JSON";

        public string dataSourceURLLikeOperator = "";
        public string dataSourceURLWildcardOperator = "";
        public string dataSourceURLInListOperator = "";
        public string dataSourceURLClosingListOperator = "";
        public string dataSourceURLSeparatorListOperator = "";
        public string dataSourceURLOrderAscendingValue = "";
        public string dataSourceURLOrderDescendingValue = "";

        /// <summary>
        /// The format of dates placed in request URLs.
        /// </summary>
        public string dataSourceURLDateFormat = "";

        public string dataSourceURLGreaterThanOperator = "";
        public string dataSourceURLGreaterThanEqualOperator = "";
        public string dataSourceURLLessThanOperator = "";
        public string dataSourceURLLessThanEqualOperator = "";
        public string dataSourceURLEqualOperator = "";
        public string dataSourceURLAndOperator = "";

        /// <summary>
        /// The text enclosing a value placed in a request URL.
        /// </summary>
        public string dataSourceURLValueEncloser = "";

        /// <summary>
        /// The text that replaces the enclosing text inside a value placed in a request URL.
        /// </summary>
        public string dataSourceURLValueEscaper = "";

        /// <summary>
        /// "Y" if records are filtered again by the connector after they have been retrieved.
        /// </summary>
        public string dataSourceFilterRecordsAfterRetrieval = "N";

        /// <summary>
        /// The text between two fields of a CSV row.
        /// </summary>
        public string dataFieldDelimiter = "";

        /// <summary>
        /// The text between two CSV rows.
        /// </summary>
        public string dataRowDelimiter = "";

        /// <summary>
        /// The character that encloses a CSV field's value.
        /// </summary>
        public string dataFieldEnclosingCharacter = "";

        /// <summary>
        /// The character that escapes the enclosing character inside a CSV field's value.
        /// </summary>
        public string dataFieldEscapingCharacter = "";

        /// <summary>
        /// "Y" if the first CSV row holds the field names.
        /// </summary>
        public string dataRowFirstIsHeader = "N";

        public AdaptorDataSourceWSJSON()
        {
            dataSourceTypeID = (int)DataSourceTypes.HTTP_WS_JSON;
        }
    }
}
