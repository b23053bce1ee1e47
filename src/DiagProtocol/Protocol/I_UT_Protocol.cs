namespace DiagProtocol
{
    // Reads and writes blocks of the device's virtual address (VA) space.
    public interface I_UT_Protocol
    {
        bool IsOpen();

        void Close();

        // Number of read requests sent.
        int ReadAttempt { get; }

        // attempts: extra attempts after a failed exchange.
        Task<bool> ReadDataAsync(int attempts, uint VA, uint size, byte[] rxBuffer, int offset);

        /// <summary>
        /// Uses the same attempt rule as reads. txBuffer from offset holds the size bytes to write.
        /// </summary>
        Task<bool> WriteDataAsync(int attempts, uint VA, uint size, byte[] txBuffer, int offset);
    }
}
