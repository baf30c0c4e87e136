using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

public partial class BytecodeEmitter
{
	private sealed partial class PointerReference : BytecodeEmitter.Operand
	{
		public unsafe override void WriteValue(object value)
		{
			var operand = value as BytecodeEmitter.Operand;
			if (operand != null)
			{
				value = operand.Resolve(targetType).GetValue();
			}
			// Value types are marshalled as a whole structure, so the type-code switch below only
			// sees reference types; fDeleteOld is false, so nothing already at the address is
			// freed first.
			var pointer = (IntPtr) this.address;
			if (targetType.IsValueType)
			{
				Marshal.StructureToPtr(value, pointer, false);
				return;
			}
			TypeCode typeCode = Type.GetTypeCode(targetType);
			switch (typeCode)
			{
				case TypeCode.Char:
					*(char*) (void*) pointer = Convert.ToChar(value);
					break;
				case TypeCode.SByte:
					*(sbyte*) (void*) pointer = Convert.ToSByte(value);
					break;
				case TypeCode.Byte:
					*(byte*) (void*) pointer = Convert.ToByte(value);
					break;
				case TypeCode.Int16:
					*(short*) (void*) pointer = Convert.ToInt16(value);
					break;
				case TypeCode.UInt16:
					*(ushort*) (void*) pointer = Convert.ToUInt16(value);
					break;
				case TypeCode.Int32:
					*(int*) (void*) pointer = Convert.ToInt32(value);
					break;
				case TypeCode.UInt32:
					*(int*) (void*) pointer = (int) Convert.ToUInt32(value);
					break;
				case TypeCode.Int64:
					*(long*) (void*) pointer = Convert.ToInt64(value);
					break;
				case TypeCode.UInt64:
					*(long*) (void*) pointer = (long) Convert.ToUInt64(value);
					break;
				case TypeCode.Single:
					*(float*) (void*) pointer = Convert.ToSingle(value);
					break;
				case TypeCode.Double:
					*(double*) (void*) pointer = Convert.ToDouble(value);
					break;
				default:
					throw new ArgumentException();
			}
		}

		public unsafe override object GetValue()
		{
			if (targetType.IsValueType)
			{
				return Marshal.PtrToStructure((IntPtr) this.address, targetType);
			}
			TypeCode typeCode = Type.GetTypeCode(targetType);
			switch (typeCode)
			{
				case TypeCode.Char:
					// A char is read as its 16-bit code unit and converted back, the inverse of
					// the char write in WriteValue.
					return (char) (*(ushort*) (void*) ((IntPtr) this.address));
				case TypeCode.SByte:
					return *(sbyte*) (void*) ((IntPtr) this.address);
				case TypeCode.Byte:
					return *(byte*) (void*) ((IntPtr) this.address);
				case TypeCode.Int16:
					return *(short*) (void*) ((IntPtr) this.address);
				case TypeCode.UInt16:
					return *(ushort*) (void*) ((IntPtr) this.address);
				case TypeCode.Int32:
					return *(int*) (void*) ((IntPtr) this.address);
				case TypeCode.UInt32:
					return *(uint*) (void*) ((IntPtr) this.address);
				case TypeCode.Int64:
					return *(long*) (void*) ((IntPtr) this.address);
				case TypeCode.UInt64:
					// Reads the eight bytes as signed and reinterprets them, so a stored -1 comes
					// back as 18446744073709551615.
					return (ulong) (*(long*) (void*) ((IntPtr) this.address));
				case TypeCode.Single:
					return *(float*) (void*) ((IntPtr) this.address);
				case TypeCode.Double:
					return *(double*) (void*) ((IntPtr) this.address);
				default:
					throw new ArgumentException();
			}
		}

		internal unsafe delegate void PointerCopier(void* p0, void* p1);
	}

	private sealed class ValueWriter : BytecodeEmitter.ReaderBase
	{
		public override void Apply(object value)
		{
			int count = Convert.ToInt32(value);
			// A negative count pops that many operands from the end, so -2 removes the last two; a
			// count larger than the stack hits Pop on an empty list.
			if (count < 0)
			{
				while (count != 0)
				{
					this.items.Pop();
					count++;
				}
				return;
			}
			// A non-negative count becomes the threshold and inserts that many null slots at the
			// front, so Run and Trim act on those leading slots.
			this.threshold = count;
			for (int i = 0; i < this.threshold; i++)
			{
				this.items.InsertAt(0, null);
			}
		}

		[SpecialName]
		public void Insert(int index, BytecodeEmitter.Operand value)
		{
			// Negative indexes count from the end, so -1 with five items maps to index 4.
			if (index < 0)
			{
				index += this.items.Count();
			}
			BytecodeEmitter.Operand slot = this.items.Get(index);
			// An empty slot takes the operand itself; an occupied one has the value written
			// through it, so existing references stay in place.
			if (slot == null)
			{
				this.items.Set(index, value);
			}
			else
			{
				slot.WriteValue(value);
			}
		}

		[SpecialName]
		public BytecodeEmitter.Operand Fetch(int index)
		{
			if (index < 0)
			{
				index += this.items.Count();
			}
			return this.items.Get(index);
		}

		public int Count()
		{
			return this.items.Count();
		}

		public void Push(BytecodeEmitter.Operand operand)
		{
			this.items.Add(operand);
		}

		public BytecodeEmitter.Operand TakeNext()
		{
			return this.items.Pop();
		}

		public void Run()
		{
			// Only the first threshold slots are released, and empty slots are skipped.
			for (int i = 0; i < this.threshold; i++)
			{
				BytecodeEmitter.Operand slot = this.items.Get(i);
				if (slot != null)
				{
					slot.ReleaseHandle();
				}
			}
		}

		public void Trim()
		{
			// Drops everything pushed above the threshold, leaving exactly the padded slots when
			// the stack is larger.
			while (this.items.Count() > this.threshold)
			{
				this.items.Pop();
			}
		}

		public BytecodeEmitter.Operand Peek()
		{
			return this.items.PeekLast();
		}

		public override object GetInstance()
		{
			return this;
		}

		private int threshold;

		private BytecodeEmitter.ChunkList<BytecodeEmitter.Operand> items = new BytecodeEmitter.ChunkList<BytecodeEmitter.Operand>();
	}

	private sealed partial class PinnedHandle : BytecodeEmitter.ObjectValue
	{
		private unsafe void* GetPinnedAddress()
		{
			return this.handle.AddrOfPinnedObject().ToPointer();
		}

		public override BytecodeEmitter.Operand Clone()
		{
			return new BytecodeEmitter.PinnedHandle(this.GetValue(), this.handle);
		}

		public unsafe override BytecodeEmitter.Operand Resolve(Type type)
		{
			if (type == typeof(IntPtr))
			{
				return new BytecodeEmitter.BinaryOps((IntPtr) this.GetPinnedAddress());
			}
			if (type == typeof(UIntPtr))
			{
				return new BytecodeEmitter.UIntPtrAccessor((UIntPtr) this.GetPinnedAddress());
			}
			// Any pointer type is served the same pinned address as IntPtr.
			if (type.IsPointer)
			{
				return new BytecodeEmitter.BinaryOps((IntPtr) this.GetPinnedAddress());
			}
			return base.Resolve(type);
		}

		private GCHandle handle;
	}
}
