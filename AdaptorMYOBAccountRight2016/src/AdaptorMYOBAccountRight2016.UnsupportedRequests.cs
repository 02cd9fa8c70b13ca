/*
 * Answers location, sales order, product attribute and product combination export requests, and
 * document conversion, document export and routine requests, with failure or empty results,
 * reading no data from any source. Each of the four get methods builds an error document with
 * empty record arrays and a null final argument, passing its data type label to
 * setDataExportMessage. None of these methods touches shared state, so they can be called in any
 * order.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Windows.Forms;
using System.Web;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System.Data.SQLite;

namespace AdaptorMYOBAccountRight2016
{
    public partial class AdaptorMYOBAccountRight2016 : Adaptor
    {

        public override ESDocumentLocation getLocations()
        {
            // The document returned is the one built next, with message code 1 and the
            // not-supported text; this first one, with code 5 and an empty message, is replaced
            // straight away.
            ESDocumentLocation returnDocument = new ESDocumentLocation(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Location", 5, ""), new ESDRecordLocation[0], null);

            // Callers receive status RESULT_ERROR_UNKNOWN and zero location records.
            returnDocument = new ESDocumentLocation(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Location", 1, "Adaptor does not support exporting data."), new ESDRecordLocation[0], null);
            return returnDocument;
        }

        /// <summary>
        /// ecommerceSystemID is not read, so every call gets the same empty sales order document.
        /// </summary>
        public override ESDocumentOrderSale getOrderSales(int ecommerceSystemID)
        {
            ESDocumentOrderSale returnDocument = new ESDocumentOrderSale(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sales Orders", 5, ""), new ESDRecordOrderSale[0], null);

            returnDocument = new ESDocumentOrderSale(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sales Orders", 1, "Adaptor does not support exporting data."), new ESDRecordOrderSale[0], null);
            return returnDocument;
        }



        /// <summary>
        /// Ignores both the raw body and the request parameters and returns a zero-length stream,
        /// so callers get an empty, non-null stream.
        /// </summary>
        public override MemoryStream convertDocument(Stream rawDocumentBody, Dictionary<string, string> requestParams)
        {
            return new MemoryStream(new byte[0]);
        }

        public override WebResult exportDocument()
        {
            // Reports the connector-processing error code, whereas the get methods in this class
            // report RESULT_ERROR_UNKNOWN.
            return new WebResult(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to export any documents");
        }

        public override ESDocumentAttribute getProductAttributes()
        {
            ESDocumentAttribute returnDocument = new ESDocumentAttribute(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Attribute", 5, ""), new ESDRecordAttributeProfile[0], new ESDRecordAttributeValue[0], null);

            // Both the attribute profile array and the attribute value array are empty.
            returnDocument = new ESDocumentAttribute(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Attribute", 1, "Adaptor does not support exporting data."), new ESDRecordAttributeProfile[0], new ESDRecordAttributeValue[0], null);
            return returnDocument;
        }

        public override ESDocumentProductCombination getProductCombinations()
        {
            ESDocumentProductCombination returnDocument = new ESDocumentProductCombination(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Combination", 5, ""), new ESDRecordProductCombinationParent[0], new ESDRecordCombinationProfile[0], null);

            // Both the combination parent array and the combination profile array are empty.
            returnDocument = new ESDocumentProductCombination(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Combination", 1, "Adaptor does not support exporting data."), new ESDRecordProductCombinationParent[0], new ESDRecordCombinationProfile[0], null);
            return returnDocument;
        }

        /// <summary>
        /// adaptorRoutineID is never checked, so every routine request gets the same failure
        /// result.
        /// </summary>
        public override WebResult runRoutine(int adaptorRoutineID)
        {

            WebResult returnResult = new WebResult();
            returnResult.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
            returnResult.message = "The adaptor routine was not found or could not be run.";

            // Logged at DEBUG level, and the entry does not include the requested routine ID.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to run a routine for MYOBAccountRight2016 Connector adaptor.", "", MessageLogEvent.DEBUG);
            return returnResult;
        }


    }
}
