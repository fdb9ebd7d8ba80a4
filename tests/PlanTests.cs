/*
 * Covers the whole-plan routes: create, merge, bundle, list, details, update and delete. Each test
 * builds plans with the inherited CreatePlan or PlanJson helpers and checks results through Ok,
 * Details and the local ListIds helper. Tag filters limit each listing to the plans the test just
 * made. This keeps sort and filter assertions exact, including the order of the returned ids.
 */
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xunit;

namespace WebServer.Tests
{
    /// <summary>
    /// Creating, listing, reading, updating and deleting plans.
    /// </summary>
    public class PlanTests : ApiTest
    {
        /// <summary>
        /// Returns plan ids in the order the server lists them, so callers can assert sorting and
        /// paging.
        /// </summary>
        private static async Task<int[]> ListIds(string query)
        {
            return (await Ok("GET", "/Plan?" + query))["plans"].AsArray().Select(summary => (int)summary["plan"]["planId"]).ToArray();
        }

        [Fact]
        public async Task CreatePlan_StoresItUnderANewId()
        {
            // A created plan comes back as the first entry of "plans".
            JsonNode created = (await Ok("POST", "/V2/Plan", PlanJson("create")))["plans"][0];

            Assert.Equal("create", (string)created["planName"]);
            Assert.Equal("create", (string)(await Details((int)created["planId"]))["summary"]["plan"]["planName"]);
        }

        [Fact]
        public async Task MergePlan_AddsMissingContentToThePlanOfThatName()
        {
            int planId = await CreatePlan("merge", parts: ""","laptop":{"content":{"backupContent":["Desktop"]}}""");

            // The name matches the plan above, so the merge keeps its id and adds "Music" while
            // keeping "Desktop".
            JsonNode merged = await Ok("POST", "/V2/Plan/Merge", PlanJson("merge", parts: ""","laptop":{"content":{"backupContent":["Desktop","Music"]}}"""));

            Assert.Equal(planId, (int)merged["plans"][0]["planId"]);
            Assert.Equal("""["Desktop","Music"]""", (await Details(planId))["laptop"]["content"]["backupContent"].ToJsonString());
            // A name with no existing plan gets a new id, also on the unprefixed route.
            Assert.NotEqual(planId, (int)(await Ok("POST", "/Plan/Merge", PlanJson("merge new", parts: ""","laptop":{"content":{"backupContent":[]}}""")))["plans"][0]["planId"]);
        }

        [Fact]
        public async Task CreateBundle_CreatesEachPlan()
        {
            // With the $$ prefix, single braces stay literal JSON, and each {{...}} inserts one
            // PlanJson body into the args array.
            JsonNode created = await Ok("POST", "/PlansBundle", $$"""{"args":[{{PlanJson("bundle 1")}},{{PlanJson("bundle 2")}}]}""");

            // Task.WhenAll keeps input order, so the names are compared in bundle order.
            Assert.Equal(new[] { "bundle 1", "bundle 2" }, await Task.WhenAll(created["plans"].AsArray().Select(async plan => (string)(await Details((int)plan["planId"]))["summary"]["plan"]["planName"])));
        }

        [Fact]
        public async Task ListPlans_AppliesEachFilter()
        {
            // Only the first plan carries company 7, storage, and a users part with user 501 and
            // group 601. The includeComplete and includeIncomplete filters below split the two
            // plans.
            int complete = await CreatePlan("list complete", ""","type":"DataProtection","company":7,"tags":["list"]""", ""","storage":{},"users":{"users":[{"userId":501}],"userGroups":[{"userGroupId":601}]}""");
            int incomplete = await CreatePlan("list incomplete", ""","subtype":"PlanSubtypeServer","tags":["other","list"]""");

            // A plan matches when it has any listed tag, and no plan has "x". Both plans are
            // listed, in creation order.
            Assert.Equal(new[] { complete, incomplete }, await ListIds("tags=x,list"));
            Assert.Equal(new[] { complete }, await ListIds("tags=list&type=DataProtection"));
            Assert.Equal(new[] { incomplete }, await ListIds("tags=list&subType=PlanSubtypeServer"));
            Assert.Equal(new[] { incomplete }, await ListIds("tags=list&includeComplete=false"));
            Assert.Equal(new[] { complete }, await ListIds("tags=list&includeIncomplete=false"));
            Assert.Equal(new[] { complete }, await ListIds("tags=list&forUser=501"));
            Assert.Equal(new[] { complete }, await ListIds("tags=list&forGroup=601"));
            Assert.Equal(new[] { complete }, await ListIds("tags=list&forCompany=7"));
        }

