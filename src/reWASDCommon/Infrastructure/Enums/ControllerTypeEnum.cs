namespace reWASDCommon.Infrastructure.Enums;

/// <summary>
/// Controller types of the application, plus the names of a few service physical types
/// (REWASD_CONTROLLER_INFO.Type) that the code compares with physical types directly. The code
/// gives the value of those: 23 and 25 are the service's DS4 and DualSense codes
/// (ControllerTypeExtensions), 0x80000001 and 0x80000002 the mouse and keypad interfaces of a
/// gamepad (UtilsCommon.GetHiddenControllers). Every other value only has to be distinct, so the
/// members count on from 0 and the two codes sit at their own place in the count. uint, because
/// the interface codes do not fit an int.
/// </summary>
public enum ControllerTypeEnum : uint
{
    Unknown,
    None,
    DefaultNone,
    /// <summary>
    /// The controller type the controller map block hands to the driver for every gamepad.
    /// </summary>
    Gamepad,
    Keyboard,
    Mouse,
    Consumer,
    System,
    HID,
    Sensor,
    MaxKeyboard,
    MaxMouse,
    Keyboard_GamepadForMobile,
    Mouse_GamepadForMobile,
    EngineController,
    EngineController_Touchpad,
    EngineController_ControlPad,
    EngineController_Keyboard,
    EngineController_Mouse,
    EngineController_MouseTouchpad,
    EngineController_MobileController,
    EngineController_MouseControllerBase_Lower,
    /// <summary>
    /// Physical types the service reports; no code gives the value of the others.
    /// </summary>
    Controller_BT,
    Ds4Wired = 23,
    Ds4WiredV2,
    DualSense = 25,
    DualSense_Edge,
    Joystick20015,
    Joystick20015BTDongle,
    Xbox360,
    XboxOne,
    XboxOneX,
    XboxElite,
    XboxElite2,
    SonyDualshock3,
    SonyDualshock3Adapter,
    SonyPs3Navigation,
    SonyDualshock4USB,
    SonyDualshock4BT,
    SonyDualSenseUSB,
    SonyDualSenseBT,
    SonyDualSenseEdgeUSB,
    SonyDualSenseEdgeBT,
    NintendoSwitchPro,
    NintendoSwitchWired,
    NintendoSwitchJoyConL,
    NintendoSwitchJoyConR,
    SNESNso,
    NESNsoWestL,
    NESNsoWestR,
    NESNsoJapanL,
    NESNsoJapanR,
    SwitchOnlineN64,
    SegaNso,
    WiiRemote,
    WiiNunchuk,
    WiiClassic,
    WiiUPro,
    GameCube,
    GameCubeMayFlash,
    Steam,
    SteamDeck,
    GoogleStadia,
    Logitech,
    NVidiaShield,
    NVidiaShield2,
    Ipega9023,
    PowerAMOGAXP5AP,
    RazerRaijuMobile,
    RazerWolverine2,
    ThrustmasterDA4,
    Generic12B,
    Generic12BDualTrigger,
    Generic13B,
    Generic14B,
    SNES,
    _8BitDo,
    Azeron,
    AzeronCyborg,
    AzeronCyro,
    FlydigiApex1,
    FlydigiApex2,
    FlydigiApex3,
    FlydigiVader2,
    FlydigiVader2Pro,
    FlydigiVader3Pro,
    GameSirG7,
    HoriMiniDualshock4,
    HoriFightingCommanderOctaXboxSvg,
    HoriFightingCommanderOctaSonySvgPS4,
    HoriFightingCommanderOctaSonySvgPS5,
    HoriFightingCommanderOctaSonySvgPC,
    PelvinoNexusUSB,
    PelvinoNexusBT,
    /// <summary>
    /// The mouse and the keypad interface of a gamepad, found by the gamepad's ContainerId.
    /// </summary>
    BuiltInMouse = 0x80000001,
    BuiltInKeyboard = 0x80000002,
}
