/*
 * Builds the MAUI app with App as its root, enables the Community Toolkit that TimePeriodPicker's
 * popup relies on, and registers the Lato font under the alias LatoRegular.
 */
using CommunityToolkit.Maui;

namespace WelvoRix;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .UseMauiCommunityToolkit()
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("Lato-Regular.ttf", "LatoRegular");
            });

        return builder.Build();
    }
}
