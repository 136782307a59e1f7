/*
 * Hosts the WPF application. The constructor shows a splash screen, parses the command-line
 * arguments and builds a dependency-injection container holding the parsed settings, the
 * application itself, the main window and its view model. OnStartup then points the view and
 * view-model locators at this assembly, sets the theme, registers and injects four modules into
 * the navigation and main regions, and finally resolves and shows the main window. The container
 * must exist before OnStartup runs, because the module factories and the main window both resolve
 * from it.
 */
#pragma warning disable CA1030 // Use events where appropriate
#pragma warning disable CA1812 // Avoid uninstantiated internal classes

namespace FlexibleAssistant;

using System;
using System.Windows;

using DevExpress.Mvvm;
using DevExpress.Mvvm.ModuleInjection;
using DevExpress.Mvvm.POCO;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;

using Flexible.Frosting.Commands;
using Flexible.Frosting.Extensions;

using FlexibleAssistant.Services.Abstraction;
using FlexibleAssistant.Utility;
using FlexibleAssistant.ViewModels;
using FlexibleAssistant.Views;
using FlexibleAssistant.Windows;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

public partial class App
    : Application, IApplication
{
    /// <summary>
    /// Built once in the constructor; OnStartup resolves the main window from it, and the
    /// main-region view-model factories capture it.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;
    
    public App(params string[] args)
    {
        // Set up before anything else so the splash appears at startup while services and modules
        // are still being prepared.
        SplashScreenManager.Create(() => new AppSplashScreen(),
            new DXSplashScreenViewModel
            {
                Copyright = "Copyright © 2021 Sample Vendor.\nAll rights reserved.",
                Logo = new Uri("pack://application:,,,/Resources/OOLogo_H.png"),
                Title = "Flexible"
            }).ShowOnStartup(true);

        var services = new ServiceCollection();

        this.ConfigureServices(services, args);

        // Built only after every registration; services added to the collection later would not be
        // visible to this provider.
        _serviceProvider = services.BuildServiceProvider();
    }

    protected override void OnStartup(StartupEventArgs e)
    {
        // Both locators search this assembly, so view and view-model types named by string are
        // looked up here; they are set before any window is created.
        ViewModelLocator.Default = new ViewModelLocator(this.GetType().Assembly);
        ViewLocator.Default      = new ViewLocator(this.GetType().Assembly);
        
        // Set before the main window exists so its controls load with this theme.
        ApplicationThemeHelper.ApplicationThemeName = "Office2013";
        
        base.OnStartup(e);
        
        App.InitializeModules(_serviceProvider);
        
        // The null-forgiving operator relies on the MainWindow registration in ConfigureServices;
        // resolving it the first time runs its constructor, which pulls MainViewModel from the
        // same container.
        _serviceProvider.GetService<MainWindow>()!.Show();
    }

    /// <summary>
    /// Both parsers read the same argument array and are registered as singletons under their own
    /// types. TryAddSingleton adds this App as IApplication only if nothing registered IApplication
    /// earlier.
    /// </summary>
    private void ConfigureServices(IServiceCollection services, params string[] args)
    {
        var cake    = args.ParseCommandSettings();
        var flexsec = args.ParseFlexibleCommands();

        services.AddSingleton(cake);
        services.AddSingleton(flexsec);

        services.TryAddSingleton<IApplication>(this);
        services.AddSingleton<MainWindow>();
        // Created through ViewModelSource so the container hands out the POCO proxy rather than a
        // plain MainViewModel, and one instance is shared.
        services.AddSingleton(p => ViewModelSource.Create<MainViewModel>());
    }

    private static void InitializeModules(IServiceProvider provider)
    {
        // Each module key is registered twice: in the navigation region as a
        // NavigationItemViewModel with key, title, two-line caption and image, and in the main
        // region as its page. For example, Applications gets the title "Products" and the caption
        // "Flex", a newline, then "Apps".
        ModuleManager.DefaultManager.Register(
            FlexibleAssistant.ViewModels.Regions.Navigation,
            new Module(Modules.Applications, () => NavigationItemViewModel.Create(
                Modules.Applications,
                "Products",
                $"Flex{System.Environment.NewLine}Apps",
                ResourceImageHelper.GetResourceImage("Products.png"))
            ,
            typeof(NavigationItemView)));

        ModuleManager.DefaultManager.Register(
            FlexibleAssistant.ViewModels.Regions.Navigation,
            new Module(Modules.Bindings, () => NavigationItemViewModel.Create(
                Modules.Bindings,
                "Bindings",
                $"IIS{System.Environment.NewLine}Routing",
                ResourceImageHelper.GetResourceImage("Bindings.png"))
            ,
            typeof(NavigationItemView)));

        ModuleManager.DefaultManager.Register(
            FlexibleAssistant.ViewModels.Regions.Navigation,
            new Module(Modules.Certificate, () => NavigationItemViewModel.Create(
                Modules.Certificate,
                "HTTPS",
                $"SSL{System.Environment.NewLine}Certificate",
                ResourceImageHelper.GetResourceImage("Certificates.png"))
            ,
            typeof(NavigationItemView)));

        ModuleManager.DefaultManager.Register(
            FlexibleAssistant.ViewModels.Regions.Navigation,
            new Module(Modules.Identity, () => NavigationItemViewModel.Create(
                Modules.Identity,
                "Identity",
                $"OAuth{System.Environment.NewLine}OpenID Connect",
                ResourceImageHelper.GetResourceImage("Identity.png"))
            ,
            typeof(NavigationItemView)));

        // The factory wraps the constructor that takes IServiceProvider in a POCO proxy type and
        // is invoked with the captured provider whenever this module's view model is created.
        ModuleManager.DefaultManager.Register(
            FlexibleAssistant.ViewModels.Regions.Main,
            new Module(
                Modules.Applications,
                () => ViewModelSource.Factory((IServiceProvider p) => new ApplicationsViewModel(p)).Invoke(provider),
                typeof(ApplicationsView)));

        ModuleManager.DefaultManager.Register(
            FlexibleAssistant.ViewModels.Regions.Main,
            new Module(
                Modules.Bindings,
                () => ViewModelSource.Factory((IServiceProvider p) => new BindingsViewModel(p)).Invoke(provider),
                typeof(BindingsView)));

        ModuleManager.DefaultManager.Register(
            FlexibleAssistant.ViewModels.Regions.Main,
            new Module(
                Modules.Certificate,
                () => ViewModelSource.Factory((IServiceProvider p) => new CertificateViewModel(p)).Invoke(provider),
                typeof(CertificateView)));

        ModuleManager.DefaultManager.Register(
            FlexibleAssistant.ViewModels.Regions.Main,
            new Module(
                Modules.Identity,
                () => ViewModelSource.Factory((IServiceProvider p) => new IdentityViewModel(p)).Invoke(provider),
                typeof(IdentityView)));

        // Registration only describes modules; these calls inject all eight, and they come before
        // Navigate so the target item already exists.
        ModuleManager.DefaultManager.Inject(FlexibleAssistant.ViewModels.Regions.Navigation, Modules.Applications, null);
        ModuleManager.DefaultManager.Inject(FlexibleAssistant.ViewModels.Regions.Navigation, Modules.Bindings    , null);
        ModuleManager.DefaultManager.Inject(FlexibleAssistant.ViewModels.Regions.Navigation, Modules.Certificate , null);
        ModuleManager.DefaultManager.Inject(FlexibleAssistant.ViewModels.Regions.Navigation, Modules.Identity    , null);
        ModuleManager.DefaultManager.Inject(FlexibleAssistant.ViewModels.Regions.Main      , Modules.Applications, null);
        ModuleManager.DefaultManager.Inject(FlexibleAssistant.ViewModels.Regions.Main      , Modules.Bindings    , null);
        ModuleManager.DefaultManager.Inject(FlexibleAssistant.ViewModels.Regions.Main      , Modules.Certificate , null);
        ModuleManager.DefaultManager.Inject(FlexibleAssistant.ViewModels.Regions.Main      , Modules.Identity    , null);

        // Selects the Applications item in the navigation region as the starting point.
        ModuleManager.DefaultManager.Navigate(FlexibleAssistant.ViewModels.Regions.Navigation, FlexibleAssistant.ViewModels.Modules.Applications);
    }

    /// <inheritdoc />
    System.Windows.Threading.Dispatcher IApplication.Dispatcher => base.Dispatcher;
}
