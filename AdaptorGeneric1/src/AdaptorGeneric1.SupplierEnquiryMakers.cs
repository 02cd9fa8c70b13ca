using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace AdaptorGeneric1
{
    public partial class AdaptorGeneric1 : Adaptor
    {
        ///<summary>
        ///<para>keyRecordID has been deprecated->(use keySupplierAccountID):Please replace your keyRecordID parameters with keySupplierAccountID</para>
        ///<para>(!=NOT) keySupplierAccountID:This key identifies the general ledger account to search. when empty the search criteria is ignored.</para><para>(!=NOT) recordType (*=any) (Default 'ORDER_SALES_STOCK') Must also contain one of the following '|DISPATCHADVICE|GRN|ORDER_PURCHASE|ORDER_SALES_STOCK|ORDER_SALES_INVOICE|TAXINVOICE|TAXINVOICE_CREDIT|':Specifies the type of account transactions to return records for.<para>DISPATCHADVICE:Denotes the request is for Dispatch Advice records accounts</para><para>GRN:Denotes the request is for Goods Received Notes</para><para>ORDER_PURCHASE:Denotes the request is for Purchase Order records</para><para>ORDER_SALES_STOCK:Denotes the request is for Sales Order records</para><para>ORDER_SALES_INVOICE:Denotes the request is for Invoice records from Sales Orders</para><para>TAXINVOICE:Denotes the request is for Tax Invoice records</para><para>TAXINVOICE_CREDIT	Denotes the request is for Tax Invoice Credit records</para></para>
        ///(!=NOT) <para>beginDate</para> (*=any) (#=Unix Timestamp (milliseconds since epoch 1970)):Specifies the start date to search from. The date is in UNIX time.
        ///(!=NOT) <para>endDate</para> (*=any) (#=Unix Timestamp (milliseconds since epoch 1970)):Specifies the End date to search to. The date is in UNIX time.
        ///(!=NOT) <para>pageNumber</para> (*=any) (Default 1) Specifies the page number of data to return, reults are limited by numberOfRecords per page.
        ///(!=NOT) <para>numberOfRecords</para> (*=any) (Default 1000) Specifies maximum number of records per page to return. A value of 0 means return all records on the requested pageNumber.
        ///(!=NOT) <para>outstandingRecords</para> (*=any) (Default 'FALSE') See search fields mapping.
        ///<para>(!=NOT) searchString - (For Future use) A string that contains search criteria mappings to search within the adaptor's internal data.</para><para></para>
        ///(!=NOT) <para>keyRecordIDs</para> (*=any) (Default '') See search fields mapping.
        ///<para>(!=NOT) searchType - (For Future use) Can be used to extend search requests.</para><para></para>
        ///(!=NOT) <para>orderByField</para> (*=any) (Default '') See search fields mapping.
        ///(!=NOT) <para>orderByDirection</para> (*=any) (Default 'ASC' must be one of '|ASC|DESC|':which contain the following options): This is a message field (attr='recordText').
        ///</summary>
        /// <returns>Returns an EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry.</returns>
		public override EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry getSupplierAccountRecords(string keySupplierAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType, string orderByField, string orderByDirection)
        {
            // The document starts as an unknown error, so any branch that returns early or matches
            // no source type still reports a failure instead of an empty success.
            EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry document = new EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 5, ""), null);
            bool adaptorDataSourceFound = false; //Indicates if a data source has been found from the adaptorDataMapping list and been executed (This does NOT infer success of the exportdata operation)
            AdaptorDataMapping adaptorDataMapping = null;
            string dataSourceSessionID = "";

            // Only ORDER_PURCHASE resolves to a mapping here. Any other recordType, including the
            // documented default ORDER_SALES_STOCK, leaves adaptorDataMapping null and ends with
            // the incorrect-configuration result.
            if (recordType == "ORDER_PURCHASE")
            {
                if (this.adaptorDataMappingList.ContainsKey("exportsupplieraccountrecordorderpurchase"))
                {
                    adaptorDataMapping = this.adaptorDataMappingList["exportsupplieraccountrecordorderpurchase"];
                }
            }




            if (adaptorDataMapping != null && adaptorDataMapping.adaptorDataSource != null)
            {
                switch (adaptorDataMapping.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        {
                            //This adaptor supports running on a .NET standard 2.0 framework.
                            adaptorDataSourceFound = true;
                            document = AdaptorDataSourceTypeCSV.getSupplierAccountEnquiryRecords(this, adaptorDataMapping, keySupplierAccountID, recordType, beginDate, endDate, pageNumber, numberOfRecords, outstandingRecords, searchString, keyRecordIDs, searchType, orderByField, orderByDirection);
                        }
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        {
                            //This adaptor supports running on a .NET standard 2.0 framework.
                            adaptorDataSourceFound = true;

                            //Create the request message and package with any additional data.
                            JObject requestMessage = new JObject();
                            requestMessage.Add("keySupplierAccountID", keySupplierAccountID);
                            requestMessage.Add("recordType", recordType);
                            requestMessage.Add("beginDate", beginDate);
                            requestMessage.Add("endDate", endDate);
                            requestMessage.Add("pageNumber", pageNumber);
                            requestMessage.Add("numberOfRecords", numberOfRecords);
                            requestMessage.Add("outstandingRecords", outstandingRecords);
                            requestMessage.Add("searchString", searchString);
                            requestMessage.Add("keyRecordIDs", keyRecordIDs);
                            requestMessage.Add("searchType", searchType);
                            requestMessage.Add("orderByField", orderByField);
                            requestMessage.Add("orderByDirection", orderByDirection);
                            // dataSourceSessionID is never assigned in this method, so the remote
                            // request always carries an empty session ID.
                            requestMessage.Add("dataSourceSessionID", dataSourceSessionID);
                            // An empty lastKeyRecordID asks for the first set of results, since
                            // this method never continues from an earlier record.
                            requestMessage.Add("lastKeyRecordID", "");

                            string requestMessageErrorDescription = "";
                            int httpResult = 3;

                            AdaptorDataSourceTypeESDocument<EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry> adaptorDataSourceTypeESDocument = new AdaptorDataSourceTypeESDocument<EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry>(document);
                            document = adaptorDataSourceTypeESDocument.requestESDocumentOverHTTP(this, adaptorDataMapping, "Supplier Account Enquiry", requestMessage, out requestMessageErrorDescription, out httpResult);
                            // The request's error description replaces any message the remote
                            // document carried, including an empty one on success.
                            document.message = requestMessageErrorDescription;
                            // The version is stamped after the response arrives, so the returned
                            // document always reports 1.5 whatever the source sent.
                            document.version = new decimal(1.5);

                            //Log Connector Service message
                            if (httpResult == 1)
                            {
                                adaptorDataSourceTypeESDocument.logConnectorMessage("Supplier Account Enquiry", AdaptorDataSourceTypeESDocument<EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry>.MESSAGE_TYPE_REQUEST_SUCCESS, "", httpResult, document.totalDataRecords, MessageLogEvent.DEBUG);
                            }
                        }
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                        {
                            //This adaptor does NOT supports running on a .NET standard 2.0 framework. It will only run on a .NET framework.
                            adaptorDataSourceFound = true;
                            document = AdaptorDataSourceTypeMSSQLServer.getSupplierAccountEnquiryRecords(this, adaptorDataMapping, keySupplierAccountID, recordType, beginDate, endDate, pageNumber, numberOfRecords, outstandingRecords, searchString, keyRecordIDs, searchType, orderByField, orderByDirection);
                        }
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        {
                            //This adaptor supports running on a .NET standard 2.0 framework.
                            adaptorDataSourceFound = true;
                            document = AdaptorDataSourceTypeODBC.getSupplierAccountEnquiryRecords(this, adaptorDataMapping, keySupplierAccountID, recordType, beginDate, endDate, pageNumber, numberOfRecords, outstandingRecords, searchString, keyRecordIDs, searchType, orderByField, orderByDirection);
                        }
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                        {
                            //This adaptor supports running on a .NET standard 2.0 framework.
                            adaptorDataSourceFound = true;
                            // The JSON exporter needs its own session for the length of this
                            // single call, so one is opened here and closed straight after the
                            // export.
                            ESDocument webSessionResult = createDataSourceSession(out string sessionID);

                            // If the session cannot be created, the unchanged unknown-error
                            // document is returned. This skips the incorrect-configuration
                            // overwrite below even though a source was matched.
                            if (webSessionResult.resultStatus != 1)
                            {
                                return document;
                            }

                            document = AdaptorDataSourceTypeWSJSONDataExporter.getSupplierAccountEnquiryRecords(this, adaptorDataMapping, keySupplierAccountID, recordType, beginDate, endDate, pageNumber, numberOfRecords, outstandingRecords, searchString, keyRecordIDs, searchType, orderByField, orderByDirection, sessionID);
                            // The session is destroyed only on the path where it was created. The
                            // early return above never reaches this line.
                            destroyDataSourceSession(sessionID);
                        }
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                        {
                            //This adaptor supports running on a .NET standard 2.0 framework.
                            adaptorDataSourceFound = true;
                            document = AdaptorDataSourceTypeSQLiteDB.getSupplierAccountEnquiryRecords(this, adaptorDataMapping, keySupplierAccountID, recordType, beginDate, endDate, pageNumber, numberOfRecords, outstandingRecords, searchString, keyRecordIDs, searchType, orderByField, orderByDirection);
                        }
                        break;
                    default:
                        break;
                }
            }

            // adaptorDataSourceFound only shows that a handler ran, not that it succeeded. This
            // overwrite applies only when no mapping, no data source or an unknown source type was
            // found.
            if (!adaptorDataSourceFound)
            {
                document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 6, "");
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return document;
        }

        ///<summary>
        ///Returns a list of Sell Units.
        ///<para>Sell Units define the measurements that are used when selling products.All products have a default unit, which by default is 'Each'. Default items with each key can be located in the Default Unit Data Mappings tab.</para><para></para>
        ///</summary>
        /// <returns>Returns an EcommerceStandardsDocuments.ESDocumentSellUnit.</returns>
		public override EcommerceStandardsDocuments.ESDocumentSellUnit getSellUnits()
        {
            // The empty record array means a failed or unmatched request still returns a non-null
            // dataRecords list.
            EcommerceStandardsDocuments.ESDocumentSellUnit document = new EcommerceStandardsDocuments.ESDocumentSellUnit(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sell Units", 5, ""), new EcommerceStandardsDocuments.ESDRecordSellUnit[] { }, null);
            bool adaptorDataSourceFound = false; //Indicates if a data source has been found from the adaptorDataMapping list and been executed (This does NOT infer success of the exportdata operation)
            AdaptorDataMapping adaptorDataMapping = null;

            if (this.adaptorDataMappingList.ContainsKey("exportsellunit"))
            {
                adaptorDataMapping = this.adaptorDataMappingList["exportsellunit"];
            }


            if (adaptorDataMapping != null && adaptorDataMapping.adaptorDataSource != null)
            {
                switch (adaptorDataMapping.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        {
                            //This adaptor supports running on a .NET standard 2.0 framework.
                            adaptorDataSourceFound = true;
                            document = AdaptorDataSourceTypeCSV.getSellUnits(this, adaptorDataMapping);
                        }
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        {
                            //This adaptor supports running on a .NET standard 2.0 framework.
                            adaptorDataSourceFound = true;

                            string requestMessageErrorDescription = "";
                            int httpResult = 3;

                            AdaptorDataSourceTypeESDocument<EcommerceStandardsDocuments.ESDocumentSellUnit> adaptorDataSourceTypeESDocument = new AdaptorDataSourceTypeESDocument<EcommerceStandardsDocuments.ESDocumentSellUnit>(document);
                            document = adaptorDataSourceTypeESDocument.requestESDocumentOverHTTP(this, adaptorDataMapping, "Sell Units", out requestMessageErrorDescription, out httpResult);
                            document.message = requestMessageErrorDescription;
                            document.version = new decimal(1.5);
                            // The total is recalculated from the returned array rather than
                            // trusted from the remote document, and comes out as 0 when the array
                            // is null.
                            document.totalDataRecords = document.dataRecords != null ? document.dataRecords.Length : 0;

                            //Log Connector Service message
                            if (httpResult == 1)
                            {
                                adaptorDataSourceTypeESDocument.logConnectorMessage("Sell Units", AdaptorDataSourceTypeESDocument<EcommerceStandardsDocuments.ESDocumentSellUnit>.MESSAGE_TYPE_REQUEST_SUCCESS, "", httpResult, document.totalDataRecords, MessageLogEvent.DEBUG);
                            }
                        }
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                        {
                            //This adaptor does NOT supports running on a .NET standard 2.0 framework. It will only run on a .NET framework.
                            adaptorDataSourceFound = true;
                            document = AdaptorDataSourceTypeMSSQLServer.getSellUnits(this, adaptorDataMapping);
                        }
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        {
                            //This adaptor supports running on a .NET standard 2.0 framework.
                            adaptorDataSourceFound = true;
                            document = AdaptorDataSourceTypeODBC.getSellUnits(this, adaptorDataMapping);
                        }
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                        {
                            //This adaptor supports running on a .NET standard 2.0 framework.
                            adaptorDataSourceFound = true;
                            // The JSON exporter session is scoped to this one call. A failure
                            // returns the unknown-error document without the configuration message
                            // below.
                            ESDocument webSessionResult = createDataSourceSession(out string sessionID);

                            if (webSessionResult.resultStatus != 1)
                            {
                                return document;
                            }

                            document = AdaptorDataSourceTypeWSJSONDataExporter.getSellUnits(this, adaptorDataMapping, sessionID);
                            destroyDataSourceSession(sessionID);
                        }
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                        {
                            //This adaptor supports running on a .NET standard 2.0 framework.
                            adaptorDataSourceFound = true;
                            document = AdaptorDataSourceTypeSQLiteDB.getSellUnits(this, adaptorDataMapping);
                        }
                        break;
                    default:
                        break;
                }
            }

            // A failure reported by a matched source is kept as it is. Only an absent or
            // unrecognised source becomes an incorrect-configuration result.
            if (!adaptorDataSourceFound)
            {
                document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sell Units", 6, "");
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return document;
        }

        ///<summary>
        ///Returns a list of Makers. This is a list of vehicle or product makers. Products or Vehicles grouped by a common Maker can share Maker Models and Maker Model Attributes. Most Maker Models will be related directly to their assigned Maker. Maker Models not linked to a Maker, are considered independent makers or a catch all group. Attribute Groups can also be assigned to independent Maker Models.
        ///<para>When a Product or Vehicle uses a Maker Model, that Maker Model's Attribute Groups will also apply to the Product or Vehicle. This results in a Product or Vehicle having access immediately to the attributes attached to the Attribute Groups via the specific Maker Model assigned to the Product or Vehicle.</para><para></para>
        ///</summary>
        /// <returns>Returns an EcommerceStandardsDocuments.ESDocumentMaker.</returns>
		public override EcommerceStandardsDocuments.ESDocumentMaker getMakers()
        {
            // The document starts as an unknown error with an empty record array, so early returns
            // still give a non-null list.
            EcommerceStandardsDocuments.ESDocumentMaker document = new EcommerceStandardsDocuments.ESDocumentMaker(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Makers", 5, ""), new EcommerceStandardsDocuments.ESDRecordMaker[] { }, null);
            bool adaptorDataSourceFound = false; //Indicates if a data source has been found from the adaptorDataMapping list and been executed (This does NOT infer success of the exportdata operation)
            AdaptorDataMapping adaptorDataMapping = null;

            if (this.adaptorDataMappingList.ContainsKey("exportmaker"))
            {
                adaptorDataMapping = this.adaptorDataMappingList["exportmaker"];
            }


            if (adaptorDataMapping != null && adaptorDataMapping.adaptorDataSource != null)
            {
                switch (adaptorDataMapping.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        {
                            //This adaptor supports running on a .NET standard 2.0 framework.
                            adaptorDataSourceFound = true;
                            document = AdaptorDataSourceTypeCSV.getMakers(this, adaptorDataMapping);
                        }
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        {
                            //This adaptor supports running on a .NET standard 2.0 framework.
                            adaptorDataSourceFound = true;

                            string requestMessageErrorDescription = "";
                            int httpResult = 3;

                            AdaptorDataSourceTypeESDocument<EcommerceStandardsDocuments.ESDocumentMaker> adaptorDataSourceTypeESDocument = new AdaptorDataSourceTypeESDocument<EcommerceStandardsDocuments.ESDocumentMaker>(document);
                            document = adaptorDataSourceTypeESDocument.requestESDocumentOverHTTP(this, adaptorDataMapping, "Makers", out requestMessageErrorDescription, out httpResult);
                            document.message = requestMessageErrorDescription;
                            document.version = new decimal(1.5);
                            // The count is taken from the array actually received, and is 0 when
                            // none was sent.
                            document.totalDataRecords = document.dataRecords != null ? document.dataRecords.Length : 0;

                            //Log Connector Service message
                            if (httpResult == 1)
                            {
                                adaptorDataSourceTypeESDocument.logConnectorMessage("Makers", AdaptorDataSourceTypeESDocument<EcommerceStandardsDocuments.ESDocumentMaker>.MESSAGE_TYPE_REQUEST_SUCCESS, "", httpResult, document.totalDataRecords, MessageLogEvent.DEBUG);
                            }
                        }
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                        {
                            //This adaptor does NOT supports running on a .NET standard 2.0 framework. It will only run on a .NET framework.
                            adaptorDataSourceFound = true;
                            document = AdaptorDataSourceTypeMSSQLServer.getMakers(this, adaptorDataMapping);
                        }
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        {
                            //This adaptor supports running on a .NET standard 2.0 framework.
                            adaptorDataSourceFound = true;
                            document = AdaptorDataSourceTypeODBC.getMakers(this, adaptorDataMapping);
                        }
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                        {
                            //This adaptor supports running on a .NET standard 2.0 framework.
                            adaptorDataSourceFound = true;
                            // The session is opened per call and must be created before the
                            // exporter is called.
                            ESDocument webSessionResult = createDataSourceSession(out string sessionID);

                            if (webSessionResult.resultStatus != 1)
                            {
                                return document;
                            }

                            document = AdaptorDataSourceTypeWSJSONDataExporter.getMakers(this, adaptorDataMapping, sessionID);
                            destroyDataSourceSession(sessionID);
                        }
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                        {
                            //This adaptor supports running on a .NET standard 2.0 framework.
                            adaptorDataSourceFound = true;
                            document = AdaptorDataSourceTypeSQLiteDB.getMakers(this, adaptorDataMapping);
                        }
                        break;
                    default:
                        break;
                }
            }

            // Overwrites only when no handler ran, so any error a handler set is preserved.
            if (!adaptorDataSourceFound)
            {
                document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Makers", 6, "");
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return document;
        }

        ///<summary>
        ///Returns a list of Maker Models. These are used when relating product and vehicle data to its similar models with the adaptor's connected POS systems. It offers a way to categorise products and vehicles independent of the POS categories they are related to.
        ///<para>Maker Models can reference an independent maker or a specific maker. Make sure the maker can be related to your product and vehicle data.</para><para></para>
        ///</summary>
        /// <returns>Returns an EcommerceStandardsDocuments.ESDocumentMakerModel.</returns>
		public override EcommerceStandardsDocuments.ESDocumentMakerModel getMakerModels()
        {
            // Starts as an unknown error with an empty array so every early exit returns a failure
            // with a usable record list.
            EcommerceStandardsDocuments.ESDocumentMakerModel document = new EcommerceStandardsDocuments.ESDocumentMakerModel(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Models", 5, ""), new EcommerceStandardsDocuments.ESDRecordMakerModel[] { }, null);
            bool adaptorDataSourceFound = false; //Indicates if a data source has been found from the adaptorDataMapping list and been executed (This does NOT infer success of the exportdata operation)
            AdaptorDataMapping adaptorDataMapping = null; //The main data source
            AdaptorDataMapping adaptorDataMappingAttributes = null; //The attribute data source
            //Holds any attribute records found (maps records by a unique identifier that composes of the record's makermodelID)
            Dictionary<string, List<ESDRecordAttributeValue>> attributeRecords = null;
            string dataSourceSessionID = "";

            //Create a data source session if needed.
            ESDocument webSessionResult = createDataSourceSession(out dataSourceSessionID);

            // Returning here leaves the unknown-error document and skips the session destroy,
            // since no session was created.
            if (webSessionResult.resultStatus != 1)
            {
                return document;
            }

            if (this.adaptorDataMappingList.ContainsKey("exportmakermodel"))
            {
                adaptorDataMapping = this.adaptorDataMappingList["exportmakermodel"];
            }

            if (this.adaptorDataMappingList.ContainsKey("exportmakermodelattribute"))
            {
                adaptorDataMappingAttributes = this.adaptorDataMappingList["exportmakermodelattribute"];
            }

            if (adaptorDataMapping != null && adaptorDataMapping.adaptorDataSource != null)
            {
                //This is a special handler for twin datasource when the url data source has been specified.
                if (adaptorDataMapping.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD)
                {
                    //This adaptor supports running on a .NET standard 2.0 framework.
                    adaptorDataSourceFound = true;

                    string requestMessageErrorDescription = "";
                    int httpResult = 3;

                    AdaptorDataSourceTypeESDocument<EcommerceStandardsDocuments.ESDocumentMakerModel> adaptorDataSourceTypeESDocument = new AdaptorDataSourceTypeESDocument<EcommerceStandardsDocuments.ESDocumentMakerModel>(document);
                    document = adaptorDataSourceTypeESDocument.requestESDocumentOverHTTP(this, adaptorDataMapping, "Maker Models", out requestMessageErrorDescription, out httpResult);
                    document.message = requestMessageErrorDescription;
                    document.version = new decimal(1.5);
                    // The count is taken from the received array, and is 0 when it is null.
                    document.totalDataRecords = document.dataRecords != null ? document.dataRecords.Length : 0;

                    //Log Connector Service message
                    if (httpResult == 1)
                    {
                        // The log entry is labelled "Makers" although this request fetches maker
                        // models.
                        adaptorDataSourceTypeESDocument.logConnectorMessage("Makers", AdaptorDataSourceTypeESDocument<EcommerceStandardsDocuments.ESDocumentMakerModel>.MESSAGE_TYPE_REQUEST_SUCCESS, "", httpResult, document.totalDataRecords, MessageLogEvent.DEBUG);
                    }
                }
                else
                {
                    // Starts true so that an absent or unqueried attribute source does not block
                    // the main records.
                    bool prevQuerystatus = true;

                    //Obtain all the main data.
                    switch (adaptorDataMapping.adaptorDataSource.dataSourceTypeID)
                    {
                        case (int)AdaptorDataSource.DataSourceTypes.CSV:
                            {
                                //This adaptor supports running on a .NET standard 2.0 framework.
                                adaptorDataSourceFound = true;
                                document = AdaptorDataSourceTypeCSV.getMakerModels(this, adaptorDataMapping);
                            }
                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                            {
                                //This adaptor does NOT supports running on a .NET standard 2.0 framework. It will only run on a .NET framework.
                                adaptorDataSourceFound = true;
                                document = AdaptorDataSourceTypeMSSQLServer.getMakerModels(this, adaptorDataMapping);
                            }
                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                            {
                                //This adaptor supports running on a .NET standard 2.0 framework.
                                adaptorDataSourceFound = true;
                                document = AdaptorDataSourceTypeODBC.getMakerModels(this, adaptorDataMapping);
                            }
                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                            {
                                //This adaptor supports running on a .NET standard 2.0 framework.
                                adaptorDataSourceFound = true;
                                // Uses the shared session opened at the top, which must stay open
                                // until the attribute query below has also run.
                                document = AdaptorDataSourceTypeWSJSONDataExporter.getMakerModels(this, adaptorDataMapping, dataSourceSessionID);
                            }
                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                            {
                                //This adaptor supports running on a .NET standard 2.0 framework.
                                adaptorDataSourceFound = true;
                                document = AdaptorDataSourceTypeSQLiteDB.getMakerModels(this, adaptorDataMapping);
                            }
                            break;
                        default:
                            break;
                    }

                    //Perform the additional attribute query only if the data source was found and the main query did not fail to return some form of results.
                    if (document.resultStatus == WebResultConstants.RESULT_SUCCESS && adaptorDataMappingAttributes != null && adaptorDataMappingAttributes.adaptorDataSource != null)
                    {
                        //Obtain all the Make Model Attribute data
                        switch (adaptorDataMappingAttributes.adaptorDataSource.dataSourceTypeID)
                        {
                            case (int)AdaptorDataSource.DataSourceTypes.CSV:
                                {
                                    //This adaptor supports running on a .NET standard 2.0 framework.
                                    adaptorDataSourceFound = true;
                                    attributeRecords = AdaptorDataSourceTypeCSV.getMakerModelAttributeRecords(this, adaptorDataMappingAttributes, out prevQuerystatus);
                                }
                                break;
                            case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                                {
                                    //This adaptor does NOT supports running on a .NET standard 2.0 framework. It will only run on a .NET framework.
                                    adaptorDataSourceFound = true;
                                    attributeRecords = AdaptorDataSourceTypeMSSQLServer.getMakerModelAttributeRecords(this, adaptorDataMappingAttributes, out prevQuerystatus);
                                }
                                break;
                            case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                                {
                                    //This adaptor supports running on a .NET standard 2.0 framework.
                                    adaptorDataSourceFound = true;
                                    attributeRecords = AdaptorDataSourceTypeODBC.getMakerModelAttributeRecords(this, adaptorDataMappingAttributes, out prevQuerystatus);
                                }
                                break;
                            case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                                {
                                    //This adaptor supports running on a .NET standard 2.0 framework.
                                    adaptorDataSourceFound = true;
                                    // Uses the same session as the main query, which is only
                                    // destroyed after both queries finish.
                                    attributeRecords = AdaptorDataSourceTypeWSJSONDataExporter.getMakerModelAttributeRecords(this, adaptorDataMappingAttributes, dataSourceSessionID, out prevQuerystatus);
                                }
                                break;
                            case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                                {
                                    //This adaptor supports running on a .NET standard 2.0 framework.
                                    adaptorDataSourceFound = true;
                                    attributeRecords = AdaptorDataSourceTypeSQLiteDB.getMakerModelAttributeRecords(this, adaptorDataMappingAttributes, out prevQuerystatus);
                                }
                                break;
                            default:
                                break;
                        }
                    }

                    //If we found some attributes and the querys did not fail then start processing the data and map the attributes to the main records.
                    if (attributeRecords != null && prevQuerystatus && document.resultStatus == WebResultConstants.RESULT_SUCCESS)
                    {
                        foreach (EcommerceStandardsDocuments.ESDRecordMakerModel record in document.dataRecords)
                        {
                            // Attribute lists are keyed by the upper-cased maker model ID, so an
                            // ID of "m100" only picks up attributes stored under "M100". Records
                            // with no matching entry keep whatever attributes the main query gave
                            // them.
                            if (attributeRecords.TryGetValue(record.keyMakerModelID.ToUpper(), out List<ESDRecordAttributeValue> attributes))
                            {
                                record.attributes = attributes;
                            }
                        }
                    }
                }
            }

            //Destroy any data source session if needed. (--Leave this here otherwise it may be destroyed before all data retrieval operations are complete.)
            destroyDataSourceSession(dataSourceSessionID);

            // This only fires when neither the main nor the attribute source matched a known type.
            if (!adaptorDataSourceFound)
            {
                document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Models", 6, "");
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return document;
        }

        ///<summary>
        ///Returns a list of maker model mapping. Maker Models can be mapped (optionally) to specific categories. Categories are used in conjunction with POS categorisation.
        ///<para></para><para>Links one or many products or vehicles to specific Maker Models. Linking by either specifying the make model and one or more option combinations of download, categories, products or labour groups. Maker Model attributes can be assigned to the data resultset.</para><para></para>
        ///</summary>
        /// <returns>Returns an EcommerceStandardsDocuments.ESDocumentMakerModelMapping.</returns>
		public override EcommerceStandardsDocuments.ESDocumentMakerModelMapping getMakerModelMappings()
        {
            // Starts as an unknown error with an empty array so that an exception or early exit
            // still returns a failure.
            EcommerceStandardsDocuments.ESDocumentMakerModelMapping document = new EcommerceStandardsDocuments.ESDocumentMakerModelMapping(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 5, ""), new EcommerceStandardsDocuments.ESDRecordMakerModelMapping[] { }, null);
            bool adaptorDataSourceFound = false; //Indicates if a data source has been found from the adaptorDataMapping list and been executed (This does NOT infer success of the exportdata operation)
            AdaptorDataMapping adaptorDataMapping = null; //The main data source
            AdaptorDataMapping adaptorDataMappingAttributes = null; //The attribute data source

            //Holds any attribute records found (maps records by a unique identifier that composes of the record's makermodelID)
            Dictionary<Tuple<string, string, string, string, string>, List<ESDRecordAttributeValue>> attributeRecords = null;
            string dataSourceSessionID = "";

            //Create a data source session if needed.
            ESDocument webSessionResult = createDataSourceSession(out dataSourceSessionID);

            // No session exists to destroy here, so the early return skips the cleanup call below.
            if (webSessionResult.resultStatus != 1)
            {
                return document;
            }

            if (this.adaptorDataMappingList.ContainsKey("exportmakermodelmapping"))
            {
                adaptorDataMapping = this.adaptorDataMappingList["exportmakermodelmapping"];
            }

            if (this.adaptorDataMappingList.ContainsKey("exportmakermodelmappingattribute"))
            {
                adaptorDataMappingAttributes = this.adaptorDataMappingList["exportmakermodelmappingattribute"];
            }

            if (adaptorDataMapping != null && adaptorDataMapping.adaptorDataSource != null)
            {
                //This is a special handler for twin datasource when the url data source has been specified.
                if (adaptorDataMapping.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD)
                {
                    //This adaptor supports running on a .NET standard 2.0 framework.
                    adaptorDataSourceFound = true;

                    string requestMappingString = "false";

                    // An exception thrown by the request or by reading the response is caught and
                    // reported through the export message. The document is then returned in
                    // whatever state it reached, with the found flag already set.
                    try
                    {
                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 10, "Creating Maker Model Mapping Request");

                        string requestMessageErrorDescription = "";
                        int httpResult = 3;

                        AdaptorDataSourceTypeESDocument<EcommerceStandardsDocuments.ESDocumentMakerModelMapping> adaptorDataSourceTypeESDocument = new AdaptorDataSourceTypeESDocument<EcommerceStandardsDocuments.ESDocumentMakerModelMapping>(document);
                        document = adaptorDataSourceTypeESDocument.requestESDocumentOverHTTP(this, adaptorDataMapping, "Maker Model Mappings", out requestMessageErrorDescription, out httpResult);

                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 10, "Finished Maker Model Mapping Request");
                        // Reports the HTTP result, the document status and the record count before
                        // message and version are overwritten.
                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 10, "Finished Maker Model Mapping Request. resultStatus: " + httpResult + " Document ResultStatus: " + document.resultStatus + " Records Found: " + (document.dataRecords != null ? document.dataRecords.Length : 0));

                        document.message = requestMessageErrorDescription;
                        document.version = new decimal(1.5);
                        // The count comes from the received array, and is 0 when it is null.
                        document.totalDataRecords = document.dataRecords != null ? document.dataRecords.Length : 0;

                        //Log Connector Service message
                        if (httpResult == 1)
                        {
                            setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 10, "Finished Maker Model Mapping Request, is successful");
                            requestMappingString = "true";
                            adaptorDataSourceTypeESDocument.logConnectorMessage("Maker Model Mappings", AdaptorDataSourceTypeESDocument<EcommerceStandardsDocuments.ESDocumentMakerModelMapping>.MESSAGE_TYPE_REQUEST_SUCCESS, "", httpResult, document.totalDataRecords, MessageLogEvent.DEBUG);
                        }
                    }
                    catch (Exception ex)
                    {
                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 10, "Exception:" + ex.Message);
                    }
                }
                else
                {
                    // Starts true so the merge can tell a failed attribute query apart from one
                    // that never ran.
                    bool prevQuerystatus = true;

                    //Obtain all the main data.
                    switch (adaptorDataMapping.adaptorDataSource.dataSourceTypeID)
                    {
                        case (int)AdaptorDataSource.DataSourceTypes.CSV:
                            {
                                //This adaptor supports running on a .NET standard 2.0 framework.
                                adaptorDataSourceFound = true;
                                document = AdaptorDataSourceTypeCSV.getMakerModelMappings(this, adaptorDataMapping);
                            }
                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                            {
                                //This adaptor does NOT supports running on a .NET standard 2.0 framework. It will only run on a .NET framework.
                                adaptorDataSourceFound = true;
                                document = AdaptorDataSourceTypeMSSQLServer.getMakerModelMappings(this, adaptorDataMapping);
                            }
                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                            {
                                //This adaptor supports running on a .NET standard 2.0 framework.
                                adaptorDataSourceFound = true;
                                document = AdaptorDataSourceTypeODBC.getMakerModelMappings(this, adaptorDataMapping);
                            }
                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                            {
                                //This adaptor supports running on a .NET standard 2.0 framework.
                                adaptorDataSourceFound = true;
                                // Uses the shared session, which stays open until the attribute
                                // query has also finished.
                                document = AdaptorDataSourceTypeWSJSONDataExporter.getMakerModelMappings(this, adaptorDataMapping, dataSourceSessionID);
                            }
                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                            {
                                //This adaptor supports running on a .NET standard 2.0 framework.
                                adaptorDataSourceFound = true;
                                document = AdaptorDataSourceTypeSQLiteDB.getMakerModelMappings(this, adaptorDataMapping);
                            }
                            break;
                        default:
                            break;
                    }

                    //Perform the additional attribute query only if the data source was found and the main query did not fail to return some form of results.
                    if (document.resultStatus == WebResultConstants.RESULT_SUCCESS && adaptorDataMappingAttributes != null && adaptorDataMappingAttributes.adaptorDataSource != null)
                    {
                        //Obtain all the Make Model Mapping Attribute data
                        switch (adaptorDataMappingAttributes.adaptorDataSource.dataSourceTypeID)
                        {
                            case (int)AdaptorDataSource.DataSourceTypes.CSV:
                                {
                                    //This adaptor supports running on a .NET standard 2.0 framework.
                                    adaptorDataSourceFound = true;
                                    attributeRecords = AdaptorDataSourceTypeCSV.getMakerModelMappingAttributeRecords(this, adaptorDataMappingAttributes, out prevQuerystatus);
                                }
                                break;
                            case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                                {
                                    //This adaptor does NOT supports running on a .NET standard 2.0 framework. It will only run on a .NET framework.
                                    adaptorDataSourceFound = true;
                                    attributeRecords = AdaptorDataSourceTypeMSSQLServer.getMakerModelMappingAttributeRecords(this, adaptorDataMappingAttributes, out prevQuerystatus);
                                }
                                break;
                            case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                                {
                                    //This adaptor supports running on a .NET standard 2.0 framework.
                                    adaptorDataSourceFound = true;
                                    attributeRecords = AdaptorDataSourceTypeODBC.getMakerModelMappingAttributeRecords(this, adaptorDataMappingAttributes, out prevQuerystatus);
                                }
                                break;
                            case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                                {
                                    //This adaptor supports running on a .NET standard 2.0 framework.
                                    adaptorDataSourceFound = true;
                                    // Shares the session opened at the top of the method.
                                    attributeRecords = AdaptorDataSourceTypeWSJSONDataExporter.getMakerModelMappingAttributeRecords(this, adaptorDataMappingAttributes, dataSourceSessionID, out prevQuerystatus);
                                }
                                break;
                            case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                                {
                                    //This adaptor supports running on a .NET standard 2.0 framework.
                                    adaptorDataSourceFound = true;
                                    attributeRecords = AdaptorDataSourceTypeSQLiteDB.getMakerModelMappingAttributeRecords(this, adaptorDataMappingAttributes, out prevQuerystatus);
                                }
                                break;
                            default:
                                break;
                        }

                        // A failed attribute query discards the main records as well, so callers
                        // never receive mappings that are missing part of their attributes. The
                        // empty array keeps dataRecords non-null for the caller.
                        if (!prevQuerystatus)
                        {
                            document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            document.message = "A Failure occurred when trying to obtain maker model mapping attribute data.";
                            document.dataRecords = new EcommerceStandardsDocuments.ESDRecordMakerModelMapping[0];
                            document.totalDataRecords = 0;
                        }
                    }

                    //If we found some attributes and the querys did not fail then start processing the data and map the attributes to the main records.
                    if (attributeRecords != null && prevQuerystatus && document.resultStatus == WebResultConstants.RESULT_SUCCESS)
                    {
                        foreach (EcommerceStandardsDocuments.ESDRecordMakerModelMapping record in document.dataRecords)
                        {
                            // Builds the five-part lookup key in the same upper-case form the
                            // attribute dictionary is keyed by. Null category, product, download and
                            // labour IDs become an empty string so records without them still match. For
                            // example, a record with maker model "ab1", category "c2" and no
                            // product, download or labour ID looks up ("AB1", "C2", "", "", "").
                            Tuple<string, string, string, string, string> compositeKey = new Tuple<string, string, string, string, string>(record.keyMakerModelID.ToUpper(), (record.keyCategoryID != null ? record.keyCategoryID.ToUpper() : ""), (record.keyProductID != null ? record.keyProductID.ToUpper() : ""), (record.keyDownloadID != null ? record.keyDownloadID.ToUpper() : ""), (record.keyLabourID != null ? record.keyLabourID.ToUpper() : ""));
                            if (attributeRecords.TryGetValue(compositeKey, out List<ESDRecordAttributeValue> attributes))
                            {
                                record.attributes = attributes;
                            }
                        }
                    }
                }
            }

            //Destroy any data source session if needed. (--Leave this here otherwise it may be destroyed before all data retrieval operations are complete.)
            destroyDataSourceSession(dataSourceSessionID);

            if (!adaptorDataSourceFound)
            {
                document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 6, "");
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return document;
        }

        ///<summary>
        ///Returns a list of General Ledger Accounts.
        ///<para>Returns a list of valid general ledger accounts. General ledger accounts are used for defining tax rates.</para><para></para>
        ///</summary>
        /// <returns>Returns an EcommerceStandardsDocuments.ESDocumentGeneralLedgerAccount.</returns>
		public override EcommerceStandardsDocuments.ESDocumentGeneralLedgerAccount getGeneralLedgerAccounts()
        {
            // Starts as an unknown error with an empty array so every early exit reports a failure
            // with a non-null list.
            EcommerceStandardsDocuments.ESDocumentGeneralLedgerAccount document = new EcommerceStandardsDocuments.ESDocumentGeneralLedgerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 5, ""), new EcommerceStandardsDocuments.ESDRecordGeneralLedgerAccount[] { }, null);
            bool adaptorDataSourceFound = false; //Indicates if a data source has been found from the adaptorDataMapping list and been executed (This does NOT infer success of the exportdata operation)
            AdaptorDataMapping adaptorDataMapping = null;
            string dataSourceSessionID = "";

            //Create a data source session if needed.
            ESDocument webSessionResult = createDataSourceSession(out dataSourceSessionID);

            // No session was created, so returning here skips the destroy call.
            if (webSessionResult.resultStatus != 1)
            {
                return document;
            }

            if (this.adaptorDataMappingList.ContainsKey("exportgeneralledgeraccount"))
            {
                adaptorDataMapping = this.adaptorDataMappingList["exportgeneralledgeraccount"];
            }


            if (adaptorDataMapping != null && adaptorDataMapping.adaptorDataSource != null)
            {
                //This is a special handler for twin datasource when the url data source has been specified.
                if (adaptorDataMapping.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD)
                {
                    //This adaptor supports running on a .NET standard 2.0 framework.
                    adaptorDataSourceFound = true;

                    string requestMessageErrorDescription = "";
                    int httpResult = 3;

                    AdaptorDataSourceTypeESDocument<EcommerceStandardsDocuments.ESDocumentGeneralLedgerAccount> adaptorDataSourceTypeESDocument = new AdaptorDataSourceTypeESDocument<EcommerceStandardsDocuments.ESDocumentGeneralLedgerAccount>(document);
                    document = adaptorDataSourceTypeESDocument.requestESDocumentOverHTTP(this, adaptorDataMapping, "General Ledger Accounts", out requestMessageErrorDescription, out httpResult);
                    document.message = requestMessageErrorDescription;
                    document.version = new decimal(1.5);
                    // The count is taken from the received array, and is 0 when it is null.
                    document.totalDataRecords = document.dataRecords != null ? document.dataRecords.Length : 0;

                    //Log Connector Service message
                    if (httpResult == 1)
                    {
                        adaptorDataSourceTypeESDocument.logConnectorMessage("General Ledger Accounts", AdaptorDataSourceTypeESDocument<EcommerceStandardsDocuments.ESDocumentGeneralLedgerAccount>.MESSAGE_TYPE_REQUEST_SUCCESS, "", httpResult, document.totalDataRecords, MessageLogEvent.DEBUG);
                    }
                }
                else
                {
                    //Obtain all the data.
                    switch (adaptorDataMapping.adaptorDataSource.dataSourceTypeID)
                    {
                        case (int)AdaptorDataSource.DataSourceTypes.CSV:
                            {
                                //This adaptor supports running on a .NET standard 2.0 framework.
                                adaptorDataSourceFound = true;
                                document = AdaptorDataSourceTypeCSV.getGeneralLedgerAccounts(this, adaptorDataMapping);
                            }
                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                            {
                                //This adaptor does NOT supports running on a .NET standard 2.0 framework. It will only run on a .NET framework.
                                adaptorDataSourceFound = true;
                                document = AdaptorDataSourceTypeMSSQLServer.getGeneralLedgerAccounts(this, adaptorDataMapping);
                            }
                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                            {
                                //This adaptor supports running on a .NET standard 2.0 framework.
                                adaptorDataSourceFound = true;
                                document = AdaptorDataSourceTypeODBC.getGeneralLedgerAccounts(this, adaptorDataMapping);
                            }
                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                            {
                                //This adaptor supports running on a .NET standard 2.0 framework.
                                adaptorDataSourceFound = true;
                                // Uses the session opened at the top of the method, which is
                                // destroyed once the switch has finished.
                                document = AdaptorDataSourceTypeWSJSONDataExporter.getGeneralLedgerAccounts(this, adaptorDataMapping, dataSourceSessionID);
                            }
                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                            {
                                //This adaptor supports running on a .NET standard 2.0 framework.
                                adaptorDataSourceFound = true;
                                document = AdaptorDataSourceTypeSQLiteDB.getGeneralLedgerAccounts(this, adaptorDataMapping);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }

            //Destroy any data source session if needed. (--Leave this here otherwise it may be destroyed before all data retrieval operations are complete.)
            destroyDataSourceSession(dataSourceSessionID);

            // A failure status set by a matched source is kept. Only an unmatched or absent source
            // becomes an incorrect-configuration result.
            if (!adaptorDataSourceFound)
            {
                document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 6, "");
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return document;
        }
    }
}
