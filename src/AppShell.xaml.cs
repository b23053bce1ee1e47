/*
 * Builds the Shell from its XAML and registers three routes for navigation by name; the route
 * ChannelSettingPage opens ChannelPage, and ChannelQuickConfigPage opens Pages.QuickSetupPage.
 */
namespace WelvoRix;

public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();

        Routing.RegisterRoute("ChannelConfigPage", typeof(ChannelConfigPage));
        Routing.RegisterRoute("ChannelSettingPage", typeof(ChannelPage));
        Routing.RegisterRoute("ChannelQuickConfigPage", typeof(Pages.QuickSetupPage));
    }
}
