/*
 * Checks the controller catalogue and the helpers that sort controllers. It covers the per-type
 * button tables, the two-way mapping between ControllerTypeEnum and physical type codes, and
 * family lookup. It also covers vendor/product id checks, physical-code classification,
 * hidden-controller filtering and MAC address conversion. Only the shared-code test writes to the
 * current user's registry, and it deletes its subkey in a finally block so the stored types do not
 * reach other tests.
 */
using System.Collections.Generic;
using BelsaZo;
using JalraLia.NET.Common.Utils;
using Microsoft.Win32;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers;
using reWASDCommon.Infrastructure.SupportedControllers.Base;
using reWASDCommon.Infrastructure.SupportedControllers.interfaces;
using reWASDCommon.Utils;
using XBEliteWPF.Utils.Extensions;
using Xunit;

namespace reWASDCommon.Tests
{
    /// <summary>
    /// The keys of keyboards and mice are built from KeyScanCodeV2, a BaseRewasdMapping with WPF
    /// Drawing and ImageSource fields, so they cannot load under Mono: only their buttons and
    /// kinds are checked here.
    /// </summary>
    public class ControllersTests
    {
        /// <summary>
        /// Indexing the static dictionary throws KeyNotFoundException for a type with no entry, so
        /// a missing catalogue entry fails the test here rather than at a later null.
        /// </summary>
        private static SupportedControllerInfo Info(ControllerTypeEnum type) => ControllersHelper.SupportedControllersDictionary[type];

        [Fact]
        public void ControllersHelperGivesEachControllersButtons()
        {
            // The Elite table has paddles that the XboxOne table lacks, which shows the tables
            // differ per model.
            var elite = (SupportedGamepad)Info(ControllerTypeEnum.XboxElite);
            Assert.Equal("A", elite.Buttons[GamepadButton.BUTTON_1].UiRes.FriendlyName);
            Assert.Equal("LB", elite.Buttons[GamepadButton.BUTTON_5].UiRes.FriendlyName);
            Assert.Contains(GamepadButton.BTN_LEFT_UPPER_PADDLE, elite.Buttons.Keys);
            Assert.Contains(GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_RIGHT, elite.Buttons.Keys);
            Assert.DoesNotContain(GamepadButton.BTN_LEFT_UPPER_PADDLE, ((SupportedGamepad)Info(ControllerTypeEnum.XboxOne)).Buttons.Keys);

            // The Edge BT table has BUTTON_16 and gyro tilt directions, and the plain DualSense BT
            // table lacks BUTTON_16.
            var edge = ((SupportedGamepad)Info(ControllerTypeEnum.SonyDualSenseEdgeBT)).Buttons;
            Assert.Contains(GamepadButton.BUTTON_16, edge.Keys);
            Assert.Contains(GamepadButton.BTN_GYRO_TILT_UP, edge.Keys);
            Assert.DoesNotContain(GamepadButton.BUTTON_16, ((SupportedGamepad)Info(ControllerTypeEnum.SonyDualSenseBT)).Buttons.Keys);

            var sensor = ((SupportedGamepad)Info(ControllerTypeEnum.Sensor)).Buttons;
            // On Sensor, BUTTON_8 is present but its RealButton.Button is null, so code reading
            // that field must handle null for this type.
            Assert.Null(sensor[GamepadButton.BUTTON_8].RealButton.Button);
            Assert.Contains(GamepadButton.BTN_GYRO_TILT_LEAN_HIGH_RIGHT, sensor.Keys);

            // The mouse entry is GamepadAndPeripheral and can be cast to ISupportedGamepad for its
            // scroll buttons, while the keyboard entry is Peripheral only and has no Buttons
            // table.
            var mouse = Info(ControllerTypeEnum.EngineController_Mouse);
            Assert.Equal(SupportedControllerType.GamepadAndPeripheral, mouse.InfoType);
            Assert.Equal("Scroll Up", ((ISupportedGamepad)mouse).Buttons[GamepadButton.BTN_MOUSE_SCROLL_UP].UiRes.FriendlyName);

            var keyboard = Info(ControllerTypeEnum.EngineController_Keyboard);
            Assert.Equal(SupportedControllerType.Peripheral, keyboard.InfoType);
            Assert.False(keyboard is ISupportedGamepad);
        }

