/*
 * Converts objects to and from flat byte blocks, and tracks whether a block matches what was last
 * read back. BinarySerialiser runs one of three passes: length, write or read. Each pass starts by
 * setting the mode and offset and then handing the serialiser to the object's Access method.
 * Process handles one named property per call, using reflection to pick a fixed-width encoding and
 * moving the shared offset on by that field's size. Because mode, offset and buffer live in
 * fields, one instance serves one pass at a time, so nested arrays of serialisable objects get
 * their own instance. VA_Object wraps a serialiser for a single object and compares SHA-256 hashes
 * of received and locally built blocks to report sync state.
 */
using NetSerialiser;
using System;
using System.Buffers.Binary;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

#nullable enable

namespace DiagProtocol
{
    /// <summary>
    /// Base for objects that map onto a block at the address given by VA. One private serialiser is
    /// shared by Block, BlockSize, AllocReadBuffer and ProcessReadBuffer, and each pass overwrites
    /// its mode and offset, so these must not run at the same time on one object.
    /// </summary>
    public abstract class VA_Object : SerialiableObject, I_Mem_Block
    {
        public abstract uint VA
        {
            get;
        }
        /// <summary>
        /// Rebuilds the bytes from the current property values on every read, so each access costs
        /// a length pass and a write pass.
        /// </summary>
        public byte[] Block { get { return bs.Serialise(this); } }
        public virtual uint BlockSize { get { return (uint)bs.GetLength(this); } }
        private BinarySerialiser bs = new BinarySerialiser();
        /// <summary>
        /// Sized by a length pass over the current values; arrays are counted at their present
        /// length, so they must already hold the number of elements expected in the incoming data.
        /// </summary>
        public byte[] AllocReadBuffer() { return new byte[bs.GetLength(this)]; }
        /// <summary>
        /// Reads the properties starting at initialOffset, then hashes the entire buffer from index
        /// 0, not only this object's slice. The object-level notification is raised and the hash
        /// stored only when it differs from the stored one, so the first read always notifies and
        /// feeding identical bytes twice notifies once. Individual properties still notify
        /// themselves during Deserialise when their value changes.
        /// </summary>
        public void ProcessReadBuffer(byte[] readBuffer, int initialOffset = 0)
        {
            bs.Deserialise(this, readBuffer, initialOffset);
            using (SHA256 mySHA = SHA256.Create())
            {
                byte[] hash = mySHA.ComputeHash(readBuffer, 0, readBuffer.Length);
                if (RemoteHash == null || !hash.SequenceEqual(RemoteHash))
                {
                    NotifyPropertyChanged("");
                    RemoteHash = hash;
                }
            }
        }
        /// <summary>
        /// True when the bytes built from the current values hash the same as the stored hash, or
        /// when no hash is stored yet. Round trips are not always byte-exact: a bool byte of 0x02
        /// reads as true and is written back as 0x01, so such a block reports false right after
        /// being read.
        /// </summary>
        public bool LocalSynced
        {
            get
            {
                using (SHA256 mySHA = SHA256.Create())
                {
                    byte[] hash = mySHA.ComputeHash(Block);
                    if (RemoteHash == null)
                        return true;
                    return hash.SequenceEqual(RemoteHash);
                }
            }
            set
            {
                // Setting true records the hash of the current Block as the remote state; setting
                // false does nothing, and ClearRemoteSynced is what forgets the hash.
                if (value)
                {
                    using (SHA256 mySHA = SHA256.Create())
                    {
                        RemoteHash = mySHA.ComputeHash(Block);
                    }
                }
            }
        }
        /// <summary>
        /// Only says whether a hash has been stored, by a read or by LocalSynced = true; it does
        /// not compare contents.
        /// </summary>
        public bool RemoteSynced { get { return RemoteHash != null; } }
        public void ClearRemoteSynced() { RemoteHash = null; }
        /// <summary>
        /// SHA-256 of the last block read or marked synced; null means nothing recorded, which
        /// LocalSynced treats as in sync.
        /// </summary>
        public byte[]? RemoteHash { set; get;}
    }


