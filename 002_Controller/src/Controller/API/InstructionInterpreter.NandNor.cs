/*
 * Runs fused interpreter instructions: each handler pops values from the frame stack, reads
 * operands in sequence, and pushes results back. The bitwise handlers build NAND as ~a | ~b and
 * NOR as ~a & ~b, so several logic steps can be chained in one handler. Between steps,
 * intermediate results stay either on the stack or in local StackValue variables.
 */
using System;
namespace Controller.API;

public partial class InstructionInterpreter
{
    private void ExecuteConvertThenPushByteAndInt()
    {
        // The type is popped before the value, so it must be pushed after the value; the cast
        // throws if the popped object is not a Type.
        StackValue typeValue = frame.Pop();
        StackValue value = frame.Pop();
        frame.Push(value.ConvertTo((Type)typeValue.ToObject()));

        byte byteOperand = operands.ReadByteA();
        frame.Push(new ByteValue(byteOperand));

        int intOperand = operands.ReadInt32E();
        frame.Push(new Int32Value(intOperand));
    }

    private void ExecuteStoreThroughReference()
    {
        StackValue address = frame.Pop();
        // The address is popped first, so the value to store sits beneath it on the stack. The
        // popped object is wrapped in a StaticFieldValue bound to this interpreter, and Assign
        // writes through it.
        StackValue target = new StaticFieldValue(address.ToObject(), this);
        StackValue value = frame.Pop();
        target.Assign(value);
    }

    private void ExecuteLocalNandNorThenLoadLocal()
    {
        short index = operands.ReadInt16J();
        StackValue local = frame.GetSlot(index);
        StackValue copy = local.Copy();
        // This is NAND, since ~a | ~b equals ~(a & b); for example, 6 and 3 give ~2, which is -3.
        int left = ~frame.Pop().ToInt32();
        int right = ~copy.ToInt32();
        frame.Push(new Int32Value(left | right));

        // The second step takes the fixed slot -1 instead of an operand and NORs it with the NAND
        // result just pushed.
        local = frame.GetSlot(-1);
        copy = local.Copy();
        left = ~frame.Pop().ToInt32();
        right = ~copy.ToInt32();
        frame.Push(new Int32Value(left & right));

        index = operands.ReadInt16J();
        local = frame.GetSlot(index);
        frame.Push(local.Copy());
    }

    private void ExecuteConstantLocalNor()
    {
        // The constant is pushed and popped again straight away, so the net result is NOR of the
        // constant and the local; for example, 6 and 3 give ~7, which is -8.
        int constant = operands.ReadInt32G();
        frame.Push(new Int32Value(constant));

        short index = operands.ReadInt16J();
        StackValue local = frame.GetSlot(index);
        StackValue copy = local.Copy();
        int left = ~frame.Pop().ToInt32();
        int right = ~copy.ToInt32();
        frame.Push(new Int32Value(left & right));
    }

    private void ExecuteNandNorThenLocalNor()
    {
        // The top two values are NANDed, and that result is NORed with the third value down; this
        // consumes three values and leaves one.
        StackValue top = frame.Pop();
        int left = ~frame.Pop().ToInt32();
        int right = ~top.ToInt32();
        StackValue nand = new Int32Value(left | right);

        right = ~frame.Pop().ToInt32();
        left = ~nand.ToInt32();
        frame.Push(new Int32Value(right & left));

        short index = operands.ReadInt16E();
        StackValue local = frame.GetSlot(index);
        frame.Push(local.Copy());

        // The local pushed just before is popped again at once and NORed with fixed slot -3.
        local = frame.GetSlot(-3);
        StackValue copy = local.Copy();
        left = ~frame.Pop().ToInt32();
        right = ~copy.ToInt32();
        frame.Push(new Int32Value(left & right));
    }

    private void ExecuteLocalNandInt64()
    {
        short index = operands.ReadInt16J();
        StackValue local = frame.GetSlot(index);
        StackValue copy = local.Copy();
        // This is the same NAND on 64-bit values, so the result is wrapped as Int64Value rather than
        // Int32Value.
        long left = ~frame.Pop().ToInt64();
        long right = ~copy.ToInt64();
        frame.Push(new Int64Value(left | right));
    }

    private void ExecuteNorOrThenLocalNorAdd()
    {
        StackValue top = frame.Pop();
        int left = ~frame.Pop().ToInt32();
        int right = ~top.ToInt32();
        StackValue nor = new Int32Value(left & right);

        // The NOR of the top two values is NANDed with the third value down.
        left = ~frame.Pop().ToInt32();
        right = ~nor.ToInt32();
        frame.Push(new Int32Value(left | right));

        short index = operands.ReadInt16F();
        StackValue local = frame.GetSlot(index);
        StackValue copy = local.Copy();
        left = ~frame.Pop().ToInt32();
        right = ~copy.ToInt32();
        StackValue localNor = new Int32Value(left & right);

        // A fourth stack value is popped and added to the local NOR; int addition wraps on
        // overflow unless checked arithmetic is enabled.
        int addend = frame.Pop().ToInt32();
        int norValue = localNor.ToInt32();
        frame.Push(new Int32Value(addend + norValue));
    }

    private void ExecuteStoreLocalPushConstantLoadLocal()
    {
        short index = operands.ReadInt16C();
        StackValue value = frame.Pop();
        // The value goes into the slot before the later load, so if both index operands match, the
        // load returns the value just stored.
        frame.SetSlot(index, value);

        int constant = operands.ReadInt32A();
        frame.Push(new Int32Value(constant));

        index = operands.ReadInt16C();
        StackValue local = frame.GetSlot(index);
        frame.Push(local.Copy());
    }

    private void ExecuteLoadLocalThenLocalNand()
    {
        short index = operands.ReadInt16E();
        StackValue local = frame.GetSlot(index);
        frame.Push(local.Copy());

        index = operands.ReadInt16E();
        local = frame.GetSlot(index);
        StackValue copy = local.Copy();
        // The first local is pushed and popped again at once, so the result is NAND of two locals,
        // and the stack grows by one value.
        int left = ~frame.Pop().ToInt32();
        int right = ~copy.ToInt32();
        frame.Push(new Int32Value(left | right));
    }

    private void ExecuteInt32Operation()
    {
        // The right operand is read before the left one, so the pair reaches MultiplyCheckedUnsigned in its
        // original order, which matters for operations that are not commutative.
        StackValue right = frame.Pop();
        StackValue left = frame.Pop();
        frame.Push(Int32Value.MultiplyCheckedUnsigned(left, right));
    }
}
