namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// The virtual global analog buttons: states the compiler derives from analog inputs
        /// (stick and trackpad directions and zones, trigger and pressure zones, gyro directions)
        /// and keeps in virtual global buttons. The numbers stay inside the compiler: the driver
        /// only sees the button indexes that VirtualGlobalButtons assigns. Each group below stays
        /// contiguous, because CompileGamepadVirtualGlobalButtonManager tests group membership by
        /// range.
        /// </summary>
        public enum VirtualGlobalAnalogButtonEnum
        {
            /// <summary>
            /// No analog button. VirtualGlobalAnalogButton.IsValid rejects type 0.
            /// </summary>
            None = 0,
            Invalid = None,
            INVALID = None,

            // Thumbsticks: the whole stick, directions, diagonals, then the High, Med and Low zones
            // with their directions, in the order InitGamepadAdditionalStickVirtualGlobalButtons uses.
            LeftStick,
            LeftStickUp,
            LeftStickDown,
            LeftStickLeft,
            LeftStickRight,
            LeftStickUpLeft,
            LeftStickDownLeft,
            LeftStickUpRight,
            LeftStickDownRight,
            LeftStickHigh,
            LeftStickHighUp,
            LeftStickHighDown,
            LeftStickHighLeft,
            LeftStickHighRight,
            LeftStickMed,
            LeftStickMedUp,
            LeftStickMedDown,
            LeftStickMedLeft,
            LeftStickMedRight,
            LeftStickLow,
            LeftStickLowUp,
            LeftStickLowDown,
            LeftStickLowLeft,
            LeftStickLowRight,
            RightStick,
            RightStickUp,
            RightStickDown,
            RightStickLeft,
            RightStickRight,
            RightStickUpLeft,
            RightStickDownLeft,
            RightStickUpRight,
            RightStickDownRight,
            RightStickHigh,
            RightStickHighUp,
            RightStickHighDown,
            RightStickHighLeft,
            RightStickHighRight,
            RightStickMed,
            RightStickMedUp,
            RightStickMedDown,
            RightStickMedLeft,
            RightStickMedRight,
            RightStickLow,
            RightStickLowUp,
            RightStickLowDown,
            RightStickLowLeft,
            RightStickLowRight,
            AdditionalStick,
            AdditionalStickUp,
            AdditionalStickDown,
            AdditionalStickLeft,
            AdditionalStickRight,
            AdditionalStickUpLeft,
            AdditionalStickDownLeft,
            AdditionalStickUpRight,
            AdditionalStickDownRight,
            AdditionalStickHigh,
            AdditionalStickHighUp,
            AdditionalStickHighDown,
            AdditionalStickHighLeft,
            AdditionalStickHighRight,
            AdditionalStickMed,
            AdditionalStickMedUp,
            AdditionalStickMedDown,
            AdditionalStickMedLeft,
            AdditionalStickMedRight,
            AdditionalStickLow,
            AdditionalStickLowUp,
            AdditionalStickLowDown,
            AdditionalStickLowLeft,
            AdditionalStickLowRight,

            // Analog triggers and their zones.
            LeftTrigger,
            LeftTriggerHigh,
            LeftTriggerMed,
            LeftTriggerLow,
            RightTrigger,
            RightTriggerHigh,
            RightTriggerMed,
            RightTriggerLow,

            // Pressure-sensitive DualShock 3 buttons (cross, circle, square, triangle, L1, R1) and
            // d-pad directions, each with its zones.
            Button1,
            Button1Low,
            Button1Med,
            Button1High,
            Button2,
            Button2Low,
            Button2Med,
            Button2High,
            Button3,
            Button3Low,
            Button3Med,
            Button3High,
            Button4,
            Button4Low,
            Button4Med,
            Button4High,
            Button5,
            Button5Low,
            Button5Med,
            Button5High,
            Button6,
            Button6Low,
            Button6Med,
            Button6High,
            DpadUp,
            DpadUpLow,
            DpadUpMed,
            DpadUpHigh,
            DpadDown,
            DpadDownLow,
            DpadDownMed,
            DpadDownHigh,
            DpadLeft,
            DpadLeftLow,
            DpadLeftMed,
            DpadLeftHigh,
            DpadRight,
            DpadRightLow,
            DpadRightMed,
            DpadRightHigh,

            // Gyro in tilt mode, used like a stick.
            Tilt,
            TiltUp,
            TiltDown,
            TiltLeft,
            TiltRight,
            TiltHigh,
            TiltHighUp,
            TiltHighDown,
            TiltHighLeft,
            TiltHighRight,
            TiltMed,
            TiltMedUp,
            TiltMedDown,
            TiltMedLeft,
            TiltMedRight,
            TiltLow,
            TiltLowUp,
            TiltLowDown,
            TiltLowLeft,
            TiltLowRight,

            // Gyro in gyro mode: X is pitch (up, down), Y is yaw (left, right), Z is roll (lean).
            Gyro,
            GyroYPlus,
            GyroYMinus,
            GyroZPlus,
            GyroZMinus,
            GyroYZPlus,
            GyroYZMinus,
            GyroLow,
            GyroLowXPlus,
            GyroLowXMinus,
            GyroLowYPlus,
            GyroLowYMinus,
            GyroLowZPlus,
            GyroLowZMinus,
            GyroMed,
            GyroMedXPlus,
            GyroMedXMinus,
            GyroMedYPlus,
            GyroMedYMinus,
            GyroMedZPlus,
            GyroMedZMinus,
            GyroHigh,
            GyroHighXPlus,
            GyroHighXMinus,
            GyroHighYPlus,
            GyroHighYMinus,
            GyroHighZPlus,
            GyroHighZMinus,
            GYRO_PITCH_PLUS,
            GYRO_PITCH_MINUS,

            // Mouse stick, its high zone, and the scroll wheel.
            Mouse,
            MouseHigh,
            MouseHighUp,
            MouseHighDown,
            MouseHighLeft,
            MouseHighRight,
            MouseScrollUp,
            MouseScrollDown,
            MouseScrollLeft,
            MouseScrollRight,

            // Trackpads and touchpads.
            TrackPad1,
            TrackPad1Tap,
            TrackPad2,
            TrackPad2Tap,
            TrackPad2Click,
            TrackPad1OneVirtualFinger,
            TrackPad2OneVirtualFinger,
            TrackPadsTwoVirtualFingers,
            TrackPad1VirtualMouse,
            TrackPad2VirtualMouse,
            TrackPad1Up,
            TrackPad1Down,
            TrackPad1Left,
            TrackPad1Right,
            TrackPad1UpLeft,
            TrackPad1UpRight,
            TrackPad1DownLeft,
            TrackPad1DownRight,
            TrackPad2Up,
            TrackPad2Down,
            TrackPad2Left,
            TrackPad2Right,
            TrackPad2UpLeft,
            TrackPad2UpRight,
            TrackPad2DownLeft,
            TrackPad2DownRight,
            TrackPad1Pressure,
            TrackPad1PressureLow,
            TrackPad1PressureMed,
            TrackPad1PressureHigh,
            TrackPad2Pressure,
            TrackPad2PressureLow,
            TrackPad2PressureMed,
            TrackPad2PressureHigh,
            PhysicalTouchOneFinger,
            PhysicalTouchTwoFingers,

            // Xbox Elite slot and profile buttons.
            XboxButtonSlot,
            XboxButtonProfile0,
            XboxButtonProfile1,

            /// <summary>
            /// Radial menu sectors: each main sector owns the block of 8 values from
            /// IMITATION_RADIAL_MENU_N + main index * 8, so this member stays last.
            /// </summary>
            IMITATION_RADIAL_MENU_N,
        }

        /// <summary>
        /// Which virtual sticks a relative-direction reset covers. VirtualBoth resets both sticks
        /// and both triggers and carries the same 255 that the other callers pass.
        /// </summary>
        public enum VirtualGlobalStickDirectionEnum : ushort
        {
            VirtualBoth = 0xFF,
        }

        /// <summary>
        /// Kinds of virtual global buttons. ANALOG is used as the controller bitmask of buttons
        /// that belong to no controller (the radial menu sectors).
        /// </summary>
        public enum VirtualGlobalButtonEnum : ushort
        {
            ANALOG,
        }
    }
}
