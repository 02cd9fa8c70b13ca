/*
 * Holds the MYOB EXO adaptor's naming and separator constants and its properties and mapping
 * fields, and its constructor only stores the adaptor ID and key it is given.
 */
namespace AdaptorMYOBEXO86
{
    using ConnectorLibrary;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using Newtonsoft.Json;
    using System.Windows.Forms;
    using System.Data.SQLite;

    /// <summary> 
    /// The MYOB EXO Adaptor.
    /// </summary>
    public partial class AdaptorMYOBEXO86 : Adaptor
    {
        public const string KEY_SELL_UNIT_ID_EACH = "1";

        private readonly string CONNECTOR_INTERNAL_NAME = "MYOBEXO86 Connector";
        private readonly string CONNECTOR_EXTERNAL_NAME = "MYOB EXO";
        public const string QUERY_SEPARATOR = "==QUERY-SEPARATOR==";

        /// <summary>
        /// The constructor assigns neither this nor the mapping dictionary, so both read as null
        /// until something sets them.
        /// </summary>
        public AdaptorPropertiesMYOBEXO86 properties = null;
        private Dictionary<string, AdaptorDataMapping> adaptorDataMappingList = null;

        public AdaptorMYOBEXO86(int connectorAdaptorID, string connectorKey)
        {
            this.connectorAdaptorID = connectorAdaptorID;
            this.connectorKey = connectorKey;
        }
    }
}
