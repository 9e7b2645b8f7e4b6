using System;
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.Mask;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Builds the press/release wait template for one physical gamepad button, or returns null
        /// when the button has no valid index for this controller type. The two var bytes name the
        /// macro variables holding current and previous state; RemapPaddlesOnPhysical passes 0x32
        /// and 0x33. With a gamepad-family condition the result is the 30-byte condition part, a
        /// 10-byte button block, the 17-byte release block and one zero byte, 58 bytes in all.
        /// </summary>
        private static byte[] MapOnRealGamepadDigitalButtonPressTemplateWithMask(MaskItemCondition maskItemCondition, ControllerTypeEnum controllerType, byte controllerIndex, byte currentRemapButtonVar, byte prevRemapButtonVar)
        {
            if (!IsGamepadButtonIndexValid(maskItemCondition.GamepadButton, controllerType, false, false))
            {
                return null;
            }

            // Each controller owns one bit: index 3 gives 0x0008, written in the blocks below as
            // low byte 8 and high byte 0.
            var controllerIndexBitmask = (ushort)(1 << controllerIndex);
            var macroBlocks = new List<byte[]>();

            // Fixed 25-byte body; the header below reads its Length, so the two stay in step when
            // bytes are added or removed here.
            var waitForPressBlock = new byte[] { 0x96, 0x20, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0xaa, prevRemapButtonVar, 0x20, 0x00, 0x03, 0x00, 0xf8, 0x20, prevRemapButtonVar, 0xaa, currentRemapButtonVar, 0x20, 0x00, 0x03, 0x00, 0xf7, 0x20, currentRemapButtonVar, 0xb6, prevRemapButtonVar, currentRemapButtonVar };

            // The 5-byte header carries both variables and the body length as a little-endian
            // 16-bit value (25 gives 0x19, 0x00).
            var conditionBlocks = new List<byte[]>
            {
                new byte[] { 0xbd, currentRemapButtonVar, prevRemapButtonVar, (byte)(waitForPressBlock.Length % 256), (byte)(waitForPressBlock.Length / 256) },
                waitForPressBlock,
            };

            // Header and body flattened into one 30-byte array.
            var conditionBytesArray = conditionBlocks.SelectMany(x => x).ToArray();

            // 17 bytes long; its Length feeds the offset written into the button block below.
            var releaseBlock = new byte[] { 0xaa, prevRemapButtonVar, 0x20, 0x00, 0x0b, 0x00, 0x96, 0x20, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0xf8, 0x20, prevRemapButtonVar, 0x96, prevRemapButtonVar, 0x20, 0x00 };

            macroBlocks.Add(conditionBytesArray);

            if (IsGamepadButtonIndexValid(maskItemCondition.GamepadButton, controllerType, false, false))
            {
                // Stays -1 unless the condition's controller family is a gamepad; in that case
                // only the condition part is returned and no button or release blocks follow.
                var buttonIndex = -1;
                if (XBEliteWPF.Utils.Extensions.ControllerFamilyExtensions.IsGamepad(maskItemCondition.ControllerFamily) && IsGamepadButtonIndexValid(maskItemCondition.GamepadButton, controllerType, false, false))
                {
                    // The cast to byte keeps the stored value within 0–255, so it cannot equal -1
                    // after this assignment.
                    buttonIndex = (byte)GetGamepadButtonIndex(maskItemCondition.GamepadButton, controllerType, false, false, false);
                }

                if (buttonIndex != -1)
                {
                    // Offset is the release block length plus 3 plus 1: 17 + 3 + 1 = 21, stored as
                    // low byte 0x15 and high byte 0x00.
                    var offset = releaseBlock.Length + 3 + 1;
                    byte offsetLowByte = (byte)(offset & 0xFF);
                    byte offsetHighByte = (byte)((offset >> 8) & 0xFF);

                    // Button block: controller bitmask, button index and the 16-bit offset
                    // computed above, all little-endian.
                    macroBlocks.Add(new byte[] { 0x1e, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), (byte)buttonIndex, 0x00, offsetLowByte, offsetHighByte, 0x14, 0x14, 0x00 });
                    macroBlocks.Add(releaseBlock);
                    // A single zero byte ends the template.
                    macroBlocks.Add(new byte[1]);
                }
            }

            return macroBlocks.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Remap P1-P4 paddles of a physical gamepad to its other buttons.
        /// </summary>
        private static bool RemapPaddlesOnPhysical(int layerTotal, ref JALRALIA_KERNEL_REMAP[,] remap, ref REWASD_CONTROLLER_PROFILE controllerProfile, ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons, MainXBBindingCollection bindingCollection, ref uint macroCounter, ref List<byte[]> slotMacroList, ControllerTypeEnum controllerType, byte controllerIndex, ref uint currentMacroIndex, ref uint totalMacroSizeError)
        {
            // Controller bits live in a 16-bit mask; indices 15 and up are rejected before any
            // remap entry is touched.
            if (controllerIndex >= 15)
            {
                return false;
            }

            // Declared outside the paddle loop and reassigned only for controllers with a Sony
            // touchpad, so for other types it stays false throughout.
            var isTouchpad1TouchClickRequired = false;
            var controllerIndexBitmask = (ushort)(1 << controllerIndex);

            // Remapping on gamepad
            for (var gamepadButtonIndex = (int)JALRALIA_GAMEPAD_BUTTON.JALRALIA_GAMEPAD_BUTTON_P1; gamepadButtonIndex <= (int)JALRALIA_GAMEPAD_BUTTON.JALRALIA_GAMEPAD_BUTTON_P4; gamepadButtonIndex++)
            {
                // Paddles the controller type does not describe are skipped and get no macro.
                var sourceGamepadButtonDescription = XBUtils.GetGamepadButton((JALRALIA_GAMEPAD_BUTTON)gamepadButtonIndex, controllerType, false, false, 0ul);
                if (sourceGamepadButtonDescription == null)
                {
                    continue;
                }

                var isAnyPaddleRemapped = false;
                byte[] remappedMacroBytesArrByteArray = null;

                byte bitmask0010 = 0x20;

                // The first 4-byte block is measured alone, so its size (4) marks where the
                // closing backward jump lands; the second block is added after the measurement and
                // so lies inside the loop.
                var remappedMacroBytesArray = new List<byte[]>
                {
                    new byte[] { 0x96, 0x33, bitmask0010, 0x00 },
                };

                var prevBlocksSize = remappedMacroBytesArray.SelectMany(x => x).ToArray().Length;

                remappedMacroBytesArray.Add(new byte[] { 0x96, 0x32, bitmask0010, 0x00 });

                // Layer 0 is the main binding collection; layer n reads shift collection n-1.
                for (var layerIndex = 0; layerIndex < layerTotal; ++layerIndex)
                {
                    if (XBEliteWPF.Utils.Extensions.ControllerTypeExtensions.IsGamepadWithSonyTouchpad(controllerType))
                    {
                        // Recomputed for every layer; a missing value counts as false.
                        isTouchpad1TouchClickRequired = (layerIndex == 0) ? bindingCollection.Touchpad1DirectionalGroup.TouchpadZoneClickRequired.GetValueOrDefault() : bindingCollection.ShiftXBBindingCollections[layerIndex - 1].Touchpad1DirectionalGroup.TouchpadZoneClickRequired.GetValueOrDefault();
                    }

                    // Remap entries store the target button plus one, so 0 means unmapped and
                    // values above 35 are ignored. Example: a stored 5 selects button enum value
                    // 4.
                    if (remap[controllerIndex, layerIndex].Gamepad.Buttons[gamepadButtonIndex] <= 0 || remap[controllerIndex, layerIndex].Gamepad.Buttons[gamepadButtonIndex] > 35)
                    {
                        continue;
                    }

                    var remapButton = (JALRALIA_GAMEPAD_BUTTON)(remap[controllerIndex, layerIndex].Gamepad.Buttons[gamepadButtonIndex] - 1);

                    // A paddle mapped onto another paddle is left to the remap table.
                    if (remapButton is >= JALRALIA_GAMEPAD_BUTTON.JALRALIA_GAMEPAD_BUTTON_P1 and <= JALRALIA_GAMEPAD_BUTTON.JALRALIA_GAMEPAD_BUTTON_P4)
                    {
                        continue;
                    }

                    var remapButtonGamepadButtonDescription = XBUtils.GetGamepadButton(remapButton, controllerType, false, false, 0ul);
                    if (remapButtonGamepadButtonDescription == null)
                    {
                        continue;
                    }

                    // Only targets with a valid virtual digital button are moved into the macro;
                    // other targets keep their entry in the remap table.
                    if (IsVirtualGamepadDigitalButtonValid(remapButtonGamepadButtonDescription.Button, 1u))
                    {
                        isAnyPaddleRemapped = true;

                        // Zeroing removes this paddle's table remap for this layer. The write goes
                        // through the shared ref array and stays even if the method later returns
                        // false.
                        remap[controllerIndex, layerIndex].Gamepad.Buttons[gamepadButtonIndex] = 0;
                        SetRemapFlagButtons(ref remap[controllerIndex, layerIndex].Gamepad.Flags);

                        // The per-layer body stores the target's virtual button in variable 0x32.
                        var remapButtonVirtual = GetVirtualGamepadDigitalButton(remapButtonGamepadButtonDescription.Button, 1u);
                        var remappedBlocksRemappedMacroBytesArray = new List<byte[]>
                        {
                            new byte[] { 0x96, 0x32, remapButtonVirtual, 0x00 },
                        };

                        if (isTouchpad1TouchClickRequired)
                        {
                            // Appended only when a touchpad click is required, this 14-byte block
                            // makes the body 18 bytes instead of 4.
                            remappedBlocksRemappedMacroBytesArray.Add(new byte[] { 0x1f, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0x0b, 0x00, 0x03, 0x00, 0x06, 0x04, 0x00, 0x96, 0x32, bitmask0010, 0x00 });
                        }

                        var remappedMacroArray = remappedBlocksRemappedMacroBytesArray.SelectMany(x => x).ToArray();

                        // Layer header: carries the layer index and the body length as
                        // little-endian 16 bits, so an 18-byte body writes 0x12, 0x00.
                        remappedMacroBytesArray.Add(new byte[] { 0xd0, 0x01, (byte)layerIndex, 0x03, 0x00, 0x06, (byte)(remappedMacroArray.Length % 256), (byte)(remappedMacroArray.Length / 256) });

                        remappedMacroBytesArray.Add(remappedMacroArray);
                    }
                }

                // When no layer was remapped, no macro bytes are built and the allocation step
                // below is skipped for this paddle.
                if (isAnyPaddleRemapped)
                {
                    var condition1 = new MaskItemCondition(sourceGamepadButtonDescription.Button)
                    {
                        ControllerFamily = ControllerFamily.Gamepad
                    };

                    // Appends the press/release template watching the physical paddle, with 0x32
                    // as the current variable and 0x33 as the previous one.
                    remappedMacroBytesArray.Add(MapOnRealGamepadDigitalButtonPressTemplateWithMask(condition1, controllerType, controllerIndex, 0x32, 0x33));

                    remappedMacroBytesArray.Add(new byte[] { 0x14, 0x02, 0x00 });

                    // Total size of every block so far, taken before the final 3-byte jump block
                    // is added.
                    var remappedMacroSize = XBUtils.GetListRangeElementsTotalSize(ref remappedMacroBytesArray, 0, remappedMacroBytesArray.Count);
                    // Backward offset measured from the end of the jump block to the end of the
                    // first block. Example: 70 bytes so far gives 4 - (70 + 3) = -69, stored in
                    // two's complement as 0xBB, 0xFF.
                    int offsetBlock2 = prevBlocksSize - (remappedMacroSize + 3);

                    byte offsetBlock2LowByte = (byte)(offsetBlock2 & 0xFF);
                    byte offsetBlock2HighByte = (byte)((offsetBlock2 >> 8) & 0xFF);

                    remappedMacroBytesArray.Add(new byte[] { 0x06, offsetBlock2LowByte, offsetBlock2HighByte });

                    remappedMacroBytesArrByteArray = remappedMacroBytesArray.SelectMany(x => x).ToArray();
                }

                // Rebuilt for each paddle; the bitmask bytes tie it to this controller.
                var remappedVirtualGlobalButtonMacroBytesArray = new byte[] { 0x02, 0x96, bitmask0010, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0xaa, 0x33, bitmask0010, 0x00, 0x03, 0x00, 0xf8, bitmask0010, 0x33, 0xbd, 0x33, 0x32, 0x09, 0x00, 0xaa, 0x32, bitmask0010, 0x00, 0x03, 0x00, 0xf8, bitmask0010, 0x32, 0x00 };

                // Requires both built macro bytes and a valid physical index for the paddle.
                if (remappedMacroBytesArrByteArray != null && remappedMacroBytesArrByteArray.Length > 0 && IsGamepadButtonIndexValid(sourceGamepadButtonDescription.Button, controllerType, false, false))
                {
                    // Allocation advances currentVirtualGlobalButtonIndex by ref. A null result
                    // aborts the whole method, leaving later paddles unprocessed.
                    var virtualGlobalButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, new AssociatedControllerButtonCompiler(sourceGamepadButtonDescription.Button), (byte)30, false);

                    if (virtualGlobalButton == null)
                    {
                        var controllerStringCondition = "Source    -> Gamepad [" + controllerType.GetLetter() + " " + controllerIndex +
                                                  ": " + GetGamepadButtonDescriptionForTrace(sourceGamepadButtonDescription.Button, controllerType, false) + "]  ";

                        JalraLia.NET.Common.Utils.Tracer.TraceWrite("RemapPaddlesOnPhysical: GetVirtualGlobalButton failed. LayerConvertToVirtual. " + controllerStringCondition, false);
                        return false;
                    }

                    var virtualGlobalDigitalButton = new VirtualGlobalButton(virtualGlobalButton);
                    // Action indices are one-based: virtual global button index 0 gives action 1.
                    var actionIndex = (ushort)(virtualGlobalDigitalButton.GetVirtualGlobalButtonIndex() + 1u);

                    // Adds the paddle macro and the global-button macro to the slot list; a false
                    // result is traced as a macro size error and aborts the method.
                    if (!AddHwMacrosToList(ref controllerProfile, ref macroCounter, 0, ref remappedMacroBytesArrByteArray, ref remappedVirtualGlobalButtonMacroBytesArray, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, actionIndex, 0, 0, 0, 0, 0, 0, 0, 202, 0, 0, 0u, false, "skip"))
                    {
                        JalraLia.NET.Common.Utils.Tracer.TraceWrite("CompileConfigToControllerProfileSlot: TotalMacroSizeError!", false);
                        return false;
                    }
                }
            }

            // True once all four paddles are processed, including when none was remapped.
            return true;
        }

        /// <summary>
        /// Sets bit i for each controller at position i whose type passes IsXboxEliteOrOne,
        /// scanning at most 15 entries; null or empty input gives 0. Example: matching,
        /// non-matching, matching gives 0b101 = 5.
        /// </summary>
        private static ushort GetAllXboxEliteOrOneGamepadsBitmask(ControllerTypeEnum[] controllerTypes)
        {
            ushort xboxEliteOrOneGamepadsBitmask = 0;
            if (controllerTypes == null || controllerTypes.Length == 0)
            {
                return xboxEliteOrOneGamepadsBitmask;
            }

            // Position counter; it counts every entry, not only matching ones.
            var controllerIndex = 0;
            foreach (var controllerType in controllerTypes)
            {
                if (controllerIndex >= 15)
                {
                    break;
                }

                if (controllerType.IsXboxEliteOrOne())
                {
                    xboxEliteOrOneGamepadsBitmask |= (ushort)(1 << controllerIndex);
                }

                controllerIndex++;
            }

            return xboxEliteOrOneGamepadsBitmask;
        }

        /// <summary>
        /// Produces per-layer virtual stick and gyro limits for one button, with index 0 for the
        /// main layer and index n for shift n. Starts from 32768 for stick max, 50 for gyro max, 1
        /// for gyro initial and 300 for the gyro X multiplier; shift settings equal to these values
        /// count as unset below. A null collection returns the initialized data unchanged.
        /// </summary>
        private static XBEliteWPF.Infrastructure.MaxDeflectionData GamepadGenerateMaxDeflections(int layerTotal, MainXBBindingCollection bindingCollection, GamepadButton gamepadButton, byte currentShift = 0)
        {
            XBEliteWPF.Infrastructure.MaxDeflectionData maxDeflection = default;
            maxDeflection.InitMaxDeflectionData(layerTotal, 32768, 50, 1, 300);

            if (bindingCollection == null)
            {
                return maxDeflection;
            }

            var xbBinding = bindingCollection.TryGetValue(gamepadButton);
            // Main-layer settings apply only when the button's main binding has a virtual mapping.
            if (xbBinding != null && xbBinding.IsAnyActivatorVirtualMappingPresent)
            {
                if (bindingCollection.VirtualDeviceSettings?.VirtualLeftStick?.MaxDeflection != null)
                {
                    maxDeflection.VirtualLeftStickMaxDeflection[0] = (ushort)bindingCollection.VirtualDeviceSettings.VirtualLeftStick.MaxDeflection;
                }

                if (bindingCollection.VirtualDeviceSettings?.VirtualRightStick?.MaxDeflection != null)
                {
                    maxDeflection.VirtualRightStickMaxDeflection[0] = (ushort)bindingCollection.VirtualDeviceSettings.VirtualRightStick.MaxDeflection;
                }

                if (bindingCollection.VirtualDeviceSettings?.VirtualGyro?.MaxDeflection != null)
                {
                    maxDeflection.VirtualGyroMaxDeflection[0] = (ushort)bindingCollection.VirtualDeviceSettings.VirtualGyro.MaxDeflection;
                }

                if (bindingCollection.VirtualDeviceSettings?.VirtualGyro?.InitialDeflection != null)
                {
                    maxDeflection.VirtualGyroInitialDeflection[0] = (ushort)bindingCollection.VirtualDeviceSettings.VirtualGyro.InitialDeflection;
                }

                if (bindingCollection.VirtualDeviceSettings?.VirtualGyro?.MultiplierX != null)
                {
                    maxDeflection.VirtualGyroMultiplierX[0] = (ushort)bindingCollection.VirtualDeviceSettings.VirtualGyro.MultiplierX;
                }
            }

            for (var layerIndex = 1/*shifts*/; layerIndex < layerTotal; ++layerIndex)
            {
                // Each shift starts from the current index-0 values, which an earlier shift may
                // already have overwritten in the currentShift case below.
                var leftStickMaxDeflectionMin = maxDeflection.VirtualLeftStickMaxDeflection[0];
                var rightStickMaxDeflectionMin = maxDeflection.VirtualRightStickMaxDeflection[0];
                var gyroMaxDeflectionMin = maxDeflection.VirtualGyroMaxDeflection[0];
                var gyroInitialDeflectionMin = maxDeflection.VirtualGyroInitialDeflection[0];
                var gyroMultiplierXMin = maxDeflection.VirtualGyroMultiplierX[0];

                var shiftXBBinding = bindingCollection.ShiftXBBindingCollections[layerIndex - 1].TryGetValue(gamepadButton);
                // Applies only when a main binding exists. A shift without its own virtual mapping
                // takes each setting that differs from its default and keeps main values for the
                // rest. Example: main left stick 20000 with shift left stick 32768 keeps 20000;
                // shift 25000 gives 25000.
                if (xbBinding != null)
                {
                    if ((shiftXBBinding == null || !shiftXBBinding.IsAnyActivatorVirtualMappingPresent) && bindingCollection.ShiftXBBindingCollections[layerIndex - 1].VirtualDeviceSettings != null)
                    {
                        // A layer without VirtualDeviceSettings keeps the main-layer values.
                        if (bindingCollection.ShiftXBBindingCollections[layerIndex - 1].VirtualDeviceSettings?.VirtualLeftStick.MaxDeflection != 32768u)
                        {
                            leftStickMaxDeflectionMin = (ushort)bindingCollection.ShiftXBBindingCollections[layerIndex - 1].VirtualDeviceSettings.VirtualLeftStick.MaxDeflection;
                        }
                        if (bindingCollection.ShiftXBBindingCollections[layerIndex - 1].VirtualDeviceSettings?.VirtualRightStick.MaxDeflection != 32768u)
                        {
                            rightStickMaxDeflectionMin = (ushort)bindingCollection.ShiftXBBindingCollections[layerIndex - 1].VirtualDeviceSettings.VirtualRightStick.MaxDeflection;
                        }
                        if (bindingCollection.ShiftXBBindingCollections[layerIndex - 1].VirtualDeviceSettings?.VirtualGyro.MaxDeflection != 50u)
                        {
                            gyroMaxDeflectionMin = (ushort)bindingCollection.ShiftXBBindingCollections[layerIndex - 1].VirtualDeviceSettings.VirtualGyro.MaxDeflection;
                        }
                        if (bindingCollection.ShiftXBBindingCollections[layerIndex - 1].VirtualDeviceSettings?.VirtualGyro.InitialDeflection != 1u)
                        {
                            gyroInitialDeflectionMin = (ushort)bindingCollection.ShiftXBBindingCollections[layerIndex - 1].VirtualDeviceSettings.VirtualGyro.InitialDeflection;
                        }
                        if (bindingCollection.ShiftXBBindingCollections[layerIndex - 1].VirtualDeviceSettings?.VirtualGyro.MultiplierX != 300u)
                        {
                            gyroMultiplierXMin = (ushort)bindingCollection.ShiftXBBindingCollections[layerIndex - 1].VirtualDeviceSettings.VirtualGyro.MultiplierX;
                        }
                    }
                }

                // A shift whose binding has its own virtual mapping takes all five values from its
                // settings, defaults included.
                if (shiftXBBinding != null && shiftXBBinding.IsAnyActivatorVirtualMappingPresent)
                {
                    leftStickMaxDeflectionMin = (ushort)bindingCollection.ShiftXBBindingCollections[layerIndex - 1].VirtualDeviceSettings.VirtualLeftStick.MaxDeflection;
                    rightStickMaxDeflectionMin = (ushort)bindingCollection.ShiftXBBindingCollections[layerIndex - 1].VirtualDeviceSettings.VirtualRightStick.MaxDeflection;
                    gyroMaxDeflectionMin = (ushort)bindingCollection.ShiftXBBindingCollections[layerIndex - 1].VirtualDeviceSettings.VirtualGyro.MaxDeflection;
                    gyroInitialDeflectionMin = (ushort)bindingCollection.ShiftXBBindingCollections[layerIndex - 1].VirtualDeviceSettings.VirtualGyro.InitialDeflection;
                    gyroMultiplierXMin = (ushort)bindingCollection.ShiftXBBindingCollections[layerIndex - 1].VirtualDeviceSettings.VirtualGyro.MultiplierX;

                    // When compiling for a shift whose main binding has no virtual mapping, the
                    // shift values also replace index 0, and later shifts start from them.
                    if (currentShift > 0)
                    {
                        if (xbBinding == null || !xbBinding.IsAnyActivatorVirtualMappingPresent)
                        {
                            maxDeflection.VirtualLeftStickMaxDeflection[0] = leftStickMaxDeflectionMin;
                            maxDeflection.VirtualRightStickMaxDeflection[0] = rightStickMaxDeflectionMin;
                            maxDeflection.VirtualGyroMaxDeflection[0] = gyroMaxDeflectionMin;
                            maxDeflection.VirtualGyroInitialDeflection[0] = gyroInitialDeflectionMin;
                            maxDeflection.VirtualGyroMultiplierX[0] = gyroMultiplierXMin;
                        }
                    }
                }

                // The chosen values are stored in this layer's slot.
                maxDeflection.VirtualLeftStickMaxDeflection[layerIndex] = leftStickMaxDeflectionMin;
                maxDeflection.VirtualRightStickMaxDeflection[layerIndex] = rightStickMaxDeflectionMin;
                maxDeflection.VirtualGyroMaxDeflection[layerIndex] = gyroMaxDeflectionMin;
                maxDeflection.VirtualGyroInitialDeflection[layerIndex] = gyroInitialDeflectionMin;
                maxDeflection.VirtualGyroMultiplierX[layerIndex] = gyroMultiplierXMin;
            }

            return maxDeflection;
        }

        /// <summary>
        /// Overwrites the caller's values only when the group does not use the global setting and
        /// its value, truncated to a byte, differs from the global one and lies in 1–100; otherwise
        /// the refs keep what the caller passed. X and Y are checked independently. Example: global
        /// 50 with group 70 gives 70; group 0 or 120 leaves the value unchanged.
        /// </summary>
        private static void GetDirectionalGroupMouseSensitivity(byte globalMouseSensitivity, BaseDirectionalAnalogGroup directionalGroup, ref byte mouseSensitivity, ref byte mouseSensitivityY)
        {
            if (!directionalGroup.IsUseGlobalMouseSensitivity)
            {
                if ((byte)directionalGroup.MouseSensitivity != globalMouseSensitivity && (byte)directionalGroup.MouseSensitivity > 0 && (byte)directionalGroup.MouseSensitivity <= 100)
                {
                    mouseSensitivity = (byte)directionalGroup.MouseSensitivity;
                }

                if ((byte)directionalGroup.MouseSensitivityY != globalMouseSensitivity && (byte)directionalGroup.MouseSensitivityY > 0 && (byte)directionalGroup.MouseSensitivityY <= 100)
                {
                    mouseSensitivityY = (byte)directionalGroup.MouseSensitivityY;
                }
            }
        }

        /// <summary>
        /// Resets the curve to the defaults for the group kind and copies a non-default sensitivity
        /// over it when the controller type and license allow it. The result is then converted into
        /// compiler points. A blocked sensitivity leaves the default curve and sets
        /// needAdvancedMappingFeature; the flag is never cleared here, so it accumulates across
        /// calls.
        /// </summary>
        private static List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> PrepareDirectionalGroupDeflection(ControllerTypeEnum controllerType, BaseDirectionalAnalogGroup directionalGroup,
            ref JALRALIA_GAMEPAD_STICK_DEFLECTION deflection, LicenseData licenseData, ref bool needAdvancedMappingFeature, bool applyDeadzone = true, bool yDeadzone = false)
        {
            var setDelta = false;

            if (directionalGroup.IsGyroTiltGroup)
            {
                XBUtils.SetGyroCurveDeflectionDefault(ref deflection);
            }

            // The trackpad-or-stick default runs after the gyro call for every group.
            if (directionalGroup.IsAnyTrackPadGroup)
            {
                XBUtils.SetPhysicalTrackPadCurveDeflectionDefault(ref deflection);
            }
            else
            {
                XBUtils.SetStickCurveDeflectionDefault(ref deflection);
            }

            if (directionalGroup.Sensitivity != null && !directionalGroup.IsSensitivityDefault())
            {
                setDelta = true;
            }

            if (setDelta)
            {
                if (directionalGroup.IsSensitivityAllowedForController(controllerType, licenseData.IsAdvancedMappingFeatureUnlocked))
                {
                    XBUtils.CopyStickDeflectionFromBinding(directionalGroup.Sensitivity, ref deflection);
                }
                else
                {
                    needAdvancedMappingFeature = true;
                }
            }

            // The deadzone low value comes from YLow when yDeadzone is set, otherwise from XLow.
            return PrepareDeflectionPointsForCompiler(ref deflection, applyDeadzone, yDeadzone ? directionalGroup.YLow : directionalGroup.XLow);
        }

        /// <summary>
        /// The shift group's sensitivity is used when it is non-default or inheritance from the
        /// main group is off; otherwise the main group's non-default sensitivity is used; if
        /// neither applies, the default curve stays. Example: inheritFromMain true, default shift
        /// and custom main give the main curve.
        /// </summary>
        private static List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> PrepareDirectionalGroupDeflectionShift(ControllerTypeEnum controllerType,
            BaseDirectionalAnalogGroup shiftDirectionalGroup, BaseDirectionalAnalogGroup mainDirectionalGroup, ref JALRALIA_GAMEPAD_STICK_DEFLECTION deflection,
            LicenseData licenseData, ref bool needAdvancedMappingFeature, bool applyDeadzone = true, bool yDeadzone = false, bool inheritFromMain = false)
        {
            var setMainSensitivity = false;
            var setShiftSensitivity = false;

            if (shiftDirectionalGroup.IsGyroTiltGroup)
            {
                XBUtils.SetGyroCurveDeflectionDefault(ref deflection);
            }

            if (shiftDirectionalGroup.IsAnyTrackPadGroup)
            {
                XBUtils.SetPhysicalTrackPadCurveDeflectionDefault(ref deflection);
            }
            else
            {
                XBUtils.SetStickCurveDeflectionDefault(ref deflection);
            }

            if (mainDirectionalGroup.Sensitivity != null && !mainDirectionalGroup.IsSensitivityDefault())
            {
                setMainSensitivity = true;
            }

            if (shiftDirectionalGroup.Sensitivity != null && !shiftDirectionalGroup.IsSensitivityDefault())
            {
                setShiftSensitivity = true;
            }

            // With inheritFromMain false this branch runs even when the shift sensitivity is null
            // or default.
            if (setShiftSensitivity || !inheritFromMain)
            {
                if (shiftDirectionalGroup.IsSensitivityAllowedForController(controllerType, licenseData.IsAdvancedMappingFeatureUnlocked))
                {
                    XBUtils.CopyStickDeflectionFromBinding(shiftDirectionalGroup.Sensitivity, ref deflection);
                }
                else
                {
                    needAdvancedMappingFeature = true;
                }
            }
            else if (setMainSensitivity)
            {
                if (mainDirectionalGroup.IsSensitivityAllowedForController(controllerType, licenseData.IsAdvancedMappingFeatureUnlocked))
                {
                    XBUtils.CopyStickDeflectionFromBinding(mainDirectionalGroup.Sensitivity, ref deflection);
                }
                else
                {
                    needAdvancedMappingFeature = true;
                }
            }

            // The deadzone always comes from the main group, even for the shift curve.
            return PrepareDeflectionPointsForCompiler(ref deflection, applyDeadzone, yDeadzone ? mainDirectionalGroup.YLow : mainDirectionalGroup.XLow);
        }

        /// <summary>
        /// A button counts as valid when it has a physical index for the controller type or is a
        /// valid virtual global analog value.
        /// </summary>
        public static bool IsGamepadButtonValid(GamepadButton button, ControllerTypeEnum controllerType, bool isTiltMode)
        {
            return IsGamepadButtonIndexValid(button, controllerType, isTiltMode, false) || IsVirtualGlobalAnalogEnumValid(button, isTiltMode);
        }

        /// <summary>
        /// Emits trigger effect bytes for the main layer of DualSense controllers. Other controller
        /// types get null, while a DualSense with nothing to emit gets an empty array. Reset blocks
        /// come first, left before right, followed by effect blocks.
        /// </summary>
        private static byte[] CompileAdaptiveTriggerSettings(byte controllerIndex, ControllerTypeEnum controllerType, MainXBBindingCollection bindingCollection, bool skipLeftTrigger = false, bool skipRightTrigger = false)
        {

            if (!XBEliteWPF.Utils.Extensions.ControllerTypeExtensions.IsAnySonyDualSense(controllerType))
            {
                return null;
            }

            var macroBytesArray = new List<byte[]>();

            // When the main layer has no left trigger settings but some shift layer has, a left
            // trigger reset is emitted instead of effects; the right trigger below follows the
            // same rule.
            if (!skipLeftTrigger && !bindingCollection.IsMainAdaptiveLeftTriggerSettingsPresent() && bindingCollection.IsAnyShiftAdaptiveLeftTriggerSettingsPresent())
            {
                macroBytesArray.Add(CompileSonyDualSenseAdaptiveTriggerResetEffects(controllerIndex, Stick.Left));
            }

            if (!skipRightTrigger && !bindingCollection.IsMainAdaptiveRightTriggerSettingsPresent() && bindingCollection.IsAnyShiftAdaptiveRightTriggerSettingsPresent())
            {
                macroBytesArray.Add(CompileSonyDualSenseAdaptiveTriggerResetEffects(controllerIndex, Stick.Right));
            }

            if (!skipLeftTrigger && bindingCollection.IsMainAdaptiveLeftTriggerSettingsPresent())
            {
                var leftTriggerEffectsMacroBytesArray = CompileSonyDualSenseAdaptiveTriggerEffects(controllerIndex, Stick.Left, bindingCollection.AdaptiveLeftTriggerSettings);

                // Null effect blocks are skipped.
                if (leftTriggerEffectsMacroBytesArray != null)
                {
                    macroBytesArray.Add(leftTriggerEffectsMacroBytesArray);
                }
            }

            if (!skipRightTrigger && bindingCollection.IsMainAdaptiveRightTriggerSettingsPresent())
            {
                var rightTriggerEffectsMacroBytesArray = CompileSonyDualSenseAdaptiveTriggerEffects(controllerIndex, Stick.Right, bindingCollection.AdaptiveRightTriggerSettings);

                if (rightTriggerEffectsMacroBytesArray != null)
                {
                    macroBytesArray.Add(rightTriggerEffectsMacroBytesArray);
                }
            }

            return macroBytesArray.SelectMany(x => x).ToArray();
        }
    }
}
