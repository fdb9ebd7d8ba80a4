// Stand-in for the message library's plan messages (namespace AppMsg), which is not available:
// plain message classes with the members the web server uses. Parts that no code reads carry the
// client's JSON as it was sent (ProcessingInfoBase).
using CvEntitiesMsg;
using CVXmlManagedMsgBase.CVService;
using CVXmlManagedMsgTaskMgr.scheduling;
using System;
using System.Collections.Generic;
using TMMsgMsg;

namespace AppMsg
{
    /// <summary>
    /// Types of plan.
    /// </summary>
    public enum PlanType
    {
        InvalidPlanType,
        DataProtection,
        Archiving,
        Exchange
    }

    /// <summary>
    /// Subtypes of plan.
    /// </summary>
    public enum PlanSubtype
    {
        DefaultSubtype,
        PlanSubtypeLaptop,
        PlanSubtypeServer
    }

    /// <summary>
    /// Classes of plan: a regular plan, or the master, template or default one.
    /// </summary>
    public enum PlanClass
    {
        PlanClassPlan,
        PlanClassMaster,
        PlanClassTemplate,
        PlanClassDefault
    }

    /// <summary>
    /// How deep a plan's properties are listed.
    /// </summary>
    public enum ListPropertyLevels
    {
        PlusOne,
        PlusTwo
    }

    /// <summary>
    /// How an update is carried out.
    /// </summary>
    [Flags]
    public enum OperationFlag
    {
        Default = 0,
        Modify = 1,
        AutoFillAccessPath = 2
    }

    /// <summary>
    /// A plan's summary: its id, name, type, class and the facts the plan lists filter on.
    /// </summary>
    public class PlanSummary : ProcessingInfoBase
    {
        public PlanEntity plan { get; set; }

        public PlanType type { get; set; }

        public PlanSubtype subtype { get; set; }

        public PlanClass planClass { get; set; }

        public int company { get; set; }

        public List<string> tags { get; set; }

        /// <summary>The plan's deletion is scheduled.</summary>
        public bool isDeleted { get; set; }

        public bool indexingEnabled { get; set; }
    }

    /// <summary>
    /// A whole plan: its summary and one member per part.
    /// </summary>
    public class PlanDetails : ProcessingInfoBase
    {
        public PlanSummary summary { get; set; }

        public InheritanceRules inheritance { get; set; }

        public UpdatePlanLaptopInfo laptop { get; set; }

        public UpdatePlanDBInfo database { get; set; }

        public UpdatePlanSnapInfo snap { get; set; }

        public TaskInfo schedule { get; set; }

        public TaskInfo logSchedule { get; set; }

        public TaskInfo indexCopySchedulePolicy { get; set; }

        public StoragePolicyInfoResp storage { get; set; }

        public StoragePolicyInfoResp logStorage { get; set; }

        public PlanOptions options { get; set; }

        public UpdatePlanReplicationTargets replicationTargets { get; set; }

        public UpdatePlanExchangeInfo exchangeMailBox { get; set; }

        public UpdatePlanUsers users { get; set; }

        public UpdatePlanAccessPolicies accessPolicy { get; set; }

        public UpdatePlanAlerts alert { get; set; }

        public UpdatePlanFeatures featureSet { get; set; }
    }

    /// <summary>
    /// Update of the parts of a plan that it carries.
    /// </summary>
    public class UpdatePlanReq : PlanDetails
    {
    }

    /// <summary>
    /// Request to create a plan.
    /// </summary>
    public class CreatePlanReq : ProcessingInfoBase
    {
        public PlanDetails plan { get; set; }
    }

    /// <summary>
    /// Request to create several plans.
    /// </summary>
    public class CreatePlansBundleReq : ProcessingInfoBase
    {
        public List<CreatePlanReq> args { get; set; }
    }

    /// <summary>
    /// The plans created, by id and name.
    /// </summary>
    public class CreatePlanResp : ProcessingInfoBase
    {
        public List<PlanEntity> plans { get; set; }
    }

