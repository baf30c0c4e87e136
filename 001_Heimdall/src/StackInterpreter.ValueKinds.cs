using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.InteropServices;

public partial class StackInterpreter
{
  private sealed partial class Int64Value : IntegerValue
  {
    public static StackValue MultiplySignedA(StackValue left, StackValue right)
    {
      long leftValue = left.ToInt64();
      long rightValue = right.ToInt64();
      WideProduct result = new WideProduct();
      result.MultiplySigned(leftValue, rightValue);
      long low = (long)result.Low;
      // The 128-bit product fits in a long only when the high word is the sign extension of the
      // low word: all ones for a negative low word, zero otherwise. For example, 2^62 * 4 gives
      // low 0 and high 1, so the flag is raised.
      bool overflow = (long)result.High != (low < 0 ? -1L : 0L);
      // The returned value always carries the truncated low 64 bits; the second argument is
      // nonzero only on overflow, and each operation passes its own distinct code.
      return new OverflowResult(new Int64Value(low), overflow ? -1371895029 : 0);
    }

    public static StackValue RemainderUnsigned(StackValue left, StackValue right)
    {
      ulong leftValue = left.ToUInt64();
      ulong rightValue = right.ToUInt64();
      // Both operands are read as unsigned, so a negative long such as -1 is treated as 2^64-1; a
      // zero divisor throws DivideByZeroException.
      return new Int64Value((long)(leftValue % rightValue));
    }

    public static StackValue Divide(StackValue left, StackValue right)
    {
      long leftValue = left.ToInt64();
      long rightValue = right.ToInt64();
      // A zero divisor throws DivideByZeroException, and long.MinValue / -1 throws
      // OverflowException instead of wrapping.
      return new Int64Value(leftValue / rightValue);
    }

    public static StackValue MultiplyUnsignedA(StackValue left, StackValue right)
    {
      ulong leftValue = left.ToUInt64();
      ulong rightValue = right.ToUInt64();
      WideProduct result = new WideProduct();
      result.MultiplyUnsigned(leftValue, rightValue);
      // For unsigned products any nonzero high word means the result exceeded 64 bits; the low
      // word is still returned, reinterpreted as a signed long.
      return new OverflowResult(new Int64Value((long)result.Low), result.High != 0ul ? 1201998096 : 0);
    }

    public static StackValue Remainder(StackValue left, StackValue right)
    {
      long leftValue = left.ToInt64();
      long rightValue = right.ToInt64();
      // The remainder takes the sign of the left operand, for example -7 % 3 is -1; a zero divisor
      // throws.
      return new Int64Value(leftValue % rightValue);
    }

    public override StackValue Copy()
    {
      return new Int64Value(longValue);
    }

    public override ulong ToUInt64()
    {
      return (ulong)longValue;
    }

    public override double ToDouble()
    {
      // Magnitudes above 2^53 may round to the nearest representable double.
      return longValue;
    }

    public static StackValue MultiplyUnsignedB(StackValue left, StackValue right)
    {
      ulong leftValue = left.ToUInt64();
      ulong rightValue = right.ToUInt64();
      WideProduct result = new WideProduct();
      result.MultiplyUnsigned(leftValue, rightValue);
      return new OverflowResult(new Int64Value((long)result.Low), result.High != 0ul ? 1932133891 : 0);
    }

    public override bool ToBoolean()
    {
      return longValue != 0L;
    }

    public static StackValue MultiplyUnsignedC(StackValue left, StackValue right)
    {
      ulong leftValue = left.ToUInt64();
      ulong rightValue = right.ToUInt64();
      WideProduct result = new WideProduct();
      result.MultiplyUnsigned(leftValue, rightValue);
      return new OverflowResult(new Int64Value((long)result.Low), result.High != 0ul ? 12022352 : 0);
    }

