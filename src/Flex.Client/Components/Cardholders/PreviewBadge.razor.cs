/*
 * Shows a badge template's images in a modal viewer, with a front/back toggle when the template
 * has a second side. Show stores the template, resets to the front, re-renders, then creates the
 * viewer on the captured image container and loads Side1 before opening the modal. Switch flips
 * _side between 1 and 2 and loads the matching image. Close clears the template, destroys the
 * viewer, re-renders and hides the modal. The instance state (_template, _side, ivViewElement and
 * Modal) is shared across these calls, so Show must run before Switch can be used.
 */
using BlazorStrap;
using Flex.Client.DataObjects.Companion;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace Flex.Client.Components.Cardholders;

[Authorize]
public class PreviewBadge : ComponentBase
{
    /// <summary>
    /// Runtime and _logger are passed to every viewer call below.
    /// </summary>
    [Inject]
    private IJSRuntime Runtime { get; set; }
    [Inject]
    private ILogger<PreviewBadge> _logger { get; set; }

    /// <summary>
    /// Stays null until Show runs, and Close sets it back to null; while it is null the navigation
    /// arrows and side label are not rendered.
    /// </summary>
    private BadgeTemplate _template;
    private BSModal Modal = null!;
    /// <summary>
    /// 1 means the front (Side1) and 2 means the back (Side2); it chooses both the label and the
    /// image Switch loads next.
    /// </summary>
    private int _side = 1;
    /// <summary>
    /// Filled by the element reference capture during rendering, so it is only usable after the
    /// modal body has rendered at least once.
    /// </summary>
    private ElementReference ivViewElement;
    private const string CardClass = "mt-2 mb-4 px-2 py-2 p-4 border border-tertiary bg-light shadow";

    /// <summary>
    /// Builds the modal by hand with fixed sequence numbers, so each conditional block keeps a
    /// stable position when the renderer compares old and new trees.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<BSModal>(0);
        __builder.AddAttribute(1, "Class", "modal-partial-full");
        __builder.AddAttribute(2, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<BSModalHeader>(3);
            __builder2.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            __builder2.AddAttribute(5, "ChildContent", (RenderFragment)((__builder3) =>
            {
                __builder3.AddMarkupContent(6, "<i class=\"fad fa-print-search mr-2\"></i> Preview Badge");
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(7, "\r\n\r\n    ");
            __builder2.OpenComponent<BSModalBody>(8);
            __builder2.AddAttribute(9, "ChildContent", (RenderFragment)((__builder3) =>
            {
                __builder3.OpenElement(10, "div");
                __builder3.AddAttribute(11, "id", "image-gallery");
                __builder3.OpenElement(12, "div");
                __builder3.AddAttribute(13, "class", "image-container");
                // Captures the container that the viewer is created on and loads images into.
                __builder3.AddElementReferenceCapture(14, __value => ivViewElement = __value);
                __builder3.CloseElement();
                if (_template != null)
                {
                    // A template whose Side2 is null or empty has no back image, so no navigation
                    // is offered.
                    if (!string.IsNullOrEmpty(_template.Side2))
                    {
                        __builder3.OpenElement(15, "span");
                        __builder3.AddAttribute(16, "class", "prev");
                        // Both arrows call Switch, because with only two sides, moving in either
                        // direction has the same effect.
                        __builder3.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Switch));
                        __builder3.AddMarkupContent(18, "<i class=\"fas fa-chevron-left\"></i>");
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(19, "\r\n                ");
                        __builder3.OpenElement(20, "span");
                        __builder3.AddAttribute(21, "class", "next");
                        __builder3.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Switch));
                        __builder3.AddMarkupContent(23, "<i class=\"fas fa-chevron-right\"></i>");
                        __builder3.CloseElement();
                        __builder3.OpenElement(24, "div");
                        __builder3.AddAttribute(25, "class", "footer-info");
                        if (_side == 1)
                        {
                            __builder3.AddMarkupContent(26, "<span>Front</span>");
                        }
                        else
                        {
                            __builder3.AddMarkupContent(27, "<span>Back</span>");
                        }
                        __builder3.CloseElement();
                    }
                }
                __builder3.CloseElement();
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(28, "\r\n    \r\n    ");
            __builder2.OpenComponent<BSModalFooter>(29);
            __builder2.AddAttribute(30, "ChildContent", (RenderFragment)((__builder3) =>
            {
                __builder3.OpenComponent<BSButton>(31);
                __builder3.AddAttribute(32, "Color", Color.Secondary);
                __builder3.AddAttribute(33, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
                __builder3.AddAttribute(34, "ChildContent", (RenderFragment)((__builder4) =>
                {
                    __builder4.AddMarkupContent(35, "<i class=\"fad fa-times mr-2\"></i> Close");
                }));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(36, "\r\n        ");
                __builder3.OpenComponent<BSButton>(37);
                __builder3.AddAttribute(38, "Color", Color.Primary);
                __builder3.AddAttribute(39, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Print()));
                __builder3.AddAttribute(40, "ChildContent", (RenderFragment)((__builder4) =>
                {
                    __builder4.AddMarkupContent(41, "<i class=\"fad fa-print mr-2\"></i> Print");
                }));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        // Keeps the modal instance so Show and Close can open and hide it directly.
        __builder.AddComponentReferenceCapture(42, (__value) =>
        {
            Modal = (BSModal)__value;
        });
        __builder.CloseComponent();
    }

    private void Print()
    {
    }

    /// <summary>
    /// Shows the Badge information modal using <see cref="BadgeTemplate" />
    /// </summary>
    public async Task Show(BadgeTemplate template)
    {
        // Resets to the front so a new template never opens on the back side left over from the
        // previous one.
        _side = 1;
        _template = template;
        // Re-renders first so the arrows and label reflect the new template; InvokeAsync lets Show
        // be called from outside the component's render context.
        await InvokeAsync(StateHasChanged);

        await ivViewElement.IvViewerCreate(Runtime, _logger);
        await ivViewElement.IvViewerLoad(Runtime, _logger, _template.Side1);

        // The modal opens only after the viewer has been created and Side1 is loaded.
        Modal.Show();
    }

    private async Task Close()
    {
        // Clearing the template before re-rendering removes the arrows and label from the next
        // render.
        _template = null;

        await ivViewElement.IvViewerDestroy(Runtime, _logger);
        await InvokeAsync(StateHasChanged);

        Modal.Hide();
    }

    private async Task Switch()
    {
        // Switch reads _template without a null check; it is only reachable through the arrows,
        // which render only while a template is set. For example, with _side at 2 a click sets it
        // to 1 and reloads Side1.
        if (_side == 1)
        {
            _side = 2;
            await ivViewElement.IvViewerLoad(Runtime, _logger, _template.Side2);
        }
        else
        {
            _side = 1;
            await ivViewElement.IvViewerLoad(Runtime, _logger, _template.Side1);
        }
    }
}
