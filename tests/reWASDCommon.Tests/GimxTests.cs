using System.Reflection;
using GIMXEngine;
using reWASDCommon.Infrastructure.Enums;
using ReWASDDongleNamespace;
using Xunit;

namespace reWASDCommon.Tests
{
    public class GimxTests
    {
        /// <summary>
        /// The firmware check's reply half (the port itself is kernel32): an ESP32 version reply laid out by
        /// the dongle protocol (header 0xF3 "reWASD", board type, version, LED flag, MAC, CRC-8 in
        /// the last byte) is accepted, gives the MAC and LED flag, and the checks reject a bad CRC,
        /// another board and another version. The CRC is the one the probe carries: the probe's
        /// last byte 0xC4 is the CRC of its header.
        /// </summary>
        [Fact]
        public void VersionReplyFollowsTheDongleProtocol()
        {
            var esp32 = new SPHandler("COM1", ExternalDeviceType.ESP32);
            byte[] header = { 0xF3, 0x72, 0x65, 0x57, 0x41, 0x53, 0x44 };
            Assert.Equal((byte)0xC4, Call(esp32, "CalculatePacketCrc", header));

            var reply = new byte[66];
            header.CopyTo(reply, 0);
            reply[7] = (byte)ReWASDDongle.REWASD_DONGLE_BOARD_TYPE;
            reply[8] = ReWASDDongle.REWASD_DONGLE_MAJOR_VERSION;
            reply[9] = ReWASDDongle.REWASD_DONGLE_MINOR_VERSION;
            reply[10] = (byte)ReWASDDongle.REWASD_DONGLE_FLAG_LEDS_PRESENT;
            new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06 }.CopyTo(reply, 11);
            var body = new byte[65];
            System.Array.Copy(reply, body, 65);
            reply[65] = (byte)Call(esp32, "CalculatePacketCrc", body);

            Assert.True((bool)Call(esp32, "CheckSerialPortResult", reply));
            Assert.True((bool)Call(esp32, "CheckVersion", reply, null, null));
            var mac = new object[] { reply, null };
            Assert.True((bool)Call(esp32, "ESP32GetBluetoothMacAddress", mac));
            Assert.Equal(0x010203040506UL, mac[1]);
            var led = new object[] { reply, null, null, null };
            Assert.True((bool)Call(esp32, "ESP32GetLedInfo", led));
            Assert.True((bool)led[1]);

            Assert.False((bool)Call(new SPHandler("COM1", ExternalDeviceType.GIMX), "CheckSerialPortResult", reply));
            Assert.False((bool)Call(new SPHandler("COM1", ExternalDeviceType.ESP32S2), "CheckVersion", reply, null, null));
            reply[65] ^= 1;
            Assert.False((bool)Call(esp32, "CheckSerialPortResult", reply));
        }

        private static object Call(SPHandler handler, string method, params object[] args)
        {
            return typeof(SPHandler).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(handler, args);
        }
    }
}
