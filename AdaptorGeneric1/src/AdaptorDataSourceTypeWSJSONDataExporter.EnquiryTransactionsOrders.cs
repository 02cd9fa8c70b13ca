/*
 * Turns single JSON records from a web service into customer account enquiry records, one method
 * for transaction lines and one for sales orders, and filters them against flags held in
 * requestParams. Each method creates an empty record and reads the customer account key first.
 * Only when that key is non-blank does it read each field that the export's exportFieldMap names,
 * through the UtilsDataParserWebServiceJSON getters indexed by record, record set and page. Each
 * filter runs right after the field it tests is read, so a rejected record returns null without
 * being appended and without touching lastKeyRecordID. Records that pass go into the caller's
 * recordList, and their key is written back through lastKeyRecordID.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1
{
	public partial class AdaptorDataSourceTypeWSJSONDataExporter
	{
		/// <summary>
		/// Builds one transaction record from dataRecord and returns null when a date, key,
		/// transaction number or balance filter excludes it. A non-null return does not prove the
		/// record was added: when keyCustomerAccountID is blank, the record is returned but not
		/// appended to recordList.
		/// </summary>
		public static ESDRecordCustomerAccountEnquiryTransaction addCustomerAccountEnquiryTransactionRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, 
		  int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, 
		  List<ESDRecordCustomerAccountEnquiryTransaction> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
		{
			// The record is created before any check, so a blank-account record still comes back
			// as a fresh object with every other field at its default.
			ESDRecordCustomerAccountEnquiryTransaction esdRecord = new ESDRecordCustomerAccountEnquiryTransaction();

			//Mandatory fields required for identifying the customer account
			esdRecord.keyCustomerAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyCustomerAccountID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
			// Every mapped field and every filter sits inside this guard. A record whose account
			// key is null, empty or whitespace, such as " ", skips straight to the end and is not
			// added to recordList.
			if (!String.IsNullOrWhiteSpace(esdRecord.keyCustomerAccountID))
			{
				// Fields are read only when the mapping names them, so a mapping without
				// transactionDate also turns off the date filter below, whatever
				// filterRecordsByDate says.
				if (export.exportFieldMap.ContainsKey("transactionDate"))
				{
					// The date is read as a long and then tested against beginDate and endDate
					// from requestParams. The JObject indexer gives null for a missing key, and
					// Convert.ToBoolean(null) is false, so each filter stays off unless the caller
					// sets its flag. A missing beginDate or endDate converts to 0.
					esdRecord.transactionDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("transactionDate"), dataRecord, recordIndex, recordSetIndex, pageNumber); 

					//Filter the date within the specific range.
					if (Convert.ToBoolean(requestParams["filterRecordsByDate"]) && isDateWithinRange(Convert.ToInt64(requestParams["beginDate"]), Convert.ToInt64(requestParams["endDate"]), esdRecord.transactionDate, true) == false)
						return null;
				}

				// Reading the key before the remaining fields lets the allow-list check drop a
				// record before anything else is parsed.
				if (export.exportFieldMap.ContainsKey("keyTransactionID"))
				{
					// When filterRecordsByKeyRecordID is true, requestParams must also hold
					// allowedKeyRecordIDs as a JSON array, because the cast and the foreach below
					// need it.
					esdRecord.keyTransactionID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyTransactionID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

					//Filter the record by keyRecordId - If the account already had generated invoices/orders.
					if (Convert.ToBoolean(requestParams["filterRecordsByKeyRecordID"]))
					{
						// Starts as rejected and changes only on an exact match, so an empty
						// allowedKeyRecordIDs array rejects every record while the flag is on.
						bool isAllowedToFilter = false;
						foreach (JToken item in (JArray)requestParams["allowedKeyRecordIDs"])
						{
							string keyRecordID = (string)item;
							// String equality is ordinal and case-sensitive. With allowed IDs
							// ["T1", "T2"], a key of "T2" passes and "t2" is rejected.
							if (esdRecord.keyTransactionID == keyRecordID)
							{
								isAllowedToFilter = true;
								// Stops at the first match, so duplicate entries in the allow list
								// change nothing.
								break;
							}
						}

						// Returning null here leaves both recordList and lastKeyRecordID unchanged
						// for this record.
						if (isAllowedToFilter == false)
							return null;
					}
				}

				// In this method, referenceType and referenceNumber are copied as they are and
				// never filtered.
				if (export.exportFieldMap.ContainsKey("referenceType"))
				{
					esdRecord.referenceType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("referenceNumber"))
				{
					esdRecord.referenceNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceNumber"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				
				if (export.exportFieldMap.ContainsKey("transactionNumber"))
				{
					// The order-number filter tests transactionNumber against searchString with
					// Contains, an ordinal, case-sensitive substring test. With searchString
					// "104", "TX-1042" passes and "TX-1401" returns null.
					esdRecord.transactionNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("transactionNumber"), dataRecord, recordIndex, recordSetIndex, pageNumber);

					//Filter the order number if it contains a specific string in it.
					if (Convert.ToBoolean(requestParams["filterRecordsByOrderNumber"]) && esdRecord.transactionNumber.Contains(requestParams["searchString"].ToString()) == false)
						return null;
				}
				
				if (export.exportFieldMap.ContainsKey("balance"))
				{
					// Balance is read as a decimal and is the last field that can reject the
					// record.
					esdRecord.balance = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("balance"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
					// Only a strictly positive balance survives: 0.00 and -12.50 return null,
					// while 0.01 is kept.
					if (Convert.ToBoolean(requestParams["filterRecordsByBalance"]) && esdRecord.balance <= decimal.Zero)
						return null;
				}
				
				//Other fields
				if (export.exportFieldMap.ContainsKey("transactionID"))
				{
					// The fields from here on are copied only when mapped and never affect whether
					// the record is kept. transactionID is stored apart from keyTransactionID, and
					// only keyTransactionID is checked against the allow list.
					esdRecord.transactionID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("transactionID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				
				if (export.exportFieldMap.ContainsKey("referenceKeyID"))
				{
					esdRecord.referenceKeyID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceKeyID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				
				if (export.exportFieldMap.ContainsKey("customerAccountCode"))
				{
					esdRecord.customerAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("customerAccountCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				
				if (export.exportFieldMap.ContainsKey("description"))
				{
					esdRecord.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("creationDate"))
				{
					// creationDate is read as a long like transactionDate, but the date filter
					// above tests only transactionDate.
					esdRecord.creationDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("creationDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("currencyCode"))
				{
					esdRecord.currencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("currencyCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				
				if (export.exportFieldMap.ContainsKey("language"))
				{
					esdRecord.language = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("language"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("creditAmount"))
				{
					// creditAmount and debitAmount are read on their own. Nothing here nets them
					// or checks them against balance.
					esdRecord.creditAmount = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("creditAmount"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("debitAmount"))
				{
					esdRecord.debitAmount = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("debitAmount"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
				}

				//Finally add the record to list...
				recordList.Add(esdRecord);
			}

			// This line runs for kept records and for blank-account records alike. In the blank
			// case, and whenever keyTransactionID is unmapped, lastKeyRecordID receives the
			// record's unset keyTransactionID.
			lastKeyRecordID = esdRecord.keyTransactionID;
			// Callers should read null as filtered out. A non-null value may still be a record
			// that was not appended because its account key was blank.
			return esdRecord;
		}
		
		/// <summary>
		/// Handles sales orders the same way. It filters on orderDate, keyOrderSaleID, orderNumber
		/// and balance, adds a reference-number filter that applies only to invoice lines, and
		/// copies the address, location, sales rep, tax and total fields when they are mapped.
		/// </summary>
		public static ESDRecordCustomerAccountEnquiryOrderSale addCustomerAccountEnquiryOrderSaleRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, 
			int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, 
			List<ESDRecordCustomerAccountEnquiryOrderSale> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
		{
			ESDRecordCustomerAccountEnquiryOrderSale esdRecord = new ESDRecordCustomerAccountEnquiryOrderSale();

			//Mandatory fields required for identifying the customer account
			esdRecord.keyCustomerAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyCustomerAccountID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
			// The same blank-account guard applies: no mapped field is read, no filter runs and
			// nothing is appended unless keyCustomerAccountID has visible characters.
			if (!String.IsNullOrWhiteSpace(esdRecord.keyCustomerAccountID))
			{
				if (export.exportFieldMap.ContainsKey("orderDate"))
				{
					// The date filter tests orderDate only. creationDate, dueDate and
					// deliveredDate, read further down, never affect whether the record is kept.
					esdRecord.orderDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("orderDate"), dataRecord, recordIndex, recordSetIndex, pageNumber); 

					//Filter the date within the specific range.
					if (Convert.ToBoolean(requestParams["filterRecordsByDate"]) && isDateWithinRange(Convert.ToInt64(requestParams["beginDate"]), Convert.ToInt64(requestParams["endDate"]), esdRecord.orderDate, true) == false)
						return null;
				}

				if (export.exportFieldMap.ContainsKey("keyOrderSaleID"))
				{
					// When the key filter is on, keyOrderSaleID must match an entry in
					// allowedKeyRecordIDs exactly, and the array must be present in requestParams.
					esdRecord.keyOrderSaleID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyOrderSaleID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

					//Filter the record by keyRecordId - If the account already had generated invoices/orders.
					if (Convert.ToBoolean(requestParams["filterRecordsByKeyRecordID"]))
					{
						// Starts false, so an empty allow list rejects every order while
						// filterRecordsByKeyRecordID is true.
						bool isAllowedToFilter = false;
						foreach (JToken item in (JArray)requestParams["allowedKeyRecordIDs"])
						{
							string keyRecordID = (string)item;
							// Ordinal, case-sensitive comparison. "SO9" does not match "so9".
							if (esdRecord.keyOrderSaleID == keyRecordID)
							{
								isAllowedToFilter = true;
								break;
							}
						}

						// A rejected order leaves recordList and lastKeyRecordID unchanged.
						if (isAllowedToFilter == false)
							return null;
					}
				}
				
				// referenceType must be read before referenceNumber, because the reference-number
				// filter below compares it with the invoice line type. Moving this block after
				// that filter would make the comparison see an unset value.
				if (export.exportFieldMap.ContainsKey("referenceType"))
				{
					esdRecord.referenceType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("referenceNumber"))
				{
					// The reference-number filter rejects a record only when its flag is on,
					// referenceType is mapped, and referenceType equals RECORD_LINE_TYPE_INVOICE.
					// Lines of any other reference type pass even when their number lacks
					// searchString.
					esdRecord.referenceNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceNumber"), dataRecord, recordIndex, recordSetIndex, pageNumber);
					
					//Filter the invoice number if it contains a specific string in it.
					if (Convert.ToBoolean(requestParams["filterRecordsByReferenceNumber"]) && 
						export.exportFieldMap.ContainsKey("referenceType") && 
						esdRecord.referenceType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE && 
						esdRecord.referenceNumber.Contains(requestParams["searchString"].ToString()) == false)
					{
						// Example: with searchString "55", an invoice line with reference number
						// "INV-0551" is kept and one with "INV-0606" returns null.
						return null;
					}
				}
				
				if (export.exportFieldMap.ContainsKey("orderNumber"))
				{
					// filterRecordsByOrderNumber and filterRecordsByReferenceNumber share one
					// searchString. With both on, an invoice line must contain it in both its
					// reference number and its order number to be kept.
					esdRecord.orderNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("orderNumber"), dataRecord, recordIndex, recordSetIndex, pageNumber);

					//Filter the order number if it contains a specific string in it.
					if (Convert.ToBoolean(requestParams["filterRecordsByOrderNumber"]) && esdRecord.orderNumber.Contains(requestParams["searchString"].ToString()) == false)
						return null;
				}
				
				if (export.exportFieldMap.ContainsKey("balance"))
				{
					// Balance is the last field that can reject the order. Every field after it is
					// copied without any further test.
					esdRecord.balance = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("balance"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
					// The same strictly-positive rule applies: a zero or negative balance returns
					// null when filterRecordsByBalance is set.
					if (Convert.ToBoolean(requestParams["filterRecordsByBalance"]) && esdRecord.balance <= decimal.Zero)
						return null;
				}
				
				//Other fields
				if (export.exportFieldMap.ContainsKey("orderID"))
				{
					// orderID is stored apart from keyOrderSaleID, and only keyOrderSaleID takes
					// part in the allow-list check.
					esdRecord.orderID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("orderID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				
				if (export.exportFieldMap.ContainsKey("referenceKeyID"))
				{
					esdRecord.referenceKeyID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceKeyID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				
				if (export.exportFieldMap.ContainsKey("customerAccountCode"))
				{
					esdRecord.customerAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("customerAccountCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				
				if (export.exportFieldMap.ContainsKey("billingAddress1"))
				{
					// Each billing and delivery address part is a separate mapped string. An
					// unmapped part stays at its default and is never filled from another field.
					esdRecord.billingAddress1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingAddress1"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				
				if (export.exportFieldMap.ContainsKey("billingAddress2"))
				{
					esdRecord.billingAddress2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingAddress2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				
				if (export.exportFieldMap.ContainsKey("billingAddress3"))
				{
					esdRecord.billingAddress3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingAddress3"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				
				if (export.exportFieldMap.ContainsKey("billingCountry"))
				{
					esdRecord.billingCountry = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingCountry"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				
				if (export.exportFieldMap.ContainsKey("billingStateProvince"))
				{
					esdRecord.billingStateProvince = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingStateProvince"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("comment"))
				{
					esdRecord.comment = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("comment"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("creationDate"))
				{
					// creationDate, dueDate and deliveredDate are read as longs in the same form
					// as orderDate but are only stored.
					esdRecord.creationDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("creationDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("dueDate"))
				{
					esdRecord.dueDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("dueDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("deliveredDate"))
				{
					esdRecord.deliveredDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("deliveredDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("currencyCode"))
				{
					esdRecord.currencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("currencyCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("deliveryAddress1"))
				{
					esdRecord.deliveryAddress1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryAddress1"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("deliveryAddress2"))
				{
					esdRecord.deliveryAddress2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryAddress2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("deliveryAddress3"))
				{
					esdRecord.deliveryAddress3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryAddress3"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("deliveryCountry"))
				{
					esdRecord.deliveryCountry = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryCountry"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("deliveryStateProvince"))
				{
					esdRecord.deliveryStateProvince = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryStateProvince"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("deliveryContact"))
				{
					esdRecord.deliveryContact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryContact"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("deliveryOrgName"))
				{
					esdRecord.deliveryOrgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryOrgName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				// The ISO2 and ISO3 country codes are read independently of deliveryCountry, and
				// nothing checks that they agree.
				if (export.exportFieldMap.ContainsKey("deliveryCountryCodeISO2"))
				{
					esdRecord.deliveryCountryCodeISO2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryCountryCodeISO2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("deliveryCountryCodeISO3"))
				{
					esdRecord.deliveryCountryCodeISO3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryCountryCodeISO3"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode"))
				{
					esdRecord.deliveryPurchaseOrderCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryPurchaseOrderCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("deliveryPostcode"))
				{
					esdRecord.deliveryPostcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryPostcode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("billingContact"))
				{
					esdRecord.billingContact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingContact"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("billingOrgName"))
				{
					esdRecord.billingOrgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingOrgName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("billingCountryCodeISO2"))
				{
					esdRecord.billingCountryCodeISO2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingCountryCodeISO2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("billingCountryCodeISO3"))
				{
					esdRecord.billingCountryCodeISO3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingCountryCodeISO3"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("billingPostcode"))
				{
					esdRecord.billingPostcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingPostcode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("description"))
				{
					esdRecord.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("customerReference"))
				{
					esdRecord.customerReference = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("customerReference"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("language"))
				{
					esdRecord.language = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("language"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("locationCode"))
				{
					esdRecord.locationCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("locationCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				// locationCode, keyLocationID, locationLabel and locationType are copied as four
				// separate mapped values with no lookup between them.
				if (export.exportFieldMap.ContainsKey("keyLocationID"))
				{
					esdRecord.keyLocationID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyLocationID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("locationLabel"))
				{
					esdRecord.locationLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("locationLabel"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("locationType"))
				{
					esdRecord.locationType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("locationType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("salesRepCode"))
				{
					esdRecord.salesRepCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("salesRepCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("salesRepName"))
				{
					esdRecord.salesRepName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("salesRepName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("taxNumber"))
				{
					esdRecord.taxNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("taxNumber"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("taxLabel"))
				{
					esdRecord.taxLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("taxLabel"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("taxRate"))
				{
					// taxRate is stored as read. It is not used here to derive totalTax or any
					// other total.
					esdRecord.taxRate = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("taxRate"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("totalDiscountsExTax"))
				{
					esdRecord.totalDiscountsExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalDiscountsExTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("totalDiscountsIncTax"))
				{
					esdRecord.totalDiscountsIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalDiscountsIncTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("totalExTax"))
				{
					// Totals are stored as read. Nothing checks that totalExTax plus totalTax
					// equals totalIncTax, or that the discount, freight, levy and charge totals
					// add up.
					esdRecord.totalExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalExTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("totalExtraChargesExTax"))
				{
					esdRecord.totalExtraChargesExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalExtraChargesExTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("totalExtraChargesIncTax"))
				{
					esdRecord.totalExtraChargesIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalExtraChargesIncTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("totalFreightExTax"))
				{
					esdRecord.totalFreightExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalFreightExTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("totalFreightIncTax"))
				{
					esdRecord.totalFreightIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalFreightIncTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("totalIncTax"))
				{
					esdRecord.totalIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalIncTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("totalLeviesExTax"))
				{
					esdRecord.totalLeviesExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalLeviesExTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("totalLeviesIncTax"))
				{
					esdRecord.totalLeviesIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalLeviesIncTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("totalPaid"))
				{
					// totalPaid is not compared with balance or totalIncTax, and only balance
					// takes part in filtering.
					esdRecord.totalPaid = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPaid"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("totalQuantity"))
				{
					esdRecord.totalQuantity = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalQuantity"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
				}

				if (export.exportFieldMap.ContainsKey("totalTax"))
				{
					esdRecord.totalTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
				}

				//Finally add the record to list...
				recordList.Add(esdRecord);
			}

			// Runs for blank-account records too, so lastKeyRecordID then receives the order's
			// unset keyOrderSaleID. A filtered order returns earlier and leaves it unchanged.
			lastKeyRecordID = esdRecord.keyOrderSaleID;
			// Null means the order was filtered out. A non-null value was appended to recordList
			// only if its account key was non-blank.
			return esdRecord;
		}
	}
}
