/*
 * Checks over a serial port that a device runs the expected firmware. Open creates a wait event,
 * then opens and initializes the port. CheckForRewasdFirmwareVersion then writes a probe chosen by
 * device type, reads a fixed 66-byte reply and retries up to ten times. Each reply must pass
 * CheckSerialPortResult (header bytes, board-type byte at index 7, trailing CRC-8 from
 * CalculatePacketCrc) and then CheckVersion (exact major and minor at indexes 8 and 9). For ESP32
 * replies the MAC address and LED flag are then read out. Open must run before the check, because
 * the retry pause waits on the event Open creates.
 */
using System;
using System.Threading;
using static System.BitConverter;
using System.Linq;
using reWASDCommon.Infrastructure.Enums;

namespace GIMXEngine
{
    public class SPHandler : IDisposable
    {
        private string _portName;
        /// <summary>
        /// Chooses the probe bytes, the expected board-type byte and the expected firmware version
        /// in every check below.
        /// </summary>
        private ExternalDeviceType _externalDeviceType;
        private SerialPortNative _serialPortNative;
        private bool _disposed;
        /// <summary>
        /// Created unsignaled by Open and used here only for timed WaitOne pauses, so it stays null
        /// until Open has run.
        /// </summary>
        private AutoResetEvent _receiveNow;
        /// <summary>
        /// Holds the whole write-then-read exchange in CheckForRewasdFirmwareVersion, so two
        /// callers cannot interleave probes and replies on the same port.
        /// </summary>
        private readonly object _expectedEchoLock = new object();

        /// <summary>
        /// Only builds the native port object; nothing is opened until Open is called.
        /// </summary>
        public SPHandler(string portName, ExternalDeviceType externalDeviceType)
        {
            _portName = portName;
            _serialPortNative = new SerialPortNative();
            _externalDeviceType = externalDeviceType;
        }

