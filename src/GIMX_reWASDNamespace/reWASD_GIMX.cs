/*
 * Holds version numbers, size limits, flag bits and packet type codes as constants. Nothing here
 * runs; other code compares against these values.
 */
namespace GIMX_reWASDNamespace
{
    public static class GIMX_reWASD
    {
        public const int REWASD_GIMX_MAJOR_VERSION = 1;

        public const int REWASD_GIMX_MINOR_VERSION = 3;

        public const uint REWASD_GIMX_BOARD_TYPE = 0xC1;

        public const int REWASD_GIMX_MAX_DESCRIPTORS_SIZE = 1024;

        public const int REWASD_GIMX_MAX_PACKET_SIZE_EP0 = 64;

        public const int REWASD_GIMX_MAX_PAYLOAD_SIZE_EP = 64;

        public const int REWASD_GIMX_MAX_DESCRIPTORS = 8;

        /// <summary>
        /// DEBUG and COMBINE use separate bits (1 and 2), so both can be OR'ed into one flag word.
        /// </summary>
        public const uint REWASD_GIMX_FLAG_DEBUG = 1;

        public const uint REWASD_GIMX_FLAG_COMBINE = 2;

        public const int REWASD_GIMX_MAX_PACKET_SIZE = 255;

        /// <summary>
        /// Two less than the 255-byte packet maximum: 255 minus 2 leaves 253.
        /// </summary>
        public const int REWASD_GIMX_MAX_PACKET_VALUE_SIZE = 253;
    }

    public enum REWASD_GIMX_PACKET_TYPE
    {
        REWASD_GIMX_PACKET_TYPE_REPORT = 0x70,
        REWASD_GIMX_PACKET_TYPE_CONTROL = 0xB0,
        REWASD_GIMX_PACKET_TYPE_STALL = 0xF1,
        REWASD_GIMX_PACKET_TYPE_DESCRIPTORS = 0xF2,
        REWASD_GIMX_PACKET_TYPE_VERSION = 0xF3,
        REWASD_GIMX_PACKET_TYPE_DEBUG = 0xF4,
        REWASD_GIMX_PACKET_TYPE_CONNECT = 0xF6,
        REWASD_GIMX_PACKET_TYPE_KEEP_ALIVE = 0xFD,
    }
}
