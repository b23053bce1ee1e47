namespace WelvoRix.Misc
{
    // The device serial number as it is shown.
    public class SerialNumberEncoding
    {
        private uint serialNumber;

        public SerialNumberEncoding(uint _serialNumber)
        {
            serialNumber = _serialNumber;
        }

        public override string ToString()
        {
            return serialNumber.ToString();
        }
    }
}
