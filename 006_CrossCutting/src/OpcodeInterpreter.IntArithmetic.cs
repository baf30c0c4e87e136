using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.InteropServices;

public partial class OpcodeInterpreter
{
    private sealed partial class OFA1DCBE : OpcodeInterpreter.E3210E2A
    {
        public override void DE841B2C(object value)
        {
            OpcodeInterpreter.E5349B3B other = value as OpcodeInterpreter.E5349B3B;
            if (other != null)
            {
                D93CFE0C = other.F82BF415();
            }
            else
            {
                // Non-interpreter input goes through Convert.ToInt32. Null yields 0, doubles round
                // half to even (2.5 gives 2), and out-of-range or non-convertible values throw.
                D93CFE0C = System.Convert.ToInt32(value);
            }
        }

        public override ulong N406D722()
        {
            // Converting int to ulong sign-extends, so -1 becomes 0xFFFFFFFFFFFFFFFF.
            return (ulong)D93CFE0C;
        }

        public static OpcodeInterpreter.E5349B3B FF261A03(OpcodeInterpreter.E5349B3B left, OpcodeInterpreter.E5349B3B right)
        {
            uint dividend = left.G20FC002();
            uint divisor = right.G20FC002();
            // Both operands are reinterpreted as unsigned before dividing, so -1 acts as
            // 4294967295 and -1 / 2 gives 2147483647. A zero divisor throws DivideByZeroException.
            return new OpcodeInterpreter.OFA1DCBE((int)(dividend / divisor));
        }

        public static OpcodeInterpreter.E5349B3B JD034EB5(OpcodeInterpreter.E5349B3B left, OpcodeInterpreter.E5349B3B right)
        {
            ulong first = left.G20FC002();
            ulong second = right.G20FC002();
            ulong product = first * second;
            // Both operands are widened to 64 bits, so their product can never wrap. Overflow
            // means the product does not fit in 32 unsigned bits. For example, 0x10000 * 0x10000 =
            // 0x100000000 truncates to 0 and carries the nonzero code; a product that fits carries
            // 0.
            return new OpcodeInterpreter.M52B79AB(new OpcodeInterpreter.OFA1DCBE((int)product), product != (uint)product ? 1342376096 : 0);
        }

        public static OpcodeInterpreter.E5349B3B FFBC5413(OpcodeInterpreter.E5349B3B left, OpcodeInterpreter.E5349B3B right)
        {
            ulong first = left.G20FC002();
            ulong second = right.G20FC002();
            ulong product = first * second;
            return new OpcodeInterpreter.M52B79AB(new OpcodeInterpreter.OFA1DCBE((int)product), product != (uint)product ? 213804617 : 0);
        }

        public static OpcodeInterpreter.E5349B3B MCA060A7(OpcodeInterpreter.E5349B3B left, OpcodeInterpreter.E5349B3B right)
        {
            long first = left.F82BF415();
            long second = right.F82BF415();
            long product = first * second;
            // Signed variant: the product is formed in 64 bits and flagged when it falls outside
            // int range. For example, 65536 * 32768 = 2147483648 is flagged, while -65536 * 32768
            // = -2147483648 fits and gets 0.
            return new OpcodeInterpreter.M52B79AB(new OpcodeInterpreter.OFA1DCBE((int)product), product != (int)product ? -1632781291 : 0);
        }

        public static OpcodeInterpreter.E5349B3B A7B7B621(OpcodeInterpreter.E5349B3B left, OpcodeInterpreter.E5349B3B right)
        {
            long first = left.F82BF415();
            long second = right.F82BF415();
            long product = first * second;
            return new OpcodeInterpreter.M52B79AB(new OpcodeInterpreter.OFA1DCBE((int)product), product != (int)product ? 163562504 : 0);
        }

        public static OpcodeInterpreter.E5349B3B A3972087(OpcodeInterpreter.E5349B3B left, OpcodeInterpreter.E5349B3B right)
        {
            ulong first = left.G20FC002();
            ulong second = right.G20FC002();
            ulong product = first * second;
            return new OpcodeInterpreter.M52B79AB(new OpcodeInterpreter.OFA1DCBE((int)product), product != (uint)product ? 1107601924 : 0);
        }

        public override sbyte MEB46924()
        {
            // Keeps the low 8 bits as signed: 200 gives -56.
            return (sbyte)D93CFE0C;
        }

        public override OpcodeInterpreter.E5349B3B IC8A9FAE()
        {
            // The int is copied, so changing the copy leaves this value untouched.
            return new OpcodeInterpreter.OFA1DCBE(D93CFE0C);
        }

        public static OpcodeInterpreter.E5349B3B DF27CA1F(OpcodeInterpreter.E5349B3B left, OpcodeInterpreter.E5349B3B right)
        {
            uint dividend = left.G20FC002();
            uint divisor = right.G20FC002();
            // Unsigned remainder with the same reinterpretation: -1 % 10 gives 5. A zero divisor
            // throws DivideByZeroException.
            return new OpcodeInterpreter.OFA1DCBE((int)(dividend % divisor));
        }

