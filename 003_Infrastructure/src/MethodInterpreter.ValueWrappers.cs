using System;

public partial class MethodInterpreter
{
    /// <summary>
    /// A wrapper that reads and writes through a MethodInterpreter.StorageReference target, not through a value of
    /// its own.
    /// </summary>
    private class StorageAddress : MethodInterpreter.StackValue
    {
        private MethodInterpreter.StorageReference target;

        public override void Assign(object value)
        {
            // Wrappers are unwrapped first so that the referenced slot stores the plain object and
            // not another wrapper.
            MethodInterpreter.StackValue wrapped = value as MethodInterpreter.StackValue;
            if (wrapped != null)
            {
                value = wrapped.ToObject();
            }
            target.Write(value);
        }

        /// <summary>
        /// The type argument is ignored here, and the write is left entirely to the target.
        /// </summary>
        public override unsafe void WriteTo(void* destination, System.Type type)
        {
            target.CopyTo(destination);
        }

        public StorageAddress(MethodInterpreter.StorageReference reference)
        {
            target = reference;
        }

        public override MethodInterpreter.StackValue Copy()
        {
            // The copy wraps the result of Clone from the target, not the target itself.
            return new MethodInterpreter.StorageAddress(target.Clone());
        }

        public override object ToObject()
        {
            return target.Read();
        }
    }

    /// <summary>
    /// A wrapper for a char. Its integer readings zero-extend when widened and truncate when
    /// narrowed.
    /// </summary>
    private sealed class CharValue : MethodInterpreter.NumericValue
    {
        private char value;

        public override ushort ToUInt16()
        {
            return value;
        }

        public override void Assign(object newValue)
        {
            MethodInterpreter.StackValue wrapped = newValue as MethodInterpreter.StackValue;
            if (wrapped != null)
            {
                // A wrapped operand supplies its char reading, so no boxing or Convert call is
                // needed on this path.
                value = wrapped.ToChar();
                return;
            }
            // Convert.ToChar throws on null, on types it cannot convert, and on numbers outside 0
            // to 65535.
            value = System.Convert.ToChar(newValue);
        }

        public override object ToObject()
        {
            return value;
        }

        public override MethodInterpreter.StackValue Copy()
        {
            return new MethodInterpreter.Int32Value(value);
        }

        public override int ToInt32()
        {
            return value;
        }

        public override short ToInt16()
        {
            // The cast is unchecked, so chars above 0x7FFF come out negative; for example, 0xFFFF
            // becomes -1.
            return (short)value;
        }

        public override sbyte ToSByte()
        {
            // Only the low 8 bits survive, so 0x0141 becomes 0x41. Values 0x80 through 0xFF come
            // out negative.
            return (sbyte)value;
        }

        public override byte ToByte()
        {
            return (byte)value;
        }

        public override uint ToUInt32()
        {
            return value;
        }

        public CharValue(char initialValue)
        {
            value = initialValue;
        }
    }

    private sealed partial class NativeIntValue : MethodInterpreter.NumericValue
    {
        private System.IntPtr pointer;

        public static MethodInterpreter.StackValue MultiplyCheckedUnsigned1(MethodInterpreter.StackValue left, MethodInterpreter.StackValue right)
        {
            // A value other than 4 sends the operation to the Int64Value routine and 4 sends it to
            // Int32Value, so each operator here follows the process pointer size. The same test is
            // repeated in every static operator below.
            if (MethodInterpreter.StackValue.PointerSize != 4)
            {
                return MethodInterpreter.Int64Value.MultiplyCheckedUnsigned1(left, right);
            }
            return MethodInterpreter.Int32Value.MultiplyCheckedUnsigned1(left, right);
        }

        public static MethodInterpreter.StackValue MultiplyChecked1(MethodInterpreter.StackValue left, MethodInterpreter.StackValue right)
        {
            if (MethodInterpreter.StackValue.PointerSize != 4)
            {
                return MethodInterpreter.Int64Value.MultiplyChecked1(left, right);
            }
            return MethodInterpreter.Int32Value.MultiplyChecked1(left, right);
        }

        public override uint ToUInt32()
        {
            // On a 64-bit process ToInt32 throws OverflowException when the pointer does not fit
            // in an int, rather than truncating it.
            return (uint)pointer.ToInt32();
        }

        public static MethodInterpreter.StackValue RemainderUnsigned(MethodInterpreter.StackValue left, MethodInterpreter.StackValue right)
        {
            if (MethodInterpreter.StackValue.PointerSize != 4)
            {
                return MethodInterpreter.Int64Value.RemainderUnsigned(left, right);
            }
            return MethodInterpreter.Int32Value.RemainderUnsigned(left, right);
        }

        public override MethodInterpreter.StackValue Copy()
        {
            return new MethodInterpreter.NativeIntValue(pointer);
        }

        public static MethodInterpreter.StackValue MultiplyCheckedUnsigned2(MethodInterpreter.StackValue left, MethodInterpreter.StackValue right)
        {
            if (MethodInterpreter.StackValue.PointerSize != 4)
            {
                return MethodInterpreter.Int64Value.MultiplyCheckedUnsigned2(left, right);
            }
            return MethodInterpreter.Int32Value.MultiplyCheckedUnsigned2(left, right);
        }

