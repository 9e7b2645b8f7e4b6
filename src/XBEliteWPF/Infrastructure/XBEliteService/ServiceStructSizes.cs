/*
 * Holds the byte sizes and field offsets of the service request, response and profile structures
 * as int constants, and looks them up by name at run time. The three lookup methods build a
 * constant name from a struct name plus "_SIZE", "_SIZE_" or "_OFFSET_" and a field name. They
 * pass that name to GetConstantValue, which scans the class's public fields by reflection and
 * returns the matching constant or -1. A constant is reachable by name only if it follows that
 * pattern, and renaming one turns its lookups into -1.
 */
using System.Linq;
using System.Reflection;

namespace XBEliteWPF.Infrastructure.XBEliteService
{
    public static class ServiceStructSizes
    {
        //ReWASD Packet structures
        public const int REWASD_REQUEST_HEADER_SIZE = 8;
        public const int REWASD_RESPONSE_HEADER_SIZE = 8;

        public const int JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT_SIZE = 4;
        public const int JALRALIA_GAMEPAD_STICK_DEFLECTION_SIZE = 32;

        public const int JALRALIA_KERNEL_REMAP_SIZE = 128;
        public const int JALRALIA_KERNEL_REMAP_Gamepad_SIZE = 128;
        public const int JALRALIA_KERNEL_REMAP_Keyboard_SIZE = 32;
        public const int JALRALIA_KERNEL_REMAP_Mouse_SIZE = 2;
        public const int JALRALIA_KERNEL_REMAP_Consumer_SIZE = 32;
        public const int REWASD_BUTTON_MASK_SIZE = 4;
        public const int REWASD_BUTTON_MACRO_SIZE = 32;
        public const int REWASD_GET_VERSION_REQUEST_SIZE = 8;
        public const int REWASD_GET_VERSION_RESPONSE_SIZE = 28;

        /// <summary>
        /// 64 * 1024 = 65536 plus 8 gives 65544 bytes, for both the request and the response.
        /// </summary>
        public const int REWASD_LICENSE_CONTROL_REQUEST_SIZE = 64 * 1024 + 8;
        public const int REWASD_LICENSE_CONTROL_RESPONSE_SIZE = 64 * 1024 + 8;

        public const int REWASD_CONTROLLER_PROFILE_INFO_SIZE = 204;
        public const int REWASD_GET_PROFILE_INFO_REQUEST_SIZE = 8;
        /// <summary>
        /// 204 bytes per entry times 128 entries is 26112, plus 8 gives 26120.
        /// </summary>
        public const int REWASD_GET_PROFILE_INFO_RESPONSE_SIZE = REWASD_CONTROLLER_PROFILE_INFO_SIZE * 128 + 8;

        public const int REWASD_GET_PROFILE_REQUEST_SIZE = 8 + 2; //uint16_t profileId
        /// <summary>
        /// C# constants may use constants declared further down, such as
        /// REWASD_CONTROLLER_PROFILE_SIZE here, as long as no cycle forms; this resolves to 422460
        /// + 16 = 422476.
        /// </summary>
        public const int REWASD_GET_PROFILE_RESPONSE_SIZE = REWASD_CONTROLLER_PROFILE_SIZE + 16; //REWASD_CONTROLLER_PROFILE

        /// <summary>
        /// Same total as the get-profile response, 422476; the _without_profile_SIZE constant below
        /// is the 16 bytes left when the 422460-byte profile is taken out.
        /// </summary>
        public const int REWASD_ADD_PROFILE_REQUEST_SIZE = REWASD_CONTROLLER_PROFILE_SIZE + 16; //union
        public const int REWASD_ADD_PROFILE_REQUEST_SIZE_without_profile_SIZE = 16;
        public const int REWASD_ADD_PROFILE_RESPONSE_SIZE = 8 + 4 + 2; //uint16_t profileId
        
        /// <summary>
        /// 8 plus 128 two-byte entries: 8 + 256 = 264.
        /// </summary>
        public const int REWASD_DEL_PROFILES_REQUEST_SIZE = 8 + 2 * 128;
        public const int REWASD_DEL_PROFILES_RESPONSE_SIZE = 8;

        public const int REWASD_CONTROLLER_INFO_SIZE = 648;

        public const int REWASD_GET_CONTROLLER_LIST_REQUEST_SIZE = 8;
        /// <summary>
        /// 648 * 512 + 8 = 331784 bytes.
        /// </summary>
        public const int REWASD_GET_CONTROLLER_LIST_RESPONSE_SIZE = REWASD_CONTROLLER_INFO_SIZE * 512 + 8;

