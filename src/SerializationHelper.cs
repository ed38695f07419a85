/*
 * Reads an XML file into a new object of type T with XmlSerializer, closing the file afterwards.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Dalnelio.WebFillerLite.Utilities
{
    public static class SerializationHelper
    {
        public static T DeserializeFromFile<T>(String path)
        {
            using (StreamReader reader = new StreamReader(path))
            {
                // The root element must carry T's name, as in <Request> in the tests.
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
