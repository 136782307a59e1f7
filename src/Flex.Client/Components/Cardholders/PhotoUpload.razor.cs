/*
 * Modal dialog that uploads one photo for the cardholder identified by UniqueKey. Show opens the
 * modal, and the DevExpress upload widget is built only while the modal reports IsOpen; a custom
 * drop zone and select button are wired to it through CSS selectors. An access token is fetched on
 * every parameter set and attached as a bearer header when each upload starts. When an upload
 * finishes, OnPhotoSaved is awaited and the modal closes.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using DevExpress.Blazor;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
namespace Flex.Client.Components.Cardholders
{
    [Authorize]
    public class PhotoUpload : ComponentBase
    {

        [Inject] private IAccessTokenProvider _tokenProvider { get; set; } = default!;
        [Inject] private IAlertMixins _mixins { get; set; } = default!;
        [Inject] private ILogger<PhotoCapture> _logging { get; set; } = default!;

        [Inject] private HttpClient _httpClient { get; set; } = default!;
        [Parameter] public Guid? UniqueKey { get; set; }
        [Parameter] public EventCallback OnPhotoSaved { get; set; }
        /// <summary>
        /// Assigned by the reference capture in BuildRenderTree, so Show works only after the first
        /// render.
        /// </summary>
        private BlazorStrap.BSModal _modal = default!;
        /// <summary>
        /// Drives the widget's Visible parameter: false when the modal opens, true once a file is
        /// selected.
        /// </summary>
        private bool _uploadVisible;
        /// <summary>
        /// Empty when no token is granted, and left unchanged if the token request throws.
        /// </summary>
        private string _token;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazorStrap.BSModal>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(modal =>
            {
                modal.OpenComponent<BlazorStrap.BSModalHeader>(2);
                // Clicking the header closes the modal.
                modal.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _modal.Hide(); }));
                modal.AddAttribute(4, "ChildContent", (RenderFragment)(header =>
                    header.AddMarkupContent(5, "<i class=\"fad fa-camera mr-2\"></i> Upload Photo")));
                modal.CloseComponent();
                modal.OpenComponent<BlazorStrap.BSModalBody>(7);
                modal.AddAttribute(8, "Class", "overflow-hidden");
                modal.AddAttribute(9, "ChildContent", (RenderFragment)(body =>
                {
                    // The upload widget is in the tree only while the modal is open.
                    if (_modal.IsOpen == true)
                    {
                        // The ids in this markup are the targets of the external button and drop
                        // zone selectors below, so both must change together.
                        body.AddMarkupContent(10, "<div id=\"overviewDemoDropZone\" class=\"card custom-drop-zone jumbotron w-100 m-0\"><span class=\"drop-file-icon mb-3\"></span>\r\n                <span>Drag and Drop File Here</span><span class=\"m-1\">or</span>\r\n                <button id=\"overviewDemoSelectButton\" class=\"btn border-primary btn-primary m-1\">Select File</button></div>\r\n            ");
                        body.OpenComponent<DxUpload>(11);
                        body.AddAttribute(12, "Name", "File");
                        body.AddAttribute(13, "Visible", _uploadVisible);
                        body.AddAttribute(14, "SelectedFilesChanged", EventCallback.Factory.Create<IEnumerable<UploadFileInfo>>(this, SelectedFilesChanged));
                        body.AddAttribute(15, "ExternalSelectButtonCssSelector", "#overviewDemoSelectButton");
                        body.AddAttribute(16, "ExternalDropZoneCssSelector", "#overviewDemoDropZone");
                        body.AddAttribute(17, "CssClass", "w-100");
                        body.AddAttribute(18, "ExternalDropZoneDragOverCssClass", "bg-light border-secondary text-dark");
                        // The limit is 15,000,000 bytes.
                        body.AddAttribute(19, "MaxFileSize", 15000000);
                        body.AddAttribute(20, "AllowedFileExtensions", new List<string> { ".jpg", ".jpeg", ".gif", ".png" });
                        body.AddAttribute(21, "AllowMultiFileUpload", false);
                        // A null UniqueKey interpolates as empty, giving
                        // api/v2/cardholder//upload.
                        body.AddAttribute(22, "UploadUrl", $"api/v2/cardholder/{UniqueKey}/upload");
                        body.AddAttribute(23, "FileUploaded", EventCallback.Factory.Create<FileUploadEventArgs>(this, OnFileUploaded));
                        body.AddAttribute(24, "FileUploadStart", EventCallback.Factory.Create<FileUploadStartEventArgs>(this, OnFileUploadStart));
                        body.CloseComponent();
                    }
                }));
                modal.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(25, value => _modal = (BlazorStrap.BSModal)value);
            builder.CloseComponent();
        }

        protected override async Task OnParametersSetAsync()
        {
            try
            {
                // Token request failures are swallowed, keeping the previous token.
                if ((await _tokenProvider.RequestAccessToken()).TryGetToken(out var token))
                    _token = token.Value;
                else
                    _token = string.Empty;
            }
            catch { }
        }

        public void Show()
        {
            // The widget stays hidden until a file is chosen.
            _uploadVisible = false;
            _modal.Show();
        }
        private void SelectedFilesChanged(IEnumerable<UploadFileInfo> files)
        {
            // Any selected file shows the widget, and an empty selection hides it again; the
            // re-render is queued without waiting.
            _uploadVisible = files.ToList().Count > 0;
            InvokeAsync(StateHasChanged);
        }

        private async void OnFileUploaded(FileUploadEventArgs e)
        {
            // The modal hides only after the OnPhotoSaved callback has completed.
            await OnPhotoSaved.InvokeAsync();
            _modal.Hide();
        }

        private void OnFileUploadStart(FileUploadStartEventArgs e)
        {
            // With no token, this sends "Bearer " followed by nothing.
            e.RequestHeaders.Add("Authorization", $"Bearer {_token}");
        }
    }
}
