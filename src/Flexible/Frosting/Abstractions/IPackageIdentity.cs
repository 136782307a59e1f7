namespace Flexible.Frosting.Abstractions
{
    /// <summary>
    /// A task that works on one package of the feed.
    /// </summary>
    public interface IPackageIdentity
    {
        /// <summary>
        /// The feed's package id, for example "Flex.Api".
        /// </summary>
        string PackageId { get; }
    }
}
