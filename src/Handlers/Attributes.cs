using CvEntitiesMsg;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using System;

namespace GALLANIX.WebServer.Handlers
{
    /// <summary>
    /// Marks a parameter as the id of an entity. Entity permissions belong to sign-in, which this
    /// server has not: the attribute holds the type and checks nothing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public class CVEntityAttribute : Attribute
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="entityType">type of the entity.</param>
        public CVEntityAttribute(EntityType entityType)
        {
            EntityType = entityType;
        }

        /// <summary>Type of the entity.</summary>
        public EntityType EntityType { get; }
    }

    /// <summary>
    /// Lets a body parameter be null when the request has no body, with or without a Content-Type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public class AllowNullAttribute : Attribute, IParameterModelConvention
    {
        /// <inheritdoc />
        public void Apply(ParameterModel parameter)
        {
            parameter.BindingInfo.EmptyBodyBehavior = EmptyBodyBehavior.Allow;
        }
    }
}
