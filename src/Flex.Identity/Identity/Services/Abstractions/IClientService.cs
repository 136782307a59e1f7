/*
 * Marker interface for the client service; it declares no members.
 */
namespace Flex.Identity.Services.Abstractions;

public interface IClientService
{
}
