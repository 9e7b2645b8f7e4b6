/*
 * Reports whether the first local Bluetooth radio lacks Secure Simple Pairing. It asks Windows for
 * that radio with BluetoothFindFirstRadio, reads its local info through DeviceIoControl into
 * BTH_LOCAL_RADIO_INFO, and tests one bit of the LMP feature mask. The private structs are
 * marshalled in declared order, so their field order and sizes must match the native layouts. The
 * search handle is closed right away and the radio handle in a finally block. A missing DLL or
 * entry point gives false instead of an exception.
 */
using System;
using System.Runtime.InteropServices;

namespace reWASDCommon.Utils
{
    public static class BluetoothUtils
    {
        /// <summary>
        /// Control code given to DeviceIoControl so that it fills a BTH_LOCAL_RADIO_INFO.
        /// </summary>
        private const uint IOCTL_BTH_GET_LOCAL_INFO = 0x00410000;

        /// <summary>
        /// LMP feature bit 51 (byte 6, bit 3) of the local radio: Secure Simple Pairing.
        /// </summary>
        private const ulong LMP_SECURE_SIMPLE_PAIRING = 1UL << 51;

        [StructLayout(LayoutKind.Sequential)]
        private struct BLUETOOTH_FIND_RADIO_PARAMS
        {
            public uint dwSize;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct BTH_DEVICE_INFO
        {
            public uint flags;
            public ulong address;
            public uint classOfDevice;
            /// <summary>
            /// Fixed 248-byte inline array, so the struct has the same size as the native one and
            /// the later fields land at the right offsets.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 248)]
            public byte[] name;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct BTH_RADIO_INFO
        {
            public ulong lmpSupportedFeatures;
            public ushort mfg;
            public ushort lmpSubversion;
            public byte lmpVersion;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct BTH_LOCAL_RADIO_INFO
        {
            /// <summary>
            /// Embedded by value, so the offset of radioInfo depends on every field before it,
            /// including the 248-byte name.
            /// </summary>
            public BTH_DEVICE_INFO localInfo;
            public uint flags;
            public ushort hciRevision;
            public byte hciVersion;
            public BTH_RADIO_INFO radioInfo;
        }

        [DllImport("bthprops.cpl", SetLastError = true)]
        private static extern IntPtr BluetoothFindFirstRadio(ref BLUETOOTH_FIND_RADIO_PARAMS pbtfrp, out IntPtr phRadio);

        [DllImport("bthprops.cpl", SetLastError = true)]
        private static extern bool BluetoothFindRadioClose(IntPtr hFind);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, IntPtr lpInBuffer, uint nInBufferSize,
            out BTH_LOCAL_RADIO_INFO lpOutBuffer, uint nOutBufferSize, out uint lpBytesReturned, IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// True when the first local Bluetooth radio reports no Secure Simple Pairing, which a
        /// console target needs. No radio, or a radio that cannot be asked, gives false.
        /// </summary>
        public static bool IsLmpSecureSimpleParingIsNotPresent()
        {
            try
            {
                var findParams = new BLUETOOTH_FIND_RADIO_PARAMS { dwSize = (uint)Marshal.SizeOf<BLUETOOTH_FIND_RADIO_PARAMS>() };
                // A zero result means no radio was found, and radio is then not a valid handle to
                // use or close.
                IntPtr find = BluetoothFindFirstRadio(ref findParams, out IntPtr radio);
                if (find == IntPtr.Zero)
                {
                    return false;
                }

                // Only the first radio is used, so the search is closed at once; the radio handle
                // stays open until the finally block.
                BluetoothFindRadioClose(find);
                try
                {
                    if (!DeviceIoControl(radio, IOCTL_BTH_GET_LOCAL_INFO, IntPtr.Zero, 0, out BTH_LOCAL_RADIO_INFO info,
                            (uint)Marshal.SizeOf<BTH_LOCAL_RADIO_INFO>(), out _, IntPtr.Zero))
                    {
                        return false;
                    }

                    // Worked example: a feature mask of 0x0008000000000000 has bit 51 set, so the
                    // AND is nonzero and the result is false; a mask of 0 gives true.
                    return (info.radioInfo.lmpSupportedFeatures & LMP_SECURE_SIMPLE_PAIRING) == 0;
                }
                finally
                {
                    // Runs on both the failed-query return and the normal return, so the radio
                    // handle is closed either way.
                    CloseHandle(radio);
                }
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                // Reached when bthprops.cpl or kernel32 cannot be loaded or lacks the entry point,
                // as on systems other than Windows; other exceptions still propagate.
                return false;
            }
        }
    }
}
