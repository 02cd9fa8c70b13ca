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
            // The document starts with the import-start message. The loop, the catch or the final
            // success block replace its status and message.
            ESDocument esDocument = new ESDocument(3, Adaptor.setDataImportMessage(
                adaptor.CONNECTOR_INTERNAL_NAME,
                adaptor.CONNECTOR_EXTERNAL_NAME,
                "Order Sale",
                ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_START_CODE,
                "",
                DATA_SOURCE_INTERNAL_NAME));
            // The flag is raised when the last page is sent successfully, when a file is written,
            // or when the last page of a run of several pages is skipped. Once raised, the final
            // block sets the status and message to success.
            Boolean dataImportSkipped = false;
            // One list is shared by the line, text line, surcharge and payment loops and finally
            // by the order header. Each loop clears it at the end of every iteration. That is what
            // lets the header fields start from an empty list; an entry left behind would win over
            // the header field of the same name.
            List<DataMappingImportField> dataMappingImportFields = new List<DataMappingImportField>();
            // The tax, delivery and attribute lists are kept apart from the line list because they
            // are filled and cleared while a single line is being built. Attribute values and
            // attribute profiles need separate lists for the same reason, since values are
            // rendered inside the profile loop.
            List<DataMappingImportField> dataMappingImportFieldsLineTax = new List<DataMappingImportField>();
            List<DataMappingImportField> dataMappingImportFieldsSurchargeTax = new List<DataMappingImportField>();
            List<DataMappingImportField> dataMappingImportFieldsDelivery = new List<DataMappingImportField>();
            List<DataMappingImportField> dataMappingImportFieldsLineAttributeProfile = new List<DataMappingImportField>();
            List<DataMappingImportField> dataMappingImportFieldsLineAttribute = new List<DataMappingImportField>();
            // These start empty, so an order with no lines, surcharges or payments, or with that
            // mapping inactive, replaces the matching placeholder with nothing.
            String lineOut = "";
            String surchargeOut = "";
            String paymentOut = "";
            // This one parameter object is passed to every template evaluation. It carries the
            // serialized order under "orderRecord" and, during sending, the page counters and
            // identifiers.
            JToken jTokenRequestParams = UtilsDataParserWebServiceJSON.getRequestParams();
            // This default response is replaced only when a request is actually sent to the web
            // service.
            WebResultHTTPResponse webResultHTTPResponse = new WebResultHTTPResponse(
                10,
                "Unable to upload the ESD data to the data source.");
            // The separator goes between rendered items at every level: taxes, deliveries,
            // attributes, lines, surcharges and payments.
            String jsonSeparator = ",";
            try
            {
                // The cast assumes the header mapping's data source is the web-service JSON type.
                // Any other type throws an InvalidCastException, which the outer catch reports as
                // a configuration error.
                AdaptorDataSourceWSJSON adaptorDataSourceWSJSON = (AdaptorDataSourceWSJSON)orderSaleImport.adaptorDataSource;
                // Each child mapping is used only when its data source is the web-service JSON
                // type and has this same data source ID. A child mapping that points anywhere else
                // is passed over without a message, and its placeholder ends up empty.
                int activeDataSource = orderSaleImport.adaptorDataSource.adaptorDataSourceID;

                //convert the sales order object into json
                var serializer = new JsonSerializer();
                // With Populate and Include, members whose values are defaults or null are still
                // written out, so every property the templates address exists in the token tree.
                serializer.DefaultValueHandling = DefaultValueHandling.Populate;
                serializer.NullValueHandling = NullValueHandling.Include;
                // The nested loops walk this token tree rather than the record object. Only the
                // line-type check reads the record directly.
                JToken jTokenSalesOrder = JToken.FromObject(esRecordSalesOrder, serializer);
                jTokenRequestParams["orderRecord"] = jTokenSalesOrder;

                // For the CSV data type, rendered items are joined with nothing between them.
                if (adaptorDataSourceWSJSON.dataSourceDataType == "CSV")
                {
                    jsonSeparator = "";
                }

                // The serialized order is logged before any template runs, which helps trace where
                // a placeholder value came from.
                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Original JSON Data:\n\n" + jTokenSalesOrder.ToString(), DATA_SOURCE_INTERNAL_NAME);

                // This section runs if either line template is set. Each line then uses at most
                // one of them, chosen by its line type.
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
                    // lineNumber is 1-based and i is 0-based. Both advance for every line,
                    // including lines no branch renders, so the values follow the line's position
                    // in the order: the third line is lineNumber 3 and lineIndex 2.
                    int lineNumber = 0;
                    int i = -1;
                    // When an order has no lines, the path yields no tokens and lineOut stays
                    // empty.
                    IEnumerable<JToken> lineTokens = jTokenSalesOrder.SelectTokens("lines[*]");
                    foreach (JToken lineToken in lineTokens)
                    {
                        lineNumber = lineNumber + 1;
                        i = i + 1;
                        // The record's lines list is indexed with the same counter that walks the
                        // serialized "lines" tokens, so the two must stay in the same order.
                        // lineType is upper-cased before the compare, so "text" and "Text" also
                        // count as text lines. A non-text line takes this branch, and a text line
                        // can only take the text-line branch below.
                        if (esRecordSalesOrder.lines[i].lineType.ToUpper() != "TEXT" && orderSaleImportLine != null && orderSaleImportLine.adaptorDataSource != null && orderSaleImportLine.adaptorDataSource.dataSourceTypeID == 5 && orderSaleImportLine.adaptorDataSource.adaptorDataSourceID == activeDataSource)
                        {
                            //generate tax data
                            String jsonImportedLineTaxValues = "";
                            // Taxes are rendered before the line itself so the result can fill the
                            // line's {taxes} placeholder.
                            if (orderSaleImportLineTax != null && orderSaleImportLineTax.adaptorDataSource != null && orderSaleImportLineTax.adaptorDataSource.dataSourceTypeID == 5 && orderSaleImportLineTax.adaptorDataSource.adaptorDataSourceID == activeDataSource)
                            {
                                // The tax counters restart for each line, so taxLineNumber is the
                                // tax's position within its line.
                                int lineTaxNumber = 0;
                                int iTax = -1;
                                IEnumerable<JToken> lineTaxTokens = lineToken.SelectTokens("taxes[*]");
                                foreach (JToken lineTaxToken in lineTaxTokens)
                                {
                                    lineTaxNumber = lineTaxNumber + 1;
                                    iTax = iTax + 1;

                                    // The positional values go in before the record fields.
                                    // Substitution walks the list in order and the first Replace
                                    // removes the placeholder, so if a record field had the same
                                    // name, the positional value would win.
                                    dataMappingImportFieldsLineTax.Add(new DataMappingImportField("taxLineNumber", lineTaxNumber));
                                    dataMappingImportFieldsLineTax.Add(new DataMappingImportField("taxLineIndex", iTax));
                                    dataMappingImportFieldsLineTax.Add(new DataMappingImportField("lineNumber", lineNumber));
                                    dataMappingImportFieldsLineTax.Add(new DataMappingImportField("lineIndex", i));

                                    // Tax fields are read from the tax token, not the line token,
                                    // and are passed the tax's own index.
                                    addDataRecordFieldToImportFieldList("keySalesOrderID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsLineTax, orderSaleImportLineTax, lineTaxToken, iTax);
                                    addDataRecordFieldToImportFieldList("keySalesOrderLineID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsLineTax, orderSaleImportLineTax, lineTaxToken, iTax);
                                    addDataRecordFieldToImportFieldList("keyTaxcodeID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsLineTax, orderSaleImportLineTax, lineTaxToken, iTax);

                                    addDataRecordFieldToImportFieldList("taxcode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsLineTax, orderSaleImportLineTax, lineTaxToken, iTax);
                                    addDataRecordFieldToImportFieldList("taxcodeLabel", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsLineTax, orderSaleImportLineTax, lineTaxToken, iTax);
                                    addDataRecordFieldToImportFieldList("taxRate", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFieldsLineTax, orderSaleImportLineTax, lineTaxToken, iTax);
                                    addDataRecordFieldToImportFieldList("language", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsLineTax, orderSaleImportLineTax, lineTaxToken, iTax);
                                    addDataRecordFieldToImportFieldList("quantity", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFieldsLineTax, orderSaleImportLineTax, lineTaxToken, iTax);

                                    addDataRecordFieldToImportFieldList("priceTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFieldsLineTax, orderSaleImportLineTax, lineTaxToken, iTax);
                                    addDataRecordFieldToImportFieldList("priceTotalTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFieldsLineTax, orderSaleImportLineTax, lineTaxToken, iTax);

                                    addDataRecordFieldToImportFieldList("internalID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsLineTax, orderSaleImportLineTax, lineTaxToken, iTax);

                                    // Substitution is plain text replacement of "{name}" with the
                                    // value's string form. A placeholder with no matching entry is
                                    // left in the text for evaluateJSONExpression.
                                    String lineTax = orderSaleImportLineTax.sourceContent;
                                    foreach (DataMappingImportField dataMappingImportField in dataMappingImportFieldsLineTax)
                                    {
                                        lineTax = lineTax.Replace("{" + dataMappingImportField.sourceFieldName + "}", dataMappingImportField.destinationFieldValue.ToString());
                                    }
                                    // The session hook is replaced after the field values are
                                    // substituted, so a hook name inside a field value is also
                                    // replaced. Items are joined with the separator only from the
                                    // second one on, so three taxes render as "a,b,c" with no
                                    // leading or trailing separator.
                                    jsonImportedLineTaxValues = jsonImportedLineTaxValues + (iTax > 0 ? jsonSeparator : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(lineTax.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), jTokenRequestParams, iTax, 0, 1);

                                    //clear out old values
                                    dataMappingImportFieldsLineTax.Clear();
                                }
                            }

                            //generate delivery information
                            String jsonImportedProductDelivery = "";
                            // Deliveries follow the tax pattern, read from the line's
                            // productDeliveries and rendered ahead of the line to fill
                            // {productDeliveries}.
                            if (orderSaleImportProductDelivery != null && orderSaleImportProductDelivery.adaptorDataSource != null && orderSaleImportProductDelivery.adaptorDataSource.dataSourceTypeID == 5 && orderSaleImportProductDelivery.adaptorDataSource.adaptorDataSourceID == activeDataSource)
                            {
                                int lineDeliveryNumber = 0;
                                int iDelivery = -1;
                                IEnumerable<JToken> lineProductDeliveryTokens = lineToken.SelectTokens("productDeliveries[*]");
                                foreach (JToken lineProductDeliveryToken in lineProductDeliveryTokens)
                                {
                                    lineDeliveryNumber = lineDeliveryNumber + 1;
                                    iDelivery = iDelivery + 1;

                                    dataMappingImportFieldsDelivery.Add(new DataMappingImportField("deliveryLineNumber", lineDeliveryNumber));
                                    dataMappingImportFieldsDelivery.Add(new DataMappingImportField("deliveryLineIndex", iDelivery));
                                    dataMappingImportFieldsDelivery.Add(new DataMappingImportField("lineNumber", lineNumber));
                                    dataMappingImportFieldsDelivery.Add(new DataMappingImportField("lineIndex", i));

                                    addDataRecordFieldToImportFieldList("keySalesOrderID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsDelivery, orderSaleImportProductDelivery, lineProductDeliveryToken, iDelivery);
                                    addDataRecordFieldToImportFieldList("keySalesOrderLineID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsDelivery, orderSaleImportProductDelivery, lineProductDeliveryToken, iDelivery);

                                    addDataRecordFieldToImportFieldList("quantity", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFieldsDelivery, orderSaleImportProductDelivery, lineProductDeliveryToken, iDelivery);
                                    addDataRecordFieldToImportFieldList("deliveryDate", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsDelivery, orderSaleImportProductDelivery, lineProductDeliveryToken, iDelivery);

                                    addDataRecordFieldToImportFieldList("invoiceCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsDelivery, orderSaleImportProductDelivery, lineProductDeliveryToken, iDelivery);
                                    addDataRecordFieldToImportFieldList("invoiceLineCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsDelivery, orderSaleImportProductDelivery, lineProductDeliveryToken, iDelivery);

                                    addDataRecordFieldToImportFieldList("deliveryCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsDelivery, orderSaleImportProductDelivery, lineProductDeliveryToken, iDelivery);
                                    addDataRecordFieldToImportFieldList("deliveryLineCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsDelivery, orderSaleImportProductDelivery, lineProductDeliveryToken, iDelivery);

                                    addDataRecordFieldToImportFieldList("internalID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsDelivery, orderSaleImportProductDelivery, lineProductDeliveryToken, iDelivery);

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
                            // Attribute profiles are rendered per line. Each profile first renders
                            // its values, then the profiles are joined to fill the line's
                            // {attributes} placeholder.
                            if (orderSaleImportLineAttributeProfile != null && orderSaleImportLineAttributeProfile.adaptorDataSource != null && orderSaleImportLineAttributeProfile.adaptorDataSource.dataSourceTypeID == 5 && orderSaleImportLineAttributeProfile.adaptorDataSource.adaptorDataSourceID == activeDataSource)
                            {
                                int attributeProfileLineNumber = 0;
                                int iAttributeProfile = -1;
                                IEnumerable<JToken> lineAttributeProfileTokens = lineToken.SelectTokens("attributes[*]");
                                foreach (JToken lineAttributeProfileToken in lineAttributeProfileTokens)
                                {
                                    attributeProfileLineNumber = attributeProfileLineNumber + 1;
                                    iAttributeProfile = iAttributeProfile + 1;

                                    String jsonLineAttributeValues = "";
                                    // When the value mapping is inactive, each profile is still
                                    // rendered, with an empty value list.
                                    if (orderSaleImportLineAttribute != null && orderSaleImportLineAttribute.adaptorDataSource != null && orderSaleImportLineAttribute.adaptorDataSource.dataSourceTypeID == 5 && orderSaleImportLineAttribute.adaptorDataSource.adaptorDataSourceID == activeDataSource)
                                    {
                                        int lineAttributeNumber = 0;
                                        int iAttribute = -1;
                                        IEnumerable<JToken> lineAttributeTokens = lineAttributeProfileToken.SelectTokens("values[*]");
                                        foreach (JToken lineAttributeToken in lineAttributeTokens)
                                        {
                                            lineAttributeNumber = lineAttributeNumber + 1;
                                            iAttribute = iAttribute + 1;

                                            // Each value carries its own position plus the
                                            // positions of its profile and line. For example, the
                                            // second value of the first profile on the third line
                                            // has attributeLineNumber 2,
                                            // attributeProfileLineNumber 1 and lineNumber 3, and
                                            // the indexes are each one lower.
                                            dataMappingImportFieldsLineAttribute.Add(new DataMappingImportField("attributeProfileLineNumber", attributeProfileLineNumber));
                                            dataMappingImportFieldsLineAttribute.Add(new DataMappingImportField("attributeProfileLineIndex", iAttributeProfile));
                                            dataMappingImportFieldsLineAttribute.Add(new DataMappingImportField("attributeLineNumber", lineAttributeNumber));
                                            dataMappingImportFieldsLineAttribute.Add(new DataMappingImportField("attributeLineIndex", iAttribute));
                                            dataMappingImportFieldsLineAttribute.Add(new DataMappingImportField("lineNumber", lineNumber));
                                            dataMappingImportFieldsLineAttribute.Add(new DataMappingImportField("lineIndex", i));

                                            addDataRecordFieldToImportFieldList("keySalesOrderID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsLineAttribute, orderSaleImportLineAttribute, lineAttributeToken, iAttribute);
                                            addDataRecordFieldToImportFieldList("keySalesOrderLineID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsLineAttribute, orderSaleImportLineAttribute, lineAttributeToken, iAttribute);

                                            addDataRecordFieldToImportFieldList("keyAttributeProfileID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsLineAttribute, orderSaleImportLineAttribute, lineAttributeToken, iAttribute);
                                            addDataRecordFieldToImportFieldList("keySalesOrderLineAttributeProfileID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsLineAttribute, orderSaleImportLineAttribute, lineAttributeToken, iAttribute);
                                            addDataRecordFieldToImportFieldList("keyAttributeID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsLineAttribute, orderSaleImportLineAttribute, lineAttributeToken, iAttribute);

                                            addDataRecordFieldToImportFieldList("attributeCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsLineAttribute, orderSaleImportLineAttribute, lineAttributeToken, iAttribute);
                                            addDataRecordFieldToImportFieldList("attributeName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsLineAttribute, orderSaleImportLineAttribute, lineAttributeToken, iAttribute);
                                            addDataRecordFieldToImportFieldList("attributeValue", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsLineAttribute, orderSaleImportLineAttribute, lineAttributeToken, iAttribute);

                                            addDataRecordFieldToImportFieldList("internalID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsLineAttribute, orderSaleImportLineAttribute, lineAttributeToken, iAttribute);
                                            // The profile code and name are read from the profile
                                            // token with the profile mapping and profile index,
                                            // not from the value token. This lets a value template
                                            // show which profile the value belongs to.
                                            addDataRecordFieldToImportFieldList("profileCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsLineAttribute, orderSaleImportLineAttributeProfile, lineAttributeProfileToken, iAttributeProfile);
                                            addDataRecordFieldToImportFieldList("profileName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsLineAttribute, orderSaleImportLineAttributeProfile, lineAttributeProfileToken, iAttributeProfile);

                                            String lineAttribute = orderSaleImportLineAttribute.sourceContent;
                                            foreach (DataMappingImportField dataMappingImportField in dataMappingImportFieldsLineAttribute)
                                            {
                                                lineAttribute = lineAttribute.Replace("{" + dataMappingImportField.sourceFieldName + "}", dataMappingImportField.destinationFieldValue.ToString());
                                            }
                                            jsonLineAttributeValues = jsonLineAttributeValues + (iAttribute > 0 ? jsonSeparator : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(lineAttribute.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), jTokenRequestParams, iAttribute, 0, 1);

                                            //clear out old values
                                            dataMappingImportFieldsLineAttribute.Clear();
                                        }
                                    }

                                    dataMappingImportFieldsLineAttributeProfile.Add(new DataMappingImportField("attributeProfileLineNumber", attributeProfileLineNumber));
                                    dataMappingImportFieldsLineAttributeProfile.Add(new DataMappingImportField("attributeProfileLineIndex", iAttributeProfile));
                                    dataMappingImportFieldsLineAttributeProfile.Add(new DataMappingImportField("lineNumber", lineNumber));
                                    dataMappingImportFieldsLineAttributeProfile.Add(new DataMappingImportField("lineIndex", i));

                                    addDataRecordFieldToImportFieldList("keySalesOrderID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsLineAttributeProfile, orderSaleImportLineAttributeProfile, lineAttributeProfileToken, iAttributeProfile);
                                    addDataRecordFieldToImportFieldList("keySalesOrderLineID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsLineAttributeProfile, orderSaleImportLineAttributeProfile, lineAttributeProfileToken, iAttributeProfile);

                                    addDataRecordFieldToImportFieldList("keyAttributeProfileID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsLineAttributeProfile, orderSaleImportLineAttributeProfile, lineAttributeProfileToken, iAttributeProfile);

                                    addDataRecordFieldToImportFieldList("profileCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsLineAttributeProfile, orderSaleImportLineAttributeProfile, lineAttributeProfileToken, iAttributeProfile);
                                    addDataRecordFieldToImportFieldList("profileName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsLineAttributeProfile, orderSaleImportLineAttributeProfile, lineAttributeProfileToken, iAttributeProfile);

                                    addDataRecordFieldToImportFieldList("internalID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsLineAttributeProfile, orderSaleImportLineAttributeProfile, lineAttributeProfileToken, iAttributeProfile);

                                    String lineAttributeProfile = orderSaleImportLineAttributeProfile.sourceContent;
                                    foreach (DataMappingImportField dataMappingImportField in dataMappingImportFieldsLineAttributeProfile)
                                    {
                                        lineAttributeProfile = lineAttributeProfile.Replace("{" + dataMappingImportField.sourceFieldName + "}", dataMappingImportField.destinationFieldValue.ToString());
                                    }
                                    // Rendered attribute values go into the profile's {values}
                                    // placeholder after the profile's fields are substituted. When
                                    // the value mapping is inactive or a profile has no values,
                                    // {values} becomes empty.
                                    lineAttributeProfile = lineAttributeProfile.Replace("{values}", jsonLineAttributeValues);
                                    jsonLineAttributeProfileValues = jsonLineAttributeProfileValues + (iAttributeProfile > 0 ? jsonSeparator : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(lineAttributeProfile.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), jTokenRequestParams, iAttributeProfile, 0, 1);

                                    //clear out old values
                                    dataMappingImportFieldsLineAttributeProfile.Clear();
                                }
                            }

                            // The line's own entries are added only after its child blocks are
                            // finished, because the line list is not used while those blocks are
                            // built.
                            dataMappingImportFields.Add(new DataMappingImportField("lineNumber", lineNumber));
                            dataMappingImportFields.Add(new DataMappingImportField("lineIndex", i));

                            addDataRecordFieldToImportFieldList("keySalesOrderID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList("lineType", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList("purchaseOrderLineCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("purchaseOrderLineNumber", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("purchaseOrderUnitName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("purchaseOrderKeyPurchaseUnitID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList("purchaseOrderPriceExTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("purchaseOrderPriceIncTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("purchaseOrderPriceTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("purchaseOrderPriceTotalExTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("purchaseOrderPriceTotalIncTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("purchaseOrderPriceTotalTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList("locationCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("locationName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("keyLocationID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList("UNSPSC", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("language", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("quantity", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList("priceExTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("priceIncTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("priceTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList("priceUndiscountedExTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("priceUndiscountedIncTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("priceUndiscountedTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList("priceTotalExTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("priceTotalIncTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("priceTotalTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList("priceTotalUndiscountedExTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("priceTotalUndiscountedIncTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("priceTotalUndiscountedTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList("isPriceFree", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("entitySetPrice", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("keySellUnitID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("sellUnitBaseQuantity", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("unitName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("priceReferenceCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("priceReferenceType", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList("isKitted", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("kittedProductSetPrice", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("isReserved", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList("keyProductID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("productCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("productName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("productDescription", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("purchaseOrderProductCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList("width", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("height", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("depth", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("volume", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("weight", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList("widthUnitMeasureCode", DATA_FIELD_TYPE_DECIMAL, "0", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("heightUnitMeasureCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("depthUnitMeasureCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("volumeUnitMeasureCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("weightUnitMeasureCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList("keyDownloadID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("downloadCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("downloadName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("downloadDescription", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("purchaseOrderDownloadCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList("keyLabourID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("labourCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("labourName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("labourDescription", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("purchaseOrderLabourCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            addDataRecordFieldToImportFieldList("supplierItemCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);
                            addDataRecordFieldToImportFieldList("internalID", DATA_FIELD_TYPE_INT, "0", ref dataMappingImportFields, orderSaleImportLine, lineToken, i);

                            String line = orderSaleImportLine.sourceContent;
                            foreach (DataMappingImportField dataMappingImportField in dataMappingImportFields)
                            {
                                line = line.Replace("{" + dataMappingImportField.sourceFieldName + "}", dataMappingImportField.destinationFieldValue.ToString());
                            }
                            // The child blocks are inserted after the line's own fields are
                            // substituted, so line fields are not substituted into the
                            // already-rendered tax, delivery or attribute text. That text does go
                            // through evaluateJSONExpression a second time, as part of the line,
                            // with the line's index.
                            line = line.Replace("{taxes}", jsonImportedLineTaxValues);
                            line = line.Replace("{productDeliveries}", jsonImportedProductDelivery);
                            line = line.Replace("{attributes}", jsonLineAttributeProfileValues);

                            // The separator depends on the line's position in the order (i), not
                            // on how many lines have been rendered so far.
                            lineOut = lineOut + (i > 0 ? jsonSeparator : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(line.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), jTokenRequestParams, i, 0, 1);

                            //clear out old values
                            dataMappingImportFields.Clear();
                        }

                        // Text lines get no taxes, deliveries or attributes and add
                        // textDescription. A text line is left out of lineOut when the text-line
                        // mapping is missing or inactive, but it still advances the line number
                        // and index.
                        if (esRecordSalesOrder.lines[i].lineType.ToUpper() == "TEXT" && orderSaleImportLineText != null && orderSaleImportLineText.adaptorDataSource != null && orderSaleImportLineText.adaptorDataSource.dataSourceTypeID == 5 && orderSaleImportLineText.adaptorDataSource.adaptorDataSourceID == activeDataSource)
                        {
                            dataMappingImportFields.Add(new DataMappingImportField("lineNumber", lineNumber));
                            dataMappingImportFields.Add(new DataMappingImportField("lineIndex", i));

                            addDataRecordFieldToImportFieldList("keySalesOrderID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList("lineType", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList("purchaseOrderLineCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("purchaseOrderLineNumber", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("purchaseOrderUnitName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("purchaseOrderKeyPurchaseUnitID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList("purchaseOrderPriceExTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("purchaseOrderPriceIncTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("purchaseOrderPriceTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("purchaseOrderPriceTotalExTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("purchaseOrderPriceTotalIncTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("purchaseOrderPriceTotalTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList("locationCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("locationName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("keyLocationID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList("UNSPSC", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("language", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("quantity", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList("priceExTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("priceIncTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("priceTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList("priceUndiscountedExTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("priceUndiscountedIncTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("priceUndiscountedTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList("priceTotalExTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("priceTotalIncTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("priceTotalTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList("priceTotalUndiscountedExTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("priceTotalUndiscountedIncTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("priceTotalUndiscountedTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList("isPriceFree", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("entitySetPrice", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("keySellUnitID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("sellUnitBaseQuantity", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("unitName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("priceReferenceCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("priceReferenceType", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList("isKitted", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("kittedProductSetPrice", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("isReserved", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList("keyProductID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("productCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("productName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("productDescription", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("purchaseOrderProductCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList("width", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("height", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("depth", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("volume", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("weight", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList("widthUnitMeasureCode", DATA_FIELD_TYPE_DECIMAL, "0", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("heightUnitMeasureCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("depthUnitMeasureCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("volumeUnitMeasureCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("weightUnitMeasureCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList("keyDownloadID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("downloadCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("downloadName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("downloadDescription", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("purchaseOrderDownloadCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList("keyLabourID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("labourCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("labourName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("labourDescription", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("purchaseOrderLabourCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            addDataRecordFieldToImportFieldList("textDescription", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("supplierItemCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);
                            addDataRecordFieldToImportFieldList("internalID", DATA_FIELD_TYPE_INT, "0", ref dataMappingImportFields, orderSaleImportLineText, lineToken, i);

                            String line = orderSaleImportLineText.sourceContent;
                            foreach (DataMappingImportField dataMappingImportField in dataMappingImportFields)
                            {
                                line = line.Replace("{" + dataMappingImportField.sourceFieldName + "}", dataMappingImportField.destinationFieldValue.ToString());
                            }

                            lineOut = lineOut + (i > 0 ? jsonSeparator : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(line.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), jTokenRequestParams, i, 0, 1);

                            //clear out old values
                            dataMappingImportFields.Clear();
                        }
                    }
                }

                //import surcharge data
                if (orderSaleImportSurcharge != null && orderSaleImportSurcharge.adaptorDataSource != null && orderSaleImportSurcharge.adaptorDataSource.dataSourceTypeID == 5 && orderSaleImportSurcharge.adaptorDataSource.adaptorDataSourceID == activeDataSource)
                {
                    Adaptor.setDataImportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Order Sale",
                        ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT,
                        "Generating JSON data for sale order surcharges.",
                        DATA_SOURCE_INTERNAL_NAME
                        );
                    // The surcharge counters are local to this section, so surcharge numbering
                    // starts at 1 whatever happened in the line loop.
                    int surchargeLineNumber = 0;
                    int i = -1;
                    IEnumerable<JToken> surchargeTokens = jTokenSalesOrder.SelectTokens("surcharges[*]");
                    foreach (JToken surchargeToken in surchargeTokens)
                    {
                        surchargeLineNumber = surchargeLineNumber + 1;
                        i = i + 1;

                        //generate tax data
                        String jsonImportedSurchargeTaxValues = "";
                        // Surcharge taxes are rendered before the surcharge so they can fill its
                        // {taxes} placeholder.
                        if (orderSaleImportSurchargeTax != null && orderSaleImportSurchargeTax.adaptorDataSource != null && orderSaleImportSurchargeTax.adaptorDataSource.dataSourceTypeID == 5 && orderSaleImportSurchargeTax.adaptorDataSource.adaptorDataSourceID == activeDataSource)
                        {
                            int taxSurchargeLineNumber = 0;
                            int iTax = -1;
                            IEnumerable<JToken> lineTaxTokens = surchargeToken.SelectTokens("taxes[*]");
                            foreach (JToken lineTaxToken in lineTaxTokens)
                            {
                                taxSurchargeLineNumber = taxSurchargeLineNumber + 1;
                                iTax = iTax + 1;

                                dataMappingImportFieldsSurchargeTax.Add(new DataMappingImportField("taxSurchargeLineNumber", taxSurchargeLineNumber));
                                dataMappingImportFieldsSurchargeTax.Add(new DataMappingImportField("taxSurchargeLineIndex", iTax));
                                // The tax entries take the surcharge's position from the loop
                                // counter under the name surchargeLineNumber. The surcharge itself
                                // exposes that counter as lineNumber and lineIndex, and reads a
                                // separate surchargeLineNumber field from the record.
                                dataMappingImportFieldsSurchargeTax.Add(new DataMappingImportField("surchargeLineNumber", surchargeLineNumber));
                                dataMappingImportFieldsSurchargeTax.Add(new DataMappingImportField("surchargeLineIndex", i));

                                addDataRecordFieldToImportFieldList("keySalesOrderID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsSurchargeTax, orderSaleImportSurchargeTax, lineTaxToken, iTax);
                                addDataRecordFieldToImportFieldList("keySalesOrderSurchargeID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsSurchargeTax, orderSaleImportSurchargeTax, lineTaxToken, iTax);
                                addDataRecordFieldToImportFieldList("keyTaxcodeID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsSurchargeTax, orderSaleImportSurchargeTax, lineTaxToken, iTax);

                                addDataRecordFieldToImportFieldList("taxcode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsSurchargeTax, orderSaleImportSurchargeTax, lineTaxToken, iTax);
                                addDataRecordFieldToImportFieldList("taxcodeLabel", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsSurchargeTax, orderSaleImportSurchargeTax, lineTaxToken, iTax);
                                addDataRecordFieldToImportFieldList("taxRate", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFieldsSurchargeTax, orderSaleImportSurchargeTax, lineTaxToken, iTax);
                                addDataRecordFieldToImportFieldList("language", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsSurchargeTax, orderSaleImportSurchargeTax, lineTaxToken, iTax);

                                addDataRecordFieldToImportFieldList("quantity", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFieldsSurchargeTax, orderSaleImportSurchargeTax, lineTaxToken, iTax);

                                addDataRecordFieldToImportFieldList("priceTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFieldsSurchargeTax, orderSaleImportSurchargeTax, lineTaxToken, iTax);
                                addDataRecordFieldToImportFieldList("priceTotalTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFieldsSurchargeTax, orderSaleImportSurchargeTax, lineTaxToken, iTax);

                                addDataRecordFieldToImportFieldList("internalID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFieldsSurchargeTax, orderSaleImportSurchargeTax, lineTaxToken, iTax);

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

                        // A surcharge's own position goes in under the generic names lineNumber
                        // and lineIndex, so surcharge templates use the same placeholders as line
                        // templates.
                        dataMappingImportFields.Add(new DataMappingImportField("lineNumber", surchargeLineNumber));
                        dataMappingImportFields.Add(new DataMappingImportField("lineIndex", i));

                        addDataRecordFieldToImportFieldList("keySalesOrderID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);

                        addDataRecordFieldToImportFieldList("keySurchargeID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);

                        addDataRecordFieldToImportFieldList("surchargeCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);
                        addDataRecordFieldToImportFieldList("surchargeLabel", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);
                        addDataRecordFieldToImportFieldList("surchargeDescription", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);

                        addDataRecordFieldToImportFieldList("language", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);

                        addDataRecordFieldToImportFieldList("priceExTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);
                        addDataRecordFieldToImportFieldList("priceIncTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);
                        addDataRecordFieldToImportFieldList("priceTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);

                        addDataRecordFieldToImportFieldList("priceUndiscountedExTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);
                        addDataRecordFieldToImportFieldList("priceUndiscountedIncTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);
                        addDataRecordFieldToImportFieldList("priceUndiscountedTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);

                        addDataRecordFieldToImportFieldList("surchargeLineNumber", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);
                        addDataRecordFieldToImportFieldList("internalID", DATA_FIELD_TYPE_INT, "0", ref dataMappingImportFields, orderSaleImportSurcharge, surchargeToken, i);

                        String surcharge = orderSaleImportSurcharge.sourceContent;
                        foreach (DataMappingImportField dataMappingImportField in dataMappingImportFields)
                        {
                            surcharge = surcharge.Replace("{" + dataMappingImportField.sourceFieldName + "}", dataMappingImportField.destinationFieldValue.ToString());
                        }
                        // The tax text is inserted after the surcharge's fields are substituted,
                        // then evaluated again as part of the surcharge.
                        surcharge = surcharge.Replace("{taxes}", jsonImportedSurchargeTaxValues);

                        surchargeOut = surchargeOut + (i > 0 ? jsonSeparator : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(surcharge.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), jTokenRequestParams, i, 0, 1);

                        //clear out old values
                        dataMappingImportFields.Clear();
                    }
                }

                //import payment data
                if (orderSaleImportPayment != null && orderSaleImportPayment.adaptorDataSource != null && orderSaleImportPayment.adaptorDataSource.dataSourceTypeID == 5 && orderSaleImportPayment.adaptorDataSource.adaptorDataSourceID == activeDataSource)
                {
                    Adaptor.setDataImportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Order Sale",
                        ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT,
                        "Generating JSON data for sale order payments.",
                        DATA_SOURCE_INTERNAL_NAME
                        );
                    // Payment numbering restarts at 1 and uses the same lineNumber and lineIndex
                    // names as lines and surcharges.
                    int lineNumber = 0;
                    int i = -1;
                    IEnumerable<JToken> paymentTokens = jTokenSalesOrder.SelectTokens("payments[*]");
                    foreach (JToken paymentToken in paymentTokens)
                    {
                        lineNumber = lineNumber + 1;
                        i = i + 1;

                        dataMappingImportFields.Add(new DataMappingImportField("lineNumber", lineNumber));
                        dataMappingImportFields.Add(new DataMappingImportField("lineIndex", i));

                        addDataRecordFieldToImportFieldList("keySalesOrderID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportPayment, paymentToken, i);

                        addDataRecordFieldToImportFieldList("paymentMethod", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportPayment, paymentToken, i);
                        addDataRecordFieldToImportFieldList("paymentAmount", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImportPayment, paymentToken, i);

                        addDataRecordFieldToImportFieldList("paymentReceipt", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportPayment, paymentToken, i);
                        addDataRecordFieldToImportFieldList("paymentProprietaryCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportPayment, paymentToken, i);

                        addDataRecordFieldToImportFieldList("keyPaymentTypeID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImportPayment, paymentToken, i);

                        addDataRecordFieldToImportFieldList("internalID", DATA_FIELD_TYPE_INT, "0", ref dataMappingImportFields, orderSaleImportPayment, paymentToken, i);

                        String payment = orderSaleImportPayment.sourceContent;
                        foreach (DataMappingImportField dataMappingImportField in dataMappingImportFields)
                        {
                            payment = payment.Replace("{" + dataMappingImportField.sourceFieldName + "}", dataMappingImportField.destinationFieldValue.ToString());
                        }

                        paymentOut = paymentOut + (i > 0 ? jsonSeparator : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(payment.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), jTokenRequestParams, i, 0, 1);

                        //clear out old values
                        dataMappingImportFields.Clear();
                    }
                }

                Adaptor.setDataImportMessage(
                    adaptor.CONNECTOR_INTERNAL_NAME,
                    adaptor.CONNECTOR_EXTERNAL_NAME,
                    "Order Sale",
                    WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT,
                    "Generating JSON data for the sale order.",
                    DATA_SOURCE_INTERNAL_NAME);

                // Header fields come from the whole order token with index 0. The shared list is
                // empty here because every earlier loop cleared it at the end of each iteration.
                addDataRecordFieldToImportFieldList("internalID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("keySalesOrderID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("salesOrderNumber", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("salesOrderCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("keyCustomerAccountID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("customerAccountCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("customerAccountName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("sentDate", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("processedDate", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("dispatchedDate", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("receivedDate", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("modifiedDate", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("createdDate", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("eCommerceUserID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("eCommerceSystemID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("eCommerceUserName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("keySalesRepID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("salesRepCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("salesRepName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("salesRepIndividual", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("customerEntity", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("customerPersonName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("customerOrgName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("customerAuthorityNumbers", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("customerAuthorityNumberLabels", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("customerAuthorityNumberTypes", DATA_FIELD_TYPE_INT, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("currencyISOCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("keyPaymentTypeID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("paymentStatus", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("paymentMethod", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("paymentProprietaryCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("paymentReceipt", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("paymentAmount", DATA_FIELD_TYPE_DECIMAL, "0", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("purchaseOrderNumber", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("purchaserSystemCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("purchaserSystemID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("purchaserSystemName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("sellerSystemID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("sellerSystemName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("sellerSystemCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("invoiceNumbers", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("deliveryDescription", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("deliveryContact", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("deliveryOrgName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("deliveryEmail", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("deliveryPhone", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("deliveryFax", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("deliveryAddress1", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("deliveryAddress2", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("deliveryAddress3", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("deliveryPostcode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("deliveryRegionName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("deliveryCountryName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("deliveryCountryCodeISO2", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("deliveryCountryCodeISO3", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("deliveryPurchaseOrderCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("billingDescription", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("billingContact", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("billingOrgName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("billingEmail", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("billingPhone", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("billingFax", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("billingAddress1", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("billingAddress2", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("billingAddress3", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("billingPostcode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("billingRegionName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("billingCountryName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("billingCountryCodeISO2", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("billingCountryCodeISO3", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("email", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("totalLines", DATA_FIELD_TYPE_INT, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("totalProducts", DATA_FIELD_TYPE_INT, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("totalLabour", DATA_FIELD_TYPE_INT, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("totalDownloads", DATA_FIELD_TYPE_INT, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("totalPriceExTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("totalPriceIncTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("totalTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("totalWeight", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("totalVolume", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("totalSurchargeItems", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("totalSurchargeExTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("totalSurchargeIncTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("totalSurchargeTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("totalPriceUndiscountedExTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("totalPriceUndiscountedIncTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("totalPriceUndiscountedTax", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("instructions", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("freightCarrierCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("freightCarrierName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("freightSystemRefCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("freightCarrierConsignCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("freightCarrierTrackingCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("freightCarrierServiceCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("freightCarrierAccountCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("isDropship", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("keyLocationID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("locationCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("locationName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("isMultiLocation", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("externalKeyLocationID", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("externalLocationCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("externalLocationName", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("shippingMethod", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("accountDiscountRate", DATA_FIELD_TYPE_DECIMAL, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("accountTerritory", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("isProductsDelivered", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                addDataRecordFieldToImportFieldList("totalVolumeMeasureCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);
                addDataRecordFieldToImportFieldList("totalWeightMeasureCode", DATA_FIELD_TYPE_STRING, "", ref dataMappingImportFields, orderSaleImport, jTokenSalesOrder, 0);

                // Header fields are substituted before the section outputs are inserted, so header
                // values do not touch the rendered lines, surcharges or payments.
                String data = orderSaleImport.sourceContent;
                foreach (DataMappingImportField dataMappingImportField in dataMappingImportFields)
                {
                    data = data.Replace("{" + dataMappingImportField.sourceFieldName + "}", dataMappingImportField.destinationFieldValue.ToString());
                }
                data = data.Replace("{lines}", lineOut);
                data = data.Replace("{surcharges}", surchargeOut);
                data = data.Replace("{payments}", paymentOut);

                // The body, headers, URL locations, result paths and intervals are each turned
                // into a list of per-request entries, and the lists may differ in length.
                string[] requests = getDataImportRequests(data);
                string[] headers = getDataImportRequests(orderSaleImport.sourceHeaders);
                string[] locations = getDataImportRequests(orderSaleImport.sourceURILocation);
                string[] results = getDataImportRequests(orderSaleImport.sourceResult);
                string[] intervals = getDataImportRequests(orderSaleImport.intervalField);

                // The number of requests is the longest of the five lists, not the number of
                // bodies. For example, 3 bodies, 1 header set, 1 URL, 1 result path and 2
                // intervals give 3 requests. All three share the header, URL and result path, and
                // requests 2 and 3 both use the second interval.
                List<int> allLengths = new List<int>() { requests.Length, headers.Length, locations.Length, results.Length, intervals.Length };
                int maxRequests = allLengths.Max();

                // The page parameters are reset before the first request, so page 1 always sees an
                // empty identifier, pageNumber 1 and pageIndex 0.
                jTokenRequestParams["pageIdentifier"] = "";
                jTokenRequestParams["pageIdentifierPage1"] = "";
                jTokenRequestParams["pageNumber"] = 1;
                jTokenRequestParams["pageIndex"] = 0;

                // The request count and the full generated body are logged before anything is
                // sent.
                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Total Data Imports To Be Made: " + maxRequests + "\n\nGenerated Raw JSON Data:\n\n" + data, DATA_SOURCE_INTERNAL_NAME);

                // i is the 1-based page number, and it is passed as the last argument to every
                // evaluation in the loop.
                for (int i = 1; i <= maxRequests; i++)
                {
                    // A list shorter than the request count keeps repeating its last entry. With 2
                    // bodies and 4 requests, i = 1, 2, 3, 4 picks body index 0, 1, 1, 1. A list
                    // with no entries would give index -1 and throw, which the outer catch reports
                    // as a configuration error.
                    String request = requests[i <= requests.Length ? (i - 1) : (requests.Length - 1)].Trim();
                    String header = headers[i <= headers.Length ? (i - 1) : (headers.Length - 1)].Trim();
                    String url = locations[i <= locations.Length ? (i - 1) : (locations.Length - 1)].Trim();
                    String result = results[i <= results.Length ? (i - 1) : (results.Length - 1)].Trim();
                    String interval = intervals[i <= intervals.Length ? (i - 1) : (intervals.Length - 1)].Trim();

                    //parse data request
                    String jsonOut = UtilsDataParserWebServiceJSON.evaluateJSONExpression(request.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), jTokenRequestParams, 0, 0, i);
                    // The parameters are logged as they stand for this page, including any
                    // identifier stored by the previous page.
                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "JSON Request Parameters:\n\n" + jTokenRequestParams.ToString(), DATA_SOURCE_INTERNAL_NAME);

                    // The body counts as skipped only when the whole trimmed body is exactly the
                    // skip marker. The URL check further down matches the marker anywhere in the
                    // URL, so the two checks are not interchangeable.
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

                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Generated JSON Data:\n\n" + jsonOut, DATA_SOURCE_INTERNAL_NAME);

                    // The XML conversion runs after the skip check and before the URL is built, so
                    // a skipped page is never converted. XmlNodeConverter needs the JSON to have a
                    // single root property to form a document. If the body has several top-level
                    // properties or is a bare array, deserialization throws, and the outer catch
                    // reports the whole import as a configuration error. DateParseHandling.None
                    // keeps date-like strings exactly as the template wrote them instead of
                    // re-formatting them.
                    if (adaptorDataSourceWSJSON.dataSourceDataType == "XML")
                    {
                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Attempting to covert JSON data to XML", DATA_SOURCE_INTERNAL_NAME);

                        // write jsonOut to XML
                        var settings = new JsonSerializerSettings { Converters = { new XmlNodeConverter() }, DateParseHandling = DateParseHandling.None };
                        var doc1 = JsonConvert.DeserializeObject<XmlDocument>(jsonOut, settings);
                        jsonOut = doc1.OuterXml;

                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Generated XML Data: \n\n" + jsonOut, DATA_SOURCE_INTERNAL_NAME);
                    }

                    //import data according to the source type
                    String urlFormatted = UtilsDataParserWebServiceJSON.evaluateJSONExpression(adaptorDataSourceWSJSON.dataSourceHTTPProtocol + adaptorDataSourceWSJSON.dataSourceAddress + url.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), jTokenRequestParams, 0, 0, i);

                    // A skipped URL follows the same rule as a skipped body: it raises the flag
                    // only on the last page of several.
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
                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Attempting to write data to a file: " + urlFormatted, DATA_SOURCE_INTERNAL_NAME);

                        try
                        {
                            System.IO.File.WriteAllText(urlFormatted, jsonOut);
                            // A successful write raises the success flag straight away. The file
                            // branch does not use the page-identifier bookkeeping that the
                            // web-service branch uses.
                            dataImportSkipped = true;
                        }
                        catch (Exception e)
                        {
                            // A failed file write stops the remaining pages and leaves the file
                            // error as the document's result.
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                            esDocument.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_REQUEST_FAIL, "An error occurred while trying to write data to file. Error: " + e.Message + " File Path: " + urlFormatted, DATA_SOURCE_INTERNAL_NAME);
                            break;
                        }
                    }
                    else
                    {
                        // The interval is evaluated only for web-service requests; file output
                        // ignores it.
                        String intervalFormatted = UtilsDataParserWebServiceJSON.evaluateJSONExpression(interval.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), jTokenRequestParams, 0, 0, i);
                        String newPageIdentifier;
                        webResultHTTPResponse = importDataIntoWebService(adaptor, adaptorDataSourceWSJSON, adaptorDataSourceWSJSON.dataSourceDataType, urlFormatted, dataSourceSessionID,
                            "Order Sale", jsonOut, header, result,
                            orderSaleImport.sourceMethod, intervalFormatted, i, out newPageIdentifier);
                        if (webResultHTTPResponse.resultStatus == WebResultConstants.RESULT_SUCCESS)
                        {
                            // On any page but the last, the identifier returned by this page is
                            // stored for the next page's templates. The counters then follow the
                            // page just completed: before page 2 is evaluated, pageNumber is 1,
                            // pageIndex is 0 and pageIdentifierPage1 holds page 1's identifier.
                            // The page being built is still passed to evaluation as the last
                            // argument.
                            if (i >= maxRequests) //only for pagination flag this as done
                            {
                                dataImportSkipped = true;
                            }
                            else
                            {
                                //calculate interval values
                                jTokenRequestParams["pageIdentifier"] = newPageIdentifier;
                                // This adds one key per completed page. After three pages, the
                                // parameters hold pageIdentifierPage1, pageIdentifierPage2 and
                                // pageIdentifierPage3, so a later page can refer back to any
                                // earlier identifier.
                                jTokenRequestParams["pageIdentifierPage" + i] = newPageIdentifier;
                                jTokenRequestParams["pageNumber"] = i;
                                jTokenRequestParams["pageIndex"] = i - 1;
                            }

                            // Each successful page overwrites the document with the latest
                            // response, so the last page sent decides the message.
                            esDocument.resultStatus = webResultHTTPResponse.resultStatus;
                            esDocument.message = webResultHTTPResponse.message;
                        }
                        else
                        {
                            // The first failed page stops the loop, and its response becomes the
                            // document's result.
                            esDocument.resultStatus = webResultHTTPResponse.resultStatus;
                            esDocument.message = webResultHTTPResponse.message;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception while building or sending stops the remaining pages and is
                // reported as a configuration error.
                esDocument.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", ConnectorLibrary.WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_REQUEST_FAIL, "Unable to complete processing sale order data. Error: " + e.Message, DATA_SOURCE_INTERNAL_NAME);
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // This runs after the try/catch and replaces whatever status and message the loop or
            // the catch left.
            if (dataImportSkipped)
            {
                esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esDocument.message = "Data Successfully Imported into the adaptor's configured data source";
            }

            return esDocument;
        }
    }
}
