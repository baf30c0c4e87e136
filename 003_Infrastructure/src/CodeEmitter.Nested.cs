// Types and members of the class CodeEmitter that its own files use but do not declare, with
// only what those files call. ByteReader parses ECMA-335 metadata signatures of this module
// (as ParseSignature asks); nothing here decodes hidden data.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

public partial class CodeEmitter
{
    /// <summary>
    /// Operand stream the emitter reads from.
    /// </summary>
    private readonly ByteReader reader;

    /// <summary>
    /// Where read operands go.
    /// </summary>
    private readonly OperandStack sink = new OperandStack();

    public CodeEmitter(byte[] code)
    {
        reader = new ByteReader(code);
    }

    /// <summary>
    /// Calling-convention byte of a signature.
    /// </summary>
    private enum Signature : byte
    {
    }

    private sealed partial class CachedHandle
    {
        public Signature CallingConvention;
        public uint GenericParamCount;
        public Type ReturnType;
        public Type[] ParameterTypes = new Type[0];
    }

    /// <summary>
    /// An operand value.
    /// </summary>
    private abstract class Operand
    {
        public abstract object ReadObject();
        public abstract void WriteValue(object value);
        public abstract Operand GetSelf();

        public virtual unsafe void ReadPointer(void* pointer, Type type)
        {
            Marshal.StructureToPtr(ConvertTo(type).ReadObject(), (IntPtr)pointer, false);
        }

        public virtual Operand ConvertTo(Type type)
        {
            object value = ReadObject();
            if (value == null || type.IsInstanceOfType(value)) return new ObjectValue(value);
            return new ObjectValue(type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type));
        }
    }

    private sealed class ObjectValue : Operand
    {
        private object value;
        public ObjectValue(object value) { this.value = value; }
        public override object ReadObject() => value;
        public override void WriteValue(object newValue) => value = newValue is Operand o ? o.ReadObject() : newValue;
        public override Operand GetSelf() => new ObjectValue(value);
    }

    private sealed class DoubleValue : Operand
    {
        private double value;
        public DoubleValue(double value) { this.value = value; }
        public override object ReadObject() => value;
        public override void WriteValue(object newValue) => value = Convert.ToDouble(newValue is Operand o ? o.ReadObject() : newValue);
        public override Operand GetSelf() => new DoubleValue(value);
    }

    private sealed class OperandStack
    {
        private readonly Stack<Operand> items = new Stack<Operand>();
        public void Push(Operand operand) => items.Push(operand);
    }

    /// <summary>
    /// A boxed value of a known type.
    /// </summary>
    private interface IBoxedValue
    {
        object GetBoxed();
        void SetBoxed(object value);
        Type GetValueType();
        IBoxedValue Clone();
        unsafe void __n71ef40c3193d835eb1e05946(void* destination);
    }

    private sealed class Box<T> : IBoxedValue
    {
        private T value;
        public Box(T value) { this.value = value; }
        public object GetBoxed() => value;
        public void SetBoxed(object newValue) => value = (T)newValue;
        public Type GetValueType() => typeof(T);
        public IBoxedValue Clone() => new Box<T>(value);

        /// <summary>
        /// Writes the value into unmanaged memory at destination.
        /// </summary>
        public unsafe void __n71ef40c3193d835eb1e05946(void* destination) => Marshal.StructureToPtr(value, (IntPtr)destination, false);
    }

    private sealed partial class ByteReader
    {
        public ByteReader(byte[] bytes)
        {
            Bytes = bytes ?? new byte[0];
        }

        public byte ReadByte() => Bytes[Offset++];

        public long ReadInt643()
        {
            long value = BitConverter.ToInt64(Bytes, Offset);
            Offset += 8;
            return value;
        }

        /// <summary>
        /// ECMA-335 compressed unsigned integer (1, 2 or 4 bytes).
        /// </summary>
        public uint ReadCompressedUInt()
        {
            byte first = ReadByte();
            if ((first & 0x80) == 0) return first;
            if ((first & 0x40) == 0) return (uint)((first & 0x3F) << 8) | ReadByte();
            return (uint)((first & 0x1F) << 24) | (uint)(ReadByte() << 16) | (uint)(ReadByte() << 8) | ReadByte();
        }

        private int readTypeToken()
        {
            uint coded = ReadCompressedUInt();
            int table = (int)(coded & 3) == 0 ? 0x02000000 : (int)(coded & 3) == 1 ? 0x01000000 : 0x1B000000;
            return table | (int)(coded >> 2);
        }

        /// <summary>
        /// The type of an ECMA-335 signature element, resolved in module.
        /// </summary>
        public Type DecodeType(Module module)
        {
            byte element = ReadByte();
            switch (element)
            {
                case 0x01: return typeof(void);
                case 0x02: return typeof(bool);
                case 0x03: return typeof(char);
                case 0x04: return typeof(sbyte);
                case 0x05: return typeof(byte);
                case 0x06: return typeof(short);
                case 0x07: return typeof(ushort);
                case 0x08: return typeof(int);
                case 0x09: return typeof(uint);
                case 0x0A: return typeof(long);
                case 0x0B: return typeof(ulong);
                case 0x0C: return typeof(float);
                case 0x0D: return typeof(double);
                case 0x0E: return typeof(string);
                case 0x0F: return DecodeType(module).MakePointerType();
                case 0x10: return DecodeType(module).MakeByRefType();
                case 0x11:
                case 0x12: return module.ResolveType(readTypeToken());
                case 0x14:
                {
                    Type elementType = DecodeType(module);
                    int rank = (int)ReadCompressedUInt();
                    uint sizes = ReadCompressedUInt();
                    for (int i = 0; i < sizes; i++) ReadCompressedUInt();
                    uint bounds = ReadCompressedUInt();
                    for (int i = 0; i < bounds; i++) ReadCompressedUInt();
                    return elementType.MakeArrayType(rank);
                }
                case 0x15:
                {
                    Type generic = DecodeType(module);
                    var args = new Type[(int)ReadCompressedUInt()];
                    for (int i = 0; i < args.Length; i++) args[i] = DecodeType(module);
                    return generic.MakeGenericType(args);
                }
                case 0x16: return typeof(TypedReference);
                case 0x18: return typeof(IntPtr);
                case 0x19: return typeof(UIntPtr);
                case 0x1C: return typeof(object);
                case 0x1D: return DecodeType(module).MakeArrayType();
                case 0x1F:
                case 0x20:
                    readTypeToken();
                    return DecodeType(module);
                case 0x41:
                case 0x45: return DecodeType(module);
                default:
                    throw new COMException(null, -2146233799);
            }
        }
    }
}
