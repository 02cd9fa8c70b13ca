using System.Runtime.Serialization;

namespace ConnectorLibrary
{
    /// <summary>
    /// The status of the connector and of one of its adaptors, as returned by the web service.
    /// </summary>
    [DataContract]
    public class WebResultConnectorStatus : WebResult
    {
        [DataMember] public int connectorStatus;
        [DataMember] public int adaptorStatus;

        public WebResultConnectorStatus(int resultStatus, string message, int connectorStatus, int adaptorStatus) : base(resultStatus, message)
        {
            this.connectorStatus = connectorStatus;
            this.adaptorStatus = adaptorStatus;
        }
    }
}
