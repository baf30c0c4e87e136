/*
 * Turns a boxed value and its runtime type into a typed Operand for the interpreter. It also holds
 * a small array-backed list and the operand for native unsigned integers. FromObject tests the
 * type in a fixed order: enums, then primitive TypeCodes, then nint/nuint, other structs,
 * pointers, four exact types, and finally a generic reference wrapper. Base conversion methods
 * route through AsObject and Convert unless a subclass overrides them. The static constructor
 * fills PointerSize and voidPointerMethod once.
 */
using System;
using System.Reflection;

public partial class CodeInterpreter {

    private abstract partial class Operand {

        public static unsafe Operand FromObject(
                object value, Type type) {
            // Enums must be caught first, because GetTypeCode on an enum returns its underlying
            // integral code and would otherwise yield a plain integer operand. Enum.ToObject turns
            // a raw boxed integer, such as 2, into the boxed enum member.
            if (type.IsEnum) {
                if (value is not Enum) {
                    value = Enum.ToObject(type, value);
                }

                return new EnumOperand(value);
            }

            // Convert checks range, so a boxed int 300 for TypeCode.Byte throws OverflowException,
            // and a null value becomes 0 or false. Decimal, DateTime, String and Object fall
            // through to the tests below.
            switch (Type.GetTypeCode(type)) {
                default:
                    break;

                case TypeCode.Boolean:
                    return new BooleanOperand(Convert.ToBoolean(value));

                case TypeCode.Char:
                    return new CharOperand(Convert.ToChar(value));

                case TypeCode.SByte:
                    return new SByteOperand(Convert.ToSByte(value));

                case TypeCode.Byte:
                    return new ByteOperand(Convert.ToByte(value));

                case TypeCode.Int16:
                    return new Int16Operand(Convert.ToInt16(value));

                case TypeCode.UInt16:
                    return new UInt16Operand(Convert.ToUInt16(value));

                case TypeCode.Int32:
                    return new Int32Operand(Convert.ToInt32(value));

                case TypeCode.UInt32:
                    return new UInt32Operand(Convert.ToUInt32(value));

                case TypeCode.Int64:
                    return new Int64Operand(Convert.ToInt64(value));

                case TypeCode.UInt64:
                    return new UInt64Operand(Convert.ToUInt64(value));

                case TypeCode.Single:
                    return new SingleOperand(Convert.ToSingle(value));

                case TypeCode.Double:
                    return new DoubleOperand(Convert.ToDouble(value));
            }

            // nint and nuint report TypeCode.Object, so they reach here. They must be tested
            // before IsValueType would wrap them generically. The cast needs the box to hold
            // exactly that type.
            if (type == typeof(nint)) {
                return new NativeIntOperand((nint)value);
            }

            if (type == typeof(nuint)) {
                return new NativeUIntOperand((nuint)value);
            }

            // Remaining structs, including decimal and DateTime, keep their type alongside the
            // boxed value.
            if (type.IsValueType) {
                return new ValueTypeOperand(type, value);
            }

            // Reflection boxes pointers as System.Reflection.Pointer. Unbox yields the raw
            // address, so the pointee type is not kept in the operand.
            if (type.IsPointer) {
                return new NativeIntOperand(new IntPtr(Pointer.Unbox(value)));
            }

            // These comparisons match exact types only; derived types fall through to
            // ReferenceOperand.
            if (type == typeof(ei)) {
                return new ei((nint)value);
            }

            if (type == typeof(dx)) {
                return new dx((nint)value);
            }

            if (type == typeof(ej)) {
                return new ej(value);
            }

            if (type == typeof(DA8B662B)) {
                return new DA8B662B(value);
            }

            return new ReferenceOperand(value);
        }

        /// <summary>
        /// The base version throws, so only subclasses that override it support this call.
        /// </summary>
        public virtual nint AsNativeInt() {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// A subclass that supplies only AsObject gets this for free. Convert throws if the object
        /// is not convertible.
        /// </summary>
        public virtual long AsInt64() {
            return Convert.ToInt64(AsObject());
        }

        public virtual char AsChar() {
            return Convert.ToChar(AsObject());
        }

        /// <summary>
        /// Caches the size of a native pointer, and the first public method of Operand that takes a
        /// single void* parameter. GetMethods returns methods in no guaranteed order, so exactly
        /// one such method should exist.
        /// </summary>
        static Operand() {
            MethodInfo[] methods;
            MethodInfo m;
            ParameterInfo[] parameters;

            // This is 8 in a 64-bit process and 4 in a 32-bit one.
            PointerSize = IntPtr.Size;
            // With no binding flags, this returns public instance and static methods, inherited
            // ones included.
            methods = typeof(Operand).GetMethods()
                ;
            for (var i = 0; i < methods.Length; i++) {
                m = methods[i];
                parameters = m.GetParameters();
                if (parameters.Length != 1) {
                    continue;
                }

                if (parameters[0].ParameterType != typeof(void*)) {
                    continue;
                }

                // If no method matches, voidPointerMethod stays unassigned.
                voidPointerMethod = m;
                return;
            }
        }
    }

