/*
 * Describes one configured file report or dashboard, found by UniqueId, read from Path, and
 * optionally gated by UserRight.
 */
using System;
using Flex.Privileges;

namespace Flex.Reports.Options
{
    public class ReportInfo
    {
        public Guid UniqueId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Path { get; set; }
        public UserRights? UserRight { get; set; }
    }
}
