/*
 * Declares the client's alert surface over SweetAlert2: the underlying service, mixins for toasts
 * and loading popups, a one-call toast with optional title, message and icon, and error popups.
 */
using CurrieTechnologies.Razor.SweetAlert2;
using Flex.Client.DataObjects.Responses;

namespace Flex.Client.Services.Abstractions;

/// <summary>
/// The alerts, toasts and error popups of the client; see <see cref="AlertMixins"/>.
/// </summary>
public interface IAlertMixins
{
    SweetAlertService Service { get; }

    SweetAlertMixin Toast();

    void DisplayToast(string? title = null, string? message = null, SweetAlertIcon? icon = null);

    SweetAlertMixin Loading(ComponentBase? receiver = null);

    void DisplayError(string error, string? html = null, Action<SweetAlertOptions>? options = null);

    void DisplayError(string message, string? html = null, string? customClass = null, Action<SweetAlertOptions>? configure = null);

    /// <summary>
    /// This overload takes a whole JSend reply instead of the error text.
    /// </summary>
    void DisplayError(JSendResponse response, Action<SweetAlertOptions>? configure = null);
}
