using System;
using System.Linq;
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers;
using reWASDCommon.Infrastructure.SupportedControllers.interfaces;
using reWASDCommon.MacroCompilers;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using XBEliteWPF.Infrastructure.KeyBindingsModel.Mask;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.XB
{
    /// <summary>
    /// The mapping of one control (gamepad button, key or mouse button) in one layer: its hardware
    /// remap target and its activators. A new binding holds an empty activator of every type, so
    /// readers can set a description or a layer jump on any activator without creating it.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class XBBinding : IDisposable
    {
        private ActivatorXBBindingDictionary _activatorXBBindingDictionary;

        #region Constructors

        public XBBinding(BaseXBBindingCollection hostCollection)
            : this(hostCollection, new AssociatedControllerButton())
        {
        }

        public XBBinding(BaseXBBindingCollection hostCollection, GamepadButton gamepadButton)
            : this(hostCollection, new AssociatedControllerButton { GamepadButton = gamepadButton })
        {
        }

        public XBBinding(BaseXBBindingCollection hostCollection, KeyScanCodeV2 keyScanCode)
            : this(hostCollection, new AssociatedControllerButton { KeyScanCode = keyScanCode })
        {
        }

        public XBBinding(BaseXBBindingCollection hostCollection, GamepadButtonDescription gamepadButtonDescription, GamepadButtonDescription remapedTo)
            : this(hostCollection, new AssociatedControllerButton { GamepadButtonDescription = gamepadButtonDescription })
        {
            RemapedTo = remapedTo;
        }

        /// <summary>
        /// A gamepad button starts remapped to itself, so IsRemaped is false until a reader sets
        /// another target. Other controls start with no target.
        /// </summary>
        private XBBinding(BaseXBBindingCollection hostCollection, AssociatedControllerButton controllerButton)
        {
            HostCollection = hostCollection;
            ControllerButton = controllerButton;
            RemapedTo = controllerButton.GamepadButtonDescription;
            ActivatorXBBindingDictionary = new ActivatorXBBindingDictionary(this);
            foreach (ActivatorType activatorType in Enum.GetValues(typeof(ActivatorType)))
            {
                ActivatorXBBindingDictionary.FillEmpty(activatorType);
            }
            MacroCompilerButtonBinding = new MacroCompiler.MacroCompilerButtonBinding(this);
        }

        #endregion

        #region Properties

        public BaseXBBindingCollection HostCollection { get; set; }

        /// <summary>
        /// Set when the binding belongs to a mask item rather than to a button of the collection.
        /// </summary>
        public MaskItem HostMaskItem { get; set; }

        [JsonProperty(nameof(ControllerButton))]
        public AssociatedControllerButton ControllerButton { get; set; }

        public GamepadButton GamepadButton => ControllerButton.GamepadButton;

        public GamepadButtonDescription GamepadButtonDescription => ControllerButton.GamepadButtonDescription;

        /// <summary>
        /// Setting it sets the scan code of the shared ControllerButton, so the activators see it.
        /// </summary>
        public KeyScanCodeV2 KeyScanCode
        {
            get => ControllerButton.KeyScanCode;
            set => ControllerButton.KeyScanCode = value;
        }

        /// <summary>
        /// Hardware remap target: the button itself (no remap), another button, or Unmapped.
        /// </summary>
        [JsonProperty(nameof(RemapedTo))]
        public GamepadButtonDescription RemapedTo { get; set; }

        [JsonProperty(nameof(ActivatorXBBindingDictionary))]
        public ActivatorXBBindingDictionary ActivatorXBBindingDictionary
        {
            get => _activatorXBBindingDictionary;
            set
            {
                _activatorXBBindingDictionary = value;
                if (value != null)
                    value.HostXBBinding = this;
            }
        }

        public ActivatorXBBinding SingleActivator => ActivatorXBBindingDictionary?[ActivatorType.Single];
        public ActivatorXBBinding LongActivator => ActivatorXBBindingDictionary?[ActivatorType.Long];
        public ActivatorXBBinding DoubleActivator => ActivatorXBBindingDictionary?[ActivatorType.Double];
        public ActivatorXBBinding TripleActivator => ActivatorXBBindingDictionary?[ActivatorType.Triple];
        public ActivatorXBBinding StartActivator => ActivatorXBBindingDictionary?[ActivatorType.Start];
        public ActivatorXBBinding ReleaseActivator => ActivatorXBBindingDictionary?[ActivatorType.Release];

        /// <summary>
        /// Scroll steps of a mouse wheel binding; 0 leaves the compiler's default.
        /// </summary>
        [JsonProperty(nameof(MouseScrollDelta))]
        public int MouseScrollDelta { get; set; }

        /// <summary>
        /// Feature bits the compiler collects for this binding while analysing the config.
        /// </summary>
        public uint FeatureFlags;

        public MacroCompiler.MacroCompilerButtonBinding MacroCompilerButtonBinding { get; set; }

        #endregion

        #region Remap

        public bool IsUnmapped => Equals(RemapedTo, GamepadButtonDescription.Unmapped);

        /// <summary>
        /// A gamepad button remapped to another real button. NotSelected is no target.
        /// </summary>
        public bool IsRemaped => ControllerButton.IsGamepad && RemapedTo != null && !IsUnmapped &&
                                 !Equals(RemapedTo, GamepadButtonDescription.NotSelected) && RemapedTo.Button != GamepadButton;

        public bool IsRemapedOrUnmapped => IsRemaped || IsUnmapped;

        /// <summary>
        /// A paddle remapped onto another paddle is not shown, as the compiler does not apply it.
        /// </summary>
        public bool GetIsRemapedOrUnmappedShouldBeShown(ControllerTypeEnum controllerType)
        {
            if (!IsButtonSupportedBy(controllerType))
                return false;
            if (IsUnmapped)
                return true;
            return IsRemaped && (!XBUtils.IsPaddle(GamepadButtonDescription) || XBUtils.IsPaddleRemaped(GamepadButtonDescription, RemapedTo));
        }

        /// <summary>
        /// Engine gamepads declare their buttons; the compiler skips bindings of other buttons, so
        /// nothing is shown for them. Every other controller type keeps all its bindings.
        /// </summary>
        private bool IsButtonSupportedBy(ControllerTypeEnum controllerType)
        {
            if (!ControllerButton.IsGamepad || !controllerType.IsAnyEngineGamepad())
                return true;
            if (ControllersHelper.SupportedControllersDictionary.TryGetValue(controllerType, out var supportedControllerInfo) &&
                supportedControllerInfo is ISupportedGamepad supportedGamepad && supportedGamepad.Buttons.Count > 0)
                return supportedGamepad.Buttons.ContainsKey(GamepadButton);
            return true;
        }

        #endregion

        #region Activators

        private bool AnyActivator(Func<ActivatorXBBinding, bool> predicate) =>
            ActivatorXBBindingDictionary?.Values.Any(activator => activator != null && predicate(activator)) == true;

        public bool IsAnyActivatorVirtualMappingPresent => AnyActivator(a => a.IsVirtualMappingPresent);

        public bool IsAnyActivatorVirtualMappingPresentSkipJumpToLayer => AnyActivator(a => a.IsVirtualMappingPresentSkipJumpToLayer);

        /// <summary>
        /// Output to the virtual gamepad: buttons, sticks or the virtual touchpad.
        /// </summary>
        public bool IsAnyActivatorVirtualGamepadMappingPresent => AnyActivator(a => a.IsGamepadMacroMappingPresent || a.IsGamepadStickMacroMappingPresent || a.IsVirtualTouchpadMacroMappingPresent);

        /// <summary>
        /// Single, long, double and triple, which the compiler builds as one activator macro.
        /// </summary>
        public bool IsFirstFourActivatorVirtualMappingPresentSkipJumpToLayer =>
            SingleActivator?.IsVirtualMappingPresentSkipJumpToLayer == true || LongActivator?.IsVirtualMappingPresentSkipJumpToLayer == true ||
            DoubleActivator?.IsVirtualMappingPresentSkipJumpToLayer == true || TripleActivator?.IsVirtualMappingPresentSkipJumpToLayer == true;

        public bool IsAnyNonSingleActivatorVirtualMappingPresentSkipJumpToLayer =>
            ActivatorXBBindingDictionary?.Any(pair => pair.Key != ActivatorType.Single && pair.Value?.IsVirtualMappingPresentSkipJumpToLayer == true) == true;

        public bool IsSingleActivatorVirtualMappingPresentWithJumpToShiftSkipRumble => SingleActivator?.IsVirtualMappingPresentWithJumpToShiftSkipRumble == true;

        public bool IsSingleActivatorVirtualMappingPresentSkipJumpToShiftSkipRumble => SingleActivator?.IsVirtualMappingPresentSkipJumpToShiftSkipRumble == true;

        public bool IsStartActivatorVirtualMappingPresentSkipJumpToLayer => StartActivator?.IsVirtualMappingPresentSkipJumpToLayer == true;

        public bool IsReleaseActivatorVirtualMappingPresentSkipJumpToLayer => ReleaseActivator?.IsVirtualMappingPresentSkipJumpToLayer == true;

        public bool IsAnyActivatorJumpToLayerPresent => AnyActivator(a => a.IsJumpToShiftPresent);

        public bool IsAnyActivatorRadialMenuPresent => AnyActivator(a => a.IsAnyRadialMenuCommandPresent);

        public bool IsAnyActivatorDescriptionPresent => AnyActivator(a => a.IsDescriptionPresent);

        public bool HasDescription => IsAnyActivatorDescriptionPresent;

        public bool IsAnyCompilerTurboFlagPresent => AnyActivator(a => a.turboFlagForCompiler);

        public bool IsAnyCompilerToggleFlagPresent => AnyActivator(a => a.toggleFlagForCompiler);

        public bool IsAnyTurboPresent => AnyActivator(a => a.IsTurbo);

        /// <summary>
        /// A one-key "do not inherit" mapping keeps a layer from taking the main layer's binding.
        /// </summary>
        public bool IsDoNotInheritPresent => AnyActivator(a => a.IsOneKeyVirtualMappingPresent && a.MappedKey.IsDoNotInherit);

        /// <summary>
        /// Same rule as the compiler's licence check: a repeat, a pause, a break or more than one
        /// step makes a sequence a macro.
        /// </summary>
        public bool IsAnyMacroSequenceNeedLicence => AnyActivator(a => a.IsMacroMapping &&
            (a.MacroSequence.RepeatCount > 1 || a.MacroSequence.Count > 1 || a.MacroSequence.Any(m => m.IsPause || m.IsBreak)));

        #endregion

        #region Button kind

        public bool IsStickDirection => ControllerButton.IsGamepad && GamepadButton.IsAnyStickDirection();

        public bool IsAnyGyroTiltDirection => ControllerButton.IsGamepad && GamepadButton.IsAnyGyroTiltDirection();

        public bool IsAnyPhysicalTrackPadDigitalDirection => ControllerButton.IsGamepad && GamepadButton.IsAnyPhysicalTrackPadDigitalDirection();

        public bool IsPhysicalTrackPad1Direction => ControllerButton.IsGamepad && GamepadButton.IsPhysicalTrackPad1Direction();

        public bool IsPhysicalTrackPad2Direction => ControllerButton.IsGamepad && GamepadButton.IsPhysicalTrackPad2Direction();

        #endregion

        #region Overlay

        public bool IsAnnotationShouldBeShownForDescription => AnyActivator(a => a.IsAnnotationShouldBeShownForDescription);

        public bool IsAnnotationShouldBeShownForMapping(ControllerTypeEnum controllerType)
        {
            return IsButtonSupportedBy(controllerType) && AnyActivator(a => a.IsAnnotationShouldBeShownForMapping);
        }

        /// <summary>
        /// A layer binding that repeats the main layer's binding of the same control: the same
        /// remap target and the same activator mappings.
        /// </summary>
        public bool IsInheritedBinding
        {
            get
            {
                if (HostCollection?.IsShiftCollection != true)
                    return false;

                var mainBinding = SingleActivator?.GetXBBindingByLayer(0);
                return mainBinding != null && mainBinding != this && EqualsByHardwareMappings(mainBinding) && EqualsByVirtualMappings(mainBinding);
            }
        }

        #endregion

        #region Compare

        /// <summary>
        /// Same hardware remap target.
        /// </summary>
        public bool EqualsByHardwareMappings(XBBinding other)
        {
            return other != null && Equals(RemapedTo, other.RemapedTo);
        }

        /// <summary>
        /// Same activator mappings: keys, macros, layer jumps, turbo, toggle and rumble.
        /// </summary>
        public bool EqualsByVirtualMappings(XBBinding other)
        {
            return other != null && XBUtils.IsActivatorDictionaryMappingsEqual(ActivatorXBBindingDictionary, other.ActivatorXBBindingDictionary);
        }

        #endregion

        /// <summary>
        /// Copies the control, the remap and every activator (macros included) into a new binding
        /// of the same host collection. The copy has its own ControllerButton.
        /// </summary>
        public XBBinding Clone()
        {
            var controllerButton = ControllerButton.Clone();
            var clone = new XBBinding(HostCollection, controllerButton)
            {
                RemapedTo = RemapedTo,
                MouseScrollDelta = MouseScrollDelta,
                FeatureFlags = FeatureFlags
            };
            foreach (var pair in ActivatorXBBindingDictionary)
            {
                if (pair.Value != null)
                    clone.ActivatorXBBindingDictionary[pair.Key] = pair.Value.Clone(controllerButton);
            }
            return clone;
        }

        public void Dispose()
        {
            if (_activatorXBBindingDictionary != null)
            {
                foreach (var activator in _activatorXBBindingDictionary.Values)
                {
                    activator?.Dispose();
                }
                _activatorXBBindingDictionary.Clear();
            }
            HostCollection = null;
            HostMaskItem = null;
        }
    }
}
