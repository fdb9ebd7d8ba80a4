using ApiMsg;
using AppMsg;
using CvEntitiesMsg;
using CVXmlManagedMsgBase.CVService;
using GALLANIX.WebServer.Handlers.Plan.Entity;
using ManagementServerStub;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.Json;

namespace GALLANIX.WebServer.Handlers.Plan
{
    /// <summary>
    /// Handler of plans, their parts, associations and addons, over the management server.
    /// </summary>
    public class CVEdgePlanV2
    {
        /// <summary>
        /// The stored plan of the id.
        /// </summary>
        /// <param name="planId">id of plan.</param>
        /// <param name="callerName">context information of the caller.</param>
        /// <returns>the plan; one that does not exist is a 404 HandlerException.</returns>
        internal static PlanDetails GetPlan(int planId, string callerName)
        {
            if (!ManagementServer.Plans.TryGetValue(planId, out PlanDetails plan))
            {
                throw new HandlerException(HttpStatusCode.NotFound, (int)HttpStatusCode.NotFound, $"Plan {planId} does not exist.", null, callerName);
            }

            return plan;
        }

        /// <summary>
        /// Applies a change to a stored plan.
        /// </summary>
        /// <param name="planId">id of plan.</param>
        /// <param name="change">the change.</param>
        /// <param name="callerName">context information of the caller.</param>
        /// <returns>GenericResp</returns>
        private static GenericResp ChangePlan(int planId, Action<PlanDetails> change, string callerName)
        {
            change(GetPlan(planId, callerName));
            return new GenericResp();
        }

        /// <summary>
        /// Stores the plan of the request under a new id.
        /// </summary>
        /// <param name="request">CreatePlanReq</param>
        /// <returns>CreatePlanResp with the new id and name.</returns>
        public CreatePlanResp CreatePlan(CreatePlanReq request)
        {
            PlanEntity planEntity = request.plan.summary.plan;
            planEntity.planId = ManagementServer.NewPlanId();
            ManagementServer.Plans[planEntity.planId] = request.plan;
            return new CreatePlanResp() { plans = new List<PlanEntity>() { planEntity } };
        }

        /// <summary>
        /// Adds the laptop backup content of the request that the plan of the same name lacks;
        /// creates the plan where there is none.
        /// </summary>
        /// <param name="request">CreatePlanReq</param>
        /// <returns>CreatePlanResp with the plan's id and name.</returns>
        public CreatePlanResp ComposePlan(CreatePlanReq request)
        {
            PlanDetails plan = ManagementServer.Plans.Values.FirstOrDefault(stored => !stored.summary.isDeleted &&
                string.Equals(stored.summary.plan.planName, request.plan.summary.plan.planName, StringComparison.OrdinalIgnoreCase));
            if (plan == null)
            {
                return CreatePlan(request);
            }

            plan.laptop ??= new UpdatePlanLaptopInfo();
            plan.laptop.content ??= new PlanContent();
            plan.laptop.content.backupContent ??= new List<string>();
            plan.laptop.content.backupContent.AddRange(request.plan.laptop.content.backupContent.Except(plan.laptop.content.backupContent).ToList());
            return new CreatePlanResp() { plans = new List<PlanEntity>() { plan.summary.plan } };
        }

        /// <summary>
        /// Creates each plan of the request.
        /// </summary>
        /// <param name="request">CreatePlansBundleReq</param>
        /// <returns>CreatePlanResp with every new id and name.</returns>
        public CreatePlanResp CreatePlansBundle(CreatePlansBundleReq request)
        {
            return new CreatePlanResp() { plans = request.args.SelectMany(planRequest => CreatePlan(planRequest).plans).ToList() };
        }

