namespace reWASDConfigJSON_3_0
{
    /// <summary>
    /// The kind of a hardware device; the members are the names written in the JSON.
    /// </summary>
    public enum DeviceNameVariants
    {
        gamepad,

        keyboard,

        mouse,
    }
}
