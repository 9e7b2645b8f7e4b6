/*
 * Models the virtual global buttons a macro compiler assigns: analog ones keyed by an analog type
 * and digital ones keyed by a gamepad button or key scan code, each tied to a controller bitmask
 * and a mode index, one per layer. VirtualGlobalButtons owns one analog and one digital dictionary
 * built with the same layer total and forwards each init and lookup call to the right one by
 * overload. Each creation takes the next number from a caller-owned counter passed by ref, stores
 * the button under that number and advances the counter. Indices must stay below 32767, and every
 * initializer refuses to start when the range it needs would reach that limit. VirtualGlobalButton
 * wraps at most one analog or digital button plus optional jump-to-layer and mapping-lock digital
 * buttons, while RadialMenuSectorInfo and RadialMenuVirtualGlobalButtons collect buttons for
 * radial menu sectors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Properties;
using JalraLia.NET.Common.Utils;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Interfaces;
using reWASDCommon.Utils;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.OverlayMenu;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;

#pragma warning disable CA1416

// ReSharper disable once CheckNamespace

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        ///     This class represents radial menu sector/virtual button info
        /// </summary>
        public class RadialMenuSectorInfo
        {
            /// <summary>
            /// All four fields are assigned only in the constructor and are exposed read-only
            /// through the properties below.
            /// </summary>
            private readonly int _mainMenuSectorIndex;
            private readonly int _subMenuSectorIndex;
            SectorItem _sectorItem;
            VirtualGlobalAnalogButton _virtualGlobalButton;

            public int MainMenuSectorIndex => _mainMenuSectorIndex;
            public int SubMenuSectorIndex => _subMenuSectorIndex;
            public SectorItem SectorItem => _sectorItem;
            public VirtualGlobalAnalogButton VirtualGlobalButton => _virtualGlobalButton;

            /// <summary>
            /// No argument is checked; a null sector item or button is stored as given and later
            /// returned as null from its property.
            /// </summary>
            public RadialMenuSectorInfo(int mainMenuSectorIndex, int subMenuSectorIndex, SectorItem sectorItem,
                VirtualGlobalAnalogButton virtualGlobalButton)
            {
                _mainMenuSectorIndex = mainMenuSectorIndex;
                _subMenuSectorIndex = subMenuSectorIndex;
                _sectorItem = sectorItem;
                _virtualGlobalButton = virtualGlobalButton;
            }
        }

        /// <summary>
        ///     This class is required for storing virtual global buttons data like virtualButtonIndex and mode
        /// </summary>
        public class VirtualGlobalButton
        {
            /// <summary>
            /// The private setters below keep the two flags mutually exclusive: setting an analog
            /// button clears the digital flag and button, and the reverse.
            /// </summary>
            public bool IsGlobalAnalog { get; private set; }

            public bool IsGlobalDigital { get; private set; }

            /// <summary>
            /// IsGlobal only reports which kind was chosen and stays true when a null button was
            /// set, so use IsValid to know that a usable button is held.
            /// </summary>
            public bool IsGlobal => IsGlobalAnalog || IsGlobalDigital;

            public VirtualGlobalAnalogButton VirtualGlobalAnalogButton { get; private set; }

            public VirtualGlobalDigitalButton VirtualGlobalDigitalButton { get; private set; }

            /// <summary>
            /// The mapping-lock button and the four jump-to-layer buttons are extra digital buttons
            /// kept beside the main one; each is set independently, none is cleared by the main
            /// setters, and none is checked by IsValid.
            /// </summary>
            public VirtualGlobalDigitalButton MappingLockVirtualGlobalDigitalButton { get; private set; }

            public VirtualGlobalDigitalButton JumpToLayerExecutedVirtualGlobalDigitalButton { get; private set; }

            public VirtualGlobalDigitalButton JumpToLayerExecutedDoubleActivatorVirtualGlobalDigitalButton
            {
                get;
                private set;
            }

            public VirtualGlobalDigitalButton JumpToLayerExecutedTripleActivatorVirtualGlobalDigitalButton
            {
                get;
                private set;
            }

            public VirtualGlobalDigitalButton JumpToLayerExecutedSingleToggleActivatorVirtualGlobalDigitalButton
            {
                get;
                private set;
            }

            /// <summary>
            /// Leaves the instance empty and invalid; the double, triple and single-toggle
            /// jump-to-layer properties are not assigned here and keep their default null.
            /// </summary>
            public VirtualGlobalButton()
            {
                VirtualGlobalAnalogButton = null;
                VirtualGlobalDigitalButton = null;
                JumpToLayerExecutedVirtualGlobalDigitalButton = null;
                MappingLockVirtualGlobalDigitalButton = null;
                IsGlobalAnalog = false;
                IsGlobalDigital = false;
            }

            /// <summary>
            /// Valid only when the flag that is set has a matching non-null button that is itself
            /// valid; for example, an analog wrapper whose button has index 0 reports false.
            /// </summary>
            public bool IsValid()
            {
                return (IsGlobalAnalog && VirtualGlobalAnalogButton != null && VirtualGlobalAnalogButton.IsValid()) ||
                       (IsGlobalDigital && VirtualGlobalDigitalButton != null &&
                        VirtualGlobalDigitalButton.IsValid());
            }

            /// <summary>
            /// Both typed constructors run the same setter as the public overloads, so a null
            /// argument still marks the kind and yields an invalid wrapper.
            /// </summary>
            public VirtualGlobalButton(VirtualGlobalAnalogButton virtualGlobalAnalogButton)
            {
                SetVirtualGlobalButton(virtualGlobalAnalogButton);
            }

            public VirtualGlobalButton(VirtualGlobalDigitalButton virtualGlobalDigitalButton)
            {
                SetVirtualGlobalButton(virtualGlobalDigitalButton);
            }

            /// <summary>
            /// Switching kind drops the other button and its flag, so after this call only the
            /// analog side is populated.
            /// </summary>
            void SetVirtualGlobalAnalogButton(VirtualGlobalAnalogButton virtualGlobalAnalogButton)
            {
                VirtualGlobalAnalogButton = virtualGlobalAnalogButton;
                VirtualGlobalDigitalButton = null;
                IsGlobalAnalog = true;
                IsGlobalDigital = false;
            }

            void SetVirtualGlobalDigitalButton(VirtualGlobalDigitalButton virtualGlobalDigitalButton)
            {
                VirtualGlobalDigitalButton = virtualGlobalDigitalButton;
                VirtualGlobalAnalogButton = null;
                IsGlobalDigital = true;
                IsGlobalAnalog = false;
            }

            public void SetVirtualGlobalButton(VirtualGlobalAnalogButton virtualGlobalAnalogButton)
            {
                SetVirtualGlobalAnalogButton(virtualGlobalAnalogButton);
            }

            public void SetVirtualGlobalButton(VirtualGlobalDigitalButton virtualGlobalDigitalButton)
            {
                SetVirtualGlobalDigitalButton(virtualGlobalDigitalButton);
            }

            /// <summary>
            /// Copies only the main button from another wrapper; the jump-to-layer and mapping-lock
            /// buttons are not copied. An invalid source leaves this instance unchanged, and a null
            /// source throws NullReferenceException when IsValid is called on it. Because the
            /// source's flags are exclusive, at most one of the branches below runs.
            /// </summary>
            public void SetVirtualGlobalButton(VirtualGlobalButton virtualGlobalButton)
            {
                if (!virtualGlobalButton.IsValid())
                    return;
                if (virtualGlobalButton.IsGlobalAnalog)
                    SetVirtualGlobalButton(virtualGlobalButton.VirtualGlobalAnalogButton);
                if (virtualGlobalButton.IsGlobalDigital)
                    SetVirtualGlobalButton(virtualGlobalButton.VirtualGlobalDigitalButton);
            }

            public void SetJumpToLayerExecutedVirtualGlobalDigitalButton(
                VirtualGlobalDigitalButton jumpToLayerExecutedVirtualGlobalDigitalButton)
            {
                JumpToLayerExecutedVirtualGlobalDigitalButton = jumpToLayerExecutedVirtualGlobalDigitalButton;
            }


            public void SetJumpToLayerExecutedDoubleActivatorVirtualGlobalDigitalButton(
                VirtualGlobalDigitalButton jumpToLayerExecutedDoubleActivatorVirtualGlobalDigitalButton)
            {
                JumpToLayerExecutedDoubleActivatorVirtualGlobalDigitalButton =
                    jumpToLayerExecutedDoubleActivatorVirtualGlobalDigitalButton;
            }

            public void SetJumpToLayerExecutedTripleActivatorVirtualGlobalDigitalButton(
                VirtualGlobalDigitalButton jumpToLayerExecutedTripleActivatorVirtualGlobalDigitalButton)
            {
                JumpToLayerExecutedTripleActivatorVirtualGlobalDigitalButton =
                    jumpToLayerExecutedTripleActivatorVirtualGlobalDigitalButton;
            }

            public void SetJumpToLayerExecutedSingleToggleActivatorVirtualGlobalDigitalButton(
                VirtualGlobalDigitalButton jumpToLayerExecutedSingleToggleActivatorVirtualGlobalDigitalButton)
            {
                JumpToLayerExecutedSingleToggleActivatorVirtualGlobalDigitalButton =
                    jumpToLayerExecutedSingleToggleActivatorVirtualGlobalDigitalButton;
            }
            
            public void SetMappingLockVirtualGlobalDigitalButton(VirtualGlobalDigitalButton mappingLockVirtualGlobalDigitalButton)
            {
                MappingLockVirtualGlobalDigitalButton = mappingLockVirtualGlobalDigitalButton;
            } 

            /// <summary>
            /// Returns 0 for an invalid wrapper; otherwise it reads the index from whichever button
            /// the flag selects, and the null-forgiving operators rely on IsValid having already
            /// ensured that this button is non-null.
            /// </summary>
            public uint GetVirtualGlobalButtonIndex()
            {
                if (!IsValid())
                    return 0;

                return IsGlobalAnalog
                    ? VirtualGlobalAnalogButton!.VirtualGlobalButtonIndex
                    : VirtualGlobalDigitalButton!.VirtualGlobalButtonIndex;
            }
        }

        /// <summary>
        /// Pairs an analog and a digital dictionary built with the same layer total and routes each
        /// call by overload: an analog type goes to the analog dictionary, a controller button to
        /// the digital one.
        /// </summary>
        public class VirtualGlobalButtons
        {
            private readonly int _layerTotal;

            private VirtualGlobalAnalogButtonsDictionary _virtualGlobalAnalogButtonsDictionary;
            private VirtualGlobalDigitalButtonsDictionary _virtualGlobalDigitalButtonsDictionary;

            public VirtualGlobalAnalogButtonsDictionary VirtualGlobalAnalogButtonsDictionary =>
                _virtualGlobalAnalogButtonsDictionary;

            public VirtualGlobalDigitalButtonsDictionary VirtualGlobalDigitalButtonsDictionary =>
                _virtualGlobalDigitalButtonsDictionary;

            public VirtualGlobalButtons(int layerTotal)
            {
                _layerTotal = layerTotal;
                _virtualGlobalAnalogButtonsDictionary = new VirtualGlobalAnalogButtonsDictionary(_layerTotal);
                _virtualGlobalDigitalButtonsDictionary = new VirtualGlobalDigitalButtonsDictionary(_layerTotal);
            }

            /// <summary>
            /// The counter is passed by ref so that each created button advances it. Indices stay
            /// distinct across both dictionaries only when the caller passes the same counter to
            /// every call, since each dictionary keys its entries by that index.
            /// </summary>
            public bool InitVirtualGlobalButton(ref uint currentVirtualGlobalButtonIndex, ushort controllerIndexBitmask,
                VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButtonType)
            {
                return _virtualGlobalAnalogButtonsDictionary.InitVirtualGlobalAnalogButton(
                    ref currentVirtualGlobalButtonIndex,
                    controllerIndexBitmask, virtualGlobalAnalogButtonType);
            }

            /// <summary>
            /// Passes the stored layer total explicitly, so the digital dictionary creates one
            /// button per layer for this controller button and bitmask.
            /// </summary>
            public bool InitVirtualGlobalButton(ref uint currentVirtualGlobalButtonIndex, ushort controllerIndexBitmask,
                AssociatedControllerButtonCompiler controllerButton)
            {
                return _virtualGlobalDigitalButtonsDictionary.InitVirtualGlobalDigitalButton(
                    ref currentVirtualGlobalButtonIndex,
                    controllerIndexBitmask, controllerButton, _layerTotal);
            }

            /// <summary>
            /// Creates a single button for one mode; the out value is null both when creation fails
            /// and when a matching button already exists, so a caller that needs the existing one
            /// must look it up.
            /// </summary>
            public bool InitVirtualGlobalButton(ref uint currentVirtualGlobalButtonIndex, ushort controllerIndexBitmask,
                AssociatedControllerButtonCompiler controllerButton, byte modeIndex,
                out VirtualGlobalDigitalButton virtualGlobalDigitalButton)
            {
                return _virtualGlobalDigitalButtonsDictionary.InitVirtualGlobalDigitalButton(
                    ref currentVirtualGlobalButtonIndex,
                    controllerIndexBitmask, controllerButton, modeIndex, out virtualGlobalDigitalButton);
            }

            /// <summary>
            /// With createVirtualGlobalButtonOnDemand false, a missing button yields null instead
            /// of being created; otherwise creation may advance the counter.
            /// </summary>
            public VirtualGlobalAnalogButton GetVirtualGlobalButton(ref uint currentVirtualGlobalButtonIndex,
                ushort controllerIndexBitmask,
                VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButtonType, byte modeIndex,
                bool createVirtualGlobalButtonOnDemand = true)
            {
                return _virtualGlobalAnalogButtonsDictionary.GetVirtualGlobalAnalogButton(
                    ref currentVirtualGlobalButtonIndex,
                    controllerIndexBitmask, virtualGlobalAnalogButtonType, modeIndex, createVirtualGlobalButtonOnDemand);
            }

            /// <summary>
            /// Forwards to the digital dictionary's lookup together with the layer total; the same
            /// on-demand flag decides whether a missing button may be created.
            /// </summary>
            public VirtualGlobalDigitalButton GetVirtualGlobalButton(ref uint currentVirtualGlobalButtonIndex,
                ushort controllerIndexBitmask,
                AssociatedControllerButtonCompiler controllerButton, byte modeIndex,
                bool createVirtualGlobalButtonOnDemand = true)
            {
                return _virtualGlobalDigitalButtonsDictionary.GetVirtualGlobalDigitalButton(_layerTotal,
                    ref currentVirtualGlobalButtonIndex,
                    controllerIndexBitmask, controllerButton, modeIndex, createVirtualGlobalButtonOnDemand);
            }
        }

        /// <summary>
        /// Holds the buttons gathered for radial menu use in two plain lists, one per kind, in
        /// insertion order; duplicates are not filtered.
        /// </summary>
        public class RadialMenuVirtualGlobalButtons
        {
            private List<VirtualGlobalAnalogButton> _virtualGlobalAnalogButtonsList;
            private List<VirtualGlobalDigitalButton> _virtualGlobalDigitalButtonsList;

            public List<VirtualGlobalAnalogButton> VirtualGlobalAnalogButtonsList => _virtualGlobalAnalogButtonsList;
            public List<VirtualGlobalDigitalButton> VirtualGlobalDigitalButtonsList => _virtualGlobalDigitalButtonsList;

            public RadialMenuVirtualGlobalButtons()
            {
                _virtualGlobalAnalogButtonsList = new List<VirtualGlobalAnalogButton>();
                _virtualGlobalDigitalButtonsList = new List<VirtualGlobalDigitalButton>();
            }

            /// <summary>
            /// Recreates a list only if it is missing, then empties both lists, so the same
            /// instance can be reused without reallocating.
            /// </summary>
            public void Init()
            {
                if (_virtualGlobalAnalogButtonsList == null)
                    _virtualGlobalAnalogButtonsList = new List<VirtualGlobalAnalogButton>();

                if (_virtualGlobalDigitalButtonsList == null)
                    _virtualGlobalDigitalButtonsList = new List<VirtualGlobalDigitalButton>();

                _virtualGlobalAnalogButtonsList.Clear();
                _virtualGlobalDigitalButtonsList.Clear();
            }

            /// <summary>
            /// True when either list holds at least one entry, including null entries added through
            /// Add.
            /// </summary>
            public bool IsVirtualGlobalButtonsPresent()
            {
                return _virtualGlobalAnalogButtonsList.Count > 0 || _virtualGlobalDigitalButtonsList.Count > 0;
            }

            public void Add(VirtualGlobalAnalogButton virtualGlobalAnalogButton)
            {
                VirtualGlobalAnalogButtonsList.Add(virtualGlobalAnalogButton);
            }

            public void Add(VirtualGlobalDigitalButton virtualGlobalDigitalButton)
            {
                VirtualGlobalDigitalButtonsList.Add(virtualGlobalDigitalButton);
            }
        }

        /// <summary>
        /// Describes one analog virtual button: its index, the controller bitmask it applies to,
        /// the analog type and the mode; only MacroCounter can change after construction.
        /// </summary>
        public class VirtualGlobalAnalogButton
        {
            public uint VirtualGlobalButtonIndex { get; }
            public ushort ControllerIndexBitmask { get; }

            public VirtualGlobalAnalogButtonEnum VirtualGlobalAnalogButtonType { get; }

            public byte Mode { get; }

            public uint MacroCounter { get; set; }

            public VirtualGlobalAnalogButton(uint virtualGlobalButtonIndex,
                ushort controllerIndexBitmask, VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButtonType,
                byte mode)
            {
                MacroCounter = 0;
                VirtualGlobalButtonIndex = virtualGlobalButtonIndex;
                ControllerIndexBitmask = controllerIndexBitmask;
                VirtualGlobalAnalogButtonType = virtualGlobalAnalogButtonType;
                Mode = mode;
            }

            /// <summary>
            /// Index 0 is treated as unset and 32767 is the exclusive ceiling shared with the
            /// initializers; an analog type of 0 also makes the button invalid. For example, index
            /// 5 with a non-zero type is valid, but index 32767 is not.
            /// </summary>
            public bool IsValid()
            {
                return VirtualGlobalButtonIndex != 0 && VirtualGlobalButtonIndex < 32767
                                                     && VirtualGlobalAnalogButtonType != 0;
            }
        }

        /// <summary>
        /// Keys each analog button by its own VirtualGlobalButtonIndex, so key and value index
        /// match for every entry added through the methods below; Dictionary.Add throws
        /// ArgumentException if a counter value is reused.
        /// </summary>
        public class VirtualGlobalAnalogButtonsDictionary : Dictionary<uint, VirtualGlobalAnalogButton>
        {
            private readonly int _layerTotal;

            public VirtualGlobalAnalogButtonsDictionary(int layerTotal)
            {
                _layerTotal = layerTotal;
            }

            /// <summary>
            /// Ensures one button for each mode from 0 to the layer total minus one for this type
            /// and bitmask, adding only the missing modes at consecutive indices. Example with
            /// counter 10 and layer total 4: if none exist, modes 0 to 3 get indices 10 to 13 and
            /// the counter ends at 14; if mode 1 already exists, modes 0, 2 and 3 get 10, 11 and 12
            /// and the counter ends at 13.
            /// </summary>
            public bool InitVirtualGlobalAnalogButton(ref uint currentVirtualGlobalButtonIndex,
                ushort controllerIndexBitmask, VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButtonType)
            {
                // The uint plus int sum is computed as long, so it cannot wrap, and the check
                // reserves a full layer block even when fewer modes are missing. With layer total
                // 4, the largest accepted counter is 32762, which keeps the last new index at
                // 32765.
                if (currentVirtualGlobalButtonIndex + _layerTotal >= 32767)
                {
                    Tracer.TraceWrite("VirtualGlobalAnalogButtonsDictionary: InitVirtualGlobalAnalogButton error! " +
                                      $"{currentVirtualGlobalButtonIndex + _layerTotal} >= {32767}");
                    return false;
                }

                for (var i = 0; i < _layerTotal; i++)
                    if (!Values.Any(x =>
                            x.VirtualGlobalAnalogButtonType == virtualGlobalAnalogButtonType &&
                            x.ControllerIndexBitmask == controllerIndexBitmask && x.Mode == i))
                    {
                        // The counter advances only when a button is actually added, so modes that
                        // already exist consume no index.
                        Add(currentVirtualGlobalButtonIndex,
                            new VirtualGlobalAnalogButton(currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                                virtualGlobalAnalogButtonType, (byte)i));
                        currentVirtualGlobalButtonIndex++;
                    }

                // Also returns true when every mode already existed and nothing was added.
                return true;
            }

            /// <summary>
            ///     Init one global analog button for special case like Remap key where actionMenu must be executed at the same layer
            ///     where analog button was pressed
            /// </summary>
            public bool InitSpecialVirtualGlobalAnalogButton(ref uint currentVirtualGlobalButtonIndex,
                ushort controllerIndexBitmask, VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButtonType,
                byte modeIndex)
            {
                // Needs room for just one index, since only the requested mode is created; 32765
                // is the largest accepted counter.
                if (currentVirtualGlobalButtonIndex + 1 >= 32767)
                {
                    Tracer.TraceWrite(
                        $"InitVirtualGlobalAnalogButton: error! {currentVirtualGlobalButtonIndex + 1} >= {32767}");
                    return false;
                }

                // An existing button with the same type, bitmask and mode counts as success
                // without touching the counter.
                if (Values.Any(x =>
                        x.VirtualGlobalAnalogButtonType == virtualGlobalAnalogButtonType &&
                        x.ControllerIndexBitmask == controllerIndexBitmask && x.Mode == modeIndex))
                    return true;

                Add(currentVirtualGlobalButtonIndex,
                    new VirtualGlobalAnalogButton(currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                        virtualGlobalAnalogButtonType, modeIndex));
                currentVirtualGlobalButtonIndex++;

                return true;
            }

            [CanBeNull]
            public VirtualGlobalAnalogButton GetVirtualGlobalAnalogButton(ref uint currentVirtualGlobalButtonIndex,
                ushort controllerIndexBitmask, VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButtonType,
                byte modeIndex, bool createVirtualGlobalButtonOnDemand = true)
            {
                // Mode indices above the layer total are not covered by the per-layer init, so
                // they go to the single-button special path; with layer total 4, mode 5 takes that
                // path.
                if (modeIndex > _layerTotal)
                    return GetSpecialVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex,
                        controllerIndexBitmask, virtualGlobalAnalogButtonType, modeIndex, createVirtualGlobalButtonOnDemand);

                var virtualButton = Values.FirstOrDefault(x =>
                    x.VirtualGlobalAnalogButtonType == virtualGlobalAnalogButtonType &&
                    x.ControllerIndexBitmask == controllerIndexBitmask && x.Mode == modeIndex);

                // A found button is returned only if it is valid; an invalid match falls through
                // to the creation path.
                if (virtualButton != null && virtualButton.IsValid())
                    return virtualButton;

                if (!createVirtualGlobalButtonOnDemand)
                {
                    Tracer.TraceWrite(
                        "GetVirtualGlobalAnalogButton: can't find inited virtual button. Return NULL");
                    return null;
                }

                // Creation adds every missing layer mode, not only the requested one, and returns
                // a bool, so the button is looked up again afterwards.
                if (!InitVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                        virtualGlobalAnalogButtonType))
                {
                    Tracer.TraceWrite(
                        "GetVirtualGlobalAnalogButton: InitVirtualGlobalAnalogButton return false");
                    return null;
                }

                // Yields null if the requested mode is still absent after the init.
                return Values.FirstOrDefault(x =>
                    x.VirtualGlobalAnalogButtonType == virtualGlobalAnalogButtonType &&
                    x.ControllerIndexBitmask == controllerIndexBitmask && x.Mode == modeIndex);
            }

            /// <summary>
            /// Follows the same find-or-create flow as the method above, but creation goes through
            /// InitSpecialVirtualGlobalAnalogButton, so only the requested mode gets a new index.
            /// </summary>
            [CanBeNull]
            VirtualGlobalAnalogButton GetSpecialVirtualGlobalAnalogButton(ref uint currentVirtualGlobalButtonIndex,
                ushort controllerIndexBitmask, VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButtonType,
                byte modeIndex, bool createVirtualGlobalButtonOnDemand = true)
            {
                var virtualButton = Values.FirstOrDefault(x =>
                    x.VirtualGlobalAnalogButtonType == virtualGlobalAnalogButtonType &&
                    x.ControllerIndexBitmask == controllerIndexBitmask && x.Mode == modeIndex);

                if (virtualButton != null && virtualButton.IsValid())
                    return virtualButton;

                if (!createVirtualGlobalButtonOnDemand)
                {
                    Tracer.TraceWrite(
                        "GetSpecialVirtualGlobalAnalogButton: can't find inited special virtual button. Return NULL");
                    return null;
                }

                if (!InitSpecialVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                        virtualGlobalAnalogButtonType, modeIndex))
                {
                    Tracer.TraceWrite(
                        "GetSpecialVirtualGlobalAnalogButton: InitSpecialVirtualGlobalAnalogButton return false");
                    return null;
                }

                return Values.FirstOrDefault(x =>
                    x.VirtualGlobalAnalogButtonType == virtualGlobalAnalogButtonType &&
                    x.ControllerIndexBitmask == controllerIndexBitmask && x.Mode == modeIndex);
            }
        }

        /// <summary>
        /// Identifies the control that a digital virtual button follows, either a gamepad button or
        /// a key scan code; the default constructor marks both as unset.
        /// </summary>
        public class AssociatedControllerButtonCompiler
        {
            public GamepadButton GamepadButton { get; set; }
            public KeyScanCodeV2 KeyScanCode { get; set; }

            /// <summary>
            /// BTN_NOT_SELECTED, BTN_EMPTY and the zero value all count as no gamepad button.
            /// </summary>
            public bool IsGamepad => GamepadButton != GamepadButton.BTN_NOT_SELECTED &&
                                     GamepadButton != GamepadButton.BTN_EMPTY && GamepadButton != 0;

            /// <summary>
            ///     Mouse sticks, left button, wheel forward/backward
            /// </summary>
            public bool IsMouseButton => GamepadButton.IsMouseStick() || GamepadButton.IsMouseScroll() || KeyScanCode.IsMouse;

            /// <summary>
            ///     Keys
            /// </summary>
            public bool IsKeyScanCode => KeyScanCode is not null && !ReferenceEquals(KeyScanCode, KeyScanCodeV2.NoMap);

            /// <summary>
            /// An instance built from an AssociatedControllerButton may have both parts set; IsSet
            /// is true if either one is.
            /// </summary>
            public bool IsSet => IsGamepad || IsKeyScanCode;

            public AssociatedControllerButtonCompiler()
            {
                KeyScanCode = KeyScanCodeV2.NoMap;
                GamepadButton = GamepadButton.BTN_NOT_SELECTED;
            }

            public AssociatedControllerButtonCompiler(GamepadButton gb) : this()
            {
                GamepadButton = gb;
            }

            public AssociatedControllerButtonCompiler(KeyScanCodeV2 ksc) : this()
            {
                KeyScanCode = ksc;
            }

            /// <summary>
            /// Copies both fields, so the result can hold a gamepad button and a scan code at once;
            /// the gamepad comparison then takes precedence in IsAssociatedSetToEqualButtons.
            /// </summary>
            public AssociatedControllerButtonCompiler(AssociatedControllerButton associatedControllerButton) : this()
            {
                GamepadButton = associatedControllerButton.GamepadButton;
                KeyScanCode = associatedControllerButton.KeyScanCode;
            }

            /// <summary>
            /// Compares like with like: two gamepad buttons by value, two scan codes by reference
            /// identity. Mixed kinds, unset buttons or a null argument give false.
            /// </summary>
            public bool IsAssociatedSetToEqualButtons(AssociatedControllerButtonCompiler anotherButton)
            {
                if (anotherButton == null)
                    return false;

                if (IsGamepad && anotherButton.IsGamepad)
                    return GamepadButton == anotherButton.GamepadButton;

                if (IsKeyScanCode && anotherButton.IsKeyScanCode)
                    return ReferenceEquals(KeyScanCode, anotherButton.KeyScanCode);

                return false;
            }

            /// <summary>
            /// The button's name for traces: a gamepad button as the controller type labels it, a
            /// key by its scan code description.
            /// </summary>
            public string GetButtonDescription(ControllerTypeEnum controllerType)
            {
                if (IsGamepad)
                    return GetGamepadButtonDescriptionForTrace(GamepadButton, controllerType, false);
                return IsKeyScanCode ? KeyScanCode.Description : "";
            }

            /// <summary>
            /// Builds a new instance with the same two property values; reassigning a property on
            /// either instance later does not affect the other.
            /// </summary>
            public AssociatedControllerButtonCompiler Clone()
            {
                return new AssociatedControllerButtonCompiler()
                    { KeyScanCode = this.KeyScanCode, GamepadButton = this.GamepadButton };
            }
        }

        /// <summary>
        /// Digital counterpart of the analog button: it follows a controller button instead of an
        /// analog type and shares the 32767 index ceiling.
        /// </summary>
        public class VirtualGlobalDigitalButton
        {
            public uint VirtualGlobalButtonIndex { get; }
            public ushort ControllerIndexBitmask { get; }

            public byte Mode { get; }

            public AssociatedControllerButtonCompiler ControllerButton { get; }

            public uint MacroCounter { get; set; }

            public VirtualGlobalDigitalButton(uint virtualGlobalButtonIndex,
                ushort controllerIndexBitmask, AssociatedControllerButtonCompiler controllerButton, byte mode)
            {
                MacroCounter = 0;
                VirtualGlobalButtonIndex = virtualGlobalButtonIndex;
                ControllerIndexBitmask = controllerIndexBitmask;
                ControllerButton = controllerButton;
                Mode = mode;
            }

            /// <summary>
            /// Unlike the analog check, index 0 is accepted here; validity instead requires that
            /// the controller button has a gamepad button or a scan code set.
            /// </summary>
            public bool IsValid()
            {
                return VirtualGlobalButtonIndex < 32767 && ControllerButton.IsSet;
            }
        }

        public partial class VirtualGlobalDigitalButtonsDictionary : Dictionary<uint, VirtualGlobalDigitalButton>
        {
            private readonly int _layerTotal;

            /// <summary>
            /// The stored layer total is used only by the single-mode overload's bound check; the
            /// per-layer overload takes its layer count as a parameter instead.
            /// </summary>
            public VirtualGlobalDigitalButtonsDictionary(int layerTotal)
            {
                _layerTotal = layerTotal;
            }

            /// <summary>
            /// Adds a button for each mode from 0 to layerTotal minus one that has no button yet
            /// for this controller button and bitmask, at consecutive indices, as the analog
            /// per-layer init does. Example: counter 20, layerTotal 2 and nothing present give
            /// indices 20 and 21 for modes 0 and 1 and leave the counter at 22.
            /// </summary>
            public bool InitVirtualGlobalDigitalButton(ref uint currentVirtualGlobalButtonIndex,
                ushort controllerIndexBitmask,
                AssociatedControllerButtonCompiler controllerButton, int layerTotal)
            {
                if (currentVirtualGlobalButtonIndex + layerTotal >= 32767)
                {
                    Tracer.TraceWrite("VirtualGlobalDigitalButtonsDictionary: InitVirtualGlobalDigitalButton error! " +
                                      $"{currentVirtualGlobalButtonIndex + layerTotal} >= {32767}");
                    return false;
                }

                for (var i = 0; i < layerTotal; i++)
                {
                    if (!Values.Any(x =>
                        {
                            // A match needs the same kind on both sides, with gamepad buttons
                            // compared by value or scan codes through Equals, then the same
                            // bitmask and the current mode; any other entry does not block
                            // creation.
                            if ((x.ControllerButton.IsGamepad && controllerButton.IsGamepad &&
                                 x.ControllerButton.GamepadButton == controllerButton.GamepadButton) ||
                                (x.ControllerButton.IsKeyScanCode && controllerButton.IsKeyScanCode &&
                                 x.ControllerButton.KeyScanCode.Equals(controllerButton.KeyScanCode)))
                                if (x.ControllerIndexBitmask == controllerIndexBitmask)
                                    return x.Mode == i;

                            return false;
                        }))
                    {
                        Add(currentVirtualGlobalButtonIndex,
                            new VirtualGlobalDigitalButton(currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                                controllerButton, (byte)i));
                        currentVirtualGlobalButtonIndex++;
                    }
                }

                return true;
            }

            /// <summary>
            /// Creates at most one button for the given mode, yet the bound check still reserves a
            /// full layer block of indices, so with layer total 4 a counter of 32763 is refused.
            /// </summary>
            public bool InitVirtualGlobalDigitalButton(ref uint currentVirtualGlobalButtonIndex,
                ushort controllerIndexBitmask,
                AssociatedControllerButtonCompiler controllerButton, byte modeIndex,
                out VirtualGlobalDigitalButton virtualGlobalDigitalButton)
            {
                // Cleared first so that every early return leaves the out value null.
                virtualGlobalDigitalButton = null;
                if (currentVirtualGlobalButtonIndex + _layerTotal >= 32767)
                {
                    Tracer.TraceWrite("VirtualGlobalDigitalButtonsDictionary: InitVirtualGlobalDigitalButton error! " +
                                      $"{currentVirtualGlobalButtonIndex + _layerTotal} >= {32767}");
                    return false;
                }

                // Matching here goes through IsAssociatedSetToEqualButtons, so scan codes must be
                // the same instance; a match returns true with a null out value and no change to
                // the counter.
                if (Values.Any(x => x.ControllerButton.IsAssociatedSetToEqualButtons(controllerButton) &&
                                    x.ControllerIndexBitmask == controllerIndexBitmask && x.Mode == modeIndex))
                    return true;

                virtualGlobalDigitalButton = new VirtualGlobalDigitalButton(currentVirtualGlobalButtonIndex,
                    controllerIndexBitmask, controllerButton, modeIndex);
                // The same instance is stored and returned, so later changes to its MacroCounter
                // are also visible through the dictionary.
                Add(currentVirtualGlobalButtonIndex, virtualGlobalDigitalButton);
                currentVirtualGlobalButtonIndex++;

                return true;
            }
        }
    }
}
