/*
 * Checks two helpers on controller profile collections, using fixed data and no driver.
 * CalculateID must give the same id string whatever the slot order, skipping slots with id 0.
 * GetControllerIds must lay ids out in driver slots: it fills a gamepad's built-in keypad from the
 * connected list and shows offline controllers only when asked to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using Xunit;

namespace reWASDCommon.Tests
{
    public class CollectionsTests
    {
        [Fact]
        public void CalculateIdIgnoresOrderAndEmptySlots()
        {
            var joyConPair = new ControllerProfileInfoCollection
            {
                ControllerFamily = ControllerFamily.Gamepad,
                ControllerProfileInfos = new[]
                {
                    new ControllerProfileInfo { Id = 30, ControllerType = ControllerTypeEnum.NintendoSwitchJoyConR },
                    new ControllerProfileInfo { Id = 0 },
                    new ControllerProfileInfo { Id = 7, ControllerType = ControllerTypeEnum.NintendoSwitchJoyConL }
                }
            };
            var reversed = new ControllerProfileInfoCollection { ControllerProfileInfos = joyConPair.ControllerProfileInfos.AsEnumerable().Reverse().ToArray() };

            // The slot ids are 30, 0 and 7. The 0 is skipped and the rest come out ascending, 7
            // then 30, joined by a semicolon.
            Assert.Equal("7;30", joyConPair.CalculateID());
            // reversed holds 7, 0, 30 and leaves the family at its default, yet it gives the same
            // string.
            Assert.Equal(joyConPair.CalculateID(), reversed.CalculateID());
        }

        /// <summary>
        /// The ids follow the driver slot layout: a gamepad's built-in keypad takes the next slot,
        /// and an offline controller keeps its slot empty unless offline ones are asked for.
        /// </summary>
        [Fact]
        public void ControllerIdsKeepTheDriverSlots()
        {
            var container = Guid.NewGuid();
            var infos = new[]
            {
                new ControllerProfileInfoCollection
                {
                    ControllerFamily = ControllerFamily.Gamepad,
                    ControllerProfileInfos = new[] { new ControllerProfileInfo { Id = 5, ControllerType = ControllerTypeEnum.Ipega9023, ContainerId = container } }
                },
                new ControllerProfileInfoCollection
                {
                    ControllerFamily = ControllerFamily.Keyboard,
                    ControllerProfileInfos = new[]
                    {
                        new ControllerProfileInfo { Id = 9, ControllerType = ControllerTypeEnum.Keyboard },
                        new ControllerProfileInfo { Id = 8, ControllerType = ControllerTypeEnum.Keyboard }
                    }
                }
            };
            var connected = new List<REWASD_CONTROLLER_INFO>
            {
                new REWASD_CONTROLLER_INFO { Id = 5, Type = (uint)ControllerTypeEnum.Ipega9023, ContainerId = container },
                new REWASD_CONTROLLER_INFO { Id = 6, Type = (uint)ControllerTypeEnum.BuiltInKeyboard, ContainerId = container },
                new REWASD_CONTROLLER_INFO { Id = 8, Type = (uint)ControllerTypeEnum.Keyboard }
            };

            // Without offline controllers, 5 is the gamepad and 6 is the built-in keyboard
            // connected with the same ContainerId. 9 is not connected, so its slot is 0, while 8
            // is connected, and the fifth slot is empty.
            Assert.Equal(new ulong[] { 5, 6, 0, 8, 0 }, infos.GetControllerIds(false, connected).Take(5));
            // Asking for offline controllers puts 9 back in its slot, and nothing else moves.
            Assert.Equal(new ulong[] { 5, 6, 9, 8, 0 }, infos.GetControllerIds(true, connected).Take(5));
            // The type list has 15 slots in all, though only three controllers are given.
            Assert.Equal(15, infos.GetControllerTypes(false, connected).Length);
        }
    }
}
