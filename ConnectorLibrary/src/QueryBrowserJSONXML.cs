/*
 * Provides a Windows Forms screen where a user picks a data format (JSON, XML or CSV) and a data
 * location (a file path that may hold wildcards, an HTTP request, the Raw Data tab text or the
 * HTTP Request Body tab text), runs a query, and sees the extracted records in a grid. The current
 * choice lives in two private ints, dataType and dataSourceLocation. The ribbon click handlers and
 * setDataSourceBasedOnType set them, and setDataSourceForm mirrors them into checked ribbon
 * buttons and enabled inputs. Run Query dispatches on the location to one of four readers, each
 * turning its input into JSON tokens (XML through Json.NET's SerializeXmlNode, CSV through
 * UtilsDataParserTextFile) and passing them to processRecordSet. processRecordSet builds result
 * columns from the Data Fields table, selects records with the record set path, and fills one grid
 * row per record, while every step logs progress or errors to the Result Status box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Text.RegularExpressions;
using System.Web;
using System.Drawing;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;
using ConnectorLibrary.Properties;
using System.Diagnostics;

namespace ConnectorLibrary
{
    /// <summary>
    /// UI screen that allows a user to query JSON, XML or CSV data from a file, a web service over HTTP, or raw text,
    /// using settings such as the URL, request headers and record set path input by the user, for testing purposes.
    /// </summary>
    public class QueryBrowserJSONXML : System.Windows.Forms.Form
    {
        /// <summary>
        /// Public source codes pack format and location into one number: 0–3 are JSON, 4–7 XML and
        /// 8–11 CSV, each group ordered file, HTTP, raw tab, request body tab.
        /// setDataSourceBasedOnType splits a code into the private dataType and dataSourceLocation
        /// pair, so for example 9 becomes CSV plus HTTP request.
        /// </summary>
        public const int DATA_SOURCE_TYPE_JSON_FILE = 0;
        public const int DATA_SOURCE_TYPE_JSON_HTTP = 1;
        public const int DATA_SOURCE_TYPE_JSON_RAW = 2;
        public const int DATA_SOURCE_TYPE_JSON_CONTENT_BODY = 3;

        public const int DATA_SOURCE_TYPE_XML_FILE = 4;
        public const int DATA_SOURCE_TYPE_XML_HTTP = 5;
        public const int DATA_SOURCE_TYPE_XML_RAW = 6;
        public const int DATA_SOURCE_TYPE_XML_CONTENT_BODY = 7;

        public const int DATA_SOURCE_TYPE_CSV_FILE = 8;
        public const int DATA_SOURCE_TYPE_CSV_HTTP = 9;
        public const int DATA_SOURCE_TYPE_CSV_RAW = 10;
        public const int DATA_SOURCE_TYPE_CSV_CONTENT_BODY = 11;

        /// <summary>
        /// Values offered by the Data Type combo column of the Data Fields grid and matched exactly
        /// in processRecordSet to pick a typed field getter; an empty cell or any other text is
        /// read as a string.
        /// </summary>
        public const string DATA_FIELD_TYPE_STRING = "STRING";
        public const string DATA_FIELD_TYPE_INTEGER = "INTEGER";
        public const string DATA_FIELD_TYPE_LONG = "LONG";
        public const string DATA_FIELD_TYPE_DECIMAL = "DECIMAL";

        /// <summary>
        /// runQueryFromWebservice checks whether the raw URL text begins with this prefix and, if
        /// so, reads a local file through FileWebRequest instead of sending an HTTP request.
        /// </summary>
        public const string URL_LOCAL_FILE_SUFFIX = "file:///";
        public const string URL_CONTENT_BODY_SUFFIX = "content-body:///";

        /// <summary>
        /// Header line prefixes matched case-insensitively at the start of each trimmed header
        /// line. Content-Type, User-Agent and Accept are routed to their dedicated HttpWebRequest
        /// properties, because HttpWebRequest's header collection refuses those restricted headers
        /// when they are added directly.
        /// </summary>
        public const string HTTP_HEADER_CONTENT_TYPE_NAME = "Content-Type:";
        public const string HTTP_HEADER_ACCEPT = "Accept:";
        /// <summary>
        /// Compared against the whole trimmed header line, ignoring case; a match makes the POST or
        /// PUT body gzip-compressed before sending, and the line is still added as an ordinary
        /// header.
        /// </summary>
        public const string HTTP_HEADER_CONTENT_ENCODING_GZIP = "Content-Encoding: Gzip";
        public const string HTTP_HEADER_USER_AGENT_NAME = "User-Agent:";
        /// <summary>
        /// Method names in the same order as the items of cmbHTTPRequestMethod, so indexes 0–3 map
        /// to GET, POST, PUT and DELETE both when the form is filled and when a request is built.
        /// </summary>
        public const string HTTP_METHOD_GET = "GET";
        public const string HTTP_METHOD_POST = "POST";
        public const string HTTP_METHOD_PUT = "PUT";
        public const string HTTP_METHOD_DELETE = "DELETE";

        public const string DATA_FILES_INCOMPLETE_FILE_NAME = "Data-Files-Incomplete.lock";
        /// <summary>
        /// runQueryFromFile strips this text out of the file path before evaluating it, so a path
        /// that carries it still resolves to the files on disk.
        /// </summary>
        public const string DATA_FILES_INCOMPLETE_FILE_PARAM_NAME_IGNORE = "?ignore-data-files-incomplete-lock";

        /// <summary>
        /// Limit for echoing a request body into the status log; a 1500-character body is shown as
        /// its first 1000 characters followed by "...".
        /// </summary>
        public const int LOG_REQUEST_BODY_MAX_CHAR_LENGTH = 1000;

        /// <summary>
        /// Private format codes, numbered separately from the public source codes above; dataType
        /// always holds one of these three values.
        /// </summary>
        private const int DATA_SOURCE_TYPE_JSON = 1;
        private const int DATA_SOURCE_TYPE_XML = 2;
        private const int DATA_SOURCE_TYPE_CSV = 3;

        /// <summary>
        /// Private location codes held in dataSourceLocation; btnRunQuery_Click and
        /// setDataSourceForm both switch on them.
        /// </summary>
        private const int DATA_SOURCE_LOCATION_FILE = 1;
        private const int DATA_SOURCE_LOCATION_HTTP_REQUEST = 2;
        private const int DATA_SOURCE_LOCATION_RAW_DATA_TAB = 3;
        private const int DATA_SOURCE_LOCATION_REQUEST_BODY_TAB = 4;

        /// <summary>
        /// Item indexes in cmbCSVFirstRowContainsHeaders, whose items are "Yes" then "No"; every
        /// CSV parse call passes true when index 0 is selected.
        /// </summary>
        private const int DATA_SOURCE_TYPE_CSV_READ_HEADER_ROW_YES_INDEX = 0;
        private const int DATA_SOURCE_TYPE_CSV_READ_HEADER_ROW_NO_INDEX = 1;

        /// <summary>
        /// Current format and location, defaulting to JSON read from a file; every reader checks
        /// dataType, and the Run Query button dispatches on dataSourceLocation.
        /// </summary>
        private int dataType = DATA_SOURCE_TYPE_JSON;
        private int dataSourceLocation = DATA_SOURCE_LOCATION_FILE;

        /// <summary>
        /// Number of records expected per page when querying web service data
        /// </summary>
        private int recordsPerPage = 100;
        /// <summary>
        /// Disposed by Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Label label2;
        private TextBox txtFilePath;
        private Label label3;
        private TextBox txtURLPath;
        private RichTextBox rchHTTPRequestHeaders;
        private Label label4;
        private TextBox txtHTTPTimeout;
        private Label label5;
        /// <summary>
        /// Data Fields grid: cell 0 holds the field expression, cell 1 the alias used as the result
        /// column header, and cell 2 the data type. The grid keeps a trailing new row for user
        /// entry, which is why the loops over it stop at Count - 1.
        /// </summary>
        private DataGridView dgvDataFields;
        private Label label6;
        private TextBox txtRecordSetPath;
        private Label label7;
        private Button btnRunQuery;
        /// <summary>
        /// Result tabs by index: 0 Result Set, 1 Result Status, 2 Raw Data, 3 HTTP Request Body;
        /// the code selects them by these numbers.
        /// </summary>
        private TabControl tbcResults;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private DataGridView dgvResultSet;
        private Button btnLocateDataFile;
        private TabPage tabPage3;
        private RichTextBox rtbResultStatus;
        /// <summary>
        /// Raw Data tab text: the file and HTTP readers write fetched or converted data into it,
        /// and the raw-data location reads it back as its input.
        /// </summary>
        private RichTextBox rchRawData;
        private DataGridViewTextBoxColumn DataField;
        private DataGridViewTextBoxColumn FieldAlias;
        private DataGridViewComboBoxColumn DataType;
        private Label label8;
        private TabPage tabPage4;
        private Label label53;
        private ComboBox cmbHTTPRequestMethod;
        /// <summary>
        /// HTTP Request Body tab text: it is sent as the body of POST and PUT requests, and it also
        /// serves as the input when the request body tab location is chosen.
        /// </summary>
        private RichTextBox rchHTTPPostRequestBody;
        private TabControl tabControl1;
        private TabPage tabPage5;
        private TabPage tabPage6;
        private TextBox txtDataFieldEscapingCharacter;
        private Label label9;
        private TextBox txtDataFieldEnclosingCharacter;
        private Label label10;
        private TextBox txtDataRowDelimiter;
        private TextBox txtDataFieldDelimiter;
        private Label label11;
        private Label label12;
        private Ribbon ribMenu;
        private RibbonTab ribbonTab1;
        private RibbonPanel ribbonPanel1;
        private RibbonPanel ribbonPanel2;
        private RibbonButton ribButtonDataTypeJSON;
        private RibbonButton ribButtonDataTypeXML;
        private RibbonButton ribButtonDataTypeCSV;
        private RibbonButton ribButtonDataLocationFile;
        private RibbonButton ribButtonDataLocationHTTPRequest;
        private RibbonButton ribButtonDataLocationRawDataTab;
        private RibbonButton ribButtonDataLocationRequestBodyTab;
        private RibbonPanel ribbonPanel3;
        private RibbonButton rubBtnDocsQueryBrowser;
        private RibbonButton rubBtnDocsFieldFunctions;
        private ComboBox cmbCSVFirstRowContainsHeaders;
        private Label label1;
        
        /// <summary>
        /// Builds the form with designer defaults (15-second timeout, comma field delimiter, quote
        /// enclosing character, backslash escape), selects "Yes" for header rows and syncs the
        /// ribbon to the default JSON-from-file choice. The method combo is left unselected here;
        /// runQueryFromWebservice then falls back to GET.
        /// </summary>
        public QueryBrowserJSONXML()
        {
            InitializeComponent();
            cmbCSVFirstRowContainsHeaders.SelectedIndex = DATA_SOURCE_TYPE_CSV_READ_HEADER_ROW_YES_INDEX;
            setDataSourceForm();
        }

        /// <summary>
        /// Convenience overload that supplies the CSV defaults: comma field delimiter, the escaped
        /// text "\r\n" as row delimiter (backslash characters, not control characters), a double
        /// quote as enclosing character, a backslash as escape character, and a first row that
        /// holds headers.
        /// </summary>
        public QueryBrowserJSONXML(int dataSourceType, string filePath, string urlPath, string httpRequestHeaders,
            string httpRequestMethod, string httpRequestBody, int httpTimeoutSeconds, string jsonRecordSetPath,
            List<Tuple<String, String, String>> dataFields)
        {
            initializeUI(dataSourceType, filePath, urlPath, httpRequestHeaders, httpRequestMethod, httpRequestBody, httpTimeoutSeconds, jsonRecordSetPath, dataFields, ",", "\\r\\n", "\"", "\\", true);
        }

        /// <summary>
        /// Full constructor that lets callers set every CSV reader option as well as the HTTP and
        /// record settings.
        /// </summary>
        public QueryBrowserJSONXML(int dataSourceType, string filePath, string urlPath, string httpRequestHeaders,
            string httpRequestMethod, string httpRequestBody, int httpTimeoutSeconds, string jsonRecordSetPath,
            List<Tuple<String, String, String>> dataFields, string dataFieldDelimiter, string dataRowDelimiter, string dataFieldEnclosingCharacter, string dataFieldEscapingCharacter, bool firstDataRowContainsHeaders)
        {
            initializeUI(dataSourceType, filePath, urlPath, httpRequestHeaders, httpRequestMethod, httpRequestBody, httpTimeoutSeconds, jsonRecordSetPath, dataFields, dataFieldDelimiter, dataRowDelimiter, dataFieldEnclosingCharacter, dataFieldEscapingCharacter, firstDataRowContainsHeaders);
        }

        /// <summary>
        /// Shared setup for the parameterised constructors. InitializeComponent must run first
        /// because it creates every control that is filled here.
        /// </summary>
        private void initializeUI(int dataSourceType, string filePath, string urlPath, string httpRequestHeaders,
            string httpRequestMethod, string httpRequestBody, int httpTimeoutSeconds, string jsonRecordSetPath,
            List<Tuple<String, String, String>> dataFields, string dataFieldDelimiter, string dataRowDelimiter, string dataFieldEnclosingCharacter, string dataFieldEscapingCharacter, bool firstDataRowContainsHeaders)
        {
            InitializeComponent();

            txtFilePath.Text = filePath;
            txtURLPath.Text = urlPath;
            rchHTTPRequestHeaders.Text = httpRequestHeaders;
            txtHTTPTimeout.Text = httpTimeoutSeconds.ToString();
            txtRecordSetPath.Text = jsonRecordSetPath;
            // Preselect GET so that a method name matching none of the cases below still leaves a
            // valid selection.
            cmbHTTPRequestMethod.SelectedIndex = 0;
            rchHTTPPostRequestBody.Text = httpRequestBody;
            txtDataFieldDelimiter.Text = dataFieldDelimiter;
            txtDataRowDelimiter.Text = dataRowDelimiter;
            txtDataFieldEnclosingCharacter.Text = dataFieldEnclosingCharacter;
            txtDataFieldEscapingCharacter.Text = dataFieldEscapingCharacter;
            cmbCSVFirstRowContainsHeaders.SelectedIndex = firstDataRowContainsHeaders ? DATA_SOURCE_TYPE_CSV_READ_HEADER_ROW_YES_INDEX : DATA_SOURCE_TYPE_CSV_READ_HEADER_ROW_NO_INDEX;

            // The format and location must be set before setDataSourceForm so the ribbon checks
            // and enabled inputs reflect the caller's source type rather than the defaults.
            setDataSourceBasedOnType(dataSourceType);
            setDataSourceForm();

            // The match is case-sensitive; "post" in lower case matches no case and the combo
            // stays on GET.
            switch (httpRequestMethod)
            {
                case HTTP_METHOD_GET:
                    cmbHTTPRequestMethod.SelectedIndex = 0;
                    break;
                case HTTP_METHOD_POST:
                    cmbHTTPRequestMethod.SelectedIndex = 1;
                    break;
                case HTTP_METHOD_PUT:
                    cmbHTTPRequestMethod.SelectedIndex = 2;
                    break;
                case HTTP_METHOD_DELETE:
                    cmbHTTPRequestMethod.SelectedIndex = 3;
                    break;
            }

            // Each tuple becomes one Data Fields row: Item1 the field expression, Item2 the alias,
            // Item3 the data type name. A null list leaves the grid empty, which later lets a CSV
            // parse fill it automatically.
            if (dataFields != null)
            {
                foreach (Tuple<String, String, String> dataField in dataFields)
                {
                    dgvDataFields.Rows.Add(new Object[] { dataField.Item1, dataField.Item2, dataField.Item3 });
                }
            }
        }

        /// <summary>
        /// Decodes a public source code into the private format and location pair; a code outside
        /// 0–11 matches no case and leaves both fields unchanged.
        /// </summary>
        private void setDataSourceBasedOnType(int dataSourceType)
        {
            switch (dataSourceType)
            {
                case DATA_SOURCE_TYPE_JSON_FILE:
                    this.dataType = DATA_SOURCE_TYPE_JSON;
                    this.dataSourceLocation = DATA_SOURCE_LOCATION_FILE;
                    break;
                case DATA_SOURCE_TYPE_XML_FILE:
                    this.dataType = DATA_SOURCE_TYPE_XML;
                    this.dataSourceLocation = DATA_SOURCE_LOCATION_FILE;
                    break;
                case DATA_SOURCE_TYPE_JSON_HTTP:
                    this.dataType = DATA_SOURCE_TYPE_JSON;
                    this.dataSourceLocation = DATA_SOURCE_LOCATION_HTTP_REQUEST;
                    break;
                case DATA_SOURCE_TYPE_XML_HTTP:
                    this.dataType = DATA_SOURCE_TYPE_XML;
                    this.dataSourceLocation = DATA_SOURCE_LOCATION_HTTP_REQUEST;
                    break;
                case DATA_SOURCE_TYPE_JSON_RAW:
                    this.dataType = DATA_SOURCE_TYPE_JSON;
                    this.dataSourceLocation = DATA_SOURCE_LOCATION_RAW_DATA_TAB;
                    break;
                case DATA_SOURCE_TYPE_XML_RAW:
                    this.dataType = DATA_SOURCE_TYPE_XML;
                    this.dataSourceLocation = DATA_SOURCE_LOCATION_RAW_DATA_TAB;
                    break;
                case DATA_SOURCE_TYPE_JSON_CONTENT_BODY:
                    this.dataType = DATA_SOURCE_TYPE_JSON;
                    this.dataSourceLocation = DATA_SOURCE_LOCATION_REQUEST_BODY_TAB;
                    break;
                case DATA_SOURCE_TYPE_XML_CONTENT_BODY:
                    this.dataType = DATA_SOURCE_TYPE_XML;
                    this.dataSourceLocation = DATA_SOURCE_LOCATION_REQUEST_BODY_TAB;
                    break;
                case DATA_SOURCE_TYPE_CSV_FILE:
                    this.dataType = DATA_SOURCE_TYPE_CSV;
                    this.dataSourceLocation = DATA_SOURCE_LOCATION_FILE;
                    break;
                case DATA_SOURCE_TYPE_CSV_HTTP:
                    this.dataType = DATA_SOURCE_TYPE_CSV;
                    this.dataSourceLocation = DATA_SOURCE_LOCATION_HTTP_REQUEST;
                    break;
                case DATA_SOURCE_TYPE_CSV_RAW:
                    this.dataType = DATA_SOURCE_TYPE_CSV;
                    this.dataSourceLocation = DATA_SOURCE_LOCATION_RAW_DATA_TAB;
                    break;
                case DATA_SOURCE_TYPE_CSV_CONTENT_BODY:
                    this.dataType = DATA_SOURCE_TYPE_CSV;
                    this.dataSourceLocation = DATA_SOURCE_LOCATION_REQUEST_BODY_TAB;
                    break;
            }
        }

        /***
        This method is called when the Run Query button is clicked. It will run the query which populates the results grid and status.
        ***/
        private void btnRunQuery_Click(object sender, EventArgs e)
        {
            // Rows and columns are both cleared because processRecordSet adds result columns on
            // each run; without clearing columns a second run would duplicate them. The status tab
            // is shown so progress is visible, and processRecordSet switches to the result tab on
            // success.
            dgvResultSet.Rows.Clear();
            dgvResultSet.Columns.Clear();
            tbcResults.SelectedIndex = 1;

            rtbResultStatus.Text = "Attempting to query data\n";

            // requestParams is passed to every expression evaluation and record getter in this
            // run, so paths, headers and bodies can refer to the page values set here.
            JObject requestParams = UtilsDataParserWebServiceJSON.getRequestParams();
            //Page number starts counting from 1
            requestParams["pageNumber"] = 1;
            requestParams["pageIdentifier"] = "";

            switch (dataSourceLocation)
            {
                case DATA_SOURCE_LOCATION_FILE:
                    // The file and HTTP readers clear the Raw Data tab because they write their
                    // data into it; the raw-data location reads that tab as its input, so it must
                    // not be cleared first.
                    rchRawData.Text = "";
                    runQueryFromFile(requestParams);
                    break;
                case DATA_SOURCE_LOCATION_HTTP_REQUEST:
                    rchRawData.Text = "";
                    runQueryFromWebservice(requestParams);
                    break;
                case DATA_SOURCE_LOCATION_RAW_DATA_TAB:
                    runQueryFromRawData(requestParams);
                    break;
                case DATA_SOURCE_LOCATION_REQUEST_BODY_TAB:
                    runQueryFromContentBodyData(requestParams);
                    break;
            }
        }

        /***
        This method will attempt to read data from the selected files within the file path.
        ***/
        private void runQueryFromFile(JObject requestParams)
        {
            // webResult serves here only as a holder for parsing: responseBodyRaw is set,
            // parseResponse parses it as JSON, and getJSONresponse returns the token. It is reused
            // for every file.
            WebResultHTTPResponse webResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_UNKNOWN, "");
            rtbResultStatus.AppendText("Reading raw data from the file.\n");
            string rawData = "";
            // Starts at -1 and is incremented before each file is handled, so the first file gets
            // 0. Only file 0 asks processRecordSet to create result columns, and each file is
            // passed as page index + 1; the third matched file is processed as page 3.
            int pageNumberProcessing = -1;
            rtbResultStatus.AppendText("Generating File Path\n");
            // The path is evaluated with requestParams at page 1 so expressions inside it are
            // resolved before the directory is searched.
            string filePath = UtilsDataParserWebServiceJSON.evaluateJSONExpression(txtFilePath.Text.Replace(DATA_FILES_INCOMPLETE_FILE_PARAM_NAME_IGNORE, ""), requestParams, 0, 0, 1);
            rtbResultStatus.AppendText("File Path: " + filePath + "\n");

            //Find files based on the file path (in case wildcard (*) is used in file name)
            string[] foundFilePaths;
            try
            {
                // The path is split into directory and file name so a wildcard in the name part
                // works; "data\orders*.json" searches folder "data" for "orders*.json". A missing
                // directory or invalid path throws and is reported in red.
                foundFilePaths = Directory.GetFiles(Path.GetDirectoryName(filePath), Path.GetFileName(filePath));
            }
            catch (Exception ex)
            {
                appendStyledRichTextBoxText(rtbResultStatus, "Unable to locate any files, check that the file path is valid. Error: " + ex.Message + "\n", Color.Red);
                return;
            }

            List<JToken> queryDataDocuments = new List<JToken>();
            string[] csvColumnNames = null;


            rchRawData.Text = "";

            // No matching files gives a red message and no processing; the result grid stays
            // empty.
            if (foundFilePaths.Length == 0)
            {
                appendStyledRichTextBoxText(rtbResultStatus, "Unable to locate any files, check that the file(s) exists.\n", Color.Red);
            }
            else
            {
                //Read data from the file(s) until all file(s) have been read, or until the files have been read that will allow the required pageNumber to be returned
                switch (dataType)
                {
                    // Each JSON file is read, shown, parsed and processed on its own; the document
                    // list is cleared each time so only the current file's records are added. The
                    // grid accumulates rows from all files that parse.
                    case DATA_SOURCE_TYPE_JSON:
                        foreach (string foundFilePath in foundFilePaths)
                        {
                            rawData = File.ReadAllText(foundFilePath);

                            rtbResultStatus.AppendText("Parsing raw file data into JSON data from " + Path.GetFileName(foundFilePath) + ".\n");
                            webResult.responseBodyRaw = rawData;
                            pageNumberProcessing = pageNumberProcessing + 1;

                            rtbResultStatus.AppendText("Outputting the file's raw JSON data " + Path.GetFileName(foundFilePath) + "\n");
                            // The assignment replaces the tab text, so after the loop it holds
                            // only the last file read.
                            rchRawData.Text = rawData;

                            if (webResult.parseResponse(WebResultConstants.PARSE_TYPE_JSON))
                            {
                                queryDataDocuments.Clear();
                                queryDataDocuments.Add(webResult.getJSONresponse());

                                processRecordSet(queryDataDocuments, requestParams, (pageNumberProcessing == 0), pageNumberProcessing + 1);
                            }
                            else
                            {
                                webResult.message = "The JSON data could not be parsed correctly. Check that the data is formatted correctly.";
                                appendStyledRichTextBoxText(rtbResultStatus, "The JSON data could not be parsed correctly. Check that the data is formatted correctly in " + Path.GetFileName(foundFilePath) + ".\n", Color.Red);
                                // Exits the file loop, so files after the first one that fails to
                                // parse are not processed; rows from earlier files remain in the
                                // grid.
                                break;
                            }
                        }
                        break;
                        
                    // Each XML file is loaded, converted to JSON and processed like a JSON file. A
                    // load failure returns from the whole method, while a JSON parse failure after
                    // conversion is reported and the loop carries on with the next file.
                    case DATA_SOURCE_TYPE_XML:
                        foreach (string foundFilePath in foundFilePaths)
                        {
                            XmlDocument xmlDoc = new XmlDocument();
                            rawData = File.ReadAllText(foundFilePath);
                            pageNumberProcessing = pageNumberProcessing + 1;
                            try
                            {
                                rtbResultStatus.AppendText("Converting raw file data to XML from " + Path.GetFileName(foundFilePath) + "\n");
                                xmlDoc.LoadXml(rawData);
                                rtbResultStatus.AppendText("Raw text data converted to XML from " + Path.GetFileName(foundFilePath) + "\n");
                            }
                            catch (Exception ex)
                            {
                                appendStyledRichTextBoxText(rtbResultStatus, "The raw data could not be parsed correctly to XML. Check that the data is formatted correctly. Error: " + ex.Message + "\n", Color.Red);
                                return;
                            }

                            rtbResultStatus.AppendText("Converting XML data into JSON data\n");
                            // Json.NET's SerializeXmlNode keeps the root element as the top
                            // property, turns attributes into "@name" properties and mixed text
                            // into "#text", so the record set path must follow that layout.
                            webResult.responseBodyRaw = JsonConvert.SerializeXmlNode(xmlDoc);
                            
                            rtbResultStatus.AppendText("Outputting the file's data converted from XML to JSON\n");
                            rchRawData.Text = webResult.responseBodyRaw;

                            if (webResult.parseResponse(WebResultConstants.PARSE_TYPE_JSON))
                            {
                                queryDataDocuments.Clear();
                                queryDataDocuments.Add(webResult.getJSONresponse());

                                processRecordSet(queryDataDocuments, requestParams, (pageNumberProcessing == 0), pageNumberProcessing + 1);
                            }
                            else
                            {
                                webResult.message = "The JSON data could not be parsed correctly. Check that the data is formatted correctly.";
                                appendStyledRichTextBoxText(rtbResultStatus, "The JSON data could not be parsed correctly. Check that the data is formatted correctly in " + Path.GetFileName(foundFilePath) + ".\n", Color.Red);
                            }
                        }
                        break;
                    // All matched CSV files are parsed in one guarded block; any exception stops
                    // the remaining files and is reported in red.
                    case DATA_SOURCE_TYPE_CSV:
                        try
                        {
                            // When no record set path is given, "dataRecords[*]" is written into
                            // the box, so it is both used for this run and kept for later runs.
                            if (string.IsNullOrWhiteSpace(txtRecordSetPath.Text))
                            {
                                txtRecordSetPath.Text = "dataRecords[*]";
                            }

                            rtbResultStatus.AppendText("Converting raw CSV text file data to JSON\n");
                            foreach (string foundFilePath in foundFilePaths)
                            {
                                String errorTypeXML = "";
                                
                                pageNumberProcessing = pageNumberProcessing + 1;
                                rtbResultStatus.AppendText("Converting CSV text data into JSON data for file: " + foundFilePath + "\n");

                                JToken csvObj;
                                // The delimiter, enclosing and escape boxes hold escape text such
                                // as the default backslash-r-backslash-n, and each value passes
                                // through replaceControlChars before parsing. The header flag
                                // comes from the Yes/No combo, and column names and the parsed
                                // token come back through out parameters.
                                if (UtilsDataParserTextFile.tryParseTextFileToJSON(foundFilePath, "", true, UtilsDataParserTextFile.replaceControlChars(txtDataRowDelimiter.Text), UtilsDataParserTextFile.replaceControlChars(txtDataFieldDelimiter.Text), UtilsDataParserTextFile.replaceControlChars(txtDataFieldEnclosingCharacter.Text), UtilsDataParserTextFile.replaceControlChars(txtDataFieldEscapingCharacter.Text), cmbCSVFirstRowContainsHeaders.SelectedIndex == DATA_SOURCE_TYPE_CSV_READ_HEADER_ROW_YES_INDEX, new string[] { }, out csvColumnNames, out csvObj, out errorTypeXML))
                                {
                                    // The field table is filled from the CSV column names only
                                    // when it holds nothing but its new row. Because this happens
                                    // on the first file that parses, later files never add fields.
                                    // A name with a space is written in bracket form: "Order Date"
                                    // becomes field "['Order Date']" with alias "Order Date". The
                                    // type cell is left empty, so values are read as strings.
                                    if (dgvDataFields.Rows.Count == 1 && dgvDataFields.Rows[0].IsNewRow)
                                    {
                                        if (csvColumnNames != null)
                                        {
                                            //Default the columns setup to be outputted if there were no columns set already
                                            for (int i = 0; i < csvColumnNames.Length; i++)
                                            {
                                                dgvDataFields.Rows.Add(new Object[] { ((csvColumnNames[i].Contains(" ")) ? "['" + csvColumnNames[i] + "']" : csvColumnNames[i]), csvColumnNames[i] });
                                            }
                                        }
                                    }

                                    rtbResultStatus.AppendText("Outputting the file's data converted from CSV to JSON\n");
                                    // The converted JSON is appended, so after several files the
                                    // Raw Data tab shows all of them in order.
                                    rchRawData.Text = rchRawData.Text + csvObj.ToString();
                                    queryDataDocuments.Clear();
                                    queryDataDocuments.Add(csvObj);

                                    processRecordSet(queryDataDocuments, requestParams, pageNumberProcessing == 0, pageNumberProcessing + 1);
                                }
                                else
                                {
                                    webResult.message = "The JSON data could not be parsed correctly. Check that the data is formatted correctly.";
                                    appendStyledRichTextBoxText(rtbResultStatus, "The JSON data could not be parsed correctly. Check that the data is formatted correctly. Error: " + errorTypeXML + ".\n", Color.Red);
                                    // Stops the file loop at the first CSV file the parser
                                    // rejects; its error text is shown in red.
                                    break;
                                }
                            }
                            rtbResultStatus.AppendText("Raw CSV text data converted to JSON\n");
                        }
                        catch (Exception ex)
                        {
                            appendStyledRichTextBoxText(rtbResultStatus, "The raw text file data could not be parsed correctly to JSON. Check that the data is formatted correctly. Error: " + ex.Message + "\n", Color.Red);
                        }
                        break;
                }
            }
        }
        
        /***
        This method will attempt to read data from the Raw Data tab.
        ***/
        private void runQueryFromRawData(JObject requestParams)
        {
            // Uses the text currently in the Raw Data tab as the source. Each format is processed
            // as a single document through the two-argument processRecordSet, so columns are
            // rebuilt and page 1 is used.
            WebResultHTTPResponse webResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_UNKNOWN, "");
            string rawData = "";

            rawData = rchRawData.Text;

            try
            {
                if (dataType == DATA_SOURCE_TYPE_JSON)
                {
                    rtbResultStatus.AppendText("Parsing raw data into JSON data.\n");
                    webResult.responseBodyRaw = rawData;

                    if (webResult.parseResponse(WebResultConstants.PARSE_TYPE_JSON))
                    {
                        processRecordSet(new List<JToken>() { webResult.getJSONresponse() }, requestParams);
                    }
                    else
                    {
                        webResult.message = "The JSON data could not be parsed correctly. Check that the data is formatted correctly.";
                        rtbResultStatus.AppendText("The JSON data could not be parsed correctly. Check that the data is formatted correctly.\n");
                    }
                }
                else if (dataType == DATA_SOURCE_TYPE_XML)
                {
                    XmlDocument xmlDocument = new XmlDocument();//define the xml document if we are tap into the data raw data is of the xml type

                    try
                    {
                        rtbResultStatus.AppendText("Converting raw data text to XML\n");
                        // Invalid XML returns at once after logging the parser's message, so no
                        // records are processed.
                        xmlDocument.LoadXml(rawData);
                        rtbResultStatus.AppendText("Raw data text converted to XML\n");
                    }
                    catch (Exception ex)
                    {
                        rtbResultStatus.AppendText("The raw data could not be parsed correctly to XML. Check that the data is formatted correctly. Error: " + ex.Message + "\n");
                        return;
                    }

                    rtbResultStatus.AppendText("Converting XML data into JSON data\n");
                    // Unlike the file and HTTP readers, the converted JSON is not written back to
                    // the Raw Data tab, so the user's XML text stays in place.
                    webResult.responseBodyRaw = JsonConvert.SerializeXmlNode(xmlDocument);

                    if (webResult.parseResponse(WebResultConstants.PARSE_TYPE_JSON))
                    {
                        processRecordSet(new List<JToken>() { webResult.getJSONresponse() }, requestParams);
                    }
                    else
                    {
                        webResult.message = "The JSON data could not be parsed correctly. Check that the data is formatted correctly.";
                        rtbResultStatus.AppendText("The JSON data could not be parsed correctly. Check that the data is formatted correctly.\n");
                    }
                }
                else if (dataType == DATA_SOURCE_TYPE_CSV)
                {
                    try
                    {
                        rtbResultStatus.AppendText("Converting raw CSV data text to JSON data\n");
                        string[] csvColumnNames;
                        JToken csvObj;
                        string errorTypeXML;
                     
                        // A RichTextBox separates lines with "\n", so each one is widened to
                        // "\r\n" to match a CRLF row delimiter such as the default; "a,b\nc,d"
                        // becomes "a,b\r\nc,d". The empty file path and false flag make the parser
                        // use this text instead of a file.
                        if (UtilsDataParserTextFile.tryParseTextFileToJSON("", rawData.Replace("\n", "\r\n"), false, UtilsDataParserTextFile.replaceControlChars(txtDataRowDelimiter.Text), UtilsDataParserTextFile.replaceControlChars(txtDataFieldDelimiter.Text), UtilsDataParserTextFile.replaceControlChars(txtDataFieldEnclosingCharacter.Text), UtilsDataParserTextFile.replaceControlChars(txtDataFieldEscapingCharacter.Text), cmbCSVFirstRowContainsHeaders.SelectedIndex == DATA_SOURCE_TYPE_CSV_READ_HEADER_ROW_YES_INDEX, new string[] { }, out csvColumnNames, out csvObj, out errorTypeXML))
                        {
                            // The default record set path is filled only after a successful parse,
                            // the same rule as in the file reader.
                            if (string.IsNullOrWhiteSpace(txtRecordSetPath.Text))
                            {
                                txtRecordSetPath.Text = "dataRecords[*]";
                            }

                            // Same automatic field setup as the file reader: only when the Data
                            // Fields grid is empty, and with names containing spaces wrapped in
                            // bracket notation.
                            if (dgvDataFields.Rows.Count == 1 && dgvDataFields.Rows[0].IsNewRow && csvColumnNames != null)
                            {
                                //Default the columns setup to be outputted if there were no columns set already
                                for (int i = 0; i < csvColumnNames.Length; i++)
                                {
                                    dgvDataFields.Rows.Add(new Object[] { ((csvColumnNames[i].Contains(" ")) ? "['" + csvColumnNames[i] + "']" : csvColumnNames[i]), csvColumnNames[i] });
                                }
                            }

                            processRecordSet(new List<JToken>() { csvObj }, requestParams);
                        }
                        else
                        {
                            webResult.message = "The CSV text data could not be parsed correctly. Check that the data is formatted correctly.";
                            appendStyledRichTextBoxText(rtbResultStatus, "The CSV text data could not be parsed correctly. Check that the data is formatted correctly. Error: " + errorTypeXML + ".\n", Color.Red);
                        }
                        rtbResultStatus.AppendText("Raw CSV text data converted to JSON data\n");
                    }
                    catch (Exception ex)
                    {
                        rtbResultStatus.AppendText("The CSV text data could not be parsed correctly to JSON data. Check that the data is formatted correctly. Error: " + ex.Message + "\n");
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Outer guard for the JSON and XML branches, so a failure inside parsing or record
                // processing is logged rather than escaping the click handler.
                rtbResultStatus.AppendText("The raw data could not be parsed correctly. Check that the data is formatted correctly. Error: " + ex.Message + "\n");
            }
        }

        /***
        This method will attempt to read data from the Request Body as JSON, XML or CSV.
        ***/
        private void runQueryFromContentBodyData(JObject requestParams)
        {
            // Reads the HTTP Request Body tab as the data itself, with no request sent. The body
            // is always evaluated as a JSON expression at page 1 before parsing, unlike the HTTP
            // path, which evaluates a body only when it contains the evaluation marker.
            WebResultHTTPResponse webResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_UNKNOWN, "");
            rtbResultStatus.AppendText("Request Body Data:\n");
            string requestBody = UtilsDataParserWebServiceJSON.evaluateJSONExpression(rchHTTPPostRequestBody.Text, requestParams, 0, 0, 1);
            // Only the first LOG_REQUEST_BODY_MAX_CHAR_LENGTH characters are echoed, with "..."
            // appended when the body is longer.
            rtbResultStatus.AppendText((requestBody.Length > LOG_REQUEST_BODY_MAX_CHAR_LENGTH ? requestBody.Substring(0, LOG_REQUEST_BODY_MAX_CHAR_LENGTH) + "..." : requestBody) + "\n");

            try
            {
                if (dataType == DATA_SOURCE_TYPE_JSON)
                {
                    rtbResultStatus.AppendText("Parsing body data into JSON data.\n");
                    webResult.responseBodyRaw = requestBody;

                    if (webResult.parseResponse(WebResultConstants.PARSE_TYPE_JSON))
                    {
                        processRecordSet(new List<JToken>() { webResult.getJSONresponse() }, requestParams);
                    }
                    else
                    {
                        webResult.message = "The JSON data could not be parsed correctly. Check that the data is formatted correctly.";
                        rtbResultStatus.AppendText("The JSON data could not be parsed correctly. Check that the data is formatted correctly.\n");
                    }
                }
                else if (dataType == DATA_SOURCE_TYPE_XML)
                {
                    XmlDocument xmlDocument = new XmlDocument();//define the xml document if we are tap into the data raw data is of the xml type

                    try
                    {
                        rtbResultStatus.AppendText("Converting body data text to XML\n");
                        xmlDocument.LoadXml(requestBody);
                        rtbResultStatus.AppendText("Raw body text converted to XML\n");
                    }
                    catch (Exception ex)
                    {
                        rtbResultStatus.AppendText("The body data could not be parsed correctly to XML. Check that the data is formatted correctly. Error: " + ex.Message + "\n");
                        return;
                    }

                    rtbResultStatus.AppendText("Converting XML data into JSON data\n");
                    // The converted JSON goes only into webResult for parsing; neither the Raw
                    // Data tab nor the body tab is changed.
                    webResult.responseBodyRaw = JsonConvert.SerializeXmlNode(xmlDocument);
                    if (webResult.parseResponse(WebResultConstants.PARSE_TYPE_JSON))
                    {
                        processRecordSet(new List<JToken>() { webResult.getJSONresponse() }, requestParams);
                    }
                    else
                    {
                        webResult.message = "The JSON data could not be parsed correctly. Check that the data is formatted correctly.";
                        rtbResultStatus.AppendText("The JSON data could not be parsed correctly. Check that the data is formatted correctly.\n");
                    }
                }
                else if (dataType == DATA_SOURCE_TYPE_CSV)
                {
                    rtbResultStatus.AppendText("Converting raw CSV data text to JSON data\n");
                    string[] csvColumnNames;
                    JToken csvObj;
                    string errorTypeXML;

                    // The body text gets the same "\n" to "\r\n" widening as the Raw Data tab
                    // before it is parsed as CSV.
                    if (UtilsDataParserTextFile.tryParseTextFileToJSON("", requestBody.Replace("\n", "\r\n"), false, UtilsDataParserTextFile.replaceControlChars(txtDataRowDelimiter.Text), UtilsDataParserTextFile.replaceControlChars(txtDataFieldDelimiter.Text), UtilsDataParserTextFile.replaceControlChars(txtDataFieldEnclosingCharacter.Text), UtilsDataParserTextFile.replaceControlChars(txtDataFieldEscapingCharacter.Text), cmbCSVFirstRowContainsHeaders.SelectedIndex == DATA_SOURCE_TYPE_CSV_READ_HEADER_ROW_YES_INDEX, new string[] { }, out csvColumnNames, out csvObj, out errorTypeXML))
                    {
                        if (string.IsNullOrWhiteSpace(txtRecordSetPath.Text))
                        {
                            txtRecordSetPath.Text = "dataRecords[*]";
                        }

                        if (dgvDataFields.Rows.Count == 1 && dgvDataFields.Rows[0].IsNewRow && csvColumnNames != null)
                        {
                            //Default the columns setup to be outputted if there were no columns set already
                            for (int i = 0; i < csvColumnNames.Length; i++)
                            {
                                dgvDataFields.Rows.Add(new Object[] { ((csvColumnNames[i].Contains(" ")) ? "['" + csvColumnNames[i] + "']" : csvColumnNames[i]), csvColumnNames[i] });
                            }
                        }

                        processRecordSet(new List<JToken>() { csvObj }, requestParams);
                    }
                    else
                    {
                        webResult.message = "The CSV text data could not be parsed correctly. Check that the data is formatted correctly.";
                        appendStyledRichTextBoxText(rtbResultStatus, "The CSV text data could not be parsed correctly. Check that the data is formatted correctly. Error: " + errorTypeXML + ".\n", Color.Red);
                    }
                    rtbResultStatus.AppendText("Raw CSV text data converted to JSON data\n");
                }
            }
            catch (Exception ex)
            {
                // Catches failures from any of the three format branches, including exceptions
                // raised while processing records.
                rtbResultStatus.AppendText("The JSON data could not be parsed correctly. Check that the data is formatted correctly. Error: " + ex.Message + "\n");
            }
        }

        /***
        This method will attempt to obtain JSON, XML or CSV data from the web service. If an XML response is received, the XML is then converted into JSON.
        ***/
        private void runQueryFromWebservice(JObject requestParams)
        {
            rtbResultStatus.AppendText("Attempting to make a HTTP request to obtain data from URL: " + txtURLPath.Text + "\n");
            // Starts as RESULT_ERROR_UNKNOWN; the JSON and XML success branches set
            // RESULT_SUCCESS, and the check at the end of the method prints webResult.message in
            // red for any other status.
            WebResultHTTPResponse webResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_UNKNOWN, "");
            try
            {
                HttpWebRequest httpWebRequest = null;
                FileWebRequest httpLocalFileRequest = null;
                HttpWebResponse httpWebResponse = null;
                FileWebResponse httpLocalWebResponse = null;
                StreamReader httpResponseStreamReader = null;
                Stream httpResponseStream = null;

                // Non-numeric timeout text throws here, outside the inner try, so it reaches the
                // outer catch and is reported with RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION.
                int httpTimeoutSeconds = Convert.ToInt32(txtHTTPTimeout.Text);
                rtbResultStatus.AppendText("Setting HTTP request timeout to  " + httpTimeoutSeconds.ToString() + " seconds\n");

                // Set while the header lines are read and used later to decide whether the request
                // body is gzip-compressed.
                bool httpHeaderGZipEncodingSet = false;

                try
                {
                    rtbResultStatus.AppendText("Generating Request Path\n");
                    // Paging placeholders are replaced first using recordsPerPage 100 and page 1
                    // ("{pageOffset}" becomes 0, "{recordsPerPage}" becomes 100), and the result
                    // is then evaluated as a JSON expression with requestParams.
                    string requestPath = UtilsDataParserWebServiceJSON.evaluateJSONExpression(replaceDataExportMappingHooks(txtURLPath.Text, recordsPerPage, 1, "", "", ""), requestParams, 0, 0, 1);
                    rtbResultStatus.AppendText("Request Path: " + requestPath + "\n");

                    // The test uses the raw URL text, not the evaluated path, so the file prefix
                    // must be typed literally. Local file reads use no headers, method or body.
                    if (txtURLPath.Text.StartsWith(URL_LOCAL_FILE_SUFFIX))
                    {
                        httpLocalFileRequest = (FileWebRequest)WebRequest.Create(new Uri(requestPath, UriKind.Absolute));
                        // Both request types take the timeout in milliseconds, so 15 seconds
                        // becomes 15000.
                        httpLocalFileRequest.Timeout = httpTimeoutSeconds * 1000;

                        rtbResultStatus.AppendText("Making Local File Request\n");
                        httpLocalWebResponse = (FileWebResponse)httpLocalFileRequest.GetResponse();
                        rtbResultStatus.AppendText("Received File Response\n");

                        rtbResultStatus.AppendText("Placing file response raw data into memory\n");
                        httpResponseStreamReader = new StreamReader(httpLocalWebResponse.GetResponseStream(), Encoding.UTF8);

                        rtbResultStatus.AppendText("Reading through HTTP response raw data to the end\n");
                        webResult.responseBodyRaw = httpResponseStreamReader.ReadToEnd();
                    }
                    else
                    {
                        // The evaluated URL and the chosen method are stored in requestParams
                        // before the headers and body are evaluated, so expressions in those can
                        // refer to them.
                        requestParams.Add("request_url", requestPath);

                        string requestHttpMethod = HTTP_METHOD_GET;
                        // Maps the combo index to a method; with nothing selected the index is -1,
                        // matches no case, and GET is kept.
                        switch (cmbHTTPRequestMethod.SelectedIndex)
                        {
                            case 0:
                                requestHttpMethod = HTTP_METHOD_GET;
                                break;
                            case 1:
                                requestHttpMethod = HTTP_METHOD_POST;
                                break;
                            case 2:
                                requestHttpMethod = HTTP_METHOD_PUT;
                                break;
                            case 3:
                                requestHttpMethod = HTTP_METHOD_DELETE;
                                break;
                        }

                        requestParams.Add("request_http_method", requestHttpMethod.ToUpper());

                        httpWebRequest = (HttpWebRequest)WebRequest.Create(requestPath);
                        // Lets the response be decompressed transparently when the server replies
                        // with gzip or deflate encoding.
                        httpWebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                        httpWebRequest.Timeout = httpTimeoutSeconds * 1000; //Time must be supplied in ms for httpWebRequest Timeout parameter. Multiply by 1000 to convert seconds to ms
                        rtbResultStatus.AppendText("Adding Request Headers\n");
                        WebHeaderCollection httpWebRequestHeaders = httpWebRequest.Headers;

                        // Headers go through the same placeholder and expression step as the URL,
                        // then are split on '\n' with empty lines dropped, giving one "Name:
                        // value" header per line.
                        string[] headersForRequest = UtilsDataParserWebServiceJSON.evaluateJSONExpression(replaceDataExportMappingHooks(rchHTTPRequestHeaders.Text, recordsPerPage, 1, "", "", ""), requestParams, 0, 0, 1).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                        if (headersForRequest.Length > 0)
                        {
                            for (int i = 0; i < headersForRequest.Length; i++)
                            {
                                // Exact whole-line comparison after trimming and upper-casing:
                                // "content-encoding: gzip" matches, while "Content-Encoding:gzip"
                                // without the space does not.
                                if (headersForRequest[i].Trim().ToUpper() == HTTP_HEADER_CONTENT_ENCODING_GZIP.ToUpper())
                                {
                                    httpHeaderGZipEncodingSet = true;
                                }

                                if (headersForRequest[i].Trim().ToUpper().StartsWith(HTTP_HEADER_CONTENT_TYPE_NAME.ToUpper()))
                                {
                                    // The value is everything after the prefix, trimmed;
                                    // "Content-Type: application/json" sets ContentType to
                                    // "application/json".
                                    httpWebRequest.ContentType = headersForRequest[i].Trim().Substring(HTTP_HEADER_CONTENT_TYPE_NAME.Length).Trim();
                                }
                                else if (headersForRequest[i].Trim().ToUpper().StartsWith(HTTP_HEADER_USER_AGENT_NAME.ToUpper()))
                                {
                                    httpWebRequest.UserAgent = headersForRequest[i].Trim().Substring(HTTP_HEADER_USER_AGENT_NAME.Length).Trim();
                                }
                                else if (headersForRequest[i].Trim().ToUpper().StartsWith(HTTP_HEADER_ACCEPT.ToUpper()))
                                {
                                    httpWebRequest.Accept = headersForRequest[i].Trim().Substring(HTTP_HEADER_ACCEPT.Length).Trim();
                                }
                                else
                                {
                                    // Any other line is passed whole to
                                    // WebHeaderCollection.Add(string), which expects "name:value";
                                    // a line without a colon throws and ends in the general catch
                                    // with its message.
                                    httpWebRequestHeaders.Add(headersForRequest[i]);
                                    rtbResultStatus.AppendText("Adding HTTP header:  " + headersForRequest[i] + "\n");
                                }
                            }
                        }

                        httpWebRequest.Method = requestHttpMethod;

                        rtbResultStatus.AppendText("Setting HTTP Request Method to: " + httpWebRequest.Method + "\n");

                        // Only POST and PUT write a body; GET and DELETE are sent without one.
                        if (httpWebRequest.Method == HTTP_METHOD_POST || httpWebRequest.Method == HTTP_METHOD_PUT)
                        {
                            rtbResultStatus.AppendText("Adding content to HTTP request body\n");
                            using (StreamWriter httpRequestStreamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                            {
                                using (MemoryStream memoryStreamHttpRequestBody = new MemoryStream())
                                using (StreamWriter memoryStreamHttpRequestStreamWriter = new StreamWriter(memoryStreamHttpRequestBody))
                                {
                                    string httpRequestBody = rchHTTPPostRequestBody.Text;
                                    // The marker check ignores case. Only a body containing it
                                    // gets placeholder replacement and expression evaluation, and
                                    // the evaluated text is echoed to the log; any other body is
                                    // sent exactly as typed.
                                    if (rchHTTPPostRequestBody.Text.ToUpper().Contains("==JSON-FUNC-EVAL=="))
                                    {
                                        rtbResultStatus.AppendText("Evaluating Request Body:\n");
                                        httpRequestBody = UtilsDataParserWebServiceJSON.evaluateJSONExpression(
                                            replaceDataExportMappingHooks(
                                            httpRequestBody,
                                            recordsPerPage, 1,
                                            "",
                                            "",
                                            ""),
                                            requestParams,
                                            0, 0, 1);
                                        rtbResultStatus.AppendText(httpRequestBody + "\n");
                                    }

                                    // The body is first written into a memory stream so its bytes
                                    // are available for gzip compression; the flush makes sure the
                                    // buffer holds all of it before ToArray is read.
                                    memoryStreamHttpRequestStreamWriter.Write(httpRequestBody);
                                    memoryStreamHttpRequestStreamWriter.Flush();

                                    if (httpHeaderGZipEncodingSet)
                                    {
                                        rtbResultStatus.AppendText("Compressing request body data using GZIP compression\n");
                                        // With the gzip header line present, the buffered bytes
                                        // are compressed into the request stream; otherwise the
                                        // text is written as it is.
                                        using (GZipStream gZipStream = new GZipStream(httpWebRequest.GetRequestStream(), CompressionMode.Compress, false))
                                        {
                                            byte[] memoryStreamBuffer = memoryStreamHttpRequestBody.ToArray();
                                            gZipStream.Write(memoryStreamBuffer, 0, memoryStreamBuffer.Length);
                                        }
                                    }
                                    else
                                    {
                                        httpRequestStreamWriter.Write(httpRequestBody);
                                    }
                                }
                                httpRequestStreamWriter.Flush();
                                httpRequestStreamWriter.Close();
                            }
                        }

                        rtbResultStatus.AppendText("Making HTTP Request\n");
                        // HttpWebRequest throws a WebException for error status codes, so a 4xx or
                        // 5xx reply is handled in the WebException catch below, which shows the
                        // error body.
                        httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                        rtbResultStatus.AppendText("Received HTTP Response, Status Code: " + httpWebResponse.StatusCode.ToString() + "\n");

                        // A 204 response has no body, so a JSON object of the response headers is
                        // built instead, letting the record set path query them:
                        // {"httpResponseHeaders": {"Date": "...", ...}}.
                        if (httpWebResponse.StatusCode == HttpStatusCode.NoContent)
                        {
                            rtbResultStatus.AppendText("Creating HTTP response content solely with header JSON into memory\n");
                            JObject httpResponseHeadersOnlyJSON = new JObject();
                            for (int i = 0; i < httpWebResponse.Headers.Count; i++)
                            {
                                httpResponseHeadersOnlyJSON[httpWebResponse.Headers.Keys[i]] = httpWebResponse.Headers[i];
                            }

                            JObject httpResponseHeadersObjectJSON = new JObject();
                            httpResponseHeadersObjectJSON["httpResponseHeaders"] = httpResponseHeadersOnlyJSON;
                            webResult.responseBodyRaw = httpResponseHeadersObjectJSON.ToString();
                        }
                        else
                        {
                            rtbResultStatus.AppendText("Placing HTTP response raw data into memory\n");
                            // The response body is read as UTF-8 whatever charset the server
                            // declares.
                            httpResponseStreamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8);

                            rtbResultStatus.AppendText("Reading through HTTP response raw data to the end\n");
                            webResult.responseBodyRaw = httpResponseStreamReader.ReadToEnd();
                        }
                    }

                    rtbResultStatus.AppendText("Outputting the HTTP response raw data\n");
                    // The raw response is shown before parsing, so the user can inspect it even
                    // when parsing fails.
                    rchRawData.Text = webResult.responseBodyRaw;

                    if (dataType == DATA_SOURCE_TYPE_JSON)
                    {
                        rtbResultStatus.AppendText("Parsing the HTTP response raw data to JSON\n");
                        if (webResult.parseResponse(WebResultConstants.PARSE_TYPE_JSON))
                        {
                            processRecordSet(new List<JToken>() { webResult.getJSONresponse() }, requestParams);
                            webResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                            webResult.message = "";
                        }
                        else
                        {
                            webResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            webResult.message = "The JSON data returned from the HTTP request could not be parsed correctly. Check that the data is formatted correctly.";
                        }
                    }
                    else if (dataType == DATA_SOURCE_TYPE_XML)
                    {
                        rtbResultStatus.AppendText("Parsing the HTTP response raw data to XML\n");
                        XmlDocument xmlDoc = new XmlDocument();
                        try
                        {
                            xmlDoc.LoadXml(webResult.responseBodyRaw);
                            rtbResultStatus.AppendText("HTTP response raw data converted to XML\n");
                        }
                        catch (Exception ex)
                        {
                            appendStyledRichTextBoxText(rtbResultStatus, "The raw data could not be parsed correctly to XML. Check that the data is formatted correctly. Error: " + ex.Message + "\n", Color.Red);
                            // Returning here skips the final status check, so the red XML error
                            // line is the only failure message shown.
                            return;
                        }

                        rtbResultStatus.AppendText("Converting XML data into JSON data\n");
                        webResult.responseBodyRaw = JsonConvert.SerializeXmlNode(xmlDoc);

                        rtbResultStatus.AppendText("Outputting the file's data converted from XML to JSON\n");
                        // For XML the Raw Data tab is overwritten with the converted JSON, the
                        // form the record set path and field expressions must address.
                        rchRawData.Text = webResult.responseBodyRaw;

                        if (webResult.parseResponse(WebResultConstants.PARSE_TYPE_JSON))
                        {
                            processRecordSet(new List<JToken>() { webResult.getJSONresponse() }, requestParams);
                            webResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                            webResult.message = "";
                        }
                        else
                        {
                            webResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            webResult.message = "The JSON data converted from the XML data could not be parsed correctly. Check that the data is formatted correctly.";
                            appendStyledRichTextBoxText(rtbResultStatus, "The JSON data converted from the XML data could not be parsed correctly. Check that the data is formatted correctly.\n", Color.Red);
                        }
                    }
                    else if (dataType == DATA_SOURCE_TYPE_CSV)
                    {
                        rtbResultStatus.AppendText("Parsing the HTTP response raw data to CSV Text\n");
                        try
                        {
                            string[] csvColumnNames;
                            JToken csvObj;
                            string errorTypeXML;

                            // The response text is passed to the CSV parser unchanged, without the
                            // "\n" widening used for the tab-based sources.
                            if (UtilsDataParserTextFile.tryParseTextFileToJSON("", webResult.responseBodyRaw, false, UtilsDataParserTextFile.replaceControlChars(txtDataRowDelimiter.Text), UtilsDataParserTextFile.replaceControlChars(txtDataFieldDelimiter.Text), UtilsDataParserTextFile.replaceControlChars(txtDataFieldEnclosingCharacter.Text), UtilsDataParserTextFile.replaceControlChars(txtDataFieldEscapingCharacter.Text), cmbCSVFirstRowContainsHeaders.SelectedIndex == DATA_SOURCE_TYPE_CSV_READ_HEADER_ROW_YES_INDEX, new string[] { }, out csvColumnNames, out csvObj, out errorTypeXML))
                            {
                                if (string.IsNullOrWhiteSpace(txtRecordSetPath.Text))
                                {
                                    txtRecordSetPath.Text = "dataRecords[*]";
                                }

                                if (dgvDataFields.Rows.Count == 1 && dgvDataFields.Rows[0].IsNewRow && csvColumnNames != null)
                                {
                                    //Default the columns setup to be outputted if there were no columns set already
                                    for (int i = 0; i < csvColumnNames.Length; i++)
                                    {
                                        dgvDataFields.Rows.Add(new Object[] { ((csvColumnNames[i].Contains(" ")) ? "['" + csvColumnNames[i] + "']" : csvColumnNames[i]), csvColumnNames[i] });
                                    }
                                }

                                processRecordSet(new List<JToken>() { csvObj }, requestParams);
                            }
                            else
                            {
                                webResult.message = "The CSV text data could not be parsed correctly. Check that the data is formatted correctly.";
                                appendStyledRichTextBoxText(rtbResultStatus, "The CSV text data could not be parsed correctly. Check that the data is formatted correctly. Error: " + errorTypeXML + ".\n", Color.Red);
                            }
                            rtbResultStatus.AppendText("HTTP response raw data converted to CSV Text\n");
                        }
                        catch (Exception ex)
                        {
                            appendStyledRichTextBoxText(rtbResultStatus, "The raw data could not be parsed correctly to CSV Text. Check that the data is formatted correctly. Error: " + ex.Message + "\n", Color.Red);
                            return;
                        }
                    }
                }
                catch (WebException ex)
                {
                    // A timeout gets its own message naming the number of seconds waited; for
                    // other failures the server's error response, when present, is printed in gray
                    // and black under the status log.
                    webResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    webResult.message = "An error occurred while trying to request data with a HTTP request. Technical message: " + ex.Message;
                    if (ex.Status == System.Net.WebExceptionStatus.Timeout)
                    {
                        webResult.message = "The http request was aborted since it was taking too long for the data source to return a response. Timed out after: " + httpTimeoutSeconds.ToString() + " seconds. Technical message: " + ex.Message;
                    }
                    else
                    {
                        if (ex.Response != null)
                        {
                            //Parse the exception response output as well
                            using (Stream errorResponse = ex.Response.GetResponseStream())
                            {
                                using (StreamReader errorResponseStreamReader = new StreamReader(errorResponse))
                                {
                                    //Output the exception response details
                                    appendStyledRichTextBoxText(rtbResultStatus, "Response Data\n\n", Color.Gray);
                                    appendStyledRichTextBoxText(rtbResultStatus, errorResponseStreamReader.ReadToEnd() + "\n", Color.Black);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    webResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    webResult.message = "An error occurred while trying to request data with a HTTP request. Technical message: " + ex.Message;
                }
                finally
                {
                    // Runs on every exit from the inner try, including the early returns, aborting
                    // any request and closing the response and reader so connections and files are
                    // released.
                    if (httpWebRequest != null)
                    {
                        httpWebRequest.Abort();
                        httpWebRequest = null;
                    }
                    if (httpLocalFileRequest != null)
                    {
                        httpLocalFileRequest.Abort();
                        httpLocalFileRequest = null;
                    }
                    if (httpWebResponse != null)
                    {
                        httpWebResponse.Close();
                        httpWebResponse = null;
                    }
                    if (httpResponseStreamReader != null)
                    {
                        httpResponseStreamReader.Close();
                        httpResponseStreamReader = null;
                    }
                    if (httpResponseStream != null)
                    {
                        httpResponseStream = null;
                    }
                }
            }
            catch (Exception ex)
            {
                webResult.message = "An error occurred while trying to request data with a HTTP request. Technical message: " + ex.Message;
                webResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Any status other than RESULT_SUCCESS, including the initial unknown error, is
            // reported with webResult.message in red.
            if (!(webResult.resultStatus == WebResultConstants.RESULT_SUCCESS))
            {
                appendStyledRichTextBoxText(this.rtbResultStatus, "Stopped while trying query the data due to an error\n" + webResult.message, Color.Red);
            }
        }

        /// <summary>
        /// Single-page overload used by the raw tab, request body and HTTP readers: page 1, with
        /// result columns always rebuilt.
        /// </summary>
        private bool processRecordSet(List<JToken> queryDataDocuments, JObject requestParams)
        {
            int pageNumber = 1;//For usage within the script methods so they know what the pageNumber is

            return processRecordSet(queryDataDocuments, requestParams, true, pageNumber);
        }

        /// <summary>
        /// Turns JSON documents into result grid rows and returns true when every record was
        /// output. updateTableColumns lets multi-file reads add columns only once, and pageNumber
        /// is handed to the path evaluation and field getters.
        /// </summary>
        private bool processRecordSet(List<JToken> queryDataDocuments, JObject requestParams, bool updateTableColumns, int pageNumber)
        {
            rtbResultStatus.AppendText("Processing the obtained JSON data\n");
            int rowCount = 0;
            // The count includes the Data Fields grid's trailing new row, so a table with three
            // fields gives 4 here, three result columns and four-element row arrays whose last
            // slot stays null.
            int dataFieldCount = dgvDataFields.Rows.Count;
            bool result = false;
            try
            {
                //Output table headers
                if (updateTableColumns)
                {
                    rtbResultStatus.AppendText("Adding recordset table columns\n");
                    dataFieldCount = dgvDataFields.Rows.Count;
                    for (int i = 0; i < dataFieldCount - 1; i++)
                    {
                        string tableColumnName = (i + 1).ToString();
                        if (dgvDataFields.Rows[i].Cells[1].Value != null)
                        {
                            tableColumnName = dgvDataFields.Rows[i].Cells[1].Value.ToString();
                        }
                        dgvResultSet.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = tableColumnName });
                    }
                }

                rtbResultStatus.AppendText("Finding records in the JSON data\n");
                foreach (JToken document in queryDataDocuments)
                {
                    // The record set path is evaluated per document with the page number passed
                    // in, while its placeholders are always filled for page 1.
                    String jsonRecordPath = UtilsDataParserWebServiceJSON.evaluateJSONExpression(replaceDataExportMappingHooks(txtRecordSetPath.Text, recordsPerPage, 1, "", "", ""), requestParams, 0, 0, pageNumber);
                    rtbResultStatus.AppendText("Record Set Path: " + jsonRecordPath + "\n");

                    int unionRecordPathIndex = -1;
                    // The path may join several JSONPath expressions with "--UNION--"; "orders[*]
                    // --UNION-- returns[*]" yields two trimmed paths with union indexes 0 and 1,
                    // and each getter receives that index.
                    foreach (string recordPath in Regex.Split(jsonRecordPath, "--UNION--"))
                    {
                        unionRecordPathIndex = unionRecordPathIndex + 1;

                        rtbResultStatus.AppendText("Finding records in record set: " + recordPath.Trim() + "\n");
                        // Json.NET's SelectTokens returns every match of the path; a path that
                        // matches nothing yields an empty sequence and adds no rows.
                        IEnumerable<JToken> recordSet = document.SelectTokens(recordPath.Trim());

                        object[] tableRow;
                        rtbResultStatus.AppendText("Processing and outputting data for each record in the record set \n");
                        foreach (JToken record in recordSet)
                        {
                            rowCount++;
                            tableRow = new object[dataFieldCount];
                            for (int j = 0; j < dgvDataFields.Rows.Count - 1; j++)
                            {
                                // The type cell chooses the getter; a decimal field gets 0 as its
                                // fallback value, and a type the switch does not know is read as a
                                // string.
                                if (dgvDataFields.Rows[j].Cells[2].Value != null)
                                {
                                    switch (dgvDataFields.Rows[j].Cells[2].Value.ToString())
                                    {
                                        case DATA_FIELD_TYPE_STRING:
                                            tableRow[j] = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dgvDataFields.Rows[j].Cells[0].Value.ToString(), record, j, unionRecordPathIndex, pageNumber);
                                            break;
                                        case DATA_FIELD_TYPE_INTEGER:
                                            tableRow[j] = UtilsDataParserWebServiceJSON.getRecordFieldValueInt(dgvDataFields.Rows[j].Cells[0].Value.ToString(), record, j, unionRecordPathIndex, pageNumber);
                                            break;
                                        case DATA_FIELD_TYPE_LONG:
                                            tableRow[j] = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(dgvDataFields.Rows[j].Cells[0].Value.ToString(), record, j, unionRecordPathIndex, pageNumber);
                                            break;
                                        case DATA_FIELD_TYPE_DECIMAL:
                                            tableRow[j] = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(dgvDataFields.Rows[j].Cells[0].Value.ToString(), record, j, (decimal)0, unionRecordPathIndex, pageNumber);
                                            break;
                                        default:
                                            tableRow[j] = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dgvDataFields.Rows[j].Cells[0].Value.ToString(), record, j, unionRecordPathIndex, pageNumber);
                                            break;
                                    }
                                }
                                else
                                {
                                    tableRow[j] = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dgvDataFields.Rows[j].Cells[0].Value.ToString(), record, rowCount - 1, unionRecordPathIndex, pageNumber);
                                }
                            }
                            // One grid row per record, with values in the same order as the Data
                            // Fields rows.
                            dgvResultSet.Rows.Add(tableRow);
                        }
                    }
                }
                // The total counts records across every document and union path handled in this
                // call.
                appendStyledRichTextBoxText(this.rtbResultStatus, rowCount.ToString(), Color.Blue);
                appendStyledRichTextBoxText(this.rtbResultStatus, " rows have successfully been found.\n", Color.RoyalBlue);
                // Switching to the Result Set tab happens only when processing finishes without an
                // exception; on failure the status tab stays in front.
                this.tbcResults.SelectedIndex = 0;
                result = true;
            }
            catch (Exception ex)
            {
                // rowCount is the 1-based running number of the record being processed when the
                // error occurred, so the message points to the failing row; 0 means the failure
                // came before any record, for example in column setup or path evaluation.
                if (rowCount > 0)
                {
                    appendStyledRichTextBoxText(this.rtbResultStatus, "An error occurred while outputting record row: " + rowCount.ToString() + ". Error: " + ex.Message + "\n", Color.Red);
                }
                else
                {
                    appendStyledRichTextBoxText(this.rtbResultStatus, "An error occurred while trying to process the JSON data. Error: " + ex.Message + "\n", Color.Red);
                }
            }
            return result;
        }

        /***
        This method is called when the Locate File button is clicked. Itl will allow the user to select a file to populate the File Path textbox
        ***/
        private void btnLocateDataFile_Click(object sender, EventArgs e)
        {
            // Opens a file picker starting from the current path text. Choosing a file replaces
            // the File Path box with its full name, and cancelling leaves the box unchanged.
            OpenFileDialog filePathInput = new OpenFileDialog();
            if (!String.IsNullOrEmpty(txtFilePath.Text))
            {
                filePathInput.InitialDirectory = txtFilePath.Text;
            }
            DialogResult filePathInputResult = filePathInput.ShowDialog();

            if (filePathInputResult == DialogResult.OK)
            {
                txtFilePath.Text = filePathInput.FileName;
            }
        }

        /// <summary>
        /// Moves the caret to the end with a zero-length selection so the colour applies only to
        /// the new text, appends it, then restores the box's ForeColor so later plain AppendText
        /// calls are not coloured.
        /// </summary>
        public static void appendStyledRichTextBoxText(RichTextBox richTextBox, string text, Color color)
        {
            richTextBox.SelectionStart = richTextBox.TextLength;
            richTextBox.SelectionLength = 0;

            richTextBox.SelectionColor = color;
            richTextBox.AppendText(text);
            richTextBox.SelectionColor = richTextBox.ForeColor;
        }

        /// <summary>
        /// The format handlers change only dataType and keep the current location;
        /// setDataSourceForm then updates the ribbon checks.
        /// </summary>
        private void ribButtonDataTypeJSON_Click(object sender, EventArgs e)
        {
            this.dataType = DATA_SOURCE_TYPE_JSON;
            this.setDataSourceForm();
        }

        private void ribButtonDataTypeXML_Click(object sender, EventArgs e)
        {
            this.dataType = DATA_SOURCE_TYPE_XML;
            this.setDataSourceForm();
        }

        private void ribButtonDataTypeCSV_Click(object sender, EventArgs e)
        {
            this.dataType = DATA_SOURCE_TYPE_CSV;
            this.setDataSourceForm();
        }

        /// <summary>
        /// The location handlers change only dataSourceLocation; setDataSourceForm then enables the
        /// matching inputs and, for the two tab locations, brings that tab forward.
        /// </summary>
        private void ribButtonDataLocationFile_Click(object sender, EventArgs e)
        {
            this.dataSourceLocation = DATA_SOURCE_LOCATION_FILE;
            this.setDataSourceForm();
        }

        private void ribButtonDataLocationHTTPRequest_Click(object sender, EventArgs e)
        {
            this.dataSourceLocation = DATA_SOURCE_LOCATION_HTTP_REQUEST;
            this.setDataSourceForm();
        }

        private void ribButtonDataLocationRawDataTab_Click(object sender, EventArgs e)
        {
            this.dataSourceLocation = DATA_SOURCE_LOCATION_RAW_DATA_TAB;
            this.setDataSourceForm();
        }

        private void ribButtonDataLocationRequestBodyTab_Click(object sender, EventArgs e)
        {
            this.dataSourceLocation = DATA_SOURCE_LOCATION_REQUEST_BODY_TAB;
            this.setDataSourceForm();
        }

        /// <summary>
        /// Unchecks every ribbon button, then checks the one button in each group that matches the
        /// stored format and location. It then enables the inputs the location uses; the method
        /// combo, record set path and CSV settings stay enabled in every case.
        /// </summary>
        private void setDataSourceForm()
        {
            //Reset dataSourceLocation variables
            ribButtonDataTypeJSON.Checked = false;
            ribButtonDataTypeXML.Checked = false;
            ribButtonDataTypeCSV.Checked = false;

            ribButtonDataLocationFile.Checked = false;
            ribButtonDataLocationHTTPRequest.Checked = false;
            ribButtonDataLocationRawDataTab.Checked = false;
            ribButtonDataLocationRequestBodyTab.Checked = false;

            switch (dataType)
            {
                case DATA_SOURCE_TYPE_JSON:
                    ribButtonDataTypeJSON.Checked = true;
                    break;
                case DATA_SOURCE_TYPE_XML:
                    ribButtonDataTypeXML.Checked = true;
                    break;
                case DATA_SOURCE_TYPE_CSV:
                    ribButtonDataTypeCSV.Checked = true;
                    break;
            }

            switch (dataSourceLocation)
            {
                case DATA_SOURCE_LOCATION_FILE:
                    ribButtonDataLocationFile.Checked = true;
                    break;
                case DATA_SOURCE_LOCATION_HTTP_REQUEST:
                    ribButtonDataLocationHTTPRequest.Checked = true;
                    break;
                case DATA_SOURCE_LOCATION_RAW_DATA_TAB:
                    ribButtonDataLocationRawDataTab.Checked = true;
                    break;
                case DATA_SOURCE_LOCATION_REQUEST_BODY_TAB:
                    ribButtonDataLocationRequestBodyTab.Checked = true;
                    break;
            }

            //Enable fields based on data source location
            if (dataSourceLocation == DATA_SOURCE_LOCATION_FILE)
            {
                txtFilePath.Enabled = true;
                txtURLPath.Enabled = false;
                rchHTTPRequestHeaders.Enabled = false;
                txtHTTPTimeout.Enabled = false;
            }
            else if (dataSourceLocation == DATA_SOURCE_LOCATION_RAW_DATA_TAB || dataSourceLocation == DATA_SOURCE_LOCATION_REQUEST_BODY_TAB)
            {
                txtFilePath.Enabled = false;
                txtURLPath.Enabled = false;
                rchHTTPRequestHeaders.Enabled = false;
                txtHTTPTimeout.Enabled = false;

                // The raw tab location shows tab 2 (Raw Data) and the request body location tab 3
                // (HTTP Request Body), so the user sees where the input must go.
                this.tbcResults.SelectedIndex = (dataSourceLocation == DATA_SOURCE_LOCATION_RAW_DATA_TAB) ? 2 : 3;
            }
            else
            {
                txtFilePath.Enabled = false;
                txtURLPath.Enabled = true;
                rchHTTPRequestHeaders.Enabled = true;
                txtHTTPTimeout.Enabled = true;
            }
        }

        /// <summary>
        /// Both documentation buttons open a page in the default web browser through Process.Start.
        /// </summary>
        private void rubBtnDocsQueryBrowser_Click(object sender, EventArgs e)
        {
            Process.Start("https://www.connector-docs.example/docs/connector/JSON-XML-CSV-Query-Browser.html");
        }

        private void rubBtnDocsFieldFunctions_Click(object sender, EventArgs e)
        {
            Process.Start("https://www.connector-docs.example/docs/connector/JSON-XML-CSV-Data-Field-Functions.html");
        }

        /// <summary>
        /// Fills paging placeholders in URLs, headers, bodies and record paths. With 100 records
        /// per page and page 3, "{pageOffset}" becomes 200, "{pageIndex}" 2 and "{pageNumber}" 3.
        /// Each key value also has a URL-encoded and an HTML-encoded form, and a null key gives an
        /// empty string. The names cannot clash because each placeholder ends with its closing
        /// brace, so "{lastKeyRecordID}" never matches inside "{lastKeyRecordIDURL}".
        /// </summary>
        private static String replaceDataExportMappingHooks(String textValue, int recordsPerPage, int pageNumber, String lastKeyRecordID, String lastKeyRecordID2, String lastKeyRecordID3)
        {
            string updatedText = textValue.Replace("{recordsPerPage}", recordsPerPage.ToString())
                    .Replace("{pageOffset}", ((pageNumber - 1) * recordsPerPage).ToString())
                    .Replace("{pageNumber}", pageNumber.ToString())
                    .Replace("{pageIndex}", (pageNumber - 1).ToString())
                    .Replace("{lastKeyRecordID}", (lastKeyRecordID != null) ? lastKeyRecordID : "")
                    .Replace("{lastKeyRecordIDURL}", (lastKeyRecordID != null) ? HttpUtility.UrlEncode(lastKeyRecordID) : "")
                    .Replace("{lastKeyRecordIDXML}", (lastKeyRecordID != null) ? HttpUtility.HtmlEncode(lastKeyRecordID) : "")
                    .Replace("{lastKeyRecordID2}", (lastKeyRecordID2 != null) ? lastKeyRecordID2 : "")
                    .Replace("{lastKeyRecordID2URL}", (lastKeyRecordID2 != null) ? HttpUtility.UrlEncode(lastKeyRecordID2) : "")
                    .Replace("{lastKeyRecordID2XML}", (lastKeyRecordID2 != null) ? HttpUtility.HtmlEncode(lastKeyRecordID2) : "")
                    .Replace("{lastKeyRecordID3}", (lastKeyRecordID3 != null) ? lastKeyRecordID3 : "")
                    .Replace("{lastKeyRecordID3URL}", (lastKeyRecordID3 != null) ? HttpUtility.UrlEncode(lastKeyRecordID3) : "")
                     .Replace("{lastKeyRecordID3XML}", (lastKeyRecordID3 != null) ? HttpUtility.HtmlEncode(lastKeyRecordID3) : "");

            return updatedText;
        }

        /// <summary>
        /// Disposes the designer component container when it exists, then lets the base form
        /// release its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out every control, sets the defaults the readers depend on (15-second
        /// timeout, comma field delimiter, backslash-r-backslash-n row delimiter text, quote
        /// enclosing character, backslash escape), fills the combos in the order the index
        /// constants expect, and wires the click handlers. The constructors call it before setting
        /// any field.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryBrowserJSONXML));
            this.label2 = new System.Windows.Forms.Label();
            this.txtFilePath = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtURLPath = new System.Windows.Forms.TextBox();
            this.rchHTTPRequestHeaders = new System.Windows.Forms.RichTextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtHTTPTimeout = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.dgvDataFields = new System.Windows.Forms.DataGridView();
            this.DataField = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FieldAlias = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DataType = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.label6 = new System.Windows.Forms.Label();
            this.txtRecordSetPath = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.tbcResults = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.dgvResultSet = new System.Windows.Forms.DataGridView();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.rtbResultStatus = new System.Windows.Forms.RichTextBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.rchRawData = new System.Windows.Forms.RichTextBox();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.rchHTTPPostRequestBody = new System.Windows.Forms.RichTextBox();
            this.btnLocateDataFile = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.label53 = new System.Windows.Forms.Label();
            this.cmbHTTPRequestMethod = new System.Windows.Forms.ComboBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.tabPage6 = new System.Windows.Forms.TabPage();
            this.txtDataFieldEscapingCharacter = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.txtDataFieldEnclosingCharacter = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.txtDataRowDelimiter = new System.Windows.Forms.TextBox();
            this.txtDataFieldDelimiter = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.ribMenu = new System.Windows.Forms.Ribbon();
            this.ribbonTab1 = new System.Windows.Forms.RibbonTab();
            this.ribbonPanel1 = new System.Windows.Forms.RibbonPanel();
            this.ribButtonDataTypeJSON = new System.Windows.Forms.RibbonButton();
            this.ribButtonDataTypeXML = new System.Windows.Forms.RibbonButton();
            this.ribButtonDataTypeCSV = new System.Windows.Forms.RibbonButton();
            this.ribbonPanel2 = new System.Windows.Forms.RibbonPanel();
            this.ribButtonDataLocationFile = new System.Windows.Forms.RibbonButton();
            this.ribButtonDataLocationHTTPRequest = new System.Windows.Forms.RibbonButton();
            this.ribButtonDataLocationRawDataTab = new System.Windows.Forms.RibbonButton();
            this.ribButtonDataLocationRequestBodyTab = new System.Windows.Forms.RibbonButton();
            this.ribbonPanel3 = new System.Windows.Forms.RibbonPanel();
            this.rubBtnDocsQueryBrowser = new System.Windows.Forms.RibbonButton();
            this.rubBtnDocsFieldFunctions = new System.Windows.Forms.RibbonButton();
            this.btnRunQuery = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.cmbCSVFirstRowContainsHeaders = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDataFields)).BeginInit();
            this.tbcResults.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvResultSet)).BeginInit();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage5.SuspendLayout();
            this.tabPage6.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(127, 133);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(54, 16);
            this.label2.TabIndex = 45;
            this.label2.Text = "File Path:";
            // 
            // txtFilePath
            // 
            this.txtFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFilePath.Location = new System.Drawing.Point(184, 132);
            this.txtFilePath.Name = "txtFilePath";
            this.txtFilePath.Size = new System.Drawing.Size(665, 20);
            this.txtFilePath.TabIndex = 46;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(114, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 16);
            this.label3.TabIndex = 47;
            this.label3.Text = "URL Path:";
            // 
            // txtURLPath
            // 
            this.txtURLPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtURLPath.Location = new System.Drawing.Point(173, 6);
            this.txtURLPath.Name = "txtURLPath";
            this.txtURLPath.Size = new System.Drawing.Size(740, 20);
            this.txtURLPath.TabIndex = 48;
            // 
            // rchHTTPRequestHeaders
            // 
            this.rchHTTPRequestHeaders.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rchHTTPRequestHeaders.Location = new System.Drawing.Point(173, 32);
            this.rchHTTPRequestHeaders.Name = "rchHTTPRequestHeaders";
            this.rchHTTPRequestHeaders.Size = new System.Drawing.Size(740, 57);
            this.rchHTTPRequestHeaders.TabIndex = 49;
            this.rchHTTPRequestHeaders.Text = "";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(47, 35);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(124, 16);
            this.label4.TabIndex = 50;
            this.label4.Text = "HTTP Request Headers:";
            // 
            // txtHTTPTimeout
            // 
            this.txtHTTPTimeout.Location = new System.Drawing.Point(357, 94);
            this.txtHTTPTimeout.Name = "txtHTTPTimeout";
            this.txtHTTPTimeout.Size = new System.Drawing.Size(78, 20);
            this.txtHTTPTimeout.TabIndex = 51;
            this.txtHTTPTimeout.Text = "15";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(274, 97);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(80, 16);
            this.label5.TabIndex = 52;
            this.label5.Text = "HTTP Timeout:";
            // 
            // dgvDataFields
            // 
            this.dgvDataFields.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvDataFields.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvDataFields.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText;
            this.dgvDataFields.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDataFields.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.DataField,
            this.FieldAlias,
            this.DataType});
            this.dgvDataFields.Location = new System.Drawing.Point(188, 340);
            this.dgvDataFields.Name = "dgvDataFields";
            this.dgvDataFields.Size = new System.Drawing.Size(736, 163);
            this.dgvDataFields.TabIndex = 53;
            // 
            // DataField
            // 
            this.DataField.HeaderText = "Data Field";
            this.DataField.Name = "DataField";
            // 
            // FieldAlias
            // 
            this.FieldAlias.HeaderText = "Field Alias";
            this.FieldAlias.Name = "FieldAlias";
            // 
            // DataType
            // 
            this.DataType.HeaderText = "Data Type";
            this.DataType.Items.AddRange(new object[] {
            ConnectorLibrary.QueryBrowserJSONXML.DATA_FIELD_TYPE_STRING,
            ConnectorLibrary.QueryBrowserJSONXML.DATA_FIELD_TYPE_INTEGER,
            ConnectorLibrary.QueryBrowserJSONXML.DATA_FIELD_TYPE_LONG,
            ConnectorLibrary.QueryBrowserJSONXML.DATA_FIELD_TYPE_DECIMAL});
            this.DataType.Name = "DataType";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(70, 317);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(116, 16);
            this.label6.TabIndex = 54;
            this.label6.Text = "JSON RecordSet Path:";
            // 
            // txtRecordSetPath
            // 
            this.txtRecordSetPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtRecordSetPath.Location = new System.Drawing.Point(188, 314);
            this.txtRecordSetPath.Name = "txtRecordSetPath";
            this.txtRecordSetPath.Size = new System.Drawing.Size(736, 20);
            this.txtRecordSetPath.TabIndex = 55;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(119, 343);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(67, 16);
            this.label7.TabIndex = 56;
            this.label7.Text = "Data Fields:";
            // 
            // tbcResults
            // 
            this.tbcResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbcResults.Controls.Add(this.tabPage1);
            this.tbcResults.Controls.Add(this.tabPage2);
            this.tbcResults.Controls.Add(this.tabPage3);
            this.tbcResults.Controls.Add(this.tabPage4);
            this.tbcResults.Location = new System.Drawing.Point(0, 510);
            this.tbcResults.Name = "tbcResults";
            this.tbcResults.SelectedIndex = 0;
            this.tbcResults.Size = new System.Drawing.Size(934, 388);
            this.tbcResults.TabIndex = 58;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.dgvResultSet);
            this.tabPage1.Location = new System.Drawing.Point(4, 25);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(926, 359);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Result Set";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // dgvResultSet
            // 
            this.dgvResultSet.AllowUserToAddRows = false;
            this.dgvResultSet.AllowUserToOrderColumns = true;
            this.dgvResultSet.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvResultSet.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText;
            this.dgvResultSet.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvResultSet.Location = new System.Drawing.Point(6, 6);
            this.dgvResultSet.Name = "dgvResultSet";
            this.dgvResultSet.Size = new System.Drawing.Size(914, 338);
            this.dgvResultSet.TabIndex = 0;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.rtbResultStatus);
            this.tabPage2.Location = new System.Drawing.Point(4, 25);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(926, 359);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Result Status";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // rtbResultStatus
            // 
            this.rtbResultStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rtbResultStatus.Location = new System.Drawing.Point(6, 6);
            this.rtbResultStatus.Name = "rtbResultStatus";
            this.rtbResultStatus.Size = new System.Drawing.Size(914, 349);
            this.rtbResultStatus.TabIndex = 0;
            this.rtbResultStatus.Text = "";
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.rchRawData);
            this.tabPage3.Location = new System.Drawing.Point(4, 25);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(926, 359);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Raw Data";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // rchRawData
            // 
            this.rchRawData.AcceptsTab = true;
            this.rchRawData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rchRawData.Location = new System.Drawing.Point(4, 6);
            this.rchRawData.Name = "rchRawData";
            this.rchRawData.ShowSelectionMargin = true;
            this.rchRawData.Size = new System.Drawing.Size(919, 350);
            this.rchRawData.TabIndex = 0;
            this.rchRawData.Text = "";
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.rchHTTPPostRequestBody);
            this.tabPage4.Location = new System.Drawing.Point(4, 25);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage4.Size = new System.Drawing.Size(926, 359);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "HTTP Request Body";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // rchHTTPPostRequestBody
            // 
            this.rchHTTPPostRequestBody.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rchHTTPPostRequestBody.Location = new System.Drawing.Point(6, 6);
            this.rchHTTPPostRequestBody.Name = "rchHTTPPostRequestBody";
            this.rchHTTPPostRequestBody.Size = new System.Drawing.Size(914, 347);
            this.rchHTTPPostRequestBody.TabIndex = 1;
            this.rchHTTPPostRequestBody.Text = "";
            // 
            // btnLocateDataFile
            // 
            this.btnLocateDataFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnLocateDataFile.Location = new System.Drawing.Point(855, 130);
            this.btnLocateDataFile.Name = "btnLocateDataFile";
            this.btnLocateDataFile.Size = new System.Drawing.Size(69, 23);
            this.btnLocateDataFile.TabIndex = 59;
            this.btnLocateDataFile.Text = "Locate File";
            this.btnLocateDataFile.UseVisualStyleBackColor = true;
            this.btnLocateDataFile.Click += new System.EventHandler(this.btnLocateDataFile_Click);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(437, 97);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(48, 16);
            this.label8.TabIndex = 60;
            this.label8.Text = "Seconds";
            // 
            // label53
            // 
            this.label53.AutoSize = true;
            this.label53.Location = new System.Drawing.Point(50, 97);
            this.label53.Name = "label53";
            this.label53.Size = new System.Drawing.Size(120, 16);
            this.label53.TabIndex = 62;
            this.label53.Text = "HTTP Request Method:";
            // 
            // cmbHTTPRequestMethod
            // 
            this.cmbHTTPRequestMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbHTTPRequestMethod.FormattingEnabled = true;
            this.cmbHTTPRequestMethod.Items.AddRange(new object[] {
            ConnectorLibrary.QueryBrowserJSONXML.HTTP_METHOD_GET,
            ConnectorLibrary.QueryBrowserJSONXML.HTTP_METHOD_POST,
            ConnectorLibrary.QueryBrowserJSONXML.HTTP_METHOD_PUT,
            ConnectorLibrary.QueryBrowserJSONXML.HTTP_METHOD_DELETE});
            this.cmbHTTPRequestMethod.Location = new System.Drawing.Point(173, 94);
            this.cmbHTTPRequestMethod.Name = "cmbHTTPRequestMethod";
            this.cmbHTTPRequestMethod.Size = new System.Drawing.Size(78, 24);
            this.cmbHTTPRequestMethod.TabIndex = 61;
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPage5);
            this.tabControl1.Controls.Add(this.tabPage6);
            this.tabControl1.Location = new System.Drawing.Point(7, 158);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(927, 154);
            this.tabControl1.TabIndex = 63;
            // 
            // tabPage5
            // 
            this.tabPage5.Controls.Add(this.txtURLPath);
            this.tabPage5.Controls.Add(this.label53);
            this.tabPage5.Controls.Add(this.label3);
            this.tabPage5.Controls.Add(this.cmbHTTPRequestMethod);
            this.tabPage5.Controls.Add(this.rchHTTPRequestHeaders);
            this.tabPage5.Controls.Add(this.label8);
            this.tabPage5.Controls.Add(this.label4);
            this.tabPage5.Controls.Add(this.txtHTTPTimeout);
            this.tabPage5.Controls.Add(this.label5);
            this.tabPage5.Location = new System.Drawing.Point(4, 25);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage5.Size = new System.Drawing.Size(919, 125);
            this.tabPage5.TabIndex = 0;
            this.tabPage5.Text = "HTTP Request Settings";
            this.tabPage5.UseVisualStyleBackColor = true;
            // 
            // tabPage6
            // 
            this.tabPage6.Controls.Add(this.cmbCSVFirstRowContainsHeaders);
            this.tabPage6.Controls.Add(this.label1);
            this.tabPage6.Controls.Add(this.txtDataFieldEscapingCharacter);
            this.tabPage6.Controls.Add(this.label9);
            this.tabPage6.Controls.Add(this.txtDataFieldEnclosingCharacter);
            this.tabPage6.Controls.Add(this.label10);
            this.tabPage6.Controls.Add(this.txtDataRowDelimiter);
            this.tabPage6.Controls.Add(this.txtDataFieldDelimiter);
            this.tabPage6.Controls.Add(this.label11);
            this.tabPage6.Controls.Add(this.label12);
            this.tabPage6.Location = new System.Drawing.Point(4, 25);
            this.tabPage6.Name = "tabPage6";
            this.tabPage6.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage6.Size = new System.Drawing.Size(919, 125);
            this.tabPage6.TabIndex = 1;
            this.tabPage6.Text = "CSV Text Reader Settings";
            this.tabPage6.UseVisualStyleBackColor = true;
            // 
            // txtDataFieldEscapingCharacter
            // 
            this.txtDataFieldEscapingCharacter.Location = new System.Drawing.Point(173, 84);
            this.txtDataFieldEscapingCharacter.Name = "txtDataFieldEscapingCharacter";
            this.txtDataFieldEscapingCharacter.Size = new System.Drawing.Size(191, 20);
            this.txtDataFieldEscapingCharacter.TabIndex = 46;
            this.txtDataFieldEscapingCharacter.Text = "\\";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(7, 87);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(164, 16);
            this.label9.TabIndex = 45;
            this.label9.Text = "Data Field Escaping Character:";
            // 
            // txtDataFieldEnclosingCharacter
            // 
            this.txtDataFieldEnclosingCharacter.Location = new System.Drawing.Point(173, 58);
            this.txtDataFieldEnclosingCharacter.Name = "txtDataFieldEnclosingCharacter";
            this.txtDataFieldEnclosingCharacter.Size = new System.Drawing.Size(191, 20);
            this.txtDataFieldEnclosingCharacter.TabIndex = 44;
            this.txtDataFieldEnclosingCharacter.Text = "\"";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(5, 61);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(166, 16);
            this.label10.TabIndex = 43;
            this.label10.Text = "Data Field Enclosing Character:";
            // 
            // txtDataRowDelimiter
            // 
            this.txtDataRowDelimiter.Location = new System.Drawing.Point(173, 32);
            this.txtDataRowDelimiter.Name = "txtDataRowDelimiter";
            this.txtDataRowDelimiter.Size = new System.Drawing.Size(191, 20);
            this.txtDataRowDelimiter.TabIndex = 42;
            this.txtDataRowDelimiter.Text = "\\r\\n";
            // 
            // txtDataFieldDelimiter
            // 
            this.txtDataFieldDelimiter.Location = new System.Drawing.Point(173, 6);
            this.txtDataFieldDelimiter.Name = "txtDataFieldDelimiter";
            this.txtDataFieldDelimiter.Size = new System.Drawing.Size(191, 20);
            this.txtDataFieldDelimiter.TabIndex = 41;
            this.txtDataFieldDelimiter.Text = ",";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(64, 35);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(107, 16);
            this.label11.TabIndex = 40;
            this.label11.Text = "Data Row Delimiter:";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(61, 9);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(110, 16);
            this.label12.TabIndex = 39;
            this.label12.Text = "Data Field Delimiter:";
            // 
            // ribMenu
            // 
            this.ribMenu.CaptionBarVisible = false;
            this.ribMenu.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.ribMenu.Location = new System.Drawing.Point(0, 0);
            this.ribMenu.Minimized = false;
            this.ribMenu.Name = "ribMenu";
            // 
            // 
            // 
            this.ribMenu.OrbDropDown.BorderRoundness = 8;
            this.ribMenu.OrbDropDown.Location = new System.Drawing.Point(0, 0);
            this.ribMenu.OrbDropDown.Name = "";
            this.ribMenu.OrbDropDown.Size = new System.Drawing.Size(527, 447);
            this.ribMenu.OrbDropDown.TabIndex = 0;
            this.ribMenu.OrbStyle = (System.Windows.Forms.RibbonOrbStyle)2;
            this.ribMenu.OrbVisible = false;
            this.ribMenu.RibbonTabFont = new System.Drawing.Font("Trebuchet MS", 9F);
            this.ribMenu.Size = new System.Drawing.Size(934, 120);
            this.ribMenu.TabIndex = 64;
            this.ribMenu.Tabs.Add(this.ribbonTab1);
            this.ribMenu.TabsMargin = new System.Windows.Forms.Padding(5, 2, 20, 0);
            this.ribMenu.TabSpacing = 4;
            this.ribMenu.Text = "Settings";
            this.ribMenu.ThemeColor = (System.Windows.Forms.RibbonTheme)8;
            // 
            // ribbonTab1
            // 
            this.ribbonTab1.Name = "ribbonTab1";
            this.ribbonTab1.Panels.Add(this.ribbonPanel1);
            this.ribbonTab1.Panels.Add(this.ribbonPanel2);
            this.ribbonTab1.Panels.Add(this.ribbonPanel3);
            this.ribbonTab1.Text = "Data Source Options";
            this.ribbonTab1.ToolTip = "Query data from a JSON or XML document via connecting to a web service over HTTP o" +
    "r from reading a local file.";
            this.ribbonTab1.ToolTipTitle = "Data Options";
            // 
            // ribbonPanel1
            // 
            this.ribbonPanel1.ButtonMoreVisible = false;
            this.ribbonPanel1.Image = global::ConnectorLibrary.Properties.Resources.ribbon_icon_data_json;
            this.ribbonPanel1.Items.Add(this.ribButtonDataTypeJSON);
            this.ribbonPanel1.Items.Add(this.ribButtonDataTypeXML);
            this.ribbonPanel1.Items.Add(this.ribButtonDataTypeCSV);
            this.ribbonPanel1.Name = "ribbonPanel1";
            this.ribbonPanel1.Text = "Data Type";
            // 
            // ribButtonDataTypeJSON
            // 
            this.ribButtonDataTypeJSON.Image = global::ConnectorLibrary.Properties.Resources.ribbon_icon_data_json;
            this.ribButtonDataTypeJSON.LargeImage = global::ConnectorLibrary.Properties.Resources.ribbon_icon_data_json;
            this.ribButtonDataTypeJSON.MinSizeMode = System.Windows.Forms.RibbonElementSizeMode.Large;
            this.ribButtonDataTypeJSON.Name = "ribButtonDataTypeJSON";
            this.ribButtonDataTypeJSON.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribButtonDataTypeJSON.SmallImage")));
            this.ribButtonDataTypeJSON.Text = "JSON";
            this.ribButtonDataTypeJSON.ToolTip = "Read JSON (JavaScript Object Notation) data from the selected data location. The J" +
    "SONRecordSet Path setting will be used to find and query the records within the " +
    "JSON data.";
            this.ribButtonDataTypeJSON.ToolTipTitle = "JSON Data Type";
            this.ribButtonDataTypeJSON.Click += new System.EventHandler(this.ribButtonDataTypeJSON_Click);
            // 
            // ribButtonDataTypeXML
            // 
            this.ribButtonDataTypeXML.Image = global::ConnectorLibrary.Properties.Resources.ribbon_icon_data_xml;
            this.ribButtonDataTypeXML.LargeImage = global::ConnectorLibrary.Properties.Resources.ribbon_icon_data_xml;
            this.ribButtonDataTypeXML.MinSizeMode = System.Windows.Forms.RibbonElementSizeMode.Large;
            this.ribButtonDataTypeXML.Name = "ribButtonDataTypeXML";
            this.ribButtonDataTypeXML.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribButtonDataTypeXML.SmallImage")));
            this.ribButtonDataTypeXML.Text = "XML";
            this.ribButtonDataTypeXML.ToolTip = "Read XML (eXtensible Markup Language) data from the selected data location. The X" +
    "ML data will then be converted into the JSON data format. allowing the data to b" +
    "e queried, processed and outputted.";
            this.ribButtonDataTypeXML.ToolTipTitle = "XML Data Type";
            this.ribButtonDataTypeXML.Click += new System.EventHandler(this.ribButtonDataTypeXML_Click);
            // 
            // ribButtonDataTypeCSV
            // 
            this.ribButtonDataTypeCSV.Image = global::ConnectorLibrary.Properties.Resources.ribbon_icon_data_csv;
            this.ribButtonDataTypeCSV.LargeImage = global::ConnectorLibrary.Properties.Resources.ribbon_icon_data_csv;
            this.ribButtonDataTypeCSV.MinSizeMode = System.Windows.Forms.RibbonElementSizeMode.Large;
            this.ribButtonDataTypeCSV.Name = "ribButtonDataTypeCSV";
            this.ribButtonDataTypeCSV.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribButtonDataTypeCSV.SmallImage")));
            this.ribButtonDataTypeCSV.Text = "CSV";
            this.ribButtonDataTypeCSV.ToolTip = resources.GetString("ribButtonDataTypeCSV.ToolTip");
            this.ribButtonDataTypeCSV.ToolTipTitle = "CSV Data Type";
            this.ribButtonDataTypeCSV.Click += new System.EventHandler(this.ribButtonDataTypeCSV_Click);
            // 
            // ribbonPanel2
            // 
            this.ribbonPanel2.ButtonMoreVisible = false;
            this.ribbonPanel2.Image = global::ConnectorLibrary.Properties.Resources.ribbon_icon_file;
            this.ribbonPanel2.Items.Add(this.ribButtonDataLocationFile);
            this.ribbonPanel2.Items.Add(this.ribButtonDataLocationHTTPRequest);
            this.ribbonPanel2.Items.Add(this.ribButtonDataLocationRawDataTab);
            this.ribbonPanel2.Items.Add(this.ribButtonDataLocationRequestBodyTab);
            this.ribbonPanel2.Name = "ribbonPanel2";
            this.ribbonPanel2.Text = "Data Location";
            // 
            // ribButtonDataLocationFile
            // 
            this.ribButtonDataLocationFile.Image = ((System.Drawing.Image)(resources.GetObject("ribButtonDataLocationFile.Image")));
            this.ribButtonDataLocationFile.LargeImage = ((System.Drawing.Image)(resources.GetObject("ribButtonDataLocationFile.LargeImage")));
            this.ribButtonDataLocationFile.MinimumSize = new System.Drawing.Size(60, 0);
            this.ribButtonDataLocationFile.MinSizeMode = System.Windows.Forms.RibbonElementSizeMode.Large;
            this.ribButtonDataLocationFile.Name = "ribButtonDataLocationFile";
            this.ribButtonDataLocationFile.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribButtonDataLocationFile.SmallImage")));
            this.ribButtonDataLocationFile.Text = "File";
            this.ribButtonDataLocationFile.ToolTip = resources.GetString("ribButtonDataLocationFile.ToolTip");
            this.ribButtonDataLocationFile.ToolTipTitle = "File Data Location";
            this.ribButtonDataLocationFile.Click += new System.EventHandler(this.ribButtonDataLocationFile_Click);
            // 
            // ribButtonDataLocationHTTPRequest
            // 
            this.ribButtonDataLocationHTTPRequest.Image = ((System.Drawing.Image)(resources.GetObject("ribButtonDataLocationHTTPRequest.Image")));
            this.ribButtonDataLocationHTTPRequest.LargeImage = ((System.Drawing.Image)(resources.GetObject("ribButtonDataLocationHTTPRequest.LargeImage")));
            this.ribButtonDataLocationHTTPRequest.MinimumSize = new System.Drawing.Size(60, 0);
            this.ribButtonDataLocationHTTPRequest.MinSizeMode = System.Windows.Forms.RibbonElementSizeMode.Large;
            this.ribButtonDataLocationHTTPRequest.Name = "ribButtonDataLocationHTTPRequest";
            this.ribButtonDataLocationHTTPRequest.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribButtonDataLocationHTTPRequest.SmallImage")));
            this.ribButtonDataLocationHTTPRequest.Text = "HTTP Request";
            this.ribButtonDataLocationHTTPRequest.ToolTip = resources.GetString("ribButtonDataLocationHTTPRequest.ToolTip");
            this.ribButtonDataLocationHTTPRequest.ToolTipTitle = "HTTP Request Data Location";
            this.ribButtonDataLocationHTTPRequest.Click += new System.EventHandler(this.ribButtonDataLocationHTTPRequest_Click);
            // 
            // ribButtonDataLocationRawDataTab
            // 
            this.ribButtonDataLocationRawDataTab.Image = ((System.Drawing.Image)(resources.GetObject("ribButtonDataLocationRawDataTab.Image")));
            this.ribButtonDataLocationRawDataTab.LargeImage = ((System.Drawing.Image)(resources.GetObject("ribButtonDataLocationRawDataTab.LargeImage")));
            this.ribButtonDataLocationRawDataTab.MinimumSize = new System.Drawing.Size(60, 0);
            this.ribButtonDataLocationRawDataTab.MinSizeMode = System.Windows.Forms.RibbonElementSizeMode.Large;
            this.ribButtonDataLocationRawDataTab.Name = "ribButtonDataLocationRawDataTab";
            this.ribButtonDataLocationRawDataTab.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribButtonDataLocationRawDataTab.SmallImage")));
            this.ribButtonDataLocationRawDataTab.Text = "Raw Data Tab";
            this.ribButtonDataLocationRawDataTab.ToolTip = "Reads the data placed into the Raw Data Tab. The processed records will be displa" +
    "yed in the Result Set tab.";
            this.ribButtonDataLocationRawDataTab.ToolTipTitle = "Raw Data Tab Data Location";
            this.ribButtonDataLocationRawDataTab.Click += new System.EventHandler(this.ribButtonDataLocationRawDataTab_Click);
            // 
            // ribButtonDataLocationRequestBodyTab
            // 
            this.ribButtonDataLocationRequestBodyTab.Image = ((System.Drawing.Image)(resources.GetObject("ribButtonDataLocationRequestBodyTab.Image")));
            this.ribButtonDataLocationRequestBodyTab.LargeImage = ((System.Drawing.Image)(resources.GetObject("ribButtonDataLocationRequestBodyTab.LargeImage")));
            this.ribButtonDataLocationRequestBodyTab.MinimumSize = new System.Drawing.Size(85, 0);
            this.ribButtonDataLocationRequestBodyTab.MinSizeMode = System.Windows.Forms.RibbonElementSizeMode.Large;
            this.ribButtonDataLocationRequestBodyTab.Name = "ribButtonDataLocationRequestBodyTab";
            this.ribButtonDataLocationRequestBodyTab.SmallImage = ((System.Drawing.Image)(resources.GetObject("ribButtonDataLocationRequestBodyTab.SmallImage")));
            this.ribButtonDataLocationRequestBodyTab.Text = "HTTP Request Body Tab";
            this.ribButtonDataLocationRequestBodyTab.ToolTip = "Reads the data placed into the HTTP Request Body Tab. The parsed data will be pla" +
    "ced into the Raw Tab, and the processed records will be displayed in the Result " +
    "Set tab.";
            this.ribButtonDataLocationRequestBodyTab.Click += new System.EventHandler(this.ribButtonDataLocationRequestBodyTab_Click);
            // 
            // ribbonPanel3
            // 
            this.ribbonPanel3.ButtonMoreVisible = false;
            this.ribbonPanel3.Image = global::ConnectorLibrary.Properties.Resources.connector_logo_32;
            this.ribbonPanel3.Items.Add(this.rubBtnDocsQueryBrowser);
            this.ribbonPanel3.Items.Add(this.rubBtnDocsFieldFunctions);
            this.ribbonPanel3.Name = "ribbonPanel3";
            this.ribbonPanel3.Text = "Docs";
            // 
            // rubBtnDocsQueryBrowser
            // 
            this.rubBtnDocsQueryBrowser.Image = global::ConnectorLibrary.Properties.Resources.connector_logo_32;
            this.rubBtnDocsQueryBrowser.LargeImage = global::ConnectorLibrary.Properties.Resources.connector_logo_32;
            this.rubBtnDocsQueryBrowser.MinSizeMode = System.Windows.Forms.RibbonElementSizeMode.Large;
            this.rubBtnDocsQueryBrowser.Name = "rubBtnDocsQueryBrowser";
            this.rubBtnDocsQueryBrowser.SmallImage = ((System.Drawing.Image)(resources.GetObject("rubBtnDocsQueryBrowser.SmallImage")));
            this.rubBtnDocsQueryBrowser.Text = "JSON/XML/CSV Query Browser";
            this.rubBtnDocsQueryBrowser.ToolTip = "Opens a web browser and displays the documentation about this JSON/XML/CSV Query" +
    " Browser.";
            this.rubBtnDocsQueryBrowser.ToolTipTitle = "JSON/XML/CSV Query Browser Documentation";
            this.rubBtnDocsQueryBrowser.Click += new System.EventHandler(this.rubBtnDocsQueryBrowser_Click);
            // 
            // rubBtnDocsFieldFunctions
            // 
            this.rubBtnDocsFieldFunctions.Image = global::ConnectorLibrary.Properties.Resources.connector_logo_32;
            this.rubBtnDocsFieldFunctions.LargeImage = global::ConnectorLibrary.Properties.Resources.connector_logo_32;
            this.rubBtnDocsFieldFunctions.MinSizeMode = System.Windows.Forms.RibbonElementSizeMode.Large;
            this.rubBtnDocsFieldFunctions.Name = "rubBtnDocsFieldFunctions";
            this.rubBtnDocsFieldFunctions.SmallImage = ((System.Drawing.Image)(resources.GetObject("rubBtnDocsFieldFunctions.SmallImage")));
            this.rubBtnDocsFieldFunctions.Text = "JSON/XML/CSV Field Functions";
            this.rubBtnDocsFieldFunctions.ToolTip = "Opens a web browser and displays the documentation about JSON/XML/CSV field funct" +
    "ions that can be used in the Data Fields table to process the data being queried" +
    ".";
            this.rubBtnDocsFieldFunctions.ToolTipTitle = "JSON/XML/CSV Field Functions Documentation";
            this.rubBtnDocsFieldFunctions.Click += new System.EventHandler(this.rubBtnDocsFieldFunctions_Click);
            // 
            // btnRunQuery
            // 
            this.btnRunQuery.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnRunQuery.BackgroundImage")));
            this.btnRunQuery.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnRunQuery.Location = new System.Drawing.Point(10, 456);
            this.btnRunQuery.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnRunQuery.Name = "btnRunQuery";
            this.btnRunQuery.Size = new System.Drawing.Size(171, 47);
            this.btnRunQuery.TabIndex = 57;
            this.btnRunQuery.Text = "Run Query";
            this.btnRunQuery.UseVisualStyleBackColor = true;
            this.btnRunQuery.Click += new System.EventHandler(this.btnRunQuery_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(400, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(150, 16);
            this.label1.TabIndex = 47;
            this.label1.Text = "First Row Contains Headers:";
            // 
            // cmbCSVFirstRowContainsHeaders
            // 
            this.cmbCSVFirstRowContainsHeaders.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCSVFirstRowContainsHeaders.FormattingEnabled = true;
            this.cmbCSVFirstRowContainsHeaders.Items.AddRange(new object[] {
            "Yes",
            "No"});
            this.cmbCSVFirstRowContainsHeaders.Location = new System.Drawing.Point(556, 6);
            this.cmbCSVFirstRowContainsHeaders.Name = "cmbCSVFirstRowContainsHeaders";
            this.cmbCSVFirstRowContainsHeaders.Size = new System.Drawing.Size(191, 24);
            this.cmbCSVFirstRowContainsHeaders.TabIndex = 48;
            // 
            // QueryBrowserJSONXML
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(934, 894);
            this.Controls.Add(this.ribMenu);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.btnLocateDataFile);
            this.Controls.Add(this.tbcResults);
            this.Controls.Add(this.btnRunQuery);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.txtRecordSetPath);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.dgvDataFields);
            this.Controls.Add(this.txtFilePath);
            this.Controls.Add(this.label2);
            this.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "QueryBrowserJSONXML";
            this.Text = "JSON/XML Query Browser";
            ((System.ComponentModel.ISupportInitialize)(this.dgvDataFields)).EndInit();
            this.tbcResults.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvResultSet)).EndInit();
            this.tabPage2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.tabPage4.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage5.ResumeLayout(false);
            this.tabPage5.PerformLayout();
            this.tabPage6.ResumeLayout(false);
            this.tabPage6.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
