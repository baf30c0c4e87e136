using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;

public partial class da
{
    private sealed partial class dg : da.er
    {
        /// <summary>
        /// Stores a value into the wrapped array slot, first coercing it to the array's element
        /// type so that SetValue does not reject a mismatched boxed type.
        /// </summary>
        public override void fku(object value)
        {
            System.Type elementType = E704E08B.GetType().GetElementType();

            da.er operand = value as da.er;
            if (operand != null)
            {
                // A wrapped operand is converted to the element type and then unwrapped, so the
                // switch below only ever sees a plain boxed value.
                value = operand.fmb(elementType).fks();
            }

            // Only integral and char element types are coerced here. Any other element type gets
            // the value unchanged, and SetValue decides whether it fits. The Convert calls throw
            // OverflowException when the value is out of range; for example, 300 into a byte slot
            // throws.
            switch (System.Type.GetTypeCode(elementType))
            {
                case System.TypeCode.Char:
                    value = System.Convert.ToChar(value);
                    break;
                case System.TypeCode.SByte:
                    value = System.Convert.ToSByte(value);
                    break;
                case System.TypeCode.Byte:
                    value = System.Convert.ToByte(value);
                    break;
                case System.TypeCode.Int16:
                    value = System.Convert.ToInt16(value);
                    break;
                case System.TypeCode.UInt16:
                    value = System.Convert.ToUInt16(value);
                    break;
                case System.TypeCode.Int32:
                    value = System.Convert.ToInt32(value);
                    break;
                case System.TypeCode.UInt32:
                    value = System.Convert.ToUInt32(value);
                    break;
                case System.TypeCode.Int64:
                    value = System.Convert.ToInt64(value);
                    break;
                case System.TypeCode.UInt64:
                    value = System.Convert.ToUInt64(value);
                    break;
            }

            // The value is written at the index given to the constructor. A bad index surfaces
            // here as an exception from SetValue.
            E704E08B.SetValue(value, D5A0703B);
        }

        /// <summary>
        /// Returns the same instance rather than a copy, so later writes through the result still
        /// land in the array slot.
        /// </summary>
        public override da.er A516953F()
        {
            return
                this;
        }

        public dg(object array, int index)
        {
            // The cast throws InvalidCastException at construction if the object is not an array.
            E704E08B =
                (
                    System.
                    Array)array;

            D5A0703B = index;
        }

        internal unsafe delegate void eu(void* p0,

            System.Array p1,
            int index);
    }

    /// <summary>
    /// Operand holding a signed 8-bit value. Widening reads keep the sign, and unsigned reads
    /// reinterpret the bits.
    /// </summary>
    private sealed class dh : da.eh
    {
        private sbyte number;

        public dh(sbyte number)
        {
            this.number = number;
        }

        public override sbyte fkx()
        {
            return number;
        }

        public override int fkv()
        {
            return number;
        }

        public override long fkt()
        {
            return number;
        }

        public override short
CE8355B7()
        {
            return number;
        }

        public override ushort
EB8460BF()
        {
            // Casting to an unsigned type sign-extends first, so -1 reads as 0xFFFF here,
            // 0xFFFFFFFF below and ulong.MaxValue after that.
            return (ushort)number;
        }

        public override uint
D115032C()
        {
            return (uint)number;
        }

        public override ulong
F335E5B9()
        {
            return (ulong)number;
        }

        public override void fku(
object
value)
        {
            da.er operand =
                value as da.er;
            if (operand != null)
            {
                number =
                    operand.fkx();
                return;
            }

            // Convert.ToSByte throws OverflowException when the value is outside -128..127.
            number = System.Convert.ToSByte(value);
        }

        public override byte
CD3EC824()
        {
            return (byte)number;
        }

        public override da.er A516953F()
        {
            // The copy is widened to a 32-bit operand, so a duplicate of this value is no longer
            // an sbyte operand.
            return
                new da.dq(number);
        }

        public override object fks()
        {
            return number;
        }
    }

    private partial class dl : da.er
    {
        private object target;

        private static System.Collections.Concurrent.
        ConcurrentDictionary<
            System.Type,
            da.dl.dw>
        delegateCache = new System.Collections.Concurrent.
        ConcurrentDictionary<
            System.Type,
            da.dl.dw>();

