/*
 * Models kiosk rows as records: ItemsToDelete pairs a kiosk's group, floor and kiosk numbers with
 * its door location and security level, and KioskId turns those three numbers into one integer.
 * ItemsToDelete also builds a display address and deconstructs into twelve values.
 */
using AutoMapper;
using Flex.Common;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Mercury.Exceptions;
using Flex.Hardware.Services.Abstractions;
using Flex.Privileges;
using Flex.Privileges.Enumerators;
using Microsoft.EntityFrameworkCore;
using System;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace Flex.Hardware.Kone.Services
{
    public partial class AccessLevelGroupItemsService : IAccessLevelGroupItemsService
    {
        private partial record ItemsToDelete
        {
            public int KioskNo { get; init; }

            public Guid UniqueKey { get; init; }

            public int KioskId { get; init; }

            public string Description { get; init; }

            public int? Site { get; init; }

            public int? Controller { get; init; }

            public int? Door { get; init; }

            public Guid? DoorKey { get; init; }

            public decimal? PackedAddress { get; init; }

            public SecurityLevel SecurityLevel { get; init; }

            /// <summary>
            /// Unlike the init-only members, CanAssign can still be changed after construction.
            /// </summary>
            public bool CanAssign { get; set; }

            /// <summary>
            /// Null Site, Controller or Door print as empty text: group 2, floor 5, kiosk 3 with
            /// only door 7 set gives "2.5.3 (..D7)".
            /// </summary>
            public string Address => $"{GroupNo}.{FloorNo}.{KioskNo} ({Site}.{Controller}.D{Door})";

            /// <summary>
            /// Positional deconstruction must list its variables in this fixed order.
            /// </summary>
            public void Deconstruct(out int GroupNo, out int FloorNo, out int KioskNo, out Guid UniqueKey, out int KioskId, out string Description, out int? Site, out int? Controller, out int? Door, out Guid? DoorKey, out decimal? PackedAddress, out SecurityLevel SecurityLevel)
            {
                GroupNo = this.GroupNo;
                FloorNo = this.FloorNo;
                KioskNo = this.KioskNo;
                UniqueKey = this.UniqueKey;
                KioskId = this.KioskId;
                Description = this.Description;
                Site = this.Site;
                Controller = this.Controller;
                Door = this.Door;
                DoorKey = this.DoorKey;
                PackedAddress = this.PackedAddress;
                SecurityLevel = this.SecurityLevel;
            }
        }

        private record KioskId(int GroupNo, int FloorNo, int KioskNo)
        {
            /// <summary>
            /// Shifts bind tighter than |, so each number gets its own byte under a leading 0x01
            /// byte: 2, 5, 3 gives 0x01020503. A value above 255 spills into the next byte up.
            /// </summary>
            public static implicit operator int(KioskId value) => 0x01000000 | value.GroupNo << 16 | value.FloorNo << 8 | value.KioskNo;

            /// <summary>
            /// Copies only a MapItem's three numbers, so a MapItem can be used wherever a KioskId
            /// is expected.
            /// </summary>
            public static implicit operator KioskId(MapItem value) => new KioskId(value.GroupNo, value.FloorNo, value.KioskNo);
        }
    }
}
