/*
 * Partial adaptor class built on ConnectorLibrary.Adaptor; the constructor only stores the adaptor
 * ID and connector key, leaving the properties object and the mapping dictionary null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AdaptorMYOBRM12
{
    public partial class AdaptorMYOBRM12 : ConnectorLibrary.Adaptor
    {
        public const String KEY_SELL_UNIT_ID_EACH = "1";

        private readonly String CONNECTOR_INTERNAL_NAME = "MYOBRM12 Connector";
        private readonly String CONNECTOR_EXTERNAL_NAME = "MYOB Retail Manager";

        public AdaptorPropertiesMYOBRM12 properties = null;

        /// <summary>
        /// Starts null, so any lookup by string key needs a null check first.
        /// </summary>
        private Dictionary<String, ConnectorLibrary.AdaptorDataMapping> adaptorDataMappingList = null;

        public AdaptorMYOBRM12(int connectorAdaptorID, String connectorKey)
        {
            this.connectorAdaptorID = connectorAdaptorID;
            this.connectorKey = connectorKey;
        }
    }
}
