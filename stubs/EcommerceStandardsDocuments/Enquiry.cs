// Stand-in for the ecommerce document library: written from the callers in this repository only.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EcommerceStandardsDocuments
{
    /// <summary>
    /// The records of a customer account enquiry: one array per record type, the one asked for
    /// (RECORD_TYPE_*) filled. Line types (RECORD_LINE_TYPE_*) tell what a record line holds.
    /// </summary>
    [DataContract]
    public class ESDocumentCustomerAccountEnquiry : ESDocument
    {
        public const string RECORD_TYPE_BACKORDER = "BACKORDER";
        public const string RECORD_TYPE_CREDIT = "CREDIT";
        public const string RECORD_TYPE_INVOICE = "INVOICE";
        public const string RECORD_TYPE_ORDER_PURCHASE = "ORDER_PURCHASE";
        public const string RECORD_TYPE_ORDER_SALE = "ORDER_SALE";
        public const string RECORD_TYPE_PAYMENT = "PAYMENT";
        public const string RECORD_TYPE_QUOTE = "QUOTE";
        public const string RECORD_TYPE_TRANSACTION = "TRANSACTION";

        /// <summary>A line of a product (item).</summary>
        public const string RECORD_LINE_TYPE_ITEM = "ITEM";
        /// <summary>A line of text only.</summary>
        public const string RECORD_LINE_TYPE_TEXT = "TEXT";
        /// <summary>A line that refers to an invoice (payment and credit lines); same value as RECORD_TYPE_INVOICE.</summary>
        public const string RECORD_LINE_TYPE_INVOICE = "INVOICE";
        /// <summary>A line that refers to a sales order; callers also compare a record type with it, so it has RECORD_TYPE_ORDER_SALE's value.</summary>
        public const string RECORD_LINE_TYPE_ORDER_SALE = "ORDER_SALE";

        [DataMember] public ESDRecordCustomerAccountEnquiryBackOrder[] backOrderRecords;
        [DataMember] public ESDRecordCustomerAccountEnquiryCredit[] creditRecords;
        [DataMember] public ESDRecordCustomerAccountEnquiryInvoice[] invoiceRecords;
        [DataMember] public ESDRecordCustomerAccountEnquiryOrderSale[] orderSaleRecords;
        [DataMember] public ESDRecordCustomerAccountEnquiryPayment[] paymentRecords;
        [DataMember] public ESDRecordCustomerAccountEnquiryQuote[] quoteRecords;
        [DataMember] public ESDRecordCustomerAccountEnquiryTransaction[] transactionRecords;

        public ESDocumentCustomerAccountEnquiry() { }

        public ESDocumentCustomerAccountEnquiry(int resultStatus, string message) : base(resultStatus, message)
        {
        }

        public ESDocumentCustomerAccountEnquiry(int resultStatus, string message, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.configs = configs;
        }
    }

    /// <summary>The lines of a customer account enquiry line report: one array per record type.</summary>
    [DataContract]
    public class ESDocumentCustomerAccountEnquiryLine : ESDocument
    {
        [DataMember] public ESDRecordCustomerAccountEnquiryBackOrderLine[] backOrderLineRecords;
        [DataMember] public ESDRecordCustomerAccountEnquiryCreditLine[] creditLineRecords;
        [DataMember] public ESDRecordCustomerAccountEnquiryInvoiceLine[] invoiceLineRecords;
        [DataMember] public ESDRecordCustomerAccountEnquiryOrderSaleLine[] orderSaleLineRecords;
        [DataMember] public ESDRecordCustomerAccountEnquiryPaymentLine[] paymentLineRecords;

        public ESDocumentCustomerAccountEnquiryLine() { }

        public ESDocumentCustomerAccountEnquiryLine(int resultStatus, string message) : base(resultStatus, message)
        {
        }

        public ESDocumentCustomerAccountEnquiryLine(int resultStatus, string message, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.configs = configs;
        }
    }

    /// <summary>The records of a supplier account enquiry (purchase orders).</summary>
    [DataContract]
    public class ESDocumentSupplierAccountEnquiry : ESDocument
    {
        [DataMember] public ESDRecordSupplierAccountEnquiryOrderPurchase[] orderPurchaseRecords;

        public ESDocumentSupplierAccountEnquiry() { }

        public ESDocumentSupplierAccountEnquiry(int resultStatus, string message) : base(resultStatus, message)
        {
        }

        public ESDocumentSupplierAccountEnquiry(int resultStatus, string message, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.configs = configs;
        }
    }
}
