/*
 * Shows information about the connected device by setting each label's BindingContext to a binding
 * object over device proxy state. It also exports those same values as a one-row CSV file for the
 * platform share sheet, and sends reboot or shipping-mode commands after a confirmation dialog.
 * Two nested BindingUIProperty subclasses report empty text or false while there is no app
 * connection.
 */
using WelvoRix.Messages;

using Microsoft.Maui.ApplicationModel.DataTransfer;

using WelvoRix.UI_Bindings;


namespace WelvoRix;

public partial class DeviceInfoPage : ContentPage
{
    // Device Model
    ModelString_Binding modelString = new ModelString_Binding(U_DeviceProxy.stationInfo);

    // Hardware Version
    HardwareVersionString hardwareVersionString = new HardwareVersionString();

    /// <summary>
    /// Gives empty text while there is no app connection; otherwise it formats the hardware version
    /// from station info through the string table.
    /// </summary>
    class HardwareVersionString : BindingUIProperty
    {
        public HardwareVersionString(): base(U_DeviceProxy.stationInfo)
        { }
        public override string PropertyString
        {
            get
            {
                if ( !UHostComms.ConnectedToApp() )
                { return ""; }

                return U_StringTable.U_StationInfo_HardwareVersion(U_DeviceProxy.stationInfo);
            }
        }
    }

    // SIM Label
    SimNumberValidBool simNumberValid = new SimNumberValidBool();

    class SimNumberValidBool : BindingUIProperty
    {
        /// <summary>
        /// The base is given modem_ID, so this value follows modem changes rather than station
        /// info.
        /// </summary>
        public SimNumberValidBool() : base( U_DeviceProxy.modem_ID ) { }

        public override bool PropertyBool
        {
            get
            {
                // True only when connected and the modem type is cellular.
                if (!UHostComms.ConnectedToApp())
                { return false; } 
                
                return (U_DeviceProxy.modem_ID.Type == U_Modem_ID.MODEM_CELLULAR);
            }
        }
    }

    // Faults
    Fault_Binding faultBinding = new Fault_Binding(U_DeviceProxy.faultStatus);

    public DeviceInfoPage()
	{
		InitializeComponent();

        // The same modelString instance feeds both labels and is read again by the CSV export.
        Model_LB.BindingContext = modelString;
        Model_Title_LB.BindingContext = modelString;
        Firmware_LB.BindingContext = U_DeviceProxy.versionBlock;
        IMEI_LB.BindingContext = U_DeviceProxy.modem_ID;
        Modem_LB.BindingContext = new ModemTypeString_Binding(U_DeviceProxy.modem_ID);
        Hardware_LB.BindingContext = hardwareVersionString;
        Serial_LB.BindingContext = new SerialNumberString_Binding( U_DeviceProxy.serialNumber );
        SIMLabel_LB.BindingContext = simNumberValid;
        SIM_LB.BindingContext = U_DeviceProxy.modem_ID;
        Fault_LB.BindingContext = faultBinding;

        Battery_LB.BindingContext = new BattVString_Binding(U_DeviceProxy.stationStatus);
    }

    // Share device Info button
    async void Button_Clicked(object sender, EventArgs e)
    {
        // The name depends only on the IMEI, so File.Create overwrites the previous export for the
        // same device.
        string fileName = "Device_" + U_DeviceProxy.modem_ID.IMEI + "_Info.csv";
        string filePath = Path.Combine(FileSystem.Current.AppDataDirectory, fileName);
        
        using (FileStream file = File.Create(filePath))
        using (var writer = new StreamWriter(file)) 
        {
            IFormatProvider cultureInfo = System.Globalization.CultureInfo.InvariantCulture;
            // The millivolt reading is divided by 1000.0 and formatted with the invariant culture,
            // so the decimal separator is a dot and cannot split a CSV column; for example, 3712
            // becomes 3.712.
            string battV = string.Create(cultureInfo, $"{U_DeviceProxy.stationStatus.R_BatteryVoltage / 1000.0}");

            // CSV Column Headers
            await writer.WriteLineAsync("Date,Model,Firmware,Serial,Modem,IMEI,SIM,Battery,HW,Faults,Station ID,Field Notes");

            // The date uses local time in day/month order. Faults, station ID and field notes are
            // quoted with inner quotes doubled. Field notes also have line breaks turned into
            // backslashes and commas into spaces.
            await writer.WriteLineAsync(
                DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss")
                + "," + modelString.PropertyString 
                + "," + U_DeviceProxy.versionBlock.ApplicationVerStr
                + "," + Serial_LB.Text
                + "," + Modem_LB.Text 
                + "," + U_DeviceProxy.modem_ID.IMEI 
                + "," + U_DeviceProxy.modem_ID.ICCID_Formatted 
                + "," + $"{battV}" 
                + "," + hardwareVersionString.PropertyString 
                + ",\"" + faultBinding.PropertyString.Replace("\"", "\"\"") + "\"" 
                + ",\"" + StationID_LB.Text.Replace("\"", "\"\"") + "\"" 
                + ",\"" + FieldNotes_ED.Text.ReplaceLineEndings().Replace(Environment.NewLine, @"\").Replace(',',' ').Replace("\"", "\"\"") + "\"" 
            );
        }
        
        // Sharing starts after the using blocks have closed the writer, so the file is complete on
        // disk.
        await Share.Default.RequestAsync(new ShareFileRequest
        {
            Title = fileName,
            File = new ShareFile(filePath)
        });
    }

    private async void RebootButton_Clicked(object sender, EventArgs e)
    {
        // The reboot is done by syncing the device to the current UTC time, only after the user
        // confirms.
        if (await DisplayAlert("", "Are you sure you want to reboot device?", "Yes", "No"))
        {
            // Sync Device
            await U_DeviceProxy.SyncDevice(DateTime.UtcNow);
        }
    }

    private async void ShippingModeButton_Clicked(object sender, EventArgs e)
    {
        if (await DisplayAlert("", "Are you sure you want to place device into shipping mode?", "Yes", "No"))
        {
            // Reset to factory defaults and place in Shipping Mode
            await U_DeviceProxy.ExecuteCommand(StationCmd.CmdEnum.CMD_ENTER_SHIPPING_MODE, 0, 0, 0, 0, 3);
        }
    }
}
