namespace BelsaZo
{
    /// <summary>
    /// Analog input indexes of the trigger commands: one-based (0 is no trigger), the two triggers then
    /// the pressure buttons in the order of REWASD_CONTROLLER_STATE_Gamepad (cross, circle, square,
    /// triangle, L1, R1, up, down, left, right).
    /// </summary>
    public enum GAMEPAD_TRIGGER
    {
        GAMEPAD_TRIGGER_0 = 1,
        GAMEPAD_TRIGGER_1,
        GAMEPAD_TRIGGER_RIGHT_FIRST_UPPER_BUTTON,
        GAMEPAD_TRIGGER_RIGHT_FIRST_LOWER_BUTTON,
        GAMEPAD_TRIGGER_LEFT_FIRST_UPPER_BUTTON,
        GAMEPAD_TRIGGER_LEFT_FIRST_LOWER_BUTTON,
        GAMEPAD_TRIGGER_RIGHT_SECOND_UPPER_BUTTON,
        GAMEPAD_TRIGGER_RIGHT_SECOND_LOWER_BUTTON,
        GAMEPAD_TRIGGER_Z_UP,
        GAMEPAD_TRIGGER_Z_DOWN,
        GAMEPAD_TRIGGER_Z_LEFT,
        GAMEPAD_TRIGGER_Z_RIGHT,
    }
}
