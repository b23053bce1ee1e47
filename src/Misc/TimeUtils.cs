/*
 * Converts times of day between seconds and hours, minutes and seconds. Shifts them between the
 * device's UTC and the phone's local zone using the current UTC offset, wrapping around midnight.
 */
namespace WelvoRix.Misc
{
    // Times of day in seconds since midnight. The device keeps them in UTC; the app shows them in the phone's timezone.
    public static class TimeUtils
    {
        private const int SECONDS_PER_DAY = 24 * 60 * 60;

        public class TimeHMS
        {
            public int Hours;
            public int Minutes;
            public int Seconds;
        }

        public static TimeHMS ToTimeHMS(int secondsOfDay)
        {
            // Expects 0 to 86399 seconds; for example, 3725 gives 1 h 2 m 5 s.
            return new TimeHMS { Hours = secondsOfDay / 3600, Minutes = (secondsOfDay % 3600) / 60, Seconds = secondsOfDay % 60 };
        }

        public static int FromTimeHMS(TimeHMS time)
        {
            return time.Hours * 3600 + time.Minutes * 60 + time.Seconds;
        }

        public static TimeHMS DeviceToLocalTimezone(TimeHMS deviceTime)
        {
            return Shift(deviceTime, LocalOffsetSeconds());
        }

        public static TimeHMS LocalTimezoneToDevice(TimeHMS localTime)
        {
            return Shift(localTime, -LocalOffsetSeconds());
        }

        private static int LocalOffsetSeconds()
        {
            // Uses the offset in effect now, so a daylight-saving change alters the result for the
            // same stored time.
            return (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalSeconds;
        }

        private static TimeHMS Shift(TimeHMS time, int seconds)
        {
            // The C# remainder keeps the sign of the sum, so a negative result is wrapped by
            // adding one day; for example, 3600 shifted by -7200 gives -3600, then 82800
            // (23:00:00).
            int shifted = (FromTimeHMS(time) + seconds) % SECONDS_PER_DAY;
            return ToTimeHMS(shifted < 0 ? shifted + SECONDS_PER_DAY : shifted);
        }
    }
}
