using System.Windows;
using System.Windows.Controls;

namespace RadialMenu.Controls
{
    /// <summary>
    /// A circular menu: its items are RadialMenuItem containers. IsSubMenu marks a menu opened from
    /// a sector of another menu; HalfShiftedItems turns a root menu's sectors by half a sector.
    /// </summary>
    public class RadialMenu : ItemsControl
    {
        public static readonly DependencyProperty IsSubMenuProperty =
            DependencyProperty.Register(nameof(IsSubMenu), typeof(bool), typeof(RadialMenu), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty HalfShiftedItemsProperty =
            DependencyProperty.Register(nameof(HalfShiftedItems), typeof(bool), typeof(RadialMenu), new FrameworkPropertyMetadata(false));

        public bool IsSubMenu
        {
            get => (bool)GetValue(IsSubMenuProperty);
            set => SetValue(IsSubMenuProperty, value);
        }

        public bool HalfShiftedItems
        {
            get => (bool)GetValue(HalfShiftedItemsProperty);
            set => SetValue(HalfShiftedItemsProperty, value);
        }

        protected override bool IsItemItsOwnContainerOverride(object item) => item is RadialMenuItem;

        protected override DependencyObject GetContainerForItemOverride() => new RadialMenuItem();
    }
}
