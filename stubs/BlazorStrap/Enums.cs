// Stand-in for BlazorStrap 1.x (not served here): the enumerations its callers use.
namespace BlazorStrap
{
    public enum Color { None, Primary, Secondary, Success, Danger, Warning, Info, Light, Dark, Link, White, Tertiary, NoColor }

    public enum Size { Undefined, Small, Large, ExtraSmall, Default, Normal }

    public enum HeadingSize { H1, H2, H3, H4, H5, H6 }

    public enum Alignment { Left, Center, Right }

    public enum CardType { Card, Header, Body, Footer, Title, Text, Group }

    public enum ButtonType { Button, Submit, Reset, Link }

    public enum Placement { Auto, Top, Bottom, Left, Right, Start, End }

    public static class EnumExtensions
    {
        /// <summary>The Bootstrap class word of a colour ("primary"); empty for no colour.</summary>
        public static string ToDescriptionString(this Color color) =>
            color is Color.None or Color.NoColor ? string.Empty : color.ToString().ToLowerInvariant();

        /// <summary>The Bootstrap size word ("sm", "lg", "xs"); empty for the normal size.</summary>
        public static string ToDescriptionString(this Size size) => size switch
        {
            Size.Small => "sm",
            Size.Large => "lg",
            Size.ExtraSmall => "xs",
            _ => string.Empty
        };

        public static string ToDescriptionString(this HeadingSize size) => size.ToString().ToLowerInvariant();

        internal static string Join(params string[] classes) =>
            string.Join(" ", classes.Where(c => !string.IsNullOrWhiteSpace(c)));
    }
}
