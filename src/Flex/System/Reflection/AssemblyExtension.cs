namespace System.Reflection;

public static class AssemblyExtension
{
    /// <summary>
    /// The embedded resource whose name ends with the given name (resource names start with the
    /// project's root namespace), or null when there is none.
    /// </summary>
    public static IO.Stream GetEmbeddedResourceStream(this Assembly self, string name)
    {
        var resource = self.GetManifestResourceNames().FirstOrDefault(p => p.EndsWith(name, StringComparison.OrdinalIgnoreCase));
        return resource == null ? null : self.GetManifestResourceStream(resource);
    }
}
