/*
 * Manages tracing sessions for the driver, the service and boot-time logging through
 * LogmanListener objects, one per entry in the parameter collection. StartStop toggles each kind.
 * Starting creates a timestamped folder under the log root and starts the matching tracers.
 * Stopping stops them, zips that folder next to itself and can offer to open the log root.
 * Starting boot logging asks the user, starts the boot tracers, restarts Windows and ends this
 * process. The instance keeps the current session folder between start and stop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using JalraLia.NET.Common.Logging;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using JalraLia.NET.Common.Utils;

namespace XBEliteWPF.Infrastructure.XBEliteService;

public class JalraLiaReWASDLogman
{
    private const string REWASD_BOOT_LOG_GUID = "{CC6AEC39-B441-4BC8-A92D-2EC99B921C82}";
    private const string REWASD_BOOT_LOGMAN_NAME = "REWASD_boot";

    private static readonly string PROGRAMM_DATA_DIRECTORY_PATH = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "JalraLia",
        "reWASD");
    private static readonly string COMMON_DOCUMENTS_DIRECTORY_PATH = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "reWASD");
    /// <summary>
    /// Root under which every session gets its own folder. StopLogging searches it for the newest
    /// folder, and StopLog opens it in the shell.
    /// </summary>
    private static readonly string LOG_ROOT_PATH = "reWASD".StartsWith("reWASD")
        ? Path.Combine(COMMON_DOCUMENTS_DIRECTORY_PATH, "Logs")
        : Path.Combine(PROGRAMM_DATA_DIRECTORY_PATH, "Logs");

    private readonly LogmanListenerParameterCollection LogmanListenerParameterCollection = new LogmanListenerParameterCollection();

    /// <summary>
    /// Rebuilt by AddLogmanParameterListener from the parameter collection. Tracers are split into
    /// service and boot groups only by their IsBootLogging flag.
    /// </summary>
    public List<LogmanListener> LogmanTracers;
    private string _currentLogFolderPath;

    public JalraLiaReWASDLogman()
    {
        var loggerDriver = new LogmanListenerParameter
        {
            Name = "REWASD_driver",
            GUID = REWASD_BOOT_LOG_GUID,
            IsBootLogging = false
        };
        LogmanListenerParameterCollection?.Add(loggerDriver);

        var loggerService = new LogmanListenerParameter
        {
            Name = "REWASD_service",
            GUID = "{0CEA7670-4CD6-45B1-9133-71A9DC48464E}",
            IsBootLogging = false
        };
        LogmanListenerParameterCollection?.Add(loggerService);

        // Shares its GUID with the driver entry and differs only in IsBootLogging, which is how
        // the Where filters below tell the two apart.
        var loggerBoot = new LogmanListenerParameter
        {
            Name = REWASD_BOOT_LOGMAN_NAME,
            GUID = REWASD_BOOT_LOG_GUID,
            IsBootLogging = true
        };
        LogmanListenerParameterCollection?.Add(loggerBoot);

        AddLogmanParameterListener();
    }

    /// <summary>
    /// False when no tracers exist. Otherwise true if any non-boot tracer reports it is logging.
    /// </summary>
    private bool IsDriverServiceLogging =>
        LogmanTracers?.Where(tracer => tracer.IsBootLogging == false).Any(tracer => tracer.GetIsLogging()) ?? false;

    private bool IsBootLogging => LogmanTracers?.Where(tracer => tracer.IsBootLogging).Any(tracer => tracer.GetIsLogging()) ?? false;

    /// <summary>
    /// Each flag toggles its group independently: it starts the group when nothing in it is logging
    /// and stops it otherwise. The returned list lets callers read each tracer's state.
    /// </summary>
    public IEnumerable<LogmanListener> StartStop(bool isServiceLogging, bool isBootLogging, bool showFileLocation = true)
    {
        if (isServiceLogging)
        {
            if (!IsDriverServiceLogging)
                StartLogging();
            else
                StopLog(false, showFileLocation);
        }

        if (isBootLogging)
        {
            if (!IsBootLogging)
                Reboot();
            else
                StopLog(isBootLogging, showFileLocation);
        }

        return LogmanTracers;
    }

    private void AddLogmanParameterListener()
    {
        LogmanTracers?.Clear();
        LogmanTracers = new List<LogmanListener>();
        foreach (var setting in LogmanListenerParameterCollection)
            LogmanTracers.Add(new LogmanListener(setting.Name, setting.GUID, setting.IsBootLogging, null));
    }

    private void StartLogging(bool isBoot = false)
    {
        var operationResult = 0;
        try
        {
            // The folder name is a fixed version prefix followed by the local time as
            // day.month.year_hour-minute-second, so sessions sort apart and do not collide unless
            // started within the same second.
            _currentLogFolderPath = Path.Combine(LOG_ROOT_PATH, $"7.0.0.8447.{DateTime.Now:dd.MM.yyyy_HH-mm-ss}");
            Directory.CreateDirectory(_currentLogFolderPath);
        }
        catch (DirectoryNotFoundException e)
        {
            Tracer.TraceException(e, nameof(StartLogging));
            operationResult = 3;
        }
        catch (Exception e)
        {
            Tracer.TraceException(e, nameof(StartLogging));
            operationResult = 5;
        }

        // If the folder could not be created, no tracer is started.
        if (operationResult != 0)
        {
            return;
        }
 
        // Only tracers of the requested kind get the folder and are started. Ones already started
        // before a failure are left running.
        foreach (var item in LogmanTracers.Where(x => x.IsBootLogging == isBoot))
        {
            item.TraceFolderPath = _currentLogFolderPath;
            operationResult = item.Start();
            // Если что-то не получилось, то нужно выйти из процесса логирования
            if (operationResult != 0)
                return;
        }
    }

    private int StopLogging(bool isBootLogging)
    {
        // ToList forces Stop on every matching tracer, even after one fails.
        var logmanTracers = LogmanTracers?.Where(x => x.IsBootLogging == isBootLogging)
            .Select(logmanTracer => logmanTracer.Stop()).ToList();
        // The first nonzero result wins, for example [0, 2, 0] gives 2. Zero means all succeeded
        // or no tracers exist.
        var operationResult = logmanTracers?.FirstOrDefault(i => i != 0) ?? 0;

        if (operationResult == 0)
        {
            try
            {
                // The path is null when this instance did not start the session, as after the
                // reboot path, so the newest folder by creation time is assumed to be the session.
                if (_currentLogFolderPath == null)
                {
                    try
                    {
                        _currentLogFolderPath = Directory.EnumerateDirectories(LOG_ROOT_PATH)
                            .Select(dir => new DirectoryInfo(dir))
                            .OrderByDescending(di => di.CreationTimeUtc)
                            .FirstOrDefault()?.FullName;
                    }
                    catch (Exception e)
                    {
                        Tracer.TraceException(e, nameof(StopLogging));
                    }
                }

                // If the path is still null, CreateFromDirectory throws ArgumentNullException,
                // which the general catch turns into code 5.
                ZipFile.CreateFromDirectory(_currentLogFolderPath, _currentLogFolderPath + ".zip",
                    CompressionLevel.Fastest, false);
            }
            catch (DirectoryNotFoundException e)
            {
                Tracer.TraceException(e, nameof(StopLogging));
                operationResult = 3;
            }
            catch (Exception e)
            {
                Tracer.TraceException(e, nameof(StopLogging));
                operationResult = 5;
            }
        }

        // Cleared whatever the outcome, so the next start always creates a fresh folder.
        _currentLogFolderPath = null;
        return operationResult;
    }

    private void StopLog(bool isBootLogging, bool showFileLocation)
    {
        if (StopLogging(isBootLogging) != 0)
            return;

        if (!showFileLocation)
            return;

        var message = string.Format(DTLocalization.GetString(12369), "reWASD");
        var title = string.Format(DTLocalization.GetString(11814), "reWASD");
        if (DTMessageBox.Show(message, title, MessageBoxButton.OKCancel, MessageBoxImage.Information,
                DTLocalization.GetString(12195), false) != MessageBoxResult.OK)
            return;
        // Opens the log root folder rather than the zip itself.
        new Process { StartInfo = { FileName = LOG_ROOT_PATH, UseShellExecute = true } }.Start();
    }

    private void Reboot()
    {
        var message = string.Format(DTLocalization.GetString(12322), "reWASD");
        var title = string.Format(DTLocalization.GetString(4627), "reWASD");
        var result = DTMessageBox.Show(message, title, MessageBoxButton.OKCancel, MessageBoxImage.Information,
            DTLocalization.GetString(11477), false);
        if (result != MessageBoxResult.OK)
            return;
        // Boot tracers must be started before the restart so that they capture the next boot.
        StartLogging(true);
        RebootNow();
    }

    private static void RebootNow()
    {
        try
        {
            new Process
            { StartInfo = { FileName = "ShutDown.exe", Arguments = "/r /t 0", WindowStyle = ProcessWindowStyle.Hidden } }
                .Start();
        }
        catch (Exception)
        {
            // ignored
        }

        // Exits with code 0 even if launching the restart failed.
        Environment.Exit(0);
    }
}
