using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace ConnectorLibrary
{
    /// <summary>
    /// Adaptor Preset
    /// Encapsulates the behaviour for an adaptor preset.
    /// Presets are able to be created for an adaptor so certain aspects of an adaptor can be pre-configured before hand and used later on acros multiple adaptors.
    /// </summary>
    [DataContract]
    public class AdaptorPreset
    {
        /// <summary>
        /// This field has no DataMember attribute, so the file written by saveAdaptorPresetToFile
        /// leaves it out. The ID only comes from the database row, and a preset read back from its
        /// file has 0 here.
        /// </summary>
        public int adaptorPresetID = 0;

        /// <summary>
        /// Data Member for the database version this type is associated with
        /// </summary>
        [DataMember]
        public string connectorDBVersion = "";
        /// <summary>
        /// Data Member for the adaptor's preset name
        /// </summary>
        [DataMember]
        public string presetName = "";
        /// <summary>
        /// Data Member for the adaptor's preset description
        /// </summary>
        [DataMember]
        public string presetDescription = "";
        /// <summary>
        /// The adaptor's preset file path
        /// </summary>
        public string filePath = "";
        /// <summary>
        /// Data Member for the adaptor type that this preset applies to
        /// </summary>
        [DataMember]
        public int adaptorTypeID = 0;
        /// <summary>
        /// Data Member for the adaptor's data sources (as defined in the type layout)
        /// </summary>
        [DataMember]
        public List<AdaptorDataSource> dataSources = new List<AdaptorDataSource>();
        /// <summary>
        /// Data Member for the adaptor's properties (such as connector name, and other configurable properties)
        /// </summary>
        [DataMember]
        public Dictionary<string, string> adaptorProperties = new Dictionary<string, string>();
        /// <summary>
        /// Data Member for the adaptor's data mappings
        /// </summary>
        [DataMember]
        public List<AdaptorDataMapping> dataMappings = new List<AdaptorDataMapping>();
        /// <summary>
        /// Data Member for the adaptor's data routines
        /// </summary>
        [DataMember]
        public List<AccountingAdaptorRoutine> dataRoutines = new List<AccountingAdaptorRoutine>();
        /// <summary>
        /// Data Member for the adaptor's data hooks
        /// </summary>
        [DataMember]
        public Dictionary<string, AdaptorPresetDataHook> dataHooks = new Dictionary<string, AdaptorPresetDataHook>();

        public const string PROPERTY_NAME_DATA_SOURCES = "dataSources";
        /// <summary>
        /// The name carries a backslash at each end because it is placed directly between the
        /// deployment directory and the relative file name (see getAdaptorPreset).
        /// </summary>
        public const string APP_DATA_PRESET_DIRECTORY_NAME = "\\adaptor_presets\\";

        /// <summary>
        /// Create an adaptor preset
        /// </summary>
        /// <param name="databaseFile">The path to the database file</param>
        public void createAdaptorPreset(string databaseFile)
        {
        }

        /// <summary>
        /// Set the adaptor data mappings for the adaptor preset using the passed connector adaptor instance (from its ID)
        /// </summary>
        /// <param name="databaseFile">The path to the database file</param>
        /// <param name="connectorAdaptorID">The specific connector adaptor ID for an instance of a connector adaptor to be used for the data mappings</param>
        public void setAdaptorDataMappings(string databaseFile, int connectorAdaptorID)
        {
            //clear the data mappings list so we don't lose the reference the mappings list had beforehand
            dataMappings.Clear();

            //this will be just one adaptor but will restrict to the connector ID anyway, as well as get a fresh set of the data
            Dictionary<Int32, Dictionary<string, AdaptorDataMapping>> adaptorsDataMappings = AdaptorDataMapping.getAdaptorsDataMappings(databaseFile, connectorAdaptorID, 0, true);
            // A null result leaves dataMappings empty, not null.
            if (adaptorsDataMappings != null)
            {
                Dictionary<string, AdaptorDataMapping> dataMappingsDict;
                // The outer dictionary is keyed by connector adaptor ID. If there is no entry for
                // this ID, the mappings list stays empty.
                if (adaptorsDataMappings.TryGetValue(connectorAdaptorID, out dataMappingsDict))
                {
                    foreach (var dataMapping in dataMappingsDict)
                    {
                        dataMappings.Add(dataMapping.Value);
                    }
                }
            }
        }

        /// <summary>
        /// This saves the preset as JSON to the given path and then registers that path in the
        /// database as a non-bundled preset. Both steps must succeed for a true result.
        /// </summary>
        public dbResult saveAdaptorPresetToConnector(string databaseFile, string adaptorPresetFilePath)
        {
            dbResult result = new dbResult();
            result.result = true;
            result.message = "";

            //save the adaptor preset JSON data to the provided file path
            try
            {
                saveAdaptorPresetToFile(adaptorPresetFilePath);
            }
            catch (Exception ex)
            {
                result.result = false;
                result.message = "Unable to save the adaptor preset to a file on the file system. Error: " + ex.Message;
            }

            //if the file was saved to the file system, then add it to the database file
            if (result.result)
            {
                // This only runs after the file write succeeded, so a failed write never leaves a
                // database row pointing at a missing file. On any failure the call sets
                // this.adaptorPresetID to 0.
                result = addAdaptorPresetToDatabase(databaseFile, adaptorPresetFilePath, this.adaptorTypeID, this.presetName, out this.adaptorPresetID);
            }
            return result;
        }

        /// <summary>
        /// Saves the adaptor preset to the file
        /// </summary>
        /// <param name="adaptorPresetFilePath">The file path to write the JSON file to</param>
        private void saveAdaptorPresetToFile(string adaptorPresetFilePath)
        {
            // Because the class is a DataContract, Newtonsoft.Json writes only the DataMember
            // fields. Any existing file at this path is overwritten.
            File.WriteAllText(adaptorPresetFilePath, JsonConvert.SerializeObject(this));
        }

        /// <summary>
        /// Adds the adaptor preset to the local database file
        /// </summary>
        /// <param name="databaseFile">The database file to add the preset to</param>
        /// <param name="adaptorPresetFilePath">The file path to the adaptor preset in the file system</param>
        /// <param name="adaptorTypeID">The adaptor type ID to associate with the preset file</param>
        /// <param name="presetName">The preset name</param>
        /// <param name="adaptorPresetID">The adaptor preset ID that is set once added to the database as a reference</param>
        /// <returns></returns>
        public static dbResult addAdaptorPresetToDatabase(string databaseFile, string adaptorPresetFilePath, int adaptorTypeID, string presetName, out int adaptorPresetID)
        {
            dbResult result = new dbResult();
            result.result = false;
            result.message = "An unknown error occurred when trying to add the preset to the database.";

            // The out value is set to 0 up front, so every failure path returns 0 as the ID.
            adaptorPresetID = 0;
            try
            {
                //adding to the connector database
                System.Data.SQLite.SQLiteConnection SQLiteConn = new System.Data.SQLite.SQLiteConnection("Data Source=" + databaseFile);
                SQLiteConn.Open();
                System.Data.SQLite.SQLiteTransaction trans = SQLiteConn.BeginTransaction();

                try
                {
                    System.Data.SQLite.SQLiteCommand SQLiteCmd = new System.Data.SQLite.SQLiteCommand(SQLiteConn);
                    // 'N' marks a user-added preset. Only these rows can be removed, and their
                    // FilePath is used exactly as stored, with no deployment directory in front.
                    SQLiteCmd.CommandText = "INSERT INTO adaptor_preset (ConnectorType_id, PresetName, IsBundled, FilePath) VALUES (?, ?, 'N', ?)";
                    SQLiteCmd.Prepare();
                    
                    //set the data read in as parameters
                    SQLiteCmd.Parameters.AddWithValue("@param1", adaptorTypeID);
                    SQLiteCmd.Parameters.AddWithValue("@param2", presetName);
                    SQLiteCmd.Parameters.AddWithValue("@param3", adaptorPresetFilePath);
                    int rowsAffected = SQLiteCmd.ExecuteNonQuery();

                    // The transaction is committed only when exactly one row went in; any other
                    // count rolls back.
                    if (rowsAffected == 1)
                    {
                        // last_insert_rowid is read on the same connection and before the commit,
                        // so it returns the row inserted just above.
                        SQLiteCmd.CommandText = "select last_insert_rowid()";
                        adaptorPresetID = Convert.ToInt32(SQLiteCmd.ExecuteScalar());

						trans.Commit();
                        result.result = true;
                        result.message = "";
                    }
                    else
                    {
                        trans.Rollback();
                        result.message = "Unable to add the preset to the Connector's database. Error: A preset record failed to be added to the data set.";
                    }

                }
                catch (Exception ex)
                {
                    trans.Rollback();
                    result.message = "Unable to add the preset to the Connector's database. Error: " + ex.Message;
                }
                finally
                {
                    SQLiteConn.Close();
                }

            }
            catch (Exception ex)
            {
                // This outer catch covers failures in opening the connection or starting the
                // transaction, before any insert ran.
                result.message = "Unable to add the preset to the Connector's database due to a connection issue. Error: " + ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Adds the adaptor preset from a file to the local database file
        /// </summary>
        /// <param name="databaseFile">The database file to add the preset to</param>
        /// <param name="adaptorPresetFilePath">The file path to the adaptor preset in the file system</param>
        /// <param name="adaptorTypeID">The adaptor type ID to associate with the preset file</param>
        /// <param name="adaptorPresetID">The adaptor preset ID that is set once added to the database as a reference</param>
        /// <returns></returns>
        public static dbResult addAdaptorPresetToConnectorFromFile(string databaseFile, string adaptorPresetFilePath, int adaptorTypeID, out int adaptorPresetID)
        {
            dbResult result = new dbResult();
            result.result = true;
            result.message = "";

            // This file-name default is replaced by the presetName stored in the file whenever all
            // the checks pass.
            string presetName = Path.GetFileNameWithoutExtension(adaptorPresetFilePath);
            adaptorPresetID = 0;

            //open the preset to find its preset name and to check that it's compatible with this version
            try
            {
                using (StreamReader sr = File.OpenText(adaptorPresetFilePath))
                {
                    using (JsonTextReader reader = new JsonTextReader(sr))
                    {
                        JToken presetJsonDocument = JToken.ReadFrom(reader);

                        //test no db version identifer, is probably not compatible, then check the adaptor type is the same and the db version is supported
                        JToken dbVersionProperty = presetJsonDocument.SelectToken("connectorDBVersion");
                        // Only the presence of connectorDBVersion is tested; its value is never
                        // compared.
                        if (dbVersionProperty == null)
                        {
                            result.result = false;
                            result.message = "The version of the preset file is not supported for this version of the Connector and cannot be loaded.\n\nLook to upgrade the Connector's version then try again.";
                        }

                        //check adaptor type
                        if (result.result)
                        {
                            JToken adaptorTypeIDProperty = presetJsonDocument.SelectToken("adaptorTypeID");
                            if (adaptorTypeIDProperty != null)
                            {
                                // If the value does not convert, this stays 0. The preset then
                                // fails the type check unless the adaptorTypeID passed in is also
                                // 0.
                                Int32 adaptorTypeIDCheck = 0;
                                try
                                { 
                                    adaptorTypeIDCheck = Convert.ToInt32(adaptorTypeIDProperty.ToString());
                                }
                                catch (Exception)
                                { 
                                }

                                //check if the adaptor types are not equal, then we cannot load this into the adaptor preset
                                if (adaptorTypeID != adaptorTypeIDCheck)
                                {
                                    result.result = false;
                                    result.message = "This preset file is incompatible for the type of adaptor it's trying to be added to.\n\nThe type of preset saved in the file does not match this type of adaptor.";
                                }
                            }
                            //could not find the adaptor type within the file
                            else
                            {
                                result.result = false;
                                result.message = "The version of the preset file is not supported for this version of the Connector and cannot be loaded.\nLook to upgrade the Connector's version then try again.";
                            }
                        }

                        //get the preset name from the preset file
                        if(result.result) {
                            JToken presetNameProperty = presetJsonDocument.SelectToken("presetName");
                            if (presetNameProperty != null)
                            {
                                presetName = presetNameProperty.ToString();
                            }
                            //couldn't find it, due to out of date file
                            else
                            {
                                result.result = false;
                                result.message = "The version of the preset file is not supported for this version of the Connector and cannot be loaded.\nLook to upgrade the Connector's version then try again.";
                            }
                        }

                        //finally, once all the checks have passed let's add it to the database for further use
                        if(result.result) {
                            // The database stores the original path of the imported file. The file
                            // is not copied, so moving or deleting it later breaks loading.
                            result = addAdaptorPresetToDatabase(databaseFile, adaptorPresetFilePath, adaptorTypeID, presetName, out adaptorPresetID);
                        }

                    }
                }

            }
            catch (Exception)
            {
                // This also catches JSON parse errors, which get the same message as a locked or
                // unreadable file.
                result.result = false;
                result.message = "Unable to open and check the contents of the preset file. Check that is not locked, and you have permission to view this file.";
            }

            return result;
        }

        /// <summary>
        /// Removes the adaptor preset from the local database file
        /// </summary>
        /// <param name="databaseFile">The database file to remove the preset from</param>
        /// <param name="adaptorPresetID">The adaptor preset ID that is to be used as a reference to delete/remove it from the database</param>
        /// <returns></returns>
        public static dbResult removeAdaptorPresetToDatabase(string databaseFile, int adaptorPresetID)
        {
            // The IsBundled='N' filter means a bundled preset is never deleted here. Zero affected
            // rows means either a bundled preset or an ID that does not exist.
            dbResult result = LocalDatabaseConnector.executeNonQuery("DELETE FROM adaptor_preset WHERE IsBundled='N' AND AdaptorPreset_id = " + adaptorPresetID.ToString(), databaseFile);

            if (result.result)
            {
                //if not exactly 1 row affected then the preset is bundled or no longer exists
                if (result.rowsAffected == 1)
                {
                    //Everything worked ok
                }
                else
                {
                    result.message = "Unable to remove the adaptor preset from the Connector since either it cannot be removed because the preset comes bundled with the Connector, or the preset no longer exists within the Connector.";
                    result.result = false;
                }
            }
            else
            {
                result.message = "Unable to remove the adaptor preset from the Connector. Error: " + result.message;
                result.result = false;
            }

            return result;
        }

        /// <summary>
        /// Retrieve an adaptor preset from the database, based on its ID and its type ID
        /// </summary>
        /// <param name="databaseFile">The database file to get the preset data from</param>
        /// <param name="adaptorPresetID">The adaptor preset ID to use to identify the adaptor preset from the database</param>
        /// <param name="adaptorTypeID">The adaptor type ID to associate with the preset file</param>
        /// <param name="appDeploymentDataDirectory">The connector application deployment directory where the data is stored in the Connector for bundled presets</param>
        /// <param name="adaptorPreset">The adaptor preset instance that is retrieved from the database</param>
        /// <returns></returns>
        public static dbResult getAdaptorPreset(string databaseFile, int adaptorPresetID, int adaptorTypeID, string appDeploymentDataDirectory, out AdaptorPreset adaptorPreset)
        {
            adaptorPreset = null;

            // Both the ID and the type must match. A preset that belongs to another adaptor type
            // is reported as not found.
            dbResult result = LocalDatabaseConnector.executeQuery("SELECT FilePath, PresetName, IsBundled FROM adaptor_preset WHERE AdaptorPreset_id = " + adaptorPresetID.ToString() + " AND ConnectorType_id = " + adaptorTypeID.ToString(), databaseFile);
            // If more than one row matches, only the first row is used.
            if (result.result && result.resultSet.Rows.Count > 0)
            {
                adaptorPreset = new AdaptorPreset();
                adaptorPreset.adaptorPresetID = adaptorPresetID;
                adaptorPreset.presetName = result.resultSet.Rows[0]["PresetName"].ToString();

                //if it's not a bundled file, then get the path to the file itself, otherwise get the connector deployment directory + the relative path saved in the database
                if (result.resultSet.Rows[0]["IsBundled"].ToString() == "N")
                {
                    adaptorPreset.filePath = result.resultSet.Rows[0]["FilePath"].ToString();
                }
                else
                {
                    // Bundled rows hold a path relative to the deployment data directory. For
                    // example, "C:\App" + "\adaptor_presets\" + "x.json" gives
                    // "C:\App\adaptor_presets\x.json".
                    adaptorPreset.filePath = appDeploymentDataDirectory + APP_DATA_PRESET_DIRECTORY_NAME + result.resultSet.Rows[0]["FilePath"].ToString();
                }
            }
            else
            {
                result.message = "Unable to find the adaptor preset within the Connector Check that the adaptor hasn't been removed from the Connector. Error: " + result.message;
                result.result = false;
            }

            return result;
        }

        /// <summary>
        /// Retrieve an adaptor preset from a file, based on its ID and its type ID
        /// </summary>
        /// <param name="databaseFile">The database file to get the preset data from</param>
        /// <param name="adaptorPresetID">The adaptor preset ID to use to identify the adaptor preset from the database</param>
        /// <param name="adaptorTypeID">The adaptor type ID to associate with the preset file</param>
        /// <param name="appDeploymentDataDirectory">The connector application deployment directory where the data is stored in the Connector for bundled presets</param>
        /// <param name="adaptorPreset">The adaptor preset instance that is retrieved from the file</param>
        /// <returns></returns>
        public static dbResult getAdaptorPresetFromFile(string databaseFile, int adaptorPresetID, int adaptorTypeID, string appDeploymentDataDirectory, out AdaptorPreset adaptorPreset)
        {
            adaptorPreset = null;

            //get the adaptor preset from the database first
            dbResult result = getAdaptorPreset(databaseFile, adaptorPresetID, adaptorTypeID, appDeploymentDataDirectory, out adaptorPreset);
            // The file is only read after the database lookup has succeeded and filled in
            // filePath.
            if (result.result)
            {
                //found the preset within the database, so get its data content from the file
                try
                {

                    // Opening the file happens outside the inner try, so a missing or locked file
                    // is reported through the outer catch with the same message.
                    using (StreamReader sr = File.OpenText(adaptorPreset.filePath))
                    {
                        try
                        {
                            JsonSerializer js = new JsonSerializer();
                            // The new instance replaces the one built from the database row.
                            // adaptorPresetID and filePath are not DataMember fields, so the new
                            // instance has them at their defaults (0 and ""), and the database
                            // preset name gives way to the one in the file. If Deserialize throws,
                            // nothing is assigned, so the catch below still reads the database
                            // row's filePath.
                            adaptorPreset = (AdaptorPreset) js.Deserialize(sr, typeof(AdaptorPreset));
                        }
                        catch (Exception ex)
                        {
                            result.result = false;
                            result.message = "Unable to read data from the adaptor preset file.\n\nError: " + ex.Message + "\nFile Path: " + adaptorPreset.filePath;
                        }
                    }
                        
                }
                catch (Exception ex)
                {
                    result.result = false;
                    result.message = "Unable to read data from the adaptor preset file.\n\nError: " + ex.Message + "\nFile Path: " + adaptorPreset.filePath;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the JSON document of the adaptor preset file
        /// </summary>
        /// <param name="adaptorPresetFilePath">The file path to the adaptor preset JSON file from the file system</param>
        /// <param name="jsonDocument">The JSON document that is retrieved from the file</param>
        /// <returns>The web result of this action</returns>
        public static WebResultHTTPResponse getAdaptorPresetJSONFromFile(string adaptorPresetFilePath, out JToken jsonDocument)
        {
            jsonDocument = null;

            String[] strAstrParams = new String[] { };
            WebResultHTTPResponse response = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_UNKNOWN, "");

            System.Net.FileWebRequest httpRequest = null;
            System.Net.FileWebResponse httpResponse = null;
            StreamReader strmrReader = null;
            Stream strmQuery = null;


            int intTimeoutInSeconds = 60;

            try
            {

                // WebRequest.Create needs an absolute path or a file URI. A relative path or a
                // non-file scheme throws here or on the cast, and the catch below reports it.
                httpRequest = (System.Net.FileWebRequest)System.Net.WebRequest.Create(adaptorPresetFilePath);
                // The timeout is given in milliseconds: 60 seconds is 60000.
                httpRequest.Timeout = intTimeoutInSeconds * 1000;

                httpResponse = (System.Net.FileWebResponse)httpRequest.GetResponse();
                strmrReader = new StreamReader(httpResponse.GetResponseStream(), Encoding.UTF8);

                //parse the json content of the file
                jsonDocument = JObject.Parse(strmrReader.ReadToEnd());

                response.resultStatus = WebResultConstants.RESULT_SUCCESS;
                response.message = "";

            }
            catch (Exception exc)
            {
                response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                response.message = "Unable to read data from the adaptor preset file.\n\nError: " + exc.Message;
            }
            finally
            {
                // The request is aborted before the response and reader are closed. This runs on
                // both the success and failure paths.
                if (httpRequest != null)
                {
                    httpRequest.Abort();
                    httpRequest = null;
                }
                if (httpResponse != null)
                {
                    httpResponse.Close();
                    httpResponse = null;
                }
                if (strmrReader != null)
                {
                    strmrReader.Close();
                    strmrReader = null;
                }
                if (strmQuery != null)
                {
                    strmQuery = null;
                }

            }




            return response;

        }

        /// <summary>
        /// Adds a pre-made set of preset data hooks that are applicable to this type of adaptor, based on the set content withing the preset
        /// </summary>
        public void addPresetHooksFromPresetData()
        {
            // The regular expression is built once and reused for every text scanned below.
            Regex dataHookRegEx = AdaptorPresetDataHook.createDataHookRegularExpression();
            if(dataMappings != null) {
                foreach (AdaptorDataMapping dataMapping in dataMappings)
                {
                    //add the various data mapping content data hook references
                    AdaptorPresetDataHook.addDataHooksFromText(dataMapping.sourceTable, ref dataHooks, dataHookRegEx);
                    AdaptorPresetDataHook.addDataHooksFromText(dataMapping.sourceCondition, ref dataHooks, dataHookRegEx);
                    AdaptorPresetDataHook.addDataHooksFromText(dataMapping.sourceURILocation, ref dataHooks, dataHookRegEx);
                    AdaptorPresetDataHook.addDataHooksFromText(dataMapping.sourceFileLocation, ref dataHooks, dataHookRegEx);                    
                    AdaptorPresetDataHook.addDataHooksFromText(dataMapping.sourceHeaders, ref dataHooks, dataHookRegEx);
                    AdaptorPresetDataHook.addDataHooksFromText(dataMapping.intervalTable, ref dataHooks, dataHookRegEx);
                    AdaptorPresetDataHook.addDataHooksFromText(dataMapping.intervalField, ref dataHooks, dataHookRegEx);
                    AdaptorPresetDataHook.addDataHooksFromText(dataMapping.sourceContent, ref dataHooks, dataHookRegEx);
                    AdaptorPresetDataHook.addDataHooksFromText(dataMapping.sourceResponseStorageLocation, ref dataHooks, dataHookRegEx);

                    //loop through all data mapping fields too and add in those data hooks
                    foreach (AdaptorDataMappingField field in dataMapping.dataMappingFields)
                    {
                        AdaptorPresetDataHook.addDataHooksFromText(field.customSourceField, ref dataHooks, dataHookRegEx);
                    }
                }

                //look through all the adaptor properties too
                foreach (string property in adaptorProperties.Values)
                {
                    AdaptorPresetDataHook.addDataHooksFromText(property, ref dataHooks, dataHookRegEx);
                }
            }
        }

    }
}
