using ApiMsg;
using AppMsg;
using CvEntitiesMsg;
using GALLANIX.WebServer.Handlers;
using GALLANIX.WebServer.Handlers.Plan;
using GALLANIX.WebServer.Handlers.Plan.Entity;
using CVXmlManagedMsgBase.CVService;
using CVXmlManagedMsgTaskMgr.scheduling;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Runtime.CompilerServices;
using XmlManagedMsg;

namespace GALLANIX.WebServer.Controllers
{
    /// <summary>
    /// Controller for the plan endpoints. Most actions read their ids again with
    /// GetConvertParameter instead of trusting the bound method argument. They reject a zero plan
    /// id before calling CVEdgePlanV2, and they return whatever that handler produces wrapped in
    /// Ok.
    /// </summary>
    public class CVPlan : CVControllerBase
    {
        /// <summary>
        /// Key : App id of Plan entity type
        /// Value : supported app ids of CS entiity type to work with this plan app type
        /// </summary>
        private Dictionary<int, List<int>> PlanAppTypeMap { get; } = new Dictionary<int, List<int>>()
            {
                            //CVDC_AS_BACKUPDATA_APPLICATION_TYPE   //CVDC_TM_APPLICATION_TYPE
                            {
                                33554437  ,
                                new List<int>()
                                {
                                    33,//CVDC_VIRTUAL_SERVERS_APPLICATION_TYPE   //CVDC_TM_VIRTUAL_SERVER
                                    106,//CVDC_ACTIVE_DIRECTORY_APPLICATION_TYPE   //CVDC_TM_ACTIVE_DIRECTORY
                                    134,//CVDC_BMR_APPLICATION_TYPE   //CVDC_TM_BMR
                                }
                            },
                            //CVDC_SV_SERVICE_APPLICATION_TYPE  // CVDC_TM_APPLICATION_TYPE
                            {
                                50331655 ,
                                new List<int>()
                                {
                                    11, //CVDC_FILESYSTEM_APPLICATION_TYPE  //CVDC_TM_WINDOWS_FILE_SYSTEM
                                    33, //CVDC_VIRTUAL_SERVERS_APPLICATION_TYPE  //CVDC_TM_VIRTUAL_SERVER
                                    34, //CVDC_EMAIL_LOTUS_APPLICATION_TYPE   //CVDC_TM_EMAIL
                                    42, //CVDC_DB2_APPLICATION_TYPE   //CVDC_TM_DB2
                                    43, //CVDC_SHAREPOINT_APPLICATION_TYPE   //CVDC_TM_SHAREPOINT
                                    19, //CVDC_EXCHANGE_MAILBOX_APPLICATION_TYPE  //CVDC_TM_EXCHANGE_MAILBOX
                                    20, //CVDC_EXCHANGE_DATABASE_APPLICATION_TYPE  //CVDC_TM_EXCHANGE_DATABASE
                                    17, //CVDC_CALENDAR_APPLICATION_TYPE  //CVDC_TM_CALENDAR
                                    18, //CVDC_CONTACTS_APPLICATION_TYPE   //CVDC_TM_CONTACTS
                                    21, //CVDC_EXCHANGE_PUBLIC_FOLDERS_APPLICATION_TYPE   //CVDC_TM_EXCHANGE_PUBLIC_FOLDER
                                    29, //CVDC_CONDOR_NODEJS_APPLICATION_TYPE  //CVDC_TM_CONDOR_NODEJS
                                    38, //CVDC_MYSQL_APP_TYPE  //CVDC_TM_MYSQL
                                    36, //CVDC_SQL_APPLICATION_TYPE  //CVDC_TM_SQL
                                    63, //CVDC_HANA_APP_TYPE  //CVDC_TM_HANA
                                    64, //CVDC_CASSANDRA_APP_TYPE   //CVDC_TM_CASSANDRA
                                    74  //CVDC_DYNAMODB_APP_TYPE   //CVDC_TM_DYNAMODB
                                }
                            },
                            //CVDC_TM_APPLICATION_TYPE   //CVDC_BMR_APPLICATION_TYPE
                            {
                                33579013 ,
                                new List<int>()
                                {
                                    22, // CVDC_BARE_METAL_APPLICATION_TYPE   //CVDC_BMR_BARE_METAL_APPLICATION_TYPE
                                    80, // CVDC_BM_REPOSITORY_WINDOWS_APP_TYPE    //CVDC_BMR_REPOSITORY_WINDOWS_APP_TYPE
                                    81, //CVDC_BMR_BUILDER_WINDOWS_APP_TYPE   //CVDC_BMR_BUILDER_WINDOWS_APP_TYPE
                                    135 //CVDC_BMR_BUILDER_UNIVERSAL_APP_TYPE   //CVDC_BMR_BUILDER_UNIVERSAL_APP_TYPE
                                }
                            },
                            //CVDC_TM_APPLICATION_TYPE    //CVDC_EVAULT_AP_APPLICATION_TYPE
                            {
                                67108869 ,
                                new List<int>()
                                {
                                    11, //CVDC_FILESYSTEM_APPLICATION_TYPE   //CVDC_TM_WINDOWS_FILE_SYSTEM
                                    33, //CVDC_VIRTUAL_SERVERS_APPLICATION_TYPE   //CVDC_TM_VIRTUAL_SERVER
                                    34, //CVDC_EMAIL_LOTUS_APPLICATION_TYPE   //CVDC_TM_EMAIL
                                    42, //CVDC_DB2_APPLICATION_TYPE   //CVDC_TM_DB2
                                    43, //CVDC_SHAREPOINT_APPLICATION_TYPE   //CVDC_TM_SHAREPOINT
                                    19, //CVDC_EXCHANGE_MAILBOX_APPLICATION_TYPE  //CVDC_TM_EXCHANGE_MAILBOX
                                    20, //CVDC_EXCHANGE_DATABASE_APPLICATION_TYPE  //CVDC_TM_EXCHANGE_DATABASE
                                    17, //CVDC_CALENDAR_APPLICATION_TYPE   //CVDC_TM_CALENDAR
                                    18, //CVDC_CONTACTS_APPLICATION_TYPE   //CVDC_TM_CONTACTS
                                    21, //CVDC_EXCHANGE_PUBLIC_FOLDERS_APPLICATION_TYPE   //CVDC_TM_EXCHANGE_PUBLIC_FOLDER
                                    29, //CVDC_CONDOR_NODEJS_APPLICATION_TYPE  //CVDC_TM_CONDOR_NODEJS
                                    38, //CVDC_MYSQL_APP_TYPE  //CVDC_TM_MYSQL
                                    36, //CVDC_SQL_APPLICATION_TYPE  //CVDC_TM_SQL
                                    63, //CVDC_HANA_APP_TYPE  //CVDC_TM_HANA
                                    64, //CVDC_CASSANDRA_APP_TYPE  //CVDC_TM_CASSANDRA
                                    74, //CVDC_DYNAMODB_APP_TYPE  //CVDC_TM_DYNAMODB
                                    106,//CVDC_ACTIVE_DIRECTORY_APPLICATION_TYPE   //CVDC_TM_ACTIVE_DIRECTORY
                                    134,//CVDC_BMR_APPLICATION_TYPE   //CVDC_TM_BMR
                                    22, // CVDC_BARE_METAL_APPLICATION_TYPE   //CVDC_BMR_BARE_METAL_APPLICATION_TYPE
                                    80, // CVDC_BM_REPOSITORY_WINDOWS_APP_TYPE    //CVDC_BMR_REPOSITORY_WINDOWS_APP_TYPE
                                    81, // CVDC_BMR_BUILDER_WINDOWS_APP_TYPE   //CVDC_BMR_BUILDER_WINDOWS_APP_TYPE
                                    135 //CVDC_BMR_BUILDER_UNIVERSAL_APP_TYPE   //CVDC_BMR_BUILDER_UNIVERSAL_APP_TYPE
                                }
                            },
                            //CVDC_AS_BACKUPDATA_APPLICATION_TYPE   //CVDC_TM_TENANT_APPLICATION_TYPE
                            {
                                83886085  ,
                                new List<int>()
                                {
                                    106,//CVDC_ACTIVE_DIRECTORY_APPLICATION_TYPE  //CVDC_TM_ACTIVE_DIRECTORY
                                }
                            },
                            //CVDC_AS_BACKUPDATA_APPLICATION_TYPE   //CVDC_TM_TENANT_MAX_APP_TYPE 
                            {
                                83918853  ,
                                new List<int>()
                                {
                                    106,//CVDC_ACTIVE_DIRECTORY_APPLICATION_TYPE   //CVDC_TM_ACTIVE_DIRECTORY
                                }
                            },
                            //CVDC_TM_TENANT_APPLICATION_TYPE   //CVDC_TM_TENANT_SO_APPLICATION_TYPE
                            {
                                100859907  ,
                                new List<int>()
                                {
                                    137,//CVDC_TM_TENANT_SHAREPOINT_ONLINE   //CVDC_TM_TENANT_SHAREPOINT_ONLINE
                                }
                            },
                            //CVDC_TM_TENANT_APPLICATION_TYPE  //CVDC_TM_TENANT_SOADMIN_APPLICATION_TYPE
                            {
                                 100794372  ,
                                 new List<int>()
                                 {
                                     137, //CVDC_TM_TENANT_SHAREPOINT_ONLINE_ADMIN   //CVDC_TM_TENANT_SHAREPOINT_ONLINE
                                 }
                            }
                        };



        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="provider">IServiceProvider.</param>
        public CVPlan(IServiceProvider provider) : base(provider) { }

