/*
 * Holds interpreter values for 32-bit integers, a shared boxed object and a raw memory address,
 * and supplies the integer arithmetic helpers. Int32Holder keeps one int and reinterprets it for
 * each narrower or wider conversion. Its static divide, remainder and multiply helpers read both
 * operands through the ValueHolder conversions and wrap the result in a new Int32Holder. The
 * flagged multiplies widen to 64 bits, keep the low 32 bits, and pair them with a per-method
 * constant only when the product did not fit. SharedBoxHolder forwards every access to one inner
 * box, and MemoryHolder reads and writes directly at a stored address.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.InteropServices;

public partial class OpcodeInterpreter
{
    private sealed partial class Int32Holder : OpcodeInterpreter.PrimitiveHolder
    {
        /// <summary>
        /// Accepts either another holder, read through its own ToInt32, or any object passed to
        /// Convert.ToInt32, which throws on values outside the int range and rounds fractional
        /// values to the nearest even integer (2.5 becomes 2).
        /// </summary>
        public override void SetValue(object value)
        {
            OpcodeInterpreter.ValueHolder other = value as OpcodeInterpreter.ValueHolder;
            if (other != null)
            {
                _value = other.ToInt32();
            }
            else
            {
                _value = System.Convert.ToInt32(value);
            }
        }

        /// <summary>
        /// Casting a negative int to ulong sign-extends it in an unchecked context, so -1 becomes
        /// 18446744073709551615 rather than 4294967295.
        /// </summary>
        public override ulong ToUInt64()
        {
            return (ulong)_value;
        }

        /// <summary>
        /// Both operands are reinterpreted as unsigned before dividing, so -2 divided by 2 gives
        /// 4294967294 / 2 = 2147483647, not -1. A divisor of zero throws DivideByZeroException.
        /// </summary>
        public static OpcodeInterpreter.ValueHolder DivideUnsigned(OpcodeInterpreter.ValueHolder left, OpcodeInterpreter.ValueHolder right)
        {
            uint dividend = left.ToUInt32();
            uint divisor = right.ToUInt32();
            return new OpcodeInterpreter.Int32Holder((int)(dividend / divisor));
        }

        /// <summary>
        /// Both operands are widened from uint to ulong, so the product of two 32-bit values can
        /// never overflow 64 bits. The result keeps only the low 32 bits; the flag is the constant
        /// when the high bits are nonzero and 0 otherwise. Example: -1 (4294967295) times 2 is
        /// 8589934590, stored as -2 with the flag set.
        /// </summary>
        public static OpcodeInterpreter.ValueHolder MultiplyUnsignedFlagged1(OpcodeInterpreter.ValueHolder left, OpcodeInterpreter.ValueHolder right)
        {
            ulong first = left.ToUInt32();
            ulong second = right.ToUInt32();
            ulong product = first * second;
            return new OpcodeInterpreter.OverflowResultHolder(new OpcodeInterpreter.Int32Holder((int)product), product != (uint)product ? 1342376096 : 0);
        }

        public static OpcodeInterpreter.ValueHolder MultiplyUnsignedFlagged2(OpcodeInterpreter.ValueHolder left, OpcodeInterpreter.ValueHolder right)
        {
            ulong first = left.ToUInt32();
            ulong second = right.ToUInt32();
            ulong product = first * second;
            return new OpcodeInterpreter.OverflowResultHolder(new OpcodeInterpreter.Int32Holder((int)product), product != (uint)product ? 213804617 : 0);
        }

        /// <summary>
        /// Signed counterpart of the unsigned flagged multiplies: it widens to long and sets the
        /// constant when the product does not survive a round trip through int. Example: 65536 *
        /// 65536 = 4294967296 truncates to 0, so the flag is set, while -1 * -1 = 1 gives flag 0.
        /// </summary>
        public static OpcodeInterpreter.ValueHolder MultiplyFlagged1(OpcodeInterpreter.ValueHolder left, OpcodeInterpreter.ValueHolder right)
        {
            long first = left.ToInt32();
            long second = right.ToInt32();
            long product = first * second;
            return new OpcodeInterpreter.OverflowResultHolder(new OpcodeInterpreter.Int32Holder((int)product), product != (int)product ? -1632781291 : 0);
        }

        public static OpcodeInterpreter.ValueHolder MultiplyFlagged2(OpcodeInterpreter.ValueHolder left, OpcodeInterpreter.ValueHolder right)
        {
            long first = left.ToInt32();
            long second = right.ToInt32();
            long product = first * second;
            return new OpcodeInterpreter.OverflowResultHolder(new OpcodeInterpreter.Int32Holder((int)product), product != (int)product ? 163562504 : 0);
        }

        public static OpcodeInterpreter.ValueHolder MultiplyUnsignedFlagged3(OpcodeInterpreter.ValueHolder left, OpcodeInterpreter.ValueHolder right)
        {
            ulong first = left.ToUInt32();
            ulong second = right.ToUInt32();
            ulong product = first * second;
            return new OpcodeInterpreter.OverflowResultHolder(new OpcodeInterpreter.Int32Holder((int)product), product != (uint)product ? 1107601924 : 0);
        }

        /// <summary>
        /// Keeps only the low 8 bits and reads them as signed, so 200 becomes -56.
        /// </summary>
        public override sbyte ToSByte()
        {
            return (sbyte)_value;
        }

        /// <summary>
        /// Returns an independent holder, so changes to the copy do not reach this one.
        /// </summary>
        public override OpcodeInterpreter.ValueHolder Copy()
        {
            return new OpcodeInterpreter.Int32Holder(_value);
        }

        /// <summary>
        /// Uses unsigned operands like DivideUnsigned, so -1 % 10 is 4294967295 % 10 = 5. A zero
        /// divisor throws DivideByZeroException.
        /// </summary>
        public static OpcodeInterpreter.ValueHolder RemainderUnsigned(OpcodeInterpreter.ValueHolder left, OpcodeInterpreter.ValueHolder right)
        {
            uint dividend = left.ToUInt32();
            uint divisor = right.ToUInt32();
            return new OpcodeInterpreter.Int32Holder((int)(dividend % divisor));
        }

        public static OpcodeInterpreter.ValueHolder MultiplyUnsignedFlagged4(OpcodeInterpreter.ValueHolder left, OpcodeInterpreter.ValueHolder right)
        {
            ulong first = left.ToUInt32();
            ulong second = right.ToUInt32();
            ulong product = first * second;
            return new OpcodeInterpreter.OverflowResultHolder(new OpcodeInterpreter.Int32Holder((int)product), product != (uint)product ? -173767160 : 0);
        }

        public static OpcodeInterpreter.ValueHolder MultiplyFlagged3(OpcodeInterpreter.ValueHolder left, OpcodeInterpreter.ValueHolder right)
        {
            long first = left.ToInt32();
            long second = right.ToInt32();
            long product = first * second;
            return new OpcodeInterpreter.OverflowResultHolder(new OpcodeInterpreter.Int32Holder((int)product), product != (int)product ? -753747440 : 0);
        }

        /// <summary>
        /// Any nonzero value, negative included, counts as true.
        /// </summary>
        public override bool ToBoolean()
        {
            return _value != 0;
        }

        public static OpcodeInterpreter.ValueHolder MultiplyUnsignedFlagged5(OpcodeInterpreter.ValueHolder left, OpcodeInterpreter.ValueHolder right)
        {
            ulong first = left.ToUInt32();
            ulong second = right.ToUInt32();
            ulong product = first * second;
            return new OpcodeInterpreter.OverflowResultHolder(new OpcodeInterpreter.Int32Holder((int)product), product != (uint)product ? 1778451623 : 0);
        }

        public static OpcodeInterpreter.ValueHolder MultiplyUnsignedFlagged6(OpcodeInterpreter.ValueHolder left, OpcodeInterpreter.ValueHolder right)
        {
            ulong first = left.ToUInt32();
            ulong second = right.ToUInt32();
            ulong product = first * second;
            return new OpcodeInterpreter.OverflowResultHolder(new OpcodeInterpreter.Int32Holder((int)product), product != (uint)product ? -1482310630 : 0);
        }

        /// <summary>
        /// The implicit int-to-float conversion can round large magnitudes; 16777217 becomes
        /// 16777216.
        /// </summary>
        public override float ToSingle()
        {
            return _value;
        }

        public static OpcodeInterpreter.ValueHolder MultiplyFlagged4(OpcodeInterpreter.ValueHolder left, OpcodeInterpreter.ValueHolder right)
        {
            long first = left.ToInt32();
            long second = right.ToInt32();
            long product = first * second;
            return new OpcodeInterpreter.OverflowResultHolder(new OpcodeInterpreter.Int32Holder((int)product), product != (int)product ? 422757508 : 0);
        }

        /// <summary>
        /// Keeps only the low 8 bits, so 300 becomes 44 and -1 becomes 255.
        /// </summary>
        public override byte ToByte()
        {
            return (byte)_value;
        }

        public static OpcodeInterpreter.ValueHolder MultiplyFlagged5(OpcodeInterpreter.ValueHolder left, OpcodeInterpreter.ValueHolder right)
        {
            long first = left.ToInt32();
            long second = right.ToInt32();
            long product = first * second;
            return new OpcodeInterpreter.OverflowResultHolder(new OpcodeInterpreter.Int32Holder((int)product), product != (int)product ? 1580478998 : 0);
        }

        /// <summary>
        /// Keeps the low 16 bits, so -1 becomes 65535.
        /// </summary>
        public override ushort ToUInt16()
        {
            return (ushort)_value;
        }

        public override int ToInt32()
        {
            return _value;
        }

        public override char ToChar()
        {
            return (char)_value;
        }

        /// <summary>
        /// Signed division truncates toward zero: -7 / 2 is -3. A zero divisor throws
        /// DivideByZeroException, and int.MinValue / -1 throws OverflowException.
        /// </summary>
        public static OpcodeInterpreter.ValueHolder Divide(OpcodeInterpreter.ValueHolder left, OpcodeInterpreter.ValueHolder right)
        {
            int dividend = left.ToInt32();
            int divisor = right.ToInt32();
            return new OpcodeInterpreter.Int32Holder(dividend / divisor);
        }

        public static OpcodeInterpreter.ValueHolder MultiplyUnsignedFlagged7(OpcodeInterpreter.ValueHolder left, OpcodeInterpreter.ValueHolder right)
        {
            ulong first = left.ToUInt32();
            ulong second = right.ToUInt32();
            ulong product = first * second;
            return new OpcodeInterpreter.OverflowResultHolder(new OpcodeInterpreter.Int32Holder((int)product), product != (uint)product ? 2124517140 : 0);
        }

        public static OpcodeInterpreter.ValueHolder MultiplyFlagged6(OpcodeInterpreter.ValueHolder left, OpcodeInterpreter.ValueHolder right)
        {
            long first = left.ToInt32();
            long second = right.ToInt32();
            long product = first * second;
            return new OpcodeInterpreter.OverflowResultHolder(new OpcodeInterpreter.Int32Holder((int)product), product != (int)product ? 958729820 : 0);
        }

        /// <summary>
        /// Reinterprets the bits, so -1 becomes 4294967295.
        /// </summary>
        public override uint ToUInt32()
        {
            return (uint)_value;
        }

        public Int32Holder(int value)
        {
            _value = value;
        }
    }

    /// <summary>
    /// The three int getters return their fields unchanged; GetFlagValue widens the stored byte to
    /// uint, so its result is always between 0 and 255.
    /// </summary>
    private sealed class ExceptionHandlerRecord
    {
        private int firstValue;
        private int secondValue;
        private int thirdValue;
        private byte flagValue;

        public int GetFirstValue()
        {
            return firstValue;
        }

        public int GetThirdValue()
        {
            return thirdValue;
        }

        public int GetSecondValue()
        {
            return secondValue;
        }

        public uint GetFlagValue()
        {
            return flagValue;
        }
    }

    private partial class SharedBoxHolder : OpcodeInterpreter.ValueHolder
    {
        /// <summary>
        /// Every read and write is forwarded to this one box, so all holders sharing it observe the
        /// same value.
        /// </summary>
        private OpcodeInterpreter.ObjectBox inner;
        private static System.Collections.Concurrent.ConcurrentDictionary<System.Type, OpcodeInterpreter.SharedBoxHolder.AddressReader> readers;

        public override unsafe void WriteTo(void* address, System.Type type)
        {
            inner.WriteTo(address);
        }

        public override void SetFieldValue(System.Reflection.FieldInfo field, object value)
        {
            inner.SetFieldValue(field, value);
        }

        public override object GetValue()
        {
            return inner.GetValue();
        }

        /// <summary>
        /// Returns the same instance instead of a new one, so copies made by the interpreter keep
        /// sharing the inner box rather than taking a snapshot.
        /// </summary>
        public override OpcodeInterpreter.ValueHolder Copy()
        {
            return this;
        }

        /// <summary>
        /// The dictionary is created once per process and is concurrent, so several threads can use
        /// it without extra locking.
        /// </summary>
        static SharedBoxHolder()
        {
            readers = new System.Collections.Concurrent.ConcurrentDictionary<System.Type, OpcodeInterpreter.SharedBoxHolder.AddressReader>();
        }

        /// <summary>
        /// A wrapped holder is first converted to the box's own value type, so the box always
        /// receives a value of the type it reports.
        /// </summary>
        public override void SetValue(object value)
        {
            OpcodeInterpreter.ValueHolder wrapped = value as OpcodeInterpreter.ValueHolder;
            if (wrapped != null)
            {
                value = wrapped.ConvertTo(inner.GetValueType()).GetValue();
            }
            inner.SetValue(value);
        }

        public override object GetFieldValue(System.Reflection.FieldInfo field)
        {
            return inner.GetFieldValue(field);
        }

        private unsafe delegate nint AddressReader(void* address);
    }

    private sealed class ObjectStore : OpcodeInterpreter.ValueStore
    {
        private object storedValue;

        public override void Set(object value)
        {
            storedValue = value;
        }

        public ObjectStore()
        {
        }

        public override object Get()
        {
            return storedValue;
        }
    }

    private sealed partial class MemoryHolder : OpcodeInterpreter.ValueHolder
    {
        /// <summary>
        /// _type describes the value stored at _address; the holder does not own that memory, and
        /// each accessor below reads it directly on every call.
        /// </summary>
        private System.Type _type;
        private nint _address;
        private static System.Collections.Concurrent.ConcurrentDictionary<System.Type, OpcodeInterpreter.MemoryHolder.AddressReader> readers;

        /// <summary>
        /// Routes through this holder's own ToInt32 or ToInt64, so the pointer-sized value is read
        /// from the memory at _address.
        /// </summary>
        public override nint ToNativeInt()
        {
            long address;
            // When PointerSize is 4, the address comes from a 32-bit read that is sign-extended to
            // long. Otherwise ToInt64 supplies it.
            if (OpcodeInterpreter.ValueHolder.PointerSize == 4)
            {
                address = ToInt32();
            }
            else
            {
                address = ToInt64();
            }
            return new System.IntPtr(address);
        }

        /// <summary>
        /// Reads eight bytes as a signed long and reinterprets the bits as unsigned.
        /// </summary>
        public override unsafe ulong ToUInt64()
        {
            return (ulong)(*(long*)(void*)(System.IntPtr)_address);
        }

        public override unsafe double ToDouble()
        {
            return *(double*)(void*)(System.IntPtr)_address;
        }

        public override unsafe uint ToUInt32()
        {
            return *(uint*)(void*)(System.IntPtr)_address;
        }

        public override unsafe int ToInt32()
        {
            return *(int*)(void*)(System.IntPtr)_address;
        }

        /// <summary>
        /// The copy points at the same address, so writes through either holder change the same
        /// memory.
        /// </summary>
        public override OpcodeInterpreter.ValueHolder Copy()
        {
            return new OpcodeInterpreter.MemoryHolder(_type, _address);
        }

        /// <summary>
        /// Reads two bytes, the width of a UTF-16 char.
        /// </summary>
        public override unsafe char ToChar()
        {
            return (char)(*(ushort*)(void*)(System.IntPtr)_address);
        }

        /// <summary>
        /// Wrapped holders are converted to _type before writing. Only value types are written; a
        /// reference type causes ArgumentException. StructureToPtr is called with fDeleteOld false,
        /// so whatever structure was previously at the address is not released first.
        /// </summary>
        public override void SetValue(object value)
        {
            OpcodeInterpreter.ValueHolder wrapped = value as OpcodeInterpreter.ValueHolder;
            if (wrapped != null)
            {
                value = wrapped.ConvertTo(_type).GetValue();
            }
            if (!_type.IsValueType)
            {
                throw new System.ArgumentException();
            }
            System.Runtime.InteropServices.Marshal.StructureToPtr(value, _address, false);
        }

        /// <summary>
        /// Reads two bytes as a signed short, so 0xFFFF at the address gives -1.
        /// </summary>
        public override unsafe short ToInt16()
        {
            return *(short*)(void*)(System.IntPtr)_address;
        }
    }
}
