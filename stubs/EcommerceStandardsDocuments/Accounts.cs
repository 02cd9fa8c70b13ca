// Stand-in for the ecommerce document library: written from the callers in this repository only.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EcommerceStandardsDocuments
{
    [DataContract]
    public class ESDRecordContact : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCurrencyExchangeRate : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCustomerAccount : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCustomerAccountAddress : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCustomerAccountContract : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCustomerAccountEnquiryBackOrder : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCustomerAccountEnquiryBackOrderLine : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCustomerAccountEnquiryCredit : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCustomerAccountEnquiryCreditLine : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCustomerAccountEnquiryInvoice : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCustomerAccountEnquiryInvoiceLine : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCustomerAccountEnquiryOrderSale : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCustomerAccountEnquiryOrderSaleLine : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCustomerAccountEnquiryPayment : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCustomerAccountEnquiryPaymentLine : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCustomerAccountEnquiryProductPrice : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCustomerAccountEnquiryQuote : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCustomerAccountEnquiryQuoteLine : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCustomerAccountEnquiryTransaction : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordGeneralLedgerAccount : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordPaymentType : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordPurchaser : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordSalesRep : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordSupplierAccount : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordSupplierAccountAddress : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordSupplierAccountEnquiryOrderPurchase : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordSupplierAccountEnquiryOrderPurchaseLine : ESDRecord
    {
    }

    [DataContract]
    public class ESDocumentCurrencyExchangeRate : ESDocument
    {
        [DataMember] public ESDRecordCurrencyExchangeRate[] dataRecords;

        public ESDocumentCurrencyExchangeRate() { }

        public ESDocumentCurrencyExchangeRate(int resultStatus, string message, ESDRecordCurrencyExchangeRate[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentCustomerAccount : ESDocument
    {
        [DataMember] public ESDRecordCustomerAccount[] dataRecords;

        public ESDocumentCustomerAccount() { }

        public ESDocumentCustomerAccount(int resultStatus, string message, ESDRecordCustomerAccount[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentCustomerAccountAddress : ESDocument
    {
        [DataMember] public ESDRecordCustomerAccountAddress[] dataRecords;

        public ESDocumentCustomerAccountAddress() { }

        public ESDocumentCustomerAccountAddress(int resultStatus, string message, ESDRecordCustomerAccountAddress[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentCustomerAccountContact : ESDocument
    {
        [DataMember] public ESDRecordContact[] dataRecords;

        public ESDocumentCustomerAccountContact() { }

        public ESDocumentCustomerAccountContact(int resultStatus, string message, ESDRecordContact[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentCustomerAccountContract : ESDocument
    {
        [DataMember] public ESDRecordCustomerAccountContract[] dataRecords;

        public ESDocumentCustomerAccountContract() { }

        public ESDocumentCustomerAccountContract(int resultStatus, string message, ESDRecordCustomerAccountContract[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentCustomerAccountEnquiryProductPrice : ESDocument
    {
        [DataMember] public ESDRecordCustomerAccountEnquiryProductPrice[] dataRecords;

        public ESDocumentCustomerAccountEnquiryProductPrice() { }

        public ESDocumentCustomerAccountEnquiryProductPrice(int resultStatus, string message, ESDRecordCustomerAccountEnquiryProductPrice[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentGeneralLedgerAccount : ESDocument
    {
        [DataMember] public ESDRecordGeneralLedgerAccount[] dataRecords;

        public ESDocumentGeneralLedgerAccount() { }

        public ESDocumentGeneralLedgerAccount(int resultStatus, string message, ESDRecordGeneralLedgerAccount[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentLocationContact : ESDocument
    {
        [DataMember] public ESDRecordContact[] dataRecords;

        public ESDocumentLocationContact() { }

        public ESDocumentLocationContact(int resultStatus, string message, ESDRecordContact[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentPaymentType : ESDocument
    {
        [DataMember] public ESDRecordPaymentType[] dataRecords;

        public ESDocumentPaymentType() { }

        public ESDocumentPaymentType(int resultStatus, string message, ESDRecordPaymentType[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentPurchaser : ESDocument
    {
        [DataMember] public ESDRecordPurchaser[] dataRecords;

        public ESDocumentPurchaser() { }

        public ESDocumentPurchaser(int resultStatus, string message, ESDRecordPurchaser[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentSalesRep : ESDocument
    {
        [DataMember] public ESDRecordSalesRep[] dataRecords;

        public ESDocumentSalesRep() { }

        public ESDocumentSalesRep(int resultStatus, string message, ESDRecordSalesRep[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentSupplierAccount : ESDocument
    {
        [DataMember] public ESDRecordSupplierAccount[] dataRecords;

        public ESDocumentSupplierAccount() { }

        public ESDocumentSupplierAccount(int resultStatus, string message, ESDRecordSupplierAccount[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentSupplierAccountAddress : ESDocument
    {
        [DataMember] public ESDRecordSupplierAccountAddress[] dataRecords;

        public ESDocumentSupplierAccountAddress() { }

        public ESDocumentSupplierAccountAddress(int resultStatus, string message, ESDRecordSupplierAccountAddress[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentSupplierAccountContact : ESDocument
    {
        [DataMember] public ESDRecordContact[] dataRecords;

        public ESDocumentSupplierAccountContact() { }

        public ESDocumentSupplierAccountContact(int resultStatus, string message, ESDRecordContact[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }
}
