// Stand-in for WCF's WebFaultException<T>, which Mono 6.8 lacks at run time. It stands in the global namespace and is
// compiled into ConnectorService and AdaptorEllanor29, so their code finds it before the System.ServiceModel.Web one
// and stays as it is; the host's WebFaultErrorHandler answers it with its HTTP status and detail.
using System.Net;
using System.ServiceModel;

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
