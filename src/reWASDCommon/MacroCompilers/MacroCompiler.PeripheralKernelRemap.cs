/*
 * Builds the unmap part of a kernel remap structure for one peripheral (standard keyboard, mouse,
 * system or consumer device) from a profile's main-layer bindings. PreparePeripheralKernelRemap
 * walks the controller bindings and sets a bit for each key or mouse button whose target is
 * Unmapped. Keys that keep a target but also carry non-single-activator virtual mappings go to
 * UnmapKeyScanCode. For mice it then marks the directional group and the four wheel directions.
 * Both methods only OR bits into the structure passed by ref, so earlier bits survive and a key
 * seen twice changes nothing; results also reach the caller through the ref flags.
 */
using System;
using System.Collections.Generic;
using JalraLia.NET.Common.Utils;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Utils;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ControllerBindings;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;


namespace reWASDCommon.MacroCompilers

{
    public static partial class MacroCompiler
    {
		

/// <summary>
/// Sets unmappingPresent only when it sets a bit itself, and skippedAdvancedMapping only when a
/// locked feature blocks the mouse directional group. It never clears a flag or bit, so the caller
/// must start them at false/zero if it wants them to reflect this call alone.
/// </summary>
private static void PreparePeripheralKernelRemap(byte controllerIndex, ref JALRALIA_KERNEL_REMAP newKernelRemap, MainXBBindingCollection bindings, ControllerProfileInfo controllerProfileInfo, ref bool unmappingPresent, ref bool skippedAdvancedMapping, ref uint featureFlags, bool isAdvancedMappingFeatureUnlocked, string traceWriteTag)
		{
			foreach (ControllerBinding controllerBinding in bindings.ControllerBindings)
			{
				// Only bindings whose source is a real keyboard key or digital mouse button are
				// considered. Analog sources are handled after the loop, by the mouse-only block.
				if (controllerBinding.XBBinding.KeyScanCode != KeyScanCodeV2.NoMap && controllerBinding.XBBinding.KeyScanCode.IsCategoryAllKeyboardTypesOrMouseDigital)
				{
					if (controllerProfileInfo.ControllerType.IsAnyKeyboardTypes())
					{
						// Hidden auto-unmap applies only when the key still has a target and its
						// single activator is not itself virtually mapped (unless the compiler
						// auto-map flag overrides that). Extra non-single-activator virtual
						// mappings are then what triggers it, with jump-to-layer ones ignored.
						if (!controllerBinding.XBBinding.SingleActivator.IsVirtualMappingPresent || controllerBinding.XBBinding.SingleActivator.AutoMapFlagForCompiler)
						{
							if (!object.Equals(controllerBinding.XBBinding.RemapedTo, GamepadButtonDescription.Unmapped))
							{
								if (controllerBinding.XBBinding.IsAnyNonSingleActivatorVirtualMappingPresentSkipJumpToLayer)
								{
									if (UtilsCommon.IsKeyboardUnmapValid(KeyScanCodeV2.GetIndex(controllerBinding.XBBinding.KeyScanCode)))
									{
										// Unlike the explicit unmap branch below, this path does
										// not set unmappingPresent, because UnmapKeyScanCode has
										// no access to that flag.
										UnmapKeyScanCode(controllerIndex, controllerBinding.XBBinding.KeyScanCode, ref newKernelRemap, controllerProfileInfo, traceWriteTag, "    Unmap      [hidden - activators]  [Main   ]  ");
									}
								}
							}
						}
					}
					// Explicit unmap: the user mapped this source to Unmapped. IsValid guards
					// GetIndex, whose result drives the bit arithmetic.
					if (object.Equals(controllerBinding.XBBinding.RemapedTo, GamepadButtonDescription.Unmapped) && KeyScanCodeV2.IsValid(controllerBinding.XBBinding.KeyScanCode))
					{
						int index = KeyScanCodeV2.GetIndex(controllerBinding.XBBinding.KeyScanCode);
						// Indexes are 1-based, so index 1 maps to byte 0, bit 0. For example,
						// index 30 gives (30-1)/8 = 3 and (30-1)%8 = 5, so bit 0x20 in byte 3.
						// Because % binds tighter than <<, the mask is 1 << ((index-1) % 8).
						byte baseOffset = (byte)((index - 1) / 8);
						byte bitMask = (byte)(1 << (index - 1) % 8);
						// The following blocks are separate ifs, not else-ifs, so a binding can
						// match more than one. Each pairs a device type with a scan-code category,
						// and a mismatched pair (such as a mouse code on a keyboard) sets nothing.
						if (controllerProfileInfo.ControllerType.IsKeyboardStandart() && controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardStandart)
						{
							// The 255 cap keeps baseOffset at most (255-1)/8 = 31. Failures are
							// traced unconditionally, even when traceWriteTag is empty.
							if (index <= 255 && UtilsCommon.IsKeyboardUnmapValid(index))
							{
								if (!string.IsNullOrEmpty(traceWriteTag))
								{
									Tracer.TraceWriteTag(traceWriteTag, "    Unmap                             [Main   ]  Unmap     -> Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{index:X2} - " + controllerBinding.XBBinding.KeyScanCode.Description + "]");
								}
								newKernelRemap.Keyboard.UnmappedKeys[baseOffset] |= bitMask;
								unmappingPresent = true;
							}
							else
							{
								Tracer.TraceWrite($"PreparePeripheralKernelRemap: invalid scan code 0x{index:X2} for keyboard unmapping!\n");
							}
						}
						if (controllerProfileInfo.ControllerType.IsMouse() && controllerBinding.XBBinding.KeyScanCode.IsCategoryMouseDigital)
						{
							// The scan code is looked up again by its index and must still be
							// mouse-digital before it is turned into a service button number. That
							// number is the bit position in the 16-bit UnmappedButtons mask.
							if (KeyScanCodeV2.GetKeyScanCodeByIndex((uint)index).IsMouseDigital)
							{
								JALRALIA_MOUSE_BUTTON mouseButton = KeyScanCodeV2.FindMouseServiceButtonIndexByKeyScanCode(KeyScanCodeV2.GetKeyScanCodeByIndex((uint)index));
								if (!string.IsNullOrEmpty(traceWriteTag))
								{
									Tracer.TraceWriteTag(traceWriteTag, "    Unmap                             [Main   ]  Unmap     -> Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{index:X2} - " + controllerBinding.XBBinding.KeyScanCode.Description + "]");
								}
								newKernelRemap.Mouse.UnmappedButtons |= (ushort)(1 << (byte)mouseButton);
								unmappingPresent = true;
							}
							else
							{
								Tracer.TraceWrite($"PreparePeripheralKernelRemap: invalid scan code 0x{index:X2} for mouse unmapping!\n");
							}
						}
						if (controllerProfileInfo.ControllerType.IsSystem() && controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardSystem)
						{
							if (index <= 255 && UtilsCommon.IsKeyboardUnmapValid(index))
							{
								if (!string.IsNullOrEmpty(traceWriteTag))
								{
									Tracer.TraceWriteTag(traceWriteTag, "    Unmap                             [Main   ]  Unmap     -> Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{index:X2} - " + controllerBinding.XBBinding.KeyScanCode.Description + "]");
								}
								newKernelRemap.Keyboard.UnmappedKeys[baseOffset] |= bitMask;
								unmappingPresent = true;
							}
							else
							{
								Tracer.TraceWrite($"PreparePeripheralKernelRemap: invalid scan code 0x{index:X2} for system unmapping!\n");
							}
						}
						// Consumer codes only get the 255 cap. IsKeyboardUnmapValid is not
						// applied, and the bit goes into the separate Consumer bitmap using the
						// same byte/bit layout.
						if (controllerProfileInfo.ControllerType.IsConsumer() && controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardConsumer)
						{
							if (index <= 255)
							{
								if (!string.IsNullOrEmpty(traceWriteTag))
								{
									Tracer.TraceWriteTag(traceWriteTag, "    Unmap                             [Main   ]  Unmap     -> Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{index:X2} - " + controllerBinding.XBBinding.KeyScanCode.Description + "]");
								}
								newKernelRemap.Consumer.UnmappedButtons[baseOffset] |= bitMask;
								unmappingPresent = true;
							}
							else
							{
								Tracer.TraceWrite($"PreparePeripheralKernelRemap: invalid scan code 0x{index:X2} for consumer unmapping!\n");
							}
						}
						// On a PS/2 standard keyboard, system and consumer codes are unmapped
						// through the ordinary keyboard bitmap, not through their own device
						// types.
						if ((controllerProfileInfo.IsPS2 && controllerProfileInfo.ControllerType.IsKeyboardStandart() && controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardSystem) || (controllerProfileInfo.IsPS2 && controllerProfileInfo.ControllerType.IsKeyboardStandart() && controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardConsumer))
						{
							if (index <= 255 && UtilsCommon.IsKeyboardUnmapValid(index))
							{
								if (!string.IsNullOrEmpty(traceWriteTag))
								{
									Tracer.TraceWriteTag(traceWriteTag, "    Unmap                             [Main   ]  Unmap     -> Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{index:X2} - " + controllerBinding.XBBinding.KeyScanCode.Description + "]");
								}
								newKernelRemap.Keyboard.UnmappedKeys[baseOffset] |= bitMask;
								unmappingPresent = true;
							}
							else
							{
								Tracer.TraceWrite($"PreparePeripheralKernelRemap: invalid scan code 0x{index:X2} for PS/2 system or consumer unmapping!\n");
							}
						}
					}
				}
			}
			// Mouse-only bits are laid out in UnmappedButtons by position. Button bits come from
			// the service button number, bits 5 through 8 come from the directional group, and
			// bits 9 through 12 come from the wheel directions.
			if (controllerProfileInfo.ControllerType.IsMouse())
			{
				if (bindings.MouseDirectionalGroup.IsUnmapped)
				{
					// Unmapping the directional group needs the unlocked feature. When locked, no
					// bits are set and only skippedAdvancedMapping is raised, leaving the caller
					// to react.
					if (isAdvancedMappingFeatureUnlocked)
					{
						featureFlags |= 4u;
						if (!string.IsNullOrEmpty(traceWriteTag))
						{
							Tracer.TraceWriteTag(traceWriteTag, "    Unmap                             [Main   ]  Unmap     -> Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}]" + " MouseX axis unmapped");
							Tracer.TraceWriteTag(traceWriteTag, "    Unmap                             [Main   ]  Unmap     -> Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}]" + " MouseY axis unmapped");
						}
						// Sets bits 5, 6, 7 and 8, the combined mask 0x1E0. The trace above
						// reports these as the X and Y axes.
						for (byte offset = 5; offset <= 8; offset++)
						{
							newKernelRemap.Mouse.UnmappedButtons |= (ushort)(1 << offset);
						}
						unmappingPresent = true;
					}
					else
					{
						skippedAdvancedMapping = true;
					}
				}
				// The wheel directions are not digital key scan codes, so the binding loop above
				// never reaches them. They are unmapped here without any feature check.
				List<GamepadButton> directionalGamepadButtons = new List<GamepadButton>();
				directionalGamepadButtons.Add(GamepadButton.BTN_MOUSE_SCROLL_DOWN);
				directionalGamepadButtons.Add(GamepadButton.BTN_MOUSE_SCROLL_UP);
				directionalGamepadButtons.Add(GamepadButton.BTN_MOUSE_SCROLL_LEFT);
				directionalGamepadButtons.Add(GamepadButton.BTN_MOUSE_SCROLL_RIGHT);
				foreach (GamepadButton directionalGamepadButton in directionalGamepadButtons)
				{
					// A direction with no binding, or one not marked unmapped, is skipped and
					// leaves its bit clear.
					XBBinding xBBinding = bindings.TryGetValue(directionalGamepadButton);
					if (xBBinding == null || !xBBinding.IsUnmapped)
					{
						continue;
					}
					byte offset = 0;
					string description = "";
					switch (directionalGamepadButton)
					{
					case GamepadButton.BTN_MOUSE_SCROLL_DOWN:
						offset = 12;
						description = "MouseWheelDown";
						break;
					case GamepadButton.BTN_MOUSE_SCROLL_UP:
						offset = 11;
						description = "MouseWheelUp";
						break;
					case GamepadButton.BTN_MOUSE_SCROLL_LEFT:
						offset = 9;
						description = "MouseWheelLeft";
						break;
					case GamepadButton.BTN_MOUSE_SCROLL_RIGHT:
						offset = 10;
						description = "MouseWheelRight";
						break;
					}
					// offset stays 0 only for a button not listed in the switch. Bit 0 is a real
					// button bit, so 0 doubles as the "no match" value.
					if (offset != 0)
					{
						if (!string.IsNullOrEmpty(traceWriteTag))
						{
							Tracer.TraceWriteTag(traceWriteTag, "    Unmap                             [Main   ]  Unmap     -> Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: {description}]");
						}
						// For example, an unmapped BTN_MOUSE_SCROLL_LEFT sets 1 << 9 = 0x200.
						newKernelRemap.Mouse.UnmappedButtons |= (ushort)(1 << offset);
						unmappingPresent = true;
					}
				}
			}
		}

