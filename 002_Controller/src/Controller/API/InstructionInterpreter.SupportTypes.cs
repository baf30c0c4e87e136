using System;
using System.Collections.Concurrent;
using System.Dynamic;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using Object = System.Object;
namespace Controller.API;

public partial class InstructionInterpreter
{
    private sealed partial class UIntPtrValue : NumericValue
    {
        public UIntPtrValue(UIntPtr value) => nativeValue = value;

        public override double ToDouble() => nativeValue.ToUInt64();

        public override unsafe void Assign(Object value)
        {
            var wrapped = value as StackValue;
            if (wrapped != null) nativeValue = (UIntPtr)wrapped.ToIntPtr().ToPointer();
            else
            {
                // Anything else must be a boxed UIntPtr, or the unboxing cast throws
                // InvalidCastException.
                nativeValue = (UIntPtr)value;
            }
        }
        public override bool ToBoolean() => nativeValue != UIntPtr.Zero;

        /// <summary>
        /// On a 64-bit process ToUInt32 is checked, so values above uint.MaxValue throw
        /// OverflowException instead of truncating.
        /// </summary>
        public override byte ToByte() => (byte)nativeValue.ToUInt32();

        public override ulong ToUInt64() => nativeValue.ToUInt64();

        public override uint ToUInt32() => nativeValue.ToUInt32();

        public override int ToInt32() => (int)nativeValue.ToUInt32();

        /// <summary>
        /// Values above 2^24 may round, for example 16777217 becomes 16777216.
        /// </summary>
        public override float ToSingle() => (float)nativeValue.ToUInt64();

        public override object ToObject() => nativeValue;

        public override short ToInt16() => (short)nativeValue.ToUInt32();

        public override long ToInt64() => (long)nativeValue.ToUInt64();

        public override ushort ToUInt16() => (ushort)nativeValue.ToUInt32();

        public override sbyte ToSByte() => (sbyte)nativeValue.ToUInt32();

        public override StackValue Copy() => new UIntPtrValue(nativeValue);
    }

    public sealed unsafe class UnmanagedPointer
    {
        private static readonly ConcurrentDictionary<Type, ValueWriter> ValueWriters;

        private void* pointer;

        static UnmanagedPointer() => ValueWriters = new ConcurrentDictionary<Type, ValueWriter>();

        public void* GetPointer() => pointer;

        public UnmanagedPointer(void* pointer) => this.pointer = pointer;

        private delegate void ValueWriter(void* target, object value);
    }

    private sealed class ByteValue : NumericValue
    {
        private byte value;

        public ByteValue(byte initial) => value = initial;

        public override byte ToByte() => value;

        public override ulong ToUInt64() => value;
        public override long ToInt64() => value;

        public override uint ToUInt32() => value;

        public override object ToObject() => value;
        public override ushort ToUInt16() => value;

        public override int ToInt32() => value;

        public override short ToInt16() => value;

        /// <summary>
        /// Bytes above 127 wrap, for example 200 becomes -56.
        /// </summary>
        public override sbyte ToSByte() => (sbyte)value;

        public override void Assign(Object source)
        {
            var wrapped = source as StackValue;
            // Convert.ToByte returns 0 for null and throws OverflowException for out-of-range
            // values such as 300.
            if (wrapped == null) value = Convert.ToByte(source);
            else
            {
                value = wrapped.ToByte();
            }
        }

        public override StackValue Copy() => new Int32Value(value);
    }

    private sealed class WideProduct
    {
        public ulong High;
        public ulong Low;

        public void Negate()
        {
            var previousLow = Low;
            // Two's-complement negation of the 128-bit pair. The high word becomes -high when the
            // low word was 0, and ~high otherwise, because only a zero low word borrows.
            Low = (ulong)(-(long)Low);
            if (previousLow == 0)
            {
                this.High -= 1;
            }

            this.High = ~High;
        }

        public void MultiplyUnsigned(ulong left, ulong right)
        {
            var leftWords = new uint[2];
            var rightWords = new uint[2];
            var product = new uint[4];

            leftWords[1] = (uint)(left >> 32);
            leftWords[0] = (uint)left;
            rightWords[1] = (uint)(right >> 32);

            rightWords[0] = (uint)right;

            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    ulong part = (ulong)leftWords[i] * rightWords[j];
                    var index = i + j;
                    var carry = AddWithCarry(ref product[index++], (uint)part);
                    // The high half is at most 0xFFFFFFFE, so adding a carry of 1 cannot wrap
                    // here.
                    carry = AddWithCarry(ref product[index++], (uint)(part >> 32) + carry);
                    // The carry keeps rippling into higher 32-bit words, stopping at word 3 so the
                    // index stays inside the 128-bit result.
                    while (carry != 0 && index < 4)
                    {
                        carry = AddWithCarry(ref product[index++], carry);
                    }
                }
            }

            // For example, 0xFFFFFFFFFFFFFFFF squared gives a low word of 1 and a high word of
            // 0xFFFFFFFFFFFFFFFE.
            this.Low = product[0] + (((ulong)product[1]) << 32);
            this.High = product[2] + (((ulong)product[3]) << 32);

        }
        public void MultiplySigned(long left, long right)
        {
            bool leftNegative = left < 0;
            if (leftNegative)
            {
                // In an unchecked context long.MinValue negates to itself, but its ulong cast is
                // 2^63, which is still the correct magnitude.
                left = -(left);
            }

            bool rightNegative = right < 0;
            if (rightNegative)
            {
                right = -(right);
            }

            MultiplyUnsigned((ulong) left, (ulong) right);

            // A zero product with mixed signs also negates, and that still yields zero in both
            // words.
            if (leftNegative != rightNegative)
            {
                Negate();
            }
        }

        private uint AddWithCarry(ref uint target, uint addend)
        {
            var original = target;
            target = target + addend;

            // An unsigned sum wraps, so it has overflowed exactly when the result is below the
            // original.
            if (target >= original)
            {
                return 0;
            }
            else
            {
                return (uint) 1;
            }
        }
    }

    private sealed partial class OperandReader
    {
        private int position;
        private byte[] bytes;

        /// <summary>
        /// There is no bound check, so reading past the end throws IndexOutOfRangeException.
        /// </summary>
        public byte NextByte(){ return this.bytes[this.position++];}
    }
}