    public static StackValue MultiplyUnsignedD(StackValue left, StackValue right)
    {
      ulong leftValue = left.ToUInt64();
      ulong rightValue = right.ToUInt64();
      WideProduct result = new WideProduct();
      result.MultiplyUnsigned(leftValue, rightValue);
      return new OverflowResult(new Int64Value((long)result.Low), result.High != 0ul ? 1026785555 : 0);
    }

    public static StackValue MultiplyUnsignedE(StackValue left, StackValue right)
    {
      ulong leftValue = left.ToUInt64();
      ulong rightValue = right.ToUInt64();
      WideProduct result = new WideProduct();
      result.MultiplyUnsigned(leftValue, rightValue);
      return new OverflowResult(new Int64Value((long)result.Low), result.High != 0ul ? -1968759763 : 0);
    }

    public static StackValue MultiplySignedB(StackValue left, StackValue right)
    {
      long leftValue = left.ToInt64();
      long rightValue = right.ToInt64();
      WideProduct result = new WideProduct();
      result.MultiplySigned(leftValue, rightValue);
      long low = (long)result.Low;
      bool overflow = (long)result.High != (low < 0 ? -1L : 0L);
      return new OverflowResult(new Int64Value(low), overflow ? 184727813 : 0);
    }

    public override int ToInt32()
    {
      // Narrowing keeps only the low 32 bits, so 2^32 + 5 becomes 5 with no check.
      return (int)longValue;
    }

    public static StackValue MultiplySignedC(StackValue left, StackValue right)
    {
      long leftValue = left.ToInt64();
      long rightValue = right.ToInt64();
      WideProduct result = new WideProduct();
      result.MultiplySigned(leftValue, rightValue);
      long low = (long)result.Low;
      bool overflow = (long)result.High != (low < 0 ? -1L : 0L);
      return new OverflowResult(new Int64Value(low), overflow ? -535543155 : 0);
    }

    public static StackValue MultiplyUnsignedF(StackValue left, StackValue right)
    {
      ulong leftValue = left.ToUInt64();
      ulong rightValue = right.ToUInt64();
      WideProduct result = new WideProduct();
      result.MultiplyUnsigned(leftValue, rightValue);
      return new OverflowResult(new Int64Value((long)result.Low), result.High != 0ul ? 632710549 : 0);
    }

    public override float ToSingle()
    {
      return longValue;
    }

    public static StackValue MultiplySignedD(StackValue left, StackValue right)
    {
      long leftValue = left.ToInt64();
      long rightValue = right.ToInt64();
      WideProduct result = new WideProduct();
      result.MultiplySigned(leftValue, rightValue);
      long low = (long)result.Low;
      bool overflow = (long)result.High != (low < 0 ? -1L : 0L);
      return new OverflowResult(new Int64Value(low), overflow ? -2138105068 : 0);
    }

    public override sbyte ToSByte()
    {
      // Keeps only the low 8 bits, so 200 becomes -56.
      return (sbyte)longValue;
    }

    public Int64Value(long value)
    {
      longValue = value;
    }
  }

  private class MemoryBlockValue : StackValue
  {
    private MemoryReference reference;
    public override unsafe void WriteTo(void* address, Type type)
    {
      reference.CopyTo(address);
    }

    public override unsafe void Store(object target)
    {
      ((StackValue)target).WriteTo(reference.GetAddress(), null);
    }

    public override unsafe StackValue Copy()
    {
      return new MemoryValue((IntPtr)reference.GetAddress());
    }

    public override object ToObject()
    {
      throw new InvalidOperationException();
    }
  }

  private class MemoryValue : StackValue
  {
    private MemoryReference reference;
    private static ConcurrentDictionary<Type, AddressReader> readers = new ConcurrentDictionary<Type, AddressReader>();
    public override void Store(object value)
    {
      StackValue source = value as StackValue;
      if (source != null)
      {
        // A wrapped interpreter value is first converted to the referenced storage type, so the
        // write goes through with the right layout.
        value = source.ConvertTo(reference.GetStorageType()).ToObject();
      }
      reference.Write(value);
    }

    public override object ToObject()
    {
      return reference.Read();
    }

