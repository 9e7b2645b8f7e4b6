/*
 * Builds byte-coded macro programs that split an analog input into low, medium and high zones,
 * each tied to a virtual global button. CompileGamepadAnalogSingleAxis maps an axis to its analog
 * channel and three zone buttons, and requests those buttons plus the axis's own button through a
 * running index shared by reference. It then chains threshold entries, an axis read, fixed blocks,
 * length-patched headers and one 19-byte block per button from CompileSingleAxisZones.
 * CompileSteamDeckTrackpadPressureZonesVirtualGlobalButtonManager runs it for both trackpad
 * pressures, closes the result with an analog-control step and a backward jump, and hands the
 * bytes to AddCustomMacrosToList. Trigger axes can also register their axis button for radial
 * menus.
 */
using BelsaZo;
using JalraLia.NET.Common.Utils;
using reWASDCommon.Infrastructure;
using reWASDCommon.Infrastructure.Enums;
using System.Collections.Generic;
using System;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using System.Linq;
using XBEliteWPF.Infrastructure;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Compiles both trackpad pressure axes into one repeating macro and registers it with the
        /// profile. Returns false only when AddCustomMacrosToList returns false; the ref counters,
        /// button sets and slot list are advanced through the calls made here.
        /// </summary>
        private static bool CompileSteamDeckTrackpadPressureZonesVirtualGlobalButtonManager(ref uint currentVirtualGlobalButtonIndex, MainXBBindingCollection bindingCollection, ref VirtualGlobalButtons virtualGlobalButtons, ref RadialMenuVirtualGlobalButtons radialMenuVirtualGlobalButtons, ControllerTypeEnum controllerType, ushort controllerIndexBitmask, ref REWASD_CONTROLLER_PROFILE controllerProfile, LicenseData licenseData, ref uint macroCounter, int modeIndex, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex)
        {
            // Trackpad 1 is compiled before trackpad 2, so its button requests use the shared
            // index first. Each zone setting is multiplied by 32678 before dividing by 255, then
            // truncated to ushort: a Low of 128 gives 128 * 32678 / 255 = 16403, and 255 gives
            // 32678.
            List<byte[]> lByteArrays = new List<byte[]>
            {
                CompileGamepadAnalogSingleAxis(ref currentVirtualGlobalButtonIndex, bindingCollection, VirtualGlobalAnalogButtonEnum.TrackPad1Pressure, (ushort)(bindingCollection.SteamDeckTrackpad1Pressure.Low * 32678 / 255), (ushort)(bindingCollection.SteamDeckTrackpad1Pressure.Med * 32678 / 255), (ushort)(bindingCollection.SteamDeckTrackpad1Pressure.High * 32678 / 255),
                ref virtualGlobalButtons, ref radialMenuVirtualGlobalButtons, licenseData, controllerType, controllerIndexBitmask, modeIndex),
                CompileGamepadAnalogSingleAxis(ref currentVirtualGlobalButtonIndex, bindingCollection, VirtualGlobalAnalogButtonEnum.TrackPad2Pressure, (ushort)(bindingCollection.SteamDeckTrackpad2Pressure.Low * 32678 / 255), (ushort)(bindingCollection.SteamDeckTrackpad2Pressure.Med  * 32678 / 255), (ushort)(bindingCollection.SteamDeckTrackpad2Pressure.High * 32678 / 255),
                ref virtualGlobalButtons, ref radialMenuVirtualGlobalButtons, licenseData, controllerType, controllerIndexBitmask, modeIndex)
            };


            // Added after both axis programs, so it sits inside the loop that the backward jump
            // closes.
            byte[] lAnalogControlDone = new byte[3] { (byte)ActionTypeEnum.ANALOG_CONTROL, 4, 0 };//always needed
            lByteArrays.Add(lAnalogControlDone);

            // Measured after the analog-control step and before the jump, so it counts every byte
            // the jump must go back over.
            int BufferSize = XBUtils.GetListRangeElementsTotalSize(ref lByteArrays, 0, lByteArrays.Count);
            // The offset is the negative of everything before the jump plus the jump's own three
            // bytes, so counted from just past the jump it lands on the first byte of the sequence
            // and the program repeats.
            int jumpAddress = 0 - (BufferSize   //everything above                                                                       
                                    + 3 //jump action                                                                                           
                                    );
            // Stored as a 16-bit two's-complement value, low byte first: for BufferSize 100 the
            // offset is -103, which is 0xFF99, giving 0x99 then 0xFF.
            byte lLowByte = (byte)(jumpAddress & 0xff);
            byte lHighByte = (byte)(jumpAddress >> 8 & 0xff);
            byte[] lJump = new byte[3] { (byte)ActionTypeEnum.JUMP, lLowByte, lHighByte };
            lByteArrays.Add(lJump);

            // Flattening keeps list order: trackpad 1, trackpad 2, analog-control step, jump.
            byte[] lUncondJumpRange = lByteArrays.SelectMany(x => x).ToArray();
            if (lUncondJumpRange.Length == 0)
            {
                return true;
            }


            byte[] sGroupList = new byte[1] { 0 };
            // The whole looping sequence goes in as one macro with a single zero group entry; the
            // ref counters, macro index and slot list come back carrying whatever this call
            // recorded.
            if (!AddCustomMacrosToList(ref controllerProfile,
                        ref macroCounter,
                        0,
                        ref lUncondJumpRange,
                        ref sGroupList,
                        ref slotMacroList,
                        ref currentMacroIndex,
                        ref totalMacroSizeError))
            {
                Tracer.TraceWrite("CompileSteamDeckTrackpadPressureZonesVirtualGlobalButtonManager: TotalMacroSizeError!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the byte program for one analog axis. Returns null when the controller is not a
        /// gamepad, when the axis has no case in the switch, or when any of the four virtual
        /// buttons is missing or invalid; the first two happen before any button is requested, so
        /// the shared index is untouched then.
        /// </summary>
        private static byte[] CompileGamepadAnalogSingleAxis(ref uint currentVirtualGlobalButtonIndex, MainXBBindingCollection bindingCollection, VirtualGlobalAnalogButtonEnum directionGlobalAnalogButtonType, ushort thresholdLow, ushort thresholdMed, ushort thresholdHigh, ref VirtualGlobalButtons virtualGlobalButtons, ref RadialMenuVirtualGlobalButtons radialMenuVirtualGlobalButtons, LicenseData licenseData, ControllerTypeEnum controllerType, ushort controllerIndexBitmask, int modeIndex)
        {
            List<byte[]> byteArrays = new List<byte[]>();

            if (!controllerType.IsGamepad())
            {
                Tracer.TraceWrite("CompileGamepadAnalogSingleAxis: invalid ControllerType");
                return null;
            }

            byte lGamepadAnalogTypeByte;
            VirtualGlobalAnalogButtonEnum lDirectionHighVirtualGlobalButtonType;
            VirtualGlobalAnalogButtonEnum lDirectionMedVirtualGlobalButtonType;
            VirtualGlobalAnalogButtonEnum lDirectionLowVirtualGlobalButtonType;
            byte lAnalogChannel;
            // Every case sets type byte 36 and differs only in the three zone buttons and the
            // channel. Triggers, Button1 to Button6 and the D-pad use channels 0 to 11 in that
            // order, while the two trackpad pressure cases use channels 4 and 7, the same as
            // Button3 and Button6. A new axis needs a case here and matching High, Med and Low
            // enum members.
            switch (directionGlobalAnalogButtonType)
            {
                case VirtualGlobalAnalogButtonEnum.LeftTrigger:
                    lGamepadAnalogTypeByte = 36;
                    lDirectionHighVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.LeftTriggerHigh;
                    lDirectionMedVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.LeftTriggerMed;
                    lDirectionLowVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.LeftTriggerLow;
                    lAnalogChannel = 0;
                    break;
                case VirtualGlobalAnalogButtonEnum.RightTrigger:
                    lGamepadAnalogTypeByte = 36;
                    lDirectionHighVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.RightTriggerHigh;
                    lDirectionMedVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.RightTriggerMed;
                    lDirectionLowVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.RightTriggerLow;
                    lAnalogChannel = 1;
                    break;
                case VirtualGlobalAnalogButtonEnum.Button1:
                    lGamepadAnalogTypeByte = 36;
                    lDirectionHighVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.Button1High;
                    lDirectionMedVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.Button1Med;
                    lDirectionLowVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.Button1Low;
                    lAnalogChannel = 2;
                    break;
                case VirtualGlobalAnalogButtonEnum.Button2:
                    lGamepadAnalogTypeByte = 36;
                    lDirectionHighVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.Button2High;
                    lDirectionMedVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.Button2Med;
                    lDirectionLowVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.Button2Low;
                    lAnalogChannel = 3;
                    break;
                case VirtualGlobalAnalogButtonEnum.Button3:
                    lGamepadAnalogTypeByte = 36;
                    lDirectionHighVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.Button3High;
                    lDirectionMedVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.Button3Med;
                    lDirectionLowVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.Button3Low;
                    lAnalogChannel = 4;
                    break;
                case VirtualGlobalAnalogButtonEnum.Button4:
                    lGamepadAnalogTypeByte = 36;
                    lDirectionHighVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.Button4High;
                    lDirectionMedVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.Button4Med;
                    lDirectionLowVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.Button4Low;
                    lAnalogChannel = 5;
                    break;
                case VirtualGlobalAnalogButtonEnum.Button5:
                    lGamepadAnalogTypeByte = 36;
                    lDirectionHighVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.Button5High;
                    lDirectionMedVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.Button5Med;
                    lDirectionLowVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.Button5Low;
                    lAnalogChannel = 6;
                    break;
                case VirtualGlobalAnalogButtonEnum.Button6:
                    lGamepadAnalogTypeByte = 36;
                    lDirectionHighVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.Button6High;
                    lDirectionMedVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.Button6Med;
                    lDirectionLowVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.Button6Low;
                    lAnalogChannel = 7;
                    break;
                case VirtualGlobalAnalogButtonEnum.DpadUp:
                    lGamepadAnalogTypeByte = 36;
                    lDirectionHighVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.DpadUpHigh;
                    lDirectionMedVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.DpadUpMed;
                    lDirectionLowVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.DpadUpLow;
                    lAnalogChannel = 8;
                    break;
                case VirtualGlobalAnalogButtonEnum.DpadDown:
                    lGamepadAnalogTypeByte = 36;
                    lDirectionHighVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.DpadDownHigh;
                    lDirectionMedVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.DpadDownMed;
                    lDirectionLowVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.DpadDownLow;
                    lAnalogChannel = 9;
                    break;
                case VirtualGlobalAnalogButtonEnum.DpadLeft:
                    lGamepadAnalogTypeByte = 36;
                    lDirectionHighVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.DpadLeftHigh;
                    lDirectionMedVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.DpadLeftMed;
                    lDirectionLowVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.DpadLeftLow;
                    lAnalogChannel = 10;
                    break;
                case VirtualGlobalAnalogButtonEnum.DpadRight:
                    lGamepadAnalogTypeByte = 36;
                    lDirectionHighVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.DpadRightHigh;
                    lDirectionMedVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.DpadRightMed;
                    lDirectionLowVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.DpadRightLow;
                    lAnalogChannel = 11;
                    break;
                case VirtualGlobalAnalogButtonEnum.TrackPad1Pressure:
                    lGamepadAnalogTypeByte = 36;
                    lDirectionHighVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.TrackPad1PressureHigh;
                    lDirectionMedVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.TrackPad1PressureMed;
                    lDirectionLowVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.TrackPad1PressureLow;
                    lAnalogChannel = 4;
                    break;
                case VirtualGlobalAnalogButtonEnum.TrackPad2Pressure:
                    lGamepadAnalogTypeByte = 36;
                    lDirectionHighVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.TrackPad2PressureHigh;
                    lDirectionMedVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.TrackPad2PressureMed;
                    lDirectionLowVirtualGlobalButtonType = VirtualGlobalAnalogButtonEnum.TrackPad2PressureLow;
                    lAnalogChannel = 7;
                    break;
                default:
                    Tracer.TraceWrite("CompileGamepadAnalogSingleAxis: invalid DirectionGlobalButtonType");
                    return null;
            }
            // Three four-byte entries in the fixed order low, medium, high. Each pairs 150 and a
            // distinct second byte (158, 159, 160) with a threshold written low byte first, so
            // 16403 (0x4013) becomes 0x13, 0x40.
            byte[] byteArray = new byte[12]                                                         
            {
                    150,
                    158,
                    (byte)(thresholdLow % 256),            
                    (byte)(thresholdLow / 256),          
                    150,
                    159,
                    (byte)(thresholdMed % 256),            
                    (byte)(thresholdMed / 256),            
                    150,
                    160,
                    (byte)(thresholdHigh % 256),
                    (byte)(thresholdHigh / 256),
            };
            byteArrays.Add(byteArray);


            // Requests run in the order axis, high, medium, low, each getting the running index by
            // reference, so any change one call makes is seen by the next call and by the caller.
            VirtualGlobalAnalogButton lDirectionVirtualGlobalButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, directionGlobalAnalogButtonType, (byte)modeIndex, true);
            VirtualGlobalAnalogButton lDirectionVirtualGlobalButtonHigh = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, lDirectionHighVirtualGlobalButtonType, (byte)modeIndex, true);
            VirtualGlobalAnalogButton lDirectionVirtualGlobalButtonMed = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, lDirectionMedVirtualGlobalButtonType, (byte)modeIndex, true);
            VirtualGlobalAnalogButton lDirectionVirtualGlobalButtonLow = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, lDirectionLowVirtualGlobalButtonType, (byte)modeIndex, true);
            // All four must exist and be valid before anything is built from them; a failure drops
            // the local byte list, including the threshold entries already added.
            if (lDirectionVirtualGlobalButton is null || !lDirectionVirtualGlobalButton.IsValid() ||
                lDirectionVirtualGlobalButtonHigh is null || !lDirectionVirtualGlobalButtonHigh.IsValid() ||
                lDirectionVirtualGlobalButtonMed is null || !lDirectionVirtualGlobalButtonMed.IsValid() ||
                lDirectionVirtualGlobalButtonLow is null || !lDirectionVirtualGlobalButtonLow.IsValid())
            {
                Tracer.TraceWrite("CompileGamepadAnalogSingleAxis: GetVirtualGlobalAnalogButton failed");
                return null;
            }
            // Order is axis, high, medium, low; this is the list
            // CompileVirtualGlobalAnalogButtonReset receives.
            List<VirtualGlobalAnalogButton> lVirtualGlobalAnalogButtonList = new List<VirtualGlobalAnalogButton>
            {
                lDirectionVirtualGlobalButton,
                lDirectionVirtualGlobalButtonHigh,
                lDirectionVirtualGlobalButtonMed,
                lDirectionVirtualGlobalButtonLow
            };


            // The controller bitmask is written low byte first, followed by 83 and the channel
            // picked in the switch; bitmask 0x0102 becomes 0x02, 0x01.
            byte[] byteArray5 = new byte[5]
            {
                    lGamepadAnalogTypeByte,
                    (byte)(controllerIndexBitmask % 256),
                    (byte)(controllerIndexBitmask / 256),
                    83,
                    lAnalogChannel
            };

            byte lComparingByte = 195;
            byte[] sBufferPerformRegT = new byte[11]
            {
                    182,
                    84,
                    83,
                    lComparingByte,
                    84,
                    4,
                    0,
                    150,
                    84,
                    0x00,
                    0x00
            };
            byte[] sBufferDebounceTimeoutInt = new byte[7]
            {
                    191,
                    84,
                    225,
                    84,
                    3,
                    158,
                    157
            };

            // These follow the thresholds directly, so the axis read, the block above and the
            // 7-byte block run in that order before the header section.
            byteArrays.Add(byteArray5);
            byteArrays.Add(sBufferPerformRegT);
            byteArrays.Add(sBufferDebounceTimeoutInt);

            // Its last two bytes start at zero and are filled in below with the length of
            // lCondJumpRange.
            byte[] sCurrentSlotMacroBytes = new byte[5]
            {
                    208,
                    10,
                    0,
                    0, 0
            };
            // Reset bytes for all four buttons come first, then a JUMP whose two zero operand
            // bytes are later set to the length of the zone actions.
            List<byte[]> lSlotMacroBytesList = new List<byte[]>
            {
                CompileVirtualGlobalAnalogButtonReset(ref lVirtualGlobalAnalogButtonList),
                new byte[3] { (byte)ActionTypeEnum.JUMP, 0, 0 }
            };
            byte[] sSlotMacroBytes = lSlotMacroBytesList.SelectMany(x => x).ToArray();

            // The mode index goes in the third byte; the (byte) cast keeps only its low eight
            // bits. The trailing length is filled in below.
            byte[] lCondJumpRange = new byte[5]
            {
                    208,
                    1,
                    (byte)modeIndex,
                    0, 0
            };


            List<byte[]> lHighMedLowBytesList = new List<byte[]>();
            // Same 19-byte shape as the blocks from CompileSingleAxisZones, but with 170 in place
            // of 174 and the value 1, and it drives the axis's own button instead of a zone
            // button. The index is written low byte first, so index 300 gives 44, 1.
            byte[] lHighMedLowBytesListClearUp = new byte[19]
            {
                    170, 157, 1, 0, 8, 0,
                    91, 0, 0,
                    (byte)(lDirectionVirtualGlobalButton.VirtualGlobalButtonIndex % 256),
                    (byte)(lDirectionVirtualGlobalButton.VirtualGlobalButtonIndex / 256),
                    6, 5, 0,
                    90, 0, 0,
                    (byte)(lDirectionVirtualGlobalButton.VirtualGlobalButtonIndex % 256),
                    (byte)(lDirectionVirtualGlobalButton.VirtualGlobalButtonIndex / 256)
            };

            // All three zone blocks test byte 157, the same byte used in the clear-up block and at
            // the end of the 7-byte block above.
            byte[] lHighByteArray = CompileSingleAxisZones(157, 3, lDirectionVirtualGlobalButtonHigh);
            byte[] lMedByteArray = CompileSingleAxisZones(157, 2, lDirectionVirtualGlobalButtonMed);

            byte[] lLowByteArray = CompileSingleAxisZones(157, 1, lDirectionVirtualGlobalButtonLow);


            // Clear-up block first, then high, medium, low; four 19-byte blocks make 4 * 19 = 76
            // bytes.
            lHighMedLowBytesList.Add(lHighMedLowBytesListClearUp);
            lHighMedLowBytesList.Add(lHighByteArray);
            lHighMedLowBytesList.Add(lMedByteArray);
            lHighMedLowBytesList.Add(lLowByteArray);

            byte[] lFinalActionsArrayBytes = lHighMedLowBytesList.SelectMany(x => x).ToArray();



            // Each header's trailing 16-bit field, low byte first, gets the length of the block
            // placed right after it in byteArrays; lCondJumpRange is always 5 bytes, so this
            // writes 5, 0.
            sCurrentSlotMacroBytes[sCurrentSlotMacroBytes.Length - 2] = (byte)(lCondJumpRange.Length % 256);
            sCurrentSlotMacroBytes[sCurrentSlotMacroBytes.Length - 1] = (byte)(lCondJumpRange.Length / 256);

            // The length of sSlotMacroBytes depends on how many bytes
            // CompileVirtualGlobalAnalogButtonReset returned, so it is read only after that array
            // is built.
            lCondJumpRange[lCondJumpRange.Length - 2] = (byte)(sSlotMacroBytes.Length % 256);
            lCondJumpRange[lCondJumpRange.Length - 1] = (byte)(sSlotMacroBytes.Length / 256);

            // The JUMP ending sSlotMacroBytes gets the byte count of the zone actions that follow
            // it, 76, giving 76, 0; a change to any zone block's size is picked up here
            // automatically.
            sSlotMacroBytes[sSlotMacroBytes.Length - 2] = (byte)(lFinalActionsArrayBytes.Length % 256);
            sSlotMacroBytes[sSlotMacroBytes.Length - 1] = (byte)(lFinalActionsArrayBytes.Length / 256);





            // This order must match the patched lengths: each header is followed directly by the
            // block whose length it holds.
            byteArrays.Add(sCurrentSlotMacroBytes);
            byteArrays.Add(lCondJumpRange);
            byteArrays.Add(sSlotMacroBytes);
            byteArrays.Add(lFinalActionsArrayBytes);


            // Only triggers can register a radial-menu button, so the trackpad pressure calls from
            // the manager never enter this block.
            if (directionGlobalAnalogButtonType == VirtualGlobalAnalogButtonEnum.LeftTrigger ||
                directionGlobalAnalogButtonType == VirtualGlobalAnalogButtonEnum.RightTrigger)
            {
                // Mode 0 uses the main collection and mode n uses shift collection n - 1, so
                // modeIndex 2 reads ShiftXBBindingCollections[1].
                BaseXBBindingCollection? mainXBBindingCollection = modeIndex == 0 ? bindingCollection : bindingCollection.ShiftXBBindingCollections[modeIndex - 1];
                // Needs both a radial-menu collection and the unlocked radial-menu feature; a null
                // collection fails the == true test.
                if (mainXBBindingCollection?.IsRadialMenuCollection == true && licenseData.IsRadialMenuFeatureUnlocked)
                {
                    // A missing binding for the trigger, or a null lookup result, counts as false.
                    bool isRadialMenuButtonValid = mainXBBindingCollection.TryGetValue(directionGlobalAnalogButtonType == VirtualGlobalAnalogButtonEnum.LeftTrigger ? GamepadButton.BTN_LEFT_TRIGGER : GamepadButton.BTN_RIGHT_TRIGGER)?.IsAnyActivatorRadialMenuPresent ?? false;

                    if (isRadialMenuButtonValid && lDirectionVirtualGlobalButton.IsValid())
                    {
                        radialMenuVirtualGlobalButtons.Add(lDirectionVirtualGlobalButton);
                    }
                }
            }
            // Flattened in list order: thresholds, axis read, fixed block, 7-byte block, slot
            // header, mode header, resets with jump, zone actions.
            return byteArrays.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Presses the zone's virtual button while the zone variable holds this zone's number (1
        /// low, 2 medium, 3 high) and releases it otherwise: 19 bytes, laid out like
        /// lHighMedLowBytesListClearUp with an equality test (the taken branch jumps over the
        /// release and the GOTO to the press).
        /// </summary>
        private static byte[] CompileSingleAxisZones(byte varZone, byte zone, VirtualGlobalAnalogButton zoneGlobalAnalogButton)
        {
            // The index is split low byte first, matching how the clear-up block writes the axis
            // button's index.
            byte indexLow = (byte)(zoneGlobalAnalogButton.VirtualGlobalButtonIndex % 256);
            byte indexHigh = (byte)(zoneGlobalAnalogButton.VirtualGlobalButtonIndex / 256);
            // The 8 in the header equals the five-byte release plus the three-byte action after it
            // (5 + 3), and the 5 in that action equals the five-byte press that ends the block, so
            // the release path skips it. Changing either action's length means changing these
            // counts.
            return new byte[]
            {
                174, varZone, zone, 0, 8, 0,
                91, 0, 0, indexLow, indexHigh,
                6, 5, 0,
                90, 0, 0, indexLow, indexHigh,
            };
        }
    }
}
