/*
 * A page with nothing to load; its empty Initialize means first navigation only sets the base
 * flag.
 */
using System;

namespace FlexibleAssistant.ViewModels
{
	public class LoggingViewModel : PageViewModel
	{
		#region ctor

		public LoggingViewModel(IServiceProvider provider) : base(provider)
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
