// Nested types and members of the interpreter class MethodInterpreter that its own files use but do not
// declare, each with only what those files call, worked out from how they are called. Nothing
// here decodes the hidden program, its strings or its resources: the interpreter is built with an
// empty instruction stream and an empty handler table.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

public partial class MethodInterpreter
{
    /// <summary>
    /// Instruction stream the handlers read their operands from.
    /// </summary>
    private readonly InstructionReader instructions;

    /// <summary>
    /// Evaluation stack and local slots of the running method.
    /// </summary>
    private readonly StackFrame frame = new StackFrame();

    /// <summary>
    /// Handler of each instruction code.
    /// </summary>
    private readonly Action<MethodInterpreter>[] opcodeHandlers;

    /// <summary>
    /// Exception being handled and where execution resumes after it.
    /// </summary>
    private readonly ExceptionState exceptionState = new ExceptionState();

    /// <summary>
    /// Pinned values to release when the run ends.
    /// </summary>
    private readonly PinRegistry pins = new PinRegistry();

    public MethodInterpreter() : this(new byte[0], new Action<MethodInterpreter>[0])
    {
    }

    private MethodInterpreter(byte[] code, Action<MethodInterpreter>[] handlers)
    {
        instructions = new InstructionReader(code);
        opcodeHandlers = handlers;
    }

    /// <summary>
    /// Runs the method at entryPoint with the argument and returns its result.
    /// </summary>
    public object Run(object argument, int entryPoint) => Execute(argument, entryPoint);

    /// <summary>
    /// The member, type or string a metadata token of this module stands for.
    /// </summary>
    private object ResolveToken(int token)
    {
        Module module = typeof(MethodInterpreter).Module;
        if ((token & 0xFF000000) == 0x70000000) return module.ResolveString(token);
        return module.ResolveMember(token);
    }

    private sealed class StackFrame
    {
        private readonly List<StackValue> stack = new List<StackValue>();
        private readonly Dictionary<short, StackValue> locals = new Dictionary<short, StackValue>();

        /// <summary>Pops the top value.</summary>
        public StackValue Pop()
        {
            if (stack.Count == 0) throw new InvalidOperationException("Evaluation stack is empty.");
            StackValue top = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            return top;
        }

        /// <summary>Pushes a value.</summary>
        public void Push(StackValue value) => stack.Add(value);

        /// <summary>The value in a local slot (negative indexes are the interpreter's own slots).</summary>
        public StackValue GetLocal(short index)
        {
            if (!locals.TryGetValue(index, out StackValue value))
            {
                value = new ObjectValue(null);
                locals[index] = value;
            }
            return value;
        }

        /// <summary>Stores a value in a local slot.</summary>
        public void SetLocal(short index, StackValue value) => locals[index] = value;

        /// <summary>Empties the evaluation stack.</summary>
        public void ClearStack() => stack.Clear();

        /// <summary>Releases pins held by the locals and empties the frame.</summary>
        public void ReleaseAll()
        {
            foreach (var value in locals.Values) value.ReleasePin();
            locals.Clear();
            stack.Clear();
        }
    }

    private sealed class ExceptionState
    {
        private Exception exception;
        private int resumeAt;

        public void Record(Exception caught) => exception = caught;

        /// <summary>
        /// Position where execution resumes for the recorded exception; with no handler for it the
        /// exception is thrown on.
        /// </summary>
        public object GetResumePosition()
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

        public void FreeAll()
        {
            foreach (var h in handles) if (h.IsAllocated) h.Free();
            handles.Clear();
        }
    }

    /// <summary>
    /// Operand reader over the instruction bytes (little-endian), position offset.
    /// </summary>
    private sealed partial class InstructionReader
    {
        private readonly byte[] bytes;
        private int offset;

        public InstructionReader(byte[] code)
        {
            bytes = code ?? new byte[0];
        }

