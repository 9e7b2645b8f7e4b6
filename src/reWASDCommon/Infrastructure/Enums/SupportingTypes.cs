/*
 * Defines the small enums shared across the program for controller, battery, connection, trigger
 * and activator settings. Most carry StringEnumConverter, so Json.NET writes and reads them by
 * member name rather than number; renaming such a member changes stored JSON so old text no longer
 * matches a member, while reordering leaves JSON alone but shifts the numeric values. Description
 * attributes supply display text and, on ControllerManufacturer, a colour, while
 * LocalizedDescription carries a numeric key.
 */
using System.ComponentModel;
using System.Dynamic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using JalraLia.NET.Common.Utils.Attributes;

namespace reWASDCommon.Infrastructure.Enums
{
	/// <summary>
	/// Values run from None = 0 to Custom = 15 in declaration order; the Description text differs
	/// from some member names, for example Inherited shows Inherit and RigidSoft shows Soft
	/// Rigidity.
	/// </summary>
	[JsonConverter(typeof(StringEnumConverter))]
	public enum AdaptiveTriggerPreset
	{
		[Description("None")]
		[LocalizedDescription(4403)]
		None,

		[Description("Do not inherit")]
		[LocalizedDescription(11795)]
		DoNotInherit,

		[Description("Inherit")]
		[LocalizedDescription(12301)]
		Inherited,
		[Description("Full Press")]
		[LocalizedDescription(12297)]
		FullPress,

		[Description("Soft Press")]
		[LocalizedDescription(12303)]
		SoftPress,

		[Description("Medium Press")]
		[LocalizedDescription(12304)]
		MediumPress,

		[Description("Hard Press")]
		[LocalizedDescription(12305)]
		HardPress,

		[Description("Pulse")]
		[LocalizedDescription(12298)]
		Pulse,

		[Description("Choppy")]
		[LocalizedDescription(12311)]
		Choppy,

		[Description("Soft Rigidity")]
		[LocalizedDescription(12299)]
		RigidSoft,

		[Description("Medium Rigidity")]
		[LocalizedDescription(12306)]
		RigidMedium,

		[Description("Max Rigidity")]
		[LocalizedDescription(12307)]
		RigidMax,

		[Description("Half Press")]
		[LocalizedDescription(12312)]
		HalfPress,

		[Description("Rifle")]
		[LocalizedDescription(12308)]
		Rifle,

		[Description("Vibration")]
		[LocalizedDescription(12229)]
		Vibration,

		[Description("Custom")]
		[LocalizedDescription(11620)]
		Custom
	}

	[JsonConverter(typeof(StringEnumConverter))]
	public enum ConsoleType
	{
		[Description("Unknown")]
		Unknown,
		[Description("PlayStation 4")]
		PS4,
		[Description("PlayStation 5")]
		PS5,
		[Description("Xbox One, X|S")]
		Xbox,
		[Description("Nintendo Switch")]
		NintendoSwitch
	}

	[JsonConverter(typeof(StringEnumConverter))]
	public enum ConnectionType
	{
		Wired,
		Wireless,
		Virtual,
		Integrated,
		Unknown
	}

	[JsonConverter(typeof(StringEnumConverter))]
	public enum BatteryKind
	{
		None,
		Standard,
		Rechargeable,
		Unknown
	}

	[JsonConverter(typeof(StringEnumConverter))]
	public enum BatteryLevel
	{
		Critical,
		Low,
		Medium,
		High,
		Unknown
	}

	/// <summary>
	/// Has no JSON converter attribute, so Json.NET writes it as a number unless the serializer
	/// settings add one; the same holds for ConfigTemplate, ControllerManufacturer,
	/// ControllerBindingFrameAdditionalModes, ControllerButtonTag and ApplyResultStatus.
	/// </summary>
	public enum BatteryChargingState
	{
		Inactive = 0,
		Active,
		Error,
		Unknown
	}

    /// <summary>
    /// Values are fixed explicitly at 0, 1 and 2, so reordering the members keeps their numbers.
    /// </summary>
    public enum ConfigTemplate
    {
		None = 0,
		Desktop = 1,
		VirtualGamepad = 2
    }


