/*
 * Base for the API tests: one client drives the real Program through WebApplicationFactory's
 * in-memory test server, and the helpers send JSON, check status codes and parse replies.
 * CreatePlan posts a laptop plan built by PlanJson and returns its new id; Details reads a plan
 * back through the V2 route.
 */
using GALLANIX.WebServer;
using Microsoft.AspNetCore.Mvc.Testing;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xunit;

// The management server stand-in keeps its store for the life of the process: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebServer.Tests
{
    /// <summary>
    /// Requests to the real Program over the ASP.NET Core test host.
    /// </summary>
    public abstract class ApiTest
    {
        /// <summary>
        /// Built once and shared by every test, so all tests talk to the same host.
        /// </summary>
        private static readonly HttpClient Client = new WebApplicationFactory<Program>().CreateClient();

        protected static async Task<(HttpStatusCode status, JsonNode body)> Send(string method, string url, string json = null)
        {
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url);
            if (json != null)
            {
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            }

            HttpResponseMessage response = await Client.SendAsync(request);
            string text = await response.Content.ReadAsStringAsync();
            // An empty body yields null, since JsonNode.Parse throws on empty text.
            return (response.StatusCode, text.Length == 0 ? null : JsonNode.Parse(text));
        }

        protected static async Task<JsonNode> Ok(string method, string url, string json = null)
        {
            (HttpStatusCode status, JsonNode body) = await Send(method, url, json);
            Assert.Equal(HttpStatusCode.OK, status);
            return body;
        }

        protected static async Task AssertStatus(HttpStatusCode expected, string method, string url, string json = null)
        {
            Assert.Equal(expected, (await Send(method, url, json)).status);
        }

        protected static string PlanJson(string name, string summary = "", string parts = "")
        {
            // The triple-dollar raw string keeps JSON braces literal. Summary text lands inside
            // the summary object after subtype, so it must start with a comma, and parts text
            // lands after the summary. PlanJson("a") gives
            // {"plan":{"summary":{"plan":{"planName":"a"},"subtype":"PlanSubtypeLaptop"}}}.
            return $$$"""{"plan":{"summary":{"plan":{"planName":"{{{name}}}"},"subtype":"PlanSubtypeLaptop"{{{summary}}}}{{{parts}}}}}""";
        }

        protected static async Task<int> CreatePlan(string name, string summary = "", string parts = "")
        {
            return (int)(await Ok("POST", "/Plan", PlanJson(name, summary, parts)))["plans"][0]["planId"];
        }

        protected static async Task<JsonNode> Details(int planId)
        {
            return (await Ok("GET", $"/V2/Plan/{planId}"))["plan"];
        }
    }
}
