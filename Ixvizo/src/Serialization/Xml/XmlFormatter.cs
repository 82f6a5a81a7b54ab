using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace Ixvizo.Serialization.Xml
{
    /// <summary>
    /// Implements a serialization formatter for objects of type <typeparamref name="T"/>.
    /// </summary>
    /// 
    /// <remarks>
    /// The behavior of this class is subject to change, therefore its use for production purposes is
    /// discouraged.
    /// </remarks>
    public sealed class XmlFormatter<T> : IFormatter
    {
        private const string NullElementName = "Null";
        
        private static readonly string[] PrimitiveTypes =
        { 
            "System.String",
            "System.Char",
            "System.Byte",
            "System.Int16",
            "System.Int32",
            "System.Int64",
            "System.Double",
            "System.Single",
            "System.Guid",
            "System.Boolean"
        };



        public XmlFormatter()
        {
            var type = typeof(T);

            if (type.IsAbstract || type.IsInterface)
                throw new NotSupportedException("Only concrete types are supported.");
        }



        #region IFormatter
        /// <remarks>
        /// The property is not used and silently swallows assignments.
        /// </remarks>
        public ISurrogateSelector SurrogateSelector
        {
            get { return null; }
            set { }
        }

        /// <remarks>
        /// The property is not used and does not support assignments.
        /// </remarks>
        public SerializationBinder Binder
        {
            get { return null; }
            set { throw new NotSupportedException(); }
        }

        /// <remarks>
        /// The property is not used and silently swallows assignments.
        /// </remarks>
        public StreamingContext Context
        {
            get { return default(StreamingContext); }
            set { }
        }

        public object Deserialize(Stream serializationStream)
        {
            var doc = XDocument.Load(new StreamReader(serializationStream));
            return _DeserializeObj(doc.Root, typeof(T));
        }

        public void Serialize(Stream serializationStream, object graph)
        {
            var graphType = graph.With(g => g.GetType());

            if (graphType == null)
                throw new ArgumentNullException("graph");

            if (graphType != typeof(T))
            {
                throw new ArgumentException(
                    string.Format("The specified object graph must have the concrete type {0}.",
                        typeof(T).FullName),
                    "graph");
            }

            var doc = new XDocument(_SerializeObj(graphType.Name, graph, graphType));
            doc.Save(new StreamWriter(serializationStream));
        }
        #endregion



        private XElement _SerializeObj(string tagName, object obj, Type t)
        {
            // A null value keeps its element name and is marked with the Null attribute.
            if (obj == null)
                return new XElement(tagName, new XAttribute(NullElementName, true));


            object valueOrChildElements;


            // check if primitive
            if (PrimitiveTypes.Contains(t.FullName))
            {
                valueOrChildElements = obj.ToString();
            }
            // check if special
            else if (_SerializeSpecial(obj, out valueOrChildElements))
            {
                // nothing to do
            }
            // serialize properties
            else
            {
                var properties = 
                    from p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                    where !p.GetCustomAttributes(typeof(NonSerializedPropertyAttribute), true).Any()
                        && !p.GetIndexParameters().Any()
                        && p.GetSetMethod(false) != null
                    select _SerializeObj(p.Name, p.GetValue(obj, null), p.PropertyType);

                valueOrChildElements = properties.ToArray();
            }


            return new XElement(tagName, valueOrChildElements);
        }


        /// <summary>
        /// Serializes special types.
        /// </summary>
        /// <returns>
        /// True if the specified object is of a special type, otherwise false.
        /// </returns>
        private bool _SerializeSpecial(object obj, out object serializedObj)
        {
            serializedObj = null;


            /// serialize Dictionary's
            var dict = obj as IDictionary;

            if (dict != null)
            {
                var entries =
                    // A generic dictionary enumerates KeyValuePair items, so the entries are built
                    // from its keys.
                    from entry in dict.Keys.Cast<object>().Select(key => new DictionaryEntry(key, dict[key]))
                    select
                        new XElement("Entry",
                            _SerializeObj("Key", entry.Key, entry.Key.GetType()),
                            _SerializeObj("Value", entry.Value, entry.Value.With(v => v.GetType())));

                serializedObj = entries.ToArray();
            }



            /// serialize collections
            var col = obj as ICollection;

            if (col != null && dict == null)
            {
                var items =
                        from v in col.Cast<object>()
                        select _SerializeObj("Item", v, v.With(x => x.GetType()));

                serializedObj = items.ToArray();
            }



            return serializedObj != null;
        }



        private object _DeserializeObj(XElement element, Type t)
        {
            if (element == null || element.Name == NullElementName || element.Attribute(NullElementName) != null)
                return null;


            if (PrimitiveTypes.Contains(t.FullName))
                return t == typeof(Guid) ? new Guid(element.Value) : Convert.ChangeType(element.Value, t);



            object resultObj;

            try
            {
                resultObj = Activator.CreateInstance(t);
            }
            catch
            {
                resultObj = FormatterServices.GetUninitializedObject(t);
            }



            if (!_DeserializeSpecial(element, t, ref resultObj))
            {
                foreach (var child in element.Elements())
                {
                    var property = t.GetProperty(child.Name.LocalName, BindingFlags.Instance | BindingFlags.Public);

                    property.SetValue(
                        resultObj,
                        _DeserializeObj(child, property.PropertyType),
                        null);
                }
            }



            var callback = resultObj as IDeserializationCallback;

            if (callback != null)
                callback.OnDeserialization(this);

            return resultObj;
        }



        /// <summary>
        /// Deserializes special types.
        /// </summary>
        /// <returns>
        /// Whether the specified object is of a special type and was deserialized according
        /// to special type rules.
        /// </returns>
        private bool _DeserializeSpecial(XElement element, Type t, ref object resultObj)
        {
            /// check for an object that implements IDictionary
            var dict = resultObj as IDictionary;

            if (dict != null)
            {
                // check for existing IDictionary<,> implementation
                var dictInterface = t.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>));
                if (dictInterface == null)
                    throw new SerializationException(
                        string.Format(
                            "Unable to deserialize object of type '{0}', as it implements IDictionary, "
                            + "but not IDictionary<TKey, TValue>.",
                            t.FullName));

                // the entries are read with the key and value types of the implementation
                var types = dictInterface.GetGenericArguments();
                foreach (var entry in element.Elements("Entry"))
                    dict.Add(_DeserializeObj(entry.Element("Key"), types[0]), _DeserializeObj(entry.Element("Value"), types[1]));

                return true;
            }

            return false;
        }
    }
}
