/*
 * Declares a byte block that allocates a read buffer, then parses it from an offset.
 */
namespace DiagProtocol
{
    public interface I_Mem_Block
    {
        uint VA { get; }

        byte[] Block { get; }

        uint BlockSize { get; }

        byte[] AllocReadBuffer();

        void ProcessReadBuffer(byte[] readBuffer, int intialOffset = 0);
    }
} // End namespace
