using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using JalraLia.NET.Common.Utils;

namespace XBEliteWPF.Utils.XBUtilModel
{
    public static partial class XBUtils
    {
        /// <summary>
        /// A random 64-bit id from the cryptographic generator, used for the engine keyboard and
        /// mouse ids that are kept in the registry.
        /// </summary>
        public static ulong RNGRandomULong()
        {
            var bytes = new byte[sizeof(ulong)];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }

            return BitConverter.ToUInt64(bytes, 0);
        }

        /// <summary>
        /// A random 32-bit id (the slots wrapper id of a new REWASD_CONTROLLER_PROFILE_EX).
        /// </summary>
        public static uint RNGRandomUInt32()
        {
            return (uint)RNGRandomULong();
        }

        /// <summary>
        /// Stores the name shown for a controller under its Controllers\{id} key.
        /// </summary>
        public static void SetControllerSavedFriendlyName(string controllerId, string friendlyName)
        {
            RegistryHelper.SetString(@"Controllers\" + controllerId, "FriendlyName", friendlyName ?? "");
        }

        /// <summary>
        /// The marshaled bytes of a struct, as the service reads them; null when the object cannot
        /// be marshaled.
        /// </summary>
        public static byte[] ObjectToByteArray(this object obj)
        {
            if (obj == null)
            {
                return null;
            }

            try
            {
                var size = Marshal.SizeOf(obj);
                var bytes = new byte[size];
                var ptr = Marshal.AllocHGlobal(size);
                try
                {
                    Marshal.StructureToPtr(obj, ptr, false);
                    Marshal.Copy(ptr, bytes, 0, size);
                }
                finally
                {
                    Marshal.FreeHGlobal(ptr);
                }

                return bytes;
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, "ObjectToByteArray");
                return null;
            }
        }

        /// <summary>
        /// Reads a struct from the start of the bytes; missing trailing bytes read as zero.
        /// </summary>
        public static T ByteArrayToStructure<T>(this byte[] bytes) where T : struct
        {
            var size = Marshal.SizeOf(typeof(T));
            var buffer = bytes;
            if (bytes.Length < size)
            {
                buffer = new byte[size];
                Buffer.BlockCopy(bytes, 0, buffer, 0, bytes.Length);
            }

            var handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                return (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
