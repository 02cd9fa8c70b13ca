// Stand-in for the ecommerce document library: written from the callers in this repository only.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace EcommerceStandardsDocuments
{
    /// <summary>The result every ecommerce standards document carries: its status and message.</summary>
    [DataContract]
    public class ESDocumentBase
    {
        [DataMember] public int resultStatus;
        [DataMember] public string message = "";

        public ESDocumentBase() { }

        public ESDocumentBase(int resultStatus, string message)
        {
            this.resultStatus = resultStatus;
            this.message = message;
        }
    }

    /// <summary>A document that holds only the result of an operation.</summary>
    [DataContract]
    public class ESDocumentResult : ESDocumentBase
    {
        public ESDocumentResult() { }

        public ESDocumentResult(int resultStatus, string message) : base(resultStatus, message) { }
    }

    /// <summary>The base of every ecommerce standards document: its result, message, configs and record count.</summary>
    [DataContract]
    public class ESDocument : ESDocumentResult
    {
        public const int RESULT_SUCCESS = 1;
        public const int RESULT_ERROR_DATA_DESTINATION_RECORD_INSERTION = 7;
        public const int RESULT_ERROR_INVALID_DATA = 8;
        public const int RESULT_ERROR_DATA_DESTINATION_CONFIGURATION = 12;

        private Dictionary<string, string> configsValue;

        /// <summary>The document's settings (such as "dataFields"); never null: an empty dictionary when none is given.</summary>
        [DataMember] public Dictionary<string, string> configs
        {
            get { return configsValue ?? (configsValue = new Dictionary<string, string>()); }
            set { configsValue = value; }
        }

        /// <summary>The number of data records the document holds.</summary>
        [DataMember] public int totalDataRecords;

        /// <summary>The version of the document's format.</summary>
        [DataMember] public decimal version;

        /// <summary>Whether the records are the complete data set ("COMPLETE") or only its changes ("INCREMENT").</summary>
        [DataMember] public string dataTransferMode = "COMPLETE";

        public ESDocument() { }

        public ESDocument(int resultStatus, string message) : base(resultStatus, message) { }
    }

    /// <summary>The base of every record that a document carries.</summary>
    [DataContract]
    public class ESDRecord
    {
        /// <summary>Sets every null text member to "" and every null list or array to an empty one. A record read by
        /// DataContractJsonSerializer gets no field initialisers, so members missing from the JSON arrive as null.</summary>
        public virtual void setDefaultValuesForNullMembers()
        {
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.GetValue(this) != null)
                {
                    continue;
                }
                if (field.FieldType == typeof(string))
                {
                    field.SetValue(this, "");
                }
                else if (field.FieldType.IsArray)
                {
                    field.SetValue(this, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                }
                else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    field.SetValue(this, Activator.CreateInstance(field.FieldType));
                }
            }
        }
    }

    /// <summary>A field of the data set checked by the missing data report: the column, its label,
    /// an optional SQL condition used instead of the empty check, and the data type of the column.</summary>
    [DataContract]
    public class ESDocumentDataSetMissingReportField
    {
        [DataMember] public string dataFieldName = "";
        [DataMember] public string dataFieldLabel = "";
        [DataMember] public string customMatchingCondition = "";
        [DataMember] public int dataType;
    }
}
