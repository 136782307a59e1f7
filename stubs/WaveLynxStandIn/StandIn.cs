// Stand-in for the WaveLynx mobile-credential cloud: checks the HS256 token of each call and keeps
// the mobile credentials it issues in memory.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace WaveLynxStandIn;

/// <summary>What the cloud knows of its customer: the issuer id, key id and signing key it gave out.</summary>
public record Account(string Issuer, string Kid, string SignKey);

public static class StandIn
{
    private record MobileCredential(string Uuid, decimal Credential, string Created, string Updated, bool Confirmed, string EndUser, string OemCode);

    /// <summary>
    /// POST {base}/confirm issues (or finds again) the mobile credential of the token's identifier;
    /// GET {base}/mobilecredentialfetch lists the issued credentials that the token's query selects.
    /// Both take the signed token in the "token" header and answer 401 to a missing or wrong one.
    /// </summary>
    public static WebApplication Create(Account account, string url, string basePath = "/mc/v1")
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls(url);
        var app = builder.Build();
        var issued = new ConcurrentDictionary<string, MobileCredential>();

        app.MapPost(basePath + "/confirm", async (HttpRequest request) =>
        {
            if (await ClaimsAsync(account, request) is not { } claims || !claims.TryGetValue("identifier", out var identifier) || identifier is not string id)
                return Results.Unauthorized();
            var now = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
            // The credential number comes from the identifier (the phone's hash), so one phone keeps one number.
            var credential = issued.GetOrAdd(id, _ => new MobileCredential(Guid.NewGuid().ToString(),
                ulong.Parse(id.Length >= 8 ? id[..8] : id, NumberStyles.HexNumber) % 100_000_000, now, now, true,
                claims.GetValueOrDefault("enduser") as string ?? "", claims.GetValueOrDefault("oemcode") as string ?? ""));
            return Results.Json(new { credential = (ulong)credential.Credential, uuid = credential.Uuid });
        });

        app.MapGet(basePath + "/mobilecredentialfetch", async (HttpRequest request) =>
        {
            if (await ClaimsAsync(account, request) is not { } claims)
                return Results.Unauthorized();
            // The query reads like a URL query: enduser=<id> narrows to one end user, a value
            // eq:true or eq:false to the confirmed or unconfirmed credentials.
            var query = QueryHelpers.ParseQuery(claims.GetValueOrDefault("query") as string ?? "");
            var selected = issued.Values.Where(p =>
                (!query.TryGetValue("enduser", out var endUser) || endUser.ToString() == p.EndUser) &&
                query.Values.SelectMany(v => v).All(v => v is not ("eq:true" or "eq:false") || v == (p.Confirmed ? "eq:true" : "eq:false")));
            return Results.Json(selected.Select(p => new Dictionary<string, object>
            {
                ["uuid"] = p.Uuid, ["credential"] = p.Credential, ["Created_at"] = p.Created, ["Updated_at"] = p.Updated, ["confirmed"] = p.Confirmed
            }));
        });
        return app;
    }

    /// <summary>The token's claims when it is signed HS256 with the account's key and key id and names its issuer; else null.</summary>
    private static async Task<Dictionary<string, object>?> ClaimsAsync(Account account, HttpRequest request)
    {
        var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(account.SignKey)) { KeyId = account.Kid };
        var result = await new JsonWebTokenHandler().ValidateTokenAsync(request.Headers["token"].ToString(), new TokenValidationParameters
        {
            IssuerSigningKey = key,
            ValidIssuer = account.Issuer,
            ValidAlgorithms = [SecurityAlgorithms.HmacSha256],
            ValidateAudience = false,
            // The store's tokens carry no expiry.
            RequireExpirationTime = false,
            ValidateLifetime = false,
            TryAllIssuerSigningKeys = false
        });
        return result.IsValid && ((JsonWebToken)result.SecurityToken).Kid == account.Kid ? new Dictionary<string, object>(result.Claims) : null;
    }
}
