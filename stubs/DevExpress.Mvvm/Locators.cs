// Stand-in for DevExpress.Mvvm's ViewModelLocator, DXSplashScreenViewModel and DevExpress.Mvvm.UI's
// ViewLocator (DevExpress MVVM framework).
using System.Collections.Generic;
using System.Reflection;

namespace DevExpress.Mvvm
{
    /// <summary>
    /// The assemblies that view models are looked up in by name.
    /// </summary>
    public class ViewModelLocator
    {
        public ViewModelLocator(params Assembly[] assemblies) => Assemblies = assemblies;

        public static ViewModelLocator Default { get; set; } = new ViewModelLocator(Assembly.GetEntryAssembly());

        public IReadOnlyList<Assembly> Assemblies { get; }
    }

    /// <summary>
    /// What the splash screen shows.
    /// </summary>
    public class DXSplashScreenViewModel
    {
        public string Copyright { get; set; }
        public Uri Logo { get; set; }
        public string Title { get; set; }
    }
}

namespace DevExpress.Mvvm.UI
{
    /// <summary>
    /// The assemblies that views are looked up in by name.
    /// </summary>
    public class ViewLocator
    {
        public ViewLocator(params Assembly[] assemblies) => Assemblies = assemblies;

        public static ViewLocator Default { get; set; } = new ViewLocator(Assembly.GetEntryAssembly());

        public IReadOnlyList<Assembly> Assemblies { get; }
    }
}
