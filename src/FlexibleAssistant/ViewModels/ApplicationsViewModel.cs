/*
 * Builds a Cake Frosting host from the command settings, collects its tasks and shows a filtered
 * subset as task view models for the page. Initialize must run before RunTask, because it sets
 * CakeHost, Context and the console that RunTask uses. When there is no internet access, or the
 * Local flag is already set, NuGet packages come from a local folder under the common documents
 * directory. RunTask opens the console dialog and runs a target on a background task. Failures are
 * sent through the default Messenger as red error lines.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cake.Frosting;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using Flexible.Frosting;
using Flexible.Frosting.CustomImplementation;
using Flexible.Utility;
using Microsoft.Extensions.DependencyInjection;
using CakeHost = Flexible.Frosting.CustomImplementation.CakeHost;

namespace FlexibleAssistant.ViewModels
{
    public class ApplicationsViewModel : PageViewModel
    {
        private readonly string[] _blackListedTasks = { "Flex API", "Flex Companion", "Flex Identity", "Flex Built In Reports", "Flex Reports", "Flex Tac" };

        /// <summary>
        /// Task names that are listed when ShowAllTasks is off; Initialize compares them with each
        /// task's GetTaskName().
        /// </summary>
        private readonly string[] _filteredTasks = { "Flex API", "Flex Companion", "Flex Identity", "Flex Reports", "Flex Built In Reports", "Flex Tac", "Flex MQTT", "Flex Relay" };
        private Cake.Core.IConsole _cakeConsole;
        private Flexible.Frosting.Commands.FlexibleCommands _commands;

        public virtual List<IFrostingTask> Tasks { get; } = new();

        public ApplicationsViewModel(IServiceProvider provider) : base(provider)
        {
        }

        internal CakeHost CakeHost { get; private set; }

        public virtual IEnumerable<TaskViewModel> FilteredTasks { get; set; }

        public virtual BuildContext Context { get; set; }

        public virtual TaskViewModel SelectedTask { get; set; }

        /// <summary>
        /// DevExpress POCO view models resolve this from the service registered under the
        /// "CakeConsole" key; the null body only stands until then.
        /// </summary>
        [ServiceProperty(Key = "CakeConsole")]
        protected virtual IDialogService CakeConsoleDialog => null;

        [ServiceProperty] public virtual IDispatcherService DispatcherService => null;

        protected override void Initialize()
        {
            var setting = ServiceProvider.GetService<Flexible.Frosting.Commands.CakeCommands>();
            var commands = ServiceProvider.GetService<Flexible.Frosting.Commands.FlexibleCommands>();
            var source = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                "PrilaRio, Inc\\Flex\\.nuget\\packages");

            // Local is forced to true here so that the check after host creation also adds the
            // NuGet_Source Cake setting. The environment variable is process-wide and is set
            // before the host is built.
            if (!NetworkUtils.HasInternetAccess() || commands.Local)
            {
                commands.Local = true;
                Environment.SetEnvironmentVariable("CAKE_NUGET_SOURCE", source);
            }

            CakeHost = CakeHost.Create(setting, commands)
                .ConfigureServices(p =>
                {
                    // A singleton, so the console resolved below is the same instance the tasks
                    // write to and the dialog displays.
                    p.AddSingleton<Cake.Core.IConsole, Flexible.Frosting.Console>(c => ViewModelSource.Create<Flexible.Frosting.Console>());
                })
                .UseContext<BuildContext>()
                .UseModule<FlexModule>();

            if (commands.Local)
                CakeHost.UseCakeSetting("NuGet_Source", source);

            // Tasks, context and commands come from this provider, built from the host's own
            // service collection, not from the page's ServiceProvider.
            var services = CakeHost.Services.BuildServiceProvider();
            var context = services.GetService<IFrostingContext>() as BuildContext;
            if (context == null)
                throw new ArgumentNullException(nameof(BuildContext));

            _cakeConsole = services.GetService<Cake.Core.IConsole>();
            Context = context;
            // The commands are read again from the Cake services, so task filtering uses this
            // instance rather than the one fetched above.
            _commands = services.GetService<Flexible.Frosting.Commands.FlexibleCommands>();

            // Get all tasks from services.
            if (services.GetServices(typeof(IFrostingTask)) is IEnumerable<IFrostingTask> tasks)
                Tasks.AddRange(tasks);

            // Tasks can also come from a TaskContainer; OfType keeps only entries that implement
            // IFrostingTask.
            if (services.GetService<TaskContainer>() is { } container)
                Tasks.AddRange(container.OfType<IFrostingTask>());

            // With ShowAllTasks off, only tasks whose names are in _filteredTasks are kept. ToList
            // builds each view model once rather than on every enumeration.
            FilteredTasks = Tasks.Where(p =>
                _commands.ShowAllTasks
                || _filteredTasks.Contains(p.GetTaskName()))
                .Select(p => p.ToViewModel(Context, this)).ToList();

            // First throws if no task passes the filter.
            SelectedTask = FilteredTasks.First();
        }

        public Task RunTask<T>(T viewModel, string target = null) where T : class
        {
            // The OK command is enabled only while IsBusy is false, so the dialog cannot be
            // confirmed during a run.
            var main = ServiceProvider.GetService<MainViewModel>();
            var okCommand = new UICommand
            {
                AllowCloseWindow = true,
                IsCancel = false,
                IsDefault = true,
                Caption = "OK",
                Command = new DelegateCommand<CancelEventArgs>(p => p.Cancel = false, _ => main?.IsBusy == false)
            };

            // Both actions are queued on the dispatcher in order: showing the console dialog is
            // requested before the run starts.
            DispatcherService.BeginInvoke(() =>
            {
                CakeConsoleDialog.ShowDialog(new[] { okCommand }, "Console", _cakeConsole);
            });

            DispatcherService.BeginInvoke(() =>
            {
                // The run happens on the thread pool so the dispatcher stays responsive. RunTask
                // returns a completed task without waiting for the run to finish.
                Task.Factory.StartNew(async () =>
                {
                    main.IsBusy = true;

                    try
                    {
                        await CakeHost.RunAsync(target);
                        // The context is re-initialised and change notifications are raised so
                        // bindings re-read any state the target changed.
                        Context.Initialize();

                        this.RaisePropertiesChanged();
                        viewModel.RaisePropertiesChanged();
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are not rethrown; they are turned into a red ErrorLine
                        // message with a demystified stack trace.
                        Messenger.Default.Send(new ConsoleMessage
                        {
                            Arguments = Array.Empty<object>(),
                            ForegroundColor = ConsoleColor.Red,
                            Format = ex.Demystify().ToString(),
                            MessageType = ConsoleMessageType.ErrorLine
                        });
                    }
                    finally
                    {
                        // Clearing the busy flag in finally re-enables the OK command even after a
                        // failure.
                        main.IsBusy = false;
                    }
                });
            });

            return Task.CompletedTask;
        }
    }
}
