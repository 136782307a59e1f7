/*
 * Chart point wrapping a Y value; X stays 0 until set, and a bare T converts implicitly.
 */
using Newtonsoft.Json;

namespace Flex.Client.Components.Dashboard.Metrics;

public class Point<T>
{
    [JsonConstructor]
    public Point(T value)
    {
        Y = value;
    }

    public int X { get; set; }
    public T Y { get; set; }

    public static implicit operator Point<T>(T value)
    {
        return new Point<T>(value);
    }
}
