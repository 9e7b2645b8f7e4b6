/*
 * Models a radial menu icon as a resource string, an optional description and a category list,
 * serialized to JSON with an IconType tag. Each subclass constructor fixes its own tag; the base
 * constructor defaults it to Unknown.
 */
using Newtonsoft.Json;
using JsonSubTypes;
using reWASDCommon.Infrastructure.Enums;
using System.Collections.Generic;

#nullable enable

namespace reWASDCommon.Infrastructure {
	/// <summary>
	/// On deserialization the IconType value in the JSON picks the class: Standard gives
	/// StandardIcon, User gives UserIcon.
	/// </summary>
	[JsonConverter(typeof(JsonSubtypes), nameof(IconType))]
	[JsonSubtypes.KnownSubType(typeof(StandardIcon), RadialMenuIconType.Standard)]
	[JsonSubtypes.KnownSubType(typeof(UserIcon), RadialMenuIconType.User)]
	public class RadialMenuIcon {
		[JsonProperty(nameof(IconType))]
		public RadialMenuIconType IconType { get; }

		[JsonProperty(nameof(Resource))]
		public string Resource { get; set; }

		[JsonProperty(nameof(Description))]
		public string? Description { get; set; }

		[JsonProperty(nameof(Categories))]
		public List<RadialMenuIconCategory> Categories { get; set; }

		public RadialMenuIcon(string resource, List<RadialMenuIconCategory> categories, 
			string? description, RadialMenuIconType iconType = RadialMenuIconType.Unknown) {
			Resource = resource;
			Description = description;
			Categories = categories;
			IconType = iconType;
		}

		/// <summary>
		/// The copy is shallow: it shares the same Categories list, so changing one icon's
		/// categories changes the clone's too. Subclasses override Clone to keep their type.
		/// </summary>
		public virtual RadialMenuIcon Clone() => new RadialMenuIcon(Resource, Categories, Description, IconType);
	}

	public class StandardIcon : RadialMenuIcon {

		public StandardIcon(string resource, List<RadialMenuIconCategory> categories, string? description = null)
			: base(resource, categories, description, RadialMenuIconType.Standard) { }

		public override RadialMenuIcon Clone() => new StandardIcon(Resource, Categories, Description);
	}

	public class UserIcon : RadialMenuIcon {

		public UserIcon(string resource, List<RadialMenuIconCategory> categories, string? description = null)
			: base(resource, categories, description, RadialMenuIconType.User) { }

		public override RadialMenuIcon Clone() => new UserIcon(Resource, Categories, Description);
	}
}
