using System.Linq;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups
{
    /// <summary>
    /// A physical touchpad or trackpad. In digital mode its directions act as buttons, in analog
    /// mode the pad acts as a stick, mouse or touchpad.
    /// </summary>
    public abstract class BaseTouchpadDirectionalGroup : BaseDirectionalAnalogGroup
    {
        protected BaseTouchpadDirectionalGroup(BaseXBBindingCollection baseHostCollection)
            : base(baseHostCollection)
        {
        }

        public bool IsTouchpad1 => this is Touchpad1DirectionalGroup;
        public bool IsTouchpad2 => this is Touchpad2DirectionalGroup;

        public override bool IsDiagonalDirectionsAllowed => true;

        /// <summary>
        /// A touchpad has one dead zone and no separate Y zones.
        /// </summary>
        public override bool IsZonesShapeChangeAllowed => false;

        public override ushort DefaultXLow => 100;
        public override ushort DefaultYLow => 100;

        public override ushort DefaultMouseSmoothing => 32;

        public bool TouchpadAnalogMode { get; set; }
        public bool TouchpadDigitalMode { get; set; }

        public bool? TouchpadZoneClickRequired { get; set; }

        public abstract GamepadButton Tap { get; }

        public XBBinding TapValue => HostCollection[Tap];

        /// <summary>
        /// Without a stored choice, zones of a Steam trackpad need a click and other touchpads
        /// react to touch.
        /// </summary>
        public bool GetTouchpadZoneClickRequired(ControllerTypeEnum controllerType)
        {
            return TouchpadZoneClickRequired ?? controllerType.IsAnySteam();
        }

        /// <summary>
        /// Digital mode with at least one direction (or an enabled diagonal) mapped to something
        /// virtual.
        /// </summary>
        public bool IsDigitalMode => TouchpadDigitalMode && (IsAnyDirectionVirtualMappingPresent
            || (IsDiagonalDirections && new[] { UpLeft, UpRight, DownLeft, DownRight }.Any(b => HostCollection[b].IsAnyActivatorVirtualMappingPresent)));

        public bool IsXDirectionVirtualMappingPresent => LeftDirectionValue.IsAnyActivatorVirtualMappingPresent || RightDirectionValue.IsAnyActivatorVirtualMappingPresent;

        public abstract bool IsAllowed(ControllerTypeEnum controllerType);

        public bool IsAnalogModeVirtualStickAllowed(ControllerTypeEnum controllerType) => TouchpadAnalogMode && IsAllowed(controllerType);

        public bool IsAnalogModeVirtualMouseAllowed(ControllerTypeEnum controllerType) => TouchpadAnalogMode && IsAllowed(controllerType);

        /// <summary>
        /// Only Steam trackpads are turned into the virtual touchpad; a Sony touchpad is one
        /// already.
        /// </summary>
        public bool IsAnalogModeVirtualTouchpadAllowed(ControllerTypeEnum controllerType) => TouchpadAnalogMode && IsAllowed(controllerType) && controllerType.IsAnySteam();
    }
}
