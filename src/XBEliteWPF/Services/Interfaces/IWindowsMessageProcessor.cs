/*
 * Attaches to a WPF Window, and attaches driver events too unless told otherwise.
 */
using System.Windows;

namespace XBEliteWPF.Services.Interfaces;

public interface IWindowsMessageProcessor
{
    void Attach(Window window, bool attachDriverEvents = true);
}
