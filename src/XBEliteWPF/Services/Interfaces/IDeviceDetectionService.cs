/*
 * Exposes a single settable IsEnabled switch for device detection.
 */
namespace XBEliteWPF.Services.Interfaces;

public interface IDeviceDetectionService
{
    bool IsEnabled { get; set; }
}
