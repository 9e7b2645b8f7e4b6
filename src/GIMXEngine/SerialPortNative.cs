/*
 * Wraps a Win32 COM port handle opened with CreateFile and configured through direct kernel32
 * calls. The expected order is Open, then InitPort (500000 baud, 8 data bits, no parity, one stop
 * bit, all flow control and DTR/RTS off, 300 ms timeouts), then blocking Read and Write on the raw
 * handle, then Close or Dispose. Failures return false and log a short message without the Win32
 * error code. The nested DCB struct packs the Win32 bit fields into one Flags word through
 * shift-and-mask properties.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;

#nullable enable

namespace GIMXEngine
{
    public class SerialPortNative : IDisposable
    {
        private string? _portName;
        private string? _portNameFull;

        private SafeFileHandle? _handleSafe;
        /// <summary>
        /// Raw value taken from _handleSafe for the P/Invoke calls; it is meaningful only while
        /// _handleSafe is open, and Close resets both.
        /// </summary>
        private IntPtr _handle;

        /// <summary>
        /// Both structs are rebuilt on every InitPort call.
        /// </summary>
        private NativeMethods.DCB _dcb;
        private NativeMethods.COMMTIMEOUTS _timeouts;
        private bool _disposed;

        /// <summary>
        /// Win32 encodings: 0 means one stop bit, no parity, and DTR or RTS held off.
        /// </summary>
        public const byte ONESTOPBIT = 0;

        public const byte NOPARITY = 0;

        public const uint PURGE_TXABORT = 1;      // Kill the pending/current writes to the comm port.
        public const uint PURGE_RXABORT = 2;      // Kill the pending/current reads to the comm port.
        public const uint PURGE_TXCLEAR = 4;      // Kill the transmit queue if there.
        public const uint PURGE_RXCLEAR = 8;      // Kill the typeahead buffer if there.

        public const byte DTR_CONTROL_DISABLE = (0x00);

        public const byte RTS_CONTROL_DISABLE = (0x00);

        public bool IsOpened => IsHandleValid();

        /// <summary>
        /// The port counts as open only after Open produced a handle that is not invalid.
        /// </summary>
        public bool IsHandleValid()
        {
            if (_handleSafe == null)
                return false;
            return !_handleSafe.IsInvalid;
        }

        /// <summary>
        /// The \\.\ device prefix lets ports numbered 10 and above be opened. Share mode 0 asks for
        /// exclusive access, and OPEN_EXISTING fails for a port that does not exist. On failure the
        /// invalid handle is kept, so IsOpened reports false.
        /// </summary>
        public bool Open(string serialPortName)
        {
            _portName = serialPortName.ToUpper();
            _portNameFull = @"\\.\" + serialPortName.ToUpper();
            _handleSafe = NativeMethods.CreateFile(_portNameFull, (uint)NativeMethods.FileDesiredAccess.GENERIC_READ | (uint)NativeMethods.FileDesiredAccess.GENERIC_WRITE, 0, IntPtr.Zero, NativeMethods.OPEN_EXISTING, 0, IntPtr.Zero);

            if (_handleSafe.IsInvalid)
                return false;

            _handle = _handleSafe.DangerousGetHandle();

            return true;
        }

        /// <summary>
        /// Reads the current state first so fields not set below keep their driver values, then
        /// overwrites baud rate, framing and flow control. Without a successful Open it returns
        /// false without touching the port.
        /// </summary>
        public bool InitPort()
        {
            _dcb = new NativeMethods.DCB();
            _timeouts = new NativeMethods.COMMTIMEOUTS();

            if (!IsHandleValid())
                return false;

            //get state
            _dcb.DCBlength = Marshal.SizeOf(_dcb);
            if (!(NativeMethods.GetCommState(_handle, ref _dcb) == true))
            {
                Logger.LogMessage($"GetCommState failed.");
                return false;

            }

            //set port state
            _dcb.BaudRate = 500000; //baud
            _dcb.ByteSize = 8; //data bits
            _dcb.StopBits = SerialPortNative.ONESTOPBIT; //StopBits.ONESTOPBIT
            _dcb.Parity = (byte)SerialPortNative.NOPARITY;
            // Windows serial drivers support only binary mode, so this bit stays 1.
            _dcb.fBinary = (uint)0x01; //BINARY
            _dcb.fParity = (uint)0x00;

            _dcb.fOutxCtsFlow = (uint)0x00; //OutxCtsFlow  Disable CTS flow control
            _dcb.fOutxDsrFlow = (uint)0x00; //OutxDsrFlow  Disable DSR flow control

            // DTR and RTS stay off while the port is open, so opening it does not toggle these
            // lines.
            _dcb.fDtrControl = (uint)SerialPortNative.DTR_CONTROL_DISABLE;
            _dcb.fDsrSensitivity = (uint)0x00; //DsrSensitivity  Disable sensitivity to the state of the DSR signal

            _dcb.fOutX = (uint)0x00; //OutX  Disable transmission control using the XON and XOFF characters
            _dcb.fInX = (uint)0x00; //InX  Disable reception control using the XON and XOFF characters
            _dcb.fNull = (uint)0x00; //Keep Null bytes upon receiption

            _dcb.fRtsControl = 0x00;
            _dcb.fAbortOnError = (uint)0x00; //Do not terminate pending read and write operations in the event of a communication error

            if (!(NativeMethods.SetCommState(_handle, ref _dcb) == true))
            {
                Logger.LogMessage($"SetCommState failed");
                return false;
            }

            // Set port timeouts

            if (!(NativeMethods.GetCommTimeouts(_handle, ref _timeouts) == true))
            {
                Logger.LogMessage($"GetCommTimeouts failed");
                return false;
            }

            //read timeout for 0.3 seconds
            _timeouts.ReadTotalTimeoutConstant = 300;
            //overall write timeout for 0.3 seconds
            _timeouts.WriteTotalTimeoutConstant = 300;
            //No timeout for read delay from controller
            _timeouts.ReadIntervalTimeout = 0;
            _timeouts.ReadTotalTimeoutMultiplier = 0;
            _timeouts.WriteTotalTimeoutMultiplier = 0;

            // Set totals and intervals...
            if (!(NativeMethods.SetCommTimeouts(_handle, ref _timeouts) == true))
            {
                Logger.LogMessage($"SetCommTimeouts failed");
                return false;
            }

            // Drain buffers at the start since previous sessions may have stuff waiting
            if (!(NativeMethods.PurgeComm(_handle, PURGE_TXABORT | PURGE_RXABORT | PURGE_TXCLEAR | PURGE_RXCLEAR) == true))
            {
                Logger.LogMessage($"PurgeComm failed");
            }

            return true;
        }

        /// <summary>
        /// Synchronous read with no OVERLAPPED structure. A success with fewer bytes than requested
        /// means the 300 ms timeout expired, and buffer must hold at least numberOfBytesToRead
        /// bytes.
        /// </summary>
        public bool Read(byte[] buffer, uint numberOfBytesToRead, out uint numberOfBytesTransferred)
        {
 
            if (!(NativeMethods.ReadFile(_handle, buffer, numberOfBytesToRead, out numberOfBytesTransferred, IntPtr.Zero) == true))
            {
                Logger.LogMessage($"ReadFile failed");
                return false;
            }

            return true;

        }

        /// <summary>
        /// Synchronous write bounded by the 300 ms write timeout; lpNumberOfBytesWritten may be
        /// smaller than requested when it expires.
        /// </summary>
        public bool Write(byte[] buffer, uint numberOfBytesToWrite, out uint lpNumberOfBytesWritten)
        {
            if (!(NativeMethods.WriteFile(_handle, buffer, numberOfBytesToWrite, out lpNumberOfBytesWritten, IntPtr.Zero) == true))
            {
                Logger.LogMessage($"WriteFile failed");
                return false;
            }

            return true;

        }

        /// <summary>
        /// Closing serial port
        /// </summary>
        public void Close()
        {
            // A second call returns here. Resetting _handle to -1 makes raw calls after Close fail
            // instead of reusing the old handle value.
            if (!IsHandleValid())
                return;

            _handleSafe!.Close();
            _handleSafe = null;
            _handle = NativeMethods.INVALID_HANDLE;
        }

        /// <summary>
        /// Closing serial port
        /// </summary>
        public void Dispose()
        {
            // The flag makes repeated Dispose calls do nothing after the first.
            if(_disposed)   return;
            Close();
            _disposed = true;
        }

        /// <summary>
        /// Native methods for serial ports
        /// </summary>
        internal static class NativeMethods
        {
            private const string Kernel32 = "kernel32.dll";

            // Win32
            [DllImport(Kernel32, SetLastError = true)]
            public static extern bool CloseHandle(IntPtr handle);

            [DllImport(Kernel32, SetLastError = true)]
            public static extern bool ReadFile(IntPtr handle, byte[] lpBuffer, uint nNumberOfBytesToRead, out uint lpNumberOfBytesRead, IntPtr lpOverlapped);

            [DllImport(Kernel32, SetLastError = true)]
            public static extern bool WriteFile(IntPtr handle, byte[] lpBuffer, uint nNumberOfBytesToWrite, out uint lpNumberOfBytesWritten, IntPtr lpOverlapped);

            [DllImport(Kernel32, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
            public static extern SafeFileHandle CreateFile([MarshalAs(UnmanagedType.LPTStr)] string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr SecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

            [DllImport(Kernel32, SetLastError = true)]
            public static extern bool BuildCommDCB(string lpDef, ref DCB lpDCB);

            [DllImport(Kernel32, SetLastError = true)]
            public static extern bool GetCommState(IntPtr handle, ref DCB dcb);

            [DllImport(Kernel32, SetLastError = true)]
            public static extern bool SetCommState(IntPtr handle, [In] ref DCB dcb);

            [DllImport(Kernel32, SetLastError = true)]
            public static extern bool PurgeComm(IntPtr handle, uint flags);

            [DllImport(Kernel32, SetLastError = true)]
            public static extern bool GetCommTimeouts(IntPtr handle, ref COMMTIMEOUTS timeouts);

            [DllImport(Kernel32, SetLastError = true)]
            public static extern bool SetCommTimeouts(IntPtr handle, [In] ref COMMTIMEOUTS timeouts);

            /// <summary>
            /// -1 is the Win32 INVALID_HANDLE_VALUE.
            /// </summary>
            public static readonly IntPtr INVALID_HANDLE = new IntPtr(-1);
            /// <summary>
            /// Win32 creation disposition that opens only a device or file that already exists.
            /// </summary>
            public const uint OPEN_EXISTING = 3;

            [Flags]
            public enum FileDesiredAccess : uint
            {
                /// <summary>
                /// Open combines GENERIC_READ and GENERIC_WRITE for a read-write handle.
                /// </summary>
                GENERIC_READ = 0x80000000,
                GENERIC_WRITE = 0x40000000,
                GENERIC_EXECUTE = 0x20000000,
                GENERIC_ALL = 0x10000000,
            }

            #region Nested type: COMMTIMEOUTS

            /// <summary>
            /// Field order and 32-bit sizes must match the Win32 COMMTIMEOUTS layout, since native
            /// code reads and writes it by reference.
            /// </summary>
            public struct COMMTIMEOUTS
            {
                public int ReadIntervalTimeout;
                public int ReadTotalTimeoutMultiplier;
                public int ReadTotalTimeoutConstant;
                public int WriteTotalTimeoutMultiplier;
                public int WriteTotalTimeoutConstant;
            }
            #endregion

            #region Nested type: DCB

            /// <summary>
            /// Sequential layout matching the Win32 DCB. The Win32 bit fields fBinary through
            /// fAbortOnError occupy bits 0–14 of Flags, and the upper 17 bits are unused here.
            /// </summary>
            public struct DCB
            {
                public int DCBlength;
                public int BaudRate;
                public uint Flags;
                public ushort wReserved;
                public ushort XonLim;
                public ushort XoffLim;
                public byte ByteSize;
                public byte Parity;
                public byte StopBits;
                public byte XonChar;
                public byte XoffChar;
                public byte ErrorChar;
                public byte EofChar;
                public byte EvtChar;
                public ushort wReserved1;

                /// <summary>
                /// Each setter clears its bits with a mask and ORs in the shifted value. A value
                /// wider than the field spills into neighbouring bits, so pass only 0 or 1, or 0–3
                /// for the two-bit fields.
                /// </summary>
                public uint fBinary
                {
                    get => Flags & 0x1u;
                    set { Flags = Flags & ~0x1u | value; }
                }

                public uint fParity
                {
                    get { return Flags >> 1 & 0x1u; }
                    set { Flags = Flags & ~0x2u | value << 1; }
                }

                public uint fOutxCtsFlow
                {
                    get { return Flags >> 2 & 0x1u; }
                    set { Flags = Flags & ~0x4u | value << 2; }
                }

                public uint fOutxDsrFlow
                {
                    get { return Flags >> 3 & 0x1u; }
                    set { Flags = Flags & ~0x8u | value << 3; }
                }

                /// <summary>
                /// Two bits at positions 4–5; for example, value 2 shifted by 4 sets Flags bit
                /// 0x20.
                /// </summary>
                public uint fDtrControl
                {
                    get { return Flags >> 4 & 0x3u; }
                    set { Flags = Flags & ~0x30u | value << 4; }
                }

                public uint fDsrSensitivity
                {
                    get { return Flags >> 6 & 0x1u; }
                    set { Flags = Flags & ~0x40u | value << 6; }
                }

                public uint fTXContinueOnXoff
                {
                    get { return Flags >> 7 & 0x1u; }
                    set { Flags = Flags & ~0x80u | value << 7; }
                }

                public uint fOutX
                {
                    get { return Flags >> 8 & 0x1u; }
                    set { Flags = Flags & ~0x100u | value << 8; }
                }

                public uint fInX
                {
                    get { return Flags >> 9 & 0x1u; }
                    set { Flags = Flags & ~0x200u | value << 9; }
                }

                public uint fErrorChar
                {
                    get { return Flags >> 10 & 0x1u; }
                    set { Flags = Flags & ~0x400u | value << 10; }
                }

                public uint fNull
                {
                    get { return Flags >> 11 & 0x1u; }
                    set { Flags = Flags & ~0x800u | value << 11; }
                }

                /// <summary>
                /// Two bits at positions 12–13; for example, value 1 shifted by 12 sets 0x1000, and
                /// the mask 0x3000 clears both bits first.
                /// </summary>
                public uint fRtsControl
                {
                    get { return Flags >> 12 & 0x3u; }
                    set { Flags = Flags & ~0x3000u | value << 12; }
                }

                /// <summary>
                /// Single bit 14, mask 0x4000; InitPort sets it to 0.
                /// </summary>
                public uint fAbortOnError
                {
                    get { return Flags >> 14 & 0x1u; }
                    set { Flags = Flags & ~0x4000u | value << 14; }
                }
            }
            #endregion
        }
    }
}
