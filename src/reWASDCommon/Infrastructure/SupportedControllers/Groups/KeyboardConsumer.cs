using System.Collections.Generic;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;

namespace reWASDCommon.Infrastructure.SupportedControllers.Groups
{
    /// <summary>
    /// The media keys: the entries, with their icons, that the Consumer peripheral lists ahead of
    /// the standard keys.
    /// </summary>
    class KeyboardConsumer : BaseKeyGroup
    {
        public override List<SupportedKey> Keys
        {
            get
            {
                List<SupportedKey> consumerKeys = new Consumer().Keys;
                return consumerKeys.GetRange(0, consumerKeys.Count - new KeyboardStandard().Keys.Count);
            }
        }
    }
}
