using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ConnectorLibrary
{
    /// <summary>
    /// Reads values out of JSON data (web service responses, and CSV or XML data converted to JSON)
    /// and evaluates the JSON expressions that data mappings may hold.
    ///
    /// Field paths are JSON paths (Newtonsoft SelectTokens syntax) relative to a record. The text
    /// {recordIndex}, {recordSetIndex} and {pageNumber} in a path is replaced by the current values
    /// first. A path matching no token gives the default value; a path matching several gives the
    /// first.
    ///
    /// Text holding the marker ==JSON-FUNC-EVAL== is a JSON expression: the marker is removed and
    /// each &lt;&lt;expression&gt;&gt; in the text is replaced by its value, taken from the given data. Text
    /// without the marker is returned as it is. An expression is one of:
    /// - a JSON path into the data, such as paymentRecord.records[{recordIndex}].amount;
    /// - a literal: 'text' or "text" (backslash escapes the quote), a number, true, false or null;
    /// - a function call name(argument, ...) whose arguments are expressions. The functions are:
    ///   json(x) x as JSON text; escapeJSON(x) x's text escaped for use inside JSON quotes;
    ///   urlEncode(x); xmlEncode(x); sqlEscape(x) doubles single quotes; upper(x); lower(x); trim(x);
    ///   concat(x, ...); replace(x, find, replacement); substring(x, start[, length]);
    ///   if(condition, then, else); equals(x, y); isEmpty(x); not(x);
    ///   add(x, y); subtract(x, y); multiply(x, y); divide(x, y); round(x[, decimals]);
    ///   formatDate(x[, format]) x as epoch milliseconds or date text, shown in local time;
    ///   now([format]); count(x) the number of values x selects; join(x[, separator]);
    ///   recordIndex(); recordSetIndex(); pageNumber().
    /// For example "==JSON-FUNC-EVAL==WHERE code='&lt;&lt;sqlEscape(keyRecordIDRaw)&gt;&gt;'" with
    /// keyRecordIDRaw "O'Neil" gives "WHERE code='O''Neil'".
    /// </summary>
    public static class UtilsDataParserWebServiceJSON
    {
        /// <summary>
        /// The marker that makes text a JSON expression.
        /// </summary>
        public const string JSON_FUNCTION_EVALUATION_MARKER = "==JSON-FUNC-EVAL==";

        private const string EXPRESSION_START = "<<";
        private const string EXPRESSION_END = ">>";
        private const string DEFAULT_DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";
        private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Creates the request parameters that JSON expressions read, holding the current date and time
        /// (currentDateTime as local "yyyy-MM-dd HH:mm:ss", currentDateTimeUTC as ISO 8601 and
        /// currentTimestamp as epoch milliseconds). Callers add their own parameters to it.
        /// </summary>
        public static JObject getRequestParams()
        {
            DateTime now = DateTime.Now;
            JObject requestParams = new JObject();
            requestParams["currentDateTime"] = now.ToString(DEFAULT_DATE_FORMAT, CultureInfo.InvariantCulture);
            requestParams["currentDateTimeUTC"] = now.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            requestParams["currentTimestamp"] = toEpochMilliseconds(now);
            return requestParams;
        }

        /// <summary>
        /// Evaluates text holding the ==JSON-FUNC-EVAL== marker against the data; other text is returned as it is.
        /// </summary>
        /// <param name="expressionText">The text to evaluate.</param>
        /// <param name="data">The data the expressions' JSON paths read from.</param>
        /// <param name="recordIndex">The index of the current record.</param>
        /// <param name="recordSetIndex">The index of the current record set.</param>
        /// <param name="pageNumber">The number of the current page, from 1.</param>
        /// <returns>The evaluated text ("" for null text).</returns>
        public static string evaluateJSONExpression(string expressionText, JToken data, int recordIndex = 0, int recordSetIndex = 0, int pageNumber = 1)
        {
            if (expressionText == null)
            {
                return "";
            }
            if (expressionText.IndexOf(JSON_FUNCTION_EVALUATION_MARKER, StringComparison.OrdinalIgnoreCase) < 0)
            {
                return expressionText;
            }

            string text = removeMarker(expressionText);
            ExpressionContext context = new ExpressionContext(data, recordIndex, recordSetIndex, pageNumber);
            StringBuilder result = new StringBuilder();

            int position = 0;
            while (position < text.Length)
            {
                int start = text.IndexOf(EXPRESSION_START, position, StringComparison.Ordinal);
                if (start < 0)
                {
                    result.Append(text, position, text.Length - position);
                    break;
                }
                result.Append(text, position, start - position);

                ExpressionParser parser = new ExpressionParser(text, start + EXPRESSION_START.Length, context);
                JToken value = parser.parseExpression();
                parser.skipWhiteSpace();
                if (!parser.startsWith(EXPRESSION_END))
                {
                    throw new Exception("The JSON expression starting at position " + start + " is not closed with " + EXPRESSION_END + ".");
                }
                result.Append(toText(value));
                position = parser.position + EXPRESSION_END.Length;
            }

            return result.ToString();
        }

        /// <summary>
        /// Gets a record field's value as text: "" when the field path is empty or matches nothing.
        /// </summary>
        public static string getRecordFieldValueString(string fieldPath, JToken record, int recordIndex, int recordSetIndex = 0, int pageNumber = 1)
        {
            return toText(getRecordFieldValue(fieldPath, record, recordIndex, recordSetIndex, pageNumber));
        }

        /// <summary>
        /// Gets a record field's value as a decimal number, or defaultValue when it is missing or not a number.
        /// </summary>
        public static decimal getRecordFieldValueDecimal(string fieldPath, JToken record, int recordIndex, decimal defaultValue = 0, int recordSetIndex = 0, int pageNumber = 1)
        {
            decimal value;
            if (tryGetDecimal(getRecordFieldValue(fieldPath, record, recordIndex, recordSetIndex, pageNumber), out value))
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// Gets a record field's value as a whole number, or 0 when it is missing or not a number. Decimals are truncated.
        /// </summary>
        public static int getRecordFieldValueInt(string fieldPath, JToken record, int recordIndex, int recordSetIndex = 0, int pageNumber = 1)
        {
            JToken token = getRecordFieldValue(fieldPath, record, recordIndex, recordSetIndex, pageNumber);
            if (token != null && token.Type == JTokenType.Boolean)
            {
                return token.Value<bool>() ? 1 : 0;
            }
            decimal value;
            if (tryGetDecimal(token, out value) && value >= int.MinValue && value <= int.MaxValue)
            {
                return (int)decimal.Truncate(value);
            }
            return 0;
        }

        /// <summary>
        /// Gets a record field's value as a long number, or 0 when it is missing or not a number. A date (a JSON date, or
        /// text that reads as a date) gives its epoch milliseconds, as the ecommerce standards documents hold dates.
        /// </summary>
        public static long getRecordFieldValueLong(string fieldPath, JToken record, int recordIndex, int recordSetIndex = 0, int pageNumber = 1)
        {
            JToken token = getRecordFieldValue(fieldPath, record, recordIndex, recordSetIndex, pageNumber);
            long value;
            if (tryGetLong(token, out value))
            {
                return value;
            }
            return 0;
        }

        /// <summary>
        /// Gets the token a field path (or a JSON expression) gives for a record, or null.
        /// </summary>
        private static JToken getRecordFieldValue(string fieldPath, JToken record, int recordIndex, int recordSetIndex, int pageNumber)
        {
            if (string.IsNullOrWhiteSpace(fieldPath) || record == null)
            {
                return null;
            }
            if (fieldPath.IndexOf(JSON_FUNCTION_EVALUATION_MARKER, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return new JValue(evaluateJSONExpression(fieldPath, record, recordIndex, recordSetIndex, pageNumber));
            }
            return selectValue(record, fieldPath, recordIndex, recordSetIndex, pageNumber, false);
        }

        /// <summary>
        /// Selects the tokens a JSON path gives in the data, after replacing the index hooks in it. No match gives null;
        /// several matches give the first, or all of them in an array when allMatches is set.
        /// </summary>
        private static JToken selectValue(JToken data, string path, int recordIndex, int recordSetIndex, int pageNumber, bool allMatches)
        {
            if (data == null)
            {
                return null;
            }
            string evaluatedPath = path.Trim()
                .Replace("{recordIndex}", recordIndex.ToString(CultureInfo.InvariantCulture))
                .Replace("{recordSetIndex}", recordSetIndex.ToString(CultureInfo.InvariantCulture))
                .Replace("{pageNumber}", pageNumber.ToString(CultureInfo.InvariantCulture));

            List<JToken> tokens = new List<JToken>(data.SelectTokens(evaluatedPath));
            if (tokens.Count == 0)
            {
                return null;
            }
            if (tokens.Count == 1 || !allMatches)
            {
                return tokens[0];
            }
            return new JArray(tokens);
        }

        private static string removeMarker(string text)
        {
            StringBuilder result = new StringBuilder();
            int position = 0;
            int index;
            while ((index = text.IndexOf(JSON_FUNCTION_EVALUATION_MARKER, position, StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                result.Append(text, position, index - position);
                position = index + JSON_FUNCTION_EVALUATION_MARKER.Length;
            }
            result.Append(text, position, text.Length - position);
            return result.ToString();
        }

        #region Value conversions

        /// <summary>
        /// The text of a value: "" for none, the plain text of a single value, JSON for objects and arrays.
        /// </summary>
        private static string toText(JToken token)
        {
            if (token == null)
            {
                return "";
            }
            switch (token.Type)
            {
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return "";
                case JTokenType.Object:
                case JTokenType.Array:
                    return token.ToString(Formatting.None);
                case JTokenType.Date:
                    object dateValue = ((JValue)token).Value;
                    if (dateValue is DateTimeOffset)
                    {
                        return ((DateTimeOffset)dateValue).ToString("yyyy-MM-ddTHH:mm:ss.FFFFFFFzzz", CultureInfo.InvariantCulture);
                    }
                    return ((DateTime)dateValue).ToString("yyyy-MM-ddTHH:mm:ss.FFFFFFFK", CultureInfo.InvariantCulture);
                case JTokenType.Boolean:
                    return token.Value<bool>() ? "true" : "false";
                default:
                    object value = ((JValue)token).Value;
                    return value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        private static bool tryGetDecimal(JToken token, out decimal value)
        {
            value = 0;
            if (token == null)
            {
                return false;
            }
            if (token.Type == JTokenType.Integer || token.Type == JTokenType.Float)
            {
                try
                {
                    value = Convert.ToDecimal(((JValue)token).Value, CultureInfo.InvariantCulture);
                    return true;
                }
                catch (OverflowException)
                {
                    return false;
                }
            }
            string text = toText(token).Trim();
            return decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        private static bool tryGetLong(JToken token, out long value)
        {
            value = 0;
            if (token == null)
            {
                return false;
            }
            if (token.Type == JTokenType.Date)
            {
                object dateValue = ((JValue)token).Value;
                value = dateValue is DateTimeOffset ? toEpochMilliseconds(((DateTimeOffset)dateValue).UtcDateTime) : toEpochMilliseconds((DateTime)dateValue);
                return true;
            }
            decimal number;
            if (tryGetDecimal(token, out number))
            {
                if (number < long.MinValue || number > long.MaxValue)
                {
                    return false;
                }
                value = (long)decimal.Truncate(number);
                return true;
            }
            DateTime date;
            if (token.Type == JTokenType.String && DateTime.TryParse(token.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                value = toEpochMilliseconds(date);
                return true;
            }
            return false;
        }

        private static long toEpochMilliseconds(DateTime date)
        {
            DateTime utcDate = date.Kind == DateTimeKind.Utc ? date : date.ToUniversalTime();
            return (long)(utcDate - EPOCH).TotalMilliseconds;
        }

        private static bool toBoolean(JToken token)
        {
            if (token == null)
            {
                return false;
            }
            switch (token.Type)
            {
                case JTokenType.Boolean:
                    return token.Value<bool>();
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return false;
                case JTokenType.Integer:
                case JTokenType.Float:
                    decimal number;
                    return tryGetDecimal(token, out number) && number != 0;
                case JTokenType.Array:
                case JTokenType.Object:
                    return token.HasValues;
                default:
                    string text = toText(token).Trim();
                    return text.Length > 0 && !text.Equals("false", StringComparison.OrdinalIgnoreCase) && text != "0" && !text.Equals("N", StringComparison.OrdinalIgnoreCase);
            }
        }

        private static decimal toDecimal(JToken token)
        {
            decimal value;
            tryGetDecimal(token, out value);
            return value;
        }

        #endregion

        #region Expression evaluation

        /// <summary>
        /// The data and positions a JSON expression is evaluated with.
        /// </summary>
        private class ExpressionContext
        {
            public JToken data;
            public int recordIndex;
            public int recordSetIndex;
            public int pageNumber;

            public ExpressionContext(JToken data, int recordIndex, int recordSetIndex, int pageNumber)
            {
                this.data = data;
                this.recordIndex = recordIndex;
                this.recordSetIndex = recordSetIndex;
                this.pageNumber = pageNumber;
            }
        }

        /// <summary>
        /// Reads and evaluates one expression of the text, from a position onwards.
        /// </summary>
        private class ExpressionParser
        {
            private readonly string text;
            private readonly ExpressionContext context;
            public int position;

            public ExpressionParser(string text, int position, ExpressionContext context)
            {
                this.text = text;
                this.position = position;
                this.context = context;
            }

            public void skipWhiteSpace()
            {
                while (position < text.Length && char.IsWhiteSpace(text[position]))
                {
                    position++;
                }
            }

            public bool startsWith(string value)
            {
                return string.CompareOrdinal(text, position, value, 0, value.Length) == 0;
            }

            public JToken parseExpression()
            {
                skipWhiteSpace();
                if (position >= text.Length)
                {
                    throw new Exception("A JSON expression is missing at the end of the text.");
                }

                char c = text[position];
                if (c == '\'' || c == '"')
                {
                    return new JValue(readQuotedText(c));
                }
                if (char.IsDigit(c) || (c == '-' && position + 1 < text.Length && char.IsDigit(text[position + 1])))
                {
                    return readNumber();
                }

                if (char.IsLetter(c) || c == '_')
                {
                    int nameEnd = position;
                    while (nameEnd < text.Length && (char.IsLetterOrDigit(text[nameEnd]) || text[nameEnd] == '_'))
                    {
                        nameEnd++;
                    }
                    string name = text.Substring(position, nameEnd - position);
                    int afterName = nameEnd;
                    while (afterName < text.Length && char.IsWhiteSpace(text[afterName]))
                    {
                        afterName++;
                    }
                    if (afterName < text.Length && text[afterName] == '(')
                    {
                        position = afterName + 1;
                        return callFunction(name, readArguments());
                    }
                    bool nameEndsPath = nameEnd >= text.Length || (text[nameEnd] != '.' && text[nameEnd] != '[');
                    if (nameEndsPath && (name == "true" || name == "false"))
                    {
                        position = nameEnd;
                        return new JValue(name == "true");
                    }
                    if (nameEndsPath && name == "null")
                    {
                        position = nameEnd;
                        return JValue.CreateNull();
                    }
                }

                string path = readPath();
                if (path.Length == 0)
                {
                    throw new Exception("Unexpected character '" + c + "' in the JSON expression at position " + position + ".");
                }
                return selectValue(context.data, path, context.recordIndex, context.recordSetIndex, context.pageNumber, true);
            }

            private string readQuotedText(char quote)
            {
                StringBuilder value = new StringBuilder();
                position++;
                while (position < text.Length)
                {
                    char c = text[position];
                    if (c == '\\' && position + 1 < text.Length)
                    {
                        value.Append(text[position + 1]);
                        position += 2;
                        continue;
                    }
                    if (c == quote)
                    {
                        position++;
                        return value.ToString();
                    }
                    value.Append(c);
                    position++;
                }
                throw new Exception("A text value in the JSON expression is not closed with " + quote + ".");
            }

            private JToken readNumber()
            {
                int start = position;
                position++;
                while (position < text.Length && (char.IsDigit(text[position]) || text[position] == '.'))
                {
                    position++;
                }
                string number = text.Substring(start, position - start);
                long whole;
                if (long.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out whole))
                {
                    return new JValue(whole);
                }
                return new JValue(decimal.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture));
            }

            /// <summary>
            /// Reads a JSON path up to a comma, closing parenthesis, white space or the end of the expression that is not
            /// inside brackets, parentheses or quotes.
            /// </summary>
            private string readPath()
            {
                int start = position;
                int depth = 0;
                char quote = '\0';
                while (position < text.Length)
                {
                    char c = text[position];
                    if (quote != '\0')
                    {
                        if (c == quote)
                        {
                            quote = '\0';
                        }
                    }
                    else if (c == '\'' || c == '"')
                    {
                        quote = c;
                    }
                    else if (c == '[' || c == '(')
                    {
                        depth++;
                    }
                    else if (c == ']' || (c == ')' && depth > 0))
                    {
                        depth--;
                    }
                    else if (depth == 0 && (c == ',' || c == ')' || char.IsWhiteSpace(c) || startsWith(EXPRESSION_END)))
                    {
                        break;
                    }
                    position++;
                }
                return text.Substring(start, position - start);
            }

            private List<JToken> readArguments()
            {
                List<JToken> arguments = new List<JToken>();
                skipWhiteSpace();
                if (position < text.Length && text[position] == ')')
                {
                    position++;
                    return arguments;
                }
                while (true)
                {
                    arguments.Add(parseExpression());
                    skipWhiteSpace();
                    if (position >= text.Length)
                    {
                        throw new Exception("A function in the JSON expression is not closed with ')'.");
                    }
                    if (text[position] == ',')
                    {
                        position++;
                        continue;
                    }
                    if (text[position] == ')')
                    {
                        position++;
                        return arguments;
                    }
                    throw new Exception("Unexpected character '" + text[position] + "' in the JSON expression at position " + position + ".");
                }
            }

            private JToken argument(List<JToken> arguments, int index)
            {
                return index < arguments.Count ? arguments[index] : null;
            }

            private void requireArguments(string name, List<JToken> arguments, int minimum)
            {
                if (arguments.Count < minimum)
                {
                    throw new Exception("The JSON expression function " + name + " needs at least " + minimum + " argument(s).");
                }
            }

            private JToken callFunction(string name, List<JToken> arguments)
            {
                switch (name.ToLowerInvariant())
                {
                    case "json":
                        requireArguments(name, arguments, 1);
                        return new JValue(arguments[0] == null ? "null" : arguments[0].ToString(Formatting.None));
                    case "escapejson":
                        requireArguments(name, arguments, 1);
                        string quoted = JsonConvert.ToString(toText(arguments[0]));
                        return new JValue(quoted.Substring(1, quoted.Length - 2));
                    case "urlencode":
                        requireArguments(name, arguments, 1);
                        return new JValue(Uri.EscapeDataString(toText(arguments[0])));
                    case "xmlencode":
                        requireArguments(name, arguments, 1);
                        return new JValue(System.Security.SecurityElement.Escape(toText(arguments[0])));
                    case "sqlescape":
                        requireArguments(name, arguments, 1);
                        return new JValue(toText(arguments[0]).Replace("'", "''"));
                    case "upper":
                        requireArguments(name, arguments, 1);
                        return new JValue(toText(arguments[0]).ToUpperInvariant());
                    case "lower":
                        requireArguments(name, arguments, 1);
                        return new JValue(toText(arguments[0]).ToLowerInvariant());
                    case "trim":
                        requireArguments(name, arguments, 1);
                        return new JValue(toText(arguments[0]).Trim());
                    case "concat":
                        StringBuilder joined = new StringBuilder();
                        foreach (JToken value in arguments)
                        {
                            joined.Append(toText(value));
                        }
                        return new JValue(joined.ToString());
                    case "replace":
                        requireArguments(name, arguments, 3);
                        string find = toText(arguments[1]);
                        return new JValue(find.Length == 0 ? toText(arguments[0]) : toText(arguments[0]).Replace(find, toText(arguments[2])));
                    case "substring":
                        requireArguments(name, arguments, 2);
                        string source = toText(arguments[0]);
                        int start = Math.Min(Math.Max((int)toDecimal(arguments[1]), 0), source.Length);
                        int length = arguments.Count > 2 ? Math.Min(Math.Max((int)toDecimal(arguments[2]), 0), source.Length - start) : source.Length - start;
                        return new JValue(source.Substring(start, length));
                    case "if":
                        requireArguments(name, arguments, 2);
                        return toBoolean(arguments[0]) ? arguments[1] : argument(arguments, 2);
                    case "equals":
                        requireArguments(name, arguments, 2);
                        return new JValue(toText(arguments[0]) == toText(arguments[1]));
                    case "isempty":
                        requireArguments(name, arguments, 1);
                        JToken checkedValue = arguments[0];
                        return new JValue(checkedValue == null || ((checkedValue.Type == JTokenType.Array || checkedValue.Type == JTokenType.Object) ? !checkedValue.HasValues : toText(checkedValue).Length == 0));
                    case "not":
                        requireArguments(name, arguments, 1);
                        return new JValue(!toBoolean(arguments[0]));
                    case "add":
                        requireArguments(name, arguments, 2);
                        return new JValue(toDecimal(arguments[0]) + toDecimal(arguments[1]));
                    case "subtract":
                        requireArguments(name, arguments, 2);
                        return new JValue(toDecimal(arguments[0]) - toDecimal(arguments[1]));
                    case "multiply":
                        requireArguments(name, arguments, 2);
                        return new JValue(toDecimal(arguments[0]) * toDecimal(arguments[1]));
                    case "divide":
                        requireArguments(name, arguments, 2);
                        decimal divisor = toDecimal(arguments[1]);
                        if (divisor == 0)
                        {
                            throw new Exception("The JSON expression function divide was given a divisor of 0.");
                        }
                        return new JValue(toDecimal(arguments[0]) / divisor);
                    case "round":
                        requireArguments(name, arguments, 1);
                        int decimals = arguments.Count > 1 ? Math.Min(Math.Max((int)toDecimal(arguments[1]), 0), 28) : 0;
                        return new JValue(Math.Round(toDecimal(arguments[0]), decimals, MidpointRounding.AwayFromZero));
                    case "formatdate":
                        requireArguments(name, arguments, 1);
                        long milliseconds;
                        if (!tryGetLong(arguments[0], out milliseconds))
                        {
                            return new JValue("");
                        }
                        DateTime date = EPOCH.AddMilliseconds(milliseconds).ToLocalTime();
                        return new JValue(date.ToString(arguments.Count > 1 ? toText(arguments[1]) : DEFAULT_DATE_FORMAT, CultureInfo.InvariantCulture));
                    case "now":
                        return new JValue(DateTime.Now.ToString(arguments.Count > 0 ? toText(arguments[0]) : DEFAULT_DATE_FORMAT, CultureInfo.InvariantCulture));
                    case "count":
                        requireArguments(name, arguments, 1);
                        JToken counted = arguments[0];
                        return new JValue(counted == null || counted.Type == JTokenType.Null ? 0 : (counted.Type == JTokenType.Array ? ((JArray)counted).Count : 1));
                    case "join":
                        requireArguments(name, arguments, 1);
                        string separator = arguments.Count > 1 ? toText(arguments[1]) : ",";
                        JToken list = arguments[0];
                        if (list == null || list.Type != JTokenType.Array)
                        {
                            return new JValue(toText(list));
                        }
                        List<string> items = new List<string>();
                        foreach (JToken item in list)
                        {
                            items.Add(toText(item));
                        }
                        return new JValue(string.Join(separator, items));
                    case "recordindex":
                        return new JValue(context.recordIndex);
                    case "recordsetindex":
                        return new JValue(context.recordSetIndex);
                    case "pagenumber":
                        return new JValue(context.pageNumber);
                    default:
                        throw new Exception("The JSON expression function " + name + " is not known.");
                }
            }
        }

        #endregion
    }
}
