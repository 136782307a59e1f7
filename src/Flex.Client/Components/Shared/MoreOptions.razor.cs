/*
 * Renders a clickable caret and title that show or hide ChildContent inside a collapse div.
 * Visibility comes only from the Showing parameter. A click does not change it here but reports
 * the flipped value through ShowingChanged, so the parent must store that value and pass it back,
 * for example with two-way binding on Showing.
 */
using BlazorComponentUtilities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;

namespace Flex.Client.Components.Shared;

[Authorize]
public class MoreOptions : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter] public bool Showing { get; set; }
    [Parameter] public EventCallback<bool> ShowingChanged { get; set; }
    [Parameter] public string ShowTitle { get; set; } = "More Options";
    [Parameter] public string HideTitle { get; set; } = "Hide Options";

    /// <summary>
    /// The getter reads Showing and the setter only raises ShowingChanged, so _showing = !_showing
    /// asks the parent for the opposite value, and if the parent ignores the event the panel stays
    /// as it is.
    /// </summary>
    private bool _showing
    {
        get => Showing;
        set => ShowingChanged.InvokeAsync(value);
    }

    /// <summary>
    /// Gives "collapse show" while Showing is true and plain "collapse" otherwise, the Bootstrap
    /// classes that display or hide the content.
    /// </summary>
    private string _className => new CssBuilder("collapse")
        .AddClass("show", () => Showing)
        .Build();
    
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "row mt-2 mb-2");
        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", "col d-flex justify-content-center pointer");
        __builder.AddAttribute(4, "onclick",
            EventCallback.Factory.Create<MouseEventArgs>(this, () => _showing = !_showing));
        // Caret and title follow the state: an up caret with HideTitle while the content is shown,
        // and a down caret with ShowTitle while it is hidden.
        if (_showing)
        {
            __builder.AddMarkupContent(5, "<span><i class=\"fas fa-caret-up text-primary\"></i></span>");
            __builder.OpenElement(6, "span");
            __builder.AddAttribute(7, "class", "ml-2 small");
            __builder.OpenElement(8, "b");
            __builder.AddContent(9, HideTitle);
            __builder.CloseElement();
            __builder.CloseElement();
        }
        else
        {
            __builder.AddMarkupContent(10, "<span><i class=\"fas fa-caret-down text-primary\"></i></span>");
            __builder.OpenElement(11, "span");
            __builder.AddAttribute(12, "class", "ml-2 small");
            __builder.OpenElement(13, "b");
            __builder.AddContent(14, ShowTitle);
            __builder.CloseElement();
            __builder.CloseElement();
        }
        __builder.CloseElement();
        __builder.CloseElement();

        __builder.OpenElement(15, "div");
        __builder.AddAttribute(16, "class", _className);
        __builder.AddContent(17, ChildContent);
        __builder.CloseElement();
    }
}
