/*
 * Runs a modal photo workflow for one cardholder. The UserMedia component captures a snapshot, the
 * Cropping component crops it, and the resulting bytes are uploaded to the cardholder's upload
 * endpoint. _mode decides which of the two child components is visible. Both stay in the render
 * tree while the modal is open, so their captured references stay valid across the switches. After
 * a successful upload, both children are reset, OnPhotoSaved is raised and the modal closes.
 * Validation failures show a warning toast, and other failures show the response error.
 */
using BlazorStrap;
using CurrieTechnologies.Razor.SweetAlert2;
using Flex.Client.Components.PhotoTaking;
using Flex.Client.DataObjects.Responses;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;

namespace Flex.Client.Components.Cardholders;

[Authorize]
public class PhotoCapture : ComponentBase
{
    [Inject]
    private IAlertMixins _mixins { get; set; } = default!;

    [Inject]
    private ILogger<PhotoCapture> _logging { get; set; } = default!;

    [Inject]
    private HttpClient _httpClient { get; set; } = default!;

    [Parameter]
    public Guid? UniqueKey { get; set; }

    [Parameter]
    public EventCallback OnPhotoSaved { get; set; }

    /// <summary>
    /// Both references are captured inside the modal body, which renders only while the modal is
    /// open, so they are unset until the dialog has been shown and rendered.
    /// </summary>
    private UserMedia _userMedia = default!;
    private Cropping _cropping = default!;
    private BSModal _modal = default!;

    /// <summary>
    /// Switches visibility of the two child components rather than adding or removing them, so each
    /// keeps its state when the user moves between capture and cropping.
    /// </summary>
    private Mode _mode = Mode.Capture;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BSModal>(0);
        builder.AddAttribute(1, "Class", "modal-partial-full");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(modal =>
        {
            modal.OpenComponent<BSModalHeader>(3);
            modal.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
            {
                // Closing from the header also resets the camera component, so a later Show starts
                // from a clean capture.
                _modal.Hide();
                await _userMedia.Reset();
            }));
            modal.AddAttribute(5, "ChildContent", (RenderFragment)(header =>
                header.AddMarkupContent(6, "<i class=\"fad fa-camera mr-2\"></i> Take Photo")));
            modal.CloseComponent();

            modal.OpenComponent<BSModalBody>(8);
            modal.AddAttribute(9, "Class", "overflow-hidden");
            modal.AddAttribute(10, "ChildContent", (RenderFragment)(body =>
            {
                // Nothing renders while the modal is closed, so the camera component is only
                // created once the dialog opens.
                if (_modal.IsOpen != true)
                    return;

                body.OpenComponent<UserMedia>(11);
                body.AddAttribute(12, "OnCropPhotoClick", EventCallback.Factory.Create<string>(this, (string snapshot) => CropPhoto(snapshot)));
                body.AddAttribute(13, "Visible", _mode == Mode.Capture);
                body.AddComponentReferenceCapture(14, value => _userMedia = (UserMedia)value);
                body.CloseComponent();

                body.OpenComponent<Cropping>(16);
                body.AddAttribute(17, "Visible", _mode == Mode.Cropping);
                body.AddAttribute(18, "OnRetakePhoto", EventCallback.Factory.Create(this, () => RetakePhoto()));
                body.AddAttribute(19, "OnSavePhoto", EventCallback.Factory.Create<byte[]>(this, (byte[] photo) => SavePhoto(photo)));
                body.AddComponentReferenceCapture(20, value => _cropping = (Cropping)value);
                body.CloseComponent();
            }));
            modal.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(21, value => _modal = (BSModal)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Resets to capture mode so reopening after an earlier crop shows the camera first.
    /// </summary>
    public void Show()
    {
        _mode = Mode.Capture;
        _modal.Show();
    }

    private Task CropPhoto(string snapshot)
    {
        // The mode changes before Cropping.Show is awaited, so the re-render after this handler
        // shows the cropper with the snapshot.
        _mode = Mode.Cropping;
        return _cropping.Show(snapshot);
    }

    private async Task RetakePhoto()
    {
        // Switches back to the camera view, resets the camera and hides the cropper.
        _mode = Mode.Capture;
        await _userMedia.Reset();
        await _cropping.Hide();
    }

    private async Task SavePhoto(byte[] photo)
    {
        // The body is a single multipart part named "File" with the file name image.png. The using
        // statement disposes the content once the method finishes.
        using var content = new MultipartFormDataContent();
        var photoContent = new ByteArrayContent(photo);
        photoContent.Headers.ContentDisposition = new("form-data")
        {
            Name = "File",
            FileName = "image.png"
        };
        content.Add(photoContent);

        var response = await _httpClient.PostJSendAsync($"api/v2/cardholder/{UniqueKey}/upload", content);
        if (response.IsSuccess())
        {
            // Cleanup and the OnPhotoSaved callback run inside a try, so an exception is logged
            // instead of raised. If it happens before Hide, the modal stays open even though the
            // upload succeeded.
            try
            {
                await _userMedia.Reset();
                await _cropping.Hide();

                await OnPhotoSaved.InvokeAsync();
                _modal.Hide();
            }
            catch (Exception exception)
            {
                _logging.LogError(exception, "Unable to reset component state after saving the image.");
            }
        }
        else if (response.HasFailedValidation())
        {
            // A validation failure gets a generic warning toast instead of the detailed error
            // shown in the else branch.
            _mixins.DisplayToast("Oops...", "Some data has been entered incorrectly", SweetAlertIcon.Warning);
        }
        else
        {
            _mixins.DisplayError(response);
        }
    }

    private enum Mode
    {
        Capture,
        Cropping
    }
}
