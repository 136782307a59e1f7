/*
 * Edits identity provider settings kept as top-level sections of identity.settings.json in the
 * shared application folder, and can then restart a service through a Cake Frosting host.
 * Initialize reads the file into four option objects through the LoadOptions overloads, and the
 * view binds to those objects. Save merges them back into the file and, if the user agrees, builds
 * a host, opens a console dialog bound to its console, and runs the restart task in the background
 * while MainViewModel.IsBusy stays true. Cancel reloads from disk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using Flexible.Frosting.CustomImplementation;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace FlexibleAssistant.ViewModels
{
	public class IdentityViewModel : PageViewModel
	{
		#region Properties


		/// <summary>
		/// These instances are created once and never replaced; loading and saving only change
		/// their properties.
		/// </summary>
		public OAuthOptions GoogleOptions { get; } = ViewModelSource.Create<OAuthOptions>();
		public OAuthOptions MicrosoftOptions { get; } = ViewModelSource.Create<OAuthOptions>();
		public WsFederationOptions WsFederationOptions { get; } = ViewModelSource.Create<WsFederationOptions>();
		public OAuthOptions AzureAdOptions { get; } = ViewModelSource.Create<OAuthOptions>();

		#endregion

		#region ctor

		public IdentityViewModel(IServiceProvider provider) : base(provider)
		{
		}
		#endregion

		#region Services

		/// <summary>
		/// The DevExpress POCO runtime resolves these services. The console dialog is looked up by
		/// its key, and the message box service prefers parent view models.
		/// </summary>
		[ServiceProperty(Key = "ConsoleTerminal")]
		protected virtual IDialogService ConsoleDialog => null;

		[ServiceProperty]
		public virtual IDispatcherService DispatcherService => null;

		[ServiceProperty(SearchMode = ServiceSearchMode.PreferParents)]
		protected virtual IMessageBoxService MessageBoxService => null;

		#endregion

		#region Methods

		/// <summary>
		/// The base class calls this on first navigation, and Cancel calls it too. If the file is
		/// missing, it returns early and leaves the options as they were, so on a first load all
		/// four stay disabled.
		/// </summary>
		protected override void Initialize()
		{
			var json = Path.Combine(CommonAppDirectory, "identity.settings.json");
			if( !File.Exists(json) )
				return;

			var root = JObject.Parse(File.ReadAllText(json));

			// Each call enables its option object only if the section exists as a JSON object. The
			// WsFederation call binds to the second overload because of the argument's type.
			LoadOptions(root, "Google", GoogleOptions);
			LoadOptions(root, "Microsoft", MicrosoftOptions);
			LoadOptions(root, "WsFederation", WsFederationOptions);
			LoadOptions(root, "AzureAd", AzureAdOptions);

			this.RaisePropertiesChanged();
		}

		[Command(Name = "SaveCommand", UseCommandManager = true)]
		public void Save()
		{
			// The file is re-read and the parsed tree edited, rather than a fresh file written, so
			// unknown keys and other sections survive. If the file does not exist, nothing is
			// saved and no restart prompt appears.
			var json = Path.Combine(CommonAppDirectory, "identity.settings.json");
			if( !File.Exists(json) )
				return;

			var root = JObject.Parse(File.ReadAllText(json));

			// For an enabled provider, a missing section is created and three keys are
			// overwritten; other keys in that section are kept. A disabled provider loses its
			// whole section, which is how LoadOptions later reads it back as disabled. For
			// example, with Google disabled the "Google" section is removed, and the next
			// Initialize sets GoogleOptions.Enabled to false.
			if( GoogleOptions.Enabled )
			{
				if( root["Google"] == null )
					root["Google"] = new JObject();
				root["Google"]["DisplayName"] = GoogleOptions.DisplayName;
				root["Google"]["ClientId"] = GoogleOptions.ClientId;
				root["Google"]["ClientSecret"] = GoogleOptions.ClientSecret;
			}
			else
			{
				root.Remove("Google");
			}

			if( MicrosoftOptions.Enabled )
			{
				if( root["Microsoft"] == null )
					root["Microsoft"] = new JObject();
				root["Microsoft"]["DisplayName"] = MicrosoftOptions.DisplayName;
				root["Microsoft"]["ClientId"] = MicrosoftOptions.ClientId;
				root["Microsoft"]["ClientSecret"] = MicrosoftOptions.ClientSecret;
			}
			else
			{
				root.Remove("Microsoft");
			}

			if( WsFederationOptions.Enabled )
			{
				if( root["WsFederation"] == null )
					root["WsFederation"] = new JObject();
				root["WsFederation"]["DisplayName"] = WsFederationOptions.DisplayName;
				root["WsFederation"]["MetadataAddress"] = WsFederationOptions.MetadataAddress;
				root["WsFederation"]["Wtrealm"] = WsFederationOptions.Wtrealm;
			}
			else
			{
				root.Remove("WsFederation");
			}

			if( AzureAdOptions.Enabled )
			{
				if( root["AzureAd"] == null )
					root["AzureAd"] = new JObject();
				root["AzureAd"]["DisplayName"] = AzureAdOptions.DisplayName;
				root["AzureAd"]["ClientId"] = AzureAdOptions.ClientId;
				root["AzureAd"]["ClientSecret"] = AzureAdOptions.ClientSecret;
			}
			else
			{
				root.Remove("AzureAd");
			}
			
			// JToken.ToString writes indented JSON and replaces the whole file.
			File.WriteAllText(json, root.ToString());

			// Any answer other than Yes stops here, with the settings already saved.
			if( MessageBoxService.Show("Do you wish to restart the Flex Identity service?", "Restart Service", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes )
				return;

			// The command sets come from the application's container, but the host builds its own
			// services. The console is registered as a singleton POCO Console, so the dialog and
			// the run share one instance.
			var cakeCommands = ServiceProvider.GetService<Flexible.Frosting.Commands.CakeCommands>();
			var flexibleCommands = ServiceProvider.GetService<Flexible.Frosting.Commands.FlexibleCommands>();

			var host = Flexible.Frosting.CustomImplementation.CakeHost.Create(cakeCommands, flexibleCommands)
			                                                           .ConfigureServices(p => 
				                                                                              p.AddSingleton<Cake.Core.IConsole, Flexible.Frosting.Console>(c => ViewModelSource.Create<Flexible.Frosting.Console>()))
			                                                           .UseContext<Flexible.Frosting.BuildContext>()
			                                                           .UseModule<Flexible.Frosting.CustomImplementation.FlexModule>();

			var services = host.Services.BuildServiceProvider();

			var frostingContext = services.GetService<Cake.Frosting.IFrostingContext>() ;
			// The concrete BuildContext is needed so it can be reinitialized after the run. Any
			// other context type, or none, throws.
			if( frostingContext is not Flexible.Frosting.BuildContext context )
				throw new ArgumentNullException("BuildContext");

			var cakeConsole = services.GetService<Cake.Core.IConsole>();
			var tasks = new List<Cake.Frosting.IFrostingTask>();
			if( services.GetServices(typeof(Cake.Frosting.IFrostingTask)) is IEnumerable<Cake.Frosting.IFrostingTask> frostingTasks )
				tasks.AddRange(frostingTasks);
			var taskContainer = services.GetService<Flexible.Frosting.TaskContainer>();
			if( taskContainer != null )
				tasks.AddRange(taskContainer.OfType<Cake.Frosting.IFrostingTask>());

			var main = ServiceProvider.GetService<MainViewModel>();
			// The OK button closes the console window and leaves Cancel false. It can execute only
			// when MainViewModel exists and is not busy, so OK cannot close the dialog while the
			// restart runs.
			var command = new UICommand
			              {
				              AllowCloseWindow = true,
				              IsCancel = false,
				              IsDefault = true,
				              Caption = "OK",
				              Command = new DelegateCommand<CancelEventArgs>(p =>
				                                                             {
					                                                             p.Cancel = false;
				                                                             }, p => main?.IsBusy == false)
			              };

			// This is queued before the run. ShowDialog is modal, but its nested message loop
			// still processes the next queued operation, so the run starts while the dialog is
			// open.
			DispatcherService.BeginInvoke(() => ConsoleDialog.ShowDialog(new[] { command }, "Console", cakeConsole));

			DispatcherService.BeginInvoke(() =>
			                              {
				                              // The run happens on a pool thread. IsBusy is set
				                              // first and cleared in finally, so OK becomes
				                              // available again whether the restart succeeds or
				                              // fails.
				                              Task.Factory.StartNew(async () =>
				                                                    {
					                                                    main.IsBusy = true;
					                                                    try
					                                                    {
						                                                    await host.RunAsync("Restart Identity Service");
						                                                    context.Initialize();
						                                                    this.RaisePropertiesChanged();
					                                                    }
					                                                    catch( Exception ex )
					                                                    {
						                                                    // Failures are not rethrown. Instead, the
						                                                    // demystified exception text is sent through the
						                                                    // default messenger as a red error console message.
						                                                    Messenger.Default.Send(new Flexible.Frosting.ConsoleMessage
						                                                                           {
							                                                                           Arguments   = Array.Empty<object>(),
							                                                                           ForegroundColor = ConsoleColor.Red,
							                                                                           Format      = ex.Demystify()
							                                                                                           .ToString(),
							                                                                           MessageType = Flexible.Frosting.ConsoleMessageType.Error
						                                                                           });
					                                                    }
					                                                    finally
					                                                    {
						                                                    main.IsBusy = false;
					                                                    }
				                                                    });
			                              });
		}

		[Command(Name = "CancelCommand", UseCommandManager = true)]
		public void Cancel()
		{
			// This reloads from disk and overwrites unsaved edits. If the file is missing,
			// Initialize returns early and the edits stay.
			Initialize();
		}

		/// <summary>
		/// A section counts as present only when "$.name" resolves to a JSON object; a string,
		/// array or null value disables the option. Keys missing inside the section read as null.
		/// Disabling leaves the other fields unchanged.
		/// </summary>
		private void LoadOptions(JToken json, string sectionName, OAuthOptions options)
		{
			if( json.SelectToken($"$.{sectionName}") is JObject section )
			{
				options.Enabled      = true;
				options.DisplayName  = section.Value<string>("DisplayName");
				options.ClientId     = section.Value<string>("ClientId");
				options.ClientSecret = section.Value<string>("ClientSecret");
			}
			else
			{
				options.Enabled = false;
			}
		}

		/// <summary>
		/// Follows the same rule as the OAuth overload, but reads the metadata address and realm
		/// instead of client credentials.
		/// </summary>
		private void LoadOptions(JToken json, string sectionName, WsFederationOptions options)
		{
			if( json.SelectToken($"$.{sectionName}") is JObject section )
			{
				options.Enabled         = true;
				options.MetadataAddress = section.Value<string>("MetadataAddress");
				options.Wtrealm         = section.Value<string>("Wtrealm");
				options.DisplayName     = section.Value<string>("DisplayName");
			}
			else
			{
				options.Enabled = false;
			}
		}

		#endregion
	}
}
