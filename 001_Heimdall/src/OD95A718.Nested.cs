// The nested types, fields and helpers that the OD95A718 parts use and no part declares: the
// value base class and its kinds, the operand stream, the value stack, the address reference,
// the 128-bit product and the token resolver, each with only what the parts call; no decoder.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

public partial class OD95A718
{
    private ValueStack KA26D994;

    private OperandStream EBBE0C39;

    /// <summary>
    /// Resolves a metadata token of this module to its member (a Type, FieldInfo or MethodBase).
    /// </summary>
    private object A00E2594(int token)
    {
        return typeof(OD95A718).Module.ResolveMember(token);
    }

    /// <summary>
    /// A value on the interpreter's stack or in a local slot. Readers of a kind it does not
    /// override convert its object form.
    /// </summary>
    private abstract class G80B888A
    {
        public static readonly int G8BAC79D;

        public abstract object F49EC70F();

        public virtual G80B888A GE01E5A5() => this;

        public virtual G80B888A E7B65804() => GE01E5A5();

        public virtual int P93319A6() => Convert.ToInt32(F49EC70F());

        public virtual long I801858B() => Convert.ToInt64(F49EC70F());

        public virtual ulong K9BF9914() => unchecked((ulong)I801858B());

        public virtual uint B9073CAC() => unchecked((uint)P93319A6());

        public virtual float L1138023() => Convert.ToSingle(F49EC70F());

        public virtual double L69A9CA0() => Convert.ToDouble(F49EC70F());

        public virtual bool I48D7B27() => Convert.ToBoolean(F49EC70F());

        public virtual sbyte CAA89493() => unchecked((sbyte)P93319A6());

        public virtual G80B888A CD3BE315(Type type)
        {
            object value = F49EC70F();
            if (value == null || type.IsInstanceOfType(value))
                return new P4AE3F9C(value);
            return new P4AE3F9C(Convert.ChangeType(value, type));
        }

        public virtual void JC2B63A2(object value)
        {
            throw new InvalidOperationException();
        }

        public virtual unsafe void J036A20A(void* address, Type type)
        {
            throw new InvalidOperationException();
        }

        public virtual void D7AD32AF(FieldInfo field, object value)
        {
            field.SetValue(F49EC70F(), value);
        }

        public virtual object EB006890(FieldInfo field)
        {
            return field.GetValue(F49EC70F());
        }

        /// <summary>
        /// Releases what the value holds; plain values hold nothing.
        /// </summary>
        public virtual void L9170DAC()
        {
        }
    }

    private abstract class A6981694 : G80B888A
    {
    }

    private sealed class O4265C12 : A6981694
    {
        private readonly int value;
        public O4265C12(int value) { this.value = value; }
        public override object F49EC70F() => value;
        public override int P93319A6() => value;
        public override long I801858B() => value;
    }

    private sealed class OE84CEA1 : A6981694
    {
        private readonly byte value;
        public OE84CEA1(byte value) { this.value = value; }
        public override object F49EC70F() => value;
        public override int P93319A6() => value;
        public override long I801858B() => value;
    }

    private sealed class MF87D420 : A6981694
    {
        private readonly ushort value;
        public MF87D420(ushort value) { this.value = value; }
        public override object F49EC70F() => value;
        public override int P93319A6() => value;
        public override long I801858B() => value;
    }

    private sealed class J9B71609 : A6981694
    {
        private readonly short value;
        public J9B71609(short value) { this.value = value; }
        public override object F49EC70F() => value;
        public override int P93319A6() => value;
        public override long I801858B() => value;
    }

    private sealed class B4A2FB8F : A6981694
    {
        private readonly sbyte value;
        public B4A2FB8F(sbyte value) { this.value = value; }
        public override object F49EC70F() => value;
        public override int P93319A6() => value;
        public override long I801858B() => value;
    }

    private sealed partial class NABDC5AE
    {
        private readonly long I7121780;
        public override object F49EC70F() => I7121780;
        public override long I801858B() => I7121780;
    }

