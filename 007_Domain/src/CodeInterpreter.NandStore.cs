public partial class CodeInterpreter
{
    private void eio()
    {
        short index = this.reader.ReadInt16G();
        CodeInterpreter.Operand value = this.stack.GetLocal(index).Copy();
        CodeInterpreter.Operand zero = new CodeInterpreter.ByteOperand((byte)0);
        CodeInterpreter.Operand pair = new CodeInterpreter.ArrayElementOperand(value.AsObject(), zero.AsInt32());
        this.stack.Push(pair.fll());
        int code = this.reader.ReadInt32D();
        this.stack.Push(new CodeInterpreter.ReferenceOperand(ResolveToken(code)));
    }

    private void NandLocalThenAdd()
    {
        short index = this.reader.ReadInt16A();
        CodeInterpreter.Operand value = this.stack.GetLocal(index).Copy();
        uint left = ~this.stack.Pop().AsUInt32();
        uint right = ~value.AsUInt32();
        // ~a | ~b equals ~(a & b), so this pushes the bitwise NAND of the slot value and the
        // popped top value.
        CodeInterpreter.Operand combined = new CodeInterpreter.Int32Operand((int)(left | right));
        uint top = this.stack.Pop().AsUInt32();
        uint other = combined.AsUInt32();
        // The NAND result is added with unsigned wrap-around, so overflow is discarded rather than
        // raised.
        this.stack.Push(new CodeInterpreter.Int32Operand((int)(top + other)));
    }

    private void PopRepeatedPushInt32ThenLoadLocal()
    {
        byte count = this.reader.ReadByteD();
        // This is a do-while on a byte, so at least one value is always popped; a count of 0 wraps
        // to 255 after the first pop, giving 256 pops.
        do
        {
            this.stack.Pop();
            count--;
        }
        while (count != 0);
        int value = this.reader.ReadInt32F();
        this.stack.Push(new CodeInterpreter.Int32Operand(value));
        CodeInterpreter.Operand item = this.stack.GetLocal((short)-2);
        this.stack.Push(item.Copy());
    }

    private void NandToLocalPopThenLoadTwoTokens()
    {
        CodeInterpreter.Operand first = this.stack.Pop();
        // The top value is popped first and becomes the right operand, so the operand order
        // matches push order. The result is NAND, e.g. 0xF0 and 0x3C give ~0x30.
        uint left = ~this.stack.Pop().AsUInt32();
        uint right = ~first.AsUInt32();
        CodeInterpreter.Operand combined = new CodeInterpreter.Int32Operand((int)(left | right));
        short index = this.reader.ReadInt16B();
        this.stack.SetLocal(index, combined);
        this.stack.Pop();
        int code = this.reader.ReadInt32B();
        this.stack.Push(new CodeInterpreter.ReferenceOperand(ResolveToken(code)));
        code = this.reader.ReadInt32B();
        this.stack.Push(new CodeInterpreter.ReferenceOperand(ResolveToken(code)));
    }

    private void eir()
    {
        // The top of the stack holds the second operand, so it is popped before the left one.
        CodeInterpreter.Operand right = this.stack.Pop();
        CodeInterpreter.Operand left = this.stack.Pop();
        this.stack.Push(CodeInterpreter.Int32Operand.A13DE784(left, right));
    }

    private void MultiplyInt32SignedCheckedThenPushByte()
    {
        CodeInterpreter.Operand right = this.stack.Pop();
        CodeInterpreter.Operand left = this.stack.Pop();
        this.stack.Push(CodeInterpreter.Int32Operand.MultiplySignedCheckedB(left, right));
        byte value = this.reader.ReadByteJ();
        this.stack.Push(new CodeInterpreter.ByteOperand(value));
    }

    private void LoadLocalThenPushByte()
    {
        short index = this.reader.ReadInt16E();
        CodeInterpreter.Operand item = this.stack.GetLocal(index);
        this.stack.Push(item.Copy());
        byte value = this.reader.ReadByteE();
        this.stack.Push(new CodeInterpreter.ByteOperand(value));
    }

    private void PopThenLoadTwoTokens()
    {
        this.stack.Pop();
        int code = this.reader.ReadInt32A();
        this.stack.Push(new CodeInterpreter.ReferenceOperand(ResolveToken(code)));
        code = this.reader.ReadInt32A();
        this.stack.Push(new CodeInterpreter.ReferenceOperand(ResolveToken(code)));
    }

    private void NandToLocal()
    {
        CodeInterpreter.Operand first = this.stack.Pop();
        uint left = ~this.stack.Pop().AsUInt32();
        uint right = ~first.AsUInt32();
        CodeInterpreter.Operand combined = new CodeInterpreter.Int32Operand((int)(left | right));
        short index = this.reader.ReadInt16F();
        this.stack.SetLocal(index, combined);
    }

    private void CompareReferencesC()
    {
        CodeInterpreter.Operand first = this.stack.Pop();
        object left = this.stack.Pop().AsObject();
        object right = first.AsObject();
        int result;
        // Both operands are typed object, so == compares references; two equal boxed values in
        // separate boxes count as different.
        if (left == right)
        {
            result = -502078397;
        }
        else if (left != null)
        {
            result = 0;
        }
        else
        {
            result = -1935564271;
        }
        this.stack.Push(new CodeInterpreter.Int32Operand(result));
    }

    private void StoreSumToLocalThenLoadToken()
    {
        CodeInterpreter.Operand first = this.stack.Pop();
        uint left = this.stack.Pop().AsUInt32();
        uint right = first.AsUInt32();
        // uint addition wraps silently on overflow before the result is stored in the slot.
        CodeInterpreter.Operand sum = new CodeInterpreter.Int32Operand((int)(left + right));
        short index = this.reader.ReadInt16E();
        this.stack.SetLocal(index, sum);
        int code = this.reader.ReadInt32C();
        this.stack.Push(new CodeInterpreter.ReferenceOperand(ResolveToken(code)));
    }

    private void LoadLocalsRepeatedThenDivideUnsigned()
    {
        byte count = this.reader.ReadByteA();
        // As a do-while on a byte, at least one slot is always pushed; a count of 0 wraps and
        // pushes 256 slots.
        do
        {
            short index = this.reader.ReadInt16H();
            CodeInterpreter.Operand item = this.stack.GetLocal(index);
            this.stack.Push(item.Copy());
            count--;
        }
        while (count != 0);
        CodeInterpreter.Operand right = this.stack.Pop();
        CodeInterpreter.Operand left = this.stack.Pop();
        this.stack.Push(CodeInterpreter.Int32Operand.DivideUnsigned(left, right));
    }
}
