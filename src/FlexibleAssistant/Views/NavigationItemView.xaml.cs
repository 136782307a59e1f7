/*
 * Code-behind for the navigation item view; it only loads its XAML.
 */
namespace FlexibleAssistant.Views
{
    public partial class NavigationItemView
    {
        public NavigationItemView()
        {
            InitializeComponent();
        }
    }
}
