using DiagProtocol;
using ObrerenLogger;
using Plugin.BLE;
using Plugin.BLE.Abstractions.EventArgs;
using WelvoRix.Messages;
using Xunit;

namespace WelvoRix.Tests
{
    // UT_Protocol_Basic over UT_PHY_BLE_MAUI to the logger stand-in.
    public class ProtocolTests
    {
        /// <summary>
        /// Address the version block is read from in these tests.
        /// </summary>
        private const uint VERSION_VA = 0x3000_0000;

        private static async Task<(LoggerStandIn logger, UT_Protocol_Basic protocol)> Open()
        {
            var logger = new LoggerStandIn();
            logger.Advertise();
            var phy = new UT_PHY_BLE_MAUI();
            await phy.StartScan();
            Assert.Contains(logger, phy.devices);
            await phy.StartConnection(logger);
            Assert.True(phy.IsOpen());
            return (logger, new UT_Protocol_Basic() { phy = phy, dll = new UT_DLL_Slip_V0(), service = new UT_Service_32Bit() });
        }

        [Fact]
        public async Task Block_IsWrittenAndReadBack()
        {
            var (logger, protocol) = await Open();
            uint va = logger.Lut[(int)U_VA_LUT.LUT_Enum.CFG_IDX_CH_CFG + 3];
            byte[] block = new Channel_Cfg() { Type = 9, Label = "Temp", MeasurementInterval = 600, Gain = 2f }.Block;

            Assert.True(await protocol.WriteDataAsync(1, va, (uint)block.Length, block, 0));
            byte[] read = new byte[block.Length + 4];
            // The last argument is the offset in the buffer, so the reply lands in read[4..].
            Assert.True(await protocol.ReadDataAsync(0, va, (uint)block.Length, read, 4));

            Assert.Equal(block, read[4..]);
            Assert.Equal(block, logger.Read(va, block.Length));
            // One attempt means the read succeeded without a retry.
            Assert.Equal(1, protocol.ReadAttempt);
        }

        [Fact]
        public async Task Read_LongerThanOneNotification()
        {
            var (logger, protocol) = await Open();
            uint size = new U_VA_LUT().BlockSize;
            // The LUT block is larger than one notification, so the read must reassemble several.
            Assert.True(size > LoggerStandIn.MAX_MTU);

            byte[] read = new byte[size];
            Assert.True(await protocol.ReadDataAsync(0, 0x4010_8000, size, read, 0));
            Assert.Equal(logger.Read(0x4010_8000, (int)size), read);

            // Asked for more than has arrived, the link gives nothing and loses nothing.
            byte[] frame = protocol.dll.Encode(protocol.service.ReadRequest(0x4010_8000, size));
            Assert.True(await protocol.phy.SendAsync(frame, frame.Length));
            // Asking the phy for more bytes than the reply holds returns false.
            Assert.False(await protocol.phy.RecvAsync(new byte[frame.Length + size + 64], frame.Length + (int)size + 64));
            // The reply is still intact afterwards, which shows the failed receive consumed
            // nothing.
            Assert.NotNull(await protocol.dll.ReceiveFrame(protocol.phy, 2000));
        }

        [Fact]
        public async Task SlipSpecialBytes_Survive()
        {
            var (logger, protocol) = await Open();
            uint va = logger.Lut[(int)U_VA_LUT.LUT_Enum.CFG_IDX_CH_CFG + 4];
            // 0xC0 and 0xDB are SLIP's END and ESC bytes, and 0xDC and 0xDD their escaped forms,
            // so all of them must pass through the framing unchanged.
            byte[] data = { 0xC0, 0xDB, 0xDC, 0xDD, 0xC0, 0xC0, 0xDB, 0x00 };

            Assert.True(await protocol.WriteDataAsync(1, va, (uint)data.Length, data, 0));
            byte[] read = new byte[data.Length];
            Assert.True(await protocol.ReadDataAsync(0, va, (uint)data.Length, read, 0));
            Assert.Equal(data, read);
        }

        [Fact]
        public async Task ResponseOnlyMode_Exchanges()
        {
            var (logger, protocol) = await Open();
            protocol.dll = new UT_DLL_Slip_V1();

            var version = new U_DeviceVersionBlock();
            byte[] read = version.AllocReadBuffer();
            Assert.True(await protocol.ReadDataAsync(0, VERSION_VA, (uint)read.Length, read, 0));
            version.ProcessReadBuffer(read);
            Assert.Equal(U_DeviceVersionBlock.DEVICE_APP_TYPE.APP_LOGGER, version.Type);
        }

        [Fact]
        public async Task FailedExchange_ReturnsFalse()
        {
            var (logger, protocol) = await Open();
            byte[] buffer = new byte[16];

            Assert.False(await protocol.ReadDataAsync(0, 0x1234_0000, 16, buffer, 0));
            Assert.False(await protocol.WriteDataAsync(1, 0x1234_0000, 16, buffer, 0));
            Assert.DoesNotContain(0x1234_0000u, logger.Writes);
            // A valid read still works after the failures, so the link recovered.
            Assert.True(await protocol.ReadDataAsync(0, VERSION_VA, 16, buffer, 0));

            logger.SwitchOff();
            Assert.False(protocol.IsOpen());
            Assert.False(await protocol.ReadDataAsync(1, VERSION_VA, 16, buffer, 0));
            // A UT_Default reports itself not open.
            Assert.False(new UT_Default().IsOpen());
        }

        [Fact]
        public async Task Close_ReleasesTheLogger()
        {
            var (logger, protocol) = await Open();
            bool lost = false;
            EventHandler<DeviceErrorEventArgs> onLost = (sender, e) => lost |= e.Device == logger;
            CrossBluetoothLE.Current.Adapter.DeviceConnectionLost += onLost;

            protocol.Close();
            logger.SwitchOff();
            CrossBluetoothLE.Current.Adapter.DeviceConnectionLost -= onLost;

            Assert.False(protocol.IsOpen());
            // Close ended the connection itself, so the later SwitchOff raises no connection-lost
            // event.
            Assert.False(lost);
        }
    }
}
