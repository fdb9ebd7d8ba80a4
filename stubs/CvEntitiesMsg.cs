// Stand-in for the message library's entity messages (namespace CvEntitiesMsg), which is not
// available: plain message classes.
using CVXmlManagedMsgBase.CVService;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace CvEntitiesMsg
{
    /// <summary>
    /// Kinds of entity.
    /// </summary>
    public enum EntityType
    {
        plan,
        client,
        subclient
    }

    /// <summary>
    /// A plan by id and name; isplanIdSet turns true when planId is set.
    /// </summary>
    public class PlanEntity : ProcessingInfoBase
    {
        private int _planId;

        public int planId { get => _planId; set { _planId = value; isplanIdSet = true; } }

        public string planName { get; set; }

        [JsonIgnore, XmlIgnore]
        public bool isplanIdSet { get; private set; }
    }

    /// <summary>
    /// A client (a laptop or a server).
    /// </summary>
    public class ClientEntity : ProcessingInfoBase
    {
        public int clientId { get; set; }

        public string clientName { get; set; }
    }

    /// <summary>
    /// A subclient of the client clientId.
    /// </summary>
    public class SubclientEntity : ProcessingInfoBase
    {
        public int subclientId { get; set; }

        public string subclientName { get; set; }

        public int clientId { get; set; }
    }

    /// <summary>
    /// An entity of any type.
    /// </summary>
    public class GenericEntity : ProcessingInfoBase
    {
        public EntityType entityType { get; set; }

        public int entityId { get; set; }

        public string entityName { get; set; }
    }

    /// <summary>
    /// A user.
    /// </summary>
    public class UserEntity : ProcessingInfoBase
    {
        public int userId { get; set; }
    }

    /// <summary>
    /// A user group.
    /// </summary>
    public class UserGroupEntity : ProcessingInfoBase
    {
        public int userGroupId { get; set; }
    }
}
