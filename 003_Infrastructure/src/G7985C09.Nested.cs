// Nested types and members of the interpreter class G7985C09 that its own files use but do not
// declare, each with only what those files call, worked out from how they are called. Nothing
// here decodes the hidden program, its strings or its resources: the interpreter is built with an
// empty instruction stream and an empty handler table.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

public partial class G7985C09
{
    /// <summary>
    /// Instruction stream the handlers read their operands from.
    /// </summary>
    private readonly A62F53B8 J0309DA9;

    /// <summary>
    /// Evaluation stack and local slots of the running method.
    /// </summary>
    private readonly StackFrame I71DEC18 = new StackFrame();

    /// <summary>
    /// Handler of each instruction code.
    /// </summary>
    private readonly Action<G7985C09>[] A1B0D019;

    /// <summary>
    /// Exception being handled and where execution resumes after it.
    /// </summary>
    private readonly ExceptionState FEB43288 = new ExceptionState();

    /// <summary>
    /// Pinned values to release when the run ends.
    /// </summary>
    private readonly PinRegistry I709F330 = new PinRegistry();

    public G7985C09() : this(new byte[0], new Action<G7985C09>[0])
    {
    }

    private G7985C09(byte[] code, Action<G7985C09>[] handlers)
    {
        J0309DA9 = new A62F53B8(code);
        A1B0D019 = handlers;
    }

    /// <summary>
    /// Runs the method at entryPoint with the argument and returns its result.
    /// </summary>
    public object IABB1B1D(object argument, int entryPoint) => A0BFC592(argument, entryPoint);

    /// <summary>
    /// The member, type or string a metadata token of this module stands for.
    /// </summary>
    private object BC3BBC04(int token)
    {
        Module module = typeof(G7985C09).Module;
        if ((token & 0xFF000000) == 0x70000000) return module.ResolveString(token);
        return module.ResolveMember(token);
    }

    private sealed class StackFrame
    {
        private readonly List<O89AD2BA> stack = new List<O89AD2BA>();
        private readonly Dictionary<short, O89AD2BA> locals = new Dictionary<short, O89AD2BA>();

        /// <summary>Pops the top value.</summary>
        public O89AD2BA H3163D01()
        {
            if (stack.Count == 0) throw new InvalidOperationException("Evaluation stack is empty.");
            O89AD2BA top = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            return top;
        }

        /// <summary>Pushes a value.</summary>
        public void HC972B21(O89AD2BA value) => stack.Add(value);

        /// <summary>The value in a local slot (negative indexes are the interpreter's own slots).</summary>
        public O89AD2BA DE9D2F3D(short index)
        {
            if (!locals.TryGetValue(index, out O89AD2BA value))
            {
                value = new LDA47AAB(null);
                locals[index] = value;
            }
            return value;
        }

        /// <summary>Stores a value in a local slot.</summary>
        public void J618BC10(short index, O89AD2BA value) => locals[index] = value;

        /// <summary>Empties the evaluation stack.</summary>
        public void PD970485() => stack.Clear();

        /// <summary>Releases pins held by the locals and empties the frame.</summary>
        public void K6878933()
        {
            foreach (var value in locals.Values) value.I819EB99();
            locals.Clear();
            stack.Clear();
        }
    }

    private sealed class ExceptionState
    {
        private Exception exception;
        private int resumeAt;

        public void EB2181B7(Exception caught) => exception = caught;

        /// <summary>
        /// Position where execution resumes for the recorded exception; with no handler for it the
        /// exception is thrown on.
        /// </summary>
        public object G60659BC()
        {
            if (exception != null && resumeAt == 0) throw exception;
            return resumeAt;
        }

        public Exception Current => exception;
    }

    private sealed class PinRegistry
    {
        private readonly List<GCHandle> handles = new List<GCHandle>();

        public void Add(GCHandle handle) => handles.Add(handle);

        public void EB33550F()
        {
            foreach (var h in handles) if (h.IsAllocated) h.Free();
            handles.Clear();
        }
    }

    /// <summary>
    /// Operand reader over the instruction bytes (little-endian), position BE8E74A2.
    /// </summary>
    private sealed partial class A62F53B8
    {
        private readonly byte[] PF3C4B14;
        private int BE8E74A2;

        public A62F53B8(byte[] code)
        {
            PF3C4B14 = code ?? new byte[0];
        }

