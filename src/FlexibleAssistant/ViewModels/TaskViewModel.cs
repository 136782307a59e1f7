/*
 * Wraps one Cake Frosting task that also carries a package id, and exposes its name, description
 * and package state. Installed, Versions, Upgrade and UpgradeAvailable are recomputed on every
 * read from the BuildContext's installed tools and package list. The commands build a task name
 * string and pass it to the parent ApplicationsViewModel's RunTask; install and uninstall then
 * raise change notifications so these values are read again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using Flexible.Frosting;
using Flexible.Frosting.Abstractions;
using Flexible.Frosting.CustomImplementation;
using Flexible.Nuget;

namespace FlexibleAssistant.ViewModels
{
	public class TaskViewModel
	{
		#region Private Data Members

		private readonly Cake.Frosting.IFrostingTask _task;
		private readonly IPackageIdentity _packageIdentity;
		private readonly BuildContext _context;
		private readonly ApplicationsViewModel _parent;

		#endregion

		#region ctor

		public TaskViewModel(Cake.Frosting.IFrostingTask task, BuildContext context, ApplicationsViewModel parent)
		{
			// Tasks without IPackageIdentity are rejected here, so PackageId can always be read
			// afterwards.
			if( task is not IPackageIdentity identity )
				throw new ArgumentException("task should implement IPackageIdentity");

			_task  = task;
			_packageIdentity = identity;
			_context = context;
			_parent = parent;
		}

		#endregion

		#region Properties

		public virtual string Name => _task.GetTaskName();
		public virtual string Description => _task.GetTaskDescription();
		public virtual string PackageId => _packageIdentity.PackageId;
		/// <summary>
		/// The id match ignores case by lowercasing both sides, and the first match wins.
		/// </summary>
		public virtual PackageIdentity Installed => _context.InstalledTools.FirstOrDefault(p => p.Id.ToLower() == this.PackageId.ToLower());
		public virtual string SelectedVersion { get; set; }

		/// <summary>
		/// Lists every available version of this package except the installed one, newest first;
		/// this id comparison is case-sensitive. For example, with 1.2.0 installed and packages
		/// 1.1.0, 1.2.0 and 1.3.0, the result is 1.3.0, 1.1.0.
		/// </summary>
		public virtual IEnumerable<SemanticVersioning.Version> Versions => _context.Packages.Where(p => p.Id == this.PackageId && p.Version != this.Installed?.Version)
		                                                                   .OrderByDescending(p => p.Version)
		                                                                   .Select(p => p.Version);
		public virtual PackageIdentity Upgrade => _context.Packages.Where(p => p.Id.ToLower() == this.PackageId.ToLower())
		                                                           .OrderByDescending(p => p.Version)
		                                                           .FirstOrDefault();
		/// <summary>
		/// True only when something is installed and the newest other version is higher. In the
		/// example above, 1.3.0 &gt; 1.2.0 gives true; with 1.3.0 installed, the newest other
		/// version is 1.2.0, so the result is false.
		/// </summary>
		public virtual bool UpgradeAvailable
		{
			get
			{
				var latest = Versions.FirstOrDefault();
				var installed = _context.InstalledTools.FirstOrDefault(p => p.Id.ToLower() == this.PackageId.ToLower());

				return installed   != null
				       && latest   != null
				       && latest > installed.Version;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Start and stop are enabled only for installed packages, and they raise no notifications
		/// afterwards.
		/// </summary>
		[AsyncCommand(Name = "StartServiceCommand", CanExecuteMethodName = nameof(CanStartService), UseCommandManager = true)]
		public Task StartService()
		{
			return _parent.RunTask(this, $"Start {this.PackageId}");
		}

		public bool CanStartService()
		{
			return Installed != null;
		}

		[AsyncCommand(Name = "StopServiceCommand", CanExecuteMethodName = nameof(CanStopService), UseCommandManager = true)]
		public Task StopService()
		{
			return _parent.RunTask(this, $"Stop {this.PackageId}");
		}

		public bool CanStopService()
		{
			return Installed != null;
		}

		[AsyncCommand(Name = "InstallCommand", CanExecuteMethodName = nameof(CanInstall), UseCommandManager = true)]
		public async Task Install()
		{
			// The task name joins id and version with a dot: PackageId Flex.Api with version 2.0.0
			// gives "Install Flex.Api.2.0.0".
			await _parent.RunTask(this, $"Install {this.PackageId}.{this.SelectedVersion}");
			// Notifying after the run lets Installed, Versions and UpgradeAvailable be
			// re-evaluated.
			this.RaisePropertiesChanged();
		}

		public bool CanInstall()
		{
			return !string.IsNullOrEmpty(this.SelectedVersion);
		}

		[AsyncCommand(Name = "UninstallCommand", CanExecuteMethodName = nameof(CanUninstall), UseCommandManager = true)]
		public async Task Uninstall()
		{
			await _parent.RunTask(this, $"Uninstall {this.PackageId}");
			this.RaisePropertiesChanged();
		}

		public bool CanUninstall()
		{
			return Installed != null;
		}

		#endregion
	}
}
