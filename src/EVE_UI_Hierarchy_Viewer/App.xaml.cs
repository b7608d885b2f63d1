using Microsoft.UI.Xaml;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Windows.UI.ViewManagement;
using EVE_UI_Hierarchy_Viewer.ViewModels;

namespace EVE_UI_Hierarchy_Viewer;

public partial class App : Application
{
    private Window? window;

    // https://docs.microsoft.com/windows/apps/develop/unpackaged/support-in-unpackaged-apps
    public App()
    {
        InitializeComponent();

        // Registers the view model as a singleton so that MainWindow, which resolves it through
        // Ioc.Default, gets the one shared instance.
        // Each click finder window gets a new, empty ClickFinderViewModel.
        Ioc.Default.ConfigureServices(new ServiceCollection().AddSingleton<HierarchyViewerViewModel>().AddTransient<ClickFinderViewModel>().BuildServiceProvider());
    }

    protected override void OnLaunched(LaunchActivatedEventArgs args)
    {
        window = new MainWindow();
        window.Activate();
    }
}
