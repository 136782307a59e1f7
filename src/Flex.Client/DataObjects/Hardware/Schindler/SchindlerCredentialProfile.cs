/*
 * Plain record of a credential profile on one interface, with its master group, an optional
 * previous master group, a status and an optional last download date.
 */
using System;

namespace Flex.Client.DataObjects.Hardware.Schindler
{
	public class SchindlerCredentialProfile
	{
		public int InterfaceId { get; set; }

		public int MasterGroup { set; get; }

		public int? LastMasterGroup { set; get; }

		public string ProfileName { set; get; }

		public int Status { get; set; }

		public DateTime? LastDownloadDate { get; set; }
	}
}
