/*
 * Reads a byte buffer in order through a position that each ReadByte call advances, and names the
 * element kinds a signature can hold. ByteValue wraps one byte as a number and widens it to 32-bit
 * results.
 */
using System;
using System.Management;
using System.Security.Cryptography;

public partial class MessageProcessor
{
    private sealed partial class SignatureReader
    {
        public byte ReadByte()
        {
            int index = position;
            // The position moves forward before the array is read, so the byte returned is the one
            // at the old position. Reading past the end throws IndexOutOfRangeException.
            position = index + 1;
            return data[index];
        }

        public SignatureReader(byte[] buffer)
        {
            // The caller's array is kept, not copied, so later changes to it show up in reads.
            data = buffer;
        }

        internal enum ElementKind : int
        {
            None = 0,
            Void = 1,
            Pointer = 2,
            Boolean = 3,
            Reserved = 4,
            Byte = 5,
            SByte = 6,
            Int16 = 7,
            UInt16 = 8,
            Int32 = 9,
            Int64 = 10,
            UInt64 = 11,
            Single = 12,
            Double = 13,
            String = 14,
            Bool = 15,
            Char = 16,
            Decimal = 17,
            IntPtr = 18,
            UIntPtr = 19,
            ObjectKind = 20,
            ArrayKind = 21,
            DelegateKind = 22,
            EnumKind = 23,
            StructKind = 24,
            InterfaceKind = 25,
            NullableKind = 26,
            GenericKind = 27,
            TupleKind = 28,
            AttributeKind = 29,
            ReferenceKind = 30,
            ByRefKind = 31,
            SignatureKind = 32,
            /// <summary>
            /// Values 33 through 64 and 66 through 68 have no named member.
            /// </summary>
            ModifierKind = 65,
            CustomKind = 69,
        }
    }

    private sealed partial class ByteValue : MessageProcessor.NumberBase
    {
        public override int AsInt32()
        {
            // The byte is widened without a sign, so 0xFF gives 255, never -1.
            return sourceByte;
        }

        public override uint AsUInt32()
        {
            return sourceByte;
        }

        private byte sourceByte;
    }
}
