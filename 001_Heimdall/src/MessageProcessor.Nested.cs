// The nested types, fields and helpers that the MessageProcessor parts use and no part
// declares: the value kinds built by Handle.FromObject, the number base, the 128-bit product,
// the value channel and the operand source, each with only what the parts call; no decoder.
using System;
using System.Collections.Generic;
using System.Reflection;

public partial class MessageProcessor
{
    private ValueChannel channel;

    private OperandSource source;

    /// <summary>
    /// Resolves a metadata token of this module to its member.
    /// </summary>
    private object ResolveToken(int token)
    {
        return typeof(MessageProcessor).Module.ResolveMember(token);
    }

    private sealed partial class SignatureReader
    {
        private int position;
        private byte[] data;
    }

    private abstract partial class Handle
    {
        public virtual long AsInt64() => Convert.ToInt64(AsObject());

        public virtual bool AsBoolean() => Convert.ToBoolean(AsObject());

        public virtual double AsDouble() => Convert.ToDouble(AsObject());

        public virtual IntPtr AsIntPtr() => new IntPtr(AsInt64());
    }

    /// <summary>
    /// Numbers are values: storing into one is not allowed.
    /// </summary>
    private abstract class NumberBase : Handle
    {
        public virtual uint AsUInt32() => Convert.ToUInt32(AsObject());

        public override void Store(object value)
        {
            throw new InvalidOperationException();
        }
    }

    private abstract class NumberOf<T> : NumberBase where T : struct
    {
        protected readonly T value;
        protected NumberOf(T value) { this.value = value; }
        public override object AsObject() => value;
        public override Handle Copy() => (Handle)MemberwiseClone();
    }

    private sealed partial class ByteValue
    {
        public ByteValue(byte value) { sourceByte = value; }
        public override object AsObject() => sourceByte;
        public override Handle Copy() => new ByteValue(sourceByte);
    }

    private sealed partial class LongValue
    {
        private readonly long rawValue;
        public LongValue(long value) { rawValue = value; }
        public override long AsInt64() => rawValue;
        public override Handle Copy() => new LongValue(rawValue);
    }

    private sealed class BoolValue : NumberOf<bool> { public BoolValue(bool value) : base(value) { } }
    private sealed class CharValue : NumberOf<char> { public CharValue(char value) : base(value) { } }
    private sealed class SByteValue : NumberOf<sbyte> { public SByteValue(sbyte value) : base(value) { } }
    private sealed class ShortValue : NumberOf<short> { public ShortValue(short value) : base(value) { } }
    private sealed class ShortValue2 : NumberOf<ushort> { public ShortValue2(ushort value) : base(value) { } }
    private sealed class IntValue : NumberOf<int> { public IntValue(int value) : base(value) { } }
    private sealed class UInt32Value : NumberOf<uint> { public UInt32Value(uint value) : base(value) { } }
    private sealed class UInt64Holder : NumberOf<ulong> { public UInt64Holder(ulong value) : base(value) { } }
    private sealed class FloatValue : NumberOf<float> { public FloatValue(float value) : base(value) { } }
    private sealed class DoubleValue : NumberOf<double> { public DoubleValue(double value) : base(value) { } }
    private sealed class IntPtrValue : NumberOf<nint> { public IntPtrValue(nint value) : base(value) { } }
    private sealed class UIntPtrValue : NumberOf<nuint> { public UIntPtrValue(nuint value) : base(value) { } }
    private sealed class NativeAccessor : NumberOf<nint> { public NativeAccessor(nint value) : base(value) { } }
    private sealed class PointerValue : NumberOf<nint> { public PointerValue(nint value) : base(value) { } }

    /// <summary>
    /// A result with the code of the overflow its operation met, or 0.
    /// </summary>
    private sealed class ConvertedValue : Handle
    {
        private readonly Handle value;
        private readonly int overflowCode;
        public ConvertedValue(Handle value, int overflowCode) { this.value = value; this.overflowCode = overflowCode; }
        public override object AsObject() => value.AsObject();
        public override Handle Copy() => new ConvertedValue(value.Copy(), overflowCode);
        public override void Store(object newValue) => value.Store(newValue);
    }

    /// <summary>
    /// Any object; a store replaces it.
    /// </summary>
    private class ObjectValue : Handle
    {
        private object value;
        public ObjectValue(object value) { this.value = value; }
        public override object AsObject() => value;
        public override Handle Copy() => new ObjectValue(value);
        public override void Store(object newValue)
        {
            value = newValue is Handle handle ? handle.AsObject() : newValue;
        }
    }

    private sealed class AccessorValue : ObjectValue { public AccessorValue(object value) : base(value) { } }
    private sealed class EnumValue : ObjectValue { public EnumValue(object value) : base(value) { } }
    private sealed class ComplexValue : ObjectValue { public ComplexValue(object value) : base(value) { } }

    /// <summary>
    /// A boxed struct of the given type.
    /// </summary>
    private sealed class AccessorForwarder : ObjectValue
    {
        private readonly Type type;
        public AccessorForwarder(Type type, object value) : base(value) { this.type = type; }
        public override Handle Copy() => new AccessorForwarder(type, AsObject());
    }

    /// <summary>
    /// The product of two 64-bit values as a low and a high word.
    /// </summary>
    private sealed class Accumulator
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
    /// The evaluation stack.
    /// </summary>
    private sealed class ValueChannel
    {
        private readonly List<Handle> items = new List<Handle>();

        public void Add(Handle value) => items.Add(value);

        public Handle PopHandle()
        {
            Handle top = items[items.Count - 1];
            items.RemoveAt(items.Count - 1);
            return top;
        }
    }

    /// <summary>
    /// The operand bytes of the instruction stream.
    /// </summary>
    private sealed class OperandSource
    {
        private readonly byte[] code;
        private int position;

        public OperandSource(byte[] code) { this.code = code; }

        public int ReadInt32()
        {
            int value = BitConverter.ToInt32(code, position);
            position += 4;
            return value;
        }
    }
}
