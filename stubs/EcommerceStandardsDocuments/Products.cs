// Stand-in for the ecommerce document library: written from the callers in this repository only.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EcommerceStandardsDocuments
{
    /// <summary>An alternate code of a product, for all customers or for one customer or supplier account.</summary>
    [DataContract]
    public class ESDRecordAlternateCode : ESDRecord
    {
        [DataMember] public string keyProductID;
        [DataMember] public string alternateCode;
        [DataMember] public string keyCustomerAccountID;
        [DataMember] public string keySupplierAccountID;
        [DataMember] public string isSupplierCode;
        [DataMember] public string isUseCode;
    }

    /// <summary>A file attached to a product.</summary>
    [DataContract]
    public class ESDRecordAttachment : ESDRecord
    {
        [DataMember] public string keyAttachmentID;
        [DataMember] public string keyProductID;
        [DataMember] public string title;
        [DataMember] public string fileName;
        [DataMember] public string fileExtension;
        [DataMember] public string fullFilePath;
    }

    /// <summary>An attribute of an attribute profile, holding either strings or numbers.</summary>
    [DataContract]
    public class ESDRecordAttribute : ESDRecord
    {
        public const string DATA_TYPE_STRING = "STRING";
        public const string DATA_TYPE_NUMBER = "NUMBER";

        [DataMember] public string keyAttributeID;
        [DataMember] public string name;
        [DataMember] public string dataType;
    }

    /// <summary>A named set of attributes that products or locations can hold values for.</summary>
    [DataContract]
    public class ESDRecordAttributeProfile : ESDRecord
    {
        [DataMember] public string keyAttributeProfileID;
        [DataMember] public string name;
        [DataMember] public string description;
        [DataMember] public ESDRecordAttribute[] attributes;
    }

    /// <summary>The value a product (or location, maker model, mapping) holds for an attribute of a profile.</summary>
    [DataContract]
    public class ESDRecordAttributeValue : ESDRecord
    {
        [DataMember] public string keyProductID;
        [DataMember] public string keyAttributeProfileID;
        [DataMember] public string keyAttributeID;
        [DataMember] public string stringValue;
        [DataMember] public decimal numberValue;
    }

    /// <summary>A category of a category tree, with the products assigned to it.</summary>
    [DataContract]
    public class ESDRecordCategory : ESDRecord
    {
        [DataMember] public string keyCategoryID;
        [DataMember] public string keyCategoryParentID;
        [DataMember] public string keyCategoryTreeID;
        [DataMember] public string categoryCode;
        [DataMember] public string name;
        [DataMember] public string description1;
        [DataMember] public string description2;
        [DataMember] public string description3;
        [DataMember] public string description4;
        [DataMember] public string metaTitle;
        [DataMember] public string metaKeywords;
        [DataMember] public string metaDescription;
        [DataMember] public int ordering;
        [DataMember] public string[] keyProductIDs;
    }

    /// <summary>A tree that categories are grouped in.</summary>
    [DataContract]
    public class ESDRecordCategoryTree : ESDRecord
    {
        [DataMember] public string keyCategoryTreeID;
        [DataMember] public string categoryTreeCode;
        [DataMember] public string name;
        [DataMember] public string description;
        [DataMember] public int ordering;
    }

    /// <summary>A profile of the fields (such as size or colour) whose values make up product combinations.</summary>
    [DataContract]
    public class ESDRecordCombinationProfile : ESDRecord
    {
        [DataMember] public string keyComboProfileID;
        [DataMember] public string profileName;
        [DataMember] public string description;
        [DataMember] public ESDRecordCombinationProfileField[] combinationFields;
    }

    /// <summary>A field of a combination profile with its values and their IDs.</summary>
    [DataContract]
    public class ESDRecordCombinationProfileField : ESDRecord
    {
        [DataMember] public string keyComboProfileFieldID;
        [DataMember] public string fieldName;
        [DataMember] public int ordering;
        [DataMember] public string[] fieldValues;
        [DataMember] public string[] fieldValueIDs;
    }

    /// <summary>A flag that products can be marked with.</summary>
    [DataContract]
    public class ESDRecordFlag : ESDRecord
    {
        [DataMember] public string keyFlagID;
        [DataMember] public string flagCode;
        [DataMember] public string flagName;
        [DataMember] public string description;
    }

    /// <summary>The assignment of a flag to a product.</summary>
    [DataContract]
    public class ESDRecordFlagMapping : ESDRecord
    {
        [DataMember] public string keyFlagID;
        [DataMember] public string keyProductID;
    }

    /// <summary>An image of a product, category or category tree.</summary>
    [DataContract]
    public class ESDRecordImage : ESDRecord
    {
        [DataMember] public string keyImageID;
        [DataMember] public string keyProductID;
        [DataMember] public string keyCategoryID;
        [DataMember] public string keyCategoryTreeID;
        [DataMember] public string title;
        [DataMember] public string description;
        [DataMember] public string imageFileName;
        [DataMember] public string imageFileExtension;
        [DataMember] public string imageFullFilePath;
        [DataMember] public string isPrimary;
        [DataMember] public int ordering;
    }

    /// <summary>A group of products, labour and downloads.</summary>
    [DataContract]
    public class ESDRecordItemGroup : ESDRecord
    {
        [DataMember] public string keyItemGroupID;
        [DataMember] public string groupCode;
        [DataMember] public string groupLabel;
        [DataMember] public string groupDescription;
        [DataMember] public string keyDefaultProductID;
        [DataMember] public string keyDefaultDownloadID;
        [DataMember] public string keyDefaultLabourID;
        [DataMember] public string[] keyProductIDs;
    }

    /// <summary>A relation between two items (products, labour or downloads).</summary>
    [DataContract]
    public class ESDRecordItemRelation : ESDRecord
    {
        [DataMember] public string keyProductID;
        [DataMember] public string keyLabourID;
        [DataMember] public string keyDownloadID;
        [DataMember] public string keyRelatedProductID;
        [DataMember] public string keyRelatedLabourID;
        [DataMember] public string keyRelatedDownloadID;
    }

    /// <summary>A product that is a component of a kit product, with its quantity.</summary>
    [DataContract]
    public class ESDRecordKitComponent : ESDRecord
    {
        [DataMember] public string keyKitProductID;
        [DataMember] public string keyComponentProductID;
        [DataMember] public decimal quantity;
        [DataMember] public int ordering;
    }

    /// <summary>A location (such as a warehouse or store) with its stock of products and its attribute values.</summary>
    [DataContract]
    public class ESDRecordLocation : ESDRecord
    {
        [DataMember] public string keyLocationID;
        [DataMember] public string locationCode;
        [DataMember] public string locationName;
        [DataMember] public string locationType;
        [DataMember] public string isActive;
        [DataMember] public string isGeographic;
        [DataMember] public string address1;
        [DataMember] public string address2;
        [DataMember] public string address3;
        [DataMember] public string region;
        [DataMember] public string country;
        [DataMember] public string postcode;
        [DataMember] public decimal latitude;
        [DataMember] public decimal longitude;
        [DataMember] public string contact;
        [DataMember] public string phone;
        [DataMember] public string fax;
        [DataMember] public string email;
        [DataMember] public string website;
        [DataMember] public ESDRecordStockQuantity[] productStock;
        [DataMember] public List<ESDRecordAttributeValue> attributes;
    }

    /// <summary>A maker (manufacturer) of models.</summary>
    [DataContract]
    public class ESDRecordMaker : ESDRecord
    {
        [DataMember] public string keyMakerID;
        [DataMember] public string makerCode;
        [DataMember] public string makerSearchCode;
        [DataMember] public string groupClass;
        [DataMember] public string name;
        [DataMember] public string orgName;
        [DataMember] public string[] authorityNumbers;
        [DataMember] public string[] authorityNumberLabels;
        [DataMember] public int[] authorityNumberTypes;
        [DataMember] public long establishedDate;
        [DataMember] public decimal ordering;
    }

    /// <summary>A model made by a maker, with its attribute values.</summary>
    [DataContract]
    public class ESDRecordMakerModel : ESDRecord
    {
        [DataMember] public string keyMakerModelID;
        [DataMember] public string keyMakerID;
        [DataMember] public string modelCode;
        [DataMember] public string modelSubCode;
        [DataMember] public string modelSearchCode;
        [DataMember] public string name;
        [DataMember] public string groupClass;
        [DataMember] public long releasedDate;
        [DataMember] public long createdDate;
        [DataMember] public List<ESDRecordAttributeValue> attributes;
    }

    /// <summary>The assignment of a product, labour or download to a maker model and category.</summary>
    [DataContract]
    public class ESDRecordMakerModelMapping : ESDRecord
    {
        [DataMember] public string keyMakerModelID;
        [DataMember] public string keyCategoryID;
        [DataMember] public string keyProductID;
        [DataMember] public string keyLabourID;
        [DataMember] public string keyDownloadID;
        [DataMember] public decimal quantity;
        [DataMember] public List<ESDRecordAttributeValue> attributes;
    }

    /// <summary>A price of a product for a price level or account, from a quantity and for a sell unit.</summary>
    [DataContract]
    public class ESDRecordPrice : ESDRecord
    {
        public const string PRICE_PROMOTION = "P";

        [DataMember] public string keyProductID;
        [DataMember] public string keyPriceLevelID;
        [DataMember] public string keyAccountID;
        [DataMember] public string keySellUnitID;
        [DataMember] public string keyPriceGroupID;
        [DataMember] public decimal quantity;
        [DataMember] public decimal price;
        [DataMember] public decimal taxRate;
        [DataMember] public string referenceID;
        [DataMember] public string referenceType;
        [DataMember] public string drop;
    }

    /// <summary>A price level that products are priced at.</summary>
    [DataContract]
    public class ESDRecordPriceLevel : ESDRecord
    {
        [DataMember] public string keyPriceLevelID;
        [DataMember] public string label;
    }

    /// <summary>A product with its descriptions, measures, stock settings and sell units.</summary>
    [DataContract]
    public class ESDRecordProduct : ESDRecord
    {
        [DataMember] public string keyProductID;
        [DataMember] public string productCode;
        [DataMember] public string productSearchCode;
        [DataMember] public string barcode;
        [DataMember] public string barcodeInner;
        [DataMember] public string brand;
        [DataMember] public string name;
        [DataMember] public string description1;
        [DataMember] public string description2;
        [DataMember] public string description3;
        [DataMember] public string description4;
        [DataMember] public string productClass;
        [DataMember] public string UNSPSC;
        [DataMember] public string keySellUnitID;
        [DataMember] public string keyTaxcodeID;
        [DataMember] public string unit;
        [DataMember] public string packUnit;
        [DataMember] public decimal packQuantity;
        [DataMember] public string supplier;
        [DataMember] public string warehouse;
        [DataMember] public decimal averageCost;
        [DataMember] public decimal weight;
        [DataMember] public decimal width;
        [DataMember] public decimal height;
        [DataMember] public decimal depth;
        [DataMember] public string weightUnitMeasureCode;
        [DataMember] public string widthUnitMeasureCode;
        [DataMember] public string heightUnitMeasureCode;
        [DataMember] public string depthUnitMeasureCode;
        [DataMember] public decimal stockQuantity;
        [DataMember] public decimal stockLowQuantity;
        [DataMember] public decimal stockNoneQuantity;
        [DataMember] public long stockAvailableSinceDate;
        [DataMember] public string deliveryTimeInStock;
        [DataMember] public string deliveryTimeNoStock;
        [DataMember] public string isPriceTaxInclusive;
        [DataMember] public string isKitted;
        [DataMember] public string kitProductsSetPrice;
        [DataMember] public string metaTitle;
        [DataMember] public string metaKeywords;
        [DataMember] public string metaDescription;
        [DataMember] public int ordering;
        [DataMember] public ESDRecordSellUnit[] sellUnits;
    }

    /// <summary>A product that is one combination of the field values of its parent product's combination profile.</summary>
    [DataContract]
    public class ESDRecordProductCombination : ESDRecord
    {
        [DataMember] public string keyProductID;
        [DataMember] public string[][] fieldValueCombinations;
    }

    /// <summary>A product whose combinations are other products, under a combination profile.</summary>
    [DataContract]
    public class ESDRecordProductCombinationParent : ESDRecord
    {
        [DataMember] public string keyProductID;
        [DataMember] public string keyComboProfileID;
        [DataMember] public int defaultCombination;
        [DataMember] public ESDRecordProductCombination[] productCombinations;
    }

    /// <summary>A unit a product is sold in, and how many base units it holds.</summary>
    [DataContract]
    public class ESDRecordSellUnit : ESDRecord
    {
        [DataMember] public string keySellUnitID;
        [DataMember] public string keySellUnitParentID;
        [DataMember] public string sellUnitCode;
        [DataMember] public string sellUnitLabel;
        [DataMember] public string isBaseUnit;
        [DataMember] public string isPricedOffBaseUnit;
        [DataMember] public decimal baseQuantity;
        [DataMember] public decimal parentQuantity;
        [DataMember] public decimal minOrderQuantity;
        [DataMember] public decimal incrementOrderQuantity;
        [DataMember] public decimal weight;
        [DataMember] public decimal width;
        [DataMember] public decimal height;
        [DataMember] public decimal depth;
        [DataMember] public string weightUnitMeasureCode;
        [DataMember] public string widthUnitMeasureCode;
        [DataMember] public string heightUnitMeasureCode;
        [DataMember] public string depthUnitMeasureCode;
        [DataMember] public decimal packageWeight;
        [DataMember] public decimal packageWidth;
        [DataMember] public decimal packageHeight;
        [DataMember] public decimal packageDepth;
    }

    /// <summary>The stock quantities of a product (in total or at a location).</summary>
    [DataContract]
    public class ESDRecordStockQuantity : ESDRecord
    {
        [DataMember] public string keyProductID;
        [DataMember] public decimal qtyAvailable;
        [DataMember] public decimal qtyOnHand;
        [DataMember] public decimal qtyOrdered;
        [DataMember] public decimal qtyBackordered;
        [DataMember] public decimal qtyReserved;
        [DataMember] public decimal qtyConsigned;
        [DataMember] public decimal qtyOrderable;
        [DataMember] public long stockAvailableSinceDate;
    }

    /// <summary>A surcharge that can be added to orders.</summary>
    [DataContract]
    public class ESDRecordSurcharge : ESDRecord
    {
        [DataMember] public string keySurchargeID;
        [DataMember] public string surchargeCode;
        [DataMember] public string surchargeLabel;
        [DataMember] public string surchargeType;
        [DataMember] public string description;
        [DataMember] public string keyTaxcodeID;
        [DataMember] public string alwaysShowInOrders;
    }

    /// <summary>A tax code and its percentage rate.</summary>
    [DataContract]
    public class ESDRecordTaxcode : ESDRecord
    {
        [DataMember] public string keyTaxcodeID;
        [DataMember] public string taxcode;
        [DataMember] public string taxcodeLabel;
        [DataMember] public string description;
        [DataMember] public decimal taxcodePercentageRate;
    }

    /// <summary>The alternate codes of products.</summary>
    [DataContract]
    public class ESDocumentAlternateCode : ESDocument
    {
        [DataMember] public ESDRecordAlternateCode[] dataRecords;

        public ESDocumentAlternateCode() { }

        public ESDocumentAlternateCode(int resultStatus, string message, ESDRecordAlternateCode[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    /// <summary>The files attached to products.</summary>
    [DataContract]
    public class ESDocumentAttachment : ESDocument
    {
        [DataMember] public ESDRecordAttachment[] dataRecords;

        public ESDocumentAttachment() { }

        public ESDocumentAttachment(int resultStatus, string message) : base(resultStatus, message) { }

        public ESDocumentAttachment(int resultStatus, string message, ESDRecordAttachment[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    /// <summary>The attribute profiles and the attribute values that products hold for them.</summary>
    [DataContract]
    public class ESDocumentAttribute : ESDocument
    {
        [DataMember] public ESDRecordAttributeValue[] dataRecords;
        [DataMember] public ESDRecordAttributeProfile[] attributeProfiles;

        public ESDocumentAttribute() { }

        public ESDocumentAttribute(int resultStatus, string message) : base(resultStatus, message) { }

        public ESDocumentAttribute(int resultStatus, string message, ESDRecordAttributeProfile[] attributeProfiles, ESDRecordAttributeValue[] dataRecords) : base(resultStatus, message)
        {
            this.attributeProfiles = attributeProfiles;
            this.dataRecords = dataRecords;
        }

        public ESDocumentAttribute(int resultStatus, string message, ESDRecordAttributeProfile[] attributeProfiles, ESDRecordAttributeValue[] dataRecords, Dictionary<string, string> configs) : this(resultStatus, message, attributeProfiles, dataRecords)
        {
            this.configs = configs;
        }
    }

    /// <summary>The categories and the category trees they belong to.</summary>
    [DataContract]
    public class ESDocumentCategory : ESDocument
    {
        [DataMember] public ESDRecordCategory[] dataRecords;
        [DataMember] public ESDRecordCategoryTree[] categoryTreeRecords;

        public ESDocumentCategory() { }

        public ESDocumentCategory(int resultStatus, string message) : base(resultStatus, message) { }

        public ESDocumentCategory(int resultStatus, string message, ESDRecordCategory[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    /// <summary>The flags and their assignments to products.</summary>
    [DataContract]
    public class ESDocumentFlag : ESDocument
    {
        [DataMember] public ESDRecordFlagMapping[] dataRecords;
        [DataMember] public ESDRecordFlag[] flagRecords;

        public ESDocumentFlag() { }

        public ESDocumentFlag(int resultStatus, string message) : base(resultStatus, message) { }

        public ESDocumentFlag(int resultStatus, string message, ESDRecordFlagMapping[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    /// <summary>The images of products, categories or category trees.</summary>
    [DataContract]
    public class ESDocumentImage : ESDocument
    {
        [DataMember] public ESDRecordImage[] dataRecords;

        public ESDocumentImage() { }

        public ESDocumentImage(int resultStatus, string message) : base(resultStatus, message) { }

        public ESDocumentImage(int resultStatus, string message, ESDRecordImage[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    /// <summary>The item groups.</summary>
    [DataContract]
    public class ESDocumentItemGroup : ESDocument
    {
        [DataMember] public ESDRecordItemGroup[] dataRecords;

        public ESDocumentItemGroup() { }

        public ESDocumentItemGroup(int resultStatus, string message, ESDRecordItemGroup[] dataRecords) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
        }

        public ESDocumentItemGroup(int resultStatus, string message, ESDRecordItemGroup[] dataRecords, Dictionary<string, string> configs) : this(resultStatus, message, dataRecords)
        {
            this.configs = configs;
        }
    }

    /// <summary>The item relations.</summary>
    [DataContract]
    public class ESDocumentItemRelation : ESDocument
    {
        [DataMember] public ESDRecordItemRelation[] dataRecords;

        public ESDocumentItemRelation() { }

        public ESDocumentItemRelation(int resultStatus, string message) : base(resultStatus, message) { }

        public ESDocumentItemRelation(int resultStatus, string message, ESDRecordItemRelation[] dataRecords) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
        }

        public ESDocumentItemRelation(int resultStatus, string message, ESDRecordItemRelation[] dataRecords, Dictionary<string, string> configs) : this(resultStatus, message, dataRecords)
        {
            this.configs = configs;
        }
    }

    /// <summary>The components of kit products.</summary>
    [DataContract]
    public class ESDocumentKit : ESDocument
    {
        [DataMember] public ESDRecordKitComponent[] dataRecords;

        public ESDocumentKit() { }

        public ESDocumentKit(int resultStatus, string message) : base(resultStatus, message) { }

        public ESDocumentKit(int resultStatus, string message, ESDRecordKitComponent[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    /// <summary>The locations with their product stock.</summary>
    [DataContract]
    public class ESDocumentLocation : ESDocument
    {
        [DataMember] public ESDRecordLocation[] dataRecords;

        public ESDocumentLocation() { }

        public ESDocumentLocation(int resultStatus, string message) : base(resultStatus, message) { }

        public ESDocumentLocation(int resultStatus, string message, ESDRecordLocation[] dataRecords) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
        }

        public ESDocumentLocation(int resultStatus, string message, ESDRecordLocation[] dataRecords, Dictionary<string, string> configs) : this(resultStatus, message, dataRecords)
        {
            this.configs = configs;
        }
    }

    /// <summary>The makers.</summary>
    [DataContract]
    public class ESDocumentMaker : ESDocument
    {
        [DataMember] public ESDRecordMaker[] dataRecords;

        public ESDocumentMaker() { }

        public ESDocumentMaker(int resultStatus, string message) : base(resultStatus, message) { }

        public ESDocumentMaker(int resultStatus, string message, ESDRecordMaker[] dataRecords) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
        }

        public ESDocumentMaker(int resultStatus, string message, ESDRecordMaker[] dataRecords, Dictionary<string, string> configs) : this(resultStatus, message, dataRecords)
        {
            this.configs = configs;
        }
    }

    /// <summary>The maker models.</summary>
    [DataContract]
    public class ESDocumentMakerModel : ESDocument
    {
        [DataMember] public ESDRecordMakerModel[] dataRecords;

        public ESDocumentMakerModel() { }

        public ESDocumentMakerModel(int resultStatus, string message) : base(resultStatus, message) { }

        public ESDocumentMakerModel(int resultStatus, string message, ESDRecordMakerModel[] dataRecords) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
        }

        public ESDocumentMakerModel(int resultStatus, string message, ESDRecordMakerModel[] dataRecords, Dictionary<string, string> configs) : this(resultStatus, message, dataRecords)
        {
            this.configs = configs;
        }
    }

    /// <summary>The assignments of products, labour and downloads to maker models.</summary>
    [DataContract]
    public class ESDocumentMakerModelMapping : ESDocument
    {
        [DataMember] public ESDRecordMakerModelMapping[] dataRecords;

        public ESDocumentMakerModelMapping() { }

        public ESDocumentMakerModelMapping(int resultStatus, string message) : base(resultStatus, message) { }

        public ESDocumentMakerModelMapping(int resultStatus, string message, ESDRecordMakerModelMapping[] dataRecords) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
        }

        public ESDocumentMakerModelMapping(int resultStatus, string message, ESDRecordMakerModelMapping[] dataRecords, Dictionary<string, string> configs) : this(resultStatus, message, dataRecords)
        {
            this.configs = configs;
        }
    }

    /// <summary>Product prices, and the price groups with the accounts in each.</summary>
    [DataContract]
    public class ESDocumentPrice : ESDocument
    {
        [DataMember] public ESDRecordPrice[] dataRecords;
        [DataMember] public Dictionary<string, string[]> priceGroups = new Dictionary<string, string[]>();

        public ESDocumentPrice() { }

        public ESDocumentPrice(int resultStatus, string message) : base(resultStatus, message) { }

        public ESDocumentPrice(int resultStatus, string message, ESDRecordPrice[] dataRecords) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
        }

        public ESDocumentPrice(int resultStatus, string message, ESDRecordPrice[] dataRecords, Dictionary<string, string> configs) : this(resultStatus, message, dataRecords)
        {
            this.configs = configs;
        }
    }

    /// <summary>The price levels.</summary>
    [DataContract]
    public class ESDocumentPriceLevel : ESDocument
    {
        [DataMember] public ESDRecordPriceLevel[] dataRecords;

        public ESDocumentPriceLevel() { }

        public ESDocumentPriceLevel(int resultStatus, string message) : base(resultStatus, message) { }

        public ESDocumentPriceLevel(int resultStatus, string message, ESDRecordPriceLevel[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    /// <summary>The products.</summary>
    [DataContract]
    public class ESDocumentProduct : ESDocument
    {
        [DataMember] public ESDRecordProduct[] dataRecords;

        public ESDocumentProduct() { }

        public ESDocumentProduct(int resultStatus, string message) : base(resultStatus, message) { }

        public ESDocumentProduct(int resultStatus, string message, ESDRecordProduct[] dataRecords) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
        }

        public ESDocumentProduct(int resultStatus, string message, ESDRecordProduct[] dataRecords, Dictionary<string, string> configs) : this(resultStatus, message, dataRecords)
        {
            this.configs = configs;
        }
    }

    /// <summary>The products that have combinations, and the combination profiles.</summary>
    [DataContract]
    public class ESDocumentProductCombination : ESDocument
    {
        [DataMember] public ESDRecordProductCombinationParent[] dataRecords;
        [DataMember] public ESDRecordCombinationProfile[] combinationProfiles;

        public ESDocumentProductCombination() { }

        public ESDocumentProductCombination(int resultStatus, string message, ESDRecordProductCombinationParent[] dataRecords, ESDRecordCombinationProfile[] combinationProfiles) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.combinationProfiles = combinationProfiles;
        }

        public ESDocumentProductCombination(int resultStatus, string message, ESDRecordProductCombinationParent[] dataRecords, ESDRecordCombinationProfile[] combinationProfiles, Dictionary<string, string> configs) : this(resultStatus, message, dataRecords, combinationProfiles)
        {
            this.configs = configs;
        }
    }

    /// <summary>The sell units.</summary>
    [DataContract]
    public class ESDocumentSellUnit : ESDocument
    {
        [DataMember] public ESDRecordSellUnit[] dataRecords;

        public ESDocumentSellUnit() { }

        public ESDocumentSellUnit(int resultStatus, string message) : base(resultStatus, message) { }

        public ESDocumentSellUnit(int resultStatus, string message, ESDRecordSellUnit[] dataRecords) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
        }

        public ESDocumentSellUnit(int resultStatus, string message, ESDRecordSellUnit[] dataRecords, Dictionary<string, string> configs) : this(resultStatus, message, dataRecords)
        {
            this.configs = configs;
        }
    }

    /// <summary>The stock quantities of products.</summary>
    [DataContract]
    public class ESDocumentStockQuantity : ESDocument
    {
        [DataMember] public ESDRecordStockQuantity[] dataRecords;

        public ESDocumentStockQuantity() { }

        public ESDocumentStockQuantity(int resultStatus, string message) : base(resultStatus, message) { }

        public ESDocumentStockQuantity(int resultStatus, string message, ESDRecordStockQuantity[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    /// <summary>The surcharges.</summary>
    [DataContract]
    public class ESDocumentSurcharge : ESDocument
    {
        [DataMember] public ESDRecordSurcharge[] dataRecords;

        public ESDocumentSurcharge() { }

        public ESDocumentSurcharge(int resultStatus, string message) : base(resultStatus, message) { }

        public ESDocumentSurcharge(int resultStatus, string message, ESDRecordSurcharge[] dataRecords) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
        }

        public ESDocumentSurcharge(int resultStatus, string message, ESDRecordSurcharge[] dataRecords, Dictionary<string, string> configs) : this(resultStatus, message, dataRecords)
        {
            this.configs = configs;
        }
    }

    /// <summary>The tax codes.</summary>
    [DataContract]
    public class ESDocumentTaxcode : ESDocument
    {
        [DataMember] public ESDRecordTaxcode[] dataRecords;

        public ESDocumentTaxcode() { }

        public ESDocumentTaxcode(int resultStatus, string message) : base(resultStatus, message) { }

        public ESDocumentTaxcode(int resultStatus, string message, ESDRecordTaxcode[] dataRecords) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
        }

        public ESDocumentTaxcode(int resultStatus, string message, ESDRecordTaxcode[] dataRecords, Dictionary<string, string> configs) : this(resultStatus, message, dataRecords)
        {
            this.configs = configs;
        }
    }
}
