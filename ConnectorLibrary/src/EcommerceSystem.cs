using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using EcommerceStandardsDocuments;

namespace ConnectorLibrary
{
    /// <summary>
    /// The base of every ecommerce system that an adaptor's data is exported to. Each adaptor holds one instance of each
    /// system, keyed by the system's ECOMMERCE_SYSTEM_ID_* value.
    /// </summary>
    public abstract class EcommerceSystem
    {
        public const int ECOMMERCE_SYSTEM_ID_SYSAVIK = 1;
        public const int ECOMMERCE_SYSTEM_ID_SQUIZZ = 2;
        public const int ECOMMERCE_SYSTEM_ID_ESD_DATA_SET = 3;
        public const int ECOMMERCE_SYSTEM_ID_ESD_JSON_FILE = 4;

        /// <summary>
        /// The codes documents use to name an ecommerce system. A code's index is the system's ID; index 0 stands for an
        /// unknown system.
        /// </summary>
        public static readonly String[] ECOMMERCE_SYSTEM_CODES = new String[] { "", "SYSAVIK", "SQUIZZ", "ESD_DATA_SET", "ESD_JSON_FILE" };

        /// <summary>
        /// Image file extensions that can be exported, upper-cased.
        /// </summary>
        public static readonly String[] VALID_IMAGE_FILE_EXTENSIONS = new String[] { "JPG", "JPEG", "GIF", "GIFF", "PNG" };

        private const int IMAGE_DOWNLOAD_TIMEOUT_SECONDS = 300;

        // ======================================================================================================================
        // Functions each ecommerce system provides
        // ======================================================================================================================

        /// <summary>
        /// Checks that the system can be reached with a valid session, creating the session when needed.
        /// </summary>
        public abstract WebResultHTTPResponse checkCreateServerSession();

        public abstract WebResultHTTPResponse uploadESDocument(Adaptor adaptor, object ESDocument, int timeoutSeconds, int totalRecords, String esDocumentType, bool alwaysFileStreamDocument, int connectorESDDataSetID, String dataTransferMode, String dataExportFilePath);

        public abstract WebResultHTTPResponse uploadESDocument(Adaptor adaptor, object ESDocument, int timeoutSeconds, int totalRecords, String esDocumentType, bool alwaysFileStreamDocument);

        public abstract WebResultHTTPResponse uploadProductImagesToServer(Adaptor adaptor, ESDocumentImage productImages, String adaptorKey, String dataTransferMode);

        public abstract WebResultHTTPResponse uploadProductAttachmentsToServer(Adaptor adaptor, ESDocumentAttachment productAttachments, String adaptorKey, String dataTransferMode);

        public abstract WebResultHTTPResponse uploadCategoryImagesToServer(Adaptor adaptor, ESDocumentImage imageESD, String adaptorKey, String dataTransferMode);

        public abstract WebResultHTTPResponse uploadCategoryTreeImagesToServer(Adaptor adaptor, ESDocumentImage imageESD, String adaptorKey, String dataTransferMode);

        // ======================================================================================================================
        // Image functions
        // ======================================================================================================================

