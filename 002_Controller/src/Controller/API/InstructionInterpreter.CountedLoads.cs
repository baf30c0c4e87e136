using System;
namespace Controller.API;

public partial class InstructionInterpreter
{
    private void G72315A9()
    {
        int token = this.operands.ReadInt32C();
        new OB903235(token);
        byte code = this.operands.ReadByteG();
        this.frame.Push(new NA34A51B(code));
        token = this.operands.ReadInt32C();
        H3093623 member = new O409CD26(this.ResolveToken(token));
        this.frame.Push(new F902CDB5(member.LA903506(), this));
    }
    private void LC1BCF07()
    {
        byte operand = this.operands.ReadByteG();
        H3093623 first = new NA34A51B(operand);
        uint value = this.frame.Pop().P51CE184();
        int count = first.I71CC295();
        // The shift is on a uint, so it fills with zeros, and C# uses only the low five bits of
        // count: 0x80000000 >> 4 gives 0x08000000, and a count of 33 acts as 1.
        H3093623 shifted = new OB903235((int)(value >> count));
        short slot = this.operands.ReadInt16A();
        this.frame.SetSlot(slot, shifted);
        operand = this.operands.ReadByteG();
        // Casting to sbyte sign-extends the byte, so 0xFF becomes a step of -1.
        H3093623 second = new J589CB39((sbyte)operand);
        int current = this.frame.Pop().I71CC295();
        int step = second.I71CC295();
        this.frame.Push(new OB903235(current + step));
    }
    private void M0A0DBAB()
    {
        byte operand = this.operands.ReadByteD();
        this.frame.Push(new NA34A51B(operand));
        short index = this.operands.ReadInt16G();
        H3093623 item = this.frame.GetSlot(index);
        this.frame.Push(item.J0AC49B1());
    }
    private void F1215F92()
    {
        sbyte flags;
        int token = this.operands.ReadInt32D();
        this.frame.Push(new OB903235(token));
        flags = 41;
        do
        {
            token = this.operands.ReadInt32D();
        } while ((flags & 506820764) == 0);
        this.frame.Push(new O409CD26(this.ResolveToken(token)));
    }
    private void F52BE914()
    {
        // The do-while runs its body before testing, so a count of 0 wraps to 255 on the first
        // decrement and loads 256 slots, not none.
        byte count = this.operands.ReadByteC();
        do
        {
            short index = this.operands.ReadInt16C();
            H3093623 item = this.frame.GetSlot(index);
            this.frame.Push(item.J0AC49B1());
            count--;
        } while (count != 0);
        H3093623 top = this.frame.Pop();
        this.frame.Push(top.B01D1E04());
        int token = this.operands.ReadInt32A();
        this.frame.Push(new O409CD26(this.ResolveToken(token)));
    }
    private void BEAC0F00()
    {
        H3093623 source = this.frame.Pop();
        H3093623 member = new F902CDB5(source.LA903506(), this);
        source = this.frame.Pop();
        member.NFB5153E(source);
        short index = this.operands.ReadInt16F();
        H3093623 item = this.frame.GetSlot(index);
        this.frame.Push(item.J0AC49B1());
    }
    private void F8A78E86()
    {
        // The right operand is popped first because it was pushed last.
        H3093623 right = this.frame.Pop();
        H3093623 left = this.frame.Pop();
        long leftValue;
        long rightValue;
        // When K915479D equals 4, the operands are compared as I71CC295 values widened to long,
        // otherwise as B403AAB2 values. Both comparisons are signed.
        if (H3093623.K915479D == 4)
        {
            leftValue = left.I71CC295();
            rightValue = right.I71CC295();
        }
        else
        {
            leftValue = left.B403AAB2();
            rightValue = right.B403AAB2();
        }
        // The result stays 0 when left is greater than right.
        int result = 0;
        if (leftValue == rightValue)
        {
            result = -1568502746;
        }
        else if (leftValue < rightValue)
        {
            result = -2018867832;
        }
        this.frame.Push(new OB903235(result));
    }
    private void MD8AC71A()
    {
        // As above, a count of 0 pops 256 values.
        byte count = this.operands.ReadByteE();
        do
        {
            this.frame.Pop();
            count--;
        } while (count != 0);
        int value = this.operands.ReadInt32F();
        this.frame.Push(new OB903235(value));
    }
    private void A8339B0C()
    {
        this.frame.Pop();
        byte operand = this.operands.ReadByteA();
        H3093623 item = new NA34A51B(operand);
        this.frame.SetSlot(6, item);
    }
    private void FC0D739B()
    {
        short index = this.operands.ReadInt16C();
        H3093623 item = this.frame.GetSlot(index);
        H3093623 copy = item.J0AC49B1();
        H3093623 target = copy.B01D1E04();
        int token = this.operands.ReadInt32A();
        H3093623 member = new O409CD26(this.ResolveToken(token));
        // The cast throws InvalidCastException if LA903506 returns something that is not a Type.
        this.frame.Push(target.E9A416A3((Type)member.LA903506()));
        index = this.operands.ReadInt16C();
        item = this.frame.GetSlot(index);
        this.frame.Push(item.J0AC49B1());
    }
    private void F8294EB2()
    {
        H3093623 item;
        short index = this.operands.ReadInt16C();
        // A negative index wraps here, so -1 becomes 65535.
        this.frame.Push(new P1071484((ushort)index));
        index = this.operands.ReadInt16C();
        item = this.frame.GetSlot(index);
        this.frame.Push(item.J0AC49B1());
    }
}
