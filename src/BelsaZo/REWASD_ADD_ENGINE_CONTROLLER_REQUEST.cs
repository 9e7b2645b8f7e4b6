/*
 * Holds the request that registers an engine controller: a header, a 64-bit id, a 32-bit type,
 * four reserved bytes and a GUI engine context.
 */
using System.Runtime.InteropServices;
using XBEliteWPF.Infrastructure;

namespace BelsaZo
{
    /// <summary>
    /// Registers an engine controller (REWASD_ADD_ENGINE_CONTROLLER_TYPE) with the service, 32
    /// bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = CppValueSizes.BOOLEAN_SIZE)]
    public struct REWASD_ADD_ENGINE_CONTROLLER_REQUEST
    {
        public REWASD_REQUEST_HEADER Header;
        public ulong Id;
        public uint Type;
        public uint Reserved;
        public ulong GuiEngineContext;

        /// <summary>
        /// Every field, the header included, starts at zero.
        /// </summary>
        public static REWASD_ADD_ENGINE_CONTROLLER_REQUEST CreateBlankInstance()
        {
            return new REWASD_ADD_ENGINE_CONTROLLER_REQUEST();
        }
    }
}
