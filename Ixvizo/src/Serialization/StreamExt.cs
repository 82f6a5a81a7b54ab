using System;
using System.IO;
using System.Runtime.Serialization;

namespace Ixvizo.Serialization
{
    /// <summary>
    /// Writes objects to and reads them from streams; without a formatter an instance of
    /// Serialize.DefaultFormatterType is used.
    /// </summary>
    public static class StreamExt
    {
        private static IFormatter _GetFormatter(IFormatter formatter)
        {
            return formatter ?? (IFormatter)Activator.CreateInstance(Serialize.DefaultFormatterType);
        }

        public static void SerializeObject<TStream, T>(this TStream stream, T obj, IFormatter formatter = null) where TStream : Stream
        {
            _GetFormatter(formatter).Serialize(stream, obj);
        }

        public static T DeserializeObject<T>(this Stream stream, IFormatter formatter = null)
        {
            return (T)_GetFormatter(formatter).Deserialize(stream);
        }
    }
}