        public const int REWASD_CONTROLLER_STATE_SIZE = 128;
        public const int REWASD_CONTROLLER_STATE_Gamepad_SIZE = 128;
        public const int REWASD_CONTROLLER_STATE_Keyboard_SIZE = 32;
        public const int REWASD_CONTROLLER_STATE_Mouse_SIZE = 40;
        public const int REWASD_CONTROLLER_STATE_Consumer_SIZE = 72;
        public const int REWASD_GET_CONTROLLER_STATE_REQUEST_SIZE = 20;
        public const int REWASD_GET_CONTROLLER_STATE_RESPONSE_SIZE = 184;
        public const int REWASD_GET_CONTROLLER_STATE_RESPONSE_without_union_SIZE = 56;

        public const int REWASD_SET_CONTROLLER_STATE_REQUEST_SIZE = 156;
        public const int REWASD_SET_CONTROLLER_STATE_REQUEST_without_union_SIZE = 28;

        public const int REWASD_SET_CONTROLLER_STATE_RESPONSE_SIZE = 8;

        public const int REWASD_SET_CONTROLLER_OPTIONS_REQUEST_SIZE = 64;
        public const int REWASD_SET_CONTROLLER_OPTIONS_RESPONSE_SIZE = 8;

        public const int REWASD_SET_VIBRATION_REQUEST_SIZE = 28;
        public const int REWASD_SET_VIBRATION_RESPONSE_SIZE = 8;

        public const int REWASD_SET_LED_REQUEST_SIZE = 32;
        public const int REWASD_SET_LED_RESPONSE_SIZE = 8;

        public const int REWASD_SET_ADAPTIVE_TRIGGERS_REQUEST_SIZE = 48;
        public const int REWASD_SET_ADAPTIVE_TRIGGERS_RESPONSE_SIZE = 8;

        /// <summary>
        /// Both this and REWASD_RESPONSE_SIZE come to 422460 + 8 + 8 = 422476, the same as the
        /// largest profile messages above.
        /// </summary>
        public const int REWASD_REQUEST_SIZE = REWASD_CONTROLLER_PROFILE_SIZE + REWASD_REQUEST_HEADER_SIZE + 8;
        public const int REWASD_RESPONSE_SIZE = REWASD_CONTROLLER_PROFILE_SIZE + REWASD_RESPONSE_HEADER_SIZE + 8;

        public const int REWASD_GET_PROFILE_STATE_REQUEST_SIZE = 8 + 2;
        public const int REWASD_GET_PROFILE_STATE_RESPONSE_SIZE = 75784;
        public const int REWASD_SET_PROFILE_STATE_REQUEST_SIZE = 341000;
        public const int REWASD_SET_PROFILE_STATE_RESPONSE_SIZE = 8;

        public const int REWASD_CONTROLLER_SET_PROFILE_INFO_SIZE = 2664;

        public const int REWASD_GET_RADIO_INFO_REQUEST_SIZE = 8;
        public const int REWASD_RADIO_INFO_SIZE = 192;
        /// <summary>
        /// 192 * 256 + 8 = 49160 bytes.
        /// </summary>
        public const int REWASD_GET_RADIO_INFO_RESPONSE_SIZE = REWASD_RADIO_INFO_SIZE * 256 + 8;

        /// <summary>
        /// The parts sum to 512 bytes; the scan response below repeats that 256 times plus 8,
        /// giving 131080.
        /// </summary>
        public const int REWASD_BLUETOOTH_DEVICE_INFO_SIZE = 8 + 8 + 256 + 8 + 128 + 1 + 103;

        public const int REWASD_BLUETOOTH_SCAN_REQUEST_SIZE = 8 + 8 + 4;
        public const int REWASD_BLUETOOTH_SCAN_RESPONSE_SIZE = REWASD_BLUETOOTH_DEVICE_INFO_SIZE * 256 + 8;

        /// <summary>
        /// The parts sum to 544 bytes.
        /// </summary>
        public const int REWASD_PAIR_CONTROLLER_REQUEST_SIZE = 8 + 8 + 512 + 8 + 4 + 4;

        public const int REWASD_UNPAIR_CONTROLLER_REQUEST_SIZE = 8 + 8;
        public const int REWASD_UNPAIR_CONTROLLER_RESPONSE_SIZE = 8;

        public const int REWASD_ADD_ENGINE_CONTROLLER_REQUEST_SIZE = 32;
        public const int REWASD_ADD_ENGINE_CONTROLLER_RESPONSE_SIZE = 8;

        /// <summary>
        /// The whole profile is 422460 bytes; the Remap block at offset 420540 with size 1920 ends
        /// exactly there, and 420540 is also the size without the union below.
        /// </summary>
        public const int REWASD_CONTROLLER_PROFILE_SIZE = 422456 + 4;

        public const int REWASD_CONTROLLER_PROFILE_without_union_SIZE = 420540;

