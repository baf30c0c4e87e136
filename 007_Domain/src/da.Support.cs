// The parts of the interpreter class da that its other files use but no file declares: the operand
// base members, the operand stack (doh), the instruction reader (C6B59C2F), token resolution (evh)
// and the operand holders the handlers create, only as the calls in da*.cs use them; it decodes
// nothing and holds no instruction stream of its own.
using System;
using System.Collections.Generic;
using System.Reflection;

public partial class da
{
    /// <summary>The operand stack and the local slots of the running method.</summary>
    private OperandStack doh;

    /// <summary>Reads the immediates of the current instruction.</summary>
    private InstructionReader C6B59C2F;

    /// <summary>The module whose metadata tokens the instructions name.</summary>
    private Module tokenModule = typeof(da).Module;

    /// <summary>Resolves a metadata token of the module: a string, a type, a field or a method.</summary>
    private object evh(int token)
    {
        if ((token & unchecked((int)0xFF000000)) == 0x70000000)
        {
            return tokenModule.ResolveString(token);
        }
        return tokenModule.ResolveMember(token);
    }

    private sealed class OperandStack
    {
        private readonly Stack<er> values = new Stack<er>();
        private readonly Dictionary<int, er> locals = new Dictionary<int, er>();

        /// <summary>Pushes an operand.</summary>
        public void fuu(er value)
        {
            values.Push(value);
        }

        /// <summary>Pops the top operand.</summary>
        public er B725188A()
        {
            return values.Pop();
        }

        /// <summary>Returns the top operand without popping it.</summary>
        public er fuv()
        {
            return values.Peek();
        }

        /// <summary>Reads a local slot; an unset slot reads as null.</summary>
        public er BE9367A9(int index)
        {
            return locals.TryGetValue(index, out var value) ? value : null;
        }

        /// <summary>Writes a local slot.</summary>
        public void fus(int index, er value)
        {
            locals[index] = value;
        }
    }

    /// <summary>Reads little-endian immediates from an instruction stream.</summary>
    private sealed class InstructionReader
    {
        private readonly byte[] code;
        private int position;

        public InstructionReader(byte[] code)
        {
            this.code = code;
        }

        private byte u8() => code[position++];
        private short i16() { short v = BitConverter.ToInt16(code, position); position += 2; return v; }
        private int i32() { int v = BitConverter.ToInt32(code, position); position += 4; return v; }
        private long i64() { long v = BitConverter.ToInt64(code, position); position += 8; return v; }

        // byte immediates
        public byte CB826B9E() => u8();
        public byte F883F5AF() => u8();
        public byte fqk() => u8();
        public byte fqt() => u8();
        public byte frf() => u8();
        public byte frp() => u8();
        public byte F809DD27() => u8();
        public byte fqo() => u8();
        public byte frg() => u8();
        public byte C53278A2() => u8();

        // 16-bit immediates
        public short A11A092B() => i16();
        public short B13BA981() => i16();
        public short F7B1BFB1() => i16();
        public short FA8AF790() => i16();
        public short fqf() => i16();
        public short fqh() => i16();
        public short fqx() => i16();
        public short frc() => i16();
        public short frd() => i16();
        public short frk() => i16();

        // 32-bit immediates
        public int BB002A9A() => i32();
        public int D2BCBF04() => i32();
        public int fre() => i32();
        public int frj() => i32();
        public int C1AFEEA5() => i32();
        public int B687A724() => i32();
        public int EF207F91() => i32();
        public int fqs() => i32();
        public int fqm() => i32();
        public int frq() => i32();
        public int fql() => i32();

        // 64-bit immediates
        public long fqv() => i64();
        public long fqn() => i64();
        public long CDAE7B3C() => i64();
    }

    private abstract partial class er
    {
        /// <summary>Pointer size of the process (4 or 8), set by the static constructor.</summary>
        internal static int frt;

        /// <summary>The base method that takes a single void* (found by the static constructor).</summary>
        private static MethodInfo C72BDBBC;

        // Reads and writes every operand kind answers; a kind that has no such view refuses.
        public virtual object fks() { throw new InvalidOperationException(); }
        public virtual int fkv() { throw new InvalidOperationException(); }
        public virtual sbyte fkx() { throw new InvalidOperationException(); }
        public virtual byte CD3EC824() { throw new InvalidOperationException(); }
        public virtual short CE8355B7() { throw new InvalidOperationException(); }
        public virtual ushort EB8460BF() { throw new InvalidOperationException(); }
        public virtual uint D115032C() { throw new InvalidOperationException(); }
        public virtual ulong F335E5B9() { throw new InvalidOperationException(); }
        public virtual float flh() { throw new InvalidOperationException(); }
        public virtual double fli() { throw new InvalidOperationException(); }
        public virtual bool CC99F50D() { throw new InvalidOperationException(); }
        public virtual er A516953F() { throw new InvalidOperationException(); }
        public virtual void fku(object value) { throw new InvalidOperationException(); }
        public virtual er fll() { throw new InvalidOperationException(); }
        public virtual object fmc(FieldInfo field) { throw new InvalidOperationException(); }
        public virtual void flk(FieldInfo field, object value) { throw new InvalidOperationException(); }
        public virtual unsafe void B89FBD98(void* address, Type type) { throw new InvalidOperationException(); }