    [JsonConverter(typeof(StringEnumConverter))]
    public enum ControllerFamily
	{
		[Description("Gamepad")]
		[LocalizedDescription(11322)]
		Gamepad,

		[Description("Keyboard")]
		[LocalizedDescription(11323)]
		Keyboard,

		[Description("Mouse")]
		[LocalizedDescription(11324)]
		Mouse,

		[Description("Composite")]
		[LocalizedDescription(11541)]
		Composite,

		[Description("Unknown")]
		[LocalizedDescription(11540)]
		Unknown
	}



	/// <summary>
	/// Each Description is an #AARRGGBB colour string rather than display text; several makers
	/// share a colour, such as #FF8B0000 for Nintendo, Wii and ThrustMaster, and Other and Commands
	/// use alpha 00, making them fully transparent.
	/// </summary>
	public enum ControllerManufacturer
	{
		[Description("#FF006400")]
		Xbox,

		[Description("#FF00008B")]
		Sony,

		[Description("#FF483D8B")]
		Flydigi,

		[Description("#FF8B0000")]
		Nintendo,

		[Description("#FF8B0000")]
		Wii,

		[Description("#FF4682B4")]
		// SteelBlue
		Azeron,

		[Description("#FF008000")]
		Nvidia,

		[Description("#FF191970")]
		// MidnightBlue
		Steam,

		[Description("#FF008B8B")]
		Logitech,

		[Description("#FFB8860B")]
		PowerA,

		[Description("#FF8B0000")]
		ThrustMaster,

		[Description("#FF006400")]
		Razer,

		[Description("#FFA52A2A")]
		Ipega,

		[Description("#FF008080")]
		BitDo,

		[Description("#FFFF8C00")]
		Google,

		[Description("#FF006400")]
		GameSir,

		[Description("#FF006464")]
		Pelvino,

		[Description("#FF800000")]
		Engine,

		[Description("#00FFFFFF")]
		Other,
		[Description("#00FFFFFF")]
		Commands
	}

	public enum ControllerBindingFrameAdditionalModes
	{
		/// <summary>
		/// Both members carry the same Unknown description, so display text alone cannot tell them
		/// apart.
		/// </summary>
		[Description("Unknown")]
		ControllerWizard,

		[Description("Unknown")]
		MouseDirections
	}

	public enum ControllerButtonTag
	{
		[Description("Not selected")]
		[LocalizedDescription(11626)]
		NotSelected,

		[Description("Standard keyboard")]
		[LocalizedDescription(11627)]
		StandardKeyboard,

		[Description("Media keys")]
		[LocalizedDescription(11628)]
		MediaKeyboard,

		[Description("Mouse buttons")]
		[LocalizedDescription(11629)]
		Mouse,

		[Description("Control keys")]
		[LocalizedDescription(11630)]
		Control,

		[Description("Function keys")]
		[LocalizedDescription(11631)]
		Function,

		[Description("System keys")]
		[LocalizedDescription(11632)]
		System,

		[Description("Typing keys")]
		[LocalizedDescription(11633)]
		Typing,

		[Description("Navigation keys")]
		[LocalizedDescription(11634)]
		Navigation,

		[Description("Numeric keypad")]
		[LocalizedDescription(11635)]
		Numeric,

		[Description("Gaming keys")]
		[LocalizedDescription(11636)]
		Gaming
	}

	[JsonConverter(typeof(StringEnumConverter))]
	public enum Axis
	{
		[Description("X")] X,

		[Description("Y")] Y
	}

	/// <summary>
	/// No explicit values are given, so Single is 0 and Release is 5, following declaration order.
	/// </summary>
	[JsonConverter(typeof(StringEnumConverter))]

	public enum ActivatorType
	{
		Single,

		Long,

		Double,

		Triple,

		Start,

		Release
	}

	[JsonConverter(typeof(StringEnumConverter))]
	public enum ActivatorShiftType
	{
		Hold,

		Toggle,

		Custom
	}

	public enum ApplyResultStatus
	{
		Success,
		Failed,
		ConfigParseError,
		ExternalDeviceInvalidParameter,
		InvalidSlotConfig
	}

	[JsonConverter(typeof(StringEnumConverter))]
	public enum ConfigType
    {
		New,
		Import
    }
}
