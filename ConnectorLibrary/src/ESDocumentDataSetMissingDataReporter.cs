/*
 * Builds a report of data set records that lack values in chosen fields. A single SQL SELECT is
 * assembled from the caller's data fields, followed by one flag column per missing-data field, and
 * run against a local database file. Only rows where at least one flag reads 'Y' are copied into
 * the output table. The fieldList output, the query columns and the table columns all share one
 * order, so flag columns are found by position after the data fields.
 */
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data;


namespace ConnectorLibrary
{
    public class ESDocumentDataSetMissingDataReporter
    {
        public static string DATA_TABLE_NAME_PRODUCT = "product";
        /// <summary>
        /// Takes the product fields at positions 0, 1, 2 and 4, skipping position 3.
        /// </summary>
        public static List<ESDocumentDataSetRecordField> PRODUCT_DATA_FIELDS = new List<ESDocumentDataSetRecordField>()
                                                                                        {
                                                                                            ESDocumentDataSetRecordField.PRODUCT_FIELDS[0], ESDocumentDataSetRecordField.PRODUCT_FIELDS[1],
                                                                                            ESDocumentDataSetRecordField.PRODUCT_FIELDS[2], ESDocumentDataSetRecordField.PRODUCT_FIELDS[4]
                                                                                        };
        public static ESDocument generateMissingDataReportRecords(string dataSetDbFilePath, string dataSetTableName, string reportWhereClause,
                                                                    List<ESDocumentDataSetMissingReportField> reportDataFields,
                                                                    List<ESDocumentDataSetMissingReportField> reportMissingFields,
                                                                    bool outputMissingFieldDataCounts,
                                                                    out List<ESDocumentDataSetMissingReportField> fieldList, out DataTable missingDataRecordsTable,
                                                                    out Dictionary<int, int> missingFieldDataCounts)
        {
            // The report starts as an error with an empty message, and only the successful query
            // path sets success.
            ESDocument esdMissingDataReport = new ESDocument(WebResultConstants.RESULT_ERROR, "");

            fieldList = new List<ESDocumentDataSetMissingReportField>();
            missingDataRecordsTable = new DataTable();
            string recordSQLSelectClause = "";
            String recordSQLSelectSeparator = "";
            missingFieldDataCounts = new Dictionary<int, int>();
            for (int i = 0; i < reportDataFields.Count; i++)
            {
                ESDocumentDataSetMissingReportField dataField = reportDataFields[i];
                fieldList.Add(dataField);
                // The separator is empty for the first field, so the clause gets no leading comma.
                recordSQLSelectClause += (recordSQLSelectSeparator + dataField.dataFieldName);
                recordSQLSelectSeparator = ",";
            }
            for (int i = 0; i < reportMissingFields.Count; i++)
            {
                ESDocumentDataSetMissingReportField missingField = reportMissingFields[i];
                fieldList.Add(missingField);
                string missingDataCheckField = reportMissingFields[i].dataFieldName;
                // Counts are keyed by position within reportMissingFields, so key 0 is the first
                // missing field.
                missingFieldDataCounts[i] = 0;
                if (!String.IsNullOrWhiteSpace(reportMissingFields[i].customMatchingCondition))
                {
                    // A custom condition is selected unchanged as the flag column, so it must
                    // itself yield 'Y' for a record to count as missing.
                    missingDataCheckField = reportMissingFields[i].customMatchingCondition;
                    recordSQLSelectClause += ", " + reportMissingFields[i].customMatchingCondition;
                }
                else if (missingField.dataType == ESDocumentDataSetRecordField.DATA_TYPE_DECIMAL || missingField.dataType == ESDocumentDataSetRecordField.DATA_TYPE_INT 
                    || missingField.dataType == ESDocumentDataSetRecordField.DATA_TYPE_LONG || missingField.dataType == ESDocumentDataSetRecordField.DATA_TYPE_LONG_DATETIME)
                {
                    // Numeric and long datetime fields treat zero as missing. A NULL value makes
                    // the comparison unknown, so the CASE gives NULL and the record is not flagged
                    // for that field.
                    recordSQLSelectClause += ", CASE WHEN " + missingDataCheckField + " = 0 THEN 'Y' END";
                }
                else
                {
                    recordSQLSelectClause += ", CASE WHEN " + missingDataCheckField + " = '' THEN 'Y' END";
                }
                recordSQLSelectSeparator = ",";
            }
            // The WHERE clause is appended only when the caller's clause is not blank.
            string recordSQLString = "SELECT " + recordSQLSelectClause + " FROM " + dataSetTableName +  (!String.IsNullOrWhiteSpace(reportWhereClause) ? (" WHERE " + reportWhereClause) : "");

            dbResult recordSQLResult = LocalDatabaseConnector.executeQuery(recordSQLString, dataSetDbFilePath);
            if (recordSQLResult.result)
            {
                foreach (ESDocumentDataSetMissingReportField reportField in fieldList)
                {
                    // Columns are named by label in fieldList order, which keeps each row's
                    // ItemArray aligned with them.
                    missingDataRecordsTable.Columns.Add(reportField.dataFieldLabel);
                }
                foreach (DataRow row in recordSQLResult.resultSet.Rows)
                {
                    bool hasMissingData = false;
                    // Flag columns start right after the data fields. With 2 data fields and 3
                    // missing fields, i runs from 2 to 4, and a 'Y' at index 3 increments count
                    // key 1.
                    for (int i = reportDataFields.Count; i < fieldList.Count; i++)
                    {
                        if (row[i].ToString() == "Y")
                        {
                            hasMissingData = true;
                            if (!outputMissingFieldDataCounts)
                            {
                                // When counts are not wanted, one flag is enough to keep the row,
                                // and the counts all stay at 0.
                                break;
                            }
                            else
                            {
                                missingFieldDataCounts[i - reportDataFields.Count]++;
                            }
                        }
                    }
                    if (hasMissingData)
                    {
                        // The whole row is copied, including its flag columns, which hold 'Y' or
                        // are empty.
                        missingDataRecordsTable.Rows.Add(row.ItemArray);
                    }
                }
                esdMissingDataReport.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // The total is the number of flagged rows kept, not the number of rows the query
                // returned.
                esdMissingDataReport.totalDataRecords = missingDataRecordsTable.Rows.Count;
            }
            else
            {
                // On failure, the table has no columns and the status stays error.
                esdMissingDataReport.message = recordSQLResult.message;
            }

            return esdMissingDataReport;
        }
    }
}
