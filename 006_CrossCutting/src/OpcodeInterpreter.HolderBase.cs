using System;
using System.Reflection;
using System.Runtime.InteropServices;

public partial class OpcodeInterpreter
{
    private partial class I100F41D : OpcodeInterpreter.E5349B3B
    {
        public I100F41D(M307249E holder)
        {
            C20062AA = holder;
        }

        public I100F41D(object value)
        {
            // The holder is built over the runtime type of the value, not a declared type, so a
            // boxed enum gets a holder of its exact enum type. A null value throws here.
            var holderType = typeof(G387283C<>).MakeGenericType(value.GetType());
            C20062AA = (M307249E)Activator.CreateInstance(holderType, new object[] { value });
        }

        public override object K510751F()
        {
            return C20062AA.KA8F4327();
        }

        public override OpcodeInterpreter.E5349B3B IC8A9FAE()
        {
            return new I100F41D(
                C20062AA.OE292F83());
        }

        public override void DE841B2C(
            object value)
        {
            // When the value is itself a holder, it is first converted to the type stored in this
            // holder and then unwrapped, so the stored type stays the same.
            var initializer = value as E5349B3B;
            if (initializer != null)
            {
                value = initializer.BE334D95(C20062AA.P11FD53D()).K510751F();
            }

            C20062AA.P217433D(value);
        }

        public override unsafe void F6993ABA(
            void* destination,
            Type pointerType)
        {
            C20062AA.D8886F97(destination);
        }

        public override long P10D33B7()
        {
            var value = K510751F();
            // Convert.ToInt64 throws for ulong values above long.MaxValue, so ulong is read as
            // unsigned and its bits are kept. For example ulong.MaxValue gives -1.
            if (Type.GetTypeCode(value.GetType()) == TypeCode.UInt64)
            {
                return (long)Convert.ToUInt64(value);
            }

            return Convert.ToInt64(value);
        }

        public override int F82BF415()
        {
            var value = K510751F();
            // As with longs, a uint above int.MaxValue is cast bit for bit instead of going
            // through Convert.ToInt32, which would throw. For example 0xFFFFFFFF gives -1.
            if (Type.GetTypeCode(value.GetType()) == TypeCode.UInt32)
            {
                return (int)Convert.ToUInt32(value);
            }

            return Convert.ToInt32(value);
        }
    }

    private sealed class N7BC9B16 : OpcodeInterpreter.E3210E2A
    {
        public N7BC9B16(uint value)
        {
            JD370F87 = value;
        }

        public override uint G20FC002()
        {
            return JD370F87;
        }

        public override void DE841B2C(object value)
        {
            // A holder argument is read through its uint getter, so any holder kind can be
            // assigned without unwrapping to an object first.
            var initializer = value as E5349B3B;
            if (initializer != null)
            {
                JD370F87 = initializer.G20FC002();
                return;
            }

            JD370F87 = Convert.ToUInt32(value);
        }

        public override ulong N406D722()
        {
            return JD370F87;
        }

        public override object K510751F()
        {
            return JD370F87;
        }

        /// <summary>
        /// The narrowing getters cut off the high bits with unchecked casts, so they never throw.
        /// For example 0x12345 read as ushort gives 0x2345.
        /// </summary>
        public override ushort A7235E0C()
        {
            return (ushort)JD370F87;
        }
        public override short A60FDB0B()
        {
            return (short)JD370F87;
        }

        public override sbyte MEB46924()
        {
            return (sbyte)JD370F87;
        }

        public override OpcodeInterpreter.E5349B3B IC8A9FAE()
        {
            // The copy is an int holder built from the same bits, not a new uint holder, so the
            // unsigned kind is not kept. 0xFFFFFFFF becomes -1.
            return new OpcodeInterpreter.OFA1DCBE((int)JD370F87);
        }

        public override int F82BF415()
        {
            return (int)JD370F87;
        }

        public override long P10D33B7()
        {
            // A uint always fits in a long, so it widens with no sign change.
            return JD370F87;
        }

        private uint JD370F87;

        public override byte ED9A8731()
        {
            return (byte)JD370F87;
        }
    }

    private sealed class N5848602 : OpcodeInterpreter.E3210E2A
    {
        public N5848602(char value)
        {
            CE8E6C15 = value;
        }

