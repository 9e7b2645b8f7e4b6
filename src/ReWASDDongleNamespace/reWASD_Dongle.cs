/*
 * Defines the dongle's numbers as constants and enums: version, board type and size limits, flag
 * bits, status and debug codes, partition settings, and enums for packet types and HID message
 * kinds. Nothing here executes. Each FLAG_ constant is a single bit, while the status, debug, LED
 * type and display type values are plain codes.
 */
namespace ReWASDDongleNamespace
{
    public static class ReWASDDongle
    {
        public const int REWASD_DONGLE_MAJOR_VERSION = 1;

        public const int REWASD_DONGLE_MINOR_VERSION = 5;

        public const uint REWASD_DONGLE_BOARD_TYPE = 0xC2;

        public const int REWASD_DONGLE_MAX_REPORT_SIZE = 671;

        /// <summary>
        /// Flags 1 to 1024 fill bits 0 to 10. The rest start at bit 22, leaving bits 11 to 21
        /// unused.
        /// </summary>
        public const uint REWASD_DONGLE_FLAG_DISCOVERABLE = 1;

        public const uint REWASD_DONGLE_FLAG_CONNECTABLE = 2;

        public const uint REWASD_DONGLE_FLAG_AUTO_CONNECT = 4;

        public const uint REWASD_DONGLE_FLAG_DISABLE_DISCOVERY_AFTER_CONNECT = 8;

        public const uint REWASD_DONGLE_FLAG_ENABLE_ROLE_SWITCH = 16;

        public const uint REWASD_DONGLE_FLAG_ENABLE_HOLD_MODE = 32;

        public const uint REWASD_DONGLE_FLAG_ENABLE_SNIFF_MODE = 64;

        public const uint REWASD_DONGLE_FLAG_ENCRYPTION_REQUIRED = 128;

        public const uint REWASD_DONGLE_FLAG_ENABLE_SSP = 256;

        public const uint REWASD_DONGLE_FLAG_BONDABLE = 512;

        public const uint REWASD_DONGLE_FLAG_ENABLE_SDP = 1024;

        public const uint REWASD_DONGLE_FLAG_NO_AUDIO = 1 << 22;

        public const uint REWASD_DONGLE_FLAG_SET_REPORT_SYNC_REPLY = 1 << 23;

        public const uint REWASD_DONGLE_FLAG_NO_REPORTIDS = 1 << 24;

        public const uint REWASD_DONGLE_FLAG_UNSUPPORTED_FOR_SHORT = 1 << 25;

        public const uint REWASD_DONGLE_FLAG_CH340_LIMIT = 1 << 26;

        public const uint REWASD_DONGLE_FLAG_CUSTOM_HASH = 1 << 27;

        public const uint REWASD_DONGLE_FLAG_ENABLE_INQUIRY = 1u << 28;

        public const uint REWASD_DONGLE_FLAG_ENABLE_DEBUG = 1u << 29;

        public const uint REWASD_DONGLE_FLAG_ENABLE_PING = 1u << 30;

        /// <summary>
        /// As an int, 1 &lt;&lt; 31 is negative, and a uint constant cannot hold a negative value,
        /// so bit 31 needs the 1u suffix. Bits 28 to 30 would compile either way.
        /// </summary>
        public const uint REWASD_DONGLE_FLAG_HOST_MODE = 1u << 31;

        /// <summary>
        /// The status values are codes 0 to 3, not bits, since 3 equals 1 | 2.
        /// </summary>
        public const uint REWASD_DONGLE_STATUS_CONNECT = 0;

        public const uint REWASD_DONGLE_STATUS_DISCONNECT = 1;

        public const uint REWASD_DONGLE_STATUS_UNPLUG = 2;

        public const uint REWASD_DONGLE_STATUS_KEEP_ALIVE = 3;

        public const int REWASD_DONGLE_MAX_DESCRIPTION_CHARACTERS = 32;

        public const int REWASD_DONGLE_MAX_LEDS = 32;

        /// <summary>
        /// The same debug codes as the bridge. Each is a multiple of 0x11, so they overlap as bits
        /// and work only as whole values.
        /// </summary>
        public const uint REWASD_DONGLE_DEBUG_BAD_COMMAND = 0x11;

        public const uint REWASD_DONGLE_DEBUG_BAD_CRC = 0x22;

        public const uint REWASD_DONGLE_DEBUG_FIFO_OVERFLOW = 0x33;

        public const uint REWASD_DONGLE_DEBUG_RING_BUFFER_FULL = 0x44;

        public const uint REWASD_DONGLE_DEBUG_PARITY_ERROR = 0x55;

        public const uint REWASD_DONGLE_DEBUG_FRAME_ERROR = 0x66;

        public const uint REWASD_DONGLE_DEBUG_PATTERN_ERROR = 0x77;

        public const uint REWASD_DONGLE_DEBUG_BUFFER_ERROR = 0x88;

        public const uint REWASD_DONGLE_DEBUG_DECODE_ERROR = 0x99;

        public const uint REWASD_DONGLE_INQUIRY_RESULT_RSSI_AVAILABLE = 1;

        public const uint REWASD_DONGLE_INQUIRY_RESULT_NAME_AVAILABLE = 2;

