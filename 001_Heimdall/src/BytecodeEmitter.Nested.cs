// The nested types and fields that the BytecodeEmitter parts use and no part declares: the
// operand base and its kinds, the chunk list, the reader base and the operand reader, each
// with only what the parts call; no decoder.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public partial class BytecodeEmitter
{
    private OperandReader reader;

    private ValueWriter writer;

    /// <summary>
    /// A value the emitter works on.
    /// </summary>
    private abstract class Operand
    {
        public abstract object GetValue();

        public virtual Operand Clone() => this;

        /// <summary>
        /// The copy that a load pushes.
        /// </summary>
        public virtual Operand CopyForLoad() => Clone();

        public virtual Operand Resolve(Type type)
        {
            object value = GetValue();
            if (value == null || type.IsInstanceOfType(value))
                return this;
            return new ObjectValue(Convert.ChangeType(value, type));
        }

        public virtual void WriteValue(object value)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Releases what the operand holds; plain operands hold nothing.
        /// </summary>
        public virtual void ReleaseHandle()
        {
        }
    }

    private class ObjectValue : Operand
    {
        private object value;
        public ObjectValue(object value) { this.value = value; }
        public override object GetValue() => value;
        public override Operand Clone() => new ObjectValue(value);
        public override void WriteValue(object newValue)
        {
            value = newValue is Operand operand ? operand.GetValue() : newValue;
        }
    }

    private sealed partial class PinnedHandle
    {
        public PinnedHandle(object value, GCHandle handle) : base(value)
        {
            this.handle = handle;
        }

        public override void ReleaseHandle()
        {
            if (handle.IsAllocated)
                handle.Free();
        }
    }

    private sealed partial class PointerReference
    {
        private readonly IntPtr address;
        private readonly Type targetType;

        public PointerReference(IntPtr address, Type targetType)
        {
            this.address = address;
            this.targetType = targetType;
        }
    }

    private sealed class BinaryOps : Operand
    {
        private readonly IntPtr value;
        public BinaryOps(IntPtr value) { this.value = value; }
        public override object GetValue() => value;
    }

    private sealed class UIntPtrAccessor : Operand
    {
        private readonly UIntPtr value;
        public UIntPtrAccessor(UIntPtr value) { this.value = value; }
        public override object GetValue() => value;
    }

    private abstract class ReaderBase
    {
        public abstract void Apply(object value);
        public abstract object GetInstance();
    }

    /// <summary>
    /// A list used as a stack with indexed access.
    /// </summary>
    private sealed class ChunkList<T>
    {
        private readonly List<T> items = new List<T>();
        public void Add(T item) => items.Add(item);
        public T Pop()
        {
            T last = items[items.Count - 1];
            items.RemoveAt(items.Count - 1);
            return last;
        }
        public T PeekLast() => items[items.Count - 1];
        public void InsertAt(int index, T item) => items.Insert(index, item);
        public T Get(int index) => items[index];
        public void Set(int index, T item) => items[index] = item;
        public int Count() => items.Count;
    }

    /// <summary>
    /// The operand bytes of the instruction stream, with the position read so far.
    /// </summary>
    private sealed class OperandReader
    {
        private readonly byte[] code;
        public int Position { get; private set; }

        public OperandReader(byte[] code) { this.code = code; }

        public short ReadInt16Tracked()
        {
            short value = BitConverter.ToInt16(code, Position);
            Position += 2;
            return value;
        }
    }
}
