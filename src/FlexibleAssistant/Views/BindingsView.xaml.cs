/*
 * Code-behind for the bindings page, registered in the main region; the constructor only loads the
 * XAML.
 */
namespace FlexibleAssistant.Views;

using System.Windows;
using System.Windows.Controls;

using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;

using FlexibleAssistant.ViewModels;

public partial class BindingsView
    : UserControl
{
    public BindingsView()
    {
        this.InitializeComponent();
    }
}
