/*
 * Holds several of the interpreter's value kinds and its call frame. The numeric wrappers convert
 * among primitive types with plain C# casts, ContainerValue wraps a value container,
 * ArrayElementValue reads and writes straight through to one array slot, and Frame keeps locals
 * and pushed values in one list. Values move between these kinds through Assign, which takes
 * either a raw object or another StackValue and converts it to the receiver's own type, and
 * through Copy. The checked multiplications return an OverflowCheckedValue that pairs the
 * truncated product with either zero or a nonzero code when the product does not fit.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
namespace Controller.API;

public partial class InstructionInterpreter
{
    private sealed partial class IntPtrValue : NumericValue
    {
        public override sbyte ToSByte()
        {
            // On a 64-bit process IntPtr.ToInt32 throws OverflowException for values outside the
            // int range, so only the final narrowing to sbyte wraps silently.
            return (sbyte)((IntPtr)nativeValue).ToInt32();
        }

        public static StackValue MultiplyCheckedA(StackValue left, StackValue right)
        {
            // Picks the 32-bit or 64-bit checked multiply by native pointer size, so the overflow
            // test matches the width a native int has in this process.
            if (StackValue.PointerSize == 4)
            {
                return Int32Value.MultiplyCheckedA(left, right);
            }
            return Int64Value.MultiplyCheckedA(left, right);
        }

        public override float ToSingle()
        {
            // Goes through long and then float, so large pointers lose precision: 16777217 comes
            // back as 16777216.0f.
            return ((IntPtr)nativeValue).ToInt64();
        }

        public override short ToInt16()
        {
            return (short)((IntPtr)nativeValue).ToInt32();
        }

        public static StackValue MultiplyCheckedUnsignedA(StackValue left, StackValue right)
        {
            return StackValue.PointerSize == 4 ? Int32Value.MultiplyCheckedUnsignedA(left, right) : Int64Value.MultiplyCheckedUnsignedA(left, right);
        }

        public IntPtrValue(nint pointer)
        {
            nativeValue = pointer;
        }
    }

    /// <summary>
    /// Wraps an IValueContainer, so reads, writes and copies go to the container rather than to a
    /// field here.
    /// </summary>
    private class ContainerValue : StackValue
    {
        private IValueContainer inner;

        public override long ToInt64()
        {
            object value = ToObject();
            // A UInt64 above long.MaxValue would make Convert.ToInt64 throw, so its bits are
            // reinterpreted instead: ulong.MaxValue becomes -1.
            if (Type.GetTypeCode(value.GetType()) == TypeCode.UInt64)
            {
                return (long)Convert.ToUInt64(value);
            }
            return Convert.ToInt64(value);
        }

        public override StackValue Copy()
        {
            // Clones the container so the copy and the original no longer share storage.
            return new ContainerValue(inner.Clone());
        }

        public override object ToObject()
        {
            return inner.GetValue();
        }

        public override int ToInt32()
        {
            object value = ToObject();
            // Same reinterpretation as ToInt64, at 32 bits: 4294967295u becomes -1 rather than
            // throwing.
            if (Type.GetTypeCode(value.GetType()) == TypeCode.UInt32)
            {
                return (int)Convert.ToUInt32(value);
            }
            return Convert.ToInt32(value);
        }

        public ContainerValue(IValueContainer container)
        {
            inner = container;
        }

        public override void Assign(object value)
        {
            StackValue wrapped = value as StackValue;
            if (wrapped != null)
            {
                // Another StackValue is first converted to the container's own value type, so the
                // container receives a value of its declared type.
                value = wrapped.ConvertTo(inner.GetValueType()).ToObject();
            }
            inner.SetValue(value);
        }

        public override unsafe void WriteTo(void* target, Type type)
        {
            // The type argument is not used; the container writes its own value in its own layout.
            inner.WriteTo(target);
        }

        public ContainerValue(object value)
        {
            // Wraps the value in ValueContainer closed over its runtime type. A null value fails at
            // GetType.
            inner = (IValueContainer)Activator.CreateInstance(typeof(ValueContainer<>).MakeGenericType(new Type[] { value.GetType() }), new object[] { value });
        }
    }

    /// <summary>
    /// Locals take indices 0 to capacity-1 of the one list, and the evaluation stack grows after
    /// them. Non-negative indices address locals, and negative indices count back from the top of
    /// the stack.
    /// </summary>
    private sealed class Frame : FrameBase
    {
        private int capacity;

        public void PopToLocals()
        {
            // Drops everything above the locals, leaving only the local slots.
            while (items.Count() > capacity)
            {
                items.RemoveLast();
            }
        }

        public override void SizeLocals(object value)
        {
            int count = Convert.ToInt32(value);
            // A negative count removes that many entries from the end, with no change to capacity:
            // -2 removes the top two items.
            if (count < 0)
            {
                for (; count != 0; count++)
                {
                    items.RemoveLast();
                }
                return;
            }
            capacity = count;
            // Each new local starts as null and is inserted at the front, so anything already in
            // the list moves to higher indices.
            for (int i = 0; i < capacity; i++)
            {
                items.Insert(0, null);
            }
        }

        public override object GetFrame()
        {
            return this;
        }

        public StackValue Peek()
        {
            return items.Last();
        }

        public StackValue Pop()
        {
            return items.RemoveLast();
        }

        public void ReleaseLocals()
        {
            int index = 0;
            // Only the local slots are released, and empty (null) locals are skipped. Nothing is
            // removed from the list.
            while (index < capacity)
            {
                StackValue item = items.Get(index);
                if (item != null)
                {
                    item.Release();
                }
                index++;
            }
        }

        public void Push(StackValue item)
        {
            items.Add(item);
        }

        public StackValue GetSlot(int index)
        {
            if (index < 0)
            {
                // Negative indices are relative to the current count: with 5 items, -1 reads index
                // 4.
                index += items.Count();
            }
            return items.Get(index);
        }

        private SlotList<StackValue> items = new SlotList<StackValue>();

        public Frame()
        {
        }

        public void SetSlot(int index, StackValue value)
        {
            // A negative index always replaces the entry at the resolved position.
            if (index < 0)
            {
                index += items.Count();
            }
            else
            {
                StackValue current = items.Get(index);
                // An existing local is updated in place through Assign, so it keeps its own value
                // kind. For example, an Int16Value local narrows an incoming 32-bit value instead
                // of being replaced by it.
                if (current != null)
                {
                    current.Assign(value);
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

    private sealed class UInt16Value : NumericValue
    {
        private ushort value;

        public override StackValue Copy()
        {
            // The copy is an Int32Value holding the same number, not another UInt16Value.
            return new Int32Value(value);
        }

        public override ulong ToUInt64()
        {
            return value;
        }

        public override ushort ToUInt16()
        {
            return value;
        }

        public override int ToInt32()
        {
            return value;
        }

        public override uint ToUInt32()
        {
            return value;
        }

        public override sbyte ToSByte()
        {
            return (sbyte)value;
        }

        public override object ToObject()
        {
            return value;
        }

        public override void Assign(object newValue)
        {
            StackValue wrapped = newValue as StackValue;
            if (wrapped != null)
            {
                // Another StackValue supplies its own 16-bit conversion. Raw objects go through
                // Convert.ToUInt16, which throws OverflowException for values outside 0 to 65535.
                value = wrapped.ToUInt16();
            }
            else
            {
                value = Convert.ToUInt16(newValue);
            }
        }

        public override long ToInt64()
        {
            return value;
        }

        public override byte ToByte()
        {
            return (byte)value;
        }

        public override short ToInt16()
        {
            return (short)value;
        }

        public override char ToChar()
        {
            return (char)value;
        }

        public UInt16Value(ushort initialValue)
        {
            value = initialValue;
        }
    }

    private sealed class Int16Value : NumericValue
    {
        private short value;

        public override long ToInt64()
        {
            return value;
        }

        public override byte ToByte()
        {
            return (byte)value;
        }

        public override object ToObject()
        {
            return value;
        }

        public override sbyte ToSByte()
        {
            return (sbyte)value;
        }

        public override ushort ToUInt16()
        {
            // The cast reinterprets bits: -1 gives 65535.
            return (ushort)value;
        }

        public override char ToChar()
        {
            return (char)value;
        }

        public override int ToInt32()
        {
            return value;
        }

        public override ulong ToUInt64()
        {
            // The cast sign-extends before reinterpreting: -1 gives 18446744073709551615.
            return (ulong)value;
        }

        public override StackValue Copy()
        {
            // As with UInt16Value, the copy is widened to an Int32Value.
            return new Int32Value(value);
        }

        public override short ToInt16()
        {
            return value;
        }

        public override void Assign(object newValue)
        {
            StackValue wrapped = newValue as StackValue;
            if (wrapped != null)
            {
                value = wrapped.ToInt16();
            }
            else
            {
                value = Convert.ToInt16(newValue);
            }
        }

        public override uint ToUInt32()
        {
            // -1 gives 4294967295.
            return (uint)value;
        }

        public Int16Value(short initialValue)
        {
            value = initialValue;
        }
    }

    private sealed partial class SingleValue : NumericValue
    {
        private float floatValue;

        public override byte ToByte()
        {
            // The C# casts from float truncate toward zero: 2.9f gives 2, and -2.9f gives -2 for
            // the signed targets.
            return (byte)floatValue;
        }

        public override char ToChar()
        {
            return (char)floatValue;
        }

        public override object ToObject()
        {
            return floatValue;
        }

        public override int ToInt32()
        {
            return (int)floatValue;
        }

        public override ulong ToUInt64()
        {
            return (ulong)floatValue;
        }

        public override StackValue Copy()
        {
            return new SingleValue(floatValue);
        }

        public override short ToInt16()
        {
            return (short)floatValue;
        }

        public override bool ToBoolean()
        {
            // Any nonzero value gives true.
            return Convert.ToBoolean(floatValue);
        }

        public override ushort ToUInt16()
        {
            return (ushort)floatValue;
        }

        public override double ToDouble()
        {
            return floatValue;
        }

        public override long ToInt64()
        {
            return (long)floatValue;
        }

        public override void Assign(object newValue)
        {
            StackValue wrapped = newValue as StackValue;
            if (wrapped != null)
            {
                floatValue = wrapped.ToSingle();
            }
            else
            {
                floatValue = Convert.ToSingle(newValue);
            }
        }

        public override float ToSingle()
        {
            return floatValue;
        }

        public override sbyte ToSByte()
        {
            return (sbyte)floatValue;
        }

        public override uint ToUInt32()
        {
            return (uint)floatValue;
        }
    }

    /// <summary>
    /// Refers to one slot of an array rather than holding a value of its own, so reads and writes
    /// always see the array's current contents.
    /// </summary>
    private sealed class ArrayElementValue : StackValue
    {
        private int index;
        private System.Array array;

        static ArrayElementValue()
        {
            writers = new ConcurrentDictionary<Type, ValueWriter>();
        }

        public override void Assign(object value)
        {
            Type elementType = array.GetType().GetElementType();
            StackValue wrapped = value as StackValue;
            if (wrapped != null)
            {
                value = wrapped.ConvertTo(elementType).ToObject();
            }
            switch (Type.GetTypeCode(elementType))
            {
                case TypeCode.Char:
                    // Array.SetValue does not accept narrowing conversions, for example an int
                    // into a short[]. So integral and char elements are converted again to the
                    // exact element type. Other element types are stored as the value stands.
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

        public override StackValue Dereference()
        {
            // Takes a snapshot of the element's current value as a separate StackValue, typed by
            // the array's element type.
            return StackValue.Create(ToObject(), array.GetType().GetElementType());
        }

        public override nint ToIntPtr()
        {
            // Marshal.UnsafeAddrOfPinnedArrayElement does not pin the array, so the address only
            // stays valid while the caller keeps the array pinned.
            return Marshal.UnsafeAddrOfPinnedArrayElement(array, index);
        }

        public override object ToObject()
        {
            return array.GetValue(index);
        }

        public override StackValue Copy()
        {
            // Returns the same reference, so a copy still writes to the same array slot.
            return this;
        }

        public ArrayElementValue(object target, int elementIndex)
        {
            array = (System.Array)target;
            index = elementIndex;
        }

        private unsafe delegate void ValueWriter(void* source, System.Array target, int elementIndex);
        /// <summary>
        /// Maps a type to a ValueWriter delegate. The map is created once in the static constructor
        /// and can be shared across threads.
        /// </summary>
        private static ConcurrentDictionary<Type, ValueWriter> writers;
    }

    private sealed partial class Int32Value : NumericValue
    {
        private int intValue;

        public override int ToInt32()
        {
            return intValue;
        }

        public override ushort ToUInt16()
        {
            return (ushort)intValue;
        }

        public static StackValue MultiplyCheckedUnsigned(StackValue first, StackValue second)
        {
            // Both operands are widened to 64 bits, so the product of any two 32-bit unsigned
            // values fits without wrapping.
            ulong left = first.ToUInt32();
            ulong right = second.ToUInt32();
            ulong product = left * right;
            // Overflow shows as a difference from the low 32 bits: 65536 × 65536 = 4294967296
            // truncates to 0, so the result carries the nonzero code.
            return new OverflowCheckedValue(new Int32Value((int)product), product != (uint)product ? -996541175 : 0);
        }

        public static StackValue MultiplyChecked(StackValue first, StackValue second)
        {
            // Signed 32-bit operands widened to long can never overflow the 64-bit product.
            long left = first.ToInt32();
            long right = second.ToInt32();
            long product = left * right;
            // 65536 × 32768 = 2147483648 truncates to -2147483648, which differs from the product,
            // so the code is set. An in-range product gets code 0.
            return new OverflowCheckedValue(new Int32Value((int)product), product != (int)product ? 1922927650 : 0);
        }

        public static StackValue MultiplyCheckedB(StackValue first, StackValue second)
        {
            long left = first.ToInt32();
            long right = second.ToInt32();
            long product = left * right;
            // Same signed overflow test as MultiplyChecked, but reports a different nonzero code.
            return new OverflowCheckedValue(new Int32Value((int)product), product != (int)product ? -377029233 : 0);
        }

        public override double ToDouble()
        {
            return intValue;
        }
    }
}
