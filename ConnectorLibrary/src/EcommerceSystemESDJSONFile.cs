/*
 * Writes an Ecommerce Standards Document as JSON to the file at dataExportFilePath, using
 * Newtonsoft.Json. The nine-argument uploadESDocument opens the file and casts the document to the
 * class that matches its type string. It then serializes the document and reports success, an
 * unsupported type or a caught error as a WebResultHTTPResponse. The file is created before the
 * type is checked, and the writer is closed when the using block ends. The session check always
 * succeeds, the six-argument overload throws, and the image, attachment and category upload
 * methods return error results.
 */
using System;
using System.Web;
using System.IO;

using EcommerceStandardsDocuments;
using Newtonsoft.Json;

namespace ConnectorLibrary
{
	/// <summary>
	/// File-based variant of EcommerceSystem, driven by dataExportFilePath rather than by a data
	/// set ID.
	/// </summary>
	public class EcommerceSystemESDJSONFile : EcommerceSystem 
	{
		/// <summary>
		/// Writing a local file needs no session, so this reports success unconditionally.
		/// </summary>
		public override WebResultHTTPResponse checkCreateServerSession() 
		{
			return new WebResultHTTPResponse(WebResultConstants.RESULT_SUCCESS, "Session successfully validated.");
        }

		/// <summary>
		/// Traced: type productpricing with an ESDocumentPrice serializes and returns
		/// RESULT_SUCCESS with the path; an unknown type returns
		/// RESULT_ERROR_DATA_SOURCE_INVALID_DATA; an ESDocumentProduct sent with type
		/// productpricing fails the cast and returns RESULT_ERROR_CONNECTOR_PROCESSING with the
		/// exception message.
		/// </summary>
		public override WebResultHTTPResponse uploadESDocument(Adaptor adaptor, object ESDocument, int timeoutSeconds, int totalRecords, string esDocumentType, bool alwaysFileStreamDocument, int connectorESDDataSetID, string dataTransferMode, string dataExportFilePath)
		{
			WebResultHTTPResponse webResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to save the ESD Document to a JSON file.");
			bool documentTypeSupported = true;

			// File.CreateText creates or truncates the file before the type is known, so an
			// unsupported type leaves an empty file at the path. It sits outside the try, so an
			// invalid path or denied access throws to the caller instead of becoming an error
			// result. Disposing the writer at the end of the using block flushes and closes the
			// file before the result is returned.
			using (StreamWriter esDocFile = File.CreateText(dataExportFilePath))
			{
				// Default settings, so the JSON is written without indentation.
				JsonSerializer serializer = new JsonSerializer();

				// Covers both the casts and serialization, so either kind of failure becomes a
				// connector processing error below.
				try 
				{
					// Each cast checks that ESDocument is the class expected for its type string;
					// Serialize works from the object's runtime type, so the cast is the only
					// thing that rejects a mismatched document.
					switch (esDocumentType) 
					{
						case ESDL.inventory:
                            serializer.Serialize(esDocFile, (ESDocumentProduct)ESDocument);
							break;
						case ESDL.productstock:
                            serializer.Serialize(esDocFile, (ESDocumentStockQuantity)ESDocument);
							break;
						case ESDL.category:
                            serializer.Serialize(esDocFile, (ESDocumentCategory)ESDocument);
							break;
						case ESDL.exportcategoryimage:
                            serializer.Serialize(esDocFile, (ESDocumentImage)ESDocument);
							break;
						// Category, category tree and product images share ESDocumentImage, so the
						// JSON has the same structure for all three.
						case ESDL.exportcategorytreeimage:
                            serializer.Serialize(esDocFile, (ESDocumentImage)ESDocument);
							break;
						case ESDL.exportsellunit:
                            serializer.Serialize(esDocFile, (ESDocumentSellUnit)ESDocument);
							break;
						case ESDL.productattribute:
                            serializer.Serialize(esDocFile, (ESDocumentAttribute)ESDocument);
							break;
						case ESDL.productcombination:
                            serializer.Serialize(esDocFile, (ESDocumentProductCombination)ESDocument);
							break;
						case ESDL.productimage:
                            serializer.Serialize(esDocFile, (ESDocumentImage)ESDocument);
							break;
						case ESDL.productattachment:
                            serializer.Serialize(esDocFile, (ESDocumentAttachment)ESDocument);
							break;
						case ESDL.exportitemrelation:
                            serializer.Serialize(esDocFile, (ESDocumentItemRelation)ESDocument);
							break;
						case ESDL.productalternatecode:
                            serializer.Serialize(esDocFile, (ESDocumentAlternateCode)ESDocument);
							break;
						case ESDL.productkit:
                            serializer.Serialize(esDocFile, (ESDocumentKit)ESDocument);
							break;
						case ESDL.productflag:
                            serializer.Serialize(esDocFile, (ESDocumentFlag)ESDocument);
							break;
						case ESDL.warehouse:
                            serializer.Serialize(esDocFile, (ESDocumentLocation)ESDocument);
							break;
						// Location contacts are accepted here but have no case in the data set
						// variant.
						case ESDL.exportlocationcontact:
                            serializer.Serialize(esDocFile, (ESDocumentLocationContact)ESDocument);
							break;
						case ESDL.exportmaker:
                            serializer.Serialize(esDocFile, (ESDocumentMaker)ESDocument);
							break;
						case ESDL.exportmakermodel:
                            serializer.Serialize(esDocFile, (ESDocumentMakerModel)ESDocument);
							break;
						case ESDL.exportmakermodelmapping:
                            serializer.Serialize(esDocFile, (ESDocumentMakerModelMapping)ESDocument);
							break;
						case ESDL.taxcode:
                            serializer.Serialize(esDocFile, (ESDocumentTaxcode)ESDocument);
							break;
						case ESDL.pricelevel:
                            serializer.Serialize(esDocFile, (ESDocumentPriceLevel)ESDocument);
							break;
						// productpricing, productquantitypricing and productaccountpricing all
						// serialize an ESDocumentPrice.
						case ESDL.productpricing:
                            serializer.Serialize(esDocFile, (ESDocumentPrice)ESDocument);
							break;
						case ESDL.useraccount:
                            serializer.Serialize(esDocFile, (ESDocumentCustomerAccount)ESDocument);
							break;
						case ESDL.salesrep:
                            serializer.Serialize(esDocFile, (ESDocumentSalesRep)ESDocument);
							break;
						case ESDL.accountaddress:
							serializer.Serialize(esDocFile, (ESDocumentCustomerAccountAddress)ESDocument);						
							break;
						case ESDL.exportcustomeraccountcontact:
							serializer.Serialize(esDocFile, (ESDocumentCustomerAccountContact)ESDocument);						
							break;
						case ESDL.productquantitypricing:
							serializer.Serialize(esDocFile, (ESDocumentPrice)ESDocument);						
							break;
						case ESDL.productaccountpricing:
							serializer.Serialize(esDocFile, (ESDocumentPrice)ESDocument);						
							break;
						case ESDL.useraccountproductcontract:
							serializer.Serialize(esDocFile, (ESDocumentCustomerAccountContract)ESDocument);						
							break;
						case ESDL.exportitemgroup:
							serializer.Serialize(esDocFile, (ESDocumentItemGroup)ESDocument);						
							break;
						case ESDL.exportsurcharge:
							serializer.Serialize(esDocFile, (ESDocumentSurcharge)ESDocument);						
							break;
						case ESDL.exportpaymenttype:
							serializer.Serialize(esDocFile, (ESDocumentPaymentType)ESDocument);						
							break;
						case ESDL.exportcurrencyexchangerate:
							serializer.Serialize(esDocFile, (ESDocumentCurrencyExchangeRate)ESDocument);						
							break;
						case ESDL.exportpurchaser:
							serializer.Serialize(esDocFile, (ESDocumentPurchaser)ESDocument);						
							break;
						case ESDL.exportsupplieraccount:
							serializer.Serialize(esDocFile, (ESDocumentSupplierAccount)ESDocument);						
							break;
						case ESDL.exportsupplieraccountcontact:
							serializer.Serialize(esDocFile, (ESDocumentSupplierAccountContact)ESDocument);						
							break;
						case ESDL.exportgeneralledgeraccount:
							serializer.Serialize(esDocFile, (ESDocumentGeneralLedgerAccount)ESDocument);						
							break;
						case ESDL.exportordersales:
							serializer.Serialize(esDocFile, (ESDocumentOrderSale)ESDocument);						
							break;
						// default to not supported
						default:
							// Nothing is serialized for an unknown type, but the file created
							// above stays in place, empty.
							documentTypeSupported = false;
							break;
					}

					if (documentTypeSupported)
					{
						// Success is reported only after Serialize returns without throwing; any
						// text still buffered in the writer is flushed when the using block ends.
						webResult = new WebResultHTTPResponse(WebResultConstants.RESULT_SUCCESS, "File has successfully been saved to the file system. File Path: " + dataExportFilePath);
					}
					else
					{
						webResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_DATA_SOURCE_INVALID_DATA, "The data export is not supported to be saved to file. Document Type: " + esDocumentType + " File Path: " + dataExportFilePath);
					}
				}
                catch (Exception ex) 
                {
                    // The exception message and the path go into the result instead of being
                    // rethrown, so callers see cast and serialization failures through the result
                    // code alone.
                    webResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Export failed to save as a JSON file. Error: " + ex.Message + " File Path: " + dataExportFilePath);
                }
			}

