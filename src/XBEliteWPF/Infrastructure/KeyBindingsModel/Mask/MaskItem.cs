using System;
using System.Linq;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.Mask
{
    /// <summary>
    /// A combination of buttons (the conditions) with its own binding. The binding is hosted by
    /// the mask collection's layer of the first gamepad (or of the first device when the config
    /// has no gamepad).
    /// </summary>
    public class MaskItem : IDisposable
    {
        public MaskItem(MaskItemCollection hostCollection)
        {
            HostCollection = hostCollection;
            MaskConditions = new MaskItemConditionCollection(this);
            ConfigData configData = hostCollection?.ConfigData;
            BaseXBBindingCollection layerCollection = (configData?.FindSubConfigGamepad(0) ?? configData?.FirstOrDefault())
                ?.MainXBBindingCollection?.GetCollectionByLayer(hostCollection.ShiftModificatorNum);
            XBBinding = new XBBinding(layerCollection) { HostMaskItem = this };
        }

        public MaskItemCollection HostCollection { get; set; }

        /// <summary>
        /// One-based position in the host collection; -1 until the item is added.
        /// </summary>
        public int MaskId { get; set; } = -1;

        public MaskItemConditionCollection MaskConditions { get; set; }

        public XBBinding XBBinding { get; set; }

        /// <summary>
        /// Set when an earlier item of the same collection has the same buttons.
        /// </summary>
        public bool IsDuplicateToAnother { get; set; }

        /// <summary>
        /// Code of the shortcut this mask stands for, 0 for a plain mask.
        /// </summary>
        public int ShortcutCode { get; set; }

        /// <summary>
        /// A mask needs at least two buttons, all different.
        /// </summary>
        public bool IsMaskConditionsValid
        {
            get
            {
                var conditions = MaskConditions.GetRelevantItemsCollection().ToList();
                return conditions.Count > 1 && !conditions.Where((x, i) => conditions.Skip(i + 1).Any(x.IsSameButton)).Any();
            }
        }

        /// <summary>
        /// Brings the bit mask up to date with the conditions read in.
        /// </summary>
        public void ValidateInternalConditions()
        {
            MaskConditions.RecalculateBitMask();
        }

        public void Dispose()
        {
            XBBinding?.Dispose();
            XBBinding = null;
            HostCollection = null;
        }
    }
}
