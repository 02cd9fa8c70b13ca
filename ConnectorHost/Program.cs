using System;
using System.Data;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.Threading;
using System.Windows.Forms;
using ConnectorLibrary;
using ConnectorService;
using ConnectorServiceContract;

namespace ConnectorHost
{
    /// <summary>
    /// The start of the connector: loads the local database's configuration, its adaptors and scheduled exports, then
    /// serves the REST web service (Service1) and the internal service (InternalCommunicator) until it is stopped.
    /// `ConnectorHost [databaseFile]` runs the host; `ConnectorHost settings connectorAdaptorID [databaseFile]` opens
    /// that adaptor's settings window.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            bool settings = args.Length >= 2 && args[0] == "settings";
            int fileArg = settings ? 2 : 0;
            if (args.Length > fileArg)
            {
                // the database's folder also holds the adaptor caches and temporary files
                LocalDatabaseConnector.LOCALDBFOLDERPATH = Path.GetDirectoryName(Path.GetFullPath(args[fileArg])) + Path.DirectorySeparatorChar;
                LocalDatabaseConnector.LOCALDBFILENAME = Path.GetFileName(args[fileArg]);
            }
            string databaseFile = LocalDatabaseConnector.LOCALDBFOLDERPATH + LocalDatabaseConnector.LOCALDBFILENAME;
            LocalDatabaseConnector.createDatabaseIfMissing(databaseFile);
            ConnectorHostConfig.localDataSourceLocation = databaseFile;

            if (settings)
            {
                return openSettingsForm(Convert.ToInt32(args[1]), databaseFile);
            }

            if (!start())
            {
                Console.Error.WriteLine("Unable to load the connector properties from " + databaseFile);
                return 1;
            }
            Console.WriteLine("Connector host running. Web service: " + restHost.BaseAddresses[0] + " Internal service: " + getInternalServiceAddress());

