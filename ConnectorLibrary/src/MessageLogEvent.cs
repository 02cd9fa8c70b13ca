using System;
using System.Collections.Generic;
using System.Reflection;

namespace ConnectorLibrary
{
    /// <summary>
    /// The connector's log. Each message has a type (DEBUG, INFO, WARNING, ERROR, ERROR_SEVERE,
    /// UPDATE). The connector properties choose which types are saved to the log table of the local
    /// database (SavedLogMessageTypes) and which are sent to the subscribed user interfaces
    /// (BoardcastLogMessageTypes); both hold a comma separated list of types.
    /// </summary>
    public class MessageLogEvent
    {
        public const string DEBUG = "DEBUG";
        public const string INFO = "INFO";
        public const string WARNING = "WARNING";
        public const string ERROR = "ERROR";
        public const string ERROR_SEVERE = "ERROR_SEVERE";

        /// <summary>
        /// Tells the user interfaces that records changed (for example "UPDATE_ORDERS") so they can
        /// reload them.
        /// </summary>
        public const string UPDATE = "UPDATE";

        /// <summary>
        /// The types saved or sent while the connector properties have not been loaded, and the values
        /// a new database starts with.
        /// </summary>
        public const string DEFAULT_SAVED_LOG_MESSAGE_TYPES = "INFO,WARNING,ERROR,ERROR_SEVERE";
        public const string DEFAULT_BOARDCAST_LOG_MESSAGE_TYPES = "INFO,WARNING,ERROR,ERROR_SEVERE,UPDATE";

        /// <summary>
        /// The user interfaces' callback contract and its callback operation
        /// (IConnectorServiceCallbacks.LogMessage(message, technicalMessage, messageType)).
        /// </summary>
        private const string CALLBACK_CONTRACT_NAME = "ConnectorServiceContract.IConnectorServiceCallbacks, ConnectorServiceContract";
        private const string CALLBACK_METHOD_NAME = "LogMessage";

        /// <summary>
        /// Logs a message: saves it to the local database's log table and sends it to the subscribed
        /// user interfaces when its type is set for each in the connector properties. Logging never
        /// throws.
        /// </summary>
        /// <param name="source">What the message comes from, such as an adaptor's name</param>
        /// <param name="message">The message for users</param>
        /// <param name="details">The technical details of the message</param>
        /// <param name="messageType">One of the message type constants of this class</param>
        public static void addMessage(string source, string message, string details, string messageType)
        {
            try
            {
                if (isMessageTypeSet("SavedLogMessageTypes", DEFAULT_SAVED_LOG_MESSAGE_TYPES, messageType))
                {
                    saveMessage(source, message, details, messageType);
                }

                if (isMessageTypeSet("BoardcastLogMessageTypes", DEFAULT_BOARDCAST_LOG_MESSAGE_TYPES, messageType))
                {
                    broadcastMessage(message, details, messageType);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// True when the comma separated list of message types held by the connector property names
        /// the message type. The default list applies while the property has not been loaded.
        /// </summary>
        private static bool isMessageTypeSet(string propertyName, string defaultMessageTypes, string messageType)
        {
            string messageTypes;
            if (!ConnectorHostConfig.connectorProperties.TryGetValue(propertyName, out messageTypes))
            {
                messageTypes = defaultMessageTypes;
            }

            foreach (string setMessageType in (messageTypes ?? "").Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (String.Equals(setMessageType.Trim(), messageType, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes the message to the log table of the connector's database. Nothing is written
        /// before the database location is set.
        /// </summary>
        private static void saveMessage(string source, string message, string details, string messageType)
        {
            if (String.IsNullOrEmpty(ConnectorHostConfig.localDataSourceLocation))
            {
                return;
            }

            LocalDatabaseConnector.executeNonQuery("INSERT INTO connector_log (LogDateTime, MessageSource, Message, TechnicalMessage, MessageType) VALUES (@logDateTime, @messageSource, @message, @technicalMessage, @messageType)",
                ConnectorHostConfig.localDataSourceLocation,
                new Dictionary<string, object>
                {
                    {"@logDateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")},
                    {"@messageSource", source ?? ""},
                    {"@message", message ?? ""},
                    {"@technicalMessage", details ?? ""},
                    {"@messageType", messageType ?? ""}
                });
        }

        /// <summary>
        /// Calls LogMessage on every subscribed user interface callback. A callback whose call fails
        /// (a closed user interface) is removed from the list.
        /// </summary>
        private static void broadcastMessage(string message, string details, string messageType)
        {
            List<object> callbacks;
            lock (ConnectorHostConfig.ConnectorUICallback)
            {
                callbacks = new List<object>(ConnectorHostConfig.ConnectorUICallback);
            }

            foreach (object callback in callbacks)
            {
                try
                {
                    // Called through the contract: a callback channel's own type (under Mono a proxy of
                    // IClientChannel) does not hold LogMessage.
                    MethodInfo logMessageMethod = Type.GetType(CALLBACK_CONTRACT_NAME, true).GetMethod(CALLBACK_METHOD_NAME);
                    logMessageMethod.Invoke(callback, new object[] { message ?? "", details ?? "", messageType ?? "" });
                }
                catch (Exception)
                {
                    lock (ConnectorHostConfig.ConnectorUICallback)
                    {
                        ConnectorHostConfig.ConnectorUICallback.Remove(callback);
                    }
                }
            }
        }
    }
}
