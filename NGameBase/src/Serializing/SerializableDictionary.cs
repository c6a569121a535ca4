using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace NGameBase
{
    /// <summary>
    /// A dictionary that XmlSerializer can read and write: each entry is an Item element holding a
    /// Key and a Value element, each written by the serializer of its own type.
    /// </summary>
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            XmlSerializer key_serializer = new XmlSerializer(typeof(TKey));
            XmlSerializer value_serializer = new XmlSerializer(typeof(TValue));

            // An empty wrapper such as <Items/> has no end tag, so this must be read before Read
            // moves past it; returning here also skips the final ReadEndElement, which would
            // otherwise fail.
            bool empty = reader.IsEmptyElement;
            reader.Read();
            if (empty)
                return;

            // MoveToContent skips whitespace, so the loop stops at the wrapper's end tag.
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                reader.ReadStartElement("Item");
                reader.ReadStartElement("Key");
                TKey key = (TKey)key_serializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("Value");
                TValue value = (TValue)value_serializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
                // Add throws on a repeated key, so a file that lists one key twice fails to load.
                Add(key, value);
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            XmlSerializer key_serializer = new XmlSerializer(typeof(TKey));
            XmlSerializer value_serializer = new XmlSerializer(typeof(TValue));

            // The wrapper element is left to the caller; ReadXml consumes it.
            foreach (KeyValuePair<TKey, TValue> pair in this)
            {
                writer.WriteStartElement("Item");
                writer.WriteStartElement("Key");
                key_serializer.Serialize(writer, pair.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("Value");
                value_serializer.Serialize(writer, pair.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