        /// <summary>
        /// Maps a reflection object to its runtime handle wrapper. For an array it maps to the
        /// array's length instead. Any other target, including null, throws.
        /// </summary>
        public override da.er fll()
        {
            System.Type type =
                target as
                System.Type;
            // The casts to object force reference comparison and bypass the == operators that Type
            // and MethodBase define.
            if ((object)
                type !=
                null
            ) {
                return
                    new da.dl(
                        (object)
                        type.
                        TypeHandle);
            }

            System.Reflection.MethodBase method =
                target as
                System.Reflection.MethodBase;
            if ((object)
                method !=
                null
            ) {
                return
                    new da.dl(
                        (object)
                        method.
                        MethodHandle);
            }

            System.Reflection.FieldInfo field =
                target as
                System.Reflection.FieldInfo;
            if ((object)
                field !=
                null
            ) {
                return
                    new da.dl(
                        (object)
                        field.
                        FieldHandle);
            }

            System.Array array =
                target as
                System.Array;
            if (array !=
                null
            ) {
                // For arrays the result is the element count as a 32-bit operand, not a handle.
                return
                    new da.dq(array.Length);
            }

            throw
                new System.InvalidOperationException();
        }

        /// <summary>
        /// Only a method target yields a function pointer. Every other target throws.
        /// </summary>
        public override nint flg()
        {
            System.Reflection.MethodBase method =
                target as
                System.Reflection.MethodBase;
            if ((object)method ==
                null
            ) {
                throw
                    new System.InvalidOperationException();
            }

            System.RuntimeMethodHandle handle =
                method.
                MethodHandle;
            return handle.GetFunctionPointer();
        }

        public override da.er fmb(System.Type type)
        {
            // A method that is asked for as nint is turned into its function pointer. Any other
            // target, or any other requested type, goes to the general conversion below.
            if (type == typeof(nint))
            {
                System.Reflection.MethodBase method =
                    target as
                    System.Reflection.MethodBase;
                if ((object)
                    method !=
                    null
                ) {
                    System.RuntimeMethodHandle handle =
                        method.MethodHandle;
                    return
                        new da.ew(
                            handle.
                            GetFunctionPointer());
                }
            }

            return
                da.er.
                A3B30E96(
                    target,
                    type);
        }

        public override void fku(object value)
        {
            da.er operand =
                value as
                da.er;
            if (operand !=
                null
            ) {
                // A wrapped operand is unwrapped, so target always holds a raw object and never
                // another operand.
                value = operand.fks();
            }

            target =
                value;
        }

        public override da.er A516953F()
        {
            return
                new da.dl(target);
        }

        public override object fks()
        {
            return
                target;
        }

        internal unsafe delegate void dw(void* pointer);
    }

    /// <summary>
    /// Wrapper that forwards every read and write to the inner operand, so writes through it change
    /// the inner one.
    /// </summary>
    private class dm : da.er
    {
        private da.er inner;

        public override object fmc(
System.Reflection.FieldInfo field)
        {
            return
                inner.fmc(field);
        }

        public override void fku(object value)
        {
            inner.fku(value);
        }

        public override void flk(
        System.Reflection.FieldInfo
        field,

        object value)
        {
            inner.flk(field,

                value);
        }

        public override object fks()
        {
            return
                inner.
                fks();
        }

        public override da.er A516953F()
        {
            // Returns the wrapper itself rather than a duplicate, so the result keeps sharing the
            // inner operand.
            return this;
        }

        public override unsafe void B89FBD98(void* address,

        System.Type type)
        {
            inner.B89FBD98(address,

                type);
        }

        public dm(da.er value)
        {
            inner = value;
        }
    }

    /// <summary>
    /// Operand holding an unsigned 32-bit value. Narrowing reads keep only the low bits.
    /// </summary>
    private sealed class dn : da.eh
    {
        private uint number;

        public override ushort
EB8460BF()
        {
            return (ushort)number;
        }

        public override object fks()
        {
            return
                number;
        }

        public override sbyte fkx()
        {
            // Truncates to the low 8 bits. For example, 0x1FF reads as -1.
            return (sbyte)number;
        }

        public override void fku(
        object value)
        {
            da.er operand =
                value as
                da.er;
            if (operand !=
                null
            ) {
                number =
                    operand.D115032C();
                return;
            }

            // Convert.ToUInt32 throws OverflowException for negative or too-large input.
            number =
                System.Convert.ToUInt32(
                    value);
        }

        public override long fkt()
        {
            return
                number;
        }

