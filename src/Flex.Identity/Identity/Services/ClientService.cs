/*
 * Keeps the injected client repository and resources in protected fields that derived classes can
 * reach; it adds no operations of its own.
 */
using Flex.Identity.Services.Abstractions;

namespace Flex.Identity.Services;

public class ClientService : IClientService
{
    protected readonly IClientRepository ClientRepository;
    protected readonly IClientServiceResources ClientServiceResources;

    public ClientService(IClientRepository clientRepository, IClientServiceResources clientServiceResources)
    {
        ClientRepository = clientRepository;
        ClientServiceResources = clientServiceResources;
    }
}
