// Stand-in for Flurl.Http.Newtonsoft: Flurl.Http's ISerializer on Newtonsoft.Json.
using Flurl.Http.Configuration;
using Newtonsoft.Json;

namespace Flurl.Http.Newtonsoft;

public class NewtonsoftJsonSerializer(JsonSerializerSettings? settings = null) : ISerializer
{
    private readonly JsonSerializer _serializer = JsonSerializer.CreateDefault(settings);

    public string Serialize(object obj) => JsonConvert.SerializeObject(obj, settings);

    public T Deserialize<T>(string s) => JsonConvert.DeserializeObject<T>(s, settings)!;

    public T Deserialize<T>(Stream stream)
    {
        using var reader = new JsonTextReader(new StreamReader(stream));
        return _serializer.Deserialize<T>(reader)!;
    }
}
