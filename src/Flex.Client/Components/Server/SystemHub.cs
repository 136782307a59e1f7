using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR.Client;

namespace Flex.Client.Components.Server;

[Authorize]
public class SystemHub : BaseSystemHub
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are local to each fragment, so 3 here does not clash with the outer
        // builder.
        // The most recent events go on to the pages as a CircularBuffer<Event>.
        RenderFragment content = child =>
        {
            child.OpenComponent<CascadingValue<CircularBuffer<Flex.Client.DataObjects.Hardware.Event>>>(3);
            child.AddAttribute(4, "Value", Events);
            child.AddAttribute(5, "ChildContent", ChildContent);
            child.CloseComponent();
        };

        // Descendants get this instance through a [CascadingParameter] of type SystemHub.
        builder.OpenComponent<CascadingValue<SystemHub>>(0);
        builder.AddAttribute(1, "Value", this);
        builder.AddAttribute(2, "ChildContent", content);
        builder.CloseComponent();
    }
}
