/*
 * Holds user settings as properties grouped into folder paths, controller, DirectX overlay,
 * OneAppMode-only and TrayOnlyMode-only sections. It provides a synchronous Load and an
 * asynchronous Save. The OnLEDSettingsChanged and OnHidePhysicalController events let listeners
 * react to LED and controller-hiding changes.
 */
using System;
using System.Threading.Tasks;
using DTOverlay;
using reWASDCommon.Infrastructure.LED.Settings;

namespace XBEliteWPF.Services.Interfaces;

public interface IUserSettingsService
{
    #region Folder paths

    string ScreenshotsFolderPath { get; set; }
    string ConfigsFolderPath { get; set; }
    string PresetsFolderPath { get; set; }

    #endregion

    #region Common

    #region Controller

    bool SendRumbleToGamepad { get; set; }
    bool TurnOffControllerOption { get; set; }
    int TurnOffControllerTimeout { get; set; }
    bool ExternalDeviceOverwritePrevConfig { get; set; }
    bool IsHidePhysicalController { get; set; }
    bool IsHidePhysicalXboxOneOrEliteController { get; set; }
    bool EmulateLizardConfigForSteam { get; set; }
    bool EmulateLizardConfigForSteamDeck { get; set; }

    #endregion

    #region Directx

    bool IsOverlayEnable { get; set; }
    bool IsOverlayShowMappingsEnable { get; set; }
    bool IsOverlayShowGamepadEnable { get; set; }
    bool NotHideShift { get; set; }
    bool ShowShiftIsChangedToggle { get; set; }
    bool ShowShiftIsChanged { get; set; }
    bool ShowDirectXOverlay { get; set; }
    bool ShowMenuOverlay { get; set; }
    bool RestoreXBOXEliteSlot { get; set; }

    #endregion

    #endregion

    #region OneAppMode only
    /// <summary>
    /// UsePhysicalUSBHubOption and AppleTrackpad2Support are read-only here, so callers cannot set
    /// them through this interface.
    /// </summary>
    bool UsePhysicalUSBHubOption { get; }
    bool AppleTrackpad2Support { get; }
    bool HideLockedFeatures { get; set; }
    bool HideRadialMenuFeatures { get; set; }

    /// <summary>
    /// The window scale values are doubles while OverlayScale is an int, so they cannot be swapped
    /// for each other without a conversion.
    /// </summary>
    double MessagesWidowScale { get; set; }
    double GamepadWidowScale { get; set; }
    bool ShowControllerOnly { get; set; }
    double RemapWidowScale { get; set; }
    string DirectX_Apps { get; set; }

    AlignType OverlayMenuAlign { get; set; }
    bool IsShowOverlayMappings { get; set; }
    bool IsShowOverlayDescriptions { get; set; }
    int OverlayScale { get; set; }
    string OverlayMenuSelectedMonitor { get; set; }
    #endregion

    #region TrayOnlyMode only

    bool IsLedSettingsEnabled { get; set; }
    LEDSettingsGlobal PerDeviceGlobalLedSettings { get; set; }

    event EventHandler OnLEDSettingsChanged;
    event EventHandler OnHidePhysicalController;

    #endregion TrayOnlyMode only

    Task Save();

    void Load();
}
