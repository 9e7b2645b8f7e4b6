/*
 * Holds one snapshot of controller input: a 64-bit Buttons field, two unsigned trigger values and
 * four signed thumbstick axes.
 */
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceProcess;
using BelsaZo;
using XBEliteWPF.Services.Interfaces;
using System.Windows;
using Microsoft.Win32.SafeHandles;
using reWASDCommon.Infrastructure;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.License.Licensing.ComStructures;
using XBEliteWPF.License.Licensing.Enums;

namespace XBEliteWPF.Infrastructure.XBEliteService;

public struct REWASD_GET_CONTROLLER_STATE
{
    public ulong Buttons;
    public ushort LeftTrigger;
    public ushort RightTrigger;
    /// <summary>
    /// The thumbstick axes are signed 16-bit values from -32768 to 32767, while the triggers are
    /// unsigned values from 0 to 65535.
    /// </summary>
    public short LeftThumbstickX;
    public short LeftThumbstickY;
    public short RightThumbstickX;
    public short RightThumbstickY;
}
