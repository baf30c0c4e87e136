using System;

public partial class OpcodeInterpreter
{
    private void ExecuteLoadFieldElementByteIndex()
    {
        ValueHolder first = _frame.Pop();
        ValueHolder second = _frame.Pop();
        // The value popped first goes into the field holder unwrapped, while the second goes in as it was
        // popped.
        ValueHolder fieldHolder = new InstanceFieldHolder(first.GetValue(), second);
        ValueHolder fieldValue = fieldHolder.Dereference();
        byte operand = _reader.ReadByte2();
        ValueHolder operandValue = new ByteHolder(operand);
        ValueHolder result = new ArrayElementHolder(fieldValue.GetValue(), operandValue.ToInt32());
        _frame.Push(result.Dereference());
    }

    private void ExecuteLoadLocalDereferenceConvert()
    {
        short localIndex = _reader.ReadShort7();
        ValueHolder local = _frame.GetLocal(localIndex);
        // The local is copied once on load and again before pushing, so the pushed value shares no
        // instance with the slot.
        ValueHolder localCopy = local.Copy();
        ValueHolder value = localCopy.Dereference();
        int typeToken = _reader.ReadInt7();
        ValueHolder typeValue = new ObjectHolder(ResolveToken(typeToken));
        _frame.Push(value.ConvertTo((Type)typeValue.GetValue()));
    }

    private void ExecuteShiftLeftInt32PushOne()
    {
        ValueHolder shiftValue = _frame.Pop();
        int value = _frame.Pop().ToInt32();
        int shift = shiftValue.ToInt32();
        // The value popped second is shifted by the value popped first, so the shift amount must
        // be on top of the stack.
        _frame.Push(new Int32Holder(value << shift));
        // A constant 1 is pushed after the shifted result, so each call leaves two values on the
        // stack.
        _frame.Push(new ByteHolder(1));
    }

    private void ExecuteDereferenceConvertPushByteInt32()
    {
        ValueHolder value = _frame.Pop();
        ValueHolder valueCopy = value.Dereference();
        int typeToken = _reader.ReadInt1();
        ValueHolder typeValue = new ObjectHolder(ResolveToken(typeToken));
        // The operands are read in the order type token, byte, int, and the pushes follow that
        // same order.
        _frame.Push(valueCopy.ConvertTo((Type)typeValue.GetValue()));
        byte flag = _reader.ReadByte5();
        _frame.Push(new ByteHolder(flag));
        int number = _reader.ReadInt1();
        _frame.Push(new Int32Holder(number));
    }

    private void ExecuteStoreSlotFourLoadLocalElement()
    {
        short slot = 4;
        ValueHolder value = _frame.Pop();
        // Slot 4 is written before the operand is read, so the popped value is visible if the
        // operand names slot 4.
        _frame.SetLocal(slot, value);
        short localIndex = _reader.ReadShort4();
        ValueHolder local = _frame.GetLocal(localIndex);
        ValueHolder localCopy = local.Copy();
        byte operand = _reader.ReadByte8();
        ValueHolder operandValue = new ByteHolder(operand);
        ValueHolder result = new ArrayElementHolder(localCopy.GetValue(), operandValue.ToInt32());
        _frame.Push(result.Dereference());
    }

    private void ExecuteStoreLastLocalPushInt32LoadTwoLocals()
    {
        short slot = -1;
        ValueHolder value = _frame.Pop();
        // Slot -1 receives the popped value; whether a negative slot is valid depends on how the
        // store call treats it.
        _frame.SetLocal(slot, value);
        int number = _reader.ReadInt4();
        _frame.Push(new Int32Holder(number));
        short firstIndex = _reader.ReadShort8();
        ValueHolder firstLocal = _frame.GetLocal(firstIndex);
        _frame.Push(firstLocal.Copy());
        short secondIndex = _reader.ReadShort8();
        ValueHolder secondLocal = _frame.GetLocal(secondIndex);
        _frame.Push(secondLocal.Copy());
    }

    private void ExecuteLoadTwoLocals()
    {
        short firstIndex = _reader.ReadShort6();
        ValueHolder firstLocal = _frame.GetLocal(firstIndex);
        _frame.Push(firstLocal.Copy());
        short secondIndex = _reader.ReadShort6();
        ValueHolder secondLocal = _frame.GetLocal(secondIndex);
        _frame.Push(secondLocal.Copy());
    }
}
