/*
 * Runs an acknowledge, clear or dismiss action for one alarm. If the user's right for that alarm's
 * priority requires it, the component first collects dispatch text in a modal. Each public action
 * method records the action in a shared field and calls Process, which stores the alarm, resets
 * the text and then either shows the modal or posts at once. In the modal the text comes from a
 * combo box of configured acknowledgment texts or from a free text box. Save posts it to the
 * hardware alarm endpoint and hides the modal only on success. The alarm and action live in
 * fields, so a new call replaces the previous one.
 */
using BlazorStrap;
using DevExpress.Blazor;
using Flex.API.DataObjects;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.DataObjects.Settings;
using Flex.Client.Services.Abstractions;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Net.Http;
using System.Text;

namespace Flex.Client.Components.Transactions;

[Authorize]
public class AlarmHandling :LoadableComponent
{
    [CascadingParameter] private Task<AuthenticationState> authenticationStateTask { get; set; } = null!;
    [Inject] private HttpClient HttpClient { get; set; } = null!;
    [Inject] private IStorageCaching Storage { get; set; } = null!;

    enum State { Acknowledge, Dismiss, Clear }

    private UserInfo? _userInfo;
    /// <summary>
    /// Filled by the component reference capture during rendering, so Show and Hide reach the modal
    /// only after the first render.
    /// </summary>
    private BSModal modal = null!;
    private State state;
    private Alarm data = null!;

    private bool requireDispatchText;
    private bool predefinedDispatchText;
    private string? dispatchText;

    private string[] acknowledgments = null!;

    /// <summary>
    /// Keeps the save button disabled until some non-empty text has been chosen or typed.
    /// </summary>
    private bool CanProceed => !string.IsNullOrEmpty(dispatchText);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BSModal>(0);
        builder.AddAttribute(1, "IsCentered", true);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<Loading>(3);
            content.AddAttribute(4, "LoadStateProvider", LoadStateProvider);
            content.CloseComponent();

            // Header, body and footer appear only for an action that needs dispatch text;
            // otherwise the modal holds just the loading indicator.
            if (data != null && requireDispatchText)
            {
                content.OpenComponent<BSModalHeader>(5);
                content.AddAttribute(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Hide()));
                content.AddAttribute(7, "ChildContent", (RenderFragment)(header => header.AddContent(8, "Dispatch Text")));
                content.CloseComponent();

                content.OpenComponent<BSModalBody>(9);
                content.AddAttribute(10, "ChildContent", (RenderFragment)BuildBody);
                content.CloseComponent();

