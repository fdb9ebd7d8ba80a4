// Stand-in for the message library's scheduling messages (namespace
// CVXmlManagedMsgTaskMgr.scheduling), which is not available: a plain message class.
using CVXmlManagedMsgBase.CVService;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace CVXmlManagedMsgTaskMgr.scheduling
{
    /// <summary>
    /// One throttle window; each is...Set flag turns true when its member is set.
    /// </summary>
    public class ThrottleScheduleOption : ProcessingInfoBase
    {
        private int _days;
        private int _startTime;
        private int _endTime;

        public int days { get => _days; set { _days = value; isdaysSet = true; } }

        public int startTime { get => _startTime; set { _startTime = value; isstartTimeSet = true; } }

        public int endTime { get => _endTime; set { _endTime = value; isendTimeSet = true; } }

        [JsonIgnore, XmlIgnore]
        public bool isdaysSet { get; private set; }

        [JsonIgnore, XmlIgnore]
        public bool isstartTimeSet { get; private set; }

        [JsonIgnore, XmlIgnore]
        public bool isendTimeSet { get; private set; }
    }
}
