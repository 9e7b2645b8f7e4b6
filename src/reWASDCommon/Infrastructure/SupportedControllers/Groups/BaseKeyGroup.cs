using System.Collections.Generic;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;

namespace reWASDCommon.Infrastructure.SupportedControllers.Groups
{
    /// <summary>
    /// A set of keys that several peripherals share; a peripheral unions its Keys into its own list.
    /// </summary>
    abstract class BaseKeyGroup
    {
        public abstract List<SupportedKey> Keys { get; }
    }
}
