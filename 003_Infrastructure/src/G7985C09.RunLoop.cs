using System;
using System.Reflection;

public partial class G7985C09
{
    private void F3324299()
    {
        G7985C09.O89AD2BA type = I71DEC18.H3163D01();
        G7985C09.O89AD2BA value = I71DEC18.H3163D01();
        I71DEC18.HC972B21(value.M8B970B7((Type)type.AEAF2E86()));
        G7985C09.O89AD2BA first = I71DEC18.DE9D2F3D(-2);
        I71DEC18.HC972B21(first.D99D589A());
        G7985C09.O89AD2BA second = I71DEC18.DE9D2F3D(-1);
        G7985C09.O89AD2BA copy = second.D99D589A();
        // ~a & ~b equals ~(a | b); for example, a = 1 and b = 2 give -4.
        int left = ~I71DEC18.H3163D01().MA985E96();
        int right = ~copy.MA985E96();
        I71DEC18.HC972B21(new G7985C09.I9849D3C(left & right));
    }

    private void KA21A2AB()
    {
        // The popped value is discarded; only the resolved token is pushed.
        I71DEC18.H3163D01();
        int token = J0309DA9.D5AA75B6();
        I71DEC18.HC972B21(new G7985C09.LDA47AAB(BC3BBC04(token)));
    }

    private void I6324927()
    {
        G7985C09.O89AD2BA first = I71DEC18.H3163D01();
        int left = ~I71DEC18.H3163D01().MA985E96();
        int right = ~first.MA985E96();
        // Repeats the NOR pattern, then adds the value beneath it to the result.
        G7985C09.O89AD2BA combined = new G7985C09.I9849D3C(left & right);
        int third = I71DEC18.H3163D01().MA985E96();
        int mask = combined.MA985E96();
        I71DEC18.HC972B21(new G7985C09.I9849D3C(third + mask));
    }

    private void M626D6BC()
    {
        int token = J0309DA9.LBA607BD();
        G7985C09.O89AD2BA constant = new G7985C09.LDA47AAB(BC3BBC04(token));
        G7985C09.O89AD2BA value = I71DEC18.H3163D01();
        I71DEC18.HC972B21(new G7985C09.F43B1A92(constant.AEAF2E86(), value));
    }

    private void MA0C6E21()
    {
        byte kind = J0309DA9.JBA5BFAC();
        G7985C09.O89AD2BA operand = new G7985C09.JB1A5A37(kind);
        G7985C09.O89AD2BA value = I71DEC18.H3163D01();
        // Converts the popped value according to the kind byte before adding.
        G7985C09.O89AD2BA converted = G7985C09.I9849D3C.BE33243F(value, operand);
        int top = I71DEC18.H3163D01().MA985E96();
        int addend = converted.MA985E96();
        I71DEC18.HC972B21(new G7985C09.I9849D3C(top + addend));
        short index = J0309DA9.A3211539();
        G7985C09.O89AD2BA local = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(local.D99D589A());
        index = J0309DA9.A3211539();
        local = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(local.D99D589A());
    }

    private void B70A9394()
    {
        short index = J0309DA9.DE041E39();
        G7985C09.O89AD2BA value = I71DEC18.H3163D01();
        I71DEC18.J618BC10(index, value);
        byte raw = J0309DA9.J53BD192();
        // The (sbyte) cast sign-extends the byte, so 0xFF adds -1 rather than 255.
        G7985C09.O89AD2BA operand = new G7985C09.M0A4F1A8((sbyte)raw);
        int top = I71DEC18.H3163D01().MA985E96();
        int addend = operand.MA985E96();
        I71DEC18.HC972B21(new G7985C09.I9849D3C(top + addend));
        index = J0309DA9.DE041E39();
        G7985C09.O89AD2BA local = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(local.D99D589A());
        int number = J0309DA9.G9AA5891();
        I71DEC18.HC972B21(new G7985C09.I9849D3C(number));
    }

    private void J2108302()
    {
        short index = J0309DA9.N2A20481();
        G7985C09.O89AD2BA local = I71DEC18.DE9D2F3D(index);
        G7985C09.O89AD2BA copy = local.D99D589A();
        int number = J0309DA9.M6293D80();
        G7985C09.O89AD2BA constant = new G7985C09.I9849D3C(number);
        int left = copy.MA985E96();
        int right = constant.MA985E96();
        G7985C09.O89AD2BA sum = new G7985C09.I9849D3C(left + right);
        left = ~I71DEC18.H3163D01().MA985E96();
        right = ~sum.MA985E96();
        I71DEC18.HC972B21(new G7985C09.I9849D3C(left & right));
    }

    /// <summary>
    /// Runs handlers chosen by the next value from J0309DA9 until KDA7A606 reports completion, then
    /// returns the top of the stack.
    /// </summary>
    public object A0BFC592(object argument, int entryPoint)
    {
        J0309DA9.EB2181B7((object)entryPoint);
        I71DEC18.HC972B21(new G7985C09.LDA47AAB(argument));
        object result;
        try
        {
            while (true)
            {
                try
                {
                    A1B0D019[J0309DA9.J81F3E8B()].Invoke(this);
                    if (J0309DA9.KDA7A606())
                    {
                        break;
                    }
                }
                catch (Exception exception)
                {
                    // An exception is recorded only when G4BAFF9F is null; otherwise the one
                    // already recorded is kept.
                    if (J0309DA9.G4BAFF9F() == null)
                    {
                        // Handlers are called through Invoke, so the handler's own exception
                        // arrives wrapped; unwrapping it keeps the protected code's handlers
                        // matching the real exception type.
                        if (exception is TargetInvocationException)
                        {
                            exception = exception.InnerException;
                        }
                        FEB43288.EB2181B7(exception);
                    }
                    // The stack is reset before execution jumps to the position FEB43288 supplies.
                    I71DEC18.PD970485();
                    J0309DA9.EB2181B7(FEB43288.G60659BC());
                }
            }
            result = I71DEC18.H3163D01().AEAF2E86();
        }
        finally
        {
            // Runs on both normal and exceptional exit, so cleanup happens even when an exception
            // leaves the loop.
            I71DEC18.K6878933();
            I709F330.EB33550F();
        }
        return result;
    }

    private void CE11E592()
    {
        // The do-while always runs once, and the byte wraps on decrement, so a count of 0 runs 256
        // additions.
        byte count = J0309DA9.BB28712E();
        do
        {
            G7985C09.O89AD2BA top = I71DEC18.H3163D01();
            int left = I71DEC18.H3163D01().MA985E96();
            int right = top.MA985E96();
            // Int addition wraps on overflow unless checked arithmetic is enabled.
            I71DEC18.HC972B21(new G7985C09.I9849D3C(left + right));
            count--;
        } while (count != 0);
        short index = J0309DA9.K6BD7219();
        G7985C09.O89AD2BA value = I71DEC18.H3163D01();
        I71DEC18.J618BC10(index, value);
        index = J0309DA9.K6BD7219();
        value = I71DEC18.DE9D2F3D(index);
        I71DEC18.HC972B21(value.D99D589A());
    }
}
