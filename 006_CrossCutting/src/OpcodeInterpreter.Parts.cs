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
        private readonly Stack<E5349B3B> _stack = new Stack<E5349B3B>();
        private readonly List<E5349B3B> _locals = new List<E5349B3B>();

        public E5349B3B Pop() => _stack.Pop();
        public void Push(E5349B3B value) => _stack.Push(value);

        public E5349B3B GetLocal(short index) => _locals[Slot(index)];
        public void SetLocal(short index, E5349B3B value) => _locals[Slot(index)] = value;

        private int Slot(int index)
        {
            if (index < 0) return _locals.Count + index;
            while (_locals.Count <= index) _locals.Add(new C71F71A5(null));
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

    private abstract partial class E5349B3B
    {
        /// <summary>PABE36A5 is the pointer size (G6BD8495 reads 32-bit addresses when it is 4).</summary>
        static E5349B3B()
        {
            PABE36A5 = IntPtr.Size;
        }

        /// <summary>This value converted to <paramref name="type"/>, in the holder for that type.</summary>
        public virtual E5349B3B BE334D95(Type type) => HB3CD88D(K510751F(), type);
    }

    private abstract class E3210E2A : E5349B3B
    {
    }

    private interface M307249E
    {
        object KA8F4327();
        M307249E OE292F83();
        Type P11FD53D();
        void P217433D(object value);
        unsafe void D8886F97(void* destination);
    }

    private sealed class G387283C<T> : M307249E
    {
        private T _value;
        public G387283C(T value) { _value = value; }
        public object KA8F4327() => _value;
        public M307249E OE292F83() => new G387283C<T>(_value);
        public Type P11FD53D() => typeof(T);
        public void P217433D(object value) { _value = (T)value; }
        public unsafe void D8886F97(void* destination) => Marshal.StructureToPtr(_value, (IntPtr)destination, false);
    }

    private partial class I100F41D
    {
        private M307249E C20062AA;
    }

    /// <summary>A boxed value that K426E91D reads and writes.</summary>
    private sealed class EAB46A9F
    {
        private object _value;
        public EAB46A9F(object value) { _value = value; }
        public object I23F8D9B() => _value;
        public Type K6B3B5A2() => _value?.GetType() ?? typeof(object);
        public void P91638AE(object value) { _value = value; }
        public void M4AA4E12(FieldInfo field, object value) => field.SetValue(_value, value);
        public object H1801E97(FieldInfo field) => field.GetValue(_value);
        public unsafe void GE86E3BA(void* destination) => Marshal.StructureToPtr(_value, (IntPtr)destination, false);
    }

    private partial class K426E91D
    {
        public K426E91D(nint value) { inner = new EAB46A9F(value); }
    }

    private sealed partial class G6BD8495
    {
        private delegate object G13876A7(nint address);

        public G6BD8495(Type type, nint address) { O3A96E86 = type; LCA7DDB3 = address; }

        public override object K510751F() => Marshal.PtrToStructure(LCA7DDB3, O3A96E86);
    }

    private sealed partial class OFA1DCBE
    {
        private int D93CFE0C;
        public override object K510751F() => D93CFE0C;
    }

    /// <summary>Holder of one number of type T.</summary>
    private abstract class NumberHolder<T> : E3210E2A where T : struct
    {
        protected T V;
        public override object K510751F() => V;
        public override void DE841B2C(object value)
        {
            V = (T)Convert.ChangeType(value is E5349B3B holder ? holder.K510751F() : value, typeof(T));
        }
    }

    private sealed class L48A9290 : NumberHolder<bool> { public L48A9290(bool v) { V = v; } public override E5349B3B IC8A9FAE() => new L48A9290(V); }
    private sealed class OC9FB726 : NumberHolder<sbyte> { public OC9FB726(sbyte v) { V = v; } public override E5349B3B IC8A9FAE() => new OC9FB726(V); }
    private sealed class H49D813E : NumberHolder<byte> { public H49D813E(byte v) { V = v; } public override E5349B3B IC8A9FAE() => new H49D813E(V); }
    private sealed class BB3B6B92 : NumberHolder<short> { public BB3B6B92(short v) { V = v; } public override E5349B3B IC8A9FAE() => new BB3B6B92(V); }
    private sealed class H7920CA3 : NumberHolder<ushort> { public H7920CA3(ushort v) { V = v; } public override E5349B3B IC8A9FAE() => new H7920CA3(V); }
    private sealed class C322409E : NumberHolder<ulong> { public C322409E(ulong v) { V = v; } public override E5349B3B IC8A9FAE() => new C322409E(V); }
    private sealed class D893A6BC : NumberHolder<float> { public D893A6BC(float v) { V = v; } public override E5349B3B IC8A9FAE() => new D893A6BC(V); }
    private sealed class AB0C0D93 : NumberHolder<double> { public AB0C0D93(double v) { V = v; } public override E5349B3B IC8A9FAE() => new AB0C0D93(V); }

    private sealed class D2BD5F04 : NumberHolder<long>
    {
        public D2BD5F04(long v) { V = v; }
        public override E5349B3B IC8A9FAE() => new D2BD5F04(V);
        /// <summary>Signed 64-bit division, as OFA1DCBE.CB0BA599 is for 32 bits.</summary>
        public static E5349B3B NB1A419C(E5349B3B left, E5349B3B right) => new D2BD5F04(left.P10D33B7() / right.P10D33B7());
    }

    /// <summary>A native integer; the three operations are subtraction, addition and multiplication.</summary>
    private sealed class PE161CBE : NumberHolder<long>
    {
        public PE161CBE(nint v) { V = v; }
        public override E5349B3B IC8A9FAE() => new PE161CBE((nint)V);
        public override nint DDA78F83() => (nint)V;
        public static E5349B3B F29ACD3C(E5349B3B left, E5349B3B right) => new PE161CBE((nint)(left.P10D33B7() - right.P10D33B7()));
        public static E5349B3B NC8916BC(E5349B3B left, E5349B3B right) => new PE161CBE((nint)(left.P10D33B7() + right.P10D33B7()));
        public static E5349B3B FCA52814(E5349B3B left, E5349B3B right) => new PE161CBE((nint)(left.P10D33B7() * right.P10D33B7()));
    }

    private sealed class PE142894 : NumberHolder<ulong>
    {
        public PE142894(nuint v) { V = v; }
        public override E5349B3B IC8A9FAE() => new PE142894((nuint)V);
    }

    /// <summary>An address (by-ref value).</summary>
    private sealed class AC09C220 : NumberHolder<long>
    {
        public AC09C220(nint v) { V = v; }
        public override E5349B3B IC8A9FAE() => new AC09C220((nint)V);
        public override nint DDA78F83() => (nint)V;
    }

    /// <summary>An object reference.</summary>
    private class C71F71A5 : E5349B3B
    {
        protected object Value;
        public C71F71A5(object value) { Value = value; }
        public override object K510751F() => Value;
        public override E5349B3B IC8A9FAE() => new C71F71A5(Value);
        public override void DE841B2C(object value) { Value = value is E5349B3B holder ? holder.K510751F() : value; }
    }

    private sealed class M989809B : C71F71A5 { public M989809B(object value) : base(value) { } }
    private sealed class J30CB38A : C71F71A5 { public J30CB38A(object value) : base(value) { } }

    /// <summary>A structure value; the copy is a new box.</summary>
    private sealed class E01BA182 : C71F71A5
    {
        private readonly Type _type;
        public E01BA182(Type type, object value) : base(value) { _type = type; }
        public override E5349B3B IC8A9FAE() => new E01BA182(_type, System.Runtime.CompilerServices.RuntimeHelpers.GetObjectValue(Value));
    }

    /// <summary>An element of an array.</summary>
    private sealed class JFA787A8 : E5349B3B
    {
        private readonly Array _array;
        private readonly int _index;
        public JFA787A8(object array, int index) { _array = (Array)array; _index = index; }
        public override object K510751F() => _array.GetValue(_index);
        public override E5349B3B IC8A9FAE() => this;
        public override void DE841B2C(object value) =>
            _array.SetValue(value is E5349B3B holder ? holder.BE334D95(_array.GetType().GetElementType()).K510751F() : value, _index);
        public override E5349B3B J2834D8A() => HB3CD88D(K510751F(), _array.GetType().GetElementType());
    }

    /// <summary>A field of the object held by the target.</summary>
    private sealed class J1BCD621 : E5349B3B
    {
        private readonly FieldInfo _field;
        private readonly E5349B3B _target;
        public J1BCD621(object field, E5349B3B target) { _field = (FieldInfo)field; _target = target; }
        public override object K510751F() => _target.I412550A(_field);
        public override E5349B3B IC8A9FAE() => this;
        public override void DE841B2C(object value) =>
            _target.EB1D0E04(_field, value is E5349B3B holder ? holder.BE334D95(_field.FieldType).K510751F() : value);
        public override E5349B3B J2834D8A() => HB3CD88D(K510751F(), _field.FieldType);
    }

    /// <summary>A static field.</summary>
    private sealed class AD9E5D28 : E5349B3B
    {
        private readonly FieldInfo _field;
        private readonly OpcodeInterpreter _owner;
        public AD9E5D28(object field, OpcodeInterpreter owner) { _field = (FieldInfo)field; _owner = owner; }
        public override object K510751F() => _field.GetValue(null);
        public override E5349B3B IC8A9FAE() => this;
        public override void DE841B2C(object value) =>
            _field.SetValue(null, value is E5349B3B holder ? holder.BE334D95(_field.FieldType).K510751F() : value);
        public override E5349B3B J2834D8A() => HB3CD88D(K510751F(), _field.FieldType);
    }

    /// <summary>A reference to a local slot's holder.</summary>
    private sealed class E2AE4C9F : E5349B3B
    {
        private readonly E5349B3B _local;
        public E2AE4C9F(E5349B3B local) { _local = local; }
        public override object K510751F() => _local.K510751F();
        public override E5349B3B IC8A9FAE() => this;
        public override void DE841B2C(object value) => _local.DE841B2C(value);
        public override E5349B3B J2834D8A() => _local.IC8A9FAE();
    }

    /// <summary>A result with its overflow code (0 when the result fits).</summary>
    private sealed class M52B79AB : E5349B3B
    {
        private readonly E5349B3B _value;
        private readonly int _overflowCode;
        public M52B79AB(E5349B3B value, int overflowCode) { _value = value; _overflowCode = overflowCode; }
        public override object K510751F() => _value.K510751F();
        public override E5349B3B IC8A9FAE() => new M52B79AB(_value.IC8A9FAE(), _overflowCode);
        public override void DE841B2C(object value) => _value.DE841B2C(value);
        public override int F82BF415() => _value.F82BF415();
        public override long P10D33B7() => _value.P10D33B7();
    }
}
