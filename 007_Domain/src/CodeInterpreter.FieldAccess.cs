using System;

public partial class CodeInterpreter
{
    private void CopyLocalThenConvert()
    {
        // Operands are read from the instruction stream in a fixed order, so reordering these
        // reads shifts every later operand.
        short sourceIndex = this.reader.ReadInt16H();
        CodeInterpreter.Operand copy = this.stack.GetLocal(sourceIndex).Copy();
        short targetIndex = this.reader.ReadInt16H();
        this.stack.SetLocal(targetIndex, copy);
        int token = this.reader.ReadInt32E();
        CodeInterpreter.Operand type = new CodeInterpreter.ReferenceOperand(this.ResolveToken(token));
        CodeInterpreter.Operand value = this.stack.Pop();
        this.stack.Push(value.ConvertTo((Type)type.AsObject()));
    }

    private void PushReservedLocalAndInteger()
    {
        CodeInterpreter.Operand local = this.stack.GetLocal(-1);
        this.stack.Push(local.Copy());
        int value = this.reader.ReadInt32A();
        this.stack.Push(new CodeInterpreter.Int32Operand(value));
    }

    private void LoadIndirectAndCombineLocal()
    {
        byte set = 1;
        byte mask = 4;
        CodeInterpreter.Operand address = this.stack.Pop();
        this.stack.Push(address.fll());
        this.stack.Push(new CodeInterpreter.ByteOperand(set));
        short index = this.reader.ReadInt16C();
        CodeInterpreter.Operand copy = this.stack.GetLocal(index).Copy();
        this.stack.Push(CodeInterpreter.Int32Operand.Divide(copy, new CodeInterpreter.ByteOperand(mask)));
    }

    private void StoreSumToField()
    {
        CodeInterpreter.Operand right = this.stack.Pop();
        // The right operand was taken first, so this one is the value that sat beneath it.
        uint left = this.stack.Pop().AsUInt32();
        // The addition is done as uint and then cast, so overflow wraps instead of throwing. For
        // example, 0xFFFFFFFF + 1 gives 0.
        CodeInterpreter.Operand sum = new CodeInterpreter.Int32Operand((int)(left + right.AsUInt32()));
        // The field token is read only after the sum is computed, so the stack operands are
        // consumed before the stream operand.
        int token = this.reader.ReadInt32D();
        CodeInterpreter.Operand field = new CodeInterpreter.ReferenceOperand(this.ResolveToken(token));
        CodeInterpreter.Operand reference = new CodeInterpreter.StaticFieldOperand(field.AsObject(), this);
        reference.Assign(sum);
    }

    private void StoreToField()
    {
        int token = this.reader.ReadInt32J();
        CodeInterpreter.Operand field = new CodeInterpreter.ReferenceOperand(this.ResolveToken(token));
        CodeInterpreter.Operand reference = new CodeInterpreter.StaticFieldOperand(field.AsObject(), this);
        CodeInterpreter.Operand value = this.stack.Pop();
        reference.Assign(value);
    }

    private void LoadInstanceFieldAndConvert()
    {
        int fieldToken = this.reader.ReadInt32E();
        CodeInterpreter.Operand field = new CodeInterpreter.ReferenceOperand(this.ResolveToken(fieldToken));
        CodeInterpreter.Operand instance = this.stack.Pop();
        CodeInterpreter.Operand reference = new CodeInterpreter.InstanceFieldOperand(field.AsObject(), instance);
        CodeInterpreter.Operand value = reference.fll();
        int typeToken = this.reader.ReadInt32E();
        CodeInterpreter.Operand type = new CodeInterpreter.ReferenceOperand(this.ResolveToken(typeToken));
        this.stack.Push(value.ConvertTo((Type)type.AsObject()));
    }

    private void PushDouble()
    {
        long bits = this.reader.ReadInt64A();
        // The raw 64 bits are reinterpreted, not converted. For example, bits 0x3FF0000000000000
        // give 1.0.
        this.stack.Push(new CodeInterpreter.DoubleOperand(BitConverter.Int64BitsToDouble(bits)));
    }

    private void PushIntegerAndLocals()
    {
        int value = this.reader.ReadInt32I();
        this.stack.Push(new CodeInterpreter.Int32Operand(value));
        short index = this.reader.ReadInt16D();
        this.stack.Push(this.stack.GetLocal(index).Copy());
        this.stack.Push(this.stack.GetLocal(-1).Copy());
    }

    private void PushLocalIntegerLocal()
    {
        short firstIndex = this.reader.ReadInt16D();
        this.stack.Push(this.stack.GetLocal(firstIndex).Copy());
        int value = this.reader.ReadInt32I();
        this.stack.Push(new CodeInterpreter.Int32Operand(value));
        short secondIndex = this.reader.ReadInt16D();
        this.stack.Push(this.stack.GetLocal(secondIndex).Copy());
    }

    private void AddThreeLongs()
    {
        CodeInterpreter.Operand first = this.stack.Pop();
        ulong second = this.stack.Pop().AsUInt64();
        // Unsigned 64-bit addition wraps without checks. For example, ulong.MaxValue + 1 gives 0,
        // which is then cast back to long.
        CodeInterpreter.Operand subtotal = new CodeInterpreter.Int64Operand((long)(second + first.AsUInt64()));
        ulong third = this.stack.Pop().AsUInt64();
        this.stack.Push(new CodeInterpreter.Int64Operand((long)(third + subtotal.AsUInt64())));
    }

    private void PushLong()
    {
        long value = this.reader.ReadInt64C();
        this.stack.Push(new CodeInterpreter.Int64Operand(value));
    }

    private void ConvertAndStoreLocal()
    {
        // The type sits above the value, so it is taken first. Swapping these two lines would try
        // to convert the type itself.
        CodeInterpreter.Operand type = this.stack.Pop();
        CodeInterpreter.Operand value = this.stack.Pop();
        CodeInterpreter.Operand converted = value.ConvertTo((Type)type.AsObject());
        short index = this.reader.ReadInt16I();
        this.stack.SetLocal(index, converted);
    }
}
