/*
 * Exposes browser-side widgets to Blazor code as extension methods on ElementReference, each
 * passing the element and any extra arguments to a function under the JavaScript flex namespace
 * through IJSRuntime and awaiting it. The widgets are a JSON editor, Bootstrap collapse and
 * toggle, Tippy tooltips, a Muuri layout, an image viewer, dashboards, reports, camera capture and
 * a cropper. The JSON editor, Bootstrap and Tippy methods let interop exceptions reach the caller.
 * Every method from the Muuri group onward catches them, logs them through the supplied ILogger
 * and returns normally. The class holds no state of its own, so pairing setup calls with their
 * dispose or destroy counterparts is left to the calling component.
 */
using Flex.Client.DataObjects.Privileges;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace Microsoft.AspNetCore.Components;

public static class ElementReferenceExtensions
{
    #region JsonEditor

    /// <summary>
    /// Both the element reference and a separate id string go to the JS function, along with the
    /// starting JSON text; an interop failure is thrown to the caller.
    /// </summary>
    public static async Task JsonEditorCreateByElementId(this ElementReference self, IJSRuntime runtime, string id, string initialJson)
    {
        await runtime.InvokeVoidAsync("flex.jsoneditor.createByElementId", self, id, initialJson);
    }

    #endregion
    #region Bootstrap integration

    /// <summary>
    /// The enum member's name is lowercased before sending, so a member named Show would arrive in
    /// JavaScript as "show"; renaming a member changes the string the JS side receives.
    /// </summary>
    public static async Task Collapse(this ElementReference self, IJSRuntime runtime, CollapseAction action)
    {
        await runtime.InvokeVoidAsync("flex.bootstrap.collapse", self, action.ToString().ToLower());
    }
    public static async Task BootstrapToggle(this ElementReference self, IJSRuntime runtime)
    {
        await runtime.InvokeVoidAsync("flex.bootstrap.toggle", self);
    }

    #endregion
    #region Tippy integration

    /// <summary>
    /// Like the other Tippy calls below, this passes only the element and has no catch, so a
    /// failing JS call throws at the awaiting component.
    /// </summary>
    public static async Task TippyByTemplate(this ElementReference self, IJSRuntime runtime)
    {
        await runtime.InvokeVoidAsync("flex.tippy.byTemplate", self);
    }
    public static async Task TippyByElement(this ElementReference self, IJSRuntime runtime)
    {
        await runtime.InvokeVoidAsync("flex.tippy.byElement", self);
    }
    public static async Task TippyHide(this ElementReference self, IJSRuntime runtime)
    {
        await runtime.InvokeVoidAsync("flex.tippy.hide", self);
    }

    #endregion
    #region Muuri integration

    /// <summary>
    /// When options is omitted, null is sent to the JS init function, not an empty object.
    /// </summary>
    public static async Task MuuriInit(this ElementReference self, IJSRuntime runtime, ILogger logger, object? options = null)
    {
        try
        {
            await runtime.InvokeVoidAsync("flex.muuri.init", self, options);
        }
        catch (Exception e)
        {
            // Catching Exception also absorbs JSException, JSDisconnectedException and task
            // cancellation, so the caller never learns that the call failed; every method below
            // repeats this pattern.
            logger.LogError(e, "Error executing javascript runtime");
        }
    }
    public static async Task MuuriRefreshLayout(this ElementReference self, IJSRuntime runtime, ILogger logger)
    {
        try
        {
            await runtime.InvokeVoidAsync("flex.muuri.refreshLayout");
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error executing javascript runtime");
        }
    }
    public static async Task MuuriRefreshItemLayout(this ElementReference self, IJSRuntime runtime, ILogger logger)
    {
        try
        {
            await runtime.InvokeVoidAsync("flex.muuri.refreshItemLayout", self);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error executing javascript runtime");
        }
    }

    #endregion
    #region IV Viewer

    /// <summary>
    /// Options follow the same rule as MuuriInit and are sent as null when omitted.
    /// </summary>
    public static async Task IvViewerCreate(this ElementReference self, IJSRuntime runtime, ILogger logger, object? options = null)
    {
        try
        {
            await runtime.InvokeVoidAsync("flex.ivViewer.create", self, options);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error executing javascript runtime");
        }
    }
    /// <summary>
    /// imgSrc is passed as given with no checks, so an empty string still reaches the JS loader.
    /// </summary>
    public static async Task IvViewerLoad(this ElementReference self, IJSRuntime runtime, ILogger logger, string imgSrc)
    {
        try
        {
            await runtime.InvokeVoidAsync("flex.ivViewer.load", self, imgSrc);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error executing javascript runtime");
        }
    }
    public static async Task IvViewerDestroy(this ElementReference self, IJSRuntime runtime, ILogger logger)
    {
        try
        {
            await runtime.InvokeVoidAsync("flex.ivViewer.destroy", self);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error executing javascript runtime");
        }
    }
    public static async Task IvViewerResetZoom(this ElementReference self, IJSRuntime runtime, ILogger logger)
    {
        try
        {
            await runtime.InvokeVoidAsync("flex.ivViewer.resetZoom", self);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error executing javascript runtime");
        }
    }
    public static async Task IvViewerRefresh(this ElementReference self, IJSRuntime runtime, ILogger logger)
    {
        try
        {
            await runtime.InvokeVoidAsync("flex.ivViewer.refresh", self);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error executing javascript runtime");
        }
    }

    #endregion
    #region Dashboard

