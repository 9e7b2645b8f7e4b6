/*
 * Defines a key group that lists three entries picked by index from the shared scan-code table,
 * each paired with an icon resource name.
 */
using System.Collections.Generic;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace reWASDCommon.Infrastructure.SupportedControllers.Groups
{
    class KeyboardSystem : BaseKeyGroup
    {
        public override List<SupportedKey> Keys 
        { 
            get
            {
                // A new list is built on each read; two of the entries share the same icon name,
                // so the icon alone does not tell them apart.
                return new List<SupportedKey>
                {               
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[222], "IcoKeyboard"),
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[223], "IcoKeyboard"),
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[227], "IcoKeyScanCodeWake")
                };
            }
        }
    }
}
