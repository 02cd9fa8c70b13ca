using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ConnectorLibrary
{
    /// <summary>
    /// A data hook of an adaptor preset: a named placeholder, written as {{hookName}} in the
    /// preset's text settings, that is replaced by a value given when the preset is loaded into an
    /// adaptor (such as a folder path or server name that differs between installations).
    /// </summary>
    public class AdaptorPresetDataHook
    {
        /// <summary>
        /// The name of the hook, as written between the braces.
        /// </summary>
        public string hookName = "";

        /// <summary>
        /// The value that replaces the hook when the preset is loaded.
        /// </summary>
        public string hookValue = "";

        /// <summary>
        /// Creates the regular expression that finds data hooks in text. Group 1 of a match holds the hook's name.
        /// </summary>
        public static Regex createDataHookRegularExpression()
        {
            return new Regex(@"\{\{([A-Za-z0-9_]+)\}\}");
        }

        /// <summary>
        /// Adds a data hook for each hook found in the text that is not in the collection yet. Null or empty text adds nothing.
        /// </summary>
        /// <param name="text">The text to look for hooks in.</param>
        /// <param name="dataHooks">The data hooks, by name. Created if null.</param>
        /// <param name="regExpDataHook">The expression from createDataHookRegularExpression.</param>
        public static void addDataHooksFromText(string text, ref Dictionary<string, AdaptorPresetDataHook> dataHooks, Regex regExpDataHook)
        {
            if (dataHooks == null)
            {
                dataHooks = new Dictionary<string, AdaptorPresetDataHook>();
            }
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            foreach (Match match in regExpDataHook.Matches(text))
            {
                string hookName = match.Groups[1].Value;
                if (!dataHooks.ContainsKey(hookName))
                {
                    dataHooks.Add(hookName, new AdaptorPresetDataHook { hookName = hookName });
                }
            }
        }

        /// <summary>
        /// Replaces each hook in the text by the value of the data hook of that name. Hooks with no data hook of their
        /// name are left as they are. Null text gives "".
        /// </summary>
        /// <param name="text">The text holding hooks.</param>
        /// <param name="dataHooks">The data hooks, by name.</param>
        /// <param name="regExpDataHook">The expression from createDataHookRegularExpression.</param>
        /// <returns>The text with the hooks replaced.</returns>
        public static string susbstituteDataHookInText(string text, Dictionary<string, AdaptorPresetDataHook> dataHooks, Regex regExpDataHook)
        {
            if (text == null)
            {
                return "";
            }
            if (dataHooks == null || dataHooks.Count == 0)
            {
                return text;
            }

            return regExpDataHook.Replace(text, match =>
            {
                AdaptorPresetDataHook dataHook;
                if (dataHooks.TryGetValue(match.Groups[1].Value, out dataHook) && dataHook != null)
                {
                    return dataHook.hookValue != null ? dataHook.hookValue : "";
                }
                return match.Value;
            });
        }
    }
}
