/*
 * Entry point: brackets the whole run in a SmartInspect process enter/leave pair, builds App with
 * the arguments, loads its XAML and runs the message loop.
 */
namespace FlexibleAssistant;

using System;
using System.Windows;

using Gurock.SmartInspect;

internal static class Program
{
    [STAThread]
    private static void Main(string[] args)
    {
        SiAuto.Main.EnterProcess("Flexible");

        try
        {
            SiAuto.Si.Enabled = true;

            var app = new App(args);

            // Applies app.xaml to the App object built here.
            Application.LoadComponent(app, new Uri("/FlexibleAssistant;component/app.xaml", UriKind.Relative));

            app.Run();
        }
        finally
        {
            // Runs even if startup or Run throws.
            SiAuto.Main.LeaveProcess("Flexible");
        }
    }
}