        /// <summary>
        /// Delete plan.
        /// </summary>
        /// <param name="planId">Plan id.</param>
        /// <returns>IActionResult</returns>
        [HttpDelete("/V2/Plan/{planId}")]
        [HttpDelete("/Plan/{planId}")]
        public IActionResult DeletePlanV2(int planId)
        {
            // The route value is read again through GetConvertParameter and overrides the bound
            // argument, so conversion and error reporting follow the shared helper.
            planId = GetConvertParameter<int>("planId", nameof(DeletePlanV2));
            // confirmDelete must be sent explicitly as true. Its default of false makes a bare
            // DELETE fail with 400 rather than remove anything.
            bool confirmDelete = GetConvertParameter<bool>("confirmDelete", false, nameof(DeletePlanV2));
            bool prune = GetConvertParameter<bool>("prune", true, nameof(DeletePlanV2));

            // A zero id is checked before confirmDelete, so a request that is wrong on both counts
            // reports the id error.
            if (planId == 0)
            {
                throw new ParameterException("Invalid plan id.", nameof(DeletePlanV2));
            }
            else if (confirmDelete == false)
            {
                throw new Handlers.HandlerException(HttpStatusCode.BadRequest, 400,
                    $"Plan {planId} deletion processing canceled : Expected confirmDelete parameter is not set",
                    null
                    , nameof(DeletePlanV2));
            }
            else
            {
                // prune defaults to true here, so a plain confirmed delete removes the plan at
                // once. Passing prune=false only schedules the deletion, and the result type comes
                // from SchedulePlanDeletion.
                return Ok(prune ? new CVEdgePlanV2().DeletePlan(planId) : new CVEdgePlanV2().SchedulePlanDeletion(planId));
            }
        }


        /// <summary>
        /// API to delete laptop plans entities(user assocation, storage, schedule, etc). 
        /// </summary>
        /// <param name="planId">id of plan.</param>
        /// <returns>
        /// </returns>
        [HttpDelete("/V2/Plan/{planId}/{entityId}")]
        public IActionResult DeletePlanEntityV2(int planId, int entityId)
        {
            planId = GetConvertParameter<int>("planId", nameof(DeletePlanEntityV2));
            // entityId has to convert to a PlanEntities member, or the parameter helper fails the
            // request.
            PlanEntities planEntity = GetConvertParameter<PlanEntities>("entityId", nameof(DeletePlanEntityV2));
            bool prune = GetConvertParameter<bool>("prune", false, nameof(DeletePlanEntityV2));
            bool confirmDelete = GetConvertParameter<bool>("confirmDelete", false, nameof(DeletePlanEntityV2));

            // Same check order as plan deletion: a zero id first, then the missing confirmation.
            if (planId == 0)
            {
                throw new ParameterException("Invalid plan id.", nameof(DeletePlanEntityV2));
            }
            else if (confirmDelete == false)
            {
                throw new Handlers.HandlerException(HttpStatusCode.BadRequest, 400,
                    $"Plan {planId} deletion processing canceled : Expected confirmDelete parameter is not set",
                   null
                    , nameof(DeletePlanEntityV2));
            }
            else
            {

                // prune defaults to false here, the reverse of plan deletion, so a confirmed
                // entity delete is only scheduled unless prune=true is sent. The cast to object
                // lets the conditional operator accept the two different return types.
                return Ok(prune ? (object)new CVEdgePlanV2().DeletePlanEntity(planId, planEntity) : new CVEdgePlanV2().SchedulePlanEntityDeletion(planId, planEntity));
            }
        }

        /// <summary>
        /// API to remove all associations of a plan. 
        /// </summary>
        /// <param name="planId">id of plan.</param>
        /// <returns>
        /// </returns>
        [HttpDelete("/Plan/{planId}/AssociatedEntities")]
        [HttpDelete("/v2/Plan/{planId}/AssociatedEntities")]
        public IActionResult RemovePlanAssociations([CVEntity(EntityType.plan)] int planId)
        {
            // Unlike most actions here, negative ids are rejected too, not only zero.
            if (planId <= 0)
            {
                throw new ParameterException($"Invalid plan id : {planId}", nameof(RemovePlanAssociations));
            }

            // Removes every association of the plan in one call. There is no confirmDelete guard
            // on this route.
            return Ok(new CVEdgePlanV2().DeleteAllAssociations(planId));
        }



        /// <summary>
        /// <para><br /><br /><br /><br />
        /// <u>Available in api version : 2.0 , Available in API version : v1</u></para>
        /// 
        /// <para><br />This API is used Get  the list of plans that are associated with the organisation.</para>
        /// 
        /// <para><br />HTTP Status : 200 - Success.</para>
        /// <para>HTTP Status : 400 - Response for the bad request.</para>
        /// <para>HTTP Status : 401 - Unauthorised request.</para>
        /// <para>HTTP Status : 417 - ExpectationFailed request.</para>
        /// </summary>
        /// <returns>GetPlansListResp</returns>
        [HttpGet("/V2/Plan")]
        [HttpGet("Plan")]
        public IActionResult GetPlans()
        {
            // Every filter has a default, so a bare GET lists plans using those defaults.
            PlanType type = GetConvertParameter<PlanType>("type", PlanType.InvalidPlanType, nameof(GetPlans));
            PlanSubtype subType = GetConvertParameter<PlanSubtype>("subType", PlanSubtype.DefaultSubtype, nameof(GetPlans));
            string tags = GetConvertParameter<string>("tags", string.Empty, nameof(GetPlans));
            bool owner = GetConvertParameter<bool>("owner", false, nameof(GetPlans));
            bool includeComplete = GetConvertParameter<bool>("includeComplete", true, nameof(GetPlans));
            bool includeIncomplete = GetConvertParameter<bool>("includeIncomplete", true, nameof(GetPlans));
            bool includeDeleted = GetConvertParameter<bool>("includeDeleted", false, nameof(GetPlans));
            int forUser = GetConvertParameter<int>("forUser", 0, nameof(GetPlans));
            int forGroup = GetConvertParameter<int>("forGroup", 0, nameof(GetPlans));
            // forCompany defaults to -1, while forUser and forGroup default to 0.
            int forCompany = GetConvertParameter<int>("forCompany", -1, nameof(GetPlans));

            // Here we have Cache server based filters possibly
            if (!GetEntityCacheFilterParams(out CacheParameters cacheParams))
            {
                // But track how often they get used.
                Logger.Write(Services.Severity.Info, $"Found [{cacheParams.Count}] cache based parametes in plans request.", nameof(GetPlans));
            }

            // The two -1 values are fixed arguments, not taken from the request.
            return Ok(new CVEdgePlanV2().GetPlansList(type, subType, owner, includeComplete, includeIncomplete, includeDeleted, tags, forUser, forGroup, forCompany, -1, -1, cacheParams));
        }


