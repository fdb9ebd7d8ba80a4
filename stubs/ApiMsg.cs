// Stand-in for the message library's association messages (namespace ApiMsg), which is not
// available: plain message classes with the members the web server uses.
using CvEntitiesMsg;
using CVXmlManagedMsgBase.CVService;
using System.Collections.Generic;

namespace ApiMsg
{
    /// <summary>
    /// Request to put clients on a plan.
    /// </summary>
    public class AssociateClientToPlanReq : ProcessingInfoBase
    {
        public PlanEntity plan { get; set; }

        public List<ClientEntity> clients { get; set; }
    }

    /// <summary>
    /// Request to put subclients on a plan.
    /// </summary>
    public class AssociateSubclientToPlanReq : ProcessingInfoBase
    {
        public PlanEntity plan { get; set; }

        public List<SubclientEntity> subclients { get; set; }
    }

    /// <summary>
    /// Request to put entities of any type on a plan.
    /// </summary>
    public class AssociatePlanReq : ProcessingInfoBase
    {
        public PlanEntity plan { get; set; }

        public List<GenericEntity> entities { get; set; }
    }

    /// <summary>
    /// Request for the laptops that would move to a plan.
    /// </summary>
    public class GetLaptopsForMigrationReq : ProcessingInfoBase
    {
        public PlanEntity plan { get; set; }
    }

    /// <summary>
    /// The laptops that would move to a plan.
    /// </summary>
    public class GetLaptopsForMigrationResp : GetPlanClientsResp
    {
    }

    /// <summary>
    /// A plan's clients.
    /// </summary>
    public class GetPlanClientsResp : ProcessingInfoBase
    {
        public List<ClientEntity> clients { get; set; }
    }

    /// <summary>
    /// A plan's subclients.
    /// </summary>
    public class GetPlanSubclientsResp : ProcessingInfoBase
    {
        public List<SubclientEntity> subclients { get; set; }
    }

    /// <summary>
    /// How many entities of a type are on a plan.
    /// </summary>
    public class EntityCount : ProcessingInfoBase
    {
        public EntityType entityType { get; set; }

        public int count { get; set; }
    }

    /// <summary>
    /// The entities on a plan: a count per type, and the entities themselves when asked for.
    /// </summary>
    public class GetEntitiesCountAssociatedWithPlanResp : ProcessingInfoBase
    {
        public List<EntityCount> entityCounts { get; set; }

        public List<ClientEntity> clients { get; set; }

        public List<SubclientEntity> subclients { get; set; }
    }
}
