/*
 * Describes a peripheral of the consumer type as a list of keys: eighteen keys taken by index from
 * KeyScanCodeV2.SCAN_CODE_TABLE, each paired with an icon resource name, followed by the keys of
 * KeyboardStandard. The list is rebuilt on every read of Keys, so each caller gets its own new
 * list and a new KeyboardStandard instance behind it.
 */
using System.Collections.Generic;
using System.Linq;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers.Base;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using reWASDCommon.Infrastructure.SupportedControllers.Groups;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

// ReSharper disable once CheckNamespace
namespace reWASDCommon.Infrastructure.SupportedControllers
{
    /// <summary>
    /// Overrides only the type, icons and key list from SupportedPeripheral; any other members come
    /// from the base class.
    /// </summary>
    internal class Consumer : SupportedPeripheral
    {
        public override ControllerTypeEnum ControllerType => ControllerTypeEnum.Consumer;

        /// <summary>
        /// Uses a generic small icon name rather than a picture specific to this peripheral.
        /// </summary>
        public override string Icon =>
            "MiniGamepadPlain";

        /// <summary>
        /// Returns null, so code reading IconBT for this peripheral gets no alternate icon name.
        /// </summary>
        public override string IconBT => null;

        /// <summary>
        /// Union keeps the order of its inputs: the eighteen keys listed here come first, then each
        /// KeyboardStandard key that does not equal one already yielded. Equality here is
        /// SupportedKey's own, so a key is dropped only when that comparison matches. Several
        /// entries share the generic "IcoKeyboard" icon instead of their own. The merged sequence
        /// is copied into a new List, which is what callers receive.
        /// </summary>
        public override List<SupportedKey> Keys => new List<SupportedKey>(
                new List<SupportedKey>
                {
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[144],
                        "IcoKeyScanCodePrevious"),
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[153],
                        "IcoKeyScanCodeNext"),
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[160],
                        "IcoKeyScanCodeMute"),
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[161],
                        "IcoKeyboard"),
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[162],
                        "IcoKeyScanCodePlay"),
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[164],
                        "IcoKeyScanCodeStop"),
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[174],
                        "IcoKeyScanCodeVolumeDown"),
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[176],
                        "IcoKeyScanCodeVolumeUp"),
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[178],
                        "IcoKeyboard"),
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[229],
                        "IcoKeyScanCodeWeb"),
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[230],
                        "IcoKeyScanCodeFavorites"),
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[231],
                        "IcoKeyScanCodeRefresh"),
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[232],
                        "IcoKeyScanCodeWebStop"),
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[233],
                        "IcoKeyScanCodeForward"),
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[234],
                        "IcoKeyScanCodeBack"),
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[235],
                        "IcoKeyboard"),
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[236],
                        "IcoKeyboard"),
                    new SupportedKey(KeyScanCodeV2.SCAN_CODE_TABLE[237],
                        "IcoKeyboard")
                }
                .Union(
                    new KeyboardStandard()
                        .Keys
                )
        );
    }
}
