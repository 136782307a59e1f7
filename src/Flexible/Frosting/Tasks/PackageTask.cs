using System;
using Cake.Frosting;
using Flexible.Frosting.Abstractions;

namespace Flexible.Frosting.Tasks
{
    /// <summary>
    /// A task made at run time for one package of the feed; its name comes from the feed, not
    /// from an attribute.
    /// </summary>
    internal sealed class PackageTask : FrostingTask<BuildContext>, IPackageIdentity
    {
        private readonly Action<BuildContext> _action;

        public PackageTask(string name, string description, string packageId, Action<BuildContext> action)
        {
            Name = name;
            Description = description;
            PackageId = packageId;
            _action = action;
        }

        public string Name { get; }
        public string Description { get; }
        public string PackageId { get; }

        public override void Run(BuildContext context)
        {
            _action(context);
        }
    }
}
