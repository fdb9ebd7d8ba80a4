using ApiMsg;
using CvEntitiesMsg;
using CVXmlManagedMsgBase.CVService;
using GALLANIX.WebServer.Handlers.Plan;
using ManagementServerStub;
using System.Collections.Generic;

namespace GALLANIX.WebServer.Handlers
{
    /// <summary>
    /// Handler of subclients and their plans.
    /// </summary>
    public class CVSubclient
    {
        /// <summary>
        /// Puts each subclient of the request on the request's plan, off any other.
        /// </summary>
        /// <param name="request">the plan and the subclients.</param>
        /// <returns>GenericResp</returns>
        public GenericResp ProcessSubclientToPlanAssociation(AssociateSubclientToPlanReq request)
        {
            CVEdgePlanV2.GetPlan(request.plan.planId, nameof(ProcessSubclientToPlanAssociation));
            foreach (SubclientEntity subclient in request.subclients ?? new List<SubclientEntity>())
            {
                ManagementServer.Subclients[subclient.subclientId] = (subclient, request.plan.planId);
            }

            return new GenericResp();
        }
    }
}
