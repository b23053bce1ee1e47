// Stand-in for the OBREREN field data logger (a device, not rebuilt here). It advertises the logger's BLE service
// through the Plugin.BLE stand-in, keeps a byte memory keyed by virtual address (VA) and answers the SLIP framed
// 32 bit service from it (V0 with ACK/NAK, V1 response only), notifying in chunks no longer than the MTU allows.
// Station commands: CMD_SAMPLE takes a reading of the channel's sensor, CMD_LOG_SEARCH finds a time in the data log,
// every other command completes at once; all are recorded in Commands. Its default image is built with the
// project's own message classes.
using DiagProtocol;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System.Buffers.Binary;
using WelvoRix;
using WelvoRix.Messages;
using static WelvoRix.Messages.U_VA_LUT;

namespace ObrerenLogger
{
    public class LoggerStandIn : IDevice, IService
    {
        public static readonly Guid ServiceGuid = new Guid("6e400001-b5a3-f393-e0a9-e50e24dcca9e");
        public static readonly Guid WriteGuid = new Guid("6e400002-b5a3-f393-e0a9-e50e24dcca9e");
        public static readonly Guid NotifyGuid = new Guid("6e400003-b5a3-f393-e0a9-e50e24dcca9e");

        public const uint CFG_VA_BASE = 0x5000_0000;
        public const int MAX_MTU = 247;
        public const int SAMPLE_TIME_MS = 600;
        public const int RECORD_SIZE = 16;
        public static readonly DateTime LogStart = new DateTime(2026, 12, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly object sync = new object();
        private readonly SortedDictionary<uint, byte[]> memory = new SortedDictionary<uint, byte[]>();
        private readonly List<uint> logTimes = new List<uint>();
        private readonly uint stationCmdVA = new StationCmd().VA;
        private bool on = true;
        private int mtu = 23;
        private Characteristic? notifyCharacteristic;
        private readonly List<byte> rxFrame = new List<byte>();
        private bool rxEscaped;
        private bool sampling;
        private DateTime sampleStart;

        public int Rssi { get; set; }

        public uint[] Lut = new uint[(int)LUT_Enum.LUT_SIZE];

        // Raw reading of each channel's sensor; a channel without one fails to sample.
        public Dictionary<int, int> SensorReadings = new Dictionary<int, int>();

        // Every station command the logger was told, in order.
        public List<StationCmd> Commands = new List<StationCmd>();

        // The VA of every write, in order.
        public List<uint> Writes = new List<uint>();

        public LoggerStandIn(int rssi = -60)
        {
            Rssi = rssi;
            LoadDefaultImage();
        }

        public void Advertise()
        {
            ((Adapter)CrossBluetoothLE.Current.Adapter).Advertise(this, ServiceGuid);
        }

        public void SwitchOff()
        {
            on = false;
            ((Adapter)CrossBluetoothLE.Current.Adapter).StopAdvertising(this);
        }

        #region Memory

        public void Put(uint va, VA_Object block)
        {
            lock (sync)
            {
                memory[va] = block.Block;
            }
        }

        public byte[]? Read(uint va, int length)
        {
            lock (sync)
            {
                if (sampling && va <= stationCmdVA && stationCmdVA < va + length)
                {
                    UpdateSample();
                }
                var block = Find(va, length);
                return block == null ? null : block.Value.Value.AsSpan((int)(va - block.Value.Key), length).ToArray();
            }
        }

        public bool Write(uint va, byte[] data)
        {
            lock (sync)
            {
                var block = Find(va, data.Length);
                if (block == null)
                {
                    return false;
                }
                Array.Copy(data, 0, block.Value.Value, va - block.Value.Key, data.Length);
                Writes.Add(va);
                if (block.Value.Key == stationCmdVA)
                {
                    StationCommand();
                }
                return true;
            }
        }

        public T Get<T>(uint va, T block) where T : VA_Object
        {
            new BinarySerialiser().Deserialise(block, Read(va, (int)block.BlockSize)!);
            return block;
        }

        private KeyValuePair<uint, byte[]>? Find(uint va, int length)
        {
            foreach (var block in memory)
            {
                if (block.Key <= va && (ulong)va + (ulong)length <= (ulong)block.Key + (ulong)block.Value.Length)
                {
                    return block;
                }
            }
            return null;
        }

        #endregion

        #region Station commands

        private void StationCommand()
        {
            sampling = false;
            StationCmd cmd = StoredCmd();
            Commands.Add(StoredCmd());
            switch (cmd.Cmd)
            {
                case StationCmd.CmdEnum.CMD_SAMPLE:
                    if (SensorReadings.ContainsKey(cmd.Data[0]))
                    {
                        sampling = true;
                        sampleStart = DateTime.Now;
                        cmd.Data[4] = 0;
                    }
                    else
                    {
                        cmd.Cmd = StationCmd.CmdEnum.CMD_NONE;
                        cmd.Res = 1;
                        cmd.Data[3] = U_ErrorCode.ERR_SAMPLE_START;
                    }
                    break;
                case StationCmd.CmdEnum.CMD_LOG_SEARCH:
                    int idx = logTimes.FindIndex(t => t >= (uint)cmd.Data[0]);
                    cmd.Data[1] = idx < 0 ? logTimes.Count : idx;
                    cmd.Data[2] = logTimes.Count;
                    cmd.Cmd = StationCmd.CmdEnum.CMD_NONE;
                    cmd.Res = 0;
                    break;
                default:
                    cmd.Cmd = StationCmd.CmdEnum.CMD_NONE;
                    cmd.Res = 0;
                    break;
            }
            memory[stationCmdVA] = cmd.Block;
        }

        private StationCmd StoredCmd()
        {
            StationCmd cmd = new StationCmd();
            new BinarySerialiser().Deserialise(cmd, memory[stationCmdVA]);
            return cmd;
        }

        private void UpdateSample()
        {
            StationCmd cmd = StoredCmd();
            double elapsed = (DateTime.Now - sampleStart).TotalMilliseconds;
            if (elapsed >= SAMPLE_TIME_MS)
            {
                sampling = false;
                cmd.Cmd = StationCmd.CmdEnum.CMD_NONE;
                cmd.Res = 0;
                cmd.Data[1] = SensorReadings[cmd.Data[0]];
                cmd.Data[2] = 0;
                cmd.Data[3] = 0;
            }
            else
            {
                cmd.Data[4] = (int)(elapsed * 100 / SAMPLE_TIME_MS);
            }
            memory[stationCmdVA] = cmd.Block;
        }

        #endregion

        #region Data log

        // Replaces the data log with these records, each given a valid checksum.
        public void SetDataLog(List<U_DataLogRecord> records)
        {
            List<byte> log = new List<byte>();
            lock (sync)
            {
                logTimes.Clear();
                foreach (U_DataLogRecord record in records)
                {
                    record.Checksum = 0;
                    record.Checksum = (ushort)~record.Block.Take(14).Sum(b => b);
                    log.AddRange(record.Block);
                    logTimes.Add(record.UnixTimeStamp);
                }
                memory[U_Datalog.LOG_VA_BASE] = log.ToArray();
            }
        }

        #endregion

        #region BLE device

        /// <summary>
        /// The interval is ignored and true is always returned, where Plugin.BLE hands the request
        /// to the platform's BLE stack.
        /// </summary>
        public bool UpdateConnectionInterval(ConnectionInterval interval)
        {
            return true;
        }

        /// <summary>
        /// Grants min(request, 247) at once without an exchange, so 512 gives 247. The new value
        /// sets the chunk size that Notify uses, mtu - 3.
        /// </summary>
        public Task<int> RequestMtuAsync(int requestValue)
        {
            mtu = Math.Min(requestValue, MAX_MTU);
            return Task.FromResult(mtu);
        }

        public Task<IService> GetServiceAsync(Guid id)
        {
            return Task.FromResult<IService>(id == ServiceGuid ? this : null!);
        }

        /// <summary>
        /// Returns true without changing Rssi, which only the constructor or the setter changes.
        /// Plugin.BLE reads the signal strength again here.
        /// </summary>
        public Task<bool> UpdateRssiAsync()
        {
            return Task.FromResult(true);
        }

        // Each connection discovers new characteristics, as a real BLE stack does.
        public Task<ICharacteristic> GetCharacteristicAsync(Guid id)
        {
            // Any id other than WriteGuid, even an unknown one, gives a new notify characteristic,
            // where Plugin.BLE gives null for a characteristic the service lacks. Only the notify
            // characteristic fetched last is kept, so Notify reaches only it.
            if (id == WriteGuid)
            {
                return Task.FromResult<ICharacteristic>(new Characteristic(Receive));
            }
            notifyCharacteristic = new Characteristic(null);
            return Task.FromResult<ICharacteristic>(notifyCharacteristic);
        }

        private int Receive(byte[] data)
        {
            if (!on)
            {
                return 1;
            }
            foreach (byte b in data)
            {
                if (b == UT_DLL_Slip_V0.END)
                {
                    if (rxFrame.Count > 0)
                    {
                        Answer(rxFrame.ToArray());
                    }
                    rxFrame.Clear();
                }
                else if (rxEscaped)
                {
                    rxFrame.Add(b == UT_DLL_Slip_V0.ESC_END ? UT_DLL_Slip_V0.END : b == UT_DLL_Slip_V0.ESC_ESC ? UT_DLL_Slip_V0.ESC : b);
                    rxEscaped = false;
                }
                else if (b == UT_DLL_Slip_V0.ESC)
                {
                    rxEscaped = true;
                }
                else
                {
                    rxFrame.Add(b);
                }
            }
            return 0;
        }

        // frame: [mode][cmd u8][VA u32][length u16][data]
        private void Answer(byte[] frame)
        {
            bool responseOnly = frame[0] == 1;
            List<byte> answer = new List<byte>();
            if (frame.Length < 8 || (frame[1] != UT_Service_32Bit.CMD_READ && frame[1] != UT_Service_32Bit.CMD_WRITE)
                || (frame[1] == UT_Service_32Bit.CMD_WRITE && frame.Length != 8 + BinaryPrimitives.ReadUInt16LittleEndian(frame.AsSpan(6))))
            {
                if (responseOnly)
                {
                    return;
                }
                answer.Add(UT_DLL_Slip_V0.NAK);
            }
            else
            {
                if (!responseOnly)
                {
                    answer.Add(UT_DLL_Slip_V0.ACK);
                }
                uint va = BinaryPrimitives.ReadUInt32LittleEndian(frame.AsSpan(2));
                int length = BinaryPrimitives.ReadUInt16LittleEndian(frame.AsSpan(6));
                byte[]? data = null;
                bool ok = frame[1] == UT_Service_32Bit.CMD_READ ? (data = Read(va, length)) != null : Write(va, frame[8..]);
                answer.Add((byte)(frame[1] | UT_Service_32Bit.CMD_RESPONSE));
                answer.Add(ok ? UT_Service_32Bit.RESULT_OK : (byte)1);
                answer.AddRange(frame.AsSpan(2, 6).ToArray());
                answer.AddRange(data ?? Array.Empty<byte>());
            }
            Notify(answer);
        }

        private void Notify(List<byte> answer)
        {
            List<byte> slip = new List<byte> { UT_DLL_Slip_V0.END };
            foreach (byte b in answer)
            {
                if (b == UT_DLL_Slip_V0.END || b == UT_DLL_Slip_V0.ESC)
                {
                    slip.Add(UT_DLL_Slip_V0.ESC);
                    slip.Add(b == UT_DLL_Slip_V0.END ? UT_DLL_Slip_V0.ESC_END : UT_DLL_Slip_V0.ESC_ESC);
                }
                else
                {
                    slip.Add(b);
                }
            }
            slip.Add(UT_DLL_Slip_V0.END);
            for (int offset = 0; offset < slip.Count; offset += mtu - 3)
            {
                notifyCharacteristic?.Notify(slip.Skip(offset).Take(mtu - 3).ToArray());
            }
        }

        private class Characteristic : ICharacteristic
        {
            private readonly Func<byte[], int>? onWrite;
            private bool updating;

            public Characteristic(Func<byte[], int>? _onWrite)
            {
                onWrite = _onWrite;
            }

            public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

            public byte[] Value { get; private set; } = Array.Empty<byte>();

            public Task<int> WriteAsync(byte[] data)
            {
                return Task.FromResult(onWrite == null ? 1 : onWrite(data));
            }

            public Task StartUpdatesAsync()
            {
                updating = true;
                return Task.CompletedTask;
            }

            public Task StopUpdatesAsync()
            {
                updating = false;
                return Task.CompletedTask;
            }

            public void Notify(byte[] value)
            {
                Value = value;
                if (updating)
                {
                    ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs() { Characteristic = this });
                }
            }
        }

