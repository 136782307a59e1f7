/*
 * Treats the request's user as authenticated when the primary identity is authenticated, or
 * failing that, when any identity on the principal is.
 */
using System.Linq;
using System.Security.Claims;
using Flex.Authorization.DynamicAuthority;
using Flex.Authorization.DynamicHandlers;
using Flex.Common;
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.AspNetCore.Http
{
    public static class HttpContextExtensions
    {
        public static bool IsAuthenticated(this HttpContext self)
        {
            var principal = self.User;

            // A null User, or a principal without a primary identity, counts as unauthenticated.
            if (principal?.Identity != null)
            {
                if (!principal.Identity.IsAuthenticated)
                {
                    // Identity holds only the primary identity, so the others are checked as well.
                    return principal.Identities.Any(identity => identity.IsAuthenticated);
                }

                return true;
            }

            return false;
        }
    }
}