        /// <summary>
		/// <para><br />This API is used to get a specific plan or master plan.</para>
        /// 
        /// <para><br /><b>Request Body</b></para>
        /// <para><b>Type</b> : string</para>
        /// <para>Use type as 'master'</para>
        ///
        /// <para><br /><b>Response Body : "GenericResponse"</b></para>
        /// </summary>
        /// <returns>GetPlanDetailsResp</returns>
        [HttpGet("/V2/Plan/{planId}")]
        [HttpGet("Plan/{planId}")]
        public IActionResult GetPlanDetails([CVEntity(EntityType.plan)] string planId)
        {
            // The route segment may be a keyword instead of a number. "master", "template" and
            // "default" are matched after trimming and ignoring case. Anything else is treated as
            // a regular plan id.
            PlanClass planClass = (string.Compare(planId.Trim(), "master", true) == 0) ? PlanClass.PlanClassMaster
                : ((string.Compare(planId.Trim(), "template", true) == 0) ? PlanClass.PlanClassTemplate
                : (string.Compare(planId.Trim(), "default", true) == 0) ? PlanClass.PlanClassDefault : PlanClass.PlanClassPlan);    //url route contains id
            // Only a regular plan carries a numeric id. The keyword classes use 0, so a keyword
            // never has to convert to int.
            int intPlanId = (planClass == PlanClass.PlanClassPlan) ? GetConvertParameter<int>("planId", nameof(GetPlanDetails)) : 0; //url route contains id

            // type has no default here and is read through the overload without one.
            PlanType type = GetConvertParameter<PlanType>("type", nameof(GetPlanDetails));
            // For a regular plan, subType defaults to laptop. For the keyword classes it is forced
            // to DefaultSubtype and any query value is ignored.
            PlanSubtype subType = (planClass == PlanClass.PlanClassPlan) ? GetConvertParameter<PlanSubtype>("subType", PlanSubtype.PlanSubtypeLaptop, nameof(GetPlanDetails)) : PlanSubtype.DefaultSubtype;
            // Details default to PlusOne property depth. GetPlanEntity defaults to PlusTwo.
            ListPropertyLevels levelOfProperties = GetConvertParameter<ListPropertyLevels>("propertyLevel", ListPropertyLevels.PlusOne, nameof(GetPlanDetails));

            GenericResp error = new GenericResp();

            // Errors from the lookup come back in the error field of a 200 response, not as an
            // HTTP failure.
            return Ok(new GetPlanDetailsResp() { plan = new CVEdgePlanV2().GetPlanObject(intPlanId, planClass, type, subType, levelOfProperties, ref error), error = error });
        }

        /// <summary>
		/// <para><br />This API is used to get a specific plan or master plan entities (schedule, storage, etc).</para>
        /// 
        /// <para><br /><b>Request Body</b></para>
        /// <para><b>Type</b> : string</para>
        /// <para>Use type as 'master'</para>
        ///
        /// <para><br /><b>Response Body : "GenericResponse"</b></para>
        /// </summary>
        /// <returns>ProcessingInfoBase</returns>
        [HttpGet("/V2/Plan/{planId}/{entityId}")]
        [HttpGet("Plan/{planId}/{entityId}")]
        public IActionResult GetPlanEntity(string planId, string entityId)
        {
            // Same keyword-to-class mapping as GetPlanDetails. Keep the two in step.
            PlanClass planClass = ((string.Compare(planId.Trim(), "master", true) == 0) ? PlanClass.PlanClassMaster
                : ((string.Compare(planId.Trim(), "template", true) == 0) ? PlanClass.PlanClassTemplate
                : (string.Compare(planId.Trim(), "default", true) == 0) ? PlanClass.PlanClassDefault : PlanClass.PlanClassPlan));    //url route contains id
            PlanType type = GetConvertParameter<PlanType>("type", nameof(GetPlanEntity));

            bool isPlan = planClass == PlanClass.PlanClassPlan;

            // For master, template or default, subType is read without a default. A regular plan
            // falls back to DefaultSubtype.
            PlanSubtype subType = !isPlan ? GetConvertParameter<PlanSubtype>("subType", nameof(GetPlanEntity)) :
                                                  GetConvertParameter<PlanSubtype>("subType", PlanSubtype.DefaultSubtype, nameof(GetPlanEntity));

            int intPlanId = isPlan ? GetConvertParameter<int>("planId", nameof(GetPlanEntity)) : 0;

            ListPropertyLevels levelOfProperties = GetConvertParameter<ListPropertyLevels>("propertyLevel", ListPropertyLevels.PlusTwo, nameof(GetPlanEntity));
            ProcessingInfoBase processingInfoBase = null;
            GenericResp error = new GenericResp();

            // "inheritance" and "associations" are matched case-insensitively before any enum
            // conversion, so they work even though they are not read as PlanEntities values.
            if (String.Compare(entityId, "inheritance", true) == 0)
            {
                // A plan without inheritance rules returns an empty InheritanceRules rather than a
                // null body.
                processingInfoBase = new CVEdgePlanV2().GetPlanObject(intPlanId, planClass, type, subType, levelOfProperties, ref error)?.inheritance ?? new InheritanceRules();
            }
            else if (String.Compare(entityId, "associations", true) == 0)
            {
                // Associations are looked up by numeric id only. Class, type and subType are not
                // used on this branch.
                processingInfoBase = new CVEdgePlanV2().GetAllPlanAssociations(intPlanId);
            }
            else
            {
                // Any other entityId must convert to a PlanEntities member.
                PlanEntities entityID = ConvertParameter<PlanEntities>("entityId", entityId, default, nameof(GetPlanEntity));
                processingInfoBase = new CVEdgePlanV2().GetPlanEntity(entityID, intPlanId, planClass, type, subType, levelOfProperties, ref error);
            }

            // A plan that was not found answers with the error the lookup filled in.
            return error.errorCode == 0 ? Ok(processingInfoBase) : NotFound(error);
        }

        /// <summary>
		/// <para><br />This API is used to get a plan's subclient content.</para>
        /// 
        /// <para><br /><b>Request Body</b></para>
        /// <para><b>Type</b> : string</para>
        ///
        /// <para><br /><b>Response Body : "BackupContent"// Info"</b></para>
        /// </summary>
        /// <returns>GetPlanContentResp</returns>
        [HttpGet("/Plan/{planId}/Subclient")]
        [HttpGet("/Plan/{planId}/Content")]
        public IActionResult GetPlanContent([CVEntity(EntityType.plan)] int planId)
        {
            // idaType defaults to 0 when absent.
            planId = GetConvertParameter<int>("planId", nameof(GetPlanContent)); //url route contains id
            int idaType = GetConvertParameter<int>("idaType", 0, nameof(GetPlanContent));

            return Ok(new CVEdgePlanV2().GetPlanContent(planId, idaType));
        }