        /// <summary>
        /// Each case checks both directions, so the two conversions must stay inverse for these
        /// codes.
        /// </summary>
        [Theory]
        [InlineData(ControllerTypeEnum.XboxElite, 3u)]
        [InlineData(ControllerTypeEnum.Keyboard, 0x80000000u)]
        [InlineData(ControllerTypeEnum.EngineController, 0x0FFFFFFFu)]
        public void PhysicalCodeMapsToItsTypeAndBack(ControllerTypeEnum type, uint code)
        {
            Assert.Equal(code, type.ConvertEnumToPhysicalType());
            Assert.Equal(type, ControllerTypeEnum.Unknown.ConvertPhysicalTypeToEnum(code));
        }

        [Fact]
        public void SharedVirtualCodeReadsTheStoredTypeBack()
        {
            // Code 5 is shared: RazerWolverine2 converts to 5, yet 5 with no stored type reads
            // back as XboxOneX. Once a type is stored under Controllers\{id}, the same code with
            // that id reads back as the stored type. An unknown code such as 12345 gives Unknown
            // rather than throwing.
            const ulong id = 0x7E57C0DE00000011;
            Assert.Equal(5u, ControllerTypeEnum.RazerWolverine2.ConvertEnumToPhysicalType());
            Assert.Equal(ControllerTypeEnum.XboxOneX, ControllerTypeEnum.Unknown.ConvertPhysicalTypeToEnum(5, id));
            Assert.Equal(ControllerTypeEnum.Unknown, ControllerTypeEnum.Unknown.ConvertPhysicalTypeToEnum(12345));

            RegistryHelper.SetValue($"Controllers\\{id}", "ControllerTypeEnum", (int)ControllerTypeEnum.RazerWolverine2);
            // With MouseTouchpad stored for this id, code 0x0FFFFFFE reads back as
            // EngineController_MouseTouchpad.
            RegistryHelper.SetValue($"Controllers\\{id}", "EngineControllerType", (int)EngineControllerType.MouseTouchpad);
            try
            {
                Assert.Equal(ControllerTypeEnum.RazerWolverine2, ControllerTypeEnum.Unknown.ConvertPhysicalTypeToEnum(5, id));
                Assert.Equal(ControllerTypeEnum.EngineController_MouseTouchpad, ControllerTypeEnum.Unknown.ConvertPhysicalTypeToEnum(0x0FFFFFFE, id));
            }
            finally
            {
                // The delete passes false for throwOnMissingSubKey, so cleanup does not throw if
                // the key is already gone. The path assumes RegistryHelper writes relative to this
                // Software key.
                Registry.CurrentUser.DeleteSubKeyTree($"Software\\JalraLia\\reWASD\\Controllers\\{id}", false);
            }
        }

        [Fact]
        public void GetFirstOfFamilyPicksTheFamilyAskedFor()
        {
            var types = new[] { ControllerTypeEnum.Keyboard, ControllerTypeEnum.EngineController_Mouse, ControllerTypeEnum.XboxOne };
            // EngineController_Mouse counts as the Mouse family, and an array with no member of
            // the family gives Unknown.
            Assert.Equal(ControllerTypeEnum.EngineController_Mouse, types.GetFirstOfFamily(ControllerFamily.Mouse));
            Assert.Equal(ControllerTypeEnum.XboxOne, types.GetFirstOfFamily(ControllerFamily.Gamepad));
            Assert.Equal(ControllerTypeEnum.Unknown, new[] { ControllerTypeEnum.Keyboard }.GetFirstOfFamily(ControllerFamily.Mouse));
        }

