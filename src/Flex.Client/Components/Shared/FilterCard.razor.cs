/*
 * Renders a search panel with three parts: a labelled text box beside a More Options toggle, an
 * optional options row holding ChildContent, and a row with a Search button and an optional reset
 * link. Typed text flows into SearchCriteria and out through SearchCriteriaChanged, so the parent
 * can bind it both ways, and Enter or the Search button hands the current text to OnSearch. The
 * only local state is Collapsed. The toggle flips it, and that shows or hides the options row and
 * the buttons row together through two class strings rebuilt from it on each render.
 */
using BlazorComponentUtilities;
using BlazorStrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;

namespace Flex.Client.Components.Shared;

[Authorize]
public class FilterCard : ComponentBase
{
    /// <summary>
    /// Starts true, so on first render both the options row and the Search row stay hidden until
    /// the toggle is clicked.
    /// </summary>
    private bool Collapsed = true;

    /// <summary>
    /// d-none and d-flex never apply together: collapsed gives "row pt-4 d-none", and expanded
    /// gives "row pt-4 d-flex".
    /// </summary>
    protected string OptionsClassToggle =>
        new CssBuilder("row pt-4")
            .AddClass("d-none", Collapsed)
            .AddClass("d-flex", !Collapsed)
            .Build();

    /// <summary>
    /// This uses the same switch as OptionsClassToggle, applied to the row with the Search button
    /// and reset link.
    /// </summary>
    protected string ButtonsClassToggle =>
        new CssBuilder("pt-2 pb-2")
            .AddClass("d-none", Collapsed)
            .AddClass("d-flex", !Collapsed)
            .Build();

    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter] public string SearchMessage { get; set; }
    [Parameter] public string SearchCriteria { get; set; }
    [Parameter] public string Placeholder { get; set; }
    [Parameter] public EventCallback<string> OnSearch { get; set; }
    [Parameter] public EventCallback<string> SearchCriteriaChanged { get; set; }
    [Parameter] public EventCallback OnReset { get; set; }

    [Inject] private ILogger<FilterCard> Logger { get; set; }

    /// <summary>
    /// Label of the reset link, which is only rendered when OnReset has a handler.
    /// </summary>
    [Parameter] public string ResetText { get; set; } = "Reset";

    /// <summary>
    /// Only the Enter key starts a search and other keys are ignored here, because the text itself
    /// is tracked by the oninput binder below.
    /// </summary>
    private void OnSearchCriteriaKeyPress(KeyboardEventArgs args)
    {
        if (args.Key == "Enter")
            OnSearch.InvokeAsync(SearchCriteria);
    }

    private void OnSearchClicked(MouseEventArgs args)
    {
        OnSearch.InvokeAsync(SearchCriteria);
    }

    /// <summary>
    /// Passes this component as the callback argument, which a handler bound with no parameter
    /// simply ignores.
    /// </summary>
    private void OnResetClicked(MouseEventArgs args)
    {
        OnReset.InvokeAsync(this);
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Each sequence number is fixed to one position in this method so the renderer can diff
        // the tree between renders, so any new element needs a number not used elsewhere here.
        __builder.OpenComponent<BSCard>(0);
        __builder.AddAttribute(1, "Class", "position-relative media-body card px-2 py-2 mb-4 shadow-none rounded-0 filter");
        __builder.AddAttribute(2, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<BSRow>(3);
            card.AddAttribute(4, "Class", "pb-2");
            card.AddAttribute(5, "ChildContent", (RenderFragment)(searchRow =>
            {
                searchRow.OpenComponent<BSCol>(6);
                searchRow.AddAttribute(7, "Class", "d-flex flex-row align-items-center");
                searchRow.AddAttribute(8, "ChildContent", (RenderFragment)(searchCol =>
                {
                    searchCol.OpenComponent<BSLabel>(9);
                    searchCol.AddAttribute(10, "For", "searchCriteria");
                    searchCol.AddAttribute(11, "Class", "mb-0 small mr-2 d-none d-sm-block");
                    searchCol.AddAttribute(12, "ChildContent", (RenderFragment)(label =>
                    {
                        label.OpenElement(13, "b");
                        label.AddContent(14, SearchMessage);
                        label.CloseElement();
                    }));
                    searchCol.CloseComponent();

                    searchCol.OpenComponent<BSFormGroup>(15);
                    searchCol.AddAttribute(16, "Class", "media-body m-0");
                    searchCol.AddAttribute(17, "ChildContent", (RenderFragment)(group =>
                    {
                        group.OpenElement(18, "input");
                        group.AddAttribute(19, "type", "text");
                        group.AddAttribute(20, "class", "form-control");
                        group.AddAttribute(21, "placeholder", Placeholder);
                        group.AddAttribute(22, "onkeypress",
                            EventCallback.Factory.Create<KeyboardEventArgs>(this, OnSearchCriteriaKeyPress));
                        // BindConverter formats the string for the value attribute, and
                        // SetUpdatesAttributeName below marks value as changed by oninput, so the
                        // renderer treats the browser's edited text as current when diffing.
                        group.AddAttribute(23, "value", BindConverter.FormatValue(SearchCriteria));
                        // SearchCriteria is updated on every keystroke, and handed to the parent's
                        // binding, so Enter, the Search button and a re-render of the parent all
                        // use the current text.
                        group.AddAttribute(24, "oninput",
                            EventCallback.Factory.CreateBinder(this, (string value) => { SearchCriteria = value; SearchCriteriaChanged.InvokeAsync(value); }, SearchCriteria));
                        group.SetUpdatesAttributeName("value");
                        group.CloseElement();
                    }));
                    searchCol.CloseComponent();
                }));
                searchRow.CloseComponent();

                searchRow.OpenComponent<BSCol>(25);
                searchRow.AddAttribute(26, "Class", "d-flex flex-row justify-content-end");
                searchRow.AddAttribute(27, "ChildContent", (RenderFragment)(toggleCol =>
                {
                    toggleCol.OpenElement(28, "span");
                    toggleCol.OpenElement(29, "button");
                    toggleCol.AddAttribute(30, "type", "button");
                    toggleCol.AddAttribute(31, "class", "btn btn-link");
                    toggleCol.AddAttribute(32, "onclick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => Collapsed = !Collapsed));
                    toggleCol.OpenComponent<Icon>(33);
                    toggleCol.AddAttribute(34, "Filename", "arrow-down-blue.svg");
                    toggleCol.AddAttribute(35, "Class", "mr-2");
                    toggleCol.CloseComponent();
                    toggleCol.AddMarkupContent(36, " More Options ");
                    toggleCol.CloseElement();
                    toggleCol.CloseElement();
                }));
                searchRow.CloseComponent();
            }));
            card.CloseComponent();

            // Without ChildContent the options row is left out entirely, and the toggle then only
            // shows and hides the buttons row.
            if (ChildContent != null)
            {
                card.OpenComponent<BSRow>(37);
                card.AddAttribute(38, "Class", OptionsClassToggle);
                card.AddAttribute(39, "ChildContent", (RenderFragment)(optionsRow =>
                {
                    optionsRow.AddContent(40, ChildContent);
                }));
                card.CloseComponent();
            }

            card.OpenComponent<BSRow>(41);
            card.AddAttribute(42, "Class", ButtonsClassToggle);
            card.AddAttribute(43, "ChildContent", (RenderFragment)(buttonsRow =>
            {
                buttonsRow.OpenComponent<BSCol>(44);
                buttonsRow.AddAttribute(45, "Class", "d-flex flex-row align-items-center");
                buttonsRow.AddAttribute(46, "ChildContent", (RenderFragment)(buttonsCol =>
                {
                    buttonsCol.OpenComponent<BSButton>(47);
                    buttonsCol.AddAttribute(48, "Size", BlazorStrap.Size.Normal);
                    buttonsCol.AddAttribute(49, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, OnSearchClicked));
                    // The Search button is disabled while SearchCriteria is null or empty, so
                    // clicking it never sends an empty search.
                    buttonsCol.AddAttribute(50, "IsDisabled", string.IsNullOrEmpty(SearchCriteria));
                    buttonsCol.AddAttribute(51, "ChildContent", (RenderFragment)(button =>
                    {
                        button.AddContent(52, "Search");
                    }));
                    buttonsCol.CloseComponent();

                    if (OnReset.HasDelegate)
                    {
                        buttonsCol.OpenElement(53, "button");
                        buttonsCol.AddAttribute(54, "type", "button");
                        buttonsCol.AddAttribute(55, "class", "btn btn-link");
                        buttonsCol.AddAttribute(56, "onclick",
                            EventCallback.Factory.Create<MouseEventArgs>(this, OnResetClicked));
                        buttonsCol.AddContent(57, ResetText);
                        buttonsCol.CloseElement();
                    }
                }));
                buttonsRow.CloseComponent();
            }));
            card.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
