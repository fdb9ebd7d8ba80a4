/*
 * Builds and runs the ASP.NET Core host: every controller action gets the exception filter, JSON
 * uses two extra converters, and mapped controllers serve requests until the host stops.
 */
using GALLANIX.WebServer.Handlers;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using System.Text.Json.Serialization;

namespace GALLANIX.WebServer
{
    /// <summary>
    /// Starts the web server; --urls picks the address.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Entry point.
        /// </summary>
        /// <param name="args">command line.</param>
        public static void Main(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            builder.Services.AddControllers(options => options.Filters.Add<HandlerExceptionFilter>())
                .AddJsonOptions(options =>
                {
                    // Enums travel as names, so request bodies may send "PlanSubtypeLaptop" and
                    // replies show "client" rather than numbers.
                    options.JsonSerializerOptions.Converters.Add(new JsonStringEnumConverter());
                    options.JsonSerializerOptions.Converters.Add(new NameValueCollectionConverter());
                });
            WebApplication app = builder.Build();
            app.MapControllers();
            app.Run();
        }
    }
}
