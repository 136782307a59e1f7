/*
 * Empty implementation of IClientServiceResources; it adds no members at all.
 */
using Flex.Identity.Services.Abstractions;

namespace Flex.Identity.Services;

public class ClientServiceResources : IClientServiceResources
{
}
