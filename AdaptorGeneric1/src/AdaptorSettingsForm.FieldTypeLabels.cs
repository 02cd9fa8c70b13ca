/*
 * Adds a shared lookup table to the settings form that turns integer field-type codes into display
 * labels, and defines a small value type that pairs a source field name with the value to import
 * for it.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Data.SQLite;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
    public partial class AdaptorSettingsForm : Form, IAccountingSettingsForm
    {
        /// <summary>
        /// Keys run from 0 to 17 with no gaps, so code 9 gives "DECIMAL/MONEY"; looking up any
        /// other code with the indexer throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<int, string> DB_FIELD_TYPE_LABELS = new Dictionary<int, string>
        {
            {0, "VARCHAR"},
            {1, "TEXT"},
            {2, "CHAR"},
            {3, "INT"},
            {4, "BIG INT"},
            {5, "TINY INT"},
            {6, "SMALL INT"},
            {7, "DECIMAL"},
            {8, "DOUBLE/FLOAT"},
            {9, "DECIMAL/MONEY"},
            {10, "NVARCHAR"},
            {11, "NTEXT"},
            {12, "DATE"},
            {13, "DATETIME"},
            {14, "SMALL DATETIME"},
            {15, "TIME"},
            {16, "TIMESTAMP"},
            {17, "VAR BINARY"}
        };
    }

    /// <summary>
    /// Being a struct, it is copied on assignment, and its default instance has a null name and a
    /// null value.
    /// </summary>
    public struct DataMappingImportField
    {
        public string sourceFieldName { get; set; }
        public object destinationFieldValue { get; set; }

        /// <summary>
        /// Both properties must be assigned here, because a struct constructor has to set every
        /// field before it returns.
        /// </summary>
        public DataMappingImportField(string sourceFieldName, object destinationFieldValue)
        {
            this.sourceFieldName = sourceFieldName;
            this.destinationFieldValue = destinationFieldValue;
        }
    }
}
