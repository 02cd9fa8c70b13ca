namespace SAPbobsCOM
{

	/// <summary>
	/// SAP Business One types
	/// </summary>
	public enum BoFieldTypes
	{

		/// <summary>
		/// The values must stay 0 to 4 in this order, because the numbers are what get compared.
		/// </summary>
		db_Alpha = 0,

		db_Memo = 1,

		db_Numeric = 2,

		db_Date = 3,

		db_Float = 4
	}

}