        /// <summary>
        /// DEBUG_MESSAGES, DEBUG_TRACING and OEM reuse 1, 2 and 4, the values of DISCOVERABLE,
        /// CONNECTABLE and AUTO_CONNECT. They cannot share a flag word with those flags without
        /// clashing.
        /// </summary>
        public const uint REWASD_DONGLE_FLAG_DEBUG_MESSAGES = 1;

        public const uint REWASD_DONGLE_FLAG_DEBUG_TRACING = 2;

        public const uint REWASD_DONGLE_FLAG_OEM = 4;

        public const uint REWASD_DONGLE_FLAG_DISPLAY_PRESENT = 0x40;

        public const uint REWASD_DONGLE_FLAG_LEDS_PRESENT = 0x80;

        public const int REWASD_DONGLE_MAX_DESCRIPTOR_PACKET_LENGTH = 300;

        /// <summary>
        /// Uses the same partition type as the bridge. The subtype 0xAD is one below the bridge's
        /// 0xAE.
        /// </summary>
        public const int REWASD_DONGLE_PARTITION_TYPE = 0xEB;

        public const int REWASD_DONGLE_PARTITION_SUBTYPE = 0xAD;

        public const uint REWASD_DONGLE_PARTITION_LED_TYPE_WS2812 = 1;

        public const uint REWASD_DONGLE_PARTITION_LED_TYPE_PWM = 2;

        public const uint REWASD_DONGLE_PARTITION_LED_TYPE_APA102 = 3;

        public const uint REWASD_DONGLE_PARTITION_DISPLAY_TYPE_SPI_ST77XX = 1;

        public const uint REWASD_DONGLE_PARTITION_DISPLAY_OPTION_SPI_MODE = 3;

        public const uint REWASD_DONGLE_PARTITION_DISPLAY_OPTION_BCKL_PWM = 1 << 2;

        public const uint REWASD_DONGLE_PARTITION_DISPLAY_OPTION_BCKL_HIGH_LVL = 1 << 3;

        public const uint REWASD_DONGLE_PARTITION_DISPLAY_OPTION_INVERT_COLOR = 1 << 4;

        public const uint REWASD_DONGLE_PARTITION_DISPLAY_OPTION_BGR = 1 << 5;

        public const uint REWASD_DONGLE_PARTITION_DISPLAY_OPTION_RST_HIGH_LVL = 1 << 6;
    }

    public enum REWASD_DONGLE_PACKET_TYPE
    {
        /// <summary>
        /// INQUIRY_START and INQUIRY_RESULT both equal 0xEE, so a switch cannot list both, and
        /// Enum.ToString of 0xEE may return either name.
        /// </summary>
        REWASD_DONGLE_PACKET_TYPE_SDP = 0xED,
        REWASD_DONGLE_PACKET_TYPE_INQUIRY_START = 0xEE,
        REWASD_DONGLE_PACKET_TYPE_INQUIRY_RESULT = 0xEE,
        REWASD_DONGLE_PACKET_TYPE_INQUIRY_STOP = 0xEF,
        REWASD_DONGLE_PACKET_TYPE_INQUIRY_NAME = 0xF0,
        /// <summary>
        /// CONTROL is 0xF1 here, the value that means STALL in the GIMX and bridge packet enums,
        /// where CONTROL is 0xB0. Codes therefore cannot be carried between these enums by value.
        /// </summary>
        REWASD_DONGLE_PACKET_TYPE_CONTROL = 0xF1,
        REWASD_DONGLE_PACKET_TYPE_DESCRIPTOR = 0xF2,
        REWASD_DONGLE_PACKET_TYPE_VERSION = 0xF3,
        REWASD_DONGLE_PACKET_TYPE_DEBUG = 0xF4,
        REWASD_DONGLE_PACKET_TYPE_LED = 0xF5,
        REWASD_DONGLE_PACKET_TYPE_PING = 0xFF,
    }

    /// <summary>
    /// Implicit values run from 0 to 13 in declaration order, so inserting a member renumbers every
    /// later one.
    /// </summary>
    public enum REWASD_HID_MESSAGE_TYPE
    {
        REWASD_HID_MESSAGE_TYPE_CONTROL,
        REWASD_HID_MESSAGE_TYPE_GET_INPUT,
        REWASD_HID_MESSAGE_TYPE_GET_OUTPUT,
        REWASD_HID_MESSAGE_TYPE_GET_FEATURE,
        REWASD_HID_MESSAGE_TYPE_SET_INPUT,
        REWASD_HID_MESSAGE_TYPE_SET_OUTPUT,
        REWASD_HID_MESSAGE_TYPE_SET_FEATURE,
        REWASD_HID_MESSAGE_TYPE_GET_PROTOCOL,
        REWASD_HID_MESSAGE_TYPE_SET_PROTOCOL,
        REWASD_HID_MESSAGE_TYPE_GET_IDLE,
        REWASD_HID_MESSAGE_TYPE_SET_IDLE,
        REWASD_HID_MESSAGE_TYPE_STATUS,
        REWASD_HID_MESSAGE_TYPE_DATA,
        REWASD_HID_MESSAGE_TYPE_CONTROL_REPLY,
    }
}
