using System.IO;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Xml.Schema;
using System.Data.SQLite;

using ConnectorLibrary;
using EcommerceStandardsDocuments;

using Newtonsoft.Json;

namespace AdaptorGeneric1 {
	/// <summary>
	/// A generic connector designed for small to medium businesses and simple integration with
	/// other systems.
	/// </summary>
	public partial class AdaptorGeneric1:Adaptor {
		/// <summary>
		/// Extracts out a the ESDocumentAlternateCodes from the source sub-system. All codes should be in one 
		/// list as the calling application (eConnectors) will only match on 'external_code' to identify the 
		/// unique alternate code.
		/// Altenate codes are stored as a many-2-one record set, which consists of the header that 
		/// stores the links, and one or more alternate code mappings.
		/// </summary>
		/// <returns>
		/// An ESDocumentAlternateCode object which contains a list of all product alternate codes, 
		/// and import logging information.
		/// </returns>
		public override ESDocumentAlternateCode getProductAlternateCodes() {
			// Starts as an unknown error with an empty record array, so any path that returns
			// without assigning a result, including the session failure below, still hands back a
			// non-null document with zero records.
			ESDocumentAlternateCode result = new ESDocumentAlternateCode(WebResultConstants.RESULT_ERROR_UNKNOWN,
				setDataExportMessage(this.CONNECTOR_INTERNAL_NAME,
				this.CONNECTOR_EXTERNAL_NAME,
				"Product Alternate Code",
				5,
				""),
				new ESDRecordAlternateCode[0],
				null
				);

			//ensure that the adaptor data mapping for the product alternate code is present in the config file.
			//if it is, then continue, if it is not, then return the error messge to eConnectors.
			bool mappingFound = false;
			AdaptorDataMapping adm = null;
			string rawResponseBody = "";

			// The mapping key must match the config entry exactly; a missing key leaves adm null
			// and the method falls through to the incorrect-configuration error.
			if (adaptorDataMappingList.ContainsKey("productalternatecode")) {
				adm = adaptorDataMappingList["productalternatecode"];
			}

			//if the Adaptor Data Mapping object is populated, then use the connection string to 
			//extract the data from the source
			if (adm != null && adm.adaptorDataSource != null) {
				// Data source type IDs: 1 SQL Server, 2 ODBC, 3 standards document over HTTP, 4
				// CSV, 5 custom web service, 6 SQLite. Any other ID leaves mappingFound false and
				// is reported as incorrect configuration.
				switch (adm.adaptorDataSource.dataSourceTypeID) {
					case (int)AdaptorDataSource.DataSourceTypes.CSV:
						mappingFound = true;
						//csv
						result = AdaptorDataSourceTypeCSV.getProductAlternateCodes(this, adm);
						break;
					case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
						mappingFound = true;
						//ESD Document Over HTTP
						string message = "";
						// Starts at 3 so that, unless the request reports 1, the success log entry
						// below is skipped.
						int messageType = 3;

						AdaptorDataSourceTypeESDocument<ESDocumentAlternateCode> cdmESDProductAlternateCode
						= new AdaptorDataSourceTypeESDocument<ESDocumentAlternateCode>(result);
						// The default result is passed to the constructor and replaced by what the
						// request returns, so the fields set after it apply to the returned
						// document.
						result = cdmESDProductAlternateCode.requestESDocumentOverHTTP(this, adm, "Product Alternate Code",
							out message, out messageType);

						//other values used in logging
						result.message = message;
						// The version and record count are overwritten after the request so
						// logging reports this connector's document version and the actual number
						// of records, 0 when dataRecords is null.
						result.version = 1.5m;
						result.totalDataRecords = (result.dataRecords != null) ? result.dataRecords.Length : 0;

						//if successfully requested, then log the success response.
						if (messageType == 1) {
							cdmESDProductAlternateCode.logConnectorMessage("Product Alternate Code",
								AdaptorDataSourceTypeESDocument<ESDocumentAlternateCode>.MESSAGE_TYPE_REQUEST_SUCCESS,
								"",
								messageType,
								result.totalDataRecords,
								MessageLogEvent.DEBUG);
						}

						break;
					case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
						mappingFound = true;
						//MSSQL Server
						result = AdaptorDataSourceTypeMSSQLServer.getProductAlternateCodes(this, adm);
						break;
					case (int)AdaptorDataSource.DataSourceTypes.ODBC:
						mappingFound = true;
						//ODBC
						result = AdaptorDataSourceTypeODBC.getProductAlternateCodes(this, adm);
						break;
					case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
						mappingFound = true;
						//Custom Web Service

						ESDocument  dataExportWSResult = createDataSourceSession(out rawResponseBody);

						// On a failed session the default unknown-error result goes back directly,
						// skipping the incorrect-configuration check below because mappingFound is
						// already true.
						if (dataExportWSResult.resultStatus != WebResultConstants.RESULT_SUCCESS) {
							//not connected to the target system, so the data cannot be downloaded. 
							//return the result directly to the calling application.
							return result;
						}

						result = AdaptorDataSourceTypeWSJSONDataExporter.getProductAlternateCodes(this, adm, rawResponseBody);
						// Closed only after the exporter returns; if the exporter throws, this
						// call is skipped.
						destroyDataSourceSession(rawResponseBody);
						break;
					case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
						mappingFound = true;
						//SQLite DB
						result = AdaptorDataSourceTypeSQLiteDB.getProductAlternateCodes(this, adm);
						break;
				}
			}

			//if no mapping has been found, then return an error message to the calling application (eConnectors).
			if (!mappingFound) {
				// Message code 6 marks a missing or unsupported mapping, while the default built
				// above uses code 5.
				result.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, 
					"Product Alternate Code", 6, "");
				result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			//send the results back to the calling program (eConnectors).
			return result;
		}//end of getProductAlternateCodes

