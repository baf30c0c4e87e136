/*
 * Defines several operand kinds for the interpreter: a slot inside an array, 8-bit and 32-bit
 * numeric values, an arbitrary object reference, and a wrapper that passes every call to another
 * operand. Each kind overrides the base operand's read members (the AsX views and AsObject), its
 * write member Assign, and Copy, so callers can read and write values without knowing the concrete
 * kind. Assign accepts either another operand, read through the matching view, or a plain boxed
 * value run through System.Convert. Copy decides sharing: the array-element and forwarding kinds
 * return themselves, so writes reach the same storage, while the numeric and reference kinds build
 * new operands, and all numeric copies are Int32Operand. Int32Operand also holds static division
 * helpers and multiply helpers that widen to 64 bits and report overflow alongside the truncated
 * 32-bit result.
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;

public partial class CodeInterpreter
{
    private sealed partial class ArrayElementOperand : CodeInterpreter.Operand
    {
        /// <summary>
        /// Writes into the array slot this operand stands for. The incoming value is first brought
        /// to the array's element type, because Array.SetValue only widens boxed primitives and
        /// will not narrow them. For example, a boxed int could not be stored into a byte[]
        /// directly.
        /// </summary>
        public override void Assign(object value)
        {
            System.Type elementType = targetArray.GetType().GetElementType();

            // An operand argument is converted through its own ConvertTo to the element type and
            // then unboxed to a plain object, so the switch below sees an ordinary value.
            CodeInterpreter.Operand operand = value as CodeInterpreter.Operand;
            if (operand != null)
            {
                value = operand.ConvertTo(elementType).AsObject();
            }

            // Only char and the eight integer type codes are coerced here. System.Convert throws
            // OverflowException when the value is out of range, for example 300 into a byte[].
            // Other element types, such as floating point or reference types, pass through
            // unchanged.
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

            // The index is not checked until this call, so an out-of-range index fails here rather
            // than in the constructor.
            targetArray.SetValue(value, elementIndex);
        }

        /// <summary>
        /// Returns the same instance, not a snapshot, so every copy still refers to the same array
        /// slot and a write through one copy is seen through the others.
        /// </summary>
        public override CodeInterpreter.Operand Copy()
        {
            return
                this;
        }

        /// <summary>
        /// The cast throws InvalidCastException when the object is not an array. The index is
        /// stored without any bounds check.
        /// </summary>
        public ArrayElementOperand(object array, int index)
        {
            targetArray =
                (
                    System.
                    Array)array;

            elementIndex = index;
        }

        internal unsafe delegate void eu(void* p0,

            System.Array p1,
            int index);
    }

    private sealed class SByteOperand : CodeInterpreter.PrimitiveOperand
    {
        /// <summary>
        /// The value is stored as a signed byte, so the unsigned views below reinterpret its bits
        /// rather than clamp it.
        /// </summary>
        private sbyte number;

        public SByteOperand(sbyte number)
        {
            this.number = number;
        }

        public override sbyte AsSByte()
        {
            return number;
        }

        public override int AsInt32()
        {
            return number;
        }

        public override long AsInt64()
        {
            return number;
        }

        public override short
AsInt16()
        {
            return number;
        }

        public override ushort
AsUInt16()
        {
            // Sign-extends and then reinterprets, so -1 becomes 65535; AsUInt32 and AsUInt64
            // likewise give the all-ones value of their width.
            return (ushort)number;
        }

        public override uint
AsUInt32()
        {
            return (uint)number;
        }

        public override ulong
AsUInt64()
        {
            return (ulong)number;
        }

        /// <summary>
        /// An operand source is read through its AsSByte view. Any other value goes through
        /// Convert.ToSByte, which throws OverflowException outside -128..127, for example 200.
        /// </summary>
        public override void Assign(
object
value)
        {
            CodeInterpreter.Operand operand =
                value as CodeInterpreter.Operand;
            if (operand != null)
            {
                number =
                    operand.AsSByte();
                return;
            }

            number = System.Convert.ToSByte(value);
        }

        public override byte
AsByte()
        {
            // Reinterprets the bits, so -1 becomes 255.
            return (byte)number;
        }

        public override CodeInterpreter.Operand Copy()
        {
            // A copy is widened to an Int32Operand, and sign extension keeps the numeric value, so
            // -5 stays -5. The copy no longer behaves as an 8-bit slot on later assignment.
            return
                new CodeInterpreter.Int32Operand(number);
        }

        public override object AsObject()
        {
            return number;
        }
    }

    private partial class ReferenceOperand : CodeInterpreter.Operand
    {
        /// <summary>
        /// The referenced object. Copy passes this reference on, so copies point to the same object
        /// rather than to a clone of it.
        /// </summary>
        private object target;

        /// <summary>
        /// Static map from a Type to a delegate of type dw, which takes a single void pointer.
        /// Being static and concurrent, it is one map shared by all instances across threads.
        /// </summary>
        private static System.Collections.Concurrent.
        ConcurrentDictionary<
            System.Type,
            CodeInterpreter.ReferenceOperand.dw>
        delegateCache = new System.Collections.Concurrent.
        ConcurrentDictionary<
            System.Type,
            CodeInterpreter.ReferenceOperand.dw>();

        /// <summary>
        /// Picks a result from the runtime kind of the target. A Type yields its TypeHandle, a
        /// MethodBase its MethodHandle, and a FieldInfo its FieldHandle, each boxed in a new
        /// ReferenceOperand. An array yields its Length as an Int32Operand. Anything else,
        /// including a null target, throws InvalidOperationException.
        /// </summary>
        public override CodeInterpreter.Operand fll()
        {
            System.Type type =
                target as
                System.Type;
            if ((object)
                type !=
                null
            ) {
                return
                    new CodeInterpreter.ReferenceOperand(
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
                    new CodeInterpreter.ReferenceOperand(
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
                    new CodeInterpreter.ReferenceOperand(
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
                return
                    new CodeInterpreter.Int32Operand(array.Length);
            }

            throw
                new System.InvalidOperationException();
        }

        /// <summary>
        /// Valid only for a method target. It returns the native entry address from
        /// RuntimeMethodHandle.GetFunctionPointer; any other target throws
        /// InvalidOperationException.
        /// </summary>
        public override nint AsNativeInt()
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

        /// <summary>
        /// A request for nint on a method target produces a NativeIntOperand holding the method's
        /// function pointer. Every other case, including nint on a non-method target, is handed to
        /// Operand.FromObject with the target and the requested type.
        /// </summary>
        public override CodeInterpreter.Operand ConvertTo(System.Type type)
        {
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
                        new CodeInterpreter.NativeIntOperand(
                            handle.
                            GetFunctionPointer());
                }
            }

            return
                CodeInterpreter.Operand.
                FromObject(
                    target,
                    type);
        }

        /// <summary>
        /// Replaces the reference itself. An operand argument is unwrapped through AsObject first,
        /// so the field holds the underlying object and never a nested operand.
        /// </summary>
        public override void Assign(object value)
        {
            CodeInterpreter.Operand operand =
                value as
                CodeInterpreter.Operand;
            if (operand !=
                null
            ) {
                value = operand.AsObject();
            }

            target =
                value;
        }

        public override CodeInterpreter.Operand Copy()
        {
            return
                new CodeInterpreter.ReferenceOperand(target);
        }

        public override object AsObject()
        {
            return
                target;
        }

        internal unsafe delegate void dw(void* pointer);
    }

    /// <summary>
    /// Wraps another operand and passes each overridden member straight to it, so reads and writes
    /// act on the wrapped operand's storage.
    /// </summary>
    private class ForwardingOperand : CodeInterpreter.Operand
    {
        private CodeInterpreter.Operand inner;

        public override object GetFieldValue(
System.Reflection.FieldInfo field)
        {
            return
                inner.GetFieldValue(field);
        }

        public override void Assign(object value)
        {
            inner.Assign(value);
        }

        public override void SetFieldValue(
        System.Reflection.FieldInfo
        field,

        object value)
        {
            inner.SetFieldValue(field,

                value);
        }

        public override object AsObject()
        {
            return
                inner.
                AsObject();
        }

        /// <summary>
        /// Returns itself, so copies keep pointing at the same wrapped operand and an Assign
        /// through any copy updates it.
        /// </summary>
        public override CodeInterpreter.Operand Copy()
        {
            return this;
        }

        /// <summary>
        /// Passes the address and type unchanged to the wrapped operand's B89FBD98.
        /// </summary>
        public override unsafe void B89FBD98(void* address,

        System.Type type)
        {
            inner.B89FBD98(address,

                type);
        }

        /// <summary>
        /// The wrapped operand is stored as given; a null argument is not rejected here and fails
        /// on the first forwarded call.
        /// </summary>
        public ForwardingOperand(CodeInterpreter.Operand value)
        {
            inner = value;
        }
    }

    private sealed class UInt32Operand : CodeInterpreter.PrimitiveOperand
    {
        private uint number;

        public override ushort
AsUInt16()
        {
            // Keeps the low 16 bits, so 70000 becomes 4464. AsSByte, AsInt16 and AsByte truncate
            // in the same way to their widths.
            return (ushort)number;
        }

        public override object AsObject()
        {
            return
                number;
        }

        public override sbyte AsSByte()
        {
            return (sbyte)number;
        }

        /// <summary>
        /// An operand source is read through its AsUInt32 view. Any other value goes through
        /// Convert.ToUInt32, which throws OverflowException for negative input such as -1.
        /// </summary>
        public override void Assign(
        object value)
        {
            CodeInterpreter.Operand operand =
                value as
                CodeInterpreter.Operand;
            if (operand !=
                null
            ) {
                number =
                    operand.AsUInt32();
                return;
            }

            number =
                System.Convert.ToUInt32(
                    value);
        }

        /// <summary>
        /// Zero-extends, so 4294967295 stays 4294967295 rather than becoming -1; AsUInt64 does the
        /// same.
        /// </summary>
        public override long AsInt64()
        {
            return
                number;
        }

        /// <summary>
        /// The copy becomes an Int32Operand holding the same bits, so 4294967295 is read back as -1
        /// through the copy's signed views.
        /// </summary>
        public override CodeInterpreter.Operand Copy()
        {
            return
                new CodeInterpreter.Int32Operand(
                    (int)number);
        }

        public override short
AsInt16()
        {
            return (short)number;
        }

        public override byte
AsByte()
        {
            return (byte)number;
        }

        /// <summary>
        /// Reinterprets the bits, so values above 2147483647 come out negative, for example
        /// 3000000000 becomes -1294967296.
        /// </summary>
        public override int AsInt32()
        {
            return (int)number;
        }

        public override ulong
AsUInt64()
        {
            return number;
        }

        public override uint
AsUInt32()
        {
            return number;
        }

        public UInt32Operand(uint value)
        {
            number = value;
        }
    }

    private sealed partial class Int32Operand : CodeInterpreter.PrimitiveOperand
    {
        private int number;

        /// <summary>
        /// Multiplies the signed 32-bit views of both operands in 64 bits, where the result is
        /// always exact. The product overflows exactly when it differs from its own int truncation:
        /// 50000 × 50000 = 2500000000 truncates to -1794967296, so the nonzero value is passed. The
        /// truncated int is returned wrapped in a CheckedResultOperand together with either 0 or
        /// this method's fixed nonzero value. The other MultiplySignedChecked methods follow the
        /// same steps and differ only in that value.
        /// </summary>
        public static CodeInterpreter.Operand MultiplySignedCheckedA(CodeInterpreter.Operand left,
        CodeInterpreter.Operand right)
        {
            long first = left.AsInt32();

            long second =
                right.AsInt32();

            long product =
                first * second;

            return
                new CodeInterpreter.CheckedResultOperand(
                    new CodeInterpreter.Int32Operand(
                        (int)product),
                    product !=
                    (int)
                    product
                        ? -435691775
                        : 0);
        }

        /// <summary>
        /// Unsigned form of the checked multiply. Both 32-bit unsigned views are widened to ulong,
        /// where even 4294967295 squared fits exactly. The product overflows when it exceeds
        /// 4294967295: 70000 × 70000 = 4900000000 truncates to 605032704, so the nonzero value is
        /// passed. The other MultiplyUnsignedChecked methods match this one and differ only in that
        /// value.
        /// </summary>
        public static CodeInterpreter.Operand MultiplyUnsignedCheckedA(CodeInterpreter.Operand left,
        CodeInterpreter.Operand right)
        {
            ulong first = left.AsUInt32();

            ulong second =
                right.AsUInt32();

            ulong product =
                first * second;

            return
                new CodeInterpreter.CheckedResultOperand(
                    new CodeInterpreter.Int32Operand(
                        (int)product),
                    product !=
                    (uint)
                    product
                        ? -525409003
                        : 0);
        }

        /// <summary>
        /// Converts to float, which holds integers exactly only up to 2^24; 16777217 becomes
        /// 16777216.
        /// </summary>
        public override float AsSingle()
        {
            return number;
        }

        public static CodeInterpreter.Operand MultiplySignedCheckedB(CodeInterpreter.Operand left,
        CodeInterpreter.Operand right)
        {
            long first = left.AsInt32();

            long second =
                right.AsInt32();

            long product =
                first * second;

            return
                new CodeInterpreter.CheckedResultOperand(
                    new CodeInterpreter.Int32Operand(
                        (int)product),
                    product !=
                    (int)
                    product
                        ? 1243092757
                        : 0);
        }

        /// <summary>
        /// Uses C# int division, which truncates toward zero (-7 / 2 gives -3) and throws
        /// DivideByZeroException when the divisor is 0.
        /// </summary>
        public static CodeInterpreter.Operand Divide(CodeInterpreter.Operand
        left, CodeInterpreter.Operand right)
        {
            int dividend =
                    left.AsInt32();

            int divisor = right.AsInt32();

            return
                new CodeInterpreter.Int32Operand(
                    dividend / divisor);
        }

        public override sbyte AsSByte()
        {
            return
                (sbyte)number;
        }

        public static CodeInterpreter.Operand MultiplySignedCheckedC(CodeInterpreter.Operand left,
        CodeInterpreter.Operand right)
        {
            long first = left.AsInt32();

            long second =
                    right.AsInt32();

            long product = first * second;

            return
                new CodeInterpreter.CheckedResultOperand(
                    new CodeInterpreter.Int32Operand(
                        (int)product),
                    product !=
                    (int)
                    product
                        ? 126414256
                        : 0);
        }

        public override char AsChar()
        {
            return
                (char)number;
        }

        public override void Assign(object value)
        {
            CodeInterpreter.Operand operand = value as CodeInterpreter.Operand;

            if (operand !=
                null
            ) {
                // A wrapped operand is read through its 32-bit view, so a wider value is truncated
                // by that operand's own AsInt32.
                number =
                    operand.AsInt32();
                // Returning here keeps the Convert path below from running on an operand object.
                return;
            }

            // Convert.ToInt32 rounds a boxed floating value to the nearest integer, with ties
            // going to the even integer, and throws OverflowException outside the int range.
            number =
                System.Convert.ToInt32(
                    value);
        }

        public static CodeInterpreter.Operand MultiplyUnsignedCheckedB(CodeInterpreter.Operand
        left, CodeInterpreter.Operand right)
        {
            ulong first = left.AsUInt32();

            ulong second =
                right.AsUInt32();

            ulong product = first * second;

            return
                new CodeInterpreter.CheckedResultOperand(
                    new CodeInterpreter.Int32Operand(
                        (int)product),
                    product !=
                    (uint)
                    product
                    ? 1930923034
                    : 0);
        }

        /// <summary>
        /// Sign-extends, so negative values keep their value as a long.
        /// </summary>
        public override long AsInt64()
        {
            return number;
        }

        public static CodeInterpreter.Operand MultiplyUnsignedCheckedC(CodeInterpreter.Operand
        left, CodeInterpreter.Operand right)
        {
            ulong first = left.AsUInt32();

            ulong second =
                    right.
                    AsUInt32();

            ulong product = first * second;

            return
                new CodeInterpreter.CheckedResultOperand(
                    new CodeInterpreter.Int32Operand(
                        (int)product),
                    product !=
                    (uint)
                    product
                        ? 1814807700
                        : 0);
        }

        public static CodeInterpreter.Operand MultiplyUnsignedCheckedD(CodeInterpreter.Operand left,
        CodeInterpreter.Operand right)
        {
            ulong first = left.AsUInt32();

            ulong second =
                right.AsUInt32();

            ulong product = first * second;

            return
                new CodeInterpreter.CheckedResultOperand(
                    new CodeInterpreter.Int32Operand(
                        (int)product),
                    product !=
                    (uint)
                    product
                    ? -
                        736176879
                    : 0);
        }

        public static CodeInterpreter.Operand MultiplySignedCheckedD(CodeInterpreter.Operand
        left, CodeInterpreter.Operand right)
        {
            long first = left.AsInt32();

            long second =
                        right.AsInt32();

            long product =
                first * second;

            return
                new CodeInterpreter.CheckedResultOperand(
                    new CodeInterpreter.Int32Operand(
                        (int)product),
                    product !=
                    (int)
                    product
                    ? -
                        1954451157
                    : 0);
        }

        public static CodeInterpreter.Operand MultiplySignedCheckedE(CodeInterpreter.Operand
        left, CodeInterpreter.Operand right)
        {
            long first = left.AsInt32();

            long second = right.AsInt32();

            long product = first * second;

            return
                new CodeInterpreter.CheckedResultOperand(
                    new CodeInterpreter.Int32Operand(
                        (int)product),
                    product !=
                    (int)
                    product
                    ? -46395464
                    : 0);
        }

        public static CodeInterpreter.Operand MultiplyUnsignedCheckedE(CodeInterpreter.Operand left,
        CodeInterpreter.Operand right)
        {
            ulong first = left.AsUInt32();

            ulong second = right.AsUInt32();

            ulong product = first * second;

            return
                new CodeInterpreter.CheckedResultOperand(
                    new CodeInterpreter.Int32Operand(
                        (int)product),
                    product !=
                    (uint)
                    product
                    ? -
                    1491569356
                    : 0);
        }

        public static CodeInterpreter.Operand MultiplyUnsignedCheckedF(CodeInterpreter.Operand
        left, CodeInterpreter.Operand right)
        {
            ulong first = left.AsUInt32();

            ulong second =
                right.AsUInt32();

            ulong product = first * second;

            return
                new CodeInterpreter.CheckedResultOperand(
                    new CodeInterpreter.Int32Operand(
                        (int)product),
                    product !=
                    (uint)
                    product
                        ? 1427112880
                        : 0);
        }

        public static CodeInterpreter.Operand MultiplyUnsignedCheckedG(CodeInterpreter.Operand left,
        CodeInterpreter.Operand right)
        {
            ulong first = left.AsUInt32();

            ulong second = right.AsUInt32();

            ulong product = first * second;

            return
                new CodeInterpreter.CheckedResultOperand(
                    new CodeInterpreter.Int32Operand(
                        (int)product),
                    product !=
                    (uint)
                    product
                    ? -98685782
                    : 0);
        }

        /// <summary>
        /// Returns a fresh Int32Operand with the current value, so later writes to the copy or the
        /// original do not affect each other.
        /// </summary>
        public override CodeInterpreter.Operand Copy()
        {
            return
                new CodeInterpreter.Int32Operand(number);
        }

        /// <summary>
        /// Divides the unsigned views of both operands, so -2 is read as 4294967294 and -2 divided
        /// by 2 gives 2147483647. The quotient is stored back as int bits, and a zero divisor
        /// throws DivideByZeroException.
        /// </summary>
        public static CodeInterpreter.Operand DivideUnsigned(CodeInterpreter.Operand
        left, CodeInterpreter.Operand right)
        {
            uint dividend = left.AsUInt32();

            uint divisor =
                right.AsUInt32();

            return
                new CodeInterpreter.Int32Operand(
                    (int)(dividend /
                        divisor));
        }

        public static CodeInterpreter.Operand MultiplyUnsignedCheckedH(CodeInterpreter.Operand
        left, CodeInterpreter.Operand right)
        {
            ulong first = left.AsUInt32();

            ulong second =
                    right.
                    AsUInt32();

            ulong product = first * second;

            return
                new CodeInterpreter.CheckedResultOperand(
                    new CodeInterpreter.Int32Operand(
                        (int)product),
                    product !=
                    (uint)
                    product
                        ? 35902788
                        : 0);
        }

        /// <summary>
        /// Keeps the low 16 bits, so 70000 becomes 4464.
        /// </summary>
        public override short
AsInt16()
        {
            return
                (short)number;
        }

        public override int AsInt32()
        {
            return
                number;
        }

        public static CodeInterpreter.Operand MultiplyUnsignedCheckedI(CodeInterpreter.Operand
        left, CodeInterpreter.Operand right)
        {
            ulong first =
                    left.AsUInt32();

            ulong second = right.AsUInt32();

            ulong product = first * second;

            return
                new CodeInterpreter.CheckedResultOperand(
                    new CodeInterpreter.Int32Operand(
                        (int)product),
                    product !=
                    (uint)
                    product
                    ? -1222141424
                    : 0);
        }

        /// <summary>
        /// Sign-extends before reinterpreting, so -1 becomes 18446744073709551615, not 4294967295.
        /// </summary>
        public override ulong
AsUInt64()
        {
            return
                (ulong)number;
        }

        /// <summary>
        /// Same unsigned overflow test as the other unsigned checked multiplies. Only the nonzero
        /// value passed on overflow differs.
        /// </summary>
        public static CodeInterpreter.Operand MultiplyUnsignedCheckedJ(
CodeInterpreter.Operand left, CodeInterpreter.Operand right)
        {
            ulong first = left.AsUInt32();

            ulong second =
                right.AsUInt32();

            ulong product = first * second;

            return
                new CodeInterpreter.CheckedResultOperand(
                    new CodeInterpreter.Int32Operand(
                        (int)product),
                    product !=
                    (uint)
                    product
                        ? -58470649
                        : 0);
        }
    }
}
