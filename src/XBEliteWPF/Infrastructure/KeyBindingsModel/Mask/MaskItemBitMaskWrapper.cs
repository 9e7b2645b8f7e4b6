using System.Collections.Generic;
using System.Linq;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.Mask
{
    /// <summary>
    /// The buttons of a mask as comparable numbers, one per relevant condition in condition order:
    /// family in bits 40 and up, device index in bits 32..39, button (gamepad button or scan code
    /// index) in the low bits.
    /// </summary>
    public class MaskItemBitMaskWrapper
    {
        public MaskItemBitMaskWrapper(IEnumerable<MaskItemCondition> relevantConditions)
        {
            MaskItemBitMaskList = relevantConditions.Select(ToBitMask).ToList();
        }

        public List<ulong> MaskItemBitMaskList { get; }

        private static ulong ToBitMask(MaskItemCondition condition)
        {
            ulong button = condition.ControllerFamily.IsGamepad()
                ? (ulong)condition.GamepadButton
                : (ulong)KeyScanCodeV2.GetIndex(condition.KeyScanCode);
            return ((ulong)condition.ControllerFamily << 40) | ((ulong)condition.ControllerFamilyIndex << 32) | button;
        }

        /// <summary>
        /// With exactMatch the buttons must also come in the same order; otherwise two masks of
        /// the same buttons are equal whatever their order.
        /// </summary>
        public bool Equals(MaskItemBitMaskWrapper other, bool exactMatch)
        {
            if (other == null)
                return false;

            if (exactMatch)
                return MaskItemBitMaskList.SequenceEqual(other.MaskItemBitMaskList);

            return MaskItemBitMaskList.OrderBy(x => x).SequenceEqual(other.MaskItemBitMaskList.OrderBy(x => x));
        }
    }
}