        private byte u8() => bytes[offset++];
        private short i16() { short v = BitConverter.ToInt16(bytes, offset); offset += 2; return v; }
        private int i32() { int v = BitConverter.ToInt32(bytes, offset); offset += 4; return v; }
        private long i64() { long v = BitConverter.ToInt64(bytes, offset); offset += 8; return v; }

        /// <summary>Moves to the given position.</summary>
        public void Seek(object position) => offset = Convert.ToInt32(position);

        /// <summary>Next instruction code.</summary>
        public int ReadOpcode() => (int)ReadCompressedUInt32();

        /// <summary>True once the stream is read to its end.</summary>
        public bool IsAtEnd() => offset >= bytes.Length;

        /// <summary>The exception already being handled at this point (none in a plain stream).</summary>
        public object PendingException() => null;

        public byte ReadByte1() => u8();
        public byte ReadByte2() => u8();
        public byte ReadByte3() => u8();
        public byte ReadByte4() => u8();
        public byte ReadByte5() => u8();
        public byte ReadByte6() => u8();
        public byte ReadByte7() => u8();
        public byte ReadByte8() => u8();
        public byte ReadByte9() => u8();
        public byte ReadByte10() => u8();

        public short ReadShort1() => i16();
        public short ReadShort2() => i16();
        public short ReadShort3() => i16();
        public short ReadShort4() => i16();
        public short ReadShort5() => i16();
        public short ReadShort6() => i16();
        public short ReadShort7() => i16();
        public short ReadShort8() => i16();
        public short ReadShort9() => i16();
        public short ReadShort10() => i16();

        public int ReadInt1() => i32();
        public int ReadInt2() => i32();
        public int ReadInt3() => i32();
        public int ReadInt4() => i32();
        public int ReadInt5() => i32();
        public int ReadInt6() => i32();
        public int ReadInt7() => i32();
        public int ReadInt8() => i32();
        public int ReadInt9() => i32();
        public int ReadInt10() => i32();

        public long ReadLong1() => i64();
        public long ReadLong2() => i64();
        public long ReadLong3() => i64();
        public long ReadLong4() => i64();
        public long ReadLong5() => i64();
        public long ReadLong6() => i64();
    }

    /// <summary>
    /// A value on the evaluation stack or in a local slot. Each reading converts the held object
    /// (ToObject) to the asked type; value kinds override the readings they hold natively.
    /// </summary>
    internal abstract class StackValue
    {
        /// <summary>
        /// Pointer size of the process: 4 selects the 32-bit operators, anything else the 64-bit ones.
        /// </summary>
        public static readonly int PointerSize = IntPtr.Size;

        public abstract object ToObject();

        public virtual void Assign(object value)
        {
            throw new InvalidOperationException("The value cannot be assigned.");
        }

        public virtual StackValue Copy() => this;

        /// <summary>
        /// A reference to the storage of the value (field or array element); plain values have none.
        /// </summary>
        public virtual StackValue GetAddress()
        {
            throw new InvalidOperationException("The value has no address.");
        }

        public virtual StackValue ConvertTo(Type type)
        {
            object value = ToObject();
            if (value == null || type == null || type.IsInstanceOfType(value)) return new ObjectValue(value);
            if (type.IsEnum) return new ObjectValue(Enum.ToObject(type, value));
            return new ObjectValue(Convert.ChangeType(value, type));
        }

        public virtual IntPtr ToIntPtr() => ToObject() is IntPtr p ? p : new IntPtr(ToInt64());
        public virtual bool ToBoolean() => Convert.ToBoolean(ToObject());
        public virtual byte ToByte() => unchecked((byte)ToInt64());
        public virtual char ToChar() => unchecked((char)ToInt64());
        public virtual double ToDouble() => Convert.ToDouble(ToObject());
        public virtual float ToSingle() => Convert.ToSingle(ToObject());
        public virtual int ToInt32() => unchecked((int)ToInt64());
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
        public virtual sbyte ToSByte() => unchecked((sbyte)ToInt64());
        public virtual short ToInt16() => unchecked((short)ToInt64());
        public virtual uint ToUInt32() => unchecked((uint)ToInt64());
        public virtual ulong ToUInt64() => unchecked((ulong)ToInt64());
        public virtual ushort ToUInt16() => unchecked((ushort)ToInt64());

