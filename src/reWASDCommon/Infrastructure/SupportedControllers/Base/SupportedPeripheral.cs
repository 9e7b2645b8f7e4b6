/*
 * Base for devices that have keys only. It tags the info as Peripheral and requires subclasses to
 * supply the key list, which is serialized as "Keys".
 */
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using reWASDCommon.Infrastructure.SupportedControllers.Controllers;
using reWASDCommon.Infrastructure.SupportedControllers.Controllers.Interfaces;
using reWASDCommon.Infrastructure.SupportedControllers.interfaces;
using System.Collections.Generic;

namespace reWASDCommon.Infrastructure.SupportedControllers.Base
{
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class SupportedPeripheral : SupportedControllerInfo, ISupportedPeripheral
    {
        [JsonProperty("Keys")]
        public abstract List<SupportedKey> Keys { get; }
        public SupportedPeripheral() : base(SupportedControllerType.Peripheral)
        {

        }
    }
}