    public class BinarySerialiser : I_Serialiser
    {
        enum Mode
        {
            GetLength,
            Serialise,
            Deserialise
        }
        private Mode mode;
        /// <summary>
        /// Position in xferArray for the next field during write and read passes, and the running
        /// byte total during the length pass.
        /// </summary>
        private int offset;
        /// <summary>
        /// The buffer being written or read; in a read pass it refers to the caller's array.
        /// </summary>
        private byte[] xferArray;
        /// <summary>
        /// Set by a read pass when at least one property got a new value; reset only at the start
        /// of Deserialise, and OR-ed into the parent when nested arrays are read.
        /// </summary>
        public bool valueChanged { get; set; }

        /// <summary>
        /// Acts as the prototype I_Serialiser you want this instance of BinarySerialiser to handle
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public virtual bool CheckInterface(U_SemVer version)
        {
            // The base serialiser accepts every version, so properties with an interface version
            // attribute are always processed unless a subclass overrides this.
            return true;
        }

        /// <summary>
        /// No length check is done here: src must hold at least initialOffset plus the object's
        /// length, or the reads in Process throw partway through, leaving earlier properties
        /// already updated.
        /// </summary>
        public void Deserialise(I_Serialable theObj, byte[] src, int initialOffset = 0)
        {
            valueChanged = false;
            mode = Mode.Deserialise;
            offset = initialOffset;
            xferArray = src;
            theObj.Access(this);
        }

        public byte[] Serialise(I_Serialable theObj)
        {
            // GetLength has to run before mode is set, because it sets mode itself; the buffer is
            // exactly the length-pass total.
            xferArray = new byte[GetLength(theObj)];
            mode = Mode.Serialise;
            offset = 0;
            theObj.Access(this);
            return xferArray;
        }

        public int GetLength(I_Serialable theObj)
        {
            // Offset starts at zero and each processed property adds its SizeOf, so the final
            // offset is the byte count; properties skipped by the version check add nothing.
            mode = Mode.GetLength;
            offset = 0;
            theObj.Access(this);
            return offset;
        }

        public bool CheckPropertyVersion(I_Serialable theObj, string propName)
        {
            // Only the first interface version attribute on the property decides, and a property
            // without one is always included. The same check runs in all three passes, so lengths,
            // writes and reads skip the same fields.
            var attributes = Attribute.GetCustomAttributes(theObj.GetType().GetProperty(propName));
            foreach (var attribute in attributes)
            {
                if (attribute is InterfaceVerAttribute ver)
                {
                    return CheckInterface(ver.Version);
                }
            }
            return true;
        }

        public int FieldSize(I_Serialable theObj, string propName)
        {
            // Takes the length from the property's FieldSize attribute, the last one if there are
            // several, or 0 when there is none.
            int sz = 0;
            var attributes = Attribute.GetCustomAttributes(theObj.GetType().GetProperty(propName));
            foreach (var attribute in attributes)
            {
                if (attribute is FieldSizeAttribute fieldSize)
                {
                    sz = fieldSize.GetLength();
                }
            }
            return sz;
        }

