// Stand-in for DevExpress.Xpf.Grid.DataControlBase (DevExpress WPF grid): the process-wide setting
// that lets grids be measured with infinite size. The assistant's views use WPF's own DataGrid.
namespace DevExpress.Xpf.Grid
{
    public abstract class DataControlBase : System.Windows.Controls.Control
    {
        public static bool AllowInfiniteGridSize { get; set; }
    }
}
