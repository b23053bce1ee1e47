/*
 * Exposes a channel configuration's StartTime as a TimeSpan for the UI, converting between device
 * time and local time in both directions. The getter unpacks StartTime into hours, minutes and
 * seconds and shifts them to the local zone. The setter does the reverse: it shifts the local
 * value to device time and packs it back into StartTime.
 */
using WelvoRix.Messages;
using WelvoRix.Misc;
using System;

namespace WelvoRix.UI_Bindings
{
    class ChannelStartTime_Binding : BindingUIProperty
    {
        public ChannelStartTime_Binding(Channel_Cfg cfg) : base(cfg) { }
        public override TimeSpan PropertyTimespan
        {
            get
            {
                Channel_Cfg? cfg = bindingSource as Channel_Cfg;
                if(cfg!= null)
                {                    

                    TimeUtils.TimeHMS local = TimeUtils.DeviceToLocalTimezone(TimeUtils.ToTimeHMS(cfg.StartTime));
                    return new TimeSpan(local.Hours, local.Minutes, local.Seconds);
                }
                // A source that is not a Channel_Cfg reads as a zero TimeSpan.
                return new TimeSpan();
            }
            set
            {
                Channel_Cfg? cfg = bindingSource as Channel_Cfg;
                if (cfg != null)
                {
                    TimeUtils.TimeHMS t = new TimeUtils.TimeHMS();

                    // Only the hour, minute and second parts are copied, so any days or fractions
                    // of a second in the value are dropped.
                    t.Hours = value.Hours;
                    t.Minutes = value.Minutes;
                    t.Seconds = value.Seconds;

                    // The reverse of the getter's shift, so reading the value back gives the same
                    // local time.
                    TimeUtils.TimeHMS dv = TimeUtils.LocalTimezoneToDevice(t);

                    cfg.StartTime = TimeUtils.FromTimeHMS(dv);
                }
            }
        }
    }
}
