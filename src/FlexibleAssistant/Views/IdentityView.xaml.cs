/*
 * Code-behind for the identity page, registered in the main region; the constructor only loads its
 * XAML layout.
 */
namespace FlexibleAssistant.Views;

using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;

using FlexibleAssistant.ViewModels;
using FlexibleAssistant.Views;


using System.Windows;
using System.Windows.Controls;

using Utility;

public partial class IdentityView
    : UserControl
{
    public IdentityView()
    {
        this.InitializeComponent();
    }
}
