/*
 * Lets an MVC action or controller run only when the operator's administrator level, read from an
 * injected rights store, is at least the level given to the attribute. TypeFilterAttribute has MVC
 * build the nested filter, taking the rights store from dependency injection and the configured
 * level from Arguments. When the check fails, the result depends on whether the user is
 * authenticated and on the request's Accept header: a JSend fail message, or the framework's
 * forbid or challenge result.
 */
using Flex.Common.JSend.Mvc.ActionResults;
using Flex.Common.JSend.Responses;
using Flex.Common.Mvc;
using Flex.Privileges.Enumerators;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using Flex.Authorization;

namespace Flex.Authorization
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false)]
    public class RequiresAdministratorLevelAttribute : TypeFilterAttribute
    {
        public RequiresAdministratorLevelAttribute(AdminLevel adminLevel)
            : base(typeof(RequiresAdministratorLevelAttributeImpl))
        {
            // The level travels through Arguments so the filter's constructor gets it alongside
            // the store resolved from dependency injection.
            Arguments = new object[] { adminLevel };
        }

        /// <summary>
        /// Reads back the level stored by the constructor; FirstOrDefault gives the default
        /// AdminLevel if Arguments is empty.
        /// </summary>
        public AdminLevel AdminLevel => Arguments.Cast<AdminLevel>().FirstOrDefault();

        private class RequiresAdministratorLevelAttributeImpl : IAuthorizationFilter
        {
            private readonly IOperatorRightsStore _operatorRights;
            private readonly AdminLevel _adminLevel;

            public RequiresAdministratorLevelAttributeImpl(IOperatorRightsStore operatorRights, AdminLevel adminLevel)
            {
                _operatorRights = operatorRights;
                _adminLevel = adminLevel;
            }

            /// <summary>
            /// A NullReferenceException from the store becomes null, so a missing level is denied
            /// instead of failing the request.
            /// </summary>
            private int? ReadAdminLevel()
            {
                try
                {
                    return _operatorRights.AdminLevel;
                }
                catch (NullReferenceException)
                {
                    return null;
                }
            }

            public void OnAuthorization(AuthorizationFilterContext context)
            {
                var adminLevel = ReadAdminLevel();
                // Lifted comparison: a null level is never >= anything, so it always falls through
                // to denial; level 3 against a required value of 2 passes, and equal levels pass
                // too.
                if (adminLevel >= (int) _adminLevel)
                {
                    return;
                }

                // The Accept header decides between a JSend message and a framework result.
                var plainText = MediaTypeHelper.IsSubsetOfAnyContentType(
                    context.HttpContext.Request.Headers["accept"].ToString(),
                    "text/plain", "application/json", "text/json");

                if (context.HttpContext.User.Identity.IsAuthenticated)
                {
                    if (plainText)
                    {
                        // The nullable enum cast makes a null level print as an empty string.
                        context.Result = new JSendResult(new FailResponse<string>($"Operator does not have a high enough administrator level [{_adminLevel} > {(AdminLevel?) adminLevel}]"));
                    }
                    else
                    {
                        context.Result = new ForbidResult();
                    }
                }
                else
                {
                    if (plainText)
                    {
                        context.Result = new JSendResult(new FailResponse<string>($"Authentication is required"));
                    }
                    else
                    {
                        context.Result = new ChallengeResult();
                    }
                }
            }
        }
    }
}
