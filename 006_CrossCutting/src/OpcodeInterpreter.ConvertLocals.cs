using System;

public partial class OpcodeInterpreter
{
    private void B09983BA()
    {
        E5349B3B first = _frame.Pop();
        E5349B3B second = _frame.Pop();
        // The value popped first goes into the pair unwrapped, while the second goes in as it was
        // popped.
        E5349B3B pair = new J1BCD621(first.K510751F(), second);
        E5349B3B pairCopy = pair.J2834D8A();
        byte operand = _reader.ReadByte2();
        E5349B3B operandValue = new H49D813E(operand);
        E5349B3B result = new JFA787A8(pairCopy.K510751F(), operandValue.F82BF415());
        _frame.Push(result.J2834D8A());
    }

    private void DE03B481()
    {
        short localIndex = _reader.ReadShort7();
        E5349B3B local = _frame.GetLocal(localIndex);
        // The local is copied once on load and again before pushing, so the pushed value shares no
        // instance with the slot.
        E5349B3B localCopy = local.IC8A9FAE();
        E5349B3B value = localCopy.J2834D8A();
        int typeToken = _reader.ReadInt7();
        E5349B3B typeValue = new C71F71A5(ResolveToken(typeToken));
        _frame.Push(value.BE334D95((Type)typeValue.K510751F()));
    }

    private void K7843607()
    {
        E5349B3B shiftValue = _frame.Pop();
        int value = _frame.Pop().F82BF415();
        int shift = shiftValue.F82BF415();
        // The value popped second is shifted by the value popped first, so the shift amount must
        // be on top of the stack.
        _frame.Push(new OFA1DCBE(value << shift));
        // A constant 1 is pushed after the shifted result, so each call leaves two values on the
        // stack.
        _frame.Push(new H49D813E(1));
    }

    private void MBBAFF9F()
    {
        E5349B3B value = _frame.Pop();
        E5349B3B valueCopy = value.J2834D8A();
        int typeToken = _reader.ReadInt1();
        E5349B3B typeValue = new C71F71A5(ResolveToken(typeToken));
        // The operands are read in the order type token, byte, int, and the pushes follow that
        // same order.
        _frame.Push(valueCopy.BE334D95((Type)typeValue.K510751F()));
        byte flag = _reader.ReadByte5();
        _frame.Push(new H49D813E(flag));
        int number = _reader.ReadInt1();
        _frame.Push(new OFA1DCBE(number));
    }

    private void DAAD6487()
    {
        short slot = 4;
        E5349B3B value = _frame.Pop();
        // Slot 4 is written before the operand is read, so the popped value is visible if the
        // operand names slot 4.
        _frame.SetLocal(slot, value);
        short localIndex = _reader.ReadShort4();
        E5349B3B local = _frame.GetLocal(localIndex);
        E5349B3B localCopy = local.IC8A9FAE();
        byte operand = _reader.ReadByte8();
        E5349B3B operandValue = new H49D813E(operand);
        E5349B3B result = new JFA787A8(localCopy.K510751F(), operandValue.F82BF415());
        _frame.Push(result.J2834D8A());
    }

    private void P8AE0B87()
    {
        short slot = -1;
        E5349B3B value = _frame.Pop();
        // Slot -1 receives the popped value; whether a negative slot is valid depends on how the
        // store call treats it.
        _frame.SetLocal(slot, value);
        int number = _reader.ReadInt4();
        _frame.Push(new OFA1DCBE(number));
        short firstIndex = _reader.ReadShort8();
        E5349B3B firstLocal = _frame.GetLocal(firstIndex);
        _frame.Push(firstLocal.IC8A9FAE());
        short secondIndex = _reader.ReadShort8();
        E5349B3B secondLocal = _frame.GetLocal(secondIndex);
        _frame.Push(secondLocal.IC8A9FAE());
    }

    private void FAAD0BAB()
    {
        short firstIndex = _reader.ReadShort6();
        E5349B3B firstLocal = _frame.GetLocal(firstIndex);
        _frame.Push(firstLocal.IC8A9FAE());
        short secondIndex = _reader.ReadShort6();
        E5349B3B secondLocal = _frame.GetLocal(secondIndex);
        _frame.Push(secondLocal.IC8A9FAE());
    }
}
