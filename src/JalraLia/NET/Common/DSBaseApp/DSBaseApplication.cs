namespace JalraLia.NET.Common.DSBaseApp
{
    /// <summary>
    /// State the application keeps for its whole run.
    /// </summary>
    public class DSBaseApplication
    {
        /// <summary>
        /// Set once an operation reports that Windows must restart for it to take effect.
        /// </summary>
        public static bool IsRebootRequired { get; set; }
    }
}
