/*
 * Razor component code-behind that maps a ChartSize to column width strings for four breakpoints,
 * so larger charts take wider columns; it requires an authorized user.
 */
using Microsoft.AspNetCore.Authorization;

namespace Flex.Client.Components.Dashboard.Metrics;

[Authorize]
public partial class ChartCol
{
    [Parameter]
    public string Class { get; set; }

    [Parameter]
    public ChartSize Size { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    /// <summary>
    /// Medium size, for example, gives Small 12, Medium 6, Large 4 and XS 8.
    /// </summary>
    private string Small => Size == ChartSize.Small ? "6" : "12";

    private string Medium => Size switch
    {
        ChartSize.Small => "4",
        ChartSize.Medium => "6",
        ChartSize.Large => "12"
    };

    private string Large => Size switch
    {
        ChartSize.Small => "3",
        ChartSize.Medium => "4",
        ChartSize.Large => "6"
    };

    private string XS => Size switch
    {
        ChartSize.Small => "6",
        ChartSize.Medium => "8",
        ChartSize.Large => "12"
    };
}
