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
    readonly string _profile = "ui-" + Guid.NewGuid().ToString("N")[..12];

    UIOperator(ApiHosts hosts) => _hosts = hosts;

    public HttpClient Client { get; private set; }

    public static async Task<UIOperator> SignInAsync(ApiHosts hosts)
    {
        var result = new UIOperator(hosts);
        var (name, password) = ("ui-" + Guid.NewGuid().ToString("N")[..10], "Flex-Test-1");
        await hosts.Execute("""
            INSERT INTO dbo."DRARAVANOperatorProfiles" ("OperatorProfileName", "OperatorRights", "OperatorAdminLevel") VALUES (@profile, @rights, 1);
            INSERT INTO dbo."DRARAVANOperators" ("UniqueKey", "OperatorUserName", "OperatorProfileName", "OperatorPassword", "OperatorFileCheck", "OperatorEnabled")
            VALUES (gen_random_uuid(), @name, @profile, @password, false, 1);
            """, ("profile", result._profile), ("rights", Enumerable.Repeat((byte)0xFF, 32).ToArray()), ("name", name), ("password", "OE3" + OOFile.DraravanStringEncrypt(password)));
        var authority = hosts.Services.GetRequiredService<IConfiguration>()["authority:url"];
        var token = await new HttpClient().PostAsync($"{authority}/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "password", ["client_id"] = "flex.companion.desktop", ["username"] = name, ["password"] = password, ["scope"] = "openid flex_api"
        }));
        result.Client = ((TestServer)hosts.Services.GetRequiredService<IServer>()).CreateClient();
        result.Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (await token.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("access_token").GetString());
        return result;
    }

    public async ValueTask DisposeAsync() => await _hosts.Execute("""
        DELETE FROM dbo."FlexV2.Dashboard" WHERE "OperatorKey" IN (SELECT "UniqueKey" FROM dbo."DRARAVANOperators" WHERE "OperatorProfileName" = @profile);
        DELETE FROM dbo."DRARAVANOperators" WHERE "OperatorProfileName" = @profile;
        DELETE FROM dbo."DRARAVANOperatorProfiles" WHERE "OperatorProfileName" = @profile;
        """, ("profile", _profile));
}
