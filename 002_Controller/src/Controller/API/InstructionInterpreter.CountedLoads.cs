using System;
namespace Controller.API;

public partial class InstructionInterpreter
{
    private void G72315A9()
    {
        int token = this.M192F589.G6ABF619();
        new OB903235(token);
        byte code = this.M192F589.IE3FD51E();
        this.G9B1699A.MC1E5C17(new NA34A51B(code));
        token = this.M192F589.G6ABF619();
        H3093623 member = new O409CD26(this.JBABBCA9(token));
        this.G9B1699A.MC1E5C17(new F902CDB5(member.LA903506(), this));
    }
    private void LC1BCF07()
    {
        byte operand = this.M192F589.IE3FD51E();
        H3093623 first = new NA34A51B(operand);
        uint value = this.G9B1699A.O1A3C883().P51CE184();
        int count = first.I71CC295();
        // The shift is on a uint, so it fills with zeros, and C# uses only the low five bits of
        // count: 0x80000000 >> 4 gives 0x08000000, and a count of 33 acts as 1.
        H3093623 shifted = new OB903235((int)(value >> count));
        short slot = this.M192F589.A03ADB8E();
        this.G9B1699A.JEB90837(slot, shifted);
        operand = this.M192F589.IE3FD51E();
        // Casting to sbyte sign-extends the byte, so 0xFF becomes a step of -1.
        H3093623 second = new J589CB39((sbyte)operand);
        int current = this.G9B1699A.O1A3C883().I71CC295();
        int step = second.I71CC295();
        this.G9B1699A.MC1E5C17(new OB903235(current + step));
    }
    private void M0A0DBAB()
    {
        byte operand = this.M192F589.E7A176A3();
        this.G9B1699A.MC1E5C17(new NA34A51B(operand));
        short index = this.M192F589.I5AC782E();
        H3093623 item = this.G9B1699A.C60C15B0(index);
        this.G9B1699A.MC1E5C17(item.J0AC49B1());
    }
    private void F1215F92()
    {
        sbyte flags;
        int token = this.M192F589.HF2A7B09();
        this.G9B1699A.MC1E5C17(new OB903235(token));
        flags = 41;
        do
        {
            token = this.M192F589.HF2A7B09();
        } while ((flags & 506820764) == 0);
        this.G9B1699A.MC1E5C17(new O409CD26(this.JBABBCA9(token)));
    }
    private void F52BE914()
    {
        // The do-while runs its body before testing, so a count of 0 wraps to 255 on the first
        // decrement and loads 256 slots, not none.
        byte count = this.M192F589.DDB9D115();
        do
        {
            short index = this.M192F589.F5235D2D();
            H3093623 item = this.G9B1699A.C60C15B0(index);
            this.G9B1699A.MC1E5C17(item.J0AC49B1());
            count--;
        } while (count != 0);
        H3093623 top = this.G9B1699A.O1A3C883();
        this.G9B1699A.MC1E5C17(top.B01D1E04());
        int token = this.M192F589.A1826EAF();
        this.G9B1699A.MC1E5C17(new O409CD26(this.JBABBCA9(token)));
    }
    private void BEAC0F00()
    {
        H3093623 source = this.G9B1699A.O1A3C883();
        H3093623 member = new F902CDB5(source.LA903506(), this);
        source = this.G9B1699A.O1A3C883();
        member.NFB5153E(source);
        short index = this.M192F589.GD043329();
        H3093623 item = this.G9B1699A.C60C15B0(index);
        this.G9B1699A.MC1E5C17(item.J0AC49B1());
    }
    private void F8A78E86()
    {
        // The right operand is popped first because it was pushed last.
        H3093623 right = this.G9B1699A.O1A3C883();
        H3093623 left = this.G9B1699A.O1A3C883();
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
        this.G9B1699A.MC1E5C17(new OB903235(result));
    }
    private void MD8AC71A()
    {
        // As above, a count of 0 pops 256 values.
        byte count = this.M192F589.H43EF20A();
        do
        {
            this.G9B1699A.O1A3C883();
            count--;
        } while (count != 0);
        int value = this.M192F589.JF10F789();
        this.G9B1699A.MC1E5C17(new OB903235(value));
    }
    private void A8339B0C()
    {
        this.G9B1699A.O1A3C883();
        byte operand = this.M192F589.A6992881();
        H3093623 item = new NA34A51B(operand);
        this.G9B1699A.JEB90837(6, item);
    }
    private void FC0D739B()
    {
        short index = this.M192F589.F5235D2D();
        H3093623 item = this.G9B1699A.C60C15B0(index);
        H3093623 copy = item.J0AC49B1();
        H3093623 target = copy.B01D1E04();
        int token = this.M192F589.A1826EAF();
        H3093623 member = new O409CD26(this.JBABBCA9(token));
        // The cast throws InvalidCastException if LA903506 returns something that is not a Type.
        this.G9B1699A.MC1E5C17(target.E9A416A3((Type)member.LA903506()));
        index = this.M192F589.F5235D2D();
        item = this.G9B1699A.C60C15B0(index);
        this.G9B1699A.MC1E5C17(item.J0AC49B1());
    }
    private void F8294EB2()
    {
        H3093623 item;
        short index = this.M192F589.F5235D2D();
        // A negative index wraps here, so -1 becomes 65535.
        this.G9B1699A.MC1E5C17(new P1071484((ushort)index));
        index = this.M192F589.F5235D2D();
        item = this.G9B1699A.C60C15B0(index);
        this.G9B1699A.MC1E5C17(item.J0AC49B1());
    }
}
