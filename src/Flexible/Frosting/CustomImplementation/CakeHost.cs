/*
 * Builds a dependency-injection container from Cake's core, common and NuGet modules plus the
 * parsed Cake and Flexible options, and turns each run into a fresh service provider. RunAsync
 * gathers the tasks registered as IFrostingTask services and those of an optional TaskContainer
 * service, registers them with the Cake engine, and picks a script host from the dry-run, tree and
 * description switches before running one target. The Cake configuration is built from Settings
 * only when a provider first resolves it, so entries added before a run take effect in that run.
 * Failures come back as -1 instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Cake.Cli;
using Cake.Common.Modules;
using Cake.Core;
using Cake.Core.Configuration;
using Cake.Core.Diagnostics;
using Cake.Core.IO;
using Cake.Core.Modules;
using Cake.Core.Scripting;
using Cake.Frosting;
using Cake.NuGet;
using Flexible.Frosting.Commands;
using Flexible.Frosting.Extensions;
using Microsoft.Extensions.DependencyInjection;

namespace Flexible.Frosting.CustomImplementation
{
    /// <summary>
    /// A Cake host like Cake.Frosting's, but built from the parsed Cake and Flexible options, with
    /// its services open to the caller, runnable for one target at a time, and taking tasks whose
    /// names are made at run time (<see cref="TaskContainer"/>).
    /// </summary>
    public sealed class CakeHost
    {
        private readonly CakeCommands _commands;
        /// <summary>
        /// Passed to CreateConfiguration each time a run's provider resolves ICakeConfiguration, so
        /// changes made between runs are seen by the next run.
        /// </summary>
        internal readonly List<KeyValuePair<string, string>> Settings = new();

        private CakeHost(CakeCommands commands, FlexibleCommands flexibleCommands)
        {
            // With null commands the defaults apply, so Run falls back to the "Default" target.
            _commands = commands ?? new CakeCommands();
            Services = new ServiceCollection();
            Services.AddSingleton(_commands);
            Services.AddSingleton(flexibleCommands ?? new FlexibleCommands());
            Services.AddSingleton<ICakeLog, CakeBuildLog>();
            Services.AddSingleton<IConsole, CakeConsole>();
            Services.AddSingleton<ICakeReportPrinter, CakeReportPrinter>();
            // An empty lookup: options reach Cake through the parsed CakeCommands, not through raw
            // arguments.
            Services.AddSingleton<ICakeArguments>(new CakeArguments(Array.Empty<string>().ToLookup(p => p)));
            // A factory, so the configuration is made inside each provider after ConfigureServices
            // and any Settings changes, not here.
            Services.AddSingleton<ICakeConfiguration>(p =>
            {
                var environment = p.GetRequiredService<ICakeEnvironment>();
                return new CakeConfigurationProvider(p.GetRequiredService<IFileSystem>(), environment)
                    .CreateConfiguration(environment.WorkingDirectory, Settings, new Dictionary<string, string>());
            });
            Services.UseModule<CoreModule>();
            Services.UseModule<CommonModule>();
            Services.UseModule<NuGetModule>();
            // Registering the interface through the concrete singleton keeps one context instance
            // per provider for both types.
            Services.AddSingleton<FrostingContext>();
            Services.AddSingleton<IFrostingContext>(p => p.GetService<FrostingContext>());

            // As Cake.Frosting does: the tasks of the program's own assembly.
            foreach (var type in Assembly.GetEntryAssembly()?.GetExportedTypes() ?? Type.EmptyTypes)
                if (typeof(IFrostingTask).IsAssignableFrom(type) && type.IsClass && !type.IsAbstract)
                    Services.AddSingleton(typeof(IFrostingTask), type);
        }

        public IServiceCollection Services { get; }

        public static CakeHost Create(CakeCommands commands, FlexibleCommands flexibleCommands)
        {
            return new CakeHost(commands, flexibleCommands);
        }

        public static CakeHost Create(string[] args)
        {
            return new CakeHost(args.ParseCommandSettings(), args.ParseFlexibleCommands());
        }

        public CakeHost ConfigureServices(Action<IServiceCollection> services)
        {
            services(Services);
            return this;
        }

        /// <summary>
        /// Runs the target named by -t/--target, or "Default".
        /// </summary>
        public int Run()
        {
            // Blocks until the asynchronous run ends; a null or empty target becomes "Default".
            return RunAsync(string.IsNullOrEmpty(_commands.Target) ? "Default" : _commands.Target).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Runs one target with a fresh set of services; returns 0, or -1 after logging the error.
        /// </summary>
        public async Task<int> RunAsync(string target)
        {
            // Disposing the provider at the end releases its singletons, so each call gets new
            // engine, context and task instances.
            await using var provider = Services.BuildServiceProvider();
            var log = provider.GetRequiredService<ICakeLog>();
            try
            {
                log.Verbosity = _commands.Verbosity;
                var environment = provider.GetRequiredService<ICakeEnvironment>();
                // A relative working directory is resolved against the environment's current one.
                if (_commands.WorkingDirectory != null)
                    environment.WorkingDirectory = _commands.WorkingDirectory.MakeAbsolute(environment);

                var engine = provider.GetRequiredService<ICakeEngine>();
                var context = provider.GetRequiredService<IFrostingContext>();
                var tasks = provider.GetServices<IFrostingTask>().ToList();
                // TaskContainer is optional; its tasks come after the assembly's, so a same-named
                // assembly task wins in RegisterTasks.
                if (provider.GetService<TaskContainer>() is { } container)
                    tasks.AddRange(container);
                RegisterTasks(engine, context, log, tasks);

                // DryRun takes precedence over Tree, Tree over Description; with none set the real
                // build host runs.
                IScriptHost host = _commands.DryRun ? new DryRunScriptHost<IFrostingContext>(engine, context, log)
                    : _commands.Tree ? new TreeScriptHost(engine, context, provider.GetRequiredService<IConsole>())
                    : _commands.Description ? new DescriptionScriptHost(engine, context, provider.GetRequiredService<IConsole>())
                    : new BuildScriptHost<IFrostingContext>(engine, provider.GetRequiredService<IExecutionStrategy>(), context,
                        provider.GetRequiredService<ICakeReportPrinter>(), provider.GetRequiredService<ICakeConfiguration>(), log);
                // The exclusive setting makes the host run only the target itself, without its
                // dependencies.
                if (_commands.Exclusive)
                    host.Settings.UseExclusiveTarget();
                await host.RunTargetAsync(target);
                return 0;
            }
            catch (Exception ex)
            {
                // Only the message shows at normal verbosity; the full exception with stack trace
                // needs verbose logging.
                log.Error(ex.Message);
                log.Verbose(ex.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Registers each task once under its name, with its description, criteria and dependencies.
        /// </summary>
        private static void RegisterTasks(ICakeEngine engine, IFrostingContext context, ICakeLog log, IEnumerable<IFrostingTask> tasks)
        {
            // Case-insensitive, so "Build" and "build" count as one name and the later task is
            // skipped without a warning.
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var task in tasks)
            {
                var name = task.GetTaskName();
                if (!names.Add(name))
                    continue;
                log.Debug("Registering task: {0}", name);
                var builder = engine.RegisterTask(name)
                                    .Description(task.GetTaskDescription())
                                    .Does(c => task.RunAsync(context))
                                    .WithCriteria(c => task.ShouldRun(context), task.SkippedMessage);
                // A dependency is named by the TaskName attribute of its type, else its class
                // name, and must match that task's own registered name.
                foreach (var dependency in task.GetType().GetCustomAttributes<IsDependentOnAttribute>())
                    builder.IsDependentOn(dependency.Task.GetCustomAttribute<TaskNameAttribute>()?.Name ?? dependency.Task.Name);
            }
        }
    }
}
