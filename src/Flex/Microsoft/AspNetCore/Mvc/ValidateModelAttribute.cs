using Flex.Common.JSend.Mvc.ActionResults;
using Flex.Common.Validation;

using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;

using System;

namespace Microsoft.AspNetCore.Mvc
{
    /// <summary>
    /// Attribute for verifying a user's request body by running attached validations and returning errors if any exist
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public class ValidateModelAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Runs just after PreprocessAttribute so any rule errors are already in model state.
        /// </summary>
        public ValidateModelAttribute() => Order = -2999;

        public override void OnActionExecuting(ActionExecutingContext context)
        {
            if (!context.ModelState.IsValid)
            {
                context.Result = new ValidationFailedResult(context.ModelState);
                return;
            }

            var stringLocalizer = context.HttpContext.RequestServices.GetService<IStringLocalizer>();

            // When validation succeeded, ValidateOnly replaces the action result
            // with the success reply.
            if (context.HttpContext.Request.Headers["ValidateOnly"].ToString().ToLower() == "true")
            {
                context.Result = new OkResult<string>(stringLocalizer["ValidationPassed"].ToString());
            }
        }
    }
}
