namespace Argus.Core.Snapshots;

/// <summary>
/// The Entra tenant picture written by adx-entra. A null list means "could not be read"
/// (permission missing or endpoint unavailable), never "none".
/// </summary>
public sealed class EntraInfo
{
    public string TenantId { get; init; } = string.Empty;
    /// <summary>How the data was read, e.g. "app-only".</summary>
    public string Mode { get; init; } = string.Empty;
    public IReadOnlyList<string> GrantedPermissions { get; init; } = [];
    public bool? AgentIdPresent { get; init; }
    /// <summary>Sponsor state per agent identity id.</summary>
    public IReadOnlyDictionary<string, string>? SponsorStates { get; init; }
    public IReadOnlyList<EntraRoleAssignment>? RoleAssignments { get; init; }
    public IReadOnlyList<EntraServicePrincipal>? ServicePrincipals { get; init; }
    public IReadOnlyList<EntraApplication>? Applications { get; init; }
    public IReadOnlyList<EntraOAuthGrant>? OAuthGrants { get; init; }
    public EntraConsentPolicy? ConsentPolicy { get; init; }
    public IReadOnlyList<EntraAgentIdentity>? AgentIdentities { get; init; }
    public IReadOnlyList<EntraAgentUser>? AgentUsers { get; init; }
    /// <summary>Directory-sync hardening settings by name.</summary>
    public IReadOnlyDictionary<string, string>? SyncHardening { get; init; }
    /// <summary>Sign-ins over legacy client apps in the last 30 days.</summary>
    public int? LegacyAuthSignIns { get; init; }
    public bool? SeamlessSsoEnabled { get; init; }
}

/// <summary>An active or eligible directory-role assignment.</summary>
public sealed record EntraRoleAssignment(
    string RoleTemplateId,
    string RoleName,
    string PrincipalId,
    string PrincipalType,
    string? PrincipalDisplayName,
    string AssignmentKind,
    bool IsOnPremisesSynced,
    string? OnPremisesSecurityIdentifier);

/// <summary>An application permission (app role) granted on a resource app.</summary>
public sealed record EntraAppRoleGrant(string ResourceAppId, string Permission);

/// <summary>Password (secret) or key (certificate) credential, reduced to kind, label and validity window.</summary>
public sealed record EntraCredential(string Kind, string? DisplayName, DateTimeOffset? Start, DateTimeOffset? End);

public sealed record EntraServicePrincipal(
    string Id,
    string AppId,
    string? DisplayName,
    string ServicePrincipalType,
    bool AccountEnabled,
    bool? PublisherVerified,
    int OwnerCount,
    IReadOnlyList<EntraCredential> Credentials,
    IReadOnlyList<EntraAppRoleGrant> AppRoleGrants,
    bool IsAgentIdentity);

public sealed record EntraFederatedCredential(string Name, string Issuer, string Subject, IReadOnlyList<string> Audiences);

public sealed record EntraApplication(
    string ObjectId,
    string AppId,
    string? DisplayName,
    int OwnerCount,
    IReadOnlyList<EntraCredential> Credentials,
    IReadOnlyList<EntraFederatedCredential> FederatedCredentials);

/// <summary>A delegated-permission consent: which client got which scopes, for whom.</summary>
public sealed record EntraOAuthGrant(
    string ClientId,
    string? DisplayName,
    string ConsentType,
    IReadOnlyList<string> Scopes,
    bool? PublisherVerified);

public sealed record EntraConsentPolicy(bool AllowUserConsentRisky, bool AllowUserConsentForRiskyApps, IReadOnlyList<string> AssignedPolicies);

public sealed record EntraAgentIdentity(
    string Id,
    string? DisplayName,
    string PrincipalType,
    string? BlueprintId,
    IReadOnlyList<string> OwnerIds,
    bool AccountEnabled,
    IReadOnlyList<string> AppRoles,
    IReadOnlyList<EntraAppRoleGrant> OAuth2Grants);

public sealed record EntraAgentUser(string Id, string? DisplayName, string? IdentityParentId, bool AccountEnabled);
