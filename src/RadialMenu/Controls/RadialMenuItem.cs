using System.Windows;
using System.Windows.Controls;

namespace RadialMenu.Controls
{
    /// <summary>
    /// One sector of a RadialMenu. SizeParam scales the item's padding and margin.
    /// </summary>
    public class RadialMenuItem : Button
    {
        public static readonly DependencyProperty SizeParamProperty =
            DependencyProperty.Register(nameof(SizeParam), typeof(double), typeof(RadialMenuItem), new FrameworkPropertyMetadata(1.0));

        public double SizeParam
        {
            get => (double)GetValue(SizeParamProperty);
            set => SetValue(SizeParamProperty, value);
        }

        /// <summary>
        /// The menu that holds this item; null while the item is in no menu.
        /// </summary>
        public RadialMenu RadialMenu => ItemsControl.ItemsControlFromItemContainer(this) as RadialMenu;
    }
}
