using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Flex.Audit.Abstraction;

/// <summary>
/// Records the request and response of an audited call into the scope's IFlexAudit.
/// </summary>
public interface IFlexAuditInvoker
{
    void Apply(IFlexAuditSettings settings);

    void StoreRequest(AuditConnection connection, HttpContext context, IDictionary<string, object?> arguments
        , AuditDetailDescription[]? restrictedDetails);

    void StoreResponse(AuditConnection connection, HttpContext context, IActionResult? result
        , AuditDetailDescription[]? restrictedDetails);

    void Finished();
    Task SaveChangesAsync();
}
