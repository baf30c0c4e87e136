/*
 * Wraps interpreter values in mutable holder objects and converts between them. Wrap picks a
 * holder by checking the target type in a fixed order: enums first, then primitive type codes,
 * then native integers, by-ref types, structs, pointers and a few specific holder types, with
 * ObjectHolder as the fallback. The base conversions pass the boxed value from GetValue through
 * Convert, which throws on overflow, while the primitive holders here override them with plain
 * casts. SetValue takes either a raw object or another holder and reads the value through that
 * holder's conversions. Field access on a struct whose holder stores a primitive treats that
 * primitive as a native address and marshals the struct in and out of memory.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

public partial class OpcodeInterpreter
{
    private partial class EnumHolder : OpcodeInterpreter.ValueHolder
    {
        /// <summary>
        /// Uses an existing typed box as the holder's storage, as Copy does with the box's own
        /// copy.
        /// </summary>
        public EnumHolder(ITypedBox holder)
        {
            _box = holder;
        }

        public EnumHolder(object value)
        {
            // Closes TypedBox<T> over the runtime type of the value, so for a boxed enum T is the
            // enum type itself and not its underlying integer. A null value fails at GetType.
            var holderType = typeof(TypedBox<>).MakeGenericType(value.GetType());
            _box = (ITypedBox)Activator.CreateInstance(holderType, new object[] { value });
        }

        public override object GetValue()
        {
            return _box.GetValue();
        }

        public override OpcodeInterpreter.ValueHolder Copy()
        {
            return new EnumHolder(
                _box.Copy());
        }

        public override void SetValue(
            object value)
        {
            var initializer = value as ValueHolder;
            if (initializer != null)
            {
                // A holder argument is first converted to the box's value type, so the box only
                // ever receives a value of its own type.
                value = initializer.ConvertTo(_box.GetValueType()).GetValue();
            }

            _box.SetValue(value);
        }

        public override unsafe void WriteTo(
            void* destination,
            Type pointerType)
        {
            // The pointer type is ignored, and the box writes its value using its own type.
            _box.WriteTo(destination);
        }

        public override long ToInt64()
        {
            var value = GetValue();
            // A UInt64-backed value is narrowed by a cast, so 18446744073709551615 becomes -1,
            // where Convert.ToInt64 would throw OverflowException.
            if (Type.GetTypeCode(value.GetType()) == TypeCode.UInt64)
            {
                return (long)Convert.ToUInt64(value);
            }

            return Convert.ToInt64(value);
        }

        public override int ToInt32()
        {
            var value = GetValue();
            // Same reinterpretation for UInt32-backed values: 4294967295 gives -1 instead of an
            // overflow.
            if (Type.GetTypeCode(value.GetType()) == TypeCode.UInt32)
            {
                return (int)Convert.ToUInt32(value);
            }

            return Convert.ToInt32(value);
        }
    }

    private sealed class UInt32Holder : OpcodeInterpreter.PrimitiveHolder
    {
        public UInt32Holder(uint value)
        {
            _value = value;
        }

        public override uint ToUInt32()
        {
            return _value;
        }

        public override void SetValue(object value)
        {
            var initializer = value as ValueHolder;
            if (initializer != null)
            {
                // A holder argument converts itself through its ToUInt32 override and never goes
                // through Convert on a boxed object.
                _value = initializer.ToUInt32();
                return;
            }

            _value = Convert.ToUInt32(value);
        }

        public override ulong ToUInt64()
        {
            return _value;
        }

        public override object GetValue()
        {
            return _value;
        }

        public override ushort ToUInt16()
        {
            // The narrowing conversions here keep only the low bits when unchecked: 70000 becomes
            // 4464 as ushort and 4464 as short, and 300 becomes 44 as byte and 44 as sbyte.
            return (ushort)_value;
        }
        public override short ToInt16()
        {
            return (short)_value;
        }

        public override sbyte ToSByte()
        {
            return (sbyte)_value;
        }

        public override OpcodeInterpreter.ValueHolder Copy()
        {
            return new OpcodeInterpreter.Int32Holder((int)_value);
        }

        public override int ToInt32()
        {
            return (int)_value;
        }

        public override long ToInt64()
        {
            // Widening to long is always exact, so 4294967295 stays 4294967295.
            return _value;
        }

        private uint _value;

        public override byte ToByte()
        {
            return (byte)_value;
        }
    }

    private sealed class CharHolder : OpcodeInterpreter.PrimitiveHolder
    {
        public CharHolder(char value)
        {
            _value = value;
        }

        public override int ToInt32()
        {
            return _value;
        }

        public override byte ToByte()
        {
            // Keeps only the low byte of the UTF-16 code unit, so U+0100 (256) becomes 0.
            return (byte)_value;
        }
        public override uint ToUInt32()
        {
            return _value;
        }
        public override ushort ToUInt16()
        {
            return _value;
        }

        public override short ToInt16()
        {
            // Code units above 32767 wrap to negative values when unchecked: U+FFFF gives -1.
            return (short)_value;
        }

        public override OpcodeInterpreter.ValueHolder Copy()
        {
            return new OpcodeInterpreter.Int32Holder(_value);
        }

        public override sbyte ToSByte()
        {
            return (sbyte)_value;
        }

        public override object GetValue()
        {
            return _value;
        }

        public override void SetValue(object value)
        {
            var initializer = value as ValueHolder;
            if (initializer != null)
            {
                // A holder argument is read through its ToChar, which the base class implements as
                // Convert.ToChar on its value.
                _value = initializer.ToChar();
                return;
            }

            _value = Convert.ToChar(value);
        }

        private char _value;
    }

    private abstract partial class ValueHolder
    {
        public abstract object GetValue();

        public abstract OpcodeInterpreter.ValueHolder Copy();

        public abstract void SetValue(object value);

        public virtual byte ToByte()
        {
            // Every base conversion boxes through GetValue and uses Convert, so out-of-range
            // values throw OverflowException and null converts to zero, false or '\0'.
            return Convert.ToByte(GetValue());
        }

        public virtual ulong ToUInt64()
        {
            return Convert.ToUInt64(GetValue());
        }

        public virtual double ToDouble()
        {
            return Convert.ToDouble(GetValue());
        }

        public virtual bool ToBoolean()
        {
            return Convert.ToBoolean(GetValue());
        }

        public virtual int ToInt32()
        {
            return Convert.ToInt32(GetValue());
        }

        public virtual uint ToUInt32()
        {
            return Convert.ToUInt32(GetValue());
        }

        public virtual char ToChar()
        {
            return Convert.ToChar(GetValue());
        }

        /// <summary>
        /// Wraps the specified object into a holder that matches its type.
        /// </summary>
        /// <param name="value">The object to wrap.</param>
        /// <param name="valueType">
        /// The value type of <paramref name="value"/>.
        /// </param>
        /// <returns>The wrapper.</returns>
        public static unsafe OpcodeInterpreter.ValueHolder Wrap(
            object value,
            Type valueType)
        {
            // The enum check has to come before the switch, because GetTypeCode reports an enum's
            // underlying type and would otherwise produce a plain integer holder. A raw number
            // such as 2 is turned into the boxed enum member first.
            if (valueType.IsEnum)
            {
                if (!(value is Enum))
                {
                    value = Enum.ToObject(valueType, value);
                }

                return new OpcodeInterpreter.EnumHolder(value);
            }

            // Each case converts with Convert instead of unboxing, so a boxed int can fill a Byte
            // or Double holder as long as it is in range.
            switch (Type.GetTypeCode(valueType))
            {
                case TypeCode.Boolean:
                    return new OpcodeInterpreter.BooleanHolder(
                        Convert.ToBoolean(value));
                case TypeCode.Char:
                    return new OpcodeInterpreter.CharHolder(
                        Convert.ToChar(value));
                case TypeCode.SByte:
                    return new OpcodeInterpreter.SByteHolder(
                        Convert.ToSByte(value));
                case TypeCode.Byte:
                    return new OpcodeInterpreter.ByteHolder(
                        Convert
                            .ToByte(value));
                case TypeCode.Int16:
                    return new OpcodeInterpreter.Int16Holder(
                        Convert
                            .ToInt16(value));
                case TypeCode.UInt16:
                    return new OpcodeInterpreter.UInt16Holder(
                        Convert
                            .ToUInt16(value));
                case TypeCode.Int32:
                    return new OpcodeInterpreter.Int32Holder(
                        Convert
                            .ToInt32(value));
                case TypeCode.UInt32:
                    return new OpcodeInterpreter.UInt32Holder(
                        Convert
                            .ToUInt32(value));
                case TypeCode.Int64:
                    return new OpcodeInterpreter.Int64Holder(Convert.ToInt64(value));
                case TypeCode.UInt64:
                    return new OpcodeInterpreter.UInt64Holder(
                        Convert
                            .ToUInt64(value));
                case TypeCode.Single:
                    return new OpcodeInterpreter.SingleHolder(
                        Convert.ToSingle(value));
                case TypeCode.Double:
                    return new OpcodeInterpreter.DoubleHolder(
                        Convert
                            .ToDouble(value));
            }

            // GetTypeCode returns Object for nint and nuint, so they reach these checks, which
            // must come before IsValueType or they would become StructHolders. The unboxing cast
            // requires a boxed value of exactly that type.
            if (valueType == typeof(nint))
            {
                return new OpcodeInterpreter.NativeIntHolder(
                    (nint)value);
            }

            if (valueType == typeof(nuint))
            {
                return new OpcodeInterpreter.NativeUIntHolder(
                    (nuint)value);
            }

            // By-ref values are expected to arrive as a boxed nint address. A mismatched box
            // throws InvalidCastException.
            if (valueType.IsByRef || valueType == typeof(OpcodeInterpreter.AddressHolder))
            {
                return new OpcodeInterpreter.AddressHolder(
                    (nint)value);
            }

            // Any other value type, including user structs, is kept whole in a StructHolder.
            if (valueType.IsValueType)
            {
                return new OpcodeInterpreter.StructHolder(
                    valueType,
                    value);
            }

            // Pointer types are not value types, so this check is reached. The value must be a
            // System.Reflection.Pointer box so that Pointer.Unbox can pull out the raw address.
            if (valueType.IsPointer)
            {
                return new OpcodeInterpreter.NativeIntHolder(
                    new IntPtr(
                        Pointer
                            .Unbox(
                                value)));
            }

            if (valueType == typeof(OpcodeInterpreter.SharedBoxHolder))
            {
                return new OpcodeInterpreter.SharedBoxHolder(
                    (nint)value);
            }

            if (valueType == typeof(OpcodeInterpreter.M989809B))
            {
                return new OpcodeInterpreter.M989809B(
                    value);
            }

            if (valueType == typeof(OpcodeInterpreter.J30CB38A))
            {
                return new OpcodeInterpreter.J30CB38A(
                    value);
            }

            // Reference types and any types not matched above end up here, with the object stored
            // unchanged.
            return new OpcodeInterpreter.ObjectHolder(
                value);
        }

        /// <summary>
        /// Returns false here and true only in holders that override it.
        /// </summary>
        public virtual bool N88CD5A8()
        {
            return false;
        }

        public virtual void SetFieldValue(
            FieldInfo field,
            object value)
        {
            var target = GetValue();
            // A primitive value combined with a field declared on a struct means the holder stores
            // an address. The struct is copied out of memory, changed, and written back.
            if (target != null &&
                field.DeclaringType.IsValueType &&
                target.GetType().IsPrimitive)
            {
                var address = ToNativeInt();
                target = Marshal.PtrToStructure(address, field.DeclaringType);
                field.SetValue(target, value);
                // fDeleteOld is false, so the old contents at the address are overwritten without
                // first being freed.
                Marshal.StructureToPtr(target, address, false);
                return;
            }

            // In the normal case the field is set on the object returned by GetValue.
            field.SetValue(target, value);
        }
        public virtual long ToInt64()
        {
            return Convert.ToInt64(GetValue());
        }

        public virtual OpcodeInterpreter.ValueHolder Dereference()
        {
            // Only holders that override Dereference support it. Calling it on any other holder
            // throws.
            throw new InvalidOperationException();
        }

        public virtual sbyte ToSByte()
        {
            return Convert.ToSByte(GetValue());
        }

        public virtual ushort ToUInt16()
        {
            return Convert.ToUInt16(GetValue());
        }

        public virtual float ToSingle()
        {
            return Convert.ToSingle(GetValue());
        }

        public virtual nint ToNativeInt()
        {
            // Both field access methods rely on this in the address case, so those paths only work
            // for holders that override it.
            throw new InvalidOperationException();
        }

        public virtual object GetFieldValue(FieldInfo field)
        {
            var target = GetValue();
            // Same address rule as SetFieldValue, but the struct is only read from memory and
            // never written back.
            if (target != null &&
                field.DeclaringType.IsValueType &&
                target.GetType().IsPrimitive)
            {
                target =
                    Marshal
                        .PtrToStructure(ToNativeInt(),
                            field.DeclaringType);
            }

            return field.GetValue(target);
        }
        public virtual void L6AE1009()
        {
        }

        public virtual short ToInt16()
        {
            return Convert.ToInt16(GetValue());
        }

        /// <summary>
        /// Throws unless a derived holder overrides it, as EnumHolder does.
        /// </summary>
        public virtual unsafe void WriteTo(void* destination, Type pointerType)
        {
            throw new InvalidOperationException();
        }

        public static readonly System.Reflection.MethodInfo O6B384A2;

        public static readonly int PointerSize;

        /// <summary>
        /// Protected, so only derived holder classes can create instances.
        /// </summary>
        protected ValueHolder()
        {
        }
    }
}
