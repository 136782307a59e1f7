using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace System;

public static class ObjectExtensions
{
    /// <summary>
    /// A hash of the object's JSON form: objects with the same values have the same hash.
    /// </summary>
    public static string GenerateHash(this object value) =>
        Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value))));
}
