// Nested types and members of the interpreter class InstructionInterpreter that its own pieces use but do not
// declare, each with only what those pieces call, worked out from how they are called. Nothing
// here decodes a hidden program, string or resource: the interpreter is built over the operand
// bytes it is given, and no dispatch table is written (the pieces hold none).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
namespace Controller.API;

public partial class InstructionInterpreter
{
    /// <summary>
    /// Operand stream the handlers read their inline operands from.
    /// </summary>
    private readonly OperandReader operands;

    /// <summary>
    /// Local slots (the first entries) and evaluation stack of the running method.
    /// </summary>
    private readonly Frame frame = new Frame();

    public InstructionInterpreter(byte[] code)
    {
        operands = new OperandReader(code);
    }

    /// <summary>
    /// The member, type or string a metadata token of this module stands for.
    /// </summary>
    private object ResolveToken(int token)
    {
        Module module = typeof(InstructionInterpreter).Module;
        if ((token & 0xFF000000) == 0x70000000)
        {
            return module.ResolveString(token);
        }
        return module.ResolveMember(token);
    }

    /// <summary>
    /// Little-endian reader over the operand bytes; every read of a given width is the same read.
    /// </summary>
    private sealed partial class OperandReader
    {
        public OperandReader(byte[] code)
        {
            bytes = code ?? new byte[0];
        }

        private short i16() => (short)(NextByte() | (NextByte() << 8));
        private int i32() => NextByte() | (NextByte() << 8) | (NextByte() << 16) | (NextByte() << 24);
        private long i64() => (uint)i32() | ((long)i32() << 32);

        public byte ReadByteA() => NextByte();
        public byte ReadByteB() => NextByte();
        public byte ReadByteC() => NextByte();
        public byte ReadByteD() => NextByte();
        public byte ReadByteE() => NextByte();
        public byte ReadByteF() => NextByte();
        public byte ReadByteG() => NextByte();
        public byte ReadByteH() => NextByte();
        public byte ReadByteI() => NextByte();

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

        public int ReadInt32A() => i32();
        public int ReadInt32B() => i32();
        public int ReadInt32C() => i32();
        public int ReadInt32D() => i32();
        public int ReadInt32E() => i32();
        public int ReadInt32F() => i32();
        public int ReadInt32G() => i32();
        public int ReadInt32H() => i32();
        public int ReadInt32I() => i32();

        public long ReadInt64A() => i64();
        public long ReadInt64B() => i64();
    }

    /// <summary>
    /// List under the local slots and the evaluation stack.
    /// </summary>
    private sealed class SlotList<T>
    {
        private readonly List<T> items = new List<T>();

        public int Count() => items.Count;

        public void Add(T item) => items.Add(item);

        public void Insert(int index, T item) => items.Insert(index, item);

        public T Get(int index) => items[index];

        public void Set(int index, T item) => items[index] = item;

        public T Last() => items[items.Count - 1];

        /// <summary>Removes and returns the last item.</summary>
        public T RemoveLast()
        {
            if (items.Count == 0)
            {
                throw new InvalidOperationException("Evaluation stack is empty.");
            }
            T last = items[items.Count - 1];
            items.RemoveAt(items.Count - 1);
            return last;
        }
    }

    /// <summary>
    /// Base of the frame Frame: SizeLocals sizes the local slots, GetFrame gives the frame.
    /// </summary>
    private abstract class FrameBase
    {
        public abstract void SizeLocals(object value);

        public abstract object GetFrame();
    }

    /// <summary>
    /// Storage of one value of a known type, read and written as object (BF830B23 wraps it).
    /// </summary>
    private interface IF2B993D
    {
        object KE02B79E();

        void C2376185(object value);

        Type KDAB10AD();

        IF2B993D AF221C93();

        unsafe void JA375425(void* target);
    }

    private sealed class C82265A4<T> : IF2B993D
    {
        private T value;

        public C82265A4(T value)
        {
            this.value = value;
        }

