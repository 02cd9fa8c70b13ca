using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using ConnectorLibrary;

namespace AdaptorWelbedexWMS9
{
    /// <summary>
    /// Client of the Welbedex Warehouse Management System's HTTP API. A session is opened with the API user's
    /// credentials and its cookie is sent with each sales order posted as the XML of a WMSOrderSaleQueue.
    /// </summary>
    public class WMSBreezeAPI
    {
        /// <summary>
        /// Path under the API address that opens a session.
        /// </summary>
        public const string API_SESSION_PATH = "session";

        /// <summary>
        /// Path under the API address that takes sales orders.
        /// </summary>
        public const string API_ORDER_SALE_PATH = "orders/sale";

        /// <summary>
        /// Makes a value safe to place in the order XML: null becomes an empty string (so its element is still
        /// written) and characters that XML 1.0 does not allow are removed. Markup characters are left for the
        /// XML serializer to encode.
        /// </summary>
        public static string escapeXMLValue(string value)
        {
            if (value == null)
            {
                return "";
            }

            StringBuilder escapedValue = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                // A surrogate pair is kept whole; a lone surrogate is dropped.
                if (Char.IsHighSurrogate(value[i]) && i + 1 < value.Length && Char.IsLowSurrogate(value[i + 1]))
                {
                    escapedValue.Append(value[i]).Append(value[i + 1]);
                    i++;
                }
                else if (XmlConvert.IsXmlChar(value[i]))
                {
                    escapedValue.Append(value[i]);
                }
            }
            return escapedValue.ToString();
        }

        /// <summary>
        /// Opens a session with the API. On success the result status is RESULT_SUCCESS and its message holds the
        /// value of the Cookie header to send with later calls.
        /// </summary>
        public static WebResultHTTPResponse createAPISession(string apiURIAddress, string apiUsername, string apiPassword)
        {
            WebResultHTTPResponse result = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING, "Unable to create a session with the Welbedex Warehouse Management System API.");

            string requestBody = "username=" + HttpUtility.UrlEncode(apiUsername) + "&password=" + HttpUtility.UrlEncode(apiPassword);
            HttpWebResponse response = sendRequest(getAPIURL(apiURIAddress, API_SESSION_PATH), "application/x-www-form-urlencoded", Encoding.UTF8.GetBytes(requestBody), null, null, null, result);

            if (response != null)
            {
                using (response)
                {
                    // Only the name=value part of each cookie goes back to the API.
                    StringBuilder cookieHeader = new StringBuilder();
                    foreach (Cookie cookie in response.Cookies)
                    {
                        cookieHeader.Append(cookieHeader.Length > 0 ? "; " : "").Append(cookie.Name).Append("=").Append(cookie.Value);
                    }

                    if (cookieHeader.Length > 0)
                    {
                        result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                        result.message = cookieHeader.ToString();
                    }
                    else
                    {
                        result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        result.message = "The Welbedex Warehouse Management System API did not return a session cookie.";
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Posts a sales order to the API as XML within the session given by its cookie header. The import mode is
        /// passed to the API as the importMode query parameter. On success the result status is RESULT_SUCCESS and
        /// responseBodyRaw holds the API's answer.
        /// </summary>
        public static WebResultHTTPResponse submitOrderSale(string apiURIAddress, string apiUsername, string apiPassword, string sessionCookieHeader, string importMode, WMSOrderSaleQueue orderSaleQueue)
        {
            WebResultHTTPResponse result = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to submit the sales order to the Welbedex Warehouse Management System API.");

            byte[] orderXML;
            try
            {
                orderXML = serializeOrderSale(orderSaleQueue);
            }
            catch (Exception e)
            {
                result.message = "Unable to build the sales order XML. " + e.Message;
                return result;
            }

            string orderURL = getAPIURL(apiURIAddress, API_ORDER_SALE_PATH) + "?importMode=" + HttpUtility.UrlEncode(importMode ?? "");
            HttpWebResponse response = sendRequest(orderURL, "application/xml; charset=utf-8", orderXML, sessionCookieHeader, apiUsername, apiPassword, result);

            if (response != null)
            {
                using (response)
                {
                    result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    result.message = "The sales order was accepted by the Welbedex Warehouse Management System API. " + result.responseBodyRaw;
                }
            }

            return result;
        }

        /// <summary>
        /// Writes the order as UTF-8 XML, with a NewDataSet root and no namespace declarations.
        /// </summary>
        public static byte[] serializeOrderSale(WMSOrderSaleQueue orderSaleQueue)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(WMSOrderSaleQueue));
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            namespaces.Add("", "");

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(false);
            settings.Indent = true;

            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    serializer.Serialize(writer, orderSaleQueue, namespaces);
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Joins the API address and a path with a single slash.
        /// </summary>
        private static string getAPIURL(string apiURIAddress, string path)
        {
            return (apiURIAddress ?? "").TrimEnd('/') + "/" + path;
        }

        /// <summary>
        /// POSTs the body and reads the answer into result.responseBodyRaw. Returns the response when the API
        /// answered with a 2xx status; otherwise sets the result's status and message and returns null.
        /// </summary>
        private static HttpWebResponse sendRequest(string url, string contentType, byte[] body, string cookieHeader, string apiUsername, string apiPassword, WebResultHTTPResponse result)
        {
            HttpWebResponse response = null;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = contentType;
                request.UserAgent = ConnectorHostConfig.CONNECTOR_HTTP_USER_AGENT;
                // A cookie container would replace the Cookie header, so it is only used to read the session's cookies.
                if (!String.IsNullOrEmpty(cookieHeader))
                {
                    request.Headers[HttpRequestHeader.Cookie] = cookieHeader;
                }
                else
                {
                    request.CookieContainer = new CookieContainer();
                }
                if (apiUsername != null)
                {
                    request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(apiUsername + ":" + (apiPassword ?? "")));
                }
                request.ContentLength = body.Length;
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(body, 0, body.Length);
                }

                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                response = e.Response as HttpWebResponse;
                if (response == null)
                {
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                    result.message = "Unable to reach the Welbedex Warehouse Management System API at " + url + ". " + e.Message;
                    MessageLogEvent.addMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, "Unable to reach the Welbedex Warehouse Management System API.", url + " " + e.Message, MessageLogEvent.ERROR);
                    return null;
                }
            }
            catch (Exception e)
            {
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                result.message = "Unable to send the request to the Welbedex Warehouse Management System API. " + e.Message;
                return null;
            }

            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                result.responseBodyRaw = reader.ReadToEnd();
            }

            int statusCode = (int)response.StatusCode;
            if (statusCode >= 200 && statusCode < 300)
            {
                return response;
            }

            // 401 and 403 mean the API user's credentials or session were refused.
            result.resultStatus = (statusCode == 401 || statusCode == 403) ? WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS : WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
            result.message = "The Welbedex Warehouse Management System API answered with HTTP " + statusCode + ": " + result.responseBodyRaw;
            MessageLogEvent.addMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, "The Welbedex Warehouse Management System API refused the request.", url + " HTTP " + statusCode + ": " + result.responseBodyRaw, MessageLogEvent.WARNING);
            response.Close();
            return null;
        }
    }
}
