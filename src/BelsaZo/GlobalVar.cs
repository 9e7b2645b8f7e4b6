namespace BelsaZo
{
    /// <summary>
    /// Global macro registers; the radial menu writes its main sector into register 16 and each main
    /// sector's sub index into register 17 + main index.
    /// </summary>
    public enum GlobalVar
    {
        MACRO_TMP_REGISTER_16 = 16,
        MACRO_TMP_REGISTER_17 = 17,
    }
}
