/*
 * Defines a key group of five entries taken from consecutive scan-code table indexes 248 to 252,
 * each paired with an icon name.
 */
using System.Collections.Generic;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace reWASDCommon.Infrastructure.SupportedControllers.Groups
{
    class MouseStandardKeys : BaseKeyGroup
    {
        public override List<SupportedKey> Keys 
        { 
            get
            {
                // Built fresh on each read; the first two entries are the same pair that
                // EngineController_MouseTouchpad returns as its whole key list.
                return new List<SupportedKey>
                {               
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[248], "IcoKeyScanCodeLMB"),
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[249], "IcoKeyScanCodeRMB"),
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[250], "IcoKeyScanCodeMMB"),
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[251], "IcoKeyScanCodeX2Mouse"),
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[252], "IcoKeyScanCodeX1Mouse")
                };
            }
        }
    }
}
