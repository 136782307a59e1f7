/*
 * Code-behind for the main window: loads its XAML, binds it to the container's shared
 * MainViewModel, and lets data grids use unbounded size.
 */
namespace FlexibleAssistant;

using System;

using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;

using FlexibleAssistant.ViewModels;

using Microsoft.Extensions.DependencyInjection;

public partial class MainWindow
    : ThemedWindow
{
    public MainWindow(IServiceProvider provider)
    {
        this.InitializeComponent();

        this.DataContext = provider.GetRequiredService<MainViewModel>();

        // A static switch, so it affects every grid in the process.
        DataControlBase.AllowInfiniteGridSize = true;
    }
}
