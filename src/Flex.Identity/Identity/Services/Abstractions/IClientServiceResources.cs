/*
 * Marker interface for client service texts; it declares no members.
 */
namespace Flex.Identity.Services.Abstractions;

public interface IClientServiceResources
{
}
