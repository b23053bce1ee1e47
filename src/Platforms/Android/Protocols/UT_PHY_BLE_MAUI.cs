using Android.Content;
using Java.Nio.FileNio;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.Exceptions;
using Plugin.BLE.Abstractions.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Application = Android.App.Application;
using static Android.Telephony.PhoneNumberUtils;
using static Java.Util.Jar.Attributes;
using Java.Lang;
using Exception = System.Exception;
using Object = Java.Lang.Object;
using Thread = System.Threading.Thread;

using DiagProtocol;

namespace DiagProtocol
{
    /// <summary>
    /// BLE transport over one service. Notified bytes collect in rxStream; reads only take bytes
    /// from that queue.
    /// </summary>
    public class UT_PHY_BLE_MAUI : I_UT_PHY
    {
        private bool connectionValid = false;
        /// <summary>
        /// Writes go out in chunks of this size. 128 stays under the 244-byte payload of the 247
        /// MTU requested below.
        /// </summary>
        private int MAX_WRITE_BLOCK_SIZE = 128;
        public List<IDevice> devices = new List<IDevice>();
        public IAdapter adapter;


       private IBluetoothLE ble;
       private IDevice connectedDevice;
       private IService? deviceService;
       private ICharacteristic? appTxDeviceRx;
       private ICharacteristic? appRxDeviceTx;

        // Used to combine notified bytes into rxStream
        private SemaphoreSlim rxStreamSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Guarded by rxStreamSemaphore, because the notification callback and readers use it
        /// concurrently.
        /// </summary>
        private Queue<byte> rxStream = new Queue<byte>();

        // This is the easy one but too simplistic as it only supports 1 bluetooth device.
        private Guid deviceServiceGuid = new Guid("6e400001-b5a3-f393-e0a9-e50e24dcca9e");     // default: 180d
        /// <summary>
        /// Named from the app's side: the app writes to this one and the device notifies on the
        /// next.
        /// </summary>
        private Guid appTxDeviceRxGuid = new Guid("6e400002-b5a3-f393-e0a9-e50e24dcca9e");  // default: 2a37
        private Guid appRxDeviceTxGuid = new Guid("6e400003-b5a3-f393-e0a9-e50e24dcca9e");  // default: 2a39

        public UT_PHY_BLE_MAUI()
        {
            ble = CrossBluetoothLE.Current;
            adapter = CrossBluetoothLE.Current.Adapter;

            adapter.DeviceDiscovered += OnDeviceDiscovered;
            adapter.DeviceConnectionLost += Adapter_DeviceConnectionLost;
            adapter.DeviceConnectionError += Adapter_DeviceConnectionError;
        }


        private void ConnectionClosed()
        {
            connectionValid = false;
            connectedDevice = null;
            appTxDeviceRx = null;
            appRxDeviceTx = null;
        }

        private void Adapter_DeviceConnectionLost(object? sender, DeviceErrorEventArgs e)
        {
            ConnectionClosed();
        }

        private void Adapter_DeviceConnectionError(object? sender, DeviceErrorEventArgs e)
        {
            ConnectionClosed();
        }


        /// <summary>
        /// Found devices accumulate until StartScan clears the list.
        /// </summary>
        private void OnDeviceDiscovered(object? sender, DeviceEventArgs args)
        {
            devices.Add(args.Device);
        }

        private void OnDeviceConnectionLost(object? sender, DeviceEventArgs args)
        {
            devices.Add(args.Device);
        }

        private void AppRxDeviceTxCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            // I don't want to call task, because that might come back to me in recirsive way for some BLE stack reason.
            rxStreamSemaphore.Wait();

            foreach (byte c in e.Characteristic.Value)
            {
                rxStream.Enqueue(c);
            }
            rxStreamSemaphore.Release();
        }

        /// <summary>
        ///  Open calls initialize BLE and make a connection to bluetooth Radio
        ///   returns connection status.  
        /// </summary>
        /// <param name="openDetail"> optional open details like com port name</param>
        /// <returns>true or false</returns>
        public bool Open(object openDetail)       // for BLE we can ignore this because we have ConnecttoDevice
        {
            // openDetail must be a boxed int, or the cast throws; its value is not used.
            int openInfo = (int)openDetail;

            return (true);
        }

