namespace JalraLia.NET.Common.Utils
{
    /// <summary>
    /// Switches of extra trace output; off unless the host turns them on.
    /// </summary>
    public static class TraceLogging
    {
        /// <summary>
        /// Traces every digital button the compiler processes.
        /// </summary>
        public static bool CompileTraceLoggingEnabled { get; set; }
    }
}
