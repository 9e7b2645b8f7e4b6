using System;

namespace JalraLia.NET.Common.Utils.Attributes
{
    /// <summary>
    /// The string id of the text shown for an enum member; DTLocalization resolves it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LocalizedDescriptionAttribute : Attribute
    {
        public int StringId { get; }

        public LocalizedDescriptionAttribute(int stringId)
        {
            StringId = stringId;
        }
    }
}