    /// <summary>
    /// A plan, or the error that kept it from being read.
    /// </summary>
    public class GetPlanDetailsResp : ProcessingInfoBase
    {
        public PlanDetails plan { get; set; }

        public GenericResp error { get; set; }
    }

    /// <summary>
    /// Summaries of plans.
    /// </summary>
    public class GetPlansListResp : ProcessingInfoBase
    {
        public List<PlanSummary> plans { get; set; }
    }

    /// <summary>
    /// The number of distinct users on plans.
    /// </summary>
    public class GetPlanMetricsResp : ProcessingInfoBase
    {
        public int totalUsers { get; set; }
    }

    /// <summary>
    /// A plan's backup content.
    /// </summary>
    public class PlanContent : ProcessingInfoBase
    {
        public List<string> backupContent { get; set; }
    }

    /// <summary>
    /// A plan's laptop backup content.
    /// </summary>
    public class GetPlanContentResp : ProcessingInfoBase
    {
        public PlanContent content { get; set; }
    }

    /// <summary>
    /// A plan's storage after a change by name/value pairs.
    /// </summary>
    public class StorageModifyResp : ProcessingInfoBase
    {
        public StoragePolicyInfoResp storage { get; set; }
    }

    /// <summary>
    /// A plan's laptop (file system) part.
    /// </summary>
    public class UpdatePlanLaptopInfo : ProcessingInfoBase
    {
        public PlanContent content { get; set; }
    }

    /// <summary>
    /// File system addon settings.
    /// </summary>
    public class UpdatePlanFileSystemInfo : ProcessingInfoBase
    {
        public PlanContent content { get; set; }
    }

    /// <summary>
    /// A plan's options.
    /// </summary>
    public class PlanOptions : ProcessingInfoBase
    {
        public PlanNetworkOptions network { get; set; }
    }

    /// <summary>
    /// A plan's network options.
    /// </summary>
    public class PlanNetworkOptions : ProcessingInfoBase
    {
        public bool enableThrottle { get; set; }

        public PlanThrottleOptions throttle { get; set; }
    }

    /// <summary>
    /// A plan's throttle windows.
    /// </summary>
    public class PlanThrottleOptions : ProcessingInfoBase
    {
        public List<ThrottleScheduleOption> throttle { get; set; }
    }

    /// <summary>
    /// A plan's users and user groups.
    /// </summary>
    public class UpdatePlanUsers : ProcessingInfoBase
    {
        public List<UserEntity> users { get; set; }

        public List<UserGroupEntity> userGroups { get; set; }
    }

    /// <summary>
    /// A plan's inheritance rules.
    /// </summary>
    public class InheritanceRules : ProcessingInfoBase
    {
    }

    /// <summary>
    /// Update of a plan's inheritance rules.
    /// </summary>
    public class UpdatePlanInheritanceRules : InheritanceRules
    {
    }

    /// <summary>
    /// A plan's storage.
    /// </summary>
    public class StoragePolicyInfoResp : ProcessingInfoBase
    {
    }

    /// <summary>
    /// A plan's access policies.
    /// </summary>
    public class UpdatePlanAccessPolicies : ProcessingInfoBase
    {
    }

    /// <summary>
    /// A plan's alerts.
    /// </summary>
    public class UpdatePlanAlerts : ProcessingInfoBase
    {
    }

    /// <summary>
    /// A plan's features.
    /// </summary>
    public class UpdatePlanFeatures : ProcessingInfoBase
    {
    }

    /// <summary>
    /// A plan's replication targets.
    /// </summary>
    public class UpdatePlanReplicationTargets : ProcessingInfoBase
    {
    }

    /// <summary>
    /// A plan's Exchange mailbox settings.
    /// </summary>
    public class UpdatePlanExchangeInfo : ProcessingInfoBase
    {
    }

    /// <summary>
    /// Database addon settings.
    /// </summary>
    public class UpdatePlanDBInfo : ProcessingInfoBase
    {
    }

    /// <summary>
    /// Snap addon settings.
    /// </summary>
    public class UpdatePlanSnapInfo : ProcessingInfoBase
    {
    }
}
