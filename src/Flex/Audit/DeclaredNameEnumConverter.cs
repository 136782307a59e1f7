using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Flex.Audit;

/// <summary>
/// Writes an audit area or action under the name that its enum declares first for the value (Edit),
/// not under one of the other names that stand for it (Update, MODIFY), so the client reads it back.
/// </summary>
public class DeclaredNameEnumConverter : StringEnumConverter
{
    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        var name = value?.GetType().GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(p => Equals(p.GetValue(null), value))?.Name;
        if (name == null)
            base.WriteJson(writer, value, serializer);
        else
            writer.WriteValue(name);
    }
}
