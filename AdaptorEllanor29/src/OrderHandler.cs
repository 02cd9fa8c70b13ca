/*
 * Converts an xCBL 3.0 purchase order into ESD order records, and builds an xCBL 3.0 invoice from
 * an ESD invoice. parsexCBL3Order reads the Order element's OrderHeader and OrderDetail. It copies
 * party identifiers, addresses, currency, transport details and line items into a new
 * ESDRecordOrderSale, and puts the seller's address into a separate out record. It records a
 * message for each section it cannot read, then throws one exception holding all of them.
 * reconcileXCBL30OrderToInvoice takes that order record and supplier address back, together with
 * an invoice, the buyer and seller accounts and tax codes, and writes a new Invoice document whose
 * parties repeat the identifiers read from the order. The two methods share no state: the caller
 * passes values from the first into the second, and invoice lines find their unit by matching the
 * order's product codes.
 */
using System;

namespace AdaptorEllanor29
{
    /// <summary>
    /// OrderHandler
    /// Description: Populates order details from the xCBL3.0 format into the neutral format
    ///              and using the reconciliation documents back in the xCBL 3.0 format
    /// </summary>
    public static class OrderHandler
    {

        /// <summary>
        /// This method takes the xCBL30 XML document and converts in the CPP web order.
	    /// </summary>
        public static EcommerceStandardsDocuments.ESDRecordOrderSale parsexCBL3Order(System.Xml.XmlDocument xCBL30XMLDocument, string userAccountID, out EcommerceStandardsDocuments.ESDRecordCustomerAccountAddress supplierAddress)
        {
            string eTag = "Order";
            // The XmlDocument indexer returns the first child element named Order, or null when
            // the document element has any other name. In that case both the header and the detail
            // parsing are skipped.
            System.Xml.XmlElement docRootElement = xCBL30XMLDocument[eTag];
            System.Xml.XmlElement headerElement, detailElement;

            //Below subelements all have the same tag name.
            System.Xml.XmlElement subElement1, subElement2, subElement3;

            // The record is created before any parsing, so each section fills its own fields on
            // its own. A section that fails leaves its fields at whatever values the record was
            // constructed with.
            EcommerceStandardsDocuments.ESDRecordOrderSale webOrder = new EcommerceStandardsDocuments.ESDRecordOrderSale();

            //Generate the date (UTC timezone).
            DateTime UTC1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // DateTime.Subtract ignores Kind, so the current time is taken in UTC to count
            // milliseconds from the epoch to the UTC instant.
            webOrder.sentDate = (long)DateTime.UtcNow.Subtract(UTC1970).TotalMilliseconds;

            //Set payment methodt to Account (no credict card used).
            webOrder.paymentMethod = EcommerceStandardsDocuments.ESDRecordOrderSale.PAYMENT_METHOD_ACCOUNT;

            //No web user for XML web orders
            webOrder.eCommerceUserName = "";

            // The out parameter is created first because C# requires it to be assigned on every
            // path, including the path where no Order element exists. The seller's NameAddress
            // values are written into it further down.
            supplierAddress = new EcommerceStandardsDocuments.ESDRecordCustomerAccountAddress();
            // Messages build up here as newline-terminated lines, one per failed section, and
            // parsing continues after each failure. A non-empty string at the end becomes a single
            // exception, so the method returns only when no section failed and an account code was
            // found.
            string errorMessages = "";

            if (docRootElement != null)
            {
                // Each indexer returns null for a missing element. The header and detail are
                // checked separately, so a missing header still lets the line items be read, and a
                // missing detail still lets the header be read; whichever is absent adds its own
                // message.
                headerElement = docRootElement["OrderHeader"];
                detailElement = docRootElement["OrderDetail"];

                if (headerElement != null)
                {
                    // Chained indexers throw NullReferenceException as soon as one element on the
                    // path is missing, and each try block turns that into one message for its
                    // section. Assignments made inside a block before the failing step keep their
                    // values.
                    try
                    {
                        webOrder.purchaseOrderNumber = headerElement["OrderNumber"]["BuyerOrderNumber"].InnerText;
                        // The sales order code is built from the buyer's PO number. For example, a
                        // BuyerOrderNumber of 4500123 gives WEBEDI-4500123, and the invoice
                        // builder later echoes the PO number itself as its PurchaseOrderReference.
                        webOrder.salesOrderCode = "WEBEDI-" + webOrder.purchaseOrderNumber;
                        // Every order parsed here gets the same fixed salesOrderNumber of EDI.
                        webOrder.salesOrderNumber = "EDI";

                        //Set the customer account code from parameter passed - this is temp until account codes are setup.
                        if (!string.IsNullOrWhiteSpace(userAccountID)) webOrder.customerAccountCode = userAccountID;
                        // Both assignments sit after the PO number lookup in the same try block. A
                        // missing BuyerOrderNumber therefore skips them, and the account code can
                        // then come only from a CUST1 marker in the first line item.
                        if (!string.IsNullOrWhiteSpace(userAccountID)) webOrder.keyCustomerAccountID = userAccountID;
                    }
                    catch (Exception) { errorMessages += "Unable to obtain refererence purchase order number from the xCBL file.\n"; }

                    // This check does not stop parsing. An absent OrderType, or any text other
                    // than exactly PurchaseOrder (the ordinal comparison is case- and
                    // whitespace-sensitive), only adds a message, and that message still makes the
                    // method throw at the end.
                    if (headerElement["OrderType"] == null || headerElement["OrderType"].InnerText != "PurchaseOrder")
                    {
                        errorMessages += "The order type of the xCBL file is not the correct type labelled PurchaseOrder.\n";
                    }

                    try
                    {
                        //Get the Buyers Info in the Order Party tag
                        //Check within the ListOfIdentifier and the PartyID - don't know which will contain the system created code
                        //Try them in that order
                        //Most likely the ListOfIdentifier will
                        webOrder.purchaserSystemName = headerElement["OrderParty"]["BuyerParty"]["Party"]["PartyID"]["Identifier"]["Agency"]["AgencyCodedOther"].InnerText;
                        // The system ID is the Ident under PartyID, read after the agency name on
                        // the same path. If that path is missing, the remaining purchaser and
                        // seller identifiers in this block are never read.
                        webOrder.purchaserSystemID = headerElement["OrderParty"]["BuyerParty"]["Party"]["PartyID"]["Identifier"]["Ident"].InnerText;
                        // The purchaser code comes from the first Identifier under
                        // ListOfIdentifier rather than PartyID, so the ID and the code can differ.
                        // The invoice builder writes them back to the same two paths in its
                        // BuyerParty.
                        webOrder.purchaserSystemCode = headerElement["OrderParty"]["BuyerParty"]["Party"]["ListOfIdentifier"]["Identifier"]["Ident"].InnerText;

                        // The seller identifiers are read only after all three purchaser values
                        // succeeded. If a seller path is missing, the purchaser fields set above
                        // keep their values and only the seller fields after the failing step stay
                        // unset.
                        webOrder.sellerSystemName = headerElement["OrderParty"]["SellerParty"]["Party"]["PartyID"]["Identifier"]["Agency"]["AgencyCodedOther"].InnerText;
                        webOrder.sellerSystemID = headerElement["OrderParty"]["SellerParty"]["Party"]["PartyID"]["Identifier"]["Ident"].InnerText;
                        webOrder.sellerSystemCode = headerElement["OrderParty"]["SellerParty"]["Party"]["ListOfIdentifier"]["Identifier"]["Ident"].InnerText;
                    }
                    catch (Exception) { errorMessages += "Unable to obtain the system created by the purchaser from the xCBL file.\n"; }

                    //Get the currency of the transaction
                    try { webOrder.currencyISOCode = headerElement["OrderCurrency"]["Currency"]["CurrencyCoded"].InnerText; }
                    catch (Exception) { errorMessages += "Unable to obtain the currency code from the xCBL file.\n"; }

                    //Billing Address comes from the BuyerParty.
                    try
                    {
                        // Only the path down to NameAddress can throw here. Each field below is
                        // tested for null, so a missing Name1, Street, Region or Country just
                        // leaves that field unset without adding a message.
                        subElement1 = headerElement["OrderParty"]["BuyerParty"]["Party"]["NameAddress"];
                        if (subElement1 != null)
                        {
                            if (subElement1["Name1"] != null) webOrder.billingContact = subElement1["Name1"].InnerText;
                            // Name2 is appended after a single space. For example, Name1 Accounts
                            // and Name2 Dept give a billingContact of "Accounts Dept".
                            if (subElement1["Name2"] != null) webOrder.billingContact += " " + subElement1["Name2"].InnerText;
                            if (subElement1["Street"] != null) webOrder.billingAddress1 = subElement1["Street"].InnerText;
                            if (subElement1["PostalCode"] != null) webOrder.billingPostcode = subElement1["PostalCode"].InnerText;
                            // Region and country are read only when both the outer element and its
                            // coded child exist. The invoice builder writes billingAddress3 back
                            // as RegionCodedOther and billingCountryName as CountryCoded.
                            if (subElement1["Region"] != null && subElement1["Region"]["RegionCodedOther"] != null) webOrder.billingAddress3 = subElement1["Region"]["RegionCodedOther"].InnerText;
                            if (subElement1["Country"] != null && subElement1["Country"]["CountryCoded"] != null) webOrder.billingCountryName = subElement1["Country"]["CountryCoded"].InnerText;
                        }
                    }
                    catch (Exception) { errorMessages += "Unable to obtain the billing address from the xCBL file.\n"; }

                    //Get the Supplier Address (not in the ESD order so pass the report seperately).
                    try
                    {
                        // The seller address is read the same way as the buyer's, but into
                        // supplierAddress. The invoice builder later writes those fields to its
                        // SellerParty NameAddress and contact.
                        subElement1 = headerElement["OrderParty"]["SellerParty"]["Party"]["NameAddress"];
                        if (subElement1 != null)
                        {
                            if (subElement1["Name1"] != null) supplierAddress.contact = subElement1["Name1"].InnerText;
                            if (subElement1["Name2"] != null) supplierAddress.contact += " " + subElement1["Name2"].InnerText;
                            if (subElement1["Street"] != null) supplierAddress.address1 = subElement1["Street"].InnerText;
                            if (subElement1["StreetSupplement1"] != null) supplierAddress.address2 += " " + subElement1["StreetSupplement1"].InnerText;
                            // The postcode, region and country follow the same null-checked
                            // pattern as the billing address, each filling its own supplierAddress
                            // field.
                            if (subElement1["PostalCode"] != null) supplierAddress.postcode = subElement1["PostalCode"].InnerText;
                            if (subElement1["Region"] != null && subElement1["Region"]["RegionCodedOther"] != null) supplierAddress.address3 = subElement1["Region"]["RegionCodedOther"].InnerText;
                            if (subElement1["Country"] != null && subElement1["Country"]["CountryCoded"] != null) supplierAddress.country = subElement1["Country"]["CountryCoded"].InnerText;
                        }
                    }
                    catch (Exception) { errorMessages += "Unable to obtain the supplier address from the xCBL file.\n"; }

                    //Delivery address comes from the ShipToParty.
                    try
                    {
                        // The delivery address comes from ShipToParty. Unlike billing, it gathers
                        // several street-level parts into deliveryAddress1 and takes City as
                        // deliveryAddress2.
                        subElement1 = headerElement["OrderParty"]["ShipToParty"]["Party"]["NameAddress"];
                        if (subElement1 != null)
                        {
                            if (subElement1["Name1"] != null) webOrder.deliveryContact = subElement1["Name1"].InnerText;
                            if (subElement1["Name2"] != null) webOrder.deliveryContact += " " + subElement1["Name2"].InnerText;
                            if (subElement1["RoomNumber"] != null) webOrder.deliveryAddress1 = subElement1["RoomNumber"].InnerText;
                            // The parts are joined with single spaces in room, floor, building,
                            // street order. For example, RoomNumber 5, Floor 2, Building A and
                            // Street Main Rd give "5 2 A Main Rd".
                            if (subElement1["Floor"] != null) webOrder.deliveryAddress1 += " " + subElement1["Floor"].InnerText;
                            if (subElement1["Building"] != null) webOrder.deliveryAddress1 += " " + subElement1["Building"].InnerText;
                            if (subElement1["Street"] != null) webOrder.deliveryAddress1 += " " + subElement1["Street"].InnerText;
                            if (subElement1["City"] != null) webOrder.deliveryAddress2 = subElement1["City"].InnerText;
                            if (subElement1["PostalCode"] != null) webOrder.deliveryPostcode = subElement1["PostalCode"].InnerText;
                            // The country code goes into deliveryCountryName. The delivery fields
                            // are not written into the invoice the second method builds.
                            if (subElement1["Country"] != null && subElement1["Country"]["CountryCoded"] != null) webOrder.deliveryCountryName = subElement1["Country"]["CountryCoded"].InnerText;
                        }
                    }
                    catch (Exception) { errorMessages += "Unable to obtain the delivery address from the xCBL file.\n"; }

                    //Get Shipping Carrier
                    try
                    {
                        // Only the first Transport element under ListOfTransport is read. A
                        // missing path adds a carrier message but does not affect the
                        // instructions, which are read in their own try block below.
                        webOrder.freightCarrierCode = headerElement["ListOfTransport"]["Transport"]["TransportMeans"]["TransportMeansCodedOther"].InnerText;
                    }
                    catch (Exception) { errorMessages += "Unable to obtain the carrier from the xCBL file.\n"; }

                    //Get Shipping Instructions
                    try
                    {
                        // The instructions read here can later be prefixed by a CUST2 value taken
                        // from the first line item. That only happens because the header section
                        // runs before the detail section.
                        webOrder.instructions = headerElement["ListOfTransport"]["Transport"]["ShippingInstructions"].InnerText;
                    }
                    catch (Exception) { errorMessages += "Unable to obtain shipping instructions.\n"; }
                }
                else
                {
                    // Without a header, the purchaser, seller, currency and address fields all
                    // stay unset and userAccountID is never applied. The account code can then
                    // come only from a CUST1 marker in the line items.
                    errorMessages += "Unable to obtain any header details from the xCBL file.\n";
                }

                // Line items are parsed even after header failures, but any message collected
                // anywhere still ends in the exception at the end.
                if (detailElement != null)
                {
                    //Get the order items (detail) and add to document.
                    try
                    {
                        //Get the item details from the eCAT catalogue line item collection.
                        System.Xml.XmlNodeList itemDetailCollection = detailElement["ListOfItemDetail"].GetElementsByTagName("ItemDetail");

                        // One line record is created for each ItemDetail. GetElementsByTagName
                        // above matches ItemDetail elements at any depth under ListOfItemDetail,
                        // not only its direct children; if ListOfItemDetail itself is missing, the
                        // product-details message is recorded.
                        EcommerceStandardsDocuments.ESDRecordOrderSaleLine webOrderLine;
                        // Marks the first line item. Only that line's description is searched for
                        // the CUST1 and CUST2 markers.
                        bool orderLeval = true;

                        //Loop through each of the line item elements in the document.
                        foreach (System.Xml.XmlElement lineItem in itemDetailCollection)
                        {
                            // A missing element on any path below throws out of the whole loop.
                            // Lines already added stay in webOrder.lines, but no later line is
                            // read and the method ends by throwing.
                            webOrderLine = new EcommerceStandardsDocuments.ESDRecordOrderSaleLine();
                            // Every line parsed from the order is typed PRODUCT.
                            webOrderLine.lineType = "PRODUCT";
                            //Get the required details from the line item tag.
                            webOrderLine.productCode = lineItem["BaseItemDetail"]["ItemIdentifiers"]["PartNumbers"]["SellerPartNumber"]["PartNum"]["PartID"].InnerText;
                            // Convert.ToDecimal parses with the current culture, so the machine's
                            // decimal separator decides how a value such as 1.5 is read. Text that
                            // is not a number throws and ends the loop with the product-details
                            // message.
                            webOrderLine.quantity = Convert.ToDecimal(lineItem["BaseItemDetail"]["TotalQuantity"]["Quantity"]["QuantityValue"].InnerText);
                            // This description is the text searched for the CUST markers when this
                            // is the first line. A missing ItemDescription throws before those
                            // checks are reached.
                            webOrderLine.productDescription = lineItem["BaseItemDetail"]["ItemIdentifiers"]["ItemDescription"].InnerText;
                            // The buyer's own line number is kept as priceReferenceCode. The
                            // invoice builder does not use it: it numbers its lines from the
                            // invoice's array position.
                            webOrderLine.priceReferenceCode = lineItem["BaseItemDetail"]["LineItemNum"]["BuyerLineItemNum"].InnerText;
                            // reconcileXCBL30OrderToInvoice finds this unit by matching
                            // productCode and writes it into each invoice line's quantity and
                            // price units.
                            webOrderLine.unitName = lineItem["BaseItemDetail"]["TotalQuantity"]["Quantity"]["UnitOfMeasurement"]["UOMCodedOther"].InnerText;

                            //Special details in the first product description for the account code and instructions
                            if (orderLeval)
                            {
                                //Check if Purchase Order customerAccountCode is in the description
                                if (webOrderLine.productDescription.Contains("CUST1: ") && string.IsNullOrWhiteSpace(webOrder.customerAccountCode))
                                {
                                    // Adding 7 skips the seven characters of "CUST1: " itself. For
                                    // example, "Pen CUST1: ACC42 blue" leaves "ACC42 blue", which
                                    // is cut at the first space to ACC42. This only runs when no
                                    // account code was already set from userAccountID.
                                    string accountCode = webOrderLine.productDescription.Substring(webOrderLine.productDescription.IndexOf("CUST1: ") + 7);
                                    // When no space follows the code, the whole remainder of the
                                    // description becomes the account code. For example, "Pen
                                    // CUST1: ACC42" gives ACC42.
                                    if (accountCode.IndexOf(" ") > -1) webOrder.customerAccountCode = accountCode.Substring(0, accountCode.IndexOf(" "));
                                    else webOrder.customerAccountCode = accountCode;
                                }

                                //Check if Purchase Instructions are in the description
                                if (webOrderLine.productDescription.Contains("CUST2: "))
                                {
                                    // Same extraction as CUST1, but it runs even when the header
                                    // already supplied instructions, and the result is put in
                                    // front of them. For example, "CUST2: Rear-door x" gives
                                    // Rear-door, stored as "Rear-door " followed by the header
                                    // instructions. Only one word survives because the text is cut
                                    // at the first space.
                                    string instructions = webOrderLine.productDescription.Substring(webOrderLine.productDescription.IndexOf("CUST2: ") + 7);
                                    if (instructions.IndexOf(" ") > -1) webOrder.instructions = instructions.Substring(0, instructions.IndexOf(" ")) + " " + webOrder.instructions;
                                    else webOrder.instructions = instructions + " " + webOrder.instructions;
                                }
                                // The flag is cleared inside the first-line branch whether or not
                                // either marker was found, so no later line is searched.
                                orderLeval = false;
                            }

                            //Add the order line to the array in the document.
                            webOrder.lines.Add(webOrderLine);
                        }
                    }
                    catch (Exception) { errorMessages += "Unable to obtain any product details from the xCBL file.\n"; }
                }
                else
                {
                    // A missing OrderDetail adds its own message. No lines are added, so an order
                    // without detail never returns a record.
                    errorMessages += "Unable to obtain any line item details from the xCBL file.\n";
                }
            }

            // This check sits outside the root branch. It is the only one that can add a message
            // when the document has no Order element at all.
            if (string.IsNullOrWhiteSpace(webOrder.customerAccountCode))
            {
                errorMessages += "Unable to obtain the user account code from the xCBL file.\n";
            }

            //If there were error messages during creation of the document then throw a system error so that the adaptor can write to log.
            if (errorMessages.Length > 0) throw new Exception(errorMessages);

            // Reached only when no message was collected in any section.
            return webOrder;
        }

