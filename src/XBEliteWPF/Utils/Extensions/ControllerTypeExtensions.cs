/*
 * Static extension methods on ControllerTypeEnum that classify a controller type, report which
 * inputs and features the program may offer for it, and translate it to and from other codes. Most
 * members are equality tests or unions of narrower tests, so broad checks such as IsGamepad or
 * IsLedAllowed are built by chaining smaller ones. ConvertEnumToPhysicalType and
 * ConvertPhysicalTypeToEnum map between the enum and a uint physical code. They use
 * ControllersHelper's controller tables, the constants below and, for a nonzero controller id,
 * values read through RegistryHelper. Other switches give an LED group, statistics code, letter,
 * display text or family, falling back to null, 0, an empty string or Unknown.
 */
using JalraLia.NET.Common.Utils.ExtensionMethods;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers;
using reWASDCommon.Infrastructure.SupportedControllers.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Infrastructure;

namespace XBEliteWPF.Utils.Extensions
{
    /// <summary>
    /// Holds only constants and no mutable state of its own. Apart from the arguments, the only
    /// inputs are ControllersHelper's controller tables and the per-controller values read in
    /// ConvertPhysicalTypeToEnum.
    /// </summary>
    public static class ControllerTypeExtensions
    {
        /// <summary>
        /// Physical type codes for the virtual gamepads and engine devices.
        /// ConvertEnumToPhysicalType emits some of them for types it does not find in
        /// ControllersHelper.SupportedControllersDictionary. ConvertPhysicalTypeToEnum matches all
        /// of them in its switch before it searches the supported-controller list, so a supported
        /// gamepad whose ServiceControllerType equals one of these codes is never reached by that
        /// search.
        /// </summary>
        private const uint HIDGCSrvPhysicalDevice_VirtualGamepadXbox360 = 1;
        private const uint HIDGCSrvPhysicalDevice_VirtualGamepadXboxOne = 2;
        private const uint HIDGCSrvPhysicalDevice_VirtualGamepadXboxOneX = 5;
        private const uint HIDGCSrvPhysicalDevice_VirtualGamepadDS4 = 23;
        private const uint HIDGCSrvPhysicalDevice_VirtualGamepadDualSenseUSB = 25;
        private const uint HIDGCSrvPhysicalDevice_VirtualGamepadDualSenseBT = 26;
        private const uint HIDGCSrvPhysicalDevice_VirtualEngineKeyboard = 268435453;
        private const uint HIDGCSrvPhysicalDevice_VirtualEngineMouse = 268435454;
        private const uint HIDGCSrvPhysicalDevice_VirtualEngineController = 268435455;
        /// <summary>
        /// Physical type codes for the standard keyboard, raw mouse, consumer, system and generic
        /// HID sources. In the switches of both conversion methods they pair one-to-one with
        /// Keyboard, Mouse, Consumer, System and HID, with no per-controller lookup.
        /// </summary>
        private const uint SC_Phys_Keyboard = 0x80000000;
        private const uint SC_Phys_MouseRaw = 0x80000001;
        private const uint SC_Phys_Consumer = 0x80000002;
        private const uint SC_Phys_System = 0x80000003;
        private const uint SC_Phys_HID = 0xFFFFFFFF;

        /// <summary>
        /// Prefix of the per-controller key path. ConvertPhysicalTypeToEnum appends the decimal
        /// controller id, so id 42 gives the path Controllers\42, under which the two value names
        /// below are looked up.
        /// </summary>
        private const string PATH_CONTROLLER = "Controllers\\";
        /// <summary>
        /// Value name holding a ControllerTypeEnum number that replaces the default type chosen for
        /// a virtual Xbox, DS4 or DualSense physical code.
        /// </summary>
        private const string KEY_CONTROLLER_ENUM_TYPE = "ControllerTypeEnum";
        /// <summary>
        /// Value name holding an EngineControllerType number, which is converted with
        /// ToControllerTypeEnum for the engine controller and engine mouse physical codes.
        /// </summary>
        private const string KEY_ENGINE_CONTROLLER_TYPE = "EngineControllerType";

