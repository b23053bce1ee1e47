using DiagProtocol;
using WelvoRix.Messages;
using WelvoRix.Misc;
using WelvoRix.UI_Bindings;
using Xunit;

namespace WelvoRix.Tests
{
    // What the pages show and change, through the binding classes they bind.
    public class BindingTests
    {
        /// <summary>
        /// Sets the device API version to 1.minor.0 for the action, so 19 gives 1.19.0. The version
        /// is set through a static method, so it is shared beyond this test. For that reason the
        /// finally block puts back U_DeviceProxy.applicationIFCfg's version even when an assertion
        /// in the action throws.
        /// </summary>
        private static void AtInterfaceLevel(int minor, Action action)
        {
            U_DeviceMessageInfo.SetDeviceAPIVersion(new U_SemVer(1, minor, 0, null, null));
            try
            {
                action();
            }
            finally
            {
                U_DeviceMessageInfo.SetDeviceAPIVersion(U_DeviceProxy.applicationIFCfg.ApplicationInterfaceVersion);
            }
        }

        [Fact]
        public async Task DeviceInformation_ShowsTheLoggerAndFollowsIt()
        {
            var logger = await LoggerLink.Connect();
            var fault = new Fault_Binding(U_DeviceProxy.faultStatus);
            bool faultNotified = false;
            // Set when the binding raises PropertyChanged, so the test can wait for the proxy to
            // pick up the fault block that is changed on the logger below.
            fault.PropertyChanged += (sender, e) => faultNotified = true;

            Assert.Equal("OBREREN Switch", new ModelString_Binding(U_DeviceProxy.stationInfo).PropertyString);
            Assert.Equal("2024001", new SerialNumberString_Binding(U_DeviceProxy.serialNumber).PropertyString);
            Assert.Equal("Cellular", new ModemTypeString_Binding(U_DeviceProxy.modem_ID).PropertyString);
            Assert.Equal("3.65V", new BattVString_Binding(U_DeviceProxy.stationStatus).PropertyString);
            Assert.Equal("None", fault.PropertyString);

            logger.Put(new U_FaultStatus().VA, new U_FaultStatus() { Current = U_FaultStatus.FLT_BATTERY_CONFLICT | U_FaultStatus.FLT_SIM_FAIL });
            await LoggerLink.Until(() => faultNotified);
            Assert.Equal("Battery Conflict|SIM Fail(00800020)", fault.PropertyString);
        }

