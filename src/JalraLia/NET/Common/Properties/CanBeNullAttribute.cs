using System;

namespace JalraLia.NET.Common.Properties
{
    /// <summary>
    /// Marks a value that may be null, so its users must check it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
                    AttributeTargets.Field | AttributeTargets.ReturnValue)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }
}
