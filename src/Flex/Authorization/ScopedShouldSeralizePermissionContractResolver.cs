/*
 * Gets the operator rights from the current HTTP context at each check by resolving
 * IHttpContextAccessor from the provider. One resolver instance can therefore serve many requests,
 * each with its own rights.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Serialization;
using System;

namespace Flex.Authorization
{
    public class ScopedShouldSeralizePermissionContractResolver : BaseShouldSeralizePermissionContractResolver
    {
        public ScopedShouldSeralizePermissionContractResolver(IServiceProvider provider) : base(provider)
        {
        }

        protected override IOperatorRightsStore RetrieveOperatorRights() 
        {
            return Provider.GetService<IHttpContextAccessor>().GetOperatorRightsStore();
        }
    }
}
