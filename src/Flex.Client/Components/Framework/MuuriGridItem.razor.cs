/*
 * Renders a card-style grid item: an outer div with combined CSS classes and a data-id, a navbar
 * header with an optional title and an optional button area, then a content div holding
 * ChildContent. A reference to the outer div is captured while rendering, and Resize hands it to
 * MuuriRefreshItemLayout together with the injected JS runtime and logger. The data-id is Id, or
 * the Title passed through Humanizer's Pascalize when Id is empty.
 */
using BlazorComponentUtilities;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace Flex.Client.Components.Framework;

[Authorize]
public class MuuriGridItem : ComponentBase
{   
    /// <summary>
    /// Filled by the element capture during render, so it holds its default value until the first
    /// render has run.
    /// </summary>
    private ElementReference _element;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", this.CardClass);
        __builder.AddAttribute(2, "data-id", this.GetId());
        // Stores the reference to the outer div, which Resize later passes to the layout refresh.
        __builder.AddElementReferenceCapture(3, __value => this._element = __value);
        __builder.OpenComponent<BlazorStrap.BSNavbar>(4);
        __builder.AddAttribute(5, "Class", "grid-item-header");
        __builder.AddAttribute(6, "IsExpand", true);
        __builder.AddAttribute(7, "IsDark", false);
        __builder.AddAttribute(8, "Color", BlazorStrap.Color.Dark);
        __builder.AddAttribute(9, "ChildContent", (RenderFragment) (__builder2 =>
        {
            // An empty title only hides the header text; the title can still supply the data-id.
            if (!string.IsNullOrEmpty(this.Title))
            {
                __builder2.OpenElement(10, "div");
                __builder2.AddAttribute(11, "class", "navbar-brand");
                __builder2.AddContent(12, this.Title);
                __builder2.CloseElement();
            }
            // The BSNav rendered here is empty, so the buttons themselves end up in the div that
            // follows it.
            if (this.Buttons != null)
            {
                __builder2.OpenComponent<BlazorStrap.BSCollapse>(13);
                __builder2.AddAttribute(14, "IsOpen", true);
                __builder2.AddAttribute(15, "IsNavbar", true);
                __builder2.AddAttribute(16, "ChildContent", (RenderFragment) (__builder3 =>
                {
                    __builder3.OpenComponent<BlazorStrap.BSNav>(17);
                    __builder3.AddAttribute(18, "IsList", true);
                    __builder3.AddAttribute(19, "Class", "mr-auto");
                    __builder3.AddAttribute(20, "IsNavbar", true);
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(21, "\r\n                ");
                    __builder3.OpenElement(22, "div");
                    __builder3.AddAttribute(23, "class", "my-2 my-lg-0");
                    __builder3.AddContent(24, this.Buttons);
                    __builder3.CloseElement();
                }));
                __builder2.CloseComponent();
            }
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(25, "\r\n    ");
        __builder.OpenElement(26, "div");
        __builder.AddAttribute(27, "class", "grid-item-content px-2 py-2");
        // The content div is emitted in every render, even when there is no child content to put
        // in it.
        if (this.ChildContent != null)
            __builder.AddContent(28, this.ChildContent);
        __builder.CloseElement();
        __builder.CloseElement();
    }

    #region Parameters

    [Parameter]
    public string Class { get; set; }

    [Parameter]
    public string Title { get; set; }

    [Parameter]
    public string Id { get; set; }

    [Parameter]
    public RenderFragment? Buttons { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }
    
    #endregion

    protected string CardClass
    {
        get
        {
            // The base classes are always present and the Class parameter is appended, so Class
            // "wide" gives "card border grid-item p-0 wide".
            var css = new CssBuilder("card border grid-item p-0");
            css.AddClass(this.Class);
            return css.Build();
        }
    }
    
    private string GetId()
    {
        // GetId runs inside BuildRenderTree, so with both Id and Title empty the render itself
        // throws, and the exception names Id.
        if (string.IsNullOrEmpty(this.Id) && string.IsNullOrEmpty(this.Title))
            throw new ArgumentNullException(nameof(this.Id));
        
        // With Id empty and Title "Cpu usage", Pascalize yields "CpuUsage" as the data-id.
        return !string.IsNullOrEmpty(this.Id) ? this.Id : this.Title.Pascalize();
    }

    /// <summary>
    /// Because this is async void, callers cannot await it, and it returns at the first await while
    /// the layout refresh finishes later.
    /// </summary>
    public async void Resize()
    {
        await this._element.MuuriRefreshItemLayout(this.Runtime, this._logger);
    }

    #region Framework

    [Inject]
    private ILogger<MuuriGridItem> _logger { get; set; }

    [Inject]
    private IJSRuntime Runtime { get; set; }

    #endregion
}
