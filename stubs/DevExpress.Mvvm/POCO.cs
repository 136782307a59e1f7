// Stand-in for DevExpress.Mvvm.POCO and DevExpress.Mvvm.DataAnnotations (DevExpress MVVM framework):
// view models are built by their own constructors (no runtime subclass is generated), and the
// attributes only mark members.
using System.ComponentModel;
using System.Windows;

namespace DevExpress.Mvvm.POCO
{
    public static class ViewModelSource
    {
        public static T Create<T>() where T : class, new() => new T();

        public static T Create<T>(Func<T> constructor) where T : class => constructor();

        public static Func<TParam, T> Factory<TParam, T>(Func<TParam, T> constructor) where T : class => constructor;
    }

    /// <summary>
    /// Implemented by view models that can announce changes of all their properties at once.
    /// </summary>
    public interface IPOCOViewModel
    {
        void RaisePropertyChanged(string propertyName);
    }

    public static class POCOViewModelExtensions
    {
        /// <summary>
        /// Announces that every property may have changed (an empty property name).
        /// </summary>
        public static void RaisePropertiesChanged(this object viewModel)
        {
            (viewModel as IPOCOViewModel)?.RaisePropertyChanged(string.Empty);
        }

        public static bool IsInDesignMode(this object viewModel)
        {
            return DesignerProperties.GetIsInDesignMode(new DependencyObject());
        }
    }
}

namespace DevExpress.Mvvm.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
        public string Name { get; set; }
        public string CanExecuteMethodName { get; set; }
        public bool UseCommandManager { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class AsyncCommandAttribute : CommandAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ServicePropertyAttribute : Attribute
    {
        public string Key { get; set; }
        public ServiceSearchMode SearchMode { get; set; }
    }
}