        /// <summary>
		/// <para><br />This API is used to get a plan's schedule.</para>
        /// 
        /// <para><br /><b>Request Body</b></para>
        /// <para><b>Type</b> : string</para>
        /// <para>Use type as 'master'</para>
        ///
        /// <para><br /><b>Response Body : "GenericResponse"</b></para>
        /// </summary>
        /// <returns>ProcessingInfoBase</returns>
        [HttpGet("/Plan/{planId}/Schedule")]
        public IActionResult GetPlanSchedule(string planId)
        {
            // The entity name comes from nameof, so renaming the enum member changes the string
            // passed in.
            return GetPlanEntity(planId, nameof(PlanEntities.schedule));
        }


        /// <summary>
		/// <para><br />This API is used to get a log schedule.</para>
        /// 
        /// <para><br /><b>Request Body</b></para>
        /// <para><b>Type</b> : string</para>
        /// <para>Use type as 'master'</para>
        ///
        /// <para><br /><b>Response Body : "GenericResponse"</b></para>
        /// </summary>
        /// <returns>ProcessingInfoBase</returns>
        [HttpGet("/Plan/{planId}/LogSchedule")]
        public IActionResult GetPlanLogSchedule(string planId)
        {
            return GetPlanEntity(planId, nameof(PlanEntities.logSchedule));
        }


        /// <summary>
        /// <para><br />This API is used to get a index copy schedule.</para>
        /// 
        /// <para><br /><b>Request Body</b></para>
        /// <para><b>Type</b> : string</para>
        /// <para>Use type as 'master'</para>
        ///
        /// <para><br /><b>Response Body : "GenericResponse"</b></para>
        /// </summary>
        /// <returns>ProcessingInfoBase</returns>
        [HttpGet("/Plan/{planId}/IndexCopySchedule")]
        public IActionResult GetPlanIndexCopySchedule(string planId)
        {
            return GetPlanEntity(planId, nameof(PlanEntities.indexCopySchedulePolicy));
        }

        /// <summary>
		/// <para><br />This API is used to get a specific plan's storage.</para>
        /// 
        /// <para><br /><b>Request Body</b></para>
        /// <para><b>Type</b> : string</para>
        /// <para>Use type as 'master'</para>
        ///
        /// <para><br /><b>Response Body : "GenericResponse"</b></para>
        /// </summary>
        /// <returns>ProcessingInfoBase</returns>
        [HttpGet("/Plan/{planId}/Storage")]
        public IActionResult GetPlanStorage(string planId)
        {
            return GetPlanEntity(planId, nameof(PlanEntities.storage));
        }

        /// <summary>
        /// <para><br />This API is used to get a specific plan's log storage.</para>
        /// 
        /// <para><br /><b>Request Body</b></para>
        /// <para><b>Type</b> : string</para>
        /// <para>Use type as 'master'</para>
        ///
        /// <para><br /><b>Response Body : "GenericResponse"</b></para>
        /// </summary>
        /// <returns>ProcessingInfoBase</returns>
        [HttpGet("/Plan/{planId}/LogStorage")]
        public IActionResult GetPlanLogStorage(string planId)
        {
            return GetPlanEntity(planId, nameof(PlanEntities.logStorage));
        }

        /// <summary>
        /// <para><br /><br /><br /><br />
        /// <u>Available in api version : 2.0 , Available in API version : v1</u></para>
        /// 
        /// <para><br />This API is used Get  the list of subclients that are associated with the plan.</para>
        /// 
        /// <para><br />HTTP Status : 200 - Success.</para>
        /// <para>HTTP Status : 400 - Response for the bad request.</para>
        /// <para>HTTP Status : 401 - Unauthorised request.</para>
        /// <para>HTTP Status : 417 - ExpectationFailed request.</para>
        /// </summary>
        /// <returns>GetPlanSubclientsResp</returns>
        [HttpGet("/V2/Plan/{planId}/Subclients")]
        [HttpGet("Plan/{planId}/subclients")]
        public IActionResult GetListOfSubclientsAssociatedWithPlanV2([CVEntity(EntityType.plan)] int planId)
        {
            // The route id is read again and replaces the bound value. No zero check is made here.
            planId = GetConvertParameter<int>("planId", nameof(GetListOfSubclientsAssociatedWithPlanV2));

            return Ok(new CVEdgePlanV2().GetListOfAssociatedSubclients(planId));
        }

        /// <summary>
        /// <para><br /><br /><br /><br />
        /// <u>Available in api version : 2.0 , Available in API version : v1</u></para>
        /// 
        /// <para><br />This API is used Get  the list of plans that are eligible for the given entity.</para>
        /// 
        /// <para><br />HTTP Status : 200 - Success.</para>
        /// <para>HTTP Status : 400 - Response for the bad request.</para>
        /// <para>HTTP Status : 401 - Unauthorised request.</para>
        /// <para>HTTP Status : 417 - ExpectationFailed request.</para>
        /// </summary>
        /// <returns>GetPlansListResp</returns>
        [HttpGet("/V2/Plan/Eligible")]
        [HttpGet("/Plan/Eligible")]
        public IActionResult GetEligiblePlansListV2()
        {
            // Every filter defaults to 0 or its enum default. The handler receives them in a
            // different order from how they are read, so match arguments by position with care.
            int clientId = GetConvertParameter<int>("clientId", 0, nameof(GetEligiblePlansListV2));
            int appId = GetConvertParameter<int>("appId", 0, nameof(GetEligiblePlansListV2));
            int subClientId = GetConvertParameter<int>("subClientId", 0, nameof(GetEligiblePlansListV2));
            int backupSetId = GetConvertParameter<int>("backupSetId", 0, nameof(GetEligiblePlansListV2));
            int osId = GetConvertParameter<int>("osId", 0, nameof(GetEligiblePlansListV2));
            PlanSubtype planSubType = GetConvertParameter<PlanSubtype>("planSubType", PlanSubtype.DefaultSubtype, nameof(GetEligiblePlansListV2));
            bool isArchiverClient = GetConvertParameter<bool>("isArchiverClient", false, nameof(GetEligiblePlansListV2));

            return Ok(new CVEdgePlanV2().GetEligiblePlans(subClientId, backupSetId, appId, clientId, isArchiverClient, planSubType, osId));
        }


        /// <summary>
        /// <para><br /><br /><br /><br />
        /// <u>Available in api version : 2.0 , Available in API version : v1</u></para>
        /// 
        /// <para><br />This API is used Get  the list of clients that are associated with the plan.</para>
        /// 
        /// <para><br />HTTP Status : 200 - Success.</para>
        /// <para>HTTP Status : 400 - Response for the bad request.</para>
        /// <para>HTTP Status : 401 - Unauthorised request.</para>
        /// <para>HTTP Status : 417 - ExpectationFailed request.</para>
        /// </summary>
        /// <returns>GetPlanClientsResp</returns>
        [HttpGet("/V2/Plan/{planId}/Clients" )]
        [HttpGet("Plan/{planId}/clients" )]
        public IActionResult GetListOfClientsAssociatedWithPlanV2( )
        {
            // The id comes only from the route, since this action has no parameters.
            int planId = GetConvertParameter<int>("planId", nameof(GetListOfClientsAssociatedWithPlanV2));
            if (planId == 0)
            {
                throw new ParameterException("Invalid plan id.", nameof(GetListOfClientsAssociatedWithPlanV2));
            }
            return Ok(new CVEdgePlanV2().GetListOfAssociatedClients(planId));
        }



