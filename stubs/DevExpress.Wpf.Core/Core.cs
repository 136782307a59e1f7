// Stand-in for DevExpress.Xpf.Core (DevExpress WPF controls): ThemedWindow and SplashScreenWindow
// are plain windows; SplashScreenManager shows the splash when the application starts and closes it
// once startup is done; the theme name is kept but no theme is applied.
using System.Windows;
using System.Windows.Threading;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.Core
{
    public class ThemedWindow : Window
    {
    }

    public class SplashScreenWindow : Window
    {
        public SplashScreenWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }

    public static class ApplicationThemeHelper
    {
        public static string ApplicationThemeName { get; set; }
    }

    public class SplashScreenManager
    {
        private readonly Func<Window> _factory;
        private readonly DXSplashScreenViewModel _viewModel;
        private Window _window;

        private SplashScreenManager(Func<Window> factory, DXSplashScreenViewModel viewModel)
        {
            _factory = factory;
            _viewModel = viewModel;
        }

        public static SplashScreenManager Create(Func<Window> factory, DXSplashScreenViewModel viewModel) => new(factory, viewModel);

        /// <summary>
        /// Shows the splash on the application's Startup; with autoClose it closes when the
        /// dispatcher first goes idle, after the start-up work.
        /// </summary>
        public void ShowOnStartup(bool autoClose = true)
        {
            Application.Current.Startup += (_, _) =>
            {
                Show();
                if (autoClose)
                    Application.Current.Dispatcher.BeginInvoke(Close, DispatcherPriority.ApplicationIdle);
            };
        }

        public void Show()
        {
            _window = _factory();
            _window.DataContext = _viewModel;
            _window.Show();
        }

        public void Close()
        {
            _window?.Close();
            _window = null;
        }
    }
}
