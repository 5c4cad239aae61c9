using System.IO;
using System.Xml.Serialization;

namespace WWTransac
{
    /// <summary>
    /// The XML form in which the service hands its answers over WCF and the client reads them back.
    /// </summary>
    public static class Serializing
    {
        public static string SerializeObject<T>(T pObject)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, pObject);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Returns pObject unchanged when the service answered nothing (an unknown transaction id).
        /// </summary>
        public static T LoadSerializedObject<T>(T pObject, string pXml)
        {
            if (string.IsNullOrEmpty(pXml))
                return pObject;
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringReader reader = new StringReader(pXml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
