/*
 * Finds embedded manifest resources in the assembly that holds this class, and caches both that
 * assembly and its resource names on first use.
 */
using System.IO;
using System.Linq;
using System.Reflection;

namespace FlexibleAssistant.Utility
{
	public static class ModelAssemblyHelper
	{
		#region Static Data Members

		private static Assembly  _modelAssembly;
		private static string[] _resourceNames;

		#endregion

		#region Properties

		public static Assembly ModelAssembly
		{
			get
			{
				if( _modelAssembly == null )
				{
					_modelAssembly = typeof(ModelAssemblyHelper).Assembly;
				}

				return _modelAssembly;
			}
		}

		#endregion

		#region Methods

		public static string GetResourcePath(string resourceName)
		{
			if( _resourceNames == null )
				_resourceNames = ModelAssembly.GetManifestResourceNames();

			// Matches by suffix and returns the first name in manifest order. For example,
			// "logo.png" finds "FlexibleAssistant.Resources.logo.png". If nothing matches, the
			// result is null.
			foreach( var r in _resourceNames.Where(r => r.EndsWith(resourceName)) )
				return r;

			return null;
		}

		public static Stream GetResourceStream(string resourceName)
		{
			return ModelAssembly.GetManifestResourceStream(GetResourcePath(resourceName));
		}

		#endregion
	}
}
