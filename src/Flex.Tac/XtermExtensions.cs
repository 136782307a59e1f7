using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Flex.AspNetCore;

/// <summary>
/// The xterm terminal in an element (wwwroot/js/xterm.js): created once, then written line by line.
/// </summary>
public static class XtermExtensions
{
    public static ValueTask XtermCreate(this ElementReference element, IJSRuntime runtime) =>
        runtime.InvokeVoidAsync("flexXterm.create", element);

    /// <summary>
    /// Sends the line without waiting for the browser's answer, so that a page whose browser has
    /// gone (its calls wait until they time out) holds up no other page.
    /// </summary>
    public static ValueTask XtermWrite(this ElementReference element, IJSRuntime runtime, string line)
    {
        _ = Send(runtime.InvokeVoidAsync("flexXterm.write", element, line));
        return ValueTask.CompletedTask;
    }

    private static async Task Send(ValueTask call)
    {
        try
        {
            await call;
        }
        catch (Exception)
        {
            // The page has gone; its circuit ends its subscription.
        }
    }
}
