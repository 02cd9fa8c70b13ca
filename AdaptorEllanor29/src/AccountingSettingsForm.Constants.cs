using ConnectorLibrary;
using System.Windows.Forms;
namespace AdaptorEllanor29 {
	// Form for the Accounting Settings of the adaptor
	public partial class AccountingSettingsForm : Form, IAccountingSettingsForm{
		/// <summary>
		/// Static identifier of the connector kind, so the host can match this settings screen.
		/// </summary>
		public static readonly int CONNECTOR_TYPE_ID = ConnectorHostConfig.CONNECTOR_TYPE_ELLANOR29;
	}
}
