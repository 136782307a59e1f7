/*
 * Creates a throwaway operator for UI API tests. SignInAsync inserts a profile and an operator,
 * both named with random prefixes, and requests a password-grant token from the configured
 * authority. It returns an HttpClient on the in-process test server that carries that bearer
 * token. DisposeAsync deletes the operator's dashboard rows, then the operator, then the profile,
 * all found through the profile name.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Flex.FileSpecification;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Flex.Tests;

/// <summary>
/// An operator with every right under a profile of its own, signed in at Flex.Identity: the UI keeps
/// its cached widgets per profile, and its rows (audits, settings) stay apart from the other tests'.
/// </summary>
public sealed class UIOperator : IAsyncDisposable
{
    readonly ApiHosts _hosts;

    UIOperator(ApiHosts hosts) => _hosts = hosts;

    public HttpClient Client { get; private set; }

    /// <summary>
    /// Twelve hex digits of a new GUID after "ui-" give each instance its own profile; Name takes
    /// ten.
    /// </summary>
    public string Profile { get; } = "ui-" + Guid.NewGuid().ToString("N")[..12];

    public string Name { get; } = "ui-" + Guid.NewGuid().ToString("N")[..10];

    /// <summary>The profile's stored administration level: 1 is the top one, as the run's operator has.</summary>
    public static async Task<UIOperator> SignInAsync(ApiHosts hosts, int adminLevel = 1)
    {
        var result = new UIOperator(hosts);
        var (name, password) = (result.Name, "Flex-Test-1");
        // The stored password goes through the file-specification string encryption with a fixed
        // prefix, while the plain text is what the token request sends.
        await hosts.Execute("""
            INSERT INTO dbo."DRARAVANOperatorProfiles" ("OperatorProfileName", "OperatorRights", "OperatorAdminLevel") VALUES (@profile, @rights, @level);
            INSERT INTO dbo."DRARAVANOperators" ("UniqueKey", "OperatorUserName", "OperatorProfileName", "OperatorPassword", "OperatorFileCheck", "OperatorEnabled")
            VALUES (gen_random_uuid(), @name, @profile, @password, false, 1);
            """, ("profile", result.Profile), ("rights", Enumerable.Repeat((byte)0xFF, 32).ToArray()), ("level", adminLevel), ("name", name), ("password", "OE3" + OOFile.DraravanStringEncrypt(password)));
        var authority = hosts.Services.GetRequiredService<IConfiguration>()["authority:url"];
        // Uses a separate HttpClient against the authority URL from configuration, not the test
        // server. The response status isn't checked; a reply without access_token makes
        // GetProperty throw below.
        var token = await new HttpClient().PostAsync($"{authority}/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "password", ["client_id"] = "flex.companion.desktop", ["username"] = name, ["password"] = password, ["scope"] = "openid flex_api"
        }));
        // The server is cast to TestServer, so requests go in-process rather than over the
        // network.
        result.Client = ((TestServer)hosts.Services.GetRequiredService<IServer>()).CreateClient();
        result.Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (await token.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("access_token").GetString());
        return result;
    }

    /// <summary>
    /// Dashboard rows are found through the operator keys, so they must go before the operators;
    /// the profile goes last.
    /// </summary>
    public async ValueTask DisposeAsync() => await _hosts.Execute("""
        DELETE FROM dbo."FlexV2.Dashboard" WHERE "OperatorKey" IN (SELECT "UniqueKey" FROM dbo."DRARAVANOperators" WHERE "OperatorProfileName" = @profile);
        DELETE FROM dbo."DRARAVANOperators" WHERE "OperatorProfileName" = @profile;
        DELETE FROM dbo."DRARAVANOperatorProfiles" WHERE "OperatorProfileName" = @profile;
        """, ("profile", Profile));
}
