using JalraLia.NET.Common.Utils;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;
using XBBindingDirectionalGroups = XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        // Compile Gamepad TrackPad zones to be used in VirtualGlobalButton manager
        private static bool CompileGamepadTrackPadAnalogGroupZonesVirtualGlobalButtonManager(ref uint currentVirtualGlobalButtonIndex, XBBindingDirectionalGroups.BaseTouchpadDirectionalGroup analogGroup, ref VirtualGlobalButtons virtualGlobalButtons, ControllerTypeEnum controllerType, bool touchpadZoneClickRequired, ushort controllerIndexBitmask, ref REWASD_CONTROLLER_PROFILE controllerProfile, ref uint macroCounter, int modeIndex, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex)
        {
            List<byte[]> macroCompiled = new List<byte[]>();

            if (!analogGroup.IsAllowed(controllerType))
            {
                return false;
            }

            ushort xSensitivity = analogGroup.XSensitivity;
            ushort ySensitivity = analogGroup.YSensitivity;

            byte touchpadId; // first byte when unlocking macro needs to be compiled
            byte fingerX; // last 4 bytes
            byte fingerY;

            VirtualGlobalAnalogButtonEnum VGABUp;
            VirtualGlobalAnalogButtonEnum VGABDown;
            VirtualGlobalAnalogButtonEnum VGABLeft;
            VirtualGlobalAnalogButtonEnum VGABRight;
            VirtualGlobalAnalogButtonEnum VGABUpLeft;
            VirtualGlobalAnalogButtonEnum VGABUpRight;
            VirtualGlobalAnalogButtonEnum VGABDownLeft;
            VirtualGlobalAnalogButtonEnum VGABDownRight;

            if (analogGroup.IsTrackPad1Group)
            {
                // 52/53 select the trackpad in the unlock fragment, and 2/3 or 5/6 are the finger
                // slots passed to the Steam Deck converter. Any other group type is rejected
                // below.
                touchpadId = 52;
                fingerX = 2;
                fingerY = 3;
                VGABUp = VirtualGlobalAnalogButtonEnum.TrackPad1Up;
                VGABDown = VirtualGlobalAnalogButtonEnum.TrackPad1Down;
                VGABLeft = VirtualGlobalAnalogButtonEnum.TrackPad1Left;
                VGABRight = VirtualGlobalAnalogButtonEnum.TrackPad1Right;
                VGABUpLeft = VirtualGlobalAnalogButtonEnum.TrackPad1UpLeft;
                VGABUpRight = VirtualGlobalAnalogButtonEnum.TrackPad1UpRight;
                VGABDownLeft = VirtualGlobalAnalogButtonEnum.TrackPad1DownLeft;
                VGABDownRight = VirtualGlobalAnalogButtonEnum.TrackPad1DownRight;
            }
            else if (analogGroup.IsTrackPad2Group)
            {
                touchpadId = 53;
                fingerX = 5;
                fingerY = 6;
                VGABUp = VirtualGlobalAnalogButtonEnum.TrackPad2Up;
                VGABDown = VirtualGlobalAnalogButtonEnum.TrackPad2Down;
                VGABLeft = VirtualGlobalAnalogButtonEnum.TrackPad2Left;
                VGABRight = VirtualGlobalAnalogButtonEnum.TrackPad2Right;
                VGABUpLeft = VirtualGlobalAnalogButtonEnum.TrackPad2UpLeft;
                VGABUpRight = VirtualGlobalAnalogButtonEnum.TrackPad2UpRight;
                VGABDownLeft = VirtualGlobalAnalogButtonEnum.TrackPad2DownLeft;
                VGABDownRight = VirtualGlobalAnalogButtonEnum.TrackPad2DownRight;
            }
            else
            {
                Tracer.TraceWrite("CompileGamepadTrackPadAnalogGroupZonesVirtualGlobalButtonManager: invalid type of BaseDirectionalAnalogGroup", false);
                return false;
            }

            // Create or retrieve VirtualGlobalAnalogButton
            VirtualGlobalAnalogButton virtualGlobalAnalogButtonUp = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VGABUp, (byte)modeIndex);
            VirtualGlobalAnalogButton virtualGlobalAnalogButtonDown = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VGABDown, (byte)modeIndex);
            VirtualGlobalAnalogButton virtualGlobalAnalogButtonLeft = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VGABLeft, (byte)modeIndex);
            VirtualGlobalAnalogButton virtualGlobalAnalogButtonRight = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VGABRight, (byte)modeIndex);
            VirtualGlobalAnalogButton virtualGlobalAnalogButtonUpLeft = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VGABUpLeft, (byte)modeIndex);
            VirtualGlobalAnalogButton virtualGlobalAnalogButtonUpRight = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VGABUpRight, (byte)modeIndex);
            VirtualGlobalAnalogButton virtualGlobalAnalogButtonDownLeft = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VGABDownLeft, (byte)modeIndex);
            VirtualGlobalAnalogButton virtualGlobalAnalogButtonDownRight = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VGABDownRight, (byte)modeIndex);

            // Check if VirtualGlobalAnalogButton is valid
            if (virtualGlobalAnalogButtonUp == null || !virtualGlobalAnalogButtonUp.IsValid() ||
                virtualGlobalAnalogButtonDown == null || !virtualGlobalAnalogButtonDown.IsValid() ||
                virtualGlobalAnalogButtonLeft == null || !virtualGlobalAnalogButtonLeft.IsValid() ||
                virtualGlobalAnalogButtonRight == null || !virtualGlobalAnalogButtonRight.IsValid() ||
                virtualGlobalAnalogButtonUpLeft == null || !virtualGlobalAnalogButtonUpLeft.IsValid() ||
                virtualGlobalAnalogButtonUpRight == null || !virtualGlobalAnalogButtonUpRight.IsValid() ||
                virtualGlobalAnalogButtonDownLeft == null || !virtualGlobalAnalogButtonDownLeft.IsValid() ||
                virtualGlobalAnalogButtonDownRight == null || !virtualGlobalAnalogButtonDownRight.IsValid())
            {
                Tracer.TraceWrite("CompileGamepadAnalogGroupZonesVirtualGlobalButtonManager: GetVirtualGlobalAnalogButton failed", false);
                return false;
            }

            // Array of virtualGlobalAnalogButtons
            List<VirtualGlobalAnalogButton> virtualGlobalAnalogButtons = new List<VirtualGlobalAnalogButton>
            {
                virtualGlobalAnalogButtonUp,
                virtualGlobalAnalogButtonDown,
                virtualGlobalAnalogButtonLeft,
                virtualGlobalAnalogButtonRight,
                virtualGlobalAnalogButtonUpLeft,
                virtualGlobalAnalogButtonUpRight,
                virtualGlobalAnalogButtonDownLeft,
                virtualGlobalAnalogButtonDownRight
            };

            // Touchpad emulation to unlock virtual buttons
            if(ControllerTypeExtensions.IsSteamDeck(controllerType))
                // Compile Steam Deck Track Pad Macro
                macroCompiled.Add(ConvertSteamDeckTrackpadToSteamTrackpad(controllerIndexBitmask, 83, 84, fingerX, fingerY));
            else
                // Compile Gamepad macro xinput context
                macroCompiled.Add(new byte[]{ touchpadId, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 83, 84, unchecked((byte)(89)) });

            if (ControllerTypeExtensions.IsAnySteam(controllerType))
            {
                // Compile Steam Button Mapper macro context
                // Unlocking left's steamButton track pad macro
                if (analogGroup.IsTrackPad1Group && ControllerTypeExtensions.IsSteam(controllerType))
                    macroCompiled.Add(FilterSteamLeftTrackPad(controllerType,83,84, 81));
                // Unlocking right's steamButton track pad macro
                if (analogGroup.IsTrackPad2Group && ControllerTypeExtensions.IsSteam(controllerType))
                {
                    macroCompiled.Add(FilterSteamRightTrackPad(controllerType, 83, 84, 92));
                }
            }

            // These are sensitivity and zone thresholds written as 16-bit values into slots
            // 163–170, in the order Y sensitivity, X sensitivity, then the low, medium and high
            // thresholds for X and Y. Example: XLow 7849 is emitted as 169, 30.
            byte[] compileInit = {
                150, 163, (byte)(ySensitivity % 256), (byte)(ySensitivity / 256),
                150, 164, (byte)(xSensitivity % 256), (byte)(xSensitivity / 256),

                150, 165, (byte)(analogGroup.XLow % 256), (byte)(analogGroup.XLow / 256),
                150, 166, (byte)(analogGroup.YLow % 256), (byte)(analogGroup.YLow / 256),
                150, 167, (byte)(analogGroup.XMed % 256), (byte)(analogGroup.XMed / 256),
                150, 168, (byte)(analogGroup.YMed % 256), (byte)(analogGroup.YMed / 256),
                150, 169, (byte)(analogGroup.XHigh % 256), (byte)(analogGroup.XHigh / 256),
                150, 170, (byte)(analogGroup.YHigh % 256), (byte)(analogGroup.YHigh / 256),
            };
            macroCompiled.Add(compileInit);

            if (touchpadZoneClickRequired)
            {
                byte clickButtonType;
                if (analogGroup.IsTrackPad1Group)
                    clickButtonType = (byte)GetGamepadButtonIndex(GamepadButton.BTN_TRACKPAD_1_CLICK, controllerType,false);
                else
                    clickButtonType = (byte)GetGamepadButtonIndex(GamepadButton.BTN_TRACKPAD_2_CLICK, controllerType, false);

                // Check if the touchpad clicked value is 0
                byte[] isTouchpadNotClicked = { 30, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), (byte)(clickButtonType % 256), (byte)(clickButtonType / 256), 8, 0, 150, 83, 0, 0, 150, 84, 0, 0 };
                macroCompiled.Add(isTouchpadNotClicked);
            }

            #region Rotation

            List<byte[]> macroRotation = new List<byte[]>();
            // This prefix always runs. It clears 89, which was passed as the last byte of the
            // non-Steam-Deck unlock fragment, accumulates 83 and 84 into it, and compares before
            // the coordinates are scaled against 32767, the short maximum.
            macroRotation.Add(new byte[]
            {
                150, 89, 0, 0,
                183, 89, 83,
                183, 89, 84,
                174, 89, 0, 0,
                10, 0,
                164, 83, 255, 127,
                164, 84, 255, 127,
                190, 84
            });

            // Rotation is added only for Steam controllers whose group is Touchpad1 or Touchpad2,
            // and only for a nonzero angle within -90..90 inclusive. Outside these cases the 227
            // step is omitted and the normalize and polar steps run on unrotated coordinates.
            if (ControllerTypeExtensions.IsAnySteam(controllerType) && (analogGroup.IsTouchpad1 || analogGroup.IsTouchpad2)
                && analogGroup.Rotation != 0
                && analogGroup.Rotation >= -90
                && analogGroup.Rotation <= 90)
            {
                // Only the magnitude of the angle is encoded. A negative rotation is handled by
                // the extra 190 step below, which is emitted only when Rotation < 0. Example: -45
                // encodes 45 as 45, 0, followed by 190, 33.
                short degrees = Math.Abs(analogGroup.Rotation);

                macroRotation.Add(new byte[]
                {
                    // Rotation of vector (x,y):
                    //     (x * cos(a) - y * sin(a), x * sin(a) + y * cos(a))
                    150, 33, (byte)(degrees % 256), (byte)(degrees / 256),

                    156, 33, 108, 1, // Sin of angle in radians
                });

                // Invert half of matrix if turning counter-clockwise
                if (analogGroup.Rotation < 0)
                {
                    macroRotation.Add(new byte[]
                    {
                        190, 33
                    });
                }

                macroRotation.Add(new byte[]
                {
                        227, 83, 84, 33, // Calculate velocities with sign
                });
            }

            macroRotation.Add(new byte[]
            {
                226, 83, 84, 3, // Normalize X Y

                // Get polar radius
                163, 161, 162
            });

            // The rotation pieces are flattened into one array. Its length differs between the
            // rotated and unrotated cases, and the size fields computed later come from the final
            // arrays, so this causes no offset mismatch.
            byte[] compileRotation = macroRotation.SelectMany(x => x).ToArray();
            macroCompiled.Add(compileRotation);
            #endregion Rotation

            // Compile Virtual Analog Buttons Directions
            byte[] compileVirtualGlobalAnalogButtonToReset = { 208, 10, 0, 0, 0 }; // Valid if X >= 0
            byte[] compileCheckIfEightDirectionalModeEnabled = { 208, 1, (byte)modeIndex, 0, 0 }; // Valid if IsEightDirectional

            // Creating array of content in action
            byte[] compileContentMacroToPerform;
            {
                List<byte[]> content = new List<byte[]>();
                content.Add(CompileVirtualGlobalAnalogButtonReset(ref virtualGlobalAnalogButtons));
                content.Add(new byte[] { 6, 0, 0 }); // Next
                compileContentMacroToPerform = content.SelectMany(x => x).ToArray();
            }

            // Compile directions
            {
                List<byte[]> compileDirections = new List<byte[]>();

                // Up, down, left, right
                bool isEightDirectional = analogGroup.IsDiagonalDirections;

                // SNES controllers are forced to four directions regardless of the group's
                // diagonal setting.
                if (ControllerTypeExtensions.IsSNES(controllerType))
                {
                    isEightDirectional = false;
                }

                byte[] compileDirection = CompileDirections(162, virtualGlobalAnalogButtonUp, virtualGlobalAnalogButtonDown, virtualGlobalAnalogButtonLeft, virtualGlobalAnalogButtonRight, isEightDirectional, virtualGlobalAnalogButtonUpLeft, virtualGlobalAnalogButtonUpRight, virtualGlobalAnalogButtonDownLeft, virtualGlobalAnalogButtonDownRight);
                
                compileDirections.Add(compileDirection);
                
                // Create complete array of compiled directions
                byte[] compileAllDirections = compileDirections.SelectMany(x => x).ToArray();

                // Setting sizes of corresponding macros
                compileVirtualGlobalAnalogButtonToReset[compileVirtualGlobalAnalogButtonToReset.Length - 2] = (byte)(compileCheckIfEightDirectionalModeEnabled.Length % 256);
                compileVirtualGlobalAnalogButtonToReset[compileVirtualGlobalAnalogButtonToReset.Length - 1] = (byte)(compileCheckIfEightDirectionalModeEnabled.Length / 256);

                compileCheckIfEightDirectionalModeEnabled[compileCheckIfEightDirectionalModeEnabled.Length - 2] = (byte)(compileContentMacroToPerform.Length % 256);
                compileCheckIfEightDirectionalModeEnabled[compileCheckIfEightDirectionalModeEnabled.Length - 1] = (byte)(compileContentMacroToPerform.Length / 256);

                // compileContentMacroToPerform ends with the three-byte { 6, 0, 0 } "Next", so its
                // last two bytes are that jump's length field. Appending anything after the "Next"
                // inside content would make this write land on the wrong bytes.
                compileContentMacroToPerform[compileContentMacroToPerform.Length - 2] = (byte)(compileAllDirections.Length % 256);
                compileContentMacroToPerform[compileContentMacroToPerform.Length - 1] = (byte)(compileAllDirections.Length / 256);

                macroCompiled.Add(compileVirtualGlobalAnalogButtonToReset);
                macroCompiled.Add(compileCheckIfEightDirectionalModeEnabled);
                macroCompiled.Add(compileContentMacroToPerform);
                macroCompiled.Add(compileAllDirections);
            }

            // End of macro
            byte[] compileEndControlMacroReference = { 20, 4, 0 };
            macroCompiled.Add(compileEndControlMacroReference);

            // Recalculate ternary offset
            int totalSingleMacroSize = XBUtils.GetListRangeElementsTotalSize(ref macroCompiled, 0, macroCompiled.Count);

            // Jump macro
            int jumpMacroNewPosition = 0 - (totalSingleMacroSize + 3);
            // The jump back is the negative of the whole body plus the 3-byte jump itself, written
            // as a 16-bit two's-complement offset. Example: a 250-byte body gives -253, which is
            // 0xFF03, emitted as 3, 255. A body longer than 32764 bytes would not fit in the
            // 16-bit offset.
            byte lowByteJumpMacro = (byte)(jumpMacroNewPosition & 0xFF);
            byte highByteJumpMacro = (byte)((jumpMacroNewPosition >> 8) & 0xFF);
            byte[] compileJumpMacros = { 6, lowByteJumpMacro, highByteJumpMacro };
            macroCompiled.Add(compileJumpMacros);

            // Convert List<byte[]> to byte[]
            byte[] addMacroCompiled = macroCompiled.SelectMany(x => x).ToArray();
            // Every fragment above is little-endian: values are written as value % 256 then value
            // / 256, so a ushort bitmask of 0x0102 is emitted as 2, 1. Shifting or resizing any
            // fragment invalidates the size fields patched below, which are computed from array
            // lengths at build time.
            if (addMacroCompiled.Length != 0)
            {
                // Saving current timestamp value
                byte[] macroTimestampBackup = new byte[1];

                // 202 and the "skip" name are passed the same way in the DS4 variant. A false
                // result means the total macro size limit was hit, and this method then reports
                // failure.
                if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0x00, ref addMacroCompiled, ref macroTimestampBackup, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, 0, 0, 0, 0, 0, 0, 0, 0, 202, 0, 0, 0u, true, "skip"))
                {
                    Tracer.TraceWrite("CompileGamepadTrackPadAnalogGroupZonesVirtualGlobalButtonManager: TotalMacroSizeError!", false);
                    return false;
                }
            }

            return true;
        }

        // Return macro
        private static byte[] ProcessPaddleToDS4TouchpadZone(JALRALIA_GAMEPAD_BUTTON paddleButton, ushort controllerIndexBitmask, VirtualGlobalAnalogButton upGlobalAnalogButton, VirtualGlobalAnalogButton downGlobalAnalogButton, VirtualGlobalAnalogButton leftGlobalAnalogButton, VirtualGlobalAnalogButton rightGlobalAnalogButton)
        {
            // Convert paddle to corresponding joystick direction
            GamepadButton analogGroupButton;
            {
                // Only the four paddle buttons 13–16 are accepted. Any other value returns null,
                // and callers then receive a null fragment.
                switch (paddleButton)
                {
                    case JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadButton15:
                        analogGroupButton = UtilsCommon.ConvertPaddleToTrackPadDirection(GamepadButton.BTN_LEFT_LOWER_PADDLE);
                        break;
                    case JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadButton13:
                        analogGroupButton = UtilsCommon.ConvertPaddleToTrackPadDirection(GamepadButton.BTN_LEFT_UPPER_PADDLE);
                        break;
                    case JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadButton16:
                        analogGroupButton = UtilsCommon.ConvertPaddleToTrackPadDirection(GamepadButton.BTN_RIGHT_LOWER_PADDLE);
                        break;
                    case JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadButton14:
                        analogGroupButton = UtilsCommon.ConvertPaddleToTrackPadDirection(GamepadButton.BTN_RIGHT_UPPER_PADDLE);
                        break;
                    default:
                        Tracer.TraceWrite("ProcessPaddleToDS4TouchpadZone: invalid PaddleButton", false);
                        return null;
                }
            }

            // Convert joystick direction to corresponding VirtualDirection
            VirtualGlobalAnalogButton globalAnalogButton;
            {
                VirtualGlobalAnalogButtonEnum virtualDirections = GetVirtualGlobalAnalogEnum(analogGroupButton, false);
                // Only TrackPad1 directions are accepted, so this mapping serves only the first
                // touchpad. A paddle that converts to any other direction yields null.
                switch (virtualDirections)
                {
                    case VirtualGlobalAnalogButtonEnum.TrackPad1Up:
                        globalAnalogButton = upGlobalAnalogButton;
                        break;
                    case VirtualGlobalAnalogButtonEnum.TrackPad1Down:
                        globalAnalogButton = downGlobalAnalogButton;
                        break;
                    case VirtualGlobalAnalogButtonEnum.TrackPad1Left:
                        globalAnalogButton = leftGlobalAnalogButton;
                        break;
                    case VirtualGlobalAnalogButtonEnum.TrackPad1Right:
                        globalAnalogButton = rightGlobalAnalogButton;
                        break;
                    default:
                        Tracer.TraceWrite("ProcessPaddleToDS4TouchpadZone: invalid VirtualDirectionType", false);
                        return null;
                }
            }

            // Compile macro
            byte[] macro = {
                // Paddle pressed
                31, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256),
                    (byte)paddleButton, 0,
                    8, 0,
                    90, 0, 0,
                    (byte)(globalAnalogButton.VirtualGlobalButtonIndex % 256), (byte)(globalAnalogButton.VirtualGlobalButtonIndex / 256),

                // Paddle released
                    6, 5, 0,
                    91, 0, 0,
                    (byte)(globalAnalogButton.VirtualGlobalButtonIndex % 256), (byte)(globalAnalogButton.VirtualGlobalButtonIndex / 256),
            };
            return macro;
        }

        // Compile DS4 TrackPad zones to be used in VirtualGlobalButton manager
        private static bool CompileDS4TouchpadZonesVirtualGlobalButtonManager(ref uint currentVirtualGlobalButtonIndex, XBBindingDirectionalGroups.BaseTouchpadDirectionalGroup analogGroup, ref VirtualGlobalButtons virtualGlobalButtons, ControllerTypeEnum controllerType, bool touchpadZoneClickRequired, ushort controllerIndexBitmask, ref REWASD_CONTROLLER_PROFILE controllerProfile, ref uint macroCounter, int modeIndex, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex)
        {
            List<byte[]> macroCompiled = new List<byte[]>();

            if (!analogGroup.IsAllowed(controllerType))
            {
                return false;
            }

            // Create or retrieve VirtualGlobalAnalogButton
            VirtualGlobalAnalogButton virtualGlobalAnalogButtonUp = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad1Up, (byte)modeIndex);
            VirtualGlobalAnalogButton virtualGlobalAnalogButtonDown = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad1Down, (byte)modeIndex);
            VirtualGlobalAnalogButton virtualGlobalAnalogButtonLeft = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad1Left, (byte)modeIndex);
            VirtualGlobalAnalogButton virtualGlobalAnalogButtonRight = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad1Right, (byte)modeIndex);
            
            if (virtualGlobalAnalogButtonUp == null || !virtualGlobalAnalogButtonUp.IsValid() ||
                virtualGlobalAnalogButtonDown == null || !virtualGlobalAnalogButtonDown.IsValid() ||
                virtualGlobalAnalogButtonLeft == null || !virtualGlobalAnalogButtonLeft.IsValid() ||
                virtualGlobalAnalogButtonRight == null || !virtualGlobalAnalogButtonRight.IsValid())
            {
                Tracer.TraceWrite("CompileDS4TouchpadZonesVirtualGlobalButtonManager: GetVirtualGlobalAnalogButton failed", false);
                return false;
            }

            // Array of virtualGlobalAnalogButtons
            List<VirtualGlobalAnalogButton> virtualGlobalAnalogButtons = new List<VirtualGlobalAnalogButton> { virtualGlobalAnalogButtonUp, virtualGlobalAnalogButtonDown, virtualGlobalAnalogButtonLeft, virtualGlobalAnalogButtonRight};

            // Create VirtualGlobalServiceAnalogButtonConditionRequired
            byte[] compileVirtualGlobalAnalogButtonToReset = { 208, 10, 0, 0, 0 }; // Valid if X >= 0
            byte[] compileCheckIfEightDirectionalModeEnabled = { 208, 1, (byte)modeIndex, 0, 0 }; // Valid if IsEightDirectional

            // Creating array of content in action
            byte[] compileContentMacroToPerform;
            {
                List<byte[]> content = new List<byte[]>();
                content.Add(CompileVirtualGlobalAnalogButtonReset(ref virtualGlobalAnalogButtons));
                content.Add(new byte[] { 6, 0, 0 }); // Next
                compileContentMacroToPerform = content.SelectMany(x => x).ToArray();
            }

            // Compile directions
            {
                // Up/Down
                List<byte[]> compileTouchpadZones = new List<byte[]>();
                byte[] compileReadFromTouchpad;

                // Real paddle handling
                List<byte[]> compileTouchpadClickRequired = new List<byte[]>();
                // The loop walks the enum range JalraLiaGamepadButton13 through
                // JalraLiaGamepadButton16 by integer value, so it relies on those four values being
                // contiguous. ProcessPaddleToDS4TouchpadZone returns null for a paddle it does not
                // handle, and SelectMany below would then throw on that null entry.
                for (int i = (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadButton13; i <= (int)JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadButton16; i++)
                {
                    compileTouchpadClickRequired.Add(ProcessPaddleToDS4TouchpadZone((JALRALIA_GAMEPAD_BUTTON)i, controllerIndexBitmask, virtualGlobalAnalogButtonUp, virtualGlobalAnalogButtonDown, virtualGlobalAnalogButtonLeft, virtualGlobalAnalogButtonRight));
                }
                compileReadFromTouchpad = compileTouchpadClickRequired.SelectMany(x => x).ToArray();

                // Compile Actions
                if (touchpadZoneClickRequired)
                {
                    byte clickButtonType = (byte)GetGamepadButtonIndex(GamepadButton.BTN_TRACKPAD_1_CLICK, controllerType, false);

                    // Check if the touchpad clicked value is 0
                    byte[] isTouchpadNotClicked = {
                        30, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256),
                            (byte)(clickButtonType % 256), (byte)(clickButtonType / 256),
                            23, 0, // Size of next conditions
                            // Up
                            91, 0, 0,
                            (byte)(virtualGlobalAnalogButtonUp.VirtualGlobalButtonIndex % 256), (byte)(virtualGlobalAnalogButtonUp.VirtualGlobalButtonIndex / 256), // Condition
                            // Down
                            91, 0, 0,
                            (byte)(virtualGlobalAnalogButtonDown.VirtualGlobalButtonIndex % 256), (byte)(virtualGlobalAnalogButtonDown.VirtualGlobalButtonIndex / 256), // Condition
                            // Left
                            91, 0, 0,
                            (byte)(virtualGlobalAnalogButtonLeft.VirtualGlobalButtonIndex % 256), (byte)(virtualGlobalAnalogButtonLeft.VirtualGlobalButtonIndex / 256), // Condition
                            // Right
                            91, 0, 0,
                            (byte)(virtualGlobalAnalogButtonRight.VirtualGlobalButtonIndex % 256), (byte)(virtualGlobalAnalogButtonRight.VirtualGlobalButtonIndex / 256), // Condition
                            // Next
                            6, (byte)(compileReadFromTouchpad.Length % 256), (byte)(compileReadFromTouchpad.Length / 256) // Size of next conditions
                    };
                    compileTouchpadZones.Add(isTouchpadNotClicked);
                }

                compileTouchpadZones.Add(compileReadFromTouchpad); // Take from touchpad

                // Create complete array of compiled Up/Down
                byte[] compileAllTouchpadZones = compileTouchpadZones.SelectMany(x => x).ToArray();

                // Setting sizes of corresponding macros
                compileVirtualGlobalAnalogButtonToReset[compileVirtualGlobalAnalogButtonToReset.Length - 2] = (byte)(compileCheckIfEightDirectionalModeEnabled.Length % 256);
                compileVirtualGlobalAnalogButtonToReset[compileVirtualGlobalAnalogButtonToReset.Length - 1] = (byte)(compileCheckIfEightDirectionalModeEnabled.Length / 256);

                compileCheckIfEightDirectionalModeEnabled[compileCheckIfEightDirectionalModeEnabled.Length - 2] = (byte)(compileContentMacroToPerform.Length % 256);
                compileCheckIfEightDirectionalModeEnabled[compileCheckIfEightDirectionalModeEnabled.Length - 1] = (byte)(compileContentMacroToPerform.Length / 256);

                compileContentMacroToPerform[compileContentMacroToPerform.Length - 2] = (byte)(compileAllTouchpadZones.Length % 256);
                compileContentMacroToPerform[compileContentMacroToPerform.Length - 1] = (byte)(compileAllTouchpadZones.Length / 256);

                macroCompiled.Add(compileVirtualGlobalAnalogButtonToReset);
                macroCompiled.Add(compileCheckIfEightDirectionalModeEnabled);
                macroCompiled.Add(compileContentMacroToPerform);
                macroCompiled.Add(compileAllTouchpadZones);
            }

            // End of macro
            byte[] compileEndControlMacroReference = { 20, 4, 0 };
            macroCompiled.Add(compileEndControlMacroReference);

            // Recalculate ternary offset
            int totalSingleMacroSize = XBUtils.GetListRangeElementsTotalSize(ref macroCompiled, 0, macroCompiled.Count);

            // Jump macro
            int jumpMacroNewPosition = 0 - (totalSingleMacroSize + 3);
            byte lowByteJumpMacro = (byte)(jumpMacroNewPosition & 0xFF);
            byte highByteJumpMacro = (byte)((jumpMacroNewPosition >> 8) & 0xFF);
            byte[] compileJumpMacros = { 6, lowByteJumpMacro, highByteJumpMacro };
            macroCompiled.Add(compileJumpMacros);

            // Convert List<byte[]> to byte[]
            byte[] addMacroCompiled = macroCompiled.SelectMany(x => x).ToArray();
            if (addMacroCompiled.Length != 0)
            {
                // Saving current timestamp value
                byte[] macroTimestampBackup = new byte[1];

                if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0x00, ref addMacroCompiled, ref macroTimestampBackup, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, 0, 0, 0, 0, 0, 0, 0, 0, 202, 0, 0, 0u, true, "skip"))
                {
                    Tracer.TraceWrite("CompileDS4TouchpadZonesVirtualGlobalButtonManager: TotalMacroSizeError!", false);
                    return false;
                }
            }

            return true;
        }

        // Filter XInputEmulation macro of Steam Button Mapper by Touchpad Right
        private static byte[] FilterSteamRightTrackPad(ControllerTypeEnum controllerType, byte varFingerX, byte varFingerY, byte varUnlockedTrackPad)
        {
            // This returns null for non-Steam types, but the caller adds the result without a
            // check, so callers must ensure a Steam type first.
            if (!ControllerTypeExtensions.IsAnySteam(controllerType))
                return null;

            List<byte[]> macroCompiled = new List<byte[]>();

            // Unlock Macro
            byte[] compileUnlockMacro ={
                182, 103, varFingerX,// T = x_fingerPos / 255.0
    182, 104, varFingerY,// Y = y_fingerPos / 255.0
    150, 32,  0,  0,// K = 0
    183, 32,  103,// K += T
    183, 32,  104,// K += Y
    174, 32,  0,  0,// K = 0           Update finger position

    3, 0, // Compare if NotEqual
    6, 7,  0,// If NotEqual, skip to end of unlock macro
    150, varUnlockedTrackPad,  0,  0,// T = 0           T is reused as LockedTrackPad flag
    6, 0,  0// Next
            };

            // Lock macro
            byte[] compileLockMacro = {
                170, varUnlockedTrackPad, // Compare if bit j of Local[0] is 1
                1, 0, 0, 0,  // size of next command
            };

            List<byte[]> compileLockMacroContent = new List<byte[]>();
            compileLockMacroContent.Add(new byte[]{
        // Recalculated initialization of lock threshold
    150, 163,  76,  29,// RollCode = 7500
                150, 164,  168,  97,// PitchCode = 25000

	            150,  165,  169,  30,// XLow = 7849
                150,  166,  169,  30,// YLow = 7849
	            150,  167,  27,  63,// XMed = 16155
                150,  168,  27,  63,// YMed = 16155
	            150,  169,  36,  119,// XHigh = 30500
                150,  170,  36,  119,// YHigh = 30500
            });

            compileLockMacroContent.Add(new byte[]{
                // Don't allow movements
	164,  103,  255,  127,// Finger X = 32767
	164,  104,  255,  127,// Finger Y = 32767
	190,  104,// Convert to length

	226,  103,  104,  3,// Compare length to short max     Higher than detection threshold
	163,  161,  162,// Get polar component of finger position
            });

            // The 3, 0, 4, 0 sizes are tied to the exact length of the following 4-byte unlock
            // assignment.
            compileLockMacroContent.Add(new byte[]{
                    // If locked, continue normally
	170,  161,  3,  0,  4,  0,

		// if unlocked:
	150,  varUnlockedTrackPad,  1,  0// Unlock
            });

            compileLockMacroContent.Add(new byte[]{
            // Don't allow movement outside bounds
	150,  33,  0,  0,// Set the scale factor to 0 if the point is outside the maximum allowed radius
    150,  32,  0,  0,// T = 0
    202,  32,  GetFirstNonZeroBit(4), 189,
	162,  32,  4,  0,// don't consume macros

	152,  33,  1,  0,// And reset the scale factor to 1 if outside again
	202,  32,  GetFirstNonZeroBit(2), 189,
	162,  32,  4,  0,	// don't consume macros
	152,  33,  1,  0,

    174,  33, 2,  0,// Reset the scalar for position self-centering

	3, 0, 6, 4, 0,
	150,  varUnlockedTrackPad,  1,  0// Lock
            });

            // When the flag is set, the 8, 0 size covers the two 4-byte assignments that zero the
            // finger coordinates, so the locked pad reports no movement.
            compileLockMacroContent.Add(new byte[]{
                // Prepare to detect deadzone touch
	170,  varUnlockedTrackPad,  1,  0,// Compare if bit j of Local[1] is 1
	8,  0,  150,  varFingerX,  0,  0,// X = 0
    150,  varFingerY,  0,  0// Y=0
            });
            
            // Create complete array of content to be used in macro if needed
            byte[] compileLockMacroContentToPerform;
            compileLockMacroContentToPerform = compileLockMacroContent.SelectMany(x => x).ToArray();

            // Size of lock macro together with its content
            int totalSize = compileLockMacro.Length + compileLockMacroContentToPerform.Length;

            // Setting sizes of corresponding macros
            compileUnlockMacro[compileUnlockMacro.Length - 2] = (byte)(totalSize % 256);
            compileUnlockMacro[compileUnlockMacro.Length - 1] = (byte)(totalSize / 256);

            // compileLockMacro is a 6-byte header, and its last two bytes are overwritten here
            // with the content length. The two leading zeros after the 1 stay as written.
            compileLockMacro[compileLockMacro.Length - 2] = (byte)(compileLockMacroContentToPerform.Length % 256);
            compileLockMacro[compileLockMacro.Length - 1] = (byte)(compileLockMacroContentToPerform.Length / 256);

            // Add all macro content to future macro to be loaded
            macroCompiled.Add(compileUnlockMacro);
            macroCompiled.Add(compileLockMacro);
            macroCompiled.Add(compileLockMacroContentToPerform);

            // End of macro
            byte[] compileEndControlMacroReference = { 20, 1, 0 };
            macroCompiled.Add(compileEndControlMacroReference);

            // Convert List to byte[] and return
            return macroCompiled.SelectMany(x => x).ToArray();
        }

        // Filter XInputEmulation macro of Steam Button Mapper by Touchpad Left
        private static byte[] FilterSteamLeftTrackPad(ControllerTypeEnum controllerType, byte varFingerX, byte varFingerY, byte varUnlockedTrackPad)
        {
            // This is the same structure as the right filter, apart from the thresholds, the
            // single radius-bit check and the self-centering value.
            if (!ControllerTypeExtensions.IsAnySteam(controllerType))
                return null;

            List<byte[]> macroCompiled = new List<byte[]>();
    
    // Unlock Macro
	byte[] compileUnlockMacro ={
182, 103, varFingerX,// T = x_fingerPos / 255.0
    182, 104, varFingerY,// Y = y_fingerPos / 255.0
    150, 32,  0,  0,// K = 0
    183, 32,  103,// K += T
    183, 32,  104,// K += Y
    174, 32,  0,  0,// K = 0           Update finger position

    3, 0, // Compare if NotEqual
    6, 7,  0,// If NotEqual, skip to end of unlock macro
    150, varUnlockedTrackPad,  0,  0,// T = 0           T is reused as LockedTrackPad1 flag
    6, 0,  0// Next
	};

	// Lock macro
	byte[] compileLockMacro = {
170, varUnlockedTrackPad, // Compare if bit j of Local[0] is 1
1,  0,  0,  0,// size of next command
	};
    
    List<byte[]> compileLockMacroContent = new List<byte[]>();
            compileLockMacroContent.Add(new byte[]{
		// Recalculated initialization of lock threshold
	150,  163,  5,  53,// RollCode = 13573
	150,  164,  5,  53,// PitchCode = 13573

	150,  165,  169,  30,// XLow = 7849
	150,  166,  169,  30,// YLow = 7849
	150,  167,  27,  63,// XMed = 16155
	150,  168,  27,  63,// YMed = 16155
	150,  169,  24,  121,// XHigh = 31000
	150,  170,  24,  121,// YHigh = 31000

            });

    compileLockMacroContent.Add(new byte[]{
        // Don't allow movements
	164,  103,  255,  127,// Finger X = 32767
	164,  104,  255,  127,// Finger Y = 32767
	190,  104,// Convert to length

	226,  103,  104,  3,// Compare length to short max     Higher than detection threshold
	163,  161,  162,// Get polar component of finger position
    });

            compileLockMacroContent.Add(new byte[]{
		// If locked, continue normally
	170,  161,  3,  0,  4,  0,

		// if unlocked:
	150,  varUnlockedTrackPad,  1,  0// Unlock
            });

    compileLockMacroContent.Add(new byte[]{
		// Don't allow movement outside bounds
	150,  33,  0,  0,// Set the scale factor to 0 if the point is outside the maximum allowed radius
    150,  32,  0,  0,// T = 0
    202,  32,  GetFirstNonZeroBit(8),  189,
	162,  32,  4,  0,// don't consume macros

	152,  33,  1,  0,// And reset the scale factor to 1 if outside again

    174,  33, 1,  0,// Reset the scalar for position self-centering

	3, 0, 6, 4,  0,
	150,  varUnlockedTrackPad,  1,  0// Lock
    });

    compileLockMacroContent.Add(new byte[]{
		// Prepare to detect deadzone touch
	170,  varUnlockedTrackPad,  1,  0,// Compare if bit j of Local[1] is 1
	8,  0,  150,  varFingerX,  0,  0,// X = 0
    150,  varFingerY,  0,  0// Y=0
    });

    // Create complete array of content to be used in macro if needed
    byte[] compileLockMacroContentToPerform;
    compileLockMacroContentToPerform = compileLockMacroContent.SelectMany(x => x).ToArray();

    // Size of lock macro together with its content
    int totalSize = compileLockMacro.Length + compileLockMacroContentToPerform.Length;

    // Setting sizes of corresponding macros
    compileUnlockMacro[compileUnlockMacro.Length - 2] = (byte)(totalSize % 256);
    compileUnlockMacro[compileUnlockMacro.Length - 1] = (byte)(totalSize / 256);

    compileLockMacro[compileLockMacro.Length - 2] = (byte)(compileLockMacroContentToPerform.Length % 256);
    compileLockMacro[compileLockMacro.Length - 1] = (byte)(compileLockMacroContentToPerform.Length / 256);

    // Add all macro content to future macro to be loaded
    macroCompiled.Add(compileUnlockMacro);
    macroCompiled.Add(compileLockMacro);
    macroCompiled.Add(compileLockMacroContentToPerform);

    // End of macro
    byte[] compileEndControlMacroReference = { 20, 1, 0 };
    macroCompiled.Add(compileEndControlMacroReference);

    // Convert List to byte[] and return
    return macroCompiled.SelectMany(x => x).ToArray();
        }
    }
}
