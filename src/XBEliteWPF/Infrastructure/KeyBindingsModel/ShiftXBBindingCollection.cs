/*
 * One shift layer of a device. The layer keeps only a link to its main collection and reaches its
 * SubConfigData, and through it the config's per-layer masks, along that link. The copy methods
 * take stick settings from the main layer's stick. Dispose cuts the link, and after that both
 * derived properties give null.
 */
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.KeyBindingsModel.Mask;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel
{
    /// <summary>
    /// Shift layer ShiftModificatorNum (1-based) of one device. It reaches the config through its
    /// main collection.
    /// </summary>
    public class ShiftXBBindingCollection : BaseXBBindingCollection
    {
        /// <summary>
        /// MainXBBindingCollection.SetLayersCount creates layers in order with numbers 1, 2, and so
        /// on.
        /// </summary>
        public ShiftXBBindingCollection(MainXBBindingCollection parentCollection, int shiftModificatorNum)
        {
            ParentCollection = parentCollection;
            ShiftModificatorNum = shiftModificatorNum;
        }

        public MainXBBindingCollection ParentCollection { get; private set; }

        public int ShiftModificatorNum { get; set; }

        public ShiftType ShiftType { get; set; } = ShiftType.Common;

        /// <summary>
        /// MainXBBindingCollection.FilterShiftXBBindingCollections uses this flag to leave
        /// radial-menu layers out.
        /// </summary>
        public bool IsRadialMenuShift => ShiftType == ShiftType.Overlay;

        public override SubConfigData SubConfigData => ParentCollection?.SubConfigData;

        /// <summary>
        /// The mask collection is picked by the layer number. It is null when any link on the way
        /// is null.
        /// </summary>
        public override MaskItemCollection MaskBindingCollection => SubConfigData?.ConfigData?.GetShiftMaskBindingCollection(ShiftModificatorNum);

        /// <summary>
        /// Gives the layer's stick the settings of the main layer's stick before the layer takes
        /// its own copy of the main stick's swap and inversion.
        /// </summary>
        public void CopyInheritedValuesFromMainLeftStick()
        {
            // Needs ParentCollection, so calling it after Dispose fails.
            CopyStickSettings(ParentCollection.LeftStickDirectionalGroup, LeftStickDirectionalGroup);
        }

        public void CopyInheritedValuesFromMainRightStick()
        {
            CopyStickSettings(ParentCollection.RightStickDirectionalGroup, RightStickDirectionalGroup);
        }

        /// <summary>
        /// Copies the zone thresholds, zoning modes, hardware deadzone, diagonal directions, axis
        /// sensitivities and rotation, overwriting the layer's own values.
        /// </summary>
        private static void CopyStickSettings(BaseDirectionalAnalogGroup from, BaseDirectionalAnalogGroup to)
        {
            to.XLow = from.XLow;
            to.YLow = from.YLow;
            to.XMed = from.XMed;
            to.YMed = from.YMed;
            to.XHigh = from.XHigh;
            to.YHigh = from.YHigh;
            to.IsRadialZoning = from.IsRadialZoning;
            to.IsEllipticZoning = from.IsEllipticZoning;
            to.IsHardwareDeadzone = from.IsHardwareDeadzone;
            to.IsDiagonalDirections = from.IsDiagonalDirections;
            to.XSensitivity = from.XSensitivity;
            to.YSensitivity = from.YSensitivity;
            to.Rotation = from.Rotation;
            // Takes the result of Clone rather than the main stick's reference. A null Sensitivity
            // stays null.
            to.Sensitivity = from.Sensitivity?.Clone();
        }

        public override void Dispose()
        {
            // ParentCollection is cleared only after base.Dispose, so the base can still reach
            // SubConfigData through it while it runs.
            base.Dispose();
            ParentCollection = null;
        }
    }
}
