namespace DiagProtocol
{
    // Physical link (Bluetooth LE, serial port) that carries the data link frames.
    public interface I_UT_PHY
    {
        bool Open(object openDetail);

        bool IsOpen();

        void Close();

        bool PortClosed();

        string ConnectionSpeed();

        string ComPortName();

        /// <summary>
        /// Called before every request is sent, so bytes left from an earlier exchange are not read
        /// as its answer.
        /// </summary>
        void Flush();

        bool Recv(byte[] rxBuffer, int length);

        bool Send(byte[] txBuffer, int length);

        // Returns false at once when fewer than length bytes are queued.
        Task<bool> RecvAsync(byte[] rxBuffer, int length);

        Task<bool> SendAsync(byte[] txBuffer, int length);
    }
}
