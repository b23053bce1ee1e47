using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace DiagProtocol
{
    // Base of every serialisable message: hands each [SerialisationField] property to the serialiser in field order
    // and raises property change notifications for the UI.
    public abstract class SerialiableObject : I_Serialable
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        public void Access(I_Serialiser serialiser)
        {
            // Only public instance properties carrying SerialisationField are processed, in Order
            // rather than declaration order. Equal Order values keep the order GetProperties
            // returned, because OrderBy is stable.
            var fields = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(p => (prop: p, field: p.GetCustomAttribute<SerialisationFieldAttribute>()))
                .Where(f => f.field != null)
                .OrderBy(f => f.field.Order);
            foreach (var f in fields)
            {
                // The serialiser receives the object and the property name, not the value, so it
                // can read or write the property itself.
                serialiser.Process(this, f.prop.Name);
            }
        }

        public void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
