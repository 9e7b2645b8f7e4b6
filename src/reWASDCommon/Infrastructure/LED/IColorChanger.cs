/*
 * Contract for setting the LED color of one described device, or resetting it.
 */
using JalraLia.NET.Common.ColorStuff;

namespace reWASDCommon.Infrastructure.LED;

public interface IColorChanger
{
    void SetColor(LEDDeviceInfo deviceInfo, zColor color);
    void Reset(LEDDeviceInfo deviceInfo);
}
