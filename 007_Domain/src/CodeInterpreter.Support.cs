// The parts of the interpreter class CodeInterpreter that its other files use but no file declares: the operand
// base members, the operand stack (stack), the instruction reader (reader), token resolution (ResolveToken)
// and the operand holders the handlers create, only as the calls in CodeInterpreter*.cs use them; it decodes
// nothing and holds no instruction stream of its own.
using System;
using System.Collections.Generic;
using System.Reflection;

public partial class CodeInterpreter
{
    /// <summary>The operand stack and the local slots of the running method.</summary>
    private OperandStack stack;

    /// <summary>Reads the immediates of the current instruction.</summary>
    private InstructionReader reader;

    /// <summary>The module whose metadata tokens the instructions name.</summary>
    private Module tokenModule = typeof(CodeInterpreter).Module;

    /// <summary>Resolves a metadata token of the module: a string, a type, a field or a method.</summary>
    private object ResolveToken(int token)
    {
        if ((token & unchecked((int)0xFF000000)) == 0x70000000)
        {
            return tokenModule.ResolveString(token);
        }
        return tokenModule.ResolveMember(token);
    }

    private sealed class OperandStack
    {
        private readonly Stack<Operand> values = new Stack<Operand>();
        private readonly Dictionary<int, Operand> locals = new Dictionary<int, Operand>();

        /// <summary>Pushes an operand.</summary>
        public void Push(Operand value)
        {
            values.Push(value);
        }

        /// <summary>Pops the top operand.</summary>
        public Operand Pop()
        {
            return values.Pop();
        }

        /// <summary>Returns the top operand without popping it.</summary>
        public Operand Peek()
        {
            return values.Peek();
        }

        /// <summary>Reads a local slot; an unset slot reads as null.</summary>
        public Operand GetLocal(int index)
        {
            return locals.TryGetValue(index, out var value) ? value : null;
        }

        /// <summary>Writes a local slot.</summary>
        public void SetLocal(int index, Operand value)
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
        public byte ReadByteA() => u8();
        public byte ReadByteB() => u8();
        public byte ReadByteC() => u8();
        public byte ReadByteD() => u8();
        public byte ReadByteE() => u8();
        public byte ReadByteF() => u8();
        public byte ReadByteG() => u8();
        public byte ReadByteH() => u8();
        public byte ReadByteI() => u8();
        public byte ReadByteJ() => u8();

        // 16-bit immediates
        public short ReadInt16A() => i16();
        public short ReadInt16B() => i16();
        public short ReadInt16C() => i16();
        public short ReadInt16D() => i16();
        public short ReadInt16E() => i16();
        public short ReadInt16F() => i16();
        public short ReadInt16G() => i16();
        public short ReadInt16H() => i16();
        public short ReadInt16I() => i16();
        public short ReadInt16J() => i16();

        // 32-bit immediates
        public int ReadInt32A() => i32();
        public int ReadInt32B() => i32();
        public int ReadInt32C() => i32();
        public int ReadInt32D() => i32();
        public int ReadInt32E() => i32();
        public int ReadInt32F() => i32();
        public int ReadInt32G() => i32();
        public int ReadInt32H() => i32();
        public int ReadInt32I() => i32();
        public int ReadInt32J() => i32();
        public int ReadInt32K() => i32();

        // 64-bit immediates
        public long ReadInt64A() => i64();
        public long ReadInt64B() => i64();
        public long ReadInt64C() => i64();
    }

    private abstract partial class Operand
    {
        /// <summary>Pointer size of the process (4 or 8), set by the static constructor.</summary>
        internal static int PointerSize;

        /// <summary>The base method that takes a single void* (found by the static constructor).</summary>
        private static MethodInfo voidPointerMethod;

