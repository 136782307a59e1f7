/*
 * Builds authorization policies that require a "scope" claim; Create wraps RequireScope in a fresh
 * builder.
 */
namespace Microsoft.AspNetCore.Authorization
{
    public static class ScopePolicy
    {
        public static AuthorizationPolicy Create(params string[] scopes)
        {
            return new AuthorizationPolicyBuilder().RequireScope(scopes).Build();
        }
    }

    public static class AuthorizationPolicyBuilderExtensions
    {
        public static AuthorizationPolicyBuilder RequireScope(this AuthorizationPolicyBuilder builder, params string[] scope)
        {
            // Passes when the user has a scope claim matching any listed value; an empty list
            // accepts any scope claim.
            return builder.RequireClaim("scope", scope);
        }
    }
}
