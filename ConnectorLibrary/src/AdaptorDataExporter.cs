/*
 * Runs a scheduled Quartz job that moves data from an accounting adaptor to an Ecommerce system,
 * then records and reports the outcome. Execute reads the job's data map, advances the stored next
 * start time when the job belongs to a saved schedule, and hands everything to executeDataExport.
 * That method resolves the adaptor and the export type from the local database and dispatches to
 * the image, attachment, document, routine or eSD document handler. It turns the handler's result
 * into a record count where -1 means failure. The run is then written to
 * adaptor_schedule_export_log and may trigger an HTML email, both driven by that count and by a
 * message body built along the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;

using System.Net;
using System.Net.Mail;

using Quartz;
using Quartz.Impl;
using Quartz.Impl.Triggers;

using EcommerceStandardsDocuments;

namespace ConnectorLibrary
{
    //https://www.quartz-scheduler.net/documentation/index.html

    public class AdaptorDataExporter : IJob
    {
        /// <summary>
        /// Upload timeout in seconds. Image and attachment exports use it as is, and eSD document
        /// exports start from it before individual record types raise it.
        /// </summary>
        public const int DATA_EXPORT_SERVER_TIMEOUT_DEFAULT_SECONDS = 200;

        /// <summary>
        /// Tag passed to the email notification to pick its wording: the routine tag labels the run
        /// a "Routine", and any other value labels it a "Data Export". executeDataExport starts
        /// with the web export tag and switches to the routine tag only for the adaptorroutine
        /// export type. These are instance fields rather than constants, so each job instance holds
        /// its own copy.
        /// </summary>
        public string SCHEDULE_TYPE_ADAPTOR_ROUTINE = "ADAPTOR_ROUTINE";
        public string SCHEDULE_TYPE_WEB_EXPORT = "WEB_EXPORT";

        /// <summary>
        /// Quartz entry point. All work runs synchronously on the scheduler's thread, and a
        /// completed task is returned at the end, so the scheduler never receives a faulted task.
        /// Any exception is caught and written to the message log instead of being rethrown,
        /// whether it comes from reading the data map, advancing the schedule or running the
        /// export.
        /// </summary>
        public System.Threading.Tasks.Task Execute(IJobExecutionContext context)
        {
            try
            {
                //set parameter values
                JobDataMap dataMap = context.JobDetail.JobDataMap;

                //mandatory
                string adaptorKey = dataMap.GetString("adaptorKey");
                // exportType must match a DataMappingName in the data_mapping table, or
                // executeDataExport refuses to run. sendEmailNotification is compared only against
                // "Y" and "FAIL_ONLY"; any other value sends no email.
                string exportType = dataMap.GetString("exportType");
                string sendEmailNotification = dataMap.GetString("sendEmailNotification");

                // dataTransferMode selects complete or incremental transfer and is passed on to
                // the handlers. ecommerceSystemID must be a key of the adaptor's ecommerceSystems
                // dictionary for the export to run.
                string dataTransferMode = dataMap.GetString("dataTransferMode");
                int ecommerceSystemID = dataMap.GetInt("ecommerceSystemID");
                int connectorESDDataSetID = dataMap.GetInt("connectorESDDataSetID");

                //optional
                int adaptorScheduleExportID = 0;
                // Defaults for runs without these keys. A schedule ID of 0 is still written to the
                // log as 0, while a routine ID of -1, or any value not above zero, is written as
                // NULL by logDataExport.
                int adaptorRoutineID = -1;

                // Scheduled runs always pass an empty export file path. Only direct callers of
                // executeDataExport can supply one, and it is forwarded to the ESD data set and
                // JSON file upload paths.
                string dataExportFilePath = "";

                // Only jobs tied to a saved schedule row carry this key. The next start is
                // advanced before the export begins, so it moves forward whether or not the export
                // then succeeds. A false return from updateDataExportSchedule is only logged there
                // and the export still runs. An exception thrown inside it lands in the catch
                // below, and the export is skipped.
                if (dataMap.ContainsKey("adaptorScheduleExportID"))
                {
                    adaptorScheduleExportID = dataMap.GetInt("adaptorScheduleExportID");

                    updateDataExportSchedule(adaptorScheduleExportID, adaptorKey);
                }

                // Only meaningful for the adaptorroutine export type, where it selects the routine
                // to load and run.
                if (dataMap.ContainsKey("adaptorRoutineID"))
                {
                    adaptorRoutineID = dataMap.GetInt("adaptorRoutineID");
                }

                // Logging and email notification both happen inside executeDataExport, so this
                // call is the last step of the job.
                executeDataExport(adaptorKey, exportType, adaptorScheduleExportID, adaptorRoutineID, sendEmailNotification, dataTransferMode, ecommerceSystemID, connectorESDDataSetID, dataExportFilePath);
            }
            catch (JobExecutionException ex)
            {

                // An exception that escapes before executeDataExport reaches logDataExport leaves
                // no row in adaptor_schedule_export_log; this message log entry is then the only
                // record of the failed run.
                MessageLogEvent.addMessage("Accounting Connector", "An error occurred whilst trying to run a scheduled data export.", ex.Message, MessageLogEvent.ERROR);
            }
            catch (Exception ex)
            {
                //cant find run the job at the moment.
                MessageLogEvent.addMessage("Accounting Connector", "An error occurred whilst trying to run a scheduled data export.", ex.Message, MessageLogEvent.ERROR);
            }
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// Runs one export or routine and records it. recordCount is the single outcome value: each
        /// handler returns the number of records processed, or -1 on failure, and every rejection
        /// before dispatch leaves it at -1. body collects the readable message that is both logged
        /// and emailed. Returns true only when recordCount ends above -1. Being public, it can also
        /// be called directly with the same values Execute reads from the data map.
        /// </summary>
        public bool executeDataExport(string adaptorKey, string exportType, int adaptorScheduleExportID, int adaptorRoutineID, string sendEmailNotification, string dataTransferMode, int ecommerceSystemID, int connectorESDDataSetID, string dataExportFilePath)
        {
            bool exportSuccess = false;

            // Starts at -1 so that every early exit below is treated as a failure by the logging
            // and email steps. This covers no adaptor, no export types, an unknown type, an
            // unconfigured Ecommerce system, an unloadable routine and a caught exception.
            int recordCount = -1;

            // Only the eSD document handler fills these, and only when its pricing cache step
            // runs; every other path logs zeros.
            int recordsAdded = 0;
            int recordsModified = 0;
            int recordsDeleted = 0;

            // Captured before any lookup, so the logged and emailed start time includes the
            // adaptor and export type lookups.
            DateTime dataExportStartDate = DateTime.Now;

            int connectorAdaptorID = 0;
            string body = "";
            int exportTypeID = 0;
            string exportLabel = "";

            // Affects only the email wording; it becomes the routine tag in the adaptorroutine
            // branch.
            string routineExportType = SCHEDULE_TYPE_WEB_EXPORT;

            // If no adaptor matches the key, connectorAdaptorID stays 0 and a log row is still
            // written with that ID. The email path then receives a null adaptor and falls back to
            // host-level settings.
            Adaptor accountingAdaptor = ConnectorHostConfig.getAccountingAdaptor(adaptorKey);
            if (accountingAdaptor != null)
            {
                connectorAdaptorID = accountingAdaptor.connectorAdaptorID;

                //----------------------
                //prepare data utilities
                //----------------------

                Dictionary<string, Tuple<int, string>> routineExportTypes = getExportTypes(ConnectorHostConfig.localDataSourceLocation);

                // getExportTypes returns null only when its query fails. Otherwise it maps each
                // DataMappingName to its ID and label; the ID goes to the log row and the label to
                // the email. An exception inside getExportTypes, such as from a duplicate name, is
                // not caught here and escapes to the caller before anything is logged.
                if (routineExportTypes == null)
                {
                    body = "Unable to obtain export types from the database.";
                    MessageLogEvent.addMessage("Accounting Connector", "A data export was unable to be performed for the adaptor " + accountingAdaptor.connectorKey + ".", body, MessageLogEvent.ERROR);
                }
                else if (!routineExportTypes.ContainsKey(exportType))
                {
                    // Being listed in data_mapping is required but does not guarantee a handler.
                    // Names not matched by the branches below fall through to the eSD handler,
                    // which reports them as data that could not be retrieved.
                    body = "The data export type given '" + exportType + "' does not have functionality that can be run.";
                    MessageLogEvent.addMessage("Accounting Connector", "A data export was unable to be performed for the adaptor " + accountingAdaptor.connectorKey + ".", body, MessageLogEvent.ERROR);
                }
                else if (!accountingAdaptor.ecommerceSystems.ContainsKey(ecommerceSystemID))
                {
                    // The adaptor must have the target Ecommerce system configured. The chosen
                    // EcommerceSystem object supplies the server session and upload calls that the
                    // image, attachment and eSD handlers use.
                    body = "Unable to run the data export since the Ecommerce system has not been configured for the adaptor";
                    MessageLogEvent.addMessage("Accounting Connector", "The data export was unable to be performed for the adaptor " + accountingAdaptor.connectorKey + ".", body, MessageLogEvent.ERROR);
                }
                else
                {
                    // Defaults taken from the data_mapping row. Several branches below replace the
                    // ID with a fixed value, and the routine branch replaces the label with the
                    // routine's own label.
                    exportTypeID = routineExportTypes[exportType].Item1;
                    exportLabel = routineExportTypes[exportType].Item2;

                    EcommerceSystem ecommerceSystem = accountingAdaptor.ecommerceSystems[ecommerceSystemID];

                    // An exception from a handler leaves recordCount at -1, because each handler's
                    // result is assigned only after its call completes. The error text becomes the
                    // body, so it reaches both the log row and the email.
                    try
                    {

                        //-------------------
                        //handle image export
                        //-------------------

                        if (exportType == "productimage")
                        {
                            // The three image types share one fixed export type ID instead of
                            // their own data_mapping IDs, so their log rows carry the same ID. The
                            // record type passed along tells executeImageExport which images to
                            // fetch.
                            exportTypeID = 16;

                            recordCount = executeImageExport(accountingAdaptor, Convert.ToInt32(AdaptorDataMappingRoute.DataMappingRecordType.PRODUCT_IMAGE), ecommerceSystem, ecommerceSystemID, connectorESDDataSetID, dataTransferMode, dataExportFilePath);

                        }
                        else if (exportType == "exportcategoryimage")
                        {
                            exportTypeID = 16;

                            recordCount = executeImageExport(accountingAdaptor, Convert.ToInt32(AdaptorDataMappingRoute.DataMappingRecordType.EXPORT_CATEGORY_IMAGE), ecommerceSystem, ecommerceSystemID, connectorESDDataSetID, dataTransferMode, dataExportFilePath);

                        }
                        else if (exportType == "exportcategorytreeimage")
                        {
                            exportTypeID = 16;

                            recordCount = executeImageExport(accountingAdaptor, Convert.ToInt32(AdaptorDataMappingRoute.DataMappingRecordType.EXPORT_CATEGORY_TREE_IMAGE), ecommerceSystem, ecommerceSystemID, connectorESDDataSetID, dataTransferMode, dataExportFilePath);

                        }
                        else if (exportType == "productattachment")
                        {
                            // Attachment runs are logged under their own fixed ID; the handler
                            // returns the record count, or -1.
                            exportTypeID = 17;

                            recordCount = executeProductAttachmentExport(accountingAdaptor, ecommerceSystem, ecommerceSystemID, connectorESDDataSetID, dataTransferMode, dataExportFilePath);
                        }
                        else if (exportType == "document")
                        {
                            // Document export returns 0 on success and -1 on failure, so its log
                            // row never shows a record count above zero.
                            exportTypeID = 19;

                            recordCount = executeDocumentExport(accountingAdaptor);

                        }
                        else if (exportType == "adaptorroutine") //user defined routine
                        {
                            // Routine runs are logged with the routine tag and a fixed export type
                            // ID. The email shows the routine's own label instead of the
                            // data_mapping label.
                            AccountingAdaptorRoutine adaptorRoutine = null;
                            routineExportType = SCHEDULE_TYPE_ADAPTOR_ROUTINE;

                            //get user define routine export type ID (could be value import)
                            exportTypeID = 22;

                            // The routine is loaded from the local database only to obtain its
                            // label; the run itself goes through the adaptor by ID. If loading
                            // fails, recordCount stays -1 and the body explains why, with no
                            // message log entry written for this case.
                            if (AccountingAdaptorRoutine.loadAdaptorRoutine(adaptorRoutineID, ConnectorHostConfig.localDataSourceLocation, out adaptorRoutine))
                            {
                                exportLabel = adaptorRoutine.routineLabel;

                                // Returns the routine's own reported count, or -1 when it fails.
                                recordCount = executeAdaptorRoutine(accountingAdaptor, adaptorRoutineID);
                            }
                            else
                            {
                                body = "The routine was unable to be obtained for the adaptor.";
                            }

                        }
                        else //eSD handler
                        {
                            // Every type not handled above lands here. dataTransferMode is passed
                            // by reference because the handler rewrites it to complete mode
                            // whenever it did not use the pricing cache, so the log row records
                            // the mode that was actually used. The added, modified and deleted
                            // counts come back only from the cache step.
                            WebResult processResult = executeESDocumentExport(accountingAdaptor, ecommerceSystem, exportType, routineExportTypes[exportType], ref dataTransferMode, ecommerceSystemID, connectorESDDataSetID, dataExportFilePath, out recordsAdded, out recordsModified, out recordsDeleted);

                            // On success this holds the record count; on failure it holds
                            // WEB_RESULT_STATUS_FAIL. The recordCount > -1 test below is what
                            // decides success.
                            recordCount = processResult.resultStatus;
                            body = processResult.message;

                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception text is kept in the body so it reaches both the log table
                        // and the email, while the message log entry also names the adaptor.
                        body = "An error occurred while trying to run the '" + exportType + "' data export/routine. Technical Error: " + ex.Message;
                        MessageLogEvent.addMessage("Accounting Connector", "An error occurred while trying to run the '" + exportType + "' data export/routine for the adaptor " + accountingAdaptor.connectorKey + ".", "Technical Error: " + ex.Message, MessageLogEvent.ERROR);
                    }
                }
            }
            else
            {
                // Without an adaptor there is no connector ID, export type ID or label. The run is
                // still logged with zeros and can still be emailed.
                body = "An adaptor for the export could not be found.";
                MessageLogEvent.addMessage("Accounting Connector", "A data export was unable to be performed since no adaptor could not be found.", "", MessageLogEvent.ERROR);
            }

            //now perform other handlers such as logs, emails
            DateTime dataExportFinishDate = DateTime.Now;
            // The one success rule shared with logDataExport and sendOutEmailNotification: any
            // count of zero or more is success, and -1 is failure.
            exportSuccess = recordCount > -1;

            // The log row is written before any email for every outcome that reaches this point,
            // so an email failure never prevents logging.
            logDataExport(adaptorScheduleExportID, connectorAdaptorID, adaptorKey, exportTypeID, dataExportStartDate, dataExportFinishDate, recordCount, body, dataTransferMode, recordsAdded, recordsModified, recordsDeleted, ecommerceSystemID, adaptorRoutineID);

            // "Y" always emails, "FAIL_ONLY" emails only when recordCount is -1, and any other
            // value, including null, sends nothing. Example: FAIL_ONLY with a successful document
            // export, whose count is 0, sends nothing.
            if (sendEmailNotification == "Y" || ((sendEmailNotification == "FAIL_ONLY") && (!(recordCount > -1))))
            {
                sendOutEmailNotification(adaptorScheduleExportID, accountingAdaptor, routineExportType, exportLabel, dataExportStartDate, dataExportFinishDate, recordCount, body);
            }

            return exportSuccess;
        }


        /// <summary>
        /// Moves a schedule row's next start forward by one period. It reads NextStartDate and
        /// NextStartTime as text and joins them as "yyyy-MM-dd HH:mm:ss". The step is added to the
        /// stored next start rather than to the current time, so a schedule that has fallen behind
        /// moves forward one interval per run. Returns true only when exactly one row was read, the
        /// value parsed, and the update touched a row; each failure goes to the message log.
        /// </summary>
        private bool updateDataExportSchedule(int AdaptorScheduleExportID, string adaptorKey)
        {
            bool processedCorrectly = false;

            //----------------------
            //prepare SQL statements
            //----------------------

            dbResult recordResult = LocalDatabaseConnector.executeQuery("SELECT NextStartDate, NextStartTime, SchedulePeriod, SchedulePeriodInterval FROM adaptor_schedule_export WHERE AdaptorScheduleExport_id=" + AdaptorScheduleExportID.ToString(), ConnectorHostConfig.localDataSourceLocation);
            // Zero rows, or more than one, counts as a lookup failure, and the query's message is
            // logged.
            if (recordResult.result && recordResult.resultSet.Rows.Count == 1)
            {
                string nextStartDate = recordResult.resultSet.Rows[0]["NextStartDate"].ToString();
                string nextStartTime = recordResult.resultSet.Rows[0]["NextStartTime"].ToString();
                // Convert.ToInt32 throws on a null column value. That exception is not caught in
                // this method; it reaches Execute, which then skips the export.
                int schedulePeriodInterval = Convert.ToInt32(recordResult.resultSet.Rows[0]["SchedulePeriodInterval"]);
                DateTime datetimeOut;

                // Parsing uses the invariant culture and an exact pattern. A stored time without
                // seconds, such as 09:30, fails to parse and leaves the schedule unchanged.
                if (DateTime.TryParseExact(nextStartDate + " " + nextStartTime, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out datetimeOut))
                {
                    // Example: a next start of 09:30:00 with period MINUTE and interval 15 becomes
                    // 09:45:00, and with HOUR and interval 2 it becomes 11:30:00. DAY rolls the
                    // date forward and keeps the time. Any other period text matches no case, so
                    // the unchanged value is written back and the update still reports success.
                    switch (recordResult.resultSet.Rows[0]["SchedulePeriod"].ToString())
                    {
                        case "MINUTE":
                            datetimeOut = datetimeOut.AddMinutes(schedulePeriodInterval);
                            break;
                        case "HOUR":
                            datetimeOut = datetimeOut.AddHours(schedulePeriodInterval);
                            break;
                        case "DAY":
                            datetimeOut = datetimeOut.AddDays(schedulePeriodInterval);
                            break;
                    }

                    // The date and time are written back in the same two formats that were parsed
                    // above, so the next run can read them again.
                    dbResult resultUpdate = LocalDatabaseConnector.executeNonQuery("UPDATE adaptor_schedule_export SET NextStartDate='" + datetimeOut.ToString("yyyy-MM-dd") + "', NextStartTime='" + datetimeOut.ToString("HH:mm:ss") + "' WHERE AdaptorScheduleExport_id=" + AdaptorScheduleExportID.ToString(), ConnectorHostConfig.localDataSourceLocation);
                    // Success also requires at least one affected row, so an ID with no row at
                    // write time is reported as a failure.
                    if (resultUpdate.result && resultUpdate.rowsAffected > 0)
                    {
                        processedCorrectly = true;
                    }
                    else
                    {
                        MessageLogEvent.addMessage("Accounting Connector", "A scheduled data export was unable to have its next start date updated for the accounting system adaptor " + adaptorKey + ".", "Scheduled Export ID: " + AdaptorScheduleExportID.ToString() + " Technical Message: " + resultUpdate.message, MessageLogEvent.ERROR);
                    }
                }
                else
                {
                    MessageLogEvent.addMessage("Accounting Connector", "A scheduled data export was unable to have its next start date updated for the accounting system adaptor " + adaptorKey + ".", "Scheduled Export ID: " + AdaptorScheduleExportID.ToString() + " Technical Message: the date time could not correctly obtained.", MessageLogEvent.ERROR);
                }
            }
            else
            {
                MessageLogEvent.addMessage("Accounting Connector", "A scheduled data export was unable to have its next start date updated for the accounting system adaptor " + adaptorKey + ".", "Scheduled Export ID: " + AdaptorScheduleExportID.ToString() + " Technical Message: " + recordResult.message, MessageLogEvent.ERROR);
            }

            return processedCorrectly;
        }

        /// <summary>
        /// Inserts one adaptor_schedule_export_log row for a run. Success means recordCount is
        /// above -1; on failure the stored count is forced to 0, so the column never holds -1.
        /// Single quotes in the body and transfer mode are doubled so message text can contain
        /// apostrophes, and a null transfer mode is stored as an empty string. Returns true only
        /// when the insert reports at least one affected row; otherwise the database message goes
        /// to the message log.
        /// </summary>
        private bool logDataExport(int adaptorScheduleExportID, int connectorAdaptorID, string adaptorKey, int exportTypeID, DateTime startDate, DateTime finishDate, int recordCount, string body, string dataTransferMode, int recordsAdded, int recordsModified, int recordsDeleted, int ecommerceSystemID, int adaptorRoutineID)
        {
            bool processedCorrectly = false;
            string status = "FAILURE";

            if (recordCount > -1)
            {
                status = "SUCCESS";
            }
            else
            {
                recordCount = 0;
            }

            // Dates use the same "yyyy-MM-dd HH:mm:ss" text format as the schedule table. A
            // schedule ID of 0 from an unscheduled run is stored as 0, while a routine ID not
            // above zero becomes NULL.
            string logSQL = "INSERT INTO adaptor_schedule_export_log(Status, Body, RunDateTime, AdaptorScheduleExport_id, ConnectorAdaptor_id, ExportType_id, FinishDateTime, RecordCount, DataTransferMode, RecordsAdded, RecordsModified, RecordsDeleted, EcommerceSystem_id, AdaptorRoutine_id) VALUES('" + status + "','" + body.Replace("'", "''") + "','" + startDate.ToString("yyyy-MM-dd HH:mm:ss") + "'," + adaptorScheduleExportID.ToString() + "," + connectorAdaptorID.ToString() + "," + exportTypeID.ToString() + ",'" + finishDate.ToString("yyyy-MM-dd HH:mm:ss") + "'," + recordCount.ToString() + ",'" + (dataTransferMode ?? "").Replace("'", "''") + "'," + recordsAdded.ToString() + "," + recordsModified.ToString() + "," + recordsDeleted.ToString() + "," + ecommerceSystemID.ToString() + "," + (adaptorRoutineID > 0 ? adaptorRoutineID.ToString() : "NULL") + ")";
            dbResult result = LocalDatabaseConnector.executeNonQuery(logSQL, ConnectorHostConfig.localDataSourceLocation);
            if (result.result && result.rowsAffected > 0)
            {
                processedCorrectly = true;
            }
            else
            {
                MessageLogEvent.addMessage("Accounting Connector", "A data export could not be logged for the accounting adaptor: " + adaptorKey + ".", "Scheduled Export ID: " + adaptorScheduleExportID.ToString() + " Technical Message: " + result.message, MessageLogEvent.ERROR);
            }

            return processedCorrectly;
        }

        /// <summary>
        /// Builds and sends an HTML summary of one run. Settings come first from the host's
        /// connector properties and are then replaced by the adaptor's own settings whenever an
        /// adaptor was found. The SSL flag is the exception: it is read only from the host
        /// properties. Returns true only after SmtpClient.Send returns; a blank recipient setting
        /// or any exception inside the try is written to the message log instead.
        /// </summary>
        private  bool sendOutEmailNotification(int adaptorScheduleExportID, Adaptor adaptor, string routineExportType, string routineExportLabel, DateTime startDate, DateTime finishDate, int recordCount, string body)
        {
            bool emailSent = false;

            //options
            string connectorSMTP = adaptor != null ? adaptor.adaptorName : "Not Found";
            // These property lookups run outside the try below, so a failure while reading them is
            // not handled in this method and goes back to executeDataExport.
            string emailSMTP = ConnectorHostConfig.connectorProperties["EmailSMTP"];
            string emailSMTPUser = ConnectorHostConfig.connectorProperties["EmailSMTPUser"];
            string emailSMTPPass = ConnectorHostConfig.connectorProperties["EmailSMTPPass"];
            string emailSMTPEnableSSL = ConnectorHostConfig.connectorProperties["EmailSMTPEnableSSL"];
            string emailSMTPPort = ConnectorHostConfig.connectorProperties["EmailSMTPPort"];
            string emailSMTPTimeoutSeconds = ConnectorHostConfig.connectorProperties["EmailSMTPTimeoutSeconds"];
            string fromAddress = ConnectorHostConfig.connectorProperties["EmailFromAddress"];
            string toAddress = ConnectorHostConfig.connectorProperties["EmailToAddress"];
            string subjectPrefix = ConnectorHostConfig.connectorProperties["EmailSubjectPrefix"];

            // Opening and closing wrapper of the HTML message; the result rows are placed between
            // them as table rows.
            string emailBody1 = "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\"><html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /><style>body{font-family: arial; font-size: 12px;}</style></head><body style=\"margin: 0;padding: 0; background-color: #ececec; font-family: arial; font-size: 12px; text-align: justify;\"><table align=\"center\" style=\"background-color: #ffffff;\">";
            string emailBody2 = "</table></body></html>";
            string emailBodyContent = "";
            string resultTextStatus = "<span style=\"color:red\">FAILURE</span>";
            string resultSubjectStatus = "FAILED";

            // Same success rule as the log row. A failed run shows 0 records processed in the
            // email rather than -1.
            if (recordCount > -1)
            {
                resultTextStatus = "<span style=\"color:green\">SUCCESS</span>";
                resultSubjectStatus = "SUCCESS";
            }
            else
            {
                recordCount = 0;
            }

            // Label used in the subject, the message log entries and the row heading, reading
            // either "Routine" or "Data Export".
            string EXPORT_TYPE_LABEL = "Data Export";
            if (routineExportType == SCHEDULE_TYPE_ADAPTOR_ROUTINE)
            {
                EXPORT_TYPE_LABEL = "Routine";
            }

            //try to override the options with any new ones
            try
            {
                //can override options if adaptor can be found
                if (adaptor != null)
                {
                    // Each setting is replaced outright when an adaptor exists, even by an empty
                    // value; host values are used only for a null adaptor. connectorSMTP already
                    // holds the adaptor name, or "Not Found" when there is none.
                    toAddress = adaptor.emailToAddress;
                    emailSMTP = adaptor.emailSMTP;
                    emailSMTPUser = adaptor.emailSMTPUser;
                    emailSMTPPass = adaptor.emailSMTPPass;
                    fromAddress = adaptor.emailFromAddress;
                    emailSMTPPort = adaptor.emailSMTPPort;
                    emailSMTPTimeoutSeconds = adaptor.emailSMTPTimeoutSeconds;
                    subjectPrefix = adaptor.emailSubjectPrefix;
                }

                // Logged at debug level before sending, so the chosen server and addresses are
                // visible even if sending then fails.
                MessageLogEvent.addMessage("Accounting Connector", "Attempting to send out an email notification for a scheduled " + EXPORT_TYPE_LABEL.ToLower() + "", "SMTP: " + emailSMTP + " From Address: " + fromAddress + " To Email Address(s): " + toAddress + " accounting adaptor: " + connectorSMTP + " Scheduled Export ID: " + adaptorScheduleExportID.ToString(), MessageLogEvent.DEBUG);

                // A blank recipient setting is logged as an error and nothing is sent.
                if (!String.IsNullOrWhiteSpace(toAddress))
                {
                    // Recipients are comma separated, and empty entries are dropped. A value made
                    // only of commas passes the blank check but yields no entries; indexing the
                    // first entry then throws, and the catch below logs it.
                    string[] emailToAddresses = toAddress.Split(new string[]{","}, StringSplitOptions.RemoveEmptyEntries); //multiple addresses

                    SmtpClient smtpClient = new SmtpClient(emailSMTP);
                    // The first address goes to the MailMessage constructor and the rest are added
                    // in order.
                    MailMessage mailMessage = new MailMessage(fromAddress, emailToAddresses[0]);

                    for (int i = 1; i < emailToAddresses.Length; i++)
                    {
                        mailMessage.To.Add(emailToAddresses[i]);
                    }

                    // Credentials are set when either the user or the password is non-blank. With
                    // both blank, the client keeps its default credential behaviour.
                    if (!(String.IsNullOrWhiteSpace(emailSMTPUser) && String.IsNullOrWhiteSpace(emailSMTPPass)))
                    {
                        NetworkCredential SMTPUserInfo = new NetworkCredential(emailSMTPUser, emailSMTPPass);
                        smtpClient.UseDefaultCredentials = false;
                        smtpClient.Credentials = SMTPUserInfo;
                    }

                    // SSL is on only for the exact value "Y".
                    smtpClient.EnableSsl = (emailSMTPEnableSSL == "Y");

                    //attempt to set port
                    if (!String.IsNullOrWhiteSpace(emailSMTPPort))
                    {
                        try
                        {
                            // A port that does not convert to a number is ignored, and the client
                            // keeps the port it started with.
                            smtpClient.Port = Convert.ToInt32(emailSMTPPort);
                        }
                        catch
                        {
                            //do nothing
                        }
                    }

                    //timeout
                    try
                    {
                        // The setting is in seconds, while SmtpClient.Timeout takes milliseconds,
                        // so "30" becomes 30000. A value that throws on conversion falls back to
                        // 20000 ms, which is twenty seconds.
                        smtpClient.Timeout = Convert.ToInt32(emailSMTPTimeoutSeconds) * 1000;
                    }
                    catch
                    {
                        smtpClient.Timeout = 20000;
                    }

                    // One table row per fact: adaptor name, export or routine label, coloured
                    // status, start and finish in dd/MM/yyyy HH:mm:ss, record count and the run's
                    // message. The message body is inserted into the HTML as it is.
                    emailBodyContent = "<tr><td colspan=\"2\">Below are the results of the scheduled " + EXPORT_TYPE_LABEL.ToLower() + " being run for the adaptor within the Accounting Connector.<br/><br/></td></tr><tr><td align=\"right\" style=\"width:150px\"><b>Adaptor:</b></td><td>" + connectorSMTP + "</td></tr><tr><td align=\"right\"><b>" + EXPORT_TYPE_LABEL + ":</b></td><td>" + routineExportLabel + "</td></tr><tr><td align=\"right\"><b>Status:</b></td><td>" + resultTextStatus + "</td></tr><tr><td align=\"right\"><b>Start Date Time:</b></td><td>" + startDate.ToString("dd/MM/yyyy HH:mm:ss") + "</td></tr><tr><td align=\"right\"><b>Finish Date Time:</b></td><td>" + finishDate.ToString("dd/MM/yyyy HH:mm:ss") + "</td></tr><tr><td align=\"right\"><b>Records Processed:</b></td><td>" + recordCount.ToString() + "</td></tr><tr><td align=\"right\" valign=\"top\"><b>Message:</b></td><td>" + body + "</td></tr>";

                    // Example: with prefix "[Connector] ", a successful run labelled "Products"
                    // for adaptor "Main" gives "[Connector] SUCCESS scheduled Products data export
                    // for Main adaptor". A failed routine reads "FAILED scheduled ... routine for
                    // ... adaptor".
                    mailMessage.Subject = subjectPrefix + resultSubjectStatus + " scheduled " + routineExportLabel + " " + EXPORT_TYPE_LABEL.ToLower() + " for " + connectorSMTP + " adaptor";
                    mailMessage.Body = emailBody1 + emailBodyContent + emailBody2;
                    mailMessage.IsBodyHtml = true;

                    // Send blocks until the server accepts the message or the timeout set above
                    // passes. An exception here skips the success flag and the "sent" log entry.
                    smtpClient.Send(mailMessage);

                    emailSent = true;

                    MessageLogEvent.addMessage("Accounting Connector", "Email notification for a scheduled " + EXPORT_TYPE_LABEL.ToLower() + " has been sent out", " accounting adaptor: " + connectorSMTP + " Scheduled Export ID: " + adaptorScheduleExportID.ToString(), MessageLogEvent.DEBUG);

                }
                else
                {
                    MessageLogEvent.addMessage("Accounting Connector", "A email notication for a scheduled " + EXPORT_TYPE_LABEL.ToLower() + " could not be sent out for the accounting adaptor: " + connectorSMTP + ".", "Scheduled Export ID: " + adaptorScheduleExportID.ToString() + " Technical Message: The Sender's \"To Email Address\" is empty.", MessageLogEvent.ERROR);
                }
            }
            catch (Exception ex)
            {
                MessageLogEvent.addMessage("Accounting Connector", "A email notication for a scheduled " + EXPORT_TYPE_LABEL.ToLower() + " could not be sent out for the accounting adaptor: " + connectorSMTP + ".", "Scheduled Export ID: " + adaptorScheduleExportID.ToString() + " Technical Message: " + ex.Message, MessageLogEvent.ERROR);
            }

            return emailSent;
        }


        /// <summary>
        /// Performs exporting of images, due to the special handling, large bandwidth usage and reduced json compression.
        /// </summary>
        /// <param name="adaptor"></param>
        /// <param name="recordType"></param>
        /// <param name="ecommerceSystem"></param>
        /// <returns></returns>
        private int executeImageExport(Adaptor adaptor, int recordType, EcommerceSystem ecommerceSystem, int ecommerceSystemID, int connectorESDDataSetID, string dataTransferMode, string dataExportFilePath)
        {
            // Follows the shared outcome rule: recordCount is filled only on success and is
            // replaced by -1 at the end otherwise, so every unsuccessful path below returns -1.
            bool exportSuccessful = false;
            int recordCount = 0;

            string exportFilePrefix = "";
            string mappingName = "";

            // Placeholder that stands when recordType matches none of the three cases. It has
            // status RESULT_ERROR_UNKNOWN and an empty record array, and that status is what the
            // check below then tests.
            ESDocumentImage exportESDImage = new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, "", new ESDRecordImage[0], new Dictionary<string, string>());

            string exportType = "";

            // The record type picks the routed image query, the file prefix used for ESD uploads,
            // and the word used in log messages, such as "category tree".
            switch (recordType)
            {
                //product images
                case (int)AdaptorDataMappingRoute.DataMappingRecordType.PRODUCT_IMAGE:
                    exportESDImage = AdaptorDataMappingRoute.getRoutedDataExportProductImages(adaptor);
                    exportFilePrefix = "productimage";
                    exportType = "product";
                    break;
                //category images
                case (int)AdaptorDataMappingRoute.DataMappingRecordType.EXPORT_CATEGORY_IMAGE:
                    exportESDImage = AdaptorDataMappingRoute.getRoutedDataExportCategoryImages(adaptor);
                    exportFilePrefix = "exportcategoryimage";
                    exportType = "category";
                    break;
                //category tree images
                case (int)AdaptorDataMappingRoute.DataMappingRecordType.EXPORT_CATEGORY_TREE_IMAGE:
                    exportESDImage = AdaptorDataMappingRoute.getRoutedDataExportCategoryTreeImages(adaptor);
                    exportFilePrefix = "exportcategorytreeimage";
                    exportType = "category tree";
                    break;
            }

            MessageLogEvent.addMessage("Accounting Connector", "Attempting to export " + exportType + " images to the Ecommerce system.", "Adaptor key: " + adaptor.connectorKey, MessageLogEvent.DEBUG);

            // Images are fetched from the data source before any connection to the Ecommerce
            // system is made, so a retrieval failure never opens a server session.
            if (exportESDImage.resultStatus == WebResultConstants.RESULT_SUCCESS)
            {
                // checkCreateServerSession runs before either upload path. If it fails, nothing is
                // uploaded and -1 is returned.
                WebResultHTTPResponse serverSessionResult = ecommerceSystem.checkCreateServerSession();
                if (serverSessionResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                {
                    MessageLogEvent.addMessage("Accounting Connector", "A connection has been set to the Ecommerce system to begin exporting " + exportType + " images.", "Adaptor key: " + adaptor.connectorKey + " " + serverSessionResult.message, MessageLogEvent.DEBUG);

                    // ESD data set and ESD JSON file targets take the whole document through
                    // uploadESDocument, together with the data set ID, transfer mode and file
                    // path. On that path the count reported is the length of the fetched record
                    // array. Other targets use the per-image-type upload methods below.
                    if (ecommerceSystemID == EcommerceSystem.ECOMMERCE_SYSTEM_ID_ESD_DATA_SET || ecommerceSystemID == EcommerceSystem.ECOMMERCE_SYSTEM_ID_ESD_JSON_FILE)
                    {
                        WebResultHTTPResponse exportResult = ecommerceSystem.uploadESDocument(adaptor, exportESDImage, DATA_EXPORT_SERVER_TIMEOUT_DEFAULT_SECONDS, exportESDImage.dataRecords.Length, exportFilePrefix, false, connectorESDDataSetID, dataTransferMode, dataExportFilePath);
                        if (exportResult.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                        {
                            recordCount = exportESDImage.dataRecords.Length;
                            exportSuccessful = true;

                            MessageLogEvent.addMessage("Accounting Connector", exportResult.message, "Adaptor Name: " + adaptor.adaptorName, MessageLogEvent.INFO);
                        }
                        else
                        {
                            MessageLogEvent.addMessage("Accounting Connector", exportResult.message, "Adaptor Name: " + adaptor.adaptorName + " Error: " + exportResult.message, MessageLogEvent.ERROR);
                        }
                    }
                    else
                    {
                        WebResultHTTPResponse exportResult = null;

                        //check if cache exists if required
                        if (dataTransferMode == WebResultConstants.ESD_DATA_MODE_INCREMENT || dataTransferMode == WebResultConstants.ESD_DATA_MODE_INCREMENT_IF_AVAILABLE)
                        {
                            MessageLogEvent.addMessage("Accounting Connector", "Checking database cache exists for adaptor.", "Adaptor Name: " + adaptor.adaptorName + " Export: " + exportType, MessageLogEvent.DEBUG);

                            WebResult checkDatabaseExists = AdaptorESDCacher.checkCreateAdaptorCacheDatabase(adaptor.connectorAdaptorID, ecommerceSystemID);
                            if (checkDatabaseExists.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                MessageLogEvent.addMessage("Accounting Connector", "Database cache exists for adaptor.", "Adaptor Name: " + adaptor.adaptorName + " Export: " + exportType, MessageLogEvent.DEBUG);

                            }
                            else
                            {
                                MessageLogEvent.addMessage("Accounting Connector", "Unable to cache export data for the adaptor, instead exporting full data set. Error: " + checkDatabaseExists.message, "Adaptor Name: " + adaptor.adaptorName + " Export: " + exportType, MessageLogEvent.ERROR);
                                dataTransferMode = WebResultConstants.ESD_DATA_MODE_COMPLETE;
                            }
                        }


                        // Same three record types as the fetch switch. An unmatched type leaves
                        // exportResult null, which the null check below treats as a failure.
                        switch (recordType)
                        {
                            //product images
                            case (int)AdaptorDataMappingRoute.DataMappingRecordType.PRODUCT_IMAGE:
                                exportResult = ecommerceSystem.uploadProductImagesToServer(adaptor, exportESDImage, adaptor.connectorKey, dataTransferMode);
                                break;
                            //category images
                            case (int)AdaptorDataMappingRoute.DataMappingRecordType.EXPORT_CATEGORY_IMAGE:
                                exportResult = ecommerceSystem.uploadCategoryImagesToServer(adaptor, exportESDImage, adaptor.connectorKey, dataTransferMode);
                                break;
                            //category tree images
                            case (int)AdaptorDataMappingRoute.DataMappingRecordType.EXPORT_CATEGORY_TREE_IMAGE:
                                exportResult = ecommerceSystem.uploadCategoryTreeImagesToServer(adaptor, exportESDImage, adaptor.connectorKey, dataTransferMode);
                                break;
                        }

                        // On this path the count comes from the server's totalDataRecords, not
                        // from the local array length. A failure adds no message here, and the
                        // method still returns -1.
                        if (exportResult != null && exportResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                        {
                            recordCount = exportResult.totalDataRecords;
                            exportSuccessful = true;
                        }
                        else
                        {
                            //do nothing, error message created within the respective method
                        }
                    }

                }
                else
                {
                    MessageLogEvent.addMessage("Accounting Connector", "Unable to export " + exportType + " images to the Ecommerce system due to a connection issue, please check that you can connect to the Ecommerce system.", "Adaptor key: " + adaptor.connectorKey + " Error: " + serverSessionResult.message, MessageLogEvent.ERROR);

                }
            }
            else
            {
                MessageLogEvent.addMessage("Accounting Connector", "Unable to export " + exportType + " images to the Ecommerce system due to being unable to retrieve " + exportType + " images from the data source.", "Adaptor key: " + adaptor.connectorKey + " Error: " + exportESDImage.message, MessageLogEvent.ERROR);
            }

            // Collapses every unsuccessful path to -1, so executeDataExport can apply its single
            // success rule.
            if (!exportSuccessful)
            {
                recordCount = -1;
            }

            return recordCount;
        }

        /// <summary>
        /// Same shape as executeImageExport, applied to product attachments. It fetches from the
        /// accounting source, opens a server session, then uploads either as one ESD document for
        /// ESD data set and JSON file targets, or through uploadProductAttachmentsToServer for
        /// others. No cache database check is made, so the transfer mode is passed through
        /// unchanged. Returns the record count, or -1 on any failure.
        /// </summary>
        private int executeProductAttachmentExport(Adaptor adaptor, EcommerceSystem ecommerceSystem, int ecommerceSystemID, int connectorESDDataSetID, string dataTransferMode, string dataExportFilePath)
        {
            bool exportSuccessful = false;
            int recordCount = 0;

            ESDocumentAttachment exportESDAttachment = AdaptorDataMappingRoute.getRoutedDataExportProductAttachments(adaptor);

            MessageLogEvent.addMessage("Accounting Connector", "Attempting to export product attachments to the Ecommerce system.", "Adaptor key: " + adaptor.connectorKey, MessageLogEvent.DEBUG);

            if (exportESDAttachment.resultStatus == WebResultConstants.RESULT_SUCCESS)
            {
                WebResultHTTPResponse serverSessionResult = ecommerceSystem.checkCreateServerSession();
                if (serverSessionResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                {
                    MessageLogEvent.addMessage("Accounting Connector", "A connection has been set to the Ecommerce system to begin exporting product attachments.", "Adaptor key: " + adaptor.connectorKey + " " + serverSessionResult.message, MessageLogEvent.DEBUG);

                    if (ecommerceSystemID == EcommerceSystem.ECOMMERCE_SYSTEM_ID_ESD_DATA_SET || ecommerceSystemID == EcommerceSystem.ECOMMERCE_SYSTEM_ID_ESD_JSON_FILE)
                    {
                        // The record count here is the length of the fetched array; the other
                        // branch takes it from the server's reported total.
                        WebResultHTTPResponse exportResult = ecommerceSystem.uploadESDocument(adaptor, exportESDAttachment, DATA_EXPORT_SERVER_TIMEOUT_DEFAULT_SECONDS, exportESDAttachment.dataRecords.Length, "productattachment", false, connectorESDDataSetID, dataTransferMode, dataExportFilePath);
                        if (exportResult.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                        {
                            recordCount = exportESDAttachment.dataRecords.Length;
                            exportSuccessful = true;

                            MessageLogEvent.addMessage("Accounting Connector", exportResult.message, "Adaptor Name: " + adaptor.adaptorName, MessageLogEvent.INFO);
                        }
                        else
                        {
                            MessageLogEvent.addMessage("Accounting Connector", exportResult.message, "Adaptor Name: " + adaptor.adaptorName + " Error: " + exportResult.message, MessageLogEvent.ERROR);
                        }
                    }
                    else
                    {
                        // A failed result on this path adds no message log entry in this method;
                        // the run is still reported as failed through the -1 return.
                        WebResultHTTPResponse exportResult = ecommerceSystem.uploadProductAttachmentsToServer(adaptor, exportESDAttachment, adaptor.connectorKey, dataTransferMode);
                        if (exportResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                        {
                            recordCount = exportResult.totalDataRecords;
                            exportSuccessful = true;
                        }
                    }

                }
                else
                {
                    MessageLogEvent.addMessage("Accounting Connector", "Unable to export product attachments to the online ordering system due to a connection issue, please check that you can connect to the Ecommerce system.", "Adaptor key: " + adaptor.connectorKey + " Error: " + serverSessionResult.message, MessageLogEvent.ERROR);
                }
            }
            else
            {
                MessageLogEvent.addMessage("Accounting Connector", "Unable to export product attachments to the Ecommerce system due to being unable to retrieve product attachments from the accounting system.", "Adaptor key: " + adaptor.connectorKey + " Error: " + exportESDAttachment.message, MessageLogEvent.ERROR);
            }

            // Collapses every unsuccessful path to -1 for executeDataExport.
            if (!exportSuccessful)
            {
                recordCount = -1;
            }

            return recordCount;
        }

        /// <summary>
        /// Exports one eSD document type. It checks the server session, optionally prepares the
        /// pricing cache, and fetches the routed document for exportType. It then uploads the
        /// document or, for an unchanged incremental pricing export, skips the upload. On success,
        /// resultStatus holds the record count and message holds a fixed success text; on failure,
        /// resultStatus is WEB_RESULT_STATUS_FAIL and message explains which step failed.
        /// dataTransferMode is rewritten to complete mode whenever the cache was not used.
        /// </summary>
        private WebResult executeESDocumentExport(Adaptor adaptor, EcommerceSystem ecommerceSystem, string exportType, Tuple<int, string> exportTypeData, ref string dataTransferMode, int ecommerceSystemID, int connectorESDDataSetID, string dataExportFilePath, out int recordsAdded, out int recordsModified, out int recordsRemoved)
        {
            WebResult result = new WebResult();
            result.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
            result.message = "";

            bool exportSuccessful = false;
            int recordCount = 0;

            // Copied from the fetched document's resultStatus in each switch case; it stays at
            // RESULT_ERROR_UNKNOWN when exportType matches no case.
            int status = WebResultConstants.RESULT_ERROR_UNKNOWN;
            int recordProcessCount = 0;

            // Holds the fetched document as an object, so one upload call serves every case. It
            // stays null for an unknown type or a failed fetch, and the check after the switch
            // treats that as a retrieval failure.
            object exportESD = null;
            int adaptorESDocumentCacheID = 0;
            // Seconds allowed for the upload. It starts at the class default, and the switch
            // raises it for heavier record types.
            int httpServerTimeout = DATA_EXPORT_SERVER_TIMEOUT_DEFAULT_SECONDS;

            // useCacheData turns on only for the two pricing types in an incremental mode with a
            // working cache database, and turns off again if caching the fetched records fails.
            // acknowledgeCache starts true, so the upload is skipped only when a cache step sets
            // it to false.
            bool useCacheData = false;
            bool acknowledgeCache = true;

            recordsAdded = 0;
            recordsModified = 0;
            recordsRemoved = 0;

            // Set only for customer account contracts whose configs say hasPricing is exactly
            // "true"; it is passed to both upload overloads.
            bool hasPrice = false;

            string recordTypeLabel = exportTypeData.Item2;

            MessageLogEvent.addMessage("Accounting Connector", "Attempting to export " + exportType + " to the Ecommerce system.", "Adaptor key: " + adaptor.connectorKey, MessageLogEvent.DEBUG);

            WebResultHTTPResponse serverSessionResult = ecommerceSystem.checkCreateServerSession();
            if (serverSessionResult.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
            {
                MessageLogEvent.addMessage("Accounting Connector", "A connection has been set to the Ecommerce system to begin exporting " + recordTypeLabel + ".", "Adaptor key: " + adaptor.connectorKey + " " + serverSessionResult.message + " Data Transfer Mode: " + dataTransferMode, MessageLogEvent.DEBUG);

                try
                {
                    // Only productpricing and productaccountpricing use the cache. For any other
                    // type, or when the cache database cannot be created, useCacheData stays false
                    // and the mode is forced to complete at the end.
                    if ((dataTransferMode == WebResultConstants.ESD_DATA_MODE_INCREMENT || dataTransferMode == WebResultConstants.ESD_DATA_MODE_INCREMENT_IF_AVAILABLE) && (exportType == "productaccountpricing" || exportType == "productpricing"))
                    {
                        MessageLogEvent.addMessage("Accounting Connector", "Checking database cache exists for adaptor.", "Adaptor Name: " + adaptor.adaptorName + " Export: " + recordTypeLabel, MessageLogEvent.DEBUG);

                        WebResult checkDatabaseExists = AdaptorESDCacher.checkCreateAdaptorCacheDatabase(adaptor.connectorAdaptorID, ecommerceSystemID);
                        if (checkDatabaseExists.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                        {
                            useCacheData = true;

                            MessageLogEvent.addMessage("Accounting Connector", "Database cache exists for adaptor.", "Adaptor Name: " + adaptor.adaptorName + " Export: " + recordTypeLabel, MessageLogEvent.DEBUG);

                        }
                        else
                        {
                            MessageLogEvent.addMessage("Accounting Connector", "Unable to cache export data for the adaptor, instead exporting full data set. Error: " + checkDatabaseExists.message, "Adaptor Name: " + adaptor.adaptorName + " Export: " + recordTypeLabel, MessageLogEvent.ERROR);
                        }
                    }

                    // Each case follows one pattern. It fetches the routed document and copies its
                    // status and message. On success it records the array length as both
                    // recordProcessCount and the document's totalDataRecords, then stores the
                    // document in exportESD. Cases differ only in the timeout they set and in the
                    // two pricing caches. An exportType with no case does nothing here.
                    switch (exportType)
                    {
                        //Inventory
                        case "inventory":
                            ESDocumentProduct esdProduct = AdaptorDataMappingRoute.getRoutedDataExportProducts(adaptor);
                            status = esdProduct.resultStatus;
                            result.message = esdProduct.message;

                            if (esdProduct.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdProduct.dataRecords.Length;
                                esdProduct.totalDataRecords = recordProcessCount;
                                exportESD = esdProduct;

                                // Timeouts by type: inventory and customer accounts use 900
                                // seconds; categories and account addresses 300; warehouses,
                                // attributes and contracts 600; maker models 1200. The three price
                                // types, maker model mappings and priced contracts use 2100, and
                                // every other case keeps the 200 second default.
                                httpServerTimeout = 900;
                            }
                            break;
                        //Taxcode
                        case "taxcode":
                            ESDocumentTaxcode esdTaxcode = AdaptorDataMappingRoute.getRoutedDataExportTaxcodes(adaptor);
                            status = esdTaxcode.resultStatus;
                            result.message = esdTaxcode.message;

                            if (esdTaxcode.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdTaxcode.dataRecords.Length;
                                esdTaxcode.totalDataRecords = recordProcessCount;
                                exportESD = esdTaxcode;
                            }
                            break;
                        //PriceLevels
                        case "pricelevel":
                            ESDocumentPriceLevel esdPriceLevel = AdaptorDataMappingRoute.getRoutedDataExportPriceLevels(adaptor);
                            status = esdPriceLevel.resultStatus;
                            result.message = esdPriceLevel.message;

                            if (esdPriceLevel.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdPriceLevel.dataRecords.Length;
                                esdPriceLevel.totalDataRecords = recordProcessCount;
                                exportESD = esdPriceLevel;
                            }
                            break;
                        //Product Pricing (Price Levels)
                        case "productpricing":
                            // When the cache is active, price level pricing passes through
                            // cacheProductPriceLevelPrice. The cacher returns a document through
                            // the out parameter, along with the added, modified and removed
                            // counts.
                            ESDocumentPrice esdProductPricing = AdaptorDataMappingRoute.getRoutedDataExportProductPriceLevelPricing(adaptor);
                            status = esdProductPricing.resultStatus;
                            result.message = esdProductPricing.message;

                            if (esdProductPricing.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdProductPricing.dataRecords.Length;
                                esdProductPricing.totalDataRecords = recordProcessCount;
                                exportESD = esdProductPricing;

                                if (useCacheData == true)
                                {
                                    MessageLogEvent.addMessage("Accounting Connector", "Attempting to cache data export.", "Adaptor Name: " + adaptor.adaptorName + " Export: " + recordTypeLabel + " Pre cache records: " + recordProcessCount.ToString(), MessageLogEvent.DEBUG);

                                    // The cache slot is keyed by the record type's numeric value.
                                    // The same ID is used later to mark that slot clean after a
                                    // send.
                                    adaptorESDocumentCacheID = Convert.ToInt32(AdaptorDataMappingRoute.DataMappingRecordType.PRODUCT_PRICE_LEVEL_PRICING);
                                    WebResult cacheExportResult = AdaptorESDCacher.cacheProductPriceLevelPrice(adaptor.connectorAdaptorID, ecommerceSystemID, esdProductPricing, adaptorESDocumentCacheID, out esdProductPricing, out recordsAdded, out recordsModified, out recordsRemoved);
                                    if (cacheExportResult.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                                    {
                                        recordProcessCount = esdProductPricing.dataRecords.Length;
                                        // For price level pricing, the send can be skipped only
                                        // when the cacher's document has no records. With one or
                                        // more records, acknowledgeCache stays true and the data
                                        // is uploaded.
                                        acknowledgeCache = (esdProductPricing.dataRecords.Length > 0);

                                        MessageLogEvent.addMessage("Accounting Connector", "Data export has been cached.", "Adaptor Name: " + adaptor.adaptorName + " Export: " + recordTypeLabel + " Post cache records: " + recordProcessCount.ToString(), MessageLogEvent.DEBUG);

                                    }
                                    else
                                    {
                                        // If caching fails, the export continues without the
                                        // cache. Turning useCacheData off also stops the cache
                                        // being marked clean and forces complete mode at the end.
                                        useCacheData = false;

                                        MessageLogEvent.addMessage("Accounting Connector", "Unable to process and cache export data for the adaptor, instead exporting full data set. Error: " + cacheExportResult.message, "Adaptor Name: " + adaptor.adaptorName + " Export: " + recordTypeLabel, MessageLogEvent.ERROR);
                                    }
                                }

                                httpServerTimeout = 2100;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Customer Account
                        case "useraccount":
                            ESDocumentCustomerAccount esdCustomerAccount = AdaptorDataMappingRoute.getRoutedDataExportCustomerAccounts(adaptor);
                            status = esdCustomerAccount.resultStatus;
                            result.message = esdCustomerAccount.message;

                            if (esdCustomerAccount.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdCustomerAccount.dataRecords.Length;
                                esdCustomerAccount.totalDataRecords = recordProcessCount;
                                exportESD = esdCustomerAccount;

                                httpServerTimeout = 900;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Category
                        case "category":
                            ESDocumentCategory esdCategory = AdaptorDataMappingRoute.getRoutedDataExportCategories(adaptor);
                            status = esdCategory.resultStatus;
                            result.message = esdCategory.message;

                            if (esdCategory.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdCategory.dataRecords.Length;
                                esdCategory.totalDataRecords = recordProcessCount;
                                exportESD = esdCategory;

                                httpServerTimeout = 300;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Flag
                        case "productflag":
                            ESDocumentFlag esdFlag = AdaptorDataMappingRoute.getRoutedDataExportFlags(adaptor);
                            status = esdFlag.resultStatus;
                            result.message = esdFlag.message;

                            if (esdFlag.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdFlag.dataRecords.Length;
                                esdFlag.totalDataRecords = recordProcessCount;
                                exportESD = esdFlag;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Kit
                        case "productkit":
                            ESDocumentKit esdKit = AdaptorDataMappingRoute.getRoutedDataExportKits(adaptor);
                            status = esdKit.resultStatus;
                            result.message = esdKit.message;

                            if (esdKit.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdKit.dataRecords.Length;
                                esdKit.totalDataRecords = recordProcessCount;
                                exportESD = esdKit;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Stock Quantity
                        case "productstock":
                            // Unlike the other cases, this fetch takes two more arguments, null
                            // and "Y", which are passed as they stand.
                            ESDocumentStockQuantity esdStockQuantity = AdaptorDataMappingRoute.getRoutedDataExportStockQuantities(adaptor, null, "Y");
                            status = esdStockQuantity.resultStatus;
                            result.message = esdStockQuantity.message;

                            if (esdStockQuantity.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdStockQuantity.dataRecords.Length;
                                esdStockQuantity.totalDataRecords = recordProcessCount;
                                exportESD = esdStockQuantity;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Sales Rep
                        case "salesrep":
                            ESDocumentSalesRep esdSalesRep = AdaptorDataMappingRoute.getRoutedDataExportSalesReps(adaptor);
                            status = esdSalesRep.resultStatus;
                            result.message = esdSalesRep.message;

                            if (esdSalesRep.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdSalesRep.dataRecords.Length;
                                esdSalesRep.totalDataRecords = recordProcessCount;
                                exportESD = esdSalesRep;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Customer Account Address
                        case "accountaddress":
                            ESDocumentCustomerAccountAddress esdCustomerAccountAddress = AdaptorDataMappingRoute.getRoutedDataExportCustomerAccountAddresses(adaptor);
                            status = esdCustomerAccountAddress.resultStatus;
                            result.message = esdCustomerAccountAddress.message;

                            if (esdCustomerAccountAddress.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdCustomerAccountAddress.dataRecords.Length;
                                esdCustomerAccountAddress.totalDataRecords = recordProcessCount;
                                exportESD = esdCustomerAccountAddress;

                                httpServerTimeout = 300;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Customer Account Contact
                        case "exportcustomeraccountcontact":
                            ESDocumentCustomerAccountContact esdCustomerAccountContact = AdaptorDataMappingRoute.getRoutedDataExportCustomerAccountContacts(adaptor);
                            status = esdCustomerAccountContact.resultStatus;
                            result.message = esdCustomerAccountContact.message;

                            if (esdCustomerAccountContact.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdCustomerAccountContact.dataRecords.Length;
                                esdCustomerAccountContact.totalDataRecords = recordProcessCount;
                                exportESD = esdCustomerAccountContact;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Alternate Code
                        case "productalternatecode":
                            ESDocumentAlternateCode esdAlternateCode = AdaptorDataMappingRoute.getRoutedDataExportAlternateCodes(adaptor);
                            status = esdAlternateCode.resultStatus;
                            result.message = esdAlternateCode.message;

                            if (esdAlternateCode.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdAlternateCode.dataRecords.Length;
                                esdAlternateCode.totalDataRecords = recordProcessCount;
                                exportESD = esdAlternateCode;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Product Quantity Pricing
                        case "productquantitypricing":
                            ESDocumentPrice esdProductQuantityPricing = AdaptorDataMappingRoute.getRoutedDataExportProductPriceLevelQuantityPricing(adaptor);
                            status = esdProductQuantityPricing.resultStatus;
                            result.message = esdProductQuantityPricing.message;

                            if (esdProductQuantityPricing.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdProductQuantityPricing.dataRecords.Length;
                                esdProductQuantityPricing.totalDataRecords = recordProcessCount;
                                exportESD = esdProductQuantityPricing;

                                httpServerTimeout = 2100;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Product Pricing - Customer Account
                        case "productaccountpricing":
                            ESDocumentPrice esdProductAccountPricing = AdaptorDataMappingRoute.getRoutedDataExportProductCustomerAccountPricing(adaptor);
                            status = esdProductAccountPricing.resultStatus;
                            result.message = esdProductAccountPricing.message;

                            if (esdProductAccountPricing.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdProductAccountPricing.dataRecords.Length;
                                esdProductAccountPricing.totalDataRecords = recordProcessCount;
                                exportESD = esdProductAccountPricing;

                                httpServerTimeout = 2100;

                                if (useCacheData == true)
                                {
                                    MessageLogEvent.addMessage("Accounting Connector", "Attempting to cache data export.", "Adaptor Name: " + adaptor.adaptorName + " Export: " + recordTypeLabel + " Pre cache records: " + recordProcessCount.ToString(), MessageLogEvent.DEBUG);

                                    adaptorESDocumentCacheID = Convert.ToInt32(AdaptorDataMappingRoute.DataMappingRecordType.PRODUCT_ACCOUNT_PRICING);
                                    // Account pricing gets acknowledgeCache from the cacher itself
                                    // rather than from the record count, so the cacher decides
                                    // whether the upload can be skipped.
                                    WebResult cacheExportResult = AdaptorESDCacher.cacheProductAccountPrice(adaptor.connectorAdaptorID, ecommerceSystemID, esdProductAccountPricing, adaptorESDocumentCacheID, out esdProductAccountPricing, out recordsAdded, out recordsModified, out recordsRemoved, out acknowledgeCache);
                                    if (cacheExportResult.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                                    {
                                        // recordProcessCount follows the cacher's document, so the
                                        // count logged and returned can be lower than the number
                                        // fetched.
                                        recordProcessCount = esdProductAccountPricing.dataRecords.Length;

                                        MessageLogEvent.addMessage("Accounting Connector", "Data export has been cached.", "Adaptor Name: " + adaptor.adaptorName + " Export: " + recordTypeLabel + " Post cache records: " + recordProcessCount.ToString(), MessageLogEvent.DEBUG);

                                    }
                                    else
                                    {
                                        useCacheData = false;

                                        MessageLogEvent.addMessage("Accounting Connector", "Unable to process and cache export data for the adaptor, instead exporting full data set. Error: " + cacheExportResult.message, "Adaptor Name: " + adaptor.adaptorName + " Export: " + recordTypeLabel, MessageLogEvent.ERROR);
                                    }
                                }
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Location
                        case "warehouse":
                            ESDocumentLocation esdLocation = AdaptorDataMappingRoute.getRoutedDataExportLocations(adaptor);
                            status = esdLocation.resultStatus;
                            result.message = esdLocation.message;

                            // The warehouse timeout is set before the status check. On a failed
                            // fetch it has no effect, because nothing is uploaded.
                            httpServerTimeout = 600;

                            if (esdLocation.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdLocation.dataRecords.Length;
                                esdLocation.totalDataRecords = recordProcessCount;
                                exportESD = esdLocation;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Location Contact
                        case "exportlocationcontact":
                            ESDocumentLocationContact esdLocationContact = AdaptorDataMappingRoute.getRoutedDataExportLocationContacts(adaptor);
                            status = esdLocationContact.resultStatus;
                            result.message = esdLocationContact.message;

                            if (esdLocationContact.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdLocationContact.dataRecords.Length;
                                esdLocationContact.totalDataRecords = recordProcessCount;
                                exportESD = esdLocationContact;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Attribute
                        case "productattribute":
                            ESDocumentAttribute esdAttribute = AdaptorDataMappingRoute.getRoutedDataExportAttributes(adaptor);
                            status = esdAttribute.resultStatus;
                            result.message = esdAttribute.message;

                            if (esdAttribute.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdAttribute.dataRecords.Length;
                                esdAttribute.totalDataRecords = recordProcessCount;
                                exportESD = esdAttribute;

                                httpServerTimeout = 600;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Product Contract
                        case "useraccountproductcontract":
                            ESDocumentCustomerAccountContract esdCustomerAccountContract = AdaptorDataMappingRoute.getRoutedDataExportCustomerAccountContracts(adaptor);
                            status = esdCustomerAccountContract.resultStatus;
                            result.message = esdCustomerAccountContract.message;

                            if (esdCustomerAccountContract.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdCustomerAccountContract.dataRecords.Length;
                                esdCustomerAccountContract.totalDataRecords = recordProcessCount;
                                exportESD = esdCustomerAccountContract;

                                httpServerTimeout = 600;

                                string hasPriceString = "";
                                // A contract document whose configs carry hasPricing with the
                                // exact text "true" gets the 2100 second timeout and is uploaded
                                // with hasPrice set. Any other value, or a missing key, keeps 600
                                // seconds.
                                if (esdCustomerAccountContract.configs.TryGetValue("hasPricing", out hasPriceString))
                                {
                                    if (hasPriceString == "true")
                                    {
                                        httpServerTimeout = 2100;
                                        hasPrice = true;
                                    }
                                }
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Product Combination
                        case "productcombination":
                            ESDocumentProductCombination esdProductCombination = AdaptorDataMappingRoute.getRoutedDataExportProductCombinations(adaptor);
                            status = esdProductCombination.resultStatus;
                            result.message = esdProductCombination.message;

                            if (esdProductCombination.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdProductCombination.dataRecords.Length;
                                esdProductCombination.totalDataRecords = recordProcessCount;
                                exportESD = esdProductCombination;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Item Relation
                        case "exportitemrelation":
                            ESDocumentItemRelation esdItemRelation = AdaptorDataMappingRoute.getRoutedDataExportItemRelations(adaptor);
                            status = esdItemRelation.resultStatus;
                            result.message = esdItemRelation.message;

                            if (esdItemRelation.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdItemRelation.dataRecords.Length;
                                esdItemRelation.totalDataRecords = recordProcessCount;
                                exportESD = esdItemRelation;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Item Group
                        case "exportitemgroup":
                            ESDocumentItemGroup esdItemGroup = AdaptorDataMappingRoute.getRoutedDataExportItemGroups(adaptor);
                            status = esdItemGroup.resultStatus;
                            result.message = esdItemGroup.message;

                            if (esdItemGroup.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdItemGroup.dataRecords.Length;
                                esdItemGroup.totalDataRecords = recordProcessCount;
                                exportESD = esdItemGroup;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Surcharge
                        case "exportsurcharge":
                            ESDocumentSurcharge esdSurcharge = AdaptorDataMappingRoute.getRoutedDataExportSurcharges(adaptor);
                            status = esdSurcharge.resultStatus;
                            result.message = esdSurcharge.message;

                            if (esdSurcharge.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdSurcharge.dataRecords.Length;
                                esdSurcharge.totalDataRecords = recordProcessCount;
                                exportESD = esdSurcharge;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //PaymentType
                        case "exportpaymenttype":
                            ESDocumentPaymentType esdPaymentType = AdaptorDataMappingRoute.getRoutedDataExportPaymentTypes(adaptor);
                            status = esdPaymentType.resultStatus;
                            result.message = esdPaymentType.message;

                            if (esdPaymentType.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdPaymentType.dataRecords.Length;
                                esdPaymentType.totalDataRecords = recordProcessCount;
                                exportESD = esdPaymentType;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Purchaser
                        case "exportpurchaser":
                            ESDocumentPurchaser esdPurchaser = AdaptorDataMappingRoute.getRoutedDataExportPurchasers(adaptor);
                            status = esdPurchaser.resultStatus;
                            result.message = esdPurchaser.message;

                            if (esdPurchaser.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdPurchaser.dataRecords.Length;
                                esdPurchaser.totalDataRecords = recordProcessCount;
                                exportESD = esdPurchaser;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Supplier Account
                        case "exportsupplieraccount":
                            ESDocumentSupplierAccount esdSupplierAccount = AdaptorDataMappingRoute.getRoutedDataExportSupplierAccount(adaptor);
                            status = esdSupplierAccount.resultStatus;
                            result.message = esdSupplierAccount.message;

                            if (esdSupplierAccount.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdSupplierAccount.dataRecords.Length;
                                esdSupplierAccount.totalDataRecords = recordProcessCount;
                                exportESD = esdSupplierAccount;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Supplier Account Address
                        case "exportsupplieraccountaddress":
                            ESDocumentSupplierAccountAddress esdSupplierAccountAddress = AdaptorDataMappingRoute.getRoutedDataExportSupplierAccountAddress(adaptor);
                            status = esdSupplierAccountAddress.resultStatus;
                            result.message = esdSupplierAccountAddress.message;

                            if (esdSupplierAccountAddress.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdSupplierAccountAddress.dataRecords.Length;
                                esdSupplierAccountAddress.totalDataRecords = recordProcessCount;
                                exportESD = esdSupplierAccountAddress;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Supplier Account Contact
                        case "exportsupplieraccountcontact":
                            ESDocumentSupplierAccountContact esdSupplierAccountContact = AdaptorDataMappingRoute.getRoutedDataExportSupplierAccountContacts(adaptor);
                            status = esdSupplierAccountContact.resultStatus;
                            result.message = esdSupplierAccountContact.message;

                            if (esdSupplierAccountContact.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdSupplierAccountContact.dataRecords.Length;
                                esdSupplierAccountContact.totalDataRecords = recordProcessCount;
                                exportESD = esdSupplierAccountContact;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Sell Unit
                        case "exportsellunit":
                            ESDocumentSellUnit esdSellUnit = AdaptorDataMappingRoute.getRoutedDataExportSellUnit(adaptor);
                            status = esdSellUnit.resultStatus;
                            result.message = esdSellUnit.message;

                            if (esdSellUnit.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdSellUnit.dataRecords.Length;
                                esdSellUnit.totalDataRecords = recordProcessCount;
                                exportESD = esdSellUnit;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Maker
                        case "exportmaker":
                            ESDocumentMaker esdMaker = AdaptorDataMappingRoute.getRoutedDataExportMaker(adaptor);
                            status = esdMaker.resultStatus;
                            result.message = esdMaker.message;

                            if (esdMaker.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdMaker.dataRecords.Length;
                                esdMaker.totalDataRecords = recordProcessCount;
                                exportESD = esdMaker;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Maker Model
                        case "exportmakermodel":
                            ESDocumentMakerModel esdMakerModel = AdaptorDataMappingRoute.getRoutedDataExportMakerModel(adaptor);
                            status = esdMakerModel.resultStatus;
                            result.message = esdMakerModel.message;
                            // As with warehouses, the timeout is set before the status check and
                            // matters only when the fetch succeeds.
                            httpServerTimeout = 1200;

                            if (esdMakerModel.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdMakerModel.dataRecords.Length;
                                esdMakerModel.totalDataRecords = recordProcessCount;
                                exportESD = esdMakerModel;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Maker Model Mapping
                        case "exportmakermodelmapping":
                            ESDocumentMakerModelMapping esdMakerModelMapping = AdaptorDataMappingRoute.getRoutedDataExportMakerModelMapping(adaptor);
                            status = esdMakerModelMapping.resultStatus;
                            result.message = esdMakerModelMapping.message;
                            httpServerTimeout = 2100;

                            if (esdMakerModelMapping.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdMakerModelMapping.dataRecords.Length;
                                esdMakerModelMapping.totalDataRecords = recordProcessCount;
                                exportESD = esdMakerModelMapping;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //General Ledger Account
                        case "exportgeneralledgeraccount":
                            ESDocumentGeneralLedgerAccount esdGeneralLedgerAccount = AdaptorDataMappingRoute.getRoutedDataExportGeneralLedgerAccount(adaptor);
                            status = esdGeneralLedgerAccount.resultStatus;
                            result.message = esdGeneralLedgerAccount.message;

                            if (esdGeneralLedgerAccount.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdGeneralLedgerAccount.dataRecords.Length;
                                esdGeneralLedgerAccount.totalDataRecords = recordProcessCount;
                                exportESD = esdGeneralLedgerAccount;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Currency Exchange Rate
                        case "exportcurrencyexchangerate":
                            ESDocumentCurrencyExchangeRate esdCurrencyExchangeRate = AdaptorDataMappingRoute.getRoutedDataExportCurrencyExchangeRate(adaptor);
                            status = esdCurrencyExchangeRate.resultStatus;
                            result.message = esdCurrencyExchangeRate.message;

                            if (esdCurrencyExchangeRate.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdCurrencyExchangeRate.dataRecords.Length;
                                esdCurrencyExchangeRate.totalDataRecords = recordProcessCount;
                                exportESD = esdCurrencyExchangeRate;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                        //Order Sales Routed
                        case "exportordersales":
                            // Order sales are the only fetch here that also takes the Ecommerce
                            // system ID.
                            ESDocumentOrderSale esdOrderSale = AdaptorDataMappingRoute.getRoutedDataExportOrderSale(adaptor, ecommerceSystemID);
                            status = esdOrderSale.resultStatus;
                            result.message = esdOrderSale.message;

                            if (esdOrderSale.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordProcessCount = esdOrderSale.dataRecords.Length;
                                esdOrderSale.totalDataRecords = recordProcessCount;
                                exportESD = esdOrderSale;
                            }
                            else
                            {
                                //do nothing
                            }

                            break;
                    }

                    // Both a stored document and a success status are required. An unknown type or
                    // a failed fetch goes to the retrieval failure branch below.
                    if (exportESD != null && status == WebResult.WEB_RESULT_STATUS_SUCCESS)
                    {
                        // Skips the upload when three things hold: the cache is in use, the stored
                        // document reports INCREMENT mode, and the cache found nothing to
                        // acknowledge. The run still counts as a success with recordProcessCount
                        // records, and the cache slot is marked clean with "Y". A failure to mark
                        // it clean is logged but does not change the result.
                        if (useCacheData == true && ((ESDocument)exportESD).dataTransferMode == "INCREMENT" && acknowledgeCache == false)
                        {
                            recordCount = recordProcessCount;
                            exportSuccessful = true;

                            result.message = recordTypeLabel + " data has been successfully processed with no changes required to be sent to the Ecommerce system.";

                            MessageLogEvent.addMessage("Accounting Connector", result.message, "Adaptor Name: " + adaptor.adaptorName, MessageLogEvent.INFO);

                            //update cache
                            WebResult setAcknowledgement = AdaptorESDCacher.setAdaptorESDocumentCacheIsClean(adaptor.connectorAdaptorID, ecommerceSystemID, adaptorESDocumentCacheID, "Y");
                            if (setAcknowledgement.resultStatus != WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                MessageLogEvent.addMessage("Accounting Connector", "The export was successfully sent, but the sent data could not be cached to reduce the records exported next next time.", "Adaptor Name: " + adaptor.adaptorName + " Export: " + recordTypeLabel, MessageLogEvent.ERROR);
                            }
                        }
                        else
                        {
                            // The debug entry records the record count and timeout chosen above,
                            // which helps match a server timeout to the settings used.
                            MessageLogEvent.addMessage("Accounting Connector", "Attempting to send the " + recordTypeLabel + " data to the Ecommerce system.", "Adaptor key: " + adaptor.connectorKey + ", Total Records: " + recordProcessCount.ToString() + ", Data Format: JSON, Timeout Server Request After: " + httpServerTimeout.ToString(), MessageLogEvent.DEBUG);

                            WebResultHTTPResponse exportResult;
                            // ESD data set and JSON file targets need the data set ID, transfer
                            // mode and output path; other Ecommerce systems use the shorter
                            // overload.
                            if (ecommerceSystemID == EcommerceSystem.ECOMMERCE_SYSTEM_ID_ESD_DATA_SET || ecommerceSystemID == EcommerceSystem.ECOMMERCE_SYSTEM_ID_ESD_JSON_FILE)
                            {
                                exportResult = ecommerceSystem.uploadESDocument(adaptor, exportESD, httpServerTimeout, recordProcessCount, exportType, hasPrice, connectorESDDataSetID, dataTransferMode, dataExportFilePath);
                            }
                            else
                            {
                                exportResult = ecommerceSystem.uploadESDocument(adaptor, exportESD, httpServerTimeout, recordProcessCount, exportType, hasPrice);
                            }

                            // recordCount becomes the number of records counted for the upload.
                            // After a cache step, this may be fewer than were fetched.
                            if (exportResult.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                            {
                                recordCount = recordProcessCount;
                                exportSuccessful = true;
                                result.message = recordTypeLabel + " data has been successfully sent to the Ecommerce system.";

                                MessageLogEvent.addMessage("Accounting Connector", result.message, "Adaptor Name: " + adaptor.adaptorName, MessageLogEvent.INFO);


                                //cache data that has been sent to the Ecommerce system
                                if (useCacheData == true)
                                {
                                    //update cache
                                    WebResult setAcknowledgement = AdaptorESDCacher.setAdaptorESDocumentCacheIsClean(adaptor.connectorAdaptorID, ecommerceSystemID, adaptorESDocumentCacheID, "Y");
                                    // The cache is marked clean only after the Ecommerce system
                                    // accepted the data. If marking fails, the export still counts
                                    // as successful.
                                    if (setAcknowledgement.resultStatus != WebResult.WEB_RESULT_STATUS_SUCCESS)
                                    {
                                        MessageLogEvent.addMessage("Accounting Connector", "The export was successfully sent, but the sent data could not be cached to reduce the records exported next next time.", "Adaptor Name: " + adaptor.adaptorName + " Export: " + recordTypeLabel, MessageLogEvent.ERROR);
                                    }
                                }
                            }
                            else
                            {
                                // The failure text is logged without the server's error and then
                                // has it appended. The returned message, which reaches the log row
                                // and the email, therefore carries both.
                                result.message = "Unable to export " + recordTypeLabel + " data since the data could not be processed by the Ecommerce system.";

                                MessageLogEvent.addMessage("Accounting Connector", result.message, "Adaptor Name: " + adaptor.adaptorName + " Error: " + exportResult.message, MessageLogEvent.ERROR);

                                result.message = result.message + " Error: " + exportResult.message;
                            }
                        }
                    }
                    else
                    {
                        // The fetched document's message is kept aside because result.message is
                        // rebuilt around it. It ends up in the returned message twice: once inside
                        // the sentence and once appended.
                        string retrievalMessage = result.message;

                        result.message = "Unable to export " + recordTypeLabel + " data since it could not be retrieved from the accounting sytem. Error: " + retrievalMessage;

                        MessageLogEvent.addMessage("Accounting Connector", result.message, "Adaptor Name: " + adaptor.adaptorName + " Error: " + retrievalMessage, MessageLogEvent.ERROR);

                        result.message = result.message + " Error: " + retrievalMessage; // show the accounting database's message in the outbox log
                    }
                }
                catch (Exception ex)
                {
                    // An exception from a fetch, cache or upload call lands here with
                    // exportSuccessful still false, so the result is a failure. The mode is forced
                    // to complete unless the cache had been switched on by then.
                    result.message = "Unable to export " + recordTypeLabel + " data since an unexpected error occured.";

                    MessageLogEvent.addMessage("Accounting Connector", result.message, "Adaptor Name: " + adaptor.adaptorName + " Error: " + ex.Message, MessageLogEvent.ERROR);

                    result.message = result.message + " Error: " + ex.Message;
                }
            }
            else
            {
                // Nothing is fetched when the session fails, so the only error detail is the
                // session message appended to the returned text.
                result.message = "Unable to export " + recordTypeLabel + " to the Ecommerce system due to a connection issue, please check that you can connect to the Ecommerce system.";

                MessageLogEvent.addMessage("Accounting Connector", result.message, "Adaptor Name: " + adaptor.adaptorName + " Error: " + serverSessionResult.message, MessageLogEvent.ERROR);

                result.message = result.message + " Error: " + serverSessionResult.message;
            }

            // Failure sets WEB_RESULT_STATUS_FAIL. Success stores the record count in resultStatus
            // and replaces any specific message, including the no-changes text, with one fixed
            // success sentence.
            if (!exportSuccessful)
            {
                recordCount = -1;
                result.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
            }
            else
            {
                result.resultStatus = recordCount;
                result.message = "Data has been successfully exported from the accounting system to the Ecommerce system.";
            }

            // Writes through the ref parameter to the caller. Example: an incremental
            // productpricing run that cached successfully keeps its mode. An incremental taxcode
            // run, a run whose session failed, or a pricing run whose cache could not be created
            // or filled, is logged as complete.
            if (useCacheData == false)
            {
                //if the process has not completed, or when using the cache useCacheData can be set to false, then adaptor's cache should be set to complete export.
                dataTransferMode = WebResultConstants.ESD_DATA_MODE_COMPLETE;
            }

            return result;
        }

        /// <summary>
        /// Runs the adaptor's own document export. Success returns 0 because no count is read from
        /// the result; failure logs the adaptor's message and returns -1.
        /// </summary>
        private int executeDocumentExport(Adaptor adaptor)
        {
            int recordCount = 0;

            WebResult exportResult = adaptor.exportDocument();
            if (exportResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
            {

            }
            else
            {
                MessageLogEvent.addMessage("Accounting Connector", "Document export failed to complete without errors. View messages for details.", "Adaptor key: " + adaptor.connectorKey + " Error: " + exportResult.message, MessageLogEvent.ERROR);
                recordCount = -1;
            }

            return recordCount;
        }

        /// <summary>
        /// Runs the saved routine through the adaptor. Any resultStatus above
        /// WEB_RESULT_STATUS_FAIL is taken as the number of records processed and returned as is;
        /// anything else is logged and returned as -1.
        /// </summary>
        private int executeAdaptorRoutine(Adaptor adaptor, int adaptorRoutineID)
        {
            int recordCount = -1;

            WebResult routineResult = adaptor.runRoutine(adaptorRoutineID);
            if (routineResult.resultStatus > WebResult.WEB_RESULT_STATUS_FAIL)
            {
                recordCount = routineResult.resultStatus;
            }
            else
            {
                MessageLogEvent.addMessage("Accounting Connector", "Routine failed to run without errors. View messages for details.", "Adaptor key: " + adaptor.connectorKey + " Routine ID: " + adaptorRoutineID.ToString() + " Error: " + routineResult.message, MessageLogEvent.ERROR);
                recordCount = -1;
            }

            return recordCount;
        }

        /// <summary>
        /// Loads the data_mapping table into a lookup from DataMappingName to its ID and label.
        /// Returns null when the query fails, which executeDataExport reports as missing export
        /// types. Names are case sensitive keys, and a duplicate name makes Dictionary.Add throw,
        /// which is not caught here. Being public and static, it can be called without a job
        /// instance.
        /// </summary>
        public static Dictionary<string, Tuple<int, string>> getExportTypes(string datasourceFilePath)
        {
            Dictionary<string, Tuple<int, string>> loadedExportTypes = null;

            //---------------------------------
            //prepare and execute SQL statement
            //---------------------------------

            dbResult result = LocalDatabaseConnector.executeQuery("SELECT DataMappingName, DataMapping_id, DataMappingLabel FROM data_mapping", datasourceFilePath);
            if (result.result)
            {
                loadedExportTypes = new Dictionary<string, Tuple<int, string>>();

                foreach (DataRow row in result.resultSet.Rows)
                {
                    // Columns are read by position in the order selected: 0 is the name, 1 the ID
                    // and 2 the label. Convert.ToInt32 throws on a null ID.
                    loadedExportTypes.Add(row[0].ToString(), Tuple.Create(Convert.ToInt32(row[1]), row[2].ToString()));
                }
            }

            return loadedExportTypes;
        }


    }
}