		/// <summary>
		/// Extracts out a the ESDocumentImage from the source sub-system. All codes should be in one 
		/// list with each ESDRecordImage element representing a separate product image with unique image_data. 
		/// Same image files can be linked to multiple products, but each one must be represented as a separate 
		/// ESDRecordImage element. Same image_data for apoint to diferrent product, means that ESDRecordImage 
		/// items for each product will have to be transported separately in ESDocumentImage  and full syncronisation 
		/// done for eachproduct image data separatly, as the calling application (eConnectors) will only match 
		/// on 'image_data'.
		/// </summary>
		/// <returns>
		/// An ESDocumentImage object which contains a list of all product images, 
		/// along with any logging information.
		/// </returns>
		public override ESDocumentImage getProductImages() {
			ESDocumentImage result = new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN,
				setDataExportMessage(CONNECTOR_INTERNAL_NAME,
				CONNECTOR_EXTERNAL_NAME,
				"Product Image",
				5,
				""),
				new ESDRecordImage[0],
				null
				);

			//ensure that the adaptor data mapping for the product image is present in the config file.
			//if it is, then continue, if it is not, then return the error messge to eConnectors.
			bool mappingFound = false;
			AdaptorDataMapping adm = null;
			string rawResponseBody = "";

			if (adaptorDataMappingList.ContainsKey("productimage")) {
				adm = adaptorDataMappingList["productimage"];
			}

			//if the Adaptor Data Mapping object is populated, then use the connection string to 
			//extract the data from the source
			if (adm != null && adm.adaptorDataSource != null) {
				switch (adm.adaptorDataSource.dataSourceTypeID) {
					case (int)AdaptorDataSource.DataSourceTypes.CSV:
						mappingFound = true;
						//csv
						result = AdaptorDataSourceTypeCSV.getProductImages(this, adm, properties.getAdaptorProperty("ProductImageDirectory"));
						break;
					case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
						mappingFound = true;
						//ESD Document Over HTTP
						string message = "";
						int messageType = 3;

						AdaptorDataSourceTypeESDocument<ESDocumentImage> cdmESDProductImage
							= new AdaptorDataSourceTypeESDocument<ESDocumentImage>(result);
						result = cdmESDProductImage.requestESDocumentOverHTTP(this, adm,
							"Product Image", out message, out messageType);

						//other values used in logging
						result.message = message;
						result.version = 1.5m;
						result.totalDataRecords = (result.dataRecords != null) ? result.dataRecords.Length : 0;

						//if successfully requested, then log the success response.
						if (messageType == 1) {
							cdmESDProductImage.logConnectorMessage("Product Image",
								AdaptorDataSourceTypeESDocument<ESDocumentImage>.MESSAGE_TYPE_REQUEST_SUCCESS,
								"",
								messageType,
								result.totalDataRecords,
								MessageLogEvent.DEBUG);
						}

						break;
					case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
						mappingFound = true;
						//MSSQL Server
						result = AdaptorDataSourceTypeMSSQLServer.getProductImages(this, adm, properties.getAdaptorProperty("ProductImageDirectory"));
						break;
					case (int)AdaptorDataSource.DataSourceTypes.ODBC:
						mappingFound = true;
						//ODBC
						result = AdaptorDataSourceTypeODBC.getProductImages(this, adm, properties.getAdaptorProperty("ProductImageDirectory"));
						break;
					case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
						mappingFound = true;
						//Custom Web Service

						ESDocument dataExportWSResult = createDataSourceSession(out rawResponseBody);
						if (dataExportWSResult.resultStatus != WebResultConstants.RESULT_SUCCESS) {
							//not connected to the target system, so the data cannot be downloaded. 
							//return the result directly to the calling application.
							return result;
						}

						result = AdaptorDataSourceTypeWSJSONDataExporter.getProductImages(this, adm,
							properties.getAdaptorProperty("ProductImageDirectory"), rawResponseBody);
						destroyDataSourceSession(rawResponseBody);
						break;
					case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
						mappingFound = true;
						//SQLite DB
						result = AdaptorDataSourceTypeSQLiteDB.getProductImages(this, adm, properties.getAdaptorProperty("ProductImageDirectory"));
						break;
				}
			}

			//if no mapping has been found, then return an error message to the calling application (eConnectors).
			if (!mappingFound) {
				result.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, 
					"Product Image", 
					6, "");
				result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			//send the results back to the calling program (eConnectors).
			return result;
		}//end of getProductImages


