namespace reWASDCommon.Utils.Extensions
{
    /// <summary>
    /// Public enumeration defining three display types.
    /// </summary>
    public enum DpiType
    {
        /// <summary>
        /// Effective dpi type.
        /// </summary>
        Effective = 0,
        /// <summary>
        /// The angular type.
        /// </summary>
        Angular = 1,
        /// <summary>
        /// Raw type.
        /// </summary>
        Raw = 2
    }
}
