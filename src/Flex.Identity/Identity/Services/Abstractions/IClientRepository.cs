/*
 * Marker interface for client storage; it declares no members at all.
 */
namespace Flex.Identity.Services.Abstractions;

public interface IClientRepository
{
}
