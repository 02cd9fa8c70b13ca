using System.Collections.Generic;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace ConnectorTests
{
    /// <summary>
    /// An adaptor for the host's own tests, loaded by the host from this DLL like any other adaptor: it exports one
    /// product and accepts any sales order whose customer account exists.
    /// </summary>
    public class TestAdaptor : Adaptor
    {
        public TestAdaptor(int connectorAdaptorID, string connectorKey)
        {
            this.connectorAdaptorID = connectorAdaptorID;
            this.connectorKey = connectorKey;
        }

        public override string getAdaptorProperty(string propertyName)
        {
            return propertyName == "OrdersImportAutomatically" ? "Y" : "";
        }

        public override ESDocumentProduct getProducts()
        {
            ESDRecordProduct product = new ESDRecordProduct { keyProductID = "1", productCode = "PROD-" + connectorKey, name = "Test product" };
            return new ESDocumentProduct(WebResultConstants.RESULT_SUCCESS, "", new[] { product }, new Dictionary<string, string> { { "dataFields", "keyProductID,productCode,name" } });
        }

        public override ESDocument importOrderSale(ESDRecordOrderSale orderSale)
        {
            bool known = orderSale.customerAccountCode == "ACC1";
            return new ESDocument(known ? WebResultConstants.RESULT_SUCCESS : WebResultConstants.RESULT_ERROR_DATA_SOURCE_INVALID_DATA, known ? "imported" : "unknown customer account");
        }
    }
}
