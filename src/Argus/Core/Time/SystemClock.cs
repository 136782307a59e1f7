namespace Argus.Core.Time;

/// <summary>The wall clock, in UTC.</summary>
public sealed class SystemClock
{
    public static readonly SystemClock Instance = new();

    private SystemClock()
    {
    }

    public DateTimeOffset UtcNow => DateTimeOffset.UtcNow;
}
