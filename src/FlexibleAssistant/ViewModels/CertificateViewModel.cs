namespace FlexibleAssistant.ViewModels {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Security;
    using System.IO;
    using System.Net;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interop;
    using Argus.Extensions;
    using Argus.Network;
    using Cake.Core;
    using Flexible.Frosting;
    using Flexible.Frosting.CustomImplementation;
    using DevExpress.Mvvm;
    using DevExpress.Mvvm.DataAnnotations;
    using DevExpress.Mvvm.POCO;
    using Cake.Frosting;
    using Flexible;
    using Flexible.Frosting.Commands;
    using Flexible.Utility;
    using Microsoft.Extensions.DependencyInjection;
    using Newtonsoft.Json.Linq;
    using SharpNetSH;
    using System.ComponentModel;

    /// <summary>
    /// Members are virtual so the DevExpress POCO proxy can raise property change notifications and
    /// generate commands from the [Command] methods.
    /// </summary>
    public class CertificateViewModel : PageViewModel {
        public CertificateViewModel(IServiceProvider provider) : base(provider) {
        }
        /// <summary>
        /// The POCO-generated subclass overrides this null getter and resolves the dialog service
        /// registered under the key "ConsoleTerminal".
        /// </summary>
        [ServicePropertyAttribute(Key = "ConsoleTerminal")]
        protected virtual IDialogService ConsoleDialog { get { return null; } }
        [ServicePropertyAttribute]
        public virtual IDispatcherService DispatcherService { get { return null; } }
        protected override void Initialize() {
            // If settings.json is missing, the method returns before InitializeCertificates, so
            // the fields and certificate lists keep their previous values, which are null on the
            // first call.
            string path = Path.Combine(CommonAppDirectory, "settings.json");
            if (!File.Exists(path)) return;
            var data = JObject.Parse(File.ReadAllText(path));
            // A missing or non-value Methodology token is treated as "None", and a string that
            // matches no enum name also falls back to CertificateMethodology.None.
            Methodology = Enum.TryParse(data.SelectToken("$.Certificate.Methodology") is JValue value ? ( string )value : "None", out CertificateMethodology result) ? result : CertificateMethodology.None;
            AcceptTerms = data.SelectToken("$.Certificate.LetsEncrypt.AcceptTermsOfService") is JValue a && (bool)a;
            EmailAddress = (data.SelectToken("$.Certificate.LetsEncrypt.EmailAddress") as JValue)?.Value as string ?? string.Empty;
            // The HostNames array is joined into one editable string, for example
            // ["a.com","b.com"] becomes "a.com;b.com"; Save splits it back into an array.
            Hostnames = (data.SelectToken("$.Certificate.LetsEncrypt.HostNames") as JArray) is JArray joinable ? string.Join(";", joinable) : string.Empty;
            InitializeCertificates();
        }
        void InitializeCertificates() {
            // These are reset first so that when nothing is bound, the hash is empty and
            // CurrentCertificate is null, which is the state CanBindCertificate and
            // CanUnbindCertificate test for.
            CertificateHash = string.Empty;
            CurrentCertificate = null;
            // The netsh response is read as a list of dictionaries, and only the first entry's
            // "Certificate Hash" is used.
            if (SharpNetSH.NetSH.CMD.Http.Show.SSLCert("0.0.0.0:443")?.ResponseObject is List<object> instances) {
                if (instances.FirstOrDefault() is Dictionary<string, string> properties && properties.TryGetValue("Certificate Hash", out string value)) { 
                    CertificateHash = value;
                    CurrentCertificate = CertificateManager.GetCertificateByThumbprint(value);
                }
            }
            InstalledCertificates = CertificateManager.GetCertificatesFromStore();
            // Thumbprints are compared ignoring case; when CertificateHash is empty, no thumbprint
            // equals it, so every installed certificate counts as available.
            AvailableCertificates = new ObservableCollection<X509Certificate2>(InstalledCertificates.Where(p => !string.Equals(p.Thumbprint, CertificateHash, StringComparison.OrdinalIgnoreCase)));
            // The empty-hash guard keeps BoundCertificates empty when nothing is bound; otherwise
            // it holds the certificates whose thumbprint matches the binding.
            BoundCertificates = new ObservableCollection<X509Certificate2>(InstalledCertificates.Where(p => !string.IsNullOrEmpty(CertificateHash) && string.Equals(p.Thumbprint, CertificateHash, StringComparison.OrdinalIgnoreCase)));
        }
        public virtual string CertificateHash { get; set; }
        public virtual X509Certificate2 CurrentCertificate { get; set; }
        public virtual ObservableCollection<X509Certificate2> AvailableCertificates { get; set; }
        public virtual ObservableCollection<X509Certificate2> BoundCertificates { get; set; }
        public virtual List<X509Certificate2> InstalledCertificates { get; set; }
        public virtual X509Certificate2 SelectedCertificate { get; set; }
        public virtual CertificateMethodology Methodology { get; set; }
        public virtual bool AcceptTerms { get; set; }
        public virtual string EmailAddress { get; set; }
        public virtual string Hostnames { get; set; }
        [Command(Name = "SaveCommand", UseCommandManager = true)]
        public void Save() {
            // Save only updates an existing settings file; if the file is absent, nothing is
            // written.
            string path = Path.Combine(CommonAppDirectory, "settings.json");
            if (!File.Exists(path)) return;
            var data = JObject.Parse(File.ReadAllText(path));
            // Creates the whole Certificate section when it is missing; the values set here are
            // overwritten by the lines below anyway.
            if (data["Certificate"] == null) data["Certificate"] = new JObject() {
                ["LetsEncrypt"] = new JObject() {
                    ["AcceptTermsOfService"] = AcceptTerms,
                    ["EmailAddress"] = EmailAddress,
                    ["HostNames"] = new JArray() }
            };
            data["Certificate"]["Methodology"] = Methodology.ToString();
            // Covers a Certificate section that exists but has no LetsEncrypt object, which would
            // otherwise make the indexer assignments below fail.
            if(data["Certificate"]["LetsEncrypt"] == null) data["Certificate"]["LetsEncrypt"] = new JObject();
            data["Certificate"]["LetsEncrypt"]["AcceptTermsOfService"] = AcceptTerms;
            data["Certificate"]["LetsEncrypt"]["EmailAddress"] = EmailAddress;
            // Splits on commas or semicolons and drops empty entries without trimming: "a.com,
            // b.com;;c.com" becomes ["a.com", " b.com", "c.com"].
            data["Certificate"]["LetsEncrypt"]["HostNames"] = new JArray(Hostnames.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)); 
            // The parsed document is changed in place, so keys outside Certificate are written
            // back unchanged.
            File.WriteAllText(path, data.ToString());
        }
        [Command(Name = "CancelCommand", UseCommandManager = true)]
        public void Cancel() {
            // Discards unsaved edits by re-reading settings.json and the current binding.
            Initialize();
        }
        [Command(Name = "ViewCertificateCommand", CanExecuteMethodName =nameof(CanViewCertificate), UseCommandManager = true)]
        public void ViewCertificate() {
            // Passing the main window's handle makes the certificate dialog owned by that window.
            var handle = new WindowInteropHelper(Application.Current.MainWindow).Handle;
            X509Certificate2UI.DisplayCertificate(SelectedCertificate, handle);
        }
        public bool CanViewCertificate() {
            return SelectedCertificate != null;
        }
        /// <summary>
        /// Enabled when a certificate is selected and either nothing is bound or the selection
        /// differs from the bound one; this thumbprint comparison is case-sensitive.
        /// </summary>
        public bool CanBindCertificate() {
            if (SelectedCertificate != null && CurrentCertificate == null) return true;
            return SelectedCertificate != null && CurrentCertificate != null && SelectedCertificate.Thumbprint != CurrentCertificate.Thumbprint;
        }
        public bool CanUnbindCertificate() {
            return SelectedCertificate != null && CurrentCertificate != null && SelectedCertificate.Thumbprint == CurrentCertificate.Thumbprint;
        }
        [Command(Name = "BindCertificateCommand", CanExecuteMethodName = nameof(CanBindCertificate), UseCommandManager = true)]
        public void BindCertificate() {
            var main = ServiceProvider.GetService<MainViewModel>();
            // The OK button can execute only while main.IsBusy is false, so the dialog cannot be
            // confirmed until the queued work finishes; if main is null, main?.IsBusy == false is
            // false and OK stays disabled.
            UICommand command = new UICommand { AllowCloseWindow = true, IsCancel = false, IsDefault = true, Caption = "OK", Command = new DelegateCommand<CancelEventArgs>((p) => { p.Cancel = false; }, (p) => main?.IsBusy == false) };
            // The dialog is queued first; ShowDialog runs a nested message loop, so the second
            // queued operation executes while the dialog is open.
            DispatcherService.BeginInvoke(() => {
                ConsoleDialog.ShowDialog(new UICommand[] { command }, "Console", null);
            });
            DispatcherService.BeginInvoke(() => {
                main.IsBusy = true;
                try {
                    // The existing binding is deleted first because netsh rejects adding a binding
                    // to an endpoint that already has one.
                    SharpNetSH.NetSH.CMD.Http.Delete.SSLCert("0.0.0.0:443");
                    SharpNetSH.NetSH.CMD.Http.Add.SSLCert("0.0.0.0:443", certificateHash: SelectedCertificate.Thumbprint, certificateStoreName: "My", appId: Constants.AppId);
                    // Refreshing updates CurrentCertificate and both lists, and with them the bind
                    // and unbind command states.
                    InitializeCertificates();
                }
                finally {
                    // Clearing IsBusy in finally enables the OK button even when a netsh call
                    // throws.
                    main.IsBusy = false;
                }
            });
        }
        [Command(Name = "UnbindCertificateCommand", CanExecuteMethodName = nameof(CanUnbindCertificate), UseCommandManager = true)]
        public void UnbindCertificate() {
            var main = ServiceProvider.GetService<MainViewModel>();
            UICommand command = new UICommand { AllowCloseWindow = true, IsCancel = false, IsDefault = true, Caption = "OK", Command = new DelegateCommand<CancelEventArgs>((p) => { p.Cancel = false; }, (p) => main?.IsBusy == false) };
            DispatcherService.BeginInvoke(() => {
                ConsoleDialog.ShowDialog(new UICommand[] { command }, "Console", null);
            });
            DispatcherService.BeginInvoke(() => {
                main.IsBusy = true;
                try {
                    // Unbinding only removes the endpoint's binding; the certificate stays in the
                    // store.
                    SharpNetSH.NetSH.CMD.Http.Delete.SSLCert("0.0.0.0:443");
                    InitializeCertificates();
                }
                finally {
                    main.IsBusy = false;
                }
            });
        }
        [Command(Name = "DownloadWildcardCertificateCommand")]
        public void DownloadWildcardCertificate() {
            var main = ServiceProvider.GetService<MainViewModel>();
            UICommand command = new UICommand { AllowCloseWindow = true, IsCancel = false, IsDefault = true, Caption = "OK", Command = new DelegateCommand<CancelEventArgs>((p) => { p.Cancel = false; }, (p) => main?.IsBusy == false) };
            DispatcherService.BeginInvoke(() => {
                ConsoleDialog.ShowDialog(new UICommand[] { command }, "Console", null);
            });
            DispatcherService.BeginInvoke(() => {
                // The download, store and binding steps run on a task instead of on the dispatcher
                // thread.
                Task.Factory.StartNew(async () => {
                    main.IsBusy = true;
                    try {
                        // The PFX password is built into a SecureString that is made read-only
                        // before use.
                        var _certificatePassword = new SecureString();
                        "<certificate-password>".ForEach(_certificatePassword.AppendChar);
                        _certificatePassword.MakeReadOnly();
                        using var client = new Argus.Network.WebClient() { Timeout = 10 };
                        Messenger.Default.SendConsoleMessage("Downloading wildcard certificate");
                        // MachineKeySet with PersistKeySet stores the private key in the machine
                        // key store and keeps it there after this object is released, so HTTP.sys
                        // can use it for the binding.
                        var certificate = new X509Certificate2(await client.DownloadDataTaskAsync("https://certificates.example/flex-certificates/wildcard_certificate"), _certificatePassword, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);
                        using X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                        // MaxAllowed opens the LocalMachine My store with the most access the
                        // process has.
                        store.Open(OpenFlags.MaxAllowed);
                        try {
                            Messenger.Default.SendConsoleMessage("Storing certificate");
                            store.Add(certificate);
                        }
                        catch (Exception e) {
                            Messenger.Default.SendConsoleErrorMessage($"Failed to save certificate. {e.Demystify()}");
                            return;
                        }
                        SharpNetSH.NetSH.CMD.Http.Delete.SSLCert("0.0.0.0:443");
                        SharpNetSH.NetSH.CMD.Http.Add.SSLCert("0.0.0.0:443", certificateHash: certificate.Thumbprint, certificateStoreName: "My", appId: Constants.AppId);
                        InitializeCertificates();
                        // Success is judged by re-reading the binding: the endpoint's hash must
                        // equal the downloaded thumbprint, ignoring case; any other outcome prints
                        // "Failed".
                        if (!string.IsNullOrEmpty(CertificateHash) && !string.IsNullOrEmpty(certificate.Thumbprint) && string.Equals(CertificateHash, certificate.Thumbprint, StringComparison.OrdinalIgnoreCase)) {
                            Messenger.Default.SendConsoleMessage("----------------------------", ConsoleColor.Green, ConsoleMessageType.Information);
                            Messenger.Default.SendConsoleMessage("Success", ConsoleColor.Green, ConsoleMessageType.Information);
                            Messenger.Default.SendConsoleMessage("----------------------------", ConsoleColor.Green, ConsoleMessageType.Information);
                        }
                        else {
                            Messenger.Default.SendConsoleMessage("----------------------------", ConsoleColor.Red, ConsoleMessageType.Information);
                            Messenger.Default.SendConsoleMessage("Failed", ConsoleColor.Red, ConsoleMessageType.Information);
                            Messenger.Default.SendConsoleMessage("----------------------------", ConsoleColor.Red, ConsoleMessageType.Information);
                        }
                    } 
                    catch(Exception e) {
                        Messenger.Default.SendConsoleErrorMessage(e.Demystify().ToString());
                    }
                    finally {
                        main.IsBusy = false;
                    }
                });
            });
        }
        [Command(Name = "RequestCertificateCommand")]
        public void RequestCertificate() {
            // The host is built from the app's command services, with a Console view model
            // registered as IConsole so that task output can be shown in the dialog.
            CakeCommands cakeCommands = ServiceProvider.GetService<CakeCommands>();
            FlexibleCommands flexibleCommands = ServiceProvider.GetService<FlexibleCommands>();
            var cakeHost = Flexible.Frosting.CustomImplementation.CakeHostExtensions.UseModule<FlexModule>(Flexible.Frosting.CustomImplementation.CakeHostExtensions.UseContext<BuildContext>(Flexible.Frosting.CustomImplementation.CakeHost.Create(cakeCommands, flexibleCommands).ConfigureServices((p) => p.AddSingleton<IConsole, Flexible.Frosting.Console>((c) => ViewModelSource.Create<Flexible.Frosting.Console>()))));
            ServiceProvider _provider = cakeHost.Services.BuildServiceProvider();
            BuildContext context = _provider.GetService<IFrostingContext>() as BuildContext;
            // The host's container must provide a BuildContext as its IFrostingContext; otherwise
            // the request stops here, before the dialog opens.
            if (context == null) {
                throw new ArgumentNullException("BuildContext");
            }
            Cake.Core.IConsole cakeConsole = _provider.GetService<IConsole>();
            List<IFrostingTask> taskList = new List<IFrostingTask>();
            // Tasks are gathered both from individual IFrostingTask registrations and from the
            // TaskContainer.
            if (_provider.GetServices(typeof(IFrostingTask)) is IEnumerable<IFrostingTask> frostingTasks) {
                taskList.AddRange(frostingTasks);
            }
            if (_provider.GetService<TaskContainer>() is TaskContainer taskContainer) {
                taskList.AddRange(taskContainer.OfType<IFrostingTask>());
            }
            var main = ServiceProvider.GetService<MainViewModel>();
            UICommand command = new UICommand { AllowCloseWindow = true, IsCancel = false, IsDefault = true, Caption = "OK", Command = new DelegateCommand<CancelEventArgs>((p) => { p.Cancel = false; }, (p) => main?.IsBusy == false) };
            DispatcherService.BeginInvoke(() => {
                // The Cake console is passed as the dialog's view model, so the output of the
                // running task appears inside it.
                ConsoleDialog.ShowDialog(new UICommand[] { command }, "Console", cakeConsole);
            });
            DispatcherService.BeginInvoke(() => {
                Task.Factory.StartNew(async () => {
                    main.IsBusy = true;
                    try {
                        // Runs the target named "Lets Encrypt"; afterwards the context is
                        // re-initialized and change notifications are raised for all of this view
                        // model's properties.
                        await cakeHost.RunAsync("Lets Encrypt");
                        context.Initialize();
                        POCOViewModelExtensions.RaisePropertiesChanged(this);
                    }
                    catch (Exception e) {
                        // Failures are sent as a red Error console message, with the demystified
                        // exception text as the format string and no arguments.
                        Messenger.Default.Send(new ConsoleMessage() { Arguments = Array.Empty<object>(), ForegroundColor = ConsoleColor.Red, Format = e.Demystify().ToString(), MessageType = ConsoleMessageType.Error });
                    }
                    finally {
                        main.IsBusy = false;
                    }
                });
            });
        }
    }
}
