/*
 * Gives names to fixed slots of the shared SCAN_CODE_TABLE and converts between the mouse slots
 * and the JALRALIA_MOUSE_BUTTON values of the mouse service. Each named property reads its slot
 * again on every access, so it returns whatever the table holds at that moment, and it fails when
 * read if the table is shorter than the slot index; the highest slot named here is 309.
 * FindMouseServiceButtonIndexByKeyScanCode maps a code to a service value. GetMousePressedButtons
 * goes the other way, turning a button bit mask into codes through
 * FindKeyScanCodeByServiceMouseButton.
 */
using System.Collections.Generic;
using BelsaZo;

namespace XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes
{
    public partial class KeyScanCodeV2 : BaseRewasdMapping
    {
        /// <summary>
        /// NoMap, like NoInheritance, is a plain table entry here; nothing in this file treats it
        /// specially, and FindMouseServiceButtonIndexByKeyScanCode throws for both.
        /// </summary>
        public static KeyScanCodeV2 NoMap => SCAN_CODE_TABLE[0];
        public static KeyScanCodeV2 DikW => SCAN_CODE_TABLE[17];
        public static KeyScanCodeV2 DikA => SCAN_CODE_TABLE[30];
        public static KeyScanCodeV2 DikS => SCAN_CODE_TABLE[31];
        public static KeyScanCodeV2 DikD => SCAN_CODE_TABLE[32];
        public static KeyScanCodeV2 NoInheritance => SCAN_CODE_TABLE[85];
        public static KeyScanCodeV2 PrevTrack => SCAN_CODE_TABLE[144];
        public static KeyScanCodeV2 NextTrack => SCAN_CODE_TABLE[153];
        public static KeyScanCodeV2 NumpadEnter => SCAN_CODE_TABLE[156];
        public static KeyScanCodeV2 PlayPause => SCAN_CODE_TABLE[162];
        public static KeyScanCodeV2 VolDown => SCAN_CODE_TABLE[174];
        public static KeyScanCodeV2 VolUp => SCAN_CODE_TABLE[176];
        public static KeyScanCodeV2 Pause => SCAN_CODE_TABLE[197];
        public static KeyScanCodeV2 Break => SCAN_CODE_TABLE[198];
        public static KeyScanCodeV2 DikUp => SCAN_CODE_TABLE[200];
        public static KeyScanCodeV2 DikLeft => SCAN_CODE_TABLE[203];
        public static KeyScanCodeV2 DikRight => SCAN_CODE_TABLE[205];
        public static KeyScanCodeV2 DikDown => SCAN_CODE_TABLE[208];
        public static KeyScanCodeV2 DikWebBack => SCAN_CODE_TABLE[234];
        public static KeyScanCodeV2 DikWebHome => SCAN_CODE_TABLE[178];
        public static KeyScanCodeV2 LWin => SCAN_CODE_TABLE[219];
        /// <summary>
        /// The mouse movement, wheel and button entries occupy slots 240 to 252. These thirteen are
        /// the only codes FindMouseServiceButtonIndexByKeyScanCode accepts.
        /// </summary>
        public static KeyScanCodeV2 MouseXLeft => SCAN_CODE_TABLE[240];
        public static KeyScanCodeV2 MouseXRight => SCAN_CODE_TABLE[241];
        public static KeyScanCodeV2 MouseYUp => SCAN_CODE_TABLE[242];
        public static KeyScanCodeV2 MouseYDown => SCAN_CODE_TABLE[243];
        public static KeyScanCodeV2 MouseWheelLeft => SCAN_CODE_TABLE[244];
        public static KeyScanCodeV2 MouseWheelRight => SCAN_CODE_TABLE[245];
        public static KeyScanCodeV2 MouseWheelUp => SCAN_CODE_TABLE[246];
        public static KeyScanCodeV2 MouseWheelDown => SCAN_CODE_TABLE[247];
        public static KeyScanCodeV2 MouseButtonLeft => SCAN_CODE_TABLE[248];
        public static KeyScanCodeV2 MouseButtonRight => SCAN_CODE_TABLE[249];
        public static KeyScanCodeV2 MouseButtonMiddle => SCAN_CODE_TABLE[250];
        public static KeyScanCodeV2 MouseButtonX1 => SCAN_CODE_TABLE[251];
        public static KeyScanCodeV2 MouseButtonX2 => SCAN_CODE_TABLE[252];
        /// <summary>
        /// Gamepad entries start at slot 256 and run one after another, except that slot 268 is
        /// skipped between GamepadButton12 and GamepadButtonDpadUp.
        /// </summary>
        public static KeyScanCodeV2 GamepadButton1 => SCAN_CODE_TABLE[256];
        public static KeyScanCodeV2 GamepadButton2 => SCAN_CODE_TABLE[257];
        public static KeyScanCodeV2 GamepadButton3 => SCAN_CODE_TABLE[258];
        public static KeyScanCodeV2 GamepadButton4 => SCAN_CODE_TABLE[259];
        public static KeyScanCodeV2 GamepadButton5 => SCAN_CODE_TABLE[260];
        public static KeyScanCodeV2 GamepadButton6 => SCAN_CODE_TABLE[261];
        public static KeyScanCodeV2 GamepadButton7 => SCAN_CODE_TABLE[262];
        public static KeyScanCodeV2 GamepadButton8 => SCAN_CODE_TABLE[263];
        public static KeyScanCodeV2 GamepadButton9 => SCAN_CODE_TABLE[264];
        public static KeyScanCodeV2 GamepadButton10 => SCAN_CODE_TABLE[265];
        public static KeyScanCodeV2 GamepadButton11 => SCAN_CODE_TABLE[266];
        public static KeyScanCodeV2 GamepadButton12 => SCAN_CODE_TABLE[267];
        public static KeyScanCodeV2 GamepadButtonDpadUp => SCAN_CODE_TABLE[269];
        public static KeyScanCodeV2 GamepadButtonDpadDown => SCAN_CODE_TABLE[270];
        public static KeyScanCodeV2 GamepadButtonDpadLeft => SCAN_CODE_TABLE[271];
        public static KeyScanCodeV2 GamepadButtonDpadRight => SCAN_CODE_TABLE[272];
        public static KeyScanCodeV2 GamepadButtonTriggerLeft => SCAN_CODE_TABLE[273];
        public static KeyScanCodeV2 GamepadButtonTriggerRight => SCAN_CODE_TABLE[274];
        public static KeyScanCodeV2 GamepadButtonLeftStickUp => SCAN_CODE_TABLE[275];
        public static KeyScanCodeV2 GamepadButtonLeftStickDown => SCAN_CODE_TABLE[276];
        public static KeyScanCodeV2 GamepadButtonLeftStickLeft => SCAN_CODE_TABLE[277];
        public static KeyScanCodeV2 GamepadButtonLeftStickRight => SCAN_CODE_TABLE[278];
        public static KeyScanCodeV2 GamepadButtonRightStickUp => SCAN_CODE_TABLE[279];
        public static KeyScanCodeV2 GamepadButtonRightStickDown => SCAN_CODE_TABLE[280];
        public static KeyScanCodeV2 GamepadButtonRightStickLeft => SCAN_CODE_TABLE[281];
        public static KeyScanCodeV2 GamepadButtonRightStickRight => SCAN_CODE_TABLE[282];
        public static KeyScanCodeV2 GamepadTouchpadTapLeft => SCAN_CODE_TABLE[283];
        public static KeyScanCodeV2 GamepadTouchpadTapRight => SCAN_CODE_TABLE[284];
        public static KeyScanCodeV2 GamepadTouchpadTapCenter => SCAN_CODE_TABLE[285];
        public static KeyScanCodeV2 GamepadTouchpadMultiTap => SCAN_CODE_TABLE[286];
        public static KeyScanCodeV2 GamepadTouchpadZoomIn => SCAN_CODE_TABLE[287];
        public static KeyScanCodeV2 GamepadTouchpadZoomOut => SCAN_CODE_TABLE[288];
        public static KeyScanCodeV2 GamepadTouchpadSwipeOneFingerUp => SCAN_CODE_TABLE[289];
        public static KeyScanCodeV2 GamepadTouchpadSwipeOneFingerDown => SCAN_CODE_TABLE[290];
        public static KeyScanCodeV2 GamepadTouchpadSwipeOneFingerLeft => SCAN_CODE_TABLE[291];
        public static KeyScanCodeV2 GamepadTouchpadSwipeOneFingerRight => SCAN_CODE_TABLE[292];
        public static KeyScanCodeV2 GamepadTouchpadSwipeTwoFingersUp => SCAN_CODE_TABLE[293];
        public static KeyScanCodeV2 GamepadTouchpadSwipeTwoFingersDown => SCAN_CODE_TABLE[294];
        public static KeyScanCodeV2 GamepadTouchpadSwipeTwoFingersLeft => SCAN_CODE_TABLE[295];
        public static KeyScanCodeV2 GamepadTouchpadSwipeTwoFingersRight => SCAN_CODE_TABLE[296];
        public static KeyScanCodeV2 GamepadTouchpadLeft => SCAN_CODE_TABLE[297];
        public static KeyScanCodeV2 GamepadTouchpadUp => SCAN_CODE_TABLE[298];
        public static KeyScanCodeV2 GamepadTouchpadRight => SCAN_CODE_TABLE[299];
        public static KeyScanCodeV2 GamepadTouchpadDown => SCAN_CODE_TABLE[300];
        /// <summary>
        /// Despite their names, MouseFlickLeft and MouseFlickRight sit among the gamepad slots and
        /// are not among the codes the mouse mapping below accepts.
        /// </summary>
        public static KeyScanCodeV2 MouseFlickLeft => SCAN_CODE_TABLE[301];
        public static KeyScanCodeV2 MouseFlickRight => SCAN_CODE_TABLE[302];
        public static KeyScanCodeV2 GamepadTouchClick => SCAN_CODE_TABLE[303];
        /// <summary>
        /// The six virtual gyro entries take slots 304 to 309, the last slots named in this file.
        /// </summary>
        public static KeyScanCodeV2 VirtualGyroPitchPlus => SCAN_CODE_TABLE[304];
        public static KeyScanCodeV2 VirtualGyroPitchMinus => SCAN_CODE_TABLE[305];
        public static KeyScanCodeV2 VirtualGyroRollPlus => SCAN_CODE_TABLE[306];
        public static KeyScanCodeV2 VirtualGyroRollMinus => SCAN_CODE_TABLE[307];
        public static KeyScanCodeV2 VirtualGyroYawPlus => SCAN_CODE_TABLE[308];
        public static KeyScanCodeV2 VirtualGyroYawMinus => SCAN_CODE_TABLE[309];

