namespace ConnectorLibrary
{
    /// <summary>
    /// The settings window of an accounting adaptor. The window's class is created with the
    /// constructor (string databaseFile, int connectorAdaptorID, string adaptorKey, string
    /// adaptorName): the connector's database file and the ID, key and name of the adaptor whose
    /// settings it shows.
    /// </summary>
    public interface IAccountingSettingsForm
    {
        /// <summary>
        /// Prepares the window before it is shown.
        /// </summary>
        /// <returns>True if the window is ready</returns>
        bool initialiseForm();

        /// <summary>
        /// Called when the window is shown.
        /// </summary>
        /// <returns>True if the window can be shown</returns>
        bool showForm();

        /// <summary>
        /// Called when the window is closed.
        /// </summary>
        /// <returns>True if the window can close</returns>
        bool closeForm();
    }
}