        #endregion

        #region Default image

        private void LoadDefaultImage()
        {
            int[] lutIdx = new[] { LUT_Enum.IDX_SYS_CFG_MODBUS_PORT_1, LUT_Enum.IDX_SYS_CFG_TELEMETRY, LUT_Enum.IDX_SYS_CFG_TIMEZONE }
                .Select(i => (int)i)
                .Concat(Enumerable.Range((int)LUT_Enum.CFG_IDX_CH_CFG, 8))
                .Concat(Enumerable.Range((int)LUT_Enum.CFG_IDX_MODBUS_1_BUS_ADD, 8))
                .Concat(Enumerable.Range((int)LUT_Enum.CFG_IDX_SDI12_1_SDI_ADDRESS, 8)).ToArray();
            foreach (int i in lutIdx)
            {
                Lut[i] = CFG_VA_BASE + (uint)i * 0x100;
            }

            Put(0x3000_0000, new U_DeviceVersionBlock() { ApplicationName = "OBREREN_LOGGER", ApplicationVerStr = "V1.30.0", DateTime = "2026-11-02 10:00:00", CommitID = "4f2a9c1e7b", CompilerVer = "GCC 12.2" });
            Put(0x4010_8000, new U_VA_LUT() { lut = Lut });
            Put(0x4010_6800, new U_StationInfo() { Magic = unchecked((int)U_StationInfo.STATION_INFO_MAGIC), Model = U_StationInfo.MODEL_SWITCH, MeasurementChCnt = 8, HardwareVer = U_HardwareVer.HW_REV_SWITCH_MK_II_V1_0, ModbusChCnt = 2, SDI12ChCnt = 2 });
            Put(0x4002_0000, new U_SerialNumber() { SerialNumber = 2024001 });
            Put(0x4010_1000, new U_Modem_ID() { Manufacturer = "Quectel", Model_id = "BG96", Revision = "BG96MAR02", IMEI = "356938035643809", Type = U_Modem_ID.MODEM_CELLULAR, ICCID = "89610185002345678901" });
            Put(0x4010_6000, new U_StationStatus() { upTime = 86400, vRef = 2500, cpuTemperature = 24, R_BatteryPresent = 1, R_BatteryVoltage = 3650, VS_Present = 1, VS_Voltage = 12100, reportedVoltage = 3650 });
            Put(0x4010_4000, new U_ModemStatus() { Signal_strength = 18, ModemStatus = U_ModemStatus.MODEM_STATUS_POWERED_DOWN, LastTelemResult = U_ModemStatus.MODEM_TELEMETRY_RES_TX_OK_RX_OK, BytesTx = 512, BytesRx = 64 });
            Put(0x4010_0000, new U_FaultStatus() { Current = 0 });
            Put(stationCmdVA, new StationCmd());
            Put(0x4010_3000, new U_SetClock());
            Put(0x4010_7000, new U_DownloadCmd());

            Put(Lut[(int)LUT_Enum.IDX_SYS_CFG_MODBUS_PORT_1], new ModbusPortConfig() { BaudRate = 9600, Parity = ModbusPortConfig.ParityTypeEnum.MODBUS_PARITY_EVEN });
            Put(Lut[(int)LUT_Enum.IDX_SYS_CFG_TELEMETRY], new U_Telemetry_Cfg() { TxStartTime = 3600, TxInterval = 21600, TxWindow = 600, TxRetryPeriod = 900 });
            Put(Lut[(int)LUT_Enum.IDX_SYS_CFG_TIMEZONE], new U_TimezoneConfig() { TimezoneDesc = "UTC", UseUTC = 1 });
            for (int ch = 0; ch < 8; ch++)
            {
                Put(Lut[(int)LUT_Enum.CFG_IDX_CH_CFG + ch], new Channel_Cfg() { Gain = 1.0f, MeasurementInterval = 3600 });
                Put(Lut[(int)LUT_Enum.CFG_IDX_MODBUS_1_BUS_ADD + ch], new ModbusConfig() { Timeout = 1000, RetryCount = 3 });
                Put(Lut[(int)LUT_Enum.CFG_IDX_SDI12_1_SDI_ADDRESS + ch], new SDI12Config());
            }
            Put(Lut[(int)LUT_Enum.CFG_IDX_CH_CFG + 0], new Channel_Cfg() { Type = 7, Label = "Battery", MeasurementInterval = 3600, Gain = 1.0f, Scale = 3 });
            Put(Lut[(int)LUT_Enum.CFG_IDX_CH_CFG + 1], new Channel_Cfg() { Type = 1, Label = "Level", StartTime = 1800, MeasurementInterval = 900, WarmupPeriod = 2, Gain = 1.0f, Scale = 2 });
            Put(Lut[(int)LUT_Enum.CFG_IDX_CH_CFG + 2], new Channel_Cfg() { Type = 2, Label = "Soil", MeasurementInterval = 1800, Gain = 1.0f });
            Put(Lut[(int)LUT_Enum.CFG_IDX_MODBUS_1_BUS_ADD + 1], new ModbusConfig() { BusAddress = 1, RegNumber = 100, ValueType = ModbusConfig.RegTypeEnum.REG_TYPE_32_BIT_SIGNED, Timeout = 1000, RetryCount = 3 });
            Put(Lut[(int)LUT_Enum.CFG_IDX_SDI12_1_SDI_ADDRESS + 2], new SDI12Config() { Addr = 0, MeasurementIdx = 0, MeasurementCommand = 1 });
            SensorReadings[0] = 3650;
            SensorReadings[1] = 1234;

            List<U_DataLogRecord> records = new List<U_DataLogRecord>();
            uint start = (uint)new DateTimeOffset(LogStart).ToUnixTimeSeconds();
            for (int i = 0; i < 48; i++)
            {
                bool isFloat = i % 2 == 1;
                records.Add(new U_DataLogRecord()
                {
                    Type = (byte)(isFloat ? U_DataLogRecord.LogRecordTypeEnum.LOG_TYPE_MEASURE_FLOAT : U_DataLogRecord.LogRecordTypeEnum.LOG_TYPE_MEASURE_INTEGER),
                    Channel = (byte)(isFloat ? 1 : 0),
                    Value1 = isFloat ? BitConverter.SingleToInt32Bits(12.5f + i) : 3650 - i,
                    UnixTimeStamp = start + (uint)i * 3600
                });
            }
            SetDataLog(records);
        }

        #endregion
    }
}
