/*
 * Resolves IOperatorRightsStore from the current request's service provider, so the store is
 * request-scoped and an active HttpContext is needed.
 */
using Flex.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

namespace Microsoft.AspNetCore.Http
{
	public static class IHttpContextAccessorExtension
	{
		public static IOperatorRightsStore GetOperatorRightsStore(this IHttpContextAccessor self)
		{
			return self.HttpContext.RequestServices.GetService<IOperatorRightsStore>();
		}

		public static string GetOperatorProfile(this IHttpContextAccessor self)
		{
			return string.Empty;
		}
	}
}
