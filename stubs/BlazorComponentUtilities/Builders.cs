// Stand-in for BlazorComponentUtilities (not served here): builds class and style attribute values.
namespace BlazorComponentUtilities
{
    /// <summary>Joins CSS class names with spaces; empty and unset names are skipped.</summary>
    public class CssBuilder
    {
        private readonly List<string> _classes = new();

        public CssBuilder() { }

        public CssBuilder(string value) => AddClass(value);

        public static CssBuilder Default(string value) => new(value);

        public static CssBuilder Empty() => new();

        public CssBuilder AddClass(string value)
        {
            if (!string.IsNullOrWhiteSpace(value)) _classes.Add(value.Trim());
            return this;
        }

        public CssBuilder AddClass(string value, bool when) => when ? AddClass(value) : this;

        public CssBuilder AddClass(string value, Func<bool> when) => AddClass(value, when());

        public string Build() => string.Join(" ", _classes);

        public override string ToString() => Build();
    }

    /// <summary>Joins "property: value;" pairs for a style attribute.</summary>
    public class StyleBuilder
    {
        private readonly List<string> _styles = new();

        public StyleBuilder AddStyle(string property, string value, bool when = true)
        {
            if (when && !string.IsNullOrWhiteSpace(value)) _styles.Add($"{property}: {value};");
            return this;
        }

        public string Build() => string.Join(" ", _styles);

        public override string ToString() => Build();
    }
}
