/*
 * Gathers a cardholder with its company, groups and credentials for display.
 */
using System;
using System.Collections.Generic;
using Flex.API.DataObjects;

namespace Flex.UI.DataObjects
{
	public class CardholderDetails
	{
		public Cardholder Cardholder { get; set; }
		public Company Company { get; set; }
		public IEnumerable<CardholderGroup> PersonnelGroups { get; set; }
		public IEnumerable<Credential> Credentials { get; set; }
		/// <summary>
		/// Both dictionaries start empty, so callers can add or look up entries by Guid without a
		/// null check unless a setter replaces them.
		/// </summary>
		public Dictionary<Guid, IEnumerable<AccessLevelGroup>> AccessLevelGroups { get; set; } = new Dictionary<Guid, IEnumerable<AccessLevelGroup>>();
		public Dictionary<Guid, CredentialAccessLevelDetails> AccessLevels { get; set; } = new Dictionary<Guid, CredentialAccessLevelDetails>();
	}
}
