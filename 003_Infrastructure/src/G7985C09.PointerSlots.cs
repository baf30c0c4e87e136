using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

public partial class G7985C09
{
    private sealed partial class AD2B2595 : O89AD2BA
	{
        private unsafe delegate void D8AE1809(void* first, void* second);
        public override unsafe void PDA1EA38(object value)
        {
            // A holder argument is first converted to this slot's declared type and then boxed, so
            // the raw write below receives a value of that type rather than the other holder's own
            // representation.
            O89AD2BA other = value as O89AD2BA;
            if (other != null)
            {
                value = other.M8B970B7(FBB91A22).AEAF2E86();
            }
            // Structs are marshalled into the unmanaged slot as a whole; the false argument means
            // the slot's previous contents are not destroyed before being overwritten.
            if (FBB91A22.IsValueType)
            {
                Marshal.StructureToPtr(value, G7AC7B9D, false);
                return;
            }
            switch (Type.GetTypeCode(FBB91A22))
            {
                case TypeCode.Char:
                    *(char*) G7AC7B9D = Convert.ToChar(value);
                    return;
                case TypeCode.SByte:
                    *(sbyte*) G7AC7B9D = Convert.ToSByte(value);
                    return;
                case TypeCode.Byte:
                    *(byte*) G7AC7B9D = Convert.ToByte(value);
                    return;
                case TypeCode.Int16:
                    *(short*) G7AC7B9D = Convert.ToInt16(value);
                    return;
                case TypeCode.UInt16:
                    *(ushort*) G7AC7B9D = Convert.ToUInt16(value);
                    return;
                case TypeCode.Int32:
                    *(int*) G7AC7B9D = Convert.ToInt32(value);
                    return;
                case TypeCode.UInt32:
                    *(int*) G7AC7B9D = (int) Convert.ToUInt32(value);
                    return;
                case TypeCode.Int64:
                    *(long*) G7AC7B9D = Convert.ToInt64(value);
                    return;
                case TypeCode.UInt64:
                    *(long*) G7AC7B9D = (long) Convert.ToUInt64(value);
                    return;
                case TypeCode.Single:
                    *(float*) G7AC7B9D = Convert.ToSingle(value);
                    return;
                case TypeCode.Double:
                    *(double*) G7AC7B9D = Convert.ToDouble(value);
                    return;
                default:
                    // Types outside this list, such as Boolean, Decimal, String or reference
                    // types, cannot be written to a raw slot.
                    throw new ArgumentException();
            }
        }
        static AD2B2595()
        {
            K899D69F = new ConcurrentDictionary<Type, D8AE1809>();
        }
        public override unsafe ushort C9024D15()
        {
            return *(ushort*) G7AC7B9D;
        }
        public override unsafe object AEAF2E86()
        {
            if (FBB91A22.IsValueType)
            {
                return Marshal.PtrToStructure(G7AC7B9D, FBB91A22);
            }
            switch (Type.GetTypeCode(FBB91A22))
            {
                case TypeCode.Char:
                    // A char is read as its 16-bit code unit, matching the two-byte write in
                    // PDA1EA38.
                    return (char)(*(ushort*) G7AC7B9D);
                case TypeCode.SByte:
                    return (*(sbyte*) G7AC7B9D);
                case TypeCode.Byte:
                    return *(byte*) G7AC7B9D;
                case TypeCode.Int16:
                    return *(short*) G7AC7B9D;
                case TypeCode.UInt16:
                    return (*(ushort*) G7AC7B9D);
                case TypeCode.Int32:
                    return (*(int*) G7AC7B9D);
                case TypeCode.UInt32:
                    return (*(uint*) G7AC7B9D);
                case TypeCode.Int64:
                    return (*(long*) G7AC7B9D);
                case TypeCode.UInt64:
                    return (ulong)(*(long*) G7AC7B9D);
                case TypeCode.Single:
                    return (*(float*) G7AC7B9D);
                case TypeCode.Double:
                    return (*(double*) G7AC7B9D);
                default:
                    throw new ArgumentException();
            }
        }
        public override unsafe byte J6A1040D()
        {
            return *(byte*) G7AC7B9D;
        }
        public override unsafe sbyte G8B96324()
        {
            return *(sbyte*) G7AC7B9D;
        }
        public override System.IntPtr I1AB839A()
        {
            // When FB90AB9B is 4, only four bytes are read and sign-extended. Otherwise eight
            // bytes are read.
            long value = FB90AB9B == 4 ? MA985E96() : O719F19A();
            return new System.IntPtr(value);
        }
        public override unsafe long O719F19A()
        {
            return *(long*) G7AC7B9D;
        }
        public override unsafe float L1230BBB()
        {
            return *(float*) G7AC7B9D;
        }
        public override unsafe double B7AED394()
        {
            return *(double*) G7AC7B9D;
        }
        public override O89AD2BA D99D589A()
        {
            // The copy points at the same address, so a write through either holder is visible
            // through the other.
            return new AD2B2595(FBB91A22, G7AC7B9D);
        }
        public override unsafe char A7239586()
        {
            return (char)(*(ushort*) G7AC7B9D);
        }
        public override unsafe short C2B91018()
        {
            return *(short*) G7AC7B9D;
        }
        public AD2B2595(object type, nint address)
        {
            FBB91A22 = (Type) type;
            G7AC7B9D = address;
        }
    }
    private sealed class PB28D518 : O89AD2BA
	{
		private ulong value;
        public override byte J6A1040D()
        {
            return (byte) value;
        }
        public override O89AD2BA M8B970B7(Type type)
        {
            if (type == typeof(float))
            {
                // The ulong-to-float conversion rounds. For example, 2^53+1 becomes 2^53.
                return new C3ACE305((float) value);
            }
            if (type == typeof(double))
            {
                return new A592E986(value);
            }
            return base.M8B970B7(type);
        }
        public override uint P485E430()
        {
            return (uint) value;
        }
        public override void PDA1EA38(object source)
        {
            O89AD2BA other = source as O89AD2BA;
            if (other != null)
            {
                value = other.M80ADF0D();
                return;
            }
            value = Convert.ToUInt64(source);
        }
        public override object AEAF2E86()
        {
            return value;
        }
        public override ulong M80ADF0D()
        {
            return value;
        }
        public override sbyte G8B96324()
        {
            return (sbyte) value;
        }
        public override long O719F19A()
        {
            return (long) value;
        }
        public override ushort C9024D15()
        {
            return (ushort) value;
        }
        public override short C2B91018()
        {
            return (short) value;
        }
        public override O89AD2BA D99D589A()
        {
            // The copy is a signed 64-bit holder with the same bits, so 18446744073709551615
            // becomes -1.
            return new F0B73A30((long) value);
        }
        public override int MA985E96()
        {
            return (int) value;
        }

