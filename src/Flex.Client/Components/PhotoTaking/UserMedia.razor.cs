/*
 * Shows a camera preview with a device picker and buttons to take, delete and crop a snapshot,
 * driving the browser camera through JavaScript interop extensions. On initialization it loads the
 * video devices, sets State from the result and restores the last used device id from localStorage
 * without storing it again. Choosing a camera stores its id, starts the stream and shows the
 * video. TakePhoto stores the snapshot string drawn via the canvas, hides the video and pauses it,
 * while Reset clears the snapshot and resumes. The snapshot field drives the background style, the
 * snapshot visibility and the disabled state of Delete and Crop.
 */
using BlazorComponentUtilities;
using Flex.Client.Components.PhotoTaking;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace Flex.Client.Components.PhotoTaking;

[Authorize]
public class UserMedia : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Despite its name this is the localStorage key under which the chosen device id is kept, not
    /// a device id itself.
    /// </summary>
    private const string DefaultDeviceId = "default-device-id";

    /// <summary>
    /// Toggles the "visible" class on the video element; TakePhoto clears it and SelectCamera and
    /// Reset set it.
    /// </summary>
    protected bool ShowVideo;
    /// <summary>
    /// Compared with each device id during render to mark the matching dropdown item "active".
    /// </summary>
    private string _activeCamera;

    private ElementReference _videoElement;
    private ElementReference _canvasElement;
    private ElementReference _snapshotElement;

    /// <summary>
    /// Null or empty means no photo. Otherwise it is placed inside a CSS url() and passed on by the
    /// crop link.
    /// </summary>
    private string _snapshot;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", _class);

        builder.OpenElement(2, "video");
        builder.AddAttribute(3, "class", _videoClass);
        builder.AddElementReferenceCapture(4, element => _videoElement = element);
        builder.CloseElement();

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", _snapshotClass);
        builder.AddAttribute(7, "style", _snapshotStyle);
        builder.AddElementReferenceCapture(8, element => _snapshotElement = element);
        builder.CloseElement();

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "controls");

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "dropdown dropup");

        builder.OpenElement(13, "a");
        builder.AddAttribute(14, "href", "#");
        builder.AddAttribute(15, "id", "dropdownMenuButton");
        builder.AddAttribute(16, "data-toggle", "dropdown");
        builder.AddAttribute(17, "aria-haspopup", "true");
        builder.AddAttribute(18, "aria-expanded", "false");
        builder.AddAttribute(19, "title", "Settings");
        builder.AddEventPreventDefaultAttribute(20, "onclick", true);
        builder.AddMarkupContent(21, "<i class=\"fad fa-cog\"></i>");
        builder.CloseElement();

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "dropdown-menu");
        builder.AddAttribute(24, "aria-labelledby", "dropdownMenuButton");

        // HasDevices is true only for FoundCameras, so a null or empty device list renders an
        // empty menu.
        if (HasDevices)
        {
            foreach (var device in Devices)
            {
                // Sequence numbers 25 to 31 repeat on every loop pass, which Blazor allows. With
                // no key set, items are matched by position when the device list changes.
                builder.OpenElement(25, "a");
                builder.AddAttribute(26, "href", "#");
                builder.AddAttribute(27, "class", "dropdown-item " + (_activeCamera == device.DeviceId ? "active" : ""));
                builder.AddAttribute(28, "id", device.DeviceId);
                // The foreach variable is fresh on each pass, so every item's lambda selects its
                // own device, and persist is true so the choice is remembered.
                builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await SelectCamera(device.DeviceId, true)));
                builder.AddEventPreventDefaultAttribute(30, "onclick", true);
                builder.AddContent(31, device.Label);
                builder.CloseElement();
            }
        }

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(32, "a");
        builder.AddAttribute(33, "href", "#");
        builder.AddAttribute(34, "title", "Delete Photo");
        // "disabled" is added while _snapshot is null or empty, so Delete and Crop look
        // unavailable until a photo exists.
        builder.AddAttribute(35, "class", _photoAvailableClass);
        builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Reset));
        builder.AddEventPreventDefaultAttribute(37, "onclick", true);
        builder.AddMarkupContent(38, "<i class=\"fad fa-trash\"></i>");
        builder.CloseElement();

        builder.OpenElement(39, "a");
        builder.AddAttribute(40, "href", "#");
        builder.AddAttribute(41, "class", "userMediaTakePhoto");
        builder.AddAttribute(42, "title", "Take Photo");
        builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TakePhoto));
        builder.AddEventPreventDefaultAttribute(44, "onclick", true);
        builder.AddMarkupContent(45, "<i class=\"fad fa-camera\"></i>");
        builder.CloseElement();

        builder.OpenElement(46, "a");
        builder.AddAttribute(47, "href", "#");
        builder.AddAttribute(48, "title", "Crop Photo");
        builder.AddAttribute(49, "class", _photoAvailableClass);
        // The lambda reads _snapshot when clicked, so the parent receives the current photo, not
        // the one present at render time.
        builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCropPhotoClick.InvokeAsync(_snapshot)));
        builder.AddEventPreventDefaultAttribute(51, "onclick", true);
        builder.AddMarkupContent(52, "<i class=\"fad fa-crop-alt\"></i>");
        builder.CloseElement();

        builder.CloseElement();

        // This canvas is handed to the TakePhoto extension along with the video element.
        builder.OpenElement(53, "canvas");
        builder.AddElementReferenceCapture(54, element => _canvasElement = element);
        builder.CloseElement();

        builder.CloseElement();
    }

    [Parameter]
    public EventCallback<string> OnCropPhotoClick { get; set; }

    [Parameter]
    public bool Visible { get; set; }

    private string _class
    {
        get
        {
            var css = new CssBuilder("userMedia h-100 w-100")
                .AddClass("d-none", !Visible)
            ;

            return css.Build();
        }
    }

    protected Device[] Devices { get; private set; }
    protected CameraState State { get; private set; }

    protected bool HasDevices => State == CameraState.FoundCameras;
    protected bool IsLoading => State == CameraState.LoadingCameras;

    private string _snapshotStyle
    {
        get
        {
            // With _snapshot "data:image/png;base64,XXXX" this yields background:
            // url(data:image/png;base64,XXXX) center center no-repeat. With an empty snapshot no
            // background style is added.
            var css = new StyleBuilder()
              .AddStyle("background", $"url({_snapshot}) center center no-repeat",
                  !string.IsNullOrEmpty(_snapshot));
            return css.Build();
        }
    }

    private string _snapshotClass
    {
        get
        {
            var css = new CssBuilder("userMediaSnap h-100 w-100")
              .AddClass("visible", !string.IsNullOrEmpty(_snapshot));
            return css.Build();
        }
    }

    private string _videoClass
    {
        get
        {
            var css = new CssBuilder("userMediaVideo playsinline autoplay")
              .AddClass("visible", ShowVideo);
            return css.Build();
        }
    }

    private string _photoAvailableClass
    {
        get
        {
            var css = new CssBuilder()
              .AddClass("disabled", string.IsNullOrEmpty(_snapshot));
            return css.Build();
        }
    }

    protected override async Task OnInitializedAsync()
    {
        Devices = await _javaScript.GetVideoDevicesAsync();

        // A null or zero-length result sets NoCamerasFound; any other result sets FoundCameras.
        State = Devices is not null && Devices.Length > 0 ? CameraState.FoundCameras : CameraState.NoCamerasFound;

        // Only the restore step is guarded. An exception from GetVideoDevicesAsync above is not
        // caught here.
        try
        {
            var lastDeviceId = await _javaScript.PersistGetAsync<string>(DefaultDeviceId, "localStorage");

            if (!string.IsNullOrWhiteSpace(lastDeviceId))
            {
                // persist is false because the id was just read from storage and does not need
                // writing back.
                await SelectCamera(lastDeviceId, false);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Unable to determine default device.");
        }
    }

    protected async ValueTask SelectCamera(string deviceId, bool persist = true)
    {
        if (persist)
        {
            // The id is written to storage before the stream is started.
            await _javaScript.PersistSetAsync(DefaultDeviceId, deviceId, "localStorage");
        }

        _activeCamera = deviceId;
        await _videoElement.StartVideo(_javaScript, _logger, deviceId);
        ShowVideo = true;
    }

    protected async Task TakePhoto()
    {
        // The frame is captured before the video is paused, so the snapshot reflects the live
        // stream.
        _snapshot = await _videoElement.TakePhoto(_javaScript, _logger, _canvasElement);
        ShowVideo = false;

        await _videoElement.PauseVideo(_javaScript, _logger);
    }

    public async ValueTask DisposeAsync()
    {
        await _videoElement.DisposeUserMedia(_javaScript, _logger);
    }

    /// <summary>
    /// Reset is public and may be called from outside a UI event, where Blazor does not re-render
    /// on its own, so StateHasChanged is queued through InvokeAsync on the renderer's context.
    /// </summary>
    public async Task Reset()
    {
        ShowVideo = true;
        _snapshot = null;
        await _videoElement.ResumeVideo(_javaScript, _logger);
        await InvokeAsync(StateHasChanged);
    }

    [Inject]
    private ILogger<UserMedia> _logger { get; set; }
    [Inject]
    private IJSRuntime _javaScript { get; set; }
}
