namespace ConnectorLibrary
{
    /// <summary>
    /// The settings of a CSV (delimited text) files data source (table adaptor_data_source_csv).
    /// </summary>
    public class AdaptorDataSourceCSV : AdaptorDataSource
    {
        /// <summary>
        /// The folder holding the data files.
        /// </summary>
        public string folderLocation = "";

        /// <summary>
        /// The text between two fields of a row.
        /// </summary>
        public string dataFieldDelimiter = "";

        /// <summary>
        /// The text between two rows.
        /// </summary>
        public string dataRowDelimiter = "";

        /// <summary>
        /// The character that encloses a field's value.
        /// </summary>
        public string dataFieldEnclosingCharacter = "";

        /// <summary>
        /// The character that escapes the enclosing character inside a field's value.
        /// </summary>
        public string dataFieldEscapingCharacter = "";

        public AdaptorDataSourceCSV()
        {
            dataSourceTypeID = (int)DataSourceTypes.CSV;
        }
    }
}