        /// <summary>
        /// Reads an image from a local file or an http(s) URL and returns its bytes, or null with errorMessage set. The
        /// image must be a jpg, gif or png no larger than imageMaxSizeBytes; above imageResizeBytes it is scaled down and
        /// returned as a jpg. outFileExtension is the given extension, or the one of the image's real format when the
        /// given one is empty or does not match it. imageMD5Hash is the hex MD5 hash of the returned bytes.
        /// </summary>
        public static byte[] prepareImage(String sourceFile, String fileName, String fileExtension, String adaptorKey, String keyRecordID, String recordTypeLabel, int imageMaxSizeBytes, int imageResizeBytes, out String mimeType, out String outFileExtension, out String errorMessage, out String imageMD5Hash)
        {
            byte[] imageBytes = null;

            mimeType = "";
            outFileExtension = fileExtension;
            errorMessage = "";
            imageMD5Hash = "";

            try
            {
                if (sourceFile.ToLower().StartsWith("http://") || sourceFile.ToLower().StartsWith("https://"))
                {
                    MessageLogEvent.addMessage("Accounting Connector", "Downloading " + recordTypeLabel + " image: " + sourceFile, "Adaptor key: " + adaptorKey + " Key " + recordTypeLabel + " ID:" + keyRecordID, MessageLogEvent.DEBUG);

                    HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(sourceFile);
                    webRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                    webRequest.Timeout = IMAGE_DOWNLOAD_TIMEOUT_SECONDS * 1000;
                    webRequest.UserAgent = ConnectorHostConfig.CONNECTOR_HTTP_USER_AGENT;
                    webRequest.Method = "GET";

                    using (HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse())
                    using (MemoryStream downloadedData = new MemoryStream())
                    {
                        webResponse.GetResponseStream().CopyTo(downloadedData);
                        imageBytes = downloadedData.ToArray();
                    }
                }
                else
                {
                    imageBytes = File.ReadAllBytes(sourceFile);
                }

                if (imageBytes.Length > imageMaxSizeBytes)
                {
                    throw new Exception("The image file is " + imageBytes.Length + " bytes, larger than the " + imageMaxSizeBytes + " bytes allowed.");
                }

                // The image's content decides its format, whatever its file name or content type says.
                using (MemoryStream imageData = new MemoryStream(imageBytes))
                using (Image image = Image.FromStream(imageData))
                {
                    String[] formatExtensions;
                    if (image.RawFormat.Equals(ImageFormat.Jpeg))
                    {
                        mimeType = "image/jpeg";
                        formatExtensions = new String[] { "jpg", "jpeg" };
                    }
                    else if (image.RawFormat.Equals(ImageFormat.Png))
                    {
                        mimeType = "image/png";
                        formatExtensions = new String[] { "png" };
                    }
                    else if (image.RawFormat.Equals(ImageFormat.Gif))
                    {
                        mimeType = "image/gif";
                        formatExtensions = new String[] { "gif", "giff" };
                    }
                    else
                    {
                        throw new Exception("The file is not a jpg, gif or png image.");
                    }

                    if (String.IsNullOrWhiteSpace(fileExtension) || !formatExtensions.Contains(fileExtension.ToLower()))
                    {
                        outFileExtension = formatExtensions[0];
                    }

                    if (imageBytes.Length > imageResizeBytes)
                    {
                        MessageLogEvent.addMessage("Accounting Connector", recordTypeLabel + " image: " + fileName + "." + outFileExtension + " is being resized to under " + imageResizeBytes + " bytes.", "Adaptor key: " + adaptorKey + " Key " + recordTypeLabel + " ID:" + keyRecordID, MessageLogEvent.DEBUG);

                        imageBytes = resizeImage(image, imageResizeBytes);
                        mimeType = "image/jpeg";
                        outFileExtension = "jpg";
                    }
                }

                using (MD5 md5 = MD5.Create())
                {
                    imageMD5Hash = BitConverter.ToString(md5.ComputeHash(imageBytes)).Replace("-", "").ToLower();
                }
            }
            catch (Exception ex)
            {
                imageBytes = null;
                errorMessage = "could not be read or prepared for the upload. Error: " + ex.Message;
            }

            return imageBytes;
        }

        /// <summary>
        /// Scales the image down in steps of 80% of its width and height, on a white background, until its jpg encoding
        /// is no larger than maxSizeBytes, and returns that encoding.
        /// </summary>
        private static byte[] resizeImage(Image image, int maxSizeBytes)
        {
            byte[] resizedBytes = null;
            double scale = 1.0;
            int width = image.Width;
            int height = image.Height;

            do
            {
                scale = scale * 0.8;
                width = Math.Max(1, (int)(image.Width * scale));
                height = Math.Max(1, (int)(image.Height * scale));

                using (Bitmap resizedImage = new Bitmap(width, height))
                {
                    using (Graphics graphics = Graphics.FromImage(resizedImage))
                    {
                        graphics.Clear(Color.White);
                        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        graphics.DrawImage(image, 0, 0, width, height);
                    }

                    using (MemoryStream resizedData = new MemoryStream())
                    {
                        resizedImage.Save(resizedData, ImageFormat.Jpeg);
                        resizedBytes = resizedData.ToArray();
                    }
                }
            }
            while (resizedBytes.Length > maxSizeBytes && (width > 1 || height > 1));

            return resizedBytes;
        }
    }
}
