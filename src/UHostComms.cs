using DiagProtocol;
using WelvoRix.Messages;
using WelvoRix.Misc;
using Microsoft.Maui.ApplicationModel;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace WelvoRix
{
    /// <summary>
    /// Class stores and handles all functionality related to the UHost physical communications including checking if connected,
    /// read/write messages and data, and initialising interfaces.  The base class reads and writes blocks of data 
    /// </summary>
    public static class UHostComms
    {
        private static int msgReadIdx;
        private static int[] writeAttempt;
        private static int processCounter;
        public static int writeCount;
        public static Microsoft.Maui.Controls.ContentPage parentPage;
        public static int readProgress { get; set; }

        /// <summary>
        /// Version tation block retrieved during CheckConnection process
        /// </summary>
        public static U_DeviceVersionBlock applicationVersion = null;
        public static U_DeviceVersionBlock loaderVersion = null;
        /// <summary>
        /// Comms Events to hook into.  Used by the UI to receive Connection, disconnection and other events.
        /// </summary>
        public static event EventHandler<UHostComms_EventArgs> CommsEventHandler;

        /// <summary>
        /// Args for comms messages
        /// </summary>
        public class UHostComms_EventArgs : EventArgs
        {
            public enum CommsEventType
            {
                e_Scanning,
                e_Scanned,
                e_Connected,
                e_ReadProgress,
                e_WriteProgress,
                e_RxPacket,
                e_Disconnected
            };
            public CommsEventType EventType { get; set; }
            public int Progress { get; set; }
        }

        /// <summary>
        /// Locking mechanism used to lock reading and writing communications together.  This
        /// prevent the main UI from locking the comms until a read or write has completed.
        /// </summary>
        static SemaphoreSlim commsLock = new SemaphoreSlim(1, 1);
        static UT_PHY_BLE_MAUI blePhy = new UT_PHY_BLE_MAUI();
        static I_UT_Protocol protocol = new UT_Default();
        public static bool connected = false;
        private static bool processingEnabled = false;
        private static bool BluetoothConnection = true;

        public static void BLE_Trace_Message(string format, params object[] args)
        {
        }


        /// <summary>
        /// Main Continuous read problem.  This is the main process that continually monitors for a connection between the messanger and the device or loader.  
        /// When connected it continually attempts to read from a list of messages in order starting from the first connected message.  This method allows the Maui
        /// app to continually keep in sync with the device even if the user does not trigger the data view pages.
        /// </summary>
        public static async void ProcessConnection()
        {
            // Plugin trace output is routed to an empty method, which discards it.
            Plugin.BLE.Abstractions.Trace.TraceImplementation = BLE_Trace_Message;
            protocol = new UT_Protocol_Basic() { phy = blePhy, dll = new UT_DLL_Slip_V0(), service = new UT_Service_32Bit() };
            blePhy.adapter.DeviceConnectionLost += Adapter_DeviceDisconnected;


            while (true)
            {
                //if disconnected then return to the main page and scan for devices.
                bool btEnabled = processingEnabled && await CheckBluetoothOnAndAccessible();
                // When processing is disabled or Bluetooth is unavailable, the loop only sleeps
                // for 100 ms, and neither processCounter nor the datalog read advances.
                if (btEnabled)
                {
                    if (blePhy.IsOpen())
                    {
                        //connected so keep the device in sync and read the next message from the list.
                        if (ConnectedToApp())
                        {
                            await CheckConnection();

                            await UpdateConfigLUT();
                            await SyncToRemote();
                            await CheckForUpdates();
                            // The index advances before the read, so after start-up the first
                            // message read is index 1, and index 0 is read only after the index
                            // wraps.
                            msgReadIdx++;
                            if (msgReadIdx >= U_DeviceProxy.proxyObjectList.Count)
                            {
                                msgReadIdx = 0;
                            }

                            //Run through a list of validation checks on the device configuration and station setup.
                            if (ConnectedAndSynced())
                            {
                                U_DeviceProxy.ValidateDeviceConfiguration();
                            }

                            //Read a message from the device proxy object list at the current position in the list set by the message read index.
                            await CommsLock("MAIN");
                            try
                            {
                                // If the list is empty the index is 0 and this indexing throws;
                                // the catch below swallows it and the lock is still released. A
                                // failed read is not acted on here; CheckConnection detects a dead
                                // link.
                                _ = await UHostComms.ReadMessage(U_DeviceProxy.proxyObjectList[msgReadIdx]);
                            }
                            catch (Exception)
                            {
                                //hide all exceptions
                            }
                            finally
                            {
                                CommsUnlock("MAIN");
                            }
                        }
                        else
                        {
                            //Attempt to test if the device is still connected or not by attempting to read app version info.
                            if (processCounter % 10 == 0)
                            {
                                await CheckConnection();
                            }
                        }
                    }
                    else
                    {
                        //The device could be connected or the device is in a disconnected state.  Only one connect is allowed at a time and
                        //client must scan for devices and discover the device address to connect to.
                        await blePhy.StartScan();

                        IDevice device = null;
                        if (blePhy.devices.Count == 1)
                        {
                            device = blePhy.devices[0];
                        }
                        else if (blePhy.devices.Count > 1)
                        {
                            //More than one connection in range 
                            List<IDevice> devices = blePhy.devices.OrderBy(x => x.Rssi).ToList();
                            device = devices[devices.Count - 1];
                        }
                        if (device != null)
                        {
                            await blePhy.StartConnection(device);
                            // This is raised once StartConnection completes. The connected flag
                            // itself is set later, when CheckConnection reads a version block.
                            CommsEventHandler?.Invoke(null, new UHostComms_EventArgs() { EventType = UHostComms_EventArgs.CommsEventType.e_Connected });
                        }
                    }
                    ++processCounter;
                    // The datalog is read once per enabled pass, after the comms steps, whether or
                    // not a device is connected.
                    await U_Datalog.ReadFromLog();
                }
                await Task.Delay(100);
            }
        }
        /// <summary>
        /// Allow processing of the device connection
        /// </summary>
        public static void EnableProcessing()
        {
            processingEnabled = true;
        }
        /// <summary>
        /// When the maui app disconnects from the blue tooth service, try to reconnect and find the device that was connected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void Adapter_DeviceDisconnected(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs e)
        {
            // Clearing this stops the main loop from scanning and reconnecting until
            // EnableProcessing is called again.
            processingEnabled = false;
            CloseConnection();
            CommsEventHandler?.Invoke(null, new UHostComms_EventArgs() { EventType = UHostComms_EventArgs.CommsEventType.e_Disconnected });
        }

        public static async Task<float> RSSI()
        {
            var rssi = await blePhy.Get_RSSI();
            return rssi;
        }
        /// <summary>
        /// Close Connection removes version information on the assumption that the next comms will find a new version
        /// </summary>
        public static void CloseConnection()
        {
            protocol.Close();
            // With connected false, the next successful logger version read counts as a new
            // connection and repeats NewDeviceAppConnection.
            connected = false;
            applicationVersion = null;
            loaderVersion = null;
        }
        /// <summary>
        /// Flush any configuration updates.  This is done when closing a device connection.
        /// </summary>
        public static void FlushConfigUpdates()
        {
            // Each pass retries every unsynced write once. Wait blocks the calling thread until
            // each pass finishes.
            for (int i = 0; i < 5; i++)
            {
                UHostComms.CheckForUpdates().Wait();
            }
        }
        /// <summary>
        /// Check if un-synced outgoing msgs
        /// </summary>
        /// <returns></returns>
        public static bool ConfigUpdatesPending()
        {
            bool res = false;
            // Messages that have never been read from the device also count as pending here,
            // unlike in CheckForUpdates.
            foreach (VA_Object msg in U_DeviceProxy.proxyObjectList)
            {
                if (!msg.LocalSynced)
                {
                    res = true;
                }
            }
            return res;
        }
        /// <summary>
        /// Main write process routine.  Writes data items to the device that have been changed by the user.  This method
        /// is called often to check if anything should be written to the device.
        /// </summary>
        /// <returns></returns>
        private static async Task CheckForUpdates()
        {
            await CommsLock("LSYNC");
            try
            {
                //If the write queue length has changed, reallocate the attempt read count for each msg
                if((writeAttempt == null) || (writeAttempt.Length != U_DeviceProxy.proxyObjectList.Count))
                {
                    writeAttempt = new int[U_DeviceProxy.proxyObjectList.Count];
                }
                int idx = 0;
                foreach (VA_Object msg in U_DeviceProxy.proxyObjectList)
                {
                    // Only messages that have already been read from the device and then changed
                    // locally are written. A message never read from the device is not written.
                    if (msg.RemoteSynced && !msg.LocalSynced)
                    {
                        if (await WriteMessage(msg))
                        {
                            // On success the failure count for this position resets and the
                            // message is marked synced. On failure it stays unsynced and is
                            // retried on every later pass.
                            writeAttempt[idx] = 0;
                            msg.LocalSynced = true;
                            writeCount++;
                        }
                        else
                        {
                            ++writeAttempt[idx];
                        }
                    }
                    idx++;
                }
            }
            catch (Exception)
            {
                //hide all exceptions
            }
            finally
            {
                CommsUnlock("LSYNC");
            }
        }
        /// <summary>
        /// Reads the configuration lookup table from the device.  This is essential to correctly pad the read
        /// messages.
        /// </summary>
        /// <returns></returns>
        private static async Task UpdateConfigLUT()
        {
            await CommsLock("LUT");
            try
            {
                if (!U_DeviceProxy.lutTable.lutInitialised)
                {
                    if (await ReadMessage(U_DeviceProxy.lutTable))
                    {
                        U_DeviceMessageInfo.SetVALut(U_DeviceProxy.lutTable.lut);
                        // The flag is set only after a successful read, so a failed read is
                        // retried on the next pass.
                        U_DeviceProxy.lutTable.lutInitialised = true;
                    }
                }
            }
            catch (Exception)
            {
                //hide all exceptions
            }
            finally
            {
                CommsUnlock("LUT");
            }
        }

        private static bool AllConfigRemoteSynced()
        {
            return (ConfigRemoteSyncedCnt() == U_DeviceProxy.proxyObjectList.Count);
        }
        private static int ConfigRemoteSyncedCnt()
        {
            int res = 0;
            foreach (VA_Object msg in U_DeviceProxy.proxyObjectList)
            {
                if (msg.RemoteSynced)
                {
                    res++;
                }
            }
            return res;
        }

        /// <summary>
        /// Syncronise all configuration messages to the app at start-up.  We call this method if we detect a 
        /// configuration change or if we detected the device is not in the required version (ie prior to 1.4)
        /// The result is we always reload the active page with the latest configuration.
        /// </summary>
        /// <returns></returns>        
        private static async Task SyncToRemote()
        {
            // This returns without taking the lock, so no sync happens until UpdateConfigLUT has
            // read the table.
            if (!U_DeviceProxy.lutTable.lutInitialised)
            {
                //lookup table required to sync device.
                return;
            }
            await CommsLock("RSYNC");
            try
            {
                int total = U_DeviceProxy.proxyObjectList.Count;
                foreach (VA_Object msg in U_DeviceProxy.proxyObjectList)
                {
                    if (!msg.RemoteSynced)
                    {
                        // Each unsynced message gets up to 10 reads, and each failure waits 500
                        // ms, including the last one. That is up to 5 s of waiting per message,
                        // all while RSYNC holds the comms lock.
                        int attempts = 10;
                        for (int i = 0; i < attempts; i++)
                        {
                            if (await UHostComms.ReadMessage(msg))
                            {
                                // Progress is a percentage of synced messages. For example, 37
                                // synced out of 50 gives 37*100/50 = 74. An empty list never
                                // enters the loop, so total is never used as a divisor when it is
                                // zero.
                                CommsEventHandler?.Invoke(null, new UHostComms_EventArgs() { EventType = UHostComms_EventArgs.CommsEventType.e_ReadProgress, Progress = ConfigRemoteSyncedCnt()*100/total });
                                break;
                            }
                            else
                            {
                                await Task.Delay(500);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                //hide all exceptions
            }
            finally
            {
                CommsUnlock("RSYNC");
            }
        }

        public static bool ConnectedAndSynced()
        {
            // The lookup table is part of the test because validation and message padding depend
            // on it.
            return U_DeviceProxy.lutTable.lutInitialised && ConnectedToApp();
        }
        public static bool ConnectedToApp()
        {
            bool res = connected && (U_DeviceProxy.versionBlock.Type == U_DeviceVersionBlock.DEVICE_APP_TYPE.APP_LOGGER);
            return res;
        }
        public static bool ConnectedToLoader()
        {
            bool res = connected && (U_DeviceProxy.versionBlock.Type == U_DeviceVersionBlock.DEVICE_APP_TYPE.APP_LOADER);
            return res;
        }

        public static bool ConnectedToDevice()
        {
            // Either the logger or the loader counts as a device. ConnectedToApp accepts only the
            // logger.
            bool res = connected && (U_DeviceProxy.versionBlock.Type != U_DeviceVersionBlock.DEVICE_APP_TYPE.APP_UNKNOWN);
            return res;
        }
        /// <summary>
        /// Check for a device connection by attempting to read the version from the UHost.
        /// </summary>
        /// <returns></returns>
        public static async Task CheckConnection()
        {
            U_DeviceVersionBlock versionBlock = new();
            await CommsLock("MAIN_CC");
            try
            {
                bool found = protocol.IsOpen();

                if (found)
                {
                    // The connection state is ignored here because this read is what establishes
                    // it; connected may still be false.
                    found = await ReadMessage(versionBlock, true);
                }
                if (found)
                {
                    //When the app loader is detected, overlay the proxy object with the version write data.
                    if (versionBlock.Type == U_DeviceVersionBlock.DEVICE_APP_TYPE.APP_LOGGER)
                    {
                        U_DeviceProxy.versionBlock = versionBlock;
                        applicationVersion = versionBlock;
                        // Device setup runs only on the change from disconnected to connected for
                        // the logger application. Later passes only refresh the version block.
                        if (!connected)
                        {
                            connected = true;
                            // NewDeviceAppConnection runs while MAIN_CC is still held. It must
                            // only use ReadMessage and ReadData, which take no lock, because
                            // SemaphoreSlim(1,1) is not reentrant and a nested CommsLock call
                            // would wait forever.
                            await NewDeviceAppConnection();
                        }
                    }
                    else if (versionBlock.Type == U_DeviceVersionBlock.DEVICE_APP_TYPE.APP_LOADER)
                    {
                        U_DeviceProxy.versionBlock = versionBlock;
                        // A loader connection sets connected without running
                        // NewDeviceAppConnection. ConnectedToApp stays false for it, so the main
                        // loop only re-checks the connection every tenth pass.
                        connected = true;
                        loaderVersion = versionBlock;
                    }
                }
                else if (connected)
                {
                    connected = false;
                    DeviceConnectionLost();
                }

            }
            catch (Exception)
            {
                //hide all exceptions
            }
            finally
            {
                CommsUnlock("MAIN_CC");
            }

        }

        public async static Task NewDeviceAppConnection()
        {
            if(applicationVersion == null)
            {
                return;
            }
            // With interface config version 1, the config is read from the device at the address
            // given in the version block. Otherwise only the firmware version is copied across.
            if(applicationVersion.ApplicationIFCfgVer == 1)
            {
                U_DeviceProxy.applicationIFCfg.IF_VA_Addr = applicationVersion.ApplicationIFCfgVA;
                await ReadMessage(U_DeviceProxy.applicationIFCfg,true);
            }
            else
            {
                U_DeviceProxy.applicationIFCfg.FW_Version = applicationVersion.ApplicationVer;
            }
            U_DeviceMessageInfo.SetDeviceAPIVersion(U_DeviceProxy.applicationIFCfg.ApplicationInterfaceVersion);

            //Configure the UDP protocol stream embedded UDP tunnel to the UDP addon board if it is present.
            if (U_DeviceMessageInfo.CheckInterfaceLevel(28))
            {
                // The DLL is swapped only when the protocol is UT_Protocol_Basic, which is the
                // type ProcessConnection installs.
                if(protocol is UT_Protocol_Basic ptbase)
                {
                    //Selecting the UDP DLL forces the response only protocol mode to allow responses
                    //only to be interpretted for UDP messages.  The ACK status has been eliminated from
                    //the UDP stream.
                    ptbase.dll = new UT_DLL_Slip_V1();
                }

            }
            // A fresh table is installed, so UpdateConfigLUT and SyncToRemote work on this
            // object's lutInitialised flag for the new connection.
            U_DeviceProxy.lutTable = new U_VA_LUT();

            //Reread the station info block to get the opmodel and model data required.
            await ReadMessage(U_DeviceProxy.stationInfo, true);
            await ReadMessage(U_DeviceProxy.modem_ID, true);

            await ReadMessage(U_DeviceProxy.stationStatus);
            await ReadMessage(U_DeviceProxy.serialNumber);

            U_DeviceProxy.NewDeviceAppConnection();
        }

        private static void DeviceConnectionLost()
        {
        }

        /// <summary>
        /// Method to write a configuration data message to the device.  The message must have a write method implemented otherwise it doesn't
        /// make sense to call this method.
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static async Task<bool> WriteMessage(VA_Object obj)
        {
            bool res = false;
            if (connected)
            {
                bool enabled = false;

                //check for eraseRequired                
                if (obj.GetType().IsSubclassOf(typeof(U_Device_VA_Object)))
                {
                    // When an erase is required the write is skipped and false is returned.
                    // CheckForUpdates counts this as a failed attempt and keeps the message
                    // unsynced.
                    if (((U_Device_VA_Object)obj).eraseRequired)
                    {
                        enabled = false;
                    }
                    else
                    {
                        enabled = true;
                    }
                }
                else
                {
                    enabled = true;
                }
                if (enabled)
                {
                    byte[] buffer = obj.Block;

                    res = await WriteData(obj.VA, buffer, (uint)buffer.Length);
                }
            }
            return res;
        }


        /// <summary>
        /// Method to read a configuration data message to the device.  The message must have a read method implemented otherwise it doesn't
        /// make sense to call this method.  This method will update the message 'msg' with the data read from the device.  The message should
        /// either implement the interface IMessage or have a valid proxy that implements the interface.
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static async Task<bool> ReadMessage(VA_Object msg, bool ignoreConnectionState = false)
        {
            bool res = false;
            if (ignoreConnectionState || ConnectedToDevice())
            {
                byte[] buffer = msg.AllocReadBuffer();
                // A message with address 0 is never read and always reports false.
                if (msg.VA != 0)
                {
                    if (await ReadData(msg.VA, buffer, (uint)buffer.Length))
                    {
                        // The buffer is handed to the message only after every chunk has been
                        // read.
                        msg.ProcessReadBuffer(buffer, 0);
                        res = true;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Method to read a block of data from the device.  Used to read any data stream made available by the firmware.  
        /// Automatically breaks the read and writes into packets that are supported by the end node and the physical
        /// layer.
        /// </summary>
        /// <param name="VA_Addr"></param>
        /// <param name="rxBuffer"></param>
        /// <param name="VA_Size"></param>
        /// <returns></returns>
        public static async Task<bool> ReadData(uint VA_Addr, byte[] rxBuffer, uint VA_Size)
        {
            uint remaining = VA_Size;
            int offset = 0;
            bool res = false;

            uint maxReadSize = 1024;
            if(BluetoothConnection)
            {
                maxReadSize = 256;
            }
            else
            {
                maxReadSize = 1024;
            }

            //Use do loop since we want the reads to be 0 to set the data points beyond the last requested data.
            do
            {
                // Each request is capped at 256 bytes over Bluetooth and 1024 otherwise. For
                // example, a 600-byte block over Bluetooth is read as 256, 256 and 88 bytes at
                // offsets 0, 256 and 512, with the device address advanced by the same offset.
                uint readSize = Math.Min(maxReadSize, remaining );
                if (!await protocol.ReadDataAsync(0, VA_Addr + (uint)offset, readSize, rxBuffer, offset))
                {
                    break;
                }

                // The counters advance only after a chunk succeeds. After a failure, remaining
                // stays above zero and the method returns false, though earlier chunks may already
                // have been copied into rxBuffer.
                remaining -= readSize;
                offset += (int)readSize;
            } while (remaining > 0);

            if (remaining == 0)
            {
                res = true;
            }

            return res;
        }
        public static async Task<bool> WriteData(uint VA_Addr, byte[] txBuffer, uint VA_Size)
        {
            bool res = false;
            if (connected)
            {
                uint remaining = VA_Size;
                int offset = 0;
                do
                {
                    // Writes are always split into 128-byte chunks, whatever the link. For
                    // example, 300 bytes go out as 128, 128 and 44 bytes at offsets 0, 128 and
                    // 256.
                    uint writeSize = Math.Min(128 , remaining);
                    if (!await protocol.WriteDataAsync(1, VA_Addr + (uint)offset, writeSize, txBuffer, offset))
                    {
                        break;
                    }
                    remaining -= writeSize;
                    offset += (int)writeSize;
                } while (remaining > 0);
                if (remaining == 0)
                {
                    res = true;
                }
            }
            return res;
        }

        /// <summary>
        /// Checks the serial comms port for the UHost.
        /// </summary>
        public static bool IsOpen()
        {
            return protocol.IsOpen();
        }
        /// <summary>
        /// Amount of UHost packets that has been successfully read since the last connection request.  Used by 
        /// the write process to determine if an initial block of data has completed.
        /// </summary>
        public static int PacketsRead
        {
            get
            {
                if (protocol != null)
                {
                    return protocol.ReadAttempt;
                }
                else
                {
                    return 0;
                }
            }
        }

        // *************************************************************************            
        // * Comms Lock Management - prevent comms thread from being contended by UI thread and vice versa
        // *************************************************************************
        /// <summary>
        /// Public permissions handler for the Bluetooth Scan and Connect permissions which overrides the base check
        /// since we do not yet deal with backwards compatibility issues related to location permissions which where 
        /// applicable predated API versions.
        /// </summary>
        /// <returns></returns>
        public static async Task<bool> CheckAndRequestBluetoothPermission()  
        {
            bool status = false;
            // Permission is requested only when the check fails, so an already granted permission
            // causes no prompt.
            if (!await CheckBluetoothAccess())
            {
                status = await RequestBluetoothAccess();
            }
            else
            {
                status = true;
            }
            return status;
        }

        /// <summary>
        /// Check whether bluetooth is turned on and accessible to the App.
        /// </summary>
        public static async Task<bool> CheckBluetoothOnAndAccessible()  
        {
            // Permission is checked before the adapter state. Either being false makes the result
            // false.
            return (await CheckBluetoothAccess() && BLE_Is_On());
        }
        public static async Task<bool> CheckBluetoothAccess()
        {
            try
            {
                // Any exception from the permission check is treated as not granted.
                var status = await new BluetoothPermissions().CheckStatusAsync();
                if (status == PermissionStatus.Granted)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

        }
        public static async Task<bool> RequestBluetoothAccess()
        {
            try
            {
                var status = await new BluetoothPermissions().RequestAsync();
                if (status == PermissionStatus.Granted)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

        }
        /// <summary>
        /// Attempt to acquire the lock on the commsLock thread lock and then ensure that the comms thread has completed the current comms request.
        /// </summary>
        /// <returns>True once the comms lock has been acquired.  Unlock should be called to release the comms lock.</returns>
        public static async Task<bool> CommsLock(string tag = null)
        {
            // Every successful call must be paired with exactly one CommsUnlock, normally in a
            // finally block. Releasing without a matching wait throws SemaphoreFullException,
            // since the maximum count is 1.
            await commsLock.WaitAsync();
               
            return true;
        }
        /// <summary>
        /// Surrender the comms lock thread lock.
        /// </summary>
        public static void CommsUnlock(string tag = null)
        {
            commsLock.Release();
        }

        public static bool BLE_Is_On()
        {
            return blePhy.IsOn;
        }
        public static async Task<bool> TurnOnBle()
        {
            return await blePhy.TurnOnBle(true);
        }
    }
}
