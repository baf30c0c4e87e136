/*
 * Implements interpreter stack values that hold primitives and object pins. UnmanagedValue reads
 * and writes a typed slot at a raw native address, so every copy shares one memory location.
 * UInt64Value and SingleValue keep their number inline and convert it with plain casts.
 * PinnedObjectValue only pins its object once Assign runs with a non-null target; after that,
 * ConvertTo to IntPtr, UIntPtr or a pointer type yields the fixed address. Int64Value gains an
 * unsigned multiply that reports overflow through an extra code returned beside the result.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

public partial class MethodInterpreter
{
    private sealed partial class UnmanagedValue : StackValue
	{
        /// <summary>
        /// Delegate type over two untyped pointers; the static per-Type map created below stores
        /// one of these for each key.
        /// </summary>
        private unsafe delegate void D8AE1809(void* first, void* second);
        /// <summary>
        /// A StackValue source is first converted to the slot's type, then read out as a boxed
        /// object. Only then is it written to the address, either by marshalling for value types or
        /// by the per-type-code switch.
        /// </summary>
        public override unsafe void Assign(object value)
        {
            StackValue other = value as StackValue;
            if (other != null)
            {
                // For example, an integer stack value assigned into a double slot arrives here as
                // a boxed double.
                value = other.ConvertTo(valueType).ToObject();
            }
            if (valueType.IsValueType)
            {
                // Passing false for fDeleteOld means the previous contents at the address are
                // overwritten without being destroyed first.
                Marshal.StructureToPtr(value, location, false);
                return;
            }
            switch (Type.GetTypeCode(valueType))
            {
                case TypeCode.Char:
                    *(char*) location = Convert.ToChar(value);
                    return;
                case TypeCode.SByte:
                    *(sbyte*) location = Convert.ToSByte(value);
                    return;
                case TypeCode.Byte:
                    *(byte*) location = Convert.ToByte(value);
                    return;
                case TypeCode.Int16:
                    *(short*) location = Convert.ToInt16(value);
                    return;
                case TypeCode.UInt16:
                    *(ushort*) location = Convert.ToUInt16(value);
                    return;
                case TypeCode.Int32:
                    *(int*) location = Convert.ToInt32(value);
                    return;
                case TypeCode.UInt32:
                    *(int*) location = (int) Convert.ToUInt32(value);
                    return;
                case TypeCode.Int64:
                    *(long*) location = Convert.ToInt64(value);
                    return;
                case TypeCode.UInt64:
                    *(long*) location = (long) Convert.ToUInt64(value);
                    return;
                case TypeCode.Single:
                    *(float*) location = Convert.ToSingle(value);
                    return;
                case TypeCode.Double:
                    *(double*) location = Convert.ToDouble(value);
                    return;
                default:
                    // Any other type code, such as Boolean, Decimal or Object, is rejected.
                    throw new ArgumentException();
            }
        }
        /// <summary>
        /// Creates an empty thread-safe map from Type to the two-pointer delegate, shared by all
        /// instances.
        /// </summary>
        static UnmanagedValue()
        {
            K899D69F = new ConcurrentDictionary<Type, D8AE1809>();
        }
        public override unsafe ushort ToUInt16()
        {
            return *(ushort*) location;
        }
        public override unsafe object ToObject()
        {
            if (valueType.IsValueType)
            {
                // PtrToStructure builds a new boxed instance from the bytes, so later writes to
                // the address do not change the returned object.
                return Marshal.PtrToStructure(location, valueType);
            }
            switch (Type.GetTypeCode(valueType))
            {
                case TypeCode.Char:
                    // A char is read as its 16-bit code unit, matching the two-byte write in
                    // Assign.
                    return (char)(*(ushort*) location);
                case TypeCode.SByte:
                    return (*(sbyte*) location);
                case TypeCode.Byte:
                    return *(byte*) location;
                case TypeCode.Int16:
                    return *(short*) location;
                case TypeCode.UInt16:
                    return (*(ushort*) location);
                case TypeCode.Int32:
                    return (*(int*) location);
                case TypeCode.UInt32:
                    return (*(uint*) location);
                case TypeCode.Int64:
                    return (*(long*) location);
                case TypeCode.UInt64:
                    // Reads the eight bytes as signed and reinterprets them, so all-ones bytes
                    // return 18446744073709551615.
                    return (ulong)(*(long*) location);
                case TypeCode.Single:
                    return (*(float*) location);
                case TypeCode.Double:
                    return (*(double*) location);
                default:
                    throw new ArgumentException();
            }
        }
        public override unsafe byte ToByte()
        {
            return *(byte*) location;
        }
        public override unsafe sbyte ToSByte()
        {
            return *(sbyte*) location;
        }
        public override System.IntPtr ToIntPtr()
        {
            // When PointerSize is 4, only four bytes are read and sign-extended. Otherwise eight
            // bytes are read.
            long value = PointerSize == 4 ? ToInt32() : ToInt64();
            // Example: with 4-byte pointers and slot bytes FFFFFFFF, ToInt32 gives -1, which
            // widens to -1 and becomes IntPtr -1.
            return new System.IntPtr(value);
        }
        public override unsafe long ToInt64()
        {
            return *(long*) location;
        }
        public override unsafe float ToSingle()
        {
            return *(float*) location;
        }
        public override unsafe double ToDouble()
        {
            return *(double*) location;
        }
        public override StackValue Copy()
        {
            // The copy points at the same address, so a write through either value is seen by
            // both; neither owns or frees the memory.
            return new UnmanagedValue(valueType, location);
        }
        public override unsafe char ToChar()
        {
            return (char)(*(ushort*) location);
        }
        public override unsafe short ToInt16()
        {
            return *(short*) location;
        }
        /// <summary>
        /// The type arrives as object and is cast, so passing anything other than a Type throws
        /// InvalidCastException.
        /// </summary>
        public UnmanagedValue(object type, nint address)
        {
            valueType = (Type) type;
            location = address;
        }
    }
    private sealed class UInt64Value : StackValue
	{
		private ulong value;
        public override byte ToByte()
        {
            // Narrowing casts keep only the low bits: a value of 300 gives byte 44.
            return (byte) value;
        }
        public override StackValue ConvertTo(Type type)
        {
            // Float and double are handled here so the conversion starts from the unsigned value:
            // 18446744073709551615 becomes about 1.8447E19, not -1.
            if (type == typeof(float))
            {
                return new SingleValue((float) value);
            }
            if (type == typeof(double))
            {
                return new DoubleValue(value);
            }
            return base.ConvertTo(type);
        }
        public override uint ToUInt32()
        {
            return (uint) value;
        }
        public override void Assign(object source)
        {
            StackValue other = source as StackValue;
            if (other != null)
            {
                // Takes the other value through its own ToUInt64; non-stack sources go through
                // Convert.ToUInt64, which throws OverflowException for negatives such as -1.
                value = other.ToUInt64();
                return;
            }
            value = Convert.ToUInt64(source);
        }
        public override object ToObject()
        {
            return value;
        }
        public override ulong ToUInt64()
        {
            return value;
        }
        public override sbyte ToSByte()
        {
            return (sbyte) value;
        }
        public override long ToInt64()
        {
            return (long) value;
        }
        public override ushort ToUInt16()
        {
            return (ushort) value;
        }
        public override short ToInt16()
        {
            return (short) value;
        }
        public override StackValue Copy()
        {
            // The copy is an Int64Value holding the same 64 bits read as signed, so
            // 18446744073709551615 is copied as -1.
            return new Int64Value((long) value);
        }
        public override int ToInt32()
        {
            return (int) value;
        }

        public UInt64Value(ulong value)
        {
            this.value = value;
        }
    }
    private sealed class SingleValue : NumericValue
	{
        private float value;
        public override byte ToByte()
        {
            // Float-to-integer casts truncate toward zero, so 3.9f gives 3.
            return (byte) value;
        }
        public override float ToSingle()
        {
            return value;
        }
        public override sbyte ToSByte()
        {
            return (sbyte) value;
        }
        public override bool ToBoolean()
        {
            // Any nonzero float, NaN included, converts to true; only 0 and -0 give false.
            return Convert.ToBoolean(value);
        }
        public override uint ToUInt32()
        {
            return (uint) value;
        }
        public override int ToInt32()
        {
            return (int) value;
        }
        public override ushort ToUInt16()
        {
            return (ushort) value;
        }
        public override long ToInt64()
        {
            return (long) value;
        }
        public override object ToObject()
        {
            return value;
        }
        public override ulong ToUInt64()
        {
            return (ulong) value;
        }
        public override void Assign(object source)
        {
            StackValue other = source as StackValue;
            if (other != null)
            {
                value = other.ToSingle();
                return;
            }
            // Convert.ToSingle also parses strings and throws for sources that are not
            // IConvertible.
            value = Convert.ToSingle(source);
        }
        public override StackValue Copy()
        {
            return new SingleValue(value);
        }
        public override short ToInt16()
        {
            return (short) value;
        }
        public override char ToChar()
        {
            // The value goes through ushort first so that char gets the same 16-bit truncation as
            // ToUInt16.
            return (char) (ushort) value;
        }
        public override double ToDouble()
        {
            return value;
        }
        public SingleValue(float value)
        {
            this.value = value;
        }
    }
	private sealed class PinnedObjectValue : ObjectValue
	{
        /// <summary>
        /// The pin handle; it is only allocated once Assign has stored a non-null object.
        /// </summary>
        private GCHandle handle;
        public override MethodInterpreter.StackValue Copy()
        {
            // The copy receives the same GCHandle value. Freeing it through either holder, with
            // ReleasePin or Assign, releases the pin for both.
            return new MethodInterpreter.PinnedObjectValue(ToObject(), handle);
        }
        public override void ReleasePin()
        {
            // The IsAllocated check lets a value that was never pinned be released without Free
            // throwing.
            if (handle.IsAllocated) handle.Free();
        }
        public override void Assign(object value)
        {
            // Order matters: the new value is stored first, then the old pin is dropped, then the
            // new target is pinned. A null target leaves the value unpinned. GCHandle.Alloc with
            // Pinned throws ArgumentException for objects that cannot be pinned.
            base.Assign(value);
            if (handle.IsAllocated) handle.Free();
			object target = ToObject();
			if (target != null)
			{
				handle = GCHandle.Alloc(target, GCHandleType.Pinned);
			}
        }
        private PinnedObjectValue(object value, GCHandle existingHandle) : base(value)
        {
			handle = existingHandle;
        }
        private unsafe void* GetPinnedAddress()
        {
			// For a pinned array, AddrOfPinnedObject returns the address of its first element.
			return handle.AddrOfPinnedObject().ToPointer();
        }
        /// <summary>
        /// IntPtr, UIntPtr and every pointer type all receive the pinned address. Assign must have
        /// pinned a target first, since AddrOfPinnedObject throws on an unallocated handle.
        /// </summary>
        public override unsafe StackValue ConvertTo(Type type)
        {
            if (type == typeof (IntPtr))
            {
                return new NativeIntValue ((IntPtr) GetPinnedAddress());
            }
            if (type == typeof (UIntPtr))
            {
                return new NativeUIntValue ((UIntPtr) GetPinnedAddress());
            }
            if (type.IsPointer)
            {
                return new NativeIntValue ((IntPtr) GetPinnedAddress());
            }
            return base.ConvertTo(type);
        }
        public PinnedObjectValue(object value) : base(value)
        {
        }
    }
    private sealed partial class Int64Value : NumericValue
	{
		private Int64 number;
        public override object ToObject()
        {
            return number;
        }
		public static StackValue MultiplyCheckedUnsigned3(StackValue left, StackValue right)
		{
			// Both operands are read through ToUInt64, so each value's own conversion decides how
			// a negative input enters the multiply.
			ulong leftValue = left.ToUInt64();
			ulong rightValue = right.ToUInt64();
			WideProduct product = new WideProduct();
			product.MultiplyUnsigned(leftValue, rightValue);
			// The result holds Low reinterpreted as Int64. Any nonzero High attaches the
			// flag code; otherwise the code is 0.
			return new OverflowCheckedValue(new Int64Value ((Int64) product.Low), product.High != 0UL ? 346690614 : 0);
		}
	}
}
