/*
 * Code-behind for the certificate page; only loads its XAML.
 */
namespace FlexibleAssistant.Views;

using System.Windows.Controls;

public partial class CertificateView
    : UserControl
{
    public CertificateView()
    {
        this.InitializeComponent();
    }
}
