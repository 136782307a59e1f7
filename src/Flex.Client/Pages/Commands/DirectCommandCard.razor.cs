/*
 * Renders one direct command in one of three layouts, building each by hand with
 * RenderTreeBuilder: bare buttons for the dashboard viewer, a compact list item with a dropdown,
 * or a full card. Every layout runs the command through ExecuteCommand, which asks for
 * confirmation, posts to the execute endpoint, records success in the History dictionary and shows
 * a toast or an error. Whether the command is on the dashboard is read from Settings.Commands.
 * Adding and removing are not done here; the parent's Add and Remove callbacks receive the
 * command. The History dictionary is the caller's object, so entries written here are visible
 * wherever that same dictionary is passed.
 */
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Dashboard.Settings;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Collections.Concurrent;
using BlazorStrap;
using CurrieTechnologies.Razor.SweetAlert2;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Extensions;
using Flex.Client.Components.Layout;

namespace Flex.Client.Pages.Commands;

/// <summary>
/// Execution record for one command, stored in DirectCommandCard's History dictionary under the
/// command's UniqueKey.
/// </summary>
public class History
{
    /// <summary>
    /// Null means no execution has been recorded, and the card footer then shows "Never executed".
    /// </summary>
    public DateTime? Executed { get; set; }
    /// <summary>
    /// Incremented on each successful execution; a new entry starts at 1, not 0.
    /// </summary>
    public int Count { get; set; } = 0;
}

[Authorize]
[Layout(typeof(MainLayout))]
public class DirectCommandCard : LoadableComponent
{
    #region Parameters

    /// <summary>
    /// toggle for rendering only the buttons for this direct command (used in dashboard viewer)
    /// </summary>
    [Parameter] public bool ButtonsOnly { get; set; } = false;

    /// <summary>
    /// toggle for compact display
    /// </summary>
    [Parameter] public bool Compact { get; set; } = false;

    /// <summary>
    /// A direct command to render.
    /// </summary>
    [Parameter] public DirectCommand Data { get; set; } = null!;

    /// <summary>
    /// A function to fire when the add to dashboard button is clicked.
    /// </summary>
    [Parameter] public Action<DirectCommand> Add { get; set; } = null!;

    /// <summary>
    /// A function to fire when the remove from dashboard button is clicked.
    /// </summary>
    [Parameter] public Action<DirectCommand> Remove { get; set; } = null!;

    /// <summary>
    /// Keyed by the command's UniqueKey. BuildLastExecuted reads it without a null check, so the
    /// full card layout needs it set, while ExecuteCommand skips recording when it is null.
    /// </summary>
    [Parameter] public Dictionary<Guid?, History> History { get; set; } = null!;

    /// <summary>
    /// Only its Commands collection is used, to decide whether the add or the remove button is
    /// rendered.
    /// </summary>
    [Parameter] public DirectCommands Settings { get; set; } = null!;

    #endregion Parameters

    #region Injected Properties

    [Inject] private IAlertMixins Mixins { get; set; } = null!;

    /// <summary>
    /// Flex Webservice Client
    /// </summary>
    [Inject] private HttpClient HttpClient { get; set; } = null!;

    #endregion Injected Properties

    #region Rendering

