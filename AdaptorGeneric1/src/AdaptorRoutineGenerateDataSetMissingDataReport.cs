/*
 * Builds a CSV report of product records in a data set SQLite file that lack values in chosen
 * fields, then optionally emails a summary. runRoutine reads its settings from the routine
 * properties, turns the routine's active data fields into the list of fields to check, and builds
 * an IsActive/IsUpdated filter from four flags.
 * ESDocumentDataSetMissingDataReporter.generateMissingDataReportRecords then returns the matching
 * rows, the report columns and per-field missing counts, and UtilsDataWriterTextFile.writeTextFile
 * saves them as delimited text. The per-field counts feed an HTML table. When notification is on,
 * the email is sent whether or not the report succeeded, with the CSV attached only after a
 * successful save.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net.Mail;
using System.Reflection;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json;

namespace AdaptorGeneric1
{
    /// <summary>
    /// Holds no state; all the work happens in the static runRoutine.
    /// </summary>
    public class AdaptorRoutineGenerateDataSetMissingDataReport
    {
        //Constants for the routine Types in the database.
        public const int ROUTINE_TYPE_ID_DATA_SET_REPORT_MISSING_DATA_PRODUCT = 8;

        /// <summary>
        /// Logic for running the Generate Data Set Missing Data Report routine.
        /// </summary>
        /// <param name="routine">The routine instance.</param>
        /// <param name="adaptor">The adaptor instance.</param>
        /// <returns></returns>
        public static WebResult runRoutine(AccountingAdaptorRoutine routine, AdaptorGeneric1 adaptor)
        {
            // Starts as a processing error and is replaced by a success result only after the CSV
            // file is written; every other failure path just rewrites its message.
            WebResult returnResult = new WebResult(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to generate the report");

            //Set up some local variables.
            List<ESDocumentDataSetMissingReportField> missingReportFields;
            List<ESDocumentDataSetMissingReportField> productFieldsToCheck = new List<ESDocumentDataSetMissingReportField>();
            List<ESDocumentDataSetMissingReportField> productFields = new List<ESDocumentDataSetMissingReportField>();
            Dictionary<int, int> recordCounts;
            DataTable recordsFound;
            string filterCondition = "";
            string filterConditionSeparator = "";
            string reportSummary = "";

            bool sendEmail = false;
            string dataSetFilePath = routine.routineProperties["datasetSQLiteDBPath"].propertyValue;
            string reportFilePath = routine.routineProperties["fileSavePath"].propertyValue;
            string csvRowDelimiter = routine.routineProperties["csvDataRowDelimiterChar"].propertyValue;
            string csvFieldDelimiter = routine.routineProperties["csvDataFieldDelimiterChar"].propertyValue;
            string csvFieldEncloser = routine.routineProperties["csvDataFieldEnclosingChar"].propertyValue;
            string csvFieldEscapeChar = routine.routineProperties["csvDataFieldEscapeChar"].propertyValue;
            // These four filters match only the exact lowercase text "true". The email flag below
            // is lowercased first, so "True" enables email but not a filter.
            bool includeActiveRecords = routine.routineProperties["filterActiveRecords"].propertyValue == "true";
            bool includeInActiveRecords = routine.routineProperties["filterInactiveRecords"].propertyValue == "true";
            bool includeUpdatedRecords = routine.routineProperties["filterUpdatedRecords"].propertyValue == "true";
            bool includeNotUpdatedRecords = routine.routineProperties["filterNotUpdatedRecords"].propertyValue == "true";
            bool sendEmailNotification = routine.routineProperties["sendEmailNotifcation"].propertyValue.ToLower() == "true"; ;
            string emailNotificationAddress = routine.routineProperties["notificationEmailAddress"].propertyValue;
            string emailFromAddress = routine.routineProperties["emailFromAddress"].propertyValue;
            string emailSubject = routine.routineProperties["emailSubject"].propertyValue;

            // Only active fields with a non-blank source field are checked. Their order becomes
            // the index used later to read each field's missing count from recordCounts.
            foreach (AccountingAdaptorRoutineField fld in routine.routineDataFields)
            {
                if (fld.isActive == "Y" && !string.IsNullOrWhiteSpace(fld.sourceField))
                {
                    int dataType = 1; // Default as string, if the field is not in the predefined product fields will flag those data record as missing
                    bool customField = true;
                    // A source field that matches a predefined product field takes that field's
                    // data type and is checked directly. Otherwise it keeps data type 1, and its
                    // source field text is passed as customMatchingCondition instead.
                    foreach (ESDocumentDataSetRecordField prodField in ESDocumentDataSetRecordField.PRODUCT_FIELDS)
                    {
                        if (prodField.fieldName == fld.sourceField)
                        {
                            dataType = prodField.dataType;
                            customField = false;
                            break;
                        }
                    }

                    productFieldsToCheck.Add(new ESDocumentDataSetMissingReportField { dataFieldName = fld.sourceField, dataFieldLabel = fld.destinationFieldLabel, customMatchingCondition = customField ? fld.sourceField : "", dataType = dataType });
                }

            }

            // Every predefined report data field is passed to the reporter, each labelled with its
            // own field name, separately from the subset being checked.
            foreach (ESDocumentDataSetRecordField prodField in ESDocumentDataSetMissingDataReporter.PRODUCT_DATA_FIELDS)
            {
                productFields.Add(new ESDocumentDataSetMissingReportField { dataFieldName = prodField.fieldName, dataFieldLabel = prodField.fieldName, customMatchingCondition = "", dataType = prodField.dataType });
            }

            //Build the filtering statement for the report;
            if (includeActiveRecords || includeInActiveRecords)
            {
                // The leading '' lets each optional value be added with its own comma and also
                // admits records whose flag is empty. Active only gives IsActive IN('','Y'), and
                // both flags give IsActive IN('','Y','N'); with neither flag set no IsActive
                // condition is added at all.
                filterCondition = "IsActive IN(''" + (includeActiveRecords ? ",'Y'" : "") + (includeInActiveRecords ? ",'N'" : "") + ")";
                // The two filter groups are joined with AND, so a record must pass both groups
                // to be included.
                filterConditionSeparator = " AND";
            }

            if (includeUpdatedRecords || includeNotUpdatedRecords)
            {
                // With only the update flags set the separator is still empty, so the condition is
                // just " IsUpdated IN(...)". With active and updated both on, the result is
                // IsActive IN('','Y') AND IsUpdated IN('','Y'), and all four flags off leaves
                // filterCondition empty.
                filterCondition += filterConditionSeparator + " IsUpdated IN(''" + (includeUpdatedRecords ? ",'Y'" : "") + (includeNotUpdatedRecords ? ",'N'" : "") + ")";
            }

            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to generate the report data", "Data Set File Path: " + dataSetFilePath + " Data Field Count: " + productFieldsToCheck.Count, MessageLogEvent.DEBUG);

            ESDocument missingDataReportDoc = ESDocumentDataSetMissingDataReporter.generateMissingDataReportRecords(
                dataSetFilePath
                , ESDocumentDataSetMissingDataReporter.DATA_TABLE_NAME_PRODUCT
                , filterCondition
                , productFields
                , productFieldsToCheck
                , true
            , out missingReportFields
            , out recordsFound
            , out recordCounts
            );

            // A resultStatus of 1 marks a successful generation; anything else skips the file
            // write and the summary, leaving reportSummary empty.
            if (missingDataReportDoc.resultStatus == 1)
            {
                DataTable reportDataTable = new DataTable();
                List<string> colNames = new List<string>();
                int i = 0;

                // The CSV header row takes the labels of the fields the reporter returned, in the
                // order it returned them.
                foreach(ESDocumentDataSetMissingReportField field in missingReportFields)
                {
                    colNames.Add(field.dataFieldLabel);
                    i++;
                }

                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to create and save the report's CSV spreadsheet file.", "Report File Path: " + reportFilePath + " Records Found: " + recordsFound.Rows.Count, MessageLogEvent.DEBUG);

                // The configured row, field, enclosing and escape characters go through
                // replaceControlChars before use. A non-success result leaves returnResult as an
                // error carrying the writer's message.
                WebResult csvFileWriterResult = UtilsDataWriterTextFile.writeTextFile(
                    reportFilePath
                    , UtilsDataParserTextFile.replaceControlChars(csvRowDelimiter)
                    , UtilsDataParserTextFile.replaceControlChars(csvFieldDelimiter)
                    , UtilsDataParserTextFile.replaceControlChars(csvFieldEncloser)
                    , UtilsDataParserTextFile.replaceControlChars(csvFieldEscapeChar)
                    , true
                    , colNames.ToArray()
                    , recordsFound
                 );

                if (csvFileWriterResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                {
                    returnResult = new WebResult(WebResultConstants.RESULT_SUCCESS, "The report has been generated and saved.");

                    // This flag records that the report was saved. It selects the Yes/No line in
                    // the email and whether the CSV is attached, while sending itself is governed
                    // by sendEmailNotification.
                    sendEmail = true;

                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "For routine: " + routine.routineLabel + " the Missing Data Set Product Data Report was succesfully saved", "Report File Path: " + reportFilePath, MessageLogEvent.INFO);

                    // recordCounts is keyed by position in productFieldsToCheck, and TryGetValue
                    // leaves missingDataCount at 0 when a position has no entry. For example, if x
                    // = 2 is absent from the map, the third field prints 0.
                    for (int x = 0; x < productFieldsToCheck.Count; x++)
                    {
                        int missingDataCount = 0;
                        recordCounts.TryGetValue(x, out missingDataCount);
                        reportSummary += "<tr><td width=\"220\" align=\"right\">" + productFieldsToCheck[x].dataFieldLabel + ":</td><td><b>" + missingDataCount + "</b></td></tr>";
                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Missing Product Data Report Summary", productFieldsToCheck[x].dataFieldLabel + ": " + missingDataCount, MessageLogEvent.INFO);
                    }
                }
                else
                {
                    returnResult.message = "The Missing Data Report failed to save to the file system.\n\nError: " + csvFileWriterResult.message;
                }
            }
            else
            {
                returnResult.message = "The Missing Data Report failed to be generated.\n\nError: " + missingDataReportDoc.message;
            }

            // The notification goes out on failure too, carrying the failure message in place of
            // the summary counts.
            if (sendEmailNotification)
            {
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to send out an email notification for the \"" + routine.routineLabel + "\" routine.", "Routine: " + routine.routineLabel + " SMTP: " + ConnectorHostConfig.connectorProperties["EmailSMTP"] + " To Email Addresses: " + emailNotificationAddress + " From Email Address: " + emailFromAddress, MessageLogEvent.DEBUG);

                // Only the file name of the data set is shown, so products.db appears as products.
                string msgBody = "<table width=\"640\" align=\"center\" style=\"background-color: #ffffff;\">"
                        + "<tr><td colspan=\"2\">The " + routine.routineLabel + " routine has been just been run.<br/>"
                        + "Below is the summary of the missing data within the <b>" + Path.GetFileNameWithoutExtension(dataSetFilePath) + "</b> data set.<br/><br/></td></tr>"
                        + "<tr><td width=\"220\" align=\"right\">Report Generated:</td><td valign=\"top\"><b>" + (sendEmail ? "<span style=\"color:green\">Yes</span>" : "<span style=\"color:red\">No</span>") + "</b></td></tr>"
                        + (!sendEmail ? "<tr><td width=\"220\" align=\"right\" valign=\"top\">Message:</td><td>" + returnResult.message + "</b></td></tr>" : "")
                        + "<tr><td>&nbsp;</td></tr>"
                        + "<tr><td width=\"220\" align=\"right\"><u>Product Fields Missing Data</u></td></tr>"
                        + reportSummary
                        + "</table>";

                List<Attachment> attachments = new List<Attachment>();

                // The report file is attached only when this run wrote it; a failed run sends the
                // email without attachments.
                if (sendEmail)
                {
                    attachments.Add(new Attachment(reportFilePath, "text/csv"));
                }

                WebResult emailResult = AdaptorRoutine.sendEmailNotification(adaptor.emailSMTP, adaptor.emailSMTPUser, adaptor.emailSMTPPass, adaptor.emailSMTPEnableSSL, adaptor.emailSMTPPort, adaptor.emailSMTPTimeoutSeconds, emailNotificationAddress, emailFromAddress, emailSubject, msgBody, attachments);
                // The attachment keeps the report file open until it is disposed, which would stop the next run from writing it.
                attachments.ForEach(attachment => attachment.Dispose());

                // A failed email is only logged as ERROR and never changes returnResult, so the
                // routine can still report success.
                if (emailResult.resultStatus == 1)
                {
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "An email notification has been sent out for the \"" + routine.routineLabel + "\" routine.", "Routine: " + routine.routineLabel, MessageLogEvent.DEBUG);
                }
                else
                {
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "An error occurred while trying to send out an email notification for the \"" + routine.routineLabel + "\" routine.", "Routine: " + routine.routineLabel + " Error: " + emailResult.message, MessageLogEvent.ERROR);
                }
            }

            return returnResult;
        }
    }
}
