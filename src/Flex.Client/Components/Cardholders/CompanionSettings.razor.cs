/*
 * Lets a user view and edit companion settings in a modal dialog, exchanging JSend-style requests
 * with a service on localhost. Show opens the modal, fetches the config and enables change
 * tracking. Save posts the config back and closes the modal on success. AvailablePrinters lists
 * printer names from the same service. Each request is wrapped in load-state calls.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Flex.Client.Services.Abstractions;

namespace Flex.Client.Components.Cardholders;

public partial class CompanionSettings {
    [Inject] IAlertMixins Mixins { get; set; }
    [Inject] HttpClient HttpClient { get; set; }

    // Config
    Flex.Client.DataObjects.Companion.Config config = new();

    async Task Save() {
        if (!config.IsChanged) {
            modal.Hide();
            _showing = false;
        }

        LoadState.LoadingStarted();
        var response = await HttpClient.PostJSendAsync("http://localhost:47926/companion/config", config);
        if ( response.IsSuccess() ) {
            Mixins.DisplayToast("Settings Saved", null, CurrieTechnologies.Razor.SweetAlert2.SweetAlertIcon.Success);
            modal.Hide();
            _showing = false;
        } else {
            // The service's message is appended so the cause reaches the user.
            Mixins.DisplayToast("Oops...", "Something went wrong!\r\n" + response.Message, CurrieTechnologies.Razor.SweetAlert2.SweetAlertIcon.Error);
        }
        LoadState.LoadingFinished();
    }

    BlazorStrap.BSModal modal;
    bool _showing;

    public async Task Show() {
        // Opens the modal before the request, so it is visible while loading runs.
        modal.Show();
        LoadState.LoadingStarted();
        _showing = true;
        var response = await HttpClient.GetJsendAsync("http://localhost:47926/companion/config");
        if ( response.IsSuccess() ) {
            // On a failed fetch, config keeps its previous or default instance.
            config = response.Deserialize<Flex.Client.DataObjects.Companion.Config>();
            // Tracking is enabled on the freshly loaded config before editing begins; Save reads
            // IsChanged.
            config.Track = true;
            config.BeginEdit();
        }
        LoadState.LoadingFinished();
    }

    async Task<IEnumerable<string>> AvailablePrinters( CancellationToken ct = default ) {
        var response = await HttpClient.GetJsendAsync("http://localhost:47926/badging/printers");
        if ( response.IsSuccess() ) {
            return response.Deserialize<string[]>();
        }
        // On failure an empty sequence is returned instead of throwing, so the caller simply gets
        // no printers.
        return Array.Empty<string>();
    }
}
