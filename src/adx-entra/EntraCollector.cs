/*
 * Reads an Entra tenant's security state through a GraphChannel and reduces the Graph responses to
 * the records of one EntraInfo. CollectAsync runs its reads in a fixed order: role definitions,
 * then role assignments, Graph's app-role catalogue and grants, service principals, applications,
 * OAuth grants, the authorization policy, agent identities and users, and legacy sign-in counts.
 * Later steps look up dictionaries and lists built by earlier ones, so the order matters. When a
 * section's read returns null, its EntraInfo field is left null instead of empty, which keeps
 * "unreadable" apart from "none found". Str, Bool and Date read JSON leniently, and RolesFromToken
 * decodes an access token's payload on its own.
 */
using System.Globalization;
using System.Text.Json;
using Argus.Core.Snapshots;
using Argus.Egress;

namespace Argus.Collectors.Entra;

/// <summary>
/// The Entra collector: the tenant security picture as named, normalized findings.
/// The collector never returns a Graph response verbatim — it derives the fields the
/// paths and checks consume.
/// </summary>
public static class EntraCollector
{
    /// <summary>
    /// When used for serialization, camel-case names and WhenWritingNull mean every field the
    /// collector leaves null, meaning unknown, is omitted from the output rather than written as
    /// null.
    /// </summary>
    public static readonly JsonSerializerOptions Json = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        WriteIndented = true,
        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
    };

    /// The application permissions the Entra collector needs.
    public static readonly IReadOnlyList<string> RequiredPermissions =
    [
        "Directory.Read.All",
        "RoleManagement.Read.Directory",
        "RoleEligibilitySchedule.Read.Directory",
        "Application.Read.All",
        "Policy.Read.All",
        "AgentIdentity.Read.All",
        "AuditLog.Read.All",
    ];

    /// <summary>
    /// LegacySignInsAsync queries each entry separately with an eq filter, so each string must
    /// match a clientAppUsed value exactly.
    /// </summary>
    public static readonly IReadOnlyList<string> LegacyClientApps =
        ["Exchange ActiveSync", "IMAP", "MAPI", "SMTP", "POP", "other clients"];

    /// Microsoft Graph — the resource every Graph app permission is granted on.
    public const string MicrosoftGraphAppId = "00000003-0000-0000-c000-000000000000";

    /// <summary>
    /// The sign-in filter covers the span from this many days before now up to now.
    /// </summary>
    public const int LegacyAuthWindowDays = 30;

    /// <summary>
    /// Both bounds are converted to UTC before formatting, so a now of 12:00 at offset +02:00 gives
    /// an end of 10:00:00Z and a start at 10:00:00Z thirty days earlier.
    /// </summary>
    public static string LegacySignInPath(DateTimeOffset now, string clientApp)
    {
        var start = now.ToUniversalTime().AddDays(-LegacyAuthWindowDays)
            .ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
        var end = now.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
        // Doubling single quotes keeps the value a valid OData string literal: a client app O'X
        // becomes 'O''X', while every shown LegacyClientApps entry passes through unchanged.
        var filter = $"createdDateTime ge {start} and createdDateTime le {end} and clientAppUsed eq '{clientApp.Replace("'", "''", StringComparison.Ordinal)}'";
        // The whole filter is percent-encoded after it is built, so its spaces and quotes cannot
        // break the query string.
        return $"v1.0/auditLogs/signIns?$top=1000&$filter={Uri.EscapeDataString(filter)}";
    }

    public static async Task<EntraInfo> CollectAsync(
        GraphChannel graph, string tenantId, IReadOnlyCollection<string> grantedPermissions,
        DateTimeOffset now, CancellationToken ct)
    {
        // Both arguments are checked before any Graph call is made.
        ArgumentNullException.ThrowIfNull(grantedPermissions);
        ArgumentNullException.ThrowIfNull(graph);

        // Keyed by templateId with id as the fallback, because Role later looks names up by
        // roleDefinitionId; a definition with neither lands under the empty key, and a repeated
        // key keeps the last display name.
        var roleNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var d in await graph.GetAllAsync(
            "v1.0/roleManagement/directory/roleDefinitions?$select=id,templateId,displayName", ct).ConfigureAwait(false) ?? [])
            roleNames[Str(d, "templateId") ?? Str(d, "id") ?? string.Empty] = Str(d, "displayName") ?? "role";

        // Roles stay null only when the active-assignment read fails; a failed eligibility read
        // leaves the active assignments alone in the list.
        List<EntraRoleAssignment>? roles = null;
        var active = await graph.GetAllAsync(
            "v1.0/roleManagement/directory/roleAssignments?$expand=principal", ct).ConfigureAwait(false);
        var eligible = await graph.GetAllAsync(
            "v1.0/roleManagement/directory/roleEligibilitySchedules?$expand=principal", ct).ConfigureAwait(false);
        if (active is not null)
        {
            roles = active.Select(a => Role(a, "active", roleNames)).ToList();
            roles.AddRange((eligible ?? []).Select(a => Role(a, "eligible", roleNames)));
        }

        // App-role IDs -> names, from Microsoft Graph's own app-role catalogue.
        var appRoleNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // Builds app-role id to permission-value pairs so the grants below can be reported by
        // name, such as a permission value, instead of by GUID.
        var graphSp = await graph.GetAllAsync(
            $"v1.0/servicePrincipals(appId='{MicrosoftGraphAppId}')?$select=appRoles", ct).ConfigureAwait(false);
        foreach (var r in graphSp ?? [])
        {
            if (r.TryGetProperty("appRoles", out var appRoles))
                foreach (var ar in appRoles.EnumerateArray())
                    appRoleNames[Str(ar, "id") ?? string.Empty] = Str(ar, "value") ?? string.Empty;
        }

        // Grants are grouped by principalId case-insensitively, and a grant without one goes under
        // the empty key. A role id missing from the catalogue is kept as its raw id.
        var grantsByPrincipal = new Dictionary<string, List<EntraAppRoleGrant>>(StringComparer.OrdinalIgnoreCase);
        foreach (var a in await graph.GetAllAsync(
            $"v1.0/servicePrincipals(appId='{MicrosoftGraphAppId}')/appRoleAssignedTo", ct).ConfigureAwait(false) ?? [])
        {
            var principal = Str(a, "principalId") ?? string.Empty;
            if (!grantsByPrincipal.TryGetValue(principal, out var list))
                grantsByPrincipal[principal] = list = [];
            list.Add(new EntraAppRoleGrant(
                MicrosoftGraphAppId,
                appRoleNames.GetValueOrDefault(Str(a, "appRoleId") ?? string.Empty, Str(a, "appRoleId") ?? string.Empty)));
        }

        List<EntraServicePrincipal>? sps = null;
        var spList = await graph.GetAllAsync(
            "v1.0/servicePrincipals?$select=id,appId,displayName,servicePrincipalType,accountEnabled,keyCredentials,passwordCredentials,verifiedPublisher", ct).ConfigureAwait(false);
        if (spList is not null)
        {
            sps = spList.Select(s =>
            {
                // PublisherVerified is three-valued: null when verifiedPublisher is absent or not
                // an object, true when that object has a string verifiedPublisherId, and false
                // otherwise.
                var verifiedElement = new JsonElement();
                var hasVerifiedPublisher = s.TryGetProperty("verifiedPublisher", out verifiedElement)
                    && verifiedElement.ValueKind == JsonValueKind.Object;
                // Missing fields fall back to defaults: type "Application" and accountEnabled
                // true. Grants come from grantsByPrincipal under the object id, or an empty list.
                return new EntraServicePrincipal(
                    Id: Str(s, "id") ?? string.Empty,
                    AppId: Str(s, "appId") ?? string.Empty,
                    DisplayName: Str(s, "displayName"),
                    ServicePrincipalType: Str(s, "servicePrincipalType") ?? "Application",
                    AccountEnabled: Bool(s, "accountEnabled") ?? true,
                    PublisherVerified: hasVerifiedPublisher
                        ? Str(verifiedElement, "verifiedPublisherId") is not null
                        : null,
                    OwnerCount: -1,
                    Credentials: Credentials(s),
                    AppRoleGrants: grantsByPrincipal.GetValueOrDefault(Str(s, "id") ?? string.Empty) ?? [],
                    IsAgentIdentity: (Str(s, "@odata.type") ?? string.Empty)
                        .Contains("agent", StringComparison.OrdinalIgnoreCase));
            }).ToList();
        }

        // Applications, with credentials, owner counts and federated-identity-credential subjects.
        List<EntraApplication>? applications = null;
        var appList = await graph.GetAllAsync(
            "v1.0/applications?$select=id,appId,displayName,keyCredentials,passwordCredentials", ct).ConfigureAwait(false);
        if (appList is not null)
        {
            applications = [];
            // At most the first 5000 applications are processed, and each costs two further
            // awaited reads in sequence, so up to 10000 extra requests.
            foreach (var a in appList.Take(5000))
            {
                var appObjectId = Str(a, "id") ?? string.Empty;
                var fics = await graph.GetAllAsync(
                    $"v1.0/applications/{Uri.EscapeDataString(appObjectId)}/federatedIdentityCredentials", ct).ConfigureAwait(false);
                var owners = await graph.GetAllAsync(
                    $"v1.0/applications/{Uri.EscapeDataString(appObjectId)}/owners?$select=id", ct).ConfigureAwait(false);
                // OwnerCount is -1 when the owners read returns null, which keeps an unreadable
                // owner list apart from zero owners.
                applications.Add(new EntraApplication(
                    ObjectId: appObjectId,
                    AppId: Str(a, "appId") ?? string.Empty,
                    DisplayName: Str(a, "displayName"),
                    OwnerCount: owners?.Count ?? -1,
                    Credentials: Credentials(a),
                    FederatedCredentials: (fics ?? [])
                        .Select(f => new EntraFederatedCredential(
                            Name: Str(f, "name") ?? string.Empty,
                            Issuer: Str(f, "issuer") ?? string.Empty,
                            Subject: Str(f, "subject") ?? string.Empty,
                            Audiences: f.TryGetProperty("audiences", out var au)
                                ? au.EnumerateArray().Select(x => x.GetString() ?? string.Empty).ToList()
                                : []))
                        .ToList()));
            }
        }

        // OAuth consents ("who consented to what"), each with its client app's name.
        List<EntraOAuthGrant>? oauthGrants = null;
        // Grants are matched to service principals by object id with case-sensitive equality. With
        // no match, or when sps is null, DisplayName and PublisherVerified stay null.
        var grants = await graph.GetAllAsync("v1.0/oauth2PermissionGrants", ct).ConfigureAwait(false);
        if (grants is not null)
            oauthGrants = grants.Select(g =>
            {
                var clientId = Str(g, "clientId") ?? string.Empty;
                var matchedSp = sps?.FirstOrDefault(s => s.Id == Str(g, "clientId"));
                // Scopes are split on single spaces with empty entries dropped, so "User.Read
                // Mail.Read" yields two scopes. ConsentType defaults to "Principal".
                return new EntraOAuthGrant(
                    ClientId: clientId,
                    DisplayName: matchedSp?.DisplayName,
                    ConsentType: Str(g, "consentType") ?? "Principal",
                    Scopes: (Str(g, "scope") ?? string.Empty)
                        .Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList(),
                    PublisherVerified: sps?.FirstOrDefault(s => s.Id == Str(g, "clientId"))?.PublisherVerified);
            }).ToList();

        // User-consent posture: whether users may consent to risky apps, and whether a
        // legacy permission-grant policy is assigned.
        EntraConsentPolicy? consentPolicy = null;
        var authPolicy = await graph.GetAllAsync("v1.0/policies/authorizationPolicy", ct).ConfigureAwait(false);
        // Only the first returned policy is read, and only when it carries
        // defaultUserRolePermissions; otherwise consentPolicy stays null.
        if (authPolicy is { Count: > 0 } && authPolicy[0].TryGetProperty(
            "defaultUserRolePermissions", out _))
        {
            var policyJson = authPolicy[0];
            var defaultUserRolePermissions = policyJson.GetProperty("defaultUserRolePermissions");
            var assigned = defaultUserRolePermissions.TryGetProperty(
                "permissionGrantPoliciesAssigned", out var assignedEl)
                ? assignedEl.EnumerateArray().Select(x => x.GetString() ?? string.Empty).ToList()
                : new List<string>();
            // True when any assigned policy id contains "legacy", in any case.
            var legacyPolicy = assigned.Any(p =>
                p.Contains("legacy", StringComparison.OrdinalIgnoreCase));
            // AllowUserConsentForRiskyApps is false when that property is missing or is not a JSON
            // boolean.
            consentPolicy = new EntraConsentPolicy(
                AllowUserConsentRisky: legacyPolicy,
                AllowUserConsentForRiskyApps: Bool(authPolicy[0], "allowUserConsentForRiskyApps") ?? false,
                AssignedPolicies: assigned);
        }

        // Agent identities: the typed endpoint returns exactly the agent identities.
        List<EntraAgentIdentity>? agentIdentities = null;
        var agentIds = await graph.GetAllAsync(
            "v1.0/servicePrincipals/microsoft.graph.agentIdentity", ct).ConfigureAwait(false);
        // AppRoles lists the role template ids of the directory role assignments, active and
        // eligible, whose PrincipalId equals this identity's id exactly. OAuth2Grants reuses the
        // Graph app-role grants grouped earlier.
        if (agentIds is not null)
            agentIdentities = agentIds.Select(a => new EntraAgentIdentity(
                Id: Str(a, "id") ?? string.Empty,
                DisplayName: Str(a, "displayName"),
                PrincipalType: Str(a, "@odata.type") ?? "#microsoft.graph.agentIdentity",
                BlueprintId: Str(a, "agentIdentityBlueprintId"),
                OwnerIds: [],
                AccountEnabled: Bool(a, "accountEnabled") ?? true,
                AppRoles: (roles ?? [])
                    .Where(r => r.PrincipalId == Str(a, "id"))
                    .Select(r => r.RoleTemplateId).ToList(),
                OAuth2Grants: grantsByPrincipal.GetValueOrDefault(Str(a, "id") ?? string.Empty) ?? [])).ToList();

        // Agent users: separate objects with a link to their parent identity.
        List<EntraAgentUser>? agentUsers = null;
        var users = await graph.GetAllAsync("v1.0/users/microsoft.graph.agentUser", ct).ConfigureAwait(false);
        // IdentityParentId is copied as given, and accountEnabled defaults to true when absent.
        if (users is not null)
            agentUsers = users.Select(u => new EntraAgentUser(
                Id: Str(u, "id") ?? string.Empty,
                DisplayName: Str(u, "displayName"),
                IdentityParentId: Str(u, "identityParentId"),
                AccountEnabled: Bool(u, "accountEnabled") ?? true)).ToList();

        // Sign-ins over the watched legacy client applications; null when the log is unreadable.
        var legacySignIns = await LegacySignInsAsync(graph, now, ct).ConfigureAwait(false);

        // AgentIdPresent is null when the agent-identity read failed and otherwise tells whether
        // any were found. Granted permissions are sorted ordinally so output is stable across
        // runs.
        return new EntraInfo
        {
            TenantId = tenantId,
            Mode = "app-only",
            GrantedPermissions = grantedPermissions.Order(StringComparer.Ordinal).ToList(),
            AgentIdPresent = agentIdentities is null ? null : agentIdentities.Count > 0,
            SponsorStates = null,
            RoleAssignments = roles,
            ServicePrincipals = sps,
            Applications = applications,
            OAuthGrants = oauthGrants,
            ConsentPolicy = consentPolicy,
            AgentIdentities = agentIdentities,
            AgentUsers = agentUsers,
            SyncHardening = null,
            LegacyAuthSignIns = legacySignIns,
            SeamlessSsoEnabled = null,
        };
    }

    /// <summary>
    /// The reads run one after another, and their counts are summed. For example, 3 IMAP sign-ins
    /// and none elsewhere give 3, but a null read for any client app makes the whole result null,
    /// so a partial sum is never returned.
    /// </summary>
    private static async Task<int?> LegacySignInsAsync(GraphChannel graph, DateTimeOffset now, CancellationToken ct)
    {
        var total = 0;
        foreach (var clientApp in LegacyClientApps)
        {
            var signIns = await graph.GetAllAsync(LegacySignInPath(now, clientApp), ct).ConfigureAwait(false);
            if (signIns is null)
                return null;

            total += signIns.Count;
        }

        return total;
    }

    private static EntraRoleAssignment Role(JsonElement a, string kind, Dictionary<string, string> names)
    {
        // When principal is missing or not an object, it stays a default JsonElement, and every
        // principal-derived field below takes its fallback.
        var principal = a.TryGetProperty("principal", out var p) && p.ValueKind == JsonValueKind.Object ? p : default;
        var roleId = Str(a, "roleDefinitionId") ?? string.Empty;
        // RoleName falls back to the raw roleDefinitionId. PrincipalType drops the
        // "#microsoft.graph." prefix, so "#microsoft.graph.user" becomes "user".
        return new EntraRoleAssignment(
            RoleTemplateId: roleId,
            RoleName: names.GetValueOrDefault(roleId, roleId),
            PrincipalId: Str(a, "principalId") ?? string.Empty,
            PrincipalType: principal.ValueKind == JsonValueKind.Object
                ? (Str(principal, "@odata.type") ?? "unknown").Replace("#microsoft.graph.", string.Empty, StringComparison.Ordinal)
                : "unknown",
            PrincipalDisplayName: principal.ValueKind == JsonValueKind.Object ? Str(principal, "displayName") : null,
            AssignmentKind: kind,
            IsOnPremisesSynced: principal.ValueKind == JsonValueKind.Object && (Bool(principal, "onPremisesSyncEnabled") ?? false),
            OnPremisesSecurityIdentifier: principal.ValueKind == JsonValueKind.Object ? Str(principal, "onPremisesSecurityIdentifier") : null);
    }

    /// Password and key credentials, reduced to their kind, label and validity window.
    private static List<EntraCredential> Credentials(JsonElement e)
    {
        var creds = new List<EntraCredential>();
        // Secrets are listed before certificates, and a property that is missing or not an array
        // adds nothing.
        foreach (var (prop, kind) in new[] { ("passwordCredentials", "secret"), ("keyCredentials", "certificate") })
            if (e.TryGetProperty(prop, out var arr) && arr.ValueKind == JsonValueKind.Array)
                foreach (var c in arr.EnumerateArray())
                    creds.Add(new EntraCredential(kind, Str(c, "displayName"),
                        Date(c, "startDateTime"), Date(c, "endDateTime")));
        return creds;
    }

    /// Decodes the payload of a Graph access token and returns its `roles` claim — the app permissions the token was issued for. No validation: the daemon decodes its own token to know what it may read.
    public static IReadOnlyList<string> RolesFromToken(string accessToken)
    {
        ArgumentNullException.ThrowIfNull(accessToken);

        // A token with fewer than two dot-separated segments has no payload to read.
        var parts = accessToken.Split('.');
        if (parts.Length < 2)
            return [];

        // Converts base64url to standard base64 and pads it to a multiple of four. A 10-character
        // payload gets (4 - 10 % 4) % 4 = 2 '=' characters, and a 12-character one gets none.
        var payload = parts[1].Replace('-', '+').Replace('_', '/');
        payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');

        try
        {
            using var doc = JsonDocument.Parse(Convert.FromBase64String(payload));
            var root = doc.RootElement;
            // No roles claim, or one that is not an array, gives an empty list.
            if (!root.TryGetProperty("roles", out var roles) || roles.ValueKind != JsonValueKind.Array)
                return [];

            var result = new List<string>();
            // Null and empty entries are dropped.
            result.AddRange(roles.EnumerateArray().Select(r => r.GetString() ?? string.Empty).Where(r => r.Length > 0));
            return result;
        }
        catch (Exception ex) when (ex is FormatException or JsonException)
        {
            // A payload that is not valid base64 or not valid JSON gives an empty list instead of
            // an exception.
            return [];
        }
    }

    /// <summary>
    /// Returns null when e is not an object, the property is missing, or its value is not a JSON
    /// string, so a numeric value reads as null.
    /// </summary>
    private static string? Str(JsonElement e, string name) =>
        e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String
            ? v.GetString()
            : null;

    /// <summary>
    /// Only the literals true and false count; the string "true" or a JSON null gives null, which
    /// callers replace with their own defaults.
    /// </summary>
    private static bool? Bool(JsonElement e, string name) =>
        e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out var v)
            ? (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False ? v.GetBoolean() : null)
            : null;

    /// <summary>
    /// A timestamp with no offset is read as UTC, and an unparseable or non-string value gives
    /// null.
    /// </summary>
    private static DateTimeOffset? Date(JsonElement e, string name) =>
        Str(e, name) is { } s && DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture,
            DateTimeStyles.AssumeUniversal, out var d)
            ? d
            : null;
}