                content.OpenComponent<BSModalFooter>(11);
                content.AddAttribute(12, "ChildContent", (RenderFragment)(footer =>
                {
                    footer.OpenComponent<BSButton>(13);
                    footer.AddAttribute(14, "Color", Color.Danger);
                    footer.AddAttribute(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Hide()));
                    footer.AddAttribute(16, "ChildContent", (RenderFragment)(button => button.AddContent(17, "Close")));
                    footer.CloseComponent();

                    footer.OpenComponent<BSButton>(18);
                    footer.AddAttribute(19, "Color", Color.Success);
                    footer.AddAttribute(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Save()));
                    footer.AddAttribute(21, "IsDisabled", !CanProceed);
                    footer.AddAttribute(22, "ChildContent", (RenderFragment)(button =>
                        button.AddContent(23, state.Humanize().Transform(To.TitleCase))));
                    footer.CloseComponent();
                }));
                content.CloseComponent();
            }
        }));
        builder.AddComponentReferenceCapture(24, reference => modal = (BSModal)reference);
        builder.CloseComponent();
    }

    private void BuildBody(RenderTreeBuilder body)
    {
        body.OpenComponent<DxFormLayout>(0);
        body.AddAttribute(1, "CaptionPosition", CaptionPosition.Horizontal);
        body.AddAttribute(2, "ChildContent", (RenderFragment)(layout =>
        {
            // While settings are still loading, an empty div stands in, so the form never shows a
            // list that is not yet filled.
            if (LoadState.IsLoading)
            {
                layout.AddMarkupContent(3, "<div></div>");
                return;
            }

            // The combo box and the text box both send edits through DispatchTextChanged, so
            // CanProceed treats either source the same way.
            if (predefinedDispatchText)
            {
                layout.OpenComponent<DxFormLayoutItem>(4);
                layout.AddAttribute(5, "Caption", "Please select a dispatch text message...");
                layout.AddAttribute(6, "ColSpanMd", 12);
                layout.AddAttribute(7, "Template", (RenderFragment<object>)(context => item =>
                {
                    item.OpenComponent<DxComboBox<string, string>>(8);
                    item.AddAttribute(9, "Data", acknowledgments);
                    item.AddAttribute(10, "Value", dispatchText);
                    item.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DispatchTextChanged(value)));
                    item.CloseComponent();
                }));
                layout.CloseComponent();
                return;
            }

            layout.OpenComponent<DxFormLayoutItem>(12);
            layout.AddAttribute(13, "Caption", "Enter Dispatch text...");
            layout.AddAttribute(14, "ColSpanMd", 12);
            layout.AddAttribute(15, "Template", (RenderFragment<object>)(context => item =>
            {
                item.OpenComponent<DxTextBox>(16);
                item.AddAttribute(17, "Text", dispatchText);
                item.AddAttribute(18, "TextChanged", EventCallback.Factory.Create<string>(this, DispatchTextChanged));
                item.CloseComponent();
            }));
            layout.CloseComponent();
        }));
        body.CloseComponent();
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        _userInfo = await Storage.Retrieve<UserInfo>();
    }

    private void Hide()
    {
        if (modal != null)
        {
            modal.Hide();
            InvokeAsync(StateHasChanged);
        }
    }

    private async Task Process(Alarm alarm)
    {
        data = alarm;

        // Cleared for every alarm, so text entered for an earlier alarm is not posted with this
        // one.
        dispatchText = null!;
        // Expects _userInfo to have been loaded by OnParametersSetAsync; the right checked depends
        // on the alarm's priority through PriorityToRight.
        requireDispatchText = _userInfo![alarm.PriorityToRight(UserRights.RQRDISPTXT1)].AsBool();

        if (requireDispatchText)
        {
            modal.Show();

            // Loading state spans the settings read, so the body shows a placeholder instead of
            // the form until the list is ready.
            LoadState.LoadingStarted();

            var settings = await Storage.Retrieve<Settings>();
            // The predefined list is used only when the setting is on and at least one
            // acknowledgment exists; otherwise the user types free text.
            predefinedDispatchText = settings.PredefinedDispatchers is true && settings.Acknowledgments is not null && settings.Acknowledgments.Any();
            if (predefinedDispatchText)
            {
                acknowledgments = settings.Acknowledgments!
                    .Select(p => p.AcknowledgmentText)
                    .ToArray();
            }
            
            LoadState.LoadingFinished();

            await InvokeAsync(StateHasChanged);
        }
        else
        {
            // No text is needed, so the action is posted at once with an empty body.
            await Save();
        }
    }

    public Task Acknowledge(Alarm alarm)
    {
        // The action has to be set before Process runs, because Save builds the URL from it.
        state = State.Acknowledge;

        return Process(alarm);
    }

    public Task Dismiss(Alarm alarm)
    {
        state = State.Dismiss;

        return Process(alarm);
    }

    public Task Clear(Alarm alarm)
    {
        state = State.Clear;

        return Process(alarm);
    }

    private async Task Save()
    {
        // The last URL segment is the action name in lower case; Dismiss on an alarm whose
        // UniqueId is 42 posts to api/v2/hardware/alarm/42/dismiss.
        var action = $"api/v2/hardware/alarm/{data.UniqueId}/{state.Humanize().ToLower()}";
        // A null text is sent as an empty plain-text body encoded as ASCII.
        var content = new StringContent(dispatchText == null  ? string.Empty : dispatchText, Encoding.ASCII, "text/plain");
        var result = await HttpClient.PostAsync(action, content);
        // On a failed response the modal stays open, so the user can retry or close it.
        if (result.IsSuccessStatusCode)
        {
            Hide();
        }
    }

    private void DispatchTextChanged(string value)
    {
        // Re-rendering refreshes the save button's disabled state, which comes from CanProceed.
        dispatchText = value;

        InvokeAsync(StateHasChanged);
    }
}
