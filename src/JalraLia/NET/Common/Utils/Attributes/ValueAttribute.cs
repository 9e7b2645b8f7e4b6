using System;

namespace JalraLia.NET.Common.Utils.Attributes
{
    /// <summary>
    /// A value that an enum member stands for, such as the hex colour of a colour preset.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ValueAttribute : Attribute
    {
        public string Value { get; }

        public ValueAttribute(string value)
        {
            Value = value;
        }
    }
}
