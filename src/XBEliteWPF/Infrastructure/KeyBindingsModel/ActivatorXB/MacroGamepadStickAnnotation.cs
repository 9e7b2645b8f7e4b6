/*
 * Annotates a stick move in a macro. The icon comes from the key's own mapping drawing, and the
 * text appears only for a partial deflection.
 */
using System.Windows.Media;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.XBUtilModel;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB
{
    /// <summary>
    /// A stick move: the direction's icon and, for a partial move, its deflection in percent.
    /// </summary>
    public class MacroGamepadStickAnnotation : BaseMacroAnnotation
    {
        private readonly short _deflectionPercentage;

        public MacroGamepadStickAnnotation(KeyScanCodeV2 key, short deflectionPercentage)
        {
            Key = key;
            _deflectionPercentage = deflectionPercentage;
        }

        public KeyScanCodeV2 Key { get; }

        public override MacroAnnotationType MacroAnnotationType => MacroAnnotationType.GamepadStick;

        public override Drawing Icon => XBUtils.GetAnnotationDrawingForBaseRewasdMapping(Key, true);

        /// <summary>
        /// Exactly 100 gives no text; any other value, including 0 or a negative number, prints as
        /// is, for example 50 becomes "50%".
        /// </summary>
        public override string Description => _deflectionPercentage != 100 ? $"{_deflectionPercentage}%" : null;
    }
}
