/*
 * Reads user claims from a ClaimsPrincipal. The user id comes from the standard name-identifier
 * claim, falling back to "sub", and the full name comes from "name". The public getters throw on a
 * null principal, and GetClaim returns the first matching claim's value or null.
 */
using System;
using System.Security.Claims;

namespace Microsoft.AspNetCore.Mvc
{
    public static class ClaimsPrincipalExtension
    {
        private const string NameIdentifier = "name";
        private const string OperatorIdIdentifier = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier";

        public static string GetUserId(this ClaimsPrincipal self)
        {
            if (self == null)
            {
                throw new ArgumentNullException(nameof(self));
            }
            // Example: a principal with only sub "abc" returns "abc"; with neither claim present,
            // the result is null.
            return  GetClaim(self, OperatorIdIdentifier) ?? GetClaim(self, "sub");
        }

        public static string GetFullName(this ClaimsPrincipal self)
        {
            if (self == null)
            {
                throw new ArgumentNullException(nameof(self));
            }
            return GetClaim(self, NameIdentifier);
        }

        public static Guid GetUserIdAsGuid(this ClaimsPrincipal self)
        {
            // A missing or non-GUID id yields Guid.Empty, but a null principal still throws from
            // GetUserId.
            if (!Guid.TryParse(self.GetUserId(), out var id))
            {
                return Guid.Empty;
            }
            return id;
        }

        public static string GetClaim(ClaimsPrincipal self, string claimsType)
        {
            // On a null principal this returns null instead of throwing.
            var claim = self?.FindFirst(claimsType);
            return claim?.Value;
        }
    }
}