		/// <summary>
		/// Extracts out a the ESDocumentAttachment from the source sub-system. All codes should be in one 
		/// list with each ESDRecordAttachment element representing a separate product attachment file. Same 
		/// attachment files can be linked to multiple products, but each one must be represented as a separate 
		/// ESDRecordAttachment element. Same image_data for apoint to diferrent product, means that 
		/// ESDRecordAttachment items for each product will have to be transported separately in ESDocumentAttachment
		/// and full syncronisation  done for each product attachment file separatly, as the calling application 
		/// (eConnectors) will only match on 'file_data'.
		/// </summary>
		/// <returns>
		/// An ESDocumentAttachment object which contains a list of all product attachments, 
		/// along with any logging information.
		/// </returns>
		public override ESDocumentAttachment getProductAttachments() {
			ESDocumentAttachment result = new ESDocumentAttachment(WebResultConstants.RESULT_ERROR_UNKNOWN,
				setDataExportMessage(CONNECTOR_INTERNAL_NAME,
				CONNECTOR_EXTERNAL_NAME,
				"Product Attachment",
				5,
				""),
				new ESDRecordAttachment[0],
				null
				);

			//ensure that the adaptor data mapping for the product attachment is present in the config file.
			//if it is, then continue, if it is not, then return the error messge to eConnectors.
			bool mappingFound = false;
			AdaptorDataMapping adm = null;
			string rawResponseBody = "";

			if (adaptorDataMappingList.ContainsKey("productattachment")) {
				adm = adaptorDataMappingList["productattachment"];
			}

			//if the Adaptor Data Mapping object is populated, then use the connection string to 
			//extract the data from the source
			if (adm != null && adm.adaptorDataSource != null) {
				// Read once for the attachments; the SQL Server, ODBC, web service and SQLite
				// branches read the same property again instead of reusing this value.
				string productAttachmentMasterFileDirectory = this.properties.getAdaptorProperty("ProductAttachmentDirectory");

				switch (adm.adaptorDataSource.dataSourceTypeID) {
					case (int)AdaptorDataSource.DataSourceTypes.CSV:
						mappingFound = true;
						//csv
						result = AdaptorDataSourceTypeCSV.getProductAttachments(this, adm, productAttachmentMasterFileDirectory);
						break;
					case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
						mappingFound = true;
						//ESD Document Over HTTP
						string message = "";
						int messageType = 3;

						AdaptorDataSourceTypeESDocument<ESDocumentAttachment> cdmESDProductAttachment
							= new AdaptorDataSourceTypeESDocument<ESDocumentAttachment>(result);
						result = cdmESDProductAttachment.requestESDocumentOverHTTP(this, adm,
							"Product Attachment", out message, out messageType);

						//other values used in logging
						result.message = message;
						result.version = 1.5m;
						result.totalDataRecords = (result.dataRecords != null) ? result.dataRecords.Length : 0;

						//if successfully requested, then log the success response.
						if (messageType == 1) {
							cdmESDProductAttachment.logConnectorMessage("Product Attachment",
								AdaptorDataSourceTypeESDocument<ESDocumentAttachment>.MESSAGE_TYPE_REQUEST_SUCCESS,
								"",
								messageType,
								result.totalDataRecords,
								MessageLogEvent.DEBUG);
						}

						break;
					case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
						mappingFound = true;
						//MSSQL Server
						result = AdaptorDataSourceTypeMSSQLServer.getProductAttachments(this, adm,
							properties.getAdaptorProperty("ProductAttachmentDirectory"));
						break;
					case (int)AdaptorDataSource.DataSourceTypes.ODBC:
						mappingFound = true;
						//ODBC
						result = AdaptorDataSourceTypeODBC.getProductAttachments(this, adm,
							properties.getAdaptorProperty("ProductAttachmentDirectory"));
						break;
					case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
						mappingFound = true;
						//Custom Web Service

						ESDocument dataExportWSResult = createDataSourceSession(out rawResponseBody);
						if (dataExportWSResult.resultStatus != WebResultConstants.RESULT_SUCCESS) {
							//not connected to the target system, so the data cannot be downloaded. 
							//return the result directly to the calling application.
							return result;
						}

						result = AdaptorDataSourceTypeWSJSONDataExporter.getProductAttachments(this, adm,
							properties.getAdaptorProperty("ProductAttachmentDirectory"), rawResponseBody);
						destroyDataSourceSession(rawResponseBody);
						break;
					case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
						mappingFound = true;
						//SQLite DB
						result = AdaptorDataSourceTypeSQLiteDB.getProductAttachments(this, adm,
							properties.getAdaptorProperty("ProductAttachmentDirectory"));
						break;
				}
			}

			//if no mapping has been found, then return an error message to the calling application (eConnectors).
			if (!mappingFound) {
				result.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, 
					"Product Attachment", 
					6, "");
				result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			//send the results back to the calling program (eConnectors).
			return result;
		}//end of getProductAttachments