    /// <summary>
    /// A result with the code of the overflow its operation met, or 0.
    /// </summary>
    private sealed class N40FADB4 : G80B888A
    {
        private readonly G80B888A value;
        private readonly int overflowCode;
        public N40FADB4(G80B888A value, int overflowCode) { this.value = value; this.overflowCode = overflowCode; }
        public override object F49EC70F() => value.F49EC70F();
        public override int P93319A6() => value.P93319A6();
        public override long I801858B() => value.I801858B();
    }

    /// <summary>
    /// Any object, e.g. a resolved token.
    /// </summary>
    private class P4AE3F9C : G80B888A
    {
        private object value;
        public P4AE3F9C(object value) { this.value = value; }
        public override object F49EC70F() => value;
        public override G80B888A GE01E5A5() => new P4AE3F9C(value);
        public override void JC2B63A2(object newValue)
        {
            value = newValue is G80B888A wrapped ? wrapped.F49EC70F() : newValue;
        }
    }

    private sealed partial class F887CD8F
    {
        public F887CD8F(object value, GCHandle handle) : base(value)
        {
            this.handle = handle;
        }
    }

    /// <summary>
    /// A reference to a field (static when the owner has no instance) that loads and stores it.
    /// </summary>
    private sealed class GA984723 : G80B888A
    {
        private readonly object target;
        private readonly OD95A718 owner;
        public GA984723(object target, OD95A718 owner) { this.target = target; this.owner = owner; }
        public override object F49EC70F()
        {
            return target is FieldInfo field ? field.GetValue(field.IsStatic ? null : owner) : target;
        }
        public override void JC2B63A2(object value)
        {
            if (!(target is FieldInfo field))
                throw new InvalidOperationException();
            object plain = value is G80B888A wrapped ? wrapped.CD3BE315(field.FieldType).F49EC70F() : value;
            field.SetValue(field.IsStatic ? null : owner, plain);
        }
    }

    /// <summary>
    /// An element of an array.
    /// </summary>
    private sealed class H60E4A13 : G80B888A
    {
        private readonly Array array;
        private readonly int index;
        public H60E4A13(object array, int index) { this.array = (Array)array; this.index = index; }
        public override object F49EC70F() => array.GetValue(index);
        public override G80B888A E7B65804() => new P4AE3F9C(array.GetValue(index));
        public override void JC2B63A2(object value)
        {
            object plain = value is G80B888A wrapped ? wrapped.CD3BE315(array.GetType().GetElementType()).F49EC70F() : value;
            array.SetValue(plain, index);
        }
    }

    private sealed class A8077C84 : G80B888A
    {
        private readonly IntPtr value;
        public A8077C84(IntPtr value) { this.value = value; }
        public override object F49EC70F() => value;
        public override long I801858B() => value.ToInt64();
        public override int P93319A6() => value.ToInt32();

        /// <summary>
        /// Adds an offset to an address.
        /// </summary>
        public static G80B888A KD9B3706(G80B888A left, G80B888A right)
        {
            return new A8077C84(new IntPtr(left.I801858B() + right.I801858B()));
        }
    }

    private sealed class D6AE7397 : G80B888A
    {
        private readonly UIntPtr value;
        public D6AE7397(UIntPtr value) { this.value = value; }
        public override object F49EC70F() => value;
        public override long I801858B() => unchecked((long)value.ToUInt64());
    }

    /// <summary>
    /// A typed reference to unmanaged memory.
    /// </summary>
    private sealed unsafe class F5A0CA22
    {
        private readonly void* address;
        private Type storageType = typeof(IntPtr);

        public F5A0CA22(void* address) { this.address = address; }

        public void* K231C21E() => address;

        public Type JC3C0631() => storageType;

        public object LB019405() => Marshal.PtrToStructure((IntPtr)address, storageType);

        public void E4055113(object value)
        {
            if (value != null)
                storageType = value.GetType();
            Marshal.StructureToPtr(value, (IntPtr)address, false);
        }

        public object J9BAF217(FieldInfo field)
        {
            return field.GetValue(Marshal.PtrToStructure((IntPtr)address, field.DeclaringType));
        }

