namespace BelsaZo
{
    /// <summary>
    /// Record kinds of the controller map block (MacroCompiler.ConfigDataAnalyzer.cs). The code gives no number; they
    /// follow in the order the block writes them.
    /// </summary>
    public enum MapResultDataTypeEnum
    {
        U64,
        U32,
        GAMEPAD_BITMASK,
        KEYBOARD_BITMASK,
        CONTROLLERTYPE,
        LABEL_GOTO,
    }
}
