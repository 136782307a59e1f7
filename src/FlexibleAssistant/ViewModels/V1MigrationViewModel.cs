/*
 * A page with nothing to load; its empty Initialize means first navigation only sets the base
 * flag.
 */
using System;

namespace FlexibleAssistant.ViewModels
{
	public class V1MigrationViewModel : PageViewModel
	{
		#region ctor

		public V1MigrationViewModel(IServiceProvider provider) : base(provider)
		{

		}
		#endregion

		#region Methods

		protected override void Initialize()
		{

		}
		#endregion
	}
}
