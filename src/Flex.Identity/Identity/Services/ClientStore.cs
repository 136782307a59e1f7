/*
 * Resolves OAuth client definitions for IdentityServer. Clients defined in configuration are
 * returned first. Otherwise the client is looked up in the database, checked against the product
 * license, and fully loaded before being mapped to the model. A database client is returned only
 * when the license flag named Flex is true, or when its client id appears among the license's
 * integrations that have a FlexV2 value. Child collections are loaded by separate queries after
 * the license check, so a rejected client costs only one query.
 */
using Flex.Common.Services.Abstractions;
using IdentityServer4.EntityFramework.Interfaces;
using IdentityServer4.EntityFramework.Mappers;
using IdentityServer4.Models;
using IdentityServer4.Stores;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;
using Gurock.SmartInspect;
using Flex.Identity.Helpers;
using Flex.Common.License;
using Microsoft.Extensions.Configuration;


namespace Flex.Identity.Services;

// Inside the namespace, so that it comes before the namespace Flex.Client of the library.
using Client = IdentityServer4.Models.Client;

public class ClientStore : IClientStore
{
    protected readonly IConfigurationDbContext Context;
    protected readonly ISession Logger;
    protected readonly IConfiguration _configuration;
    protected readonly ILicenseService _licenseService;

    public ClientStore(IConfigurationDbContext context, ISession<ClientStore> logger, IConfiguration configuration, ILicenseService licenseService)
    {
        Context = context ?? throw new ArgumentNullException(nameof(context));
        Logger = logger;
        _configuration = configuration;
        _licenseService = licenseService;
    }

    /// <summary>
    /// Returns null when the id matches no configured or database client, or when the license
    /// rejects it. Configured clients skip the license check entirely.
    /// </summary>
    public virtual async Task<Client> FindClientByIdAsync(string clientId)
    {
        // Look for an internal client.
        var internalClient = Helpers.Config.GetClients(_configuration).FirstOrDefault(p => p.ClientId == clientId);
        if (internalClient != null)
        {
            Logger.LogDebug("{clientId} found internally", clientId);
            return internalClient;
        }

        var baseQuery = Context.Clients.Where(x => x.ClientId == clientId);

        // The matching rows are materialized first and then reduced with SingleOrDefault, which
        // throws if more than one row has the same ClientId.
        var client = (await baseQuery.ToArrayAsync())
            .SingleOrDefault(x => x.ClientId == clientId);

        if (client == null)
        {
            return null;
        }
        var license = _licenseService.GetLicense<DRARAVANFusion>();
        // A missing Flex entry and a value that is not true both count as unlicensed.
        var isFlexLicensed = license["Flex"]?.AsBool == true;
        Logger.LogBool(Level.Debug, "IsFlexLicensed", isFlexLicensed);

        if (!isFlexLicensed)
        {
            var thirdPartyIntegrations = license.Integrations
                .Where(p => !string.IsNullOrEmpty(p.FlexV2))
                .Select(p => p.Id);
            // The comparison is exact: the client id must equal the Id of an integration whose
            // FlexV2 value is non-empty.
            if (!thirdPartyIntegrations.Contains(clientId))
            {
                Logger.LogWarning("Flex API is not licensed and {clientId} is not a licensed third party integration", clientId);
                return null;
            }
        }

        // Each navigation collection is fetched by its own query over the same filter. The loaded
        // rows attach to the client entity tracked by the context, which fills its collections
        // before ToModel maps it.
        await baseQuery
            .Include(x => x.AllowedCorsOrigins)
            .SelectMany(c => c.AllowedCorsOrigins)
            .LoadAsync();

        await baseQuery
            .Include(x => x.AllowedGrantTypes)
            .SelectMany(c => c.AllowedGrantTypes)
            .LoadAsync();

        await baseQuery
            .Include(x => x.AllowedScopes)
            .SelectMany(c => c.AllowedScopes)
            .LoadAsync();

        await baseQuery
            .Include(x => x.Claims)
            .SelectMany(c => c.Claims)
            .LoadAsync();

        await baseQuery
            .Include(x => x.ClientSecrets)
            .SelectMany(c => c.ClientSecrets)
            .LoadAsync();

        await baseQuery
            .Include(x => x.IdentityProviderRestrictions)
            .SelectMany(c => c.IdentityProviderRestrictions)
            .LoadAsync();

        await baseQuery
            .Include(x => x.PostLogoutRedirectUris)
            .SelectMany(c => c.PostLogoutRedirectUris)
            .LoadAsync();

        await baseQuery
            .Include(x => x.Properties)
            .SelectMany(c => c.Properties)
            .LoadAsync();

        await baseQuery
            .Include(x => x.RedirectUris)
            .SelectMany(c => c.RedirectUris)
            .LoadAsync();

        var model = client.ToModel();
        Logger.LogDebug("{clientId} found in database: {clientIdFound}", clientId, model != null);

        return model;
    }
}
