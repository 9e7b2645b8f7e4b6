using System;
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Infrastructure.ExternalDevices
{
    /// <summary>
    /// An adapter that outputs the virtual controller to another machine: the Bluetooth adapter,
    /// or a GIMX or ESP32 board on a serial port.
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptOut)]
    [Serializable]
    public class ExternalDevice
    {
        public ExternalDeviceType DeviceType { get; set; }

        public string Alias { get; set; }

        public string SerialPort { get; set; }

        /// <summary>
        /// 0 means the default rate.
        /// </summary>
        public uint BaudRate { get; set; }

        public string HardwareDongleBluetoothMacAddress { get; set; }

        public bool HardwareDongleLedPresent { get; set; }

        /// <summary>
        /// Set by whoever found the port when its USB serial chip is a CH340, which the driver
        /// drives with its own limits.
        /// </summary>
        public bool IsSerialPortCH340 { get; set; }

        /// <summary>
        /// The id the driver profile gives the adapter (GetExternalDeviceId): "Bluetooth", or
        /// "ESP32" (Bluetooth and a port) or "GIMX" (a port alone) before the upper-case port name.
        /// </summary>
        public string ExternalDeviceId => DeviceType == ExternalDeviceType.Bluetooth
            ? DeviceType.ToString()
            : (DeviceType == ExternalDeviceType.ESP32 ? "ESP32" : "GIMX") + SerialPort?.ToUpper();
    }
}
