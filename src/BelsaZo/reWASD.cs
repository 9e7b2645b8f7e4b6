/*
 * Gives numeric identities and memory layouts to controller input: mouse button indices, the macro
 * command codes with their alias names, the response curve choice, and packed state structs for
 * gamepad, mouse, touchpad and touchscreen data. Every struct uses sequential layout with Pack set
 * from CppValueSizes.BOOLEAN_SIZE, which is 1, so fields follow each other with no padding and
 * their offsets can be added up byte by byte. There are no methods here. The attributes only shape
 * how the interop marshaler copies these structs to and from unmanaged memory, and every array
 * field is null in a default struct value.
 */
using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// Members take implicit values 0 to 12 in order: JalraLiaMouseButton1 is 0, JalraLiaMouseXLeft
    /// is 5 and JalraLiaMouseWheelDown is 12. Reordering or inserting a member shifts every later
    /// value.
    /// </summary>
    public enum JALRALIA_MOUSE_BUTTON
    {
        JalraLiaMouseButton1,
        JalraLiaMouseButton2,
        JalraLiaMouseButton3,
        JalraLiaMouseButton4,
        JalraLiaMouseButton5,
        JalraLiaMouseXLeft,
        JalraLiaMouseXRight,
        JalraLiaMouseYUp,
        JalraLiaMouseYDown,
        JalraLiaMouseWheelLeft,
        JalraLiaMouseWheelRight,
        JalraLiaMouseWheelUp,
        JalraLiaMouseWheelDown
    }

    /// <summary>
    /// Every code, aliases included, lies between 0 and 255, so each fits in one byte. Implicit
    /// members count up from the last written value, so the written starting points (20, 30, 42,
    /// 60, 80, 96, 130, 150) keep each block's numbers fixed.
    /// </summary>
    public enum REWASD_MACRO_COMMAND
    {
        m_ret,
        m_reset_and_ret,
        m_stop_press_macro,
        m_stop_press_macro_and_ret,
        m_stop_press_macro_reset_and_ret,
        m_stop_release_macro,
        m_goto_rel,
        m_goto_abs_ulong,
        m_goto_var,
        m_loop,
        m_call_rel,
        m_call_abs_ulong,
        /// <summary>
        /// The first block ends with m_call_abs_ulong at 11, so 12 to 19 stay unused. This block
        /// runs from 20 to 24.
        /// </summary>
        m_pause_ushort = 20,
        m_pause_ulong,
        m_pause_var,
        m_get_press_time,
        m_get_release_time,
        m_if_button_pressed = 30,
        m_if_button_released,
        m_get_mouse_x_delta,
        m_get_mouse_y_delta,
        m_get_wheel_x_delta,
        m_get_wheel_y_delta,
        m_get_trigger,
        /// <summary>
        /// The block from 30 ends with m_get_trigger at 36, leaving 37 to 41 free.
        /// </summary>
        m_get_left_stick = 42,
        m_get_right_stick,
        m_get_tilt,
        m_get_gyro_x,
        m_get_gyro_y,
        m_get_gyro_z,
        m_get_accel_x,
        m_get_accel_y,
        m_get_accel_z,
        m_get_quaternion,
        m_get_left_finger,
        m_get_right_finger,
        m_get_left_motor,
        m_get_right_motor,
        m_get_left_trigger_motor,
        m_get_right_trigger_motor,
        m_get_led_var,
        m_get_user_leds,
        /// <summary>
        /// The block from 42 runs without a gap up to m_get_user_leds at 59. A member appended
        /// after m_get_user_leds would silently share 60 with m_key_down, since C# allows duplicate
        /// enum values.
        /// </summary>
        m_key_down = 60,
        m_key_up,
        m_consumer_key_down,
        m_consumer_key_up,
        m_mouse_button_down,
        m_mouse_button_up,
        m_mouse_x_left,
        m_mouse_x_right,
        m_mouse_y_up,
        m_mouse_y_down,
        m_wheel_left,
        m_wheel_right,
        m_wheel_up,
        m_wheel_down,
        m_mouse_abs,
        /// <summary>
        /// The block from 60 ends with m_mouse_abs at 74, so 75 to 79 are free.
        /// </summary>
        m_left_motor_rumble = 80,
        m_right_motor_rumble,
        m_left_trigger_rumble,
        m_right_trigger_rumble,
        m_left_motor_rumble_var,
        m_right_motor_rumble_var,
        m_left_trigger_rumble_var,
        m_right_trigger_rumble_var,
        m_left_adaptive_trigger_var,
        m_right_adaptive_trigger_var,
        m_virtual_key_down,
        m_virtual_key_up,
        m_virtual_trigger_press,
        m_virtual_trigger_release,
        /// <summary>
        /// m_virtual_trigger_release reaches 93, leaving 94 and 95 unused. The 32 directional
        /// members that start here run 96 to 127.
        /// </summary>
        m_virtual_left_stick_left = 96,
        m_virtual_left_stick_right,
        m_virtual_left_stick_up,
        m_virtual_left_stick_down,
        m_virtual_right_stick_left,
        m_virtual_right_stick_right,
        m_virtual_right_stick_up,
        m_virtual_right_stick_down,
        m_virtual_tilt_left,
        m_virtual_tilt_right,
        m_virtual_tilt_up,
        m_virtual_tilt_down,
        m_virtual_gyro_x_plus,
        m_virtual_gyro_x_minus,
        m_virtual_gyro_y_plus,
        m_virtual_gyro_y_minus,
        m_virtual_gyro_z_plus,
        m_virtual_gyro_z_minus,
        m_virtual_accel_x_plus,
        m_virtual_accel_x_minus,
        m_virtual_accel_y_plus,
        m_virtual_accel_y_minus,
        m_virtual_accel_z_plus,
        m_virtual_accel_z_minus,
        m_virtual_left_finger_left,
        m_virtual_left_finger_right,
        m_virtual_left_finger_up,
        m_virtual_left_finger_down,
        m_virtual_right_finger_left,
        m_virtual_right_finger_right,
        m_virtual_right_finger_up,
        m_virtual_right_finger_down,
        m_virtual_trigger_abs,
        /// <summary>
        /// m_virtual_trigger_abs takes 128, so 129 is the only free code before the absolute
        /// setters, which run from 130 to 140.
        /// </summary>
        m_virtual_left_stick_x_abs = 130,
        m_virtual_left_stick_y_abs,
        m_virtual_right_stick_x_abs,
        m_virtual_right_stick_y_abs,
        m_virtual_tilt_x_abs,
        m_virtual_tilt_y_abs,
        m_virtual_quaternion,
        m_virtual_left_finger_x_abs,
        m_virtual_left_finger_y_abs,
        m_virtual_right_finger_x_abs,
        m_virtual_right_finger_y_abs,
        /// <summary>
        /// From here every value is written out. In 150 to 169 each operation takes two
        /// neighbouring codes: the even code is the ushort or short form and the odd code the ulong
        /// or long form. The unsigned ten come first, then the same five operations in signed
        /// forms.
        /// </summary>
        m_var_set_ushort = 150,
        m_var_set_ulong = 151,
        m_var_add_ushort = 152,
        m_var_add_ulong = 153,
        m_var_sub_ushort = 154,
        m_var_sub_ulong = 155,
        m_var_mul_ushort = 156,
        m_var_mul_ulong = 157,
        m_var_div_ushort = 158,
        m_var_div_ulong = 159,
        m_var_set_short = 160,
        m_var_set_long = 161,
        m_var_add_short = 162,
        m_var_add_long = 163,
        m_var_sub_short = 164,
        m_var_sub_long = 165,
        m_var_mul_short = 166,
        m_var_mul_long = 167,
        m_var_div_short = 168,
        m_var_div_long = 169,
        /// <summary>
        /// The comparisons use the same even and odd pairing: 170 to 175 for the unsigned forms and
        /// 176 to 181 for the signed ones.
        /// </summary>
        m_if_var_ge_ushort = 170,
        m_if_var_ge_ulong = 171,
        m_if_var_less_ushort = 172,
        m_if_var_less_ulong = 173,
        m_if_var_equal_ushort = 174,
        m_if_var_equal_ulong = 175,
        m_if_var_ge_short = 176,
        m_if_var_ge_long = 177,
        m_if_var_less_short = 178,
        m_if_var_less_long = 179,
        m_if_var_equal_short = 180,
        m_if_var_equal_long = 181,
        m_var_set_var = 182,
        m_var_add_var = 183,
        m_var_sub_var = 184,
        m_var_mul_var = 185,
        m_var_div_var = 186,
        m_if_var_ge_var = 187,
        m_if_var_less_var = 188,
        m_if_var_equal_var = 189,
        m_var_neg = 190,
        m_var_mod = 191,
        m_var_invert = 192,
        m_var_clamp_ushort = 193,
        m_var_clamp_short = 194,
        m_if_var_positive = 195,
        m_if_var_negative = 196,
        m_var_set_ulong64 = 197,
        /// <summary>
        /// 198 and 199 are unused between m_var_set_ulong64 at 197 and this block.
        /// </summary>
        m_get_profile_variable = 200,
        m_set_profile_variable = 201,
        m_bit_set = 202,
        m_bit_reset = 203,
        m_is_bit_set = 204,
        m_is_bit_not_set = 205,
        m_profile_bit_set = 206,
        m_profile_bit_reset = 207,
        m_is_profile_bit_set = 208,
        m_is_profile_bit_not_set = 209,
        m_broadcast = 210,
        m_power_down = 211,
        m_reset_power_down_timer = 212,
        m_if_power_down_supported = 213,
        m_rand_short = 214,
        m_set_led_var = 215,
        m_set_user_leds = 216,
        m_calibrate_tilt = 217,
        m_print_var = 219,
        m_connect = 220,
        m_disconnect = 221,
        m_calc_radius = 222,
        m_scale_stick_to_rectangle = 223,
        m_scale_deflection = 224,
        m_get_trigger_zone = 225,
        m_get_stick_zone = 226,
        m_rotate_stick = 227,
        m_enable_profile = 230,
        m_disable_profile = 231,
        m_init_cyclic_buffer = 232,
        m_add_to_cyclic_buffer = 233,
        m_init_mouse_delta = 234,
        m_update_mouse_delta = 235,
        m_kernel_remap = 236,
        m_init_flick_delta = 237,
        m_update_flick_delta = 238,
        m_if_controller_present = 239,
        m_set_led_options = 240,
        m_set_virtual_buttons = 241,
        m_set_virtual_extended_buttons = 242,
        m_reset_virtual_buttons = 243,
        m_reset_virtual_extended_buttons = 244,
        m_if_button_pressed_var = 245,
        m_if_button_released_var = 246,
        m_virtual_key_down_var = 247,
        m_virtual_key_up_var = 248,
        m_load_amiibo_from_data = 249,
        m_load_amiibo_from_profile = 250,
        /// <summary>
        /// m_nop at 255 is the highest code. Codes 218, 228, 229 and 251 to 254 are unused.
        /// </summary>
        m_nop = 255,

        /// <summary>
        /// Other names the compiler uses for the commands above: the byte comes from the
        /// compiler's comments (90/0x5a, 91/0x5b, "14 46 00", "D0 01 01 03 ...") and from the raw
        /// bytes it writes for the same command elsewhere (0x06 jumps, 0x1E button tests, 0x96,
        /// 0xAE and 0xB6 with the same operands, 54 to 57 for the motors, the switch cases the
        /// stick and finger commands are looked up by, the stick and trigger chains for 1, 183,
        /// 200, 201 and 224, the mask test's 30, and 188 beside 170 to 172).
        /// </summary>
        m_return = m_ret,
        /// <summary>
        /// Every name from here on equals an earlier member and adds no new code. A switch cannot
        /// hold case labels for both a name and its alias, and Enum.ToString on a shared value may
        /// return either name.
        /// </summary>
        BINDING_TYPE_SCANCODE = m_stop_press_macro_and_ret,
        JUMP = m_goto_rel,
        m_jump = m_goto_rel,
        TIMER_BLOCK = m_pause_ushort,
        PAUSE = m_pause_ushort,
        m_pause = m_pause_ushort,
        m_delay_ms = m_pause_ushort,
        IFEXT = m_if_button_pressed,
        LeftTrackPad = m_get_left_finger,
        RightTrackPad = m_get_right_finger,
        MOTOR_X = m_get_left_motor,
        MOTOR_Y = m_get_right_motor,
        MOTOR_LEFT_TRIGGER = m_get_left_trigger_motor,
        MOTOR_RIGHT_TRIGGER = m_get_right_trigger_motor,
        VIRT_X_BUTTON_DA_B_C = m_virtual_key_down,
        VIRT_X_BUTTON_DUA_B_C = m_virtual_key_up,
        VIRT_X_AXIS_LOAD_ABS = m_virtual_trigger_abs,
        m_set_left_stick_axis = m_virtual_left_stick_x_abs,
        m_set_left_stick_axis_y = m_virtual_left_stick_y_abs,
        m_set_right_stick_axis = m_virtual_right_stick_x_abs,
        m_set_right_stick_axis_y = m_virtual_right_stick_y_abs,
        m_virtual_touchpad_one_x_abs = m_virtual_left_finger_x_abs,
        m_virtual_touchpad_one_y_abs = m_virtual_left_finger_y_abs,
        m_virtual_touchpad_two_x_abs = m_virtual_right_finger_x_abs,
        m_virtual_touchpad_two_y_abs = m_virtual_right_finger_y_abs,
        VAR_SET_IMM = m_var_set_ushort,
        m_copy_const_to_var = m_var_set_ushort,
        m_add_c_var = m_var_add_ushort,
        m_sub_c_var = m_var_sub_ushort,
        VAR_MUL_IMM = m_var_mul_ushort,
        VAR_DIV_IMM = m_var_div_ushort,
        m_jump_if_var_greater_c = m_if_var_ge_ushort,
        m_jump_if_var_less_c = m_if_var_less_ushort,
        VAR_SET_IF_ZERO = m_if_var_equal_ushort,
        m_jump_if_var_equal_c = m_if_var_equal_ushort,
        VTF = m_var_set_var,
        m_copy_var_to_var = m_var_set_var,
        m_add_v_var = m_var_add_var,
        m_sub_v_var = m_var_sub_var,
        /// <summary>
        /// BREAK shares 208 with m_is_profile_bit_set, and DEREFERENCE shares 1 with
        /// m_reset_and_ret. The value alone identifies the command, whichever name the code used.
        /// </summary>
        BREAK = m_is_profile_bit_set,
        DEREFERENCE = m_reset_and_ret,
        CLAMP = m_scale_deflection,
        VAR_VIRTUAL_INCLAMP = m_get_profile_variable,
        VAR_VIRT_TO_ABS_BRIDGE = m_set_profile_variable,
        /// <summary>
        /// VIRT_X_AXIS_STICK_LOAD_REL and m_add_v_var both resolve to 183, and IFEXT and
        /// m_jump_if_mask_not_equal both resolve to 30. A lookup by value cannot tell these names
        /// apart.
        /// </summary>
        VIRT_X_AXIS_STICK_LOAD_REL = m_var_add_var,
        m_jump_if_mask_not_equal = m_if_button_pressed,
        m_read_virtual_touchpad = m_get_left_finger,
        m_jump_if_var_less_var = m_if_var_less_var,

        /// <summary>
        /// Not a command: the variable count (VarMaxInUse) the shift stick macros pass.
        /// </summary>
        m_call_virtual_analog_button_by_index = 202,

        /// <summary>
        /// Commands the compiler uses whose byte the code does not give: the codes are chosen from
        /// those the enum leaves free, outside 12 to 19.
        /// </summary>
        m_mask_trigger = 25,
        /// <summary>
        /// m_unmask_trigger, m_abs_var and m_copy_var_to_var_once take 26 to 28, so 29 is the last
        /// free code before 30.
        /// </summary>
        m_unmask_trigger = 26,
        m_abs_var = 27,
        m_copy_var_to_var_once = 28,
    }

    /// <summary>
    /// XBEliteCurveParabolic is 0, so a new or zeroed field of this type reads as the parabolic
    /// curve.
    /// </summary>
    public enum REWASD_CURVE_TYPE
    {
        XBEliteCurveParabolic,
        XBEliteCurveLinear,
    }

    /// <summary>
    /// With Pack 1 the offsets add up directly. Buttons takes 16 bytes, the two triggers put
    /// LeftStickX at 20, the six shorts put GyroXDelta at 32, and the six longs put QuaternionW at
    /// 80.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_CONTROLLER_STATE_Gamepad
    {
        /// <summary>
        /// ByValArray embeds exactly two ulong values inline. A default struct holds null here, so
        /// a two-element array must be assigned before Buttons[0] or Buttons[1] is used.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ulong[] Buttons;
        public ushort LeftTrigger;
        public ushort RightTrigger;
        public short LeftStickX;
        public short LeftStickY;
        public short RightStickX;
        public short RightStickY;
        public short TiltX;
        public short TiltY;
        public long GyroXDelta;
        public long GyroYDelta;
        public long GyroZDelta;
        public long AccelXDelta;
        public long AccelYDelta;
        public long AccelZDelta;
        public float QuaternionW;
        public float QuaternionX;
        public float QuaternionY;
        public float QuaternionZ;
        /// <summary>
        /// The four floats end at offset 96, where LeftFinger starts. Its size, and with it every
        /// later offset, comes from REWASD_FINGER_DATA.
        /// </summary>
        public REWASD_FINGER_DATA LeftFinger;
        public REWASD_FINGER_DATA RightFinger;
        public byte DS3PressureCross;
        public byte DS3PressureCircle;
        public byte DS3PressureSquare;
        public byte DS3PressureTriangle;
        public byte DS3PressureL1;
        public byte DS3PressureR1;
        public byte DS3PressureDpadUp;
        public byte DS3PressureDpadDown;
        public byte DS3PressureDpadLeft;
        public byte DS3PressureDpadRight;
        /// <summary>
        /// These two inline bytes follow the ten pressure bytes, so LeftMotor begins 12 bytes after
        /// RightFinger ends.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.I1)]
        public byte[] Reserved;
        public byte LeftMotor;
        public byte RightMotor;
        public byte LeftTriggerMotor;
        public byte RightTriggerMotor;
        public byte RedLed;
        public byte GreenLed;
        public byte BlueLed;
        public byte UserLeds;
    }

    /// <summary>
    /// One Buttons byte plus seven reserved bytes fill the first 8 bytes. The four longs then sit
    /// at offsets 8, 16, 24 and 32, making the marshaled struct 40 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_CONTROLLER_STATE_Mouse
    {
        public byte Buttons;
        /// <summary>
        /// Null in a default struct, like the other array fields in this file.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7, ArraySubType = UnmanagedType.I1)]
        public byte[] Reserved;
        public long MouseXDelta;
        public long MouseYDelta;
        public long WheelXDelta;
        public long WheelYDelta;
    }

    /// <summary>
    /// Holds one 2-byte field, so with Pack 1 the struct is exactly two bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct JALRALIA_KERNEL_REMAP_Mouse
    {
        public ushort UnmappedButtons;
    }

    /// <summary>
    /// A 2-byte header of Buttons and NumContacts, followed by room for five REWASD_TOUCH_FINGER
    /// entries inline, whatever NumContacts holds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_CONTROLLER_STATE_Touchpad
    {
        public byte Buttons;
        public byte NumContacts;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public REWASD_TOUCH_FINGER[] Finger;
    }

    /// <summary>
    /// Has the same 2-byte header shape as the touchpad struct, with a Reserved byte where Buttons
    /// was and ten finger slots instead of five.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_CONTROLLER_STATE_Touchscreen
    {
        public byte Reserved;
        public byte NumContacts;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public REWASD_TOUCH_FINGER[] Finger;
    }
}
