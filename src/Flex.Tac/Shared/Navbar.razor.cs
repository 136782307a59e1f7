/*
 * Navbar parameters and state: the parent passes the sidebar-toggle callback in, and a search
 * model holds the entered criteria text.
 */
using BlazorStrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Flex.AspNetCore.Shared;

public partial class Navbar : IComponent
{
    [Parameter]
    public EventCallback<MouseEventArgs> OnSidebarToggleClick { get; set; }

    public class SearchModel
    {
        public string? SearchCriteria { get; set; }
    }

    /// <summary>
    /// Created inline so the model exists before the first render.
    /// </summary>
    private SearchModel searchModel = new();
}
