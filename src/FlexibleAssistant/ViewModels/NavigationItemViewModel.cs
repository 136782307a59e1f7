/*
 * A POCO navigation tile built through ViewModelSource. Its constructor subscribes to the module
 * manager's Navigated event for this tile, so navigating to the tile navigates the Main region to
 * the module registered under the same key.
 */
using System.Windows.Media;
using DevExpress.Mvvm.ModuleInjection;
using DevExpress.Mvvm.POCO;

namespace FlexibleAssistant.ViewModels
{
	/// <summary>
	/// One tile of the navigation region. Navigating to it shows the main-region module with the
	/// same key.
	/// </summary>
	public class NavigationItemViewModel
	{
		#region ctor

		/// <summary>
		/// Protected, so instances come from Create, which builds the runtime subclass for the
		/// virtual properties.
		/// </summary>
		protected NavigationItemViewModel(string key, string caption, string subCaption, ImageSource glyph)
		{
			Key        = key;
			Caption    = caption;
			SubCaption = subCaption;
			Glyph      = glyph;

			ModuleManager.DefaultManager.GetEvents(this).Navigated += (s, e) => ModuleManager.DefaultManager.Navigate(Regions.Main, Key);
		}

		#endregion

		#region Properties

		public virtual string Key { get; }
		public virtual string Caption { get; }
		public virtual string SubCaption { get; }
		public virtual ImageSource Glyph { get; }

		#endregion

		#region Methods

		public static NavigationItemViewModel Create(string key, string caption, string subCaption, ImageSource glyph)
		{
			return ViewModelSource.Create(() => new NavigationItemViewModel(key, caption, subCaption, glyph));
		}

		#endregion
	}
}
