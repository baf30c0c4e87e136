using System;

public partial class OpcodeInterpreter
{
    private void B69B6387()
    {
        int value;
        // The count is read as a byte, so it ranges from 0 to 255. A count of 0 still pops once,
        // and the decrement then wraps it to 255.
        byte count = N2385DA9.LAAC62B0();
        do
        {
            M0BBCEBC.O18C4A84();
            count--;
        }
        while (count != 0);
        value = N2385DA9.OD9359B4();
        M0BBCEBC.JF88D9AC(new OpcodeInterpreter.OFA1DCBE(value));
    }

    public object OBAC2B19(object argument, int position)
    {
        N2385DA9.D416D836((object)position);
        M0BBCEBC.JF88D9AC(new OpcodeInterpreter.C71F71A5(argument));
        object result;
        try
        {
            while (true)
            {
                try
                {
                    O98F3D99[N2385DA9.I681A898()].Invoke(this);
                    if (N2385DA9.L62186A5())
                    {
                        break;
                    }
                }
                catch (System.Exception exception)
                {
                    // The exception is only recorded when nothing is pending, so the original
                    // error is kept through nested unwinding.
                    if (N2385DA9.EB9E511A() == null)
                    {
                        if (exception is System.Reflection.TargetInvocationException)
                        {
                            exception = exception.InnerException;
                        }

                        AD0CA7A5.D416D836(exception);
                    }

                    M0BBCEBC.K2A35304();
                    N2385DA9.D416D836(AD0CA7A5.AB02C2BA());
                }
            }

            result = M0BBCEBC.O18C4A84().K510751F();
        }
        finally
        {
            // The cleanup runs even when the loop throws.
            M0BBCEBC.L80C571F();
            ND2B412F.H885540D();
        }

        return result;
    }

    private void E3ADC8B6()
    {
        long bits = N2385DA9.A43F6E8D();
        // The 64 raw bits are reinterpreted, not converted, so NaN payloads and negative zero come
        // through unchanged.
        M0BBCEBC.JF88D9AC(new OpcodeInterpreter.AB0C0D93(BitConverter.Int64BitsToDouble(bits)));
    }
}
