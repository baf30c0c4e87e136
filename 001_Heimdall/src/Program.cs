using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.InteropServices;

public partial class OD95A718
{
  private sealed partial class NABDC5AE : A6981694
  {
    public static G80B888A OEBD5B9F(G80B888A left, G80B888A right)
    {
      long leftValue = left.I801858B();
      long rightValue = right.I801858B();
      P3B96F0A result = new P3B96F0A();
      result.L320DC2B(leftValue, rightValue);
      long low = (long)result.F783C919;
      // The 128-bit product fits in a long only when the high word is the sign extension of the
      // low word: all ones for a negative low word, zero otherwise. For example, 2^62 * 4 gives
      // low 0 and high 1, so the flag is raised.
      bool overflow = (long)result.K29C0616 != (low < 0 ? -1L : 0L);
      // The returned value always carries the truncated low 64 bits; the second argument is
      // nonzero only on overflow, and each operation passes its own distinct code.
      return new N40FADB4(new NABDC5AE(low), overflow ? -1371895029 : 0);
    }

    public static G80B888A CFB0CB05(G80B888A left, G80B888A right)
    {
      ulong leftValue = left.K9BF9914();
      ulong rightValue = right.K9BF9914();
      // Both operands are read as unsigned, so a negative long such as -1 is treated as 2^64-1; a
      // zero divisor throws DivideByZeroException.
      return new NABDC5AE((long)(leftValue % rightValue));
    }

    public static G80B888A GB00ED19(G80B888A left, G80B888A right)
    {
      long leftValue = left.I801858B();
      long rightValue = right.I801858B();
      // A zero divisor throws DivideByZeroException, and long.MinValue / -1 throws
      // OverflowException instead of wrapping.
      return new NABDC5AE(leftValue / rightValue);
    }

    public static G80B888A EBA96697(G80B888A left, G80B888A right)
    {
      ulong leftValue = left.K9BF9914();
      ulong rightValue = right.K9BF9914();
      P3B96F0A result = new P3B96F0A();
      result.CDA9B38F(leftValue, rightValue);
      // For unsigned products any nonzero high word means the result exceeded 64 bits; the low
      // word is still returned, reinterpreted as a signed long.
      return new N40FADB4(new NABDC5AE((long)result.F783C919), result.K29C0616 != 0ul ? 1201998096 : 0);
    }

    public static G80B888A JA156ABF(G80B888A left, G80B888A right)
    {
      long leftValue = left.I801858B();
      long rightValue = right.I801858B();
      // The remainder takes the sign of the left operand, for example -7 % 3 is -1; a zero divisor
      // throws.
      return new NABDC5AE(leftValue % rightValue);
    }

    public override G80B888A GE01E5A5()
    {
      return new NABDC5AE(I7121780);
    }

    public override ulong K9BF9914()
    {
      return (ulong)I7121780;
    }

    public override double L69A9CA0()
    {
      // Magnitudes above 2^53 may round to the nearest representable double.
      return I7121780;
    }

    public static G80B888A CBBF8020(G80B888A left, G80B888A right)
    {
      ulong leftValue = left.K9BF9914();
      ulong rightValue = right.K9BF9914();
      P3B96F0A result = new P3B96F0A();
      result.CDA9B38F(leftValue, rightValue);
      return new N40FADB4(new NABDC5AE((long)result.F783C919), result.K29C0616 != 0ul ? 1932133891 : 0);
    }

    public override bool I48D7B27()
    {
      return I7121780 != 0L;
    }

    public static G80B888A OA29E802(G80B888A left, G80B888A right)
    {
      ulong leftValue = left.K9BF9914();
      ulong rightValue = right.K9BF9914();
      P3B96F0A result = new P3B96F0A();
      result.CDA9B38F(leftValue, rightValue);
      return new N40FADB4(new NABDC5AE((long)result.F783C919), result.K29C0616 != 0ul ? 12022352 : 0);
    }

