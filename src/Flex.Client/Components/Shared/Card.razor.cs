/*
 * Renders a bordered div that wraps child content, forwards clicks to an optional handler and
 * passes any unmatched attributes straight onto the div.
 */
using BlazorComponentUtilities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Flex.Client.Components.Shared;

[Authorize]
public class Card : ComponentBase
{
    [Parameter(CaptureUnmatchedValues = true)]
    public IDictionary<string, object> AdditionalAttributes { get; set; }

    [Parameter] public string Class { get; set; } //For adding CSS class(es) to the component

    /// <summary>
    /// Rebuilt on each render, and the clickable class is added only when a handler is bound, so
    /// Class "mb-3" with OnClick set gives "card border px-2 py-2 clickable mb-3".
    /// </summary>
    protected string ClassName =>
        new CssBuilder("card border px-2 py-2")
            .AddClass("clickable", OnClick.HasDelegate)
            .AddClass(Class)
            .Build();

    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; } //For handling click events

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", ClassName);
        __builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
        // These are added after class and onclick, so an unmatched attribute with either of those
        // names replaces the value set above.
        __builder.AddMultipleAttributes(3, AdditionalAttributes);
        __builder.AddContent(4, ChildContent);
        __builder.CloseElement();
    }
}
