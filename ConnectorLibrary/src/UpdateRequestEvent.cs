using System;

namespace ConnectorLibrary
{
    /// <summary>
    /// Carries the update requests of the settings windows to the running connector service. A
    /// window calls requestUpdate after it saves settings to the connector's database; the host
    /// application handles the request (updateRequested) by asking the service to reload what
    /// changed.
    /// </summary>
    public static class UpdateRequestEvent
    {
        /// <summary>
        /// Reload an adaptor's settings and properties. Parameters: the adaptor's key.
        /// </summary>
        public const string CONNECTOR_PROPERTIES_UPDATE = "CONNECTOR_PROPERTIES_UPDATE";

        /// <summary>
        /// Reload one data mapping of an adaptor. Parameters: the connector adaptor ID and the data
        /// mapping ID.
        /// </summary>
        public const string ADAPTOR_DATA_MAPPING_UPDATE = "ADAPTOR_DATA_MAPPING_UPDATE";

        /// <summary>
        /// The scheduler action that reloads every data export schedule from the database.
        /// </summary>
        public const string CONNECTOR_SCHEDULER_ACTIONS_RELOAD = "RELOAD";

        /// <summary>
        /// Handles an update request.
        /// </summary>
        /// <param name="updateType">One of the _UPDATE constants of this class</param>
        /// <param name="updateParameters">The parameters of the update type</param>
        public delegate void UpdateRequestHandler(string updateType, string[] updateParameters);

        /// <summary>
        /// Raised for each update request. A handler throws when the service cannot be reached.
        /// </summary>
        public static event UpdateRequestHandler updateRequested;

        /// <summary>
        /// Asks the connector service to reload what the update type names.
        /// </summary>
        /// <exception cref="InvalidOperationException">No handler passes requests to the service</exception>
        public static void requestUpdate(string updateType, string[] updateParameters)
        {
            UpdateRequestHandler handler = updateRequested;
            if (handler == null)
            {
                throw new InvalidOperationException("No connector service is listening for update requests.");
            }
            handler(updateType, updateParameters);
        }
    }
}
