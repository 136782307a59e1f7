/*
 * Applies the authorization policy registered under the name "Dynamic".
 */
namespace Microsoft.AspNetCore.Authorization
{
    public class AutoAuthorizeAttribute : AuthorizeAttribute
	{
        public AutoAuthorizeAttribute() : base()
        {
            Policy = "Dynamic";
        }
    }
}
