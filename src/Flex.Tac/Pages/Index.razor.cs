/*
 * Streams log packets published on the hub into a browser xterm terminal on the root page.
 * Initialization subscribes to every Packet, but only log entries are formatted (time, app name,
 * title) and written to the terminal. The terminal itself is created after the first render, once
 * its element reference is bound, and Dispose removes the subscription.
 */
using Flex.Common.PubSub.Services.Abstractions;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using System.Text.Encodings.Web;
using Microsoft.Extensions.Logging;

namespace Flex.AspNetCore.Pages;

[Route("/")]
public partial class Index : IDisposable
{
    private ElementReference terminal;

    [Inject]
    private IHub Hub { get; set; }
    [Inject]
    private IJSRuntime Runtime { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        var formatter = new PatternParser()
        {
            Pattern = "[%timestamp{HH:mm:ss.fff}%] [%appname%] %title%"
        };

        // Subscribed as this page, so that Dispose can unsubscribe it.
        Hub.Subscribe<Packet>(this, async p =>
        {
            if (p.PacketType == PacketType.LogEntry)
            {
                // The pattern gives lines such as "[14:03:07.125] [appname] title".
                var line = formatter.Expand((LogEntry)p);
                await terminal.XtermWrite(Runtime, line);
            }
        });
    }

    protected override async Task OnParametersSetAsync()
    {

    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // Later renders skip this so the terminal is created only once.
        if (!firstRender)
            return;

        await terminal.XtermCreate(Runtime);
    }

    public void Dispose()
    {
        Hub.Unsubscribe<Packet>(this);
    }
}
