// Types of the interpreter class ValueEmitter that its own pieces use but do not declare, with
// only the members they call (plus the readings those members need). Nothing here decodes
// anything, and no dispatch table is written (the pieces hold none).
using System;
using System.Collections.Generic;

public partial class ValueEmitter
{
    public ValueEmitter(byte[] code)
    {
        valueSource = new ValueSource(code);
        channel = new OperandStack();
    }

    /// <summary>
    /// Little-endian reader over the operand bytes.
    /// </summary>
    private sealed class ValueSource
    {
        private readonly byte[] bytes;
        private int position;

        public ValueSource(byte[] bytes)
        {
            this.bytes = bytes ?? new byte[0];
        }

        private byte readByte() => bytes[position++];

        public short ReadInt16() => (short)(readByte() | (readByte() << 8));

        public short ReadInt16Pair() => ReadInt16();

        public short ReadInt16Scanned() => ReadInt16();

        public int ReadIntDigest() => readByte() | (readByte() << 8) | (readByte() << 16) | (readByte() << 24);
    }

    /// <summary>
    /// Local slots and evaluation stack: GetAt reads a slot (negative indexes count from the top).
    /// </summary>
    private sealed class OperandStack
    {
        private readonly List<Handle> items = new List<Handle>();

        public void Append(Handle item) => items.Add(item);

        /// <summary>Removes and returns the top value.</summary>
        public Handle Advance()
        {
            if (items.Count == 0)
            {
                throw new InvalidOperationException("Evaluation stack is empty.");
            }
            Handle top = items[items.Count - 1];
            items.RemoveAt(items.Count - 1);
            return top;
        }

        public Handle GetAt(short index) => items[index < 0 ? items.Count + index : index];
    }

    /// <summary>
    /// A value on the stack or in a slot.
    /// </summary>
    private abstract class Handle
    {
        public abstract object GetValue();

        public virtual Handle Clone() => this;

        public long ToInt64()
        {
            object value = GetValue();
            switch (value)
            {
                case null: return 0;
                case bool b: return b ? 1 : 0;
                case ulong u: return unchecked((long)u);
                case char c: return c;
                default: return Convert.ToInt64(value);
            }
        }

        /// <summary>
        /// The value converted to type; a value already of that type is kept as it is.
        /// </summary>
        public Handle WrapByType(Type type)
        {
            object value = GetValue();
            if (value == null || type.IsInstanceOfType(value))
            {
                return new ObjectValue2(value);
            }
            if (type.IsEnum)
            {
                return new ObjectValue2(Enum.ToObject(type, ToInt64()));
            }
            return new ObjectValue2(Convert.ChangeType(value, type));
        }
    }

    private sealed class ObjectValue2 : Handle
    {
        private readonly object value;

        public ObjectValue2(object value)
        {
            this.value = value;
        }

        public override object GetValue() => value;
    }

    private sealed class IntValue : Handle
    {
        private readonly int value;

        public IntValue(int value)
        {
            this.value = value;
        }

        public override object GetValue() => value;

        public override Handle Clone() => new IntValue(value);

        /// <summary>
        /// Signed comparison of the two values as int: -1, 0 or 1.
        /// </summary>
        public static Handle Compare(Handle left, Handle right)
        {
            int a = unchecked((int)left.ToInt64());
            int b = unchecked((int)right.ToInt64());
            return new IntValue(a.CompareTo(b));
        }
    }

    private sealed class LongValue : Handle
    {
        private readonly long value;

        public LongValue(long value)
        {
            this.value = value;
        }

        public override object GetValue() => value;

        public override Handle Clone() => new LongValue(value);

        /// <summary>
        /// Bitwise AND of the two values taken as unsigned 64-bit numbers.
        /// </summary>
        public static Handle AndUnsigned(Handle left, Handle right)
        {
            ulong a = unchecked((ulong)left.ToInt64());
            ulong b = unchecked((ulong)right.ToInt64());
            return new LongValue(unchecked((long)(a & b)));
        }
    }

    private sealed class FloatValue : Handle
    {
        private readonly float value;

        public FloatValue(float value)
        {
            this.value = value;
        }

        public override object GetValue() => value;

        public override Handle Clone() => new FloatValue(value);
    }

    private sealed class UShortValue : Handle
    {
        private readonly ushort value;

        public UShortValue(ushort value)
        {
            this.value = value;
        }

        public override object GetValue() => value;

        public override Handle Clone() => new IntValue(value);
    }

    private sealed class ShortBox : Handle
    {
        private readonly short value;

        public ShortBox(short value)
        {
            this.value = value;
        }

        public override object GetValue() => value;

        public override Handle Clone() => new IntValue(value);
    }
}
