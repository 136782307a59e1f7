/*
 * An MVC exception filter that logs the exception to the SmartInspect session. It leaves
 * ExceptionHandled unset, so normal exception handling continues afterwards.
 */
using Gurock.SmartInspect;

using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Flex.Reports
{
    public class CustomExceptionFilter : IExceptionFilter
    {
        private readonly IWebHostEnvironment _environment;
        private readonly ISession<CustomExceptionFilter> _logger;

        public CustomExceptionFilter(IWebHostEnvironment hostingEnvironment, ISession<CustomExceptionFilter> logger)
        {
            _environment = hostingEnvironment;
            _logger = logger;
        }

        public void OnException(ExceptionContext context)
        {
            _logger.LogException(context.Exception);
        }
    }
}
