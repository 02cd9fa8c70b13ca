/*
 * Reads product attachment rows and product colour/size combination data from an ODBC accounting
 * data source and turns them into Ecommerce Standards documents. Each export method looks up its
 * query mappings in adaptorDataMappingList and returns a configuration error if a mapping or its
 * built query is missing. Otherwise it opens a connection, reads rows through the mapped column
 * aliases, and closes the connection. Every method starts from an error or placeholder document
 * and replaces its records, configs and status with success only once the dataObtained flag is
 * set. getProductCombinations runs three queries in a fixed order on one connection, and each
 * query depends on state built by the query before it.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorEllanor29
{
    public partial class AdaptorEllanor29 : Adaptor
    {
        /// <summary>
        /// Builds an attachment document from the "productattachment" mapping, with one record per
        /// row whose file path yields both a file name and an extension. Rows with unusable paths
        /// are logged as warnings and skipped instead of failing the export.
        /// </summary>
        public override ESDocumentAttachment getProductAttachments()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get product attachments in " + CONNECTOR_INTERNAL_NAME + ".", "Adaptor: " + connectorKey, MessageLogEvent.DEBUG);

            // The document starts as an unknown error. Its status and message are replaced by a
            // specific error in each failure branch, or by success at the end once dataObtained is
            // set.
            ESDocumentAttachment esDocument = new ESDocumentAttachment(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product attachments from the accounting system. Please inform us of this issue.", new ESDRecordAttachment[0], (Dictionary<string, string>)null);
            List<ESDRecordAttachment> attachmentRecords = new List<ESDRecordAttachment>();
            ESDRecordAttachment attachmentRecord = null;
            bool dataObtained = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            AdaptorDataMapping dataMapping = null;

            // An absent mapping leaves dataMapping null, and the guard below then reports a
            // configuration error.
            if (adaptorDataMappingList.ContainsKey("productattachment"))
            {
                dataMapping = adaptorDataMappingList["productattachment"];
            }

            // An empty built query is treated the same as a missing mapping, so no connection is
            // attempted.
            if (dataMapping != null && dataMapping.builtDataQuery.Length > 0)
            {
                try
                {
                    // The connection string is built directly from the DataSourceName,
                    // DataSourceUser and DataSourcePass adaptor properties, using an ODBC DSN.
                    string connectionString = "dsn=" + properties.getAdaptorProperty("DataSourceName") + ";UID=" + properties.getAdaptorProperty("DataSourceUser") + ";PWD=" + properties.getAdaptorProperty("DataSourcePass");
                    OdbcConnection connection = new OdbcConnection(connectionString);
                    OdbcCommand command = new OdbcCommand(dataMapping.builtDataQuery, connection);
                    // A failure to open lands in the outer catch and is reported as a missing data
                    // source connection, not as a processing error.
                    connection.Open();

                    try
                    {
                        // Query and read failures from here on are caught by the inner catch, so
                        // the connection is still closed afterwards.
                        OdbcDataReader reader = command.ExecuteReader();

                        // All three of these fields must be mapped before any rows are read. If
                        // one is missing, the loop is skipped but dataObtained is still set, so
                        // the export succeeds with zero records.
                        if (dataMapping.exportFieldMap.ContainsKey("keyProductID") && dataMapping.exportFieldMap.ContainsKey("keyAttachmentID") && dataMapping.exportFieldMap.ContainsKey("filePath"))
                        {
                            while (reader.Read())
                            {
                                attachmentRecord = new ESDRecordAttachment();
                                // A DBNull column becomes an empty string through ToString, so a
                                // null file path ends up in the invalid-path branch below.
                                attachmentRecord.keyProductID = reader[dataMapping.getDataMappingFieldAlias("keyProductID")].ToString();
                                attachmentRecord.keyAttachmentID = reader[dataMapping.getDataMappingFieldAlias("keyAttachmentID")].ToString();
                                attachmentRecord.fullFilePath = reader[dataMapping.getDataMappingFieldAlias("filePath")].ToString();
                                // For a path of C:\docs\manual.v2.pdf, the name is "manual.v2" and
                                // the extension is "pdf" once the leading dot is removed. A path
                                // with no extension gives an empty extension, and the row is
                                // rejected.
                                attachmentRecord.fileName = Path.GetFileNameWithoutExtension(attachmentRecord.fullFilePath);
                                attachmentRecord.fileExtension = Path.GetExtension(attachmentRecord.fullFilePath).Replace(".", "");

                                // A record is only kept when both the name and the extension are
                                // non-blank.
                                if (attachmentRecord.fileExtension != null && attachmentRecord.fileName != null && !string.IsNullOrWhiteSpace(attachmentRecord.fileExtension) && !string.IsNullOrWhiteSpace(attachmentRecord.fileName))
                                {
                                    // The title is optional and is only read when attachmentTitle
                                    // is mapped. Otherwise the record's title is left unassigned.
                                    if (dataMapping.exportFieldMap.ContainsKey("attachmentTitle"))
                                    {
                                        attachmentRecord.title = reader[dataMapping.getDataMappingFieldAlias("attachmentTitle")].ToString().Trim();
                                    }
                                    attachmentRecords.Add(attachmentRecord);
                                }
                                else
                                {
                                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The Product Attachment Export could not export attachment for key product ID: " + attachmentRecord.keyProductID + " due to it having an invalid file path in the accounting system.", "Adaptor ID: " + connectorKey + " Key Attachment ID:" + attachmentRecord.keyAttachmentID + " Filepath: " + attachmentRecord.fullFilePath, MessageLogEvent.WARNING);
                                }
                            }
                        }

                        // This flag is set even when no rows were read. It is what switches the
                        // document to success at the end of the method.
                        dataObtained = true;
                        // The column list from generateColumnList uses the export field names.
                        // These substring replacements rename attachmentTitle and filePath to the
                        // record property names title and fullFilePath.
                        configs.Add("dataFields", generateColumnList(dataMapping.exportFieldMap).Replace("attachmentTitle", "title").Replace("filePath", "fullFilePath"));
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product attachment data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", dataMapping.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception ex)
                    {
                        // Because dataObtained stays false in this branch, the records already
                        // collected are discarded and the document keeps this processing error.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain product attachment data from " + CONNECTOR_INTERNAL_NAME + " data source.", ex.Message, MessageLogEvent.ERROR);
                        esDocument.message = "An error occurred whilst trying to obtain product attachment data from " + CONNECTOR_EXTERNAL_NAME + ". Either the data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // This runs after both a successful read and an inner-catch failure. An
                    // exception thrown here goes to the outer catch.
                    connection.Close();
                }
                catch (Exception ex)
                {
                    // This handles failures in opening or closing the connection, and also
                    // anything thrown inside the inner catch block itself.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " or close its connection.", ex.Message, MessageLogEvent.ERROR);
                    esDocument.message = "The product attachments could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // This is reached when the productattachment mapping is absent or its built query
                // is empty.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                esDocument.message = "The product attachments could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Product Attachment Export not being configured correctly. Please review the Accounting Connector application's Product Attachment export.";
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Only a completed read replaces the error state with the collected records, configs
            // and a success status.
            if (dataObtained)
            {
                esDocument.dataRecords = attachmentRecords.ToArray();
                esDocument.configs = configs;
                esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esDocument.message = "Data successfully obtained.";
            }

            return esDocument;
        }

        /// <summary>
        /// Always returns an empty document with an unknown-error status and performs no data
        /// source access, so product attributes are never exported by this adaptor.
        /// </summary>
        public override ESDocumentAttribute getProductAttributes()
        {
            return new ESDocumentAttribute(WebResultConstants.RESULT_ERROR_UNKNOWN, "No product attribute data is set to return from the accounting connector.", new ESDRecordAttributeProfile[0], new ESDRecordAttributeValue[0], (Dictionary<string, string>)null);
        }

        public override ESDocumentProductCombination getProductCombinations()
        {
            // The initial success status is never returned as is. Each path below either sets an
            // error status or sets success together with the data.
            ESDocumentProductCombination esDocument = new ESDocumentProductCombination(WebResultConstants.RESULT_SUCCESS, "No product combination data is set to return from the adaptor in the connector.", new ESDRecordProductCombinationParent[0], new ESDRecordCombinationProfile[0], (Dictionary<string, string>)null);
            List<ESDRecordProductCombinationParent> parentRecords = new List<ESDRecordProductCombinationParent>();
            Dictionary<string, ESDRecordCombinationProfile> combinationProfiles = new Dictionary<string, ESDRecordCombinationProfile>();
            // Child product IDs are grouped here by lowercased combination format. This map is
            // filled by the child query and read by the parent query.
            Dictionary<string, List<string>> childProductsByFormat = new Dictionary<string, List<string>>();
            bool dataObtained = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            // These codes identify each profile field row's type: "0" is a colour value, "1" is a
            // size value, and "2" is the combination profile itself. The colour and size names
            // become the fieldName of each profile field and are used again later to find those
            // fields.
            string colourFieldType = "0";
            string colourFieldName = "Colour";
            string sizeFieldType = "1";
            string sizeFieldName = "Size";
            string profileFieldType = "2";
            AdaptorDataMapping fieldMapping = null;
            AdaptorDataMapping parentMapping = null;
            AdaptorDataMapping childMapping = null;

            if (adaptorDataMappingList.ContainsKey("productcombinationfield"))
            {
                fieldMapping = adaptorDataMappingList["productcombinationfield"];
            }
            if (adaptorDataMappingList.ContainsKey("productcombinationparent"))
            {
                parentMapping = adaptorDataMappingList["productcombinationparent"];
            }
            if (adaptorDataMappingList.ContainsKey("productcombinationchild"))
            {
                childMapping = adaptorDataMappingList["productcombinationchild"];
            }

            // All three mappings, for fields, parents and children, must exist with non-empty
            // queries. If any one is missing, the whole export is reported as a configuration
            // error.
            if (fieldMapping != null && fieldMapping.builtDataQuery.Length > 0 && parentMapping != null && parentMapping.builtDataQuery.Length > 0 && childMapping != null && childMapping.builtDataQuery.Length > 0)
            {
                try
                {
                    // The connection string here comes from getDatabaseConnectionString rather
                    // than being built inline. One connection serves all three queries in turn.
                    string connectionString = getDatabaseConnectionString(properties);
                    OdbcConnection connection = new OdbcConnection(connectionString);
                    connection.Open();

                    try
                    {
                        //read the combination profiles and their colour and size fields
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to get product combination profiles in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);
                        // First pass: field rows build the combinationProfiles dictionary, keyed
                        // by lowercased profile code. Both later passes depend on this dictionary.
                        OdbcCommand fieldCommand = new OdbcCommand(fieldMapping.builtDataQuery, connection);
                        OdbcDataReader fieldReader = fieldCommand.ExecuteReader();

                        while (fieldReader.Read())
                        {
                            // A row is only used when code, name and type are all mapped and
                            // non-null. Ordering defaults to 0 and profileID defaults to empty
                            // when they are unmapped or null.
                            bool isValid = true;
                            string fieldCode = "";
                            string fieldName = "";
                            string fieldType = "";
                            int fieldOrdering = 0;
                            string profileID = "";

                            if (fieldMapping.exportFieldMap.ContainsKey("profileFieldCode") && fieldReader[fieldMapping.getDataMappingFieldAlias("profileFieldCode")] != DBNull.Value)
                            {
                                fieldCode = fieldReader[fieldMapping.getDataMappingFieldAlias("profileFieldCode")].ToString();
                            }
                            else
                            {
                                isValid = false;
                            }

                            if (fieldMapping.exportFieldMap.ContainsKey("profileFieldName") && fieldReader[fieldMapping.getDataMappingFieldAlias("profileFieldName")] != DBNull.Value)
                            {
                                fieldName = fieldReader[fieldMapping.getDataMappingFieldAlias("profileFieldName")].ToString();
                            }
                            else
                            {
                                isValid = false;
                            }

                            if (fieldMapping.exportFieldMap.ContainsKey("profileFieldType") && fieldReader[fieldMapping.getDataMappingFieldAlias("profileFieldType")] != DBNull.Value)
                            {
                                fieldType = fieldReader[fieldMapping.getDataMappingFieldAlias("profileFieldType")].ToString();
                            }
                            else
                            {
                                isValid = false;
                            }

                            // A non-numeric ordering value makes Convert.ToInt32 throw, which
                            // reaches the inner catch and fails the entire export.
                            if (fieldMapping.exportFieldMap.ContainsKey("profileFieldOrdering") && fieldReader[fieldMapping.getDataMappingFieldAlias("profileFieldOrdering")] != DBNull.Value)
                            {
                                fieldOrdering = Convert.ToInt32(fieldReader[fieldMapping.getDataMappingFieldAlias("profileFieldOrdering")]);
                            }

                            // profileID links a colour or size value row to its profile. It is not
                            // needed for a type "2" profile row, whose own code is the profile
                            // key.
                            if (fieldMapping.exportFieldMap.ContainsKey("combinationProfileID") && fieldReader[fieldMapping.getDataMappingFieldAlias("combinationProfileID")] != DBNull.Value)
                            {
                                profileID = fieldReader[fieldMapping.getDataMappingFieldAlias("combinationProfileID")].ToString();
                            }

                            if (isValid)
                            {
                                ESDRecordCombinationProfile profile = null;
                                ESDRecordCombinationProfileField profileField = null;

                                // A type "2" row defines a profile. A blank code, or any type
                                // other than 0, 1 or 2, fails both branches, and the row is
                                // ignored.
                                if (!string.IsNullOrWhiteSpace(fieldCode) && fieldType == profileFieldType)
                                {
                                    if (!combinationProfiles.TryGetValue(fieldCode.ToLower(), out profile))
                                    {
                                        profile = new ESDRecordCombinationProfile();
                                        profile.combinationFields = new ESDRecordCombinationProfileField[0];
                                        combinationProfiles.Add(fieldCode.ToLower(), profile);
                                    }
                                    // The ID and name are overwritten on every matching row, so a
                                    // profile first created from a colour or size row is completed
                                    // here. The order of rows in the field query therefore does
                                    // not matter, and the last type "2" row for a code wins.
                                    profile.keyComboProfileID = fieldCode;
                                    profile.profileName = fieldName;
                                }
                                else if ((fieldType == colourFieldType || fieldType == sizeFieldType) && !string.IsNullOrWhiteSpace(profileID))
                                {
                                    // A colour or size row may arrive before its profile row. In
                                    // that case it creates the profile with only an ID, and the
                                    // name is filled in if a type "2" row for the same code
                                    // follows.
                                    if (!combinationProfiles.TryGetValue(profileID.ToLower(), out profile))
                                    {
                                        profile = new ESDRecordCombinationProfile();
                                        profile.combinationFields = new ESDRecordCombinationProfileField[0];
                                        combinationProfiles.Add(profileID.ToLower(), profile);
                                        profile.keyComboProfileID = profileID;
                                    }

                                    // Each profile has at most one colour field and one size
                                    // field, identified as type plus lowercased profile ID. For
                                    // example, a colour row for profile TEE gives "0|tee".
                                    string profileFieldID = fieldType + "|" + profileID.ToLower();
                                    foreach (ESDRecordCombinationProfileField existingField in profile.combinationFields)
                                    {
                                        if (existingField.keyComboProfileFieldID == profileFieldID)
                                        {
                                            profileField = existingField;
                                            break;
                                        }
                                    }

                                    // A field is created by the first value row of its type.
                                    // Ordering values on later rows for the same field are
                                    // ignored.
                                    if (profileField == null)
                                    {
                                        profileField = new ESDRecordCombinationProfileField();
                                        profileField.keyComboProfileFieldID = profileFieldID;
                                        profileField.ordering = fieldOrdering;
                                        profileField.fieldName = fieldType == colourFieldType ? colourFieldName : sizeFieldName;
                                        profileField.fieldValueIDs = new string[0];
                                        profileField.fieldValues = new string[0];

                                        // The record fields are arrays, so each new entry grows a
                                        // copy by one slot and assigns it back.
                                        ESDRecordCombinationProfileField[] profileFields = profile.combinationFields;
                                        Array.Resize(ref profileFields, profileFields.Length + 1);
                                        profileFields[profileFields.Length - 1] = profileField;
                                        profile.combinationFields = profileFields;
                                    }

                                    // Value codes are deduplicated case-insensitively. A second
                                    // row coded "red" after "RED" adds nothing, and the first
                                    // row's casing and display name are kept.
                                    bool valueExists = false;
                                    foreach (string valueID in profileField.fieldValueIDs)
                                    {
                                        if (valueID.ToLower() == fieldCode.ToLower())
                                        {
                                            valueExists = true;
                                            break;
                                        }
                                    }

                                    if (!valueExists)
                                    {
                                        // fieldValueIDs and fieldValues are grown together, so
                                        // index i of each refers to the same value. The code goes
                                        // in the ID array and the row's name goes in the display
                                        // array.
                                        string[] valueIDs = profileField.fieldValueIDs;
                                        Array.Resize(ref valueIDs, valueIDs.Length + 1);
                                        valueIDs[valueIDs.Length - 1] = fieldCode;
                                        profileField.fieldValueIDs = valueIDs;

                                        string[] values = profileField.fieldValues;
                                        Array.Resize(ref values, values.Length + 1);
                                        values[values.Length - 1] = fieldName;
                                        profileField.fieldValues = values;
                                    }
                                }
                            }
                        }
                        // Each reader is closed before the next command is run on the same
                        // connection.
                        fieldReader.Close();

                        //read the child products and group them by their combination format
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to get child products in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);
                        // Second pass: child products are collected only for matching against
                        // parent formats. They are not emitted on their own.
                        OdbcCommand childCommand = new OdbcCommand(childMapping.builtDataQuery, connection);
                        OdbcDataReader childReader = childCommand.ExecuteReader();

                        while (childReader.Read())
                        {
                            // Child rows need both a product ID and a combination format. Rows
                            // missing either are skipped.
                            if (childMapping.exportFieldMap.ContainsKey("keyProductID") && childReader[childMapping.getDataMappingFieldAlias("keyProductID")] != DBNull.Value && childMapping.exportFieldMap.ContainsKey("keyProductComboFormat") && childReader[childMapping.getDataMappingFieldAlias("keyProductComboFormat")] != DBNull.Value)
                            {
                                string keyProductID = childReader[childMapping.getDataMappingFieldAlias("keyProductID")].ToString();
                                string comboFormat = childReader[childMapping.getDataMappingFieldAlias("keyProductComboFormat")].ToString();
                                List<string> childProducts = null;

                                // Formats are grouped case-insensitively, so "TEE-\C" and "tee-\c"
                                // share a single list.
                                if (!childProductsByFormat.TryGetValue(comboFormat.ToLower(), out childProducts))
                                {
                                    childProducts = new List<string>();
                                    childProductsByFormat.Add(comboFormat.ToLower(), childProducts);
                                }
                                // Duplicate child IDs are kept in the list, but they make the
                                // parent pass fail, as noted below.
                                childProducts.Add(keyProductID);
                            }
                        }
                        childReader.Close();

                        //read the parent products and match their child products against each colour and size combination
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to get parent products in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);
                        // Third pass: each parent row is expanded into child combinations using
                        // its format string and the colour and size values of its profile.
                        OdbcCommand parentCommand = new OdbcCommand(parentMapping.builtDataQuery, connection);
                        OdbcDataReader parentReader = parentCommand.ExecuteReader();

                        while (parentReader.Read())
                        {
                            // Parent rows need a product ID, a format and a profile ID. Otherwise
                            // they are skipped.
                            if (parentMapping.exportFieldMap.ContainsKey("keyProductID") && parentReader[parentMapping.getDataMappingFieldAlias("keyProductID")] != DBNull.Value && parentMapping.exportFieldMap.ContainsKey("keyProductComboFormat") && parentReader[parentMapping.getDataMappingFieldAlias("keyProductComboFormat")] != DBNull.Value && parentMapping.exportFieldMap.ContainsKey("combinationProfileID") && parentReader[parentMapping.getDataMappingFieldAlias("combinationProfileID")] != DBNull.Value)
                            {
                                string keyProductID = parentReader[parentMapping.getDataMappingFieldAlias("keyProductID")].ToString();
                                string comboFormat = parentReader[parentMapping.getDataMappingFieldAlias("keyProductComboFormat")].ToString();
                                string comboProfileID = parentReader[parentMapping.getDataMappingFieldAlias("combinationProfileID")].ToString();
                                ESDRecordCombinationProfile profile = null;

                                // A parent whose profile ID matches no profile, compared
                                // case-insensitively, is dropped completely.
                                if (combinationProfiles.TryGetValue(comboProfileID.ToLower(), out profile))
                                {
                                    List<ESDRecordProductCombination> productCombinations = new List<ESDRecordProductCombination>();
                                    ESDRecordProductCombinationParent parentRecord = new ESDRecordProductCombinationParent();
                                    // The profile's own ID casing is used here, taken from its
                                    // profile row, or from the first colour or size row if no
                                    // profile row was read. The parent row's casing is not used.
                                    parentRecord.keyComboProfileID = profile.keyComboProfileID;
                                    parentRecord.keyProductID = keyProductID;
                                    List<string> childProducts = null;

                                    // If no child products share this format, the parent is still
                                    // emitted, with an empty combination list.
                                    if (childProductsByFormat.TryGetValue(comboFormat.ToLower(), out childProducts))
                                    {
                                        Dictionary<string, string> childProductLookup = new Dictionary<string, string>();
                                        for (int c = 0; c < childProducts.Count; c++)
                                        {
                                            // The lookup maps a lowercased child ID back to its
                                            // original casing. Dictionary.Add throws on a repeated
                                            // key, so the same child ID appearing twice for a
                                            // format, even in different case, aborts the export
                                            // through the inner catch.
                                            childProductLookup.Add(childProducts[c].ToLower(), childProducts[c]);
                                        }

                                        string[] colourValueIDs = null;
                                        string[] colourValues = null;
                                        string colourProfileFieldID = "";
                                        string[] sizeValueIDs = null;
                                        string[] sizeValues = null;
                                        string sizeProfileFieldID = "";

                                        // The colour and size fields are located by the display
                                        // names assigned when the fields were built. A profile
                                        // with neither field produces no combinations.
                                        if (profile.combinationFields != null)
                                        {
                                            for (int f = 0; f < profile.combinationFields.Length; f++)
                                            {
                                                if (profile.combinationFields[f].fieldName == colourFieldName)
                                                {
                                                    colourValueIDs = profile.combinationFields[f].fieldValueIDs;
                                                    colourValues = profile.combinationFields[f].fieldValues;
                                                    colourProfileFieldID = profile.combinationFields[f].keyComboProfileFieldID;
                                                }
                                                else if (profile.combinationFields[f].fieldName == sizeFieldName)
                                                {
                                                    sizeValueIDs = profile.combinationFields[f].fieldValueIDs;
                                                    sizeValues = profile.combinationFields[f].fieldValues;
                                                    sizeProfileFieldID = profile.combinationFields[f].keyComboProfileFieldID;
                                                }
                                            }
                                        }

                                        // With both fields present, every colour and size pair is
                                        // tried. Only codes that match an existing child product
                                        // become combinations.
                                        if (colourValueIDs != null && sizeValueIDs != null)
                                        {
                                            for (int c = 0; c < colourValueIDs.Length; c++)
                                            {
                                                for (int s = 0; s < sizeValueIDs.Length; s++)
                                                {
                                                    // \C or \c is replaced with the colour value code
                                                    // and \S or \s with the size code. For example,
                                                    // format TEE-\C-\S with RED and M gives TEE-RED-M,
                                                    // which is then looked up as tee-red-m.
                                                    string childProductCode = comboFormat.Replace("\\C", colourValueIDs[c]).Replace("\\c", colourValueIDs[c]).Replace("\\S", sizeValueIDs[s]).Replace("\\s", sizeValueIDs[s]);
                                                    if (childProductLookup.ContainsKey(childProductCode.ToLower()))
                                                    {
                                                        ESDRecordProductCombination productCombination = new ESDRecordProductCombination();
                                                        productCombination.keyProductID = childProductLookup[childProductCode.ToLower()];
                                                        // Each pair holds the profile field ID and the value
                                                        // ID. The value ID is built as field ID plus raw
                                                        // code, such as "0|tee" and "0|tee|RED". This
                                                        // matches the prefixed fieldValueIDs produced after
                                                        // this loop.
                                                        productCombination.fieldValueCombinations = new string[][] {
                                                            new string[] { colourFieldType + "|" + comboProfileID.ToLower(), colourProfileFieldID + "|" + colourValueIDs[c] },
                                                            new string[] { sizeFieldType + "|" + comboProfileID.ToLower(), sizeProfileFieldID + "|" + sizeValueIDs[s] }
                                                        };
                                                        productCombinations.Add(productCombination);
                                                    }
                                                }
                                            }
                                        }
                                        else if (colourValueIDs != null)
                                        {
                                            // Colour-only profiles substitute only the colour
                                            // placeholders. Any size placeholder stays in the code
                                            // and will normally match no child.
                                            for (int c = 0; c < colourValueIDs.Length; c++)
                                            {
                                                string childProductCode = comboFormat.Replace("\\C", colourValueIDs[c]).Replace("\\c", colourValueIDs[c]);
                                                if (childProductLookup.ContainsKey(childProductCode.ToLower()))
                                                {
                                                    ESDRecordProductCombination productCombination = new ESDRecordProductCombination();
                                                    productCombination.keyProductID = childProductLookup[childProductCode.ToLower()];
                                                    productCombination.fieldValueCombinations = new string[][] {
                                                        new string[] { colourFieldType + "|" + comboProfileID.ToLower(), colourProfileFieldID + "|" + colourValueIDs[c] }
                                                    };
                                                    productCombinations.Add(productCombination);
                                                }
                                            }
                                        }
                                        else if (sizeValueIDs != null)
                                        {
                                            // Size-only profiles mirror the colour-only case and
                                            // substitute only the size placeholders.
                                            for (int s = 0; s < sizeValueIDs.Length; s++)
                                            {
                                                string childProductCode = comboFormat.Replace("\\S", sizeValueIDs[s]).Replace("\\s", sizeValueIDs[s]);
                                                if (childProductLookup.ContainsKey(childProductCode.ToLower()))
                                                {
                                                    ESDRecordProductCombination productCombination = new ESDRecordProductCombination();
                                                    productCombination.keyProductID = childProductLookup[childProductCode.ToLower()];
                                                    productCombination.fieldValueCombinations = new string[][] {
                                                        new string[] { sizeFieldType + "|" + comboProfileID.ToLower(), sizeProfileFieldID + "|" + sizeValueIDs[s] }
                                                    };
                                                    productCombinations.Add(productCombination);
                                                }
                                            }
                                        }
                                    }

                                    // The parent is added whether or not any of its children
                                    // matched.
                                    parentRecord.productCombinations = productCombinations.ToArray();
                                    parentRecords.Add(parentRecord);
                                }
                            }
                        }
                        parentReader.Close();

                        //prefix each field value ID with the ID of its profile field
                        foreach (ESDRecordCombinationProfile profile in combinationProfiles.Values)
                        {
                            // This prefixing must run after the parent pass. The colour and size
                            // arrays used above are the same arrays, and prefixing them earlier
                            // would substitute "0|tee|RED" into the child codes. After this step
                            // each value ID has the form of its field ID plus the raw code.
                            for (int f = 0; f < profile.combinationFields.Length; f++)
                            {
                                for (int v = 0; v < profile.combinationFields[f].fieldValueIDs.Length; v++)
                                {
                                    profile.combinationFields[f].fieldValueIDs[v] = profile.combinationFields[f].keyComboProfileFieldID + "|" + profile.combinationFields[f].fieldValueIDs[v];
                                }
                            }
                        }

                        // Unlike the attachment export, no column list is reported for
                        // combinations.
                        configs.Add("dataFields", "");
                        dataObtained = true;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product Combination data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", "Combination Fields SQL: " + fieldMapping.builtDataQuery + " Combination Parent Products SQL: " + parentMapping.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception ex)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Product Combinations data from " + CONNECTOR_INTERNAL_NAME + " data source.", ex.Message + "Combination Fields SQL: " + fieldMapping.builtDataQuery + " Combination Parent Products SQL: " + parentMapping.builtDataQuery, MessageLogEvent.ERROR);
                        esDocument.message = "An error occurred whilst trying to obtain Product Combinations data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    connection.Close();
                }
                catch (Exception ex)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", ex.Message + " Combination Fields SQL: " + fieldMapping.builtDataQuery + " Combination Parent Products SQL: " + parentMapping.builtDataQuery, MessageLogEvent.ERROR);
                    esDocument.message = "The Product Combinations could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Connector application.";
                    esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                esDocument.message = "The Product Combinations could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Product Combination Exports not being configured correctly. Please review the Connector application's Product Combination Fields, and Product Combination Parent Products export.";
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // On success the document holds the parent records and every profile collected in the
            // first pass. Profiles that no parent referenced are included.
            if (dataObtained)
            {
                esDocument.dataRecords = parentRecords.ToArray();
                esDocument.combinationProfiles = combinationProfiles.Values.ToArray();
                esDocument.configs = configs;
                esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esDocument.message = "Data successfully obtained.";
            }

            return esDocument;
        }
    }
}
