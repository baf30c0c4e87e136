using System;
using System.Reflection;

public partial class MethodInterpreter
{
    private void ConvertThenNorReservedLocals()
    {
        MethodInterpreter.StackValue type = frame.Pop();
        MethodInterpreter.StackValue value = frame.Pop();
        frame.Push(value.ConvertTo((Type)type.ToObject()));
        MethodInterpreter.StackValue first = frame.GetLocal(-2);
        frame.Push(first.Copy());
        MethodInterpreter.StackValue second = frame.GetLocal(-1);
        MethodInterpreter.StackValue copy = second.Copy();
        // ~a & ~b equals ~(a | b); for example, a = 1 and b = 2 give -4.
        int left = ~frame.Pop().ToInt32();
        int right = ~copy.ToInt32();
        frame.Push(new MethodInterpreter.Int32Value(left & right));
    }

    private void ReplaceWithToken()
    {
        // The popped value is discarded; only the resolved token is pushed.
        frame.Pop();
        int token = instructions.ReadInt1();
        frame.Push(new MethodInterpreter.ObjectValue(ResolveToken(token)));
    }

    private void NorThenAdd()
    {
        MethodInterpreter.StackValue first = frame.Pop();
        int left = ~frame.Pop().ToInt32();
        int right = ~first.ToInt32();
        // Repeats the NOR pattern, then adds the value beneath it to the result.
        MethodInterpreter.StackValue combined = new MethodInterpreter.Int32Value(left & right);
        int third = frame.Pop().ToInt32();
        int mask = combined.ToInt32();
        frame.Push(new MethodInterpreter.Int32Value(third + mask));
    }

    private void PushInstanceField()
    {
        int token = instructions.ReadInt6();
        MethodInterpreter.StackValue constant = new MethodInterpreter.ObjectValue(ResolveToken(token));
        MethodInterpreter.StackValue value = frame.Pop();
        frame.Push(new MethodInterpreter.InstanceFieldValue(constant.ToObject(), value));
    }

    private void DivideByByteAddThenLoadTwoLocals()
    {
        byte kind = instructions.ReadByte8();
        MethodInterpreter.StackValue operand = new MethodInterpreter.ByteValue(kind);
        MethodInterpreter.StackValue value = frame.Pop();
        // Converts the popped value according to the kind byte before adding.
        MethodInterpreter.StackValue converted = MethodInterpreter.Int32Value.Divide(value, operand);
        int top = frame.Pop().ToInt32();
        int addend = converted.ToInt32();
        frame.Push(new MethodInterpreter.Int32Value(top + addend));
        short index = instructions.ReadShort1();
        MethodInterpreter.StackValue local = frame.GetLocal(index);
        frame.Push(local.Copy());
        index = instructions.ReadShort1();
        local = frame.GetLocal(index);
        frame.Push(local.Copy());
    }

    private void StoreLocalAddSByteLoadLocalThenPushInt32()
    {
        short index = instructions.ReadShort3();
        MethodInterpreter.StackValue value = frame.Pop();
        frame.SetLocal(index, value);
        byte raw = instructions.ReadByte6();
        // The (sbyte) cast sign-extends the byte, so 0xFF adds -1 rather than 255.
        MethodInterpreter.StackValue operand = new MethodInterpreter.SByteValue((sbyte)raw);
        int top = frame.Pop().ToInt32();
        int addend = operand.ToInt32();
        frame.Push(new MethodInterpreter.Int32Value(top + addend));
        index = instructions.ReadShort3();
        MethodInterpreter.StackValue local = frame.GetLocal(index);
        frame.Push(local.Copy());
        int number = instructions.ReadInt4();
        frame.Push(new MethodInterpreter.Int32Value(number));
    }

    private void AddInt32ToLocalThenNor()
    {
        short index = instructions.ReadShort8();
        MethodInterpreter.StackValue local = frame.GetLocal(index);
        MethodInterpreter.StackValue copy = local.Copy();
        int number = instructions.ReadInt7();
        MethodInterpreter.StackValue constant = new MethodInterpreter.Int32Value(number);
        int left = copy.ToInt32();
        int right = constant.ToInt32();
        MethodInterpreter.StackValue sum = new MethodInterpreter.Int32Value(left + right);
        left = ~frame.Pop().ToInt32();
        right = ~sum.ToInt32();
        frame.Push(new MethodInterpreter.Int32Value(left & right));
    }

    /// <summary>
    /// Runs handlers chosen by the next value from instructions until IsAtEnd reports completion, then
    /// returns the top of the stack.
    /// </summary>
    public object Execute(object argument, int entryPoint)
    {
        instructions.Seek((object)entryPoint);
        frame.Push(new MethodInterpreter.ObjectValue(argument));
        object result;
        try
        {
            while (true)
            {
                try
                {
                    opcodeHandlers[instructions.ReadOpcode()].Invoke(this);
                    if (instructions.IsAtEnd())
                    {
                        break;
                    }
                }
                catch (Exception exception)
                {
                    // An exception is recorded only when PendingException is null; otherwise the one
                    // already recorded is kept.
                    if (instructions.PendingException() == null)
                    {
                        // Handlers are called through Invoke, so the handler's own exception
                        // arrives wrapped; unwrapping it keeps the protected code's handlers
                        // matching the real exception type.
                        if (exception is TargetInvocationException)
                        {
                            exception = exception.InnerException;
                        }
                        exceptionState.Record(exception);
                    }
                    // The stack is reset before execution jumps to the position exceptionState supplies.
                    frame.ClearStack();
                    instructions.Seek(exceptionState.GetResumePosition());
                }
            }
            result = frame.Pop().ToObject();
        }
        finally
        {
            // Runs on both normal and exceptional exit, so cleanup happens even when an exception
            // leaves the loop.
            frame.ReleaseAll();
            pins.FreeAll();
        }
        return result;
    }

    private void AddCountTimesThenStoreAndLoadLocal()
    {
        // The do-while always runs once, and the byte wraps on decrement, so a count of 0 runs 256
        // additions.
        byte count = instructions.ReadByte1();
        do
        {
            MethodInterpreter.StackValue top = frame.Pop();
            int left = frame.Pop().ToInt32();
            int right = top.ToInt32();
            // Int addition wraps on overflow unless checked arithmetic is enabled.
            frame.Push(new MethodInterpreter.Int32Value(left + right));
            count--;
        } while (count != 0);
        short index = instructions.ReadShort7();
        MethodInterpreter.StackValue value = frame.Pop();
        frame.SetLocal(index, value);
        index = instructions.ReadShort7();
        value = frame.GetLocal(index);
        frame.Push(value.Copy());
    }
}
