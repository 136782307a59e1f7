// Stand-in for IdentityServer4.EntityFramework 4.x (not served): the configuration store of clients on EF Core.
using IdentityServer4.EntityFramework.Entities;
using IdentityServer4.EntityFramework.Interfaces;
using IdentityServer4.EntityFramework.Options;
using Microsoft.EntityFrameworkCore;

namespace IdentityServer4.EntityFramework.Options
{
    public class TableConfiguration
    {
        public TableConfiguration(string name, string schema = null)
        {
            Name = name;
            Schema = schema;
        }

        public string Name { get; set; }
        public string Schema { get; set; }
    }

    public class ConfigurationStoreOptions
    {
        public string DefaultSchema { get; set; }
        public Action<DbContextOptionsBuilder> ConfigureDbContext { get; set; }

        public TableConfiguration Client { get; set; } = new TableConfiguration("Clients");
        public TableConfiguration ClientGrantType { get; set; } = new TableConfiguration("ClientGrantTypes");
        public TableConfiguration ClientRedirectUri { get; set; } = new TableConfiguration("ClientRedirectUris");
        public TableConfiguration ClientPostLogoutRedirectUri { get; set; } = new TableConfiguration("ClientPostLogoutRedirectUris");
        public TableConfiguration ClientScopes { get; set; } = new TableConfiguration("ClientScopes");
        public TableConfiguration ClientSecret { get; set; } = new TableConfiguration("ClientSecrets");
        public TableConfiguration ClientClaim { get; set; } = new TableConfiguration("ClientClaims");
        public TableConfiguration ClientIdPRestriction { get; set; } = new TableConfiguration("ClientIdPRestrictions");
        public TableConfiguration ClientCorsOrigin { get; set; } = new TableConfiguration("ClientCorsOrigins");
        public TableConfiguration ClientProperty { get; set; } = new TableConfiguration("ClientProperties");
    }
}

namespace IdentityServer4.EntityFramework.Entities
{
    /// <summary>
    /// This stub entity holds only some of the library's client columns. The library's client
    /// entity also has fields such as ProtocolType, Description, ClientUri, LogoUri and consent and
    /// token settings, which are neither stored nor mapped here.
    /// </summary>
    public class Client
    {
        public int Id { get; set; }
        public bool Enabled { get; set; }
        public string ClientId { get; set; }
        public string ClientName { get; set; }
        public bool RequireClientSecret { get; set; }
        public bool RequirePkce { get; set; }
        public bool AllowPlainTextPkce { get; set; }
        public bool AllowOfflineAccess { get; set; }
        public bool AlwaysIncludeUserClaimsInIdToken { get; set; }
        public bool AlwaysSendClientClaims { get; set; }
        public string ClientClaimsPrefix { get; set; }
        public int IdentityTokenLifetime { get; set; }
        public int AccessTokenLifetime { get; set; }
        public int AuthorizationCodeLifetime { get; set; }
        public List<ClientSecret> ClientSecrets { get; set; }
        public List<ClientGrantType> AllowedGrantTypes { get; set; }
        public List<ClientRedirectUri> RedirectUris { get; set; }
        public List<ClientPostLogoutRedirectUri> PostLogoutRedirectUris { get; set; }
        public List<ClientScope> AllowedScopes { get; set; }
        public List<ClientIdPRestriction> IdentityProviderRestrictions { get; set; }
        public List<ClientClaim> Claims { get; set; }
        public List<ClientCorsOrigin> AllowedCorsOrigins { get; set; }
        public List<ClientProperty> Properties { get; set; }
    }

    public abstract class ClientChild
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public Client Client { get; set; }
    }

    public class ClientGrantType : ClientChild { public string GrantType { get; set; } }
    public class ClientRedirectUri : ClientChild { public string RedirectUri { get; set; } }
    public class ClientPostLogoutRedirectUri : ClientChild { public string PostLogoutRedirectUri { get; set; } }
    public class ClientScope : ClientChild { public string Scope { get; set; } }
    public class ClientIdPRestriction : ClientChild { public string Provider { get; set; } }
    public class ClientCorsOrigin : ClientChild { public string Origin { get; set; } }

    public class ClientClaim : ClientChild
    {
        public string Type { get; set; }
        public string Value { get; set; }
    }

    public class ClientProperty : ClientChild
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class ClientSecret : ClientChild
    {
        public string Description { get; set; }
        public string Value { get; set; }
        public DateTime? Expiration { get; set; }
        public string Type { get; set; }
        public DateTime Created { get; set; }
    }
}

namespace IdentityServer4.EntityFramework.Interfaces
{
    /// <summary>
    /// The library's IConfigurationDbContext also declares sets for identity resources, API
    /// resources and API scopes, plus SaveChanges and SaveChangesAsync; this stub declares only the
    /// client and CORS origin sets.
    /// </summary>
    public interface IConfigurationDbContext : IDisposable
    {
        DbSet<Client> Clients { get; set; }
        DbSet<ClientCorsOrigin> ClientCorsOrigins { get; set; }
    }
}

namespace IdentityServer4.EntityFramework.DbContexts
{
    /// <summary>The clients and their child rows, in the tables that the store options name.</summary>
    public class ConfigurationDbContext<TContext> : DbContext, IConfigurationDbContext where TContext : DbContext, IConfigurationDbContext
    {
        private readonly ConfigurationStoreOptions _storeOptions;

