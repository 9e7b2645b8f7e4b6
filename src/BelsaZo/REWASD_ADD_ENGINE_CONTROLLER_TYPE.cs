namespace BelsaZo
{
    /// <summary>
    /// Service physical types of engine controllers.
    /// </summary>
    public enum REWASD_ADD_ENGINE_CONTROLLER_TYPE : uint
    {
        REWASD_ADD_ENGINE_CONTROLLER_TYPE_KEYBOARD = 0x0FFFFFFD,
        REWASD_ADD_ENGINE_CONTROLLER_TYPE_MOUSE = 0x0FFFFFFE,
        REWASD_ADD_ENGINE_CONTROLLER_TYPE_GAMEPAD = 0x0FFFFFFF,
    }
}
