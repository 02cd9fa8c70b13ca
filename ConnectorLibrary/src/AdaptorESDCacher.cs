/*
 * Keeps a per-adaptor SQLite cache of previously exported pricing and image records, and turns
 * full pricing exports into incremental change sets by comparing them with that cache. Each cache
 * is a file whose path joins the adaptor ID and the ecommerce system ID. Before opening the file,
 * openAdaptorCacheDatabaseTransaction has checkCreateAdaptorCacheDatabase validate it or recreate
 * it from a template, then returns a connection, command and transaction. The pricing methods read
 * a clean flag for the document type and set it to N, then either diff against the cached rows or
 * wipe and refill the tables. Each writer commits on success, rolls back otherwise and closes the
 * connection.
 */
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;

namespace ConnectorLibrary
{
    /// <summary>
    /// Holds static methods only; each takes the adaptor and ecommerce system IDs so it can address
    /// that pair's own cache file, and nothing is kept between calls.
    /// </summary>
    public class AdaptorESDCacher
    {
        /// <summary>
        /// Diffs an account pricing document against the cached account price, price group and
        /// price group account tables, writes the differences in one transaction, and on success
        /// rewrites the document so it carries only the changes. Price rows match on product, price
        /// level, account, sell unit, quantity and price group. Groups and their accounts match on
        /// upper-cased IDs. The counts report price rows inserted, updated and deleted, and
        /// hasRecordsToExport is false when the returned document has no records and no groups.
        /// </summary>
        public static WebResult cacheProductAccountPrice(int connectorAdaptorID, int ecommerceSystemID, ESDocumentPrice esDocumentProductPrice, int ESDocumentTypeID, 
            out ESDocumentPrice esDocumentProductPriceChanged, out int recordsAdded, out int recordsModified, out int recordsRemoved, out bool hasRecordsToExport)
        {
            // Set when the cached price table is found empty or is wiped. It sends every incoming
            // record through the bulk insert below and keeps the document's records as received
            // instead of swapping in the change list.
            bool cacheDBIsEmpty = false;
            // Counterpart of cacheDBIsEmpty for price groups. It is set when no group-account
            // pairs are cached or the tables are wiped, so all incoming groups and accounts are
            // bulk inserted and the document's group map is left as received.
            bool cacheAccountGroupIsEmpty = false;
            // Cached price rows keyed by (product, price level, account, sell unit, quantity,
            // price group), each paired with its row ID. Tuple keys compare part by part, so
            // strings match case-sensitively, nulls match nulls, and decimal quantities match by
            // value (2.0 equals 2.00). Matched entries are removed during the diff, so whatever
            // remains afterwards is the set of rows to delete.
            Dictionary<Tuple<string, string, string, string, decimal, string>, Tuple<int, ESDRecordPrice>> dictionaryProductAccountPriceCacheDBData = new Dictionary<Tuple<string, string, string, string, decimal, string>, Tuple<int, ESDRecordPrice>>();
            // Cached price group IDs, upper-cased, mapped to their row IDs; groups still present
            // after the diff are deleted.
            Dictionary<string, int> dictionaryPriceGroupCacheDBData = new Dictionary<string, int>();
            // Cached (account, group) pairs, both upper-cased, mapped to row IDs; pairs that no
            // incoming group names stay here and are deleted from the cache.
            Dictionary<Tuple<string, string>, int> dictionaryPriceGroupAccountsCacheDBData = new Dictionary<Tuple<string, string>, int>();
            // Cached account IDs listed under each upper-cased group ID, with the accounts kept in
            // their stored case. Used to check whether a cached group has accounts that the
            // incoming group no longer lists.
            Dictionary<string, List<string>> dictionaryPriceGroupAccountsCacheDBDataGroup = new Dictionary<string, List<string>>();
            List<ESDRecordPrice> listProductAccountPriceCacheDBRecordsToInsert = new List<ESDRecordPrice>();
            // Each entry is one new group: element [0][0] holds the group ID and element [1] its
            // incoming account IDs, so the insert loop can both write the group and record its
            // accounts in the result map.
            List<string[][]> listProductAccountPriceGroupCacheDBRecordsToInsert = new List<string[][]>();
            // Each entry is a two-element array of account ID then group ID, matching the column
            // order of the group-account insert below.
            List<string[]> listProductAccountPriceGroupAccountCacheDBRecordsToInsert = new List<string[]>();
            List<Tuple<int, ESDRecordPrice>> listProductAccountPriceCacheDBRecordsToUpdate = new List<Tuple<int, ESDRecordPrice>>();
            // Records returned in the change document: inserted and updated incoming records, then
            // cached records that were deleted, in that order.
            List<ESDRecordPrice> listProductAccountPriceExportRecords = new List<ESDRecordPrice>();
            // Group map returned when group changes are exported. Changed groups map to their full
            // incoming account list, new groups to their accounts, and removed groups to an empty
            // array.
            Dictionary<string, string[]> dictionaryPriceGroupResultAccounts = new Dictionary<string, string[]>();
            // Column list for the cached price query. It begins with the row ID and the query
            // appends the row ID once more, so the reader sees fields 1 to 10 as record values and
            // the ID again at index 11.
            string[] arrayProductAccountPriceCacheFieldsForQueryIncIDField = new string[] { AdaptorCacheDBDefinitions.FIELD_ESDRecordAccountProductPrice_id, AdaptorCacheDBDefinitions.FIELD_KEY_PRODUCT_ID, AdaptorCacheDBDefinitions.FIELD_KEY_PRICE_LEVEL_ID,
                AdaptorCacheDBDefinitions.FIELD_KEY_ACCOUNT_ID, AdaptorCacheDBDefinitions.FIELD_KEY_PRODUCT_UNIT_ID, AdaptorCacheDBDefinitions.FIELD_QUANTITY, AdaptorCacheDBDefinitions.FIELD_TAX_RATE, AdaptorCacheDBDefinitions.FIELD_REFERENCE_ID,
                AdaptorCacheDBDefinitions.FIELD_REFERENCE_TYPE,AdaptorCacheDBDefinitions.FIELD_PRICE,AdaptorCacheDBDefinitions.FIELD_KEY_PRICEGROUP_ID};
            SQLiteConnection adaptorCacheDBConnection = null;
            SQLiteCommand adaptorCacheDBCommand = null;
            SQLiteTransaction adaptorCacheDBTransaction = null;
            recordsAdded = 0;
            recordsModified = 0;
            recordsRemoved = 0;
            // Starts true and is cleared only at the end, when the returned document holds neither
            // records nor groups.
            hasRecordsToExport = true;
            string isCurrentDocumentCacheClean;
            // Reads the clean flag before the try block. If there is not exactly one cache-status
            // row, every step guarded by the success status is skipped, no transaction is opened,
            // and the document is returned as received with the error.
            WebResult webResult = getAdaptorESDocumentCacheRecord(connectorAdaptorID, ecommerceSystemID, ESDocumentTypeID, out isCurrentDocumentCacheClean);
            try
            {
                // Set cache clean status to N until cache is updated successfully
                if (webResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                {
                    // This update runs before the transaction opens and is not part of it, so a
                    // later rollback does not restore Y. If nothing sets the flag back to Y, the
                    // next call finds N and takes the full-reset branch.
                    webResult = setAdaptorESDocumentCacheIsClean(connectorAdaptorID, ecommerceSystemID, ESDocumentTypeID, AdaptorCacheDBDefinitions.FIELDVALUE_N);
                }


                // Staring database and connection and transaction objects
                if (webResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                {
                    // Validates or recreates the cache file and opens a connection with a
                    // transaction. The command it returns is bound to that transaction, so every
                    // statement below is committed or rolled back together.
                    webResult = openAdaptorCacheDatabaseTransaction(connectorAdaptorID, ecommerceSystemID, out adaptorCacheDBConnection, out adaptorCacheDBCommand, out adaptorCacheDBTransaction);
                }


                // Perform product account price cache changes
                if (webResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                {
                    // Check wether there are any cached records and generate product account price incremental changes object based on what records are new, exist or no longer exist
                    if (isCurrentDocumentCacheClean == AdaptorCacheDBDefinitions.FIELDVALUE_Y)
                    {
                        // Check if cache has product account pricing records and get the data
                        adaptorCacheDBCommand.CommandText = "SELECT " + String.Join(",", arrayProductAccountPriceCacheFieldsForQueryIncIDField) + "," + AdaptorCacheDBDefinitions.FIELD_ESDRecordAccountProductPrice_id + "  FROM " + AdaptorCacheDBDefinitions.TABLE_ESDRecordAccountProductPrice;
                        // Reads all cached price rows; a NULL column leaves the record field at
                        // its default, and those defaults then feed the key tuple.
                        SQLiteDataReader sqlite_datareader = adaptorCacheDBCommand.ExecuteReader();
                        while (sqlite_datareader.Read())
                        {
                            ESDRecordPrice esdRecordProductPrice = new ESDRecordPrice();

                            if (!(sqlite_datareader.IsDBNull(1))) { esdRecordProductPrice.keyProductID = sqlite_datareader.GetString(1); }
                            if (!(sqlite_datareader.IsDBNull(2))) { esdRecordProductPrice.keyPriceLevelID = sqlite_datareader.GetString(2); }
                            if (!(sqlite_datareader.IsDBNull(3))) { esdRecordProductPrice.keyAccountID = sqlite_datareader.GetString(3); }
                            if (!(sqlite_datareader.IsDBNull(4))) { esdRecordProductPrice.keySellUnitID = sqlite_datareader.GetString(4); }
                            if (!(sqlite_datareader.IsDBNull(5))) { esdRecordProductPrice.quantity = sqlite_datareader.GetDecimal(5); }
                            if (!(sqlite_datareader.IsDBNull(6))) { esdRecordProductPrice.taxRate = sqlite_datareader.GetDecimal(6); }
                            if (!(sqlite_datareader.IsDBNull(7))) { esdRecordProductPrice.referenceID = sqlite_datareader.GetString(7); }
                            if (!(sqlite_datareader.IsDBNull(8))) { esdRecordProductPrice.referenceType = sqlite_datareader.GetString(8); }
                            if (!(sqlite_datareader.IsDBNull(9))) { esdRecordProductPrice.price = sqlite_datareader.GetDecimal(9); }
                            if (!(sqlite_datareader.IsDBNull(10))) { esdRecordProductPrice.keyPriceGroupID = sqlite_datareader.GetString(10); }

                            // Every cached record starts marked as a delete; only records left
                            // unmatched after the diff are exported, and they keep this marker.
                            esdRecordProductPrice.drop = WebResultConstants.ESD_RECORD_OPERATION_DELETE;

                            // Add throws on a duplicate key, so two cached rows with the same six
                            // key values raise an exception that the catch below turns into an
                            // error result and a rollback.
                            dictionaryProductAccountPriceCacheDBData.Add(new Tuple<string, string, string, string, decimal, string>(esdRecordProductPrice.keyProductID,
                                esdRecordProductPrice.keyPriceLevelID, esdRecordProductPrice.keyAccountID, esdRecordProductPrice.keySellUnitID, 
                                esdRecordProductPrice.quantity, esdRecordProductPrice.keyPriceGroupID),
                                new Tuple<int, ESDRecordPrice>(sqlite_datareader.GetInt32(11), esdRecordProductPrice));
                        }
                        
                        // Closed before the command object is reused for the writes below.
                        sqlite_datareader.Close();

                        
                        // Get product price changes
                        if (dictionaryProductAccountPriceCacheDBData.Count > 0)
                        {
                            // Compare cache data with export data to determine which records have changed
                            Tuple<int, ESDRecordPrice> tupleTempCachedRecord = null;
                            // The key is rebuilt from each incoming record with the same six
                            // fields, in the same order, as the cached keys, or lookups would
                            // miss.
                            Tuple<string, string, string, string, decimal, string> tupleTempCachedRecordKey = null;
                            // Each incoming record ends up marked ignore (same as cache), update
                            // (same key, other values changed) or insert (key not cached). A
                            // second incoming record with a key already matched finds no entry,
                            // because the first match removed it, and is queued as an insert.
                            foreach (ESDRecordPrice esdRecordProductPrice in esDocumentProductPrice.dataRecords)
                            {
                                // Reset so a value from the previous record cannot be read if the
                                // lookup misses.
                                tupleTempCachedRecord = null;
                                tupleTempCachedRecordKey = new Tuple<string, string, string, string, decimal, string>(esdRecordProductPrice.keyProductID,
                                    esdRecordProductPrice.keyPriceLevelID, esdRecordProductPrice.keyAccountID, esdRecordProductPrice.keySellUnitID, 
                                    esdRecordProductPrice.quantity, esdRecordProductPrice.keyPriceGroupID);

                                //Check if matching key not in cache dictionary
                                if (dictionaryProductAccountPriceCacheDBData.TryGetValue(tupleTempCachedRecordKey, out tupleTempCachedRecord))
                                {
                                    // Because the lookup already matched all six key fields, only
                                    // tax rate, reference ID, reference type and price can differ
                                    // in the comparison that follows. Example: cached price 10.00
                                    // and incoming 12.50 with the same key give an update; equal
                                    // price, tax and references give an ignore.
                                    ESDRecordPrice esdRecordProductPriceCache = tupleTempCachedRecord.Item2;

                                    // Key matches, now check all the other data that it matches to see if any cache updates and/or reassignment to cache is needed
                                    if ((esdRecordProductPrice.keyProductID == esdRecordProductPriceCache.keyProductID)&&
                                        (esdRecordProductPrice.keyPriceLevelID == esdRecordProductPriceCache.keyPriceLevelID)&&
                                        (esdRecordProductPrice.keyAccountID == esdRecordProductPriceCache.keyAccountID) &&
                                        (esdRecordProductPrice.keySellUnitID == esdRecordProductPriceCache.keySellUnitID) &&
                                        (esdRecordProductPrice.quantity == esdRecordProductPriceCache.quantity) &&
                                        (esdRecordProductPrice.taxRate == esdRecordProductPriceCache.taxRate) &&
                                        (esdRecordProductPrice.referenceID == esdRecordProductPriceCache.referenceID) &&
                                        (esdRecordProductPrice.referenceType == esdRecordProductPriceCache.referenceType) &&
                                        (esdRecordProductPrice.price == esdRecordProductPriceCache.price) &&
                                        (esdRecordProductPrice.keyPriceGroupID == esdRecordProductPriceCache.keyPriceGroupID))
                                    {
                                        // data is the same, so mark as ignore and it will just show that record was checked and marked as updated.
                                        esdRecordProductPrice.drop = WebResultConstants.ESD_RECORD_OPERATION_IGNORE;
                                    }
                                    else
                                    {
                                        // data is different, so update cache to match export data and flag record as an update
                                        esdRecordProductPriceCache.drop = WebResultConstants.ESD_RECORD_OPERATION_UPDATE;
                                        // The update pairs the cached row ID with the incoming
                                        // record, so the UPDATE below rewrites that row with the
                                        // new values and the exported record is the incoming one.
                                        esdRecordProductPrice.drop = WebResultConstants.ESD_RECORD_OPERATION_UPDATE;
                                        listProductAccountPriceCacheDBRecordsToUpdate.Add(new Tuple<int, ESDRecordPrice>(tupleTempCachedRecord.Item1, esdRecordProductPrice));
                                    }

                                    // remove processed record from dictionary
                                    dictionaryProductAccountPriceCacheDBData.Remove(tupleTempCachedRecordKey);
                                }
                                else
                                {
                                    //no enough dictionary keys (i.e. mixing product ID with no pricelevel) means product isn't in cache dictionary, thus need to be inserted
                                    esdRecordProductPrice.drop = WebResultConstants.ESD_RECORD_OPERATION_INSERT;
                                    // Inserted records are also exported, and the size of this
                                    // list becomes recordsAdded.
                                    listProductAccountPriceCacheDBRecordsToInsert.Add(esdRecordProductPrice);
                                }
                            }


                            // Cache product account pricing transaction cache writes and database operations, delete, update and insert
                            // Prepare command for product account insert records
                            adaptorCacheDBCommand.CommandText =
                                "INSERT INTO " + AdaptorCacheDBDefinitions.TABLE_ESDRecordAccountProductPrice + " (" + AdaptorCacheDBDefinitions.FIELD_IS_UPDATED + "," + AdaptorCacheDBDefinitions.FIELD_KEY_PRODUCT_ID + "," + AdaptorCacheDBDefinitions.FIELD_KEY_PRICE_LEVEL_ID + "," + AdaptorCacheDBDefinitions.FIELD_KEY_ACCOUNT_ID + "," + AdaptorCacheDBDefinitions.FIELD_KEY_PRODUCT_UNIT_ID + "," + AdaptorCacheDBDefinitions.FIELD_QUANTITY + "," + AdaptorCacheDBDefinitions.FIELD_TAX_RATE + "," + AdaptorCacheDBDefinitions.FIELD_REFERENCE_ID + "," + AdaptorCacheDBDefinitions.FIELD_REFERENCE_TYPE + "," + AdaptorCacheDBDefinitions.FIELD_PRICE + "," + AdaptorCacheDBDefinitions.FIELD_KEY_PRICEGROUP_ID + ") VALUES('" + AdaptorCacheDBDefinitions.FIELDVALUE_Y + "',?,?,?,?,?,?,?,?,?,?)";
                            // The insert writes the updated flag as a Y literal and takes the ten
                            // record values as placeholders, in the order product, price level,
                            // account, sell unit, quantity, tax rate, reference ID, reference
                            // type, price, price group.
                            adaptorCacheDBCommand.Prepare();


                            // Insert new product account pricing records into cached database (loops through insert list)
                            foreach (ESDRecordPrice esdRecordProductPrice in listProductAccountPriceCacheDBRecordsToInsert)
                            {
                                // Values are added in the same order as the placeholders of the
                                // prepared insert.
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param1", esdRecordProductPrice.keyProductID);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param2", esdRecordProductPrice.keyPriceLevelID);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param3", esdRecordProductPrice.keyAccountID);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param4", esdRecordProductPrice.keySellUnitID);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param5", esdRecordProductPrice.quantity);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param6", esdRecordProductPrice.taxRate);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param7", esdRecordProductPrice.referenceID);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param8", esdRecordProductPrice.referenceType);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param9", esdRecordProductPrice.price);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param10", esdRecordProductPrice.keyPriceGroupID);

                                // ExecuteNonQuery returns the affected row count. Anything other
                                // than one row throws, and the catch turns that into an error and
                                // a rollback, so the export list only holds records that were
                                // written.
                                if (adaptorCacheDBCommand.ExecuteNonQuery() == 1)
                                {
                                    listProductAccountPriceExportRecords.Add(esdRecordProductPrice);
                                }
                                else throw new Exception("Unable to insert new records into the adaptor's cache database.");
                            }


                            // Prepare command for product account update records
                            adaptorCacheDBCommand.CommandText =
                                "UPDATE " + AdaptorCacheDBDefinitions.TABLE_ESDRecordAccountProductPrice + " SET " + AdaptorCacheDBDefinitions.FIELD_IS_UPDATED + "='" + AdaptorCacheDBDefinitions.FIELDVALUE_Y + "'," + AdaptorCacheDBDefinitions.FIELD_KEY_PRODUCT_ID + "=?," + AdaptorCacheDBDefinitions.FIELD_KEY_PRICE_LEVEL_ID + "=?," + AdaptorCacheDBDefinitions.FIELD_KEY_ACCOUNT_ID + "=?," + AdaptorCacheDBDefinitions.FIELD_KEY_PRODUCT_UNIT_ID + "=?," + AdaptorCacheDBDefinitions.FIELD_QUANTITY + "=?," + AdaptorCacheDBDefinitions.FIELD_TAX_RATE + "=?," + AdaptorCacheDBDefinitions.FIELD_REFERENCE_ID + "=?," + AdaptorCacheDBDefinitions.FIELD_REFERENCE_TYPE + "=?," + AdaptorCacheDBDefinitions.FIELD_PRICE + "=?," + AdaptorCacheDBDefinitions.FIELD_KEY_PRICEGROUP_ID + "=? WHERE ESDRecordAccountProductPrice_id = ?";
                            // The eleventh placeholder is the cached row ID in the WHERE clause,
                            // supplied after the ten record values.
                            adaptorCacheDBCommand.Prepare();


                            // Update existing product account pricing records into cached database (loops through update list)
                            foreach (Tuple<int, ESDRecordPrice> tupleUpdateRecord in listProductAccountPriceCacheDBRecordsToUpdate)
                            {
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param1", tupleUpdateRecord.Item2.keyProductID);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param2", tupleUpdateRecord.Item2.keyPriceLevelID);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param3", tupleUpdateRecord.Item2.keyAccountID);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param4", tupleUpdateRecord.Item2.keySellUnitID);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param5", tupleUpdateRecord.Item2.quantity);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param6", tupleUpdateRecord.Item2.taxRate);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param7", tupleUpdateRecord.Item2.referenceID);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param8", tupleUpdateRecord.Item2.referenceType);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param9", tupleUpdateRecord.Item2.price);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param10", tupleUpdateRecord.Item2.keyPriceGroupID);
                                // Row ID of the matched cached record, bound to the WHERE
                                // placeholder.
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param11", tupleUpdateRecord.Item1);
                                // A count other than one, such as zero when the row ID no longer
                                // exists, throws and rolls back the whole run.
                                if (adaptorCacheDBCommand.ExecuteNonQuery() == 1)
                                {
                                    listProductAccountPriceExportRecords.Add(tupleUpdateRecord.Item2);
                                }
                                else throw new Exception("Unable to update existing records into the adaptor's cache database.");
                            }


                            // Prepare command for product account price delete records
                            adaptorCacheDBCommand.CommandText =
                                "DELETE FROM " + AdaptorCacheDBDefinitions.TABLE_ESDRecordAccountProductPrice + " WHERE ESDRecordAccountProductPrice_id = ?";
                            // Rows left in the cached dictionary matched no incoming record and
                            // are removed by row ID.
                            adaptorCacheDBCommand.Prepare();


                            // Delete existing product account pricing records into cached database (loops through delete list)
                            foreach (Tuple<int, ESDRecordPrice> tupleDeleteCachedRecord in dictionaryProductAccountPriceCacheDBData.Values)
                            {
                                // The row ID read from index 11 of the cached query.
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param1", tupleDeleteCachedRecord.Item1);

                                adaptorCacheDBCommand.Prepare();
                                if (adaptorCacheDBCommand.ExecuteNonQuery() == 1)
                                {
                                    // The deleted cached record, holding its stored values, is
                                    // exported as a delete so the receiving side can drop it.
                                    tupleDeleteCachedRecord.Item2.drop = WebResultConstants.ESD_RECORD_OPERATION_DELETE;
                                    listProductAccountPriceExportRecords.Add(tupleDeleteCachedRecord.Item2);
                                }
                                else throw new Exception("Unable to delete existing records in the adaptor's cache database.");
                            }
                        }
                        else cacheDBIsEmpty = true;

                        
                        // Compare existing avaialble cached price groups and price group account against the new incoming price group changes
                        // Get all cached price groups
                        adaptorCacheDBCommand.CommandText =
                            "SELECT " + AdaptorCacheDBDefinitions.FIELD_KEY_PRICEGROUP_ID + ", " +
                                AdaptorCacheDBDefinitions.FIELD_ESDRecordAccountProductPriceGroup_id +
                                "  FROM " + AdaptorCacheDBDefinitions.TABLE_ESDRecordAccountProductPriceGroup;
                        // Group IDs are upper-cased as keys so incoming groups match regardless of
                        // case. The indexer assignment means a repeated ID keeps the last row ID
                        // read, and rows with a NULL ID or NULL row ID are skipped.
                        sqlite_datareader = adaptorCacheDBCommand.ExecuteReader();
                        while (sqlite_datareader.Read()) {
                            if (!(sqlite_datareader.IsDBNull(0)) && !(sqlite_datareader.IsDBNull(1))) dictionaryPriceGroupCacheDBData[sqlite_datareader.GetString(0).ToUpper()] = sqlite_datareader.GetInt32(1);
                        }
                        sqlite_datareader.Close();


                        // Get all cached price group accounts
                        adaptorCacheDBCommand.CommandText =
                            "SELECT " + AdaptorCacheDBDefinitions.FIELD_KEY_ACCOUNT_ID + ", " +
                                AdaptorCacheDBDefinitions.FIELD_KEY_PRICEGROUP_ID + ", " +
                                AdaptorCacheDBDefinitions.FIELD_ESDRecordAccountProductPriceGroupAccount_id +
                                "  FROM " + AdaptorCacheDBDefinitions.TABLE_ESDRecordAccountProductPriceGroupAccount;
                        // Loads cached account-to-group links, skipping rows whose account or
                        // group is NULL.
                        sqlite_datareader = adaptorCacheDBCommand.ExecuteReader();
                        while (sqlite_datareader.Read())
                        {
                            if (!(sqlite_datareader.IsDBNull(0)) && !(sqlite_datareader.IsDBNull(1)))
                            {
                                string groupKeyID = sqlite_datareader.GetString(1);
                                string accountKeyID = sqlite_datareader.GetString(0);
                                // A cached row with account "acc1" and group "grp1" becomes key
                                // (ACC1, GRP1); a repeated pair overwrites the earlier row ID.
                                dictionaryPriceGroupAccountsCacheDBData[new Tuple<string, string>(accountKeyID.ToUpper(), groupKeyID.ToUpper())] = sqlite_datareader.GetInt32(2);

                                // Create a grouped by list for cached price groups and associated accounts (mainly for performance improve for sort comparison logic with changes) 
                                List<string> listGroupAccounts;
                                // The per-group account list is created when the first account of
                                // that group is read.
                                if(!(dictionaryPriceGroupAccountsCacheDBDataGroup.TryGetValue(groupKeyID.ToUpper(), out listGroupAccounts)))
                                {
                                    listGroupAccounts = new List<string>();
                                    dictionaryPriceGroupAccountsCacheDBDataGroup[groupKeyID.ToUpper()] = listGroupAccounts;
                                }
                                // The account keeps its stored case here, unlike the pair keys
                                // above, so the later check against incoming IDs is
                                // case-sensitive.
                                listGroupAccounts.Add(accountKeyID);
                            }
                        }
                        // Closed before the command is reused for the group writes.
                        sqlite_datareader.Close();

                        // Check for any price group changes scanning through price data for group and accounts associated with that group
                        if (dictionaryPriceGroupAccountsCacheDBData.Count > 0)
                        {
                            // The incoming group map links each group ID to the IDs of the
                            // accounts in it.
                            Dictionary<string, string[]> dictionaryPriceGroupDataInPricingData = esDocumentProductPrice.priceGroups;
                            foreach (KeyValuePair<string, string[]> pricingDataEntry in dictionaryPriceGroupDataInPricingData)
                            {
                                // Stays true only while every incoming account of an existing
                                // group is already cached and no cached account is missing from
                                // the incoming list. When false, the group goes into the exported
                                // group map.
                                bool isPriceGroupExistingAccMatch = true;
                                string newPriceGroupKeyID = pricingDataEntry.Key;
                                // A mutable copy, because the check below removes matched entries
                                // from it.
                                List<string> newPriceGroupAccountKeyIDs = new List<string>(pricingDataEntry.Value);

                                // check if the pricing group exists in the cache dictionary
                                if (dictionaryPriceGroupCacheDBData.ContainsKey(newPriceGroupKeyID.ToUpper()))
                                {
                                    // A group cached with no accounts under it has no entry here,
                                    // so it is treated as having an empty account list.
                                    List<string> duplicateNewPriceGroupAccountKeyIDs;
                                    // Cached accounts of this group, in stored case; a group with
                                    // no cached accounts gets an empty list.
                                    if (!(dictionaryPriceGroupAccountsCacheDBDataGroup.TryGetValue(newPriceGroupKeyID.ToUpper(), out duplicateNewPriceGroupAccountKeyIDs))) duplicateNewPriceGroupAccountKeyIDs = new List<string>();
                                    // loop through each account key id in pricing data and see if a cached exists
                                    foreach (string newPriceGroupAccountKeyID in newPriceGroupAccountKeyIDs)
                                    {
                                        // A matched pair is removed from the cached-pair
                                        // dictionary so it is not deleted later, and an unmatched
                                        // incoming pair is queued for insert. Example: the cache
                                        // holds (A,G) and (B,G) and incoming G lists A and C;
                                        // (A,G) is removed, (C,G) is queued, and (B,G) stays and
                                        // is deleted later.
                                        if (dictionaryPriceGroupAccountsCacheDBData.ContainsKey(new Tuple<string, string>(newPriceGroupAccountKeyID.ToUpper(), newPriceGroupKeyID.ToUpper())))
                                        {
                                            dictionaryPriceGroupAccountsCacheDBData.Remove(new Tuple<string, string>(newPriceGroupAccountKeyID.ToUpper(), newPriceGroupKeyID.ToUpper()));
                                        }
                                        else // price group account association not found in cache thus need to be inserted
                                        {
                                            listProductAccountPriceGroupAccountCacheDBRecordsToInsert.Add(new string[] { newPriceGroupAccountKeyID, newPriceGroupKeyID });
                                            // Any new account means the group's membership changed
                                            // and the group must be exported.
                                            isPriceGroupExistingAccMatch = false;
                                        }
                                    }

                                    

                                    // no new account records were found and matched, do a sanity check if the amount of price group accounts in cache match what is in the data exchange
                                    if (isPriceGroupExistingAccMatch)
                                    {
                                        // With no new accounts the group can still have lost
                                        // members, so each cached account must be found in the
                                        // incoming list. Example: cached G has A and B and
                                        // incoming G lists only A; A is found, B is not, and G is
                                        // exported with [A].
                                        foreach (string duplicateNewPriceGroupAccountKeyID in duplicateNewPriceGroupAccountKeyIDs)
                                        {
                                            bool isFound = false;
                                            // Removing a matched entry stops one incoming ID from
                                            // matching two identical cached entries; looping
                                            // backwards keeps RemoveAt from shifting the indexes
                                            // still to be visited.
                                            for (int n = (newPriceGroupAccountKeyIDs.Count - 1); n >= 0; n--)
                                            {
                                                if (duplicateNewPriceGroupAccountKeyID == newPriceGroupAccountKeyIDs[n])
                                                {
                                                    newPriceGroupAccountKeyIDs.RemoveAt(n);
                                                    isFound = true;
                                                    break;
                                                }
                                            }
                                            // One missing cached account is enough to mark the
                                            // group changed, so the scan stops there.
                                            if (!isFound)
                                            {
                                                isPriceGroupExistingAccMatch = false;
                                                break;
                                            }
                                        }
                                    }
                                    // A changed group is exported with its full incoming account
                                    // list, not just the differences, under the incoming key's
                                    // case.
                                    if (!isPriceGroupExistingAccMatch) dictionaryPriceGroupResultAccounts.Add(newPriceGroupKeyID, pricingDataEntry.Value);



                                    // Removing the group marks it as still in use, so only cached
                                    // groups absent from the incoming data remain for deletion.
                                    dictionaryPriceGroupCacheDBData.Remove(newPriceGroupKeyID.ToUpper());
                                }
                                else // price group not found in cache thus need to inserted as well as insert all accounts associated to the group
                                {
                                    // New groups are queued together with their accounts so that
                                    // after the insert the result map can list them.
                                    listProductAccountPriceGroupCacheDBRecordsToInsert.Add(new string[][] { new string[] { newPriceGroupKeyID }, newPriceGroupAccountKeyIDs.ToArray() });
                                    foreach (string newPriceGroupAccountKeyID in newPriceGroupAccountKeyIDs)
                                    {
                                        // Every account of a new group is queued as a new pair,
                                        // since none of its pairs can already be cached.
                                        listProductAccountPriceGroupAccountCacheDBRecordsToInsert.Add(new string[] { newPriceGroupAccountKeyID, newPriceGroupKeyID });
                                    }
                                }
                            }

                            
                            // Prepare add to cache command for product account price group insert records
                            adaptorCacheDBCommand.CommandText =
                                "INSERT INTO " + AdaptorCacheDBDefinitions.TABLE_ESDRecordAccountProductPriceGroup +
                                " (" + AdaptorCacheDBDefinitions.FIELD_KEY_PRICEGROUP_ID + ") VALUES(?)";
                            // One placeholder, for the group ID.
                            adaptorCacheDBCommand.Prepare();


                            // Insert new product account pricing group records into cached database (loops through insert list)
                            foreach (string[][] groupRecord in listProductAccountPriceGroupCacheDBRecordsToInsert)
                            {
                                // Group ID and its incoming accounts, unpacked from the layout
                                // built above.
                                string pric = groupRecord[0][0];
                                string[] keyAccountIDs = groupRecord[1];
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param1", pric);
                                if (adaptorCacheDBCommand.ExecuteNonQuery() == 1)
                                {
                                    // Each new group is added to the exported map with its
                                    // incoming account list.
                                    dictionaryPriceGroupResultAccounts[pric] = keyAccountIDs;
                                }
                                else throw new Exception("Unable to insert new pricing group records into the adaptor's cache database.");
                            }



                            // Prepare add to cache command product account price group insert records
                            adaptorCacheDBCommand.CommandText =
                                "INSERT INTO " + AdaptorCacheDBDefinitions.TABLE_ESDRecordAccountProductPriceGroupAccount +
                                " (" + AdaptorCacheDBDefinitions.FIELD_KEY_ACCOUNT_ID + "," + AdaptorCacheDBDefinitions.FIELD_KEY_PRICEGROUP_ID + ") VALUES(?,?)";
                            // Columns are account then group, matching the order of each queued
                            // pair.
                            adaptorCacheDBCommand.Prepare();


                            // Insert new product account pricing group records into cached database (loops through insert list)
                            foreach (string[] groupAccountRecord in listProductAccountPriceGroupAccountCacheDBRecordsToInsert)
                            {
                                string pkey = groupAccountRecord[0];
                                string pric = groupAccountRecord[1];
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param1", pkey);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param2", pric);

                                // Only the row count is checked; a count other than one throws and
                                // rolls back the run.
                                if (adaptorCacheDBCommand.ExecuteNonQuery() == 1)
                                {
                                }
                                else throw new Exception("Unable to insert new pricing group account records into the adaptor's cache database.");
                            }




                            // Prepare add to cache command for product account price group delete group accounts records
                            adaptorCacheDBCommand.CommandText =
                                "DELETE FROM " + AdaptorCacheDBDefinitions.TABLE_ESDRecordAccountProductPriceGroupAccount +
                                " WHERE ESDRecordAccountProductPriceGroupAccount_id = ?";
                            // Pairs still in the dictionary were not named by any incoming group
                            // and are deleted by row ID.
                            adaptorCacheDBCommand.Prepare();


                            // Delete existing product account pricing group accounts records into cached database (loops through delete list)
                            foreach (int paID in dictionaryPriceGroupAccountsCacheDBData.Values)
                            {
                                // Row ID of a pair left unmatched.
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param1", paID);
                                if (adaptorCacheDBCommand.ExecuteNonQuery() == 1)
                                {
                                }
                                else throw new Exception("Unable to remove pricing group account records into the adaptor's cache database that are no longer required.");
                            }




                            // Prepare add to cache command for product account price group delete group accounts records
                            adaptorCacheDBCommand.CommandText =
                                "DELETE FROM " + AdaptorCacheDBDefinitions.TABLE_ESDRecordAccountProductPriceGroup +
                                " WHERE ESDRecordAccountProductPriceGroup_id = ?";
                            // Remaining cached groups, absent from the incoming data, are deleted
                            // by row ID.
                            adaptorCacheDBCommand.Prepare();


                            // Delete existing product account pricing group accounts records into cached database (loops through delete list)
                            foreach (KeyValuePair<string, int> cachePGEntry in dictionaryPriceGroupCacheDBData)
                            {
                                // This key is the upper-cased form, so removed groups appear in
                                // the exported map in upper case.
                                string priceGroupKeyID = cachePGEntry.Key;
                                int priGId = cachePGEntry.Value;
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param1", priGId);
                                // A successful delete puts the group into the exported map with no
                                // accounts.
                                if (adaptorCacheDBCommand.ExecuteNonQuery() == 1)
                                {
                                    // Since price groups are technically created from just the account key ID, make sure dictionary group accounts list is even to force price group export with no accounts on completion
                                    dictionaryPriceGroupResultAccounts[priceGroupKeyID] = new string[0];
                                }
                                else throw new Exception("Unable to remove pricing group records into the adaptor's cache database that are no longer required.");
                            }
                        }
                        else cacheAccountGroupIsEmpty = true;
                    }
                    else //The adaptor is doing a full cache with base product data (new revision), i.e. clear all all product data and insert new base data
                    {

                        // Prepare clear data for adaptor with newly downloaded data
                        adaptorCacheDBCommand.CommandText = "DELETE FROM " + AdaptorCacheDBDefinitions.TABLE_ESDRecordAccountProductPrice;
                        // Full reset when the cache was not flagged clean: the price,
                        // group-account and group tables are all emptied inside the transaction,
                        // so a later failure restores them on rollback. Row counts are not checked
                        // because an empty table is valid here.
                        adaptorCacheDBCommand.Prepare();
                        adaptorCacheDBCommand.ExecuteNonQuery();

                        adaptorCacheDBCommand.CommandText = "DELETE FROM " + AdaptorCacheDBDefinitions.TABLE_ESDRecordAccountProductPriceGroupAccount;
                        adaptorCacheDBCommand.Prepare();
                        adaptorCacheDBCommand.ExecuteNonQuery();

                        adaptorCacheDBCommand.CommandText = "DELETE FROM " + AdaptorCacheDBDefinitions.TABLE_ESDRecordAccountProductPriceGroup;
                        adaptorCacheDBCommand.Prepare();
                        adaptorCacheDBCommand.ExecuteNonQuery();

                        // Both flags force the bulk inserts that follow to reload the cache from
                        // the incoming document, whose records and groups are then returned as
                        // received.
                        cacheDBIsEmpty = true;
                        cacheAccountGroupIsEmpty = true;
                    }

                }




                // Cache products data transaction cache writes and database operations
                if (cacheDBIsEmpty && (webResult.resultStatus == WebResultConstants.RESULT_SUCCESS))
                {
                    // The cache is new or is being reset, thus add all records sent in export to cached database
                    // Prepare add to cache command
                    adaptorCacheDBCommand.CommandText =
                        "INSERT INTO " + AdaptorCacheDBDefinitions.TABLE_ESDRecordAccountProductPrice + " (" + AdaptorCacheDBDefinitions.FIELD_IS_UPDATED +
                            "," + AdaptorCacheDBDefinitions.FIELD_KEY_PRODUCT_ID +
                            "," + AdaptorCacheDBDefinitions.FIELD_KEY_PRICE_LEVEL_ID +
                            "," + AdaptorCacheDBDefinitions.FIELD_KEY_ACCOUNT_ID +
                            "," + AdaptorCacheDBDefinitions.FIELD_KEY_PRODUCT_UNIT_ID +
                            "," + AdaptorCacheDBDefinitions.FIELD_QUANTITY +
                            "," + AdaptorCacheDBDefinitions.FIELD_TAX_RATE +
                            "," + AdaptorCacheDBDefinitions.FIELD_REFERENCE_ID +
                            "," + AdaptorCacheDBDefinitions.FIELD_REFERENCE_TYPE +
                            "," + AdaptorCacheDBDefinitions.FIELD_PRICE +
                            "," + AdaptorCacheDBDefinitions.FIELD_KEY_PRICEGROUP_ID +
                        ") VALUES('" + AdaptorCacheDBDefinitions.FIELDVALUE_Y + "',?,?,?,?,?,?,?,?,?,?)";
                    // Bulk insert used both after a reset and when a clean cache held no price
                    // rows; every incoming record is written with the updated flag Y.
                    adaptorCacheDBCommand.Prepare();


                    // Loop through all product data in order to insert into cached database
                    foreach (ESDRecordPrice esdRecordProductPrice in esDocumentProductPrice.dataRecords)
                    {
                        // Values follow the same ten-column order as the diff-path insert.
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param1", esdRecordProductPrice.keyProductID);
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param2", esdRecordProductPrice.keyPriceLevelID);
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param3", esdRecordProductPrice.keyAccountID);
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param4", esdRecordProductPrice.keySellUnitID);
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param5", esdRecordProductPrice.quantity);
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param6", esdRecordProductPrice.taxRate);
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param7", esdRecordProductPrice.referenceID);
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param8", esdRecordProductPrice.referenceType);
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param9", esdRecordProductPrice.price);
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param10", esdRecordProductPrice.keyPriceGroupID);
                        
                        // A failed insert here sets an error and stops the loop instead of
                        // throwing; the error status still makes the transaction roll back.
                        if (!(adaptorCacheDBCommand.ExecuteNonQuery() == 1))
                        {
                            webResult.resultStatus = WebResultConstants.RESULT_ERROR;
                            webResult.message = "An error occurred whilst trying to cache all the pricing records.";
                            break;
                        }
                    }
                }




                // Cache price groups data transaction cache writes and database operations
                if (cacheAccountGroupIsEmpty && (webResult.resultStatus == WebResultConstants.RESULT_SUCCESS))
                {
                    // Prepare add to cache command for price groups
                    adaptorCacheDBCommand.CommandText =
                        "INSERT INTO " + AdaptorCacheDBDefinitions.TABLE_ESDRecordAccountProductPriceGroup +
                        " (" + AdaptorCacheDBDefinitions.FIELD_KEY_PRICEGROUP_ID + ") VALUES(?)";
                    // Each incoming group ID is written once.
                    adaptorCacheDBCommand.Prepare();


                    // Loop through esd price group data in order to insert into cached database
                    foreach (string key in esDocumentProductPrice.priceGroups.Keys)
                    {
                        
                        // Written as given, not upper-cased; later runs upper-case the IDs when
                        // reading them back.
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param1", key);
                        // A failed insert sets an error and stops the group loop. The account
                        // inserts below still run on the same transaction, which is rolled back at
                        // the end because of the status.
                        if (!(adaptorCacheDBCommand.ExecuteNonQuery() == 1))
                        {
                            webResult.resultStatus = WebResultConstants.RESULT_ERROR;
                            webResult.message = "An error occurred whilst trying to cache all the pricing group records.";
                            break;
                        }
                    }



                    // Prepare add to cache command for price group accounts
                    adaptorCacheDBCommand.CommandText =
                        "INSERT INTO " + AdaptorCacheDBDefinitions.TABLE_ESDRecordAccountProductPriceGroupAccount +
                        " (" + AdaptorCacheDBDefinitions.FIELD_KEY_PRICEGROUP_ID + "," + AdaptorCacheDBDefinitions.FIELD_KEY_ACCOUNT_ID + ") VALUES(?,?)";
                    // Here the columns are group then account, so the group ID is bound first and
                    // each account second.
                    adaptorCacheDBCommand.Prepare();


                    // Loop through esd price group data in order to insert into cached database
                    foreach (KeyValuePair<string, string[]> keyValuePair in esDocumentProductPrice.priceGroups)
                    {

                        // The group ID is bound once per group, and each account is bound inside
                        // the inner loop.
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param1", keyValuePair.Key);
                        foreach(string key in keyValuePair.Value)
                        {
                            adaptorCacheDBCommand.Parameters.AddWithValue("@param2", key);

                            // The break leaves only the account loop of this group; the error
                            // status makes the transaction roll back after the try block.
                            if (!(adaptorCacheDBCommand.ExecuteNonQuery() == 1))
                            {
                                webResult.resultStatus = WebResultConstants.RESULT_ERROR;
                                webResult.message = "An error occurred whilst trying to cache all the pricing group account records.";
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception, including the explicit throws on unexpected row counts, becomes
                // an error result carrying the exception message, which then drives the rollback
                // below.
                webResult.resultStatus = WebResultConstants.RESULT_ERROR;
                webResult.message = "An error occurred whilst trying to process the cached pricing records. Error: " + exc.Message;
            }

            
            // Try committing changes to database and close database
            if (adaptorCacheDBTransaction != null)
            {
                // The transaction exists only if opening the database succeeded, so after an
                // earlier failure there is nothing to commit or close.
                try
                {
                    if (webResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                    {
                        // Commits every insert, update and delete of this run at once.
                        adaptorCacheDBTransaction.Commit();
                    }
                    else
                    {
                        adaptorCacheDBTransaction.Rollback();
                    }
                }
                catch (Exception exc1)
                {
                    // A failed commit or rollback overrides any earlier success, so the caller
                    // does not use change data that was not saved.
                    webResult.resultStatus = WebResultConstants.RESULT_ERROR;
                    webResult.message = "An error occurred whilst trying to saving changes to adaptor's database cache. Error: " + exc1.Message;
                }
                finally
                {
                    // Closed whether the commit succeeded or not.
                    if (adaptorCacheDBConnection != null) adaptorCacheDBConnection.Close();
                }
            }
            // The document is rewritten only after a successful commit and only when at least one
            // part was diffed rather than reloaded. Example: cached price rows exist but no group
            // pairs, so the records are replaced by the change list while the group map stays as
            // received.
            if ((webResult.resultStatus == WebResultConstants.RESULT_SUCCESS)&&((!cacheDBIsEmpty)||(!cacheAccountGroupIsEmpty)))
            {
                // Prepare export data with the incremental changes
                esDocumentProductPrice.dataTransferMode = WebResultConstants.ESD_DATA_MODE_INCREMENT;
                if (!cacheDBIsEmpty)
                {
                    // The document now holds only inserted, updated and deleted records; records
                    // marked ignore are left out.
                    esDocumentProductPrice.dataRecords = listProductAccountPriceExportRecords.ToArray();
                    esDocumentProductPrice.totalDataRecords = esDocumentProductPrice.dataRecords.Length;
                    recordsAdded = listProductAccountPriceCacheDBRecordsToInsert.Count;
                    recordsModified = listProductAccountPriceCacheDBRecordsToUpdate.Count;
                    // Each entry left in the dictionary was deleted, so its count is the number
                    // removed.
                    recordsRemoved = dictionaryProductAccountPriceCacheDBData.Values.Count;
                }
                if (!cacheAccountGroupIsEmpty)
                {
                    // Only changed, new and removed groups remain in the exported map.
                    esDocumentProductPrice.priceGroups = dictionaryPriceGroupResultAccounts;
                }
            }
            // After a failed run this test uses the document as it was received.
            if ((esDocumentProductPrice.dataRecords.Length == 0)&&(esDocumentProductPrice.priceGroups.Count == 0))
            {
                hasRecordsToExport = false;
            }
            // The document, rewritten or not, is handed back through the out parameter.
            esDocumentProductPriceChanged = esDocumentProductPrice;
            return webResult;
        }






        /// <summary>
        /// Same diff-and-cache flow as the account-price method, for price level prices keyed on
        /// product, price level and sell unit, with no quantity, account or groups. The document is
        /// switched to incremental mode inside the diff branch. After a reset, or when the cache
        /// holds no rows, all records are stored and the document is left as received.
        /// </summary>
        public static WebResult cacheProductPriceLevelPrice(int connectorAdaptorID, int ecommerceSystemID, ESDocumentPrice esDocumentProductPrice, int ESDocumentTypeID, out ESDocumentPrice esDocumentProductPriceChanged, out int recordsAdded, out int recordsModified, out int recordsRemoved)
        {
            // Set when the cached table holds no rows or is wiped, sending all incoming records
            // through the bulk insert.
            bool cacheDBIsEmpty = false;
            // Keys are (product, price level, sell unit); entries are removed as they match,
            // leaving the rows to delete.
            Dictionary<Tuple<string, string, string>, Tuple<int, ESDRecordPrice>> dictionaryProductPriceLevelPriceCacheDBData = new Dictionary<Tuple<string, string, string>, Tuple<int, ESDRecordPrice>>();
            List<ESDRecordPrice> listProductPriceLevelPriceCacheDBRecordsToInsert = new List<ESDRecordPrice>();
            List<Tuple<int, ESDRecordPrice>> listProductPriceLevelPriceCacheDBRecordsToUpdate = new List<Tuple<int, ESDRecordPrice>>();
            List<ESDRecordPrice> listProductPriceLevelPriceExportRecords = new List<ESDRecordPrice>();
            // Starts with the row ID and the query appends it again, so index 8 of the reader is
            // the row ID and fields 1 to 7 are values.
            String[] arrayProductPriceLevelPriceCacheFieldsForQueryIncIDField = new String[] { AdaptorCacheDBDefinitions.FIELD_ESDRecordProductPriceLevelPrice_id, AdaptorCacheDBDefinitions.FIELD_KEY_PRODUCT_ID, AdaptorCacheDBDefinitions.FIELD_KEY_PRICE_LEVEL_ID,
                AdaptorCacheDBDefinitions.FIELD_KEY_PRODUCT_UNIT_ID, AdaptorCacheDBDefinitions.FIELD_TAX_RATE, AdaptorCacheDBDefinitions.FIELD_REFERENCE_ID,AdaptorCacheDBDefinitions.FIELD_REFERENCE_TYPE,AdaptorCacheDBDefinitions.FIELD_PRICE};
            SQLiteConnection adaptorCacheDBConnection = null;
            SQLiteCommand adaptorCacheDBCommand = null;
            SQLiteTransaction adaptorCacheDBTransaction = null;
            recordsAdded = 0;
            recordsModified = 0;
            recordsRemoved = 0;
            string isCurrentDocumentCacheClean;
            // As in the account-price method, a missing or repeated cache-status row skips all
            // later work and the document is returned unchanged.
            WebResult webResult = getAdaptorESDocumentCacheRecord(connectorAdaptorID, ecommerceSystemID, ESDocumentTypeID, out isCurrentDocumentCacheClean);
            try
            {
                // Set cache clean status to N until cache is updated successfully
                if (webResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                {
                    // Set to N outside the transaction; if nothing sets it back to Y, the next
                    // call performs a full reset.
                    webResult = setAdaptorESDocumentCacheIsClean(connectorAdaptorID, ecommerceSystemID, ESDocumentTypeID, AdaptorCacheDBDefinitions.FIELDVALUE_N);
                }


                // Staring database and connection and transaction objects
                if (webResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                {
                    webResult = openAdaptorCacheDatabaseTransaction(connectorAdaptorID, ecommerceSystemID, out adaptorCacheDBConnection, out adaptorCacheDBCommand, out adaptorCacheDBTransaction);
                }


                // Perform product account price cache changes
                if (webResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                {
                    // Check wether there are any cached records and generate product account price incremental changes object based on what records are new, exist or no longer exist
                    if (isCurrentDocumentCacheClean == AdaptorCacheDBDefinitions.FIELDVALUE_Y)
                    {
                        // Check if cache has product account pricing records and get the data
                        adaptorCacheDBCommand.CommandText = "SELECT " + String.Join(",", arrayProductPriceLevelPriceCacheFieldsForQueryIncIDField) + "," + AdaptorCacheDBDefinitions.FIELD_ESDRecordProductPriceLevelPrice_id + "  FROM " + AdaptorCacheDBDefinitions.TABLE_ESDRecordProductPriceLevelPrice;
                        // Reads every cached price-level row; a NULL column leaves the record
                        // field at its default.
                        SQLiteDataReader sqlite_datareader = adaptorCacheDBCommand.ExecuteReader();
                        while (sqlite_datareader.Read())
                        {
                            ESDRecordPrice esdRecordProductPrice = new ESDRecordPrice();

                            if (!(sqlite_datareader.IsDBNull(1))) { esdRecordProductPrice.keyProductID = sqlite_datareader.GetString(1); }
                            if (!(sqlite_datareader.IsDBNull(2))) { esdRecordProductPrice.keyPriceLevelID = sqlite_datareader.GetString(2); }
                            if (!(sqlite_datareader.IsDBNull(3))) { esdRecordProductPrice.keySellUnitID = sqlite_datareader.GetString(3); }
                            if (!(sqlite_datareader.IsDBNull(4))) { esdRecordProductPrice.taxRate = sqlite_datareader.GetDecimal(4); }
                            if (!(sqlite_datareader.IsDBNull(5))) { esdRecordProductPrice.referenceID = sqlite_datareader.GetString(5); }
                            if (!(sqlite_datareader.IsDBNull(6))) { esdRecordProductPrice.referenceType = sqlite_datareader.GetString(6); }
                            if (!(sqlite_datareader.IsDBNull(7))) { esdRecordProductPrice.price = sqlite_datareader.GetDecimal(7); }

                            // Delete marker kept by cached rows that end up unmatched.
                            esdRecordProductPrice.drop = WebResultConstants.ESD_RECORD_OPERATION_DELETE;

                            // Add throws on a duplicate key, which becomes an error result and a
                            // rollback.
                            dictionaryProductPriceLevelPriceCacheDBData.Add(new Tuple<string, string, string>(esdRecordProductPrice.keyProductID, esdRecordProductPrice.keyPriceLevelID, esdRecordProductPrice.keySellUnitID), new Tuple<int, ESDRecordPrice>(sqlite_datareader.GetInt32(8), esdRecordProductPrice));
                        }

                        sqlite_datareader.Close();


                        // Get product price changes
                        if (dictionaryProductPriceLevelPriceCacheDBData.Count > 0)
                        {
                            // Compare cache data with export data to determine which records have changed
                            Tuple<int, ESDRecordPrice> tupleTempCachedRecord = null;
                            Tuple<string, string, string> tupleTempCachedRecordKey = null;
                            // Each incoming record is marked ignore, update or insert. A second
                            // record with a key already matched is queued as an insert, because
                            // the first match removed the entry.
                            foreach (ESDRecordPrice esdRecordProductPrice in esDocumentProductPrice.dataRecords)
                            {
                                tupleTempCachedRecord = null;
                                // Built in the same field order as the cached key so equal values
                                // match.
                                tupleTempCachedRecordKey = new Tuple<string, string, string>(esdRecordProductPrice.keyProductID, esdRecordProductPrice.keyPriceLevelID, esdRecordProductPrice.keySellUnitID);

                                //Check if matching key not in cache dictionary
                                if (dictionaryProductPriceLevelPriceCacheDBData.TryGetValue(tupleTempCachedRecordKey, out tupleTempCachedRecord))
                                {
                                    // The key fields already match, so only tax rate, reference
                                    // ID, reference type and price decide between ignore and
                                    // update.
                                    ESDRecordPrice esdRecordProductPriceCache = tupleTempCachedRecord.Item2;

                                    // Key matches, now check all the other data that it matches to see if any cache updates and/or reassignment to cache is needed
                                    if ((esdRecordProductPrice.keyProductID == esdRecordProductPriceCache.keyProductID) &&
                                        (esdRecordProductPrice.keyPriceLevelID == esdRecordProductPriceCache.keyPriceLevelID) &&
                                        (esdRecordProductPrice.keySellUnitID == esdRecordProductPriceCache.keySellUnitID) &&
                                        (esdRecordProductPrice.taxRate == esdRecordProductPriceCache.taxRate) &&
                                        (esdRecordProductPrice.referenceID == esdRecordProductPriceCache.referenceID) &&
                                        (esdRecordProductPrice.referenceType == esdRecordProductPriceCache.referenceType) &&
                                        (esdRecordProductPrice.price == esdRecordProductPriceCache.price))
                                    {
                                        // data is the same, so mark as ignore and it will just show that record was checked and marked as updated.
                                        esdRecordProductPrice.drop = WebResultConstants.ESD_RECORD_OPERATION_IGNORE;
                                    }
                                    else
                                    {
                                        // data is different, so update cache to match export data and flag record as an update
                                        esdRecordProductPriceCache.drop = WebResultConstants.ESD_RECORD_OPERATION_UPDATE;
                                        esdRecordProductPrice.drop = WebResultConstants.ESD_RECORD_OPERATION_UPDATE;
                                        // Queues the cached row ID with the incoming values for
                                        // the UPDATE.
                                        listProductPriceLevelPriceCacheDBRecordsToUpdate.Add(new Tuple<int, ESDRecordPrice>(tupleTempCachedRecord.Item1, esdRecordProductPrice));
                                    }

                                    // remove processed record from dictionary
                                    dictionaryProductPriceLevelPriceCacheDBData.Remove(tupleTempCachedRecordKey);
                                }
                                else
                                {
                                    //no enough dictionary keys (i.e. mixing product ID with no pricelevel) means product isn't in cache dictionary, thus need to be inserted
                                    esdRecordProductPrice.drop = WebResultConstants.ESD_RECORD_OPERATION_INSERT;
                                    // Queued for insert and counted in recordsAdded.
                                    listProductPriceLevelPriceCacheDBRecordsToInsert.Add(esdRecordProductPrice);
                                }
                            }


                            // Cache product pricing transaction cache writes and database operations, delete, update and insert
                            // Prepare command for product insert records
                            adaptorCacheDBCommand.CommandText =
                                "INSERT INTO " + AdaptorCacheDBDefinitions.TABLE_ESDRecordProductPriceLevelPrice + " (" + AdaptorCacheDBDefinitions.FIELD_IS_UPDATED + "," + AdaptorCacheDBDefinitions.FIELD_KEY_PRODUCT_ID + "," + AdaptorCacheDBDefinitions.FIELD_KEY_PRICE_LEVEL_ID + "," + AdaptorCacheDBDefinitions.FIELD_KEY_PRODUCT_UNIT_ID + "," + AdaptorCacheDBDefinitions.FIELD_TAX_RATE + "," + AdaptorCacheDBDefinitions.FIELD_REFERENCE_ID + "," + AdaptorCacheDBDefinitions.FIELD_REFERENCE_TYPE + "," + AdaptorCacheDBDefinitions.FIELD_PRICE + ") VALUES('" + AdaptorCacheDBDefinitions.FIELDVALUE_Y + "',?,?,?,?,?,?,?)";


                            // Insert new product pricing records into cached database (loops through insert list)
                            foreach (ESDRecordPrice esdRecordProductPrice in listProductPriceLevelPriceCacheDBRecordsToInsert)
                            {
                                // Values follow the placeholder order product, price level, sell
                                // unit, tax rate, reference ID, reference type, price.
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param1", esdRecordProductPrice.keyProductID);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param2", esdRecordProductPrice.keyPriceLevelID);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param3", esdRecordProductPrice.keySellUnitID);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param4", esdRecordProductPrice.taxRate);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param5", esdRecordProductPrice.referenceID);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param6", esdRecordProductPrice.referenceType);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param7", esdRecordProductPrice.price);

                                // The statement is prepared on every row here, after its values
                                // are added.
                                adaptorCacheDBCommand.Prepare();
                                // One affected row is required; otherwise the throw rolls back the
                                // whole run.
                                if (adaptorCacheDBCommand.ExecuteNonQuery() == 1)
                                {
                                    listProductPriceLevelPriceExportRecords.Add(esdRecordProductPrice);
                                }
                                else throw new Exception("Unable to insert new records into the adaptor's cache database.");
                            }


                            // Prepare command for product update records
                            adaptorCacheDBCommand.CommandText =
                                "UPDATE " + AdaptorCacheDBDefinitions.TABLE_ESDRecordProductPriceLevelPrice + " SET " + AdaptorCacheDBDefinitions.FIELD_IS_UPDATED + "='" + AdaptorCacheDBDefinitions.FIELDVALUE_Y + "'," + AdaptorCacheDBDefinitions.FIELD_KEY_PRODUCT_ID + "=?," + AdaptorCacheDBDefinitions.FIELD_KEY_PRICE_LEVEL_ID + "=?," + AdaptorCacheDBDefinitions.FIELD_KEY_PRODUCT_UNIT_ID + "=?," + AdaptorCacheDBDefinitions.FIELD_TAX_RATE + "=?," + AdaptorCacheDBDefinitions.FIELD_REFERENCE_ID + "=?," + AdaptorCacheDBDefinitions.FIELD_REFERENCE_TYPE + "=?," + AdaptorCacheDBDefinitions.FIELD_PRICE + "=? WHERE ESDRecordProductPriceLevelPrice_id = ?";


                            // Update existing product pricing records into cached database (loops through update list)
                            foreach (Tuple<int, ESDRecordPrice> tupleUpdateRecord in listProductPriceLevelPriceCacheDBRecordsToUpdate)
                            {
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param1", tupleUpdateRecord.Item2.keyProductID);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param2", tupleUpdateRecord.Item2.keyPriceLevelID);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param3", tupleUpdateRecord.Item2.keySellUnitID);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param4", tupleUpdateRecord.Item2.taxRate);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param5", tupleUpdateRecord.Item2.referenceID);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param6", tupleUpdateRecord.Item2.referenceType);
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param7", tupleUpdateRecord.Item2.price);
                                // Row ID for the WHERE clause, after the seven values.
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param8", tupleUpdateRecord.Item1);

                                adaptorCacheDBCommand.Prepare();
                                // Anything other than one updated row throws.
                                if (adaptorCacheDBCommand.ExecuteNonQuery() == 1)
                                {
                                    listProductPriceLevelPriceExportRecords.Add(tupleUpdateRecord.Item2);
                                }
                                else throw new Exception("Unable to update existing records into the adaptor's cache database.");
                            }


                            // Prepare command for product delete records
                            adaptorCacheDBCommand.CommandText =
                                "DELETE FROM " + AdaptorCacheDBDefinitions.TABLE_ESDRecordProductPriceLevelPrice + " WHERE ESDRecordProductPriceLevelPrice_id = ?";
                            // Unmatched cached rows are deleted by row ID.
                            adaptorCacheDBCommand.Prepare();


                            // Delete existing product records into cached database (loops through delete list)
                            foreach (Tuple<int, ESDRecordPrice> tupleDeleteCachedRecord in dictionaryProductPriceLevelPriceCacheDBData.Values)
                            {
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param1", tupleDeleteCachedRecord.Item1);

                                adaptorCacheDBCommand.Prepare();
                                if (adaptorCacheDBCommand.ExecuteNonQuery() == 1)
                                {
                                    // Exported with the delete marker so the receiving side
                                    // removes the record.
                                    tupleDeleteCachedRecord.Item2.drop = WebResultConstants.ESD_RECORD_OPERATION_DELETE;
                                    listProductPriceLevelPriceExportRecords.Add(tupleDeleteCachedRecord.Item2);
                                }
                                else throw new Exception("Unable to delete existing records in the adaptor's cache database.");
                            }


                            // Change export data to incremental changes before sending embedded in ESDocument
                            esDocumentProductPrice.dataTransferMode = WebResultConstants.ESD_DATA_MODE_INCREMENT;
                            // Change list order is inserts, updates, then deletes; unchanged
                            // records are left out.
                            esDocumentProductPrice.dataRecords = listProductPriceLevelPriceExportRecords.ToArray();
                            esDocumentProductPrice.totalDataRecords = esDocumentProductPrice.dataRecords.Length;
                            recordsAdded = listProductPriceLevelPriceCacheDBRecordsToInsert.Count;
                            recordsModified = listProductPriceLevelPriceCacheDBRecordsToUpdate.Count;
                            // Each leftover cached entry was deleted, so this count equals the
                            // rows removed.
                            recordsRemoved = dictionaryProductPriceLevelPriceCacheDBData.Values.Count;
                        }
                        else cacheDBIsEmpty = true;
                    }
                    else //The adaptor is doing a full cache with base product data (new revision), i.e. clear all all product data and insert new base data
                    {

                        // Prepare clear data for adaptor with newly downloaded data
                        adaptorCacheDBCommand.CommandText = "DELETE FROM " + AdaptorCacheDBDefinitions.TABLE_ESDRecordProductPriceLevelPrice;
                        // Empties the price-level table inside the transaction; a later failure
                        // restores it on rollback.
                        adaptorCacheDBCommand.Prepare();
                        adaptorCacheDBCommand.ExecuteNonQuery();

                        // Forces the bulk insert below, and the document keeps its full record
                        // list.
                        cacheDBIsEmpty = true;
                    }

                }

                // Cache data transaction cache writes and database operations
                if (cacheDBIsEmpty && (webResult.resultStatus == WebResultConstants.RESULT_SUCCESS))
                {
                    // The cache is new or is being reset, thus add all records sent in export to cached database
                    // Prepare add to cache command
                    adaptorCacheDBCommand.CommandText =
                        "INSERT INTO " + AdaptorCacheDBDefinitions.TABLE_ESDRecordProductPriceLevelPrice + " (" + AdaptorCacheDBDefinitions.FIELD_IS_UPDATED +
                            "," + AdaptorCacheDBDefinitions.FIELD_KEY_PRODUCT_ID +
                            "," + AdaptorCacheDBDefinitions.FIELD_KEY_PRICE_LEVEL_ID +
                            "," + AdaptorCacheDBDefinitions.FIELD_KEY_PRODUCT_UNIT_ID +
                            "," + AdaptorCacheDBDefinitions.FIELD_TAX_RATE +
                            "," + AdaptorCacheDBDefinitions.FIELD_REFERENCE_ID +
                            "," + AdaptorCacheDBDefinitions.FIELD_REFERENCE_TYPE +
                            "," + AdaptorCacheDBDefinitions.FIELD_PRICE +
                        ") VALUES('" + AdaptorCacheDBDefinitions.FIELDVALUE_Y + "',?,?,?,?,?,?,?)";
                    // Bulk insert for a new or reset cache, writing each record with the updated
                    // flag Y.
                    adaptorCacheDBCommand.Prepare();


                    // Loop through all product data in order to insert into cached database
                    foreach (ESDRecordPrice esdRecordProductPrice in esDocumentProductPrice.dataRecords)
                    {
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param1", esdRecordProductPrice.keyProductID);
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param2", esdRecordProductPrice.keyPriceLevelID);
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param3", esdRecordProductPrice.keySellUnitID);
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param4", esdRecordProductPrice.taxRate);
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param5", esdRecordProductPrice.referenceID);
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param6", esdRecordProductPrice.referenceType);
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param7", esdRecordProductPrice.price);

                        // A failed insert sets the error and stops the loop; the transaction is
                        // rolled back at the end.
                        if (!(adaptorCacheDBCommand.ExecuteNonQuery() == 1))
                        {
                            webResult.resultStatus = WebResultConstants.RESULT_ERROR;
                            webResult.message = "An error occurred whilst trying to cache all the pricing records.";
                            break;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Exceptions, including the explicit throws, become an error result that triggers
                // the rollback.
                webResult.resultStatus = WebResultConstants.RESULT_ERROR;
                webResult.message = "An error occurred whilst trying to process the cached pricing records. Error: " + exc.Message;
            }


            // Try committing changes to database and close database
            if (adaptorCacheDBTransaction != null)
            {
                try
                {
                    // Commits only on success; any other status rolls back everything this run
                    // wrote.
                    if (webResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                    {
                        adaptorCacheDBTransaction.Commit();
                    }
                    else
                    {
                        adaptorCacheDBTransaction.Rollback();
                    }
                }
                catch (Exception exc1)
                {
                    // A failed commit or rollback turns the result into an error.
                    webResult.resultStatus = WebResultConstants.RESULT_ERROR;
                    webResult.message = "An error occurred whilst trying to saving changes to adaptor's database cache. Error: " + exc1.Message;
                }
                finally
                {
                    if (adaptorCacheDBConnection != null) adaptorCacheDBConnection.Close();
                }
            }
            // The rewrite at the end of the diff branch runs before the commit, so a failed commit
            // still returns the change list, together with an error status.
            esDocumentProductPriceChanged = esDocumentProductPrice;
            return webResult;
        }






        /// <summary>
        /// Sets the updated flag to Y on cached image rows that match each given image's image ID
        /// and owning key, all in one transaction. The document type picks the owning column and
        /// table: product, category or category tree. Any other type returns the starting error
        /// result, with an empty message, without touching the database.
        /// </summary>
        public static WebResult markUpdatedImageRecordsInCache(int connectorAdaptorID, int ecommerceSystemID, List<ESDRecordImage> esdRecordImages, int ESDocumentTypeID)
        {
            SQLiteConnection adaptorCacheDBConnection = null;
            SQLiteCommand adaptorCacheDBCommand = null;
            SQLiteTransaction adaptorCacheDBTransaction = null;
            string cacheLinkField = "";
            string cacheTableName = "";
            // Starts as an error, so the default switch branch returns a failure.
            WebResult webResult = new WebResult(WebResultConstants.RESULT_ERROR, "");

            switch (ESDocumentTypeID)
            {
                case (int)AdaptorDataMappingRoute.DataMappingRecordType.PRODUCT_IMAGE: //Product Image
                    cacheLinkField = AdaptorCacheDBDefinitions.FIELD_KEY_PRODUCT_ID;
                    cacheTableName = AdaptorCacheDBDefinitions.TABLE_ESD_PRODUCT_IMAGE;
                    break;


                case WebResultConstants.ESD_RESULT_TYPE_CATEGORY_IMAGE: //Category Image
                    cacheLinkField = AdaptorCacheDBDefinitions.FIELD_KEY_CATEGORY_ID;
                    cacheTableName = AdaptorCacheDBDefinitions.TABLE_ESD_CATEGORY_IMAGE;
                    break;


                case WebResultConstants.ESD_RESULT_TYPE_CATEGORY_TREE_IMAGE: //Category Tree Image
                    cacheLinkField = AdaptorCacheDBDefinitions.FIELD_KEY_CATEGORY_TREE_ID;
                    cacheTableName = AdaptorCacheDBDefinitions.TABLE_ESD_CATEGORY_TREE_IMAGE;
                    break;


                default:
                    // Returns before any connection is opened, so nothing needs closing.
                    return webResult;
            }

            try
            {
                // Staring database and connection and transaction objects
                webResult = openAdaptorCacheDatabaseTransaction(connectorAdaptorID, ecommerceSystemID, out adaptorCacheDBConnection, out adaptorCacheDBCommand, out adaptorCacheDBTransaction);
                if (webResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                {
                    // Mark each matching cached image record as updated
                    adaptorCacheDBCommand.CommandText = "UPDATE " + cacheTableName + " SET IsUpdated='Y' WHERE " + AdaptorCacheDBDefinitions.FIELD_KEY_IMAGE_ID + " = ? AND " + cacheLinkField + " = ?";

                    // One UPDATE per image, reusing the command text. IDs are trimmed so they
                    // match the trimmed values cacheImageRecord stores.
                    foreach (ESDRecordImage esdRecordImage in esdRecordImages)
                    {
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param1", esdRecordImage.keyImageID.Trim());
                        // Picks the owning ID the same way as the switch above, so the second
                        // placeholder matches the chosen link column.
                        switch (ESDocumentTypeID)
                        {
                            case (int)AdaptorDataMappingRoute.DataMappingRecordType.PRODUCT_IMAGE:
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param2", esdRecordImage.keyProductID.Trim()); //Product Image
                                break;


                            case WebResultConstants.ESD_RESULT_TYPE_CATEGORY_IMAGE:
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param2", esdRecordImage.keyCategoryID.Trim()); //Category Image
                                break;


                            case WebResultConstants.ESD_RESULT_TYPE_CATEGORY_TREE_IMAGE:
                                adaptorCacheDBCommand.Parameters.AddWithValue("@param2", esdRecordImage.keyCategoryTreeID.Trim()); //Category Tree Image
                                break;
                        }

                        adaptorCacheDBCommand.Prepare();
                        // The affected count is not checked, so an image with no cached row is
                        // left unmarked without an error.
                        adaptorCacheDBCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception during the updates turns the result into an error and causes the
                // rollback below.
                webResult.resultStatus = WebResultConstants.RESULT_ERROR;
                webResult.message = "An error occurred whilst trying to process the cache image record. Error: " + exc.Message;
            }

            // Try committing changes to database and close database
            if (adaptorCacheDBTransaction != null)
            {
                try
                {
                    // Commits the updates only on success.
                    if (webResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                    {
                        adaptorCacheDBTransaction.Commit();
                    }
                    else
                    {
                        adaptorCacheDBTransaction.Rollback();
                    }
                }
                catch (Exception exc1)
                {
                    // A failed commit or rollback overrides the result.
                    webResult.resultStatus = WebResultConstants.RESULT_ERROR;
                    webResult.message = "An error occurred whilst trying to save changes to adaptor's database cache. Error: " + exc1.Message;
                }
                finally
                {
                    // Closed in every case once a transaction was opened.
                    if (adaptorCacheDBConnection != null) adaptorCacheDBConnection.Close();
                }
            }

            return webResult;
        }






        /// <summary>
        /// Returns true only when the cached row for this image and owner holds exactly the
        /// record's path, title, description, ordering and primary flag, plus the given checksum,
        /// and is flagged updated. Null values on the record are compared as an empty string, or as
        /// N for the primary flag, which is how cacheImageRecord stores them. imageBytes is not
        /// read.
        /// </summary>
        public static bool doesImageRecordMatchCache(int connectorAdaptorID, int ecommerceSystemID, byte[] imageBytes, ESDRecordImage esdRecordImage, int ESDocumentTypeID, string imageFileCheckSum)
        {
            bool result = false;
            string cacheLinkField = "";
            // Trimmed owner ID, used both in the lookup and in the comparison with the stored
            // value.
            string cacheLinkFieldKeyValue = "";
            string cacheTableName = "";

            switch (ESDocumentTypeID)
            {
                case (int)AdaptorDataMappingRoute.DataMappingRecordType.PRODUCT_IMAGE: //Product Image
                    cacheLinkField = AdaptorCacheDBDefinitions.FIELD_KEY_PRODUCT_ID;
                    cacheLinkFieldKeyValue = esdRecordImage.keyProductID.Trim();
                    cacheTableName = AdaptorCacheDBDefinitions.TABLE_ESD_PRODUCT_IMAGE;
                    break;


                case WebResultConstants.ESD_RESULT_TYPE_CATEGORY_IMAGE: //Category Image
                    cacheLinkField = AdaptorCacheDBDefinitions.FIELD_KEY_CATEGORY_ID;
                    cacheLinkFieldKeyValue = esdRecordImage.keyCategoryID.Trim();
                    cacheTableName = AdaptorCacheDBDefinitions.TABLE_ESD_CATEGORY_IMAGE;
                    break;


                case WebResultConstants.ESD_RESULT_TYPE_CATEGORY_TREE_IMAGE: //Category Tree Image
                    cacheLinkField = AdaptorCacheDBDefinitions.FIELD_KEY_CATEGORY_TREE_ID;
                    cacheLinkFieldKeyValue = esdRecordImage.keyCategoryTreeID.Trim();
                    cacheTableName = AdaptorCacheDBDefinitions.TABLE_ESD_CATEGORY_TREE_IMAGE;
                    break;
            }


            // Check if cache has product data and get the data
            dbResult dbResult = LocalDatabaseConnector.executeQuery("SELECT " + AdaptorCacheDBDefinitions.FIELD_KEY_IMAGE_ID
                + ", " + cacheLinkField
                + ", " + AdaptorCacheDBDefinitions.FIELD_IMAGE_FULL_FILE_PATH
                + ", " + AdaptorCacheDBDefinitions.FIELD_TITLE
                + ", " + AdaptorCacheDBDefinitions.FIELD_DESCRIPTION
                + ", " + AdaptorCacheDBDefinitions.FIELD_ORDERING
                + ", " + AdaptorCacheDBDefinitions.FIELD_IS_PRIMARY
                + ", " + AdaptorCacheDBDefinitions.FIELD_FILE_CHECKSUM_ID
                + ", " + AdaptorCacheDBDefinitions.FIELD_IS_UPDATED
                + " FROM " + cacheTableName + " WHERE " + AdaptorCacheDBDefinitions.FIELD_KEY_IMAGE_ID + " = '" + esdRecordImage.keyImageID.Trim().Replace("'", "''") + "'" + " AND " + cacheLinkField + " = '" + cacheLinkFieldKeyValue.Replace("'", "''") + "'", LocalDatabaseConnector.LOCALDBADAPTORCACHEFOLDERPATH + connectorAdaptorID.ToString() + "-" + ecommerceSystemID.ToString() + LocalDatabaseConnector.LOCALDBADAPTORCACHESUFFIXNAME);
            // The query runs through LocalDatabaseConnector rather than a transaction, and single
            // quotes in the IDs are doubled so they stay inside the string literals. Only the
            // first returned row is compared. Example: a record with a null title matches a cached
            // title of "" but not one of "Logo".
            if ((dbResult.resultSet.Rows.Count > 0) &&
                (dbResult.resultSet.Rows[0][0].ToString() == esdRecordImage.keyImageID.Trim()) &&
                (dbResult.resultSet.Rows[0][1].ToString() == cacheLinkFieldKeyValue) &&
                (dbResult.resultSet.Rows[0][2].ToString() == ((esdRecordImage.imageFullFilePath != null) ? esdRecordImage.imageFullFilePath : "")) &&
                (dbResult.resultSet.Rows[0][3].ToString() == ((esdRecordImage.title != null) ? esdRecordImage.title : "")) &&
                (dbResult.resultSet.Rows[0][4].ToString() == ((esdRecordImage.description != null) ? esdRecordImage.description : "")) &&
                (Convert.ToInt32(dbResult.resultSet.Rows[0][5]) == (esdRecordImage.ordering)) &&
                (dbResult.resultSet.Rows[0][6].ToString() == ((esdRecordImage.isPrimary != null) ? esdRecordImage.isPrimary : AdaptorCacheDBDefinitions.FIELDVALUE_N)) &&
                (dbResult.resultSet.Rows[0][7].ToString() == imageFileCheckSum) &&
                (dbResult.resultSet.Rows[0][8].ToString() == AdaptorCacheDBDefinitions.FIELDVALUE_Y)
                )
            {
                // Every field matched, including the updated flag Y, so the cached row reflects
                // this image.
                result = true;
            }

            return result;
        }




        /// <summary>
        /// Inserts or updates one image's cached row, keyed by trimmed image ID and owner ID. It
        /// stores the record's fields, the given checksum, and an updated flag of Y or N taken from
        /// markRecordAsUpdated. The lookup, the write and the commit share one transaction.
        /// </summary>
        public static WebResult cacheImageRecord(int connectorAdaptorID, int ecommerceSystemID, ESDRecordImage esdRecordImage, int ESDocumentTypeID, string imageFileCheckSum, bool markRecordAsUpdated)
        {
            SQLiteConnection adaptorCacheDBConnection = null;
            SQLiteCommand adaptorCacheDBCommand = null;
            SQLiteTransaction adaptorCacheDBTransaction = null;
            string cacheLinkField = "";
            string cacheLinkFieldKeyValue = "";
            string cacheTableName = "";
            // Row ID column name of the chosen image table.
            string cacheRecordIdFiled = "";
            WebResult webResult = new WebResult(WebResultConstants.RESULT_ERROR, "");
            // Stays 0 when no cached row exists, which selects the insert path.
            int recordID = 0;

            switch (ESDocumentTypeID)
            {
                case (int)AdaptorDataMappingRoute.DataMappingRecordType.PRODUCT_IMAGE: //Product Image
                    cacheLinkField = AdaptorCacheDBDefinitions.FIELD_KEY_PRODUCT_ID;
                    cacheLinkFieldKeyValue = esdRecordImage.keyProductID.Trim();
                    cacheTableName = AdaptorCacheDBDefinitions.TABLE_ESD_PRODUCT_IMAGE;
                    cacheRecordIdFiled = AdaptorCacheDBDefinitions.FIELD_ESDRECORDPRODUCTIMAGE_ID;
                    break;


                case WebResultConstants.ESD_RESULT_TYPE_CATEGORY_IMAGE: //Category Image
                    cacheLinkField = AdaptorCacheDBDefinitions.FIELD_KEY_CATEGORY_ID;
                    cacheLinkFieldKeyValue = esdRecordImage.keyCategoryID.Trim();
                    cacheTableName = AdaptorCacheDBDefinitions.TABLE_ESD_CATEGORY_IMAGE;
                    cacheRecordIdFiled = AdaptorCacheDBDefinitions.FIELD_ESDRECORDCATEGORYIMAGE_ID;
                    break;


                case WebResultConstants.ESD_RESULT_TYPE_CATEGORY_TREE_IMAGE: //Category Tree Image
                    cacheLinkField = AdaptorCacheDBDefinitions.FIELD_KEY_CATEGORY_TREE_ID;
                    cacheLinkFieldKeyValue = esdRecordImage.keyCategoryTreeID.Trim();
                    cacheTableName = AdaptorCacheDBDefinitions.TABLE_ESD_CATEGORY_TREE_IMAGE;
                    cacheRecordIdFiled = AdaptorCacheDBDefinitions.FIELD_ESDRECORDCATEGORYTREEIMAGE_ID;
                    break;
            }


            try
            {
                // Staring database and connection and transaction objects
                webResult = openAdaptorCacheDatabaseTransaction(connectorAdaptorID, ecommerceSystemID, out adaptorCacheDBConnection, out adaptorCacheDBCommand, out adaptorCacheDBTransaction);
                if (webResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                {
                    // Check if cache has product data and get the data
                    adaptorCacheDBCommand.CommandText = "SELECT " + cacheRecordIdFiled + " FROM " + cacheTableName + " WHERE " + AdaptorCacheDBDefinitions.FIELD_KEY_IMAGE_ID + " = '" + esdRecordImage.keyImageID.Trim().Replace("'", "''") + "'" + " AND " + cacheLinkField + " = '" + cacheLinkFieldKeyValue.Replace("'", "''") + "'";
                    // If several rows match, the loop keeps the last row ID read.
                    SQLiteDataReader sqlite_datareader = adaptorCacheDBCommand.ExecuteReader();
                    while (sqlite_datareader.Read())
                    {
                        recordID = sqlite_datareader.GetInt32(0);
                    }

                    // Closed before the command text is replaced for the write.
                    sqlite_datareader.Close();

                    // A value of 0 or below means the lookup found nothing, so a new row is
                    // inserted.
                    if (recordID <= 0)
                    {
                        //INSERT NEW RECORD
                        // Prepare add to cache command for product image
                        adaptorCacheDBCommand.CommandText =
                            "INSERT INTO " + cacheTableName +
                            " (" + AdaptorCacheDBDefinitions.FIELD_IS_UPDATED +
                            "," + AdaptorCacheDBDefinitions.FIELD_KEY_IMAGE_ID +
                            "," + cacheLinkField +
                            "," + AdaptorCacheDBDefinitions.FIELD_IMAGE_FULL_FILE_PATH +
                            "," + AdaptorCacheDBDefinitions.FIELD_TITLE +
                            "," + AdaptorCacheDBDefinitions.FIELD_DESCRIPTION +
                            "," + AdaptorCacheDBDefinitions.FIELD_ORDERING +
                            "," + AdaptorCacheDBDefinitions.FIELD_IS_PRIMARY +
                            "," + AdaptorCacheDBDefinitions.FIELD_FILE_CHECKSUM_ID +
                        ") VALUES(?,?,?,?,?,?,?,?,?)";
                        // Values are added in the column order of the insert. Null text fields
                        // become empty strings and a null primary flag becomes N, matching what
                        // doesImageRecordMatchCache compares against.
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param1", (markRecordAsUpdated)? AdaptorCacheDBDefinitions.FIELDVALUE_Y:AdaptorCacheDBDefinitions.FIELDVALUE_N);
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param2", esdRecordImage.keyImageID.Trim());
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param3", cacheLinkFieldKeyValue.Trim());
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param4", ((esdRecordImage.imageFullFilePath != null) ? esdRecordImage.imageFullFilePath : ""));
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param5", ((esdRecordImage.title != null) ? esdRecordImage.title : ""));
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param6", ((esdRecordImage.description != null) ? esdRecordImage.description : ""));
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param7", (esdRecordImage.ordering));
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param8", ((esdRecordImage.isPrimary != null) ? esdRecordImage.isPrimary : AdaptorCacheDBDefinitions.FIELDVALUE_N));
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param9", imageFileCheckSum);

                        adaptorCacheDBCommand.Prepare();
                        // One inserted row is required; otherwise the throw leads to a rollback.
                        if (adaptorCacheDBCommand.ExecuteNonQuery() == 1)
                        {
                        }
                        else throw new Exception("Unable to insert new records into the adaptor's cache database.");
                    }
                    else
                    {
                        // UPDATE EXISTING RECORD
                        // Prepare add to cache command for product record
                        adaptorCacheDBCommand.CommandText =
                            "UPDATE " + cacheTableName + " SET " + AdaptorCacheDBDefinitions.FIELD_IS_UPDATED + "=?," +
                            AdaptorCacheDBDefinitions.FIELD_KEY_IMAGE_ID + "=?," +
                            cacheLinkField + "=?," +
                            AdaptorCacheDBDefinitions.FIELD_IMAGE_FULL_FILE_PATH + "=?," +
                            AdaptorCacheDBDefinitions.FIELD_TITLE + "=?," +
                            AdaptorCacheDBDefinitions.FIELD_DESCRIPTION + "=?," +
                            AdaptorCacheDBDefinitions.FIELD_ORDERING + "=?," +
                            AdaptorCacheDBDefinitions.FIELD_IS_PRIMARY + "=?," +
                            AdaptorCacheDBDefinitions.FIELD_FILE_CHECKSUM_ID + "=?" + 
                            " WHERE " + cacheRecordIdFiled + " = ?";
                        // Same values as the insert, with the found row ID added as the tenth
                        // parameter for the WHERE clause.
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param1", (markRecordAsUpdated) ? AdaptorCacheDBDefinitions.FIELDVALUE_Y : AdaptorCacheDBDefinitions.FIELDVALUE_N);
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param2", esdRecordImage.keyImageID.Trim());
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param3", cacheLinkFieldKeyValue.Trim());
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param4", ((esdRecordImage.imageFullFilePath != null) ? esdRecordImage.imageFullFilePath : ""));
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param5", ((esdRecordImage.title != null) ? esdRecordImage.title : ""));
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param6", ((esdRecordImage.description != null) ? esdRecordImage.description : ""));
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param7", (esdRecordImage.ordering));
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param8", ((esdRecordImage.isPrimary != null) ? esdRecordImage.isPrimary : AdaptorCacheDBDefinitions.FIELDVALUE_N));
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param9", imageFileCheckSum);
                        // Row ID found by the lookup above.
                        adaptorCacheDBCommand.Parameters.AddWithValue("@param10", recordID);

                        adaptorCacheDBCommand.Prepare();
                        // Anything other than one updated row throws and rolls back.
                        if (adaptorCacheDBCommand.ExecuteNonQuery() == 1)
                        {
                        }
                        else throw new Exception("Unable to update existing records into the adaptor's cache database.");
                    }
                }
            }
            catch (Exception exc)
            {
                // The exception becomes an error result, which triggers the rollback below.
                webResult.resultStatus = WebResultConstants.RESULT_ERROR;
                webResult.message = "An error occurred whilst trying to process the cache image record. Error: " + exc.Message;
            }

            // Try committing changes to database and close database
            if (adaptorCacheDBTransaction != null)
            {
                try
                {
                    // Commits only on success.
                    if (webResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                    {
                        adaptorCacheDBTransaction.Commit();
                    }
                    else
                    {
                        adaptorCacheDBTransaction.Rollback();
                    }
                }
                catch (Exception exc1)
                {
                    // A failed commit or rollback overrides the result.
                    webResult.resultStatus = WebResultConstants.RESULT_ERROR;
                    webResult.message = "An error occurred whilst trying to save changes to adaptor's database cache. Error: " + exc1.Message;
                }
                finally
                {
                    if (adaptorCacheDBConnection != null) adaptorCacheDBConnection.Close();
                }
            }

            return webResult;
        }







        /// <summary>
        /// Reads the clean flag for one document type from the cache-status table and returns it in
        /// isClean. Success requires exactly one status row; none or several leave isClean at N and
        /// return an error that includes the query message.
        /// </summary>
        public static WebResult getAdaptorESDocumentCacheRecord(int connectorAdaptorID, int ecommerceSystemID, int eSDocumentTypeID, out string isClean)
        {
            WebResult webResult = new WebResult(WebResultConstants.RESULT_ERROR, "");
            // Defaults to N, so a caller reading the flag after a failure still treats the cache
            // as not clean and takes the full-reset path.
            isClean = AdaptorCacheDBDefinitions.FIELDVALUE_N;

            // get record from the DB to see if cache is set to clean
            dbResult dbResult = LocalDatabaseConnector.executeQuery("SELECT " + AdaptorCacheDBDefinitions.FIELD_IS_CLEAN +
                " FROM " + AdaptorCacheDBDefinitions.TABLE_ES_DOCUMENT_CACHE + 
                " WHERE " + AdaptorCacheDBDefinitions.FIELD_ESDOCUMENT_TYPE_ID + " = " + eSDocumentTypeID.ToString(), LocalDatabaseConnector.LOCALDBADAPTORCACHEFOLDERPATH + connectorAdaptorID.ToString() + "-" + ecommerceSystemID.ToString() + LocalDatabaseConnector.LOCALDBADAPTORCACHESUFFIXNAME);
            // Exactly one row is required; zero means no status record exists for the type.
            if (dbResult.result && dbResult.resultSet.Rows.Count == 1)
            {
                // The stored text is returned without checking it; the pricing methods compare it
                // with the Y constant.
                isClean = dbResult.resultSet.Rows[0][0].ToString();
                webResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            else
            {
                webResult.message = "Unable to obtain the cache status of the data export. Error: No cache record exists or " + dbResult.message;
            }

            return webResult;
        }




        /// <summary>
        /// Writes the clean flag for one document type. Any value other than the Y constant is
        /// stored as N, so only those two constants reach the statement text. It succeeds only when
        /// exactly one status row is updated, so a type with no status row reports an error.
        /// </summary>
        public static WebResult setAdaptorESDocumentCacheIsClean(int connectorAdaptorID, int ecommerceSystemID, int eSDocumentTypeID, string isClean)
        {
            WebResult webResult = new WebResult(WebResultConstants.RESULT_ERROR, "");
            // Normalizes the value, so null or any unexpected text is stored as N.
            if (isClean == AdaptorCacheDBDefinitions.FIELDVALUE_Y)
            {
                isClean = AdaptorCacheDBDefinitions.FIELDVALUE_Y;
            }
            else
            {
                isClean = AdaptorCacheDBDefinitions.FIELDVALUE_N;
            }

            // get record from the DB to see if cache is set to clean
            dbResult dbResult = LocalDatabaseConnector.executeNonQuery("UPDATE " + AdaptorCacheDBDefinitions.TABLE_ES_DOCUMENT_CACHE + " SET " +  AdaptorCacheDBDefinitions.FIELD_IS_CLEAN + "='" + isClean + "'" + " WHERE " + AdaptorCacheDBDefinitions.FIELD_ESDOCUMENT_TYPE_ID + " = " + eSDocumentTypeID.ToString(), LocalDatabaseConnector.LOCALDBADAPTORCACHEFOLDERPATH + connectorAdaptorID.ToString() + "-" + ecommerceSystemID.ToString() + LocalDatabaseConnector.LOCALDBADAPTORCACHESUFFIXNAME);
            // Success needs exactly one updated row; zero means the type has no status row.
            if (dbResult.rowsAffected == 1)
            {
                webResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            else
            {
                webResult.message = "Unable to set the cache status of the data export. Error: " + dbResult.message;
            }

            return webResult;
        }




        /// <summary>
        /// Makes sure a usable cache file exists for the adaptor and system pair. A file is kept
        /// only if its cache-status table can be read and has at least one row; otherwise it is
        /// deleted and replaced by a copy of the template. The result is an error only when the
        /// template is missing or a file operation throws.
        /// </summary>
        public static WebResult checkCreateAdaptorCacheDatabase(int connectorAdaptorID, int ecommerceSystemID)
        {
            // Defaults to success, so a file that passes the check returns success without
            // changes.
            WebResult webResult = new WebResult(WebResultConstants.RESULT_SUCCESS, "");

            try
            {
                bool cacheChecksOut = false;
                // Path is the folder, adaptor ID, a hyphen, system ID, then the suffix; adaptor 3
                // and system 7 give folder + "3-7" + suffix.
                string cacheFilePath = LocalDatabaseConnector.LOCALDBADAPTORCACHEFOLDERPATH + connectorAdaptorID.ToString() + "-" + ecommerceSystemID.ToString() + LocalDatabaseConnector.LOCALDBADAPTORCACHESUFFIXNAME;

                //Check does document cache exist
                if (File.Exists(cacheFilePath))
                {
                    // attempt to see if database works (i.e. see if it's corrupted)
                    dbResult dbResult = LocalDatabaseConnector.executeQuery("SELECT " + AdaptorCacheDBDefinitions.FIELD_IS_CLEAN + " FROM " + AdaptorCacheDBDefinitions.TABLE_ES_DOCUMENT_CACHE, cacheFilePath);
                    // A readable file with an empty status table also fails this check and is
                    // deleted, since getAdaptorESDocumentCacheRecord fails without a status row.
                    if (dbResult.result && dbResult.resultSet.Rows.Count > 0)
                    {
                        cacheChecksOut = true;
                    }
                    else File.Delete(cacheFilePath);
                }

                // Reached for a missing file and for one just deleted.
                if (!cacheChecksOut)
                {
                    // Copy cache database template file to replace old cache file due to wanting to restart cache
                    //Check if template file exists
                    if (File.Exists(LocalDatabaseConnector.LOCALDBADAPTORCACHETEMPLATEFOLDERPATH + LocalDatabaseConnector.LOCALDBADAPTORCACHETEMPLATEFILENAME))
                    {
                        // Overwrite is true, so any file still at the path is replaced.
                        File.Copy(LocalDatabaseConnector.LOCALDBADAPTORCACHETEMPLATEFOLDERPATH + LocalDatabaseConnector.LOCALDBADAPTORCACHETEMPLATEFILENAME, cacheFilePath, true);
                    }
                    else
                    {
                        // Without the template no cache can be created, so the open that depends
                        // on this check does not happen.
                        webResult.resultStatus = WebResultConstants.RESULT_ERROR;
                        webResult.message = "Unable to find the cache database template to create a cache for the adaptor.";
                    }
                }
            }
            catch (Exception exc)
            {
                // A failed delete, copy or query that throws becomes an error result.
                webResult.resultStatus = WebResultConstants.RESULT_ERROR;
                webResult.message = "An error occurred whilst trying to check the cache database of the adaptor Error: " + exc.Message;
            }

            return webResult;
        }


        /// <summary>
        /// Validates the cache file, then opens it and begins a transaction, returning the
        /// connection, a command bound to that transaction, and the transaction itself. The caller
        /// must commit or roll back and close the connection. On failure the out values stay null
        /// except those created before an exception.
        /// </summary>
        private static WebResult openAdaptorCacheDatabaseTransaction(int connectorAdaptorID, int ecommerceSystemID, out SQLiteConnection adaptorCacheDBConnection, out SQLiteCommand adaptorCacheDBCommand, out SQLiteTransaction adaptorCacheDBTransaction)
        {
            // Default error message, used if an exception occurs before any status is set.
            WebResult webResult = new WebResult(WebResultConstants.RESULT_ERROR, "An error occurred whilst trying to open the cache database of the adaptor.");
            // Out parameters must be assigned before any return, so they start as null.
            adaptorCacheDBConnection = null;
            adaptorCacheDBCommand = null;
            adaptorCacheDBTransaction = null;

            try
            {
                // make sure we have a valid database to work with (i.e. not corrupted or missing)
                WebResult dataExportResult = checkCreateAdaptorCacheDatabase(connectorAdaptorID, ecommerceSystemID);
                // The file is opened only after it has been checked or recreated.
                if (dataExportResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                {
                    adaptorCacheDBConnection = new SQLiteConnection(@"Data Source=" + LocalDatabaseConnector.LOCALDBADAPTORCACHEFOLDERPATH + connectorAdaptorID.ToString() + "-" + ecommerceSystemID.ToString() + LocalDatabaseConnector.LOCALDBADAPTORCACHESUFFIXNAME);
                    adaptorCacheDBConnection.Open();
                    // Statements issued through the command run inside this transaction until the
                    // caller commits or rolls back.
                    adaptorCacheDBTransaction = adaptorCacheDBConnection.BeginTransaction();
                    adaptorCacheDBCommand = new SQLiteCommand(adaptorCacheDBConnection);
                    // Binding the command to the transaction keeps every statement issued through
                    // it in the same unit of work.
                    adaptorCacheDBCommand.Transaction = adaptorCacheDBTransaction;
                    webResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                }
                else
                {
                    // Passes on the check's status and message, such as a missing template.
                    webResult.resultStatus = dataExportResult.resultStatus;
                    webResult.message = dataExportResult.message;
                }
            }
            catch (Exception exc)
            {
                // A failure to open or begin returns an error with the exception message.
                webResult.resultStatus = WebResultConstants.RESULT_ERROR;
                webResult.message = "An error occurred whilst trying to open the cache database of the adaptor. Error: " + exc.Message;
            }

            return webResult;
        }
    }
}
