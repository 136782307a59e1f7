/*
 * Registers the IntroJs and progress-indicator services with the dependency injection container.
 * IntroJs options come either from the IntroJsOptions configuration section or from a caller's
 * factory. The progress indicator's options are built once and handed to a single shared
 * IndicatorService.
 */
using Flex.Client.Components.IntroJs;
using Flex.Client.Components.IntroJs.Models;
using Flex.Client.Components.ProgressIndicator;
using Flex.Client.Services.Abstractions;
using Microsoft.Extensions.Configuration;

namespace Microsoft.Extensions.DependencyInjection;

public static class IServiceCollectionExtensions
{
	public static IServiceCollection AddIntroJs(this IServiceCollection services, IConfiguration? configuration = null)
	{
		IntroJsOptions? options = null;
		if (configuration != null)
		{
			options = configuration.GetSection("IntroJsOptions").Get<IntroJsOptions>();
		}

		services.AddTransient<IntroJs>();
		services.AddTransient<IntroJsInteropEvents>();
		// Options stay null when no configuration is passed or the section is absent; the
		// null-forgiving operator only hides the warning, so the factory then returns null.
		services.AddTransient<IntroJsOptions>(_ => options!);
		return services;
	}

	public static IServiceCollection AddIntroJs(this IServiceCollection services, Func<IntroJsOptions> func)
	{
		services.AddTransient<IntroJs>();
		services.AddTransient<IntroJsInteropEvents>();
		// The registration is transient, so func runs again on every resolution.
		services.AddTransient<IntroJsOptions>(_ => func());
		return services;
	}

	public static IServiceCollection AddProgressIndicator(this IServiceCollection services, Action<IndicatorOptions>? options = null)
	{
		var indicatorOptions = new IndicatorOptions();
		// The callback runs once, here; the filled options object is then captured by the
		// singleton below.
		options?.Invoke(indicatorOptions);

		services.AddSingleton<IIndicatorService, IndicatorService>(_ => new IndicatorService { Options = indicatorOptions });
		services.AddTransient<LoadState>();
		return services;
	}
}
