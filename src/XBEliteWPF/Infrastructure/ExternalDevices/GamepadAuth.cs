using System;
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Infrastructure.ExternalDevices
{
    /// <summary>
    /// The controller whose authentication the console gets through the external device. ID is
    /// the controller id as a decimal string.
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptOut)]
    [Serializable]
    public class GamepadAuth
    {
        public string ID { get; set; }

        public ControllerTypeEnum Type { get; set; }

        public string Description { get; set; }
    }
}