        // REWASD_CONTROLLER_PROFILE NEW OFFSETS
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_Type = 0;
        /// <summary>
        /// Offsets are bytes from the start of the profile and are not declared in ascending order;
        /// HiddenControllersMask at 212 is listed after NumMacroButtons at 230.
        /// </summary>
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_VirtualType = 60;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_Id = 64;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_StopMacrosMask = 192;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_NumMacroButtons = 230;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_HiddenControllersMask = 212;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_CheatsEnabled = 331;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_Global = 332;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_Reserved = 328;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_PowerDownTimeout = 264;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_ProfileVariables = 17596;
        /// <summary>
        /// Buttons starts right after ProfileVariables: 17596 + 2048 = 19644.
        /// </summary>
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_Buttons = REWASD_CONTROLLER_PROFILE_SIZE_ProfileVariables + REWASD_CONTROLLER_PROFILE_OFFSET_ProfileVariables;
        /// <summary>
        /// Macros starts right after Buttons: 19644 + 65536 = 85180, and spans 262144 bytes to end
        /// at 347324.
        /// </summary>
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_Macros = REWASD_CONTROLLER_PROFILE_SIZE_Buttons + REWASD_CONTROLLER_PROFILE_OFFSET_Buttons;
        public const int REWASD_CONTROLLER_PROFILE_OFFSET_Remap = 420540;

        // REWASD_CONTROLLER_PROFILE NEW SIZE
        public const int REWASD_CONTROLLER_PROFILE_SIZE_Type = 60;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_VirtualType = 4;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_Id = 60 + 60;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_StopMacrosMask = 16;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_NumMacroButtons = 2;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_HiddenControllersMask = 2;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_CheatsEnabled = 1;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_Global = 1;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_Reserved = 2;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_PowerDownTimeout = 15;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_ProfileVariables = 2048;
        /// <summary>
        /// 64 * 2 * 512 = 65536 bytes.
        /// </summary>
        public const int REWASD_CONTROLLER_PROFILE_SIZE_Buttons = 64 * 2 * 512;
        /// <summary>
        /// 64 * 32 * 128 = 262144 bytes.
        /// </summary>
        public const int REWASD_CONTROLLER_PROFILE_SIZE_Macros = 64 * 32 * 128;
        public const int REWASD_CONTROLLER_PROFILE_SIZE_Remap = 1920;

        /// <param name="serviceStructName">Should start with REWASD_ or JALRALIA_, example: REWASD_CONTROLLER_PROFILE</param>
        public static int GetServiceStructSize(string serviceStructName)
        {
            // For example, "REWASD_CONTROLLER_PROFILE" reads REWASD_CONTROLLER_PROFILE_SIZE and
            // returns 422460; an unknown name returns -1, so callers must check the result before
            // allocating or slicing with it.
            return GetConstantValue(serviceStructName + "_SIZE");
        }

        /// <param name="serviceStructName">Should start with REWASD_ or JALRALIA_, example: REWASD_CONTROLLER_PROFILE</param>
        /// <param name="fieldName">Exact field name from class, example: Global</param>
        public static int GetServiceStructMemberSize(string serviceStructName, string fieldName)
        {
            // ("REWASD_CONTROLLER_PROFILE", "Buttons") reads
            // REWASD_CONTROLLER_PROFILE_SIZE_Buttons and returns 65536; matching is exact and
            // case-sensitive.
            return GetConstantValue(serviceStructName + "_SIZE_" + fieldName);
        }

        /// <summary>
        /// Same pattern with _OFFSET_: ("REWASD_CONTROLLER_PROFILE", "Macros") returns 85180. Only
        /// the profile struct has offset constants here, so any other struct name yields -1.
        /// </summary>
        public static int GetServiceStructMemberOffset(string serviceStructName, string fieldName)
        {
            return GetConstantValue(serviceStructName + "_OFFSET_" + fieldName);
        }

        /// <summary>
        /// Returns the value of the public constant whose name equals constantName, or -1 when none
        /// does; each call reflects over all fields again and scans them linearly, twice when a
        /// match exists.
        /// </summary>
        public static int GetConstantValue(string constantName)
        {
            // -1 is the not-found marker; no constant in this class equals -1, so it cannot be
            // mistaken for a real size.
            var value = -1;
            // GetFields() with no flags returns the public static and instance fields, which
            // includes the public const fields; a non-public constant would not be found.
            var fi = typeof(ServiceStructSizes).GetFields();

            if (fi.Any(fi => fi.Name == constantName))
            {
                // The cast to int holds because every constant in this class is an int.
                value = (int)fi.First(fi => fi.Name == constantName).GetRawConstantValue();
            }

            return value;
        }
    }
}
