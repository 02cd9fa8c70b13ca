// Stand-in for the ecommerce document library: written from the callers in this repository only.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EcommerceStandardsDocuments
{
    /// <summary>A surcharge charged on a customer account payment.</summary>
    [DataContract]
    public class ESDRecordAccountPaymentSurcharge : ESDRecord
    {
        [DataMember] public string internalID;
        [DataMember] public string keySurchargeID;
        [DataMember] public string language;
        [DataMember] public decimal priceExTax;
        [DataMember] public decimal priceIncTax;
        [DataMember] public decimal priceTax;
        [DataMember] public decimal priceUndiscountedExTax;
        [DataMember] public decimal priceUndiscountedIncTax;
        [DataMember] public decimal priceUndiscountedTax;
        [DataMember] public string surchargeCode;
        [DataMember] public string surchargeDescription;
        [DataMember] public string surchargeLabel;
        [DataMember] public List<ESDRecordAccountPaymentSurchargeTax> taxes = new List<ESDRecordAccountPaymentSurchargeTax>();
    }

    /// <summary>A tax charged on an account payment surcharge.</summary>
    [DataContract]
    public class ESDRecordAccountPaymentSurchargeTax : ESDRecord
    {
        [DataMember] public string internalID;
        [DataMember] public string keyTaxcodeID;
        [DataMember] public string language;
        [DataMember] public decimal priceTax;
        [DataMember] public decimal priceTotalTax;
        [DataMember] public decimal quantity;
        [DataMember] public decimal taxRate;
        [DataMember] public string taxcode;
        [DataMember] public string taxcodeLabel;
    }

    /// <summary>A payment that a customer account made, with the records (invoices, orders) it pays.</summary>
    [DataContract]
    public class ESDRecordCustomerAccountPayment : ESDRecord
    {
        public const string RECORD_TYPE_INVOICE = "INVOICE";

        [DataMember] public long creationDate;
        [DataMember] public string currencyCode;
        [DataMember] public string customerAccountCode;
        [DataMember] public string eCommerceSystemID;
        [DataMember] public string eCommerceUserID;
        [DataMember] public string eCommerceUserName;
        [DataMember] public string internalID;
        [DataMember] public string keyCustomerAccountID;
        [DataMember] public string keyCustomerAccountPaymentID;
        [DataMember] public string keyPaymentTypeID;
        [DataMember] public decimal paymentAmount;
        [DataMember] public string paymentCode;
        [DataMember] public long paymentDate;
        [DataMember] public string paymentID;
        [DataMember] public string paymentMethod;
        [DataMember] public string paymentReceipt;
        [DataMember] public List<ESDRecordCustomerAccountPaymentRecord> records = new List<ESDRecordCustomerAccountPaymentRecord>();
        [DataMember] public string referenceNumber;
        [DataMember] public List<ESDRecordAccountPaymentSurcharge> surcharges = new List<ESDRecordAccountPaymentSurcharge>();

        /// <summary>Also fills the defaults of the payment's records, as the sales order import fills its lines': the
        /// payment import fills only the payment's, and its records are stored as they are.</summary>
        public override void setDefaultValuesForNullMembers()
        {
            base.setDefaultValuesForNullMembers();
            records.ForEach(record => record.setDefaultValuesForNullMembers());
        }

    }

    /// <summary>A record (invoice, sales order) that a customer account payment pays, with the amount paid on it.</summary>
    [DataContract]
    public class ESDRecordCustomerAccountPaymentRecord : ESDRecord
    {
        [DataMember] public decimal amount;
        [DataMember] public string internalID;
        [DataMember] public string keyCustomerAccountPaymentRecordID;
        [DataMember] public string keyRecordID;
        [DataMember] public string recordID;
        [DataMember] public string recordType;
    }

    /// <summary>An invoice issued to a customer account.</summary>
    [DataContract]
    public class ESDRecordCustomerInvoice : ESDRecord
    {
        [DataMember] public string billingAddress1;
        [DataMember] public string billingAddress2;
        [DataMember] public string billingAddress3;
        [DataMember] public string billingContact;
        [DataMember] public string billingCountryName;
        [DataMember] public string billingPostcode;
        [DataMember] public string billingRegionName;
        [DataMember] public long createdDate;
        [DataMember] public string currencyISOCode;
        [DataMember] public string customerAccountCode;
        [DataMember] public string customerAccountName;
        [DataMember] public string[] customerAuthorityNumberLabels;
        [DataMember] public int[] customerAuthorityNumberTypes;
        [DataMember] public string[] customerAuthorityNumbers;
        [DataMember] public string customerInvoiceCode;
        [DataMember] public string customerInvoiceNumber;
        [DataMember] public string customerOrgName;
        [DataMember] public string customerPersonName;
        [DataMember] public string deliveryAddress1;
        [DataMember] public string deliveryAddress2;
        [DataMember] public string deliveryAddress3;
        [DataMember] public string deliveryCountryName;
        [DataMember] public string deliveryPostcode;
        [DataMember] public string deliveryRegionName;
        [DataMember] public long dispatchedDate;
        [DataMember] public string keyCustomerAccountID;
        [DataMember] public string keyCustomerInvoiceID;
        [DataMember] public string keySalesOrderID;
        [DataMember] public List<ESDRecordCustomerInvoiceLine> lines = new List<ESDRecordCustomerInvoiceLine>();
        [DataMember] public long modifiedDate;
        [DataMember] public string purchaseOrderNumber;
        [DataMember] public string purchaserSystemCode;
        [DataMember] public string purchaserSystemID;
        [DataMember] public string purchaserSystemName;
        [DataMember] public string salesOrderCode;
        [DataMember] public string salesOrderNumber;
        [DataMember] public string sellerSystemCode;
        [DataMember] public string sellerSystemID;
        [DataMember] public string sellerSystemName;
        [DataMember] public long sentDate;
        [DataMember] public int totalLines;
        [DataMember] public decimal totalPriceExTax;
        [DataMember] public decimal totalPriceIncTax;
        [DataMember] public int totalProducts;
        [DataMember] public decimal totalTax;

    }

    /// <summary>A line of a customer invoice.</summary>
    [DataContract]
    public class ESDRecordCustomerInvoiceLine : ESDRecord
    {
        [DataMember] public string UNSPSC;
        [DataMember] public string lineType;
        [DataMember] public decimal priceExTax;
        [DataMember] public decimal priceIncTax;
        [DataMember] public decimal priceTax;
        [DataMember] public decimal priceTotalExTax;
        [DataMember] public decimal priceTotalIncTax;
        [DataMember] public decimal priceTotalTax;
        [DataMember] public string productCode;
        [DataMember] public string productDescription;
        [DataMember] public string productName;
        [DataMember] public string purchaseOrderLineCode;
        [DataMember] public string purchaseOrderLineNumber;
        [DataMember] public string purchaseOrderProductCode;
        [DataMember] public decimal quantityBackordered;
        [DataMember] public decimal quantityDelivered;
        [DataMember] public decimal quantityInvoiced;
        [DataMember] public decimal quantityOrdered;
        [DataMember] public List<ESDRecordInvoiceLineTax> taxes = new List<ESDRecordInvoiceLineTax>();
        [DataMember] public string textDescription;
        [DataMember] public string unitName;

    }

    /// <summary>An attribute value of an invoice line.</summary>
    [DataContract]
    public class ESDRecordInvoiceLineAttribute : ESDRecord
    {
        [DataMember] public string attributeCode;
        [DataMember] public string attributeName;
        [DataMember] public string attributeValue;
        [DataMember] public string internalID;
        [DataMember] public string keyAttributeID;
    }

    /// <summary>An attribute profile of an invoice line with its attribute values.</summary>
    [DataContract]
    public class ESDRecordInvoiceLineAttributeProfile : ESDRecord
    {
        [DataMember] public string internalID;
        [DataMember] public string keyAttributeProfileID;
        [DataMember] public string profileCode;
        [DataMember] public string profileName;
        [DataMember] public List<ESDRecordInvoiceLineAttribute> values = new List<ESDRecordInvoiceLineAttribute>();
    }

    /// <summary>A tax charged on an invoice line or surcharge.</summary>
    [DataContract]
    public class ESDRecordInvoiceLineTax : ESDRecord
    {
        [DataMember] public string internalID;
        [DataMember] public string keyTaxcodeID;
        [DataMember] public string language;
        [DataMember] public decimal priceTax;
        [DataMember] public decimal priceTotalTax;
        [DataMember] public decimal quantity;
        [DataMember] public decimal taxRate;
        [DataMember] public string taxcode;
        [DataMember] public string taxcodeLabel;

    }

    /// <summary>A payment made against an invoice.</summary>
    [DataContract]
    public class ESDRecordInvoicePayment : ESDRecord
    {
        [DataMember] public string internalID;
        [DataMember] public decimal paymentAmount;
        [DataMember] public string paymentMethod;
        [DataMember] public string paymentProprietaryCode;
        [DataMember] public string paymentReceipt;

    }

    /// <summary>A surcharge charged on an invoice.</summary>
    [DataContract]
    public class ESDRecordInvoiceSurcharge : ESDRecord
    {
        [DataMember] public string internalID;
        [DataMember] public string keySurchargeID;
        [DataMember] public string language;
        [DataMember] public decimal priceExTax;
        [DataMember] public decimal priceIncTax;
        [DataMember] public decimal priceTax;
        [DataMember] public decimal priceUndiscountedExTax;
        [DataMember] public decimal priceUndiscountedIncTax;
        [DataMember] public decimal priceUndiscountedTax;
        [DataMember] public string surchargeCode;
        [DataMember] public string surchargeDescription;
        [DataMember] public string surchargeLabel;
        [DataMember] public List<ESDRecordInvoiceLineTax> taxes = new List<ESDRecordInvoiceLineTax>();

    }

    /// <summary>An attribute value chosen on an order line.</summary>
    [DataContract]
    public class ESDRecordOrderLineAttribute : ESDRecord
    {
        [DataMember] public string attributeCode;
        [DataMember] public string attributeName;
        [DataMember] public string attributeValue;
        [DataMember] public string internalID;
        [DataMember] public string keyAttributeID;
    }

    /// <summary>An attribute profile of an order line with its attribute values.</summary>
    [DataContract]
    public class ESDRecordOrderLineAttributeProfile : ESDRecord
    {
        [DataMember] public string internalID;
        [DataMember] public string keyAttributeProfileID;
        [DataMember] public string profileCode;
        [DataMember] public string profileName;
        [DataMember] public List<ESDRecordOrderLineAttribute> values = new List<ESDRecordOrderLineAttribute>();
    }

    /// <summary>A tax charged on an order line or surcharge.</summary>
    [DataContract]
    public class ESDRecordOrderLineTax : ESDRecord
    {
        [DataMember] public string internalID;
        [DataMember] public string keyTaxcodeID;
        [DataMember] public string language;
        [DataMember] public decimal priceTax;
        [DataMember] public decimal priceTotalTax;
        [DataMember] public decimal quantity;
        [DataMember] public decimal taxRate;
        [DataMember] public string taxcode;
        [DataMember] public string taxcodeLabel;
    }

    /// <summary>A payment made against an order.</summary>
    [DataContract]
    public class ESDRecordOrderPayment : ESDRecord
    {
        [DataMember] public string internalID;
        [DataMember] public string keyPaymentTypeID;
        [DataMember] public decimal paymentAmount;
        [DataMember] public string paymentMethod;
        [DataMember] public string paymentProprietaryCode;
        [DataMember] public string paymentReceipt;

    }

    /// <summary>A delivery (and its invoice) of an order line's product.</summary>
    [DataContract]
    public class ESDRecordOrderProductDelivery : ESDRecord
    {
        [DataMember] public string deliveryCode;
        [DataMember] public long deliveryDate;
        [DataMember] public string deliveryLineCode;
        [DataMember] public string internalID;
        [DataMember] public string invoiceCode;
        [DataMember] public string invoiceLineCode;
        [DataMember] public decimal quantity;
    }

    /// <summary>A purchase order: its supplier, billing and delivery details, totals, lines, surcharges and payments.</summary>
    [DataContract]
    public class ESDRecordOrderPurchase : ESDRecord
    {
        public const string PAYMENT_METHOD_ACCOUNT = "ACCOUNT";
        public const string PAYMENT_METHOD_CREDIT = "CREDIT";
        public const string PAYMENT_METHOD_DIRECTDEPOSIT = "DIRECTDEPOSIT";
        public const string PAYMENT_METHOD_PROPRIETARY = "PROPRIETARY";
        public const string PAYMENT_METHOD_QUOTE = "QUOTE";

        [DataMember] public decimal accountDiscountRate;
        [DataMember] public string accountTerritory;
        [DataMember] public string billingAddress1;
        [DataMember] public string billingAddress2;
        [DataMember] public string billingAddress3;
        [DataMember] public string billingContact;
        [DataMember] public string billingCountryCodeISO2;
        [DataMember] public string billingCountryCodeISO3;
        [DataMember] public string billingCountryName;
        [DataMember] public string billingDescription;
        [DataMember] public string billingEmail;
        [DataMember] public string billingFax;
        [DataMember] public string billingOrgName;
        [DataMember] public string billingPhone;
        [DataMember] public string billingPostcode;
        [DataMember] public string billingRegionName;
        [DataMember] public long createdDate;
        [DataMember] public string currencyISOCode;
        [DataMember] public string deliveryAddress1;
        [DataMember] public string deliveryAddress2;
        [DataMember] public string deliveryAddress3;
        [DataMember] public string deliveryContact;
        [DataMember] public string deliveryCountryCodeISO2;
        [DataMember] public string deliveryCountryCodeISO3;
        [DataMember] public string deliveryCountryName;
        [DataMember] public string deliveryDescription;
        [DataMember] public string deliveryEmail;
        [DataMember] public string deliveryFax;
        [DataMember] public string deliveryOrgName;
        [DataMember] public string deliveryPhone;
        [DataMember] public string deliveryPostcode;
        [DataMember] public string deliveryPurchaseOrderCode;
        [DataMember] public string deliveryRegionName;
        [DataMember] public long dispatchedDate;
        [DataMember] public string eCommerceSystemID;
        [DataMember] public string eCommerceUserID;
        [DataMember] public string eCommerceUserName;
        [DataMember] public string email;
        [DataMember] public string externalKeyLocationID;
        [DataMember] public string externalLocationCode;
        [DataMember] public string externalLocationName;
        [DataMember] public string freightCarrierAccountCode;
        [DataMember] public string freightCarrierCode;
        [DataMember] public string freightCarrierConsignCode;
        [DataMember] public string freightCarrierName;
        [DataMember] public string freightCarrierServiceCode;
        [DataMember] public string freightCarrierTrackingCode;
        [DataMember] public string freightSystemRefCode;
        [DataMember] public string instructions;
        [DataMember] public string internalID;
        [DataMember] public string[] invoiceNumbers;
        [DataMember] public string isDropship;
        [DataMember] public string isMultiLocation;
        [DataMember] public string isProductsDelivered;
        [DataMember] public string keyLocationID;
        [DataMember] public string keyPurchaseOrderID;
        [DataMember] public string keyPurchaserID;
        [DataMember] public string keySupplierAccountID;
        [DataMember] public List<ESDRecordOrderPurchaseLine> lines = new List<ESDRecordOrderPurchaseLine>();
        [DataMember] public string locationCode;
        [DataMember] public string locationName;
        [DataMember] public long modifiedDate;
        [DataMember] public decimal paymentAmount;
        [DataMember] public string paymentMethod;
        [DataMember] public string paymentProprietaryCode;
        [DataMember] public string paymentReceipt;
        [DataMember] public string paymentStatus;
        [DataMember] public List<ESDRecordOrderPayment> payments = new List<ESDRecordOrderPayment>();
        [DataMember] public long processedDate;
        [DataMember] public string purchaseOrderCode;
        [DataMember] public string purchaseOrderNumber;
        [DataMember] public string purchaserCode;
        [DataMember] public string purchaserIndividual;
        [DataMember] public string purchaserName;
        [DataMember] public string purchaserSystemCode;
        [DataMember] public string purchaserSystemID;
        [DataMember] public string purchaserSystemName;
        [DataMember] public long receivedDate;
        [DataMember] public string salesOrderNumber;
        [DataMember] public string sellerSystemCode;
        [DataMember] public string sellerSystemID;
        [DataMember] public string sellerSystemName;
        [DataMember] public long sentDate;
        [DataMember] public string shippingMethod;
        [DataMember] public string supplierAccountCode;
        [DataMember] public string supplierAccountName;
        [DataMember] public string[] supplierAuthorityNumberLabels;
        [DataMember] public int[] supplierAuthorityNumberTypes;
        [DataMember] public string[] supplierAuthorityNumbers;
        [DataMember] public string supplierEntity;
        [DataMember] public string supplierOrgName;
        [DataMember] public string supplierPersonName;
        [DataMember] public List<ESDRecordOrderSurcharge> surcharges = new List<ESDRecordOrderSurcharge>();
        [DataMember] public int totalDownloads;
        [DataMember] public int totalLabour;
        [DataMember] public int totalLines;
        [DataMember] public decimal totalPriceExTax;
        [DataMember] public decimal totalPriceIncTax;
        [DataMember] public decimal totalPriceUndiscountedExTax;
        [DataMember] public decimal totalPriceUndiscountedIncTax;
        [DataMember] public decimal totalPriceUndiscountedTax;
        [DataMember] public int totalProducts;
        [DataMember] public decimal totalSurchargeExTax;
        [DataMember] public decimal totalSurchargeIncTax;
        [DataMember] public int totalSurchargeItems;
        [DataMember] public decimal totalSurchargeTax;
        [DataMember] public decimal totalTax;
        [DataMember] public decimal totalVolume;
        [DataMember] public string totalVolumeMeasureCode;
        [DataMember] public decimal totalWeight;
        [DataMember] public string totalWeightMeasureCode;

    }

    /// <summary>A line of a purchase order.</summary>
    [DataContract]
    public class ESDRecordOrderPurchaseLine : ESDRecord
    {
        [DataMember] public string UNSPSC;
        [DataMember] public List<ESDRecordOrderLineAttributeProfile> attributes = new List<ESDRecordOrderLineAttributeProfile>();
        [DataMember] public decimal depth;
        [DataMember] public string depthUnitMeasureCode;
        [DataMember] public string downloadCode;
        [DataMember] public string downloadDescription;
        [DataMember] public string downloadName;
        [DataMember] public string entitySetPrice;
        [DataMember] public decimal height;
        [DataMember] public string heightUnitMeasureCode;
        [DataMember] public string internalID;
        [DataMember] public string isKitted;
        [DataMember] public string isPriceFree;
        [DataMember] public string isReserved;
        [DataMember] public string keyDownloadID;
        [DataMember] public string keyLabourID;
        [DataMember] public string keyLocationID;
        [DataMember] public string keyProductID;
        [DataMember] public string keySellUnitID;
        [DataMember] public string kittedProductSetPrice;
        [DataMember] public string labourCode;
        [DataMember] public string labourDescription;
        [DataMember] public string labourName;
        [DataMember] public string language;
        [DataMember] public string lineType;
        [DataMember] public string locationCode;
        [DataMember] public string locationName;
        [DataMember] public decimal priceExTax;
        [DataMember] public decimal priceIncTax;
        [DataMember] public string priceReferenceCode;
        [DataMember] public string priceReferenceType;
        [DataMember] public decimal priceTax;
        [DataMember] public decimal priceTotalExTax;
        [DataMember] public decimal priceTotalIncTax;
        [DataMember] public decimal priceTotalTax;
        [DataMember] public decimal priceTotalUndiscountedExTax;
        [DataMember] public decimal priceTotalUndiscountedIncTax;
        [DataMember] public decimal priceTotalUndiscountedTax;
        [DataMember] public decimal priceUndiscountedExTax;
        [DataMember] public decimal priceUndiscountedIncTax;
        [DataMember] public decimal priceUndiscountedTax;
        [DataMember] public string productCode;
        [DataMember] public List<ESDRecordOrderProductDelivery> productDeliveries = new List<ESDRecordOrderProductDelivery>();
        [DataMember] public string productDescription;
        [DataMember] public string productName;
        [DataMember] public decimal quantity;
        [DataMember] public string salesOrderDownloadCode;
        [DataMember] public string salesOrderLabourCode;
        [DataMember] public string salesOrderLineCode;
        [DataMember] public string salesOrderLineNumber;
        [DataMember] public string salesOrderProductCode;
        [DataMember] public decimal sellUnitBaseQuantity;
        [DataMember] public string supplierItemCode;
        [DataMember] public List<ESDRecordOrderLineTax> taxes = new List<ESDRecordOrderLineTax>();
        [DataMember] public string textDescription;
        [DataMember] public string unitName;
        [DataMember] public decimal volume;
        [DataMember] public string volumeUnitMeasureCode;
        [DataMember] public decimal weight;
        [DataMember] public string weightUnitMeasureCode;
        [DataMember] public decimal width;
        [DataMember] public string widthUnitMeasureCode;

    }

    /// <summary>A sales order: its customer, billing and delivery details, totals, lines, surcharges and payments.</summary>
    [DataContract]
    public class ESDRecordOrderSale : ESDRecord
    {
        public const string PAYMENT_METHOD_ACCOUNT = "ACCOUNT";
        public const string PAYMENT_METHOD_CASHONDELIVERY = "CASHONDELIVERY";
        public const string PAYMENT_METHOD_CREDIT = "CREDIT";
        public const string PAYMENT_METHOD_DIRECTDEPOSIT = "DIRECTDEPOSIT";
        public const string PAYMENT_METHOD_PROPRIETARY = "PROPRIETARY";
        public const string PAYMENT_METHOD_QUOTE = "QUOTE";
        public const string PAYMENT_STATUS_NONREQUIRED = "NONREQUIRED";

        /// <summary>A new sales order starts with "" text members, as the routines that build orders from files expect
        /// (a deserialised order skips this constructor and gets the defaults from setDefaultValuesForNullMembers).</summary>
        public ESDRecordOrderSale()
        {
            setDefaultValuesForNullMembers();
        }

        [DataMember] public decimal accountDiscountRate;
        [DataMember] public string accountTerritory;
        [DataMember] public string billingAddress1;
        [DataMember] public string billingAddress2;
        [DataMember] public string billingAddress3;
        [DataMember] public string billingContact;
        [DataMember] public string billingCountryCodeISO2;
        [DataMember] public string billingCountryCodeISO3;
        [DataMember] public string billingCountryName;
        [DataMember] public string billingDescription;
        [DataMember] public string billingEmail;
        [DataMember] public string billingFax;
        [DataMember] public string billingOrgName;
        [DataMember] public string billingPhone;
        [DataMember] public string billingPostcode;
        [DataMember] public string billingRegionName;
        [DataMember] public long createdDate;
        [DataMember] public string currencyISOCode;
        [DataMember] public string customerAccountCode;
        [DataMember] public string customerAccountName;
        [DataMember] public string[] customerAuthorityNumberLabels;
        [DataMember] public int[] customerAuthorityNumberTypes;
        [DataMember] public string[] customerAuthorityNumbers;
        [DataMember] public string customerEntity;
        [DataMember] public string customerOrgName;
        [DataMember] public string customerPersonName;
        [DataMember] public string deliveryAddress1;
        [DataMember] public string deliveryAddress2;
        [DataMember] public string deliveryAddress3;
        [DataMember] public string deliveryContact;
        [DataMember] public string deliveryCountryCodeISO2;
        [DataMember] public string deliveryCountryCodeISO3;
        [DataMember] public string deliveryCountryName;
        [DataMember] public string deliveryDescription;
        [DataMember] public string deliveryEmail;
        [DataMember] public string deliveryFax;
        [DataMember] public string deliveryOrgName;
        [DataMember] public string deliveryPhone;
        [DataMember] public string deliveryPostcode;
        [DataMember] public string deliveryPurchaseOrderCode;
        [DataMember] public string deliveryRegionName;
        [DataMember] public long dispatchedDate;
        [DataMember] public string eCommerceSystemID;
        [DataMember] public string eCommerceUserID;
        [DataMember] public string eCommerceUserName;
        [DataMember] public string email;
        [DataMember] public string externalKeyLocationID;
        [DataMember] public string externalLocationCode;
        [DataMember] public string externalLocationName;
        [DataMember] public string freightCarrierAccountCode;
        [DataMember] public string freightCarrierCode;
        [DataMember] public string freightCarrierConsignCode;
        [DataMember] public string freightCarrierName;
        [DataMember] public string freightCarrierServiceCode;
        [DataMember] public string freightCarrierTrackingCode;
        [DataMember] public string freightSystemRefCode;
        [DataMember] public string instructions;
        [DataMember] public string internalID;
        [DataMember] public string[] invoiceNumbers;
        [DataMember] public string isDropship;
        [DataMember] public string isMultiLocation;
        [DataMember] public string isProductsDelivered;
        [DataMember] public string keyCustomerAccountID;
        [DataMember] public string keyLocationID;
        [DataMember] public string keyPaymentTypeID;
        [DataMember] public string keySalesOrderID;
        [DataMember] public string keySalesRepID;
        [DataMember] public List<ESDRecordOrderSaleLine> lines = new List<ESDRecordOrderSaleLine>();
        [DataMember] public string locationCode;
        [DataMember] public string locationName;
        [DataMember] public long modifiedDate;
        [DataMember] public decimal paymentAmount;
        [DataMember] public string paymentMethod;
        [DataMember] public string paymentProprietaryCode;
        [DataMember] public string paymentReceipt;
        [DataMember] public string paymentStatus;
        [DataMember] public List<ESDRecordOrderPayment> payments = new List<ESDRecordOrderPayment>();
        [DataMember] public long processedDate;
        [DataMember] public string purchaseOrderNumber;
        [DataMember] public string purchaserSystemCode;
        [DataMember] public string purchaserSystemID;
        [DataMember] public string purchaserSystemName;
        [DataMember] public long receivedDate;
        [DataMember] public string salesOrderCode;
        [DataMember] public string salesOrderNumber;
        [DataMember] public string salesRepCode;
        [DataMember] public string salesRepIndividual;
        [DataMember] public string salesRepName;
        [DataMember] public string sellerSystemCode;
        [DataMember] public string sellerSystemID;
        [DataMember] public string sellerSystemName;
        [DataMember] public long sentDate;
        [DataMember] public string shippingMethod;
        [DataMember] public List<ESDRecordOrderSurcharge> surcharges = new List<ESDRecordOrderSurcharge>();
        [DataMember] public int totalDownloads;
        [DataMember] public int totalLabour;
        [DataMember] public int totalLines;
        [DataMember] public decimal totalPriceExTax;
        [DataMember] public decimal totalPriceIncTax;
        [DataMember] public decimal totalPriceUndiscountedExTax;
        [DataMember] public decimal totalPriceUndiscountedIncTax;
        [DataMember] public decimal totalPriceUndiscountedTax;
        [DataMember] public int totalProducts;
        [DataMember] public decimal totalSurchargeExTax;
        [DataMember] public decimal totalSurchargeIncTax;
        [DataMember] public int totalSurchargeItems;
        [DataMember] public decimal totalSurchargeTax;
        [DataMember] public decimal totalTax;
        [DataMember] public decimal totalVolume;
        [DataMember] public string totalVolumeMeasureCode;
        [DataMember] public decimal totalWeight;
        [DataMember] public string totalWeightMeasureCode;

    }

    /// <summary>A line of a sales order: a product, download, labour or text line.</summary>
    [DataContract]
    public class ESDRecordOrderSaleLine : ESDRecord
    {
        /// <summary>A new sales order line starts with "" text members, like a new sales order.</summary>
        public ESDRecordOrderSaleLine()
        {
            setDefaultValuesForNullMembers();
        }

        [DataMember] public string UNSPSC;
        [DataMember] public List<ESDRecordOrderLineAttributeProfile> attributes = new List<ESDRecordOrderLineAttributeProfile>();
        [DataMember] public decimal depth;
        [DataMember] public string depthUnitMeasureCode;
        [DataMember] public string downloadCode;
        [DataMember] public string downloadDescription;
        [DataMember] public string downloadName;
        [DataMember] public string entitySetPrice;
        [DataMember] public decimal height;
        [DataMember] public string heightUnitMeasureCode;
        [DataMember] public string internalID;
        [DataMember] public string isKitted;
        [DataMember] public string isPriceFree;
        [DataMember] public string isReserved;
        [DataMember] public string keyDownloadID;
        [DataMember] public string keyLabourID;
        [DataMember] public string keyLocationID;
        [DataMember] public string keyProductID;
        [DataMember] public string keySellUnitID;
        [DataMember] public string kittedProductSetPrice;
        [DataMember] public string labourCode;
        [DataMember] public string labourDescription;
        [DataMember] public string labourName;
        [DataMember] public string language;
        [DataMember] public string lineType;
        [DataMember] public string locationCode;
        [DataMember] public string locationName;
        [DataMember] public decimal priceExTax;
        [DataMember] public decimal priceIncTax;
        [DataMember] public string priceReferenceCode;
        [DataMember] public string priceReferenceType;
        [DataMember] public decimal priceTax;
        [DataMember] public decimal priceTotalExTax;
        [DataMember] public decimal priceTotalIncTax;
        [DataMember] public decimal priceTotalTax;
        [DataMember] public decimal priceTotalUndiscountedExTax;
        [DataMember] public decimal priceTotalUndiscountedIncTax;
        [DataMember] public decimal priceTotalUndiscountedTax;
        [DataMember] public decimal priceUndiscountedExTax;
        [DataMember] public decimal priceUndiscountedIncTax;
        [DataMember] public decimal priceUndiscountedTax;
        [DataMember] public string productCode;
        [DataMember] public List<ESDRecordOrderProductDelivery> productDeliveries = new List<ESDRecordOrderProductDelivery>();
        [DataMember] public string productDescription;
        [DataMember] public string productName;
        [DataMember] public string purchaseOrderDownloadCode;
        [DataMember] public string purchaseOrderKeyPurchaseUnitID;
        [DataMember] public string purchaseOrderLabourCode;
        [DataMember] public string purchaseOrderLineCode;
        [DataMember] public string purchaseOrderLineNumber;
        [DataMember] public decimal purchaseOrderPriceExTax;
        [DataMember] public decimal purchaseOrderPriceIncTax;
        [DataMember] public decimal purchaseOrderPriceTax;
        [DataMember] public decimal purchaseOrderPriceTotalExTax;
        [DataMember] public decimal purchaseOrderPriceTotalIncTax;
        [DataMember] public decimal purchaseOrderPriceTotalTax;
        [DataMember] public string purchaseOrderProductCode;
        [DataMember] public string purchaseOrderUnitName;
        [DataMember] public decimal quantity;
        [DataMember] public decimal sellUnitBaseQuantity;
        [DataMember] public List<ESDRecordOrderLineTax> taxes = new List<ESDRecordOrderLineTax>();
        [DataMember] public string textDescription;
        [DataMember] public string unitName;
        [DataMember] public decimal volume;
        [DataMember] public string volumeUnitMeasureCode;
        [DataMember] public decimal weight;
        [DataMember] public string weightUnitMeasureCode;
        [DataMember] public decimal width;
        [DataMember] public string widthUnitMeasureCode;

    }

    /// <summary>A surcharge (such as freight) charged on an order.</summary>
    [DataContract]
    public class ESDRecordOrderSurcharge : ESDRecord
    {
        [DataMember] public string internalID;
        [DataMember] public string keySurchargeID;
        [DataMember] public string language;
        [DataMember] public decimal priceExTax;
        [DataMember] public decimal priceIncTax;
        [DataMember] public decimal priceTax;
        [DataMember] public decimal priceUndiscountedExTax;
        [DataMember] public decimal priceUndiscountedIncTax;
        [DataMember] public decimal priceUndiscountedTax;
        [DataMember] public string surchargeCode;
        [DataMember] public string surchargeDescription;
        [DataMember] public string surchargeLabel;
        [DataMember] public List<ESDRecordOrderLineTax> taxes = new List<ESDRecordOrderLineTax>();

    }

    /// <summary>An invoice that a supplier issued: its supplier, billing and delivery details, totals, lines, surcharges and payments.</summary>
    [DataContract]
    public class ESDRecordSupplierInvoice : ESDRecord
    {
        [DataMember] public decimal accountDiscountRate;
        [DataMember] public string accountTerritory;
        [DataMember] public string billingAddress1;
        [DataMember] public string billingAddress2;
        [DataMember] public string billingAddress3;
        [DataMember] public string billingContact;
        [DataMember] public string billingCountryCodeISO2;
        [DataMember] public string billingCountryCodeISO3;
        [DataMember] public string billingCountryName;
        [DataMember] public string billingDescription;
        [DataMember] public string billingEmail;
        [DataMember] public string billingFax;
        [DataMember] public string billingOrgName;
        [DataMember] public string billingPhone;
        [DataMember] public string billingPostcode;
        [DataMember] public string billingRegionName;
        [DataMember] public long createdDate;
        [DataMember] public string currencyISOCode;
        [DataMember] public string deliveryAddress1;
        [DataMember] public string deliveryAddress2;
        [DataMember] public string deliveryAddress3;
        [DataMember] public string deliveryContact;
        [DataMember] public string deliveryCountryCodeISO2;
        [DataMember] public string deliveryCountryCodeISO3;
        [DataMember] public string deliveryCountryName;
        [DataMember] public string deliveryDescription;
        [DataMember] public string deliveryEmail;
        [DataMember] public string deliveryFax;
        [DataMember] public string deliveryOrgName;
        [DataMember] public string deliveryPhone;
        [DataMember] public string deliveryPostcode;
        [DataMember] public string deliveryPurchaseOrderCode;
        [DataMember] public string deliveryRegionName;
        [DataMember] public long dispatchedDate;
        [DataMember] public string eCommerceSystemID;
        [DataMember] public string eCommerceUserID;
        [DataMember] public string eCommerceUserName;
        [DataMember] public string email;
        [DataMember] public string externalKeyLocationID;
        [DataMember] public string externalLocationCode;
        [DataMember] public string externalLocationName;
        [DataMember] public string freightCarrierAccountCode;
        [DataMember] public string freightCarrierCode;
        [DataMember] public string freightCarrierConsignCode;
        [DataMember] public string freightCarrierName;
        [DataMember] public string freightCarrierServiceCode;
        [DataMember] public string freightCarrierTrackingCode;
        [DataMember] public string freightSystemRefCode;
        [DataMember] public long fullyPaidDate;
        [DataMember] public string instructions;
        [DataMember] public string internalID;
        [DataMember] public string isDropship;
        [DataMember] public string isMultiLocation;
        [DataMember] public string isProductsDelivered;
        [DataMember] public string keyLocationID;
        [DataMember] public string keyPaymentTypeID;
        [DataMember] public string keyPurchaseOrderID;
        [DataMember] public string keyPurchaserID;
        [DataMember] public string keySupplierAccountID;
        [DataMember] public string keySupplierInvoiceID;
        [DataMember] public List<ESDRecordSupplierInvoiceLine> lines = new List<ESDRecordSupplierInvoiceLine>();
        [DataMember] public string locationCode;
        [DataMember] public string locationName;
        [DataMember] public long modifiedDate;
        [DataMember] public decimal paymentAmount;
        [DataMember] public long paymentDueDate;
        [DataMember] public string paymentMethod;
        [DataMember] public string paymentProprietaryCode;
        [DataMember] public string paymentReceipt;
        [DataMember] public string paymentStatus;
        [DataMember] public List<ESDRecordInvoicePayment> payments = new List<ESDRecordInvoicePayment>();
        [DataMember] public long processedDate;
        [DataMember] public string purchaseOrderCode;
        [DataMember] public string purchaseOrderNumber;
        [DataMember] public string purchaserCode;
        [DataMember] public string purchaserIndividual;
        [DataMember] public string purchaserName;
        [DataMember] public string purchaserSystemCode;
        [DataMember] public string purchaserSystemID;
        [DataMember] public string purchaserSystemName;
        [DataMember] public long receivedDate;
        [DataMember] public string salesOrderCode;
        [DataMember] public string salesOrderNumber;
        [DataMember] public string sellerSystemCode;
        [DataMember] public string sellerSystemID;
        [DataMember] public string sellerSystemName;
        [DataMember] public long sentDate;
        [DataMember] public string shippingMethod;
        [DataMember] public string supplierAccountCode;
        [DataMember] public string supplierAccountName;
        [DataMember] public string[] supplierAuthorityNumberLabels;
        [DataMember] public int[] supplierAuthorityNumberTypes;
        [DataMember] public string[] supplierAuthorityNumbers;
        [DataMember] public string supplierCustomerInvoiceCode;
        [DataMember] public string supplierCustomerInvoiceNumber;
        [DataMember] public string supplierEntity;
        [DataMember] public string supplierInvoiceCode;
        [DataMember] public string supplierInvoiceNumber;
        [DataMember] public string supplierOrgName;
        [DataMember] public string supplierPersonName;
        [DataMember] public List<ESDRecordInvoiceSurcharge> surcharges = new List<ESDRecordInvoiceSurcharge>();
        [DataMember] public int totalDownloads;
        [DataMember] public int totalLabour;
        [DataMember] public int totalLines;
        [DataMember] public decimal totalPriceExTax;
        [DataMember] public decimal totalPriceIncTax;
        [DataMember] public decimal totalPriceUndiscountedExTax;
        [DataMember] public decimal totalPriceUndiscountedIncTax;
        [DataMember] public decimal totalPriceUndiscountedTax;
        [DataMember] public int totalProducts;
        [DataMember] public decimal totalSurchargeExTax;
        [DataMember] public decimal totalSurchargeIncTax;
        [DataMember] public int totalSurchargeItems;
        [DataMember] public decimal totalSurchargeTax;
        [DataMember] public decimal totalTax;
        [DataMember] public decimal totalVolume;
        [DataMember] public string totalVolumeMeasureCode;
        [DataMember] public decimal totalWeight;
        [DataMember] public string totalWeightMeasureCode;

    }

    /// <summary>A line of a supplier invoice.</summary>
    [DataContract]
    public class ESDRecordSupplierInvoiceLine : ESDRecord
    {
        [DataMember] public string UNSPSC;
        [DataMember] public List<ESDRecordInvoiceLineAttributeProfile> attributes = new List<ESDRecordInvoiceLineAttributeProfile>();
        [DataMember] public string customerInvoiceDownloadCode;
        [DataMember] public string customerInvoiceLabourCode;
        [DataMember] public string customerInvoiceLineCode;
        [DataMember] public string customerInvoiceLineNumber;
        [DataMember] public string customerInvoiceProductCode;
        [DataMember] public decimal depth;
        [DataMember] public string depthUnitMeasureCode;
        [DataMember] public string downloadCode;
        [DataMember] public string downloadDescription;
        [DataMember] public string downloadName;
        [DataMember] public string entitySetPrice;
        [DataMember] public string externalKeyLocationID;
        [DataMember] public string externalLocationCode;
        [DataMember] public string externalLocationName;
        [DataMember] public string glAccountCode;
        [DataMember] public string glAccountName;
        [DataMember] public decimal height;
        [DataMember] public string heightUnitMeasureCode;
        [DataMember] public string internalID;
        [DataMember] public string isInventoried;
        [DataMember] public string isKitted;
        [DataMember] public string isPriceFree;
        [DataMember] public string isReserved;
        [DataMember] public string keyDownloadID;
        [DataMember] public string keyGLAccountID;
        [DataMember] public string keyLabourID;
        [DataMember] public string keyLocationID;
        [DataMember] public string keyProductID;
        [DataMember] public string keySellUnitID;
        [DataMember] public string kittedProductSetPrice;
        [DataMember] public string labourCode;
        [DataMember] public string labourDescription;
        [DataMember] public string labourName;
        [DataMember] public string language;
        [DataMember] public string lineType;
        [DataMember] public string locationCode;
        [DataMember] public string locationName;
        [DataMember] public decimal priceExTax;
        [DataMember] public decimal priceIncTax;
        [DataMember] public string priceReferenceCode;
        [DataMember] public string priceReferenceType;
        [DataMember] public decimal priceTax;
        [DataMember] public decimal priceTotalExTax;
        [DataMember] public decimal priceTotalIncTax;
        [DataMember] public decimal priceTotalTax;
        [DataMember] public decimal priceTotalUndiscountedExTax;
        [DataMember] public decimal priceTotalUndiscountedIncTax;
        [DataMember] public decimal priceTotalUndiscountedTax;
        [DataMember] public decimal priceUndiscountedExTax;
        [DataMember] public decimal priceUndiscountedIncTax;
        [DataMember] public decimal priceUndiscountedTax;
        [DataMember] public string productCode;
        [DataMember] public string productDescription;
        [DataMember] public string productName;
        [DataMember] public string purchaseOrderDownloadCode;
        [DataMember] public string purchaseOrderLabourCode;
        [DataMember] public string purchaseOrderLineCode;
        [DataMember] public string purchaseOrderLineNumber;
        [DataMember] public string purchaseOrderProductCode;
        [DataMember] public decimal quantityBackordered;
        [DataMember] public decimal quantityDelivered;
        [DataMember] public decimal quantityInvoiced;
        [DataMember] public decimal quantityOrdered;
        [DataMember] public string salesOrderDownloadCode;
        [DataMember] public string salesOrderLabourCode;
        [DataMember] public string salesOrderLineCode;
        [DataMember] public string salesOrderLineNumber;
        [DataMember] public string salesOrderProductCode;
        [DataMember] public decimal sellUnitBaseQuantity;
        [DataMember] public string supplierItemCode;
        [DataMember] public List<ESDRecordInvoiceLineTax> taxes = new List<ESDRecordInvoiceLineTax>();
        [DataMember] public string textDescription;
        [DataMember] public string unitName;
        [DataMember] public decimal volume;
        [DataMember] public string volumeUnitMeasureCode;
        [DataMember] public decimal weight;
        [DataMember] public string weightUnitMeasureCode;
        [DataMember] public decimal width;
        [DataMember] public string widthUnitMeasureCode;

    }

    /// <summary>A document of customer account payments.</summary>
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

    /// <summary>A document of customer invoices.</summary>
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

    /// <summary>A notice to a customer that goods of its sales order were handed to a freight carrier (a consignment);
    /// dates in milliseconds since the Unix epoch.</summary>
    [DataContract]
    public class ESDRecordCustomerDeliveryNotice : ESDRecord
    {
        [DataMember] public string keyDeliveryNoticeID;
        [DataMember] public string deliveryNoticeCode;
        [DataMember] public string keyCustomerAccountID;
        [DataMember] public string customerAccountCode;
        [DataMember] public string keySalesOrderID;
        [DataMember] public string salesOrderCode;
        [DataMember] public string purchaseOrderNumber;
        [DataMember] public string customerInvoiceCode;
        [DataMember] public long createdDate;
        [DataMember] public long dispatchedDate;
        [DataMember] public long expectedDeliveryDate;
        [DataMember] public string freightCarrierCode;
        [DataMember] public string freightCarrierName;
        [DataMember] public string freightCarrierAccountCode;
        [DataMember] public string freightCarrierServiceCode;
        [DataMember] public string freightCarrierConsignCode;
        [DataMember] public string freightCarrierTrackingCode;
        [DataMember] public string freightSystemRefCode;
        [DataMember] public string deliveryOrgName;
        [DataMember] public string deliveryContact;
        [DataMember] public string deliveryAddress1;
        [DataMember] public string deliveryAddress2;
        [DataMember] public string deliveryAddress3;
        [DataMember] public string deliveryRegionName;
        [DataMember] public string deliveryPostcode;
        [DataMember] public string deliveryCountryName;
        [DataMember] public List<ESDRecordCustomerDeliveryNoticeLine> lines = new List<ESDRecordCustomerDeliveryNoticeLine>();
    }

    /// <summary>A product line of a delivery notice: what the consignment carries of a sales order line.</summary>
    [DataContract]
    public class ESDRecordCustomerDeliveryNoticeLine : ESDRecord
    {
        [DataMember] public string lineType;
        [DataMember] public string productCode;
        [DataMember] public string productName;
        [DataMember] public string purchaseOrderLineCode;
        [DataMember] public string purchaseOrderProductCode;
        [DataMember] public decimal quantityOrdered;
        [DataMember] public decimal quantityDelivered;
        [DataMember] public decimal quantityBackordered;
        [DataMember] public string unitName;
    }

    /// <summary>A document of customer delivery notices.</summary>
    [DataContract]
    public class ESDocumentCustomerDeliveryNotice : ESDocument
    {
        [DataMember] public ESDRecordCustomerDeliveryNotice[] dataRecords;

        public ESDocumentCustomerDeliveryNotice() { }

        public ESDocumentCustomerDeliveryNotice(int resultStatus, string message, ESDRecordCustomerDeliveryNotice[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    /// <summary>A document of purchase orders.</summary>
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

    /// <summary>A document of sales orders.</summary>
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

        public ESDocumentOrderSale(int resultStatus, string message, ESDRecordOrderSale[] dataRecords) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
        }
    }

    /// <summary>A document of supplier invoices.</summary>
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
