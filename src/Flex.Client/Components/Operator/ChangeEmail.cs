/*
 * Lets a signed-in operator view and change their email address. When parameters are set, the
 * current address comes from the cascaded UserInfo, or from storage if none was cascaded, and is
 * shown in bold above a text box bound to NewEmail. Clicking Save runs SaveEmail, which asks for
 * confirmation, PUTs the new address to the operator endpoint and, on success, moves it into Email
 * and clears the box. Failures are reported through the alert mixins. _savingEmail and LoadState
 * bracket the request, so a click while a save is running does nothing.
 */
using BlazorStrap;
using CurrieTechnologies.Razor.SweetAlert2;
using System.Threading.Tasks;
using DevExpress.Blazor;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects;
using Flex.Client.DataObjects.Privileges;
using Flex.Client.DataObjects.Responses;
using Flex.Client.DataObjects.Validation;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using Microsoft.AspNetCore.Components.Rendering;

namespace Flex.Client.Components.Operator;

[Authorize]
public class ChangeEmail : LoadableComponent {
    /// <summary>
    /// Optional: when no ancestor cascades a UserInfo, this stays null until OnParametersSetAsync
    /// fills it from storage.
    /// </summary>
    [CascadingParameter] UserInfo UserInfo { get; set; }

    string Email { get; set; }

    string NewEmail { get; set; }

    bool _savingEmail = false;

    protected override void BuildRenderTree(RenderTreeBuilder __builder) {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "card");
        __builder.AddMarkupContent(2, "<div class=\"card-header\"><h3 class=\"card-title\">Email</h3></div>\r\n\r\n    ");
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "card-body");
        __builder.OpenElement(5, "p");
        __builder.AddContent(6, "Your current email address is ");
        __builder.OpenElement(7, "strong");
        __builder.AddContent(8, Email);
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(9, "\r\n        <br>\r\n        ");
        __builder.OpenElement(10, "div");
        __builder.AddMarkupContent(11, "<p>New email address</p>\r\n            ");
        __builder.OpenComponent<DxTextBox>(12);
        __builder.AddAttribute(13, "SizeMode", (SizeMode?)SizeMode.Medium);
        __builder.AddAttribute(14, "Text", NewEmail);
        // Together with Text and TextExpression this forms the box's two-way binding: every edit
        // writes back into NewEmail, which SaveEmail later sends.
        __builder.AddAttribute(15, "TextChanged", EventCallback.Factory.Create<string>(this, value => { NewEmail = value; }));
        __builder.AddAttribute(16, "TextExpression", (Expression<Func<string>>)(() => NewEmail));
        __builder.CloseComponent();
        __builder.AddMarkupContent(17, "\r\n            ");
        __builder.OpenComponent<BSButton>(18);
        __builder.AddAttribute(19, "Color", Color.Secondary);
        __builder.AddAttribute(20, "Class", "mt-2");
        __builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveEmail));
        __builder.AddAttribute(22, "ChildContent", (RenderFragment)((__builder2) => {
            __builder2.AddContent(23, "Save changes");
        }));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }

    protected override async Task OnParametersSetAsync() {
        // ??= only reads storage when nothing was cascaded; if storage also yields null, Email
        // becomes null and the bold element renders empty.
        UserInfo ??= await _storage.Retrieve<UserInfo>();
        Email = UserInfo?.Email;
    }

    async Task SaveEmail() {
        // Ignores clicks while a request is in flight; the flag is raised only after the user has
        // confirmed.
        if (_savingEmail) {
            return;
        }

        if (await ConfirmAction("Are you sure you want to change your Email?")) {
            _savingEmail = true;
            LoadState.LoadingStarted();
            try {
            var result = await _httpClient.PutJSendAsync("/ui/operator/email", new OperatorUpdateInfo { Email = NewEmail });

            if (result.IsSuccess()) {
                Email = NewEmail;
                NewEmail = string.Empty;
                _mixins.DisplayToast("Email address changed successfully", null, SweetAlertIcon.Success);
            }
            else if (result.HasFailedValidation()) {
                var errors = result.Deserialize<ValidationError[]>();
                // A single error on the field named Email (nameof yields "Email") is shown as its
                // bare message in a toast. For example, one error with Field "Email" gives that
                // toast, while two errors, or one error on another field, fall through to the
                // generic error display.
                if (errors.Length == 1 && errors.First()?.Field == nameof(Email)) {
                    _mixins.DisplayToast(null, errors.First()?.Message, SweetAlertIcon.Error);
                }
                else {
                    _mixins.DisplayError(result);
                }
            }
            else {
                _mixins.DisplayError(result);
            }

            }
            finally {
            // Reached on every outcome, including an exception from the request.
            _savingEmail = false;
            LoadState.LoadingFinished();
            }
        }
    }

    /// <summary>
    /// Shows an error-icon dialog with only a confirm button, and returns true however it is
    /// closed.
    /// </summary>
    async Task<bool> WarningMessage(string message) {
        await _mixins.Service.FireAsync(new SweetAlertOptions {
            Title = "FusionX",
            Text = message,
            Icon = SweetAlertIcon.Error,
            ShowConfirmButton = true
        });

        return true;
    }

    async Task<bool> ConfirmAction(string message) {
        var val = await _mixins.Service.FireAsync(new SweetAlertOptions {
            Title = "FusionX",
            Text = message,
            Icon = SweetAlertIcon.Question,
            ShowCancelButton = true
        });

        // Only a dialog result whose Value is the string "true" counts as confirmation; any other
        // result, such as a cancel, returns false and the caller does nothing.
        if (val.Value != "true") return false;
        return true;
    }

    [Inject] IStorageCaching _storage { get; set; }

    [Inject] IAlertMixins _mixins { get; set; }

    [Inject] HttpClient _httpClient { get; set; }
}