        public override da.er A516953F()
        {
            // The duplicate is a signed 32-bit operand. Values above int.MaxValue wrap, so
            // 0xFFFFFFFF becomes -1.
            return
                new da.dq(
                    (int)number);
        }

        public override short
CE8355B7()
        {
            return (short)number;
        }

        public override byte
CD3EC824()
        {
            return (byte)number;
        }

        public override int fkv()
        {
            return (int)number;
        }

        public override ulong
F335E5B9()
        {
            return number;
        }

        public override uint
D115032C()
        {
            return number;
        }

        public dn(uint value)
        {
            number = value;
        }
    }

    private sealed partial class dq : da.eh
    {
        /// <summary>
        /// The signed 32-bit payload. Every narrower or unsigned read below is a plain cast of it.
        /// </summary>
        private int fmf;

        /// <summary>
        /// Signed multiply with overflow detection. Both factors are widened to long, and the
        /// product of two ints always fits in a long, so comparing it with its int truncation is
        /// exact. For example, 65536 * 65536 = 2^32 truncates to 0 and is flagged. The result
        /// carries the low 32 bits plus a nonzero code on overflow, or 0 otherwise.
        /// </summary>
        public static da.er fmg(da.er left,
        da.er right)
        {
            long first = left.fkv();

            long second =
                right.fkv();

            long product =
                first * second;

            return
                new da.EC1C53AD(
                    new da.dq(
                        (int)product),
                    product !=
                    (int)
                    product
                        ? -435691775
                        : 0);
        }

        /// <summary>
        /// Unsigned multiply with overflow detection. The factors are widened to ulong, and
        /// (2^32-1)^2 still fits, so the check against the uint truncation is exact. For example,
        /// 0x10000 * 0x10000 is flagged and leaves 0. The remaining multiply methods follow either
        /// this pattern or the signed one and differ only in the code they attach.
        /// </summary>
        public static da.er fmh(da.er left,
        da.er right)
        {
            ulong first = left.D115032C();

            ulong second =
                right.D115032C();

            ulong product =
                first * second;

            return
                new da.EC1C53AD(
                    new da.dq(
                        (int)product),
                    product !=
                    (uint)
                    product
                        ? -525409003
                        : 0);
        }

        /// <summary>
        /// Ints above 2^24 can lose precision here; for example, 16777217 becomes 16777216f.
        /// </summary>
        public override float flh()
        {
            return fmf;
        }

        public static da.er EE15DF27(da.er left,
        da.er right)
        {
            long first = left.fkv();

            long second =
                right.fkv();

            long product =
                first * second;

            return
                new da.EC1C53AD(
                    new da.dq(
                        (int)product),
                    product !=
                    (int)
                    product
                        ? 1243092757
                        : 0);
        }

        /// <summary>
        /// Signed integer division truncates toward zero. A zero divisor throws
        /// DivideByZeroException, and int.MinValue / -1 throws OverflowException.
        /// </summary>
        public static da.er fmi(da.er
        left, da.er right)
        {
            int dividend =
                    left.fkv();

            int divisor = right.fkv();

            return
                new da.dq(
                    dividend / divisor);
        }

        public override sbyte fkx()
        {
            return
                (sbyte)fmf;
        }

        public static da.er fmj(da.er left,
        da.er right)
        {
            long first = left.fkv();

            long second =
                    right.fkv();

            long product = first * second;

            return
                new da.EC1C53AD(
                    new da.dq(
                        (int)product),
                    product !=
                    (int)
                    product
                        ? 126414256
                        : 0);
        }

        public override char fkw()
        {
            return
                (char)fmf;
        }

        public override void fku(object value)
        {
            da.er operand = value as da.er;

            if (operand !=
                null
            ) {
                // A wrapped operand is read through its 32-bit view, so a wider value is truncated
                // by that operand's own fkv.
                fmf =
                    operand.fkv();
                return;
            }

            // Convert.ToInt32 rounds fractional input to the nearest even integer and throws
            // OverflowException when the value is out of int range.
            fmf =
                System.Convert.ToInt32(
                    value);
        }

        public static da.er CD91F499(da.er
        left, da.er right)
        {
            ulong first = left.D115032C();

            ulong second =
                right.D115032C();

            ulong product = first * second;

            return
                new da.EC1C53AD(
                    new da.dq(
                        (int)product),
                    product !=
                    (uint)
                    product
                    ? 1930923034
                    : 0);
        }

