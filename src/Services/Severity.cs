namespace GALLANIX.WebServer.Services
{
    /// <summary>
    /// Severity of a log entry; the values are those of Microsoft.Extensions.Logging.LogLevel.
    /// </summary>
    public enum Severity
    {
        Info = 2
    }
}
