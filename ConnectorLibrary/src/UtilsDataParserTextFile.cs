/*
 * Parses delimited text, read from a file or given as a string, into a DataTable of string
 * columns, and optionally into a JSON object with one record per row. Input is read in
 * 4096-character chunks. Each chunk is appended to the carried unfinished tail and split on the
 * row delimiter. Every piece but the last goes to splitTextFileRows, and the last piece is carried
 * into the next chunk. splitTextFileRows fixes the column set from the first row it sees, through
 * a header flag and name list shared across chunks, and cleanCellData rejoins cells split by
 * delimiters inside enclosers, pulling later pieces for cells that span rows.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace ConnectorLibrary
{
    public class UtilsDataParserTextFile
    {
        /// <summary>
        /// Key of the single property in the object tryParseTextFileToJSON returns; its value is
        /// the array of row objects.
        /// </summary>
        public const string ROOT_JSON_ARRAY_NAME = "dataRecords";
        /// <summary>
        /// Without readHeader, column names are this prefix plus a one-based index, so three
        /// columns give column1, column2 and column3.
        /// </summary>
        public const string ROW_HEADER_DEFAULT_COLUMN_NAME_PREFIX = "column";
        /// <summary>
        /// Attempts to parse a text file into a dataset
        /// </summary>
        /// <param name="textFilePath">Full path to the file to parse.</param>
        /// <param name="rowDelimiter">String delimiter between the rows</param>
        /// <param name="cellDelimiter">String delimiter between cells</param>
        /// <param name="cellEncloser">String enclosing a single cell</param>
        /// <param name="cellEncloserEscaper">Placed before the <paramref name="cellEncloser"/> it is ignored as an encloser</param>
        /// <param name="readHeader">Determines if the header values are detected and set to the first line.</param>
        public static bool tryParseTextFile(string textFilePath, string rowDelimiter,
            string cellDelimiter, string cellEncloser, string cellEncloserEscaper,
            bool readHeader, string[] requiredHeaderColumns, out string[] headerColumnNames,
            out DataTable records, out string errorMessage)
        {
            // Chunk size only. Rows longer than this are rebuilt across chunks; an enclosed cell
            // that holds row delimiters is rebuilt only while it is shorter than this (cleanCellData).
            int maxCharactersToRead = 4096;     //Maximum size of data to read at a time
            bool success = false;
            headerColumnNames = null;
            // Columns are added later, by the first row that splitTextFileRows handles.
            records = new DataTable("TextFile");
            // headerSet and headerNames are passed on every call to splitTextFileRows across all
            // chunks, so the column set is fixed once, by the first row parsed, and does not
            // change afterwards.
            bool headerSet = false;
            List<string> headerNames = new List<string>();
            errorMessage = "";
            // String.Split takes arrays, so each delimiter is wrapped; a delimiter may be longer
            // than one character and is matched as a whole string.
            string[] rowSeparator = new string[] { rowDelimiter };
            string[] cellSeperator = new string[] { cellDelimiter };
            try
            {
                // A missing or unreadable file throws here and lands in the outer handler.
                System.IO.StreamReader reader = new System.IO.StreamReader(System.IO.File.OpenRead(textFilePath));
                try
                {
                    //Load CSV
                    string partialRowData = "";
                    string[] splitRows;
                    char[] charArray = null;
                    string nextPartialRowData = null;
                    int forwardRowCount = 0;
                    // Peek returns -1 once the stream is exhausted, which ends the chunk loop.
                    while (reader.Peek() >= 0)
                    {
                        charArray = new char[maxCharactersToRead];
                        // Read may fill fewer characters than requested; the array is freshly
                        // zeroed each pass, so unfilled slots stay NUL characters, which
                        // splitTextFileRows and cleanCellData strip before splitting cells.
                        reader.Read(charArray, 0, charArray.Length);
                        // The carried tail is prefixed so a row cut at the chunk boundary is
                        // rejoined, and StringSplitOptions.None keeps empty pieces. Example with
                        // row delimiter newline: tail "a,b" and chunk "c", newline, "d" give the
                        // pieces "a,bc" and "d".
                        splitRows = (partialRowData + (new string(charArray))).Split(rowSeparator, StringSplitOptions.None);
                        int i;
                        // Stops before the last piece, which has no delimiter after it yet; i is
                        // declared outside the loop so the carry below knows where parsing
                        // stopped.
                        for (i = 0; i < splitRows.Length - 1; i ++)
                        {
                            forwardRowCount = 0;
                            if (i == 0)
                            {
                                splitRows[0] = ((splitRows[0]));
                                // The old tail is now inside splitRows, so it is cleared here and
                                // rebuilt from splitRows after the loop.
                                partialRowData = "";
                            }
                            //Check for end of cell data issue
                            if (i + 1 < splitRows.Length)
                            {
                                nextPartialRowData = splitRows[i];
                            }

                            else
                            {
                                nextPartialRowData = null;
                            }
                            // splitRows and i are passed so cleanCellData can reach the pieces
                            // after this one when an enclosed cell spans rows.
                            splitTextFileRows(records, splitRows[i], splitRows, i, cellSeperator, cellDelimiter, cellEncloser, cellEncloserEscaper, rowDelimiter, ref headerSet, readHeader, headerNames, out forwardRowCount);
                            // forwardRowCount is how many following pieces cleanCellData pulled
                            // into a multi-line cell. They are skipped here so they are not parsed
                            // twice. It is -1 when the cell runs on into the tail: the row is carried.
                            if (forwardRowCount < 0)
                            {
                                break;
                            }
                            i = i + forwardRowCount;    //Skip rows merged into a multi-line cell
                        }
                        // The last split piece has no row delimiter after it yet, so it may be
                        // incomplete. It is carried into the next chunk instead of being parsed
                        // now, together with the pieces of a row whose open cell runs into it.
                        partialRowData = string.Join(rowDelimiter, splitRows, i, splitRows.Length - i);
                    }
                    // After the last chunk the carried tail has no delimiter after it but is still
                    // a row. A tail of only whitespace, as when the input ends with the row
                    // delimiter, is dropped here; one of only NUL padding passes, but its cells
                    // are empty once the padding is removed.
                    if (!string.IsNullOrWhiteSpace(partialRowData))
                    {
                        // Passed as a one-element array, so cleanCellData has no later piece to
                        // pull or carry into and keeps an unclosed cell's text as it is.
                        splitRows = new string[] { partialRowData };
                        for (int i = 0; i < splitRows.Length; i++)
                        {
                            forwardRowCount = 0;
                            splitTextFileRows(records, partialRowData, splitRows, i, cellSeperator, cellDelimiter, cellEncloser, cellEncloserEscaper, rowDelimiter, ref headerSet, readHeader, headerNames, out forwardRowCount);
                        }
                    }
                    // With no rows read this is an empty array.
                    headerColumnNames = headerNames.ToArray();
                    success = true;
                }
                catch (Exception ex)
                {
                    // Any exception while parsing, including one from DataRowCollection.Add when a
                    // row has more cells than the first row set columns, leaves success false;
                    // rows added before it stay in records.
                    reader.Close();
                    errorMessage = "Unable to parse the text file. Exception: " + ex.Message;
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                errorMessage = "Unable to open or close the text file. Exception: " + ex.Message;
            }
            // True only when every chunk and the tail were parsed without an exception.
            return success;
        }

        /// <summary>
        /// Repeats tryParseTextFile step for step, reading from a string instead of a file, so a
        /// change to the chunk and carry logic has to be made in both.
        /// </summary>
        public static bool tryParseText(string textData, string rowDelimiter,
           string cellDelimiter, string cellEncloser, string cellEncloserEscaper,
           bool readHeader, string[] requiredHeaderColumns, out string[] headerColumnNames,
           out DataTable records, out string errorMessage)
        {
            int maxCharactersToRead = 4096;     //Maximum size of data to read at a time
            bool success = false;
            headerColumnNames = null;
            records = new DataTable("TextFile");
            bool headerSet = false;
            List<string> headerNames = new List<string>();
            errorMessage = "";
            string[] rowSeparator = new string[] { rowDelimiter };
            string[] cellSeperator = new string[] { cellDelimiter };
            System.IO.MemoryStream stream = null;
            System.IO.StreamReader reader = null;
            string partialRowData;
            string[] splitRows;
            char[] charArray = null;
            string nextPartialRowData = null;
            int forwardRowCount = 0;
            try
            {
                // The string is encoded to UTF-8 bytes and decoded back by StreamReader, whose
                // default encoding is UTF-8, so the chunk loop sees the input's characters. A null
                // textData throws here and is reported by the outer handler.
                stream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(textData));
                reader = new System.IO.StreamReader(stream);
                try
                {
                    //Load CSV
                    partialRowData = "";
                    while (reader.Peek() >= 0)
                    {
                        charArray = new char[maxCharactersToRead];
                        reader.Read(charArray, 0, charArray.Length);
                        splitRows = (partialRowData + (new string(charArray))).Split(rowSeparator, StringSplitOptions.None);
                        int i;
                        for (i = 0; i < splitRows.Length - 1; i++)
                        {
                            forwardRowCount = 0;
                            if (i == 0)
                            {
                                splitRows[0] = ((splitRows[0]));
                                partialRowData = "";
                            }
                            //Check for end of cell data issue
                            if (i + 1 < splitRows.Length)
                            {
                                nextPartialRowData = splitRows[i];
                            }
                            else
                            {
                                nextPartialRowData = null;
                            }
                            splitTextFileRows(records, splitRows[i], splitRows, i, cellSeperator, cellDelimiter, cellEncloser, cellEncloserEscaper, rowDelimiter, ref headerSet, readHeader, headerNames, out forwardRowCount);
                            if (forwardRowCount < 0)
                            {
                                break;      //Row carried into the next chunk
                            }
                            i = i + forwardRowCount;    //Skip rows merged into a multi-line cell
                        }
                        partialRowData = string.Join(rowDelimiter, splitRows, i, splitRows.Length - i);
                    }
                    if (!string.IsNullOrWhiteSpace(partialRowData))
                    {
                        splitRows = new string[] { partialRowData };
                        for (int i = 0; i < splitRows.Length; i++)
                        {
                            forwardRowCount = 0;
                            splitTextFileRows(records, partialRowData, splitRows, i, cellSeperator, cellDelimiter, cellEncloser, cellEncloserEscaper, rowDelimiter, ref headerSet, readHeader, headerNames, out forwardRowCount);
                        }
                    }
                    headerColumnNames = headerNames.ToArray();
                    success = true;
                }
                catch (Exception ex)
                {
                    errorMessage = "Unable to parse the text file. Exception: " + ex.Message;
                }
                finally
                {
                    // The finally closes reader and stream whether or not parsing failed.
                    if (reader != null)
                    {
                        reader.Close();
                    }
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                errorMessage = "Unable to open or close the text file. Exception: " + ex.Message;
            }
            return success;
        }

        /// <summary>
        /// Turns one row piece into a DataRow appended to records, or returns null when the row is
        /// the header, is empty, or is carried to the next chunk. forwardRowCount reports how many
        /// following pieces were merged into the row, or -1 for a carry.
        /// </summary>
        private static DataRow splitTextFileRows(DataTable records, string unprocessedRowData, string[] allRowsUnprocessedData, int rowIndex, string[] cellDelimiterArray, string cellDelimiter, string cellEncloser,
            string cellEncloserEscaper, string rowDelimiter, ref bool headerSet, bool readHeader, List<string> headerNames, out int forwardRowCount)
        {
            // NUL padding from partially filled read buffers is removed first. Cells are split on
            // every delimiter here, even inside enclosers; cleanCellData rejoins those.
            string[] cellData = unprocessedRowData.Replace("\0", "").Split(cellDelimiterArray, StringSplitOptions.None);
            forwardRowCount = 0;
            bool cellDataCleaned = false;
            // The first row handled, header or not, is cleaned before columns are made, so
            // enclosed and multi-line cells give the right column count.
            if (!headerSet)
            {
                cellData = cleanCellData(cellEncloser, cellEncloserEscaper, cellData, cellDelimiter, rowDelimiter, allRowsUnprocessedData, rowIndex + forwardRowCount, out forwardRowCount);
                cellDataCleaned = true;
                // headerSet stays false, so the same row is tried again once the next chunk
                // arrives.
                if (cellData == null)
                {
                    return null;    //Carried into the next chunk
                }
                //Set column count on first loop
                for (int i = 0; i < cellData.Length; i++)
                {
                    if (readHeader)
                    {
                        headerNames.Add(cellData[i]);
                    }
                    else
                    {
                        headerNames.Add(ROW_HEADER_DEFAULT_COLUMN_NAME_PREFIX + (i + 1));
                    }
                    // Columns are named by zero-based position and typed string, so header names
                    // live only in headerNames, and later rows may not have more cells than this
                    // first row.
                    records.Columns.Add(i.ToString(), typeof(string));
                }
                headerSet = true;
                if (readHeader)
                {
                    // With readHeader the first row supplies names only and adds no data row.
                    return null;    //Don't import
                }
            }
            bool isEmpty = true;
            // A row whose cells are all empty or whitespace is dropped. Without readHeader, the
            // first row reaches this test after setting the columns, so an empty first line still
            // makes a one-column table.
            for (int i = 0; i < cellData.Length; i++)
            {
                if (!string.IsNullOrWhiteSpace(cellData[i]))
                {
                    isEmpty = false;
                    break;
                }
            }
            if (isEmpty)
            {
                return null;    //Empty row!
            }
            // Each row is cleaned only once, since the header path already did it. forwardRowCount
            // is 0 on this path, so rowIndex points at the row's own piece.
            cellData = cellDataCleaned ? cellData : cleanCellData(cellEncloser, cellEncloserEscaper, cellData, cellDelimiter, rowDelimiter, allRowsUnprocessedData, rowIndex + forwardRowCount, out forwardRowCount);
            // DataRowCollection.Add takes the strings as values in column order; fewer cells leave
            // the remaining columns DBNull, and more cells make it throw, which the callers report
            // as a parse failure.
            return cellData == null ? null : records.Rows.Add(cellData);
        }

        /// <summary>
        /// Rebuilds logical cells from pieces split on every cell delimiter, joining pieces that
        /// lie inside an encloser and removing one encloser from each end. cellEnder is true when
        /// the next piece starts a new cell. cellEncloser holds the current cell's encloser, empty
        /// for an unenclosed cell, while localCellEncloser keeps the configured value. Example with
        /// a quote as encloser and escaper and a comma as delimiter: pieces a, "b, c", d give a,
        /// b,c and d.
        /// </summary>
        private static string[] cleanCellData(string cellEncloser, string cellEncloserEscaper, string[] cellData, string cellDelimiter, string rowDelimiter, string[] allRowsUnprocessedData, int rowIndex, out int forwardRowCount)
        {
            bool cellEnder = true;
            List<string> cleanData = new List<string>();
            string localCellEncloser = cellEncloser;
            char[] letters = cellEncloser.ToCharArray();
            forwardRowCount = 0;
            string partialCellData = "";
            for (int i = 0; i < cellData.Length; i++)
            {
                if (!string.IsNullOrEmpty((cellEncloserEscaper + cellEncloser)))
                {
                    // Escaped enclosers are reduced to a bare encloser, for example two quotes to
                    // one, except when a new cell is exactly two enclosers, which is kept so the
                    // test below can treat it as an empty enclosed cell.
                    partialCellData += (cellEnder && cellData[i] == localCellEncloser + localCellEncloser) ? cellData[i] : cellData[i].Replace(cellEncloserEscaper + localCellEncloser, localCellEncloser);
                }
                else
                {
                    partialCellData += (cellData[i]);
                }
                if (cellEnder)
                {
                    // Only the first piece of a cell decides whether the cell is enclosed.
                    if (cellData[i].StartsWith(localCellEncloser))
                    {
                        cellEncloser = localCellEncloser;
                    }
                    else
                    {
                        cellEncloser = "";
                    }
                }
                // A cell is complete when it is unenclosed, when it is exactly two enclosers, or
                // when the gathered text is at least two enclosers long and the piece ends in an
                // unescaped encloser. The second test removes escaped pairs first, so with a quote
                // as encloser and escaper the piece "he said ""hi""" counts as closed even though
                // it ends in an escaped pair.
                if (cellEncloser.Length == 0 || 
                    (partialCellData.Length >= (cellEncloser.Length * 2) && partialCellData.StartsWith(cellEncloser) && partialCellData.EndsWith(cellEncloser) && (cellData[i]).Replace(cellEncloserEscaper + cellEncloser, "").EndsWith(cellEncloser)) ||
                    (cellEnder && cellData[i] == cellEncloser + cellEncloser) ||
                    partialCellData.Length >= (cellEncloser.Length * 2) && (cellData[i]).EndsWith(cellEncloser) &&
                    (string.IsNullOrEmpty(cellEncloserEscaper) || !(cellData[i]).EndsWith(cellEncloserEscaper + cellEncloser)))
                {
                    // For an unenclosed cell both searches are empty, so the text is kept
                    // unchanged.
                    cleanData.Add(replaceLast(replaceFirst(partialCellData, cellEncloser, ""), cellEncloser, ""));
                    partialCellData = "";
                    cellEnder = true;
                }
                else
                {
                    // The cell stays open: the next piece continues it under the same encloser.
                    cellEnder = false;
                    // An unclosed last cell pulls in the next row piece, prefixed with the row
                    // delimiter, and restarts the scan of that piece. The "Length - 1" bound never
                    // pulls the final piece, because that piece is the incomplete tail the caller
                    // carries over: a cell shorter than a chunk that runs into it returns null and
                    // forwardRowCount -1, and the caller carries the whole row with it. A longer
                    // one, or one that the input ends in, keeps its text after the encloser.
                    if (i == cellData.Length - 1 && rowIndex + forwardRowCount + 1 < allRowsUnprocessedData.Length - 1)
                    {
                        //Go to next record!
                        forwardRowCount = forwardRowCount + 1;
                        // Cells after the closing encloser in the pulled piece become further
                        // cells of the same row. Example with newline rows: pieces 1,"x and y",2
                        // give cells 1, x newline y, and 2, with forwardRowCount 1.
                        cellData = (rowDelimiter + allRowsUnprocessedData[rowIndex + forwardRowCount].Replace("\0", "")).Split(new string[] { cellDelimiter }, StringSplitOptions.None);
                        i = -1;
                    }
                    else if (i == cellData.Length - 1 && rowIndex + forwardRowCount + 1 < allRowsUnprocessedData.Length && partialCellData.Length < 4096)
                    {
                        // -1 makes the caller stop this chunk; the cells gathered so far are
                        // discarded and rebuilt when the row is parsed again with more text.
                        forwardRowCount = -1;
                        return null;
                    }
                    else if (i == cellData.Length - 1)
                    {
                        // The input ends inside an enclosed cell: only the opening encloser is
                        // removed, and the rest, delimiters included, is kept.
                        cleanData.Add(replaceFirst(partialCellData, cellEncloser, ""));
                    }
                    else
                    {
                        // The piece ended inside an enclosed cell, so the cell delimiter that
                        // Split removed is put back before the next piece is appended.
                        partialCellData += cellDelimiter;
                    }
                }
            }
            return cleanData.ToArray();
        }

        /// <summary>
        /// search must occur in text, because a -1 position makes Remove throw; with an empty
        /// search nothing is removed or inserted.
        /// </summary>
        public static string replaceFirst(string text, string search, string replace)
        {
            int pos = text.IndexOf(search);
            return text.Remove(pos, search.Length).Insert(pos, replace);
        }

        /// <summary>
        /// Works like replaceFirst on the last occurrence, which is how a closing encloser is cut
        /// off.
        /// </summary>
        public static string replaceLast(string text, string search, string replace)
        {
            int pos = text.LastIndexOf(search);
            return text.Remove(pos, search.Length).Insert(pos, replace);
        }

        /// <summary>
        /// Parses from textFilePath when isFile is set, otherwise from textData, then builds an
        /// object whose dataRecords array holds one object per DataRow, keyed by header name. On
        /// failure jsonRecordSet stays null and errorMessage comes from the parse.
        /// </summary>
        public static bool tryParseTextFileToJSON(string textFilePath, string textData, bool isFile, string rowDelimiter,
            string cellDelimiter, string cellEncloser, string cellEncloserEscaper,
            bool readHeader, string[] requiredHeaderColumns, out string[] headerColumnNames, out Newtonsoft.Json.Linq.JToken jsonRecordSet, out string errorMessage)
        {
            bool success = false;
            jsonRecordSet = null;
            DataTable records;
            if (isFile)
            {
                success = tryParseTextFile(textFilePath, rowDelimiter, cellDelimiter, cellEncloser, cellEncloserEscaper, readHeader, requiredHeaderColumns, out headerColumnNames, out records, out errorMessage);
            }
            else
            {
                success = tryParseText(textData, rowDelimiter, cellDelimiter, cellEncloser, cellEncloserEscaper, readHeader, requiredHeaderColumns, out headerColumnNames, out records, out errorMessage);
            }
            if (success)
            {
                Newtonsoft.Json.Linq.JObject joTasks = new Newtonsoft.Json.Linq.JObject();
                Newtonsoft.Json.Linq.JArray jsonRecordsArray = new Newtonsoft.Json.Linq.JArray();
                joTasks[ROOT_JSON_ARRAY_NAME] = jsonRecordsArray;
                jsonRecordSet = joTasks;
                foreach (DataRow row in records.Rows)
                {
                    Newtonsoft.Json.Linq.JObject jsonRecord = new Newtonsoft.Json.Linq.JObject();
                    for (int cellI = 0; cellI < headerColumnNames.Length; cellI ++)
                    {
                        // Header names become property keys, so a repeated name keeps only the
                        // later column's value; a DBNull cell, from a row shorter than the first,
                        // converts to an empty string.
                        jsonRecord[headerColumnNames[cellI]] = row[cellI].ToString();
                    }
                    jsonRecordsArray.Add(jsonRecord);
                }
                success = true;
            }
            return success;
        }

        public static string replaceControlChars(string text)
        {
            // Turns the two-character texts backslash-r, backslash-n and backslash-t into carriage
            // return, line feed and tab; other backslash pairs stay as they are. Example: the four
            // characters of backslash-r backslash-n become two.
            return text.Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t");
        }
    }
}