        public override long fkt()
        {
            return fmf;
        }

        public static da.er E1238895(da.er
        left, da.er right)
        {
            ulong first = left.D115032C();

            ulong second =
                    right.
                    D115032C();

            ulong product = first * second;

            return
                new da.EC1C53AD(
                    new da.dq(
                        (int)product),
                    product !=
                    (uint)
                    product
                        ? 1814807700
                        : 0);
        }

        public static da.er fmk(da.er left,
        da.er right)
        {
            ulong first = left.D115032C();

            ulong second =
                right.D115032C();

            ulong product = first * second;

            return
                new da.EC1C53AD(
                    new da.dq(
                        (int)product),
                    product !=
                    (uint)
                    product
                    ? -
                        736176879
                    : 0);
        }

        public static da.er CC25D5B1(da.er
        left, da.er right)
        {
            long first = left.fkv();

            long second =
                        right.fkv();

            long product =
                first * second;

            return
                new da.EC1C53AD(
                    new da.dq(
                        (int)product),
                    product !=
                    (int)
                    product
                    ? -
                        1954451157
                    : 0);
        }

        public static da.er fml(da.er
        left, da.er right)
        {
            long first = left.fkv();

            long second = right.fkv();

            long product = first * second;

            return
                new da.EC1C53AD(
                    new da.dq(
                        (int)product),
                    product !=
                    (int)
                    product
                    ? -46395464
                    : 0);
        }

        public static da.er fmm(da.er left,
        da.er right)
        {
            ulong first = left.D115032C();

            ulong second = right.D115032C();

            ulong product = first * second;

            return
                new da.EC1C53AD(
                    new da.dq(
                        (int)product),
                    product !=
                    (uint)
                    product
                    ? -
                    1491569356
                    : 0);
        }

        public static da.er B42A2B3E(da.er
        left, da.er right)
        {
            ulong first = left.D115032C();

            ulong second =
                right.D115032C();

            ulong product = first * second;

            return
                new da.EC1C53AD(
                    new da.dq(
                        (int)product),
                    product !=
                    (uint)
                    product
                        ? 1427112880
                        : 0);
        }

        public static da.er fmn(da.er left,
        da.er right)
        {
            ulong first = left.D115032C();

            ulong second = right.D115032C();

            ulong product = first * second;

            return
                new da.EC1C53AD(
                    new da.dq(
                        (int)product),
                    product !=
                    (uint)
                    product
                    ? -98685782
                    : 0);
        }

        public override da.er A516953F()
        {
            return
                new da.dq(fmf);
        }

        /// <summary>
        /// Unsigned division on the bit patterns. A zero divisor throws DivideByZeroException. The
        /// quotient is reinterpreted as int, so 0xFFFFFFFF / 1 becomes -1.
        /// </summary>
        public static da.er fmo(da.er
        left, da.er right)
        {
            uint dividend = left.D115032C();

            uint divisor =
                right.D115032C();

            return
                new da.dq(
                    (int)(dividend /
                        divisor));
        }

        public static da.er fmp(da.er
        left, da.er right)
        {
            ulong first = left.D115032C();

            ulong second =
                    right.
                    D115032C();

            ulong product = first * second;

            return
                new da.EC1C53AD(
                    new da.dq(
                        (int)product),
                    product !=
                    (uint)
                    product
                        ? 35902788
                        : 0);
        }

        public override short
CE8355B7()
        {
            return
                (short)fmf;
        }

        public override int fkv()
        {
            return
                fmf;
        }

        public static da.er fmq(da.er
        left, da.er right)
        {
            ulong first =
                    left.D115032C();

            ulong second = right.D115032C();

            ulong product = first * second;

            return
                new da.EC1C53AD(
                    new da.dq(
                        (int)product),
                    product !=
                    (uint)
                    product
                    ? -1222141424
                    : 0);
        }

        /// <summary>
        /// The negative payload is sign-extended, so -1 reads as ulong.MaxValue.
        /// </summary>
        public override ulong
F335E5B9()
        {
            return
                (ulong)fmf;
        }

        public static da.er B1B03B00(
da.er left, da.er right)
        {
            ulong first = left.D115032C();

            ulong second =
                right.D115032C();

            ulong product = first * second;

            return
                new da.EC1C53AD(
                    new da.dq(
                        (int)product),
                    product !=
                    (uint)
                    product
                        ? -58470649
                        : 0);
        }
    }
}
