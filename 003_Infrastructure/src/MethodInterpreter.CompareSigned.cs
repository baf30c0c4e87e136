using System;

public partial class MethodInterpreter
{
    private void ConvertThenStoreResultAndFlag()
    {
        StackValue targetType = frame.Pop();
        StackValue value = frame.Pop();
        StackValue converted = value.ConvertTo((Type)targetType.ToObject());
        short resultIndex = instructions.ReadShort4();
        frame.SetLocal(resultIndex, converted);
        // The stack holds one more entry, which is discarded here before the success flag is
        // stored.
        frame.Pop();
        byte successFlag = 1;
        StackValue success = new ByteValue(successFlag);
        short successIndex = instructions.ReadShort4();
        frame.SetLocal(successIndex, success);
    }

    private void PushElementAddressAtByteOffset()
    {
        byte operand = instructions.ReadByte1();
        StackValue operandValue = new ByteValue(operand);
        int baseValue = frame.Pop().ToInt32();
        int offset = operandValue.ToInt32();
        // The offset comes from a single unsigned byte operand, so it is always between 0 and 255.
        StackValue sum = new Int32Value(baseValue + offset);
        StackValue target = frame.Pop();
        StackValue reference = new ArrayElementValue(target.ToObject(), sum.ToInt32());
        frame.Push(reference.GetAddress());
    }

    private void CompareSignedNative()
    {
        // The right operand is popped first because it was pushed last; swapping the pops would
        // invert the less-than result.
        StackValue right = frame.Pop();
        StackValue left = frame.Pop();
        long leftValue;
        long rightValue;
        // Signed comparison reads operands at 32-bit width when PointerSize is 4, otherwise at 64-bit
        // width, so the same handler serves both pointer sizes.
        if (StackValue.PointerSize == 4)
        {
            leftValue = left.ToInt32();
            rightValue = right.ToInt32();
        }
        else
        {
            leftValue = left.ToInt64();
            rightValue = right.ToInt64();
        }

        // Flags stay 0 when the left value is greater, so greater, equal and less each yield a
        // distinct encoded value.
        int flags = 0;
        if (leftValue == rightValue)
        {
            flags = 1696321025;
        }
        else if (leftValue < rightValue)
        {
            flags = 925336362;
        }

        frame.Push(new Int32Value(flags));
    }

    private void StoreLocalThenStoreTokenThenLoadLocal()
    {
        short storeIndex = instructions.ReadShort1();
        StackValue value = frame.Pop();
        frame.SetLocal(storeIndex, value);
        int token = instructions.ReadInt9();
        StackValue resolved = new ObjectValue(ResolveToken(token));
        short tokenIndex = instructions.ReadShort1();
        frame.SetLocal(tokenIndex, resolved);
        short loadIndex = instructions.ReadShort1();
        StackValue loaded = frame.GetLocal(loadIndex);
        // A copy of the local is pushed, so later stack changes leave the stored slot untouched.
        frame.Push(loaded.Copy());
    }

    private void AddLocal()
    {
        short index = instructions.ReadShort9();
        StackValue local = frame.GetLocal(index);
        StackValue copy = local.Copy();
        int top = frame.Pop().ToInt32();
        int added = copy.ToInt32();
        frame.Push(new Int32Value(top + added));
    }

    private void NandToReservedThenPushTwoTokens()
    {
        StackValue right = frame.Pop();
        // Inverting both operands and OR-ing them gives ~(left & right) by De Morgan, e.g. 6 and 3
        // give ~2, which is -3.
        int leftInverted = ~frame.Pop().ToInt32();
        int rightInverted = ~right.ToInt32();
        StackValue result = new Int32Value(leftInverted | rightInverted);
        short resultIndex = -2;
        frame.SetLocal(resultIndex, result);
        frame.Pop();
        int firstToken = instructions.ReadInt7();
        frame.Push(new ObjectValue(ResolveToken(firstToken)));
        int secondToken = instructions.ReadInt7();
        frame.Push(new ObjectValue(ResolveToken(secondToken)));
    }

    private void StoreLocalAndPop2()
    {
        short index = instructions.ReadShort10();
        StackValue value = frame.Pop();
        frame.SetLocal(index, value);
        frame.Pop();
    }

    private void CompareUnsigned64()
    {
        StackValue right = frame.Pop();
        // Unsigned comparison: as ulong, a value of -1 counts as the largest possible number, not
        // less than zero.
        ulong leftValue = frame.Pop().ToUInt64();
        ulong rightValue = right.ToUInt64();
        int flags = 0;
        if (leftValue == rightValue)
        {
            flags = -820683893;
        }
        else if (leftValue < rightValue)
        {
            flags = -686759653;
        }

        frame.Push(new Int32Value(flags));
    }

    private void PushInt16Operand()
    {
        short value = instructions.ReadShort2();
        frame.Push(new Int16Value(value));
    }
}
