using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ConnectorLibrary
{
    /// <summary>
    /// The result of a connector operation: a status, a message and the configs that go with the data.
    /// </summary>
    [DataContract]
    public class WebResult
    {
        /// <summary>
        /// Status of routines and exports. A routine's status above WEB_RESULT_STATUS_FAIL is its record count.
        /// </summary>
        public const int WEB_RESULT_STATUS_SUCCESS = 1;
        public const int WEB_RESULT_STATUS_FAIL = -1;

        public const string FIELD_VALUE_OPTION_YES = "Y";
        public const string FIELD_VALUE_OPTION_NO = "N";

        [DataMember] public int resultStatus;
        [DataMember] public string message = "";
        [DataMember] public Dictionary<string, string> configs;
        [DataMember] public decimal version;

        public WebResult()
        {
        }

        public WebResult(int resultStatus, string message)
        {
            this.resultStatus = resultStatus;
            this.message = message;
        }
    }

    /// <summary>
    /// Result status values compared with a document's resultStatus.
    /// </summary>
    public enum WebResultType
    {
        Success = WebResultConstants.RESULT_SUCCESS
    }
}
