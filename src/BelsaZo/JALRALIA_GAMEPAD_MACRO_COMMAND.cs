namespace BelsaZo
{
    /// <summary>
    /// Activator macro opcodes; they are REWASD_MACRO_COMMAND codes, as the compiler's comments give
    /// them (15 pause, 09 loop jump, 0x97 set loop counter, 50 to 53 rumble).
    /// </summary>
    public enum JALRALIA_GAMEPAD_MACRO_COMMAND
    {
        JALRALIA_GAMEPAD_COMMAND_JMP_LOOP = 0x09,
        JALRALIA_GAMEPAD_COMMAND_DELAY = 0x15,
        JALRALIA_GAMEPAD_COMMAND_SEND_DOWN = 60,
        JALRALIA_GAMEPAD_COMMAND_SEND_UP = 61,
        JALRALIA_GAMEPAD_COMMAND_MOUSE_SEND_DOWN = 64,
        JALRALIA_GAMEPAD_COMMAND_MOUSE_SEND_UP = 65,
        JALRALIA_GAMEPAD_COMMAND_CTRL_RUMBLE_LEFT_MOTOR = 0x50,
        JALRALIA_GAMEPAD_COMMAND_CTRL_RUMBLE_RIGHT_MOTOR = 0x51,
        JALRALIA_GAMEPAD_COMMAND_CTRL_RUMBLE_TRIGGER_LEFT_MOTOR = 0x52,
        JALRALIA_GAMEPAD_COMMAND_CTRL_RUMBLE_TRIGGER_RIGHT_MOTOR = 0x53,
        JALRALIA_GAMEPAD_COMMAND_SET_COUNT = 0x97,
        /// <summary>
        /// Jump when a variable is greater than or equal to a 16-bit value: m_if_var_ge_ushort.
        /// </summary>
        JALRALIA_GAMEPAD_COMMAND_JMP_GREATEREQ_LOOP = 170,
    }
}
