using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using Cake.Core;
using Cake.Frosting;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using Flexible.Frosting;
using Flexible.Frosting.Commands;
using Flexible.Frosting.CustomImplementation;
using Flexible.Utility;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using NuGet.Packaging;
using SharpNetSH.NetSH.CMD;
using SharpNetSH.NetSH.CMD.Http;
using CakeHost = Flexible.Frosting.CustomImplementation.CakeHost;

namespace FlexibleAssistant.ViewModels
{
    /// <summary>
    /// Manages the url bindings and the authority of the services
    /// </summary>
    public class BindingsViewModel : PageViewModel
    {
        /// <summary>
        /// Basic Constructor
        /// </summary>
        public BindingsViewModel(IServiceProvider provider)
            : base(provider) { }

        /// <summary>
        /// Override the initialization to load the authority and bindings from the settings file.
        /// </summary>
        protected override void Initialize()
        {
            // Check if the setting file exists...
            var settingsFile = Path.Combine(CommonAppDirectory, "settings.json");
            // Without a settings file nothing is loaded, so Bindings and AutoAuthorities stay as
            // they were; on first load they stay null.
            if ( !File.Exists(settingsFile) )
            {
                return;
            }

            // Create the json object
            var json = JObject.Parse(File.ReadAllText(settingsFile));

            // Start with the authority
            Authority = (json.SelectToken("$.authority.url") as JValue)?.Value as string ?? "http://localhost/identity";

            // Get all the urls
            var urls = (json.SelectToken("$.urls") as JValue)?.Value as string ?? "http://*:80";
            Bindings = new ObservableCollection<UrlPrefix>(urls.Split(';').Select(UrlPrefix.Create));

            // Look through the resource and assign the parent view models...
            foreach ( var value in Bindings.OfType<ISupportParentViewModel>() )
            {
                value.ParentViewModel = this;
            }

            // Start by creating a list of auto generated autority
            AutoAuthorities = new ObservableCollection<string>();

            // Attempt to determine the authority or set one...
            AttemptToDetermineAuthorities();
        }

        #region Authority

        /// <summary>
        /// Gets the authority url
        /// </summary>
        public virtual string Authority { get; set; }

        /// <summary>
        /// Gets the set of bindings
        /// </summary>
        public virtual ObservableCollection<UrlPrefix> Bindings { get; set; }

        /// <summary>
        /// Selected binding
        /// </summary>
        public virtual UrlPrefix SelectedBinding { get; set; }

        #endregion

        #region AutoAuthority

        /// <summary>
        /// This is the list of automatically generate authority urls
        /// </summary>
        public virtual ObservableCollection<string> AutoAuthorities { get; set; }

        /// <summary>
        /// This method will attempt to identify all of the authorities available
        /// </summary>
        public void AttemptToDetermineAuthorities()
        {
            // To auto generate authority urls, we need to look through all the bindings
            // and use the host, port and path values to generate each url with /identity
            var authorities = new List<string>();
            foreach ( var binding in Bindings )
            {
                // A "+" or "*" host matches any name, so it cannot serve as an authority address;
                // the machine name and each of its IP addresses are offered instead.
                if ( binding.Host == "+" || binding.Host == "*" )
                {
                    // Add the machine name
                    authorities.Add($"{UrlPrefix.Create(binding.Scheme, Dns.GetHostName(), binding.PortValue, binding.Path)}identity");

                    // Add all the ip addresses
                    authorities.AddRange(Dns.GetHostEntry(Dns.GetHostName()).AddressList.Select(address => $"{UrlPrefix.Create(binding.Scheme, address.ToString(), binding.PortValue, binding.Path)}identity"));
                }
                else
                {
                    // Add the auto value after the forward slash
                    authorities.Add($"{binding}identity");
                }
            }

            // Clear the current auto authorities
            AutoAuthorities.Clear();
            // AutoAuthorities is cleared before refilling, so when there are no bindings the
            // suggestion list ends up empty rather than stale.
            if ( authorities.Any() )
            {
                // Sort and clear any duplicates
                AutoAuthorities.AddRange(authorities.Distinct().OrderBy(p => p, new NaturalComparer()));
            }
        }

        #endregion

        #region AddBindingCommand

        [Command(UseCommandManager = true)]
        public void AddBinding()
        {
            // Create a URL Prefix
            var binding = UrlPrefix.Create("http://*:80");
            // Bindings need this page as their parent view model, as those loaded in Initialize
            // get; the same holds for the clone made in EditBinding.
            if ( binding is ISupportParentViewModel parent )
            {
                parent.ParentViewModel = this;
            }

            // Show the add binding dialog
            if ( BindingEditorDialog.ShowDialog(MessageButton.OKCancel, "Add Binding", binding) != MessageResult.OK )
            {
                return;
            }

            // Add the new binding
            Bindings = Bindings ?? new ObservableCollection<UrlPrefix>();
            AutoAuthorities = AutoAuthorities ?? new ObservableCollection<string>();
            Bindings.Add(binding);
            // The new binding is selected so the edit, delete and reserve commands apply to it at
            // once.
            SelectedBinding = binding;

            // Attempt to reset the authorities
            AttemptToDetermineAuthorities();
        }

