using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// One driver profile, 422460 bytes, laid out at the offsets of ServiceStructSizes. Remap is
    /// the trailing array of 15 remap unions (1920 bytes from offset 420540), which the extensions
    /// cut off and write by hand, so Marshal.SizeOf gives more than the driver size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_CONTROLLER_PROFILE
    {
        /// <summary>
        /// Service physical type of each of the 15 controllers; 0 is an empty slot.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public uint[] Type;
        public uint VirtualType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public ulong[] Id;
        /// <summary>
        /// Bits 32-63: slots wrapper id; bits 16-23: extended flags; bits 8-15: slot; bits 0-7:
        /// profile kind and feature bits (see REWASD_CONTROLLER_PROFILE_Extensions).
        /// </summary>
        public ulong GuiContext;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] StopMacrosMask;
        public uint VirtualFlags;
        public ushort HiddenControllersMask;
        public ushort ExclusiveControllersMask;
        public ushort WriteControllersMask;
        public ushort PaddleLockMask;
        public ushort MaxVirtualButtons;
        public ushort SwitchProLeftStickDeadzone;
        public ushort SwitchProRightStickDeadzone;
        public ushort BroadcastFlags;
        [MarshalAs(UnmanagedType.U1)]
        public bool Enabled;
        public byte GimxPortFlags;
        public ushort NumMacroButtons;
        public ulong DeviceStatFlags;
        public ulong AuthControllerId;
        public ulong RemoteBthAddr;
        public uint FeatureFlags;
        public uint GimxBaudRate;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public byte[] PowerDownTimeout;
        public byte Reserved1;
        /// <summary>
        /// One byte per character.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] GimxPortName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT[] LeftStickSquarenessPoints;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT[] RightStickSquarenessPoints;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] Reserved;
        public byte Reserved2;
        [MarshalAs(UnmanagedType.U1)]
        public bool CheatsEnabled;
        [MarshalAs(UnmanagedType.U1)]
        public bool Global;
        /// <summary>
        /// Bytes 333 to 17595, which the code does not read.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17263)]
        public byte[] Reserved3;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public long[] ProfileVariables;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
        public REWASD_BUTTON_MACRO[] Buttons;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64 * 32 * 128)]
        public byte[] Macros;
        /// <summary>
        /// Bytes 347324 to 420539, which the code does not read.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 73216)]
        public byte[] Reserved4;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public JALRALIA_KERNEL_REMAP[] Remap;

        /// <summary>
        /// A zeroed profile with every array allocated at its driver length.
        /// </summary>
        public static REWASD_CONTROLLER_PROFILE CreateBlankInstance()
        {
            var profile = new REWASD_CONTROLLER_PROFILE
            {
                Type = new uint[15],
                Id = new ulong[15],
                StopMacrosMask = new byte[16],
                PowerDownTimeout = new byte[15],
                GimxPortName = new char[16],
                LeftStickSquarenessPoints = new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT[4],
                RightStickSquarenessPoints = new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT[4],
                Reserved = new byte[2],
                Reserved3 = new byte[17263],
                ProfileVariables = new long[256],
                Buttons = new REWASD_BUTTON_MACRO[2048],
                Macros = new byte[64 * 32 * 128],
                Reserved4 = new byte[73216],
                Remap = new JALRALIA_KERNEL_REMAP[15]
            };

            for (var i = 0; i < profile.Buttons.Length; i++)
            {
                profile.Buttons[i].Buttons = new REWASD_BUTTON_MASK[4];
            }

            for (var i = 0; i < profile.Remap.Length; i++)
            {
                profile.Remap[i] = JALRALIA_KERNEL_REMAP.CreateBlankInstance();
            }

            return profile;
        }
    }
}
