namespace BelsaZo
{
    /// <summary>
    /// Request commands (REWASD_REQUEST_HEADER.Command) the code sends. The code gives no number; they
    /// follow on from 1.
    /// </summary>
    public enum RemapCommand : uint
    {
        REWASD_CMD_ADD_ENGINE_CONTROLLER = 1,
        REWASD_CMD_SET_CONTROLLER_STATE,
    }
}
