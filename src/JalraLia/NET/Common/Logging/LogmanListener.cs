using System;
using System.Diagnostics;
using System.IO;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Tracing.LogmanTracing;

namespace JalraLia.NET.Common.Logging
{
    /// <summary>
    /// An ETW trace session run with logman.exe that writes the events of one provider to
    /// {TraceFolderPath}\{name}.etl. A boot listener is an autologger session: Windows starts it
    /// with the next boot, and it runs until it is stopped. Start and Stop return logman's exit
    /// code (0 on success).
    /// </summary>
    public class LogmanListener
    {
        private const string AUTOLOGGER_PREFIX = @"autosession\";

        private readonly string _name;
        private readonly string _providerGuid;

        /// <summary>
        /// The provider is the GUID given, or the one of the tracer when there is a tracer.
        /// </summary>
        public LogmanListener(string name, string guid, bool isBootLogging, ILogmanTracer tracer)
        {
            _name = name;
            _providerGuid = tracer != null ? tracer.Guid.ToString("B") : guid;
            IsBootLogging = isBootLogging;
        }

        public bool IsBootLogging { get; }

        public string TraceFolderPath { get; set; }

        public int Start()
        {
            string session = IsBootLogging ? AUTOLOGGER_PREFIX + _name : _name;
            string output = Path.Combine(TraceFolderPath, _name + ".etl");
            return RunLogman($"create trace \"{session}\" -p \"{_providerGuid}\" 0xffffffffffffffff 0xff -o \"{output}\"" +
                (IsBootLogging ? "" : " -ets"));
        }

        /// <summary>
        /// Stops the running session; a boot listener is also removed, so the next boot does not
        /// start it again.
        /// </summary>
        public int Stop()
        {
            int result = RunLogman($"stop \"{_name}\" -ets");
            if (IsBootLogging)
            {
                int deleteResult = RunLogman($"delete \"{AUTOLOGGER_PREFIX}{_name}\"");
                result = result != 0 ? result : deleteResult;
            }

            return result;
        }

        /// <summary>
        /// A boot listener logs while its autologger session is set up; any other while its
        /// session runs.
        /// </summary>
        public bool GetIsLogging()
        {
            return RunLogman(IsBootLogging ? $"query \"{AUTOLOGGER_PREFIX}{_name}\"" : $"query \"{_name}\" -ets") == 0;
        }

        private static int RunLogman(string arguments)
        {
            try
            {
                using (Process process = Process.Start(new ProcessStartInfo("logman.exe", arguments)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true
                }))
                {
                    process.WaitForExit();
                    Tracer.TraceWrite($"LogmanListener: logman {arguments}: {process.ExitCode}");
                    return process.ExitCode;
                }
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, $"LogmanListener: logman {arguments}");
                return ex.HResult;
            }
        }
    }
}
