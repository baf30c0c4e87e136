using System.ComponentModel.DataAnnotations;

public partial class CodeInterpreter
{
	private void PushSByteA()
	{
		byte value = reader.ReadByteE();
		// Cast to sbyte keeps the sign, so byte 0xFF pushes -1, not 255.
		stack.Push(new CodeInterpreter.SByteOperand((sbyte)value));
	}

	private void AddSingle()
	{
		// First pop is the right operand; order matters for the pushed sum.
		CodeInterpreter.Operand right = stack.Pop();
		float left = stack.Pop().AsSingle();
		float rightValue = right.AsSingle();
		stack.Push(new CodeInterpreter.SingleOperand(left + rightValue));
	}
}
