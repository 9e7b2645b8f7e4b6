namespace BelsaZo
{
    /// <summary>
    /// Gamepad button indexes of the remap table, one-based in the names (JalraLiaGamepadButton13 is
    /// index 12). The four paddle slots are 12 to 15; on touchpad controllers they are the quadrants.
    /// </summary>
    public enum JALRALIA_GAMEPAD_BUTTON
    {
        JalraLiaGamepadButton13 = 12,
        JalraLiaGamepadButton14,
        JalraLiaGamepadButton15,
        JalraLiaGamepadButton16,
        JALRALIA_GAMEPAD_BUTTON_P1 = JalraLiaGamepadButton13,
        JALRALIA_GAMEPAD_BUTTON_P4 = JalraLiaGamepadButton16,
    }
}
