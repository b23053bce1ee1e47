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
                    TimeSpan d = new TimeSpan(local.Hours, local.Minutes, local.Seconds);



                    return d;
                }
                return new TimeSpan();
            }
            set
            {
                Channel_Cfg? cfg = bindingSource as Channel_Cfg;
                if (cfg != null)
                {
                    WelvoRix.Misc.TimeUtils.TimeHMS t = new WelvoRix.Misc.TimeUtils.TimeHMS();

                    t.Hours = value.Hours;
                    t.Minutes = value.Minutes;
                    t.Seconds = value.Seconds;

                    WelvoRix.Misc.TimeUtils.TimeHMS dv = WelvoRix.Misc.TimeUtils.LocalTimezoneToDevice(t);

                    cfg.StartTime = TimeUtils.FromTimeHMS(dv);
                }
            }
        }
    }
}
