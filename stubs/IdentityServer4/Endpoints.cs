// Stand-in for IdentityServer4 4.x (not served): its protocol endpoints and a plain sign-in form, run through the host's stores, validators and profile service.
using System.Collections.Specialized;
using System.Net;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using IdentityServer4;
using IdentityServer4.Configuration;
using IdentityServer4.Extensions;
using IdentityServer4.Models;
using IdentityServer4.Services;
using IdentityServer4.Stores;
using IdentityServer4.Validation;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;

namespace Microsoft.AspNetCore.Builder
{
    public static class IdentityServerApplicationBuilderExtensions
    {
        /// <summary>Authentication, then the endpoints of the sign-in service under the path base.</summary>
        public static IApplicationBuilder UseIdentityServer(this IApplicationBuilder app)
        {
            app.UseAuthentication();
            return app.UseMiddleware<IdentityServerMiddleware>();
        }
    }

    public class IdentityServerMiddleware
    {
        const string Idsrv = IdentityServerConstants.DefaultCookieAuthenticationScheme;
        private readonly RequestDelegate _next;

        public IdentityServerMiddleware(RequestDelegate next) => _next = next;

        public Task Invoke(HttpContext context)
        {
            var path = context.Request.Path.Value?.TrimEnd('/').ToLowerInvariant();
            var options = context.RequestServices.GetRequiredService<IOptions<IdentityServerOptions>>().Value;
            // Only these paths are answered. The sign-in form at LoginUrl is served by the stub
            // itself, ahead of any host page at that path, while IdentityServer4 leaves the login
            // page to the host. IdentityServer4 also serves endpoints such as introspection and
            // revocation, which here fall through to the next middleware.
            return path switch
            {
                "/.well-known/openid-configuration" => Discovery(context),
                "/.well-known/openid-configuration/jwks" => Keys(context),
                "/connect/token" when HttpMethods.IsPost(context.Request.Method) => Token(context),
                "/connect/authorize" => Authorize(context, options),
                "/connect/userinfo" => UserInfo(context),
                "/connect/endsession" => EndSession(context),
                _ when path == options.UserInteraction.LoginUrl.ToLowerInvariant() => Login(context),
                _ => _next(context)
            };
        }

        static T Get<T>(HttpContext context) => context.RequestServices.GetRequiredService<T>();

        static Task Json(HttpContext context, object value, int status = 200)
        {
            context.Response.StatusCode = status;
            context.Response.Headers.CacheControl = "no-store";
            return context.Response.WriteAsJsonAsync(value);
        }

        static Task Error(HttpContext context, string error, string description = null, int status = 400) =>
            Json(context, description == null ? new Dictionary<string, string> { ["error"] = error }
                : new Dictionary<string, string> { ["error"] = error, ["error_description"] = description }, status);

        static Task Page(HttpContext context, string title, string body, int status = 200)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/html; charset=utf-8";
            return context.Response.WriteAsync($"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{title}</title></head><body><h1>{title}</h1>{body}</body></html>");
        }

        static string Base64Url(byte[] bytes) => Base64UrlEncoder.Encode(bytes);

        static Task Discovery(HttpContext context)
        {
            var baseUrl = context.GetIdentityServerBaseUrl();
            var resources = Get<InMemoryResources>(context);
            var extensionGrants = context.RequestServices.GetServices<IExtensionGrantValidator>().Select(p => p.GrantType);
            return Json(context, new Dictionary<string, object>
            {
                ["issuer"] = Get<TokenIssuer>(context).Issuer,
                ["jwks_uri"] = baseUrl + "/.well-known/openid-configuration/jwks",
                ["authorization_endpoint"] = baseUrl + "/connect/authorize",
                ["token_endpoint"] = baseUrl + "/connect/token",
                ["userinfo_endpoint"] = baseUrl + "/connect/userinfo",
                ["end_session_endpoint"] = baseUrl + "/connect/endsession",
                ["scopes_supported"] = resources.IdentityResources.Select(p => p.Name).Concat(resources.ApiScopes.Select(p => p.Name)).Append(IdentityServerConstants.StandardScopes.OfflineAccess),
                ["claims_supported"] = resources.IdentityResources.SelectMany(p => p.UserClaims).Distinct(),
                ["grant_types_supported"] = new[] { "authorization_code", "client_credentials", "password" }.Concat(extensionGrants),
                ["response_types_supported"] = new[] { "code" },
                ["response_modes_supported"] = new[] { "form_post", "query", "fragment" },
                ["token_endpoint_auth_methods_supported"] = new[] { "client_secret_basic", "client_secret_post" },
                ["subject_types_supported"] = new[] { "public" },
                ["id_token_signing_alg_values_supported"] = new[] { "RS256" },
                ["code_challenge_methods_supported"] = new[] { "plain", "S256" }
            });
        }

