using ObrerenLogger;
using WelvoRix.Commands;
using WelvoRix.Messages;
using Xunit;
using static WelvoRix.Messages.U_VA_LUT;
using static WelvoRix.UHostComms.UHostComms_EventArgs;

namespace WelvoRix.Tests
{
    // The device jobs, driven as the app drives them, against the logger stand-in.
    public class DeviceTests
    {
        [Fact]
        public async Task Connect_SyncsTheStrongerLoggerIntoTheProxy()
        {
            var weak = new LoggerStandIn(-90);
            weak.Put(0x4002_0000, new U_SerialNumber() { SerialNumber = 1111 });
            var strong = new LoggerStandIn(-40);

            await LoggerLink.Connect(weak, strong);

            Assert.True(LoggerLink.Seen(CommsEventType.e_Connected));
            List<int> progress = LoggerLink.Events.Where(e => e.EventType == CommsEventType.e_ReadProgress).Select(e => e.Progress).ToList();
            // Ordering the list and comparing it with itself passes only when the progress values
            // never go down.
            Assert.Equal(progress.OrderBy(p => p), progress);
            Assert.Equal(2024001u, U_DeviceProxy.serialNumber.SerialNumber);
            Assert.Equal("Level", U_DeviceProxy.channelCfg[1].Label);
            Assert.Equal(9600, U_DeviceProxy.modbusPortConfig.BaudRate);
            Assert.Equal(1, U_DeviceProxy.SDI12Cfg[2].MeasurementCommand);
            Assert.True(UHostComms.ConnectedAndSynced());

            // The logger restarts in its loader: the app follows it.
            strong.Put(new U_DeviceVersionBlock().VA, new U_DeviceVersionBlock() { ApplicationName = "OBREREN_LOADER" });
            // Advertising a version block named as the loader makes the app switch over, and it
            // reports no app connection afterwards.
            await LoggerLink.Until(() => UHostComms.ConnectedToLoader());
            Assert.False(UHostComms.ConnectedToApp());
        }

        [Fact]
        public async Task BlockChangedInTheApp_IsWrittenByTheLoop()
        {
            var logger = await LoggerLink.Connect();

            U_DeviceProxy.channelCfg[1].Label = "Tank";

            await LoggerLink.Until(() => logger.Get(logger.Lut[(int)LUT_Enum.CFG_IDX_CH_CFG + 1], new Channel_Cfg()).Label == "Tank");
            await LoggerLink.Until(() => U_DeviceProxy.channelCfg[1].LocalSynced);
        }

        [Fact]
        public async Task LinkLost_RaisesDisconnected()
        {
            var logger = await LoggerLink.Connect();

            logger.SwitchOff();

            // Asserted without Until, so the disconnect event must already be recorded when
            // SwitchOff returns.
            Assert.True(LoggerLink.Seen(CommsEventType.e_Disconnected));
            Assert.False(UHostComms.ConnectedToApp());
        }

        [Fact]
        public async Task ReadChannel_ScalesTheReadingOrGivesTheLoggerError()
        {
            var logger = await LoggerLink.Connect();

            var (error, sample) = await SampleCommand.TakeSample(1);
            Assert.Equal(U_ErrorCode.ERR_NO_ERROR, error);
            Assert.Equal(12.34f, sample);

            (error, _) = await SampleCommand.TakeSample(2);
            Assert.Equal("Sampling Could Not Start", U_StringTable.ErrorCode.GetErrorStr(error));

            // A command block the write does not fit: the write fails and the comms lock must be released.
            uint stationCmdVA = new StationCmd().VA;
            logger.Put(stationCmdVA, new StationCmd(2));
            // The oversized command block makes the sample start fail with ERR_NO_CONNECTION.
            Assert.Equal(U_ErrorCode.ERR_NO_CONNECTION, await SampleCommand.TakeSampleStart(1));
            logger.Put(stationCmdVA, new StationCmd());
            (error, sample) = await SampleCommand.TakeSample(0).WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal(3.65f, sample);
        }

