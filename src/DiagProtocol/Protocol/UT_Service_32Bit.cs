/*
 * Builds the request bytes that UT_Protocol_Basic frames, and checks the responses that come back.
 * A read request is the 7 byte header alone, and a write request adds size bytes from txBuffer
 * after it. A response passes only when it echoes the command with 0x80 set, a zero result, the
 * same VA and the same length, and, for a read, carries exactly the requested data.
 */
using System.Buffers.Binary;

namespace DiagProtocol
{
    // 32 bit VA service, little-endian:
    //   request  [cmd u8][VA u32][length u16][data (write only)]
    //   response [cmd | 0x80][result u8][VA u32][length u16][data (read only)]
    public class UT_Service_32Bit
    {
        public const byte CMD_READ = 0x01;
        public const byte CMD_WRITE = 0x02;
        public const byte CMD_RESPONSE = 0x80;
        public const byte RESULT_OK = 0;
        public const int REQUEST_HEADER_SIZE = 7;
        public const int RESPONSE_HEADER_SIZE = 8;

        public byte[] ReadRequest(uint VA, uint size)
        {
            byte[] req = new byte[REQUEST_HEADER_SIZE];
            WriteHeader(req, CMD_READ, VA, size);
            return req;
        }

        public byte[] WriteRequest(uint VA, uint size, byte[] txBuffer, int offset)
        {
            // Example: a 4 byte write gives an 11 byte request whose data starts at index 7.
            byte[] req = new byte[REQUEST_HEADER_SIZE + size];
            WriteHeader(req, CMD_WRITE, VA, size);
            Array.Copy(txBuffer, offset, req, REQUEST_HEADER_SIZE, size);
            return req;
        }

        // Checks the response to a request (command, result, echoed VA and length) and copies the read data.
        public bool ProcessResponse(byte[] resp, byte cmd, uint VA, uint size, byte[] rxBuffer, int offset)
        {
            if (resp.Length < RESPONSE_HEADER_SIZE || resp[0] != (cmd | CMD_RESPONSE) || resp[1] != RESULT_OK)
            {
                return false;
            }
            if (BinaryPrimitives.ReadUInt32LittleEndian(resp.AsSpan(2)) != VA
                || BinaryPrimitives.ReadUInt16LittleEndian(resp.AsSpan(6)) != size)
            {
                return false;
            }
            if (cmd == CMD_READ)
            {
                // Example: a 16 byte read (cmd 0x01) needs resp[0] 0x81 and a response of exactly
                // 24 bytes.
                if (resp.Length != RESPONSE_HEADER_SIZE + size)
                {
                    return false;
                }
                // A write response carries no data, so for writes the header checks alone decide
                // the result.
                Array.Copy(resp, RESPONSE_HEADER_SIZE, rxBuffer, offset, size);
            }
            return true;
        }

        private static void WriteHeader(byte[] req, byte cmd, uint VA, uint size)
        {
            req[0] = cmd;
            BinaryPrimitives.WriteUInt32LittleEndian(req.AsSpan(1), VA);
            BinaryPrimitives.WriteUInt16LittleEndian(req.AsSpan(5), (ushort)size);
        }
    }
}