    public static async Task DxDashboardInit(this ElementReference self, IJSRuntime runtime, ILogger logger, UserInfo userInfo)
    {
        try
        {
            // The value the UserInfo indexer gives for the AddCustomReports right is converted
            // with AsBool and becomes the editable argument to the JS init, so the dashboard's
            // edit flag follows that right. If the lookup or conversion throws, the JS init is
            // never called and the error is only logged.
            var editable = userInfo[UserRights.AddCustomReports];

            await runtime.InvokeVoidAsync("flex.dataviz.init", self, editable.AsBool());
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error executing javascript runtime");
        }
    }
    public static async Task DxDashboardDispose(this ElementReference self, IJSRuntime runtime, ILogger logger)
    {
        try
        {
            await runtime.InvokeVoidAsync("flex.dataviz.dispose", self);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error executing javascript runtime");
        }
    }

    #endregion
    #region Reports

    public static async Task DxReportsChange(this ElementReference self, IJSRuntime runtime, ILogger logger, string reportId)
    {
        try
        {
            await runtime.InvokeVoidAsync("flex.reports.changeReport", self, reportId);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error executing javascript runtime");
        }
    }
    /// <summary>
    /// The DotNetObjectReference lets the JS designer invoke .NET methods on the wrapped T
    /// instance. This method never disposes it, so the caller keeps ownership and must dispose it
    /// when the designer is torn down.
    /// </summary>
    public static async Task DxReportsInitDesigner<T>(this ElementReference self, IJSRuntime runtime, ILogger logger, DotNetObjectReference<T> dotNetObject, string reportId) where T : class
    {
        try
        {
            await runtime.InvokeVoidAsync("flex.reports.initDesigner", self, dotNetObject, reportId);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error executing javascript runtime");
        }
    }
    /// <summary>
    /// A null reportId is forwarded as null and is not replaced by any default.
    /// </summary>
    public static async Task DxReportsInitViewer(this ElementReference self, IJSRuntime runtime, ILogger logger, string? reportId = null)
    {
        try
        {
            await runtime.InvokeVoidAsync("flex.reports.initViewer", self, reportId);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error executing javascript runtime");
        }
    }
    public static async Task DxReportsDispose(this ElementReference self, IJSRuntime runtime, ILogger logger)
    {
        try
        {
            await runtime.InvokeVoidAsync("flex.reports.dispose", self);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error executing javascript runtime");
        }
    }

    #endregion
    #region User Media
    
    /// <summary>
    /// deviceId is forwarded unchanged to the JS startVideo function.
    /// </summary>
    public static async Task StartVideo(this ElementReference self, IJSRuntime runtime, ILogger logger, string deviceId)
    {
        try
        {
            await runtime.InvokeVoidAsync("flex.userMedia.startVideo", self, deviceId);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error executing javascript runtime");
        }
    }
    public static async Task StopVideo(this ElementReference self, IJSRuntime runtime, ILogger logger)
    {
        try
        {
            await runtime.InvokeVoidAsync("flex.userMedia.stopVideo", self);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error executing javascript runtime");
        }
    }
    /// <summary>
    /// targetCanvas goes to JS as a second element reference, and the method returns whatever
    /// string the JS call produces. On any failure it logs and returns string.Empty, so callers
    /// should treat an empty result as no photo.
    /// </summary>
    public static async Task<string> TakePhoto(this ElementReference self, IJSRuntime runtime, ILogger logger, ElementReference targetCanvas)
    {
        try
        {
            return await runtime.InvokeAsync<string>("flex.userMedia.takePhoto", self, targetCanvas);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error executing javascript runtime");

            return string.Empty;
        }
    }
    /// <summary>
    /// A false result is ambiguous: it can be the value the JS call returned or the fallback after
    /// a logged exception, so callers cannot tell a refusal from a failure.
    /// </summary>
    public static async Task<bool> PauseVideo(this ElementReference self, IJSRuntime runtime, ILogger logger)
    {
        try
        {
            return await runtime.InvokeAsync<bool>("flex.userMedia.pauseVideo", self);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error executing javascript runtime");

            return false;
        }
    }
    /// <summary>
    /// Shares PauseVideo's false-on-failure fallback.
    /// </summary>
    public static async Task<bool> ResumeVideo(this ElementReference self, IJSRuntime runtime, ILogger logger)
    {
        try
        {
            return await runtime.InvokeAsync<bool>("flex.userMedia.resumeVideo", self);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error executing javascript runtime");

            return false;
        }
    }
    /// <summary>
    /// Errors are logged instead of thrown, so a teardown path that calls this keeps running even
    /// if the JS side fails.
    /// </summary>
    public static async Task DisposeUserMedia(this ElementReference self, IJSRuntime runtime, ILogger logger)
    {
        try
        {
            await runtime.InvokeVoidAsync("flex.userMedia.dispose", self);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error executing javascript runtime");
        }
    }

    #endregion
    #region Cropper

    /// <summary>
    /// photoUrl is forwarded unchanged.
    /// </summary>
    public static async Task CropperShow(this ElementReference self, IJSRuntime runtime, ILogger logger, string photoUrl)
    {
        try
        {
            await runtime.InvokeVoidAsync("flex.cropper.show", self, photoUrl);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error executing javascript runtime");
        }
    }
    public static async Task CropperClose(this ElementReference self, IJSRuntime runtime, ILogger logger)
    {
        try
        {
            await runtime.InvokeVoidAsync("flex.cropper.close", self);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error executing javascript runtime");
        }
    }
    /// <summary>
    /// As in TakePhoto, string.Empty is the failure fallback, so an empty result means nothing
    /// usable came back.
    /// </summary>
    public static async Task<string> CropperSavePhoto(this ElementReference self, IJSRuntime runtime, ILogger logger)
    {
        try
        {
            return await runtime.InvokeAsync<string>("flex.cropper.savePhoto", self);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error executing javascript runtime");

            return string.Empty;
        }
    }

    #endregion
}
