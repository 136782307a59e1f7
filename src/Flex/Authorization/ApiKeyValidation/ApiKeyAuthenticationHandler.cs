using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Flex.Authorization.ApiKeyValidation
{
    /// <summary>
    /// The "API Key" scheme: signs the request in as the operator of the key sent in the
    /// X-API-Key header. Without the header the scheme has no result, so other schemes decide.
    /// </summary>
    public class ApiKeyAuthenticationHandler : AuthenticationHandler<ApiKeyAuthenticationOptions>
    {
        public const string HeaderName = "X-API-Key";

        public ApiKeyAuthenticationHandler(IOptionsMonitor<ApiKeyAuthenticationOptions> options, ILoggerFactory logger, UrlEncoder encoder)
            : base(options, logger, encoder)
        {
        }

        protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            if (!Request.Headers.TryGetValue(HeaderName, out var values) || string.IsNullOrEmpty(values.ToString()))
            {
                return AuthenticateResult.NoResult();
            }

            var principal = await Context.RequestServices.GetRequiredService<IApiKeyAuthentication>().AuthenticateAsync(values.ToString(), Scheme.Name);

            if (principal == null)
            {
                return AuthenticateResult.Fail("Invalid API key");
            }

            return AuthenticateResult.Success(new AuthenticationTicket(principal, Scheme.Name));
        }
    }
}
