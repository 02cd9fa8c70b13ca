/*
 * Runs one adaptor routine that asks the SYSAVIK platform to send out an Emedia email, then can
 * mail an HTML report of the outcome. runRoutine first reads its settings from the routine
 * properties. It then takes the SYSAVIK ecommerce system object from the adaptor and makes sure an
 * API session exists before calling the send, which reports attempted and sent counts through out
 * parameters. The returned status depends only on whether that send call reported success. The
 * report email is built afterwards from the counts and failure text, so those values must be final
 * before the report step runs.
 */
using System;
using System.Web;
using System.Xml.Schema;
using System.Xml.Serialization;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
	public class AdaptorRoutineSYSAVIKPlatformSendEmediaEmail
	{
		public const int ROUTINE_TYPE_ID_SYSAVIK_PLATFORM_SEND_EMEDIA_EMAIL = 11;

        public static DateTime EPOCH_DATE_TIME = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static WebResult runRoutine(AccountingAdaptorRoutine routine, AdaptorGeneric1 adaptor)
		{
			// Status and message are overwritten separately later: the failure paths replace the
			// message, and the final step sets only the status.
			WebResult result = new WebResult(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING,"Unable to send Emedia Emails");

			string errorMessage = "Error occurred when trying to send Emedia Emails with the SYSAVIK Platform.";
			// Collects text explaining a session failure; the report step later places it below
			// the summary table.
			string errorMessageAppended = "";
			bool routineRunCorrectly = true;
            // Starts true and is cleared only when session creation fails, so it gates the send
            // call.
            bool sysavikAPILoggedIn = true;
            // The one flag that decides the returned status and the "Routine Completed" row of the
            // report; only a successful send sets it.
            bool emedialSendExecutedCorrectly = false;
            
            // Short failure reason shown in the report's Message row; it stays empty when the
            // SYSAVIK system is absent or the session fails.
            string respMessage = "";
            // These counts stay 0 unless sendEmediaEmail returns normally, because out parameters
            // are assigned only by the callee; if it throws, the report shows zeros.
            int emailsAttempted = 0;
            int emailsSent = 0;

            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                "Configuring routine to call Emedia Email Send API endpoint in SYSAVIK platform",
                "Adaptor: " + adaptor.adaptorName, MessageLogEvent.DEBUG);

            // Load in required connector paremeters
            string emarketMediaId= routine.routineProperties["emarketMediaID"].propertyValue.Trim();
            // Only the text "true", in any letter case and ignoring surrounding spaces, enables a
            // test send; values such as "yes" or "1" leave it off.
            bool sendTestEmail = (routine.routineProperties["sendTestEmail"].propertyValue.Trim().ToLower() == "true");
            string testEmailAddress = routine.routineProperties["testEmail"].propertyValue.Trim();
            // Properties hold seconds and are converted to milliseconds, for example "30" becomes
            // 30000. These reads sit outside the try block, so a non-numeric value makes
            // Convert.ToInt32 throw out of runRoutine instead of producing an error result.
            int sysavikAPISessionCreationTimeoutMilliseconds = Convert.ToInt32(routine.routineProperties["sysavikAPISessionCreationTimeoutSeconds"].propertyValue) * 1000;
            int emediaEmailSendingTimeout = Convert.ToInt32(routine.routineProperties["emediaEmailSendingTimeoutSeconds"].propertyValue) * 1000;
            
            // The report settings are read here, before anything is sent, but they are only used
            // when the notification flag is "true".
            string reportEmailSubject = routine.routineProperties["reportEmailSubject"].propertyValue;
            string sendReportEmailNotification = routine.routineProperties["sendReportEmailNotifcation"].propertyValue;
            string reportEmailTo = routine.routineProperties["reportEmailAddress"].propertyValue;
            string reportEmailFrom = routine.routineProperties["reportEmailFromAddress"].propertyValue;

            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                "Attempting to call Emedia Email Send API endpoint in SYSAVIK platform",
                "Emedia ID: " + emarketMediaId + " Adaptor: " + adaptor.adaptorName, MessageLogEvent.DEBUG);

            // If the adaptor has no SYSAVIK system, nothing inside runs and no message is set, so
            // the routine returns an error carrying the initial message.
            try
            {
                //Ensure SYSAVIK ecommerce system object has been set within adaptor, and so it can be used
                if (adaptor.ecommerceSystems.ContainsKey(EcommerceSystem.ECOMMERCE_SYSTEM_ID_SYSAVIK))
				{
					// If the stored object is not an EcommerceSystemSYSAVIK, the cast throws and
					// the outer catch records the failure.
					EcommerceSystemSYSAVIK ecommerceSystemSYSAVIK = (EcommerceSystemSYSAVIK)adaptor.ecommerceSystems[EcommerceSystem.ECOMMERCE_SYSTEM_ID_SYSAVIK];

                    //Obtain a SYSAVIK API session - required to call its API functions 
                    WebResultHTTPResponse createSessionResultSYSAVIK = ecommerceSystemSYSAVIK.checkCreateServerSession(sysavikAPISessionCreationTimeoutMilliseconds);
                    // checkCreateServerSession is given the session timeout in milliseconds; any
                    // status other than success is handled as a login failure.
                    if (createSessionResultSYSAVIK.resultStatus == WebResultConstants.RESULT_SUCCESS)
                    {
                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                            "API Session successfully created with the SYSAVIK platform.",
                            "Emedia ID: " + emarketMediaId + " Adaptor: " + adaptor.adaptorName, MessageLogEvent.DEBUG);
                    }
                    else
                    {
                        // The result message is for the caller, while the appended text is for the
                        // report email, so both are filled from the same session error.
                        result.message = errorMessage + " Failed to login and create a session in the SYSAVIK platform API. Check that SYSAVIK credentials have been correctly set against the adaptor. Error: " + createSessionResultSYSAVIK.message;
                        errorMessageAppended = errorMessageAppended + " Unable to trigger sending Emedia Emails via SYSAVIK platform API since a session could not be created. Check adaptor SYSAVIK credentials and test connection. Error: " + createSessionResultSYSAVIK.message;
                       
                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, errorMessage,
                        " SYSAVIK Emedia Email Sendout routine " + routine.routineLabel + "was unable to trigger sending Emedia Emails via SYSAVIK platform API since a session could not be created. Check that SYSAVIK credentials have been correctly set against the adaptor. Error: " + createSessionResultSYSAVIK.message,
                        MessageLogEvent.ERROR);

                        // Clearing the flag skips the send call, so emedialSendExecutedCorrectly
                        // stays false and the result ends as an error.
                        sysavikAPILoggedIn = false;
                    }

                    //Trigger the Emedia Email sendout via the SYSAVIK API
                    if (sysavikAPILoggedIn)
                    {
                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                            "Calling SYSAVIK API to trigger sending out Emedia Email.", 
                            "Emedia ID: " + emarketMediaId + " Adaptor: " + adaptor.adaptorName, MessageLogEvent.DEBUG);

                        // Failures of the send call are caught by this inner handler, so the outer
                        // catch sees only errors from the lookup, cast or session step.
                        try
                        {
                            //Call the SYSAVIK platform API to trigger sending out the Emedia Email, passing the emedia id, timeout, whether to send a test and the test email address
                            //This function will update emailsAttempted and emailsSent with the number of emails attempted and sent by the SYSAVIK platform
                            WebResultHTTPResponse responseEmailSendOut = ecommerceSystemSYSAVIK.sendEmediaEmail(emarketMediaId, emediaEmailSendingTimeout, sendTestEmail, testEmailAddress, out emailsAttempted, out emailsSent);

                            // The counts are logged only on success; on failure they still go into
                            // the result message, whatever values the call left in them.
                            if (responseEmailSendOut.resultStatus == WebResultConstants.RESULT_SUCCESS)
                            {
                                // Only this assignment makes the routine succeed, both in the
                                // returned status and in the report.
                                emedialSendExecutedCorrectly = true;
                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                        "SYSAVIK Emedia Email Sendout routine " + routine.routineLabel + " has successsfully been triggered and sent out " + emailsSent + " out of " + emailsAttempted + " Emails.",
                                        "Emedia ID: " + emarketMediaId + " Adaptor: " + adaptor.adaptorName, MessageLogEvent.INFO);
                            }
                            else
                            {
                                //Sendout was called via the SYSAVIK API but had a failure (i.e. the API may be unavailable or reported a processing exception)
                                result.message = errorMessage + " SYSAVIK Emedia Email Sendout routine " + routine.routineLabel + " has failed to successfully complete. Reason: " + responseEmailSendOut.message + " Emails Attempted Sending: " + emailsAttempted + " Emails Sent: " + emailsSent;
                                // respMessage holds just the platform's reason, without the
                                // routine label, because it is shown in the report next to the
                                // routine details.
                                respMessage = "The routine has failed to successfully complete. Reason: " + responseEmailSendOut.message;

                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, errorMessage,
                                "SYSAVIK Emedia Email Sendout routine " + routine.routineLabel + " has failed to successfully complete. Reason: " + responseEmailSendOut.message + " Emails Attempted Sending: " + emailsAttempted + " Emails Sent: " + emailsSent + " Emedia ID: " + emarketMediaId + " + Adaptor: " + adaptor.adaptorName,
                                MessageLogEvent.ERROR);
                            }
                        }
                        catch (Exception exResponse)
                        {
                            //Something has failed trying to call the SYSAVIK API or process its http response
                            result.message = errorMessage + " SYSAVIK Emedia Email Sendout routine " + routine.routineLabel + " has failed to successfully call the SYSAVIK platform. Error: " + exResponse.Message;
                            // An exception here leaves the counts as they were before the call,
                            // which is normally 0.
                            respMessage = "The routine has failed to successfully complete. Error: " + exResponse.Message;

                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, errorMessage,
                            "SYSAVIK Emedia Email Sendout routine " + routine.routineLabel + " has failed to successfully complete. Reason: " + exResponse.Message + " Emedia ID: " + emarketMediaId + " + Adaptor: " + adaptor.adaptorName,
                            MessageLogEvent.ERROR);
                        }
                    }
                }
            }
            catch (Exception exSYSAVIK)
            {
                // The routine has failed to run correctly
                result.message = errorMessage + " SYSAVIK Emedia Email Sendout routine " + routine.routineLabel + " has failed to run correctly. Error: " + exSYSAVIK.Message;
                // Outer failures fill respMessage as well, so the report shows a reason even when
                // the send was never attempted.
                respMessage = "The routine has failed to successfully complete. Error: " + exSYSAVIK.Message;
                
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, errorMessage,
                "SYSAVIK Emedia Email Sendout routine " + routine.routineLabel + " has failed to run correctly. Reason: " + exSYSAVIK.Message + " Emedia ID: " + emarketMediaId + " + Adaptor: " + adaptor.adaptorName,
                MessageLogEvent.ERROR);

                routineRunCorrectly = false;
            }

            // The outcome depends only on whether the platform reported success for the sendout. A
            // missing SYSAVIK system, a failed session or any exception all leave the result as an
            // error, even when no exception was thrown.
            if (emedialSendExecutedCorrectly)
            {
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            else
            {
                // Reached for every path where the send did not succeed, including a missing
                // SYSAVIK system where no exception was thrown.
                result.resultStatus = WebResultConstants.RESULT_ERROR;
            }

            // Send email notification if requested
            if (sendReportEmailNotification.Trim().ToLower() == "true")
            {
                    // Logs the recipients and sender before the send attempt, so a failed
                    // notification can be traced to its settings.
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                        "Attempting to send out an email notification for the \"" + routine.routineLabel + "\" routine.",
                            "Routine: " + routine.routineLabel + " SMTP: " + ConnectorHostConfig.connectorProperties["EmailSMTP"] + " To Email Addresses: " + reportEmailTo + " From Email Address: " + reportEmailFrom,
                        MessageLogEvent.DEBUG);

                    // Replaces errorMessageAppended with a summary table followed by its earlier
                    // text. For example, a successful send of 95 out of 100 shows 100 attempted,
                    // 95 sent and a green "Yes", with no Message row. The Message row and the red
                    // "No" appear only when the send did not succeed.
                    errorMessageAppended = "<table width=\"640\" align=\"center\" style=\"background-color: #ffffff;\"><tr><td colspan=\"2\">The <b>" + routine.routineLabel + "</b> routine has been run." +
                            "<br/>Below are the results of triggering the Marketing Emedia Email sendout within the SYSAVIK platform, for the adaptor " + adaptor.adaptorName + ".<br/><br/></td></tr>" +
                            "<tr><td width=\"220\" align=\"right\">Emedia ID:</td><td><b>" + emarketMediaId + "</b></td></tr>" +
                            "<tr><td width=\"220\" align=\"right\">Emails Attempted Sending:</td><td><b>" + emailsAttempted + "</b></td></tr>" +
                            "<tr><td width=\"220\" align=\"right\">Emails Sent:</td><td><b>" + emailsSent + "</b></td></tr>" +
                            "<tr><td width=\"220\" align=\"right\">Routine Completed:</td><td valign=\"top\"><b>" + (emedialSendExecutedCorrectly ? "<span style=\"color:green\">Yes</span>" : "<span style=\"color:red\">No</span>") + "</b></td></tr>" +
                            (!emedialSendExecutedCorrectly ? "<tr><td width=\"220\" align=\"right\" valign=\"top\">Message:</td><td>" + respMessage + "</b></td></tr>" : "") +
                            "</table><br/><br/>" + errorMessageAppended;

                // SMTP host, credentials, SSL, port and timeout come from the adaptor, while the
                // recipients, sender and subject come from the routine properties.
                WebResult sendResult = AdaptorRoutine.sendEmailNotification(adaptor.emailSMTP, adaptor.emailSMTPUser, adaptor.emailSMTPPass, adaptor.emailSMTPEnableSSL, adaptor.emailSMTPPort, adaptor.emailSMTPTimeoutSeconds, reportEmailTo, reportEmailFrom, reportEmailSubject, errorMessageAppended);
                    // A status of 1 is logged as sent and any other value as an error; either way,
                    // the notification outcome does not change the returned result.
                    if (sendResult.resultStatus == 1)
                    {
                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                            "An email notification has been sent out for the \"" + routine.routineLabel + "\" routine.",
                            "Routine: " + routine.routineLabel,
                            MessageLogEvent.DEBUG);
                    }
                    else
                    {
                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                            "An error occurred while trying to send out an email notification for the \"" + routine.routineLabel + "\" routine.",
                            "Routine: " + routine.routineLabel + " Error: " + sendResult.message,
                            MessageLogEvent.ERROR);
                    }
            }
                
			// The caller gets the send outcome in resultStatus and, on failure, the most recent
			// failure text in message.
			return result;
		}
	}
}
