// Stand-in for IdentityServer4 4.x (not served): the models that the host's stores and services fill and read.
using System.Security.Claims;
using IdentityServer4.Validation;

namespace IdentityServer4
{
    public static class IdentityServerConstants
    {
        public const string DefaultCookieAuthenticationScheme = "idsrv";
        public const string ExternalCookieAuthenticationScheme = "idsrv.external";

        public static class StandardScopes
        {
            public const string OpenId = "openid";
            public const string Profile = "profile";
            public const string Email = "email";
            public const string OfflineAccess = "offline_access";
        }

        public static class ProfileDataCallers
        {
            public const string UserInfoEndpoint = "UserInfoEndpoint";
            public const string ClaimsProviderIdentityToken = "ClaimsProviderIdentityToken";
            public const string ClaimsProviderAccessToken = "ClaimsProviderAccessToken";
        }
    }
}

namespace IdentityServer4.Models
{
    public class Secret
    {
        public string Description { get; set; }
        /// <summary>The SHA-256 (or SHA-512) of the secret, Base64, as the secret validator compares it.</summary>
        public string Value { get; set; }
        public DateTime? Expiration { get; set; }
        public string Type { get; set; } = "SharedSecret";
    }

    public class ClientClaim
    {
        public ClientClaim() { }
        public ClientClaim(string type, string value, string valueType = ClaimValueTypes.String)
        {
            Type = type;
            Value = value;
            ValueType = valueType;
        }

        public string Type { get; set; }
        public string Value { get; set; }
        public string ValueType { get; set; } = ClaimValueTypes.String;
    }

    /// <summary>
    /// This stub model holds only some of the library's client properties, though the defaults
    /// shown match the library's. Settings such as ProtocolType, consent, refresh token and
    /// front-channel logout options do not exist here.
    /// </summary>
    public class Client
    {
        public bool Enabled { get; set; } = true;
        public string ClientId { get; set; }
        public string ClientName { get; set; }
        public bool RequireClientSecret { get; set; } = true;
        public ICollection<Secret> ClientSecrets { get; set; } = new List<Secret>();
        public ICollection<string> AllowedGrantTypes { get; set; } = new HashSet<string>();
        public ICollection<string> AllowedScopes { get; set; } = new HashSet<string>();
        public ICollection<string> RedirectUris { get; set; } = new HashSet<string>();
        public ICollection<string> PostLogoutRedirectUris { get; set; } = new HashSet<string>();
        public ICollection<string> AllowedCorsOrigins { get; set; } = new HashSet<string>();
        public ICollection<string> IdentityProviderRestrictions { get; set; } = new HashSet<string>();
        public IDictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
        public ICollection<ClientClaim> Claims { get; set; } = new List<ClientClaim>();
        public bool RequirePkce { get; set; } = true;
        public bool AllowPlainTextPkce { get; set; }
        public bool AllowOfflineAccess { get; set; }
        public bool AlwaysIncludeUserClaimsInIdToken { get; set; }
        public bool AlwaysSendClientClaims { get; set; }
        public string ClientClaimsPrefix { get; set; } = "client_";
        public int AccessTokenLifetime { get; set; } = 3600;
        public int IdentityTokenLifetime { get; set; } = 300;
        public int AuthorizationCodeLifetime { get; set; } = 300;
    }

    public abstract class Resource
    {
        public bool Enabled { get; set; } = true;
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public ICollection<string> UserClaims { get; set; } = new HashSet<string>();
    }

    public class IdentityResource : Resource
    {
        public IdentityResource() { }
        /// <summary>
        /// The library's constructor throws ArgumentNullException for a missing name and
        /// ArgumentException for an empty claim list. This stub accepts both and throws only when
        /// userClaims is null, as the loop reads it.
        /// </summary>
        public IdentityResource(string name, IEnumerable<string> userClaims)
        {
            Name = name;
            DisplayName = name;
            foreach (var type in userClaims) UserClaims.Add(type);
        }
    }

