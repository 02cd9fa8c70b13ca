/*
 * Turns one sales order record into text for a web-service or file data source and sends it,
 * returning the outcome as an ESDocument. The order is serialized to a JToken, and each configured
 * mapping template is filled by replacing {field} placeholders with values gathered per record.
 * Taxes, deliveries and attribute profiles nest into each order line, taxes nest into each
 * surcharge, and lines, surcharges and payments nest into the order template. The finished text is
 * split into one or more requests. Each request is evaluated, optionally converted to XML, and
 * then written to a file or sent through importDataIntoWebService. Pagination values are carried
 * between requests in the shared request-parameter token.
 */
using AdaptorGeneric1;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataImporter
    {
        //Importing ESD data
        public static ESDocument importOrderSale(
            AdaptorGeneric1 adaptor,
            ESDRecordOrderSale esRecordSalesOrder,
            AdaptorDataMapping orderSaleImport,
            AdaptorDataMapping orderSaleImportLine,
            AdaptorDataMapping orderSaleImportLineText,
            AdaptorDataMapping orderSaleImportLineTax,
            AdaptorDataMapping orderSaleImportLineAttribute,
            AdaptorDataMapping orderSaleImportLineAttributeProfile,
            AdaptorDataMapping orderSaleImportPayment,
            AdaptorDataMapping orderSaleImportProductDelivery,
            AdaptorDataMapping orderSaleImportSurcharge,
            AdaptorDataMapping orderSaleImportSurchargeTax,
            string dataSourceSessionID)
        {
            // The document starts as an unknown error carrying the start message that
            // setDataImportMessage returns. If nothing below assigns a status, the caller sees
            // unknown error. That happens, for example, when there is only one request and it is
            // skipped. Later branches overwrite both fields, and the flag check at the very end
            // can still replace them with success.
            ESDocument esDocument = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataImportMessage(
                adaptor.CONNECTOR_INTERNAL_NAME,
                adaptor.CONNECTOR_EXTERNAL_NAME,
                "Order Sale",
                ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_START_CODE,
                "",
                DATA_SOURCE_INTERNAL_NAME));
            // Despite its name, this flag marks a finished import. It is set after a successful
            // final web request, after every successful file write, and when the last of several
            // requests is skipped. When it is true at the end, the returned document is forced to
            // success. A file-write failure clears it again before the loop stops.
            Boolean dataImportSkipped = false;
            // The same list serves regular lines, text lines, surcharges, payments and finally the
            // order header, one record at a time. Every loop clears it after rendering its record.
            // The header step depends on this, because it must start empty for only header entries
            // to be substituted.
            List<DataMappingImportField> dataMappingImportFields = new List<DataMappingImportField>();
            // Nested records get their own lists so that an inner loop can fill and clear its list
            // while the enclosing line or surcharge has not yet started filling the shared list.
            // Each of these lists is also cleared after every record it renders.
            List<DataMappingImportField> dataMappingImportFieldsLineTax = new List<DataMappingImportField>();
            List<DataMappingImportField> dataMappingImportFieldsSurchargeTax = new List<DataMappingImportField>();
            List<DataMappingImportField> dataMappingImportFieldsDelivery = new List<DataMappingImportField>();
            // Profiles and attribute values use separate lists because values are rendered inside
            // each profile iteration, before the profile's own fields are gathered.
            List<DataMappingImportField> dataMappingImportFieldsLineAttributeProfile = new List<DataMappingImportField>();
            List<DataMappingImportField> dataMappingImportFieldsLineAttribute = new List<DataMappingImportField>();
            // Collects every rendered line, text lines included, and is later substituted for
            // {lines} in the order template. It stays empty when no line mapping qualifies, so the
            // placeholder is then replaced with nothing.
            String lineOut = "";
            // Works the same way as lineOut, for {surcharges}, and stays empty when the surcharge
            // mapping does not qualify.
            String surchargeOut = "";
            // Works the same way as lineOut, for {payments}, and stays empty when the payment
            // mapping does not qualify.
            String paymentOut = "";
            // This parameter token is passed to every evaluateJSONExpression call. The order
            // record and the pagination keys are written into it below, so template, URL and
            // interval expressions can read them.
            JToken jTokenRequestParams = UtilsDataParserWebServiceJSON.getRequestParams();
            // Only used on the web-service path, where importDataIntoWebService replaces it before
            // its status or message is read.
            WebResultHTTPResponse webResultHTTPResponse = new WebResultHTTPResponse(
                10,
                "Unable to upload the ESD data to the data source.");
            // The text placed between joined fragments. With the comma, a template can wrap its
            // {lines}, {taxes} or similar placeholder in brackets to form a JSON array, for
            // example A,B inside [ ]. It is reset to empty for CSV sources below.
            String jsonSeparator = ",";
            try
            {
                // The order mapping's data source is cast to the web-service JSON type. A mapping
                // attached to another source type makes the cast throw, and the outer catch then
                // reports incorrect configuration.
                AdaptorDataSourceWSJSON adaptorDataSourceWSJSON = (AdaptorDataSourceWSJSON)orderSaleImport.adaptorDataSource;
                // Every nested mapping is used only when its data source has this same ID.
                // Sections configured against some other data source are left out of this import,
                // and their placeholders become empty.
                int activeDataSource = orderSaleImport.adaptorDataSource.adaptorDataSourceID;

                //convert the sales order object into json
                var serializer = new JsonSerializer();
                // Populate does not include the Ignore flag, so properties holding default values
                // such as 0 or false are still written. Include writes null properties as JSON
                // nulls. Together they keep every property of the record present in the token that
                // is later handed to the field helper.
                serializer.DefaultValueHandling = DefaultValueHandling.Populate;
                serializer.NullValueHandling = NullValueHandling.Include;
                // The serialized order feeds every loop below. Lines, surcharges and payments are
                // selected from it by path. Token i of lines[*] is paired with
                // esRecordSalesOrder.lines[i], which relies on serialization keeping list order.
                JToken jTokenSalesOrder = JToken.FromObject(esRecordSalesOrder, serializer);
                // Exposing the whole order under orderRecord lets any template, URL or interval
                // expression reach order values that have no dedicated placeholder field.
                jTokenRequestParams["orderRecord"] = jTokenSalesOrder;

                // The match is exact and case-sensitive. A CSV source joins fragments with nothing
                // between them, so any delimiter or line break between rows must come from the
                // templates themselves.
                if (adaptorDataSourceWSJSON.dataSourceDataType == "CSV")
                {
                    jsonSeparator = "";
                }

                // Logs the serialized order before any template work, so it can be compared with
                // the generated text logged later.
                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Original JSON Data:\n\n" + jTokenSalesOrder.ToString(), DATA_SOURCE_INTERNAL_NAME);

                // The line section runs when either the regular-line mapping or the text-line
                // mapping is given. Each line then enters at most one of the two branches, chosen
                // by its lineType. A line whose mapping is missing or bound to another data source
                // is simply left out of {lines}.
                if (orderSaleImportLine != null || orderSaleImportLineText != null)
                {
                    Adaptor.setDataImportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Order Sale",
                        ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT,
                        "Generating JSON data for sale order lines.",
                        DATA_SOURCE_INTERNAL_NAME
                        );
                    // lineNumber is the one-based position and i the zero-based index of the
                    // current line within the order. Both are exposed as placeholders; for the
                    // third line they are 3 and 2. They count every line, including lines that
                    // neither branch renders, so rendered lines can show gaps.
                    int lineNumber = 0;
                    int i = -1;
                    // Selects the line array of the serialized order. An order with no lines
                    // yields no tokens, and lineOut stays empty.
                    IEnumerable<JToken> lineTokens = jTokenSalesOrder.SelectTokens("lines[*]");
                    foreach (JToken lineToken in lineTokens)
                    {
                        lineNumber = lineNumber + 1;
                        i = i + 1;
                        // lineType is upper-cased before comparing, so text, Text and TEXT all
                        // count as text lines. Every other value takes this regular-line branch,
                        // provided the line mapping qualifies. A mapping qualifies when it is
                        // non-null, has a data source, that source is a web-service JSON type, and
                        // its ID matches the active one.
                        if (esRecordSalesOrder.lines[i].lineType.ToUpper() != "TEXT" && orderSaleImportLine != null && orderSaleImportLine.adaptorDataSource != null && orderSaleImportLine.adaptorDataSource.dataSourceTypeID == DATA_SOURCE_TYPE_WS_JSON && orderSaleImportLine.adaptorDataSource.adaptorDataSourceID == activeDataSource)
                        {
                            //generate tax data
                            String jsonImportedLineTaxValues = "";
                            // Taxes for this line are rendered only when the line-tax mapping
                            // passes the same four checks. Otherwise jsonImportedLineTaxValues
                            // stays empty and {taxes} in the line template is replaced with
                            // nothing.
                            if (orderSaleImportLineTax != null && orderSaleImportLineTax.adaptorDataSource != null && orderSaleImportLineTax.adaptorDataSource.dataSourceTypeID == DATA_SOURCE_TYPE_WS_JSON && orderSaleImportLineTax.adaptorDataSource.adaptorDataSourceID == activeDataSource)
                            {
                                int lineTaxNumber = 0;
                                int iTax = -1;
                                // The path is relative to the line token, so only this line's
                                // taxes are visited. A line without a taxes array yields no tokens
                                // and no tax output.
                                IEnumerable<JToken> lineTaxTokens = lineToken.SelectTokens("taxes[*]");
                                foreach (JToken lineTaxToken in lineTaxTokens)
                                {
                                    lineTaxNumber = lineTaxNumber + 1;
                                    iTax = iTax + 1;

                                    // Position placeholders go in before the mapped fields.
                                    // String.Replace consumes a placeholder at its first match, so
                                    // when two entries share a sourceFieldName, the earlier one in
                                    // the list wins.
                                    dataMappingImportFieldsLineTax.Add(new DataMappingImportField("taxLineNumber", lineTaxNumber));
                                    dataMappingImportFieldsLineTax.Add(new DataMappingImportField("taxLineIndex", iTax));
                                    dataMappingImportFieldsLineTax.Add(new DataMappingImportField("lineNumber", lineNumber));
                                    dataMappingImportFieldsLineTax.Add(new DataMappingImportField("lineIndex", i));

                                    // Each call hands the helper a field name, a field type, a
                                    // default string, this list by reference, the tax mapping, and
                                    // the current tax token with its index. The entries it leaves
                                    // in the list are exactly what the substitution loop below
                                    // replaces.
                                    addDataRecordFieldToImportFieldList(FIELD_NAME.keySalesOrderID, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsLineTax, orderSaleImportLineTax, lineTaxToken, iTax);
                                    addDataRecordFieldToImportFieldList(FIELD_NAME.keySalesOrderLineID, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsLineTax, orderSaleImportLineTax, lineTaxToken, iTax);
                                    addDataRecordFieldToImportFieldList(FIELD_NAME.keyTaxcodeID, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsLineTax, orderSaleImportLineTax, lineTaxToken, iTax);

                                    addDataRecordFieldToImportFieldList(FIELD_NAME.taxcode, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsLineTax, orderSaleImportLineTax, lineTaxToken, iTax);
                                    addDataRecordFieldToImportFieldList(FIELD_NAME.taxcodeLabel, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsLineTax, orderSaleImportLineTax, lineTaxToken, iTax);
                                    addDataRecordFieldToImportFieldList(FIELD_NAME.taxRate, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFieldsLineTax, orderSaleImportLineTax, lineTaxToken, iTax);
                                    addDataRecordFieldToImportFieldList(FIELD_NAME.language, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsLineTax, orderSaleImportLineTax, lineTaxToken, iTax);
                                    addDataRecordFieldToImportFieldList(FIELD_NAME.quantity, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFieldsLineTax, orderSaleImportLineTax, lineTaxToken, iTax);

                                    // Price fields are requested as DECIMAL and the remaining tax
                                    // fields as STRING, all with an empty default.
                                    addDataRecordFieldToImportFieldList(FIELD_NAME.priceTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFieldsLineTax, orderSaleImportLineTax, lineTaxToken, iTax);
                                    addDataRecordFieldToImportFieldList(FIELD_NAME.priceTotalTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFieldsLineTax, orderSaleImportLineTax, lineTaxToken, iTax);

                                    addDataRecordFieldToImportFieldList(FIELD_NAME.internalID, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsLineTax, orderSaleImportLineTax, lineTaxToken, iTax);

                                    // Starts from the mapping's template text and replaces each
                                    // {sourceFieldName} with the raw ToString of its value. The
                                    // loop adds no quoting or escaping, so any JSON quotes around
                                    // string values must already be in the template.
                                    String lineTax = orderSaleImportLineTax.sourceContent;
                                    foreach (DataMappingImportField dataMappingImportField in dataMappingImportFieldsLineTax)
                                    {
                                        lineTax = lineTax.Replace("{" + dataMappingImportField.sourceFieldName + "}", dataMappingImportField.destinationFieldValue.ToString());
                                    }
                                    // The session hook is replaced before evaluation, and the
                                    // fragment is evaluated with this tax's index. The separator
                                    // is added only from the second tax on, so two taxes give A,B
                                    // and a single tax gives A.
                                    jsonImportedLineTaxValues = jsonImportedLineTaxValues + (iTax > 0 ? jsonSeparator : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(lineTax.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), jTokenRequestParams, iTax, 0, 1);

                                    //clear out old values
                                    dataMappingImportFieldsLineTax.Clear();
                                }
                            }

                            //generate delivery information
                            String jsonImportedProductDelivery = "";
                            // Deliveries follow the tax pattern. They are rendered only for a
                            // qualifying mapping, their counters restart per line, and the joined
                            // result fills {productDeliveries} in the line template.
                            if (orderSaleImportProductDelivery != null && orderSaleImportProductDelivery.adaptorDataSource != null && orderSaleImportProductDelivery.adaptorDataSource.dataSourceTypeID == DATA_SOURCE_TYPE_WS_JSON && orderSaleImportProductDelivery.adaptorDataSource.adaptorDataSourceID == activeDataSource)
                            {
                                // deliveryLineNumber and deliveryLineIndex count deliveries within
                                // the current line. The parent line's lineNumber and lineIndex are
                                // added alongside them, so a delivery template can refer to its
                                // line.
                                int lineDeliveryNumber = 0;
                                int iDelivery = -1;
                                // The path is relative to the line token. A line without
                                // productDeliveries produces an empty string for its placeholder.
                                IEnumerable<JToken> lineProductDeliveryTokens = lineToken.SelectTokens("productDeliveries[*]");
                                foreach (JToken lineProductDeliveryToken in lineProductDeliveryTokens)
                                {
                                    lineDeliveryNumber = lineDeliveryNumber + 1;
                                    iDelivery = iDelivery + 1;

                                    dataMappingImportFieldsDelivery.Add(new DataMappingImportField("deliveryLineNumber", lineDeliveryNumber));
                                    dataMappingImportFieldsDelivery.Add(new DataMappingImportField("deliveryLineIndex", iDelivery));
                                    dataMappingImportFieldsDelivery.Add(new DataMappingImportField("lineNumber", lineNumber));
                                    dataMappingImportFieldsDelivery.Add(new DataMappingImportField("lineIndex", i));

                                    // Delivery fields are read from the delivery token with the
                                    // delivery index and the delivery mapping. Quantity is
                                    // requested as DECIMAL; the dates and codes are requested as
                                    // STRING.
                                    addDataRecordFieldToImportFieldList(FIELD_NAME.keySalesOrderID, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsDelivery, orderSaleImportProductDelivery, lineProductDeliveryToken, iDelivery);
                                    addDataRecordFieldToImportFieldList(FIELD_NAME.keySalesOrderLineID, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsDelivery, orderSaleImportProductDelivery, lineProductDeliveryToken, iDelivery);

                                    addDataRecordFieldToImportFieldList(FIELD_NAME.quantity, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFieldsDelivery, orderSaleImportProductDelivery, lineProductDeliveryToken, iDelivery);
                                    addDataRecordFieldToImportFieldList(FIELD_NAME.deliveryDate, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsDelivery, orderSaleImportProductDelivery, lineProductDeliveryToken, iDelivery);

                                    addDataRecordFieldToImportFieldList(FIELD_NAME.invoiceCode, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsDelivery, orderSaleImportProductDelivery, lineProductDeliveryToken, iDelivery);
                                    addDataRecordFieldToImportFieldList(FIELD_NAME.invoiceLineCode, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsDelivery, orderSaleImportProductDelivery, lineProductDeliveryToken, iDelivery);

                                    addDataRecordFieldToImportFieldList(FIELD_NAME.deliveryCode, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsDelivery, orderSaleImportProductDelivery, lineProductDeliveryToken, iDelivery);
                                    addDataRecordFieldToImportFieldList(FIELD_NAME.deliveryLineCode, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsDelivery, orderSaleImportProductDelivery, lineProductDeliveryToken, iDelivery);

                                    addDataRecordFieldToImportFieldList(FIELD_NAME.internalID, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsDelivery, orderSaleImportProductDelivery, lineProductDeliveryToken, iDelivery);

                                    // The same substitution and evaluation steps as for taxes,
                                    // applied to the delivery template. The separator again
                                    // depends on the delivery index.
                                    String lineDelivery = orderSaleImportProductDelivery.sourceContent;
                                    foreach (DataMappingImportField dataMappingImportField in dataMappingImportFieldsDelivery)
                                    {
                                        lineDelivery = lineDelivery.Replace("{" + dataMappingImportField.sourceFieldName + "}", dataMappingImportField.destinationFieldValue.ToString());
                                    }
                                    jsonImportedProductDelivery = jsonImportedProductDelivery + (iDelivery > 0 ? jsonSeparator : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(lineDelivery.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), jTokenRequestParams, iDelivery, 0, 1);

                                    //clear out old values
                                    dataMappingImportFieldsDelivery.Clear();
                                }
                            }

                            //generate attributes data
                            String jsonLineAttributeProfileValues = "";
                            // Attribute output has two levels. Each profile under attributes is
                            // rendered with its own values array already rendered and inserted at
                            // {values}. If the profile mapping does not qualify, value rendering
                            // is skipped as well, because it only runs inside the profile loop.
                            if (orderSaleImportLineAttributeProfile != null && orderSaleImportLineAttributeProfile.adaptorDataSource != null && orderSaleImportLineAttributeProfile.adaptorDataSource.dataSourceTypeID == DATA_SOURCE_TYPE_WS_JSON && orderSaleImportLineAttributeProfile.adaptorDataSource.adaptorDataSourceID == activeDataSource)
                            {
                                int attributeProfileLineNumber = 0;
                                int iAttributeProfile = -1;
                                // Each element of the line's attributes array is treated as a
                                // profile token whose values array holds the individual attribute
                                // values.
                                IEnumerable<JToken> lineAttributeProfileTokens = lineToken.SelectTokens("attributes[*]");
                                foreach (JToken lineAttributeProfileToken in lineAttributeProfileTokens)
                                {
                                    attributeProfileLineNumber = attributeProfileLineNumber + 1;
                                    iAttributeProfile = iAttributeProfile + 1;

                                    // Reset for each profile, so {values} holds only this
                                    // profile's values.
                                    String jsonLineAttributeValues = "";
                                    // When the value mapping does not qualify, the profile is
                                    // still rendered, and its {values} placeholder is replaced
                                    // with an empty string.
                                    if (orderSaleImportLineAttribute != null && orderSaleImportLineAttribute.adaptorDataSource != null && orderSaleImportLineAttribute.adaptorDataSource.dataSourceTypeID == DATA_SOURCE_TYPE_WS_JSON && orderSaleImportLineAttribute.adaptorDataSource.adaptorDataSourceID == activeDataSource)
                                    {
                                        int lineAttributeNumber = 0;
                                        int iAttribute = -1;
                                        // The path is relative to the current profile token, so
                                        // values from other profiles or lines are never visited
                                        // here.
                                        IEnumerable<JToken> lineAttributeTokens = lineAttributeProfileToken.SelectTokens("values[*]");
                                        foreach (JToken lineAttributeToken in lineAttributeTokens)
                                        {
                                            lineAttributeNumber = lineAttributeNumber + 1;
                                            iAttribute = iAttribute + 1;

                                            dataMappingImportFieldsLineAttribute.Add(new DataMappingImportField("attributeProfileLineNumber", attributeProfileLineNumber));
                                            dataMappingImportFieldsLineAttribute.Add(new DataMappingImportField("attributeProfileLineIndex", iAttributeProfile));
                                            dataMappingImportFieldsLineAttribute.Add(new DataMappingImportField("attributeLineNumber", lineAttributeNumber));
                                            dataMappingImportFieldsLineAttribute.Add(new DataMappingImportField("attributeLineIndex", iAttribute));
                                            dataMappingImportFieldsLineAttribute.Add(new DataMappingImportField("lineNumber", lineNumber));
                                            dataMappingImportFieldsLineAttribute.Add(new DataMappingImportField("lineIndex", i));

                                            // Value fields, including the key fields, are read
                                            // from the value token with the value index through
                                            // the value mapping.
                                            addDataRecordFieldToImportFieldList(FIELD_NAME.keySalesOrderID, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsLineAttribute, orderSaleImportLineAttribute, lineAttributeToken, iAttribute);
                                            addDataRecordFieldToImportFieldList(FIELD_NAME.keySalesOrderLineID, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsLineAttribute, orderSaleImportLineAttribute, lineAttributeToken, iAttribute);

                                            addDataRecordFieldToImportFieldList(FIELD_NAME.keyAttributeProfileID, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsLineAttribute, orderSaleImportLineAttribute, lineAttributeToken, iAttribute);
                                            addDataRecordFieldToImportFieldList(FIELD_NAME.keySalesOrderLineAttributeProfileID, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsLineAttribute, orderSaleImportLineAttribute, lineAttributeToken, iAttribute);
                                            addDataRecordFieldToImportFieldList(FIELD_NAME.keyAttributeID, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsLineAttribute, orderSaleImportLineAttribute, lineAttributeToken, iAttribute);

                                            addDataRecordFieldToImportFieldList(FIELD_NAME.attributeCode, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsLineAttribute, orderSaleImportLineAttribute, lineAttributeToken, iAttribute);
                                            addDataRecordFieldToImportFieldList(FIELD_NAME.attributeName, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsLineAttribute, orderSaleImportLineAttribute, lineAttributeToken, iAttribute);
                                            addDataRecordFieldToImportFieldList(FIELD_NAME.attributeValue, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsLineAttribute, orderSaleImportLineAttribute, lineAttributeToken, iAttribute);

                                            addDataRecordFieldToImportFieldList(FIELD_NAME.internalID, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsLineAttribute, orderSaleImportLineAttribute, lineAttributeToken, iAttribute);
                                            // Profile code and name are looked up with the profile
                                            // mapping, the profile token and the profile index
                                            // rather than the value's. This lets each value
                                            // template show fields of its parent profile.
                                            addDataRecordFieldToImportFieldList(FIELD_NAME.profileCode, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsLineAttribute, orderSaleImportLineAttributeProfile, lineAttributeProfileToken, iAttributeProfile);
                                            addDataRecordFieldToImportFieldList(FIELD_NAME.profileName, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsLineAttribute, orderSaleImportLineAttributeProfile, lineAttributeProfileToken, iAttributeProfile);

                                            // The same substitution and evaluation steps as for
                                            // taxes, applied to each value.
                                            String lineAttribute = orderSaleImportLineAttribute.sourceContent;
                                            foreach (DataMappingImportField dataMappingImportField in dataMappingImportFieldsLineAttribute)
                                            {
                                                lineAttribute = lineAttribute.Replace("{" + dataMappingImportField.sourceFieldName + "}", dataMappingImportField.destinationFieldValue.ToString());
                                            }
                                            // The separator decision uses the value index, which
                                            // restarts at 0 for each profile. Separators therefore
                                            // never run across profile boundaries.
                                            jsonLineAttributeValues = jsonLineAttributeValues + (iAttribute > 0 ? jsonSeparator : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(lineAttribute.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), jTokenRequestParams, iAttribute, 0, 1);

                                            //clear out old values
                                            dataMappingImportFieldsLineAttribute.Clear();
                                        }
                                    }

                                    // Profile entries are added only after the values loop has
                                    // used and cleared its own list, so the two lists never mix.
                                    dataMappingImportFieldsLineAttributeProfile.Add(new DataMappingImportField("attributeProfileLineNumber", attributeProfileLineNumber));
                                    dataMappingImportFieldsLineAttributeProfile.Add(new DataMappingImportField("attributeProfileLineIndex", iAttributeProfile));
                                    dataMappingImportFieldsLineAttributeProfile.Add(new DataMappingImportField("lineNumber", lineNumber));
                                    dataMappingImportFieldsLineAttributeProfile.Add(new DataMappingImportField("lineIndex", i));

                                    // Profile fields are read from the profile token with the
                                    // profile index through the profile mapping.
                                    addDataRecordFieldToImportFieldList(FIELD_NAME.keySalesOrderID, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsLineAttributeProfile, orderSaleImportLineAttributeProfile, lineAttributeProfileToken, iAttributeProfile);
                                    addDataRecordFieldToImportFieldList(FIELD_NAME.keySalesOrderLineID, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsLineAttributeProfile, orderSaleImportLineAttributeProfile, lineAttributeProfileToken, iAttributeProfile);

                                    addDataRecordFieldToImportFieldList(FIELD_NAME.keyAttributeProfileID, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsLineAttributeProfile, orderSaleImportLineAttributeProfile, lineAttributeProfileToken, iAttributeProfile);

                                    addDataRecordFieldToImportFieldList(FIELD_NAME.profileCode, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsLineAttributeProfile, orderSaleImportLineAttributeProfile, lineAttributeProfileToken, iAttributeProfile);
                                    addDataRecordFieldToImportFieldList(FIELD_NAME.profileName, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsLineAttributeProfile, orderSaleImportLineAttributeProfile, lineAttributeProfileToken, iAttributeProfile);

                                    addDataRecordFieldToImportFieldList(FIELD_NAME.internalID, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsLineAttributeProfile, orderSaleImportLineAttributeProfile, lineAttributeProfileToken, iAttributeProfile);

                                    String lineAttributeProfile = orderSaleImportLineAttributeProfile.sourceContent;
                                    foreach (DataMappingImportField dataMappingImportField in dataMappingImportFieldsLineAttributeProfile)
                                    {
                                        lineAttributeProfile = lineAttributeProfile.Replace("{" + dataMappingImportField.sourceFieldName + "}", dataMappingImportField.destinationFieldValue.ToString());
                                    }
                                    // {values} is filled after field substitution, so
                                    // placeholder-like text inside the rendered values is not
                                    // replaced again with profile fields. The combined text is
                                    // still evaluated once more as part of the profile fragment.
                                    lineAttributeProfile = lineAttributeProfile.Replace("{values}", jsonLineAttributeValues);
                                    // Profiles are joined by the profile index, so the first
                                    // profile of every line starts without a separator.
                                    jsonLineAttributeProfileValues = jsonLineAttributeProfileValues + (iAttributeProfile > 0 ? jsonSeparator : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(lineAttributeProfile.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), jTokenRequestParams, iAttributeProfile, 0, 1);

                                    //clear out old values
                                    dataMappingImportFieldsLineAttributeProfile.Clear();
                                }
                            }

                            // Line fields are gathered only after the three nested sections are
                            // rendered. They go into the shared list, which must be empty at this
                            // point.
                            dataMappingImportFields.Add(new DataMappingImportField("lineNumber", lineNumber));
                            dataMappingImportFields.Add(new DataMappingImportField("lineIndex", i));

                            // Every line field is read from the current line token with index i
                            // through the regular-line mapping. The third argument is the default
                            // string given to the helper: empty for most fields and 0 for a few.
                            addDataRecordFieldToImportFieldList(FIELD_NAME.keySalesOrderID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            // lineType is requested as ENUMERATION, unlike the other fields, which
                            // are STRING or DECIMAL.
                            addDataRecordFieldToImportFieldList(FIELD_NAME.lineType, FIELD_TYPE.ENUMERATION, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderLineCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderLineNumber, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderUnitName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderKeyPurchaseUnitID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderPriceExTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderPriceIncTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderPriceTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderPriceTotalExTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderPriceTotalIncTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderPriceTotalTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.locationCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.locationName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.keyLocationID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.UNSPSC, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.language, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            // Quantities and all price variants (ex-tax, inc-tax, tax, totals and
                            // undiscounted) are requested as DECIMAL, so the helper receives the
                            // numeric type for each.
                            addDataRecordFieldToImportFieldList(FIELD_NAME.quantity, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceExTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceIncTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceUndiscountedExTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceUndiscountedIncTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceUndiscountedTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceTotalExTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceTotalIncTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceTotalTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceTotalUndiscountedExTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceTotalUndiscountedIncTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceTotalUndiscountedTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.isPriceFree, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.entitySetPrice, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.keySellUnitID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.sellUnitBaseQuantity, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.unitName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceReferenceCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceReferenceType, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.isKitted, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.kittedProductSetPrice, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.isReserved, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            // Product, download and labour identifiers are all requested for every
                            // regular line. Which of them a template actually uses is decided by
                            // its placeholders, not by this code.
                            addDataRecordFieldToImportFieldList(FIELD_NAME.keyProductID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.productCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.productName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.productDescription, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderProductCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.width, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.height, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.depth, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.volume, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.weight, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.widthUnitMeasureCode, FIELD_TYPE.DECIMAL, "0", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.heightUnitMeasureCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.depthUnitMeasureCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.volumeUnitMeasureCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.weightUnitMeasureCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.keyDownloadID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.downloadCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.downloadName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.downloadDescription, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderDownloadCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.keyLabourID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.labourCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.labourName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.labourDescription, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderLabourCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.supplierItemCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            // Unlike the nested records, a line's internalID is requested as INT
                            // with default 0.
                            addDataRecordFieldToImportFieldList(FIELD_NAME.internalID, FIELD_TYPE.INT, "0", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            // Field substitution runs first, and the three rendered child sections
                            // are inserted afterwards. Field placeholders are therefore never
                            // looked up inside the child output. If the template lacks {taxes},
                            // {productDeliveries} or {attributes}, the rendered children are
                            // silently dropped.
                            String line = orderSaleImportLine.sourceContent;
                            foreach (DataMappingImportField dataMappingImportField in dataMappingImportFields)
                            {
                                line = line.Replace("{" + dataMappingImportField.sourceFieldName + "}", dataMappingImportField.destinationFieldValue.ToString());
                            }
                            line = line.Replace("{taxes}", jsonImportedLineTaxValues);
                            line = line.Replace("{productDeliveries}", jsonImportedProductDelivery);
                            line = line.Replace("{attributes}", jsonLineAttributeProfileValues);

                            // The separator depends on whether any line has been rendered so far,
                            // not on the line's position in the order (i).
                            lineOut = lineOut + (lineOut.Length > 0 ? jsonSeparator : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(line.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), jTokenRequestParams, i, 0, 1);

                            //clear out old values
                            dataMappingImportFields.Clear();
                        }

                        // This is a second, independent test rather than an else. A TEXT line can
                        // enter only this branch and any other line only the first one, so each
                        // line is rendered at most once. Text lines get no taxes, deliveries or
                        // attributes, and the text mapping's template decides their shape.
                        if (esRecordSalesOrder.lines[i].lineType.ToUpper() == "TEXT" && orderSaleImportLineText != null && orderSaleImportLineText.adaptorDataSource != null && orderSaleImportLineText.adaptorDataSource.dataSourceTypeID == DATA_SOURCE_TYPE_WS_JSON && orderSaleImportLineText.adaptorDataSource.adaptorDataSourceID == activeDataSource)
                        {
                            // Text lines receive the same field set as regular lines, plus
                            // textDescription, all read through the text-line mapping. The two
                            // templates can therefore differ in which fields they use.
                            dataMappingImportFields.Add(new DataMappingImportField("lineNumber", lineNumber));
                            dataMappingImportFields.Add(new DataMappingImportField("lineIndex", i));

                            addDataRecordFieldToImportFieldList(FIELD_NAME.keySalesOrderID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.lineType, FIELD_TYPE.ENUMERATION, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderLineCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderLineNumber, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderUnitName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderKeyPurchaseUnitID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderPriceExTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderPriceIncTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderPriceTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderPriceTotalExTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderPriceTotalIncTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderPriceTotalTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.locationCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.locationName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.keyLocationID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.UNSPSC, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.language, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.quantity, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceExTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceIncTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceUndiscountedExTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceUndiscountedIncTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceUndiscountedTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceTotalExTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceTotalIncTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceTotalTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceTotalUndiscountedExTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceTotalUndiscountedIncTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceTotalUndiscountedTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.isPriceFree, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.entitySetPrice, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.keySellUnitID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.sellUnitBaseQuantity, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.unitName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceReferenceCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.priceReferenceType, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.isKitted, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.kittedProductSetPrice, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.isReserved, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.keyProductID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.productCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.productName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.productDescription, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderProductCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.width, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.height, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.depth, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.volume, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.weight, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.widthUnitMeasureCode, FIELD_TYPE.DECIMAL, "0", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.heightUnitMeasureCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.depthUnitMeasureCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.volumeUnitMeasureCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.weightUnitMeasureCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.keyDownloadID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.downloadCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.downloadName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.downloadDescription, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderDownloadCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList(FIELD_NAME.keyLabourID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.labourCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.labourName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.labourDescription, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderLabourCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            // textDescription is requested only for text lines. A regular-line
                            // template containing {textDescription} keeps the placeholder as
                            // literal text.
                            addDataRecordFieldToImportFieldList(FIELD_NAME.textDescription, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.supplierItemCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList(FIELD_NAME.internalID, FIELD_TYPE.INT, "0", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            // Text lines have no child sections, so only field substitution is
                            // applied before evaluation.
                            String line = orderSaleImportLineText.sourceContent;
                            foreach (DataMappingImportField dataMappingImportField in dataMappingImportFields)
                            {
                                line = line.Replace("{" + dataMappingImportField.sourceFieldName + "}", dataMappingImportField.destinationFieldValue.ToString());
                            }

                            // Text lines are appended to the same lineOut as regular lines, so the
                            // order's line sequence is kept. The length check means a text line
                            // that comes first among rendered lines gets no leading separator.
                            lineOut = lineOut + (lineOut.Length > 0 ? jsonSeparator : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(line.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), jTokenRequestParams, i, 0, 1);

                            //clear out old values
                            dataMappingImportFields.Clear();
                        }
                    }
                }

                //import surcharge data
                if (orderSaleImportSurcharge != null && orderSaleImportSurcharge.adaptorDataSource != null && orderSaleImportSurcharge.adaptorDataSource.dataSourceTypeID == DATA_SOURCE_TYPE_WS_JSON && orderSaleImportSurcharge.adaptorDataSource.adaptorDataSourceID == activeDataSource)
                {
                    // Surcharges are processed whether or not the line section ran. The enclosing
                    // check requires the surcharge mapping to qualify in the same way as every
                    // other section.
                    Adaptor.setDataImportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Order Sale",
                        ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT,
                        "Generating JSON data for sale order surcharges.",
                        DATA_SOURCE_INTERNAL_NAME
                        );
                    // surchargeLineNumber is one-based and i zero-based. They appear as lineNumber
                    // and lineIndex in the surcharge template, and as surchargeLineNumber and
                    // surchargeLineIndex in its tax template.
                    int surchargeLineNumber = 0;
                    int i = -1;
                    // An order without surcharges yields no tokens, so surchargeOut stays empty
                    // and {surcharges} becomes an empty string.
                    IEnumerable<JToken> surchargeTokens = jTokenSalesOrder.SelectTokens("surcharges[*]");
                    foreach (JToken surchargeToken in surchargeTokens)
                    {
                        surchargeLineNumber = surchargeLineNumber + 1;
                        i = i + 1;

                        //generate tax data
                        String jsonImportedSurchargeTaxValues = "";
                        // Surcharge taxes follow the line-tax pattern with their own mapping and
                        // list. The joined result fills {taxes} in the surcharge template.
                        if (orderSaleImportSurchargeTax != null && orderSaleImportSurchargeTax.adaptorDataSource != null && orderSaleImportSurchargeTax.adaptorDataSource.dataSourceTypeID == DATA_SOURCE_TYPE_WS_JSON && orderSaleImportSurchargeTax.adaptorDataSource.adaptorDataSourceID == activeDataSource)
                        {
                            int taxSurchargeLineNumber = 0;
                            int iTax = -1;
                            // The path is relative to the surcharge token, so each surcharge sees
                            // only its own taxes.
                            IEnumerable<JToken> lineTaxTokens = surchargeToken.SelectTokens("taxes[*]");
                            foreach (JToken lineTaxToken in lineTaxTokens)
                            {
                                taxSurchargeLineNumber = taxSurchargeLineNumber + 1;
                                iTax = iTax + 1;

                                // The placeholder names differ from line taxes
                                // (taxSurchargeLineNumber instead of taxLineNumber), so a line-tax
                                // template cannot simply be reused here.
                                dataMappingImportFieldsSurchargeTax.Add(new DataMappingImportField("taxSurchargeLineNumber", taxSurchargeLineNumber));
                                dataMappingImportFieldsSurchargeTax.Add(new DataMappingImportField("taxSurchargeLineIndex", iTax));
                                dataMappingImportFieldsSurchargeTax.Add(new DataMappingImportField("surchargeLineNumber", surchargeLineNumber));
                                dataMappingImportFieldsSurchargeTax.Add(new DataMappingImportField("surchargeLineIndex", i));

                                addDataRecordFieldToImportFieldList(FIELD_NAME.keySalesOrderID, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsSurchargeTax, orderSaleImportSurchargeTax, lineTaxToken, iTax);
                                // keySalesOrderSurchargeID takes the place of the line key used by
                                // line taxes. The other tax fields match the line-tax set.
                                addDataRecordFieldToImportFieldList(FIELD_NAME.keySalesOrderSurchargeID, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsSurchargeTax, orderSaleImportSurchargeTax, lineTaxToken, iTax);
                                addDataRecordFieldToImportFieldList(FIELD_NAME.keyTaxcodeID, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsSurchargeTax, orderSaleImportSurchargeTax, lineTaxToken, iTax);

                                addDataRecordFieldToImportFieldList(FIELD_NAME.taxcode, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsSurchargeTax, orderSaleImportSurchargeTax, lineTaxToken, iTax);
                                addDataRecordFieldToImportFieldList(FIELD_NAME.taxcodeLabel, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsSurchargeTax, orderSaleImportSurchargeTax, lineTaxToken, iTax);
                                addDataRecordFieldToImportFieldList(FIELD_NAME.taxRate, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFieldsSurchargeTax, orderSaleImportSurchargeTax, lineTaxToken, iTax);
                                addDataRecordFieldToImportFieldList(FIELD_NAME.language, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsSurchargeTax, orderSaleImportSurchargeTax, lineTaxToken, iTax);

                                addDataRecordFieldToImportFieldList(FIELD_NAME.quantity, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFieldsSurchargeTax, orderSaleImportSurchargeTax, lineTaxToken, iTax);

                                addDataRecordFieldToImportFieldList(FIELD_NAME.priceTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFieldsSurchargeTax, orderSaleImportSurchargeTax, lineTaxToken, iTax);
                                addDataRecordFieldToImportFieldList(FIELD_NAME.priceTotalTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFieldsSurchargeTax, orderSaleImportSurchargeTax, lineTaxToken, iTax);

                                addDataRecordFieldToImportFieldList(FIELD_NAME.internalID, FIELD_TYPE.STRING, "", ref dataMappingImportFieldsSurchargeTax, orderSaleImportSurchargeTax, lineTaxToken, iTax);

                                // The same substitution, session-hook replacement and evaluation
                                // steps as for line taxes, with separators keyed on the
                                // surcharge-tax index.
                                String surchargeTax = orderSaleImportSurchargeTax.sourceContent;
                                foreach (DataMappingImportField dataMappingImportField in dataMappingImportFieldsSurchargeTax)
                                {
                                    surchargeTax = surchargeTax.Replace("{" + dataMappingImportField.sourceFieldName + "}", dataMappingImportField.destinationFieldValue.ToString());
                                }
                                jsonImportedSurchargeTaxValues = jsonImportedSurchargeTaxValues + (iTax > 0 ? jsonSeparator : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(surchargeTax.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), jTokenRequestParams, iTax, 0, 1);

                                //clear out old values
                                dataMappingImportFieldsSurchargeTax.Clear();
                            }
                        }

                        // Here lineNumber is the surcharge's position, not an order line number. A
                        // surcharge template using {lineNumber} gets 2 for the second surcharge.
                        dataMappingImportFields.Add(new DataMappingImportField("lineNumber", surchargeLineNumber));
                        dataMappingImportFields.Add(new DataMappingImportField("lineIndex", i));

                        addDataRecordFieldToImportFieldList(FIELD_NAME.keySalesOrderID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);

                        // Surcharge fields are read from the surcharge token with index i through
                        // the surcharge mapping. Prices are requested as DECIMAL and internalID as
                        // INT with default 0.
                        addDataRecordFieldToImportFieldList(FIELD_NAME.keySurchargeID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);

                        addDataRecordFieldToImportFieldList(FIELD_NAME.surchargeCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);
                        addDataRecordFieldToImportFieldList(FIELD_NAME.surchargeLabel, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);
                        addDataRecordFieldToImportFieldList(FIELD_NAME.surchargeDescription, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);

                        addDataRecordFieldToImportFieldList(FIELD_NAME.language, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);

                        addDataRecordFieldToImportFieldList(FIELD_NAME.priceExTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);
                        addDataRecordFieldToImportFieldList(FIELD_NAME.priceIncTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);
                        addDataRecordFieldToImportFieldList(FIELD_NAME.priceTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);

                        addDataRecordFieldToImportFieldList(FIELD_NAME.priceUndiscountedExTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);
                        addDataRecordFieldToImportFieldList(FIELD_NAME.priceUndiscountedIncTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);
                        addDataRecordFieldToImportFieldList(FIELD_NAME.priceUndiscountedTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);

                        addDataRecordFieldToImportFieldList(FIELD_NAME.surchargeLineNumber, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);
                        addDataRecordFieldToImportFieldList(FIELD_NAME.internalID, FIELD_TYPE.INT, "0", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);

                        String surcharge = orderSaleImportSurcharge.sourceContent;
                        foreach (DataMappingImportField dataMappingImportField in dataMappingImportFields)
                        {
                            surcharge = surcharge.Replace("{" + dataMappingImportField.sourceFieldName + "}", dataMappingImportField.destinationFieldValue.ToString());
                        }
                        // {taxes} is replaced after field substitution, as it is for lines, so tax
                        // output is not searched for surcharge placeholders.
                        surcharge = surcharge.Replace("{taxes}", jsonImportedSurchargeTaxValues);

                        // Unlike lines, surcharges use the index for separators. Every surcharge
                        // visited is rendered, so index 0 is always the first fragment.
                        surchargeOut = surchargeOut + (i > 0 ? jsonSeparator : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(surcharge.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), jTokenRequestParams, i, 0, 1);

                        //clear out old values
                        dataMappingImportFields.Clear();
                    }
                }

                //import payment data
                if (orderSaleImportPayment != null && orderSaleImportPayment.adaptorDataSource != null && orderSaleImportPayment.adaptorDataSource.dataSourceTypeID == DATA_SOURCE_TYPE_WS_JSON && orderSaleImportPayment.adaptorDataSource.adaptorDataSourceID == activeDataSource)
                {
                    // Payments have no nested records. Each payment token fills the payment
                    // template, and the results are joined into paymentOut.
                    Adaptor.setDataImportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Order Sale",
                        ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT,
                        "Generating JSON data for sale order payments.",
                        DATA_SOURCE_INTERNAL_NAME
                        );
                    // lineNumber and lineIndex here are payment positions, declared fresh in this
                    // block. The first payment gets 1 and 0.
                    int lineNumber = 0;
                    int i = -1;
                    IEnumerable<JToken> paymentTokens = jTokenSalesOrder.SelectTokens("payments[*]");
                    foreach (JToken paymentToken in paymentTokens)
                    {
                        lineNumber = lineNumber + 1;
                        i = i + 1;

                        dataMappingImportFields.Add(new DataMappingImportField("lineNumber", lineNumber));
                        dataMappingImportFields.Add(new DataMappingImportField("lineIndex", i));

                        // Payment fields are read from the payment token with index i through the
                        // payment mapping. paymentAmount is DECIMAL and internalID is INT with
                        // default 0.
                        addDataRecordFieldToImportFieldList(FIELD_NAME.keySalesOrderID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportPayment, paymentToken, i);

                        addDataRecordFieldToImportFieldList(FIELD_NAME.paymentMethod, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportPayment, paymentToken, i);
                        addDataRecordFieldToImportFieldList(FIELD_NAME.paymentAmount, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImportPayment, paymentToken, i);

                        addDataRecordFieldToImportFieldList(FIELD_NAME.paymentReceipt, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportPayment, paymentToken, i);
                        addDataRecordFieldToImportFieldList(FIELD_NAME.paymentProprietaryCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportPayment, paymentToken, i);

                        addDataRecordFieldToImportFieldList(FIELD_NAME.keyPaymentTypeID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImportPayment, paymentToken, i);

                        addDataRecordFieldToImportFieldList(FIELD_NAME.internalID, FIELD_TYPE.INT, "0", ref dataMappingImportFields, orderSaleImportPayment, paymentToken, i);

                        // The same substitution, session-hook replacement and evaluation steps as
                        // the other sections.
                        String payment = orderSaleImportPayment.sourceContent;
                        foreach (DataMappingImportField dataMappingImportField in dataMappingImportFields)
                        {
                            payment = payment.Replace("{" + dataMappingImportField.sourceFieldName + "}", dataMappingImportField.destinationFieldValue.ToString());
                        }

                        // Payments are joined with the separator from the second payment on.
                        paymentOut = paymentOut + (i > 0 ? jsonSeparator : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(payment.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), jTokenRequestParams, i, 0, 1);

                        //clear out old values
                        dataMappingImportFields.Clear();
                    }
                }

                // Header fields come last, so the line, surcharge and payment output already exist
                // for substitution into {lines}, {surcharges} and {payments}.
                Adaptor.setDataImportMessage(
                    adaptor.CONNECTOR_INTERNAL_NAME,
                    adaptor.CONNECTOR_EXTERNAL_NAME,
                    "Order Sale",
                    WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT,
                    "Generating JSON data for the sale order.",
                    DATA_SOURCE_INTERNAL_NAME);

                // Header fields are read from the whole order token with index 0 through the order
                // mapping. dataMappingImportFields was cleared after every record above, so only
                // header entries take part in this substitution.
                addDataRecordFieldToImportFieldList(FIELD_NAME.internalID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.keySalesOrderID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.salesOrderNumber, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.salesOrderCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.keyCustomerAccountID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.customerAccountCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.customerAccountName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.sentDate, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.processedDate, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.dispatchedDate, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.receivedDate, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.modifiedDate, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.createdDate, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.eCommerceUserID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.eCommerceSystemID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.eCommerceUserName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.keySalesRepID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.salesRepCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.salesRepName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.salesRepIndividual, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.customerEntity, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.customerPersonName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.customerOrgName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.customerAuthorityNumbers, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.customerAuthorityNumberLabels, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                // customerAuthorityNumberTypes is requested as INT, while the related numbers and
                // labels are requested as STRING.
                addDataRecordFieldToImportFieldList(FIELD_NAME.customerAuthorityNumberTypes, FIELD_TYPE.INT, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.currencyISOCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.keyPaymentTypeID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.paymentStatus, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.paymentMethod, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.paymentProprietaryCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.paymentReceipt, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                // paymentAmount is the only header field given a 0 default string here; every
                // other header field passes an empty default.
                addDataRecordFieldToImportFieldList(FIELD_NAME.paymentAmount, FIELD_TYPE.DECIMAL, "0", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.purchaseOrderNumber, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.purchaserSystemCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.purchaserSystemID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.purchaserSystemName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.sellerSystemID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.sellerSystemName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.sellerSystemCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.invoiceNumbers, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.deliveryDescription, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.deliveryContact, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.deliveryOrgName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.deliveryEmail, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.deliveryPhone, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.deliveryFax, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.deliveryAddress1, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.deliveryAddress2, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.deliveryAddress3, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.deliveryPostcode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.deliveryRegionName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.deliveryCountryName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.deliveryCountryCodeISO2, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.deliveryCountryCodeISO3, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.deliveryPurchaseOrderCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.billingDescription, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.billingContact, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.billingOrgName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.billingEmail, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.billingPhone, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.billingFax, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.billingAddress1, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.billingAddress2, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.billingAddress3, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.billingPostcode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.billingRegionName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.billingCountryName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.billingCountryCodeISO2, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.billingCountryCodeISO3, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.email, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                // The line, product, labour and download counts are requested as INT. The totals
                // that follow are DECIMAL, totalSurchargeItems included.
                addDataRecordFieldToImportFieldList(FIELD_NAME.totalLines, FIELD_TYPE.INT, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.totalProducts, FIELD_TYPE.INT, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.totalLabour, FIELD_TYPE.INT, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.totalDownloads, FIELD_TYPE.INT, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.totalPriceExTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.totalPriceIncTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.totalTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.totalWeight, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.totalVolume, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.totalSurchargeItems, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.totalSurchargeExTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.totalSurchargeIncTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.totalSurchargeTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.totalPriceUndiscountedExTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.totalPriceUndiscountedIncTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.totalPriceUndiscountedTax, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.instructions, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.freightCarrierCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.freightCarrierName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.freightSystemRefCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.freightCarrierConsignCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.freightCarrierTrackingCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.freightCarrierServiceCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.freightCarrierAccountCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.isDropship, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.keyLocationID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.locationCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.locationName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.isMultiLocation, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.externalKeyLocationID, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.externalLocationCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.externalLocationName, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.shippingMethod, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.accountDiscountRate, FIELD_TYPE.DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.accountTerritory, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.isProductsDelivered, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList(FIELD_NAME.totalVolumeMeasureCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList(FIELD_NAME.totalWeightMeasureCode, FIELD_TYPE.STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                // Header substitution comes first and the three child outputs afterwards, so
                // placeholders inside them are not replaced with header values. A section that did
                // not run still has its placeholder replaced, with an empty string.
                String data = orderSaleImport.sourceContent;
                foreach (DataMappingImportField dataMappingImportField in dataMappingImportFields)
                {
                    data = data.Replace("{" + dataMappingImportField.sourceFieldName + "}", dataMappingImportField.destinationFieldValue.ToString());
                }
                data = data.Replace("{lines}", lineOut);
                data = data.Replace("{surcharges}", surchargeOut);
                data = data.Replace("{payments}", paymentOut);

                // getDataImportRequests turns the filled order text, and each of the mapping's
                // header, URI location, result and interval settings, into arrays. Element k of
                // each array is used for request k+1.
                string[] requests = getDataImportRequests(data);
                string[] headers = getDataImportRequests(orderSaleImport.sourceHeaders);
                string[] locations = getDataImportRequests(orderSaleImport.sourceURILocation);
                string[] results = getDataImportRequests(orderSaleImport.sourceResult);
                string[] intervals = getDataImportRequests(orderSaleImport.intervalField);

                // The longest of the five arrays sets how many requests are made.
                List<int> allLengths = new List<int>() { requests.Length, headers.Length, locations.Length, results.Length, intervals.Length };
                int maxRequests = allLengths.Max();

                // The pagination keys start at page one before the first request. After each
                // successful non-final web request, they are overwritten with the identifier
                // returned and that request's number.
                jTokenRequestParams["pageIdentifier"] = "";
                jTokenRequestParams["pageIdentifierPage1"] = "";
                jTokenRequestParams["pageNumber"] = 1;
                jTokenRequestParams["pageIndex"] = 0;

                // Logs the request count and the full generated text before anything is sent.
                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Total Data Imports To Be Made: " + maxRequests + "\n\nGenerated Raw JSON Data:\n\n" + data, DATA_SOURCE_INTERNAL_NAME);

                // i is one-based and is passed as the last evaluateJSONExpression argument, where
                // the fragment renders above passed 1. The body, URL and interval are therefore
                // evaluated for this particular request.
                for (int i = 1; i <= maxRequests; i++)
                {
                    // Each array index is clamped: i-1 while the array is long enough, otherwise
                    // its last element. For example, if requests has 3 entries and locations has
                    // 1, then at i = 2 the code uses requests index 1 and locations index 0.
                    String request = requests[i <= requests.Length ? (i - 1) : (requests.Length - 1)].Trim();
                    String header = headers[i <= headers.Length ? (i - 1) : (headers.Length - 1)].Trim();
                    String url = locations[i <= locations.Length ? (i - 1) : (locations.Length - 1)].Trim();
                    String result = results[i <= results.Length ? (i - 1) : (results.Length - 1)].Trim();
                    String interval = intervals[i <= intervals.Length ? (i - 1) : (intervals.Length - 1)].Trim();

                    //parse data request
                    String jsonOut = UtilsDataParserWebServiceJSON.evaluateJSONExpression(request.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), jTokenRequestParams, 0, 0, i);
                    // Logs the parameter token as it stands for this request, including any page
                    // keys set after the previous request.
                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "JSON Request Parameters:\n\n" + jTokenRequestParams.ToString(), DATA_SOURCE_INTERNAL_NAME);

                    // Only an exact match of the trimmed body counts as a skip here, while the URL
                    // check below accepts the marker anywhere. The flag is set only when the
                    // skipped request is the last of several. A single skipped request therefore
                    // keeps the initial unknown-error status, while with three requests a skip at
                    // i = 3 reports success.
                    if (jsonOut.Trim() == "==DATA-REQUEST-SKIP==")
                    {
                        //skip request when it equals to the skip request command
                        if (i >= maxRequests && i != 1)
                        {
                            dataImportSkipped = true;
                        }
                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Skipping request since body contains skip command. Page number: " + i, DATA_SOURCE_INTERNAL_NAME);
                        continue;
                    }

                    // Logged only for requests that were not skipped, so the log shows the exact
                    // body that goes on to be converted or sent.
                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Generated JSON Data:\n\n" + jsonOut, DATA_SOURCE_INTERNAL_NAME);

                    // The data-type match is case-sensitive. XML sources receive the evaluated
                    // JSON converted through Newtonsoft's XmlNodeConverter.
                    if (adaptorDataSourceWSJSON.dataSourceDataType == "XML")
                    {
                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Attempting to covert JSON data to XML", DATA_SOURCE_INTERNAL_NAME);

                        // write jsonOut to XML
                        var settings = new JsonSerializerSettings { Converters = { new XmlNodeConverter() }, DateParseHandling = DateParseHandling.None };
                        // DateParseHandling.None keeps date-like strings exactly as written
                        // instead of reading them as DateTime values. The JSON must map to a
                        // single XML root element; otherwise the converter throws, and the outer
                        // catch ends the whole import as incorrect configuration.
                        var doc1 = JsonConvert.DeserializeObject<XmlDocument>(jsonOut, settings);
                        // The XML text replaces jsonOut, so the same variable carries the body to
                        // the file or web-service step.
                        jsonOut = doc1.OuterXml;

                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Generated XML Data: \n\n" + jsonOut, DATA_SOURCE_INTERNAL_NAME);
                    }

                    //import data according to the source type
                    String urlFormatted = UtilsDataParserWebServiceJSON.evaluateJSONExpression(adaptorDataSourceWSJSON.dataSourceHTTPProtocol + adaptorDataSourceWSJSON.dataSourceAddress + url.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), jTokenRequestParams, 0, 0, i);

                    // The URL is built from protocol, address and this request's location, then
                    // evaluated. A skip marker anywhere in it skips the request, using the same
                    // last-of-several rule as the body check.
                    if (urlFormatted.Contains("==DATA-REQUEST-SKIP=="))
                    {
                        //skip request when it contains the skip request command
                        if (i >= maxRequests && i != 1)
                        {
                            dataImportSkipped = true;
                        }
                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Skipping request since request contains skip command. Page number: " + i, DATA_SOURCE_INTERNAL_NAME);
                        continue;
                    }

                    // write data to webservice or file
                    if (urlFormatted.StartsWith(URL_PROTOCOL_LOCAL_FILE_SUFFIX))
                    {
                        //store in file store
                        urlFormatted = urlFormatted.Substring(URL_PROTOCOL_LOCAL_FILE_SUFFIX.Length).Replace("{#}", esRecordSalesOrder.internalID);
                        // The file path is the evaluated URL with the local-file prefix removed
                        // and {#} replaced by the order's internalID. A path pattern such as
                        // order-{#}.json therefore gives each order its own file.
                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Attempting to write data to a file: " + urlFormatted, DATA_SOURCE_INTERNAL_NAME);

                        try
                        {
                            // WriteAllText creates or overwrites the file with this request's
                            // text. A successful write sets the success flag at once, whatever the
                            // request number.
                            System.IO.File.WriteAllText(urlFormatted, jsonOut);
                            dataImportSkipped = true;
                        }
                        catch (Exception e)
                        {
                            // A write failure records a processing error with the exception
                            // message and path. It clears the flag so the final override cannot
                            // turn the failure into success, and stops all further requests.
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                            esDocument.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_REQUEST_FAIL, "An error occurred while trying to write data to file. Error: " + e.Message + " File Path: " + urlFormatted, DATA_SOURCE_INTERNAL_NAME);
                            dataImportSkipped = false;
                            break;
                        }
                    }
                    else
                    {
                        // The interval text is evaluated per request, like the URL. It is passed
                        // to importDataIntoWebService together with the request number, without
                        // further use here.
                        String intervalFormatted = UtilsDataParserWebServiceJSON.evaluateJSONExpression(interval.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), jTokenRequestParams, 0, 0, i);
                        String newPageIdentifier;
                        // Sends one request using the mapping's HTTP method together with this
                        // request's header and result settings. The page identifier the call
                        // returns comes back through newPageIdentifier for the next request's
                        // expressions.
                        webResultHTTPResponse = importDataIntoWebService(adaptor, adaptorDataSourceWSJSON, adaptorDataSourceWSJSON.dataSourceDataType, urlFormatted, dataSourceSessionID,
                            "Order Sale", jsonOut, header, result,
                            orderSaleImport.sourceMethod, intervalFormatted, i, out newPageIdentifier);
                        if (webResultHTTPResponse.resultStatus == WebResultConstants.RESULT_SUCCESS)
                        {
                            // Only the last request sets the flag; earlier successes store
                            // pagination values instead. With three requests, a success at i = 1
                            // that returns identifier X sets pageIdentifier and
                            // pageIdentifierPage1 to X, pageNumber to 1 and pageIndex to 0 before
                            // request 2 is evaluated.
                            if (i >= maxRequests) //only for pagination flag this as done
                            {
                                dataImportSkipped = true;
                            }
                            else
                            {
                                //calculate interval values
                                jTokenRequestParams["pageIdentifier"] = newPageIdentifier;
                                jTokenRequestParams["pageIdentifierPage" + i] = newPageIdentifier;
                                jTokenRequestParams["pageNumber"] = i;
                                jTokenRequestParams["pageIndex"] = i - 1;
                            }

                            // Each successful response's status and message overwrite the
                            // document, so after the loop it reflects the most recent request
                            // sent.
                            esDocument.resultStatus = webResultHTTPResponse.resultStatus;
                            esDocument.message = webResultHTTPResponse.message;
                        }
                        else
                        {
                            // A failed response is copied into the document and ends the loop, so
                            // no later requests are sent.
                            esDocument.resultStatus = webResultHTTPResponse.resultStatus;
                            esDocument.message = webResultHTTPResponse.message;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception escaping the block above lands here and is reported as incorrect
                // configuration with its message. That includes failures in the cast,
                // serialization, template evaluation, XML conversion or the web call.
                esDocument.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_REQUEST_FAIL, "Unable to complete processing sale order data. Error: " + e.Message, DATA_SOURCE_INTERNAL_NAME);
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (dataImportSkipped)
            {
                // Overrides whatever status and message the loop left, including a successful web
                // response's own message, with a fixed success message.
                esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esDocument.message = "Data Successfully Imported into the adaptor's configured data source";
            }

            // The caller receives one of four results: the initial unknown error, the last web
            // response, a file or configuration error, or the forced success.
            return esDocument;
        }
    }
}