        public object KE02B79E() => value;

        public void C2376185(object newValue) => value = (T)newValue;

        public Type KDAB10AD() => typeof(T);

        public IF2B993D AF221C93() => new C82265A4<T>(value);

        public unsafe void JA375425(void* target) => Marshal.StructureToPtr(value, (IntPtr)target, false);
    }

    /// <summary>
    /// A value on the evaluation stack or in a local slot. Each reading converts the held object
    /// (LA903506) to the asked type, wrapping as the CLI conversions do; value kinds override the
    /// readings they hold natively.
    /// </summary>
    private abstract class H3093623
    {
        /// <summary>
        /// Pointer size of the process: 4 selects the 32-bit operators, anything else the 64-bit ones.
        /// </summary>
        public static readonly int K915479D = IntPtr.Size;

        public abstract object LA903506();

        /// <summary>A copy of the value, as a load from a slot pushes it.</summary>
        public abstract H3093623 J0AC49B1();

        public virtual void NFB5153E(object value)
        {
            throw new InvalidOperationException("The value cannot be assigned.");
        }

        /// <summary>The value a reference (field, element) points at; a plain value is itself.</summary>
        public virtual H3093623 B01D1E04() => this;

        public virtual long B403AAB2()
        {
            object value = LA903506();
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

        public virtual int I71CC295() => unchecked((int)B403AAB2());
        public virtual uint P51CE184() => unchecked((uint)B403AAB2());
        public virtual ulong D2ABD137() => unchecked((ulong)B403AAB2());
        public virtual short A43AD082() => unchecked((short)B403AAB2());
        public virtual ushort B8A5739C() => unchecked((ushort)B403AAB2());
        public virtual byte FDBF602E() => unchecked((byte)B403AAB2());
        public virtual sbyte F88757B1() => unchecked((sbyte)B403AAB2());
        public virtual char DAAA852B() => unchecked((char)B403AAB2());
        public virtual double G6A59CB5() => Convert.ToDouble(LA903506());
        public virtual float I782EB27() => Convert.ToSingle(LA903506());
        public virtual bool D59F1734() => Convert.ToBoolean(LA903506());

        public virtual IntPtr GE0BD20F() => LA903506() is IntPtr p ? p : new IntPtr(B403AAB2());

        /// <summary>
        /// Releases what the value holds pinned; a plain value holds nothing.
        /// </summary>
        public virtual void KE8CB135()
        {
        }

        /// <summary>
        /// Writes the value into unmanaged memory at target as the given type.
        /// </summary>
        public virtual unsafe void CA1D8318(void* target, Type type)
        {
            Marshal.StructureToPtr(E9A416A3(type).LA903506(), (IntPtr)target, false);
        }

        /// <summary>
        /// The value converted to type (numeric types as the unchecked CLI conversions).
        /// </summary>
        public virtual H3093623 E9A416A3(Type type)
        {
            object value = LA903506();
            if (type == null || value == null || type.IsInstanceOfType(value))
            {
                return L908DA99(value, type);
            }
            object converted;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: converted = D59F1734(); break;
                case TypeCode.Char: converted = DAAA852B(); break;
                case TypeCode.SByte: converted = F88757B1(); break;
                case TypeCode.Byte: converted = FDBF602E(); break;
                case TypeCode.Int16: converted = A43AD082(); break;
                case TypeCode.UInt16: converted = B8A5739C(); break;
                case TypeCode.Int32: converted = I71CC295(); break;
                case TypeCode.UInt32: converted = P51CE184(); break;
                case TypeCode.Int64: converted = B403AAB2(); break;
                case TypeCode.UInt64: converted = D2ABD137(); break;
                case TypeCode.Single: converted = I782EB27(); break;
                case TypeCode.Double: converted = G6A59CB5(); break;
                default:
                    if (type == typeof(IntPtr)) converted = GE0BD20F();
                    else if (type == typeof(UIntPtr)) converted = new UIntPtr(D2ABD137());
                    else converted = Convert.ChangeType(value, type);
                    break;
            }
            if (type.IsEnum)
            {
                converted = System.Enum.ToObject(type, converted);
            }
            return L908DA99(converted, type);
        }