    /// <summary>
    /// ButtonsOnly takes precedence over Compact. The full card is rendered only when both are
    /// false.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ButtonsOnly)
        {
            // Given sequence 0, the dashboard button opens a region there, so its internal
            // numbering cannot collide with the execute button's sequences 1 to 6 below.
            BuildDashboardButton(builder, 0);

            builder.OpenElement(1, "button");
            builder.AddAttribute(2, "type", "button");
            builder.AddAttribute(3, "class", "btn btn-link ml-1");
            builder.AddAttribute(4, "title", "Execute");
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ExecuteCommand));
            builder.AddMarkupContent(6, "<i class=\"fad fa-bolt\"></i>");
            builder.CloseElement();
            return;
        }

        if (Compact)
        {
            BuildCompactItem(builder);
            return;
        }

        BuildCard(builder);
    }

    /// <summary>
    /// Renders the add or remove button depending on whether the command is on the dashboard.
    /// </summary>
    private void BuildDashboardButton(RenderTreeBuilder builder, int sequence)
    {
        // Computed once per render and captured by the click lambda, so a click acts on the state
        // at render time. The title and icon change only after the component renders again.
        bool isOnDashboard = Settings.Commands.Contains(Data.UniqueKey);

        // The region gives the button its own sequence numbering starting at 0. This is why it can
        // be placed at sequence 0 here and at sequence 5 inside the card title.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", "btn btn-link");
        builder.AddAttribute(3, "title", isOnDashboard ? "Remove from dashboard" : "Add to dashboard");
        // Picks the delegate first, then passes Data to it. Whichever of Add or Remove is chosen
        // must have been supplied, because both default to null.
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => (isOnDashboard ? Remove : Add).Invoke(Data)));
        builder.AddMarkupContent(5, isOnDashboard ? "<i class=\"fad fa-minus\"></i>" : "<i class=\"fad fa-plus\"></i>");
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Shows an icon, the command name and a dropdown with "Execute..." and "Remove". Remove is
    /// offered without consulting Settings, unlike BuildDashboardButton.
    /// </summary>
    private void BuildCompactItem(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "dashboard-list-item media pl-1 pt-1 mb-1 align-items-stretch");
        // The newline-and-space markup strings here and below only add whitespace text between
        // elements.
        builder.AddMarkupContent(2, "<i class=\"pt-2 pl-2 pr-2 fad fa-bolt fa-lg\"></i>\r\n        ");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "media-body pt-1 pb-2");
        builder.OpenElement(5, "span");
        builder.AddAttribute(6, "class", "d-flex flex-row mt-1");
        builder.OpenElement(7, "p");
        builder.AddAttribute(8, "class", "xsmall mt-1");
        builder.OpenElement(9, "b");
        builder.AddContent(10, Data.Name);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(11, "\r\n        ");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "d-flex flex-column align-items-end");
        builder.OpenComponent<BSDropdown>(14);
        // Each nested RenderFragment gets its own builder with its own sequence space, which is
        // why numbering restarts at 0 inside every lambda.
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(dropdown =>
        {
            dropdown.OpenComponent<BSDropdownToggle>(0);
            dropdown.AddAttribute(1, "Class", "btn-link");
            dropdown.AddAttribute(2, "data-display", "static");
            dropdown.AddAttribute(3, "ChildContent", (RenderFragment)(toggle =>
                toggle.AddMarkupContent(0, "<i class=\"fad fa-ellipsis-v-alt\"></i>")));
            dropdown.CloseComponent();

            dropdown.AddMarkupContent(4, "\r\n                ");

            dropdown.OpenComponent<BSDropdownMenu>(5);
            dropdown.AddAttribute(6, "Class", "dropdown-menu-lg-right");
            dropdown.AddAttribute(7, "ChildContent", (RenderFragment)(menu =>
            {
                menu.OpenComponent<BSDropdown>(0);
                menu.AddAttribute(1, "ChildContent", (RenderFragment)(items =>
                {
                    items.OpenComponent<BSDropdownItem>(0);
                    items.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ExecuteCommand));
                    items.AddAttribute(2, "ChildContent", (RenderFragment)(item => item.AddContent(0, "Execute...")));
                    items.CloseComponent();

                    items.AddMarkupContent(3, "\r\n                        ");

                    items.OpenComponent<BSDropdownItem>(4);
                    items.AddAttribute(5, "IsDivider", true);
                    items.CloseComponent();

                    items.AddMarkupContent(6, "\r\n                        ");

                    items.OpenComponent<BSDropdownItem>(7);
                    // Invokes the parent's Remove callback directly; nothing is removed from
                    // Settings within this component.
                    items.AddAttribute(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Remove.Invoke(Data)));
                    items.AddAttribute(9, "ChildContent", (RenderFragment)(item => item.AddContent(0, "Remove")));
                    items.CloseComponent();
                }));
                menu.CloseComponent();
            }));
            dropdown.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Nests BSCard components: a body holding the title row and Execute button, then a footer
    /// holding the last-execution text.
    /// </summary>
    private void BuildCard(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BSCard>(0);
        builder.AddAttribute(1, "Class", "border");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<BSCard>(0);
            card.AddAttribute(1, "CardType", CardType.Body);
            card.AddAttribute(2, "ChildContent", (RenderFragment)(body =>
            {
                body.OpenComponent<BSCard>(0);
                body.AddAttribute(1, "CardType", CardType.Title);
                body.AddAttribute(2, "Class", "d-flex");
                body.AddAttribute(3, "ChildContent", (RenderFragment)(title =>
                {
                    title.OpenElement(0, "div");
                    title.AddAttribute(1, "class", "flex-grow-1");
                    // Falls back to "Undefined" when the command has no name.
                    title.AddContent(2, Data.Name ?? "Undefined");
                    title.CloseElement();

                    title.AddMarkupContent(3, "\r\n                ");

                    title.OpenElement(4, "div");
                    // Sequence 5 is used only as the region's position inside the title fragment,
                    // so the region's internal numbering can again start at 0.
                    BuildDashboardButton(title, 5);
                    title.CloseElement();
                }));
                body.CloseComponent();

                body.AddMarkupContent(4, "\r\n            ");

                body.OpenComponent<BSButton>(5);
                body.AddAttribute(6, "Color", Color.Light);
                body.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ExecuteCommand));
                body.AddAttribute(8, "ChildContent", (RenderFragment)(button =>
                {
                    // Data.IsExecuting is set and cleared by ExecuteCommand, so the spinner
                    // reflects a request in progress whenever a render happens during it.
                    if (Data.IsExecuting)
                    {
                        button.AddMarkupContent(0, "<span class=\"spinner-border spinner-border-sm\" role=\"status\" aria-hidden=\"true\"></span>");
                    }
                    button.AddMarkupContent(1, "                Execute\r\n            ");
                }));
                body.CloseComponent();
            }));
            card.CloseComponent();

            card.AddMarkupContent(3, "\r\n        ");

            card.OpenComponent<BSCard>(4);
            card.AddAttribute(5, "CardType", CardType.Footer);
            card.AddAttribute(6, "ChildContent", (RenderFragment)(footer =>
            {
                footer.OpenComponent<BSCard>(0);
                footer.AddAttribute(1, "CardType", CardType.Text);
                // The method group is cast to RenderFragment so the footer text is produced by
                // BuildLastExecuted.
                footer.AddAttribute(2, "ChildContent", (RenderFragment)BuildLastExecuted);
                footer.CloseComponent();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildLastExecuted(RenderTreeBuilder builder)
    {
        // Both checks must pass. A missing key, or an entry whose Executed is null, falls through
        // to "Never executed".
        if (History.TryGetValue(Data.UniqueKey, out History? history) && history.Executed.HasValue)
        {
            builder.OpenElement(0, "small");
            builder.AddAttribute(1, "class", "text-muted");
            builder.AddContent(2, "Last executed ");
            // The nullable DateTime is written as content, so it appears in its default string
            // form.
            builder.AddContent(3, history.Executed);
            builder.CloseElement();
            return;
        }

        // Uses sequence 4 so this fallback branch stays distinct from the 0 to 3 used by the
        // executed branch.
        builder.AddMarkupContent(4, "<small class=\"text-muted\">Never executed</small>");
    }

    #endregion Rendering

    #region Methods

    /// <summary>
    /// Called from every layout's execute control. The order is: confirm dialog, set the executing
    /// flag, post, record or report, then clear the flag.
    /// </summary>
    private async Task ExecuteCommand()
    {
        SweetAlertResult? result = await Mixins.Service.FireAsync(new()
        {
            Title = "Are you sure?",
            Text = $"Execute \"{Data.Name}\"?",
            Icon = SweetAlertIcon.Warning,
            ShowCancelButton = true,
            ConfirmButtonText = "Yes, execute!",
            CancelButtonText = "No"
        });

        if (result.Value != "true") { return; }

        // Only an explicit confirmation continues to the request; any dismissal stops execution
        // here.
        Data.IsExecuting = true;

        // The command's UniqueKey forms the path segment, and no request body is sent.
        JSendResponse response = await HttpClient.PostJSendAsync($"/api/v2/hardware/directcommand/{Data.UniqueKey}/execute");

        //Update the overall results && show toast
        if (response.IsSuccess())
        {
            if (History is not null)
            {
                // Example: the first successful run adds an entry with Count 1, and a second run
                // finds that entry and raises Count to 2. Each success stamps Executed with the
                // local time.
                if (History.TryGetValue(Data.UniqueKey, out History? history)) 
                { 
                    history.Count ++;
                    history.Executed = DateTime.Now;
                }
                else
                {
                    // The key is known to be absent at this point, so the entry is added.
                    History.TryAdd(Data.UniqueKey, new() { Count = 1, Executed = DateTime.Now });
                }
            }



            // No title detail is passed beyond the fixed message; the success icon marks the
            // toast.
            Mixins.DisplayToast("Direct Command Executed", null, SweetAlertIcon.Success);
        }
        else
        {
            // On a failed response the History entry is left untouched, and the response is handed
            // to DisplayError.
            Mixins.DisplayError(response);
        }
        
        // Reached after both the success and failure branches, so the spinner condition is cleared
        // either way.
        Data.IsExecuting = false;
    }

    #endregion Methods
}