    public static G80B888A HE08D489(G80B888A left, G80B888A right)
    {
      ulong leftValue = left.K9BF9914();
      ulong rightValue = right.K9BF9914();
      P3B96F0A result = new P3B96F0A();
      result.CDA9B38F(leftValue, rightValue);
      return new N40FADB4(new NABDC5AE((long)result.F783C919), result.K29C0616 != 0ul ? 1026785555 : 0);
    }

    public static G80B888A N4A0A03E(G80B888A left, G80B888A right)
    {
      ulong leftValue = left.K9BF9914();
      ulong rightValue = right.K9BF9914();
      P3B96F0A result = new P3B96F0A();
      result.CDA9B38F(leftValue, rightValue);
      return new N40FADB4(new NABDC5AE((long)result.F783C919), result.K29C0616 != 0ul ? -1968759763 : 0);
    }

    public static G80B888A F28C8211(G80B888A left, G80B888A right)
    {
      long leftValue = left.I801858B();
      long rightValue = right.I801858B();
      P3B96F0A result = new P3B96F0A();
      result.L320DC2B(leftValue, rightValue);
      long low = (long)result.F783C919;
      bool overflow = (long)result.K29C0616 != (low < 0 ? -1L : 0L);
      return new N40FADB4(new NABDC5AE(low), overflow ? 184727813 : 0);
    }

    public override int P93319A6()
    {
      // Narrowing keeps only the low 32 bits, so 2^32 + 5 becomes 5 with no check.
      return (int)I7121780;
    }

    public static G80B888A CDA52D9F(G80B888A left, G80B888A right)
    {
      long leftValue = left.I801858B();
      long rightValue = right.I801858B();
      P3B96F0A result = new P3B96F0A();
      result.L320DC2B(leftValue, rightValue);
      long low = (long)result.F783C919;
      bool overflow = (long)result.K29C0616 != (low < 0 ? -1L : 0L);
      return new N40FADB4(new NABDC5AE(low), overflow ? -535543155 : 0);
    }

    public static G80B888A P89B1029(G80B888A left, G80B888A right)
    {
      ulong leftValue = left.K9BF9914();
      ulong rightValue = right.K9BF9914();
      P3B96F0A result = new P3B96F0A();
      result.CDA9B38F(leftValue, rightValue);
      return new N40FADB4(new NABDC5AE((long)result.F783C919), result.K29C0616 != 0ul ? 632710549 : 0);
    }

    public override float L1138023()
    {
      return I7121780;
    }

    public static G80B888A BA14E78F(G80B888A left, G80B888A right)
    {
      long leftValue = left.I801858B();
      long rightValue = right.I801858B();
      P3B96F0A result = new P3B96F0A();
      result.L320DC2B(leftValue, rightValue);
      long low = (long)result.F783C919;
      bool overflow = (long)result.K29C0616 != (low < 0 ? -1L : 0L);
      return new N40FADB4(new NABDC5AE(low), overflow ? -2138105068 : 0);
    }

    public override sbyte CAA89493()
    {
      // Keeps only the low 8 bits, so 200 becomes -56.
      return (sbyte)I7121780;
    }

    public NABDC5AE(long value)
    {
      I7121780 = value;
    }
  }

  private class FB9AB30A : G80B888A
  {
    private F5A0CA22 reference;
    public override unsafe void J036A20A(void* address, Type type)
    {
      reference.FEA2CE1F(address);
    }

    public override unsafe void JC2B63A2(object target)
    {
      ((G80B888A)target).J036A20A(reference.K231C21E(), null);
    }

    public override unsafe G80B888A GE01E5A5()
    {
      return new KA81F290((IntPtr)reference.K231C21E());
    }

    public override object F49EC70F()
    {
      throw new InvalidOperationException();
    }
  }

