namespace ConnectorLibrary
{
    /// <summary>
    /// Result statuses, message codes and fixed values shared by web results and ecommerce standards documents.
    /// </summary>
    public static class WebResultConstants
    {
        // ======================================================================================================================
        // Result statuses (resultStatus of web results and documents)
        // ======================================================================================================================
        public const int RESULT_SUCCESS = 1;
        public const int RESULT_ERROR = 2;
        public const int RESULT_ERROR_UNKNOWN = 3;
        public const int RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING = 4;
        public const int RESULT_ERROR_DATA_SOURCE_PROCESSING = 7;
        public const int RESULT_ERROR_DATA_SOURCE_INVALID_DATA = 8;
        public const int RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS = 9;
        public const int RESULT_ERROR_CONNECTOR_PROCESSING = 10;
        public const int RESULT_ERROR_CONNECTOR_INVALID_DATA = 11;
        public const int RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION = 12;

        /// <summary>
        /// Passed as a data export message code: the data source type does not support the export.
        /// </summary>
        public const int RESULT_ERROR_DATA_SOURCE_NOT_SUPPORTED = 6;

        public const string RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS = "The credentials given in the request do not match an adaptor in the connector.";

        // ======================================================================================================================
        // Data export message codes (passed to Adaptor.setDataExportMessage)
        // ======================================================================================================================
        public const int RESULT_MESSAGE_SUCCESS = 1;

        public const int MESSAGE_SUCCESS = 1;
        public const int MESSAGE_ERROR_ADAPTOR_SETUP = 3;
        public const int MESSAGE_ERROR_DATA_SOURCE_PROCESSING = 4;
        public const int MESSAGE_ERROR_UNKNOWN = 5;
        public const int MESSAGE_ERROR_ADAPTOR_SETUP_MAPPING = 6;

        public const int MESSAGE_TYPE_DATA_EXPORT = 1;
        public const int MESSAGE_TYPE_SYSTEM = 2;
        public const int MESSAGE_TYPE_DATA_PARSING_OR_TRANSFORMING = 4;

        public const int DATA_EXPORT_MSG_SUCCESS = 1;
        public const int DATA_EXPORT_MSG_CONNECTOR_NO_SUPPORT = 1;
        public const int DATA_EXPORT_MSG_ERROR = 4;
        public const int DATA_EXPORT_MSG_WORKING = 5;
        public const int DATA_EXPORT_MSG_MISSING_CONFIG = 6;
        public const int DATA_EXPORT_MSG_INFO = 10;

        public const int PROCESS_COMPLETE = 1;
        public const int PROCESS_FAIL = 4;
        public const int PROCESS_START_COMPLETE = 5;
        public const int PROCESS_FAIL_CONFIG = 6;
        public const int PROCESS_PROGRESS = 10;

        // ======================================================================================================================
        // Data import message codes (passed to Adaptor.setDataImportMessage)
        // ======================================================================================================================
        public const int DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_REQUEST_FAIL = 104;
        public const int DATA_SOURCE_IMPORT_START_CODE = 105;
        public const int DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT = 108;

        // ======================================================================================================================
        // Response parsing
        // ======================================================================================================================
        public const string RESULT_RESPONSE_TYPE_JSON = "JSON";
        public const string PARSE_TYPE_JSON = "JSON";

        /// <summary>
        /// Names of the data formats, as shown in messages.
        /// </summary>
        public static class Format
        {
            public const string JSON = "JSON";
        }

        // ======================================================================================================================
        // Ecommerce standards document values
        // ======================================================================================================================
        public const string ESD_DATA_MODE_COMPLETE = "COMPLETE";
        public const string ESD_DATA_MODE_INCREMENT = "INCREMENT";
        public const string ESD_DATA_MODE_INCREMENT_IF_AVAILABLE = "INCREMENT_IF_AVAILABLE";

        /// <summary>
        /// What the receiver of an incrementally exported record does with it (the record's drop field).
        /// </summary>
        public const string ESD_RECORD_OPERATION_INSERT = "INSERT";
        public const string ESD_RECORD_OPERATION_UPDATE = "UPDATE";
        public const string ESD_RECORD_OPERATION_DELETE = "DELETE";
        public const string ESD_RECORD_OPERATION_IGNORE = "IGNORE";

        /// <summary>
        /// Document type IDs of category images and category tree images (product images are 16).
        /// </summary>
        public const int ESD_RESULT_TYPE_CATEGORY_IMAGE = 109;
        public const int ESD_RESULT_TYPE_CATEGORY_TREE_IMAGE = 110;

        public const string LANG_EN_AU = "en_AU";
        public const string LOCATION_TYPE_WAREHOUSE = "WAREHOUSE";
    }
}