        [Fact]
        public void ChannelStartTime_ConvertsBetweenPhoneAndLoggerAcrossMidnight()
        {
            string? tz = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Australia/Brisbane");   // UTC+10, no daylight saving
            // TimeZoneInfo caches the local zone, so the cache is cleared for the new TZ to take
            // effect. The finally block restores TZ, which is null if it was unset, and clears the
            // cache again.
            TimeZoneInfo.ClearCachedData();
            try
            {
                var cfg = new Channel_Cfg() { StartTime = 20 * 3600 };
                var binding = new ChannelStartTime_Binding(cfg);
                // The logger stores 20:00, which becomes 06:00 on the phone at UTC+10, since 20 +
                // 10 = 30 wraps to 6 on the next day.
                Assert.Equal(new TimeSpan(6, 0, 0), binding.PropertyTimespan);

                binding.PropertyTimespan = new TimeSpan(2, 30, 15);
                // Going the other way, 02:30:15 minus 10 hours wraps back to 16:30:15 of the day
                // before.
                Assert.Equal(16 * 3600 + 30 * 60 + 15, cfg.StartTime);

                binding.PropertyTimespan = new TimeSpan(12, 0, 0);
                // 12:00 on the phone is 02:00 on the logger.
                Assert.Equal(2 * 3600, cfg.StartTime);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", tz);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void ModbusBaudAndParity_OverrideOnNewConfigAndSetThePortOnOld()
        {
            // At level 19, values that differ from the port go to the config's override fields,
            // with baud stored in hundreds: 19200 is stored as 192. The parity written here is
            // stored as 1 but reads back as 0. Writing back the port's own 9600 and 2 clears both
            // overrides to 0 and leaves the port as it was. At level 18 the overrides are ignored:
            // a stored 192 still reads 9600, and writes change the port itself.
            var port = new ModbusPortConfig() { BaudRate = 9600, Parity = 2 };
            var cfg = new ModbusConfig();
            var baud = new ModbusBaudInt_Binding(cfg, port);
            var parity = new ModbusParityInt_Binding(cfg, port);

            AtInterfaceLevel(19, () =>
            {
                baud.PropertyInt32 = 19200;
                parity.PropertyInt32 = ModbusPortConfig.ParityTypeEnum.MODBUS_PARITY_NONE;
                Assert.Equal((192, 1), (cfg.BaudRateOverride, cfg.ParityOverride));
                Assert.Equal((19200, 0), (baud.PropertyInt32, parity.PropertyInt32));
                baud.PropertyInt32 = 9600;
                parity.PropertyInt32 = 2;
                Assert.Equal((0, 0), (cfg.BaudRateOverride, cfg.ParityOverride));
                Assert.Equal((9600, 2), (port.BaudRate, port.Parity));
            });
            AtInterfaceLevel(18, () =>
            {
                cfg.BaudRateOverride = 192;
                Assert.Equal(9600, baud.PropertyInt32);
                baud.PropertyInt32 = 4800;
                parity.PropertyInt32 = 1;
                Assert.Equal((4800, 1), (port.BaudRate, port.Parity));
            });
        }

        [Fact]
        public void ModbusEncoding_FollowsTheTable()
        {
            // The same RegEnc code maps to a different name at each level. At 19, 0 is "Little w/
            // Byte Swapped" and "Big w/ Byte Swapped" stores 3. At 18, 1 is "Big" and "Little w/
            // Byte Swapped" stores 0.
            var cfg = new ModbusConfig() { ValueType = ModbusConfig.RegTypeEnum.REG_TYPE_32_BIT_SIGNED, RegEnc = 0 };
            var binding = new ModbusEncodingString_Binding(cfg);

            AtInterfaceLevel(19, () =>
            {
                Assert.Equal("Little w/ Byte Swapped", binding.PropertyString);
                binding.PropertyString = "Big w/ Byte Swapped";
                Assert.Equal(3, cfg.RegEnc);
            });
            AtInterfaceLevel(18, () =>
            {
                cfg.RegEnc = 1;
                Assert.Equal("Big", binding.PropertyString);
                binding.PropertyString = "Little w/ Byte Swapped";
                Assert.Equal(0, cfg.RegEnc);
            });
        }

        [Fact]
        public void Sdi12MeasurementIndex_IsShownFromOne()
        {
            // The index is stored from 0 and shown from 1, so 0 shows as 1 and a shown 3 stores 2.
            var cfg = new SDI12Config() { MeasurementIdx = 0 };
            var binding = new SDI12_MeasurementIdxInt_Binding(cfg);
            Assert.Equal(1, binding.PropertyInt32);
            binding.PropertyInt32 = 3;
            Assert.Equal(2, cfg.MeasurementIdx);
        }

        [Fact]
        public void ChannelTypePicker_ReadsAndWritesTheChannelType()
        {
            var list = ChannelType_Mapping.GenerateTypeList();
            var cfg = new Channel_Cfg() { Type = 2 };
            var binding = new ChannelTypeString_Binding(cfg, new SDI12Config(), list);

            Assert.DoesNotContain(list, item => item.ToString() == "None");
            Assert.Equal("SDI-12", list[binding.PropertyInt32].ToString());
            // At level 30, an SDI-12 item whose config has MeasurementCommand 11 adds " aC1" to
            // its name.
            AtInterfaceLevel(30, () => Assert.Equal("SDI-12 aC1", new ChannelType_Mapping.Channel_VTypeMapDefnItem(cfg, new SDI12Config() { MeasurementCommand = 11 }).ToString()));

            binding.PropertyInt32 = list.FindIndex(item => item.SensorVType == 1);
            Assert.Equal(1, cfg.Type);
            // An index of -1, as a picker gives with nothing selected, leaves the channel type as
            // it was.
            binding.PropertyInt32 = -1;
            Assert.Equal(1, cfg.Type);
        }

        [Fact]
        public async Task QuickSetupPresets_Load()
        {
            await QuickConfig_DB.LoadDB();

            // After LoadDB, at least one preset must be a Modbus one that has a baud rate above 0
            // and a name.
            Assert.Contains(QuickConfig_DB.entryDB, e => e.type == (int)QuickConfig_DB.Model.CHN_TYPE.MODBUS && e.modbus_baud > 0 && e.name != "");
        }
    }
}
