using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flex.Audit.Abstraction;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;

namespace Flex.Audit;

/// <summary>
/// Fills the scope's IFlexAudit from an audited call: the action's settings, then its request and
/// its response as details. A GET under ForceHttpGetMinimalAudit records only the connection,
/// method, path and status code.
/// </summary>
public class FlexAuditInvoker : IFlexAuditInvoker
{
    private readonly IFlexAudit _audit;

    public FlexAuditInvoker(IFlexAudit audit)
    {
        _audit = audit;
    }

    public void Apply(IFlexAuditSettings settings)
    {
        _audit.Area = settings.AuditArea;
        _audit.Action = settings.AuditAction;
        _audit.ForceHttpGetMinimalAudit = settings.ForceHttpGetMinimalAudit;
        _audit.SaveAuditFieldOnDeletes = settings.SaveAuditFieldsOnDeletes;

        // The attribute names pair types such as AuditTypePair<Personnel, Cardholder>; each one
        // becomes an instance in the audit's TypeMaps.
        foreach (var type in settings.TypeMaps.Where(typeof(IAuditTypePair).IsAssignableFrom))
        {
            _audit.TypeMaps.Add((IAuditTypePair)Activator.CreateInstance(type)!);
        }
    }

    public void StoreRequest(AuditConnection connection, HttpContext context, IDictionary<string, object?> arguments
        , AuditDetailDescription[]? restrictedDetails)
    {
        var request = context.Request;
        Store(AuditDetailDescription.Connection, connection.ToString(), AuditPropertyTypeCode.String, restrictedDetails);
        Store(AuditDetailDescription.Method, request.Method, AuditPropertyTypeCode.String, restrictedDetails);
        Store(AuditDetailDescription.Path, request.Path.Value ?? string.Empty, AuditPropertyTypeCode.String, restrictedDetails);

        if (IsMinimal(request))
        {
            return;
        }

        if (request.QueryString.HasValue)
        {
            Store(AuditDetailDescription.Query, request.QueryString.Value, AuditPropertyTypeCode.String, restrictedDetails);
        }

        // Cancellation tokens are plumbing, not input.
        var values = arguments
            .Where(p => p.Value is not CancellationToken)
            .ToDictionary(p => p.Key, p => p.Value);

        if (values.Count > 0)
        {
            Store(AuditDetailDescription.Arguments, values, AuditPropertyTypeCode.Json, restrictedDetails);
        }
    }

    public void StoreResponse(AuditConnection connection, HttpContext context, IActionResult? result
        , AuditDetailDescription[]? restrictedDetails)
    {
        var statusCode = (result as IStatusCodeActionResult)?.StatusCode ?? context.Response.StatusCode;
        Store(AuditDetailDescription.StatusCode, statusCode, AuditPropertyTypeCode.Integer, restrictedDetails);

        if (IsMinimal(context.Request) || result is null)
        {
            return;
        }

        // The value a result carries is recorded; a file as the whole result (its bytes are
        // already emptied by the filter unless the debug level is on), a stream only by its type.
        object? value = result switch
        {
            ObjectResult objectResult => objectResult.Value,
            JsonResult jsonResult => jsonResult.Value,
            ContentResult contentResult => contentResult.Content,
            FileContentResult fileResult => fileResult,
            FileResult fileResult => fileResult.ContentType,
            _ => result.GetType().Name
        };

        Store(AuditDetailDescription.Response, value, AuditPropertyTypeCode.Json, restrictedDetails);
    }

    public void Finished()
    {
        _audit.Finished();
    }

    public Task SaveChangesAsync()
    {
        return _audit.SaveChangesAsync();
    }

    private bool IsMinimal(HttpRequest request)
    {
        return _audit.ForceHttpGetMinimalAudit && HttpMethods.IsGet(request.Method);
    }

    private void Store<T>(AuditDetailDescription description, T value, AuditPropertyTypeCode typeCode
        , AuditDetailDescription[]? restrictedDetails)
    {
        if (restrictedDetails != null && restrictedDetails.Contains(description))
        {
            return;
        }

        _audit.AddAuditDetail(description.ToString(), value, typeCode);
    }
}
