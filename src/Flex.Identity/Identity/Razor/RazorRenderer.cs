using System;
using System.Threading.Tasks;
using FluentEmail.Core.Interfaces;
using RazorLight;

namespace Flex.Identity.Razor;

/// <summary>
/// Renders mail templates written in Razor with their model (RazorLight); each distinct template
/// is compiled once.
/// </summary>
public class RazorRenderer : ITemplateRenderer
{
    private readonly RazorLightEngine _engine = new RazorLightEngineBuilder()
        .UseEmbeddedResourcesProject(typeof(RazorRenderer))
        .UseMemoryCachingProvider()
        .Build();

    public string Parse<T>(string template, T model, bool isHtml = true) => ParseAsync(template, model, isHtml).GetAwaiter().GetResult();

    public Task<string> ParseAsync<T>(string template, T model, bool isHtml = true) =>
        _engine.CompileRenderStringAsync(template, template, model);
}
