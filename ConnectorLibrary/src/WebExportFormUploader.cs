/*
 * Builds a multipart/form-data body in memory from named values, then posts it to a URL and
 * returns the server's response. Values that are FileParameter instances become file parts with a
 * file name and content type, and any other value is sent as UTF-8 text. The whole body is
 * buffered first so its length is known before the request stream opens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace ConnectorLibrary
{
    /// <summary>
    /// Posts form fields and files to a web server as multipart/form-data.
    /// </summary>
    public static class WebExportFormUploader
    {
        /// <summary>
        /// A file to post: its content, file name and content type.
        /// </summary>
        public class FileParameter
        {
            public byte[] File;
            public string FileName;
            public string ContentType;

            public FileParameter(byte[] file, string fileName, string contentType)
            {
                File = file;
                FileName = fileName;
                ContentType = contentType;
            }
        }

        /// <summary>
        /// Posts the parameters (FileParameter values as files, anything else as text fields) and returns the response.
        /// </summary>
        public static HttpWebResponse MultipartFormDataPost(string postUrl, string userAgent, Dictionary<string, object> postParameters, int timeoutMilliseconds)
        {
            // A new GUID in "N" format (32 hex digits) makes the boundary unlikely to appear
            // inside any part's content.
            string boundary = "----------" + Guid.NewGuid().ToString("N");
            MemoryStream formData = new MemoryStream();
            Encoding encoding = Encoding.UTF8;
            foreach (KeyValuePair<string, object> parameter in postParameters)
            {
                FileParameter fileParameter = parameter.Value as FileParameter;
                string header = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + parameter.Key + "\"";
                // A file part with a null ContentType is sent as application/octet-stream; a text
                // part gets only the blank line that ends its headers.
                header += fileParameter != null ? "; filename=\"" + fileParameter.FileName + "\"\r\nContent-Type: " + (fileParameter.ContentType ?? "application/octet-stream") + "\r\n\r\n" : "\r\n\r\n";
                byte[] headerBytes = encoding.GetBytes(header);
                formData.Write(headerBytes, 0, headerBytes.Length);
                // Convert.ToString turns a null value into an empty string, so a null text field
                // posts as empty.
                byte[] content = fileParameter != null ? fileParameter.File : encoding.GetBytes(Convert.ToString(parameter.Value));
                formData.Write(content, 0, content.Length);
                formData.Write(encoding.GetBytes("\r\n"), 0, 2);
            }
            // The closing boundary ends with two extra hyphens, which marks the end of the body.
            byte[] footer = encoding.GetBytes("--" + boundary + "--\r\n");
            formData.Write(footer, 0, footer.Length);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(postUrl);
            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.UserAgent = userAgent;
            request.Timeout = timeoutMilliseconds;
            request.ContentLength = formData.Length;
            using (Stream requestStream = request.GetRequestStream())
            {
                // Writing left the buffer at its end, so it is rewound; otherwise CopyTo would
                // send nothing.
                formData.Position = 0;
                formData.CopyTo(requestStream);
            }
            // GetResponse throws a WebException for error status codes, and the caller owns the
            // returned response.
            return (HttpWebResponse)request.GetResponse();
        }
    }
}
