// Stand-in for the platform API client's endpoint responses (the platform of the connector's maker, which can't be
// had here), written from the callers in this repository.
namespace Squizz.Platform.API.v1.endpoint
{
    /// <summary>
    /// The answer of a platform endpoint: result is "SUCCESS" or "ERROR", result_code and result_message tell why.
    /// </summary>
    public class APIv1EndpointResponse
    {
        public string result = "";
        public string result_code = "";
        public string result_message = "";
    }

    /// <summary>
    /// The answer of an endpoint that returns an ecommerce standards document.
    /// </summary>
    public class APIv1EndpointResponseESD<T> : APIv1EndpointResponse
    {
        public T esDocument;
    }
}
