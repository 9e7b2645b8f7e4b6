/*
 * Keeps, for each of the four slots, an on flag and the list of buttons that switch to that slot.
 * Nothing in the class ties a flag to its list.
 */
using System.Collections.ObjectModel;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel
{
    /// <summary>
    /// The button combinations that switch to each of the four slots, and whether each is on.
    /// </summary>
    public class SlotsHotkeyCollection
    {
        public bool IsSlot1Enabled { get; set; }
        public bool IsSlot2Enabled { get; set; }
        public bool IsSlot3Enabled { get; set; }
        public bool IsSlot4Enabled { get; set; }

        /// <summary>
        /// Looks only at the flags. A slot with buttons but its flag off does not count.
        /// </summary>
        public bool IsAnySlotEnabled => IsSlot1Enabled || IsSlot2Enabled || IsSlot3Enabled || IsSlot4Enabled;

        /// <summary>
        /// Every list starts empty and can be replaced through the setter.
        /// </summary>
        public ObservableCollection<AssociatedControllerButton> Slot1AssociatedButtonCollection { get; set; } = new ObservableCollection<AssociatedControllerButton>();
        public ObservableCollection<AssociatedControllerButton> Slot2AssociatedButtonCollection { get; set; } = new ObservableCollection<AssociatedControllerButton>();
        public ObservableCollection<AssociatedControllerButton> Slot3AssociatedButtonCollection { get; set; } = new ObservableCollection<AssociatedControllerButton>();
        public ObservableCollection<AssociatedControllerButton> Slot4AssociatedButtonCollection { get; set; } = new ObservableCollection<AssociatedControllerButton>();
    }
}
