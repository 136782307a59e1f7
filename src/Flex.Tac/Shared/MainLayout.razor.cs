/*
 * Lays out the page around a sidebar that opens and closes: each toggle click flips IsOpen, and
 * the wrapper's class list is rebuilt from it.
 */
using BlazorComponentUtilities;
using BlazorStrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Flex.AspNetCore.Shared;

public partial class MainLayout
{
    private string? ClassName
    {
        get
        {
            var cssBuilder = new CssBuilder("d-flex");
            // Closed yields "d-flex"; open yields "d-flex toggled".
            cssBuilder = cssBuilder.AddClass("toggled", IsOpen);

            return cssBuilder.Build();
        }
    }

    private bool IsOpen { get; set; }

    private void OnSidebarToggleClick(MouseEventArgs e)
    {
        IsOpen = !IsOpen;
    }
}