        private byte u8() => PF3C4B14[BE8E74A2++];
        private short i16() { short v = BitConverter.ToInt16(PF3C4B14, BE8E74A2); BE8E74A2 += 2; return v; }
        private int i32() { int v = BitConverter.ToInt32(PF3C4B14, BE8E74A2); BE8E74A2 += 4; return v; }
        private long i64() { long v = BitConverter.ToInt64(PF3C4B14, BE8E74A2); BE8E74A2 += 8; return v; }

        /// <summary>Moves to the given position.</summary>
        public void EB2181B7(object position) => BE8E74A2 = Convert.ToInt32(position);

        /// <summary>Next instruction code.</summary>
        public int J81F3E8B() => (int)ReadCompressedUInt32();

        /// <summary>True once the stream is read to its end.</summary>
        public bool KDA7A606() => BE8E74A2 >= PF3C4B14.Length;

        /// <summary>The exception already being handled at this point (none in a plain stream).</summary>
        public object G4BAFF9F() => null;

        public byte BB28712E() => u8();
        public byte DC17AF05() => u8();
        public byte E5809B83() => u8();
        public byte F6B2C319() => u8();
        public byte HA01CA26() => u8();
        public byte J53BD192() => u8();
        public byte JBA08A35() => u8();
        public byte JBA5BFAC() => u8();
        public byte K235E1A8() => u8();
        public byte L80C661A() => u8();

        public short A3211539() => i16();
        public short D13A0C12() => i16();
        public short DE041E39() => i16();
        public short ED13AC95() => i16();
        public short FA13E128() => i16();
        public short J996109C() => i16();
        public short K6BD7219() => i16();
        public short N2A20481() => i16();
        public short N5310727() => i16();
        public short O53A24A7() => i16();

        public int D5AA75B6() => i32();
        public int EB3172B3() => i32();
        public int F4B98D18() => i32();
        public int G9AA5891() => i32();
        public int I312ED16() => i32();
        public int LBA607BD() => i32();
        public int M6293D80() => i32();
        public int N4147033() => i32();
        public int PB3F1F16() => i32();
        public int PE919CAD() => i32();

        public long A6B2661D() => i64();
        public long C1A2262D() => i64();
        public long D5A07F83() => i64();
        public long F69BE8A8() => i64();
        public long J12A0F27() => i64();
        public long K80D91A3() => i64();
    }

    /// <summary>
    /// A value on the evaluation stack or in a local slot. Each reading converts the held object
    /// (AEAF2E86) to the asked type; value kinds override the readings they hold natively.
    /// </summary>
    internal abstract class O89AD2BA
    {
        /// <summary>
        /// Pointer size of the process: 4 selects the 32-bit operators, anything else the 64-bit ones.
        /// </summary>
        public static readonly int FB90AB9B = IntPtr.Size;

        public abstract object AEAF2E86();

        public virtual void PDA1EA38(object value)
        {
            throw new InvalidOperationException("The value cannot be assigned.");
        }

        public virtual O89AD2BA D99D589A() => this;

        /// <summary>
        /// A reference to the storage of the value (field or array element); plain values have none.
        /// </summary>
        public virtual O89AD2BA KBA61129()
        {
            throw new InvalidOperationException("The value has no address.");
        }

        public virtual O89AD2BA M8B970B7(Type type)
        {
            object value = AEAF2E86();
            if (value == null || type == null || type.IsInstanceOfType(value)) return new LDA47AAB(value);
            if (type.IsEnum) return new LDA47AAB(Enum.ToObject(type, value));
            return new LDA47AAB(Convert.ChangeType(value, type));
        }

        public virtual IntPtr I1AB839A() => AEAF2E86() is IntPtr p ? p : new IntPtr(O719F19A());
        public virtual bool IF844CAE() => Convert.ToBoolean(AEAF2E86());
        public virtual byte J6A1040D() => unchecked((byte)O719F19A());
        public virtual char A7239586() => unchecked((char)O719F19A());
        public virtual double B7AED394() => Convert.ToDouble(AEAF2E86());
        public virtual float L1230BBB() => Convert.ToSingle(AEAF2E86());
        public virtual int MA985E96() => unchecked((int)O719F19A());
        public virtual long O719F19A()
        {
            object value = AEAF2E86();
            switch (value)
            {
                case null: return 0;
                case bool b: return b ? 1 : 0;
                case ulong u: return unchecked((long)u);
                case IntPtr p: return p.ToInt64();
                case UIntPtr up: return unchecked((long)up.ToUInt64());
                case char c: return c;
                default: return Convert.ToInt64(value);
            }
        }
        public virtual sbyte G8B96324() => unchecked((sbyte)O719F19A());
        public virtual short C2B91018() => unchecked((short)O719F19A());
        public virtual uint P485E430() => unchecked((uint)O719F19A());
        public virtual ulong M80ADF0D() => unchecked((ulong)O719F19A());
        public virtual ushort C9024D15() => unchecked((ushort)O719F19A());

