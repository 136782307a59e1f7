/*
 * MVC filter that runs auditing around an action marked with it. Before the action it hands its
 * settings and the request to the scoped IFlexAuditInvoker, and saves at once at Information log
 * level. After the action it saves the scoped IFlexAudit and publishes its notification. After the
 * result it stores the response, adds the elapsed time and saves again. Each step does nothing
 * when its service is not registered.
 */
using Flex.Audit.Abstraction;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using System;
using System.Threading.Tasks;

namespace Flex.Audit;
[AttributeUsage(AttributeTargets.Method)]
public class FlexAuditAttribute : ActionFilterAttribute, IFlexAuditSettings
{
    /// <summary>
    /// This form always sets minimal auditing of HTTP GET to true.
    /// </summary>
    public FlexAuditAttribute(AuditArea area, AuditAction action, params Type[] typeMaps)
        : this(area, action, true, typeMaps){}

    public bool SaveAuditFieldsOnDeletes { get; set; } = true;

    /// <summary>
    /// An area alone: the action is none.
    /// </summary>
    public FlexAuditAttribute(AuditArea area)
        : this(area, AuditAction.None){}

    public FlexAuditAttribute(AuditArea area, AuditAction action, bool forceHttpGetMinimalAudit
        , params Type[] typeMaps)
    {
        AuditArea = area;
        AuditAction = action;
        ForceHttpGetMinimalAudit = forceHttpGetMinimalAudit;
        TypeMaps = typeMaps;
    }

    public AuditAction AuditAction { get; set; }
    public AuditArea AuditArea { get; set; }
    public bool ForceHttpGetMinimalAudit { get; set; }
    public AuditDetailDescription[]? RestrictedAuditDetails { get; set; }
    public Type[] TypeMaps { get; }

    public override async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        if (context == null)
        {
            throw new ArgumentNullException(nameof(context));
        }

        if (next == null)
        {
            throw new ArgumentNullException(nameof(next));
        }

        await ActionExecuting(context);

        // If a result was already set before the action, the action and its after-action save and
        // notification are skipped.
        if (context.Result == null)
        {
            var executedContext = await next();
            await ActionExecuted(executedContext);
        }
    }

    public override async Task OnResultExecutionAsync(ResultExecutingContext context, ResultExecutionDelegate next)
    {
        if (context == null)
        {
            throw new ArgumentNullException(nameof(context));
        }

        if (next == null)
        {
            throw new ArgumentNullException(nameof(next));
        }

        // A cancelled result is neither executed nor audited, so no response, elapsed time or
        // final save is recorded.
        if (!context.Cancel)
        {
            var executedContext = await next();
            await ResultExecuted(executedContext);
        }
    }

    private async Task ResultExecuted(ResultExecutedContext context)
    {
        base.OnResultExecuted(context);
        var auditor = context.HttpContext.RequestServices.GetService<IFlexAuditInvoker>();
            
        if (auditor is null)
        {
            return;
        }
            
        // A file response is stored in full only when the log level has the Debug flag. Otherwise
        // an empty file with the same content type is stored, which keeps the bytes out of the
        // audit. Without log settings, a file response is not stored at all.
        if(context.Result is FileContentResult fileResult)
        {
            var options = context.HttpContext.RequestServices.GetService<IOptionsSnapshot<FlexAuditLogSettings>>()?.Value;
            if (options is not null)
            {
                auditor.StoreResponse(AuditConnection.Mvc, context.HttpContext,
                    options.LogLevel.HasFlag(AuditLogLevel.Debug) ?
                    context.Result : new FileContentResult(Array.Empty<byte>(), fileResult.ContentType), RestrictedAuditDetails);
            }
        }
        else
        {
            auditor.StoreResponse(AuditConnection.Mvc, context.HttpContext, context.Result, RestrictedAuditDetails);
            
        }
        // The elapsed time is added before the save so that it is stored with the response.
        auditor.Finished();
        await auditor.SaveChangesAsync();
    }

    private async Task ActionExecuting(ActionExecutingContext context)
    {
            
        var auditor = context.HttpContext.RequestServices.GetService<IFlexAuditInvoker>();
            
        if (auditor is null)
        {
            return;
        }

        auditor.Apply(this);
        auditor.StoreRequest(AuditConnection.Mvc, context.HttpContext, context.ActionArguments, RestrictedAuditDetails);
            
        var options = context.HttpContext.RequestServices.GetService<IOptionsSnapshot<FlexAuditLogSettings>>()?.Value;
        // Only a log level of exactly Information triggers this early save, unlike the flag test
        // used for Debug. It writes the request before the action runs.
        if (options != null && options.LogLevel == AuditLogLevel.Information)
        {
            await auditor.SaveChangesAsync();
        }
    }

    private async Task ActionExecuted(ActionExecutedContext context)
    {

        var auditContext  = context.HttpContext.RequestServices.GetService<IFlexAudit>();

        if (auditContext == null)
        {
            return;
        }
            
        // Saving before notifying lets handlers receive the record with its assigned key.
        await auditContext.SaveChangesAsync();
        await auditContext.NotifyAsync();
    }
}
