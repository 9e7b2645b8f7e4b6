using System.Linq;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.OverlayMenu
{
    /// <summary>
    /// The radial menu of a config, starting at its root circle.
    /// </summary>
    public class OverlayMenuVM
    {
        public OverlayMenuCircle Menu { get; set; }

        public bool IsNonDefalut() => Menu?.IsNonDefault() == true;

        /// <summary>
        /// A sector of the root circle or of one of its submenus has a virtual mapping.
        /// </summary>
        public bool IsAnySectorVirtualMappingPresent() =>
            Menu?.Sectors?.Any(x => x.IsVirtualMappingPresent() || x.Submenu?.IsAnySectorVirtualMappingPresent() == true) == true;
    }
}