        /// <summary>
        /// Checks the argument against each of the thirteen mouse entries in turn, using the ==
        /// comparison of KeyScanCodeV2, and returns the service value of the first match. The five
        /// buttons map to JalraLiaMouseButton1 through JalraLiaMouseButton5, and each axis or wheel
        /// direction maps to the service member with the same direction. Because every property
        /// re-reads the table, the comparison is made against the table's current entries.
        /// </summary>
        public static JALRALIA_MOUSE_BUTTON FindMouseServiceButtonIndexByKeyScanCode(KeyScanCodeV2 keyScanCode)
        {
            if (keyScanCode == MouseButtonLeft)
                return JALRALIA_MOUSE_BUTTON.JalraLiaMouseButton1;

            if (keyScanCode == MouseButtonRight)
                return JALRALIA_MOUSE_BUTTON.JalraLiaMouseButton2;

            if (keyScanCode == MouseButtonMiddle)
                return JALRALIA_MOUSE_BUTTON.JalraLiaMouseButton3;

            if (keyScanCode == MouseButtonX1)
                return JALRALIA_MOUSE_BUTTON.JalraLiaMouseButton4;

            if (keyScanCode == MouseButtonX2)
                return JALRALIA_MOUSE_BUTTON.JalraLiaMouseButton5;

            if (keyScanCode == MouseXLeft)
                return JALRALIA_MOUSE_BUTTON.JalraLiaMouseXLeft;

            if (keyScanCode == MouseXRight)
                return JALRALIA_MOUSE_BUTTON.JalraLiaMouseXRight;

            if (keyScanCode == MouseYUp)
                return JALRALIA_MOUSE_BUTTON.JalraLiaMouseYUp;

            if (keyScanCode == MouseYDown)
                return JALRALIA_MOUSE_BUTTON.JalraLiaMouseYDown;

            if (keyScanCode == MouseWheelLeft)
                return JALRALIA_MOUSE_BUTTON.JalraLiaMouseWheelLeft;

            if (keyScanCode == MouseWheelRight)
                return JALRALIA_MOUSE_BUTTON.JalraLiaMouseWheelRight;

            if (keyScanCode == MouseWheelUp)
                return JALRALIA_MOUSE_BUTTON.JalraLiaMouseWheelUp;

            if (keyScanCode == MouseWheelDown)
                return JALRALIA_MOUSE_BUTTON.JalraLiaMouseWheelDown;


            // Any other code ends here, for example a keyboard key, a gamepad entry,
            // MouseFlickLeft or NoMap. Callers must pass only mouse codes or catch
            // System.Exception.
            throw new System.Exception("FindMouseServiceButtonIndexByKeyScanCode get invalid KeyScanCodeV2");
        }