        #region Helpers
        /// <summary>
        /// Only the two sentinel members MaxKeyboard and MaxMouse count as invalid. Unknown and HID
        /// pass this check, which is why IsGamepad tests them separately.
        /// </summary>
        public static bool IsValid(this ControllerTypeEnum ct) => ct != ControllerTypeEnum.MaxKeyboard && ct != ControllerTypeEnum.MaxMouse;
        /// <summary>
        /// A gamepad is whatever remains after removing the sentinels, Unknown, every keyboard-like
        /// or mouse type and HID. For example, HID fails on IsHID and EngineController_Keyboard
        /// fails on IsAnyKeyboardTypesOrMouse, while Sensor, the Azeron members and the engine
        /// gamepads pass. Any member not named in those exclusions counts as a gamepad.
        /// </summary>
        public static bool IsGamepad(this ControllerTypeEnum ct) => ct.IsValid() && !ct.IsUnknown() && !ct.IsAnyKeyboardTypesOrMouse() && !ct.IsHID();
        /// <summary>
        /// Unknown passes IsValid, so IsGamepad needs this separate exclusion.
        /// </summary>
        public static bool IsUnknown(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.Unknown;
        /// <summary>
        /// HID is excluded from gamepads and falls into no family in GetControllerFamily. It still
        /// gets a physical code, SC_Phys_HID, and its own display text.
        /// </summary>
        public static bool IsHID(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.HID;

        /// <summary>
        /// Covers NintendoSwitchPro, NintendoSwitchWired and both Joy-Con members;
        /// IsNintendoSwitchJoyCon is the two-member subset.
        /// </summary>
        public static bool IsNintendoSwitch(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.NintendoSwitchPro || ct == ControllerTypeEnum.NintendoSwitchWired || ct == ControllerTypeEnum.NintendoSwitchJoyConL || ct == ControllerTypeEnum.NintendoSwitchJoyConR;
        /// <summary>
        /// The DS3 pair, PS3 navigation, both DS4 members and all four DualSense members. The
        /// HoriMiniDualshock4 and HoriFightingCommanderOctaSonySvg members are not included,
        /// although IsSonyDS4Auth accepts two of them.
        /// </summary>
        public static bool IsSony(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.SonyDualshock3 || ct == ControllerTypeEnum.SonyDualshock3Adapter || ct == ControllerTypeEnum.SonyPs3Navigation || ct == ControllerTypeEnum.SonyDualshock4USB || ct == ControllerTypeEnum.SonyDualshock4BT || ct == ControllerTypeEnum.SonyDualSenseUSB || ct == ControllerTypeEnum.SonyDualSenseBT || ct == ControllerTypeEnum.SonyDualSenseEdgeUSB || ct == ControllerTypeEnum.SonyDualSenseEdgeBT;
        public static bool IsGoogle(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.GoogleStadia;
        public static bool IsLogitech(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.Logitech;
        public static bool IsRazerWolverine2(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.RazerWolverine2;
        public static bool IsHoriMiniDualshock4(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.HoriMiniDualshock4;
        public static bool IsHoriFightingCommanderOctaXboxSvg(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.HoriFightingCommanderOctaXboxSvg;
        /// <summary>
        /// True for the PS5, PS4 and PC variants; the Xbox variant has its own test in
        /// IsHoriFightingCommanderOctaXboxSvg.
        /// </summary>
        public static bool IsHoriFightingCommanderOctaAnySonySvg(this ControllerTypeEnum ct) => ct.IsHoriFightingCommanderOctaSonySvgPS5() || ct.IsHoriFightingCommanderOctaSonySvgPS4() || ct.IsHoriFightingCommanderOctaSonySvgPC();
        public static bool IsHoriFightingCommanderOctaSonySvgPS5(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.HoriFightingCommanderOctaSonySvgPS5;
        public static bool IsHoriFightingCommanderOctaSonySvgPS4(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.HoriFightingCommanderOctaSonySvgPS4;
        public static bool IsHoriFightingCommanderOctaSonySvgPC(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.HoriFightingCommanderOctaSonySvgPC;
        /// <summary>
        /// Groups Steam and SteamDeck. Several availability checks below use IsSteam alone, so they
        /// treat SteamDeck differently from Steam.
        /// </summary>
        public static bool IsAnySteam(this ControllerTypeEnum ct) => ct.IsSteam() || ct.IsSteamDeck();
        public static bool IsSteam(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.Steam;
        public static bool IsSteamDeck(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.SteamDeck;
        /// <summary>
        /// Both GameCube members, including the MayFlash variant, share one statistics code and one
        /// display text.
        /// </summary>
        public static bool IsGameCube(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.GameCube || ct == ControllerTypeEnum.GameCubeMayFlash;
        /// <summary>
        /// IsNVidiaShield2015 and IsNVidiaShield2017 split this pair; only NVidiaShield has a
        /// touchpad in IsTouchpadExpected.
        /// </summary>
        public static bool IsNVidiaShield(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.NVidiaShield || ct == ControllerTypeEnum.NVidiaShield2;
        public static bool IsNVidiaShield2015(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.NVidiaShield;
        public static bool IsNVidiaShield2017(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.NVidiaShield2;
        /// <summary>
        /// Single-member test. PS3 navigation also loses right-stick directions and right-stick
        /// click in the availability checks below.
        /// </summary>
        public static bool IsPS3Navigation(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.SonyPs3Navigation;
        /// <summary>
        /// Includes the adapter member; both members share the DualShock3 LED group and statistics
        /// code.
        /// </summary>
        public static bool IsSonyDS3(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.SonyDualshock3 || ct == ControllerTypeEnum.SonyDualshock3Adapter;
        /// <summary>
        /// Matches XboxElite, XboxElite2, XboxOne and XboxOneX. Xbox360 is absent, which separates
        /// this from IsXBOX.
        /// </summary>
        public static bool IsXBoxAuth(this ControllerTypeEnum ct)
        {
            switch (ct)
            {
                case ControllerTypeEnum.XboxElite:
                case ControllerTypeEnum.XboxElite2:
                case ControllerTypeEnum.XboxOne:
                case ControllerTypeEnum.XboxOneX:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Besides the two DS4 members, this accepts HoriFightingCommanderOctaSonySvgPS4 and
        /// HoriMiniDualshock4, so it is wider than IsSonyDS4.
        /// </summary>
        public static bool IsSonyDS4Auth(this ControllerTypeEnum ct)
        {
            switch (ct)
            {
                case ControllerTypeEnum.SonyDualshock4USB:
                case ControllerTypeEnum.SonyDualshock4BT:
                case ControllerTypeEnum.HoriFightingCommanderOctaSonySvgPS4:
                case ControllerTypeEnum.HoriMiniDualshock4:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Excludes the two HORI members that IsSonyDS4Auth accepts.
        /// </summary>
        public static bool IsSonyDS4(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.SonyDualshock4USB || ct == ControllerTypeEnum.SonyDualshock4BT;
        /// <summary>
        /// DualSense and DualSense Edge each come as a USB and a BT member, so this matches four
        /// values.
        /// </summary>
        public static bool IsAnySonyDualSense(this ControllerTypeEnum ct) => ct.IsSonyDualSense() || ct.IsSonyDualSenseEdge();
        public static bool IsSonyDualSense(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.SonyDualSenseUSB || ct == ControllerTypeEnum.SonyDualSenseBT;
        public static bool IsSonyDualSenseEdge(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.SonyDualSenseEdgeUSB || ct == ControllerTypeEnum.SonyDualSenseEdgeBT;
        /// <summary>
        /// Six members in all, two DS4 and four DualSense; the gyro and touchpad checks reuse this
        /// union.
        /// </summary>
        public static bool IsSonyDS4OrDualSense(this ControllerTypeEnum ct) => ct.IsSonyDS4() || ct.IsAnySonyDualSense();
        /// <summary>
        /// Adds the HoriFightingCommanderOcta PS5 and PS4 variants to the DS4 and DualSense types
        /// and leaves the PC variant out. IsTouchpadExpected builds on this.
        /// </summary>
        public static bool IsGamepadWithSonyTouchpad(this ControllerTypeEnum ct) => ct.IsSonyDS4OrDualSense() || ct.IsHoriFightingCommanderOctaSonySvgPS5() || ct.IsHoriFightingCommanderOctaSonySvgPS4();

        /// <summary>
        /// Unlike IsXBoxAuth, this also includes Xbox360.
        /// </summary>
        public static bool IsXBOX(this ControllerTypeEnum ct) => ct.IsAnyXboxElite() || ct == ControllerTypeEnum.XboxOne || ct == ControllerTypeEnum.XboxOneX || ct == ControllerTypeEnum.Xbox360;
        /// <summary>
        /// Adds RazerWolverine2 to the five members matched by IsXBOX.
        /// </summary>
        public static bool IsXboxOrRazerWolverine2(this ControllerTypeEnum ct) => ct.IsXBOX() || ct.IsRazerWolverine2();
        public static bool IsXBOX360(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.Xbox360;
        /// <summary>
        /// Excludes Xbox360. IsTriggerMotorExpected and
        /// IsAllowedHardwareMappingWithoutAdvancedFeature both rely on this narrower Xbox set.
        /// </summary>
        public static bool IsXboxEliteOrOne(this ControllerTypeEnum ct) => ct.IsAnyXboxElite() || ct.IsXboxOne() || ct.IsXboxOneX();
        public static bool IsAzeron(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.Azeron;
        public static bool IsAzeronCyborg(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.AzeronCyborg;
        public static bool IsAzeronCyro(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.AzeronCyro;
        public static bool IsAnyAzeron(this ControllerTypeEnum ct) => ct.IsAzeron() || ct.IsAzeronCyborg() || ct.IsAzeronCyro();
        /// <summary>
        /// Sensor passes IsGamepad but is always hidden, through IsGamepadShouldBeAlwaysHidden.
        /// </summary>
        public static bool IsSensor(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.Sensor;
        /// <summary>
        /// Hidden types are either Steam member, all three Azeron members, all six Flydigi members
        /// and Sensor.
        /// </summary>
        public static bool IsGamepadShouldBeAlwaysHidden(this ControllerTypeEnum ct) => ct.IsAnySteam() || ct.IsAnyAzeron() || ct.IsFlydigi() || ct.IsSensor();

        /// <summary>
        /// Decides whether gamepadButton may be unmapped on a controller of this type. The checks
        /// run in order and the first decisive one wins. Azeron types answer solely from
        /// GamepadButtonExtensions.IsAnyMouseAnalog. GameSirG7 and the DualSense Edge refuse their
        /// listed buttons. Every other case is allowed except on EngineController_ControlPad.
        /// </summary>
        public static bool IsUnmapAvailable(this ControllerTypeEnum ct, GamepadButton gamepadButton)
        {
            // Returning here means the later rules never apply to Azeron types, whatever the
            // button.
            if (ct.IsAnyAzeron())
                return GamepadButtonExtensions.IsAnyMouseAnalog(gamepadButton);

            // For GameSirG7, a button outside this list falls through to the final check, which
            // returns true because GameSirG7 is not the control pad.
            if (ct.IsGameSirG7())
                if (gamepadButton == GamepadButton.BUTTON_12 || gamepadButton == GamepadButton.BUTTON_13 || gamepadButton == GamepadButton.BUTTON_14 || gamepadButton == GamepadButton.BTN_LEFT_UPPER_PADDLE || gamepadButton == GamepadButton.BTN_RIGHT_UPPER_PADDLE)
                    return false;

            // Example: SonyDualSenseEdgeBT with BUTTON_15 returns false here, while with BUTTON_13
            // it falls through and returns true.
            if (ct.IsSonyDualSenseEdge())
                if (gamepadButton == GamepadButton.BUTTON_14 || gamepadButton == GamepadButton.BUTTON_15 || gamepadButton == GamepadButton.BUTTON_16 || gamepadButton == GamepadButton.BUTTON_17)
                    return false;

            // Reached for every type not decided above. The control pad refuses every button, and
            // all other types allow it.
            return ct != ControllerTypeEnum.EngineController_ControlPad;
        }
        /// <summary>
        /// _8BitDo has a display text but no case in ConvertEnumToStatsType, so its statistics code
        /// is 0.
        /// </summary>
        public static bool Is8BitDo(this ControllerTypeEnum ct) => ct == ControllerTypeEnum._8BitDo;
        /// <summary>
        /// Only Ipega9023, which counts as having a built-in keypad and maps to the Android
        /// statistics code.
        /// </summary>
        public static bool IsIpega(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.Ipega9023;
        /// <summary>
        /// Ipega9023 and RazerRaijuMobile are the only types treated as having a built-in keypad.
        /// </summary>
        public static bool IsGamepadWithBuiltInAnyKeypad(this ControllerTypeEnum ct) => ct.IsIpega() || ct.IsRaiju();
        /// <summary>
        /// Only AzeronCyro counts as having a built-in mouse.
        /// </summary>
        public static bool IsGamepadWithBuiltInMouse(this ControllerTypeEnum ct) => ct.IsAzeronCyro();
        /// <summary>
        /// PowerAMOGAXP5AP shares the Android statistics code with Ipega9023 and RazerRaijuMobile.
        /// </summary>
        public static bool IsPowerAMOGAXP5AP(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.PowerAMOGAXP5AP;
        public static bool IsThrustmasterDA4(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.ThrustmasterDA4;
        /// <summary>
        /// Only the plain SNES member matches. SNESNso is a separate member with no test of its own
        /// in this class.
        /// </summary>
        public static bool IsSNES(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.SNES;
        /// <summary>
        /// Four NES members, Japan and West, each with a left and a right variant.
        /// </summary>
        public static bool IsNES(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.NESNsoJapanL || ct == ControllerTypeEnum.NESNsoJapanR || ct == ControllerTypeEnum.NESNsoWestL || ct == ControllerTypeEnum.NESNsoWestR;
        public static bool IsSega(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.SegaNso;
        public static bool IsSwitchOnlineN64(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.SwitchOnlineN64;

        /// <summary>
        /// Union of the six Flydigi members; the LED and statistics switches list the same six.
        /// </summary>
        public static bool IsFlydigi(this ControllerTypeEnum ct) => ct.IsFlydigiApex1() || ct.IsFlydigiApex2() || ct.IsFlydigiVader2() || ct.IsFlydigiVader2Pro() || ct.IsFlydigiVader3Pro() || ct.IsFlydigiApex3();
        public static bool IsFlydigiApex1(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.FlydigiApex1;
        public static bool IsFlydigiApex2(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.FlydigiApex2;
        public static bool IsFlydigiVader2(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.FlydigiVader2;
        public static bool IsFlydigiVader2Pro(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.FlydigiVader2Pro;
        public static bool IsFlydigiVader3Pro(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.FlydigiVader3Pro;
        public static bool IsFlydigiApex3(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.FlydigiApex3;
        public static bool IsRaiju(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.RazerRaijuMobile;
        public static bool IsGameSirG7(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.GameSirG7;
        /// <summary>
        /// Covers all four Generic members. Generic13B has no single-member test in this class,
        /// unlike the other three.
        /// </summary>
        public static bool IsGeneric(this ControllerTypeEnum ct)
        {
            switch (ct)
            {
                case ControllerTypeEnum.Generic12B:
                case ControllerTypeEnum.Generic12BDualTrigger:
                case ControllerTypeEnum.Generic13B:
                case ControllerTypeEnum.Generic14B:
                    return true;
            }
            return false;
        }
        public static bool IsGeneric12B(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.Generic12B;
        public static bool IsGeneric12BDualTrigger(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.Generic12BDualTrigger;
        public static bool IsGeneric14B(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.Generic14B;

        /// <summary>
        /// The Xbox Elite and One types, both Steam members, Flydigi, Azeron and the engine control
        /// pad may use hardware mapping without the advanced feature.
        /// </summary>
        public static bool IsAllowedHardwareMappingWithoutAdvancedFeature(this ControllerTypeEnum ct) => ct.IsXboxEliteOrOne() || ct.IsAnySteam() || ct.IsFlydigi() || ct.IsAnyAzeron() || ct.IsEngineControllerControlPad();

        /// <summary>
        /// XboxElite and XboxElite2 share one statistics code, but only XboxElite2 has an LED
        /// group.
        /// </summary>
        public static bool IsAnyXboxElite(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.XboxElite || ct == ControllerTypeEnum.XboxElite2;
        public static bool IsXboxElite1(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.XboxElite;
        public static bool IsXboxElite2(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.XboxElite2;

        static bool IsXboxOne(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.XboxOne;
        public static bool IsXboxOneX(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.XboxOneX;

        public static bool IsNintendoSwitchPro(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.NintendoSwitchPro;
        public static bool IsNintendoSwitchWired(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.NintendoSwitchWired;
        public static bool IsNintendoSwitchJoyConL(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.NintendoSwitchJoyConL;
        public static bool IsNintendoSwitchJoyConR(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.NintendoSwitchJoyConR;
        public static bool IsNintendoSwitchJoyCon(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.NintendoSwitchJoyConL || ct == ControllerTypeEnum.NintendoSwitchJoyConR;
        /// <summary>
        /// The four Wii members share the WiiController statistics code but have no LED group, so
        /// ConvertEnumToLEDSupportedType returns null for them.
        /// </summary>
        public static bool IsWiiClassic(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.WiiClassic;
        public static bool IsWiiRemote(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.WiiRemote;
        public static bool IsWiiNunchuk(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.WiiNunchuk;
        public static bool IsWiiUPro(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.WiiUPro;

        /// <summary>
        /// Only the plain EngineController; IsAnyEngineGamepad adds the touchpad and control-pad
        /// variants.
        /// </summary>
        public static bool IsEngineControllerGamepad(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.EngineController;
        public static bool IsEngineControllerTouchpad(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.EngineController_Touchpad;
        public static bool IsEngineControllerControlPad(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.EngineController_ControlPad;

        /// <summary>
        /// Engine devices split into three gamepads, one keyboard and two mice.
        /// IsAnyEngineController covers all six and IsAnyEnginePeripheral covers only the last
        /// three.
        /// </summary>
        public static bool IsAnyEngineGamepad(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.EngineController || ct == ControllerTypeEnum.EngineController_Touchpad || ct == ControllerTypeEnum.EngineController_ControlPad;
        public static bool IsAnyEngineController(this ControllerTypeEnum ct) => ct.IsAnyEngineGamepad() || ct.IsEngineKeyboard() || ct.IsAnyEngineMouse();
        public static bool IsAnyEnginePeripheral(this ControllerTypeEnum ct) => ct.IsEngineKeyboard() || ct.IsAnyEngineMouse();
        /// <summary>
        /// Hidden applied configs are allowed only for the engine keyboard and the two engine mice.
        /// </summary>
        public static bool IsAllowedHiddenAppliedConfig(this ControllerTypeEnum ct) => ct.IsAnyEnginePeripheral();
        /// <summary>
        /// The engine controller and its touchpad variant take the DS4 touchpad size in
        /// GetControllerTouchpadWidthHeight; the control pad is not included.
        /// </summary>
        public static bool IsEngineControllerWithTouchpad(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.EngineController || ct == ControllerTypeEnum.EngineController_Touchpad;

        public static bool IsPelvinoNexus(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.PelvinoNexusUSB || ct == ControllerTypeEnum.PelvinoNexusBT;

        /// <summary>
        /// Native mapping is unavailable for both Steam members, the Azeron and Flydigi members and
        /// the three engine gamepads.
        /// </summary>
        public static bool IsGamepadNativeMappingNotAvailiable(this ControllerTypeEnum ct) => ct.IsAnySteam() || ct.IsAnyAzeron() || ct.IsFlydigi() || ct.IsAnyEngineGamepad();

        /// <summary>
        /// True for DS3, DS4, DualSense, PS3 navigation, the Switch Pro and Joy-Cons, both Steam
        /// members, XboxOne, XboxOneX, Flydigi and all six engine devices, including the engine
        /// keyboard and mice. XboxElite, XboxElite2, Xbox360 and NintendoSwitchWired are not listed
        /// and return false.
        /// </summary>
        public static bool IsLedAllowed(this ControllerTypeEnum ct)
        {
            return ct.IsSonyDS3() ||
                ct.IsSonyDS4OrDualSense() ||
                ct.IsPS3Navigation() ||
                ct.IsNintendoSwitchPro() || ct.IsNintendoSwitchJoyCon() ||
                ct.IsAnySteam() ||
                ct.IsXboxOne() || ct.IsXboxOneX() ||
                ct.IsFlydigi() ||
                ct.IsAnyEngineController();
        }

        /// <summary>
        /// Only the Steam members report a second touchpad.
        /// </summary>
        public static bool IsTouchpad2Expected(this ControllerTypeEnum ct) => ct.IsAnySteam();

        /// <summary>
        /// GetControllerTouchpadWidthHeight relies on this check: a type failing it gets a 0 by 0
        /// size and a false result.
        /// </summary>
        public static bool IsTouchpadExpected(this ControllerTypeEnum ct) => ct.IsGamepadWithSonyTouchpad() || ct.IsAnySteam() || ct.IsNVidiaShield2015() || ct.IsEngineControllerWithTouchpad();

        /// <summary>
        /// Trigger motors are expected on XboxElite, XboxElite2, XboxOne and XboxOneX, but not on
        /// Xbox360.
        /// </summary>
        public static bool IsTriggerMotorExpected(this ControllerTypeEnum ct) => ct.IsXboxEliteOrOne();

        /// <summary>
        /// Reports the touchpad resolution through the out parameters and returns whether the type
        /// has a touchpad at all. The size branches are independent ifs over disjoint groups, so at
        /// most one of them assigns and their order does not matter.
        /// </summary>
        public static bool GetControllerTouchpadWidthHeight(this ControllerTypeEnum ct, out ushort width, out ushort height)
        {
            // Both outputs must be assigned on every path before returning, and this gives the
            // false case a 0 by 0 size.
            width = height = 0;
            if (!ct.IsTouchpadExpected())
                return false;

            // Example: SonyDualshock4BT or EngineController_Touchpad gives 1920 by 942.
            if (ct.IsSonyDS4() || ct.IsEngineControllerWithTouchpad())
            {
                width = 1920;
                height = 942;
            }

            // Covers the DualSense Edge members as well, all at 1920 by 1080.
            if (ct.IsAnySonyDualSense())
            {
                width = 1920;
                height = 1080;
            }

            // Both Steam members report the full ushort range, 65535 on each axis.
            if (ct.IsAnySteam())
            {
                width = height = 65535;
            }

            // Only NVidiaShield matches; NVidiaShield2 fails IsTouchpadExpected and never gets
            // this far.
            if (ct.IsNVidiaShield2015())
            {
                width = 300;
                height = 200;
            }

            return true;
        }

        /// <summary>
        /// Returns true for every type, including keyboards, mice and Unknown.
        /// </summary>
        public static bool IsLeftStickAvailiable(this ControllerTypeEnum ct) => true;
        /// <summary>
        /// Steam, PS3 navigation and all three Azeron members lack right-stick directions.
        /// SteamDeck is tested only through IsSteam, so it keeps them.
        /// </summary>
        public static bool IsRightStickDirectionsAvailiable(this ControllerTypeEnum ct)
        {
            if (ct.IsSteam() || ct.IsPS3Navigation() || ct.IsAnyAzeron())
                return false;

            return true;
        }

        /// <summary>
        /// Only the six Flydigi members have an additional stick.
        /// </summary>
        public static bool IsAdditionalStickAvailiable(this ControllerTypeEnum ct)
        {
            if (ct.IsFlydigi())
                return true;

            return false;
        }
        /// <summary>
        /// Unlike the direction check, this lets the Azeron types keep right-stick click; only
        /// Steam and PS3 navigation lose it.
        /// </summary>
        public static bool IsRightStickClickAvailiable(this ControllerTypeEnum ct)
        {
            if (ct.IsSteam() || ct.IsPS3Navigation())
                return false;

            return true;
        }
        /// <summary>
        /// Only Steam lacks a D-pad here. SteamDeck does not match IsSteam, so it returns true.
        /// </summary>
        public static bool IsDPADAvailiable(this ControllerTypeEnum ct)
        {
            if (ct.IsSteam())
                return false;

            return true;
        }
        /// <summary>
        /// Trackball friction applies to both Steam members only.
        /// </summary>
        public static bool IsTrackballFrictionAvailiable(this ControllerTypeEnum ct) => ct.IsAnySteam();
        /// <summary>
        /// Virtual gyro covers both DS4 members and all four Switch members, including
        /// NintendoSwitchWired; DualSense is not in this list.
        /// </summary>
        public static bool IsVirtualGyroAvailiable(this ControllerTypeEnum ct)
        {
            if (ct.IsSonyDS4() || ct.IsNintendoSwitch())
                return true;

            return false;
        }
        /// <summary>
        /// Real gyro covers both DS4 members, every DualSense member, both Steam members, the
        /// Switch Pro and the Joy-Cons. NintendoSwitchWired is left out here, although
        /// IsVirtualGyroAvailiable accepts it.
        /// </summary>
        public static bool IsGyroAvailiable(this ControllerTypeEnum ct)
        {
            if (ct.IsSonyDS4OrDualSense() || ct.IsAnySteam() || ct.IsNintendoSwitchPro() || ct.IsNintendoSwitchJoyCon())
                return true;

            return false;
        }

        /// <summary>
        /// Keyboard-like sources are the standard keyboard, Consumer, System and the engine
        /// keyboard. IsGamepad and GetControllerFamily rely on this list to keep these types out of
        /// the gamepad family.
        /// </summary>
        public static bool IsAnyKeyboardTypes(this ControllerTypeEnum ct)
        {
            switch (ct)
            {
                case ControllerTypeEnum.Keyboard:
                case ControllerTypeEnum.Consumer:
                case ControllerTypeEnum.System:
                case ControllerTypeEnum.EngineController_Keyboard:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// The engine keyboard is also one of the four keyboard types, so it is never a gamepad.
        /// </summary>
        public static bool IsEngineKeyboard(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.EngineController_Keyboard;

        /// <summary>
        /// Both engine mice; IsMouse adds the plain Mouse on top of these.
        /// </summary>
        public static bool IsAnyEngineMouse(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.EngineController_Mouse || ct == ControllerTypeEnum.EngineController_MouseTouchpad;
        public static bool IsEngineMouse(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.EngineController_Mouse;
        public static bool IsEngineMouseTouchpad(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.EngineController_MouseTouchpad;
        /// <summary>
        /// Matches Mouse, EngineController_Mouse and EngineController_MouseTouchpad; GetLetter and
        /// GetControllerFamily use this wider set.
        /// </summary>
        public static bool IsMouse(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.Mouse || ct.IsAnyEngineMouse();
        /// <summary>
        /// IsGamepad rejects every type this accepts.
        /// </summary>
        public static bool IsAnyKeyboardTypesOrMouse(this ControllerTypeEnum ct) => ct.IsAnyKeyboardTypes() || ct.IsMouse();
        public static bool IsConsumer(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.Consumer;
        public static bool IsSystem(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.System;
        /// <summary>
        /// Only the plain Keyboard member. The engine keyboard, Consumer and System are excluded.
        /// </summary>
        public static bool IsKeyboardStandart(this ControllerTypeEnum ct) => ct == ControllerTypeEnum.Keyboard;
        public static bool IsKeyboardStandartOrSystem(this ControllerTypeEnum ct) => ct.IsKeyboardStandart() || ct.IsSystem();

        /// <summary>
        /// Fictive buttons are barred for the three Azeron members and the engine control pad.
        /// </summary>
        public static bool IsFictiveButtonsNotAllowed(this ControllerTypeEnum ct) => ct.IsAnyAzeron() || ct.IsEngineControllerControlPad();

        /// <summary>
        /// Maps a type to the virtual gamepad kind it can be emulated as, or null. Only six members
        /// map: both DS4 members collapse to SonyDualshock4, and XboxOne maps to XboxOneBT.
        /// XboxOneX, the Elite members, DualSense and SonyDualshock3Adapter all return null.
        /// </summary>
        public static VirtualGamepadType? ConvertEnumToVirtualType(this ControllerTypeEnum ct)
        {
            switch (ct)
            {
                case ControllerTypeEnum.Xbox360:
                    return VirtualGamepadType.Xbox360;

                case ControllerTypeEnum.XboxOne:
                    return VirtualGamepadType.XboxOneBT;

                case ControllerTypeEnum.SonyDualshock4USB:
                case ControllerTypeEnum.SonyDualshock4BT:
                    return VirtualGamepadType.SonyDualshock4;

                case ControllerTypeEnum.SonyDualshock3:
                    return VirtualGamepadType.SonyDualshock3;

                case ControllerTypeEnum.NintendoSwitchPro:
                    return VirtualGamepadType.NintendoSwitchPro;
            }

            return null;
        }

        /// <summary>
        /// Converts a type to the uint code that ConvertPhysicalTypeToEnum reads. A
        /// SupportedGamepad entry in ControllersHelper.SupportedControllersDictionary wins over the
        /// switch below, so a type listed there as a gamepad never reaches these constants.
        /// </summary>
        public static uint ConvertEnumToPhysicalType(this ControllerTypeEnum ct)
        {
            // The pattern needs both a dictionary hit and an entry of type SupportedGamepad. A hit
            // holding another SupportedControllerInfo subtype falls through to the switch.
            if (ControllersHelper.SupportedControllersDictionary.TryGetValue(ct, out SupportedControllerInfo info) && info is SupportedGamepad gamepad)
                return gamepad.ServiceControllerType;

            // Zero is the result for a type that is neither a dictionary gamepad nor a case in the
            // switch.
            uint type = 0;

            switch (ct)
            {
                // All three engine gamepads share one code. ConvertPhysicalTypeToEnum cannot tell
                // them apart from the code alone and needs the EngineControllerType stored for the
                // controller id.
                case ControllerTypeEnum.EngineController:
                case ControllerTypeEnum.EngineController_Touchpad:
                case ControllerTypeEnum.EngineController_ControlPad:
                    type = HIDGCSrvPhysicalDevice_VirtualEngineController;
                    break;

                case ControllerTypeEnum.Xbox360:
                    type = HIDGCSrvPhysicalDevice_VirtualGamepadXbox360;
                    break;

                // Only SonyDualshock4USB has a case here, and the reverse conversion of this code
                // also defaults to SonyDualshock4USB.
                case ControllerTypeEnum.SonyDualshock4USB:
                    type = HIDGCSrvPhysicalDevice_VirtualGamepadDS4;
                    break;

                case ControllerTypeEnum.EngineController_Keyboard:
                    type = HIDGCSrvPhysicalDevice_VirtualEngineKeyboard;
                    break;

                // Both engine mice share one code; the reverse conversion uses the stored
                // EngineControllerType to tell them apart.
                case ControllerTypeEnum.EngineController_Mouse:
                case ControllerTypeEnum.EngineController_MouseTouchpad:
                    type = HIDGCSrvPhysicalDevice_VirtualEngineMouse;
                    break;

                // The standard input sources use the SC_Phys codes, which the reverse conversion
                // matches in its switch before the supported-controller search.
                case ControllerTypeEnum.Keyboard:
                    type = SC_Phys_Keyboard;
                    break;

                case ControllerTypeEnum.Consumer:
                    type = SC_Phys_Consumer;
                    break;

                case ControllerTypeEnum.System:
                    type = SC_Phys_System;
                    break;

                case ControllerTypeEnum.Mouse:
                    type = SC_Phys_MouseRaw;
                    break;

                case ControllerTypeEnum.HID:
                    type = SC_Phys_HID;
                    break;
            }

            return type;
        }

        /// <summary>
        /// Turns a uint physical code back into a ControllerTypeEnum. Known constants are handled
        /// in the switch, and several are refined by per-controller stored values when controllerId
        /// is nonzero. Any other code is looked up by ServiceControllerType in
        /// ControllersHelper.SupportedControllers, and Unknown is returned when nothing matches.
        /// Every exception from the stored-value reads is caught and replaced by the default type
        /// for that code.
        /// </summary>
        public static ControllerTypeEnum ConvertPhysicalTypeToEnum(this ControllerTypeEnum ct, uint physicalType, ulong controllerId = 0)
        {
            switch (physicalType)
            {
                case HIDGCSrvPhysicalDevice_VirtualEngineController:
                    // Id 0 means no per-controller lookup, so the plain EngineController is
                    // returned without calling RegistryHelper.
                    if (controllerId != 0)
                    {
                        try
                        {
                            // Reads the EngineControllerType stored under Controllers\<id>,
                            // passing default(EngineControllerType) as the read's default, then
                            // converts it with ToControllerTypeEnum. This is how a touchpad or
                            // control-pad engine gamepad is recovered from the shared code.
                            return ((EngineControllerType)JalraLia.NET.Common.Utils.RegistryHelper.GetValue(PATH_CONTROLLER + controllerId, KEY_ENGINE_CONTROLLER_TYPE, (int)default(EngineControllerType), false)).ToControllerTypeEnum();
                        }
                        catch
                        {
                            // Any exception from the read or the conversion yields the plain
                            // engine gamepad.
                            return ControllerTypeEnum.EngineController;
                        }
                    }
                    return ControllerTypeEnum.EngineController;

                case HIDGCSrvPhysicalDevice_VirtualEngineKeyboard:
                    // The engine keyboard is a single member, so no stored value is consulted even
                    // with a nonzero id.
                    return ControllerTypeEnum.EngineController_Keyboard;

                case HIDGCSrvPhysicalDevice_VirtualEngineMouse:
                    // Follows the same pattern as the engine controller case, but the read's
                    // default is EngineControllerType.Mouse rather than
                    // default(EngineControllerType).
                    if (controllerId != 0)
                    {
                        try
                        {
                            return ((EngineControllerType)JalraLia.NET.Common.Utils.RegistryHelper.GetValue(PATH_CONTROLLER + controllerId, KEY_ENGINE_CONTROLLER_TYPE, (int)EngineControllerType.Mouse, false)).ToControllerTypeEnum();
                        }
                        catch
                        {
                            // A read or conversion failure gives EngineController_Mouse, the same
                            // result as id 0.
                            return ControllerTypeEnum.EngineController_Mouse;
                        }
                    }
                    return ControllerTypeEnum.EngineController_Mouse;

                // The keyboard, consumer, system, raw mouse and HID codes map straight back
                // without any id lookup.
                case SC_Phys_Keyboard:
                    return ControllerTypeEnum.Keyboard;

                case SC_Phys_Consumer:
                    return ControllerTypeEnum.Consumer;

                case SC_Phys_System:
                    return ControllerTypeEnum.System;

                case SC_Phys_MouseRaw:
                    return ControllerTypeEnum.Mouse;

                case SC_Phys_HID:
                    return ControllerTypeEnum.HID;

                // The virtual gamepad codes share one scheme: with a nonzero id, a stored
                // KEY_CONTROLLER_ENUM_TYPE value replaces the default type for that code when it
                // is present. Example: HIDGCSrvPhysicalDevice_VirtualGamepadXbox360 with id 42 and
                // no value under Controllers\42 returns Xbox360.
                case HIDGCSrvPhysicalDevice_VirtualGamepadXbox360:
                    if (controllerId != 0)
                    {
                        try
                        {
                            // ValueExists is checked first, so an absent value returns the default
                            // directly instead of going through GetValue.
                            if (!JalraLia.NET.Common.Utils.RegistryHelper.ValueExists($"{PATH_CONTROLLER}{controllerId}", KEY_CONTROLLER_ENUM_TYPE))
                                return ControllerTypeEnum.Xbox360;

                            // The stored int is cast straight to ControllerTypeEnum, so the result
                            // is whatever type was recorded for this controller, which need not be
                            // an Xbox member.
                            return (ControllerTypeEnum)JalraLia.NET.Common.Utils.RegistryHelper.GetValue(PATH_CONTROLLER + controllerId, KEY_CONTROLLER_ENUM_TYPE, (int)ControllerTypeEnum.Xbox360, false);
                        }
                        catch
                        {
                            // Any exception from ValueExists or GetValue gives the default type.
                            return ControllerTypeEnum.Xbox360;
                        }
                    }
                    return ControllerTypeEnum.Xbox360;

                // Same scheme as the Xbox360 case, with XboxOne as the default.
                case HIDGCSrvPhysicalDevice_VirtualGamepadXboxOne:
                    if (controllerId != 0)
                    {
                        try
                        {
                            if (!JalraLia.NET.Common.Utils.RegistryHelper.ValueExists($"{PATH_CONTROLLER}{controllerId}", KEY_CONTROLLER_ENUM_TYPE))
                                return ControllerTypeEnum.XboxOne;

                            return (ControllerTypeEnum)JalraLia.NET.Common.Utils.RegistryHelper.GetValue(PATH_CONTROLLER + controllerId, KEY_CONTROLLER_ENUM_TYPE, (int)ControllerTypeEnum.XboxOne, false);
                        }
                        catch
                        {
                            return ControllerTypeEnum.XboxOne;
                        }
                    }
                    return ControllerTypeEnum.XboxOne;

                // Same scheme again, with XboxOneX as the default.
                case HIDGCSrvPhysicalDevice_VirtualGamepadXboxOneX:
                    if (controllerId != 0)
                    {
                        try
                        {
                            if (!JalraLia.NET.Common.Utils.RegistryHelper.ValueExists($"{PATH_CONTROLLER}{controllerId}", KEY_CONTROLLER_ENUM_TYPE))
                                return ControllerTypeEnum.XboxOneX;

                            return (ControllerTypeEnum)JalraLia.NET.Common.Utils.RegistryHelper.GetValue(PATH_CONTROLLER + controllerId, KEY_CONTROLLER_ENUM_TYPE, (int)ControllerTypeEnum.XboxOneX, false);
                        }
                        catch
                        {
                            return ControllerTypeEnum.XboxOneX;
                        }
                    }
                    return ControllerTypeEnum.XboxOneX;

                // The DS4 code defaults to SonyDualshock4USB, and a stored value can name any
                // other type.
                case HIDGCSrvPhysicalDevice_VirtualGamepadDS4:
                    if (controllerId != 0)
                    {
                        try
                        {
                            if (!JalraLia.NET.Common.Utils.RegistryHelper.ValueExists($"{PATH_CONTROLLER}{controllerId}", KEY_CONTROLLER_ENUM_TYPE))
                                return ControllerTypeEnum.SonyDualshock4USB;

                            return (ControllerTypeEnum)JalraLia.NET.Common.Utils.RegistryHelper.GetValue(PATH_CONTROLLER + controllerId, KEY_CONTROLLER_ENUM_TYPE, (int)ControllerTypeEnum.SonyDualshock4USB, false);
                        }
                        catch
                        {
                            return ControllerTypeEnum.SonyDualshock4USB;
                        }
                    }
                    return ControllerTypeEnum.SonyDualshock4USB;

                // The DualSense USB and BT codes keep separate defaults, so the transport survives
                // a round trip even without a stored value.
                case HIDGCSrvPhysicalDevice_VirtualGamepadDualSenseUSB:
                    if (controllerId != 0)
                    {
                        try
                        {
                            if (!JalraLia.NET.Common.Utils.RegistryHelper.ValueExists($"{PATH_CONTROLLER}{controllerId}", KEY_CONTROLLER_ENUM_TYPE))
                                return ControllerTypeEnum.SonyDualSenseUSB;

                            return (ControllerTypeEnum)JalraLia.NET.Common.Utils.RegistryHelper.GetValue(PATH_CONTROLLER + controllerId, KEY_CONTROLLER_ENUM_TYPE, (int)ControllerTypeEnum.SonyDualSenseUSB, false);
                        }
                        catch
                        {
                            return ControllerTypeEnum.SonyDualSenseUSB;
                        }
                    }
                    return ControllerTypeEnum.SonyDualSenseUSB;

                case HIDGCSrvPhysicalDevice_VirtualGamepadDualSenseBT:
                    if (controllerId != 0)
                    {
                        try
                        {
                            if (!JalraLia.NET.Common.Utils.RegistryHelper.ValueExists($"{PATH_CONTROLLER}{controllerId}", KEY_CONTROLLER_ENUM_TYPE))
                                return ControllerTypeEnum.SonyDualSenseBT;

                            return (ControllerTypeEnum)JalraLia.NET.Common.Utils.RegistryHelper.GetValue(PATH_CONTROLLER + controllerId, KEY_CONTROLLER_ENUM_TYPE, (int)ControllerTypeEnum.SonyDualSenseBT, false);
                        }
                        catch
                        {
                            return ControllerTypeEnum.SonyDualSenseBT;
                        }
                    }
                    return ControllerTypeEnum.SonyDualSenseBT;
            }

            // Reached only for codes with no case above. The list is scanned in order and the
            // first SupportedGamepad whose ServiceControllerType equals the code wins; entries of
            // other SupportedControllerInfo kinds are skipped.
            foreach (var controllerInfo in ControllersHelper.SupportedControllers)
            {
                if (controllerInfo is SupportedGamepad info && info.ServiceControllerType == physicalType)
                    return info.ControllerType;
            }

            // A code of 0 also ends here, unless some supported gamepad reports
            // ServiceControllerType 0.
            return ControllerTypeEnum.Unknown;
        }

        /// <summary>
        /// Maps a type to its LED device group, or null when it has none. The result starts as null
        /// and is assigned only in matched cases, so any unlisted member, such as XboxElite,
        /// Xbox360 or Unknown, returns null.
        /// </summary>
        public static LEDSupportedDevice? ConvertEnumToLEDSupportedType(this ControllerTypeEnum ct)
        {
            LEDSupportedDevice? led = null;

            switch (ct)
            {
                // All six engine devices share one LED group, the keyboard and mice included.
                case ControllerTypeEnum.EngineController:
                case ControllerTypeEnum.EngineController_Touchpad:
                case ControllerTypeEnum.EngineController_ControlPad:
                case ControllerTypeEnum.EngineController_Keyboard:
                case ControllerTypeEnum.EngineController_Mouse:
                case ControllerTypeEnum.EngineController_MouseTouchpad:
                    led = LEDSupportedDevice.EngineController;
                    break;

                // Both DS4 transports share the DualShock4 group. HoriMiniDualshock4 and the
                // HoriFightingCommanderOcta members have no case and give null.
                case ControllerTypeEnum.SonyDualshock4USB:
                case ControllerTypeEnum.SonyDualshock4BT:
                    led = LEDSupportedDevice.DualShock4;
                    break;

                case ControllerTypeEnum.SonyDualSenseUSB:
                case ControllerTypeEnum.SonyDualSenseBT:
                case ControllerTypeEnum.SonyDualSenseEdgeUSB:
                case ControllerTypeEnum.SonyDualSenseEdgeBT:
                    led = LEDSupportedDevice.DualSense;
                    break;

                case ControllerTypeEnum.SonyPs3Navigation:
                    led = LEDSupportedDevice.PS3Navigation;
                    break;

                case ControllerTypeEnum.SonyDualshock3:
                case ControllerTypeEnum.SonyDualshock3Adapter:
                    led = LEDSupportedDevice.DualShock3;
                    break;

                // All four Switch members share the Nintendo group.
                case ControllerTypeEnum.NintendoSwitchPro:
                case ControllerTypeEnum.NintendoSwitchWired:
                case ControllerTypeEnum.NintendoSwitchJoyConL:
                case ControllerTypeEnum.NintendoSwitchJoyConR:
                    led = LEDSupportedDevice.Nintendo;
                    break;

                // SNESNso belongs here together with the NES, N64 and Sega members; the plain SNES
                // member has no case and gives null.
                case ControllerTypeEnum.SNESNso:
                case ControllerTypeEnum.NESNsoWestL:
                case ControllerTypeEnum.NESNsoWestR:
                case ControllerTypeEnum.NESNsoJapanL:
                case ControllerTypeEnum.NESNsoJapanR:
                case ControllerTypeEnum.SwitchOnlineN64:
                case ControllerTypeEnum.SegaNso:
                    led = LEDSupportedDevice.NintendoOnline;
                    break;

                case ControllerTypeEnum.Steam:
                case ControllerTypeEnum.SteamDeck:
                    led = LEDSupportedDevice.Steam;
                    break;

                // Only XboxElite2 has an LED group, so XboxElite falls through to null.
                case ControllerTypeEnum.XboxElite2:
                    led = LEDSupportedDevice.XBoxElite2;
                    break;

                // XboxOne and XboxOneX share the XBoxOneSX group.
                case ControllerTypeEnum.XboxOne:
                case ControllerTypeEnum.XboxOneX:
                    led = LEDSupportedDevice.XBoxOneSX;
                    break;

                case ControllerTypeEnum.FlydigiApex1:
                case ControllerTypeEnum.FlydigiApex2:
                case ControllerTypeEnum.FlydigiVader2:
                case ControllerTypeEnum.FlydigiVader2Pro:
                case ControllerTypeEnum.FlydigiApex3:
                case ControllerTypeEnum.FlydigiVader3Pro:
                    led = LEDSupportedDevice.Flydigi;
                    break;

                // The standard keyboard, Consumer and System share the Keyboards group, and the
                // plain Mouse gets Mice.
                case ControllerTypeEnum.Keyboard:
                case ControllerTypeEnum.Consumer:
                case ControllerTypeEnum.System:
                    led = LEDSupportedDevice.Keyboards;
                    break;

                case ControllerTypeEnum.Mouse:
                    led = LEDSupportedDevice.Mice;
                    break;
            }

            return led;
        }

        /// <summary>
        /// Maps a type to a DeviceOccurrenceHelper.E_ControllerOccurrence code widened to ulong.
        /// Any member without a case, such as Unknown, HID, Sensor or _8BitDo, returns 0. Many
        /// types share one code, so the result cannot be mapped back to a single type.
        /// </summary>
        public static ulong ConvertEnumToStatsType(this ControllerTypeEnum ct)
        {
            ulong val = 0;

            switch (ct)
            {
                // The three keyboard-like sources count as one PC code. The engine keyboard is
                // counted with the engine devices instead.
                case ControllerTypeEnum.Keyboard:
                case ControllerTypeEnum.Consumer:
                case ControllerTypeEnum.System:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.PC;
                    break;

                // Every engine device, whether gamepad, keyboard or mouse, shares one code.
                case ControllerTypeEnum.EngineController:
                case ControllerTypeEnum.EngineController_Touchpad:
                case ControllerTypeEnum.EngineController_ControlPad:
                case ControllerTypeEnum.EngineController_Keyboard:
                case ControllerTypeEnum.EngineController_Mouse:
                case ControllerTypeEnum.EngineController_MouseTouchpad:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.EngineController;
                    break;

                case ControllerTypeEnum.Mouse:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.Mouse;
                    break;

                case ControllerTypeEnum.Xbox360:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.Xbox360;
                    break;

                case ControllerTypeEnum.XboxOne:
                case ControllerTypeEnum.XboxOneX:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.XboxOne;
                    break;

                // Both Elite members share one code, separate from XboxOne.
                case ControllerTypeEnum.XboxElite:
                case ControllerTypeEnum.XboxElite2:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.XboxElite;
                    break;

                case ControllerTypeEnum.SonyDualshock4USB:
                case ControllerTypeEnum.SonyDualshock4BT:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.SonyDualShock4;
                    break;

                case ControllerTypeEnum.SonyDualSenseUSB:
                case ControllerTypeEnum.SonyDualSenseBT:
                case ControllerTypeEnum.SonyDualSenseEdgeUSB:
                case ControllerTypeEnum.SonyDualSenseEdgeBT:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.SonyDualSense;
                    break;

                case ControllerTypeEnum.SonyDualshock3:
                case ControllerTypeEnum.SonyDualshock3Adapter:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.SonyDualshock3;
                    break;

                case ControllerTypeEnum.SonyPs3Navigation:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.SonyPS3Navigation;
                    break;

                // NintendoSwitchWired is counted as SwitchPro, while the two Joy-Con halves share
                // SwitchJoyCon.
                case ControllerTypeEnum.NintendoSwitchPro:
                case ControllerTypeEnum.NintendoSwitchWired:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.SwitchPro;
                    break;

                case ControllerTypeEnum.NintendoSwitchJoyConL:
                case ControllerTypeEnum.NintendoSwitchJoyConR:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.SwitchJoyCon;
                    break;

                case ControllerTypeEnum.GoogleStadia:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.GoogleStadia;
                    break;

                case ControllerTypeEnum.Logitech:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.LogitechFlightYoke;
                    break;

                case ControllerTypeEnum.Steam:
                case ControllerTypeEnum.SteamDeck:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.Steam;
                    break;

                case ControllerTypeEnum.GameCube:
                case ControllerTypeEnum.GameCubeMayFlash:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.GameCubeController;
                    break;

                case ControllerTypeEnum.Azeron:
                case ControllerTypeEnum.AzeronCyborg:
                case ControllerTypeEnum.AzeronCyro:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.Azeron;
                    break;

                case ControllerTypeEnum.NVidiaShield:
                case ControllerTypeEnum.NVidiaShield2:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.NVidiaShield;
                    break;

                // Ipega9023, PowerAMOGAXP5AP and RazerRaijuMobile share the Android code.
                case ControllerTypeEnum.Ipega9023:
                case ControllerTypeEnum.PowerAMOGAXP5AP:
                case ControllerTypeEnum.RazerRaijuMobile:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.Android;
                    break;

                case ControllerTypeEnum.ThrustmasterDA4:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.Thrustmaster;
                    break;

                case ControllerTypeEnum.Generic12B:
                case ControllerTypeEnum.Generic13B:
                case ControllerTypeEnum.Generic14B:
                case ControllerTypeEnum.Generic12BDualTrigger:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.GenericGamepad;
                    break;

                // Only the plain SNES member maps to RetroBit; SNESNso goes to
                // RetroOfficialNintendo.
                case ControllerTypeEnum.SNES:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.RetroBit;
                    break;

                case ControllerTypeEnum.WiiRemote:
                case ControllerTypeEnum.WiiUPro:
                case ControllerTypeEnum.WiiNunchuk:
                case ControllerTypeEnum.WiiClassic:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.WiiController;
                    break;

                case ControllerTypeEnum.SNESNso:
                case ControllerTypeEnum.NESNsoWestL:
                case ControllerTypeEnum.NESNsoWestR:
                case ControllerTypeEnum.NESNsoJapanL:
                case ControllerTypeEnum.NESNsoJapanR:
                case ControllerTypeEnum.SegaNso:
                case ControllerTypeEnum.SwitchOnlineN64:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.RetroOfficialNintendo;
                    break;

                case ControllerTypeEnum.FlydigiApex1:
                case ControllerTypeEnum.FlydigiApex2:
                case ControllerTypeEnum.FlydigiVader2:
                case ControllerTypeEnum.FlydigiVader2Pro:
                case ControllerTypeEnum.FlydigiApex3:
                case ControllerTypeEnum.FlydigiVader3Pro:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.Flydigi;
                    break;

                case ControllerTypeEnum.RazerWolverine2:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.RazerWolverine2;
                    break;

                case ControllerTypeEnum.GameSirG7:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.GameSirG7;
                    break;

                // The PELVINO Nexus types are counted under existing Xbox codes: the Bluetooth type as
                // Xbox One and the USB type as Xbox 360.
                case ControllerTypeEnum.PelvinoNexusBT:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.XboxOne;
                    break;

                case ControllerTypeEnum.PelvinoNexusUSB:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.Xbox360;
                    break;

                // HoriMiniDualshock4 and all four HoriFightingCommanderOcta members share one
                // code.
                case ControllerTypeEnum.HoriMiniDualshock4:
                case ControllerTypeEnum.HoriFightingCommanderOctaSonySvgPS5:
                case ControllerTypeEnum.HoriFightingCommanderOctaSonySvgPS4:
                case ControllerTypeEnum.HoriFightingCommanderOctaSonySvgPC:
                case ControllerTypeEnum.HoriFightingCommanderOctaXboxSvg:
                    val = (ulong)DeviceOccurrenceHelper.E_ControllerOccurrence.HoriOfficialPCController;
                    break;

                // Unlisted types leave val at 0.
                default:
                    break;
            }

            return val;
        }

        /// <summary>
        /// Converts each physical code in array by calling ConvertPhysicalTypeToEnum with Unknown
        /// as the receiver. The ids are used only when non-null and exactly as long as array,
        /// pairing ids[i] with array[i]. Otherwise every code is converted with id 0 and no
        /// per-controller values are read. An empty array returns an empty result, and a null array
        /// throws on array.Length.
        /// </summary>
        public static ControllerTypeEnum[] ConvertPhysicalTypesToEnums(this ControllerTypeEnum ct, uint[] array, ulong[] ids = null)
        {
            var result = new ControllerTypeEnum[array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                // This condition is re-evaluated for each element but cannot change inside the
                // loop, so either every entry uses its id or none does.
                if (ids != null && ids.Length == array.Length)
                    result[i] = ConvertPhysicalTypeToEnum(ControllerTypeEnum.Unknown, array[i], ids[i]);
                else
                    result[i] = ConvertPhysicalTypeToEnum(ControllerTypeEnum.Unknown, array[i]);
            }
            return result;
        }
        /// <summary>
        /// Applies ConvertEnumToPhysicalType element by element, so result[i] corresponds to
        /// array[i] and unmapped types become 0.
        /// </summary>
        public static uint[] ConvertEnumsToPhysicalTypes(this ControllerTypeEnum[] array)
        {
            // The output length always equals the input length, so the indexes line up.
            var result = new uint[array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                result[i] = array[i].ConvertEnumToPhysicalType();
            }
            return result;
        }
        /// <summary>
        /// Materializes the sequence with ToArray and reuses the array overload; a null collection
        /// throws from ToArray.
        /// </summary>
        public static uint[] ConvertEnumsToPhysicalTypes(this IEnumerable<ControllerTypeEnum> collection)
            => ConvertEnumsToPhysicalTypes(collection.ToArray());

        /// <summary>
        /// Returns a one-letter tag for the device class, or an empty string. The gamepad test runs
        /// first and the remaining tests are disjoint. Example: EngineController_Keyboard is not a
        /// gamepad, not the plain Keyboard, Consumer or System, and not a mouse, so it gets an
        /// empty string, while EngineController_Mouse gets M through IsMouse.
        /// </summary>
        public static string GetLetter(this ControllerTypeEnum ct)
        {
            if (ct.IsGamepad())
                return "G";

            if (ct.IsKeyboardStandart())
                return "K";

            if (ct.IsConsumer())
                return "C";

            if (ct.IsSystem())
                return "S";

            if (ct.IsMouse())
                return "M";

            // This is the result for HID, Unknown, the two sentinels and the engine keyboard.
            return "";
        }

        /// <summary>
        /// Returns fixed display text for each listed member. Members without a case, such as
        /// SNESNso, the NES, Sega and N64 members, the PelvinoNexus members, Sensor and the
        /// sentinels, return an empty string. GameCube and GameCubeMayFlash share the same text.
        /// </summary>
        public static string GetDescription(this ControllerTypeEnum ct)
        {
            switch (ct)
            {
                case ControllerTypeEnum.Unknown:
                    return "Unknown";
                case ControllerTypeEnum.Xbox360:
                    return "Xbox 360";
                case ControllerTypeEnum.XboxOne:
                    return "Xbox One";
                case ControllerTypeEnum.XboxOneX:
                    return "Xbox Series X | S";
                case ControllerTypeEnum.XboxElite:
                    return "Xbox Elite";
                case ControllerTypeEnum.XboxElite2:
                    return "Xbox Elite 2";
                case ControllerTypeEnum.SonyDualshock4USB:
                    return "DualShock 4 USB";
                case ControllerTypeEnum.SonyDualshock4BT:
                    return "DualShock 4 BT";
                case ControllerTypeEnum.HoriMiniDualshock4:
                    return "HORI Wired Gamepad PS4";
                case ControllerTypeEnum.HoriFightingCommanderOctaSonySvgPS5:
                    return "HORI Fighting Commander OCTA PS5";
                case ControllerTypeEnum.HoriFightingCommanderOctaSonySvgPS4:
                    return "HORI Fighting Commander OCTA PS4";
                case ControllerTypeEnum.HoriFightingCommanderOctaSonySvgPC:
                    return "HORI Fighting Commander OCTA PC";
                case ControllerTypeEnum.HoriFightingCommanderOctaXboxSvg:
                    return "HORI Fighting Commander OCTA Xbox";
                case ControllerTypeEnum.SonyDualSenseUSB:
                    return "DualSense USB";
                case ControllerTypeEnum.SonyDualSenseBT:
                    return "DualSense BT";
                case ControllerTypeEnum.SonyDualSenseEdgeUSB:
                    return "DualSense Edge USB";
                case ControllerTypeEnum.SonyDualSenseEdgeBT:
                    return "DualSense Edge BT";
                case ControllerTypeEnum.SonyDualshock3:
                    return "DualShock 3";
                case ControllerTypeEnum.SonyDualshock3Adapter:
                    return "DualShock 3 Adapter";
                case ControllerTypeEnum.SonyPs3Navigation:
                    return "PS3 Navigation";
                case ControllerTypeEnum.NintendoSwitchPro:
                    return "Nintendo Switch Pro";
                case ControllerTypeEnum.NintendoSwitchWired:
                    return "Nintendo Switch Wired";
                case ControllerTypeEnum.NintendoSwitchJoyConL:
                    return "Nintendo Switch Joy-Con L";
                case ControllerTypeEnum.NintendoSwitchJoyConR:
                    return "Nintendo Switch Joy-Con R";
                case ControllerTypeEnum.NVidiaShield:
                    return "NVidia Shield 2015";
                case ControllerTypeEnum.NVidiaShield2:
                    return "NVidia Shield 2017";
                case ControllerTypeEnum.GoogleStadia:
                    return "Google Stadia";
                case ControllerTypeEnum.Logitech:
                    return "Logitech";
                case ControllerTypeEnum.Steam:
                    return "Steam";
                case ControllerTypeEnum.SteamDeck:
                    return "Steam Deck";
                case ControllerTypeEnum.GameCube:
                case ControllerTypeEnum.GameCubeMayFlash:
                    return "GameCube";
                case ControllerTypeEnum.Azeron:
                    return "Azeron";
                case ControllerTypeEnum.AzeronCyborg:
                    return "Azeron Cyborg";
                case ControllerTypeEnum.AzeronCyro:
                    return "Azeron Cyro";
                case ControllerTypeEnum._8BitDo:
                    return "8BitDo";
                case ControllerTypeEnum.Ipega9023:
                    return "Ipega";
                case ControllerTypeEnum.Generic12B:
                    return "Generic 12B";
                case ControllerTypeEnum.Generic12BDualTrigger:
                    return "Generic 12B Dual Trigger";
                case ControllerTypeEnum.Generic13B:
                    return "Generic 13B";
                case ControllerTypeEnum.Generic14B:
                    return "Generic 14B";
                case ControllerTypeEnum.RazerRaijuMobile:
                    return "Razer Raiju Mobile";
                case ControllerTypeEnum.PowerAMOGAXP5AP:
                    return "PowerA MOGA XP5-X Plus";
                case ControllerTypeEnum.ThrustmasterDA4:
                    return "Thrustmaster Dual Analog 4";
                case ControllerTypeEnum.SNES:
                    return "SNES";
                case ControllerTypeEnum.FlydigiApex1:
                    return "Flydigi Apex 1";
                case ControllerTypeEnum.FlydigiApex2:
                    return "Flydigi Apex 2";
                case ControllerTypeEnum.FlydigiVader2:
                    return "Flydigi Vader 2";
                case ControllerTypeEnum.FlydigiVader2Pro:
                    return "Flydigi Vader 2 Pro";
                case ControllerTypeEnum.FlydigiVader3Pro:
                    return "Flydigi Vader 3 Pro";
                case ControllerTypeEnum.FlydigiApex3:
                    return "Flydigi Apex 3";
                case ControllerTypeEnum.WiiRemote:
                    return "WiiRemote";
                case ControllerTypeEnum.WiiUPro:
                    return "WiiUPro";
                case ControllerTypeEnum.WiiNunchuk:
                    return "WiiNunchuk";
                case ControllerTypeEnum.WiiClassic:
                    return "WiiClassic";
                case ControllerTypeEnum.RazerWolverine2:
                    return "Razer Wolverine V2";
                case ControllerTypeEnum.GameSirG7:
                    return "GameSir G7";
                case ControllerTypeEnum.EngineController:
                    return "EngineController";
                case ControllerTypeEnum.EngineController_Touchpad:
                    return "EngineController Touchpad";
                case ControllerTypeEnum.EngineController_ControlPad:
                    return "EngineController Control Pad";
                case ControllerTypeEnum.EngineController_Keyboard:
                    return "EngineController Keyboard";
                case ControllerTypeEnum.EngineController_Mouse:
                    return "EngineController Mouse";
                case ControllerTypeEnum.EngineController_MouseTouchpad:
                    return "EngineController MouseTouchpad";
                case ControllerTypeEnum.Keyboard:
                    return "Keyboard";
                case ControllerTypeEnum.Consumer:
                    return "Consumer";
                case ControllerTypeEnum.System:
                    return "System";
                case ControllerTypeEnum.Mouse:
                    return "Mouse";
                case ControllerTypeEnum.HID:
                    return "HID compatible";
            }
            // This is the result for any member without a case above.
            return "";
        }

        /// <summary>
        /// Unlike GetDescription's fixed switch, this defers to the TryGetDescription extension on
        /// the boxed enum value, so its text does not come from this file.
        /// </summary>
        public static string GetFriendlyName(this ControllerTypeEnum ct)
            => ((Enum)ct).TryGetDescription();

        /// <summary>
        /// Sorts a type into Keyboard, Mouse or Gamepad, or else Unknown. Keyboard types, including
        /// the engine keyboard, are tested first, then mice including the engine mice, then
        /// IsGamepad. HID, Unknown, MaxKeyboard and MaxMouse fail all three checks and get
        /// ControllerFamily.Unknown.
        /// </summary>
        public static ControllerFamily GetControllerFamily(this ControllerTypeEnum ct)
        {
            if (IsAnyKeyboardTypes(ct))
                return ControllerFamily.Keyboard;

            if (IsMouse(ct))
                return ControllerFamily.Mouse;

            if (IsGamepad(ct))
                return ControllerFamily.Gamepad;

            return ControllerFamily.Unknown;
        }

        /// <summary>
        /// Returns the first element of the given family, or Unknown if there is none or the
        /// sequence is empty. A null sequence throws.
        /// </summary>
        public static ControllerTypeEnum GetFirstOfFamily(this IEnumerable<ControllerTypeEnum> array, ControllerFamily family)
        {
            // Stops at the first match in enumeration order, so later members of the same family
            // are ignored. Asking for ControllerFamily.Unknown returns the first item with no
            // family: for a sequence starting with HID the result is HID, and if no item has that
            // family it is Unknown.
            foreach (var item in array)
            {
                if (item.GetControllerFamily() == family)
                    return item;
            }
            return ControllerTypeEnum.Unknown;
        }


        #endregion
    }
}
