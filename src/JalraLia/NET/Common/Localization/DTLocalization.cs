using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace JalraLia.NET.Common.Localization
{
    /// <summary>
    /// The texts of the program by string id. They come from the embedded table StringTable.txt,
    /// one "id&lt;TAB&gt;text" line per string; "\n" in a text stands for a line break.
    /// </summary>
    public static class DTLocalization
    {
        private const string TABLE_RESOURCE_NAME = "JalraLia.NET.Common.Localization.StringTable.txt";

        private static readonly Lazy<Dictionary<int, string>> _strings = new Lazy<Dictionary<int, string>>(LoadTable);

        /// <summary>
        /// An id that the table lacks gives an empty string.
        /// </summary>
        public static string GetString(int stringId)
        {
            return _strings.Value.TryGetValue(stringId, out string text) ? text : string.Empty;
        }

        private static Dictionary<int, string> LoadTable()
        {
            var table = new Dictionary<int, string>();
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(TABLE_RESOURCE_NAME))
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0)
                    {
                        table[int.Parse(line.Substring(0, tab))] = line.Substring(tab + 1).Replace("\\n", "\n");
                    }
                }
            }

            return table;
        }
    }
}