        /// <summary>
        /// Turns a mouse button bit mask into the list of pressed button codes. Bit i maps to the
        /// service button with enum value i, so bit 0 is JalraLiaMouseButton1 only if that enum
        /// member has value 0.
        /// </summary>
        public static List<KeyScanCodeV2> GetMousePressedButtons(byte buttons)
        {
            // A new list is built on each call. A mask of 0 gives an empty list, not null.
            var pressedKeys = new List<KeyScanCodeV2>();
            // Only bits 0 through 4 are read, one for each of the five button slots. Bits 5 to 7
            // are ignored, so a mask of 0xE0 also gives an empty list.
            for (byte i = 0; i <= 4; i++)
            {
                // The masked value is nonzero only when bit i is set, and Convert.ToBoolean turns
                // a nonzero value into true.
                if (System.Convert.ToBoolean(buttons & (byte)(1 << i)))
                {
                    // Example: buttons = 5 (binary 101) sets bits 0 and 2, so this adds the codes
                    // returned for enum values 0 and then 2. The list is therefore ordered from
                    // the lowest set bit upward.
                    pressedKeys.Add(
                        FindKeyScanCodeByServiceMouseButton((JALRALIA_MOUSE_BUTTON)i)
                    );
                }
            }
            // The caller receives only codes for buttons found in the five low bits, in bit order;
            // nothing is removed if FindKeyScanCodeByServiceMouseButton returns the same code for
            // two bits.
            return pressedKeys;
        }
    }
}
