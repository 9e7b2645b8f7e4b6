/*
 * Static helpers for controller handling: mapping between trackpad directions and paddle buttons,
 * MAC and Bluetooth address conversion, predicates over physical device types and vendor/product
 * ids, and keyboard scan-code filters. Several methods share per-controller registry state under
 * Controllers\{id}. SaveEngineControllerToRegistry writes presence flags and guids there, and
 * IsEnginePeripheralsShouldBeComposited generates the keyboard and mouse ids.
 * GetInternalIdsForEngineController and GetEngineControllerIdByInternalId read those ids back, the
 * latter caching reverse lookups in a static dictionary. TryRunEngine launches the engine
 * executable from the application base directory unless a named mutex shows an instance already
 * exists. Many methods catch exceptions and return a neutral value such as 0, false, an empty list
 * or an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using JalraLia.NET.Common.Utils.ExtensionMethods;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using Microsoft.Win32;
using System.Reflection;
using System.Diagnostics;
using System.Threading;
using reWASDCommon.Infrastructure.Enums;
using System.IO;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Security.AccessControl;
using reWASDCommon.Infrastructure;
using BelsaZo;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.Utils
{
    public static class UtilsCommon
    {
        /// <summary>
        /// Compared against the HResult of an exception thrown while starting the engine process; a
        /// match shows the localized error box before TryRunEngine returns false.
        /// </summary>
        private const int ACCESS_DENIED_CODE = -2147467259;

        /// <summary>
        /// Reverse-lookup cache from an internal keyboard/mouse id to the registry subkey id it
        /// belongs to. Only GetEngineControllerIdByInternalId reads or writes it, and it stores
        /// successful lookups only, so a miss rescans the registry on every call.
        /// </summary>
        private static Dictionary<ulong, ulong> EngineIdByInternalIdDictionary = new Dictionary<ulong, ulong>();

        /// <summary>
        /// Maps the four trackpad directions to the four paddles and passes every other button
        /// through unchanged; ConvertPaddleToTrackPadDirection is its exact inverse, so a round
        /// trip returns the original button.
        /// </summary>
        public static GamepadButton ConvertTrackPadDirectionToPaddle(GamepadButton gamepadButton)
        {
            switch (gamepadButton)
            {
                case GamepadButton.BTN_TRACKPAD_1_UP:
                    return GamepadButton.BTN_LEFT_UPPER_PADDLE;
                case GamepadButton.BTN_TRACKPAD_1_LEFT:
                    return GamepadButton.BTN_LEFT_LOWER_PADDLE;
                case GamepadButton.BTN_TRACKPAD_1_RIGHT:
                    return GamepadButton.BTN_RIGHT_UPPER_PADDLE;
                case GamepadButton.BTN_TRACKPAD_1_DOWN:
                    return GamepadButton.BTN_RIGHT_LOWER_PADDLE;
            }

            return gamepadButton;
        }

        /// <summary>
        /// Inverse of ConvertTrackPadDirectionToPaddle, e.g. the left upper paddle becomes
        /// trackpad-1 up; non-paddle buttons come back unchanged.
        /// </summary>
        public static GamepadButton ConvertPaddleToTrackPadDirection(GamepadButton gamepadButton)
        {
            switch (gamepadButton)
            {
                case GamepadButton.BTN_LEFT_UPPER_PADDLE:
                    return GamepadButton.BTN_TRACKPAD_1_UP;
                case GamepadButton.BTN_LEFT_LOWER_PADDLE:
                    return GamepadButton.BTN_TRACKPAD_1_LEFT;
                case GamepadButton.BTN_RIGHT_UPPER_PADDLE:
                    return GamepadButton.BTN_TRACKPAD_1_RIGHT;
                case GamepadButton.BTN_RIGHT_LOWER_PADDLE:
                    return GamepadButton.BTN_TRACKPAD_1_DOWN;
            }

            return gamepadButton;
        }

        /// <summary>
        /// Packs six bytes into the low 48 bits with a1 most significant, e.g. 01,02,03,04,05,06
        /// gives 0x010203040506; the top 16 bits stay zero.
        /// </summary>
        public static ulong BuildBluetoothAddress(byte a1, byte a2, byte a3, byte a4, byte a5, byte a6)
        {
            return ((ulong)a1 << 5 * 8) |
                    ((ulong)a2 << 4 * 8) |
                    ((ulong)a3 << 3 * 8) |
                    ((ulong)a4 << 2 * 8) |
                    ((ulong)a5 << 1 * 8) |
                    (a6);
        }
        /// <summary>
        /// Accepts either 12 bare hex digits or 17 characters of six hex pairs joined by ':' or
        /// '-'; each separator is matched on its own, so mixed separators also pass. Null, empty
        /// and any other length are rejected before a regex is built.
        /// </summary>
        public static bool IsValidMacAddress(string macAddress)
        {
            if (string.IsNullOrEmpty(macAddress) || macAddress.Length != 12 && macAddress.Length != 17)
                return false;

            if (macAddress.Length == 12)
            {
                Regex isMacAddressRegex = new Regex("^[0-9a-fA-F]{12}$");
                return isMacAddressRegex.IsMatch(macAddress);
            }
            else
            {
                Regex isMacAddressRegex = new Regex("^([0-9a-fA-F]{2}[:-]){5}([0-9a-fA-F]{2})$");
                return isMacAddressRegex.IsMatch(macAddress);
            }
        }
        /// <summary>
        /// BitConverter yields little-endian bytes, so they are reversed to put the most
        /// significant byte first, and the first two of the eight bytes are then cut off. With the
        /// default ":" separator, 0x0000AABBCCDDEEFF becomes "00:00:AA:BB:CC:DD:EE:FF" and
        /// Substring(6) leaves "AA:BB:CC:DD:EE:FF".
        /// </summary>
        public static string MacAddressToString(this ulong macAddress, string separator = ":")
        {
            return string.Join(separator, Enumerable.Reverse(BitConverter.GetBytes(macAddress)).Select(b => b.ToString("X2"))).Substring(6);
        }

        /// <summary>
        /// Strips ':' and '-' separators and parses the rest as base-16, so "AA:BB:CC:DD:EE:FF"
        /// gives 0xAABBCCDDEEFF. Any failure, including null input or non-hex text, is swallowed
        /// and returns 0.
        /// </summary>
        public static ulong MacAddressToUlong(this string macAddress)
        {
            ulong value = 0;
            try
            {
                value = Convert.ToUInt64(macAddress.Replace(":", "").Replace("-", "").Trim(), 16);
            }
            catch
            {
            }

            return value;
        }

        public static long GetCalibrationData(string controllerID, string variableConstantName)
        {
            // Reads one named value from the controller's Calibration subkey, passing 0 as the
            // default to RegistryHelper.
            return RegistryHelper.GetValue($"Calibration\\{controllerID}", variableConstantName, 0, false);
        }

        /// <summary>
        /// Writes presence flags and guids for a controller under Controllers\{id}. A zero id or a
        /// null list writes nothing. Exceptions are swallowed, so a failure midway leaves the
        /// values already written in place.
        /// </summary>
        public static void SaveEngineControllerToRegistry(ulong id, List<EngineControllerType> controllerTypes)
        {
            if (id == 0 || controllerTypes == null)
                return;

            try
            {
                bool gamepadPresent = controllerTypes.Any(x => x.IsGamepad());
                if (gamepadPresent)
                {
                    // Find takes the first gamepad type in list order, and the Any check above
                    // guarantees one exists.
                    var gamepadType = controllerTypes.Find(x => x.IsGamepad());

                    //save GP type (can be xbox, ps4 ls)
                    RegistryHelper.SetValue($"Controllers\\{id.ToString()}", "EngineControllerType", (int)gamepadType);
                    // EngineGamepadPresent is always written, as 1 or 0, so a stale flag from an
                    // earlier call is overwritten.
                    RegistryHelper.SetValue($"Controllers\\{id.ToString()}", "EngineGamepadPresent", 1);
                }
                else
                {
                    RegistryHelper.SetValue($"Controllers\\{id.ToString()}", "EngineGamepadPresent", 0);
                }

                RegistryHelper.SetValue($"Controllers\\{id.ToString()}", "EngineKeyboardPresent", controllerTypes.Any(x => x.IsKeyboard()) ? 1 : 0);
                // The mouse presence flag uses IsAnyMouse, while guid creation below checks
                // IsMouse and IsMouseTouchpad separately.
                RegistryHelper.SetValue($"Controllers\\{id.ToString()}", "EngineMousePresent", controllerTypes.Any(x => x.IsAnyMouse()) ? 1 : 0);

                if (controllerTypes.Any(x => x.IsGamepad()))
                {
                    // Unlike the keyboard and mouse guids, the gamepad guid is regenerated on
                    // every call, without checking whether one exists.
                    RegistryHelper.SetString($"Controllers\\{id.ToString()}", "EngineGamepadGuid", Guid.NewGuid().ToString());
                }

                if (controllerTypes.Any(x => x.IsKeyboard()))
                {
                    // The keyboard guid is created only once and then kept across calls.
                    if (!RegistryHelper.ValueExists($"Controllers\\{id.ToString()}", "EngineKeyboardGuid"))
                    {
                        RegistryHelper.SetString($"Controllers\\{id.ToString()}", "EngineKeyboardGuid", Guid.NewGuid().ToString());
                    }
                }

                if (controllerTypes.Any(x => x.IsMouse()))
                {
                    if (!RegistryHelper.ValueExists($"Controllers\\{id.ToString()}", "EngineMouseGuid"))
                    {
                        RegistryHelper.SetString($"Controllers\\{id.ToString()}", "EngineMouseGuid", Guid.NewGuid().ToString());
                    }
                }

                // Runs after the gamepad branch, so when both a gamepad and a mouse touchpad are
                // listed, EngineControllerType ends up holding the touchpad type.
                if (controllerTypes.Any(x => x.IsMouseTouchpad()))
                {
                    var mouseTouchpadType = controllerTypes.Find(x => x.IsMouseTouchpad());
                    RegistryHelper.SetValue($"Controllers\\{id.ToString()}", "EngineControllerType", (int)mouseTouchpadType);

                    // Shares EngineMouseGuid with the plain-mouse branch, so whichever branch runs
                    // first creates it and the other leaves it alone.
                    if (!RegistryHelper.ValueExists($"Controllers\\{id.ToString()}", "EngineMouseGuid"))
                    {
                        RegistryHelper.SetString($"Controllers\\{id.ToString()}", "EngineMouseGuid", Guid.NewGuid().ToString());
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Returns true only when both a keyboard and a mouse are listed and neither
        /// EngineKeyboardId nor EngineMouseId exists yet. In that case both ids are freshly
        /// generated, stored as decimal strings and returned in the out list, keyboard first. If
        /// either id already exists, or an exception occurs, the list stays short of two entries
        /// and the result is false.
        /// </summary>
        public static bool IsEnginePeripheralsShouldBeComposited(ulong id, List<EngineControllerType> controllerTypes, out List<Tuple<ulong, ControllerTypeEnum>> peripheralsToComposite)
        {
            peripheralsToComposite = new List<Tuple<ulong, ControllerTypeEnum>>();

            bool keyboardPresent = controllerTypes.Any(x => x.IsKeyboard());
            bool mousePresent = controllerTypes.Any(x => x.IsMouse());
            //if only keyboard present - no need for any hacks, HidGameMap treat keyboard as device
            if (!keyboardPresent || !mousePresent)
                return false;

            try
            {
                bool keyboardIdExist = RegistryHelper.ValueExists($"Controllers\\{id.ToString()}", "EngineKeyboardId");
                bool mouseIdExist = RegistryHelper.ValueExists($"Controllers\\{id.ToString()}", "EngineMouseId");

                // Ids are generated only when both are missing; if just one exists, neither is
                // created.
                if (!keyboardIdExist && !mouseIdExist)
                {
                    ulong keyboardId = XBUtils.RNGRandomULong();
                    Tracer.TraceWrite($"IsEnginePeripheralsShouldBeComposited: generate new EngineKeyboardId {keyboardId}");

                    RegistryHelper.SetString($"Controllers\\{id.ToString()}", "EngineKeyboardId", keyboardId.ToString());

                    ulong mouseId = XBUtils.RNGRandomULong();
                    Tracer.TraceWrite($"IsEnginePeripheralsShouldBeComposited: generate new EngineMouseId {mouseId}");

                    RegistryHelper.SetString($"Controllers\\{id.ToString()}", "EngineMouseId", mouseId.ToString());

                    peripheralsToComposite.Add(new Tuple<ulong, ControllerTypeEnum>(keyboardId, ControllerTypeEnum.EngineController_Keyboard));
                    peripheralsToComposite.Add(new Tuple<ulong, ControllerTypeEnum>(mouseId, ControllerTypeEnum.EngineController_Mouse));
                }

            }
            catch (Exception)
            { }

            return peripheralsToComposite.Count > 1;
        }

        /// <summary>
        /// Returns the stored keyboard id and then the mouse id as strings, skipping any that are
        /// missing or empty, so the list holds zero, one or two entries.
        /// </summary>
        public static List<string> GetInternalIdsForEngineController(string id)
        {
            List<string> ids = new List<string>();

            try
            {
                var keyboard = RegistryHelper.GetString($"Controllers\\{id}", "EngineKeyboardId", "", false);
                if (!string.IsNullOrEmpty(keyboard))
                    ids.Add(keyboard);

                var mouse = RegistryHelper.GetString($"Controllers\\{id}", "EngineMouseId", "", false);
                if (!string.IsNullOrEmpty(mouse))
                    ids.Add(mouse);
            }
            catch (Exception)
            { }

            return ids;
        }

        /// <summary>
        /// Finds the Controllers subkey whose stored keyboard id (deviceType 0x0FFFFFFD) or mouse
        /// id (deviceType 0x0FFFFFFE) equals controllerID, and returns that subkey name as a
        /// number. A hit is cached. With no match, or on any exception, the result is 0.
        /// </summary>
        public static ulong GetEngineControllerIdByInternalId(uint deviceType, ulong controllerID)
        {
            try
            {
                if (EngineIdByInternalIdDictionary.TryGetValue(controllerID, out ulong value))
                {
                    return value;
                }
                else
                {
                    var registrySubkeys = RegistryHelper.GetRegistrySubKeys("Controllers");
                    foreach (var subkey in registrySubkeys)
                    {
                        ulong id = 0;

                        if (deviceType == 0x0FFFFFFD)
                        {
                            // A missing value reads as "0", which leaves id at 0 for this subkey.
                            var controllerId = Convert.ToUInt64(RegistryHelper.GetString($"Controllers\\{subkey}", "EngineKeyboardId", "0", false));
                            if (controllerId != 0)
                                id = controllerId;
                        }

                        if (deviceType == 0x0FFFFFFE)
                        {
                            var controllerId = Convert.ToUInt64(RegistryHelper.GetString($"Controllers\\{subkey}", "EngineMouseId", "0", false));
                            if (controllerId != 0)
                                id = controllerId;
                        }

                        if (id == controllerID)
                        {
                            // The subkey name must be numeric. Otherwise Convert throws, the catch
                            // below ends the whole scan and 0 is returned.
                            var idUlong = Convert.ToUInt64(subkey);
                            EngineIdByInternalIdDictionary[controllerID] = idUlong;

                            return idUlong;
                        }
                    }
                }
            }
            catch (Exception)
            { }

            return 0;
        }

        /// <summary>
        /// Returns the current Windows user's SID string with '{', '}' and '-' removed, or
        /// "Anonymous" when the identity has no user SID.
        /// </summary>
        public static string GetCurrentUserStringId()
        {
            string result = "Anonymous";
            var winIdentity = WindowsIdentity.GetCurrent();
            var userId = winIdentity.User;
            bool isAdmin = new WindowsPrincipal(winIdentity).IsInRole(WindowsBuiltInRole.Administrator);
            if (userId != null)
            {
                result = userId.ToString().RemoveCharacters('{', '}', '-');
            }
            return result;
        }

        /// <summary>
        /// Reads an embedded resource of the executing assembly as text. A missing resource, or an
        /// exception during lookup, gives an empty string.
        /// </summary>
        public static string GetDefaultConfig(string manifestFileName = "reWASDCommon.Profiles.Default.rewasd")
        {
            var assembly = Assembly.GetExecutingAssembly();

            Stream? stream = null;

            try
            {
                stream = assembly.GetManifestResourceStream(manifestFileName);
            }
            catch (Exception)
            { }

            if (stream == null)
                return "";

            return new StreamReader(stream).ReadToEnd();
        }

        /// <summary>
        /// Returns true without launching when the named mutex already exists, or when creating it
        /// throws. Otherwise it closes the mutex it just created and starts the engine executable.
        /// </summary>
        public static async Task<bool> TryRunEngine(bool waitForInited = true)
        {
            Mutex m;
            bool createdNew = false;
            try
            {
                m = new Mutex(true, "Local\\{87C5FA79-B4CB-429F-836B-1515F4C93438}", out createdNew);
            }
            catch (Exception)
            {
                Tracer.TraceWrite($"TryRunEngine engine exist");
                return true;
            }
            // createdNew being false means another holder of this name exists, which is treated as
            // the engine already running.
            if (!createdNew)
            {
                Tracer.TraceWrite($"TryRunEngine engine exist");
                return true;
            }
            m.Close();

            string enginePath = "";
            try
            {
                enginePath = AppDomain.CurrentDomain.BaseDirectory;
            }
            catch (Exception)
            { }

            // Falls back to the bare file name, resolved by the process start rules, when the base
            // directory is unavailable.
            string enginePathWithFilename = string.IsNullOrWhiteSpace(enginePath) ? "reWASDEngine.exe" : enginePath + "\\reWASDEngine.exe";

            Tracer.TraceWrite($"Engine path: {enginePathWithFilename}");

            bool runSucceded = false;

            Process process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = enginePathWithFilename
                }
            };

            try
            {
                process.Start();

                // Polls StartTime, which throws until the process has actually started, up to 100
                // times with 100 ms blocking sleeps, so it waits at most about 10 seconds. The
                // break keeps a positive count, which runSucceded relies on.
                int attemtsCount = 100;
                while (attemtsCount > 0)
                {
                    try
                    {
                        var startTime = process.StartTime;
                        break;
                    }
                    catch (Exception)
                    { }

                    Thread.Sleep(100);
                    attemtsCount--;
                }

                runSucceded = attemtsCount > 0;
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, "TryRunEngine");

                // Only this HResult shows the localized error box; every other start failure is
                // only traced, and both cases return false.
                if (ex.HResult == ACCESS_DENIED_CODE)
                {
                    DTMessageBox.Show(DTLocalization.GetString(12411), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }

                return false;
            }

            // The extra 2 seconds applies only after a successful start and only when the caller
            // asks to wait.
            if (runSucceded && waitForInited)
            {
                await Task.Delay(2000);
            }

            return runSucceded;
        }

        /// <summary>
        /// Collects entries that are shadowed by a gamepad in the same container. Those are type
        /// 0x80000002 entries whose container also holds a type that converts to a gamepad with a
        /// built-in keypad, and type 0x80000001 entries whose container holds a gamepad with a
        /// built-in mouse. A null or empty input gives an empty list.
        /// </summary>
        public static List<REWASD_CONTROLLER_INFO> GetHiddenControllers(List<REWASD_CONTROLLER_INFO> fullControllersList)
        {
            var hiddenControllers = new List<REWASD_CONTROLLER_INFO>();
            if (fullControllersList?.Count > 0)
            {
                for (int i = 0; i < fullControllersList.Count; i++)
                {
                    if (fullControllersList[i].Type == 0x80000002)
                    {
                        // The scan covers the whole list, including the current entry itself,
                        // matching on ContainerId equality.
                        if (fullControllersList.Any(x =>
                            x.ContainerId.Equals(fullControllersList[i].ContainerId) &&
                            ControllerTypeEnum.Unknown.ConvertPhysicalTypeToEnum(x.Type, x.Id).IsGamepadWithBuiltInAnyKeypad()
                        ))
                        {
                            hiddenControllers.Add(fullControllersList[i]);
                        }
                    }

                    if (fullControllersList[i].Type == 0x80000001)
                    {
                        if (fullControllersList.Any(x =>
                            x.ContainerId.Equals(fullControllersList[i].ContainerId) &&
                            ControllerTypeEnum.Unknown.ConvertPhysicalTypeToEnum(x.Type, x.Id).IsGamepadWithBuiltInMouse()
                        ))
                        {
                            hiddenControllers.Add(fullControllersList[i]);
                        }
                    }
                }
            }

            return hiddenControllers;
        }

        /// <summary>
        /// Drops ids whose id and converted physical type match a hidden controller. The input
        /// array is returned as is when there is nothing to hide or when the two arrays differ in
        /// length. Otherwise the result always has 15 slots: kept ids fill it in order, unused
        /// slots stay 0 and anything past 15 kept ids is dropped. For example, ids [A,B,C] with B
        /// hidden give [A,C,0,…,0].
        /// </summary>
        public static ulong[] FilterControllersIdsWithHiddenControllers(ulong[] controllerIds, ControllerTypeEnum[] controllerTypes, List<REWASD_CONTROLLER_INFO> hiddenControllers)
        {
            if (hiddenControllers == null || hiddenControllers.Count == 0 || controllerIds.Length != controllerTypes.Length)
                return controllerIds;

            ulong[] result = new ulong[15];
            int result_i = 0;
            for (int i = 0; i < controllerIds.Length; ++i)
            {
                if (!hiddenControllers.Exists(x => x.Id == controllerIds[i] && x.Type == controllerTypes[i].ConvertEnumToPhysicalType()))
                {
                    if (result_i >= 15)
                        break;

                    result[result_i] = controllerIds[i];
                    ++result_i;
                }
            }

            return result;
        }

        /// <summary>
        /// Element-wise equality. Either array being null gives false, even when both are null, and
        /// two empty arrays give true.
        /// </summary>
        public static bool CompareTwoByteArrays(byte[] a1, byte[] a2)
        {
            if (a1 == null || a2 == null)
                return false;

            if (a1.Length != a2.Length)
                return false;

            var f = a1.Where((t, i) => t != a2[i]);

            return !f.Any();
        }

        public static bool IsAmiiboValidSize(long amiiboSize)
        {
            // Accepts exactly these three byte sizes; any other length is rejected.
            return (amiiboSize == 532 || amiiboSize == 540 || amiiboSize == 572);
        }

        /// <summary>
        /// Common shifts get a localized format string filled with the shift index; every other
        /// shift type uses its enum description and ignores the index.
        /// </summary>
        public static string GetDefaultShiftDescription(ShiftType shiftType, int shiftIndex)
        {
            return shiftType switch
            {
                ShiftType.Common => string.Format(DTLocalization.GetString(12474), shiftIndex),
                _ => shiftType.GetDescription(),
            };
        }

        /// <summary>
        /// Pure equality test against a fixed set of physical type codes; no range is implied
        /// between them.
        /// </summary>
        public static bool IsExclusiveCaptureControllerPhysicalType(uint physicalType)
        {
            return physicalType == 0x8C || physicalType == 0x8D
                || physicalType == 0x64 || physicalType == 0x65 || physicalType == 0x66
                || physicalType == 0x50 || physicalType == 0x51 || physicalType == 0x52 || physicalType == 0x53
                || physicalType == 0x54 || physicalType == 0x55;
        }

        public static bool IsHiddenAppliedConfigControllerPhysicalType(uint physicalType)
        {
            // Tests the same two codes as IsAnyEnginePeripheral.
            return physicalType == 0x0FFFFFFD || physicalType == 0x0FFFFFFE;
        }

        public static bool IsPeripheral(uint physicalType)
        {
            // Covers 0x80000000 through 0x80000003 plus the two engine peripheral codes, but not
            // the touchpad or touchscreen codes tested below.
            return physicalType == 0x80000000 || physicalType == 0x80000001 || physicalType == 0x80000002 || physicalType == 0x80000003 ||
                   physicalType == 0x0FFFFFFD || physicalType == 0x0FFFFFFE;
        }

        public static bool IsTouchpadOrTouchscreen(uint physicalType)
        {
            return IsTouchpad(physicalType) || IsTouchscreen(physicalType);
        }

        public static bool IsTouchpad(uint physicalType)
        {
            return physicalType == 0x80000004;
        }

        public static bool IsTouchscreen(uint physicalType)
        {
            return physicalType == 0x80000005;
        }

        public static bool IsAnyEngineController(uint physicalType)
        {
            // The two engine peripheral codes plus 0x0FFFFFFF.
            return physicalType == 0x0FFFFFFD || physicalType == 0x0FFFFFFE || physicalType == 0x0FFFFFFF;
        }

        public static bool IsAnyEnginePeripheral(uint physicalType)
        {
            return physicalType == 0x0FFFFFFD || physicalType == 0x0FFFFFFE;
        }

        /// <summary>
        /// Reads a value from the driver service's Parameters key under HKLM. A missing key, a
        /// missing value or a value that cannot be cast to int all leave the default of 1. The
        /// result is true only for exactly 1, so 0 or 2 both give false.
        /// </summary>
        public static bool GetDriverValue(string valueName)
        {
            var key = Registry.LocalMachine.OpenSubKey($"SYSTEM\\CurrentControlSet\\Services\\hidgamemap\\Parameters");
            var res = 1;
            if (key != null)
            {
                try
                {
                    res = (int)key.GetValue(valueName, 1);
                }
                catch
                { }
                key.Close();
            }
            return res == 1 ? true : false;
        }

        public static bool GetVirtualUsbHubEnabledOption()
        {
            return GetDriverValue("VirtualUsbHubEnabled");
        }

        /// <summary>
        /// Checks run in order and the first match rejects. Any code from 1 to 0xED not listed here
        /// is accepted, e.g. 0x1E returns true while 0x60 or 0xEE return false.
        /// </summary>
        public static bool IsKeyboardScanCodeValid(int scanCode)
        {
            //Pause control keyCode
            if (scanCode >= 0xEE)
                return false;
            //special code, means no key released in change balance
            if (scanCode == 0)
                return false;

            //unused numlock keyCode
            if (scanCode == 0x60)
                return false;
            //unused capslock keyCode
            if (scanCode == 0x61)
                return false;
            //unused scrolllock keyCode
            if (scanCode == 0x71)
                return false;
            //unused f13-f16 keyCodes
            if (scanCode == 0x72 || scanCode == 0x7A || scanCode == 0x7C)
                return false;
            //unused garbage keyCode without any action
            if (scanCode == 0x7F || scanCode == 0x80)
                return false;
            //imaginary keycodes without any action
            if (scanCode == 0xE0 || scanCode == 0xE1)
                return false;

            return true;
        }

        /// <summary>
        /// Accepts only codes that pass the general scan-code check and are not one of the seven
        /// codes listed below.
        /// </summary>
        public static bool IsKeyboardUnmapValid(int scanCode)
        {
            if (!IsKeyboardScanCodeValid(scanCode))
                return false;
            //"unmap" keycodes, already unmaped on emulation level
            //ENTER, RightShift, LeftShift, LeftShift _, RightShift _, Delete _, RightEnter _, Insert _
            if (scanCode == 0x1c || scanCode == 0x9D || scanCode == 0xAA || scanCode == 0xB6 || scanCode == 0xB8 || scanCode == 0xCF || scanCode == 0xD3)
                return false;

            return true;
        }

        /// <summary>
        /// All vendor/product checks below are plain equality tests on fixed id pairs; they read no
        /// device state.
        /// </summary>
        public static bool IsVidPidXboxElite(ushort vendorId, ushort productId)
        {
            return vendorId == 0x045E && productId == 0x02E3;
        }

        public static bool IsVidPidXboxElite2Bluetooth(ushort vendorId, ushort productId)
        {
            return vendorId == 0x045E && productId == 0x0B05;
        }

        public static bool IsVidPidXboxAdaptiveBluetooth(ushort vendorId, ushort productId)
        {
            return vendorId == 0x045E && productId == 0x0B0C;
        }

        public static bool IsVidPidXboxOne(ushort vendorId, ushort productId)
        {
            return vendorId == 0x045E && (
                productId == 0x02D1 || productId == 0x02D2 || productId == 0x02DD || productId == 0x02E0 || productId == 0x02EA || productId == 0x02FD || productId == 0x0B02 || productId == 0x0B06);
        }

        public static bool IsVidPidXbox360(ushort vendorId, ushort productId)
        {
            return vendorId == 0x045E && (
                productId == 0x028E || productId == 0x02A1 || productId == 0x02A2 || productId == 0x0719);
        }

        public static bool IsVidPidSonyDualshock3(ushort vendorId, ushort productId)
        {
            return vendorId == 0x054C && productId == 0x0268;
        }

        /// <summary>
        /// Product 0x0BA0 is also the single id checked by the wireless-adapter method below, so
        /// any device that passes that check passes this one too.
        /// </summary>
        public static bool IsVidPidSonyDualshock4(ushort vendorId, ushort productId)
        {
            return vendorId == 0x054C && (
                productId == 0x0BA0 || productId == 0x05C4 || productId == 0x05C5 || productId == 0x09CC);
        }

        public static bool IsVidPidSonyDualSense(ushort vendorId, ushort productId)
        {
            return vendorId == 0x054C && productId == 0x0CE6;
        }

        public static bool IsVidPidSonyDualSenseEdge(ushort vendorId, ushort productId)
        {
            return vendorId == 0x054C && productId == 0x0DF2;
        }

        public static bool IsVidPidSonyDualshock4WirelessAdapter(ushort vendorId, ushort productId)
        {
            return vendorId == 0x054C && productId == 0x0BA0;
        }

        public static bool IsVidPidSonyDualshock3Adapter(ushort vendorId, ushort productId)
        {
            return vendorId == 0x0079 && productId == 0x1801;
        }

        public static bool IsVidPidSonyPs3Navigation(ushort vendorId,ushort productId)
        {
            return vendorId == 0x054C && productId == 0x042F;
        }

        public static bool IsVidPidNintendoSwitchPro(ushort vendorId, ushort productId)
        {
            return vendorId == 0x057E && productId == 0x2009;
        }

        public static bool IsVidPidNintendoSwitchWired(ushort vendorId, ushort productId)
        {
            // Accepts either of two distinct vendor/product pairs.
            return (vendorId == 0x0F0D && productId == 0x00C1) || (vendorId == 0x20D6 && productId == 0xA711);
        }

        public static bool IsVidPidNintendoSwitchJoyConChargingGrip(ushort vendorId, ushort productId)
        {
            return vendorId == 0x057E && productId == 0x200E;
        }

        public static bool IsVidPidNintendoSwitchJoyConL(ushort vendorId, ushort productId)
        {
            return vendorId == 0x057E && productId == 0x2006;
        }

        public static bool IsVidPidNintendoSwitchJoyConR(ushort vendorId, ushort productId)
        {
            return vendorId == 0x057E && productId == 0x2007;
        }

        public static bool IsVidPidGoogleStadia(ushort vendorId, ushort productId)
        {
            return vendorId == 0x18D1 && productId == 0x9400;
        }

        public static bool IsVidPidLogitechDirectInput(ushort vendorId, ushort productId)
        {
            return vendorId == 0x046D && (
                productId == 0xC216 ||
                productId == 0xC218 ||
                productId == 0xC219);
        }

        public static bool IsVidPidLogitechXinput(ushort vendorId, ushort productId)
        {
            return vendorId == 0x046D && (
                productId == 0xC21D ||
                productId == 0xC21E ||
                productId == 0xC21F);
        }

        public static bool IsVidPidPowerAMOGAXP5AP(ushort vendorId, ushort productId)
        {
            return vendorId == 0x24C6 && (
                productId == 0x891A ||
                productId == 0x891B ||
                productId == 0x891D);
        }

        public static bool IsVidPidRazerWolverine2(ushort vendorId, ushort productId)
        {
            return vendorId == 0x1532 && (
                productId == 0x0A29 ||
                productId == 0x0A2e);
        }

        public static bool IsVidPidSteam(ushort vendorId, ushort productId)
        {
            return vendorId == 0x28de && (
                productId == 0x1102 ||
                productId == 0x1105 ||
                productId == 0x1106 ||
                productId == 0x1142);
        }

        public static bool IsVidPidGameCubeMayflash(ushort vendorId, ushort productId)
        {
            return vendorId == 0x0079 && (
                productId == 0x1843 ||
                productId == 0x1844 ||
                productId == 0x1846);
        }

        public static bool IsVidRazer(ushort vendorId)
        {
            return vendorId == 0x1532;
        }

        public static bool IsVidPidNvidiaShield2015(ushort vendorId, ushort productId)
        {
            return vendorId == 0x0955 && productId == 0x7210;
        }

        public static bool IsVidPidNvidiaShield2017(ushort vendorId, ushort productId)
        {
            return vendorId == 0x0955 && productId == 0x7214;
        }

        public static bool IsVidPidGameSirG7(ushort vendorId, ushort productId)
        {
            return vendorId == 0x3537 && productId == 0x1001;
        }

        public static bool IsVidPidHoriMiniDualshock4(ushort vendorId, ushort productId)
        {
            return vendorId == 0x0f0d && productId == 0x00EE;
        }

        public static bool IsVidPidHoriFightingCommanderOctaSonySvgPS5(ushort vendorId, ushort productId)
        {
            return vendorId == 0x0f0d && productId == 0x0163;
        }

        public static bool IsVidPidHoriFightingCommanderOctaSonySvgPS4(ushort vendorId, ushort productId)
        {
            return vendorId == 0x0f0d && productId == 0x0162;
        }

        public static bool IsVidPidHoriFightingCommanderOctaSonySvgPC(ushort vendorId, ushort productId)
        {
            return vendorId == 0x0f0d && productId == 0x0164;
        }

        public static bool IsVidPidHoriFightingCommanderOctaXboxSvg(ushort vendorId, ushort productId)
        {
            return vendorId == 0x0f0d && productId == 0x0150;
        }

        /// <summary>
        /// Trims first, then rejects an empty result or a path starting with '.' or '\'. So "
        /// .\cfg" becomes ".\cfg" and fails, while "C:\cfg" passes.
        /// </summary>
        public static bool IsPathCorrect(string path)
        {
            path = path.Trim();
            if (string.IsNullOrEmpty(path) || path.Substring(0, 1) == "." || path.Substring(0, 1) == "\\")
                return false;

            return true;
        }
    }
}
