/*
 * Plain record of a master group: its id, description, creation and update times, and owning
 * interface id.
 */
using System;

namespace Flex.Client.DataObjects.Hardware.Schindler
{
    public class SchindlerMasterGroup
	{
		public int Id { get; set; }

		public string Description { get; set; }

		public DateTime Created { get; set; }

		public DateTime LastUpdated { get; set; }

        public int InterfaceId { get; set; }
    }
}