        [Fact]
        public async Task Commands_ReachTheLogger()
        {
            var logger = await LoggerLink.Connect();

            Assert.True(await U_DeviceProxy.ExecuteCommand(StationCmd.CmdEnum.CMD_FORCE_TX, 0, 0, 0, 0, 3));
            Assert.True(await U_DeviceProxy.ExecuteCommand(StationCmd.CmdEnum.CMD_ENTER_SHIPPING_MODE, 0, 0, 0, 0, 3));
            Assert.Equal(new[] { 2, 8 }, logger.Commands.Select(c => c.Cmd));

            Assert.True(await U_DeviceProxy.SyncDevice(new DateTime(2026, 12, 10, 17, 45, 30, DateTimeKind.Utc)));
            uint clockVA = new U_SetClock().VA, downloadVA = new U_DownloadCmd().VA;
            // The clock must be written before the reset command, because it goes in the Writes
            // list first.
            Assert.True(logger.Writes.IndexOf(clockVA) < logger.Writes.IndexOf(downloadVA));
            var clock = logger.Get(clockVA, new U_SetClock());
            // The year is stored as two digits, and DayOfWeek 4 matches .NET's numbering for the
            // Thursday this instant falls on.
            Assert.Equal((26, 12, 10, 4, 17, 45, 30), (clock.Year, clock.Month, clock.Day, clock.DayOfWeek, clock.Hour, clock.Minute, clock.Second));
            Assert.Equal((uint)U_DownloadCmd.BootCmd.BOOT_CMD_RESET_MICRO, logger.Get(downloadVA, new U_DownloadCmd()).BootloadCmd);
        }

        [Fact]
        public async Task LogDownload_RangeLastAndCancel()
        {
            var logger = await LoggerLink.Connect();
            var events = new List<U_Datalog.U_Datalog_EventArgs>();
            U_Datalog.DataLogEventHandler += (sender, e) => events.Add(e);
            bool Complete() => events.Any(e => e.EventType == U_Datalog.U_Datalog_EventArgs.DataLogEventType.e_Complete);
            // Record 12 corrupted: it is left out.
            logger.Write(U_Datalog.LOG_VA_BASE + 12 * 16 + 4, new byte[] { 0x55 });

            // Records are one hour apart from LogStart, so this range covers offsets 10 to 19. The
            // half hour keeps 19 in the range, and 12 is dropped as corrupt.
            await U_Datalog.StartReadFromLogFromTo(LoggerStandIn.LogStart.AddHours(10).ToLocalTime(), LoggerStandIn.LogStart.AddHours(19.5).ToLocalTime());
            await LoggerLink.Until(Complete);
            Assert.Equal(U_Datalog.U_Datalog_EventArgs.DataLogEventType.e_Update, events[0].EventType);
            Assert.Equal(new uint[] { 10, 11, 13, 14, 15, 16, 17, 18, 19 }, U_Datalog.eventList.Select(r => r.RecordOffset));
            var record = U_Datalog.eventList[1];
            Assert.Equal(("Reading", 1, "23.5"), (record.Type, record.Channel, record.Value1));
            Assert.Equal(LoggerStandIn.LogStart.AddHours(11).ToLocalTime(), record.TimeStamp);

            events.Clear();
            U_Datalog.StartSetupReadFromLast(5);
            await LoggerLink.Until(Complete);
            Assert.Equal(new uint[] { 43, 44, 45, 46, 47 }, U_Datalog.eventList.Select(r => r.RecordOffset));

            events.Clear();
            // A count far beyond the log keeps the download running long enough for Reset to
            // cancel it. After a second there are no records and no completion event.
            U_Datalog.StartSetupReadFromLast(500000);
            U_Datalog.Reset();
            await Task.Delay(1000);
            Assert.Empty(U_Datalog.eventList);
            Assert.False(Complete());
        }

        [Fact]
        public async Task Validation_BringsTheSdi12CommandIntoRange()
        {
            var logger = new LoggerStandIn();
            // Moves the sixth SDI-12 group's sixth entry to a new address, which the proxy exposes
            // as SDI12Cfg[55]. That shows each group spans ten proxy slots (50 + 5).
            logger.Lut[(int)LUT_Enum.CFG_IDX_SDI12_6_SDI_ADDRESS + 5] = 0x5000_F000;
            logger.Put(new U_VA_LUT().VA, new U_VA_LUT() { lut = logger.Lut });
            await LoggerLink.Connect(logger);
            Assert.Equal(0x5000_F000u, U_DeviceProxy.SDI12Cfg[55].VA);

            U_DeviceProxy.SDI12Cfg[2].MeasurementCommand = 45;
            U_DeviceProxy.SDI12Cfg[3].MeasurementCommand = -3;

            // The test expects 45 to be written as 40 and -3 as 0.
            await LoggerLink.Until(() => logger.Get(logger.Lut[(int)LUT_Enum.CFG_IDX_SDI12_1_SDI_ADDRESS + 2], new SDI12Config()).MeasurementCommand == 40
                && logger.Get(logger.Lut[(int)LUT_Enum.CFG_IDX_SDI12_1_SDI_ADDRESS + 3], new SDI12Config()).MeasurementCommand == 0);
        }
    }
}
