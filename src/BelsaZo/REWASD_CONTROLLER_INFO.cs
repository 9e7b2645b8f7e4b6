using System;
using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// One entry of the service's controller list, 648 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_CONTROLLER_INFO
    {
        public ulong Id;
        /// <summary>
        /// Service physical type, as in REWASD_CONTROLLER_PROFILE.Type.
        /// </summary>
        public uint Type;
        public ushort VendorId;
        public ushort ProductId;
        /// <summary>
        /// Capability bits, read by REWASD_CONTROLLER_INFO_Extensions.
        /// </summary>
        public uint Properties;
        /// <summary>
        /// Shared by the interfaces of one physical device (a gamepad and its built-in keypad).
        /// </summary>
        public Guid ContainerId;
        /// <summary>
        /// The rest of the 648 bytes, which the code does not read.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 612)]
        public byte[] Reserved;
    }
}