        /// <summary>
        /// <para><br /><br /><br /><br />
        /// <u>Available in api version : 2.0 , Available in API version : v1</u></para>
        /// 
        /// <para><br />This API is used Get  the count of all entities associated with the plan.</para>
        /// 
        /// <para><br />HTTP Status : 200 - Success.</para>
        /// <para>HTTP Status : 400 - Response for the bad request.</para>
        /// <para>HTTP Status : 401 - Unauthorised request.</para>
        /// <para>HTTP Status : 417 - ExpectationFailed request.</para>
        /// </summary>
        /// <returns>GetEntitiesCountAssociatedWithPlanResp</returns>
        [HttpGet("/V2/Plan/{planId}/AssociatedEntities")]
        [HttpGet("/Plan/{planId}/AssociatedEntities")]
        public IActionResult GetEntitiesCountAssociatedWithPlanV2([CVEntity(EntityType.plan)] int planId)
        {
            // Ids of zero or below are rejected before any other parameter is read.
            planId = GetConvertParameter<int>("planId", nameof(GetEntitiesCountAssociatedWithPlanV2));
            if (planId <= 0)
            {
                throw new ParameterException($"Invalid plan id : {planId}", nameof(GetEntitiesCountAssociatedWithPlanV2));
            }
            // getDetails defaults to true.
            bool getDetails = GetConvertParameter<bool>("getDetails", true, nameof(GetEntitiesCountAssociatedWithPlanV2));
            int company = GetConvertParameter<int>("company", 0, nameof(GetEntitiesCountAssociatedWithPlanV2));

            // Company 0 is allowed; only negative values fail.
            if (company < 0)
            {
                throw new ParameterException($"Invalid company id : {company}", nameof(GetEntitiesCountAssociatedWithPlanV2));
            }
            string entityTypeList = GetConvertParameter<string>("entityType", string.Empty, nameof(GetEntitiesCountAssociatedWithPlanV2));
            // entityTypes stays null when the parameter is absent or empty. It becomes a list only
            // when entityType has text.
            List<EntityType> entityTypes = null;

            if (!string.IsNullOrEmpty(entityTypeList))
            {
                entityTypes = new List<EntityType>();
                // The value is comma-separated. Empty items are dropped, and each name is trimmed
                // and matched to EntityType ignoring case. For example, "client, subclient" gives
                // two entries and "client,,subclient" gives the same two.
                string[] participants = entityTypeList.Split(',', StringSplitOptions.RemoveEmptyEntries);

                foreach (string participant in participants)
                {
                    if (Enum.TryParse(participant.Trim(), true, out EntityType type))
                    {
                        entityTypes.Add(type);
                    }
                    else
                    {
                        // One unknown name fails the whole request. Nothing partial is returned.
                        throw new ParameterException("Invalid entity type id : " + participant, nameof(GetEntitiesCountAssociatedWithPlanV2));
                    }
                }
            }

            return Ok(new CVEdgePlanV2().GetEntitiesCountAssociatedWithPlan(planId, getDetails, company, entityTypes));
        }

        /// <summary>
        /// <para><b><br /><br /><br /><br /><u>Available in api version : 2.0</u></b></para>
        /// 
        /// <para><br />This API is used get Metrics information about plans</para>  
        /// 
        /// <para><br />HTTP Status : 200 - Success.</para>
        /// <para>HTTP Status : 400 - Response for the bad request.</para>
        /// <para>HTTP Status : 401 - Unauthorised request.</para>
        /// <para>HTTP Status : 417 - ExpectationFailed request.</para>
        /// </summary>
        /// <returns>GenericResponse</returns>
        [HttpGet("/Plan/Metrics")]
        public IActionResult GetPlanMetrics()
        {
            string appType = GetConvertParameter<string>("apptype", nameof(GetPlanMetrics));
            // A missing or blank apptype is a 400 parameter error.
            if (string.IsNullOrWhiteSpace(appType))
            {
                throw new ParameterException("No apptype for metrics has been specified.", nameof(GetPlanMetrics));
            }

            // Only "users", in any letter case, is supported. Any other value gets 501 Not
            // Implemented.
            if (string.Compare(appType, "users", true) != 0)
            {
                throw new HandlerException(HttpStatusCode.NotImplemented, "Specified apptype is not supported for metrics");
            }

            return Ok(new CVEdgePlanV2().GetTotalUsersMappedToPlans());
        }

        /// <summary>
        /// <para><br />POST Request Body</para>
        ///
        /// <para><br />Request for the laptop plan creation.</para> 
        /// </summary>        
        /// <returns>GenericResponse</returns>
        [HttpPost("/Plan")]
        [HttpPost("/V2/Plan")]
        public IActionResult CreatePlanV2([FromBody] CreatePlanReq request)
        {
            // Checks run from the outside in: plan, then summary, then name, then subtype. Each
            // check relies on the earlier ones for its null safety.
            if (request.plan == null)
            {
                throw new ParameterException("Request has no plan definition", nameof(CreatePlanV2));
            }

            if (request.plan.summary == null)
            {
                throw new ParameterException("Request has no plan summary definition", nameof(CreatePlanV2));
            }

            // A null nested plan and a blank name give the same error.
            if (string.IsNullOrWhiteSpace(request.plan.summary.plan?.planName))
            {
                throw new ParameterException("Plan name is empty or not specified.", nameof(CreatePlanV2));
            }

            // The subtype must be given explicitly. DefaultSubtype counts as missing.
            if (request.plan.summary.subtype == PlanSubtype.DefaultSubtype)
            {
                throw new ParameterException("Plan subtype is not specified", nameof(CreatePlanV2));
            }


           return Ok(new CVEdgePlanV2().CreatePlan(request));
        }

        /// <summary>
        /// <para><br />POST Request Body</para>
        ///
        /// <para><br />Request for the laptop plan merge.</para> 
        /// </summary>        
        /// <returns>GenericResponse</returns>
        [HttpPost("/Plan/Merge")]
        [HttpPost("/V2/Plan/Merge")]
        public IActionResult ComposePlanV2([FromBody] CreatePlanReq request)
        {
            // Same validation as create, in the same order, plus the content check below.
            if (request.plan == null)
            {
                throw new ParameterException("Request has no plan definition", nameof(ComposePlanV2));
            }

            if (request.plan.summary == null)
            {
                throw new ParameterException("Request has no plan summary definition", nameof(ComposePlanV2));
            }

            if (string.IsNullOrWhiteSpace(request.plan.summary.plan?.planName))
            {
                throw new ParameterException("Plan name is empty or not specified.", nameof(ComposePlanV2));
            }

            if (request.plan.summary.subtype == PlanSubtype.DefaultSubtype)
            {
                throw new ParameterException("Plan subtype is not specified", nameof(ComposePlanV2));
            }

            // A merge also needs laptop backup content. A null anywhere on that path fails.
            if (request.plan.laptop?.content?.backupContent == null)
            {
                throw new ParameterException("Request has no plan content definition", nameof(ComposePlanV2));
            }

            return Ok(new CVEdgePlanV2().ComposePlan(request));
        }

        /// <summary>
        /// API to create (Default, Laptop) multiple plans bundle. 
        /// </summary>
        /// <param name="request">CreatePlansBundleReq object.</param>
        /// <returns>CreatePlanResp</returns>
        [HttpPost("/PlansBundle")]
        [HttpPost("/V2/PlansBundle")]
        public IActionResult CreatePlansBundleV2([FromBody] CreatePlansBundleReq request)
        {
            // A null args list and an empty one are both rejected.
            if ((request.args?.Count ?? 0) == 0)
            {
                throw new ParameterException("No plan definitions specified. Request is empty", nameof(CreatePlansBundleV2));
            }

            return Ok(new CVEdgePlanV2().CreatePlansBundle(request));
        }





        /// <summary>
        /// API to indirectly update plan entity. Mainly for UI control logic lite weight
        /// </summary>
        /// <param name="request">UpdatePlanReq body.</param>
        /// <returns>GenericResponse.</returns>
        [HttpPut("/V2/Plan")]
        public IActionResult UpdatePlanIndirectV2([FromBody] UpdatePlanReq request)
        {
            // The plan id is taken from the body and sent through the same path as the id-in-route
            // update, where it is compared with itself.
            return UpdatePlanV2(request.summary.plan.planId, request);
        }

