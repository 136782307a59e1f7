/*
 * Base class for navigable pages. Each subclass supplies Initialize, which runs once on the first
 * Navigated event from the DevExpress module manager, or at construction in design mode.
 */
using System;
using System.IO;
using System.Reflection;
using DevExpress.Mvvm.ModuleInjection;
using DevExpress.Mvvm.POCO;

namespace FlexibleAssistant.ViewModels
{
	public abstract class PageViewModel
	{
		#region Private Data Members

		private          bool            _isInitialize;
		protected readonly IServiceProvider ServiceProvider;
		/// <summary>
		/// Shared folder under the common public Documents folder; derived pages read their JSON
		/// files from it.
		/// </summary>
		protected readonly string CommonAppDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "Contoso Software\\Flex");

		#endregion

		#region Constructors

		protected PageViewModel(IServiceProvider serviceProvider)
		{
			ModuleManager.DefaultManager.GetEvents(this).Navigated += OnNavigated;
			ServiceProvider = serviceProvider;
			// In design mode, Initialize runs from the base constructor. Derived field
			// initializers have already run at that point, but derived constructor bodies have
			// not.
			if( this.IsInDesignMode() )
				Initialize();
		}

		#endregion

		#region Protected Methods

		protected abstract void Initialize();

		#endregion

		#region Private Methods

		private void OnNavigated(object sender, NavigationEventArgs e)
		{
			// The flag is set only after Initialize returns, so if Initialize throws, the next
			// navigation tries again.
			if( _isInitialize )
				return;

			Initialize();

			_isInitialize = true;
		}

		#endregion
	}
}
