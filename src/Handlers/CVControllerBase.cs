using GALLANIX.WebServer.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Globalization;

namespace GALLANIX.WebServer.Handlers
{
    /// <summary>
    /// Base of the web server's controllers: request parameters converted to the type an action
    /// wants, and the host's log.
    /// </summary>
    public abstract class CVControllerBase : ControllerBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="provider">IServiceProvider.</param>
        protected CVControllerBase(IServiceProvider provider)
        {
            Logger = provider.GetRequiredService<ILoggerFactory>().CreateLogger(GetType());
        }

        /// <summary>
        /// The host's log.
        /// </summary>
        protected ILogger Logger { get; }

        /// <summary>
        /// The value of a route value, else of a query parameter, converted to T.
        /// </summary>
        /// <param name="name">name of the parameter.</param>
        /// <param name="defaultValue">value when the parameter is absent or empty.</param>
        /// <param name="callerName">context information of the caller.</param>
        /// <returns>the converted value.</returns>
        protected T GetConvertParameter<T>(string name, T defaultValue, string callerName)
        {
            string value = RouteData.Values.TryGetValue(name, out object routeValue)
                ? Convert.ToString(routeValue, CultureInfo.InvariantCulture)
                : Request.Query[name].ToString();
            return ConvertParameter(name, value, defaultValue, callerName);
        }

        /// <summary>
        /// The value of a route value, else of a query parameter, converted to T; default(T) when
        /// absent or empty.
        /// </summary>
        /// <param name="name">name of the parameter.</param>
        /// <param name="callerName">context information of the caller.</param>
        /// <returns>the converted value.</returns>
        protected T GetConvertParameter<T>(string name, string callerName)
        {
            return GetConvertParameter(name, default(T), callerName);
        }

        /// <summary>
        /// The value of a request header converted to T.
        /// </summary>
        /// <param name="name">name of the header.</param>
        /// <param name="defaultValue">value when the header is absent or empty.</param>
        /// <param name="callerName">context information of the caller.</param>
        /// <returns>the converted value.</returns>
        protected T GetConvertHeaderValue<T>(string name, T defaultValue, string callerName)
        {
            return ConvertParameter(name, Request.Headers[name].ToString(), defaultValue, callerName);
        }

        /// <summary>
        /// A parameter's text converted to T: int, bool, string, or an enum by member name
        /// (letter case ignored) or by the number of a defined member.
        /// </summary>
        /// <param name="name">name of the parameter.</param>
        /// <param name="value">text of the parameter.</param>
        /// <param name="defaultValue">value when the text is empty.</param>
        /// <param name="callerName">context information of the caller.</param>
        /// <returns>the converted value.</returns>
        protected static T ConvertParameter<T>(string name, string value, T defaultValue, string callerName)
        {
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            try
            {
                if (!typeof(T).IsEnum)
                {
                    return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
                }

                if (Enum.TryParse(typeof(T), value, true, out object member) && Enum.IsDefined(typeof(T), member))
                {
                    return (T)member;
                }
            }
            catch (Exception exception) when (exception is FormatException || exception is OverflowException)
            {
            }

            throw new ParameterException($"Invalid value '{value}' for parameter {name}.", callerName);
        }

        /// <summary>
        /// Collects the list-shaping query parameters: sort (planName or planId, optionally
        /// followed by :desc), offset and limit.
        /// </summary>
        /// <param name="cacheParameters">the parameters found.</param>
        /// <returns>true when the request has none of them.</returns>
        protected bool GetEntityCacheFilterParams(out CacheParameters cacheParameters)
        {
            cacheParameters = new CacheParameters();
            string[] sort = GetConvertParameter("sort", string.Empty, nameof(GetEntityCacheFilterParams)).Split(':');
            if (sort[0].Length > 0)
            {
                if (!string.Equals(sort[0], "planName", StringComparison.OrdinalIgnoreCase) && !string.Equals(sort[0], "planId", StringComparison.OrdinalIgnoreCase))
                {
                    throw new ParameterException($"Invalid value '{sort[0]}' for parameter sort.", nameof(GetEntityCacheFilterParams));
                }

                cacheParameters.SortByName = string.Equals(sort[0], "planName", StringComparison.OrdinalIgnoreCase);
                cacheParameters.Descending = sort.Length > 1 && string.Equals(sort[1], "desc", StringComparison.OrdinalIgnoreCase);
                cacheParameters.Count++;
            }

            cacheParameters.Offset = GetConvertParameter("offset", -1, nameof(GetEntityCacheFilterParams));
            cacheParameters.Limit = GetConvertParameter("limit", -1, nameof(GetEntityCacheFilterParams));
            cacheParameters.Count += (cacheParameters.Offset >= 0 ? 1 : 0) + (cacheParameters.Limit >= 0 ? 1 : 0);
            return cacheParameters.Count == 0;
        }
    }

    /// <summary>
    /// List-shaping parameters of a request: sort, then offset, then limit.
    /// </summary>
    public class CacheParameters
    {
        /// <summary>How many of the parameters the request has.</summary>
        public int Count { get; set; }

        /// <summary>Sort by plan name; else by plan id.</summary>
        public bool SortByName { get; set; }

        /// <summary>Sort in descending order.</summary>
        public bool Descending { get; set; }

        /// <summary>Entries to skip; -1: none.</summary>
        public int Offset { get; set; } = -1;

        /// <summary>Entries to keep at most; -1: all.</summary>
        public int Limit { get; set; } = -1;
    }

    /// <summary>
    /// Writing to the host's log with a Severity.
    /// </summary>
    public static class CVLoggerExtensions
    {
        /// <summary>
        /// Writes a message to the log.
        /// </summary>
        /// <param name="logger">the log.</param>
        /// <param name="severity">severity of the message.</param>
        /// <param name="message">the message.</param>
        /// <param name="callerName">context information of the caller.</param>
        public static void Write(this ILogger logger, Severity severity, string message, string callerName)
        {
            logger.Log((LogLevel)severity, "{callerName}: {message}", callerName, message);
        }
    }
}
