using ApiMsg;
using CvEntitiesMsg;
using CVXmlManagedMsgBase.CVService;
using GALLANIX.WebServer.Handlers.Plan;
using ManagementServerStub;
using System.Collections.Generic;
using System.Linq;
using XmlManagedMsg;

namespace GALLANIX.WebServer.Handlers
{
    /// <summary>
    /// Handler of clients and their plans.
    /// </summary>
    public class CVClient
    {
        /// <summary>
        /// Puts each client of the request on the request's plan, off any other.
        /// </summary>
        /// <param name="request">the plan and the clients.</param>
        /// <returns>GenericResp</returns>
        public GenericResp ProcessClientToPlanAssociation(AssociateClientToPlanReq request)
        {
            CVEdgePlanV2.GetPlan(request.plan.planId, nameof(ProcessClientToPlanAssociation));
            foreach (ClientEntity client in request.clients ?? new List<ClientEntity>())
            {
                ManagementServer.Clients[client.clientId] = (client, request.plan.planId);
            }

            return new GenericResp();
        }

        /// <summary>
        /// The known clients that are not on the plan of the request.
        /// </summary>
        /// <param name="requestXml">GetLaptopsForMigrationReq as XML.</param>
        /// <returns>GetLaptopsForMigrationResp</returns>
        public GetLaptopsForMigrationResp GetPreviewOfDevicesForMigration(string requestXml)
        {
            GetLaptopsForMigrationReq request = XMLDecoder.ReadXml(requestXml, new GetLaptopsForMigrationReq()) as GetLaptopsForMigrationReq;
            int planId = request.plan?.planId ?? 0;
            CVEdgePlanV2.GetPlan(planId, nameof(GetPreviewOfDevicesForMigration));

            return new GetLaptopsForMigrationResp()
            {
                clients = ManagementServer.Clients.Values.Where(entry => entry.planId != planId).Select(entry => entry.client).ToList()
            };
        }
    }
}
