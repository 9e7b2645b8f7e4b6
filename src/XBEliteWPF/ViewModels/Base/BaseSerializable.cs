using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using JalraLia.NET.Common.ViewModel.BindableBase;

namespace XBEliteWPF.ViewModels.Base
{
    /// <summary>
    /// A bindable object that serializes as its settable properties: GetObjectData writes every
    /// public property that has a setter, and the deserialization constructor sets back each
    /// entry that names one, so a derived constructor runs after all of them are restored.
    /// Entries that name no such property are left for the derived constructor to read.
    /// </summary>
    [Serializable]
    public abstract class BaseSerializable : ZBindableBase, ISerializable
    {
        protected BaseSerializable()
        {
        }

        protected BaseSerializable(SerializationInfo info, StreamingContext context)
        {
            foreach (SerializationEntry entry in info)
            {
                PropertyInfo property = GetType().GetProperty(entry.Name, BindingFlags.Public | BindingFlags.Instance);
                if (IsSerialized(property))
                {
                    property.SetValue(this, info.GetValue(entry.Name, property.PropertyType));
                }
            }
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(IsSerialized))
            {
                info.AddValue(property.Name, property.GetValue(this), property.PropertyType);
            }
        }

        private static bool IsSerialized(PropertyInfo property)
        {
            return property != null && property.CanRead && property.SetMethod != null && property.GetIndexParameters().Length == 0;
        }
    }
}
