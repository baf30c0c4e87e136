using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;

public partial class da
{
	/// <summary>
	/// Bit-reinterprets the int as a float; no numeric conversion occurs.
	/// </summary>
	private unsafe void dus()
	{
		int num = this.C6B59C2F.B687A724();
		// The pointer cast keeps all 32 bits, so NaN payloads survive.
		this.doh.fuu(new da.ep(*(float*)(&num)));
	}
}
