namespace BelsaZo
{
    /// <summary>
    /// Activator condition of a macro entry; none is the 202 (0xCA) that the other macro entries pass
    /// in the same argument.
    /// </summary>
    public enum ActivatorCondition
    {
        CONDITION_NONE = 202,
    }
}
