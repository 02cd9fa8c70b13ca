// Stand-in for the ecommerce document library: written from the callers in this repository only.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EcommerceStandardsDocuments
{
    /// <summary>The base of every ecommerce standards document: its result, message and configs.</summary>
    [DataContract]
    public class ESDocument
    {
        public const int RESULT_SUCCESS = 1;
        public const int RESULT_ERROR_UNKNOWN = 0;
        public const int RESULT_ERROR_INVALID_DATA = 2;
        public const int RESULT_ERROR_DATA_DESTINATION_CONFIGURATION = 3;
        public const int RESULT_ERROR_DATA_DESTINATION_RECORD_INSERTION = 4;

        [DataMember] public int resultStatus;
        [DataMember] public string message = "";
        [DataMember] public Dictionary<string, string> configs = new Dictionary<string, string>();

        public ESDocument() { }

        public ESDocument(int resultStatus, string message)
        {
            this.resultStatus = resultStatus;
            this.message = message;
        }
    }

    /// <summary>The base of every record that a document carries.</summary>
    [DataContract]
    public class ESDRecord
    {
    }
}