        /// <summary>
        /// Returns true only when the native Open and InitPort both succeed; every failure,
        /// including an exception, is logged and returns false.
        /// </summary>
        public bool Open()
        {
            try
            {
                Logger.LogMessage("Try to open port " + _portName);
                // Each call replaces the event with a new unsignaled one, so the wait below just
                // pauses for its 500 ms timeout before the port is touched.
                _receiveNow = new AutoResetEvent(false);
                _receiveNow.WaitOne(500);

                // A port that is already open is not reopened, and the call reports false rather
                // than success.
                if (_serialPortNative != null && !_serialPortNative.IsOpened)
                {
                    if (_serialPortNative.Open(_portName) == false)
                    {
                        Logger.LogMessage("Failed to open port " + _portName);
                        return false;
                    }
                    else
                    {
                        // Open returning true is checked again through IsOpened before
                        // initialization is attempted.
                        if (_serialPortNative.IsOpened)
                        {
                            Logger.LogMessage("Try to init port " + _portName);
                            if (_serialPortNative.InitPort() == true)
                            {
                                return true;
                            }
                            else
                            {
                                Logger.LogMessage("Failed to init port " + _portName);
                                return false;
                            }
                        }
                        else
                        {
                            Logger.LogMessage("Handle is not valid for port " + _portName);
                            return false;
                        }
                    }
                }
                else
                {
                    Logger.LogMessage("Port " + _portName + " is already opened");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns true only for a reply with a valid header, board type and CRC and the exact
        /// expected version. A valid reply with any other version returns false at once with
        /// isOldFirmware set; ten bad or missing replies return false with all outputs at their
        /// defaults.
        /// </summary>
        public bool CheckForRewasdFirmwareVersion(out ulong bluetoothMacAddress, out bool isLedPresent, out bool isOldFirmware)
        {
            // Outputs are reset first so every early return leaves them at 0 or false.
            bluetoothMacAddress = 0;
            isLedPresent = false;
            isOldFirmware = false;
            byte[] expectedEcho = new byte[8];

            // An unknown device type returns before any I/O. The ESP32 and ESP32S2 probes are the
            // GIMX probe plus one trailing zero byte.
            switch (_externalDeviceType)
            {
                case ExternalDeviceType.GIMX:
                    expectedEcho = new byte[] { 0xF3, 0x72, 0x65, 0x57, 0x41, 0x53, 0x44, 0xC4 };
                    break;
                case ExternalDeviceType.ESP32:
                    expectedEcho = new byte[] { 0xF3, 0x72, 0x65, 0x57, 0x41, 0x53, 0x44, 0xC4, 0x00 };
                    break;
                case ExternalDeviceType.ESP32S2:
                    expectedEcho = new byte[] { 0xF3, 0x72, 0x65, 0x57, 0x41, 0x53, 0x44, 0xC4, 0x00 };
                    break;
                default:
                    Logger.LogMessage("CheckForRewasdFirmwareVersion: Error! Invalid ExternalDeviceType");
                    return false;
            }

            Logger.LogMessage("CheckForRewasdFirmwareVersion: port " + _portName + " ");

            try
            {
                lock (_expectedEchoLock)
                {
                    uint bufferSize = 0;

                    // Every supported type reads 66 bytes; the default case is never reached
                    // because the switch above already returned for other types.
                    switch (_externalDeviceType)
                    {
                        case ExternalDeviceType.GIMX:
                            bufferSize = 66;
                            break;
                        case ExternalDeviceType.ESP32:
                        case ExternalDeviceType.ESP32S2:
                            bufferSize = 66;
                            break;
                    }

                    var inputData = new byte[bufferSize];

                    // At most ten write/read attempts, each followed by a pause of about 500 ms
                    // when it fails.
                    for (var i = 0; i < 10; i++)
                    {
                        // A partial write counts as a failed attempt and goes straight to the
                        // pause.
                        if (_serialPortNative.Write(expectedEcho, (uint)expectedEcho.Length, out var dwBytesWritten) && dwBytesWritten == expectedEcho.Length)
                        {
                            // The read must fill all 66 bytes; a short read only logs the count
                            // and retries.
                            if (_serialPortNative.Read(inputData, bufferSize, out var dwBytesRead) && dwBytesRead == bufferSize)
                            {
                                // A reply with a wrong header, board type or CRC is retried, not
                                // treated as old firmware.
                                if (CheckSerialPortResult(inputData))
                                {
                                    // Once the packet is valid, a version mismatch ends the loop
                                    // instead of retrying.
                                    if (CheckVersion(inputData, out var versionMajor, out var versionMinor))
                                    {
                                        Logger.LogMessage($"CheckForRewasdFirmwareVersion: Current device has firmware version {versionMajor}.{versionMinor}");

                                        // Read the Bluetooth MAC address
                                        if (_externalDeviceType == ExternalDeviceType.ESP32)
                                        {
                                            // Only ESP32 replies are searched for a MAC address
                                            // and LED flag, not ESP32S2 replies; a failed
                                            // extraction leaves that output at its default and the
                                            // method still succeeds.
                                            if (ESP32GetBluetoothMacAddress(inputData, out var bluetoothMacAddressLocal))
                                            {
                                                var macAddressString = MacAddressToString(bluetoothMacAddressLocal);

                                                Logger.LogMessage($"CheckForRewasdFirmwareVersion: ESP32 Unique bluetooth MAC address = {macAddressString}");

                                                bluetoothMacAddress = bluetoothMacAddressLocal;
                                            }

                                            if (ESP32GetLedInfo(inputData, out var isLedPresentLocal, out var maxLedIndex, out var maxLedColumn))
                                            {
                                                isLedPresent = isLedPresentLocal;
                                            }
                                        }

                                        return true;
                                    }
                                    else
                                    {
                                        // Set for any version other than the exact expected pair,
                                        // whether lower or higher.
                                        isOldFirmware = true;
                                        Logger.LogMessage($"CheckForRewasdFirmwareVersion: Current device has out of date firmware version {versionMajor}.{versionMinor}. Need re-flash!");
                                        return false;
                                    }
                                }
                            }
                            else
                            {
                                Logger.LogMessage($"CheckForRewasdFirmwareVersion: ReadFile return {dwBytesRead}");
                            }
                        }

                        // Clearing the buffer keeps bytes from a partial read from being checked
                        // again on the next attempt.
                        Array.Clear(inputData, 0, inputData.Length);
                        // If Open never ran, _receiveNow is null here; the exception is caught
                        // below and the method returns false.
                        _receiveNow.WaitOne(500);
                    }

                    // Reached only after all ten attempts fail.
                    Logger.LogMessage("CheckForRewasdFirmwareVersion: Current device has not Rewasd firmware.");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return false;
            }
        }

        /// <summary>
        /// Checks a reply for the shared header at indexes 0 to 6, the device's board byte at index
        /// 7 and a last byte equal to the CRC of the first 65 bytes. Any failure, including an
        /// exception, is logged and returns false.
        /// </summary>
        private bool CheckSerialPortResult(byte[] inputData)
        {
            try
            {
                if (inputData != null)
                {
                    Logger.LogMessage($"CheckSerialPortResult: InputData total {inputData.Length} bytes");

                    // Replies under 10 bytes are rejected without a log entry; the 10 bytes logged
                    // are the header, board byte and version bytes.
                    if (inputData.Length >= 10)
                    {
                        Logger.LogMessage($"CheckSerialPortResult: InputData first bytes: " +
                            $"0x{inputData[0]:X} 0x{inputData[1]:X} 0x{inputData[2]:X} " +
                            $"0x{inputData[3]:X} 0x{inputData[4]:X} 0x{inputData[5]:X} " +
                            $"0x{inputData[6]:X} 0x{inputData[7]:X} 0x{inputData[8]:X} 0x{inputData[9]:X} ...");
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    Logger.LogMessage("CheckSerialPortResult: InputData is NULL");
                    return false;
                }

                byte[] headerBytes = null;
                byte boardType = 0;

                // Only the expected board byte differs by device: 0xC1, 0xC2 or 0xC3.
                switch (_externalDeviceType)
                {
                    case ExternalDeviceType.GIMX:
                        boardType = 0xC1;

                        // INPUT HEADER: 0xF3, 0x72, 0x65, 0x57, 0x41, 0x53, 0x44
                        headerBytes = new byte[] { 0xF3, 0x72, 0x65, 0x57, 0x41, 0x53, 0x44 };
                        break;

                    case ExternalDeviceType.ESP32:
                        boardType = 0xC2;

                        // INPUT HEADER: 0xF3, 0x72, 0x65, 0x57, 0x41, 0x53, 0x44
                        headerBytes = new byte[] { 0xF3, 0x72, 0x65, 0x57, 0x41, 0x53, 0x44 };
                        break;

                    case ExternalDeviceType.ESP32S2:
                        boardType = 0xC3;

                        // INPUT HEADER: 0xF3, 0x72, 0x65, 0x57, 0x41, 0x53, 0x44
                        headerBytes = new byte[] { 0xF3, 0x72, 0x65, 0x57, 0x41, 0x53, 0x44 };

                        break;
                    default:

                        Logger.LogMessage("CheckSerialPortResult: Error! Invalid ExternalDeviceType");
                        return false;
                }

                // The CRC always covers exactly the first 65 bytes. With a 66-byte reply, the CRC
                // byte at index 65 sits just past that range.
                var buffer = new byte[65];

                var inputCrc = inputData[inputData.Length - 1];

                // Input shorter than 65 bytes makes Array.Copy throw, which the catch turns into
                // false.
                Array.Copy(inputData, 0, buffer, 0, buffer.Length);

                // Проверка заголовка
                for (var i = 0; i < headerBytes.Length; i++)
                {
                    if (headerBytes[i] != inputData[i])
                    {
                        Logger.LogMessage("CheckSerialPortResult: Error! Invalid hardware response bytes");
                        return false;
                    }
                }

                if (inputData[7] != boardType)
                {
                    Logger.LogMessage($"CheckSerialPortResult: Error! Invalid hardware board type 0x{inputData[7]:X}");
                    return false;
                }
                else
                {
                    // These branches only log; the board type has already been accepted above.
                    if (inputData[7] == 0xC1)
                    {
                        Logger.LogMessage($"CheckSerialPortResult: hardware board type = GIMX / 0x{inputData[7]:X}");
                    }

                    if (inputData[7] == 0xC2)
                    {
                        Logger.LogMessage($"CheckSerialPortResult: hardware board type = ESP32 / 0x{inputData[7]:X}");
                    }
                }


                var crc = CalculatePacketCrc(buffer);

                if (inputCrc != crc)
                {
                    Logger.LogMessage($"CheckSerialPortResult: Error! Invalid hardware response CRC. InputData CRC 0x{inputCrc:X} != calculated CRC 0x{crc:X}");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);

                return false;
            }
        }

        // Special command for Rewasd firmware ESP32 device
        private bool ESP32GetBluetoothMacAddress(byte[] inputData, out ulong bluetoothMacAddress)
        {
            // Needs at least 17 bytes because it reads indexes 11 to 16, and it accepts only the
            // 0xC2 board byte.
            bluetoothMacAddress = 0;

            if (inputData == null || inputData.Length < 17)
            {
                Logger.LogMessage("ESP32GetBluetoothMacAddress: Error! Invalid InputData buffer");

                return false;
            }

            if (inputData[7] != 0xC2)
            {
                Logger.LogMessage($"ESP32GetBluetoothMacAddress: Error! Invalid hardware board type 0x{inputData[7]:X}");
                return false;
            }
            else
            {
                Logger.LogMessage($"ESP32GetBluetoothMacAddress: InputData bytes [11:16]: " +
                    $"0x{inputData[11]:X} 0x{inputData[12]:X} 0x{inputData[13]:X} " +
                    $"0x{inputData[14]:X} 0x{inputData[15]:X} 0x{inputData[16]:X}");

                // Packs the six bytes most-significant first into the low 48 bits; bytes 11 to 16
                // = 11 22 33 44 55 66 give 0x112233445566.
                bluetoothMacAddress =
                    ((ulong)inputData[11] << 40) |
                    ((ulong)inputData[12] << 32) |
                    ((ulong)inputData[13] << 24) |
                    ((ulong)inputData[14] << 16) |
                    ((ulong)inputData[15] << 8) |
                    ((ulong)inputData[16]);
            }

            return true;
        }

        // Special command for Rewasd firmware ESP32 device
        private bool ESP32GetLedInfo(byte[] inputData, out bool isLedPresent, out byte maxLedIndex, out byte maxLedColumn)
        {
            // Needs at least 19 bytes because the flag is at index 10 and the logged LED values
            // are at 17 and 18.
            isLedPresent = false;
            maxLedIndex = 0;
            maxLedColumn = 0;

            if (inputData == null || inputData.Length < 19)
            {
                Logger.LogMessage("ESP32GetLedInfo: Error! Invalid InputData buffer");

                return false;
            }

            if (inputData[7] != 0xC2)
            {
                Logger.LogMessage($"ESP32GetLedInfo: Error! Invalid hardware board type 0x{inputData[7]:X}");
                return false;
            }
            else
            {
                Logger.LogMessage($"ESP32GetLedInfo: flags = 0x{inputData[10]:X}");

                // Only bit 0x80 of the flags byte counts: 0x81 gives true, 0x7F gives false.
                isLedPresent = Convert.ToBoolean(inputData[10] & 0x80);

                Logger.LogMessage(isLedPresent ? $"ESP32GetLedInfo: flag LEDs is present" : $"ESP32GetLedInfo: flag LEDs is not present");

                if (isLedPresent)
                {
                    Logger.LogMessage($"ESP32GetLedInfo: max_led_index = 0x{inputData[17]:X}");
                    Logger.LogMessage($"ESP32GetLedInfo: max_led_column = 0x{inputData[18]:X}");
                }
            }

            return true;
        }

        /// <summary>
        /// Reads major and minor from indexes 8 and 9 and requires both to equal the pair for the
        /// device type; ESP32 expects 1.5, so 1.4 and 1.6 both fail.
        /// </summary>
        private bool CheckVersion(byte[] inputData, out byte versionMajor, out byte versionMinor)
        {
            byte expectedMajorVersion;
            byte expectedMinorVersion;

            switch (_externalDeviceType)
            {
                case ExternalDeviceType.GIMX:
                    expectedMajorVersion = 0x01;
                    expectedMinorVersion = 0x03;
                    break;
                case ExternalDeviceType.ESP32:
                    expectedMajorVersion = 0x01;
                    expectedMinorVersion = 0x05;
                    break;
                case ExternalDeviceType.ESP32S2:
                    expectedMajorVersion = 0x01;
                    expectedMinorVersion = 0x01;
                    break;
                default:
                    Logger.LogMessage("CheckVersion: Error! Invalid ExternalDeviceType");
                    // Outputs must be assigned on every path, so an unknown type still reports the
                    // reply's version bytes.
                    versionMajor = inputData[8];
                    versionMinor = inputData[9];
                    return false;
            }

            versionMajor = inputData[8];
            versionMinor = inputData[9];
            if (versionMajor == expectedMajorVersion && versionMinor == expectedMinorVersion)
            {
                return true;   // Equal
            }

            Logger.LogMessage($"CheckVersion: Error! Hardware version mismatch: response version {versionMajor}.{versionMinor} " +
                $"is not equal to Header version {expectedMajorVersion}.{expectedMinorVersion}");

            return false;  // Not Equal
        }

        /// <summary>
        /// A CRC-8 with polynomial 0x07, starting value 0xFF, most-significant bit first and no
        /// final XOR. An empty array returns 0xFF, and the single byte 0x00 gives 0xF3.
        /// </summary>
        private byte CalculatePacketCrc(byte[] array)
        {
            try
            {
                byte crc = 0xFF;

                for (var j = 0; j < array.Length; j++)
                {
                    // The running CRC is folded into the next data byte before its eight shift
                    // steps.
                    byte x = (byte)(crc ^ array[j]);

                    for (var i = 0; i < 8; i++)
                    {
                        if ((x & 0x80) != 0x00)
                        {
                            // Shifting a byte drops the old top bit; the XOR with 0x07 is applied
                            // only when that bit was set.
                            x <<= 1;
                            x ^= 0x07;
                        }
                        else
                        {
                            x <<= 1;
                        }
                    }

                    crc = x;
                }

                return crc;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// On a little-endian host, reversing GetBytes yields the eight bytes most-significant
        /// first, "00:00:11:22:33:44:55:66"; Substring(6) drops the two zero bytes and leaves
        /// "11:22:33:44:55:66".
        /// </summary>
        private string MacAddressToString(ulong macAddress)
        {
            return
                String.Join(":",
                BitConverter.GetBytes(macAddress)
                .AsEnumerable().Reverse()
                .Select(b => b.ToString("X2")))
                .Substring(6);
        }

        /// <summary>
        /// Safe to call more than once; the name check only governs the log line, and the native
        /// Close runs regardless.
        /// </summary>
        public void Close()
        {
            if (!string.IsNullOrEmpty(_portName))
            {
                Logger.LogMessage("Try to close port " + _portName);
            }

            _serialPortNative?.Close();
        }

        /// <summary>
        /// Only the first call runs Close; later calls return at once.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            Close();

            _disposed = true;
        }
    }
}