		/// <summary>
		/// Extracts out a the ESDocumentLocation from the source sub-system. All codes should be in one 
		/// list with each ESDRecordLocation element representing a seperate ware house or location that stands 
		/// for a point where stock balance is physically stored.
		/// </summary>
		/// <returns>
		/// An ESDocumentLocation object which contains a list of all locations, 
		/// along with any logging information.
		/// </returns>
		public override ESDocumentLocation getLocations() {
			//create result object that contains the local default results
			ESDocumentLocation result = new ESDocumentLocation(WebResultConstants.RESULT_ERROR_UNKNOWN,
				setDataExportMessage(CONNECTOR_INTERNAL_NAME,
				CONNECTOR_EXTERNAL_NAME,
				"Location",
				5,
				""),
				new ESDRecordLocation[0],
				null
				);

			//ensure that the adaptor data mapping for the location is present in the config file.
			//if it is, then continue, if it is not, then return the error messge to eConnectors.
			bool mappingFound = false;
			// Only the warehouse mapping decides the source type and whether a mapping was found;
			// the location product and location attribute mappings may be null and are passed
			// along as they are.
			AdaptorDataMapping warehouseAdm = null;
			AdaptorDataMapping locationProductAdm = null;
			AdaptorDataMapping locationAttributeAdm = null;
			string rawResponseBody = "";

			if (adaptorDataMappingList.ContainsKey("locationproduct")) {
				locationProductAdm = adaptorDataMappingList["locationproduct"];
			}
			if (adaptorDataMappingList.ContainsKey("warehouse")) {
				warehouseAdm = adaptorDataMappingList["warehouse"];
			}
			if (adaptorDataMappingList.ContainsKey("exportlocationattribute")) {
				locationAttributeAdm = adaptorDataMappingList["exportlocationattribute"];
			}

			//if the Adaptor Data Mapping object is populated, then use the connection string to 
			//extract the data from the source
			if (warehouseAdm != null && warehouseAdm.adaptorDataSource != null) {
				switch (warehouseAdm.adaptorDataSource.dataSourceTypeID) {
					case (int)AdaptorDataSource.DataSourceTypes.CSV:
						mappingFound = true;
						//csv
						result = AdaptorDataSourceTypeCSV.getLocations(this, warehouseAdm, 
							locationProductAdm, locationAttributeAdm);
						break;
					case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
						mappingFound = true;
						//ESD Document Over HTTP
						string message = "";
						int messageType = 3;

						AdaptorDataSourceTypeESDocument<ESDocumentLocation> cdmESDProductAttachment
							= new AdaptorDataSourceTypeESDocument<ESDocumentLocation>(result);
						// Only the warehouse mapping is used for the HTTP request; the product and
						// attribute mappings are ignored on this path.
						result = cdmESDProductAttachment.requestESDocumentOverHTTP(this, warehouseAdm,
							"Location", out message, out messageType);

						//other values used in logging
						result.message = message;
						result.version = 1.5m;
						result.totalDataRecords = (result.dataRecords != null) ? result.dataRecords.Length : 0;

						//if successfully requested, then log the success response.
						if (messageType == 1) {
							cdmESDProductAttachment.logConnectorMessage("Location",
								AdaptorDataSourceTypeESDocument<ESDocumentLocation>.MESSAGE_TYPE_REQUEST_SUCCESS,
								"",
								messageType,
								result.totalDataRecords,
								MessageLogEvent.DEBUG);
						}

						break;
					case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
						mappingFound = true;
						//MSSQL Server
						result = AdaptorDataSourceTypeMSSQLServer.getLocations(this, warehouseAdm, locationProductAdm, locationAttributeAdm);

						break;
					case (int)AdaptorDataSource.DataSourceTypes.ODBC:
						mappingFound = true;
						//ODBC
						result = AdaptorDataSourceTypeODBC.getLocations(this, warehouseAdm, locationProductAdm, locationAttributeAdm);
						break;
					case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
						mappingFound = true;
						//Custom Web Service

						ESDocument dataExportWSResult = createDataSourceSession(out rawResponseBody);
						if (dataExportWSResult.resultStatus != WebResultConstants.RESULT_SUCCESS) {
							//not connected to the target system, so the data cannot be downloaded. 
							//return the result directly to the calling application.
							return result;
						}

						result = AdaptorDataSourceTypeWSJSONDataExporter.getLocations(this, warehouseAdm, 
							locationProductAdm, locationAttributeAdm, rawResponseBody);
						destroyDataSourceSession(rawResponseBody);

						break;
					case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
						mappingFound = true;
						//SQLite DB
						result = AdaptorDataSourceTypeSQLiteDB.getLocations(this, warehouseAdm, 
							locationProductAdm, locationAttributeAdm);
						break;
				}
			}

			//if no mapping has been found, then return an error message to the calling application (eConnectors).
			if (!mappingFound) {
				result.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, 
					"Location", 6, "");
				result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			//send the results back to the calling program (eConnectors).
			return result;
		}//end of getLocations



