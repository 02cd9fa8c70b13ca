// Stand-in for the platform API client's endpoint that sends a customer invoice to a customer organisation (the
// platform of the connector's maker, which can't be had here): a plain HTTP call through APIv1OrgSession, written from
// the callers in this repository.
using System;
using System.Collections.Generic;
using EcommerceStandardsDocuments;
using Newtonsoft.Json.Linq;

namespace Squizz.Platform.API.v1.endpoint
{
    /// <summary>
    /// Sends customer invoices of the session's organisation to a customer organisation on the platform, which answers
    /// with the invoices as the customer's supplier invoices.
    /// </summary>
    public static class APIv1EndpointOrgSendCustomerInvoiceToCustomer
    {
        /// <summary>
        /// The config of the returned document that lists the invoice lines the customer could not match, as
        /// comma-separated "invoiceIndex:lineIndex" pairs, e.g. "0:1,0:3".
        /// </summary>
        private const string CONFIG_INVOICES_WITH_UNMAPPED_LINES = "invoices_with_unmapped_lines";

        public static APIv1EndpointResponseESD<ESDocumentSupplierInvoice> call(APIv1OrgSession apiOrgSession, int timeoutMilliseconds, string customerOrgID, string supplierAccountCode, ESDocumentCustomerInvoice esDocumentCustomerInvoice)
        {
            APIv1EndpointResponseESD<ESDocumentSupplierInvoice> endpointResponse = new APIv1EndpointResponseESD<ESDocumentSupplierInvoice>();

            JObject requestContent = new JObject();
            requestContent["customer_org_id"] = customerOrgID;
            requestContent["supplier_account_code"] = supplierAccountCode;
            requestContent["esDocument"] = JObject.FromObject(esDocumentCustomerInvoice);

            JObject responseContent = apiOrgSession.callEndpoint("send_customer_invoice", requestContent, timeoutMilliseconds, endpointResponse);
            if (responseContent != null && responseContent["esDocument"] is JObject esDocument)
            {
                endpointResponse.esDocument = esDocument.ToObject<ESDocumentSupplierInvoice>();
            }

            return endpointResponse;
        }

        /// <summary>
        /// Returns the (invoice index, line index) pairs listed in the document's CONFIG_INVOICES_WITH_UNMAPPED_LINES
        /// config; pairs that are not two numbers are skipped.
        /// </summary>
        public static List<KeyValuePair<int, int>> getUnmappedInvoiceLines(ESDocumentSupplierInvoice esDocument)
        {
            List<KeyValuePair<int, int>> unmappedLines = new List<KeyValuePair<int, int>>();
            string unmappedLinesConfig;

            if (esDocument != null && esDocument.configs != null && esDocument.configs.TryGetValue(CONFIG_INVOICES_WITH_UNMAPPED_LINES, out unmappedLinesConfig) && unmappedLinesConfig != null)
            {
                foreach (string pair in unmappedLinesConfig.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] indexes = pair.Split(':');
                    int invoiceIndex, lineIndex;
                    if (indexes.Length == 2 && Int32.TryParse(indexes[0].Trim(), out invoiceIndex) && Int32.TryParse(indexes[1].Trim(), out lineIndex))
                    {
                        unmappedLines.Add(new KeyValuePair<int, int>(invoiceIndex, lineIndex));
                    }
                }
            }

            return unmappedLines;
        }
    }
}
