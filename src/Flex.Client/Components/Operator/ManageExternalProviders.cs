/*
 * Lists the external login providers linked to the operator's account and lets the operator remove
 * one. OnInitializedAsync fetches the list once from the providers endpoint into _providers.
 * BuildRenderTree draws one row per provider with a Remove button, or a single placeholder row
 * when the list is null or empty. Delete asks for confirmation, sends a DELETE for that provider's
 * Id and, on success, replaces _providers with the list returned in the response. LoadState is
 * started and finished around each request.
 */
using BlazorStrap;
using CurrieTechnologies.Razor.SweetAlert2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Flex.Client.Components.Framework;
using Flex.Client.DataObjects;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Services.Abstractions;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Rendering;

namespace Flex.Client.Components.Operator;

[Authorize]
public class ManageExternalProviders : LoadableComponent {
        
    [Inject] IAlertMixins _mixins { get; set; }

    [Inject] HttpClient _httpClient { get; set; }

    /// <summary>
    /// Holds the mixin returned by _mixins.Loading(this) in OnInitializedAsync.
    /// </summary>
    SweetAlertMixin _alert;

    /// <summary>
    /// Null until the first successful load; a failed load leaves it null, which renders the
    /// placeholder row.
    /// </summary>
    List<ExternalProvider> _providers;

    protected override void BuildRenderTree(RenderTreeBuilder __builder) {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "card");
        __builder.AddMarkupContent(2, "<div class=\"card-header\"><h3 class=\"card-title\">External Providers</h3></div>\r\n\r\n\t");
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "card-body");
        __builder.OpenElement(5, "table");
        __builder.AddAttribute(6, "class", "table table-striped");
        __builder.OpenElement(7, "thead");
        __builder.OpenElement(8, "tr");
        __builder.OpenElement(9, "th");
        __builder.AddAttribute(10, "scope", "col");
        // Humanizer turns the property name LoginProvider into the column header "Login Provider".
        __builder.AddContent(11, nameof(ExternalProvider.LoginProvider).Humanize(LetterCasing.Title));
        __builder.CloseElement();
        __builder.AddMarkupContent(12, "\r\n\t\t\t\t<th scope=\"col\"></th>");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(13, "\r\n\t\t\t");
        __builder.OpenElement(14, "tbody");
        if (_providers?.Any() ?? false) {
            foreach (var provider in _providers) {
                __builder.OpenElement(15, "tr");
                __builder.OpenElement(16, "td");
                __builder.AddContent(17, provider.LoginProvider);
                __builder.CloseElement();
                __builder.AddMarkupContent(18, "\r\n\t\t\t\t\t\t");
                __builder.OpenElement(19, "td");
                __builder.OpenComponent<BSButton>(20);
                __builder.AddAttribute(21, "Class", "float-right");
                __builder.AddAttribute(22, "Color", Color.Warning);
                // Each foreach iteration has its own provider variable, so each button's lambda
                // deletes the row it was drawn in.
                __builder.AddAttribute(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs _) => Delete(provider)));
                __builder.AddAttribute(24, "ChildContent", (RenderFragment)((__builder2) => {
                    __builder2.AddMarkupContent(25, "<i class=\"fad fa-trash mr-2\"></i>Remove");
                }));
                __builder.CloseComponent();
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }
        else {
            __builder.AddMarkupContent(26, "<tr><td class=\"mb-2 mt-2 text-uppercase text-muted\">No providers available</td></tr>");
        }
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }

    protected override async Task OnInitializedAsync() {
        await base.OnInitializedAsync();
        _alert = _mixins.Loading(this);

        LoadState.LoadingStarted();
        var path = "/ui/operator/providers";
        var resp = await _httpClient.GetJsendAsync(path);
        if (resp.IsSuccess()) {
            _providers = resp.Deserialize<List<ExternalProvider>>();
        }
        LoadState.LoadingFinished();
    }
        
    async Task Delete(ExternalProvider provider) {
        if (await ConfirmAction("Are you sure you want to remove the " + provider.LoginProvider + " provider. This action cannot be undone.")) {
            LoadState.LoadingStarted();
            var path = $"/ui/operator/provider/{provider.Id}";
            var resp = await _httpClient.DeleteJSendAsync(path);
            if (resp.IsSuccess()) {
                // The DELETE response body is read as the full remaining list, not just the
                // removed item, so the table redraws from the server's data. On failure the list
                // is left unchanged.
                _providers = resp.Deserialize<List<ExternalProvider>>();
            }
            LoadState.LoadingFinished();
        }
    }

    async Task<bool> ConfirmAction(string message) {
        var val = await _mixins.Service.FireAsync(new SweetAlertOptions {
            Title = "FusionX",
            Text = message,
            Icon = SweetAlertIcon.Question,
            ShowCancelButton = true
        });

        // Only a result Value of "true" confirms; cancelling leaves the provider in place.
        if (val.Value != "true") return false;
        return true;
    }


}