        /// <summary>
        /// Releases what the value holds pinned; a plain value holds nothing.
        /// </summary>
        public virtual void ReleasePin()
        {
        }

        /// <summary>
        /// Writes the value into unmanaged memory at destination as the given type.
        /// </summary>
        public virtual unsafe void WriteTo(void* destination, Type type)
        {
            object value = ConvertTo(type).ToObject();
            Marshal.StructureToPtr(value, (IntPtr)destination, false);
        }
    }

    /// <summary>
    /// A numeric stack value.
    /// </summary>
    internal abstract class NumericValue : StackValue
    {
    }

    /// <summary>
    /// An object reference (or boxed value) on the stack.
    /// </summary>
    internal class ObjectValue : StackValue
    {
        private object value;

        public ObjectValue(object value)
        {
            this.value = value;
        }

        public override object ToObject() => value;

        public override void Assign(object newValue)
        {
            StackValue wrapped = newValue as StackValue;
            value = wrapped != null ? wrapped.ToObject() : newValue;
        }

        public override StackValue Copy() => new ObjectValue(value);
    }

    /// <summary>
    /// A reference to a storage place (field or array element) that a value reads and writes through.
    /// </summary>
    internal abstract class StorageReference
    {
        public abstract object Read();
        public abstract void Write(object value);
        public abstract StorageReference Clone();

        public unsafe void CopyTo(void* destination)
        {
            object value = Read();
            if (value != null) Marshal.StructureToPtr(value, (IntPtr)destination, false);
        }
    }

    private sealed class FieldSlot : StorageReference
    {
        private readonly FieldInfo field;
        private readonly object instance;

        public FieldSlot(FieldInfo field, object instance)
        {
            this.field = field;
            this.instance = instance;
        }

        public override object Read() => field.GetValue(instance);
        public override void Write(object value) => field.SetValue(instance, value);
        public override StorageReference Clone() => new FieldSlot(field, instance);
    }

    private sealed class ElementSlot : StorageReference
    {
        private readonly Array array;
        private readonly int index;

        public ElementSlot(Array array, int index)
        {
            this.array = array;
            this.index = index;
        }

        public override object Read() => array.GetValue(index);
        public override void Write(object value) => array.SetValue(value, index);
        public override StorageReference Clone() => new ElementSlot(array, index);
    }

