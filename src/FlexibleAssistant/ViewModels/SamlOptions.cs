/*
 * Plain SAML settings holders: a service EntityId, return URL and certificate list, plus
 * per-provider entries. Both lists start empty rather than null, so callers can add to them
 * directly.
 */
using System.Collections.Generic;
using DevExpress.Mvvm.DataAnnotations;

namespace FlexibleAssistant.ViewModels
{
	
	public class SamlProviderOptions
	{
		public string EntityId         { get; set; }
		public string Metadata         { get; set; }
		public bool Load                             { get; set; }

		public bool AllowUnsolicitedAuthentication { get; set; }
	}
	

	public class SamlOptions
	{
		public List<SamlProviderOptions> Providers { get; set; } = new List<SamlProviderOptions>();
		public string                     EntityId  { get; set; }

		public List<string> Certificates { get; set; } = new List<string>();
		public string       ReturnUrl    { get; set; }
	}
}
