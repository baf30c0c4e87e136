/*
 * Executes bytecode from a given position, dispatching each opcode through the Handlers table
 * until the reader reaches its end, then returns the top stack value. A failing handler's
 * exception is recorded, the stack is cleared, and execution resumes where the exception store
 * points. Frame and handler state are reset after every run.
 */
using System;

public partial class OpcodeInterpreter
{
    private void ExecutePopManyPushInt32()
    {
        int value;
        byte count = _reader.ReadByte6();
        // The do-while pops before testing, so a count of 3 pops three entries, but 0 wraps to 255
        // and pops 256.
        do
        {
            _frame.Pop();
            count--;
        }
        while (count != 0);
        value = _reader.ReadInt9();
        _frame.Push(new OpcodeInterpreter.Int32Holder(value));
    }

    public object Run(object argument, int position)
    {
        _reader.MoveTo((object)position);
        _frame.Push(new OpcodeInterpreter.ObjectHolder(argument));
        object result;
        try
        {
            while (true)
            {
                try
                {
                    Handlers[_reader.ReadOpcode()].Invoke(this);
                    if (_reader.IsAtEnd())
                    {
                        break;
                    }
                }
                catch (System.Exception exception)
                {
                    // The exception is recorded only when the reader reports nothing pending, and
                    // reflection's TargetInvocationException wrapper is unwrapped first.
                    if (_reader.GetPending() == null)
                    {
                        if (exception is System.Reflection.TargetInvocationException)
                        {
                            exception = exception.InnerException;
                        }

                        _exceptionStore.Set(exception);
                    }

                    _frame.ClearStack();
                    _reader.MoveTo(_exceptionStore.Get());
                }
            }

            result = _frame.Pop().GetValue();
        }
        finally
        {
            // This runs on success and on exit alike, so the next Run starts from empty state.
            _frame.ClearAll();
            _handlerFrames.Reset();
        }

        return result;
    }

    private void ExecutePushDouble()
    {
        // The 64 bits are reinterpreted as a double, not converted numerically.
        long bits = _reader.ReadLong();
        _frame.Push(new OpcodeInterpreter.DoubleHolder(BitConverter.Int64BitsToDouble(bits)));
    }
}
