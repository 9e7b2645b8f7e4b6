using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Infrastructure.XBEliteService;
using Xunit;

namespace reWASDCommon.Tests
{
    public class DriverStructsTests
    {
        /// <summary>
        /// J9: every driver struct that ServiceStructSizes names has the driver's byte size. A
        /// union (REWASD_CONTROLLER_STATE, JALRALIA_KERNEL_REMAP) keeps each view in a field of its
        /// own, so a struct that ends in one counts the union at its driver size; the views are
        /// checked by their own sizes.
        /// </summary>
        [Fact]
        public void DriverStructsHaveTheServiceSizes()
        {
            var structs = typeof(ServiceStructSizes).GetFields()
                .Where(f => f.Name.EndsWith("_SIZE"))
                .Select(f => typeof(ServiceStructSizes).Assembly.GetType("BelsaZo." + f.Name.Substring(0, f.Name.Length - 5)))
                .Where(t => t != null && !IsUnion(t))
                .ToList();

            Assert.Contains(structs, t => t.Name == "REWASD_SET_CONTROLLER_STATE_REQUEST");
            foreach (var type in structs)
            {
                Assert.True(ServiceStructSizes.GetServiceStructSize(type.Name) == DriverSize(type), type.Name);
            }
        }

        /// <summary>J9: a profile, a kernel remap and a controller state survive GetBytes and the read back.</summary>
        [Fact]
        public void DriverStructsRoundTripThroughBytes()
        {
            var remap = JALRALIA_KERNEL_REMAP.CreateBlankInstance();
            remap.Gamepad.Buttons[3] = 7;
            remap.Gamepad.LeftStickX = 9;
            var remapBack = new JALRALIA_KERNEL_REMAP(remap.GetBytes(ControllerTypeEnum.XboxOne));
            Assert.Equal(7, remapBack.Gamepad.Buttons[3]);
            Assert.Equal(9, remapBack.Gamepad.LeftStickX);

            var profile = REWASD_CONTROLLER_PROFILE.CreateBlankInstance();
            profile.Id[1] = 42;
            profile.GuiContext = 0x0000000500000300;
            profile.Remap[1] = remap;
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

        private static bool IsUnion(Type type)
        {
            return type.Namespace == "BelsaZo" &&
                   Fields(type).All(f => ServiceStructSizes.GetServiceStructSize(type.Name + "_" + f.Name) >= 0);
        }

        private static bool HoldsUnion(Type type)
        {
            return IsUnion(type) || Fields(type).Any(f => HoldsUnion(ElementType(f)));
        }

        /// <summary>
        /// The marshalled size, except that a union counts at its driver size and a struct ending in
        /// one counts up to the union's offset plus the unions it holds.
        /// </summary>
        private static int DriverSize(Type type)
        {
            if (IsUnion(type))
            {
                return ServiceStructSizes.GetServiceStructSize(type.Name);
            }

            if (!HoldsUnion(type))
            {
                return Marshal.SizeOf(type);
            }

            var last = Fields(type).OrderBy(f => (int)Marshal.OffsetOf(type, f.Name)).Last();
            var count = last.FieldType.IsArray ? last.GetCustomAttribute<MarshalAsAttribute>().SizeConst : 1;
            return (int)Marshal.OffsetOf(type, last.Name) + count * DriverSize(ElementType(last));
        }

        private static FieldInfo[] Fields(Type type)
        {
            return type.GetFields(BindingFlags.Instance | BindingFlags.Public);
        }

        private static Type ElementType(FieldInfo field)
        {
            return field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
        }
    }
}
