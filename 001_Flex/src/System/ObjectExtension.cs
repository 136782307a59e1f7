using Newtonsoft.Json;

namespace System;

public static class ObjectExtension
{
    /// <summary>
    /// The object as JSON text.
    /// </summary>
    public static string MapToJson(this object self, Formatting formatting = Formatting.Indented) =>
        JsonConvert.SerializeObject(self, formatting);
}
