/*
 * Compiles stick compensation and mouse mappings into flat byte arrays of macro commands, and
 * holds the per-binding compiler state. Stick compensation turns up to four signed per-axis
 * percentages into one stick command each, appended in order to a caller-owned list. When that
 * axis has a lock variable, the stick command is wrapped in commands that import and clear the
 * lock before it and restore it after. Mouse analog compilation first discards every previously
 * compiled activator array, then stores the new press bytes and a one-byte release command. The
 * button binding compiler keeps offset counters and compiled arrays, and classifies which
 * activators carry a virtual mapping.
 */
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using reWASDCommon.Infrastructure;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.MacroCompilers
{
    /// <summary>
    /// All macro actions, codes, byte[]s and so on
    /// Multiple macro actions MUST be done in this class method only
    /// Not higher not lower!!!
    /// </summary>
    public static partial class MacroCompiler
    {

        /// <summary>
        /// Compile mapper for every activator of controller button binding
        /// </summary>
        public partial class MacroCompilerActivatorBinding 
        {
            /// <summary>
            /// Compile compensation commands for analog movement
            /// </summary>
            /// <param name="button">analog movement only</param>
            /// <param name="percentage">compensation value</param>
            private byte[] CompileCompensationInternal(GamepadButton button, int percentage)
            {
                // A zero percentage produces no commands, and null is returned rather than an
                // empty array; CompileCompensation filters out both cases.
                if (percentage == 0) return null;

                var resultPressMacro = new List<byte[]>();

                // A negative percentage selects the opposite direction of the same axis, so one
                // routine covers both signs.
                if (percentage < 0) 
                    button = button.RevertStickAxis();

                var virtualStickAnalogConstant = GetVirtualGlobalAnalogEnum(button, false);
                // Scales the percentage onto the 16-bit axis range with integer division, for
                // example 25 gives 25 * 32767 / 100 = 8191, and 100 gives 32767; the value keeps
                // the sign of percentage.
                var valForStickAxis = (int)(percentage * 32767 / 100);

                // Looks up the lock variable for the axis's relative variable and then its local
                // counterpart; the axis counts as locked only when both lookups return non-zero.
                var axisToLock = GetVarGlobalLockedVirtualRelativeAxis(GetVarGlobalVirtualStickRelativeAxis(virtualStickAnalogConstant));
                var axisToLockLocal = GetVarLocalLockedVirtualRelativeAxis(axisToLock);
                var isAxisLocked = axisToLock != 0 && axisToLockLocal != 0;

                // When the axis is locked, a block is emitted before the stick command that copies
                // the global lock value into its local variable and then sets the global lock
                // variable true, so the lock does not act on this movement.
                if (isAxisLocked)
                {
                    //16bit global var -> local GLOBAL_VAR_LAST_LOCKED_STICK_RIGHT_X_AXIS_AS_16BIT var
                    var importStickLastLockedValue = new List<byte[]>{SetVarGlobalToLocal(axisToLock, axisToLockLocal, 8),
                        new byte[] { 174, axisToLockLocal, 0, 0, 6, 0, 20, 1, 0 },
                    };

                    // The jump offset must cover every byte of the import commands, so their total
                    // size is measured before the jump is appended.
                    var importStickLastLockedValueByteSize = XBUtils.GetListRangeElementsTotalSize(ref importStickLastLockedValue, 0, importStickLastLockedValue.Count);
                    // Negative relative offset spanning the import block plus the three-byte jump
                    // entry itself; for example, a 20-byte block gives -23.
                    var backJumpValue = 0 - (importStickLastLockedValueByteSize + 3); //JmpRel -N - 3bytes размеры команд

                    // The offset is stored little-endian after the leading byte, so -23 becomes 6,
                    // 0xE9, 0xFF; only the low 16 bits are kept, so a block larger than the 16-bit
                    // range would not fit.
                    var jumpToLabelFix = new byte[] { 6, (byte)(backJumpValue & 0xFF), (byte)((backJumpValue >> 8) & 0xFF) };
                    importStickLastLockedValue.Add(jumpToLabelFix);

                    // Appended after the jump, so the lock variable is set to 1 only after the
                    // import and jump entries.
                    importStickLastLockedValue.Add(
                        SetVarGlobalTrue(axisToLock, axisToLockLocal) //set GLOBAL_VAR_LAST_LOCKED_STICK_RIGHT_X_AXIS_AS_16BIT to 1 so stick will not be locked
                        );

                    // The import block is flattened into one array so that it sits in the result
                    // as a single entry ahead of the stick command.
                    resultPressMacro.Add(importStickLastLockedValue.SelectMany(x => x).ToArray());
                }

                // The stick command is added in every case; the mouse-zone flag is true only when
                // the activator's controller button is a gamepad button in a mouse zone.
                resultPressMacro.Add(CompileVirtualGamepadStickRelativeDirection(virtualStickAnalogConstant, valForStickAxis, skipCutStickDirectionValue: true, skipValidation:false, isMouseZone:_activator.ControllerButton.IsGamepad && _activator.ControllerButton.GamepadButton.IsMouseZone()));

                //if we toggle stick direction - not to lock it on next toggle - restore axis lock
                if (isAxisLocked)
                    resultPressMacro.Add(
                        SetVarGlobalFalse(axisToLock,
                            axisToLockLocal) //set GLOBAL_VAR_LAST_LOCKED_STICK_RIGHT_X_AXIS_AS_16BIT to 0 so stick will be locked
                    );

                // When the axis was locked, a SetVarGlobalFalse command has just been added after
                // the stick command, so a later toggle locks the stick again; all parts are joined
                // in order into one array.
                return resultPressMacro.SelectMany(x => x).ToArray();
            }

            /// <summary>
            /// Compile special compensation values for all axes
            /// </summary>
            private void CompileCompensation(ref MacroGamepadStickCompensation macroGamepadStickCompensation, int repeatCount, ref List<byte[]> resultPressMacro, bool isAdvancedMappingFeatureUnlocked)
            {
                // Nothing is appended when there is no compensation object or the advanced mapping
                // feature is locked; the caller's list is left untouched.
                if (macroGamepadStickCompensation == null || isAdvancedMappingFeatureUnlocked == false) return;

                // Each of the four axes is handled the same way and in fixed order: left X, left
                // Y, right X, right Y. Zero axes are skipped, so the list grows by at most four
                // entries.
                if (macroGamepadStickCompensation.LeftStickX != 0)
                {
                    // The compensation is multiplied only when repeatCount is above 1; 0, 1 or
                    // negative counts use the raw value, for example 10 with repeatCount 3 gives
                    // 30.
                    var val = repeatCount > 1
                        ? macroGamepadStickCompensation.LeftStickX * repeatCount
                        : macroGamepadStickCompensation.LeftStickX;
                    // Horizontal axes always pass the right direction and vertical axes the up
                    // direction; the sign of val decides whether CompileCompensationInternal
                    // reverses it.
                    var compiledResult = CompileCompensationInternal(GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT, val);
                    // Only non-empty results are added, so the list never gains null or
                    // zero-length entries.
                    if (compiledResult != null && compiledResult.Length != 0)
                        resultPressMacro.Add(compiledResult);

                }

                if (macroGamepadStickCompensation.LeftStickY != 0)
                {
                    var val = repeatCount > 1
                        ? macroGamepadStickCompensation.LeftStickY * repeatCount
                        : macroGamepadStickCompensation.LeftStickY;
                    var compiledResult = CompileCompensationInternal(GamepadButton.BTN_LEFT_THUMBSTICK_UP, val);
                    if (compiledResult != null && compiledResult.Length != 0)
                        resultPressMacro.Add(compiledResult);
                }

                if (macroGamepadStickCompensation.RightStickX != 0)
                {
                    var val = repeatCount > 1
                        ? macroGamepadStickCompensation.RightStickX * repeatCount
                        : macroGamepadStickCompensation.RightStickX;
                    var compiledResult = CompileCompensationInternal(GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT, val);
                    if (compiledResult != null && compiledResult.Length != 0)
                        resultPressMacro.Add(compiledResult);
                }

                if (macroGamepadStickCompensation.RightStickY != 0)
                {
                    var val = repeatCount > 1
                        ? macroGamepadStickCompensation.RightStickY * repeatCount
                        : macroGamepadStickCompensation.RightStickY;
                    var compiledResult = CompileCompensationInternal(GamepadButton.BTN_RIGHT_THUMBSTICK_UP, val);
                    if (compiledResult != null && compiledResult.Length != 0)
                        resultPressMacro.Add(compiledResult);
                }
            }

            /// <summary>
            /// Starting point of compilation macro bytes of mouse analog movement
            /// </summary>
            /// <returns>is successful compilation</returns>
            public bool CompileMouseAnalog(ushort controllerIndexBitmask, bool isTiltMode, ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints, bool additionalStickNativeMode,Performance performance, byte mouseSensitivity = 4, byte wheelDeflection = 13, REWASD_CURVE_TYPE curve = REWASD_CURVE_TYPE.XBEliteCurveParabolic , byte modeIndex = 0, short rotation = 0)
            {
                // Returns false without clearing any state when the activator has a macro sequence
                // or its mapped key is not a mouse analog key; these are the same checks
                // CompileMouseAnalogBytes repeats.
                if (_activator.MacroSequence.Count != 0 || !KeyScanCodeV2.IsMappedKeyByteMouseAnalog(_activator.MappedKeyBytes))
                    return false;

                var pressMacroBytes = new List<byte[]>();
                var releaseMacroBytes = new List<byte[]>();
                // The single release byte is added only when press bytes were produced, so press
                // and release arrays are filled together or not at all.
                var releaseCode = new byte[] { 4 };

                //destroy all compiled bytes, to be able start new compilation again
                if(IsActivatorCompiledPressMacroBytesNotNull)
                    _activatorCompiledPressMacroBytes = null;
                // All four compiled arrays are cleared before compiling, so no output from an
                // earlier compilation survives this call.
                if (IsActivatorCompiledReleaseMacroBytesNotNull)
                    _activatorCompiledReleaseMacroBytes = null;
                if (IsActivatorCompiledOneKeyMappingBytesNotNull)
                    _activatorCompiledOneKeyMappingBytes = null;
                if (IsActivatorCompiledResetHoldJumpToLayerMappingBytesNotNull)
                    _activatorCompiledResetHoldJumpToLayerMappingBytes = null;

                // The arguments are forwarded unchanged; the clamping of sensitivity happens
                // inside CompileMouseAnalogBytes.
                var macroBytes = CompileMouseAnalogBytes(controllerIndexBitmask, isTiltMode, ref deflectionPoints, additionalStickNativeMode, performance, mouseSensitivity, wheelDeflection, curve, modeIndex , rotation);
                // A null result leaves both lists empty, so both compiled arrays become empty
                // arrays rather than null.
                if (macroBytes != null)
                {
                    pressMacroBytes.Add(macroBytes);
                    releaseMacroBytes.Add(releaseCode);
                }

                // Flattening the list of parts gives the single press array that the
                // IsActivatorCompiled...NotNull checks later test.
                _activatorCompiledPressMacroBytes = pressMacroBytes
                    .SelectMany(bytes => bytes)
                    .ToArray();
                _activatorCompiledReleaseMacroBytes = releaseMacroBytes
                    .SelectMany(bytes => bytes)
                    .ToArray();
                
                // True is returned even when no bytes were produced, since an earlier return
                // covers only the two precondition checks.
                return true;
            }
            
            /// <summary>
            /// Compile analog mouse macro bytes
            /// </summary>
            /// <returns>compiled macro bytes</returns>
            private byte[] CompileMouseAnalogBytes(ushort controllerIndexBitmask, bool isTiltMode, ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints, bool additionalStickNativeMode, Performance performance, byte mouseSensitivity = 4, byte wheelDeflection = 13, REWASD_CURVE_TYPE curve = REWASD_CURVE_TYPE.XBEliteCurveParabolic , byte modeIndex = 0 , short rotation = 0) 
            {
                // Returns null for activators that have a macro sequence or whose mapped key is
                // not a mouse analog key; CompileMouseAnalog treats null as no output.
                if (_activator.MacroSequence.Count != 0) 
                    return null;

                if (!KeyScanCodeV2.IsMappedKeyByteMouseAnalog(_activator.MappedKeyBytes))  
                    return null;

                //prevent zero sens
                if (mouseSensitivity == 0) 
                    mouseSensitivity = 4;
                
                //prevent overflow
                if (mouseSensitivity > 100) 
                    mouseSensitivity = 100;
                
                //subtract only move up down left right thus only 4 first payload values
                var scancodePartialMobaAnalogValue = (byte)(_activator.MappedKeyBytes - 240 + 66);
                // The derived value is 66 plus the offset of the mapped key from 240, for example
                // 240 gives 66 and 244 gives 70. Values below 70, the first four keys, take the
                // mouse sensitivity, which was clamped above to 1..100 with 0 becoming 4; the
                // others take wheelDeflection unclamped.
                ushort mouseDeflection = scancodePartialMobaAnalogValue < 70 ? mouseSensitivity : wheelDeflection;

                byte[] macroResult;

                // Gyro tilt directions use the gyro template only outside tilt mode; that template
                // does not receive the curve, native-mode flag or rotation.
                if (_activator.GamepadButton.IsAnyGyroTiltDirection() && !isTiltMode)
                    macroResult = GyroVirtualMouseDirection(controllerIndexBitmask, ref deflectionPoints, _activator.GamepadButton, mouseDeflection, scancodePartialMobaAnalogValue, performance, modeIndex);
                else
                {
                    // Every other case uses the analog template, which receives the curve as a
                    // byte together with the tilt mode, native-mode flag and rotation.
                    macroResult =
                        MacroCompilerVirtualMouse.VirtualMouseMacroAnalogTemplate(controllerIndexBitmask, isTiltMode, ref deflectionPoints,
                            _activator.GamepadButton, mouseDeflection, scancodePartialMobaAnalogValue, (byte)curve, modeIndex, additionalStickNativeMode, rotation);
                }

                // Whatever the chosen template returns is passed on, null included.
                return macroResult;
            }

            /// <summary>
            /// Compile digital mouse macro (simple mouse click)
            /// </summary>
            /// <returns>macro bytes</returns>
            private byte[] CompileMouseDigitalBytes(ref List<MaskItemConditionCompiler> maskItemConditions,  ref List<ControllerTypeEnum> controllerTypeList, ref List<int> controllerBitmaskList, byte mouseSensitivity = 4, byte mouseDeflection = 8, byte mouseAcceleration = 8, byte wheelDeflection = 13, REWASD_CURVE_TYPE curve = REWASD_CURVE_TYPE.XBEliteCurveParabolic)
            {
                // Applies the same preconditions as the analog path: no macro sequence and a mouse
                // analog mapped key, otherwise null.
                if (_activator.MacroSequence.Count != 0) 
                    return null;

                if (!KeyScanCodeV2.IsMappedKeyByteMouseAnalog(_activator.MappedKeyBytes)) 
                    return null;

                //prevent zero sens
                if (mouseSensitivity == 0) 
                    mouseSensitivity = 4;
                
                //prevent overflow
                if (mouseSensitivity > 100) 
                    mouseSensitivity = 100;


                // Wheel keys always use sensitivity 4, overriding both the caller's value and the
                // clamp just applied.
                if (KeyScanCodeV2.IsMappedKeyByteMouseWheel(_activator.MappedKeyBytes))
                    mouseSensitivity = 4;


                //prevent zero deflection & accl
                if (mouseDeflection == 0) 
                    mouseDeflection = 8;
                // Deflection ends up in 1..16, with 0 mapped to its default 8, so the scaled value
                // below is at most 16 * 8 = 128 and fits in a byte.
                if (mouseDeflection > 16) 
                    mouseDeflection = 16;

                // Wheel deflection gets the same 1..16 range, with 0 mapped to its default 13.
                if (wheelDeflection == 0)
                    wheelDeflection = 13;

                if (wheelDeflection > 16) 
                    wheelDeflection = 16;

                //overflow check max accl
                if (mouseAcceleration > 16) 
                    mouseAcceleration = 16;
                    
                //subtract only move up down left right thus only 4 first payload values
                var scancodePartialMobaAnalogValue = (byte)(_activator.MappedKeyBytes - 240 + 66);
                // Wheel keys scale the wheel deflection and all other keys the mouse deflection,
                // both by 8; for example a wheel deflection of 13 gives 104.
                var mouseDeflectionWeel = KeyScanCodeV2.IsMappedKeyByteMouseWheel(_activator.MappedKeyBytes) ? (byte)(wheelDeflection * 8) : (byte)(mouseDeflection * 8);

                // Acceleration is clamped only from above, so 0 passes through; it is sent only
                // for values below 70 and replaced by 0 otherwise. The byte after the curve is 0
                // for those values and 1 for the rest, and CalculateMouseDeltaOffset is passed
                // through.
                var macroResult = 
                    MacroCompilerVirtualMouse.VirtualMouseMacroDigitalTemplate(ref maskItemConditions, 
                    ref controllerTypeList,
                    ref controllerBitmaskList,
                    scancodePartialMobaAnalogValue, 
                    mouseDeflectionWeel, 
                    mouseSensitivity, 
                    scancodePartialMobaAnalogValue < 70 ? mouseAcceleration : (byte)0,
                    (byte)curve, 
                    (byte)(scancodePartialMobaAnalogValue < 70  ? 0 : 1),
                    CalculateMouseDeltaOffset);

           // The digital template's result is returned as is; the ref lists passed to it are owned
           // by the caller.
           return macroResult;
            }
        }

        /// <summary>
        /// Default macro compiler implementation used by reWASD engine
        /// </summary>
        public partial class MacroCompilerButtonBinding
        {
            //controller binding, lod
            private XBBinding _binding;

            //default new counters, do not touch this

            //offset of macro
            private int _macroCounter; 

            /// <summary>
            /// Offset of macro on PRESS button
            /// Activator macro
            /// </summary>
            public int MacroCounterStartActivator
            {
                // Plain accessor over the backing field; it holds -1 from construction until a
                // caller assigns it.
                get => _macroCounterStartActivator;
                set => _macroCounterStartActivator = value;

            }
            /// <summary>
            /// Backing field for MacroCounterStartActivator, set to -1 in the constructor.
            /// </summary>
            private int _macroCounterStartActivator;

            /// <summary>
            /// Offset of macro on RELEASE button
            /// Activator macro
            /// </summary>
            public int MacroCounterReleaseActivator
            {
                get => _macroCounterReleaseActivator;
                set => _macroCounterReleaseActivator = value;

            }
            /// <summary>
            /// Backing field for MacroCounterReleaseActivator, set to -1 in the constructor.
            /// </summary>
            private int _macroCounterReleaseActivator;

            //offset of rumble macro compiled
            private int _zeroRumbleCounter;

            //offset of jump to layer on press\release command
            private int _jmpToLayerCounter;

            //offset of locked mapping to layer command
            private int _lockMappingCounter;

            //offset of button+layer to gamepad translation
            private int _compileGamepadButtonToVirtualGamepadCounter;

            //set and get macro counter position
            public int MacroCounter
            {
                // This and the following counter properties read and write their fields directly,
                // with no validation; any int, negative ones included, is accepted.
                get => _macroCounter;
                set => _macroCounter = value;
            }

            //zero rumble counter
            public int ZeroRumbleCounter
            {
                get => _zeroRumbleCounter;
                set => _zeroRumbleCounter = value;
            }

            //jmp to layer counter
            public int JumpToLayerCounter
            {
                get => _jmpToLayerCounter;
                set => _jmpToLayerCounter = value;
            }

            //lock mapping to layer counter
            public int LockMappingCounter
            {
                get => _lockMappingCounter;
                set => _lockMappingCounter = value;
            }
            //gamepad gamepad + layer counter
            public int CompileGamepadButtonToVirtualGamepadCounter
            {
                get => _compileGamepadButtonToVirtualGamepadCounter;
                set => _compileGamepadButtonToVirtualGamepadCounter = value;
            }

            /// <summary>
            /// Prepared compiled array of macro actions
            /// </summary>
            internal byte[] CompiledPressMacroBytes => _compiledPressMacroBytes;
            /// <summary>
            /// Both compiled arrays are read-only from outside; the IsMacro... checks below read
            /// them without a null check.
            /// </summary>
            internal byte[] CompiledReleaseMacroBytes => _compiledReleaseMacroBytes;
            private byte[] _compiledPressMacroBytes;
            private byte[] _compiledReleaseMacroBytes;
            /// <summary>
            /// True only for a non-null, non-empty array, so an empty compiled result counts the
            /// same as a missing one.
            /// </summary>
            public bool IsCompiledPressMacroBytesNotNull => CompiledPressMacroBytes != null && CompiledPressMacroBytes.Length != 0;
            public bool IsCompiledReleaseMacroBytesNotNull => CompiledReleaseMacroBytes != null && CompiledReleaseMacroBytes.Length != 0;
            /// <summary>
            /// Each command is a one-byte array created once per compiler instance; the getter
            /// returns that same array on every read.
            /// </summary>
            private byte[] CommandRet { get; } =  new byte[] { (byte)DYNAMIC_MACRO_ACTION.ACTION_RET };
            private byte[] CommandResetAndRet { get; } = new byte[] { (byte)DYNAMIC_MACRO_ACTION.ACTION_RESETVMSTATEANDEXIT }; //reset execution and then ret
            private byte[] CommandStopPressMacro { get; } =  new byte[] { (byte)DYNAMIC_MACRO_ACTION.ACTION_STOP_PRESS_MACRO };
            private byte[] CommandStopReleaseMacro { get; } =  new byte[] { (byte)DYNAMIC_MACRO_ACTION.ACTION_STOP_RELEASE_MACRO };
            
            /// <summary>
            /// Press-time and release-time checks use the same byte positions 6 and 7, low byte
            /// first.
            /// </summary>
            private const int CHECK_PRESS_TIME_LOW_BYTE = 6; //freeze time before press start
            private const int CHECK_PRESS_TIME_HIGH_BYTE = 7; //freeze time before press start

            private const int CHECK_RELEASE_TIME_LOW_BYTE = 6; //freeze time before release
            private const int CHECK_RELEASE_TIME_HIGH_BYTE = 7; //freeze time before release

            /// <summary>
            /// The counter check uses positions 4 and 5, with its low byte first like the time
            /// checks.
            /// </summary>
            private const int COUNTER_CHECK_LOW_BYTE = 4; //Start counter value (low byte)
            private const int COUNTER_CHECK_HIGH_BYTE = 5; //Start counter value (high byte)

            /// <summary>
            /// Initialize instance of macro compiler with so features as: remap long / double / etc activators one by one with custom compensation
            /// </summary>
            /// <param name="controllerButtonBinding">the controller button binding to be compiled</param>
            public MacroCompilerButtonBinding(XBBinding controllerButtonBinding)
            {
                // The binding is kept for the activator checks below; it is not null-checked here,
                // so a null binding fails only when those checks run.
                _binding = controllerButtonBinding;
                // Every offset counter starts at -1 and stays there until a caller sets it through
                // its property.
                _macroCounter = -1;
                _macroCounterStartActivator = -1;
                _macroCounterReleaseActivator = -1;
                _zeroRumbleCounter = -1;
                _lockMappingCounter = -1;
                _jmpToLayerCounter = -1;
                _compileGamepadButtonToVirtualGamepadCounter = -1;
            }

            /// <summary>
            /// Is only default activator present
            /// Other activators are not present
            /// </summary>
            private bool IsOnlySingleActivatorExist()
            {
                // A null activator counts as absent because ?. yields null and null != true holds.
                // The single activator must exist and have a mapping, and all five others, start
                // and release included, must not.
                if (_binding.SingleActivator?.IsVirtualMappingPresent == true &&
                    _binding.LongActivator?.IsVirtualMappingPresent != true &&
                    _binding.DoubleActivator?.IsVirtualMappingPresent != true &&
                    _binding.TripleActivator?.IsVirtualMappingPresent != true && 
                    _binding.StartActivator?.IsVirtualMappingPresent != true && 
                    _binding.ReleaseActivator?.IsVirtualMappingPresent != true)
                    return true;

                // False whenever the single activator lacks a mapping or any other activator has
                // one.
                return false;
            }

            /// <summary>
            /// Only default activator present and all good (all first 4 activators in one and all are the same mappings)
            /// </summary>
            /// <returns></returns>
            private bool IsOnlySingleActivatorExistInFirst4Activators()
            {
                // Like IsOnlySingleActivatorExist, but only the single, long, double and triple
                // activators are checked; start and release activators may be present.
                if (_binding.SingleActivator?.IsVirtualMappingPresent == true &&
                    _binding.LongActivator?.IsVirtualMappingPresent != true &&
                    _binding.DoubleActivator?.IsVirtualMappingPresent != true &&
                    _binding.TripleActivator?.IsVirtualMappingPresent != true)
                    return true;

                return false;
            }

            /// <summary>
            /// Only long + / default presence
            /// </summary>
            /// <returns></returns>
            private bool IsOnlyLongActivatorExistInFirst4Activators()
            {
                // True when the long activator is the only one of the first four with a virtual
                // mapping; start and release are ignored.
                if (_binding.SingleActivator?.IsVirtualMappingPresent != true &&
                    _binding.LongActivator?.IsVirtualMappingPresent == true &&
                    _binding.DoubleActivator?.IsVirtualMappingPresent != true &&
                    _binding.TripleActivator?.IsVirtualMappingPresent != true)
                    return true;

                return false;
            }

            /// <summary>
            /// Only triple + / default presence
            /// </summary>
            /// <returns></returns>
            private bool IsOnlyTripleActivatorExistInFirst4Activators()
            {
                // True when the triple activator is the only one of the first four with a virtual
                // mapping; start and release are ignored.
                if (_binding.SingleActivator?.IsVirtualMappingPresent != true &&
                    _binding.LongActivator?.IsVirtualMappingPresent != true &&
                    _binding.DoubleActivator?.IsVirtualMappingPresent != true &&
                    _binding.TripleActivator?.IsVirtualMappingPresent == true)
                    return true;

                return false;
            }

            /// <summary>
            /// Is Full Empty Macro Ret
            /// </summary>
            /// <returns></returns>
            internal bool IsMacroRet(bool releaseMacro = false)
            {
                // The flag picks which compiled array is tested; the array must already be
                // compiled, since a null array makes the Length access throw.
                if (releaseMacro == false)
                {
                    // Matches only an array of exactly one zero byte, the same single-byte form as
                    // CommandRet; longer arrays ending in zero do not match.
                    if (CompiledPressMacroBytes.Length == 1 && CompiledPressMacroBytes[0] == 0)
                        return true;
                }
                else
                {
                    if (CompiledReleaseMacroBytes.Length == 1 && CompiledReleaseMacroBytes[0] == 0)
                        return true;
                }

                return false;
            }

            /// <summary>
            /// Is Full Empty Macro Ret
            /// </summary>
            /// <returns></returns>
            internal bool IsMacroResetAndRet(bool releaseMacro = false)
            {
                // Same shape as IsMacroRet, but the one byte must equal the reset-and-exit action
                // that CommandResetAndRet holds.
                if (releaseMacro == false)
                {
                    if (CompiledPressMacroBytes.Length == 1 && CompiledPressMacroBytes[0] == (byte)DYNAMIC_MACRO_ACTION.ACTION_RESETVMSTATEANDEXIT)
                        return true;
                }
                else
                {
                    if (CompiledReleaseMacroBytes.Length == 1 && CompiledReleaseMacroBytes[0] == (byte)DYNAMIC_MACRO_ACTION.ACTION_RESETVMSTATEANDEXIT)
                        return true;
                }

                return false;
            }

            /// <summary>
            /// Is command ACTION_STOP_PRESS_MACRO
            /// </summary>
            /// <returns></returns>
            internal bool IsMacroStopPressMacro()
            {
                // Only the release array is tested: it must consist solely of the stop-press-macro
                // action, as in CommandStopPressMacro, and it must not be null.
                if (CompiledReleaseMacroBytes.Length == 1 && CompiledReleaseMacroBytes[0] == (byte)DYNAMIC_MACRO_ACTION.ACTION_STOP_PRESS_MACRO)
                    return true;

                return false;
            }
        }
    }
}
