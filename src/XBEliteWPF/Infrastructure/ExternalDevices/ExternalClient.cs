/*
 * Models one external client, identified by a MAC address and a console type, with an editable
 * alias and an editing flag. Read-only properties derive the console family, whether auth is
 * required, and a display string. Alias and IsEditing raise PropertyChanged only when their value
 * changes.
 */
using System;
using System.ComponentModel;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Utils;

namespace XBEliteWPF.Infrastructure.ExternalDevices
{
    /// <summary>
    /// With OptOut, every public member is written, including computed ones, unless excluded.
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptOut)]
    [Serializable]
    public class ExternalClient : INotifyPropertyChanged
    {
        public bool IsDummy => Dummy;

        public bool Dummy { get; set; }
        public int SortIndex { get; set; }

        public ulong MacAddress { get; set; }

        public string MacAddressText => UtilsCommon.MacAddressToString(MacAddress, ":");

        public ConsoleType ConsoleType { get; set; }

        public bool IsConsole => ConsoleType != ConsoleType.Unknown;
        public bool IsSonyConsole => ConsoleType == ConsoleType.PS4 || ConsoleType == ConsoleType.PS5;
        public bool IsXboxConsole => ConsoleType == ConsoleType.Xbox;
        public bool IsNintendoSwitchConsole => ConsoleType == ConsoleType.NintendoSwitch;

        /// <summary>
        /// True only for PS4, PS5 and Xbox; Switch and Unknown need none.
        /// </summary>
        public bool IsConsoleAuthRequired => IsSonyConsole || IsXboxConsole;

        private string _alias;

        public string Alias
        {
            get { return _alias; }
            set
            {
                if (value == _alias)
                    return;
                _alias = value;
                OnPropertyChanged("Alias");
            }
        }

        /// <summary>
        /// An Unknown type gives the fixed text "AddNewClient"; otherwise it is the type name, a
        /// dash and the upper-cased, colon-separated MAC.
        /// </summary>
        public string ExternalClientFriendlyString => IsConsole ? $"{ConsoleType}-{MacAddressText.ToUpper()}" : "AddNewClient";

        private bool _isEditing;

        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                if (value == _isEditing)
                    return;
                _isEditing = value;
                OnPropertyChanged("IsEditing");
            }
        }

        /// <summary>
        /// Keeps subscribers out of binary serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Dummy, SortIndex and IsEditing keep their defaults, and the copy starts with no
        /// PropertyChanged subscribers.
        /// </summary>
        public ExternalClient Clone()
        {
            return new ExternalClient()
            {
                Alias = Alias,
                MacAddress = MacAddress,
                ConsoleType = ConsoleType
            };
        }

        /// <summary>
        /// Two clients match when MAC and console type agree; Alias is ignored.
        /// </summary>
        public bool Equals(ExternalClient other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            return MacAddress == other.MacAddress && ConsoleType == other.ConsoleType;
        }
    }
}
