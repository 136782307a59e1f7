using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Flex.Authorization.DynamicHandlers
{
    /// <summary>
    /// JWT bearer handler whose signing keys and issuer come from the authority that the current
    /// request resolves to (see IDynamicAuthorityResolver), not from one fixed authority.
    /// </summary>
    public class DynamicJwtBearerHandler : JwtBearerHandler
    {
        private readonly IHttpContextAccessor _contextAccessor;

        public DynamicJwtBearerHandler(IOptionsMonitor<JwtBearerOptions> options, ILoggerFactory logger, UrlEncoder encoder, IHttpContextAccessor contextAccessor)
            : base(options, logger, encoder)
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
