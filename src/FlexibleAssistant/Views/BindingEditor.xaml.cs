/*
 * Code-behind for the binding editor control; only loads its XAML layout.
 */
namespace FlexibleAssistant.Views;

using System.Windows.Controls;

using FlexibleAssistant.ViewModels;

public partial class BindingEditor
    : UserControl
{
    public BindingEditor()
    {
        this.InitializeComponent();
    }
}
