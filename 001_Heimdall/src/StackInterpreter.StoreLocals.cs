public partial class StackInterpreter
{
    private void CompareInt64B()
    {
        // Operands come off in reverse: the first pop is the right-hand value, the second pop is
        // the left-hand one.
        var right = valueStack.Pop();
        var left = valueStack.Pop().ToInt64();
        var rightValue = right.ToInt64();
        var result = 0;
        // Equal values give 631953961, left below right gives 607708033, and left above right
        // leaves 0.
        if (left == rightValue)
        {
            result = 631953961;
        }
        else if (left < rightValue)
        {
            result = 607708033;
        }
        valueStack.Push(new StackInterpreter.Int32Value(result));
    }

    private void StoreLocalA()
    {
        var index = operands.ReadInt16B();
        var value = valueStack.Pop();
        valueStack.StoreLocal(index, value);
    }

    private void AddNorShiftRightUnsignedThenStoreLocal()
    {
        var top = valueStack.Pop();
        var first = valueStack.Pop().ToInt32();
        var second = top.ToInt32();
        StackInterpreter.StackValue sum = new StackInterpreter.Int32Value(first + second);
        // ~a & ~b is NOR, so this pops a third value and keeps only the bits clear in both it and
        // the sum.
        var notPopped = ~valueStack.Pop().ToInt32();
        var notSum = ~sum.ToInt32();
        StackInterpreter.StackValue masked = new StackInterpreter.Int32Value(notPopped & notSum);
        var shiftOperand = operands.ReadByteD();
        StackInterpreter.StackValue shiftValue = new StackInterpreter.ByteValue(shiftOperand);
        var maskedValue = masked.ToUInt32();
        var shift = shiftValue.ToInt32();
        // Only the low five bits of the shift count are used, so a count of 33 shifts by 1.
        StackInterpreter.StackValue result = new StackInterpreter.Int32Value((int)(maskedValue >> (shift & 31)));
        var index = operands.ReadInt16G();
        valueStack.StoreLocal(index, result);
    }

    private void LoadTokenZeroByteAndFieldReference()
    {
        var token = operands.ReadInt32B();
        valueStack.Push(new StackInterpreter.ObjectValue(ResolveToken(token)));
        // A zero byte is pushed between the two resolved tokens, so this handler leaves three
        // values on the stack.
        byte zero = 0;
        valueStack.Push(new StackInterpreter.ByteValue(zero));
        token = operands.ReadInt32B();
        StackInterpreter.StackValue resolved = new StackInterpreter.ObjectValue(ResolveToken(token));
        valueStack.Push(new StackInterpreter.FieldReference(resolved.ToObject(), this));
    }

    private void StoreLocalB()
    {
        var index = operands.ReadInt16D();
        var value = valueStack.Pop();
        valueStack.StoreLocal(index, value);
    }

    private void StoreLocalC()
    {
        var index = operands.ReadInt16F();
        var value = valueStack.Pop();
        valueStack.StoreLocal(index, value);
    }

    private void NorAddLoadLocalNorThenLoadLocal()
    {
        var top = valueStack.Pop();
        // Both popped operands are combined as NOR before the third pop is added, so three values
        // leave the stack here.
        var notFirst = ~valueStack.Pop().ToInt32();
        var notSecond = ~top.ToInt32();
        StackInterpreter.StackValue masked = new StackInterpreter.Int32Value(notFirst & notSecond);
        var addend = valueStack.Pop().ToInt32();
        valueStack.Push(new StackInterpreter.Int32Value(addend + masked.ToInt32()));
        var index = operands.ReadInt16E();
        var local = valueStack.LoadLocal(index);
        var copy = local.Copy();
        var notPopped = ~valueStack.Pop().ToInt32();
        var notCopy = ~copy.ToInt32();
        valueStack.Push(new StackInterpreter.Int32Value(notPopped & notCopy));
        index = operands.ReadInt16E();
        local = valueStack.LoadLocal(index);
        valueStack.Push(local.Copy());
    }

    private void LoadIntThenFieldReference()
    {
        var constant = operands.ReadInt32B();
        valueStack.Push(new StackInterpreter.Int32Value(constant));
        var token = operands.ReadInt32B();
        StackInterpreter.StackValue resolved = new StackInterpreter.ObjectValue(ResolveToken(token));
        valueStack.Push(new StackInterpreter.FieldReference(resolved.ToObject(), this));
    }

    private void PopLoadLocalNandThenLoadLocal()
    {
        // The top value is popped and dropped before the local is read.
        valueStack.Pop();
        var index = operands.ReadInt16D();
        var local = valueStack.LoadLocal(index);
        var copy = local.Copy();
        var notPopped = ~valueStack.Pop().ToInt32();
        var notCopy = ~copy.ToInt32();
        // ~a | ~b is NAND of the popped value and the local's copy.
        valueStack.Push(new StackInterpreter.Int32Value(notPopped | notCopy));
        index = operands.ReadInt16D();
        local = valueStack.LoadLocal(index);
        valueStack.Push(local.Copy());
    }

    private void StoreToReference()
    {
        var target = valueStack.Pop();
        StackInterpreter.StackValue reference = new StackInterpreter.FieldReference(target.ToObject(), this);
        // The wrapper target is popped first and the value to store is popped after it.
        var value = valueStack.Pop();
        reference.Store(value);
    }

    private void LoadIntLoadLocalThenLoadLocalNor()
    {
        var constant = operands.ReadInt32E();
        valueStack.Push(new StackInterpreter.Int32Value(constant));
        var index = operands.ReadInt16B();
        var local = valueStack.LoadLocal(index);
        valueStack.Push(local.Copy());
        // The fixed index -1 is passed to the local lookup in place of an operand read from the
        // stream.
        index = -1;
        local = valueStack.LoadLocal(index);
        var copy = local.Copy();
        var notPopped = ~valueStack.Pop().ToInt32();
        var notCopy = ~copy.ToInt32();
        valueStack.Push(new StackInterpreter.Int32Value(notPopped & notCopy));
    }
}
