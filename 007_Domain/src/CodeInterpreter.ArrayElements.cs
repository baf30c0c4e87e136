using System;

public partial class CodeInterpreter
{
    private void NorRepeatedThenLoadLocalAndNorLocal()
    {
        byte count = reader.ReadByteB();
        // A do-while runs the body before testing, so a count of 0 wraps the byte to 255 and runs
        // 256 times.
        do
        {
            Operand top = stack.Pop();
            // Pops run top first, so this is the lower operand; the NOR result is symmetric, so
            // the order does not change the value.
            uint below = ~stack.Pop().AsUInt32();
            uint value = ~top.AsUInt32();
            // ~a & ~b is the bitwise NOR of the two operands, by De Morgan; e.g. 0x0F and 0xF0
            // give 0xFFFFFF00.
            stack.Push(new Int32Operand((int)(below & value)));
            count--;
        }
        while (count != 0);

        short index = reader.ReadInt16J();
        stack.Push(stack.GetLocal(index).Copy());

        index = reader.ReadInt16J();
        Operand copy = stack.GetLocal(index).Copy();
        // This NORs a value already on the stack with the copied local, without pushing the local
        // first.
        uint popped = ~stack.Pop().AsUInt32();
        uint local = ~copy.AsUInt32();
        stack.Push(new Int32Operand((int)(popped & local)));
    }

    private void LoadLocalConvertThenLoadToken()
    {
        short index = reader.ReadInt16G();
        Operand copy = stack.GetLocal(index).Copy();
        int token = reader.ReadInt32D();
        Operand target = new ReferenceOperand(ResolveToken(token));
        stack.Push(copy.ConvertTo((Type)target.AsObject()));

        token = reader.ReadInt32D();
        stack.Push(new ReferenceOperand(ResolveToken(token)));
    }

    private void ConvertLoadLocalsThenStoreElement()
    {
        Operand top = stack.Pop();
        Operand below = stack.Pop();
        stack.Push(below.ConvertTo((Type)top.AsObject()));

        byte count = reader.ReadByteA();
        do
        {
            short index = reader.ReadInt16H();
            stack.Push(stack.GetLocal(index).Copy());
            count--;
        }
        while (count != 0);

        top = stack.Pop();
        below = stack.Pop();
        // The lower operand supplies the object and the top supplies the member key; the value
        // assigned is popped after both.
        Operand reference = new ArrayElementOperand(below.AsObject(), top.AsInt32());
        reference.Assign(stack.Pop());
    }

    private void PushInt16B()
    {
        short value = reader.ReadInt16J();
        stack.Push(new Int16Operand(value));
    }

    private void StoreElementThenPopTwo()
    {
        Operand top = stack.Pop();
        Operand below = stack.Pop();
        Operand reference = new ArrayElementOperand(below.AsObject(), top.AsInt32());
        reference.Assign(stack.Pop());
        // Two more entries are discarded after the assignment, so this handler consumes five stack
        // entries in all.
        stack.Pop();
        stack.Pop();
    }

    private void AddThenLoadElement()
    {
        Operand top = stack.Pop();
        uint below = stack.Pop().AsUInt32();
        uint value = top.AsUInt32();
        // The sum is taken in uint and wraps on overflow rather than throwing, then is kept as its
        // int bit pattern.
        Operand sum = new Int32Operand((int)(below + value));
        Operand target = stack.Pop();
        stack.Push(new ArrayElementOperand(target.AsObject(), sum.AsInt32()));
    }

    private void NorThenLoadLocal()
    {
        Operand top = stack.Pop();
        uint below = ~stack.Pop().AsUInt32();
        uint value = ~top.AsUInt32();
        stack.Push(new Int32Operand((int)(below & value)));

        short index = reader.ReadInt16A();
        stack.Push(stack.GetLocal(index).Copy());
    }

    private void LoadElement()
    {
        Operand top = stack.Pop();
        Operand below = stack.Pop();
        stack.Push(new ArrayElementOperand(below.AsObject(), top.AsInt32()));
    }

    private void LoadElementThenConvertReservedLocal()
    {
        Operand top = stack.Pop();
        Operand below = stack.Pop();
        stack.Push(new ArrayElementOperand(below.AsObject(), top.AsInt32()));

        Operand copy = stack.GetLocal(-1).Copy();
        int token = reader.ReadInt32J();
        Operand target = new ReferenceOperand(ResolveToken(token));
        stack.Push(copy.ConvertTo((Type)target.AsObject()));
    }

    private void CompareReferencesA()
    {
        Operand top = stack.Pop();
        object left = stack.Pop().AsObject();
        object right = top.AsObject();

        int result;
        // This is reference equality on the boxed objects, so two equal boxed numbers do not
        // compare equal here.
        if (left == right)
        {
            result = -1212928732;
        }
        else
        {
            result = left == null ? 2014711952 : 0;
        }

        stack.Push(new Int32Operand(result));
    }
}
