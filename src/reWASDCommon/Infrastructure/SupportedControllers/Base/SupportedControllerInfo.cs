/*
 * Common base for every supported-controller description, holding its controller type, two icon
 * names and its info kind. Under OptIn only the members marked JsonProperty are serialized.
 * InfoType comes from each subclass's base(...) call, and nothing else in this class sets it.
 */
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.SupportedControllers.Controllers;
using reWASDCommon.Infrastructure.SupportedControllers.Controllers.Interfaces;
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Infrastructure.SupportedControllers.Base
{
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class SupportedControllerInfo : ISupportedControllerInfo
    {
        [JsonProperty("ControllerType")]
        public abstract ControllerTypeEnum ControllerType { get; }


        [JsonProperty("Icon")]
        public abstract string Icon { get; }
        [JsonProperty("IconBT")]
        public abstract string IconBT { get; }

        [JsonProperty("InfoType")]
        public SupportedControllerType InfoType { get; private set; }

        public SupportedControllerInfo(SupportedControllerType type)
        {
            InfoType = type;
        }
    }
}
