/*
 * Exercises the plan-part routes end to end. Each test creates its own plan with the inherited
 * CreatePlan helper and drives the routes through Ok or AssertStatus. It then reads the outcome
 * back, either by fetching the single part again or through Details for the whole plan. Because
 * every test works only on the id it just created, the assertions compare exact JSON strings.
 */
using System.Net;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xunit;

namespace WebServer.Tests
{
    /// <summary>
    /// Plan parts, addons and indexing.
    /// </summary>
    public class PlanPartTests : ApiTest
    {
        [Fact]
        public async Task ReadPart_GivesTheNamedPart()
        {
            // Each part gets a different marker object, so a route that returned the wrong part
            // would fail its equality check. The trailing space before the closing quotes is
            // needed because a raw string literal cannot end its content with a quote character.
            int planId = await CreatePlan("read part", ""","planClass":"PlanClassDefault" """,
                ""","schedule":{"s":1},"logSchedule":{"s":2},"indexCopySchedulePolicy":{"s":3},"storage":{"s":4},"logStorage":{"s":5}""");

            Assert.Equal("""{"s":1}""", (await Ok("GET", $"/Plan/{planId}/Schedule")).ToJsonString());
            Assert.Equal("""{"s":2}""", (await Ok("GET", $"/Plan/{planId}/LogSchedule")).ToJsonString());
            Assert.Equal("""{"s":3}""", (await Ok("GET", $"/Plan/{planId}/IndexCopySchedule")).ToJsonString());
            Assert.Equal("""{"s":4}""", (await Ok("GET", $"/Plan/{planId}/Storage")).ToJsonString());
            Assert.Equal("""{"s":5}""", (await Ok("GET", $"/Plan/{planId}/LogStorage")).ToJsonString());
            // The V2 prefix and an upper-case part name still reach the same stored part.
            Assert.Equal("""{"s":5}""", (await Ok("GET", $"/V2/Plan/{planId}/LOGSTORAGE")).ToJsonString());
            // The plan was created with PlanClassDefault, so "default" resolves to it and returns
            // its schedule marker.
            Assert.Equal("""{"s":1}""", (await Ok("GET", "/Plan/default/Schedule")).ToJsonString());
            // A part that was never set reads back as an empty object, not as NotFound.
            Assert.Equal("{}", (await Ok("GET", $"/Plan/{planId}/inheritance")).ToJsonString());
            // Summary is rejected as BadRequest, while an unknown plan id below gives NotFound.
            await AssertStatus(HttpStatusCode.BadRequest, "GET", $"/Plan/{planId}/summary");
            await AssertStatus(HttpStatusCode.NotFound, "GET", "/Plan/999999/alert");
            await AssertStatus(HttpStatusCode.NotFound, "GET", "/Plan/999999/inheritance");
        }

        [Fact]
        public async Task UpdatePart_ReplacesThatPartAlone()
        {
            int planId = await CreatePlan("update part", parts: ""","alert":{"a":1},"featureSet":{"f":1}""");

            // Alerts on the V2 route writes the part that Details reports under "alert".
            await Ok("PUT", $"/V2/Plan/{planId}/Alerts", """{"a":2}""");
            await Ok("PUT", $"/Plan/{planId}/Inheritance", """{"i":1}""");

            JsonNode plan = await Details(planId);
            Assert.Equal("""{"a":2}""", plan["alert"].ToJsonString());
            Assert.Equal("""{"i":1}""", plan["inheritance"].ToJsonString());
            // FeatureSet still holds its original value, which shows a PUT replaces only the named
            // part.
            Assert.Equal("""{"f":1}""", plan["featureSet"].ToJsonString());
            await AssertStatus(HttpStatusCode.NotFound, "PUT", "/Plan/999999/Alerts", "{}");
        }