        public static OpcodeInterpreter.E5349B3B P78A4018(OpcodeInterpreter.E5349B3B left, OpcodeInterpreter.E5349B3B right)
        {
            ulong first = left.G20FC002();
            ulong second = right.G20FC002();
            ulong product = first * second;
            return new OpcodeInterpreter.M52B79AB(new OpcodeInterpreter.OFA1DCBE((int)product), product != (uint)product ? -173767160 : 0);
        }

        public static OpcodeInterpreter.E5349B3B H7121819(OpcodeInterpreter.E5349B3B left, OpcodeInterpreter.E5349B3B right)
        {
            long first = left.F82BF415();
            long second = right.F82BF415();
            long product = first * second;
            return new OpcodeInterpreter.M52B79AB(new OpcodeInterpreter.OFA1DCBE((int)product), product != (int)product ? -753747440 : 0);
        }

        public override bool GE339E0F()
        {
            // Any nonzero value, negative ones included, counts as true.
            return D93CFE0C != 0;
        }

        public static OpcodeInterpreter.E5349B3B D923511D(OpcodeInterpreter.E5349B3B left, OpcodeInterpreter.E5349B3B right)
        {
            ulong first = left.G20FC002();
            ulong second = right.G20FC002();
            ulong product = first * second;
            return new OpcodeInterpreter.M52B79AB(new OpcodeInterpreter.OFA1DCBE((int)product), product != (uint)product ? 1778451623 : 0);
        }

        public static OpcodeInterpreter.E5349B3B N6231628(OpcodeInterpreter.E5349B3B left, OpcodeInterpreter.E5349B3B right)
        {
            ulong first = left.G20FC002();
            ulong second = right.G20FC002();
            ulong product = first * second;
            return new OpcodeInterpreter.M52B79AB(new OpcodeInterpreter.OFA1DCBE((int)product), product != (uint)product ? -1482310630 : 0);
        }

        public override float G38A3C97()
        {
            // A float has a 24-bit mantissa, so large values lose precision: 16777217 becomes
            // 16777216.
            return D93CFE0C;
        }

        public static OpcodeInterpreter.E5349B3B KE1B49BB(OpcodeInterpreter.E5349B3B left, OpcodeInterpreter.E5349B3B right)
        {
            long first = left.F82BF415();
            long second = right.F82BF415();
            long product = first * second;
            return new OpcodeInterpreter.M52B79AB(new OpcodeInterpreter.OFA1DCBE((int)product), product != (int)product ? 422757508 : 0);
        }

        public override byte ED9A8731()
        {
            // Keeps only the low 8 bits: 300 gives 44, and -1 gives 255.
            return (byte)D93CFE0C;
        }

        public static OpcodeInterpreter.E5349B3B I00ABAA6(OpcodeInterpreter.E5349B3B left, OpcodeInterpreter.E5349B3B right)
        {
            long first = left.F82BF415();
            long second = right.F82BF415();
            long product = first * second;
            return new OpcodeInterpreter.M52B79AB(new OpcodeInterpreter.OFA1DCBE((int)product), product != (int)product ? 1580478998 : 0);
        }

        public override ushort A7235E0C()
        {
            // Keeps the low 16 bits: -1 gives 65535.
            return (ushort)D93CFE0C;
        }

        public override int F82BF415()
        {
            return D93CFE0C;
        }

        public override char DA942514()
        {
            return (char)D93CFE0C;
        }

        public static OpcodeInterpreter.E5349B3B CB0BA599(OpcodeInterpreter.E5349B3B left, OpcodeInterpreter.E5349B3B right)
        {
            int dividend = left.F82BF415();
            int divisor = right.F82BF415();
            // Signed division truncates toward zero, so -7 / 2 gives -3. A zero divisor throws,
            // and int.MinValue / -1 throws OverflowException.
            return new OpcodeInterpreter.OFA1DCBE(dividend / divisor);
        }

        public static OpcodeInterpreter.E5349B3B A126AEB5(OpcodeInterpreter.E5349B3B left, OpcodeInterpreter.E5349B3B right)
        {
            ulong first = left.G20FC002();
            ulong second = right.G20FC002();
            ulong product = first * second;
            return new OpcodeInterpreter.M52B79AB(new OpcodeInterpreter.OFA1DCBE((int)product), product != (uint)product ? 2124517140 : 0);
        }

        public static OpcodeInterpreter.E5349B3B CEBA28BC(OpcodeInterpreter.E5349B3B left, OpcodeInterpreter.E5349B3B right)
        {
            long first = left.F82BF415();
            long second = right.F82BF415();
            long product = first * second;
            return new OpcodeInterpreter.M52B79AB(new OpcodeInterpreter.OFA1DCBE((int)product), product != (int)product ? 958729820 : 0);
        }

