/*
 * Builds location, location-contact and related documents by running each mapping's prebuilt query
 * against a SQL Server data source. getLocations reads in three stages. It first groups stock rows
 * by location ID. It then gets attribute rows from getLocationAttributeRecords, keyed by
 * upper-cased location ID. Last, it reads the location rows and attaches both lookups to each one.
 * A failure in the stock or attribute stage clears okToRun and skips the later stages. Every
 * reader copies a field only when the mapping's exportFieldMap holds it and the row's value is not
 * DBNull, and it finds the column through getDataMappingFieldAlias.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;

namespace AdaptorGeneric1 {
  public partial class AdaptorDataSourceTypeMSSQLServer {
    // Locations ----------------------------------------------------------------
    public static ESDocumentLocation getLocations(AdaptorGeneric1 adaptor, AdaptorDataMapping locationExport, AdaptorDataMapping locationProductExport, AdaptorDataMapping locationAttributeExport) {
      // The document starts out as an unknown-error result and only becomes a success at the end
      // when dataReturned is true, so every path that does not finish the location query keeps an
      // error status and whichever message was set last.
      ESDocumentLocation result = new ESDocumentLocation(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
      List<ESDRecordLocation> locationRecords = new List<ESDRecordLocation>();
      // The same variable is reassigned to a new record for each location row, so no state carries
      // over between rows.
      ESDRecordLocation location = null;
      // Stock rows are grouped under the trimmed location ID exactly as read. The lookup at the
      // end uses the default case-sensitive comparer, so stock only attaches to a location whose
      // ID matches in case too.
      Dictionary<String, List<ESDRecordStockQuantity>> productRecords = new Dictionary<string, List<ESDRecordStockQuantity>>();
      Dictionary<String, List<String>> locationCategoriesLookup = new Dictionary<string, List<string>>();
      // Filled by getLocationAttributeRecords with upper-cased keys. It stays empty when no
      // attribute mapping qualifies, so locations then get no attributes.
      Dictionary<String, List<ESDRecordAttributeValue>> attributeRecords = new Dictionary<string, List<ESDRecordAttributeValue>>();
      // Shared by two stages: the attribute helper sets it through its out parameter, and then it
      // is reset before the location query. Only the location query decides final success.
      bool dataReturned = false;
      Dictionary<String, String> configs = new Dictionary<string, string>();
      // Cleared by a failure in the stock or attribute stage, so the location query never runs and
      // the result keeps that stage's error.
      bool okToRun = true;

      try {
        // Setup the connection
        // Get the product/location stock records
        if (locationProductExport != null && locationProductExport.adaptorDataSource != null && locationProductExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && locationProductExport.exportFieldMap.ContainsKey("keyLocationID") && locationProductExport.exportFieldMap.ContainsKey("keyProductID")) {
          // The stock stage is optional: it runs only when a mapping is supplied, its source is
          // SQL Server, and both key fields are mapped. Otherwise locations are exported without
          // productStock.
          AdaptorDataSourceMSSQLServer thisDataSource = (AdaptorDataSourceMSSQLServer)locationProductExport.adaptorDataSource;
          // SQL Server authentication is built from the data source's location, database name,
          // user and password. The same four settings are used by every reader in this class.
          SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
          builder.DataSource = thisDataSource.dataSourceLocation;
          builder.InitialCatalog = thisDataSource.dataSourceName;
          builder.UserID = thisDataSource.dataSourceUserName;
          builder.Password = thisDataSource.dataSourceUserPassword;

          // Get data from the source
          SqlConnection connection = new SqlConnection(builder.ConnectionString);
          // Opening happens outside the inner try, so a connection failure goes to the outer catch
          // and is reported as a configuration error. The attribute and location stages are then
          // skipped.
          connection.Open();
          // The inner catch turns query or read errors into a data-processing error and stops
          // later stages. Execution still continues to the Close and config entry below.
          try {
            // Prepare the command
            SqlCommand command = new SqlCommand(locationProductExport.builtDataQuery, connection);

            SqlDataReader reader = command.ExecuteReader();

            while (reader.Read()) {
              // A row is skipped when either key is DBNull. The check below also skips keys that
              // are blank after trimming, so a stock row always has a usable location and product
              // ID.
              if (reader[locationProductExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value && reader[locationProductExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value) {
                String thisKeyLocationID = reader[locationProductExport.getDataMappingFieldAlias("keyLocationID")].ToString().Trim();
                String thisKeyProductID = reader[locationProductExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();

                if (!String.IsNullOrWhiteSpace(thisKeyLocationID) && !String.IsNullOrWhiteSpace(thisKeyProductID)) {
                  ESDRecordStockQuantity thisProduct = new ESDRecordStockQuantity();
                  thisProduct.keyProductID = thisKeyProductID;

                  // Attempt to add the quantity available
                  if (locationProductExport.exportFieldMap.ContainsKey("qtyAvailable") && reader[locationProductExport.getDataMappingFieldAlias("qtyAvailable")] != DBNull.Value) {
                    try {
                      thisProduct.qtyAvailable = Convert.ToDecimal(reader[locationProductExport.getDataMappingFieldAlias("qtyAvailable")]);
                    }
                    catch (Exception) {
                      thisProduct.qtyAvailable = 0.00m;
                    }
                  }

                  List<ESDRecordStockQuantity> products;
                  // Groups rows by location. For example, rows (L1,P1), (L1,P2), (L2,P1) give L1 →
                  // [P1,P2] and L2 → [P1]. A repeated product under one location is kept twice.
                  if (productRecords.TryGetValue(thisKeyLocationID, out products)) {
                    products.Add(thisProduct);
                  }
                  else {
                    productRecords.Add(thisKeyLocationID, new List<ESDRecordStockQuantity>() { thisProduct });
                  }
                }
              }
            }

            reader.Close();
          }
          catch (Exception exceptionStock) {
            result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location", 4, exceptionStock.Message, DATA_SOURCE_INTERNAL_NAME);
            result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
            okToRun = false;
          }

          connection.Close();
          // The stock column list is recorded even when the stock query failed, because this
          // follows the catch. It does not matter then, since failure leaves dataReturned false
          // and configs is never attached.
          configs.Add("dataFieldsLocationStock", generateColumnList(locationProductExport.exportFieldMap));
        }

        // The attribute stage needs the stock stage to have succeeded or been skipped, a SQL
        // Server source, and all three key fields mapped.
        if (okToRun && locationAttributeExport != null && locationAttributeExport.adaptorDataSource != null && locationAttributeExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && locationAttributeExport.exportFieldMap.ContainsKey("keyLocationID") && locationAttributeExport.exportFieldMap.ContainsKey("keyAttributeProfileID") && locationAttributeExport.exportFieldMap.ContainsKey("keyAttributeID")) {
          // Get location attributes
          attributeRecords = getLocationAttributeRecords(adaptor, locationAttributeExport, out dataReturned);
          // The helper catches its own errors, so a false flag here is the only signal that the
          // attribute query or its connection failed.
          if (!dataReturned) {
            result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location", 4, "An error occurred when trying to obtaining location attribute data.", DATA_SOURCE_INTERNAL_NAME);
            result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
            okToRun = false;
          }
        }

        // Get the location records
        if (okToRun) {
          // Cleared because the attribute helper may have set it to true. Success must reflect
          // only whether the location rows were fully read.
          dataReturned = false;
          // This mapping is not checked for null or source type the way the other two are. A
          // non-SQL Server source makes the cast throw, and the outer catch reports it as a
          // configuration error.
          AdaptorDataSourceMSSQLServer thisDataSource = (AdaptorDataSourceMSSQLServer)locationExport.adaptorDataSource;
          SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
          builder.DataSource = thisDataSource.dataSourceLocation;
          builder.InitialCatalog = thisDataSource.dataSourceName;
          builder.UserID = thisDataSource.dataSourceUserName;
          builder.Password = thisDataSource.dataSourceUserPassword;

          // Get data from the source
          SqlConnection connection = new SqlConnection(builder.ConnectionString);
          connection.Open();
          try {
            // Prepare the command
            SqlCommand command = new SqlCommand(locationExport.builtDataQuery, connection);

            // The reader is fully consumed before the stock and attribute lookups are used, and
            // those lookups were built earlier, so each location row is finished in a single pass.
            SqlDataReader reader = command.ExecuteReader();

            // Results of query
            while (reader.Read()) {
              // Add the required info
              if (locationExport.exportFieldMap.ContainsKey("keyLocationID") && reader[locationExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value) {
                // Only a DBNull key skips the row here. Unlike the stock stage, a key that is
                // blank after trimming still produces a location record.
                location = new ESDRecordLocation();
                location.keyLocationID = reader[locationExport.getDataMappingFieldAlias("keyLocationID")].ToString().Trim();

                // Attempt to add extra fields
                if (locationExport.exportFieldMap.ContainsKey("address1") && reader[locationExport.getDataMappingFieldAlias("address1")] != DBNull.Value) {
                  location.address1 = reader[locationExport.getDataMappingFieldAlias("address1")].ToString().Trim();
                }

                if (locationExport.exportFieldMap.ContainsKey("address2") && reader[locationExport.getDataMappingFieldAlias("address2")] != DBNull.Value) {
                  location.address2 = reader[locationExport.getDataMappingFieldAlias("address2")].ToString().Trim();
                }

                if (locationExport.exportFieldMap.ContainsKey("address3") && reader[locationExport.getDataMappingFieldAlias("address3")] != DBNull.Value) {
                  location.address3 = reader[locationExport.getDataMappingFieldAlias("address3")].ToString().Trim();
                }

                if (locationExport.exportFieldMap.ContainsKey("region") && reader[locationExport.getDataMappingFieldAlias("region")] != DBNull.Value) {
                  location.region = reader[locationExport.getDataMappingFieldAlias("region")].ToString().Trim();
                }

                if (locationExport.exportFieldMap.ContainsKey("contact") && reader[locationExport.getDataMappingFieldAlias("contact")] != DBNull.Value) {
                  location.contact = reader[locationExport.getDataMappingFieldAlias("contact")].ToString().Trim();
                }

                if (locationExport.exportFieldMap.ContainsKey("country") && reader[locationExport.getDataMappingFieldAlias("country")] != DBNull.Value) {
                  location.country = reader[locationExport.getDataMappingFieldAlias("country")].ToString().Trim();
                }

                if (locationExport.exportFieldMap.ContainsKey("locationName") && reader[locationExport.getDataMappingFieldAlias("locationName")] != DBNull.Value) {
                  location.locationName = reader[locationExport.getDataMappingFieldAlias("locationName")].ToString().Trim();
                }

                if (locationExport.exportFieldMap.ContainsKey("phone") && reader[locationExport.getDataMappingFieldAlias("phone")] != DBNull.Value) {
                  location.phone = reader[locationExport.getDataMappingFieldAlias("phone")].ToString().Trim();
                }

                if (locationExport.exportFieldMap.ContainsKey("postcode") && reader[locationExport.getDataMappingFieldAlias("postcode")] != DBNull.Value) {
                  location.postcode = reader[locationExport.getDataMappingFieldAlias("postcode")].ToString().Trim();
                }

                if (locationExport.exportFieldMap.ContainsKey("locationCode") && reader[locationExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value) {
                  location.locationCode = reader[locationExport.getDataMappingFieldAlias("locationCode")].ToString().Trim();
                }

                if (locationExport.exportFieldMap.ContainsKey("fax") && reader[locationExport.getDataMappingFieldAlias("fax")] != DBNull.Value) {
                  location.fax = reader[locationExport.getDataMappingFieldAlias("fax")].ToString().Trim();
                }

                if (locationExport.exportFieldMap.ContainsKey("email") && reader[locationExport.getDataMappingFieldAlias("email")] != DBNull.Value) {
                  location.email = reader[locationExport.getDataMappingFieldAlias("email")].ToString().Trim();
                }

                if (locationExport.exportFieldMap.ContainsKey("website") && reader[locationExport.getDataMappingFieldAlias("website")] != DBNull.Value) {
                  location.website = reader[locationExport.getDataMappingFieldAlias("website")].ToString().Trim();
                }

                if (locationExport.exportFieldMap.ContainsKey("locationType") && reader[locationExport.getDataMappingFieldAlias("locationType")] != DBNull.Value) {
                  location.locationType = reader[locationExport.getDataMappingFieldAlias("locationType")].ToString().Trim();
                }

                if (locationExport.exportFieldMap.ContainsKey("latitude") && reader[locationExport.getDataMappingFieldAlias("latitude")] != DBNull.Value) {
                  // There is no local try here, unlike the quantity and number values. A latitude
                  // or longitude that cannot be converted throws, and the inner catch ends the
                  // whole location read as a processing error.
                  location.latitude = Convert.ToDecimal(reader[locationExport.getDataMappingFieldAlias("latitude")]);
                }

                if (locationExport.exportFieldMap.ContainsKey("longitude") && reader[locationExport.getDataMappingFieldAlias("longitude")] != DBNull.Value) {
                  location.longitude = Convert.ToDecimal(reader[locationExport.getDataMappingFieldAlias("longitude")]);
                }

                if (locationExport.exportFieldMap.ContainsKey("isGeographic") && reader[locationExport.getDataMappingFieldAlias("isGeographic")] != DBNull.Value) {
                  String isGeographic = reader[locationExport.getDataMappingFieldAlias("isGeographic")].ToString().Trim();
                  // The flag defaults to "N" once the column has a value. Only an exact "Y" after
                  // trimming becomes "Y", so "y", "1" or "Yes" all export as "N".
                  location.isGeographic = "N";

                  if (isGeographic == "Y") {
                    location.isGeographic = "Y";
                  }
                }

                if (locationExport.exportFieldMap.ContainsKey("isActive") && reader[locationExport.getDataMappingFieldAlias("isActive")] != DBNull.Value) {
                  String isActive = reader[locationExport.getDataMappingFieldAlias("isActive")].ToString().Trim();
                  // Same normalisation as isGeographic: any non-null value other than exactly "Y"
                  // is exported as "N".
                  location.isActive = "N";

                  if (isActive == "Y") {
                    location.isActive = "Y";
                  }
                }

                // Add product records
                List<ESDRecordStockQuantity> products = null;
                // Exact, case-sensitive match on the trimmed ID against the stock grouping. Each
                // match gets its own new array.
                if (productRecords.TryGetValue(location.keyLocationID, out products)) {
                  location.productStock = products.ToArray();
                }

                // Add location attributes
                List<ESDRecordAttributeValue> locAtts = null;
                // Attribute keys were upper-cased by the helper, so upper-casing here makes the
                // match case-insensitive. A location "loc1" picks up rows stored as "LOC1" or
                // "Loc1". The list itself is assigned, not copied.
                if (attributeRecords.TryGetValue(location.keyLocationID.ToUpper(), out locAtts)) {
                  location.attributes = locAtts;
                }

                // Records keep query order. A duplicated location ID gives two records that each
                // receive the same stock products and the same attribute list instance.
                locationRecords.Add(location);
              }
            }

            // Reached only after the reader is fully read without error, which makes this the
            // single point where the export counts as successful.
            configs.Add("dataFields", generateColumnList(locationExport.exportFieldMap));
            dataReturned = true;
            // The success message carries the built query text as its detail.
            result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location", 1, locationExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
          }
          catch (Exception exceptionLocation) {
            result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location", 4, exceptionLocation.Message, DATA_SOURCE_INTERNAL_NAME);
            result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
          }
          connection.Close();
          // A second key gets the same column list, and this line runs even when the location
          // query failed because it follows the catch.
          configs.Add("dataFieldsLocation", generateColumnList(locationExport.exportFieldMap));
        }
      }
      catch (Exception e) {
        // Catches errors outside the inner tries, such as failures to open a connection or to cast
        // a data source. These are reported as configuration errors, and any earlier message is
        // overwritten.
        result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
        result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
      }

      // Process the result
      if (dataReturned) {
        // Records and configs are attached only on success. On any failure the document keeps null
        // data and the error status and message set above.
        result.dataRecords = locationRecords.ToArray();
        result.configs = configs;
        result.resultStatus = WebResultConstants.RESULT_SUCCESS;
      }

      return result;
    }

    /// <summary>
    /// Returns attribute values grouped by upper-cased, trimmed location ID. The out flag is true
    /// only when the query was read to the end. The messages built here are not returned, so
    /// callers learn about failure only through the flag, and on failure the partly filled
    /// dictionary is still returned.
    /// </summary>
    public static Dictionary<String, List<ESDRecordAttributeValue>> getLocationAttributeRecords(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, out bool dataReturned) {
      Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Attributes", 5, "", DATA_SOURCE_INTERNAL_NAME);
      Dictionary<String, List<ESDRecordAttributeValue>> attributeRecords = new Dictionary<string, List<ESDRecordAttributeValue>>();
      ESDRecordAttributeValue profileAttribute = null;
      // Set false first so every early exit through either catch reports failure.
      dataReturned = false;

      try {
        // Setup the connection
        AdaptorDataSourceMSSQLServer thisDataSource = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;
        SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
        builder.DataSource = thisDataSource.dataSourceLocation;
        builder.InitialCatalog = thisDataSource.dataSourceName;
        builder.UserID = thisDataSource.dataSourceUserName;
        builder.Password = thisDataSource.dataSourceUserPassword;

        // Get data from the source
        SqlConnection connection = new SqlConnection(builder.ConnectionString);
        connection.Open();
        try {
          // Prepare the command
          SqlCommand command = new SqlCommand(dataExport.builtDataQuery, connection);

          SqlDataReader reader = command.ExecuteReader();

          while (reader.Read()) {
            // Add the required info
            if (dataExport.exportFieldMap.ContainsKey("keyAttributeProfileID") && reader[dataExport.getDataMappingFieldAlias("keyAttributeProfileID")] != DBNull.Value && dataExport.exportFieldMap.ContainsKey("keyAttributeID") && reader[dataExport.getDataMappingFieldAlias("keyAttributeID")] != DBNull.Value && dataExport.exportFieldMap.ContainsKey("keyLocationID") && reader[dataExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value) {
              // Tracks whether the row has at least one value column. A row with neither a number
              // nor a string value is dropped.
              bool profileAttributeValue = false;

              profileAttribute = new ESDRecordAttributeValue();

              // Add values
              if (dataExport.exportFieldMap.ContainsKey("numberValue") && reader[dataExport.getDataMappingFieldAlias("numberValue")] != DBNull.Value) {
                try {
                  // An unconvertible number becomes 0.00 but still counts as a value, so the
                  // attribute is kept with zero.
                  profileAttribute.numberValue = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("numberValue")]);
                }
                catch (Exception) {
                  profileAttribute.numberValue = 0.00m;
                }
                profileAttributeValue = true;
              }

              if (dataExport.exportFieldMap.ContainsKey("stringValue") && reader[dataExport.getDataMappingFieldAlias("stringValue")] != DBNull.Value) {
                // A row can carry both a number and a string value. Both are set on the same
                // attribute.
                profileAttribute.stringValue = reader[dataExport.getDataMappingFieldAlias("stringValue")].ToString().Trim();
                profileAttributeValue = true;
              }

              if (profileAttributeValue) {
                profileAttribute.keyAttributeProfileID = reader[dataExport.getDataMappingFieldAlias("keyAttributeProfileID")].ToString().Trim();
                profileAttribute.keyAttributeID = reader[dataExport.getDataMappingFieldAlias("keyAttributeID")].ToString().Trim();

                // attach to the location
                String thisLocationID = reader[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString().Trim().ToUpper();

                // A location ID that is blank after trimming discards the attribute. The profile
                // and attribute IDs are not checked for blanks.
                if (!String.IsNullOrWhiteSpace(thisLocationID)) {
                  // Get the location's attributes
                  List<ESDRecordAttributeValue> locationAttribute;
                  // Builds each location's list on first sight. For example, rows for "a1", "A1"
                  // and "B2" give A1 → two attributes and B2 → one.
                  if (!attributeRecords.TryGetValue(thisLocationID, out locationAttribute)) {
                    locationAttribute = new List<ESDRecordAttributeValue>();
                    attributeRecords[thisLocationID] = locationAttribute;
                  }
                  // Add
                  locationAttribute.Add(profileAttribute);
                }
              }
            }
          }

          // Set only after the reader has been read to the end, so a mid-read error leaves it
          // false even though some attributes were collected.
          dataReturned = true;
          Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Attributes", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
        }
        catch (Exception getDataException) {
          // Respond with message
          Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Attributes", 4, getDataException.Message, DATA_SOURCE_INTERNAL_NAME);
        }
        // Runs after both success and query failure. A failure to open goes to the outer catch
        // instead.
        connection.Close();
      }
      catch (Exception e) {
        // Catches cast and connection errors. dataReturned stays false and an empty dictionary is
        // returned.
        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Attributes", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
      }

      return attributeRecords;
    }

    // Contacts ----------------------------------------------------------------
    public static ESDocumentLocationContact getLocationContacts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport) {
      // Contacts follow the same pattern as locations: start as an unknown error and become a
      // success only after the whole query is read.
      ESDocumentLocationContact result = new ESDocumentLocationContact(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Contacts", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
      List<ESDRecordContact> contactRecords = new List<ESDRecordContact>();
      bool dataReturned = false;
      Dictionary<String, String> configs = new Dictionary<string, string>();

      try {
        // Setup the connection
        AdaptorDataSourceMSSQLServer thisDataSource = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;
        SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
        builder.DataSource = thisDataSource.dataSourceLocation;
        builder.InitialCatalog = thisDataSource.dataSourceName;
        builder.UserID = thisDataSource.dataSourceUserName;
        builder.Password = thisDataSource.dataSourceUserPassword;

        // Get data from the source
        SqlConnection connection = new SqlConnection(builder.ConnectionString);
        connection.Open();
        try {
          // Prepare the command
          SqlCommand command = new SqlCommand(dataExport.builtDataQuery, connection);

          SqlDataReader reader = command.ExecuteReader();

          while (reader.Read()) {
            // Each row, with the shared list passed by ref, goes to getESDContactRecord, which
            // decides whether and how the row becomes a contact record.
            getESDContactRecord(dataExport, reader, 49, ref contactRecords);
          }

          // Column list and success flag are set only after every row is processed. An exception
          // from any row drops the entire result.
          configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
          dataReturned = true;
          result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
        }
        catch (Exception getDataException) {
          result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 4, getDataException.Message, DATA_SOURCE_INTERNAL_NAME);
          result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
        }
        connection.Close();
      }
      catch (Exception e) {
        result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
        result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
      }

      // Process the result
      if (dataReturned) {
        // Contacts are returned only on full success, and otherwise the error status and message
        // set above are kept.
        result.dataRecords = contactRecords.ToArray();
        result.configs = configs;
        result.resultStatus = WebResultConstants.RESULT_SUCCESS;
      }

      return result;
    }

    // Documents ----------------------------------------------------------------
    public static MemoryStream convertDocument(AdaptorGeneric1 adaptor, Stream rawDocumentBody, Dictionary<String, String> requestParams) {
      // Always returns an empty stream. The adaptor, request body and parameters are not read.
      return new MemoryStream(new byte[0]);
    }

    public static WebResult exportDocument(AdaptorGeneric1 adaptor) {
      // Always returns a connector-processing error, whatever the adaptor's state.
      return new WebResult(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to export any documents");
    }

    // Routines ----------------------------------------------------------------
    public static WebResult runRoutine(AdaptorGeneric1 adaptor, int adaptorRoutineID) {
      // The routine ID is not used. Every call logs a debug message and returns the same failure
      // result.
      WebResult result = new WebResult();
      result.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
      result.message = "The adaptor routine was not found or could not be run.";
      MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Request called to run a routine for " + adaptor.CONNECTOR_INTERNAL_NAME + " adaptor.", "", MessageLogEvent.DEBUG);
      return result;
    }

    // End MS SQL Server data source type
  }

  // End namespace
}
