/*
 * Holds the button, key and preset handlers of the adaptor settings form, which let the user try a
 * configured data mapping against its data source and manage adaptor presets. Both test handlers
 * read the chosen mapping, find the selected data source in the data sources grid, look up that
 * source's connection settings in the local database file, and open a non-modal query browser
 * built from those settings and the mapping. The paste helper copies tab- and line-separated
 * clipboard text into a grid and is called by the Ctrl+V handlers of the field grids. The preset
 * handlers save the current configuration as a preset through a modal dialog, add presets from
 * JSON files, remove them, and load one back after optional hook editing, reloading the preset
 * list after each change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
    /// <summary>
    /// The form where the user can configure the adaptor (e.g. map documents)
    /// </summary>
    public partial class AdaptorSettingsForm : Form, IAccountingSettingsForm
    {
        #region Query Builder and Tester Event Handlers

        /// <summary>
        /// Opens a query browser for the mapping picked in the export type list, using the data
        /// source picked in the export data source list. Nothing opens when no mapping is found or
        /// when no grid row carries the resolved data source ID. A failed settings lookup shows an
        /// error box and returns.
        /// </summary>
        private void btnExportTestQuery_Click(object sender, EventArgs e)
        {
            // The selected value is used as the mapping key passed to getAdaptorDataMapping. In
            // the CSV and HTTP branches it is also the AdaptorDataMapping_id that the field
            // queries match.
            int exportType = Convert.ToInt32(cmbExportType.SelectedValue);
            AdaptorDataMapping mapping = AdaptorDataMapping.getAdaptorDataMapping(databaseFile, connectorAdaptorID, exportType); //fetch the mapping that should be tested
            // A null mapping ends the handler without any message.
            if (mapping != null)
            {
                // Combo index 0 leaves the ID at 0, and entry k from 1 upward reads the ID cell of
                // grid row k - 1. The code relies on the combo entries after the first matching
                // the grid rows in order; for example, SelectedIndex 3 takes the ID of grid row 2.
                int dataSourceID = 0;
                if (cmbDataExportDataSource.SelectedIndex > 0)
                    dataSourceID = Convert.ToInt32(dgvDataSources.Rows[cmbDataExportDataSource.SelectedIndex - 1].Cells[DATA_SOURCE_COLUMN_ID].Value);

                // The grid is scanned for the row whose ID cell, compared as text, equals the
                // resolved ID. Only the first match is used, because the break after the switch
                // leaves the loop. If no row matches, for example ID 0 with no row holding 0, the
                // handler ends silently.
                for (int i = 0; i < dgvDataSources.Rows.Count; i++)
                {
                    if (dgvDataSources.Rows[i].Cells[DATA_SOURCE_COLUMN_ID].Value.ToString() == dataSourceID.ToString())
                    {
                        // The type ID cell of the matched row decides which settings table is read
                        // and which query browser opens. A type value not listed in the switch
                        // leaves the loop without opening anything.
                        switch (Convert.ToInt32(dgvDataSources.Rows[i].Cells[DATA_SOURCE_COLUMN_TYPE_ID].Value.ToString()))
                        {
                            case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER: // Microsoft SQL Server
                                // Settings are read by data source ID from the table for this
                                // type. For SQL Server, the location, database name and user name
                                // are passed on together with the mapping's built query.
                                dbResult dbResDataSource = LocalDatabaseConnector.executeQuery("SELECT DataSourceLocation, DataSourceName, DataSourceUserName FROM adaptor_data_source_mssql_server WHERE AdaptorDataSource_id = " + dataSourceID, databaseFile); // get the data source details                                        
                                // Exactly one settings row is required. Zero rows or several rows
                                // are treated like a failed query and end the handler with an
                                // error box.
                                if (dbResDataSource.result && dbResDataSource.resultSet.Rows.Count == 1)
                                {
                                    // Show the query screen
                                    QueryBrowserSQLServer queryForm = new QueryBrowserSQLServer(dbResDataSource.resultSet.Rows[0]["DataSourceLocation"].ToString(), dbResDataSource.resultSet.Rows[0]["DataSourceName"].ToString(), dbResDataSource.resultSet.Rows[0]["DataSourceUserName"].ToString(), mapping.builtDataQuery);
                                    // Show opens the browser without blocking, so this form stays
                                    // usable and each click opens another browser window.
                                    queryForm.Show();
                                } 
                                else 
                                { 
                                    // Error
                                    MessageBox.Show("Unable to obtain the details of the data source.\nTechnical details: " + dbResDataSource.message, "Unable To Obtain Data Source Details", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    return;
                                }
                                break;

                            case (int)AdaptorDataSource.DataSourceTypes.ODBC: // ODBC
                                // ODBC settings supply only the data source name and user name;
                                // the mapping's built query is handed over for testing.
                                dbResult dbResDataSourceODBC = LocalDatabaseConnector.executeQuery("SELECT DataSourceName, DataSourceUserName FROM adaptor_data_source_odbc WHERE AdaptorDataSource_id = " + dataSourceID, databaseFile); // get the data source details                                        
                                if (dbResDataSourceODBC.result && dbResDataSourceODBC.resultSet.Rows.Count == 1)
                                {
                                    // Show the query screen
                                    QueryBrowserODBC queryForm = new QueryBrowserODBC(dbResDataSourceODBC.resultSet.Rows[0]["DataSourceName"].ToString(), dbResDataSourceODBC.resultSet.Rows[0]["DataSourceUserName"].ToString(), mapping.builtDataQuery);
                                    queryForm.Show();
                                }
                                else
                                {
                                    // Error
                                    MessageBox.Show("Unable to obtain the details of the data source.\nTechnical details: " + dbResDataSourceODBC.message, "Unable To Obtain Data Source Details", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    return;
                                }
                                break;

                            case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                                break;

                            case (int)AdaptorDataSource.DataSourceTypes.CSV: // CSV
                                dbResult dbResDataSourceCSV = LocalDatabaseConnector.executeQuery("SELECT FolderLocation, DataFieldDelimiter, DataRowDelimiter, DataFieldEnclosingCharacter, DataFieldEscapingCharacter FROM adaptor_data_source_csv WHERE AdaptorDataSource_id = " + dataSourceID, databaseFile); // get the data source details                                        
                                // On success, the test location is the folder location followed
                                // directly by the mapping's source file location, with no
                                // separator added, so "C:\data\" and "orders.csv" give
                                // "C:\data\orders.csv". The connection timeout is fixed at 100
                                // seconds for this source type.
                                if (dbResDataSourceCSV.result && dbResDataSourceCSV.resultSet.Rows.Count == 1)
                                {
                                    // Show the query screen
                                    string testLocation = dbResDataSourceCSV.resultSet.Rows[0]["FolderLocation"].ToString() + mapping.sourceFileLocation;

                                    // Set default
                                    int connectionTimeoutSeconds = 100;

                                    // The mapping's source table is passed on as the root node.
                                    // The four delimiter and quoting settings come unchanged from
                                    // the CSV settings row.
                                    string dataRootNode = mapping.sourceTable;
                                    string dataFieldDelimiter = dbResDataSourceCSV.resultSet.Rows[0]["DataFieldDelimiter"].ToString();
                                    string dataRowDelimiter = dbResDataSourceCSV.resultSet.Rows[0]["DataRowDelimiter"].ToString();
                                    string dataFieldEnclosingCharacter = dbResDataSourceCSV.resultSet.Rows[0]["DataFieldEnclosingCharacter"].ToString();
                                    string dataFieldEscapingCharacter = dbResDataSourceCSV.resultSet.Rows[0]["DataFieldEscapingCharacter"].ToString();

                                    // Parse import data fields
                                    List<Tuple<string, string, string>> importDataFields = new List<Tuple<string, string, string>>();

                                    // The field list is the union of two selects for the chosen
                                    // mapping and adaptor, both limited to active rows. The first
                                    // covers fields linked to a data_mapping_field row and takes
                                    // the destination name from its FieldName. The second covers
                                    // fields with no such link and uses DestinationField and an
                                    // empty FieldLabel. In both, the source field is
                                    // CustomSourceField when SetCustomSourceField is 'Y' and
                                    // SourceField otherwise. UNION drops identical result rows,
                                    // and the result is sorted by FieldLabel, then
                                    // DestinationFieldLabel.
                                    string dataFieldsQuery = "SELECT SourceFieldLabel, " +
                                        "CASE SetCustomSourceField " +
                                        "WHEN 'Y' THEN CustomSourceField " +
                                        "ELSE SourceField " +
                                        "END AS DataField, " +
                                        "FieldLabel, DestinationFieldLabel, FieldName AS DestinationFieldName " +
                                        "FROM adaptor_data_mapping_field INNER JOIN adaptor_data_mapping ON (adaptor_data_mapping.AdaptorDataMapping_id = adaptor_data_mapping_field.AdaptorDataMapping_id) " +
                                        "LEFT JOIN data_mapping_field ON (adaptor_data_mapping_field.DataMappingField_id = data_mapping_field.DataMappingField_id) " +
                                        "WHERE adaptor_data_mapping.AdaptorDataMapping_id = '" + exportType + "' " +
                                        "AND adaptor_data_mapping_field.DataMappingField_id IS NOT NULL " +
                                        "AND IsActive='Y' " +
                                        "AND ConnectorAdaptor_id = " + connectorAdaptorID + " " +
                                        "UNION " +
                                        "SELECT SourceFieldLabel, " +
                                        "CASE SetCustomSourceField " +
                                        "WHEN 'Y' THEN CustomSourceField " +
                                        "ELSE SourceField " +
                                        "END AS DataField, " +
                                        "'' AS FieldLabel, DestinationFieldLabel, DestinationField AS DestinationFieldName " +
                                        "FROM adaptor_data_mapping_field INNER JOIN adaptor_data_mapping ON (adaptor_data_mapping.AdaptorDataMapping_id = adaptor_data_mapping_field.AdaptorDataMapping_id) " +
                                        "WHERE adaptor_data_mapping.AdaptorDataMapping_id = '" + exportType + "' " +
                                        "AND DataMappingField_id IS NULL " +
                                        "AND IsActive='Y' " +
                                        "AND ConnectorAdaptor_id = " + connectorAdaptorID + " " +
                                        "ORDER BY FieldLabel, DestinationFieldLabel ASC";

                                    dbResult dbResDataFields = LocalDatabaseConnector.executeQuery(dataFieldsQuery, databaseFile);
                                    // If the field query fails, the list stays empty and the
                                    // browser below still opens without field definitions; no
                                    // error box is shown in this branch.
                                    if (dbResDataFields.result)
                                    {
                                        foreach (DataRow row in dbResDataFields.resultSet.Rows)
                                        {
                                            // Encase any data fields with spaces in the label
                                            string sourceField = row["DataField"].ToString();
                                            // Source fields containing a space are wrapped as a
                                            // bracketed quoted name, so "Order Date" becomes
                                            // "['Order Date']" while "Total" stays as it is. Each
                                            // entry pairs the source field with the destination
                                            // field name and the type text "STRING".
                                            importDataFields.Add(new Tuple<string, string, string>((sourceField.Contains(" ")) ? "['" + sourceField + "']" : sourceField, row["DestinationFieldName"].ToString(), "STRING"));
                                        }
                                    }

                                    // Select type 8 is the value the HTTP branch uses for a CSV
                                    // file. The test location goes into the file path argument,
                                    // and the URL and header arguments are empty. The final
                                    // argument, which the HTTP branch fills from
                                    // DataRowFirstIsHeader, is fixed to true.
                                    QueryBrowserJSONXML queryForm = new QueryBrowserJSONXML(8, testLocation, "", "", mapping.sourceMethod, mapping.sourceContent, connectionTimeoutSeconds, dataRootNode, importDataFields, dataFieldDelimiter, dataRowDelimiter, dataFieldEnclosingCharacter, dataFieldEscapingCharacter, true);
                                    queryForm.Show();
                                }
                                else
                                {
                                    // Error
                                    MessageBox.Show("Unable to obtain the details of the data source.\nTechnical details: " + dbResDataSourceCSV.message, "Unable To Obtain Data Source Details", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    return;
                                }
                                break;

                            case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON: // HTTP, file or content (JSON, XML or CSV)
                                // The HTTP settings row supplies the protocol, address, request
                                // headers, timeout and page size. It also supplies the data type
                                // and the CSV delimiter, quoting and header-row settings.
                                dbResult dbResDataSourceJSON = LocalDatabaseConnector.executeQuery("SELECT DataSourceHTTPProtocol, DataSourceAddress, DataSourceRequestHeaders, ConnectionTimeoutSeconds, RecordsPerPageCount, DataSourceDataType, DataFieldDelimiter, DataRowDelimiter, DataFieldEnclosingCharacter, DataFieldEscapingCharacter, DataRowFirstIsHeader FROM adaptor_data_source_http_json WHERE AdaptorDataSource_id = " + dataSourceID, databaseFile); // get the data source details                                        
                                if (dbResDataSourceJSON.result && dbResDataSourceJSON.resultSet.Rows.Count == 1)
                                {
                                    // Initial values
                                    int pageOffset = 0;
                                    // The test location is the protocol, address and the mapping's
                                    // URI location joined directly. In it, {recordsPerPage} is
                                    // replaced by RecordsPerPageCount and {pageOffset} by 0, so
                                    // the test starts at offset 0. For example,
                                    // "/items?limit={recordsPerPage}&offset={pageOffset}" with a
                                    // page size of 50 becomes "/items?limit=50&offset=0".
                                    string testLocation = dbResDataSourceJSON.resultSet.Rows[0]["DataSourceHTTPProtocol"].ToString() + dbResDataSourceJSON.resultSet.Rows[0]["DataSourceAddress"].ToString() + mapping.sourceURILocation.Replace("{recordsPerPage}", dbResDataSourceJSON.resultSet.Rows[0]["RecordsPerPageCount"].ToString()).Replace("{pageOffset}", "" + pageOffset);
                                    string dataSourceHTTPHeaders = dbResDataSourceJSON.resultSet.Rows[0]["DataSourceRequestHeaders"].ToString();
                                    int connectionTimeoutSeconds = Convert.ToInt32(dbResDataSourceJSON.resultSet.Rows[0]["ConnectionTimeoutSeconds"]);
                                    string dataRootNode = mapping.sourceTable;
                                    // The data type drives the select type below and is compared
                                    // as exact text. Only "XML" and "CSV" pick those modes; any
                                    // other value, including "xml" in lower case, is treated as
                                    // JSON.
                                    string sourceDataType = dbResDataSourceJSON.resultSet.Rows[0]["DataSourceDataType"].ToString();
                                    string selectContentType = dbResDataSourceJSON.resultSet.Rows[0]["DataSourceDataType"].ToString();
                                    string dataFieldDelimiter = dbResDataSourceJSON.resultSet.Rows[0]["DataFieldDelimiter"].ToString();
                                    string dataRowDelimiter = dbResDataSourceJSON.resultSet.Rows[0]["DataRowDelimiter"].ToString();
                                    string dataFieldEnclosingCharacter = dbResDataSourceJSON.resultSet.Rows[0]["DataFieldEnclosingCharacter"].ToString();
                                    string dataFieldEscapingCharacter = dbResDataSourceJSON.resultSet.Rows[0]["DataFieldEscapingCharacter"].ToString();
                                    // The header-row setting is kept as text and turned into a
                                    // flag when the browser is created; the flag is true only for
                                    // exactly "Y".
                                    string dataRowFirstIsHeader = dbResDataSourceJSON.resultSet.Rows[0]["DataRowFirstIsHeader"].ToString();

                                    // Parse import data fields
                                    List<Tuple<string, string, string>> importDataFields = new List<Tuple<string, string, string>>();

                                    // This is the same field union as in the CSV branch, for the
                                    // chosen mapping and adaptor.
                                    string dataFieldsQuery = "SELECT SourceFieldLabel, " +
                                        "CASE SetCustomSourceField " +
                                        "WHEN 'Y' THEN CustomSourceField " +
                                        "ELSE SourceField " +
                                        "END AS DataField, " +
                                        "FieldLabel, DestinationFieldLabel, FieldName AS DestinationFieldName " +
                                        "FROM adaptor_data_mapping_field INNER JOIN adaptor_data_mapping ON (adaptor_data_mapping.AdaptorDataMapping_id = adaptor_data_mapping_field.AdaptorDataMapping_id) " +
                                        "LEFT JOIN data_mapping_field ON (adaptor_data_mapping_field.DataMappingField_id = data_mapping_field.DataMappingField_id) " +
                                        "WHERE adaptor_data_mapping.AdaptorDataMapping_id = '" + exportType + "' " +
                                        "AND adaptor_data_mapping_field.DataMappingField_id IS NOT NULL " +
                                        "AND IsActive='Y' " +
                                        "AND ConnectorAdaptor_id = " + connectorAdaptorID + " " +
                                        "UNION " +
                                        "SELECT SourceFieldLabel, " +
                                        "CASE SetCustomSourceField " +
                                        "WHEN 'Y' THEN CustomSourceField " +
                                        "ELSE SourceField " +
                                        "END AS DataField, " +
                                        "'' AS FieldLabel, DestinationFieldLabel, DestinationField AS DestinationFieldName " +
                                        "FROM adaptor_data_mapping_field INNER JOIN adaptor_data_mapping ON (adaptor_data_mapping.AdaptorDataMapping_id = adaptor_data_mapping_field.AdaptorDataMapping_id) " +
                                        "WHERE adaptor_data_mapping.AdaptorDataMapping_id = '" + exportType + "' " +
                                        "AND DataMappingField_id IS NULL " +
                                        "AND IsActive='Y' " +
                                        "AND ConnectorAdaptor_id = " + connectorAdaptorID + " " +
                                        "ORDER BY FieldLabel, DestinationFieldLabel ASC";

                                    dbResult dbResDataFields = LocalDatabaseConnector.executeQuery(dataFieldsQuery, databaseFile);
                                    // Unlike the CSV branch, a failed field query here shows an
                                    // error box with the query's message and ends the handler.
                                    if (dbResDataFields.result)
                                    {
                                        foreach (DataRow row in dbResDataFields.resultSet.Rows)
                                        {
                                            // Source field names are passed as stored, without the
                                            // bracket wrapping the CSV branch applies to names
                                            // containing spaces.
                                            importDataFields.Add(new Tuple<string, string, string>(row["DataField"].ToString(), row["DestinationFieldName"].ToString(), "STRING"));
                                        }

                                        int selectType = 1; // JSON over HTTP
                                        string filePath = "";
                                        if (sourceDataType == "XML")
                                        {
                                            if (testLocation.StartsWith("file:///"))
                                            {
                                                selectType = 4; // XML file
                                                filePath = testLocation.Substring("file:///".Length);
                                            }
                                            else if (testLocation.StartsWith("content-body:///"))
                                            {
                                                selectType = 7; // XML content
                                            }
                                            else
                                            {
                                                selectType = 5; // XML over HTTP
                                            }
                                        }
                                        else if (sourceDataType == "CSV")
                                        {
                                            // CSV sources map to 8 for a file, 11 for inline
                                            // content and 9 over HTTP, using the same prefix
                                            // checks as XML.
                                            if (testLocation.StartsWith("file:///"))
                                            {
                                                selectType = 8; // CSV file
                                                filePath = testLocation.Substring("file:///".Length);
                                            }
                                            else if (testLocation.StartsWith("content-body:///"))
                                            {
                                                selectType = 11; // CSV content
                                            }
                                            else
                                            {
                                                selectType = 9; // CSV over HTTP
                                            }
                                        }
                                        else
                                        {
                                            // Any data type other than exact "XML" or "CSV" uses
                                            // the JSON modes. Over HTTP is also the starting value
                                            // set before these checks.
                                            if (testLocation.StartsWith("file:///"))
                                            {
                                                selectType = 0; // JSON file
                                                filePath = testLocation.Substring("file:///".Length);
                                            }
                                            else if (testLocation.StartsWith("content-body:///"))
                                            {
                                                selectType = 3; // JSON content
                                            }
                                            else
                                            {
                                                selectType = 1; // JSON over HTTP
                                            }
                                        }

                                        // Show the query screen
                                        QueryBrowserJSONXML queryForm = new QueryBrowserJSONXML(selectType, filePath, testLocation, dataSourceHTTPHeaders + (string.IsNullOrEmpty(dataSourceHTTPHeaders) ? "" : "\n") + mapping.sourceHeaders, mapping.sourceMethod, mapping.sourceContent, connectionTimeoutSeconds, dataRootNode, importDataFields, dataFieldDelimiter, dataRowDelimiter, dataFieldEnclosingCharacter, dataFieldEscapingCharacter, (dataRowFirstIsHeader == "Y"));
                                        // The browser receives the source's request headers and
                                        // the mapping's headers, joined by a newline only when the
                                        // source headers are non-empty. So "Accept: a" and "X-Key:
                                        // b" give "Accept: a\nX-Key: b", while empty source
                                        // headers give just the mapping's headers.
                                        queryForm.Show();
                                    }
                                    else
                                    {
                                        // Error
                                        MessageBox.Show("Unable to obtain the details of the data source.\nTechnical details: " + dbResDataFields.message, "Unable To Obtain Data Source Details", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        return;
                                    }
                                }
                                else
                                {
                                    // Error
                                    MessageBox.Show("Unable to obtain the details of the data source.\nTechnical details: " + dbResDataSourceJSON.message, "Unable To Obtain Data Source Details", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    return;
                                }
                                break;

                            case (int)AdaptorDataSource.DataSourceTypes.SQLITE3: // SQLite database
                                // SQLite sources store only a database file path. The SQLite query
                                // browser opens that path together with the mapping's built query.
                                dbResult dbResDataSourceSQLiteDB = LocalDatabaseConnector.executeQuery("SELECT DataSourceFilePath FROM adaptor_data_source_sqlite_db WHERE AdaptorDataSource_id = " + dataSourceID, databaseFile); // get the SQLite DB path                     
                                if (dbResDataSourceSQLiteDB.result && dbResDataSourceSQLiteDB.resultSet.Rows.Count == 1)
                                {
                                    string dataSourceFilePath = dbResDataSourceSQLiteDB.resultSet.Rows[0]["DataSourceFilePath"].ToString();

                                    // Show the query screen
                                    QueryBrowserSQLiteDB queryForm = new QueryBrowserSQLiteDB(dataSourceFilePath, mapping.builtDataQuery);
                                    queryForm.Show();
                                }
                                else
                                {
                                    // Error
                                    MessageBox.Show("Unable to obtain the details of the data source.\nTechnical details: " + dbResDataSourceSQLiteDB.message, "Unable To Obtain Data Source Details", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    return;
                                }
                                break;
                        }
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// Opens a query browser for the mapping picked in the import type list, finding the data
        /// source from the import data source list the same way as the export test. The CSV and
        /// HTTP branches differ from the export test: no field list is queried, and content-body
        /// locations get no mode of their own.
        /// </summary>
        private void btnImportTestQuery_Click(object sender, EventArgs e)
        {
            int importType = Convert.ToInt32(cmbImportType.SelectedValue);
            AdaptorDataMapping mapping = AdaptorDataMapping.getAdaptorDataMapping(databaseFile, connectorAdaptorID, importType); //fetch the mapping that should be tested
            if(mapping != null)
            {
                int dataSourceID = 0;
                // As in the export test, combo index 0 leaves the ID at 0 and index k reads the ID
                // of grid row k - 1.
                if (cmbDataImportDataSource.SelectedIndex > 0)
                    dataSourceID = Convert.ToInt32(dgvDataSources.Rows[cmbDataImportDataSource.SelectedIndex - 1].Cells[DATA_SOURCE_COLUMN_ID].Value);

                // The first grid row whose ID text matches decides the type; with no match the
                // handler ends silently.
                for(int i = 0; i < dgvDataSources.Rows.Count; i++)
                {
                    if(dgvDataSources.Rows[i].Cells[DATA_SOURCE_COLUMN_ID].Value.ToString() == dataSourceID.ToString())
                    {
                        switch(Convert.ToInt32(dgvDataSources.Rows[i].Cells[DATA_SOURCE_COLUMN_TYPE_ID].Value.ToString()))
                        {
                            case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER: // Microsoft SQL Server
                                // SQL Server sources open the SQL Server browser with the stored
                                // location, database and user name and the mapping's built query.
                                // Exactly one settings row is required.
                                dbResult dbResDataSource = LocalDatabaseConnector.executeQuery("SELECT DataSourceLocation, DataSourceName, DataSourceUserName FROM adaptor_data_source_mssql_server WHERE AdaptorDataSource_id = " + dataSourceID, databaseFile); // get the data source details                                        
                                if (dbResDataSource.result && dbResDataSource.resultSet.Rows.Count == 1)
                                {
                                    // Show the query screen
                                    QueryBrowserSQLServer queryForm = new QueryBrowserSQLServer(dbResDataSource.resultSet.Rows[0]["DataSourceLocation"].ToString(), dbResDataSource.resultSet.Rows[0]["DataSourceName"].ToString(), dbResDataSource.resultSet.Rows[0]["DataSourceUserName"].ToString(), mapping.builtDataQuery);
                                    queryForm.Show();
                                }
                                else
                                {
                                    // Error
                                    MessageBox.Show("Unable to obtain the details of the data source.\nTechnical details: " + dbResDataSource.message, "Unable To Obtain Data Source Details", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    return;
                                }
                                break;

                            case (int)AdaptorDataSource.DataSourceTypes.ODBC: // ODBC
                                // ODBC sources pass only the stored name and user name with the
                                // built query. A missing or duplicated settings row shows an error
                                // and returns.
                                dbResult dbResDataSourceODBC = LocalDatabaseConnector.executeQuery("SELECT DataSourceName, DataSourceUserName FROM adaptor_data_source_odbc WHERE AdaptorDataSource_id = " + dataSourceID, databaseFile); // get the data source details                                        
                                if (dbResDataSourceODBC.result && dbResDataSourceODBC.resultSet.Rows.Count == 1)
                                {
                                    // Show the query screen
                                    QueryBrowserODBC queryForm = new QueryBrowserODBC(dbResDataSourceODBC.resultSet.Rows[0]["DataSourceName"].ToString(), dbResDataSourceODBC.resultSet.Rows[0]["DataSourceUserName"].ToString(), mapping.builtDataQuery);
                                    queryForm.Show();
                                }
                                else
                                {
                                    // Error
                                    MessageBox.Show("Unable to obtain the details of the data source.\nTechnical details: " + dbResDataSourceODBC.message, "Unable To Obtain Data Source Details", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    return;
                                }
                                break;

                            case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                                break;

                            case (int)AdaptorDataSource.DataSourceTypes.CSV: // CSV
                                dbResult dbResDataSourceCSV = LocalDatabaseConnector.executeQuery("SELECT FolderLocation, DataFieldDelimiter, DataRowDelimiter, DataFieldEnclosingCharacter, DataFieldEscapingCharacter FROM adaptor_data_source_csv WHERE AdaptorDataSource_id = " + dataSourceID, databaseFile); // get the data source details                                        
                                // Here the test location is the folder location followed directly
                                // by the mapping's source URI location, where the export test uses
                                // the source file location. The timeout is again fixed at 100
                                // seconds.
                                if (dbResDataSourceCSV.result && dbResDataSourceCSV.resultSet.Rows.Count == 1)
                                {
                                    // Show the query screen
                                    string testLocation = dbResDataSourceCSV.resultSet.Rows[0]["FolderLocation"].ToString() + mapping.sourceURILocation;
                                    
                                    // Set default
                                    int connectionTimeoutSeconds = 100;

                                    string dataRootNode = mapping.sourceTable;
                                    string dataFieldDelimiter = dbResDataSourceCSV.resultSet.Rows[0]["DataFieldDelimiter"].ToString();
                                    string dataRowDelimiter = dbResDataSourceCSV.resultSet.Rows[0]["DataRowDelimiter"].ToString();
                                    string dataFieldEnclosingCharacter = dbResDataSourceCSV.resultSet.Rows[0]["DataFieldEnclosingCharacter"].ToString();
                                    string dataFieldEscapingCharacter = dbResDataSourceCSV.resultSet.Rows[0]["DataFieldEscapingCharacter"].ToString();

                                    // Parse import data fields
                                    List<Tuple<string, string, string>> importDataFields = new List<Tuple<string, string, string>>();

                                    // The field list handed to the browser is empty because no
                                    // field query runs for imports. The CSV file mode value 8 and
                                    // a fixed true final flag are used as in the export test.
                                    QueryBrowserJSONXML queryForm = new QueryBrowserJSONXML(8, testLocation, "", "", mapping.sourceMethod, mapping.sourceContent, connectionTimeoutSeconds, dataRootNode, importDataFields, dataFieldDelimiter, dataRowDelimiter, dataFieldEnclosingCharacter, dataFieldEscapingCharacter, true);
                                    queryForm.Show();
                                }
                                else
                                {
                                    // Error
                                    MessageBox.Show("Unable to obtain the details of the data source.\nTechnical details: " + dbResDataSourceCSV.message, "Unable To Obtain Data Source Details", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    return;
                                }
                                break;

                            case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON: // HTTP or file (JSON, XML or CSV)
                                // The same HTTP settings row as in the export test is read, and
                                // exactly one row is required.
                                dbResult dbResDataSourceJSON = LocalDatabaseConnector.executeQuery("SELECT DataSourceHTTPProtocol, DataSourceAddress, DataSourceRequestHeaders, ConnectionTimeoutSeconds, RecordsPerPageCount, DataSourceDataType, DataFieldDelimiter, DataRowDelimiter, DataFieldEnclosingCharacter, DataFieldEscapingCharacter, DataRowFirstIsHeader FROM adaptor_data_source_http_json WHERE AdaptorDataSource_id = " + dataSourceID, databaseFile); // get the data source details                                        
                                if (dbResDataSourceJSON.result && dbResDataSourceJSON.resultSet.Rows.Count == 1)
                                {
                                    // Show the query screen
                                    int pageOffset = 0;
                                    // Placeholders are filled as in the export test:
                                    // {recordsPerPage} with the stored page size and {pageOffset}
                                    // with 0.
                                    string testLocation = dbResDataSourceJSON.resultSet.Rows[0]["DataSourceHTTPProtocol"].ToString() + dbResDataSourceJSON.resultSet.Rows[0]["DataSourceAddress"].ToString() + mapping.sourceURILocation.Replace("{recordsPerPage}", dbResDataSourceJSON.resultSet.Rows[0]["RecordsPerPageCount"].ToString()).Replace("{pageOffset}", "" + pageOffset);
                                    string dataSourceHTTPHeaders = dbResDataSourceJSON.resultSet.Rows[0]["DataSourceRequestHeaders"].ToString();
                                    int connectionTimeoutSeconds = Convert.ToInt32(dbResDataSourceJSON.resultSet.Rows[0]["ConnectionTimeoutSeconds"]);
                                    string dataRootNode = mapping.sourceTable;
                                    string sourceDataType = dbResDataSourceJSON.resultSet.Rows[0]["DataSourceDataType"].ToString();
                                    string selectContentType = dbResDataSourceJSON.resultSet.Rows[0]["DataSourceDataType"].ToString();
                                    string dataFieldDelimiter = dbResDataSourceJSON.resultSet.Rows[0]["DataFieldDelimiter"].ToString();
                                    string dataRowDelimiter = dbResDataSourceJSON.resultSet.Rows[0]["DataRowDelimiter"].ToString();
                                    string dataFieldEnclosingCharacter = dbResDataSourceJSON.resultSet.Rows[0]["DataFieldEnclosingCharacter"].ToString();
                                    string dataFieldEscapingCharacter = dbResDataSourceJSON.resultSet.Rows[0]["DataFieldEscapingCharacter"].ToString();
                                    string dataRowFirstIsHeader = dbResDataSourceJSON.resultSet.Rows[0]["DataRowFirstIsHeader"].ToString();
                                    
                                    // Parse import data fields
                                    List<Tuple<string, string, string>> importDataFields = new List<Tuple<string, string, string>>();

                                    int selectType = 1; // JSON over HTTP
                                    string filePath = "";
                                    if(sourceDataType == "XML")
                                    {
                                        if (testLocation.StartsWith("file:///"))
                                        {
                                            selectType = 4; // XML file
                                            filePath = testLocation.Substring("file:///".Length);
                                        }
                                        else
                                        {
                                            selectType = 5; // XML over HTTP
                                        }
                                    }
                                    else if(sourceDataType == "CSV")
                                    {
                                        if (testLocation.StartsWith("file:///"))
                                        {
                                            selectType = 8; // CSV file
                                            filePath = testLocation.Substring("file:///".Length);
                                        }
                                        else
                                        {
                                            selectType = 9; // CSV over HTTP
                                        }
                                    }
                                    else
                                    {
                                        if (testLocation.StartsWith("file:///"))
                                        {
                                            selectType = 0; // JSON file
                                            filePath = testLocation.Substring("file:///".Length);
                                        }
                                    }

                                    QueryBrowserJSONXML queryForm = new QueryBrowserJSONXML(selectType, filePath, testLocation, dataSourceHTTPHeaders + (string.IsNullOrEmpty(dataSourceHTTPHeaders) ? "" : "\n") + mapping.sourceHeaders, mapping.sourceMethod, mapping.sourceContent, connectionTimeoutSeconds, dataRootNode, importDataFields, dataFieldDelimiter, dataRowDelimiter, dataFieldEnclosingCharacter, dataFieldEscapingCharacter, (dataRowFirstIsHeader == "Y"));
                                    // Headers are joined as in the export test: source headers, a
                                    // newline only if they are non-empty, then the mapping's
                                    // headers. The browser opens non-modally.
                                    queryForm.Show();
                                }
                                else
                                {
                                    // Error
                                    MessageBox.Show("Unable to obtain the details of the data source.\nTechnical details: " + dbResDataSourceJSON.message, "Unable To Obtain Data Source Details", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    return;
                                }
                                break;

                            case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                                break;
                        }
                        break;
                    }
                }
            }
            

        }

        // Fills data from the clipboard into a datagridview
        private void pasteClipboardDataintoDataGridView(DataGridView dataGridView, DataGridViewCell selectedCell, bool allowNewRows)
        {
            // Any exception inside the paste is caught and discarded, so a failure ends the paste
            // silently and leaves cells already written in place. The paste never adds rows; it
            // stops at the grid's last row.
            try
            {
                DataObject o = (DataObject)Clipboard.GetDataObject();
                // Only text content is pasted; other clipboard formats leave the grid unchanged.
                if (o.GetDataPresent(DataFormats.Text))
                {
                    // Trailing carriage returns and line feeds are trimmed first, so a final line
                    // break does not produce an empty last row. The text is then split into rows
                    // on "\r\n" only, so lines ending in a bare "\n" stay in one row. For example,
                    // "a\tb\r\nc\td\r\n" gives the rows "a\tb" and "c\td".
                    string[] pastedRows = Regex.Split(o.GetData(DataFormats.Text).ToString().TrimEnd("\r\n".ToCharArray()), "\r\n");

                    // The selected cell is the top-left anchor: r and c start at its row and
                    // column, and r moves down one row per pasted line.
                    int r = selectedCell.RowIndex;
                    int c = selectedCell.ColumnIndex;
                    int origRows = dataGridView.Rows.Count;

                    foreach (string pastedRow in pastedRows)
                    {
                        string[] pastedRowCells = pastedRow.Split('\t');

                        // A single value with no tab or line break is written into every selected
                        // cell, whatever their positions, and the loop then ends.
                        if (pastedRows.Length == 1 && pastedRowCells.Length == 1)
                        {
                            DataGridViewCell[] cells = new DataGridViewCell[dataGridView.SelectedCells.Count];
                            dataGridView.SelectedCells.CopyTo(cells, 0);
                            foreach (DataGridViewCell cell in cells)
                            {
                                cell.Value = pastedRowCells[0];
                            }
                            break;
                        }
                        else
                        {
                            // Pasted lines past the grid's last row stop the paste, and values
                            // past the last column are dropped. For example, two lines of two
                            // values pasted at row 2, column 6 of an eight-column grid fill
                            // columns 6 and 7 of rows 2 and 3. A third value on each line would be
                            // ignored.
                            if (r < dataGridView.Rows.Count)
                            {
                                for (int i = 0; i < pastedRowCells.Length; i++)
                                {
                                    if (i + c < dataGridView.Columns.Count)
                                    {
                                        dataGridView.Rows[r].Cells[i + c].Value = pastedRowCells[i];
                                    }
                                }
                            }
                            else
                            {
                                break;
                            }
                            r++;
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Ctrl+V in the export fields grid pastes only when the first entry of the grid's selected
        /// cells is in column index 7, and that cell becomes the paste anchor. The loop always
        /// stops after the first entry, so no other selected cell decides whether the paste runs.
        /// </summary>
        private void dgvExportDataFields_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.V && e.Control)
            {
                foreach (DataGridViewCell selectedCell in dgvExportDataFields.SelectedCells)
                {
                    if (selectedCell.ColumnIndex == 7)
                    {
                        pasteClipboardDataintoDataGridView(dgvExportDataFields, selectedCell, true);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// The same rule applies to the import fields grid: Ctrl+V pastes only when the first
        /// selected cell is in column index 7, anchored at that cell.
        /// </summary>
        private void dgvImportDataFields_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.V && e.Control)
            {
                foreach (DataGridViewCell selectedCell in dgvImportDataFields.SelectedCells)
                {
                    if (selectedCell.ColumnIndex == 7)
                    {
                        pasteClipboardDataintoDataGridView(dgvImportDataFields, selectedCell, true);
                    }
                    break;
                }
            }
        }
        #endregion

        #region Adaptor Preset Event Handlers
        /// <summary>
        /// Builds a preset from the adaptor's current configuration and opens the preset dialog.
        /// The actual save runs from the dialog's saved event while the dialog is still open.
        /// Saving is refused with an error box when the connector database version cannot be read
        /// or is blank.
        /// </summary>
        private void btnAdaptorPresetSave_Click(object sender, EventArgs e)
        {
            bool allowPresetSave = true;
            string presetSaveErrorMessage = "";
            AdaptorPresetGeneric1 adaptorPreset = new AdaptorPresetGeneric1();
            adaptorPreset.adaptorTypeID = ADAPTOR_TYPE_ID;
            // The version read from the database file is stored in the preset; a null, empty or
            // whitespace-only value blocks the save.
            string connectorDBVersion = ConnectorHostConfig.getConnectorDBVersion(databaseFile);
            if (!string.IsNullOrWhiteSpace(connectorDBVersion))
            {
                adaptorPreset.connectorDBVersion = connectorDBVersion;
            }
            else
            {
                allowPresetSave = false;
                presetSaveErrorMessage = "Unable to get adaptor to save the preset.\n\nError: Unable to get connector database version.";
            }

            // These steps run in order: the preset's data is loaded for this adaptor, then hooks
            // are added from that data and from the adaptor's data sources. The resulting hooks
            // are what the dialog lets the user edit.
            if (allowPresetSave)
            {
                // Load adaptor preset data from the three core sources (e.g. data mappings and operation settings)
                adaptorPreset.loadPresetDataFromAdaptor(databaseFile, connectorAdaptorID);

                // Add preset hooks from the preset data and db sources
                adaptorPreset.addPresetHooksFromPresetData();
                adaptorPreset.addPresetHooksFromGenericAdaptorDataSources();
            }

            if (allowPresetSave)
            {
                // Show the form to configure the preset for save
                AdaptorPresetForm presetForm = new AdaptorPresetForm(adaptorPreset.dataHooks);
                // The handler captures this preset and this dialog, so each click builds a fresh
                // preset and a fresh subscription.
                presetForm.presetSavedEvent += () => savePreset(presetForm, adaptorPreset);
                // ShowDialog blocks here until the dialog closes, which savePreset does after a
                // successful save.
                presetForm.ShowDialog();                
            }
            else
            {             
               MessageBox.Show(presetSaveErrorMessage, "Unable To Save Preset", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Copies the name, description, edited hooks and file path from the dialog into the preset
        /// and sets the adaptor type again. It then saves the preset to that file path and the
        /// connector database.
        /// </summary>
        private void savePreset(AdaptorPresetForm presetForm, AdaptorPreset adaptorPreset)
        {
            // Configure the preset before save
            adaptorPreset.presetName = presetForm.getPresetName();
            adaptorPreset.presetDescription = presetForm.getPresetDescription();
            adaptorPreset.adaptorTypeID = ADAPTOR_TYPE_ID;
            adaptorPreset.dataHooks = presetForm.getPresetDataHooks();

            // Save the preset to the file system and Connector database
            dbResult dbRes = adaptorPreset.saveAdaptorPresetToConnector(databaseFile, presetForm.getPresetFilePath());
            // On success the dialog closes and the preset list reloads so the new preset appears.
            // On failure the dialog stays open behind an error box, so the user can change the
            // input and save again.
            if (dbRes.result)
            {
                presetForm.Close();
                loadAdaptorPresets();
            }
            else
            {
                MessageBox.Show("Unable to save the preset to the file system and Connector.\n\nError: " + dbRes.message, "Unable To Save Preset", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Adds a preset from a JSON file the user chooses; cancelling the file dialog does
        /// nothing.
        /// </summary>
        private void btnAdaptorPresetAdd_Click(object sender, EventArgs e)
        {
            OpenFileDialog loadPreset = new OpenFileDialog();

            loadPreset.Filter = "json files (*.json)|*.json";
            loadPreset.FilterIndex = 0;
            loadPreset.RestoreDirectory = true;

            int presetID = 0;
            if (loadPreset.ShowDialog() == DialogResult.OK)
            {
                // The file is registered for this adaptor type, and the new preset ID comes back
                // through the out argument.
                dbResult dbRes = AdaptorPreset.addAdaptorPresetToConnectorFromFile(databaseFile, loadPreset.FileName, ADAPTOR_TYPE_ID, out presetID);
                if (dbRes.result)
                {
                    loadAdaptorPresets();
                    // The selection relies on the reloaded list ending with the newly added
                    // preset.
                    if (cmbAdaptorPresets.Items.Count > 0)
                    {
                        // Select the newly added item
                        cmbAdaptorPresets.SelectedIndex = cmbAdaptorPresets.Items.Count - 1;
                    }
                }
                else
                {
                    MessageBox.Show("Unable to add the preset to the Connector.\n\nError: " + dbRes.message, "Unable To Add Preset", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Removes the preset selected in the list from the connector database by its selected
        /// value and reloads the list. An empty list makes the button do nothing.
        /// </summary>
        private void btnAdaptorPresetRemove_Click(object sender, EventArgs e)
        {
            if (cmbAdaptorPresets.Items.Count > 0)
            {
                dbResult dbRes = AdaptorPreset.removeAdaptorPresetToDatabase(databaseFile, Convert.ToInt32(cmbAdaptorPresets.SelectedValue.ToString()));
                if (dbRes.result)
                {
                    loadAdaptorPresets();
                }
                else
                {
                    MessageBox.Show("Unable to remove the preset to the Connector.\n\nError: " + dbRes.message, "Unable To Remove Preset", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Loads the selected preset into the adaptor only after the user answers Yes. Cancel is
        /// the default button, and No or Cancel do nothing.
        /// </summary>
        private void btnAdaptorPresetLoad_Click(object sender, EventArgs e)
        {
            if (cmbAdaptorPresets.SelectedValue != null && MessageBox.Show("Do you wish to load in the adaptor preset?\n\nThe preset may irreversibly change existing configurations of data imports, data exports, and properties for this adaptor.", "Load Adaptor Preset?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3) == DialogResult.Yes)
            {
                AdaptorPreset adaptorPreset;
                // The preset is read for this adaptor type, using the selected ID and the
                // application's deployment data directory.
                dbResult dbRes = AdaptorPreset.getAdaptorPresetFromFile(databaseFile,
                    Convert.ToInt32(cmbAdaptorPresets.SelectedValue.ToString()),
                    ADAPTOR_TYPE_ID,
                    appDeploymentDataDirectory,
                    out adaptorPreset);

                if (dbRes.result)
                {
                    // When the preset carries at least one data hook, the user edits the hooks in
                    // a modal dialog, and the preset is applied from that dialog's saved event
                    // with the edited values. Without hooks, including a null hook collection, the
                    // preset is applied at once with its own hooks.
                    if (adaptorPreset.dataHooks != null && adaptorPreset.dataHooks.Keys.Count > 0)
                    {
                        dataHookForm = new AdaptorPresetDataHooksForm(adaptorPreset.dataHooks);
                        // The handler reads the dataHookForm field when the event fires, so it
                        // uses whichever form that field holds at that moment.
                        dataHookForm.dataHooksSavedEvent += () => loadAdaptorPreset(dataHookForm.getDataHooks());
                        dataHookForm.ShowDialog();
                    }
                    else
                    {
                        // No preset data hooks
                        loadAdaptorPreset(adaptorPreset.dataHooks);
                    }                    
                }
                else
                {
                    // This branch runs when reading the preset fails; nothing is changed, and the
                    // message carries the returned error.
                    MessageBox.Show("Unable to load the preset and configure the adaptor.\n\nError: " + dbRes.message, "Unable To Load Preset", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

        }
        #endregion
    }
}
