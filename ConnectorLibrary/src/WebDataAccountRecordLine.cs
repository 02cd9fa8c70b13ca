namespace ConnectorLibrary
{
    /// <summary>
    /// A line of a record (such as an invoice line) read from an accounting system's account.
    /// </summary>
    public class WebDataAccountRecordLine
    {
        /// <summary>
        /// The type of the line, such as "item".
        /// </summary>
        public string lineType = "";

        /// <summary>
        /// The code of the item on the line.
        /// </summary>
        public string lineItemCode = "";

        /// <summary>
        /// The ID of the line (or its item) in the accounting system.
        /// </summary>
        public string lineItemID = "";

        /// <summary>
        /// The quantity ordered.
        /// </summary>
        public decimal quantityOrdered = 0;

        /// <summary>
        /// The quantity delivered.
        /// </summary>
        public decimal quantityDelivered = 0;

        /// <summary>
        /// The quantity placed on back order.
        /// </summary>
        public decimal quantityBackordered = 0;

        /// <summary>
        /// The code of the line in another record that this line refers to (such as the order line).
        /// </summary>
        public string referenceLineCode = "";

        /// <summary>
        /// The item code of the line in another record that this line refers to.
        /// </summary>
        public string referenceLineItemCode = "";
    }
}
