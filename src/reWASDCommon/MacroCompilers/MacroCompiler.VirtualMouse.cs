/*
 * Builds byte programs that drive mouse output from trackpad, stick, trigger, gyro and button
 * inputs. Most methods collect byte arrays in a list and concatenate them into one array. The
 * arrays are fixed sequences with 16-bit little-endian fields filled in from parameters. The
 * builders share a layout: a prefix, then a body whose start offset is recorded, then optional
 * mode-check bytes, and finally a 3-byte record {6, low, high} holding the signed distance from
 * the end of that record back to the recorded offset. CompileVirtualMouseAnalogBytes is the analog
 * entry point and hands off either to VirtualMouseMacroAnalogTemplate or to MacroCompiler's gyro
 * builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.MacroCompilers
{
    /// <summary>
    /// Stateless holder of byte-program builders; every method returns a newly allocated array, so
    /// callers can edit the result without affecting later calls.
    /// </summary>
    public static class MacroCompilerVirtualMouse
    {
        public const byte MOUSE_TIMER_PERIOD = 2;                 // milliseconds
        private const byte MOUSE_SPEED_XY_FACTOR = 250;           // pixels per second per 1 unit of sensitivity (<= 100)
        public const byte MOUSE_WHEEL_DELTA = 120;                // windows-defeined wheel delta unit
        /// <summary>
        /// Evaluates to 6 * 120 = 720.
        /// </summary>
        private const ushort MOUSE_SPEED_WHEEL_FACTOR = 6 * MOUSE_WHEEL_DELTA; // spf wheel per 1 unit of wheel deflection (<= 100); must be larger MOUSE_WHEEL_DELTA
        /// <summary>
        /// Evaluates to 256 * 128 = 32768.
        /// </summary>
        private const ushort MOUSE_SPEED_MULTIPLIER = 256 * 128;

        /// <summary>
        /// Builds a trackpad-to-mouse program in three stages. A prefix runs from the optional
        /// trackball byte through the first trackpad read; its length becomes the back-reference
        /// target. A body follows with the second read, the per-axis X and Y blocks, optional
        /// rotation and the axis output records. The tail holds the exit record, an optional mode
        /// check and the closing {6, low, high} record. deflectionPoints is passed by ref to
        /// MacroCompiler.InitDeflection and its count is embedded in both axis blocks.
        /// Sensitivities are written as 16-bit little-endian, so values up to 65535 fit.
        /// </summary>
        public static byte[] TrackPadSpringVirtualMouse(BaseDirectionalAnalogGroup analogGroup, ControllerTypeEnum controllerType, REWASD_MACRO_COMMAND command, ushort controllerIndexBitmask, ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints, bool invertX, bool invertY, ushort sensitivityX, ushort sensitivityY, byte smoothing, byte modeIndex = 0, short rotation = 0)
        {
            var profileBytesList = new List<byte[]>();

            // Rotation bytes are added only for Steam-family controllers with a non-zero rotation
            // between -90 and 90 inclusive; for example, rotation 120 or 0 skips the rotation
            // block entirely.
            var headerlessBt = controllerType.IsAnySteam() && rotation != 0 && rotation >= -90 && rotation <= 90;

            // The smoothing argument is honoured only for Steam-family controllers and only when
            // it is 1..32; every other case, including smoothing 0, falls back to 32.
            byte smooth = controllerType.IsAnySteam() && smoothing > 0 && smoothing <= 32 ? smoothing : (byte)32;
            ushort deadZone = 350;
            ushort smoothOffset = 1;

            // Sony-style and engine touchpads override both values: offset 35 and smoothing 1,
            // whatever the smoothing argument was.
            if (controllerType.IsGamepadWithSonyTouchpad() || controllerType.IsEngineControllerWithTouchpad())
            {
                smoothOffset = 35;
                smooth = 1;
            }

            if (smooth > 32)
                smooth = 32;

            // The count is truncated to a byte, so it matches deflectionPoints.Count only while
            // the list holds at most 255 points.
            byte pointsCount = (byte)deflectionPoints.Count;
            byte xAxisAcceleration = 67; // - virtual *0.0f
            byte yAxisAcceleration = 69; // - virtual *0.0f

            // Inverting an axis swaps its leading byte to the value one below the default (67 to
            // 66 for X, 69 to 68 for Y); the chosen byte starts the matching acceleration record
            // built further down.
            if (invertX)
                xAxisAcceleration = 66;  // - virtual

            if (invertY)
                yAxisAcceleration = 68;  // - virtual

            // First trackpad read, used only in the prefix. Steam Deck reads go through
            // ConvertSteamDeckTrackpadToSteamTrackpad with the finger selector 2/3 for the
            // left-finger command and 5/6 otherwise. Other controllers emit the command byte, the
            // controller bitmask split into low and high bytes, then two fixed variable bytes.
            var macroVirtual = new List<byte[]>()
            {
                new byte[] {0xE8, 0, smooth, 0, 0xE8, 1, smooth, 0},    // - ANALOG_SMOOTH 0 smooth, analog 1 smooth

                controllerType.IsSteamDeck() ?
                    MacroCompiler.ConvertSteamDeckTrackpadToSteamTrackpad(controllerIndexBitmask, (byte)0xA8, (byte)0xA9, command == REWASD_MACRO_COMMAND.m_get_left_finger ? (byte) 2 : (byte) 5, command == REWASD_MACRO_COMMAND.m_get_left_finger ? (byte) 3 : (byte) 6) : 
                    new byte[] { (byte)command, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0xA8, 0xA9, 89 },
                new byte[] {0xA6, 0xA8, (byte)(smoothOffset % 256), (byte)(smoothOffset / 256), 0xA6, 0xA9, (byte)(smoothOffset % 256), (byte)(smoothOffset / 256), 0xBE, 0xA9, 0x96, 96,0,0,  0x96, 98,0,0},
            };
            // Flattens the three prefix arrays so they can be appended as one block after the
            // deflection table.
            var macroTouchpadVirtual = macroVirtual.SelectMany(x => x).ToArray();

            if (analogGroup.IsTrackballFriction && controllerType.IsTrackballFrictionAvailiable())
            {
                profileBytesList.Add(new byte[] { 5 });         //  set trackball
            }

            // InitDeflection must come before the trackpad block, since the recorded prefix length
            // below includes it.
            profileBytesList.Add(MacroCompiler.InitDeflection(ref deflectionPoints));
            profileBytesList.Add(macroTouchpadVirtual);

            // Total prefix length. The closing back-reference points here, so everything before
            // this offset lies outside the section the back-reference targets. With a 40-byte
            // prefix and a final position of 200, the offset is 40 - 203 = -163, stored as 0x5D,
            // 0xFF.
            var mouseTrackPadVirtual = profileBytesList.SelectMany(x => x).ToArray().Length;

            // Second trackpad read into a different pair of variables, with the same Steam Deck
            // and finger selection rules as the prefix read; this list is reused for the body
            // bytes.
            macroVirtual = new List<byte[]>()
            {
                controllerType.IsSteamDeck() ? 
                    MacroCompiler.ConvertSteamDeckTrackpadToSteamTrackpad(controllerIndexBitmask, 0xA5, 0xA6, command == REWASD_MACRO_COMMAND.m_get_left_finger ? (byte) 2 : (byte) 5, command == REWASD_MACRO_COMMAND.m_get_left_finger ? (byte) 3 : (byte) 6) : 
                    new byte[] { (byte)command, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0xA5, 0xA6, 0x21 },

                new byte[] {0xA6, 0xA5, (byte)(smoothOffset % 256), (byte)(smoothOffset / 256), 0xA6, 0xA6, (byte)(smoothOffset % 256), (byte)(smoothOffset / 256), 0xBE, 0xA6, 0x96, 33, 0, 0,  
                0xAE, 0xA5, 0,0,   3,0,   6,4,0,  0x98, 33, 1,0,
                0xAE, 0xA6, 0,0,   3,0,   6,4,0,  0x98, 33, 1,0,   
                0xAE, 33, 2,0,   3,0,   6,1,0,0,      // motion analog

                0xB6, 0xAB, 0xA5, 0xB8, 0xAB, 0xA8, 0xB6, 0xA8, 0xA5, 0xE9, 0x00, 0xAB, 0xAB,      // smoothing init
                0xB6, 0xAC, 0xA6, 0xB8, 0xAC, 0xA9, 0xB6, 0xA9, 0xA6, 0xE9, 0x01, 0xAC, 0xAC }     // smoothing init
            };

            var macroTouchpad = macroVirtual.SelectMany(x => x).ToArray();
            profileBytesList.Add(macroTouchpad);

            // X-axis block: sensitivityX goes into its 16-bit little-endian slot, pointsCount ties
            // it to the deflection table, and deadZone (350) is written twice as a 16-bit field.
            // macroY mirrors it with a different set of variable bytes.
            var macroX = new byte[] {
                0x96, 82, (byte)(sensitivityX % 256), (byte)(sensitivityX / 256),
                0xB6, 0xAD, 0xAB, 0xBF, 0xAD, 0xC1, 0xAD, 0xB6, 0x20, 0xAD, 0xE0, 0xAD, pointsCount, 0x32, 0xAE, 0xAD, 0,0,   3,0,   6,7,0,
                0x96, 82, 0,0,   6,10,0,      // zero deltas
                0xB9, 82, 0xAD, 0xBA, 82, 32, 0x98, 82, 1, 0,  
                0xB9, 0xAB, 82,
                0xB7, 0x60, 0xAB,
                0xB6, 0xAB, 0x60,
                0x9E, 0xAB, (byte)(deadZone % 256), (byte)(deadZone / 256), 0xB6, 32, 0xAB,   0x9C, 32, (byte)(deadZone % 256), (byte)(deadZone / 256), 0xB8, 0x60, 32 };

            var macroY = new byte[] {
                0x96, 93, (byte)(sensitivityY % 256), (byte)(sensitivityY / 256),
                0xB6, 0xAD, 0xAC, 0xBF, 0xAD, 0xC1, 0xAD, 0xB6, 0x20, 0xAD, 0xE0, 0xAD, pointsCount, 0x32, 0xAE, 0xAD, 0,0,   3,0,   6,7,0,
                0x96, 93, 0,0,   6, 10,0,      // zero deltas
                0xB9, 93, 0xAD, 0xBA, 93, 32, 0x98, 93, 1, 0,  
                0xB9, 0xAC, 93,
                0xB7, 0x62, 0xAC,
                0xB6, 0xAC, 0x62,
                0x9E, 0xAC, (byte)(deadZone % 256), (byte)(deadZone / 256), 0xB6, 32, 0xAC,   0x9C, 32, (byte)(deadZone % 256), (byte)(deadZone / 256), 0xB8, 0x62, 32 };

            // Output records for each axis; their first byte is the invert-dependent value chosen
            // above, so inversion changes only this byte.
            var accelerationX = new byte[] { xAxisAcceleration, 0xAB, 0xB6, 0x67, 0xAB };
            var accelerationY = new byte[] { yAxisAcceleration, 0xAC, 0xB6, 0x68, 0xAC };

            var profileBytesInnerList = new List<byte[]>() { macroX, macroY };

            // The rotation magnitude is stored as a 16-bit value from Math.Abs(rotation), so -45
            // and 45 share the same bytes. A negative rotation adds the two extra bytes that
            // follow; this is the only place the sign is encoded.
            if (headerlessBt)
            {
                profileBytesInnerList.Add(new byte[]{
                    0x96, 0x20, (byte)(Math.Abs(rotation) % 256), (byte)(Math.Abs(rotation) / 256),
                    0x9C, 0x20, 108, 1
                });

                if (rotation < 0)
                    profileBytesInnerList.Add(new byte[]
                    {
                        0xBE, 0x20
                    });

                // The rotation record comes after both axis blocks and before the acceleration
                // records, so it operates on the values those blocks produced.
                profileBytesInnerList.Add(new byte[]
                {
                    0xE3, 0xAB, 0xAC, 0x20
                });
            }

            profileBytesInnerList.Add(accelerationX);
            profileBytesInnerList.Add(accelerationY);

            var macroTouchpadRotated = profileBytesInnerList.SelectMany(x => x).ToArray();

            // Wrapping the single flattened array in a list and flattening it again yields an
            // identical copy of macroTouchpadRotated.
            var profileMouseDeltaList = new List<byte[]> {macroTouchpadRotated};
            var macroMouseSpring = profileMouseDeltaList.SelectMany(x => x).ToArray();

            profileBytesList.Add(macroMouseSpring);

            profileBytesList.Add(new byte[] { 20, 4, 00 }); // exit

            // modeIndex is a byte, so the lower bound always holds and only values up to 19 get a
            // mode check. Here mode 0 also gets one, unlike in VirtualMouseMacroAnalogTemplate.
            if (modeIndex >= 0 && modeIndex <= 19)
            {
                // add mode check to decide whether to execute this macro
                var profileMacroMode = MacroCompiler.CompileProfileModeCheck(modeIndex);
                // The guarded payload here is the two bytes {5, 0}, so the length patched in below
                // is 2.
                var profileMacroModeExecuteInnerBytesList = new List<byte[]>() { new byte[]{5}, new byte[]{0} };    

                //                   calc profile and set real offset
                var profileInnerBytes = profileMacroModeExecuteInnerBytesList.SelectMany(x => x).ToArray();
                // Assumes CompileProfileModeCheck returns an array whose last two bytes are a
                // placeholder for the guarded payload length, which is written little-endian.
                profileMacroMode[profileMacroMode.Length - 2] = (byte) (profileInnerBytes.Length % 256);
                profileMacroMode[profileMacroMode.Length - 1] = (byte) (profileInnerBytes.Length / 256);

                // complete profile with mode check and initial touch check
                profileBytesList.Add(profileMacroMode);
                profileBytesList.Add(profileInnerBytes);
            }

            // Counts every byte appended so far, including the exit and mode-check bytes, because
            // the jump distance is measured from the end of the 3-byte record added next.
            int currentPos = XBUtils.GetListRangeElementsTotalSize(ref profileBytesList, 0, profileBytesList.Count);

            // The result is negative, and masking to the low 16 bits stores it in two's
            // complement. For example, a target of 25 with a current position of 120 gives -98,
            // stored as 0x9E, 0xFF.
            int miniProfile = mouseTrackPadVirtual - (currentPos + 3);

            byte miniProfileOffsetLowerByte = (byte)(miniProfile & 0xFF);
            byte miniProfileOffsetUpperByte = (byte)((miniProfile >> 8) & 0xFF);
            byte[] miniProfileOffset = new byte[] { 6, miniProfileOffsetLowerByte, miniProfileOffsetUpperByte };  
            profileBytesList.Add(miniProfileOffset);

            return profileBytesList.SelectMany(x => x).ToArray();
        }

        // release mouse trackball (just trackball friction)
        public static byte[] TrackPadSpringVirtualMouseReleaseTrackball(ControllerTypeEnum controllerType, BaseDirectionalAnalogGroup analogGroup,  REWASD_MACRO_COMMAND command, ushort controllerIndexBitmask, bool invertX, bool invertY)
        {
            if(!analogGroup.IsTrackballFriction)
                return new byte[1];
                
            var profByteList = new List<byte[]>();

            int normalizedHapticsDelta = 0;
            // Friction is clamped to 100, so normalizedHapticsDelta ranges from 1287 at friction 1
            // down to 0 at friction 100.
            ushort trackballFriction = analogGroup.TrackballFriction;

            if (trackballFriction > 100)
                trackballFriction = 100;
            
            byte xAxisAcceleration = 67; // - virtual *0.0f
            byte yAxisAcceleration = 69; // - virtual *0.0f
            
            if (invertX)
                xAxisAcceleration = 66;  // - virtual

            if (invertY)
                yAxisAcceleration = 68;  // - virtual

            // The zero check prevents division by zero and also leaves the delta at 0. Example:
            // friction 50 gives (1300 - 650) / 50 = 13, and friction 25 gives (1300 - 325) / 25 =
            // 39.
            if (trackballFriction > 0)
                normalizedHapticsDelta = (1300 - (trackballFriction * 1300 / 100)) / trackballFriction;

            // Prefix that runs before the back-reference target: it clears one variable and stores
            // normalizedHapticsDelta as a 16-bit little-endian value.
            profByteList.Add(new byte[] {
                0x96, 0x22, 0,0,
                0x96, 0x21, (byte)(normalizedHapticsDelta % 256), (byte)(normalizedHapticsDelta / 256),
                0xDE, 0x67, 0x68,    // - reset axis x y to ZERO
                0xA2, 0xB6, 0xA3, 0xA2,
                0xAE, 0xA2, 0,0, 3,0, 6,1,0,0 });   // this is for real trackball to release trackballs as touchpads change

            // Length of the prefix, 25 bytes with the current sequence; the closing record jumps
            // back to this offset.
            int currentPosMouseSpring = profByteList.SelectMany(x => x).ToArray().Length;

            var accelerationX = new byte[] { xAxisAcceleration, 0x67};  // - virtual *0.0f
            var accelerationY = new byte[] { yAxisAcceleration, 0x68};  // - virtual *0.0f

            // Trackpad read into variables 0xA0 and 0x9E, with the same Steam Deck conversion and
            // finger selector rules as in TrackPadSpringVirtualMouse.
            profByteList.Add(controllerType.IsSteamDeck() ? 
                MacroCompiler.ConvertSteamDeckTrackpadToSteamTrackpad(controllerIndexBitmask, 0xA0, 0x9E, command == REWASD_MACRO_COMMAND.m_get_left_finger ? (byte) 2 : (byte) 5, command == REWASD_MACRO_COMMAND.m_get_left_finger ? (byte) 3 : (byte) 6) : 
                new byte[] { (byte)command, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0xA0, 0x9E, 0xA4 });

             profByteList.Add(new byte[] {                // - finger1 active ?
                0x96, 0xA4, 0,0,
                0xAE, 0xA0, 0,0,   3,0,   6,4,0,  0x98, 0xA4, 1, 0,
                0xAE, 0x9E, 0,0,  3,0, 6,4,0,   0x98, 0xA4, 1, 0,
                0xAE, 0xA4, 2,0,  1,0,0 });

             profByteList.Add(accelerationX);
             profByteList.Add(accelerationY);
            
            // The three bytes labelled exit are followed by four more bytes that modify variable
            // 34 in the same record array.
            var exitMacro = new byte[] { 0x14, 04, 00, 0x98, 34,1,0 };
            profByteList.Add(exitMacro);        

            // The timed block is emitted only for positive friction, so zero friction yields a
            // program ending right after the exit record and the back-reference.
            if (trackballFriction > 0) {
                var mouseTimer = new byte[] {
                    0x96, 34, 0,0,
                    0xAC, 163, 1,0, 4,0, 0x9A, 163, 1,0,
                    0xB9, 103, 163, 0xBA, 103, 162, 0xB9, 104, 163, 0xBA, 104, 162 };  
                // Header for the timer body: it carries normalizedHapticsDelta and the byte length
                // of mouseTimer, 26 with the current sequence, both little-endian. Editing
                // mouseTimer stays consistent because the length is computed from the array.
                profByteList.Add (new byte[] { 0xAC, 34, (byte)(normalizedHapticsDelta % 256), (byte)(normalizedHapticsDelta / 256), (byte)(mouseTimer.Length % 256), (byte)(mouseTimer.Length / 256)} );
                profByteList.Add (mouseTimer);
                // Follows the timer body; it checks the two axis values and the counter in 0x9E in
                // the same shape as the finger check above.
                profByteList.Add( new byte[] {
                    0x96, 0x9E, 0,0,    
                    0xB6, 0xA0, 103, 0xBF, 0xA0, 0xAA, 0xA0, 1,0, 4,0, 0x98, 0x9E, 1,0,
                    0xB6, 0xA0, 104, 0xBF, 0xA0, 0xAA, 0xA0, 1,0, 4,0, 0x98, 0x9E, 1,0,
                    0xAE, 0x9E, 2,0,   3,0,   6,1,0,0 });
            }

            // Total size measured before the back-reference is appended, matching how the other
            // builders compute the jump distance.
            int currentPos = XBUtils.GetListRangeElementsTotalSize(ref profByteList, 0, profByteList.Count);

            int miniProfile = currentPosMouseSpring - (currentPos + 3);

            byte miniProfileOffsetLowerByte = (byte)(miniProfile & 0xFF);
            byte miniProfileOffsetUpperByte = (byte)((miniProfile >> 8) & 0xFF);
            byte[] miniProfileOffset = new byte[] { 6, miniProfileOffsetLowerByte, miniProfileOffsetUpperByte };  // - jump to enable mouse spring
            profByteList.Add(miniProfileOffset);

            return profByteList.SelectMany(x => x).ToArray();
        }

        // deltas acceleration calculation (called every 2ms)
        public static byte[] CalculateVirtualMouseDelta()
        {
            return new byte[] {  // IV * 2ms timer = time unit for 3rd-party acceleration speed
                0xB6, 0x4F, 0x49, 0xAE, 0x4B, 0, 0, 32, 0, 23, 0x50, 0xAA, 0x50, 128,62,20,0, 
                0xB9, 0x50, 0x4B, 0x9C, 0x50, 0, 8, 0x9E, 0x50, 0xE8, 3,
                0xB7, 0x4F, 0x50, 0xAC, 0x4F, 1, 0x80, 4,0, 0x96, 0x4F, 0,0x80, 0xAA, 0x4C, 1,0,3,0, 0xB9, 0x4F, 0x4F,
                0xB9, 0x4F, 0x4A,  0x9C, 0x4F, 0,0x80, 0xAA, 0x4D, 1,0,7,0, 0x9C, 0x4F, 0xFA,0,6,4,0,
                0x9C, 0x4F, 0xD0,2,  0x9E, 0x4F, 0,0x80, 0xAA, 0x4C, 1,0,4,0, 0x9E, 0x4F, 0,0x80,
                0xB9, 0x4F, 0x48, 0xBA, 0x4F, 0x49, 0x17, 0x50, 0xB8, 0x50, 0x47, 0xB9, 0x4F, 0x50,        0x9E, 0x4F, 0xE8, 0x03,
                0xB7, 0x46, 0x4F, 0xB6, 0x4F, 0x46,
                0x9E, 0x4F, 0,0x80, 0xAC, 0x4D, 1,0,8,0, 0x9E, 0x4F, 120,0, 0x9C, 0x4F, 120,0, 0xB6, 0x50, 0x4F, 0x9C, 0x50, 0, 0x80,
                0xB8, 0x46, 0x50, 8, 0x4E
            };
        }

        /// <summary>
        /// Builds a digital-button mouse program. A 45-byte setup block stores the mouse parameters
        /// and is the back-reference target. After it come a timer record carrying
        /// calculateMouseDeltaOffset, the command record, the exit record, one 8-byte record per
        /// usable mask condition, and the closing back-reference. maskItemConditions,
        /// controllerTypeList and controllerBitmaskList are read in parallel by position, so the
        /// last two lists need at least as many entries as the first.
        /// </summary>
        public static byte[] VirtualMouseMacroDigitalTemplate(ref List<MacroCompiler.MaskItemConditionCompiler> maskItemConditions, ref List<ControllerTypeEnum> controllerTypeList, ref List<int> controllerBitmaskList, byte command, byte mouseDeflection, byte mouseSensitivity, byte mouseAcceleration, byte mouseCurveDigital, byte mouseWheelDigital, long calculateMouseDeltaOffset)
        {
            var profileBytesList = new List<byte[]>();

            // Each parameter fills a 16-bit little-endian slot with a zero high byte, except
            // mouseDeflection, which fills the high byte: deflection 13 is stored as 13 * 256 =
            // 3328.
            var macroMouse = new byte[] {
                0x96, 70, 0,0, 0x96, 71, 0,0,
                0x96, 74, mouseSensitivity,0,
                0x96, 75, mouseAcceleration, 0,
                0x96, 76, mouseCurveDigital,0,
                0x96, 77, mouseWheelDigital,0,
                0x96, 72, 0,mouseDeflection,
                0xB6, 73, 72,  0xAC, 77, 1,0, 8,0, 0x98, 70, 120, 0, 0x9C, 70, 0, 0x80
            };
            // macroMouseSpring is the same array as macroMouse, not a copy; its length (45) is the
            // jump target.
            var macroMouseSpring = macroMouse;
            int macroMouseSpringSize = macroMouseSpring.Length;
            profileBytesList.Add(macroMouseSpring); 

            // The 64-bit offset is reduced to four little-endian bytes, so only its low 32 bits
            // reach the program.
            var calcMouseDeltaLowerByte = (byte)(calculateMouseDeltaOffset & 0xFF);
            var calcMouseDeltaMiddleLowerByte = (byte)((calculateMouseDeltaOffset >> 8) & 0xFF);
            var calcMouseDeltaMiddleUpperByte = (byte)((calculateMouseDeltaOffset >> 16) & 0xFF);
            var calcMouseDeltaUpperByte = (byte)((calculateMouseDeltaOffset >> 24) & 0xFF);
            profileBytesList.Add(new byte[] { 0x0B, 78, calcMouseDeltaLowerByte, calcMouseDeltaMiddleLowerByte, 
                                              calcMouseDeltaMiddleUpperByte, calcMouseDeltaUpperByte });  // - timer

            profileBytesList.Add(new byte[] { command, 79 });

            profileBytesList.Add(new byte[] { 0x17, 71, 0x14, 0x02, 00 }); // exit


            // Conditions are emitted only when the list is non-empty and
            // XBUtils.IsMaskItemConditionsValid accepts the whole set; otherwise no condition
            // records are written.
            if ((maskItemConditions.Count > 0) && XBUtils.IsMaskItemConditionsValid(maskItemConditions, controllerTypeList, controllerBitmaskList))
            {
                int maskItemConditionIndex = 0;
                // maskItemConditionIndex advances on every iteration, including skipped ones, so
                // each condition stays paired with the controller type and bitmask at its own
                // position.
                foreach (var maskItemCondition in maskItemConditions)
                {
                    var index = -1;
                    int controllerBitmask = controllerBitmaskList[maskItemConditionIndex];

                    if (maskItemCondition.ControllerFamily.IsGamepad() && MacroCompiler.IsGamepadButtonValid(maskItemCondition.GamepadButton, controllerTypeList[maskItemConditionIndex], maskItemCondition.IsTiltMode))
                    {
                        // A global virtual button uses its virtual index and forces the bitmask to
                        // 0, so the record addresses a variable instead of a controller.
                        if (maskItemCondition.VirtualGlobalButton.IsGlobal)
                        {
                            index = (int)maskItemCondition.VirtualGlobalButton.GetVirtualGlobalButtonIndex(); // get the virtual index
                            controllerBitmask = 0; // variable index
                        }
                        else
                        {
                            // this is the gamepad button
                            index = (byte)MacroCompiler.GetGamepadButtonIndex(maskItemCondition.GamepadButton, controllerTypeList[maskItemConditionIndex], maskItemCondition.IsTiltMode, false, false);
                        }
                    }
                    else if (maskItemCondition.ControllerFamily.IsKeyboardOrMouse() && KeyScanCodeV2.IsPeripheralValid(maskItemCondition.KeyScanCode))
                    {
                        if (maskItemCondition.VirtualGlobalButton.IsGlobal)
                        {
                            index = (int)maskItemCondition.VirtualGlobalButton.GetVirtualGlobalButtonIndex(); // get the virtual index
                            controllerBitmask = 0; // variable index
                        }
                        else
                        {
                            // this is the keyboard scancode
                            index = (byte)((maskItemCondition.KeyScanCode.IsMouse ? (ushort)KeyScanCodeV2.GetMouseServiceButton(maskItemCondition.KeyScanCode) : (ushort)KeyScanCodeV2.GetIndex(maskItemCondition.KeyScanCode)) - 1);
                        }
                    }

                    // -1 remains only when neither the gamepad branch nor the keyboard/mouse
                    // branch accepted the condition; such conditions produce no record.
                    if (index == -1)
                    {
                        maskItemConditionIndex++;
                        continue;
                    }

                    // Each condition becomes an 8-byte record: a fixed first byte, the bitmask and
                    // index as 16-bit little-endian values, then the fixed trailing bytes 1, 0, 0.
                    var profileInnerData = new List<byte[]> 
                    { new byte[] { 0x1E, (byte) (controllerBitmask % 256), (byte) (controllerBitmask / 256), (byte) (index % 256), (byte) (index / 256), 1, 0, 0 }}; 

                    maskItemConditionIndex++; 
                    profileBytesList.Add(profileInnerData.SelectMany(x => x).ToArray());
                }
            }

            int currentPos = XBUtils.GetListRangeElementsTotalSize(ref profileBytesList, 0, profileBytesList.Count);

            // Example: with no condition records, the bytes so far are 45 + 6 + 2 + 5 = 58, so the
            // offset is 45 - 61 = -16, stored as 0xF0, 0xFF.
            int miniProfile = macroMouseSpringSize - (currentPos + 3);

            byte miniProfileOffsetLowerByte = (byte)(miniProfile & 0xFF);
            byte miniProfileOffsetUpperByte = (byte)((miniProfile >> 8) & 0xFF);
            byte[] miniProfileOffset = new byte[] { 6, miniProfileOffsetLowerByte, miniProfileOffsetUpperByte }; 
            profileBytesList.Add(miniProfileOffset);

            return profileBytesList.SelectMany(x => x).ToArray();
        }

        // compiles the running profile
        public static byte[] VirtualMouseMacroAnalogTemplate(ushort controllerIndexBitmask, bool isTiltMode, ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints, GamepadButton gamepadButton, ushort sensitivity, byte command, byte curve, byte modeIndex, bool additionalStickNativeMode, short rotation = 0)
        {            
            var profileBytesList = new List<byte[]>();
            byte pointsCount = (byte)deflectionPoints.Count;

            var profileInnerDataFirstList = new List<byte[]>();

            switch (gamepadButton)
            {
                // Left and right directions of a stick share the read, with the two variable bytes
                // in 0x48, 0x52 order; up and down use the reverse order, so one template body
                // serves both axes.
                case GamepadButton.BTN_LEFT_THUMBSTICK_LEFT:
                case GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT:
                    profileInnerDataFirstList.Add(
                        new byte[] {
                            0x2A, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0x48, 0x52
                        });
                    break;
                case GamepadButton.BTN_LEFT_THUMBSTICK_UP:
                case GamepadButton.BTN_LEFT_THUMBSTICK_DOWN:
                    profileInnerDataFirstList.Add(
                        new byte[] {
                            0x2A, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0x52, 0x48
                        });
                    break;

                case GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT:
                    profileInnerDataFirstList.Add(
                        new byte[] {
                            0x2B, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0x48, 0x52
                        });
                    // additionalStickNativeMode adds an extra record only for the right stick.
                    if (additionalStickNativeMode)
                        profileInnerDataFirstList.Add(MacroCompiler.ApplyAdditionalStickAxisToAnotherStick(controllerIndexBitmask, 0x48, 0x52));
                    break;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_UP:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN:
                    profileInnerDataFirstList.Add(
                        new byte[] {
                            0x2B, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0x52, 0x48
                        });
                    if (additionalStickNativeMode)
                        profileInnerDataFirstList.Add(MacroCompiler.ApplyAdditionalStickAxisToAnotherStick(controllerIndexBitmask, 0x52, 0x48));
                    break;

                // The third stick is read with two records whose trailing 0/1 flags are swapped
                // between X and Y directions. The block after them uses the little-endian pair
                // 255, 127, which is 0x7FFF.
                case GamepadButton.BTN_THUMBSTICK_3_UP:
                case GamepadButton.BTN_THUMBSTICK_3_DOWN:
                case GamepadButton.BTN_THUMBSTICK_3_LEFT:
                case GamepadButton.BTN_THUMBSTICK_3_RIGHT:
                    // common part
                    if (!gamepadButton.IsAdditionalStickDirectionYAxis())
                    {
                        profileInnerDataFirstList.Add(new byte[] {
                            0x24, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0x48, 0,
                            0x24, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0x52, 1
                        });
                    }
                    else
                    {
                        profileInnerDataFirstList.Add(new byte[] {
                            0x24, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0x48, 1,
                            0x24, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0x52, 0
                        });
                    }
                 
                 profileInnerDataFirstList.Add(new byte[] {
                        0xA6, 0x48, 2,0,  0xA4, 0x48, (byte)(255), (byte)(127),
                        0xA6, 0x52, 2,0,  0xA4, 0x52, (byte)(255), (byte)(127)
                    });
                    break;

                // Triggers differ only in the trailing 0 (left) or 1 (right) of the read record.
                case GamepadButton.BTN_LEFT_TRIGGER:
                    profileInnerDataFirstList.Add(new byte[] { 0x24, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0x48, 0 });
                    break;
                case GamepadButton.BTN_RIGHT_TRIGGER:
                    profileInnerDataFirstList.Add(new byte[] { 0x24, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0x48, 1 });
                    break;

                case GamepadButton.BTN_GYRO_TILT_LEFT:
                case GamepadButton.BTN_GYRO_TILT_RIGHT:
                    if (!isTiltMode)
                        return null;
                    profileInnerDataFirstList.Add(new byte[] { 0x2C, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0x48, 0x52 });
                    break;
                case GamepadButton.BTN_GYRO_TILT_UP:
                case GamepadButton.BTN_GYRO_TILT_DOWN:
                    if (!isTiltMode)
                        return null;
                    profileInnerDataFirstList.Add(new byte[] { 0x2C, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0x52, 0x48 });
                    break;

                default:
                    return null;
            }

            // Rotation is applied only to stick directions, never to triggers or tilt. The
            // encoding matches TrackPadSpringVirtualMouse but uses variable 0x21, and the
            // axis-order bytes of the final record follow the same X/Y split as the input read.
            if (rotation != 0 && rotation >= -90 && rotation <= 90)
            {
                if (gamepadButton.IsLeftStickDirectionXAxis()
                    || gamepadButton.IsLeftStickDirectionYAxis()
                    || gamepadButton.IsRightStickDirectionXAxis()
                    || gamepadButton.IsRightStickDirectionYAxis()
                    || gamepadButton.IsAdditionalStickDirectionXAxis()
                    || gamepadButton.IsAdditionalStickDirectionYAxis())
                {
                    profileInnerDataFirstList.Add(new byte[]{
                        0x96, 0x21, (byte)(Math.Abs(rotation) % 256), (byte)(Math.Abs(rotation) / 256),
                        0x9C, 0x21, 108, 1
                    });

                    if (rotation < 0)
                        profileInnerDataFirstList.Add(new byte[]
                        {
                            0xBE, 0x21
                        });

                    if (gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_LEFT ||
                        gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT ||
                        gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT ||
                        gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT ||
                        gamepadButton == GamepadButton.BTN_THUMBSTICK_3_LEFT ||
                        gamepadButton == GamepadButton.BTN_THUMBSTICK_3_RIGHT)
                    {
                        profileInnerDataFirstList.Add(new byte[]
                        {
                            0xE3, 0x48, 0x52, 0x21,
                        });
                    }

                    if (gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_UP ||
                        gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_DOWN ||
                        gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_UP ||
                        gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN ||
                        gamepadButton == GamepadButton.BTN_THUMBSTICK_3_UP ||
                        gamepadButton == GamepadButton.BTN_THUMBSTICK_3_DOWN)
                    {
                        profileInnerDataFirstList.Add(new byte[]
                        {
                            0xE3, 0x52, 0x48, 0x21,
                        });
                    }
                }
            }

            var profileInnerDataFirst = profileInnerDataFirstList.SelectMany(x => x).ToArray();

            // Byte 11 holds the curve and byte 12 the command flag, which is 0 below command 70
            // and 1 from 70 upward.
            var profileDataInner1 = new byte[] {
                0x96, 74, 0,0,
                0x96, 75, 0,0, 0xEA, 74, 75, 0, 0 };    // - 11 = x curve 

            profileDataInner1[2] = (byte)(sensitivity % 256);
            profileDataInner1[3] = (byte)(sensitivity / 256);
            profileDataInner1[11] = curve;
            profileDataInner1[12] = (byte)(command < 70 ? 0 : 1);

            var calcPos1 = profileDataInner1;

            // InitDeflection and the sensitivity setup are appended before currentPos is measured,
            // so they sit before the back-reference target.
            profileBytesList.Add(MacroCompiler.InitDeflection(ref deflectionPoints)); // profileData1

            profileBytesList.Add(calcPos1);  // profileData1

            // store deflection data i need for analog emulation
            if (command >= 70 && command <= 73)
            {
                profileBytesList.Add(new byte[] { 0x96, 0x20, 120, 0, (byte)command, 0x20 });
            }


            // For tilt directions, the 0xA0 read lies before the jump target, while the matching
            // 0x9F read is appended after it.
            if (gamepadButton.IsGyroTiltDirection())
            {
                profileBytesList.Add(MacroCompiler.SetVarGlobalBitToLocal(0x24, 0xA0,
                    MacroCompiler.GetFirstNonZeroBit(controllerIndexBitmask))); // read current
            }

            // Back-reference target for this program; every byte appended from here on follows the
            // offset the back-reference points to.
            int currentPos = profileBytesList.SelectMany(x => x).ToArray().Length;

            if (gamepadButton.IsGyroTiltDirection())
            {
                profileBytesList.Add(MacroCompiler.SetVarGlobalBitToLocal(0x24, 0x9F,
                    MacroCompiler.GetFirstNonZeroBit(controllerIndexBitmask))); // read current

                var gyroHeader = new byte[]  // lets detect gyro values are present and enable emulation else stop it
                {
                    0xBD, 0x9F, 0xA0, 6, 0, /* coordsBothAxisCondIgnoreAxisType */ 
                    0xB6, 0xA0, 0x9F, 6, 3, 0, 6, 0, 0  /* gyroToStick disc:absFreeMotionTriple.4 */
                };

                // Same curve and command flag as profileDataInner1; its 5-byte length is written
                // into the last two bytes of gyroHeader.
                var gyroMiniProfileFirst = new byte[] {  0xEA, 74, 75, 0, 0 };
                gyroMiniProfileFirst[3] = curve;
                gyroMiniProfileFirst[4] = (byte)(command < 70 ? 0 : 1);

                var gyroMiniProfilePayloadSize = gyroMiniProfileFirst.Length;
                gyroHeader[gyroHeader.Length - 2] = (byte)(gyroMiniProfilePayloadSize % 256);
                gyroHeader[gyroHeader.Length - 1] = (byte)(gyroMiniProfilePayloadSize / 256);

                profileBytesList.Add(gyroHeader);  // disc:absFreeMotionTriple.4
                profileBytesList.Add(gyroMiniProfileFirst);
            }

            // stick ? or trigger?
            var profileDataInner = new byte[] {
                0xC4, 72, 7,0,  0x96, 73, 0,0,  6,0,0 };

            var activeFlagFirst = new List<byte[]>
            {
                new byte[] { 0xBF, 72, 0xB6, 0x50, 72}
            };

            // Stick and tilt directions get six extra flag bytes that triggers do not, which
            // changes the size computed below.
            if (gamepadButton.IsAnyStickOrGyroTiltDirection()) 
            {
                activeFlagFirst.Add(new byte[] {
                    0xbf, 82, 0xde, 0x50, 82, 0x50
                });
            }

            var macroFlag = activeFlagFirst.SelectMany(x => x).ToArray();

            // common * his timer with right sign = ( deflect / SP ) then *sens.
            var profileInnerData1 = new byte[] {
                0xB6, 73, 0x50,
                0xE0, 73, (byte)pointsCount, 0x32, 
                
                0xAE, 0x50, 0,0, 
                9,0,
                0xB9, 72, 73,   
                0xBA, 72, 0x50, 
                6,4,0, 
                
                0x96, 72, 0,0 // inner values of EnableStick-Timer
            };

            var profileInnerData2 = new byte[] {
                0xEB, 73, 72 ,  
                0x4F, 0xAE, 0x4F, 0,0, 2,0, command, 0x4F   // finish
            };

            profileDataInner[profileDataInner.Length - 2] = (byte)((macroFlag.Length + profileInnerData1.Length) % 256);
            profileDataInner[profileDataInner.Length - 1] = (byte)((macroFlag.Length + profileInnerData1.Length) / 256);

            // Right, up and both trigger directions switch the first byte to 0xC3 and raise byte 2
            // from 7 to 9; left and down keep the defaults.
            if (gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT ||
                gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_UP ||
                gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT ||
                gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_UP ||
                gamepadButton == GamepadButton.BTN_THUMBSTICK_3_RIGHT ||
                gamepadButton == GamepadButton.BTN_THUMBSTICK_3_UP ||
                gamepadButton == GamepadButton.BTN_LEFT_TRIGGER ||
                gamepadButton == GamepadButton.BTN_RIGHT_TRIGGER)
            {
                profileDataInner[0] = 0xC3;
                profileDataInner[2] += 2; // increase size on flags profile            
            }

            if (gamepadButton.IsAnyGyroTiltDirection())
            {
                if (isTiltMode)
                {
                    // In tilt mode, tilt right and tilt down get the same switch as the positive
                    // stick directions.
                    if (gamepadButton == GamepadButton.BTN_GYRO_TILT_RIGHT ||
                        gamepadButton == GamepadButton.BTN_GYRO_TILT_DOWN)
                    {
                        profileDataInner[0] = 0xC3;
                        profileDataInner[2] += 2;
                    }
                }
                else
                {
                    if (gamepadButton == GamepadButton.BTN_GYRO_TILT_RIGHT ||
                        gamepadButton == GamepadButton.BTN_GYRO_TILT_UP)
                    {
                        profileDataInner[0] = 0xC3;
                        profileDataInner[2] += 2;
                    }
                }
            }

            //  check if analog data really changes before update stick
            //  calc deflection delta                 // powerful acceleration logic
            var profileBytesListInner = new List<byte[]> { profileDataInner,
                macroFlag,
                profileInnerData1,
                profileInnerData2 };

            var miniProfileMacro = profileBytesListInner.SelectMany(x => x).ToArray();

            if (gamepadButton.IsGyroTiltDirection())
            {
                // For tilt directions, a leading record carries the combined length of the
                // input-read bytes and the sub-block, so it must be built after both are final.
                profileBytesList.Add(new byte[] {
                    0xAE, 0x9F, 0,0, 3,0, 6,
                    // length
                    (byte)((profileInnerDataFirst.Length + miniProfileMacro.Length) % 256), (byte)((profileInnerDataFirst.Length + miniProfileMacro.Length) / 256)
                });
            }

            profileBytesList.Add(profileInnerDataFirst);
            profileBytesList.Add(miniProfileMacro);

            // Here only modes 1..19 add a check, so mode 0 means the program runs without one; the
            // guarded payload is a single zero byte.
            if (modeIndex >= 1 && modeIndex <= 19)
            {
                // add mode check to decide whether to execute this macro
                var profileMacroMode = MacroCompiler.CompileProfileModeCheck(modeIndex);
                var profileMacroModeExecuteInnerBytesList = new List<byte[]>() { new byte[]{0} };

                //                   calc profile and set real offset
                var profileInnerBytes = profileMacroModeExecuteInnerBytesList.SelectMany(x => x).ToArray();
                profileMacroMode[profileMacroMode.Length - 2] = (byte) (profileInnerBytes.Length % 256);
                profileMacroMode[profileMacroMode.Length - 1] = (byte) (profileInnerBytes.Length / 256);

                // complete profile with mode check and initial touch check
                profileBytesList.Add(profileMacroMode);
                profileBytesList.Add(profileInnerBytes);
            }

            var exitMacro = new byte[] { 0x14, 02, 00 };        // - stop timer. 
            profileBytesList.Add(exitMacro);

            int innerCurrentPos = XBUtils.GetListRangeElementsTotalSize(ref profileBytesList, 0, profileBytesList.Count);

            // currentPos is measured before the mode check, exit and tilt blocks, so the
            // back-reference distance covers all of them.
            int miniProfile = currentPos - (innerCurrentPos + 3);

            byte miniProfileOffsetLowerByte = (byte)(miniProfile & 0xFF);
            byte miniProfileOffsetUpperByte = (byte)((miniProfile >> 8) & 0xFF);
            byte[] miniProfileOffset = new byte[] { 6, miniProfileOffsetLowerByte, miniProfileOffsetUpperByte };  // - jump to enable mouse spring
            profileBytesList.Add(miniProfileOffset);

            return profileBytesList.SelectMany(x => x).ToArray();
        }

 
        /// <summary>
        /// Entry point for analog mouse output. It returns null for mapped-key bytes that are not
        /// analog mouse keys. Otherwise it normalises sensitivity and derives the command byte.
        /// Tilt directions outside tilt mode go to MacroCompiler.GyroVirtualMouseDirection, the
        /// only path that handles them, since the template returns null for that case. All other
        /// inputs go to VirtualMouseMacroAnalogTemplate, whose null for unsupported buttons is
        /// passed through.
        /// </summary>
        public static byte[] CompileVirtualMouseAnalogBytes(ushort controllerIndexBitmask, bool isTiltMode, byte mappedKeysByte, GamepadButton gamepadButton, ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints, bool additionalStickNativeMode, Performance performance, byte mouseSensitivity = 4, byte wheelDeflection = 13, REWASD_CURVE_TYPE curve = REWASD_CURVE_TYPE.XBEliteCurveParabolic, byte modeIndex = 0, short rotation = 0)
        {
            if(!KeyScanCodeV2.IsMappedKeyByteMouseAnalog(mappedKeysByte))
                return null;
            
            // A sensitivity of 0 becomes the default 4, and anything above 100 is clamped to 100.
            if (mouseSensitivity == 0)
                mouseSensitivity = 4;

            if (mouseSensitivity > 100)
                mouseSensitivity = 100;

            // Maps the key byte onto commands from 66: 240 gives 66 and 244 gives 70. Commands 70
            // and above take wheelDeflection as their deflection instead of mouseSensitivity.
            byte mouseCommand = (byte) ((mappedKeysByte - 240) + 66);

            var mouseDeflection = mouseCommand >= 70 ? wheelDeflection : mouseSensitivity;

            byte[] bytes;
            if (gamepadButton.IsAnyGyroTiltDirection() && !isTiltMode)
            {
                bytes = MacroCompiler.GyroVirtualMouseDirection(controllerIndexBitmask, ref deflectionPoints, gamepadButton, mouseDeflection, mouseCommand, performance, modeIndex);
            }
            else
            {
                bytes = VirtualMouseMacroAnalogTemplate(controllerIndexBitmask, isTiltMode, ref deflectionPoints, gamepadButton, mouseDeflection, mouseCommand, (byte) curve, modeIndex, additionalStickNativeMode, rotation);
            }

            return bytes;
        }
    }
}