        /// <summary>
        /// Summaries of the plans that pass the filters, sorted, then cut by offset and limit.
        /// </summary>
        /// <param name="type">type of plan; InvalidPlanType: any.</param>
        /// <param name="subType">subtype of plan; DefaultSubtype: any.</param>
        /// <param name="owner">plans of the signed-in user; this server has no sign-in, so it passes through.</param>
        /// <param name="includeComplete">list plans that have storage.</param>
        /// <param name="includeIncomplete">list plans that have no storage.</param>
        /// <param name="includeDeleted">list plans whose deletion is scheduled.</param>
        /// <param name="tags">comma-separated tags; a plan with any of them. Empty: any.</param>
        /// <param name="forUser">user in the plan's users part; 0: any.</param>
        /// <param name="forGroup">user group in the plan's users part; 0: any.</param>
        /// <param name="forCompany">company of the plan; -1: any.</param>
        /// <param name="ownerUserId">-1: no restriction; passes through.</param>
        /// <param name="ownerGroupId">-1: no restriction; passes through.</param>
        /// <param name="cacheParameters">sort, offset and limit.</param>
        /// <returns>GetPlansListResp</returns>
        public GetPlansListResp GetPlansList(PlanType type, PlanSubtype subType, bool owner, bool includeComplete, bool includeIncomplete, bool includeDeleted,
            string tags, int forUser, int forGroup, int forCompany, int ownerUserId, int ownerGroupId, CacheParameters cacheParameters)
        {
            string[] tagList = tags.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            IEnumerable<PlanDetails> plans = ManagementServer.Plans.Values.Where(plan =>
                (type == PlanType.InvalidPlanType || plan.summary.type == type) &&
                (subType == PlanSubtype.DefaultSubtype || plan.summary.subtype == subType) &&
                (tagList.Length == 0 || tagList.Intersect(plan.summary.tags ?? new List<string>(), StringComparer.OrdinalIgnoreCase).Any()) &&
                (includeDeleted || !plan.summary.isDeleted) &&
                (plan.storage != null ? includeComplete : includeIncomplete) &&
                (forUser == 0 || plan.users?.users?.Any(user => user.userId == forUser) == true) &&
                (forGroup == 0 || plan.users?.userGroups?.Any(group => group.userGroupId == forGroup) == true) &&
                (forCompany == -1 || plan.summary.company == forCompany));

            Func<PlanDetails, object> key = cacheParameters.SortByName ? plan => plan.summary.plan.planName : plan => plan.summary.plan.planId;
            plans = (cacheParameters.Descending ? plans.OrderByDescending(key) : plans.OrderBy(key)).Skip(Math.Max(cacheParameters.Offset, 0));
            if (cacheParameters.Limit >= 0)
            {
                plans = plans.Take(cacheParameters.Limit);
            }

            return new GetPlansListResp() { plans = plans.Select(plan => plan.summary).ToList() };
        }

        /// <summary>
        /// The plans an entity may go on: those not deleted, of the subtype when given. Which
        /// agent, app or OS suits a plan is the management server's rule: the ids pass through.
        /// </summary>
        /// <returns>GetPlansListResp</returns>
        public GetPlansListResp GetEligiblePlans(int subClientId, int backupSetId, int appId, int clientId, bool isArchiverClient, PlanSubtype planSubType, int osId)
        {
            return GetPlansList(PlanType.InvalidPlanType, planSubType, false, true, true, false, string.Empty, 0, 0, -1, -1, -1, new CacheParameters());
        }

        /// <summary>
        /// A plan by id, or the first plan of a class other than PlanClassPlan that matches type
        /// and subtype when they are given.
        /// </summary>
        /// <param name="planId">id of plan, for PlanClassPlan.</param>
        /// <param name="planClass">class of plan.</param>
        /// <param name="type">type of plan; InvalidPlanType: any.</param>
        /// <param name="subType">subtype of plan; DefaultSubtype: any.</param>
        /// <param name="levelOfProperties">depth of properties; the whole plan is given.</param>
        /// <param name="error">filled in when there is no such plan.</param>
        /// <returns>the plan, or null.</returns>
        public PlanDetails GetPlanObject(int planId, PlanClass planClass, PlanType type, PlanSubtype subType, ListPropertyLevels levelOfProperties, ref GenericResp error)
        {
            PlanDetails plan = null;
            if (planClass == PlanClass.PlanClassPlan)
            {
                ManagementServer.Plans.TryGetValue(planId, out plan);
            }
            else
            {
                plan = ManagementServer.Plans.Values.OrderBy(stored => stored.summary.plan.planId).FirstOrDefault(stored => stored.summary.planClass == planClass &&
                    (type == PlanType.InvalidPlanType || stored.summary.type == type) &&
                    (subType == PlanSubtype.DefaultSubtype || stored.summary.subtype == subType));
            }

            if (plan == null)
            {
                error.errorCode = (int)HttpStatusCode.NotFound;
                error.errorMessage = planClass == PlanClass.PlanClassPlan ? $"Plan {planId} does not exist." : $"No plan of class {planClass} exists.";
            }

            return plan;
        }

