/*
 * Represents one activator (single, long, double, triple, start or release) of a controller
 * button's binding and keeps everything that activator does: a one-key mapping, a lazily created
 * macro sequence, turbo and toggle flags, four rumble channels with their speeds, and a target
 * layer to jump to. The MappedKey and rumble setters can switch turbo and toggle off. The IsTurbo
 * and IsToggle getters also clear themselves whenever IsTurboOrToggleCanBeEnabled says no.
 * HostDictionary must be assigned before layer lookups such as HostCollection,
 * ShiftActivatorXBBinding or GetXBBindingByLayer are used. The macro is turned into a display list
 * of annotations by TryArchiveMacros and its helper ArchivePause, with a single
 * LongMacroAnnotation when it cannot be expressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.MacroCompilers;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using XBEliteWPF.Infrastructure.KeyBindingsModel.Mask;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB
{
    /// <summary>
    /// With opt-in serialization only members marked JsonProperty are read and written, so the
    /// private flag fields travel through their public properties, and the computed
    /// MacroSequenceAnnotation list is written out as well.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ActivatorXBBinding
    {
        #region Fields

        /// <summary>
        /// Stays null until MacroSequence is first read (lazy creation) or explicitly assigned;
        /// many checks below test this field first so that they never trigger the lazy creation
        /// themselves.
        /// </summary>
        private MacroSequence? _macroSequence = null;
        private bool _isToggle;
        private bool _isTurbo;

        /// <summary>
        /// Within this class the value is only ever copied by Clone; nothing here reads or sets it
        /// otherwise.
        /// </summary>
        private bool _isShiftModifier = false;

        /// <summary>
        /// mapped key
        /// </summary>
        private BaseRewasdMapping _mappedKey;

        /// <summary>
        /// These public mirrors are kept equal to _isTurbo and _isToggle by the IsTurbo/IsToggle
        /// setters and getters and by SetIsTurboLocal/SetIsToggleLocal, and Clone copies them
        /// separately.
        /// </summary>
        public bool turboFlagForCompiler;
        public bool toggleFlagForCompiler;

        /// <summary>
        /// True from construction until the first read of MacroSequence consumes it, or until
        /// MacroSequence is assigned; once false, a null sequence is never recreated.
        /// </summary>
        private bool _macroSequenceInit;
        private bool _autoMapFlagForCompiler;
        private uint _autoMapFeatureFlag;

        private bool _isRumbleLeftTrigger;
        private bool _isRumbleRightTrigger;
        private bool _isRumbleLeftMotor;
        private bool _isRumbleRightMotor;

        /// <summary>
        /// Created in the constructor with a reference back to this activator, so every instance,
        /// including clones, gets its own compiler-side object.
        /// </summary>
        public MacroCompiler.MacroCompilerActivatorBinding MacroCompilerActivatorBinding { get; set; }

        /// <summary>
        /// Uses plain member access, so reading it throws NullReferenceException while
        /// HostDictionary or its HostXBBinding is unset, for example before the activator is
        /// attached or after Dispose.
        /// </summary>
        public BaseXBBindingCollection HostCollection
        {
            get => HostDictionary.HostXBBinding.HostCollection;
        }

        [JsonProperty(nameof(ControllerButton))]
        public AssociatedControllerButton ControllerButton { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Convenience constructor that wraps a gamepad button in a new AssociatedControllerButton
        /// and delegates to the main constructor.
        /// </summary>
        public ActivatorXBBinding(GamepadButton gb, ActivatorType at)
            : this(new AssociatedControllerButton { GamepadButton = gb }, at)
        {
        }

        /// <summary>
        /// Same as the previous constructor but for a keyboard/mouse source key.
        /// </summary>
        public ActivatorXBBinding(KeyScanCodeV2 ksc, ActivatorType at)
            : this(new AssociatedControllerButton { KeyScanCode = ksc }, at)
        {
        }

        /// <summary>
        /// Json.NET uses this constructor and then fills the remaining JsonProperty members through
        /// their setters, so those setters' side effects run during deserialization.
        /// </summary>
        [JsonConstructor]
        public ActivatorXBBinding(AssociatedControllerButton controllerButton, ActivatorType activatorType)
        {
            ControllerButton = controllerButton;
            ActivatorType = activatorType;
            // Arms lazy creation: the macro sequence is only built on first read, since building
            // it for every activator up front would cost CPU for macros that may never be used.
            _macroSequenceInit = true;
            // Runs after ControllerButton and ActivatorType are assigned so the compiler binding
            // sees a fully identified activator.
            MacroCompilerActivatorBinding = new MacroCompiler.MacroCompilerActivatorBinding(this);
        }

        #endregion

        #region Private members

        /// <summary>
        /// make delayed initialization of the activator to idle cpu consumption with infinity macro generation
        /// </summary>
        private void CheckAndInitMacroSequence()
        {
            // Both conditions are needed: a sequence assigned through the setter is kept, and a
            // sequence deliberately set to null is not rebuilt, because the setter cleared
            // _macroSequenceInit.
            if (_macroSequence == null && _macroSequenceInit)
            {
                _macroSequenceInit = false;
                // The new sequence starts as a one-time macro tied to this activator's button and
                // activator type.
                _macroSequence = new MacroSequence(this.ControllerButton, MacroSequenceType.Onetime, this.ActivatorType);
            }
        }

        #endregion

        #region Fields properties

        /// <summary>
        /// For a KeyScanCodeV2 mapping this holds its table index as computed by
        /// KeyScanCodeV2.GetIndex; for any other mapping type it is 0.
        /// </summary>
        public ushort MappedKeyBytes { get; set; }

        /// <summary>
        /// MappedKey either KeyScanCodeV2 |_GPButton | XInputButtonScanCode| PaddleButtonScanCode
        /// in the case of macro binding - make binding from one button to another
        /// </summary>
        [JsonProperty(nameof(MappedKey))]
        public BaseRewasdMapping MappedKey
        {
            get
            {
                // The getter writes NoMap into the field, so after the first read
                // IsOneKeyVirtualMappingPresent, which reads the field directly, sees NoMap
                // instead of null.
                if (_mappedKey == null)
                    _mappedKey = KeyScanCodeV2.NoMap;
                return _mappedKey;
            }
            set
            {
                // Assigning the value already stored does nothing, so turbo and toggle are not
                // cleared again and MappedKeyBytes is not recomputed.
                if (_mappedKey != value)
                {
                    _mappedKey = value;
                    // The value is dereferenced here, so assigning null throws. A mouse-analog
                    // mapping switches turbo and toggle off through their setters, which also push
                    // the change into the macro sequence, creating it lazily if needed.
                    if (value.PCKeyCategory == PCKeyCategory.MouseAnalog)
                    {
                        this.IsToggle = false;
                        this.IsTurbo = false;
                    }
                    // Clearing the mapping also drops turbo and toggle unless a rumble channel is
                    // still on, because rumble alone can still be repeated or toggled.
                    if (value == KeyScanCodeV2.NoMap && !this.IsRumble)
                    {
                        this.IsToggle = false;
                        this.IsTurbo = false;
                    }

                    // Example: a KeyScanCodeV2 at table index 42 gives MappedKeyBytes 42; a user
                    // command or other mapping type gives 0.
                    if (value is KeyScanCodeV2 ksc)
                    {
                        MappedKeyBytes = (ushort)KeyScanCodeV2.GetIndex(ksc);
                    }
                    else
                    {
                        MappedKeyBytes = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Back reference to the owning dictionary. It is set from outside and used for every
        /// lookup of the host binding, collection and layer; Dispose clears it.
        /// </summary>
        public ActivatorXBBindingDictionary HostDictionary { get; set; }

        /// <summary>
        /// Key
        /// </summary>
        [JsonProperty(nameof(ActivatorType))]
        public ActivatorType ActivatorType { get; set; }

        public GamepadButton GamepadButton => ControllerButton.GamepadButton;
        public KeyScanCodeV2 KeyScanCode => ControllerButton.KeyScanCode;

        /// <summary>
        /// only for hold shift of hold activator
        /// </summary>
        public ActivatorXBBinding ShiftActivatorXBBinding
        {
            get
            {
                // JumpToShift of -1 means no jump, so the host binding itself is used; otherwise
                // the binding for the same button in the target layer is looked up without
                // creating it.
                var xb = JumpToShift == -1 ? HostDictionary.HostXBBinding : GetXBBindingByLayer(JumpToShift);
                // Returns the activator of the same type from that binding, or null when the
                // target layer has no such binding.
                return xb?.ActivatorXBBindingDictionary[this.ActivatorType];
            }
        }

        /// <summary>
        /// Enables delay before jump
        /// only for toggle shift
        /// </summary>
        [JsonProperty("IsDelayBeforeJumpChecked")]
        public bool IsDelayBerforeJumpChecked { get; set; }


        [JsonProperty(nameof(IsPostponeMapping))]
        public bool IsPostponeMapping { get; set; }

        public bool IsSingleActivator => ActivatorType == ActivatorType.Single;
        public bool IsLongActivator => ActivatorType == ActivatorType.Long;
        public bool IsDoubleActivator => ActivatorType == ActivatorType.Double;
        public bool IsTripleActivator => ActivatorType == ActivatorType.Triple;
        public bool IsStartActivator => ActivatorType == ActivatorType.Start;
        public bool IsReleaseActivator => ActivatorType == ActivatorType.Release;

        [JsonProperty(nameof(Description))]
        public string Description { get; set; }
        /// <summary>
        /// Alias of IsVirtualMappingPresent: an activator counts as non-empty when it has a one-key
        /// mapping, a macro, rumble or a layer jump.
        /// </summary>
        public bool IsNotEmpty => IsVirtualMappingPresent;
        public bool IsDescriptionPresent => !string.IsNullOrWhiteSpace(Description);
        /// <summary>
        /// Reads the field, not MappedKey, so a never-read null mapping yields false (null compared
        /// with false is false) rather than being treated as NoMap.
        /// </summary>
        public bool IsOneKeyVirtualMappingPresent => _mappedKey?.IsNotMapped == false;

        public bool IsJumpToShiftPresent => JumpToShift != -1;

        /// <summary>
        /// The variants below differ only in which of rumble and the layer jump they count: this
        /// one counts all four sources, the next skips rumble, the one after skips both, and
        /// SkipJumpToLayer skips only the jump.
        /// </summary>
        public bool IsVirtualMappingPresent => IsOneKeyVirtualMappingPresent || IsMacroMapping || IsRumble || IsJumpToShiftPresent;

        public bool IsVirtualMappingPresentWithJumpToShiftSkipRumble => IsOneKeyVirtualMappingPresent || IsMacroMapping || IsJumpToShiftPresent;

        public bool IsVirtualMappingPresentSkipJumpToShiftSkipRumble => IsOneKeyVirtualMappingPresent || IsMacroMapping;

        public bool IsVirtualMappingPresentSkipJumpToLayer => IsOneKeyVirtualMappingPresent || IsMacroMapping || IsRumble;

        /// <summary>
        /// True for a mouse-analog, non-flick mapping on any physical trackpad button;
        /// IsMouseToStick is the matching test for stick directions.
        /// </summary>
        public bool IsMouseToTrackpad => this.MappedKey.PCKeyCategory == PCKeyCategory.MouseAnalog && !this.MappedKey.IsMouseFlickDirection && GamepadButton.IsAnyPhysicalTrackPad();

        /// <summary>
        /// Both properties answer false whenever there is no real one-key mapping, so a NoMap value
        /// that happens to carry such a flag is ignored.
        /// </summary>
        public bool IsUserServiceCommandPresent => IsOneKeyVirtualMappingPresent ? _mappedKey?.IsUserServiceCommand ?? false : false;

        public bool IsAnyRadialMenuCommandPresent => IsOneKeyVirtualMappingPresent ? _mappedKey?.IsAnyRadialMenuCommand ?? false : false;

        public bool IsVirtualMappingPresentSkipRumble => IsOneKeyVirtualMappingPresent || IsMacroMapping;

        /// <summary>
        /// Because the field is tested first, reading this never creates the lazy sequence; it is
        /// true only for an existing sequence with at least one node.
        /// </summary>
        public bool IsMacroMapping => _macroSequence != null && MacroSequence?.Count > 0;

        public bool HasMacroRumble => _macroSequence != null && MacroSequence.HasRumble;

        /// <summary>
        /// A tap mapping is a virtual touchpad mapping that is not a swipe or zoom, so the two
        /// properties never both return true for the same mapping.
        /// </summary>
        public bool IsOneKeyVirtualTouchpadTapMappingPresent => IsOneKeyVirtualMappingPresent && _mappedKey.IsVirtualTouchpad && !_mappedKey.IsVirtualTouchpadSwipeOrZoom;
        public bool IsOneKeySwipeOrZoomMappingPresent => this.IsOneKeyVirtualMappingPresent && this._mappedKey.IsVirtualTouchpadSwipeOrZoom;

        /// <summary>
        /// True when either the one-key mapping is a gamepad or gyro-tilt output, or an existing
        /// non-empty macro contains a gamepad binding; the stick and virtual touchpad properties
        /// below follow the same two-way test.
        /// </summary>
        public bool IsGamepadMacroMappingPresent
        {
            get
            {
                if ((this.IsOneKeyVirtualMappingPresent && this._mappedKey.IsGamepadOrGyroTilt) || (this._macroSequence != null && this.MacroSequence?.Count > 0 && this.MacroSequence.IsGamepadBindingPresent))
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsGamepadStickMacroMappingPresent
        {
            get
            {
                if ((this.IsOneKeyVirtualMappingPresent && this._mappedKey.IsGamepadStick) || (this._macroSequence != null && this.MacroSequence?.Count > 0 && this.MacroSequence.IsGamepadStickBindingPresent))
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsVirtualTouchpadMacroMappingPresent
        {
            get
            {
                if ((this.IsOneKeyVirtualMappingPresent && this._mappedKey.IsVirtualTouchpad) || (this._macroSequence != null && this.MacroSequence?.Count > 0 && this.MacroSequence.IsVirtualTouchpadBindingPresent))
                {
                    return true;
                }

                return false;
            }
        }
        /// <summary>
        /// This and the following trigger, DS3 analog, numbered button and D-pad properties only
        /// look at the macro, never at the one-key mapping, and each asks the sequence for one
        /// specific kind of gamepad node.
        /// </summary>
        public bool IsGamepadLeftTriggerMacroSequencePresent
        {
            get
            {
                if (this._macroSequence != null && this.MacroSequence?.Count > 0 && this.MacroSequence.IsGamepadLeftTriggerBindingPresent)
                {
                    return true;
                }

                return false;
            }
        }
        public bool IsGamepadRightTriggerMacroSequencePresent
        {
            get
            {
                if (this._macroSequence != null && this.MacroSequence?.Count > 0 && this.MacroSequence.IsGamepadRightTriggerBindingPresent)
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsGamepadDS3AnalogButtonMacroSequencePresent
        {
            get
            {
                if (this._macroSequence != null && this.MacroSequence?.Count > 0 && this.MacroSequence.IsGamepadDS3AnalogButtonBindingNodePresent)
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsGamepadButton1MacroSequencePresent
        {
            get
            {
                if (this._macroSequence != null && this.MacroSequence?.Count > 0 && this.MacroSequence.IsGamepadButton1BindingNodePresent)
                {
                    return true;
                }

                return false;
            }
        }
        public bool IsGamepadButton2MacroSequencePresent
        {
            get
            {
                if (this._macroSequence != null && this.MacroSequence?.Count > 0 && this.MacroSequence.IsGamepadButton2BindingNodePresent)
                {
                    return true;
                }

                return false;
            }
        }
        public bool IsGamepadButton3MacroSequencePresent
        {
            get
            {
                if (this._macroSequence != null && this.MacroSequence?.Count > 0 && this.MacroSequence.IsGamepadButton3BindingNodePresent)
                {
                    return true;
                }

                return false;
            }
        }
        public bool IsGamepadButton4MacroSequencePresent
        {
            get
            {
                if (this._macroSequence != null && this.MacroSequence?.Count > 0 && this.MacroSequence.IsGamepadButton4BindingNodePresent)
                {
                    return true;
                }

                return false;
            }
        }
        public bool IsGamepadButton5MacroSequencePresent
        {
            get
            {
                if (this._macroSequence != null && this.MacroSequence?.Count > 0 && this.MacroSequence.IsGamepadButton5BindingNodePresent)
                {
                    return true;
                }

                return false;
            }
        }
        public bool IsGamepadButton6MacroSequencePresent
        {
            get
            {
                if (this._macroSequence != null && this.MacroSequence?.Count > 0 && this.MacroSequence.IsGamepadButton6BindingNodePresent)
                {
                    return true;
                }

                return false;
            }
        }
        public bool IsGamepadDpadDownMacroSequencePresent
        {
            get
            {
                if (this._macroSequence != null && this.MacroSequence?.Count > 0 && this.MacroSequence.IsGamepadDpadDownBindingNodePresent)
                {
                    return true;
                }

                return false;
            }
        }
        public bool IsGamepadDpadUpMacroSequencePresent
        {
            get
            {
                if (this._macroSequence != null && this.MacroSequence?.Count > 0 && this.MacroSequence.IsGamepadDpadUpBindingNodePresent)
                {
                    return true;
                }

                return false;
            }
        }
        public bool IsGamepadDpadLeftMacroSequencePresent
        {
            get
            {
                if (this._macroSequence != null && this.MacroSequence?.Count > 0 && this.MacroSequence.IsGamepadDpadLeftBindingNodePresent)
                {
                    return true;
                }

                return false;
            }
        }
        public bool IsGamepadDpadRightMacroSequencePresent
        {
            get
            {
                if (this._macroSequence != null && this.MacroSequence?.Count > 0 && this.MacroSequence.IsGamepadDpadRightBindingNodePresent)
                {
                    return true;
                }

                return false;
            }
        }
        /// <summary>
        /// Checks only for a non-empty description, while IsDescriptionPresent also treats
        /// whitespace-only text as absent.
        /// </summary>
        public bool IsAnnotationShouldBeShownForDescription => !string.IsNullOrEmpty(this.Description);
        /// <summary>
        /// Uses the MappedKey getter, which replaces null with NoMap, so the null test only matters
        /// before the first read; otherwise this matches IsVirtualMappingPresent.
        /// </summary>
        public bool IsAnnotationShouldBeShownForMapping => (this.MappedKey != null && !this.MappedKey.IsNotMapped) || this.IsMacroMapping || this.IsRumble || this.IsJumpToShiftPresent;

        /// <summary>
        /// Decides whether turbo or toggle is allowed. The IsTurbo and IsToggle getters consult it
        /// and switch the flags off when it returns false, so every change to the mapping, macro or
        /// rumble can silently clear them.
        /// </summary>
        public bool IsTurboOrToggleCanBeEnabled
        {
            get
            {
                // First branch: no one-key mapping, so the answer depends on the macro, rumble and
                // the source button; the second branch below handles a real mapping.
                if (this.MappedKey?.IsNotMapped ?? false)
                {
                    //do not allow turbo or toggle if binding with macro contains key down but not key up
                    if (this._macroSequence != null && this.MacroSequence.Count > 0 &&
                        this.MacroSequence.FirstOrDefault(m => m.IsBreak) != null)
                    {
                        return false;
                    }

                    // A hold-until-release macro already lasts as long as the button is held, so
                    // repeating or latching it is refused.
                    if (this._macroSequence != null && this.MacroSequence.Count > 0 && this.MacroSequence.IsHoldUntilRelease)
                    {
                        return false;
                    }

                    // With rumble active the remaining checks are skipped and the answer is true,
                    // after the break and hold-until-release macro checks above.
                    if (!this.IsRumble)
                    {
                        // A non-empty one-time macro can always be repeated or latched when no
                        // rumble is set.
                        if (this._macroSequence != null && this.MacroSequence.Count > 0 && this.MacroSequence.IsOnetime)
                        {
                            return true;
                        }

                        // When the host binding's source is a gamepad control, paddles and
                        // physical trackpads are refused and any other button is accepted only if
                        // the compiler accepts it as a virtual digital button.
                        if (this.HostDictionary?.HostXBBinding?.ControllerButton.IsGamepad == true)
                        {
                            if (this.GamepadButton.IsAnyPaddle() || this.GamepadButton.IsAnyPhysicalTrackPad())
                            {
                                return false;
                            }
                            return MacroCompiler.IsVirtualGamepadDigitalButtonValid(this.GamepadButton, 1u);
                        }

                        // Neither a keyboard source nor an output: there is nothing to repeat.
                        if (this.KeyScanCode == KeyScanCodeV2.NoMap && this.MappedKey == KeyScanCodeV2.NoMap)
                        {
                            return false;
                        }

                        // On a peripheral sub-config a non-blacklisted source key is always
                        // allowed; a blacklisted one only when it is remapped to a real key that
                        // is itself not blacklisted.
                        if (this.HostDictionary?.HostXBBinding?.HostCollection?.SubConfigData?.IsPeripheral == true)
                        {
                            if (this.KeyScanCode?.IsBlacklist ?? false)
                            {
                                if (!this.MappedKey.IsBlacklist && this.MappedKey != KeyScanCodeV2.NoMap)
                                {
                                    return true;
                                }

                                return false;
                            }
                            return true;
                        }

                        // Otherwise the answer is whether the mapping object differs from NoMap.
                        return this.MappedKey != KeyScanCodeV2.NoMap;
                    }

                    return true;
                }
                // Second branch, with a real one-key mapping: mouse-analog movement,
                // do-not-inherit markers, user commands and macros containing a break node refuse
                // turbo and toggle; everything else allows them.
                if (this.MappedKey?.PCKeyCategory == PCKeyCategory.MouseAnalog)
                {
                    return false;
                }
                if (this.MappedKey?.IsDoNotInherit ?? false)
                {
                    return false;
                }
                if (this.MappedKey?.IsUserCommand ?? false)
                {
                    return false;
                }
                if (this._macroSequence != null && this.MacroSequence.Count > 0)
                {
                    if (this.MacroSequence.FirstOrDefault(m => m.IsBreak) != null)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Reading this has a side effect: when turbo/toggle is not allowed it clears both the flag
        /// and its compiler mirror, so the serialized value and what the compiler sees stay
        /// consistent with the current mapping.
        /// </summary>
        [JsonProperty(nameof(IsToggle))]
        public bool IsToggle
        {
            get
            {
                if (!this.IsTurboOrToggleCanBeEnabled)
                {
                    _isToggle = false;
                    toggleFlagForCompiler = false;
                }

                return _isToggle;
            }
            set
            {
                // The setter does not consult IsTurboOrToggleCanBeEnabled; a forbidden value is
                // stored and then dropped on the next read.
                if (_isToggle != value)
                {
                    _isToggle = value;
                    toggleFlagForCompiler = value;
                    // Touching MacroSequence here creates the lazy sequence if needed, so
                    // switching toggle on or off forces an (empty) macro object into existence.
                    this.MacroSequence.IsParentBindingToggle = value;
                    if (value)
                    {
                        // Enabling toggle turns the macro into a single one-time run, because a
                        // latched activator cannot combine with a repeat count or a
                        // hold-until-release sequence.
                        this.MacroSequence.MacroSequenceType = MacroSequenceType.Onetime;
                        this.MacroSequence.RepeatCount = 1;
                    }
                }
            }
        }

        /// <summary>
        /// -1 means no layer jump; any other value is the target layer index. GetCurrentShiftType
        /// treats 0 on the target layer's activator as the jump back.
        /// </summary>
        [JsonProperty(nameof(JumpToShift))]
        public int JumpToShift
        {
            get;
            set;
        } = -1;

        /// <summary>
        /// Stored under the JSON key "DelayBeforeJump"; the default is 200 and it is only used
        /// together with IsDelayBerforeJumpChecked.
        /// </summary>
        [JsonProperty("DelayBeforeJump")]
        public int DelayBerforeJump
        {
            get;
            set;
        } = 200;

        /// <summary>
        /// Works exactly like IsToggle: the getter clears the flag and turboFlagForCompiler when
        /// not allowed, and enabling it forces a one-time macro with a single repeat.
        /// </summary>
        [JsonProperty(nameof(IsTurbo))]
        public bool IsTurbo
        {
            get
            {
                if (!this.IsTurboOrToggleCanBeEnabled)
                {
                    _isTurbo = false;
                    turboFlagForCompiler = false;
                }

                return _isTurbo;
            }
            set
            {
                if (_isTurbo != value)
                {
                    _isTurbo = value;
                    turboFlagForCompiler = value;
                    this.MacroSequence.IsParentBindingTurbo = value;
                    if (value)
                    {
                        this.MacroSequence.MacroSequenceType = MacroSequenceType.Onetime;
                        this.MacroSequence.RepeatCount = 1;
                    }
                }
            }
        }

        public bool IsMappedKeyAnalog => MappedKey.PCKeyCategory == PCKeyCategory.MouseAnalog;

        /// <summary>
        /// True only for non-flick mouse-analog output on a left- or right-stick direction, where
        /// turbo and toggle are already refused by the mouse-analog rule.
        /// </summary>
        public bool IsMouseToStick => MappedKey.PCKeyCategory == PCKeyCategory.MouseAnalog && !this.MappedKey.IsMouseFlickDirection && (this.GamepadButton.GetGamepadButtonCategory() == GamepadButtonCategory.LeftStickDirection ||
                               this.GamepadButton.GetGamepadButtonCategory() == GamepadButtonCategory.RightStickDirection);

        /// <summary>
        /// Default of 200; copied by Clone and otherwise only stored and serialized here.
        /// </summary>
        [JsonProperty(nameof(TurboDelay))]
        public uint TurboDelay { get; set; } = 200;

        /// <summary>
        /// Per-channel rumble strengths default to 60 for the triggers and 80 for the motors, with
        /// a duration of 150; each is only used when its matching IsRumble flag is on.
        /// </summary>
        [JsonProperty(nameof(RumbleLeftTriggerSpeed))]
        public ushort RumbleLeftTriggerSpeed { get; set; } = 60;
        [JsonProperty(nameof(RumbleRightTriggerSpeed))]
        public ushort RumbleRightTriggerSpeed { get; set; } = 60;
        [JsonProperty(nameof(RumbleLeftMotorSpeed))]
        public ushort RumbleLeftMotorSpeed { get; set; } = 80;
        [JsonProperty(nameof(RumbleRightMotorSpeed))]
        public ushort RumbleRightMotorSpeed { get; set; } = 80;
        [JsonProperty(nameof(RumbleDuration))]
        public uint RumbleDuration { get; set; } = 150;

        /// <summary>
        /// The list is rebuilt from the macro on every read, so edits to the returned list are
        /// never kept, and serializing an activator runs the whole annotation conversion.
        /// </summary>
        [JsonProperty(nameof(MacroSequenceAnnotation))]
        public List<BaseMacroAnnotation> MacroSequenceAnnotation => GenerateAnnotationsFromMacroSequence();

        #endregion
        /// <summary>
        /// The constructors below mirror the two-argument ones but also take an initial macro,
        /// mapping and description, and all forward to the four-argument form.
        /// </summary>
        public ActivatorXBBinding(
            GamepadButton gb,
            ActivatorType at,
            MacroSequence ms,
            BaseRewasdMapping mappedKey = null,
            string d = ""
            ) : this(new AssociatedControllerButton { GamepadButton = gb }, at, ms, mappedKey, d)

        {
        }

        public ActivatorXBBinding(
            GamepadButtonDescription gbd,
            ActivatorType at,
            MacroSequence ms,
            BaseRewasdMapping mappedKey = null,
            string d = ""
        ) : this(new AssociatedControllerButton { GamepadButtonDescription = gbd }, at, ms, mappedKey, d)
        {
        }

        public ActivatorXBBinding(
            KeyScanCodeV2 ksc,
            ActivatorType at,
            MacroSequence ms,
            BaseRewasdMapping mappedKey = null,
            string d = ""
        ) : this(new AssociatedControllerButton { KeyScanCode = ksc }, at, ms, mappedKey, d)
        {
        }

        /// <summary>
        /// Runs the two-argument constructor first, so lazy macro creation is armed and the
        /// compiler binding already exists before the macro and mapping are applied.
        /// </summary>
        public ActivatorXBBinding(
            AssociatedControllerButton controllerButton,
            ActivatorType activatorType,
            MacroSequence macroSequence,
            BaseRewasdMapping mappedKey = null,
            string description = ""
            ) : this(controllerButton, activatorType)
        {
            this.MappedKeyBytes = 0;

            // An empty or null macro is ignored, so the lazy sequence is still created on first
            // read instead of an empty one being stored.
            if (macroSequence?.Count > 0)
            {
                this.MacroSequence = macroSequence;
            }
            // The mapping is normalized: a KeyScanCodeV2 is replaced by the table entry at its
            // index, a user command is kept as is, and any other mapping type or null becomes
            // NoMap.
            if (mappedKey != null)
            {
                if (mappedKey is KeyScanCodeV2 ksc)
                {
                    MappedKeyBytes = (ushort)KeyScanCodeV2.GetIndex(ksc);
                    // MappedKey receives SCAN_CODE_TABLE's entry at the index GetIndex returned,
                    // not the passed object; the setter then computes MappedKeyBytes again from
                    // that entry.
                    MappedKey = KeyScanCodeV2.SCAN_CODE_TABLE[MappedKeyBytes];
                }
                else if (mappedKey is BaseRewasdUserCommand urc)
                {
                    MappedKey = urc;
                }
                else
                {
                    // Because the field is still null at this point, the setter always runs and,
                    // with no rumble yet, switches turbo and toggle off, which also creates the
                    // lazy macro sequence.
                    MappedKey = KeyScanCodeV2.NoMap;
                }
            }
            else
            {
                MappedKey = KeyScanCodeV2.NoMap;
            }
            Description = description;
        }

        /// <summary>
        /// Drops references held by the activator and disposes its macro. The class does not
        /// declare IDisposable, so callers must invoke this explicitly; afterwards host lookups
        /// throw and MappedKey returns NoMap again.
        /// </summary>
        public void Dispose()
        {
            _mappedKey = null;
            ControllerButton = null;
            if (_macroSequence != null)
            {
                MacroSequence.Dispose();
                _macroSequence = null;
            }
            HostDictionary = null;
        }

        /// <summary>
        /// Finds the binding for the same source in the given layer of the main collection. It
        /// returns null when that layer has no collection, and a new binding is created only when
        /// createIfNeeded is true and the host has no mask item.
        /// </summary>
        public XBBinding GetXBBindingByLayer(int shift, bool createIfNeeded = false)
        {
            var coll = HostCollection?.SubConfigData?.MainXBBindingCollection?.GetCollectionByLayer(shift);
            if (coll == null) return null;

            XBBinding? xbBinding = null;
            var maskItem = HostDictionary.HostXBBinding.HostMaskItem;
            // A mask (combination) binding is located by searching the layer for a similar mask
            // item, not by controller button.
            if (maskItem != null)
            {
                xbBinding = coll.MaskBindingCollection.FindSimilarMaskItem(maskItem)
                    ?.XBBinding;
            }
            else
            {
                //disable create on demand
                var currentControllerButton = HostDictionary.HostXBBinding.ControllerButton;
                // CreateOnDemand is saved, overridden with createIfNeeded for this one lookup and
                // then restored, so a plain query does not add empty bindings to another layer.
                var currentCreateBinding = coll.ControllerBindings.CreateOnDemand;
                coll.ControllerBindings.CreateOnDemand = createIfNeeded;
                xbBinding = coll.GetXBBindingByAssociatedControllerButton(
                    currentControllerButton);
                coll.ControllerBindings.CreateOnDemand = currentCreateBinding;
            }
            return xbBinding;
        }

        /// <summary>
        /// Only jumppod be checked. delay before jump flag doesn't matter there
        /// </summary>
        /// <returns></returns>
        public ActivatorShiftType GetCurrentShiftType()
        {
            // Activators that already live in a shift collection are always reported as Custom, as
            // is any activator without a jump.
            if (this.HostCollection.IsShiftCollection)
            {
                return ActivatorShiftType.Custom;
            }
            if (this.JumpToShift == -1)
            {
                return ActivatorShiftType.Custom;
            }

            var xb = this.GetXBBindingByLayer(this.JumpToShift);
            if (xb?.ActivatorXBBindingDictionary
                    .TryGetValue(this.ActivatorType)?.JumpToShift == 0)
            {
                return ActivatorShiftType.Toggle;
            }

            if (xb?.ActivatorXBBindingDictionary
                    .TryGetValue(ActivatorType.Release)?.JumpToShift == 0)
            {
                return ActivatorShiftType.Hold;
            }

            return ActivatorShiftType.Custom;

        }

        /// <summary>
        /// Empties the existing sequence in place without creating one; the sequence object and its
        /// toggle/turbo flags stay attached.
        /// </summary>
        public void ClearMacroSequence()
        {
            if (_macroSequence == null)
                return;

            _macroSequence.Clear();
        }

        /// <summary>
        /// The getter triggers lazy creation; the setter disables it for good, so assigning null
        /// leaves the activator without a macro until another sequence is assigned.
        /// </summary>
        [JsonProperty(nameof(MacroSequence))]
        public MacroSequence? MacroSequence
        {
            get
            {
                CheckAndInitMacroSequence();
                return _macroSequence;
            }
            set
            {
                _macroSequenceInit = false;
                _macroSequence = value;
            }
        }

        /// <summary>
        /// setter for app startup
        /// no overriding toggle and turbo
        /// </summary>
        public void SetIsRumbleLocal(bool leftMotor, bool rightMotor, bool leftTrigger, bool rightTrigger)
        {
            _isRumbleLeftTrigger = leftTrigger;
            _isRumbleRightTrigger = rightTrigger;
            _isRumbleLeftMotor = leftMotor;
            _isRumbleRightMotor = rightMotor;
        }
        /// <summary>
        /// Like SetIsRumbleLocal these bypass the property setters: no permission check, no update
        /// of the macro sequence's flags and no lazy creation.
        /// </summary>
        public void SetIsTurboLocal(bool value)
        {
            _isTurbo = value;
            turboFlagForCompiler = value;
        }
        public void SetIsToggleLocal(bool value)
        {
            _isToggle = value;
            toggleFlagForCompiler = value;
        }


        /// <summary>
        /// Setting assigns all four channels through their setters. Example: turning rumble off
        /// with all four on leaves IsRumble true after the first three assignments, so only the
        /// last setter can clear turbo and toggle, and only if the mapping is NoMap and the macro
        /// is absent or empty.
        /// </summary>
        public bool IsRumble
        {
            get => IsRumbleLeftTrigger == true || IsRumbleRightTrigger == true || IsRumbleLeftMotor == true || IsRumbleRightMotor == true;
            set
            {
                this.IsRumbleLeftTrigger = value;
                this.IsRumbleRightTrigger = value;
                this.IsRumbleLeftMotor = value;
                this.IsRumbleRightMotor = value;
            }
        }

        [JsonProperty(nameof(IsRumbleLeftTrigger))]
        public bool IsRumbleLeftTrigger
        {
            get => _isRumbleLeftTrigger;
            set
            {
                // Each channel setter reacts only to a real change; when no rumble channel remains
                // on, the mapping is NoMap and there is no non-empty macro, nothing is left to
                // repeat, so turbo and toggle are switched off.
                if (_isRumbleLeftTrigger != value)
                {
                    _isRumbleLeftTrigger = value;
                    if (!this.IsRumble && this.MappedKey == KeyScanCodeV2.NoMap)
                    {
                        //do not disable turbo and toggle if that is just a trigger association
                        if (this._macroSequence == null || MacroSequence?.Count == 0)
                        {
                            this.IsTurbo = false;
                            this.IsToggle = false;
                        }
                    }
                }
            }
        }

        [JsonProperty(nameof(IsRumbleRightTrigger))]
        public bool IsRumbleRightTrigger
        {
            get => _isRumbleRightTrigger;
            set
            {
                if (_isRumbleRightTrigger != value)
                {
                    _isRumbleRightTrigger = value;
                    if (!this.IsRumble && this.MappedKey == KeyScanCodeV2.NoMap)
                    {
                        //do not disable turbo and toggle if that is just a trigger association
                        if (this._macroSequence == null || MacroSequence?.Count == 0)
                        {
                            this.IsTurbo = false;
                            this.IsToggle = false;
                        }
                    }
                }
            }
        }

        [JsonProperty(nameof(IsRumbleLeftMotor))]
        public bool IsRumbleLeftMotor
        {
            get => _isRumbleLeftMotor;
            set
            {
                if (_isRumbleLeftMotor != value)
                {
                    _isRumbleLeftMotor = value;
                    if (!this.IsRumble && this.MappedKey == KeyScanCodeV2.NoMap)
                    {
                        //do not disable turbo and toggle if that is just a motor association
                        if (this._macroSequence == null || MacroSequence?.Count == 0)
                        {
                            this.IsTurbo = false;
                            this.IsToggle = false;
                        }
                    }
                }
            }
        }

        [JsonProperty(nameof(IsRumbleRightMotor))]
        public bool IsRumbleRightMotor
        {
            get => _isRumbleRightMotor;
            set
            {
                if (_isRumbleRightMotor != value)
                {
                    _isRumbleRightMotor = value;
                    if (!this.IsRumble && this.MappedKey == KeyScanCodeV2.NoMap)
                    {
                        //do not disable turbo and toggle if that is just a motor association
                        if (this._macroSequence == null || MacroSequence?.Count == 0)
                        {
                            this.IsTurbo = false;
                            this.IsToggle = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a copy through the two-argument constructor, so the clone has its own compiler
        /// binding. When a controller button is given, the clone and its macro are re-targeted to
        /// it; otherwise the clone shares this activator's ControllerButton object.
        /// </summary>
        public ActivatorXBBinding Clone(AssociatedControllerButton? controllerButton = null)
        {
            var at = controllerButton != null
                ? new ActivatorXBBinding(controllerButton, this.ActivatorType)
                : new ActivatorXBBinding(this.ControllerButton, this.ActivatorType);

            // With no macro on the source, the clone keeps lazy creation armed and builds a fresh
            // sequence on first read.
            if (this._macroSequence != null)
            {
                at.MacroSequence = controllerButton != null
                    ? this._macroSequence.Clone(controllerButton)
                    : this._macroSequence.Clone(null);
            }

            //rumble
            at._isRumbleLeftTrigger = this._isRumbleLeftTrigger;
            at._isRumbleRightTrigger = this._isRumbleRightTrigger;
            at._isRumbleLeftMotor = this._isRumbleLeftMotor;
            at._isRumbleRightMotor = this._isRumbleRightMotor;
            at.RumbleDuration = this.RumbleDuration;
            at.RumbleLeftMotorSpeed = this.RumbleLeftMotorSpeed;
            at.RumbleLeftTriggerSpeed = this.RumbleLeftTriggerSpeed;
            at.RumbleRightMotorSpeed = this.RumbleRightMotorSpeed;
            at.RumbleRightTriggerSpeed = this.RumbleRightTriggerSpeed;

            //turbo
            at._isToggle = this._isToggle;
            at._isTurbo = this._isTurbo;
            at.TurboDelay = this.TurboDelay;

            //stuff
            at.JumpToShift = this.JumpToShift;
            at.DelayBerforeJump = this.DelayBerforeJump;
            at.IsDelayBerforeJumpChecked = this.IsDelayBerforeJumpChecked;
            at._isShiftModifier = this._isShiftModifier;
            at.Description = this.Description;

            //mapping
            at._mappedKey = this._mappedKey;
            at.MappedKeyBytes = this.MappedKeyBytes;

            //flags
            at.turboFlagForCompiler = this.turboFlagForCompiler;
            at.toggleFlagForCompiler = this.toggleFlagForCompiler;

            return at;
        }

        /// <summary>
        /// Plain unserialized values for the compiler; nothing in this class reads them.
        /// </summary>
        public bool AutoMapFlagForCompiler
        {
            get => _autoMapFlagForCompiler;
            set => _autoMapFlagForCompiler = value;
        }

        public uint AutoMapFeatureFlag
        {
            get => _autoMapFeatureFlag;
            set => _autoMapFeatureFlag = value;
        }

        /// <summary>
        /// A separator may follow only content such as a key, gamepad, stick, timer or rumble
        /// annotation, never another separator or plus, a break, an opening parenthesis, a pause or
        /// the leading repeat marker.
        /// </summary>
        private bool IsSeparatorAllowed(BaseMacroAnnotation annotation)
        {
            if (!annotation.IsSeparatorAnnotation && !annotation.IsPlusAnnotation &&
                !annotation.IsBreakAnnotation && !annotation.IsParenthesesOpenAnnotation &&
                !annotation.IsPauseAnnotation && !annotation.IsRepeatAnnotation)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Separators and plus signs both count as joiners here, so callers can drop or avoid a
        /// trailing joiner with one test.
        /// </summary>
        private bool IsSeparator(BaseMacroAnnotation annotation)
        {
            if (annotation.IsSeparatorAnnotation || annotation.IsPlusAnnotation)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the index of the last key annotation for the scan code, and only if none exists
        /// the last matching gamepad annotation, so a key match wins even when a matching gamepad
        /// annotation comes later; -1 when neither exists.
        /// </summary>
        private int KeyAnnotationGetLastIndex(ref List<BaseMacroAnnotation> annotations, KeyScanCodeV2 keyScanCode)
        {
            var resultKey = annotations.LastOrDefault(b => b.IsKeyAnnotation && ((MacroKeyAnnotation)b)._key == keyScanCode);
            if (resultKey != null)
            {
                return annotations.IndexOf(resultKey);
            }
            var resultGb = annotations.LastOrDefault(b => b.IsGamepadAnnotation && ((MacroGamepadAnnotation)b).Key == keyScanCode);
            if (resultGb != null)
            {
                return annotations.IndexOf(resultGb);
            }
            return -1;
        }
        /// <summary>
        /// Writes the text at a pause or rumble node. Keys still held in downKeysCollection are
        /// appended, grouped in parentheses when several, followed by a timer (and rumble)
        /// annotation; then keys listed in upKeysCollectionForPause are moved from their earlier
        /// position. TryArchiveMacros passes its combo list as downKeysCollectionForPause and its
        /// pause-release list as upKeysCollectionForPause.
        /// </summary>
        private void ArchivePause(ref List<BaseMacroAnnotation> annotations, ref List<BaseMacroBinding> downKeysCollection, ref List<BaseMacroBinding> downKeysCollectionForPause, ref List<BaseMacroBinding> upKeysCollectionForPause, bool rumble = false)
        {
            //only for onetime and hold until release
            //plus for pause or parentheses open for pause
            if (downKeysCollectionForPause.Count >= 1 && downKeysCollection.Count > 0 && downKeysCollection.Count < 2)
            {
                var temp = downKeysCollectionForPause[0];
                var indexOfLast = KeyAnnotationGetLastIndex(ref annotations, temp.KeyScanCode);
                if (indexOfLast >= 0)
                {
                    annotations.Insert(indexOfLast, new MacroParenthesesOpenAnnotation());
                }
            }

            if (downKeysCollection.Count > 0)
            {
                // A held key that follows a key annotation directly is joined to it with a plus.
                if (annotations.Count > 0 && annotations[annotations.Count - 1].IsKeyAnnotation)
                {
                    annotations.Add(new MacroPlusAnnotation());
                }
                if (downKeysCollection.Count > 1)
                {
                    annotations.Add(new MacroParenthesesOpenAnnotation());
                }
                else
                {
                    // A single held key after other content gets a separator unless the last
                    // annotation is already a joiner or an opener.
                    if (annotations.Count > 0 && IsSeparatorAllowed(annotations[annotations.Count - 1]))
                    {
                        annotations.Add(new MacroSeparatorAnnotation());
                    }
                }
                if (downKeysCollection[0].IsGamepadBinding)
                {
                    annotations.Add(new MacroGamepadAnnotation(downKeysCollection[0].KeyScanCode));
                }
                else
                {
                    annotations.Add(new MacroKeyAnnotation(downKeysCollection[0].KeyScanCode));
                }
                if (downKeysCollection.Count > 1)
                {
                    for (int k = 1; k < downKeysCollection.Count; k++)
                    {
                        annotations.Add(new MacroPlusAnnotation());
                        if (downKeysCollection[k].IsGamepadBinding)
                        {
                            annotations.Add(new MacroGamepadAnnotation(downKeysCollection[k].KeyScanCode));
                        }
                        else
                        {
                            annotations.Add(new MacroKeyAnnotation(downKeysCollection[k].KeyScanCode));
                        }
                    }
                    annotations.Add(new MacroParenthesesCloseAnnotation());
                }
                // Closes the parenthesis opened before the combo key at the start of this method,
                // under the same condition.
                if (downKeysCollectionForPause.Count >= 1 && downKeysCollection.Count > 0 && downKeysCollection.Count < 2)
                {
                    annotations.Add(new MacroParenthesesCloseAnnotation());
                }
                annotations.Add(new MacroTimerAnnotation());
                if (rumble)
                {
                    annotations.Add(new MacroRumbleAnnotation());
                }

                // Keys in upKeysCollectionForPause are written again either at the end or, when
                // the first combo key was found, at its position, stepping back over a preceding
                // "(" so the moved keys land before that group.
                if (upKeysCollectionForPause.Count > 0)
                {
                    int annotationInsertIndex = -1;
                    bool isInserting = false;
                    if (downKeysCollectionForPause.Count >= 1)
                    {
                        var temp = downKeysCollectionForPause[0];
                        annotationInsertIndex = this.KeyAnnotationGetLastIndex(ref annotations, temp.KeyScanCode);
                        if (annotationInsertIndex >= 0 && annotationInsertIndex > 0 && annotations[annotationInsertIndex - 1].IsParenthesesOpenAnnotation)
                        {
                            annotationInsertIndex--;
                        }
                    }
                    if (annotationInsertIndex >= 0)
                    {
                        isInserting = true;
                    }
                    // A plus is written first when the text does not already end with a joiner,
                    // either at the end or at the insert point.
                    if (annotations.Count > 0 && !IsSeparator(annotations[annotations.Count - 1]))
                    {
                        if (!isInserting)
                        {
                            annotations.Add(new MacroPlusAnnotation());
                        }
                        else
                        {
                            annotations.Insert(annotationInsertIndex, new MacroPlusAnnotation());
                        }
                    }
                    // Several moved keys are wrapped in parentheses; when inserting, the index
                    // advances past each inserted item so the next goes after it.
                    if (upKeysCollectionForPause.Count > 1)
                    {
                        if (!isInserting)
                        {
                            annotations.Add(new MacroParenthesesOpenAnnotation());
                        }
                        else
                        {
                            annotations.Insert(annotationInsertIndex, new MacroParenthesesOpenAnnotation());
                            annotationInsertIndex++;
                        }
                    }

                    int index = 0;
                    if (upKeysCollectionForPause[0] != null)
                    {
                        index = KeyAnnotationGetLastIndex(ref annotations, upKeysCollectionForPause[0].KeyScanCode);
                    }
                    // The key's previous annotation is removed, together with a separator right
                    // after it unless that is the last item, before the key is written again at
                    // the new place.
                    if (index >= 0)
                    {
                        annotations.RemoveAt(index);
                        //remove separator to use plus
                        if (index < annotations.Count - 1 && IsSeparator(annotations[index]))
                        {
                            annotations.RemoveAt(index);
                        }
                    }

                    if (upKeysCollectionForPause[0] != null)
                    {
                        if (!isInserting)
                        {
                            if (upKeysCollectionForPause[0].IsGamepadBinding)
                            {
                                annotations.Add(new MacroGamepadAnnotation(upKeysCollectionForPause[0].KeyScanCode));
                            }
                            else
                            {
                                annotations.Add(new MacroKeyAnnotation(upKeysCollectionForPause[0].KeyScanCode));
                            }
                        }
                        else
                        {
                            if (upKeysCollectionForPause[0].IsGamepadBinding)
                            {
                                annotations.Insert(annotationInsertIndex, new MacroGamepadAnnotation(upKeysCollectionForPause[0].KeyScanCode));
                            }
                            else
                            {
                                annotations.Insert(annotationInsertIndex, new MacroKeyAnnotation(upKeysCollectionForPause[0].KeyScanCode));
                            }
                            annotationInsertIndex++;
                        }
                    }

                    // The remaining moved keys are separated from each other by separators, then
                    // the group is closed.
                    if (upKeysCollectionForPause.Count > 1)
                    {
                        for (int k = 1; k < upKeysCollectionForPause.Count; k++)
                        {
                            index = 0;
                            if (upKeysCollectionForPause[k] != null)
                            {
                                index = KeyAnnotationGetLastIndex(ref annotations, upKeysCollectionForPause[k].KeyScanCode);
                            }
                            if (index >= 0)
                            {
                                annotations.RemoveAt(index);
                                //remove separator to use plus
                                if (index < annotations.Count - 1 && IsSeparator(annotations[index]))
                                {
                                    annotations.RemoveAt(index);
                                }
                            }

                            if (upKeysCollectionForPause[k] != null)
                            {
                                if (!isInserting)
                                {
                                    annotations.Add(new MacroSeparatorAnnotation());
                                    if (upKeysCollectionForPause[k].IsGamepadBinding)
                                    {
                                        annotations.Add(new MacroGamepadAnnotation(upKeysCollectionForPause[k].KeyScanCode));
                                    }
                                    else
                                    {
                                        annotations.Add(new MacroKeyAnnotation(upKeysCollectionForPause[k].KeyScanCode));
                                    }
                                }
                                else
                                {
                                    annotations.Insert(annotationInsertIndex, new MacroSeparatorAnnotation());
                                    annotationInsertIndex++;
                                    if (upKeysCollectionForPause[k].IsGamepadBinding)
                                    {
                                        annotations.Insert(annotationInsertIndex, new MacroGamepadAnnotation(upKeysCollectionForPause[k].KeyScanCode));
                                    }
                                    else
                                    {
                                        annotations.Insert(annotationInsertIndex, new MacroKeyAnnotation(upKeysCollectionForPause[k].KeyScanCode));
                                    }
                                    annotationInsertIndex++;
                                }
                            }
                        }
                        if (!isInserting)
                        {
                            annotations.Add(new MacroParenthesesCloseAnnotation());
                        }
                        else
                        {
                            annotations.Insert(annotationInsertIndex, new MacroParenthesesCloseAnnotation());
                        }
                    }
                }
            }
            else //onetime or hold until release
            {
                // No key is held at this pause: a rumble node adds a rumble annotation after a
                // separator where allowed, while a pause node either adds a plain pause marker or
                // moves the pending combo keys.
                if (rumble)
                {
                    if (annotations.Count > 0 && IsSeparatorAllowed(annotations[annotations.Count - 1]))
                    {
                        annotations.Add(new MacroSeparatorAnnotation());
                    }
                    annotations.Add(new MacroRumbleAnnotation());
                }
                else //no need to care about down/up for onetime
                {
                    // A trailing joiner is dropped first so the pause does not follow a dangling
                    // plus or separator.
                    if (annotations.Count > 0 && IsSeparator(annotations[annotations.Count - 1]))
                    {
                        annotations.RemoveAt(annotations.Count - 1);
                    }
                    if (downKeysCollectionForPause.Count == 0)
                    {
                        annotations.Add(new MacroPauseAnnotation());
                    }
                    else
                    {
                        // Pending combo keys are removed from where they were written and appended
                        // again after a plus, in parentheses when several and joined by plus
                        // signs, followed by a timer annotation.
                        if (annotations.Count > 0 && !IsSeparator(annotations[annotations.Count - 1]))
                        {
                            annotations.Add(new MacroPlusAnnotation());
                        }
                        if (downKeysCollectionForPause.Count > 1)
                        {
                            annotations.Add(new MacroParenthesesOpenAnnotation());
                        }

                        int index = 0;
                        if (downKeysCollectionForPause[0] != null)
                        {
                            index = KeyAnnotationGetLastIndex(ref annotations, downKeysCollectionForPause[0].KeyScanCode);
                        }
                        if (index >= 0)
                        {
                            annotations.RemoveAt(index);
                            //remove separator to use plus
                            if (index < annotations.Count - 1 && IsSeparator(annotations[index]))
                            {
                                annotations.RemoveAt(index);
                            }
                        }

                        if (downKeysCollectionForPause[0] != null)
                        {
                            if (downKeysCollectionForPause[0].IsGamepadBinding)
                            {
                                annotations.Add(new MacroGamepadAnnotation(downKeysCollectionForPause[0].KeyScanCode));
                            }
                            else
                            {
                                annotations.Add(new MacroKeyAnnotation(downKeysCollectionForPause[0].KeyScanCode));
                            }
                        }

                        if (downKeysCollectionForPause.Count > 1)
                        {
                            for (int k = 1; k < downKeysCollectionForPause.Count; k++)
                            {
                                index = 0;
                                if (downKeysCollectionForPause[k] != null)
                                {
                                    index = KeyAnnotationGetLastIndex(ref annotations, downKeysCollectionForPause[k].KeyScanCode);
                                }
                                if (index >= 0)
                                {
                                    annotations.RemoveAt(index);
                                    //remove separator to use plus
                                    if (index < annotations.Count - 1 && IsSeparator(annotations[index]))
                                    {
                                        annotations.RemoveAt(index);
                                    }
                                }
                                if (downKeysCollectionForPause[k] != null)
                                {
                                    annotations.Add(new MacroPlusAnnotation());
                                    if (downKeysCollectionForPause[k].IsGamepadBinding)
                                    {
                                        annotations.Add(new MacroGamepadAnnotation(downKeysCollectionForPause[k].KeyScanCode));
                                    }
                                    else
                                    {
                                        annotations.Add(new MacroKeyAnnotation(downKeysCollectionForPause[k].KeyScanCode));
                                    }
                                }
                            }
                            annotations.Add(new MacroParenthesesCloseAnnotation());
                        }
                        annotations.Add(new MacroTimerAnnotation());
                    }
                }
            }
        }

        /// <summary>
        /// Converts macroSequence from bindings to annotations.
        /// </summary>
        /// <param name="annotations"></param>
        /// <returns></returns>
        private bool TryArchiveMacros(ref List<BaseMacroAnnotation> annotations)
        {
            // Reading IsTurbo and IsToggle may clear them as a side effect when they are no longer
            // allowed.
            bool turbo = this.IsTurbo;
            bool toggle = this.IsToggle;
            int macroRepeat = MacroSequence.RepeatCount;
            var breakNodeCount = MacroSequence.Count(m => m.IsBreak);
            var pauseNodeCount = MacroSequence.Count(m => m.IsPause);
            var keyBindingsNodeCount = MacroSequence.Count(m => m.IsKeyBinding);
            var gamepadBindingsNodeCount = MacroSequence.Count(m => m.IsGamepadBinding);
            var gamepadSticksNodeCount = MacroSequence.Count(m => m.IsGamepadStick);
            var touchNodeCount = MacroSequence.Count(m => m.IsTouchSwipe || m.IsTouchZoom);
            var rumbleNodeCount = MacroSequence.Count(m => m.IsRumble);
            var downKeysCollection = new List<BaseMacroBinding>();

            //used for 'combo' ag + bh as one key down and ag + bh as two key up
            //to exclude:  ag as one key down and ag as one key up
            var downKeysCollectionForHoldUntilRelease = new List<BaseMacroBinding>();

            var downKeysCollectionForPause = new List<BaseMacroBinding>();
            var upKeysCollectionForPause = new List<BaseMacroBinding>();
            // The virtual gamepad type falls back to Xbox360 when the config chain is missing; it
            // is used only to label touch swipe and zoom annotations.
            var controllerTypeEnum = (this.HostDictionary?.HostXBBinding?.HostCollection?.SubConfigData?.ConfigData == null ? VirtualGamepadType.Xbox360 :
                                      this.HostDictionary.HostXBBinding.HostCollection.SubConfigData.ConfigData.VirtualGamepadType).GetControllerType();

            if (MacroSequence.IsOnetime)
            {
                // In a one-time macro a key or gamepad press is a down/up pair, so those nodes are
                // halved with integer division. Example: 4 key nodes, 2 gamepad nodes and 1 stick
                // give 6/2 + 1 = 4, which fits the limit of 5; the second check also counts rumble
                // and pause nodes.
                if ((keyBindingsNodeCount + gamepadBindingsNodeCount) / 2 + gamepadSticksNodeCount + touchNodeCount > 5)
                {
                    return false;
                }
                if ((rumbleNodeCount + pauseNodeCount + keyBindingsNodeCount + gamepadBindingsNodeCount) / 2 + gamepadSticksNodeCount + touchNodeCount > 5)
                {
                    return false;
                }
            }

            //no key up or down duplicate available
            if (MacroSequence.IsHoldUntilRelease)
            {
                // Hold-until-release counts every node at full weight, so 6 key nodes already
                // exceed the limit of 5.
                if (keyBindingsNodeCount + gamepadBindingsNodeCount + gamepadSticksNodeCount + touchNodeCount > 5)
                {
                    return false;
                }
                if (rumbleNodeCount + pauseNodeCount + keyBindingsNodeCount + gamepadBindingsNodeCount + gamepadSticksNodeCount + touchNodeCount > 5)
                {
                    return false;
                }
            }


            // More than 5 pauses or breaks are never shown as text, regardless of the macro type.
            if (pauseNodeCount > 5 || breakNodeCount > 5)
            {
                return false;
            }

            //combination of turbo or toggle with break - not supported
            if ((turbo || toggle) && breakNodeCount > 0)
            {
                return false;
            }

            // Turbo and toggle force a single run, so no repeat annotation is written for them
            // even when the sequence has a higher RepeatCount.
            if (turbo || toggle)
            {
                macroRepeat = 1;
            }

            // The repeat marker leads the text and is written only for one-time macros that run
            // more than once.
            if (macroRepeat > 1 && MacroSequence.IsOnetime)
            {
                annotations.Add(new MacroRepeatAnnotation());
            }

            for (int i = 0; i < MacroSequence.Count; i++)
            {
                // A stick node always starts a new separated item: a dangling plus is dropped and
                // a separator added unless the text already ends with a joiner.
                if (MacroSequence[i].IsGamepadStick)
                {
                    if (annotations.Count > 0 && annotations[annotations.Count - 1].IsPlusAnnotation)
                    {
                        annotations.RemoveAt(annotations.Count - 1);
                    }
                    if (annotations.Count > 0 && !IsSeparator(annotations[annotations.Count - 1]))
                    {
                        annotations.Add(new MacroSeparatorAnnotation());
                    }
                    var gs = (MacroGamepadStick)MacroSequence[i];
                    var button = gs.GamepadButtonDescription.Button;
                    short percentage = gs.DeflectionPercentage;

                    //handle backward flick 
                    if (percentage < 0)
                    {
                        button = button.RevertStickAxis();
                        percentage = (short)Math.Abs(percentage);
                    }
                    annotations.Add(new MacroGamepadStickAnnotation(KeyScanCodeV2.FindKeyScanCodeByGamepadButton(button), percentage));
                }

                // Swipe and zoom nodes get the same separator handling as sticks, and their
                // annotation carries the controller type chosen above.
                if (MacroSequence[i].IsTouchSwipe || MacroSequence[i].IsTouchZoom)
                {
                    if (annotations.Count > 0 && annotations[annotations.Count - 1].IsPlusAnnotation)
                    {
                        annotations.RemoveAt(annotations.Count - 1);
                    }
                    if (annotations.Count > 0 && !IsSeparator(annotations[annotations.Count - 1]))
                    {
                        annotations.Add(new MacroSeparatorAnnotation());
                    }
                    annotations.Add(
                        new MacroGamepadSwipeOrZoomAnnotation(
                            KeyScanCodeV2.FindKeyScanCodeByGamepadButton(
                                MacroSequence[i].IsTouchSwipe ? ((MacroTouchSwipe)MacroSequence[i]).GamepadButton : ((MacroTouchZoom)MacroSequence[i]).GamepadButton),
                                controllerTypeEnum
                            )
                    );
                }

                // A gamepad press is ignored when the same scan code with the same key type is
                // already held. A press directly followed by another Down gamepad press is written
                // at once with a trailing plus as part of a combo; any other press waits in
                // downKeysCollection for its release.
                if (MacroSequence[i].IsGamepadBinding)
                {
                    BaseMacroBinding macro = (BaseMacroBinding)MacroSequence[i];

                    //just a binding
                    if ((macro.MacroKeyType == MacroKeyType.Down)
                     || (macro.MacroKeyType == MacroKeyType.SingleDown))
                    {
                        //key down
                        if (downKeysCollection.FirstOrDefault(b => b.KeyScanCode == macro.KeyScanCode && b.MacroKeyType == macro.MacroKeyType) == null)
                        {
                            // When the next node is also a Down gamepad binding, this key is
                            // written immediately followed by "+" and tracked as part of a combo.
                            // Otherwise it waits in downKeysCollection until its release.
                            if (i + 1 < MacroSequence.Count && MacroSequence[i + 1].IsGamepadBinding &&
                                ((BaseMacroBinding)MacroSequence[i + 1]).MacroKeyType == MacroKeyType.Down)
                            {
                                // A separator is added before a combo only in one-time macros,
                                // only when nothing is held or awaiting release after a pause, and
                                // only after content that allows it.
                                if (annotations.Count > 0 && IsSeparatorAllowed(annotations[annotations.Count - 1]) && MacroSequence.IsOnetime && downKeysCollection.Count == 0 && upKeysCollectionForPause.Count == 0)
                                {
                                    annotations.Add(new MacroSeparatorAnnotation());
                                }
                                annotations.Add(new MacroGamepadAnnotation(macro.KeyScanCode));
                                annotations.Add(new MacroPlusAnnotation());
                                downKeysCollectionForHoldUntilRelease.Add(macro);
                            }
                            else
                            {
                                downKeysCollection.Add(macro);
                            }
                        }
                    }
                    //key up
                    if (macro.MacroKeyType == MacroKeyType.Up || MacroSequence.IsHoldUntilRelease)
                    {
                        // In hold-until-release every node, including the press just added, goes
                        // through this release path, so each key is written as soon as it is
                        // pressed; in other macros only Up nodes do.
                        var toRemove = downKeysCollection.FirstOrDefault(b => b.KeyScanCode == macro.KeyScanCode && (b.MacroKeyType == MacroKeyType.Down || b.MacroKeyType == MacroKeyType.SingleDown));
                        if (toRemove != null)
                        {
                            downKeysCollection.Remove(toRemove);
                            if (annotations.Count > 0)
                            {
                                if (MacroSequence.IsOnetime)
                                {
                                    // In one-time macros a release after a gamepad annotation, or
                                    // the release of the last held key, is preceded by a
                                    // separator, or by a plus while keys from before a pause are
                                    // still unreleased.
                                    if (annotations[annotations.Count - 1].IsGamepadAnnotation ||
                                        downKeysCollection.Count == 0)
                                    {
                                        if (IsSeparatorAllowed(annotations[annotations.Count - 1]))
                                        {
                                            if (upKeysCollectionForPause.Count == 0)
                                            {
                                                annotations.Add(new MacroSeparatorAnnotation());
                                            }
                                            else
                                            {
                                                annotations.Add(new MacroPlusAnnotation());
                                            }
                                        }
                                    }
                                }
                                // Hold-until-release macros join consecutive keys with plus signs
                                // instead of separators.
                                if (MacroSequence.IsHoldUntilRelease ||
                                   (!MacroSequence.IsOnetime && (annotations[annotations.Count - 1].IsGamepadAnnotation || MacroSequence.IsHoldUntilRelease)))
                                {
                                    if (IsSeparatorAllowed(annotations[annotations.Count - 1]))
                                    {
                                        annotations.Add(new MacroPlusAnnotation());
                                    }
                                }
                            }
                            annotations.Add(new MacroGamepadAnnotation(macro.KeyScanCode));

                            // Once nothing is held and nothing awaits release, a one-time macro
                            // closes the item with a separator so the next press starts a new one.
                            if (MacroSequence.IsOnetime && downKeysCollection.Count == 0 && upKeysCollectionForPause.Count == 0)
                            {
                                annotations.Add(new MacroSeparatorAnnotation());
                            }
                        }
                        // The release also removes the key from the pause-release and combo lists;
                        // while combo keys remain, the released entry is recorded in
                        // downKeysCollectionForPause for ArchivePause.
                        var toRemoveHVuRelease = upKeysCollectionForPause.FirstOrDefault(b => b.KeyScanCode == macro.KeyScanCode && (b.MacroKeyType == MacroKeyType.Down || b.MacroKeyType == MacroKeyType.SingleDown));
                        if (toRemoveHVuRelease != null)
                        {
                            upKeysCollectionForPause.Remove(toRemoveHVuRelease);
                        }

                        var toRemoveHVuReleaseDouble = downKeysCollectionForHoldUntilRelease.FirstOrDefault(b => b.KeyScanCode == macro.KeyScanCode && (b.MacroKeyType == MacroKeyType.Down || b.MacroKeyType == MacroKeyType.SingleDown));
                        if (toRemoveHVuReleaseDouble != null)
                        {
                            downKeysCollectionForHoldUntilRelease.Remove(toRemoveHVuReleaseDouble);
                        }
                        if (downKeysCollectionForHoldUntilRelease.Count > 0)
                        {
                            downKeysCollectionForPause.Add(toRemove);
                        }
                    }
                }
                // Keyboard and mouse key nodes follow exactly the same rules as the gamepad
                // branch, with key annotations in place of gamepad annotations and only key nodes
                // counted for the combo look-ahead.
                if (MacroSequence[i].IsKeyBinding)
                {
                    MacroKeyBinding macro = (MacroKeyBinding)MacroSequence[i];

                    //just a binding
                    if ((macro.MacroKeyType == MacroKeyType.Down)
                     || (macro.MacroKeyType == MacroKeyType.SingleDown))
                    {
                        //key down
                        if (downKeysCollection.FirstOrDefault(b => b.KeyScanCode == macro.KeyScanCode && b.MacroKeyType == macro.MacroKeyType) == null)
                        {
                            // Key bindings follow the same combo look-ahead as gamepad bindings.
                            // Only a key binding followed by a Down key binding starts a combo.
                            if (i + 1 < MacroSequence.Count && MacroSequence[i + 1].IsKeyBinding &&
                                ((MacroKeyBinding)MacroSequence[i + 1]).MacroKeyType == MacroKeyType.Down)
                            {
                                if (annotations.Count > 0 && IsSeparatorAllowed(annotations[annotations.Count - 1]) && MacroSequence.IsOnetime && downKeysCollection.Count == 0 && upKeysCollectionForPause.Count == 0)
                                {
                                    annotations.Add(new MacroSeparatorAnnotation());
                                }
                                annotations.Add(new MacroKeyAnnotation(macro.KeyScanCode));
                                annotations.Add(new MacroPlusAnnotation());
                                downKeysCollectionForHoldUntilRelease.Add(macro);
                            }
                            else
                            {
                                downKeysCollection.Add(macro);
                            }
                        }
                    }
                    //key up
                    if (macro.MacroKeyType == MacroKeyType.Up || MacroSequence.IsHoldUntilRelease)
                    {
                        var toRemove = downKeysCollection.FirstOrDefault(b => b.KeyScanCode == macro.KeyScanCode && (b.MacroKeyType == MacroKeyType.Down || b.MacroKeyType == MacroKeyType.SingleDown));
                        if (toRemove != null)
                        {
                            downKeysCollection.Remove(toRemove);
                            if (annotations.Count > 0)
                            {
                                if (MacroSequence.IsOnetime)
                                {
                                    if (annotations[annotations.Count - 1].IsKeyAnnotation ||
                                        downKeysCollection.Count == 0)
                                    {
                                        if (IsSeparatorAllowed(annotations[annotations.Count - 1]))
                                        {
                                            if (upKeysCollectionForPause.Count == 0)
                                            {
                                                annotations.Add(new MacroSeparatorAnnotation());
                                            }
                                            else
                                            {
                                                annotations.Add(new MacroPlusAnnotation());
                                            }
                                        }
                                    }
                                }
                                if (MacroSequence.IsHoldUntilRelease ||
                                   (!MacroSequence.IsOnetime && (annotations[annotations.Count - 1].IsKeyAnnotation || MacroSequence.IsHoldUntilRelease)))
                                {
                                    if (IsSeparatorAllowed(annotations[annotations.Count - 1]))
                                    {
                                        annotations.Add(new MacroPlusAnnotation());
                                    }
                                }
                            }
                            annotations.Add(new MacroKeyAnnotation(macro.KeyScanCode));

                            if (MacroSequence.IsOnetime && downKeysCollection.Count == 0 && upKeysCollectionForPause.Count == 0)
                            {
                                annotations.Add(new MacroSeparatorAnnotation());
                            }
                        }
                        var toRemoveHVuRelease = upKeysCollectionForPause.FirstOrDefault(b => b.KeyScanCode == macro.KeyScanCode && (b.MacroKeyType == MacroKeyType.Down || b.MacroKeyType == MacroKeyType.SingleDown));
                        if (toRemoveHVuRelease != null)
                        {
                            upKeysCollectionForPause.Remove(toRemoveHVuRelease);
                        }

                        var toRemoveHVuReleaseDouble = downKeysCollectionForHoldUntilRelease.FirstOrDefault(b => b.KeyScanCode == macro.KeyScanCode && (b.MacroKeyType == MacroKeyType.Down || b.MacroKeyType == MacroKeyType.SingleDown));
                        if (toRemoveHVuReleaseDouble != null)
                        {
                            downKeysCollectionForHoldUntilRelease.Remove(toRemoveHVuReleaseDouble);
                        }
                        if (downKeysCollectionForHoldUntilRelease.Count > 0)
                        {
                            downKeysCollectionForPause.Add(toRemove);
                        }
                    }
                }

                // A pause while keys written before an earlier pause are still unreleased cannot
                // be shown, so the text is cleared and false is returned.
                if (MacroSequence[i].IsPause)
                {
                    if (upKeysCollectionForPause.Count > 0)
                    {
                        annotations.Clear();
                        return false;
                    }

                    // After the pause is written, all held and combo keys become keys awaiting
                    // release after a pause, and the per-segment lists start empty for the next
                    // segment.
                    ArchivePause(ref annotations, ref downKeysCollection, ref downKeysCollectionForHoldUntilRelease, ref downKeysCollectionForPause);

                    foreach (var t in downKeysCollection)
                    {
                        upKeysCollectionForPause.Add(t);
                    }
                    foreach (var t in downKeysCollectionForHoldUntilRelease)
                    {
                        upKeysCollectionForPause.Add(t);
                    }

                    downKeysCollection.Clear();
                    downKeysCollectionForHoldUntilRelease.Clear();
                    downKeysCollectionForPause.Clear();
                }

                // A rumble node is handled like a pause, except that ArchivePause writes a rumble
                // annotation.
                if (MacroSequence[i].IsRumble)
                {
                    if (upKeysCollectionForPause.Count > 0)
                    {
                        annotations.Clear();
                        return false;
                    }

                    ArchivePause(ref annotations, ref downKeysCollection, ref downKeysCollectionForHoldUntilRelease, ref downKeysCollectionForPause, rumble: true);

                    foreach (var t in downKeysCollection)
                    {
                        upKeysCollectionForPause.Add(t);
                    }
                    foreach (var t in downKeysCollectionForHoldUntilRelease)
                    {
                        upKeysCollectionForPause.Add(t);
                    }

                    downKeysCollection.Clear();
                    downKeysCollectionForHoldUntilRelease.Clear();
                    downKeysCollectionForPause.Clear();
                }

                // A trailing joiner is dropped so the break marker follows content directly.
                if (MacroSequence[i].IsBreak)
                {
                    if (annotations.Count > 0 && IsSeparator(annotations[annotations.Count - 1]))
                    {
                        annotations.RemoveAt(annotations.Count - 1);
                    }
                    annotations.Add(new MacroBreakAnnotation());
                }
            }
            // The finished text never ends with a separator or plus.
            if (annotations.Count > 0 && IsSeparator(annotations[annotations.Count - 1]))
            {
                annotations.RemoveAt(annotations.Count - 1);
            }

            return true;
        }

        /// <summary>
        /// Returns an empty list when there is no macro, without creating the lazy sequence. A
        /// failed conversion, or one that produced nothing, is shown as a single
        /// LongMacroAnnotation.
        /// </summary>
        public List<BaseMacroAnnotation> GenerateAnnotationsFromMacroSequence()
        {
            var result = new List<BaseMacroAnnotation>();
            if (_macroSequence != null && MacroSequence.Count > 0)
            {
                if (!TryArchiveMacros(ref result))
                {
                    result.Clear();
                    result.Add(new LongMacroAnnotation());
                }
                if (result.Count == 0)
                {
                    result.Add(new LongMacroAnnotation());
                }
            }
            return result;
        }
    }
}
