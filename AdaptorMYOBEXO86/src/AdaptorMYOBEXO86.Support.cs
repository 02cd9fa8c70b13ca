using ConnectorLibrary;
using System;
using System.Collections.Generic;

namespace AdaptorMYOBEXO86
{
    public partial class AdaptorMYOBEXO86 : Adaptor
    {
        #region General Adaptor Methods

        /// <summary>
        /// Loads the adaptor's properties from adaptor_properties_MYOBEXO86 and keeps the data
        /// mappings the host passes in. Returns true only when both are loaded.
        /// </summary>
        /// <param name="adaptorDataMappings">The data mappings of the adaptor, keyed by name.</param>
        /// <returns>True if the properties and the data mappings were loaded.</returns>
        public override bool loadAdaptorProperties(Dictionary<string, AdaptorDataMapping> adaptorDataMappings)
        {
            properties = new AdaptorPropertiesMYOBEXO86();
            bool propertiesLoaded = properties.loadAdaptorProperties(connectorAdaptorID);
            bool dataMappingsLoaded = false;

            // A null argument leaves the earlier data mappings in place.
            if (adaptorDataMappings != null)
            {
                adaptorDataMappingList = adaptorDataMappings;
                dataMappingsLoaded = true;
            }
            else
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error whilst loading adaptor exports and imports.", "No data mappings are set for the adaptor with the key:" + connectorKey, MessageLogEvent.ERROR);
            }

            return propertiesLoaded && dataMappingsLoaded;
        }

        /// <summary>
        /// Replaces (or adds) one data mapping of the adaptor. Returns false until
        /// loadAdaptorProperties has stored the data mappings.
        /// </summary>
        public override bool reloadAdaptorDataMapping(string dataMappingName, AdaptorDataMapping dataMapping)
        {
            if (adaptorDataMappingList != null)
            {
                adaptorDataMappingList[dataMappingName] = dataMapping;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets one of the adaptor's properties, or an empty string before they are loaded.
        /// </summary>
        public override string getAdaptorProperty(string propertyName)
        {
            if (properties != null)
            {
                return properties.getAdaptorProperty(propertyName);
            }
            return "";
        }

        #endregion

        #region Support Methods

        /// <summary>
        /// Joins the keys of the data mapping's field map with commas, in the dictionary's order,
        /// for example "keyProductID,productCode". The arrays are not read; an empty dictionary
        /// gives an empty string.
        /// </summary>
        public string generateColumnList(Dictionary<string, string[]> columnDictionary)
        {
            string columnList = "";
            string delimiter = "";

            foreach (KeyValuePair<string, string[]> entry in columnDictionary)
            {
                columnList += delimiter + entry.Key;
                delimiter = ",";
            }

            return columnList;
        }

        /// <summary>
        /// Turns two millisecond offsets from the 1970 UTC epoch into an extra condition on the
        /// date column columnName, where 0 means no bound on that side. Each bound is converted to
        /// local time and kept as a day ('yyyy-MM-dd'), both inclusive. The clause starts with
        /// " AND ", so it is appended after an existing WHERE condition; both zero gives "".
        /// </summary>
        public string setAccountingRecordDateClause(long beginDate, long endDate, string columnName)
        {
            string dateClause = "";
            DateTime epochDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            if (beginDate != 0 && endDate != 0)
            {
                dateClause = " AND " + columnName + " >= '" + epochDate.AddMilliseconds(beginDate).ToLocalTime().ToString("yyyy-MM-dd") + "' AND " + columnName + " <= '" + epochDate.AddMilliseconds(endDate).ToLocalTime().ToString("yyyy-MM-dd") + "'";
            }
            else if (beginDate != 0)
            {
                dateClause = " AND " + columnName + " >= '" + epochDate.AddMilliseconds(beginDate).ToLocalTime().ToString("yyyy-MM-dd") + "'";
            }
            else if (endDate != 0)
            {
                dateClause = " AND " + columnName + " <= '" + epochDate.AddMilliseconds(endDate).ToLocalTime().ToString("yyyy-MM-dd") + "'";
            }

            return dateClause;
        }

        #endregion
    }
}
