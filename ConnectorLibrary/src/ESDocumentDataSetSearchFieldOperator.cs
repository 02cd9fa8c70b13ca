/*
 * Defines ten search-field comparison operators, each pairing a numeric ID with a readable label,
 * plus string delimiters for joining several field values. The shared instances are built in
 * static field initializers, which run in textual order, so each single operator exists before the
 * OPERATORS array collects them. Each ID constant equals that operator's position in OPERATORS, so
 * an ID from 0 to 9 can index the array directly.
 */
using System;

namespace ConnectorLibrary
{
    public class ESDocumentDataSetSearchFieldOperator
    {
        /// <summary>
        /// The ID constants are declared further down, but as compile-time constants they already
        /// hold their values when these initializers run.
        /// </summary>
        public static ESDocumentDataSetSearchFieldOperator OPERATOR_CONTAINS = new ESDocumentDataSetSearchFieldOperator() {operatorID = OPERATOR_CONTAINS_ID, operatorLabel = "contains"};
        public static ESDocumentDataSetSearchFieldOperator OPERATOR_NOT_CONTAINS = new ESDocumentDataSetSearchFieldOperator() { operatorID = OPERATOR_NOT_CONTAINS_ID, operatorLabel = "doesn't contain" };
        public static ESDocumentDataSetSearchFieldOperator OPERATOR_EQUALS = new ESDocumentDataSetSearchFieldOperator() { operatorID = OPERATOR_EQUALS_ID, operatorLabel = "equals" };
        public static ESDocumentDataSetSearchFieldOperator OPERATOR_NOT_EQUALS = new ESDocumentDataSetSearchFieldOperator() { operatorID = OPERATOR_NOT_EQUALS_ID, operatorLabel = "not equal to" };
        public static ESDocumentDataSetSearchFieldOperator OPERATOR_STARTS_WITH = new ESDocumentDataSetSearchFieldOperator() { operatorID = OPERATOR_STARTS_WITH_ID, operatorLabel = "starts with" };
        public static ESDocumentDataSetSearchFieldOperator OPERATOR_ENDS_WITH = new ESDocumentDataSetSearchFieldOperator() { operatorID = OPERATOR_ENDS_WITH_ID, operatorLabel = "ends with" };
        public static ESDocumentDataSetSearchFieldOperator OPERATOR_BETWEEN = new ESDocumentDataSetSearchFieldOperator() { operatorID = OPERATOR_BETWEEN_ID, operatorLabel = "is between" };
        public static ESDocumentDataSetSearchFieldOperator OPERATOR_NOT_BETWEEN = new ESDocumentDataSetSearchFieldOperator() { operatorID = OPERATOR_NOT_BETWEEN_ID, operatorLabel = "is not between" };
        public static ESDocumentDataSetSearchFieldOperator OPERATOR_IN_LIST = new ESDocumentDataSetSearchFieldOperator() { operatorID = OPERATOR_IN_LIST_ID, operatorLabel = "is in list" };
        public static ESDocumentDataSetSearchFieldOperator OPERATOR_NOT_IN_LIST = new ESDocumentDataSetSearchFieldOperator() { operatorID = OPERATOR_NOT_IN_LIST_ID, operatorLabel = "is not in list" };
        /// <summary>
        /// Must stay below the ten fields above, since a static initializer placed earlier would
        /// fill the array with nulls. Entry order matches the IDs, e.g. OPERATOR_BETWEEN_ID is 6
        /// and OPERATORS[6] is OPERATOR_BETWEEN.
        /// </summary>
        public static ESDocumentDataSetSearchFieldOperator[] OPERATORS = new ESDocumentDataSetSearchFieldOperator[] { OPERATOR_CONTAINS, OPERATOR_NOT_CONTAINS, OPERATOR_EQUALS, OPERATOR_NOT_EQUALS, OPERATOR_STARTS_WITH, OPERATOR_ENDS_WITH, OPERATOR_BETWEEN, OPERATOR_NOT_BETWEEN, OPERATOR_IN_LIST, OPERATOR_NOT_IN_LIST };

        public const int OPERATOR_CONTAINS_ID = 0;
        public const int OPERATOR_NOT_CONTAINS_ID = 1;
        public const int OPERATOR_EQUALS_ID = 2;
        public const int OPERATOR_NOT_EQUALS_ID = 3;
        public const int OPERATOR_STARTS_WITH_ID = 4;
        public const int OPERATOR_ENDS_WITH_ID = 5;
        public const int OPERATOR_BETWEEN_ID = 6;
        public const int OPERATOR_NOT_BETWEEN_ID = 7;
        public const int OPERATOR_IN_LIST_ID = 8;
        public const int OPERATOR_NOT_IN_LIST_ID = 9;

        /// <summary>
        /// Both delimiters carry a space on each side, so two values joined with the between
        /// delimiter read as "10 &amp;&amp; 20".
        /// </summary>
        public const String FIND_FIELD_VALUE_BETWEEN_DELIMITER = " && ";
        public const String FIND_FIELD_VALUE_LIST_DELIMITER = " || ";

        public const String FIND_FIELD_VALUE_NAME_DELIMITER = " >> ";

        /// <summary>
        /// For the predefined instances this holds one of the *_ID constants above.
        /// </summary>
        public int operatorID;
        public String operatorLabel;
    }
}
