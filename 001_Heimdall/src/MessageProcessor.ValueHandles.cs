/*
 * Wraps values in typed handles and gives 64-bit handles their arithmetic and conversions. Each
 * wide multiply reads both operands through AsUInt64 or AsInt64 and forms the product in an
 * Accumulator. It returns a ConvertedValue that pairs the low word, as a LongValue, with a
 * constant that is zero when the product fits. The base Handle conversions all go through AsObject
 * and the Convert class. FromObject picks the handle subclass that matches a CLR type.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

public partial class MessageProcessor
{
	private sealed partial class LongValue : NumberBase
	{
		/// <summary>
		/// Multiplies the operands as unsigned 64-bit values. Only the low
		/// word is kept, and a nonzero high word sets a nonzero flag. For example, 2^32 * 2^32
		/// gives low 0 and high 1.
		/// </summary>
		public static Handle MultiplyWideB(Handle left, Handle right)
		{
			ulong leftValue = left.AsUInt64();
			ulong rightValue = right.AsUInt64();
			Accumulator accumulator = new Accumulator();
			accumulator.MultiplyUnsigned(leftValue, rightValue);
			return new ConvertedValue(new LongValue((long)accumulator.Low), (accumulator.High != 0) ? 1277993904 : 0);
		}

		public override bool AsBoolean()
		{
			return rawValue != 0;
		}

		public override ulong AsUInt64()
		{
			// Reinterprets the bits rather than range-checking them, so a rawValue of -1 gives
			// 18446744073709551615.
			return (ulong)rawValue;
		}

		public static Handle MultiplyWide(Handle left, Handle right)
		{
			ulong leftValue = left.AsUInt64();
			ulong rightValue = right.AsUInt64();
			Accumulator accumulator = new Accumulator();
			accumulator.MultiplyUnsigned(leftValue, rightValue);
			// This is MultiplyWideB again with a different nonzero constant, and MultiplyWideC and
			// MultiplyWideD follow the same pattern, so the constant is the only thing that tells
			// their results apart.
			return new ConvertedValue(new LongValue((long)accumulator.Low), (accumulator.High != 0) ? 478355619 : 0);
		}

		public static Handle MultiplyWideC(Handle left, Handle right)
		{
			ulong leftValue = left.AsUInt64();
			ulong rightValue = right.AsUInt64();
			Accumulator accumulator = new Accumulator();
			accumulator.MultiplyUnsigned(leftValue, rightValue);
			return new ConvertedValue(new LongValue((long)accumulator.Low), (accumulator.High != 0) ? 272043672 : 0);
		}

		public static Handle MultiplySignedWide(Handle left, Handle right)
		{
			long leftValue = left.AsInt64();
			long rightValue = right.AsInt64();
			Accumulator accumulator = new Accumulator();
			accumulator.MultiplySigned(leftValue, rightValue);
			// A signed product fits in 64 bits only when the high word equals the sign extension
			// of the low word. For example, 2^32 * 2^32 leaves low 0 and high 1, but the expected
			// high is 0, so the flag is set.
			long expectedHigh = ((long)accumulator.Low < 0) ? -1 : 0;
			return new ConvertedValue(new LongValue((long)accumulator.Low), ((long)accumulator.High != expectedHigh) ? -323086063 : 0);
		}

		public static Handle MultiplyWideD(Handle left, Handle right)
		{
			ulong leftValue = left.AsUInt64();
			ulong rightValue = right.AsUInt64();
			Accumulator accumulator = new Accumulator();
			accumulator.MultiplyUnsigned(leftValue, rightValue);
			return new ConvertedValue(new LongValue((long)accumulator.Low), (accumulator.High != 0) ? 1956483044 : 0);
		}

		public override object AsObject()
		{
			return rawValue;
		}

		public override double AsDouble()
		{
			// The implicit long-to-double conversion rounds above 2^53, so 2^53 + 1 comes back as
			// 2^53.
			return rawValue;
		}

		public override int AsInt32()
		{
			// In an unchecked context the cast keeps only the low 32 bits, so 2^32 + 5 gives 5.
			return (int)rawValue;
		}

		public static Handle DivideUnsigned(Handle left, Handle right)
		{
			ulong leftValue = left.AsUInt64();
			ulong rightValue = right.AsUInt64();
			// Both operands are treated as unsigned, so -2 / 2 gives 9223372036854775807, and a
			// zero divisor throws DivideByZeroException.
			return new LongValue((long)(leftValue / rightValue));
		}
	}

	private abstract partial class Handle
	{
		public static readonly MethodInfo PointerMethod;

		public static readonly int PointerSize;

		public abstract object AsObject();

		public abstract Handle Copy();

		public abstract void Store(object value);

		public virtual int AsInt32()
		{
			// Subclasses that only implement AsObject get every numeric conversion through
			// Convert, with its range checks and rounding.
			return Convert.ToInt32(AsObject());
		}

		public virtual byte AsByte()
		{
			return Convert.ToByte(AsObject());
		}

		public virtual short AsInt16()
		{
			return Convert.ToInt16(AsObject());
		}

		public virtual object ReadField(FieldInfo field)
		{
			object target = AsObject();
			// When a primitive handle is read as a struct field, the primitive is taken as an
			// address. The struct is marshalled from that address before the field is read.
			if (target != null && field.DeclaringType.IsValueType && target.GetType().IsPrimitive)
			{
				target = Marshal.PtrToStructure(AsIntPtr(), field.DeclaringType);
			}
			return field.GetValue(target);
		}

		public unsafe virtual void ReadFromPointer(void* pointer, Type type)
		{
			// Handles that can read native memory override this method, and the base version
			// always throws.
			throw new InvalidOperationException();
		}

		public virtual ulong AsUInt64()
		{
			return Convert.ToUInt64(AsObject());
		}

		public virtual float AsSingle()
		{
			return Convert.ToSingle(AsObject());
		}

		public virtual Handle ReadAddress()
		{
			throw new InvalidOperationException();
		}

		public static unsafe Handle FromObject(object value, Type type)
		{
			// The enum check must come first, because GetTypeCode reports an enum's underlying
			// integer code, and the switch would then unwrap the enum.
			if (type.IsEnum)
			{
				if (!(value is Enum))
				{
					value = Enum.ToObject(type, value);
				}
				return new AccessorValue(value);
			}
			switch (Type.GetTypeCode(type))
			{
			case TypeCode.Boolean:
				return new BoolValue(Convert.ToBoolean(value));
			case TypeCode.Char:
				return new CharValue(Convert.ToChar(value));
			case TypeCode.SByte:
				return new SByteValue(Convert.ToSByte(value));
			case TypeCode.Byte:
				return new ByteValue(Convert.ToByte(value));
			case TypeCode.Int16:
				return new ShortValue(Convert.ToInt16(value));
			case TypeCode.UInt16:
				return new ShortValue2(Convert.ToUInt16(value));
			case TypeCode.Int32:
				return new IntValue(Convert.ToInt32(value));
			case TypeCode.UInt32:
				return new UInt32Value(Convert.ToUInt32(value));
			case TypeCode.Int64:
				return new LongValue(Convert.ToInt64(value));
			case TypeCode.UInt64:
				return new UInt64Holder(Convert.ToUInt64(value));
			case TypeCode.Single:
				return new FloatValue(Convert.ToSingle(value));
			case TypeCode.Double:
				return new DoubleValue(Convert.ToDouble(value));
			}
			// IntPtr and UIntPtr report TypeCode.Object, so they reach these checks instead of the
			// switch.
			if (type == typeof(nint))
			{
				return new IntPtrValue((nint)value);
			}
			if (type == typeof(nuint))
			{
				return new UIntPtrValue((nuint)value);
			}
			// Any other struct falls through to here, so it gets AccessorForwarder before the
			// pointer and class checks below.
			if (type.IsValueType)
			{
				return new AccessorForwarder(type, value);
			}
			if (type.IsPointer)
			{
				return new IntPtrValue(new IntPtr(Pointer.Unbox(value)));
			}
			if (type == typeof(NativeAccessor))
			{
				return new NativeAccessor((nint)value);
			}
			if (type == typeof(PointerValue))
			{
				return new PointerValue((nint)value);
			}
			if (type == typeof(EnumValue))
			{
				return new EnumValue(value);
			}
			if (type == typeof(ComplexValue))
			{
				return new ComplexValue(value);
			}
			// Any other reference type, or a type matched by nothing above, is wrapped as a plain
			// object.
			return new ObjectValue(value);
		}
	}
}