    public override void SetFieldValue(FieldInfo field, object value)
    {
      reference.WriteField(field, value);
    }

    public override object GetFieldValue(FieldInfo field)
    {
      return reference.ReadField(field);
    }

    public override unsafe void WriteTo(void* address, Type type)
    {
      reference.CopyTo(address);
    }

    public override StackValue Copy()
    {
      return this;
    }

    public unsafe MemoryValue(IntPtr address)
    {
      reference = new MemoryReference(address.ToPointer());
    }

    private unsafe delegate nint AddressReader(void* address);
  }

  private sealed class AllocationTracker : ValueHolder
  {
    private LifoList<nint> allocations;
    public void Track(nint memory)
    {
      allocations.Push(memory);
    }

    public void FreeAll()
    {
      // Drains every tracked block; each one is freed once, as it leaves the collection.
      while (allocations.Count() != 0)
      {
        Marshal.FreeHGlobal(allocations.Pop());
      }
    }

    public override unsafe void Put(object size)
    {
      // Every block is recorded as soon as it is allocated, so the drain loop above can release it
      // even if the caller never keeps the pointer.
      IntPtr memory = Marshal.AllocHGlobal((nint)size);
      allocations.Push(memory);
      byte* bytes = (byte*)memory.ToPointer();
      // The size must fit in an int; a larger size makes ToInt32 throw after the block has already
      // been allocated and recorded.
      int length = ((IntPtr)size).ToInt32();
      int offset = 0;
      // AllocHGlobal leaves the memory uninitialised, so the whole block is cleared here. Only the
      // final eight bytes are written as one long; all earlier bytes are zeroed one at a time, so
      // a 12-byte block takes four single-byte stores and one eight-byte store.
      while (offset < length)
      {
        if (length - offset == 8)
        {
          *(long*)(bytes + offset) = 0;
          offset += 8;
        }
        else
        {
          bytes[offset] = 0;
          offset++;
        }
      }
    }

    public override object Get()
    {
      return allocations.ToArray();
    }
  }

  private sealed class ObjectHolder : ValueHolder
  {
    private object value;
    public ObjectHolder()
    {
    }

    public override void Put(object newValue)
    {
      value = newValue;
    }

    public override object Get()
    {
      return value;
    }
  }

  private sealed partial class PinnedObjectValue : ObjectValue
  {
    private GCHandle handle;
    public override StackValue Copy()
    {
      // The copy shares the same handle, so releasing either copy unpins the object for both.
      return new PinnedObjectValue(ToObject(), handle);
    }

    public override void Release()
    {
      // Guarding on IsAllocated makes a repeated release harmless.
      if (handle.IsAllocated)
      {
        handle.Free();
      }
    }

    public override unsafe StackValue ConvertTo(Type type)
    {
      if (type == typeof(IntPtr))
      {
        return new IntPtrValue((IntPtr)GetPinnedAddress());
      }
      if (type == typeof(UIntPtr))
      {
        return new UIntPtrValue((UIntPtr)GetPinnedAddress());
      }
      // Both IntPtr and any pointer type receive the address of the pinned object rather than the
      // object itself.
      if (type.IsPointer)
      {
        return new IntPtrValue((IntPtr)GetPinnedAddress());
      }
      return base.ConvertTo(type);
    }

    private unsafe void* GetPinnedAddress()
    {
      return handle.AddrOfPinnedObject().ToPointer();
    }

    public override void Store(object value)
    {
      base.Store(value);
      // The old pin is released before the new value is pinned, so only one handle is ever held; a
      // null value leaves the object unpinned.
      if (handle.IsAllocated)
      {
        handle.Free();
      }
      object target = ToObject();
      if (target != null)
      {
        handle = GCHandle.Alloc(target, GCHandleType.Pinned);
      }
    }

    public PinnedObjectValue(object value) : base(value)
    {
    }
  }

  private sealed partial class L9329680
  {
    private int MEA6EF2A;
    private byte[] MF9D60AB;
  }
}
