/*
 * Reports the foreground window's process, thread, title and module, and raises Changed. It is
 * switched by Enable, Disable or the Enabled property, and has a separate EnableRaisingEvents
 * flag.
 */
using System;
using System.Diagnostics;

namespace XBEliteWPF.Services.Interfaces;

public interface IForegroundApplicationMonitorService
{
    int ProcessId { get; }
    int ThreadId { get; }
    Process Process { get; }
    string WindowTitle { get; }
    string ModuleName { get; }
    bool Enabled { get; set; }
    bool EnableRaisingEvents { get; set; }
    event EventHandler Changed;
    void Enable();
    void Disable();
}
