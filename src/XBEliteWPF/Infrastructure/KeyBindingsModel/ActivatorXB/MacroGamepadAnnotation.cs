using System.Windows.Media;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.XBUtilModel;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB
{
    /// <summary>
    /// A gamepad button step. The overlay redraws it for its own controller type.
    /// </summary>
    public class MacroGamepadAnnotation : BaseMacroAnnotation
    {
        public MacroGamepadAnnotation(KeyScanCodeV2 key)
        {
            Key = key;
        }

        public KeyScanCodeV2 Key { get; }

        public override MacroAnnotationType MacroAnnotationType => MacroAnnotationType.Gamepad;

        public override Drawing Icon => XBUtils.GetAnnotationDrawingForBaseRewasdMapping(Key, true);
    }
}
