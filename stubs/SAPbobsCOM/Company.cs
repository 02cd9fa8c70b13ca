// Stand-in for SAP Business One's DI API (SAPbobsCOM): the Company object that logs in to a company and makes its
// business objects. SAP Business One is a host program that can't be had here: the stand-in's server is the folder
// named by the environment variable SAPBOBSCOM_FOLDER, each company database in it is the SQLite file <CompanyDB>.db
// (users in OUSR, customers in OCRD, items in OITM, carriers in OSHP, user-defined fields in CUFD), and each document
// added is written as JSON to <CompanyDB>/<table>/<DocEntry>.json in that folder.
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace SAPbobsCOM
{
    /// <summary>
    /// A session with one SAP Business One company.
    /// </summary>
    public class Company
    {
        /// <summary>
        /// The environment variable that names the stand-in's server folder.
        /// </summary>
        public const string FOLDER_SETTING = "SAPBOBSCOM_FOLDER";

        public string Server;
        public BoDataServerTypes DbServerType;
        public BoSuppLangs language;
        public string CompanyDB;
        public string UserName;
        public string Password;
        public bool UseTrusted;
        public string DbUserName;
        public string DbPassword;

        private bool connected;
        private string lastErrorDescription = "";

        /// <summary>
        /// Logs in to the company CompanyDB as UserName with Password. Returns 0 when connected, else a negative error
        /// code whose text GetLastErrorDescription gives.
        /// </summary>
        public int Connect()
        {
            connected = false;
            string folder = Environment.GetEnvironmentVariable(FOLDER_SETTING);
            if (String.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return setError(-1, "Connection to the server failed: the server folder (" + FOLDER_SETTING + ") is not set or does not exist.");
            }
            if (String.IsNullOrEmpty(CompanyDB) || !File.Exists(companyDatabaseFile()))
            {
                return setError(-2, "The company database '" + CompanyDB + "' does not exist on server '" + Server + "'.");
            }
            DataTable users = query("SELECT USER_CODE FROM OUSR WHERE USER_CODE = @user AND PASSWORD = @password", "@user", UserName, "@password", Password);
            if (users.Rows.Count == 0)
            {
                return setError(-4, "Invalid user name or password for company '" + CompanyDB + "'.");
            }
            connected = true;
            lastErrorDescription = "";
            return 0;
        }

        /// <summary>
        /// Ends the session.
        /// </summary>
        public void Disconnect()
        {
            connected = false;
        }

        /// <summary>
        /// Makes a new business object of the type in this company: a Documents for oOrders, a Recordset for BoRecordset.
        /// </summary>
        public object GetBusinessObject(BoObjectTypes objectType)
        {
            if (!connected)
            {
                throw new InvalidOperationException("The company is not connected.");
            }
            if (objectType == BoObjectTypes.oOrders)
            {
                return new Documents(this, "ORDR");
            }
            return new Recordset(this);
        }

        /// <summary>
        /// The text of the last error, or an empty string.
        /// </summary>
        public string GetLastErrorDescription()
        {
            return lastErrorDescription;
        }

        /// <summary>
        /// Keeps the error's text and returns its code.
        /// </summary>
        internal int setError(int code, string description)
        {
            lastErrorDescription = description;
            return code;
        }

        /// <summary>
        /// The folder that keeps the documents added to the table.
        /// </summary>
        internal string documentFolder(string tableName)
        {
            return Path.Combine(Environment.GetEnvironmentVariable(FOLDER_SETTING), CompanyDB, tableName);
        }

        /// <summary>
        /// Runs the SQL on the company database with the given parameter names and values, one after the other.
        /// </summary>
        internal DataTable query(string sql, params object[] parameters)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + companyDatabaseFile() + ";Version=3;"))
            using (SQLiteCommand command = new SQLiteCommand(sql, connection))
            {
                for (int i = 0; i + 1 < parameters.Length; i += 2)
                {
                    command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1]);
                }
                connection.Open();
                DataTable table = new DataTable();
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    table.Load(reader);
                }
                return table;
            }
        }

        private string companyDatabaseFile()
        {
            return Path.Combine(Environment.GetEnvironmentVariable(FOLDER_SETTING), CompanyDB + ".db");
        }
    }
}
