/*
 * Handles browser sign-in and sign-out against a cookie scheme paired with an OpenID Connect
 * scheme, records or withdraws tracking consent, and reports the current user to the client. Login
 * challenges unauthenticated callers. SignOut clears both schemes and sends the provider back to
 * SignedOut, which drops any local cookie that remains before redirecting home. GetUser merges the
 * principal's claims with profile data, rights and admin level from the injected
 * IOperatorRightsStore, or returns one shared logged-out instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.API.DataObjects;
using Flex.Authorization;
using Flex.Common.JSend.Mvc;
using Flex.Privileges;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;

#nullable enable

namespace Flex.UI.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("[controller]")]
    public class AccountController : JSendController
    {
        /// <summary>
        /// GetUser reads the username, email, web-use flag, rights, admin level and profile name
        /// from here, while the principal supplies only the full name and claims.
        /// </summary>
        private readonly IOperatorRightsStore _rightsStore;

        public AccountController(IOperatorRightsStore rightsStore)
        {
            _rightsStore = rightsStore;
        }

        [HttpGet("[action]")]
        public IActionResult Login()
        {
            // An authenticated caller goes home; otherwise Challenge with no scheme uses the
            // configured default challenge scheme.
            if (User.Identity?.IsAuthenticated ?? false)
                return Redirect("/");

            return Challenge();
        }

        [Authorize]
        [HttpGet("[action]")]
        public IActionResult SignOut()
        {
            // The URL is made absolute by passing protocol, so the identity provider can redirect
            // back to SignedOut after ending its own session.
            var callbackUrl = Url.Action(nameof(SignedOut), "Account", values: null, protocol: Request.Scheme);
            // Naming both schemes clears the local cookie and also starts the OpenID Connect
            // end-session flow, which returns to RedirectUri.
            return SignOut(new AuthenticationProperties { RedirectUri = callbackUrl }, CookieAuthenticationDefaults.AuthenticationScheme, OpenIdConnectDefaults.AuthenticationScheme);
        }

        private Task EndSession() => HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);

        [HttpGet("[action]")]
        public async Task<IActionResult> SignedOut()
        {
            // A principal that is still authenticated on return has its cookie removed here;
            // anonymous callers are only redirected.
            if (HttpContext.User.Identity?.IsAuthenticated ?? false)
            {
                await EndSession();
            }
            return Redirect("/");
        }


        [AuthorizeForOnlyPrilaRio]
        [HttpGet("[action]")]
        public IActionResult Claims() => View();


        public IActionResult Consent() => View();


        /// <summary>
        /// The empty template maps Grant to POST on the controller route itself, unlike Withdraw,
        /// which is routed by its action name.
        /// </summary>
        [HttpPost()]
        public IActionResult Grant()
        {
            HttpContext.Features.Get<ITrackingConsentFeature>().GrantConsent();
            return Redirect("/");
        }


        [HttpPost("[action]")]
        public IActionResult Withdraw()
        {
            HttpContext.Features.Get<ITrackingConsentFeature>().WithdrawConsent();
            return Redirect("/");
        }

        [AuthorizeForOnlyPrilaRio]
        [HttpGet("token")]
        public async Task<ActionResult<string>> Token() => await HttpContext.GetTokenAsync("access_token");



        public class UserInfo
        {
            public bool IsAuthenticated { get; set; }
            public string? Name { get; set; }
            public string? Username { get; set; }
            public string? Profile { get; set; }
            public bool AllowWebUse { get; set; }
            public string? Email { get; set; }
            public IEnumerable<Claim>? Claims { get; set; }
            public IEnumerable<OperatorRight>? Rights { get; set; }
            public int AdminLevel { get; set; }

            public class Claim
            {
                public string Issuer { get; set; }
                public string Type { get; set; }
                public string Value { get; set; }
                public string ValueType { get; set; }
            }
        }

        /// <summary>
        /// This one instance serves every anonymous request; all its other members keep default
        /// values (null, false or zero).
        /// </summary>
        private static readonly UserInfo LoggedOutUser = new() { IsAuthenticated = false };

        [AutoAuthorize]
        [HttpGet("user")]
        public ActionResult<UserInfo> GetUser()
        {
            // Select is deferred, so the claims are read only when the sequence is enumerated, for
            // example during serialization. For Rights, `?.Length > 0` is false for a null array
            // as well as an empty one, so both cases yield an empty sequence.
            var user =
                User.Identity?.IsAuthenticated ?? false
                    ? new UserInfo
                    {
                        Name = User.GetFullName(),
                        Username = _rightsStore.Username,
                        IsAuthenticated = true,
                        AllowWebUse = _rightsStore.AllowWebUse,
                        Email = _rightsStore.Email,

                        Claims = User.Claims.Select(p => new UserInfo.Claim
                        {
                            Type = p.Type,
                            Value = p.Value,
                            ValueType = p.ValueType,
                            Issuer = p.Issuer,
                        }),

                        Rights = _rightsStore.Rights?.Length > 0 ? _rightsStore.Rights.ToOperatorRights() : Enumerable.Empty<OperatorRight>(),

                        AdminLevel = _rightsStore.AdminLevel,
                        Profile = _rightsStore.ProfileName,

                    }
                    : LoggedOutUser;

            // Both branches return through JSendOk, so an anonymous caller gets the logged-out
            // object rather than a failure result.
            return JSendOk(user);
        }
    }
}
