namespace reWASDConfigJSON_3_0
{
    /// <summary>
    /// The names a hardware group carries in the JSON (HardwareGroup.Name).
    /// </summary>
    public enum GroupNameVariants
    {
        gamepad,

        keyboard,

        mouse,
    }
}