        /// <summary>
        /// Releases what the value holds pinned; a plain value holds nothing.
        /// </summary>
        public virtual void I819EB99()
        {
        }

        /// <summary>
        /// Writes the value into unmanaged memory at destination as the given type.
        /// </summary>
        public virtual unsafe void K2105E22(void* destination, Type type)
        {
            object value = M8B970B7(type).AEAF2E86();
            Marshal.StructureToPtr(value, (IntPtr)destination, false);
        }
    }

    /// <summary>
    /// A numeric stack value.
    /// </summary>
    internal abstract class B72F308E : O89AD2BA
    {
    }

    /// <summary>
    /// An object reference (or boxed value) on the stack.
    /// </summary>
    internal class LDA47AAB : O89AD2BA
    {
        private object value;

        public LDA47AAB(object value)
        {
            this.value = value;
        }

        public override object AEAF2E86() => value;

        public override void PDA1EA38(object newValue)
        {
            O89AD2BA wrapped = newValue as O89AD2BA;
            value = wrapped != null ? wrapped.AEAF2E86() : newValue;
        }

        public override O89AD2BA D99D589A() => new LDA47AAB(value);
    }

    /// <summary>
    /// A reference to a storage place (field or array element) that a value reads and writes through.
    /// </summary>
    internal abstract class A335F707
    {
        public abstract object FB9B2F03();
        public abstract void G3833EA2(object value);
        public abstract A335F707 M305B2A7();

        public unsafe void AC3AE22C(void* destination)
        {
            object value = FB9B2F03();
            if (value != null) Marshal.StructureToPtr(value, (IntPtr)destination, false);
        }
    }

    private sealed class FieldSlot : A335F707
    {
        private readonly FieldInfo field;
        private readonly object instance;

        public FieldSlot(FieldInfo field, object instance)
        {
            this.field = field;
            this.instance = instance;
        }

        public override object FB9B2F03() => field.GetValue(instance);
        public override void G3833EA2(object value) => field.SetValue(instance, value);
        public override A335F707 M305B2A7() => new FieldSlot(field, instance);
    }

    private sealed class ElementSlot : A335F707
    {
        private readonly Array array;
        private readonly int index;

        public ElementSlot(Array array, int index)
        {
            this.array = array;
            this.index = index;
        }

        public override object FB9B2F03() => array.GetValue(index);
        public override void G3833EA2(object value) => array.SetValue(value, index);
        public override A335F707 M305B2A7() => new ElementSlot(array, index);
    }

    /// <summary>
    /// A field of an object: member is the FieldInfo, the value the instance holding it.
    /// </summary>
    private sealed class F43B1A92 : O89AD2BA
    {
        private readonly FieldInfo field;
        private readonly object instance;

        public F43B1A92(object member, O89AD2BA owner)
        {
            field = (FieldInfo)member;
            instance = owner?.AEAF2E86();
        }

        public override object AEAF2E86() => field.GetValue(instance);
        public override void PDA1EA38(object value)
        {
            O89AD2BA wrapped = value as O89AD2BA;
            field.SetValue(instance, wrapped != null ? wrapped.AEAF2E86() : value);
        }
        public override O89AD2BA KBA61129() => new HDA366AC(new FieldSlot(field, instance));
    }

    /// <summary>
    /// A static field (member) read and written through the running interpreter.
    /// </summary>
    private sealed class CA30F9A2 : O89AD2BA
    {
        private readonly FieldInfo field;
        private readonly G7985C09 owner;

        public CA30F9A2(object member, G7985C09 owner)
        {
            field = (FieldInfo)member;
            this.owner = owner;
        }

        public override object AEAF2E86() => field.GetValue(null);
        public override void PDA1EA38(object value)
        {
            O89AD2BA wrapped = value as O89AD2BA;
            field.SetValue(null, wrapped != null ? wrapped.AEAF2E86() : value);
        }
        public override O89AD2BA KBA61129() => new HDA366AC(new FieldSlot(field, null));
    }

    /// <summary>
    /// An element of an array.
    /// </summary>
    private sealed class K998B337 : O89AD2BA
    {
        private readonly Array array;
        private readonly int index;

