using System.ComponentModel;

namespace DiagProtocol
{
    // Interface for classes that support notification of property changes and are serialisable
    public interface I_Serialable : INotifyPropertyChanged
    {
        /// <summary>
        /// Hands this object's properties to the serialiser one name at a time.
        /// </summary>
        void Access(I_Serialiser serialiser);

        void NotifyPropertyChanged(string propertyName = "");
    }
}