            ManualResetEvent stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stopped.Set();
            stopped.WaitOne();
            stop();
            return 0;
        }

        private static WebServiceHost restHost;
        private static ServiceHost internalHost;

        /// <summary>
        /// Loads the configuration, the adaptors and the scheduled exports from the local database that
        /// ConnectorHostConfig.localDataSourceLocation names, then opens the REST and internal services.
        /// </summary>
        public static bool start()
        {
            if (!ConnectorHostConfig.loadConfig())
            {
                return false;
            }
            bool adaptorsLoaded = ConnectorHostConfig.reloadAdaptors();
            bool schedulerLoaded = ConnectorHostConfig.reloadScheduleDataExports();

            string networkHost = ConnectorHostConfig.connectorProperties["NetworkHost"];
            int networkPort = Convert.ToInt32(ConnectorHostConfig.connectorProperties["NetworkPort"]);

            restHost = new WebServiceHost(typeof(Service1), new Uri("http://" + networkHost + ":" + networkPort + "/"));
            restHost.Description.Behaviors.Add(new WebFaultErrorHandler());
            restHost.Open();

            internalHost = new ServiceHost(typeof(InternalCommunicator));
            internalHost.AddServiceEndpoint(typeof(IConnectorService), getInternalServiceBinding(), getInternalServiceAddress());
            internalHost.Open();

            MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Connector host started", "Adaptors loaded: " + (adaptorsLoaded ? "yes" : "no") + ", scheduled exports loaded: " + (schedulerLoaded ? "yes" : "no")
                + ". Web service: " + restHost.BaseAddresses[0] + ", internal service: " + getInternalServiceAddress(), MessageLogEvent.INFO);
            return true;
        }

        /// <summary>
        /// Closes both services and shuts the scheduler down.
        /// </summary>
        public static void stop()
        {
            restHost.Close();
            internalHost.Close();
            if (ConnectorHostConfig.connectorScheduler != null)
            {
                ConnectorHostConfig.connectorScheduler.Shutdown().Wait();
                ConnectorHostConfig.connectorScheduler = null;
            }
        }

        /// <summary>
        /// The internal service listens on this machine only, on the port after the web service's.
        /// </summary>
        public static string getInternalServiceAddress()
        {
            return "net.tcp://localhost:" + (Convert.ToInt32(ConnectorHostConfig.connectorProperties["NetworkPort"]) + 1) + "/ConnectorService";
        }

        /// <summary>
        /// NetTcpBinding without its transaction flow element: under Mono that element opens a transaction scope on the
        /// thread that opens the service, and the SQLite connections opened there enlist in it and keep the local
        /// database locked.
        /// </summary>
        public static System.ServiceModel.Channels.Binding getInternalServiceBinding()
        {
            CustomBinding binding = new CustomBinding(new NetTcpBinding(SecurityMode.None));
            binding.Elements.Remove<TransactionFlowBindingElement>();
            return binding;
        }

        /// <summary>
        /// Hands a settings window's update request on to the running host's internal service; throws when the service
        /// can't be reached or doesn't reload.
        /// </summary>
        private static void requestServiceUpdate(string updateType, string[] updateParameters)
        {
            DuplexChannelFactory<IConnectorService> factory = new DuplexChannelFactory<IConnectorService>(new InstanceContext(new LogMessageCallback()),
                getInternalServiceBinding(), new EndpointAddress(getInternalServiceAddress()));
            try
            {
                IConnectorService service = factory.CreateChannel();
                bool reloaded = updateType == UpdateRequestEvent.ADAPTOR_DATA_MAPPING_UPDATE
                    ? service.reloadAdaptorDataMapping(Convert.ToInt32(updateParameters[0]), Convert.ToInt32(updateParameters[1]))
                    : service.reloadAdaptorProperties(updateParameters[0]);
                if (!reloaded)
                {
                    throw new InvalidOperationException("The connector service did not reload " + updateType + ".");
                }
            }
            finally
            {
                factory.Abort();
            }
        }

        /// <summary>
        /// The settings window's end of the internal service's log callback: writes the messages to the console.
        /// </summary>
        private class LogMessageCallback : IConnectorServiceCallbacks
        {
            public void LogMessage(string message, string technicalMessage, string messageType)
            {
                Console.WriteLine(messageType + ": " + message + " " + technicalMessage);
            }
        }

        /// <summary>
        /// Opens the settings window that the adaptor's DLL holds, for the adaptor's row in the local database.
        /// </summary>
        private static int openSettingsForm(int connectorAdaptorID, string databaseFile)
        {
            dbResult adaptorRow = LocalDatabaseConnector.executeQuery("SELECT ConnectorKey, AdaptorName, DLLName FROM connector_adaptor INNER JOIN connector_type ON (connector_type.connectorType_id = connector_adaptor.connectorType_id) WHERE ConnectorAdaptor_id = @connectorAdaptorID", databaseFile, new System.Collections.Generic.Dictionary<string, object> { { "@connectorAdaptorID", connectorAdaptorID } });
            if (!adaptorRow.result || adaptorRow.resultSet.Rows.Count != 1)
            {
                Console.Error.WriteLine("No adaptor with the ID " + connectorAdaptorID + " in " + databaseFile);
                return 1;
            }
            DataRow row = adaptorRow.resultSet.Rows[0];
            System.Reflection.Assembly adaptorDll = System.Reflection.Assembly.LoadFile(AppDomain.CurrentDomain.BaseDirectory + row["DLLName"]);
            foreach (Type type in adaptorDll.GetTypes())
            {
                if (typeof(IAccountingSettingsForm).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    ConnectorHostConfig.loadConfig();
                    UpdateRequestEvent.updateRequested += requestServiceUpdate;
                    Application.EnableVisualStyles();
                    IAccountingSettingsForm form = (IAccountingSettingsForm)Activator.CreateInstance(type, new object[] { databaseFile, connectorAdaptorID, row["ConnectorKey"].ToString(), row["AdaptorName"].ToString() });
                    // As the settings forms of 004 and 005 do, initialiseForm and showForm only say whether the window
                    // may open; the host shows it.
                    if (form.initialiseForm() && form.showForm())
                    {
                        Application.Run((Form)form);
                    }
                    return 0;
                }
            }
            Console.Error.WriteLine("The adaptor's DLL " + row["DLLName"] + " has no settings window.");
            return 1;
        }
    }
}
