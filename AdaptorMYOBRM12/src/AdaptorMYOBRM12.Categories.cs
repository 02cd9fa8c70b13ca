/*
 * Builds the product category document from one ODBC query set up under the "categoryproduct" data
 * mapping. Each result row pairs a product ID with a category, taken either from a custom category
 * field or from a two-level pair of category fields, and optionally with a category tree.
 * Categories and trees are deduplicated in dictionaries, and product IDs are collected per
 * category. After the reader finishes, the field lists telling the receiver which record fields
 * are filled are built from the same mapping and the adaptor properties. Records, trees and
 * configs are attached only if the whole read completed; otherwise the document keeps the error
 * status set by the step that failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data.Odbc;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorMYOBRM12
{
    public partial class AdaptorMYOBRM12
    {
        /// <summary>
        /// Gets Product Categories using the adaptor's adaptorDataMappingList and the adaptor's properties
        /// </summary>
        public override ESDocumentCategory getCategories()
        {
            //notify of adaptor request to log
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get categories in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            //define the resultant document object
            ESDocumentCategory categoryDocument = new ESDocumentCategory(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain Categories from the accounting system. Please inform us of this issue.", new ESDRecordCategory[] { }, null);

            //define the resultant recordset required by the document
            List<ESDRecordCategory> categoryEntities = new List<ESDRecordCategory>();
            // Set only after the reader loop and the config lists finish without an exception, and
            // it alone decides whether records are attached at the end.
            bool categoryExportSuccess = false;

            // Receives the dataFields and dataFieldsCategoryTree lists, which name the record
            // fields filled in by this export.
            Dictionary<string, string> categoryConfigs = new Dictionary<string, string>();

            // Keyed case-sensitively by the sanitised category ID, so each category is built once
            // from the first row that names it; later rows only add product associations.
            Dictionary<string, ESDRecordCategory> processedCategories = new Dictionary<string, ESDRecordCategory>();

            // Maps each sanitised category ID to the product IDs seen with it, in row order;
            // merged into the category records after the reader ends.
            Dictionary<string, List<string>> categoryProductAssociationsDictionary = new Dictionary<string, List<string>>();

            //categories can exist in serveral trees
            Dictionary<string, ESDRecordCategoryTree> processedCategoryTrees = new Dictionary<string, ESDRecordCategoryTree>();
            // Reused for each new tree; the dictionary holds the built instances.
            ESDRecordCategoryTree categoryTreeEntity = null;
            // keyCategoryTreeID is always listed for trees; optional tree fields are appended
            // after the read loop.
            string categoryTreeFields = "keyCategoryTreeID";

            //check the adaptor has the required data mapping for the export
            AdaptorDataMapping dataMapping = null;

            // Without this mapping dataMapping stays null and the method ends with the incorrect
            // configuration result.
            if(adaptorDataMappingList.ContainsKey("categoryproduct"))
            {
                dataMapping = adaptorDataMappingList["categoryproduct"];
            }

            //assign parent category flag - defines if the parent category field should be assigned within the resultant categories
            bool assignParent = true;
            // Starts with a comma because it is appended after "keyCategoryID,categoryCode" when
            // the dataFields config is built.
            string categoryFields = ",keyCategoryParentID";

            // Any value other than "N", including an unset property, keeps parent assignment on.
            if (properties.getAdaptorProperty("AssignParentCategoryID") == "N")
            {
                assignParent = false;
                // Clearing the list drops keyCategoryParentID from dataFields, matching records
                // whose parent is then never set.
                categoryFields = "";
            }

            //check optional adaptor properties
            bool useIDAsName = false;
            // Only an exact "Y" turns this on; each category's name then equals its sanitised ID.
            if(properties.getAdaptorProperty("UseCategoryIDForName") == "Y")
            {
                useIDAsName = true;
                categoryFields += ",name";
            }

            // An empty built query is treated the same as a missing mapping.
            if(dataMapping != null && dataMapping.builtDataQuery.Length > 0 )
            {
                try
                {
                    //define odbc query based upon data mapping
                    var dataSource = "DSN=" + properties.getAdaptorProperty("DataSourceName")
                        + ";UID=" + properties.getAdaptorProperty("DataSourceUser")
                        + ";PWD=" + properties.getAdaptorProperty("DataSourcePass") + ";";

                    OdbcConnection dataSourceConnection = new OdbcConnection(dataSource);

                    OdbcCommand queryCommand = new OdbcCommand(dataMapping.builtDataQuery, dataSourceConnection);

                    // Opening sits inside the outer try, so a bad DSN or bad credentials lands in
                    // the connection-missing catch rather than the processing catch.
                    dataSourceConnection.Open();

                    try
                    {
                        //initiate the odbc command
                        OdbcDataReader queryDataReader = queryCommand.ExecuteReader();
                        // Rows are handled in query order; if keyProductID is not in the export
                        // field map, no row is processed and the export still succeeds with no
                        // categories.
                        while (queryDataReader.Read())
                        {
                            //handle the productID.
                            if (dataMapping.exportFieldMap.ContainsKey("keyProductID"))
                            {
                                // An exception on one row is swallowed by the catch below, so only
                                // that row's category or association is lost and the reader moves
                                // on.
                                try
                                {
                                    string productID = queryDataReader[dataMapping.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                    // Rows without a product ID add neither a category nor an
                                    // association.
                                    if (!String.IsNullOrWhiteSpace(productID))
                                    {
                                        ESDRecordCategory category = null;
                                        
                                        string categoryID = "";
                                        string categoryParentID = "";

                                        //process the custom category ID field
                                        if (dataMapping.exportFieldMap.ContainsKey("customCategoryID"))
                                        {
                                            // A mapped custom category ID overrides categoryID1
                                            // and categoryID2 entirely and always sits under the
                                            // root parent "1".
                                            categoryID = queryDataReader[dataMapping.getDataMappingFieldAlias("customCategoryID")].ToString().Trim();
                                            categoryParentID = "1";
                                        }
                                        else
                                        {
                                            string categoryIDField1 = "";
                                            string categoryIDField2 = "";

                                            //process the regular category ID fields
                                            if (dataMapping.exportFieldMap.ContainsKey("categoryID1"))
                                            {
                                                categoryIDField1 = queryDataReader[dataMapping.getDataMappingFieldAlias("categoryID1")].ToString().Trim();
                                            }

                                            if (dataMapping.exportFieldMap.ContainsKey("categoryID2"))
                                            {
                                                categoryIDField2 = queryDataReader[dataMapping.getDataMappingFieldAlias("categoryID2")].ToString().Trim();
                                            }

                                            // categoryID2 is the deeper level. With categoryID1
                                            // "Tools" and categoryID2 "Drills" the category is
                                            // "Drills" with parent "Tools". With categoryID2 blank
                                            // or "<N/A>" and categoryID1 "Tools" it is "Tools"
                                            // under root "1". With both blank or "<N/A>",
                                            // categoryID stays empty and the row is skipped.
                                            if (!String.IsNullOrWhiteSpace(categoryIDField2) && categoryIDField2 != "<N/A>")
                                            {
                                                categoryID = categoryIDField2;

                                                if (!String.IsNullOrWhiteSpace(categoryIDField1) && categoryIDField1 != "<N/A>")
                                                {
                                                    categoryParentID = categoryIDField1;
                                                }
                                                else
                                                {
                                                    // A second level without a usable first level is
                                                    // placed directly under the root.
                                                    categoryParentID = "1";
                                                }
                                            }
                                            else
                                            {
                                                if (!String.IsNullOrWhiteSpace(categoryIDField1) && categoryIDField1 != "<N/A>")
                                                {
                                                    categoryID = categoryIDField1;
                                                    categoryParentID = "1";
                                                }
                                            }
                                        }

                                        //if we have a valid categoryID
                                        if (!String.IsNullOrWhiteSpace(categoryID))
                                        {
                                            // Each bracket, hash, percent, ampersand, asterisk,
                                            // brace, backslash, colon, angle bracket, question
                                            // mark, slash, plus, comma, full stop, pipe or space
                                            // becomes an underscore, so "A/B 1.0" becomes
                                            // "A_B_1_0". The parent gets the same treatment so it
                                            // matches the key produced by its own category row.
                                            categoryID = Regex.Replace(categoryID, "[\\[\\]#%&*{}\\\\:<>?/+,.| ]", "_").Trim();
                                            categoryParentID = Regex.Replace(categoryParentID, "[\\[\\]#%&*{}\\\\:<>?/+,.| ]", "_").Trim();

                                            //get the category record from the recordset
                                            if (!processedCategories.ContainsKey(categoryID))
                                            {
                                                category = new ESDRecordCategory();
                                                category.keyCategoryID = categoryID;
                                                // The category code is the same sanitised value as
                                                // the key.
                                                category.categoryCode = category.keyCategoryID;

                                                //get the category tree record from the query record set - does it already exist
                                                if (dataMapping.exportFieldMap.ContainsKey("keyCategoryTreeID"))
                                                {
                                                    // The tree comes from the first row that creates
                                                    // this category; tree IDs on later rows for the same
                                                    // category are never read.
                                                    category.keyCategoryTreeID = queryDataReader[dataMapping.getDataMappingFieldAlias("keyCategoryTreeID")].ToString().Trim();
                                                    // Trees are keyed by the upper-cased ID, so "Main"
                                                    // and "MAIN" share the first tree built, while each
                                                    // category keeps its own casing. A blank tree ID
                                                    // creates no tree.
                                                    if (!String.IsNullOrWhiteSpace(category.keyCategoryTreeID) && !(processedCategoryTrees.ContainsKey(category.keyCategoryTreeID.ToUpper())))
                                                    {
                                                        categoryTreeEntity = new ESDRecordCategoryTree();
                                                        categoryTreeEntity.keyCategoryTreeID = category.keyCategoryTreeID;

                                                        if (dataMapping.exportFieldMap.ContainsKey("categoryTreeCode"))
                                                        {
                                                            categoryTreeEntity.categoryTreeCode = queryDataReader[dataMapping.getDataMappingFieldAlias("categoryTreeCode")].ToString().Trim();
                                                        }

                                                        if (dataMapping.exportFieldMap.ContainsKey("categoryTreeName"))
                                                        {
                                                            categoryTreeEntity.name = queryDataReader[dataMapping.getDataMappingFieldAlias("categoryTreeName")].ToString().Trim();
                                                        }

                                                        if (dataMapping.exportFieldMap.ContainsKey("categoryTreeDescription"))
                                                        {
                                                            categoryTreeEntity.description = queryDataReader[dataMapping.getDataMappingFieldAlias("categoryTreeDescription")].ToString().Trim();
                                                        }

                                                        if (dataMapping.exportFieldMap.ContainsKey("categoryTreeOrdering"))
                                                        {
                                                            try
                                                            {
                                                                // A value that cannot be converted leaves ordering
                                                                // at its default.
                                                                categoryTreeEntity.ordering = Convert.ToInt32(queryDataReader[dataMapping.getDataMappingFieldAlias("categoryTreeOrdering")]);
                                                            }
                                                            catch (Exception)
                                                            {
                                                                //unabled to parse ordering in to an integer - ignoring
                                                            }
                                                        }


                                                        // Stored under the upper-cased key, but the tree
                                                        // record keeps the casing from the row that created
                                                        // it.
                                                        processedCategoryTrees[category.keyCategoryTreeID.ToUpper()] = categoryTreeEntity;
                                                    }
                                                }

                                                //assign the category name from its ID
                                                if (useIDAsName == true)
                                                {
                                                    // Uses the sanitised ID, so a category read as "A/B"
                                                    // is named "A_B".
                                                    category.name = category.keyCategoryID;
                                                }

                                                //assign the parent category ID
                                                if (assignParent == true)
                                                {
                                                    // A category equal to its parent after sanitising,
                                                    // for example both "Tools", is moved under root "1"
                                                    // so it never points at itself.
                                                    if (category.keyCategoryID == categoryParentID)
                                                    {
                                                        category.keyCategoryParentID = "1"; //assume root
                                                    }
                                                    else
                                                    {
                                                        category.keyCategoryParentID = categoryParentID;
                                                    }
                                                }

                                                //store the new category
                                                processedCategories.Add(categoryID, category);
                                            }

                                            //store the category - product association
                                            if (categoryProductAssociationsDictionary.ContainsKey(categoryID))
                                            {
                                                // A product that appears on two rows for the same
                                                // category is appended twice.
                                                categoryProductAssociationsDictionary[categoryID].Add(productID);
                                            }
                                            else
                                            {
                                                categoryProductAssociationsDictionary.Add(categoryID, new List<string> { productID });
                                            }
                                        }//end if assigned category ID not empty

                                    }//end if productID not empty
                                }
                                catch (Exception)
                                {
                                    //not adding an error result since this would mean the entire category export would halt and fail
                                }//end try catch get field value for mapping
                            }//end product ID processing
                        }// end for each reader data row
                        //deliver all processed categories
                        categoryEntities = processedCategories.Values.ToList<ESDRecordCategory>();

                        //assign the keyProductIDs for each result category
                        foreach (ESDRecordCategory category in categoryEntities)
                        {
                            List<string> productIDList;
                            // Categories are matched to their products by the same sanitised ID
                            // used as both dictionary keys.
                            if (categoryProductAssociationsDictionary.TryGetValue(category.keyCategoryID, out productIDList))
                            {
                                category.keyProductIDs = productIDList.ToArray();
                            }
                        }

                        // Tree fields are listed only when mapped, matching the tree properties
                        // set in the loop; with code and name mapped the list is
                        // "keyCategoryTreeID,categoryTreeCode,name".
                        if (dataMapping.exportFieldMap.ContainsKey("categoryTreeCode"))
                        {
                            categoryTreeFields += ",categoryTreeCode";
                        }

                        if (dataMapping.exportFieldMap.ContainsKey("categoryTreeName"))
                        {
                            categoryTreeFields += ",name";
                        }

                        if (dataMapping.exportFieldMap.ContainsKey("categoryTreeDescription"))
                        {
                            categoryTreeFields += ",description";
                        }

                        if (dataMapping.exportFieldMap.ContainsKey("categoryTreeOrdering"))
                        {
                            categoryTreeFields += ",ordering";
                        }

                        // With default properties and a mapped tree ID, dataFields becomes
                        // "keyCategoryID,categoryCode,keyCategoryParentID,keyCategoryTreeID".
                        if (dataMapping.exportFieldMap.ContainsKey("keyCategoryTreeID"))
                        {
                            categoryFields += ",keyCategoryTreeID";
                        }

                        categoryConfigs.Add("dataFieldsCategoryTree", categoryTreeFields);
                        categoryConfigs.Add("dataFields", "keyCategoryID,categoryCode" + categoryFields);

                        // Reached only if reading and config building raised nothing, so a failure
                        // mid-read returns no partial records.
                        categoryExportSuccess = true;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Category data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", dataMapping.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception e)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Categories data from " + CONNECTOR_INTERNAL_NAME + " data source.", e.Message + " query: " + dataMapping.builtDataQuery, MessageLogEvent.ERROR);

                        // The status set here survives because categoryExportSuccess stays false,
                        // so the final block does not run.
                        categoryDocument.message = "An error occurred whilst trying to obtain Product Category data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        categoryDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Close runs after the inner catch as well, so the connection is closed after
                    // a processing error too; an exception from Close goes to the outer catch.
                    dataSourceConnection.Close();
                }
                catch (Exception e)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", e.Message, MessageLogEvent.ERROR);
                    categoryDocument.message = "The Sales Representatives could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    categoryDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }//end trycatch connect to data source
            }
            else
            {
                // Reached when the mapping is missing or its built query is empty.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                categoryDocument.message = "The Product Categories could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Product Category Export not being configured correctly. Please review the Accounting Connector application's Product Category export.";
                categoryDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }//end if this.properties.adaptorDataMappings.ContainsKey(catergoryProduct)


            // Records, tree records and configs are attached only on success. On failure the document
            // keeps its empty record array and the error set above.
            if (categoryExportSuccess == true)
            {
                categoryDocument.dataRecords = categoryEntities.ToArray();
                // One tree per distinct upper-cased tree ID, whatever casing the rows used.
                categoryDocument.categoryTreeRecords = processedCategoryTrees.Values.ToArray();
                categoryDocument.configs = categoryConfigs;
                categoryDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                categoryDocument.message = "Data successfully obtained.";
            }


            return categoryDocument;
        }// end getCategories
    }// end class
}//end namespace
