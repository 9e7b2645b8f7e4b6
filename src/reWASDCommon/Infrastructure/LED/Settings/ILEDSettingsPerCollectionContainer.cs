/*
 * Holds a settable list of LED settings per collection and reports changes through the
 * ISettingsChanger event.
 */
using System.Collections.Generic;
using reWASDCommon.Interfaces;

namespace reWASDCommon.Infrastructure.LED.Settings;
public interface ILEDSettingsPerCollectionContainer :ISettingsChanger
{
    List<LEDSettingsPerCollection> LEDSettings { get; set; }
}
