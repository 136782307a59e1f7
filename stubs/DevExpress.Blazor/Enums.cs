// Stand-in for DevExpress.Blazor (not served here): the enumerations and event data its callers use.
using System.Collections;
using Microsoft.Extensions.DependencyInjection;

namespace DevExpress.Blazor
{
    public enum CaptionPosition { Horizontal, Vertical }

    public enum ListRenderMode { Entire, Virtual }

    public enum ListBoxSelectionMode { None, Single, Multiple }

    public enum LabelPosition { Right, Left }

    public enum SizeMode { Small, Medium, Large }

    public enum RelativePosition { Inside, Outside }

    public enum VerticalEdge { Top, Bottom }

    public enum FormLayoutGroupDecoration { Default, None, Card }

    public enum ButtonRenderStyle { Primary, Secondary, Info, Link, Success, Warning, Danger, Dark, Light, None }

    public enum ButtonRenderStyleMode { Contained, Outline, Text }

    public enum DataGridColumnSortOrder { None, Ascending, Descending }

    public enum DataEditorClearButtonDisplayMode { Never, Auto }

    public enum GridElementType { DataRow, HeaderCell, DataCell }

    /// <summary>A grid whose rows can be read by their visible index.</summary>
    public interface IGrid
    {
        /// <summary>
        /// GetDataItem is the only member this stub's IGrid has. The DevExpress IGrid interface has
        /// many more.
        /// </summary>
        object GetDataItem(int visibleIndex);
    }

    public class GridCustomizeElementEventArgs
    {
        public GridElementType ElementType { get; set; }
        public IGrid Grid { get; set; }
        public int VisibleIndex { get; set; }
        public string CssClass { get; set; }
    }

    /// <summary>The page and sorting a data grid shows.</summary>
    public interface IDataGridLayout
    {
        int PageIndex { get; }
    }

    public class TreeViewNodeInfo
    {
        public object DataItem { get; set; }
        public string Text { get; set; }
    }

    public class TreeViewNodeEventArgs
    {
        public TreeViewNodeInfo NodeInfo { get; set; }
    }

    public class UploadFileInfo
    {
        public string Name { get; set; }
        public long Size { get; set; }
        public string Type { get; set; }
    }

    public class FileUploadStartEventArgs
    {
        public UploadFileInfo FileInfo { get; set; }
        public IDictionary<string, string> RequestHeaders { get; } = new Dictionary<string, string>();
    }

    public class FileUploadEventArgs
    {
        public UploadFileInfo FileInfo { get; set; }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    /// <summary>
    /// AddDevExpressBlazor here adds nothing and hands the collection back as given. The DevExpress
    /// package's method registers the services its components depend on.
    /// </summary>
    public static class DevExpressServiceCollectionExtensions
    {
        /// <summary>The stand-in's components need no services of their own.</summary>
        public static IServiceCollection AddDevExpressBlazor(this IServiceCollection services) => services;
    }
}
