/*
 * Gives the importer short compile-time names for three things: the web service JSON data source
 * type, the field types and the document field names it reads and writes. The data source type
 * constants take their value from ConnectorLibrary.AdaptorDataSource. The content and field type
 * constants take theirs from the class's DATA_FIELD_TYPE_ values, so each alias follows its source
 * if that value changes. FIELD_NAME sets each constant to the text of its own identifier with
 * nameof, so the strings match the field names spelled in code, letter case included. Nothing here
 * holds state or runs; each value is a const that the compiler substitutes wherever it is used.
 */
namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataImporter
    {
        // The names that importOrderSale and importOrderPurchase give to values that AdaptorDataSourceTypeWSJSONDataImporter.cs and
        // AdaptorDataSource hold: the web service JSON data source type, the field types, and the document field names
        // (each the name itself, as the sibling data sources write them).
        private const int DATA_SOURCE_TYPE_WS_JSON = ConnectorLibrary.AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON;
        /// <summary>
        /// Holds the same value as DATA_SOURCE_TYPE_WS_JSON just above, so either name compares
        /// equal to a web service JSON data source's type, and both follow the library constant.
        /// </summary>
        private const int DATA_SOURCE_TYPE_WEB_SERVICE_JSON = ConnectorLibrary.AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON;
        /// <summary>
        /// Each content type is the same integer as its field type, so DATA_CONTENT_TYPE_STRING
        /// equals DATA_FIELD_TYPE_STRING, and likewise for INT and DECIMAL; a test written against
        /// one name also accepts the other.
        /// </summary>
        private const int DATA_CONTENT_TYPE_STRING = DATA_FIELD_TYPE_STRING, DATA_CONTENT_TYPE_INT = DATA_FIELD_TYPE_INT, DATA_CONTENT_TYPE_DECIMAL = DATA_FIELD_TYPE_DECIMAL;

        /// <summary>
        /// Groups the type constants under a FIELD_TYPE prefix; the class is static, so it has no
        /// instances and only carries these values.
        /// </summary>
        private static class FIELD_TYPE
        {
            /// <summary>
            /// ENUMERATION shares the string field type's value, so an enumeration field is handled
            /// exactly as a STRING field and FIELD_TYPE.ENUMERATION == FIELD_TYPE.STRING is true. A
            /// switch over these values cannot list both as separate case labels, because duplicate
            /// case constants do not compile.
            /// </summary>
            public const int STRING = DATA_FIELD_TYPE_STRING, INT = DATA_FIELD_TYPE_INT, DECIMAL = DATA_FIELD_TYPE_DECIMAL, ENUMERATION = DATA_FIELD_TYPE_STRING;
        }

        /// <summary>
        /// Groups the field names under a FIELD_NAME prefix; being const strings, they can serve as
        /// switch case labels and attribute arguments as well as dictionary keys.
        /// </summary>
        private static class FIELD_NAME
        {
            /// <summary>
            /// Each value comes from nameof on its own identifier, so FIELD_NAME.keyProductID is
            /// the string "keyProductID" and FIELD_NAME.UNSPSC is "UNSPSC". Renaming an identifier
            /// therefore also changes the text that is matched, and an ordinal comparison treats a
            /// different letter case as a different field. A new field is added as name =
            /// nameof(name) in this list; a duplicate name does not compile.
            /// </summary>
            public const string
                UNSPSC = nameof(UNSPSC), accountDiscountRate = nameof(accountDiscountRate), accountTerritory = nameof(accountTerritory),
                attributeCode = nameof(attributeCode), attributeName = nameof(attributeName), attributeValue = nameof(attributeValue),
                billingAddress1 = nameof(billingAddress1), billingAddress2 = nameof(billingAddress2), billingAddress3 = nameof(billingAddress3),
                billingContact = nameof(billingContact), billingCountryCodeISO2 = nameof(billingCountryCodeISO2), billingCountryCodeISO3 = nameof(billingCountryCodeISO3),
                billingCountryName = nameof(billingCountryName), billingDescription = nameof(billingDescription), billingEmail = nameof(billingEmail),
                billingFax = nameof(billingFax), billingOrgName = nameof(billingOrgName), billingPhone = nameof(billingPhone),
                billingPostcode = nameof(billingPostcode), billingRegionName = nameof(billingRegionName), createdDate = nameof(createdDate),
                currencyISOCode = nameof(currencyISOCode), customerAccountCode = nameof(customerAccountCode), customerAccountName = nameof(customerAccountName),
                customerAuthorityNumberLabels = nameof(customerAuthorityNumberLabels), customerAuthorityNumberTypes = nameof(customerAuthorityNumberTypes), customerAuthorityNumbers = nameof(customerAuthorityNumbers),
                customerEntity = nameof(customerEntity), customerOrgName = nameof(customerOrgName), customerPersonName = nameof(customerPersonName),
                deliveryAddress1 = nameof(deliveryAddress1), deliveryAddress2 = nameof(deliveryAddress2), deliveryAddress3 = nameof(deliveryAddress3),
                deliveryCode = nameof(deliveryCode), deliveryContact = nameof(deliveryContact), deliveryCountryCodeISO2 = nameof(deliveryCountryCodeISO2),
                deliveryCountryCodeISO3 = nameof(deliveryCountryCodeISO3), deliveryCountryName = nameof(deliveryCountryName), deliveryDate = nameof(deliveryDate),
                deliveryDescription = nameof(deliveryDescription), deliveryEmail = nameof(deliveryEmail), deliveryFax = nameof(deliveryFax),
                deliveryLineCode = nameof(deliveryLineCode), deliveryOrgName = nameof(deliveryOrgName), deliveryPhone = nameof(deliveryPhone),
                deliveryPostcode = nameof(deliveryPostcode), deliveryPurchaseOrderCode = nameof(deliveryPurchaseOrderCode), deliveryRegionName = nameof(deliveryRegionName),
                depth = nameof(depth), depthUnitMeasureCode = nameof(depthUnitMeasureCode), dispatchedDate = nameof(dispatchedDate),
                downloadCode = nameof(downloadCode), downloadDescription = nameof(downloadDescription), downloadName = nameof(downloadName),
                eCommerceSystemID = nameof(eCommerceSystemID), eCommerceUserID = nameof(eCommerceUserID), eCommerceUserName = nameof(eCommerceUserName),
                email = nameof(email), entitySetPrice = nameof(entitySetPrice), externalKeyLocationID = nameof(externalKeyLocationID),
                externalLocationCode = nameof(externalLocationCode), externalLocationName = nameof(externalLocationName), freightCarrierAccountCode = nameof(freightCarrierAccountCode),
                freightCarrierCode = nameof(freightCarrierCode), freightCarrierConsignCode = nameof(freightCarrierConsignCode), freightCarrierName = nameof(freightCarrierName),
                freightCarrierServiceCode = nameof(freightCarrierServiceCode), freightCarrierTrackingCode = nameof(freightCarrierTrackingCode), freightSystemRefCode = nameof(freightSystemRefCode),
                height = nameof(height), heightUnitMeasureCode = nameof(heightUnitMeasureCode), instructions = nameof(instructions),
                internalID = nameof(internalID), invoiceCode = nameof(invoiceCode), invoiceLineCode = nameof(invoiceLineCode),
                invoiceNumbers = nameof(invoiceNumbers), isDropship = nameof(isDropship), isKitted = nameof(isKitted),
                isMultiLocation = nameof(isMultiLocation), isPriceFree = nameof(isPriceFree), isProductsDelivered = nameof(isProductsDelivered),
                isReserved = nameof(isReserved), keyAttributeID = nameof(keyAttributeID), keyAttributeProfileID = nameof(keyAttributeProfileID),
                keyCustomerAccountID = nameof(keyCustomerAccountID), keyDownloadID = nameof(keyDownloadID), keyLabourID = nameof(keyLabourID),
                keyLocationID = nameof(keyLocationID), keyPaymentTypeID = nameof(keyPaymentTypeID), keyProductID = nameof(keyProductID),
                keySalesOrderID = nameof(keySalesOrderID), keySalesOrderLineAttributeProfileID = nameof(keySalesOrderLineAttributeProfileID), keySalesOrderLineID = nameof(keySalesOrderLineID),
                keySalesOrderSurchargeID = nameof(keySalesOrderSurchargeID), keySalesRepID = nameof(keySalesRepID), keySellUnitID = nameof(keySellUnitID),
                keySurchargeID = nameof(keySurchargeID), keyTaxcodeID = nameof(keyTaxcodeID), kittedProductSetPrice = nameof(kittedProductSetPrice),
                labourCode = nameof(labourCode), labourDescription = nameof(labourDescription), labourName = nameof(labourName),
                language = nameof(language), lineType = nameof(lineType), locationCode = nameof(locationCode),
                locationName = nameof(locationName), modifiedDate = nameof(modifiedDate), paymentAmount = nameof(paymentAmount),
                paymentMethod = nameof(paymentMethod), paymentProprietaryCode = nameof(paymentProprietaryCode), paymentReceipt = nameof(paymentReceipt),
                paymentStatus = nameof(paymentStatus), priceExTax = nameof(priceExTax), priceIncTax = nameof(priceIncTax),
                priceReferenceCode = nameof(priceReferenceCode), priceReferenceType = nameof(priceReferenceType), priceTax = nameof(priceTax),
                priceTotalExTax = nameof(priceTotalExTax), priceTotalIncTax = nameof(priceTotalIncTax), priceTotalTax = nameof(priceTotalTax),
                priceTotalUndiscountedExTax = nameof(priceTotalUndiscountedExTax), priceTotalUndiscountedIncTax = nameof(priceTotalUndiscountedIncTax), priceTotalUndiscountedTax = nameof(priceTotalUndiscountedTax),
                priceUndiscountedExTax = nameof(priceUndiscountedExTax), priceUndiscountedIncTax = nameof(priceUndiscountedIncTax), priceUndiscountedTax = nameof(priceUndiscountedTax),
                processedDate = nameof(processedDate), productCode = nameof(productCode), productDescription = nameof(productDescription),
                productName = nameof(productName), profileCode = nameof(profileCode), profileName = nameof(profileName),
                purchaseOrderDownloadCode = nameof(purchaseOrderDownloadCode), purchaseOrderKeyPurchaseUnitID = nameof(purchaseOrderKeyPurchaseUnitID), purchaseOrderLabourCode = nameof(purchaseOrderLabourCode),
                purchaseOrderLineCode = nameof(purchaseOrderLineCode), purchaseOrderLineNumber = nameof(purchaseOrderLineNumber), purchaseOrderNumber = nameof(purchaseOrderNumber),
                purchaseOrderPriceExTax = nameof(purchaseOrderPriceExTax), purchaseOrderPriceIncTax = nameof(purchaseOrderPriceIncTax), purchaseOrderPriceTax = nameof(purchaseOrderPriceTax),
                purchaseOrderPriceTotalExTax = nameof(purchaseOrderPriceTotalExTax), purchaseOrderPriceTotalIncTax = nameof(purchaseOrderPriceTotalIncTax), purchaseOrderPriceTotalTax = nameof(purchaseOrderPriceTotalTax),
                purchaseOrderProductCode = nameof(purchaseOrderProductCode), purchaseOrderUnitName = nameof(purchaseOrderUnitName), purchaserSystemCode = nameof(purchaserSystemCode),
                purchaserSystemID = nameof(purchaserSystemID), purchaserSystemName = nameof(purchaserSystemName), quantity = nameof(quantity),
                receivedDate = nameof(receivedDate), salesOrderCode = nameof(salesOrderCode), salesOrderNumber = nameof(salesOrderNumber),
                salesRepCode = nameof(salesRepCode), salesRepIndividual = nameof(salesRepIndividual), salesRepName = nameof(salesRepName),
                sellUnitBaseQuantity = nameof(sellUnitBaseQuantity), sellerSystemCode = nameof(sellerSystemCode), sellerSystemID = nameof(sellerSystemID),
                sellerSystemName = nameof(sellerSystemName), sentDate = nameof(sentDate), shippingMethod = nameof(shippingMethod),
                supplierItemCode = nameof(supplierItemCode), surchargeCode = nameof(surchargeCode), surchargeDescription = nameof(surchargeDescription),
                surchargeLabel = nameof(surchargeLabel), surchargeLineNumber = nameof(surchargeLineNumber), taxRate = nameof(taxRate),
                taxcode = nameof(taxcode), taxcodeLabel = nameof(taxcodeLabel), textDescription = nameof(textDescription),
                totalDownloads = nameof(totalDownloads), totalLabour = nameof(totalLabour), totalLines = nameof(totalLines),
                totalPriceExTax = nameof(totalPriceExTax), totalPriceIncTax = nameof(totalPriceIncTax), totalPriceUndiscountedExTax = nameof(totalPriceUndiscountedExTax),
                totalPriceUndiscountedIncTax = nameof(totalPriceUndiscountedIncTax), totalPriceUndiscountedTax = nameof(totalPriceUndiscountedTax), totalProducts = nameof(totalProducts),
                totalSurchargeExTax = nameof(totalSurchargeExTax), totalSurchargeIncTax = nameof(totalSurchargeIncTax), totalSurchargeItems = nameof(totalSurchargeItems),
                totalSurchargeTax = nameof(totalSurchargeTax), totalTax = nameof(totalTax), totalVolume = nameof(totalVolume),
                totalVolumeMeasureCode = nameof(totalVolumeMeasureCode), totalWeight = nameof(totalWeight), totalWeightMeasureCode = nameof(totalWeightMeasureCode),
                unitName = nameof(unitName), volume = nameof(volume), volumeUnitMeasureCode = nameof(volumeUnitMeasureCode),
                weight = nameof(weight), weightUnitMeasureCode = nameof(weightUnitMeasureCode), width = nameof(width),
                widthUnitMeasureCode = nameof(widthUnitMeasureCode);
        }
    }
}
