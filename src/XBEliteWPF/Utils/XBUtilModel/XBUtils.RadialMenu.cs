using System;
using System.IO;

namespace XBEliteWPF.Utils.XBUtilModel
{
    /// <summary>
    /// This piece holds the member the radial-menu preset helper calls.
    /// </summary>
    public static partial class XBUtils
    {
        /// <summary>
        /// MAX_PATH less the terminating null.
        /// </summary>
        private const int MaxPathLength = 259;

        /// <summary>
        /// The file name, its name part shortened (the extension kept) so that the name combined
        /// with folderPath fits MAX_PATH.
        /// </summary>
        public static string NormalizeToMaxPathTrimFilename(string folderPath, string fileName)
        {
            int excess = Path.Combine(folderPath, fileName).Length - MaxPathLength;
            if (excess <= 0)
            {
                return fileName;
            }

            string name = Path.GetFileNameWithoutExtension(fileName);
            return name.Substring(0, Math.Max(0, name.Length - excess)) + Path.GetExtension(fileName);
        }
    }
}
