using System.Collections.Generic;
using System.Linq;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace reWASDCommon.Infrastructure.SupportedControllers.Groups
{
    /// <summary>
    /// Every entry of the scan code table in the standard keyboard category, in table order, with
    /// the generic keyboard icon.
    /// </summary>
    class KeyboardStandard : BaseKeyGroup
    {
        public override List<SupportedKey> Keys => KeyScanCodeV2.SCAN_CODE_TABLE
            .Where(ksc => ksc.IsCategoryKeyboardStandart)
            .Select(ksc => new SupportedKey(ksc, "IcoKeyboard"))
            .ToList();
    }
}