        public K998B337(object array, int index)
        {
            this.array = (Array)array;
            this.index = index;
        }

        public override object AEAF2E86() => array.GetValue(index);
        public override void PDA1EA38(object value)
        {
            O89AD2BA wrapped = value as O89AD2BA;
            array.SetValue(wrapped != null ? wrapped.AEAF2E86() : value, index);
        }
        public override O89AD2BA KBA61129() => new HDA366AC(new ElementSlot(array, index));
    }

    /// <summary>
    /// Result of an overflow-checked operation: the value, and a non-zero status when it overflowed.
    /// </summary>
    private sealed class K03C8EBB : O89AD2BA
    {
        private readonly O89AD2BA value;
        private readonly long status;

        public K03C8EBB(O89AD2BA value, long status)
        {
            this.value = value;
            this.status = status;
        }

        private O89AD2BA checkedValue()
        {
            if (status != 0) throw new OverflowException();
            return value;
        }

        public override object AEAF2E86() => checkedValue().AEAF2E86();
        public override O89AD2BA D99D589A() => checkedValue().D99D589A();
        public override int MA985E96() => checkedValue().MA985E96();
        public override long O719F19A() => checkedValue().O719F19A();
        public override ulong M80ADF0D() => checkedValue().M80ADF0D();
        public override uint P485E430() => checkedValue().P485E430();
    }

    /// <summary>
    /// Full 128-bit product of two 64-bit operands: G8A76598 the low half, BD96AB23 the high half.
    /// </summary>
    private sealed class NA256490
    {
        public ulong G8A76598;
        public ulong BD96AB23;

        /// <summary>Signed product.</summary>
        public void CC3DA035(long left, long right)
        {
            var product = (System.Numerics.BigInteger)left * right;
            G8A76598 = (ulong)(product & ulong.MaxValue);
            BD96AB23 = (ulong)((product >> 64) & ulong.MaxValue);
        }

        /// <summary>Unsigned product.</summary>
        public void K984A5AC(ulong left, ulong right)
        {
            var product = (System.Numerics.BigInteger)left * right;
            G8A76598 = (ulong)(product & ulong.MaxValue);
            BD96AB23 = (ulong)(product >> 64);
        }
    }

    private sealed class I9849D3C : B72F308E
    {
        private readonly int value;
        public I9849D3C(int value) { this.value = value; }
        public override object AEAF2E86() => value;
        public override int MA985E96() => value;
        public override long O719F19A() => value;
        public override uint P485E430() => unchecked((uint)value);
        public override ulong M80ADF0D() => unchecked((uint)value);

        private static O89AD2BA mulOvf(O89AD2BA left, O89AD2BA right)
        {
            long product = (long)left.MA985E96() * right.MA985E96();
            return new K03C8EBB(new I9849D3C(unchecked((int)product)), product != (int)product ? 1 : 0);
        }

        private static O89AD2BA mulOvfUn(O89AD2BA left, O89AD2BA right)
        {
            ulong product = (ulong)left.P485E430() * right.P485E430();
            return new K03C8EBB(new I9849D3C(unchecked((int)product)), product > uint.MaxValue ? 1 : 0);
        }

        // The 32-bit counterparts of the F0B73A30 operators they are paired with in NC26A32D.
        public static O89AD2BA A707BA1D(O89AD2BA left, O89AD2BA right) => mulOvfUn(left, right);
        public static O89AD2BA PE821423(O89AD2BA left, O89AD2BA right) => mulOvfUn(left, right);
        public static O89AD2BA L9B5B630(O89AD2BA left, O89AD2BA right) => mulOvf(left, right);
        public static O89AD2BA O890D987(O89AD2BA left, O89AD2BA right) => mulOvf(left, right);
        public static O89AD2BA F1103E3D(O89AD2BA left, O89AD2BA right) => mulOvf(left, right);
        public static O89AD2BA DC24670F(O89AD2BA left, O89AD2BA right) => mulOvf(left, right);
        public static O89AD2BA N6BA2C39(O89AD2BA left, O89AD2BA right) => mulOvf(left, right);
        public static O89AD2BA B9AF0617(O89AD2BA left, O89AD2BA right) => mulOvf(left, right);
        public static O89AD2BA K6157EAD(O89AD2BA left, O89AD2BA right) => mulOvf(left, right);
        public static O89AD2BA BD931FBF(O89AD2BA left, O89AD2BA right) => new I9849D3C(unchecked((int)(left.P485E430() % right.P485E430())));
        public static O89AD2BA FEB9811B(O89AD2BA left, O89AD2BA right) => new I9849D3C(left.MA985E96() % right.MA985E96());
        public static O89AD2BA BE33243F(O89AD2BA left, O89AD2BA right) => new I9849D3C(left.MA985E96() / right.MA985E96());
        public static O89AD2BA AA803CB1(O89AD2BA left, O89AD2BA right) => mulOvf(left, right);
        public static O89AD2BA L39F268C(O89AD2BA left, O89AD2BA right) => new I9849D3C(unchecked((int)(left.P485E430() / right.P485E430())));
    }