        /// <summary>
        /// A new stack value holding value as type (its own type when type is null).
        /// </summary>
        public static H3093623 L908DA99(object value, Type type)
        {
            if (value == null)
            {
                return new O409CD26(null);
            }
            if (type == null || type == typeof(object) || !type.IsValueType)
            {
                type = value.GetType();
            }
            if (type == typeof(IntPtr)) return new N53DFB1E((IntPtr)value);
            if (type == typeof(UIntPtr)) return new B889883E((UIntPtr)value);
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return new OB903235(Convert.ToBoolean(value) ? 1 : 0);
                case TypeCode.Char: return new OB903235(Convert.ToChar(value));
                case TypeCode.SByte: return new J589CB39(Convert.ToSByte(value));
                case TypeCode.Byte: return new NA34A51B(Convert.ToByte(value));
                case TypeCode.Int16: return new IF21B237(Convert.ToInt16(value));
                case TypeCode.UInt16: return new P1071484(Convert.ToUInt16(value));
                case TypeCode.Int32: return new OB903235(Convert.ToInt32(value));
                case TypeCode.UInt32: return new OB903235(unchecked((int)Convert.ToUInt32(value)));
                case TypeCode.Int64: return new M6A18202(Convert.ToInt64(value));
                case TypeCode.UInt64: return new M6A18202(unchecked((long)Convert.ToUInt64(value)));
                case TypeCode.Single: return new FDAD9225(Convert.ToSingle(value));
                case TypeCode.Double: return new FA2D5E3B(Convert.ToDouble(value));
                default: return new O409CD26(value);
            }
        }
    }

    /// <summary>
    /// A numeric stack value.
    /// </summary>
    private abstract class G1B91D2F : H3093623
    {
    }

    /// <summary>
    /// An object reference (or boxed value) on the stack.
    /// </summary>
    private sealed class O409CD26 : H3093623
    {
        private object value;

        public O409CD26(object value)
        {
            this.value = value;
        }

        public override object LA903506() => value;

        public override H3093623 J0AC49B1() => new O409CD26(value);

        public override void NFB5153E(object newValue)
        {
            H3093623 wrapped = newValue as H3093623;
            value = wrapped != null ? wrapped.LA903506() : newValue;
        }
    }

    /// <summary>
    /// Result of an overflow-checked operation: the value, and a non-zero code when it overflowed.
    /// Reading it throws OverflowException in that case.
    /// </summary>
    private sealed class B6B11414 : H3093623
    {
        private readonly H3093623 value;
        private readonly int overflow;

        public B6B11414(H3093623 value, int overflow)
        {
            this.value = value;
            this.overflow = overflow;
        }

        private H3093623 checkedValue()
        {
            if (overflow != 0)
            {
                throw new OverflowException();
            }
            return value;
        }

        public override object LA903506() => checkedValue().LA903506();
        public override H3093623 J0AC49B1() => checkedValue().J0AC49B1();
        public override int I71CC295() => checkedValue().I71CC295();
        public override long B403AAB2() => checkedValue().B403AAB2();
        public override uint P51CE184() => checkedValue().P51CE184();
        public override ulong D2ABD137() => checkedValue().D2ABD137();
        public override double G6A59CB5() => checkedValue().G6A59CB5();
    }

    /// <summary>
    /// A static field (member) read and written through the running interpreter.
    /// </summary>
    private sealed class F902CDB5 : H3093623
    {
        private readonly FieldInfo field;
        private readonly InstructionInterpreter owner;

        public F902CDB5(object member, InstructionInterpreter owner)
        {
            field = (FieldInfo)member;
            this.owner = owner;
        }

        public override object LA903506() => field.GetValue(null);

        public override H3093623 J0AC49B1() => L908DA99(LA903506(), field.FieldType);

        public override H3093623 B01D1E04() => L908DA99(LA903506(), field.FieldType);

        public override void NFB5153E(object value)
        {
            H3093623 wrapped = value as H3093623;
            field.SetValue(null, wrapped != null ? wrapped.E9A416A3(field.FieldType).LA903506() : value);
        }
    }

    /// <summary>
    /// A field (member) of the object the instance value holds.
    /// </summary>
    private sealed class J09AA4A2 : H3093623
    {
        private readonly FieldInfo field;
        private readonly object instance;

        public J09AA4A2(object member, H3093623 owner)
        {
            field = (FieldInfo)member;
            instance = owner?.LA903506();
        }

        public override object LA903506() => field.GetValue(instance);

        public override H3093623 J0AC49B1() => L908DA99(LA903506(), field.FieldType);

        public override H3093623 B01D1E04() => L908DA99(LA903506(), field.FieldType);

        public override void NFB5153E(object value)
        {
            H3093623 wrapped = value as H3093623;
            field.SetValue(instance, wrapped != null ? wrapped.E9A416A3(field.FieldType).LA903506() : value);
        }
    }

    /// <summary>
    /// A reference to a local slot's value: reads and writes go to the value held in the slot.
    /// </summary>
    private sealed class L3A3678A : H3093623
    {
        private readonly H3093623 local;

        public L3A3678A(H3093623 local)
        {
            this.local = local;
        }

        public override object LA903506() => local.LA903506();

        public override H3093623 J0AC49B1() => this;

        public override H3093623 B01D1E04() => local.J0AC49B1();

        public override void NFB5153E(object value) => local.NFB5153E(value);
    }

    private sealed partial class OB903235
    {
        public OB903235(int value)
        {
            F49CED1E = value;
        }

        public override object LA903506() => F49CED1E;

        public override H3093623 J0AC49B1() => new OB903235(F49CED1E);

        public override long B403AAB2() => F49CED1E;

        public override uint P51CE184() => unchecked((uint)F49CED1E);

        public override ulong D2ABD137() => unchecked((ulong)F49CED1E);

        public override void NFB5153E(object value)
        {
            H3093623 wrapped = value as H3093623;
            F49CED1E = wrapped != null ? wrapped.I71CC295() : Convert.ToInt32(value);
        }

        // The operator families these pieces define (C99BE0A7, JEBA0D36, N406CCB3) are
        // overflow-checked products; the operators below, called only from handlers, are taken
        // as the unsigned and the signed checked product.
        public static H3093623 FF0EBCA0(H3093623 first, H3093623 second) => JEBA0D36(first, second);
        public static H3093623 LA26640A(H3093623 first, H3093623 second) => C99BE0A7(first, second);
        public static H3093623 EB1A3002(H3093623 first, H3093623 second) => N406CCB3(first, second);
        public static H3093623 G0205238(H3093623 first, H3093623 second) => C99BE0A7(first, second);
    }

    /// <summary>
    /// A 64-bit integer value.
    /// </summary>
    private sealed class M6A18202 : G1B91D2F
    {
        private long value;

        public M6A18202(long value)
        {
            this.value = value;
        }

        public override object LA903506() => value;

        public override H3093623 J0AC49B1() => new M6A18202(value);

        public override long B403AAB2() => value;

        public override double G6A59CB5() => value;

        public override float I782EB27() => value;

        public override void NFB5153E(object newValue)
        {
            H3093623 wrapped = newValue as H3093623;
            value = wrapped != null ? wrapped.B403AAB2() : Convert.ToInt64(newValue);
        }

        /// <summary>Signed product with overflow check, through the 128-bit product E8910B2B.</summary>
        private static H3093623 mulOvf(H3093623 first, H3093623 second)
        {
            long left = first.B403AAB2();
            long right = second.B403AAB2();
            var product = new E8910B2B();
            product.K19CCCB4(left, right);
            long low = unchecked((long)product.I9904DB2);
            // The product fits when the high word is the sign extension of the low word.
            bool fits = product.O300C733 == (low < 0 ? ulong.MaxValue : 0UL);
            return new B6B11414(new M6A18202(low), fits ? 0 : 1);
        }

        /// <summary>Unsigned product with overflow check.</summary>
        private static H3093623 mulOvfUn(H3093623 first, H3093623 second)
        {
            var product = new E8910B2B();
            product.FF24C0A3(first.D2ABD137(), second.D2ABD137());
            return new B6B11414(new M6A18202(unchecked((long)product.I9904DB2)), product.O300C733 != 0 ? 1 : 0);
        }

        // The 64-bit counterparts of the OB903235 operators they are paired with in N53DFB1E.
        public static H3093623 D19F9CB6(H3093623 first, H3093623 second) => mulOvf(first, second);
        public static H3093623 H72D0022(H3093623 first, H3093623 second) => mulOvfUn(first, second);
        public static H3093623 E4BBD017(H3093623 first, H3093623 second) => mulOvf(first, second);
        public static H3093623 H507250C(H3093623 first, H3093623 second) => mulOvfUn(first, second);
        public static H3093623 IF25693B(H3093623 first, H3093623 second) => mulOvf(first, second);
    }

    /// <summary>
    /// A native-size integer value.
    /// </summary>
    private sealed partial class N53DFB1E
    {
        private nint N6A6809C;

        public override object LA903506() => (IntPtr)N6A6809C;

        public override H3093623 J0AC49B1() => new N53DFB1E(N6A6809C);

        public override long B403AAB2() => ((IntPtr)N6A6809C).ToInt64();

        public override IntPtr GE0BD20F() => N6A6809C;

        public override void NFB5153E(object value)
        {
            H3093623 wrapped = value as H3093623;
            N6A6809C = wrapped != null ? wrapped.GE0BD20F() : (IntPtr)value;
        }

        // Pointer-size dispatch as HE9AB23F and HFB38000 do.
        public static H3093623 OFABAB93(H3093623 left, H3093623 right)
            => K915479D == 4 ? OB903235.JEBA0D36(left, right) : M6A18202.E4BBD017(left, right);

        public static H3093623 P0A80332(H3093623 left, H3093623 right)
            => K915479D == 4 ? OB903235.C99BE0A7(left, right) : M6A18202.H507250C(left, right);
    }

    private sealed partial class B889883E
    {
        private UIntPtr CB120321;
    }

    private sealed partial class FDAD9225
    {
        public FDAD9225(float value)
        {
            OE2B6A34 = value;
        }
    }

    /// <summary>
    /// A double value.
    /// </summary>
    private sealed class FA2D5E3B : G1B91D2F
    {
        private double value;

        public FA2D5E3B(double value)
        {
            this.value = value;
        }

        public override object LA903506() => value;

        public override H3093623 J0AC49B1() => new FA2D5E3B(value);

        public override double G6A59CB5() => value;

        public override float I782EB27() => (float)value;

        public override long B403AAB2() => (long)value;

        public override void NFB5153E(object newValue)
        {
            H3093623 wrapped = newValue as H3093623;
            value = wrapped != null ? wrapped.G6A59CB5() : Convert.ToDouble(newValue);
        }
    }

    /// <summary>
    /// A signed byte value.
    /// </summary>
    private sealed class J589CB39 : G1B91D2F
    {
        private sbyte value;

        public J589CB39(sbyte value)
        {
            this.value = value;
        }

        public override object LA903506() => value;

        public override H3093623 J0AC49B1() => new OB903235(value);

        public override long B403AAB2() => value;

        public override void NFB5153E(object newValue)
        {
            H3093623 wrapped = newValue as H3093623;
            value = wrapped != null ? wrapped.F88757B1() : Convert.ToSByte(newValue);
        }
    }
}
