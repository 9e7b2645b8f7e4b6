/*
 * Holds the button slots of one mask. The constructor fills MaxConditions empty slots, and every
 * query filters them through GetRelevantItemsCollection. That filter is evaluated again on each
 * enumeration, so queries always see the current slots. The cached MaskItemBitMaskWrapper is the
 * exception: it changes only when RecalculateBitMask runs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.Mask
{
    /// <summary>
    /// The conditions of a mask: MaxConditions slots, of which the ones with a button set are the
    /// relevant ones.
    /// </summary>
    public class MaskItemConditionCollection : ObservableCollection<MaskItemCondition>
    {
        /// <summary>
        /// A new collection therefore holds 4 conditions, of which 0 are relevant.
        /// </summary>
        public const int MaxConditions = 4;

        public MaskItemConditionCollection(MaskItem hostMaskItem)
        {
            HostMaskItem = hostMaskItem;
            // The slots are created empty and are later set in place.
            for (int i = 0; i < MaxConditions; i++)
            {
                Add(new MaskItemCondition());
            }
        }

        public MaskItem HostMaskItem { get; set; }

        /// <summary>
        /// Null until RecalculateBitMask has run.
        /// </summary>
        public MaskItemBitMaskWrapper MaskItemBitMaskWrapper { get; private set; }

        /// <summary>
        /// The wrapper turns the relevant conditions into a list when it is built. Edits made to
        /// conditions after this call are not reflected until the method runs again.
        /// </summary>
        public void RecalculateBitMask()
        {
            MaskItemBitMaskWrapper = new MaskItemBitMaskWrapper(GetRelevantItemsCollection());
        }

        /// <summary>
        /// Lazy and recomputed on every enumeration, not a snapshot.
        /// </summary>
        public IEnumerable<MaskItemCondition> GetRelevantItemsCollection() => this.Where(x => x.IsRelevant);

        /// <summary>
        /// Enumerates the slots on every read.
        /// </summary>
        public int RelevantItemsCount => GetRelevantItemsCollection().Count();

        public IEnumerable<MaskItemCondition> GetRelevantGamepadItemsCollection() =>
            GetRelevantItemsCollection().Where(x => x.ControllerFamily.IsGamepad());

        public IEnumerable<MaskItemCondition> GetRelevantGamepadItemsCollection(byte controllerFamilyIndex) =>
            GetRelevantGamepadItemsCollection().Where(x => x.ControllerFamilyIndex == controllerFamilyIndex);

        public IEnumerable<MaskItemCondition> GetRelevantKeyboardItemsCollection() =>
            GetRelevantItemsCollection().Where(x => x.ControllerFamily.IsKeyboardOrMouse());

        /// <summary>
        /// Relevant keyboard or mouse items always have a non-null KeyScanCode, because IsRelevant
        /// checks for null, so reading the category here cannot hit a null.
        /// </summary>
        public IEnumerable<MaskItemCondition> GetRelevantKeyboardItemsCollection(byte controllerFamilyIndex, KeyScanCodeCategory keyScanCodeCategory) =>
            GetRelevantKeyboardItemsCollection().Where(x => x.ControllerFamilyIndex == controllerFamilyIndex && x.KeyScanCode.KeyScanCodeCategory == keyScanCodeCategory);

        public bool IsGamepadButtonPresent(GamepadButton gamepadButton) => GetRelevantGamepadItemsCollection().Any(x => x.GamepadButton == gamepadButton);

        public bool IsKeyScanCodePresent(KeyScanCodeV2 keyScanCode) => GetRelevantKeyboardItemsCollection().Any(x => Equals(x.KeyScanCode, keyScanCode));

        public bool IsKeyboardPresent() => GetRelevantItemsCollection().Any(x => x.ControllerFamily.IsKeyboard());

        /// <summary>
        /// Mouse conditions count only when their scan code is a digital mouse button.
        /// </summary>
        public bool IsMouseDigitalPresent() => GetRelevantItemsCollection().Any(x => x.ControllerFamily.IsMouse() && x.KeyScanCode.IsMouseDigital);

        public bool IsZoneOrDirectionsPresent() => GetRelevantGamepadItemsCollection().Any(x => x.GamepadButton.IsAnyZoneOrDirections());

        /// <summary>
        /// Two masks match when they hold the same buttons, in any order.
        /// </summary>
        public bool Matches(MaskItemConditionCollection other) =>
            other != null && new MaskItemBitMaskWrapper(GetRelevantItemsCollection()).Equals(new MaskItemBitMaskWrapper(other.GetRelevantItemsCollection()), false);
    }
}
