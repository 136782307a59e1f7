/*
 * Exposes IdentityServer4's configuration store through EF Core and adds DbSets for the client
 * child entities, so grant types, scopes, secrets, redirect URIs, IdP restrictions, claims and
 * properties can be queried directly. It also implements IAdminConfigurationDbContext so admin
 * services can use it.
 */
using IdentityServer4.EntityFramework.DbContexts;
using IdentityServer4.EntityFramework.Entities;
using IdentityServer4.EntityFramework.Options;
using Microsoft.EntityFrameworkCore;
using Flex.Identity.Services.Abstractions;

namespace Flex.EntityFrameworkCore
{
	public class IdentityServerConfigurationDbContext : ConfigurationDbContext<IdentityServerConfigurationDbContext>, IAdminConfigurationDbContext
	{
		/// <summary>
		/// Both arguments go straight to the base context, and storeOptions supplies its table and
		/// schema settings.
		/// </summary>
		public IdentityServerConfigurationDbContext(DbContextOptions<IdentityServerConfigurationDbContext> options, ConfigurationStoreOptions storeOptions)
			: base(options, storeOptions)
		{
		}

		public DbSet<ClientGrantType> ClientGrantTypes { get; set; }
		public DbSet<ClientScope> ClientScopes { get; set; }
		public DbSet<ClientSecret> ClientSecrets { get; set; }
		public DbSet<ClientPostLogoutRedirectUri> ClientPostLogoutRedirectUris { get; set; }
		public DbSet<ClientIdPRestriction> ClientIdPRestrictions { get; set; }
		public DbSet<ClientRedirectUri> ClientRedirectUris { get; set; }
		public DbSet<ClientClaim> ClientClaims { get; set; }
		public DbSet<ClientProperty> ClientProperties { get; set; }
	}
}
