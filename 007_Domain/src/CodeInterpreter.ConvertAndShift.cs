#pragma warning disable 1591
using System;

public partial class CodeInterpreter {
	private void ConvertToTokenType() {
		int token = reader.ReadInt32H();
		Operand type = new ReferenceOperand(ResolveToken(token));
		Operand value = stack.Pop();
		stack.Push(value.ConvertTo((Type)type.AsObject()));
	}

	private void CompareReferencesB() {
		// The right operand is popped first because it sits on top of the stack.
		Operand right = stack.Pop();
		object leftValue = stack.Pop().AsObject();
		object rightValue = right.AsObject();
		int result = 0;
		// This compares boxed objects by reference, so two equal numbers in separate boxes take
		// neither branch.
		if (leftValue == rightValue) {
			result = -1474701295;
		} else if (leftValue == null) {
			result = 1546826380;
		}
		stack.Push(new Int32Operand(result));
	}

	private void PushByteAndToken() {
		byte index = reader.ReadByteG();
		stack.Push(new ByteOperand(index));
		int token = reader.ReadInt32G();
		stack.Push(new ReferenceOperand(ResolveToken(token)));
	}

	private void ShiftRightUnsignedNorThenNorLocal() {
		Operand shiftOperand = stack.Pop();
		uint value = stack.Pop().AsUInt32();
		int shift = shiftOperand.AsInt32();
		// Masking keeps the shift in 0..31, so a shift of 33 acts as 1. The unsigned value means
		// the right shift fills with zeros, not the sign bit.
		Operand shifted = new Int32Operand((int)(value >> (shift & 31)));
		uint first = ~stack.Pop().AsUInt32();
		uint second = ~shifted.AsUInt32();
		// ~a & ~b equals ~(a | b): with a = 0b1100 and b = 0b1010, only bits clear in both
		// survive.
		stack.Push(new Int32Operand((int)(first & second)));
		short token = reader.ReadInt16G();
		Operand handler = stack.GetLocal(token);
		Operand result = handler.Copy();
		first = ~stack.Pop().AsUInt32();
		second = ~result.AsUInt32();
		stack.Push(new Int32Operand((int)(first & second)));
	}

	private void ConvertByteToTokenType() {
		byte index = reader.ReadByteC();
		Operand local = new ByteOperand(index);
		int token = reader.ReadInt32B();
		Operand type = new ReferenceOperand(ResolveToken(token));
		stack.Push(local.ConvertTo((Type)type.AsObject()));
	}

	private void ShiftLeftByByte() {
		byte index = reader.ReadByteE();
		Operand local = new ByteOperand(index);
		int value = stack.Pop().AsInt32();
		int shift = local.AsInt32();
		stack.Push(new Int32Operand(value << (shift & 31)));
	}

	private void AddNandByteThenLoadLocal() {
		Operand right = stack.Pop();
		uint left = stack.Pop().AsUInt32();
		uint rightValue = right.AsUInt32();
		// Unsigned addition wraps on overflow, so 0xFFFFFFFF + 1 gives 0 before the cast back to
		// int.
		Operand sum = new Int32Operand((int)(left + rightValue));
		byte index = reader.ReadByteH();
		Operand local = new ByteOperand(index);
		uint first = ~sum.AsUInt32();
		uint second = ~local.AsUInt32();
		// ~a | ~b equals ~(a & b), so only bits set in both values end up cleared.
		stack.Push(new Int32Operand((int)(first | second)));
		short token = reader.ReadInt16F();
		Operand handler = stack.GetLocal(token);
		stack.Push(handler.Copy());
	}

	private void PushUInt16B() {
		short value = reader.ReadInt16F();
		stack.Push(new UInt16Operand((ushort)value));
	}

	private void fhu() {
		Operand right = stack.Pop();
		Operand left = stack.Pop();
		stack.Push(NativeIntOperand.EEB42D81(left, right));
	}

	private void AddByteThenAdd() {
		byte index = reader.ReadByteE();
		Operand local = new ByteOperand(index);
		uint top = stack.Pop().AsUInt32();
		uint localValue = local.AsUInt32();
		Operand sum = new Int32Operand((int)(top + localValue));
		uint next = stack.Pop().AsUInt32();
		uint sumValue = sum.AsUInt32();
		stack.Push(new Int32Operand((int)(next + sumValue)));
	}

	private void LoadElementThenConvertLocal() {
		Operand right = stack.Pop();
		Operand left = stack.Pop();
		stack.Push(new ArrayElementOperand(left.AsObject(), right.AsInt32()));
		short token = reader.ReadInt16C();
		Operand handler = stack.GetLocal(token);
		Operand value = handler.Copy();
		int typeToken = reader.ReadInt32F();
		Operand type = new ReferenceOperand(ResolveToken(typeToken));
		stack.Push(value.ConvertTo((Type)type.AsObject()));
	}

	private void NandLoadLocalsRepeatedThenNandNor() {
		Operand second = stack.Pop();
		uint first = ~stack.Pop().AsUInt32();
		uint other = ~second.AsUInt32();
		stack.Push(new Int32Operand((int)(first | other)));
		byte count = reader.ReadByteD();
		// The loop body runs at least once. A count of 0 wraps to 255 on the first decrement, so
		// the handler is called 256 times.
		do {
			short token = reader.ReadInt16C();
			Operand handler = stack.GetLocal(token);
			stack.Push(handler.Copy());
			count--;
		} while (count != 0);
		Operand top = stack.Pop();
		uint left = ~stack.Pop().AsUInt32();
		uint right = ~top.AsUInt32();
		Operand combined = new Int32Operand((int)(left | right));
		left = ~stack.Pop().AsUInt32();
		right = ~combined.AsUInt32();
		stack.Push(new Int32Operand((int)(left & right)));
	}
}
