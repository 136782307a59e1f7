/*
 * Exercises the identity host's token endpoint and the API host that accepts its tokens, through
 * the shared Hosts fixture. Small helpers build a form body, post it to connect/token and return
 * the status code with the parsed JSON body. Tests then read the claims of the returned JWT
 * without validating it. The grants covered are password, delegation, client credentials, and
 * authorization code with PKCE. Tests that need an extra operator or client write rows straight
 * into the database with hosts.Execute and delete them again. The last test calls the
 * request-address helper on a bare HttpContext, with no host at all.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.IdentityModel.Tokens;
using Xunit;

namespace Flex.Identity.Tests;

/// <summary>
/// Every class in the "hosts" collection receives the same Hosts instance through its primary
/// constructor, and xUnit does not run these classes in parallel with each other.
/// </summary>
[Collection("hosts")]
public class TokenTests(Hosts hosts)
{
    /// <summary>
    /// Each tuple becomes one form field, in order. A repeated key is sent twice rather than
    /// merged.
    /// </summary>
    static FormUrlEncodedContent Form(params (string Key, string Value)[] values) =>
        new(values.Select(p => KeyValuePair.Create(p.Key, p.Value)));

    /// <summary>
    /// The body is read as JSON whatever the status, so failed grants still expose their "error"
    /// member to the assertions. A non-JSON body makes ReadFromJsonAsync throw.
    /// </summary>
    async Task<(HttpStatusCode Status, JsonElement Body)> Token(params (string, string)[] values)
    {
        var response = await hosts.Identity.PostAsync("connect/token", Form(values));
        return (response.StatusCode, await response.Content.ReadFromJsonAsync<JsonElement>());
    }

    /// <summary>
    /// Password grant for the desktop client and the fixture's user. The flex_api scope is what
    /// puts flex_api among the token's audiences, as the first test checks.
    /// </summary>
    Task<(HttpStatusCode Status, JsonElement Body)> PasswordGrant(string password) => Token(
        ("grant_type", "password"), ("client_id", "flex.companion.desktop"),
        ("username", hosts.UserName), ("password", password), ("scope", "openid flex_api"));

    /// <summary>
    /// Decodes the JWT only: no signature, issuer or lifetime check. GetProperty throws when the
    /// named member is absent, for example on an error body.
    /// </summary>
    static JwtSecurityToken Read(JsonElement body, string name = "access_token") =>
        new JwtSecurityTokenHandler().ReadJwtToken(body.GetProperty(name).GetString());

    [Fact]
    public async Task PasswordGrantGivesTheOperatorsFlexClaimsAndRefusesAWrongPassword()
    {
        var (status, body) = await PasswordGrant(Hosts.Password);
        Assert.Equal(HttpStatusCode.OK, status);
        var token = Read(body);
        // The subject is the operator's GUID key, not the user name.
        Assert.Equal(hosts.OperatorKey.ToString(), token.Subject);
        Assert.Contains("flex_api", token.Audiences);
        // flex:client names the client that asked for the token.
        Assert.Equal("flex.companion.desktop", token.Claims.Single(p => p.Type == "flex:client").Value);
        // Stored level 1 is issued as 3 (and 3 as 1).
        Assert.Equal("3", token.Claims.Single(p => p.Type == "flex:adminLevel").Value);
        Assert.Equal(hosts.UserName, token.Claims.Single(p => p.Type == "role").Value);

        (status, body) = await PasswordGrant("not-" + Hosts.Password);
        // A wrong password is an OAuth error, answered with 400 and invalid_grant rather than 401.
        Assert.Equal(HttpStatusCode.BadRequest, status);
        Assert.Equal("invalid_grant", body.GetProperty("error").GetString());
    }

    [Fact]
    public async Task FlexApiAnswersAProtectedPathWithTheTokenAndRefusesWithout()
    {
        var (_, body) = await PasswordGrant(Hosts.Password);

        // Sent with no Authorization header. Only a non-success status is required, not a
        // particular code.
        var refused = await hosts.Api.GetAsync("test/protected");
        Assert.False(refused.IsSuccessStatusCode);

        var request = new HttpRequestMessage(HttpMethod.Get, "test/protected");
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", body.GetProperty("access_token").GetString());
        var answered = await hosts.Api.SendAsync(request);
        Assert.Equal(HttpStatusCode.OK, answered.StatusCode);
        // The authorization part's rights store found the operator of the token's subject, and its client.
        Assert.Equal($"{hosts.UserName} 3 flex.companion.desktop", await answered.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task DelegationGrantIssuesTheSubjectToTheDelegatingClientAndRefusesABadToken()
    {
        // The local Delegate builds the delegation form: the web client authenticates with its
        // secret and passes in another client's access token.
        var (_, body) = await PasswordGrant(Hosts.Password);
        (string, string)[] Delegate(string token) => new[]
        {
            ("grant_type", "delegation"), ("client_id", "flex.draravan.web"), ("client_secret", "<client-secret>"),
            ("scope", "flex_api"), ("token", token)
        };

        // The desktop client's token is exchanged. The new token keeps the same subject but names
        // the delegating client.
        var (status, delegated) = await Token(Delegate(body.GetProperty("access_token").GetString()));
        Assert.Equal(HttpStatusCode.OK, status);
        var token = Read(delegated);
        Assert.Equal(hosts.OperatorKey.ToString(), token.Subject);
        Assert.Equal("flex.draravan.web", token.Claims.Single(p => p.Type == "flex:client").Value);

        (status, delegated) = await Token(Delegate(body.GetProperty("access_token").GetString() + "x"));
        // Appending "x" alters the token's last segment, its signature, so the exchange fails as
        // invalid_grant.
        Assert.Equal(HttpStatusCode.BadRequest, status);
        Assert.Equal("invalid_grant", delegated.GetProperty("error").GetString());
    }

    [Fact]
    public async Task DelegationOfARemovedOperatorsTokenIsRefused()
    {
        // The name is "op-" plus 12 hex digits of a GUID, so repeated runs do not collide with
        // earlier rows.
        var (key, name) = (Guid.NewGuid(), "op-" + Guid.NewGuid().ToString("N")[..12]);
        // The new operator gets the fixture user's profile, and its password is stored in the
        // prefixed, encrypted form that Hosts.Password passes through.
        await hosts.Execute("""
            INSERT INTO dbo."DRARAVANOperators" ("UniqueKey", "OperatorUserName", "OperatorProfileName", "OperatorPassword", "OperatorFileCheck", "OperatorEnabled")
            VALUES (@key, @name, @profile, @password, false, 1)
            """, ("key", key), ("name", name), ("profile", hosts.UserName), ("password", "OE3" + Flex.FileSpecification.OOFile.DraravanStringEncrypt(Hosts.Password)));
        var (_, body) = await Token(("grant_type", "password"), ("client_id", "flex.companion.desktop"),
            ("username", name), ("password", Hosts.Password), ("scope", "openid flex_api"));
        // The row is removed after the token is issued. The token still parses, but its subject no
        // longer names an operator, and the delegation below must be refused.
        await hosts.Execute("""DELETE FROM dbo."DRARAVANOperators" WHERE "UniqueKey" = @key""", ("key", key));

        var (status, delegated) = await Token(("grant_type", "delegation"), ("client_id", "flex.draravan.web"), ("client_secret", "<client-secret>"),
            ("scope", "flex_api"), ("token", body.GetProperty("access_token").GetString()));
        Assert.Equal(HttpStatusCode.BadRequest, status);
        Assert.Equal("invalid_grant", delegated.GetProperty("error").GetString());
    }

    [Fact]
    public async Task ADatabaseClientGetsNoTokenWithoutTheFlexLicence()
    {
        // The client id is unique per run, so the inserted row cannot clash with a configured
        // client.
        var clientId = "db-" + Guid.NewGuid().ToString("N")[..12];
        await hosts.Execute("""
            INSERT INTO dbo."FlexV2.Clients" ("Enabled", "ClientId", "ProtocolType", "RequireClientSecret", "RequireConsent", "AllowRememberConsent",
                "AlwaysIncludeUserClaimsInIdToken", "RequirePkce", "AllowPlainTextPkce", "AllowAccessTokensViaBrowser", "FrontChannelLogoutSessionRequired",
                "BackChannelLogoutSessionRequired", "AllowOfflineAccess", "IdentityTokenLifetime", "AccessTokenLifetime", "AuthorizationCodeLifetime",
                "AbsoluteRefreshTokenLifetime", "SlidingRefreshTokenLifetime", "RefreshTokenUsage", "UpdateAccessTokenClaimsOnRefresh", "RefreshTokenExpiration",
                "AccessTokenType", "EnableLocalLogin", "IncludeJwtId", "AlwaysSendClientClaims", "Created", "DeviceCodeLifetime", "NonEditable")
            VALUES (true, @id, 'oidc', false, false, true, false, false, false, false, true, true, false, 300, 3600, 300, 2592000, 1296000, 1, false, 1, 0,
                true, true, false, LOCALTIMESTAMP, 300, false);
            """, ("id", clientId));
        // The finally block removes the client row even when an assertion throws.
        try
        {
            var response = await hosts.Identity.PostAsync("connect/token", Form(("grant_type", "client_credentials"), ("client_id", clientId)));
            Assert.False(response.IsSuccessStatusCode);
            Assert.DoesNotContain("access_token", await response.Content.ReadAsStringAsync());
        }
        finally
        {
            await hosts.Execute("""DELETE FROM dbo."FlexV2.Clients" WHERE "ClientId" = @id""", ("id", clientId));
        }
    }

    [Fact]
    public async Task AuthorizationCodeWithPkceSignsInThroughTheForm()
    {
        // Acts as a browser. Redirects are not followed, so each Location header can be read. The
        // cookie container carries the sign-in cookie from the login post into the next authorize
        // request.
        using var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() })
        {
            BaseAddress = hosts.Identity.BaseAddress
        };
        const string redirectUri = "http://127.0.0.1:5000/authentication/login-callback";
        // 32 random bytes, base64url-encoded without padding, give a 43-character verifier. The
        // challenge below is base64url(SHA-256(verifier)), matching method S256.
        var verifier = Base64UrlEncoder.Encode(RandomNumberGenerator.GetBytes(32));
        var authorize = QueryHelpers.AddQueryString("connect/authorize", new Dictionary<string, string>
        {
            ["client_id"] = "flex.draravan.blazor", ["redirect_uri"] = redirectUri, ["response_type"] = "code",
            ["scope"] = "openid profile flex_api", ["state"] = "s1", ["nonce"] = "n1", ["code_challenge_method"] = "S256",
            ["code_challenge"] = Base64UrlEncoder.Encode(SHA256.HashData(Encoding.ASCII.GetBytes(verifier)))
        });

        // With no sign-in cookie, authorize redirects to the login page and carries the whole
        // authorize request in ReturnUrl.
        var login = (await browser.GetAsync(authorize)).Headers.Location!.ToString();
        Assert.StartsWith("/identity/account/login?ReturnUrl=", login);
        // The Location is relative, so it is resolved against the base address before its query is
        // parsed.
        var returnUrl = QueryHelpers.ParseQuery(new Uri(hosts.Identity.BaseAddress, login).Query)["ReturnUrl"].ToString();
        var wrong = await browser.PostAsync(login, Form(("ReturnUrl", returnUrl), ("username", hosts.UserName), ("password", "wrong")));
        // The login form answers a bad password with 401 and no redirect.
        Assert.Equal(HttpStatusCode.Unauthorized, wrong.StatusCode);
        var signedIn = await browser.PostAsync(login, Form(("ReturnUrl", returnUrl), ("username", hosts.UserName), ("password", Hosts.Password)));
        // A successful sign-in redirects back to authorize. Following that redirect with the new
        // cookie yields a redirect to the client's redirect_uri carrying code and state.
        var callback = (await browser.GetAsync(new Uri(hosts.Identity.BaseAddress, signedIn.Headers.Location!))).Headers.Location!;
        Assert.StartsWith(redirectUri + "?", callback.ToString());
        var query = QueryHelpers.ParseQuery(callback.Query);
        Assert.Equal("s1", query["state"]);

        (string, string)[] exchange = { ("grant_type", "authorization_code"), ("client_id", "flex.draravan.blazor"),
            ("code", query["code"]), ("redirect_uri", redirectUri), ("code_verifier", verifier) };
        // The code is redeemed with the same redirect_uri and the verifier whose hash was sent as
        // the challenge.
        var (status, body) = await Token(exchange);
        Assert.Equal(HttpStatusCode.OK, status);
        // The nonce sent to authorize comes back in the id_token.
        Assert.Equal("n1", Read(body, "id_token").Claims.Single(p => p.Type == "nonce").Value);
        // A code is redeemed once.
        Assert.Equal(HttpStatusCode.BadRequest, (await Token(exchange)).Status);

        var userInfo = new HttpRequestMessage(HttpMethod.Get, "connect/userinfo");
        userInfo.Headers.Authorization = new AuthenticationHeaderValue("Bearer", body.GetProperty("access_token").GetString());
        // The userinfo endpoint reads the access token's subject and returns the operator key as
        // sub and the user name as name.
        var profile = await (await browser.SendAsync(userInfo)).Content.ReadFromJsonAsync<JsonElement>();
        Assert.Equal(hosts.OperatorKey.ToString(), profile.GetProperty("sub").GetString());
        Assert.Equal(hosts.UserName, profile.GetProperty("name").GetString());
    }

    [Fact]
    public void TheCallersAddressIsTheConnectionsUnlessForwardedHeadersAreAskedFor()
    {
        var context = new DefaultHttpContext();
        context.Connection.RemoteIpAddress = IPAddress.Loopback;
        context.Request.Headers["X-Forwarded-For"] = "192.0.2.10";

        // The forwarded-for header is ignored, and the connection's IPv4 loopback address is
        // reported.
        Assert.Equal("127.0.0.1", new HttpContextAccessor { HttpContext = context }.GetRequestIP());
    }
}
