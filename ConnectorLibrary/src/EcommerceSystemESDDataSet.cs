/*
 * Saves Ecommerce Standards Documents into a local connector data set. The nine-argument
 * uploadESDocument looks up the data set's file path by ID in the local connector database and
 * confirms that the file still exists. It then passes the document to the import class that
 * matches the document type string and returns that import's result. Lookup, missing-file and
 * unknown-type failures come back as WebResultHTTPResponse error results, while the six-argument
 * overload throws. The session check always succeeds, and the image, attachment and category
 * upload methods always return an error result.
 */
using System;
using System.Web;
using System.Data;
using System.IO;

using EcommerceStandardsDocuments;

namespace ConnectorLibrary
{
	/// <summary>
	/// Data set variant of EcommerceSystem: it keeps no server session, so callers must pass a
	/// positive connectorESDDataSetID to the nine-argument uploadESDocument.
	/// </summary>
	public class EcommerceSystemESDDataSet : EcommerceSystem 
	{
		/// <summary>
		/// A local data set has no server session, so this returns success without checking
		/// anything, and callers that check the session first can go straight on to
		/// uploadESDocument.
		/// </summary>
		public override WebResultHTTPResponse checkCreateServerSession() 
		{
			return new WebResultHTTPResponse(WebResultConstants.RESULT_SUCCESS, "Session successfully validated.");
        }

