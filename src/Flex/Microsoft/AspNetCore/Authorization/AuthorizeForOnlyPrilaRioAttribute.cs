/*
 * Applies the authorization policy registered under the exact name "PrilaRioOnly".
 */
namespace Microsoft.AspNetCore.Authorization
{
    public class AuthorizeForOnlyPrilaRioAttribute : AuthorizeAttribute
    {
        public AuthorizeForOnlyPrilaRioAttribute() : base()
        {
            Policy = "PrilaRioOnly";
        }
    }
}
