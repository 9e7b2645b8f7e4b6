/*
 * Checks that the managed driver structs have the byte sizes the service expects and survive
 * conversion to bytes and back. It also checks that filling the 15 profile slots drops a built-in
 * keypad when no slot is left for it. Expected sizes come from ServiceStructSizes by type name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Infrastructure.XBEliteService;
using Xunit;

namespace reWASDCommon.Tests
{
    public class DriverStructsTests
    {
        /// <summary>
        /// Every driver struct that ServiceStructSizes names has the driver's byte size. A
        /// union (JALRALIA_KERNEL_REMAP, REWASD_CONTROLLER_STATE) keeps each view in a field of its
        /// own, so it is checked through its views, and a struct that ends in one up to the union.
        /// </summary>
        [Fact]
        public void DriverStructsHaveTheServiceSizes()
        {
            var unions = new[]
            {
                typeof(JALRALIA_KERNEL_REMAP), typeof(REWASD_CONTROLLER_STATE), typeof(REWASD_CONTROLLER_PROFILE),
                typeof(REWASD_GET_PROFILE_RESPONSE), typeof(REWASD_GET_CONTROLLER_STATE_RESPONSE), typeof(REWASD_SET_CONTROLLER_STATE_REQUEST)
            };
            // A field named X_SIZE names the type BelsaZo.X, so the five-character suffix is cut
            // off. A name with no matching type gives null and is skipped, as are the listed
            // unions.
            var structs = typeof(ServiceStructSizes).GetFields()
                .Where(f => f.Name.EndsWith("_SIZE"))
                .Select(f => typeof(ServiceStructSizes).Assembly.GetType("BelsaZo." + f.Name.Substring(0, f.Name.Length - 5)))
                .Where(t => t != null && !unions.Contains(t))
                .ToList();

            // Without this check, a renamed namespace would leave the list empty and the loop
            // would pass with nothing checked.
            Assert.Contains(typeof(REWASD_CONTROLLER_STATE_Gamepad), structs);
            foreach (var type in structs)
            {
                Assert.True(Size(type) == Marshal.SizeOf(type), type.Name);
            }

            // For unions and the structs ending in one, the size must equal the last field's
            // offset plus its size. Remap holds 15 kernel remaps, and each response or request
            // ends in one profile or one state.
            Assert.Equal(Size(typeof(REWASD_CONTROLLER_PROFILE)), Offset(typeof(REWASD_CONTROLLER_PROFILE), "Remap") + 15 * Size(typeof(JALRALIA_KERNEL_REMAP)));
            Assert.Equal(Size(typeof(REWASD_GET_PROFILE_RESPONSE)), Offset(typeof(REWASD_GET_PROFILE_RESPONSE), "Profile") + Size(typeof(REWASD_CONTROLLER_PROFILE)));
            Assert.Equal(Size(typeof(REWASD_GET_CONTROLLER_STATE_RESPONSE)), Offset(typeof(REWASD_GET_CONTROLLER_STATE_RESPONSE), "State") + Size(typeof(REWASD_CONTROLLER_STATE)));
            Assert.Equal(Size(typeof(REWASD_SET_CONTROLLER_STATE_REQUEST)), Offset(typeof(REWASD_SET_CONTROLLER_STATE_REQUEST), "State") + Size(typeof(REWASD_CONTROLLER_STATE)));
        }

        /// <summary>A profile, a kernel remap and a controller state survive GetBytes and the read back.</summary>
        [Fact]
        public void DriverStructsRoundTripThroughBytes()
        {
            // Buttons[3] below needs the array that CreateBlankInstance allocates; the remap is
            // written for an XboxOne and read back through the byte constructor.
            var remap = JALRALIA_KERNEL_REMAP.CreateBlankInstance();
            remap.Gamepad.Buttons[3] = 7;
            remap.Gamepad.LeftStickX = 9;
            var remapBack = new JALRALIA_KERNEL_REMAP(remap.GetBytes(ControllerTypeEnum.XboxOne));
            Assert.Equal(7, remapBack.Gamepad.Buttons[3]);
            Assert.Equal(9, remapBack.Gamepad.LeftStickX);

            var profile = REWASD_CONTROLLER_PROFILE.CreateBlankInstance();
            profile.Id[1] = 42;
            // The test expects GetSlotsWrapperId to give 5, the upper 32 bits of this value, after
            // the round trip.
            profile.GuiContext = 0x0000000500000300;
            profile.Remap[1] = remap;
            // GetBytes takes one controller type per remap slot, so the array is as long as Remap.
            var types = Enumerable.Repeat(ControllerTypeEnum.XboxOne, profile.Remap.Length).ToArray();
            var profileBack = REWASD_CONTROLLER_PROFILE.CreateBlankInstance().FillWithBytes(profile.GetBytes(types));
            Assert.Equal(42ul, profileBack.Id[1]);
            Assert.Equal(5u, profileBack.GetSlotsWrapperId());
            Assert.Equal(7, profileBack.Remap[1].Gamepad.Buttons[3]);

            var state = new REWASD_CONTROLLER_STATE();
            state.FillWithBytes(new byte[128]);
            state.Gamepad.LeftStickX = 1234;
            var stateBack = new REWASD_CONTROLLER_STATE();
            stateBack.FillWithBytes(state.GetBytes((uint)ControllerTypeEnum.XboxOne));
            Assert.Equal(1234, stateBack.Gamepad.LeftStickX);
        }

        /// <summary>
        /// A gamepad with a built-in keypad in the last of the 15 slots fills that slot; its
        /// keypad finds no slot left and is dropped.
        /// </summary>
        [Fact]
        public void BuiltInKeypadInTheLastSlotIsDropped()
        {
            // Slot 15's Ipega9023 shares containerId with the BuiltInKeyboard in the full list,
            // which ties the keypad to that gamepad.
            var containerId = Guid.NewGuid();
            var gamepads = Enumerable.Range(1, 15).Select(n => new ControllerProfileInfo
            {
                Id = (ulong)n,
                ControllerType = n == 15 ? ControllerTypeEnum.Ipega9023 : ControllerTypeEnum.XboxOne,
                ContainerId = n == 15 ? containerId : Guid.Empty
            }).ToArray();
            var infos = new[] { new ControllerProfileInfoCollection { ControllerFamily = ControllerFamily.Gamepad, ControllerProfileInfos = gamepads } };
            var fullList = new List<REWASD_CONTROLLER_INFO>
            {
                new REWASD_CONTROLLER_INFO { Id = 99, Type = (uint)ControllerTypeEnum.BuiltInKeyboard, ContainerId = containerId }
            };

            var profile = REWASD_CONTROLLER_PROFILE.CreateBlankInstance().FillControllerInfos(infos, null, null, fullControllersList: fullList);

            // Id[14] is the last slot.
            Assert.Equal(15ul, profile.Id[14]);
            Assert.DoesNotContain(99ul, profile.Id);
        }

        private static int Size(Type type)
        {
            return ServiceStructSizes.GetServiceStructSize(type.Name);
        }

        private static int Offset(Type type, string field)
        {
            return (int)Marshal.OffsetOf(type, field);
        }
    }
}
