/*
 * Describes how one source field maps onto a destination database field, with a shared table of
 * type labels. Only members marked DataMember are carried by DataContract serialization; the name,
 * label and source fields are not.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ConnectorLibrary
{
    [DataContract]
    public class AdaptorDataMappingField
    {
        #region constant variables

        #region validation setup finals

        /// <summary>
        /// Maps type codes 0 to 17 to display labels, so the default destinationFieldDataType of 0
        /// reads as VARCHAR; indexing a code outside this range throws KeyNotFoundException.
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
            {17, "VAR BINARY"},

        };

        #endregion

        #endregion

        #region adaptor db field mapping tables


        /// <summary>
        /// Flags are the strings "Y" or otherwise, not booleans.
        /// </summary>
        [DataMember] public string setCustomSourceField = "Y";

        [DataMember] public string customSourceField = "";

        [DataMember] public int destinationFieldDataType = 0;

        [DataMember] public decimal destinationFieldSize = 0;

        [DataMember] public string isActive = "Y";

        [DataMember] public string dataMappingFieldID = "";

        //dest
        [DataMember] public string destinationField = "";

        /// <summary>
        /// These three fields are not serialized, and because DataContract deserialization skips
        /// field initializers they come back null rather than empty.
        /// </summary>
        public string destinationFieldName = "";
        public string destinationFieldLabel = "";

        public string sourceField = "";


        #endregion
    }
}
