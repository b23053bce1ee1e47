namespace DiagProtocol
{
    // SLIP data link (RFC 1055). A request frame is END [mode][service bytes] END, with END and ESC in the data escaped.
    // V0 (mode 0): the device answers [ACK][service response], or NAK when it could not decode the request.
    public class UT_DLL_Slip_V0
    {
        public const byte END = 0xC0;
        public const byte ESC = 0xDB;
        public const byte ESC_END = 0xDC;
        public const byte ESC_ESC = 0xDD;
        public const byte ACK = 0x06;
        public const byte NAK = 0x15;

        public virtual byte Mode
        {
            get
            {
                return 0;
            }
        }

        public byte[] Encode(byte[] serviceData)
        {
            // The leading END closes any noise the receiver holds, so the frame starts clean.
            List<byte> frame = new List<byte> { END };
            // The mode byte is escaped like the data because it belongs to the payload, not the
            // framing.
            Escape(frame, Mode);
            foreach (byte b in serviceData)
            {
                Escape(frame, b);
            }
            frame.Add(END);
            return frame.ToArray();
        }

        /// <summary>
        /// Only END and ESC grow to two bytes, so a frame is at most twice the data plus two.
        /// </summary>
        private static void Escape(List<byte> frame, byte b)
        {
            if (b == END)
            {
                frame.Add(ESC);
                frame.Add(ESC_END);
            }
            else if (b == ESC)
            {
                frame.Add(ESC);
                frame.Add(ESC_ESC);
            }
            else
            {
                frame.Add(b);
            }
        }

        // Reads one frame from the link: skips to END, un-escapes up to the closing END. Empty frames are skipped.
        // Returns null when the link has nothing more before the timeout.
        public async Task<byte[]?> ReceiveFrame(I_UT_PHY phy, int timeout_ms)
        {
            DateTime deadline = DateTime.Now.AddMilliseconds(timeout_ms);
            List<byte> body = new List<byte>();
            byte[] rx = new byte[1];
            bool inFrame = false;
            bool escaped = false;
            while (DateTime.Now < deadline)
            {
                // Nothing is queued yet, so poll again every 2 ms until the deadline.
                if (!await phy.RecvAsync(rx, 1))
                {
                    await Task.Delay(2);
                    continue;
                }
                byte b = rx[0];
                if (b == END)
                {
                    // An END with an empty body marks a start or follows another END, so it opens
                    // the frame rather than closing it.
                    if (inFrame && body.Count > 0)
                    {
                        return body.ToArray();
                    }
                    inFrame = true;
                }
                else if (inFrame)
                {
                    if (escaped)
                    {
                        // An ESC before any byte other than ESC_END or ESC_ESC keeps that byte
                        // unchanged.
                        body.Add(b == ESC_END ? END : b == ESC_ESC ? ESC : b);
                        escaped = false;
                    }
                    else if (b == ESC)
                    {
                        escaped = true;
                    }
                    else
                    {
                        body.Add(b);
                    }
                }
            }
            return null;
        }

        // The service response carried by a received frame, or null when the device refused the request.
        public virtual byte[]? Decode(byte[] frame)
        {
            // ReceiveFrame never returns an empty frame, so frame[0] exists for its output. A NAK
            // or any other first byte gives null.
            if (frame[0] != ACK)
            {
                return null;
            }
            return frame[1..];
        }
    }

    // V1 (mode 1): response only, the device answers [service response] with no ACK status.
    public class UT_DLL_Slip_V1 : UT_DLL_Slip_V0
    {
        public override byte Mode
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// V1 has no status byte, so a refused or garbled answer only shows up in the service
        /// check.
        /// </summary>
        public override byte[]? Decode(byte[] frame)
        {
            return frame;
        }
    }
}