    /// <summary>
    /// count tracks the live items. Slots from count up to items.Length are spare capacity.
    /// </summary>
    private sealed class GrowableList<T> {
        private int count;

        private T[] items;

        public T this[int index] {
            get {

                // The index is checked against count rather than array length, so spare slots can
                // be neither read nor written.
                if (index < 0 || index >= count) {
                    throw new IndexOutOfRangeException();
                }

                return items[index];
            }
            set {
                if (index < 0 || index >= count) {
                    throw new IndexOutOfRangeException();
                }

                items[index] = value;
            }
        }

        /// <summary>
        /// Inserting at index equal to count appends. Later items shift one slot right to open slot index.
        /// </summary>
        public void Insert(int index, T item) {
            if (index > items.Length) {
                throw new IndexOutOfRangeException();
            }

            if (items.Length == count) {
                EnsureCapacity(count + 1);
            }

            // Array.Copy handles the overlapping range. For example, with count 3 and an insert at
            // 1, two items move from slot 1 to slot 2.
            if (index < count) {
                Array.Copy(
                        items,
                        index,
                        items,
                        index + 1,
                        count - index);
            }

            items[index] = item;
            count = count + 1;
        }

        public void Add(T item) {
            if (items.Length == count) {
                EnsureCapacity(count + 1);
            }

            items[count] = item;
            count = count + 1;
        }

        public T Last() {
            if (count == 0) {
                throw new IndexOutOfRangeException();
            }

            return items[count - 1];
        }

        /// <summary>
        /// An index at or beyond count is a silent no-op rather than an error.
        /// </summary>
        public void RemoveAt(int index) {
            if (index >= count) {
                return;
            }

            count = count - 1;

            // Removing the last item needs no shift. With count 3 and index 1, count becomes 2 and
            // one item moves from slot 2 to slot 1.
            if (index < count) {
                Array.Copy(
                        items,
                        index + 1,
                        items,
                        index,
                        count - index);
            }
        }

        public int Count()
            => count;

        private void EnsureCapacity(int minimum) {
            int capacity;

            if (items.Length >= minimum) {
                return;
            }

            // Capacity grows 0, 4, 8, 16 and so on, is capped at 2146435071, and is raised to
            // minimum if doubling falls short.
            capacity = items.Length == 0 ? 4 : 2 * items.Length;
            if (capacity > 2146435071) {
                capacity = 2146435071;
            }

            if (capacity < minimum) {
                capacity = minimum;
            }

            Array.Resize(ref items, capacity);
        }

        public void Clear() {
            if (count > 0) {
                // Only live slots are cleared, releasing references. Capacity is kept.
                Array.Clear(items, 0, count);
                count = 0;
            }
        }

        /// <summary>
        /// The search covers only the live items and returns -1 when the item is absent.
        /// </summary>
        public int IndexOf(T item)
            => Array.IndexOf<T>(
                    items,
                    item,
                    0,
                    count);

        public T Pop() {
            int last;

            if (count == 0) {
                throw new IndexOutOfRangeException();
            }

            last = count - 1;

            var item = items[last];
            count = last;
            // The vacated slot is reset so the array does not keep the popped item alive.
            items[last] = default;
            return item;
        }

        public GrowableList() {
            items = new T[0];
        }
    }

    private sealed partial class NativeUIntOperand : PrimitiveOperand {
        /// <summary>
        /// The narrower conversions below go through ToUInt32, which throws OverflowException on
        /// 64-bit when the value exceeds uint.MaxValue. Otherwise the cast truncates, so 300 as a
        /// byte gives 44.
        /// </summary>
        private UIntPtr number;

        public override long AsInt64() {
            // In the default unchecked context, values above long.MaxValue wrap, so ulong.MaxValue
            // becomes -1.
            return (long)number.ToUInt64();
        }

        public override ulong AsUInt64() {
            return number.ToUInt64();
        }

        public override byte AsByte() {
            return (byte)number.ToUInt32();
        }

        public override int AsInt32() {
            return (int)number.ToUInt32();
        }

        public override bool AsBoolean() {
            return number != UIntPtr.Zero;
        }

        public override short AsInt16() {
            return (short)number.ToUInt32();
        }

        public override Operand Copy() {
            return new NativeUIntOperand(number);
        }

        public override float AsSingle() {
            // The implicit ulong-to-float conversion rounds large values to the nearest
            // representable float.
            return number.ToUInt64();
        }

        public override ushort AsUInt16() {
            return (ushort)number.ToUInt32();
        }

        /// <summary>
        /// The result is a boxed UIntPtr, so callers see the type nuint.
        /// </summary>
        public override object AsObject() {
            return number;
        }
    }
}