        [Fact]
        public void VidPidChecksKnowTheirIdsOnly()
        {
            // A check accepts only its own pairs: the same product id under another vendor id, or
            // a known vendor with an unlisted product id, is rejected.
            Assert.True(UtilsCommon.IsVidPidXboxElite(0x045E, 0x02E3));
            Assert.False(UtilsCommon.IsVidPidXboxElite(0x045E, 0x02E0));
            Assert.True(UtilsCommon.IsVidPidXboxOne(0x045E, 0x02E0));
            Assert.False(UtilsCommon.IsVidPidXboxOne(0x054C, 0x02E0));
            Assert.True(UtilsCommon.IsVidPidSonyDualshock4(0x054C, 0x0BA0));
            Assert.True(UtilsCommon.IsVidPidNintendoSwitchWired(0x20D6, 0xA711));
            Assert.False(UtilsCommon.IsVidPidSteam(0x28DE, 0x1234));
        }

        [Fact]
        public void PhysicalTypeChecksSortTheServiceCodes()
        {
            // 0x0FFFFFFF is an engine controller but not a peripheral or an engine peripheral,
            // while 0x0FFFFFFE is a peripheral, so neighbouring service codes fall into different
            // classes.
            Assert.True(UtilsCommon.IsPeripheral(ControllerTypeEnum.Consumer.ConvertEnumToPhysicalType()));
            Assert.True(UtilsCommon.IsPeripheral(0x0FFFFFFE));
            Assert.False(UtilsCommon.IsPeripheral(0x0FFFFFFF));
            Assert.False(UtilsCommon.IsPeripheral(ControllerTypeEnum.XboxElite.ConvertEnumToPhysicalType()));
            Assert.True(UtilsCommon.IsAnyEngineController(0x0FFFFFFF));
            Assert.False(UtilsCommon.IsAnyEnginePeripheral(0x0FFFFFFF));
            Assert.True(UtilsCommon.IsTouchpadOrTouchscreen(0x80000005));
            Assert.False(UtilsCommon.IsTouchpadOrTouchscreen(0x80000003));
            Assert.True(UtilsCommon.IsExclusiveCaptureControllerPhysicalType(0x8C));
            Assert.False(UtilsCommon.IsExclusiveCaptureControllerPhysicalType(0x8E));
        }

        [Fact]
        public void HiddenControllersLeaveTheIdListWithTheirSlotsClosedUp()
        {
            var hidden = new List<REWASD_CONTROLLER_INFO> { new REWASD_CONTROLLER_INFO { Id = 2, Type = 0x80000001 } };
            var ids = UtilsCommon.FilterControllersIdsWithHiddenControllers(
                new ulong[] { 1, 2, 3 },
                new[] { ControllerTypeEnum.XboxElite, ControllerTypeEnum.Mouse, ControllerTypeEnum.Keyboard },
                hidden);

            // For three ids the result still has 15 slots. The hidden id 2 is removed, 3 moves up
            // to close the gap, and the remaining slots are zero.
            Assert.Equal(15, ids.Length);
            Assert.Equal(new ulong[] { 1, 3, 0 }, new[] { ids[0], ids[1], ids[2] });
        }

        [Fact]
        public void MacAddressTextAndNumberMeet()
        {
            // The string form is upper case with colons, highest byte first. Parsing accepts lower
            // case and dashes, and validation accepts mixed separators but rejects five pairs.
            Assert.Equal("0A:1B:2C:3D:4E:5F", UtilsCommon.MacAddressToString(0x0A1B2C3D4E5F));
            Assert.Equal(0x0A1B2C3D4E5FUL, UtilsCommon.MacAddressToUlong("0a-1b-2c-3d-4e-5f"));
            Assert.True(UtilsCommon.IsValidMacAddress("0a:1b-2c:3d:4e:5f"));
            Assert.False(UtilsCommon.IsValidMacAddress("0a:1b:2c:3d:4e"));
        }
    }
}
