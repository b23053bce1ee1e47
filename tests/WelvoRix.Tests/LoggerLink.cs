using ObrerenLogger;
using WelvoRix;
using static WelvoRix.UHostComms.UHostComms_EventArgs;

// The app and its comms loop are one per process, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace WelvoRix.Tests
{
    // Connects the app to a logger stand-in as ConnectionPage does, and waits for the sync to reach 100 %.
    public static class LoggerLink
    {
        public static LoggerStandIn Current;
        private static LoggerStandIn[] advertised = Array.Empty<LoggerStandIn>();
        public static List<UHostComms.UHostComms_EventArgs> Events = new List<UHostComms.UHostComms_EventArgs>();
        /// <summary>
        /// Guards the one-time permission request, handler hookup and ProcessConnection loop.
        /// </summary>
        private static bool started;

        public static async Task<LoggerStandIn> Connect(params LoggerStandIn[] loggers)
        {
            foreach (LoggerStandIn logger in advertised)
            {
                logger.SwitchOff();
            }
            lock (Events)
            {
                Events.Clear();
            }
            advertised = loggers.Length > 0 ? loggers : new[] { new LoggerStandIn() };
            foreach (LoggerStandIn logger in advertised)
            {
                logger.Advertise();
            }
            if (!started)
            {
                started = true;
                await UHostComms.CheckAndRequestBluetoothPermission();
                UHostComms.CommsEventHandler += (sender, e) =>
                {
                    lock (Events)
                    {
                        Events.Add(e);
                    }
                };
                _ = Task.Run(() => UHostComms.ProcessConnection());
            }
            UHostComms.EnableProcessing();
            // A full sync can take a while, so this waits up to 60 s instead of the default 10.
            await Until(() => Seen(CommsEventType.e_ReadProgress, 100), 60);
            Current = advertised.MaxBy(l => l.Rssi);
            return Current;
        }

        /// <summary>
        /// Progress defaults to 0, so Seen(type) matches only events whose Progress is 0.
        /// </summary>
        public static bool Seen(CommsEventType type, int progress = 0)
        {
            lock (Events)
            {
                return Events.Any(e => e.EventType == type && e.Progress == progress);
            }
        }

        public static async Task Until(Func<bool> condition, int seconds = 10)
        {
            DateTime deadline = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                // Fails the test once the deadline passes; otherwise it polls every 50 ms.
                Xunit.Assert.True(DateTime.Now < deadline, "timed out");
                await Task.Delay(50);
            }
        }
    }
}
