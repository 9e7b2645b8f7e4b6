/*
 * Pairs a button caption with the enable-remap action it triggers, for use inside a response
 * dialog.
 */
using reWASDCommon.Infrastructure.Enums;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace XBEliteWPF.Infrastructure
{
    [DataContract]
    [JsonObject(MemberSerialization.OptIn)]
    public class EnableRemapResponseButton
    {
        [DataMember]
        [JsonProperty("Text")] public string Text { get; set; }

        [DataMember]
        [JsonProperty("ButtonAction")] public EnableRemapButtonAction ButtonAction { get; set; }
    }
}
