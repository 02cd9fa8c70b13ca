// Stand-in for WCF's WebFaultException<T>, which Mono 6.8 lacks at run time (see stubs/MonoWcf). It is compiled into
// AdaptorEllanor29, so convertDocument finds it before the System.ServiceModel.Web one and stays as it is; the host's
// WebFaultErrorHandler answers it with its HTTP status and detail.
using System.Net;
using System.ServiceModel;

namespace AdaptorEllanor29
{
    /// <summary>
    /// A fault that the web host answers with the given HTTP status and the detail as its body.
    /// </summary>
    public class WebFaultException<T> : FaultException<T>
    {
        public HttpStatusCode StatusCode { get; private set; }

        public WebFaultException(T detail, HttpStatusCode statusCode) : base(detail)
        {
            StatusCode = statusCode;
        }
    }
}
