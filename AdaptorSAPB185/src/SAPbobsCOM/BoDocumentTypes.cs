namespace SAPbobsCOM
{

	/// <summary>
	/// SAP Business One types
	/// </summary>
	public enum BoDocumentTypes
	{

		/// <summary>
		/// Keep the explicit numbers, because the enum is used by its numeric value.
		/// </summary>
		dDocument_Items = 0,

		dDocument_Service = 1
	}

}