        [Fact]
        public async Task ListPlans_SortsThenSkipsThenLimits()
        {
            int a = await CreatePlan("sort a", ""","tags":["sort"]""");
            int c = await CreatePlan("sort c", ""","tags":["sort"]""");
            int b = await CreatePlan("sort b", ""","tags":["sort"]""");

            // Sorting by name descending gives c, b, a. Offset 1 drops c, and limit 2 keeps b and
            // a.
            Assert.Equal(new[] { b, a }, await ListIds("tags=sort&sort=planName:desc&offset=1&limit=2"));
            // Ids grow in creation order (a, c, b), so ascending planId with limit 2 gives a then
            // c.
            Assert.Equal(new[] { a, c }, await ListIds("tags=sort&sort=planId&limit=2"));
            // An unknown sort key, a non-numeric limit and type 99 are each rejected.
            await AssertStatus(HttpStatusCode.BadRequest, "GET", "/Plan?sort=size");
            await AssertStatus(HttpStatusCode.BadRequest, "GET", "/Plan?limit=ten");
            await AssertStatus(HttpStatusCode.BadRequest, "GET", "/Plan?type=99");
        }

        [Fact]
        public async Task PlanDetails_GivesThePlanOrTheError()
        {
            int planId = await CreatePlan("details", ""","type":"Exchange","planClass":"PlanClassTemplate" """);

            // The template lookup wraps its result under "plan", one level deeper than Details.
            Assert.Equal(planId, (int)(await Ok("GET", "/Plan/template?type=Exchange"))["plan"]["summary"]["plan"]["planId"]);
            // A plan made by the helper without an explicit planClass reports PlanClassPlan.
            Assert.Equal("PlanClassPlan", (string)(await Details(await CreatePlan("details plain")))["summary"]["planClass"]);
            // An unknown plan id is answered through Ok with a null plan and a nonzero errorCode,
            // unlike the part routes, which return NotFound.
            JsonNode missing = await Ok("GET", "/Plan/999999");
            Assert.Null(missing["plan"]);
            Assert.NotEqual(0, (int)missing["error"]["errorCode"]);
        }

        [Fact]
        public async Task UpdatePlan_ReplacesTheCarriedPartsAndRenames()
        {
            int planId = await CreatePlan("update", parts: ""","alert":{"mail":true}""");

            // The sla route renames the plan and sets throttling. The entry {"days":3} later reads
            // back with startTime and endTime added as 0.
            await Ok("PUT", $"/Plan/{planId}/sla", """{"summary":{"plan":{"planName":"updated"}},"options":{"network":{"enableThrottle":true,"throttle":{"throttle":[{"days":3}]}}}}""");
            // The target plan is named in the body rather than the URL. Alert is not carried, so
            // it keeps its earlier value.
            await Ok("PUT", "/V2/Plan", $$$"""{"summary":{"plan":{"planId":{{{planId}}}}},"featureSet":{"dedupe":1}}""");

            JsonNode plan = await Details(planId);
            Assert.Equal("updated", (string)plan["summary"]["plan"]["planName"]);
            Assert.Equal("""{"mail":true}""", plan["alert"].ToJsonString());
            Assert.Equal("""{"dedupe":1}""", plan["featureSet"].ToJsonString());
            Assert.Equal("""{"days":3,"startTime":0,"endTime":0}""", plan["options"]["network"]["throttle"]["throttle"][0].ToJsonString());
        }