        /// <summary>
        /// One part of a plan found as by GetPlanObject.
        /// </summary>
        /// <returns>the part, or null when it was never set.</returns>
        public ProcessingInfoBase GetPlanEntity(PlanEntities planEntity, int planId, PlanClass planClass, PlanType type, PlanSubtype subType, ListPropertyLevels levelOfProperties, ref GenericResp error)
        {
            PlanDetails plan = GetPlanObject(planId, planClass, type, subType, levelOfProperties, ref error)
                ?? throw new HandlerException(HttpStatusCode.NotFound, error.errorCode, error.errorMessage, null, nameof(GetPlanEntity));
            return plan.GetEntity(planEntity);
        }

        /// <summary>
        /// Replaces each part of the stored plan that the request carries; a name in the summary
        /// renames the plan.
        /// </summary>
        /// <param name="request">UpdatePlanReq with the plan id in its summary.</param>
        /// <param name="operationFlag">how the management server carries out the update.</param>
        /// <param name="levelOfProperties">depth of properties.</param>
        /// <returns>GenericResp</returns>
        public GenericResp UpdatePlan(UpdatePlanReq request, OperationFlag operationFlag, ListPropertyLevels levelOfProperties)
        {
            PlanDetails plan = GetPlan(request.summary.plan.planId, nameof(UpdatePlan));
            foreach (PropertyInfo part in typeof(PlanDetails).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                object value = part.GetValue(request);
                if ((value != null) && (part.Name != nameof(PlanDetails.summary)))
                {
                    part.SetValue(plan, value);
                }
            }

            if (!string.IsNullOrWhiteSpace(request.summary.plan.planName))
            {
                plan.summary.plan.planName = request.summary.plan.planName;
            }

            return new GenericResp();
        }

        /// <summary>
        /// Sets each member named in the pairs in the plan's storage part.
        /// </summary>
        /// <param name="planId">id of plan.</param>
        /// <param name="data">name/value pairs.</param>
        /// <returns>StorageModifyResp with the storage part after the change.</returns>
        public StorageModifyResp UpdatePlanStoragePolicy(int planId, NameValueCollection data)
        {
            PlanDetails plan = GetPlan(planId, nameof(UpdatePlanStoragePolicy));
            plan.storage ??= new StoragePolicyInfoResp();
            plan.storage.ExtensionData ??= new Dictionary<string, JsonElement>();
            foreach (string name in data.AllKeys)
            {
                plan.storage.ExtensionData[name] = JsonSerializer.SerializeToElement(data[name]);
            }

            return new StorageModifyResp() { storage = plan.storage };
        }

        /// <summary>
        /// Removes a plan and its associations.
        /// </summary>
        /// <param name="planId">id of plan.</param>
        /// <returns>GenericResp</returns>
        public GenericResp DeletePlan(int planId)
        {
            DeleteAllAssociations(planId);
            ManagementServer.Plans.TryRemove(planId, out _);
            return new GenericResp();
        }

        /// <summary>
        /// Marks a plan deleted: it leaves the lists but for includeDeleted and stays readable.
        /// </summary>
        /// <param name="planId">id of plan.</param>
        /// <returns>GenericResp</returns>
        public GenericResp SchedulePlanDeletion(int planId)
        {
            return ChangePlan(planId, plan => plan.summary.isDeleted = true, nameof(SchedulePlanDeletion));
        }

        /// <summary>
        /// Clears one part of a plan.
        /// </summary>
        /// <param name="planId">id of plan.</param>
        /// <param name="planEntity">the part.</param>
        /// <returns>GenericResp</returns>
        public GenericResp DeletePlanEntity(int planId, PlanEntities planEntity)
        {
            return ChangePlan(planId, plan => plan.SetEntity(planEntity, null), nameof(DeletePlanEntity));
        }

