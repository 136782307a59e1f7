using System;
using System.Linq;
using DevExpress.Data.Filtering;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Flex.Reports.CustomFunctions
{
    /// <summary>
    /// FilterByTenantId(TenantId): whether the signed-in operator sees rows of the tenant, as
    /// FlexV2_TenantVisible answers in the database: always while tenants are off, otherwise only the
    /// tenants of the operator's profile. Outside a request nothing is visible.
    /// </summary>
    public class FilterByTenantIdFunction : ICustomFunctionOperator
    {
        public string Name => "FilterByTenantId";

        public object Evaluate(params object[] operands)
        {
            var filtering = new HttpContextAccessor().HttpContext?.RequestServices.GetService<IFiltering>();

            if (filtering == null)
            {
                return false;
            }

            if (!filtering.RetrieveOptions().TenantsEnabled)
            {
                return true;
            }

            return operands.Length > 0 && operands[0] != null && filtering.Tenants().Contains(Convert.ToInt32(operands[0]));
        }

        public Type ResultType(params Type[] operands) => typeof(bool);
    }
}
