// Stand-in for the message library's task manager messages (namespace TMMsgMsg), which is not
// available: a plain message class.
using CVXmlManagedMsgBase.CVService;

namespace TMMsgMsg
{
    /// <summary>
    /// A task and its schedule; the web server passes it on as the client sent it.
    /// </summary>
    public class TaskInfo : ProcessingInfoBase
    {
    }
}
