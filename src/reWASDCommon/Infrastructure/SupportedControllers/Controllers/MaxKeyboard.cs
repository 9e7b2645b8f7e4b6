/*
 * Describes the full keyboard as one peripheral whose key list merges the standard, consumer and
 * system key groups, in that order.
 */
using reWASDCommon.Infrastructure.SupportedControllers.Base;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using reWASDCommon.Infrastructure.SupportedControllers.Groups;
using reWASDCommon.Infrastructure.Enums;
using System.Collections.Generic;
using System.Linq;

namespace reWASDCommon.Infrastructure.SupportedControllers.Controllers
{
    internal class MaxKeyboard : SupportedPeripheral
    {
        public override ControllerTypeEnum ControllerType => ControllerTypeEnum.MaxKeyboard;
        public override string Icon => "MiniGamepadKeyboard";
        public override string IconBT => null;
        /// <summary>
        /// The list is rebuilt on every read. SupportedKey overrides no Equals, so Union compares
        /// keys by reference and drops one only when the same instance appears twice.
        /// </summary>
        public override List<SupportedKey> Keys => new KeyboardStandard().Keys.
            Union(new KeyboardConsumer().Keys).
            Union(new KeyboardSystem().Keys).ToList();
    }
}
