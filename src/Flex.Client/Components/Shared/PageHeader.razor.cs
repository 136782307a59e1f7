/*
 * Renders a page header row with an H1 title and subtitle on the left and, when ChildContent is
 * supplied, a right-aligned column for actions such as buttons. The title is also handed to
 * Blazor's PageTitle component, which sets the browser tab title, so a single Title parameter sets
 * both.
 */
using BlazorStrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;

namespace Flex.Client.Components.Shared;

[Authorize]
public class PageHeader : ComponentBase
{
    [Parameter] public string Title { get; set; }
    [Parameter] public string Subtitle { get; set; }
    [Parameter] public string Heading { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
    
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<BSRow>(0);
        __builder.AddAttribute(1, "Class", "pb-4 pt-4");
        __builder.AddAttribute(2, "ChildContent", (RenderFragment)(row =>
        {
            row.OpenComponent<BSCol>(3);
            row.AddAttribute(4, "XS", "8");
            row.AddAttribute(5, "ChildContent", (RenderFragment)(titleCol =>
            {
                titleCol.OpenComponent<BSTag>(6);
                titleCol.AddAttribute(7, "TagType", TagType.Header);
                // TagType Header with HeadingSize H1 makes the title the page's top-level heading,
                // and pb-1 keeps it close to the subtitle below.
                titleCol.AddAttribute(8, "HeadingSize", HeadingSize.H1);
                titleCol.AddAttribute(9, "Class", "pb-1");
                titleCol.AddAttribute(10, "ChildContent", (RenderFragment)(header =>
                {
                    // PageTitle draws nothing in place and only updates the document title, which
                    // is why Title is added again right after it for the visible heading.
                    header.OpenComponent<PageTitle>(11);
                    header.AddAttribute(12, "ChildContent", (RenderFragment)(pageTitle =>
                    {
                        pageTitle.AddContent(13, Title);
                    }));
                    header.CloseComponent();
                    header.AddContent(14, Title);
                }));
                titleCol.CloseComponent();

                titleCol.OpenComponent<BSTag>(15);
                titleCol.AddAttribute(16, "TagType", TagType.Paragraph);
                titleCol.AddAttribute(17, "ChildContent", (RenderFragment)(paragraph =>
                {
                    // Subtitle is rendered even when null, which leaves an empty paragraph below
                    // the title.
                    paragraph.AddContent(18, Subtitle);
                }));
                titleCol.CloseComponent();
            }));
            row.CloseComponent();

            // With no ChildContent the actions column is omitted, and the title column keeps its
            // XS 8 width, leaving the remaining four grid columns empty.
            if (ChildContent != null)
            {
                row.OpenComponent<BSCol>(19);
                row.AddAttribute(20, "XS", "4");
                row.AddAttribute(21, "Class", "mt-4 mt-md-0 d-flex flex-column justify-content-end align-items-end");
                row.AddAttribute(22, "ChildContent", (RenderFragment)(actionsCol =>
                {
                    actionsCol.OpenComponent<BSTag>(23);
                    actionsCol.AddAttribute(24, "TagType", TagType.Division);
                    actionsCol.AddAttribute(25, "Class", "d-flex flex-row justify-content-end");
                    actionsCol.AddAttribute(26, "ChildContent", (RenderFragment)(division =>
                    {
                        division.AddContent(27, ChildContent);
                    }));
                    actionsCol.CloseComponent();
                }));
                row.CloseComponent();
            }
        }));
        __builder.CloseComponent();
    }
}
