// Stand-in for the platform API client's endpoint that imports an organisation's data (the platform of the connector's
// maker, which can't be had here): a plain HTTP call through APIv1OrgSession, written from the callers in this
// repository.
using Newtonsoft.Json.Linq;

namespace Squizz.Platform.API.v1.endpoint
{
    /// <summary>
    /// Imports an ecommerce standards document of the session's organisation into the platform.
    /// </summary>
    public static class APIv1EndpointOrgImportESDocument
    {
        /// <summary>
        /// documentType names the document's data (the connector's export type, e.g. "inventory"). repriceSalesOrders
        /// ("Y" or "N") asks the platform to reprice imported sales orders.
        /// </summary>
        public static APIv1EndpointResponse call(APIv1OrgSession apiOrgSession, int timeoutMilliseconds, string documentType, object esDocument, string repriceSalesOrders)
        {
            APIv1EndpointResponse endpointResponse = new APIv1EndpointResponse();

            JObject requestContent = new JObject();
            requestContent["document_type"] = documentType;
            requestContent["reprice_sales_orders"] = repriceSalesOrders;
            requestContent["esDocument"] = JToken.FromObject(esDocument);

            apiOrgSession.callEndpoint("import_esd", requestContent, timeoutMilliseconds, endpointResponse);

            return endpointResponse;
        }
    }
}
