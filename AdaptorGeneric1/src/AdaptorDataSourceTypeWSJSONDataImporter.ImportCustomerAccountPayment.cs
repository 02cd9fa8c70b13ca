/*
 * Exports one customer account payment record to a web service data source, or to a local file, by
 * filling configured text templates with values from the record and sending the result. The record
 * is serialized to a JToken that feeds both placeholder substitution and the JSON expressions
 * evaluated by UtilsDataParserWebServiceJSON. The shared requestParams object carries the record,
 * and later the paging values, into every evaluation. Child sections are built first (taxes inside
 * each surcharge, then payment records and surcharges), and their joined text is spliced into the
 * payment template before it is split into one or more requests. Requests are sent in order, page
 * identifiers from earlier responses are kept for later pages, and the first failure stops the
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
  public partial class AdaptorDataSourceTypeWSJSONDataImporter
  {
    /// <summary>
    /// Builds and sends the payment from four mappings. customerAccountPaymentImport supplies the
    /// data source, template, headers, URI locations, result paths, method and intervals. The
    /// record, surcharge and surcharge tax mappings only supply templates, and take part only when
    /// they point at the same web service JSON data source. Returns an ESDocument whose status is
    /// RESULT_SUCCESS only when isSuccess ends true; otherwise it carries the last status and
    /// message set along the way.
    /// </summary>
    public static ESDocument importCustomerAccountPayment(AdaptorGeneric1 adaptor, ESDRecordCustomerAccountPayment esRecordCustomerAccountPayment, AdaptorDataMapping customerAccountPaymentImport, AdaptorDataMapping customerAccountPaymentRecordImport, AdaptorDataMapping customerAccountPaymentSurchargeImport, AdaptorDataMapping customerAccountPaymentSurchargeTaxImport, string dataSourceSessionID)
    {
      //Initialize return response
      ESDocument result = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 105, "", DATA_SOURCE_INTERNAL_NAME));

      //Local variables
      bool isSuccess = false;
      // Shared by the record, surcharge and payment sections; each loop clears it after every
      // line, so the payment section starts with an empty list.
      List<DataMappingImportField> importFields = new List<DataMappingImportField>();
      // Kept apart from importFields because tax lines are built while a surcharge line is in
      // progress, before that surcharge's own fields are added.
      List<DataMappingImportField> taxFields = new List<DataMappingImportField>();
      // These two collect the joined output of the record and surcharge templates. They stay empty
      // when their mapping is absent or uses another data source, so {paymentRecords} and
      // {surcharges} are then replaced with nothing.
      string customerAccountPaymentPaymentRecords = "";
      string customerAccountPaymentSurcharges = "";
      // Placeholder result that each web service call overwrites.
      WebResultHTTPResponse importResult = new WebResultHTTPResponse(10, "Unable to upload the ESD data to the data source.");

      // requestParams is passed to every evaluateJSONExpression call below, so values stored in it
      // (the record, then paging values) are visible to all templates.
      JToken requestParams = UtilsDataParserWebServiceJSON.getRequestParams();

      // Separates the evaluated lines of each array; a CSV data source joins lines with no
      // separator at all.
      string csvArrayDelimiter = ",";

      try
      {
        // The cast expects the payment mapping's data source to be a web service JSON source; if
        // it is not, the exception reaches the outer catch and the result reports an incorrect
        // configuration.
        AdaptorDataSourceWSJSON adaptorDataSourceWSJSON = (AdaptorDataSourceWSJSON)customerAccountPaymentImport.adaptorDataSource;
        // Child mappings are used only when their data source ID matches this one.
        int adaptorDataSourceID = customerAccountPaymentImport.adaptorDataSource.adaptorDataSourceID;

        JsonSerializer jsonSerializer = new JsonSerializer();
        // Populate and Include make the serializer write default and null members as well, so
        // every property of the record exists in esdj for the SelectTokens paths and field lookups
        // below.
        jsonSerializer.DefaultValueHandling = DefaultValueHandling.Populate;
        jsonSerializer.NullValueHandling = NullValueHandling.Include;

        JToken esdj = JToken.FromObject(esRecordCustomerAccountPayment, jsonSerializer);

        // Exposes the whole record to expressions under the paymentRecord key.
        requestParams["paymentRecord"] = esdj;

        if (adaptorDataSourceWSJSON.dataSourceDataType == "CSV")
        {
          csvArrayDelimiter = "";
        }

        // Logs the serialized record before any template is filled, so the input can be compared
        // with the generated output.
        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, "Original JSON Data:\n\n" + esdj.ToString(), DATA_SOURCE_INTERNAL_NAME);

        //Customer Account Payment Records
        if (customerAccountPaymentRecordImport != null && customerAccountPaymentRecordImport.adaptorDataSource != null && customerAccountPaymentRecordImport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON && customerAccountPaymentRecordImport.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID)
        {
          Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, "Generating JSON data for payment records.", DATA_SOURCE_INTERNAL_NAME);

          // lineNumber counts from 1 and lineIndex from 0; both are added as fields, so a template
          // can use {lineNumber} or {lineIndex}.
          int currentLine = 0;
          int currentLineIndex = -1;

          // One template copy is produced per element of the record's records array; an empty or
          // missing array produces no output.
          foreach (JToken jt in esdj.SelectTokens("records[*]"))
          {
            currentLine = currentLine + 1;
            currentLineIndex = currentLineIndex + 1;

            importFields.Add(new DataMappingImportField("lineNumber", currentLine));
            importFields.Add(new DataMappingImportField("lineIndex", currentLineIndex));

            // Each call adds an entry for the named field, taken from this line's token jt with
            // the record mapping, to importFields. The second and third arguments differ per
            // field; for example amount and internalID pass "0" where the others pass "".
            addDataRecordFieldToImportFieldList("keyCustomerAccountPaymentID", 0, "", ref importFields, customerAccountPaymentRecordImport, jt, currentLineIndex);
            addDataRecordFieldToImportFieldList("keyCustomerAccountPaymentRecordID", 0, "", ref importFields, customerAccountPaymentRecordImport, jt, currentLineIndex);
            addDataRecordFieldToImportFieldList("keyRecordID", 0, "", ref importFields, customerAccountPaymentRecordImport, jt, currentLineIndex);
            addDataRecordFieldToImportFieldList("recordID", 0, "", ref importFields, customerAccountPaymentRecordImport, jt, currentLineIndex);
            addDataRecordFieldToImportFieldList("amount", 3, "0", ref importFields, customerAccountPaymentRecordImport, jt, currentLineIndex);
            addDataRecordFieldToImportFieldList("recordType", 0, "", ref importFields, customerAccountPaymentRecordImport, jt, currentLineIndex);
            addDataRecordFieldToImportFieldList("internalID", 1, "0", ref importFields, customerAccountPaymentRecordImport, jt, currentLineIndex);

            // A fresh copy of the template is taken per line, because string.Replace returns a new
            // string and leaves sourceContent unchanged.
            string customerAccountPaymentPaymentRecordTemplate = customerAccountPaymentRecordImport.sourceContent;

            foreach (DataMappingImportField importField in importFields)
            {
              // Every {name} occurrence is replaced with the field's value as text; on the second
              // line {lineNumber} becomes 2 and {lineIndex} becomes 1. Placeholders with no
              // matching field stay in the template.
              customerAccountPaymentPaymentRecordTemplate = customerAccountPaymentPaymentRecordTemplate.Replace("{" + importField.sourceFieldName + "}", importField.destinationFieldValue.ToString());
            }

            // The session hook is swapped for the session ID and the template is evaluated with
            // this line's index. The delimiter goes before every line except the first, so three
            // lines give A,B,C rather than ,A,B,C.
            customerAccountPaymentPaymentRecords += (currentLineIndex > 0 ? csvArrayDelimiter : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(customerAccountPaymentPaymentRecordTemplate.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), requestParams, currentLineIndex, 0, 1);

            // Cleared so that this line's fields do not leak into the next line's substitution.
            importFields.Clear();
          }
        }

        //Customer Account Payment Surcharges
        if (customerAccountPaymentSurchargeImport != null && customerAccountPaymentSurchargeImport.adaptorDataSource != null && customerAccountPaymentSurchargeImport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON && customerAccountPaymentSurchargeImport.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID)
        {
          Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 108, "Generating JSON data for supplier invoice surcharges.", DATA_SOURCE_INTERNAL_NAME);

          int currentLine = 0;
          int currentLineIndex = -1;

          // Surcharges are handled like payment records, except that each surcharge first builds
          // its own tax lines from its nested taxes array.
          foreach (JToken jt in esdj.SelectTokens("surcharges[*]"))
          {
            currentLine = currentLine + 1;
            currentLineIndex = currentLineIndex + 1;

            // Reset per surcharge, so each surcharge receives only its own taxes.
            string customerAccountPaymentSurchargeTaxes = "";

            //Customer Account Payment Surcharge Taxes
            if (customerAccountPaymentSurchargeTaxImport != null && customerAccountPaymentSurchargeTaxImport.adaptorDataSource != null && customerAccountPaymentSurchargeTaxImport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON && customerAccountPaymentSurchargeTaxImport.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID)
            {
              // Tax counters restart at each surcharge, so the first tax of every surcharge has
              // taxSurchargeLineNumber 1.
              int currentTaxLine = 0;
              int currentTaxLineIndex = -1;
              foreach (JToken jtt in jt.SelectTokens("taxes[*]"))
              {
                currentTaxLine = currentTaxLine + 1;
                currentTaxLineIndex = currentTaxLineIndex + 1;

                taxFields.Add(new DataMappingImportField("taxSurchargeLineNumber", currentTaxLine));
                taxFields.Add(new DataMappingImportField("taxSurchargeLineIndex", currentTaxLineIndex));

                // The parent surcharge's position is added too, so a tax template can refer to the
                // surcharge it belongs to. For example, the second tax of the third surcharge has
                // taxSurchargeLineIndex 1 and surchargeLineIndex 2.
                taxFields.Add(new DataMappingImportField("surchargeLineNumber", currentLine));
                taxFields.Add(new DataMappingImportField("surchargeLineIndex", currentLineIndex));

                // Tax fields are read from the tax token jtt with the tax line index, not the
                // surcharge index.
                addDataRecordFieldToImportFieldList("keyCustomerAccountPaymentID", 0, "", ref taxFields, customerAccountPaymentSurchargeTaxImport, jtt, currentTaxLineIndex);
                addDataRecordFieldToImportFieldList("keyCustomerAccountPaymentSurchargeID", 0, "", ref taxFields, customerAccountPaymentSurchargeTaxImport, jtt, currentTaxLineIndex);
                addDataRecordFieldToImportFieldList("keyTaxcodeID", 0, "", ref taxFields, customerAccountPaymentSurchargeTaxImport, jtt, currentTaxLineIndex);
                addDataRecordFieldToImportFieldList("taxcode", 0, "", ref taxFields, customerAccountPaymentSurchargeTaxImport, jtt, currentTaxLineIndex);
                addDataRecordFieldToImportFieldList("taxcodeLabel", 0, "", ref taxFields, customerAccountPaymentSurchargeTaxImport, jtt, currentTaxLineIndex);
                addDataRecordFieldToImportFieldList("taxRate", 3, "", ref taxFields, customerAccountPaymentSurchargeTaxImport, jtt, currentTaxLineIndex);
                addDataRecordFieldToImportFieldList("language", 0, "", ref taxFields, customerAccountPaymentSurchargeTaxImport, jtt, currentTaxLineIndex);
                addDataRecordFieldToImportFieldList("quantity", 3, "", ref taxFields, customerAccountPaymentSurchargeTaxImport, jtt, currentTaxLineIndex);
                addDataRecordFieldToImportFieldList("priceTax", 3, "", ref taxFields, customerAccountPaymentSurchargeTaxImport, jtt, currentTaxLineIndex);
                addDataRecordFieldToImportFieldList("priceTotalTax", 3, "", ref taxFields, customerAccountPaymentSurchargeTaxImport, jtt, currentTaxLineIndex);
                addDataRecordFieldToImportFieldList("internalID", 0, "", ref taxFields, customerAccountPaymentSurchargeTaxImport, jtt, currentTaxLineIndex);

                string customerAccountPaymentSurchargeTaxTemplate = customerAccountPaymentSurchargeTaxImport.sourceContent;

                foreach (DataMappingImportField importField in taxFields)
                {
                  customerAccountPaymentSurchargeTaxTemplate = customerAccountPaymentSurchargeTaxTemplate.Replace("{" + importField.sourceFieldName + "}", importField.destinationFieldValue.ToString());
                }

                // Tax lines are joined with the same delimiter rule as the other arrays, counting
                // the index within this surcharge only.
                customerAccountPaymentSurchargeTaxes += (currentTaxLineIndex > 0 ? csvArrayDelimiter : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(customerAccountPaymentSurchargeTaxTemplate.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), requestParams, currentTaxLineIndex, 0, 1);

                // Cleared per tax line, since the next tax starts its own substitution.
                taxFields.Clear();
              }
            }

            // The surcharge's own fields are collected only after its taxes are done, and they go
            // into importFields rather than taxFields.
            importFields.Add(new DataMappingImportField("lineNumber", currentLine));
            importFields.Add(new DataMappingImportField("lineIndex", currentLineIndex));

            addDataRecordFieldToImportFieldList("keyCustomerAccountPaymentID", 0, "", ref importFields, customerAccountPaymentSurchargeImport, jt, currentLineIndex);
            addDataRecordFieldToImportFieldList("keySurchargeID", 0, "", ref importFields, customerAccountPaymentSurchargeImport, jt, currentLineIndex);
            addDataRecordFieldToImportFieldList("surchargeCode", 0, "", ref importFields, customerAccountPaymentSurchargeImport, jt, currentLineIndex);
            addDataRecordFieldToImportFieldList("surchargeLabel", 0, "", ref importFields, customerAccountPaymentSurchargeImport, jt, currentLineIndex);
            addDataRecordFieldToImportFieldList("surchargeDescription", 0, "", ref importFields, customerAccountPaymentSurchargeImport, jt, currentLineIndex);
            addDataRecordFieldToImportFieldList("language", 0, "", ref importFields, customerAccountPaymentSurchargeImport, jt, currentLineIndex);
            addDataRecordFieldToImportFieldList("priceExTax", 3, "", ref importFields, customerAccountPaymentSurchargeImport, jt, currentLineIndex);
            addDataRecordFieldToImportFieldList("priceIncTax", 3, "", ref importFields, customerAccountPaymentSurchargeImport, jt, currentLineIndex);
            addDataRecordFieldToImportFieldList("priceTax", 3, "", ref importFields, customerAccountPaymentSurchargeImport, jt, currentLineIndex);
            addDataRecordFieldToImportFieldList("priceUndiscountedExTax", 3, "", ref importFields, customerAccountPaymentSurchargeImport, jt, currentLineIndex);
            addDataRecordFieldToImportFieldList("priceUndiscountedIncTax", 3, "", ref importFields, customerAccountPaymentSurchargeImport, jt, currentLineIndex);
            addDataRecordFieldToImportFieldList("priceUndiscountedTax", 3, "", ref importFields, customerAccountPaymentSurchargeImport, jt, currentLineIndex);
            addDataRecordFieldToImportFieldList("surchargeLineNumber", 0, "", ref importFields, customerAccountPaymentSurchargeImport, jt, currentLineIndex);
            addDataRecordFieldToImportFieldList("internalID", 1, "0", ref importFields, customerAccountPaymentSurchargeImport, jt, currentLineIndex);

            string customerAccountPaymentSurchargeTemplate = customerAccountPaymentSurchargeImport.sourceContent;

            foreach (DataMappingImportField importField in importFields)
            {
              customerAccountPaymentSurchargeTemplate = customerAccountPaymentSurchargeTemplate.Replace("{" + importField.sourceFieldName + "}", importField.destinationFieldValue.ToString());
            }

            // Inserted after field substitution, so the finished tax text is not scanned for field
            // placeholders. A template without {taxes} simply drops the tax output.
            customerAccountPaymentSurchargeTemplate = customerAccountPaymentSurchargeTemplate.Replace("{taxes}", customerAccountPaymentSurchargeTaxes);

            // Evaluated with the surcharge index and joined in the same way as payment records.
            customerAccountPaymentSurcharges += (currentLineIndex > 0 ? csvArrayDelimiter : "") + UtilsDataParserWebServiceJSON.evaluateJSONExpression(customerAccountPaymentSurchargeTemplate.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), requestParams, currentLineIndex, 0, 1);

            importFields.Clear();
          }
        }

        //Customer Account Payment
        {
          Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, "Generating JSON data for payment.", DATA_SOURCE_INTERNAL_NAME);

          // The payment's fields are read from the root esdj token at index 0, since each call
          // handles a single payment.
          addDataRecordFieldToImportFieldList("internalID", 0, "", ref importFields, customerAccountPaymentImport, esdj, 0);

          addDataRecordFieldToImportFieldList("keyCustomerAccountPaymentID", 0, "", ref importFields, customerAccountPaymentImport, esdj, 0);

          addDataRecordFieldToImportFieldList("paymentID", 0, "", ref importFields, customerAccountPaymentImport, esdj, 0);
          addDataRecordFieldToImportFieldList("paymentCode", 0, "", ref importFields, customerAccountPaymentImport, esdj, 0);
          addDataRecordFieldToImportFieldList("referenceNumber", 0, "", ref importFields, customerAccountPaymentImport, esdj, 0);
          addDataRecordFieldToImportFieldList("keyCustomerAccountID", 0, "", ref importFields, customerAccountPaymentImport, esdj, 0);
          addDataRecordFieldToImportFieldList("customerAccountCode", 0, "", ref importFields, customerAccountPaymentImport, esdj, 0);
          addDataRecordFieldToImportFieldList("eCommerceUserID", 0, "", ref importFields, customerAccountPaymentImport, esdj, 0);
          addDataRecordFieldToImportFieldList("eCommerceSystemID", 0, "", ref importFields, customerAccountPaymentImport, esdj, 0);
          addDataRecordFieldToImportFieldList("eCommerceUserName", 0, "", ref importFields, customerAccountPaymentImport, esdj, 0);
          addDataRecordFieldToImportFieldList("keyPaymentTypeID", 0, "", ref importFields, customerAccountPaymentImport, esdj, 0);
          addDataRecordFieldToImportFieldList("paymentMethod", 0, "", ref importFields, customerAccountPaymentImport, esdj, 0);
          addDataRecordFieldToImportFieldList("paymentAmount", 3, "0", ref importFields, customerAccountPaymentImport, esdj, 0);
          addDataRecordFieldToImportFieldList("paymentReceipt", 0, "", ref importFields, customerAccountPaymentImport, esdj, 0);
          addDataRecordFieldToImportFieldList("paymentDate", 0, "", ref importFields, customerAccountPaymentImport, esdj, 0);
          addDataRecordFieldToImportFieldList("creationDate", 0, "", ref importFields, customerAccountPaymentImport, esdj, 0);
          addDataRecordFieldToImportFieldList("currencyCode", 0, "", ref importFields, customerAccountPaymentImport, esdj, 0);
          addDataRecordFieldToImportFieldList("recordType", 0, "", ref importFields, customerAccountPaymentImport, esdj, 0);
          addDataRecordFieldToImportFieldList("internalID", 0, "", ref importFields, customerAccountPaymentImport, esdj, 0);

          string customerAccountPaymentContent = customerAccountPaymentImport.sourceContent;

          foreach (DataMappingImportField importField in importFields)
          {
            customerAccountPaymentContent = customerAccountPaymentContent.Replace("{" + importField.sourceFieldName + "}", importField.destinationFieldValue.ToString());
          }

          // The child arrays are inserted only after field substitution, so their text is not
          // replaced again. The placeholders become empty when those sections did not run.
          customerAccountPaymentContent = customerAccountPaymentContent.Replace("{paymentRecords}", customerAccountPaymentPaymentRecords);
          customerAccountPaymentContent = customerAccountPaymentContent.Replace("{surcharges}", customerAccountPaymentSurcharges);

          Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, "Generated Raw JSON Data:\n\n" + customerAccountPaymentContent, DATA_SOURCE_INTERNAL_NAME);

          // The whole payment text is evaluated once with index 0 before it is split into
          // requests; each piece is evaluated again per request below.
          customerAccountPaymentContent = UtilsDataParserWebServiceJSON.evaluateJSONExpression(customerAccountPaymentContent.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), requestParams, 0, 0, 1);

          // Each configured value becomes an array with one entry per request. This lets one
          // payment be sent as several calls with different bodies, headers, URIs, result paths or
          // intervals.
          string[] uriRequestLocations = getDataImportRequests(customerAccountPaymentContent);
          string[] uriRequestHeaders = getDataImportRequests(customerAccountPaymentImport.sourceHeaders);
          string[] uriStringLocations = getDataImportRequests(customerAccountPaymentImport.sourceURILocation);
          string[] uriResultLocations = getDataImportRequests(customerAccountPaymentImport.sourceResult);
          string[] uriIntervals = getDataImportRequests(customerAccountPaymentImport.intervalField);

          var numberOfRequestList = new List<int>() { uriRequestLocations.Length, uriRequestHeaders.Length, uriStringLocations.Length, uriResultLocations.Length, uriIntervals.Length };
          // The longest array sets the request count. For example, 3 bodies with 1 header and 1
          // URI location give 3 requests, all of which reuse the single header and location.
          int totalNumOfRequests = numberOfRequestList.Max();

          // Paging values start at page 1 with no identifier, so first-page expressions find these
          // keys defined.
          requestParams["pageIdentifier"] = "";
          requestParams["pageIdentifierPage1"] = "";
          requestParams["pageNumber"] = 1;
          requestParams["pageIndex"] = 0;

          Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, "Total Data Imports To Be Made: " + totalNumOfRequests + "\n\nGenerated JSON Data:\n\n" + customerAccountPaymentContent, DATA_SOURCE_INTERNAL_NAME);

          for (int i = 1; i <= totalNumOfRequests; i++)
          {
            // Request i takes entry i-1 of each array, or the last entry once an array runs out;
            // with 1 header and i = 3, the header index is 0.
            string uriRequestLocation = uriRequestLocations[i <= uriRequestLocations.Length ? i - 1 : uriRequestLocations.Length - 1].Trim();
            string uriRequestHeader = uriRequestHeaders[i <= uriRequestHeaders.Length ? i - 1 : uriRequestHeaders.Length - 1].Trim();
            string uriStringLocation = uriStringLocations[i <= uriStringLocations.Length ? i - 1 : uriStringLocations.Length - 1].Trim();
            string uriResultLocation = uriResultLocations[i <= uriResultLocations.Length ? i - 1 : uriResultLocations.Length - 1].Trim();
            string uriInterval = uriIntervals[i <= uriIntervals.Length ? i - 1 : uriIntervals.Length - 1].Trim();

            // The page number i is passed as the last argument, so a body can vary by page,
            // including by returning the skip command.
            string customerAccountPaymentRequestContent = UtilsDataParserWebServiceJSON.evaluateJSONExpression(uriRequestLocation.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), requestParams, 0, 0, i);

            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, "JSON Request Parameters:\n\n" + requestParams.ToString(), DATA_SOURCE_INTERNAL_NAME);

            // A body that evaluates to the skip command sends nothing for this page.
            if (customerAccountPaymentRequestContent.Trim() == "==DATA-REQUEST-SKIP==")
            {
              // A skip counts as success only when it is the last request of more than one. A run
              // of one skipped request keeps the initial unknown-error result, and earlier skipped
              // pages leave isSuccess unchanged.
              if (i >= totalNumOfRequests)
              {
                if (i != 1)
                {
                  isSuccess = true;
                }
              }

              Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, "Skipping request since body contains skip command. Page number: " + i, DATA_SOURCE_INTERNAL_NAME);
            }
            else
            {
              Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, "Generated JSON Data:\n\n" + customerAccountPaymentRequestContent, DATA_SOURCE_INTERNAL_NAME);

              // For XML data sources the JSON body is converted with XmlNodeConverter, and
              // DateParseHandling.None keeps date-like strings as written. A body the converter
              // cannot turn into an XML document throws, and the outer catch reports the error.
              if (adaptorDataSourceWSJSON.dataSourceDataType == "XML")
              {
                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, "Attempting to covert JSON data to XML", DATA_SOURCE_INTERNAL_NAME);

                var jsonSerializerSettings = new JsonSerializerSettings();
                jsonSerializerSettings.Converters.Add(new XmlNodeConverter());
                jsonSerializerSettings.DateParseHandling = DateParseHandling.None;

                XmlDocument xmlDoc = JsonConvert.DeserializeObject<XmlDocument>(customerAccountPaymentRequestContent, jsonSerializerSettings);

                customerAccountPaymentRequestContent = xmlDoc.OuterXml;

                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, "Generated XML Data: \n\n" + customerAccountPaymentRequestContent, DATA_SOURCE_INTERNAL_NAME);
              }

              // The full URI is the protocol plus the address plus this request's location, with
              // the session hook replaced.
              string uriRequest = adaptorDataSourceWSJSON.dataSourceHTTPProtocol + adaptorDataSourceWSJSON.dataSourceAddress + uriStringLocation.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID);

              // A URI starting with the local file prefix writes the body to disk instead of
              // calling the web service.
              if (uriRequest.StartsWith(URL_PROTOCOL_LOCAL_FILE_SUFFIX))
              {
                string filePathTemplate = uriRequest.Substring(URL_PROTOCOL_LOCAL_FILE_SUFFIX.Length);
                int recordIDIndex = filePathTemplate.IndexOf("{#}");
                // {#} in the path is replaced with the record's internalID; for example,
                // out\pay_{#}.json with internalID 17 writes out\pay_17.json.
                uriRequest = filePathTemplate.Replace("{#}", esRecordCustomerAccountPayment.internalID);

                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, "Attempting to write data to a file: " + uriRequest, DATA_SOURCE_INTERNAL_NAME);

                try
                {
                  if (recordIDIndex >= 0)
                  {
                    // The allowed folder comes from the path text before {#}. Appending "_" keeps
                    // the argument non-empty when the template starts with {#}, and gives
                    // GetDirectoryName a file name to strip, so C:\out\pay_ resolves to C:\out.
                    string fileFolder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(filePathTemplate.Substring(0, recordIDIndex) + "_"));

                    // Rejects an internalID that would put the written file outside that folder,
                    // such as one containing ..\ ; the IOException is caught just below and
                    // reported. Templates without {#} skip this check.
                    if (fileFolder == null || !isFilePathInsideFolder(uriRequest, fileFolder))
                    {
                      throw new System.IO.IOException("The file path lies outside the configured folder.");
                    }
                  }

                  // WriteAllText creates or overwrites the file, so exporting the same internalID
                  // again replaces the earlier file.
                  System.IO.File.WriteAllText(uriRequest, customerAccountPaymentRequestContent);

                  isSuccess = true;
                }
                catch (Exception e)
                {
                  // A failed write ends the loop with a processing error, and later requests are
                  // not attempted.
                  result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                  result.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 104, "An error occurred while trying to write data to file. Error: " + e.Message + " File Path: " + uriRequest, DATA_SOURCE_INTERNAL_NAME);

                  isSuccess = false;
                  break;
                }
              }
              else
              {
                string pageIdentifier;

                // Sends this request; pageIdentifier comes back through the out parameter for use
                // by the following pages.
                importResult = importDataIntoWebService(adaptor, adaptorDataSourceWSJSON, adaptorDataSourceWSJSON.dataSourceDataType, uriRequest, dataSourceSessionID, "Customer Account Payment", customerAccountPaymentRequestContent, customerAccountPaymentImport.sourceHeaders, customerAccountPaymentImport.sourceResult, customerAccountPaymentImport.sourceMethod, uriInterval, i, out pageIdentifier);

                if (importResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                {
                  // Only the last request's success sets isSuccess, so every request must succeed
                  // or be skipped for the run to succeed.
                  if (i >= totalNumOfRequests)
                  {
                    isSuccess = true;
                  }
                  else
                  {
                    //Preserve pageIdentifier
                    requestParams["pageIdentifier"] = pageIdentifier;
                    // The identifier is also stored per page, e.g. pageIdentifierPage2 after
                    // request 2, so later pages can refer to any earlier page. pageNumber and
                    // pageIndex are set to i and i - 1 for the next evaluation.
                    requestParams["pageIdentifierPage" + i] = pageIdentifier;
                    requestParams["pageNumber"] = i;
                    requestParams["pageIndex"] = i - 1;
                  }

                  // The latest successful response's status and message are kept; at the end,
                  // isSuccess replaces them with a fixed success message.
                  result.resultStatus = importResult.resultStatus;
                  result.message = importResult.message;
                }
                else
                {
                  // The first failed response ends the loop, and its status and message become the
                  // result.
                  result.resultStatus = importResult.resultStatus;
                  result.message = importResult.message;
                  break;
                }
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        result.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 104, "Unable to complete processing payment data. Error: " + e.Message, DATA_SOURCE_INTERNAL_NAME);
        // Any exception not caught by the file-write handler is reported as an incorrect
        // configuration. This includes a failed cast, template evaluation, XML conversion or web
        // service call.
        result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
      }

      // isSuccess overrides whatever status was recorded and sets a fixed message.
      if (isSuccess)
      {
        result.resultStatus = WebResultConstants.RESULT_SUCCESS;
        result.message = "Data Successfully Imported into the adaptor's configured data source";
      }

      return result;
    }

    /// <summary>
    /// Returns true when filePath resolves to a location under folder. Both are made absolute with
    /// GetFullPath, so relative parts such as ..\ are resolved before the comparison.
    /// </summary>
    private static bool isFilePathInsideFolder(string filePath, string folder)
    {
      // Trailing separators are trimmed and exactly one is added, so C:\out becomes C:\out\ and
      // C:\outside\a.txt does not match by prefix.
      string fullFolder = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
      // The comparison ignores case, so C:\OUT\a.txt counts as inside C:\out.
      return System.IO.Path.GetFullPath(filePath).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
    }
  }
}
