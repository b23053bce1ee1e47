namespace WelvoRix.Controls;

public partial class DeviceTimePicker : ContentView
{
    public static readonly BindableProperty DeviceTimeProperty =
        BindableProperty.Create(nameof(DeviceTime), typeof(uint), typeof(DeviceTimePicker),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnDeviceTimeChanged);

    // Flag to prevent recursive binding updates
    private bool localChange = false;

    /// <summary>
    /// Called when the 'DeviceTime' property is changed
    /// This is used to make this a TwoWay property
    /// </summary>
    /// <param name="bindable"></param>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    private static void OnDeviceTimeChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // An unchanged value returns here, so setting the same time again never touches the
        // pickers.
        if((uint)oldValue == (uint)newValue)
            return;

        var picker = (DeviceTimePicker)bindable;

        uint val = (uint)newValue;

        // Example: 3725 seconds gives hours 1, minutes 2, seconds 5. The value must stay below
        // 86400 so the hour index fits the 24 items.
        uint hours = val / 3600;
        uint minutes = (val % 3600) / 60;
        uint seconds = val % 60;

        // Without this flag each SelectedIndex change below would rebuild DeviceTime from a
        // half-updated set of pickers and write it back.
        picker.localChange = true;

        picker.Hour_PK.SelectedIndex = (int)hours;
        picker.Minute_PK.SelectedIndex = (int)minutes;
        picker.Second_PK.SelectedIndex = (int)seconds;

        picker.localChange = false;
    }



    public DeviceTimePicker()
	{
		InitializeComponent();

        // Items must exist before SelectedIndex can select them. The index equals the value, so
        // "07" is index 7.
        for(int i = 0; i < 24; i++)
            Hour_PK.Items.Add($"{i:D2}");

        for (int i = 0; i < 60; i++)
            Minute_PK.Items.Add($"{i:D2}");

        for (int i = 0; i < 60; i++)
            Second_PK.Items.Add($"{i:D2}");

        // Show the initial time 00:00:00, which OnDeviceTimeChanged is not called for
        localChange = true;
        Hour_PK.SelectedIndex = 0;
        Minute_PK.SelectedIndex = 0;
        Second_PK.SelectedIndex = 0;
        localChange = false;
    }




    /// <summary>
    /// Time on the device such as 00:00:00. Value is the number of seconds since
    /// midnight.
    /// </summary>
    public uint DeviceTime
    {
        get { return (uint)GetValue(DeviceTimeProperty); }
        set { SetValue(DeviceTimeProperty, value); }
    }

    private void Hour_PK_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Only user changes reach here. For example, picks of 1, 2 and 5 give 3725.
        if(!localChange)
            DeviceTime = (uint)(3600 * Hour_PK.SelectedIndex + 60 * Minute_PK.SelectedIndex + Second_PK.SelectedIndex);
    }

    private void Minute_PK_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (!localChange)
            DeviceTime = (uint)(3600 * Hour_PK.SelectedIndex + 60 * Minute_PK.SelectedIndex + Second_PK.SelectedIndex);
    }

    private void Second_PK_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (!localChange)
            DeviceTime = (uint)(3600 * Hour_PK.SelectedIndex + 60 * Minute_PK.SelectedIndex + Second_PK.SelectedIndex);
    }
}
