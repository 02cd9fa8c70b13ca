// Stand-in for the ecommerce document library: written from the callers in this repository only.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EcommerceStandardsDocuments
{
    /// <summary>A contact person of a customer account, supplier account or location.</summary>
    [DataContract]
    public class ESDRecordContact : ESDRecord
    {
        [DataMember] public string authCode;
        [DataMember] public string contactCode;
        [DataMember] public string email;
        [DataMember] public string fax;
        [DataMember] public string isPrimary;
        [DataMember] public string keyContactID;
        [DataMember] public string keyCustomerAccountID;
        [DataMember] public string keyLocationID;
        [DataMember] public string keySupplierAccountID;
        [DataMember] public string name1;
        [DataMember] public string name2;
        [DataMember] public string name3;
        [DataMember] public string orgName;
        [DataMember] public string orgPosition;
        [DataMember] public string phone1;
        [DataMember] public string phone2;
        [DataMember] public string phone3;
        [DataMember] public string title;
        [DataMember] public string website;
    }

    /// <summary>An exchange rate between a currency bought and a currency sold.</summary>
    [DataContract]
    public class ESDRecordCurrencyExchangeRate : ESDRecord
    {
        [DataMember] public string buyCurrencyCode;
        [DataMember] public string buyCurrencyName;
        [DataMember] public string buyCurrencyType;
        [DataMember] public decimal exchangeRate;
        [DataMember] public string keyCurrencyExchangeRateID;
        [DataMember] public string sellCurrencyCode;
        [DataMember] public string sellCurrencyName;
        [DataMember] public string sellCurrencyType;
    }

    /// <summary>A customer account with its terms, balance and limits; termsType holds one of the ACCOUNT_PAYMENT_TERMS_* codes.</summary>
    [DataContract]
    public class ESDRecordCustomerAccount : ESDRecord
    {
        public const string ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY = "COD";
        public const string ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH = "DOM";
        public const string ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH = "DOMADOM";
        public const string ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS = "GND";
        public const string ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH = "NDAE";
        public const string ACCOUNT_PAYMENT_TERMS_NA = "NA";
        public const string TermsType = "termsType";

        [DataMember] public string accountClass;
        [DataMember] public string accountName;
        [DataMember] public string[] authorityNumberLabels;
        [DataMember] public string[] authorityNumbers;
        [DataMember] public int[] authorityNumberTypes;
        [DataMember] public decimal balance;
        [DataMember] public string contactName;
        [DataMember] public string customerAccountCode;
        [DataMember] public decimal discount;
        [DataMember] public string email;
        [DataMember] public string isOnHold;
        [DataMember] public string isOutsideBalance;
        [DataMember] public string isOutsideTerms;
        [DataMember] public string keyCustomerAccountID;
        [DataMember] public string[] keyLocationIDs;
        [DataMember] public string[] keyPaymentTypeIDs;
        [DataMember] public string keyPriceLevelID;
        [DataMember] public string keySalesRepID;
        [DataMember] public decimal limit;
        [DataMember] public string onHoldAction;
        [DataMember] public string orgName;
        [DataMember] public string outCreditAction;
        [DataMember] public string outTermsAction;
        [DataMember] public string paymentTypes;
        [DataMember] public string phone;
        [DataMember] public string shippingMethod;
        [DataMember] public string termsDescription;
        [DataMember] public string termsType;
        [DataMember] public string termsValue1;
        [DataMember] public string termsValue2;
        [DataMember] public string territory;
    }

    /// <summary>An address of a customer account.</summary>
    [DataContract]
    public class ESDRecordCustomerAccountAddress : ESDRecord
    {
        [DataMember] public string address1;
        [DataMember] public string address2;
        [DataMember] public string address3;
        [DataMember] public string contact;
        [DataMember] public string country;
        [DataMember] public string description;
        [DataMember] public string fax;
        [DataMember] public string freightCode;
        [DataMember] public string isDelivery;
        [DataMember] public string isPrimary;
        [DataMember] public string keyAddressID;
        [DataMember] public string keyCustomerAccountID;
        [DataMember] public string orgName;
        [DataMember] public string phone;
        [DataMember] public string postcode;
        [DataMember] public string region;
    }

    /// <summary>A contract that ties customer accounts to products; expireDate in milliseconds since the Unix epoch.</summary>
    [DataContract]
    public class ESDRecordCustomerAccountContract : ESDRecord
    {
        [DataMember] public string contractCode;
        [DataMember] public string description;
        [DataMember] public long expireDate;
        [DataMember] public string forceContractPrice;
        [DataMember] public string[] keyAccountIDs;
        [DataMember] public string keyContractID;
        [DataMember] public string[] keyProductIDs;
        [DataMember] public string type;
    }

    /// <summary>A back order of a customer account enquiry; dates in milliseconds since the Unix epoch.</summary>
    [DataContract]
    public class ESDRecordCustomerAccountEnquiryBackOrder : ESDRecord
    {
        [DataMember] public long backOrderDate;
        [DataMember] public string backOrderID;
        [DataMember] public string backOrderNumber;
        [DataMember] public decimal balance;
        [DataMember] public string billingAddress1;
        [DataMember] public string billingAddress2;
        [DataMember] public string billingAddress3;
        [DataMember] public string billingContact;
        [DataMember] public string billingCountry;
        [DataMember] public string billingCountryCodeISO2;
        [DataMember] public string billingCountryCodeISO3;
        [DataMember] public string billingOrgName;
        [DataMember] public string billingPostcode;
        [DataMember] public string billingStateProvince;
        [DataMember] public string comment;
        [DataMember] public long creationDate;
        [DataMember] public string currencyCode;
        [DataMember] public string customerAccountCode;
        [DataMember] public string customerReference;
        [DataMember] public string deliveryAddress1;
        [DataMember] public string deliveryAddress2;
        [DataMember] public string deliveryAddress3;
        [DataMember] public string deliveryContact;
        [DataMember] public string deliveryCountry;
        [DataMember] public string deliveryCountryCodeISO2;
        [DataMember] public string deliveryCountryCodeISO3;
        [DataMember] public string deliveryOrgName;
        [DataMember] public string deliveryPostcode;
        [DataMember] public string deliveryPurchaseOrderCode;
        [DataMember] public string deliveryStateProvince;
        [DataMember] public string description;
        [DataMember] public long dueDate;
        [DataMember] public string keyBackOrderID;
        [DataMember] public string keyCustomerAccountID;
        [DataMember] public string keyLocationID;
        [DataMember] public string language;
        [DataMember] public ESDRecordCustomerAccountEnquiryBackOrderLine[] lines;
        [DataMember] public string locationCode;
        [DataMember] public string locationLabel;
        [DataMember] public string locationType;
        [DataMember] public string referenceKeyID;
        [DataMember] public string referenceNumber;
        [DataMember] public string referenceType;
        [DataMember] public string salesRepCode;
        [DataMember] public string salesRepName;
        [DataMember] public string taxLabel;
        [DataMember] public string taxNumber;
        [DataMember] public decimal taxRate;
        [DataMember] public decimal totalDiscountsExTax;
        [DataMember] public decimal totalDiscountsIncTax;
        [DataMember] public decimal totalExTax;
        [DataMember] public decimal totalExtraChargesExTax;
        [DataMember] public decimal totalExtraChargesIncTax;
        [DataMember] public decimal totalFreightExTax;
        [DataMember] public decimal totalFreightIncTax;
        [DataMember] public decimal totalIncTax;
        [DataMember] public decimal totalLeviesExTax;
        [DataMember] public decimal totalLeviesIncTax;
        [DataMember] public decimal totalPaid;
        [DataMember] public decimal totalQuantity;
        [DataMember] public decimal totalTax;
    }

    /// <summary>A line of a back order of a customer account enquiry.</summary>
    [DataContract]
    public class ESDRecordCustomerAccountEnquiryBackOrderLine : ESDRecord
    {
        [DataMember] public string currencyCode;
        [DataMember] public string description;
        [DataMember] public string keyBackOrderLineID;
        [DataMember] public string keyLocationID;
        [DataMember] public string language;
        [DataMember] public string lineItemCode;
        [DataMember] public string lineItemID;
        [DataMember] public string lineType;
        [DataMember] public string locationCode;
        [DataMember] public decimal priceExTax;
        [DataMember] public decimal priceIncTax;
        [DataMember] public decimal priceTax;
        [DataMember] public decimal quantityAvailable;
        [DataMember] public decimal quantityBackordered;
        [DataMember] public decimal quantityDelivered;
        [DataMember] public decimal quantityOrdered;
        [DataMember] public string referenceLineCode;
        [DataMember] public string referenceLineItemCode;
        [DataMember] public string taxCode;
        [DataMember] public decimal taxCodeRatePercent;
        [DataMember] public decimal totalPriceExTax;
        [DataMember] public decimal totalPriceIncTax;
        [DataMember] public decimal totalPriceTax;
        [DataMember] public string unit;
    }

    /// <summary>A credit of a customer account enquiry; dates in milliseconds since the Unix epoch.</summary>
    [DataContract]
    public class ESDRecordCustomerAccountEnquiryCredit : ESDRecord
    {
        [DataMember] public decimal appliedAmount;
        [DataMember] public string billingAddress1;
        [DataMember] public string billingAddress2;
        [DataMember] public string billingAddress3;
        [DataMember] public string billingContact;
        [DataMember] public string billingCountry;
        [DataMember] public string billingCountryCodeISO2;
        [DataMember] public string billingCountryCodeISO3;
        [DataMember] public string billingOrgName;
        [DataMember] public string billingPostcode;
        [DataMember] public string billingStateProvince;
        [DataMember] public string comment;
        [DataMember] public long creationDate;
        [DataMember] public long creditDate;
        [DataMember] public string creditID;
        [DataMember] public string creditNumber;
        [DataMember] public string currencyCode;
        [DataMember] public string customerAccountCode;
        [DataMember] public string customerReference;
        [DataMember] public string deliveryAddress1;
        [DataMember] public string deliveryAddress2;
        [DataMember] public string deliveryAddress3;
        [DataMember] public string deliveryContact;
        [DataMember] public string deliveryCountry;
        [DataMember] public string deliveryCountryCodeISO2;
        [DataMember] public string deliveryCountryCodeISO3;
        [DataMember] public string deliveryOrgName;
        [DataMember] public string deliveryPostcode;
        [DataMember] public string deliveryPurchaseOrderCode;
        [DataMember] public string deliveryStateProvince;
        [DataMember] public string description;
        [DataMember] public string keyCreditID;
        [DataMember] public string keyCustomerAccountID;
        [DataMember] public string keyLocationID;
        [DataMember] public string language;
        [DataMember] public ESDRecordCustomerAccountEnquiryCreditLine[] lines;
        [DataMember] public string locationCode;
        [DataMember] public string locationLabel;
        [DataMember] public string locationType;
        [DataMember] public string referenceKeyID;
        [DataMember] public string referenceNumber;
        [DataMember] public string referenceType;
        [DataMember] public string salesRepCode;
        [DataMember] public string salesRepName;
        [DataMember] public string taxLabel;
        [DataMember] public string taxNumber;
        [DataMember] public decimal taxRate;
        [DataMember] public decimal totalDiscountsExTax;
        [DataMember] public decimal totalDiscountsIncTax;
        [DataMember] public decimal totalExTax;
        [DataMember] public decimal totalExtraChargesExTax;
        [DataMember] public decimal totalExtraChargesIncTax;
        [DataMember] public decimal totalFreightExTax;
        [DataMember] public decimal totalFreightIncTax;
        [DataMember] public decimal totalIncTax;
        [DataMember] public decimal totalLeviesExTax;
        [DataMember] public decimal totalLeviesIncTax;
        [DataMember] public decimal totalQuantity;
        [DataMember] public decimal totalTax;
    }

    /// <summary>A line of a credit of a customer account enquiry.</summary>
    [DataContract]
    public class ESDRecordCustomerAccountEnquiryCreditLine : ESDRecord
    {
        [DataMember] public string currencyCode;
        [DataMember] public string description;
        [DataMember] public string keyCreditLineID;
        [DataMember] public string language;
        [DataMember] public string lineItemCode;
        [DataMember] public string lineItemID;
        [DataMember] public string lineType;
        [DataMember] public decimal priceExTax;
        [DataMember] public decimal priceIncTax;
        [DataMember] public decimal priceTax;
        [DataMember] public decimal quantity;
        [DataMember] public string referenceKeyID;
        [DataMember] public string referenceNumber;
        [DataMember] public string referenceType;
        [DataMember] public string taxCode;
        [DataMember] public decimal taxCodeRatePercent;
        [DataMember] public decimal totalPriceExTax;
        [DataMember] public decimal totalPriceIncTax;
        [DataMember] public decimal totalPriceTax;
        [DataMember] public string unit;
    }

    /// <summary>An invoice of a customer account enquiry; dates in milliseconds since the Unix epoch.</summary>
    [DataContract]
    public class ESDRecordCustomerAccountEnquiryInvoice : ESDRecord
    {
        [DataMember] public decimal balance;
        [DataMember] public string billingAddress1;
        [DataMember] public string billingAddress2;
        [DataMember] public string billingAddress3;
        [DataMember] public string billingContact;
        [DataMember] public string billingCountry;
        [DataMember] public string billingCountryCodeISO2;
        [DataMember] public string billingCountryCodeISO3;
        [DataMember] public string billingOrgName;
        [DataMember] public string billingPostcode;
        [DataMember] public string billingStateProvince;
        [DataMember] public string comment;
        [DataMember] public long creationDate;
        [DataMember] public string currencyCode;
        [DataMember] public string customerAccountCode;
        [DataMember] public string customerReference;
        [DataMember] public long deliveredDate;
        [DataMember] public string deliveryAddress1;
        [DataMember] public string deliveryAddress2;
        [DataMember] public string deliveryAddress3;
        [DataMember] public string deliveryContact;
        [DataMember] public string deliveryCountry;
        [DataMember] public string deliveryCountryCodeISO2;
        [DataMember] public string deliveryCountryCodeISO3;
        [DataMember] public string deliveryOrgName;
        [DataMember] public string deliveryPostcode;
        [DataMember] public string deliveryPurchaseOrderCode;
        [DataMember] public string deliveryStateProvince;
        [DataMember] public string description;
        [DataMember] public long dueDate;
        [DataMember] public long expectedDeliveryDate;
        [DataMember] public string freightCarrierAccountCode;
        [DataMember] public string freightCarrierCode;
        [DataMember] public string freightCarrierConsignCode;
        [DataMember] public string freightCarrierName;
        [DataMember] public string freightCarrierServiceCode;
        [DataMember] public string freightCarrierTrackingCode;
        [DataMember] public string freightSystemRefCode;
        [DataMember] public long invoiceDate;
        [DataMember] public string invoiceID;
        [DataMember] public string invoiceNumber;
        [DataMember] public string keyCustomerAccountID;
        [DataMember] public string keyInvoiceID;
        [DataMember] public string keyLocationID;
        [DataMember] public string language;
        [DataMember] public ESDRecordCustomerAccountEnquiryInvoiceLine[] lines;
        [DataMember] public string locationCode;
        [DataMember] public string locationLabel;
        [DataMember] public string locationType;
        [DataMember] public string referenceKeyID;
        [DataMember] public string referenceNumber;
        [DataMember] public string referenceType;
        [DataMember] public string salesRepCode;
        [DataMember] public string salesRepName;
        [DataMember] public string taxLabel;
        [DataMember] public string taxNumber;
        [DataMember] public decimal taxRate;
        [DataMember] public decimal totalDiscountsExTax;
        [DataMember] public decimal totalDiscountsIncTax;
        [DataMember] public decimal totalExTax;
        [DataMember] public decimal totalExtraChargesExTax;
        [DataMember] public decimal totalExtraChargesIncTax;
        [DataMember] public decimal totalFreightExTax;
        [DataMember] public decimal totalFreightIncTax;
        [DataMember] public decimal totalIncTax;
        [DataMember] public decimal totalLeviesExTax;
        [DataMember] public decimal totalLeviesIncTax;
        [DataMember] public decimal totalPaid;
        [DataMember] public decimal totalQuantity;
        [DataMember] public decimal totalTax;
    }

    /// <summary>A line of an invoice of a customer account enquiry.</summary>
    [DataContract]
    public class ESDRecordCustomerAccountEnquiryInvoiceLine : ESDRecord
    {
        [DataMember] public string currencyCode;
        [DataMember] public string description;
        [DataMember] public string keyInvoiceLineID;
        [DataMember] public string keyLocationID;
        [DataMember] public string language;
        [DataMember] public string lineItemCode;
        [DataMember] public string lineItemID;
        [DataMember] public string lineType;
        [DataMember] public string locationCode;
        [DataMember] public decimal priceExTax;
        [DataMember] public decimal priceIncTax;
        [DataMember] public decimal priceTax;
        [DataMember] public decimal quantityBackordered;
        [DataMember] public decimal quantityDelivered;
        [DataMember] public decimal quantityOrdered;
        [DataMember] public string referenceLineCode;
        [DataMember] public string referenceLineItemCode;
        [DataMember] public string taxCode;
        [DataMember] public decimal taxCodeRatePercent;
        [DataMember] public decimal totalPriceExTax;
        [DataMember] public decimal totalPriceIncTax;
        [DataMember] public decimal totalPriceTax;
        [DataMember] public string unit;
        [DataMember] public string UNSPSC;
    }

    /// <summary>A sales order of a customer account enquiry; dates in milliseconds since the Unix epoch.</summary>
    [DataContract]
    public class ESDRecordCustomerAccountEnquiryOrderSale : ESDRecord
    {
        [DataMember] public decimal balance;
        [DataMember] public string billingAddress1;
        [DataMember] public string billingAddress2;
        [DataMember] public string billingAddress3;
        [DataMember] public string billingContact;
        [DataMember] public string billingCountry;
        [DataMember] public string billingCountryCodeISO2;
        [DataMember] public string billingCountryCodeISO3;
        [DataMember] public string billingOrgName;
        [DataMember] public string billingPostcode;
        [DataMember] public string billingStateProvince;
        [DataMember] public string comment;
        [DataMember] public long creationDate;
        [DataMember] public string currencyCode;
        [DataMember] public string customerAccountCode;
        [DataMember] public string customerReference;
        [DataMember] public long deliveredDate;
        [DataMember] public string deliveryAddress1;
        [DataMember] public string deliveryAddress2;
        [DataMember] public string deliveryAddress3;
        [DataMember] public string deliveryContact;
        [DataMember] public string deliveryCountry;
        [DataMember] public string deliveryCountryCodeISO2;
        [DataMember] public string deliveryCountryCodeISO3;
        [DataMember] public string deliveryOrgName;
        [DataMember] public string deliveryPostcode;
        [DataMember] public string deliveryPurchaseOrderCode;
        [DataMember] public string deliveryStateProvince;
        [DataMember] public string description;
        [DataMember] public long dueDate;
        [DataMember] public long expectedDeliveryDate;
        [DataMember] public string freightCarrierAccountCode;
        [DataMember] public string freightCarrierCode;
        [DataMember] public string freightCarrierConsignCode;
        [DataMember] public string freightCarrierName;
        [DataMember] public string freightCarrierServiceCode;
        [DataMember] public string freightCarrierTrackingCode;
        [DataMember] public string freightSystemRefCode;
        [DataMember] public string keyCustomerAccountID;
        [DataMember] public string keyLocationID;
        [DataMember] public string keyOrderSaleID;
        [DataMember] public string language;
        [DataMember] public ESDRecordCustomerAccountEnquiryOrderSaleLine[] lines;
        [DataMember] public string locationCode;
        [DataMember] public string locationLabel;
        [DataMember] public string locationType;
        [DataMember] public long orderDate;
        [DataMember] public string orderID;
        [DataMember] public string orderNumber;
        [DataMember] public string referenceKeyID;
        [DataMember] public string referenceNumber;
        [DataMember] public string referenceType;
        [DataMember] public string salesRepCode;
        [DataMember] public string salesRepName;
        [DataMember] public string taxLabel;
        [DataMember] public string taxNumber;
        [DataMember] public decimal taxRate;
        [DataMember] public decimal totalDiscountsExTax;
        [DataMember] public decimal totalDiscountsIncTax;
        [DataMember] public decimal totalExTax;
        [DataMember] public decimal totalExtraChargesExTax;
        [DataMember] public decimal totalExtraChargesIncTax;
        [DataMember] public decimal totalFreightExTax;
        [DataMember] public decimal totalFreightIncTax;
        [DataMember] public decimal totalIncTax;
        [DataMember] public decimal totalLeviesExTax;
        [DataMember] public decimal totalLeviesIncTax;
        [DataMember] public decimal totalPaid;
        [DataMember] public decimal totalQuantity;
        [DataMember] public decimal totalTax;
    }

    /// <summary>A line of a sales order of a customer account enquiry.</summary>
    [DataContract]
    public class ESDRecordCustomerAccountEnquiryOrderSaleLine : ESDRecord
    {
        [DataMember] public string currencyCode;
        [DataMember] public string description;
        [DataMember] public string keyLocationID;
        [DataMember] public string keyOrderSaleLineID;
        [DataMember] public string language;
        [DataMember] public string lineItemCode;
        [DataMember] public string lineItemID;
        [DataMember] public string lineType;
        [DataMember] public string locationCode;
        [DataMember] public decimal priceExTax;
        [DataMember] public decimal priceIncTax;
        [DataMember] public decimal priceTax;
        [DataMember] public decimal quantityBackordered;
        [DataMember] public decimal quantityDelivered;
        [DataMember] public decimal quantityOrdered;
        [DataMember] public string referenceLineCode;
        [DataMember] public string referenceLineItemCode;
        [DataMember] public string taxCode;
        [DataMember] public decimal taxCodeRatePercent;
        [DataMember] public decimal totalPriceExTax;
        [DataMember] public decimal totalPriceIncTax;
        [DataMember] public decimal totalPriceTax;
        [DataMember] public string unit;
    }

    /// <summary>A payment of a customer account enquiry; dates in milliseconds since the Unix epoch.</summary>
    [DataContract]
    public class ESDRecordCustomerAccountEnquiryPayment : ESDRecord
    {
        [DataMember] public string comment;
        [DataMember] public long creationDate;
        [DataMember] public string currencyCode;
        [DataMember] public string customerAccountCode;
        [DataMember] public string customerReference;
        [DataMember] public string description;
        [DataMember] public string keyCustomerAccountID;
        [DataMember] public string keyPaymentID;
        [DataMember] public string language;
        [DataMember] public ESDRecordCustomerAccountEnquiryPaymentLine[] lines;
        [DataMember] public long paymentDate;
        [DataMember] public string paymentID;
        [DataMember] public string paymentNumber;
        [DataMember] public string referenceKeyID;
        [DataMember] public string referenceNumber;
        [DataMember] public string referenceType;
        [DataMember] public decimal totalAmount;
        [DataMember] public decimal totalSurchargeIncTax;
        [DataMember] public decimal totalSurchargeItems;
        [DataMember] public decimal totalSurchargeTax;
    }

    /// <summary>A line of a payment of a customer account enquiry: the invoice or order it pays.</summary>
    [DataContract]
    public class ESDRecordCustomerAccountEnquiryPaymentLine : ESDRecord
    {
        [DataMember] public decimal amount;
        [DataMember] public string currencyCode;
        [DataMember] public string description;
        [DataMember] public string keyPaymentLineID;
        [DataMember] public string language;
        [DataMember] public string lineItemCode;
        [DataMember] public string lineItemID;
        [DataMember] public string lineType;
        [DataMember] public string referenceKeyID;
        [DataMember] public string referenceNumber;
        [DataMember] public string referenceType;
    }

    /// <summary>The price of a product for a customer account at a quantity.</summary>
    [DataContract]
    public class ESDRecordCustomerAccountEnquiryProductPrice : ESDRecord
    {
        [DataMember] public string currencyCode;
        [DataMember] public string keyProductID;
        [DataMember] public string productCode;
        [DataMember] public decimal quantity;
        [DataMember] public decimal totalPriceExTax;
        [DataMember] public decimal totalPriceIncTax;
        [DataMember] public decimal totalPriceTax;
        [DataMember] public decimal unitPriceExTax;
        [DataMember] public decimal unitPriceIncTax;
        [DataMember] public decimal unitPriceTax;
    }

    /// <summary>A quote of a customer account enquiry; dates in milliseconds since the Unix epoch.</summary>
    [DataContract]
    public class ESDRecordCustomerAccountEnquiryQuote : ESDRecord
    {
        [DataMember] public decimal balance;
        [DataMember] public string billingAddress1;
        [DataMember] public string billingAddress2;
        [DataMember] public string billingAddress3;
        [DataMember] public string billingContact;
        [DataMember] public string billingCountry;
        [DataMember] public string billingCountryCodeISO2;
        [DataMember] public string billingCountryCodeISO3;
        [DataMember] public string billingOrgName;
        [DataMember] public string billingPostcode;
        [DataMember] public string billingStateProvince;
        [DataMember] public string comment;
        [DataMember] public long creationDate;
        [DataMember] public string currencyCode;
        [DataMember] public string customerAccountCode;
        [DataMember] public string customerReference;
        [DataMember] public string deliveryAddress1;
        [DataMember] public string deliveryAddress2;
        [DataMember] public string deliveryAddress3;
        [DataMember] public string deliveryContact;
        [DataMember] public string deliveryCountry;
        [DataMember] public string deliveryCountryCodeISO2;
        [DataMember] public string deliveryCountryCodeISO3;
        [DataMember] public string deliveryOrgName;
        [DataMember] public string deliveryPostcode;
        [DataMember] public string deliveryPurchaseOrderCode;
        [DataMember] public string deliveryStateProvince;
        [DataMember] public string description;
        [DataMember] public long expectedDeliveryDate;
        [DataMember] public long expiryDate;
        [DataMember] public string freightCarrierAccountCode;
        [DataMember] public string freightCarrierCode;
        [DataMember] public string freightCarrierConsignCode;
        [DataMember] public string freightCarrierName;
        [DataMember] public string freightCarrierServiceCode;
        [DataMember] public string freightCarrierTrackingCode;
        [DataMember] public string freightSystemRefCode;
        [DataMember] public string keyCustomerAccountID;
        [DataMember] public string keyLocationID;
        [DataMember] public string keyQuoteID;
        [DataMember] public string language;
        [DataMember] public ESDRecordCustomerAccountEnquiryQuoteLine[] lines;
        [DataMember] public string locationCode;
        [DataMember] public string locationLabel;
        [DataMember] public string locationType;
        [DataMember] public long quoteDate;
        [DataMember] public string quoteID;
        [DataMember] public string quoteNumber;
        [DataMember] public string referenceKeyID;
        [DataMember] public string referenceNumber;
        [DataMember] public string referenceType;
        [DataMember] public string salesRepCode;
        [DataMember] public string salesRepName;
        [DataMember] public string taxLabel;
        [DataMember] public string taxNumber;
        [DataMember] public decimal taxRate;
        [DataMember] public decimal totalDiscountsExTax;
        [DataMember] public decimal totalDiscountsIncTax;
        [DataMember] public decimal totalExTax;
        [DataMember] public decimal totalExtraChargesExTax;
        [DataMember] public decimal totalExtraChargesIncTax;
        [DataMember] public decimal totalFreightExTax;
        [DataMember] public decimal totalFreightIncTax;
        [DataMember] public decimal totalIncTax;
        [DataMember] public decimal totalLeviesExTax;
        [DataMember] public decimal totalLeviesIncTax;
        [DataMember] public decimal totalPaid;
        [DataMember] public decimal totalQuantity;
        [DataMember] public decimal totalTax;
    }

    /// <summary>A line of a quote of a customer account enquiry.</summary>
    [DataContract]
    public class ESDRecordCustomerAccountEnquiryQuoteLine : ESDRecord
    {
        [DataMember] public string currencyCode;
        [DataMember] public string description;
        [DataMember] public string keyLocationID;
        [DataMember] public string keyQuoteLineID;
        [DataMember] public string language;
        [DataMember] public string lineItemCode;
        [DataMember] public string lineItemID;
        [DataMember] public string lineType;
        [DataMember] public string locationCode;
        [DataMember] public decimal priceExTax;
        [DataMember] public decimal priceIncTax;
        [DataMember] public decimal priceTax;
        [DataMember] public decimal quantityQuoted;
        [DataMember] public string referenceLineCode;
        [DataMember] public string referenceLineItemCode;
        [DataMember] public string taxCode;
        [DataMember] public decimal taxCodeRatePercent;
        [DataMember] public decimal totalPriceExTax;
        [DataMember] public decimal totalPriceIncTax;
        [DataMember] public decimal totalPriceTax;
        [DataMember] public string unit;
        [DataMember] public string UNSPSC;
    }

    /// <summary>A transaction of a customer account enquiry; dates in milliseconds since the Unix epoch.</summary>
    [DataContract]
    public class ESDRecordCustomerAccountEnquiryTransaction : ESDRecord
    {
        [DataMember] public decimal balance;
        [DataMember] public long creationDate;
        [DataMember] public decimal creditAmount;
        [DataMember] public string currencyCode;
        [DataMember] public string customerAccountCode;
        [DataMember] public decimal debitAmount;
        [DataMember] public string description;
        [DataMember] public string keyCustomerAccountID;
        [DataMember] public string keyTransactionID;
        [DataMember] public string language;
        [DataMember] public string referenceKeyID;
        [DataMember] public string referenceNumber;
        [DataMember] public string referenceType;
        [DataMember] public long transactionDate;
        [DataMember] public string transactionID;
        [DataMember] public string transactionNumber;
    }

    /// <summary>A general ledger account.</summary>
    [DataContract]
    public class ESDRecordGeneralLedgerAccount : ESDRecord
    {
        [DataMember] public string accountClass;
        [DataMember] public string accountType;
        [DataMember] public decimal balance;
        [DataMember] public string description;
        [DataMember] public string glAccountCode;
        [DataMember] public string keyGLAccountID;
        [DataMember] public string keyParentGLAccountID;
        [DataMember] public string keyTaxcodeID;
        [DataMember] public string name;
    }

    /// <summary>A way a customer may pay.</summary>
    [DataContract]
    public class ESDRecordPaymentType : ESDRecord
    {
        [DataMember] public string description;
        [DataMember] public string keyPaymentTypeID;
        [DataMember] public string paymentMethod;
        [DataMember] public string paymentTypeCode;
        [DataMember] public string paymentTypeLabel;
    }

    /// <summary>A person or organisation that buys from supplier accounts.</summary>
    [DataContract]
    public class ESDRecordPurchaser : ESDRecord
    {
        [DataMember] public string contact;
        [DataMember] public bool isIndividual;
        [DataMember] public string keyPurchaserID;
        [DataMember] public string name;
        [DataMember] public string purchaserCode;
    }

    /// <summary>A sales representative.</summary>
    [DataContract]
    public class ESDRecordSalesRep : ESDRecord
    {
        [DataMember] public string contact;
        [DataMember] public bool isIndividual;
        [DataMember] public string keySalesRepID;
        [DataMember] public string name;
        [DataMember] public string salesRepCode;
    }

    /// <summary>A supplier account. The PascalCase constants hold the names of its fields (and of its data mapping) as looked up in a data mapping.</summary>
    [DataContract]
    public class ESDRecordSupplierAccount : ESDRecord
    {
        public const string AccountClass = "accountClass";
        public const string AccountName = "accountName";
        public const string AuthorityNumberLabels = "authorityNumberLabels";
        public const string AuthorityNumbers = "authorityNumbers";
        public const string AuthorityNumberTypes = "authorityNumberTypes";
        public const string Balance = "balance";
        public const string ContactName = "contactName";
        public const string Email = "email";
        public const string IsOnHold = "isOnHold";
        public const string IsOutsideBalance = "isOutsideBalance";
        public const string IsOutsideTerms = "isOutsideTerms";
        public const string KeyPriceLevelID = "keyPriceLevelID";
        public const string KeyPurchaserID = "keyPurchaserID";
        public const string KeySupplierAccountID = "keySupplierAccountID";
        public const string Limit = "limit";
        public const string OrgName = "orgName";
        public const string PaymentTypes = "paymentTypes";
        public const string Phone = "phone";
        public const string RecordMethodName = "exportsupplieraccount";
        public const string ShippingMethod = "shippingMethod";
        public const string SupplierAccountCode = "supplierAccountCode";
        public const string TermsDescription = "termsDescription";
        public const string TermsValue1 = "termsValue1";
        public const string TermsValue2 = "termsValue2";
        public const string Territory = "territory";

        [DataMember] public string accountClass;
        [DataMember] public string accountName;
        [DataMember] public string[] authorityNumberLabels;
        [DataMember] public string[] authorityNumbers;
        [DataMember] public int[] authorityNumberTypes;
        [DataMember] public decimal balance;
        [DataMember] public string contactName;
        [DataMember] public string email;
        [DataMember] public string isOnHold;
        [DataMember] public string isOutsideBalance;
        [DataMember] public string isOutsideTerms;
        [DataMember] public string keyPriceLevelID;
        [DataMember] public string keyPurchaserID;
        [DataMember] public string keySupplierAccountID;
        [DataMember] public decimal limit;
        [DataMember] public string orgName;
        [DataMember] public string paymentTypes;
        [DataMember] public string phone;
        [DataMember] public string shippingMethod;
        [DataMember] public string supplierAccountCode;
        [DataMember] public string termsDescription;
        [DataMember] public string termsType;
        [DataMember] public string termsValue1;
        [DataMember] public string termsValue2;
        [DataMember] public string territory;
    }

    /// <summary>An address of a supplier account. The PascalCase constants hold the names of its fields (and of its data mapping) as looked up in a data mapping.</summary>
    [DataContract]
    public class ESDRecordSupplierAccountAddress : ESDRecord
    {
        public const string Address1 = "address1";
        public const string Address2 = "address2";
        public const string Address3 = "address3";
        public const string Contact = "contact";
        public const string Country = "country";
        public const string Description = "description";
        public const string Fax = "fax";
        public const string FreightCode = "freightCode";
        public const string IsDelivery = "isDelivery";
        public const string IsPrimary = "isPrimary";
        public const string KeyAddressID = "keyAddressID";
        public const string KeySupplierAccountID = "keySupplierAccountID";
        public const string OrgName = "orgName";
        public const string Phone = "phone";
        public const string Postcode = "postcode";
        public const string RecordMethodName = "exportsupplieraccountaddress";
        public const string Region = "region";

        [DataMember] public string address1;
        [DataMember] public string address2;
        [DataMember] public string address3;
        [DataMember] public string contact;
        [DataMember] public string country;
        [DataMember] public string description;
        [DataMember] public string fax;
        [DataMember] public string freightCode;
        [DataMember] public string isDelivery;
        [DataMember] public string isPrimary;
        [DataMember] public string keyAddressID;
        [DataMember] public string keySupplierAccountID;
        [DataMember] public string orgName;
        [DataMember] public string phone;
        [DataMember] public string postcode;
        [DataMember] public string region;
    }

    /// <summary>A purchase order of a supplier account enquiry; dates in milliseconds since the Unix epoch.</summary>
    [DataContract]
    public class ESDRecordSupplierAccountEnquiryOrderPurchase : ESDRecord
    {
        [DataMember] public decimal balance;
        [DataMember] public string billingAddress1;
        [DataMember] public string billingAddress2;
        [DataMember] public string billingAddress3;
        [DataMember] public string billingContact;
        [DataMember] public string billingCountry;
        [DataMember] public string billingCountryCodeISO2;
        [DataMember] public string billingCountryCodeISO3;
        [DataMember] public string billingOrgName;
        [DataMember] public string billingPostcode;
        [DataMember] public string billingStateProvince;
        [DataMember] public string comment;
        [DataMember] public long creationDate;
        [DataMember] public string currencyCode;
        [DataMember] public long deliveredDate;
        [DataMember] public string deliveryAddress1;
        [DataMember] public string deliveryAddress2;
        [DataMember] public string deliveryAddress3;
        [DataMember] public string deliveryContact;
        [DataMember] public string deliveryCountry;
        [DataMember] public string deliveryCountryCodeISO2;
        [DataMember] public string deliveryCountryCodeISO3;
        [DataMember] public string deliveryOrgName;
        [DataMember] public string deliveryPostcode;
        [DataMember] public string deliveryPurchaseOrderCode;
        [DataMember] public string deliveryStateProvince;
        [DataMember] public string description;
        [DataMember] public long dueDate;
        [DataMember] public long expectedDeliveryDate;
        [DataMember] public string freightCarrierAccountCode;
        [DataMember] public string freightCarrierCode;
        [DataMember] public string freightCarrierConsignCode;
        [DataMember] public string freightCarrierName;
        [DataMember] public string freightCarrierServiceCode;
        [DataMember] public string freightCarrierTrackingCode;
        [DataMember] public string freightSystemRefCode;
        [DataMember] public string keyLocationID;
        [DataMember] public string keyOrderPurchaseID;
        [DataMember] public string keySupplierAccountID;
        [DataMember] public string language;
        [DataMember] public ESDRecordSupplierAccountEnquiryOrderPurchaseLine[] lines;
        [DataMember] public string locationCode;
        [DataMember] public string locationLabel;
        [DataMember] public string locationType;
        [DataMember] public long orderDate;
        [DataMember] public string orderID;
        [DataMember] public string orderNumber;
        [DataMember] public string purchaserCode;
        [DataMember] public string purchaserName;
        [DataMember] public string referenceKeyID;
        [DataMember] public string referenceNumber;
        [DataMember] public string referenceType;
        [DataMember] public string supplierAccountCode;
        [DataMember] public string taxLabel;
        [DataMember] public string taxNumber;
        [DataMember] public decimal taxRate;
        [DataMember] public decimal totalDiscountsExTax;
        [DataMember] public decimal totalDiscountsIncTax;
        [DataMember] public decimal totalExTax;
        [DataMember] public decimal totalExtraChargesExTax;
        [DataMember] public decimal totalExtraChargesIncTax;
        [DataMember] public decimal totalFreightExTax;
        [DataMember] public decimal totalFreightIncTax;
        [DataMember] public decimal totalIncTax;
        [DataMember] public decimal totalLeviesExTax;
        [DataMember] public decimal totalLeviesIncTax;
        [DataMember] public decimal totalPaid;
        [DataMember] public decimal totalQuantity;
        [DataMember] public decimal totalTax;
    }

    /// <summary>A line of a purchase order of a supplier account enquiry.</summary>
    [DataContract]
    public class ESDRecordSupplierAccountEnquiryOrderPurchaseLine : ESDRecord
    {
        [DataMember] public string currencyCode;
        [DataMember] public string description;
        [DataMember] public string keyLocationID;
        [DataMember] public string keyOrderPurchaseLineID;
        [DataMember] public string language;
        [DataMember] public string lineItemCode;
        [DataMember] public string lineItemID;
        [DataMember] public string lineType;
        [DataMember] public string locationCode;
        [DataMember] public decimal priceExTax;
        [DataMember] public decimal priceIncTax;
        [DataMember] public decimal priceTax;
        [DataMember] public decimal quantityBackordered;
        [DataMember] public decimal quantityDelivered;
        [DataMember] public decimal quantityOrdered;
        [DataMember] public string referenceLineCode;
        [DataMember] public string referenceLineItemCode;
        [DataMember] public string supplierItemCode;
        [DataMember] public string taxCode;
        [DataMember] public decimal totalPriceExTax;
        [DataMember] public decimal totalPriceIncTax;
        [DataMember] public decimal totalPriceTax;
        [DataMember] public string unit;
    }

    [DataContract]
    public class ESDocumentCurrencyExchangeRate : ESDocument
    {
        [DataMember] public ESDRecordCurrencyExchangeRate[] dataRecords;

        public ESDocumentCurrencyExchangeRate() { }

        public ESDocumentCurrencyExchangeRate(int resultStatus, string message, ESDRecordCurrencyExchangeRate[] dataRecords = null, Dictionary<string, string> configs = null) : base(resultStatus, message)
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

        public ESDocumentCustomerAccount(int resultStatus, string message, ESDRecordCustomerAccount[] dataRecords = null, Dictionary<string, string> configs = null) : base(resultStatus, message)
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

        public ESDocumentCustomerAccountAddress(int resultStatus, string message, ESDRecordCustomerAccountAddress[] dataRecords = null, Dictionary<string, string> configs = null) : base(resultStatus, message)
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

        public ESDocumentCustomerAccountContact(int resultStatus, string message, ESDRecordContact[] dataRecords = null, Dictionary<string, string> configs = null) : base(resultStatus, message)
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

        public ESDocumentCustomerAccountContract(int resultStatus, string message, ESDRecordCustomerAccountContract[] dataRecords = null, Dictionary<string, string> configs = null) : base(resultStatus, message)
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

        public ESDocumentCustomerAccountEnquiryProductPrice(int resultStatus, string message, ESDRecordCustomerAccountEnquiryProductPrice[] dataRecords = null, Dictionary<string, string> configs = null) : base(resultStatus, message)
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

        public ESDocumentGeneralLedgerAccount(int resultStatus, string message, ESDRecordGeneralLedgerAccount[] dataRecords = null, Dictionary<string, string> configs = null) : base(resultStatus, message)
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

        public ESDocumentLocationContact(int resultStatus, string message, ESDRecordContact[] dataRecords = null, Dictionary<string, string> configs = null) : base(resultStatus, message)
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

        public ESDocumentPaymentType(int resultStatus, string message, ESDRecordPaymentType[] dataRecords = null, Dictionary<string, string> configs = null) : base(resultStatus, message)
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

        public ESDocumentPurchaser(int resultStatus, string message, ESDRecordPurchaser[] dataRecords = null, Dictionary<string, string> configs = null) : base(resultStatus, message)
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

        public ESDocumentSalesRep(int resultStatus, string message, ESDRecordSalesRep[] dataRecords = null, Dictionary<string, string> configs = null) : base(resultStatus, message)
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

        public ESDocumentSupplierAccount(int resultStatus, string message, ESDRecordSupplierAccount[] dataRecords = null, Dictionary<string, string> configs = null) : base(resultStatus, message)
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

        public ESDocumentSupplierAccountAddress(int resultStatus, string message, ESDRecordSupplierAccountAddress[] dataRecords = null, Dictionary<string, string> configs = null) : base(resultStatus, message)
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

        public ESDocumentSupplierAccountContact(int resultStatus, string message, ESDRecordContact[] dataRecords = null, Dictionary<string, string> configs = null) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }
}
