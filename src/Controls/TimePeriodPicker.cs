/*
 * Displays a period of seconds as hh:mm:ss in a label and lets the user replace it through a popup
 * opened by a tap. Period binds two-way by default, and every change, whether it comes from a
 * binding or from the popup, reaches the label through OnPeriodChanged.
 */
using CommunityToolkit.Maui.Views;

namespace WelvoRix.Controls;

/// <summary>
/// Shows a time period in seconds as hh:mm:ss; a tap opens TimePeriodPopup to pick another.
/// </summary>
public class TimePeriodPicker : ContentView
{
    public static readonly BindableProperty PeriodProperty =
        BindableProperty.Create(nameof(Period), typeof(int), typeof(TimePeriodPicker), 0,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnPeriodChanged);

    private readonly Label period_LB = new Label
    {
        Text = PeriodToString(0),
        FontSize = 18,
        HorizontalOptions = LayoutOptions.Center,
        VerticalOptions = LayoutOptions.Center
    };

    public TimePeriodPicker()
    {
        Content = period_LB;

        var tap = new TapGestureRecognizer();
        tap.Tapped += Period_Tapped;
        GestureRecognizers.Add(tap);
    }

    /// <summary>
    /// The period in seconds.
    /// </summary>
    public int Period
    {
        get { return (int)GetValue(PeriodProperty); }
        set { SetValue(PeriodProperty, value); }
    }

    public static string PeriodToString(uint seconds)
    {
        // Hours are not wrapped at 24; for example, 90061 seconds shows as 25:01:01.
        return $"{seconds / 3600:D2}:{seconds % 3600 / 60:D2}:{seconds % 60:D2}";
    }

    private static void OnPeriodChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((TimePeriodPicker)bindable).period_LB.Text = PeriodToString((uint)(int)newValue);
    }

    private async void Period_Tapped(object? sender, TappedEventArgs e)
    {
        var popup = new TimePeriodPopup();
        // The popup starts from the current period, so cancelling it cannot lose the existing
        // value.
        popup.Interval_Secs = (uint)Period;

        // Only a result of exactly true applies the popup's value; any other result leaves Period
        // unchanged.
        if (await Shell.Current.CurrentPage.ShowPopupAsync(popup) is true)
        {
            Period = (int)popup.Interval_Secs;
        }
    }
}
