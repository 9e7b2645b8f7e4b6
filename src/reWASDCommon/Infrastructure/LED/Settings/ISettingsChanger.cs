/*
 * Exposes an event for changed LED settings and a method that raises it.
 */
using System;

namespace reWASDCommon.Infrastructure.LED.Settings;

public interface ISettingsChanger
{
    event EventHandler OnLEDSettingsChanged;
    void RaiseOnLEDSettingsChanged();
}