        static Task Keys(HttpContext context)
        {
            var store = Get<SigningKeyStore>(context);
            var rsa = store.PublicParameters;
            return Json(context, new
            {
                keys = new[] { new { kty = "RSA", use = "sig", kid = store.Key.KeyId, e = Base64Url(rsa.Exponent), n = Base64Url(rsa.Modulus), alg = "RS256" } }
            });
        }

        /// <summary>
        /// The requested scopes (all the client's scopes when none is asked for) checked against
        /// the client and the declared resources; null when one is not allowed or unknown.
        /// </summary>
        static ResourceValidationResult ValidateScopes(HttpContext context, Client client, string scope, bool allowIdentity)
        {
            var declared = Get<InMemoryResources>(context);
            var requested = string.IsNullOrWhiteSpace(scope)
                ? client.AllowedScopes.Where(p => allowIdentity || declared.IdentityResources.All(r => r.Name != p)).ToList()
                : scope.Split(' ', StringSplitOptions.RemoveEmptyEntries).Distinct().ToList();
            var result = new ResourceValidationResult { RawScopeValues = requested };

            foreach (var name in requested)
            {
                if (name == IdentityServerConstants.StandardScopes.OfflineAccess)
                {
                    if (!client.AllowOfflineAccess) return null;
                    result.Resources.OfflineAccess = true;
                    continue;
                }

                if (!client.AllowedScopes.Contains(name)) return null;

                var identity = declared.IdentityResources.FirstOrDefault(p => p.Name == name && p.Enabled);
                var apiScope = declared.ApiScopes.FirstOrDefault(p => p.Name == name && p.Enabled);
                if (identity != null && allowIdentity)
                {
                    result.Resources.IdentityResources.Add(identity);
                }
                else if (apiScope != null)
                {
                    result.Resources.ApiScopes.Add(apiScope);
                    foreach (var api in declared.ApiResources.Where(p => p.Enabled && p.Scopes.Contains(name) && !result.Resources.ApiResources.Contains(p)))
                        result.Resources.ApiResources.Add(api);
                }
                else
                {
                    return null;
                }
            }

            return result;
        }

        static async Task<bool> IsActive(HttpContext context, ClaimsPrincipal subject, Client client, string caller)
        {
            var active = new IsActiveContext(subject, client, caller);
            await Get<IProfileService>(context).IsActiveAsync(active);
            return active.IsActive;
        }

        static bool SecretMatches(Client client, string secret)
        {
            if (string.IsNullOrEmpty(secret)) return false;
            var bytes = Encoding.UTF8.GetBytes(secret);
            var hashes = new[] { Convert.ToBase64String(SHA256.HashData(bytes)), Convert.ToBase64String(SHA512.HashData(bytes)) };
            return client.ClientSecrets.Any(p => (p.Expiration == null || p.Expiration > DateTime.UtcNow) && hashes.Contains(p.Value));
        }

