/*
 * Annotates a touchpad swipe or zoom step. It keeps the key together with an optional controller
 * type, and from the key it picks which of two drawing helpers renders the icon.
 */
using System.Windows.Media;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.XBUtilModel;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB
{
    /// <summary>
    /// A touchpad swipe or zoom, drawn for the virtual gamepad of the binding's config.
    /// </summary>
    public class MacroGamepadSwipeOrZoomAnnotation : BaseMacroAnnotation
    {
        private readonly ControllerTypeEnum? _controllerType;

        public MacroGamepadSwipeOrZoomAnnotation(KeyScanCodeV2 key, ControllerTypeEnum? controllerType)
        {
            Key = key;
            _controllerType = controllerType;
        }

        public KeyScanCodeV2 Key { get; }

        public override MacroAnnotationType MacroAnnotationType => MacroAnnotationType.GamepadSwipeOrZoom;

        /// <summary>
        /// The icon is rebuilt on each read. A key with a VirtualGamepadButton is drawn as that
        /// button for _controllerType; any other key falls back to its mapping drawing.
        /// </summary>
        public override Drawing Icon => Key.VirtualGamepadButton.HasValue
            ? XBUtils.GetAnnotationDrawingForGamepadButton(Key.VirtualGamepadButton.Value, _controllerType, false)
            : XBUtils.GetAnnotationDrawingForBaseRewasdMapping(Key, true);
    }
}
