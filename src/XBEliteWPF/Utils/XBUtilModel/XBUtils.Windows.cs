using System;
using System.IO;
using JalraLia.NET.Common.Utils;

namespace XBEliteWPF.Utils.XBUtilModel
{
    public static partial class XBUtils
    {
        /// <summary>
        /// Whether the file's text starts with the given character (leading white space skipped),
        /// e.g. '{' for a JSON file. A built-in profile name (Default.rewasd, LizardMode.rewasd,
        /// ...) with no such file is read from the shipped profile. A file that cannot be read
        /// gives false.
        /// </summary>
        public static bool CheckProfileFirstChar(string filePath, char firstChar)
        {
            try
            {
                using (var reader = File.Exists(filePath) ? new StreamReader(filePath)
                    : new StreamReader(typeof(XBUtils).Assembly.GetManifestResourceStream("reWASDCommon.Profiles." + filePath)))
                {
                    int c;
                    while ((c = reader.Read()) != -1 && char.IsWhiteSpace((char)c))
                    {
                    }

                    return c == firstChar;
                }
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex);
                return false;
            }
        }
    }
}
