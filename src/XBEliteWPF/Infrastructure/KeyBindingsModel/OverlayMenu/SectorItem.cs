using JalraLia.NET.Common.ColorStuff;
using reWASDCommon.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.OverlayMenu
{
    /// <summary>
    /// One sector of a radial menu circle: its look, the binding run when it is chosen, or a
    /// submenu.
    /// </summary>
    public class SectorItem
    {
        public bool IsCloseOnApply { get; set; } = true;

        public zColor SectorColor { get; set; }

        public RadialMenuIcon SelectedIcon { get; set; }

        public OverlayMenuCircle Submenu { get; set; }

        public XBBinding XBBinding { get; set; }

        public bool IsColorPresent() => SectorColor != null;

        public bool IsIconPresent() => SelectedIcon != null;

        public bool IsSubmenuPresent() => Submenu != null;

        public bool IsVirtualMappingPresent() => XBBinding?.IsAnyActivatorVirtualMappingPresent == true;

        /// <summary>
        /// A sector differs from an empty one by its look, a submenu, a binding or description,
        /// or by staying open after it is chosen.
        /// </summary>
        public bool IsNonDefault() =>
            !IsCloseOnApply || IsColorPresent() || IsIconPresent() || (Submenu?.IsNonDefault() ?? false)
            || XBBinding?.IsAnyActivatorVirtualMappingPresent == true || XBBinding?.IsAnyActivatorDescriptionPresent == true;
    }
}
