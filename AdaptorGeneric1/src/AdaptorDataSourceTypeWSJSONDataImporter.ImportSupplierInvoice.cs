/*
 * Builds the outbound payload for one supplier invoice from its mapping templates, then sends it
 * to a JSON web service data source or writes it to a local file. The record is serialized to a
 * JToken and stored under invoiceRecord in the shared request parameters. Line, tax, attribute,
 * surcharge and payment fragments are each rendered by filling {field} placeholders in a mapping's
 * sourceContent and evaluating the result. Child fragments are joined and placed into their
 * parent's placeholder, innermost first, and a child mapping is used only when it points at the
 * same web service JSON data source as the invoice mapping. The finished invoice text is split
 * into one or more requests, sent in order with paging values carried from one web request to the
 * next, and the returned ESDocument is marked successful only when the request loop flags the
 * import complete.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataImporter
    {
        /// <summary>
        /// Takes the invoice record, one mapping per section of the payload and a session ID. The
        /// sections are invoice, non-text line, text line, line tax, line attribute value, line
        /// attribute profile, payment, surcharge and surcharge tax. The session ID replaces the
        /// session hook in every template and request URI. Any section mapping may be null, which
        /// leaves that section's placeholder empty. A null invoice mapping fails inside the try
        /// block and comes back as an error status and message on the returned ESDocument.
        /// </summary>
        public static ESDocument importSupplierInvoice(AdaptorGeneric1 adaptor, ESDRecordSupplierInvoice esRecordSupplierInvoice, AdaptorDataMapping supplierInvoiceImport, AdaptorDataMapping supplierInvoiceImportLine, AdaptorDataMapping supplierInvoiceImportLineText, AdaptorDataMapping supplierInvoiceImportLineTax, AdaptorDataMapping supplierInvoiceImportLineAttribute, AdaptorDataMapping supplierInvoiceImportLineAttributeProfile, AdaptorDataMapping supplierInvoiceImportPayment, AdaptorDataMapping supplierInvoiceImportSurcharge, AdaptorDataMapping supplierInvoiceImportSurchargeTax, string dataSourceSessionID)
        {
            // The result starts as an unknown-error document. It is overwritten only by a
            // file-write failure, a web request result, the catch block or the final success
            // check. If none of these run, as when the single request of a run is skipped, the
            // caller gets this unknown-error status back.
            ESDocument esDocument = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 105, "", DATA_SOURCE_INTERNAL_NAME));
            // Decides the outcome after the try block. It becomes true when the last request is
            // sent to the web service, when a file write succeeds, or when a request after the
            // first is skipped at the final request number. A file-write failure sets it back to
            // false. When true, it overrides any status set earlier with RESULT_SUCCESS.
            bool importsComplete = false;

            // These lists are reused across records: each rendering pass fills one, substitutes it
            // into a template and clears it. String.Replace consumes a placeholder at its first
            // matching field. A field left over from the previous record would therefore win over
            // the current record's value, which is why the Clear calls after each pass matter.
            List<DataMappingImportField> invoiceFieldList = new List<DataMappingImportField>();
            List<DataMappingImportField> lineFieldList = new List<DataMappingImportField>();
            List<DataMappingImportField> taxFieldList = new List<DataMappingImportField>();
            List<DataMappingImportField> surchargeFieldList = new List<DataMappingImportField>();
            List<DataMappingImportField> paymentFieldList = new List<DataMappingImportField>();
            List<DataMappingImportField> attributeLineFieldList = new List<DataMappingImportField>();
            List<DataMappingImportField> attributeProfileLineFieldList = new List<DataMappingImportField>();

            // Accumulated fragments for the three top-level collections. Each stays empty when its
            // mapping is missing or bound to another data source, so {lines}, {surcharges} and
            // {payments} are then replaced with nothing.
            string lineString = "";
            string surchargeString = "";
            string paymentString = "";

            // Fallback result object. Every web request replaces it with the return value of
            // importDataIntoWebService, and only those returned results are copied onto the
            // document handed back to the caller.
            WebResultHTTPResponse webResult = new WebResultHTTPResponse(10, "Unable to upload the ESD data to the data source.");
            // Shared parameter object passed to every evaluateJSONExpression call and changed in
            // place. The serialized record is stored in it before any template is evaluated. The
            // paging keys are reset before the first request and advanced between requests, so
            // later evaluations see the values left by earlier steps.
            JToken httpRequestParameters = UtilsDataParserWebServiceJSON.getRequestParams();

            // Separator placed between consecutive rendered fragments of the same collection. For
            // JSON output, two taxes rendered as A and B join to "A,B". When the data source type
            // is CSV the separator is empty and they join to "AB", so any row separation has to
            // come from the templates themselves.
            string jsonStructureDataTypeEnding = ",";

            try
            {
                // The cast throws InvalidCastException when the invoice mapping's data source is
                // not an AdaptorDataSourceWSJSON, and a null mapping throws
                // NullReferenceException. Both land in the outer catch and are reported as an
                // incorrect configuration.
                AdaptorDataSourceWSJSON adaptorDataSource = ((AdaptorDataSourceWSJSON)supplierInvoiceImport.adaptorDataSource);
                // Every child mapping is compared against this ID. A child mapping configured
                // against any other data source is ignored and adds nothing to the payload, even
                // when its own data source is also a web service JSON source.
                int parentAdaptorDataSourceID = supplierInvoiceImport.adaptorDataSource.adaptorDataSourceID;

                // The comparison is exact and case-sensitive, so only the value "CSV" switches the
                // separator off; "csv" keeps the comma.
                if (adaptorDataSource.dataSourceDataType == "CSV")
                {
                    // Trailing whitespace aside, this leaves fragments of CSV output directly
                    // concatenated with no character between them.
                    jsonStructureDataTypeEnding = "";                   
                }

                // Alter the JSON serializer to make sure that it picks up all properties missed when serializing the object.
                JsonSerializer jsonSerializer = new JsonSerializer();
                // Populate does not carry the Ignore flag, so properties holding default values
                // such as 0 or false are still written. Include writes properties whose value is
                // null. Together they give the token tree a property for every serialized member
                // of the record, even unset ones.
                jsonSerializer.DefaultValueHandling = DefaultValueHandling.Populate;
                jsonSerializer.NullValueHandling = NullValueHandling.Include;

                // Convert the E-Commerce document to a generic JSON serializable structure so that this can be used to provide the data import mapping configuration.
                JToken esDocumentJSON = JToken.FromObject(esRecordSupplierInvoice, jsonSerializer);
                // Set before any fragment is rendered, so every template evaluation below receives
                // the whole invoice record in its parameters, not only the token of the record
                // being rendered.
                httpRequestParameters["invoiceRecord"] = esDocumentJSON;

                // IMPORT INVOICE LINES
                if (supplierInvoiceImportLine != null || supplierInvoiceImportLineText != null)
                {
                    // The outer check needs only one of the two line mappings to be non-null. Each
                    // line is then routed by its lineType to the non-text or the text mapping, and
                    // a line whose mapping is null or bound to another data source produces no
                    // output. The message helper's return value is discarded here, so progress
                    // messages leave the result document unchanged.
                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, "Generating JSON data for supplier invoice lines.", DATA_SOURCE_INTERNAL_NAME);
                    // Position counters for the current entry of lines[*], starting at 1 and 0
                    // respectively. They are also written into nested tax and attribute records as
                    // lineNumber and lineIndex, so those children carry their parent line's
                    // position. On the third line, both children see lineNumber 3 and lineIndex 2.
                    int taxLineCount = 0;
                    int taxLineIndex = -1;

                    // Loop through all lines extracted from data source
                    IEnumerable<JToken> jsonTokenInvoiceLines = esDocumentJSON.SelectTokens("lines[*]"); 
                    // JToken.FromObject keeps list order, so the n-th token here is the n-th
                    // element of esRecordSupplierInvoice.lines. The lineType checks below index
                    // that list directly with the same counter.
                    foreach (JToken jsonToken in jsonTokenInvoiceLines) 
                    {
                        // Both counters advance before any work on the line. The text and non-text
                        // branches therefore share one numbering, and a skipped line still uses up
                        // its number.
                        taxLineCount++;
                        taxLineIndex++;

                        // Line type routing is case-insensitive through ToUpper, so "text" and
                        // "Text" both count as text lines. A line with a null lineType throws here
                        // and aborts the whole import through the outer catch. Non-text lines also
                        // need the line mapping to sit on the same web service JSON data source as
                        // the invoice mapping.
                        if (esRecordSupplierInvoice.lines[taxLineIndex].lineType.ToUpper() != "TEXT" &&
                            supplierInvoiceImportLine != null && supplierInvoiceImportLine.adaptorDataSource != null && supplierInvoiceImportLine.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON && supplierInvoiceImportLine.adaptorDataSource.adaptorDataSourceID == parentAdaptorDataSourceID)
                        {
                            // IMPORT INVOICE LINE TAXES
                            string taxString = "";
                            // taxString is declared inside the line loop, so each line starts
                            // empty and one line's taxes never appear under another line. When the
                            // tax mapping is null or foreign, the line is still rendered with an
                            // empty {taxes} placeholder.
                            if (supplierInvoiceImportLineTax != null && supplierInvoiceImportLineTax.adaptorDataSource != null && supplierInvoiceImportLineTax.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON && supplierInvoiceImportLineTax.adaptorDataSource.adaptorDataSourceID == parentAdaptorDataSourceID)
                            {
                                // taxCount numbers the current line's taxes from 1 and taxIndex
                                // from 0, and both restart for every line. Only a taxIndex above 0
                                // adds a separator, so the first tax of each line is written
                                // without a leading one.
                                int taxCount = 0;
                                int taxIndex = -1;
                                // Taxes are the entries of the current line token's taxes array,
                                // not of the whole invoice.
                                IEnumerable<JToken> jsonTokenTaxes = jsonToken.SelectTokens("taxes[*]");
                                foreach (JToken jsonTokenTax in jsonTokenTaxes)
                                {
                                    taxCount++;
                                    taxIndex++;

                                    // These four positional fields give each tax its own position
                                    // and its parent line's position. For the second tax of the
                                    // first line they are taxLineNumber 2, taxLineIndex 1,
                                    // lineNumber 1 and lineIndex 0.
                                    taxFieldList.Add(new DataMappingImportField("taxLineNumber", taxCount));
                                    taxFieldList.Add(new DataMappingImportField("taxLineIndex", taxIndex));
                                    taxFieldList.Add(new DataMappingImportField("lineNumber", taxLineCount));
                                    taxFieldList.Add(new DataMappingImportField("lineIndex", taxLineIndex));
                                    // Each call adds one named field for the current tax token,
                                    // passing the tax mapping and the tax's own index. The numeric
                                    // argument and the default string are per-field settings
                                    // handed to the helper unchanged.
                                    addDataRecordFieldToImportFieldList("keySupplierInvoiceID", 0, "", ref taxFieldList, supplierInvoiceImportLineTax, jsonTokenTax, taxIndex);
                                    addDataRecordFieldToImportFieldList("keySupplierInvoiceLineID", 0, "", ref taxFieldList, supplierInvoiceImportLineTax, jsonTokenTax, taxIndex);
                                    addDataRecordFieldToImportFieldList("keyTaxcodeID", 0, "", ref taxFieldList, supplierInvoiceImportLineTax, jsonTokenTax, taxIndex);
                                    addDataRecordFieldToImportFieldList("taxcode", 0, "", ref taxFieldList, supplierInvoiceImportLineTax, jsonTokenTax, taxIndex);
                                    addDataRecordFieldToImportFieldList("taxcodeLabel", 0, "", ref taxFieldList, supplierInvoiceImportLineTax, jsonTokenTax, taxIndex);
                                    addDataRecordFieldToImportFieldList("taxRate", 3, "", ref taxFieldList, supplierInvoiceImportLineTax, jsonTokenTax, taxIndex);
                                    addDataRecordFieldToImportFieldList("language", 0, "", ref taxFieldList, supplierInvoiceImportLineTax, jsonTokenTax, taxIndex);
                                    addDataRecordFieldToImportFieldList("quantity", 3, "", ref taxFieldList, supplierInvoiceImportLineTax, jsonTokenTax, taxIndex);
                                    addDataRecordFieldToImportFieldList("priceTax", 3, "", ref taxFieldList, supplierInvoiceImportLineTax, jsonTokenTax, taxIndex);
                                    addDataRecordFieldToImportFieldList("priceTotalTax", 3, "", ref taxFieldList, supplierInvoiceImportLineTax, jsonTokenTax, taxIndex);
                                    addDataRecordFieldToImportFieldList("internalID", 0, "", ref taxFieldList, supplierInvoiceImportLineTax, jsonTokenTax, taxIndex);

                                    // The tax mapping's sourceContent is the template. Each
                                    // {fieldName} in it is replaced with that field's value as
                                    // text, and because String.Replace replaces every occurrence,
                                    // a placeholder used twice gets the same value in both places.
                                    string taxLineString = supplierInvoiceImportLineTax.sourceContent;
                                    foreach (DataMappingImportField field in taxFieldList)
                                    {
                                        // Values go in through ToString, so the int counters added
                                        // above appear as plain digits; lineNumber 3 becomes the
                                        // character 3.
                                        taxLineString = taxLineString.Replace("{" + field.sourceFieldName + "}", field.destinationFieldValue.ToString());
                                    }
                                    // The session hook is replaced before evaluation, so the
                                    // template is evaluated with the real session ID. The call
                                    // also gets the shared parameters and the tax's index. The
                                    // separator goes before every tax after the first: three taxes
                                    // build up as A, then A,B, then A,B,C.
                                    taxString = taxString + (taxIndex > 0 ? jsonStructureDataTypeEnding : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(taxLineString.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), httpRequestParameters, taxIndex, 0, 1);
                                    // Empties the list so the next tax starts with only its own
                                    // fields. Without this, the previous tax's entries would be
                                    // matched first and fill the placeholders.
                                    taxFieldList.Clear();
                                }
                            }

                            // IMPORT INVOICE LINE ATTRIBUTE PROFILES
                            string attributeProfileString = "";
                            // attributeProfileString collects this line's rendered profiles and
                            // later replaces the line's {attributes} placeholder. It stays empty
                            // when the profile mapping is missing or foreign. Attribute values are
                            // then never rendered either, because they are only processed inside a
                            // profile.
                            if (supplierInvoiceImportLineAttributeProfile != null && supplierInvoiceImportLineAttributeProfile.adaptorDataSource != null && supplierInvoiceImportLineAttributeProfile.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON && supplierInvoiceImportLineAttributeProfile.adaptorDataSource.adaptorDataSourceID == parentAdaptorDataSourceID)
                            {
                                // Profile counters restart for each line: the first profile of
                                // every line is number 1, index 0.
                                int attributeProfileLineCount = 0;
                                int attributeProfileLineIndex = -1;
                                // Profiles are the entries of the line's attributes array. Each
                                // profile's own values array holds the attribute value records
                                // rendered by the inner loop.
                                IEnumerable<JToken> jsonTokenAttributeProfiles = jsonToken.SelectTokens("attributes[*]");
                                foreach (JToken jsonTokenAttributeProfile in jsonTokenAttributeProfiles)
                                {
                                    attributeProfileLineCount++;
                                    attributeProfileLineIndex++;

                                    // IMPORT INVOICE LINE ATTRIBUTES
                                    string attributeLineString = "";
                                    // attributeLineString is reset per profile, so each profile's
                                    // {values} placeholder receives only its own values. When the
                                    // value mapping is unusable, the profile is still rendered,
                                    // just with an empty {values}.
                                    if (supplierInvoiceImportLineAttribute != null && supplierInvoiceImportLineAttribute.adaptorDataSource != null && supplierInvoiceImportLineAttribute.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON && supplierInvoiceImportLineAttribute.adaptorDataSource.adaptorDataSourceID == parentAdaptorDataSourceID)
                                    {
                                        int attributeLineCount = 0;
                                        int attributeLineIndex = -1;
                                        // Values are read from the current profile token, so the
                                        // value counters below count within one profile and
                                        // restart for the next.
                                        IEnumerable<JToken> jsonTokenAttributes = jsonTokenAttributeProfile.SelectTokens("values[*]");
                                        foreach (JToken jsonTokenAttribute in jsonTokenAttributes)
                                        {
                                            attributeLineCount++;
                                            attributeLineIndex++;

                                            attributeLineFieldList.Add(new DataMappingImportField("attributeProfileLineNumber", attributeProfileLineCount));
                                            attributeLineFieldList.Add(new DataMappingImportField("attributeProfileLineIndex", attributeProfileLineIndex));
                                            attributeLineFieldList.Add(new DataMappingImportField("attributeLineNumber", attributeLineCount));
                                            attributeLineFieldList.Add(new DataMappingImportField("attributeLineIndex", attributeLineIndex));
                                            attributeLineFieldList.Add(new DataMappingImportField("lineNumber", taxLineCount));
                                            attributeLineFieldList.Add(new DataMappingImportField("lineIndex", taxLineIndex));
                                            // Value fields are read from the value token using the
                                            // value's index within its profile, not its position
                                            // in the line.
                                            addDataRecordFieldToImportFieldList("keySupplierInvoiceID", 0, "", ref attributeLineFieldList, supplierInvoiceImportLineAttribute, jsonTokenAttribute, attributeLineIndex);
                                            addDataRecordFieldToImportFieldList("keySupplierInvoiceLineID", 0, "", ref attributeLineFieldList, supplierInvoiceImportLineAttribute, jsonTokenAttribute, attributeLineIndex);
                                            addDataRecordFieldToImportFieldList("keyAttributeProfileID", 0, "", ref attributeLineFieldList, supplierInvoiceImportLineAttribute, jsonTokenAttribute, attributeLineIndex);
                                            addDataRecordFieldToImportFieldList("keySupplierInvoiceLineAttributeProfileID", 0, "", ref attributeLineFieldList, supplierInvoiceImportLineAttribute, jsonTokenAttribute, attributeLineIndex);
                                            addDataRecordFieldToImportFieldList("keyAttributeID", 0, "", ref attributeLineFieldList, supplierInvoiceImportLineAttribute, jsonTokenAttribute, attributeLineIndex);
                                            addDataRecordFieldToImportFieldList("attributeCode", 0, "", ref attributeLineFieldList, supplierInvoiceImportLineAttribute, jsonTokenAttribute, attributeLineIndex);
                                            addDataRecordFieldToImportFieldList("attributeName", 0, "", ref attributeLineFieldList, supplierInvoiceImportLineAttribute, jsonTokenAttribute, attributeLineIndex);
                                            addDataRecordFieldToImportFieldList("attributeValue", 0, "", ref attributeLineFieldList, supplierInvoiceImportLineAttribute, jsonTokenAttribute, attributeLineIndex);
                                            addDataRecordFieldToImportFieldList("internalID", 0, "", ref attributeLineFieldList, supplierInvoiceImportLineAttribute, jsonTokenAttribute, attributeLineIndex);

                                            // Uses the value mapping's template, filled with this
                                            // value's fields only.
                                            string attributeString = supplierInvoiceImportLineAttribute.sourceContent;
                                            foreach (DataMappingImportField field in attributeLineFieldList)
                                            {
                                                attributeString = attributeString.Replace("{" + field.sourceFieldName + "}", field.destinationFieldValue.ToString());
                                            }
                                            // Separator and index follow the same scheme as taxes,
                                            // restarting for every profile. Two values render as
                                            // V1,V2, and the next profile's first value again has
                                            // no leading separator.
                                            attributeLineString = attributeLineString + (attributeLineIndex > 0 ? jsonStructureDataTypeEnding : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(attributeString.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), httpRequestParameters, attributeLineIndex, 0, 1);
                                            // Cleared per value because the list is shared by
                                            // every value of every profile and line.
                                            attributeLineFieldList.Clear();
                                        }
                                    }

                                    // Added only after the inner loop has finished, so
                                    // attributeLineString already holds every value of this
                                    // profile when the profile template is rendered.
                                    attributeProfileLineFieldList.Add(new DataMappingImportField("attributeProfileLineNumber", attributeProfileLineCount));
                                    attributeProfileLineFieldList.Add(new DataMappingImportField("attributeProfileLineIndex", attributeProfileLineIndex));
                                    attributeProfileLineFieldList.Add(new DataMappingImportField("lineNumber", taxLineCount));
                                    attributeProfileLineFieldList.Add(new DataMappingImportField("lineIndex", taxLineIndex));
                                    // Profile fields come from the profile token itself, using the
                                    // profile's index within the line.
                                    addDataRecordFieldToImportFieldList("keySupplierInvoiceID", 0, "", ref attributeProfileLineFieldList, supplierInvoiceImportLineAttributeProfile, jsonTokenAttributeProfile, attributeProfileLineIndex);
                                    addDataRecordFieldToImportFieldList("keySupplierInvoiceLineID", 0, "", ref attributeProfileLineFieldList, supplierInvoiceImportLineAttributeProfile, jsonTokenAttributeProfile, attributeProfileLineIndex);
                                    addDataRecordFieldToImportFieldList("keyAttributeProfileID", 0, "", ref attributeProfileLineFieldList, supplierInvoiceImportLineAttributeProfile, jsonTokenAttributeProfile, attributeProfileLineIndex);
                                    addDataRecordFieldToImportFieldList("profileCode", 0, "", ref attributeProfileLineFieldList, supplierInvoiceImportLineAttributeProfile, jsonTokenAttributeProfile, attributeProfileLineIndex);
                                    addDataRecordFieldToImportFieldList("profileName", 0, "", ref attributeProfileLineFieldList, supplierInvoiceImportLineAttributeProfile, jsonTokenAttributeProfile, attributeProfileLineIndex);
                                    addDataRecordFieldToImportFieldList("internalID", 0, "", ref attributeProfileLineFieldList, supplierInvoiceImportLineAttributeProfile, jsonTokenAttributeProfile, attributeProfileLineIndex);

                                    // The profile template is filled with the profile's own fields
                                    // first and only then with its values.
                                    string attributeProfileLineString = supplierInvoiceImportLineAttributeProfile.sourceContent;
                                    foreach (DataMappingImportField field in attributeProfileLineFieldList)
                                    {
                                        attributeProfileLineString = attributeProfileLineString.Replace("{" + field.sourceFieldName + "}", field.destinationFieldValue.ToString());
                                    }
                                    // Values are inserted after the field loop, so text coming
                                    // from the value fragments is not rescanned for the profile's
                                    // {field} placeholders. That text is still part of the string
                                    // evaluated on the next line.
                                    attributeProfileLineString = attributeProfileLineString.Replace("{values}", attributeLineString);
                                    // Profiles are joined with the same separator rule, keyed on
                                    // attributeProfileLineIndex, so profiles P1 and P2 of one line
                                    // become P1,P2.
                                    attributeProfileString = attributeProfileString + (attributeProfileLineIndex > 0 ? jsonStructureDataTypeEnding : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(attributeProfileLineString.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), httpRequestParameters, attributeProfileLineIndex, 0, 1);
                                    // This list is shared across all profiles of all lines, so it
                                    // must be emptied before the next profile.
                                    attributeProfileLineFieldList.Clear();
                                }
                            }

                            // The non-text line record is built last, after its taxes and
                            // profiles, because their rendered strings fill the {taxes} and
                            // {attributes} placeholders of this template.
                            lineFieldList.Add(new DataMappingImportField("lineNumber", taxLineCount));
                            lineFieldList.Add(new DataMappingImportField("lineIndex", taxLineIndex));
                            // Every line field is read from the line token through the non-text
                            // line mapping, using the line's index in lines[*].
                            addDataRecordFieldToImportFieldList("keySupplierInvoiceID", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            // lineType is also offered as a field, so the template can write the
                            // line's type into the output.
                            addDataRecordFieldToImportFieldList("lineType", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("salesInvoiceLineCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("salesInvoiceLineNumber", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("locationCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("locationName", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("keyLocationID", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("UNSPSC", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("language", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceExTax", 3, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceIncTax", 3, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceTax", 3, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceUndiscountedExTax", 3, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceUndiscountedIncTax", 3, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceUndiscountedTax", 3, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceTotalExTax", 3, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceTotalIncTax", 3, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceTotalTax", 3, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceTotalUndiscountedExTax", 3, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceTotalUndiscountedIncTax", 3, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceTotalUndiscountedTax", 3, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("isPriceFree", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("entitySetPrice", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("keySellUnitID", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("sellUnitBaseQuantity", 3, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("unitName", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceReferenceCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceReferenceType", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("isKitted", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("kittedProductSetPrice", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("isReserved", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("keyProductID", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("productCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("productName", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("productDescription", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("salesOrderProductCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("width", 3, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("height", 3, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("depth", 3, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("volume", 3, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("weight", 3, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("widthUnitMeasureCode", 3, "0", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("heightUnitMeasureCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("depthUnitMeasureCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("volumeUnitMeasureCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("weightUnitMeasureCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("keyDownloadID", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("downloadCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("downloadName", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("downloadDescription", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("salesOrderDownloadCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("keyLabourID", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("labourCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("labourName", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("labourDescription", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("salesOrderLabourCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("supplierItemCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("customerInvoiceDownloadCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("customerInvoiceLabourCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("customerInvoiceProductCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("customerInvoiceLineCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("customerInvoiceLineNumber", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("externalKeyLocationID", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("externalLocationCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("externalLocationName", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("isInventoried", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("purchaseOrderDownloadCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("purchaseOrderLabourCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("purchaseOrderProductCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("purchaseOrderLineCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("purchaseOrderLineNumber", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("quantityBackordered", 3, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("quantityDelivered", 3, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("quantityInvoiced", 3, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("quantityOrdered", 3, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("salesOrderLineCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("salesOrderLineNumber", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("keyGLAccountID", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("glAccountCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("glAccountName", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            // internalID gets "0" as its default string instead of an empty one.
                            addDataRecordFieldToImportFieldList("internalID", 1, "0", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);

                            // Same substitution as for taxes, applied to the line mapping's
                            // template with this line's fields only.
                            string lineIndividualString = supplierInvoiceImportLine.sourceContent;
                            foreach (DataMappingImportField field in lineFieldList)
                            {
                                lineIndividualString = lineIndividualString.Replace("{" + field.sourceFieldName + "}", field.destinationFieldValue.ToString());
                            }
                            // Child strings are inserted after field substitution, so their
                            // contents are not rescanned for line placeholders. A line with no
                            // taxes or profiles, or with those mappings unusable, gets empty
                            // strings in both spots.
                            lineIndividualString = lineIndividualString.Replace("{taxes}", taxString);
                            lineIndividualString = lineIndividualString.Replace("{attributes}", attributeProfileString);

                            lineString = lineString + (lineString.Length > 0 ? jsonStructureDataTypeEnding : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(lineIndividualString.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), httpRequestParameters, taxLineIndex, 0, 1);
                            // Cleared because lineFieldList is shared with the text-line branch
                            // and reused for every line.
                            lineFieldList.Clear();
                        }

                        // IMPORT TEXT LINES
                        if (esRecordSupplierInvoice.lines[taxLineIndex].lineType.ToUpper() == "TEXT" &&
                            supplierInvoiceImportLineText != null && supplierInvoiceImportLineText.adaptorDataSource != null && supplierInvoiceImportLineText.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON && supplierInvoiceImportLineText.adaptorDataSource.adaptorDataSourceID == parentAdaptorDataSourceID)
                        {                            
                            // IMPORT INVOICE LINE TEXT
                            lineFieldList.Add(new DataMappingImportField("lineNumber", taxLineCount));
                            // This branch mirrors the non-text check, so each line is rendered by
                            // at most one of the two branches, and a text line gets no tax or
                            // attribute processing. Text lines share the line counters: with a
                            // product line followed by a text line, the text line has lineNumber 2
                            // and lineIndex 1.
                            lineFieldList.Add(new DataMappingImportField("lineIndex", taxLineIndex));
                            addDataRecordFieldToImportFieldList("keySupplierInvoiceID", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("lineType", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("salesInvoiceLineCode", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("salesInvoiceLineNumber", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("locationCode", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("locationName", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("keyLocationID", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("UNSPSC", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("language", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceExTax", 3, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceIncTax", 3, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceTax", 3, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceUndiscountedExTax", 3, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceUndiscountedIncTax", 3, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceUndiscountedTax", 3, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceTotalExTax", 3, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceTotalIncTax", 3, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceTotalTax", 3, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceTotalUndiscountedExTax", 3, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceTotalUndiscountedIncTax", 3, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceTotalUndiscountedTax", 3, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("isPriceFree", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("entitySetPrice", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("keySellUnitID", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("sellUnitBaseQuantity", 3, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("unitName", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceReferenceCode", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("priceReferenceType", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("isKitted", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("kittedProductSetPrice", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("isReserved", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("keyProductID", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("productCode", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("productName", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("productDescription", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("salesOrderProductCode", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("width", 3, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("height", 3, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("depth", 3, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("volume", 3, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("weight", 3, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("widthUnitMeasureCode", 3, "0", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("heightUnitMeasureCode", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("depthUnitMeasureCode", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("volumeUnitMeasureCode", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("weightUnitMeasureCode", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("keyDownloadID", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("downloadCode", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("downloadName", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("downloadDescription", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("salesOrderDownloadCode", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("keyLabourID", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("labourCode", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("labourName", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("labourDescription", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("salesOrderLabourCode", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            // textDescription is requested only for text lines; the non-text field
                            // set has no such field.
                            addDataRecordFieldToImportFieldList("textDescription", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("supplierItemCode", 0, "", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("customerInvoiceDownloadCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("customerInvoiceLabourCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("customerInvoiceProductCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("customerInvoiceLineCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("customerInvoiceLineNumber", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("externalKeyLocationID", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("externalLocationCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("externalLocationName", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("isInventoried", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("purchaseOrderDownloadCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("purchaseOrderLabourCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("purchaseOrderProductCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("purchaseOrderLineCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("purchaseOrderLineNumber", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("quantityBackordered", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("quantityDelivered", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("quantityInvoiced", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("quantityOrdered", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("salesOrderLineCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("salesOrderLineNumber", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("keyGLAccountID", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("glAccountCode", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            addDataRecordFieldToImportFieldList("glAccountName", 0, "", ref lineFieldList, supplierInvoiceImportLine, jsonToken, taxLineIndex);
                            // internalID for text lines is read through the text mapping and
                            // defaults to "0", like the non-text line's internalID.
                            addDataRecordFieldToImportFieldList("internalID", 1, "0", ref lineFieldList, supplierInvoiceImportLineText, jsonToken, taxLineIndex);

                            // Only the text mapping's template is filled here. Text lines get no
                            // {taxes} or {attributes} replacement, so such placeholders reach
                            // evaluateJSONExpression untouched by this method.
                            string lineTextIndividualString = supplierInvoiceImportLineText.sourceContent;
                            foreach (DataMappingImportField field in lineFieldList)
                            {
                                lineTextIndividualString = lineTextIndividualString.Replace("{" + field.sourceFieldName + "}", field.destinationFieldValue.ToString());
                            }
                            // Appended to the same lineString as non-text lines with the same
                            // length-based separator, so the final {lines} content keeps the
                            // invoice's line order.
                            lineString = lineString + (lineString.Length > 0 ? jsonStructureDataTypeEnding : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(lineTextIndividualString.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), httpRequestParameters, taxLineIndex, 0, 1);
                            // Cleared so the next line, text or not, starts with an empty shared
                            // list.
                            lineFieldList.Clear();
                        }    
                    }
                }

                // IMPORT INVOICE SURCHARGES
                if (supplierInvoiceImportSurcharge != null && supplierInvoiceImportSurcharge.adaptorDataSource != null && supplierInvoiceImportSurcharge.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON && supplierInvoiceImportSurcharge.adaptorDataSource.adaptorDataSourceID == parentAdaptorDataSourceID)
                {
                    // Surcharges are processed independently of lines. A null surcharge mapping,
                    // or one bound to a different data source, leaves surchargeString empty.
                    // Surcharge taxes are then skipped too, because they are rendered inside this
                    // block.
                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, "Generating JSON data for supplier invoice surcharges.", DATA_SOURCE_INTERNAL_NAME);
                    // Surcharge counters start at 1 and 0. The surcharge template sees them as
                    // lineNumber and lineIndex, and surcharge taxes see them as
                    // surchargeLineNumber and surchargeLineIndex.
                    int surchargeCount = 0;
                    int surchargeIndex = -1;

                    // Loop through all surcharges of the invoice
                    IEnumerable<JToken> jsonTokenInvoiceSurcharges = esDocumentJSON.SelectTokens("surcharges[*]");
                    // Surcharges are read from the root token's surcharges array, in record order.
                    foreach (JToken jsonToken in jsonTokenInvoiceSurcharges)
                    {
                        surchargeCount++;
                        surchargeIndex++;

                        // IMPORT SURCHARGE TAXES
                        string taxString = "";
                        // The tax string is reset per surcharge, so each surcharge's {taxes}
                        // placeholder receives only its own taxes. This variable reuses the line
                        // tax string's name but lives in a separate scope.
                        if (supplierInvoiceImportSurchargeTax != null && supplierInvoiceImportSurchargeTax.adaptorDataSource != null && supplierInvoiceImportSurchargeTax.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON && supplierInvoiceImportSurchargeTax.adaptorDataSource.adaptorDataSourceID == parentAdaptorDataSourceID)
                        {
                            // Tax counters restart for every surcharge, so each surcharge's first
                            // tax is number 1, index 0, with no leading separator.
                            int surchargeTaxCount = 0;
                            int surchargeTaxIndex = -1;
                            // Taxes are read from the current surcharge token, not from any line.
                            IEnumerable<JToken> jsonTokenTaxes = jsonToken.SelectTokens("taxes[*]");
                            foreach (JToken jsonTokenTax in jsonTokenTaxes)
                            {
                                surchargeTaxCount++;
                                surchargeTaxIndex++;

                                // Surcharge taxes use their own positional field names. For the
                                // first tax of the third surcharge they are taxSurchargeLineNumber
                                // 1, taxSurchargeLineIndex 0, surchargeLineNumber 3 and
                                // surchargeLineIndex 2. taxFieldList is shared with line taxes,
                                // which works only because every pass clears it.
                                taxFieldList.Add(new DataMappingImportField("taxSurchargeLineNumber", surchargeTaxCount));
                                taxFieldList.Add(new DataMappingImportField("taxSurchargeLineIndex", surchargeTaxIndex));
                                taxFieldList.Add(new DataMappingImportField("surchargeLineNumber", surchargeCount));
                                taxFieldList.Add(new DataMappingImportField("surchargeLineIndex", surchargeIndex));
                                // Fields are read from the surcharge tax token through the
                                // surcharge tax mapping. keySupplierInvoiceSurchargeID stands
                                // where keySupplierInvoiceLineID stands for line taxes.
                                addDataRecordFieldToImportFieldList("keySupplierInvoiceID", 0, "", ref taxFieldList, supplierInvoiceImportSurchargeTax, jsonTokenTax, surchargeTaxIndex);
                                addDataRecordFieldToImportFieldList("keySupplierInvoiceSurchargeID", 0, "", ref taxFieldList, supplierInvoiceImportSurchargeTax, jsonTokenTax, surchargeTaxIndex);
                                addDataRecordFieldToImportFieldList("keyTaxcodeID", 0, "", ref taxFieldList, supplierInvoiceImportSurchargeTax, jsonTokenTax, surchargeTaxIndex);
                                addDataRecordFieldToImportFieldList("taxcode", 0, "", ref taxFieldList, supplierInvoiceImportSurchargeTax, jsonTokenTax, surchargeTaxIndex);
                                addDataRecordFieldToImportFieldList("taxcodeLabel", 0, "", ref taxFieldList, supplierInvoiceImportSurchargeTax, jsonTokenTax, surchargeTaxIndex);
                                addDataRecordFieldToImportFieldList("taxRate", 3, "", ref taxFieldList, supplierInvoiceImportSurchargeTax, jsonTokenTax, surchargeTaxIndex);
                                addDataRecordFieldToImportFieldList("language", 0, "", ref taxFieldList, supplierInvoiceImportSurchargeTax, jsonTokenTax, surchargeTaxIndex);
                                addDataRecordFieldToImportFieldList("quantity", 3, "", ref taxFieldList, supplierInvoiceImportSurchargeTax, jsonTokenTax, surchargeTaxIndex);
                                addDataRecordFieldToImportFieldList("priceTax", 3, "", ref taxFieldList, supplierInvoiceImportSurchargeTax, jsonTokenTax, surchargeTaxIndex);
                                addDataRecordFieldToImportFieldList("priceTotalTax", 3, "", ref taxFieldList, supplierInvoiceImportSurchargeTax, jsonTokenTax, surchargeTaxIndex);
                                addDataRecordFieldToImportFieldList("internalID", 0, "", ref taxFieldList, supplierInvoiceImportSurchargeTax, jsonTokenTax, surchargeTaxIndex);

                                // The surcharge tax mapping's template is filled with this tax's
                                // fields only.
                                string taxLineString = supplierInvoiceImportSurchargeTax.sourceContent;
                                foreach (DataMappingImportField field in taxFieldList)
                                {
                                    taxLineString = taxLineString.Replace("{" + field.sourceFieldName + "}", field.destinationFieldValue.ToString());
                                }
                                // Joined like line taxes: the separator precedes every tax after
                                // the first of the same surcharge.
                                taxString = taxString + (surchargeTaxIndex > 0 ? jsonStructureDataTypeEnding : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(taxLineString.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), httpRequestParameters, surchargeTaxIndex, 0, 1);
                                // Emptied before the next surcharge tax, which keeps stale values
                                // from filling its placeholders.
                                taxFieldList.Clear();
                            }
                        }

                        // IMPORT SURCHARGE LINE
                        surchargeFieldList.Add(new DataMappingImportField("lineNumber", surchargeCount));
                        // The surcharge record is rendered after its taxes so the tax string is
                        // ready for the {taxes} placeholder. The second surcharge gets lineNumber
                        // 2 and lineIndex 1.
                        surchargeFieldList.Add(new DataMappingImportField("lineIndex", surchargeIndex));
                        addDataRecordFieldToImportFieldList("keySupplierInvoiceID", 0, "", ref surchargeFieldList, supplierInvoiceImportSurcharge, jsonToken, surchargeIndex);
                        addDataRecordFieldToImportFieldList("keySurchargeID", 0, "", ref surchargeFieldList, supplierInvoiceImportSurcharge, jsonToken, surchargeIndex);
                        addDataRecordFieldToImportFieldList("surchargeCode", 0, "", ref surchargeFieldList, supplierInvoiceImportSurcharge, jsonToken, surchargeIndex);
                        addDataRecordFieldToImportFieldList("surchargeLabel", 0, "", ref surchargeFieldList, supplierInvoiceImportSurcharge, jsonToken, surchargeIndex);
                        addDataRecordFieldToImportFieldList("surchargeDescription", 0, "", ref surchargeFieldList, supplierInvoiceImportSurcharge, jsonToken, surchargeIndex);
                        addDataRecordFieldToImportFieldList("language", 0, "", ref surchargeFieldList, supplierInvoiceImportSurcharge, jsonToken, surchargeIndex);
                        addDataRecordFieldToImportFieldList("priceExTax", 3, "", ref surchargeFieldList, supplierInvoiceImportSurcharge, jsonToken, surchargeIndex);
                        addDataRecordFieldToImportFieldList("priceIncTax", 3, "", ref surchargeFieldList, supplierInvoiceImportSurcharge, jsonToken, surchargeIndex);
                        addDataRecordFieldToImportFieldList("priceTax", 3, "", ref surchargeFieldList, supplierInvoiceImportSurcharge, jsonToken, surchargeIndex);
                        addDataRecordFieldToImportFieldList("priceUndiscountedExTax", 3, "", ref surchargeFieldList, supplierInvoiceImportSurcharge, jsonToken, surchargeIndex);
                        addDataRecordFieldToImportFieldList("priceUndiscountedIncTax", 3, "", ref surchargeFieldList, supplierInvoiceImportSurcharge, jsonToken, surchargeIndex);
                        addDataRecordFieldToImportFieldList("priceUndiscountedTax", 3, "", ref surchargeFieldList, supplierInvoiceImportSurcharge, jsonToken, surchargeIndex);
                        // Besides the computed lineNumber, the record's own surchargeLineNumber is
                        // requested from the surcharge token. A template can therefore use either
                        // the position computed here or the value stored on the record.
                        addDataRecordFieldToImportFieldList("surchargeLineNumber", 0, "", ref surchargeFieldList, supplierInvoiceImportSurcharge, jsonToken, surchargeIndex);
                        // internalID gets "0" as its default string, as for lines and payments.
                        addDataRecordFieldToImportFieldList("internalID", 1, "0", ref surchargeFieldList, supplierInvoiceImportSurcharge, jsonToken, surchargeIndex);

                        // The surcharge mapping's template is filled with this surcharge's fields
                        // only.
                        string surchargeIndividualString = supplierInvoiceImportSurcharge.sourceContent;
                        foreach (DataMappingImportField field in surchargeFieldList)
                        {
                            surchargeIndividualString = surchargeIndividualString.Replace("{" + field.sourceFieldName + "}", field.destinationFieldValue.ToString());
                        }
                        // Taxes are inserted after field substitution, as for lines, so tax text
                        // is not rescanned for surcharge placeholders.
                        surchargeIndividualString = surchargeIndividualString.Replace("{taxes}", taxString);

                        // Separator keyed on the index: every surcharge in this loop appends a
                        // fragment, so a surchargeIndex above 0 means one is already in the
                        // string. S1 and S2 become S1,S2.
                        surchargeString = surchargeString + (surchargeIndex > 0 ? jsonStructureDataTypeEnding : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(surchargeIndividualString.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), httpRequestParameters, surchargeIndex, 0, 1);
                        // Cleared because the list is reused for the next surcharge.
                        surchargeFieldList.Clear();
                    }
                }

                // IMPORT INVOICE PAYMENTS
                if (supplierInvoiceImportPayment != null && supplierInvoiceImportPayment.adaptorDataSource != null && supplierInvoiceImportPayment.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON && supplierInvoiceImportPayment.adaptorDataSource.adaptorDataSourceID == parentAdaptorDataSourceID)
                {
                    // Payments have no child collections, so each payment is rendered straight
                    // from its own token. A missing or foreign payment mapping leaves {payments}
                    // empty.
                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, "Generating JSON data for supplier invoice payments.", DATA_SOURCE_INTERNAL_NAME);
                    // The counters start at 1 and 0 and advance once per payment.
                    int paymentCount = 0;
                    int paymentIndex = -1;

                    // Loop through all payments of the invoice
                    IEnumerable<JToken> jsonTokenInvoicePayments = esDocumentJSON.SelectTokens("payments[*]");
                    // Payments come from the root token's payments array, in record order.
                    foreach (JToken jsonToken in jsonTokenInvoicePayments)
                    {
                        paymentCount++;
                        paymentIndex++;

                        // IMPORT PAYMENT LINE
                        paymentFieldList.Add(new DataMappingImportField("lineNumber", paymentCount));
                        // As with surcharges, payment positions reach the template as lineNumber
                        // and lineIndex; the second payment gets 2 and 1.
                        paymentFieldList.Add(new DataMappingImportField("lineIndex", paymentIndex));
                        // Each payment field is read from the payment token through the payment
                        // mapping, using the payment's index.
                        addDataRecordFieldToImportFieldList("keySupplierInvoiceID", 0, "", ref paymentFieldList, supplierInvoiceImportPayment, jsonToken, paymentIndex);
                        addDataRecordFieldToImportFieldList("paymentMethod", 0, "", ref paymentFieldList, supplierInvoiceImportPayment, jsonToken, paymentIndex);
                        addDataRecordFieldToImportFieldList("paymentAmount", 3, "", ref paymentFieldList, supplierInvoiceImportPayment, jsonToken, paymentIndex);
                        addDataRecordFieldToImportFieldList("paymentReceipt", 0, "", ref paymentFieldList, supplierInvoiceImportPayment, jsonToken, paymentIndex);
                        addDataRecordFieldToImportFieldList("paymentProprietaryCode", 0, "", ref paymentFieldList, supplierInvoiceImportPayment, jsonToken, paymentIndex);
                        // internalID gets "0" as its default string.
                        addDataRecordFieldToImportFieldList("internalID", 1, "0", ref paymentFieldList, supplierInvoiceImportPayment, jsonToken, paymentIndex);

                        // The payment mapping's template is filled with this payment's fields
                        // only.
                        string paymentIndividualString = supplierInvoiceImportPayment.sourceContent;
                        foreach (DataMappingImportField field in paymentFieldList)
                        {
                            paymentIndividualString = paymentIndividualString.Replace("{" + field.sourceFieldName + "}", field.destinationFieldValue.ToString());
                        }
                        // Payments are joined like surcharges: P1, then P1,P2.
                        paymentString = paymentString + (paymentIndex > 0 ? jsonStructureDataTypeEnding : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(paymentIndividualString.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), httpRequestParameters, paymentIndex, 0, 1);
                        paymentFieldList.Clear();
                    }
                }

                // IMPORT REMAINING INVOICE FIELDS
                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, "Generating JSON data for the supplier invoice.", DATA_SOURCE_INTERNAL_NAME);
                // Invoice-level fields are read from the root token with index 0, because the
                // invoice is a single record. This list is filled once and never cleared, as only
                // one invoice is rendered per call.
                addDataRecordFieldToImportFieldList("internalID", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("keySupplierInvoiceID", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("keyPurchaseOrderID", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("purchaseOrderCode", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("purchaseOrderNumber", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("salesOrderCode", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("salesOrderNumber", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("supplierCustomerInvoiceCode", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("supplierCustomerInvoiceNumber", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("supplierInvoiceCode", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("supplierInvoiceNumber", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("keySupplierAccountID", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("supplierAccountCode", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("supplierAccountName", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("sentDate", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("processedDate", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("dispatchedDate", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("receivedDate", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("modifiedDate", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("createdDate", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("fullyPaidDate", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("paymentDueDate", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("eCommerceUserID", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("eCommerceSystemID", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("eCommerceUserName", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("keyPurchaserID", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("purchaserCode", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("purchaserName", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("purchaserIndividual", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("supplierEntity", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("supplierPersonName", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("supplierOrgName", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("supplierAuthorityNumbers", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("supplierAuthorityNumberLabels", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("supplierAuthorityNumberTypes", 1, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("currencyISOCode", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("keyPaymentTypeID", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("paymentStatus", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("paymentMethod", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("paymentProprietaryCode", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("paymentReceipt", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                // paymentAmount is the only invoice-level field here given a non-empty default
                // string, "0".
                addDataRecordFieldToImportFieldList("paymentAmount", 3, "0", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("purchaserSystemID", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("purchaserSystemName", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("purchaserSystemCode", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("sellerSystemID", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("sellerSystemName", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("sellerSystemCode", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("deliveryDescription", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("deliveryContact", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("deliveryOrgName", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("deliveryEmail", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("deliveryPhone", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("deliveryFax", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("deliveryAddress1", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("deliveryAddress2", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("deliveryAddress3", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("deliveryPostcode", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("deliveryRegionName", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("deliveryCountryName", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("deliveryCountryCodeISO2", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("deliveryCountryCodeISO3", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("deliveryPurchaseOrderCode", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("billingDescription", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("billingContact", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("billingOrgName", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("billingEmail", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("billingPhone", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("billingFax", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("billingAddress1", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("billingAddress2", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("billingAddress3", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("billingPostcode", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("billingRegionName", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("billingCountryName", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("billingCountryCodeISO2", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("billingCountryCodeISO3", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("email", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("totalLines", 1, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("totalProducts", 1, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("totalLabour", 1, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("totalDownloads", 1, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("totalPriceExTax", 3, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("totalPriceIncTax", 3, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("totalTax", 3, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("totalWeight", 3, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("totalVolume", 3, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("totalSurchargeItems", 3, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("totalSurchargeExTax", 3, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("totalSurchargeIncTax", 3, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("totalSurchargeTax", 3, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("totalPriceUndiscountedExTax", 3, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("totalPriceUndiscountedIncTax", 3, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("totalPriceUndiscountedTax", 3, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("instructions", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("freightCarrierCode", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("freightCarrierName", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("freightSystemRefCode", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("freightCarrierConsignCode", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("freightCarrierTrackingCode", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("freightCarrierServiceCode", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("freightCarrierAccountCode", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("isDropship", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("keyLocationID", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("locationCode", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("locationName", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("isMultiLocation", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("externalKeyLocationID", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("externalLocationCode", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("externalLocationName", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("shippingMethod", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("accountDiscountRate", 3, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("isProductsDelivered", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("totalVolumeMeasureCode", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);
                addDataRecordFieldToImportFieldList("totalWeightMeasureCode", 0, "", ref invoiceFieldList, supplierInvoiceImport, esDocumentJSON, 0);

                // ADD LINE/TAX/SURCHARGE/PAYMENT STRINGS TO MAIN INVOICE STRING
                string invoiceString = supplierInvoiceImport.sourceContent;
                // The invoice template is rendered last because its {lines}, {surcharges} and
                // {payments} placeholders need the collection strings built above.
                foreach (DataMappingImportField field in invoiceFieldList)
                {
                    invoiceString = invoiceString.Replace("{" + field.sourceFieldName + "}", field.destinationFieldValue.ToString());
                }
                // The collection strings go in after the field loop, so their text is not
                // rescanned for invoice placeholders. The fragments are only joined with the
                // separator, so any enclosing brackets must come from the invoice template.
                invoiceString = invoiceString.Replace("{lines}", lineString);
                invoiceString = invoiceString.Replace("{surcharges}", surchargeString);
                invoiceString = invoiceString.Replace("{payments}", paymentString);
                // The assembled invoice goes through evaluateJSONExpression once here with 1 as
                // the last argument. Each request entry split from the result is evaluated again
                // inside the loop with its own request number.
                invoiceString = UtilsDataParserWebServiceJSON.evaluateJSONExpression(invoiceString.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), httpRequestParameters, 0, 0, 1);

                // READY UP PARAMETERS TO SEND AN INVOICE OR ADMIT DEFEAT AND WRITE TO A FILE
                string[] supplierInvoiceStrings = getDataImportRequests(invoiceString);
                // The body, headers, URI, result and interval settings are each passed through
                // getDataImportRequests, giving an array of per-request entries for each.
                string[] supplierInvoiceHeaderStrings = getDataImportRequests(supplierInvoiceImport.sourceHeaders);
                string[] supplierInvoiceUriStrings = getDataImportRequests(supplierInvoiceImport.sourceURILocation);
                string[] supplierInvoiceResultStrings = getDataImportRequests(supplierInvoiceImport.sourceResult);
                string[] supplierInvoiceIntervalStrings = getDataImportRequests(supplierInvoiceImport.intervalField);
                // The longest of the five arrays sets how many requests are made. With three
                // bodies, one URI and two header entries, supplierInvoiceMaxCount is 3.
                List<int> supplierInvoiceCountList = new List<int>() { supplierInvoiceStrings.Length, supplierInvoiceHeaderStrings.Length, supplierInvoiceUriStrings.Length, supplierInvoiceResultStrings.Length, supplierInvoiceIntervalStrings.Length };
                int supplierInvoiceMaxCount = supplierInvoiceCountList.Max();
                // The paging keys are reset before the first request, so request 1 is evaluated
                // with an empty identifier, page 1 and index 0, whatever the parameter object held
                // before.
                httpRequestParameters["pageIdentifier"] = "";  
                httpRequestParameters["pageIdentifierPage1"] = "";
                httpRequestParameters["pageNumber"] = 1;
                httpRequestParameters["pageIndex"] = 0;

                // Logs the request count and the full raw payload before any request is sent.
                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, "Total Data Imports To Be Made: " + supplierInvoiceMaxCount + "\n\nGenerated Raw JSON Data:\n\n" + invoiceString, DATA_SOURCE_INTERNAL_NAME);
                // i counts requests from 1. It is passed as the last argument of
                // evaluateJSONExpression and as the request number for importDataIntoWebService.
                for (int i = 1; i <= supplierInvoiceMaxCount; i++)
                {
                    // When an array is shorter than the request count, its last entry is reused.
                    // With three bodies and one URI, i = 2 picks body index 1 and URI index 0
                    // (Length - 1), so every request goes to the single URI.
                    string subSupplierInvoiceString = supplierInvoiceStrings[i <= supplierInvoiceStrings.Length ? i-1 : supplierInvoiceStrings.Length-1].Trim();
                    string subSupplierInvoiceHeaderString = supplierInvoiceHeaderStrings[i <= supplierInvoiceHeaderStrings.Length ? i-1 : supplierInvoiceHeaderStrings.Length-1].Trim();
                    string subSupplierInvoiceUriString = supplierInvoiceUriStrings[i <= supplierInvoiceUriStrings.Length ? i-1 : supplierInvoiceUriStrings.Length-1].Trim();
                    string subSupplierInvoiceResultString = supplierInvoiceResultStrings[i <= supplierInvoiceResultStrings.Length ? i-1 : supplierInvoiceResultStrings.Length-1].Trim();
                    string subSupplierInvoiceIntervalString = supplierInvoiceIntervalStrings[i <= supplierInvoiceIntervalStrings.Length ? i-1 : supplierInvoiceIntervalStrings.Length-1].Trim();

                    // Each request body is evaluated against the current parameters, so a body can
                    // depend on the paging values written after the previous request.
                    string subSupplierInvoiceContent = UtilsDataParserWebServiceJSON.evaluateJSONExpression(subSupplierInvoiceString.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), httpRequestParameters, 0, 0, i);
                    // Logs the full parameter object, including invoiceRecord and the current
                    // paging keys, for each request.
                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, "JSON Request Parameters:\n\n" + httpRequestParameters.ToString(), DATA_SOURCE_INTERNAL_NAME);
                    // A body that evaluates to the literal ==DATA-REQUEST-SKIP==, after trimming,
                    // sends nothing for this request number and leaves the paging parameters
                    // unchanged.
                    if (subSupplierInvoiceContent.Trim() == "==DATA-REQUEST-SKIP==")
                    {
                        // Skipping the last of several requests still completes the import: with
                        // three requests, skipping i = 3 sets importsComplete. When the only
                        // request is skipped (i = 1, max = 1), the flag stays false and the
                        // initial unknown-error result is returned.
                        if (i >= supplierInvoiceMaxCount && i != 1) { importsComplete = true; }
                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, "Skipping request since body contains skip command. Page number: " + i, DATA_SOURCE_INTERNAL_NAME);
                        continue;
                    }
                    else
                    {
                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, "Generated JSON Data:\n\n" + subSupplierInvoiceContent, DATA_SOURCE_INTERNAL_NAME);
                    }

                    // If output data is to be XML, then convert the JSON into XML.
                    if (adaptorDataSource.dataSourceDataType == "XML")
                    {
                        // Conversion runs only when the data type is exactly "XML".
                        // XmlNodeConverter parses the JSON into an XmlDocument, and its OuterXml
                        // replaces the body. JSON without a single root property cannot become an
                        // XML document, and the exception ends the import through the outer catch.
                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, "Attempting to covert JSON data to XML", DATA_SOURCE_INTERNAL_NAME);
                        JsonSerializerSettings converterSettings = new JsonSerializerSettings();
                        converterSettings.Converters.Add(new Newtonsoft.Json.Converters.XmlNodeConverter());
                        // DateParseHandling.None keeps date-like strings as their original text
                        // instead of parsing them into DateTime values, so dates reach the XML
                        // unchanged.
                        converterSettings.DateParseHandling = DateParseHandling.None;
                        System.Xml.XmlDocument jsonDoc = JsonConvert.DeserializeObject<System.Xml.XmlDocument>(subSupplierInvoiceContent, converterSettings);
                        subSupplierInvoiceContent = jsonDoc.OuterXml;
                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, "Generated XML Data: \n\n" + subSupplierInvoiceContent, DATA_SOURCE_INTERNAL_NAME);
                    }

                    // The request address is built by plain concatenation of protocol, address and
                    // this request's URI entry, with the session hook in the URI entry replaced by
                    // the session ID.
                    string invoiceDataURIString = adaptorDataSource.dataSourceHTTPProtocol + adaptorDataSource.dataSourceAddress + subSupplierInvoiceUriString.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID);
                    // An address that starts with the local-file prefix is treated as a file path.
                    // The prefix is stripped, and every {#} is replaced with the invoice's
                    // internalID so the path can include the invoice's ID.
                    if (invoiceDataURIString.StartsWith(URL_PROTOCOL_LOCAL_FILE_SUFFIX))
                    {
                        invoiceDataURIString = invoiceDataURIString.Substring(URL_PROTOCOL_LOCAL_FILE_SUFFIX.Length).Replace("{#}", esRecordSupplierInvoice.internalID);
                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, "Attempting to write data to a file: " + invoiceDataURIString, DATA_SOURCE_INTERNAL_NAME);
                        try
                        {                          
                            // WriteAllText creates or overwrites the file, so writing the same
                            // invoice to the same path again replaces the earlier content.
                            File.WriteAllText(invoiceDataURIString, subSupplierInvoiceContent);
                            importsComplete = true; // we assume that this is the only block loop iteration being made due to writing to file or FTP since it will have already failed with the previous else branch.
                        } 
                        catch (Exception fileException) 
                        {
                            // A write failure stores a processing error that includes the path,
                            // clears the completion flag and breaks out of the request loop, so no
                            // later request is attempted.
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                            esDocument.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 104, "An error occurred while trying to write data to file. Error: " + fileException.Message + " File Path: " + invoiceDataURIString, DATA_SOURCE_INTERNAL_NAME);
                            importsComplete = false;
                            break;
                        }
                    }
                    else
                    {
                        // Filled by importDataIntoWebService and used below to page the following
                        // request.
                        string pageIdentifier = "";
                        // Sends this request's body to the built address with the mapping's
                        // headers, result and method settings plus this request's interval entry.
                        // The returned result carries the status and message for this request, and
                        // the out parameter returns a page identifier.
                        webResult = importDataIntoWebService(adaptor, adaptorDataSource, adaptorDataSource.dataSourceDataType, invoiceDataURIString, dataSourceSessionID, "Supplier Invoice", subSupplierInvoiceContent, supplierInvoiceImport.sourceHeaders, supplierInvoiceImport.sourceResult, supplierInvoiceImport.sourceMethod, subSupplierInvoiceIntervalString, i, out pageIdentifier);
                        // Reaching the last request number ends the run: importsComplete is set
                        // and the paging parameters are not advanced.
                        if (i >= supplierInvoiceMaxCount)
                        {
                            importsComplete = true;
                        }
                        else
                        {
                            // For earlier requests, the returned identifier is made available to
                            // the next body. After request 1 returns identifier X, request 2 is
                            // evaluated with pageIdentifier X, pageIdentifierPage1 X, pageNumber 1
                            // and pageIndex 0.
                            httpRequestParameters["pageIdentifier"] = pageIdentifier;
                            httpRequestParameters["pageIdentifierPage" + i] = pageIdentifier;
                            httpRequestParameters["pageNumber"] = i;
                            httpRequestParameters["pageIndex"] = i-1;
                        }  
                        // Each web result is copied onto the returned document. When
                        // importsComplete is true at the end, the success status set after the try
                        // block replaces it.
                        esDocument.resultStatus = webResult.resultStatus;
                        esDocument.message = webResult.message;
                    }
                }

            }
            catch (Exception e)
            {
                // Any exception from mapping, rendering, conversion or sending ends processing
                // here with an incorrect-configuration status and the exception message. A
                // file-write exception is caught earlier and never reaches this handler.
                esDocument.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 104, "Unable to complete processing supplier invoice data. Error: " + e.Message, DATA_SOURCE_INTERNAL_NAME);
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            // Completion replaces whatever status and message were stored during the loop with
            // RESULT_SUCCESS and a fixed message.
            if (importsComplete)
            {
                esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esDocument.message = "Data Successfully Imported into the adaptor's configured data source";
            }
            // The document always comes back to the caller, carrying success, the last web result,
            // a file-write error, a configuration error or the initial unknown-error status.
            return esDocument;
        }
    }
}
