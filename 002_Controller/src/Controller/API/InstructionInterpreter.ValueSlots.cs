using System;
using System.Collections.Concurrent;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
namespace Controller.API;

public partial class InstructionInterpreter
{
    private sealed partial class N53DFB1E : G1B91D2F
    {
        public override sbyte F88757B1()
        {
            // IntPtr.ToInt32 throws OverflowException on 64-bit when the pointer does not fit in
            // 32 bits. Only the low 8 bits survive the sbyte cast.
            return (sbyte)((IntPtr)N6A6809C).ToInt32();
        }

        public static H3093623 HE9AB23F(H3093623 left, H3093623 right)
        {
            if (H3093623.K915479D == 4)
            {
                return OB903235.FF0EBCA0(left, right);
            }
            return M6A18202.D19F9CB6(left, right);
        }

        public override float I782EB27()
        {
            // The long result is rounded to float, so values above 2^24 lose precision: 16777217
            // becomes 16777216.
            return ((IntPtr)N6A6809C).ToInt64();
        }

        public override short A43AD082()
        {
            // Can throw like the sbyte read. The cast then keeps the low 16 bits.
            return (short)((IntPtr)N6A6809C).ToInt32();
        }

        public static H3093623 HFB38000(H3093623 left, H3093623 right)
        {
            return H3093623.K915479D == 4 ? OB903235.LA26640A(left, right) : M6A18202.H72D0022(left, right);
        }

        public N53DFB1E(nint pointer)
        {
            N6A6809C = pointer;
        }
    }

    private class BF830B23 : H3093623
    {
        private IF2B993D inner;

        public override long B403AAB2()
        {
            object value = LA903506();
            // A UInt64 is cast rather than passed to Convert.ToInt64, which would throw above
            // long.MaxValue. With the default unchecked cast, ulong.MaxValue reads as -1.
            if (Type.GetTypeCode(value.GetType()) == TypeCode.UInt64)
            {
                return (long)Convert.ToUInt64(value);
            }
            return Convert.ToInt64(value);
        }

        public override H3093623 J0AC49B1()
        {
            return new BF830B23(inner.AF221C93());
        }

        public override object LA903506()
        {
            return inner.KE02B79E();
        }

        public override int I71CC295()
        {
            object value = LA903506();
            // Same reinterpretation for UInt32: 4294967295 reads as -1 instead of throwing.
            if (Type.GetTypeCode(value.GetType()) == TypeCode.UInt32)
            {
                return (int)Convert.ToUInt32(value);
            }
            return Convert.ToInt32(value);
        }

        public BF830B23(IF2B993D container)
        {
            inner = container;
        }

        public override void NFB5153E(object value)
        {
            H3093623 wrapped = value as H3093623;
            if (wrapped != null)
            {
                // A slot argument is first converted to the type the container reports, then its
                // raw value is stored.
                value = wrapped.E9A416A3(inner.KDAB10AD()).LA903506();
            }
            inner.C2376185(value);
        }

        public override unsafe void CA1D8318(void* target, Type type)
        {
            inner.JA375425(target);
        }

        public BF830B23(object value)
        {
            // Wraps the value in C82265A4 closed over its runtime type. A null value fails at
            // GetType.
            inner = (IF2B993D)Activator.CreateInstance(typeof(C82265A4<>).MakeGenericType(new Type[] { value.GetType() }), new object[] { value });
        }
    }

    private sealed class Frame : FrameBase
    {
        private int capacity;

        /// <summary>
        /// Pops items until no more than capacity remain.
        /// </summary>
        public void PopToLocals()
        {
            while (items.Count() > capacity)
            {
                items.RemoveLast();
            }
        }

        /// <summary>
        /// A negative count pops that many items and leaves capacity unchanged. Otherwise capacity
        /// is set and that many null placeholders are inserted at position 0. For example, -3 pops
        /// three items, and 2 inserts two nulls.
        /// </summary>
        public override void SizeLocals(object value)
        {
            int count = Convert.ToInt32(value);
            if (count < 0)
            {
                for (; count != 0; count++)
                {
                    items.RemoveLast();
                }
                return;
            }
            capacity = count;
            for (int i = 0; i < capacity; i++)
            {
                items.Insert(0, null);
            }
        }

        public override object GetFrame()
        {
            return this;
        }

        public H3093623 Peek()
        {
            return items.Last();
        }

        public H3093623 Pop()
        {
            return items.RemoveLast();
        }

        /// <summary>
        /// Visits only the first capacity entries and skips the null placeholders.
        /// </summary>
        public void ReleaseLocals()
        {
            int index = 0;
            while (index < capacity)
            {
                H3093623 item = items.Get(index);
                if (item != null)
                {
                    item.KE8CB135();
                }
                index++;
            }
        }

        public void Push(H3093623 item)
        {
            items.Add(item);
        }

        /// <summary>
        /// Negative indexes count from the end: -1 with 5 items reads index 4.
        /// </summary>
        public H3093623 GetSlot(int index)
        {
            if (index < 0)
            {
                index += items.Count();
            }
            return items.Get(index);
        }

