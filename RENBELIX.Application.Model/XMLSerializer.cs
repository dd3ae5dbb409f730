/*
 * Converts objects of a reference type to an XmlDocument and back using XmlSerializer. ToXML
 * serializes into a memory stream, rewinds it and loads it as a document; the overload with
 * rootName overrides the root element name, and ToObject reads a string back into T.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace RENBELIX.Application.Model
{
    public static class XMLSerializer<T> where T : class
    {
        public static XmlDocument ToXML(T serializableObject)
        {
            Type objectType = typeof(T);
            XmlSerializer serializer = new XmlSerializer(objectType);

            using (MemoryStream stream = new MemoryStream())
            {
                serializer.Serialize(stream, serializableObject);
                // Serializing leaves the position at the end; without rewinding, Load would find
                // no content and throw.
                stream.Position = 0;
                XmlDocument doc = new XmlDocument();
                doc.Load(stream);
                return doc;
            }
        }
        public static T ToObject(string xml)
        {
            T res = default;
            Type objectType = typeof(T);
            XmlSerializer serializer = new XmlSerializer(objectType);

            using (TextReader reader = new StringReader(xml))
            {
                // Throws InvalidOperationException when the root element does not match T's
                // default root, so a document made with a custom rootName cannot be read back
                // here.
                res = (T)serializer.Deserialize(reader);
            }
            return res;
        }

        public static XmlDocument ToXML(T serializableObject, string rootName)
        {
            Type objectType = typeof(T);
            XmlAttributeOverrides xmlOverrides = new XmlAttributeOverrides();
            XmlAttributes xmlAttributes = new XmlAttributes();
            XmlRootAttribute xmlRoot = new XmlRootAttribute(rootName);
            xmlAttributes.XmlRoot = xmlRoot;
            // With rootName "Request", a TokenData becomes <Request>...</Request> instead of
            // <TokenData>.
            xmlOverrides.Add(objectType, xmlAttributes);

            XmlSerializer serializer = new XmlSerializer(objectType, xmlOverrides);

            using (MemoryStream stream = new MemoryStream())
            {
                serializer.Serialize(stream, serializableObject);
                stream.Position = 0;
                XmlDocument doc = new XmlDocument();
                doc.Load(stream);
                return doc;
            }

        }
    }
}
