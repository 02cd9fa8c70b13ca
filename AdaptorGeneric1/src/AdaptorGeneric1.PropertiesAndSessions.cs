/*
 * Serves this adaptor's exports of currency exchange rates, sales orders and adaptor status, and
 * loads its properties and data mappings. Each export looks up a named mapping in
 * adaptorDataMappingList, opens a data-source session, passes the mapping to the handler class for
 * its data source type, closes the session, and reports an incorrect-configuration error if no
 * handler ran. The mapping dictionary is shared state set by loadAdaptorProperties and patched by
 * reloadAdaptorDataMapping. That load must run before any export, because the exports call
 * ContainsKey on the dictionary without a null check.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1
{
    public partial class AdaptorGeneric1:Adaptor
    {
        /// <summary>
        /// Exports currency exchange rates from the source configured under the
        /// "exportcurrencyexchangerate" mapping. The result is whatever the matching handler
        /// returns, or the default error document when no handler applies.
        /// </summary>
        public override ESDocumentCurrencyExchangeRate getCurrencyExchangeRates()
        {
            // Default result with RESULT_ERROR_UNKNOWN, message code 5 and an empty record array.
            // It is returned as is when session creation fails, and it is the object relabelled as
            // a configuration error when no handler runs.
            ESDocumentCurrencyExchangeRate currencyExchangeRateResult = new ESDocumentCurrencyExchangeRate(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 5, ""),new ESDRecordCurrencyExchangeRate[0],null);

            // Set true by any branch that recognises the data source type. It stays false when the
            // mapping is absent, has no data source, or has a type ID that matches no case.
            bool adaptorDataSourceSuccess=false;
            AdaptorDataMapping adaptorDataExport_currencyExchangeRate=null;
            string dataSourceSessionID="";

            // The session is opened before the mapping is read. It reports success with an empty
            // session ID when no session mapping is configured.
            ESDocument dataSourceCreationResult=createDataSourceSession(out dataSourceSessionID);

            // This early return skips destroyDataSourceSession, so only a successfully created
            // session is ever closed.
            if(dataSourceCreationResult.resultStatus!=WebResultConstants.RESULT_SUCCESS)
            {
                return currencyExchangeRateResult;
            }

            // The ContainsKey check avoids a KeyNotFoundException. A missing key leaves the
            // mapping null, which leads to the incorrect-configuration result.
            if (adaptorDataMappingList.ContainsKey("exportcurrencyexchangerate"))
            {
                adaptorDataExport_currencyExchangeRate = adaptorDataMappingList["exportcurrencyexchangerate"];
            }

            if(adaptorDataExport_currencyExchangeRate!=null && adaptorDataExport_currencyExchangeRate.adaptorDataSource!=null)
            {
                // HTTP_ESD is handled before the switch because it goes through the generic
                // ESDocument request class, seeded with the default result, instead of a static
                // per-source method.
                if(adaptorDataExport_currencyExchangeRate.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD)
                {
                    adaptorDataSourceSuccess = true;

                    string responseMessage = "";
                    // Starts at 3. Only a level of 1 coming back from the request triggers the
                    // debug log below.
                    int responseLogLevel=3;

                    AdaptorDataSourceTypeESDocument<ESDocumentCurrencyExchangeRate> adaptorDataSourceTypeESCurrencyExchangeRate=new AdaptorDataSourceTypeESDocument<ESDocumentCurrencyExchangeRate>(currencyExchangeRateResult);
                    currencyExchangeRateResult = adaptorDataSourceTypeESCurrencyExchangeRate.requestESDocumentOverHTTP(this, adaptorDataExport_currencyExchangeRate,"Currency Exchange Rates",out responseMessage,out responseLogLevel);

                    // The message always comes from the HTTP response. The version is fixed at
                    // 1.5, and the record count is recomputed from the returned array, for example
                    // 12 records gives 12, and a null array gives 0.
                    currencyExchangeRateResult.message = responseMessage;
                    currencyExchangeRateResult.version = 1.5M;
                    currencyExchangeRateResult.totalDataRecords = (currencyExchangeRateResult.dataRecords!=null) ? currencyExchangeRateResult.dataRecords.Length : 0;

                    if(responseLogLevel==1)
                    {
                        adaptorDataSourceTypeESCurrencyExchangeRate.logConnectorMessage("Currency Exchange Rates", AdaptorDataSourceTypeESDocument<ESDocumentCurrencyExchangeRate>.MESSAGE_TYPE_REQUEST_SUCCESS, "", responseLogLevel, currencyExchangeRateResult.totalDataRecords, MessageLogEvent.DEBUG);
                    }
                }else{
                    // Every other supported type calls a static handler that builds the whole
                    // document. Only the HTTP_WS_JSON handler receives the session ID.
                    switch(adaptorDataExport_currencyExchangeRate.adaptorDataSource.dataSourceTypeID)
                    {
                        case (int)AdaptorDataSource.DataSourceTypes.CSV:

                            adaptorDataSourceSuccess = true;
                            currencyExchangeRateResult = AdaptorDataSourceTypeCSV.getCurrencyExchangeRates(this,adaptorDataExport_currencyExchangeRate);

                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:

                            adaptorDataSourceSuccess = true;
                            currencyExchangeRateResult = AdaptorDataSourceTypeMSSQLServer.getCurrencyExchangeRates(this,adaptorDataExport_currencyExchangeRate);

                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.ODBC:

                            adaptorDataSourceSuccess = true;
                            currencyExchangeRateResult = AdaptorDataSourceTypeODBC.getCurrencyExchangeRates(this,adaptorDataExport_currencyExchangeRate);

                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:

                            adaptorDataSourceSuccess = true;
                            currencyExchangeRateResult = AdaptorDataSourceTypeWSJSONDataExporter.getCurrencyExchangeRates(this,adaptorDataExport_currencyExchangeRate,dataSourceSessionID);

                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:

                            adaptorDataSourceSuccess = true;
                            currencyExchangeRateResult = AdaptorDataSourceTypeSQLiteDB.getCurrencyExchangeRates(this,adaptorDataExport_currencyExchangeRate);

                            break;
                    }
                }
            }

            // Called after dispatch whatever the outcome. Its returned document is ignored, so a
            // failed close does not change the export result.
            destroyDataSourceSession(dataSourceSessionID);

            // Here the result is still the untouched default, so its message code 6 and
            // incorrect-configuration status replace the code 5 placeholder.
            if(!adaptorDataSourceSuccess)
            {
                currencyExchangeRateResult.message=Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME,CONNECTOR_EXTERNAL_NAME,"Currency Exchange Rates",6,"");
                currencyExchangeRateResult.resultStatus=WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return currencyExchangeRateResult;
        }

        /// <summary>
        /// Exports sales orders using the "exportordersales" mapping. ecommerceSystemID and the
        /// extra order mappings reach only the HTTP_WS_JSON exporter.
        /// </summary>
        public override ESDocumentOrderSale getOrderSales(int ecommerceSystemID)
        {
            // Default document with RESULT_ERROR_UNKNOWN, message code 5 and no records. It is
            // returned when session creation fails.
            ESDocumentOrderSale orderSaleResult = new ESDocumentOrderSale(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sales Orders", 5, ""),new ESDRecordOrderSale[0],null);
            bool adaptorDataSourceSuccess=false;
            AdaptorDataMapping adaptorDataExport_orderSale=null;
            // These eight mappings do not choose the data source. They are read only so they can
            // be passed on to the WS JSON exporter.
            AdaptorDataMapping adaptorDataImport_orderStatusPaid=null;
            AdaptorDataMapping adaptorDataImport_orderStatusAcknowledge=null;
            AdaptorDataMapping adaptorDataImport_orderStatusShipped=null;
            AdaptorDataMapping adaptorDataImport_orderStatusCancel=null;
            AdaptorDataMapping adaptorDataImport_orderStatusRefund=null;
            AdaptorDataMapping adaptorDataImport_orderStatusComplete=null;
            AdaptorDataMapping adaptorDataImport_orderStatusEdit=null;
            AdaptorDataMapping adaptorDataImport_invoiceCreation=null;
            string dataSourceSessionID="";

            ESDocument dataSourceCreationResult=createDataSourceSession(out dataSourceSessionID);

            if(dataSourceCreationResult.resultStatus!=WebResultConstants.RESULT_SUCCESS)
            {
                return orderSaleResult;
            }

            if (adaptorDataMappingList.ContainsKey("exportordersales"))
            {
                adaptorDataExport_orderSale = adaptorDataMappingList["exportordersales"];
            }
            // Each key fills the variable in its own block, so the mapping under "exportordersale"
            // is held in adaptorDataImport_orderStatusPaid. The exporter receives these variables
            // in the positional order of the call below, so changing that argument order changes
            // which mapping it gets.
            if (adaptorDataMappingList.ContainsKey("exportordersale"))
            {
                adaptorDataImport_orderStatusPaid = adaptorDataMappingList["exportordersale"];
            }
            if (adaptorDataMappingList.ContainsKey("exportordersaleline"))
            {
                adaptorDataImport_orderStatusAcknowledge = adaptorDataMappingList["exportordersaleline"];
            }
            if (adaptorDataMappingList.ContainsKey("exportordersalelinetaxes"))
            {
                adaptorDataImport_orderStatusShipped = adaptorDataMappingList["exportordersalelinetaxes"];
            }
            if (adaptorDataMappingList.ContainsKey("exportordersalelineattributeprofile"))
            {
                adaptorDataImport_orderStatusCancel = adaptorDataMappingList["exportordersalelineattributeprofile"];
            }
            if (adaptorDataMappingList.ContainsKey("exportordersalelineattribute"))
            {
                adaptorDataImport_orderStatusRefund = adaptorDataMappingList["exportordersalelineattribute"];
            }
            if (adaptorDataMappingList.ContainsKey("exportordersalesurcharge"))
            {
                adaptorDataImport_orderStatusComplete = adaptorDataMappingList["exportordersalesurcharge"];
            }
            if (adaptorDataMappingList.ContainsKey("exportordersalesurchargetax"))
            {
                adaptorDataImport_orderStatusEdit = adaptorDataMappingList["exportordersalesurchargetax"];
            }
            if (adaptorDataMappingList.ContainsKey("exportordersalepayment"))
            {
                adaptorDataImport_invoiceCreation = adaptorDataMappingList["exportordersalepayment"];
            }

            // Only the "exportordersales" mapping decides the source type and whether the export
            // counts as configured.
            if(adaptorDataExport_orderSale!=null && adaptorDataExport_orderSale.adaptorDataSource!=null)
            {
                if(adaptorDataExport_orderSale.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD)
                {
                    adaptorDataSourceSuccess = true;

                    string responseMessage = "";
                    // Only a returned level of 1 leads to the debug log entry with the record
                    // count.
                    int responseLogLevel=3;

                    AdaptorDataSourceTypeESDocument<ESDocumentOrderSale> adaptorDataSourceTypeESOrderSales=new AdaptorDataSourceTypeESDocument<ESDocumentOrderSale>(orderSaleResult);
                    orderSaleResult = adaptorDataSourceTypeESOrderSales.requestESDocumentOverHTTP(this,adaptorDataExport_orderSale,"Sales Orders",out responseMessage,out responseLogLevel);

                    // The response message, a fixed version of 1.5 and a record count derived from
                    // the returned array (0 when it is null) overwrite what came back.
                    orderSaleResult.message = responseMessage;
                    orderSaleResult.version = 1.5M;
                    orderSaleResult.totalDataRecords = (orderSaleResult.dataRecords!=null) ? orderSaleResult.dataRecords.Length : 0;

                    if(responseLogLevel==1)
                    {
                        adaptorDataSourceTypeESOrderSales.logConnectorMessage("Sales Orders", AdaptorDataSourceTypeESDocument<ESDocumentOrderSale>.MESSAGE_TYPE_REQUEST_SUCCESS, "", responseLogLevel, orderSaleResult.totalDataRecords, MessageLogEvent.DEBUG);
                    }
                }else{
                    switch(adaptorDataExport_orderSale.adaptorDataSource.dataSourceTypeID)
                    {
                        case (int)AdaptorDataSource.DataSourceTypes.CSV:

                            adaptorDataSourceSuccess = true;
                            orderSaleResult = AdaptorDataSourceTypeCSV.getOrderSales(this,adaptorDataExport_orderSale);

                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:

                            adaptorDataSourceSuccess = true;
                            orderSaleResult = AdaptorDataSourceTypeMSSQLServer.getOrderSales(this,adaptorDataExport_orderSale);

                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.ODBC:

                            adaptorDataSourceSuccess = true;
                            orderSaleResult = AdaptorDataSourceTypeODBC.getOrderSales(this,adaptorDataExport_orderSale);

                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:

                            adaptorDataSourceSuccess = true;
                            // Any order mapping whose key was missing is passed as null here. The
                            // exporter also gets the session ID opened above.
                            orderSaleResult = AdaptorDataSourceTypeWSJSONDataExporter.getOrderSales(this,ecommerceSystemID,adaptorDataExport_orderSale,adaptorDataImport_orderStatusPaid,adaptorDataImport_orderStatusAcknowledge,adaptorDataImport_orderStatusShipped,adaptorDataImport_orderStatusCancel,adaptorDataImport_orderStatusRefund,adaptorDataImport_orderStatusComplete,adaptorDataImport_orderStatusEdit,adaptorDataImport_invoiceCreation,dataSourceSessionID);

                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:

                            adaptorDataSourceSuccess = true;
                            orderSaleResult = AdaptorDataSourceTypeSQLiteDB.getOrderSales(this,adaptorDataExport_orderSale);

                            break;
                    }
                }
            }

            // The session closes after every dispatch path, and the returned status is ignored.
            destroyDataSourceSession(dataSourceSessionID);

            // The default document is relabelled with message code 6 and the
            // incorrect-configuration status when no case matched.
            if(!adaptorDataSourceSuccess)
            {
                orderSaleResult.message=Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME,CONNECTOR_EXTERNAL_NAME,"Sales Orders",6,"");
                orderSaleResult.resultStatus=WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return orderSaleResult;
        }


        /// <summary>
        /// Builds an SQL fragment that starts with " AND " and limits columnName to a date range.
        /// It is meant to be appended to an existing WHERE clause. Both bounds are milliseconds
        /// since the Unix epoch, and 0 means no bound on that side. It returns "" when both are 0.
        /// </summary>
        public string setAccountingRecordDateClause(long beginDate,long endDate,string columnName)
        {
            string dateClause="";

            // The epoch is built in UTC. Each bound is offset from it and converted to the
            // machine's local time before only the date part is kept, so the resulting date
            // depends on the host time zone.
            DateTime phpOriginTime=new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Example: beginDate 86400000 and endDate 0 skips this branch. The next branch then
            // gives " AND col >= '1970-01-02'" on a UTC host, or '1970-01-01' on a host behind
            // UTC.
            if(beginDate!=0 && endDate!=0)
            {
                // Both comparisons are inclusive and compare against whole dates formatted as
                // yyyy-MM-dd, so any time of day in the bounds is dropped.
                dateClause=" AND "+columnName+" >= '"+phpOriginTime.AddMilliseconds(beginDate).ToLocalTime().ToString("yyyy-MM-dd")+"' AND "+columnName+" <='"+phpOriginTime.AddMilliseconds(endDate).ToLocalTime().ToString("yyyy-MM-dd")+"'";
            }else if(beginDate!=0){
                dateClause=" AND "+columnName+" >= '"+phpOriginTime.AddMilliseconds(beginDate).ToLocalTime().ToString("yyyy-MM-dd")+"'";
            }else if(endDate!=0){
                dateClause=" AND "+columnName+" <= '"+phpOriginTime.AddMilliseconds(endDate).ToLocalTime().ToString("yyyy-MM-dd")+"'";
            }

            return dateClause;
        }

        /// <summary>
        /// Loads the property set for connectorAdaptorID and installs the mapping dictionary the
        /// exports read from. It returns true only when both steps succeed.
        /// </summary>
        public override bool loadAdaptorProperties(Dictionary<string, AdaptorDataMapping> adaptorDataMappings)
        {
            bool adaptorPropertiesLoaded=false;
            bool adaptorDataMappingsLoaded=false;

            // The properties object is replaced on every call, and its load result is kept rather
            // than checked at once. So the mappings below are installed even when the properties
            // fail to load.
            properties=new AdaptorPropertiesGeneric1();
            adaptorPropertiesLoaded = properties.loadAdaptorProperties(this.connectorAdaptorID);

            try
            {
                // A null argument becomes an empty dictionary. Exports then find no keys and
                // report incorrect configuration instead of throwing on ContainsKey.
                if(adaptorDataMappings !=null)
                {
                    // The caller's dictionary is stored by reference, so later changes made
                    // through reloadAdaptorDataMapping also show up in the caller's object.
                    adaptorDataMappingList=adaptorDataMappings;
                }else{
                    adaptorDataMappingList=new Dictionary<string,AdaptorDataMapping>();
                }
                adaptorDataMappingsLoaded = true;
            }catch(Exception e){
                // A failure is logged as an error under the connector's internal name. The
                // mappings flag then stays false, so the method returns false.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error whilst loading adaptor exports and imports.", e.Message, MessageLogEvent.ERROR);
            }

            if(adaptorPropertiesLoaded && adaptorDataMappingsLoaded)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds or replaces one named mapping in place, so later exports pick it up without a full
        /// reload. It returns false before loadAdaptorProperties has created the dictionary.
        /// </summary>
        public override bool reloadAdaptorDataMapping(string dataMappingName,AdaptorDataMapping dataMapping)
        {
            if(adaptorDataMappingList != null)
            {
                // The indexer inserts a new key or overwrites an existing one. A null name makes
                // Dictionary throw ArgumentNullException.
                adaptorDataMappingList[dataMappingName]=dataMapping;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Delegates the lookup to the loaded properties object. It returns "" when
        /// loadAdaptorProperties has not yet run.
        /// </summary>
        public override string getAdaptorProperty(string propertyName)
        {
            if(properties != null)
            {
                return properties.getAdaptorProperty(propertyName);
            }

            return "";
        }

        /// <summary>
        /// Checks the adaptor's status through the "adaptorstatus" mapping, using the same session,
        /// dispatch and configuration-error pattern as the exports.
        /// </summary>
        public override WebResult getAdaptorStatus()
        {
            WebResult adaptorStatusResult = new WebResult(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Adaptor Status", 5, ""));
            bool adaptorDataSourceSuccess=false;
            AdaptorDataMapping adaptorDataImport_adaptorStatus=null;
            string dataSourceSessionID="";

            ESDocument dataSourceCreationResult=createDataSourceSession(out dataSourceSessionID);

            if(dataSourceCreationResult.resultStatus!=WebResultConstants.RESULT_SUCCESS)
            {
                return adaptorStatusResult;
            }

            if (adaptorDataMappingList.ContainsKey("adaptorstatus"))
            {
                adaptorDataImport_adaptorStatus = adaptorDataMappingList["adaptorstatus"];
            }

            // Unlike the exports, HTTP_ESD is handled as a case inside the switch because the
            // response here is a plain WebResult, not a record document.
            if(adaptorDataImport_adaptorStatus!=null && adaptorDataImport_adaptorStatus.adaptorDataSource!=null)
            {
                switch(adaptorDataImport_adaptorStatus.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:

                        adaptorDataSourceSuccess=true;
                        adaptorStatusResult=AdaptorDataSourceTypeCSV.getAdaptorStatus(this,adaptorDataImport_adaptorStatus);

                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:

                        adaptorDataSourceSuccess=true;

                        string responseMessage="";
                        int responseLogLevel=3;

                        // A separate ESDocument receives the HTTP response, because the request
                        // class needs an ESDocument type and not the WebResult being returned.
                        ESDocument adaptorStatusESDocument=new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Adaptor Status", 5, ""));

                        AdaptorDataSourceTypeESDocument<ESDocument> adaptorDataSourceTypeESAdaptorStatus=new AdaptorDataSourceTypeESDocument<ESDocument>(adaptorStatusESDocument);
                        adaptorStatusESDocument = adaptorDataSourceTypeESAdaptorStatus.requestESDocumentOverHTTP(this,adaptorDataImport_adaptorStatus,"Adaptor Status",out responseMessage,out responseLogLevel);

                        // Only the status is copied from the response. The message comes from
                        // responseMessage and the version is fixed at 1.5, while everything else
                        // keeps the default values.
                        adaptorStatusResult.resultStatus=adaptorStatusESDocument.resultStatus;
                        adaptorStatusResult.message = responseMessage;
                        adaptorStatusResult.version = 1.5M;
                        
                        if(responseLogLevel==1)
                        {
                            // The record count is logged as 0 because a status check returns no
                            // records.
                            adaptorDataSourceTypeESAdaptorStatus.logConnectorMessage("Adaptor Status", AdaptorDataSourceTypeESDocument<ESDocument>.MESSAGE_TYPE_REQUEST_SUCCESS, "", responseLogLevel, 0, MessageLogEvent.DEBUG);
                        }

                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:

                        adaptorDataSourceSuccess=true;
                        adaptorStatusResult=AdaptorDataSourceTypeMSSQLServer.getAdaptorStatus(this,adaptorDataImport_adaptorStatus);

                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:

                        adaptorDataSourceSuccess=true;
                        adaptorStatusResult=AdaptorDataSourceTypeODBC.getAdaptorStatus(this,adaptorDataImport_adaptorStatus);

                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:

                        adaptorDataSourceSuccess=true;
                        adaptorStatusResult=AdaptorDataSourceTypeWSJSONDataExporter.getAdaptorStatus(this,adaptorDataImport_adaptorStatus,dataSourceSessionID);

                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:

                        adaptorDataSourceSuccess=true;
                        adaptorStatusResult=AdaptorDataSourceTypeSQLiteDB.getAdaptorStatus(this,adaptorDataImport_adaptorStatus);

                        break;
                }
            }

            // The session closes whatever the outcome, and the returned document is ignored.
            destroyDataSourceSession(dataSourceSessionID);

            // When no case matched, the default result is relabelled with message code 6 and the
            // incorrect-configuration status.
            if(!adaptorDataSourceSuccess)
            {
                adaptorStatusResult.message=Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME,CONNECTOR_EXTERNAL_NAME,"Adaptor Status",6,"");
                adaptorStatusResult.resultStatus=WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return adaptorStatusResult;
        }

        //--Used for WebServices which need a session started beforehand prior to other adaptor operations
        private ESDocument createDataSourceSession(out string dataSourceSessionID)
        {
            // Opens a session only for HTTP_WS_JSON sources. This is the only path that can return
            // a non-success status and make the callers stop early. All other outcomes report
            // success.
            ESDocument sessionCreateResult=new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Data Source Session Creation", 5, ""));

            bool adaptorDataSourceSuccess=false;
            AdaptorDataMapping adaptorDataExport_createDataSourceSession=null;
            // The out parameter must be assigned before the early return below. An empty ID also
            // tells destroyDataSourceSession that there is nothing to close.
            dataSourceSessionID="";

            if (adaptorDataMappingList.ContainsKey("createdatasourcesession"))
            {
                adaptorDataExport_createDataSourceSession = adaptorDataMappingList["createdatasourcesession"];
            }else{
                //--Data source session has not been configured for this setup
                sessionCreateResult.resultStatus=WebResultConstants.RESULT_SUCCESS;
                sessionCreateResult.message="Data Source Session - Create Session data export not configured.";
                return sessionCreateResult;
            }

            // A mapping with no data source, or with a type other than HTTP_WS_JSON, leaves the
            // flag false and reaches the success relabelling below.
            if(adaptorDataExport_createDataSourceSession!=null && adaptorDataExport_createDataSourceSession.adaptorDataSource!=null)
            {
                switch(adaptorDataExport_createDataSourceSession.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:

                        adaptorDataSourceSuccess=true;
                        // The WS JSON exporter decides both the returned status and the session ID
                        // that the callers later pass to their handlers and to
                        // destroyDataSourceSession.
                        sessionCreateResult=AdaptorDataSourceTypeWSJSONDataExporter.createDataSourceSession(this,adaptorDataExport_createDataSourceSession,out dataSourceSessionID);

                        break;
                }
            }

            // An unsupported session type is reported with message code 11 but still marked as
            // success, so exports continue without a session.
            if(!adaptorDataSourceSuccess)
            {
                sessionCreateResult.message=Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME,CONNECTOR_EXTERNAL_NAME,"Data Source Session Creation",11,"");
                sessionCreateResult.resultStatus=WebResultConstants.RESULT_SUCCESS;
            }

            return sessionCreateResult;
        }

        /// <summary>
        /// Closes a session opened by createDataSourceSession. Callers ignore its result, so every
        /// path here only affects the returned document.
        /// </summary>
        private ESDocument destroyDataSourceSession(string dataSourceSessionID)
        {
            ESDocument sessionDestroyResult=new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Data Source Session Destroy", 5, ""));

            bool adaptorDataSourceSuccess=false;
            AdaptorDataMapping adaptorDataExport_destroyDataSourceSession=null;
            // It is skipped as a success both when no destroy mapping exists and when the session
            // ID is null or whitespace, which happens whenever no WS JSON session was created.
            if (adaptorDataMappingList.ContainsKey("destroydatasourcesession") && !String.IsNullOrWhiteSpace(dataSourceSessionID))
            {
                adaptorDataExport_destroyDataSourceSession = adaptorDataMappingList["destroydatasourcesession"];
            }else{
                //--Data source session has not been configured for this setup
                sessionDestroyResult.resultStatus=WebResultConstants.RESULT_SUCCESS;
                sessionDestroyResult.message="Data Source Session - Destroy Session data export not configured.";
                return sessionDestroyResult;
            }

            if(adaptorDataExport_destroyDataSourceSession!=null && adaptorDataExport_destroyDataSourceSession.adaptorDataSource!=null)
            {
                switch(adaptorDataExport_destroyDataSourceSession.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:

                        adaptorDataSourceSuccess=true;
                        // Only a WS JSON mapping sends the close request. Its result becomes the
                        // returned document.
                        sessionDestroyResult=AdaptorDataSourceTypeWSJSONDataExporter.destroyDataSourceSession(this,adaptorDataExport_destroyDataSourceSession,dataSourceSessionID);

                        break;
                }
            }

            // As with creation, an unsupported type gets message code 11 but a success status.
            if(!adaptorDataSourceSuccess)
            {
                sessionDestroyResult.message=Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME,CONNECTOR_EXTERNAL_NAME,"Data Source Session Destroy",11,"");
                sessionDestroyResult.resultStatus=WebResultConstants.RESULT_SUCCESS;
            }

            return sessionDestroyResult;
        }
        
        /// <summary>
        /// Joins the dictionary's keys with commas in enumeration order and ignores the
        /// string-array values. For example, keys "id" and "name" give "id,name". An empty
        /// dictionary gives "", and a null one throws when enumerated.
        /// </summary>
        public string generateColumnList(Dictionary<string,string[]> columnDictionary)
        {
            string columnList="";
            // The delimiter starts empty and becomes "," after the first key, so the list has no
            // leading or trailing comma.
            string columnListDelimiter="";

            foreach (KeyValuePair<string,string[]> columnRecord in columnDictionary)
            {
                columnList+=columnListDelimiter+columnRecord.Key;
                columnListDelimiter=",";
            }

            return columnList;
        }
    }
}
