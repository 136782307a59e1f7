/*
 * Code-behind for the logging view; the constructor does nothing beyond loading its XAML layout.
 */
namespace FlexibleAssistant.Views;

using System.Windows;
using System.Windows.Controls;

using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;

using FlexibleAssistant.Utility;
using FlexibleAssistant.ViewModels;

public partial class LoggingView
    : UserControl
{
    public LoggingView()
    {
        this.InitializeComponent();
    }
}