        public override int F82BF415()
        {
            return CE8E6C15;
        }

        public override byte ED9A8731()
        {
            return (byte)CE8E6C15;
        }
        public override uint G20FC002()
        {
            return CE8E6C15;
        }
        public override ushort A7235E0C()
        {
            return CE8E6C15;
        }

        public override short A60FDB0B()
        {
            return (short)CE8E6C15;
        }

        public override OpcodeInterpreter.E5349B3B IC8A9FAE()
        {
            // The copy of a char holder is an int holder over the code point.
            return new OpcodeInterpreter.OFA1DCBE(CE8E6C15);
        }

        public override sbyte MEB46924()
        {
            return (sbyte)CE8E6C15;
        }

        public override object K510751F()
        {
            return CE8E6C15;
        }

        public override void DE841B2C(object value)
        {
            var initializer = value as E5349B3B;
            if (initializer != null)
            {
                // A holder argument is read through its char getter; any other value goes through
                // Convert.ToChar, which throws on a number outside the char range.
                CE8E6C15 = initializer.DA942514();
                return;
            }

            CE8E6C15 = Convert.ToChar(value);
        }

        private char CE8E6C15;
    }

    private abstract partial class E5349B3B
    {
        public abstract object K510751F();

        public abstract OpcodeInterpreter.E5349B3B IC8A9FAE();

        public abstract void DE841B2C(object value);

        /// <summary>
        /// The default getters convert the boxed value with Convert, which throws OverflowException
        /// when the value is out of range, unlike the unchecked casts in the sealed number holders.
        /// </summary>
        public virtual byte ED9A8731()
        {
            return Convert.ToByte(K510751F());
        }

        public virtual ulong N406D722()
        {
            return Convert.ToUInt64(K510751F());
        }

        public virtual double A6A50E1E()
        {
            return Convert.ToDouble(K510751F());
        }

        public virtual bool GE339E0F()
        {
            return Convert.ToBoolean(K510751F());
        }

        public virtual int F82BF415()
        {
            return Convert.ToInt32(K510751F());
        }

        public virtual uint G20FC002()
        {
            return Convert.ToUInt32(K510751F());
        }

        public virtual char DA942514()
        {
            return Convert.ToChar(K510751F());
        }

