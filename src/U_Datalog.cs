using DiagProtocol;
using WelvoRix.Messages;
using WelvoRix.Misc;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelvoRix
{
    /// <summary>
    /// Downloads the device's data log: the records between two times, or the last N.  The comms loop reads the next
    /// batch of records each turn (ReadFromLog) and reports progress through DataLogEventHandler.
    /// </summary>
    public static class U_Datalog
    {
        /// <summary>
        /// Record i of the log is read at LOG_VA_BASE + i * recordSize.
        /// </summary>
        public const uint LOG_VA_BASE = 0x8000_0000;
        /// <summary>
        /// Bytes asked for per read. A batch is as many whole records as fit, e.g. 16 records of 16
        /// bytes.
        /// </summary>
        private const uint MAX_READ_SIZE = 256;
        private const int LOG_SEARCH_READS = 20;

        public static List<U_DisplayableDataLogRecord> eventList = new List<U_DisplayableDataLogRecord>();

        public static event EventHandler<U_Datalog_EventArgs> DataLogEventHandler;

        public class U_Datalog_EventArgs : EventArgs
        {
            public enum DataLogEventType
            {
                e_Update,
                e_Complete
            };
            public DataLogEventType EventType { get; set; }
            public double Progress { get; set; }
        }

        private static bool downloadRunning;
        private static int readFromLast;
        private static uint startIdx;
        private static uint nextIdx;
        private static uint endIdx;
        private static readonly uint recordSize = new U_DataLogRecord().BlockSize;

        /// <summary>
        /// Stops any download and clears the records read.
        /// </summary>
        public static void Reset()
        {
            // The flags change under the same lock as the list, so a batch about to be added sees
            // a cancel made meanwhile.
            lock (eventList)
            {
                downloadRunning = false;
                readFromLast = 0;
                eventList.Clear();
            }
        }

        /// <summary>
        /// Finds the records between two times (phone local time) in the log and starts reading them.
        /// </summary>
        public static async Task StartReadFromLogFromTo(DateTime from, DateTime to)
        {
            Reset();
            await UHostComms.CommsLock("LOG");
            try
            {
                // A DateTime of Local or Unspecified kind is taken with the phone's offset and
                // turned into UTC seconds.
                var first = await LogSearch(new DateTimeOffset(from).ToUnixTimeSeconds());
                var last = await LogSearch(new DateTimeOffset(to).ToUnixTimeSeconds());
                if (first != null && last != null)
                {
                    // The end is exclusive: with indexes 10 and 25, records 10 to 24 are read. If
                    // either search fails, no download starts and no event is raised.
                    StartRange(first.Value.index, last.Value.index);
                }
            }
            finally
            {
                UHostComms.CommsUnlock("LOG");
            }
        }

        /// <summary>
        /// Starts reading the last 'count' records; the comms loop asks the device how many there are.
        /// </summary>
        public static void StartSetupReadFromLast(int count)
        {
            Reset();
            readFromLast = count;
        }

        /// <summary>
        /// Called by the comms loop every turn: reads the next batch of records of a running download.
        /// </summary>
        public static async Task ReadFromLog()
        {
            // With nothing to do, this returns without taking the comms lock.
            if (!downloadRunning && readFromLast == 0)
            {
                return;
            }
            bool complete = false;
            double progress = 0;
            await UHostComms.CommsLock("LOG");
            try
            {
                if (readFromLast > 0)
                {
                    var all = await LogSearch(0);
                    lock (eventList)
                    {
                        // Not when the download was cancelled meanwhile.
                        if (all != null && readFromLast > 0)
                        {
                            // With 48 records and the last 10 asked for, records 38 to 47 are
                            // read. Asking for more than there are starts at 0.
                            StartRange((uint)Math.Max(0, all.Value.count - readFromLast), (uint)all.Value.count);
                            readFromLast = 0;
                        }
                    }
                    // This turn only sets the range. A failed search leaves readFromLast set, so
                    // the search is tried again next turn.
                    return;
                }
                if (nextIdx < endIdx)
                {
                    uint count = Math.Min(endIdx - nextIdx, MAX_READ_SIZE / recordSize);
                    byte[] buffer = new byte[count * recordSize];
                    if (!await UHostComms.ReadData(LOG_VA_BASE + nextIdx * recordSize, buffer, (uint)buffer.Length))
                    {
                        // nextIdx is unchanged, so the same batch is asked for again next turn.
                        return;
                    }
                    List<U_DisplayableDataLogRecord> records = new List<U_DisplayableDataLogRecord>();
                    for (uint i = 0; i < count; i++)
                    {
                        U_DataLogRecord record = new U_DataLogRecord() { VA_Base = LOG_VA_BASE, recordOffset = nextIdx + i };
                        new BinarySerialiser().Deserialise(record, buffer, (int)(i * recordSize));
                        // Skipped records still count towards nextIdx and progress.
                        if (record.IsValid && !record.IsCorrupted)
                        {
                            records.Add(new U_DisplayableDataLogRecord(record));
                        }
                    }
                    lock (eventList)
                    {
                        if (!downloadRunning)
                        {
                            return;
                        }
                        eventList.AddRange(records);
                    }
                    nextIdx += count;
                    // This is reached only when the range is not empty, so it never divides by
                    // zero. Start 38, end 48 and next 46 give 0.8.
                    progress = (double)(nextIdx - startIdx) / (endIdx - startIdx);
                    DataLogEventHandler?.Invoke(null, new U_Datalog_EventArgs() { EventType = U_Datalog_EventArgs.DataLogEventType.e_Update, Progress = progress });
                }
                // An empty range completes on its first turn without any e_Update.
                complete = nextIdx >= endIdx;
                if (complete)
                {
                    downloadRunning = false;
                }
            }
            finally
            {
                UHostComms.CommsUnlock("LOG");
            }
            if (complete)
            {
                // Raised after the comms lock is released.
                DataLogEventHandler?.Invoke(null, new U_Datalog_EventArgs() { EventType = U_Datalog_EventArgs.DataLogEventType.e_Complete, Progress = 1 });
            }
        }

        private static void StartRange(uint first, uint end)
        {
            startIdx = first;
            nextIdx = first;
            endIdx = end;
            downloadRunning = true;
        }

        /// <summary>
        /// CMD_LOG_SEARCH: the index of the first record at or after the time (unix, UTC), and the number of records.
        /// </summary>
        private static async Task<(uint index, int count)?> LogSearch(long unixTime)
        {
            StationCmd cmd = new StationCmd();
            cmd.Cmd = StationCmd.CmdEnum.CMD_LOG_SEARCH;
            cmd.Data[0] = (int)unixTime;
            if (!await UHostComms.WriteMessage(cmd))
            {
                return null;
            }
            for (int i = 0; i < LOG_SEARCH_READS; i++)
            {
                // The device answers by setting Cmd back to CMD_NONE, and Res 0 is success.
                if (await UHostComms.ReadMessage(cmd) && cmd.Cmd == StationCmd.CmdEnum.CMD_NONE)
                {
                    return cmd.Res == 0 ? ((uint)cmd.Data[1], cmd.Data[2]) : null;
                }
            }
            return null;
        }
    }
}
