using DiagProtocol;
using System.ComponentModel;

namespace WelvoRix.UI_Bindings {
    // Adapts a device block to the value a view binds to (PropertyString, PropertyInt32, PropertyTimespan or
    // PropertyBool), and tells the view when the block changes.
    public class BindingUIProperty : INotifyPropertyChanged {
        protected I_Serialable bindingSource;

        public event PropertyChangedEventHandler? PropertyChanged;

        public BindingUIProperty(I_Serialable source) {
            bindingSource = source;
            bindingSource.PropertyChanged += (object? o, PropertyChangedEventArgs e) => {
                NotifyPropertyChanged("");
            };
        }

        public virtual string PropertyString {
            get { return ""; }
            set { }
        }

        public virtual int PropertyInt32 {
            get { return 0; }
            set { }
        }

        public virtual TimeSpan PropertyTimespan {
            get { return TimeSpan.Zero; }
            set { }
        }

        public virtual bool PropertyBool {
            get { return false; }
            set { }
        }

        public void NotifyPropertyChanged(string propertyName = "") {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
