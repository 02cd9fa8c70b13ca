// Stand-in for the platform API client's endpoint that sends a delivery notice to a customer organisation (the platform
// of the connector's maker, which can't be had here): a plain HTTP call through APIv1OrgSession, written from the
// callers in this repository.
using EcommerceStandardsDocuments;
using Newtonsoft.Json.Linq;

namespace Squizz.Platform.API.v1.endpoint
{
    /// <summary>
    /// Sends delivery notices of the session's organisation (goods of a customer's sales order handed to a freight
    /// carrier) to the customer organisation on the platform.
    /// </summary>
    public static class APIv1EndpointOrgSendCustomerDeliveryNoticeToCustomer
    {
        public static APIv1EndpointResponse call(APIv1OrgSession apiOrgSession, int timeoutMilliseconds, string customerOrgID, string supplierAccountCode, ESDocumentCustomerDeliveryNotice esDocumentDeliveryNotice)
        {
            APIv1EndpointResponse endpointResponse = new APIv1EndpointResponse();

            JObject requestContent = new JObject();
            requestContent["customer_org_id"] = customerOrgID;
            requestContent["supplier_account_code"] = supplierAccountCode;
            requestContent["esDocument"] = JObject.FromObject(esDocumentDeliveryNotice);

            apiOrgSession.callEndpoint("send_customer_delivery_notice", requestContent, timeoutMilliseconds, endpointResponse);

            return endpointResponse;
        }
    }
}
