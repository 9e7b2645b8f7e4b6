/*
 * Holds the display texts of one key together with the icon resource to show for it. The three
 * texts are read from the given scan code in the constructor, and nothing else in this class sets
 * them.
 */
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace reWASDCommon.Infrastructure.SupportedControllers.Buttons
{
    public class SupportedKey
    {
        public string Description { get; private set; }
        public string AltDescription { get; private set; }
        public string FriendlyName { get; private set; }
        public string IconResourceName { get; private set; }

        public SupportedKey(KeyScanCodeV2 ksc, string iconResourceName)
        {
            this.Description = ksc.Description;
            this.AltDescription = ksc.AltDescription;
            this.FriendlyName = ksc.FriendlyName;
            this.IconResourceName = iconResourceName;
        }
    }
}
