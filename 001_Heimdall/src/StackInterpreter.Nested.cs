// The nested types, fields and helpers that the StackInterpreter parts use and no part declares: the
// value base class and its kinds, the operand stream, the value stack, the address reference,
// the 128-bit product and the token resolver, each with only what the parts call; no decoder.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

public partial class StackInterpreter
{
    private ValueStack valueStack;

    private OperandStream operands;

    /// <summary>
    /// Resolves a metadata token of this module to its member (a Type, FieldInfo or MethodBase).
    /// </summary>
    private object ResolveToken(int token)
    {
        return typeof(StackInterpreter).Module.ResolveMember(token);
    }

    /// <summary>
    /// A value on the interpreter's stack or in a local slot. Readers of a kind it does not
    /// override convert its object form.
    /// </summary>
    private abstract class StackValue
    {
        public static readonly int G8BAC79D;

        public abstract object ToObject();

        public virtual StackValue Copy() => this;

        public virtual StackValue CopyForLoad() => Copy();

        public virtual int ToInt32() => Convert.ToInt32(ToObject());

        public virtual long ToInt64() => Convert.ToInt64(ToObject());

        public virtual ulong ToUInt64() => unchecked((ulong)ToInt64());

        public virtual uint ToUInt32() => unchecked((uint)ToInt32());

        public virtual float ToSingle() => Convert.ToSingle(ToObject());

        public virtual double ToDouble() => Convert.ToDouble(ToObject());

        public virtual bool ToBoolean() => Convert.ToBoolean(ToObject());

        public virtual sbyte ToSByte() => unchecked((sbyte)ToInt32());

        public virtual StackValue ConvertTo(Type type)
        {
            object value = ToObject();
            if (value == null || type.IsInstanceOfType(value))
                return new ObjectValue(value);
            return new ObjectValue(Convert.ChangeType(value, type));
        }

        public virtual void Store(object value)
        {
            throw new InvalidOperationException();
        }

        public virtual unsafe void WriteTo(void* address, Type type)
        {
            throw new InvalidOperationException();
        }

        public virtual void SetFieldValue(FieldInfo field, object value)
        {
            field.SetValue(ToObject(), value);
        }

        public virtual object GetFieldValue(FieldInfo field)
        {
            return field.GetValue(ToObject());
        }

        /// <summary>
        /// Releases what the value holds; plain values hold nothing.
        /// </summary>
        public virtual void Release()
        {
        }
    }

    private abstract class IntegerValue : StackValue
    {
    }

    private sealed class Int32Value : IntegerValue
    {
        private readonly int value;
        public Int32Value(int value) { this.value = value; }
        public override object ToObject() => value;
        public override int ToInt32() => value;
        public override long ToInt64() => value;
    }

    private sealed class ByteValue : IntegerValue
    {
        private readonly byte value;
        public ByteValue(byte value) { this.value = value; }
        public override object ToObject() => value;
        public override int ToInt32() => value;
        public override long ToInt64() => value;
    }

    private sealed class UInt16Value : IntegerValue
    {
        private readonly ushort value;
        public UInt16Value(ushort value) { this.value = value; }
        public override object ToObject() => value;
        public override int ToInt32() => value;
        public override long ToInt64() => value;
    }

    private sealed class Int16Value : IntegerValue
    {
        private readonly short value;
        public Int16Value(short value) { this.value = value; }
        public override object ToObject() => value;
        public override int ToInt32() => value;
        public override long ToInt64() => value;
    }

    private sealed class SByteValue : IntegerValue
    {
        private readonly sbyte value;
        public SByteValue(sbyte value) { this.value = value; }
        public override object ToObject() => value;
        public override int ToInt32() => value;
        public override long ToInt64() => value;
    }

    private sealed partial class Int64Value
    {
        private readonly long longValue;
        public override object ToObject() => longValue;
        public override long ToInt64() => longValue;
    }

    /// <summary>
    /// A result with the code of the overflow its operation met, or 0.
    /// </summary>
    private sealed class OverflowResult : StackValue
    {
        private readonly StackValue value;
        private readonly int overflowCode;
        public OverflowResult(StackValue value, int overflowCode) { this.value = value; this.overflowCode = overflowCode; }
        public override object ToObject() => value.ToObject();
        public override int ToInt32() => value.ToInt32();
        public override long ToInt64() => value.ToInt64();
    }

    /// <summary>
    /// Any object, e.g. a resolved token.
    /// </summary>
    private class ObjectValue : StackValue
    {
        private object value;
        public ObjectValue(object value) { this.value = value; }
        public override object ToObject() => value;
        public override StackValue Copy() => new ObjectValue(value);
        public override void Store(object newValue)
        {
            value = newValue is StackValue wrapped ? wrapped.ToObject() : newValue;
        }
    }

    private sealed partial class PinnedObjectValue
    {
        public PinnedObjectValue(object value, GCHandle handle) : base(value)
        {
            this.handle = handle;
        }
    }

    /// <summary>
    /// A reference to a field (static when the owner has no instance) that loads and stores it.
    /// </summary>
    private sealed class FieldReference : StackValue
    {
        private readonly object target;
        private readonly StackInterpreter owner;
        public FieldReference(object target, StackInterpreter owner) { this.target = target; this.owner = owner; }
        public override object ToObject()
        {
            return target is FieldInfo field ? field.GetValue(field.IsStatic ? null : owner) : target;
        }
        public override void Store(object value)
        {
            if (!(target is FieldInfo field))
                throw new InvalidOperationException();
            object plain = value is StackValue wrapped ? wrapped.ConvertTo(field.FieldType).ToObject() : value;
            field.SetValue(field.IsStatic ? null : owner, plain);
        }
    }

