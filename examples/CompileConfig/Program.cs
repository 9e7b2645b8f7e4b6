/*
 * Builds one Xbox One gamepad entry and a blank driver profile, then hands both to MacroCompiler
 * along with the config path from the command line, compiling into slot 1. It then prints the
 * success flag, status, feature needs and macro counts the call reported. A WPF Application is
 * created before compiling and shut down at the end. CallerSettings supplies the user settings
 * service from in-memory defaults and never saves or loads them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using BelsaZo;
using DTOverlay;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.LED.Settings;
using reWASDCommon.MacroCompilers;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Services.Interfaces;

namespace CompileConfig
{
    /// <summary>
    /// Compiles a config file into slot 1's driver profile for one connected gamepad and prints
    /// what came back; the compiler reads the file itself.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// WPF's Application needs a single-threaded apartment thread, so Main runs on one.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: CompileConfig <config.rewasd>");
                // Exit code 2 marks wrong usage, 1 a failed compile and 0 success, as the last
                // line of Main returns.
                return 2;
            }

            // The key mappings look up their drawings in the application's resources.
            var application = new Application();

            // The controllers connected now, as the caller's device list gives them: one Xbox One pad.
            var controllerInfos = new[]
            {
                new ControllerProfileInfoCollection
                {
                    ControllerFamily = ControllerFamily.Gamepad,
                    ControllerProfileInfos = new[] { new ControllerProfileInfo { Id = 1, ControllerType = ControllerTypeEnum.XboxOne } },
                },
            };

            // The compiler writes into this profile by ref, so it starts blank with every array
            // already at its driver length.
            var profile = REWASD_CONTROLLER_PROFILE.CreateBlankInstance();
            // Passed by ref, so the call may change it; the program does not read it afterwards.
            uint macroCounter = 0;
            // Passed by ref, and whatever text comes back is printed after the radial menu flag.
            string needFeatureInfo = "";
            // Both warning flags start true and go by ref to the compiler; their values afterwards
            // are not read here.
            bool skipSteamWarning = true;
            bool skipSteamBsodWarning = true;
            // Every out value printed below comes from this call; a new LicenseData and a new
            // CallerSettings are the only license and settings it is given.
            bool compiled = MacroCompiler.CompileConfigToControllerProfileSlot(ref profile, ref macroCounter, Slot.Slot1, args[0],
                out bool needMacro, out bool needAdvancedMapping, out bool needRapidFire, out bool needMobileController,
                out bool needRadialMenu, ref needFeatureInfo, out uint totalMacroSizeError, out List<byte[]> slotMacros, 0,
                new LicenseData(), out bool shouldCancel, out bool shouldReload, out ApplyResultStatus status,
                new CallerSettings(), ref skipSteamWarning, ref skipSteamBsodWarning, controllerInfos: controllerInfos,
                showGuiMessages: false);

            // The compiled flag also decides the exit code returned at the end.
            Console.WriteLine($"compiled: {compiled}, status: {status}");
            Console.WriteLine($"needs macro: {needMacro}, advanced mapping: {needAdvancedMapping}, rapid fire: {needRapidFire}, " +
                $"mobile controller: {needMobileController}, radial menu: {needRadialMenu} {needFeatureInfo}");
            // slotMacros may come back null, which prints as 0 macros; NumMacroButtons is read
            // from the profile the call filled.
            Console.WriteLine($"buttons: {profile.NumMacroButtons}, macros: {slotMacros?.Count ?? 0}, macro size error: {totalMacroSizeError}");
            // Shuts down the Application created at the start before the exit code is returned.
            application.Shutdown();
            return compiled ? 0 : 1;
        }

        /// <summary>
        /// The caller's user settings, with the program's defaults.
        /// </summary>
        private class CallerSettings : IUserSettingsService
        {
            /// <summary>
            /// The folder paths start empty rather than null.
            /// </summary>
            public string ScreenshotsFolderPath { get; set; } = "";
            public string ConfigsFolderPath { get; set; } = "";
            public string PresetsFolderPath { get; set; } = "";
            public bool SendRumbleToGamepad { get; set; }
            public bool TurnOffControllerOption { get; set; }
            public int TurnOffControllerTimeout { get; set; }
            public bool ExternalDeviceOverwritePrevConfig { get; set; }
            public bool IsHidePhysicalController { get; set; }
            public bool IsHidePhysicalXboxOneOrEliteController { get; set; }
            public bool EmulateLizardConfigForSteam { get; set; }
            public bool EmulateLizardConfigForSteamDeck { get; set; }
            public bool IsOverlayEnable { get; set; }
            public bool IsOverlayShowMappingsEnable { get; set; }
            public bool IsOverlayShowGamepadEnable { get; set; }
            public bool NotHideShift { get; set; }
            public bool ShowShiftIsChangedToggle { get; set; }
            public bool ShowShiftIsChanged { get; set; }
            public bool ShowDirectXOverlay { get; set; }
            public bool ShowMenuOverlay { get; set; }
            public bool RestoreXBOXEliteSlot { get; set; }
            /// <summary>
            /// Get-only with no initializer, so these two always read false.
            /// </summary>
            public bool UsePhysicalUSBHubOption { get; }
            public bool AppleTrackpad2Support { get; }
            public bool HideLockedFeatures { get; set; }
            public bool HideRadialMenuFeatures { get; set; }
            /// <summary>
            /// The three window scales default to 1 and OverlayScale to 100; the other numbers and
            /// flags keep their zero and false defaults.
            /// </summary>
            public double MessagesWidowScale { get; set; } = 1;
            public double GamepadWidowScale { get; set; } = 1;
            public bool ShowControllerOnly { get; set; }
            public double RemapWidowScale { get; set; } = 1;
            public string DirectX_Apps { get; set; } = "";
            public AlignType OverlayMenuAlign { get; set; }
            public bool IsShowOverlayMappings { get; set; }
            public bool IsShowOverlayDescriptions { get; set; }
            public int OverlayScale { get; set; } = 100;
            public string OverlayMenuSelectedMonitor { get; set; } = "";
            public bool IsLedSettingsEnabled { get; set; }
            /// <summary>
            /// No initializer, so it is null unless a caller sets it.
            /// </summary>
            public LEDSettingsGlobal PerDeviceGlobalLedSettings { get; set; }

            public event EventHandler OnLEDSettingsChanged;
            public event EventHandler OnHidePhysicalController;

            /// <summary>
            /// Nothing is written; the returned task is already complete, so awaiting it finishes
            /// at once.
            /// </summary>
            public Task Save()
            {
                return Task.CompletedTask;
            }

            /// <summary>
            /// Nothing is read, so every value keeps what the initializers or a caller gave it.
            /// </summary>
            public void Load()
            {
            }
        }
    }
}