        private SlotList<H3093623> items = new SlotList<H3093623>();

        public Frame()
        {
        }

        /// <summary>
        /// A negative index counts from the end and always replaces the entry. A non-negative index
        /// writes into an existing slot, so holders of that slot see the new value; only an empty
        /// entry is replaced.
        /// </summary>
        public void SetSlot(int index, H3093623 value)
        {
            if (index < 0)
            {
                index += items.Count();
            }
            else
            {
                H3093623 current = items.Get(index);
                if (current != null)
                {
                    current.NFB5153E(value);
                    return;
                }
            }
            items.Set(index, value);
        }

        public int Count()
        {
            return items.Count();
        }
    }

    private sealed class P1071484 : G1B91D2F
    {
        private ushort value;

        public override H3093623 J0AC49B1()
        {
            return new OB903235(value);
        }

        public override ulong D2ABD137()
        {
            return value;
        }

        public override ushort B8A5739C()
        {
            return value;
        }

        public override int I71CC295()
        {
            return value;
        }

        public override uint P51CE184()
        {
            return value;
        }

        /// <summary>
        /// Keeps the low 8 bits: 300 reads as 44.
        /// </summary>
        public override sbyte F88757B1()
        {
            return (sbyte)value;
        }

        public override object LA903506()
        {
            return value;
        }

        public override void NFB5153E(object newValue)
        {
            H3093623 wrapped = newValue as H3093623;
            if (wrapped != null)
            {
                value = wrapped.B8A5739C();
            }
            else
            {
                // Convert.ToUInt16 throws OverflowException outside 0..65535, for example -1 or
                // 70000.
                value = Convert.ToUInt16(newValue);
            }
        }

        public override long B403AAB2()
        {
            return value;
        }

        public override byte FDBF602E()
        {
            return (byte)value;
        }

        /// <summary>
        /// Values above 32767 wrap: 65535 reads as -1.
        /// </summary>
        public override short A43AD082()
        {
            return (short)value;
        }

        public override char DAAA852B()
        {
            return (char)value;
        }

        public P1071484(ushort initialValue)
        {
            value = initialValue;
        }
    }

    private sealed class IF21B237 : G1B91D2F
    {
        private short value;

        public override long B403AAB2()
        {
            return value;
        }

        public override byte FDBF602E()
        {
            return (byte)value;
        }

        public override object LA903506()
        {
            return value;
        }

        public override sbyte F88757B1()
        {
            return (sbyte)value;
        }

        /// <summary>
        /// -1 reads as 65535.
        /// </summary>
        public override ushort B8A5739C()
        {
            return (ushort)value;
        }

        public override char DAAA852B()
        {
            return (char)value;
        }

        public override int I71CC295()
        {
            return value;
        }

        /// <summary>
        /// Sign-extends: -1 reads as 18446744073709551615.
        /// </summary>
        public override ulong D2ABD137()
        {
            return (ulong)value;
        }

        public override H3093623 J0AC49B1()
        {
            return new OB903235(value);
        }

        public override short A43AD082()
        {
            return value;
        }

        public override void NFB5153E(object newValue)
        {
            H3093623 wrapped = newValue as H3093623;
            if (wrapped != null)
            {
                value = wrapped.A43AD082();
            }
            else
            {
                // Convert.ToInt16 throws OverflowException outside -32768..32767.
                value = Convert.ToInt16(newValue);
            }
        }

        public override uint P51CE184()
        {
            return (uint)value;
        }

        public IF21B237(short initialValue)
        {
            value = initialValue;
        }
    }

    private sealed partial class FDAD9225 : G1B91D2F
    {
        private float OE2B6A34;

        public override byte FDBF602E()
        {
            return (byte)OE2B6A34;
        }

        public override char DAAA852B()
        {
            return (char)OE2B6A34;
        }

        public override object LA903506()
        {
            return OE2B6A34;
        }

        /// <summary>
        /// Casts truncate toward zero: 3.9 reads as 3, and -3.9 as -3.
        /// </summary>
        public override int I71CC295()
        {
            return (int)OE2B6A34;
        }

        public override ulong D2ABD137()
        {
            return (ulong)OE2B6A34;
        }

        public override H3093623 J0AC49B1()
        {
            return new FDAD9225(OE2B6A34);
        }

        public override short A43AD082()
        {
            return (short)OE2B6A34;
        }

        /// <summary>
        /// Any nonzero value, including NaN, reads as true.
        /// </summary>
        public override bool D59F1734()
        {
            return Convert.ToBoolean(OE2B6A34);
        }

        public override ushort B8A5739C()
        {
            return (ushort)OE2B6A34;
        }

        public override double G6A59CB5()
        {
            return OE2B6A34;
        }

        public override long B403AAB2()
        {
            return (long)OE2B6A34;
        }

