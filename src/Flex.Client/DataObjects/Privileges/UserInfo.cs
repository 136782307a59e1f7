using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Flex.Client.DataObjects.Privileges;

/// <summary>
/// The signed-in operator and the rights of its profile, from /account/user.
/// </summary>
public class UserInfo
{
    public enum RightType
    {
        Boolean = 0,
        ReadWrite = 1,
        Selection = 2
    }

    public enum ReadWriteState
    {
        None = 0,
        ReadOnly = 1,
        ReadWrite = 2
    }

    /// <summary>One right of the profile: its name (or number), kind and value.</summary>
    public class Right
    {
        [JsonProperty("right")]
        public string Name { get; set; }

        public RightType Type { get; set; }

        public JToken Value { get; set; }

        public bool AsBool() => Value?.Type switch
        {
            JTokenType.Boolean => Value.Value<bool>(),
            JTokenType.Integer => Value.Value<long>() != 0,
            JTokenType.String => bool.TryParse(Value.Value<string>(), out var value) && value,
            _ => false
        };

        public ReadWriteState AsState() => Value?.Type switch
        {
            JTokenType.Integer => (ReadWriteState)Value.Value<int>(),
            JTokenType.String => Enum.TryParse<ReadWriteState>(Value.Value<string>(), true, out var state) ? state : ReadWriteState.None,
            _ => ReadWriteState.None
        };

        /// <summary>A missing right reads as not granted.</summary>
        public static implicit operator bool(Right right) => right?.AsBool() == true;
    }

    public string Name { get; set; }

    public string Profile { get; set; }

    public string Email { get; set; }

    public bool AllowWebUse { get; set; }

    public List<Right> Rights { get; set; } = new();

    /// <summary>A claim of the signed-in user's token.</summary>
    public class Claim
    {
        public string Type { get; set; }

        public string Value { get; set; }
    }

    public List<Claim> Claims { get; set; } = new();

    /// <summary>The user's claims of a type ("email", "name", ...).</summary>
    public IEnumerable<Claim> this[string type] => Claims?.Where(p => p.Type == type);

    /// <summary>The profile's right, found by its name or number; null when the profile has none.</summary>
    public Right this[UserRights right] =>
        Rights?.FirstOrDefault(p => string.Equals(p.Name, right.ToString(), StringComparison.OrdinalIgnoreCase)
                                    || p.Name == ((int)right).ToString());
}
