using Flex.Client.Components.Framework;

namespace Flex.Client.Services.Abstractions;

/// <summary>
/// Renders the components registered for a name and category; see <see cref="DataTemplateRender"/>.
/// </summary>
public interface IDataTemplateRender
{
    RenderFragment RenderWidgets<T>(WidgetContainer parent, T? value, string? name = null, string? category = null);
}
