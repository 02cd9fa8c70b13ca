/*
 * Exercises the connector library directly, without the REST service. ESD documents are uploaded
 * into SQLite data set files, the text file writer and parser are run against files and strings,
 * and data mappings and routes are loaded from a local database file. Each data set test builds a
 * fresh file with NewDataSet, which also registers the file in the test host's database so the
 * upload can find it by ID. The test then imports through EcommerceSystemESDDataSet and reads the
 * tables back with query. All files live in TestHost.Folder, and each test uses its own file name,
 * so no two tests write to the same database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json;
using Xunit;

namespace ConnectorTests
{
    /// <summary>
    /// The jobs of the core library that need no host: an ESD data set import, the text file parser and writer, and
    /// loading a data mapping and its route from a local database file; then the rules they rest on.
    /// </summary>
    public class LibraryTests
    {
        /// <summary>
        /// The path climbs one level above the build output folder, so the output is expected to
        /// sit one folder below the repository root; products.json and source.sql are read from
        /// here.
        /// </summary>
        private static readonly string DataFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../tests/ConnectorTests/data/library"));

        /// <summary>
        /// Creates a data set file from bin/esd_data_set_schema.sql, as a user does with sqlite3, registers it in
        /// connector_esd_data_set of the test host's database and returns its ConnectorESDDataSetID.
        /// </summary>
        internal static int NewDataSet(string name, out string file)
        {
            // WriteAllBytes below replaces any file an earlier run left at this path, so the
            // schema script always runs against a blank database.
            file = Path.Combine(TestHost.Folder, name + ".db");
            // An empty file is an empty SQLite database; LocalDatabaseConnector opens only existing files.
            File.WriteAllBytes(file, new byte[0]);
            // The schema script comes from the build output folder, not from DataFolder, and is
            // sent as one text, so all its statements run in a single call; a failure stops the
            // test with the library's message.
            dbResult created = LocalDatabaseConnector.executeNonQuery(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "esd_data_set_schema.sql")), file);
            Assert.True(created.result, created.message);
            TestHost.Execute("INSERT INTO connector_esd_data_set (FilePath) VALUES (@file)", ("@file", file));
            // The insert hands back no ID, so the row is found again by its file path; SQLite
            // returns the key as a 64-bit integer, which Convert.ToInt32 narrows where a plain
            // unboxing cast to int would throw.
            return Convert.ToInt32(TestHost.Query("SELECT ConnectorESDDataSetID FROM connector_esd_data_set WHERE FilePath = @file", ("@file", file)).Rows[0][0]);
        }

        /// <summary>
        /// Wraps executeQuery so that a failing statement fails the test with the library's message
        /// instead of returning an unusable result set.
        /// </summary>
        private static DataTable query(string sql, string file)
        {
            dbResult result = LocalDatabaseConnector.executeQuery(sql, file);
            Assert.True(result.result, result.message);
            return result.resultSet;
        }

        /// <summary>
        /// Every product import goes in as an inventory document, with the record count taken from
        /// the document itself; only the data set and the transfer mode, COMPLETE or PARTIAL, vary
        /// between calls.
        /// </summary>
        private static WebResultHTTPResponse importProducts(ESDocumentProduct products, int dataSetID, string dataTransferMode)
        {
            return new EcommerceSystemESDDataSet().uploadESDocument(null, products, 60, products.dataRecords.Length, ESDL.inventory, false, dataSetID, dataTransferMode, "");
        }

        private static ESDocumentProduct readProducts()
        {
            // Deserialized anew on each call, so a test may change the records it gets without
            // touching another test's copy or the JSON file.
            return JsonConvert.DeserializeObject<ESDocumentProduct>(File.ReadAllText(Path.Combine(DataFolder, "products.json")));
        }

        [Fact]
        public void ProductDocumentIsImportedIntoADataSetAndACompleteReimportUpdatesAndDeactivates()
        {
            int dataSetID = NewDataSet("products", out string file);
            ESDocumentProduct products = readProducts();

            WebResultHTTPResponse result = importProducts(products, dataSetID, "COMPLETE");

            // The status must equal the success constant; any other code fails the test before the
            // tables are read.
            Assert.Equal(WebResultConstants.RESULT_SUCCESS, result.resultStatus);
            // Numeric columns read back as decimals (5m, 2.5m) and flags as the text Y or N, so
            // the expected arrays carry those types.
            DataTable rows = query("SELECT keyProductID, productCode, name, stockQuantity, isActive FROM product ORDER BY keyProductID", file);
            Assert.Equal(new object[] { "P1", "WID-1", "Widget", 5m, "Y" }, rows.Rows[0].ItemArray);
            Assert.Equal(new object[] { "P2", "GAD-2", "Gadget", 2.5m, "Y" }, rows.Rows[1].ItemArray);
            // P1's single sell unit, EA, is stored as its base unit with a base quantity of 1.
            Assert.Equal(new object[] { "EA", "P1", "Each", "Y", 1m }, query("SELECT keySellUnitID, keyProductID, sellUnitLabel, isBaseUnit, baseQuantity FROM product_sell_unit", file).Rows[0].ItemArray);

            // The second document renames P1 (its key in other case) and leaves out P2 and P1's sell unit.
            products.dataRecords = new[] { products.dataRecords[0] };
            products.dataRecords[0].keyProductID = "p1";
            products.dataRecords[0].name = "Widget Mk2";
            products.dataRecords[0].sellUnits = null;
            // COMPLETE mode is what makes the records left out of this document count as removed.
            Assert.Equal(WebResultConstants.RESULT_SUCCESS, importProducts(products, dataSetID, "COMPLETE").resultStatus);

            // Ordering by the data set's own ID shows that the renamed record kept row 1 and was
            // marked updated rather than added as a new row, so the lower-case key matched P1; P2
            // is set inactive and not updated.
            rows = query("SELECT dataSetProductID, name, isActive, isUpdated FROM product ORDER BY dataSetProductID", file);
            Assert.Equal(new object[] { 1L, "Widget Mk2", "Y", "Y" }, rows.Rows[0].ItemArray);
            Assert.Equal(new object[] { 2L, "Gadget", "N", "N" }, rows.Rows[1].ItemArray);
            // With sellUnits null, P1's sell unit is absent from the document, so the complete
            // import marks it inactive too.
            Assert.Equal("N", query("SELECT isActive FROM product_sell_unit", file).Rows[0][0]);
        }

        [Fact]
        public void PartialImportLeavesRecordsMissingFromTheDocumentActive()
        {
            int dataSetID = NewDataSet("products-partial", out string file);
            ESDocumentProduct products = readProducts();
            // A complete import first stores both products; the partial import after it carries
            // only P2.
            Assert.Equal(WebResultConstants.RESULT_SUCCESS, importProducts(products, dataSetID, "COMPLETE").resultStatus);

            products.dataRecords = new[] { products.dataRecords[1] };
            Assert.Equal(WebResultConstants.RESULT_SUCCESS, importProducts(products, dataSetID, "PARTIAL").resultStatus);

            DataTable rows = query("SELECT keyProductID, isActive, isUpdated FROM product ORDER BY keyProductID", file);
            // P1 stays active but loses its isUpdated mark, which only the records in the latest
            // import carry; P2 is both active and updated.
            Assert.Equal(new object[] { "P1", "Y", "N" }, rows.Rows[0].ItemArray);
            Assert.Equal(new object[] { "P2", "Y", "Y" }, rows.Rows[1].ItemArray);
        }

        [Fact]
        public void KitDocumentWithoutDataFieldsStoresEachLinkOnceAndACompleteReimportDeactivatesTheMissingLinks()
        {
            int dataSetID = NewDataSet("kits", out string file);
            // Both products are imported first, so the kit links name products that already exist
            // in the data set.
            Assert.Equal(WebResultConstants.RESULT_SUCCESS, importProducts(readProducts(), dataSetID, "COMPLETE").resultStatus);
            ESDRecordKitComponent[] links = { new ESDRecordKitComponent { keyKitProductID = "P1", keyComponentProductID = "P2" }, new ESDRecordKitComponent { keyKitProductID = "P2", keyComponentProductID = "P1" } };

            // The same two links twice, then a document without them.
            foreach (ESDRecordKitComponent[] records in new[] { links, links, new ESDRecordKitComponent[0] })
            {
                // An empty data field dictionary is passed, matching the "without data fields"
                // case in the test name.
                ESDocumentKit kits = new ESDocumentKit(WebResultConstants.RESULT_SUCCESS, "", records, new Dictionary<string, string>());
                // The record count follows each document, so the last upload reports 0 records.
                Assert.Equal(WebResultConstants.RESULT_SUCCESS, new EcommerceSystemESDDataSet().uploadESDocument(null, kits, 60, records.Length, ESDL.productkit, false, dataSetID, "COMPLETE", "").resultStatus);
            }

            // Two rows after three uploads show that sending the same links again updates them
            // instead of adding rows; the final empty complete upload then marks both links
            // inactive.
            DataTable rows = query("SELECT keyKitProductID, keyComponentProductID, isActive FROM product_kit_component ORDER BY dataSetProductKitComponentID", file);
            Assert.Equal(2, rows.Rows.Count);
            Assert.Equal(new object[] { "P1", "P2", "N" }, rows.Rows[0].ItemArray);
            Assert.Equal(new object[] { "P2", "P1", "N" }, rows.Rows[1].ItemArray);
        }

        [Fact]
        public void ImageAndAttachmentDocumentsWithoutDataFieldsAreStored()
        {
            int dataSetID = NewDataSet("images", out string file);
            // The one image record carries a product, a category and a category tree key, so the
            // same record serves all three image types.
            ESDRecordImage[] images = { new ESDRecordImage { keyImageID = "I1", keyProductID = "P1", keyCategoryID = "C1", keyCategoryTreeID = "T1" } };
            // The attachment document is built with null data fields, unlike the image document's
            // empty dictionary.
            ESDocument attachments = new ESDocumentAttachment(WebResultConstants.RESULT_SUCCESS, "", new[] { new ESDRecordAttachment { keyAttachmentID = "I1", keyProductID = "P1" } }, null);

            foreach (string type in new[] { ESDL.productimage, ESDL.exportcategoryimage, ESDL.exportcategorytreeimage, ESDL.productattachment })
            {
                ESDocument document = type == ESDL.productattachment ? attachments : new ESDocumentImage(WebResultConstants.RESULT_SUCCESS, "", images, new Dictionary<string, string>());
                // Each type is uploaded as a complete import of one record, which lands in that
                // type's own table.
                WebResultHTTPResponse result = new EcommerceSystemESDDataSet().uploadESDocument(null, document, 60, 1, type, false, dataSetID, "COMPLETE", "");
                Assert.True(result.resultStatus == WebResultConstants.RESULT_SUCCESS, result.message);
            }

            // UNION ALL keeps one row per table, so four rows of I1 and Y show that each type
            // stored its record once and as active.
            DataTable rows = query("SELECT keyImageID, isActive FROM product_image UNION ALL SELECT keyImageID, isActive FROM category_image UNION ALL SELECT keyImageID, isActive FROM category_tree_image UNION ALL SELECT keyAttachmentID, isActive FROM product_attachment", file);
            Assert.Equal(4, rows.Rows.Count);
            Assert.All(rows.Rows.Cast<DataRow>(), row => Assert.Equal(new object[] { "I1", "Y" }, row.ItemArray));
        }

        [Fact]
        public void DocumentsWithoutConfigsAreStored()
        {
            int dataSetID = NewDataSet("no-configs", out string file);
            // Each document is made without configs, either through a constructor lacking that
            // argument or with null; documents and types are paired by index, so the two arrays
            // must stay in the same order.
            ESDocument[] documents = {
                new ESDocumentProduct(WebResultConstants.RESULT_SUCCESS, "", new[] { new ESDRecordProduct { keyProductID = "P1" }, new ESDRecordProduct { keyProductID = "P2" } }),
                new ESDocumentStockQuantity(WebResultConstants.RESULT_SUCCESS, "", new[] { new ESDRecordStockQuantity { keyProductID = "P2" } }, null),
                new ESDocumentAlternateCode(WebResultConstants.RESULT_SUCCESS, "", new[] { new ESDRecordAlternateCode { keyProductID = "P1", alternateCode = "A1" } }, null),
                new ESDocumentItemRelation(WebResultConstants.RESULT_SUCCESS, "", new[] { new ESDRecordItemRelation { keyProductID = "P1", keyRelatedProductID = "P2" } }),
                new ESDocumentSellUnit(WebResultConstants.RESULT_SUCCESS, "", new[] { new ESDRecordSellUnit { keySellUnitID = "EA" } }),
                new ESDocumentMakerModel(WebResultConstants.RESULT_SUCCESS, "", new[] { new ESDRecordMakerModel { keyMakerModelID = "M1" } }) };
            string[] types = { ESDL.inventory, ESDL.productstock, ESDL.productalternatecode, ESDL.exportitemrelation, ESDL.exportsellunit, ESDL.exportmakermodel };

            for (int i = 0; i < types.Length; i++)
            {
                // Each upload is a PARTIAL import of one record; a failure message names the type
                // that failed.
                WebResultHTTPResponse result = new EcommerceSystemESDDataSet().uploadESDocument(null, documents[i], 60, 1, types[i], false, dataSetID, "PARTIAL", "");
                Assert.True(result.resultStatus == WebResultConstants.RESULT_SUCCESS, types[i] + ": " + result.message);
            }

            // The stock quantity document for P2 adds no product row, so the product table yields
            // only P1 and P2; the expected order follows the order of the selects in the compound
            // query.
            DataTable rows = query("SELECT keyProductID FROM product UNION ALL SELECT alternateCode FROM product_alternate_code UNION ALL SELECT keyRelatedProductID FROM item_relation UNION ALL SELECT keySellUnitID FROM sell_unit UNION ALL SELECT keyMakerModelID FROM maker_model", file);
            Assert.Equal(new[] { "P1", "P2", "A1", "P2", "EA", "M1" }, rows.Rows.Cast<DataRow>().Select(row => (string)row[0]));
        }

        [Fact]
        public void FailedImportRollsTheDataSetBack()
        {
            int dataSetID = NewDataSet("products-rollback", out string file);
            ESDocumentProduct products = readProducts();
            // The first import stores P1 as Widget, and the failed import must leave that name in
            // place.
            Assert.Equal(WebResultConstants.RESULT_SUCCESS, importProducts(products, dataSetID, "COMPLETE").resultStatus);
            // A sell unit without a key fails the import after P1 has been updated.
            products.dataRecords[0].name = "Changed";
            products.dataRecords[0].sellUnits[0].keySellUnitID = null;

            WebResultHTTPResponse result = importProducts(products, dataSetID, "COMPLETE");

            // The failure surfaces as a connector processing error whose message names the Product
            // data.
            Assert.Equal(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, result.resultStatus);
            Assert.Contains("An error occurred whilst importing the Product data", result.message);
            // Reading Widget back proves that the name change, written earlier in the same import,
            // was undone along with the rest.
            Assert.Equal("Widget", query("SELECT name FROM product WHERE keyProductID = 'P1'", file).Rows[0][0]);
        }

        [Fact]
        public void DataSetRefusesUnknownDataSetsMissingFilesAndUnsupportedDocuments()
        {
            int dataSetID = NewDataSet("products-errors", out string file);
            ESDocumentProduct products = readProducts();

            // ESDL.taxcode is not a type the data set takes, so a product document sent as taxcode
            // is refused.
            WebResultHTTPResponse unsupported = new EcommerceSystemESDDataSet().uploadESDocument(null, products, 60, 2, ESDL.taxcode, false, dataSetID, "COMPLETE", "");
            // 999999 is taken as an ID under which no data set has been registered.
            WebResultHTTPResponse unknown = importProducts(products, 999999, "COMPLETE");
            // The file is deleted only after the first two calls, so their errors come from the
            // type and ID checks, not from the missing file.
            File.Delete(file);
            WebResultHTTPResponse missing = importProducts(products, dataSetID, "COMPLETE");

            Assert.Equal(WebResultConstants.RESULT_ERROR_DATA_SOURCE_INVALID_DATA, unsupported.resultStatus);
            Assert.Contains("not supported by the Data Set", unsupported.message);
            Assert.Equal(WebResultConstants.RESULT_ERROR_DATA_SOURCE_INVALID_DATA, unknown.resultStatus);
            Assert.Contains("Unbale to find the details of data set", unknown.message);
            Assert.Equal(WebResultConstants.RESULT_ERROR_DATA_SOURCE_INVALID_DATA, missing.resultStatus);
            Assert.Contains("cannot be found", missing.message);
            // The failed import does not create the file again.
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void TextFileWrittenWithEnclosersIsParsedBackToTheSameCells()
        {
            string file = Path.Combine(TestHost.Folder, "roundtrip.csv");
            DataTable records = new DataTable();
            records.Columns.Add("0");
            records.Columns.Add("1");
            records.Rows.Add("WID-1", "Widget, large");
            records.Rows.Add("RUL-12", "12\" ruler\r\nwooden");
            records.Rows.Add("EMP-1", "");

            // The arguments are the row delimiter, field delimiter, encloser, escape and whether a
            // header row is written; because the escape equals the encloser, a quote inside a cell
            // is doubled.
            WebResult written = UtilsDataWriterTextFile.writeTextFile(file, "\r\n", ",", "\"", "\"", true, new[] { "code", "description" }, records);
            bool parsed = UtilsDataParserTextFile.tryParseTextFile(file, "\r\n", ",", "\"", "\"", true, new string[0], out string[] header, out DataTable parsedRecords, out string error);

            Assert.Equal(WebResult.WEB_RESULT_STATUS_SUCCESS, written.resultStatus);
            // Every cell is enclosed, even the empty one; the quote in 12" ruler is written as "",
            // and the line break inside the cell is written as it stands.
            Assert.Equal("\"code\",\"description\"\r\n\"WID-1\",\"Widget, large\"\r\n\"RUL-12\",\"12\"\" ruler\r\nwooden\"\r\n\"EMP-1\",\"\"\r\n", File.ReadAllText(file));
            Assert.True(parsed, error);
            Assert.Equal(new[] { "code", "description" }, header);
            Assert.Equal(3, parsedRecords.Rows.Count);
            // Comparing ItemArray shows that the parser returns an empty string for the empty
            // cell, not DBNull, and keeps the inner line break.
            Assert.Equal(records.Rows[0].ItemArray, parsedRecords.Rows[0].ItemArray);
            Assert.Equal(records.Rows[1].ItemArray, parsedRecords.Rows[1].ItemArray);
            Assert.Equal(records.Rows[2].ItemArray, parsedRecords.Rows[2].ItemArray);
        }

        [Fact]
        public void MultiLineCellAcrossTheChunkBoundaryOrAtTheEndOfTheInputStaysInItsRow()
        {
            // the cell's line break falls before character 4096 and its closing encloser after it
            string text = "code,description\r\nF1," + new string('x', 4050) + "\r\nM1,\"first line\r\nsecond line\"\r\nL1,last\r\n";
            // Worked through: the header and the F1 row fill characters 0 to 4072, so M1's quoted
            // cell opens at 4076, breaks at 4087 and closes at 4100.
            string file = Path.Combine(TestHost.Folder, "chunks.csv");
            File.WriteAllText(file, text);

            // The same text is parsed once from the file and once as a string, and both must yield
            // three rows.
            Assert.True(UtilsDataParserTextFile.tryParseTextFile(file, "\r\n", ",", "\"", "\"", true, new string[0], out _, out DataTable fromFile, out string error), error);
            Assert.True(UtilsDataParserTextFile.tryParseText(text, "\r\n", ",", "\"", "\"", true, new string[0], out _, out DataTable fromText, out error), error);
            // Here the cell ends the input, with no row delimiter after its closing encloser.
            Assert.True(UtilsDataParserTextFile.tryParseText("code,description\r\nM1,\"first line\r\nsecond line\"", "\r\n", ",", "\"", "\"", true, new string[0], out _, out DataTable lastRow, out error), error);
            // Here the encloser is never closed; the parse still succeeds, and the cell takes
            // everything to the end of the input.
            Assert.True(UtilsDataParserTextFile.tryParseText("code,description\r\nM1,\"first line\r\nsecond line", "\r\n", ",", "\"", "\"", true, new string[0], out _, out DataTable unclosed, out error), error);
            foreach (DataTable records in new[] { fromFile, fromText })
            {
                Assert.Equal(3, records.Rows.Count);
                Assert.Equal(new object[] { "M1", "first line\r\nsecond line" }, records.Rows[1].ItemArray);
                Assert.Equal(new object[] { "L1", "last" }, records.Rows[2].ItemArray);
            }
            Assert.Equal(new object[] { "M1", "first line\r\nsecond line" }, lastRow.Rows.Cast<DataRow>().Single().ItemArray);
            Assert.Equal(new object[] { "M1", "first line\r\nsecond line" }, unclosed.Rows.Cast<DataRow>().Single().ItemArray);
        }

        [Fact]
        public void ParserKeepsUnenclosedCellsAsTheyStandAndNamesColumnsWithoutAHeader()
        {
            // The escape here is a backslash, so \" inside an enclosed cell yields a quote. Single
            // quotes are not the encloser and stay in the cell. The empty line between the rows
            // yields no row. With no header row, the columns are named column1 to column3.
            bool parsed = UtilsDataParserTextFile.tryParseText("a,\"b\\\"c\",'d'\n\n1,2,3\n", "\n", ",", "\"", "\\", false, new string[0], out string[] header, out DataTable records, out string error);

            Assert.True(parsed, error);
            Assert.Equal(new[] { "column1", "column2", "column3" }, header);
            Assert.Equal(2, records.Rows.Count);
            Assert.Equal(new object[] { "a", "b\"c", "'d'" }, records.Rows[0].ItemArray);
            Assert.Equal(new object[] { "1", "2", "3" }, records.Rows[1].ItemArray);
        }

        [Fact]
        public void ParserFailsOnARowLongerThanTheHeaderAndWriterRefusesMismatchedColumns()
        {
            // No encloser is given, and the second line has three cells against the header's two,
            // which makes the whole parse fail.
            bool parsed = UtilsDataParserTextFile.tryParseText("code,name\nP1,Widget,extra\n", "\n", ",", "", "", true, new string[0], out string[] header, out DataTable records, out string error);
            DataTable oneColumn = new DataTable();
            oneColumn.Columns.Add("0");
            string file = Path.Combine(TestHost.Folder, "mismatch.csv");
            // The header names two columns while the table has only one.
            WebResult written = UtilsDataWriterTextFile.writeTextFile(file, "\n", ",", "", "", true, new[] { "code", "name" }, oneColumn);

            Assert.False(parsed);
            Assert.StartsWith("Unable to parse the text file.", error);
            Assert.Equal(WebResult.WEB_RESULT_STATUS_FAIL, written.resultStatus);
            Assert.Contains("header column count does not match", written.message);
            // No file exists afterwards, so the column check runs before anything is written.
            Assert.False(File.Exists(file));
        }

        /// <summary>
        /// The SQL in the mapping tests writes adaptor 1 and routing adaptor 2 as literals, so
        /// these constants must keep those values.
        /// </summary>
        private const int MAPPING_ADAPTOR_ID = 1;
        private const int ROUTED_ADAPTOR_ID = 2;

        /// <summary>
        /// A local database made as the host makes it, with two adaptors (MAPPING_ADAPTOR_ID and ROUTED_ADAPTOR_ID).
        /// </summary>
        private static string newMappingDatabase(string name)
        {
            // The file is deleted first, so createDatabaseIfMissing builds a new database with the
            // host's schema rather than reusing an old file.
            string file = Path.Combine(TestHost.Folder, name + ".db");
            File.Delete(file);
            Assert.True(LocalDatabaseConnector.createDatabaseIfMissing(file));
            // Both adaptors are registered with connector type 1 and distinct keys, giving the
            // mapping rows and the route adaptors to refer to.
            Assert.True(LocalDatabaseConnector.executeNonQuery("INSERT INTO connector_adaptor (ConnectorAdaptor_id, ConnectorType_id, ConnectorKey) VALUES (@adaptor, 1, 'a'), (@routed, 1, 'b')", file,
                new Dictionary<string, object> { { "@adaptor", MAPPING_ADAPTOR_ID }, { "@routed", ROUTED_ADAPTOR_ID } }).result);
            return file;
        }

        [Fact]
        public void DataMappingAndRouteLoadFromALocalDatabaseAndTheMappingsQueryReadsItsSource()
        {
            string file = newMappingDatabase("mapping");
            // Field 900 gives the first mapping field the name productCode. The second field sets
            // a custom expression, where the doubled quotes store single quotes, with destination
            // name. The third field is inactive. Data mapping 1 is routed to adaptor 2, and data
            // mapping 2 gets no routing.
            dbResult inserted = LocalDatabaseConnector.executeNonQuery(
                "INSERT INTO data_mapping_field (DataMappingField_id, DataMapping_id, FieldName, FieldLabel) VALUES (900, 1, 'productCode', 'Product Code');" +
                "INSERT INTO adaptor_data_mapping (AdaptorDataMapping_id, ConnectorAdaptor_id, DataMappingName, DataMappingType, SourceTable, SourceTableJoins, SourceCondition)" +
                " VALUES (1, 1, 'inventory', 'EXPORT', 'item', 'INNER JOIN item_group ON (item_group.id = item.group_id)', 'item.active = 1');" +
                "INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, DataMappingField_id, SourceField, SetCustomSourceField, CustomSourceField, DestinationField, IsActive) VALUES" +
                " (1, 900, 'item.code', 'N', '', '', 'Y')," +
                " (1, NULL, 'item.description', 'Y', 'item.description || '' ('' || item_group.name || '')''', 'name', 'Y')," +
                " (1, NULL, 'item.description', 'N', '', 'description1', 'N');" +
                "INSERT INTO adaptor_route_data_mapping (ConnectorAdaptor_id, DataMapping_id, RoutingConnectorAdaptor_id, RoutingMethod) VALUES (1, 1, 2, 'PROCESS AND ROUTE'), (1, 2, NULL, 'NO ROUTING');", file);
            Assert.True(inserted.result, inserted.message);

            // The result is keyed first by adaptor ID and then by data mapping name.
            AdaptorDataMapping mapping = AdaptorDataMapping.getAdaptorsDataMappings(file, MAPPING_ADAPTOR_ID, 0, false)[MAPPING_ADAPTOR_ID]["inventory"];
            Dictionary<string, AdaptorDataMappingRoute> routes = AdaptorDataMappingRoute.getAdaptorDataMappingRoutes(MAPPING_ADAPTOR_ID, file);

            // Only the two active fields are selected, aliased "0" and "1" in order. The custom
            // expression replaces the source field, the joins follow the table, and the condition
            // follows WHERE.
            Assert.Equal("SELECT item.code AS \"0\", item.description || ' (' || item_group.name || ')' AS \"1\" FROM item INNER JOIN item_group ON (item_group.id = item.group_id) WHERE item.active = 1", mapping.builtDataQuery);
            Assert.Equal(2, mapping.dataMappingFields.Count);
            // The inactive field is still found through getMappingAllSourceField, while
            // getDataMappingSourceField gives "" for it.
            Assert.Equal("item.description", mapping.getMappingAllSourceField("description1"));
            Assert.Equal("", mapping.getDataMappingSourceField("description1"));

            string source = Path.Combine(TestHost.Folder, "mapping-source.db");
            File.WriteAllBytes(source, new byte[0]);
            // source.sql fills a separate blank SQLite file with the item tables that the built
            // query reads.
            Assert.True(LocalDatabaseConnector.executeNonQuery(File.ReadAllText(Path.Combine(DataFolder, "source.sql")), source).result);
            DataTable records = query(mapping.builtDataQuery, source);
            Assert.Single(records.Rows);
            // Columns are reached by alias: productCode maps to "0" and name to "1", and the
            // custom expression joins Widget and Widgets into Widget (Widgets).
            Assert.Equal("WID-1", records.Rows[0][mapping.getDataMappingFieldAlias("productCode")]);
            Assert.Equal("Widget (Widgets)", records.Rows[0][mapping.getDataMappingFieldAlias("name")]);

            // Routes are keyed by data mapping name: mapping 1 comes back as inventory, and
            // mapping 2 as taxcode, whose NULL routing adaptor reads as 0.
            Assert.Equal(ROUTED_ADAPTOR_ID, routes["inventory"].routingConnectorAdaptorID);
            Assert.Equal(AdaptorDataMappingRoute.ROUTING_METHOD_PROCESS_AND_ROUTE, routes["inventory"].routingMethod);
            Assert.Equal(0, routes["taxcode"].routingConnectorAdaptorID);
        }

        [Fact]
        public void ImportMappingBuildsANumberedInsert()
        {
            string file = newMappingDatabase("mapping-import");
            // For this import mapping, SourceCondition holds the query that fetches the new
            // record's ID, and the field with an empty SourceField is left out of the insert.
            dbResult inserted = LocalDatabaseConnector.executeNonQuery(
                "INSERT INTO adaptor_data_mapping (AdaptorDataMapping_id, ConnectorAdaptor_id, DataMappingName, DataMappingType, SourceTable, SourceCondition)" +
                " VALUES (1, 1, 'importordersale', 'import', 'sales_order', 'SELECT last_insert_rowid()');" +
                "INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, IsActive) VALUES" +
                " (1, 'order_code', 'salesOrderCode', 'Y'), (1, '', 'instructions', 'Y'), (1, 'account', 'customerAccountCode', 'Y');", file);
            Assert.True(inserted.result, inserted.message);

            AdaptorDataMapping mapping = AdaptorDataMapping.getAdaptorDataMapping(file, MAPPING_ADAPTOR_ID, 1);

            Assert.Equal(AdaptorDataMapping.DATA_MAPPING_TYPE_IMPORT, mapping.dataMappingType);
            // Parameters are numbered from 1 over the fields kept, so account, the third row,
            // becomes @2, and customerAccountCode's alias is "2".
            Assert.Equal("INSERT INTO sales_order (order_code, account) VALUES (@1 , @2 )", mapping.builtDataQuery);
            Assert.Equal("SELECT last_insert_rowid()", mapping.buildDataQuerySelectRecordIDQuery);
            Assert.Equal("2", mapping.getDataMappingFieldAlias("customerAccountCode"));
        }
    }
}