  private class KA81F290 : G80B888A
  {
    private F5A0CA22 reference;
    private static ConcurrentDictionary<Type, AddressReader> readers = new ConcurrentDictionary<Type, AddressReader>();
    public override void JC2B63A2(object value)
    {
      G80B888A source = value as G80B888A;
      if (source != null)
      {
        // A wrapped interpreter value is first converted to the referenced storage type, so the
        // write goes through with the right layout.
        value = source.CD3BE315(reference.JC3C0631()).F49EC70F();
      }
      reference.E4055113(value);
    }

    public override object F49EC70F()
    {
      return reference.LB019405();
    }

    public override void D7AD32AF(FieldInfo field, object value)
    {
      reference.E73ACCAA(field, value);
    }

    public override object EB006890(FieldInfo field)
    {
      return reference.J9BAF217(field);
    }

    public override unsafe void J036A20A(void* address, Type type)
    {
      reference.FEA2CE1F(address);
    }

    public override G80B888A GE01E5A5()
    {
      return this;
    }

    public unsafe KA81F290(IntPtr address)
    {
      reference = new F5A0CA22(address.ToPointer());
    }

    private unsafe delegate nint AddressReader(void* address);
  }

  private sealed class MC169C94 : H592959A
  {
    private B2A7AA0B<nint> allocations;
    public void I5099B30(nint memory)
    {
      allocations.H192FAB0(memory);
    }

    public void JEA359B3()
    {
      // Drains every tracked block; each one is freed once, as it leaves the collection.
      while (allocations.LE2CD123() != 0)
      {
        Marshal.FreeHGlobal(allocations.K7B4D71F());
      }
    }

    public override unsafe void A505E30F(object size)
    {
      // Every block is recorded as soon as it is allocated, so the drain loop above can release it
      // even if the caller never keeps the pointer.
      IntPtr memory = Marshal.AllocHGlobal((nint)size);
      allocations.H192FAB0(memory);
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

    public override object BF03F43B()
    {
      return allocations.HE8B8AA9();
    }
  }

  private sealed class B5A2A71B : H592959A
  {
    private object value;
    public B5A2A71B()
    {
    }

    public override void A505E30F(object newValue)
    {
      value = newValue;
    }

    public override object BF03F43B()
    {
      return value;
    }
  }

  private sealed partial class F887CD8F : P4AE3F9C
  {
    private GCHandle handle;
    public override G80B888A GE01E5A5()
    {
      // The copy shares the same handle, so releasing either copy unpins the object for both.
      return new F887CD8F(F49EC70F(), handle);
    }

    public override void L9170DAC()
    {
      // Guarding on IsAllocated makes a repeated release harmless.
      if (handle.IsAllocated)
      {
        handle.Free();
      }
    }

    public override unsafe G80B888A CD3BE315(Type type)
    {
      if (type == typeof(IntPtr))
      {
        return new A8077C84((IntPtr)GetPinnedAddress());
      }
      if (type == typeof(UIntPtr))
      {
        return new D6AE7397((UIntPtr)GetPinnedAddress());
      }
      // Both IntPtr and any pointer type receive the address of the pinned object rather than the
      // object itself.
      if (type.IsPointer)
      {
        return new A8077C84((IntPtr)GetPinnedAddress());
      }
      return base.CD3BE315(type);
    }

    private unsafe void* GetPinnedAddress()
    {
      return handle.AddrOfPinnedObject().ToPointer();
    }

    public override void JC2B63A2(object value)
    {
      base.JC2B63A2(value);
      // The old pin is released before the new value is pinned, so only one handle is ever held; a
      // null value leaves the object unpinned.
      if (handle.IsAllocated)
      {
        handle.Free();
      }
      object target = F49EC70F();
      if (target != null)
      {
        handle = GCHandle.Alloc(target, GCHandleType.Pinned);
      }
    }

    public F887CD8F(object value) : base(value)
    {
    }
  }

  private sealed partial class L9329680
  {
    private int MEA6EF2A;
    private byte[] MF9D60AB;
  }
}
