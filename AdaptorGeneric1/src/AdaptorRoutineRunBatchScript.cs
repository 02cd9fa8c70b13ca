/*
 * Launches a configured batch script as a separate process, passing the source fields of the
 * routine's active data fields as its command-line arguments. runRoutine reports success as soon
 * as the process starts; it does not wait for the script to finish or look at its exit code. Any
 * exception is caught, logged and returned as a fail status.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Mail;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json;

namespace AdaptorGeneric1
{
    public class AdaptorRoutineRunBatchScript
    {
        //Constants for the routine Types in the database.
        public const int ROUTINE_TYPE_ID_RUN_BATCH_SCRIPT = 9;

        /// <summary>
        /// Logic for running the Run Batch Script routine.
        /// </summary>
        /// <param name="routine">The routine instance.</param>
        /// <param name="adaptor">The adaptor instance.</param>
        /// <returns></returns>
        public static WebResult runRoutine(AccountingAdaptorRoutine routine, AdaptorGeneric1 adaptor)
        {
            WebResult returnResult = new WebResult(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to run the batch script file.");
            string scriptPath = "";
            string args = "";
            string delimiter = "";

            try
            {
                // A missing batchFilePath property throws inside the try and ends in the fail path
                // below.
                scriptPath = routine.routineProperties["batchFilePath"].propertyValue;

                // Arguments are joined with single spaces in field order without quoting, so
                // fields a and b give "a b", and a value containing a space reaches the script as
                // two arguments.
                foreach (AccountingAdaptorRoutineField fld in routine.routineDataFields)
                {
                    if (fld.isActive == "Y" && !string.IsNullOrWhiteSpace(fld.sourceField))
                    {
                        //Append the routine field value to the process argument string.
                        args += delimiter + fld.sourceField;

                        //Add a delimiter between the process arguments.
                        delimiter = " ";
                    }
                }

                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to run batch script file routine", "Batch Script File Path: " + scriptPath + " Arguments: " + args, MessageLogEvent.DEBUG);

                //Create the proces and run the batch script file.
                Process scriptFile = new Process()
                {
                    StartInfo = { Arguments = args }
                };

                scriptFile.StartInfo.FileName = scriptPath;

                // Start returns true when a new process was launched, and that is all success
                // means here; the script's own result is never checked.
                if (scriptFile.Start())
                {
                    returnResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    returnResult.message = "";
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Batch script file routine: " + routine.routineLabel + " successfully executed.", "Batch Script File Path: " + scriptPath + " Arguments: " + args, MessageLogEvent.INFO);
                }
                else
                {
                    returnResult.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Batch script file routine: " + routine.routineLabel + " failed to execute.", "Batch Script File Path: " + scriptPath + " Arguments: " + args, MessageLogEvent.ERROR);
                }
            }
            catch (Exception e)
            {
                returnResult.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Batch script file routine: " + routine.routineLabel + " failed to execute.", "Error: " + e.Message + " Batch Script File Path: " + scriptPath + " Arguments: " + args, MessageLogEvent.ERROR);
            }

            return returnResult;
        }
    }
}
