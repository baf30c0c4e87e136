/*
 * Parses a signature blob from a module's metadata into a CachedHandle holding the
 * calling-convention byte, generic parameter count, return type and parameter types, which its
 * getters then return. ParseSignature must fill a handle before the getters give anything useful.
 * EnumValue is an Operand that keeps a value in a Box of that value's runtime type.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

public partial class CodeEmitter
{
    private sealed partial class CachedHandle
    {
        public CachedHandle()
        {
        }

        /// <summary>
        /// True only when the low four bits are 0 through 5, 9 or 11; kinds 6, 7, 8 and 10 give
        /// false, and the bits above the low four are ignored.
        /// </summary>
        public bool HasThis()
        {
            switch ((int)this.CallingConvention & 0x0F)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 9:
                case 11:
                    return true;
                default:
                    return false;
            }
        }

        public Type GetReturnType()
        {
            return this.ReturnType;
        }

        /// <summary>
        /// Kinds 1 to 4 map to Cdecl, StdCall, ThisCall and FastCall; every other kind, including 0
        /// and 5, falls back to Winapi.
        /// </summary>
        public System.Runtime.InteropServices.CallingConvention GetCallingConvention()
        {
            switch ((int)this.CallingConvention & 0x0F)
            {
                case 1:
                    return System.Runtime.InteropServices.CallingConvention.Cdecl;
                case 2:
                    return System.Runtime.InteropServices.CallingConvention.StdCall;
                case 3:
                    return System.Runtime.InteropServices.CallingConvention.ThisCall;
                case 4:
                    return System.Runtime.InteropServices.CallingConvention.FastCall;
                default:
                    return System.Runtime.InteropServices.CallingConvention.Winapi;
            }
        }

        public static CodeEmitter.CachedHandle ParseSignature(int token, Module module)
        {
            CodeEmitter.ByteReader reader = new CodeEmitter.ByteReader(module.ResolveSignature(token));
            CodeEmitter.CachedHandle handle = new CodeEmitter.CachedHandle();
            handle.CallingConvention = (CodeEmitter.Signature)reader.ReadByte();

            // Bit 0x10 puts a compressed generic parameter count first: bytes 0x10, 0x01, 0x02
            // give count 1, kind 0, then two parameter types after the return type.
            if (((int)handle.CallingConvention & 0x10) != 0)
            {
                handle.GenericParamCount = reader.ReadCompressedUInt();
            }

            switch ((int)handle.CallingConvention & 0x0F)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 8:
                case 9:
                case 11:
                {
                    uint parameterCount = reader.ReadCompressedUInt();
                    handle.ReturnType = reader.DecodeType(module);
                    handle.ParameterTypes = new Type[(int)parameterCount];
                    for (int i = 0; i < parameterCount; i++)
                    {
                        handle.ParameterTypes[i] = reader.DecodeType(module);
                    }

                    break;
                }
                // Kind 6 holds a single type, stored as the return type, so ParameterTypes stays
                // null.
                case 6:
                    handle.ReturnType = reader.DecodeType(module);
                    break;
                // These kinds hold a count and that many types with no return type, so ReturnType
                // stays null.
                case 7:
                case 10:
                {
                    uint typeCount = reader.ReadCompressedUInt();
                    handle.ParameterTypes = new Type[(int)typeCount];
                    for (int i = 0; i < typeCount; i++)
                    {
                        handle.ParameterTypes[i] = reader.DecodeType(module);
                    }

                    break;
                }
                // Kinds 12 to 15 end parsing with a COMException carrying a fixed HRESULT.
                default:
                    throw new COMException(null, -2146233799);
            }

            return handle;
        }

        public Type[] GetParameterTypes()
        {
            return this.ParameterTypes;
        }
    }

    private class EnumValue : Operand
    {
        private IBoxedValue wrapped;

        public override unsafe void ReadPointer(void* pointer, Type type)
        {
            this.wrapped.__n71ef40c3193d835eb1e05946(pointer);
        }

        /// <summary>
        /// An Operand is first converted to the wrapped value's type, so the box gets a plain value
        /// rather than the Operand.
        /// </summary>
        public override void WriteValue(object value)
        {
            Operand operand = value as Operand;
            if (operand != null)
            {
                value = operand.ConvertTo(this.wrapped.GetValueType()).ReadObject();
            }

            this.wrapped.SetBoxed(value);
        }

        /// <summary>
        /// The copy wraps a clone of the box, not the same box.
        /// </summary>
        public override Operand GetSelf()
        {
            return new EnumValue(this.wrapped.Clone());
        }

        public override object ReadObject()
        {
            return this.wrapped.GetBoxed();
        }

        /// <summary>
        /// Box is closed over the value's runtime type, so a null value fails at GetType.
        /// </summary>
        public EnumValue(object value)
        {
            this.wrapped = (IBoxedValue)Activator.CreateInstance(typeof(Box<>).MakeGenericType(new Type[]
            {
                value.GetType()
            }), new object[]
            {
                value
            });
        }
    }

    private sealed partial class ByteReader
    {
        /// <summary>
        /// ParseSignature makes a new reader for each signature, so this state is not shared
        /// between parses.
        /// </summary>
        private byte[] Bytes;

        private int Offset;
    }
}
