namespace BelsaZo
{
    /// <summary>
    /// Release actions of compiled analog macros.
    /// </summary>
    public enum REWASD_COMPILED_ACTION_TYPE
    {
        REWASD_CHECK_PROFILE_CHANGED,
    }
}
