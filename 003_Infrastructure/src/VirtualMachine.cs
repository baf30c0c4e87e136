/*
 * Runtime pieces of a virtual machine. An int value type has multiply helpers that pair a
 * truncated 32-bit product with a status code. A growable array-backed list also serves as a
 * stack. A frame keeps reserved local slots below an operand stack. A native-memory holder zeroes
 * blocks and frees them together. A double value has narrowing conversions, and a pointer value
 * reads integers through a raw address. LocalFrame and LocalMemory both keep their contents in
 * ValueList, so the list's growth and empty-stack exceptions apply to them.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

public partial class VirtualMachine
{
    /// <summary>
    /// 32-bit integer value.
    /// </summary>
    private sealed partial class IntValue : NumericValue
    {
        /// <summary>
        /// Both operands are widened to 64 bits so the full product is exact, then cut to 32 bits.
        /// The code is nonzero only when high bits were lost: 0x10000 * 0x10000 = 0x100000000
        /// truncates to 0 and is flagged.
        /// </summary>
        public static VmValue MultiplyUnsigned(VmValue left, VmValue right)
        {
            ulong product = (ulong)left.ToUInt32() * right.ToUInt32();
            return new ArithmeticResult(new IntValue((int)product), product != (uint)product ? -88095946 : 0);
        }

        /// <summary>
        /// Narrowing keeps only the low bits, so 300 (0x12C) becomes 44.
        /// </summary>
        public override sbyte ToSByte()
        {
            return (sbyte)_value;
        }

        public override ushort ToUInt16()
        {
            return (ushort)_value;
        }

        /// <summary>
        /// Every int is exactly representable as a double, so nothing is lost here.
        /// </summary>
        public override double ToDouble()
        {
            return _value;
        }

        /// <summary>
        /// Signed variant: the 64-bit product is compared with its 32-bit truncation. 65536 * 32768
        /// = 2^31 wraps to int.MinValue and gets the nonzero code, while -2 * 3 = -6 fits and gets
        /// 0.
        /// </summary>
        public static VmValue MultiplySigned(VmValue left, VmValue right)
        {
            long product = (long)left.ToInt32() * right.ToInt32();
            return new ArithmeticResult(new IntValue((int)product), product != (int)product ? -910945264 : 0);
        }

        public override char ToChar()
        {
            return (char)_value;
        }

        /// <summary>
        /// Ints above 2^24 in magnitude may be rounded, because a float has a 24-bit significand.
        /// </summary>
        public override float ToSingle()
        {
            return _value;
        }

        /// <summary>
        /// Same widening and truncation as MultiplyUnsigned; only the nonzero code differs.
        /// </summary>
        public static VmValue MultiplyUnsignedChecked(VmValue left, VmValue right)
        {
            ulong product = (ulong)left.ToUInt32() * right.ToUInt32();
            return new ArithmeticResult(new IntValue((int)product), product != (uint)product ? 922983745 : 0);
        }

        public override short ToInt16()
        {
            return (short)_value;
        }

        /// <summary>
        /// Same computation as MultiplyUnsigned with its own nonzero code.
        /// </summary>
        public static VmValue MultiplyUnsignedOverflow(VmValue left, VmValue right)
        {
            ulong product = (ulong)left.ToUInt32() * right.ToUInt32();
            return new ArithmeticResult(new IntValue((int)product), product != (uint)product ? 153648905 : 0);
        }

        public IntValue(int value)
        {
            _value = value;
        }
    }

    /// <summary>
    /// Growable list that is also used as a stack.
    /// </summary>
    private sealed class ValueList<T>
    {
        /// <summary>
        /// Number of live items, which sit at the front of _items; the rest of the array is spare
        /// capacity.
        /// </summary>
        private int _count;
        private T[] _items;

        private void EnsureCapacity(int min)
        {
            if (_items.Length >= min)
            {
                return;
            }

            // Capacity starts at 4 and then doubles, is capped at 0x7FEFFFFF, and is raised to min
            // if still short. For example, length 4 with min 5 grows to 8.
            int newCapacity = _items.Length == 0 ? 4 : _items.Length * 2;
            if (newCapacity > 0x7FEFFFFF)
            {
                newCapacity = 0x7FEFFFFF;
            }

            if (newCapacity < min)
            {
                newCapacity = min;
            }

            Array.Resize(ref _items, newCapacity);
        }

        public T Pop()
        {
            if (_count == 0)
            {
                throw new IndexOutOfRangeException();
            }

            int index = _count - 1;
            T item = _items[index];
            _count = index;
            // Clearing the vacated slot drops the list's reference to the popped item.
            _items[_count] = default(T);
            return item;
        }

        public void Clear()
        {
            if (_count > 0)
            {
                Array.Clear(_items, 0, _count);
                _count = 0;
            }
        }

        public T Peek()
        {
            if (_count == 0)
            {
                throw new IndexOutOfRangeException();
            }

            return _items[_count - 1];
        }

        /// <summary>
        /// Later items shift left by one to close the gap, keeping their order.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (index >= _count)
            {
                throw new IndexOutOfRangeException();
            }

            _count--;
            if (index < _count)
            {
                Array.Copy(_items, index + 1, _items, index, _count - index);
            }
        }

        public void Insert(int index, T item)
        {
            if (index > _items.Length)
            {
                throw new IndexOutOfRangeException();
            }

            if (_items.Length == _count)
            {
                EnsureCapacity(_count + 1);
            }

            // Items from index onward move up one slot so the new item can go in without
            // overwriting them.
            if (index < _count)
            {
                Array.Copy(_items, index, _items, index + 1, _count - index);
            }

            _items[index] = item;
            _count++;
        }

        public int IndexOf(T item)
        {
            // Only the live prefix is searched, so stale entries in spare capacity are never
            // matched; the result is -1 when absent.
            return Array.IndexOf(_items, item, 0, _count);
        }

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= _count)
                {
                    throw new IndexOutOfRangeException();
                }

                return _items[index];
            }
            set
            {
                if (index < 0 || index >= _count)
                {
                    throw new IndexOutOfRangeException();
                }

                _items[index] = value;
            }
        }

        public int GetCount()
        {
            return _count;
        }

        /// <summary>
        /// Grows only when the array is exactly full, so amortised pushes stay cheap.
        /// </summary>
        public void Push(T item)
        {
            if (_items.Length == _count)
            {
                EnsureCapacity(_count + 1);
            }

            _items[_count] = item;
            _count++;
        }

        public ValueList()
        {
            // Starts empty, so the first Push grows the array to 4.
            _items = new T[0];
        }
    }

    /// <summary>
    /// Frame of value slots with a number of reserved locals.
    /// </summary>
    private sealed class LocalFrame : VmStorage
    {
        /// <summary>
        /// Slots 0 to _localCount-1 of _values hold locals; anything above them is the operand
        /// stack.
        /// </summary>
        private int _localCount;
        private ValueList<VmValue> _values;

        public LocalFrame()
        {
            _values = new ValueList<VmValue>();
        }

        public override object GetObject()
        {
            return this;
        }

        public override void Allocate(object size)
        {
            // A negative size pops that many values, so -3 removes the top three. A positive size
            // sets the local count and inserts that many null slots at the front, which pushes
            // existing values up above the new locals.
            int count = Convert.ToInt32(size);
            if (count < 0)
            {
                while (count != 0)
                {
                    _values.Pop();
                    count++;
                }

                return;
            }

            _localCount = count;
            for (int i = 0; i < _localCount; i++)
            {
                _values.Insert(0, null);
            }
        }

        public void Push(VmValue value)
        {
            _values.Push(value);
        }

        public VmValue Peek()
        {
            return _values.Peek();
        }

        public VmValue this[int index]
        {
            get
            {
                if (index < 0)
                {
                    // Negative indices count from the top, so -1 is the most recently pushed
                    // value.
                    index += _values.GetCount();
                }

                return _values[index];
            }
            set
            {
                // A negative-index write replaces the slot outright.
                if (index < 0)
                {
                    index += _values.GetCount();
                    _values[index] = value;
                    return;
                }

                // An empty slot receives the value object itself. An occupied slot keeps its
                // object and takes the new contents through Assign, so the object already in the
                // slot is changed in place rather than swapped.
                VmValue current = _values[index];
                if (current == null)
                {
                    _values[index] = value;
                }
                else
                {
                    current.Assign(value);
                }
            }
        }

        /// <summary>
        /// Calls Release on each non-null local but leaves the slots in place.
        /// </summary>
        public void ReleaseLocals()
        {
            for (int i = 0; i < _localCount; i++)
            {
                VmValue value = _values[i];
                if (value != null)
                {
                    value.Release();
                }
            }
        }

        public void TrimToLocals()
        {
            // Pops the whole operand stack, leaving just the locals.
            while (_values.GetCount() > _localCount)
            {
                _values.Pop();
            }
        }

        public VmValue Pop()
        {
            return _values.Pop();
        }

        public int GetCount()
        {
            return _values.GetCount();
        }
    }

    /// <summary>
    /// Zero-filled native memory blocks that are freed together.
    /// </summary>
    private sealed class LocalMemory : VmStorage
    {
        /// <summary>
        /// Addresses of native blocks owned by this holder and freed by FreeAll.
        /// </summary>
        private ValueList<IntPtr> _allocations = new ValueList<IntPtr>();

        public override unsafe void Allocate(object size)
        {
            // size must be a boxed IntPtr; unboxing any other type here throws
            // InvalidCastException.
            IntPtr memory = Marshal.AllocHGlobal((IntPtr)size);
            // Tracked before zeroing, so FreeAll releases the block even if the zeroing step
            // fails.
            _allocations.Push(memory);
            byte* bytes = (byte*)memory.ToPointer();
            int length = ((IntPtr)size).ToInt32();
            int offset = 0;
            // Zeroes in 8-byte steps, then 4, then single bytes; 13 bytes are cleared as 8 + 4 +
            // 1.
            while (offset < length)
            {
                int remaining = length - offset;
                if (remaining >= 8)
                {
                    *(long*)(bytes + offset) = 0;
                    offset += 8;
                }
                else if (remaining >= 4)
                {
                    *(int*)(bytes + offset) = 0;
                    offset += 4;
                }
                else
                {
                    bytes[offset] = 0;
                    offset++;
                }
            }
        }

        public void Track(IntPtr memory)
        {
            // Adopts a block allocated elsewhere. FreeAll releases it with FreeHGlobal, so it must
            // come from AllocHGlobal.
            _allocations.Push(memory);
        }

        public void FreeAll()
        {
            // Blocks are freed newest first, and the list ends empty so a second call does
            // nothing.
            while (_allocations.GetCount() != 0)
            {
                Marshal.FreeHGlobal(_allocations.Pop());
            }
        }

        public override object GetObject()
        {
            // Returns the most recently added block and throws when none are tracked.
            return _allocations.Peek();
        }
    }

    /// <summary>
    /// Double precision floating point value.
    /// </summary>
    private sealed partial class DoubleValue : NumericValue
    {
        private double _value;

        public override double ToDouble()
        {
            return _value;
        }

        public override void Assign(object value)
        {
            VmValue other = value as VmValue;
            if (other != null)
            {
                _value = other.ToDouble();
            }
            else
            {
                _value = (double)value;
            }
        }

        public override ushort ToUInt16()
        {
            return (ushort)_value;
        }

        public override VmValue Clone()
        {
            return new DoubleValue(_value);
        }

        public override sbyte ToSByte()
        {
            return (sbyte)_value;
        }

        public override long ToInt64()
        {
            // Casts truncate toward zero: 2.9 becomes 2 and -2.9 becomes -2.
            return (long)_value;
        }

        public override uint ToUInt32()
        {
            return (uint)_value;
        }

        public override object ToObject()
        {
            return _value;
        }

        public override ulong ToUInt64()
        {
            return (ulong)_value;
        }

        public override short ToInt16()
        {
            return (short)_value;
        }

        public override char ToChar()
        {
            // Goes through ushort because char is a 16-bit unsigned code unit.
            return (char)(ushort)_value;
        }

        public override float ToSingle()
        {
            return (float)_value;
        }

        public override int ToInt32()
        {
            return (int)_value;
        }

        public override bool ToBoolean()
        {
            // True for any nonzero value, so 0.5 is true while 0.0 and -0.0 are false.
            return Convert.ToBoolean(_value);
        }

        public override byte ToByte()
        {
            return (byte)_value;
        }
    }

    /// <summary>
    /// Value read through a native address.
    /// </summary>
    private sealed partial class PointerValue : VmValue
    {
        private Type _type;
        private IntPtr _address;
        private static ConcurrentDictionary<Type, PointerValue.Accessor> s_accessors;

        public override unsafe ulong ToUInt64()
        {
            // Reads 8 bytes at _address as a long and reinterprets the bits as ulong, so the
            // address must point to at least 8 readable bytes.
            return (ulong)(*(long*)(void*)_address);
        }

        public override unsafe uint ToUInt32()
        {
            // Reads 4 bytes at _address with no check on the address.
            return *(uint*)(void*)_address;
        }

        public override unsafe int ToInt32()
        {
            return *(int*)(void*)_address;
        }
    }
}
