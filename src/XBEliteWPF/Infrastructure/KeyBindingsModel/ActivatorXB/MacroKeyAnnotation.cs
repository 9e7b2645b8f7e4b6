using System.Windows.Media;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.XBUtilModel;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB
{
    /// <summary>
    /// A keyboard or mouse key, drawn like a one-key mapping: its icon, and its short name when
    /// the key shows one.
    /// </summary>
    public class MacroKeyAnnotation : BaseMacroAnnotation
    {
        public KeyScanCodeV2 _key;

        public MacroKeyAnnotation(KeyScanCodeV2 key)
        {
            _key = key;
        }

        public override MacroAnnotationType MacroAnnotationType => MacroAnnotationType.Key;

        public override Drawing Icon => XBUtils.GetAnnotationDrawingForBaseRewasdMapping(_key, true);

        public override string Description => _key.IsVirtualKeyBindVisible ? _key.ShortFriendlyName : null;
    }
}
