// Stand-in for the ecommerce document library: written from the callers in this repository only.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EcommerceStandardsDocuments
{
    [DataContract]
    public class ESDRecordAlternateCode : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordAttachment : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordAttribute : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordAttributeProfile : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordAttributeValue : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCategory : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCategoryTree : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCombinationProfile : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordCombinationProfileField : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordFlag : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordFlagMapping : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordImage : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordItemGroup : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordItemRelation : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordKitComponent : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordLocation : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordMaker : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordMakerModel : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordMakerModelMapping : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordPrice : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordPriceLevel : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordProduct : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordProductCombination : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordProductCombinationParent : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordSellUnit : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordStockQuantity : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordSurcharge : ESDRecord
    {
    }

    [DataContract]
    public class ESDRecordTaxcode : ESDRecord
    {
    }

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

    [DataContract]
    public class ESDocumentAttachment : ESDocument
    {
        [DataMember] public ESDRecordAttachment[] dataRecords;

        public ESDocumentAttachment() { }

        public ESDocumentAttachment(int resultStatus, string message, ESDRecordAttachment[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentAttribute : ESDocument
    {
        [DataMember] public ESDRecordAttributeValue[] dataRecords;

        public ESDocumentAttribute() { }

        public ESDocumentAttribute(int resultStatus, string message, ESDRecordAttributeValue[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentCategory : ESDocument
    {
        [DataMember] public ESDRecordCategory[] dataRecords;

        public ESDocumentCategory() { }

        public ESDocumentCategory(int resultStatus, string message, ESDRecordCategory[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentFlag : ESDocument
    {
        [DataMember] public ESDRecordFlagMapping[] dataRecords;

        public ESDocumentFlag() { }

        public ESDocumentFlag(int resultStatus, string message, ESDRecordFlagMapping[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentImage : ESDocument
    {
        [DataMember] public ESDRecordImage[] dataRecords;

        public ESDocumentImage() { }

        public ESDocumentImage(int resultStatus, string message, ESDRecordImage[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentItemGroup : ESDocument
    {
        [DataMember] public ESDRecordItemGroup[] dataRecords;

        public ESDocumentItemGroup() { }

        public ESDocumentItemGroup(int resultStatus, string message, ESDRecordItemGroup[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentItemRelation : ESDocument
    {
        [DataMember] public ESDRecordItemRelation[] dataRecords;

        public ESDocumentItemRelation() { }

        public ESDocumentItemRelation(int resultStatus, string message, ESDRecordItemRelation[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentKit : ESDocument
    {
        [DataMember] public ESDRecordKitComponent[] dataRecords;

        public ESDocumentKit() { }

        public ESDocumentKit(int resultStatus, string message, ESDRecordKitComponent[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentLocation : ESDocument
    {
        [DataMember] public ESDRecordLocation[] dataRecords;

        public ESDocumentLocation() { }

        public ESDocumentLocation(int resultStatus, string message, ESDRecordLocation[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentMaker : ESDocument
    {
        [DataMember] public ESDRecordMaker[] dataRecords;

        public ESDocumentMaker() { }

        public ESDocumentMaker(int resultStatus, string message, ESDRecordMaker[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentMakerModel : ESDocument
    {
        [DataMember] public ESDRecordMakerModel[] dataRecords;

        public ESDocumentMakerModel() { }

        public ESDocumentMakerModel(int resultStatus, string message, ESDRecordMakerModel[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentMakerModelMapping : ESDocument
    {
        [DataMember] public ESDRecordMakerModelMapping[] dataRecords;

        public ESDocumentMakerModelMapping() { }

        public ESDocumentMakerModelMapping(int resultStatus, string message, ESDRecordMakerModelMapping[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentPrice : ESDocument
    {
        [DataMember] public ESDRecordPrice[] dataRecords;

        public ESDocumentPrice() { }

        public ESDocumentPrice(int resultStatus, string message, ESDRecordPrice[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentPriceLevel : ESDocument
    {
        [DataMember] public ESDRecordPriceLevel[] dataRecords;

        public ESDocumentPriceLevel() { }

        public ESDocumentPriceLevel(int resultStatus, string message, ESDRecordPriceLevel[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentProduct : ESDocument
    {
        [DataMember] public ESDRecordProduct[] dataRecords;

        public ESDocumentProduct() { }

        public ESDocumentProduct(int resultStatus, string message, ESDRecordProduct[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentProductCombination : ESDocument
    {
        [DataMember] public ESDRecordCombinationProfile[] dataRecords;

        public ESDocumentProductCombination() { }

        public ESDocumentProductCombination(int resultStatus, string message, ESDRecordCombinationProfile[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentSellUnit : ESDocument
    {
        [DataMember] public ESDRecordSellUnit[] dataRecords;

        public ESDocumentSellUnit() { }

        public ESDocumentSellUnit(int resultStatus, string message, ESDRecordSellUnit[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentStockQuantity : ESDocument
    {
        [DataMember] public ESDRecordStockQuantity[] dataRecords;

        public ESDocumentStockQuantity() { }

        public ESDocumentStockQuantity(int resultStatus, string message, ESDRecordStockQuantity[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentSurcharge : ESDocument
    {
        [DataMember] public ESDRecordSurcharge[] dataRecords;

        public ESDocumentSurcharge() { }

        public ESDocumentSurcharge(int resultStatus, string message, ESDRecordSurcharge[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }

    [DataContract]
    public class ESDocumentTaxcode : ESDocument
    {
        [DataMember] public ESDRecordTaxcode[] dataRecords;

        public ESDocumentTaxcode() { }

        public ESDocumentTaxcode(int resultStatus, string message, ESDRecordTaxcode[] dataRecords, Dictionary<string, string> configs) : base(resultStatus, message)
        {
            this.dataRecords = dataRecords;
            this.configs = configs;
        }
    }
}
