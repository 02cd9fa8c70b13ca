/*
 * Reads delimited text files from a configured folder and turns their rows into ESDocument records
 * for supplier account contacts, supplier purchase order enquiries and sell units. Each method
 * follows the same path: cast the mapping's data source, confirm the folder exists, list files
 * matching the pattern, parse each file with the source's delimiters after replaceControlChars,
 * build a header-to-index map with getDataColumns, then convert the rows. A local validateResult
 * flag decides the outcome: records and configs are attached only if every file parsed and
 * converted, so one bad file discards rows already gathered from earlier files. Each response
 * starts as an unknown error, and each failure branch overwrites its message and status.
 */
using System;
using System.IO;
using System.Data;
using System.Web;
using System.Collections.Generic;
using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeCSV
    {
#region Native SupplierAccountContacts Methods

		/// <summary>
		/// This function gets all supplier account contact data from the CSV files and adds them to the native ESDocument record.
		/// </summary>
		public static ESDocumentSupplierAccountContact getSupplierAccountContacts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
		{
			// The response starts with the unknown-error status and only becomes a success in the
			// final check. Any path that never sets validateResult, such as a folder with no files
			// matching the pattern, returns this initial status and message.
			ESDocumentSupplierAccountContact response = new ESDocumentSupplierAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 5, "", DATA_SOURCE_INTERNAL_NAME));

			// Shared by every matching file, so contacts from all files end up in one document in
			// the order the files and rows are read.
			List<ESDRecordContact> records = new List<ESDRecordContact>();
			// Set true after each file converts cleanly and set back to false on any failure. Only
			// its value after the loop matters, which is why one failing file cancels the whole
			// export.
			bool validateResult = false;
			Dictionary<string, string> exportConfigs = new Dictionary<string, string>();

            // Rebuilt from each file's own header row, so two files may list their columns in
            // different orders and still map correctly.
            Dictionary<string, int> dataColumns = new Dictionary<string, int>();

			try
			{
                // Get the adaptor Data Source defined.
                AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                // Start the process for exporting the supplier account contact records.
                if (Directory.Exists(dataSource.folderLocation))
                {
                    // Import the text document and check we can parse it first.
                    string[] files = Directory.GetFiles(dataSource.folderLocation, dataExport.sourceFileLocation);
                    // The sourceFileLocation value is used as a search pattern inside
                    // folderLocation rather than as a path. No ordering is imposed here, so the
                    // files are processed in whatever order GetFiles returns them.
                    foreach (string file in files)
                    {
                        string[] dataHeaders;
                        DataTable dataRows;
                        string parseError;
                        // Each delimiter, enclosing and escaping setting goes through
                        // replaceControlChars before parsing. A false return sends control to the
                        // else branch, which stops the run.
                        if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(dataSource.dataRowDelimiter), replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter), replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[] { }, out dataHeaders, out dataRows, out parseError))
                        {
                            // Column lookups below index this map with the mapped source field
                            // name trimmed and upper-cased. Because of this, the header text and
                            // the mapping only need to agree after that normalisation.
                            dataColumns = getDataColumns(dataHeaders);

                            try
                            {
                                foreach (DataRow dataRow in dataRows.Rows)
                                {
                                    // Called once per row with records passed by ref, so the
                                    // helper is what appends each contact. Anything it throws is
                                    // caught by the inner catch and ends the whole run.
                                    getESDContactRecord(dataExport, dataRow, 48, dataColumns, ref records);
                                }

                                // The same column list is written again for each file. The last
                                // write holds, but the value does not depend on the file.
                                exportConfigs["dataFields"] = generateColumnList(dataExport.exportFieldMap);
                                validateResult = true;
                                // Overwritten for each file, so after several successful files the
                                // message reflects the last one processed.
                                response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception e)
                            {
                                // A row-conversion failure is reported as a data-source processing
                                // error carrying the exception text. Breaking here leaves
                                // validateResult false, so contacts from earlier files are not
                                // returned.
                                response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                                response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                validateResult = false;

                                // Get out of the loop as soon as we encounter a problem
                                break;
                            }
                        }
                        else
                        {
                            // A file that fails to parse stops processing of all remaining files.
                            // The message names the failing file path.
                            response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 4, "Could not parse the CSV file that was located at: " + file + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                            response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            validateResult = false;

                            // Get out of the loop as soon as we encounter a problem
                            break;
                        }

                        // File was found and processed now move onto the next file.
                    }
                }
                else
                {
                    // A missing folder is treated as a configuration problem rather than a data
                    // problem. No files are examined.
                    response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                    response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    validateResult = false;
                }
            }
			catch(Exception e)
			{
				// Catches anything thrown outside the per-file row loop, such as a data source
				// that is not an AdaptorDataSourceCSV or a search pattern GetFiles rejects. All of
				// these are reported as configuration errors.
				response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 2, e.Message, DATA_SOURCE_INTERNAL_NAME);
				response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
				validateResult = false;
			}

			// Records and configs are attached only here. Every failure path leaves dataRecords
			// unset, even when some rows were collected.
			if (validateResult)
				{
					response.dataRecords = records.ToArray();
					response.configs = exportConfigs;
					response.resultStatus = WebResultConstants.RESULT_SUCCESS;
				}

			return response;
		}


