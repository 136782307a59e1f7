/*
 * Code-behind for the main view; the constructor does nothing beyond loading its XAML layout.
 */
namespace FlexibleAssistant.Views;

using System.Windows;
using System.Windows.Controls;

using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;
using DevExpress.Mvvm.UI.Interactivity;

using FlexibleAssistant.ViewModels;

public partial class MainView
    : UserControl
{
    public MainView()
    {
        this.InitializeComponent();
    }
}