        public override uint G20FC002()
        {
            return (uint)D93CFE0C;
        }

        public OFA1DCBE(int value)
        {
            D93CFE0C = value;
        }
    }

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

    private partial class K426E91D : OpcodeInterpreter.E5349B3B
    {
        private OpcodeInterpreter.EAB46A9F inner;
        private static System.Collections.Concurrent.ConcurrentDictionary<System.Type, OpcodeInterpreter.K426E91D.AddressReader> readers;

        public override unsafe void F6993ABA(void* address, System.Type type)
        {
            inner.GE86E3BA(address);
        }

        public override void EB1D0E04(System.Reflection.FieldInfo field, object value)
        {
            inner.M4AA4E12(field, value);
        }

        public override object K510751F()
        {
            return inner.I23F8D9B();
        }

        public override OpcodeInterpreter.E5349B3B IC8A9FAE()
        {
            // Returns this instance rather than a copy, so callers share the same underlying
            // holder.
            return this;
        }

        static K426E91D()
        {
            readers = new System.Collections.Concurrent.ConcurrentDictionary<System.Type, OpcodeInterpreter.K426E91D.AddressReader>();
        }

        public override void DE841B2C(object value)
        {
            OpcodeInterpreter.E5349B3B wrapped = value as OpcodeInterpreter.E5349B3B;
            if (wrapped != null)
            {
                // Wrapped values are converted to the inner holder's type before being stored, so
                // the holder never keeps an interpreter wrapper.
                value = wrapped.BE334D95(inner.K6B3B5A2()).K510751F();
            }
            inner.P91638AE(value);
        }

        public override object I412550A(System.Reflection.FieldInfo field)
        {
            return inner.H1801E97(field);
        }

        private unsafe delegate nint AddressReader(void* address);
    }

    private sealed class ObjectStore : OpcodeInterpreter.ValueStore
    {
        private object storedValue;

        public override void Set(object value)
        {
            // Stores the reference or boxed value as given. Null is accepted and returned
            // unchanged.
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

    private sealed partial class G6BD8495 : OpcodeInterpreter.E5349B3B
    {
        private System.Type O3A96E86;
        private nint LCA7DDB3;
        private static System.Collections.Concurrent.ConcurrentDictionary<System.Type, OpcodeInterpreter.G6BD8495.G13876A7> E1132F1D;

        public override nint DDA78F83()
        {
            long address;
            // When PABE36A5 is 4, the address comes from a 32-bit read that is sign-extended to
            // long. Otherwise P10D33B7 supplies it.
            if (OpcodeInterpreter.E5349B3B.PABE36A5 == 4)
            {
                address = F82BF415();
            }
            else
            {
                address = P10D33B7();
            }
            return new System.IntPtr(address);
        }

        public override unsafe ulong N406D722()
        {
            // Every read dereferences the stored address directly. It must stay valid and hold at
            // least as many bytes as the primitive being read.
            return (ulong)(*(long*)(void*)(System.IntPtr)LCA7DDB3);
        }

        public override unsafe double A6A50E1E()
        {
            return *(double*)(void*)(System.IntPtr)LCA7DDB3;
        }

        public override unsafe uint G20FC002()
        {
            return *(uint*)(void*)(System.IntPtr)LCA7DDB3;
        }

        public override unsafe int F82BF415()
        {
            return *(int*)(void*)(System.IntPtr)LCA7DDB3;
        }

        public override OpcodeInterpreter.E5349B3B IC8A9FAE()
        {
            // The copy points at the same address, so a write through either instance is seen by
            // both.
            return new OpcodeInterpreter.G6BD8495(O3A96E86, LCA7DDB3);
        }

        public override unsafe char DA942514()
        {
            return (char)(*(ushort*)(void*)(System.IntPtr)LCA7DDB3);
        }

        public override void DE841B2C(object value)
        {
            OpcodeInterpreter.E5349B3B wrapped = value as OpcodeInterpreter.E5349B3B;
            if (wrapped != null)
            {
                // A wrapped interpreter value is first converted to the type bound to this
                // address, so the bytes written match that layout.
                value = wrapped.BE334D95(O3A96E86).K510751F();
            }
            // Only value types are written, so a reference type throws before any memory is
            // touched. The conversion above still runs first.
            if (!O3A96E86.IsValueType)
            {
                throw new System.ArgumentException();
            }
            // Passing false means whatever the target memory held before is not released before it
            // is overwritten.
            System.Runtime.InteropServices.Marshal.StructureToPtr(value, LCA7DDB3, false);
        }

        public override unsafe short A60FDB0B()
        {
            return *(short*)(void*)(System.IntPtr)LCA7DDB3;
        }
    }
}
