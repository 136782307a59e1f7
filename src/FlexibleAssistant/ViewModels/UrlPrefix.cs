using System;
using System.Globalization;
using DevExpress.Mvvm;

namespace FlexibleAssistant.ViewModels
{
	/// <summary>
	/// One HTTP.sys url prefix of settings.json "urls" ("scheme://host:port/path/"), in the form of
	/// Microsoft.AspNetCore.Server.HttpSys.UrlPrefix that the services read it with, but editable in
	/// the binding editor.
	/// </summary>
	public class UrlPrefix : ISupportParentViewModel
	{
		#region Properties

		public virtual string Scheme { get; set; }
		public virtual string Host { get; set; }
		public virtual int PortValue { get; set; }
		public virtual string Path { get; set; }
		public string Port => PortValue.ToString(CultureInfo.InvariantCulture);
		public string FullPrefix => $"{Scheme}://{Host}:{Port}{Path}";
		public object ParentViewModel { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// The port defaults to the scheme's (80 or 443) and the path to "/"; the path always starts
		/// and ends with "/".
		/// </summary>
		public static UrlPrefix Create(string scheme, string host, int? portValue, string path)
		{
			scheme = scheme?.ToLowerInvariant();
			if( scheme != "http" && scheme != "https" )
				throw new ArgumentOutOfRangeException(nameof(scheme), scheme, "Unsupported scheme, use http or https.");
			if( string.IsNullOrWhiteSpace(host) )
				throw new ArgumentNullException(nameof(host));

			path = string.IsNullOrEmpty(path) ? "/" : path;
			if( !path.StartsWith('/') )
				path = "/" + path;
			if( !path.EndsWith('/') )
				path += "/";

			return new UrlPrefix { Scheme = scheme, Host = host, PortValue = portValue ?? (scheme == "https" ? 443 : 80), Path = path };
		}

		/// <summary>
		/// Reads "scheme://host[:port][/path]"; an IPv6 host is written in brackets.
		/// </summary>
		public static UrlPrefix Create(string prefix)
		{
			var schemeEnd = prefix?.IndexOf("://", StringComparison.Ordinal) ?? -1;
			if( schemeEnd <= 0 )
				throw new FormatException($"Invalid prefix, missing scheme separator: '{prefix}'");

			var hostStart = schemeEnd + 3;
			var hostEnd   = prefix.Length > hostStart && prefix[hostStart] == '[' ? prefix.IndexOf(']', hostStart) + 1 : hostStart;
			if( hostEnd == 0 )
				throw new FormatException($"Invalid prefix, missing ']': '{prefix}'");
			while( hostEnd < prefix.Length && prefix[hostEnd] != ':' && prefix[hostEnd] != '/' )
				hostEnd++;

			var pathStart = prefix.IndexOf('/', hostEnd);
			if( pathStart < 0 )
				pathStart = prefix.Length;

			int? port = null;
			if( hostEnd < prefix.Length && prefix[hostEnd] == ':' )
			{
				if( !int.TryParse(prefix.AsSpan(hostEnd + 1, pathStart - hostEnd - 1), NumberStyles.None, CultureInfo.InvariantCulture, out var value) || value < 1 || value > 65535 )
					throw new FormatException($"Invalid prefix, bad port: '{prefix}'");
				port = value;
			}

			return Create(prefix[..schemeEnd], prefix[hostStart..hostEnd], port, prefix[pathStart..]);
		}

		public override string ToString() => FullPrefix;

		#endregion
	}
}
