/*
 * Fallback widget for unrecognized names. JsonExtensionData gathers every JSON property without a
 * matching member into _additionalData, and GetHash concatenates GenerateHash of each "key:value"
 * pair.
 */
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Flex.Client.DataObjects.Dashboard.Widgets
{
	public class Undefined : IDashboardWidget
	{
		public string Name { get; set; } = null!;
		public string GetHash()
		{
			var builder = new StringBuilder();
			foreach (var alarm in _additionalData)
			{
				builder.Append($"{alarm.Key}:{alarm.Value}".GenerateHash());
			}

			return builder.ToString();
		}
		[JsonExtensionData]
		private IDictionary<string, JToken?> _additionalData = new Dictionary<string, JToken?>();
	}
}