			return webResult;
		}


        /// <summary>
        /// This variant needs dataExportFilePath, which this overload lacks, so it throws instead
        /// of returning a result.
        /// </summary>
        public override WebResultHTTPResponse uploadESDocument(Adaptor adaptor, object ESDocument, int timeoutSeconds, int totalRecords, string esDocumentType, bool alwaysFileStreamDocument)
        {      
			throw new Exception("Uploading method not supported for Ecommerce Standards Documents JSON file.");
        }

		/// <summary>
		/// Returns an error result rather than throwing, as the other upload methods below do.
		/// </summary>
		public override WebResultHTTPResponse uploadProductImagesToServer(Adaptor adaptor, ESDocumentImage productImages, string adaptorKey, string dataTransferMode)
		{
			return new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to upload the Product Image to the Ecommerce Standards Documents JSON file since it doesn't support storing images.");
		}


        /// <summary>
        /// Attachments get the same fixed error result.
        /// </summary>
        public override WebResultHTTPResponse uploadProductAttachmentsToServer(Adaptor adaptor, ESDocumentAttachment productAttachments, string adaptorKey, string dataTransferMode)
        {
			return new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to upload the Product Attachment to the Ecommerce Standards Documents JSON file since it doesn't support storing attachment files.");
        }

        /// <summary>
        /// Category images get the same fixed error result.
        /// </summary>
        public override WebResultHTTPResponse uploadCategoryImagesToServer(Adaptor adaptor, ESDocumentImage imageESD, string adaptorKey, string dataTransferMode)
        {
			return new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to upload the Category Images to the Ecommerce Standards Documents JSON file since it doesn't support storing images.");
        }

        /// <summary>
        /// Category tree images get the same fixed error result.
        /// </summary>
        public override WebResultHTTPResponse uploadCategoryTreeImagesToServer(Adaptor adaptor, ESDocumentImage imageESD, string adaptorKey, string dataTransferMode)
        {
			return new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to upload the Category Tree Images to the Ecommerce Standards Documents JSON file since it doesn't support storing images.");
        }


	}
}
