/*
 * Shows a fault status block's current fault code as text for the UI. Zero reads as "None", and
 * any other code is looked up in the fault string table.
 */
using WelvoRix.Messages;

namespace WelvoRix.UI_Bindings
{
    class Fault_Binding : BindingUIProperty
    {
        public Fault_Binding(U_FaultStatus cfg) : base(cfg) { }
        public override string PropertyString
        {
            get
            {
                U_FaultStatus? cfg = bindingSource as U_FaultStatus;
                if (cfg != null)
                {
                    if (cfg.Current == 0)
                    {
                        return "None";
                    }
                    else
                    {
                        string? faultString = U_StringTable.GetFaultString(cfg.Current);
                        if (faultString != null)
                        {
                            return faultString;
                        }
                        else
                        {
                            // A nonzero code with no table entry displays as an empty string.
                            return "";
                        }
                    }
                }
                else
                {
                    // "?" marks a binding source that is not a U_FaultStatus.
                    return "?";
                }
            }
        }
    }

}
