// Stand-in for the message library's base messages (namespace CVXmlManagedMsgBase.CVService), which
// is not available: plain classes with the members the web server uses.
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace CVXmlManagedMsgBase.CVService
{
    /// <summary>
    /// Base of the messages. Keeps the JSON members that a message class does not declare, so that
    /// they come back as the client sent them.
    /// </summary>
    public class ProcessingInfoBase
    {
        /// <summary>JSON members not declared by the message class.</summary>
        [JsonExtensionData]
        [XmlIgnore]
        public Dictionary<string, JsonElement> ExtensionData { get; set; }
    }

    /// <summary>
    /// Outcome of a request: errorCode 0 is success.
    /// </summary>
    public class GenericResp : ProcessingInfoBase
    {
        public int errorCode { get; set; }

        public string errorMessage { get; set; }
    }
}
