/*
 * Pins down the byte layout that BinarySerialiser and VA_Object give every block. Fields are
 * written in SerialisationField order, whatever order they are declared in. Strings and bools take
 * their FieldSize, and arrays and nested objects are written element by element. Reading back must
 * rebuild the same bytes, notify only changed properties and keep the RemoteSynced and LocalSynced
 * flags right.
 */
using DiagProtocol;
using System.ComponentModel;
using Xunit;

namespace WelvoRix.Tests
{
    // BinarySerialiser and VA_Object, the rules every block read and write rests on.
    public class SerialisationTests
    {
        /// <summary>
        /// A nested object is written as its own fields, here two bytes.
        /// </summary>
        public class Inner : SerialiableObject
        {
            [SerialisationField(0)]
            public short A { get; set; }
        }

        // Declared out of order: the block is in SerialisationField order.
        public class AllTypes : VA_Object
        {
            public override uint VA => 0x1000;
            [SerialisationField(1)] public double D { get; set; }
            [SerialisationField(0)] public byte B { get; set; }
            [SerialisationField(2)] public float F { get; set; }
            [SerialisationField(3)] public int I { get; set; }
            [SerialisationField(4)] public uint U { get; set; }
            [SerialisationField(5)] public short S { get; set; }
            [SerialisationField(6)] public ushort US { get; set; }
            /// <summary>
            /// Strings take exactly 8 bytes: longer text is cut and shorter text is zero-padded.
            /// </summary>
            [FieldSize(8)][SerialisationField(7)] public string Str { get; set; } = "";
            /// <summary>
            /// With FieldSize(4) this bool takes four bytes; the unmarked Flag below takes one.
            /// </summary>
            [FieldSize(4)][SerialisationField(8)] public bool Flag4 { get; set; }
            [SerialisationField(9)] public bool Flag { get; set; }
            [SerialisationField(10)] public double[] DA { get; set; } = new double[2];
            [SerialisationField(11)] public float[] FA { get; set; } = new float[2];
            [SerialisationField(12)] public int[] IA { get; set; } = new int[2];
            [SerialisationField(13)] public uint[] UA { get; set; } = new uint[2];
            [SerialisationField(14)] public short[] SA { get; set; } = new short[2];
            [SerialisationField(15)] public ushort[] USA { get; set; } = new ushort[2];
            [SerialisationField(16)] public byte[] BA { get; set; } = new byte[2];
            [SerialisationField(17)] public Inner[] Objs { get; set; } = { new Inner(), new Inner() };
            /// <summary>
            /// Without SerialisationField it is neither written nor read.
            /// </summary>
            public int NotSerialised { get; set; }
        }

        private static AllTypes Sample()
        {
            return new AllTypes()
            {
                B = 0xAB, D = 1.5, F = -2.25f, I = -7, U = 0xDEADBEEF, S = -300, US = 60000, Str = "ABCDEFGHIJ", Flag4 = true, Flag = true,
                DA = new[] { 0.5, 2.0 }, FA = new[] { 1f, -1f }, IA = new[] { int.MinValue, 3 }, UA = new[] { 1u, uint.MaxValue }, SA = new short[] { -1, 2 },
                USA = new ushort[] { 7, 65535 }, BA = new byte[] { 0xC0, 0xDB }, Objs = new[] { new Inner() { A = 11 }, new Inner() { A = -12 } }
            };
        }

        [Fact]
        public void EveryFieldType_RoundTripsInFieldOrder()
        {
            byte[] block = Sample().Block;

            // Field sizes summed in order give 92 bytes; the arrays count by their current lengths
            // of two.
            Assert.Equal(1 + 8 + 4 + 4 + 4 + 2 + 2 + 8 + 4 + 1 + 16 + 8 + 8 + 8 + 4 + 4 + 2 + 4, block.Length);
            Assert.Equal((uint)block.Length, new AllTypes().BlockSize);
            Assert.Equal(0xAB, block[0]);
            // D follows B directly, at offset 1.
            Assert.Equal(1.5, BitConverter.ToDouble(block, 1));
            // Str ends at 33, so bytes 33 to 36 are Flag4 (1 then three zeros) and byte 37 is
            // Flag.
            Assert.Equal(new byte[] { 1, 0, 0, 0, 1 }, block[33..38]);

            var copy = new AllTypes();
            copy.ProcessReadBuffer(block);
            Assert.Equal(block, copy.Block);
            // The ten-letter string came back cut to its eight-byte field.
            Assert.Equal("ABCDEFGH", copy.Str);
            Assert.Equal(new short[] { 11, -12 }, copy.Objs.Select(o => o.A));
        }

        [Fact]
        public void Strings_AreCutToFieldSizeAndReadBackWithoutNuls()
        {
            var obj = new AllTypes() { Str = "AB" };
            byte[] block = obj.Block;
            // "AB" fills offsets 25 and 26 and zeros pad the rest of the eight bytes.
            Assert.Equal(new byte[] { 0x41, 0x42, 0, 0, 0, 0, 0, 0 }, block[25..33]);

            var copy = new AllTypes() { Str = "old" };
            copy.ProcessReadBuffer(block);
            // Trailing NULs are dropped and the old value is replaced.
            Assert.Equal("AB", copy.Str);
        }

        [Fact]
        public void Bool_IsTrueWhenAnyByteOfItsFieldIsSet()
        {
            byte[] block = new AllTypes().Block;
            // Byte 35 is the third byte of Flag4, and any non-zero byte in the field reads as
            // true.
            block[35] = 1;
            var copy = new AllTypes();
            copy.ProcessReadBuffer(block);
            Assert.True(copy.Flag4);
            Assert.False(copy.Flag);
        }

        [Fact]
        public void Deserialise_NotifiesOnlyChangedFields()
        {
            var obj = new AllTypes();
            obj.ProcessReadBuffer(Sample().Block);
            var changed = new List<string>();
            obj.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            var edited = Sample();
            edited.I = 42;
            edited.IA = new[] { 9, 9 };

            var bs = new BinarySerialiser();
            bs.Deserialise(obj, edited.Block);

            Assert.Equal(new[] { "I", "IA" }, changed);
            Assert.True(bs.valueChanged);
            changed.Clear();
            bs.Deserialise(obj, edited.Block);
            Assert.Empty(changed);
            // valueChanged is reset on each call, so the same block read twice reports no change.
            Assert.False(bs.valueChanged);
        }

        [Fact]
        public void SyncFlags_FollowReadsAndLocalEdits()
        {
            var obj = new AllTypes();
            var notified = new List<string>();
            obj.PropertyChanged += (sender, e) => notified.Add(e.PropertyName);
            Assert.False(obj.RemoteSynced);
            Assert.True(obj.LocalSynced);

            obj.ProcessReadBuffer(Sample().Block);
            Assert.True(obj.RemoteSynced);
            Assert.True(obj.LocalSynced);
            // A read notifies with an empty property name, INotifyPropertyChanged's signal that
            // all properties may have changed.
            Assert.Contains("", notified);

            obj.U = 5;
            // Setting a serialised property clears LocalSynced until it is set again.
            Assert.False(obj.LocalSynced);
            obj.LocalSynced = true;
            Assert.True(obj.LocalSynced);

            obj.ClearRemoteSynced();
            Assert.False(obj.RemoteSynced);
        }
    }
}
