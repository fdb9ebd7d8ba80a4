using AppMsg;
using CVXmlManagedMsgBase.CVService;

namespace GALLANIX.WebServer.Handlers.Plan.Entity
{
    /// <summary>
    /// Parts of a plan; each is the name of the plan's member that holds it.
    /// </summary>
    public enum PlanEntities
    {
        schedule,
        logSchedule,
        indexCopySchedulePolicy,
        storage,
        logStorage,
        options,
        replicationTargets,
        exchangeMailBox,
        users,
        accessPolicy,
        alert,
        featureSet
    }

    /// <summary>
    /// Access to a plan's parts by PlanEntities value.
    /// </summary>
    public static class PlanEntityExtensions
    {
        /// <summary>
        /// Puts a body in the part of the plan named by the value.
        /// </summary>
        /// <param name="plan">the plan.</param>
        /// <param name="planEntity">the part.</param>
        /// <param name="body">the part's body; null clears it.</param>
        /// <returns>the plan.</returns>
        public static T SetEntity<T>(this T plan, PlanEntities planEntity, ProcessingInfoBase body) where T : PlanDetails
        {
            typeof(PlanDetails).GetProperty(planEntity.ToString()).SetValue(plan, body);
            return plan;
        }

        /// <summary>
        /// The part of the plan named by the value.
        /// </summary>
        /// <param name="plan">the plan.</param>
        /// <param name="planEntity">the part.</param>
        /// <returns>the part's body, or null.</returns>
        public static ProcessingInfoBase GetEntity(this PlanDetails plan, PlanEntities planEntity)
        {
            return typeof(PlanDetails).GetProperty(planEntity.ToString()).GetValue(plan) as ProcessingInfoBase;
        }
    }
}
