/*
 * Runs the plan association endpoints end to end: clients and subclients put on plans, mixed
 * entity association, counts and removal, migration preview, eligible plans, laptop content, user
 * metrics and refused input. Each test makes its own plans and uses client and subclient ids that
 * no other test uses, because the store outlives each test.
 */
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xunit;

namespace WebServer.Tests
{
    /// <summary>
    /// Plan associations, eligibility, content and metrics.
    /// </summary>
    public class PlanAssociationTests : ApiTest
    {
        private static async Task PutClients(int planId, params int[] clientIds)
        {
            // Ids 101 and 102 give {"clientId":101,"clientName":"laptop
            // 101"},{"clientId":102,"clientName":"laptop 102"}; the body's plan id repeats the
            // route's.
            string clients = string.Join(",", clientIds.Select(id => $$"""{"clientId":{{id}},"clientName":"laptop {{id}}"}"""));
            await Ok("PUT", $"/Plan/{planId}/Clients", $$"""{"plan":{"planId":{{planId}}},"clients":[{{clients}}]}""");
        }

        private static async Task PutSubclients(int planId, int subclientId)
        {
            // Each call sends one subclient under client 1; only its id varies.
            await Ok("PUT", $"/Plan/{planId}/Subclients", $$$"""{"plan":{"planId":{{{planId}}}},"subclients":[{"subclientId":{{{subclientId}}},"subclientName":"sc","clientId":1}]}""");
        }

        private static async Task<int[]> Ids(string url, string list, string id)
        {
            return (await Ok("GET", url))[list].AsArray().Select(entity => (int)entity[id]).ToArray();
        }

        private static async Task<int[]> MigrationPreview(int planId)
        {
            return (await Ok("PUT", "/Plan/MigrationDevices", $$$"""{"plan":{"planId":{{{planId}}}}}"""))["clients"].AsArray().Select(client => (int)client["clientId"]).ToArray();
        }

        [Fact]
        public async Task AssociateClients_MovesThemOntoThePlan()
        {
            int first = await CreatePlan("clients 1");
            int second = await CreatePlan("clients 2");

            await PutClients(first, 101, 102);
            await PutClients(second, 102);

            // Client 102 was put on both plans and only the second keeps it, so a later
            // association moves a client. The two reads also cover the plain and the V2 routes.
            Assert.Equal(new[] { 101 }, await Ids($"/Plan/{first}/clients", "clients", "clientId"));
            Assert.Equal(new[] { 102 }, await Ids($"/V2/Plan/{second}/Clients", "clients", "clientId"));
        }

        [Fact]
        public async Task AssociateSubclients_MovesThemOntoThePlan()
        {
            int first = await CreatePlan("subclients 1");
            int second = await CreatePlan("subclients 2");

            await PutSubclients(first, 201);
            await PutSubclients(second, 201);

            // Subclient 201 moved away, so the first plan's list is expected to be empty but
            // present, because Ids needs an array.
            Assert.Empty(await Ids($"/Plan/{first}/subclients", "subclients", "subclientId"));
            Assert.Equal(new[] { 201 }, await Ids($"/V2/Plan/{second}/Subclients", "subclients", "subclientId"));
        }

        [Fact]
        public async Task AssociateEntities_PutsTheClientsOnThePlan()
        {
            int planId = await CreatePlan("entities");

            // The plan comes only from the route; of the two entities, only client 301 is expected
            // among the plan's clients.
            await Ok("PUT", $"/v2/Plan/{planId}/AssociatedEntities", """{"entities":[{"entityType":"client","entityId":301},{"entityType":"plan","entityId":1}]}""");

            Assert.Equal(new[] { 301 }, await Ids($"/Plan/{planId}/clients", "clients", "clientId"));
        }

        [Fact]
        public async Task CountAndAllAssociations_GiveEachType()
        {
            int planId = await CreatePlan("count");
            await PutClients(planId, 401, 402);
            await PutSubclients(planId, 403);

            JsonNode all = await Ok("GET", $"/Plan/{planId}/associations");
            // Upper-case type with a trailing comma and details off: only the client count is
            // expected, with no clients member.
            JsonNode clientsOnly = await Ok("GET", $"/V2/Plan/{planId}/AssociatedEntities?entityType=CLIENT,&getDetails=false");

            // Counts come client before subclient, with entityType as its name through the string
            // enum converter set in Program.
            Assert.Equal("""[{"entityType":"client","count":2},{"entityType":"subclient","count":1}]""", all["entityCounts"].ToJsonString());
            Assert.Equal(403, (int)all["subclients"][0]["subclientId"]);
            Assert.Equal("""[{"entityType":"client","count":2}]""", clientsOnly["entityCounts"].ToJsonString());
            Assert.Null(clientsOnly["clients"]);
        }

        [Fact]
        public async Task RemoveAssociations_LeavesThePlanEmpty()
        {
            int planId = await CreatePlan("remove");
            await PutClients(planId, 501);
            await PutSubclients(planId, 502);

            await Ok("DELETE", $"/Plan/{planId}/AssociatedEntities");

            // Each type still shows with count 0, and client 501 is offered again by the migration
            // preview.
            Assert.Equal("""[{"entityType":"client","count":0},{"entityType":"subclient","count":0}]""", (await Ok("GET", $"/Plan/{planId}/AssociatedEntities"))["entityCounts"].ToJsonString());
            Assert.Contains(501, await MigrationPreview(planId));
        }

