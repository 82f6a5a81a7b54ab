using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Ixvizo.Serialization
{
    /// <summary>
    /// Defines convenient methods for de/serialization of <see cref="S:System.SerializableAttribute">[Serializable]</see>
    /// objects using a <see cref="IFormatter"/>.
    /// </summary>
    public static class Serialize
    {
        static Serialize()
        {
            // default type fallback == BinaryFormatter
            DefaultFormatterType = typeof(BinaryFormatter);    
        }



        /// <summary>
        /// Gets the default <see cref="IFormatter"/> <see cref="Type"/>.
        /// </summary>
        public static Type DefaultFormatterType
        {
            // Assigned only by the static constructor and SetDefaultFormatterType, so it never
            // becomes null and always names an IFormatter type.
            get;
            private set;
        }



        /// <summary>
        /// Serializes the specified object using the registered fallback <see cref="IFormatter"/>.
        /// </summary>
        /// <param name="filePath">
        ///     The fully qualified path and file name of the target file.
        /// </param>
        /// <param name="obj">
        ///     The object to write to the file.
        /// </param>
        public static void ToFile(string filePath, object obj)
        {
            // A null formatter is passed on; resolving it is left to SerializeObject.
            ToFile(filePath, obj, null);
        }



        /// <summary>
        /// Serializes the specified object using the specified <see cref="IFormatter"/>.
        /// </summary>
        /// <param name="filePath">
        ///     The fully qualified path and file name of the target file.
        /// </param>
        /// <param name="obj">
        ///     The object to write to the file.
        /// </param>
        /// <param name="formatter">
        ///     The <see cref="IFormatter"/> that shall be used.
        /// </param>
        public static void ToFile(string filePath, object obj, IFormatter formatter)
        {
            // Wrapping obj in a one-element array writes it as a single record even when it is
            // itself a collection.
            ToFile(filePath, new[] { obj } as IEnumerable, formatter);
        }



        /// <summary>
        /// Serializes the specified <see cref="IEnumerable"/> of objects using the registered fallback
        /// <see cref="IFormatter"/>.
        /// </summary>
        /// <param name="filePath">
        ///     The fully qualified path and file name of the target file.
        /// </param>
        /// <param name="objects">
        ///     The <see cref="IEnumerable"/> of objects to write to the file.
        /// </param>
        public static void ToFile(string filePath, IEnumerable objects)
        {
            ToFile(filePath, objects, null);
        }



        /// <summary>
        /// Serializes the specified <see cref="IEnumerable"/> of objects using the specified
        /// <see cref="IFormatter"/>.
        /// </summary>
        /// <param name="filePath">
        ///     The fully qualified path and file name of the target file.
        /// </param>
        /// <param name="objects">
        ///     The <see cref="IEnumerable"/> of objects to write to the file.
        /// </param>
        /// <param name="formatter">
        ///     The <see cref="IFormatter"/> that shall be used.
        /// </param>
        public static void ToFile(string filePath, IEnumerable objects, IFormatter formatter)
        {
            // FileMode.Create truncates an existing file before anything is written, so an empty
            // sequence leaves an empty file and a null sequence throws after the old contents are
            // gone.
            using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                // Records are written back to back with no count or separator; AllFromFile relies
                // on this layout and reads until the end of the file.
                foreach (var obj in objects)
                    fileStream.SerializeObject(obj, formatter);
            }
        }



        /// <summary>
        /// Serializes the specified array of objects using the registered fallback <see cref="IFormatter"/>.
        /// </summary>
        /// <param name="filePath">
        ///     The fully qualified path and file name of the target file.
        /// </param>
        /// <param name="objects">
        ///     The objects to write to the file.
        /// </param>
        public static void ToFile(string filePath, params object[] objects)
        {
            // Passing null first binds to the formatter overload; an object[] passed directly
            // arrives here in normal form, so its elements become separate records.
            ToFile(filePath, null, objects);
        }



        /// <summary>
        /// Serializes the specified array of objects using the specified <see cref="IFormatter"/>.
        /// </summary>
        /// <param name="filePath">
        ///     The fully qualified path and file name of the target file.
        /// </param>
        /// <param name="formatter">
        ///     The <see cref="IFormatter"/> that shall be used.
        /// </param>
        /// <param name="objects">
        ///     The objects to write to the file.
        /// </param>
        public static void ToFile(string filePath, IFormatter formatter, params object[] objects)
        {
            // The cast routes to the IEnumerable overload so every element is written as its own
            // record.
            ToFile(filePath, objects as IEnumerable, formatter);
        }




        /// <summary>
        /// Deserializes an object from a file using the registered fallback <see cref="IFormatter"/>.
        /// </summary>
        /// <typeparam name="T">
        ///     The <see cref="Type"/> of the object to read from the file.
        /// </typeparam>
        /// <param name="filePath">
        ///     The fully qualified path and file name of the target file.
        /// </param>
        /// <returns>
        ///     The object read from the file.
        /// </returns>
        public static T FromFile<T>(string filePath)
        {
            return FromFile<T>(filePath, null);
        }



        /// <summary>
        /// Deserializes an object from a file using the specified <see cref="IFormatter"/>.
        /// </summary>
        /// <typeparam name="T">
        ///     The <see cref="Type"/> of the object to read from the file.
        /// </typeparam>
        /// <param name="filePath">
        ///     The fully qualified path and file name of the target file.
        /// </param>
        /// <param name="formatter">
        ///     The <see cref="IFormatter"/> that shall be used.
        /// </param>
        /// <returns>
        ///     The object read from the file.
        /// </returns>
        public static T FromFile<T>(string filePath, IFormatter formatter)
        {
            // Only the first record is read; any following records in the file are ignored. A
            // missing file makes FileMode.Open throw.
            using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                return fileStream.DeserializeObject<T>(formatter);
        }


        /// <summary>
        /// Enumerates consecutively deserializes objects from a file using the registered fallback
        /// <see cref="IFormatter"/>.
        /// </summary>
        /// <typeparam name="T">
        ///     The <see cref="Type"/> of the objects to read from the file.
        /// </typeparam>
        /// <param name="filePath">
        ///     The fully qualified path and file name of the target file.
        /// </param>
        /// <returns>
        ///     A <see cref="IEnumerable{T}"/> of the objects read from the file, in deserialization
        ///     order.
        /// </returns>
        public static IEnumerable<T> AllFromFile<T>(string filePath)
        {
            return AllFromFile<T>(filePath, null);
        }



        /// <summary>
        /// Enumerates and consecutively deserializes objects from a file using the specified
        /// <see cref="IFormatter"/>.
        /// </summary>
        /// <typeparam name="T">
        ///     The <see cref="Type"/> of the objects to read from the file.
        /// </typeparam>
        /// <param name="filePath">
        ///     The fully qualified path and file name of the target file.
        /// </param>
        /// <param name="formatter">
        ///     The <see cref="IFormatter"/> that shall be used.
        /// </param>
        /// <returns>
        ///     A <see cref="IEnumerable{T}"/> of the objects read from the file, in deserialization
        ///     order.
        /// </returns>
        public static IEnumerable<T> AllFromFile<T>(string filePath, IFormatter formatter)
        {
            // As an iterator, the file is opened only when enumeration starts, so a missing file
            // throws then rather than at the call. It stays open until enumeration ends or the
            // enumerator is disposed.
            using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // An empty file yields nothing; each deserialization must advance Position,
                // otherwise this loop does not end.
                while (fileStream.Position < fileStream.Length)
                    yield return fileStream.DeserializeObject<T>(formatter);
            }
        }




        /// <summary>
        /// Sets the fallback <see cref="IFormatter"/> <see cref="Type"/> for the <see cref="Serialize"/>
        /// class.
        /// Setting the fallback <see cref="IFormatter"/> is important to prevent unnecessary exceptions,
        /// since a formatter is required for each call to the respective methods.
        /// The fallback <see cref="IFormatter"/> is only used when no other formatter is explicitly
        /// specified in contrast to the respective methods of the <see cref="StreamExt"/> class.
        /// </summary>
        /// <typeparam name="TFormatter">
        /// The <see cref="Type"/> of the <see cref="IFormatter"/> that shall be used.
        /// The <see cref="Type"/> must implement the <see cref="IFormatter"/> interface and offer a public
        /// parameterless constructor.
        /// </typeparam>
        public static void SetDefaultFormatterType<TFormatter>()
            where TFormatter : IFormatter, new()
        {
            // The constraint guarantees the stored type implements IFormatter and can be created
            // through a public parameterless constructor. The setting is shared by all later calls
            // and has no synchronization.
            DefaultFormatterType = typeof (TFormatter);
        }
    }
}
