/*
 * Code-behind for the navigation view; it only loads its XAML.
 */
namespace FlexibleAssistant.Views
{
    public partial class NavigationView
    {
        public NavigationView()
        {
            InitializeComponent();
        }
    }
}
