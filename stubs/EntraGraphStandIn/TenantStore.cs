// Stand-in for the Entra ID / Microsoft Graph tenant data: entity sets read from a JSON file.
using System.Globalization;
using System.Text.Json.Nodes;

namespace EntraGraphStandIn;

/// <summary>
/// The tenant file: "tenantId", optional "pageSize", and Graph entity sets by name
/// (users, servicePrincipals, applications, roleDefinitions, roleAssignments,
/// roleEligibilitySchedules, appRoleAssignments, oauth2PermissionGrants, signIns) plus the
/// authorizationPolicy object. Application password credentials may carry "secretText", which
/// the token endpoint checks and Graph answers never show.
/// </summary>
public sealed class TenantStore
{
    public const string GraphAppId = "00000003-0000-0000-c000-000000000000";
    private readonly JsonObject root;

    private TenantStore(JsonObject root) => this.root = root;

    public string TenantId => (string?)root["tenantId"] ?? throw new InvalidDataException("The tenant file has no tenantId.");

    public int PageSize => (int?)root["pageSize"] ?? 100;

    public static TenantStore Load(string path) =>
        new(JsonNode.Parse(File.ReadAllText(path)) as JsonObject ?? throw new InvalidDataException("The tenant file is not a JSON object."));

    public IEnumerable<JsonObject> Set(string name) => (root[name] as JsonArray ?? []).OfType<JsonObject>();

    public JsonObject? Single(string name) => root[name] as JsonObject;

    public JsonObject? ById(string set, string id) => Set(set).FirstOrDefault(o => (string?)o["id"] == id);

    /// <summary>A directory object of any kind (user, group, service principal, application) by id.</summary>
    public JsonObject? DirectoryObject(string id) =>
        new[] { "users", "groups", "servicePrincipals", "applications" }.Select(s => ById(s, id)).FirstOrDefault(o => o is not null);

    public JsonObject? ServicePrincipalByAppId(string appId) =>
        Set("servicePrincipals").FirstOrDefault(o => string.Equals((string?)o["appId"], appId, StringComparison.OrdinalIgnoreCase));

    /// <summary>True when the application holds a password credential with this secret that is valid now.</summary>
    public bool SecretMatches(string clientId, string secret, DateTimeOffset now)
    {
        var app = Set("applications").FirstOrDefault(a => string.Equals((string?)a["appId"], clientId, StringComparison.OrdinalIgnoreCase));
        return app?["passwordCredentials"] is JsonArray creds && creds.OfType<JsonObject>().Any(c =>
            (string?)c["secretText"] is { Length: > 0 } text
            && System.Security.Cryptography.CryptographicOperations.FixedTimeEquals(
                System.Text.Encoding.UTF8.GetBytes(text), System.Text.Encoding.UTF8.GetBytes(secret))
            && Within(c, now));
    }

    /// <summary>The Graph application permissions assigned to the client's service principal (app role values).</summary>
    public List<string> GraphRolesOf(string clientId)
    {
        var client = ServicePrincipalByAppId(clientId);
        var graph = ServicePrincipalByAppId(GraphAppId);
        if (client is null || graph is null)
            return [];
        var roleValues = (graph["appRoles"] as JsonArray ?? []).OfType<JsonObject>()
            .ToDictionary(r => (string?)r["id"] ?? string.Empty, r => (string?)r["value"] ?? string.Empty, StringComparer.OrdinalIgnoreCase);
        return Set("appRoleAssignments")
            .Where(a => (string?)a["principalId"] == (string?)client["id"] && (string?)a["resourceId"] == (string?)graph["id"])
            .Select(a => roleValues.GetValueOrDefault((string?)a["appRoleId"] ?? string.Empty))
            .OfType<string>().Where(v => v.Length > 0).Distinct().ToList();
    }

    private static bool Within(JsonObject credential, DateTimeOffset now)
    {
        static DateTimeOffset? At(JsonNode? n) =>
            (string?)n is { } s && DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var d) ? d : null;
        return (At(credential["startDateTime"]) ?? DateTimeOffset.MinValue) <= now && now <= (At(credential["endDateTime"]) ?? DateTimeOffset.MaxValue);
    }
}
