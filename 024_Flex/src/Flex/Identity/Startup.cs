using System;
using JetBrains.Annotations;
using Flex.Identity.Options;
using Flex.Identity.Services;
using Flex.Mqtt;
using IdentityServer4.Configuration;
using IdentityServer4.EntityFramework.Options;
using IdentityServer4.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyModel;
using Microsoft.Extensions.Logging;

using Flex.EntityFrameworkCore;
using MediatR;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.Extensions.Hosting;

namespace Flex.Identity;

public class Startup
{
    private readonly IWebHostEnvironment _environment;
    private readonly ILoggerFactory _loggerFactory;

    public Startup(IConfiguration configuration, IWebHostEnvironment environment, ILoggerFactory loggerFactory)
    {
        Configuration = configuration;
        _environment = environment;
        _loggerFactory = loggerFactory;
    }

    private IConfiguration Configuration { get; }
    private IServiceProvider ServiceProvider { get; set; }

    /// <summary>
    /// Middleware order matters: each step sees only what the earlier steps have applied.
    /// </summary>
    public void Configure(IApplicationBuilder app, IConfiguration configuration)
    {
        ServiceProvider = app.ApplicationServices;
        var basePath = configuration["basePath"];
        
        // Comes first so that all later middleware see PathBase set and the prefix removed from
        // Path.
        if (!string.IsNullOrEmpty(basePath))
            app.UsePathBase(basePath);

        if (_environment.IsDevelopment())
            app.UseDeveloperExceptionPage();

        // Placed before logging, CORS and IdentityServer, so they see any forwarded scheme and
        // host it applies.
        app.UseForwardedHeaders();
        app.UseCorrelationId();
        app.UseMiddleware<RequestLoggerMiddleware>();
        app.UseCors(policy =>
        {
            policy.AllowAnyHeader();
            policy.AllowAnyMethod();
            policy.AllowAnyOrigin();
        });
        // Adds the CSP header before the later steps run, so static files and IdentityServer pages
        // carry it too.
        app.Use(async (context, next) =>
        {
            context.Response.Headers.Add("Content-Security-Policy",
                "default-src 'self';img-src 'self' data: http: https: *.gravatar.com;script-src 'self' 'unsafe-inline' 'unsafe-eval' *;style-src 'self' 'unsafe-inline';font-src 'self' http: https:");
            await next.Invoke();
        });
        app.UseCookiePolicy();
        app.UseDefaultFiles();
        app.UseStaticFiles();
        // Routing must precede IdentityServer and authorization. UseAuthorization must sit between
        // UseRouting and UseEndpoints.
        app.UseRouting();
        app.UseFlexIdentityServer(configuration);
        app.UseAuthorization();
        app.UseEndpoints(endpoints =>
        {
            endpoints.MapControllers();
            endpoints.MapDefaultControllerRoute();
        });
    }

}
