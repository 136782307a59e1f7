/*
 * Splash window shown at startup; the constructor only loads its XAML.
 */
namespace FlexibleAssistant.Windows;

using DevExpress.Xpf.Core;

public partial class AppSplashScreen
    : SplashScreenWindow
{
    public AppSplashScreen()
    {
        this.InitializeComponent();
    }
}