        /// <summary>
        /// API to update plan entity.
        /// </summary>
        /// <param name="planId">Id of plan.</param>
        /// <param name="request">UpdatePlanReq body.</param>
        /// <returns>GenericResponse.</returns>
        [HttpPut("/V2/Plan/{planId}")]
        [HttpPut("/Plan/{planId}")]
        [HttpPut("/V2/Plan/{planId}/sla")]
        [HttpPut("/Plan/{planId}/sla")]
        public IActionResult UpdatePlanV2(int planId, [FromBody] UpdatePlanReq request)
        {
            // The route id is authoritative when the route has one. The body is filled in or
            // checked against it below.
            planId = GetConvertParameter<int>("planId", planId, nameof(UpdatePlanV2));


            // A body without summary or plan gets one built around the route id, so component
            // updates need not send them.
            if (request.summary == null)
            {
                request.summary = new PlanSummary();
            }

            if (request.summary.plan == null)
            {
                request.summary.plan = new PlanEntity() { planId = planId };
            }

            // An id left unset is filled from the route. An id sent explicitly, even 0, is kept
            // and then has to match.
            if (!request.summary.plan.isplanIdSet)
            {
                request.summary.plan.planId = planId;
            }

            // For example, route 5 with body planId 7 fails here, while a body with no planId
            // becomes 5.
            if (request.summary.plan.planId != planId)
            {
                throw new ParameterException($"Plan id mismatch : URI parameter {planId}, request value {request.summary.plan.planId}", nameof(UpdatePlanV2));
            }

            // Modify is always set. AutoFillAccessPath is added only when the autoFillAccessPath
            // header, not a query value, is true.
            OperationFlag operationFlag = OperationFlag.Modify |
                                          (GetConvertHeaderValue<bool>("autoFillAccessPath", false, nameof(UpdatePlanV2)) ? OperationFlag.AutoFillAccessPath : OperationFlag.Default);

            // Defaults are filled only when throttling is being enabled. Entries sent with
            // enableThrottle false or unset are passed on unchanged.
            if (request.options?.network?.enableThrottle == true)
            {
                if (request.options?.network?.throttle?.throttle != null)
                {
                    foreach (ThrottleScheduleOption throttleItem in request.options?.network?.throttle?.throttle)
                    {
                        // Only fields the client did not send are defaulted. Explicit values,
                        // including 0, are kept.
                        if (!throttleItem.isdaysSet)
                        {
                            throttleItem.days = 127;
                        }

                        if (!throttleItem.isstartTimeSet)
                        {
                            throttleItem.startTime = 0;
                        }

                        if (!throttleItem.isendTimeSet)
                        {
                            throttleItem.endTime = 0;
                        }
                    }
                }
            }

            // propertyLevel is read without a default, so it goes through the overload that has no
            // fallback value.
            var response = new CVEdgePlanV2().UpdatePlan(request, operationFlag, GetConvertParameter<ListPropertyLevels>("propertyLevel", nameof(UpdatePlanV2)));

            return Ok(response);
        }

        /// <summary>
        /// Update plan component.
        /// </summary>
        /// <param name="request">ProcessingInfoBase request body</param>
        /// <param name="planEntity">component to update</param>
        /// <param name="callerName">context information of the caller</param>
		/// <returns>IActionResult</returns>
        protected IActionResult UpdatePlanComponent(ProcessingInfoBase request, PlanEntities planEntity,
            [CallerMemberName] string callerName = "")
        {
            // The id comes from the route of the calling action, not from any planId argument.
            int planId = GetConvertParameter<int>("planId", nameof(UpdatePlanComponent));

            // Builds an update that carries only the one component, so the other plan parts are
            // not sent. It then goes through UpdatePlanV2 and its id checks.
            return UpdatePlanV2(planId, (new UpdatePlanReq() { summary = new PlanSummary() { plan = new PlanEntity() { planId = planId } } }).SetEntity(planEntity, request));
        }

        /// <summary>
        /// API to update plan access policies. 
        /// </summary>
        /// <param name="planId">Id of plan.</param>
        /// <param name="request">UpdatePlanAccessPolicies object.</param>
        /// <returns>GenericResponse</returns>
        [HttpPut("/V2/Plan/{planId}/AccessPolicies" )]
        [HttpPut("/Plan/{planId}/AccessPolicies" )]
        public IActionResult UpdatePlanAccessPoliciesV2(int planId,[FromBody] UpdatePlanAccessPolicies request)
        {
            return UpdatePlanComponent(request, PlanEntities.accessPolicy);
        }

        /// <summary>
        /// API to update plan alerts info.
        /// </summary>
        /// <param name="planId">Id of plan.</param>
        /// <param name="request">UpdatePlanAlerts object.</param>
        /// <returns>GenericResponse</returns>
        [HttpPut("/V2/Plan/{planId}/Alerts")]
        [HttpPut("/Plan/{planId}/Alerts")]
        public IActionResult UpdatePlanAlertsV2(int planId, [FromBody] UpdatePlanAlerts request)
        {
            return UpdatePlanComponent(request, PlanEntities.alert);
        }

        /// <summary>
        /// API to update plan features info. 
        /// </summary>
        /// <param name="planId">Id of plan.</param>
        /// <param name="request">UpdatePlanFeatures object.</param>
        /// <returns>GenericResponse</returns>
        [HttpPut("/V2/Plan/{planId}/Features")]
        [HttpPut("/Plan/{planId}/Features")]
        public IActionResult UpdatePlanFeaturesV2(int planId, [FromBody] UpdatePlanFeatures request)
        {
            return UpdatePlanComponent(request, PlanEntities.featureSet);
        }



        /// <summary>
        /// API to update plan storage. 
        /// </summary>
        /// <param name="planId">Id of plan.</param>
        /// <param name="request">StoragePolicyInfoResp object.</param>
        /// <returns>GenericResponse</returns>
        [HttpPut("/Plan/{planId}/DataStorage")]
        [HttpPut("/V2/Plan/{planId}/Storage")]
        [HttpPut("/Plan/{planId}/Storage" )]
        public IActionResult UpdatePlanStorageV2(int planId, [FromBody] StoragePolicyInfoResp request)
        {
            return UpdatePlanComponent(request, PlanEntities.storage);
        }

        /// <summary>
        /// API to update plan log storage. 
        /// </summary>
        /// <param name="planId">Id of plan.</param>
        /// <param name="request">StoragePolicyInfoResp object.</param>
        /// <returns>GenericResponse</returns>
        [HttpPut("/V2/Plan/{planId}/LogStorage")]
        [HttpPut("/Plan/{planId}/LogStorage" )]
        public IActionResult UpdatePlanLogStorageV2(int planId, [FromBody] StoragePolicyInfoResp request)
        {
            return UpdatePlanComponent(request, PlanEntities.logStorage);
        }

        /// <summary>
        /// API to update plan schedule. 
        /// </summary>
        /// <param name="planId">Id of plan.</param>
        /// <param name="request">TaskInfo request.</param>
        /// <returns>IActionResult object.</returns>
        [HttpPut("/V2/Plan/{planId}/Schedule")]
        [HttpPut("/Plan/{planId}/Schedule")]
        public IActionResult UpdatePlanScheduleV2(int planId, [FromBody] TMMsgMsg.TaskInfo request)
        {
            return UpdatePlanComponent(request, PlanEntities.schedule);
        }


