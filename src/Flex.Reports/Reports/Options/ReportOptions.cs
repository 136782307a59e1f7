/*
 * Binds the "Reports" configuration section into file report and dashboard lists, which are empty
 * when the section omits them.
 */
using System;

namespace Flex.Reports.Options
{
    public class ReportOptions
    {
        public const string Section = "Reports";
        public ReportInfo[] Reports { get; set; } = Array.Empty<ReportInfo>();
        public ReportInfo[] Dashboards { get; set; } = Array.Empty<ReportInfo>();
    }
}
