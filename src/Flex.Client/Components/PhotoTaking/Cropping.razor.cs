/*
 * Renders a panel holding an image element and three link controls, and uses JavaScript interop
 * extensions on the captured image reference to show, close and read back a cropped photo. The
 * parent calls Show with a photo URL and Hide to close it. Both calls go through the image
 * reference, so they only reach the element after the first render has captured it. The retake
 * link forwards straight to the parent's OnRetakePhoto callback. The save link reads a data URI
 * back, decodes its base64 payload into bytes and hands them to OnSavePhoto.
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
public class Cropping : ComponentBase
{
    private ElementReference _cropperImage;
    private ElementReference _retakePhoto;
    private ElementReference _savePhoto;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", _class);

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "cropper");

        builder.OpenElement(4, "img");
        builder.AddAttribute(5, "class", "cropperImage");
        // Blazor fills this reference during render; until then _cropperImage is a default
        // reference, which Show, Hide and save all depend on.
        builder.AddElementReferenceCapture(6, element => _cropperImage = element);
        builder.CloseElement();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "align-items-end");

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "controls p-2");

        builder.OpenElement(11, "a");
        builder.AddAttribute(12, "href", "#");
        builder.AddAttribute(13, "title", "Re-Take Photo");
        // Wrapping the parent's EventCallback here means a click goes directly to the parent.
        builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRetakePhoto));
        // Without preventDefault the "#" href would navigate to the page fragment on every click.
        builder.AddEventPreventDefaultAttribute(15, "onclick", true);
        builder.AddElementReferenceCapture(16, element => _retakePhoto = element);
        builder.AddMarkupContent(17, "<i class=\"fas fa-camera\"></i>");
        builder.CloseElement();

        builder.OpenElement(18, "a");
        builder.AddAttribute(19, "href", "#");
        builder.AddAttribute(20, "class", "cropperSavePhoto");
        builder.AddAttribute(21, "title", "Save Photo");
        builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSavePhotoCallback));
        builder.AddEventPreventDefaultAttribute(23, "onclick", true);
        builder.AddElementReferenceCapture(24, element => _savePhoto = element);
        builder.AddMarkupContent(25, "<i class=\"fas fa-save\"></i>");
        builder.CloseElement();

        builder.OpenElement(26, "a");
        builder.AddAttribute(27, "href", "#");
        builder.AddAttribute(28, "class", "invisible");
        // A no-op handler plus preventDefault makes clicks on this hidden crop icon do nothing.
        builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { }));
        builder.AddEventPreventDefaultAttribute(30, "onclick", true);
        builder.AddMarkupContent(31, "<i class=\"fas fa-crop-alt\"></i>");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    [Parameter]
    public bool Visible { get; set; }

    [Parameter]
    public EventCallback OnRetakePhoto { get; set; }

    [Parameter]
    public EventCallback<byte[]> OnSavePhoto { get; set; }

    /// <summary>
    /// The photo URL is passed as-is to the CropperShow extension together with the JS runtime and
    /// logger.
    /// </summary>
    public async Task Show(string photoUrl)
    {
        await _cropperImage.CropperShow(_javaScript, _logger, photoUrl);
    }

    public async Task Hide()
    {
        await _cropperImage.CropperClose(_javaScript, _logger);
    }

    private async Task OnSavePhotoCallback()
    {
        var photoUrl = await _cropperImage.CropperSavePhoto(_javaScript, _logger);

        // A null or empty result ends the save silently, so OnSavePhoto is never raised with empty
        // data.
        if (string.IsNullOrEmpty(photoUrl))
        {
            return;
        }

        // Strip off the data uri prefix to get the base64 encoded photo data
        var base64Prefix = photoUrl.IndexOf(',') + 1;

        // For "data:image/png;base64,XXXX" the comma index plus one points just past the comma, so
        // only "XXXX" is decoded; a four-character payload yields 3 bytes. With no comma IndexOf
        // returns -1, the start becomes 0 and the whole string is decoded. Text that is not valid
        // base64 makes Convert.FromBase64String throw a FormatException.
        var photoData = Convert.FromBase64String(photoUrl[base64Prefix..]);

        await OnSavePhoto.InvokeAsync(photoData);
    }

    /// <summary>
    /// Adds "d-none" only while Visible is false, so the panel stays in the DOM but is hidden.
    /// </summary>
    private string _class
    {
        get
        {
            var css = new CssBuilder()
                .AddClass("d-none", !Visible)
            ;

            return css.Build();
        }
    }

    [Inject]
    private ILogger<Cropping> _logger { get; set; }
    [Inject]
    private IJSRuntime _javaScript { get; set; }
}
