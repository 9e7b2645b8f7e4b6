/*
 * Collects the result of an enable-remap attempt: success flag, a follow-up action, a flag telling
 * the caller not to repeat the call, and dialogs to show. AddDialog builds the dialog list lazily
 * and keeps messages unique.
 */
using reWASDCommon.Infrastructure.Enums;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace XBEliteWPF.Infrastructure
{
    [DataContract]
    [JsonObject(MemberSerialization.OptIn)]
    public class EnableRemapResponse
    {
        [DataMember]
        [JsonProperty("Dialogs")] public List<EnableRemapResponseDialog> Dialogs { get; set; }

        [DataMember]
        [JsonProperty("PostAction")] public EnableRemapPostAction PostAction { get; set; }

        [DataMember]
        [JsonProperty("IsSucceded")] public bool IsSucceded { get; set; }

        [DataMember]
        [JsonProperty("DontReCallEnableRemap")] public bool DontReCallEnableRemap { get; set; }

        #region Public

        /// <summary>
        /// Ignores null, creates the list on first use, and appends only when no dialog with the
        /// same message text is present, so a repeated message is dropped and the first dialog
        /// keeps its buttons.
        /// </summary>
        public void AddDialog(EnableRemapResponseDialog newDialog)
        {
            if (newDialog == null)
                return;

            if (Dialogs == null)
                Dialogs = new List<EnableRemapResponseDialog>();

            if (!Dialogs.Exists(x => x.Message == newDialog.Message))
            {
                Dialogs.Add(newDialog);
            }
        }

        #endregion
    }
}
