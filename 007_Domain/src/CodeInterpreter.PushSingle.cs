/*
 * Reads a 32-bit integer from the reader and pushes its bit pattern, reinterpreted as a float,
 * onto the stack.
 */
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;

public partial class CodeInterpreter
{
	private unsafe void PushSingleBitsA()
	{
		int num = this.reader.ReadInt32F();
		// The pointer cast copies the bits without numeric conversion, so 0x3F800000 becomes 1.0f,
		// not 1065353216f.
		this.stack.Push(new CodeInterpreter.SingleOperand(*(float*)(&num)));
	}
}
