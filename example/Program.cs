// Connects to an OBREREN logger (the logger stand-in, advertising its default image) as ConnectionPage does, prints
// what Device Information shows through the binding objects DeviceInfoPage binds, and reads one channel.
using ObrerenLogger;
using WelvoRix;
using WelvoRix.Commands;
using WelvoRix.Messages;
using WelvoRix.UI_Bindings;
using static WelvoRix.UHostComms.UHostComms_EventArgs;

var logger = new LoggerStandIn();
logger.Advertise();

var synced = new TaskCompletionSource();
UHostComms.CommsEventHandler += (sender, e) =>
{
    if (e.EventType == CommsEventType.e_ReadProgress && e.Progress == 100)
    {
        synced.TrySetResult();
    }
};

// ConnectionPage: permission, the comms loop, then "Pair Device".
await UHostComms.CheckAndRequestBluetoothPermission();
_ = Task.Run(() => UHostComms.ProcessConnection());
UHostComms.EnableProcessing();
await synced.Task.WaitAsync(TimeSpan.FromSeconds(60));

Console.WriteLine($"OBREREN Device Connected: {U_StringTable.U_StationInfo_Model(U_DeviceProxy.stationInfo)}");
Console.WriteLine($"Model:    {new ModelString_Binding(U_DeviceProxy.stationInfo).PropertyString}");
Console.WriteLine($"Firmware: {U_DeviceProxy.versionBlock.ApplicationVerStr}");
Console.WriteLine($"Serial:   {new SerialNumberString_Binding(U_DeviceProxy.serialNumber).PropertyString}");
Console.WriteLine($"IMEI:     {U_DeviceProxy.modem_ID.IMEI}");
Console.WriteLine($"Modem:    {new ModemTypeString_Binding(U_DeviceProxy.modem_ID).PropertyString}");
Console.WriteLine($"Battery:  {new BattVString_Binding(U_DeviceProxy.stationStatus).PropertyString}");
Console.WriteLine($"Hardware: {U_StringTable.U_StationInfo_HardwareVersion(U_DeviceProxy.stationInfo)}");
Console.WriteLine($"SIM:      {U_DeviceProxy.modem_ID.ICCID_Formatted}");
Console.WriteLine($"Faults:   {new Fault_Binding(U_DeviceProxy.faultStatus).PropertyString}");

// ChannelSelectFrame: "Read" on channel 2.
int ch = 1;
var (error, sample) = await SampleCommand.TakeSample(ch);
string reading = error == U_ErrorCode.ERR_NO_ERROR ? sample.ToString("F3") : U_StringTable.ErrorCode.GetErrorStr(error);
Console.WriteLine($"Channel {ch + 1} ({U_DeviceProxy.channelCfg[ch].Label}): {reading}");
