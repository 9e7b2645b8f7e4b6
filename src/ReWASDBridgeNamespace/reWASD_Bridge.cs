/*
 * Collects the bridge board's numbers as constants and enums: version and board type, size limits,
 * debug codes, flag bits, packet types, and settings for a board partition. Many values repeat
 * those in GIMX_reWASD and ReWASDDongle. There is no logic, only numbers that other code compares
 * or combines.
 */
namespace ReWASDBridgeNamespace
{
    public static class ReWASDBridge
    {
        public const int REWASD_BRIDGE_MAJOR_VERSION = 1;

        public const int REWASD_BRIDGE_MINOR_VERSION = 1;

        public const uint REWASD_BRIDGE_BOARD_TYPE_ESP32_S2 = 0xC3;

        public const uint REWASD_BRIDGE_BOARD_TYPE_ESP32_S3 = 0xC4;

        public const int REWASD_BRIDGE_MAX_DESCRIPTORS_SIZE = 2048;

        public const int REWASD_BRIDGE_MAX_PACKET_SIZE_EP0 = 64;

        public const int REWASD_BRIDGE_MAX_PAYLOAD_SIZE_EP = 64;

        public const int REWASD_BRIDGE_MAX_DESCRIPTION_CHARACTERS = 32;

        public const int REWASD_BRIDGE_MAX_LEDS = 32;

        /// <summary>
        /// The debug codes step by 0x11 from 0x11 to 0x99. They overlap as bit patterns (0x33
        /// equals 0x11 | 0x22), so they work only as whole values and not as bits.
        /// </summary>
        public const uint REWASD_BRIDGE_DEBUG_BAD_COMMAND = 0x11;

        public const uint REWASD_BRIDGE_DEBUG_BAD_CRC = 0x22;

        public const uint REWASD_BRIDGE_DEBUG_FIFO_OVERFLOW = 0x33;

        public const uint REWASD_BRIDGE_DEBUG_RING_BUFFER_FULL = 0x44;

        public const uint REWASD_BRIDGE_DEBUG_PARITY_ERROR = 0x55;

        public const uint REWASD_BRIDGE_DEBUG_FRAME_ERROR = 0x66;

        public const uint REWASD_BRIDGE_DEBUG_PATTERN_ERROR = 0x77;

        public const uint REWASD_BRIDGE_DEBUG_BUFFER_ERROR = 0x88;

        public const uint REWASD_BRIDGE_DEBUG_DECODE_ERROR = 0x99;

        public const int REWASD_BRIDGE_MAX_DESCRIPTORS = 8;

        /// <summary>
        /// These four flags sit on bits 0, 10, 13 and 14 (1, 1024, 8192 and 16384), so they combine
        /// without clashing.
        /// </summary>
        public const uint REWASD_BRIDGE_FLAG_COMBINE = 1;

        public const uint REWASD_BRIDGE_FLAG_CH340_LIMIT = 1 << 10;

        public const uint REWASD_BRIDGE_FLAG_DEBUG = 1U << 13;

        public const uint REWASD_BRIDGE_FLAG_PING = 1U << 14;

        /// <summary>
        /// DEBUG_MESSAGES has the same value 1 as FLAG_COMBINE. If both sets were kept in one flag
        /// word, the two could not be told apart.
        /// </summary>
        public const uint REWASD_BRIDGE_FLAG_DEBUG_MESSAGES = 1;

        public const uint REWASD_BRIDGE_FLAG_DEBUG_TRACING = 2;

        public const uint REWASD_BRIDGE_FLAG_OEM = 4;

        public const uint REWASD_BRIDGE_FLAG_DISPLAY_PRESENT = 0x40;

        public const uint REWASD_BRIDGE_FLAG_LEDS_PRESENT = 0x80;

        public const int REWASD_BRIDGE_MAX_PACKET_SIZE = 250;

        /// <summary>
        /// Two below the 250-byte packet size, matching the GIMX_reWASD pair of 255 and 253.
        /// </summary>
        public const int REWASD_BRIDGE_MAX_PACKET_VALUE_SIZE = 248;

        /// <summary>
        /// Uses the same partition type 0xEB as ReWASDDongle. Only the subtype differs: 0xAE here
        /// and 0xAD there.
        /// </summary>
        public const int REWASD_BRIDGE_PARTITION_TYPE = 0xEB;

        public const int REWASD_BRIDGE_PARTITION_SUBTYPE = 0xAE;

        /// <summary>
        /// The WiFi flags take bits 0 to 5 and 8 to 9, leaving bits 6 and 7 unused.
        /// </summary>
        public const uint REWASD_BRIDGE_PARTITION_FLAG_WIFI_FULL_SCAN = 1 << 0;