    /// <summary>The standard identity resources of OpenID Connect.</summary>
    public static class IdentityResources
    {
        public class OpenId : IdentityResource
        {
            /// <summary>
            /// The library's standard resources set a descriptive DisplayName rather than the name,
            /// and OpenId is marked Required. This stub's resources carry neither.
            /// </summary>
            public OpenId() : base("openid", new[] { "sub" }) { }
        }

        public class Profile : IdentityResource
        {
            public Profile() : base("profile", new[] { "name", "family_name", "given_name", "middle_name", "nickname",
                "preferred_username", "profile", "picture", "website", "gender", "birthdate", "zoneinfo", "locale", "updated_at" }) { }
        }

        public class Email : IdentityResource
        {
            public Email() : base("email", new[] { "email", "email_verified" }) { }
        }
    }

    public class ApiScope : Resource
    {
        public ApiScope() { }
        public ApiScope(string name, string displayName = null)
        {
            Name = name;
            DisplayName = displayName ?? name;
        }
    }

    public class ApiResource : Resource
    {
        public ApiResource() { }
        public ApiResource(string name, string displayName = null)
        {
            Name = name;
            DisplayName = displayName ?? name;
        }

        /// <summary>The scopes that, when requested, put this resource in the token's audience.</summary>
        public ICollection<string> Scopes { get; set; } = new HashSet<string>();
    }

    public class Resources
    {
        public Resources() { }
        public Resources(IEnumerable<IdentityResource> identityResources, IEnumerable<ApiResource> apiResources, IEnumerable<ApiScope> apiScopes)
        {
            IdentityResources = identityResources.ToHashSet();
            ApiResources = apiResources.ToHashSet();
            ApiScopes = apiScopes.ToHashSet();
        }

        public bool OfflineAccess { get; set; }
        public ICollection<IdentityResource> IdentityResources { get; set; } = new HashSet<IdentityResource>();
        public ICollection<ApiResource> ApiResources { get; set; } = new HashSet<ApiResource>();
        public ICollection<ApiScope> ApiScopes { get; set; } = new HashSet<ApiScope>();
    }

    public enum TokenRequestErrors
    {
        InvalidRequest,
        InvalidClient,
        InvalidGrant,
        UnauthorizedClient,
        UnsupportedGrantType,
        InvalidScope
    }

    /// <summary>What the profile service is asked for: the claims of the subject that the caller wants.</summary>
    public class ProfileDataRequestContext
    {
        public ProfileDataRequestContext() { }
        /// <summary>
        /// The library's constructor throws ArgumentNullException for a null subject, client or
        /// caller. This stub stores whatever it is given.
        /// </summary>
        public ProfileDataRequestContext(ClaimsPrincipal subject, Client client, string caller, IEnumerable<string> requestedClaimTypes)
        {
            Subject = subject;
            Client = client;
            Caller = caller;
            RequestedClaimTypes = requestedClaimTypes ?? Enumerable.Empty<string>();
        }

        public ClaimsPrincipal Subject { get; set; }
        public Client Client { get; set; }
        public string Caller { get; set; }
        public IEnumerable<string> RequestedClaimTypes { get; set; }
        public ResourceValidationResult RequestedResources { get; set; }
        public ValidatedRequest ValidatedRequest { get; set; }
        public List<Claim> IssuedClaims { get; set; } = new List<Claim>();
    }

    public class IsActiveContext
    {
        /// <summary>
        /// Unlike the library, this stub does no null checks on subject, client or caller.
        /// </summary>
        public IsActiveContext(ClaimsPrincipal subject, Client client, string caller)
        {
            Subject = subject;
            Client = client;
            Caller = caller;
        }

        public ClaimsPrincipal Subject { get; set; }
        public Client Client { get; set; }
        public string Caller { get; set; }
        public bool IsActive { get; set; } = true;
    }
}
