using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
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