        // Reads and writes every operand kind answers; a kind that has no such view refuses.
        public virtual object AsObject() { throw new InvalidOperationException(); }
        public virtual int AsInt32() { throw new InvalidOperationException(); }
        public virtual sbyte AsSByte() { throw new InvalidOperationException(); }
        public virtual byte AsByte() { throw new InvalidOperationException(); }
        public virtual short AsInt16() { throw new InvalidOperationException(); }
        public virtual ushort AsUInt16() { throw new InvalidOperationException(); }
        public virtual uint AsUInt32() { throw new InvalidOperationException(); }
        public virtual ulong AsUInt64() { throw new InvalidOperationException(); }
        public virtual float AsSingle() { throw new InvalidOperationException(); }
        public virtual double AsDouble() { throw new InvalidOperationException(); }
        public virtual bool AsBoolean() { throw new InvalidOperationException(); }
        public virtual Operand Copy() { throw new InvalidOperationException(); }
        public virtual void Assign(object value) { throw new InvalidOperationException(); }
        public virtual Operand fll() { throw new InvalidOperationException(); }
        public virtual object GetFieldValue(FieldInfo field) { throw new InvalidOperationException(); }
        public virtual void SetFieldValue(FieldInfo field, object value) { throw new InvalidOperationException(); }
        public virtual unsafe void B89FBD98(void* address, Type type) { throw new InvalidOperationException(); }

        /// <summary>The operand converted to the given type.</summary>
        public virtual Operand ConvertTo(Type type)
        {
            return FromObject(AsObject(), type);
        }
    }

    /// <summary>Base of the operands that hold one primitive value; the views read it through AsInt64.</summary>
    private abstract class PrimitiveOperand : Operand
    {
        public override int AsInt32() => unchecked((int)AsInt64());
        public override sbyte AsSByte() => unchecked((sbyte)AsInt64());
        public override byte AsByte() => unchecked((byte)AsInt64());
        public override short AsInt16() => unchecked((short)AsInt64());
        public override ushort AsUInt16() => unchecked((ushort)AsInt64());
        public override uint AsUInt32() => unchecked((uint)AsInt64());
        public override ulong AsUInt64() => unchecked((ulong)AsInt64());
        public override double AsDouble() => Convert.ToDouble(AsObject());
        public override float AsSingle() => (float)AsDouble();
        public override bool AsBoolean() => AsInt64() != 0;
    }

    private sealed class BooleanOperand : PrimitiveOperand
    {
        private bool value;
        public BooleanOperand(bool value) { this.value = value; }
        public override object AsObject() => value;
        public override long AsInt64() => value ? 1 : 0;
        public override Operand Copy() => new Int32Operand(value ? 1 : 0);
        public override void Assign(object v) { value = v is Operand o ? o.AsBoolean() : Convert.ToBoolean(v); }
    }

    private sealed class ByteOperand : PrimitiveOperand
    {
        private byte value;
        public ByteOperand(byte value) { this.value = value; }
        public override object AsObject() => value;
        public override long AsInt64() => value;
        public override Operand Copy() => new Int32Operand(value);
        public override void Assign(object v) { value = v is Operand o ? o.AsByte() : Convert.ToByte(v); }
    }

    private sealed class Int16Operand : PrimitiveOperand
    {
        private short value;
        public Int16Operand(short value) { this.value = value; }
        public override object AsObject() => value;
        public override long AsInt64() => value;
        public override Operand Copy() => new Int32Operand(value);
        public override void Assign(object v) { value = v is Operand o ? o.AsInt16() : Convert.ToInt16(v); }
    }

    private sealed class UInt16Operand : PrimitiveOperand
    {
        private ushort value;
        public UInt16Operand(ushort value) { this.value = value; }
        public override object AsObject() => value;
        public override long AsInt64() => value;
        public override Operand Copy() => new Int32Operand(value);
        public override void Assign(object v) { value = v is Operand o ? o.AsUInt16() : Convert.ToUInt16(v); }
    }

    private sealed class UInt64Operand : PrimitiveOperand
    {
        private ulong value;
        public UInt64Operand(ulong value) { this.value = value; }
        public override object AsObject() => value;
        public override long AsInt64() => unchecked((long)value);
        public override ulong AsUInt64() => value;
        public override double AsDouble() => value;
        public override Operand Copy() => new Int64Operand(unchecked((long)value));
        public override void Assign(object v) { value = v is Operand o ? o.AsUInt64() : Convert.ToUInt64(v); }
    }

