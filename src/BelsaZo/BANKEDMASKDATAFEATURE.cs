namespace BelsaZo
{
    /// <summary>
    /// Mask feature of a macro entry; none is the 0 the other macro entries pass in the same argument.
    /// </summary>
    public enum BANKEDMASKDATAFEATURE
    {
        MSK_DFT_NONE = 0,
    }
}
