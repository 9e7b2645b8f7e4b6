/*
 * Describes one dialog: message, buttons, index of the default button, plus two extra strings that
 * only Json.NET serializes.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace XBEliteWPF.Infrastructure
{
    [DataContract]
    [JsonObject(MemberSerialization.OptIn)]
    public class EnableRemapResponseDialog
    {
        [DataMember]
        [JsonProperty("Message")] public string Message { get; set; }

        [DataMember]
        [JsonProperty("Buttons")] public List<EnableRemapResponseButton> Buttons { get; set; }

        [DataMember(Name = "DefaultButtonNumber")]
        [JsonProperty("DefaultButtonNumber")] public int DefaultButtonNum { get; set; } = -1;

        /// <summary>
        /// Without DataMember these two properties are skipped by DataContract serialization and
        /// travel only through Json.NET.
        /// </summary>
        [JsonProperty("AdditionalParameter")] public string AdditionalParameter { get; set; }

        [JsonProperty("LicenseInfo")] public string LicenseInfo { get; set; }

        #region Public

        public void AddButton(EnableRemapResponseButton newButton, bool isDefault = false)
        {
            if (newButton == null)
                return;

            if (Buttons == null)
                Buttons = new List<EnableRemapResponseButton>();

            // A button whose text already exists is dropped, and then isDefault has no effect, so
            // the default index stays where it was.
            if (!Buttons.Exists(x => x.Text == newButton.Text))
            {
                Buttons.Add(newButton);

                // Index of the button just appended; for example, with two buttons already
                // present, a third added as default gives 2.
                if (isDefault)
                    DefaultButtonNum = Buttons.Count - 1;
            }
        }

        #endregion
    }
}
