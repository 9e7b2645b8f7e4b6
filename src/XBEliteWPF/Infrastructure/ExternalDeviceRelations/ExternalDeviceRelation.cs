/*
 * Ties a game's config and a set of controllers to an external device, a target client and an
 * authentication gamepad. The flat properties read and write straight through to those three
 * objects and store nothing themselves. Replacing one of the objects changes what the matching
 * flat properties return. ControllerIds is parsed again from ControllerId on every read.
 */
using System.Linq;
using System.Text.RegularExpressions;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.ExternalDevices;

namespace XBEliteWPF.Infrastructure.ExternalDeviceRelations
{
    /// <summary>
    /// Which external device, target console and authentication controller a config of a game
    /// uses with a given set of controllers. The flat properties are views of the three objects.
    /// </summary>
    public class ExternalDeviceRelation
    {
        public string GameName { get; set; }

        public string ConfigName { get; set; }

        /// <summary>
        /// The controller ids as decimal numbers; several ids are separated by any non-digit.
        /// </summary>
        public string ControllerId { get; set; }

        public string ControllerDescription { get; set; }

        /// <summary>
        /// For example, "12;345" gives [12, 345], and null or a string with no digits gives an
        /// empty array; ulong.Parse throws OverflowException for a digit run above ulong.MaxValue.
        /// </summary>
        public ulong[] ControllerIds => Regex.Matches(ControllerId ?? "", @"\d+").Cast<Match>().Select(x => ulong.Parse(x.Value)).ToArray();

        /// <summary>
        /// These three start as new objects so the forwarding properties work on a fresh relation;
        /// if one is set to null, its forwarding properties throw NullReferenceException.
        /// </summary>
        public ExternalDevice ExternalDevice { get; set; } = new ExternalDevice();

        public ExternalClient ExternalClient { get; set; } = new ExternalClient();

        public GamepadAuth AuthGamepad { get; set; } = new GamepadAuth();

        /// <summary>
        /// This has no setter because ExternalDevice builds the id from DeviceType and SerialPort.
        /// </summary>
        public string ExternalDeviceId => ExternalDevice.ExternalDeviceId;

        /// <summary>
        /// The setters write into the shared ExternalDevice instance, so relations that hold the
        /// same instance see each other's changes.
        /// </summary>
        public ExternalDeviceType ExternalDeviceType { get => ExternalDevice.DeviceType; set => ExternalDevice.DeviceType = value; }
        public string ExternalDeviceAlias { get => ExternalDevice.Alias; set => ExternalDevice.Alias = value; }
        public string ExternalDeviceSerialPort { get => ExternalDevice.SerialPort; set => ExternalDevice.SerialPort = value; }
        public uint ExternalDeviceBaudRate { get => ExternalDevice.BaudRate; set => ExternalDevice.BaudRate = value; }
        public string ExternalDeviceHardwareDongleBluetoothMacAddress { get => ExternalDevice.HardwareDongleBluetoothMacAddress; set => ExternalDevice.HardwareDongleBluetoothMacAddress = value; }
        public bool ExternalDeviceHardwareDongleLedPresent { get => ExternalDevice.HardwareDongleLedPresent; set => ExternalDevice.HardwareDongleLedPresent = value; }

        public ulong ExternalClientMacAddress { get => ExternalClient.MacAddress; set => ExternalClient.MacAddress = value; }
        public string ExternalClientAlias { get => ExternalClient.Alias; set => ExternalClient.Alias = value; }
        public ConsoleType ExternalClientConsoleType { get => ExternalClient.ConsoleType; set => ExternalClient.ConsoleType = value; }

        public string AuthId { get => AuthGamepad.ID; set => AuthGamepad.ID = value; }
        public ControllerTypeEnum AuthType { get => AuthGamepad.Type; set => AuthGamepad.Type = value; }
        public string AuthDescription { get => AuthGamepad.Description; set => AuthGamepad.Description = value; }
    }
}
