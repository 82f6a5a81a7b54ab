using System;

namespace Ixvizo.Serialization.Xml
{
    /// <summary>
    /// Specifies that a property will not be serialized to an <see cref="System.Xml.Linq.XElement"/> and will not be
    /// deserialized from a serialized XML object.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class NonSerializedPropertyAttribute : Attribute
    {
        /// <summary>
        /// Marker with no state; only its presence on a property matters, once per property.
        /// </summary>
        public NonSerializedPropertyAttribute()
        {
            
        }
    }
}
