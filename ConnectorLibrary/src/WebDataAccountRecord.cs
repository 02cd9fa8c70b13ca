namespace ConnectorLibrary
{
    /// <summary>
    /// A record (such as an invoice) read from an accounting system's account, together with its lines.
    /// </summary>
    public class WebDataAccountRecord
    {
        /// <summary>
        /// The record type of an invoice.
        /// </summary>
        public const string RECORD_TYPE_INVOICE = EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE;

        /// <summary>
        /// The ID of the record in the accounting system.
        /// </summary>
        public string recordID = "";

        /// <summary>
        /// The number of the record shown to people (such as the invoice number).
        /// </summary>
        public string recordNumber = "";

        /// <summary>
        /// The ID of another record this record refers to, or a key used to find its lines.
        /// </summary>
        public string referenceRecordID = "";

        /// <summary>
        /// The date the record was created, as the accounting system gives it.
        /// </summary>
        public string creationDate = "";

        /// <summary>
        /// The date of the record, as the accounting system gives it.
        /// </summary>
        public string recordDate = "";

        /// <summary>
        /// The ID of the account the record belongs to in the accounting system.
        /// </summary>
        public string accountingAccountID = "";

        /// <summary>
        /// The lines of the record.
        /// </summary>
        public WebDataAccountRecordLine[] recordLines = new WebDataAccountRecordLine[0];
    }
}
