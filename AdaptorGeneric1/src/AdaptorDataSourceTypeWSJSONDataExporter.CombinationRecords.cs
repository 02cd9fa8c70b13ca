/*
 * Turns rows of a JSON web-service response into combination-profile and product-combination data
 * held in dictionaries that the caller owns. Each of the four static methods reads its key columns
 * from one row through the export's field mapping and UtilsDataParserWebServiceJSON. If the keys
 * are present, it adds an entry under a parent key, creating the dictionary entry on first sight.
 * It then writes the row's keys into the ref lastKey strings, so the next call for the following
 * row can compare against them. Each method returns the list or object it touched, or null when
 * the row was not stored.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {
        /// <summary>
        /// Groups combination-profile fields under their profile ID. A row is skipped when either
        /// key is blank, or when both keys equal the previous row's keys. For example, rows
        /// (P1,F1), (P1,F1), (P1,F2) store F1 and F2 under P1 and drop the second row. Only
        /// adjacent repeats are caught, so (P1,F1), (P1,F2), (P1,F1) stores F1 twice.
        /// </summary>
        public static List<ESDRecordCombinationProfileField> addCombinationProfileFieldRecordToDictionary(AdaptorDataMapping dataExport, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, Dictionary<string, List<ESDRecordCombinationProfileField>> recordDictionary, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            string keyComboProfileID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyComboProfileID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            string keyComboProfileFieldID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyComboProfileFieldID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            List<ESDRecordCombinationProfileField> fields = null;
            if (!String.IsNullOrWhiteSpace(keyComboProfileID) && !String.IsNullOrWhiteSpace(keyComboProfileFieldID) && (lastKeyRecordID != keyComboProfileID || lastKeyRecordID2 != keyComboProfileFieldID))
            {
                ESDRecordCombinationProfileField field = new ESDRecordCombinationProfileField();
                field.keyComboProfileFieldID = keyComboProfileFieldID;
                // Value arrays start empty rather than null; this method never fills them.
                field.fieldValueIDs = new string[] { };
                field.fieldValues = new string[] { };

                // Optional mapped columns are read only when the export maps them; otherwise
                // fieldName keeps its default.
                if (dataExport.exportFieldMap.ContainsKey("fieldName"))
                {
                    field.fieldName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("fieldName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (dataExport.exportFieldMap.ContainsKey("ordering"))
                {
                    // A failure reading ordering as an int does not abort the row; the field is
                    // kept with ordering 0.
                    try
                    {
                        field.ordering = UtilsDataParserWebServiceJSON.getRecordFieldValueInt(dataExport.getDataMappingSourceField("ordering"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    }
                    catch (Exception)
                    {
                        field.ordering = 0;
                    }
                }

                // The returned list is the whole list for this profile, not just the new field.
                if (recordDictionary.TryGetValue(keyComboProfileID, out fields))
                {
                    fields.Add(field);
                }
                else
                {
                    fields = new List<ESDRecordCombinationProfileField>() { field };
                    recordDictionary.Add(keyComboProfileID, fields);
                }
            }

            // The last keys are overwritten even for skipped or blank rows, so a blank row between
            // two equal rows stops the second from being treated as a repeat.
            lastKeyRecordID = keyComboProfileID;
            lastKeyRecordID2 = keyComboProfileFieldID;

            return fields;
        }

        //--------------------------------------------------------------------------------------------------------------

        public static List<Tuple<string, string>> addCombinationProfileFieldValueRecordToDictionary(AdaptorDataMapping dataExport, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, Dictionary<string, List<Tuple<string, string>>> recordDictionary, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            // Collects (value ID, value text) pairs under their profile field ID. Unlike the other
            // methods, it has no check against the previous row, so every row with both keys
            // present is appended, including exact repeats.
            string keyFieldValueID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyFieldValueID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            string keyComboProfileFieldID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyComboProfileFieldID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            List<Tuple<string, string>> fieldValues = null;
            if (!String.IsNullOrWhiteSpace(keyComboProfileFieldID) && !String.IsNullOrWhiteSpace(keyFieldValueID))
            {
                // When fieldValue is not mapped, the pair is stored with an empty text rather than
                // null.
                string fieldValue = "";
                if (dataExport.exportFieldMap.ContainsKey("fieldValue"))
                {
                    fieldValue = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("fieldValue"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (recordDictionary.TryGetValue(keyComboProfileFieldID, out fieldValues))
                {
                    fieldValues.Add(new Tuple<string, string>(keyFieldValueID, fieldValue));
                }
                else
                {
                    fieldValues = new List<Tuple<string, string>>() { new Tuple<string, string>(keyFieldValueID, fieldValue) };
                    recordDictionary.Add(keyComboProfileFieldID, fieldValues);
                }
            }

            // The last keys are recorded even though this method does not compare against them.
            lastKeyRecordID = keyFieldValueID;
            lastKeyRecordID2 = keyComboProfileFieldID;

            return fieldValues;
        }

        //--------------------------------------------------------------------------------------------------------------

        public static ESDRecordProductCombinationParent addProductCombinationParentRecordToDictionary(AdaptorDataMapping dataExport, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, Dictionary<string, ESDRecordProductCombinationParent> recordDictionary, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            string keyComboProfileID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyComboProfileID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            string keyProductID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyProductID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            ESDRecordProductCombinationParent productCombinationParent = null;
            // Builds one combination parent per product, skipping rows with a blank key or with
            // the same (profile, product) pair as the previous row.
            if (!String.IsNullOrWhiteSpace(keyComboProfileID) && !String.IsNullOrWhiteSpace(keyProductID) && (lastKeyRecordID != keyComboProfileID || lastKeyRecordID2 != keyProductID))
            {
                productCombinationParent = new ESDRecordProductCombinationParent();
                productCombinationParent.keyComboProfileID = keyComboProfileID;
                productCombinationParent.keyProductID = keyProductID;
                // The combination array starts empty.
                productCombinationParent.productCombinations = new ESDRecordProductCombination[] { };

                // The entry is keyed by product ID alone and assigned through the indexer, so a
                // later row for the same product replaces the earlier parent instead of throwing.
                // For example, (C1,P1) then (C2,P1) leaves P1 mapped to the C2 parent.
                recordDictionary[productCombinationParent.keyProductID] = productCombinationParent;
            }

            lastKeyRecordID = keyComboProfileID;
            lastKeyRecordID2 = keyProductID;

            // Returns the new parent, or null when the row was skipped.
            return productCombinationParent;
        }

        //--------------------------------------------------------------------------------------------------------------

        public static List<Tuple<string, string, string, bool>> addProductCombinationChildProductRecordToDictionary(AdaptorDataMapping dataExport, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, Dictionary<string, List<Tuple<string, string, string, bool>>> recordDictionary, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            // Collects child-product entries under their parent product ID. A row counts only when
            // all four keys are non-blank, and there is no check for repeated rows.
            string keyComboProfileFieldID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyComboProfileFieldID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            string keyFieldValueID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyFieldValueID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            string keyParentProductID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyParentProductID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            string keyProductID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyProductID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            bool isDefault = false;

            List<Tuple<string, string, string, bool>> productCombinations = null;
            if (!String.IsNullOrWhiteSpace(keyComboProfileFieldID) && !String.IsNullOrWhiteSpace(keyFieldValueID) && !String.IsNullOrWhiteSpace(keyParentProductID) && !String.IsNullOrWhiteSpace(keyProductID))
            {
                if (dataExport.exportFieldMap.ContainsKey("isDefault"))
                {
                    string isDefaultValue = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("isDefault"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    // Only "Y" or "y" sets the default flag; any other text, such as "yes" or "1",
                    // leaves it false.
                    if (isDefaultValue.ToUpper() == "Y")
                    {
                        isDefault = true;
                    }
                }

                string fieldValue = "";
                if (dataExport.exportFieldMap.ContainsKey("fieldValue"))
                {
                    fieldValue = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("fieldValue"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                // Each stored tuple is (profile field ID, value ID, child product ID, isDefault),
                // appended in row order under the parent product.
                if (recordDictionary.TryGetValue(keyParentProductID, out productCombinations))
                {
                    productCombinations.Add(new Tuple<string, string, string, bool>(keyComboProfileFieldID, keyFieldValueID, keyProductID, isDefault));
                }
                else
                {
                    productCombinations = new List<Tuple<string, string, string, bool>>() { new Tuple<string, string, string, bool>(keyComboProfileFieldID, keyFieldValueID, keyProductID, isDefault) };
                    recordDictionary.Add(keyParentProductID, productCombinations);
                }
            }

            // Unlike the other methods, this one also sets the third last key, to the profile
            // field ID.
            lastKeyRecordID = keyParentProductID;
            lastKeyRecordID2 = keyProductID;
            lastKeyRecordID3 = keyComboProfileFieldID;

            return productCombinations;
        }
    }
}
