/*
 * Wraps a Bluetooth device record received from the service in a JSON-serializable model, copying
 * class of device, paired flag and address as they are and converting the name buffer into a
 * string.
 */
using JalraLia.NET.Common.Utils;
using BelsaZo;
using Newtonsoft.Json;
using System;

namespace XBEliteWPF.Infrastructure
{
    #region Pure model

    [JsonObject(MemberSerialization.OptOut)]
    public class BluetoothDeviceInfo
    {
        #region Private fields

        /// <summary>
        /// Holds the record passed to the constructor; as a private field it is left out under
        /// opt-out JSON serialization.
        /// </summary>
        private REWASD_BLUETOOTH_DEVICE_INFO _serviceBluetoothDeviceInfo;

        #endregion

        #region Public properties

        public UInt32 ClassOfDevice { get; set; }
        public bool Paired { get; set; }
        public string Name { get; set; }
        public UInt64 Address { get; set; }

        #endregion
        #region .ctor

        public BluetoothDeviceInfo(REWASD_BLUETOOTH_DEVICE_INFO serviceBluetoothDeviceInfo)
        {
            _serviceBluetoothDeviceInfo = serviceBluetoothDeviceInfo;
            ClassOfDevice = serviceBluetoothDeviceInfo.ClassOfDevice;
            Paired = serviceBluetoothDeviceInfo.Paired;
            Address = serviceBluetoothDeviceInfo.Address;
            // Name is the only member that is converted; the other three are copied straight from
            // the record.
            Name = DSUtils.ConvertCharArrayToStringUntilNullSymbol(serviceBluetoothDeviceInfo.Name);
        }

        #endregion
    }

    #endregion
}
