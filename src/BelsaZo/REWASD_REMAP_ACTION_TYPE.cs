namespace BelsaZo
{
    /// <summary>
    /// Action of a macro entry; the identity action is the 202 (0xCA) that the other macro entries pass
    /// in the same argument.
    /// </summary>
    public enum REWASD_REMAP_ACTION_TYPE
    {
        REWASD_REMAP_IDENT = 202,
    }
}