        /// <summary>
        /// Schedules the clearing of one part of a plan; the management server carries it out at once.
        /// </summary>
        /// <param name="planId">id of plan.</param>
        /// <param name="planEntity">the part.</param>
        /// <returns>GetPlanDetailsResp with the plan after the deletion.</returns>
        public GetPlanDetailsResp SchedulePlanEntityDeletion(int planId, PlanEntities planEntity)
        {
            DeletePlanEntity(planId, planEntity);
            return new GetPlanDetailsResp() { plan = GetPlan(planId, nameof(SchedulePlanEntityDeletion)), error = new GenericResp() };
        }

        /// <summary>
        /// Takes every client and subclient off a plan; they stay known to the server.
        /// </summary>
        /// <param name="planId">id of plan.</param>
        /// <returns>GenericResp</returns>
        public GenericResp DeleteAllAssociations(int planId)
        {
            GetPlan(planId, nameof(DeleteAllAssociations));
            foreach (KeyValuePair<int, (ClientEntity client, int planId)> entry in ManagementServer.Clients.Where(entry => entry.Value.planId == planId))
            {
                ManagementServer.Clients[entry.Key] = (entry.Value.client, 0);
            }

            foreach (KeyValuePair<int, (SubclientEntity subclient, int planId)> entry in ManagementServer.Subclients.Where(entry => entry.Value.planId == planId))
            {
                ManagementServer.Subclients[entry.Key] = (entry.Value.subclient, 0);
            }

            return new GenericResp();
        }

        /// <summary>
        /// Puts the client entities of the request on its plan.
        /// </summary>
        /// <param name="request">AssociatePlanReq</param>
        /// <returns>GenericResp</returns>
        public GenericResp ProcessEntitiesToPlanAssociation(AssociatePlanReq request)
        {
            return new CVClient().ProcessClientToPlanAssociation(new AssociateClientToPlanReq()
            {
                plan = request.plan,
                clients = (request.entities ?? new List<GenericEntity>()).Where(entity => entity.entityType == EntityType.client)
                    .Select(entity => new ClientEntity() { clientId = entity.entityId, clientName = entity.entityName }).ToList()
            });
        }

        /// <summary>
        /// A plan's clients.
        /// </summary>
        /// <param name="planId">id of plan.</param>
        /// <returns>GetPlanClientsResp</returns>
        public GetPlanClientsResp GetListOfAssociatedClients(int planId)
        {
            GetPlan(planId, nameof(GetListOfAssociatedClients));
            return new GetPlanClientsResp() { clients = ManagementServer.Clients.Values.Where(entry => entry.planId == planId).Select(entry => entry.client).ToList() };
        }

        /// <summary>
        /// A plan's subclients.
        /// </summary>
        /// <param name="planId">id of plan.</param>
        /// <returns>GetPlanSubclientsResp</returns>
        public GetPlanSubclientsResp GetListOfAssociatedSubclients(int planId)
        {
            GetPlan(planId, nameof(GetListOfAssociatedSubclients));
            return new GetPlanSubclientsResp() { subclients = ManagementServer.Subclients.Values.Where(entry => entry.planId == planId).Select(entry => entry.subclient).ToList() };
        }

        /// <summary>
        /// A plan's clients and subclients.
        /// </summary>
        /// <param name="planId">id of plan.</param>
        /// <returns>GetEntitiesCountAssociatedWithPlanResp</returns>
        public ProcessingInfoBase GetAllPlanAssociations(int planId)
        {
            return GetEntitiesCountAssociatedWithPlan(planId, true, 0, null);
        }

        /// <summary>
        /// For each entity type on a plan, the count, and the entities when asked for.
        /// </summary>
        /// <param name="planId">id of plan.</param>
        /// <param name="getDetails">give the entities too.</param>
        /// <param name="company">company of the entities; the management server's entities carry none, so it passes through.</param>
        /// <param name="entityTypes">the types to give; null: all.</param>
        /// <returns>GetEntitiesCountAssociatedWithPlanResp</returns>
        public GetEntitiesCountAssociatedWithPlanResp GetEntitiesCountAssociatedWithPlan(int planId, bool getDetails, int company, List<EntityType> entityTypes)
        {
            List<ClientEntity> clients = GetListOfAssociatedClients(planId).clients;
            List<SubclientEntity> subclients = GetListOfAssociatedSubclients(planId).subclients;
            GetEntitiesCountAssociatedWithPlanResp response = new GetEntitiesCountAssociatedWithPlanResp() { entityCounts = new List<EntityCount>() };
            if (entityTypes?.Contains(EntityType.client) ?? true)
            {
                response.entityCounts.Add(new EntityCount() { entityType = EntityType.client, count = clients.Count });
                response.clients = getDetails ? clients : null;
            }

            if (entityTypes?.Contains(EntityType.subclient) ?? true)
            {
                response.entityCounts.Add(new EntityCount() { entityType = EntityType.subclient, count = subclients.Count });
                response.subclients = getDetails ? subclients : null;
            }

            return response;
        }