        /// <summary>
        /// This is the document that the ESD engine creates for appication configured for xCBL. One use would be
        /// to send the document to the supplier web service or another legacy client through a static CALL method.
        /// Not all documents are required by all appications. This method will reconcile the original xCBL file and
        /// the webOrder and webInvoice information.
        /// </summary>
        public static System.Xml.XmlDocument reconcileXCBL30OrderToInvoice(EcommerceStandardsDocuments.ESDRecordOrderSale webOrder,
                                                                           EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoice invoice,
                                                                           EcommerceStandardsDocuments.ESDRecordCustomerAccount userAccount, EcommerceStandardsDocuments.ESDRecordCustomerAccount organisation,
                                                                           string taxCategoryCode, string taxCode, decimal taxPercent,
                                                                           EcommerceStandardsDocuments.ESDRecordCustomerAccountAddress supplierAddress)
        {
            // Invoice dates arrive as milliseconds since this UTC epoch, the same scale
            // parsexCBL3Order uses for sentDate.
            DateTime UTC1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // A new, empty document is built from scratch. From the order side, only the values
            // carried in webOrder and supplierAddress reach the invoice.
            System.Xml.XmlDocument xCBL30XMLDocument = new System.Xml.XmlDocument();

            //Language
            string language = "en";

            //Non-alphanumeric character removal pattern (special characters not allowed)
            string alphaNumericPattern = "[^a-zA-Z0-9 -]";

            // These two hold the buyer's tax agency and tax number; the seller has separate
            // variables below.
            string taxAgencyName, taxNumber;

            //Buyers - Authority Names are always the orgnisation and account names
            taxAgencyName = "GovermentOffice";
            string buyerName = userAccount.orgName;
            // Only the first authority number is used, both as the buyer's tax identifier and as
            // its company registration number. An empty array gives an empty string in both
            // places.
            taxNumber = (userAccount.authorityNumbers.Length > 0) ? userAccount.authorityNumbers[0] : "";

            //Sellers - Authority Names are always the orgnisation and account names
            string sellerTaxAgencyName = "GovermentOffice";
            string sellerName = organisation.orgName;
            // The seller follows the same rule: the first authority number of the organisation
            // account, or an empty string.
            string sellerTaxNumber = (organisation.authorityNumbers.Length > 0) ? organisation.authorityNumbers[0] : "";

            //Add the invoice tree under the main node (helps to allow XSLT).
            System.Xml.XmlNode invoiceNode = xCBL30XMLDocument.CreateNode(System.Xml.XmlNodeType.Element, "Invoice", null);
            // Invoice becomes the document element, and every other node is appended beneath it.
            xCBL30XMLDocument.AppendChild(invoiceNode);

            //Main nodes
            System.Xml.XmlNode headerNode = invoiceNode.AppendChild(xCBL30XMLDocument.CreateNode(System.Xml.XmlNodeType.Element, "InvoiceHeader", null));
            // AppendChild always adds at the end, so elements appear in the order of these calls.
            // Header, detail and summary come out in that order, and moving any block below also
            // moves its elements in the output.
            System.Xml.XmlNode itemsNode = invoiceNode.AppendChild(xCBL30XMLDocument.CreateNode(System.Xml.XmlNodeType.Element, "InvoiceDetail", null));
            System.Xml.XmlNode summaryNode = invoiceNode.AppendChild(xCBL30XMLDocument.CreateNode(System.Xml.XmlNodeType.Element, "InvoiceSummary", null));

            //-----------------------------------
            //Invoice Header Tags v3.9 SchemaKey
            //-----------------------------------
            //Invoice number - <InvoiceNumber><Reference><RefNum>12345678</RefNum>
            System.Xml.XmlNode invoiceNumberNode = headerNode.AppendChild(xCBL30XMLDocument.CreateNode(System.Xml.XmlNodeType.Element, "InvoiceNumber", null));
            System.Xml.XmlNode invoiceReferenceNode = invoiceNumberNode.AppendChild(xCBL30XMLDocument.CreateNode(System.Xml.XmlNodeType.Element, "Reference", null));
            // The invoice ID is written here as the header RefNum and again as each line's
            // LineItemNote.
            invoiceReferenceNode.AppendChild(xCBL30XMLDocument.CreateElement("RefNum")).AppendChild(xCBL30XMLDocument.CreateTextNode(invoice.invoiceID));

            //Invoice date
            System.Xml.XmlNode invoiceIssueDate = headerNode.AppendChild(xCBL30XMLDocument.CreateNode(System.Xml.XmlNodeType.Element, "InvoiceIssueDate", null));
            // AddMilliseconds keeps the epoch's Utc kind, which lets ToLocalTime convert the
            // instant into the server's own time zone before formatting.
            DateTime invoiceDate = UTC1970.AddMilliseconds(invoice.invoiceDate);
            invoiceDate = invoiceDate.ToLocalTime();
            // In this custom format, T is copied literally and zzz writes the local offset with a
            // colon. The text is therefore the date digits, then T, then hours:minutes:seconds,
            // then a signed offset such as +10:00.
            invoiceIssueDate.AppendChild(xCBL30XMLDocument.CreateTextNode(invoiceDate.ToString("yyyyMMddTHH:mm:sszzz")));

            //InvoiceReferences
            System.Xml.XmlNode invoicePurchaseOrderReferenceNode = headerNode.AppendChild(xCBL30XMLDocument.CreateElement("InvoiceReferences"))
                                                                             .AppendChild(xCBL30XMLDocument.CreateElement("PurchaseOrderReference"))
                                                                             .AppendChild(xCBL30XMLDocument.CreateElement("PurchaseOrderNumber"))
                                                                             .AppendChild(xCBL30XMLDocument.CreateElement("Reference"))
                                                                             .AppendChild(xCBL30XMLDocument.CreateElement("RefNum"));

            // The PO reference echoes the BuyerOrderNumber that parsexCBL3Order stored, which ties
            // the invoice back to its order.
            invoicePurchaseOrderReferenceNode.AppendChild(xCBL30XMLDocument.CreateTextNode(webOrder.purchaseOrderNumber));

            //InvoicePurpose
            System.Xml.XmlNode invoicePurpose = headerNode.AppendChild(xCBL30XMLDocument.CreateElement("InvoicePurpose"))
                                                           .AppendChild(xCBL30XMLDocument.CreateElement("InvoicePurposeCoded"));

            invoicePurpose.AppendChild(xCBL30XMLDocument.CreateTextNode("Original"));


            //InvoiceType
            System.Xml.XmlNode invoiceTypeNode = headerNode.AppendChild(xCBL30XMLDocument.CreateElement("InvoiceType"));
            // InvoiceTypeCoded Other is paired with InvoiceTypeCodedOther, which holds the actual
            // label. The same pairing of a coded Other with a text value is used below for
            // agencies, regions and units.
            invoiceTypeNode.AppendChild(xCBL30XMLDocument.CreateNode(System.Xml.XmlNodeType.Element, "InvoiceTypeCoded", null))
                           .AppendChild(xCBL30XMLDocument.CreateTextNode("Other"));
            invoiceTypeNode.AppendChild(xCBL30XMLDocument.CreateNode(System.Xml.XmlNodeType.Element, "InvoiceTypeCodedOther", null))
                           .AppendChild(xCBL30XMLDocument.CreateTextNode("Tax Invoice"));

            //Currencies
            headerNode.AppendChild(xCBL30XMLDocument.CreateElement("InvoiceCurrency"))
                      .AppendChild(xCBL30XMLDocument.CreateElement("Currency"))
                      .AppendChild(xCBL30XMLDocument.CreateElement("CurrencyCoded"))
                      .AppendChild(xCBL30XMLDocument.CreateTextNode(invoice.currencyCode));
            // Invoice currency and payment currency both take invoice.currencyCode. The per-line
            // prices further down use the order's currencyISOCode instead.
            headerNode.AppendChild(xCBL30XMLDocument.CreateElement("PaymentCurrency"))
                      .AppendChild(xCBL30XMLDocument.CreateElement("Currency"))
                      .AppendChild(xCBL30XMLDocument.CreateElement("CurrencyCoded"))
                      .AppendChild(xCBL30XMLDocument.CreateTextNode(invoice.currencyCode));

            //Language
            headerNode.AppendChild(xCBL30XMLDocument.CreateElement("InvoiceLanguage"))
                      .AppendChild(xCBL30XMLDocument.CreateElement("Language"))
                      .AppendChild(xCBL30XMLDocument.CreateElement("LanguageCoded"))
                      .AppendChild(xCBL30XMLDocument.CreateTextNode(language));

            //Invoice Parties
            System.Xml.XmlNode invoicePartyNode = headerNode.AppendChild(xCBL30XMLDocument.CreateElement("InvoiceParty"));

            // BuyerParty mirrors the order's BuyerParty layout. PartyID/Identifier carries the
            // system name and ID, then ListOfIdentifier carries the system code, so each
            // identifier read from the order goes back to the path it came from.
            System.Xml.XmlNode invoiceBuyerPartyNode = invoicePartyNode.AppendChild(xCBL30XMLDocument.CreateElement("BuyerParty"))
                                                                       .AppendChild(xCBL30XMLDocument.CreateElement("Party"));

            System.Xml.XmlNode buyerPartyIdentifierNode = invoiceBuyerPartyNode.AppendChild(xCBL30XMLDocument.CreateElement("PartyID"))
                                                                                .AppendChild(xCBL30XMLDocument.CreateElement("Identifier"));

            System.Xml.XmlNode buyerAgencyNode = buyerPartyIdentifierNode.AppendChild(xCBL30XMLDocument.CreateElement("Agency"));
            buyerAgencyNode.AppendChild(xCBL30XMLDocument.CreateElement("AgencyCoded"))
                           .AppendChild(xCBL30XMLDocument.CreateTextNode("Other"));
            buyerAgencyNode.AppendChild(xCBL30XMLDocument.CreateElement("AgencyCodedOther"))
                           .AppendChild(xCBL30XMLDocument.CreateTextNode(webOrder.purchaserSystemName));
            buyerPartyIdentifierNode.AppendChild(xCBL30XMLDocument.CreateElement("Ident"))
                                    .AppendChild(xCBL30XMLDocument.CreateTextNode(webOrder.purchaserSystemID));

            // This Identifier's agency is always coded AssignedByBuyerOrBuyersAgent, with no
            // AgencyCodedOther element.
            System.Xml.XmlNode buyerIdentifierNode = invoiceBuyerPartyNode.AppendChild(xCBL30XMLDocument.CreateElement("ListOfIdentifier"))
                                                                          .AppendChild(xCBL30XMLDocument.CreateElement("Identifier"));
            buyerIdentifierNode.AppendChild(xCBL30XMLDocument.CreateElement("Agency"))
                               .AppendChild(xCBL30XMLDocument.CreateElement("AgencyCoded"))
                               .AppendChild(xCBL30XMLDocument.CreateTextNode("AssignedByBuyerOrBuyersAgent"));
            buyerIdentifierNode.AppendChild(xCBL30XMLDocument.CreateElement("Ident"))
                               .AppendChild(xCBL30XMLDocument.CreateTextNode(webOrder.purchaserSystemCode));

            // The buyer's NameAddress takes the order's billing fields. billingContact serves as
            // Name1 here and again as the ContactName below.
            System.Xml.XmlNode buyerAddressNode = invoiceBuyerPartyNode.AppendChild(xCBL30XMLDocument.CreateElement("NameAddress"));
            buyerAddressNode.AppendChild(xCBL30XMLDocument.CreateElement("Name1"))
                            .AppendChild(xCBL30XMLDocument.CreateTextNode(webOrder.billingContact));
            buyerAddressNode.AppendChild(xCBL30XMLDocument.CreateElement("Street"))
                            .AppendChild(xCBL30XMLDocument.CreateTextNode(webOrder.billingAddress1));
            buyerAddressNode.AppendChild(xCBL30XMLDocument.CreateElement("StreetSupplement1"))
                            .AppendChild(xCBL30XMLDocument.CreateTextNode(webOrder.billingAddress2));
            buyerAddressNode.AppendChild(xCBL30XMLDocument.CreateElement("PostalCode"))
                            .AppendChild(xCBL30XMLDocument.CreateTextNode(webOrder.billingPostcode));
            System.Xml.XmlNode buyerRegionNode = buyerAddressNode.AppendChild(xCBL30XMLDocument.CreateElement("Region"));
            buyerRegionNode.AppendChild(xCBL30XMLDocument.CreateElement("RegionCoded"))
                           .AppendChild(xCBL30XMLDocument.CreateTextNode("Other"));
            buyerRegionNode.AppendChild(xCBL30XMLDocument.CreateElement("RegionCodedOther"))
                           .AppendChild(xCBL30XMLDocument.CreateTextNode(webOrder.billingAddress3));
            buyerAddressNode.AppendChild(xCBL30XMLDocument.CreateElement("Country"))
                            .AppendChild(xCBL30XMLDocument.CreateElement("CountryCoded"))
                            .AppendChild(xCBL30XMLDocument.CreateTextNode(webOrder.billingCountryName));

            // The buyer contact reuses billingContact, is coded PurchasingContact, and carries
            // billingPhone as its one TelephoneNumber.
            System.Xml.XmlNode buyerContactNode = invoiceBuyerPartyNode.AppendChild(xCBL30XMLDocument.CreateElement("OrderContact"))
                                                                       .AppendChild(xCBL30XMLDocument.CreateElement("Contact"));
            buyerContactNode.AppendChild(xCBL30XMLDocument.CreateElement("ContactName"))
                            .AppendChild(xCBL30XMLDocument.CreateTextNode(webOrder.billingContact));
            buyerContactNode.AppendChild(xCBL30XMLDocument.CreateElement("ContactFunction"))
                            .AppendChild(xCBL30XMLDocument.CreateElement("ContactFunctionCoded"))
                            .AppendChild(xCBL30XMLDocument.CreateTextNode("PurchasingContact"));
            System.Xml.XmlNode buyerPhoneContactNode = buyerContactNode.AppendChild(xCBL30XMLDocument.CreateElement("ListOfContactNumber"))
                                                                       .AppendChild(xCBL30XMLDocument.CreateElement("ContactNumber"));
            buyerPhoneContactNode.AppendChild(xCBL30XMLDocument.CreateElement("ContactNumberValue"))
                                 .AppendChild(xCBL30XMLDocument.CreateTextNode(webOrder.billingPhone));
            buyerPhoneContactNode.AppendChild(xCBL30XMLDocument.CreateElement("ContactNumberTypeCoded"))
                                 .AppendChild(xCBL30XMLDocument.CreateTextNode("TelephoneNumber"));

            // Tax information sits under InvoiceParty beside the parties, not inside BuyerParty.
            // Its agency is the fixed name set at the start of the method.
            System.Xml.XmlNode buyerTaxNode = invoicePartyNode.AppendChild(xCBL30XMLDocument.CreateElement("BuyerTaxInformation"));
            System.Xml.XmlNode buyerPartyTaxNode = buyerTaxNode.AppendChild(xCBL30XMLDocument.CreateElement("PartyTaxInformation"));

            System.Xml.XmlNode buyerPartyTaxIdentifierNode = buyerPartyTaxNode.AppendChild(xCBL30XMLDocument.CreateElement("TaxIdentifier"))
                                                                              .AppendChild(xCBL30XMLDocument.CreateElement("Identifier"));
            System.Xml.XmlNode buyerPartyTaxAgencyNode = buyerPartyTaxIdentifierNode.AppendChild(xCBL30XMLDocument.CreateElement("Agency"));
            buyerPartyTaxAgencyNode.AppendChild(xCBL30XMLDocument.CreateElement("AgencyCoded"))
                                   .AppendChild(xCBL30XMLDocument.CreateTextNode("Other"));
            buyerPartyTaxAgencyNode.AppendChild(xCBL30XMLDocument.CreateElement("AgencyCodedOther"))
                                   .AppendChild(xCBL30XMLDocument.CreateTextNode(taxAgencyName));
            buyerPartyTaxIdentifierNode.AppendChild(xCBL30XMLDocument.CreateElement("Ident"))
                                       .AppendChild(xCBL30XMLDocument.CreateTextNode(taxNumber));

            // RegisteredName is the buyer account's organisation name, and the same taxNumber is
            // reused as CompanyRegistrationNumber.
            buyerPartyTaxNode.AppendChild(xCBL30XMLDocument.CreateElement("RegisteredName"))
                             .AppendChild(xCBL30XMLDocument.CreateTextNode(buyerName));
            buyerPartyTaxNode.AppendChild(xCBL30XMLDocument.CreateElement("CompanyRegistrationNumber"))
                             .AppendChild(xCBL30XMLDocument.CreateTextNode(taxNumber));

            //Seller

            //Invoice Parties
            System.Xml.XmlNode sellerPartyNode = invoicePartyNode.AppendChild(xCBL30XMLDocument.CreateElement("SellerParty"))
                                                                 .AppendChild(xCBL30XMLDocument.CreateElement("Party"));
            // The seller party repeats the buyer's layout, but uses the seller identifiers stored
            // on the order.
            System.Xml.XmlNode sellerPartyIdentifierNode = sellerPartyNode.AppendChild(xCBL30XMLDocument.CreateElement("PartyID"))
                                                                            .AppendChild(xCBL30XMLDocument.CreateElement("Identifier"));

            System.Xml.XmlNode sellerAgencyNode = sellerPartyIdentifierNode.AppendChild(xCBL30XMLDocument.CreateElement("Agency"));
            sellerAgencyNode.AppendChild(xCBL30XMLDocument.CreateElement("AgencyCoded"))
                           .AppendChild(xCBL30XMLDocument.CreateTextNode("Other"));
            sellerAgencyNode.AppendChild(xCBL30XMLDocument.CreateElement("AgencyCodedOther"))
                           .AppendChild(xCBL30XMLDocument.CreateTextNode(webOrder.sellerSystemName));
            sellerPartyIdentifierNode.AppendChild(xCBL30XMLDocument.CreateElement("Ident"))
                                    .AppendChild(xCBL30XMLDocument.CreateTextNode(webOrder.sellerSystemID));

            System.Xml.XmlNode sellerIdentifierNode = sellerPartyNode.AppendChild(xCBL30XMLDocument.CreateElement("ListOfIdentifier"))
                                                                          .AppendChild(xCBL30XMLDocument.CreateElement("Identifier"));
            sellerIdentifierNode.AppendChild(xCBL30XMLDocument.CreateElement("Agency"))
                               .AppendChild(xCBL30XMLDocument.CreateElement("AgencyCoded"))
                               .AppendChild(xCBL30XMLDocument.CreateTextNode("AssignedByBuyerOrBuyersAgent"));
            sellerIdentifierNode.AppendChild(xCBL30XMLDocument.CreateElement("Ident"))
                               .AppendChild(xCBL30XMLDocument.CreateTextNode(webOrder.sellerSystemCode));

            // The seller address and contact come from supplierAddress, the out value of
            // parsexCBL3Order, not from the organisation account.
            System.Xml.XmlNode sellerAddressNode = sellerPartyNode.AppendChild(xCBL30XMLDocument.CreateElement("NameAddress"));
            sellerAddressNode.AppendChild(xCBL30XMLDocument.CreateElement("Name1"))
                            .AppendChild(xCBL30XMLDocument.CreateTextNode(supplierAddress.contact));
            sellerAddressNode.AppendChild(xCBL30XMLDocument.CreateElement("Street"))
                            .AppendChild(xCBL30XMLDocument.CreateTextNode(supplierAddress.address1));
            sellerAddressNode.AppendChild(xCBL30XMLDocument.CreateElement("StreetSupplement1"))
                            .AppendChild(xCBL30XMLDocument.CreateTextNode(supplierAddress.address2));
            sellerAddressNode.AppendChild(xCBL30XMLDocument.CreateElement("PostalCode"))
                            .AppendChild(xCBL30XMLDocument.CreateTextNode(supplierAddress.postcode));
            System.Xml.XmlNode sellerRegionNode = sellerAddressNode.AppendChild(xCBL30XMLDocument.CreateElement("Region"));
            sellerRegionNode.AppendChild(xCBL30XMLDocument.CreateElement("RegionCoded"))
                           .AppendChild(xCBL30XMLDocument.CreateTextNode("Other"));
            sellerRegionNode.AppendChild(xCBL30XMLDocument.CreateElement("RegionCodedOther"))
                           .AppendChild(xCBL30XMLDocument.CreateTextNode(supplierAddress.address3));
            sellerAddressNode.AppendChild(xCBL30XMLDocument.CreateElement("Country"))
                            .AppendChild(xCBL30XMLDocument.CreateElement("CountryCoded"))
                            .AppendChild(xCBL30XMLDocument.CreateTextNode(supplierAddress.country));

            System.Xml.XmlNode sellerContactNode = sellerPartyNode.AppendChild(xCBL30XMLDocument.CreateElement("OrderContact"))
                                                                       .AppendChild(xCBL30XMLDocument.CreateElement("Contact"));
            sellerContactNode.AppendChild(xCBL30XMLDocument.CreateElement("ContactName"))
                            .AppendChild(xCBL30XMLDocument.CreateTextNode(supplierAddress.contact));
            // SupplierContact separates this contact from the buyer's PurchasingContact. Its phone
            // number is taken from supplierAddress.phone.
            sellerContactNode.AppendChild(xCBL30XMLDocument.CreateElement("ContactFunction"))
                            .AppendChild(xCBL30XMLDocument.CreateElement("ContactFunctionCoded"))
                            .AppendChild(xCBL30XMLDocument.CreateTextNode("SupplierContact"));
            System.Xml.XmlNode buyerSellerContactNode = sellerContactNode.AppendChild(xCBL30XMLDocument.CreateElement("ListOfContactNumber"))
                                                                       .AppendChild(xCBL30XMLDocument.CreateElement("ContactNumber"));
            buyerSellerContactNode.AppendChild(xCBL30XMLDocument.CreateElement("ContactNumberValue"))
                                 .AppendChild(xCBL30XMLDocument.CreateTextNode(supplierAddress.phone));
            buyerSellerContactNode.AppendChild(xCBL30XMLDocument.CreateElement("ContactNumberTypeCoded"))
                                 .AppendChild(xCBL30XMLDocument.CreateTextNode("TelephoneNumber"));

            // Seller tax information uses the organisation account's name and first authority
            // number, placed after SellerParty under InvoiceParty.
            System.Xml.XmlNode sellerTaxNode = invoicePartyNode.AppendChild(xCBL30XMLDocument.CreateElement("SellerTaxInformation"));
            System.Xml.XmlNode sellerPartyTaxNode = sellerTaxNode.AppendChild(xCBL30XMLDocument.CreateElement("PartyTaxInformation"));

            System.Xml.XmlNode sellerPartyTaxIdentifierNode = sellerPartyTaxNode.AppendChild(xCBL30XMLDocument.CreateElement("TaxIdentifier"))
                                                                              .AppendChild(xCBL30XMLDocument.CreateElement("Identifier"));
            System.Xml.XmlNode sellerPartyTaxAgencyNode = sellerPartyTaxIdentifierNode.AppendChild(xCBL30XMLDocument.CreateElement("Agency"));
            sellerPartyTaxAgencyNode.AppendChild(xCBL30XMLDocument.CreateElement("AgencyCoded"))
                                   .AppendChild(xCBL30XMLDocument.CreateTextNode("Other"));
            sellerPartyTaxAgencyNode.AppendChild(xCBL30XMLDocument.CreateElement("AgencyCodedOther"))
                                   .AppendChild(xCBL30XMLDocument.CreateTextNode(sellerTaxAgencyName));
            sellerPartyTaxIdentifierNode.AppendChild(xCBL30XMLDocument.CreateElement("Ident"))
                                       .AppendChild(xCBL30XMLDocument.CreateTextNode(sellerTaxNumber));

            sellerPartyTaxNode.AppendChild(xCBL30XMLDocument.CreateElement("RegisteredName"))
                             .AppendChild(xCBL30XMLDocument.CreateTextNode(sellerName));
            sellerPartyTaxNode.AppendChild(xCBL30XMLDocument.CreateElement("CompanyRegistrationNumber"))
                             .AppendChild(xCBL30XMLDocument.CreateTextNode(sellerTaxNumber));

            //-----------------------------------
            //Invoice Line Items
            //-----------------------------------

            System.Xml.XmlNode listOfInvoiceItemDetailNode = itemsNode.AppendChild(xCBL30XMLDocument.CreateElement("ListOfInvoiceItemDetail"));

            //Check the invoice line items against the order line items
            for (int index = 0; index < invoice.lines.Length; index++)
            {
                //Search web order details for line item - if we using presonalised pack then could have many matching codes and descritions.
                //Just get one of these from the originating order supplement which contains all the details
                if (invoice.lines[index].quantityDelivered <= 0.0m || string.IsNullOrEmpty(invoice.lines[index].referenceLineCode)) continue;

                // EA is the unit used when no order line has a matching product code.
                string unitName = "EA";
                // The match is exact, case-sensitive string equality between the order line's
                // productCode and the invoice line's lineItemCode. The break makes the first match
                // win.
                foreach (EcommerceStandardsDocuments.ESDRecordOrderSaleLine supplementLine in webOrder.lines)
                {
                    if (supplementLine.productCode == invoice.lines[index].lineItemCode)
                    {
                        unitName = supplementLine.unitName;
                        break;
                    }
                }

                //Line item data.
                EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoiceLine lineItem = invoice.lines[index];
                // A blank or whitespace-only description is replaced with fixed text. A
                // description made only of characters the regex removes, such as "&&", still
                // becomes empty.
                string description = (string.IsNullOrWhiteSpace(lineItem.description)) ? "No Description Set" : lineItem.description;

                //-----------------------------------
                //Invoice Line item v3.6 SchemaKey
                //-----------------------------------
                //InvoiceBaseItemDetail/ItemIdentifiers
                System.Xml.XmlNode invoiceItemDetailNode = listOfInvoiceItemDetailNode.AppendChild(xCBL30XMLDocument.CreateElement("InvoiceItemDetail"));

                System.Xml.XmlNode invoiceBaseItemDetailNode = invoiceItemDetailNode.AppendChild(xCBL30XMLDocument.CreateElement("InvoiceBaseItemDetail"));

                System.Xml.XmlNode invoiceLineItemNode = invoiceBaseItemDetailNode.AppendChild(xCBL30XMLDocument.CreateElement("LineItemNum"));
                // Invoice line item numbers are the array position plus one, padded to four
                // digits: index 0 gives 0001 and index 11 gives 0012. Skipped invoice lines still
                // use up a number, so if index 1 is skipped the written lines are 0001 and 0003.
                // PadLeft never shortens text, so index 9999 gives 10000.
                invoiceLineItemNode.AppendChild(xCBL30XMLDocument.CreateElement("BuyerLineItemNum"))
                                   .AppendChild(xCBL30XMLDocument.CreateTextNode((index + 1).ToString().PadLeft(4, '0')));
                // The seller line item number is always the same as the buyer line item number.
                invoiceLineItemNode.AppendChild(xCBL30XMLDocument.CreateElement("SellerLineItemNum"))
                                   .AppendChild(xCBL30XMLDocument.CreateTextNode((index + 1).ToString().PadLeft(4, '0')));
                invoiceBaseItemDetailNode.AppendChild(xCBL30XMLDocument.CreateElement("LineItemType"))
                                         .AppendChild(xCBL30XMLDocument.CreateElement("LineItemTypeCoded"))
                                         .AppendChild(xCBL30XMLDocument.CreateTextNode("Item"));
                System.Xml.XmlNode invoiceItemIdentifiersNode = invoiceBaseItemDetailNode.AppendChild(xCBL30XMLDocument.CreateElement("ItemIdentifiers"));
                System.Xml.XmlNode invoiceItemPartNumbersNode = invoiceItemIdentifiersNode.AppendChild(xCBL30XMLDocument.CreateElement("PartNumbers"));
                System.Xml.XmlNode invoiceItemPartNumbersSellerNode = invoiceItemPartNumbersNode.AppendChild(xCBL30XMLDocument.CreateElement("SellerPartNumber"));
                // The seller part ID is the invoice line's own code. The BuyerPartNumber below
                // gets only an empty PartID element.
                invoiceItemPartNumbersSellerNode.AppendChild(xCBL30XMLDocument.CreateElement("PartNum"))
                                                .AppendChild(xCBL30XMLDocument.CreateElement("PartID"))
                                                .AppendChild(xCBL30XMLDocument.CreateTextNode(lineItem.lineItemCode));
                System.Xml.XmlNode invoiceItemPartNumbersBuyerNode = invoiceItemPartNumbersNode.AppendChild(xCBL30XMLDocument.CreateElement("BuyerPartNumber"));
                invoiceItemPartNumbersBuyerNode.AppendChild(xCBL30XMLDocument.CreateElement("PartNum"))
                                               .AppendChild(xCBL30XMLDocument.CreateElement("PartID"));
                // The description is written in an ItemDescription element inside ItemIdentifiers. Every
                // character other than a letter, digit, space or hyphen is removed, so "Box (12) &
                // lid" becomes "Box 12  lid".
                invoiceItemIdentifiersNode.AppendChild(xCBL30XMLDocument.CreateElement("ItemDescription"))
                                          .AppendChild(xCBL30XMLDocument.CreateTextNode(System.Text.RegularExpressions.Regex.Replace(description, alphaNumericPattern, "")));

                System.Xml.XmlNode invoiceItemTotalQtyNode = invoiceBaseItemDetailNode.AppendChild(xCBL30XMLDocument.CreateElement("TotalQuantity"))
                                                                                      .AppendChild(xCBL30XMLDocument.CreateElement("Quantity"));
                // The quantity uses the default decimal ToString, so it follows the current
                // culture's separator and has no fixed number of decimals. The money amounts below
                // use F2.
                invoiceItemTotalQtyNode.AppendChild(xCBL30XMLDocument.CreateElement("QuantityValue"))
                                       .AppendChild(xCBL30XMLDocument.CreateTextNode(lineItem.quantityDelivered.ToString()));
                System.Xml.XmlNode invoiceItemUOMNode = invoiceItemTotalQtyNode.AppendChild(xCBL30XMLDocument.CreateElement("UnitOfMeasurement"));
                invoiceItemUOMNode.AppendChild(xCBL30XMLDocument.CreateElement("UOMCoded"))
                                  .AppendChild(xCBL30XMLDocument.CreateTextNode("Other"));
                // The unit found from the order, or EA, is written here and again in the unit
                // price's UnitOfMeasurement.
                invoiceItemUOMNode.AppendChild(xCBL30XMLDocument.CreateElement("UOMCodedOther"))
                                  .AppendChild(xCBL30XMLDocument.CreateTextNode(unitName));

                //-----------------------------------
                //Invoice Line item Price components v3.7 SchemaKey
                //-----------------------------------
                //We only need to send one unit price line and this is the net item price
                //We cannot set discount withiun the line
                System.Xml.XmlNode invoiceItemPricingDetailNode = invoiceItemDetailNode.AppendChild(xCBL30XMLDocument.CreateElement("InvoicePricingDetail"));

                // Each line gets one Price holding a single net UnitPrice. F2 always writes two
                // decimals, so a price of 12.3 becomes 12.30.
                System.Xml.XmlNode invoiceItemPriceListNode = invoiceItemPricingDetailNode.AppendChild(xCBL30XMLDocument.CreateElement("ListOfPrice")).AppendChild(xCBL30XMLDocument.CreateElement("Price")).AppendChild(xCBL30XMLDocument.CreateElement("UnitPrice"));
                invoiceItemPriceListNode.AppendChild(xCBL30XMLDocument.CreateElement("UnitPriceValue"))
                                        .AppendChild(xCBL30XMLDocument.CreateTextNode(lineItem.priceExTax.ToString("F2")));
                // Line-level currency codes use webOrder.currencyISOCode, while the header and
                // summary use invoice.currencyCode.
                invoiceItemPriceListNode.AppendChild(xCBL30XMLDocument.CreateElement("Currency"))
                                        .AppendChild(xCBL30XMLDocument.CreateElement("CurrencyCoded"))
                                        .AppendChild(xCBL30XMLDocument.CreateTextNode(webOrder.currencyISOCode));
                System.Xml.XmlNode invoiceItemHeaderPriceUOM = invoiceItemPriceListNode.AppendChild(xCBL30XMLDocument.CreateElement("UnitOfMeasurement"));
                invoiceItemHeaderPriceUOM.AppendChild(xCBL30XMLDocument.CreateElement("UOMCoded"))
                                         .AppendChild(xCBL30XMLDocument.CreateTextNode("Other"));
                invoiceItemHeaderPriceUOM.AppendChild(xCBL30XMLDocument.CreateElement("UOMCodedOther"))
                                         .AppendChild(xCBL30XMLDocument.CreateTextNode(unitName));

                // For each line's tax, the category and type come from the caller's arguments,
                // while the percentage and amount come from the invoice line's own
                // taxCodeRatePercent and totalPriceTax.
                System.Xml.XmlNode invoiceItemTaxNode = invoiceItemPricingDetailNode.AppendChild(xCBL30XMLDocument.CreateElement("Tax"));
                invoiceItemTaxNode.AppendChild(xCBL30XMLDocument.CreateElement("TaxFunctionQualifierCoded"))
                                  .AppendChild(xCBL30XMLDocument.CreateTextNode("Tax"));
                invoiceItemTaxNode.AppendChild(xCBL30XMLDocument.CreateElement("TaxCategoryCoded"))
                                  .AppendChild(xCBL30XMLDocument.CreateTextNode("Other"));
                invoiceItemTaxNode.AppendChild(xCBL30XMLDocument.CreateElement("TaxCategoryCodedOther"))
                                  .AppendChild(xCBL30XMLDocument.CreateTextNode(taxCategoryCode));
                invoiceItemTaxNode.AppendChild(xCBL30XMLDocument.CreateElement("TaxTypeCoded"))
                                  .AppendChild(xCBL30XMLDocument.CreateTextNode(taxCode));
                invoiceItemTaxNode.AppendChild(xCBL30XMLDocument.CreateElement("TaxPercent"))
                                  .AppendChild(xCBL30XMLDocument.CreateTextNode((lineItem.taxCodeRatePercent).ToString()));
                // The tax amount uses F2 and the percentage uses the default format. For example,
                // a rate of 10 and a tax of 2.4 are written as 10 and 2.40.
                invoiceItemTaxNode.AppendChild(xCBL30XMLDocument.CreateElement("TaxAmount"))
                                  .AppendChild(xCBL30XMLDocument.CreateTextNode((lineItem.totalPriceTax).ToString("F2")));

                // TotalValue and InvoiceCurrencyTotalValue both hold the line's ex-tax total in
                // the order's currency. For example, a totalPriceExTax of 24 is written as 24.00
                // in each.
                System.Xml.XmlNode invoiceLineTotalValue = invoiceItemPricingDetailNode.AppendChild(xCBL30XMLDocument.CreateElement("TotalValue")).AppendChild(xCBL30XMLDocument.CreateElement("MonetaryValue"));
                invoiceLineTotalValue.AppendChild(xCBL30XMLDocument.CreateElement("MonetaryAmount"))
                                     .AppendChild(xCBL30XMLDocument.CreateTextNode(lineItem.totalPriceExTax.ToString("F2")));
                invoiceLineTotalValue.AppendChild(xCBL30XMLDocument.CreateElement("Currency"))
                                     .AppendChild(xCBL30XMLDocument.CreateElement("CurrencyCoded"))
                                     .AppendChild(xCBL30XMLDocument.CreateTextNode(webOrder.currencyISOCode));
                System.Xml.XmlNode invoiceLineTotalPriceValue = invoiceItemPricingDetailNode.AppendChild(xCBL30XMLDocument.CreateElement("InvoiceCurrencyTotalValue"))
                                                                                            .AppendChild(xCBL30XMLDocument.CreateElement("MonetaryValue"));
                invoiceLineTotalPriceValue.AppendChild(xCBL30XMLDocument.CreateElement("MonetaryAmount"))
                                          .AppendChild(xCBL30XMLDocument.CreateTextNode(lineItem.totalPriceExTax.ToString("F2")));
                invoiceLineTotalPriceValue.AppendChild(xCBL30XMLDocument.CreateElement("Currency"))
                                          .AppendChild(xCBL30XMLDocument.CreateElement("CurrencyCoded"))
                                          .AppendChild(xCBL30XMLDocument.CreateTextNode(webOrder.currencyISOCode));

                // LineItemNote repeats the invoice ID on every written line.
                invoiceItemDetailNode.AppendChild(xCBL30XMLDocument.CreateElement("LineItemNote"))
                                     .AppendChild(xCBL30XMLDocument.CreateTextNode(invoice.invoiceID));
            }

            //InvoiceSummary
            summaryNode.AppendChild(xCBL30XMLDocument.CreateElement("NumberOfLines"))
                        .AppendChild(xCBL30XMLDocument.CreateTextNode(invoice.lines.Length.ToString().PadLeft(4, '0')));

            // The totals are written in the fixed order NetValue, GrossValue, TaxValue,
            // TotalAmountPayable, TotalTaxAmount. Each is a MonetaryValue with an F2 amount and
            // the invoice currency, built by reusing totalNodeValue.
            System.Xml.XmlNode invoiceTotalsNode = summaryNode.AppendChild(xCBL30XMLDocument.CreateElement("InvoiceTotals"));

            //Nodes we need to reuse.
            System.Xml.XmlNode totalNodeValue;
            //Header nodes using todate and netdue for total net order value
            totalNodeValue = invoiceTotalsNode.AppendChild(xCBL30XMLDocument.CreateElement("NetValue"))
                                              .AppendChild(xCBL30XMLDocument.CreateElement("MonetaryValue"));
            // The amounts come straight from the invoice, not from the lines written above. For
            // example, 100 ex tax, 10 tax and 110 inc tax give NetValue 100.00, GrossValue 110.00,
            // TaxValue 10.00, TotalAmountPayable 110.00 and TotalTaxAmount 10.00.
            totalNodeValue.AppendChild(xCBL30XMLDocument.CreateElement("MonetaryAmount"))
                          .AppendChild(xCBL30XMLDocument.CreateTextNode(invoice.totalExTax.ToString("F2")));
            totalNodeValue.AppendChild(xCBL30XMLDocument.CreateElement("Currency"))
                          .AppendChild(xCBL30XMLDocument.CreateElement("CurrencyCoded"))
                          .AppendChild(xCBL30XMLDocument.CreateTextNode(invoice.currencyCode));

            //Header nodes using todate and netdue for total net order value
            totalNodeValue = invoiceTotalsNode.AppendChild(xCBL30XMLDocument.CreateElement("GrossValue"))
                                              .AppendChild(xCBL30XMLDocument.CreateElement("MonetaryValue"));
            // GrossValue and TotalAmountPayable both take invoice.totalIncTax.
            totalNodeValue.AppendChild(xCBL30XMLDocument.CreateElement("MonetaryAmount"))
                          .AppendChild(xCBL30XMLDocument.CreateTextNode(invoice.totalIncTax.ToString("F2")));
            totalNodeValue.AppendChild(xCBL30XMLDocument.CreateElement("Currency"))
                          .AppendChild(xCBL30XMLDocument.CreateElement("CurrencyCoded"))
                          .AppendChild(xCBL30XMLDocument.CreateTextNode(invoice.currencyCode));

            //Header node tax
            totalNodeValue = invoiceTotalsNode.AppendChild(xCBL30XMLDocument.CreateElement("TaxValue"))
                                              .AppendChild(xCBL30XMLDocument.CreateElement("MonetaryValue"));
            // TaxValue and TotalTaxAmount both take invoice.totalTax.
            totalNodeValue.AppendChild(xCBL30XMLDocument.CreateElement("MonetaryAmount"))
                          .AppendChild(xCBL30XMLDocument.CreateTextNode(invoice.totalTax.ToString("F2")));
            totalNodeValue.AppendChild(xCBL30XMLDocument.CreateElement("Currency"))
                          .AppendChild(xCBL30XMLDocument.CreateElement("CurrencyCoded"))
                          .AppendChild(xCBL30XMLDocument.CreateTextNode(invoice.currencyCode));

            totalNodeValue = invoiceTotalsNode.AppendChild(xCBL30XMLDocument.CreateElement("TotalAmountPayable"))
                                              .AppendChild(xCBL30XMLDocument.CreateElement("MonetaryValue"));
            // The payable amount is the same tax-inclusive figure written as GrossValue above.
            totalNodeValue.AppendChild(xCBL30XMLDocument.CreateElement("MonetaryAmount"))
                          .AppendChild(xCBL30XMLDocument.CreateTextNode(invoice.totalIncTax.ToString("F2")));
            totalNodeValue.AppendChild(xCBL30XMLDocument.CreateElement("Currency"))
                          .AppendChild(xCBL30XMLDocument.CreateElement("CurrencyCoded"))
                          .AppendChild(xCBL30XMLDocument.CreateTextNode(invoice.currencyCode));

            //Header node tax
            totalNodeValue = invoiceTotalsNode.AppendChild(xCBL30XMLDocument.CreateElement("TotalTaxAmount"))
                                              .AppendChild(xCBL30XMLDocument.CreateElement("MonetaryValue"));
            totalNodeValue.AppendChild(xCBL30XMLDocument.CreateElement("MonetaryAmount"))
                          .AppendChild(xCBL30XMLDocument.CreateTextNode(invoice.totalTax.ToString("F2")));
            totalNodeValue.AppendChild(xCBL30XMLDocument.CreateElement("Currency"))
                          .AppendChild(xCBL30XMLDocument.CreateElement("CurrencyCoded"))
                          .AppendChild(xCBL30XMLDocument.CreateTextNode(invoice.currencyCode));


            //Return the document to the databridge client.
            return xCBL30XMLDocument;
        }

    }
}