        public ConfigurationDbContext(DbContextOptions<TContext> options, ConfigurationStoreOptions storeOptions) : base(options)
        {
            _storeOptions = storeOptions ?? throw new ArgumentNullException(nameof(storeOptions));
        }

        public DbSet<Client> Clients { get; set; }
        public DbSet<ClientCorsOrigin> ClientCorsOrigins { get; set; }

        /// <summary>
        /// Only table names, schemas, keys and the client-to-child relationships are configured
        /// here. The library's client model also sets maximum column lengths, marks required
        /// columns and puts a unique index on ClientId, none of which this model has.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            var options = _storeOptions;
            modelBuilder.Entity<Client>(client =>
            {
                client.ToTable(options.Client.Name, options.Client.Schema ?? options.DefaultSchema);
                client.HasKey(x => x.Id);
                client.HasMany(x => x.ClientSecrets).WithOne(x => x.Client).HasForeignKey(x => x.ClientId);
                client.HasMany(x => x.AllowedGrantTypes).WithOne(x => x.Client).HasForeignKey(x => x.ClientId);
                client.HasMany(x => x.RedirectUris).WithOne(x => x.Client).HasForeignKey(x => x.ClientId);
                client.HasMany(x => x.PostLogoutRedirectUris).WithOne(x => x.Client).HasForeignKey(x => x.ClientId);
                client.HasMany(x => x.AllowedScopes).WithOne(x => x.Client).HasForeignKey(x => x.ClientId);
                client.HasMany(x => x.IdentityProviderRestrictions).WithOne(x => x.Client).HasForeignKey(x => x.ClientId);
                client.HasMany(x => x.Claims).WithOne(x => x.Client).HasForeignKey(x => x.ClientId);
                client.HasMany(x => x.AllowedCorsOrigins).WithOne(x => x.Client).HasForeignKey(x => x.ClientId);
                client.HasMany(x => x.Properties).WithOne(x => x.Client).HasForeignKey(x => x.ClientId);
            });
            Table<ClientSecret>(modelBuilder, options.ClientSecret);
            Table<ClientGrantType>(modelBuilder, options.ClientGrantType);
            Table<ClientRedirectUri>(modelBuilder, options.ClientRedirectUri);
            Table<ClientPostLogoutRedirectUri>(modelBuilder, options.ClientPostLogoutRedirectUri);
            Table<ClientScope>(modelBuilder, options.ClientScopes);
            Table<ClientIdPRestriction>(modelBuilder, options.ClientIdPRestriction);
            Table<ClientClaim>(modelBuilder, options.ClientClaim);
            Table<ClientCorsOrigin>(modelBuilder, options.ClientCorsOrigin);
            Table<ClientProperty>(modelBuilder, options.ClientProperty);

            base.OnModelCreating(modelBuilder);

            void Table<T>(ModelBuilder builder, TableConfiguration table) where T : ClientChild =>
                builder.Entity<T>().ToTable(table.Name, table.Schema ?? options.DefaultSchema).HasKey(x => x.Id);
        }
    }
}

namespace IdentityServer4.EntityFramework.Mappers
{
    public static class ClientMappers
    {
        /// <summary>
        /// This stub maps by hand and copies only the fields listed below. The library maps through
        /// its AutoMapper client profile and fills every matching model property.
        /// </summary>
        public static Models.Client ToModel(this Client entity)
        {
            if (entity == null) return null;

            var model = new Models.Client
            {
                Enabled = entity.Enabled,
                ClientId = entity.ClientId,
                ClientName = entity.ClientName,
                RequireClientSecret = entity.RequireClientSecret,
                RequirePkce = entity.RequirePkce,
                AllowPlainTextPkce = entity.AllowPlainTextPkce,
                AllowOfflineAccess = entity.AllowOfflineAccess,
                AlwaysIncludeUserClaimsInIdToken = entity.AlwaysIncludeUserClaimsInIdToken,
                AlwaysSendClientClaims = entity.AlwaysSendClientClaims,
                ClientClaimsPrefix = entity.ClientClaimsPrefix,
                IdentityTokenLifetime = entity.IdentityTokenLifetime,
                AccessTokenLifetime = entity.AccessTokenLifetime,
                AuthorizationCodeLifetime = entity.AuthorizationCodeLifetime,
                ClientSecrets = (entity.ClientSecrets ?? new()).Select(p => new Models.Secret { Description = p.Description, Value = p.Value, Expiration = p.Expiration, Type = p.Type }).ToList(),
                AllowedGrantTypes = (entity.AllowedGrantTypes ?? new()).Select(p => p.GrantType).ToHashSet(),
                RedirectUris = (entity.RedirectUris ?? new()).Select(p => p.RedirectUri).ToHashSet(),
                PostLogoutRedirectUris = (entity.PostLogoutRedirectUris ?? new()).Select(p => p.PostLogoutRedirectUri).ToHashSet(),
                AllowedScopes = (entity.AllowedScopes ?? new()).Select(p => p.Scope).ToHashSet(),
                IdentityProviderRestrictions = (entity.IdentityProviderRestrictions ?? new()).Select(p => p.Provider).ToHashSet(),
                Claims = (entity.Claims ?? new()).Select(p => new Models.ClientClaim(p.Type, p.Value)).ToList(),
                AllowedCorsOrigins = (entity.AllowedCorsOrigins ?? new()).Select(p => p.Origin).ToHashSet(),
                Properties = (entity.Properties ?? new()).ToDictionary(p => p.Key, p => p.Value)
            };
            return model;
        }
    }
}
