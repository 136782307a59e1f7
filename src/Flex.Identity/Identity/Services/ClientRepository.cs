using Flex.Identity.Services.Abstractions;
using Microsoft.EntityFrameworkCore;

namespace Flex.Identity.Services;

/// <summary>
/// The admin services' access to the clients of the configuration store.
/// </summary>
public class ClientRepository<TDbContext> : IClientRepository where TDbContext : DbContext, IAdminConfigurationDbContext
{
    protected readonly TDbContext DbContext;

    public ClientRepository(TDbContext dbContext)
    {
        DbContext = dbContext;
    }
}
