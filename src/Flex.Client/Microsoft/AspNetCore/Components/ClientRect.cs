/*
 * Carries an element's rectangle geometry as doubles, with lowercase JSON names so an object with
 * top, left, right, bottom, x, y, width and height keys binds to these properties when
 * System.Text.Json deserializes it.
 */
using System.Text.Json.Serialization;

namespace Microsoft.AspNetCore.Components;

public class ClientRect
{
    [JsonPropertyName("top")]
    public double Top { get; set; }
    [JsonPropertyName("left")]
    public double Left { get; set; }
    [JsonPropertyName("right")]
    public double Right { get; set; }
    [JsonPropertyName("bottom")]
    public double Bottom { get; set; }
    [JsonPropertyName("x")]
    public double X { get; set; }
    [JsonPropertyName("y")]
    public double Y { get; set; }
    [JsonPropertyName("width")]
    public double Width { get; set; }
    [JsonPropertyName("height")]
    public double Height { get; set; }
}
