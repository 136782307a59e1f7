using Newtonsoft.Json;
using System.Collections.Concurrent;

namespace System;

public static class ObjectExtension
{
    /// <summary>
    /// The object as JSON text.
    /// </summary>
    public static string MapToJson(this object self, Formatting formatting = Formatting.Indented) =>
        JsonConvert.SerializeObject(self, formatting);
    private static readonly ConcurrentDictionary<object, byte> Pending = new();

    /// <summary>
    /// Runs the action once, milliseconds after the first call for this object; calls made while it
    /// waits are folded into that run.
    /// </summary>
    public static void Throttle(this object self, int milliseconds, Action<object> action)
    {
        if (!Pending.TryAdd(self, 0))
            return;

        Task.Delay(milliseconds).ContinueWith(_ =>
        {
            Pending.TryRemove(self, out byte _);
            action(self);
        });
    }
}
