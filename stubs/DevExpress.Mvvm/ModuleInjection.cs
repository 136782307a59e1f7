// Stand-in for DevExpress.Mvvm.ModuleInjection (DevExpress MVVM framework): modules registered per
// region, injected (view model built), and navigated (the region's current module set and the view
// model told).
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Mvvm.ModuleInjection
{
    public interface IModule
    {
        string Key { get; }
        Func<object> ViewModelFactory { get; }
        Type ViewType { get; }
    }

    public class Module : IModule
    {
        public Module(string key, Func<object> viewModelFactory, Type viewType)
        {
            Key = key;
            ViewModelFactory = viewModelFactory;
            ViewType = viewType;
        }

        public string Key { get; }
        public Func<object> ViewModelFactory { get; }
        public Type ViewType { get; }
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(string regionName, string oldViewModelKey, string newViewModelKey)
        {
            RegionName = regionName;
            OldViewModelKey = oldViewModelKey;
            NewViewModelKey = newViewModelKey;
        }

        public string RegionName { get; }
        public string OldViewModelKey { get; }
        public string NewViewModelKey { get; }
    }

    /// <summary>
    /// Events of one view model in the module manager.
    /// </summary>
    public class ViewModelEvents
    {
        public event EventHandler<NavigationEventArgs> Navigated;

        internal void RaiseNavigated(object sender, NavigationEventArgs e) => Navigated?.Invoke(sender, e);
    }

    /// <summary>
    /// A module injected into a region: its key, view type and view model.
    /// </summary>
    public class InjectedModule
    {
        public string Key { get; init; }
        public Type ViewType { get; init; }
        public object ViewModel { get; init; }
    }

    public interface IModuleManager
    {
        void Register(string regionName, IModule module);
        void Inject(string regionName, string key, object parameter = null);
        void Navigate(string regionName, string key);
        ViewModelEvents GetEvents(object viewModel);
    }

    public class ModuleManager : IModuleManager
    {
        private readonly Dictionary<string, List<IModule>> _registered = new();
        private readonly Dictionary<string, List<InjectedModule>> _injected = new();
        private readonly Dictionary<string, string> _current = new();
        private readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, ViewModelEvents> _events = new();

        public static IModuleManager DefaultManager { get; set; } = new ModuleManager();

        /// <summary>Raised after a module is injected, so region hosts can add its view.</summary>
        public event EventHandler<InjectedModule> Injected;

        /// <summary>Raised after a region's current module changes.</summary>
        public event EventHandler<NavigationEventArgs> Navigated;

        public IReadOnlyList<InjectedModule> GetInjected(string regionName) =>
            _injected.TryGetValue(regionName, out var modules) ? modules : new List<InjectedModule>();

        public string GetCurrentKey(string regionName) => _current.TryGetValue(regionName, out var key) ? key : null;

        public void Register(string regionName, IModule module)
        {
            if (!_registered.TryGetValue(regionName, out var modules))
                _registered[regionName] = modules = new List<IModule>();
            if (modules.Any(p => p.Key == module.Key))
                throw new InvalidOperationException($"Module '{module.Key}' is already registered in region '{regionName}'.");
            modules.Add(module);
        }

        public void Inject(string regionName, string key, object parameter = null)
        {
            var module = _registered.TryGetValue(regionName, out var modules) ? modules.FirstOrDefault(p => p.Key == key) : null;
            if (module == null)
                throw new InvalidOperationException($"Module '{key}' is not registered in region '{regionName}'.");

            var injected = new InjectedModule { Key = key, ViewType = module.ViewType, ViewModel = module.ViewModelFactory?.Invoke() };
            if (!_injected.TryGetValue(regionName, out var list))
                _injected[regionName] = list = new List<InjectedModule>();
            list.Add(injected);
            Injected?.Invoke(regionName, injected);
        }

        public void Navigate(string regionName, string key)
        {
            var target = GetInjected(regionName).FirstOrDefault(p => p.Key == key);
            if (target == null)
                return;

            var old = GetCurrentKey(regionName);
            if (old == key)
                return;

            _current[regionName] = key;
            var args = new NavigationEventArgs(regionName, old, key);
            Navigated?.Invoke(this, args);
            if (target.ViewModel != null)
                GetEvents(target.ViewModel).RaiseNavigated(this, args);
        }

        public ViewModelEvents GetEvents(object viewModel) => _events.GetValue(viewModel, _ => new ViewModelEvents());
    }
}
