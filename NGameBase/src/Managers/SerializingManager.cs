/*
 * Reads and writes objects as XML with XmlSerializer, and makes deep copies by writing to a string
 * and reading it back. Loading and copying both call OnDeserialized on IGameSerializable results,
 * so links that serialization skips, such as component owners, are rebuilt before the object is
 * returned.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using NGameBase.Serializing;

namespace NGameBase.Managers
{
    public class SerializingManager : Singleton<SerializingManager>
    {
        private SerializingManager()
        {
        }
        public T LoadFromFile<T>(string filename)
        {
            using (Stream stream = File.OpenRead(filename))
            {
                using (TextReader reader = new StreamReader(stream))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    T t = (T)serializer.Deserialize(reader);
                    // Needed for actors, which otherwise come back with components that have no
                    // owner.
                    if (t is IGameSerializable)
                    {
                        ((IGameSerializable)t).OnDeserialized();
                    }
                    return t;
                }
            }
        }

        /// <summary>
        /// Makes a deep copy of the provided object by making use of xml serialization
        /// </summary>
        /// <typeparam name="T">Type of the object</typeparam>
        /// <param name="obj">The object to copy</param>
        /// <returns>A deep copy of the provided object</returns>
        public T CopyObject<T>(T obj) where T : IGameSerializable
        {
            // Only members that XmlSerializer writes are copied; ignored ones such as GUID and
            // Parent are set afresh by the constructors, so the copy gets new GUIDs and, for an
            // Actor, the current level as its parent.
            XmlSerializer serializer = new XmlSerializer(typeof(T));

            using (StringWriter textWriter = new StringWriter()) {
                serializer.Serialize(textWriter, obj);
                using (StringReader textReader = new StringReader(textWriter.ToString())) {
                    T new_object = (T)serializer.Deserialize(textReader);
                    new_object.OnDeserialized();
                    return new_object;
                }
            }
        }

        public void SaveToFile(object obj, string filename)
        {
            // CreateText overwrites any existing file of that name.
            using (TextWriter writer = System.IO.File.CreateText(filename))
            {
                // Uses the runtime type rather than the declared one, so derived classes are
                // written with their own members.
                XmlSerializer serializer = new XmlSerializer(obj.GetType());
                serializer.Serialize(writer, obj);
                writer.Close();
            }
        }
    }

}
