/*
 * Registers the application's service groups on an IServiceCollection, each extension returning
 * the collection for chaining. AddFlexCommonServices registers shared file, directory,
 * database-size, OS and hub services, then chains AddFlexApiCompatibility and AddTemporaryFiles.
 * TryAdd calls keep a registration already made for that service type, while plain Add calls
 * append another descriptor. RegisterOpenGenericTypes scans assemblies and registers each concrete
 * class against a closed form of a given generic interface.
 */
using Flex.Common.License;
using Flex.Common.Services;
using Flex.Common.Services.Abstractions;
using Flex.Common.SignalR;
using Flex.Common.Temporary;
using Flex.Common.Validation;

using MediatR;

using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.DependencyInjection.Extensions;

using System;
using System.IO.Abstractions;
using System.Linq;
using System.Reflection;

namespace Microsoft.Extensions.DependencyInjection
{   
    public static partial class IServiceCollectionExtension
    {
        public static IServiceCollection AddLicense(this IServiceCollection services)
        {
            services.AddTransient<ILicenseService, LicenseService>();
            // Resolving LicenseProvider<DRARAVANFusion> itself yields the file-based provider.
            services.AddScoped<LicenseProvider<DRARAVANFusion>, FileLicenseProvider<DRARAVANFusion>>();
            // The interface maps to LicenseProvider<DRARAVANFusion> as the implementation type,
            // not to the file-based registration above.
            services.AddScoped<ILicenseProvider<DRARAVANFusion>, LicenseProvider<DRARAVANFusion>>();
            services.AddScoped<License, DRARAVANFusion>();

            return services;
        }
        public static IServiceCollection AddFlexCommonServices(this IServiceCollection services)
        {
            // TryAdd leaves earlier registrations in place, so a host can register its own
            // implementations before calling this.
            services.TryAddScoped<IContentTypeProvider, FileExtensionContentTypeProvider>();
            services.TryAddScoped<IFileSystem, FileSystem>();
            services.TryAddScoped<IDirectoryService, DirectoryService>();
            services.TryAddTransient<Flex.Common.Services.Abstractions.IDatabaseSize, Flex.Common.Services.DatabaseSize>();  
            // Plain Add maps the open generic hub context on each call, so calling this method
            // twice leaves two descriptors.
            services.AddSingleton(typeof(IHubContext<,>), typeof(HubContext<,>));            
            services.TryAddTransient<Flex.Common.EnvironmentInfo.IOsInfo, Flex.Common.EnvironmentInfo.OsInfo>();
            services.AddProblemDetails();

            // Returns the same collection after also applying API compatibility settings and the
            // temporary-files service.
            return services.AddFlexApiCompatibility().AddTemporaryFiles();
        }
        public static IServiceCollection AddFlexApiCompatibility(this IServiceCollection services)
        {
            services.Configure<Microsoft.AspNetCore.Mvc.ApiBehaviorOptions>(options =>
            {
                // Form-file parameters skip the consumes constraint.
                options.SuppressConsumesConstraintForFormFileParameters = true;
                // The automatic 400 for invalid model state is turned off, leaving invalid state
                // to filters such as ValidateModelAttribute and PreprocessAttribute.
                options.SuppressModelStateInvalidFilter = true;
                // Wherever this factory is used, invalid model state is shaped as a
                // ValidationFailedResult.
                options.InvalidModelStateResponseFactory = actionContext =>
                {


                    return new ValidationFailedResult(actionContext.ModelState);
                };
            });

            return services;
        }

        public static IServiceCollection AddTemporaryFiles(this IServiceCollection services)
        {
            // TryAdd keeps any ITemporaryFiles implementation registered earlier.
            services.TryAddScoped<ITemporaryFiles, TemporaryFiles>();

            return services;
        }

        /// <summary>
        /// The type must be a generic definition such as typeof(IHandler&lt;&gt;), since each
        /// interface is compared by its GetGenericTypeDefinition; a closed type matches nothing.
        /// </summary>
        public static void RegisterOpenGenericTypes(this IServiceCollection services,  Type openGenericType, params Assembly[] assembliesToRegister)
        {
            // Distinct drops repeated assemblies so their types are not registered twice; abstract
            // classes and open generic definitions are skipped as not constructible as given.
            var concreteTypes = assembliesToRegister
                                .Distinct()
                                .SelectMany(a => a.GetTypes(), (a, type) => new { assembly = a, type })
                                .Where(c => !c.type.GetTypeInfo().IsAbstract && !c.type.GetTypeInfo().IsGenericTypeDefinition)
                                .Select(x => new { x.assembly, x.type, interfaces = x.type.GetInterfaces() })
                                .Select(x => new
                                {
                                    x.assembly,
                                    x.type,
                                    x.interfaces,
                                    genericInterfaces = x.interfaces.Where(i => i.GetTypeInfo().IsGenericType && i.GetGenericTypeDefinition() == openGenericType)
                                })
                                .Select(x => new
                                {
                                    x.assembly,
                                    x.type,
                                    x.interfaces,
                                    x.genericInterfaces,
                                    matchingInterface = x.genericInterfaces.FirstOrDefault()
                                })
                                .Where(t => t.matchingInterface != null)
                                .Select(t => new { matchingInterface = t.matchingInterface, type = t.type });

            foreach (var item in concreteTypes)
            {
                // Each match is appended as a transient descriptor, so repeated calls or other
                // registrations for the same interface accumulate.
                services.Add(new ServiceDescriptor(item.matchingInterface, item.type, ServiceLifetime.Transient));
            }
        }
    }
}