    private sealed partial class F0B73A30
    {
        public F0B73A30(long value) { I70BF936 = value; }

        /// <summary>Unsigned division, the 64-bit counterpart of I9849D3C.L39F268C.</summary>
        public static O89AD2BA A893A0AF(O89AD2BA left, O89AD2BA right) => new F0B73A30(unchecked((long)(left.M80ADF0D() / right.M80ADF0D())));
    }

    private sealed partial class NC26A32D
    {
        public NC26A32D(IntPtr value) { ADAD0DAA = value; }
        public override object AEAF2E86() => ADAD0DAA;

        // The operator families these files define are overflow-checked products, quotients and
        // remainders; the two below, called only from handlers, are taken as the signed and the
        // unsigned checked product at pointer size.
        public static O89AD2BA K6BE9DB4(O89AD2BA left, O89AD2BA right)
            => FB90AB9B != 4 ? F0B73A30.LB3FD68A(left, right) : I9849D3C.AA803CB1(left, right);

        public static O89AD2BA A2101B9A(O89AD2BA left, O89AD2BA right)
            => FB90AB9B != 4 ? F0B73A30.DC252A9C(left, right) : I9849D3C.A707BA1D(left, right);
    }

    /// <summary>
    /// Native unsigned integer value.
    /// </summary>
    private sealed class N688849B : B72F308E
    {
        private readonly UIntPtr value;
        public N688849B(UIntPtr value) { this.value = value; }
        public override object AEAF2E86() => value;
        public override ulong M80ADF0D() => value.ToUInt64();
        public override long O719F19A() => unchecked((long)value.ToUInt64());
    }

    /// <summary>
    /// A reference to a local slot's value: reads and writes go to the value held in the slot.
    /// </summary>
    private sealed class HD39DDA5 : O89AD2BA
    {
        private readonly O89AD2BA local;
        public HD39DDA5(O89AD2BA local) { this.local = local; }
        public override object AEAF2E86() => local.AEAF2E86();
        public override void PDA1EA38(object value) => local.PDA1EA38(value);
    }

    /// <summary>
    /// A value at an unmanaged address (G7AC7B9D) of type FBB91A22.
    /// </summary>
    private sealed partial class AD2B2595
    {
        private readonly Type FBB91A22;
        private readonly nint G7AC7B9D;
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<Type, D8AE1809> K899D69F;
    }

    private sealed class JB1A5A37 : B72F308E
    {
        private readonly byte value;
        public JB1A5A37(byte value) { this.value = value; }
        public override object AEAF2E86() => value;
    }

    private sealed class M0A4F1A8 : B72F308E
    {
        private readonly sbyte value;
        public M0A4F1A8(sbyte value) { this.value = value; }
        public override object AEAF2E86() => value;
    }

    private sealed class A0858C26 : B72F308E
    {
        private readonly short value;
        public A0858C26(short value) { this.value = value; }
        public override object AEAF2E86() => value;
    }

    private sealed class LF3152AD : B72F308E
    {
        private readonly ushort value;
        public LF3152AD(ushort value) { this.value = value; }
        public override object AEAF2E86() => value;
    }

    private sealed class A592E986 : B72F308E
    {
        private readonly double value;
        public A592E986(double value) { this.value = value; }
        public override object AEAF2E86() => value;
        public override double B7AED394() => value;
    }
}

internal static partial class NativeImageSections
{
    /// <summary>
    /// Pinned by GetImageBase, whose address it gives.
    /// </summary>
    private static byte NCA47932;
}

/// <summary>
/// Section table entries of the loaded image, as NativeImageSections keeps them.
/// </summary>
internal static class A6BA69A6
{
    internal struct B18EFF9A
    {
        public uint VirtualAddress;
        public uint VirtualSize;
        public uint PointerToRawData;
        public uint SizeOfRawData;
    }
}