        public PB28D518(ulong value)
        {
            this.value = value;
        }
    }
    private sealed class C3ACE305 : B72F308E
	{
        private float value;
        public override byte J6A1040D()
        {
            return (byte) value;
        }
        public override float L1230BBB()
        {
            return value;
        }
        public override sbyte G8B96324()
        {
            return (sbyte) value;
        }
        /// <summary>
        /// Any nonzero value gives true, and NaN also gives true because NaN != 0. Only 0 and -0
        /// give false.
        /// </summary>
        public override bool IF844CAE()
        {
            return Convert.ToBoolean(value);
        }
        public override uint P485E430()
        {
            // In these float-to-integer casts the value is truncated toward zero, so 3.9 becomes 3
            // and -3.9 becomes -3. Out-of-range values and NaN give an unspecified result and do
            // not throw.
            return (uint) value;
        }
        public override int MA985E96()
        {
            return (int) value;
        }
        public override ushort C9024D15()
        {
            return (ushort) value;
        }
        public override long O719F19A()
        {
            return (long) value;
        }
        public override object AEAF2E86()
        {
            return value;
        }
        public override ulong M80ADF0D()
        {
            return (ulong) value;
        }
        public override void PDA1EA38(object source)
        {
            O89AD2BA other = source as O89AD2BA;
            if (other != null)
            {
                value = other.L1230BBB();
                return;
            }
            value = Convert.ToSingle(source);
        }
        public override O89AD2BA D99D589A()
        {
            return new C3ACE305(value);
        }
        public override short C2B91018()
        {
            return (short) value;
        }
        public override char A7239586()
        {
            // The value goes through ushort first so that char gets the same 16-bit truncation as
            // C9024D15.
            return (char) (ushort) value;
        }
        public override double B7AED394()
        {
            return value;
        }
        public C3ACE305(float value)
        {
            this.value = value;
        }
    }
	private sealed class OCA09C0C : LDA47AAB
	{
        private GCHandle handle;
        public override G7985C09.O89AD2BA D99D589A()
        {
            // The copy receives the same GCHandle value. Freeing it through either holder, with
            // I819EB99 or PDA1EA38, releases the pin for both.
            return new G7985C09.OCA09C0C(AEAF2E86(), handle);
        }
        public override void I819EB99()
        {
            if (handle.IsAllocated) handle.Free();
        }
        public override void PDA1EA38(object value)
        {
            base.PDA1EA38(value);
            // The old pin is released before the new target is pinned, so each holder keeps at
            // most one live handle. A null target leaves the handle unallocated.
            if (handle.IsAllocated) handle.Free();
			object target = AEAF2E86();
			if (target != null)
			{
				// Pinning throws an ArgumentException if the target is not blittable, for example
				// an array of references.
				handle = GCHandle.Alloc(target, GCHandleType.Pinned);
			}
        }
        private OCA09C0C(object value, GCHandle existingHandle) : base(value)
        {
			handle = existingHandle;
        }
        private unsafe void* GetPinnedAddress()
        {
			// AddrOfPinnedObject throws if no handle is allocated, so every pointer conversion
			// below requires a non-null value to have been pinned.
			return handle.AddrOfPinnedObject().ToPointer();
        }
        public override unsafe O89AD2BA M8B970B7(Type type)
        {
            if (type == typeof (IntPtr))
            {
                return new NC26A32D ((IntPtr) GetPinnedAddress());
            }
            if (type == typeof (UIntPtr))
            {
                return new N688849B ((UIntPtr) GetPinnedAddress());
            }
            // Every pointer type gets the same IntPtr holder, so the element type is not checked.
            if (type.IsPointer)
            {
                return new NC26A32D ((IntPtr) GetPinnedAddress());
            }
            return base.M8B970B7(type);
        }
        public OCA09C0C(object value) : base(value)
        {
        }
    }
    private sealed partial class F0B73A30 : B72F308E
	{
		private Int64 I70BF936;
        public override object AEAF2E86()
        {
            return I70BF936;
        }
		public static O89AD2BA DC252A9C(O89AD2BA left, O89AD2BA right)
		{
			// Both operands are read as unsigned, so -1 enters the product as 2^64-1.
			ulong leftValue = left.M80ADF0D();
			ulong rightValue = right.M80ADF0D();
			NA256490 product = new NA256490();
			product.K984A5AC(leftValue, rightValue);
			// The result holds G8A76598 reinterpreted as Int64. Any nonzero BD96AB23 attaches the
			// flag code; otherwise the code is 0.
			return new K03C8EBB(new F0B73A30 ((Int64) product.G8A76598), product.BD96AB23 != 0UL ? 346690614 : 0);
		}
	}
}
