/*
 * Reads the email and retry settings from the routine properties, passes them to
 * AdaptorDataImport.importAdaptorSaleOrders, and turns the returned document status into a
 * WebResult. The result starts as an unknown error and becomes a success only when the import
 * reports status 1.
 */
using System;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1
{
    /// <summary>
    /// Delegates the whole sales order import to AdaptorDataImport and reports only whether it
    /// succeeded.
    /// </summary>
    public class AdaptorRoutineImportSalesOrder
    {
        public const int ROUTINE_TYPE_ID_SALES_ORDER_IMPORT = 7;

        public static WebResult runRoutine(AccountingAdaptorRoutine routine, AdaptorGeneric1 adaptor)
        {
            // Preset to the 1005 routine message so that a failed import returns it unchanged; on
            // failure only the status is overwritten.
            WebResult returnResult = new WebResult(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setRoutineMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, routine.routineLabel, 1005));
            bool continueProcessing = true;

            int mismatchCount = 0;

            string emailNotificationAddress = routine.routineProperties["notificationEmailAddress"].propertyValue;
            string emailFromAddress = routine.routineProperties["emailFromAddress"].propertyValue;
            string emailSubject = routine.routineProperties["emailSubject"].propertyValue;
            string sendSummaryEmail = routine.routineProperties["sendEmailNotifcation"].propertyValue;
            int maxDataImportAttempts = -1;
            // A missing or non-numeric value leaves 0, not -1, because TryParse sets the out value
            // to 0 on failure.
            Int32.TryParse(routine.routineProperties["dataImportAttemptMaxCount"].propertyValue, out maxDataImportAttempts);

            // The email flag is matched ignoring case, so "True" or "TRUE" turn the summary email
            // on and any other text, such as "yes", leaves it off.
            ESDocument importResult = AdaptorDataImport.importAdaptorSaleOrders( mismatchCount, true, adaptor, sendSummaryEmail.ToLower() == "true", routine.routineLabel, emailFromAddress, emailNotificationAddress, emailSubject, maxDataImportAttempts );

            // Any status other than exactly 1, for example 0 or 2, counts as failure.
            if (importResult.resultStatus != 1)
            {
                returnResult.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
            }
            else
            {
                returnResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                returnResult.message = Adaptor.setRoutineMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, routine.routineLabel, 1001);
            }

            return returnResult;
        }
    }
}
