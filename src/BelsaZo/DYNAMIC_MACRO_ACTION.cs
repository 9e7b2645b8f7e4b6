namespace BelsaZo
{
    /// <summary>
    /// One-byte endings of a dynamic macro: the REWASD_MACRO_COMMAND codes of the same meaning.
    /// </summary>
    public enum DYNAMIC_MACRO_ACTION
    {
        ACTION_RET = 0,
        ACTION_RESETVMSTATEANDEXIT = 1,
        ACTION_STOP_PRESS_MACRO = 2,
        ACTION_STOP_RELEASE_MACRO = 5,
    }
}