        /// <summary>
        /// basic data type sizes
        /// </summary>
        /// <param name="theObj"></param>
        /// <param name="propName"></param>
        public int SizeOf(I_Serialable theObj, string propName)
        {
            // Scalar types have fixed widths. A bool takes one byte unless a field size widens it.
            // A string has no default, so without a size attribute it takes 0 bytes. Array sizes
            // come from the array the property currently holds, which must be non-null. Types not
            // matched below give 0.
            int sz = 0;
            if (theObj.GetType().GetProperty(propName).PropertyType == typeof(bool))
            {
                int boundLen = FieldSize(theObj,propName);
                sz = boundLen==0 ? 1: boundLen;
            }
            else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(double))
            {
                sz = 8;
            }
            else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(float))
            {
                sz = 4;
            }
            else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(int))
            {
                sz = 4;
            }
            else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(uint))
            {
                sz = 4;
            }
            else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(short))
            {
                sz = 2;
            }
            else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(ushort))
            {
                sz = 2;
            }
            else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(byte))
            {
                sz = 1;
            }
            else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(string))
            {
                sz = FieldSize(theObj, propName);
            }
            else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(double[]))
            {
                sz = ((double[])theObj.GetType().GetProperty(propName).GetValue(theObj)).Length*sizeof(double);
            }
            else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(float[]))
            {
                sz = ((float[])theObj.GetType().GetProperty(propName).GetValue(theObj)).Length*sizeof(float);
            }
            else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(int[]))
            {
                sz = ((int[])theObj.GetType().GetProperty(propName).GetValue(theObj)).Length*sizeof(int);
            }
            else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(uint[]))
            {
                sz = ((uint[])theObj.GetType().GetProperty(propName).GetValue(theObj)).Length*sizeof(uint);
            }
            else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(short[]))
            {
                sz = ((short[])theObj.GetType().GetProperty(propName).GetValue(theObj)).Length*sizeof(short);
            }
            else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(ushort[]))
            {
                sz = ((ushort[])theObj.GetType().GetProperty(propName).GetValue(theObj)).Length*sizeof(ushort);
            }
            else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(byte[]))
            {
                sz = ((byte[])theObj.GetType().GetProperty(propName).GetValue(theObj)).Length;
            }
            else if (theObj.GetType().GetProperty(propName).PropertyType.IsArray && 
                (theObj.GetType().GetProperty(propName).PropertyType.GetElementType().GetInterfaces().Contains(typeof(I_Serialable))))
            {
                // A separate serialiser is used so that measuring an element does not reset this
                // instance's mode and offset mid-pass.
                BinarySerialiser bs = new BinarySerialiser();
                var arr = (Array)theObj.GetType().GetProperty(propName).GetValue(theObj);
                if (arr.Length > 0)
                {
                    // Every element is assumed to be as long as element 0: three elements of 12
                    // bytes give 36, and an empty array gives 0.
                    I_Serialable fsObj = (I_Serialable)arr.GetValue(0);
                    int objLen = bs.GetLength(fsObj);
                    sz = arr.Length * objLen;
                }
            }
            return sz;
        }

        public void Process(I_Serialable theObj, string propName)
        {
            // When the version check fails the property is skipped in every mode and the offset
            // does not move.
            if (CheckPropertyVersion(theObj, propName))
            {
                if (mode == Mode.GetLength)
                {
                    offset += SizeOf(theObj, propName);
                }
                else if (mode == Mode.Serialise)
                {
                    // Each branch builds the field's bytes in ba, which is then copied into
                    // xferArray at the current offset.
                    byte[]? ba = null;
                    if (theObj.GetType().GetProperty(propName).PropertyType == typeof(double))
                    {
                        // BitConverter writes in the host's byte order, so the block layout
                        // follows the machine's endianness.
                        ba = BitConverter.GetBytes((double)theObj.GetType().GetProperty(propName).GetValue(theObj));
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(float))
                    {
                        ba = BitConverter.GetBytes((float)theObj.GetType().GetProperty(propName).GetValue(theObj));
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(int))
                    {
                        ba = BitConverter.GetBytes((int)theObj.GetType().GetProperty(propName).GetValue(theObj));
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(uint))
                    {
                        ba = BitConverter.GetBytes((uint)theObj.GetType().GetProperty(propName).GetValue(theObj));
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(short))
                    {
                        ba = BitConverter.GetBytes((short)theObj.GetType().GetProperty(propName).GetValue(theObj));
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(ushort))
                    {
                        ba = BitConverter.GetBytes((ushort)theObj.GetType().GetProperty(propName).GetValue(theObj));
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(byte))
                    {
                        ba = new byte[1];
                        ba[0] = (byte)theObj.GetType().GetProperty(propName).GetValue(theObj);
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(string))
                    {
                        // Text is ASCII-encoded, then cut or zero-padded to the field size: "ABC"
                        // in a 16-byte field becomes 3 bytes of text and 13 zeros, and a
                        // 20-character string keeps its first 16. Non-ASCII characters are encoded
                        // as '?'.
                        int boundLen = FieldSize(theObj, propName);
                        byte[] fromString = System.Text.Encoding.ASCII.GetBytes((string)theObj.GetType().GetProperty(propName).GetValue(theObj));
                        ba = new byte[boundLen];
                        Array.Copy(fromString, ba, Math.Min(fromString.Length,ba.Length));
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(bool))
                    {
                        // BitConverter gives a single byte, 1 or 0, placed first in a buffer of
                        // the field's size: true in a 4-byte field becomes 01 00 00 00.
                        byte[] fromBool = BitConverter.GetBytes((bool)theObj.GetType().GetProperty(propName).GetValue(theObj));
                        ba = new byte[SizeOf(theObj,propName)];
                        Array.Copy(fromBool, ba, Math.Min(fromBool.Length,ba.Length));
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(double[]))
                    {
                        ba = ArrayBitConverter.GetBytes((double[])theObj.GetType().GetProperty(propName).GetValue(theObj));
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(float[]))
                    {
                        ba = ArrayBitConverter.GetBytes((float[])theObj.GetType().GetProperty(propName).GetValue(theObj));
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(int[]))
                    {
                        ba = ArrayBitConverter.GetBytes((int[])theObj.GetType().GetProperty(propName).GetValue(theObj));
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(uint[]))
                    {
                        ba = ArrayBitConverter.GetBytes((uint[])theObj.GetType().GetProperty(propName).GetValue(theObj));
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(short[]))
                    {
                        ba = ArrayBitConverter.GetBytes((short[])theObj.GetType().GetProperty(propName).GetValue(theObj));
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(ushort[]))
                    {
                        ba = ArrayBitConverter.GetBytes((ushort[])theObj.GetType().GetProperty(propName).GetValue(theObj));
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(byte[]))
                    {
                        ba = ArrayBitConverter.GetBytes((byte[])theObj.GetType().GetProperty(propName).GetValue(theObj));
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType.IsArray &&
                        (theObj.GetType().GetProperty(propName).PropertyType.GetElementType().GetInterfaces().Contains(typeof(I_Serialable))))
                    {
                        // Each element is written by its own serialiser and the results are laid
                        // end to end in a buffer sized from element 0.
                        BinarySerialiser bs = new BinarySerialiser();
                        ba = new byte[SizeOf(theObj,propName)];
                        var arr = (Array)theObj.GetType().GetProperty(propName).GetValue(theObj);
                        int xferBufferIdx = 0;
                        for (int idx = 0; idx < arr.Length; idx++)
                        {
                            I_Serialable fsObj = (I_Serialable)arr.GetValue(idx);
                            byte[] xfer = bs.Serialise(fsObj);
                            Array.Copy(xfer, 0, ba, xferBufferIdx, xfer.Length);
                            xferBufferIdx += xfer.Length;
                        }
                    }
                    // Moving on by ba.Length keeps the offset in step with what the length pass
                    // counted for the same field.
                    Array.Copy(ba, 0, xferArray, offset, ba.Length);
                    offset += ba.Length;
                }
                else if (mode == Mode.Deserialise)
                {
                    // Each read branch compares the decoded value with the current one and only
                    // sets, notifies and flags valueChanged when they differ, so unchanged fields
                    // raise no events.
                    if (theObj.GetType().GetProperty(propName).PropertyType == typeof(bool))
                    {
                        // Any non-zero byte in the field makes the value true; in a 2-byte field,
                        // 00 01 reads as true.
                        int sz = SizeOf(theObj,propName);
                        bool bVal = false;
                        for (int bytecount = 0; bytecount < sz; bytecount++)
                        {
                            if (xferArray[offset + bytecount] != 0)
                            {
                                bVal = true;
                            }
                        }
                        if (((bool)theObj.GetType().GetProperty(propName).GetValue(theObj))!=bVal)
                        {
                            theObj.GetType().GetProperty(propName).SetValue(theObj, bVal);
                            theObj.NotifyPropertyChanged(propName);
                            valueChanged = true;
                        }   
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(double))
                    {
                        // Reads use the host byte order, matching the writes.
                        double val = BitConverter.ToDouble(xferArray, offset);
                        if ((double)theObj.GetType().GetProperty(propName).GetValue(theObj) != val)
                        {
                            theObj.GetType().GetProperty(propName).SetValue(theObj, val);
                            theObj.NotifyPropertyChanged(propName);
                            valueChanged = true;
                        }
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(float))
                    {
                        float val = BitConverter.ToSingle(xferArray, offset);
                        if ((float)theObj.GetType().GetProperty(propName).GetValue(theObj) != val)
                        {
                            theObj.GetType().GetProperty(propName).SetValue(theObj, val);
                            theObj.NotifyPropertyChanged(propName);
                            valueChanged = true;
                        }
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(int))
                    {
                        int val = BitConverter.ToInt32(xferArray, offset);
                        if ((int)theObj.GetType().GetProperty(propName).GetValue(theObj) != val)
                        {
                            theObj.GetType().GetProperty(propName).SetValue(theObj, val);
                            theObj.NotifyPropertyChanged(propName);
                            valueChanged = true;
                        }
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(uint))
                    {
                        uint val = BitConverter.ToUInt32(xferArray, offset);
                        if ((uint)theObj.GetType().GetProperty(propName).GetValue(theObj) != val)
                        {
                            theObj.GetType().GetProperty(propName).SetValue(theObj, val);
                            theObj.NotifyPropertyChanged(propName);
                            valueChanged = true;
                        }
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(short))
                    {
                        short val = BitConverter.ToInt16(xferArray, offset);
                        if ((short)theObj.GetType().GetProperty(propName).GetValue(theObj) != val)
                        {
                            theObj.GetType().GetProperty(propName).SetValue(theObj, val);
                            theObj.NotifyPropertyChanged(propName);
                            valueChanged = true;
                        }
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(ushort))
                    {
                        ushort val = BitConverter.ToUInt16(xferArray, offset);
                        if ((ushort)theObj.GetType().GetProperty(propName).GetValue(theObj) != val)
                        {
                            theObj.GetType().GetProperty(propName).SetValue(theObj, val);
                            theObj.NotifyPropertyChanged(propName);
                            valueChanged = true;
                        }
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(byte))
                    {
                        byte val = xferArray[offset];
                        if ((byte)theObj.GetType().GetProperty(propName).GetValue(theObj) != val)
                        {
                            theObj.GetType().GetProperty(propName).SetValue(theObj, val);
                            theObj.NotifyPropertyChanged(propName);
                            valueChanged = true;
                        }
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(double[]))
                    {
                        // The element count comes from the current array's length, not from the
                        // data: a 5-element array reads 40 bytes as 5 doubles. The decoded array
                        // replaces the property value only when some element differs.
                        int numBytes = SizeOf(theObj, propName);
                        double[] val = ArrayBitConverter.ToDouble(xferArray, offset, numBytes/sizeof(double));
                        if (!((double[])theObj.GetType().GetProperty(propName).GetValue(theObj)).SequenceEqual(val))
                        {
                            theObj.GetType().GetProperty(propName).SetValue(theObj, val);
                            theObj.NotifyPropertyChanged(propName);
                            valueChanged = true;
                        }
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(float[]))
                    {
                        int numBytes = SizeOf(theObj, propName);
                        float[] val = ArrayBitConverter.ToSingle(xferArray, offset, numBytes / sizeof(float));
                        if (!((float[])theObj.GetType().GetProperty(propName).GetValue(theObj)).SequenceEqual(val))
                        {
                            theObj.GetType().GetProperty(propName).SetValue(theObj, val);
                            theObj.NotifyPropertyChanged(propName);
                            valueChanged = true;
                        }
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(int[]))
                    {
                        int numBytes = SizeOf(theObj, propName);
                        int[] val = ArrayBitConverter.ToInt32(xferArray, offset, numBytes / sizeof(int));
                        if (!((int[])theObj.GetType().GetProperty(propName).GetValue(theObj)).SequenceEqual(val))
                        {
                            theObj.GetType().GetProperty(propName).SetValue(theObj, val);
                            theObj.NotifyPropertyChanged(propName);
                            valueChanged = true;
                        }
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(uint[]))
                    {
                        int numBytes = SizeOf(theObj, propName);
                        uint[] val = ArrayBitConverter.ToUInt32(xferArray, offset, numBytes / sizeof(uint));
                        if (!((uint[])theObj.GetType().GetProperty(propName).GetValue(theObj)).SequenceEqual(val))
                        {
                            theObj.GetType().GetProperty(propName).SetValue(theObj, val);
                            theObj.NotifyPropertyChanged(propName);
                            valueChanged = true;
                        }
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(ushort[]))
                    {
                        int numBytes = SizeOf(theObj, propName);
                        ushort[] val = ArrayBitConverter.ToUInt16(xferArray, offset, numBytes / sizeof(ushort));
                        if (!((ushort[])theObj.GetType().GetProperty(propName).GetValue(theObj)).SequenceEqual(val))
                        {
                            theObj.GetType().GetProperty(propName).SetValue(theObj, val);
                            theObj.NotifyPropertyChanged(propName);
                            valueChanged = true;
                        }
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(short[]))
                    {
                        int numBytes = SizeOf(theObj, propName);
                        short[] val = ArrayBitConverter.ToInt16(xferArray, offset, numBytes / sizeof(short));
                        if (!((short[])theObj.GetType().GetProperty(propName).GetValue(theObj)).SequenceEqual(val))
                        {
                            theObj.GetType().GetProperty(propName).SetValue(theObj, val);
                            theObj.NotifyPropertyChanged(propName);
                            valueChanged = true;
                        }
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(byte[]))
                    {
                        int numBytes = SizeOf(theObj, propName);
                        byte[] val = ArrayBitConverter.ToByte(xferArray, offset, numBytes / sizeof(byte));
                        if (!((byte[])theObj.GetType().GetProperty(propName).GetValue(theObj)).SequenceEqual(val))
                        {
                            theObj.GetType().GetProperty(propName).SetValue(theObj, val);
                            theObj.NotifyPropertyChanged(propName);
                            valueChanged = true;
                        }
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType == typeof(string))
                    {
                        // Reads exactly the field's bytes and trims trailing NULs, so the zero
                        // padding written by Serialise disappears. String.Compare treats a null
                        // current value as different from any decoded string, so a null property
                        // is always set.
                        int boundLen = FieldSize(theObj, propName);
                        string? curValue = (string?)theObj.GetType().GetProperty(propName).GetValue(theObj);
                        string newValue = System.Text.Encoding.ASCII.GetString(xferArray, offset, boundLen);
                        newValue = newValue.TrimEnd((char)0);
                        if (String.Compare(curValue,newValue) != 0)
                        {
                            theObj.GetType().GetProperty(propName).SetValue(theObj, newValue);
                            theObj.NotifyPropertyChanged(propName);
                            valueChanged = true;
                        }
                    }
                    else if (theObj.GetType().GetProperty(propName).PropertyType.IsArray &&
                        (theObj.GetType().GetProperty(propName).PropertyType.GetElementType().GetInterfaces().Contains(typeof(I_Serialable))))
                    {
                        // Elements are read in place by a nested serialiser, so they raise their
                        // own property notifications. The parent raises none for the array
                        // property itself, and its valueChanged picks up any child change. Each
                        // element's length is measured after that element's read.
                        BinarySerialiser bs = new BinarySerialiser();
                        var arr = (Array)theObj.GetType().GetProperty(propName).GetValue(theObj);
                        int xferBufferIdx = offset;
                        for (int idx = 0; idx < arr.Length; idx++)
                        {
                            I_Serialable fsObj = (I_Serialable)arr.GetValue(idx);
                            bs.Deserialise(fsObj, xferArray, xferBufferIdx);
                            valueChanged |= bs.valueChanged;
                            xferBufferIdx += bs.GetLength(fsObj);
                        }
                    }
                    // The offset moves on by the field size whether or not the value changed, so
                    // later fields stay aligned.
                    offset += SizeOf(theObj, propName);
                }
            }
        }
    }
}
