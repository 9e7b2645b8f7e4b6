/*
 * Carries a UI flag and a list of user button actions, serializable by both DataContract and
 * Json.NET under the same member names.
 */
using reWASDCommon.Infrastructure.Enums;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace XBEliteWPF.Infrastructure
{
    [DataContract]
    [JsonObject(MemberSerialization.OptIn)]
    public class EnableRemapBundle
    {
        [DataMember]
        [JsonProperty("IsUI")] public bool IsUI { get; set; }

        [DataMember]
        [JsonProperty("UserActions")] public List<EnableRemapButtonAction> UserActions { get; set; } = new List<EnableRemapButtonAction>();
    }
}
