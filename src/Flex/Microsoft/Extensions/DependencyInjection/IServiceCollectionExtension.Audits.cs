/*
 * Registers the audit services and binds the log settings from the Audit configuration section.
 * FlexAudit, the invoker and the save-changes hook get one instance per scope, so within one
 * request the filter and the hook share the same IFlexAudit.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Flex.Audit;
using Flex.Audit.Abstraction;
using Flex.EntityFrameworkCore.Abstraction;

namespace Microsoft.Extensions.DependencyInjection;

public static partial class IServiceCollectionExtension
{
    public static IServiceCollection AddFlexAudits(this IServiceCollection services
        , IConfiguration configuration)
    {
        services.Configure<FlexAuditLogSettings>(configuration.GetSection("Audit"));
        services.AddScoped<IFlexAudit, FlexAudit>();
        services.AddScoped<IFlexAuditInvoker, FlexAuditInvoker>();
        services.AddScoped<IDbContextSaveChanges, AuditContextSaveChanges>();
        
        // Transient: each resolve builds a new helper over the registered IMapper.
        services.AddTransient<IAuditMapperHelper, AuditMapperHelper>();
        return services;
    }
}
