using System;
using System.Collections.Concurrent;
using System.Dynamic;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using Object = System.Object;
namespace Controller.API;

public partial class InstructionInterpreter
{
    private sealed partial class B889883E : G1B91D2F
    {
        public B889883E(UIntPtr value) => CB120321 = value;

        public override double G6A59CB5() => CB120321.ToUInt64();

        public override unsafe void NFB5153E(Object value)
        {
            var hf = value as H3093623;
            if (hf != null) CB120321 = (UIntPtr)hf.GE0BD20F().ToPointer();
            else
            {
                // Anything else must be a boxed UIntPtr, or the unboxing cast throws
                // InvalidCastException.
                CB120321 = (UIntPtr)value;
            }
        }
        public override bool D59F1734() => CB120321 != UIntPtr.Zero;

        /// <summary>
        /// On a 64-bit process ToUInt32 is checked, so values above uint.MaxValue throw
        /// OverflowException instead of truncating.
        /// </summary>
        public override byte FDBF602E() => (byte)CB120321.ToUInt32();

        public override ulong D2ABD137() => CB120321.ToUInt64();

        public override uint P51CE184() => CB120321.ToUInt32();

        public override int I71CC295() => (int)CB120321.ToUInt32();

        /// <summary>
        /// Values above 2^24 may round, for example 16777217 becomes 16777216.
        /// </summary>
        public override float I782EB27() => (float)CB120321.ToUInt64();

        public override object LA903506() => CB120321;

        public override short A43AD082() => (short)CB120321.ToUInt32();

        public override long B403AAB2() => (long)CB120321.ToUInt64();

        public override ushort B8A5739C() => (ushort)CB120321.ToUInt32();

        public override sbyte F88757B1() => (sbyte)CB120321.ToUInt32();

        public override H3093623 J0AC49B1() => new B889883E(CB120321);
    }

    public sealed unsafe class H62AC31C
    {
        private static readonly ConcurrentDictionary<Type, ValueWriter> ValueWriters;

        private void* pointer;

        static H62AC31C() => ValueWriters = new ConcurrentDictionary<Type, ValueWriter>();

        public void* M4125CB4() => pointer;

        public H62AC31C(void* pointer) => this.pointer = pointer;

        private delegate void ValueWriter(void* target, object value);
    }

    private sealed class NA34A51B : G1B91D2F
    {
        private byte value;

        public NA34A51B(byte initial) => value = initial;

        public override byte FDBF602E() => value;

        public override ulong D2ABD137() => value;
        public override long B403AAB2() => value;

        public override uint P51CE184() => value;

        public override object LA903506() => value;
        public override ushort B8A5739C() => value;

        public override int I71CC295() => value;

        public override short A43AD082() => value;

        /// <summary>
        /// Bytes above 127 wrap, for example 200 becomes -56.
        /// </summary>
        public override sbyte F88757B1() => (sbyte)value;

        public override void NFB5153E(Object source)
        {
            var b = source as H3093623;
            // Convert.ToByte returns 0 for null and throws OverflowException for out-of-range
            // values such as 300.
            if (b == null) value = Convert.ToByte(source);
            else
            {
                value = b.FDBF602E();
            }
        }

        public override H3093623 J0AC49B1() => new OB903235(value);
    }

    private sealed class E8910B2B
    {
        public ulong O300C733;
        public ulong I9904DB2;

        public void I22EB71E()
        {
            var previousLow = I9904DB2;
            // Two's-complement negation of the 128-bit pair. The high word becomes -high when the
            // low word was 0, and ~high otherwise, because only a zero low word borrows.
            I9904DB2 = (ulong)(-(long)I9904DB2);
            if (previousLow == 0)
            {
                this.O300C733 -= 1;
            }

            this.O300C733 = ~O300C733;
        }

        public void FF24C0A3(ulong left, ulong right)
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
            this.I9904DB2 = product[0] + (((ulong)product[1]) << 32);
            this.O300C733 = product[2] + (((ulong)product[3]) << 32);

        }
        public void K19CCCB4(long left, long right)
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

            FF24C0A3((ulong) left, (ulong) right);

            // A zero product with mixed signs also negates, and that still yields zero in both
            // words.
            if (leftNegative != rightNegative)
            {
                I22EB71E();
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
