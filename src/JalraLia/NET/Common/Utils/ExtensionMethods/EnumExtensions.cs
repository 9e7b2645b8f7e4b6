using System;
using System.ComponentModel;
using System.Reflection;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Attributes;

namespace JalraLia.NET.Common.Utils.ExtensionMethods
{
    /// <summary>
    /// Texts of enum members from their Description and LocalizedDescription attributes.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// The member's Description; a member without one, or a value that names no member,
        /// gives its ToString().
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            return GetAttribute<DescriptionAttribute>(value)?.Description ?? value.ToString();
        }

        /// <summary>
        /// As GetDescription, and an empty string for null.
        /// </summary>
        public static string TryGetDescription(this Enum value)
        {
            return value == null ? string.Empty : value.GetDescription();
        }

        /// <summary>
        /// The localized text of the member's LocalizedDescription id, else its description.
        /// </summary>
        public static string TryGetLocalizedDescription(this Enum value)
        {
            LocalizedDescriptionAttribute attribute = GetAttribute<LocalizedDescriptionAttribute>(value);
            return attribute != null ? DTLocalization.GetString(attribute.StringId) : value.GetDescription();
        }

        private static T GetAttribute<T>(Enum value) where T : Attribute
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttribute<T>();
        }
    }
}
