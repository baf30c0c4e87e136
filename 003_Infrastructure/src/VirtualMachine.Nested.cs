// Types of the interpreter class VirtualMachine that its own file uses but does not declare,
// with only the members it calls. Nothing here decodes anything.
using System;

public partial class VirtualMachine
{
    /// <summary>
    /// A value of the machine; each reading converts the held object (ToObject).
    /// </summary>
    private abstract class VmValue
    {
        public abstract object ToObject();

        public virtual void Assign(object value)
        {
            throw new InvalidOperationException("The value cannot be assigned.");
        }

        public virtual VmValue Clone() => this;

        /// <summary>
        /// Releases what the value holds (pins, native memory); a plain value holds nothing.
        /// </summary>
        public virtual void Release()
        {
        }

        public virtual bool ToBoolean() => Convert.ToBoolean(ToObject());
        public virtual byte ToByte() => unchecked((byte)ToInt64());
        public virtual sbyte ToSByte() => unchecked((sbyte)ToInt64());
        public virtual char ToChar() => unchecked((char)ToInt64());
        public virtual short ToInt16() => unchecked((short)ToInt64());
        public virtual ushort ToUInt16() => unchecked((ushort)ToInt64());
        public virtual int ToInt32() => unchecked((int)ToInt64());
        public virtual uint ToUInt32() => unchecked((uint)ToInt64());
        public virtual long ToInt64() => Convert.ToInt64(ToObject());
        public virtual ulong ToUInt64() => unchecked((ulong)ToInt64());
        public virtual float ToSingle() => Convert.ToSingle(ToObject());
        public virtual double ToDouble() => Convert.ToDouble(ToObject());
    }

    /// <summary>
    /// A numeric value.
    /// </summary>
    private abstract class NumericValue : VmValue
    {
    }

    /// <summary>
    /// Storage the machine allocates in (frames, native memory).
    /// </summary>
    private abstract class VmStorage
    {
        public abstract object GetObject();
        public abstract void Allocate(object size);
    }

    /// <summary>
    /// Result of an overflow-checked operation: the value, and a non-zero status when it overflowed.
    /// </summary>
    private sealed class ArithmeticResult : VmValue
    {
        private readonly VmValue value;
        private readonly int status;

        public ArithmeticResult(VmValue value, int status)
        {
            this.value = value;
            this.status = status;
        }

        private VmValue checkedValue()
        {
            if (status != 0) throw new OverflowException();
            return value;
        }

        public override object ToObject() => checkedValue().ToObject();
        public override long ToInt64() => checkedValue().ToInt64();
        public override int ToInt32() => checkedValue().ToInt32();
    }

    private sealed partial class IntValue
    {
        private readonly int _value;
        public override object ToObject() => _value;
        public override int ToInt32() => _value;
        public override long ToInt64() => _value;
        public override uint ToUInt32() => unchecked((uint)_value);
    }

    private sealed partial class DoubleValue
    {
        public DoubleValue(double value) { _value = value; }
    }

    private sealed partial class PointerValue
    {
        /// <summary>
        /// Reads the value of one type at an address.
        /// </summary>
        internal delegate object Accessor(IntPtr address);

        public override object ToObject() => System.Runtime.InteropServices.Marshal.PtrToStructure(_address, _type);
    }
}
