/*
 * Describes the system peripheral: a plain icon, no Bluetooth icon, and a key list of three
 * scan-code table entries followed by the keys of the standard keyboard group. The list is rebuilt
 * on each read of Keys.
 */
using System.Collections.Generic;
using System.Linq;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers.Base;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using reWASDCommon.Infrastructure.SupportedControllers.Groups;
using KeyScanCodes = XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace reWASDCommon.Infrastructure.SupportedControllers
{
    internal class System : SupportedPeripheral
    {
        public override ControllerTypeEnum ControllerType => ControllerTypeEnum.System;

        public override string Icon => "MiniGamepadPlain";
        public override string IconBT => null;
        /// <summary>
        /// Union keeps first-seen order, so the three table entries come first, and a
        /// standard-keyboard key that compares equal to one of them is dropped rather than listed
        /// twice.
        /// </summary>
        public override List<SupportedKey> Keys =>
            new List<SupportedKey>
                {
                    new SupportedKey(KeyScanCodes.KeyScanCodeV2.SCAN_CODE_TABLE[222], "IcoKeyboard"),
                    new SupportedKey(KeyScanCodes.KeyScanCodeV2.SCAN_CODE_TABLE[223], "IcoKeyboard"),
                    new SupportedKey(KeyScanCodes.KeyScanCodeV2.SCAN_CODE_TABLE[227], "IcoKeyScanCodeWake")
                }
                .Union(new KeyboardStandard().Keys)
                .ToList();
    }
}
