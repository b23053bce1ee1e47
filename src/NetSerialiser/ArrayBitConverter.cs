/*
 * Converts between arrays of unmanaged numbers and raw bytes by reinterpreting memory, with no
 * conversion of single elements. Each typed ToX method wraps the generic ToArray.
 */
using System;
using System.Runtime.InteropServices;

namespace NetSerialiser
{
    // BitConverter for arrays: element bytes in the machine's byte order, as BitConverter does for single values.
    public static class ArrayBitConverter
    {
        public static byte[] GetBytes<T>(T[] src) where T : unmanaged
        {
            // Copies the whole array, so a uint[2] gives 8 bytes.
            return MemoryMarshal.AsBytes(src.AsSpan()).ToArray();
        }

        private static T[] ToArray<T>(byte[] src, int offset, int count) where T : unmanaged
        {
            // Reads count elements starting at offset: ToUInt16(src, 3, 2) takes bytes 3 to 6.
            // AsSpan throws when src holds fewer bytes.
            return MemoryMarshal.Cast<byte, T>(src.AsSpan(offset, count * Marshal.SizeOf<T>())).ToArray();
        }

        public static double[] ToDouble(byte[] src, int offset, int count) { return ToArray<double>(src, offset, count); }
        public static float[] ToSingle(byte[] src, int offset, int count) { return ToArray<float>(src, offset, count); }
        public static int[] ToInt32(byte[] src, int offset, int count) { return ToArray<int>(src, offset, count); }
        public static uint[] ToUInt32(byte[] src, int offset, int count) { return ToArray<uint>(src, offset, count); }
        public static short[] ToInt16(byte[] src, int offset, int count) { return ToArray<short>(src, offset, count); }
        public static ushort[] ToUInt16(byte[] src, int offset, int count) { return ToArray<ushort>(src, offset, count); }
        public static byte[] ToByte(byte[] src, int offset, int count) { return ToArray<byte>(src, offset, count); }
    }
}
