/*
 * Holds five independent boolean control flags, each false until set.
 */
namespace Flex.UI.DataObjects
{
	public class IsonasControlState
	{
		public bool FirstCardUnlock { get; set; }
		public bool AutoUnlock { get; set; }
		public bool CardOrPin { get; set; }
		public bool Confirm { get; set; }
		public bool Decommission { get; set; }
	}
}
