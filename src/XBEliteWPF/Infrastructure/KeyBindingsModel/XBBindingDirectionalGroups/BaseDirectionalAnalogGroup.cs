using System.Linq;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.Wrappers;
using XBEliteWPF.Utils.XBUtilModel;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups
{
    /// <summary>
    /// A directional group with an analog source: zones, sensitivity curve, rotation and the
    /// mouse and flick-stick settings. Zones that were never set follow the group's defaults, so a
    /// gyro group switched to tilt mode reports the tilt defaults.
    /// </summary>
    public abstract class BaseDirectionalAnalogGroup : BaseDirectionalGroup
    {
        private ushort? _xLow, _yLow, _xMed, _yMed, _xHigh, _yHigh;
        private ushort? _mouseSensitivity, _mouseSensitivityY, _mouseSmoothing, _mouseFlickSmoothing;

        protected BaseDirectionalAnalogGroup(BaseXBBindingCollection baseHostCollection)
            : base(baseHostCollection)
        {
            var deflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
            SetDefaultCurve(ref deflection);
            Sensitivity = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(deflection);
        }

        #region Capabilities

        /// <summary>
        /// Sticks and touchpads have diagonal buttons; mouse and gyro have none.
        /// </summary>
        public virtual bool IsDiagonalDirectionsAllowed => false;

        public virtual bool IsZonesShapeChangeAllowed => true;

        #endregion

        #region Buttons

        public virtual GamepadButton UpLeft => GamepadButton.BTN_EMPTY;
        public virtual GamepadButton UpRight => GamepadButton.BTN_EMPTY;
        public virtual GamepadButton DownLeft => GamepadButton.BTN_EMPTY;
        public virtual GamepadButton DownRight => GamepadButton.BTN_EMPTY;

        public virtual GamepadButton LowZone => GamepadButton.BTN_EMPTY;
        public virtual GamepadButton MedZone => GamepadButton.BTN_EMPTY;
        public virtual GamepadButton HighZone => GamepadButton.BTN_EMPTY;
        public virtual GamepadButton LowZoneUp => GamepadButton.BTN_EMPTY;
        public virtual GamepadButton LowZoneDown => GamepadButton.BTN_EMPTY;
        public virtual GamepadButton LowZoneLeft => GamepadButton.BTN_EMPTY;
        public virtual GamepadButton LowZoneRight => GamepadButton.BTN_EMPTY;
        public virtual GamepadButton MedZoneUp => GamepadButton.BTN_EMPTY;
        public virtual GamepadButton MedZoneDown => GamepadButton.BTN_EMPTY;
        public virtual GamepadButton MedZoneLeft => GamepadButton.BTN_EMPTY;
        public virtual GamepadButton MedZoneRight => GamepadButton.BTN_EMPTY;
        public virtual GamepadButton HighZoneUp => GamepadButton.BTN_EMPTY;
        public virtual GamepadButton HighZoneDown => GamepadButton.BTN_EMPTY;
        public virtual GamepadButton HighZoneLeft => GamepadButton.BTN_EMPTY;
        public virtual GamepadButton HighZoneRight => GamepadButton.BTN_EMPTY;
        public virtual GamepadButton Click => GamepadButton.BTN_EMPTY;

        public XBBinding LowZoneValue => HostCollection[LowZone];
        public XBBinding MedZoneValue => HostCollection[MedZone];

        #endregion

        #region Zones

        /// <summary>
        /// Stick zones rise in equal steps of 8306 (7849, 16155, 24461); groups with other
        /// defaults override these.
        /// </summary>
        public virtual ushort DefaultXLow => 7849;
        public virtual ushort DefaultYLow => 7849;
        public virtual ushort DefaultXMed => 16155;
        public virtual ushort DefaultYMed => 16155;
        public virtual ushort DefaultXHigh => 24461;
        public virtual ushort DefaultYHigh => 24461;

        public ushort XLow { get => _xLow ?? DefaultXLow; set => _xLow = value; }
        public ushort YLow { get => _yLow ?? DefaultYLow; set => _yLow = value; }
        public ushort XMed { get => _xMed ?? DefaultXMed; set => _xMed = value; }
        public ushort YMed { get => _yMed ?? DefaultYMed; set => _yMed = value; }
        public ushort XHigh { get => _xHigh ?? DefaultXHigh; set => _xHigh = value; }
        public ushort YHigh { get => _yHigh ?? DefaultYHigh; set => _yHigh = value; }

        /// <summary>
        /// Zones start radial (Y follows X); a separate Y value makes them elliptic.
        /// </summary>
        public bool IsRadialZoning { get; set; } = true;
        public bool IsEllipticZoning { get; set; }

        public bool IsZoneChangesPresent()
        {
            return XLow != DefaultXLow || YLow != DefaultYLow || XMed != DefaultXMed
                   || YMed != DefaultYMed || XHigh != DefaultXHigh || YHigh != DefaultYHigh;
        }

        /// <summary>
        /// Set when the low zone is applied by the hardware as a dead zone.
        /// </summary>
        public bool IsHardwareDeadzone { get; set; }

        public bool IsDiagonalDirections { get; set; }

        #endregion

        #region Sensitivity, rotation

        public JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE Sensitivity { get; set; }

        public ushort XSensitivity { get; set; } = 13573;
        public ushort YSensitivity { get; set; } = 13573;

        /// <summary>
        /// Degrees from -90 to 90; 0 means no rotation.
        /// </summary>
        public short Rotation { get; set; }

        protected void SetDefaultCurve(ref JALRALIA_GAMEPAD_STICK_DEFLECTION deflection)
        {
            if (IsGyroTiltGroup)
            {
                XBUtils.SetGyroCurveDeflectionDefault(ref deflection);
            }
            else if (IsAnyTrackPadGroup)
            {
                XBUtils.SetPhysicalTrackPadCurveDeflectionDefault(ref deflection);
            }
            else
            {
                XBUtils.SetStickCurveDeflectionDefault(ref deflection);
            }
        }

        public bool IsSensitivityDefault()
        {
            if (Sensitivity == null)
                return true;
            if (IsGyroTiltGroup)
                return Sensitivity.IsGyroDefault();
            if (IsAnyTrackPadGroup)
                return Sensitivity.IsPhysicalTrackPadDefault();
            return Sensitivity.IsDefault();
        }

        /// <summary>
        /// A default curve needs nothing. A custom four-point curve needs the advanced mapping
        /// licence; a changed two-point curve is also allowed on controllers that take hardware
        /// mapping without it.
        /// </summary>
        public bool IsSensitivityAllowedForController(ControllerTypeEnum controllerType, bool isAdvancedMappingFeatureUnlocked)
        {
            if (isAdvancedMappingFeatureUnlocked || IsSensitivityDefault())
                return true;

            return !Sensitivity.IsCustom() && controllerType.IsAllowedHardwareMappingWithoutAdvancedFeature();
        }

        #endregion

        #region Mouse

        /// <summary>
        /// The global value is the mouse sensitivity of the device's main collection.
        /// </summary>
        public ushort GlobalMouseSensitivity =>
            (HostCollection as MainXBBindingCollection ?? HostCollection?.SubConfigData?.MainXBBindingCollection)?.MouseSensitivity ?? 4;

        public bool IsUseGlobalMouseSensitivity { get; set; } = true;

        public ushort MouseSensitivity { get => _mouseSensitivity ?? GlobalMouseSensitivity; set => _mouseSensitivity = value; }
        public ushort MouseSensitivityY { get => _mouseSensitivityY ?? GlobalMouseSensitivity; set => _mouseSensitivityY = value; }

        public virtual ushort DefaultMouseSmoothing => 10;
        public ushort MouseSmoothing { get => _mouseSmoothing ?? DefaultMouseSmoothing; set => _mouseSmoothing = value; }

        /// <summary>
        /// Flick smoothing defaults to 10 on sticks and 24 on trackpads.
        /// </summary>
        public ushort DefaultMouseFlickSmoothing => (ushort)(IsAnyTrackPadGroup ? 24 : 10);
        public ushort MouseFlickSmoothing { get => _mouseFlickSmoothing ?? DefaultMouseFlickSmoothing; set => _mouseFlickSmoothing = value; }

        public bool IsMouseFlickSmoothingDefault() => MouseFlickSmoothing == DefaultMouseFlickSmoothing;

        public bool SpringMode { get; set; }
        public uint NoiseFilter { get; set; }
        public byte ReturnTime { get; set; }
        public uint Smoothing { get; set; }
        public uint ScaleFactorX { get; set; }
        public uint ScaleFactorY { get; set; }
        public bool IsTrackballFriction { get; set; }
        public ushort TrackballFriction { get; set; }

        #endregion

        #region Flick stick

        public ushort FlickStickSensitivity { get; set; } = 500;
        public uint FlickStickDuration { get; set; } = 100;
        public ushort FlickStickThreshold { get; set; } = 20000;

        /// <summary>
        /// Set by the compiler once the flick-stick macro of this group has been built.
        /// </summary>
        public bool FlickStickCompiled { get; set; }

        public bool IsFlickStickDefault()
        {
            return FlickStickSensitivity == 500 && FlickStickDuration == 100 && FlickStickThreshold == 20000
                   && IsMouseFlickSmoothingDefault();
        }

        #endregion

        #region Bindings of the directions

        private bool AllDirections(System.Func<uint, bool> xRule, System.Func<uint, bool> yRule)
        {
            return xRule(LeftDirectionValue.SingleActivator.MappedKeyBytes) && xRule(RightDirectionValue.SingleActivator.MappedKeyBytes)
                   && yRule(UpDirectionValue.SingleActivator.MappedKeyBytes) && yRule(DownDirectionValue.SingleActivator.MappedKeyBytes);
        }

        /// <summary>
        /// All four directions feed one virtual stick, in any orientation.
        /// </summary>
        public bool IsBoundToVirtualLeftStick => AllDirections(KeyScanCodeV2.IsMappedVirtualGamepadLeftStickDirection, KeyScanCodeV2.IsMappedVirtualGamepadLeftStickDirection);

        public bool IsBoundToVirtualRightStick => AllDirections(KeyScanCodeV2.IsMappedVirtualGamepadRightStickDirection, KeyScanCodeV2.IsMappedVirtualGamepadRightStickDirection);

        /// <summary>
        /// The X directions drive the flick stick.
        /// </summary>
        public bool IsBoundToFlickStick => KeyScanCodeV2.IsMappedKeyByteMouseFlickStick(LeftDirectionValue.SingleActivator.MappedKeyBytes)
                                           && KeyScanCodeV2.IsMappedKeyByteMouseFlickStick(RightDirectionValue.SingleActivator.MappedKeyBytes);

        /// <summary>
        /// X directions on the mouse X axis and Y directions on the mouse Y axis, inverted or not.
        /// </summary>
        public bool IsBoundToAnyInvertedMouse => AllDirections(KeyScanCodeV2.IsMappedKeyByteMouseAnalogX, KeyScanCodeV2.IsMappedKeyByteMouseAnalogY);

        public bool IsBoundToDS4Touchpad => AllDirections(KeyScanCodeV2.IsMappedVirtualTouchpadDirection, KeyScanCodeV2.IsMappedVirtualTouchpadDirection);

        public bool IsBoundToRadialMenuDirections => DirectionValues.All(x => x.SingleActivator.IsAnyRadialMenuCommandPresent);

        #endregion
    }
}