        [Fact]
        public async Task ModifyStorage_SetsEachPair()
        {
            int planId = await CreatePlan("modify storage", parts: ""","storage":{"a":"1","b":"2"}""");

            // Modify merges pairs into the stored object. Key "b" is overwritten, "a" is kept, and
            // the number 1 comes back as the string "1".
            JsonNode response = await Ok("PUT", $"/V2/Plan/{planId}/Storage/Modify", """{"b":"3","parentOverride":1}""");

            Assert.Equal("""{"a":"1","b":"3","parentOverride":"1"}""", response["storage"].ToJsonString());
            // The response's storage matches what a later GET of the part returns.
            Assert.Equal(response["storage"].ToJsonString(), (await Ok("GET", $"/Plan/{planId}/Storage")).ToJsonString());
        }

        [Fact]
        public async Task DeletePart_ClearsItPrunedOrScheduled()
        {
            int planId = await CreatePlan("delete part", parts: ""","alert":{"a":1},"users":{"users":[]}""");

            // With prune=true, the response's errorCode is 0.
            Assert.Equal(0, (int)(await Ok("DELETE", $"/V2/Plan/{planId}/alert?confirmDelete=true&prune=true"))["errorCode"]);
            // Without prune, the response carries the updated plan, and its users part is already
            // null.
            JsonNode scheduled = await Ok("DELETE", $"/V2/Plan/{planId}/users?confirmDelete=true");

            Assert.Null(scheduled["plan"]["users"]);
            Assert.Null((await Details(planId))["alert"]);
            // A delete without confirmDelete is rejected, as is one with an unknown part name.
            await AssertStatus(HttpStatusCode.BadRequest, "DELETE", $"/V2/Plan/{planId}/alert");
            await AssertStatus(HttpStatusCode.BadRequest, "DELETE", $"/V2/Plan/{planId}/bogus?confirmDelete=true");
        }

        [Fact]
        public async Task Addons_EnableWithOrWithoutBodyAndDisable()
        {
            int planId = await CreatePlan("addons");

            // Enabling with no body stores an empty object for the addon.
            await Ok("PUT", $"/v2/plan/{planId}/Addon/Database/Action/Enable");
            await Ok("PUT", $"/v2/plan/{planId}/Addon/Snap/Action/Enable", """{"engine":"x"}""");
            // The FileSystem addon is stored under the "laptop" key, which Disable later removes.
            await Ok("PUT", $"/v2/plan/{planId}/Addon/FileSystem/Action/Enable", """{"content":{"backupContent":["Documents"]}}""");

            JsonNode plan = await Details(planId);
            Assert.Equal("{}", plan["database"].ToJsonString());
            Assert.Equal("""{"engine":"x"}""", plan["snap"].ToJsonString());
            Assert.Equal("""["Documents"]""", plan["laptop"]["content"]["backupContent"].ToJsonString());

            await Ok("PUT", $"/v2/plan/{planId}/Addon/Database/Action/Disable");
            await Ok("PUT", $"/v2/plan/{planId}/Addon/FileSystem/Action/Disable");
            plan = await Details(planId);
            Assert.Null(plan["database"]);
            Assert.Null(plan["laptop"]);
            // Plan id 0 is rejected as BadRequest rather than NotFound.
            await AssertStatus(HttpStatusCode.BadRequest, "PUT", "/v2/plan/0/Addon/Snap/Action/Enable");
        }

        [Fact]
        public async Task Indexing_TurnsOnAndOff()
        {
            int planId = await CreatePlan("indexing");

            // The flag is read from summary.indexingEnabled in the plan details.
            await Ok("PUT", $"/v2/plan/{planId}/Indexing/Action/Enable");
            Assert.True((bool)(await Details(planId))["summary"]["indexingEnabled"]);
            await Ok("PUT", $"/v2/plan/{planId}/Indexing/Action/Disable");
            Assert.False((bool)(await Details(planId))["summary"]["indexingEnabled"]);
        }
    }
}
