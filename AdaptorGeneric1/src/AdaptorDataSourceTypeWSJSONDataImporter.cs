/*
 * Declares the class's shared constants: URL scheme strings, integer data field type codes, HTTP
 * header strings and a braced session placeholder token.
 */
using System;
using System.Text;
using ConnectorLibrary;
using System.Data.SQLite;
using System.Windows.Forms;
using Squizz.Platform.API;

using Newtonsoft.Json;
namespace AdaptorGeneric1
{
    #region Adaptor Custom WS JSON Data Importer
    public partial class AdaptorDataSourceTypeWSJSONDataImporter
    {
        // -- constants --
        public const string URL_PROTOCOL_LOCAL_FILE_SUFFIX  = "file:///";
        public const string URL_PROTOCOL_CONTENT_BODY_SUFFIX = "content-body:///";

        // -- data field type constants
        public const int DATA_FIELD_TYPE_STRING  = 0;
        /// <summary>
        /// The type codes run from 0 to 4 with no gaps or repeats.
        /// </summary>
        public const int DATA_FIELD_TYPE_INT     = 1;
        public const int DATA_FIELD_TYPE_LONG    = 2;
        public const int DATA_FIELD_TYPE_DECIMAL = 3;
        public const int DATA_FIELD_TYPE_STRING_RAW = 4;

        /// <summary>
        /// These header name constants end with a colon and hold no value, while the content-type
        /// constants hold only values.
        /// </summary>
        public const string HTTP_HEADER_CONTENT_TYPE_NAME = "Content-Type:";
        public const string HTTP_HEADER_CONTENT_TYPE_JSON = "application/json; charset=utf-8";
        public const string HTTP_HEADER_CONTENT_TYPE_XML  = "application/xml; charset=utf-8";
        public const string HTTP_HEADER_CONTENT_TYPE_CSV  = "text/csv; charset=utf-8";
        /// <summary>
        /// Unlike the entries above, this one holds a whole header, name and value together.
        /// </summary>
        public const string HTTP_HEADER_CONTENT_ENCODING_GZIP = "Content-Encoding: Gzip";

        public const string HTTP_HEADER_ACCEPT = "Accept:";
        public const string HTTP_HEADER_USER_AGENT_NAME = "User-Agent:";

        /// <summary>
        /// Holds a literal braced token, not a session ID.
        /// </summary>
        public const string DATA_SOURCE_SESSION_HOOK_NAME = "{dataSourceSessionID}";
    } // end of class AdaptorDataSourceTypeWSJSONDataImporter
    #endregion
}
