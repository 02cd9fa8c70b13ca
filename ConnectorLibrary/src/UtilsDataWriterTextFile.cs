/*
 * Writes a DataTable to a delimited text file and reports the outcome in a WebResult instead of
 * throwing. The column counts are checked first. Then an optional header line is written, followed
 * by one line per row, with each cell wrapped in the encloser and any encloser inside it escaped.
 * The result starts as a failure and becomes a success only once every row has been written.
 */
using System;
using System.Data;
using System.Linq;
using System.IO;

namespace ConnectorLibrary {
    public class UtilsDataWriterTextFile {
        /// <summary>
        /// Cells are read from each row by position, not by name. headerColumnNames only supplies
        /// the count and the header text, so the table's own column order decides the output order.
        /// </summary>
        public static WebResult writeTextFile(string textFilePath, 
                                                    string rowDelimiter, 
                                                    string cellDelimiter, 
                                                    string cellEncloser,
                                                    string cellEncloserEscaper,
                                                    bool writeHeader, 
                                                    string[] headerColumnNames, 
                                                    DataTable records) {

            // Default failure result. Each later check or catch overwrites the message, and the
            // status where it needs to.
            WebResult result = new WebResult(WebResult.WEB_RESULT_STATUS_FAIL,
                "An unknown error occurred whilst trying to write the text file");

            // Sanity check on inputs
            bool proceed = true;            
            if (headerColumnNames.Length == 0) {
                result.message = "Unable to write the text file since no columns have been defined.";
                proceed = false;
            }      
            if (proceed) {
                // Runs only when names exist, so an empty header array is reported as the
                // no-columns case rather than as a count mismatch.
                if (headerColumnNames.Length != records.Columns.Count) {
                    result.message = "Unable to write the text file since the header column count does not match the records column count.";
                    proceed = false;
                }
            }            

            // With a null or empty encloser, no escaping is done. Concatenating that encloser adds
            // nothing, so the cells are written bare.
            bool useCellEncloser = false;  
            if (string.IsNullOrEmpty(cellEncloser) == false) {
                useCellEncloser = true;
            }    
            
            if (proceed) {
                try {
                    // Passing false for append truncates any existing file at this path rather
                    // than adding to it.
                    StreamWriter textfileStream = new StreamWriter(textFilePath, false);

                    try {
                        // Write header
                        if (writeHeader) {
                            // Every column but the last ends with cellDelimiter. The last one is
                            // written separately with rowDelimiter, so no line ends with a
                            // trailing cell delimiter.
                            for (int colIndex = 0; colIndex < headerColumnNames.Length - 1; colIndex++) {
                                if (useCellEncloser) {
                                    textfileStream.Write(cellEncloser + headerColumnNames[colIndex].Replace(cellEncloser, cellEncloserEscaper + cellEncloser) + cellEncloser + cellDelimiter);
                                }
                                else {
                                    textfileStream.Write(cellEncloser + headerColumnNames[colIndex] + cellEncloser + cellDelimiter);
                                }
                            }
                            if (useCellEncloser) {
                                textfileStream.Write(cellEncloser + headerColumnNames[headerColumnNames.Length - 1].Replace(cellEncloser, cellEncloserEscaper + cellEncloser) + cellEncloser + rowDelimiter);
                            }
                            else {
                                textfileStream.Write(cellEncloser + headerColumnNames[headerColumnNames.Length - 1] + cellEncloser + rowDelimiter);
                            }
                        }

                        // Write rows
                        foreach (DataRow row in records.Rows) {

                            for (int colIndex = 0; colIndex < headerColumnNames.Length - 1; colIndex++) {
                                if (useCellEncloser) {
                                    // Example: with encloser ", escaper \ and delimiter a comma,
                                    // the value a"b is written as "a\"b" followed by a comma. A
                                    // DBNull cell converts to an empty string.
                                    textfileStream.Write(cellEncloser + row[colIndex].ToString().Replace(cellEncloser, cellEncloserEscaper + cellEncloser) + cellEncloser + cellDelimiter);
                                }
                                else {
                                    textfileStream.Write(cellEncloser + row[colIndex].ToString() + cellEncloser + cellDelimiter);
                                }
                            }
                            if (useCellEncloser) {
                                textfileStream.Write(cellEncloser + row[headerColumnNames.Length - 1].ToString().Replace(cellEncloser, cellEncloserEscaper + cellEncloser) + cellEncloser + rowDelimiter);
                            }
                            else {
                                textfileStream.Write(cellEncloser + row[headerColumnNames.Length - 1].ToString() + cellEncloser + rowDelimiter);
                            }
                        }

                        result.resultStatus = WebResult.WEB_RESULT_STATUS_SUCCESS;
                        result.message = "The file has been successfully written to.";
                    }
                    catch (Exception ex2) {
                        // A failure partway through leaves the rows written so far in the file,
                        // and the stream is still closed below.
                        result.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
                        result.message = "An error occurred whilst trying to write data to the text file. Exception: " + ex2.Message;
                    }
                    // Reached after both a successful write and a caught write error, so the file
                    // handle is released in either case.
                    textfileStream.Close();
                }
                catch (Exception ex) {
                    // Catches failures to open the file, such as a bad path or denied access, and
                    // any exception raised while closing it.
                    result.message = "An error occurred whilst trying to write the text file. Exception: " + ex.Message;
                    result.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
                }
            }
            return result;
        }
    }
}