        /// <summary>
        /// Wraps the specified object into a holder that matches its type.
        /// </summary>
        /// <param name="value">The object to wrap.</param>
        /// <param name="valueType">
        /// The value type of <paramref name="value"/>.
        /// </param>
        /// <returns>The wrapper.</returns>
        public static unsafe OpcodeInterpreter.E5349B3B HB3CD88D(
            object value,
            Type valueType)
        {
            // Enums are checked before the type code switch because Type.GetTypeCode returns the
            // underlying integer code for an enum type, which would lose the enum type.
            if (valueType.IsEnum)
            {
                // A raw integer is turned into the enum type first so that the generic holder
                // below is built over the enum and not its underlying integer.
                if (!(value is Enum))
                {
                    value = Enum.ToObject(valueType, value);
                }

                return new OpcodeInterpreter.I100F41D(value);
            }

            switch (Type.GetTypeCode(valueType))
            {
                case TypeCode.Boolean:
                    return new OpcodeInterpreter.L48A9290(
                        Convert.ToBoolean(value));
                case TypeCode.Char:
                    return new OpcodeInterpreter.N5848602(
                        Convert.ToChar(value));
                case TypeCode.SByte:
                    return new OpcodeInterpreter.OC9FB726(
                        Convert.ToSByte(value));
                case TypeCode.Byte:
                    return new OpcodeInterpreter.H49D813E(
                        Convert
                            .ToByte(value));
                case TypeCode.Int16:
                    return new OpcodeInterpreter.BB3B6B92(
                        Convert
                            .ToInt16(value));
                case TypeCode.UInt16:
                    return new OpcodeInterpreter.H7920CA3(
                        Convert
                            .ToUInt16(value));
                case TypeCode.Int32:
                    return new OpcodeInterpreter.OFA1DCBE(
                        Convert
                            .ToInt32(value));
                case TypeCode.UInt32:
                    return new OpcodeInterpreter.N7BC9B16(
                        Convert
                            .ToUInt32(value));
                case TypeCode.Int64:
                    return new OpcodeInterpreter.D2BD5F04(Convert.ToInt64(value));
                case TypeCode.UInt64:
                    return new OpcodeInterpreter.C322409E(
                        Convert
                            .ToUInt64(value));
                case TypeCode.Single:
                    return new OpcodeInterpreter.D893A6BC(
                        Convert.ToSingle(value));
                case TypeCode.Double:
                    return new OpcodeInterpreter.AB0C0D93(
                        Convert
                            .ToDouble(value));
            }

            // nint and nuint report TypeCode.Object, so they are never caught by the switch and
            // must be tested after it.
            if (valueType == typeof(nint))
            {
                return new OpcodeInterpreter.PE161CBE(
                    (nint)value);
            }

            if (valueType == typeof(nuint))
            {
                return new OpcodeInterpreter.PE142894(
                    (nuint)value);
            }

            // By-ref types are tested before IsValueType so that they go to the address holder
            // rather than the structure holder.
            if (valueType.IsByRef || valueType == typeof(OpcodeInterpreter.AC09C220))
            {
                return new OpcodeInterpreter.AC09C220(
                    (nint)value);
            }

            // Any value type left at this point is a structure that is not primitive, enum or
            // native integer, so it goes to the structure holder.
            if (valueType.IsValueType)
            {
                return new OpcodeInterpreter.E01BA182(
                    valueType,
                    value);
            }

            // A pointer arrives boxed as System.Reflection.Pointer, and Pointer.Unbox gives back
            // the raw address.
            if (valueType.IsPointer)
            {
                return new OpcodeInterpreter.PE161CBE(
                    new IntPtr(
                        Pointer
                            .Unbox(
                                value)));
            }

            if (valueType == typeof(OpcodeInterpreter.K426E91D))
            {
                return new OpcodeInterpreter.K426E91D(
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

            // Everything not matched above, including ordinary reference types, goes to the
            // general object holder.
            return new OpcodeInterpreter.C71F71A5(
                value);
        }

        public virtual bool N88CD5A8()
        {
            return false;
        }

        public virtual void EB1D0E04(
            FieldInfo field,
            object value)
        {
            var target = K510751F();
            if (target != null &&
                field.DeclaringType.IsValueType &&
                target.GetType().IsPrimitive)
            {
                // A primitive target is taken as an address of the structure that declares the
                // field: the structure is copied out of memory, changed, and written back, so the
                // change reaches the pointed-to memory and not a boxed copy.
                var address = DDA78F83();
                target = Marshal.PtrToStructure(address, field.DeclaringType);
                field.SetValue(target, value);
                // The last argument is false, so the old contents at the address are not released
                // before the overwrite.
                Marshal.StructureToPtr(target, address, false);
                return;
            }

            // For reference types and boxed structures SetValue works on the object itself; a
            // boxed structure is changed only in this box.
            field.SetValue(target, value);
        }
        public virtual long P10D33B7()
        {
            return Convert.ToInt64(K510751F());
        }

        public virtual OpcodeInterpreter.E5349B3B J2834D8A()
        {
            throw new InvalidOperationException();
        }

        public virtual sbyte MEB46924()
        {
            return Convert.ToSByte(K510751F());
        }

        public virtual ushort A7235E0C()
        {
            return Convert.ToUInt16(K510751F());
        }

        public virtual float G38A3C97()
        {
            return Convert.ToSingle(K510751F());
        }

        public virtual nint DDA78F83()
        {
            throw new InvalidOperationException();
        }

        public virtual object I412550A(FieldInfo field)
        {
            var target = K510751F();
            if (target != null &&
                field.DeclaringType.IsValueType &&
                target.GetType().IsPrimitive)
            {
                target =
                    Marshal
                        .PtrToStructure(DDA78F83(),
                            field.DeclaringType);
            }

            return field.GetValue(target);
        }
        public virtual void L6AE1009()
        {
        }

        public virtual short A60FDB0B()
        {
            return Convert.ToInt16(K510751F());
        }

        public virtual unsafe void F6993ABA(void* destination, Type pointerType)
        {
            throw new InvalidOperationException();
        }

        public static readonly System.Reflection.MethodInfo O6B384A2;

        public static readonly int PABE36A5;

        protected E5349B3B()
        {
        }
    }
}
