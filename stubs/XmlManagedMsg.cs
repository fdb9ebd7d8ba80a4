// Stand-in for the message library's XML helpers (namespace XmlManagedMsg), which is not available:
// a message as XML text, and a message read back from XML.
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace XmlManagedMsg
{
    /// <summary>
    /// Writes messages as XML.
    /// </summary>
    public static class XMLHelper
    {
        /// <summary>
        /// The message as XML text.
        /// </summary>
        /// <param name="message">message to encode.</param>
        /// <returns>XML text.</returns>
        public static string Encode(object message)
        {
            using StringWriter writer = new StringWriter();
            new XmlSerializer(message.GetType()).Serialize(writer, message);
            return writer.ToString();
        }
    }

    /// <summary>
    /// Reads messages from XML.
    /// </summary>
    public static class XMLDecoder
    {
        /// <summary>
        /// A new object of the target's type, filled from the elements of the XML whose names
        /// match its members; the root element's name may differ and other elements are dropped.
        /// </summary>
        /// <param name="xml">XML text.</param>
        /// <param name="target">object of the type to read.</param>
        /// <returns>the object read.</returns>
        public static object ReadXml(string xml, object target)
        {
            XmlSerializer serializer = new XmlSerializer(target.GetType());
            XElement source = XElement.Parse(xml);
            XElement root = XElement.Parse(XMLHelper.Encode(target));
            root.RemoveNodes();
            root.Add(source.Elements().Where(element => target.GetType().GetProperty(element.Name.LocalName) != null));
            return serializer.Deserialize(root.CreateReader());
        }
    }
}
