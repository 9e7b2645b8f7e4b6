/*
 * Declares a MaxMouse-based controller entry that sets its own type tag and icon names and
 * replaces the inherited key list with a two-entry list built from the shared scan-code table.
 */
using System.Collections.Generic;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace reWASDCommon.Infrastructure.SupportedControllers.Controllers
{
    class EngineController_MouseTouchpad : MaxMouse
    {
        public override ControllerTypeEnum ControllerType { get { return ControllerTypeEnum.EngineController_MouseTouchpad; } }
        public override string Icon 
        { 
            get
            {
                return "MiniEngineControllerMouseTouchpad";
            }
        }
        public override string IconBT
        { 
            get
            { 
                return "";
            } 
        }
        /// <summary>
        /// Builds a new list on each read, so a caller that edits the result changes only its own
        /// copy; it holds only these two entries, since nothing from MaxMouse is merged in. Indexes
        /// 248 and 249 and their icons match the first two entries of MouseStandardKeys.
        /// </summary>
        public override List<SupportedKey> Keys
        {
            get
            {
                return new List<SupportedKey>
                {
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[248], "IcoKeyScanCodeLMB"),
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[249], "IcoKeyScanCodeRMB")
                };
            }
        }
    }
}
