// Stand-in for the ecommerce document library: written from the callers in this repository only.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EcommerceStandardsDocuments
{
    [DataContract]
    public class ESDRecordAccountPaymentSurcharge : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordAccountPaymentSurchargeTax : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCustomerAccountPayment : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCustomerAccountPaymentRecord : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCustomerInvoice : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCustomerInvoiceLine : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordInvoiceLineAttribute : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordInvoiceLineAttributeProfile : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordInvoiceLineTax : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordInvoicePayment : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordInvoiceSurcharge : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordOrderLineAttribute : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordOrderLineAttributeProfile : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordOrderLineTax : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordOrderPayment : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordOrderProductDelivery : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordOrderPurchase : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordOrderPurchaseLine : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordOrderSale : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordOrderSaleLine : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordOrderSurcharge : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordSupplierInvoice : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordSupplierInvoiceLine : ESDRecord
    {
    }

    [DataContract]
    public class ESDocumentCustomerAccountPayment : ESDocument
    {
        [DataMember] public ESDRecordCustomerAccountPayment[] dataRecords;

        public ESDocumentCustomerAccountPayment() { }

        public ESDocumentCustomerAccountPayment(int resultStatus, string message, ESDRecordCustomerAccountPayment[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentCustomerInvoice : ESDocument
    {
        [DataMember] public ESDRecordCustomerInvoice[] dataRecords;

        public ESDocumentCustomerInvoice() { }

        public ESDocumentCustomerInvoice(int resultStatus, string message, ESDRecordCustomerInvoice[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentOrderPurchase : ESDocument
    {
        [DataMember] public ESDRecordOrderPurchase[] dataRecords;

        public ESDocumentOrderPurchase() { }

        public ESDocumentOrderPurchase(int resultStatus, string message, ESDRecordOrderPurchase[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentOrderSale : ESDocument
    {
        [DataMember] public ESDRecordOrderSale[] dataRecords;

        public ESDocumentOrderSale() { }

        public ESDocumentOrderSale(int resultStatus, string message, ESDRecordOrderSale[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentSupplierInvoice : ESDocument
    {
        [DataMember] public ESDRecordSupplierInvoice[] dataRecords;

        public ESDocumentSupplierInvoice() { }

        public ESDocumentSupplierInvoice(int resultStatus, string message, ESDRecordSupplierInvoice[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }
}
