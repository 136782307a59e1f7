/*
 * Code-behind for the V1 migration view; it only loads its XAML.
 */
namespace FlexibleAssistant.Views
{
    public partial class V1MigrationView
    {
        public V1MigrationView()
        {
            InitializeComponent();
        }
    }
}
