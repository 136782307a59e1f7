/*
 * Supplies the ApiError returned when a caller tries setting an id.
 */
using Flex.Identity.ExceptionHandling;

namespace Flex.Identity.Services.Abstractions;

public interface IApiErrorResources
{
    ApiError CannotSetId();
}
