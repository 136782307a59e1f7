/*
 * Declares operator-right requirements on controllers, actions or properties. Every constructor
 * stores a single requirement array in Arguments. TypeFilterAttribute uses it to build
 * RequiresPermissionAttributeImpl with IAuthorizationService taken from the container. The filter
 * authorizes the current user against the requirements and sets a failure result when needed. The
 * contract resolver reads the same requirements through Requirements when the attribute is on a
 * property.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using System;
using System.Linq;
using Flex.Privileges;
using System.Threading.Tasks;
using Flex.Common.JSend.Mvc.ActionResults;
using Flex.Common.JSend.Responses;
using Flex.Common.Mvc;

namespace Flex.Authorization
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property, //This attribute can applied to class , methods and properties
    AllowMultiple = true)] //Multipe attributes can be applied simultaneously
    public class RequiresOperatorPermissionAttribute : TypeFilterAttribute
    {
        /// <summary>
        /// The defaults mean reading needs Readonly and writing needs ReadWrite.
        /// </summary>
        public RequiresOperatorPermissionAttribute(UserRights userRight, OperatorPermission serializePermission = OperatorPermission.Readonly, OperatorPermission deserializePermission = OperatorPermission.ReadWrite) : this(new OperatorPermissionRequirement[] { new (userRight, serializePermission, deserializePermission) })
        {
        }

        public RequiresOperatorPermissionAttribute(params OperatorPermissionRequirement[] requirements) : base(typeof(RequiresPermissionAttributeImpl))
        {
            // The array is wrapped in object[] so that it reaches the filter's constructor as one
            // argument rather than being spread into several.
            Arguments = new object[] { requirements };
        }

        public RequiresOperatorPermissionAttribute(params UserRights[] userRights) : base(typeof(RequiresPermissionAttributeImpl))
        {
            Arguments = new object[] { userRights.Select(p => new OperatorPermissionRequirement(p, OperatorPermission.Readonly, OperatorPermission.ReadWrite)).ToArray() };
        }

        public RequiresOperatorPermissionAttribute(bool requireFailed, params UserRights[] userRights) : base(typeof(RequiresPermissionAttributeImpl))
        {
            // RequireFailed is applied to each requirement, so any missing right fails
            // authorization explicitly.
            Arguments = new object[] {userRights.Select(p=> new OperatorPermissionRequirement(p, OperatorPermission.Readonly, OperatorPermission.ReadWrite) { RequireFailed = requireFailed }).ToArray() };
        }

        /// <summary>
        /// This finds the stored requirement array because array covariance makes an
        /// OperatorPermissionRequirement[] an object[].
        /// </summary>
        public OperatorPermissionRequirement[] Requirements => Arguments.OfType<object[]>().SelectMany(p => p).OfType<OperatorPermissionRequirement>().ToArray();

        private class RequiresPermissionAttributeImpl : IAsyncAuthorizationFilter
        {
            private readonly IAuthorizationService _authService;
            private readonly OperatorPermissionRequirement[] _requiredPermissions;

            public RequiresPermissionAttributeImpl(IAuthorizationService authService, OperatorPermissionRequirement[] requiredPermissions)
            {
                _authService = authService;
                _requiredPermissions = requiredPermissions;
            }

            public async Task OnAuthorizationAsync(AuthorizationFilterContext context)
            {
                // The Accept header is tested against plain text and JSON types; a header of
                // "application/json" marks the request as an API call, while "text/html" does not.
                string requestContentType = context.HttpContext.Request.Headers["accept"].ToString();
                bool apiRequest = MediaTypeHelper.IsSubsetOfAnyContentType(requestContentType, "text/plain", "application/json", "text/json");
                var result = await _authService.AuthorizeAsync(context.HttpContext.User, context.ActionDescriptor.ToString(), _requiredPermissions);
                // A successful result is still rejected when the user is authenticated but carries
                // no claims.
                if (result.Succeeded && context.HttpContext.User.Identity.IsAuthenticated && !context.HttpContext.User.Claims.Any())
                {
                    context.Result = CreateFailureResult(apiRequest);
                }
                else if (!result.Succeeded)
                {
                    // An authenticated user who lacks a right gets a failure result. An anonymous
                    // API caller also gets a failure result, and only anonymous browser requests
                    // are challenged.
                    if (context.HttpContext.User.Identity.IsAuthenticated)
                        context.Result = CreateFailureResult(apiRequest);
                    else
                    {
                        if (apiRequest)
                            context.Result = CreateFailureResult(apiRequest);
                        else
                            context.Result = new ChallengeResult();
                    }

                }
            }

            /// <summary>
            /// The JSON failure lists the required rights, for example "[RightA, RightB]", while
            /// other requests get a plain Forbid.
            /// </summary>
            private IActionResult CreateFailureResult(bool apiRequest)
            {
                if (!apiRequest)
                    return new ForbidResult();
                else
                    return new JSendResult(new FailResponse<string>($"Operator does not have the required permissions [{string.Join(", ",_requiredPermissions.Select(p=>p.UserRights))}]"));

            }
        }

    }
}
