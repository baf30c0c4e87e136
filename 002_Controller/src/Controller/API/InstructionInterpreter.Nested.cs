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
    /// Base of Frame: SizeLocals sizes the local slots, GetFrame gives the frame.
    /// </summary>
    private abstract class FrameBase
    {
        public abstract void SizeLocals(object value);

        public abstract object GetFrame();
    }

    /// <summary>
    /// Storage of one value of a known type, read and written as object (ContainerValue wraps it).
    /// </summary>
    private interface IValueContainer
    {
        object GetValue();

        void SetValue(object value);

        Type GetValueType();

        IValueContainer Clone();

        unsafe void WriteTo(void* target);
    }

    private sealed class ValueContainer<T> : IValueContainer
    {
        private T value;

        public ValueContainer(T value)
        {
            this.value = value;
        }

        public object GetValue() => value;

        public void SetValue(object newValue) => value = (T)newValue;

        public Type GetValueType() => typeof(T);

        public IValueContainer Clone() => new ValueContainer<T>(value);

        public unsafe void WriteTo(void* target) => Marshal.StructureToPtr(value, (IntPtr)target, false);
    }

    /// <summary>
    /// A value on the evaluation stack or in a local slot. Each reading converts the held object
    /// (ToObject) to the asked type, wrapping as the CLI conversions do; value kinds override the
    /// readings they hold natively.
    /// </summary>
    private abstract class StackValue
    {
        /// <summary>
        /// Pointer size of the process: 4 selects the 32-bit operators, anything else the 64-bit ones.
        /// </summary>
        public static readonly int PointerSize = IntPtr.Size;

        public abstract object ToObject();

        /// <summary>A copy of the value, as a load from a slot pushes it.</summary>
        public abstract StackValue Copy();

        public virtual void Assign(object value)
        {
            throw new InvalidOperationException("The value cannot be assigned.");
        }

        /// <summary>The value a reference (field, element) points at; a plain value is itself.</summary>
        public virtual StackValue Dereference() => this;

        public virtual long ToInt64()
        {
            object value = ToObject();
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

        public virtual int ToInt32() => unchecked((int)ToInt64());
        public virtual uint ToUInt32() => unchecked((uint)ToInt64());
        public virtual ulong ToUInt64() => unchecked((ulong)ToInt64());
        public virtual short ToInt16() => unchecked((short)ToInt64());
        public virtual ushort ToUInt16() => unchecked((ushort)ToInt64());
        public virtual byte ToByte() => unchecked((byte)ToInt64());
        public virtual sbyte ToSByte() => unchecked((sbyte)ToInt64());
        public virtual char ToChar() => unchecked((char)ToInt64());
        public virtual double ToDouble() => Convert.ToDouble(ToObject());
        public virtual float ToSingle() => Convert.ToSingle(ToObject());
        public virtual bool ToBoolean() => Convert.ToBoolean(ToObject());

        public virtual IntPtr ToIntPtr() => ToObject() is IntPtr p ? p : new IntPtr(ToInt64());

        /// <summary>
        /// Releases what the value holds pinned; a plain value holds nothing.
        /// </summary>
        public virtual void Release()
        {
        }

        /// <summary>
        /// Writes the value into unmanaged memory at target as the given type.
        /// </summary>
        public virtual unsafe void WriteTo(void* target, Type type)
        {
            Marshal.StructureToPtr(ConvertTo(type).ToObject(), (IntPtr)target, false);
        }

        /// <summary>
        /// The value converted to type (numeric types as the unchecked CLI conversions).
        /// </summary>
        public virtual StackValue ConvertTo(Type type)
        {
            object value = ToObject();
            if (type == null || value == null || type.IsInstanceOfType(value))
            {
                return Create(value, type);
            }
            object converted;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: converted = ToBoolean(); break;
                case TypeCode.Char: converted = ToChar(); break;
                case TypeCode.SByte: converted = ToSByte(); break;
                case TypeCode.Byte: converted = ToByte(); break;
                case TypeCode.Int16: converted = ToInt16(); break;
                case TypeCode.UInt16: converted = ToUInt16(); break;
                case TypeCode.Int32: converted = ToInt32(); break;
                case TypeCode.UInt32: converted = ToUInt32(); break;
                case TypeCode.Int64: converted = ToInt64(); break;
                case TypeCode.UInt64: converted = ToUInt64(); break;
                case TypeCode.Single: converted = ToSingle(); break;
                case TypeCode.Double: converted = ToDouble(); break;
                default:
                    if (type == typeof(IntPtr)) converted = ToIntPtr();
                    else if (type == typeof(UIntPtr)) converted = new UIntPtr(ToUInt64());
                    else converted = Convert.ChangeType(value, type);
                    break;
            }
            if (type.IsEnum)
            {
                converted = System.Enum.ToObject(type, converted);
            }
            return Create(converted, type);
        }

        /// <summary>
        /// A new stack value holding value as type (its own type when type is null).
        /// </summary>
        public static StackValue Create(object value, Type type)
        {
            if (value == null)
            {
                return new ObjectValue(null);
            }
            if (type == null || type == typeof(object) || !type.IsValueType)
            {
                type = value.GetType();
            }
            if (type == typeof(IntPtr)) return new IntPtrValue((IntPtr)value);
            if (type == typeof(UIntPtr)) return new UIntPtrValue((UIntPtr)value);
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return new Int32Value(Convert.ToBoolean(value) ? 1 : 0);
                case TypeCode.Char: return new Int32Value(Convert.ToChar(value));
                case TypeCode.SByte: return new SByteValue(Convert.ToSByte(value));
                case TypeCode.Byte: return new ByteValue(Convert.ToByte(value));
                case TypeCode.Int16: return new Int16Value(Convert.ToInt16(value));
                case TypeCode.UInt16: return new UInt16Value(Convert.ToUInt16(value));
                case TypeCode.Int32: return new Int32Value(Convert.ToInt32(value));
                case TypeCode.UInt32: return new Int32Value(unchecked((int)Convert.ToUInt32(value)));
                case TypeCode.Int64: return new Int64Value(Convert.ToInt64(value));
                case TypeCode.UInt64: return new Int64Value(unchecked((long)Convert.ToUInt64(value)));
                case TypeCode.Single: return new SingleValue(Convert.ToSingle(value));
                case TypeCode.Double: return new DoubleValue(Convert.ToDouble(value));
                default: return new ObjectValue(value);
            }
        }
    }

    /// <summary>
    /// A numeric stack value.
    /// </summary>
    private abstract class NumericValue : StackValue
    {
    }

    /// <summary>
    /// An object reference (or boxed value) on the stack.
    /// </summary>
    private sealed class ObjectValue : StackValue
    {
        private object value;

        public ObjectValue(object value)
        {
            this.value = value;
        }

        public override object ToObject() => value;

        public override StackValue Copy() => new ObjectValue(value);

        public override void Assign(object newValue)
        {
            StackValue wrapped = newValue as StackValue;
            value = wrapped != null ? wrapped.ToObject() : newValue;
        }
    }

    /// <summary>
    /// Result of an overflow-checked operation: the value, and a non-zero code when it overflowed.
    /// Reading it throws OverflowException in that case.
    /// </summary>
    private sealed class OverflowCheckedValue : StackValue
    {
        private readonly StackValue value;
        private readonly int overflow;

        public OverflowCheckedValue(StackValue value, int overflow)
        {
            this.value = value;
            this.overflow = overflow;
        }

        private StackValue checkedValue()
        {
            if (overflow != 0)
            {
                throw new OverflowException();
            }
            return value;
        }

        public override object ToObject() => checkedValue().ToObject();
        public override StackValue Copy() => checkedValue().Copy();
        public override int ToInt32() => checkedValue().ToInt32();
        public override long ToInt64() => checkedValue().ToInt64();
        public override uint ToUInt32() => checkedValue().ToUInt32();
        public override ulong ToUInt64() => checkedValue().ToUInt64();
        public override double ToDouble() => checkedValue().ToDouble();
    }

    /// <summary>
    /// A static field (member) read and written through the running interpreter.
    /// </summary>
    private sealed class StaticFieldValue : StackValue
    {
        private readonly FieldInfo field;
        private readonly InstructionInterpreter owner;

        public StaticFieldValue(object member, InstructionInterpreter owner)
        {
            field = (FieldInfo)member;
            this.owner = owner;
        }

        public override object ToObject() => field.GetValue(null);

        public override StackValue Copy() => Create(ToObject(), field.FieldType);

        public override StackValue Dereference() => Create(ToObject(), field.FieldType);

        public override void Assign(object value)
        {
            StackValue wrapped = value as StackValue;
            field.SetValue(null, wrapped != null ? wrapped.ConvertTo(field.FieldType).ToObject() : value);
        }
    }

    /// <summary>
    /// A field (member) of the object the instance value holds.
    /// </summary>
    private sealed class InstanceFieldValue : StackValue
    {
        private readonly FieldInfo field;
        private readonly object instance;

        public InstanceFieldValue(object member, StackValue owner)
        {
            field = (FieldInfo)member;
            instance = owner?.ToObject();
        }

        public override object ToObject() => field.GetValue(instance);

        public override StackValue Copy() => Create(ToObject(), field.FieldType);

        public override StackValue Dereference() => Create(ToObject(), field.FieldType);

        public override void Assign(object value)
        {
            StackValue wrapped = value as StackValue;
            field.SetValue(instance, wrapped != null ? wrapped.ConvertTo(field.FieldType).ToObject() : value);
        }
    }

    /// <summary>
    /// A reference to a local slot's value: reads and writes go to the value held in the slot.
    /// </summary>
    private sealed class LocalReference : StackValue
    {
        private readonly StackValue local;

        public LocalReference(StackValue local)
        {
            this.local = local;
        }

        public override object ToObject() => local.ToObject();

        public override StackValue Copy() => this;

        public override StackValue Dereference() => local.Copy();

        public override void Assign(object value) => local.Assign(value);
    }

    private sealed partial class Int32Value
    {
        public Int32Value(int value)
        {
            intValue = value;
        }

        public override object ToObject() => intValue;

        public override StackValue Copy() => new Int32Value(intValue);

        public override long ToInt64() => intValue;

        public override uint ToUInt32() => unchecked((uint)intValue);

        public override ulong ToUInt64() => unchecked((ulong)intValue);

        public override void Assign(object value)
        {
            StackValue wrapped = value as StackValue;
            intValue = wrapped != null ? wrapped.ToInt32() : Convert.ToInt32(value);
        }

        // The operator families these pieces define (MultiplyCheckedUnsigned, MultiplyChecked, MultiplyCheckedB) are
        // overflow-checked products; the operators below, called only from handlers, are taken
        // as the unsigned and the signed checked product.
        public static StackValue MultiplyCheckedA(StackValue first, StackValue second) => MultiplyChecked(first, second);
        public static StackValue MultiplyCheckedUnsignedA(StackValue first, StackValue second) => MultiplyCheckedUnsigned(first, second);
        public static StackValue MultiplyCheckedC(StackValue first, StackValue second) => MultiplyCheckedB(first, second);
        public static StackValue MultiplyCheckedUnsignedB(StackValue first, StackValue second) => MultiplyCheckedUnsigned(first, second);
    }

    /// <summary>
    /// A 64-bit integer value.
    /// </summary>
    private sealed class Int64Value : NumericValue
    {
        private long value;

        public Int64Value(long value)
        {
            this.value = value;
        }

        public override object ToObject() => value;

        public override StackValue Copy() => new Int64Value(value);

        public override long ToInt64() => value;

        public override double ToDouble() => value;

        public override float ToSingle() => value;

        public override void Assign(object newValue)
        {
            StackValue wrapped = newValue as StackValue;
            value = wrapped != null ? wrapped.ToInt64() : Convert.ToInt64(newValue);
        }

        /// <summary>Signed product with overflow check, through the 128-bit product WideProduct.</summary>
        private static StackValue mulOvf(StackValue first, StackValue second)
        {
            long left = first.ToInt64();
            long right = second.ToInt64();
            var product = new WideProduct();
            product.MultiplySigned(left, right);
            long low = unchecked((long)product.Low);
            // The product fits when the high word is the sign extension of the low word.
            bool fits = product.High == (low < 0 ? ulong.MaxValue : 0UL);
            return new OverflowCheckedValue(new Int64Value(low), fits ? 0 : 1);
        }

        /// <summary>Unsigned product with overflow check.</summary>
        private static StackValue mulOvfUn(StackValue first, StackValue second)
        {
            var product = new WideProduct();
            product.MultiplyUnsigned(first.ToUInt64(), second.ToUInt64());
            return new OverflowCheckedValue(new Int64Value(unchecked((long)product.Low)), product.High != 0 ? 1 : 0);
        }

        // The 64-bit counterparts of the Int32Value operators they are paired with in IntPtrValue.
        public static StackValue MultiplyCheckedA(StackValue first, StackValue second) => mulOvf(first, second);
        public static StackValue MultiplyCheckedUnsignedA(StackValue first, StackValue second) => mulOvfUn(first, second);
        public static StackValue MultiplyChecked(StackValue first, StackValue second) => mulOvf(first, second);
        public static StackValue MultiplyCheckedUnsigned(StackValue first, StackValue second) => mulOvfUn(first, second);
        public static StackValue MultiplyCheckedB(StackValue first, StackValue second) => mulOvf(first, second);
    }

    /// <summary>
    /// A native-size integer value.
    /// </summary>
    private sealed partial class IntPtrValue
    {
        private nint nativeValue;

        public override object ToObject() => (IntPtr)nativeValue;

        public override StackValue Copy() => new IntPtrValue(nativeValue);

        public override long ToInt64() => ((IntPtr)nativeValue).ToInt64();

        public override IntPtr ToIntPtr() => nativeValue;

        public override void Assign(object value)
        {
            StackValue wrapped = value as StackValue;
            nativeValue = wrapped != null ? wrapped.ToIntPtr() : (IntPtr)value;
        }

        // Pointer-size dispatch as MultiplyCheckedA and MultiplyCheckedUnsignedA do.
        public static StackValue MultiplyChecked(StackValue left, StackValue right)
            => PointerSize == 4 ? Int32Value.MultiplyChecked(left, right) : Int64Value.MultiplyChecked(left, right);

        public static StackValue MultiplyCheckedUnsigned(StackValue left, StackValue right)
            => PointerSize == 4 ? Int32Value.MultiplyCheckedUnsigned(left, right) : Int64Value.MultiplyCheckedUnsigned(left, right);
    }

    private sealed partial class UIntPtrValue
    {
        private UIntPtr nativeValue;
    }

    private sealed partial class SingleValue
    {
        public SingleValue(float value)
        {
            floatValue = value;
        }
    }

    /// <summary>
    /// A double value.
    /// </summary>
    private sealed class DoubleValue : NumericValue
    {
        private double value;

        public DoubleValue(double value)
        {
            this.value = value;
        }

        public override object ToObject() => value;

        public override StackValue Copy() => new DoubleValue(value);

        public override double ToDouble() => value;

        public override float ToSingle() => (float)value;

        public override long ToInt64() => (long)value;

        public override void Assign(object newValue)
        {
            StackValue wrapped = newValue as StackValue;
            value = wrapped != null ? wrapped.ToDouble() : Convert.ToDouble(newValue);
        }
    }

    /// <summary>
    /// A signed byte value.
    /// </summary>
    private sealed class SByteValue : NumericValue
    {
        private sbyte value;

        public SByteValue(sbyte value)
        {
            this.value = value;
        }

        public override object ToObject() => value;

        public override StackValue Copy() => new Int32Value(value);

        public override long ToInt64() => value;

        public override void Assign(object newValue)
        {
            StackValue wrapped = newValue as StackValue;
            value = wrapped != null ? wrapped.ToSByte() : Convert.ToSByte(newValue);
        }
    }
}
