namespace Microsoft.AspNetCore.Builder
{
    public static class FlexAuthenticationExtensions
    {
        /// <summary>
        /// Signs the request in through the Flex schemes (cookie, bearer, API key; see
        /// AuthenticationMiddleware), then applies the endpoint's authorization. Goes between
        /// UseRouting and the endpoints.
        /// </summary>
        public static IApplicationBuilder UseFlexAuthentication(this IApplicationBuilder app)
        {
            app.UseMiddleware<Flex.Authorization.AuthenticationMiddleware>();
            return app.UseAuthorization();
        }
    }
}
