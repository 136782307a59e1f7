/*
 * Code-behind for the applications page; the constructor only loads its XAML layout.
 */
namespace FlexibleAssistant.Views;

using System.Windows;
using System.Windows.Controls;

using DevExpress.Mvvm.UI;

using FlexibleAssistant.ViewModels;

public partial class ApplicationsView
    : UserControl
{
    public ApplicationsView()
    {
        this.InitializeComponent();
    }
}