		/// <summary>
		/// Extracts out a the ESDocumentLocation contacts from the source sub-system. All codes should be in one 
		/// list with each ESDRecordContact element representing a seperate contact details. Locatoin the contact
		/// is for should be defined by the "asignment type" enum constant, that tells what element in external
		/// system the contact data should be assigned to, and its id. Let it be asingned to warehouse wit asignment 
		/// type enum constant ESDContactCodes.ESD_CONTACT_ASSIGNMENT_TYPE_WAREHOUSE for every warehouse that exists, can 
		/// be left blank if contact does exists,or is not provided by the source system.
		/// </summary>
		/// <returns>
		/// An ESDocumentLocationContact object which contains a list of all location contacts, 
		/// along with any logging information.
		/// </returns>
		public override ESDocumentLocationContact getLocationContacts() {
			//create result object that contains the local default results
			ESDocumentLocationContact result = new ESDocumentLocationContact(WebResultConstants.RESULT_ERROR_UNKNOWN,
				setDataExportMessage(CONNECTOR_INTERNAL_NAME,
				CONNECTOR_EXTERNAL_NAME,
				"Location Contacts",
				5,
				""),
				new ESDRecordContact[0],
				null
				);

			//ensure that the adaptor data mapping for the location contact is present in the config file.
			//if it is, then continue, if it is not, then return the error messge to eConnectors.
			bool mappingFound = false;
			AdaptorDataMapping locationContactAdm = null;
			string rawResponseBody = "";

			// Location contacts use the exportlocationcontact mapping key, not a key named after
			// contacts alone.
			if (adaptorDataMappingList.ContainsKey("exportlocationcontact")) {
				locationContactAdm = adaptorDataMappingList["exportlocationcontact"];
			}

			//if the Adaptor Data Mapping object is populated, then use the connection string to 
			//extract the data from the source
			if (locationContactAdm != null && locationContactAdm.adaptorDataSource != null) {
				switch (locationContactAdm.adaptorDataSource.dataSourceTypeID) {
					case (int)AdaptorDataSource.DataSourceTypes.CSV:
						mappingFound = true;
						//csv
						result = AdaptorDataSourceTypeCSV.getLocationContacts(this, locationContactAdm);
						break;
					case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
						mappingFound = true;
						//ESD Document Over HTTP
						string message = "";
						int messageType = 3;

						AdaptorDataSourceTypeESDocument<ESDocumentLocationContact> cdmESDLocationContact
							= new AdaptorDataSourceTypeESDocument<ESDocumentLocationContact>(result);
						result = cdmESDLocationContact.requestESDocumentOverHTTP(this, locationContactAdm,
							"Location Contacts", out message, out messageType);

						//other values used in logging
						result.message = message;
						result.version = 1.5m;
						result.totalDataRecords = (result.dataRecords != null) ? result.dataRecords.Length : 0;

						//if successfully requested, then log the success response.
						if (messageType == 1) {
							// The constant is read through a differently typed generic
							// instantiation; as a static member on the generic class it resolves
							// from ESDocumentSupplierAccountContact here, not
							// ESDocumentLocationContact.
							cdmESDLocationContact.logConnectorMessage("Location Contacts",
								AdaptorDataSourceTypeESDocument<ESDocumentSupplierAccountContact>.MESSAGE_TYPE_REQUEST_SUCCESS,
								"",
								messageType,
								result.totalDataRecords,
								MessageLogEvent.DEBUG);
						}

						break;
					case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
						mappingFound = true;
						//MSSQL Server
						result = AdaptorDataSourceTypeMSSQLServer.getLocationContacts(this, locationContactAdm);
						break;
					case (int)AdaptorDataSource.DataSourceTypes.ODBC:
						mappingFound = true;
						//ODBC
						result = AdaptorDataSourceTypeODBC.getLocationContacts(this, locationContactAdm);
						break;
					case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
						mappingFound = true;
						//Custom Web Service
						ESDocument dataExportWSResult = createDataSourceSession(out rawResponseBody);
						if (dataExportWSResult.resultStatus != WebResultConstants.RESULT_SUCCESS) {
							//not connected to the target system, so the data cannot be downloaded. 
							//return the result directly to the calling application.
							return result;
						}

						result = AdaptorDataSourceTypeWSJSONDataExporter.getLocationContacts(this, locationContactAdm, rawResponseBody);
						destroyDataSourceSession(rawResponseBody);
						break;
					case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
						mappingFound = true;
						//SQLite DB
						result = AdaptorDataSourceTypeSQLiteDB.getLocationContacts(this, locationContactAdm);
						break;
				}
			}

			//if no mapping has been found, then return an error message to the calling application (eConnectors).
			if (!mappingFound) {
				result.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, 
					"Location Contacts", 
					6, "");
				result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			//send the results back to the calling program (eConnectors).
			return result;
		}//end of getLocationContacts




		/// <summary>
		/// Not Implemented. Returns an empty MemoryStream
		/// 
		/// Converts the document from the standard (raw) format to a connector sub-system specific format
		/// </summary>
		/// <param name="rawDocumentBody">Raw document which must be converted</param>
		/// <param name="requestParams">parameters needed to convert the values</param>
		/// <returns>A MemoryStream containing the converted document</returns>
		public override MemoryStream convertDocument(Stream rawDocumentBody,
			Dictionary<string, string> requestParams) {
			// Always returns an empty stream whatever the input, so callers receive zero bytes and
			// the input stream is never read.
			return new MemoryStream(new byte[0]);
		}