    /// <summary>
    /// A field of an object: member is the FieldInfo, the value the instance holding it.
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
        public override void Assign(object value)
        {
            StackValue wrapped = value as StackValue;
            field.SetValue(instance, wrapped != null ? wrapped.ToObject() : value);
        }
        public override StackValue GetAddress() => new StorageAddress(new FieldSlot(field, instance));
    }

    /// <summary>
    /// A static field (member) read and written through the running interpreter.
    /// </summary>
    private sealed class StaticFieldValue : StackValue
    {
        private readonly FieldInfo field;
        private readonly MethodInterpreter owner;

        public StaticFieldValue(object member, MethodInterpreter owner)
        {
            field = (FieldInfo)member;
            this.owner = owner;
        }

        public override object ToObject() => field.GetValue(null);
        public override void Assign(object value)
        {
            StackValue wrapped = value as StackValue;
            field.SetValue(null, wrapped != null ? wrapped.ToObject() : value);
        }
        public override StackValue GetAddress() => new StorageAddress(new FieldSlot(field, null));
    }

    /// <summary>
    /// An element of an array.
    /// </summary>
    private sealed class ArrayElementValue : StackValue
    {
        private readonly Array array;
        private readonly int index;

        public ArrayElementValue(object array, int index)
        {
            this.array = (Array)array;
            this.index = index;
        }

        public override object ToObject() => array.GetValue(index);
        public override void Assign(object value)
        {
            StackValue wrapped = value as StackValue;
            array.SetValue(wrapped != null ? wrapped.ToObject() : value, index);
        }
        public override StackValue GetAddress() => new StorageAddress(new ElementSlot(array, index));
    }

    /// <summary>
    /// Result of an overflow-checked operation: the value, and a non-zero status when it overflowed.
    /// </summary>
    private sealed class OverflowCheckedValue : StackValue
    {
        private readonly StackValue value;
        private readonly long status;

        public OverflowCheckedValue(StackValue value, long status)
        {
            this.value = value;
            this.status = status;
        }

        private StackValue checkedValue()
        {
            if (status != 0) throw new OverflowException();
            return value;
        }

        public override object ToObject() => checkedValue().ToObject();
        public override StackValue Copy() => checkedValue().Copy();
        public override int ToInt32() => checkedValue().ToInt32();
        public override long ToInt64() => checkedValue().ToInt64();
        public override ulong ToUInt64() => checkedValue().ToUInt64();
        public override uint ToUInt32() => checkedValue().ToUInt32();
    }

    /// <summary>
    /// Full 128-bit product of two 64-bit operands: Low the low half, High the high half.
    /// </summary>
    private sealed class WideProduct
    {
        public ulong Low;
        public ulong High;

        /// <summary>Signed product.</summary>
        public void MultiplySigned(long left, long right)
        {
            var product = (System.Numerics.BigInteger)left * right;
            Low = (ulong)(product & ulong.MaxValue);
            High = (ulong)((product >> 64) & ulong.MaxValue);
        }

        /// <summary>Unsigned product.</summary>
        public void MultiplyUnsigned(ulong left, ulong right)
        {
            var product = (System.Numerics.BigInteger)left * right;
            Low = (ulong)(product & ulong.MaxValue);
            High = (ulong)(product >> 64);
        }
    }

    private sealed class Int32Value : NumericValue
    {
        private readonly int value;
        public Int32Value(int value) { this.value = value; }
        public override object ToObject() => value;
        public override int ToInt32() => value;
        public override long ToInt64() => value;
        public override uint ToUInt32() => unchecked((uint)value);
        public override ulong ToUInt64() => unchecked((uint)value);

        private static StackValue mulOvf(StackValue left, StackValue right)
        {
            long product = (long)left.ToInt32() * right.ToInt32();
            return new OverflowCheckedValue(new Int32Value(unchecked((int)product)), product != (int)product ? 1 : 0);
        }

        private static StackValue mulOvfUn(StackValue left, StackValue right)
        {
            ulong product = (ulong)left.ToUInt32() * right.ToUInt32();
            return new OverflowCheckedValue(new Int32Value(unchecked((int)product)), product > uint.MaxValue ? 1 : 0);
        }

        // The 32-bit counterparts of the Int64Value operators they are paired with in NativeIntValue.
        public static StackValue MultiplyCheckedUnsigned1(StackValue left, StackValue right) => mulOvfUn(left, right);
        public static StackValue MultiplyCheckedUnsigned2(StackValue left, StackValue right) => mulOvfUn(left, right);
        public static StackValue MultiplyChecked1(StackValue left, StackValue right) => mulOvf(left, right);
        public static StackValue MultiplyChecked2(StackValue left, StackValue right) => mulOvf(left, right);
        public static StackValue MultiplyChecked3(StackValue left, StackValue right) => mulOvf(left, right);
        public static StackValue MultiplyChecked4(StackValue left, StackValue right) => mulOvf(left, right);
        public static StackValue MultiplyChecked5(StackValue left, StackValue right) => mulOvf(left, right);
        public static StackValue MultiplyChecked6(StackValue left, StackValue right) => mulOvf(left, right);
        public static StackValue MultiplyChecked7(StackValue left, StackValue right) => mulOvf(left, right);
        public static StackValue RemainderUnsigned(StackValue left, StackValue right) => new Int32Value(unchecked((int)(left.ToUInt32() % right.ToUInt32())));
        public static StackValue Remainder(StackValue left, StackValue right) => new Int32Value(left.ToInt32() % right.ToInt32());
        public static StackValue Divide(StackValue left, StackValue right) => new Int32Value(left.ToInt32() / right.ToInt32());
        public static StackValue MultiplyChecked8(StackValue left, StackValue right) => mulOvf(left, right);
        public static StackValue DivideUnsigned(StackValue left, StackValue right) => new Int32Value(unchecked((int)(left.ToUInt32() / right.ToUInt32())));
    }

    private sealed partial class Int64Value
    {
        public Int64Value(long value) { number = value; }

        /// <summary>Unsigned division, the 64-bit counterpart of Int32Value.DivideUnsigned.</summary>
        public static StackValue DivideUnsigned(StackValue left, StackValue right) => new Int64Value(unchecked((long)(left.ToUInt64() / right.ToUInt64())));
    }

    private sealed partial class NativeIntValue
    {
        public NativeIntValue(IntPtr value) { pointer = value; }
        public override object ToObject() => pointer;

        // The operator families these files define are overflow-checked products, quotients and
        // remainders; the two below, called only from handlers, are taken as the signed and the
        // unsigned checked product at pointer size.
        public static StackValue MultiplyChecked8(StackValue left, StackValue right)
            => PointerSize != 4 ? Int64Value.MultiplyChecked8(left, right) : Int32Value.MultiplyChecked8(left, right);

        public static StackValue MultiplyCheckedUnsigned3(StackValue left, StackValue right)
            => PointerSize != 4 ? Int64Value.MultiplyCheckedUnsigned3(left, right) : Int32Value.MultiplyCheckedUnsigned1(left, right);
    }

    /// <summary>
    /// Native unsigned integer value.
    /// </summary>
    private sealed class NativeUIntValue : NumericValue
    {
        private readonly UIntPtr value;
        public NativeUIntValue(UIntPtr value) { this.value = value; }
        public override object ToObject() => value;
        public override ulong ToUInt64() => value.ToUInt64();
        public override long ToInt64() => unchecked((long)value.ToUInt64());
    }

    /// <summary>
    /// A reference to a local slot's value: reads and writes go to the value held in the slot.
    /// </summary>
    private sealed class LocalReference : StackValue
    {
        private readonly StackValue local;
        public LocalReference(StackValue local) { this.local = local; }
        public override object ToObject() => local.ToObject();
        public override void Assign(object value) => local.Assign(value);
    }

    /// <summary>
    /// A value at an unmanaged address (location) of type valueType.
    /// </summary>
    private sealed partial class UnmanagedValue
    {
        private readonly Type valueType;
        private readonly nint location;
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<Type, D8AE1809> K899D69F;
    }

    private sealed class ByteValue : NumericValue
    {
        private readonly byte value;
        public ByteValue(byte value) { this.value = value; }
        public override object ToObject() => value;
    }

    private sealed class SByteValue : NumericValue
    {
        private readonly sbyte value;
        public SByteValue(sbyte value) { this.value = value; }
        public override object ToObject() => value;
    }

    private sealed class Int16Value : NumericValue
    {
        private readonly short value;
        public Int16Value(short value) { this.value = value; }
        public override object ToObject() => value;
    }

    private sealed class UInt16Value : NumericValue
    {
        private readonly ushort value;
        public UInt16Value(ushort value) { this.value = value; }
        public override object ToObject() => value;
    }

    private sealed class DoubleValue : NumericValue
    {
        private readonly double value;
        public DoubleValue(double value) { this.value = value; }
        public override object ToObject() => value;
        public override double ToDouble() => value;
    }
}

internal static partial class NativeImageSections
{
    /// <summary>
    /// Pinned by GetImageBase, whose address it gives.
    /// </summary>
    private static byte imageBaseAnchor;
}

/// <summary>
/// Section table entries of the loaded image, as NativeImageSections keeps them.
/// </summary>
internal static class ImageSectionTable
{
    internal struct SectionEntry
    {
        public uint VirtualAddress;
        public uint VirtualSize;
        public uint PointerToRawData;
        public uint SizeOfRawData;
    }
}
