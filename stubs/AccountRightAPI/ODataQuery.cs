// Stand-in for the MYOB AccountRight API: the OData query options ($filter, $orderby) its list
// requests take, evaluated against the records of the stand-in's data files.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace AccountRightAPI
{
    /// <summary>
    /// Evaluates the OData $filter and $orderby options the AccountRight API takes on its list requests. $filter holds
    /// comparisons (eq, ne, gt, ge, lt, le) of property paths (Customer/UID) and literals ('text', guid'...',
    /// datetime'...', numbers, true, false, null), the functions substringof, startswith and endswith, and/or/not and
    /// parentheses. Text compares without regard to case, as the API does.
    /// </summary>
    public class ODataQuery
    {
        private readonly string text;
        private int position;

        private ODataQuery(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// Whether the record matches the filter (an empty filter matches every record).
        /// </summary>
        public static bool matches(string filter, JToken record)
        {
            if (String.IsNullOrWhiteSpace(filter))
            {
                return true;
            }
            ODataQuery query = new ODataQuery(filter);
            Func<JToken, object> expression = query.parseOr();
            query.skipSpaces();
            if (query.position < query.text.Length)
            {
                throw new FormatException("Unexpected text in $filter at position " + query.position + ": " + filter.Substring(query.position));
            }
            return isTrue(expression(record));
        }

        /// <summary>
        /// Sorts the records by the $orderby option: comma separated property paths, each optionally followed by asc or desc.
        /// </summary>
        public static List<JToken> orderBy(List<JToken> records, string orderBy)
        {
            if (String.IsNullOrWhiteSpace(orderBy))
            {
                return records;
            }
            List<KeyValuePair<string, bool>> keys = new List<KeyValuePair<string, bool>>();
            foreach (string part in orderBy.Split(','))
            {
                string[] words = part.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 0)
                {
                    keys.Add(new KeyValuePair<string, bool>(words[0], words.Length > 1 && words[1].ToLowerInvariant() == "desc"));
                }
            }
            List<JToken> sorted = new List<JToken>(records);
            // List.Sort is not stable: the original position breaks ties so equal records keep their order.
            Dictionary<JToken, int> originalPositions = new Dictionary<JToken, int>();
            for (int i = 0; i < records.Count; i++)
            {
                originalPositions[records[i]] = i;
            }
            sorted.Sort((a, b) =>
            {
                foreach (KeyValuePair<string, bool> key in keys)
                {
                    int result = compare(getPath(a, key.Key), getPath(b, key.Key));
                    if (result != 0)
                    {
                        return key.Value ? -result : result;
                    }
                }
                return originalPositions[a].CompareTo(originalPositions[b]);
            });
            return sorted;
        }

        #region parser

        private Func<JToken, object> parseOr()
        {
            Func<JToken, object> left = parseAnd();
            while (nextWordIs("or"))
            {
                Func<JToken, object> first = left, second = parseAnd();
                left = record => isTrue(first(record)) || isTrue(second(record));
            }
            return left;
        }

        private Func<JToken, object> parseAnd()
        {
            Func<JToken, object> left = parseComparison();
            while (nextWordIs("and"))
            {
                Func<JToken, object> first = left, second = parseComparison();
                left = record => isTrue(first(record)) && isTrue(second(record));
            }
            return left;
        }

        private Func<JToken, object> parseComparison()
        {
            if (nextWordIs("not"))
            {
                Func<JToken, object> operand = parseComparison();
                return record => !isTrue(operand(record));
            }
            Func<JToken, object> left = parsePrimary();
            // Only the six comparison operators are recognised here. The OData arithmetic
            // operators add, sub, mul, div and mod are not parsed, so a filter such as Price add 5
            // gt 10 stops after Price, leaves text behind, and matches throws a FormatException.
            foreach (string op in new string[] { "eq", "ne", "gt", "ge", "lt", "le" })
            {
                if (nextWordIs(op))
                {
                    Func<JToken, object> right = parsePrimary();
                    string comparison = op;
                    return record =>
                    {
                        object a = left(record), b = right(record);
                        if (comparison == "eq") { return compare(a, b) == 0 && (a == null) == (b == null); }
                        if (comparison == "ne") { return compare(a, b) != 0 || (a == null) != (b == null); }
                        if (a == null || b == null) { return false; }
                        int result = compare(a, b);
                        return comparison == "gt" ? result > 0 : comparison == "ge" ? result >= 0 : comparison == "lt" ? result < 0 : result <= 0;
                    };
                }
            }
            return left;
        }

        private Func<JToken, object> parsePrimary()
        {
            skipSpaces();
            if (position >= text.Length)
            {
                throw new FormatException("The $filter ends early: " + text);
            }
            char c = text[position];
            if (c == '(')
            {
                position++;
                Func<JToken, object> inner = parseOr();
                expect(')');
                return inner;
            }
            if (c == '\'')
            {
                string literal = readQuoted();
                return record => literal;
            }
            if (Char.IsDigit(c) || c == '-')
            {
                int start = position;
                position++;
                while (position < text.Length && (Char.IsDigit(text[position]) || text[position] == '.'))
                {
                    position++;
                }
                string numberText = text.Substring(start, position - start);
                // An OData number may carry a type suffix (1.5M, 2L).
                if (position < text.Length && "mMlLdDfF".IndexOf(text[position]) >= 0)
                {
                    position++;
                }
                decimal number = Decimal.Parse(numberText, CultureInfo.InvariantCulture);
                return record => number;
            }

            string name = readName();
            skipSpaces();
            if (position < text.Length && text[position] == '\'' && (name == "guid" || name == "datetime"))
            {
                string literal = readQuoted();
                if (name == "datetime")
                {
                    DateTime date = DateTime.Parse(literal, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                    return record => date;
                }
                return record => literal;
            }
            if (name == "true" || name == "false")
            {
                bool value = name == "true";
                return record => value;
            }
            if (name == "null")
            {
                return record => null;
            }
            if (position < text.Length && text[position] == '(')
            {
                position++;
                List<Func<JToken, object>> arguments = new List<Func<JToken, object>>();
                skipSpaces();
                while (position < text.Length && text[position] != ')')
                {
                    arguments.Add(parseOr());
                    skipSpaces();
                    if (position < text.Length && text[position] == ',')
                    {
                        position++;
                    }
                }
                expect(')');
                return function(name, arguments);
            }
            string path = name;
            return record => toValue(getPath(record, path));
        }

        private Func<JToken, object> function(string name, List<Func<JToken, object>> arguments)
        {
            // Only substringof, startswith and endswith are supported, each with exactly two
            // arguments. Any other function gives a FormatException, unlike the OData protocol,
            // which also defines functions such as tolower, length, indexof and year. For example,
            // tolower(Name) already fails the argument count check.
            if (arguments.Count != 2)
            {
                throw new FormatException("The function " + name + " takes two arguments.");
            }
            Func<JToken, object> first = arguments[0], second = arguments[1];
            switch (name.ToLowerInvariant())
            {
                // substringof(find, within)
                case "substringof":
                    return record => toText(second(record)).IndexOf(toText(first(record)), StringComparison.OrdinalIgnoreCase) >= 0;
                // startswith(within, find)
                case "startswith":
                    return record => toText(first(record)).StartsWith(toText(second(record)), StringComparison.OrdinalIgnoreCase);
                case "endswith":
                    return record => toText(first(record)).EndsWith(toText(second(record)), StringComparison.OrdinalIgnoreCase);
            }
            throw new FormatException("Unknown $filter function: " + name);
        }

        private string readName()
        {
            int start = position;
            while (position < text.Length && (Char.IsLetterOrDigit(text[position]) || text[position] == '_' || text[position] == '/'))
            {
                position++;
            }
            if (position == start)
            {
                throw new FormatException("Unexpected character in $filter at position " + position + ": " + text);
            }
            return text.Substring(start, position - start);
        }

        private string readQuoted()
        {
            position++;
            System.Text.StringBuilder value = new System.Text.StringBuilder();
            while (true)
            {
                if (position >= text.Length)
                {
                    throw new FormatException("Unclosed quote in $filter: " + text);
                }
                if (text[position] == '\'')
                {
                    // A doubled quote stands for one quote inside the literal.
                    if (position + 1 < text.Length && text[position + 1] == '\'')
                    {
                        value.Append('\'');
                        position += 2;
                        continue;
                    }
                    position++;
                    return value.ToString();
                }
                value.Append(text[position]);
                position++;
            }
        }

        private bool nextWordIs(string word)
        {
            skipSpaces();
            int end = position + word.Length;
            if (end <= text.Length && String.Compare(text, position, word, 0, word.Length, StringComparison.Ordinal) == 0
                && (end == text.Length || !Char.IsLetterOrDigit(text[end])))
            {
                position = end;
                return true;
            }
            return false;
        }

        private void expect(char c)
        {
            skipSpaces();
            if (position >= text.Length || text[position] != c)
            {
                throw new FormatException("Expected '" + c + "' in $filter at position " + position + ": " + text);
            }
            position++;
        }

        private void skipSpaces()
        {
            while (position < text.Length && Char.IsWhiteSpace(text[position]))
            {
                position++;
            }
        }

        #endregion

        #region values

        /// <summary>
        /// The token at an OData property path (Customer/UID) of the record, or null.
        /// </summary>
        public static JToken getPath(JToken record, string path)
        {
            JToken current = record;
            foreach (string name in path.Split('/'))
            {
                JObject currentObject = current as JObject;
                if (currentObject == null)
                {
                    return null;
                }
                current = currentObject.GetValue(name, StringComparison.OrdinalIgnoreCase);
            }
            return current;
        }

        private static object toValue(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return null;
            }
            switch (token.Type)
            {
                case JTokenType.Integer:
                case JTokenType.Float:
                    return token.Value<decimal>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                case JTokenType.Date:
                    return token.Value<DateTime>();
            }
            return token.ToString();
        }

        private static int compare(object a, object b)
        {
            if (a is JToken) { a = toValue((JToken)a); }
            if (b is JToken) { b = toValue((JToken)b); }
            if (a == null || b == null)
            {
                return a == null && b == null ? 0 : a == null ? -1 : 1;
            }
            DateTime dateA, dateB;
            if ((a is DateTime || b is DateTime) && toDate(a, out dateA) && toDate(b, out dateB))
            {
                return dateA.CompareTo(dateB);
            }
            decimal numberA, numberB;
            if ((a is decimal || b is decimal) && toNumber(a, out numberA) && toNumber(b, out numberB))
            {
                return numberA.CompareTo(numberB);
            }
            if (a is bool && b is bool)
            {
                return ((bool)a).CompareTo((bool)b);
            }
            return String.Compare(toText(a), toText(b), StringComparison.OrdinalIgnoreCase);
        }

        private static bool toDate(object value, out DateTime date)
        {
            if (value is DateTime)
            {
                date = (DateTime)value;
                return true;
            }
            return DateTime.TryParse(toText(value), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date);
        }

        private static bool toNumber(object value, out decimal number)
        {
            if (value is decimal)
            {
                number = (decimal)value;
                return true;
            }
            return Decimal.TryParse(toText(value), NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }

        private static string toText(object value)
        {
            if (value == null)
            {
                return "";
            }
            if (value is decimal)
            {
                return ((decimal)value).ToString(CultureInfo.InvariantCulture);
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            }
            return value.ToString();
        }

        private static bool isTrue(object value)
        {
            return value is bool && (bool)value;
        }

        #endregion
    }
}