#endregion

#region Native SupplierAccountEnquiry Methods

		/// <summary>
		/// This function gets supplier account enquiry purchase order data from the CSV files and adds them to the native ESDocument record.
		/// </summary>
		public static ESDocumentSupplierAccountEnquiry getSupplierAccountEnquiryRecords(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string keySupplierAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType, string orderByField, string orderByDirection)
		{
			// Starts as an unknown error, the same way the contact export does. Unlike the other
			// initial messages, this call passes no data source name.
			ESDocumentSupplierAccountEnquiry response = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 5, ""));
			bool validateResult = false;
			Dictionary<string, string> exportConfigs = new Dictionary<string, string>();
            Dictionary<string, int> dataColumns = new Dictionary<string, int>();

            // Stays null unless recordType is ORDER_PURCHASE, which is why the final block checks
            // for null as well as the type.
            List<ESDRecordSupplierAccountEnquiryOrderPurchase> ordersPurchase = null;

			ESDRecordSupplierAccountEnquiryOrderPurchase orderPurchase = null;

			DateTime epochBeginDateRange = new DateTime(1970, 01, 01, 0, 0, 0, DateTimeKind.Utc);

			try
			{
				// Only purchase order enquiries are read from CSV. Any other recordType skips
				// everything, leaves validateResult false, and returns the initial unknown-error
				// response.
				if (recordType == "ORDER_PURCHASE")
				{
					// Get the adaptor Data Source defined.
					AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

					ordersPurchase = new List<ESDRecordSupplierAccountEnquiryOrderPurchase>();

					if (Directory.Exists(dataSource.folderLocation))
					{
						// Import the text document and check we can parse it first.
						string[] files = Directory.GetFiles(dataSource.folderLocation, dataExport.sourceFileLocation);
						foreach (string file in files)
						{
							string[] dataHeaders;
							DataTable dataRows;
							string parseError;

							if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(dataSource.dataRowDelimiter), replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter), replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[] { }, out dataHeaders, out dataRows, out parseError))
							{
								dataColumns = getDataColumns(dataHeaders);

								try
								{
									foreach (DataRow dataRow in dataRows.Rows)
                                    {
										// Rows with no data in the mapped keySupplierAccountID
										// column are skipped before any other field is read.
										if (doesDataRowContainsFieldData("keySupplierAccountID", dataExport, dataColumns, dataRow))
										{
											// The comparison that follows is an exact,
											// case-sensitive string match against the requested
											// account. Rows for other accounts are ignored without
											// building a record.
											string supplierAccountID = dataRow[dataColumns[dataExport.getDataMappingSourceField("keySupplierAccountID").Trim().ToUpper()]].ToString();

											if (keySupplierAccountID == supplierAccountID)
											{
												orderPurchase = new ESDRecordSupplierAccountEnquiryOrderPurchase();

												orderPurchase.keySupplierAccountID = keySupplierAccountID;
												// orderDate is read before the filters because the
												// date-range check needs it. The same field is read
												// again with the same arguments once the row has
												// passed every filter.
												orderPurchase.orderDate = getDataSourceFieldLong("orderDate", dataExport, dataColumns, dataRow, 0, DateTime.UtcNow.ToFileTimeUtc());
												orderPurchase.referenceNumber = getDataSourceFieldString("referenceNumber", dataExport, dataColumns, dataRow, "");
												orderPurchase.orderID = getDataSourceFieldString("orderID", dataExport, dataColumns, dataRow, "");
												orderPurchase.referenceType = getDataSourceFieldString("referenceType", dataExport, dataColumns, dataRow, "");
												orderPurchase.keyOrderPurchaseID = getDataSourceFieldString("keyOrderPurchaseID", dataExport, dataColumns, dataRow, "");

												// If we are filtering by keyRecordIDs, we don't want to filter by the date clause. This is
												// used in the App UI so users can bring back noncontinuous blocks of records. The other
												// parameters are still included to verify that the user has access to these records.                                                
												if (!String.IsNullOrWhiteSpace(keyRecordIDs))
												{
													// A non-blank keyRecordIDs overrides both the date
													// range and the search string. The list is split on
													// commas and each piece is URL-decoded before an
													// exact match against keyOrderPurchaseID. For
													// example, "PO%2C1,PO2" splits into "PO%2C1" and
													// "PO2", and the first decodes to "PO,1". An ID that
													// contains a comma can only match when its comma is
													// encoded.
													string[] recordIds = keyRecordIDs.Split(',');
													bool foundId = false;

													foreach (string id in recordIds)
													{
														string decodedID = System.Web.HttpUtility.UrlDecode(id);
														if (orderPurchase.keyOrderPurchaseID == decodedID)
														{
															foundId = true;
															break;
														}
													}

													if (!foundId)
													{
														// This continue skips the rest of the row, so the
														// partly filled record is dropped and never added.
														continue;
													}
												}
												else if (String.IsNullOrWhiteSpace(searchString))
												{
													// Make sure data falls within the begin and end date ranges.
													if (!checkAccountEnquiryRecordDateClause(beginDate, endDate, orderPurchase.orderDate))
													{
														// With no record IDs and no search string, a row is
														// kept only if checkAccountEnquiryRecordDateClause
														// accepts its orderDate for the begin and end dates
														// given.
														continue;
													}
												}
												else
												{
													// Once a search string is given, the date range is
													// no longer applied. The searchType value
													// "referenceRecordID" requires orderID to equal
													// searchString exactly.
													if (!String.IsNullOrWhiteSpace(searchType) && searchType == "referenceRecordID")
                                                    {
														if (orderPurchase.orderID != searchString)
                                                        {
															continue;
														}
                                                    }
													else if (!String.IsNullOrWhiteSpace(searchType) && searchType == "orderID")
													{
														// The searchType value "orderID" requires
														// referenceNumber to equal searchString exactly and
														// referenceType to be ORDER_PURCHASE. Both
														// conditions must hold.
														if ((orderPurchase.referenceNumber != searchString) || orderPurchase.referenceType != "ORDER_PURCHASE")
														{
															continue;
														}
													}
													else if (!String.IsNullOrWhiteSpace(searchString))
                                                    {
														// searchString is known to be non-blank in this
														// branch, so any other searchType, including a blank
														// one, falls through to here. It does a
														// case-sensitive substring test on orderID, so "12"
														// matches "PO-123" but not "po-x12" in upper case.
														if (!orderPurchase.orderID.Contains (searchString))
                                                        {
															continue;
														}
                                                    }
												}

												// balance is read after the ID, date and search
												// filters, and the outstanding filter that follows
												// uses it. With outstandingRecords exactly "true", a
												// row whose balance is 0.0 is dropped. "True" or "1"
												// do not turn the filter on.
												orderPurchase.balance = getDataSourceFieldDecimal("balance", dataExport, dataColumns, dataRow, 0.0m, 0.0m);

												// Don't add the row if filtered by incomplete records and record is now complete (i.e. there is no balance)
												if ((outstandingRecords == "true") && (orderPurchase.balance == 0.0m))
												{
													continue;
												}

												orderPurchase.referenceKeyID = getDataSourceFieldString("referenceKeyID", dataExport, dataColumns, dataRow, "");
												orderPurchase.supplierAccountCode = getDataSourceFieldString("supplierAccountCode", dataExport, dataColumns, dataRow, "");
												// Re-reads orderDate with the same arguments as
												// before, so the value matches what the date filter
												// saw.
												orderPurchase.orderDate = getDataSourceFieldLong("orderDate", dataExport, dataColumns, dataRow, 0, DateTime.UtcNow.ToFileTimeUtc());
												orderPurchase.orderNumber = getDataSourceFieldString("orderNumber", dataExport, dataColumns, dataRow, "");
												orderPurchase.billingAddress1 = getDataSourceFieldString("billingAddress1", dataExport, dataColumns, dataRow, "");
												orderPurchase.billingAddress2 = getDataSourceFieldString("billingAddress2", dataExport, dataColumns, dataRow, "");
												orderPurchase.billingAddress3 = getDataSourceFieldString("billingAddress3", dataExport, dataColumns, dataRow, "");
												orderPurchase.billingCountry = getDataSourceFieldString("billingCountry", dataExport, dataColumns, dataRow, "");
												orderPurchase.billingStateProvince = getDataSourceFieldString("billingStateProvince", dataExport, dataColumns, dataRow, "");
												orderPurchase.billingContact = getDataSourceFieldString("billingContact", dataExport, dataColumns, dataRow, "");
												orderPurchase.billingOrgName = getDataSourceFieldString("billingOrgName", dataExport, dataColumns, dataRow, "");
												orderPurchase.billingCountryCodeISO2 = getDataSourceFieldString("billingCountryCodeISO2", dataExport, dataColumns, dataRow, "");
												orderPurchase.billingCountryCodeISO3 = getDataSourceFieldString("billingCountryCodeISO3", dataExport, dataColumns, dataRow, "");
												orderPurchase.billingPostcode = getDataSourceFieldString("billingPostcode", dataExport, dataColumns, dataRow, "");
												orderPurchase.comment = getDataSourceFieldString("comment", dataExport, dataColumns, dataRow, "");
												// creationDate, dueDate, expectedDeliveryDate and
												// deliveredDate are read with the same default
												// arguments as orderDate.
												orderPurchase.creationDate = getDataSourceFieldLong("creationDate", dataExport, dataColumns, dataRow, 0, DateTime.UtcNow.ToFileTimeUtc());
												orderPurchase.currencyCode = getDataSourceFieldString("currencyCode", dataExport, dataColumns, dataRow, "");
												orderPurchase.deliveryAddress1 = getDataSourceFieldString("deliveryAddress1", dataExport, dataColumns, dataRow, "");
												orderPurchase.deliveryAddress2 = getDataSourceFieldString("deliveryAddress2", dataExport, dataColumns, dataRow, "");
												orderPurchase.deliveryAddress3 = getDataSourceFieldString("deliveryAddress3", dataExport, dataColumns, dataRow, "");
												orderPurchase.deliveryCountry = getDataSourceFieldString("deliveryCountry", dataExport, dataColumns, dataRow, "");
												orderPurchase.deliveryStateProvince = getDataSourceFieldString("deliveryStateProvince", dataExport, dataColumns, dataRow, "");
												orderPurchase.deliveryContact = getDataSourceFieldString("deliveryContact", dataExport, dataColumns, dataRow, "");
												orderPurchase.deliveryOrgName = getDataSourceFieldString("deliveryOrgName", dataExport, dataColumns, dataRow, "");
												orderPurchase.deliveryCountryCodeISO2 = getDataSourceFieldString("deliveryCountryCodeISO2", dataExport, dataColumns, dataRow, "");
												orderPurchase.deliveryCountryCodeISO3 = getDataSourceFieldString("deliveryCountryCodeISO3", dataExport, dataColumns, dataRow, "");
												orderPurchase.deliveryPostcode = getDataSourceFieldString("deliveryPostcode", dataExport, dataColumns, dataRow, "");
												orderPurchase.deliveryPurchaseOrderCode = getDataSourceFieldString("deliveryPurchaseOrderCode", dataExport, dataColumns, dataRow, "");
												orderPurchase.description = getDataSourceFieldString("description", dataExport, dataColumns, dataRow, "");
												orderPurchase.dueDate = getDataSourceFieldLong("dueDate", dataExport, dataColumns, dataRow, 0, DateTime.UtcNow.ToFileTimeUtc());
												orderPurchase.language = getDataSourceFieldString("language", dataExport, dataColumns, dataRow, "");
												orderPurchase.locationCode = getDataSourceFieldString("locationCode", dataExport, dataColumns, dataRow, "");
												orderPurchase.keyLocationID = getDataSourceFieldString("keyLocationID", dataExport, dataColumns, dataRow, "");
												orderPurchase.locationLabel = getDataSourceFieldString("locationLabel", dataExport, dataColumns, dataRow, "");
												orderPurchase.locationType = getDataSourceFieldString("locationType", dataExport, dataColumns, dataRow, "");
												orderPurchase.purchaserCode = getDataSourceFieldString("purchaserCode", dataExport, dataColumns, dataRow, "");
												orderPurchase.purchaserName = getDataSourceFieldString("purchaserName", dataExport, dataColumns, dataRow, "");
												orderPurchase.taxNumber = getDataSourceFieldString("taxNumber", dataExport, dataColumns, dataRow, "");
												orderPurchase.taxLabel = getDataSourceFieldString("taxLabel", dataExport, dataColumns, dataRow, "");
												// Each decimal field passes 0.0m for both default
												// arguments, so a missing or unusable value comes
												// back as zero rather than failing the row.
												orderPurchase.taxRate = getDataSourceFieldDecimal("taxRate", dataExport, dataColumns, dataRow, 0.0m, 0.0m);
												orderPurchase.totalDiscountsExTax = getDataSourceFieldDecimal("totalDiscountsExTax", dataExport, dataColumns, dataRow, 0.0m, 0.0m);
												orderPurchase.totalDiscountsIncTax = getDataSourceFieldDecimal("totalDiscountsIncTax", dataExport, dataColumns, dataRow, 0.0m, 0.0m);
												orderPurchase.totalExTax = getDataSourceFieldDecimal("totalExTax", dataExport, dataColumns, dataRow, 0.0m, 0.0m);
												orderPurchase.totalExtraChargesExTax = getDataSourceFieldDecimal("totalExtraChargesExTax", dataExport, dataColumns, dataRow, 0.0m, 0.0m);
												orderPurchase.totalExtraChargesIncTax = getDataSourceFieldDecimal("totalExtraChargesIncTax", dataExport, dataColumns, dataRow, 0.0m, 0.0m);
												orderPurchase.totalFreightExTax = getDataSourceFieldDecimal("totalFreightExTax", dataExport, dataColumns, dataRow, 0.0m, 0.0m);
												orderPurchase.totalFreightIncTax = getDataSourceFieldDecimal("totalFreightIncTax", dataExport, dataColumns, dataRow, 0.0m, 0.0m);
												orderPurchase.totalIncTax = getDataSourceFieldDecimal("totalIncTax", dataExport, dataColumns, dataRow, 0.0m, 0.0m);
												orderPurchase.totalLeviesExTax = getDataSourceFieldDecimal("totalLeviesExTax", dataExport, dataColumns, dataRow, 0.0m, 0.0m);
												orderPurchase.totalLeviesIncTax = getDataSourceFieldDecimal("totalLeviesIncTax", dataExport, dataColumns, dataRow, 0.0m, 0.0m);
												orderPurchase.totalPaid = getDataSourceFieldDecimal("totalPaid", dataExport, dataColumns, dataRow, 0.0m, 0.0m);
												orderPurchase.totalQuantity = getDataSourceFieldDecimal("totalQuantity", dataExport, dataColumns, dataRow, 0.0m, 0.0m);
												orderPurchase.totalTax = getDataSourceFieldDecimal("totalTax", dataExport, dataColumns, dataRow, 0.0m, 0.0m);
												orderPurchase.expectedDeliveryDate = getDataSourceFieldLong("expectedDeliveryDate", dataExport, dataColumns, dataRow, 0, DateTime.UtcNow.ToFileTimeUtc());
												orderPurchase.deliveredDate = getDataSourceFieldLong("deliveredDate", dataExport, dataColumns, dataRow, 0, DateTime.UtcNow.ToFileTimeUtc());
												orderPurchase.freightCarrierCode = getDataSourceFieldString("freightCarrierCode", dataExport, dataColumns, dataRow, "");
												orderPurchase.freightCarrierName = getDataSourceFieldString("freightCarrierName", dataExport, dataColumns, dataRow, "");
												orderPurchase.freightSystemRefCode = getDataSourceFieldString("freightSystemRefCode", dataExport, dataColumns, dataRow, "");
												orderPurchase.freightCarrierConsignCode = getDataSourceFieldString("freightCarrierConsignCode", dataExport, dataColumns, dataRow, "");
												orderPurchase.freightCarrierTrackingCode = getDataSourceFieldString("freightCarrierTrackingCode", dataExport, dataColumns, dataRow, "");
												orderPurchase.freightCarrierServiceCode = getDataSourceFieldString("freightCarrierServiceCode", dataExport, dataColumns, dataRow, "");
												orderPurchase.freightCarrierAccountCode = getDataSourceFieldString("freightCarrierAccountCode", dataExport, dataColumns, dataRow, "");

												// Reached only by rows that match the account and
												// pass every filter. The list spans all files read.
												ordersPurchase.Add(orderPurchase);
											}
										}
                                    }

									// Runs once per file that converts without error. As in the
									// other exports, only the values from the last file remain.
									exportConfigs["dataFields"] = generateColumnList(dataExport.exportFieldMap);
									validateResult = true;
									response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
								}
								catch (Exception e)
								{
									// Any exception while reading rows aborts the remaining files.
									// validateResult is left false, so no purchase orders are
									// returned.
									response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
									response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
									validateResult = false;

									// Get out of the loop as soon as we encounter a problem
									break;
								}
							}
							else
							{
								response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 4, "Could not parse the CSV file that was located at: " + file + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
								response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
								validateResult = false;

								// Get out of the loop as soon as we encounter a problem
								break;
							}

							// File was found and processed now move onto the next file.
						}
					}
					else
					{
						// A missing folder returns a configuration error and no records.
						response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
						response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
						validateResult = false;
					}
				}
			}
			catch (Exception e)
			{
				// Exceptions outside the row loop, including the data-source cast, are reported as
				// configuration errors.
				response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 2, e.Message, DATA_SOURCE_INTERNAL_NAME);
				response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
				validateResult = false;
			}

			if (validateResult)
			{
				// When validateResult is true, the ORDER_PURCHASE branch ran, so the list is
				// non-null. totalDataRecords is the count after filtering, across all files.
				if ((recordType == "ORDER_PURCHASE") && (ordersPurchase != null))
                {
					response.orderPurchaseRecords = ordersPurchase.ToArray();
					response.totalDataRecords = response.orderPurchaseRecords.Length;
				}

				response.configs = exportConfigs;
				response.resultStatus = WebResultConstants.RESULT_SUCCESS;
				// Sets the success message again. This makes the final message the success text
				// even though the per-file loop already wrote it.
				response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
			}

			return response;
		}