        public override void NFB5153E(object newValue)
        {
            H3093623 wrapped = newValue as H3093623;
            if (wrapped != null)
            {
                OE2B6A34 = wrapped.I782EB27();
            }
            else
            {
                // Large integers are rounded to the nearest float: 16777217 is stored as 16777216.
                OE2B6A34 = Convert.ToSingle(newValue);
            }
        }

        public override float I782EB27()
        {
            return OE2B6A34;
        }

        public override sbyte F88757B1()
        {
            return (sbyte)OE2B6A34;
        }

        public override uint P51CE184()
        {
            return (uint)OE2B6A34;
        }
    }

    private sealed class BA0C36A6 : H3093623
    {
        private int index;
        private System.Array array;

        static BA0C36A6()
        {
            writers = new ConcurrentDictionary<Type, ValueWriter>();
        }

        public override void NFB5153E(object value)
        {
            Type elementType = array.GetType().GetElementType();
            H3093623 wrapped = value as H3093623;
            if (wrapped != null)
            {
                value = wrapped.E9A416A3(elementType).LA903506();
            }
            // Array.SetValue only performs widening primitive conversions. Integer and char values
            // are coerced to the exact element type first, and out-of-range input throws
            // OverflowException here. Other element types receive the value unchanged.
            switch (Type.GetTypeCode(elementType))
            {
                case TypeCode.Char:
                    value = Convert.ToChar(value);
                    break;
                case TypeCode.SByte:
                    value = Convert.ToSByte(value);
                    break;
                case TypeCode.Byte:
                    value = Convert.ToByte(value);
                    break;
                case TypeCode.Int16:
                    value = Convert.ToInt16(value);
                    break;
                case TypeCode.UInt16:
                    value = Convert.ToUInt16(value);
                    break;
                case TypeCode.Int32:
                    value = Convert.ToInt32(value);
                    break;
                case TypeCode.UInt32:
                    value = Convert.ToUInt32(value);
                    break;
                case TypeCode.Int64:
                    value = Convert.ToInt64(value);
                    break;
                case TypeCode.UInt64:
                    value = Convert.ToUInt64(value);
                    break;
            }
            array.SetValue(value, index);
        }

        /// <summary>
        /// Builds a new slot from the element's current value, so later writes to the array do not
        /// change it.
        /// </summary>
        public override H3093623 B01D1E04()
        {
            return H3093623.L908DA99(LA903506(), array.GetType().GetElementType());
        }

        /// <summary>
        /// This method does not pin the array. The returned address is only meaningful while the
        /// array stays pinned elsewhere.
        /// </summary>
        public override nint GE0BD20F()
        {
            return Marshal.UnsafeAddrOfPinnedArrayElement(array, index);
        }

        public override object LA903506()
        {
            return array.GetValue(index);
        }

        /// <summary>
        /// A copy of an element slot is the same slot, so writes through either one reach the same
        /// array element.
        /// </summary>
        public override H3093623 J0AC49B1()
        {
            return this;
        }

        public BA0C36A6(object target, int elementIndex)
        {
            array = (System.Array)target;
            index = elementIndex;
        }

        private unsafe delegate void ValueWriter(void* source, System.Array target, int elementIndex);
        private static ConcurrentDictionary<Type, ValueWriter> writers;
    }

    private sealed partial class OB903235 : G1B91D2F
    {
        private int F49CED1E;

        public override int I71CC295()
        {
            return F49CED1E;
        }

        public override ushort B8A5739C()
        {
            return (ushort)F49CED1E;
        }

        public static H3093623 C99BE0A7(H3093623 first, H3093623 second)
        {
            ulong left = first.P51CE184();
            ulong right = second.P51CE184();
            ulong product = left * right;
            // Both operands are widened to 64 bits, and (2^32 - 1)^2 still fits in a ulong, so the
            // product itself never wraps. The int keeps only the low 32 bits, and the flag is
            // nonzero when the upper bits are lost: 65536 * 65536 = 4294967296 stores 0 and sets
            // the flag.
            return new B6B11414(new OB903235((int)product), product != (uint)product ? -996541175 : 0);
        }

        public static H3093623 JEBA0D36(H3093623 first, H3093623 second)
        {
            long left = first.I71CC295();
            long right = second.I71CC295();
            long product = left * right;
            // A product of two ints is at most 2^62 in magnitude, so the long product is exact.
            // The flag is set only when it falls outside the int range: 46341 * 46341 = 2147488281
            // exceeds 2147483647.
            return new B6B11414(new OB903235((int)product), product != (int)product ? 1922927650 : 0);
        }

        public static H3093623 N406CCB3(H3093623 first, H3093623 second)
        {
            long left = first.I71CC295();
            long right = second.I71CC295();
            long product = left * right;
            // Same check as the signed helper above; only the nonzero code placed in the flag
            // differs.
            return new B6B11414(new OB903235((int)product), product != (int)product ? -377029233 : 0);
        }

        public override double G6A59CB5()
        {
            return F49CED1E;
        }
    }
}