        #endregion

        #region EditBindingCommand

        [Command(UseCommandManager = true, CanExecuteMethodName = "CanEditBinding")]
        public void EditBinding()
        {
            // Lets clone the binding...
            var binding = UrlPrefix.Create(SelectedBinding.Scheme, SelectedBinding.Host, SelectedBinding.PortValue, SelectedBinding.Path);
            if ( binding is ISupportParentViewModel parent )
            {
                parent.ParentViewModel = this;
            }

            // Show the edit binding dialog
            if ( BindingEditorDialog.ShowDialog(MessageButton.OKCancel, "Edit Binding", binding) != MessageResult.OK )
            {
                return;
            }

            // Replace the old binding
            var index = Bindings.IndexOf(SelectedBinding);
            // Inserting the clone before removing keeps the binding at the same position in the
            // list; the old instance is dropped only after the dialog returns OK, so cancelling
            // leaves the list untouched.
            Bindings.Insert(index, binding);
            Bindings.Remove(SelectedBinding);
            SelectedBinding = binding;

            // Attempt to reset the authorities
            AttemptToDetermineAuthorities();
        }

        /// <summary>
        /// Determines where ot not the edit binding command is enabled
        /// </summary>
        public bool CanEditBinding()
        {
            // Check if a binding is selected
            return SelectedBinding != null;
        }
        #endregion

        #region DeleteBindingCommand

