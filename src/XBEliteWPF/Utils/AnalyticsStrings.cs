/*
 * Collects the fixed strings used as analytics event names, categories and labels, grouped into
 * regions by the screen or feature they describe, and declares DebugEventCode, an enum of eight
 * numbered codes. Because every member is const, its value is copied into each calling assembly at
 * compile time, so changing a string means rebuilding those callers too.
 */
using System;
using Newtonsoft.Json;

namespace XBEliteWPF.Utils
{
	public static class AnalyticsStrings
	{
		public const string ANALYTICS_ID_GOOGLE_ANALYTICS_ACCOUNT = "UA-XXXXXXXX-X";


		#region Generic terms

		public const string GUI = "GUI";
		public const string AUTODETECT = "Autodetect";
		public const string LICENSE = "License";

		/// <summary>
		/// Unlike most constants here these four are all lowercase, so they must be used exactly as
		/// written wherever case matters.
		/// </summary>
		public const string INSTALL = "install";
		public const string REINSTALL = "reinstall";
		public const string UPDATE = "update";
		public const string UNINSTALL = "uninstall";

		public const string COMPOSITE = "Composite";
		public const string BLACKLIST = "Blacklist";
		public const string Preset = "Preset";
		public const string MOBILE_CONTROLLERS = "MobileControllers";

		#endregion

		#region Apply

		public const string APPLY_CONFIG = "Apply";
		public const string COMBOEDITOR_ERROR = "ComboEditorError";
		public const string MANUAL_CONFIGURATION = "ManualConfiguration";
		public const string EULA = "EULA";

		#region Result

		public const string STARTED = "Started";
		public const string FAILED = "Failed";
		public const string CRASHED = "Crashed";
		public const string FINISHED = "Finished";
		public const string CANCELED = "Canceled";

		#endregion

		#endregion

		#region Wizard

		public const string ACTIVATE = "Activate";
		public const string CREATE = "Create";
		public const string BUY = "Buy";

		#region Offer

		public const string OFFER = "offer";
		/// <summary>
		/// Differs from LICENSE only in letter case, so any case-sensitive comparison or report
		/// treats the two as separate values.
		/// </summary>
		public const string LICENSE_SMALL = "license";
		public const string TRIAL = "Trial";
		public const string FULL_PACK = "fullpack";

		#endregion

		#region SystemCheck

		public const string SYSTEM_TYPE = "systemType";
		public const string SYSTEM = "system";
		public const string VIRTUAL_CONTROLLER = "VirtualController";

		#endregion

		public const string YES = "Yes";
		public const string NO = "No";

		#region Close

		public const string PROFILE_REMOVED = "ProfileRemoved";

		#endregion

		#endregion

		#region Combo Editor

		/// <summary>
		/// Holds the same text as COMBOEDITOR_ERROR in the Apply region, so events sent under
		/// either constant cannot be told apart in the data.
		/// </summary>
		public const string COMBO_EDITOR_ERROR = "ComboEditorError";

		public const string KEY = "Key";
		public const string RUMBLE = "Rumble";
		public const string PAUSE = "Pause";
		public const string BREAK = "Break";

		#endregion

		#region External Device Editor

		public const string GAMEPAD_NUMBER = "GamepadNumber";
		public const string APPLIED_NUMBER = "AppliedNumber";

		#endregion

		#region Slot Editor

		public const string SLOT_SIZE_ERR = "SlotSizeError";
		public const string TOTAL_SIZE_ERR = "TotalSizeError";

		#endregion

		#region Preset editor

		public const string PROFILE_CREATED = "ProfileCreated";
		public const string PROFILE_NUMBER = "ProfileNumber";
		public const string APPLY_SHIFT_LAYERS = "ApplyShiftLayer";
		public const string SHORTCUT = "Shortcut";
		public const string SHORTCUT_AMOUNT = "ShortcutAmount";
		public const string FOUR_SLOTS = "4Slots";
		public const string MACROS_AMOUNT = "MacrosAmount";
		public const string SHARE_ERROR = "ShareError";

		#region Activator type
		public const string MACROS = "Macros";
		public const string ONE_TIME = "OneTime";
		public const string HOLD_UNTIL_RELEASE = "HoldUntilRelease";
		public const string TURBO = "Turbo";
		public const string TOGGLE = "Toggle";
		public const string REPEAT = "Repeat";
		#endregion

		#region Total macros
		public const string TOTAL_MACRO_AMOUNT = "TotalMacroAmount";
		#endregion

		#region Presed type
		public const string BT = "BT";
		public const string BT_CONSOLE = "BT_console";
		public const string GIMX = "GIMX";
		public const string ESP32 = "ESP32";
		public const string ESP32S2 = "ESP32S2";
		#endregion

		public const string CONTROLLER = "Controller";
		public const string KEYBOARD = "Keyboard";
		public const string MOUSE = "Mouse";
		public const string ONLY = "only";

		#endregion

		#region Profile editor

		public const string ERROR = "Error";
		public const string BLACKLISTED = "Blacklisted";
		public const string UNBLACKLISTED = "UnBlacklisted";
		public const string UNSUPPORTED = "Unsupported";
		public const string KEYBOARD_MOUSE = "KM";
		public const string VIRTUAL_XBOX = "Xbox360";
		public const string MIXED = "Mixed";
		public const string STEAM_OLD = "SteamOld";
		public const string STEAM_LIMITATIONS = "SteamLimitations";

		#endregion

		#region OS bit

		/// <summary>
		/// Lowercase architecture labels, unlike the PascalCase values in most other regions.
		/// </summary>
		public const string X64 = "x64";
		public const string X86 = "x86";
		public const string ARM64 = "arm64";

		#endregion
	}

	/// <summary>
	/// Members are numbered 1 to 8 with no zero member, so default(DebugEventCode), and any
	/// uninitialised field of this type, holds 0, which matches no named value.
	/// </summary>
	public enum DebugEventCode
	{
		e1 = 1,
		e2 = 2,
		e3 = 3,
		e4 = 4,
		e5 = 5,
		e6 = 6,
		e7 = 7,
		e8 = 8,
	}
}
