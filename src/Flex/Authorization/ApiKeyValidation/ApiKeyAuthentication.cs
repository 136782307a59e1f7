/*
 * Validates an API key in three steps: ApiKey.Load parses the key text, the operator it names is
 * looked up by user name, and a device UDID in the key is checked against blocked devices. An
 * unreadable key, a missing operator name, an unknown operator or a blocked device each yields
 * null instead of a principal, which the caller takes as an invalid key. On success it builds a
 * principal with sub and name claims.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Flex.EntityFrameworkCore;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;

namespace Flex.Authorization.ApiKeyValidation
{
    /// <summary>
    /// Checks an API key against the database: the key names an operator by user name and, for
    /// a device key, the device, which must not be blocked.
    /// </summary>
    public class ApiKeyAuthentication : IApiKeyAuthentication
    {
        private readonly DraravanFusionModel _context;
        private readonly ISession<ApiKeyAuthentication> _logger;

        public ApiKeyAuthentication(DraravanFusionModel context, ISession<ApiKeyAuthentication> logger)
        {
            _context = context;
            _logger = logger;
        }

        public async Task<ClaimsPrincipal> AuthenticateAsync(string key, string authenticationScheme)
        {
            ApiKey apiKey;
            try
            {
                // A key that ApiKey.Load cannot parse is logged and rejected; a null result is
                // caught by the operator check below.
                apiKey = ApiKey.Load(key);
            }
            catch (Exception ex)
            {
                _logger.LogException("Unable to read API key", ex);
                return null;
            }

            if (string.IsNullOrEmpty(apiKey?.Operator))
            {
                return null;
            }

            var user = await _context.DRARAVANOperators
                .AsNoTracking()
                .Where(p => p.OperatorUserName == apiKey.Operator)
                .Select(p => new { p.UniqueKey, p.OperatorUserName })
                .FirstOrDefaultAsync();

            if (user == null)
            {
                _logger.LogWarning("API key operator [{0}] does not exist", apiKey.Operator);
                return null;
            }

            // A key without a device UDID skips this check, and a UDID matching no FlexDevice row
            // also passes, since only a blocked match rejects.
            if (!string.IsNullOrEmpty(apiKey.DeviceUdid) &&
                await _context.Set<FlexDevice>().AnyAsync(p => p.DeviceUDID == apiKey.DeviceUdid && p.Block == true))
            {
                _logger.LogWarning("API key device [{0}] is blocked", apiKey.DeviceUdid);
                return null;
            }

            var claims = new List<Claim>
            {
                new Claim("sub", user.UniqueKey.ToString()),
                new Claim("name", user.OperatorUserName)
            };

            // Passing "name" and "role" as the claim types makes Identity.Name read the name claim
            // above.
            return new ClaimsPrincipal(new ClaimsIdentity(claims, authenticationScheme, "name", "role"));
        }
    }
}
