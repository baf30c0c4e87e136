// Members of the interpreter class OpcodeInterpreter that its files use but no file declares: the evaluation
// frame, the instruction reader's operand reads, the value holders and the holder conversions.
// Each is what the handler files use; nothing here decodes the interpreted code.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

public partial class OpcodeInterpreter
{
    private readonly InstructionReader _reader;
    private readonly Frame _frame = new Frame();
    private readonly ValueStore _exceptionStore = new ObjectStore();
    private readonly HandlerFrames _handlerFrames = new HandlerFrames();

    /// <summary>The handlers in declaration order; an instruction's number indexes this table.</summary>
    private static readonly Action<OpcodeInterpreter>[] Handlers = BuildHandlerTable();

    public OpcodeInterpreter(byte[] code)
    {
        _reader = new InstructionReader(code);
    }

    private static Action<OpcodeInterpreter>[] BuildHandlerTable()
    {
        var handlers = new List<Action<OpcodeInterpreter>>();
        foreach (var m in typeof(OpcodeInterpreter).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            if (m.ReturnType == typeof(void) && m.GetParameters().Length == 0)
                handlers.Add((Action<OpcodeInterpreter>)Delegate.CreateDelegate(typeof(Action<OpcodeInterpreter>), m));
        handlers.Sort((a, b) => a.Method.MetadataToken.CompareTo(b.Method.MetadataToken));
        return handlers.ToArray();
    }

    /// <summary>Resolves a metadata token of this module to its type, field or method.</summary>
    private object ResolveToken(int token) => typeof(OpcodeInterpreter).Module.ResolveMember(token);

    /// <summary>Evaluation stack and local slots of one run; a negative slot counts from the last local.</summary>
    private sealed class Frame
    {
        private readonly Stack<ValueHolder> _stack = new Stack<ValueHolder>();
        private readonly List<ValueHolder> _locals = new List<ValueHolder>();

        public ValueHolder Pop() => _stack.Pop();
        public void Push(ValueHolder value) => _stack.Push(value);

        public ValueHolder GetLocal(short index) => _locals[Slot(index)];
        public void SetLocal(short index, ValueHolder value) => _locals[Slot(index)] = value;

        private int Slot(int index)
        {
            if (index < 0) return _locals.Count + index;
            while (_locals.Count <= index) _locals.Add(new ObjectHolder(null));
            return index;
        }

        /// <summary>Drops the evaluation stack (after an exception).</summary>
        public void ClearStack() => _stack.Clear();

        /// <summary>Releases stack and locals at the end of a run.</summary>
        public void ClearAll() { _stack.Clear(); _locals.Clear(); }
    }

    /// <summary>The exception-handler records (ExceptionHandlerRecord) active in a run.</summary>
    private sealed class HandlerFrames : Stack<ExceptionHandlerRecord>
    {
        public void Reset() => Clear();
    }

    /// <summary>Instruction reader: little-endian operands read from _code at _position.</summary>
    private sealed partial class InstructionReader
    {
        private readonly byte[] _code;
        private int _position;
        private object _pending;

        public InstructionReader(byte[] code) { _code = code ?? Array.Empty<byte>(); }

        private byte U8() => _code[_position++];
        private short I16() { short v = BitConverter.ToInt16(_code, _position); _position += 2; return v; }
        private int I32() { int v = BitConverter.ToInt32(_code, _position); _position += 4; return v; }

        public byte ReadByte1() => U8(); public byte ReadByte2() => U8(); public byte ReadByte3() => U8();
        public byte ReadByte4() => U8(); public byte ReadByte5() => U8(); public byte ReadByte6() => U8();
        public byte ReadByte7() => U8(); public byte ReadByte8() => U8(); public byte ReadByte9() => U8();
        public byte ReadByte10() => U8();
        public short ReadShort1() => I16(); public short ReadShort2() => I16(); public short ReadShort3() => I16();
        public short ReadShort4() => I16(); public short ReadShort5() => I16(); public short ReadShort6() => I16();
        public short ReadShort7() => I16(); public short ReadShort8() => I16();
        public int ReadInt1() => I32(); public int ReadInt2() => I32(); public int ReadInt3() => I32();
        public int ReadInt4() => I32(); public int ReadInt5() => I32(); public int ReadInt6() => I32();
        public int ReadInt7() => I32(); public int ReadInt8() => I32(); public int ReadInt9() => I32();
        public int ReadInt10() => I32();
        public long ReadLong() { long v = BitConverter.ToInt64(_code, _position); _position += 8; return v; }

        /// <summary>Number of the next instruction.</summary>
        public int ReadOpcode() => (int)ReadCompressedUInt32();

        /// <summary>True when the code is used up.</summary>
        public bool IsAtEnd() => _position >= _code.Length;

        /// <summary>An int moves the reader to that offset; anything else is kept as the pending exception.</summary>
        public void MoveTo(object value)
        {
            if (value is int offset) _position = offset; else _pending = value;
        }

        public object GetPending() => _pending;
    }

    private abstract class ValueStore
    {
        public abstract void Set(object value);
        public abstract object Get();
    }

    private abstract partial class ValueHolder
    {
        /// <summary>PointerSize is the pointer size (MemoryHolder reads 32-bit addresses when it is 4).</summary>
        static ValueHolder()
        {
            PointerSize = IntPtr.Size;
        }

        /// <summary>This value converted to <paramref name="type"/>, in the holder for that type.</summary>
        public virtual ValueHolder ConvertTo(Type type) => Wrap(GetValue(), type);
    }

    private abstract class PrimitiveHolder : ValueHolder
    {
    }

    private interface ITypedBox
    {
        object GetValue();
        ITypedBox Copy();
        Type GetValueType();
        void SetValue(object value);
        unsafe void WriteTo(void* destination);
    }

    private sealed class TypedBox<T> : ITypedBox
    {
        private T _value;
        public TypedBox(T value) { _value = value; }
        public object GetValue() => _value;
        public ITypedBox Copy() => new TypedBox<T>(_value);
        public Type GetValueType() => typeof(T);
        public void SetValue(object value) { _value = (T)value; }
        public unsafe void WriteTo(void* destination) => Marshal.StructureToPtr(_value, (IntPtr)destination, false);
    }

    private partial class EnumHolder
    {
        private ITypedBox _box;
    }

    /// <summary>A boxed value that SharedBoxHolder reads and writes.</summary>
    private sealed class ObjectBox
    {
        private object _value;
        public ObjectBox(object value) { _value = value; }
        public object GetValue() => _value;
        public Type GetValueType() => _value?.GetType() ?? typeof(object);
        public void SetValue(object value) { _value = value; }
        public void SetFieldValue(FieldInfo field, object value) => field.SetValue(_value, value);
        public object GetFieldValue(FieldInfo field) => field.GetValue(_value);
        public unsafe void WriteTo(void* destination) => Marshal.StructureToPtr(_value, (IntPtr)destination, false);
    }

    private partial class SharedBoxHolder
    {
        public SharedBoxHolder(nint value) { inner = new ObjectBox(value); }
    }

    private sealed partial class MemoryHolder
    {
        private delegate object AddressReader(nint address);

        public MemoryHolder(Type type, nint address) { _type = type; _address = address; }

        public override object GetValue() => Marshal.PtrToStructure(_address, _type);
    }

    private sealed partial class Int32Holder
    {
        private int _value;
        public override object GetValue() => _value;
    }

    /// <summary>Holder of one number of type T.</summary>
    private abstract class NumberHolder<T> : PrimitiveHolder where T : struct
    {
        protected T V;
        public override object GetValue() => V;
        public override void SetValue(object value)
        {
            V = (T)Convert.ChangeType(value is ValueHolder holder ? holder.GetValue() : value, typeof(T));
        }
    }

    private sealed class BooleanHolder : NumberHolder<bool> { public BooleanHolder(bool v) { V = v; } public override ValueHolder Copy() => new BooleanHolder(V); }
    private sealed class SByteHolder : NumberHolder<sbyte> { public SByteHolder(sbyte v) { V = v; } public override ValueHolder Copy() => new SByteHolder(V); }
    private sealed class ByteHolder : NumberHolder<byte> { public ByteHolder(byte v) { V = v; } public override ValueHolder Copy() => new ByteHolder(V); }
    private sealed class Int16Holder : NumberHolder<short> { public Int16Holder(short v) { V = v; } public override ValueHolder Copy() => new Int16Holder(V); }
    private sealed class UInt16Holder : NumberHolder<ushort> { public UInt16Holder(ushort v) { V = v; } public override ValueHolder Copy() => new UInt16Holder(V); }
    private sealed class UInt64Holder : NumberHolder<ulong> { public UInt64Holder(ulong v) { V = v; } public override ValueHolder Copy() => new UInt64Holder(V); }
    private sealed class SingleHolder : NumberHolder<float> { public SingleHolder(float v) { V = v; } public override ValueHolder Copy() => new SingleHolder(V); }
    private sealed class DoubleHolder : NumberHolder<double> { public DoubleHolder(double v) { V = v; } public override ValueHolder Copy() => new DoubleHolder(V); }

    private sealed class Int64Holder : NumberHolder<long>
    {
        public Int64Holder(long v) { V = v; }
        public override ValueHolder Copy() => new Int64Holder(V);
        /// <summary>Signed 64-bit division, as Int32Holder.Divide is for 32 bits.</summary>
        public static ValueHolder Divide(ValueHolder left, ValueHolder right) => new Int64Holder(left.ToInt64() / right.ToInt64());
    }

    /// <summary>A native integer; the three operations are subtraction, addition and multiplication.</summary>
    private sealed class NativeIntHolder : NumberHolder<long>
    {
        public NativeIntHolder(nint v) { V = v; }
        public override ValueHolder Copy() => new NativeIntHolder((nint)V);
        public override nint ToNativeInt() => (nint)V;
        public static ValueHolder Subtract(ValueHolder left, ValueHolder right) => new NativeIntHolder((nint)(left.ToInt64() - right.ToInt64()));
        public static ValueHolder Add(ValueHolder left, ValueHolder right) => new NativeIntHolder((nint)(left.ToInt64() + right.ToInt64()));
        public static ValueHolder Multiply(ValueHolder left, ValueHolder right) => new NativeIntHolder((nint)(left.ToInt64() * right.ToInt64()));
    }

    private sealed class NativeUIntHolder : NumberHolder<ulong>
    {
        public NativeUIntHolder(nuint v) { V = v; }
        public override ValueHolder Copy() => new NativeUIntHolder((nuint)V);
    }

    /// <summary>An address (by-ref value).</summary>
    private sealed class AddressHolder : NumberHolder<long>
    {
        public AddressHolder(nint v) { V = v; }
        public override ValueHolder Copy() => new AddressHolder((nint)V);
        public override nint ToNativeInt() => (nint)V;
    }

    /// <summary>An object reference.</summary>
    private class ObjectHolder : ValueHolder
    {
        protected object Value;
        public ObjectHolder(object value) { Value = value; }
        public override object GetValue() => Value;
        public override ValueHolder Copy() => new ObjectHolder(Value);
        public override void SetValue(object value) { Value = value is ValueHolder holder ? holder.GetValue() : value; }
    }

    private sealed class M989809B : ObjectHolder { public M989809B(object value) : base(value) { } }
    private sealed class J30CB38A : ObjectHolder { public J30CB38A(object value) : base(value) { } }

    /// <summary>A structure value; the copy is a new box.</summary>
    private sealed class StructHolder : ObjectHolder
    {
        private readonly Type _type;
        public StructHolder(Type type, object value) : base(value) { _type = type; }
        public override ValueHolder Copy() => new StructHolder(_type, System.Runtime.CompilerServices.RuntimeHelpers.GetObjectValue(Value));
    }

    /// <summary>An element of an array.</summary>
    private sealed class ArrayElementHolder : ValueHolder
    {
        private readonly Array _array;
        private readonly int _index;
        public ArrayElementHolder(object array, int index) { _array = (Array)array; _index = index; }
        public override object GetValue() => _array.GetValue(_index);
        public override ValueHolder Copy() => this;
        public override void SetValue(object value) =>
            _array.SetValue(value is ValueHolder holder ? holder.ConvertTo(_array.GetType().GetElementType()).GetValue() : value, _index);
        public override ValueHolder Dereference() => Wrap(GetValue(), _array.GetType().GetElementType());
    }

    /// <summary>A field of the object held by the target.</summary>
    private sealed class InstanceFieldHolder : ValueHolder
    {
        private readonly FieldInfo _field;
        private readonly ValueHolder _target;
        public InstanceFieldHolder(object field, ValueHolder target) { _field = (FieldInfo)field; _target = target; }
        public override object GetValue() => _target.GetFieldValue(_field);
        public override ValueHolder Copy() => this;
        public override void SetValue(object value) =>
            _target.SetFieldValue(_field, value is ValueHolder holder ? holder.ConvertTo(_field.FieldType).GetValue() : value);
        public override ValueHolder Dereference() => Wrap(GetValue(), _field.FieldType);
    }

    /// <summary>A static field.</summary>
    private sealed class StaticFieldHolder : ValueHolder
    {
        private readonly FieldInfo _field;
        private readonly OpcodeInterpreter _owner;
        public StaticFieldHolder(object field, OpcodeInterpreter owner) { _field = (FieldInfo)field; _owner = owner; }
        public override object GetValue() => _field.GetValue(null);
        public override ValueHolder Copy() => this;
        public override void SetValue(object value) =>
            _field.SetValue(null, value is ValueHolder holder ? holder.ConvertTo(_field.FieldType).GetValue() : value);
        public override ValueHolder Dereference() => Wrap(GetValue(), _field.FieldType);
    }

    /// <summary>A reference to a local slot's holder.</summary>
    private sealed class LocalReferenceHolder : ValueHolder
    {
        private readonly ValueHolder _local;
        public LocalReferenceHolder(ValueHolder local) { _local = local; }
        public override object GetValue() => _local.GetValue();
        public override ValueHolder Copy() => this;
        public override void SetValue(object value) => _local.SetValue(value);
        public override ValueHolder Dereference() => _local.Copy();
    }

    /// <summary>A result with its overflow code (0 when the result fits).</summary>
    private sealed class OverflowResultHolder : ValueHolder
    {
        private readonly ValueHolder _value;
        private readonly int _overflowCode;
        public OverflowResultHolder(ValueHolder value, int overflowCode) { _value = value; _overflowCode = overflowCode; }
        public override object GetValue() => _value.GetValue();
        public override ValueHolder Copy() => new OverflowResultHolder(_value.Copy(), _overflowCode);
        public override void SetValue(object value) => _value.SetValue(value);
        public override int ToInt32() => _value.ToInt32();
        public override long ToInt64() => _value.ToInt64();
    }
}
