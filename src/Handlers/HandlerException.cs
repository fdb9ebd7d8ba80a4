using CVXmlManagedMsgBase.CVService;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using System;
using System.Net;

namespace GALLANIX.WebServer.Handlers
{
    /// <summary>
    /// A request that fails with an HTTP status and an error code.
    /// </summary>
    public class HandlerException : Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="statusCode">HTTP status of the answer.</param>
        /// <param name="errorCode">error code of the answer.</param>
        /// <param name="message">error message.</param>
        /// <param name="inner">exception that caused this one.</param>
        /// <param name="callerName">context information of the caller, kept as the Source.</param>
        public HandlerException(HttpStatusCode statusCode, int errorCode, string message, Exception inner, string callerName)
            : base(message, inner)
        {
            StatusCode = statusCode;
            ErrorCode = errorCode;
            Source = callerName;
        }

        /// <summary>
        /// Constructor; the error code is the HTTP status.
        /// </summary>
        /// <param name="statusCode">HTTP status of the answer.</param>
        /// <param name="message">error message.</param>
        public HandlerException(HttpStatusCode statusCode, string message)
            : this(statusCode, (int)statusCode, message, null, null)
        {
        }

        /// <summary>HTTP status of the answer.</summary>
        public HttpStatusCode StatusCode { get; }

        /// <summary>Error code of the answer.</summary>
        public int ErrorCode { get; }
    }

    /// <summary>
    /// A request parameter that is wrong: 400.
    /// </summary>
    public class ParameterException : HandlerException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">error message.</param>
        /// <param name="callerName">context information of the caller.</param>
        public ParameterException(string message, string callerName)
            : base(HttpStatusCode.BadRequest, (int)HttpStatusCode.BadRequest, message, null, callerName)
        {
        }
    }

    /// <summary>
    /// Answers a HandlerException with its status and a GenericResp body.
    /// </summary>
    public class HandlerExceptionFilter : IExceptionFilter
    {
        /// <inheritdoc />
        public void OnException(ExceptionContext context)
        {
            if (context.Exception is HandlerException exception)
            {
                context.Result = new ObjectResult(new GenericResp() { errorCode = exception.ErrorCode, errorMessage = exception.Message })
                {
                    StatusCode = (int)exception.StatusCode
                };
                context.ExceptionHandled = true;
            }
        }
    }
}