        static async Task Token(HttpContext context)
        {
            var form = await context.Request.ReadFormAsync();
            var raw = new NameValueCollection();
            foreach (var pair in form) raw.Add(pair.Key, pair.Value.ToString());

            // client_secret_basic, else client_secret_post
            string clientId = form["client_id"], secret = form["client_secret"];
            var authorization = context.Request.Headers.Authorization.ToString();
            if (authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                var pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization[6..].Trim())).Split(':', 2);
                clientId = WebUtility.UrlDecode(pair[0]);
                secret = pair.Length > 1 ? WebUtility.UrlDecode(pair[1]) : null;
            }

            var client = string.IsNullOrEmpty(clientId) ? null : await Get<IClientStore>(context).FindClientByIdAsync(clientId);
            if (client == null || !client.Enabled || (client.RequireClientSecret && !SecretMatches(client, secret)))
            {
                await Error(context, "invalid_client");
                return;
            }

            string grantType = form["grant_type"];
            if (string.IsNullOrEmpty(grantType))
            {
                await Error(context, "unsupported_grant_type");
                return;
            }
            if (!client.AllowedGrantTypes.Contains(grantType))
            {
                await Error(context, "unauthorized_client");
                return;
            }

            var request = new ValidatedTokenRequest
            {
                Raw = raw,
                Client = client,
                ClientId = client.ClientId,
                GrantType = grantType,
                ClientClaims = client.Claims.Select(p => new Claim(p.Type, p.Value, p.ValueType)).ToList()
            };

            ResourceValidationResult resources;
            GrantValidationResult result = null;
            AuthorizationCode code = null;
            if (grantType == "authorization_code")
            {
                var cache = Get<IMemoryCache>(context);
                string key = form["code"];
                code = key == null ? null : cache.Get<AuthorizationCode>("idsrv:code:" + key);
                if (key != null) cache.Remove("idsrv:code:" + key);
                if (code == null || code.ClientId != client.ClientId || code.RedirectUri != form["redirect_uri"] || !code.VerifierMatches(form["code_verifier"], client))
                {
                    await Error(context, "invalid_grant");
                    return;
                }
                resources = code.Resources;
            }
            else
            {
                resources = ValidateScopes(context, client, form["scope"], grantType != "client_credentials");
                if (resources == null)
                {
                    await Error(context, "invalid_scope");
                    return;
                }
            }

            if (grantType == "password")
            {
                request.UserName = form["username"];
                var password = new ResourceOwnerPasswordValidationContext { UserName = form["username"], Password = form["password"], Request = request };
                if (!string.IsNullOrEmpty(password.UserName))
                    await Get<IResourceOwnerPasswordValidator>(context).ValidateAsync(password);
                result = password.Result;
            }
            else if (grantType is not ("client_credentials" or "authorization_code"))
            {
                var validator = context.RequestServices.GetServices<IExtensionGrantValidator>().FirstOrDefault(p => p.GrantType == grantType);
                if (validator == null)
                {
                    await Error(context, "unsupported_grant_type");
                    return;
                }
                var extension = new ExtensionGrantValidationContext { Request = request };
                await validator.ValidateAsync(extension);
                result = extension.Result;
            }

            if (result?.IsError == true)
            {
                await Error(context, result.Error, result.ErrorDescription);
                return;
            }

            var subject = result?.Subject ?? code?.Subject;
            request.Subject = subject;
            if (subject != null && !await IsActive(context, subject, client, "TokenEndpoint"))
            {
                await Error(context, "invalid_grant");
                return;
            }

            var claimsService = Get<IClaimsService>(context);
            var issuer = Get<TokenIssuer>(context);
            var accessClaims = await claimsService.GetAccessTokenClaimsAsync(subject, resources, request);
            // The response never carries a refresh token, even when offline_access was granted,
            // unlike IdentityServer4, which issues one for that scope and also accepts the
            // refresh_token grant.
            var response = new Dictionary<string, object>
            {
                ["access_token"] = issuer.CreateToken(accessClaims, resources.Resources.ApiResources.Select(p => p.Name), client.AccessTokenLifetime, "at+jwt"),
                ["expires_in"] = client.AccessTokenLifetime,
                ["token_type"] = "Bearer",
                ["scope"] = string.Join(" ", resources.RawScopeValues)
            };

            if (code != null && resources.Resources.IdentityResources.Any(p => p.Name == IdentityServerConstants.StandardScopes.OpenId))
            {
                var identityClaims = (await claimsService.GetIdentityTokenClaimsAsync(subject, resources, false, request)).ToList();
                if (!string.IsNullOrEmpty(code.Nonce)) identityClaims.Add(new Claim("nonce", code.Nonce));
                response["id_token"] = issuer.CreateToken(identityClaims, new[] { client.ClientId }, client.IdentityTokenLifetime);
            }

            await Json(context, response);
        }

        static async Task Authorize(HttpContext context, IdentityServerOptions options)
        {
            var query = context.Request.Query;
            var client = await Get<IClientStore>(context).FindClientByIdAsync(query["client_id"].ToString());
            string redirectUri = query["redirect_uri"];
            if (client == null || !client.Enabled || !client.AllowedGrantTypes.Contains("authorization_code") || !client.RedirectUris.Contains(redirectUri))
            {
                await Page(context, "Error", "<p>Unknown client or redirect URI.</p>", 400);
                return;
            }

            Task Reply(Dictionary<string, string> values)
            {
                values["state"] = query["state"];
                var pairs = values.Where(p => p.Value != null).ToDictionary(p => p.Key, p => p.Value);
                if (query["response_mode"] == "form_post")
                {
                    var inputs = string.Concat(pairs.Select(p => $"<input type=\"hidden\" name=\"{WebUtility.HtmlEncode(p.Key)}\" value=\"{WebUtility.HtmlEncode(p.Value)}\">"));
                    return Page(context, "Submit", $"<form method=\"post\" action=\"{WebUtility.HtmlEncode(redirectUri)}\">{inputs}<noscript><button>Continue</button></noscript></form><script>document.forms[0].submit()</script>");
                }
                var separator = query["response_mode"] == "fragment" ? "#" : redirectUri.Contains('?') ? "&" : "?";
                context.Response.Redirect(redirectUri + separator + string.Join("&", pairs.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value))));
                return Task.CompletedTask;
            }

            var resources = ValidateScopes(context, client, query["scope"], true);
            string challenge = query["code_challenge"], method = query["code_challenge_method"];
            method = string.IsNullOrEmpty(method) ? "plain" : method;
            // Only the code flow is accepted, whereas IdentityServer4 also answers implicit and
            // hybrid response types such as id_token and code id_token.
            if (query["response_type"] != "code")
            {
                await Reply(new() { ["error"] = "unsupported_response_type" });
                return;
            }
            if (resources == null)
            {
                await Reply(new() { ["error"] = "invalid_scope" });
                return;
            }
            if ((client.RequirePkce && string.IsNullOrEmpty(challenge)) || (!string.IsNullOrEmpty(challenge) && method != "S256" && !(method == "plain" && client.AllowPlainTextPkce)))
            {
                await Reply(new() { ["error"] = "invalid_request", ["error_description"] = "code challenge required" });
                return;
            }

            // No consent page is ever shown, even for a client with RequireConsent set, which
            // IdentityServer4 honours by sending the user to its consent URL before issuing a
            // code.
            var user = (await context.AuthenticateAsync(Idsrv)).Principal;
            if (user == null || query["prompt"] == "login" || !await IsActive(context, user, client, "AuthorizeEndpoint"))
            {
                if (query["prompt"] == "none")
                {
                    await Reply(new() { ["error"] = "login_required" });
                    return;
                }
                var returnQuery = QueryHelpers.ParseQuery(context.Request.QueryString.Value);
                returnQuery.Remove("prompt");
                var returnUrl = QueryHelpers.AddQueryString(context.Request.PathBase + context.Request.Path, returnQuery.SelectMany(p => p.Value, (p, v) => KeyValuePair.Create(p.Key, v)));
                context.Response.Redirect(context.Request.PathBase + options.UserInteraction.LoginUrl + "?ReturnUrl=" + Uri.EscapeDataString(returnUrl));
                return;
            }

            // Codes live only in this process's memory cache, unlike IdentityServer4, which keeps
            // them in its persisted grant store, so a restart or another server instance loses
            // every code issued here.
            var key = Base64Url(RandomNumberGenerator.GetBytes(32));
            Get<IMemoryCache>(context).Set("idsrv:code:" + key, new AuthorizationCode
            {
                ClientId = client.ClientId,
                RedirectUri = redirectUri,
                Subject = user,
                Resources = resources,
                Nonce = query["nonce"],
                CodeChallenge = challenge,
                CodeChallengeMethod = method
            }, TimeSpan.FromSeconds(client.AuthorizationCodeLifetime));
            await Reply(new() { ["code"] = key, ["scope"] = string.Join(" ", resources.RawScopeValues) });
        }

        /// <summary>
        /// The sign-in form. Its user name and password go to the host's resource owner password
        /// validator, for the client of the authorize request it returns to.
        /// </summary>
        static async Task Login(HttpContext context)
        {
            string returnUrl = HttpMethods.IsPost(context.Request.Method) ? (await context.Request.ReadFormAsync())["ReturnUrl"] : context.Request.Query["ReturnUrl"];
            var authorizePath = context.Request.PathBase + "/connect/authorize";
            if (string.IsNullOrEmpty(returnUrl) || !returnUrl.StartsWith(authorizePath + "?", StringComparison.OrdinalIgnoreCase))
            {
                await Page(context, "Error", "<p>The sign-in form is opened by an authorize request.</p>", 400);
                return;
            }

            string message = null;
            if (HttpMethods.IsPost(context.Request.Method))
            {
                var form = await context.Request.ReadFormAsync();
                var raw = new NameValueCollection();
                foreach (var pair in QueryHelpers.ParseQuery(returnUrl[returnUrl.IndexOf('?')..])) raw.Add(pair.Key, pair.Value.ToString());
                var client = await Get<IClientStore>(context).FindClientByIdAsync(raw["client_id"]);
                var validation = new ResourceOwnerPasswordValidationContext
                {
                    UserName = form["username"],
                    Password = form["password"],
                    Request = new ValidatedTokenRequest { Raw = raw, Client = client, ClientId = client?.ClientId, GrantType = "authorization_code", UserName = form["username"] }
                };
                if (client != null && !string.IsNullOrEmpty(validation.UserName))
                    await Get<IResourceOwnerPasswordValidator>(context).ValidateAsync(validation);

                if (!validation.Result.IsError)
                {
                    var identity = new ClaimsIdentity(validation.Result.Subject.Claims.Where(p => p.Type is "sub" or "idp" or "amr" or "auth_time"), Idsrv, "name", "role");
                    await context.SignInAsync(Idsrv, new ClaimsPrincipal(identity));
                    context.Response.Redirect(returnUrl);
                    return;
                }
                message = "<p><strong>Invalid username or password.</strong></p>";
            }

            await Page(context, "Sign in", message +
                $"<form method=\"post\"><input type=\"hidden\" name=\"ReturnUrl\" value=\"{WebUtility.HtmlEncode(returnUrl)}\">" +
                "<p><label>User name <input name=\"username\" autofocus></label></p>" +
                "<p><label>Password <input name=\"password\" type=\"password\"></label></p>" +
                "<p><button type=\"submit\">Sign in</button></p></form>", message == null ? 200 : 401);
        }

        static async Task UserInfo(HttpContext context)
        {
            var authorization = context.Request.Headers.Authorization.ToString();
            var token = authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? authorization[7..].Trim()
                : context.Request.HasFormContentType ? (await context.Request.ReadFormAsync())["access_token"].ToString() : null;
            var result = string.IsNullOrEmpty(token) ? null : await Get<ITokenValidator>(context).ValidateAccessTokenAsync(token, IdentityServerConstants.StandardScopes.OpenId);
            var subject = result is { IsError: false } ? new ClaimsPrincipal(new ClaimsIdentity(result.Claims, "UserInfo")) : null;
            var client = subject == null ? null : await Get<IClientStore>(context).FindClientByIdAsync(subject.FindFirst("client_id")?.Value);
            if (client == null || !await IsActive(context, subject, client, IdentityServerConstants.ProfileDataCallers.UserInfoEndpoint))
            {
                context.Response.Headers.WWWAuthenticate = "Bearer error=\"invalid_token\"";
                context.Response.StatusCode = 401;
                return;
            }

            var scopes = subject.FindAll("scope").Select(p => p.Value).ToList();
            var identityResources = Get<InMemoryResources>(context).IdentityResources.Where(p => scopes.Contains(p.Name)).ToList();
            var profile = new ProfileDataRequestContext(subject, client, IdentityServerConstants.ProfileDataCallers.UserInfoEndpoint,
                identityResources.SelectMany(p => p.UserClaims).Distinct().ToList())
            {
                RequestedResources = new ResourceValidationResult { RawScopeValues = scopes, Resources = new Resources(identityResources, Array.Empty<ApiResource>(), Array.Empty<ApiScope>()) }
            };
            await Get<IProfileService>(context).GetProfileDataAsync(profile);

            var output = new Dictionary<string, object> { ["sub"] = subject.GetSubjectId() };
            foreach (var group in profile.IssuedClaims.Where(p => p.Type != "sub").GroupBy(p => p.Type))
                output[group.Key] = group.Count() == 1 ? group.First().Value : group.Select(p => p.Value).ToArray();
            await Json(context, output);
        }

        static async Task EndSession(HttpContext context)
        {
            var query = context.Request.Query;
            // The user is signed out at once and sent straight back, unlike IdentityServer4, which
            // redirects to the host's logout page (UserInteraction.LogoutUrl) with a logoutId and
            // leaves the sign-out to that page.
            await context.SignOutAsync(Idsrv);

            // The client is the audience of the id_token_hint (its signature checked, not its lifetime).
            string clientId = query["client_id"];
            string hint = query["id_token_hint"];
            if (string.IsNullOrEmpty(clientId) && !string.IsNullOrEmpty(hint))
            {
                var check = await new Microsoft.IdentityModel.JsonWebTokens.JsonWebTokenHandler().ValidateTokenAsync(hint, new TokenValidationParameters
                {
                    IssuerSigningKey = Get<SigningKeyStore>(context).Key,
                    ValidIssuer = Get<TokenIssuer>(context).Issuer,
                    ValidateAudience = false,
                    ValidateLifetime = false
                });
                clientId = check.IsValid ? check.ClaimsIdentity.FindFirst("aud")?.Value : null;
            }

            var client = string.IsNullOrEmpty(clientId) ? null : await Get<IClientStore>(context).FindClientByIdAsync(clientId);
            string postLogout = query["post_logout_redirect_uri"];
            if (client != null && !string.IsNullOrEmpty(postLogout) && client.PostLogoutRedirectUris.Contains(postLogout))
            {
                context.Response.Redirect(string.IsNullOrEmpty(query["state"]) ? postLogout
                    : QueryHelpers.AddQueryString(postLogout, "state", query["state"]));
                return;
            }

            await Page(context, "Signed out", "<p>You are now signed out.</p>");
        }
    }

    /// <summary>An issued authorization code, kept until it is redeemed or expires.</summary>
    class AuthorizationCode
    {
        public string ClientId { get; set; }
        public string RedirectUri { get; set; }
        public ClaimsPrincipal Subject { get; set; }
        public ResourceValidationResult Resources { get; set; }
        public string Nonce { get; set; }
        public string CodeChallenge { get; set; }
        public string CodeChallengeMethod { get; set; }

        /// <summary>PKCE: the verifier must give the challenge (S256, or plain where allowed).</summary>
        public bool VerifierMatches(string verifier, Client client)
        {
            if (string.IsNullOrEmpty(CodeChallenge)) return !client.RequirePkce;
            if (string.IsNullOrEmpty(verifier)) return false;
            return CodeChallengeMethod == "S256"
                ? Base64UrlEncoder.Encode(SHA256.HashData(Encoding.ASCII.GetBytes(verifier))) == CodeChallenge
                : verifier == CodeChallenge;
        }
    }
}
