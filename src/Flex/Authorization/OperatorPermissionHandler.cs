/*
 * Decides an OperatorPermissionRequirement by reading the operator rights store and the HTTP
 * method of the current request through IHttpContextAccessor.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Flex.Privileges;
using System.Threading.Tasks;

namespace Flex.Authorization
{
    public class OperatorPermissionHandler : AuthorizationHandler<OperatorPermissionRequirement>
    {
        private readonly IHttpContextAccessor _context;

        public OperatorPermissionHandler(IHttpContextAccessor context)
        {
            _context = context;
        }

        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, OperatorPermissionRequirement requirement)
        {
            // Without a current HTTP context the handler neither succeeds nor fails, so the
            // requirement stays unmet unless another handler satisfies it.
            if (_context.HttpContext != null)
            {
                var httpMethod = _context.HttpContext.Request.Method;

                var repository = _context.GetOperatorRightsStore();

                // An empty profile name fails authorization outright, whatever rights the store
                // reports.
                if (string.IsNullOrEmpty(repository.ProfileName))
                {
                    context.Fail();
                }
                else if (HasPermission(requirement, repository, httpMethod))
                {
                    context.Succeed(requirement);
                }
                else if (!context.HasFailed && requirement.RequireFailed)
                {
                    context.Fail();
                }
                 
            }
            return Task.CompletedTask;
        }

        private static bool HasPermission(OperatorPermissionRequirement requirement, IOperatorRightsStore store, string httpMethod)
        {
            // When the request method is known, the check is specific to that method; otherwise
            // the right's general HasPermission is used.
            if (string.IsNullOrEmpty(httpMethod))
                return store[requirement.UserRights].HasPermission();

            return store[requirement.UserRights].HasPermission(httpMethod);
        }
    }
}
