using System;
using System.IO;
using System.Runtime.CompilerServices;
using JalraLia.NET.Common.Utils.Tracing.LogmanTracing;
using reWASDCommon.Infrastructure;

namespace JalraLia.NET.Common.Utils
{
    /// <summary>
    /// The trace sink of the library. Every message goes to the ETW provider that a logman session
    /// collects; with text-file tracing on, it is also appended to the text log.
    /// </summary>
    public static class Tracer
    {
        private static readonly RewasdETWTracerWrapper _etwTracer = new RewasdETWTracerWrapper();
        private static readonly object _fileLock = new object();
        private static readonly string _logFilePath =
            Path.Combine(Constants.COMMON_DOCUMENTS_DIRECTORY_PATH, "Logs", "reWASDCommon.log");

        /// <summary>
        /// Switched on by the host; messages are then also written to _logFilePath.
        /// </summary>
        public static bool IsTextFileTraceEnabled { get; set; }

        /// <summary>
        /// With logOnlyToLogFile the message skips the ETW provider and goes to the text log only.
        /// </summary>
        public static void TraceWrite(string message, bool logOnlyToLogFile = true)
        {
            if (IsTextFileTraceEnabled)
            {
                WriteToFile(message);
            }

            if (!logOnlyToLogFile)
            {
                _etwTracer.Trace(message);
            }
        }

        public static void TraceWriteTag(string tag, string message, bool logOnlyToLogFile = true)
        {
            TraceWrite($"[{tag}] {message}", logOnlyToLogFile);
        }

        public static void TraceException(Exception exception, [CallerMemberName] string source = "")
        {
            TraceWrite($"{source}: exception: {exception}", false);
        }

        private static void WriteToFile(string message)
        {
            // A log that cannot be written must not break the caller.
            try
            {
                lock (_fileLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_logFilePath));
                    File.AppendAllText(_logFilePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}{Environment.NewLine}");
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
