// Stand-in for the members of WCF's web programming model that Mono 6.8 lacks at run time
// (WebOperationContext.CreateStreamResponse; WebFaultException<T> is in WebFaultException.cs). It is compiled into ConnectorService, so
// Service1 finds these before the System.ServiceModel.Web ones and stays as it is; every other member is handed on
// to the real WebOperationContext.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;

namespace ConnectorService
{
    /// <summary>
    /// The current web operation context: the real one, plus CreateStreamResponse.
    /// </summary>
    public class WebOperationContext
    {
        private readonly System.ServiceModel.Web.WebOperationContext context;

        private WebOperationContext(System.ServiceModel.Web.WebOperationContext context)
        {
            this.context = context;
        }

        public static WebOperationContext Current
        {
            get { return new WebOperationContext(System.ServiceModel.Web.WebOperationContext.Current); }
        }

        public IncomingWebRequestContext IncomingRequest { get { return context.IncomingRequest; } }

        public OutgoingWebResponseContext OutgoingResponse { get { return context.OutgoingResponse; } }

        /// <summary>
        /// Returns the stream as the raw response body with the given content type. Where the response says
        /// Content-Encoding gzip, the body is gzipped here, since no web server in front compresses it.
        /// </summary>
        public Message CreateStreamResponse(Stream stream, string contentType)
        {
            return createRawMessage(stream, contentType, OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding]);
        }

        /// <summary>
        /// A message whose body Mono writes as it is, with the content type and encoding given; a gzip encoding
        /// gzips the body here, since no web server in front compresses it.
        /// </summary>
        internal static Message createRawMessage(Stream stream, string contentType, string contentEncoding)
        {
            if (String.Equals(contentEncoding, "gzip", StringComparison.OrdinalIgnoreCase))
            {
                MemoryStream zipped = new MemoryStream();
                using (GZipStream gzip = new GZipStream(zipped, CompressionMode.Compress, true))
                {
                    stream.CopyTo(gzip);
                }
                zipped.Position = 0;
                stream = zipped;
            }
            Type rawMessageType = typeof(WebHttpBehavior).Assembly.GetType("System.ServiceModel.Dispatcher.WebMessageFormatter+RawMessage");
            Message message = (Message)Activator.CreateInstance(rawMessageType, stream);
            message.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Raw));
            HttpResponseMessageProperty response = new HttpResponseMessageProperty();
            response.Headers[HttpResponseHeader.ContentType] = contentType;
            if (!String.IsNullOrEmpty(contentEncoding))
            {
                response.Headers[HttpResponseHeader.ContentEncoding] = contentEncoding;
            }
            message.Properties.Add(HttpResponseMessageProperty.Name, response);
            message.Properties.Add("ConnectorBodyEncoded", true);
            return message;
        }
    }
}

