// Stand-in for DevExpress Reporting's web report storage and report provider: the storage contract
// that the reports part implements, and the provider that loads a report from it.
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web.Extensions;
using DevExpress.XtraReports.Web.WebDocumentViewer.Native.Services;

namespace DevExpress.XtraReports.Web.Extensions
{
    /// <summary>
    /// Reports by URL; the asynchronous forms hand on to the synchronous ones.
    /// </summary>
    public abstract class ReportStorageWebExtension
    {
        public abstract bool CanSetData(string url);

        public abstract bool IsValidUrl(string url);

        public abstract byte[] GetData(string url);

        public virtual Task<byte[]> GetDataAsync(string url) => Task.FromResult(GetData(url));

        public abstract Dictionary<string, string> GetUrls();

        public virtual Task<Dictionary<string, string>> GetUrlsAsync() => Task.FromResult(GetUrls());

        public abstract void SetData(XtraReport report, string url);

        public virtual Task SetDataAsync(XtraReport report, string url)
        {
            SetData(report, url);
            return Task.CompletedTask;
        }

        public abstract string SetNewData(XtraReport report, string defaultUrl);
    }
}

namespace DevExpress.XtraReports.Web.ClientControls
{
    /// <summary>
    /// An error whose message is shown to the user of the report viewer or designer.
    /// </summary>
    public class FaultException : Exception
    {
        public FaultException(string message) : base(message)
        {
        }
    }
}

namespace DevExpress.XtraReports.Web.WebDocumentViewer.Native.Services
{
    public class AsyncModeSettings
    {
        public bool Enabled { get; set; }
    }
}

namespace DevExpress.XtraReports.Services
{
    public class ReportProviderContext
    {
    }

    public interface IReportProviderAsync
    {
        Task<XtraReport> GetReportAsync(string id, ReportProviderContext context);
    }
}

namespace DevExpress.XtraReports.Web.Native.ClientControls.Services
{
    /// <summary>
    /// Loads a report by id from the report storage.
    /// </summary>
    public class ReportProviderAsyncProxy : XtraReports.Services.IReportProviderAsync
    {
        private readonly ReportStorageWebExtension _storage;

        public ReportProviderAsyncProxy(ReportStorageWebExtension reportStorageWebExtension, AsyncModeSettings asyncModeSettings)
        {
            _storage = reportStorageWebExtension;
        }

        public virtual async Task<XtraReport> GetReportAsync(string id, XtraReports.Services.ReportProviderContext context)
        {
            var report = new XtraReport();
            using var stream = new MemoryStream(await _storage.GetDataAsync(id));
            report.LoadLayoutFromXml(stream);
            return report;
        }
    }
}
