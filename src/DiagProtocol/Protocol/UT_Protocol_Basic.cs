/*
 * Callers set three public parts: the physical link in phy, the SLIP data link in dll and the 32
 * bit service. Each read or write builds the service request, frames it once, and then repeats
 * send and receive until the service accepts a response or the attempts run out.
 */
namespace DiagProtocol
{
    // Request/response protocol: a service request framed by the data link and sent over the physical link;
    // the answer is awaited up to a timeout and checked.
    public class UT_Protocol_Basic : I_UT_Protocol
    {
        private const int RESPONSE_TIMEOUT_MS = 2000;

        public I_UT_PHY phy;
        public UT_DLL_Slip_V0 dll;
        public UT_Service_32Bit service;

        public int ReadAttempt { get; private set; }

        public bool IsOpen()
        {
            return phy.IsOpen();
        }

        public void Close()
        {
            phy.Close();
        }

        public Task<bool> ReadDataAsync(int attempts, uint VA, uint size, byte[] rxBuffer, int offset)
        {
            // Counted once per call, not per try, so a read with attempts 2 adds one here even
            // when three frames go out.
            ReadAttempt++;
            return Exchange(attempts, service.ReadRequest(VA, size), UT_Service_32Bit.CMD_READ, VA, size, rxBuffer, offset);
        }

        public Task<bool> WriteDataAsync(int attempts, uint VA, uint size, byte[] txBuffer, int offset)
        {
            return Exchange(attempts, service.WriteRequest(VA, size, txBuffer, offset), UT_Service_32Bit.CMD_WRITE, VA, size, txBuffer, offset);
        }

        private async Task<bool> Exchange(int attempts, byte[] request, byte cmd, uint VA, uint size, byte[] buffer, int offset)
        {
            byte[] frame = dll.Encode(request);
            // attempts counts extra tries: 0 gives one exchange and 2 gives up to three.
            for (int attempt = 0; attempt <= attempts; attempt++)
            {
                // The link is flushed before each send so that bytes left over from an earlier
                // exchange are not read as this answer.
                phy.Flush();
                if (!await phy.SendAsync(frame, frame.Length))
                {
                    continue;
                }
                byte[]? rxFrame = await dll.ReceiveFrame(phy, RESPONSE_TIMEOUT_MS);
                // A timed-out receive (null frame) or a V0 frame without ACK gives null, and the
                // loop moves on to the next attempt.
                byte[]? resp = rxFrame == null ? null : dll.Decode(rxFrame);
                if (resp != null && service.ProcessResponse(resp, cmd, VA, size, buffer, offset))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
