/*
 * About page that shows the app version and opens the privacy policy in the preferred browser when
 * tapped.
 */
namespace WelvoRix.Pages;

public partial class About : ContentPage
{
    public About()
    {
        InitializeComponent();

        // Prefixes the version string with a V, so a version of 1.2.0 shows as V1.2.0.
        Version_LB.Text = 'V' + Microsoft.Maui.ApplicationModel.AppInfo.VersionString;

    }


    private async void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            var uri = new Uri("https://vendor.example/privacy-policy.html");

            await Browser.Default.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        }
        catch (Exception)
        {
            /* INTD - No need to handle anything here for this error */
        }
    }
}