		/// <summary>
		/// Sets the same bitmap bits as the explicit unmap branch of PreparePeripheralKernelRemap
		/// for one scan code. logText is the prefix placed before each trace line. It has no flag
		/// outputs, so callers cannot learn from it whether anything was set.
		/// </summary>
		private static void UnmapKeyScanCode(byte controllerIndex, KeyScanCodeV2 keyScanCode, ref JALRALIA_KERNEL_REMAP kernelRemap, ControllerProfileInfo controllerProfileInfo, string traceWriteTag, string logText)
		{
			// An invalid code returns silently, with no trace and no bit set.
			if (!KeyScanCodeV2.IsValid(keyScanCode))
			{
				return;
			}
			int index = KeyScanCodeV2.GetIndex(keyScanCode);
			// Uses the same 1-based layout as the caller: byte (index-1)/8, bit (index-1)%8.
			byte baseOffset = (byte)((index - 1) / 8);
			byte bitMask = (byte)(1 << (index - 1) % 8);
			if (controllerProfileInfo.ControllerType.IsKeyboardStandart() && keyScanCode.IsCategoryKeyboardStandart)
			{
				if (index <= 255 && UtilsCommon.IsKeyboardUnmapValid(index))
				{
					if (!string.IsNullOrEmpty(traceWriteTag))
					{
						Tracer.TraceWriteTag(traceWriteTag, logText + "AutoUnmap    Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{index:X2} - {keyScanCode.Description}]");
					}
					kernelRemap.Keyboard.UnmappedKeys[baseOffset] |= bitMask;
				}
				else
				{
					Tracer.TraceWrite($"PreparePeripheralKernelRemap: invalid scan code 0x{index:X} for keyboard unmapping!\n");
				}
			}
			if (controllerProfileInfo.ControllerType.IsMouse() && keyScanCode.IsCategoryMouseDigital)
			{
				JALRALIA_MOUSE_BUTTON mouseButton = KeyScanCodeV2.FindMouseServiceButtonIndexByKeyScanCode(keyScanCode);
				// Unlike the caller's mouse check, this one accepts only service button numbers 0
				// to 4, so any other mouse button is traced as invalid and left unset.
				if ((int)mouseButton >= 0 && (int)mouseButton <= 4)
				{
					if (!string.IsNullOrEmpty(traceWriteTag))
					{
						Tracer.TraceWriteTag(traceWriteTag, logText + "AutoUnmap    Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{index:X2} - {keyScanCode.Description}]");
					}
					kernelRemap.Mouse.UnmappedButtons |= (ushort)(1 << (byte)mouseButton);
				}
				else
				{
					Tracer.TraceWrite($"PreparePeripheralKernelRemap: invalid scan code 0x{index:X} for mouse unmapping!\n");
				}
			}
			if (controllerProfileInfo.ControllerType.IsSystem() && keyScanCode.IsCategoryKeyboardSystem)
			{
				if (index <= 255 && UtilsCommon.IsKeyboardUnmapValid(index))
				{
					if (!string.IsNullOrEmpty(traceWriteTag))
					{
						Tracer.TraceWriteTag(traceWriteTag, logText + "AutoUnmap    Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{index:X2} - {keyScanCode.Description}]");
					}
					kernelRemap.Keyboard.UnmappedKeys[baseOffset] |= bitMask;
				}
				else
				{
					Tracer.TraceWrite($"PreparePeripheralKernelRemap: invalid scan code 0x{index:X} for system unmapping!\n");
				}
			}
			if (controllerProfileInfo.ControllerType.IsConsumer() && keyScanCode.IsCategoryKeyboardConsumer)
			{
				if (index <= 255)
				{
					if (!string.IsNullOrEmpty(traceWriteTag))
					{
						Tracer.TraceWriteTag(traceWriteTag, logText + "AutoUnmap    Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{index:X2} - {keyScanCode.Description}]");
					}
					kernelRemap.Consumer.UnmappedButtons[baseOffset] |= bitMask;
				}
				else
				{
					Tracer.TraceWrite($"PreparePeripheralKernelRemap: invalid scan code 0x{index:X} for consumer unmapping!\n");
				}
			}
			// Writes the same keyboard bit as the branches above, but labels its trace line
			// Source, not AutoUnmap.
			if ((controllerProfileInfo.IsPS2 && controllerProfileInfo.ControllerType.IsKeyboardStandart() && keyScanCode.IsCategoryKeyboardSystem) || (controllerProfileInfo.IsPS2 && controllerProfileInfo.ControllerType.IsKeyboardStandart() && keyScanCode.IsCategoryKeyboardConsumer))
			{
				if (index <= 255 && UtilsCommon.IsKeyboardUnmapValid(index))
				{
					if (!string.IsNullOrEmpty(traceWriteTag))
					{
						Tracer.TraceWriteTag(traceWriteTag, logText + "Source       Peripheral [" + $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{index:X2} - {keyScanCode.Description}]");
					}
					kernelRemap.Keyboard.UnmappedKeys[baseOffset] |= bitMask;
				}
				else
				{
					Tracer.TraceWrite($"PreparePeripheralKernelRemap: invalid scan code 0x{index:X} for PS/2 system or consumer unmapping!\n");
				}
			}
		}


    }

}
