using System.Windows;
using System.Windows.Media;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace XBEliteWPF.Utils.XBUtilModel
{
    /// <summary>
    /// This piece holds the members the key and command mappings call.
    /// </summary>
    public static partial class XBUtils
    {
        /// <summary>
        /// Finds the host application's drawing for a mapping, keyed "Uri" + Description (as the
        /// "UriRumble" drawing). Null when there is no application or no such resource, so the
        /// caller shows the mapping's name instead (see IsVirtualKeyBindVisible). Both callers ask
        /// for the annotation drawing; there is one drawing per mapping.
        /// </summary>
        public static Drawing GetAnnotationDrawingForBaseRewasdMapping(BaseRewasdMapping mapping, bool isAnnotation)
        {
            // Called from the table's constructors: reads only Description, never the table.
            if (string.IsNullOrEmpty(mapping?.Description))
                return null;

            return Application.Current?.TryFindResource("Uri" + mapping.Description) as Drawing;
        }

        /// <summary>
        /// Finds the host application's icon for a key, keyed "Ico" + Description; null when there
        /// is none.
        /// </summary>
        public static ImageSource GetAnnotationIcoImageForKeyScanCode(KeyScanCodeV2 keyScanCode)
        {
            if (string.IsNullOrEmpty(keyScanCode?.Description))
                return null;

            return Application.Current?.TryFindResource("Ico" + keyScanCode.Description) as ImageSource;
        }
    }
}
