namespace Microsoft.Extensions.Configuration
{
    public static class IConfigurationSectionExtension
    {
        /// <summary>
        /// True when the section has a value or children.
        /// </summary>
        public static bool HasSection(this IConfiguration self, string name) => self.GetSection(name).Exists();

        /// <summary>
        /// Binds the section's values onto the existing options; properties it lacks keep theirs.
        /// </summary>
        public static void ApplyOptions<T>(this IConfiguration self, string name, T options) where T : class => self.GetSection(name).Bind(options);
    }
}
