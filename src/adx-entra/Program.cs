/*
 * Collects Entra tenant data with Microsoft Graph and writes it as JSON. Main parses the
 * arguments, builds a certificate credential when a thumbprint is given and otherwise a
 * client-secret credential from a masked console prompt, then gives GraphChannel a token callback
 * that shares one cached token string. It announces the tenant, compares the roles in a fresh
 * token with the required set, and only then collects and serialises the result.
 */
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Argus.Collectors.Entra;
using Argus.Core.Logging;
using Argus.Core.Snapshots;
using Argus.Core.Time;
using Argus.Egress;
using Azure.Core;
using Azure.Identity;

namespace Argus.Collectors.Entra;

/// <summary>
/// adx-entra: collects Entra tenant data into a JSON file. Credentials: --cert-thumbprint <sha1>
/// (cert from CurrentUser\My or LocalMachine\My; preferred) or --secret-prompt (ClientSecretCredential;
/// read from the console with the input masked - never a command-line argument). The tenant is
/// announced and granted permissions are compared with the required set BEFORE collection.
/// </summary>
public static class Program
{
    public static async Task<int> Main(string[] args)
    {
        // Parse returns null when any of --tenant, --client-id or --out is absent, which prints
        // the usage text and exits with code 1.
        Options? options = Parse(args);
        if (options is null)
        {
            Console.Error.WriteLine(
                "usage: adx-entra --tenant <id> --client-id <appId> (--cert-thumbprint <sha1> | " +
                "--secret-prompt) --out <entra.json>");
            return 1;
        }

        var log = new SafeLog(Console.Error, LogLevel.Normal);
        // Any run without --cert-thumbprint takes the secret branch, so the secret prompt appears
        // here, before any token is requested. FindCertificate throws if no store holds the
        // thumbprint.
        TokenCredential credential = options.CertThumbprint is not null
            ? new ClientCertificateCredential(options.TenantId, options.ClientId,
                FindCertificate(options.CertThumbprint))
            : new ClientSecretCredential(options.TenantId, options.ClientId,
                ReadMasked("Client secret (input hidden): "));

        var scopes = new TokenRequestContext(["https://graph.microsoft.com/.default"]);
        string? cached = null;
        // The closure shares cached across calls: the first call asks the credential for a token,
        // and every later call returns that same string without contacting the credential again.
        async ValueTask<string> GetTokenAsync(CancellationToken ct)
        {
            if (cached is null)
            {
                AccessToken token = await credential.GetTokenAsync(scopes, ct).ConfigureAwait(false);
                cached = token.Token;
            }

            return cached;
        }

        using var graph = new GraphChannel(Console.Error, log, GetTokenAsync);
        // Announce the tenant before any collection.
        graph.AnnounceTenant(options.TenantId);

        // Roles present in the app token, vs the fixed required set.
        AccessToken token = await credential.GetTokenAsync(
            scopes, CancellationToken.None).ConfigureAwait(false);
        // The roles come from a separately requested token, not the cached one. Both comparisons
        // ignore case: required {A, B} and granted {b, C} give missing [A] and excess [C].
        IReadOnlyList<string> granted = EntraCollector.RolesFromToken(token.Token);
        List<string> missing = EntraCollector.RequiredPermissions
            .Except(granted, StringComparer.OrdinalIgnoreCase).ToList();
        List<string> excess = granted
            .Except(EntraCollector.RequiredPermissions, StringComparer.OrdinalIgnoreCase).ToList();
        if (missing.Count > 0)
        {
            Console.Error.WriteLine(
                "Missing Graph permissions (dependent checks will report Unknown): "
                + string.Join(", ", missing));
        }

        if (excess.Count > 0)
        {
            Console.Error.WriteLine(
                "WARNING: the app registration holds permissions this collector does not need: "
                + string.Join(", ", excess));
        }

        // Collection runs even when permissions are missing; the lists above only produce console
        // messages.
        EntraInfo info = await EntraCollector.CollectAsync(graph, options.TenantId, granted,
            SystemClock.Instance.UtcNow, CancellationToken.None).ConfigureAwait(false);

        await File.WriteAllTextAsync(options.Out, JsonSerializer.Serialize(info, EntraCollector.Json))
            .ConfigureAwait(false);
        Console.Error.WriteLine("Entra data written: " + options.Out);
        return 0;
    }

    private static Options? Parse(string[] args)
    {
        // Returns the argument after the first occurrence of name, or null when name is absent or
        // is the last argument. It does not check the value, so "--tenant --out" yields "--out" as
        // the tenant.
        string? Get(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
        string? tenant = Get("--tenant"), clientId = Get("--client-id"), outPath = Get("--out");
        if (tenant is null || clientId is null || outPath is null)
            return null;

        return new Options(tenant, clientId, Get("--cert-thumbprint"), outPath);
    }

    private static X509Certificate2 FindCertificate(string thumbprint)
    {
        // CurrentUser is searched before LocalMachine, and the first match wins. With validOnly
        // false, expired or untrusted certificates also match.
        foreach (StoreLocation location in new[] { StoreLocation.CurrentUser, StoreLocation.LocalMachine })
        {
            using var store = new X509Store(StoreName.My, location);
            store.Open(OpenFlags.ReadOnly);
            X509Certificate2Collection found = store.Certificates.Find(
                X509FindType.FindByThumbprint, thumbprint, validOnly: false);
            if (found.Count > 0)
                return found[0];
        }

        throw new InvalidOperationException("Certificate not found in CurrentUser\\My or LocalMachine\\My.");
    }

    private static string ReadMasked(string prompt)
    {
        Console.Error.Write(prompt);
        var chars = new System.Text.StringBuilder();
        // Intercepting keys keeps them from being echoed, and Enter ends input without being
        // stored.
        for (ConsoleKeyInfo info = Console.ReadKey(intercept: true);
             info.Key != ConsoleKey.Enter;
             info = Console.ReadKey(intercept: true))
        {
            // Backspace on an empty buffer falls through to the else branch, where, as a control
            // character, it is ignored like other control keys.
            if (info.Key == ConsoleKey.Backspace && chars.Length > 0)
                chars.Length--;
            else if (!char.IsControl(info.KeyChar))
                chars.Append(info.KeyChar);
        }

        // Ends the prompt line, since the intercepted Enter printed no newline.
        Console.Error.WriteLine();
        return chars.ToString();
    }

    private sealed record Options(string TenantId, string ClientId, string? CertThumbprint, string Out);
}
