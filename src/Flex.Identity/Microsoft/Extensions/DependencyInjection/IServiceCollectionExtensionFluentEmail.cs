/*
 * Configures FluentEmail in the service container from the "mail" configuration section. It
 * registers a transient IFluentEmail built from the registered template renderer and sender, a
 * singleton Razor renderer, and one sender chosen by the configured mail service. The builder type
 * only carries the service collection so that the renderer and sender extensions can chain onto
 * it. Each registration uses TryAdd, so the first registration for a service type is kept and
 * later ones are ignored.
 */
using FluentEmail.Core;
using FluentEmail.Core.Interfaces;
using FluentEmail.Mailgun;
using FluentEmail.Options;
using FluentEmail.Smtp;
using Flex.Identity.Razor;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection.Extensions;
using System.Net.Mail;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class FluentEmailServiceCollectionExtensions
    {
        public static IServiceCollection AddFluentEmail(this IServiceCollection services, IConfiguration configuration)
        {
            // When BuildFromOptions returns null, a default MailOptions is used instead.
            var options = configuration.BuildFromOptions<MailOptions>("mail") ?? new MailOptions();

            // Called through this class: FluentEmail.Core declares the same extension, and this copy builds the builder that the senders below extend.
            var builder = FluentEmailServiceCollectionExtensions.AddFluentEmail(services, options.DefaultFromEmail, options.DefaultFromName).AddRazorRenderer();

            // A Service value outside these three cases registers no ISender, and Email then
            // receives null from GetService.
            switch (options.Service)
            {
                case MailService.BuiltIn:
                    // BuiltIn uses the Mailgun sender with the domain and key written here, not
                    // values taken from configuration.
                    builder.AddMailGunSender("mail.example", "YOUR_MAILGUN_API_KEY");
                    break;
                case MailService.MailGun:
                    builder.AddMailGunSender(options.MailGun.DomainName, options.MailGun.ApiKey);
                    break;
                case MailService.Smtp:
                    builder.AddSmtpSender(options.Smtp.Host, options.Smtp.Port);
                    break;
            }

            return services;
        }

        public static FluentEmailServicesBuilder AddFluentEmail(this IServiceCollection services, string defaultFromEmail, string defaultFromName = "")
        {
            if (services == null)
            {
                throw new ArgumentNullException(nameof(services));
            }

            var builder = new FluentEmailServicesBuilder(services);

            // The factory resolves the renderer and sender each time an Email is created, so they
            // can be registered after this call. The default sender address and name are captured
            // by the lambda.
            services.TryAdd(ServiceDescriptor.Transient(x => new Email(
                x.GetService<ITemplateRenderer>(),
                x.GetService<ISender>(),
                defaultFromEmail,
                defaultFromName) as IFluentEmail));

            services.TryAddTransient<IFluentEmailFactory, FluentEmailFactory>();
            return builder;
        }
    }

    public class FluentEmailServicesBuilder
    {
        public IServiceCollection Services { get; private set; }

        /// <summary>
        /// Because the constructor is internal, code outside this assembly gets a builder only from
        /// AddFluentEmail.
        /// </summary>
        internal FluentEmailServicesBuilder(IServiceCollection services)
        {
            Services = services;
        }
    }

    public static class FluentEmailMailgunBuilderExtensions
    {
        public static FluentEmailServicesBuilder AddMailGunSender(this FluentEmailServicesBuilder builder, string domainName, string apiKey, MailGunRegion mailGunRegion = MailGunRegion.USA)
        {
            // TryAdd keeps any ISender registered earlier, so only the first sender registration
            // takes effect.
            builder.Services.TryAdd(ServiceDescriptor.Scoped<ISender>(x => new MailgunSender(
                domainName, apiKey, mailGunRegion)));

            return builder;
        }
    }

    public static class FluentEmailSmtpBuilderExtensions
    {
        public static FluentEmailServicesBuilder AddSmtpSender(this FluentEmailServicesBuilder builder, SmtpClient smtpClient)
        {
            builder.Services.TryAdd(ServiceDescriptor.Scoped<ISender>(x => new SmtpSender(smtpClient)));

            return builder;
        }

        public static FluentEmailServicesBuilder AddSmtpSender(this FluentEmailServicesBuilder builder, string host, int port)
        {
            // Host and port are wrapped in a factory and passed to the Func overload, so no
            // SmtpClient is created at registration time.
            return AddSmtpSender(builder, () => new SmtpClient(host, port));
        }

        public static FluentEmailServicesBuilder AddSmtpSender(this FluentEmailServicesBuilder builder, Func<SmtpClient> clientFactory)
        {
            builder.Services.TryAdd(ServiceDescriptor.Scoped<ISender>(x => new SmtpSender(clientFactory)));

            return builder;
        }
    }

    public static class FluentEmailRazorBuilderExtensions
    {
        public static FluentEmailServicesBuilder AddRazorRenderer(this FluentEmailServicesBuilder builder)
        {
            // A single RazorRenderer instance is shared by every Email the container creates.
            builder.Services.TryAdd(ServiceDescriptor.Singleton<ITemplateRenderer, RazorRenderer>());

            return builder;
        }
    }
}