		/// <summary>
		/// Responsible for exporting standards documents to the sub-system.
		/// </summary>
		public override WebResult exportDocument() {
			// Always reports a processing error; this connector does not export any documents to
			// the sub-system.
			WebResult result = new WebResult(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING,
				"Unable to export any documents");

			return result;
		}//end of exportDocument




		/// <summary>
		/// Runs a sub-routine or process
		/// </summary>
		/// <param name="adaptorRoutineID">Unique identifier of the adaptor routine that must be run</param>
		/// <returns>Web result with a status, and a reference to the standards document download.</returns>
		public override WebResult runRoutine(int adaptorRoutineID) {
			//always default to the failure status.
			WebResult result = new WebResult(WebResult.WEB_RESULT_STATUS_FAIL, setRoutineMessage(CONNECTOR_INTERNAL_NAME,
				CONNECTOR_EXTERNAL_NAME, 
				"", 
				1005,
				"", 
				"")
				);

			AccountingAdaptorRoutine aar = null;
			// The routine is loaded from the host's local data source; when loading fails, aar
			// stays null and the switch is never reached.
			if (AccountingAdaptorRoutine.loadAdaptorRoutine(adaptorRoutineID, ConnectorHostConfig.localDataSourceLocation, out aar)) {
				//switch the multiple routines based on the adaptorRouineTypeID
				switch (aar.adaptorRoutineTypeID) {
					// Routine type IDs: 5 HTTP request, 6 customer invoice export, 7 sales order
					// import, 8 missing data report, 9 batch script, 10 delivery notice export, 11
					// email batch. Other IDs keep the failure result.
					case 5:
						//HTTP Request: Send an HTTP Request and refresh 'key'-'value' pairs 
						setRoutineMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, aar.routineLabel, 
							1005, "", "");
						result = AdaptorRoutineHTTPRequestGetGeneric.runRoutine(aar, this);
						break;
					
					case 6:
						//Squizz Customer Invoice Export

						setRoutineMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, aar.routineLabel, 
							1005, "", "");
						result = AdaptorRoutineSquizzCustomerInvoiceExport.runRoutine(aar, this);
						break;
					case 7:
						//Sales Order Import

						setRoutineMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, aar.routineLabel, 
							1005, "", "");
						result = AdaptorRoutineImportSalesOrder.runRoutine(aar, this);
						break;
					case 8:
						//Generate Data Set Missing Data Report

						setRoutineMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, aar.routineLabel, 
							1005, "", "");
						result = AdaptorRoutineGenerateDataSetMissingDataReport.runRoutine(aar, this);
						break;
					case 9:
						//Run Batch Script

						setRoutineMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, aar.routineLabel, 
							1005, "", "");
						result = AdaptorRoutineRunBatchScript.runRoutine(aar, this);
						break;
					case 10:
						//Squizz Smart Freight Customer Delivery Notice Export

						setRoutineMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, aar.routineLabel,
							1005, "", "");
						result = AdaptorRoutineSquizzSmartFreightCustomerDeliveryNoticeExport.runRoutine(aar, this);
						break;
					case 11:
						//SYSAVIK Platform Send Emedia Email Batch

						setRoutineMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, aar.routineLabel,
							1005, "", "");
						result = AdaptorRoutineSYSAVIKPlatformSendEmediaEmail.runRoutine(aar, this);
						break;
				}
			}

			//send the results back to the calling program (eConnectors).
			return result;
		}//end of runRoutine



		/// <summary>
		/// Extracts out the ESDocumentAttribute from the source sub-system. All codes should be in one 
		/// list an each attribute can have multiple values coming from multiple different sources that can be linked on one or more columns.
		/// </summary>
		/// <returns>
		/// An ESDocument object which contains a list of all product attributes (ESDRecordAttribute), 
		/// along with any logging information.
		/// </returns>
		public override ESDocumentAttribute getProductAttributes() {
			//create result object that contains the local default results
			ESDocumentAttribute result = new ESDocumentAttribute(WebResultConstants.RESULT_ERROR_UNKNOWN,
				setDataExportMessage(CONNECTOR_INTERNAL_NAME,
				CONNECTOR_EXTERNAL_NAME,
				"Product Attribute",
				5,
				""),
				new ESDRecordAttributeProfile[0],
				new ESDRecordAttributeValue[0],
				null
				);

			//ensure that the adaptor data mapping for the product attribute is present in the config file.
			//if it is, then continue, if it is not, then return the error messge to eConnectors.
			bool mappingFound = false;
			// The product value mapping selects the source type and decides mappingFound; the
			// profile and attribute mappings may be null and are passed on as they are.
			AdaptorDataMapping attProfileValueAdm = null;
			AdaptorDataMapping attProfileAdm = null;
			AdaptorDataMapping attAdm = null;
			string sessionKeyResult = "";

			// The source session is opened up front for every data source type, not only the
			// custom web service, so a failed session aborts attribute export even for CSV, SQL
			// Server, ODBC or SQLite mappings, returning the default unknown-error result.
			ESDocument createSessionWSResult = createDataSourceSession(out sessionKeyResult);

			if (createSessionWSResult.resultStatus != WebResultConstants.RESULT_SUCCESS) {
				//not connected to the target system, so the data cannot be downloaded. 
				//return the result directly to the calling application.
				return result;
			}

			// The mappings are looked up only after the session succeeds, so a session failure
			// returns before any configuration is checked.
			if (adaptorDataMappingList.ContainsKey("attributeprofile")) {
				attProfileAdm = adaptorDataMappingList["attributeprofile"];
			}
			if (adaptorDataMappingList.ContainsKey("attributeprofileattribute")) {
				attAdm = adaptorDataMappingList["attributeprofileattribute"];
			}
			if (adaptorDataMappingList.ContainsKey("attributeprofileproductvalue")) {
				attProfileValueAdm = adaptorDataMappingList["attributeprofileproductvalue"];
			}



			//if the Adaptor Data Mapping object is populated, then use the connection string to 
			//extract the data from the source
			if (attProfileValueAdm != null && attProfileValueAdm.adaptorDataSource != null) {
				switch (attProfileValueAdm.adaptorDataSource.dataSourceTypeID) {
					case (int)AdaptorDataSource.DataSourceTypes.CSV:
						mappingFound = true;
						//csv
						result = AdaptorDataSourceTypeCSV.getProductAttributes(this, attProfileValueAdm, attProfileAdm, attAdm);

						break;
					case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
						mappingFound = true;
						//ESD Document Over HTTP
						string message = "";
						int messageType = 3;

						AdaptorDataSourceTypeESDocument<ESDocumentAttribute> cdmESDProductProfile
							= new AdaptorDataSourceTypeESDocument<ESDocumentAttribute>(result);
						// Only the product value mapping is used for the HTTP request; the profile
						// and attribute mappings are not sent.
						result = cdmESDProductProfile.requestESDocumentOverHTTP(this, attProfileValueAdm,
							"Product Attribute", out message, out messageType);

						//other values used in logging
						result.message = message;
						result.version = 1.5m;
						result.totalDataRecords = (result.dataRecords != null) ? result.dataRecords.Length : 0;

						//if successfully requested, then log the success response.
						if (messageType == 1) {
							cdmESDProductProfile.logConnectorMessage("Product Attribute",
								AdaptorDataSourceTypeESDocument<ESDocumentAttribute>.MESSAGE_TYPE_REQUEST_SUCCESS,
								"",
								messageType,
								result.totalDataRecords,
								MessageLogEvent.DEBUG);
						}

						break;
					case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
						mappingFound = true;
						//MSSQL Server
						result = AdaptorDataSourceTypeMSSQLServer.getProductAttributes(this, attProfileValueAdm, 
							attProfileAdm, attAdm);
						break;
					case (int)AdaptorDataSource.DataSourceTypes.ODBC:
						mappingFound = true;
						//ODBC
						result = AdaptorDataSourceTypeODBC.getProductAttributes(this, attProfileValueAdm, 
							attProfileAdm, attAdm);
						break;
					case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
						mappingFound = true;
						//Custom Web Service
						// Uses the session opened at the top of the method, which is destroyed after
						// the switch.
						result = AdaptorDataSourceTypeWSJSONDataExporter.getProductAttributes(this, attProfileValueAdm, 
							attProfileAdm, attAdm, sessionKeyResult);
						break;
					case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
						mappingFound = true;
						//SQLite DB
						result = AdaptorDataSourceTypeSQLiteDB.getProductAttributes(this, attProfileValueAdm, attProfileAdm, attAdm);
						break;
				}
			}

			// Runs for every outcome except the early returns, including when no mapping was
			// found, so a session opened above is closed before the result goes back.
			destroyDataSourceSession(sessionKeyResult);


			//if no mapping has been found, then return an error message to the calling application (eConnectors).
			if (!mappingFound) {
				result.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, 
					"Product Attribute", 
					6, "");
				result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}
			
			//send the results back to the calling program (eConnectors).
			return result;
		}//end of getProductAttributes

		/// <summary>
		/// Extracts out the ESDocumentProductCombination from the source sub-system. All codes should be in one 
		/// list where each ESDRecordProductCombinationParent includes a list of combination values which must 
		/// be present in all linked products for that combination to be values and valid, and list of linked products.
		/// </summary>
		/// <returns>
		/// An ESDocumentProductCombination object which contains a list of all product combinations 
		/// along with any logging information.
		/// </returns>
		public override ESDocumentProductCombination getProductCombinations() {
			//create result object that contains the local default results
			ESDocumentProductCombination result = new ESDocumentProductCombination(WebResultConstants.RESULT_ERROR_UNKNOWN,
				setDataExportMessage(CONNECTOR_INTERNAL_NAME,
				CONNECTOR_EXTERNAL_NAME,
				"Product Combination",
				5,
				""),
				new ESDRecordProductCombinationParent[0],
				new ESDRecordCombinationProfile[0],
				null
				);

			//ensure that the adaptor data mapping for the product combination is present in the config file.
			//if it is, then continue, if it is not, then return the error messge to eConnectors.
			bool mappingFound = false;
			// Five mappings make up a combination set; only the product parent mapping chooses the
			// source type and decides mappingFound, and the other four may be null.
			AdaptorDataMapping combProfileFieldValuesADM = null;
			AdaptorDataMapping combProfileFieldADM = null;
			AdaptorDataMapping combProfileADM = null;
			AdaptorDataMapping combProfileProductParentADM = null;
			AdaptorDataMapping combProfileProductsADM = null;
			string sessionKeyResult = "";

			// As with attributes, the session is required up front whatever the data source type
			// is; if it cannot be created, combination export returns the default unknown-error
			// result without reading any mapping.
			ESDocument createSessionWSResult = createDataSourceSession(out sessionKeyResult);

			if (createSessionWSResult.resultStatus != WebResultConstants.RESULT_SUCCESS) {
				//not connected to the target system, so the data cannot be downloaded. 
				//return the result directly to the calling application.
				return result;
			}


			if (adaptorDataMappingList.ContainsKey("combinationprofile")) {
				combProfileADM = adaptorDataMappingList["combinationprofile"];
			}
			if (adaptorDataMappingList.ContainsKey("combinationprofilefield")) {
				combProfileFieldADM = adaptorDataMappingList["combinationprofilefield"];
			}
			if (adaptorDataMappingList.ContainsKey("combinationprofilefieldvalue")) {
				combProfileFieldValuesADM = adaptorDataMappingList["combinationprofilefieldvalue"];
			}
			if (adaptorDataMappingList.ContainsKey("combinationprofileproductparents")) {
				combProfileProductParentADM = adaptorDataMappingList["combinationprofileproductparents"];
			}
			if (adaptorDataMappingList.ContainsKey("combinationprofileproducts")) {
				combProfileProductsADM = adaptorDataMappingList["combinationprofileproducts"];
			}


			//if the Adaptor Data Mapping object is populated, then use the connection string to 
			//extract the data from the source
			if (combProfileProductParentADM != null && combProfileProductParentADM.adaptorDataSource != null) {
				switch (combProfileProductParentADM.adaptorDataSource.dataSourceTypeID) {
					case (int)AdaptorDataSource.DataSourceTypes.CSV:
						mappingFound = true;
						//csv
						result = AdaptorDataSourceTypeCSV.getProductCombinations(this, combProfileProductParentADM, 
							combProfileADM, combProfileFieldADM, combProfileFieldValuesADM, combProfileProductsADM);
						break;
					case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
						mappingFound = true;
						//ESD Document Over HTTP
						string message = "";
						int messageType = 3;

						AdaptorDataSourceTypeESDocument<ESDocumentProductCombination> cdmESDProductCombination
							= new AdaptorDataSourceTypeESDocument<ESDocumentProductCombination>(result);
						// The HTTP path requests with the product parent mapping alone; the other
						// four mappings are ignored here.
						result = cdmESDProductCombination.requestESDocumentOverHTTP(this, combProfileProductParentADM,
							"Product Combination", out message, out messageType);

						//other values used in logging
						result.message = message;
						result.version = 1.5m;
						result.totalDataRecords = (result.dataRecords != null) ? result.dataRecords.Length : 0;

						//if successfully requested, then log the success response.
						if (messageType == 1) {
							cdmESDProductCombination.logConnectorMessage("Product Combination",
								AdaptorDataSourceTypeESDocument<ESDocumentProductCombination>.MESSAGE_TYPE_REQUEST_SUCCESS,
								"",
								messageType,
								result.totalDataRecords,
								MessageLogEvent.DEBUG);
						}

						break;
					case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
						mappingFound = true;
						//MSSQL Server
						result = AdaptorDataSourceTypeMSSQLServer.getProductCombinations(this, combProfileProductParentADM, 
							combProfileADM, combProfileFieldADM, combProfileFieldValuesADM, combProfileProductsADM);
						break;
					case (int)AdaptorDataSource.DataSourceTypes.ODBC:
						mappingFound = true;
						//ODBC
						result = AdaptorDataSourceTypeODBC.getProductCombinations(this, combProfileProductParentADM, 
							combProfileADM, combProfileFieldADM, combProfileFieldValuesADM, combProfileProductsADM);
						break;
					case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
						mappingFound = true;
						//Custom Web Service
						// Uses the session opened at the top of the method, which is destroyed after
						// the switch.
						result = AdaptorDataSourceTypeWSJSONDataExporter.getProductCombinations(this, combProfileProductParentADM, 
							combProfileADM, combProfileFieldADM, combProfileFieldValuesADM, combProfileProductsADM, sessionKeyResult);
						break;
					case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
						mappingFound = true;
						//SQLite DB
						result = AdaptorDataSourceTypeSQLiteDB.getProductCombinations(this, combProfileProductParentADM, 
							combProfileADM, combProfileFieldADM, combProfileFieldValuesADM, combProfileProductsADM);
						break;
				}
			}

			// Closes the session for every outcome that reaches here, including mappings of other
			// source types and the not-found case.
			destroyDataSourceSession(sessionKeyResult);


			//if no mapping has been found, then return an error message to the calling application (eConnectors).
			if (!mappingFound) {
				// Reported when the product parent mapping is absent or its source type is
				// unhandled, even if the other combination mappings are present.
				result.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, 
					"Product Combination", 
					6, "");
				result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			//send the results back to the calling program (eConnectors).
			return result;
		}//end of getProductCombinations
	}//end of Adaptor class
}//end of namespace
