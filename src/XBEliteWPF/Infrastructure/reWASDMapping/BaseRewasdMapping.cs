/*
 * Base type for mappable targets, carrying display text, icon resources and a set of virtual type
 * flags that subclasses override. On construction it resolves the friendly name and subscribes to
 * language changes so that FriendlyName is re-announced. It also loads its drawing and image from
 * application resources by name. JSON output is driven by JsonProperty attributes and a custom
 * converter. Binary ISerializable support round-trips only Description, and subclasses extend it
 * by overriding GetObjectData and chaining the serialization constructor.
 */
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Clases;
using reWASDCommon.Infrastructure.Enums;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using reWASDCommon.JsonConverters;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands.RewasdCommands;

namespace XBEliteWPF.Infrastructure.reWASDMapping
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [JsonConverter(typeof(BaseRewasdMappingConverter))]
    public abstract class BaseRewasdMapping : NotifyPropertyChangedObject, ISerializable
    {
        /// <summary>
        /// Written to JSON as the runtime class name, so the output records which concrete subclass
        /// produced it.
        /// </summary>
        [JsonProperty("MappedKeyType")]
        public string MappedKeyType => GetType().Name;

        [JsonProperty("Description")]
        public string Description { get; set; }

        [JsonProperty("AltDescription")]
        public string AltDescription { get; set; }

        [JsonProperty("ShortFriendlyName")]
        public string ShortFriendlyName { get; set; }

        public string DrawingResourceName { get; set; }
        public string ImageSourceResourceName { get; set; }

        /// <summary>
        /// StringEnumConverter writes the enum by member name instead of by number.
        /// </summary>
        [JsonProperty("PCKeyCategory")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PCKeyCategory PCKeyCategory { get; set; }


        public List<ControllerButtonTag> ControllerButtonTags { get; set; }

        [JsonProperty("RewasdUserCommandType")]
        public RewasdUserCommandType RewasdUserCommandType { get; set; }

        private Drawing _svgUri;
        public Drawing SVGUri
        {
            get => _svgUri;
            set
            {
                // Assigning the same object again returns early and raises no notification.
                if (_svgUri == value)
                    return;

                _svgUri = value;
                OnPropertyChanged(nameof(SVGUri));
            }
        }

        private ImageSource _ico;
        public ImageSource Ico
        {
            get => _ico;
            set
            {
                if (_ico == value)
                    return;

                _ico = value;
                OnPropertyChanged(nameof(Ico));
            }
        }

        public bool IsUserCommand => this is BaseRewasdUserCommand;
        /// <summary>
        /// For a non-command the null-conditional gives null, and null == 18 is false, so only user
        /// commands with CommandId 18 qualify.
        /// </summary>
        public bool IsVirtualGyroReset => (this as BaseRewasdUserCommand)?.CommandId == 18;
        public bool IsUserServiceCommand => IsUserCommand && this is SimpleServiceUserCommand;
        public bool IsAnyRadialMenuCommand => IsRadialMenuCommand ;
        public bool IsRadialMenuCommand => IsUserCommand && RewasdUserCommandType == RewasdUserCommandType.RadialMenuCommand;
        public bool IsBlacklist => PCKeyCategory == PCKeyCategory.Blacklist;
        /// <summary>
        /// The expression reduces to SVGUri == null || IsNotMapped || IsMappedToNumKey: a mapped
        /// entry that has a drawing shows no key bind unless it is a number key.
        /// </summary>
        public bool IsVirtualKeyBindVisible => !(SVGUri != null || IsNotMapped) || IsMappedToNumKey || IsNotMapped;
        public virtual bool IsKeyboard => false;
        public virtual bool IsGamepad => false;
        public virtual bool IsGamepadOrGyroTilt => false;
        public virtual bool IsGamepadStick => false;
        public virtual bool IsMouse => false;
        public virtual bool IsVirtualTouchpadSwipeOrZoom => false;
        public virtual bool IsVirtualTouchpad => false;
        public virtual bool IsVirtualGyroTilt => false;

        public virtual bool IsMouseDigital => false;
        public virtual bool IsMouseDirection => false;
        public virtual bool IsMouseFlickDirection => false;
        public virtual bool IsMouseWheel => false;

        public virtual bool IsMappedToNumKey => false;

        public virtual bool IsNotMapped => this == KeyScanCodeV2.NoMap;
        public virtual bool IsDoNotInherit => this == KeyScanCodeV2.NoInheritance;

        /// <summary>
        /// Annotations are shown for every mapping except the no-map and do-not-inherit markers,
        /// unless a subclass overrides this.
        /// </summary>
        public virtual bool IsShowAnnotation => !IsNotMapped && !IsDoNotInherit;

        /// <summary>
        /// -1 means there is no string id and FriendlyName returns the stored text; any other value
        /// makes FriendlyName fetch text from DTLocalization and ignore the stored text.
        /// </summary>
        private int _displayNameStrId = -1;

        private string _friendlyName;

        [JsonProperty("FriendlyName")]
        public string FriendlyName
        {
            get
            {
                if (_displayNameStrId == -1)
                    return _friendlyName;
                else
                    return DTLocalization.GetString(_displayNameStrId);
            }
            set
            {
                _friendlyName = value;
            }
        }

        public Localizable ToolTip { get; set; }

        public BaseRewasdMapping(string desc, string altDesc = null, string friendlyName = null, string shortFriendlyName = null, PCKeyCategory keyCategory = PCKeyCategory.Normal, string imageSourceResourceName = null, string drawingResourceName = null, int displayNameStrId = -1, RewasdUserCommandType rewasdUserCommandType = RewasdUserCommandType.Common)
        {
            Description = desc;
            AltDescription = altDesc;
            PCKeyCategory = keyCategory;
            ImageSourceResourceName = imageSourceResourceName;
            DrawingResourceName = drawingResourceName;
            RewasdUserCommandType = rewasdUserCommandType;
            // FriendlyName is assigned while _displayNameStrId still holds -1, so the stored text
            // falls back to Description when no friendly name is given.
            FriendlyName = friendlyName ?? Description;
            _displayNameStrId = displayNameStrId;
            // This line runs after the id is set, so with an id the short name copies the
            // localized string of the current language once and does not follow later language
            // changes.
            ShortFriendlyName = shortFriendlyName ?? FriendlyName;

            // The handler only re-announces FriendlyName, so bindings re-read it through
            // DTLocalization in the new language; the protected constructors do not subscribe.
            TranslationManager.Instance.LanguageChanged += (s, e) => 
            { 
                OnPropertyChanged(nameof(FriendlyName));
            };

            // These virtual calls run before any subclass constructor body, so an override sees
            // the subclass's fields still at their defaults.
            InitSVGUriFromAppResources();
            InitIcoFromAppResources();
        }

        protected virtual void InitIcoFromAppResources()
        {
            if (string.IsNullOrEmpty(ImageSourceResourceName))
                return;

            // TryFindResource yields null for a missing key, and "as" yields null for a resource
            // of another type, leaving Ico null; Application.Current must exist, so building a
            // mapping outside a running WPF application fails here.
            Ico = Application.Current.TryFindResource(ImageSourceResourceName) as ImageSource;
        }

        protected virtual void InitSVGUriFromAppResources()
        {
            if (string.IsNullOrEmpty(DrawingResourceName))
                return;

            SVGUri = Application.Current.TryFindResource(DrawingResourceName) as Drawing;
        }

        /// <summary>
        /// Leaves every property unset and loads no resources; FriendlyName returns null until it
        /// is assigned.
        /// </summary>
        protected BaseRewasdMapping()
        {
            
        }
        /// <summary>
        /// Takes Description from the serialized entries and ignores all others, so subclasses read
        /// their own entries from the same info.
        /// </summary>
        protected BaseRewasdMapping(SerializationInfo info, StreamingContext context)
        {
            SerializationInfoEnumerator enumerator = info.GetEnumerator();

            while (enumerator.MoveNext())
            {
                SerializationEntry entry = enumerator.Current;

                switch (entry.Name)
                {
                    case "Description":
                        Description = (string)info.GetValue(entry.Name, typeof(string));
                        break;
                }
            }
        }

        //ISerializable
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Only Description is written here, under the same key the serialization constructor
            // reads.
            info.AddValue("Description", Description);
        }
    }
}
