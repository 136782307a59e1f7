using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Flex.Authorization.DynamicHandlers
{
    /// <summary>
    /// OpenId Connect handler that signs in against the authority that the current request
    /// resolves to (see IDynamicAuthorityResolver), not against one fixed authority.
    /// </summary>
    public class DynamicOpenIdConnectHandler : OpenIdConnectHandler
    {
        private readonly IHttpContextAccessor _contextAccessor;

        public DynamicOpenIdConnectHandler(IOptionsMonitor<OpenIdConnectOptions> options, ILoggerFactory logger, HtmlEncoder htmlEncoder, UrlEncoder encoder, IHttpContextAccessor contextAccessor)
            : base(options, logger, htmlEncoder, encoder)
        {
            _contextAccessor = contextAccessor;
        }

        protected override Task InitializeHandlerAsync()
        {
            if (Options.ConfigurationManager is not DynamicConfigurationManager)
            {
                Options.ConfigurationManager = new DynamicConfigurationManager(_contextAccessor);
            }
            return base.InitializeHandlerAsync();
        }
    }
}
