/*
 * Describes one LED-capable device by its supported-device kind, an ID and a type code. Under the
 * data contract only SupportedDevice is a data member, so DeviceID and DeviceType are not written
 * when serialized.
 */
using System;
using System.Runtime.Serialization;
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Infrastructure.LED
{
    [DataContract]
    public class LEDDeviceInfo
    {
        [DataMember]
        public LEDSupportedDevice SupportedDevice { get; init; }

        public UInt64 DeviceID { get; }
        public UInt32 DeviceType { get; } = 0;

        /// <summary>
        /// Leaves DeviceID and DeviceType at 0, so they only carry values when the three-argument
        /// constructor is used.
        /// </summary>
        public LEDDeviceInfo(LEDSupportedDevice supportedDevice)
        {
            SupportedDevice = supportedDevice;
        }

        public LEDDeviceInfo(UInt64 deviceID, UInt32 deviceType, LEDSupportedDevice supportedDevice)
        {
            DeviceID = deviceID;
            DeviceType = deviceType;

            SupportedDevice = supportedDevice;
        }
    }
}