    /// <summary>
    /// An element of an array.
    /// </summary>
    private sealed class ArrayElement : StackValue
    {
        private readonly Array array;
        private readonly int index;
        public ArrayElement(object array, int index) { this.array = (Array)array; this.index = index; }
        public override object ToObject() => array.GetValue(index);
        public override StackValue CopyForLoad() => new ObjectValue(array.GetValue(index));
        public override void Store(object value)
        {
            object plain = value is StackValue wrapped ? wrapped.ConvertTo(array.GetType().GetElementType()).ToObject() : value;
            array.SetValue(plain, index);
        }
    }

    private sealed class IntPtrValue : StackValue
    {
        private readonly IntPtr value;
        public IntPtrValue(IntPtr value) { this.value = value; }
        public override object ToObject() => value;
        public override long ToInt64() => value.ToInt64();
        public override int ToInt32() => value.ToInt32();

        /// <summary>
        /// Adds an offset to an address.
        /// </summary>
        public static StackValue AddOffset(StackValue left, StackValue right)
        {
            return new IntPtrValue(new IntPtr(left.ToInt64() + right.ToInt64()));
        }
    }

    private sealed class UIntPtrValue : StackValue
    {
        private readonly UIntPtr value;
        public UIntPtrValue(UIntPtr value) { this.value = value; }
        public override object ToObject() => value;
        public override long ToInt64() => unchecked((long)value.ToUInt64());
    }

    /// <summary>
    /// A typed reference to unmanaged memory.
    /// </summary>
    private sealed unsafe class MemoryReference
    {
        private readonly void* address;
        private Type storageType = typeof(IntPtr);

        public MemoryReference(void* address) { this.address = address; }

        public void* GetAddress() => address;

        public Type GetStorageType() => storageType;

        public object Read() => Marshal.PtrToStructure((IntPtr)address, storageType);

        public void Write(object value)
        {
            if (value != null)
                storageType = value.GetType();
            Marshal.StructureToPtr(value, (IntPtr)address, false);
        }

        public object ReadField(FieldInfo field)
        {
            return field.GetValue(Marshal.PtrToStructure((IntPtr)address, field.DeclaringType));
        }

        public void WriteField(FieldInfo field, object value)
        {
            object boxed = Marshal.PtrToStructure((IntPtr)address, field.DeclaringType);
            field.SetValue(boxed, value);
            Marshal.StructureToPtr(boxed, (IntPtr)address, false);
        }

        public void CopyTo(void* destination)
        {
            int size = Marshal.SizeOf(storageType);
            Buffer.MemoryCopy(address, destination, size, size);
        }
    }

    /// <summary>
    /// A holder that takes one value and gives back what it holds.
    /// </summary>
    private abstract class ValueHolder
    {
        public abstract void Put(object value);
        public abstract object Get();
    }

    /// <summary>
    /// A last-in first-out list.
    /// </summary>
    private sealed class LifoList<T>
    {
        private readonly List<T> items = new List<T>();
        public void Push(T item) => items.Add(item);
        public int Count() => items.Count;
        public T Pop()
        {
            T last = items[items.Count - 1];
            items.RemoveAt(items.Count - 1);
            return last;
        }
        public object ToArray() => items.ToArray();
    }

    /// <summary>
    /// The product of two 64-bit values as a low and a high word.
    /// </summary>
    private sealed class WideProduct
    {
        public ulong Low;
        public ulong High;

        public void MultiplyUnsigned(ulong left, ulong right)
        {
            ulong l0 = (uint)left, l1 = left >> 32, r0 = (uint)right, r1 = right >> 32;
            ulong p00 = l0 * r0, p01 = l0 * r1, p10 = l1 * r0, p11 = l1 * r1;
            ulong middle = (p00 >> 32) + (uint)p01 + (uint)p10;
            Low = (middle << 32) | (uint)p00;
            High = p11 + (p01 >> 32) + (p10 >> 32) + (middle >> 32);
        }

        public void MultiplySigned(long left, long right)
        {
            MultiplyUnsigned(unchecked((ulong)left), unchecked((ulong)right));
            // Two's-complement correction of the unsigned high word for negative operands.
            if (left < 0)
                High = unchecked(High - (ulong)right);
            if (right < 0)
                High = unchecked(High - (ulong)left);
        }
    }

    /// <summary>
    /// The evaluation stack and the local slots.
    /// </summary>
    private sealed class ValueStack
    {
        private readonly List<StackValue> stack = new List<StackValue>();
        private readonly Dictionary<short, StackValue> locals = new Dictionary<short, StackValue>();

        public void Push(StackValue value) => stack.Add(value);

        public StackValue Pop()
        {
            StackValue top = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            return top;
        }

        public void StoreLocal(short index, StackValue value) => locals[index] = value;

        public StackValue LoadLocal(short index) => locals[index];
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

        public byte ReadByteA() => u8();
        public byte ReadByteB() => u8();
        public byte ReadByteC() => u8();
        public byte ReadByteD() => u8();
        public byte ReadByteE() => u8();
        public byte ReadByteF() => u8();
        public short ReadInt16A() => i16();
        public short ReadInt16B() => i16();
        public short ReadInt16C() => i16();
        public short ReadInt16D() => i16();
        public short ReadInt16E() => i16();
        public short ReadInt16F() => i16();
        public short ReadInt16G() => i16();
        public short ReadInt16H() => i16();
        public int ReadInt32A() => i32();
        public int ReadInt32B() => i32();
        public int ReadInt32C() => i32();
        public int ReadInt32D() => i32();
        public int ReadInt32E() => i32();
        public int ReadInt32F() => i32();
        public long ReadInt64A() => i64();
        public long ReadInt64B() => i64();
    }
}
