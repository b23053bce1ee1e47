/*
 * Callers that await ReadDataAsync or WriteDataAsync get an already completed false, and no link
 * is touched.
 */
namespace DiagProtocol
{
    // The protocol before any physical link exists: never open, every call fails.
    public class UT_Default : I_UT_Protocol
    {
        public bool IsOpen()
        {
            return false;
        }

        public void Close()
        {
        }

        public int ReadAttempt
        {
            get
            {
                // Stays 0 because no request is ever sent.
                return 0;
            }
        }

        public Task<bool> ReadDataAsync(int attempts, uint VA, uint size, byte[] rxBuffer, int offset)
        {
            return Task.FromResult(false);
        }

        public Task<bool> WriteDataAsync(int attempts, uint VA, uint size, byte[] txBuffer, int offset)
        {
            return Task.FromResult(false);
        }
    }
}
