using Cake.Core.Composition;
using Cake.Frosting;

namespace Flexible.Frosting.CustomImplementation
{
    /// <summary>
    /// Brings the Flexible tasks to a host whose program is not Flexible itself (the assistant):
    /// the fixed tasks of this assembly and the feed's <see cref="TaskContainer"/>.
    /// </summary>
    public sealed class FlexModule : ICakeModule
    {
        public void Register(ICakeContainerRegistrar registrar)
        {
            registrar.RegisterType<TaskContainer>().AsSelf().Singleton();
            foreach (var type in typeof(FlexModule).Assembly.GetExportedTypes())
                if (typeof(IFrostingTask).IsAssignableFrom(type) && type.IsClass && !type.IsAbstract)
                    registrar.RegisterType(type).As<IFrostingTask>().Singleton();
        }
    }
}
