using System.Linq.Expressions;
using Flex.Localization;
using Fluid;
using Microsoft.Extensions.Localization;

namespace Flex.Liquid;

/// <summary>
/// Renders localized texts with Fluid. A Localize value is replaced by its text from the shared
/// localizer (its placeholders filled from the same values), other enum values by their name;
/// objects keep their members ({{ exception.Message }}).
/// </summary>
public class LiquidTemplateRender : ILiquidTemplateRender
{
    private static readonly FluidParser Parser = new();
    private static readonly TemplateOptions Options = new() { MemberAccessStrategy = new UnsafeMemberAccessStrategy() };

    private readonly IStringLocalizer _localizer;

    public LiquidTemplateRender(IStringLocalizer localizer)
    {
        _localizer = localizer;
    }

    public string Parse(LocalizedString template, params Expression<Func<string, object>>[] args)
    {
        if (template == null)
        {
            throw new ArgumentNullException(nameof(template));
        }

        // A text that is no valid template is returned as it is.
        if (!Parser.TryParse(template.Value, out var fluidTemplate, out _))
        {
            return template.Value;
        }

        var context = new TemplateContext(Options);
        var localized = new Dictionary<string, string>();
        foreach (var arg in args ?? Array.Empty<Expression<Func<string, object>>>())
        {
            var name = arg.Parameters[0].Name!;
            var value = arg.Compile()(name);
            switch (value)
            {
                case Localize localize:
                    localized[name] = _localizer[localize.AsString()].Value;
                    context.SetValue(name, localized[name]);
                    break;
                case Enum other:
                    context.SetValue(name, other.ToString());
                    break;
                default:
                    context.SetValue(name, value);
                    break;
            }
        }

        // A Localize value whose text holds placeholders is filled from the same values.
        foreach (var (name, text) in localized)
        {
            context.SetValue(name, Render(text, context));
        }

        return fluidTemplate.Render(context);
    }

    private static string Render(string text, TemplateContext context)
        => Parser.TryParse(text, out var template, out _) ? template.Render(context) : text;
}
