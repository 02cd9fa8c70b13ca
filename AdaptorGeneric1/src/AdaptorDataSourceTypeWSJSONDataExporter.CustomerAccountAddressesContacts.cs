/*
 * Exports customer account addresses, customer account contacts and one customer account's status
 * from a JSON web service data source into standards documents. Each get method checks that its
 * data mapping has a built query, hands a per-record callback to requestRecordData, and turns the
 * outcome into a success or error document. The callbacks read mapped fields from each JSON record
 * and keep a record only when its parent key is present and its own key is not already in the
 * caller's set. They report the last keys seen through ref parameters. Contact parsing is shared
 * through addContactRecordToList, which picks the parent key from a document type constant.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;
using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
	public partial class AdaptorDataSourceTypeWSJSONDataExporter
	{
		/// <summary>
		/// Discriminators that tell addContactRecordToList which parent key a contact belongs to;
		/// they are switch case labels there, so the three values must stay distinct.
		/// </summary>
		private const int CONTACT_DOCUMENT_TYPE_CUSTOMER_ACCOUNT = 47;
		private const int CONTACT_DOCUMENT_TYPE_SUPPLIER_ACCOUNT = 48;
		private const int CONTACT_DOCUMENT_TYPE_WAREHOUSE = 49;

		/// <summary>
		/// Builds the customer account address document from the given mapping; the result's status
		/// and message always describe which path was taken: configuration error, request failure,
		/// exception or success.
		/// </summary>
		public static ESDocumentCustomerAccountAddress getCustomerAccountAddresses( AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataSourceSessionID )
		{
			// The document starts as an unknown-error result with an empty record array, so any
			// path that does not overwrite it still returns a well-formed but empty failure
			// document.
			ESDocumentCustomerAccountAddress esdDocument = new ESDocumentCustomerAccountAddress( WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage( adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 5, "" ), new ESDRecordCustomerAccountAddress[] { }, null );
			AdaptorDataMapping export = dataExport;
			List<ESDRecordCustomerAccountAddress> recordList = new List<ESDRecordCustomerAccountAddress>();
			Dictionary<string, string> configs = new Dictionary<string, string>();
			bool isContinue = false;
			JObject requestParams = new JObject();

			// A null mapping, or one whose built query is empty, is treated as a configuration
			// error and no request is made.
			if( export != null && export.builtDataQuery.Length > 0 )
			{
				try
				{
					// requestRecordData calls addCustomerAccountAddressRecordToList for each JSON
					// record it receives, and that callback appends accepted records to
					// recordList, so the list is filled as a side effect of this call rather than
					// through its return value.
					ESDocument esdResult = requestRecordData<ESDRecordCustomerAccountAddress>( addCustomerAccountAddressRecordToList, recordList, null, adaptor, dataExport, "Customer Account Address", requestParams, dataSourceSessionID );
					if( esdResult.resultStatus == WebResultConstants.RESULT_SUCCESS )
					{
						// dataFields records which output columns the mapping exports, derived
						// from exportFieldMap; it is only added once the request has succeeded.
						configs.Add( "dataFields", generateColumnList( export.exportFieldMap ) );
						isContinue = true;
					}
					else
					{
						// A failed request passes its own status and message through unchanged
						// instead of the generic unknown-error text.
						esdDocument.resultStatus = esdResult.resultStatus;
						esdDocument.message = esdResult.message;
					}
				}
				catch( Exception ex )
				{
					// Any exception thrown by the request or by the per-record callback ends here
					// as a data source processing error that carries the exception text.
					esdDocument.message = Adaptor.setDataExportMessage( adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 4, ex.Message );
					esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
				}
			}
			else
			{
				esdDocument.message = Adaptor.setDataExportMessage( adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 6, "" );
				esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			// The success block runs outside the try, so an exception raised while cleaning up
			// files or copying records propagates to the caller instead of becoming an error
			// document.
			if( isContinue == true )
			{
				// Cleanup of incomplete response files for this mapping happens only after a
				// successful request, before the collected records are published on the document.
				removeDataExportsResponseDataDirectoryIncompleteFiles( isContinue, new List<AdaptorDataMapping> { export } );
				esdDocument.dataRecords = recordList.ToArray();
				esdDocument.configs = configs;
				esdDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
				esdDocument.message = Adaptor.setDataExportMessage( adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 1, "" );
			}

			return esdDocument;
		}

		/// <summary>
		/// Per-record callback for address exports: parses one JSON record into an address, appends
		/// it to recordList when accepted, and updates the shared key state through the ref
		/// parameters. recordNumber and lastKeyRecordID3 are accepted to match the callback shape
		/// but are not read or written here.
		/// </summary>
		public static ESDRecordCustomerAccountAddress addCustomerAccountAddressRecordToList( AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordCustomerAccountAddress> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams )
		{
			ESDRecordCustomerAccountAddress record = new ESDRecordCustomerAccountAddress();
			record.keyCustomerAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "keyCustomerAccountID" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
			record.keyAddressID = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "keyAddressID" ), dataRecord, recordIndex, recordSetIndex, pageNumber );

			// A record is kept only when it has a non-blank customer account key and its address
			// key is not yet in uniqueKeyRecordIDList. Keys are compared upper-cased, so "abc1"
			// followed by "ABC1" keeps only the first.
			if( string.IsNullOrWhiteSpace( record.keyCustomerAccountID ) == false && uniqueKeyRecordIDList.Contains( record.keyAddressID.ToUpper() ) == false )
			{
				// Optional fields are read only when the mapping exports them; unmapped fields
				// keep whatever default the new record object has.
				if( export.exportFieldMap.ContainsKey( "description" ) )
				{
					record.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "description" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "contact" ) )
				{
					record.contact = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "contact" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "orgName" ) )
				{
					record.orgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "orgName" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "contact" ) )
				{
					record.contact = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "contact" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "orgName" ) )
				{
					record.orgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "orgName" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "phone" ) )
				{
					record.phone = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "phone" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "fax" ) )
				{
					record.fax = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "fax" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "address1" ) )
				{
					record.address1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "address1" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "address2" ) )
				{
					record.address2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "address2" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "address3" ) )
				{
					record.address3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "address3" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "region" ) )
				{
					record.region = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "region" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "country" ) )
				{
					record.country = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "country" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "postcode" ) )
				{
					record.postcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "postcode" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "freightCode" ) )
				{
					record.freightCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "freightCode" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				// isDelivery is normalised to exactly "Y" or "N": only the exact string "Y" stays
				// "Y", while "y", "Yes" or an empty value all become "N".
				if( export.exportFieldMap.ContainsKey( "isDelivery" ) )
				{
					record.isDelivery = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "isDelivery" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
					if( record.isDelivery == "Y" )
					{
						record.isDelivery = "Y";
					}
					else
					{
						record.isDelivery = "N";
					}
				}
				// isPrimary follows the same rule as isDelivery: any value other than exactly "Y"
				// is stored as "N".
				if( export.exportFieldMap.ContainsKey( "isPrimary" ) )
				{
					record.isPrimary = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "isPrimary" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
					if( record.isPrimary == "Y" )
					{
						record.isPrimary = "Y";
					}
					else
					{
						record.isPrimary = "N";
					}
				}

				// The key is registered after the record is added, so a later record with the same
				// address key in any letter case is rejected. The same set object is read and
				// extended on every call that receives it.
				recordList.Add( record );
				uniqueKeyRecordIDList.Add( record.keyAddressID.ToUpper() );
			}

			// The last-key values are set for every record processed, including ones that were
			// skipped as blank or duplicate, so they reflect the most recent input rather than the
			// most recent accepted record.
			lastKeyRecordID = record.keyAddressID;
			lastKeyRecordID2 = record.keyCustomerAccountID;

			// The parsed record is returned whether or not it was added to the list.
			return record;
		}

		/// <summary>
		/// Builds the customer account contact document; it follows the same sequence of
		/// configuration check, request, error mapping and success publication as the address
		/// export, using contact records instead.
		/// </summary>
		public static ESDocumentCustomerAccountContact getCustomerAccountContacts( AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataSourceSessionID )
		{
			ESDocumentCustomerAccountContact esdDocument = new ESDocumentCustomerAccountContact( WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage( adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 5, "" ), new ESDRecordContact[] { }, null );
			AdaptorDataMapping export = dataExport;
			List<ESDRecordContact> recordList = new List<ESDRecordContact>();
			Dictionary<string, string> configs = new Dictionary<string, string>();
			bool isContinue = false;
			JObject requestParams = new JObject();

			if( export != null && export.builtDataQuery.Length > 0 )
			{
				try
				{
					// Contact records are gathered through addCustomerAccountContactRecordToList,
					// which fixes the parent type to customer account.
					ESDocument esdResult = requestRecordData<ESDRecordContact>( addCustomerAccountContactRecordToList, recordList, null, adaptor, dataExport, "Customer Account Contact", requestParams, dataSourceSessionID );
					if( esdResult.resultStatus == WebResultConstants.RESULT_SUCCESS )
					{
						configs.Add( "dataFields", generateColumnList( export.exportFieldMap ) );
						isContinue = true;
					}
					else
					{
						esdDocument.resultStatus = esdResult.resultStatus;
						esdDocument.message = esdResult.message;
					}
				}
				catch( Exception ex )
				{
					esdDocument.message = Adaptor.setDataExportMessage( adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 4, ex.Message );
					esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
				}
			}
			else
			{
				esdDocument.message = Adaptor.setDataExportMessage( adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 6, "" );
				esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			if( isContinue == true )
			{
				removeDataExportsResponseDataDirectoryIncompleteFiles( isContinue, new List<AdaptorDataMapping> { export } );
				esdDocument.dataRecords = recordList.ToArray();
				esdDocument.configs = configs;
				esdDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
				esdDocument.message = Adaptor.setDataExportMessage( adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 1, "" );
			}

			return esdDocument;
		}

		/// <summary>
		/// Adapter with the callback shape requestRecordData expects; it forwards every argument
		/// and selects the customer account parent type for the shared contact parser.
		/// </summary>
		public static ESDRecordContact addCustomerAccountContactRecordToList( AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordContact> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams )
		{
			return addContactRecordToList( export, CONTACT_DOCUMENT_TYPE_CUSTOMER_ACCOUNT, dataRecord, recordNumber, recordSetIndex, recordIndex, pageNumber, ref lastKeyRecordID, ref lastKeyRecordID2, ref lastKeyRecordID3, recordList, uniqueKeyRecordIDList, requestParams );
		}

		/// <summary>
		/// Shared contact parser: esdDocumentType selects which parent key (customer account,
		/// supplier account or location) is read from the record and later reported as
		/// lastKeyRecordID2. The keyContactID value is read before the switch for every type.
		/// </summary>
		public static ESDRecordContact addContactRecordToList( AdaptorDataMapping export, int esdDocumentType, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordContact> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams )
		{
			ESDRecordContact record = new ESDRecordContact();
			bool isContinue = false;

			record.keyContactID = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "keyContactID" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
			// Each case reads only its own parent key and requires it to be non-blank. Any other
			// esdDocumentType value leaves isContinue false, so the record is never added,
			// although lastKeyRecordID is still updated.
			switch( esdDocumentType )
			{
				case CONTACT_DOCUMENT_TYPE_CUSTOMER_ACCOUNT:
					record.keyCustomerAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "keyCustomerAccountID" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
					isContinue = !string.IsNullOrWhiteSpace( record.keyCustomerAccountID );
					break;
				case CONTACT_DOCUMENT_TYPE_SUPPLIER_ACCOUNT:
					record.keySupplierAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "keySupplierAccountID" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
					isContinue = !string.IsNullOrWhiteSpace( record.keySupplierAccountID );
					break;
				case CONTACT_DOCUMENT_TYPE_WAREHOUSE:
					record.keyLocationID = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "keyLocationID" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
					isContinue = !string.IsNullOrWhiteSpace( record.keyLocationID );
					break;
			}

			// Three conditions must hold: the parent key passed its check, the contact key is
			// non-empty (IsNullOrEmpty, so a whitespace-only key counts as present), and the
			// upper-cased contact key is not yet in the set.
			if( isContinue == true && string.IsNullOrEmpty( record.keyContactID ) == false && uniqueKeyRecordIDList.Contains( record.keyContactID.ToUpper() ) == false )
			{
				if( export.exportFieldMap.ContainsKey( "contactCode" ) )
				{
					record.contactCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "contactCode" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "title" ) )
				{
					record.title = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "title" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "name1" ) )
				{
					record.name1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "name1" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "name2" ) )
				{
					record.name2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "name2" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "name3" ) )
				{
					record.name3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "name3" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "email" ) )
				{
					record.email = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "email" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "phone1" ) )
				{
					record.phone1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "phone1" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "phone2" ) )
				{
					record.phone2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "phone2" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "phone3" ) )
				{
					record.phone3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "phone3" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "fax" ) )
				{
					record.fax = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "fax" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "website" ) )
				{
					record.website = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "website" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "orgName" ) )
				{
					record.orgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "orgName" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				if( export.exportFieldMap.ContainsKey( "orgPosition" ) )
				{
					record.orgPosition = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "orgPosition" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}
				// Any isPrimary value other than exactly "Y" is stored as "N", e.g. "true" or "1"
				// both become "N".
				if( export.exportFieldMap.ContainsKey( "isPrimary" ) )
				{
					record.isPrimary = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "isPrimary" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
					if( record.isPrimary == "Y" )
					{
						record.isPrimary = "Y";
					}
					else
					{
						record.isPrimary = "N";
					}
				}
				if( export.exportFieldMap.ContainsKey( "authCode" ) )
				{
					record.authCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField( "authCode" ), dataRecord, recordIndex, recordSetIndex, pageNumber );
				}

				// The contact key is added to the set in upper case right after the record, so
				// later records with the same key in any letter case are skipped.
				recordList.Add( record );
				uniqueKeyRecordIDList.Add( record.keyContactID.ToUpper() );
			}

			// lastKeyRecordID always receives the contact key, and lastKeyRecordID2 receives
			// whichever parent key the document type selected. For an unrecognised type
			// lastKeyRecordID2 is left as it was passed in.
			lastKeyRecordID = record.keyContactID;
			switch( esdDocumentType )
			{
				case CONTACT_DOCUMENT_TYPE_CUSTOMER_ACCOUNT:
					lastKeyRecordID2 = record.keyCustomerAccountID;
					break;
				case CONTACT_DOCUMENT_TYPE_SUPPLIER_ACCOUNT:
					lastKeyRecordID2 = record.keySupplierAccountID;
					break;
				case CONTACT_DOCUMENT_TYPE_WAREHOUSE:
					lastKeyRecordID2 = record.keyLocationID;
					break;
			}

			return record;
		}

		/// <summary>
		/// Fetches the status of one customer account. Unlike the other exports, it first
		/// substitutes the account key and check flags into the mapping's URI, table, content and
		/// header templates, then passes those per-call strings to requestRecordData.
		/// </summary>
		public static ESDocumentCustomerAccount getCustomerAccountStatus( AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string keyCustomerAccountID, string checkOnHold, string checkBalance, string checkTerms, string dataSourceSessionID )
		{
			ESDocumentCustomerAccount esdDocument = new ESDocumentCustomerAccount( WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage( adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Status", 5, "" ), new ESDRecordCustomerAccount[] { }, null );
			List<ESDRecordCustomerAccount> recordList = new List<ESDRecordCustomerAccount>();
			Dictionary<string, string> configs = new Dictionary<string, string>();
			bool isContinue = false;
			AdaptorDataSourceWSJSON adaptorDataSource;
			JObject requestParams = new JObject();

			if( dataExport != null && dataExport.builtDataQuery.Length > 0 )
			{
				try
				{
					// requestParams carries the flags exactly as given, while the substituted
					// templates below use normalised "Y"/"N" values.
					requestParams.Add( "keyCustomerAccountID", keyCustomerAccountID );
					requestParams.Add( "checkOnHold", checkOnHold );
					requestParams.Add( "checkBalance", checkBalance );
					requestParams.Add( "checkTerms", checkTerms );
					requestParams.Add( "dataSourceSessionID", dataSourceSessionID );

					// The cast throws if the mapping's data source is not a JSON web service
					// source, and that exception is reported through the catch below as a
					// processing error.
					adaptorDataSource = (AdaptorDataSourceWSJSON)( dataExport.adaptorDataSource );

					// {keyCustomerAccountID} receives the URL-encoded key and
					// {keyCustomerAccountIDRaw} the key as given, so "AB 12" becomes "AB+12" and
					// "AB 12" respectively. Replacing the shorter placeholder first is harmless,
					// because "{keyCustomerAccountID}" does not occur inside
					// "{keyCustomerAccountIDRaw}". Each check flag becomes "Y" only for exactly
					// "Y" and "N" for anything else.
					string sourceURILocation = dataExport.sourceURILocation.Replace( "{keyCustomerAccountID}", HttpUtility.UrlEncode( keyCustomerAccountID ) )
						.Replace( "{keyCustomerAccountIDRaw}", keyCustomerAccountID ).Replace( "{checkOnHold}", ( checkOnHold == "Y" ? "Y" : "N" ) ).Replace( "{checkBalance}", ( checkBalance == "Y" ? "Y" : "N" ) ).Replace( "{checkTerms}", ( checkTerms == "Y" ? "Y" : "N" ) );

					// The table template uses the same substitutions as the URI, so all four
					// templates stay consistent for one request.
					string sourceTable = dataExport.sourceTable.Replace( "{keyCustomerAccountID}", HttpUtility.UrlEncode( keyCustomerAccountID ) )
						.Replace( "{keyCustomerAccountIDRaw}", keyCustomerAccountID ).Replace( "{checkOnHold}", ( checkOnHold == "Y" ? "Y" : "N" ) ).Replace( "{checkBalance}", ( checkBalance == "Y" ? "Y" : "N" ) ).Replace( "{checkTerms}", ( checkTerms == "Y" ? "Y" : "N" ) );

					// The request body template is expanded the same way, giving the web service
					// the encoded and raw key forms plus normalised flags.
					string sourceContent = dataExport.sourceContent.Replace( "{keyCustomerAccountID}", HttpUtility.UrlEncode( keyCustomerAccountID ) )
						.Replace( "{keyCustomerAccountIDRaw}", keyCustomerAccountID ).Replace( "{checkOnHold}", ( checkOnHold == "Y" ? "Y" : "N" ) ).Replace( "{checkBalance}", ( checkBalance == "Y" ? "Y" : "N" ) ).Replace( "{checkTerms}", ( checkTerms == "Y" ? "Y" : "N" ) );

					// Header templates are expanded the same way; a header value would receive the
					// URL-encoded key unless it uses the Raw placeholder.
					string sourceHeaders = dataExport.sourceHeaders.Replace( "{keyCustomerAccountID}", HttpUtility.UrlEncode( keyCustomerAccountID ) )
						.Replace( "{keyCustomerAccountIDRaw}", keyCustomerAccountID ).Replace( "{checkOnHold}", ( checkOnHold == "Y" ? "Y" : "N" ) ).Replace( "{checkBalance}", ( checkBalance == "Y" ? "Y" : "N" ) ).Replace( "{checkTerms}", ( checkTerms == "Y" ? "Y" : "N" ) );

					// The expanded strings are passed to requestRecordData together with the
					// mapping's own sourceResult, so this call uses the per-account templates in
					// place of the raw mapping values.
					ESDocument esdResult = requestRecordData<ESDRecordCustomerAccount>( addCustomerAccountStatusRecordToList, recordList, null, adaptor, dataExport, "Customer Account Status", requestParams, dataSourceSessionID, sourceURILocation, sourceTable, sourceContent, sourceHeaders,dataExport.sourceResult  );
					if( esdResult.resultStatus == WebResultConstants.RESULT_SUCCESS )
					{
						configs.Add( "dataFields", generateColumnList( dataExport.exportFieldMap ) );
						isContinue = true;
					}
					else
					{
						esdDocument.resultStatus = esdResult.resultStatus;
						esdDocument.message = esdResult.message;
					}
				}
				catch( Exception ex )
				{
					esdDocument.message = Adaptor.setDataExportMessage( adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Status", 4, ex.Message );
					esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
				}
			}
			else
			{
				esdDocument.message = Adaptor.setDataExportMessage( adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Status", 6, "" );
				esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			if( isContinue == true )
			{
				// Only after a successful request are the incomplete response files for this
				// mapping removed and the collected status records published on the document.
				removeDataExportsResponseDataDirectoryIncompleteFiles( isContinue, new List<AdaptorDataMapping> { dataExport } );
				esdDocument.dataRecords = recordList.ToArray();
				
				esdDocument.configs = configs;
				esdDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
				esdDocument.message = Adaptor.setDataExportMessage( adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Status", 1, "" );
			}

			return esdDocument;
		}
	}
}
