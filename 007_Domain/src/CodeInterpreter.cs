public partial class CodeInterpreter
{
    private void PushUInt16AndLoadLocal()
    {
        short operand = this.reader.ReadInt16F();
        // The ushort cast keeps the bits, so operand -1 becomes 65535.
        this.stack.Push(new CodeInterpreter.UInt16Operand((ushort)operand));
        operand = this.reader.ReadInt16F();
        CodeInterpreter.Operand local = this.stack.GetLocal(operand);
        this.stack.Push(local.Copy());
    }

    private void NandWithLocal()
    {
        short operand = this.reader.ReadInt16H();
        CodeInterpreter.Operand local = this.stack.GetLocal(operand);
        CodeInterpreter.Operand copy = local.Copy();
        uint left = ~this.stack.Pop().AsUInt32();
        uint right = ~copy.AsUInt32();
        // By De Morgan this pushes ~(popped & local), a bitwise NAND.
        this.stack.Push(new CodeInterpreter.Int32Operand((int)(left | right)));
    }
}