        public const uint REWASD_BRIDGE_PARTITION_FLAG_WIFI_SECURITY = 1 << 1;

        public const uint REWASD_BRIDGE_PARTITION_FLAG_WIFI_RAM_ONLY = 1 << 2;

        public const uint REWASD_BRIDGE_PARTITION_FLAG_WIFI_802_11_B = 1 << 3;

        public const uint REWASD_BRIDGE_PARTITION_FLAG_WIFI_802_11_G = 1 << 4;

        public const uint REWASD_BRIDGE_PARTITION_FLAG_WIFI_802_11_N = 1 << 5;

        public const uint REWASD_BRIDGE_PARTITION_FLAG_WIFI_AP = 1 << 8;

        public const uint REWASD_BRIDGE_PARTITION_FLAG_WIFI_MDNS = 1 << 9;

        /// <summary>
        /// The LED types are plain codes 1 to 3, not bits, since 3 equals 1 | 2.
        /// </summary>
        public const uint REWASD_BRIDGE_PARTITION_LED_TYPE_WS2812 = 1;

        public const uint REWASD_BRIDGE_PARTITION_LED_TYPE_PWM = 2;

        public const uint REWASD_BRIDGE_PARTITION_LED_TYPE_APA102 = 3;

        public const uint REWASD_BRIDGE_PARTITION_DISPLAY_TYPE_SPI_ST77XX = 1;

        /// <summary>
        /// SPI_MODE is 3, covering bits 0 and 1. The other display options start at bit 2, so those
        /// two low bits are left to SPI_MODE alone.
        /// </summary>
        public const uint REWASD_BRIDGE_PARTITION_DISPLAY_OPTION_SPI_MODE = 3;

        public const uint REWASD_BRIDGE_PARTITION_DISPLAY_OPTION_BCKL_PWM = 1 << 2;

        public const uint REWASD_BRIDGE_PARTITION_DISPLAY_OPTION_BCKL_HIGH_LVL = 1 << 3;

        public const uint REWASD_BRIDGE_PARTITION_DISPLAY_OPTION_INVERT_COLOR = 1 << 4;

        public const uint REWASD_BRIDGE_PARTITION_DISPLAY_OPTION_BGR = 1 << 5;

        public const uint REWASD_BRIDGE_PARTITION_DISPLAY_OPTION_RST_HIGH_LVL = 1 << 6;
    }

    public enum REWASD_BRIDGE_PACKET_TYPE
    {
        /// <summary>
        /// Shares the codes 0x70 to 0xFD with the GIMX_reWASD packet types and adds LED at 0xF5 and
        /// PING at 0xFF.
        /// </summary>
        REWASD_BRIDGE_PACKET_TYPE_REPORT = 0x70,
        REWASD_BRIDGE_PACKET_TYPE_CONTROL = 0xB0,
        REWASD_BRIDGE_PACKET_TYPE_STALL = 0xF1,
        REWASD_BRIDGE_PACKET_TYPE_DESCRIPTORS = 0xF2,
        REWASD_BRIDGE_PACKET_TYPE_VERSION = 0xF3,
        REWASD_BRIDGE_PACKET_TYPE_DEBUG = 0xF4,
        REWASD_BRIDGE_PACKET_TYPE_LED = 0xF5,
        REWASD_BRIDGE_PACKET_TYPE_CONNECT = 0xF6,
        REWASD_BRIDGE_PACKET_TYPE_KEEP_ALIVE = 0xFD,
        REWASD_BRIDGE_PACKET_TYPE_PING = 0xFF
    }

    public enum REWASD_BRIDGE_PARTITION_AUTH_MODE
    {
        REWASD_BRIDGE_WIFI_AUTH_OPEN,
        REWASD_BRIDGE_WIFI_AUTH_WEP,
        REWASD_BRIDGE_WIFI_AUTH_WPA_PSK,
        REWASD_BRIDGE_WIFI_AUTH_WPA2_PSK,
        REWASD_BRIDGE_WIFI_AUTH_WPA_WPA2_PSK,
        REWASD_BRIDGE_WIFI_AUTH_WPA2_ENTERPRISE,
        REWASD_BRIDGE_WIFI_AUTH_WPA3_PSK,
        REWASD_BRIDGE_WIFI_AUTH_WPA2_WPA3_PSK,
        REWASD_BRIDGE_WIFI_AUTH_WAPI_PSK,
        /// <summary>
        /// Implicit values run from 0 to 9, so REWASD_BRIDGE_WIFI_AUTH_MAX is 9, the number of
        /// modes declared before it.
        /// </summary>
        REWASD_BRIDGE_WIFI_AUTH_MAX,
    }
}