        public static MethodInterpreter.StackValue Remainder(MethodInterpreter.StackValue left, MethodInterpreter.StackValue right)
        {
            if (MethodInterpreter.StackValue.PointerSize != 4)
            {
                return MethodInterpreter.Int64Value.Remainder(left, right);
            }
            return MethodInterpreter.Int32Value.Remainder(left, right);
        }

        public override bool ToBoolean()
        {
            // Any non-zero pointer counts as true.
            return pointer != System.IntPtr.Zero;
        }

        public static MethodInterpreter.StackValue MultiplyChecked2(MethodInterpreter.StackValue left, MethodInterpreter.StackValue right)
        {
            if (MethodInterpreter.StackValue.PointerSize != 4)
            {
                return MethodInterpreter.Int64Value.MultiplyChecked2(left, right);
            }
            return MethodInterpreter.Int32Value.MultiplyChecked2(left, right);
        }

        public override ulong ToUInt64()
        {
            // Negative values wrap on the unchecked cast, so -1 becomes 0xFFFFFFFFFFFFFFFF.
            return (ulong)pointer.ToInt64();
        }

        public override ushort ToUInt16()
        {
            // The cast keeps only the low 16 bits, so 0x12345 becomes 0x2345. ToInt32 can still
            // throw on a 64-bit process first.
            return (ushort)pointer.ToInt32();
        }

        public static MethodInterpreter.StackValue MultiplyChecked3(MethodInterpreter.StackValue left, MethodInterpreter.StackValue right)
        {
            if (MethodInterpreter.StackValue.PointerSize != 4)
            {
                return MethodInterpreter.Int64Value.MultiplyChecked3(left, right);
            }
            return MethodInterpreter.Int32Value.MultiplyChecked3(left, right);
        }

        public static MethodInterpreter.StackValue MultiplyChecked4(MethodInterpreter.StackValue left, MethodInterpreter.StackValue right)
        {
            if (MethodInterpreter.StackValue.PointerSize != 4)
            {
                return MethodInterpreter.Int64Value.MultiplyChecked4(left, right);
            }
            return MethodInterpreter.Int32Value.MultiplyChecked4(left, right);
        }

        public static MethodInterpreter.StackValue DivideUnsigned(MethodInterpreter.StackValue left, MethodInterpreter.StackValue right)
        {
            if (MethodInterpreter.StackValue.PointerSize != 4)
            {
                return MethodInterpreter.Int64Value.DivideUnsigned(left, right);
            }
            return MethodInterpreter.Int32Value.DivideUnsigned(left, right);
        }

        public static MethodInterpreter.StackValue MultiplyChecked5(MethodInterpreter.StackValue left, MethodInterpreter.StackValue right)
        {
            if (MethodInterpreter.StackValue.PointerSize != 4)
            {
                return MethodInterpreter.Int64Value.MultiplyChecked5(left, right);
            }
            return MethodInterpreter.Int32Value.MultiplyChecked5(left, right);
        }

        public static MethodInterpreter.StackValue MultiplyChecked6(MethodInterpreter.StackValue left, MethodInterpreter.StackValue right)
        {
            if (MethodInterpreter.StackValue.PointerSize != 4)
            {
                return MethodInterpreter.Int64Value.MultiplyChecked6(left, right);
            }
            return MethodInterpreter.Int32Value.MultiplyChecked6(left, right);
        }

        public static MethodInterpreter.StackValue MultiplyChecked7(MethodInterpreter.StackValue left, MethodInterpreter.StackValue right)
        {
            if (MethodInterpreter.StackValue.PointerSize != 4)
            {
                return MethodInterpreter.Int64Value.MultiplyChecked7(left, right);
            }
            return MethodInterpreter.Int32Value.MultiplyChecked7(left, right);
        }

        public static MethodInterpreter.StackValue Divide(MethodInterpreter.StackValue left, MethodInterpreter.StackValue right)
        {
            if (MethodInterpreter.StackValue.PointerSize != 4)
            {
                return MethodInterpreter.Int64Value.Divide(left, right);
            }
            return MethodInterpreter.Int32Value.Divide(left, right);
        }

        public override void Assign(object newValue)
        {
            MethodInterpreter.StackValue wrapped = newValue as MethodInterpreter.StackValue;
            if (wrapped != null)
            {
                // A wrapped operand contributes its native-integer reading, not the wrapper object
                // itself.
                newValue = wrapped.ToIntPtr();
            }
            // The value is unboxed directly, so anything other than a boxed IntPtr throws
            // InvalidCastException, and null throws NullReferenceException.
            pointer = (System.IntPtr)newValue;
        }

        public override double ToDouble()
        {
            // Magnitudes above 2^53 cannot all be held exactly in a double and may be rounded.
            return pointer.ToInt64();
        }

        public override short ToInt16()
        {
            return (short)pointer.ToInt32();
        }
    }
}
