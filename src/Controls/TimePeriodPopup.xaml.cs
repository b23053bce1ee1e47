/*
 * Lets the user pick a time period from a fixed list of 30 standard intervals, shown in a picker
 * as text such as "5 seconds" or "2 hours". Setting Interval_Secs selects the first entry at or
 * above the given value and shows that value's text in Period_LB. Reading it converts the picked
 * entry back to seconds, or returns the given value when nothing is picked. Changing the picker
 * refreshes the label, and the button closes the popup with a result of true.
 */
using System.Collections.Generic;

namespace WelvoRix.Controls;
public partial class TimePeriodPopup : CommunityToolkit.Maui.Views.Popup
{
    /// <summary>
    /// Items are added in list order, so a picker index is also an index into standard_interval.
    /// </summary>
    public TimePeriodPopup()
    {
        this.InitializeComponent();

        // Populate list of pickable value
        foreach(var val in standard_interval)
        {
            switch (val.Units) {

                case INTERVAL_SECONDS:
                    valuePicker.Items.Add($"{val.Value} seconds");
                    break;

                case INTERVAL_MINUTES:
                    valuePicker.Items.Add($"{val.Value} minutes");
                    break;

                case INTERVAL_HOURS:
                    valuePicker.Items.Add($"{val.Value} hours");
                    break;
            }
        }
    }
    const int INTERVAL_SECONDS = 0;
    const int INTERVAL_MINUTES = 1;
    const int INTERVAL_HOURS = 2;
    /// <summary>
    /// Must stay in ascending order of seconds, because the Interval_Secs setter picks the first
    /// entry that is not below the requested value.
    /// </summary>
    List<(int Value, int Units)> standard_interval = new List<(int Value, int Units)> {
        (Value:  5, Units: INTERVAL_SECONDS),   // Index = 0
        (Value: 10, Units: INTERVAL_SECONDS),   // Index = 1
        (Value: 15, Units: INTERVAL_SECONDS),   // Index = 2
        (Value: 20, Units: INTERVAL_SECONDS),   // Index = 3
        (Value: 30, Units: INTERVAL_SECONDS),   // Index = 4
        (Value: 40, Units: INTERVAL_SECONDS),   // Index = 5
        (Value: 45, Units: INTERVAL_SECONDS),   // Index = 6
        (Value:  1, Units: INTERVAL_MINUTES),   // Index = 7
        (Value:  2, Units: INTERVAL_MINUTES),   // Index = 8
        (Value:  3, Units: INTERVAL_MINUTES),   // Index = 9
        (Value:  4, Units: INTERVAL_MINUTES),   // Index = 10
        (Value:  5, Units: INTERVAL_MINUTES),   // Index = 11
        (Value:  6, Units: INTERVAL_MINUTES),   // Index = 12
        (Value:  8, Units: INTERVAL_MINUTES),   // Index = 13
        (Value: 10, Units: INTERVAL_MINUTES),   // Index = 14
        (Value: 12, Units: INTERVAL_MINUTES),   // Index = 15
        (Value: 15, Units: INTERVAL_MINUTES),   // Index = 16
        (Value: 18, Units: INTERVAL_MINUTES),   // Index = 17
        (Value: 20, Units: INTERVAL_MINUTES),   // Index = 18
        (Value: 30, Units: INTERVAL_MINUTES),   // Index = 19
        (Value: 40, Units: INTERVAL_MINUTES),   // Index = 20
        (Value: 45, Units: INTERVAL_MINUTES),   // Index = 21
        (Value:  1, Units: INTERVAL_HOURS),     // Index = 22
        (Value:  2, Units: INTERVAL_HOURS),     // Index = 23
        (Value:  3, Units: INTERVAL_HOURS),     // Index = 24
        (Value:  4, Units: INTERVAL_HOURS),     // Index = 25
        (Value:  6, Units: INTERVAL_HOURS),     // Index = 26
        (Value:  8, Units: INTERVAL_HOURS),     // Index = 27
        (Value: 12, Units: INTERVAL_HOURS),     // Index = 28
        (Value: 24, Units: INTERVAL_HOURS),     // Index = 29
   };
    /// <summary>
    /// For example (45, minutes) gives 2700 and (24, hours) gives 86400; an unknown Units value
    /// falls back to 3600.
    /// </summary>
    uint ToInterval((int Value, int Units) val) 
    {
        if (val.Units == INTERVAL_SECONDS) {

            return (uint)val.Value;

        } else if (val.Units == INTERVAL_MINUTES) {

            return (uint)(val.Value * 60);

        } else if (val.Units == INTERVAL_HOURS) {

            return (uint)(val.Value * 60*60);
        }
        return 3600;
    }

    // The period passed in, kept when no standard interval matches it
    uint given_interval;

    public uint Interval_Secs { 
        get 
        {
            if (valuePicker.SelectedIndex < 0)
                return given_interval;
            return ToInterval(standard_interval[valuePicker.SelectedIndex]);
        }
        set
        {
            given_interval = value;
            // Match passed value to a value in the popup 
            int idx = 0;
            foreach(var val in standard_interval) {
                // For example 100 s selects 2 minutes at index 8; a value above 86400 matches
                // nothing and leaves the current selection as it was.
                if (value <= ToInterval(val)) {
                    valuePicker.SelectedIndex = idx;
                    break;
                }
                idx++;
            }
            // Work out a sensible value to display
            Period_LB.Text = TimePeriodPicker.PeriodToString(value);
        } 
    }

    private void valuePicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        Period_LB.Text = TimePeriodPicker.PeriodToString(Interval_Secs);
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
        Close(true);
    }
}