#endregion

#region Native Sell Unit Methods


        /// <summary>
        /// This function gets all sell unit data from the CSV file and adds them to the native ESDocument record.
        /// </summary>
        public static ESDocumentSellUnit getSellUnits(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
		{
			// Starts as an unknown error. A folder with no matching files never reaches the
			// success block, so it returns this status.
			ESDocumentSellUnit response = new ESDocumentSellUnit(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sell Units", 5, "", DATA_SOURCE_INTERNAL_NAME));

			List<ESDRecordSellUnit> records = new List<ESDRecordSellUnit>();

			// One variable is reused across rows, but each qualifying row gets a new instance, so
			// records added earlier are not changed by later rows.
			ESDRecordSellUnit record = null;
			bool validateResult = false;

			Dictionary<string, string> exportConfigs = new Dictionary<string, string>();

			Dictionary<string, int> dataColumns = new Dictionary<string, int>();

			try
			{
				// Get the adaptor Data Source defined.
				AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

				// Start the process for exporting the sell unit records.
				if (Directory.Exists(dataSource.folderLocation))
				{
					// Import the text document and check we can parse it first.
					string[] files = Directory.GetFiles (dataSource.folderLocation, dataExport.sourceFileLocation);
					foreach (string file in files) 
					{
						string[] dataHeaders;
						DataTable dataRows;
						string parseError;

						if (UtilsDataParserTextFile.tryParseTextFile (file, replaceControlChars (dataSource.dataRowDelimiter), replaceControlChars (dataSource.dataFieldDelimiter), replaceControlChars (dataSource.dataFieldEnclosingCharacter), replaceControlChars (dataSource.dataFieldEscapingCharacter), true, new string[] {}, out dataHeaders, out dataRows, out parseError)) 
						{
							// Each file gets its own header map, so a column's position may differ
							// from file to file.
							dataColumns = getDataColumns (dataHeaders);

							try
							{
								foreach (DataRow dataRow in dataRows.Rows) 
								{
									// Only need to include a row if it has the required fields, if it doesn't then we consider
									// it to not be useful to include (i.e. it is probably a header row)
									if (doesDataRowContainsFieldData("keySellUnitID", dataExport, dataColumns, dataRow))
									{
										record = new ESDRecordSellUnit();

										// Read directly through the column map because the check
										// above has already shown the mapped column has data in
										// this row.
										record.keySellUnitID = dataRow[dataColumns[dataExport.getDataMappingSourceField ("keySellUnitID").Trim().ToUpper()]].ToString();

										// Each optional field is assigned only when its mapped
										// column has data. Otherwise it is left at the record's
										// default rather than set to an empty string.
										if (doesDataRowContainsFieldData("sellUnitCode", dataExport, dataColumns, dataRow))
										{
											record.sellUnitCode = dataRow[dataColumns[dataExport.getDataMappingSourceField ("sellUnitCode").Trim().ToUpper()]].ToString();
										}

										if (doesDataRowContainsFieldData("sellUnitLabel", dataExport, dataColumns, dataRow))
										{
											record.sellUnitLabel = dataRow[dataColumns[dataExport.getDataMappingSourceField ("sellUnitLabel").Trim().ToUpper()]].ToString();
										}

										if (doesDataRowContainsFieldData("keySellUnitParentID", dataExport, dataColumns, dataRow))
										{
											record.keySellUnitParentID = dataRow[dataColumns[dataExport.getDataMappingSourceField ("keySellUnitParentID").Trim().ToUpper()]].ToString();
										}

										if (doesDataRowContainsFieldData("isBaseUnit", dataExport, dataColumns, dataRow))
										{
											// The value is normalised so that only an exact "Y"
											// gives "Y". Any other text, including "y" or "Yes",
											// gives "N". When the column has no data, isBaseUnit
											// is left unset.
											string isBaseUnit = dataRow[dataColumns[dataExport.getDataMappingSourceField ("isBaseUnit").Trim().ToUpper()]].ToString();
											record.isBaseUnit = "N";
											if (isBaseUnit == "Y")
											{
												record.isBaseUnit = "Y";
											}
										}									

										// Added after all optional fields are filled. One record
										// is produced per qualifying row across all files.
										records.Add (record);
									}
								}

								// Written for each file, but it holds the same column list every
								// time.
								exportConfigs["dataFields"] = generateColumnList(dataExport.exportFieldMap);
								validateResult = true;
								// Unlike the other exports, the success message carries the file
								// path rather than the built query. With several files, it names
								// the last one read.
								response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sell Units", 1, file, DATA_SOURCE_INTERNAL_NAME);
							}
							catch (Exception e) 
							{
								// A failure while converting rows stops all later files, and rows
								// collected so far are not returned.
								response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sell Units", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
								response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
								validateResult = false;
								
								// Get out of the loop as soon as we encounter a problem
								break;
							}
						}
						else
						{
							// A parse failure ends the run and names the file in the message.
							response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sell Units", 4, "Could not parse the CSV file that was located at: " + file + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
							response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
							validateResult = false;

							// Get out of the loop as soon as we encounter a problem
							break;
						}
						
						// File was found and processed now move onto the next file.
					}
				}
				else
				{
					// Reports a missing folder as a configuration error before any file is listed.
					response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sell Units", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
					response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
					validateResult = false;
				}
			}
			catch(Exception e)
			{
				// Exceptions outside the row loop, such as a failed data-source cast or a rejected
				// search pattern, end up here as configuration errors.
				response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sell Units", 2, e.Message, DATA_SOURCE_INTERNAL_NAME);
				response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
				validateResult = false;
			}

			if (validateResult)
				{
					// Attaches records only when every file succeeded. On any failure the document
					// keeps the error status and carries no sell units.
					response.dataRecords = records.ToArray();
					response.configs = exportConfigs;
					response.resultStatus = WebResultConstants.RESULT_SUCCESS;
				}

			return response;
		}

#endregion
    }
}