namespace ConnectorService
{
    /// <summary>
    /// Answers a WebFaultException with its HTTP status and its detail as a JSON string, as WCF's web host does on
    /// Windows, any other exception with a 500 and its message, and a request that can't be read with a 400; gzips the
    /// JSON replies that asked for it. The host adds it to the REST service's behaviours.
    /// </summary>
    public class WebFaultErrorHandler : IErrorHandler, IServiceBehavior, IEndpointBehavior, IDispatchMessageInspector
    {
        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            // Any other exception becomes a 500 with its message; Mono would otherwise fail to write the fault and end
            // the process.
            PropertyInfo statusCode = error.GetType().GetProperty("StatusCode");
            PropertyInfo detail = error.GetType().GetProperty("Detail");
            bool webFault = statusCode != null && detail != null;
            object body = webFault ? detail.GetValue(error, null) : error.Message;
            fault = Message.CreateMessage(version, null, body, new DataContractJsonSerializer(webFault ? detail.PropertyType : typeof(string)));
            fault.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Json));
            HttpResponseMessageProperty response = new HttpResponseMessageProperty();
            response.StatusCode = webFault ? (HttpStatusCode)statusCode.GetValue(error, null) : HttpStatusCode.InternalServerError;
            response.Headers[HttpResponseHeader.ContentType] = "application/json";
            fault.Properties.Add(HttpResponseMessageProperty.Name, response);
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters) { }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
            {
                dispatcher.ErrorHandlers.Insert(0, this);
                foreach (EndpointDispatcher endpoint in dispatcher.Endpoints)
                {
                    endpoint.DispatchRuntime.MessageInspectors.Add(this);
                }
            }
            // Mono applies the endpoints' behaviours after the service's: added last, this one finds the formatters
            // of the endpoint's WebHttpBehavior.
            foreach (ServiceEndpoint endpoint in serviceDescription.Endpoints)
            {
                endpoint.Behaviors.Add(this);
            }
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase) { }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) { }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            foreach (DispatchOperation operation in endpointDispatcher.DispatchRuntime.Operations)
            {
                operation.Formatter = new RequestFormatter(operation.Name, operation.Formatter);
            }
        }

        public void Validate(ServiceEndpoint endpoint) { }

        /// <summary>
        /// Mono hands only the operation's own exceptions to the error handlers: one thrown while it reads the request
        /// (a query value that can't be converted, a body of another format than the operation takes) ends in an empty
        /// 200. This formatter passes such an exception on as the operation's (in a TargetInvocationException, as the
        /// invoker wraps them), a 400 with its message, as WCF answers.
        /// </summary>
        private class RequestFormatter : IDispatchMessageFormatter
        {
            private readonly string operationName;
            private readonly IDispatchMessageFormatter formatter;

            public RequestFormatter(string operationName, IDispatchMessageFormatter formatter)
            {
                this.operationName = operationName;
                this.formatter = formatter;
            }

            public void DeserializeRequest(Message message, object[] parameters)
            {
                try
                {
                    formatter.DeserializeRequest(message, parameters);
                }
                catch (Exception error)
                {
                    string contentType = WebOperationContext.Current.IncomingRequest.ContentType;
                    throw new TargetInvocationException(new WebFaultException<string>("The request to " + operationName + (String.IsNullOrEmpty(contentType) ? "" : " (Content-Type " + contentType + ")")
                        + " could not be read: " + error.Message, HttpStatusCode.BadRequest));
                }
            }

            public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
            {
                return formatter.SerializeReply(messageVersion, parameters, result);
            }
        }

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            return null;
        }

        /// <summary>
        /// A reply that Service1 did not build with CreateStreamResponse (a JSON object, or a stream an operation
        /// returns) is encoded here, so that the gzip encoding its operation asked for applies to it too.
        /// </summary>
        private const string ENCODED_PROPERTY = "ConnectorBodyEncoded";

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            object property;
            HttpResponseMessageProperty response = reply != null && reply.Properties.TryGetValue(HttpResponseMessageProperty.Name, out property) ? property as HttpResponseMessageProperty : null;
            WebBodyFormatMessageProperty bodyFormat = reply != null && reply.Properties.TryGetValue(WebBodyFormatMessageProperty.Name, out property) ? property as WebBodyFormatMessageProperty : null;
            string contentEncoding = response != null ? response.Headers[HttpResponseHeader.ContentEncoding] : null;
            if (reply.IsEmpty || String.IsNullOrEmpty(contentEncoding) || bodyFormat == null || reply.Properties.ContainsKey(ENCODED_PROPERTY))
            {
                return;
            }
            Stream body;
            string contentType = response.Headers[HttpResponseHeader.ContentType];
            PropertyInfo rawStream = reply.GetType().GetProperty("Stream");
            if (bodyFormat.Format == WebContentFormat.Raw && rawStream != null)
            {
                // A stream an operation returned: Mono writes it as it is.
                body = (Stream)rawStream.GetValue(reply, null);
                contentType = String.IsNullOrEmpty(contentType) ? "application/octet-stream" : contentType;
            }
            else if (bodyFormat.Format == WebContentFormat.Json)
            {
                body = new MemoryStream();
                using (System.Xml.XmlDictionaryReader reader = reply.GetReaderAtBodyContents())
                using (System.Xml.XmlDictionaryWriter writer = JsonReaderWriterFactory.CreateJsonWriter(body, System.Text.Encoding.UTF8, false))
                {
                    writer.WriteNode(reader, false);
                }
                body.Position = 0;
                contentType = "application/json; charset=utf-8";
            }
            else
            {
                return;
            }
            HttpStatusCode statusCode = response.StatusCode;
            reply = WebOperationContext.createRawMessage(body, contentType, contentEncoding);
            ((HttpResponseMessageProperty)reply.Properties[HttpResponseMessageProperty.Name]).StatusCode = statusCode;
        }
    }
}