        /// <summary>The operand converted to the given type.</summary>
        public virtual er fmb(Type type)
        {
            return A3B30E96(fks(), type);
        }
    }

    /// <summary>Base of the operands that hold one primitive value; the views read it through fkt.</summary>
    private abstract class eh : er
    {
        public override int fkv() => unchecked((int)fkt());
        public override sbyte fkx() => unchecked((sbyte)fkt());
        public override byte CD3EC824() => unchecked((byte)fkt());
        public override short CE8355B7() => unchecked((short)fkt());
        public override ushort EB8460BF() => unchecked((ushort)fkt());
        public override uint D115032C() => unchecked((uint)fkt());
        public override ulong F335E5B9() => unchecked((ulong)fkt());
        public override double fli() => Convert.ToDouble(fks());
        public override float flh() => (float)fli();
        public override bool CC99F50D() => fkt() != 0;
    }

    private sealed class ek : eh
    {
        private bool value;
        public ek(bool value) { this.value = value; }
        public override object fks() => value;
        public override long fkt() => value ? 1 : 0;
        public override er A516953F() => new dq(value ? 1 : 0);
        public override void fku(object v) { value = v is er o ? o.CC99F50D() : Convert.ToBoolean(v); }
    }

    private sealed class B4ADE732 : eh
    {
        private byte value;
        public B4ADE732(byte value) { this.value = value; }
        public override object fks() => value;
        public override long fkt() => value;
        public override er A516953F() => new dq(value);
        public override void fku(object v) { value = v is er o ? o.CD3EC824() : Convert.ToByte(v); }
    }

    private sealed class D7861704 : eh
    {
        private short value;
        public D7861704(short value) { this.value = value; }
        public override object fks() => value;
        public override long fkt() => value;
        public override er A516953F() => new dq(value);
        public override void fku(object v) { value = v is er o ? o.CE8355B7() : Convert.ToInt16(v); }
    }

    private sealed class db : eh
    {
        private ushort value;
        public db(ushort value) { this.value = value; }
        public override object fks() => value;
        public override long fkt() => value;
        public override er A516953F() => new dq(value);
        public override void fku(object v) { value = v is er o ? o.EB8460BF() : Convert.ToUInt16(v); }
    }

    private sealed class ey : eh
    {
        private ulong value;
        public ey(ulong value) { this.value = value; }
        public override object fks() => value;
        public override long fkt() => unchecked((long)value);
        public override ulong F335E5B9() => value;
        public override double fli() => value;
        public override er A516953F() => new E526B01C(unchecked((long)value));
        public override void fku(object v) { value = v is er o ? o.F335E5B9() : Convert.ToUInt64(v); }
    }

    private sealed class ep : eh
    {
        private float value;
        public ep(float value) { this.value = value; }
        public override object fks() => value;
        public override long fkt() => (long)value;
        public override double fli() => value;
        public override float flh() => value;
        public override er A516953F() => new ef(value);
        public override void fku(object v) { value = v is er o ? o.flh() : Convert.ToSingle(v); }
    }

    private sealed class ef : eh
    {
        private double value;
        public ef(double value) { this.value = value; }
        public override object fks() => value;
        public override long fkt() => (long)value;
        public override double fli() => value;
        public override er A516953F() => new ef(value);
        public override void fku(object v) { value = v is er o ? o.fli() : Convert.ToDouble(v); }
    }

    /// <summary>A native integer.</summary>
    private sealed class ew : eh
    {
        private nint value;
        public ew(nint value) { this.value = value; }
        public override object fks() => value;
        public override long fkt() => value;
        public override nint flg() => value;
        public override er A516953F() => new ew(value);
        public override void fku(object v) { value = v is er o ? o.flg() : (nint)v; }

        // Native-int binary operations: the tree names no operation for these three handlers.
        public static er A6B15C0F(er left, er right) { throw new NotSupportedException(); }
        public static er CF377417(er left, er right) { throw new NotSupportedException(); }
        public static er EEB42D81(er left, er right) { throw new NotSupportedException(); }
    }

    /// <summary>An enum value, kept as the enum instance.</summary>
    private sealed class dt : eh
    {
        private object value;
        public dt(object value) { this.value = value; }
        public override object fks() => value;
        public override long fkt() => Convert.ToInt64(value);
        public override er A516953F() => new dt(value);
        public override void fku(object v) { value = Enum.ToObject(value.GetType(), v is er o ? o.fkt() : v); }
    }

    /// <summary>Any other value type, boxed.</summary>
    private sealed class ee : er
    {
        private readonly Type type;
        private object value;
        public ee(Type type, object value) { this.type = type; this.value = value ?? Activator.CreateInstance(type); }
        public override object fks() => value;
        public override er A516953F() => new ee(type, value);
        public override void fku(object v) { value = v is er o ? o.fks() : v; }
        public override object fmc(FieldInfo field) => field.GetValue(value);
        public override void flk(FieldInfo field, object v) { field.SetValue(value, v); }
    }

