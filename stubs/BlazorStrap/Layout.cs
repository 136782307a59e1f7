// Stand-in for BlazorStrap 1.x (not served here): grid, card, table, form and progress elements.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BlazorStrap
{
    public class BSRow : BootstrapComponent
    {
        protected override string Classes => "row";
    }

    public class BSCol : BootstrapComponent
    {
        [Parameter] public string XS { get; set; }
        [Parameter] public string SM { get; set; }
        [Parameter] public string MD { get; set; }
        [Parameter] public string LG { get; set; }
        [Parameter] public string XL { get; set; }

        protected override string Classes
        {
            get
            {
                var classes = EnumExtensions.Join(Col("", XS), Col("-sm", SM), Col("-md", MD), Col("-lg", LG), Col("-xl", XL));
                return classes.Length > 0 ? classes : "col";
            }
        }

        private static string Col(string breakpoint, string width) => width == null ? null : $"col{breakpoint}-{width}";
    }

    public class BSCard : BootstrapComponent
    {
        [Parameter] public CardType CardType { get; set; }
        [Parameter] public Color Color { get; set; }

        protected override string Tag => CardType switch
        {
            CardType.Title => "h5",
            CardType.Text => "p",
            _ => "div"
        };

        protected override string Classes => EnumExtensions.Join(CardType switch
        {
            CardType.Header => "card-header",
            CardType.Body => "card-body",
            CardType.Footer => "card-footer",
            CardType.Title => "card-title",
            CardType.Text => "card-text",
            CardType.Group => "card-group",
            _ => "card"
        }, Color.ToDescriptionString() is { Length: > 0 } color ? "bg-" + color : null);
    }

    public class BSTable : BootstrapComponent
    {
        [Parameter] public bool IsStriped { get; set; }
        [Parameter] public bool IsHoverable { get; set; }
        protected override string Tag => "table";
        protected override string Classes =>
            EnumExtensions.Join("table", IsStriped ? "table-striped" : null, IsHoverable ? "table-hover" : null);
    }

    public class BSTableHead : BootstrapComponent
    {
        protected override string Tag => "thead";
        protected override string Classes => null;
    }

    public class BSTableBody : BootstrapComponent
    {
        protected override string Tag => "tbody";
        protected override string Classes => null;
    }

    public class BSTableRow : BootstrapComponent
    {
        [Parameter] public Color Color { get; set; }
        protected override string Tag => "tr";
        protected override string Classes => Color.ToDescriptionString() is { Length: > 0 } color ? "table-" + color : null;
    }

    public class BSTableHeadCell : BootstrapComponent
    {
        protected override string Tag => "th";
        protected override string Classes => null;
    }

    public class BSTableCell : BootstrapComponent
    {
        protected override string Tag => "td";
        protected override string Classes => null;
    }

    public class BSButtonGroup : BootstrapComponent
    {
        protected override string Classes => "btn-group";
    }

    public class BSFormGroup : BootstrapComponent
    {
        protected override string Classes => "form-group";
    }

    public class BSLabel : BootstrapComponent
    {
        [Parameter] public string For { get; set; }
        protected override string Tag => "label";
        protected override string Classes => null;
        protected override void AddAttributes(RenderTreeBuilder builder) => builder.AddAttribute(3, "for", For);
    }

    public class BSProgress : BootstrapComponent
    {
        [Parameter] public int Value { get; set; }
        [Parameter] public int Max { get; set; } = 100;
        [Parameter] public Color Color { get; set; }
        [Parameter] public bool IsStriped { get; set; }
        [Parameter] public bool IsAnimated { get; set; }

        protected override string Classes => "progress";

        protected override void AddContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", EnumExtensions.Join("progress-bar",
                Color.ToDescriptionString() is { Length: > 0 } color ? "bg-" + color : null,
                IsStriped ? "progress-bar-striped" : null, IsAnimated ? "progress-bar-animated" : null));
            builder.AddAttribute(13, "role", "progressbar");
            builder.AddAttribute(14, "style", $"width: {(Max == 0 ? 0 : Value * 100 / Max)}%");
            builder.AddAttribute(15, "aria-valuenow", Value);
            builder.AddAttribute(16, "aria-valuemax", Max);
            builder.AddContent(17, ChildContent);
            builder.CloseElement();
        }
    }
}

namespace BlazorStrap.Util.Components
{
    /// <summary>An element whose tag name is given as a parameter.</summary>
    public class DynamicElement : ComponentBase
    {
        [Parameter] public string TagName { get; set; }

        [Parameter(CaptureUnmatchedValues = true)]
        public IDictionary<string, object> Attributes { get; set; }

        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, TagName);
            builder.AddMultipleAttributes(1, Attributes);
            builder.AddContent(2, ChildContent);
            builder.CloseElement();
        }
    }
}
