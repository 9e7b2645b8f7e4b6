using System.Collections.Generic;
using System.Linq;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.OverlayMenu
{
    /// <summary>
    /// One circle of the radial menu. Defaults: tinted background at 40, scale 60, no monitor, no
    /// opening delay (500 ms when switched on) and 300 ms before the controls are released.
    /// </summary>
    public class OverlayMenuCircle
    {
        public List<SectorItem> Sectors { get; set; } = new List<SectorItem>();

        public bool IsTintedBackground { get; set; } = true;

        public int TintBackground { get; set; } = 40;

        public int Scale { get; set; } = 60;

        public string Monitor { get; set; } = "";

        public bool IsDelayBeforeOpening { get; set; }

        public int DelayBeforeOpening { get; set; } = 500;

        /// <summary>
        /// Milliseconds; 5000 means the controls stay held until released.
        /// </summary>
        public int DelayControls { get; set; } = 300;

        public bool IsAnySectorVirtualMappingPresent() => Sectors?.Any(x => x.IsVirtualMappingPresent()) == true;

        public bool IsNonDefault() =>
            !IsTintedBackground || TintBackground != 40 || Scale != 60 || !string.IsNullOrEmpty(Monitor)
            || IsDelayBeforeOpening || DelayBeforeOpening != 500 || DelayControls != 300
            || Sectors?.Any(x => x.IsNonDefault()) == true;
    }
}