        /// <summary>
        /// Is the interface open for communication
        /// </summary>
        /// <returns> true or false</returns>
        public bool IsOpen()
        {
            return (connectionValid);
        }

        /// <summary>
        /// closes an open interface.
        /// </summary>
        public void Close()
        {
            BLE_Open = false;
            if (appRxDeviceTx != null)
            {
                appRxDeviceTx.ValueUpdated -= AppRxDeviceTxCharacteristicOnValueUpdated;
                _ = appRxDeviceTx.StopUpdatesAsync();
            }
            if (connectedDevice != null)
            {
                _ = adapter.DisconnectDeviceAsync(connectedDevice);
            }
            ConnectionClosed();
        }


        /// <summary>
        /// when ever operation on a open interface fails, call port closed to determine if the port is really closed
        /// </summary>
        /// <returns> true or false</returns>
        public bool PortClosed()
        {
            // Always false.
            return false;
        }


        /// <summary>
        /// On BLE, connectionSpeed is hardcoded in the service characteristics, well effectively hardcoded.
        /// When we start talking to EEprom we can use GetCharacteristic to find the right characteristic block and use that.
        /// </summary>
        /// <returns>returns connection speed in bps as a string</returns>
        public string ConnectionSpeed()
        {
            return ("Bluetooth");
        }

        /// <summary>
        /// returns a string of the com port name
        /// </summary>
        /// <returns>returns a string of the com port name</returns>
        public string ComPortName()
        {
            return ("Bluetooth");
        }
        public void Flush()
        {
            // Drops every byte buffered so far, under the same lock as the writers.
            rxStreamSemaphore.Wait();
                                                    // ensure that the queue is reset properly
            rxStream.Clear();
            rxStreamSemaphore.Release();
        }
        /// <summary>
        ///  Expecting asynchronous read to happen into rxBuffer until length chars have been read
        /// return when ready
        /// options - wait until reads done up to timeout time, or until stream shutdown...
        ///   bIn screen,  is this the comm thread being blocked waiting for reads to actually come it?
        ///    
        /// </summary>
        /// <param name="rxBuffer"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public bool Recv(byte[] rxBuffer, int length)
        {
            // Always fails; only RecvAsync reads data.
            return (false);
        }
        /// <summary>
        /// write to stream in the expectation to read back a reply 
        /// </summary>
        /// <param name="txBuffer"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public bool Send(byte[] txBuffer, int length)
        {
            // Always fails; only SendAsync writes data.
            return (false);
        }

        /// <summary>
        /// Expecting asynchronous read to happen into rxBuffer until length chars have been read
        /// return when ready
        /// options - wait until reads done up to timeout time, or until stream shutdown...
        /// </summary>
        /// <param name="rxBuffer"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public async Task<bool> RecvAsync(byte[] rxBuffer, int length)
        {
            // until the desired amount has arrived take none of it, so that a partial reply stays queued
            await rxStreamSemaphore.WaitAsync();
            // All or nothing: with fewer than length bytes queued, none are consumed and false is
            // returned. A length of 0 returns true.
            bool rxQShort = rxStream.Count < length;
            rxStreamSemaphore.Release();
            if (rxQShort)
            {
                return (false);
            }
            for (int i = 0; i < length; i++)
            {
                // pull in whats available
                bool rxQEmpty = true;
                // The lock is taken per byte, so notifications can append between dequeues. The
                // empty check covers a Flush racing in.
                await rxStreamSemaphore.WaitAsync();
                if (rxStream.Count > 0)
                {
                    rxQEmpty = false;
                    rxBuffer[i] = rxStream.Dequeue();
                }
                rxStreamSemaphore.Release();

                if(rxQEmpty == true)    // if we ran out of data before we got the desired amount, we have an error...
                {
                    return (false);
                }
            }
            return (true);
        }

