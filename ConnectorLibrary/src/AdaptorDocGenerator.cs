/*
 * Builds one self-contained HTML page that documents a single connector adaptor: its data sources,
 * its export mappings and its import mappings, all loaded from the connector database.
 * generateAdaptorDocumentHTML loads the data and splits the mappings by type into lists sorted by
 * label. It then calls section builders that each append markup to their own instance string
 * field, and finally joins the contents list, stylesheet and sections into documentHTML, which
 * saveAdaptorDocumentHTML writes to disk. The sections pass through fields, so the builders must
 * run before the page is assembled. Links inside the page work only because the contents list and
 * the section builders number items in the same sorted order.
 */
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;

namespace ConnectorLibrary
{
    /// <summary>
    /// Holds one adaptor's key and database location plus the markup for each page section. The
    /// section fields are only ever appended to, never cleared, so each call to
    /// generateAdaptorDocumentHTML adds its sections after those built by earlier calls on the same
    /// instance.
    /// </summary>
    public class AdaptorDocGenerator
    {
        /// <summary>
        /// Passed to both database queries and then used as the key looked up in the returned
        /// mapping dictionary; mappings stored under any other key are ignored.
        /// </summary>
        private int connectorAdaptorID;
        private string adaptorName;
        private string connectorDatabaseLocation;
        /// <summary>
        /// Final page markup; it stays empty until generateAdaptorDocumentHTML runs, so saving
        /// before that writes an empty file.
        /// </summary>
        private string documentHTML = "";
        /// <summary>
        /// Section fragments written by the builder methods and read by
        /// generateAdaptorDocumentPageHTML; they start empty, so a section with no items, or one
        /// whose builder is skipped, joins in as an empty string.
        /// </summary>
        private string dataExportHTML = "";
        private string dataImportHTML = "";
        private string dataSourcesHTML = "";
        private string tableOfContentsHTML = "";
        /// <summary>
        /// Header text for the three field-grid columns. The array length sets how many columns the
        /// grid loop emits, index 2 gets the 50% width class and the rest 25%, and the loop's
        /// switch fills cells only for indices 0 to 2, so a fourth name would produce a header with
        /// no cells under it.
        /// </summary>
        private static readonly string[] DATA_IMPORT_FIELD_COLUMN_NAMES = { "Field Label", "Data Field", "Custom Definition" };
        private static readonly string[] DATA_EXPORT_FIELD_COLUMN_NAMES = { "Field Label", "Data Field", "Custom Definition" };

