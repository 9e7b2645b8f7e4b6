namespace BelsaZo
{
    /// <summary>
    /// Eight consecutive variables that CLAMP reads as limit pairs from VAR1 on. The code gives no
    /// number; they follow on in order.
    /// </summary>
    public enum REWASD_MACRO_EXTERNAL_VARIABLES
    {
        REWASD_EXTERNAL_VAR_VAR1 = 1,
        REWASD_EXTERNAL_VAR_VAR2,
        REWASD_EXTERNAL_VAR_VAR3,
        REWASD_EXTERNAL_VAR_VAR4,
        REWASD_EXTERNAL_VAR_VAR5,
        REWASD_EXTERNAL_VAR_VAR6,
        REWASD_EXTERNAL_VAR_VAR7,
        REWASD_EXTERNAL_VAR_VAR8,
    }
}