    /// <summary>Address operands: they carry the native address they were made from.</summary>
    private sealed class ei : er
    {
        private readonly nint address;
        public ei(nint address) { this.address = address; }
        public override object fks() => address;
        public override nint flg() => address;
        public override er A516953F() => new ei(address);
    }

    private sealed class dx : er
    {
        private readonly nint address;
        public dx(nint address) { this.address = address; }
        public override object fks() => address;
        public override nint flg() => address;
        public override er A516953F() => new dx(address);
    }

    /// <summary>Object operands of the two interpreter-owned reference types.</summary>
    private sealed class ej : er
    {
        private object value;
        public ej(object value) { this.value = value; }
        public override object fks() => value;
        public override er A516953F() => new ej(value);
        public override void fku(object v) { value = v is er o ? o.fks() : v; }
    }

    private sealed class DA8B662B : er
    {
        private object value;
        public DA8B662B(object value) { this.value = value; }
        public override object fks() => value;
        public override er A516953F() => new DA8B662B(value);
        public override void fku(object v) { value = v is er o ? o.fks() : v; }
    }

    /// <summary>The result of a checked operation and a nonzero code when it overflowed.</summary>
    private sealed class EC1C53AD : er
    {
        private readonly er result;
        private readonly int overflowCode;
        public EC1C53AD(er result, int overflowCode) { this.result = result; this.overflowCode = overflowCode; }
        public bool overflowed => overflowCode != 0;
        public override object fks() => result.fks();
        public override long fkt() => result.fkt();
        public override int fkv() => result.fkv();
        public override uint D115032C() => result.D115032C();
        public override ulong F335E5B9() => result.F335E5B9();
        public override double fli() => result.fli();
        public override er A516953F() => result.A516953F();
    }

    /// <summary>128-bit products: fph holds the low 64 bits, fpg the high 64 bits.</summary>
    private sealed class ec
    {
        public ulong fph;
        public ulong fpg;

        /// <summary>Unsigned 64 x 64 bit product.</summary>
        public void fpk(ulong left, ulong right)
        {
            ulong l0 = (uint)left, l1 = left >> 32, r0 = (uint)right, r1 = right >> 32;
            ulong p00 = l0 * r0, p01 = l0 * r1, p10 = l1 * r0, p11 = l1 * r1;
            ulong middle = (p00 >> 32) + (uint)p01 + (uint)p10;
            fph = (middle << 32) | (uint)p00;
            fpg = p11 + (p01 >> 32) + (p10 >> 32) + (middle >> 32);
        }

        /// <summary>Signed 64 x 64 bit product (two's complement high word).</summary>
        public void fpj(long left, long right)
        {
            fpk(unchecked((ulong)left), unchecked((ulong)right));
            if (left < 0) fpg = unchecked(fpg - (ulong)right);
            if (right < 0) fpg = unchecked(fpg - (ulong)left);
        }
    }

    /// <summary>A field of an object operand: reads and writes go to the field.</summary>
    private sealed class DF8F620E : er
    {
        private readonly object owner;
        private readonly er target;
        public DF8F620E(object owner, er target) { this.owner = owner; this.target = target; }
        public override object fks() => owner is FieldInfo f ? f.GetValue(target?.fks()) : owner;
        public override er fll() => target;
        public override er A516953F() => new DF8F620E(owner, target);
        public override void fku(object v)
        {
            if (owner is FieldInfo f) f.SetValue(target?.fks(), v is er o ? o.fks() : v);
            else throw new InvalidOperationException();
        }
    }

    /// <summary>A static field or type slot read and written through the running interpreter.</summary>
    private sealed class C52D8209 : er
    {
        private readonly object member;
        private readonly da owner;
        public C52D8209(object member, da owner) { this.member = member; this.owner = owner; }
        public override object fks() => member is FieldInfo f ? f.GetValue(null) : member;
        public override er A516953F() => new C52D8209(member, owner);
        public override void fku(object v)
        {
            if (member is FieldInfo f) f.SetValue(null, v is er o ? o.fks() : v);
            else throw new InvalidOperationException();
        }
    }

    private sealed partial class dg
    {
        /// <summary>The array whose slot this operand stands for.</summary>
        private Array E704E08B;

        /// <summary>The slot's index.</summary>
        private int D5A0703B;
    }

    private sealed partial class dq
    {
        public dq(int value) { fmf = value; }

        // 32-bit binary operations: the tree names no operation for these three handlers.
        public static er fmr(er left, er right) { throw new NotSupportedException(); }
        public static er D896231E(er left, er right) { throw new NotSupportedException(); }
        public static er A13DE784(er left, er right) { throw new NotSupportedException(); }
    }

    private sealed partial class E526B01C
    {
        public E526B01C(long value) { ftj = value; }

        // 64-bit binary operations: the tree names no operation for these three handlers.
        public static er fts(er left, er right) { throw new NotSupportedException(); }
        public static er ftq(er left, er right) { throw new NotSupportedException(); }
        public static er A204C022(er left, er right) { throw new NotSupportedException(); }
    }

    private partial class dl
    {
        public dl(object target) { this.target = target; }
    }
}
