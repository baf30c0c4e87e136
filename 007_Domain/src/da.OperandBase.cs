using System;
using System.Reflection;

public partial class da {

    private abstract partial class er {

        public static unsafe er A3B30E96(
                object e, Type @as) {
            // Enums are handled before the type-code switch because Type.GetTypeCode reports an
            // enum's underlying integral code, which would otherwise produce a plain integer
            // holder.
            if (@as.IsEnum) {
                if (e is not Enum) {
                    // A raw integral value is converted to the enum type so that the holder always
                    // stores a real enum instance.
                    e = Enum.ToObject(@as, e);
                }

                return new dt(e);
            }

            // The Convert calls throw on out-of-range or unconvertible input. A null value yields
            // zero or false. Decimal, DateTime, String and Object codes fall through to the checks
            // below.
            switch (Type.GetTypeCode(@as)) {
                default:
                    break;

                case TypeCode.Boolean:
                    return new ek(Convert.ToBoolean(e));

                case TypeCode.Char:
                    return new ev(Convert.ToChar(e));

                case TypeCode.SByte:
                    return new dh(Convert.ToSByte(e));

                case TypeCode.Byte:
                    return new B4ADE732(Convert.ToByte(e));

                case TypeCode.Int16:
                    return new D7861704(Convert.ToInt16(e));

                case TypeCode.UInt16:
                    return new db(Convert.ToUInt16(e));

                case TypeCode.Int32:
                    return new dq(Convert.ToInt32(e));

                case TypeCode.UInt32:
                    return new dn(Convert.ToUInt32(e));

                case TypeCode.Int64:
                    return new E526B01C(Convert.ToInt64(e));

                case TypeCode.UInt64:
                    return new ey(Convert.ToUInt64(e));

                case TypeCode.Single:
                    return new ep(Convert.ToSingle(e));

                case TypeCode.Double:
                    return new ef(Convert.ToDouble(e));
            }

            // nint and nuint report TypeCode.Object and are value types, so they must be tested
            // before the general IsValueType branch.
            if (@as == typeof(nint)) {
                return new ew((nint)e);
            }

            if (@as == typeof(nuint)) {
                return new F122E61E((nuint)e);
            }

            if (@as.IsValueType) {
                return new ee(@as, e);
            }

            // Pointer types are not value types, so they reach this point. The boxed pointer is
            // unwrapped to its address.
            if (@as.IsPointer) {
                return new ew(new IntPtr(Pointer.Unbox(e)));
            }

            if (@as == typeof(ei)) {
                return new ei((nint)e);
            }

            if (@as == typeof(dx)) {
                return new dx((nint)e);
            }

            if (@as == typeof(ej)) {
                return new ej(e);
            }

            if (@as == typeof(DA8B662B)) {
                return new DA8B662B(e);
            }

            // Any other reference type gets the generic holder.
            return new dl(e);
        }

        public virtual nint flg() {
            throw new InvalidOperationException();
        }

        public virtual long fkt() {
            return Convert.ToInt64(fks());
        }

        public virtual char fkw() {
            return Convert.ToChar(fks());
        }

        /// <summary>
        /// Caches the size of a native pointer, and the first public method of er that takes a
        /// single void* parameter. GetMethods returns methods in no guaranteed order, so exactly
        /// one such method should exist.
        /// </summary>
        static er() {
            MethodInfo[] methods;
            MethodInfo m;
            ParameterInfo[] parameters;

            frt = IntPtr.Size;
            methods = typeof(er).GetMethods()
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

                C72BDBBC = m;
                return;
            }
        }
    }

    /// <summary>
    /// A growable array list. Only the first count slots are live.
    /// </summary>
    private sealed class et<T> {
        private int count;

        private T[] items;

        public T this[int index] {
            get {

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
        /// Inserting at e equal to count appends. Later items shift one slot right to open slot e.
        /// </summary>
        public void ftc(int e, T @as) {
            if (e > items.Length) {
                throw new IndexOutOfRangeException();
            }

            if (items.Length == count) {
                EnsureCapacity(count + 1);
            }

            if (e < count) {
                Array.Copy(
                        items,
                        e,
                        items,
                        e + 1,
                        count - e);
            }

            items[e] = @as;
            count = count + 1;
        }

        public void BF2B6E9B(T e) {
            if (items.Length == count) {
                EnsureCapacity(count + 1);
            }

            items[count] = e;
            count = count + 1;
        }

        public T ftd() {
            if (count == 0) {
                throw new IndexOutOfRangeException();
            }

            return items[count - 1];
        }

        /// <summary>
        /// An index at or beyond count is ignored silently. Later items shift one slot left over
        /// the removed one.
        /// </summary>
        public void fte(int index) {
            if (index >= count) {
                return;
            }

            count = count - 1;

            if (index < count) {
                Array.Copy(
                        items,
                        index + 1,
                        items,
                        index,
                        count - index);
            }
        }

        public int ftf()
            => count;

        /// <summary>
        /// Capacity goes 0 to 4, then doubles: 4, 8, 16. It is capped at 2146435071, but never set
        /// below minimum.
        /// </summary>
        private void EnsureCapacity(int minimum) {
            int by;

            if (items.Length >= minimum) {
                return;
            }

            by = items.Length == 0 ? 4 : 2 * items.Length;
            if (by > 2146435071) {
                by = 2146435071;
            }

            if (by < minimum) {
                by = minimum;
            }

            Array.Resize(ref items, by);
        }

        public void E835CB8C() {
            if (count > 0) {
                Array.Clear(items, 0, count);
                count = 0;
            }
        }

        /// <summary>
        /// The search is limited to the live range, so stale slots past count never match.
        /// </summary>
        public int EE0EEBA3(T e)
            => Array.IndexOf<T>(
                    items,
                    e,
                    0,
                    count);

        /// <summary>
        /// Pops the last item. Its slot is reset to default so that no reference stays held.
        /// </summary>
        public T EFA07AB1() {
            int @as;

            if (count == 0) {
                throw new IndexOutOfRangeException();
            }

            @as = count - 1;

            var item = items[@as];
            count = @as;
            items[@as] = default;
            return item;
        }

        public et() {
            items = new T[0];
        }
    }

    private sealed partial class F122E61E : eh {
        private UIntPtr DA97E413;

        /// <summary>
        /// Values above long.MaxValue wrap to negative.
        /// </summary>
        public override long fkt() {
            return (long)DA97E413.ToUInt64();
        }

        public override ulong F335E5B9() {
            return DA97E413.ToUInt64();
        }

        /// <summary>
        /// The narrowing accessors keep only the low bits. On a 64-bit process UIntPtr.ToUInt32
        /// throws OverflowException when the value exceeds uint.MaxValue.
        /// </summary>
        public override byte CD3EC824() {
            return (byte)DA97E413.ToUInt32();
        }

        public override int fkv() {
            return (int)DA97E413.ToUInt32();
        }

        public override bool CC99F50D() {
            return DA97E413 != UIntPtr.Zero;
        }

        public override short CE8355B7() {
            return (short)DA97E413.ToUInt32();
        }

        public override er A516953F() {
            return new F122E61E(DA97E413);
        }

        public override float flh() {
            return DA97E413.ToUInt64();
        }

        public override ushort EB8460BF() {
            return (ushort)DA97E413.ToUInt32();
        }

        public override object fks() {
            return DA97E413;
        }
    }
}
