// Stand-in for CurrieTechnologies.Razor.SweetAlert2 (not served here): the service, its options and
// results; wwwroot/sweetAlert2.min.js draws the popups as plain HTML.
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace CurrieTechnologies.Razor.SweetAlert2
{
    public enum SweetAlertTheme { Default, Bootstrap4 }

    public enum DismissReason { Cancel, Backdrop, Close, Esc, Timer }

    public enum SweetAlertPosition { Top, TopStart, TopEnd, Center, CenterStart, CenterEnd, Bottom, BottomStart, BottomEnd }

    public class SweetAlertServiceOptions
    {
        /// <summary>
        /// This stub keeps the theme but never uses it, while the library styles its popups with
        /// the chosen theme.
        /// </summary>
        public SweetAlertTheme Theme { get; set; }
    }

    /// <summary>An icon by its name ("success", "error", ...).</summary>
    public class SweetAlertIcon
    {
        public static readonly SweetAlertIcon Success = new("success");
        public static readonly SweetAlertIcon Error = new("error");
        public static readonly SweetAlertIcon Warning = new("warning");
        public static readonly SweetAlertIcon Info = new("info");
        public static readonly SweetAlertIcon Question = new("question");

        private SweetAlertIcon(string value) => Value = value;

        public string Value { get; }

        public static explicit operator SweetAlertIcon(string value) => value == null ? null : new SweetAlertIcon(value);

        public override string ToString() => Value;
    }

    public class SweetAlertCustomClass
    {
        public string Popup { get; set; }
    }

    /// <summary>A .NET callback that runs when the popup opens, on the receiving component.</summary>
    public class SweetAlertCallback
    {
        public SweetAlertCallback(Func<Task> callback, object receiver = null)
        {
            Callback = EventCallback.Factory.Create(receiver, callback);
        }

        internal EventCallback Callback { get; }
    }

    public class SweetAlertOptions
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Html { get; set; }
        public SweetAlertIcon Icon { get; set; }
        public bool? Toast { get; set; }
        public SweetAlertPosition? Position { get; set; }
        public int? Timer { get; set; }
        public bool? TimerProgressBar { get; set; }
        public bool? ShowConfirmButton { get; set; }
        public bool? ShowCancelButton { get; set; }
        public string ConfirmButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public string ConfirmButtonAriaLabel { get; set; }
        public bool? AllowOutsideClick { get; set; }
        public bool? AllowEnterKey { get; set; }
        public bool? AllowEscapeKey { get; set; }
        public SweetAlertCustomClass CustomClass { get; set; }
        public SweetAlertCallback DidOpen { get; set; }

        /// <summary>These options with the given ones laid over them (set values win).</summary>
        internal SweetAlertOptions With(SweetAlertOptions over) => new()
        {
            Title = over.Title ?? Title,
            Text = over.Text ?? Text,
            Html = over.Html ?? Html,
            Icon = over.Icon ?? Icon,
            Toast = over.Toast ?? Toast,
            Position = over.Position ?? Position,
            Timer = over.Timer ?? Timer,
            TimerProgressBar = over.TimerProgressBar ?? TimerProgressBar,
            ShowConfirmButton = over.ShowConfirmButton ?? ShowConfirmButton,
            ShowCancelButton = over.ShowCancelButton ?? ShowCancelButton,
            ConfirmButtonText = over.ConfirmButtonText ?? ConfirmButtonText,
            CancelButtonText = over.CancelButtonText ?? CancelButtonText,
            ConfirmButtonAriaLabel = over.ConfirmButtonAriaLabel ?? ConfirmButtonAriaLabel,
            AllowOutsideClick = over.AllowOutsideClick ?? AllowOutsideClick,
            AllowEnterKey = over.AllowEnterKey ?? AllowEnterKey,
            AllowEscapeKey = over.AllowEscapeKey ?? AllowEscapeKey,
            CustomClass = over.CustomClass ?? CustomClass,
            DidOpen = over.DidOpen ?? DidOpen
        };

        internal object ToScript() => new
        {
            title = Title,
            text = Text,
            html = Html,
            icon = Icon?.Value,
            toast = Toast ?? false,
            position = Position?.ToString(),
            timer = Timer,
            timerProgressBar = TimerProgressBar ?? false,
            showConfirmButton = ShowConfirmButton ?? true,
            showCancelButton = ShowCancelButton ?? false,
            confirmButtonText = ConfirmButtonText ?? "OK",
            cancelButtonText = CancelButtonText ?? "Cancel",
            confirmButtonAriaLabel = ConfirmButtonAriaLabel,
            allowOutsideClick = AllowOutsideClick ?? true,
            allowEnterKey = AllowEnterKey ?? true,
            allowEscapeKey = AllowEscapeKey ?? true,
            popupClass = CustomClass?.Popup
        };
    }

    /// <summary>How a popup was closed: Value "true" when confirmed, else the dismiss reason.</summary>
    public class SweetAlertResult
    {
        public string Value { get; set; }
        public DismissReason? Dismiss { get; set; }
    }

    internal class ScriptResult
    {
        public bool IsConfirmed { get; set; }
        public string Dismiss { get; set; }
    }

    public class SweetAlertService
    {
        private const string Script = "flexSweetAlert";
        private readonly IJSRuntime _jsRuntime;

        public SweetAlertService(IJSRuntime jsRuntime, SweetAlertServiceOptions options)
        {
            _jsRuntime = jsRuntime;
            Options = options;
        }

        public SweetAlertServiceOptions Options { get; }

        /// <summary>Opens the popup and waits until it is confirmed, dismissed or closed.</summary>
        public async Task<SweetAlertResult> FireAsync(SweetAlertOptions options)
        {
            var id = await _jsRuntime.InvokeAsync<int>($"{Script}.open", options.ToScript());
            if (options.DidOpen != null) await options.DidOpen.Callback.InvokeAsync();
            var result = await _jsRuntime.InvokeAsync<ScriptResult>($"{Script}.result", id);
            return result.IsConfirmed
                ? new SweetAlertResult { Value = "true" }
                : new SweetAlertResult { Dismiss = Enum.TryParse<DismissReason>(result.Dismiss, true, out var reason) ? reason : DismissReason.Close };
        }

        public Task<SweetAlertResult> FireAsync(string title, string text = null, SweetAlertIcon icon = null) =>
            FireAsync(new SweetAlertOptions { Title = title, Text = text, Icon = icon });

        public SweetAlertMixin Mixin(SweetAlertOptions options) => new(this, options);

        /// <summary>Replaces the buttons of the open popup with a spinner.</summary>
        public Task ShowLoadingAsync() => _jsRuntime.InvokeVoidAsync($"{Script}.showLoading").AsTask();

        public Task<bool> IsLoadingAsync() => _jsRuntime.InvokeAsync<bool>($"{Script}.isLoading").AsTask();

        /// <summary>
        /// Only Title, Text and Html reach the open popup in this stub, while the library's update
        /// also passes on the other options that can be changed on an open popup.
        /// </summary>
        public Task UpdateAsync(SweetAlertOptions options) =>
            _jsRuntime.InvokeVoidAsync($"{Script}.update", new { title = options.Title, text = options.Text, html = options.Html }).AsTask();

        public Task CloseAsync() => _jsRuntime.InvokeVoidAsync($"{Script}.close").AsTask();
    }

    /// <summary>A service whose popups start from the given options.</summary>
    public class SweetAlertMixin
    {
        private readonly SweetAlertService _service;
        private readonly SweetAlertOptions _options;

        public SweetAlertMixin(SweetAlertService service, SweetAlertOptions options)
        {
            _service = service;
            _options = options;
        }

        public Task<SweetAlertResult> FireAsync(SweetAlertOptions options) => _service.FireAsync(_options.With(options));

        public Task<SweetAlertResult> FireAsync(string title, string text = null, SweetAlertIcon icon = null) =>
            FireAsync(new SweetAlertOptions { Title = title, Text = text, Icon = icon });

        public Task<bool> IsLoadingAsync() => _service.IsLoadingAsync();

        public Task UpdateAsync(SweetAlertOptions options) => _service.UpdateAsync(options);

        public Task CloseAsync() => _service.CloseAsync();
    }

    public static class SweetAlertServiceCollectionExtensions
    {
        public static IServiceCollection AddSweetAlert2(this IServiceCollection services, Action<SweetAlertServiceOptions> configure = null)
        {
            var options = new SweetAlertServiceOptions();
            configure?.Invoke(options);
            services.AddSingleton(options);
            return services.AddScoped<SweetAlertService>();
        }
    }
}