		/// <summary>
		/// Result codes, traced: an ID of 0 or less returns the default
		/// RESULT_ERROR_CONNECTOR_PROCESSING result below; a failed lookup, or one with zero or two
		/// rows, gives RESULT_ERROR_DATA_SOURCE_INVALID_DATA; a missing file or an unknown
		/// esDocumentType gives the same code with a message naming the path or type; otherwise the
		/// import's own result is returned.
		/// </summary>
		public override WebResultHTTPResponse uploadESDocument(Adaptor adaptor, object ESDocument, int timeoutSeconds, int totalRecords, string esDocumentType, bool alwaysFileStreamDocument, int connectorESDDataSetID, string dataTransferMode, string dataExportFilePath)
		{
			// Default result, returned unchanged only when the ID check below fails.
			WebResultHTTPResponse webResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to save the ESD Document to the data set.");
			// Cleared only by the switch default; any matched case leaves it true so the import's
			// result is not replaced afterwards.
			bool documentTypeSupported = true;

			// IDs of zero or less count as no data set, so no database query runs for them.
			if (connectorESDDataSetID > 0) // check if the connector data set id is valid
			{
				// lookup the folder path of the data set from the connector_esd_data_set
				dbResult connectorDbResult = LocalDatabaseConnector.executeQuery("SELECT FilePath FROM connector_esd_data_set WHERE ConnectorESDDataSetID=" + connectorESDDataSetID, ConnectorHostConfig.localDataSourceLocation);
				// Exactly one row is required: a failed query, no matching row, or more than one
				// row all fall to the same invalid data error, so the path used is never
				// ambiguous.
				if (connectorDbResult.result && connectorDbResult.resultSet.Rows.Count == 1)
				{
					// FilePath is the only selected column, so column 0 of the single row is the
					// data set's file path.
					string tmpFilePath = connectorDbResult.resultSet.Rows[0][0].ToString();
					// The path comes from stored configuration and the file may have moved since,
					// so the error message below names the path it looked for.
					if (File.Exists(tmpFilePath)) // check that the database (file) still exists
					{
						// The esDocumentType string, not the runtime type of ESDocument, picks the
						// import class; if the document is not the class expected for its type
						// string, the cast throws InvalidCastException, which this method does not
						// catch. Each import receives the same four values: data set ID, file
						// path, typed document and transfer mode, and its runImport result becomes
						// this method's result.
						switch (esDocumentType) 
						{
							case ESDL.inventory:
                                // create a ESDataSetImport object
                                ESDocumentProduct tmpESDocumentProduct = (ESDocumentProduct)ESDocument;
								ESDocumentDataSetImportProduct importProduct = new ESDocumentDataSetImportProduct(connectorESDDataSetID, tmpFilePath, tmpESDocumentProduct, dataTransferMode);
								webResult = importProduct.runImport();
								break;
							case ESDL.productstock:
                                // create a ESDataSetImport object
                                ESDocumentStockQuantity tmpESDocumentStockQuantity = (ESDocumentStockQuantity)ESDocument;
								ESDocumentDataSetImportStockQuantity importQuantity = new ESDocumentDataSetImportStockQuantity(connectorESDDataSetID, tmpFilePath, tmpESDocumentStockQuantity, dataTransferMode);
								webResult = importQuantity.runImport();
								break;
							case ESDL.category:
                                // create a ESDataSetImport object
                                ESDocumentCategory tmpESDocumentCategory = (ESDocumentCategory)ESDocument;
								ESDocumentDataSetImportCategory importCategory = new ESDocumentDataSetImportCategory(connectorESDDataSetID, tmpFilePath, tmpESDocumentCategory, dataTransferMode);
								webResult = importCategory.runImport();
								break;
							// exportcategoryimage, exportcategorytreeimage and productimage all
							// carry an ESDocumentImage, so only the type string keeps them apart
							// and sends each to its own import class.
							case ESDL.exportcategoryimage:
                                // create a ESDataSetImport object
								ESDocumentImage tmpESDocumentImageCategory = (ESDocumentImage)ESDocument;
								ESDocumentDataSetImportCategoryImage importCategoryImage = new ESDocumentDataSetImportCategoryImage(connectorESDDataSetID, tmpFilePath, tmpESDocumentImageCategory, dataTransferMode);
								webResult = importCategoryImage.runImport();
								break;
							case ESDL.exportcategorytreeimage:
                                // create a ESDataSetImport object
								ESDocumentImage tmpESDocumentImageCategoryTree = (ESDocumentImage)ESDocument;
								ESDocumentDataSetImportCategoryTreeImage importCategoryTreeImage = new ESDocumentDataSetImportCategoryTreeImage(connectorESDDataSetID, tmpFilePath, tmpESDocumentImageCategoryTree, dataTransferMode);
								webResult = importCategoryTreeImage.runImport();
								break;
							case ESDL.exportsellunit:
                                // create a ESDataSetImport object
								ESDocumentSellUnit tmpESDocumentSellUnit = (ESDocumentSellUnit)ESDocument;
								ESDocumentDataSetImportSellUnit importExportSellUnit = new ESDocumentDataSetImportSellUnit(connectorESDDataSetID, tmpFilePath, tmpESDocumentSellUnit, dataTransferMode);
								webResult = importExportSellUnit.runImport();
								break;
							case ESDL.productattribute:
                                // create a ESDataSetImport object
								ESDocumentAttribute tmpESDocumentAttribute = (ESDocumentAttribute)ESDocument;
								ESDocumentDataSetImportAttribute importAttribute = new ESDocumentDataSetImportAttribute(connectorESDDataSetID, tmpFilePath, tmpESDocumentAttribute, dataTransferMode);
								webResult = importAttribute.runImport();
								break;
							case ESDL.productcombination:
                                // create a ESDataSetImport object
                                ESDocumentProductCombination tmpESDocumentProductCombination = (ESDocumentProductCombination)ESDocument;
								ESDocumentDataSetImportProductCombination importCombination = new ESDocumentDataSetImportProductCombination(connectorESDDataSetID, tmpFilePath, tmpESDocumentProductCombination, dataTransferMode);
								webResult = importCombination.runImport();
								break;
							case ESDL.productimage:
                                // create a ESDataSetImport object
								ESDocumentImage tmpESDocumentImageProduct = (ESDocumentImage)ESDocument;
								ESDocumentDataSetImportProductImage importImageProduct = new ESDocumentDataSetImportProductImage(connectorESDDataSetID, tmpFilePath, tmpESDocumentImageProduct, dataTransferMode);
								webResult = importImageProduct.runImport();
								break;
							case ESDL.productattachment:
                                // create a ESDataSetImport object
								ESDocumentAttachment tmpESDocumentAttachment = (ESDocumentAttachment)ESDocument;
								ESDocumentDataSetImportAttachment importAttachment = new ESDocumentDataSetImportAttachment(connectorESDDataSetID, tmpFilePath, tmpESDocumentAttachment, dataTransferMode);
								webResult = importAttachment.runImport();
								break;
							case ESDL.exportitemrelation:
                                // create a ESDataSetImport object
                                ESDocumentItemRelation tmpESDocumentItemRelation = (ESDocumentItemRelation)ESDocument;
								ESDocumentDataSetImportItemRelation importItemRelation = new ESDocumentDataSetImportItemRelation(connectorESDDataSetID, tmpFilePath, tmpESDocumentItemRelation, dataTransferMode);
								webResult = importItemRelation.runImport();
								break;
							case ESDL.productalternatecode:
                                // create a ESDataSetImport object
                                ESDocumentAlternateCode tmpESDocumentAlternateCode = (ESDocumentAlternateCode)ESDocument;
								ESDocumentDataSetImportAlternateCode importAlternateCode = new ESDocumentDataSetImportAlternateCode(connectorESDDataSetID, tmpFilePath, tmpESDocumentAlternateCode, dataTransferMode);
								webResult = importAlternateCode.runImport();
								break;
							case ESDL.productkit:
                                // create a ESDataSetImport object
								ESDocumentKit tmpESDocumentKit = (ESDocumentKit)ESDocument;
								ESDocumentDataSetImportKit importKit = new ESDocumentDataSetImportKit(connectorESDDataSetID, tmpFilePath, tmpESDocumentKit, dataTransferMode);
								webResult = importKit.runImport();
								break;
							case ESDL.productflag:
                                // create a ESDataSetImport object
								ESDocumentFlag tmpESDocumentFlag = (ESDocumentFlag)ESDocument;
								ESDocumentDataSetImportFlag importFlag = new ESDocumentDataSetImportFlag(connectorESDDataSetID, tmpFilePath, tmpESDocumentFlag, dataTransferMode);
								webResult = importFlag.runImport();
								break;
							case ESDL.warehouse:
                                // create a ESDataSetImport object
								ESDocumentLocation tmpESDocumentLocation = (ESDocumentLocation)ESDocument;
								ESDocumentDataSetImportLocation importLocation = new ESDocumentDataSetImportLocation(connectorESDDataSetID, tmpFilePath, tmpESDocumentLocation, dataTransferMode);
								webResult = importLocation.runImport();
								break;
							case ESDL.exportmaker:
                                // create a ESDataSetImport object
								ESDocumentMaker tmpESDocumentMaker = (ESDocumentMaker)ESDocument;
								ESDocumentDataSetImportMaker importMaker = new ESDocumentDataSetImportMaker(connectorESDDataSetID, tmpFilePath, tmpESDocumentMaker, dataTransferMode);
								webResult = importMaker.runImport();
								break;
							case ESDL.exportmakermodel:
                                // create a ESDataSetImport object
								ESDocumentMakerModel tmpESDocumentMakerModel = (ESDocumentMakerModel)ESDocument;
								ESDocumentDataSetImportMakerModel importMakerModel = new ESDocumentDataSetImportMakerModel(connectorESDDataSetID, tmpFilePath, tmpESDocumentMakerModel, dataTransferMode);
								webResult = importMakerModel.runImport();
								break;
							case ESDL.exportmakermodelmapping:
                                // create a ESDataSetImport object
								ESDocumentMakerModelMapping tmpESDocumentMakerModelMapping = (ESDocumentMakerModelMapping)ESDocument;
								ESDocumentDataSetImportMakerModelMapping importMakerModelMapping = new ESDocumentDataSetImportMakerModelMapping(connectorESDDataSetID, tmpFilePath, tmpESDocumentMakerModelMapping, dataTransferMode);
								webResult = importMakerModelMapping.runImport();
								break;
							// default to not supported
							default:
								// Types with no case above land here, including pricing, customer
								// account and order types that the JSON file variant does accept;
								// webResult still holds the default at this point and is replaced
								// just below.
								documentTypeSupported = false;
								break;
						}

						if (!documentTypeSupported)
						{
							// The message names both the type and the data set ID so an export
							// sent to the wrong data set can be traced.
							webResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_DATA_SOURCE_INVALID_DATA, "The data export is not supported by the Data Set. Document Type: " + esDocumentType + " Data Set ID: " + connectorESDDataSetID);
						}
					}
					else
					{
						// The database row existed, but the file it points at did not.
						webResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_DATA_SOURCE_INVALID_DATA, "The database file for the data set cannot be found. Check if it has been moved or no long exists. File Path: " + tmpFilePath + " Dataset ID: " + connectorESDDataSetID);						
					}
				}
				else
				{
					// Reached when the query failed or did not return exactly one row for the ID.
					webResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_DATA_SOURCE_INVALID_DATA, "Unbale to find the details of data set within the Connector database. Dataset ID: " + connectorESDDataSetID);					
				}
			}

			// Any exception raised above, such as a failed cast, is not caught here and reaches
			// the caller instead of becoming a result.
			return webResult;
		}


        /// <summary>
        /// Data sets need a connectorESDDataSetID, which this overload lacks, so it throws instead
        /// of returning an error result; callers must use the nine-argument overload.
        /// </summary>
        public override WebResultHTTPResponse uploadESDocument(Adaptor adaptor, object ESDocument, int timeoutSeconds, int totalRecords, string esDocumentType, bool alwaysFileStreamDocument)
        {      
			throw new Exception("Uploading method not supported for data sets.");
        }

		/// <summary>
		/// Unlike the overload above, this returns an error result rather than throwing.
		/// </summary>
		public override WebResultHTTPResponse uploadProductImagesToServer(Adaptor adaptor, ESDocumentImage productImages, string adaptorKey, string dataTransferMode)
		{
			return new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to upload the Product Image to the DataSet since data set's don't support storing images.");
		}


        /// <summary>
        /// Same pattern as the image method: an error result, no exception.
        /// </summary>
        public override WebResultHTTPResponse uploadProductAttachmentsToServer(Adaptor adaptor, ESDocumentAttachment productAttachments, string adaptorKey, string dataTransferMode)
        {
			return new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to upload the Product Attachment to the DataSet since data set's don't support storing attachment files.");
        }

        /// <summary>
        /// Same pattern as the image method: an error result, no exception.
        /// </summary>
        public override WebResultHTTPResponse uploadCategoryImagesToServer(Adaptor adaptor, ESDocumentImage imageESD, string adaptorKey, string dataTransferMode)
        {
			return new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to upload the Category Images to the DataSet since data set's don't support storing images.");
        }

        /// <summary>
        /// Category tree images get the same fixed error result.
        /// </summary>
        public override WebResultHTTPResponse uploadCategoryTreeImagesToServer(Adaptor adaptor, ESDocumentImage imageESD, string adaptorKey, string dataTransferMode)
        {
			return new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to upload the Category Tree Images to the DataSet since data set's don't support storing images.");
        }


	}
}