    private sealed class SingleOperand : PrimitiveOperand
    {
        private float value;
        public SingleOperand(float value) { this.value = value; }
        public override object AsObject() => value;
        public override long AsInt64() => (long)value;
        public override double AsDouble() => value;
        public override float AsSingle() => value;
        public override Operand Copy() => new DoubleOperand(value);
        public override void Assign(object v) { value = v is Operand o ? o.AsSingle() : Convert.ToSingle(v); }
    }

    private sealed class DoubleOperand : PrimitiveOperand
    {
        private double value;
        public DoubleOperand(double value) { this.value = value; }
        public override object AsObject() => value;
        public override long AsInt64() => (long)value;
        public override double AsDouble() => value;
        public override Operand Copy() => new DoubleOperand(value);
        public override void Assign(object v) { value = v is Operand o ? o.AsDouble() : Convert.ToDouble(v); }
    }

    /// <summary>A native integer.</summary>
    private sealed class NativeIntOperand : PrimitiveOperand
    {
        private nint value;
        public NativeIntOperand(nint value) { this.value = value; }
        public override object AsObject() => value;
        public override long AsInt64() => value;
        public override nint AsNativeInt() => value;
        public override Operand Copy() => new NativeIntOperand(value);
        public override void Assign(object v) { value = v is Operand o ? o.AsNativeInt() : (nint)v; }

        // Native-int binary operations: the tree names no operation for these three handlers.
        public static Operand A6B15C0F(Operand left, Operand right) { throw new NotSupportedException(); }
        public static Operand CF377417(Operand left, Operand right) { throw new NotSupportedException(); }
        public static Operand EEB42D81(Operand left, Operand right) { throw new NotSupportedException(); }
    }

    /// <summary>An enum value, kept as the enum instance.</summary>
    private sealed class EnumOperand : PrimitiveOperand
    {
        private object value;
        public EnumOperand(object value) { this.value = value; }
        public override object AsObject() => value;
        public override long AsInt64() => Convert.ToInt64(value);
        public override Operand Copy() => new EnumOperand(value);
        public override void Assign(object v) { value = Enum.ToObject(value.GetType(), v is Operand o ? o.AsInt64() : v); }
    }

    /// <summary>Any other value type, boxed.</summary>
    private sealed class ValueTypeOperand : Operand
    {
        private readonly Type type;
        private object value;
        public ValueTypeOperand(Type type, object value) { this.type = type; this.value = value ?? Activator.CreateInstance(type); }
        public override object AsObject() => value;
        public override Operand Copy() => new ValueTypeOperand(type, value);
        public override void Assign(object v) { value = v is Operand o ? o.AsObject() : v; }
        public override object GetFieldValue(FieldInfo field) => field.GetValue(value);
        public override void SetFieldValue(FieldInfo field, object v) { field.SetValue(value, v); }
    }

    /// <summary>Address operands: they carry the native address they were made from.</summary>
    private sealed class ei : Operand
    {
        private readonly nint address;
        public ei(nint address) { this.address = address; }
        public override object AsObject() => address;
        public override nint AsNativeInt() => address;
        public override Operand Copy() => new ei(address);
    }

    private sealed class dx : Operand
    {
        private readonly nint address;
        public dx(nint address) { this.address = address; }
        public override object AsObject() => address;
        public override nint AsNativeInt() => address;
        public override Operand Copy() => new dx(address);
    }

    /// <summary>Object operands of the two interpreter-owned reference types.</summary>
    private sealed class ej : Operand
    {
        private object value;
        public ej(object value) { this.value = value; }
        public override object AsObject() => value;
        public override Operand Copy() => new ej(value);
        public override void Assign(object v) { value = v is Operand o ? o.AsObject() : v; }
    }

    private sealed class DA8B662B : Operand
    {
        private object value;
        public DA8B662B(object value) { this.value = value; }
        public override object AsObject() => value;
        public override Operand Copy() => new DA8B662B(value);
        public override void Assign(object v) { value = v is Operand o ? o.AsObject() : v; }
    }