        /// <summary>
        /// Only stores the arguments; nothing is loaded until generateAdaptorDocumentHTML is
        /// called.
        /// </summary>
        public AdaptorDocGenerator(int connectorAdaptorID, string adaptorName, string connectorDatabaseLocation)
        {
            this.connectorAdaptorID = connectorAdaptorID;
            this.adaptorName = adaptorName;
            this.connectorDatabaseLocation = connectorDatabaseLocation;
        }
        /// <summary>
        /// Runs the whole pipeline in a fixed order: load sources and mappings, build each section
        /// into its field, build the contents list, then assemble the page. The page step must come
        /// last because it only reads fields the earlier steps filled. Returns the same string it
        /// stores in documentHTML.
        /// </summary>
        public string generateAdaptorDocumentHTML()
        {
            //Retrieve data sources
            List<AdaptorDataSource> dataSources = new List<AdaptorDataSource>();
            // The sources list comes back through the out parameter; the result status decides
            // later whether the sources section is built, while the list itself is still handed to
            // the contents builder.
            WebResult dataSourcesResult = AdaptorDataMapping.getAdaptorDataSources(connectorDatabaseLocation, connectorAdaptorID, out dataSources);

           
            //Query the database to load field mappings
            Dictionary<int, Dictionary<string, AdaptorDataMapping>> connectorDataMappings;
            Dictionary<string, AdaptorDataMapping> adaptorDataMappings = null;
            // Keyed by mapping label, so iterating Values yields mappings in label order under the
            // default string comparer. The section builders and the contents builder both walk
            // these same lists, which keeps their numbered anchors in step.
            SortedList<string, AdaptorDataMapping> adaptorDataMappingImports = new SortedList<string, AdaptorDataMapping>();
            SortedList<string, AdaptorDataMapping> adaptorDataMappingExports = new SortedList<string, AdaptorDataMapping>();

            //Load the connector data - returns a dictionary of connector adaptors with dictionaries of the adaptors linked to them                    
            connectorDataMappings = AdaptorDataMapping.getAdaptorsDataMappings(connectorDatabaseLocation, connectorAdaptorID, 0, false);

            //If we have an adaptor - extract and sort the imports and exports
            if (connectorDataMappings != null && connectorDataMappings.TryGetValue(connectorAdaptorID, out adaptorDataMappings))
            {
                //Build dictionaries of the data exports and data imports
                foreach (AdaptorDataMapping dataMapping in adaptorDataMappings.Values)
                {
                    // Only the exact, case-sensitive strings EXPORT and IMPORT are collected; a
                    // mapping with any other type value, such as lower-case export, appears in
                    // neither section.
                    if (dataMapping.dataMappingType == "EXPORT")
                    {
                        // SortedList.Add throws ArgumentException when the label is already
                        // present and ArgumentNullException for a null label, so two exports with
                        // the same label stop generation. The same holds for imports; an export
                        // and an import may share a label because they go into different lists.
                        adaptorDataMappingExports.Add(dataMapping.dataMappingLabel, dataMapping);                      
                    }
                    if (dataMapping.dataMappingType == "IMPORT")
                    {
                        adaptorDataMappingImports.Add(dataMapping.dataMappingLabel, dataMapping);
                    }
                }
            }

            //Settings here..
            generateAdaptorSettingsHTML();

            //Data source settings..
            if (dataSourcesResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
            {
                // Skipped when loading sources did not succeed, in which case the Data Sources
                // heading is followed by nothing.
                generateAdaptorDataSourcesHTML(dataSources);
            }

            //Data export mappings
            generateAdaptorDataExportMappingHTML(adaptorDataMappingExports);

            //Data import mappings
            generateAdaptorDataImportMappingHTML(adaptorDataMappingImports);

            //Generate the table of contents
            generateAdaptorDocumentTableOfContents(adaptorDataMappingImports, adaptorDataMappingExports, dataSources);

            //Generate the full page markup
            documentHTML = generateAdaptorDocumentPageHTML();

            return documentHTML;
        }

        /// <summary>
        /// Returns a fixed stylesheet that is embedded in the page head, so the saved file needs no
        /// external files. The Rtable classes lay cells out as a wrapping flexbox: a cell's width
        /// share decides how many cells fit on a line, the cell25p and cell50p rules override the
        /// 33.33% three-column width so a 25/25/50 line still sums to 100%, and the collapse
        /// variant stacks cells at full width on screens up to 500px wide. The toc classes style
        /// the contents list, with toc_li2_inactive recolouring links for mappings that have no
        /// data source.
        /// </summary>
        private string generateDocumentCSS()
        {
            string CSS = @"<style>
                .Rtable {
	                display: flex;
	                flex-wrap: wrap;
	                margin: 0 0 3em 0;
	                padding: 0;
                }
                .Rtable-cell {
	                box-sizing: border-box;
	                flex-grow: 1;
	                width: 100%;
	                padding: 0.3em 0.5em 0.5em 0.3em;
	                overflow: auto;
	                list-style: none;
	                border: solid 3px white;
	                background: rgba(112, 128, 144, 0.2);
                }
                .Rtable-cell > h1,.Rtable-cell > h2,.Rtable-cell > h3,.Rtable-cell > h4,.Rtable-cell > h5,.Rtable-cell > h6 {
	                margin: 0;
                }
                /* Table column sizing*/
                .Rtable--2cols > .Rtable-cell {
	                width: 50%;
                }
                .Rtable--3cols > .Rtable-cell {
	                width: 33.33%;
                }
                .Rtable--4cols > .Rtable-cell {
	                width: 25%;
                }
                .Rtable--5cols > .Rtable-cell {
	                width: 20%;
                }
                .Rtable--6cols > .Rtable-cell {
	                width: 16.6%;
                }
                .Rtable--3cols > .Rtable-cell25p, 
                .Rtable--3cols > .Rtable-cell25p{
	                width: 25%;
                }
                .Rtable--3cols > .Rtable-cell50p{
	                width: 50%;
                }

                /* Page styling*/
                html {
	                height: 100%;
	                background-color: #EEE;
                }
                body {
	                box-sizing: border-box;
	                min-height: 100%;
	                margin: 0 auto;
	                padding: 0;
	                font-size: 1.2em;
                    font-family: ""Arial"", serif;
                    background-color: white;
	                border: double 3px #DDD;
	                border-top: none;
	                border-bottom: none;
                }
                h1,h2,h3,h4,h5,h6 {
	                margin-top: 0;
                }
                h1{
                    background-color: #2d2d2d;
                    padding: 5em 1em 5em 1em;
                    color: #FFF;
                    text-align: center;
                    margin-bottom: 1px;
                }
                h2{
                    background-color: #fff;
                    padding: 1em 1em 1em 1em;
                    color: #009fe3;
                    text-align: center;
                    margin-bottom: 1px;
                    font-size: 3em;
                }
                h3{
                    background-color: #009fe3;
                    color: #FFF;
                    padding: 1em;
                    margin: 0;
                    margin-top: 1em;
                }
                h4 {
	                font-size: 1.2em;
                    background: #f3f3f3;
                    padding: 1em;
                    margin: 0;
                    color: #009fe3;
                }
                h5 {
	                font-size: 1em;
                }
                strong {
	                color: #434d57;
                }

                /* Apply styles */
                .Rtable {
	                position: relative;
	                top: 3px;
	                left: 3px;
                }
                .Rtable-cell {
	                margin: -3px 0 0 -3px;
	                background-color: #e4e4e4;
                    border-color: #fff;
                    overflow: auto;
                }

                /* Cell styles */
                .Rtable-cell--dark {
	                background-color: slategrey;
	                border-color: #5a6673;
	                color: white;
                }
                .Rtable-cell--dark > h1,.Rtable-cell--dark > h2,.Rtable-cell--dark > h3,.Rtable-cell--dark > h4,.Rtable-cell--dark > h5,.Rtable-cell--dark > h6 {
	                color: white;
                }
                .Rtable-cell--medium {
	                background-color: #b8c0c8;
	                border-color: #a9b3bc;
                }
                .Rtable-cell--light {
	                background-color: white;
	                border-color: #e2e6e9;
                }
                .Rtable-cell--highlight {
	                background-color: lightgreen;
	                border-color: #64e764;
                }
                .Rtable-cell--alert {
	                background-color: darkorange;
	                border-color: #cc7000;
	                color: white;
                }
                .Rtable-cell--alert > h1,.Rtable-cell--alert > h2,.Rtable-cell--alert > h3,.Rtable-cell--alert > h4,.Rtable-cell--alert > h5,.Rtable-cell--alert > h6 {
	                color: white;
                }
                .Rtable-cell--head {
	                background-color: #383838;
                    border-color: #313131;
                    color: #fff;
                }
                .Rtable-cell--head > h1,.Rtable-cell--head > h2,.Rtable-cell--head > h3,.Rtable-cell--head > h4,.Rtable-cell--head > h5,.Rtable-cell--head > h6 {
	                color: white;
                }
                .Rtable-cell--foot {
	                background-color: #b8c0c8;
	                border-color: #a9b3bc;
                }

                /* Responsive */
                @media all and (max-width: 500px) {
	                .Rtable--collapse {
		                display: block;
	                }
	                .Rtable--collapse > .Rtable-cell {
		                width: 100% !important;
	                }
	                .Rtable--collapse > .Rtable-cell--foot {
		                margin-bottom: 1em;
	                }
                }
                .no-flexbox .Rtable {
	                display: block;
                }
                .no-flexbox .Rtable > .Rtable-cell {
	                width: 100%;
                }
                .no-flexbox .Rtable > .Rtable-cell--foot {
	                margin-bottom: 1em;
                }

                .toc a{
				    color: #FFF;
				    text-decoration: none;
			    }
			    .toc li{
				    margin: 0;
				    list-style: none;
				    margin-bottom: 1px;
			    }
			    .toc ul{
				    padding: 0;
				    margin: 0;
				    list-style: none;
			    }
                .toc_li1{
                    background-color: #0a7bd8;
                    padding: 2em;
                }
                .toc_li2{
                    background-color: #005da9 !important;
                    padding: 0.5em 1em 0.5em 5em;
                }
                .toc_li2_inactive a{
                    color: #5097d2;
                }
                .text_small{
                    font-size: 10pt;
                }
                .text_green{
                    color: green;
                }
                .text_red{
                    color: red;
                }
                .data_source_unassigned{
                    padding: 1em;
                    font-size: 0.8em;
                    color: #4a4a4a;
                }
            </style>";
            return CSS;
        }

        private void generateDocumentIndex()
        {

        }

        private string generateAdaptorDocumentPageHTML()
        {

            // Section order is fixed: title heading, contents, then sources, exports and imports.
            // The named anchors data-sources-section, data-exports-section and
            // data-imports-section must match the top-level hrefs written by
            // generateAdaptorDocumentTableOfContents. The adaptor name goes through
            // generateDocumentContentHTML, so its spaces become non-breaking space entities in
            // both the title and the h1.
            string HTML = @"<html>
                    <head>
                        <meta charset=""UTF-8"">
                        <meta name=viewport content=""width =device-width, initial-scale=1, minimum-scale=1, maximum-scale=1"">
                        <title>" + generateDocumentContentHTML(adaptorName + " Adaptor Documentation") + @"</title>" + generateDocumentCSS() + @"</head>
                    <body>
                        <h1> " + generateDocumentContentHTML(adaptorName) + @"<br/><span class=""text_small"">Adaptor Documentation<br/>SQUIZZ.com Connector</span></h1>" + tableOfContentsHTML +
                        @"<h2><a name=""data-sources-section""></a>Data Sources</h2>" + dataSourcesHTML +
                        @"<h2><a name=""data-exports-section""></a>Data Exports</h2>" + dataExportHTML +
                        @"<h2><a name=""data-imports-section""></a>Data Imports</h2>" + dataImportHTML + @"</body>
                </html>";

            return HTML;
        }



        /// <summary>
        /// Writes tableOfContentsHTML as one list of three top-level section links, each followed
        /// by one entry per item linking to #data-source-N, #data-export-N or #data-import-N. N is
        /// the item's position in label order and must equal the anchor number the matching section
        /// builder writes; this holds because both sides sort the same way and count from zero.
        /// </summary>
        private void generateAdaptorDocumentTableOfContents(SortedList<string, AdaptorDataMapping> dataImportMappings, SortedList<string, AdaptorDataMapping> dataExportMappings, List<AdaptorDataSource> adaptorDataSources)
        {
            string dataSourcesListHTML = "";
            string dataExportsListHTML = "";
            string dataImportsListHTML = "";


            // One counter shared by all three lists and reset before each, so numbering restarts
            // at 0 per section, matching the separate counters in the section builders.
            int i = 0;

            //Add data sources
            if (adaptorDataSources != null)
            {
                // Sorted by label with the same OrderBy key as generateAdaptorDataSourcesHTML.
                // OrderBy is stable, so sources with equal labels also keep the same relative
                // order on both sides, and index N names the same source in both places.
                var sortedList = adaptorDataSources.OrderBy(o => o.dataSourceLabel).ToList();

                foreach (AdaptorDataSource adaptorDataSource in sortedList)
                {
                    // Example: sources labelled Warehouse and Accounts sort with Accounts first,
                    // so Accounts links to #data-source-0 and Warehouse to #data-source-1.
                    dataSourcesListHTML += "<li class=\"toc_li2\"><a href=\"#data-source-" + i + "\">" + generateDocumentContentHTML(adaptorDataSource.dataSourceLabel) + "</a></li>";
                    i++;
                }
            }

            //Add data export mappings
            i = 0;
            // SortedList values come back in label order, the same order
            // generateAdaptorDataExportMappingHTML walks, so the i-th entry here links to the i-th
            // export section.
            foreach (AdaptorDataMapping dataMapping in dataExportMappings.Values)
            {
                // A mapping without a data source still gets an entry and still uses up a number,
                // so later entries stay aligned with their anchors; it only gains the extra
                // toc_li2_inactive class.
                dataExportsListHTML += "<li class=\"toc_li2" + (dataMapping.adaptorDataSource == null ? " toc_li2_inactive" : "") + "\"><a href=\"#data-export-" + i + "\">" + generateDocumentContentHTML(dataMapping.dataMappingLabel) + "</a></li>";
                i++;
            }

            //Add data import mappings
            i = 0;
            foreach (AdaptorDataMapping dataMapping in dataImportMappings.Values)
            {
                dataImportsListHTML += "<li class=\"toc_li2" + (dataMapping.adaptorDataSource == null ? " toc_li2_inactive" : "") + "\"><a href=\"#data-import-" + i + "\">" + generateDocumentContentHTML(dataMapping.dataMappingLabel) + "</a></li>";
                i++;
            }

            // The three top-level entries are always written, even when the lists under them are
            // empty.
            tableOfContentsHTML = @"<h2>Table Of Contents</h2>
                <div class=""toc"">
                    <ul>
                        <li class=""toc_li1""><a href=""#data-sources-section"">Data Sources</a></li>
                        " + dataSourcesListHTML + @"
                        <li class=""toc_li1""><a href=""#data-exports-section"">Data Exports</a></li>
                        " + dataExportsListHTML + @"
                        <li class=""toc_li1""><a href=""#data-imports-section"">Data Imports</a></li>
                        " + dataImportsListHTML + @"
                        
                    </ul>
                </div>
                ";
        }

        /// <summary>
        /// Appends one block per export mapping to dataExportHTML: a position-numbered anchor, a
        /// heading, and either a no-data-source notice or a settings grid followed by a field grid.
        /// Settings rows whose value is null, empty or whitespace are left out, so only configured
        /// options show; compared with imports, the export grid adds three rows for page counting,
        /// next-page and response storage settings.
        /// </summary>
        private void generateAdaptorDataExportMappingHTML(SortedList<string, AdaptorDataMapping> dataExportMappings)
        {
            int i = 0;
            foreach (AdaptorDataMapping dataMapping in dataExportMappings.Values)
            {
                // i advances for every mapping, including those without a data source, so anchor
                // numbers always equal list positions and match the contents list.
                dataExportHTML += "<a name=\"data-export-" + i + "\"></a>" + generateDocumentH3Heading(dataMapping.dataMappingLabel);

                //No data source assigned               
                if (dataMapping.adaptorDataSource == null)
                {
                    dataExportHTML += "<div class=\"data_source_unassigned\">No Data Source Assigned</div>";
                }else
                {
                    //Add the setup params
                    dataExportHTML += @"<h4>Data Export Settings</h4><div class=""Rtable Rtable--2cols Rtable--collapse"">" +
                        (!string.IsNullOrWhiteSpace(dataMapping.adaptorDataSource.dataSourceLabel) ? generateDocumentTable2ColumnRow("Data Source", dataMapping.adaptorDataSource.dataSourceLabel) : "") +
                        (!string.IsNullOrWhiteSpace(dataMapping.sourceFileLocation) ? generateDocumentTable2ColumnRow("File Path", dataMapping.sourceFileLocation) : "") +
                        (!string.IsNullOrWhiteSpace(dataMapping.sourceURILocation) ? generateDocumentTable2ColumnRow("URL Path", dataMapping.sourceURILocation) : "") +
                        (!string.IsNullOrWhiteSpace(dataMapping.sourceMethod) ? generateDocumentTable2ColumnRow("Request Method", dataMapping.sourceMethod) : "") +
                        (!string.IsNullOrWhiteSpace(dataMapping.intervalTable) ? generateDocumentTable2ColumnRow("Page Record Count Path", dataMapping.intervalTable) : "") +
                        (!string.IsNullOrWhiteSpace(dataMapping.intervalField) ? generateDocumentTable2ColumnRow("Next Page Identifier Path", dataMapping.intervalField) : "") +
                        (!string.IsNullOrWhiteSpace(dataMapping.sourceResponseStorageLocation) ? generateDocumentTable2ColumnRow("Save HTTP Response Data To Folder", dataMapping.sourceResponseStorageLocation) : "") +
                        (!string.IsNullOrWhiteSpace(dataMapping.sourceTable) ? generateDocumentTable2ColumnRow("Data Table/Record Set Path", dataMapping.sourceTable) : "") +
                        (!string.IsNullOrWhiteSpace(dataMapping.sourceTableJoins) ? generateDocumentTable2ColumnRow("Data Table Joins", dataMapping.sourceTableJoins) : "") +
                        (!string.IsNullOrWhiteSpace(dataMapping.sourceCondition) ? generateDocumentTable2ColumnRow("Conditions", dataMapping.sourceCondition) : "") +
                        (!string.IsNullOrWhiteSpace(dataMapping.sourceHeaders) ? generateDocumentTable2ColumnRow("Request Headers", dataMapping.sourceHeaders) : "") +
                        (!string.IsNullOrWhiteSpace(dataMapping.sourceContent) ? generateDocumentTable2ColumnRow("Request Body Content", dataMapping.sourceContent) : "") +
                        (!string.IsNullOrWhiteSpace(dataMapping.sourceResult) ? generateDocumentTable2ColumnRow("Response Matcher", dataMapping.sourceResult) : "") +
                        @"</div>";
                    //If we have fields - load the field data
                    if (dataMapping.adaptorDataSource != null && dataMapping.dataMappingFields != null && dataMapping.dataMappingFields.Count > 0)
                    {
                        // Reached only when the mapping has at least one field; otherwise the
                        // block ends after its settings grid.
                        dataExportHTML += @"<h4>Data Fields</h4><div class=""Rtable Rtable--3cols"">";

                        // Fields are sorted by their own label, independently of how the mappings
                        // are ordered.
                        var sortedList = dataMapping.dataMappingFields.OrderBy(o => o.destinationFieldLabel).ToList();

                        // Cells are emitted column by column rather than row by row: all labels
                        // first, then all data fields, then all custom definitions. The inline
                        // order styles let flexbox rearrange them into visual rows.
                        for(int fi=0; fi<DATA_EXPORT_FIELD_COLUMN_NAMES.Length; fi++)
                        {
                            // Each header cell gets order 1 and each field's cells get order 2, 3
                            // and so on by sorted position. Flex items with equal order keep
                            // source order, so with fields A and B the display runs: three
                            // headers, then A's three cells, then B's three. Since 25% + 25% + 50%
                            // fills a line, each group wraps into exactly one visual row.
                            dataExportHTML += @"<div style=""order:1;"" class=""Rtable-cell Rtable-cell--head Rtable-cell" + (fi == 2 ? "50p" : "25p")+ @""">"+ DATA_EXPORT_FIELD_COLUMN_NAMES[fi] + @"</div>";

                            // Restarts at 2 for every column so a given field gets the same order
                            // value in all three columns.
                            int order = 2;
                            foreach(AdaptorDataMappingField dataField in sortedList)
                            {
                                switch (fi)
                                {
                                    case 0://Field Mapping Label
                                        // Any isActive value other than exactly Y, including null,
                                        // is shown as Inactive in red.
                                        dataExportHTML += @"<div style=""order:" + order + @";"" class=""Rtable-cell Rtable-cell25p"">" + generateDocumentContentHTML(dataField.destinationFieldLabel) + @"<br/><span class=""text_small " + (dataField.isActive == "Y" ? @"text_green"">Active" : @"text_red"">Inactive") + @"</span></div>";
                                        break;
                                    case 1://Field Map To
                                        dataExportHTML += @"<div style=""order:" + order + @";"" class=""Rtable-cell Rtable-cell25p"">" + generateDocumentContentHTML(dataField.destinationFieldName) + @"</div>";
                                        break;
                                    case 2://Custom Source Definition
                                        // A null custom definition is swapped for an empty string
                                        // before encoding, leaving the cell empty.
                                        dataExportHTML += @"<div style=""order:" + order + @";"" class=""Rtable-cell Rtable-cell50p"">" + generateDocumentContentHTML(dataField.customSourceField == null ? "" : dataField.customSourceField) + @"</div>";
                                        break;
                                }
                                order++;
                            }
                        }                        

                        dataExportHTML += @"</div>";
                    }
                }
                i++;
            }
        }

        /// <summary>
        /// Same block layout, numbering and column-major field grid as the export builder, but
        /// writing to dataImportHTML with #data-import-N anchors, fewer settings rows, and an
        /// optional data type line in the custom definition column.
        /// </summary>
        private void generateAdaptorDataImportMappingHTML(SortedList<string, AdaptorDataMapping> dataImportMappings)
        {
            int i = 0;
            foreach (AdaptorDataMapping dataMapping in dataImportMappings.Values)
            {
                dataImportHTML += "<a name=\"data-import-" + i + "\"></a>" + generateDocumentH3Heading(dataMapping.dataMappingLabel);

                //No data source assigned               
                if (dataMapping.adaptorDataSource == null)
                {
                    dataImportHTML += "<div class=\"data_source_unassigned\">No Data Source Assigned</div>";
                }else
                {
                    // Built like the export settings grid: blank settings are omitted, and the
                    // Data Source row appears only when the source has a non-blank label.
                    dataImportHTML += @"<h4>Data Import Settings</h4><div class=""Rtable Rtable--2cols Rtable--collapse"">" +
                        (!string.IsNullOrWhiteSpace(dataMapping.adaptorDataSource.dataSourceLabel) ? generateDocumentTable2ColumnRow("Data Source", dataMapping.adaptorDataSource.dataSourceLabel) : "") +
                        (!string.IsNullOrWhiteSpace(dataMapping.sourceFileLocation) ? generateDocumentTable2ColumnRow("File Path", dataMapping.sourceFileLocation) : "") +
                        (!string.IsNullOrWhiteSpace(dataMapping.sourceURILocation) ? generateDocumentTable2ColumnRow("URL Path", dataMapping.sourceURILocation) : "") +
                        (!string.IsNullOrWhiteSpace(dataMapping.sourceMethod) ? generateDocumentTable2ColumnRow("Request Method", dataMapping.sourceMethod) : "") +
                        (!string.IsNullOrWhiteSpace(dataMapping.sourceTable) ? generateDocumentTable2ColumnRow("Data Table/Record Set Path", dataMapping.sourceTable) : "") +
                        (!string.IsNullOrWhiteSpace(dataMapping.sourceTableJoins) ? generateDocumentTable2ColumnRow("Data Table Joins", dataMapping.sourceTableJoins) : "") +
                        (!string.IsNullOrWhiteSpace(dataMapping.sourceCondition) ? generateDocumentTable2ColumnRow("Conditions", dataMapping.sourceCondition) : "") +
                        (!string.IsNullOrWhiteSpace(dataMapping.sourceHeaders) ? generateDocumentTable2ColumnRow("Request Headers", dataMapping.sourceHeaders) : "") +
                        (!string.IsNullOrWhiteSpace(dataMapping.sourceContent) ? generateDocumentTable2ColumnRow("Request Body Content", dataMapping.sourceContent) : "") +
                        (!string.IsNullOrWhiteSpace(dataMapping.sourceResult) ? generateDocumentTable2ColumnRow("Response Matcher", dataMapping.sourceResult) : "") +
                        @"</div>";
                    //If we have fields - load the field data
                    if (dataMapping.adaptorDataSource != null && dataMapping.dataMappingFields != null && dataMapping.dataMappingFields.Count > 0)
                    {
                        bool includeDataTypes = false;
                        // Only MSSQL Server, ODBC and SQLite source objects, including any
                        // subclasses since this tests with is, get data type details; other source
                        // kinds show just the custom definition.
                        if (dataMapping.adaptorDataSource is AdaptorDataSourceMSSQLServer || dataMapping.adaptorDataSource is AdaptorDataSourceODBC || dataMapping.adaptorDataSource is AdaptorDataSourceSQLiteDB)
                        {
                            includeDataTypes = true;
                        }

                        dataImportHTML += @"<h4>Data Fields</h4><div class=""Rtable Rtable--3cols"">";

                        var sortedList = dataMapping.dataMappingFields.OrderBy(o => o.destinationFieldLabel).ToList();

                        for (int fi = 0; fi < DATA_IMPORT_FIELD_COLUMN_NAMES.Length; fi++)
                        {
                            // Same order numbering as the export grid, so the three headers share
                            // order 1 and each field's cells form one wrapped row.
                            dataImportHTML += @"<div style=""order:1;"" class=""Rtable-cell Rtable-cell--head Rtable-cell" + (fi == 2 ? "50p" : "25p") + @""">" + DATA_IMPORT_FIELD_COLUMN_NAMES[fi] + @"</div>";

                            int order = 2;
                            foreach (AdaptorDataMappingField dataField in sortedList)
                            {
                                switch (fi)
                                {
                                    case 0://Field Mapping Label
                                        dataImportHTML += @"<div style=""order:" + order + @";"" class=""Rtable-cell Rtable-cell25p"">" + generateDocumentContentHTML(dataField.destinationFieldLabel) + @"<br/><span class=""text_small " + (dataField.isActive == "Y" ? @"text_green"">Active" : @"text_red"">Inactive") + @"</span></div>";
                                        break;
                                    case 1://Field Map To
                                        dataImportHTML += @"<div style=""order:" + order + @";"" class=""Rtable-cell Rtable-cell25p"">" + generateDocumentContentHTML(dataField.destinationFieldName) + @"</div>";
                                        break;
                                    case 2://Custom Source Definition
                                        // For an active field on one of those SQL-style sources, a
                                        // small line follows with the type label looked up in
                                        // DB_FIELD_TYPE_LABELS by destinationFieldDataType, and
                                        // the destinationFieldSize value; inactive fields and
                                        // other source kinds get nothing extra.
                                        dataImportHTML += @"<div style=""order:" + order + @";"" class=""Rtable-cell Rtable-cell50p"">" + generateDocumentContentHTML(dataField.customSourceField == null ? "" : dataField.customSourceField)
                                            + (includeDataTypes && dataField.isActive == "Y" ? @"<br/><span class=""text_small"">Data Type: " + AdaptorDataMappingField.DB_FIELD_TYPE_LABELS[dataField.destinationFieldDataType] + " Data Size: " + dataField.destinationFieldSize + "</span>" : "")
                                            + @"</div>";
                                        break;
                                }
                                order++;
                            }
                        }

                        dataImportHTML += @"</div>";
                    }
                }
                i++;
            }
        }

        /// <summary>
        /// Appends one block per data source to dataSourcesHTML: a numbered anchor, a heading, and
        /// a two-column settings grid whose rows depend on the source type.
        /// </summary>
        private void generateAdaptorDataSourcesHTML(List<AdaptorDataSource> adaptorDataSources)
        {
            // If this sort key changes, the one in generateAdaptorDocumentTableOfContents must
            // change with it, or the contents links will point at the wrong sources.
            var sortedList = adaptorDataSources.OrderBy(o => o.dataSourceLabel).ToList();

            int i = 0;
            foreach (AdaptorDataSource adaptorDataSource in sortedList)
            {
                // i is the source's position in label order, the same N the contents list uses in
                // #data-source-N.
                dataSourcesHTML += "<a name=\"data-source-" + i + "\"></a>" + generateDocumentH3Heading(adaptorDataSource.dataSourceLabel);

                dataSourcesHTML += @"<h4>Data Source Settings</h4><div class=""Rtable Rtable--2cols Rtable--collapse"">";

                // The numeric type ID picks the case, and each case casts to the matching
                // subclass; if an object's class does not fit its ID, the cast throws
                // InvalidCastException. A type ID with no case leaves an empty settings grid under
                // the heading.
                switch(adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                        AdaptorDataSourceMSSQLServer mssqlDS = (AdaptorDataSourceMSSQLServer)adaptorDataSource;
                        dataSourcesHTML += 
                            generateDocumentTable2ColumnRow("MSSQL Data Source Location", mssqlDS.dataSourceLocation) +
                            generateDocumentTable2ColumnRow("MSSQL Data Source Name", mssqlDS.dataSourceName) +
                            generateDocumentTable2ColumnRow("MSSQL Data Source User Name", mssqlDS.dataSourceUserName) +
                            generateDocumentTable2ColumnRow("Connection Testing SQL Query", mssqlDS.connectionTestingSQLQuery) +
                            generateDocumentTable2ColumnRow("Write Data Using Transactions", mssqlDS.writeDataWithTransactions.ToString()) +
                            generateDocumentTable2ColumnRow("Write Data Using Prepared Statements", mssqlDS.writeDataWithPreparedStatements.ToString());
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        AdaptorDataSourceODBC odbcDS = (AdaptorDataSourceODBC)adaptorDataSource;
                        dataSourcesHTML += 
                            generateDocumentTable2ColumnRow("ODBC Data Source Name", odbcDS.dataSourceName) +
                            generateDocumentTable2ColumnRow("ODBC Data Source User Name", odbcDS.dataSourceUserName) +
                            generateDocumentTable2ColumnRow("Connection Testing SQL Query", odbcDS.connectionTestingSQLQuery) +
                            generateDocumentTable2ColumnRow("Write Data Using Transactions", odbcDS.writeDataWithTransactions.ToString()) +
                            generateDocumentTable2ColumnRow("Write Data Using Prepared Statements", odbcDS.writeDataWithPreparedStatements.ToString());
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        AdaptorDataSourceESD esdDS = (AdaptorDataSourceESD)adaptorDataSource;
                        dataSourcesHTML +=
                            generateDocumentTable2ColumnRow("Protocol", esdDS.dataSourceHTTPProtocol) +
                            generateDocumentTable2ColumnRow("Host/IP Address", esdDS.dataSourceAddress) +
                            generateDocumentTable2ColumnRow("HTTP Request Headers", esdDS.dataSourceRequestHeaders) +
                            generateDocumentTable2ColumnRow("Connection Testing SQL Query", esdDS.connectionTestingURL) +
                            generateDocumentTable2ColumnRow("Timeout Requests After Waiting", esdDS.connectionTimeoutSeconds.ToString()+" seconds");
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        AdaptorDataSourceCSV csvDS = (AdaptorDataSourceCSV)adaptorDataSource;
                        dataSourcesHTML +=
                            generateDocumentTable2ColumnRow("CSV Files Folder Location", csvDS.folderLocation) +
                            generateDocumentTable2ColumnRow("Data Field Delimiter", csvDS.dataFieldDelimiter) +
                            generateDocumentTable2ColumnRow("Data Row Delimiter", csvDS.dataRowDelimiter) +
                            generateDocumentTable2ColumnRow("Data Field Enclosing Character", csvDS.dataFieldEnclosingCharacter) +
                            generateDocumentTable2ColumnRow("Data Field Escaping Character", csvDS.dataFieldEscapingCharacter);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                        // Beyond the connection settings, this type adds a row with an empty value
                        // as a label for the group of matching-operator rows that follow, and
                        // shows dataRowFirstIsHeader as Yes only for exactly Y, otherwise No.
                        AdaptorDataSourceWSJSON wsjsonDS = (AdaptorDataSourceWSJSON)adaptorDataSource;
                        dataSourcesHTML +=
                            generateDocumentTable2ColumnRow("Protocol", wsjsonDS.dataSourceHTTPProtocol) +
                            generateDocumentTable2ColumnRow("Host/IP Address", wsjsonDS.dataSourceAddress) +
                            generateDocumentTable2ColumnRow("HTTP Request Headers", wsjsonDS.dataSourceRequestHeaders) +
                            generateDocumentTable2ColumnRow("Data Type", wsjsonDS.dataSourceDataType) +
                            generateDocumentTable2ColumnRow("Records Per Page", wsjsonDS.recordsPerPageCount.ToString()) +
                            generateDocumentTable2ColumnRow("Connection Testing URL", wsjsonDS.connectionTestingURL) +
                            generateDocumentTable2ColumnRow("Timeout Requests After Waiting", wsjsonDS.connectionTimeoutSeconds.ToString()+" seconds") +
                            generateDocumentTable2ColumnRow("Record Matching Operators And Characters", "") +
                            generateDocumentTable2ColumnRow("Like Character", wsjsonDS.dataSourceURLLikeOperator) +
                            generateDocumentTable2ColumnRow("Wildcard Character", wsjsonDS.dataSourceURLWildcardOperator) +
                            generateDocumentTable2ColumnRow("In List Character", wsjsonDS.dataSourceURLInListOperator) +
                            generateDocumentTable2ColumnRow("List Closing Character", wsjsonDS.dataSourceURLClosingListOperator) +
                            generateDocumentTable2ColumnRow("List Separator Character", wsjsonDS.dataSourceURLSeparatorListOperator) +
                            generateDocumentTable2ColumnRow("Greater Than Operator", wsjsonDS.dataSourceURLGreaterThanOperator) +
                            generateDocumentTable2ColumnRow("Greater Than Equal To Operator", wsjsonDS.dataSourceURLGreaterThanEqualOperator) +
                            generateDocumentTable2ColumnRow("Less Than Operator", wsjsonDS.dataSourceURLLessThanOperator) +
                            generateDocumentTable2ColumnRow("Less Than Equal To Operator", wsjsonDS.dataSourceURLLessThanEqualOperator) +
                            generateDocumentTable2ColumnRow("Equal To Operator", wsjsonDS.dataSourceURLEqualOperator) +
                            generateDocumentTable2ColumnRow("And Operator", wsjsonDS.dataSourceURLAndOperator) +
                            generateDocumentTable2ColumnRow("String Enclosing Character", wsjsonDS.dataSourceURLValueEncloser) +
                            generateDocumentTable2ColumnRow("String Enclosing Escaping Character", wsjsonDS.dataSourceURLValueEscaper) +
                            generateDocumentTable2ColumnRow("Ordering Ascending Value", wsjsonDS.dataSourceURLOrderAscendingValue) +
                            generateDocumentTable2ColumnRow("Ordering Descending Value", wsjsonDS.dataSourceURLOrderDescendingValue) +
                            generateDocumentTable2ColumnRow("Date Format", wsjsonDS.dataSourceURLDateFormat) +                            
                            generateDocumentTable2ColumnRow("Filter Reconrds After Retrieval", wsjsonDS.dataSourceFilterRecordsAfterRetrieval) +                            
                            generateDocumentTable2ColumnRow("Data Field Delimiter", wsjsonDS.dataFieldDelimiter) +
                            generateDocumentTable2ColumnRow("Data Row Delimiter", wsjsonDS.dataRowDelimiter) +
                            generateDocumentTable2ColumnRow("Data Field Enclosing Character", wsjsonDS.dataFieldEnclosingCharacter) +
                            generateDocumentTable2ColumnRow("Data Field Escaping Character", wsjsonDS.dataFieldEscapingCharacter)+
                            generateDocumentTable2ColumnRow("First Data Row Is Header", (wsjsonDS.dataRowFirstIsHeader == "Y" ? "Yes" : "No"));
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                        AdaptorDataSourceSQLiteDB sqlite3DS = (AdaptorDataSourceSQLiteDB)adaptorDataSource;
                        dataSourcesHTML +=
                            generateDocumentTable2ColumnRow("SQLite Database File Path", sqlite3DS.dataSourceFilePath) +
                            generateDocumentTable2ColumnRow("Connection Testing SQL Query", sqlite3DS.connectionTestingSQLQuery) +
                            generateDocumentTable2ColumnRow("Write Data Using Transactions", sqlite3DS.writeDataWithTransactions.ToString()) +
                            generateDocumentTable2ColumnRow("Write Data Using Prepared Statements", sqlite3DS.writeDataWithPreparedStatements.ToString());
                        break;
                }

                // Closes the settings grid for every source, including those whose type matched no
                // case.
                dataSourcesHTML += @"</div>";

                i++;
            }
        }

        private void generateAdaptorSettingsHTML()
        {

        }

        /// <summary>
        /// Writes the last generated page to filePath, replacing any existing file;
        /// File.WriteAllText uses UTF-8 by default, consistent with the page's charset meta tag.
        /// </summary>
        public void saveAdaptorDocumentHTML(string filePath)
        {
            File.WriteAllText(filePath, documentHTML);
        }

        private string generateDocumentH2Heading(string headingName)
        {
            return "<h2>"+HttpUtility.HtmlEncode(headingName)+"</h2>";
        }

        /// <summary>
        /// Encodes the heading text but keeps ordinary spaces, so long labels can still wrap,
        /// unlike text passed through generateDocumentContentHTML.
        /// </summary>
        private string generateDocumentH3Heading(string headingName)
        {
            return "<h3>" + HttpUtility.HtmlEncode(headingName) + "</h3>";
        }

        /// <summary>
        /// Encodes first and inserts markup afterwards, so the added &lt;br/&gt; and entities are
        /// not themselves escaped; in the reverse order they would show as literal text. Example:
        /// a, space, b, newline, tab, c becomes a&amp;nbsp;b&lt;br/&gt;&amp;emsp;c. Because each
        /// space becomes &amp;nbsp;, the text never wraps at spaces.
        /// </summary>
        private string generateDocumentContentHTML(string contentHTML)
        {
            return HttpUtility.HtmlEncode(contentHTML).Replace("\n", "<br/>").Replace("\t", "&emsp;").Replace(" ", "&nbsp;");
        }

        /// <summary>
        /// Produces a header-styled label cell followed by a value cell, both encoded the same way
        /// as generateDocumentContentHTML, so a multi-line value such as request headers keeps its
        /// line breaks. The pair only forms a row inside a two-column Rtable container, where each
        /// cell takes 50% of the width.
        /// </summary>
        private string generateDocumentTable2ColumnRow(string cell1Text, string cell2Text)
        {
            return "<div class=\"Rtable-cell Rtable-cell--head\">" + HttpUtility.HtmlEncode(cell1Text).Replace("\n", "<br/>").Replace("\t", "&emsp;").Replace(" ", "&nbsp;") + "</div><div class=\"Rtable-cell\">" + HttpUtility.HtmlEncode(cell2Text).Replace("\n", "<br/>").Replace("\t", "&emsp;").Replace(" ", "&nbsp;") + "</div>";
        }
    }
}
