using IdentityServer4.EntityFramework.Interfaces;

namespace Flex.Identity.Services.Abstractions;

/// <summary>
/// The configuration store as the admin services read it.
/// </summary>
public interface IAdminConfigurationDbContext : IConfigurationDbContext
{
}