        [Fact]
        public async Task MigrationPreview_ListsClientsNotOnThePlan()
        {
            int planId = await CreatePlan("migration");
            int other = await CreatePlan("migration other");
            await PutClients(planId, 601);
            await PutClients(other, 602);

            int[] clients = await MigrationPreview(planId);

            Assert.Contains(602, clients);
            // 602, on another plan, is offered; 601, already on this plan, is not.
            Assert.DoesNotContain(601, clients);
        }

        [Fact]
        public async Task EligiblePlans_AreTheLivePlansOfTheSubtype()
        {
            // The summary text adds a second subtype after the laptop default; the later value is
            // expected to win, making a server plan.
            int server = await CreatePlan("eligible", ""","subtype":"PlanSubtypeServer" """);
            int deleted = await CreatePlan("eligible deleted", ""","subtype":"PlanSubtypeServer" """);
            await Ok("DELETE", $"/Plan/{deleted}?confirmDelete=true&prune=false");

            int[] eligible = (await Ok("GET", "/V2/Plan/Eligible?planSubType=PlanSubtypeServer&clientId=5"))["plans"].AsArray().Select(plan => (int)plan["plan"]["planId"]).ToArray();

            Assert.Contains(server, eligible);
            Assert.DoesNotContain(deleted, eligible);
            Assert.DoesNotContain(await CreatePlan("eligible laptop"), eligible);
        }

        [Fact]
        public async Task Content_IsTheLaptopBackupContent()
        {
            int planId = await CreatePlan("content", parts: ""","laptop":{"content":{"backupContent":["Desktop"]}}""");

            // The content is the laptop part's content as sent at creation.
            Assert.Equal("""{"backupContent":["Desktop"]}""", (await Ok("GET", $"/Plan/{planId}/Content"))["content"].ToJsonString());
        }

        [Fact]
        public async Task UsersMetrics_CountsDistinctUsersOfLivePlans()
        {
            // Plans from other tests stay in the store, so the total is read first and only its
            // change is checked.
            int before = (int)(await Ok("GET", "/Plan/Metrics?apptype=users"))["totalUsers"];
            await CreatePlan("metrics 1", parts: ""","users":{"users":[{"userId":701},{"userId":702}]}""");
            await CreatePlan("metrics 2", parts: ""","users":{"users":[{"userId":702}]}""");
            int deleted = await CreatePlan("metrics 3", parts: ""","users":{"users":[{"userId":703}]}""");
            await Ok("DELETE", $"/Plan/{deleted}?confirmDelete=true&prune=false");

            // 701 and 702 are new live users, with 702 counted once over two plans, and 703 is
            // only on a deleted plan, so the total grows by 2. Both users and Users are accepted;
            // no apptype gives 400, and clients gives 501.
            Assert.Equal(before + 2, (int)(await Ok("GET", "/Plan/Metrics?apptype=Users"))["totalUsers"]);
            await AssertStatus(HttpStatusCode.BadRequest, "GET", "/Plan/Metrics");
            await AssertStatus(HttpStatusCode.NotImplemented, "GET", "/Plan/Metrics?apptype=clients");
        }

        [Fact]
        public async Task AssociationRequests_FailOnWrongInput()
        {
            int planId = await CreatePlan("association errors");

            // An empty clients list, and a subclient body without a plan, are expected to draw
            // 400.
            await AssertStatus(HttpStatusCode.BadRequest, "PUT", $"/Plan/{planId}/Clients", """{"plan":{"planId":1},"clients":[]}""");
            await AssertStatus(HttpStatusCode.BadRequest, "PUT", $"/Plan/{planId}/Subclients", """{"subclients":[]}""");
            // An id that no plan has gives 404, while 0 or a negative id gives 400.
            await AssertStatus(HttpStatusCode.NotFound, "PUT", "/Plan/999999/Clients", """{"plan":{"planId":999999}}""");
            await AssertStatus(HttpStatusCode.BadRequest, "PUT", "/v2/Plan/0/AssociatedEntities", "{}");
            await AssertStatus(HttpStatusCode.BadRequest, "GET", "/Plan/0/clients");
            await AssertStatus(HttpStatusCode.NotFound, "GET", "/Plan/999999/subclients");
            // Filters are checked as well: an unknown entity type such as user, or a negative
            // company, gives 400.
            await AssertStatus(HttpStatusCode.BadRequest, "GET", $"/Plan/{planId}/AssociatedEntities?entityType=user");
            await AssertStatus(HttpStatusCode.BadRequest, "GET", $"/Plan/{planId}/AssociatedEntities?company=-1");
            await AssertStatus(HttpStatusCode.BadRequest, "DELETE", "/Plan/-1/AssociatedEntities");
            // The migration preview also gives 404 for a missing plan.
            await AssertStatus(HttpStatusCode.NotFound, "PUT", "/Plan/MigrationDevices", """{"plan":{"planId":999999}}""");
        }
    }
}