        /// <summary>
        /// SendAsync will send data in chunks as specified by MAX_WRITE_BLOCK_SIZE
        /// The iterative loop will send each block of data - currently with no flow control.
        /// If the bluetooth radio is writing at data at 9600 bps - it will take 8 seconds to 
        /// flush all of the data - 8 seconds starting at the time the last block was issued.
        /// </summary>
        /// <param name="txBuffer"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public async Task<bool> SendAsync(byte[] txBuffer, int length)
        {
            try
            {
                int TxRemaining = length;   // full length
                int TxOffset = 0;           // start at the beginning
                while (TxRemaining > 0)
                {
                    // For example, 300 bytes go out as 128, 128 and 44.
                    int TxBlock = System.Math.Min(TxRemaining, MAX_WRITE_BLOCK_SIZE);

                    byte[] TxB = new byte[TxBlock];
                    Array.Copy(txBuffer, TxOffset, TxB, 0, TxBlock);
                    bool TxResult = false;
                    if (appTxDeviceRx != null)
                    {
                        try
                        {
                            if (await appTxDeviceRx.WriteAsync(TxB) == 0) // non zero is an error
                            {
                                TxResult = true;
                            }
                        }
                        catch (Exception exc)
                        {
                        }
                    }
                    // The first failed chunk ends the send. Earlier chunks have already gone out,
                    // so false can mean a partial write.
                    if (TxResult == false)
                    {
                        break;          // break out of the loop - TxReminaing will not be 0 so it will return false below
                    }
                    TxRemaining -= TxBlock;
                    TxOffset += TxBlock;

                }

                return (TxRemaining == 0);    // true if all of the data has been transfered, else false
            }
            catch (Exception exc)
            {
                return (false);
            }
        }

        public async Task StartScan()
        {
            adapter.ScanMode = ScanMode.LowLatency;
            // Each scan stops after 1000 ms.
            adapter.ScanTimeout = 1000;

            devices.Clear();
            // Any current connection is dropped before scanning.
            Close();           // is device connected ? - try to close it.
            // Could be that device disconnected...

            ScanFilterOptions f = new ScanFilterOptions();
            // Only devices advertising this service are reported.
            f.ServiceUuids = new Guid[] {deviceServiceGuid };                     // for now always look for AccuSet service

            try
            {
                // look for specific device...
                await adapter.StartScanningForDevicesAsync(f);
            }
            catch (Exception exc)
            {
            }
        }

        public async Task StartConnection(IDevice theDevice)
        {
            try
            {
                await adapter.ConnectToDeviceAsync(theDevice);
                // Recorded only after the connect succeeds, so a failed connect leaves nothing to
                // release.
                connectedDevice = theDevice;
                connectedDevice.UpdateConnectionInterval(ConnectionInterval.High);
                // 247 allows a 244-byte payload; the device may settle on less.
                await connectedDevice.RequestMtuAsync(247);

                deviceService = await connectedDevice.GetServiceAsync(deviceServiceGuid);

                // get Transmission characteristic so we can write to device
                appTxDeviceRx = await deviceService.GetCharacteristicAsync(appTxDeviceRxGuid);

                // get receive characteristic so we can read from AccuSet
                appRxDeviceTx = await deviceService.GetCharacteristicAsync(appRxDeviceTxGuid);

                // The handler is attached before updates start, so no early notification is
                // missed.
                appRxDeviceTx.ValueUpdated += AppRxDeviceTxCharacteristicOnValueUpdated;
                await appRxDeviceTx.StartUpdatesAsync();

                // Set last, so IsOpen reports true only once both characteristics and the receive
                // path are ready.
                connectionValid = true; //transition the send/receive code to being valid
            }
            catch (DeviceConnectionException exc)
            {
            }
            catch (Exception exc)
            {
                Close();        // the device may be connected with no usable service: release it
            }
        }
        private bool BLE_Open = false;

        // Use float.MinValue as invalid, as that is a value that will never be reported
        public const float RSSI_INVALID = float.MinValue;

        public async Task<float> Get_RSSI()
        {
            float RSSI = RSSI_INVALID;      // so low it means no connection...
            if(connectionValid == true)
            {
                // Returns the last known value; the refresh below only shows up on the next call.
                RSSI = connectedDevice?.Rssi ?? RSSI_INVALID;
                try
                {
                    if (connectedDevice != null)
                    {
                        await connectedDevice.UpdateRssiAsync();
                    }
                }
                catch (Exception exc)
                {
                }
            }
            return RSSI;
        }

        public bool IsOn
        {
            get
            {
                return ble.IsOn;
            }
        }

        public async Task<bool> TurnOnBle(bool on)
        {
            return await ble.TrySetStateAsync(on);
        }
    }
}