        /// <summary>
        /// A plan's laptop backup content.
        /// </summary>
        /// <param name="planId">id of plan.</param>
        /// <param name="idaType">agent type; passes through.</param>
        /// <returns>GetPlanContentResp</returns>
        public GetPlanContentResp GetPlanContent(int planId, int idaType)
        {
            return new GetPlanContentResp() { content = GetPlan(planId, nameof(GetPlanContent)).laptop?.content };
        }

        /// <summary>
        /// The number of distinct users in the users parts of the plans not deleted.
        /// </summary>
        /// <returns>GetPlanMetricsResp</returns>
        public GetPlanMetricsResp GetTotalUsersMappedToPlans()
        {
            return new GetPlanMetricsResp()
            {
                totalUsers = ManagementServer.Plans.Values.Where(plan => !plan.summary.isDeleted)
                    .SelectMany(plan => plan.users?.users ?? new List<UserEntity>()).Select(user => user.userId).Distinct().Count()
            };
        }

        /// <summary>
        /// Sets the plan's database addon part to the request, or to an empty one.
        /// </summary>
        /// <returns>GenericResp</returns>
        public GenericResp EnableDatabaseAddon(int planId, UpdatePlanDBInfo request)
        {
            return ChangePlan(planId, plan => plan.database = request ?? new UpdatePlanDBInfo(), nameof(EnableDatabaseAddon));
        }

        /// <summary>
        /// Clears the plan's database addon part.
        /// </summary>
        /// <returns>GenericResp</returns>
        public GenericResp DisableDatabaseAddon(int planId)
        {
            return ChangePlan(planId, plan => plan.database = null, nameof(DisableDatabaseAddon));
        }

        /// <summary>
        /// Sets the plan's laptop (file system) part to the request, or to an empty one.
        /// </summary>
        /// <returns>GenericResp</returns>
        public GenericResp EnableFSAddon(int planId, UpdatePlanLaptopInfo request)
        {
            return ChangePlan(planId, plan => plan.laptop = request ?? new UpdatePlanLaptopInfo(), nameof(EnableFSAddon));
        }

        /// <summary>
        /// Clears the plan's laptop (file system) part.
        /// </summary>
        /// <returns>GenericResp</returns>
        public GenericResp DisableFSAddon(int planId)
        {
            return ChangePlan(planId, plan => plan.laptop = null, nameof(DisableFSAddon));
        }

        /// <summary>
        /// Sets the plan's snap addon part to the request, or to an empty one.
        /// </summary>
        /// <returns>GenericResp</returns>
        public GenericResp EnableSnapAddon(int planId, UpdatePlanSnapInfo request)
        {
            return ChangePlan(planId, plan => plan.snap = request ?? new UpdatePlanSnapInfo(), nameof(EnableSnapAddon));
        }

        /// <summary>
        /// Clears the plan's snap addon part.
        /// </summary>
        /// <returns>GenericResp</returns>
        public GenericResp DisableSnapAddon(int planId)
        {
            return ChangePlan(planId, plan => plan.snap = null, nameof(DisableSnapAddon));
        }

        /// <summary>
        /// Turns the plan's indexing on.
        /// </summary>
        /// <returns>GenericResp</returns>
        public GenericResp EnableSolrIndexingOptionForPlan(int planId)
        {
            return ChangePlan(planId, plan => plan.summary.indexingEnabled = true, nameof(EnableSolrIndexingOptionForPlan));
        }

        /// <summary>
        /// Turns the plan's indexing off.
        /// </summary>
        /// <returns>GenericResp</returns>
        public GenericResp DisableSolrIndexingOptionForPlan(int planId)
        {
            return ChangePlan(planId, plan => plan.summary.indexingEnabled = false, nameof(DisableSolrIndexingOptionForPlan));
        }
    }
}