        /// <summary>
        /// API to update plan log schedule. 
        /// </summary>
        /// <param name="planId">Id of plan.</param>
        /// <param name="request">TaskInfo request.</param>
        /// <returns>IActionResult object.</returns>
        [HttpPut("/V2/Plan/{planId}/LogSchedule")]
        [HttpPut("/Plan/{planId}/LogSchedule")]
        public IActionResult UpdatePlanLogScheduleV2(int planId, [FromBody] TMMsgMsg.TaskInfo request)
        {
            return UpdatePlanComponent(request, PlanEntities.logSchedule);
        }

        /// <summary>
        /// API to update plan index copy policies. 
        /// </summary>
        /// <param name="planId">Id of plan.</param>
        /// <param name="request">TaskInfo request.</param>
        /// <returns>IActionResult object.</returns>
        [HttpPut("/V2/Plan/{planId}/IndexCopySchedulePolicy" )]
        [HttpPut("/Plan/{planId}/IndexCopySchedulePolicy" )]
        public IActionResult UpdatePlanIndexCopyScheduleV2(int planId, [FromBody] TMMsgMsg.TaskInfo request)
        {
            return UpdatePlanComponent(request, PlanEntities.indexCopySchedulePolicy);
        }

        /// <summary>
        /// Options are way to many properties to remain controllable
        /// </summary>
        /// <param name="planId">Id of plan.</param>
        /// <param name="request">PlanOptions request.</param>
        /// <returns>IActionResult object.</returns>
        [HttpPut("/V2/Plan/{planId}/Options")]
        [HttpPut("/Plan/{planId}/Options")]
        public IActionResult UpdatePlanOptionsV2(int planId, [FromBody] PlanOptions request)
        {
            return UpdatePlanComponent(request, PlanEntities.options);
        }

        /// <summary>
        /// RepTargets are set or altered independently. 
        /// </summary>
        /// <param name="planId">Id of plan.</param>
        /// <param name="request">UpdatePlanReplicationTargets request.</param>
        /// <returns>IActionResult object.</returns>
        [HttpPut("/V2/Plan/{planId}/ReplicationTargets")]
        [HttpPut("/Plan/{planId}/ReplicationTargets")]
        public IActionResult UpdatePlanReplicationTargetsV2(int planId, [FromBody] UpdatePlanReplicationTargets request)
        {
            return UpdatePlanComponent(request, PlanEntities.replicationTargets);
        }

        /// <summary>
        /// API to update plan Exchange Mailbox info.
        /// </summary>
        /// <param name="planId">Id of plan.</param>
        /// <param name="request">UpdatePlanExchangeInfo Request.</param>
        /// <returns>GenericResponse</returns>
        [HttpPut("/V2/Plan/{planId}/ExchangeMailbox" )]
        public IActionResult UpdatePlanExchangeMailboxV2(int planId, [FromBody] UpdatePlanExchangeInfo request)
        {
            return UpdatePlanComponent(request, PlanEntities.exchangeMailBox);
        }

        /// <summary>
        /// API to update plan users info.
        /// CVDC_PLAN_USERS  was sparated because theer was too many normalization required
        /// </summary>
        /// <param name="planId">Id of plan.</param>
        /// <param name="request">UpdatePlanUsers Request.</param>
        /// <returns>GenericResponse</returns>
        [HttpPut("/V2/Plan/{planId}/Users" )]
        [HttpPut("/Plan/{planId}/Users")]
        public IActionResult UpdatePlanUsersV2(int planId,  [FromBody] UpdatePlanUsers request)
        {
            return UpdatePlanComponent(request, PlanEntities.users);
        }



        /// <summary>
        /// API to update plan inheritance rules.
        /// </summary>
        /// <param name="planId">Id of plan.</param>
        /// <param name="request">UpdatePlanInheritanceRules Request.</param>
        /// <returns>GenericResponse</returns>
        [HttpPut("/V2/Plan/{planId}/Inheritance" )]
        [HttpPut("/Plan/{planId}/Inheritance" )]
        public IActionResult UpdatePlanInheritanceV2(int planId, [FromBody] UpdatePlanInheritanceRules request)
        {
            // Inheritance is placed on its own field rather than going through SetEntity like the
            // other components.
            planId = GetConvertParameter<int>("planId", nameof(UpdatePlanInheritanceV2));
            UpdatePlanReq updateRequest = new UpdatePlanReq()
            {
                summary = new PlanSummary() { plan = new PlanEntity() { planId = planId } },
                inheritance = request
            };

            return UpdatePlanV2(planId, updateRequest);
        }

        /// <summary>
        /// API to update plan storage policy only. 
        ///, Now planEntity equalant = parentOverride , PermssionUpdatedAt , OperationType, dependentOverride  introduced
        /// Note that only 1 shared entity can be sent due to current SDK limitations**
        /// <para>parentOverride = 1</para>
        /// <para>PermssionUpdatedAt = 1</para>
        /// </summary>
        /// <param name="planId">Id of plan.</param>
        /// <param name="data">NamevalueCollection object.</param> 
        /// <returns>StorageModifyResp</returns>
        [HttpPut("/V2/Plan/{planId}/Storage/Modify")]
        [HttpPut("/Plan/{planId}/Storage/Modify" )]
        public IActionResult ModifyPlanStorageV2(int planId, [FromBody] NameValueCollection data)
        { 
            // The storage change is driven only by the name/value pairs in the body.
            planId = GetConvertParameter<int>("planId", nameof(ModifyPlanStorageV2));

            return Ok(new CVEdgePlanV2().UpdatePlanStoragePolicy(planId, data));
        }

        /// <summary>
        /// API to associate client to plan association. 
        /// </summary>
        /// <param name="request">AssociateClientToPlanReq object.</param>
        /// <returns>GenericResponse</returns>
        [HttpPut("/Plan/{planId}/Clients")]
        public IActionResult SetPlanAssociationToClients([FromBody] AssociateClientToPlanReq request)
        {
            // Zero from the route is rejected before the body is looked at.
            int planId = GetConvertParameter<int>("planId", nameof(SetPlanAssociationToClients));
            if (planId == 0)
            {
                throw new ParameterException("Invalid plan id.", nameof(SetPlanAssociationToClients));
            }

            // A null body or a body plan id that differs from the route fails. A missing body plan
            // also fails, because the null-conditional gives null.
            if ((request == null) || (request.plan?.planId != planId))
            {
                throw new ParameterException("Invalid plan id in request body.", nameof(SetPlanAssociationToClients));
            }

            // The body plan is replaced by one holding only the id, so other plan fields sent in
            // the body do not reach the handler.
            request.plan = new PlanEntity() { planId = planId };
            return Ok(new CVClient().ProcessClientToPlanAssociation(request));
        }

        /// <summary>
        /// API to associate subclients to plan association. 
        /// </summary>
        /// <param name="request">AssociateSubclientToPlanReq object.</param>
        /// <returns>GenericResponse</returns>
        [HttpPut("/Plan/{planId}/Subclients")]
        public IActionResult SetPlanAssociationToSublients([FromBody] AssociateSubclientToPlanReq request)
        {
            int planId = GetConvertParameter<int>("planId", nameof(SetPlanAssociationToSublients));
            if (planId == 0)
            {
                throw new ParameterException("Invalid plan id.", nameof(SetPlanAssociationToSublients));
            }

            // Same rule as for clients: the body plan id must equal the route id.
            if ((request == null) || (request.plan?.planId != planId))
            {
                throw new ParameterException("Invalid plan id in request body.", nameof(SetPlanAssociationToSublients));
            }

            // Only the id is kept from the body plan.
            request.plan = new PlanEntity() { planId = planId };
            return Ok(new CVSubclient().ProcessSubclientToPlanAssociation(request));
        }

