/*
 * Works out the element name and CSS classes for a generic tag from enum parameters. Tag takes its
 * name from a Description attribute: the heading size's for Header, otherwise the TagType's.
 * classname joins the caller's Class with text colour, fill or border colour, and alignment
 * classes.
 */
using BlazorComponentUtilities;
using BlazorStrap.Util;
using Microsoft.AspNetCore.Components;
using RenderTreeBuilder = Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder;

namespace BlazorStrap;

public class CodeBSTag : ComponentBase
{
    [Parameter(CaptureUnmatchedValues = true)]
    public IDictionary<string, object> UnknownParameters { get; set; }

    [Parameter]
    public HeadingSize HeadingSize { get; set; }

    [Parameter]
    public TagType TagType { get; set; } = TagType.Division;

    [Parameter]
    public Alignment Alignment { get; set; } = Alignment.Left;

    [Parameter]
    public Color Color { get; set; }

    [Parameter]
    public bool IsOutline { get; set; }

    [Parameter]
    public string Class { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    protected string classname
    {
        get
        {
            var builder = new CssBuilder();
            builder.AddClass(Class);
            builder.AddClass(GetTextColor());
            builder.AddClass(GetColor());
            builder.AddClass(GetAlignment());
            return builder.Build();
        }
    }

    private string GetAlignment()
    {
        return Alignment switch
        {
            Alignment.Left => null,
            Alignment.Center => "text-center",
            Alignment.Right => "text-right",
            _ => null
        };
    }

    private string GetColor()
    {
        if (Color == Color.None)
            return null;

        // Only a filled colour other than Light gets white text. An outline colour yields "
        // border-{description}" with a leading space, because a null bg interpolates as empty.
        var bg = Color == Color.Light || IsOutline ? null : "text-white";
        var color = IsOutline ? "border" : "bg";

        return $"{bg} {color}-{Color.ToDescriptionString()}";
    }

    private string GetTextColor()
    {
        if (!IsOutline)
            return null;

        // Outline text colour is skipped for None and Light.
        if (Color == Color.None || Color == Color.Light)
            return null;

        return "text-" + Color.ToDescriptionString();
    }

    /// <summary>
    /// ?? binds tighter than ?:, so the div fallback applies only when TagType is not Header and
    /// has no description.
    /// </summary>
    protected string Tag => TagType == TagType.Header ? HeadingSize.ToDescriptionString() : TagType.ToDescriptionString() ?? "div";
}
