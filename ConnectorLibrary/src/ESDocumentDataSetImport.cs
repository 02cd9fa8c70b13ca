namespace ConnectorLibrary
{
    /// <summary>
    /// The base of the classes that import an ecommerce standards document into a data set (a
    /// SQLite database registered in connector_esd_data_set). It holds the data set being imported
    /// into and the log sender, config keys and log messages the imports share. The message
    /// constants are format strings: {0} is the label of the records being imported; the numbered
    /// arguments after it are given by each import and only those the message names are shown.
    /// </summary>
    public class ESDocumentDataSetImport
    {
        /// <summary>
        /// The name the imports log their messages under.
        /// </summary>
        public const string CONNECTOR_LOG_SENDER = "Data Set Import";

        /// <summary>
        /// The key of the document config holding the comma separated names of the fields the records hold data for.
        /// </summary>
        public const string ESD_CONFIG_DATA_FIELDS = "dataFields";

        /// <summary>
        /// The key of the document config holding the names of the location fields the records hold data for.
        /// </summary>
        public const string ESD_CONFIG_DATA_FIELDS_LOCATION = "dataFieldsLocation";

        /// <summary>
        /// The key of the document config holding the names of the location stock fields the records hold data for.
        /// </summary>
        public const string ESD_CONFIG_DATA_FIELDS_LOCATION_STOCK = "dataFieldsLocationStock";

        /// <summary>{0}: records label.</summary>
        public const string CONNECTOR_LOG_MESSAGE_ATTEMPT_IMPORT_DATA = "Attempting to import the {0} data into the data set.";
        public const string CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS_CONFIGS = "Attempting to process the configs of the document and prepare the data set database statements.";
        public const string CONNECTOR_LOG_MESSAGE_ATTEMPT_PRE_PROCESS = "Attempting to read the existing records from the data set before processing the document's records.";
        public const string CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS = "Attempting to process the document's records into the data set.";
        public const string CONNECTOR_LOG_MESSAGE_ATTEMPT_POST_PROCESS = "Attempting to process the data set records after the document's records were processed.";
        public const string CONNECTOR_LOG_MESSAGE_ATTEMPT_COMMIT_CHANGES = "Attempting to commit the changes to the data set database.";
        /// <summary>{0}: records label.</summary>
        public const string CONNECTOR_LOG_MESSAGE_IMPORT_SUCCESS = "The {0} data has been successfully imported into the data set.";
        public const string CONNECTOR_LOG_MESSAGE_DATA_PROCESSED = "The data has been successfully saved to the data set.";

        /// <summary>{0}: records label.</summary>
        public const string CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION = "Unable to connect to the data set database to import the {0} data.";
        /// <summary>{0}: records label.</summary>
        public const string CONNECTOR_LOG_MESSAGE_ERROR_IMPORT = "An error occurred whilst importing the {0} data into the data set.";
        /// <summary>{0}: records label.</summary>
        public const string CONNECTOR_LOG_MESSAGE_ERROR_SAVE_DATA = "Unable to save the {0} data to the data set.";
        /// <summary>{0}: records label, {1} and {2}: the record number and record ID, or the error and record number.</summary>
        public const string CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD = "Unable to update a {0} record in the data set. Details: {1}, record: {2}.";
        /// <summary>{0}: mapped records label, {1}: records label, {2}: record number, {3}: record ID.</summary>
        public const string CONNECTOR_LOG_MESSAGE_ERROR_ASSIGN_MAPPED_RECORD = "Unable to assign a {0} record to a {1} record in the data set. Record number: {2}, record ID: {3}.";
        /// <summary>{0}: records label, {1}: error.</summary>
        public const string CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS = "Unable to deactivate the {0} records that were not in the document. Error: {1}";
        /// <summary>{0}: mapped records label, {1}: records label, {2}: error.</summary>
        public const string CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_MAPPED_RECORDS = "Unable to deactivate the {0} records of the {1} records that were not in the document. Error: {2}";

        /// <summary>
        /// The ID of the data set in the local connector database (connector_esd_data_set).
        /// </summary>
        protected int connectorESDDataSetID = 0;

        /// <summary>
        /// The file path of the data set's SQLite database.
        /// </summary>
        protected string dataSetDatabasePath = "";
    }
}