    /// <summary>The result of a checked operation and a nonzero code when it overflowed.</summary>
    private sealed class CheckedResultOperand : Operand
    {
        private readonly Operand result;
        private readonly int overflowCode;
        public CheckedResultOperand(Operand result, int overflowCode) { this.result = result; this.overflowCode = overflowCode; }
        public bool overflowed => overflowCode != 0;
        public override object AsObject() => result.AsObject();
        public override long AsInt64() => result.AsInt64();
        public override int AsInt32() => result.AsInt32();
        public override uint AsUInt32() => result.AsUInt32();
        public override ulong AsUInt64() => result.AsUInt64();
        public override double AsDouble() => result.AsDouble();
        public override Operand Copy() => result.Copy();
    }

    /// <summary>128-bit products: Low holds the low 64 bits, High the high 64 bits.</summary>
    private sealed class Int128Product
    {
        public ulong Low;
        public ulong High;

        /// <summary>Unsigned 64 x 64 bit product.</summary>
        public void MultiplyUnsigned(ulong left, ulong right)
        {
            ulong l0 = (uint)left, l1 = left >> 32, r0 = (uint)right, r1 = right >> 32;
            ulong p00 = l0 * r0, p01 = l0 * r1, p10 = l1 * r0, p11 = l1 * r1;
            ulong middle = (p00 >> 32) + (uint)p01 + (uint)p10;
            Low = (middle << 32) | (uint)p00;
            High = p11 + (p01 >> 32) + (p10 >> 32) + (middle >> 32);
        }

        /// <summary>Signed 64 x 64 bit product (two's complement high word).</summary>
        public void MultiplySigned(long left, long right)
        {
            MultiplyUnsigned(unchecked((ulong)left), unchecked((ulong)right));
            if (left < 0) High = unchecked(High - (ulong)right);
            if (right < 0) High = unchecked(High - (ulong)left);
        }
    }

    /// <summary>A field of an object operand: reads and writes go to the field.</summary>
    private sealed class InstanceFieldOperand : Operand
    {
        private readonly object owner;
        private readonly Operand target;
        public InstanceFieldOperand(object owner, Operand target) { this.owner = owner; this.target = target; }
        public override object AsObject() => owner is FieldInfo f ? f.GetValue(target?.AsObject()) : owner;
        public override Operand fll() => target;
        public override Operand Copy() => new InstanceFieldOperand(owner, target);
        public override void Assign(object v)
        {
            if (owner is FieldInfo f) f.SetValue(target?.AsObject(), v is Operand o ? o.AsObject() : v);
            else throw new InvalidOperationException();
        }
    }

    /// <summary>A static field or type slot read and written through the running interpreter.</summary>
    private sealed class StaticFieldOperand : Operand
    {
        private readonly object member;
        private readonly CodeInterpreter owner;
        public StaticFieldOperand(object member, CodeInterpreter owner) { this.member = member; this.owner = owner; }
        public override object AsObject() => member is FieldInfo f ? f.GetValue(null) : member;
        public override Operand Copy() => new StaticFieldOperand(member, owner);
        public override void Assign(object v)
        {
            if (member is FieldInfo f) f.SetValue(null, v is Operand o ? o.AsObject() : v);
            else throw new InvalidOperationException();
        }
    }

    private sealed partial class ArrayElementOperand
    {
        /// <summary>The array whose slot this operand stands for.</summary>
        private Array targetArray;

        /// <summary>The slot's index.</summary>
        private int elementIndex;
    }

    private sealed partial class Int32Operand
    {
        public Int32Operand(int value) { number = value; }

        // 32-bit binary operations: the tree names no operation for these three handlers.
        public static Operand fmr(Operand left, Operand right) { throw new NotSupportedException(); }
        public static Operand D896231E(Operand left, Operand right) { throw new NotSupportedException(); }
        public static Operand A13DE784(Operand left, Operand right) { throw new NotSupportedException(); }
    }

    private sealed partial class Int64Operand
    {
        public Int64Operand(long value) { number = value; }

        // 64-bit binary operations: the tree names no operation for these three handlers.
        public static Operand fts(Operand left, Operand right) { throw new NotSupportedException(); }
        public static Operand ftq(Operand left, Operand right) { throw new NotSupportedException(); }
        public static Operand A204C022(Operand left, Operand right) { throw new NotSupportedException(); }
    }

    private partial class ReferenceOperand
    {
        public ReferenceOperand(object target) { this.target = target; }
    }
}
