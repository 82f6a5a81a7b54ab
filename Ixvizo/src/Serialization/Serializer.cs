using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;

namespace Ixvizo.Serialization
{
    /// <summary>
    ///     General purpose serializer, use extension methods from System.IO namespace.
    /// </summary>
    public static class Serializer
    {
        /// <summary>
        /// The formatter type is created by reflection, so it needs a public parameterless
        /// constructor; the generic setter enforces that.
        /// </summary>
        public static Type DefaultFormatterType { get; set; }

        static Serializer()
        {
            DefaultFormatterType = typeof(BinaryFormatter);
        }


        /// <summary>
        ///     Sets the default IFormatter that is used when using Stream.Serialize.
        ///     An instance of TFormatter will be created and used to serialize / deserialize.
        /// </summary>
        /// <typeparam name="TFormatter"></typeparam>
        public static void SetDefaultFormatterType<TFormatter>() where TFormatter : IFormatter, new()
        {
            DefaultFormatterType = typeof(TFormatter);
        }
    }
}
