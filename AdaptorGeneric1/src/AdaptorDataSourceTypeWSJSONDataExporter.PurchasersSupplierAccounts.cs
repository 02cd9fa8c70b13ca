/*
 * Builds purchaser, supplier account, supplier account address and supplier account contact export
 * documents from a JSON web service data source. Each get method checks that its mapping has a
 * built data query. It then hands requestRecordData a per-record callback and a record list that
 * the callback fills. On success it attaches the collected records and a dataFields column list to
 * a document whose status starts as an unknown error. The purchaser and supplier account callbacks
 * read mapped fields from one JSON record through UtilsDataParserWebServiceJSON. They add a record
 * only when its key is non-blank and differs from the key seen on the previous call, which they
 * carry in the ref lastKeyRecordID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Net.Mail;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
	public partial class AdaptorDataSourceTypeWSJSONDataExporter {





		/// <summary>
		/// purchaser
		/// </summary>
		public static ESDocumentPurchaser getPurchasers(AdaptorGeneric1 adaptor,AdaptorDataMapping dataExport, string dataSourceSessionID) {
			// Default result; every branch below replaces the status and message, and records and
			// configs are attached only when the request succeeds.
			ESDocumentPurchaser esd = new ESDocumentPurchaser(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Purchasers", 5, "", AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME), null, null);
			AdaptorDataMapping exportMapping = dataExport;
			List<ESDRecordPurchaser> recordList = new List<ESDRecordPurchaser>();
			// Holds only the dataFields entry, which is filled after a successful request.
			Dictionary<string, string> configs = new Dictionary<string, string>();
			// Becomes true only when requestRecordData reports success; it gates both the
			// incomplete-file cleanup and the assembly of the success result.
			bool exportCompleted = false;
			// Passed to requestRecordData as an empty object; this method adds no parameters to
			// it.
			Newtonsoft.Json.Linq.JObject jsonRequestParams = new Newtonsoft.Json.Linq.JObject();

			// A null mapping or an empty built query skips the request and reports an incorrect
			// connector configuration; the message is built from the not-supported code while the
			// status uses the configuration code.
			if (exportMapping != null && exportMapping.builtDataQuery.Length > 0) {
				try {
					// requestRecordData receives addPurchaserRecordToList as the per-record
					// callback together with recordList, which that callback appends to; the null
					// argument and the "Purchasers" label are passed through as given.
					ESDocument esdWSResult = requestRecordData<ESDRecordPurchaser>(addPurchaserRecordToList, recordList, null, adaptor, dataExport, "Purchasers", jsonRequestParams, dataSourceSessionID);
					if (esdWSResult.resultStatus == WebResultConstants.RESULT_SUCCESS) {
						// The column list is derived from exportFieldMap by generateColumnList and
						// is recorded only after the request has succeeded, so a failed export
						// carries no configs.
						configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
						exportCompleted = true;
					} else {
						// A non-success result is passed through with its own status and message;
						// exportCompleted stays false, so no records are attached.
						esd.resultStatus = esdWSResult.resultStatus;
						esd.message = esdWSResult.message;
					}
				} catch (Exception ex) {
					// Any exception from the request or the column-list step becomes a
					// data-source-processing error whose message includes the exception text.
					esd.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Purchasers", WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING, ex.Message);
					esd.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
				}
			} else {
				esd.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Purchasers", WebResultConstants.RESULT_ERROR_DATA_SOURCE_NOT_SUPPORTED);
				esd.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			if (exportCompleted == true) {
				// Reached only after success; the cleanup receives the completed flag and a
				// one-element list holding just this mapping.
				removeDataExportsResponseDataDirectoryIncompleteFiles(exportCompleted, new List<AdaptorDataMapping> () { exportMapping });

				// Copies the records collected by the callback into a new array on the document,
				// in the order the callback added them.
				esd.dataRecords = recordList.ToArray();
				esd.configs = configs;
				esd.resultStatus = WebResultConstants.RESULT_SUCCESS;
				esd.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Purchasers", WebResultConstants.RESULT_MESSAGE_SUCCESS);
			}

			return esd;
		}







		/// <summary>
		/// addPurchaserRecordToList
		/// This callback function extracts one JSON row at a time.
		/// The fields from the connector source are mapped to the export fields as created
		/// in the UI connectorExportMappingFieldsMap and saved in json to the database as dataExport.exportFieldMap.
		/// </summary>
		public static ESDRecordPurchaser addPurchaserRecordToList(AdaptorDataMapping export,
				JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordPurchaser> recordList,
				HashSet<string> uniqueKeyRecordIDList, JObject requestParams) {

			ESDRecordPurchaser newRec = new ESDRecordPurchaser();

			// The key is read before any mapping check because it alone decides whether this JSON
			// record becomes a purchaser.
			newRec.keyPurchaserID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyPurchaserID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

			// Only consecutive repeats are dropped: keys A, A, B, A produce records A, B, A,
			// because the comparison is against the previous call's key only. A blank or
			// whitespace key is never added.
			if (!string.IsNullOrWhiteSpace(newRec.keyPurchaserID) && lastKeyRecordID != newRec.keyPurchaserID) {
				// Each optional field is read only when exportFieldMap contains it; unmapped
				// fields keep whatever value the new record starts with.
				if (export.exportFieldMap.ContainsKey("purchaserCode")) {
					newRec.purchaserCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("purchaserCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				if (export.exportFieldMap.ContainsKey("name")) {
					newRec.name = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("name"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				if (export.exportFieldMap.ContainsKey("contact")) {
					newRec.contact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("contact"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				if (export.exportFieldMap.ContainsKey("isIndividual")) {
					string isIndividual = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("isIndividual"), dataRecord, recordIndex, recordSetIndex, pageNumber);
					// Only the exact string "Y" gives true; "y", "Yes", "1", an empty value and
					// null all give false.
					newRec.isIndividual = false;
					if (isIndividual == "Y") {
						newRec.isIndividual = true;
					}
				}

				// This is the only place a purchaser enters the list; skipped records are still
				// returned to the caller, with only the key filled in.
				recordList.Add(newRec);
			}
			// Updated on every call, including skipped and blank-key records, so a blank key
			// between equal keys breaks the run: keys A, blank, A yield two A records.
			lastKeyRecordID = newRec.keyPurchaserID;

			return newRec;
		}






		/// <summary>
		/// supplierAccount
		/// maps to:				supplieraccount
		/// </summary>
		public static ESDocumentSupplierAccount getSupplierAccounts(AdaptorGeneric1 adaptor,AdaptorDataMapping dataExport, string dataSourceSessionID) {
			// Starts with an empty record array, so a failed export returns no records rather than
			// the collected partial list.
			ESDocumentSupplierAccount esd = new ESDocumentSupplierAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 5), new ESDRecordSupplierAccount[] { });
			AdaptorDataMapping exportMapping = dataExport;
			List<ESDRecordSupplierAccount> recordList = new List<ESDRecordSupplierAccount>();
			Dictionary<string, string> configs = new Dictionary<string, string>();
			bool exportCompleted = false;
			Newtonsoft.Json.Linq.JObject jsonRequestParams = new Newtonsoft.Json.Linq.JObject();

			// Same configuration check as for purchasers: a null mapping or empty built query
			// reports an incorrect connector configuration without calling the data source.
			if (exportMapping != null && exportMapping.builtDataQuery.Length > 0) {
				try {
					// addSupplierAccountRecordToList is the per-record callback; it fills
					// recordList while requestRecordData walks the response.
					ESDocument esdWSResult = requestRecordData<ESDRecordSupplierAccount>(addSupplierAccountRecordToList, recordList, null, adaptor, dataExport, "Supplier Accounts", jsonRequestParams, dataSourceSessionID);
					if (esdWSResult.resultStatus == WebResultConstants.RESULT_SUCCESS) {
						configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
						exportCompleted = true;
					} else {
						esd.resultStatus = esdWSResult.resultStatus;
						esd.message = esdWSResult.message;
					}
				} catch (Exception ex) {
					esd.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING, ex.Message);
					esd.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
				}
			} else {
				esd.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", WebResultConstants.RESULT_ERROR_DATA_SOURCE_NOT_SUPPORTED);
				esd.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			if (exportCompleted == true) {
				// Cleanup runs only on success, with a one-element list holding this mapping.
				removeDataExportsResponseDataDirectoryIncompleteFiles(exportCompleted, new List<AdaptorDataMapping> () { exportMapping });

				esd.dataRecords = recordList.ToArray();
				esd.configs = configs;
				esd.resultStatus = WebResultConstants.RESULT_SUCCESS;
				esd.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", WebResultConstants.RESULT_MESSAGE_SUCCESS);
			}

			return esd;
		}







		/// <summary>
		/// addSupplierAccountRecordToList
		/// This callback function extracts one JSON row at a time.
		/// The fields from the connector source are mapped to the export fields as created
		/// in the UI connectorExportMappingFieldsMap and saved in json to the database as dataExport.exportFieldMap.
		/// </summary>
		public static ESDRecordSupplierAccount addSupplierAccountRecordToList(AdaptorDataMapping export,
				JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordSupplierAccount> recordList,
				HashSet<string> uniqueKeyRecordIDList, JObject requestParams) {

			ESDRecordSupplierAccount newRec = new ESDRecordSupplierAccount();

			// The account key is read unconditionally because it decides whether the record is
			// kept.
			newRec.keySupplierAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keySupplierAccountID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

			// Same consecutive-key rule as purchasers: keys X, X, Y give two accounts, X and Y,
			// while a later X after Y would be added again.
			if (!string.IsNullOrWhiteSpace(newRec.keySupplierAccountID) && lastKeyRecordID != newRec.keySupplierAccountID) {
				if (export.exportFieldMap.ContainsKey("keyPriceLevelID")) {
					newRec.keyPriceLevelID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyPriceLevelID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				if (export.exportFieldMap.ContainsKey("contactName")) {
					newRec.contactName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("contactName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				if (export.exportFieldMap.ContainsKey("orgName")) {
					newRec.orgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("orgName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				if (export.exportFieldMap.ContainsKey("email")) {
					newRec.email = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("email"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				if (export.exportFieldMap.ContainsKey("phone")) {
					newRec.phone = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("phone"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				if (export.exportFieldMap.ContainsKey("accountClass")) {
					newRec.accountClass = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("accountClass"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				if (export.exportFieldMap.ContainsKey("paymentTypes")) {
					newRec.paymentTypes = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("paymentTypes"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				if (export.exportFieldMap.ContainsKey("keyPurchaserID")) {
					newRec.keyPurchaserID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyPurchaserID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				if (export.exportFieldMap.ContainsKey("shippingMethod")) {
					newRec.shippingMethod = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("shippingMethod"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				if (export.exportFieldMap.ContainsKey("isOnHold")) {
					// Normalised to "Y" or "N": only the exact string "Y" stays "Y"; any other
					// value, including null, "y" or "Yes", becomes "N".
					newRec.isOnHold = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("isOnHold"), dataRecord, recordIndex, recordSetIndex, pageNumber);
					if (newRec.isOnHold == "Y") {
						newRec.isOnHold = "Y";
					} else {
						newRec.isOnHold = "N";
					}
				}
				if (export.exportFieldMap.ContainsKey("supplierAccountCode")) {
					newRec.supplierAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("supplierAccountCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				if (export.exportFieldMap.ContainsKey("authorityNumbers")) {
					// Each JSON record supplies one value, so the array always has exactly one
					// element, and that element may be null or empty if the source field is
					// absent.
					newRec.authorityNumbers =
							new string[] { UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("authorityNumbers"), dataRecord, recordIndex, recordSetIndex, pageNumber) };
				}
				// Wrapped as a one-element array in the same way as authorityNumbers, so labels
				// line up by position with the single number.
				if (export.exportFieldMap.ContainsKey("authorityNumberLabels")) {
					newRec.authorityNumberLabels =
							new string[] { UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("authorityNumberLabels"), dataRecord, recordIndex, recordSetIndex, pageNumber) };
				}
				if (export.exportFieldMap.ContainsKey("authorityNumberTypes")) {
					// Read with the integer reader and wrapped as a one-element array, matching
					// the positions of authorityNumbers and authorityNumberLabels.
					newRec.authorityNumberTypes =
							new int[] { UtilsDataParserWebServiceJSON.getRecordFieldValueInt(export.getDataMappingSourceField("authorityNumberTypes"), dataRecord, recordIndex, recordSetIndex, pageNumber) };
				}
				if (export.exportFieldMap.ContainsKey("limit")) {
					// The decimal reader takes an extra argument, passed here as 0, between
					// recordIndex and recordSetIndex, so its argument order differs from the
					// string reader's.
					newRec.limit = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("limit"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
				}
				if (export.exportFieldMap.ContainsKey("balance")) {
					newRec.balance = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("balance"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
				}
				if (export.exportFieldMap.ContainsKey("termsType")) {
					newRec.termsType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("termsType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				if (export.exportFieldMap.ContainsKey("termsValue1")) {
					newRec.termsValue1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("termsValue1"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				if (export.exportFieldMap.ContainsKey("termsValue2")) {
					newRec.termsValue2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("termsValue2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				if (export.exportFieldMap.ContainsKey("termsDescription")) {
					newRec.termsDescription = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("termsDescription"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				if (export.exportFieldMap.ContainsKey("territory")) {
					newRec.territory = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("territory"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				if (export.exportFieldMap.ContainsKey("isOutsideBalance")) {
					// Normalised like isOnHold: exact "Y" stays "Y" and every other value becomes
					// "N".
					newRec.isOutsideBalance = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("isOutsideBalance"), dataRecord, recordIndex, recordSetIndex, pageNumber);
					if (newRec.isOutsideBalance == "Y") {
						newRec.isOutsideBalance = "Y";
					} else {
						newRec.isOutsideBalance = "N";
					}
				}
				if (export.exportFieldMap.ContainsKey("isOutsideTerms")) {
					// Normalised like isOnHold: exact "Y" stays "Y" and every other value becomes
					// "N".
					newRec.isOutsideTerms = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("isOutsideTerms"), dataRecord, recordIndex, recordSetIndex, pageNumber);
					if (newRec.isOutsideTerms == "Y") {
						newRec.isOutsideTerms = "Y";
					} else {
						newRec.isOutsideTerms = "N";
					}
				}
				if (export.exportFieldMap.ContainsKey("accountName")) {
					newRec.accountName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("accountName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				// When isOnHold is mapped it is already "Y" or "N" here, so this only changes
				// records where it was not mapped: any starting value other than those two is
				// cleared to null. isOutsideBalance and isOutsideTerms get no such step.
				if (newRec.isOnHold != "Y" && newRec.isOnHold != "N") {
					newRec.isOnHold = null;
				}

				// Added only when the key check passed; all mapped fields are filled before the
				// add.
				recordList.Add(newRec);
			}
			// Stored for every call, so the next call compares against this key even when this
			// record was skipped.
			lastKeyRecordID = newRec.keySupplierAccountID;

			return newRec;
		}






		/// <summary>
		/// supplierAccountAddress
		/// maps to:				supplieraddress
		/// </summary>
		public static ESDocumentSupplierAccountAddress getSupplierAccountAddresses(AdaptorGeneric1 adaptor,AdaptorDataMapping dataExport, string dataSourceSessionID) {
			// Starts with an empty record array and an unknown-error status; only a successful
			// request replaces them.
			ESDocumentSupplierAccountAddress esd = new ESDocumentSupplierAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 5), new ESDRecordSupplierAccountAddress[] { });
			AdaptorDataMapping exportMapping = dataExport;
			List<ESDRecordSupplierAccountAddress> recordList = new List<ESDRecordSupplierAccountAddress>();
			Dictionary<string, string> configs = new Dictionary<string, string>();
			HashSet<string> uniqueKeyRecordIDList = new HashSet<string>();
			bool exportCompleted = false;
			Newtonsoft.Json.Linq.JObject jsonRequestParams = new Newtonsoft.Json.Linq.JObject();

			// A null mapping or empty built query reports an incorrect connector configuration
			// without any request.
			if (exportMapping != null && exportMapping.builtDataQuery.Length > 0) {
				try {
					// addSupplierAccountAddressRecordToList is the per-record callback that fills
					// recordList; the flow around it matches the supplier account export.
					ESDocument esdWSResult = requestRecordData<ESDRecordSupplierAccountAddress>(addSupplierAccountAddressRecordToList, recordList, null, adaptor, dataExport, "Supplier Account Addresses", jsonRequestParams, dataSourceSessionID);
					if (esdWSResult.resultStatus == WebResultConstants.RESULT_SUCCESS) {
						// The dataFields column list comes from exportFieldMap and is added only
						// after success.
						configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
						exportCompleted = true;
					} else {
						esd.resultStatus = esdWSResult.resultStatus;
						esd.message = esdWSResult.message;
					}
				} catch (Exception ex) {
					// An exception becomes a data-source-processing error carrying the exception
					// text, and exportCompleted stays false.
					esd.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING, ex.Message);
					esd.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
				}
			} else {
				esd.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", WebResultConstants.RESULT_ERROR_DATA_SOURCE_NOT_SUPPORTED);
				esd.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}
			if (exportCompleted) {
				// Cleanup runs only on success, with a one-element list holding this mapping.
				removeDataExportsResponseDataDirectoryIncompleteFiles(exportCompleted, new List<AdaptorDataMapping> () { exportMapping });

				esd.dataRecords = recordList.ToArray();
				esd.configs = configs;
				esd.resultStatus = WebResultConstants.RESULT_SUCCESS;
				esd.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", WebResultConstants.RESULT_MESSAGE_SUCCESS);
			}

			return esd;
		}







		/// <summary>
		/// supplierAccountContact
		/// maps to:				contact
		/// </summary>
		public static ESDocumentSupplierAccountContact getSupplierAccountContacts(AdaptorGeneric1 adaptor,AdaptorDataMapping dataExport, string dataSourceSessionID) {
			// Records are typed as general contacts; the empty array is what a failed export
			// returns.
			ESDocumentSupplierAccountContact esd = new ESDocumentSupplierAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 5), new ESDRecordContact[] { });
			AdaptorDataMapping exportMapping = dataExport;
			List<ESDRecordContact> recordList = new List<ESDRecordContact>();
			Dictionary<string, string> configs = new Dictionary<string, string>();
			bool exportCompleted = false;
			Newtonsoft.Json.Linq.JObject jsonRequestParams = new Newtonsoft.Json.Linq.JObject();

			// A null mapping or empty built query reports an incorrect connector configuration
			// without calling the data source.
			if (exportMapping != null && exportMapping.builtDataQuery.Length > 0) {
				try {
					// addSupplierAccountContactRecordToList is the per-record callback that fills
					// recordList with contacts.
					ESDocument esdWSResult = requestRecordData<ESDRecordContact>(addSupplierAccountContactRecordToList, recordList, null, adaptor, dataExport, "Supplier Account Contacts", jsonRequestParams, dataSourceSessionID);
					if (esdWSResult.resultStatus == WebResultConstants.RESULT_SUCCESS) {
						// exportMapping refers to the same object as dataExport, so this column
						// list is built from the same field map as in the other exports.
						configs.Add("dataFields", generateColumnList(exportMapping.exportFieldMap));
						exportCompleted = true;
					} else {
						esd.resultStatus = esdWSResult.resultStatus;
						esd.message = esdWSResult.message;
					}
				} catch (Exception ex) {
					// An exception becomes a data-source-processing error carrying the exception
					// text, and no records are attached.
					esd.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING, ex.Message);
					esd.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
				}
			} else {
				esd.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", WebResultConstants.RESULT_ERROR_DATA_SOURCE_NOT_SUPPORTED);
				esd.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}
			if (exportCompleted) {
				// Cleanup runs only after a successful request, with a one-element list holding
				// this mapping.
				removeDataExportsResponseDataDirectoryIncompleteFiles(exportCompleted, new List<AdaptorDataMapping> () { exportMapping });

				esd.dataRecords = recordList.ToArray();
				esd.configs = configs;
				esd.resultStatus = WebResultConstants.RESULT_SUCCESS;
				esd.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", WebResultConstants.RESULT_MESSAGE_SUCCESS);
			}

			return esd;
		}







		/// <summary>
		/// addSupplierAccountContactRecordToList
		/// This callback function extracts one JSON row at a time.
		/// The fields from the connector source are mapped to the export fields as created
		/// in the UI connectorExportMappingFieldsMap and saved in json to the database as dataExport.exportFieldMap.
		/// </summary>
		public static ESDRecordContact addSupplierAccountContactRecordToList(AdaptorDataMapping export,
				JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordContact> recordList,
				HashSet<string> uniqueKeyRecordIDList, JObject requestParams) {

			// Delegates to the shared addContactRecordToList, inserting
			// CONTACT_DOCUMENT_TYPE_SUPPLIER_ACCOUNT after the mapping; the three key values are
			// passed by ref, so any key tracking that method does carries over between calls from
			// requestRecordData.
			return addContactRecordToList(export, CONTACT_DOCUMENT_TYPE_SUPPLIER_ACCOUNT, dataRecord, recordNumber, recordSetIndex, recordIndex, pageNumber,
				ref lastKeyRecordID, ref lastKeyRecordID2, ref lastKeyRecordID3, recordList, uniqueKeyRecordIDList, requestParams);

		}



	}
}
