/*
 * Supplies the API error for an ID given when creating a new entity, with the method's own name as
 * the error code.
 */
using Flex.Identity.ExceptionHandling;
using Flex.Identity.Services.Abstractions;

namespace Flex.Identity.Services
{
    public class ApiErrorResources : IApiErrorResources
    {
        public virtual ApiError CannotSetId()
        {
            return new ApiError
            {
                Code = nameof(CannotSetId),
                Description = "Cannot set ID when creating a new entity"
            };
        }
    }
}