        [Fact]
        public async Task UpdatePlan_FillsThrottleDefaultsOnlyWhenEnabling()
        {
            int planId = await CreatePlan("throttle");

            // An empty throttle entry gets days 127 while throttling is enabled, but days 0 when
            // it is disabled.
            await Ok("PUT", $"/V2/Plan/{planId}", """{"options":{"network":{"enableThrottle":true,"throttle":{"throttle":[{}]}}}}""");
            Assert.Equal("""{"days":127,"startTime":0,"endTime":0}""", (await Details(planId))["options"]["network"]["throttle"]["throttle"][0].ToJsonString());

            await Ok("PUT", $"/V2/Plan/{planId}", """{"options":{"network":{"enableThrottle":false,"throttle":{"throttle":[{}]}}}}""");
            Assert.Equal("""{"days":0,"startTime":0,"endTime":0}""", (await Details(planId))["options"]["network"]["throttle"]["throttle"][0].ToJsonString());
        }

        [Fact]
        public async Task DeletePlan_RemovesItOrOnlyMarksIt()
        {
            int pruned = await CreatePlan("delete pruned");
            int marked = await CreatePlan("delete marked");

            // A delete with no prune flag removes the plan, so a later GET finds none.
            await Ok("DELETE", $"/Plan/{pruned}?confirmDelete=true");
            // With prune=false the plan stays readable by id but is hidden from lists unless
            // includeDeleted is set.
            await Ok("DELETE", $"/V2/Plan/{marked}?confirmDelete=true&prune=false");

            Assert.Null((await Ok("GET", $"/Plan/{pruned}"))["plan"]);
            Assert.Equal("delete marked", (string)(await Details(marked))["summary"]["plan"]["planName"]);
            Assert.DoesNotContain(marked, await ListIds(""));
            Assert.Contains(marked, await ListIds("includeDeleted=true"));
            // Deleting the marked plan again, without prune=false, removes it from every listing.
            await Ok("DELETE", $"/Plan/{marked}?confirmDelete=true");
            Assert.DoesNotContain(marked, await ListIds("includeDeleted=true"));
        }

        [Fact]
        public async Task PlanRequests_FailOnWrongInput()
        {
            int planId = await CreatePlan("errors");

            // A body without a plan, an empty plan, a blank name and a plan with only a name are
            // each rejected.
            await AssertStatus(HttpStatusCode.BadRequest, "POST", "/Plan", "{}");
            await AssertStatus(HttpStatusCode.BadRequest, "POST", "/Plan", """{"plan":{}}""");
            await AssertStatus(HttpStatusCode.BadRequest, "POST", "/Plan", PlanJson(" "));
            await AssertStatus(HttpStatusCode.BadRequest, "POST", "/Plan", """{"plan":{"summary":{"plan":{"planName":"x"}}}}""");
            await AssertStatus(HttpStatusCode.BadRequest, "POST", "/Plan/Merge", PlanJson("merge"));
            // An empty bundle is rejected.
            await AssertStatus(HttpStatusCode.BadRequest, "POST", "/V2/PlansBundle", """{"args":[]}""");
            // A body naming plan id 0 is rejected even though the URL names a real plan.
            await AssertStatus(HttpStatusCode.BadRequest, "PUT", $"/V2/Plan/{planId}", """{"summary":{"plan":{"planId":0}}}""");
            await AssertStatus(HttpStatusCode.NotFound, "PUT", "/V2/Plan/999999", "{}");
            // Deleting without confirmDelete is a BadRequest. Id 0 is also a BadRequest, while an
            // unknown id is NotFound.
            await AssertStatus(HttpStatusCode.BadRequest, "DELETE", $"/Plan/{planId}");
            await AssertStatus(HttpStatusCode.BadRequest, "DELETE", "/Plan/0?confirmDelete=true");
            await AssertStatus(HttpStatusCode.NotFound, "DELETE", "/Plan/999999?confirmDelete=true");
        }
    }
}