        public void E73ACCAA(FieldInfo field, object value)
        {
            object boxed = Marshal.PtrToStructure((IntPtr)address, field.DeclaringType);
            field.SetValue(boxed, value);
            Marshal.StructureToPtr(boxed, (IntPtr)address, false);
        }

        public void FEA2CE1F(void* destination)
        {
            int size = Marshal.SizeOf(storageType);
            Buffer.MemoryCopy(address, destination, size, size);
        }
    }

    /// <summary>
    /// A holder that takes one value and gives back what it holds.
    /// </summary>
    private abstract class H592959A
    {
        public abstract void A505E30F(object value);
        public abstract object BF03F43B();
    }

    /// <summary>
    /// A last-in first-out list.
    /// </summary>
    private sealed class B2A7AA0B<T>
    {
        private readonly List<T> items = new List<T>();
        public void H192FAB0(T item) => items.Add(item);
        public int LE2CD123() => items.Count;
        public T K7B4D71F()
        {
            T last = items[items.Count - 1];
            items.RemoveAt(items.Count - 1);
            return last;
        }
        public object HE8B8AA9() => items.ToArray();
    }

    /// <summary>
    /// The product of two 64-bit values as a low and a high word.
    /// </summary>
    private sealed class P3B96F0A
    {
        public ulong F783C919;
        public ulong K29C0616;

        public void CDA9B38F(ulong left, ulong right)
        {
            ulong l0 = (uint)left, l1 = left >> 32, r0 = (uint)right, r1 = right >> 32;
            ulong p00 = l0 * r0, p01 = l0 * r1, p10 = l1 * r0, p11 = l1 * r1;
            ulong middle = (p00 >> 32) + (uint)p01 + (uint)p10;
            F783C919 = (middle << 32) | (uint)p00;
            K29C0616 = p11 + (p01 >> 32) + (p10 >> 32) + (middle >> 32);
        }

        public void L320DC2B(long left, long right)
        {
            CDA9B38F(unchecked((ulong)left), unchecked((ulong)right));
            // Two's-complement correction of the unsigned high word for negative operands.
            if (left < 0)
                K29C0616 = unchecked(K29C0616 - (ulong)right);
            if (right < 0)
                K29C0616 = unchecked(K29C0616 - (ulong)left);
        }
    }

    /// <summary>
    /// The evaluation stack and the local slots.
    /// </summary>
    private sealed class ValueStack
    {
        private readonly List<G80B888A> stack = new List<G80B888A>();
        private readonly Dictionary<short, G80B888A> locals = new Dictionary<short, G80B888A>();

        public void L996C304(G80B888A value) => stack.Add(value);

        public G80B888A PD29141B()
        {
            G80B888A top = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            return top;
        }

        public void KC35F019(short index, G80B888A value) => locals[index] = value;

        public G80B888A L61A96BD(short index) => locals[index];
    }

    /// <summary>
    /// The operand bytes of the instruction stream, read little-endian.
    /// </summary>
    private sealed class OperandStream
    {
        private readonly byte[] code;
        private int position;

        public OperandStream(byte[] code) { this.code = code; }

        private byte u8() => code[position++];
        private short i16() { short v = BitConverter.ToInt16(code, position); position += 2; return v; }
        private int i32() { int v = BitConverter.ToInt32(code, position); position += 4; return v; }
        private long i64() { long v = BitConverter.ToInt64(code, position); position += 8; return v; }

        public byte B735BABB() => u8();
        public byte C5B9020E() => u8();
        public byte E899262B() => u8();
        public byte MFAFCF3D() => u8();
        public byte MB1D903F() => u8();
        public byte HC9C5806() => u8();
        public short AAB42505() => i16();
        public short I2A4781E() => i16();
        public short L72346AF() => i16();
        public short BE876712() => i16();
        public short I7909207() => i16();
        public short EDA03F87() => i16();
        public short OE019E11() => i16();
        public short DE3F333D() => i16();
        public int E0079428() => i32();
        public int E810A48C() => i32();
        public int G00A768A() => i32();
        public int G232AD00() => i32();
        public int B123E3AA() => i32();
        public int CF844583() => i32();
        public long O3AD3B87() => i64();
        public long O380DA32() => i64();
    }
}