        /// <summary>
        /// API to get a preview of laptops to migrate to plan association. 
        /// </summary>
        /// <param name="request">GetLaptopsForMigrationReq object.</param>
        /// <returns>GetLaptopsForMigrationResp</returns>
        [HttpPut("/Plan/MigrationDevices")]
        public IActionResult GetPreviewOfDevicesForMigration([FromBody] GetLaptopsForMigrationReq request)
        {
            // The request goes on as encoded XML, not as the object.
            return Ok(new CVClient().GetPreviewOfDevicesForMigration(XMLHelper.Encode(request)));
        }

        /// <summary>
        /// API to associate  entities to plan association. 
        /// <para>This API is used to associate eligible entities to plan(any kind Plan : default, laptop) and supports to associate multiple entities to plan.</para>
        /// <para>This API is used to apply all plan prospective settings to associated client's future data operations</para>
        /// <para>This API is used to associate multiple entities to plan with customization options</para> 
        /// <para>This API supports to associate PlanEntity and Laptop client, but in this version only laptop clients will be assoicated to plan</para>
        /// <para>AD plans are not applicable for this API, please use API to associate ADs to plans</para>
        /// <para>Exchange plans are not applicable here, please use API to associate Exchange clients to plans</para> 
        /// </summary>
        /// <param name="request">AssociatePlanReq object.</param>
        /// <returns>GenericResponse</returns>
        [HttpPut("/v2/Plan/{planId}/AssociatedEntities" )]
        public IActionResult SetPlanAssociationToEntiest([FromBody] AssociatePlanReq request)
        {
            int planId = GetConvertParameter<int>("planId", nameof(SetPlanAssociationToEntiest));
            if (planId == 0)
            {
                throw new ParameterException("Invalid plan id.", nameof(SetPlanAssociationToEntiest));
            }

            // The body plan is overwritten with the route id. No body id is compared here.
            request.plan = new PlanEntity() { planId = planId };
            return Ok(new CVEdgePlanV2().ProcessEntitiesToPlanAssociation(request));
        }


        /// <summary>
        /// API to disable license for Database Addon solution on the Master. 
        /// </summary>
        /// <returns>GenericResponse</returns>
        [HttpPut("/v2/plan/{planId}/Addon/Database/Action/Disable" )]
        public IActionResult DisableDatabaseAddon()
        {
            int intPlanId = GetConvertParameter<int>("planId", nameof(DisableDatabaseAddon));
            if (intPlanId == 0)
            {
                throw new ParameterException("Invalid plan id.", nameof(DisableDatabaseAddon));
            }
            return Ok(new CVEdgePlanV2().DisableDatabaseAddon(intPlanId));
        }

        /// <summary>
        /// API to enable license for Database Addon solution on the Master. 
        /// </summary>
        /// <param name="request">UpdatePlanDBInfo request object.</param> 
        /// <returns>GenericResponse</returns>
        [HttpPut("/v2/plan/{planId}/Addon/Database/Action/Enable" )]
        public IActionResult EnableDatabaseAddon([FromBody] [AllowNull] UpdatePlanDBInfo request)
        {
            // The body may be null because of AllowNull, and it is passed on as is.
            int intPlanId = GetConvertParameter<int>("planId", nameof(EnableDatabaseAddon));
            if (intPlanId == 0)
            {
                throw new ParameterException("Invalid plan id.", nameof(EnableDatabaseAddon));
            }
            return Ok(new CVEdgePlanV2().EnableDatabaseAddon(intPlanId, request));
        }


        /// <summary>
        /// API to disable license for FileSystem Addon solution on the Master. 
        /// </summary>
        /// <returns>GenericResponse</returns>
        [HttpPut("/v2/plan/{planId}/Addon/FileSystem/Action/Disable" )]
        public IActionResult DisableFSAddon()
        {
            int intPlanId = GetConvertParameter<int>("planId", nameof(DisableFSAddon));
            if (intPlanId == 0)
            {
                throw new ParameterException("Invalid plan id.", nameof(DisableFSAddon));
            }
            return Ok(new CVEdgePlanV2().DisableFSAddon(intPlanId));
        }



        /// <summary>
        /// API to enable license for FileSystem Addon solution on the Master. 
        /// </summary>
        /// <param name="request">UpdatePlanFileSystemInfo object.</param>   
        /// <returns>GenericResponse</returns>
        [HttpPut("/v2/plan/{planId}/Addon/FileSystem/Action/Enable" )]
        public IActionResult EnableFSAddon([FromBody] [AllowNull] UpdatePlanFileSystemInfo request)
        {
            UpdatePlanLaptopInfo laptop = null;
            int intPlanId = GetConvertParameter<int>("planId", nameof(EnableFSAddon));
            if (intPlanId == 0)
            {
                throw new ParameterException("Invalid plan id.", nameof(EnableFSAddon));
            }
            // With no body, laptop stays null and the handler gets null.
            if (request != null)
            {
                // The file system info is turned into laptop info by encoding it to XML and
                // reading it back. Only elements whose names match UpdatePlanLaptopInfo carry
                // over.
                laptop = XMLDecoder.ReadXml(XMLHelper.Encode(request), new UpdatePlanLaptopInfo()) as UpdatePlanLaptopInfo;
            }

            return Ok(new CVEdgePlanV2().EnableFSAddon(intPlanId, laptop));
        }

        /// <summary>
        /// API to disable license for Snap Addon solution on the Master. 
        /// </summary>
        /// <returns>GenericResponse</returns>
        [HttpPut("/v2/plan/{planId}/Addon/Snap/Action/Disable" )]
        public IActionResult DisableSnapAddon()
        {
            int intPlanId = GetConvertParameter<int>("planId", nameof(DisableSnapAddon));
            if (intPlanId == 0)
            {
                throw new ParameterException("Invalid plan id.", nameof(DisableSnapAddon));
            }
            return Ok(new CVEdgePlanV2().DisableSnapAddon(intPlanId));
        }

        /// <summary>
        /// API to enable license for Snap Addon solution on the Master. 
        /// </summary>
        /// <param name="request">UpdatePlanSnapInfo request object.</param> 
        /// <returns>GenericResponse</returns>
        [HttpPut("/v2/plan/{planId}/Addon/Snap/Action/Enable" )]
        public IActionResult EnableSnapAddon([FromBody] [AllowNull] UpdatePlanSnapInfo request)
        {
            // The body may be null and is passed on unchanged.
            int intPlanId = GetConvertParameter<int>("planId", nameof(EnableSnapAddon));
            if (intPlanId == 0)
            {
                throw new ParameterException("Invalid plan id.", nameof(EnableSnapAddon));
            }
            return Ok(new CVEdgePlanV2().EnableSnapAddon(intPlanId, request));
        }

        /// <summary>
        /// API to disable solr indexing options. 
        /// </summary>
        /// <returns>GenericResponse</returns>
        [HttpPut("/v2/plan/{planId}/Indexing/Action/Disable" )]
        public IActionResult DisablePlanIndexing()
        {
            int planId = GetConvertParameter<int>("planId", nameof(DisablePlanIndexing));
            if (planId == 0)
            {
                throw new ParameterException("Invalid plan id.", nameof(DisablePlanIndexing));
            }
            return Ok(new CVEdgePlanV2().DisableSolrIndexingOptionForPlan(planId));
        }

        /// <summary>
        /// API to enable solr indexing options. 
        /// </summary>
        /// <returns>GenericResponse</returns>
        [HttpPut("/v2/plan/{planId}/Indexing/Action/Enable" )]
        public IActionResult EnablePlanIndexing()
        {
            int planId = GetConvertParameter<int>("planId", nameof(EnablePlanIndexing));
            if (planId == 0)
            {
                throw new ParameterException("Invalid plan id.", nameof(EnablePlanIndexing));
            }

            return Ok(new CVEdgePlanV2().EnableSolrIndexingOptionForPlan(planId));
        }
    }
}