        [Command(UseCommandManager = true, CanExecuteMethodName = "CanDeleteBinding")]
        public void DeleteBinding()
        {
            // Validate the user wishes to remove the binding
            if ( MessageBoxService.Show("Do you wish to remove this binding?", "Delete Binding", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes )
            {
                return;
            }

            // Remove the selected binding
            Bindings.Remove(SelectedBinding);
            // Selection is cleared after removal so the edit, delete and reserve commands become
            // disabled.
            SelectedBinding = null;

            // Attempt to reset the authorities
            AttemptToDetermineAuthorities();
        }

        /// <summary>
        /// Determines where ot not the delete binding command is enabled
        /// </summary>
        public bool CanDeleteBinding()
        {
            // Check if a binding is selected
            return SelectedBinding != null;
        }
        #endregion

        #region SaveCommand

        [Command(UseCommandManager = true)]
        public void Save()
        {
            // Get the settings file
            var settingsFile = Path.Combine(CommonAppDirectory, "settings.json");
            // Save only updates an existing settings file and never creates one; with no file
            // nothing is written and no restart is offered.
            if ( !File.Exists(settingsFile) )
            {
                return;
            }

            // Load the settings
            var json = JObject.Parse(File.ReadAllText(settingsFile));
            // The authority object is created when missing so the url can be assigned beneath it
            // without a null reference.
            if ( json["authority"] == null )
            {
                json["authority"] = new JObject();
            }

            // Set the authority if not null
            if ( !string.IsNullOrEmpty(Authority) )
            {
                // An empty authority leaves any url already in the file unchanged instead of
                // clearing it.
                json["authority"]["url"] = Authority;
            }

            // Join all the bindings
            json["urls"] = string.Join(';', Bindings.Select(p => p.ToString().TrimEnd('/')));

            // Save the file
            File.WriteAllText(settingsFile, json.ToString());

            // Validate the user wishes to restart the services
            if ( MessageBoxService.Show("Do you wish to restart all the services?", "Restart Services", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes )
            {
                return;
            }

            // Get the commands used by the cake host...
            var commands = ServiceProvider.GetService<CakeCommands>();
            // These are resolved from the page's own provider, while the provider built below
            // serves only the restart host.
            var flexibleCommands = ServiceProvider.GetService<FlexibleCommands>();

            // Create the builder.
            var cakeHost = CakeHost.Create(commands, flexibleCommands)
                                   .ConfigureServices(p => { p.AddSingleton<IConsole, Flexible.Frosting.Console>(c => ViewModelSource.Create<Flexible.Frosting.Console>()); })
                                   .UseContext<BuildContext>()
                                   .UseModule<FlexModule>();

            // Build the service provider
            var serviceProvider = cakeHost.Services
                                          .BuildServiceProvider();

            // Get the context
            var context = serviceProvider.GetService<IFrostingContext>() as BuildContext;

            // Verify the context was created
            if ( context == null )
            {
                // Without a BuildContext the restart cannot run, so this fails before any dialog
                // is shown.
                throw new ArgumentNullException("BuildContext");
            }

            // Get the console...
            var cakeConsole = serviceProvider.GetService<IConsole>();

            // Create the list of tasks
            var tasks = new List<IFrostingTask>();
            // Tasks come from both the registered IFrostingTask services and the TaskContainer,
            // when one is registered.
            if ( serviceProvider.GetServices(typeof(IFrostingTask)) is IEnumerable<IFrostingTask> additionalTasks )
            {
                tasks.AddRange(additionalTasks);
            }

            // The container is optional; with no registration only the registered task services
            // are used.
            var container = serviceProvider.GetService<TaskContainer>();
            if ( container != null )
            {
                tasks.AddRange(container.OfType<IFrostingTask>());
            }

            // Get the main view model to set busy
            var main = ServiceProvider.GetService<MainViewModel>();

            // Show the console window...
            var command = new UICommand
                          {
                              AllowCloseWindow = true,
                              Command          = new DelegateCommand<CancelEventArgs>(p => p.Cancel = false, p => main?.IsBusy == false),
                              IsCancel         = false,
                              IsDefault        = true,
                              Caption          = "OK"
                          };

            // Send the delayed window open command
            DispatcherService.BeginInvoke(() => ConsoleDialog.ShowDialog(new[] { command }, "Console", cakeConsole));

            // Begin invoking the dispatcher service...
            DispatcherService.BeginInvoke(() => Task.Factory.StartNew(async () =>
                                                                      {
                                                                          // Set busy...
                                                                          main.IsBusy = true;
                                                                          // Errors go to the console as red error messages
                                                                          // instead of propagating, and busy is always cleared
                                                                          // in finally so the OK button becomes usable again.
                                                                          try
                                                                          {
                                                                              // Execute the task
                                                                              await cakeHost.RunAsync("Restart All Services");

                                                                              // Initialize the environment...
                                                                              context.Initialize();

                                                                              // Raise the properties changed..
                                                                              this.RaisePropertiesChanged();
                                                                          }
                                                                          catch ( Exception exception )
                                                                          {
                                                                              // Log the error
                                                                              Messenger.Default.Send(new ConsoleMessage
                                                                                                     {
                                                                                                         Arguments       = Array.Empty<object>(),
                                                                                                         ForegroundColor = ConsoleColor.Red,
                                                                                                         Format          = exception.Demystify().ToString(),
                                                                                                         MessageType     = ConsoleMessageType.Error
                                                                                                     });
                                                                          }
                                                                          finally
                                                                          {
                                                                              // Set busy...
                                                                              main.IsBusy = false;
                                                                          }
                                                                      }));
        }

        #endregion

        #region CancelCommand

        /// <summary>
        /// Cancel discards unsaved edits by reloading everything from the settings file.
        /// </summary>
        [Command(UseCommandManager = true)]
        public void Cancel()
        {
            // Reset the ability to edit...
            Initialize();
        }

        #endregion

        #region ReserveUrlCommand

        /// <summary>
        /// No CanExecuteMethodName is given here, so CanReserveUrl may not guard the command and
        /// the handler reads SelectedBinding directly.
        /// </summary>
        [Command(UseCommandManager = true)]
        public void ReserveUrl()
        {
            // Get the main view model
            var main = ServiceProvider.GetService<MainViewModel>();

            // Show the console window...
            var command = new UICommand
                          {
                              AllowCloseWindow = true,
                              Command          = new DelegateCommand<CancelEventArgs>(p => p.Cancel = false, p => main?.IsBusy == false),
                              IsCancel         = false,
                              IsDefault        = true,
                              Caption          = "OK"
                          };

            // Show the console window
            DispatcherService.BeginInvoke(() => ConsoleDialog.ShowDialog(new[] { command }, "Console", null));

            // Begin invoking the dispatcher service...
            DispatcherService.BeginInvoke(() =>
                                          {
                                              // Set busy...
                                              main.IsBusy = true;
                                              // Busy is cleared in finally, so a failing
                                              // reservation still re-enables the console's OK
                                              // button.
                                              try
                                              {
                                                  // Display all the current route
                                                  Show.UrlAcl(null);

                                                  // Add the new url and sddl
                                                  Add.UrlAcl(SelectedBinding.ToString(), null, "D:(A;;GX;;;S-1-1-0)");
                                              }
                                              finally
                                              {
                                                  // Set busy...
                                                  main.IsBusy = false;
                                              }
                                          });
        }

        /// <summary>
        /// Determines where ot not the reserve url command is enabled
        /// </summary>
        public bool CanReserveUrl()
        {
            // Check if a binding is selected
            return SelectedBinding != null;
        }
        #endregion

        /// <summary>
        /// Gets the binding editor dialog service
        /// </summary>
        [ServiceProperty(Key = "BindingEditor")]
        protected virtual IDialogService BindingEditorDialog => null;

        /// <summary>
        /// Gets the console dialog service
        /// </summary>
        [ServiceProperty(Key = "ConsoleTerminal")]
        protected virtual IDialogService ConsoleDialog => null;

        /// <summary>
        /// Gets the dispatcher service
        /// </summary>
        [ServiceProperty]
        public virtual IDispatcherService DispatcherService => null;

        /// <summary>
        /// Gets the message box service instance
        /// </summary>
        [ServiceProperty(SearchMode = ServiceSearchMode.PreferParents)]
        protected virtual IMessageBoxService MessageBoxService => null;
    }
}
