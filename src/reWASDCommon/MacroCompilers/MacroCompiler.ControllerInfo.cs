/*
 * Collects per-controller compile state: one remap per layer along with its byte form, a
 * deduplicated list of digital buttons, and bitmasks of those buttons (64 bits for a gamepad or a
 * mouse, 4×64 bits for a keyboard). Buttons are added through InitDigitalButton.
 * GenerateControllerDigitalButtonBitmask then walks the valid ones in ServiceButtonIndex order,
 * sets a bit for each button that qualifies, and asks VirtualGlobalButtons for a base virtual
 * global button, threading one shared index through the calls by ref.
 * MacroCompilerActivatorBinding wraps an ActivatorXBBinding together with jump-to-shift flags and
 * compiled byte arrays for the activator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Utils;
using BelsaZo;
using System.Text;
using reWASDCommon.Infrastructure;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        public partial class ControllerInfo
        {
            public byte MouseIndex => _mouseIndex;

            public List<ConfigDataDigitalButtonInfo> DigitalButtonInfoList => _digitalButtonInfoList;
            public ulong GamepadBitmask => _gamepadBitmask;
            public ulong MouseBitmask => _mouseBitmask;
            /// <summary>
            /// Four 64-bit words cover 256 keyboard bits, and word n holds bits 64n to 64n+63.
            /// </summary>
            public ulong[] KeyboardBitmask => _keyboardBitmask;
            /// <summary>
            /// Holds the shared index as it was when this controller's allocation began. The Total
            /// property is written only when at least one button was allocated.
            /// </summary>
            public uint BaseVirtualGlobalButtons => _baseVirtualGlobalButtons;
            public uint TotalBaseVirtualGlobalButtons => _totalBaseVirtualGlobalButtons;

            /// <summary>
            /// The layerTotal argument sizes both Remap and RemapBytesList, so a layer index is
            /// valid only from 0 to layerTotal-1.
            /// </summary>
            public ControllerInfo(int layerTotal, byte controllerIndex, ulong id, ControllerTypeEnum controllerType, byte gamepadIndex = 0, byte keyboardIndex = 0, byte mouseIndex = 0)
            {
                _layerTotal = layerTotal;
                _controllerIndex = controllerIndex;
                // Sets one bit per controller index, so index 3 gives 0x0008.
                // SetControllerIndexBitmask can replace it later.
                _controllerIndexBitmask = (ushort)(1 << _controllerIndex);
                _id = id;
                _controllerType = controllerType;
                _gamepadIndex = gamepadIndex;
                _keyboardIndex = keyboardIndex;
                _mouseIndex = mouseIndex;

                _gamepadBitmask = 0u;
                _mouseBitmask = 0u;
                _keyboardBitmask = new ulong[4];

                _digitalButtonInfoList = new();

                Remap = GeneratorUtils.CreateInitializedArray<JALRALIA_KERNEL_REMAP>(layerTotal);
                RemapBytesList = new();
                // Each layer starts with a blank remap and that remap's bytes for this controller
                // type, keyed by layer index, so SetRemap can later overwrite any layer by its
                // key.
                for (var i = 0; i < layerTotal; i++)
                {
                    Remap[i] = JALRALIA_KERNEL_REMAP.CreateBlankInstance();
                    RemapBytesList.Add(i, Remap[i].GetBytes(_controllerType));
                }
            }

            /// <summary>
            /// Replaces the single-bit mask computed in the constructor, which allows a mask with
            /// several controller bits.
            /// </summary>
            public void SetControllerIndexBitmask(ushort controllerIndexBitmask)
            {
                _controllerIndexBitmask = controllerIndexBitmask;
            }

            /// <summary>
            /// Gives true only for a set button that has no matching entry yet. Gamepad buttons
            /// match by GamepadButton value, while scan codes match by reference identity. An unset
            /// button, or one that is neither a gamepad button nor a scan code, gives false.
            /// </summary>
            public bool IsDigitalButtonNotPresent(AssociatedControllerButtonCompiler sourceButton)
            {
                if (!sourceButton.IsSet) return false;
                if (sourceButton.IsGamepad && !_digitalButtonInfoList.Exists(x => x.ControllerButton.GamepadButton == sourceButton.GamepadButton)) return true;
                if (sourceButton.IsKeyScanCode && !_digitalButtonInfoList.Exists(x => ReferenceEquals(x.ControllerButton.KeyScanCode, sourceButton.KeyScanCode))) return true;
                return false;
            }

            /// <summary>
            /// Gives true for every set button, whether it was just added or was already listed,
            /// and false only for an unset button. Duplicate calls therefore add nothing.
            /// </summary>
            public bool InitDigitalButton(AssociatedControllerButtonCompiler sourceButton)
            {
                if (!sourceButton.IsSet) return false;
                if (IsDigitalButtonNotPresent(sourceButton))
                {
                    _digitalButtonInfoList.Add(new ConfigDataDigitalButtonInfo(this, sourceButton));
                }
                return true;
            }

            public void SetRemap(JALRALIA_KERNEL_REMAP remap, LayerType layer, ControllerTypeEnum controllerType)
            {
                // A layer beyond the remap array or a different controller type is ignored without
                // any error.
                if ((int)layer >= Remap.Length || controllerType != _controllerType) return;
                Remap[(int)layer] = remap.DeepClone(_controllerType);
                // Refreshes the stored bytes for the same layer so that Remap and RemapBytesList
                // stay in step.
                RemapBytesList[(int)layer] = Remap[(int)layer].GetBytes(_controllerType);
            }

            /// <summary>
            /// Sets bit ServiceButtonIndex directly, with no offset unlike the keyboard path, and
            /// reports whether it set the bit. The trace line is written only when compile trace
            /// logging is on.
            /// </summary>
            public bool GenerateSimpleBitmask(ControllerTypeEnum controllerType, ref ulong resultBitmask, ConfigDataDigitalButtonInfo configDataDigitalButtonInfo, bool virtualGamepadMapping, bool hideOriginalGamepad)
            {
                if (TraceLogging.CompileTraceLoggingEnabled) Tracer.TraceWrite($"[{controllerType.GetLetter()} {_controllerIndex}]" + $"[{configDataDigitalButtonInfo.ControllerButton.GetButtonDescription(_controllerType)}] " + configDataDigitalButtonInfo.GetBitmaskInfo());

                // A button needs a base virtual button when it has a jump-to-layer, a virtual
                // mapping, a hardware remap or unmap, or a slot-manager flag, or when a virtual
                // gamepad is mapped while the original is hidden. Engine mouse types always
                // qualify. Otherwise the bitmask is left unchanged.
                if (configDataDigitalButtonInfo.IsAnyJumpToLayerPresent || configDataDigitalButtonInfo.IsAnyVirtualMappingPresent || configDataDigitalButtonInfo.IsHwRemappedOrUnmapped || configDataDigitalButtonInfo.CompileSlotManager || (virtualGamepadMapping && hideOriginalGamepad) || controllerType.IsAnyEngineMouse())
                {
                    resultBitmask.SetBit(configDataDigitalButtonInfo.ServiceButtonIndex, true);
                    return true;
                }
                return false;
            }

            public bool GenerateKeyboardExtendedBitmask(ControllerTypeEnum controllerType, ref ulong[] resultBitmask, ConfigDataDigitalButtonInfo configDataDigitalButtonInfo)
            {
                if (TraceLogging.CompileTraceLoggingEnabled) Tracer.TraceWrite($"[{controllerType.GetLetter()} {_controllerIndex}]" + $"[{configDataDigitalButtonInfo.ControllerButton.GetButtonDescription(_controllerType)}] " + configDataDigitalButtonInfo.GetBitmaskInfo());

                // Keyboard service indices start at 1, so only 1 to 256 map to a bit. For example,
                // ServiceButtonIndex 130 gives bitIndex 129, which lands in word 2 at bit 1.
                var bitIndex = configDataDigitalButtonInfo.ServiceButtonIndex - 1;
                if (bitIndex < 0 || bitIndex > 255) return false;
                // The same conditions as the simple path apply here, except the virtual-gamepad
                // case is dropped and engine keyboard types always qualify.
                if (configDataDigitalButtonInfo.IsAnyJumpToLayerPresent || configDataDigitalButtonInfo.IsAnyVirtualMappingPresent || configDataDigitalButtonInfo.IsHwRemappedOrUnmapped || configDataDigitalButtonInfo.CompileSlotManager || (controllerType.IsEngineKeyboard()))
                {
                    // The range check above guarantees that one of these four branches matches
                    // whenever the condition holds.
                    if (bitIndex >= 0 && bitIndex <= 63)
                    {
                        resultBitmask[0].SetBit(bitIndex, true);
                        return true;
                    }
                    else if (bitIndex >= 64 && bitIndex <= 127)
                    {
                        resultBitmask[1].SetBit(bitIndex - 64, true);
                        return true;
                    }
                    else if (bitIndex >= 128 && bitIndex <= 191)
                    {
                        resultBitmask[2].SetBit(bitIndex - 128, true);
                        return true;
                    }
                    else if (bitIndex >= 192 && bitIndex <= 255)
                    {
                        resultBitmask[3].SetBit(bitIndex - 192, true);
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Sets the controller bitmask for each qualifying button and allocates one base
            /// virtual global button per button. currentVirtualGlobalButtonIndex is shared across
            /// controllers, so the order of calls decides which index block each controller gets.
            /// </summary>
            public void GenerateControllerDigitalButtonBitmask(ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons,
                bool virtualGamepadMapping, bool hideOriginalGamepad, string traceWriteTag)
            {
                var tag = traceWriteTag + " VGB";
                uint count = 0;//The number of VGB"s
                // Records the index before any allocation so the trace and later readers know
                // where this controller's block starts.
                _baseVirtualGlobalButtons = currentVirtualGlobalButtonIndex;
                // Filters and sorts a snapshot so that indices are handed out in ascending
                // ServiceButtonIndex order.
                var buttonsToGenerate = _digitalButtonInfoList.Where(x => x.IsServiceButtonValid).OrderBy(y => y.ServiceButtonIndex).ToList();
                foreach (ConfigDataDigitalButtonInfo configDataDigitalButtonInfo in buttonsToGenerate)
                {
                    bool success = false;
                    string info = "";
                    // The controller type picks which bitmask is written. A type that fits none of
                    // the three branches leaves success false, so its buttons are skipped.
                    if (_controllerType.IsGamepad())
                    {
                        success = GenerateSimpleBitmask(_controllerType, ref _gamepadBitmask, configDataDigitalButtonInfo, virtualGamepadMapping, hideOriginalGamepad);
                    }
                    else if (_controllerType.IsMouse())
                    {
                        success = GenerateSimpleBitmask(_controllerType, ref _mouseBitmask, configDataDigitalButtonInfo, virtualGamepadMapping, hideOriginalGamepad);
                    }
                    else if (_controllerType.IsAnyKeyboardTypes())
                    {
                        success = GenerateKeyboardExtendedBitmask(_controllerType, ref _keyboardBitmask, configDataDigitalButtonInfo);
                    }

                    if (success)
                    {
                        // The header is written once, before the first successful button, so a
                        // controller with no qualifying buttons produces no trace block.
                        if (count == 0u)
                        {
                            Tracer.TraceWriteTag(tag, "---");
                            if (_controllerType.IsGamepad())
                                Tracer.TraceWriteTag(tag, $"Gamepad    [{_controllerType.GetLetter()} {_controllerIndex}]");
                            else if (_controllerType.IsAnyKeyboardTypesOrMouse())
                                Tracer.TraceWriteTag(tag, $"Peripheral [{_controllerType.GetLetter()} {_controllerIndex}]");
                            Tracer.TraceWriteTag(tag, $"Base VGB   [{_baseVirtualGlobalButtons}]");
                        }

                        // Passes this controller's single index bit, not the mask from
                        // SetControllerIndexBitmask. The bitmask bit stays set even if this call
                        // returns false, but count only counts successful allocations.
                        if (virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, (ushort)(1 << _controllerIndex), configDataDigitalButtonInfo.ControllerButton,
                            150, out VirtualGlobalDigitalButton hwRemappingWorkaround))
                        {
                            if (_controllerType.IsGamepad())
                            {
                                info = $"Base VGB   {currentVirtualGlobalButtonIndex - 1:00000}     -> Gamepad    [{_controllerType.GetLetter()} {_controllerIndex}: {GetGamepadButtonDescriptionForTrace(configDataDigitalButtonInfo.ControllerButton.GamepadButton, _controllerType, false),-27}]  " +
                                       $"ServiceButtonIndex {configDataDigitalButtonInfo.ServiceButtonIndex}";
                            }
                            else if (_controllerType.IsAnyKeyboardTypesOrMouse())
                            {
                                // For a mouse key, the hex value traced comes from
                                // GetMouseServiceButton, and the label reads ServiceButtonIndex.
                                // For any other key it comes from GetIndex, and the label reads
                                // ScanCode.
                                var serviceButtonIndex = configDataDigitalButtonInfo.ControllerButton.KeyScanCode.IsMouse
                                    ? XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes.KeyScanCodeV2.GetMouseServiceButton(configDataDigitalButtonInfo.ControllerButton.KeyScanCode)
                                    : XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes.KeyScanCodeV2.GetIndex(configDataDigitalButtonInfo.ControllerButton.KeyScanCode);
                                var text = configDataDigitalButtonInfo.ControllerButton.KeyScanCode.IsMouse ? "ServiceButtonIndex" : "ScanCode";
                                info = $"Base VGB   {currentVirtualGlobalButtonIndex - 1:00000}     -> Peripheral [{_controllerType.GetLetter()} {_controllerIndex}: " +
                                       $"0x{serviceButtonIndex:X2} - {configDataDigitalButtonInfo.ControllerButton.KeyScanCode.Description,-20}]  {text} {configDataDigitalButtonInfo.ServiceButtonIndex}";
                            }
                            Tracer.TraceWriteTag(tag, info);
                            // After a successful call, the code takes the counter minus one as the
                            // index just allocated.
                            configDataDigitalButtonInfo.SetBaseGlobalVirtualButtonIndex(currentVirtualGlobalButtonIndex -1);
                            // A workaround button, when one is returned, is attached only if the
                            // VirtualGlobalButton built from it passes IsValid.
                            if (hwRemappingWorkaround != null)
                            {
                                var virtualGlobalButton = new VirtualGlobalButton(hwRemappingWorkaround);
                                if (virtualGlobalButton.IsValid())
                                {
                                    configDataDigitalButtonInfo.SetBaseGlobalVirtualButton(virtualGlobalButton);
                                }
                            }
                            count++;
                        }
                    }
                }

                // When nothing is allocated, _totalBaseVirtualGlobalButtons keeps whatever value
                // it had before, and no totals are traced.
                if (count > 0u)
                {
                    _totalBaseVirtualGlobalButtons = count;
                    Tracer.TraceWriteTag(tag, $"Total controller Base VGB = {count}");
                    if (_controllerType.IsGamepad())
                        Tracer.TraceWriteTag(tag, "Bitmask Base VGB: " + $"[bits: {Convert.ToString((long)_gamepadBitmask, 2)}] / 0x{_gamepadBitmask:X}");
                    else if (_controllerType.IsMouse())
                        Tracer.TraceWriteTag(tag, "Bitmask Base VGB: " + $"[bits: {Convert.ToString((long)_mouseBitmask, 2)}] / 0x{_mouseBitmask:X}");
                    else if (_controllerType.IsAnyKeyboardTypes())
                    {
                        // Each keyboard word is traced separately in binary and hex, in the same
                        // word order used by GenerateKeyboardExtendedBitmask.
                        Tracer.TraceWriteTag(tag, "Bitmask Base VGB [0]: " + $"[bits: {Convert.ToString((long)_keyboardBitmask[0], 2)}] / 0x{_keyboardBitmask[0]:X}");
                        Tracer.TraceWriteTag(tag, "Bitmask Base VGB [1]: " + $"[bits: {Convert.ToString((long)_keyboardBitmask[1], 2)}] / 0x{_keyboardBitmask[1]:X}");
                        Tracer.TraceWriteTag(tag, "Bitmask Base VGB [2]: " + $"[bits: {Convert.ToString((long)_keyboardBitmask[2], 2)}] / 0x{_keyboardBitmask[2]:X}");
                        Tracer.TraceWriteTag(tag, "Bitmask Base VGB [3]: " + $"[bits: {Convert.ToString((long)_keyboardBitmask[3], 2)}] / 0x{_keyboardBitmask[3]:X}");
                    }

                    Tracer.TraceWriteTag(tag, "");
                }
            }
        }

        public partial class MacroCompilerActivatorBinding
        {
            private readonly ActivatorXBBinding _activator;

            /// <summary>
            /// Starts at -1, while the two flags below start at false.
            /// </summary>
            public int JumpToShiftSave { get; set; } = -1;

            public bool JumpToShiftRestore { get; set; } = false;

            public bool DeleteActivator { get; set; } = false;

            private byte[] _activatorCompiledPressMacroBytes;
            internal byte[] ActivatorCompiledPressMacroBytes => _activatorCompiledPressMacroBytes;
            private byte[] _activatorCompiledReleaseMacroBytes;
            internal byte[] ActivatorCompiledReleaseMacroBytes => _activatorCompiledReleaseMacroBytes;

            /// <summary>
            /// These checks are true only when the array is non-null and has at least one byte.
            /// </summary>
            private bool IsActivatorCompiledPressMacroBytesNotNull => ActivatorCompiledPressMacroBytes is { Length: > 0 };
            private bool IsActivatorCompiledReleaseMacroBytesNotNull => ActivatorCompiledReleaseMacroBytes is { Length: > 0 };
            private byte[] _activatorCompiledOneKeyMappingBytes;

            internal byte[] ActivatorCompiledOneKeyMappingBytes => _activatorCompiledOneKeyMappingBytes;

            internal bool IsActivatorCompiledOneKeyMappingBytesNotNull => ActivatorCompiledOneKeyMappingBytes is { Length: > 0 };
            internal bool IsActivatorCompiledResetHoldJumpToLayerMappingBytesNotNull => ActivatorCompiledResetHoldJumpToLayerMappingBytes is { Length: > 0 };
            private byte[] _activatorCompiledResetHoldJumpToLayerMappingBytes;

            internal byte[] ActivatorCompiledResetHoldJumpToLayerMappingBytes => _activatorCompiledResetHoldJumpToLayerMappingBytes;


            /// <summary>
            /// Only the activator is stored here. Every compiled byte array starts null, so each
            /// NotNull check reports false until its array is assigned.
            /// </summary>
            public MacroCompilerActivatorBinding(ActivatorXBBinding activatorXBBinding)
            {
                _activator = activatorXBBinding;
            }
        }
    }
}
